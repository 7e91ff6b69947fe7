using System;
using System.Windows.Forms;

namespace CALSARIX.Draw.Utils.Win32Util
{
    /// <summary>
    /// A hook on the messages of one window. The first hook of a window subclasses it through a
    /// CMyNativeHook (a NativeWindow); later hooks of the same window chain in front of it, so the
    /// newest hook sees a message first. HookWindowProc passes a message on to the next hook and
    /// finally to the window's own procedure. CMsgHookMap keeps the hooks per window.
    /// </summary>
    public class CHwndMessageHook : IDisposable
    {
        private IntPtr hookedHWND = IntPtr.Zero;
        private CMyNativeHook nativeHook;
        internal CHwndMessageHook nextHook;

        public IntPtr HookedHWND { get { return hookedHWND; } }
        public bool IsHooked() { return hookedHWND != IntPtr.Zero; }

        /// <summary>
        /// Hooks the window (a zero handle unhooks). A hook on another window is removed first.
        /// OnUnhook and OnHookup run when the hooked state changes, with the window's Control (or
        /// null) as argument.
        /// </summary>
        public bool HookWindow(IntPtr hwnd)
        {
            if (hwnd == hookedHWND) return IsHooked();
            if (IsHooked())
            {
                IntPtr old = hookedHWND;
                CMsgHookMap.Instance.Remove(this);
                OnUnhook(Control.FromHandle(old));
            }
            if (hwnd != IntPtr.Zero)
            {
                CMsgHookMap.Instance.Add(hwnd, this);
                OnHookup(Control.FromHandle(hwnd));
            }
            return IsHooked();
        }

        protected virtual void OnHookup(object pExtraInfo) { }
        protected virtual void OnUnhook(object pExtraInfo) { }

        /// <summary>Handles a message of the hooked window; the base passes it down the chain.</summary>
        protected virtual void HookWindowProc(ref Message m)
        {
            if (nextHook != null) nextHook.CallHookWindowProc(ref m);
            else if (nativeHook != null) nativeHook.DefWndProc(ref m);
        }
        internal void CallHookWindowProc(ref Message m) { HookWindowProc(ref m); }

        /// <summary>This hook becomes the first of a window that is subclassed already.</summary>
        internal void ChainHook(IntPtr hwnd, CMyNativeHook hook)
        {
            nextHook = hook.FirstMsgHook;
            hook.FirstMsgHook = this;
            hookedHWND = hwnd;
            nativeHook = hook;
        }
        internal void UnChainHook()
        {
            nextHook = null;
            nativeHook = null;
            hookedHWND = IntPtr.Zero;
        }
        /// <summary>Subclasses the window with hook, this hook being its first.</summary>
        internal void SubclassWindow(IntPtr hwnd, CMyNativeHook hook)
        {
            hook.Subclass(hwnd);
            hook.FirstMsgHook = this;
            nextHook = null;
            hookedHWND = hwnd;
            nativeHook = hook;
        }
        /// <summary>Gives the window its own procedure back (unless it is being destroyed, when CMyNativeHook does that).</summary>
        internal void UnSubclassWindow()
        {
            if (nativeHook != null && !nativeHook.PreserveHandle) nativeHook.Release();
            UnChainHook();
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
        protected virtual void Dispose(bool disposing)
        {
            if (disposing) HookWindow(IntPtr.Zero);
        }
    }
}
