/*
 * Each call reads from WinForms the state the native call would report. Key and button state come
 * from Control.ModifierKeys and MouseButtons. Window handles resolve to Controls or NativeWindows,
 * and messages are delivered by invoking their protected WndProc through reflection. BeginPaint
 * and EndPaint must be paired on the same hdc, because the Graphics owning that device context is
 * kept in a table between the two calls. Stock brushes are integer codes offset from a base, and
 * only FillRect maps them back to colours. Handles that belong to no window of this process make
 * the calls return false or zero.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace CALSARIX.Draw.Utils.Win32Util
{
    /// <summary>
    /// The user32/gdi32 calls the code makes, with their constants and structs, answered through
    /// WinForms and GDI+ so they work where those DLLs do not exist (Mono): windows are the
    /// process's own Controls, device contexts come from Graphics.GetHdc.
    /// </summary>
    public static class Win32
    {
        public const int WM_NCDESTROY = 0x0082;

        /// <summary>
        /// These are the only virtual-key codes GetKeyState recognises.
        /// </summary>
        public enum KeyBoardMessage { VK_LBUTTON = 0x01, VK_RBUTTON = 0x02, VK_MBUTTON = 0x04, VK_SHIFT = 0x10, VK_CONTROL = 0x11, VK_MENU = 0x12 }

        /// <summary>
        /// Sequential layout keeps the field order of the native structs.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        public struct POINTAPI
        {
            public int x, y;
            public POINTAPI(int x, int y) { this.x = x; this.y = y; }
            public POINTAPI(Point p) { x = p.X; y = p.Y; }
        }

        [StructLayout(LayoutKind.Sequential)]
        public struct RECT_API
        {
            public int left, top, right, bottom;
            public RECT_API(Rectangle r) { left = r.Left; top = r.Top; right = r.Right; bottom = r.Bottom; }
        }

        [StructLayout(LayoutKind.Sequential)]
        public struct PAINTSTRUCT
        {
            public IntPtr hdc;
            public bool fErase;
            public RECT_API rcPaint;
        }

        /// <summary>
        /// These return the low and high 16 bits: for 0x00300020, LOWORD is 0x20 and HIWORD is
        /// 0x30. HIWORD masks after the shift, so a negative n still gives 0 to 0xFFFF.
        /// </summary>
        public static int LOWORD(int n) { return n & 0xFFFF; }
        public static int HIWORD(int n) { return (n >> 16) & 0xFFFF; }

        /// <summary>The high bit (0x8000) is set while the key or mouse button is down.</summary>
        public static short GetKeyState(int vk)
        {
            bool down;
            switch ((KeyBoardMessage)vk)
            {
                case KeyBoardMessage.VK_SHIFT: down = (Control.ModifierKeys & Keys.Shift) != 0; break;
                case KeyBoardMessage.VK_CONTROL: down = (Control.ModifierKeys & Keys.Control) != 0; break;
                case KeyBoardMessage.VK_MENU: down = (Control.ModifierKeys & Keys.Alt) != 0; break;
                case KeyBoardMessage.VK_LBUTTON: down = (Control.MouseButtons & MouseButtons.Left) != 0; break;
                case KeyBoardMessage.VK_RBUTTON: down = (Control.MouseButtons & MouseButtons.Right) != 0; break;
                case KeyBoardMessage.VK_MBUTTON: down = (Control.MouseButtons & MouseButtons.Middle) != 0; break;
                default: down = false; break;
            }
            // Only bit 0x8000 is ever set. unchecked is needed because 0x8000 does not fit a
            // short, so a pressed key reads as -32768 and a test for below zero works.
            return down ? unchecked((short)0x8000) : (short)0;
        }

        public static bool GetCursorPos(ref POINTAPI pt)
        {
            // This gives the mouse position in screen coordinates and always succeeds.
            Point p = Control.MousePosition;
            pt.x = p.X; pt.y = p.Y;
            return true;
        }
        public static bool ScreenToClient(IntPtr hwnd, ref POINTAPI pt)
        {
            // Only handles of controls in this process resolve; any other handle returns false and
            // leaves pt unchanged.
            Control c = Control.FromHandle(hwnd);
            if (c == null) return false;
            Point p = c.PointToClient(new Point(pt.x, pt.y));
            pt.x = p.X; pt.y = p.Y;
            return true;
        }
        public static bool GetClientRect(IntPtr hwnd, ref RECT_API rc)
        {
            Control c = Control.FromHandle(hwnd);
            if (c == null) return false;
            // ClientRectangle starts at (0,0), so left and top are 0 and right and bottom are the
            // client width and height.
            rc = new RECT_API(c.ClientRectangle);
            return true;
        }

        /// <summary>The control that has the keyboard focus, searched from the active form.</summary>
        public static Control GetFocusedControl()
        {
            // Starts at the active form of this application and follows ActiveControl down through
            // nested containers to the innermost one.
            Control c = Form.ActiveForm;
            while (c is ContainerControl && ((ContainerControl)c).ActiveControl != null) c = ((ContainerControl)c).ActiveControl;
            // Returns that control if it has the focus or contains the focused control. The result
            // is null when no form is active.
            return c != null && c.Focused ? c : (c != null && c.ContainsFocus ? c : null);
        }
        public static IntPtr GetFocus()
        {
            Control c = GetFocusedControl();
            return c == null ? IntPtr.Zero : c.Handle;
        }

        public static IntPtr SetCursor(IntPtr hcursor)
        {
            // Returns the previous cursor's handle, or zero if there was none. A zero argument
            // clears the cursor.
            IntPtr old = Cursor.Current == null ? IntPtr.Zero : Cursor.Current.Handle;
            Cursor.Current = hcursor == IntPtr.Zero ? null : new Cursor(hcursor);
            return old;
        }

        /// <summary>
        /// WndProc is not public on either type, so both methods are fetched once by reflection for
        /// SendMessage.
        /// </summary>
        static readonly MethodInfo ControlWndProc = typeof(Control).GetMethod("WndProc", BindingFlags.Instance | BindingFlags.NonPublic);
        static readonly MethodInfo NativeWndProc = typeof(NativeWindow).GetMethod("WndProc", BindingFlags.Instance | BindingFlags.NonPublic);
        /// <summary>Delivers the message to the window procedure of a window of this process and returns its result.</summary>
        public static IntPtr SendMessage(IntPtr hwnd, int msg, IntPtr wParam, IntPtr lParam)
        {
            // WndProc takes the message by ref, and Invoke writes the updated struct back into
            // args, which is where Result is read afterwards.
            object[] args = { Message.Create(hwnd, msg, wParam, lParam) };
            NativeWindow nw = NativeWindow.FromHandle(hwnd);
            // A NativeWindow registered for the handle takes precedence, and the Control lookup
            // runs only when there is none. A handle known to neither returns zero without
            // delivering anything.
            Control c = nw == null ? Control.FromHandle(hwnd) : null;
            if (nw != null) NativeWndProc.Invoke(nw, args);
            else if (c != null) ControlWndProc.Invoke(c, args);
            else return IntPtr.Zero;
            return ((Message)args[0]).Result;
        }

        // Graphics behind the device contexts handed out by BeginPaint.
        static readonly Dictionary<IntPtr, Graphics> painting = new Dictionary<IntPtr, Graphics>();
        public static IntPtr BeginPaint(IntPtr hwnd, ref PAINTSTRUCT ps)
        {
            // The Graphics has to stay alive while its hdc is in use, so it is stored in painting
            // under that hdc instead of being disposed here.
            Graphics g = Graphics.FromHwnd(hwnd);
            ps.hdc = g.GetHdc();
            ps.fErase = false;
            // The whole client area is reported as the paint rectangle. For a handle that is not a
            // control of this process, rcPaint keeps its old value.
            GetClientRect(hwnd, ref ps.rcPaint);
            lock (painting) painting[ps.hdc] = g;
            return ps.hdc;
        }
        public static bool EndPaint(IntPtr hwnd, ref PAINTSTRUCT ps)
        {
            Graphics g;
            // An hdc that did not come from BeginPaint, or one already ended, returns false. The
            // entry is removed under the lock before the Graphics is released and disposed.
            lock (painting) { if (!painting.TryGetValue(ps.hdc, out g)) return false; painting.Remove(ps.hdc); }
            g.ReleaseHdc(ps.hdc);
            g.Dispose();
            return true;
        }

        /// <summary>
        /// Stock handles are this base plus the brush index, so they are never zero and FillRect
        /// can map them back.
        /// </summary>
        const int StockBase = 0x5100;
        static readonly Color[] StockBrushes = { Color.White, Color.LightGray, Color.Gray, Color.DimGray, Color.Black };
        /// <summary>Stock brushes WHITE_BRUSH (0) to BLACK_BRUSH (4); IntPtr.Zero for other objects.</summary>
        public static IntPtr GetStockObject(int index)
        {
            // Index 2 gives StockBase + 2, which FillRect maps back to Gray. Indexes outside 0 to
            // 4 give zero.
            return index >= 0 && index < StockBrushes.Length ? new IntPtr(StockBase + index) : IntPtr.Zero;
        }
        public static int FillRect(IntPtr hdc, ref RECT_API rc, int hbrush)
        {
            // This removes the offset added by GetStockObject. Any other brush value draws nothing
            // and returns 0.
            int i = hbrush - StockBase;
            if (i < 0 || i >= StockBrushes.Length) return 0;
            using (Graphics g = Graphics.FromHdc(hdc))
            using (Brush b = new SolidBrush(StockBrushes[i]))
                g.FillRectangle(b, rc.left, rc.top, rc.right - rc.left, rc.bottom - rc.top);
            return 1;
        }

        static int batchLimit = 20;
        /// <summary>GDI+ draws at once, so there is no batch to flush; the limit is only kept.</summary>
        public static int GdiSetBatchLimit(int limit)
        {
            // Returns the previous limit, which is 20 before the first call.
            int old = batchLimit;
            batchLimit = limit;
            return old;
        }

        /// <summary>
        /// HORZSIZE (4) and VERTSIZE (6) in mm, HORZRES (8), VERTRES (10), DESKTOPVERTRES (117) and
        /// DESKTOPHORZRES (118) in pixels of the screen, LOGPIXELSX (88) and LOGPIXELSY (90).
        /// </summary>
        public static int GetDeviceCaps(IntPtr hdc, int index)
        {
            float dpiX, dpiY;
            // Resolution comes from the given device context, but size always comes from the
            // primary screen.
            using (Graphics g = Graphics.FromHdc(hdc)) { dpiX = g.DpiX; dpiY = g.DpiY; }
            Rectangle s = Screen.PrimaryScreen.Bounds;
            switch (index)
            {
                // Millimetres from pixels: pixels over dpi gives inches, and inches times 25.4
                // give millimetres. A 1920-pixel-wide screen at 96 dpi gives 1920 × 25.4 / 96 =
                // 508.
                case 4: return (int)Math.Round(s.Width * 25.4 / dpiX);
                case 6: return (int)Math.Round(s.Height * 25.4 / dpiY);
                // The plain and desktop resolution indexes return the same primary-screen size.
                case 8: case 118: return s.Width;
                case 10: case 117: return s.Height;
                case 88: return (int)dpiX;
                case 90: return (int)dpiY;
                // Any other index returns 0.
                default: return 0;
            }
        }
    }
}
