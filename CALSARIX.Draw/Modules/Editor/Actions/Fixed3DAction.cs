/*
 * Toggles the fixed-position flag on selected atoms inside one undo block labelled "create Fixed
 * Position", then refreshes the renderer. MenuPopup enables the menu item only when the
 * selected-objects hash lists at least one atom.
 */
using System;
using System.Windows.Forms;
using System.ComponentModel;
using CALSARIX.Draw.Interfaces;

namespace CALSARIX.Draw.Modules.Editor.Actions
{
	[EditorBrowsable(EditorBrowsableState.Never)]
	public class Fixed3DAction : EditorAction, IMenuPopupListener
	{
        public Fixed3DAction(GenericEditorModule editor, Widget w) : base(editor, w)
		{
		}
		
        /// <summary>
        /// Toggles the fixed position of the selected atoms
        /// </summary>
        /// <param name="editor">sender of the event</param>
        /// <param name="action">fixed position action</param>
		public override void ActionPerformed(object editor, EventArgs action)
		{
            // A null selection skips everything, including the undo block.
            if (Editor.Selection != null)
            {
                Editor.BeginUndoBlock("create Fixed Position");
                // Each atom flips on its own: with one fixed and one free atom selected, the first
                // ends free and the second fixed. Objects that are not atoms are left as they are.
                foreach (System.Object obj in Editor.Selection)
                {
                    if (obj is Chemistry.Atom)
                    {
                        ((Chemistry.Atom)obj).FixedPosition = !((Chemistry.Atom)obj).FixedPosition;
                    }
                }
                Editor.EndUndoBlock();
                Editor.Renderer.Refresh();
            }
		    
        }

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
            bool enabled = false;
            if ((Editor != null) && (Editor.Molecule != null))
            {
                // A missing atom entry or an empty list leaves the item disabled; a missing editor
                // or molecule also disables it.
                System.Collections.ArrayList atoms = (System.Collections.ArrayList)Editor.GetSelectedObjectsHash()[Chemistry.Atom.OTYPE];
                if ( atoms != null && atoms.Count > 0)
                {
                    enabled = true;                    
                }
            }
            MenuItem.Enabled = enabled;
        }
	}
}
