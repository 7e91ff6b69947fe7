/*
 * Undoes 3D markup on the current selection. ActionPerformed destroys each selected Feature3D and
 * unfixes each selected atom whose position is fixed, all inside one undo block labelled "clear
 * 3D", then refreshes the renderer. MenuPopup runs when the Edit menu opens and enables the item
 * only when the selected-objects hash holds at least one Feature3D.
 */
using System;
using System.Windows.Forms;
using System.ComponentModel;
using CALSARIX.Draw.Interfaces;
using CALSARIX.Draw.Chemistry;


namespace CALSARIX.Draw.Modules.Editor.Actions
{
	[EditorBrowsable(EditorBrowsableState.Never)]
	public class Clear3DAction : EditorAction, IMenuPopupListener
	{
        public Clear3DAction(GenericEditorModule editor, Widget w) : base(editor, w)
		{
		}
		
        /// <summary>
        /// Removes selected 3D features and clears fixed atom positions
        /// </summary>
        /// <param name="editor">sender of the event</param>
        /// <param name="action">3D removal action</param>
		public override void ActionPerformed(object editor, EventArgs action)
		{
            // With no selection nothing happens, not even an empty undo block.
            if (Editor.Selection != null)
            {
                Editor.BeginUndoBlock("clear 3D");
                System.Collections.ArrayList selList = Editor.Selection;
                // Walks the list from the last index down and rechecks the bound on each pass. If
                // entries leave the list while features are destroyed, the loop skips indexes that
                // no longer exist instead of reading past the end.
                for (int i = selList.Count - 1; i >= 0; i--)
                {
                    if (i < selList.Count)
                    {
                        // The as-cast gives null for entries that are not a Node; null fails both
                        // type tests below and is skipped.
                        Nodes.Node node = selList[i] as Nodes.Node;
                        if (node is Feature3D)
                        {
                            ((Feature3D)node).Destroy();
                        }
                        else if ((node is Atom) && ((Atom)node).FixedPosition)
                        {
                            ((Atom)node).FixedPosition = false;                            
                        }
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
                // The hash is indexed by an object type key and yields a list of selected objects
                // of that type. A missing key or an empty list leaves the item disabled, so a
                // selection of fixed atoms alone does not enable it.
                System.Collections.ArrayList feature3DList = (System.Collections.ArrayList)Editor.GetSelectedObjectsHash()[Feature3D.OTYPE];
                if (feature3DList != null && feature3DList.Count > 0)
                {
                    enabled = true;                    
                }
            }
            MenuItem.Enabled = enabled;
        }
	}
}
