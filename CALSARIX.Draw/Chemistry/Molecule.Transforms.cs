using System;
using System.Collections;
using CALSARIX.Draw;
using CALSARIX.Draw.Nodes;
using CALSARIX.Draw.Utils;

namespace CALSARIX.Draw.Chemistry
{
    /// <summary>
    ///  A Molecule is a group of atoms and bonds grouped together to form a plain text or abbreviated chemical
    ///  (or biological) structure.  It is also used internally to represent templates, a
    ///  similar collection created by a user to paste into a document.
    /// </summary>
    public partial class Molecule : ChemObject, IStructureHandle
    {
        #region Methods


        public int GetOverlappedAtomCount(ArrayList templateAtoms, double tolerance, bool fuseToContractedAbbrev)
        {
            if (tolerance < 0)
            {
                // A negative tolerance means the default, one tenth of the average bond length.
                // Example: average 1.5 gives 0.15. Below 0.001, for instance with no bonds, it
                // falls back to 0.1.
                tolerance = AverageBondLength / 10.0;
                if (tolerance < 0.001) tolerance = 0.1;
            }

            int overlapCount = 0;
            ArrayList argList1 = templateAtoms;
            if (argList1 == null)
            {
                // A null list counts as no overlap.
                return 0;
            }
            int count = argList1.Count;
            for (int i = 0; i < count; i++)
            {
                Atom tempAtom = (Atom)argList1[i];

                // Unless fusing to contracted abbreviations is allowed, atoms hidden inside a
                // contracted abbreviation are ignored on both sides.
                if (fuseToContractedAbbrev || (!Sgroup.ObjectInContractedAbbrev(tempAtom, DisplaySinCys))) 
                {
                    Atom foundAtom = FindNearestAtomWithin2D(tempAtom.Xyz, tolerance);

                    if (foundAtom != null)
                    {
                        // A nearest atom that is itself in the template is not counted, so
                        // template atoms already placed in this molecule do not match themselves.
                        if (!(templateAtoms.Contains(foundAtom)))
                        {
                            if (fuseToContractedAbbrev || (!Sgroup.ObjectInContractedAbbrev(foundAtom, DisplaySinCys))) 
                                overlapCount++;
                        }
                    }
                }

            }
            return overlapCount;
        }


        /// <summary>
        /// Replace the specified deleteAtom with the specified integrateAtom.
        /// All children (Highlight, Collection, and Sgroup are updated.
        /// The parents are Bond's, Ring or Atoms ((for attachment points), and they
        /// are replaced in the Bond or are added to Ring's.  The method is
        /// not recursive.  Attached Molecules or Fragments are not replaced.
        /// </summary>
        /// <param name="deleteAtom"></param>
        /// <param name="integrateAtom"></param>
        private void ReplaceAtomToParents(Atom deleteAtom, Atom integrateAtom)
        {
            // Rings only gain integrateAtom; deleteAtom is not taken out of them here.
            ArrayList nonaromRingList = deleteAtom.GetParentsOfType(Ring.OTYPE);
            if (nonaromRingList != null)
            {
                for (int i = 0; i < nonaromRingList.Count; i++)
                {
                    ((Ring)nonaromRingList[i]).AddChild(integrateAtom);
                }
            }

            ArrayList atomList = deleteAtom.GetParentsOfType(Atom.OTYPE);
            if (atomList != null)
            {
                for (int i = atomList.Count - 1; i >= 0; i--)
                {
                    Atom tempAtom = (Atom)atomList[i];
                    // Only ring-atom parents are rewired, and only when they do not already hold
                    // integrateAtom, so no duplicate child is made.
                    if (tempAtom.Ring_Atom && !(tempAtom.HasChild(integrateAtom)))
                    {
                        // The Replaced flag is set on deleteAtom before each ReplaceChild call.
                        deleteAtom.Replaced = true;
                        tempAtom.ReplaceChild(deleteAtom, integrateAtom);
                    }
                }
            }

            ArrayList sgroupList = deleteAtom.GetParentsOfType(Sgroup.OTYPE);
            if (sgroupList != null)
            {
                for (int i = sgroupList.Count - 1; i >= 0; i--)
                {
                    Sgroup tempSgroup = (Sgroup)sgroupList[i];
                    if (tempSgroup.Type.Equals("SUP") || tempSgroup.Type.Equals("LINKNODE"))
                    {
                        // A leaving-group superatom on the removed atom is destroyed rather than
                        // rewired.
                        if (tempSgroup.SuperatomClass.Equals("LGRP"))
                        {
                            tempSgroup.Destroy();
                        }
                        else
                        {
                            deleteAtom.Replaced = true;
                            tempSgroup.ReplaceChild(deleteAtom, integrateAtom);

                            // The inside and outside child groups keep their own atom lists, so
                            // each must be rewired separately.
                            InsideSgroup tempInsideSgroup = (InsideSgroup)tempSgroup.GetChild(InsideSgroup.OTYPE);
                            if (tempInsideSgroup != null && tempInsideSgroup.HasChild(deleteAtom))
                                tempInsideSgroup.ReplaceChild(deleteAtom, integrateAtom);
                            OutsideSgroup tempOutsideSgroup = (OutsideSgroup)tempSgroup.GetChild(OutsideSgroup.OTYPE);
                            if (tempOutsideSgroup != null && tempOutsideSgroup.HasChild(deleteAtom))
                                tempOutsideSgroup.ReplaceChild(deleteAtom, integrateAtom);
                        }
                    }
                }
            }

            ArrayList attachmentSgroupList = deleteAtom.GetParentsOfType(AttachmentPointSgroup.OTYPE);
            if (attachmentSgroupList != null)
            {
                for (int i = attachmentSgroupList.Count - 1; i >= 0; i--)
                {
                    AttachmentPointSgroup tempAttachmentSgroup = (AttachmentPointSgroup)attachmentSgroupList[i];
                    // Attachment points are always rewired, whatever their Sgroup type.
                    tempAttachmentSgroup.ReplaceChild(deleteAtom, integrateAtom);
                }
            }
        }

        /// <summary>
        /// Sets the name of the molecule to the text of the first superatom Sgroup
        /// that holds at least as many atoms as the molecule.
        /// </summary>
        public void SetAbbrevName()
        {
            ArrayList sgroupList = GetChildrenOfType(Sgroup.OTYPE);
            if (sgroupList != null)
            {
                foreach (Sgroup tempSgroup in sgroupList)
                {
                    if (tempSgroup.Type == "SUP")
                    {
                        // At least as many atoms as the molecule means the superatom covers the
                        // whole structure. If none does, Name is left unchanged.
                        if (tempSgroup.AtomCount >= this.AtomCount)
                        {
                            this.Name = tempSgroup.Text;
                            break;
                        }
                    }
                }
            }
        }


        /// <summary>
        /// Return the Sgroup that describes the main abbreviation by checking if it 
        /// has a connection node.
        /// </summary>
        public Sgroup GetMainAbbrev()
        {
            ArrayList sgroupList = GetChildrenOfType(Sgroup.OTYPE);
            if (sgroupList != null)
            {
                ArrayList supList = new ArrayList();

                foreach (Sgroup tempSgroup in sgroupList)
                {
                    // Leaving-group superatoms never count as the main abbreviation, even when
                    // they carry attachment points.
                    if ("SUP".Equals(tempSgroup.Type) && !("LGRP".Equals( tempSgroup.SuperatomClass)))
                    {
                        ArrayList tempList = tempSgroup.GetChildrenOfType(AttachmentPointSgroup.OTYPE);
                        if (tempList != null && tempList.Count > 0)
                        {
                            supList.Add(tempSgroup);
                        }
                    }
                }

                // Zero or several candidates give null; the main abbreviation must be unambiguous.
                if (supList.Count == 1)
                {
                    return supList[0] as Sgroup;
                }
            }
            return null;
        }

        /// <summary>
        /// Return the Sgroup that describes the main abbreviation by checking if it 
        /// has a connection node or if the polymer residue had no atoms - it is an Sgroup only.
        /// </summary>
        public Sgroup GetMainAbbrevOrSgroupWithNoAtoms()
        {
            Sgroup tempSgroup = this.GetMainAbbrev();

            if (tempSgroup != null)
            {
                return tempSgroup;
            }
            else
            {
                ArrayList sgroupList = GetChildrenOfType(Sgroup.OTYPE);
                if (sgroupList != null)
                {
                    foreach (Sgroup sg in sgroupList)
                    {
                        // Fallback: the first superatom with no atoms at all.
                        if (sg.Type.Equals("SUP") && sg.AtomCount == 0)
                        {
                            return sg;
                        }
                    }
                }
            }

            return null;
        }


        /// <summary>
        /// Return the Sgroup that describes the main abbreviation by checking if it 
        /// contained all the atoms or has a connection node.
        /// </summary>
        public Sgroup GetMainAbbrevAll()
        {
            Sgroup tempSgroup = this.GetMainAbbrev();

            if (tempSgroup != null)
            {
                return tempSgroup;
            }
            else
            {
                ArrayList sgroupList = GetChildrenOfType(Sgroup.OTYPE);
                if (sgroupList != null)
                {
                    foreach (Sgroup sg in sgroupList)
                    {
                        if (sg.Type.Equals("SUP") && sg.AtomCount >= this.AtomCount)
                        {
                            return sg;
                        }
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// Return the abbreviation that has atoms equal to or greater than the
        /// number of atoms in the mol.  Unlike the other routines, a connection point is not
        /// required.
        /// </summary>
        public Sgroup GetAbbrevWithAllAtoms()
        {
            ArrayList sgroupList = GetChildrenOfType(Sgroup.OTYPE);
            if (sgroupList != null)
            {
                foreach (Sgroup tempSgroup in sgroupList)
                {
                    // In a molecule with no atoms, any superatom passes the count test, and the
                    // first one is returned.
                    if ("SUP".Equals(tempSgroup.Type) && (tempSgroup.AtomCount >= this.AtomCount))
                    {
                        return tempSgroup;
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Returns the Nth Leaving Group Sgroup for the specified mol.
        /// </summary>
        /// <param name="n">Integer value between 1 and 15.</param>
        /// <returns></returns>
        public Sgroup GetNthLeavingGroup(int n)
        {
            Sgroup supSgroup = GetMainAbbrev();
            if (supSgroup != null)
            {
                ArrayList attachmentPtList = supSgroup.GetChildrenOfType(AttachmentPointSgroup.OTYPE);
                if (attachmentPtList != null)
                {
                    Atom leavingGroupAtom = null;

                    // Matches LeavingGroupID - 64 == n. Example: an ID of 65 matches n = 1.
                    foreach (AttachmentPointSgroup attachSgroup in attachmentPtList)
                    {
                        // Have to check the number of atoms for those that are legacy gen group abbrevations.
                        if (((attachSgroup.LeavingGroupID - 64) == n) && (attachSgroup.Atoms.Count >= 2))
                        {
                            // The second atom of the attachment point is the leaving-group atom;
                            // the first is the attachment atom.
                            leavingGroupAtom = attachSgroup.Atoms[1] as Atom;
                            if (leavingGroupAtom != null)
                            {
                                return leavingGroupAtom.GetLeavingSgroupParent();
                            }
                        }
                    }
                }
            }

            return null;
        }


        public AttachmentPointSgroup GetNthAttachSgroup(int n)
        {
            Sgroup supSgroup = GetMainAbbrev();
            if (supSgroup != null)
            {
                ArrayList attachmentPtList = supSgroup.GetChildrenOfType(AttachmentPointSgroup.OTYPE);
                if (attachmentPtList != null)
                {
                    foreach (AttachmentPointSgroup attachSgroup in attachmentPtList)
                    {
                        // Same ID-to-n mapping as GetNthLeavingGroup, but without the two-atom
                        // check.
                        if ((attachSgroup.LeavingGroupID - 64) == n)
                        {
                            return attachSgroup; 
                        }
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// If the Sgroup attached to the atom has an Attachment point node,
        /// remove the abbreviation nodes from the attached atom and set the
        /// Name to the molecule name.
        /// </summary>
        public void RemoveAttachmentPointAbbreviations()
        {
            Sgroup supSgroup = GetMainAbbrev();

            // Nothing is removed unless a single main abbreviation exists.
            if (supSgroup == null)
            {
                return;
            }

            ArrayList sgroupList = GetChildrenOfType(Sgroup.OTYPE);
            if (sgroupList != null)
            {
                for (int i = sgroupList.Count - 1; i >= 0; i--)
                {
                    Sgroup tempSgroup = (Sgroup)sgroupList[i];
                    ArrayList sgroupAttachmentList = tempSgroup.GetChildrenOfType(AttachmentPointSgroup.OTYPE);
                    if (tempSgroup.Type.Equals("SUP"))
                    {
                        // Leaving groups and superatoms with attachment points are removed with
                        // GentleDestroy; the others are left.
                        if (tempSgroup.SuperatomClass.Equals("LGRP") ||
                            (sgroupAttachmentList != null && sgroupAttachmentList.Count > 0))
                            tempSgroup.GentleDestroy();
                    }
                }
            }

            // The superatom name and pseudo-atom code properties are removed too.
            if (HasProperty(SUPERATOMNAME))
            {
                RemoveProperty(SUPERATOMNAME);
            }

            if (HasProperty(PSEUDOATOMCODE))
            {
                RemoveProperty(PSEUDOATOMCODE);
            }
        }


        /// <summary>
        /// Perform the inverse of BioChemDraw generic group operation.
        /// Replace Sgroups with 1 atom (e.g. no MUL attachment sgroups) so they are
        /// Ixlarix generic groups (Molecule contain 1 atom with Alias names).
        /// </summary>
        public void RemoveAbbreviationForIxlarixGenericGroup()
        {
            ArrayList sgroupList = GetChildrenOfType(Sgroup.OTYPE);
            if (sgroupList != null)
            {
                //must do backwards to avoid changing list that we're looping through
                for (int i = sgroupList.Count - 1; i >= 0; i--)
                {
                    Sgroup curSgroup = sgroupList[i] as Sgroup;

                    // if the mol has an sgroup with 1 atoms, and the abbreviation parent now has a set
                    // atom count, remove the Sgroup to create the Ixlarix generic group.
                    if ("SUP".Equals(curSgroup.Type) && curSgroup.AtomCount == 1 && !curSgroup.ExpandedFlag) 
                    {
                        // The single atom takes the abbreviation text as its alias before the
                        // Sgroup is destroyed, so the label is not lost.
                        Atom tempAtom = curSgroup.Atoms[0] as Atom;
                        curSgroup.ExpandedFlag = true;  // for explicit display.
                        tempAtom.Alias = curSgroup.Text;
                        curSgroup.Destroy(); // move up the parent Sgroup
                    }
                }
            }
        }


        public void CenterAbbrevTo(double x, double y)
        {
            Sgroup superatomSgroup = this.GetMainAbbrev();

            if (superatomSgroup != null)
            {
                // Shifts the whole molecule so the main abbreviation's data coordinate lands on
                // (x, y). Example: DataCoord (2, 3) and target (5, 5) translate by (3, 2). Without
                // a main abbreviation nothing moves.
                Point3d cOffset = superatomSgroup.DataCoord;
                Translate(x - cOffset.x, y - cOffset.y);
            }
        }

        /// <summary>
        /// Copies all child objects of a node into another (this) node.
        /// </summary>
        /// <param name="oldParent">The node whose children are to be added to this node.</param>
        public void AddAllChildrenOf(Node oldParent)
        {
            ArrayList childrenTypes = oldParent.ChildrenTypes;

            if (childrenTypes != null)
            {
                foreach (NodeProperty nType in childrenTypes)
                {

                    ArrayList children = oldParent.GetChildrenOfType(nType);

                    if (children != null)
                    {
                        // Add atoms with no check - it is quicker to add atoms without an extra method call.
                        if (nType == Atom.OTYPE)
                        {
                            // Atoms are added directly. Each atom is checked with HasChild, so one
                            // that is already present is not added twice.
                            foreach (Node child in children)
                            {
                                if (!HasChild(child))
                                {
                                    AddChild(child);
                                    // If the atom's label text belongs to a stereo group, the text
                                    // and the group come along too. Otherwise the stereo marking
                                    // would be left behind in the old parent.
                                    ChemText textParent = child.GetParent(ChemText.OTYPE) as ChemText;
                                    if (textParent != null)
                                    {
                                        StereoGroup stereoGroupParent = textParent.GetParent(StereoGroup.OTYPE) as StereoGroup;
                                        if (stereoGroupParent != null)
                                        {
                                            AddChild(textParent);
                                            AddChild(stereoGroupParent);
                                        }
                                    }
                                }
                            }
                        }
                        else
                        {
                            // Non-atom children are walked from the end. Recursing into fragments
                            // and removing them from their parents can shorten this list while it
                            // is being walked.
                            for (int i = children.Count - 1; i >= 0; i--)
                            {
                                // Skips indices that no longer exist because earlier iterations
                                // shrank the list.
                                if (i < children.Count)
                                {
                                    Node child = children[i] as Node;
                                    if (!this.HasChild(child))
                                    {
                                        // fixing the Atom based fragments
                                        if (child is Fragment)
                                        {
                                          Node parentRgroup = child.GetParent(Rgroup.OTYPE);
                                          if (parentRgroup != null && (child as Fragment).AtomCount > 0)
                                          {
                                              parentRgroup.AddChild((child as Fragment).GetAtom(0));
                                              parentRgroup.RemoveChild(child); // this will clean references to the atom from nodeGroup
                                          }
                                    
                                          Node parentFragmentGroup = child.GetParent(FragmentGroup.OTYPE);
                                          if (parentFragmentGroup != null && (child as Fragment).AtomCount > 0)
                                          {
                                              parentFragmentGroup.AddChild((child as Fragment).GetAtom(0));
                                              parentFragmentGroup.RemoveChild(child); // this will clean references to the atom from nodeGroup
                                          }

                                          Node parentInfo = child.GetParent(RgroupFragmentInfo.OTYPE);
                                        if (parentInfo != null && (child as Fragment).AtomCount > 0)
                                        {
                                            parentInfo.AddChild((child as Fragment).GetAtom(0));
                                            parentInfo.RemoveChild(child); // this will clean references to the atom from nodeGroup
                                        }
                                    
                                        AddAllChildrenOf(child);
                                          // remove all children from child to reduce dependencies (prevent cloning attaching additional info)
                                          child.RemoveAllChildren();
                                        }
                                        else if (!(child is StereoFlag))
                                        {
                                            AddSpecialChild(child);
                                        }
                                    }
                                }

                            }
                        }
                    }

                }
            }
        }

        /// <summary>
        /// Highlights are not added as nodes; only their children are passed to
        /// AddHighlightChildren. A collection or relative stereo group is merged into an existing
        /// one with the same key when that exists, and added as a whole otherwise. Absolute stereo
        /// groups and all other nodes are added as they are.
        /// </summary>
        private void AddSpecialChild(Node child)
        {
            if (child is HighlightInfo)
            {
                ArrayList hlChildrenTypes = child.ChildrenTypes;
                if (hlChildrenTypes != null)
                {
                    foreach (NodeProperty hlType in hlChildrenTypes)
                    {
                        ArrayList hlChildren = child.GetChildrenOfType(hlType);
                        if (hlChildren != null)
                        {
                            AddHighlightChildren(hlChildren, false);
                        }
                    }
                }
            }
            else if (child is Collection)
            {
                // if this molecule has Collection (this happens, if highlighting 
                // is present), get the Collection and
                // a) if Collection is present, fill it with atoms

                Collection c = GetCollection(((Collection)child).Name, ((Collection)child).SubName);
                if (c != null)
                {
                    ArrayList colChildrenTypes = child.ChildrenTypes;
                    if (colChildrenTypes != null)
                    {
                        foreach (NodeProperty colType in colChildrenTypes)
                        {
                            ArrayList colChildren = child.GetChildrenOfType(colType);
                            if (colChildren != null)
                            {
                                c.AddArrayListOfChildren(colType, colChildren, true);

                            }
                        }
                    }
                }
                // if Collection is not present, then do create one as deep clone
                // of the passed one;
                else
                {
                    AddChild(child);
                    return;
                }
            }
            else if (child is StereoGroup && 
                (((StereoGroup)child).Type != StereoGroup.StereoGroupType.Absolute))
            {
                StereoGroup s = GetStereoGroup(((StereoGroup)child).Type, ((StereoGroup)child).Number);
                // Groups numbered 0 or below are never merged, even when a match exists; they are
                // added as separate nodes.
                if (s != null && ((StereoGroup)child).Number > 0)
                {
                    ArrayList StereoGroupChildrenTypes = child.GetChildrenOfType(ChemText.OTYPE);
                    if (StereoGroupChildrenTypes != null)
                    {
                        s.AddArrayListOfChildren(ChemText.OTYPE, StereoGroupChildrenTypes, true);
                    }
                }
                else
                {
                    AddChild(child);
                    return;
                }
            }
            else
            {
                AddChild(child);
            }
        }


        // Remove all children of oldParent from this node
        public void RemoveAllChildrenOf(Node oldParent)
        {
            ArrayList childrenTypes = oldParent.ChildrenTypes;

            if (childrenTypes != null)
            {
                foreach (NodeProperty nType in childrenTypes)
                {
                    ArrayList children = oldParent.GetChildrenOfType(nType);

                    if (children != null)
                    {
                        foreach (Node child in children)
                        {
                            // Removes only direct children shared with oldParent; it does not
                            // recurse into them.
                            if (HasChild(child)) RemoveChild(child);
                        }
                    }
                }
            }
        }



        /// <summary>
        /// Add a molecule to this molecule.  The children of the template are removed
        /// from it once they have been attached.
        /// </summary>
        /// <param name="template">Molecule node to attach.</param>
        /// <returns>attached Molecule node</returns>
        public virtual Molecule AddMolecule(Molecule template)
        {
            return AddMolecule(template, true);
        }
       
        /// <summary>
        /// Add a molecule to this molecule.
        /// </summary>
        /// <param name="template">molecule node to attach</param>
        /// <param name="removeOriginalMol">if true, the template is emptied of all data</param>
        /// <returns>attached Molecule node</returns>
        public virtual Molecule AddMolecule(Molecule template, bool removeOriginalMol)
        {
            return AddMolecule(template, removeOriginalMol, false);
        }

        /// <summary>
        /// Combine the template molecule with this molecule, and return the attached node.
        /// If the copyMol arg is true, copy the atoms and bonds of the molecule to be attached.
        /// If removeOriginalMol is true, the children of the template are removed from it
        /// as they are attached.
        /// </summary>
        /// <param name="template">Molecule node to attach.</param>
        /// <param name="removeOriginalMol">True to remove the Molecule contents of the argument after the node has been bonded.</param>
        /// <param name="copyMol">True to copy the contents of the Molecule argument before attaching it.</param>
        /// <returns>attached Molecule node</returns>
       public virtual Molecule AddMolecule(Molecule template, bool removeOriginalMol, bool copyMol)
        {
            // The template's children are first gathered into a temporary molecule. Its stereo
            // update is switched off while it is being filled.
            Molecule newmol = new Molecule(PTableHolder);

            MoleculeStereo ms = newmol.StereoFlag;

            if (ms != null)
            {
                ms.UpdateNeeded = false;
            }

            newmol.AddAllChildrenOf(template);

            // With copyMol, the clone's nodes are the ones attached, not the template's own nodes.
            if (copyMol)
            {
                newmol = newmol.Clone() as Molecule;
            }

            // Fragments are perceived on the gathered set before it is merged, so fragment nodes
            // exist for AddSpecialChild.
            Fragment.PerceiveFragments(newmol);

            // Stereo updates on this molecule stay off during the merge. They are turned back on
            // below only when AddMoleculeEnableForceStereoModeUpdate is set.
            MoleculeStereo ms1 = this.StereoFlag;

            if (ms1 != null)
            {
                ms1.UpdateNeeded = false;
            }

            ArrayList childrenTypes = newmol.ChildrenTypes;

            if (childrenTypes != null)
            {
                foreach (NodeProperty nType in childrenTypes)
                {
                    ArrayList children = newmol.GetChildrenOfType(nType);
                    if (children != null)
                    {
                        foreach (Node child in children)
                        {
                            AddSpecialChild(child);

                            // Each child is detached from the template right after it is merged,
                            // so the template ends up empty.
                            if (removeOriginalMol)
                            {
                                template.RemoveChild(child);
                            }
                        }
                    }
                }
            }

            // A fragment carries no collections, highlights, stereo groups or attachment points of
            // its own; they live on its parent molecule. Each of those is brought over once at
            // least one of its members is now a child of this molecule.
            if (template is Fragment)
            {
                Molecule templateTop = template.GetParent(Molecule.OTYPE) as Molecule;
                if (templateTop != null)
                {
                    ArrayList templateCollections = templateTop.GetChildrenOfType(Collection.OTYPE);

                    if (templateCollections != null)
                    {
                        foreach (Collection c in templateCollections)
                        {
                            ArrayList tempChildrenTypes = c.ChildrenTypes;
                            bool keepcollection = false;

                            if (tempChildrenTypes != null)
                            {
                                foreach (NodeProperty nType in tempChildrenTypes)
                                {
                                    // Stops scanning once the collection has been added, so it is
                                    // added only once.
                                    if (keepcollection) break;
                                    ArrayList tempChildrenList = c.GetChildrenOfType(nType);

                                    if (tempChildrenList != null)
                                    {
                                        foreach (Node child in tempChildrenList)
                                        {
                                            if (this.HasChild(child)) 
                                            {
                                                this.AddChild(c);
                                                keepcollection = true;
                                                break;
                                            }
                                        }
                                    }
                                }
                            }


                        }
                    }

                    // Highlights
                    ArrayList templateHighlights = templateTop.GetChildrenOfType(HighlightInfo.OTYPE);
                    if (templateHighlights != null)
                    {
                        foreach (HighlightInfo h in templateHighlights)
                        {
                            ArrayList tempChildrenTypes = h.ChildrenTypes;
                            bool keephighlight = false;

                            if (tempChildrenTypes != null)
                            {
                                foreach (NodeProperty nType in tempChildrenTypes)
                                {
                                    if (keephighlight) break;
                                    ArrayList tempChildrenList = h.GetChildrenOfType(nType);

                                    if (tempChildrenList != null)
                                    {
                                        foreach (Node child in tempChildrenList)
                                        {
                                            if (this.HasChild(child))
                                            {
                                                this.AddChild(h);
                                                keephighlight = true;
                                                break;
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }

                    // StereoGroup
                    ArrayList templateStereoGroups = templateTop.GetChildrenOfType(StereoGroup.OTYPE);
                    if (templateStereoGroups != null)
                    {
                        foreach (StereoGroup sg in templateStereoGroups)
                        {
                            ArrayList tempChildrenList = sg.GetChildrenOfType(ChemText.OTYPE);

                            if (tempChildrenList != null)
                            {
                                foreach (ChemText ct in tempChildrenList)
                                {
                                    Atom tempAtom = ct.GetChild(Atom.OTYPE) as Atom;
                                    // A stereo group is kept when the atom of any of its texts now
                                    // belongs here.
                                    if (tempAtom != null && this.HasChild(tempAtom))
                                    {
                                        this.AddChild(sg);
                                        break;
                                    }
                                }
                            }
                        }
                    }

                    // Sgroup AttachmentPoint
                    ArrayList templateAttach = templateTop.GetChildrenOfType(AttachmentPointSgroup.OTYPE);
                    if (templateAttach != null)
                    {
                        foreach (AttachmentPointSgroup a in templateAttach)
                        {
                            Sgroup s = a.GetParent(Sgroup.OTYPE) as Sgroup;
                            // An attachment point follows only if its owning Sgroup has already
                            // been moved here.
                            if (s != null && this.HasChild(s))
                            {
                                this.AddChild(a);
                            }
                        }
                    }
                }
            }

            if (AddMoleculeEnableForceStereoModeUpdate)
            {
                MoleculeStereo st = this.StereoFlag;

                if (st != null)
                {
                    st.UpdateNeeded = true;
                    st.ForceUpdateStereoMode(); ;
                }
            }

            // Returns the temporary molecule that gathered the template's children, not this
            // molecule, which is the one that received them.
            return newmol;
        }
     
        /// <summary>
        /// Find all graphical objects that should be translated when Translate is called.
        /// </summary>
        /// <returns></returns>
        public ArrayList ObjectsToTranslate()
        {

            ArrayList arrList = new ArrayList();
            foreach (NodeProperty nType in translProp)
            {
                ArrayList children = this.GetChildrenOfType(nType);

                if (children != null)
                {

                    int count = children.Count;
                    for (int i = 0; i < count; i++)
                    {
                        ChemGraphicsObject child = (ChemGraphicsObject)children[i];

                        if (child is CALSARIX.Draw.Chemistry.Rgroup)
                        {
                            // skip - rgroup on canvas cannot have sub-frags, so we don't have to check for them
                            child.GetChildrenOfType(CALSARIX.Draw.Chemistry.Fragment.OTYPE);
                        }
                        else
                        {
                            // Every atom listed here must have a Fragment parent, or the cast
                            // dereference throws. Atoms whose fragment sits in an Rgroup are left
                            // out, because the Rgroup positions them.
                            if (!(child is Atom && ((Fragment)child.GetParent(CALSARIX.Draw.Chemistry.Fragment.OTYPE)).GetParent(CALSARIX.Draw.Chemistry.Rgroup.OTYPE) != null))
                                arrList.Add(child);
                        }
                    }
                }
            }


            ArrayList sgroupList = GetChildrenOfType(Sgroup.OTYPE);

            if (sgroupList != null)
            {

                int count = sgroupList.Count;
                for (int i = 0; i < count; i++)
                {
                    Sgroup sg = (Sgroup)sgroupList[i];
                    string sgType = sg.GetStringProperty(Sgroup.TYPE);
                    // Superatom Sgroups, relatively placed data Sgroups and nested Sgroups are not
                    // listed as objects to move.
                    if (!"SUP".Equals(sgType) &&
                        !("DAT".Equals(sgType) && sg.DataRelativePlacementFlag) &&
                        sg.GetParent(Sgroup.OTYPE) == null)
                        arrList.Add(sg);
                }
            }

            foreach (NodeProperty nType in GraphicsObject.AllGraphicsObjectTypes)
            {
                ArrayList graphicsObjects = GetChildrenOfType(nType);

                if (graphicsObjects != null && graphicsObjects.Count > 0)
                {
                    foreach (GraphicsObject go in graphicsObjects)
                    {
                        arrList.Add(go);
                    }
                }
            }

            return arrList;
        }

 
        /// <summary>
        /// Save current size units into traslate delta.
        /// </summary>
        /// <param name="x">x-coorindate in "size" units.</param>
        /// <param name="y">y-coorindate in "size" units.</param>
        public void SaveCenteringDeltaValue(double x, double y)
        {
            // Only stores the values; nothing is moved here.
            DeltaX = x;
            DeltaY = y;
        }


        /// <summary>
        /// Translate the object by a distance in SIZE UNITS.
        /// Overrides the base ChemObject's method because it uses a Parent-Child method of translation.
        /// </summary>
        /// <param name="dx">x distance.</param>
        /// <param name="dy">y distance.</param>
        public override void Translate(double dx, double dy)
        {
            foreach (NodeProperty nType in translProp)
            {
                ArrayList children = this.GetChildrenOfType(nType);

                if (children != null)
                {
                    int count = children.Count;

                    for (int i = 0; i < count; i++)
                    {
                        ChemGraphicsObject child = (ChemGraphicsObject)children[i];


                        // Fragment stereo nodes are not moved but aged, so the existing comment's
                        // Age mechanism marks them for recomputation.
                        if (child is FragmentStereo)
                        {
                            // Fragment stereo removal is unnecessary because of Age.  The age feature works
                            // since the fragment stereo is removed as a linked node to fragments.
                            //
                            // Fragments contain an additional linked fragment stereo node.
                            // Molecules contain a but share the fragment stereo node object created from the fragment.
                            //   Fragments remove the object before being linked.
                            //   Molecules do not remove retain the Fragment Stereo linked node.
                            child.AgeUp();
                        }
                        else
                        {
                            child.Translate(dx, dy);
                        }
                    }
                }
            }


            ArrayList sgroupList = GetChildrenOfType(Sgroup.OTYPE);

            if (sgroupList != null)
            {

                int count = sgroupList.Count;
                for (int i = 0; i < count; i++)
                {
                    Sgroup sg = (Sgroup)sgroupList[i];
                    string sgType = sg.GetStringProperty(Sgroup.TYPE);
                    // There is no parent check here, so nested Sgroups are translated too, unlike
                    // in ObjectsToTranslate and Rotate.
                    if (!"SUP".Equals(sgType) &&
                        !("DAT".Equals(sgType) && sg.DataRelativePlacementFlag))
                        sg.Translate(dx, dy);
                }
            }

            foreach (NodeProperty nType in GraphicsObject.AllGraphicsObjectTypes)
            {
                ArrayList graphicsObjects = GetChildrenOfType(nType);

                if (graphicsObjects != null && graphicsObjects.Count > 0)
                {
                    foreach (GraphicsObject go in graphicsObjects)
                    {
                        go.Translate(dx, dy);
                    }
                }
            }
        }


        /// <summary>
        /// Rotate the object by theta about a center of rotation.
        /// </summary>
        /// <param name="centerOfRotation">Point3d representing the center of rotation.</param>
        /// <param name="theta">Radians to rotate the objects.</param>
        public override void Rotate(Point3d centerOfRotation, double theta)
        {
            // Objects are rotated type by type; theta is in radians.
            ArrayList atomList = GetChildrenOfType(Atom.OTYPE);

            if (atomList != null)
            {

                int count = atomList.Count;

                for (int i = 0; i < count; i++)
                {
                    ((Atom)atomList[i]).Rotate(centerOfRotation, theta);
                }
            }

            ArrayList reactionArrowList = GetChildrenOfType(ReactionArrow.OTYPE);

            if (reactionArrowList != null)
            {

                int count = reactionArrowList.Count;
                for (int i = 0; i < count; i++)
                {
                    ((ReactionArrow)reactionArrowList[i]).Rotate(centerOfRotation, theta);
                }
            }

            ArrayList reactionPlusList = GetChildrenOfType(ReactionPlus.OTYPE);

            if (reactionPlusList != null)
            {

                int count = reactionPlusList.Count;

                for (int i = 0; i < count; i++)
                {

                    ((ReactionPlus)reactionPlusList[i]).Rotate(centerOfRotation, theta);
                }
            }


            ArrayList reactionRgroupList = GetChildrenOfType(CALSARIX.Draw.Chemistry.Rgroup.OTYPE);

            if (reactionRgroupList != null)
            {

                int count = reactionRgroupList.Count;

                for (int i = 0; i < count; i++)
                {

                    ((CALSARIX.Draw.Chemistry.Rgroup)reactionRgroupList[i]).Rotate(centerOfRotation, theta);
                }
            }

            ArrayList sgroupList = GetChildrenOfType(Sgroup.OTYPE);

            if (sgroupList != null)
            {
                int count = sgroupList.Count;

                for (int i = 0; i < count; i++)
                {
                    Sgroup sg = (Sgroup)sgroupList[i];
                    string sgType = sg.GetStringProperty(Sgroup.TYPE);
                    // Superatom, relatively placed data and nested Sgroups are skipped, the same
                    // as in ObjectsToTranslate.
                    if (!"SUP".Equals(sgType) &&
                        !("DAT".Equals(sgType) && sg.DataRelativePlacementFlag) &&
                        sg.GetParent(Sgroup.OTYPE) == null)
                        sg.Rotate(centerOfRotation, theta);
                }
            }

            ArrayList noStructList = GetChildrenOfType(NoStruct.OTYPE);

            if (noStructList != null)
            {

                int count = noStructList.Count;

                for (int i = 0; i < count; i++)
                {

                    ((ChemObject)noStructList[i]).Rotate(centerOfRotation, theta);
                }
            }

            ArrayList reagentTextList = GetChildrenOfType(ReagentText.OTYPE);

            if (reagentTextList != null)
            {

                int count = reagentTextList.Count;

                for (int i = 0; i < count; i++)
                {

                    ((ChemObject)reagentTextList[i]).Rotate(centerOfRotation, theta);
                }
            }

            ArrayList rgroupLogicItemsList = GetChildrenOfType(RgroupLogicItem.OTYPE);

            if (rgroupLogicItemsList != null)
            {

                int count = rgroupLogicItemsList.Count;
                for (int i = 0; i < count; i++)
                {

                    ((ChemObject)rgroupLogicItemsList[i]).Rotate(centerOfRotation, theta);
                }
            }

            foreach (NodeProperty nType in GraphicsObject.AllGraphicsObjectTypes)
            {
                ArrayList graphicsObjects = GetChildrenOfType(nType);

                if (graphicsObjects != null && graphicsObjects.Count > 0)
                {
                    foreach (GraphicsObject go in graphicsObjects)
                    {
                        go.Rotate(centerOfRotation, theta);
                    }
                }
            }
        }

        /// <summary>
        /// Scale all of the x-y coordinates of Atoms and other related objects by the
        /// needed factor to achieve the specified bond length.
        /// </summary>
        /// <param name="scaleTo">Desired bond length.</param>
        public override void Scale(double scaleTo)
        {
            // Uses the first bond as the reference. If GetBond returns null, nothing is scaled.
            Scale( GetBond(0), scaleTo);
        }


        /// <summary>
        /// Scale all of the x-y coordinates of objects by a scale factor calculated
        /// from the specified bond given its original length and the specified
        /// desired bond length.
        /// </summary>
        /// <param name="bond">Bond that is used in a ratio of its original length versus
        /// desired scaled length.</param>
        /// <param name="scaleTo">Desired bond length.</param>
        public virtual void Scale(Bond bond, double scaleTo)
        {

            if (bond != null)
            {
                // Ratio of wanted to current length. Example: a bond of length 2.0 and scaleTo 1.5
                // give 0.75. A zero-length bond yields Infinity, or NaN if scaleTo is also 0, and
                // NaN fails the check below.
                double scale = scaleTo / bond.Length();

                // Ratios within 1e-6 of 1 are treated as no change, to avoid needless coordinate
                // rewrites.
                if (scale > 1.000001 || scale < 0.999999) PrivateScale(scale);
            }
        }


        /// <summary>
        /// Scale all of the x-y coordinates of objects by a scale factor.
        /// </summary>
        /// <param name="scale">Scale factor.</param>
        public void PrivateScale(double scale)
        {
            // x-y coordinates
            double deltax = 0.0;
            double deltay = 0.0;

            // Scale Atoms
            ArrayList atomList = Atoms;
            int atomCount = atomList != null ? atomList.Count : 0;
            for (int i = 0; i < atomCount; i++)
            {
                Atom tempAtom = (Atom)atomList[i];
                // The first atom is the fixed point of the scale: delta = (1 - scale) * its
                // coordinate, so scale * x0 + delta = x0. Example: first atom at (4, 2) and scale
                // 0.5 give delta (2, 1). That atom stays at (4, 2), and an atom at (6, 2) moves to
                // (5, 2). With no atoms the deltas stay zero and everything scales about the
                // origin.
                if (i == 0)
                {
                    deltax = (1.0 - scale) * tempAtom.Xyz.x;
                    deltay = (1.0 - scale) * tempAtom.Xyz.y;
                }
                tempAtom.Xyz.x = scale * tempAtom.Xyz.x + deltax;
                tempAtom.Xyz.y = scale * tempAtom.Xyz.y + deltay;
                tempAtom.changedXYZ();
            }

            // Scale ReactionArrows
            ArrayList reactionArrowList = GetChildrenOfType(ReactionArrow.OTYPE);

            // Arrows, pluses, texts, stereo labels, Sgroups and R-groups all reuse the first
            // atom's deltas, so they keep their place relative to the atoms.
            if (reactionArrowList != null)
            {

                int count = reactionArrowList.Count;
                for (int i = 0; i < count; i++)
                {

                    ReactionArrow ra = (ReactionArrow)reactionArrowList[i];
                    Point3d p = ra.StartCoordinate;
                    Point3d e = ra.EndCoordinate;
                    p.x = scale * p.x + deltax;
                    p.y = scale * p.y + deltay;
                    e.x = scale * e.x + deltax;
                    e.y = scale * e.y + deltay;
                    ra.StartCoordinate = p;
                    ra.EndCoordinate = e;
                }
            }

            // Scale ReactionPlus
            ArrayList reactionPlusList = GetChildrenOfType(ReactionPlus.OTYPE);

            if (reactionPlusList != null)
            {

                int count = reactionPlusList.Count;

                for (int i = 0; i < count; i++)
                {

                    ReactionPlus plus = (ReactionPlus)reactionPlusList[i];
                    Point3d c = plus.Coordinate;
                    c.x = scale * c.x + deltax;
                    c.y = scale * c.y + deltay;
                    plus.Coordinate = c;
                }
            }


            // Scale NoStructList

            ArrayList noStructList = GetChildrenOfType(NoStruct.OTYPE);

            if (noStructList != null)
            {

                int count = noStructList.Count;

                for (int i = 0; i < count; i++)
                {

                    ChemObject nost = (ChemObject)noStructList[i];
                    Point3d p = null;
                    if (nost != null) p = (Point3d)nost.GetProperty(ChemGraphicsObject.XYZ);
                    if (p != null)
                    {
                        p.x = scale * p.x + deltax;
                        p.y = scale * p.y + deltay;
                        nost.SetProperty(ChemGraphicsObject.XYZ, p);
                    }
                }
            }

            // Scale ReagentTestList

            ArrayList reagentTextList = GetChildrenOfType(ReagentText.OTYPE);

            if (reagentTextList != null)
            {

                int count = reagentTextList.Count;

                for (int i = 0; i < count; i++)
                {

                    ChemObject retx = (ChemObject)reagentTextList[i];
                    Point3d p = null;
                    if (retx != null) p = (Point3d)retx.GetProperty(ChemGraphicsObject.XYZ);
                    if (p != null)
                    {
                        p.x = scale * p.x + deltax;
                        p.y = scale * p.y + deltay;
                        retx.SetProperty(ChemGraphicsObject.XYZ, p);
                    }
                }
            }


            // Scale FragmentStereoList

            ArrayList fragmentStereoList = GetChildrenOfType(FragmentStereo.OTYPE);

            if (fragmentStereoList != null)
            {

                int count = fragmentStereoList.Count;

                for (int i = 0; i < count; i++)
                {
                    ((ChemObject)fragmentStereoList[i]).AgeUp();
                }
            }

            // Scale AbsoluteStereoList

            ArrayList absoluteStereoList = GetChildrenOfType(MoleculeStereo.OTYPE);

            if (absoluteStereoList != null)
            {

                int count = absoluteStereoList.Count;

                for (int i = 0; i < count; i++)
                {
                    ChemObject ast = (ChemObject)absoluteStereoList[i];
                    Point3d p = null;
                    if (ast != null) p = (Point3d)ast.GetProperty(ChemGraphicsObject.XYZ);
                    if (p != null)
                    {
                        p.x = scale * p.x + deltax;
                        p.y = scale * p.y + deltay;
                        ast.SetProperty(ChemGraphicsObject.XYZ, p);
                    }
                }
            }


            // Scale SgroupList

            ArrayList sgroupList = GetChildrenOfType(Sgroup.OTYPE);

            if (sgroupList != null)
            {

                int count = sgroupList.Count;

                for (int i = 0; i < count; i++)
                {

                    ((Sgroup)sgroupList[i]).Scale(deltax, deltay, scale);
                }
            }

			// Scale R-groups
			
			ArrayList rGroupList = GetChildrenOfType (Rgroup.OTYPE);
			
			if (rGroupList != null)
			{
				
				int count = rGroupList.Count;
				
				for (int i = 0; i < count; i++)
				{
					
					Rgroup rg =  (Rgroup) rGroupList [i];
					Point3d p = null;
                    if (rg != null) p = (Point3d)rg.GetProperty(ChemGraphicsObject.XYZ);
					if (p != null)
					{
						p.x = scale * p.x + deltax;
						p.y = scale * p.y + deltay;
						rg.SetProperty (ChemGraphicsObject.XYZ, p);
					}
				}
			}
        }


        /// <summary>
        /// Scale the mode bond length to a new bond length.
        /// The scaling occurs only if the ratio of current to new bond lengths is
        /// greater than 1.000001 or less than 0.999999.
        /// </summary>
        /// <param name="newBondLength">the new bond length</param>
        public virtual void ScaleModeBondLengthTo(double newBondLength)
        {
            double currModeBondLength = this.ModeBondLength;
            // No-op when the mode length is zero or negative, which avoids dividing by zero.
            // Example: mode 1.0 and new 1.5 scale by 1.5.
            if(currModeBondLength > 0)
            {
                double scale = newBondLength / currModeBondLength;

                if (scale > 1.000001 || scale < 0.999999) PrivateScale(scale);
            }
        }

        /// <summary>
        /// Scale the average bond length to a new bond length.
        /// The scaling occurs only if the ratio of current to new bond lengths is
        /// greater than 1.000001 or less than 0.999999.
        /// </summary>
        /// <param name="newBondLength">the new bond length</param>
        public virtual void ScaleAverageBondLengthTo(double newBondLength)
        {
            double currAveBondLength = this.AverageBondLength;
            // Same zero guard as above, using the average bond length.
            if(currAveBondLength > 0)
            {
                double scale = newBondLength / currAveBondLength;

                if (scale > 1.000001 || scale < 0.999999) PrivateScale(scale);
            }
        }

        /// <summary>
        /// Scale the mode bond length of the fragments to a new bond length.
		/// The scaling is done with respect to the supplied origin.
        /// </summary>
        /// <param name="fragments">the fragments to scale</param>
        /// <param name="newBondLength">the new bond length</param>
        public void ScaleFragmentModeBondLengthTo(ArrayList fragments, double newBondLength, 
            double origin_x, double origin_y)
        {
            // Stays 1.0 when fragments is null, so no layout runs.
            double scaleFactor = 1.0;
            if (fragments != null)
            {
                double currModeBondLength = 0.0;
				double averageFactor = 0.0;
                int denominator = fragments.Count;
                foreach (Fragment fragment in fragments)
                {
                    Node parent = fragment.GetParent(Fragment.OTYPE);

                    // Fragments nested in another listed fragment are left out, since resizing the
                    // outer one already moves them. So are fragments with a contracted sequence.
                    // Neither counts toward the average.
                    if (fragments.Contains(parent) || fragment.HasContractedSequence())
                        denominator--;
                    else
                    {
                        // A fragment with no bonds gets no factor of its own. It reuses the
                        // previous fragment's factor, or 1.0 if it comes first, and that value is
                        // also added to the average.
                        if (fragment.BondCountAll > 0)
                        {
                            currModeBondLength = fragment.ModeBondLength;
                            scaleFactor = newBondLength / currModeBondLength;
                        }
                        // track the average scale factor.
                        averageFactor += scaleFactor;

                        // Changes of 1% or less are ignored, both per fragment and for the layout
                        // decision below.
                        if (System.Math.Abs(scaleFactor - 1.0) > 0.01)
	                        fragment.Resize(origin_x, origin_y, scaleFactor, scaleFactor);
                    }
                }
				
				// Skipped fragments were taken out of the denominator, so this is the mean factor
				// of the fragments actually considered. Example: mode bond lengths 1.0 and 2.0
				// with a new length of 1.5 give factors 1.5 and 0.75, an average of 1.125, and so
				// a layout. If the list is empty or every fragment was skipped, this is 0.0 / 0,
				// which is NaN. NaN fails the test below, so scaleFactor keeps its last value.
				averageFactor /= denominator;
				if (averageFactor > 0.0)
					scaleFactor = averageFactor;
            }

            if (System.Math.Abs(scaleFactor - 1.0) > 0.01)
				doLayout();
        }
        #endregion
    }
}
