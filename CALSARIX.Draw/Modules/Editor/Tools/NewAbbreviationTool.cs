/*
 * Turns the editor's current selection into a superatom (SUP) Sgroup abbreviation, and can also
 * save that selection as a user template. AddMenuItemsToPopup decides which abbreviation menu
 * entries to show by calling SelectionValidForAbbreviation, which also stores an expanded copy of
 * the selection in currentSelection. Apply_Click and CreateTemplate_Click later build the Sgroup
 * from that stored list, so validation must run before either is called. NewAbbrevDialog's buttons
 * call these entry points and Cancel_Click, and menuItem_click opens an EditAbbreviationNameDialog
 * that is given this tool.
 */
using System;
using System.ComponentModel;
using System.Collections;
using System.Windows.Forms;
using CALSARIX.Draw.Chemistry;
using CALSARIX.Draw.Nodes;
using CALSARIX.Draw.Rendering;
using CALSARIX.Draw.Editor;
using CALSARIX.Draw.Gui;
using CALSARIX.Draw.Utils;
using CALSARIX.Draw.Modules.Editor.Dialogs;

namespace CALSARIX.Draw.Modules.Editor.Tools
{
    [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
	public class NewAbbreviationTool : EditorTool
	{
		/// <summary>
		/// Shared empty array returned by HandledObjectTypes.
		/// </summary>
		internal static NodeProperty[] toolObjectTypes = new NodeProperty[]{};
		/// <summary>
		/// Created on the first menu click and reused afterwards; it stays null until then, which
		/// the closing paths check.
		/// </summary>
		private EditAbbreviationNameDialog dialog;

        /// <summary>
        /// Working copy of the selection: Editor.Selection cloned, then extended with bond end
        /// atoms, superatom atoms, fully covered fragments and contracted parent sgroups. Every
        /// validation call overwrites it, and AddSelectionToSgroup and both click entry points read
        /// it.
        /// </summary>
        [CleanupHint(CleanupHint.Hint.SetNull)]
		protected ArrayList currentSelection;
        /// <summary>
        /// Compared with DrawMenuItem.MenuName to pick out the group, atom and bond abbreviation
        /// entries.
        /// </summary>
        public const string ABBREV = "abbrev", ABBREVATOM= "abbrevAtom", ABBREVBOND = "abbrevBond";

#region -// Public Methods

		public NewAbbreviationTool(GenericEditorModule editor, Widget w) : base(editor, w) 
		{ 
		}

		public override void AddMenuItemsToPopup(ArrayList currentMenuItems, EventArgs ev, CanvasObject canvasObject, Canvas canvas)
		{
            // Nothing is shown when there are no menu items or when CheckForReagentFragment
            // returns true. Otherwise the previously active items are cleared first, so entries
            // from an earlier popup do not carry over.
            if (currentMenuItems != null && !CheckForReagentFragment())
            {
                ClearActiveMenuItems();

                for (int j = 0; j < currentMenuItems.Count; j++)
                {                    
                    Component componentMenuItem = (Component)currentMenuItems[j];
                    string menuName = string.Empty;
                    if (componentMenuItem is CALSARIX.Draw.Gui.DrawMenuItem)
                    {
                        menuName = ((DrawMenuItem)componentMenuItem).MenuName;
                    }

                    // Any selected multi-end atom returns from the whole method before
                    // DisplayMenuItems, so no popup appears at all.
                    ArrayList atomChildren = (ArrayList)Editor.GetSelectedObjectsHash()[Atom.OTYPE];
                    if (atomChildren != null)
                    {
                        foreach (Atom atom in atomChildren)
                            if (atom.MultiEndAtom)
                                return;
                    }

                    if (ABBREV.Equals(menuName))
                    {
                        // Each matching entry reruns SelectionValidForAbbreviation, which rebuilds
                        // currentSelection. With no child object the entry targets the molecule; a
                        // fragment or fragment group is accepted only when its atoms pass
                        // AtomChildrenValidForAbbreviation.
                        if (SelectionValidForAbbreviation(canvasObject))
                        {
                            if (childObject == null)
                                AddToActiveMenuItems(componentMenuItem, Molecule.OTYPE);
                            else if ((childObject is Fragment || childObject is FragmentGroup) && 
                                AtomChildrenValidForAbbreviation(childObject as ChemObject))
                                    AddToActiveMenuItems(componentMenuItem, Fragment.OTYPE);
                        }
                    }
                    else if (ABBREVATOM.Equals(menuName))
                    {
                        if (childObject is Atom && SelectionValidForAbbreviation(canvasObject)
                            && !(childObject as Atom).MultiEndAtom)
                            AddToActiveMenuItems(componentMenuItem, childObject.TypeName);
                    }
                    else if (ABBREVBOND.Equals(menuName))
                    {
                        if (childObject is Bond && SelectionValidForAbbreviation(canvasObject))
                            AddToActiveMenuItems(componentMenuItem, childObject.TypeName);
                    }
                }

                // A mouse event places the menu at the click point; other events fall back to (0,
                // 0).
                if (ev is MouseEventArgs)
                {
                    DisplayMenuItems(((MouseEventArgs)ev).X, ((MouseEventArgs)ev).Y, false);
                }
                else
                {
                    DisplayMenuItems(0, 0, false);
                }
            }
		}

        /// <summary>
        /// Returns false when there are no atoms. It also returns false when exactly one
        /// abbreviation sgroup of the first atom is shared by every later atom that has such
        /// parents. Trace: the first atom is in A and B and the second only in A, so B is collected
        /// and 2 - 1 = 1 gives false. If the second atom were in both, nothing is collected and 2 -
        /// 0 gives true. For a fragment group, the atoms of its child fragments are added.
        /// </summary>
        private bool AtomChildrenValidForAbbreviation(ChemObject frag)
        {
            ArrayList atomChildren = frag.Atoms;

            if (frag is FragmentGroup)
            {
                ArrayList fragments = frag.GetChildrenOfType(Fragment.OTYPE);               
                if (fragments != null)
                    foreach (Fragment frg in fragments)
                    {
                        if (atomChildren == null)
                            atomChildren = new ArrayList();
                        atomChildren.AddRange(frg.Atoms);
                    }
            }

            if (atomChildren == null || atomChildren.Count <= 0)
                return false;

			ArrayList firstSgroupParents = (atomChildren[0] as Atom).GetAbbrevSgroupParents();

			if (firstSgroupParents == null)
				return true;

			ArrayList validSgroupParents = new ArrayList();
			for (int i = 1; i < atomChildren.Count; i++)
			{
				ArrayList sgroupParents = (atomChildren[i] as Atom).GetAbbrevSgroupParents();
				if (sgroupParents != null)
				{
					foreach(Sgroup s in firstSgroupParents)
						if ((!validSgroupParents.Contains(s))  && sgroupParents.IndexOf(s) < 0)
							validSgroupParents.Add(s);

					if (firstSgroupParents.Count == validSgroupParents.Count)
						break;
				}
			}
            if (firstSgroupParents.Count - validSgroupParents.Count == 1)
                return false;

            return true;
        }

		protected bool SelectionValidForAbbreviation(CanvasObject picked_canvas_obj) 
		{

			// Cloned so that the objects appended below never change the editor's own selection.
			currentSelection = (ArrayList)Editor.Selection.Clone();
			//if nothing selected, nothing can be contracted
			if (currentSelection != null && currentSelection.Count > 0) 
			{
				ArrayList rgroupAndAbbvSelectionToRemove = new ArrayList();
				int selectedObjsThatAreValid = 0;
				// First pass: anything that is not a ChemObject, or not one of the listed types,
				// rejects the selection. Only atoms, bonds, fragments and non-DAT sgroups with
				// atoms are counted, so a selection holding only text or stereo markers counts
				// zero and fails.
				for (int i=0, iLen = currentSelection.Count; i < iLen; i++) 
				{
					if (!(currentSelection[i] is ChemObject))
						return false;

					ChemObject co = (ChemObject)currentSelection[i];
					if ((co is Atom) || (co is Bond) || (co is Fragment) || 
						(co is Sgroup && (co as Sgroup).AtomCount > 0 && (co as Sgroup).Type != "DAT"))
						selectedObjsThatAreValid = selectedObjsThatAreValid + 1;

					if (!(co is Atom) && !(co is Bond) && !(co is Fragment) && !(co is Sgroup) && !(co is ChemText) && 
                        !(co is StereoGroup) && !(co is Chiral) && !(co is Ring) && !(co is FragmentGroup) && 
                        !(co is StereoFlag) && !(co is ConfigLabel))
						return false;
				}

				if (selectedObjsThatAreValid <= 0)
					return false;
     
				// Second pass widens the list. iLen stays at the original count, so objects
				// appended here are not expanded in turn. Bonds add both end atoms, plus the
				// contracted parent sgroup of an end atom that lies in a contracted abbreviation.
				// SUP sgroups add their atoms and any parent fragment whose atoms all belong to
				// the sgroup.
				for (int i=0, iLen = currentSelection.Count
					 ; i < iLen; i++) 
				{
					ChemObject selectedObj = (ChemObject)currentSelection[i];
					
					if (selectedObj is Bond) 
					{		
						Atom atom1 = (selectedObj as Bond).GetAtom(0); 
						Atom atom2 = (selectedObj as Bond).GetAtom(1);

						if (currentSelection.IndexOf(atom1) < 0) 
                        {
                            //For sequence abbreviation's leaving atoms, we need to also select the abbreviations
                            if (Sgroup.ObjectInContractedAbbrev(atom1))
                            {
                                Sgroup parentSgroup = atom1.GetContractedSuperParent();
                                if (currentSelection.IndexOf(parentSgroup) < 0)
                                    currentSelection.Add(parentSgroup);
                            }
							currentSelection.Add(atom1);
                        }

						if (currentSelection.IndexOf(atom2) < 0) 
                        {
                            if (Sgroup.ObjectInContractedAbbrev(atom2))
                            {
                                Sgroup parentSgroup = atom2.GetContractedSuperParent();
                                if (currentSelection.IndexOf(parentSgroup) < 0)
                                    currentSelection.Add(parentSgroup);
                            }
                            currentSelection.Add(atom2);
                        }
					}
					else if ( (selectedObj is Sgroup) && (selectedObj as Sgroup).Type == "SUP") 
					{
						ArrayList sgroupAtoms = selectedObj.Atoms;
						foreach(Atom a in sgroupAtoms) 
						{
							if (currentSelection.IndexOf(a) < 0)
								currentSelection.Add(a);

							Fragment f = (Fragment)a.GetParent(Fragment.OTYPE);
							if (f != null && currentSelection.IndexOf(f) < 0) 
							{
								bool allContained = true;
								ArrayList fragAtoms = f.GetChildrenOfType(Atom.OTYPE);
								if (fragAtoms != null) 
								{
									foreach (Atom fragAtom in fragAtoms) 
									{
										if (!(allContained = selectedObj.HasChild(fragAtom)))
											break;
									}
								}
								
								if (allContained)
									currentSelection.Add(f);
							}

						}
					}
				}

				// FindConnectedAtoms removes atoms from this copy as it walks, which leaves the
				// list being iterated intact. Only the first atom whose fragment is not itself
				// selected seeds the walk, so just one connected component is collected.
				ArrayList temp_selected_objects = (ArrayList)currentSelection.Clone();

				foreach (ChemObject co in currentSelection)
				{
					if (co is Atom)
					{
						Fragment tmp_currentFragment = (Fragment)co.GetParent(Fragment.OTYPE);
						if (currentSelection.IndexOf(tmp_currentFragment) < 0) 
						{
							FindConnectedAtoms(co as Atom, temp_selected_objects, rgroupAndAbbvSelectionToRemove);
							break;
						}
					}
				}

                //At this point the list only has atoms that are connected
                //So we need to check if other atoms belong to same sgroups
                //Step 1: remove all selections that have no partial sgroup parent
                //Step 2: if anything in current selection does not have any sgroup parents
                //        nd a copy of that exist in the removal list, the don't contract
                //A sample that has this issue, Acyclovir_MW_326.cdxml
                if (rgroupAndAbbvSelectionToRemove.Count > 0)
                {
                    // Every selected atom outside that component whose fragment is unselected must
                    // sit in a contracted SUP sgroup (ExpandedFlag false). Otherwise the selection
                    // is rejected. Example: two unbonded atoms from separate fragments, neither in
                    // a contracted superatom, fail here.
                    foreach (ChemObject atom in currentSelection)
                    {
                        if (atom is Atom && rgroupAndAbbvSelectionToRemove.IndexOf(atom) < 0)
                        {
                            Fragment parentFrag= (Fragment)atom.GetParent(Fragment.OTYPE);
                            if (currentSelection.IndexOf(parentFrag) < 0)
                            {
                                bool remove = true;
                                ArrayList parentSgroups = atom.GetParentsOfType(Sgroup.OTYPE);
                                if (parentSgroups != null)
                                    foreach (Sgroup s in parentSgroups)
                                    {
                                        remove = !s.Type.Equals("SUP") || s.ExpandedFlag;
                                        if (!remove)
                                            break;
                                    }

                                if (remove)
                                    return false;
                            }
                        }
                    }
                    //Step2
                    {
                        // Holds the outside atoms bonded to the component. Reaching one outside
                        // atom by two bonds rejects the selection, and so do two outside
                        // neighbours that share an abbreviation sgroup.
                        ArrayList sgroupParents = new ArrayList();
                        foreach (Atom a in rgroupAndAbbvSelectionToRemove)
					    {
						    ArrayList bonds = a.Bonds;
						    if (bonds != null)
							    foreach (Bond b in bonds)
							    {
								    Atom otherAtom = b.GetOtherAtom(a);
								    if (!rgroupAndAbbvSelectionToRemove.Contains(otherAtom))
								    {
									    if (sgroupParents.Contains(otherAtom))
										    return false;	//trying to contract parts of a r-groups

									    sgroupParents.Add(otherAtom);
								    }
							    }
					    }

					    ArrayList otherSGroupAtoms = new ArrayList();
					    foreach (Atom a in sgroupParents)
					    {
						    ArrayList sgroupCoatomParents = a.GetAbbrevSgroupParents();
						    if (sgroupCoatomParents != null)
							    foreach (Sgroup sg in sgroupCoatomParents)
							    {
								    if (otherSGroupAtoms.Contains(sg))
									    return false;	//trying to contract parts of a r-groups
								    otherSGroupAtoms.Add(sg);
							    }
					    }
                    }
				}

					if (HasPartialSgroupParent(currentSelection))
						return false;
			}
			else
				return false;

			return true;
		}

		/// <summary>
		/// Returns true when some sgroup over a selected atom is only partly selected and a
		/// selected atom lies outside that sgroup. Example: S holds a, b and c. Selecting a and b
		/// leaves c out, but both lie in S, so the check passes. Selecting a and d, with d outside
		/// S, returns true. Only the first missing atom of each sgroup is examined.
		/// </summary>
		private bool HasPartialSgroupParent(ArrayList currentSelection)
		{
			ArrayList sgroupParents = null; 
			foreach (ChemObject co in currentSelection)
				if (co is Atom)
				{
					ArrayList sgParents = co.GetParentsOfType(Sgroup.OTYPE);
					if (sgParents != null)
					{
						if (sgroupParents == null)
							sgroupParents = new ArrayList();
						foreach (Sgroup sg in sgParents)
							if (sgroupParents.IndexOf(sg) < 0)
								sgroupParents.Add(sg);
					}
			}

			if (sgroupParents != null)
			{
				foreach (Sgroup sg in sgroupParents)
				{
					ArrayList sgAtoms = sg.Atoms;
					if (sgAtoms != null)
					{
						foreach (Atom a in sgAtoms)
						{
							if (currentSelection.IndexOf(a) < 0)
							{
								//ok to have partial sgroup parents if they
								//can't be contracted seperately. For example, a r-group
								//definition
								for (int i=0, iLen = currentSelection.Count
									 ; i < iLen; i++) 
								{
									ChemObject selectedObj = (ChemObject)currentSelection[i];
									if (selectedObj is Atom && !sg.HasChild(selectedObj))
										return true;
								}
								break;
							}
						}
					}
				}
			}
			return false;
		}

		/// <summary>
		/// Depth-first walk over bonds. Removing each atom from selectedObjects before following
		/// its bonds keeps rings from looping, and the recursion depth grows with the size of the
		/// component.
		/// </summary>
		private static void FindConnectedAtoms(Atom atom, ArrayList selectedObjects, ArrayList connectedAtoms)
		{
            selectedObjects.Remove(atom);
			if (connectedAtoms.IndexOf(atom) < 0)
				connectedAtoms.Add(atom);
			ArrayList atomBonds = atom.Bonds;
			if (atomBonds != null)
			{
				for (int i=0, iLen = atomBonds.Count
					 ; i < iLen; i++) 
				{
					Bond bond = (Bond) atomBonds[i]; 
					Atom otherAtom = bond.GetOtherAtom(atom);
					if (selectedObjects.IndexOf(otherAtom) >= 0)
						FindConnectedAtoms(otherAtom, selectedObjects, connectedAtoms);
				}
			}
		}
#endregion
    
		/// <summary>
		/// Each opening clears the markup and the name so the previous entry does not reappear.
		/// ShowDialog blocks until the dialog closes.
		/// </summary>
		public override void menuItem_click(object sender, EventArgs e)
		{
			if (dialog == null)
			{
				dialog = new EditAbbreviationNameDialog(Editor.Integrator as DrawApp);
				dialog.Tool = this;
				dialog.EditMode = false;
			}
			
			dialog.Markup = string.Empty;
			dialog.NameRichText = string.Empty;
			dialog.MarkupVisible = false;
			
            dialog.ShowDialog(Editor.Integrator as DrawApp);
		}

		/// <summary>
		/// Builds from currentSelection as last set by validation. The undo block makes the whole
		/// creation one undo step, and setting redrawAll before Refresh repaints everything.
		/// </summary>
		internal void Apply_Click(string abbrevText, bool contractChecked)
		{	
			if (Editor != null)
				Editor.BeginUndoBlock("Create Abbreviation");
			CreateAbbreviation(currentSelection, Editor.Molecule, abbrevText, contractChecked);								
			
			Editor.EndUndoBlock();
			Editor.Molecule.redrawAll = true;
			Editor.Renderer.Refresh();
			if(dialog != null)
				dialog.Close();
		}

        /// <summary>
        /// Copies sg's atoms into sgroup, skipping those already present. A sequence abbreviation
        /// also recurses into the leaving-group sgroup of each attachment point's leaving atom, so
        /// those atoms are enclosed too.
        /// </summary>
        private void AddAtomsAndSgroups(Sgroup sgroup, Sgroup sg)
        {
            if (sg.Atoms != null)
                foreach (Atom atom in sg.Atoms)
                {
                    if (!sgroup.HasChild(atom))
                        sgroup.AddChild(atom);
                }

            if (sg.IsSequenceAbbreviation())
            {
                ArrayList ap = sg.GetChildrenOfType(AttachmentPointSgroup.OTYPE);
                if (ap != null)
                    foreach (AttachmentPointSgroup attPoint in ap)
                    {
                        if (attPoint.LeavingAtom != null && attPoint.LeavingAtom.GetLeavingSgroupParent() != null)
                            AddAtomsAndSgroups(sgroup, attPoint.LeavingAtom.GetLeavingSgroupParent());
                    }
            }

        }

		/// <summary>
		/// Adds a new SUP Sgroup labelled abbrevText to the molecule and fills it from
		/// currentSelection. Each bond with exactly one end inside then becomes its child. The last
		/// inside atom found on such a bond moves to the front of selection, and because both
		/// callers pass currentSelection, the field itself is reordered.
		/// </summary>
		private Sgroup CreateAbbreviation(ArrayList selection, Molecule canvasMol, string abbrevText, bool contractChecked)
		{
			
			Sgroup newSgroup = null;
			if (selection != null) 
			{
				newSgroup = new Sgroup();

				canvasMol.AddChild(newSgroup);	
			
				newSgroup.SetProperty(Sgroup.TYPE, "SUP");
				newSgroup.SetProperty(Sgroup.TEXT, abbrevText);


				AddSelectionToSgroup(newSgroup);
				
				ArrayList sgroupAtoms = newSgroup.GetChildrenOfType(Atom.OTYPE);
				if (sgroupAtoms != null)
				{
					Atom tempAtom = null;
					for (int i = 0; i < sgroupAtoms.Count; i++)
					{
						Atom currentAtom = (Atom)sgroupAtoms[i]; 
						ArrayList bonds = currentAtom.GetParentsOfType(Bond.OTYPE);
						if (bonds != null)
							for (int j=0; j < bonds.Count; j++) 
							{
								Bond bond = (Bond)bonds[j];
								if (!bond.GetOtherAtom(currentAtom).HasParent(newSgroup) && !newSgroup.HasChild(bond))	
								{
									newSgroup.AddChild(bond);									
									tempAtom = currentAtom;
								}
							}
					}

					if (tempAtom != null) 
					{
						selection.Remove(tempAtom);
						selection.Insert(0, tempAtom);
					}
				}	
			}

			// When contracting, the structure is repositioned by label height before EXPANDEDFLAG
			// is set. Fragments are re-perceived before the merge, bracket and mark updates run.
			if (contractChecked)
				newSgroup.RepositionStructureOnExpandContract(!contractChecked, Editor.Renderer.Preferences.LabelHeight);

			newSgroup.SetProperty(Sgroup.EXPANDEDFLAG, !contractChecked);
			Fragment.PerceiveFragments(Editor.Molecule);

			newSgroup.MergeFragmentsOnContract();
			
			newSgroup.UpdateConnectedSgroupBracket();
			newSgroup.RemoveChangedMarks();
			return (newSgroup);
		}

		/// <summary>
		/// Atoms are added directly. Fragments contribute all their atoms plus the atoms of their
		/// child sgroups, and sgroups go through AddAtomsAndSgroups. Bonds add nothing here,
		/// because validation already appended their end atoms.
		/// </summary>
		protected void AddSelectionToSgroup(Sgroup sgroup)
		{
			for (int i=0, iLen = currentSelection.Count
				 ; i < iLen; i++) 
			{
				ChemObject selectedObj = (ChemObject)currentSelection[i];
				if (selectedObj is Atom && !sgroup.HasChild(selectedObj)) 
				{
					if (!sgroup.HasChild(selectedObj))
						sgroup.AddChild(selectedObj);
				}
				else if (selectedObj is Fragment) 
				{
					ArrayList fragAtoms = selectedObj.GetChildrenOfType(Atom.OTYPE);
					if (fragAtoms != null) 
					{
						foreach (Atom fragAtom in fragAtoms) 
						{
							if (!sgroup.HasChild(fragAtom))
								sgroup.AddChild(fragAtom);
						}
					}

					ArrayList fragSgroups = selectedObj.GetChildrenOfType(Sgroup.OTYPE);
					if (fragSgroups != null) 
					{
						foreach (Sgroup fSg in fragSgroups)
							AddAtomsAndSgroups(sgroup, fSg);
					}
				}
				else if (selectedObj is Sgroup)
				{
					Sgroup selSgroup = (selectedObj as Sgroup);
					AddAtomsAndSgroups(sgroup, selSgroup);
				}
			}
		
			//if any atom in this new sgroup belongs to another sgroup, move that sgroup too
			//Foe example, if we contract an R-group definition, that R-group label also needs to go
			ArrayList sgroupParents = null; 
			// The sg != sgroup test is needed because the new sgroup now appears among its atoms'
			// parents. Another sgroup is nested inside it only when HasSameAtoms matches, the
			// other sgroup has no Sgroup parent, and it is not DAT.
			foreach (ChemObject co in currentSelection)
				if (co is Atom)
				{
					ArrayList sgParents = co.GetParentsOfType(Sgroup.OTYPE);
					if (sgParents != null)
					{
						if (sgroupParents == null)
							sgroupParents = new ArrayList();
						foreach (Sgroup sg in sgParents)
						{
							if (sg != sgroup && sgroupParents.IndexOf(sg) < 0)
								sgroupParents.Add(sg);
						}
					}
				}

			if (sgroupParents != null)
			{
				foreach (Sgroup sg in sgroupParents)
				{
					if (Sgroup.HasSameAtoms(sgroup, sg) && sg.GetParent(CALSARIX.Draw.Chemistry.Sgroup.OTYPE) == null && sg.Type != "DAT")
						sgroup.AddChild(sg);
				}
			}
		}

		/// <summary>
		/// The template is saved from the selection before the abbreviation is built. molFileName
		/// becomes the template name. A failed save only shows a message, and the abbreviation is
		/// still created.
		/// </summary>
		internal void CreateTemplate_Click(string molFileName, string abbrevName, bool contractChecked, bool asSketch)
		{
			if (Editor != null)
                Editor.BeginUndoBlock("Create Abbreviation");

			CreateTemplate(currentSelection, molFileName, asSketch);	
			Sgroup abbv = CreateAbbreviation(currentSelection, Editor.Molecule, abbrevName, contractChecked);
			if (contractChecked) abbv.UpdateConnectingBond();

			Editor.Molecule.redrawAll = true;
			Editor.Renderer.Refresh();
			Editor.EndUndoBlock();
			if(dialog != null)
				dialog.Close();
		}

		private void CreateTemplate(ArrayList selection, string abbrevText, bool asSketch)
		{
			// Both a missing TemplateSelectorTool and a false return from AddUserTemplate show the
			// same error.
			TemplateSelectorTool tst = (Editor.GetTool(typeof(TemplateSelectorTool)) as TemplateSelectorTool);
			if (tst != null)
			{                
				if (!tst.AddUserTemplate(Editor.GetSelectionAsMolecule(selection), abbrevText, asSketch))
					MessageBox.Show("Failed to save as template.", "Error");
			}
            else
				MessageBox.Show("Failed to save as template.", "Error");
		}
		
        internal void Cancel_Click()
		{
			if(dialog != null)
				dialog.Close();
		}

		public override NodeProperty[] HandledObjectTypes
		{
			get
			{
				return NewAbbreviationTool.toolObjectTypes;
			}
		}
	}
}
