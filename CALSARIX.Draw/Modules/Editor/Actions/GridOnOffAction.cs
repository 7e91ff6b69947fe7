/*
 * Toggles the editor grid and keeps the choice in the user key store, so it carries over between
 * sessions: the constructor applies the stored value, ActionPerformed flips the grid and updates
 * the key, and MenuPopup enables and checks the menu entry.
 */
using System;
using CALSARIX.Draw.Interfaces;
using System.ComponentModel;
using System.Windows.Forms;

namespace CALSARIX.Draw.Modules.Editor.Actions
{
    [EditorBrowsable(EditorBrowsableState.Never)]
    public class GridOnOffAction : EditorAction, IMenuPopupListener
    {
        internal const string KeyGridVisible = "Persistency.Grid.Visible";

        public GridOnOffAction(GenericEditorModule editor, Widget w)
            : base(editor, w)
        {
            //get from registry
            bool isGridKeyVisible = Utils.DrawUtil.StringToBoolean(Utils.DrawUtil.GetUserKey(KeyGridVisible));
            // Applied at construction, so the stored setting takes effect as soon as the action is
            // created.
            this.Editor.GridVisible = isGridKeyVisible;
        }
        public override void ActionPerformed(object sender, EventArgs e)
        {
            this.Editor.GridVisible = !this.Editor.GridVisible;
            // When the grid is now shown the key is written as "True"; when hidden the key is
            // deleted, and only if it currently reads true, so an absent key stands for a hidden
            // grid.
            if (this.Editor.Grid._visible)
            {
                Utils.DrawUtil.SetUserKey(KeyGridVisible, true.ToString());
            }
            else
            {
                if (Utils.DrawUtil.StringToBoolean(Utils.DrawUtil.GetUserKey(KeyGridVisible)) == true)
                    Utils.DrawUtil.DeleteUserKey(KeyGridVisible);
            }
        }
        public ToolStripMenuItem MenuItem
        {
            get { return menuItem; }
            set
            {
                menuItem = value;
            }
        }

        public void MenuPopup(object sender, EventArgs e)
        {
            // Without tabs the entry is disabled and unchecked; otherwise the check mark mirrors
            // the renderer's grid state.
            bool state = this.Editor.HasTabs;
            MenuItem.Enabled = state;
            bool visible = false;
            if (state)
                visible = this.Editor.Renderer.GridVisible;
            MenuItem.Checked = visible;
        }
        private ToolStripMenuItem menuItem;
    }
}
