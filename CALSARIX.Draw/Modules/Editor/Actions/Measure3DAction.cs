/*
 * Toggles the renderer preference DisplayMeasuredValueFor3D, then resets and refreshes the
 * renderer. MenuPopup shows that same preference as the menu item's check mark, so the mark
 * reflects the state the next click will invert.
 */
using System;
using System.Windows.Forms;
using System.ComponentModel;
using CALSARIX.Draw.Interfaces;

namespace CALSARIX.Draw.Modules.Editor.Actions
{
    [EditorBrowsable(EditorBrowsableState.Never)]
    public class Measure3DAction : EditorAction, IMenuPopupListener
    {
        public Measure3DAction(GenericEditorModule editor, Widget w) : base(editor, w)
        {
        }

        public override void ActionPerformed(object editor, EventArgs action)
        {
            // Each call inverts the current flag, so two calls in a row leave it as it began.
            Editor.Renderer.prefs.DisplayMeasuredValueFor3D = !Editor.Renderer.prefs.DisplayMeasuredValueFor3D;
            Editor.Renderer.Reset();
            Editor.Renderer.Refresh();
        }
        #region IMenuPopupListener Members

        // implements IMenuPopupListener
        // triggered by Edit menu Popup, updates menu items state 
        private System.Windows.Forms.ToolStripMenuItem menuItem;

        public System.Windows.Forms.ToolStripMenuItem MenuItem
        {
            get
            {
                return menuItem;
            }
            set
            {
                menuItem = value;
            }
        }

        public void MenuPopup(object sender, System.EventArgs e)
        {
            if ((Editor != null) && (Editor.Molecule != null))
            {
                // The item is enabled here; its check mark follows the current
                // preference.
                MenuItem.Enabled = true;
                bool state = Editor.Renderer.prefs.DisplayMeasuredValueFor3D;
                MenuItem.Checked = state;
            }
            else
            {
                // The check mark is not updated on this path and keeps whatever state it last had.
                MenuItem.Enabled = false;
            }
            
        }
	#endregion
	}
}
