// Stands in for the Accordion control (a third-party WinForms control) the editor's TemplatesHolder
// and SequenceModeEx use: a scrollable column of sections, each a header button that opens and
// closes its content. Only the members those callers use; most are designer settings kept as set.
using System;
using System.Drawing;
using System.Windows.Forms;

namespace CALSARIX.Draw.Gui
{
    public class Accordion : UserControl
    {
        public Accordion() { AutoScroll = true; }

        /// <summary>Adds a section named and titled <paramref name="text"/>, holding the control.</summary>
        public Control Add(Control control, string text, string toolTip = null, double fillWeight = 0, bool open = true, object tag = null)
        {
            var section = new Section(this, control, text, toolTip, open) { Name = text, Tag = tag, Dock = DockStyle.Top };
            Controls.Add(section);
            section.BringToFront();   // docked sections stack in the order they were added
            return section;
        }

        class Section : Panel
        {
            readonly Accordion owner;
            readonly CheckBox header;
            readonly Panel body;

            public Section(Accordion owner, Control content, string text, string toolTip, bool open)
            {
                this.owner = owner;
                header = new CheckBox { Appearance = Appearance.Button, Dock = DockStyle.Top, Text = text, Height = 24, TextAlign = ContentAlignment.MiddleLeft, Checked = open };
                body = new Panel { Dock = DockStyle.Top, Padding = owner.ContentPadding ?? Padding.Empty, BackColor = owner.ContentBackColor ?? owner.BackColor, Visible = open };
                body.Height = content.Height + body.Padding.Vertical;
                body.Controls.Add(content);
                if (toolTip != null) new ToolTip().SetToolTip(header, toolTip);
                header.CheckedChanged += (s, e) => Toggle();
                Controls.Add(body);
                Controls.Add(header);
                body.SizeChanged += (s, e) => Fit();
                Fit();
            }

            public override string Text { get => header?.Text ?? base.Text; set { base.Text = value; if (header != null) header.Text = value; } }

            void Toggle()
            {
                body.Visible = header.Checked;
                if (header.Checked && owner.OpenOneOnly)
                    foreach (Control c in owner.Controls)
                        if (c is Section s && s != this) s.header.Checked = false;
                Fit();
            }

            void Fit() => Height = header.Height + (header.Checked ? body.Height : 0);
        }

        /// <summary>
        /// This and the settings below are only stored in this stub: nothing here animates opening
        /// or closing, draws resize bars, shows a tool menu or fills spare height, unlike the real
        /// Accordion, which acts on them.
        /// </summary>
        public bool AddResizeBars { get; set; }
        public bool AllowMouseResize { get; set; }
        public Enum AnimateCloseEffect { get; set; }
        public int AnimateCloseMillis { get; set; }
        public Enum AnimateOpenEffect { get; set; }
        public int AnimateOpenMillis { get; set; }
        public bool AutoFixDockStyle { get; set; }
        public object CheckBoxFactory { get; set; }
        public Padding? CheckBoxMargin { get; set; }
        public Color? ContentBackColor { get; set; }
        public Padding? ContentMargin { get; set; }
        public Padding? ContentPadding { get; set; }
        public Color? ControlBackColor { get; set; }
        public bool ControlMinimumHeightIsItsPreferredHeight { get; set; }
        public bool ControlMinimumWidthIsItsPreferredWidth { get; set; }
        public Image DownArrow { get; set; }
        public Image UpArrow { get; set; }
        public bool FillHeight { get; set; }
        public bool FillLastOpened { get; set; }
        public bool FillModeGrowOnly { get; set; }
        public bool FillResetOnCollapse { get; set; }
        public bool FillWidth { get; set; } = true;
        public Cursor GrabCursor { get; set; }
        public bool GrabRequiresPositiveFillWeight { get; set; }
        public int GrabWidth { get; set; }
        public bool GrowAndShrink { get; set; }
        public Padding Insets { get; set; }
        public bool OpenOnAdd { get; set; }
        /// <summary>Opening a section closes the others.</summary>
        public bool OpenOneOnly { get; set; }
        public object ResizeBarFactory { get; set; }
        public double ResizeBarsAlign { get; set; }
        public int ResizeBarsArrowKeyDelta { get; set; }
        public int ResizeBarsFadeInMillis { get; set; }
        public int ResizeBarsFadeOutMillis { get; set; }
        public int ResizeBarsFadeProximity { get; set; }
        public double ResizeBarsFill { get; set; }
        public bool ResizeBarsKeepFocusAfterMouseDrag { get; set; }
        public bool ResizeBarsKeepFocusIfControlOutOfView { get; set; }
        public bool ResizeBarsKeepFocusOnClick { get; set; }
        public Padding? ResizeBarsMargin { get; set; }
        public int ResizeBarsMinimumLength { get; set; }
        public bool ResizeBarsStayInViewOnArrowKey { get; set; }
        public bool ResizeBarsStayInViewOnMouseDrag { get; set; }
        public bool ResizeBarsStayVisibleIfFocused { get; set; }
        public bool ResizeBarsTabStop { get; set; }
        public bool ShowPartiallyVisibleResizeBars { get; set; }
        public bool ShowToolMenu { get; set; }
        public bool ShowToolMenuOnHoverWhenClosed { get; set; }
        public bool ShowToolMenuOnRightClick { get; set; }
        public bool ShowToolMenuRequiresPositiveFillWeight { get; set; }
    }
}
