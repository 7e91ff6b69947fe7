using System;
using System.Collections;
using System.ComponentModel;
using System.Windows.Forms;
using CALSARIX.Draw.Chemistry;
using CALSARIX.Draw.Modules.Editor.Dialogs;
using CALSARIX.Draw.Modules.Editor.Tools;
using CALSARIX.Draw.Nodes;
using CALSARIX.Draw.Rendering;
using CALSARIX.Draw.Utils;

namespace CALSARIX.Draw.Modules.Editor
{
	[EditorBrowsable(EditorBrowsableState.Never)]
	public class DeleteSupport
	{

		#region DestroyNodeChildren


		/// <summary>
		/// Set after the first grouped-object warning so that later calls in the same delete pass
		/// return silently instead of repeating the dialog. Nothing in this class clears it, so it
		/// stays set until other code resets it.
		/// </summary>
		internal static bool IsMsgShownForGroup = false;

		/// <summary>
		/// Remove the selected objects in the canvas.
		/// </summary>
		/// <param name="cObject"></param>
		/// <param name="editor"></param>
		public static void DestroyNodeChildren(CanvasObject cObject, EditorModule editor)
		{
			if(cObject != null && cObject.RenderedObject != null)
			{
				FragmentGroup group = FragmentGroup.GetRootFragmentGroup(cObject.RenderedObject);

				// The group check applies only to objects inside a root fragment group, and not to
				// fragments, text, groups of two ellipse/line children or single picture-box
				// groups. Those cases fall through and are deleted directly.
				if (!CheckForCharge(group) &&
				   !HasAnyGraphicRectanglePictureBox(group) &&
				   !(cObject is CanvasGraphicsSkText) &&
					group != null &&
				   !(cObject.RenderedObject is Fragment))
				{
					// An atom with no bonds inside a group can still be deleted. A bonded atom, or
					// any other grouped object, is blocked unless it is the group itself.
					if (!(cObject.RenderedObject is Atom)
									|| (cObject.RenderedObject as Atom).BondCount != 0)
					{
						if (!(cObject.RenderedObject is FragmentGroup)
							&& !IsMsgShownForGroup)
						{
							MessageBox.Show(editor.Integrator as Form,
											"Selected objects belong to groups. They must be ungrouped before they are to be deleted!", "Delete Grouped Objects", MessageBoxButtons.OK, MessageBoxIcon.Warning);
							IsMsgShownForGroup = true;
							return;
						}
						else if (IsMsgShownForGroup)
						{
							return;
						}
					}                   
				}

				// The group is promoted to replace a fragment only when the canvas object is
				// neither highlighted nor selected. A selected fragment is deleted on its own.
				ArrayList stereoFlags = DestroyNode(cObject.RenderedObject, editor,
					!cObject.Highlighted && !cObject.Selected);
				if (stereoFlags != null)
				{
					foreach (object o in stereoFlags)
					{
						HandleStereoFlagDelete(o as Node, editor);
					}
				}
			}                     
		}

		/// <summary>
		/// Returns true only when the group has exactly two child types and the last one checked is
		/// an ellipse or a chem line. A later child of any other named type resets the result to
		/// false. Exceptions are logged and give false.
		/// </summary>
		private static bool CheckForCharge(FragmentGroup groupParent)
		{
			bool retValue = false;
			try
			{
				if (groupParent == null)
					return retValue;
				if (groupParent.ChildrenTypes == null)
					return retValue;
				if (groupParent.ChildrenTypes.Count == 0)
					return retValue;
				ArrayList childTypes = groupParent.ChildrenTypes;
				if (childTypes != null && childTypes.Count == 2)
				{
					foreach (object children in childTypes)
					{
						NodeProperty property = children as NodeProperty;
						if (property != null && property.PropertyName != null && property.PropertyName != string.Empty)
						{
							if (property.PropertyName == "Graphics_ellipse")
								retValue = true;
							else if (property.PropertyName == "chem_line")
								retValue = true;
							else
								retValue = false;
						}
					}
				}
			}
			catch (Exception ex)
			{
				Log.Error(ex);
			}

			return retValue;
		}
		/// <summary>
		/// Returns true only when the group's single child type is a rectangle picture box. Any
		/// other count gives false.
		/// </summary>
		private static bool HasAnyGraphicRectanglePictureBox(FragmentGroup groupParent)
		{
			bool retValue = false;
			try
			{
				if (groupParent == null)
					return retValue;
				if (groupParent.ChildrenTypes == null)
					return retValue;
				if (groupParent.ChildrenTypes.Count == 0)
					return retValue;
				ArrayList childTypes = groupParent.ChildrenTypes;
				if (childTypes != null && childTypes.Count == 1)
				{
					foreach (object children in childTypes)
					{
						NodeProperty property = children as NodeProperty;
						if (property != null && property.PropertyName != null && property.PropertyName != string.Empty)
						{
							if (property.PropertyName == "Graphics_rectangle_picture_box")
							{
								retValue = true;
								break;
							}
						}
					}
				}

			}
			catch (Exception ex)
			{
				Log.Error(ex);
			}

			return retValue;
		}

		/// <summary>
		/// Collects all children of every child type first and then deletes from that copy.
		/// Deleting changes the node's own child lists, so iterating those lists directly would
		/// skip or revisit nodes.
		/// </summary>
		public static void DestroyNodeChildren(Node anyObject, EditorModule editor)
		{   
			ArrayList stereoFlags = null;
			ArrayList childTypes = anyObject.ChildrenTypes;
			if (childTypes != null)
			{   // iterate the clone so we do not affect the original in the iteration
				ArrayList atomBondSgroups = new ArrayList();
				foreach (NodeProperty childType in childTypes)
				{
					if (childType != null)
					{
						ArrayList children = anyObject.GetChildrenOfType(childType);
						if (children != null)
						{
							foreach (Node child in children)
							{
								atomBondSgroups.Add(child);
							}
						}
					}
				}
				//Fix the delete atoms to bond's issue //
				for (int i = atomBondSgroups.Count - 1; i >= 0; i--)
				{
					if (((Node)atomBondSgroups[i]) is Bond)
					{
						DestroyNode((Node)atomBondSgroups[i], editor,false);
					}
				}

				ArrayList expandedSgroups = null;

				// iterate in reverse order to account for more complex structures
				// that are composed of other molecules that are chained together,
				// as the linking bonds should be processed last, given their 
				// parents are simpler structures
				for (int i = atomBondSgroups.Count - 1; i >= 0; i--)
				{
					if (((Node)atomBondSgroups[i]) is Sgroup
						&& (((Node)atomBondSgroups[i]) as Sgroup).ExpandedFlag)
					{   // for expanded sgroups, it is really important that they be processed
						// last, as some of the atoms in the expanded sgroup may have bonds
						// to contracted sgroups
						if (expandedSgroups == null)
						{
							expandedSgroups = new ArrayList();
						}
						expandedSgroups.Add((Node)atomBondSgroups[i]);
					}
					else
					{
						// Only the list returned by the last destroyed child reaches the stereo
						// handling below.
						stereoFlags = DestroyNode((Node)atomBondSgroups[i], editor, false);
					}
				}
				if (expandedSgroups != null)
				{
					// Expanded sgroups were collected from the end of the list, so walking this
					// list backwards restores the original child order.
					for (int i = expandedSgroups.Count - 1; i >= 0; i--)
					{
						DestroyNode((Node)expandedSgroups[i], editor, false);
					}
				}

				if (stereoFlags != null)
				{
					foreach (object o in stereoFlags)
					{
						HandleStereoFlagDelete(o as Node, editor);
					}
				}
			}
		}
		/// <summary>
		/// findGroupParent lets a fragment deletion widen to its whole root group. Returns the
		/// stereo or config-label nodes whose deletion needs user feedback through
		/// HandleStereoFlagDelete, or null when nothing was done.
		/// </summary>
		protected static ArrayList DestroyNode(Node theNode, EditorModule editor, bool findGroupParent)
		{
            if (theNode == null) return null;
            // Reagent fragments are left untouched here.
            if (editor.CheckForReagentFragment(theNode)) return null;
            // for fragments in a group, when we delete the fragment we should also
			// delete the group - almost always the group has a single fragment
			FragmentGroup group = FragmentGroup.GetRootFragmentGroup(theNode);
            
            if (findGroupParent && theNode is Fragment && group != null)
			{
                theNode = group;
			}
			ArrayList stereoFlagsToProcess = new ArrayList();
            
            // The stereo flag is removed before the children, because deleting the last atom can
            // already remove the fragment from its parents.
            if (theNode.TypeName == Fragment.OTYPE)
			{
				removeStereoFlag(theNode);
				DestroyNodeChildren(theNode, editor);
				theNode.RemoveFromParents();
			}
            
			else if (theNode.TypeName == FragmentGroup.OTYPE)
			{
				removeStereoFlag(theNode);
				// groups should live around for a bit after they lose
				// their children
				theNode.alwaysLiveAfterLosingChild = true;
				
                DestroyNodeChildren(theNode, editor);
				theNode.alwaysLiveAfterLosingChild = false;
				theNode.Destroy();
			}
			else if (theNode.TypeName == Atom.OTYPE)
			{   
				destroyAtom(theNode as Atom, editor);
			}
			else if (theNode.TypeName == Bond.OTYPE)
			{   
				destroyBond(theNode as Bond, editor);
			}
			else if (theNode.TypeName == Sgroup.OTYPE)
			{
                SequenceUnit su = (theNode as Sgroup).RelatedSeqUnit;
                // The warning is shown only for an expanded sequence abbreviation that still has
                // atoms, and only while the user has not ticked "don't warn". Answering No leaves
                // the sgroup and its sequence unit intact.
                if ((theNode as Sgroup).IsSequenceAbbreviation() && editor.bWarnMultipleRemoveAbbr && (theNode as Sgroup).ExpandedFlag &&
                    ((theNode as Sgroup).AtomCount > 0))
                {
                    MsgBoxEx dlg = new MsgBoxEx(editor.Integrator as System.Windows.Forms.Form, "Removing abbreviation in sequence structure may make certain sequence functions not work correctly. \nDo you want to continue?",
                        "Invalid sequence", (int)MsgBoxExButType.YesNo);
                    DialogResult dlgResult = dlg.ShowDialog(editor);
                    editor.bWarnMultipleRemoveAbbr = ! dlg.DontWarn;
                    if (dlgResult == DialogResult.No)
                    {
                        return null;
                    }
                }
                // The link is cut before destroySgroup so that the sgroup's destruction does not
                // go through the sequence unit, which is destroyed afterwards.
                if (su != null)
                   (theNode as Sgroup).RelatedSeqUnit = null;
				destroySgroup(theNode as Sgroup, editor);
                if (su != null)
                    su.Destroy();
			}
			else if (theNode.TypeName == ReactionPlus.OTYPE)
			{
				destroyPlus(theNode as ReactionPlus);
			}
			else if (theNode.TypeName == ReactionArrow.OTYPE)
			{
				destroyArrow(theNode as ReactionArrow);
			}
			else if (theNode.TypeName == Rgroup.OTYPE)
			{
				DestroyRgroup(theNode as Rgroup);
			}
			else if (theNode.TypeName == RgroupLogicInfo.OTYPE)
			{
				DestroyRgroupLogicInfo(theNode as RgroupLogicInfo);
			}
			else if (theNode.TypeName == GraphicsSkText.OTYPE)
			{
				DestroySkText(theNode as GraphicsSkText, editor);
			}
			else if (theNode.TypeName == MoleculeStereo.OTYPE
				     || theNode.TypeName == FragmentStereo.OTYPE)
			{
				if (stereoFlagsToProcess == null)
				{
					stereoFlagsToProcess = new ArrayList();
				}
				// Stereo flags are not destroyed here. Instead they are passed back so the caller
				// can switch the stereo mode or tell the user.
				stereoFlagsToProcess.Add(theNode);		
			}
            else if (theNode.TypeName == ChemText.OTYPE)
            {
                HandleChemTextDelete(theNode as ChemText);				
            }
            else if (theNode.TypeName == Sequence.OTYPE)
            {
                DestroyNodeChildren(theNode, editor);
            }
            else if (theNode.TypeName == SequenceUnit.OTYPE)
            {
                // Before the unit goes, its abbreviation is marked contracted, and the structure
                // attached to it and its leaving atoms are destroyed from last to first, so that
                // removals do not shift the indices still to be visited.
                Sgroup abbrev = (theNode as SequenceUnit).RelatedAbbrev;
                if (abbrev != null)
                {
                    abbrev.ExpandedFlag = false;
                    ArrayList atomsAttachedToAbbrev = abbrev.GetAttachedStructure();
                    if (atomsAttachedToAbbrev != null)
                    {
                        for (int i = atomsAttachedToAbbrev.Count - 1; i >= 0; i--)
                        {
                             (atomsAttachedToAbbrev[i] as Atom).Destroy();
                        }
                    }
                    ArrayList atomsLeaving = abbrev.GetLeavingAtoms();
                    if (atomsLeaving != null)
                    {
                        for (int i = atomsLeaving.Count - 1; i >= 0; i--)
                        {
                            (atomsLeaving[i] as Atom).Destroy();
                        }
                    }
                    destroySgroup(abbrev, editor);
                }
                theNode.Destroy();
            }
			else if (theNode.TypeName == ConfigLabel.OTYPE
			         && theNode.ChildrenTypes != null)
			{
				if (theNode.ChildrenTypes.Contains(Atom.OTYPE) 
					&& ((theNode as ConfigLabel)).Atoms.Count > 0)
				{
					Atom atom = ((theNode as ConfigLabel)).Atoms[0] as Atom;
					if (atom != null)
					{
						// A shown configuration label is just hidden. If it is already hidden, or
						// both display preferences are on, the label is returned so the user is
						// told to change the preference instead.
						if (!editor.prefs.DisplayRS || !editor.prefs.DisplayMP)
						{
							if (atom.ShowConfiguration)
							{
								atom.ShowConfiguration = false;
							}
							else
							{
								stereoFlagsToProcess.Add(theNode);
							}
						}
						else
						{
							stereoFlagsToProcess.Add(theNode);
						}
					}
				}
				else if (theNode.ChildrenTypes.Contains(Bond.OTYPE) 
						&& ((theNode as ConfigLabel)).Bonds.Count > 0)
				{
					Bond bond = ((theNode as ConfigLabel)).Bonds[0] as Bond;
					if (bond != null)
					{
						// Same rule as for atoms, using the EZ preference for bonds.
						if (!editor.prefs.DisplayEZ || !editor.prefs.DisplayMP)
						{
							if (bond.ShowConfiguration)
							{
								bond.ShowConfiguration = false;
							}
							else
							{
								stereoFlagsToProcess.Add(theNode);
							}								
						}
						else
						{
							stereoFlagsToProcess.Add(theNode);
						}
					}
				}
			}
            
			else
			{
				// Node types not listed above are destroyed directly. A failure is logged so that
				// the rest of a multi-object delete can go on.
				try
				{
					theNode.Destroy();
				}
				catch (Exception ex)
				{
					Log.Error(ex);
				}
			}     
			return stereoFlagsToProcess;
		}

		private static void removeStereoFlag(Node theNode)
		{
			if (theNode is Fragment)
			{
				StereoFlag flag = (theNode as Fragment).StereoFlag;
				if (flag != null)
				{
					flag.Destroy();
				}
			}
		}

		/// <summary>
		/// Remove an atom from a fragment. If the last atom is removed from the fragment, the fragment is also removed.
		/// Also, when an atom is removed all the bonds on it get removed/
		/// </summary>
		/// <param name="atomChild"></param>
		/// <param name="editor"></param>
		public static void destroyAtom(Atom atomChild, EditorModule editor)
		{
			// Bonds are removed from last to first because destroyBond detaches each bond from the
			// atom's bond list.
			try
			{
				// when the atom is destroyed, all the bonds on it have to destroyed
				ArrayList bonds = atomChild.Bonds;
				if (bonds != null)
				{
					for(int i = bonds.Count - 1; i >= 0; --i)
					{
						destroyBond(bonds[i] as Bond, editor);
					}
				}
			}
			catch (Exception ex)
			{
				Log.Error(ex, String.Empty);
			}
			finally
			{
				// Runs even when removing the bonds fails. The fragment is detached when this atom
				// is its last one, or the bonds already removed every atom.
				Fragment parent = atomChild.GetParent(Fragment.OTYPE) as Fragment;
				if (parent != null)
				{
					ArrayList atoms = parent.Atoms;
					if (atoms == null || atoms.Count <= 1)
					{
						parent.RemoveFromParents();
					}
				}
				atomChild.Destroy();
			}

		}

		/// <summary>
		/// Remove a bond from a fragment or an sgroup. When a bond is removed from a fragment, depending on the set of the atoms
		/// on the bond (singleton, one singleton and any other...) the atoms are removed from the fragment.
		/// When removing a bond, the corresponding sgroup gets removed too, if the bond is the last in the chain.
		/// </summary>
		/// <param name="bondChild"></param>
		/// <param name="editor"></param>
		public static bool destroyBond(Bond bondChild, EditorModule editor)
		{
			Fragment parent = bondChild.GetParent(Fragment.OTYPE) as Fragment;
			if (parent == null)
				return false;
			bool success = true;
			try
			{
				if (editor != null)
				{
					ArrayList sgParents = bondChild.GetParentsOfType(Sgroup.OTYPE);
					if (sgParents != null)
					{
						bool continueProcessing = true;
                        // A bond on a leaving group, or touching a leaving-group atom, is not
                        // treated as a sequence bond. Such a bond only removes a sequence parent
                        // whose structure differs from its template, and not for custom side
                        // chains.
                        if ((bondChild.GetLeavingSgroupParent() != null) ||
                                ((bondChild.AtomCount >= 2) && 
                                (((bondChild.Atoms[0] as Atom).GetLeavingSgroupParent() != null) ||
                                ((bondChild.Atoms[1] as Atom).GetLeavingSgroupParent() != null))))
							continueProcessing = false;
                        //SGroupEditor tool
                        if (!continueProcessing && !HasCustomSideChainLeavingGroup(sgParents) &&
                            bondChild.GetSequenceParent() != null &&
                            Sgroup.IsDifferentStructureFromTemplate(bondChild.GetSequenceParent(), bondChild.GetSequenceParent().Molecule))
                        {
                            (bondChild.GetSequenceParent()).Destroy();
                        }
                        //SequenceEditor tool
                        if (continueProcessing && bondChild.GetSequenceParent() != null)
                        {
                            GenericEditorTool sequenceEditorTool = GetSequenceTool(editor);
                            if (sequenceEditorTool != null)
                                (sequenceEditorTool as SequenceTool).RemoveSequenceBond(bondChild, null); 
                        }                       
					}
				}
				Atom atomA = bondChild.GetAtom(0);
				// Atom A's count is read before atom B may be destroyed, because destroying B can
				// detach this bond and lower A's count.
				int atomABondCount = atomA.BondCount;
				Atom atomB = bondChild.GetAtom(1);
				// An end atom whose only bond is this one would be left isolated, so it is
				// removed. With it go its leaving sgroup and the attachment point of atom A's
				// abbreviation.
				if (atomB.BondCount <= 1)
				{
					AttachmentPointSgroup atomAtt = null;
					ArrayList sgroups = atomA.GetAbbrevSgroupParents();
					if (sgroups != null && sgroups.Count > 0)
					{
						foreach (Sgroup sg in sgroups)
						{
							if (sg.GetAttachmentPointSgroup(atomA) != null)
							{
								atomAtt = sg.GetAttachmentPointSgroup(atomA);
								break;
							}
						}
					}
					Sgroup leavingSgroupB = atomB.GetLeavingSgroupParent();
					atomB.Destroy();
					if (leavingSgroupB != null)
					{
						leavingSgroupB.Destroy();
						if(atomAtt != null)
							atomAtt.Destroy();
					}
				}

				if (atomABondCount <= 1)
				{
					Sgroup leavingSgroupA = atomA.GetLeavingSgroupParent();
					atomA.Destroy();
					if (leavingSgroupA != null)
						leavingSgroupA.Destroy();
				}
			}
			catch (Exception ex)
			{
				Log.Error(ex, String.Empty);
				success = false;
			}
			finally
			{
				// The fragment is detached once no atoms remain, and the bond itself is always
				// destroyed, even after an exception.
				ArrayList atoms = parent.GetChildrenOfType(Atom.OTYPE);
				if (parent != null)
				{
					if (atoms == null || atoms.Count == 0)
					{
						parent.RemoveFromParents();
					}
				}
				bondChild.Destroy();
			}
			return success;
		}

        /// <summary>
        /// Custom side chains are recognised by the "CustomSideChain" tag on any of the given
        /// sgroups.
        /// </summary>
        private static bool HasCustomSideChainLeavingGroup(ArrayList sgroups)
        {
            foreach (Sgroup sgroup in sgroups)
            {
                if (sgroup.Tag != null && sgroup.Tag.Equals("CustomSideChain"))
                    return true;
            }
            return false;
        }

		/// <summary>
		/// Prefers the active sequence tool and then falls back to the registered tool types,
		/// looked up by name. Returns null if none is found.
		/// </summary>
		public static GenericEditorTool GetSequenceTool(EditorModule editor)
		{
			SequenceTool sequenceEditorTool = editor.GetSequenceToolIfActive();
			if (sequenceEditorTool == null)
				sequenceEditorTool = editor.GetTool(Type.GetType("CALSARIX.Draw.Modules.Editor.Tools.SequenceEditorTool")) as SequenceTool;
			if (sequenceEditorTool == null)
				sequenceEditorTool = editor.GetTool(Type.GetType("CALSARIX.Draw.Modules.Editor.Tools.SequenceTool")) as SequenceTool;
			return sequenceEditorTool;
		}

		/// <summary>
		///  Removal of an "Abbreviation" Sgroup really means we want to remove the
		/// structure that belongs to the sgroup and replace it with the sgroup structure.
		///		Removal of an "Custom side chain" sgroup really means we remove the whole
		/// structure and recreate the sgroup with the right bonds.
		/// </summary>
		/// <param name="sgroupChild"></param>
		/// <param name="editor"></param>
		public static bool destroySgroup(Sgroup sgroupChild, EditorModule editor)
		{
			if (editor != null)
			{
				GenericEditorTool sequenceEditorTool = null;
				// An expanded abbreviation is replaced by its contracted form. A contracted one
				// has its sequence restored first, so that deleting it does not leave the sequence
				// inconsistent.
				if (sgroupChild.IsSequenceAbbreviation())
				{
					if (sgroupChild.ExpandedFlag)
					{
						// remove the structure - use the "abbreviation" structure 
						ExpandContractAbbreviationTool.RemoveAbbrev(new ArrayList() {sgroupChild},editor.Renderer.Preferences.LabelHeight);
					}
					else
					{
						// it is contracted, we are deleting the abbrev so we need to 
						// expand the sequence group before we delete the abbrev
						sequenceEditorTool = GetSequenceTool(editor);
						if (sequenceEditorTool != null)
							(sequenceEditorTool as SequenceTool).RestoreSequenceAfterDelete(sgroupChild);
					}
				}
				else if (!sgroupChild.SuperatomClass.Equals("LGRP")) // Custom side chain
				{
					sequenceEditorTool = GetSequenceTool(editor);
					if (sequenceEditorTool != null)
					{
						ArrayList bonds = sgroupChild.GetChildrenOfType(Bond.OTYPE);
						if (bonds != null)
						{
							for (int i = bonds.Count - 1; i >= 0; i--)
							{
								Bond bond = bonds[i] as Bond;
								if (bond.GetSequenceParent() == sgroupChild)
								{
									(sequenceEditorTool as SequenceTool).RemoveSequenceBond(bond, sgroupChild);
								}
							}
						}
					}
				}
			}

			string type = sgroupChild.Type;
			// For the listed sgroup types, crossing-bond atoms keep their type.
			if (!type.Equals("SUP")
                && !type.Equals("DAT")
                && !type.Equals("LINKNODE")
                && !type.Equals("COM")
                && !type.Equals("GEN")
                && !type.Equals("MER")
                && !type.Equals("MIX")
                && !type.Equals("FOR")
                && !type.Equals("MON")
                && !type.Equals("MUL")
				&& sgroupChild.Bonds != null)
			{
				foreach (Bond bond in sgroupChild.Bonds)
				{
					Atom atom;
					if (sgroupChild.Atoms.Contains(bond.GetAtom(0)))
					{
						atom = bond.GetAtom(1);
					}
					else
					{
						atom = bond.GetAtom(0);
					}
					// if the atom came from a sequence, it would have special type value .
					// we just reset that to carbon.
					if (atom.Type == (int)ELEMENTS.STAR
						&& atom.BondCount == 1)
					{
						atom.Type = 6;
						atom.Name = "C";
					}
				}
			}
            // The parent is read before Destroy, which detaches the sgroup. An emptied fragment is
            // dropped only when it holds no other sgroups, and the molecule's sgroups are then
            // re-attached to fragments.
            Fragment parent = sgroupChild.GetParent(Fragment.OTYPE) as Fragment;
			sgroupChild.Destroy();
            if (parent != null)
            {
                ArrayList atoms = parent.Atoms;
                if (atoms == null || atoms.Count <= 0)
                {
                    parent.RemoveFromParents();
                    if (parent.SgroupCount <= 0)
                    {
                        parent.DestroyOnly();
                    }
                    Fragment.AddSgroupToFragment(editor.Molecule.GetChildrenOfType(Sgroup.OTYPE), editor.Molecule);
                }
            }
			return true;
		}

		/// <summary>
		/// Destroying a plus means destroying the fragment that hols it total reaction.
		/// The fragment may belong to reaction agents and it can be that it 
		/// does not belong to any reagents - a leftover
		/// </summary>
		/// <param name="plusChild"></param>
		public static void destroyPlus(ReactionPlus plusChild)
		{
			// a plus sign can be placed in the middle of one fragment. That fragment also contains all the reactants
			// and reagents
			ArrayList parents = plusChild.GetParentsOfType(Fragment.OTYPE);
			if (parents != null)
			{
				for (int i = parents.Count - 1; i >= 0; --i)
				{
					Fragment fr = parents[i] as Fragment;
					// Only fragments that do not sit under a reaction arrow are detached. Arrow
					// fragments keep their reactants and reagents.
					if (fr != null && fr.GetParent(ReactionArrow.OTYPE) == null)
					{
						fr.RemoveFromParents();
					}
				}
			}
			plusChild.Destroy();
		}

		/// <summary>
		/// Destroying a arrow means destroying the fragment that hols it total reaction.
		/// The fragment also stores all the reagants.
		/// </summary>
		/// <param name="arrowChild"></param>
		public static void destroyArrow(ReactionArrow arrowChild)
		{
			// The mapping is removed before the arrow is destroyed, while the arrow still links
			// the reaction parts.
			arrowChild.RemoveMapping();
			arrowChild.Destroy();
		}

		/// <summary>
		/// Destroying an R group means destroying any pointers to it - pointers that are in a fragment.
		/// The R group may have been duplicated or cloned.
		/// </summary>
		/// <param name="rgroupChild"></param>
		public static void DestroyRgroup(Rgroup rgroupChild)
		{
			Rgroup.DeleteRgroup(rgroupChild);
		}

        /// <summary>
        /// Delete RgroupLogicInfo.
        /// </summary>
        /// <param name="logicInfo"></param>
        public static void DestroyRgroupLogicInfo(RgroupLogicInfo logicInfo)
        {
            // Only the IF-THEN R-group reference is cleared from each item. The logic info node
            // itself is kept.
            ArrayList logicItems = logicInfo.GetChildrenOfType(RgroupLogicItem.OTYPE);
            if (logicItems != null)
                foreach (RgroupLogicItem item in logicItems)
                    if (item.HasProperty(RgroupLogicItem.IFTHENRGROUPNUMBER))
                        item.RemoveProperty(RgroupLogicItem.IFTHENRGROUPNUMBER);
        }



		public static void DestroySkText(GraphicsSkText skText, EditorModule editor)
		{
			CanvasGraphicsSkText canvasSkText = null;
			if (skText == null)
				return;
			// The canvas text object is destroyed along with the model text, so that no drawn copy
			// is left behind.
			if (editor != null && editor.Renderer != null)
			{
				canvasSkText = editor.Renderer.GetCanvasGraphicsSkTextOf(skText);
			}
			if (canvasSkText != null)
			{
				canvasSkText.Destroy();
			}
			skText.Destroy();
		}

		public static void HandleStereoFlagDelete(Node n, EditorModule editor)
		{
			if (n is StereoFlag)
			{
				StereoFlag flag = (StereoFlag) n;
				StereoFlag.StereoModeEnum preferencesSwitchAutoChange = StereoFlag.StereoModeEnum.Empty;
				// An empty Absolute label text means deleting the flag switches the stereo mode to
				// Absolute. An empty And label text, checked second, switches it to And. Otherwise
				// nothing changes.
				if (editor.Renderer.prefs.AbsStereoLabelText == string.Empty)
				{
					preferencesSwitchAutoChange = StereoFlag.StereoModeEnum.Abs;
				}
				else if (editor.Renderer.prefs.AndStereoLabelText == string.Empty)
				{
					preferencesSwitchAutoChange = StereoFlag.StereoModeEnum.And;
				}
				if (preferencesSwitchAutoChange != StereoFlag.StereoModeEnum.Empty)
				{
					bool hasContractedAbbreviation = false;
					if (flag is MoleculeStereo)
					{
						if (editor.Molecule.HasContractedAbbreviation())
						{
							hasContractedAbbreviation = true;
						}
					}
					else
					{
						Fragment fragmentForFlag = flag.GetParent(Fragment.OTYPE) as Fragment;
						if (fragmentForFlag != null && fragmentForFlag.HasContractedAbbreviation())
						{
							hasContractedAbbreviation = true;
						}
					}
					// The switch is refused while any contracted abbreviation exists, for the
					// molecule-level flag, or within the flag's fragment.
					if (hasContractedAbbreviation)
					{
						// handle "and"<->"abs" preference-based flag switch
						MsgBoxExSimple dialog = new MsgBoxExSimple(editor.Integrator as Form, "Please expand all contracted abbreviation before the Stereochemistry change.", "Stereochemistry Change error", (int)MsgBoxExButType.Ok);
						dialog.ShowDialog(editor);
						return;
					}
					if (flag is MoleculeStereo)
					{
						editor.Renderer.Molecule.SetStereo(preferencesSwitchAutoChange, true);
						return;
					}
					Fragment parentFragment = flag.GetParent(Fragment.OTYPE) as Fragment;
					if ( parentFragment != null)
					{
						parentFragment.SetStereo(preferencesSwitchAutoChange, true);
						return;
					}
				}
			}
			else if (n is ConfigLabel)
			{
				ConfigLabel label = (ConfigLabel) n;
				string displayPref = null;
				// Config labels are never deleted directly. The user is pointed to the matching
				// display preference instead.
				if (label.ChildrenTypes.Contains(Atom.OTYPE))
				{
					displayPref = "Please use Options|Settings and disable the Display RS Stereochemistry preference" +
						" to hide the configuration label.";
				}
				else if (label.ChildrenTypes.Contains(Bond.OTYPE))
				{
					displayPref = "Please use Options|Settings and disable the Display EZ Stereochemistry preference" +
						" to hide the configuration label.";
				}
				if (displayPref != null)
				{
					MessageBox.Show(editor.Integrator as Form,
						displayPref, "Delete Cancelled");
				}
			}
		}

		/// <summary>
		/// Handle the removing the small flag icon that follows the cursor for a ChemText
		/// when the ChemText is a relative stereochemistry group.
		/// </summary>
		/// <param name="chemText"></param>
		public static void HandleChemTextDelete(ChemText chemText)
		{
			StereoGroup.StereoGroupType t = chemText.StereoType;
			// Deleting an Or or And stereo group label turns the text back to absolute, and the
			// text object itself is kept.
			if (t == StereoGroup.StereoGroupType.Or || t == StereoGroup.StereoGroupType.And)
			{
				chemText.SetAbs();
			}
		}

		#endregion
	}
}
