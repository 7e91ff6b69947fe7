using System.Windows.Forms;
using CALSARIX.Draw.Interfaces;
using CALSARIX.Draw.Utils;
using System;
using System.ComponentModel;

namespace CALSARIX.Draw.Modules.Editor.Actions
{
    /// <summary>
    /// Toggles the drag outline.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public class DragOutlineAction : EditorAction, IMenuPopupListener
    {
        private ToolStripMenuItem menuItem;
        private string Key = "Persistency.DragOutline";
        /// <summary>
        /// Default constructor
        /// </summary>
        /// <param name="editor"> Owning IntegratorModule </param>
        /// <param name="w"> XML based configuration </param>
        public DragOutlineAction(GenericEditorModule editor, Widget w)
            : base(editor, w)
        {
            // A missing or empty stored value leaves the outline enabled.
            string sDragOutline = DrawUtil.GetUserKey(Key);
            bool bDrahOutline = true; /*Setting the default to true in case it didn't find the value in the uer registry*/
            if (sDragOutline != null && sDragOutline.Length > 0)
            {
                bDrahOutline = DrawUtil.StringToBoolean(sDragOutline);
            }
            this.Editor.EnableDragOutline = bDrahOutline;
        }

        /// <summary>
        /// gets called when the user makes a selection (by pressing a toolbar icon or the system menu)
        /// </summary>
        /// <param name="sender"> to be ignored </param>
        /// <param name="e"> to be ignored </param>
        public override void ActionPerformed(object sender, System.EventArgs e)
        {
            this.Editor.EnableDragOutline = !this.Editor.EnableDragOutline;
            bool bTemp = this.Editor.EnableDragOutline;
            // The new state is stored so it applies again on the next start.
            DrawUtil.SetUserKey(Key, bTemp.ToString());
        }

        #region IMenuPopupListener Members

        public ToolStripMenuItem MenuItem
        {
            get { return menuItem; }
            set { menuItem = value; }
        }
        public void MenuPopup(object sender, EventArgs e)
        {
            MenuItem.Checked = this.Editor.EnableDragOutline;
        }
        #endregion
    }
}
