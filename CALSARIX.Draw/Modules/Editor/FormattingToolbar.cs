using System;
using System.Drawing;
using System.Windows.Forms;
using TD.SandBar;

namespace CALSARIX.Draw.Modules.Editor
{
    /// <summary>
    /// The floating formatting toolbar shown beside a selection (bold, italic, underline,
    /// subscript, superscript, alignment). Its buttons run the same commands as the font toolbar
    /// and mirror that toolbar's state; with fading on it hides itself after a few seconds away
    /// from the pointer.
    /// </summary>
    public class FormattingToolbar : TD.SandBar.ToolBar
    {
        private static readonly string[] commands =
        {
            TextControlModule.BOLD, TextControlModule.ITALIC, TextControlModule.UNDERLINE, TextControlModule.SUBSCRIPT,
            TextControlModule.SUPERSCRIPT, TextControlModule.LEFT, TextControlModule.CENTER, TextControlModule.RIGHT
        };
        private static readonly string[] labels = { "B", "I", "U", "x\u2082", "x\u00b2", "\u2261L", "\u2261C", "\u2261R" };

        private readonly EditorModule editor;
        private readonly Form host;
        private readonly Timer fadeTimer = new Timer { Interval = 3000 };

        public bool FormattingToolbarEnabled { get; set; } = true;
        public bool FormattingToolbarFadingEnabled { get; set; } = true;
        public bool FormattingToolbarDynamicLocation { get; set; } = true;
        /// <summary>Set while a context menu is shown with the toolbar: no fading then.</summary>
        public bool FormattingToolbarFadeTempoDisabled { get; set; }
        /// <summary>False holds the toolbar off for a moment (e.g. while erasing).</summary>
        public bool FormattingToolbarEnabled_TemporaryChange { get; set; } = true;
        public bool FormattingToolbarSupported { get { return editor.textControlModule != null; } }

        public FormattingToolbar(EditorModule editor)
        {
            this.editor = editor;
            Dock = DockStyle.Fill;
            GripStyle = ToolStripGripStyle.Hidden;
            host = new Form
            {
                FormBorderStyle = FormBorderStyle.None, ShowInTaskbar = false, StartPosition = FormStartPosition.Manual,
                TopMost = false, Size = new Size(220, 28)
            };
            host.Controls.Add(this);
            fadeTimer.Tick += FadeTimer_Tick;
        }

        /// <summary>Creates the buttons (after the editor's own toolbars exist).</summary>
        public void InitFormattingToolbar()
        {
            if (Items.Count > 0) return;
            for (int i = 0; i < commands.Length; i++)
            {
                ButtonItem b = new ButtonItem { Text = labels[i], Tag = commands[i], ToolTipText = commands[i], BeginGroup = i == 5 };
                b.Activate += Button_Activate;
                Items.Add(b);
            }
        }

        private void Button_Activate(object sender, EventArgs e)
        {
            editor.FromFormattingToolbar = true;
            try { editor.FontToolBar_ButtonClick(this, (string)((ToolbarItemBase)sender).Tag); }
            finally { editor.FromFormattingToolbar = false; }
            UpdateFormattingToolbar();
        }

        public new bool Visible { get { return host.Visible; } }

        /// <summary>Shows the toolbar above the pointer (dynamic location) or where it was last.</summary>
        public void ShowFormattingToolbar()
        {
            Point p = FormattingToolbarDynamicLocation ? Cursor.Position : host.Location;
            ShowFormattingToolbar(p.X, FormattingToolbarDynamicLocation ? p.Y - host.Height - 15 : p.Y);
        }

        /// <summary>Shows the toolbar at a screen position (when enabled and not held off).</summary>
        public void ShowFormattingToolbar(int x, int y)
        {
            if (!FormattingToolbarEnabled || !FormattingToolbarEnabled_TemporaryChange || !FormattingToolbarSupported) return;
            InitFormattingToolbar();
            UpdateFormattingToolbar();
            host.Location = new Point(Math.Max(0, x), Math.Max(0, y));
            if (!host.Visible)
            {
                Form owner = editor.Integrator as Form;
                if (owner != null && host.Owner != owner) host.Owner = owner;
                host.Show();
            }
            fadeTimer.Stop();
            fadeTimer.Start();
        }

        public void HideFormattingToolbar()
        {
            fadeTimer.Stop();
            FormattingToolbarFadeTempoDisabled = false;
            if (host.Visible) host.Hide();
        }

        /// <summary>Takes the checked/enabled state of the font toolbar's buttons.</summary>
        public void UpdateFormattingToolbar()
        {
            TextControlModule t = editor.textControlModule;
            if (t == null) return;
            CALSARIX.Draw.Editor.Gui.SandBarSingleButton[] mirror =
            {
                t.ftbButtonBold, t.ftbButtonItalic, t.ftbButtonUnderline, t.ftbButtonSubscript,
                t.ftbButtonSuperscript, t.ftbButtonAlignLeft, t.ftbButtonAlignCenter, t.ftbButtonAlignRight
            };
            int i = 0;
            foreach (ToolbarItemBase item in Items)
            {
                ButtonItem b = item as ButtonItem;
                if (b != null && i < mirror.Length && mirror[i] != null)
                {
                    b.Checked = mirror[i].Checked;
                    b.Enabled = mirror[i].Enabled;
                }
                i++;
            }
        }

        private void FadeTimer_Tick(object sender, EventArgs e)
        {
            if (!FormattingToolbarFadingEnabled || FormattingToolbarFadeTempoDisabled || host.Bounds.Contains(Cursor.Position)) return;
            HideFormattingToolbar();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                fadeTimer.Dispose();
                if (!host.IsDisposed) { host.Controls.Remove(this); host.Dispose(); }
            }
            base.Dispose(disposing);
        }
    }
}
