/*
 * Moves the atoms of selected rotated model fragments back to their stored original coordinates
 * and clears each fragment's rotated mark, all inside one undo block labelled "restore
 * coordinates". MenuPopup enables the item when at least one selected fragment is a rotated model
 * whose atoms all have original coordinates. ActionPerformed acts on every selected rotated model
 * and leaves atoms without stored coordinates where they are.
 */
using System;
using System.Windows.Forms;
using System.ComponentModel;
using CALSARIX.Draw.Interfaces;
using CALSARIX.Draw.Chemistry;
using CALSARIX.Draw.Chemistry.IO;
using CALSARIX.Draw.Nodes;
using CALSARIX.Draw.Utils;

namespace CALSARIX.Draw.Modules.Editor.Actions
{
	[EditorBrowsable(EditorBrowsableState.Never)]
	public class RestoreCoord3DAction : EditorAction, IMenuPopupListener
	{
        public RestoreCoord3DAction(GenericEditorModule editor, Widget w) : base(editor, w)
		{
		}
		
        /// <summary>
        /// Restores the original coordinates of selected rotated models
        /// </summary>
        /// <param name="editor">sender of the event</param>
        /// <param name="action">restore coordinates action</param>
		public override void ActionPerformed(object editor, EventArgs action)
		{
            if (Editor.Selection != null)
            {
                Editor.BeginUndoBlock("restore coordinates");
                // Selected fragments come from the selected-objects hash under Fragment.OTYPE; a
                // missing entry still produces an empty undo block.
                System.Collections.ArrayList fragList = (System.Collections.ArrayList)Editor.GetSelectedObjectsHash()[Fragment.OTYPE];
                if (fragList != null)
                {
                    foreach (Fragment frag in fragList)
                    {
                        if (frag.IsAModel && frag.IsARotatedModel)
                        {
                            System.Collections.ArrayList atoms = frag.AtomsAll;
                            if (atoms != null)
                            {
                                foreach (Atom atom in atoms)
                                {
                                    // OriginalCoords is stored scaled by ANGSTROMS_PER_OBJECT_UNIT
                                    // with y flipped; the conversion below works on the new
                                    // Point3d, not on the stored value.
                                    Point3d origCoord = atom.OriginalCoords != null ? new Point3d(atom.OriginalCoords) : null;
                                    if (origCoord != null)
                                    {
                                        // Converts to object units: with stored (a, b, c) and
                                        // factor k, the target becomes (a/k, -b/k, c/k).
                                        origCoord.Set(origCoord.x / SkcWriter.ANGSTROMS_PER_OBJECT_UNIT, -origCoord.y / SkcWriter.ANGSTROMS_PER_OBJECT_UNIT, origCoord.z / SkcWriter.ANGSTROMS_PER_OBJECT_UNIT);
                                        // Passes Translate the offset from the atom's current Xyz
                                        // to the target.
                                        atom.Translate(origCoord.x - atom.Xyz.x, origCoord.y - atom.Xyz.y, origCoord.z - atom.Xyz.z);
                                        // Writes the stored value back by the inverse conversion,
                                        // multiplying by k and flipping y again, so it returns to
                                        // (a, b, c) up to floating-point rounding.
                                        atom.OriginalCoords.Set(origCoord.x * SkcWriter.ANGSTROMS_PER_OBJECT_UNIT, -origCoord.y * SkcWriter.ANGSTROMS_PER_OBJECT_UNIT, origCoord.z * SkcWriter.ANGSTROMS_PER_OBJECT_UNIT);
                                    }
                                }
                            }
                            // Cleared even when some atoms had no stored coordinates and stayed
                            // put.
                            frag.IsARotatedModel = false;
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
                System.Collections.ArrayList fragList = (System.Collections.ArrayList)Editor.GetSelectedObjectsHash()[Fragment.OTYPE];
                if (fragList != null)
                {
                    foreach (Fragment frag in fragList)
                    {
                        // Any one qualifying fragment enables the item; the loop does not stop at
                        // the first match.
                        if (frag.IsAModel && frag.IsARotatedModel && frag.AllHasOrigCoords())
                        {
                            enabled = true;
                        }
                    }
                }
            }
            menuItem.Enabled = enabled;
        }
	}
}
