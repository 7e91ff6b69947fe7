/*
 * Turns the prohibition of hydrogen substituents on or off for atoms, and ticks the matching
 * submenu entry. UpdateMenuItemChecked looks for one hydrogen count shared by every selected atom.
 * ActionPerformed writes -1 to prohibit, or removes the count properties to switch off. The -1 it
 * writes is the value the checkmark test looks for.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Windows.Forms;
using CALSARIX.Draw.Chemistry;
using CALSARIX.Draw.Gui;
using CALSARIX.Draw.Nodes;
using CALSARIX.Draw.Rendering;

namespace CALSARIX.Draw.Modules.Editor.Tools 
{
	[EditorBrowsable(EditorBrowsableState.Never)]
	public class HydrogenSubTool : AtomAnnotationTool
	{
		public const string PRON = "pron";
		public const string PROFF = "proff";

        public HydrogenSubTool(GenericEditorModule editor, Widget w)
            : base(editor, w)
		{
		}

		public override void UpdateMenuItemChecked(ToolStripMenuItem item, ArrayList selectedObjs)
		{
            if (item is DrawMenuItem && selectedObjs != null)
            {
                // -2 means no atom seen yet, or counts that differ. The first atom replaces it,
                // and any later mismatch sets it back to -2 and stops the scan. Counts -1, -1 tick
                // the on entry; -1, 0 leave both entries unticked, as does a selection without
                // atoms.
                int hydrogenCount = -2;
                foreach (Node node in selectedObjs)
                {
                    if (node is Atom)
                    {
                        if (hydrogenCount < -1)
                        {
                            hydrogenCount = (node as Atom).HydrogenCount;
                        }
                        else if (hydrogenCount != (node as Atom).HydrogenCount)
                        {
                            hydrogenCount = -2;
                            break;
                        }
                    }
                }

                ToolStripItemCollection subItems = ((DrawMenuItem) item).DropDown.Items;
                if (subItems != null)
                {
                    foreach (var dmenu in subItems)
                    {
                        ToolStripMenuItem dm = dmenu as ToolStripMenuItem;
                        if (dm != null)
                        {
                            string menuItemName = ((DrawMenuItem) dm).MenuName;

                            if (menuItemName.Equals(PRON))
                            {
                                dm.Checked = hydrogenCount == -1;
                            }
                            else if (menuItemName.Equals(PROFF))
                            {
                                // A shared count of 0 ticks the off entry.
                                dm.Checked = hydrogenCount == 0;
                            }
                        }
                    }
                }
            }
		}


		public override void menuItem_click(Object sender, EventArgs e)
		{
			ActionPerformed(sender, e);
		}

        public void ActionPerformed(Object sender, EventArgs e) {
            if (sender is DrawMenuItem)
            {
                string name = ((DrawMenuItem)sender).MenuName;

                // With no atoms held, the action applies to every atom of the molecule on the
                // canvas, which is cast to MoleculeRenderer here.
                if (atoms == null)
                {
                    Molecule mol = ((MoleculeRenderer)TheCanvas).Molecule;
                    atoms = mol.Atoms;
                }

                if (name.Equals(PRON))
                {
                    // Each loop runs inside an undo block when an editor is present, so one undo
                    // reverts all atoms together.
                    if (Editor != null)
                        Editor.BeginUndoBlock("Prohibit hydrogen substituents to atom");
                    
                    for (int j = 0; j < atoms.Count; j++)
                        ((Atom)atoms[j]).HydrogenCount = -1;
                    
                    if (Editor != null)
                        Editor.EndUndoBlock();
                }
                else if (name.Equals(PROFF))
                {
                    if (Editor != null)
                        Editor.BeginUndoBlock("Prohibit hydrogen substituents to atom set to off");

                    for (int j = 0; j < atoms.Count; j++)
                    {
                        Node atom = (Node)atoms[j];
                        // Both the count and its minimum are removed, not reset to a value.
                        atom.RemoveProperty(Atom.HYDROGENCOUNT);
                        atom.RemoveProperty(Atom.HYDROGENCOUNT_MIN);
                    }

                    if (Editor != null)
                        Editor.EndUndoBlock();
                }
            }
            // The canvas is redrawn even when the sender is not a DrawMenuItem and nothing
            // changed.
            TheCanvas.UpdateContents();
            TheCanvas.ParentComponent.Refresh();
        }

    }
}
