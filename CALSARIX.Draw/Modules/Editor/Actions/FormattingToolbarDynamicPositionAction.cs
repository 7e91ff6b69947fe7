using System.Windows.Forms;
using CALSARIX.Draw.Interfaces;
using CALSARIX.Draw.Utils;
using System;
using System.ComponentModel;

namespace CALSARIX.Draw.Modules.Editor.Actions
{
    /// <summary>
    /// Toggles the dynamic positioning of the formatting tool bar.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public class FormattingToolbarDynamicPositionAction : EditorAction, IMenuPopupListener
    {
        private ToolStripMenuItem menuItem;
        private string Key = "Persistency.FormattingToolbar.DynamicPosition";
        /// <summary>
        /// Default constructor
        /// </summary>
        /// <param name="editor"> Owning IntegratorModule </param>
        /// <param name="w"> XML based configuration </param>
        public FormattingToolbarDynamicPositionAction(GenericEditorModule editor, Widget w)
            : base(editor, w)
        {
            // A missing or empty stored value leaves dynamic positioning on.
            string sFormattingToolbar = DrawUtil.GetUserKey(Key);
            bool bFormattingToolbar = true; /*Setting the default to true in case it didn't find the value in the uer registry*/
            if (sFormattingToolbar != null && sFormattingToolbar.Length > 0)
            {
                bFormattingToolbar = DrawUtil.StringToBoolean(sFormattingToolbar);
            }
            this.Editor.FormattingToolbarDynamicLocation = bFormattingToolbar;
        }

        /// <summary>
        /// gets called when the user makes a selection (by pressing a toolbar icon or the system menu)
        /// </summary>
        /// <param name="sender"> to be ignored </param>
        /// <param name="e"> to be ignored </param>
        public override void ActionPerformed(object sender, System.EventArgs e)
        {
            this.Editor.FormattingToolbarDynamicLocation = !this.Editor.FormattingToolbarDynamicLocation;
            // The toggled state is stored for the next start.
            DrawUtil.SetUserKey(Key, this.Editor.FormattingToolbarDynamicLocation.ToString());
        }
        #region IMenuPopupListener Members

        public ToolStripMenuItem MenuItem
        {
            get { return menuItem; }
            set { menuItem = value; }
        }
        public void MenuPopup(object sender, EventArgs e)
        {
            // The item shows as unchecked whenever it is disabled, even if the stored setting is
            // on.
            bool enableformattingtoolbarmenu = this.Editor.HasTabs && this.Editor.FormattingToolbarSupported && this.Editor.FormattingToolbarEnabled;
            MenuItem.Enabled = enableformattingtoolbarmenu;
            bool bMyChecked = false;
            if (enableformattingtoolbarmenu)
            {
                bMyChecked = this.Editor.FormattingToolbarDynamicLocation;
            }
            MenuItem.Checked = bMyChecked;
        }
        #endregion
    }
}
