/*
 * Builds and handles the right-click menu for atoms selected in the structure editor.
 * AddMenuItemsToPopup first refreshes the inherited `atoms` selection with UpdateAtoms. It then
 * decides which entries to show or enable from the reaction context, the atom names and the
 * attachment points on the molecule's main abbreviation. A chosen entry reaches ActionPerformed
 * through menuItem_click, which dispatches on the entry's MenuName. Most branches rewrite atom
 * properties inside an undo block; others build attachment-point Sgroups and "LGRP" leaving-group
 * superatoms for sequence editing. Every call to ActionPerformed finishes by re-aromatizing,
 * collecting valence errors and setting `atoms` to null, so the selection must be refreshed before
 * the next action.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using CALSARIX.Draw.Chemistry;
using CALSARIX.Draw.Gui;
using CALSARIX.Draw.Modules.Editor.Dialogs;
using CALSARIX.Draw.Nodes;
using CALSARIX.Draw.Rendering;
using CALSARIX.Draw.Utils;
using _Point = System.Drawing.Point;

namespace CALSARIX.Draw.Modules.Editor.Tools
{
	[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
	public class AtomNameTool : AtomAnnotationTool
	{
		#region Constructor

		public AtomNameTool(GenericEditorModule editor, Widget w)
			: base(editor, w)
		{
		}

		#endregion Constructor

		#region Public Methods

		/// <summary>
		/// Picks the entries of currentMenuItems to activate for the current atom selection, then
		/// displays them; it returns without displaying anything if the selection is empty,
		/// currentMenuItems is null, or the selection is a reagent fragment.
		/// </summary>
		public override void AddMenuItemsToPopup(ArrayList currentMenuItems, EventArgs ev, CanvasObject canvasObject, Canvas canvas)
		{
			// Resolves the molecule from the passed canvas first, then the object's own canvas,
			// and only then falls back to the editor's molecule.
			Molecule mol;
			if (canvas != null)
				mol = ((MoleculeRenderer)canvas).Molecule;
			else if (canvasObject.TheCanvas != null)
				mol = ((MoleculeRenderer)canvasObject.TheCanvas).Molecule;
			else
				mol = Editor.Molecule;

			// UpdateAtoms must run before `atoms` is read, because ActionPerformed leaves it null
			// after every action.
			UpdateAtoms();
			bool reagentFragment = CheckForReagentFragment();

			if ((atoms != null) && (atoms.Count > 0))
			{
				bool isReactant = false;
				bool isProduct = false;
				bool isDiffDrawingArea = false;
				ReactionArrow reactionArrow = null;
				// The inherited childObject anchors the reaction lookup. When it is null, the
				// first selected atom is stored in it and used for the rest of this call.
				if (childObject != null)
					reactionArrow = ReactionSupport.GetArrow((Molecule)childObject.GetParent(Molecule.OTYPE));
				else
				{
					childObject = (ChemObject)atoms[0];
					if (childObject != null)
						reactionArrow = ReactionSupport.GetArrow((Molecule)childObject.GetParent(Molecule.OTYPE));
				}
				// REACTION_TYPE_NONE means the molecule holding childObject has no reaction arrow
				// context, and the role logic below is skipped.
				ReactionSupport.ReactionType reactionType = ReactionSupport.GetReactionType(reactionArrow);
				ReactionSupport.ObjectReactionType selObjectLocation =
					default(ReactionSupport.ObjectReactionType);

				if (childObject is ChemObject)
					selObjectLocation = ReactionSupport.GetObjectLocation(reactionArrow, childObject);

				if (reactionType != ReactionSupport.ReactionType.REACTION_TYPE_NONE)
				{
					// Compares each selected atom's reaction area with the anchor's. One mismatch
					// sets isDiffDrawingArea and leaves both isReactant and isProduct false.
					for (int i = 0; i < atoms.Count; i++)
					{
						ReactionSupport.ObjectReactionType tempObjectLocation =
							ReactionSupport.GetObjectLocation(reactionArrow, (ChemObject)atoms[i]);
						if (selObjectLocation != tempObjectLocation)
						{
							isDiffDrawingArea = true;
							break;
						}
					}
					if (!isDiffDrawingArea)
					{
						if (selObjectLocation == ReactionSupport.ObjectReactionType.OBJECT_REACTANT)
						{
							isReactant = true;
						}
						else if (selObjectLocation == ReactionSupport.ObjectReactionType.OBJECT_PRODUCT)
						{
							isProduct = true;
						}
					}
				}

				if (currentMenuItems != null && !reagentFragment)
				{
					// Rebuilds the active list from scratch, so entries from an earlier popup do
					// not carry over.
					ClearActiveMenuItems();
					for (int i = 0; i < currentMenuItems.Count; i++)
					{
						System.ComponentModel.Component menuComponent = (System.ComponentModel.Component)currentMenuItems[i];
						string menuName = string.Empty;
						if (menuComponent is DrawMenuItem)
							menuName = ((DrawMenuItem)menuComponent).MenuName;
						// True only when every selected atom is a MultiEndAtom. When it is true,
						// the catch-all branch at the end adds nothing.
						bool multiEndAtomSelected = true;
						for (int j = 0; j < atoms.Count; j++)
						{
							if (!((Atom)atoms[j]).MultiEndAtom)
								multiEndAtomSelected = false;
						}

						// Sequence definitions look only at the first selected atom. Its submenu
						// states are set here, and the entry itself is then added by the final
						// catch-all branch below.
						if (menuName.Equals(AtomNameTool.SEQUENCEDEFS))
						{
							#region Sequence Defs
							Atom tAtom = atoms[0] as Atom;
							if (tAtom == null)
							{
								((ToolStripMenuItem)menuComponent).Visible = false;
								// Leaves the whole method, so no menu is displayed when the first
								// selected item is not an Atom.
								return;
							}
							else
								((ToolStripMenuItem)menuComponent).Visible = true;

							ToolStripItemCollection subItems = ((ToolStripMenuItem)menuComponent).DropDown.Items;
							if (tAtom != null)
							{
								// For an atom with no bonds, the only usable item is ATTACHMENTS.
								// Every other submenu item is disabled and hidden.
								if (tAtom.Bonds == null || tAtom.BondCount == 0)
								{
									if (subItems != null)
									{
										foreach (DrawMenuItem item in subItems)
										{
											if (item.MenuName.Equals(AtomNameTool.ATTACHMENTS))
											{
												item.Enabled = true;
											}
											else
											{
												item.Enabled = false;
												item.Visible = false;
											}
										}
									}
								}
								else if (tAtom.AtomCount > 0 || tAtom.BondCount > 0)
								{
									if (subItems != null)
									{
										foreach (DrawMenuItem item in subItems)
										{
											string subName = item.MenuName;

											if (subName.Equals(AtomNameTool.ADDATOMS))
											{
												// Selecting every atom of the editor molecule
												// disables ADDATOMS. Otherwise it is enabled only
												// while the atom has no attachment point of its own.
												if (atoms.Count == Editor.Molecule.AtomCount)
													item.Enabled = false;
												else
													item.Enabled = !HasAnyAttachmentPointForThisAtom(tAtom);
											}
											if (subName.Equals(AtomNameTool.ATTACHMENTS))
											{
												if (atoms.Count == Editor.Molecule.AtomCount)
													item.Enabled = false;
												else
													item.Enabled = true;
											}

											if (subName.Equals(AtomNameTool.REMOVEATTACHPOINT))
											{
												if (atoms.Count == Editor.Molecule.AtomCount)
												{
													// With the whole molecule selected, removal is
													// offered if any slot is filled: left (1), right (2)
													// or cross (3, 4, 5). Otherwise it is offered only
													// when this atom owns an attachment point.
													item.Enabled = HasLeftAttachPoint() || HasRightAttachPoint() || HasCrossAttachPoint(3)
																					|| HasCrossAttachPoint(4) || HasCrossAttachPoint(5);
												}
												else
													item.Enabled = HasAnyAttachmentPointForThisAtom(tAtom);
											}
											else if (subName.Equals(AtomNameTool.ATTACHPOINTS))
											{
												// Each attachment-point submenu is refilled with one
												// entry per eligible bond. The entry name decides
												// which attachment-bond action a click triggers.
												foreach (DrawMenuItem subitem in item.DropDownItems)
												{
													string apMenuName = subitem.MenuName;
													if (apMenuName.Equals(AtomNameTool.LEFTATTACHPOINT))
													{
														AddBondListToMenuItem(subitem, AtomNameTool.LEFTATTACHMENTBOND);
													}
													else if (apMenuName.Equals(AtomNameTool.RIGHTATTACHPOINT))
													{
														AddBondListToMenuItem(subitem, AtomNameTool.RIGHTATTACHMENTBOND);
													}
													else if (apMenuName.Equals(AtomNameTool.CROSSATTACHPOINT1))
													{
														AddBondListToMenuItem(subitem, AtomNameTool.CROSSATTACHMENTBOND1);
													}
													else if (apMenuName.Equals(AtomNameTool.CROSSATTACHPOINT2))
													{
														// Cross points are revealed in order. The second
														// side chain (slot 4) appears only once left (1),
														// right (2) and the first side chain (slot 3) exist.
														// Slots 4 and 5 gate the next two in the same way.
														bool enableCrossAttach2 = HasLeftAttachPoint() && HasRightAttachPoint()
																					&& HasCrossAttachPoint(3);
														if (enableCrossAttach2)
															AddBondListToMenuItem(subitem, AtomNameTool.CROSSATTACHMENTBOND2);

														subitem.Visible = enableCrossAttach2;
													}
													else if (apMenuName.Equals(AtomNameTool.CROSSATTACHPOINT3))
													{
														bool enableCrossAttach3 = HasLeftAttachPoint() && HasRightAttachPoint()
																					&& HasCrossAttachPoint(4);
														if (enableCrossAttach3)
															AddBondListToMenuItem(subitem, AtomNameTool.CROSSATTACHMENTBOND3);

														subitem.Visible = enableCrossAttach3;
													}
													else if (apMenuName.Equals(AtomNameTool.CROSSATTACHPOINT4))
													{
														bool enableCrossAttach4 = HasLeftAttachPoint() && HasRightAttachPoint()
																					&& HasCrossAttachPoint(5);
														if (enableCrossAttach4)
															AddBondListToMenuItem(subitem, AtomNameTool.CROSSATTACHMENTBOND4);

														subitem.Visible = enableCrossAttach4;
													}
												}
											}
										}
									}
								}
							}
							#endregion
						}

						// If any selected atom is named "Pol", the first menu entry not named
						// SYMBOL causes a return before DisplayMenuItems, so no popup is shown for
						// such selections.
						if (!menuName.Equals(AtomNameTool.SYMBOL))
						{
							bool disable = false;
							for (int j = 0; j < atoms.Count; j++)
							{
								Atom at = (Atom)atoms[j];
								if ("Pol".Equals((string)at.GetProperty(Atom.NAME)))
									disable = true;
							}
							if (disable)
								return;
						}
						// Atom role and stereo entries are offered only in a reaction context and
						// not for generic groups. The role entry's caption is relabelled for
						// reactant, product or mixed selections.
						if (menuName.Equals(AtomNameTool.ATOMROLE))
						{
							if (reactionType != ReactionSupport.ReactionType.REACTION_TYPE_NONE
								&& !IxlarixTool.IsIxlarixGenericGroup(atoms))
							{
								if (isReactant)
									((ToolStripMenuItem)menuComponent).Text = "Atom role in reactant";
								else if (isProduct)
									((ToolStripMenuItem)menuComponent).Text = "Atom role in product";
								else if (isDiffDrawingArea)
									((ToolStripMenuItem)menuComponent).Text = "Atom role in reaction";
								AddToActiveMenuItems(menuComponent, Atom.OTYPE);
							}
						}
						else if (menuName.Equals(AtomNameTool.STEREO))
						{
							if (reactionType != ReactionSupport.ReactionType.REACTION_TYPE_NONE
								&& !IxlarixTool.IsIxlarixGenericGroup(atoms))
							{
								AddToActiveMenuItems(menuComponent, Atom.OTYPE);
							}
						}
						else if (menuName.Equals(AtomNameTool.REMOVE))
						{
							AddToActiveMenuItems(menuComponent, Atom.OTYPE);
						}
						else if (menuName.Equals(AtomNameTool.ADDSIDECHAINLG))
						{
							Atom selAtom = atoms[0] as Atom;
							bool hasAttachmentPoint = false;
							ArrayList abbrevSgroupList = selAtom.GetAbbrevSgroupParents();
							if (abbrevSgroupList != null && abbrevSgroupList.Count > 0)
							{
								foreach (object abbrevSgroup in abbrevSgroupList)
								{
									if (((Sgroup)abbrevSgroup).GetAttachmentPointSgroup(selAtom) != null)
									{
										hasAttachmentPoint = true;
										break;
									}
								}
							}
							// The side-chain leaving group is offered only for a single atom that
							// no abbreviation parent already uses as an attachment point, and not
							// while the active tab's text starts with "Edit Residue".
							if (!hasAttachmentPoint && atoms.Count == 1 && 
								!Editor.SandDockManager.ActiveTabbedDocument.Text.StartsWith("Edit Residue"))
								AddToActiveMenuItems(menuComponent, Atom.OTYPE);
						}
						else if (!IxlarixTool.IsIxlarixGenericGroup(atoms))
						{
							if (!multiEndAtomSelected)
								AddToActiveMenuItems(menuComponent, Atom.OTYPE);
						}
					}
					// A mouse event places the menu at the click coordinates; any other event
					// shows it at 0,0.
					if (ev is MouseEventArgs)
					{
						MouseEventArgs args = (MouseEventArgs)ev;
						DisplayMenuItems(args.X, args.Y, false);
					}
					else
						DisplayMenuItems(0, 0, false);
				}
			}
		}

		/// <summary>
		/// Refills subitem with one "-name" entry per single bond of the first selected atom,
		/// skipping neighbours whose Type is 6.
		/// </summary>
		private void AddBondListToMenuItem(DrawMenuItem subitem, string menuName)
		{
			Atom selAtom = (Atom)atoms[0];
			// Clearing first keeps repeated popups from accumulating duplicate bond entries.
			subitem.DropDownItems.Clear();
			foreach (Bond conBond in selAtom.Bonds)
			{
				if (conBond.Order == Bond.BondTypeEnum.SINGLE)
				{
					Atom conAtom = conBond.GetOtherAtom(selAtom);
					if (conAtom.Type != 6)
					{
						// The bond rides along in Tag and is read back in ActionPerformed.
						// MenuName routes the click to the matching attachment-bond branch.
						DrawMenuItem bondItem = new DrawMenuItem("-" + conAtom.Name);
						bondItem.Click += new System.EventHandler(menuItem_click);
						bondItem.MenuName = menuName;
						bondItem.Tag = conBond;
						subitem.DropDownItems.Add(bondItem);
					}
				}
			}
		}

		/// <summary>
		/// True when slot 1 of the main abbreviation holds an attachment-point Sgroup with Left
		/// polarity. A missing main abbreviation gives false.
		/// </summary>
		private bool HasLeftAttachPoint()
		{
			Sgroup mainAbbrev = Editor.Molecule.GetMainAbbrev();
			if (mainAbbrev != null)
			{
				AttachmentPointSgroup apSgroup = mainAbbrev.GetNthAttachSgroup(1);
				if (apSgroup != null && apSgroup.LeavingGroupPolarity ==
						AttachmentPointSgroup.LeavingGroupPolarityEnum.Left)
				{
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// Same check as HasLeftAttachPoint, for slot 2 and Right polarity.
		/// </summary>
		private bool HasRightAttachPoint()
		{
			Sgroup mainAbbrev = Editor.Molecule.GetMainAbbrev();
			if (mainAbbrev != null)
			{
				AttachmentPointSgroup apSgroup = mainAbbrev.GetNthAttachSgroup(2);
				if (apSgroup != null && apSgroup.LeavingGroupPolarity ==
						AttachmentPointSgroup.LeavingGroupPolarityEnum.Right)
				{
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// Tests one cross slot, numbered like the other slots: 3 is the first side chain, 4 the
		/// second, and so on.
		/// </summary>
		private bool HasCrossAttachPoint(int count)
		{
			Sgroup mainAbbrev = Editor.Molecule.GetMainAbbrev();
			if (mainAbbrev != null)
			{
				AttachmentPointSgroup apSgroup = mainAbbrev.GetNthAttachSgroup(count);
				if (apSgroup != null && apSgroup.LeavingGroupPolarity ==
						AttachmentPointSgroup.LeavingGroupPolarityEnum.Cross)
				{
					return true;
				}
			}
			return false;
		}

    /// <summary>
    /// Forwards every menu click, including the dynamically built bond entries, to ActionPerformed.
    /// </summary>
    public override void menuItem_click(System.Object sender, System.EventArgs e)
    {
      this.ActionPerformed(sender, e);
    }

    /// <summary>
    /// Shows the editor's shared periodic-table dialog and applies the result to every selected
    /// atom that is not a multi-end atom. The dialog is created on first use and only retitled
    /// afterwards.
    /// </summary>
    private void setAtomSymbols(string title)
    {
      PeriodicTableDialog atomSelectionDlg = Editor.PeriodicTableDialog;
      if (atomSelectionDlg == null)
        atomSelectionDlg = Editor.PeriodicTableDialog =
          new PeriodicTableDialog(Editor.Integrator as Form,
                                   title, Editor);
      else if (atomSelectionDlg.Text != title)
        atomSelectionDlg.Text = title;

      // A single list atom (named "L" with a name list) opens in multi-select mode with its
      // current list. SelectAllowed is the inverse of its AtomListLogic, so a "not" list opens as
      // prohibited. Any other selection opens in single-element mode with nothing preselected.
      if (atoms != null && atoms.Count == 1)
      {       
        Atom tempAtom = atoms[0] as Atom;
        if (((string)tempAtom.GetProperty(Atom.NAME)).Equals("L")
              && tempAtom.GetProperty(Atom.ATOMNAMELIST) != null)
        {
          atomSelectionDlg.SelectionsStrings = (ArrayList)tempAtom.GetProperty(Atom.ATOMNAMELIST);
          atomSelectionDlg.SingleSelection = false;
          atomSelectionDlg.SelectAllowed =
            !((Atom)atoms[0]).AtomListLogic;
        }
        else
        {
          atomSelectionDlg.Selections = null;
          atomSelectionDlg.Selection = null;
          atomSelectionDlg.SingleSelection = true;    
        }
      }
      else
      {
        atomSelectionDlg.Selections = null;
        atomSelectionDlg.Selection = null;
        atomSelectionDlg.SingleSelection = true;    
      }

      if (atomSelectionDlg.ShowDialog() == DialogResult.OK)
      {
        foreach (Atom tempAtom in atoms)
        {
          if (!tempAtom.MultiEndAtom)
          {
            string atomName = null;
            int atomicNumber = 0;
            // A single element replaces the atom outright: list properties and alias go, and the
            // symbol and atomic number are stored. Rings and aromaticity are recomputed once per
            // changed atom.
            if (atomSelectionDlg.Selection != null)
            {
              atomName = atomSelectionDlg.Selection.symbol;
              atomicNumber = atomSelectionDlg.Selection.AtomicNumber;
              string atomLabel = tempAtom.RGroupLabel;
              // An atom carrying an R-group label first drops its second attachment.
              if (atomLabel != null && atomLabel.Length > 0)
                tempAtom.DeleteSecondAttachment();

              tempAtom.RemoveProperty(Atom.ATOMLISTLOGIC);
              tempAtom.RemoveProperty(Atom.ATOMNAMELIST);
              tempAtom.SetProperty(Atom.NAME, atomName);
              tempAtom.SetProperty(Atom.TYPE, atomicNumber);
              if (tempAtom.HasProperty(Atom.ALIAS))
                tempAtom.RemoveProperty(Atom.ALIAS);
              Editor.Molecule.FindRings();
              Editor.Molecule.MakeRingsAromatic();
            }
            else if (atomSelectionDlg.Selections != null)
            {
              // A multi-selection turns the atom into a list atom "L". ATOMLISTLOGIC is stored as
              // the negation of SelectAllowed, matching how it is read back above.
              tempAtom.SetProperty(Atom.ATOMLISTLOGIC, !atomSelectionDlg.SelectAllowed);
              tempAtom.SetProperty(Atom.ATOMNAMELIST, atomSelectionDlg.SelectionsStrings);
              tempAtom.SetProperty(Atom.NAME, "L");    
              if (tempAtom.HasProperty(Atom.ALIAS))
                tempAtom.RemoveProperty(Atom.ALIAS);
            }
            else
              return;
          }
        }
        TheCanvas.UpdateContents();
      }
    }

    /// <summary>
    /// Opens the shared periodic table in multi-select mode for building an atom list. isAllow sets
    /// SelectAllowed: LIST passes true and NOTLIST false. The list atom therefore stores
    /// ATOMLISTLOGIC as false for an allowed list and true for a prohibited one.
    /// </summary>
    private void setAtomLists(string title, bool isAllow)
    {
      string periodicTitle = "Periodic Table";
      PeriodicTableDialog atomSelectionDlg = Editor.PeriodicTableDialog;
      if (atomSelectionDlg == null)
        atomSelectionDlg = Editor.PeriodicTableDialog =
          new PeriodicTableDialog(Editor.Integrator as Form,
          periodicTitle, Editor);
      else if (atomSelectionDlg.Text != periodicTitle)
        atomSelectionDlg.Text = periodicTitle;

      // Earlier selections are cleared so the dialog opens fresh. For a single "L" atom, its
      // current list is then preloaded.
      atomSelectionDlg.SingleSelection = false;
      atomSelectionDlg.Selections = null;
      atomSelectionDlg.Selection = null;
      atomSelectionDlg.SelectAllowed = isAllow;
      if (atoms != null && atoms.Count == 1)
      {
        Atom tempAtom = atoms[0] as Atom;
        if (((string)tempAtom.GetProperty(Atom.NAME)).Equals("L"))
          atomSelectionDlg.SelectionsStrings = (ArrayList)
            tempAtom.GetProperty(Atom.ATOMNAMELIST);
      }

      // Cancelling or closing the dialog leaves the atoms as they are.
      if (atomSelectionDlg.ShowDialog() != DialogResult.OK)
        return;
      string atomName = null;
      int atomicNumber = 0;

      foreach (Atom tempAtom in atoms)
      {
        if (!tempAtom.MultiEndAtom)
        {
          // The dialog may still return a single element. In that case the atom becomes that
          // element, exactly as in setAtomSymbols but without the ring recomputation.
          if (atomSelectionDlg.Selection != null)
          {
            atomName = atomSelectionDlg.Selection.symbol;
            atomicNumber = atomSelectionDlg.Selection.AtomicNumber;            
            tempAtom.RemoveProperty(Atom.ATOMLISTLOGIC);
            tempAtom.RemoveProperty(Atom.ATOMNAMELIST);
            tempAtom.SetProperty(Atom.NAME, atomName);
            tempAtom.SetProperty(Atom.TYPE, atomicNumber);
            if (tempAtom.HasProperty(Atom.ALIAS))
              tempAtom.RemoveProperty(Atom.ALIAS);
          }
          else if (atomSelectionDlg.Selections != null &&
              atomSelectionDlg.Selections.Count > 0)
          {
            tempAtom.SetProperty(Atom.ATOMLISTLOGIC, !atomSelectionDlg.SelectAllowed);
            tempAtom.SetProperty(Atom.ATOMNAMELIST, atomSelectionDlg.SelectionsStrings);
            tempAtom.SetProperty(Atom.NAME, "L");    
            if (tempAtom.HasProperty(Atom.ALIAS))
              tempAtom.RemoveProperty(Atom.ALIAS);
          }
        }
      }   
      TheCanvas.UpdateContents();
    }

    /// <summary>
    /// Applies the clicked entry to the selected atoms. Multi-end atoms are skipped in every
    /// per-atom branch. Toggle-button presses from the periodic-table dialog are also handled here.
    /// </summary>
    public void ActionPerformed(object sender, EventArgs cv)
    {
      if (sender is DrawMenuItem)
      {
        string menuName = ((DrawMenuItem)sender).MenuName;
        string menuText = ((DrawMenuItem)sender).Text;

        // The undo block wraps the modal dialog, so all atom changes it makes undo as one step.
        if (menuName.Equals(AtomNameTool.SYMBOL))
        {
          Editor.BeginUndoBlock("Change Atom Name");

          setAtomSymbols("Periodic Table");
          Editor.EndUndoBlock();
        }
        else if (menuName.Equals(AtomNameTool.A) || menuName.Equals(AtomNameTool.Q))
        {
          Editor.BeginUndoBlock("Change Atom Name");
          for (int i = 0; i < atoms.Count; i++)
          {            
            Atom tempAtom = (Atom)atoms[i];
            if (!tempAtom.MultiEndAtom)
            {
              string atomLabel = tempAtom.RGroupLabel;
              if (atomLabel != null && atomLabel.Length > 0)
                tempAtom.DeleteSecondAttachment();

              tempAtom.SetProperty(Atom.NAME, menuName);
											tempAtom.RemoveProperty(Atom.ATOMNAMELIST);
              tempAtom.RemoveProperty(Atom.ATOMLISTLOGIC);
              if (tempAtom.HasProperty(Atom.ALIAS))
                tempAtom.RemoveProperty(Atom.ALIAS);
            }
          }
          Editor.EndUndoBlock();
        }
        else if (menuName.Equals(AtomNameTool.AH) || menuName.Equals(AtomNameTool.QH) ||
          menuName.Equals(AtomNameTool.X) || menuName.Equals(AtomNameTool.XH) ||
        menuName.Equals(AtomNameTool.M) || menuName.Equals(AtomNameTool.MH))
        {
          Editor.BeginUndoBlock("Change Atom Name");
          for (int i = 0; i < atoms.Count; i++)
          {            
            Atom tempAtom = (Atom)atoms[i];
            if (!tempAtom.MultiEndAtom)
            {
              string atomLabel = tempAtom.RGroupLabel;
              if (atomLabel != null && atomLabel.Length > 0)
                tempAtom.DeleteSecondAttachment();

              tempAtom.SetProperty(Atom.NAME, "C");
              tempAtom.SetProperty(Atom.ALIAS, menuName);
              tempAtom.RemoveProperty(Atom.ATOMNAMELIST);
              tempAtom.RemoveProperty(Atom.ATOMLISTLOGIC);
            }
          }
          Editor.EndUndoBlock();
        }
        else if (menuName.Equals(AtomNameTool.ALIASOFF) ||
          menuName.Equals(AtomNameTool.NALIASOFF))
        {
          Editor.BeginUndoBlock("Change Atom Name");
          for (int i = 0; i < atoms.Count; i++)
          {            
            Atom tempAtom = (Atom)atoms[i];
            if (!tempAtom.MultiEndAtom)
            {
              string atomLabel = tempAtom.RGroupLabel;
              if (atomLabel != null && atomLabel.Length > 0)
                tempAtom.DeleteSecondAttachment();

              tempAtom.SetProperty(Atom.NAME, "C");
              if (tempAtom.HasProperty(Atom.ALIAS))
                tempAtom.RemoveProperty(Atom.ALIAS);
              tempAtom.RemoveProperty(Atom.ATOMNAMELIST);
              tempAtom.RemoveProperty(Atom.ATOMLISTLOGIC);
            }
          }
          Editor.EndUndoBlock();
        }
        else if (menuName.Equals(AtomNameTool.LIST))
        {
          Editor.BeginUndoBlock("Change Atom Name");
          setAtomLists("Atoms allowed", true);
          Editor.EndUndoBlock();
        }
        else if (menuName.Equals(AtomNameTool.NOTLIST))
        {
          Editor.BeginUndoBlock("Change Atom Name");
          setAtomLists("Atoms prohibited", false);
          Editor.EndUndoBlock();
        }
        else if (menuName.Equals(AtomNameTool.RING))
        {
          Editor.BeginUndoBlock("atom property set to " + menuText);
          for (int i = 0; i < atoms.Count; i++)
          {            
            Atom tempAtom = (Atom)atoms[i];
            if (!tempAtom.MultiEndAtom)
              tempAtom.RingBondCount = -2;
          }
          Editor.EndUndoBlock();
        }
        else if (menuName.Equals(AtomNameTool.CHAIN))
        {
          Editor.BeginUndoBlock("atom property set to " + menuText);
          for (int i = 0; i < atoms.Count; i++)
          {
            Atom tempAtom = (Atom)atoms[i];
            if (!tempAtom.MultiEndAtom)
              tempAtom.RingBondCount = -1;
          }
          Editor.EndUndoBlock();
        }
        else if (menuName.Equals(AtomNameTool.CHAINOFF))
        {
          Editor.BeginUndoBlock("atom property set to off");
          for (int i = 0; i < atoms.Count; i++)
          {
            Atom tempAtom = (Atom)atoms[i];
            if (!tempAtom.MultiEndAtom)
              tempAtom.RemoveProperty(Atom.RINGBONDCOUNT);
          }
          Editor.EndUndoBlock();
        }
        else if (menuName.Equals(AtomNameTool.NOTX) || menuName.Equals(AtomNameTool.NOTM))
        {
          Editor.BeginUndoBlock("Change Atom Name");
          for (int i = 0; i < atoms.Count; i++)
          {            
            Atom tempAtom = (Atom)atoms[i];
            if (!tempAtom.MultiEndAtom)
            {
              if (menuName.Equals(AtomNameTool.NOTX))
              {
                ArrayList atomsList = new ArrayList();
                atomsList.Add(AtomNameTool.X);
                tempAtom.SetProperty(Atom.ATOMNAMELIST, atomsList);
              }
              else if (menuName.Equals(AtomNameTool.NOTM))
              {
                ArrayList atomsList = new ArrayList();
                atomsList.Add(AtomNameTool.M);
                tempAtom.SetProperty(Atom.ATOMNAMELIST, atomsList);
              }
              tempAtom.AtomListLogic = true;
              tempAtom.SetProperty(Atom.NAME, "L");
              tempAtom.RemoveProperty(Atom.ALIAS);
            }
          }
          Editor.EndUndoBlock();
        }
        else if (menuName.Equals(AtomNameTool.CHANGE))
        {
          Editor.BeginUndoBlock("atom change flag set to " + menuText);
          for (int i = 0; i < atoms.Count; i++)
          {
            Atom tempAtom = (Atom)atoms[i];
            if (!tempAtom.MultiEndAtom)
              tempAtom.ChangeFlag = 1;
          }
          Editor.EndUndoBlock();
        }
        else if (menuName.Equals(AtomNameTool.NOTCHANGE))
        {
          Editor.BeginUndoBlock("atom change flag set to " + menuText);

          for (int i = 0; i < atoms.Count; i++)
          {
            Atom tempAtom = (Atom)atoms[i];
            if (!tempAtom.MultiEndAtom)
              tempAtom.ChangeFlag = 2;
          }
          Editor.EndUndoBlock();
        }
        else if (menuName.Equals(AtomNameTool.CHANGEOFF))
        {
          Editor.BeginUndoBlock("atom change flag set to " + menuText);
          for (int i = 0; i < atoms.Count; i++)
          {
            Atom tempAtom = (Atom)atoms[i];
            if (!tempAtom.MultiEndAtom)
              tempAtom.RemoveProperty(Atom.CHANGEFLAG);
          }
          Editor.EndUndoBlock();
        }
        else if (menuName.Equals(AtomNameTool.INVERT))
        {
          Editor.BeginUndoBlock("atom stereo count set to " + menuText);
          for (int i = 0; i < atoms.Count; i++)
          {
            Atom tempAtom = (Atom)atoms[i];
            if (!tempAtom.MultiEndAtom)
              tempAtom.InversionRetentionFlag = 1;
          }
          Editor.EndUndoBlock();
        }
        else if (menuName.Equals(AtomNameTool.RETAIN))
        {
          Editor.BeginUndoBlock("atom stereo set to " + menuText);
          for (int i = 0; i < atoms.Count; i++)
          {
            Atom tempAtom = (Atom)atoms[i];
            if (!tempAtom.MultiEndAtom)
              tempAtom.InversionRetentionFlag = 2;
          }
          Editor.EndUndoBlock();
        }
        else if (menuName.Equals(AtomNameTool.INVERTOFF))
        {
          Editor.BeginUndoBlock("atom stereo set to " + menuText);
          for (int i = 0; i < atoms.Count; i++)
          {
            Atom tempAtom = (Atom)atoms[i];
            if (!tempAtom.MultiEndAtom)
              tempAtom.RemoveProperty(Atom.INVERSIONRETENTIONFLAG);
          }
          Editor.EndUndoBlock();
        }
        else if (menuName.Equals(AtomNameTool.REMOVE))
        {
          Editor.BeginUndoBlock("remove atom properties");
          for (int i = 0; i < atoms.Count; i++)
          {            
            Atom tempAtom = (Atom)atoms[i];
            if (!tempAtom.MultiEndAtom)
              RemoveAtomAnnotation(TheCanvas, tempAtom);
          }
          Editor.EndUndoBlock();
        }
        else if (menuName.Equals(AtomNameTool.ADDSIDECHAINLG))
        {
          // These three act only on the first selected atom. AddBond sprouts an atom of type 1 or
          // 8.
          AddSideChainLeavingGroup(atoms[0] as Atom);
        }
        else if (menuName.Equals(AtomNameTool.ADDHATOM))
        {
          AddBond(atoms[0] as Atom, 1);
        }
        else if (menuName.Equals(AtomNameTool.ADDOHATOM))
        {
          AddBond(atoms[0] as Atom, 8);
        }
        else if (menuName.Equals(AtomNameTool.LEFTATTACHMENTBOND))
        {
          Bond conBond = (sender as DrawMenuItem).Tag as Bond;
          AddAttachmentPoint(1, AttachmentPointSgroup.LeavingGroupPolarityEnum.Left, conBond);
        }
        else if (menuName.Equals(AtomNameTool.RIGHTATTACHMENTBOND))
        {
          Bond conBond = (sender as DrawMenuItem).Tag as Bond;
          AddAttachmentPoint(2, AttachmentPointSgroup.LeavingGroupPolarityEnum.Right, conBond);
        }
        else if (menuName.Equals(AtomNameTool.CROSSATTACHMENTBOND1))
        {
          // A sequence abbreviation whose sequence has more than one unit is edited on the
          // editor's expanded structure for that unit; otherwise the editor molecule is used. The
          // four cross entries map to slots 3, 4, 5 and 6.
          Molecule selMolecule = null;
          if ((atoms[0] as Atom).Sgroup != null && (atoms[0] as Atom).Sgroup.IsSequenceAbbreviation() 
                                            && (atoms[0] as Atom).Sgroup.RelatedSeqUnit.Sequence.SequenceList.Count > 1)
            selMolecule = Editor.GetAbbrevExpandedStructure((atoms[0] as Atom).Sgroup, (atoms[0] as Atom).Sgroup.RelatedSeqUnit);
          else
            selMolecule = Editor.Molecule;

          Bond conBond = (sender as DrawMenuItem).Tag as Bond;
          AddSideChainAttachmentPoint(3, AttachmentPointSgroup.LeavingGroupPolarityEnum.Cross, conBond, selMolecule);
        }
        else if (menuName.Equals(AtomNameTool.CROSSATTACHMENTBOND2))
        {
          Molecule selMolecule = null;
          if ((atoms[0] as Atom).Sgroup != null && (atoms[0] as Atom).Sgroup.IsSequenceAbbreviation()
                                            && (atoms[0] as Atom).Sgroup.RelatedSeqUnit.Sequence.SequenceList.Count > 1)
            selMolecule = Editor.GetAbbrevExpandedStructure((atoms[0] as Atom).Sgroup, (atoms[0] as Atom).Sgroup.RelatedSeqUnit);
          else
            selMolecule = Editor.Molecule;

          Bond conBond = (sender as DrawMenuItem).Tag as Bond;
          AddSideChainAttachmentPoint(4, AttachmentPointSgroup.LeavingGroupPolarityEnum.Cross, conBond, selMolecule);
        }
        else if (menuName.Equals(AtomNameTool.CROSSATTACHMENTBOND3))
        {
          Molecule selMolecule = null;
          if ((atoms[0] as Atom).Sgroup != null && (atoms[0] as Atom).Sgroup.IsSequenceAbbreviation()
                                            && (atoms[0] as Atom).Sgroup.RelatedSeqUnit.Sequence.SequenceList.Count > 1)
            selMolecule = Editor.GetAbbrevExpandedStructure((atoms[0] as Atom).Sgroup, (atoms[0] as Atom).Sgroup.RelatedSeqUnit);
          else
            selMolecule = Editor.Molecule;

          Bond conBond = (sender as DrawMenuItem).Tag as Bond;
          AddSideChainAttachmentPoint(5, AttachmentPointSgroup.LeavingGroupPolarityEnum.Cross, conBond, selMolecule);
        }
        else if (menuName.Equals(AtomNameTool.CROSSATTACHMENTBOND4))
        {
          Molecule selMolecule = null;
          if ((atoms[0] as Atom).Sgroup != null && (atoms[0] as Atom).Sgroup.IsSequenceAbbreviation()
                                            && (atoms[0] as Atom).Sgroup.RelatedSeqUnit.Sequence.SequenceList.Count > 1)
            selMolecule = Editor.GetAbbrevExpandedStructure((atoms[0] as Atom).Sgroup, (atoms[0] as Atom).Sgroup.RelatedSeqUnit);
          else
            selMolecule = Editor.Molecule;

          Bond conBond = (sender as DrawMenuItem).Tag as Bond;
          AddSideChainAttachmentPoint(6, AttachmentPointSgroup.LeavingGroupPolarityEnum.Cross, conBond, selMolecule);
        }
        else if (menuName.Equals(AtomNameTool.REMOVEATTACHPOINT))
        {
          RemoveAttachmentPoint();
        }
        else if (menuName.Equals(AtomNameTool.ATTACHMENTS))
        {
          // Marking an attachment atom first wipes the undo history and ensures a main
          // abbreviation exists. It then clears the flag on every atom, so only the single
          // selected atom ends up marked.
          Editor.UndoManager.DiscardAllEdits();
          MakeStructureReady(Editor.Molecule);
          foreach (Atom at in Editor.Molecule.Atoms)
          {
            if (at.AttachmentPoint)
              at.AttachmentPoint = false;
          }
          AddAttachmentAtom();
        }
      }
      else if (sender is ToggleButton)
      {
        // Toggle buttons add or remove their text in textList. OK and Cancel clear the list and
        // hide the dialog.
        ToggleButton button = (ToggleButton)sender;
        string buttonText = button.Text;
        if (buttonText.Equals("OK"))
        {
          Editor.BeginUndoBlock("atom list...");
          textList.Clear();
          Editor.EndUndoBlock();
          if (Editor.PeriodicTableDialog != null)
            Editor.PeriodicTableDialog.Visible = false;
        }
        else if (buttonText.Equals("Cancel"))
        {
          textList.Clear();
          if (Editor.PeriodicTableDialog != null)
            Editor.PeriodicTableDialog.Visible = false;
        }
        else if (textList.IndexOf(buttonText) == -1)
        {
          button.Select();
          textList.Add(buttonText);
        }
        else
        {
          button.Selected = false;
          textList.Remove(buttonText);
        }
      }

			// This tail runs for every sender. Valence errors are gathered before `atoms` is
			// cleared, because the check needs the selection.
			Editor.Molecule.MakeRingsAromatic();
      ICollection errors = Editor.GetExceededValenceAtoms(atoms);
      // Clearing the selection means the next popup or action must call UpdateAtoms again.
      atoms = null;
      TheCanvas.UpdateContents();
      TheCanvas.ParentComponent.Refresh();
      if (errors != null && errors.Count > 0)
          this.Editor.DoValenceChange(errors);
    }

    /// <summary>
    /// Sets the flag only when exactly one atom is selected; larger selections are left unmarked.
    /// </summary>
    private void AddAttachmentAtom()
    {
      if (atoms.Count == 1)
      {        
        Atom at = atoms[0] as Atom;
        at.AttachmentPoint = true;
      }
    }

    /// <summary>
    /// Scans every attachment-point Sgroup under the main abbreviation and matches its
    /// AttachmentAtom by reference.
    /// </summary>
    private bool HasAnyAttachmentPointForThisAtom(Atom atom)
    {
      Sgroup mainAbbrev = Editor.Molecule.GetMainAbbrevAll();
      if (mainAbbrev != null)
      {
        ArrayList apList = mainAbbrev.GetChildrenOfType(AttachmentPointSgroup.OTYPE);
        if (apList != null)
        {
          for (int j = apList.Count - 1; j >= 0; j--)
          {
            if (((AttachmentPointSgroup)apList[j]).AttachmentAtom == atom)
              return true;
          }
        }
      }
      return false;
    }

		/// <summary>
		/// Clears attachment points and the helper Sgroups around them from the editor molecule,
		/// all inside one named undo block.
		/// </summary>
		private void RemoveAttachmentPoint()
		{
      Sgroup mainAbbrev = Editor.Molecule.GetMainAbbrevAll();
      // The main abbreviation loses its superatom class and sequence ID before the undo block
      // begins.
      mainAbbrev.SuperatomClass = "";
      mainAbbrev.SequenceID = 0;
      Editor.BeginUndoBlock("Remove Attachment Point");
      
      if (Editor.Molecule.AtomCount > 0)
      {
        //remove any sq unit under molecule as they are added immediately upon set sq unit menu
        ArrayList selSgroupList = Editor.Molecule.GetChildrenOfType(Sgroup.OTYPE);
        // When the molecule has more than one Sgroup, every Sgroup other than the main
        // abbreviation and leaving groups is destroyed.
        if (selSgroupList != null && selSgroupList.Count > 1)
				{
          for (int i = selSgroupList.Count - 1; i >= 0; i--)
					{
            Sgroup selSgroup = selSgroupList[i] as Sgroup;
            if (selSgroup != null && selSgroup != mainAbbrev && !selSgroup.IsLeavingGroup())
              selSgroup.Destroy();
          }
        }
      }

      if (mainAbbrev != null)
			{
				ArrayList apList = mainAbbrev.GetChildrenOfType(AttachmentPointSgroup.OTYPE);
				if (apList != null)
				{
          for (int j = apList.Count - 1; j >= 0; j--)
					{
						AttachmentPointSgroup apSgroup = (AttachmentPointSgroup)apList[j];
						// An attachment point holding two atoms has the attachment atom at index 0
						// and the leaving atom at index 1. It is removed only if it belongs to the
						// first selected atom, or whenever several atoms are selected.
						if (apSgroup.Atoms.Count >= 2)
						{
							Atom atom = apSgroup.Atoms[0] as Atom;
              if(atoms[0] as Atom == atom || atoms.Count > 1)
							{
                atom.AttachmentPoint = false;

                //remove side chain custom-embedded sgroup also
                Atom leavingAtom = apSgroup.Atoms[1] as Atom;
                // The leaving group's atoms are handed back to the main abbreviation before the
                // group is destroyed. The bond to the leaving atom loses its colour and attachment
                // flag and is taken out of the main abbreviation.
                Sgroup leavingGroup = leavingAtom.GetLeavingSgroupParent();
                if (leavingGroup != null)
                {
                  foreach (Atom tAtom in leavingGroup.Atoms)
                    mainAbbrev.AddChild(tAtom);

                  leavingGroup.ExpandedFlag = true;
                  leavingGroup.Destroy();

                  Bond lgBond = apSgroup.AttachmentAtom.GetBondTo(leavingAtom);
                  if (lgBond != null)
                  {
                    lgBond.PenColor = System.Drawing.Color.Empty;
                    lgBond.AttachmentPoint = false;
                    mainAbbrev.RemoveChild(lgBond);
                  }
                }
								apSgroup.Destroy();
								Editor.Renderer.Refresh();
							}
						}
						else
						{
							// An attachment point with fewer than two atoms is destroyed whatever
							// the selection.
							apSgroup.Destroy();
							Editor.Renderer.Refresh();
						}
					}
				}
        TemplateEditor.RefreshDataLabels(Editor.Molecule, true);
			}
			Editor.EndUndoBlock("Remove Attachment Point");
		}

    /// <summary>
    /// Adds a new atom of type 1 as a Cross leaving group on an atom inside a sequence unit. Atoms
    /// with no sequence parent are ignored.
    /// </summary>
    private void AddSideChainLeavingGroup(Atom atom)
    {
      Sgroup parentSgroup = atom.GetSequenceParent();
      if (parentSgroup != null)
      {
        Editor.BeginUndoBlock("add side-chain leaving group");
        // The new atom is placed one standard bond length away in a direction chosen by the atom,
        // joins the same fragment, and its bond joins the sequence Sgroup.
        Point3d pos = atom.GetSensibleSproutPosition(Bond.BondTypeEnum.SINGLE,Editor.prefs.StandardBondLength);
				Fragment fragment = (Fragment)atom.GetParent(Fragment.OTYPE);
				Atom newAtom = atom.Molecule.AddAtom(1);
				newAtom.Xyz.Set(pos);
				fragment.AddChild(newAtom);
				Bond bond = atom.Molecule.AddBond(atom, newAtom, Bond.BondTypeEnum.SINGLE);
        parentSgroup.AddChild(bond);
        AttachmentPointSgroup apSgroup = new AttachmentPointSgroup();
        parentSgroup.Molecule.AddChild(apSgroup);
        apSgroup.AddChild(atom);
        apSgroup.AddChild(newAtom);
				// The parent Sgroup hands out the next free leaving-group ID.
				apSgroup.LeavingGroupID = parentSgroup.GetNextAttachmentGroupID();
				apSgroup.LeavingGroupPolarity = AttachmentPointSgroup.LeavingGroupPolarityEnum.Cross;
        parentSgroup.AddChild(apSgroup);
        

        // The atoms on the new atom's side of the bond are wrapped in an expanded "LGRP" superatom
        // labelled "OH". It is tagged "CustomSideChain" so it can be recognised as a custom side
        // chain.
        ArrayList connectedPartOfAtoms = bond.GetConnectedPartOfAtoms(newAtom);
        if (connectedPartOfAtoms != null && connectedPartOfAtoms.Count > 0)
        {
          Sgroup sidechainSgroup = new Sgroup();
          atom.Molecule.AddChild(sidechainSgroup);
          sidechainSgroup.Type = "SUP";
          sidechainSgroup.SuperatomClass = "LGRP";
          sidechainSgroup.ExpandedFlag = true;

          foreach (Atom tAtom in connectedPartOfAtoms)
            sidechainSgroup.AddChild(tAtom);

          sidechainSgroup.AddChild(bond);
          sidechainSgroup.Text = "OH";
          sidechainSgroup.Tag = "CustomSideChain";
        }
        Sgroup.UpdateSequenceStructure(parentSgroup, Editor.Molecule.Sgroups, Editor.Molecule);         
        Editor.Renderer.UpdateContents();
        Editor.Refresh();
        Editor.EndUndoBlock();
      }
    }

    /// <summary>
    /// Sprouts one new atom of elementType on a single bond from atom, inside its own undo block.
    /// </summary>
    private void AddBond(Atom atom, int elementType)
    {
      Editor.BeginUndoBlock("Add bond");
      Point3d pos = atom.GetSensibleSproutPosition(Bond.BondTypeEnum.SINGLE, Editor.prefs.StandardBondLength);
			Fragment fragment = (Fragment)atom.GetParent(Fragment.OTYPE);
			Atom newAtom = atom.Molecule.AddAtom(elementType);
			newAtom.Xyz.Set(pos);
			fragment.AddChild(newAtom);
			Bond bond = atom.Molecule.AddBond(atom, newAtom, Bond.BondTypeEnum.SINGLE);
      Editor.Renderer.UpdateContents();
      Editor.Refresh();
      // Only the latest bond per atom is remembered. The old entry is removed first because
      // Dictionary.Add throws on an existing key.
      if (NewlyAddedBondList.ContainsKey(atom))
        NewlyAddedBondList.Remove(atom);

      NewlyAddedBondList.Add(atom, bond);
      Editor.EndUndoBlock("Add bond");
    }

		/// <summary>
		/// Makes conAtom, the first selected atom, the attachment point in slot currentAttachNum
		/// and adds the leaving atom across conBond. Any exception is shown in a message box
		/// instead of propagating.
		/// </summary>
		private void AddAttachmentPoint(int currentAttachNum, AttachmentPointSgroup.LeavingGroupPolarityEnum polarity,
				Bond conBond)
		{
			try
			{
				Atom conAtom = (Atom)atoms[0];
				// Refused when the atom already owns an attachment point, or when the slot is
				// taken by another atom.
				if (HasAnyAttachmentPointForThisAtom(conAtom))
				{
					MessageBox.Show("Please remove the existing attachment point and then proceed.",
							" Add Attachment", MessageBoxButtons.OK, MessageBoxIcon.Hand);
					return;
				}

				if (HasAnyAttachmentPointWithSamePolarity(currentAttachNum))
				{
					string strPolar = string.Empty;
					switch (polarity)
					{
						case AttachmentPointSgroup.LeavingGroupPolarityEnum.Left:
							strPolar = "Left Group";
							break;
						case AttachmentPointSgroup.LeavingGroupPolarityEnum.Right:
							strPolar = "Right Group";
							break;
						case AttachmentPointSgroup.LeavingGroupPolarityEnum.Cross:
							// Cross slots are labelled from 1 upward: slot 3 shows as "Side Chain
							// <SC1>" and slot 6 as "<SC4>".
							int sideChainCount = currentAttachNum - 2;
							strPolar = "Side Chain <SC" + sideChainCount.ToString() + ">";
							break;
					}
					MessageBox.Show("Please remove the existing " + strPolar + " attachment point and then proceed.",
							" Add Attachment", MessageBoxButtons.OK, MessageBoxIcon.Hand);
					return;
				}

				// The undo history is discarded once the checks pass, so this edit cannot be
				// undone.
				Editor.UndoManager.DiscardAllEdits();

				if (conAtom == null || conAtom.Bonds == null || conAtom.BondCount == 0)
					return;

				// Without a main abbreviation or atom-free Sgroup, one is created. An existing one
				// has its atom list emptied.
				if (Editor.Molecule.GetChildrenOfType(Sgroup.OTYPE) == null ||
						Editor.Molecule.GetChildrenOfType(Sgroup.OTYPE).Count == 0 ||
						Editor.Molecule.GetMainAbbrevOrSgroupWithNoAtoms() == null)
				{
					MakeStructureReady(Editor.Molecule);
				}
				else
				{
					Sgroup mainAbbrev = Editor.Molecule.GetMainAbbrevOrSgroupWithNoAtoms();
					if (mainAbbrev.AtomCount > 0)
						mainAbbrev.Atoms.Clear();
				}

				// An atom already flagged has its flag cleared and the method carries on. An atom
				// that its abbreviation parent already uses as an attachment point aborts the undo
				// block and stops.
				if (conAtom.AttachmentPoint)
				{
					conAtom.AttachmentPoint = false;
				}
				else
				{
					Sgroup abbrevGroup = conAtom.GetAbbrevSgroupParent();
					if (abbrevGroup != null && abbrevGroup.GetAttachmentPointSgroup(conAtom) != null)
					{
						Editor.AbortUndoBlock();
						return;
					}
					else
						conAtom.AttachmentPoint = true;
				}

        if (conBond == null)
        {
           MessageBox.Show("Please verify the bond attached to the selected atom and then proceed",
            "Add Attachment Point", MessageBoxButtons.OK, MessageBoxIcon.Hand);
          // Without a bond the flag just set is reverted, so the atom is not left marked.
          conAtom.AttachmentPoint = false;
          return;
        }

        Sgroup mainabbrev = Editor.Molecule.GetMainAbbrevOrSgroupWithNoAtoms();
        AttachmentPointSgroup apSgroup = new AttachmentPointSgroup();
        Editor.Molecule.AddChild(apSgroup);
        mainabbrev.AddChild(apSgroup);
        apSgroup.AddChild(conAtom);
				// The stored ID is the slot plus 64; for example, left is 65, right 66 and the
				// first side chain 67. HasAnyAttachmentPointWithSamePolarity subtracts 64 to
				// compare.
				apSgroup.LeavingGroupID = currentAttachNum + 64;
				apSgroup.SetLeavingGroupPolarityString(
						AttachmentPointSgroup.LeavingGroupPolarity2String(polarity));
				TemplateEditor.RefreshDataLabels(Editor.Molecule, true);
        // Adds the leaving atom and its leaving group to the new attachment point and hides
        // leaving groups in the display preferences.
        AddAttachmentBond(Editor.Molecule, conBond, currentAttachNum);
				Editor.prefs.LeavingGroupDisplay = false;
			}
			catch (Exception ex)
			{
				MessageBox.Show(@"An error occured - " + ex.Message,
						"Add Attachment Point", MessageBoxButtons.OK, MessageBoxIcon.Hand);
			}
		}

    /// <summary>
    /// Side-chain variant of AddAttachmentPoint. It works on the given molecule, keeps the undo
    /// history and does not validate the bond. The attachment and leaving atoms are both added to
    /// the attachment-point Sgroup directly.
    /// </summary>
    private void AddSideChainAttachmentPoint(int currentAttachNum, AttachmentPointSgroup.LeavingGroupPolarityEnum polarity,
                    Bond conBond, Molecule molecule)
    {
      Atom conAtom = (Atom)atoms[0];
      if (HasAnyAttachmentPointForThisAtom(conAtom))
      {
        MessageBox.Show("Please remove the existing attachment point and then proceed.",
            " Add Attachment", MessageBoxButtons.OK, MessageBoxIcon.Hand);
        return;
      }

			if (HasAnyAttachmentPointWithSamePolarity(currentAttachNum, molecule))
      {
        string strPolar = string.Empty;
        switch (polarity)
        {
          case AttachmentPointSgroup.LeavingGroupPolarityEnum.Left:
            strPolar = "Left Group";
            break;
          case AttachmentPointSgroup.LeavingGroupPolarityEnum.Right:
            strPolar = "Right Group";
            break;
          case AttachmentPointSgroup.LeavingGroupPolarityEnum.Cross:
            int sideChainCount = currentAttachNum - 2;
            strPolar = "Side Chain <SC" + sideChainCount.ToString() + ">";
            break;
        }
        MessageBox.Show("Please remove the existing " + strPolar + " attachment point and then proceed.",
            " Add Attachment", MessageBoxButtons.OK, MessageBoxIcon.Hand);
        return;
      }

      if (conAtom.AttachmentPoint)
      {
        conAtom.AttachmentPoint = false;
      }
      else
      {
        Sgroup abbrevGroup = conAtom.GetAbbrevSgroupParent();
        if (abbrevGroup != null && abbrevGroup.GetAttachmentPointSgroup(conAtom) != null)
        {
          Editor.AbortUndoBlock();
          return;
        }
        else
          conAtom.AttachmentPoint = true;
      }

      // The sequence parent of the atom comes first; the molecule's main abbreviation is used only
      // when the atom has none, and is made first, as for a left or right point, when there is none.
      Sgroup mainabbrev = conAtom.GetSequenceParent();
			if (mainabbrev == null)
			{
				if (molecule.GetMainAbbrevOrSgroupWithNoAtoms() == null)
					MakeStructureReady(molecule);
				mainabbrev = molecule.GetMainAbbrevOrSgroupWithNoAtoms();
			}

      // The leaving atom is the far end of the bond chosen in the submenu.
      Atom conAtom2 = conBond.GetOtherAtom(conAtom);
      AttachmentPointSgroup apSgroup = new AttachmentPointSgroup();
      mainabbrev.Molecule.AddChild(apSgroup);
      apSgroup.AddChild(conAtom);
      apSgroup.AddChild(conAtom2);
			apSgroup.LeavingGroupID = currentAttachNum + 64;
			apSgroup.SetLeavingGroupPolarityString(
					AttachmentPointSgroup.LeavingGroupPolarity2String(polarity));
      mainabbrev.AddChild(apSgroup);

      // The leaving side becomes an expanded "LGRP" superatom. Callers in this file always pass
      // Cross, so its text is "OH".
      ArrayList connectedPartOfAtoms = conBond.GetConnectedPartOfAtoms(conAtom2);
      if (connectedPartOfAtoms != null && connectedPartOfAtoms.Count > 0)
      {
        Sgroup sidechainSgroup = new Sgroup();
        conAtom.Molecule.AddChild(sidechainSgroup);
        sidechainSgroup.Type = "SUP";
        sidechainSgroup.SuperatomClass = "LGRP";
        sidechainSgroup.ExpandedFlag = true;

        foreach (Atom tAtom in connectedPartOfAtoms)
          sidechainSgroup.AddChild(tAtom);

        sidechainSgroup.AddChild(conBond);
        sidechainSgroup.Text = apSgroup.LeavingGroupPolarity == AttachmentPointSgroup.LeavingGroupPolarityEnum.Left
                      ? "H" : "OH";
        sidechainSgroup.Tag = "CustomSideChain";
      }
      // The sequence structure is rebuilt only for a named main abbreviation that has an atom
      // list.
      if (mainabbrev.Text != string.Empty && mainabbrev.Atoms != null)
        Sgroup.UpdateSequenceStructure(mainabbrev, Editor.Molecule.Sgroups, Editor.Molecule);
      TemplateEditor.RefreshDataLabels(Editor.Molecule, true);
      Editor.Renderer.UpdateContents();
      Editor.Refresh();
    }

		/// <summary>
		/// Despite the name, compares slot numbers rather than polarity. With currentAttachNum 3,
		/// an existing ID of 67 gives true. With no molecule, the editor's is used.
		/// </summary>
		private bool HasAnyAttachmentPointWithSamePolarity(int currentAttachNum, Molecule molecule = null)
		{
      if (molecule == null)
        molecule = Editor.Molecule;

      Sgroup mainAbbrev = molecule.GetMainAbbrevAll();
			if (mainAbbrev != null)
			{
				ArrayList apList = mainAbbrev.GetChildrenOfType(AttachmentPointSgroup.OTYPE);
				if (apList != null)
				{
					for (int j = apList.Count - 1; j >= 0; j--)
					{
						if (((AttachmentPointSgroup)apList[j]).LeavingGroupID - 64 == currentAttachNum)
							return true;
					}
				}
			}
			return false;
		}

		/// <summary>
		/// Toggles conBond's attachment flag, then adds the leaving atom to the attachment point in
		/// the matching slot and wraps the leaving side in a collapsed leaving group.
		/// </summary>
		private void AddAttachmentBond(Molecule mainAbbrev, Bond conBond, int currentAttachNum)
		{
			if (conBond.AttachmentPoint)
			{
				conBond.AttachmentPoint = false;
			}
			else
			{
				conBond.AttachmentPoint = true;
			}

			Atom bondAtom = conBond.GetAtom(0);
			Atom otherAtom = conBond.GetAtom(1);

			// Nothing more is done unless one end of the bond is flagged as an attachment atom.
			if (!bondAtom.AttachmentPoint &&
					!otherAtom.AttachmentPoint)
			{
				return;
			}

			Atom querryAtom = bondAtom.AttachmentPoint ? bondAtom : otherAtom;
			Atom conAtom2 = conBond.GetOtherAtom(querryAtom);

			// Check whether the side has No attachment option
			ArrayList connectedPartOfAtoms = conBond.GetConnectedPartOfAtoms(conAtom2);
			// Stops if the part reached from the far atom contains the attachment atom itself. It
			// also stops if any atom of that part has an "AttachmentInfo" data label.
			if (connectedPartOfAtoms.IndexOf(querryAtom) >= 0)
				return;

			foreach (Atom tAtom in connectedPartOfAtoms)
			{
				if (tAtom.HasDataLabel("AttachmentInfo"))
					return;
			}

			Atom atom1 = conBond.GetAtom(0).AttachmentPoint ? conBond.GetAtom(0) : conBond.GetAtom(1);
			Atom atom2 = conBond.GetOtherAtom(atom1);
			if (mainAbbrev != null)
			{
				ArrayList apList = mainAbbrev.GetChildrenOfType(
						AttachmentPointSgroup.OTYPE);
				if (apList != null)
				{
					foreach (AttachmentPointSgroup apSgroup in apList)
					{
						// Only attachment points whose ID minus 64 equals the slot receive the
						// leaving atom. Left slots get an "H" leaving group and all others "OH".
						if (apSgroup.LeavingGroupID - 64 == currentAttachNum)
						{
							apSgroup.AddChild(atom2);
              string LGText = apSgroup.LeavingGroupPolarity == AttachmentPointSgroup.LeavingGroupPolarityEnum.Left
                          ? "H" : "OH";
              CreateNewLeavingGroup(conBond, atom2, LGText);
            }
					}
				}
			}
		}

		/// <summary>
		/// Wraps the atoms on leavingAtom's side of conBond, plus the bond, in a collapsed "LGRP"
		/// superatom labelled LGText. Returns null when that side has no atoms.
		/// </summary>
		private Sgroup CreateNewLeavingGroup(Bond conBond, Atom leavingAtom, string LGText)
		{
			ArrayList connectedPartOfAtoms = conBond.GetConnectedPartOfAtoms(leavingAtom);
			if (connectedPartOfAtoms != null && connectedPartOfAtoms.Count > 0)
			{
				Sgroup sidechainSgroup = new Sgroup();
				Editor.Molecule.AddChild(sidechainSgroup);
				sidechainSgroup.Type = "SUP";
				sidechainSgroup.SuperatomClass = "LGRP";
				sidechainSgroup.ExpandedFlag = false;

				foreach (Atom tAtom in connectedPartOfAtoms)
					sidechainSgroup.AddChild(tAtom);

				sidechainSgroup.AddChild(conBond);
				sidechainSgroup.Text = LGText;
				return sidechainSgroup;
			}
			return null;
		}

    /// <summary>
    /// Ensures the molecule has a main abbreviation. If not, a sole existing abbreviation Sgroup is
    /// destroyed and an empty, expanded "SUP" Sgroup with blank class and text is added.
    /// </summary>
    private void MakeStructureReady(Molecule mol)
    {
		if (mol.GetMainAbbrev() == null)
		{
		    ArrayList Sgroups = mol.GetChildrenOfType(Sgroup.OTYPE);
		    if (Sgroups != null && Sgroups.Count == 1)
		    {
				for (int i = Sgroups.Count - 1; i >= 0; i--)
				{
				    Sgroup tempSgroup = Sgroups[i] as Sgroup;
				    if (tempSgroup != null && tempSgroup.IsAbbreviation())
						tempSgroup.Destroy();
				}
		    }
		    Sgroup mainabbrev = new Sgroup();
		    mol.AddChild(mainabbrev);
		    mainabbrev.Type = "SUP";
		    mainabbrev.SuperatomClass = "";
		    mainabbrev.Text = "";
		    mainabbrev.ExpandedFlag = true;
        }
    }

		#endregion Public Methods

		#region Public Variables

		/// <summary>
		/// Menu-name keys compared against DrawMenuItem.MenuName in both AddMenuItemsToPopup and
		/// ActionPerformed. Each value must equal the name given to its menu entry.
		/// </summary>
		public const string SYMBOL = "symbol";
		public const string RING = "ring";
		public const string CHAIN = "chain";
		public const string CHAINOFF = "chain_ringoff";
		public const string LIST = "list";
		public const string A = "A";
		public const string AH = "AH";
		public const string Q = "Q";
		public const string QH = "QH";
		public const string X = "X";
		public const string XH = "XH";
		public const string M = "M";
		public const string MH = "MH";

		public const string ALIASOFF = "aliasoff";
		public const string NOTLIST = "notlist";
		public const string NOTX = "NOT X";
		public const string NOTM = "NOT M";
		public const string NALIASOFF = "notaliasoff";
		public const string ATOMROLE = "atomrole";
		public const string CHANGE = "change";
		public const string NOTCHANGE = "notchange";
		public const string CHANGEOFF = "changeoff";
		public const string STEREO = "stereoconf";
		public const string INVERT = "inverted";
		public const string RETAIN = "retained";
		public const string INVERTOFF = "invertoff";
		public const string REMOVE = "remove";
		public const string ADDSIDECHAINLG = "addsidechainlg";
		public const string LEFTATTACHPOINT = "leftPoint";
		public const string RIGHTATTACHPOINT = "rightPoint";
		public const string CROSSATTACHPOINT1 = "crossPoint1";
		public const string CROSSATTACHPOINT2 = "crossPoint2";
		public const string CROSSATTACHPOINT3 = "crossPoint3";
		public const string CROSSATTACHPOINT4 = "crossPoint4";
		public const string REMOVEATTACHPOINT = "removeattchpts";

		public const string ADDHATOM = "AddHatom";
		public const string ADDOHATOM = "AddOHatom";

		public const string SEQUENCEDEFS = "seqdefs";
    public const string ATTACHPOINTS = "attchpts";
    public const string ADDATOMS = "addatoms";
    public const string ATTACHMENTS = "attachmnts";
	public const string LINKERS = "linkers";

		[CleanupHint(CleanupHint.Hint.ClearList)]
		protected internal ArrayList textList = new ArrayList();
	/// <summary>
	/// Maps an atom to the bond most recently sprouted from it by AddBond.
	/// </summary>
	private Dictionary<Atom, Bond> NewlyAddedBondList = new Dictionary<Atom, Bond>();

    /// <summary>
    /// Names given to the dynamic bond entries built by AddBondListToMenuItem, one per attachment
    /// slot.
    /// </summary>
    public const string LEFTATTACHMENTBOND = "LeftAttachmentBond";
    public const string RIGHTATTACHMENTBOND = "RightAttachmentBond";
    public const string CROSSATTACHMENTBOND1 = "CrossAttachmentBond1";
    public const string CROSSATTACHMENTBOND2 = "CrossAttachmentBond2";
    public const string CROSSATTACHMENTBOND3 = "CrossAttachmentBond3";
    public const string CROSSATTACHMENTBOND4 = "CrossAttachmentBond4";
    #endregion Public Variables
  }
}
