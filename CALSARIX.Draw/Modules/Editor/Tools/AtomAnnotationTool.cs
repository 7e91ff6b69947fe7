/*
 * Offers atom-annotation commands in a context menu and clears annotations from atoms. Before the
 * popup is shown, UpdateAtoms picks the atoms to act on: either the selected atoms or, when
 * nothing at all is selected and no child object is set, every atom of the molecule. The menu
 * items are then filtered against those atoms. RemoveAtomAnnotation strips an atom back to its
 * name, style, R-group and stereo-box properties, drops its mapping, related S-groups and stereo
 * group, and turns the query names L, A and Q into carbon.
 */
using System;
using System.Collections;
using System.Windows.Forms;
using CALSARIX.Draw.Chemistry;
using CALSARIX.Draw.Gui;
using CALSARIX.Draw.Nodes;
using CALSARIX.Draw.Rendering;
using CALSARIX.Draw.Utils;


namespace CALSARIX.Draw.Modules.Editor.Tools
{
    [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never) ] 
	public class AtomAnnotationTool : EditorTool
	{
		/// <summary>
		/// Atoms are the only object type this tool reports handling.
		/// </summary>
		internal static NodeProperty[] toolObjectTypes = new NodeProperty[]{Atom.OTYPE};
        /// <summary>
        /// Atoms the popup acts on, refreshed by UpdateAtoms; this can be null when the selection
        /// holds no atoms.
        /// </summary>
        [CleanupHint(CleanupHint.Hint.SetNull)]
        protected ArrayList atoms;

        public AtomAnnotationTool(GenericEditorModule editor, Widget w) : base(editor, w) { }

		public override NodeProperty[] HandledObjectTypes
		{
			get
			{
				return AtomAnnotationTool.toolObjectTypes;
			}
		}

        public void UpdateAtoms()
        {
            Molecule mol = this.Editor.Molecule;
            atoms = (ArrayList)this.Editor.GetSelectedObjectsHash()[Atom.OTYPE];

            // Falling back to all atoms needs a selection that is empty of every type, no child
            // object, and a molecule with atoms; a selection holding only bonds leaves atoms null.
            if (this.Editor.GetSelectedObjectsHash().Count <= 0 && this.childObject == null 
                && mol.AtomCount > 0) // just consider all atoms then
            {
                atoms = mol.Atoms;
            }
        }

		public override void AddMenuItemsToPopup(System.Collections.ArrayList currentMenuItems, System.EventArgs ev, CanvasObject canvasObject, Canvas canvas)
		{
            UpdateAtoms();
            bool selectionIsReagentIdRGroup = CheckForReagentFragment();

		    // Nothing is shown when no atoms apply or when the selection is a reagent R-group.
		    if (atoms != null && atoms.Count > 0 && !selectionIsReagentIdRGroup)
            {
                if (currentMenuItems != null)
                {
                    ClearActiveMenuItems();

                    for (int i = 0; i < currentMenuItems.Count; i++)
                    {
                        System.ComponentModel.Component item = (System.ComponentModel.Component)currentMenuItems[i];
                        bool disableMenuItem = true;
                        // This check does not depend on the menu item: items are added only when
                        // at least one atom is neither named Pol nor a multi-end atom, and the
                        // atoms are not an IxlarixTool generic group.
                        for (int j = 0; j < atoms.Count; j++)
                        {
                            Atom a = (Atom)atoms[j];
                            if (!"Pol".Equals((string)a.GetProperty(Atom.NAME)) && !a.MultiEndAtom)
                            {
                                disableMenuItem = false;
                                break;
                            }
                        }
                        if (disableMenuItem == false && !IxlarixTool.IsIxlarixGenericGroup(atoms))
                        {
                            UpdateMenuItemChecked(item as ToolStripMenuItem, atoms);
                            this.AddToActiveMenuItems(item, Atom.OTYPE);
                        }
                    }
                }

                // Events without mouse coordinates place the menu at 0,0.
                if (ev is MouseEventArgs)
                {
                    this.DisplayMenuItems(((MouseEventArgs)ev).X, ((MouseEventArgs)ev).Y, false);
                }
                else
                {
                    this.DisplayMenuItems(0, 0, false);
                }

            }

            return;
		}

		public static void RemoveAtomAnnotation(Canvas canvas, Atom atom)
		{
            // The atom-atom mapping is removed before the property sweep.
            DeleteAtomAtomMappingTool.RemoveMapping(canvas, atom);
			// remove all properties but the basic atom properties
			ArrayList properties = atom.Properties;
			string atomName = atom.GetStringProperty(Atom.NAME);
			if (properties != null)
			{
				// Walking backwards means that removing a property doesn't shift the entries not
				// yet visited.
				for (int i = properties.Count - 1; i >= 0; i--)
				{
					NodeProperty child = (NodeProperty)properties[i];
					
					// The six style properties, the atom name, and any property whose name
					// contains rgroup or the stereo care box property name are kept; every other
					// property is removed.
					if ((child != ChemGraphicsObject.PEN_COLOR && child != ChemGraphicsObject.FONT_NAME && child != ChemGraphicsObject.SIZE &&
						child != ChemGraphicsObject.BOLD && child != ChemGraphicsObject.ITALIC && child != ChemGraphicsObject.UNDERLINE))
						{
						string childChar = child.PropertyName;
						if (child != Atom.NAME && childChar.IndexOf("rgroup") < 0 && childChar.IndexOf(Atom.STEREOCAREBOX.PropertyName) < 0)
						{
							atom.RemoveProperty(child);
						}
					}
				}
			}
			// remove possibly existing S-group defining PLUS signs
			atom.RemoveRelatedSgroup("LINKNODE");
			atom.RemoveRelatedSgroup("DAT");
            atom.RemoveFromStereogroup();
            Molecule mol = (Molecule)atom.GetParent(Molecule.OTYPE);

			// The query names L, A and Q become C; any other name is set back to the value read
			// before the sweep.
			if (atomName.Equals("L") || atomName.Equals("A") || atomName.Equals("Q"))
			{
				atom.SetProperty(Atom.NAME, "C");
			}
			else
			{
				atom.SetProperty(Atom.NAME, atomName);
			}
            return;
        }

		public override bool MouseReleased(MouseEventArgs e, CanvasObject canvasObject)
		{
			return base.MouseReleased(e, canvasObject);
		}
    }    
}
