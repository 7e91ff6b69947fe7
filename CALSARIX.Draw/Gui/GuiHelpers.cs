using System;
using System.Collections.Generic;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace CALSARIX.Draw.Gui
{
    /// <summary>What a hot key runs: the registered action is the sender.</summary>
    public delegate void Callback(object sender, EventArgs e);

    public enum HorizontalSnapEdge { Top, Bottom }
    public enum VerticalSnapEdge { Left, Right }

    /// <summary>
    /// Parks floating windows (palettes, small dialogs) at an inside corner of the drawing area,
    /// so they do not cover the structure's middle. One manager serves each top-level window.
    /// </summary>
    public class SnapManager
    {
        private static readonly Dictionary<Form, SnapManager> managers = new Dictionary<Form, SnapManager>();
        private const int Margin = 4;

        /// <summary>The manager of the window holding the control, or null when it has none.</summary>
        public static SnapManager FindMySnapManager(Control control)
        {
            Form f = control == null ? null : control.FindForm();
            if (f == null) return null;
            lock (managers)
            {
                SnapManager m;
                if (!managers.TryGetValue(f, out m))
                {
                    managers[f] = m = new SnapManager();
                    f.FormClosed += (s, e) => { lock (managers) managers.Remove(f); };
                }
                return m;
            }
        }

        /// <summary>Moves the window to the given inside corner of the control (screen coordinates).</summary>
        public void ParkObstacle(Form obstacle, Control area, HorizontalSnapEdge h, VerticalSnapEdge v)
        {
            Rectangle r = area.RectangleToScreen(area.ClientRectangle);
            int x = v == VerticalSnapEdge.Left ? r.Left + Margin : r.Right - obstacle.Width - Margin;
            int y = h == HorizontalSnapEdge.Top ? r.Top + Margin : r.Bottom - obstacle.Height - Margin;
            obstacle.Location = new Point(Math.Max(r.Left, x), Math.Max(r.Top, y));
        }
    }

    /// <summary>
    /// The tree-view messages the template browser sends (hit test, line scrolling), answered by
    /// the WinForms TreeView itself so they work on every platform.
    /// </summary>
    public static class ComCtrls
    {
        public const uint TVHT_NOWHERE = 0x1, TVHT_ONITEMICON = 0x2, TVHT_ONITEMLABEL = 0x4, TVHT_ONITEMINDENT = 0x8,
                          TVHT_ONITEMBUTTON = 0x10, TVHT_ONITEMRIGHT = 0x20, TVHT_ONITEMSTATEICON = 0x40;
        private const int WM_VSCROLL = 0x115, SB_LINEUP = 0, SB_LINEDOWN = 1;

        [StructLayout(LayoutKind.Sequential)]
        public struct TV_HITTESTINFO
        {
            public int x, y;
            public uint flags;
            public IntPtr hItem;
        }

        /// <summary>TVM_HITTEST: where in the tree the point lies.</summary>
        public static int SendMessage(IntPtr hWnd, uint msg, uint wParam, ref TV_HITTESTINFO info)
        {
            TreeView tree = Control.FromHandle(hWnd) as TreeView;
            info.flags = TVHT_NOWHERE;
            if (tree == null) return 0;
            TreeViewHitTestInfo hit = tree.HitTest(info.x, info.y);
            switch (hit.Location)
            {
                case TreeViewHitTestLocations.PlusMinus: info.flags = TVHT_ONITEMBUTTON; break;
                case TreeViewHitTestLocations.Image: info.flags = TVHT_ONITEMICON; break;
                case TreeViewHitTestLocations.Label: info.flags = TVHT_ONITEMLABEL; break;
                case TreeViewHitTestLocations.Indent: info.flags = TVHT_ONITEMINDENT; break;
                case TreeViewHitTestLocations.RightOfLabel: info.flags = TVHT_ONITEMRIGHT; break;
                case TreeViewHitTestLocations.StateImage: info.flags = TVHT_ONITEMSTATEICON; break;
            }
            return hit.Node != null ? 1 : 0;
        }

        /// <summary>WM_VSCROLL with SB_LINEUP/SB_LINEDOWN: scrolls the tree by one line.</summary>
        public static int SendMessage(IntPtr hWnd, int msg, int wParam, int lParam)
        {
            TreeView tree = Control.FromHandle(hWnd) as TreeView;
            if (tree == null || msg != WM_VSCROLL || tree.TopNode == null) return 0;
            TreeNode next = wParam == SB_LINEDOWN ? tree.TopNode.NextVisibleNode : wParam == SB_LINEUP ? tree.TopNode.PrevVisibleNode : null;
            if (next != null) tree.TopNode = next;
            return 0;
        }
    }
}

namespace CALSARIX.Draw.Gui.FloatingToolbars
{
    /// <summary>A tool strip whose buttons react to the first click even when its window is inactive.</summary>
    public class ToolStripEx : ToolStrip
    {
        private const int WM_MOUSEACTIVATE = 0x21, MA_ACTIVATE = 1, MA_ACTIVATEANDEAT = 2;

        protected override void WndProc(ref Message m)
        {
            base.WndProc(ref m);
            if (m.Msg == WM_MOUSEACTIVATE && m.Result == (IntPtr)MA_ACTIVATEANDEAT)
                m.Result = (IntPtr)MA_ACTIVATE;
        }
    }
}

namespace CALSARIX.Draw.Editor
{
    /// <summary>
    /// While editor windows are open, returns unused memory every few minutes (a full garbage
    /// collection and a working-set trim).
    /// </summary>
    public class UnusedMemoryCollector
    {
        private readonly System.Threading.Timer timer;
        private static readonly TimeSpan Period = TimeSpan.FromMinutes(2);

        public UnusedMemoryCollector()
        {
            timer = new System.Threading.Timer(Collect, null, System.Threading.Timeout.Infinite, System.Threading.Timeout.Infinite);
        }

        public void Start() { timer.Change(Period, Period); }

        public void Stop() { timer.Change(System.Threading.Timeout.Infinite, System.Threading.Timeout.Infinite); }

        private void Collect(object state)
        {
            GC.Collect();
            GC.WaitForPendingFinalizers();
            GC.Collect();
            try
            {
                using (System.Diagnostics.Process p = System.Diagnostics.Process.GetCurrentProcess())
                    p.MinWorkingSet = p.MinWorkingSet;
            }
            catch (Exception) { }
        }
    }
}

namespace CALSARIX.Draw.Modules.Editor.Dialogs
{
    /// <summary>
    /// A text box that offers the entries of AutoCompleteList containing the typed text in a
    /// list under it; picking one puts it in the box.
    /// </summary>
    public class ReagentSearchTextbox : TextBox
    {
        private readonly ListBox list = new ListBox { Visible = false, IntegralHeight = true, Height = 100 };
        private bool picking;

        public List<string> AutoCompleteList { get; set; } = new List<string>();
        public bool CaseSensitive { get; set; }
        public int MinTypedCharacters { get; set; } = 1;
        /// <summary>The entry chosen last in the list (-1: none).</summary>
        public int SelectedIndex { get; set; } = -1;

        public ReagentSearchTextbox()
        {
            list.Click += (s, e) => Pick();
            list.KeyDown += (s, e) => { if (e.KeyCode == Keys.Enter) { Pick(); e.Handled = true; } else if (e.KeyCode == Keys.Escape) list.Hide(); };
            LostFocus += (s, e) => { if (!list.Focused) list.Hide(); };
        }

        protected override void OnTextChanged(EventArgs e)
        {
            if (!picking) Offer();
            base.OnTextChanged(e);
        }

        protected override void OnKeyDown(KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Down && list.Visible && list.Items.Count > 0)
            {
                list.SelectedIndex = 0;
                list.Focus();
                e.Handled = true;
            }
            else if (e.KeyCode == Keys.Escape) list.Hide();
            base.OnKeyDown(e);
        }

        private void Offer()
        {
            list.Items.Clear();
            StringComparison cmp = CaseSensitive ? StringComparison.Ordinal : StringComparison.OrdinalIgnoreCase;
            if (Parent != null && AutoCompleteList != null && Text.Length >= Math.Max(1, MinTypedCharacters))
                foreach (string s in AutoCompleteList)
                    if (s != null && s.IndexOf(Text, cmp) >= 0) list.Items.Add(s);
            if (list.Items.Count == 0) { list.Hide(); return; }
            if (list.Parent != Parent) Parent.Controls.Add(list);
            list.SetBounds(Left, Bottom, Width, list.Height);
            list.BringToFront();
            list.Show();
        }

        private void Pick()
        {
            if (list.SelectedItem == null) return;
            SelectedIndex = AutoCompleteList.IndexOf((string)list.SelectedItem);
            list.Hide();
            picking = true;
            try { Text = (string)list.SelectedItem; }
            finally { picking = false; }
            Focus();
            SelectionStart = Text.Length;
        }
    }
}

namespace CALSARIX.Draw.Modules.Editor.Dialogs.MSFragmentation
{
    /// <summary>A grid cell whose value is rich text (RTF); it shows the text of the RTF.</summary>
    public class DataGridViewRichTextBoxCell : DataGridViewTextBoxCell
    {
        protected override object GetFormattedValue(object value, int rowIndex, ref DataGridViewCellStyle cellStyle,
            System.ComponentModel.TypeConverter valueTypeConverter, System.ComponentModel.TypeConverter formattedValueTypeConverter, DataGridViewDataErrorContexts context)
        {
            string s = value as string;
            if (s != null && s.StartsWith(@"{\rtf", StringComparison.Ordinal))
            {
                using (RichTextBox r = new RichTextBox())
                {
                    try { r.Rtf = s; return r.Text; }
                    catch (ArgumentException) { }
                }
            }
            return base.GetFormattedValue(value, rowIndex, ref cellStyle, valueTypeConverter, formattedValueTypeConverter, context);
        }
    }
}
