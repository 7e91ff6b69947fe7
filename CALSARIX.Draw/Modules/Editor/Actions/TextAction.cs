using System;
using CALSARIX.Draw.Interfaces;
using CALSARIX.Draw.Utils;
using System.Windows.Forms;
using System.ComponentModel;

namespace CALSARIX.Draw.Modules.Editor.Actions
{
    /// <summary>
    /// Applies a font style (bold, italic or underline) to text.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public class TextAction : EditorAction, IMenuPopupListener
    {
        private string modestringvalue;
        private ToolStripMenuItem menuItem;

        /// <summary>
        /// Default constructor
        /// </summary>
        /// <param name="editor"> Owning IntegratorModule </param>
        /// <param name="w"> XML based configuration </param>
        public TextAction(GenericEditorModule editor, Widget w)
            : base(editor, w)
        {
            string modestring = "mode";
            modestringvalue = w.GetAttributeValue(modestring);
        }

        /// <summary>
        /// gets called when the user makes a selection (by pressing a toolbar icon or the system menu)
        /// </summary>
        /// <param name="sender"> to be ignored </param>
        /// <param name="e"> to be ignored </param>
        public override void ActionPerformed(object sender, System.EventArgs e)
        {
            // The mode attribute from the widget configuration ("bold", "italic" or "underline")
            // selects the style to toggle.
            this.Editor.FontToolBar_ButtonClick(this, modestringvalue);

        }



        #region IMenuPopupListener Members

        public ToolStripMenuItem MenuItem
        {
            get { return menuItem; }
            set { menuItem = value; }
        }

        /// <summary>
        /// Mirrors the matching formatting-toolbar button; the item stays disabled and unchecked
        /// when that button does not exist.
        /// </summary>
        public virtual void MenuPopup(object sender, EventArgs e)
        {
            menuItem.Enabled = menuItem.Checked = false;
            if ("bold".Equals(modestringvalue))
            {
                if ((this.Editor.textControlModule.ftbButtonBold != null))
                {
                    menuItem.Enabled = this.Editor.textControlModule.ftbButtonBold.Enabled;
                    menuItem.Checked = this.Editor.textControlModule.ftbButtonBold.Checked;
                }
            }
            else if ("italic".Equals(modestringvalue))
            {
                if ((this.Editor.textControlModule.ftbButtonItalic != null))
                {
                    menuItem.Enabled = this.Editor.textControlModule.ftbButtonItalic.Enabled;
                    menuItem.Checked = this.Editor.textControlModule.ftbButtonItalic.Checked;
                }
            }
            else if ("underline".Equals(modestringvalue))
            {
                if ((this.Editor.textControlModule.ftbButtonUnderline != null))
                {
                    menuItem.Enabled = this.Editor.textControlModule.ftbButtonUnderline.Enabled;
                    menuItem.Checked = this.Editor.textControlModule.ftbButtonUnderline.Checked;
                }
            }
        }

        #endregion
    }
}
