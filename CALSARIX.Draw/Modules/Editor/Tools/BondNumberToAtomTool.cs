/*
 * Builds and answers the atom context menu for unsaturation and ring-bond-count settings.
 * AddMenuItemsToPopup reads the inherited atom selection, skips reagent fragments, registers the
 * candidate items, and shows the popup; UpdateMenuItemChecked ticks the submenu entry that every
 * selected atom shares. A click reaches ActionPerformed through menuItem_click. ActionPerformed
 * ages each selected atom, writes the chosen value to every atom that is not a multi-end atom
 * inside one undo block, and refreshes the canvas. The string constants are the menu names
 * compared against DrawMenuItem.MenuName.
 */
using System;
using System.Collections;
using System.Windows.Forms;
using System.ComponentModel;
using CALSARIX.Draw.Chemistry;
using CALSARIX.Draw.Nodes;
using CALSARIX.Draw.Rendering;
using EditorModule = CALSARIX.Draw.Modules.Editor.GenericEditorModule;

namespace CALSARIX.Draw.Modules.Editor.Tools
{
	[EditorBrowsable(EditorBrowsableState.Never)]
	public class BondNumberToAtomTool:AtomAnnotationTool
	{
		public const System.String UNSAT = "unsaturate";
		public const System.String SATON = "saton";
		public const System.String SATOFF = "satoff";
		public const System.String RINGBONDS = "ringbonds";
		public const System.String ASDRAWN = "asdrawn";
		/// <summary>
		/// ZERO maps to a stored ring bond count of -1, not 0, because 0 is the value that ticks
		/// the ROFF entry.
		/// </summary>
		public const System.String ZERO = "0";
		public const System.String TWO = "2";
		public const System.String THREE = "3";
		public const System.String FOUR = "4";
		public const System.String ROFF = "ringbondoff";
		public BondNumberToAtomTool(EditorModule editor, Widget w):base(editor, w)
		{
		}
		
		public override void  AddMenuItemsToPopup(System.Collections.ArrayList currentMenuItems, System.EventArgs ev, CanvasObject canvasObject, Canvas canvas)
		{
			_ = ((MoleculeRenderer) canvas).Molecule;
			// UpdateAtoms is called before atoms is read, and ActionPerformed later acts on the
			// same atoms list, so the popup and the click work on one selection.
			UpdateAtoms();
			bool bReagent = CheckForReagentFragment();
			
			// A null or empty selection, or a reagent fragment, shows no popup at all.
			if (atoms != null && atoms.Count > 0 && bReagent == false)
			{
				if (currentMenuItems != null)
				{
					ClearActiveMenuItems();
					for (int c = 0; c < currentMenuItems.Count; c++)
					{												
						System.ComponentModel.Component btn = (System.ComponentModel.Component) currentMenuItems[c];
						// grps stays true only if every selected atom is named "Pol" or is a
						// multi-end atom; any other atom clears it. The test ignores btn, so it
						// gives the same answer for each item. When it is true, the first pass
						// returns before any item is added and no popup is displayed.
						bool grps = true;
						for (int i = 0; i < atoms.Count; i++)
						{
							Atom a = (Atom) atoms[i];
							if (!"Pol".Equals((System.String) a.GetProperty(Atom.NAME)))
							{
								if (!a.MultiEndAtom)
								{
									grps = false;
									break;
								}
							}
						}
						if (grps == true)
						{							
							return ;
						}
						// Ixlarix generic groups get no items added, but the popup is still
						// displayed.
						if (!IxlarixTool.IsIxlarixGenericGroup(atoms))
						{
							// Ticks the submenu entry that matches the selection before the item
							// is registered under the atom object type.
							UpdateMenuItemChecked(btn as ToolStripMenuItem, atoms);
							AddToActiveMenuItems(btn, Atom.OTYPE);
						}
					}
				}
				// Non-mouse events have no position, so the popup is placed at 0,0.
				if (ev is MouseEventArgs)
				{
					DisplayMenuItems(((MouseEventArgs) ev).X, ((MouseEventArgs) ev).Y, false);
				}
				else
				{
					DisplayMenuItems(0, 0, false);
				}
			}
		}
		
		public override void  UpdateMenuItemChecked(ToolStripMenuItem item, System.Collections.ArrayList selectedObjs)
		{
			// Only DrawMenuItem items carry a MenuName; any other item, or a null selection,
			// leaves the check marks as they are.
			if (item is Gui.DrawMenuItem && selectedObjs != null)
			{
                string itemName = (item as Gui.DrawMenuItem).MenuName;
                if (itemName.Equals(UNSAT)) {
                    // The value -1 means mixed, or that no atom was seen, and it ticks neither
                    // entry. Example: two unsaturated atoms give 1 and tick SATON, while one
                    // unsaturated and one saturated atom give -1. Non-atom nodes are skipped.
                    int currentState = -1;
                    foreach (Node next in selectedObjs) {
                        if (next is Atom) {
                            int unsat = ((next as Atom).Unsaturated) ? 1 : 0;
                            if (currentState < 0)
                                currentState = unsat;
                            else if (currentState != unsat) {
                                currentState = -1;
                                break;   // all or nothing
                            }
                        }
                    }
                    ToolStripItemCollection items = item.DropDown.Items;
                    if (items != null) {
                        foreach (Gui.DrawMenuItem menu in items) {
                            string menuItem = menu.MenuName;
                            if (menuItem.Equals(SATON))
                                menu.Checked = (currentState == 1);
                            else if (menuItem.Equals(SATOFF))
                                menu.Checked = (currentState == 0);
                        }
                    }
                }
                else if (itemName.Equals(RINGBONDS)) {
                    // -3 is the unset/mixed marker because -2 (as drawn), -1 (zero) and 0 (off)
                    // are real stored counts, so the < -2 test means no atom has been read yet.
                    // Example: counts 3 and 3 tick THREE, while counts 3 and 2 reset to -3 and
                    // nothing is ticked.
                    int currentState = -3;
                    foreach (Node next in selectedObjs) {
                        if (next is Atom) {
                            int rb = (next as Atom).RingBondCount;
                            if (currentState < - 2)
                                currentState = rb;
                            else if (currentState != rb) {
                                currentState = -3;
                                break;  // all or nothing
                            }
                        }
                    }
                    ToolStripItemCollection items = item.DropDown.Items;
                    if (items != null) {
                        foreach (Gui.DrawMenuItem menu in items) {
                            string menuItem = menu.MenuName;
                            if (menuItem.Equals(ASDRAWN))
                                menu.Checked = (currentState == -2);
                            else if (menuItem.Equals(ZERO))
                                menu.Checked = (currentState == -1);
                            else if (menuItem.Equals(TWO))
                                menu.Checked = (currentState == 2);
                            else if (menuItem.Equals(THREE))
                                menu.Checked = (currentState == 3);
                            else if (menuItem.Equals(FOUR))
                                menu.Checked = (currentState == 4);
                            else if (menuItem.Equals(ROFF))
                                menu.Checked = (currentState == 0);
                        }
                    }
                }
            }
		}
		
		public  override void  menuItem_click(System.Object sender, System.EventArgs ev)
		{
			ActionPerformed(sender, ev);
		}
		
		public void  ActionPerformed(System.Object sender, System.EventArgs e)
		{
			// With no selection the method returns before the canvas refresh.
			if (atoms == null)
				return ;
			if (sender is Gui.DrawMenuItem)
			{
				System.String menuName = ((Gui.DrawMenuItem) sender).MenuName;
				int newbondcount = 0;
				// Every selected atom is aged, including multi-end atoms that the setters below
				// leave unchanged.
				foreach (object node in atoms)
				{
					((Atom) node).AgeUp();
				}
				if (menuName.Equals(SATON) || menuName.Equals(SATOFF))
				{
					if (menuName.Equals(SATON))
					{
						if (Editor != null)
						{
							// Each change is wrapped in its own undo block when an editor is
							// attached; without one the atoms are still changed.
							Editor.BeginUndoBlock("Atom Unsaturated bond set to on");
						}
						for (int j = 0; j < atoms.Count; j++)
						{
							Atom aa = (Atom) atoms[j];
							if (!aa.MultiEndAtom)
								aa.Unsaturated = true;
						}
						if (Editor != null)
						{
							Editor.EndUndoBlock();
						}
					}
					else
					{
						if (Editor != null)
						{
							Editor.BeginUndoBlock("Atom Unsaturated bond set to off");
						}
						for (int j = 0; j < atoms.Count; j++)
						{
							Atom aa = (Atom) atoms[j];
							if (!aa.MultiEndAtom)
								aa.Unsaturated = false;
						}
						if (Editor != null)
						{
							Editor.EndUndoBlock();
						}
					}
				}
				else
				{
					// newbondcount 0 marks that no numeric count was chosen. ASDRAWN and ROFF do
					// their own work and leave it at 0, so the shared block at the end is skipped
					// for them.
					newbondcount = 0;
					if (menuName.Equals(ASDRAWN))
					{
						if (Editor != null)
						{
							Editor.BeginUndoBlock("Atom ring bond count set to as drawn");
						}
                        for (int j = 0; j < atoms.Count; j++) {
                            Atom aa = (Atom) atoms[j];
                            if (!aa.MultiEndAtom)
                                aa.RingBondCount = -2;
                        }
                        if (Editor != null) {
                            Editor.EndUndoBlock();
                        }
                    } else if (menuName.Equals(ZERO)) {
                        // Zero is stored as -1 because 0 here would mean that no count was chosen.
                        newbondcount = - 1;
                    } else if (menuName.Equals(TWO)) {
                        newbondcount = 2;
                    } else if (menuName.Equals(THREE)) {
                        newbondcount = 3;
                    } else if (menuName.Equals(FOUR)) {
                        newbondcount = 4;
                    } else if (menuName.Equals(ROFF)) {
                        if (Editor != null) {
                            Editor.BeginUndoBlock("Atom ring bond count set to off");
                        }
                        for (int j = 0; j < atoms.Count; j++) {
                            Atom aa = (Atom) atoms[j];
                            if (!aa.MultiEndAtom)
                                aa.RemoveProperty(Atom.RINGBONDCOUNT);
                        }
                        if (Editor != null) {
                            Editor.EndUndoBlock();
                        }
                    }
                    if (newbondcount != 0)
                    {
                        if (Editor != null)
                        {
                            // The label takes the menu name; for example, choosing "3" records
                            // "Atom ring bond count set to 3".
                            Editor.BeginUndoBlock("Atom ring bond count set to " + menuName);
                        }
                        for (int j = 0; j < atoms.Count; j++)
                        {
                            Atom aa = (Atom) atoms[j];
                            if (!aa.MultiEndAtom)
                                aa.RingBondCount = newbondcount;
                        }
                        if (Editor != null)
                        {
                            Editor.EndUndoBlock();
                        }
                    }
                }
            }
            // Runs for any sender, including a menu name that matched nothing, so the canvas is
            // redrawn even when no atom changed.
            TheCanvas.Refresh();
        }
    }
}
