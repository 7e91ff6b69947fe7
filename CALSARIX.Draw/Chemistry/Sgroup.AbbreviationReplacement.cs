/*
 * Handles abbreviation groups: swapping one abbreviation for another, collapsing one into a single
 * atom, sprouting a bond from a free attachment point, and classifying abbreviations, leaving
 * groups and sequence terminals. ReplaceWithOtherAbbreviation walks this group's bond children and
 * matches attachment-point sgroups by number (LeavingGroupID minus 64) through GetNthAttachSgroup.
 * It moves each matched bond onto the new abbreviation's attachment atom with
 * UpdateAttachAtomAtBond. It then copies the new atoms into every sgroup, collection and fragment
 * group that held this one, hands over the sequence link, merges fragments, and destroys the donor
 * molecule and this group. The SetProperty override marks abbreviations as changed, converts data
 * coordinates, ages atoms and bonds when the expanded flag is set, and raises
 * SgroupPropertyChangedEvent for structural properties after the value is stored.
 */
using System;
using System.Collections;
using CALSARIX.Draw.Nodes;
using CALSARIX.Draw.Utils;

namespace CALSARIX.Draw.Chemistry
{
	public partial class Sgroup : ChemObject
	{
        #region Aggregation

        /// <summary>
        /// Acts only when Type is TYPE_ABBREV; any other type returns without change. newAbbrev's
        /// own Molecule is destroyed at the end after its content has been absorbed, and this
        /// sgroup destroys itself last, so a caller must not use this object after the call.
        /// </summary>
        public void ReplaceWithOtherAbbreviation(Sgroup newAbbrev)
        {
            if (Type.Equals(TYPE_ABBREV))
            {
                // Read before any rewiring because this group is destroyed at the end; it is
                // merged with the new abbreviation's fragment near the end of the method.
                Fragment oldFrag = (Fragment)GetParent(Fragment.OTYPE);
                // Captured now so that the donor molecule can be torn down once its atoms and
                // bonds belong to this structure.
                Molecule mol = newAbbrev.Molecule;

                // The bonds that are children of this group are treated as its crossing bonds.
                // Each one is examined from the last to the first, and some branches move a bond
                // to newAbbrev or destroy it.
                ArrayList conBondList = GetChildrenOfType(Bond.OTYPE);

                // clear the attachment point and replace with given abbreviation.
                // There's a few cases
                // 1. connected bond to given abbreviation is attachment point bond to outgoing 
                //    abbreviation.   In this case any leaving atom attached to bond will be removed.
                // 2. there is no leaving group at outgoing attachment point. In this case bond just needs
                //    to be absorbed.
                // 3. old abbreviation is a leaving group. In this case the leaving atom that is attached
                //    to the SP group is removed and all other attachment points in the abbreviation are
                //    disconnected.
                if (conBondList != null)
                {
                    for (int i=conBondList.Count - 1; i >= 0; i--)
                    {
                        Bond conBond = (Bond)conBondList[i];
                        Atom con0 = (Atom)conBond.Atoms[0];
                        Atom con1 = (Atom)conBond.Atoms[1];
                        // Whichever end is a child of this group is the inner attach atom. The
                        // other end, outside the group, is called the leaving atom in the code
                        // below.
                        Atom attachAtom = HasChild(con0) ? con0 : con1;
                        Atom leavingAtom = conBond.GetOtherAtom(attachAtom);
                        // A bond whose other end cannot be found is skipped entirely.
                        if (leavingAtom != null)
                        {
                            // The attachment-point branch runs when this group has
                            // attachment-point sgroups. The leaving-group branch further down runs
                            // only when it has none and is itself a leaving group.
                            ArrayList attachList = GetChildrenOfType(AttachmentPointSgroup.OTYPE);
                            if (attachList != null) {
                                // new Abbreviation needs to add bond and delete leaving group attached
                                // to attachment point. Replace bond attachment atom with given abbreviations
                                // attachment point.
                                foreach (AttachmentPointSgroup ap in attachList)
                                {
                                    // Picks out the attachment point that describes this exact
                                    // bond: its attachment atom is the inner end and its second
                                    // atom (index 1) is the outside atom.
                                    if (ap.AttachmentAtom == attachAtom && ap.AtomCount > 1 &&
                                        ap.Atoms[1] == leavingAtom)
                                    {
                                        // Looks for the point with the same number on the new
                                        // abbreviation. For example, LeavingGroupID 66 gives 2,
                                        // which selects the new group's second attachment point.
                                        AttachmentPointSgroup attSgroup = newAbbrev.GetNthAttachSgroup(ap.LeavingGroupID - 64);
                                        // A bond is rewired only when the new point exists, has an
                                        // attachment atom and has the same polarity. A polarity
                                        // mismatch leaves the bond as it is.
                                        if (attSgroup != null && attSgroup.AttachmentAtom != null &&
                                            attSgroup.LeavingGroupPolarity == ap.LeavingGroupPolarity)
                                        {
                                            // If the new attachment atom is already bonded to the
                                            // outside atom, nothing is done for this point and the
                                            // loop goes on.
                                            if (!attSgroup.AttachmentAtom.HasBondToAtom(leavingAtom))
                                            {
                                                // Chooses among four outcomes by looking at the
                                                // leaving atoms on both sides. The old point's
                                                // leaving atom is dropped if it has at most one bond
                                                // and the new leaving atom is not in a leaving
                                                // sgroup. The crossing bond is destroyed if the new
                                                // leaving atom has several bonds and the old one is
                                                // in a leaving sgroup. The old leaving atom is
                                                // dropped if the new point has none. Otherwise the
                                                // bond is moved.
                                                if (ap.LeavingAtom.BondCount <= 1 &&  attSgroup.LeavingAtom != null && attSgroup.LeavingAtom.GetLeavingSgroupParent() == null)
                                                {
                                                    ap.RemoveLeavingAtom();
                                                }
                                                else if (attSgroup.LeavingAtom != null  && attSgroup.LeavingAtom.BondCount > 1 && ap.LeavingAtom.GetLeavingSgroupParent() != null)
                                                {
                                                    conBond.Destroy();
                                                }
                                                else if (attSgroup.LeavingAtom == null && ap.LeavingAtom != null)
                                                {
                                                    ap.RemoveLeavingAtom();
                                                }
                                                else
                                                {
                                                    // When both leaving atoms belong to leaving sgroups
                                                    // but differ in Type, the outside atom takes on the
                                                    // new one's properties. ForcePropertyChange is
                                                    // switched on only around the copy.
                                                    if (attSgroup.LeavingAtom != null &&  attSgroup.LeavingAtom.GetLeavingSgroupParent() != null && leavingAtom.GetLeavingSgroupParent() != null && attSgroup.LeavingAtom.Type != leavingAtom.Type)
                                                    {
                                                        leavingAtom.ForcePropertyChange = true;
                                                        leavingAtom.CopyProperties(attSgroup.LeavingAtom);
                                                        leavingAtom.ForcePropertyChange = false;
                                                    }
                                                    if (leavingAtom.GetLeavingSgroupParent() != null)
                                                    {
                                                        // The outer leaving sgroup takes on the new
                                                        // abbreviation's expanded state, so both display the
                                                        // same way.
                                                        leavingAtom.GetLeavingSgroupParent().ExpandedFlag = newAbbrev.ExpandedFlag;
                                                    }
                                                    // Swaps the bond end over to the new attachment atom
                                                    // first. Bond ownership is then handed over: the
                                                    // bond is added to newAbbrev before it is removed
                                                    // from this group.
                                                    UpdateAttachAtomAtBond(conBond, ap.AttachmentAtom, attSgroup.AttachmentAtom);

                                                    Sgroup leavSgroupParent = leavingAtom.GetLeavingSgroupParent();
                                                    newAbbrev.AddChild(conBond);
                                                    RemoveChild(conBond);
                                                }

                                                // The matched attachment point of the new
                                                // abbreviation also becomes a child of this group.
                                                AddChild(attSgroup);

                                                // Some bad code below to associate any N atoms in the abbreviaiton
                                                // with the MUT data in the unit.   
                                                ArrayList parents = attachAtom.GetParentsOfType(Sgroup.OTYPE);
                                                // Both this break and the one below leave the
                                                // attachment-point loop, so at most one matching
                                                // point is acted on for each bond.
                                                if (parents == null) break;

                                                foreach (Sgroup pSgroup in parents)
                                                {
                                                    // Only data sgroups whose field description is the
                                                    // mutation field name are updated, and only when the
                                                    // new attachment atom is named "N". They gain that
                                                    // atom and have their data rendering switched off.
                                                    if (pSgroup.Type.Equals(Sgroup.TYPE_DATA) &&
                                                        pSgroup.GetStringProperty(Sgroup.FIELDDESCRIPTION).Equals(Sgroup.FIELDNAME_MUTATION) && attSgroup.AttachmentAtom.Name.Equals("N"))
                                                    {
                                                        pSgroup.AddChild(attSgroup.AttachmentAtom);
                                                        pSgroup.DataRenderFlag = false;
                                                    }
                                                }

                                                break;
                                            }
                                        }
                                        else if (attSgroup == null || (attSgroup.LeavingAtom != null  &&  attSgroup.LeavingAtom.GetLeavingSgroupParent() == null))
                                        {
                                            // Reached when the new point is missing or fails the
                                            // checks above. If the point is missing, or its
                                            // leaving atom belongs to no leaving sgroup, the old
                                            // leaving atom is removed.
                                            ap.RemoveLeavingAtom();
                                        }
                                    }
                                }
                            } else if (IsLeavingGroup()) {
                                // Here this group is the leaving group, so the outside atom is the
                                // attachment atom of a neighbouring abbreviation. Its
                                // attachment-point parents are searched from the last to the
                                // first.
                                ArrayList parentList = leavingAtom.GetParentsOfType(AttachmentPointSgroup.OTYPE);
                                if (parentList != null)
                                {
                                    for (int j = parentList.Count - 1; j >= 0; j--)
                                    {
                                        AttachmentPointSgroup ap = parentList[j] as AttachmentPointSgroup;
                                        // Matches the neighbour's point whose attachment atom is
                                        // the outside atom and whose partner (index 1) is this
                                        // group's atom.
                                        if (ap.AttachmentAtom == leavingAtom && ap.AtomCount > 1 &&
                                            ap.Atoms[1] == attachAtom)
                                        {
                                            int pointNumber = ap.LeavingGroupID - 64;
                                            // A leaving group on point 1 attaches at the new
                                            // abbreviation's point 2, and any other number
                                            // attaches at point 1; for example an ID of 65 gives
                                            // pointNumber 1 and rNum 2.
                                            int rNum = pointNumber == 1 ? 2 : 1;

                                            // If the new abbreviation has no point with that
                                            // number, the bond is left attached to this group.
                                            AttachmentPointSgroup attSgroup = newAbbrev.GetNthAttachSgroup(rNum);
                                            if (attSgroup != null)
                                            {
                                                // The neighbour's bond now ends on the new
                                                // abbreviation's attachment atom, and its ownership
                                                // moves to newAbbrev.
                                                UpdateAttachAtomAtBond(conBond, attachAtom, attSgroup.AttachmentAtom);
                                                newAbbrev.AddChild(conBond);
                                                RemoveChild(conBond);
                                            }
                                        }
                                    }
                                }
                            }
                        }

                    }
                }

                if (IsSequenceAbbreviation())
                {
                    ArrayList attachList = GetChildrenOfType(AttachmentPointSgroup.OTYPE);
                    if (attachList != null)
                    {
                        foreach (AttachmentPointSgroup ap in attachList)
                        {
                            if (ap.LeavingAtom == null) {
                                AttachmentPointSgroup attSgroup = newAbbrev.GetNthAttachSgroup(ap.LeavingGroupID - 64);
                            }
                        }
                    }
                }

                // all atoms contained in abbreviation also need to go into
                // the new one
                if (AtomCount > 0)
                {
                    // The first atom of this group stands in for the whole group when finding the
                    // containers that must also hold the new atoms. Every parent sgroup other than
                    // this one receives each new atom; the HasChild check prevents duplicates.
                    Atom attachAtom = Atoms[0] as Atom;
                    ArrayList parentsList = attachAtom.GetParentsOfType(Sgroup.OTYPE);

                    if (parentsList != null)
                    {
                        foreach (Sgroup p in parentsList)
                        {
                            if (p != this)
                            {
                                foreach (Atom atom in newAbbrev.Atoms)
                                {
                                    if (!p.HasChild(atom))
                                        p.AddChild(atom);
                                }
                            }
                        }

                        // New attachment points with no same-numbered point here bring extra
                        // leaving groups. For example, if the old group has points 1 and 2 and the
                        // new one has 1, 2 and 3, point 3's leaving atom and its leaving sgroup
                        // are added to the same parent sgroups.
                        ArrayList newAttachList = newAbbrev.GetChildrenOfType(AttachmentPointSgroup.OTYPE);
                        if (newAttachList != null)
                        {
                            foreach (AttachmentPointSgroup newAp in newAttachList)
                            {
                                AttachmentPointSgroup origAp = GetNthAttachSgroup(newAp.LeavingGroupID - 64);
                                if (origAp == null)
                                {
                                    Atom leavingAtom = newAp.LeavingAtom;
                                    if (leavingAtom != null)
                                    {
                                        Sgroup leavingParent = leavingAtom.GetLeavingSgroupParent();
                                        if (leavingParent != null)
                                        {
                                            foreach (Sgroup p in parentsList)
                                            {
                                                if (p != this)
                                                {
                                                    if (!p.HasChild(leavingAtom))
                                                        p.AddChild(leavingAtom);
                                                    if (!p.HasChild(leavingParent))
                                                        p.AddChild(leavingParent);
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }

                    // Collections that hold the representative atom receive each new atom too, and
                    // fragment groups do the same just below.
                    ArrayList aParents = attachAtom.GetParentsOfType(Collection.OTYPE);

                    if (aParents != null)
                    {
                        foreach (Collection c in aParents)
                        {
                            foreach (Atom atom in newAbbrev.Atoms)
                            {
                                if (!c.HasChild(atom))
                                    c.AddChild(atom);
                            }

                        }
                    }

                    ArrayList fgroupParents = attachAtom.GetParentsOfType(FragmentGroup.OTYPE);

                    if (fgroupParents != null)
                    {
                        foreach (FragmentGroup fg in fgroupParents)
                        {
                            foreach (Atom atom in newAbbrev.Atoms)
                            {
                                if (!fg.HasChild(atom))
                                    fg.AddChild(atom);
                            }
                        }
                    }
                }

                // also needs sequence info ( if applicable )
                if (RelatedSeqUnit != null)
                {
                    // The sequence unit and the new abbreviation are linked in both directions.
                    // Mutation data and SequenceID then follow, so the sequence keeps its unit in
                    // place.
                    newAbbrev.RelatedSeqUnit = RelatedSeqUnit;
                    RelatedSeqUnit.RelatedAbbrev = newAbbrev;

                    Sgroup mut = GetMutationData();
                    if (mut != null)
                    {
                        newAbbrev.SetMutationData(mut);
                    }

                    newAbbrev.SequenceID = SequenceID;
                }

                // The fragments are merged only when both old and new fragments exist. Otherwise
                // the new atoms keep whatever fragment they had.
                Fragment newFrag = (Fragment)newAbbrev.GetParent(Fragment.OTYPE);
                if (newFrag != null && oldFrag != null)
                {
                    Fragment.AddFragment(oldFrag, newFrag);
                }
                // This group is collapsed just before it is destroyed.
                ExpandedFlag = false;

                // get rid of old molecule
                // remove its connection to new abbreviation so that we don't remove things
                // that are now part of the new honorary fragment.
                // don't delete atoms.
                if (newAbbrev != null && mol != null)
                {
                    ArrayList fragments = mol.GetChildrenOfType(Fragment.OTYPE);
                    if (fragments != null)
                    {
                        // The donor molecule's fragments are released from the last to the first
                        // with DestroyOnly before the molecule itself is destroyed.
                        for (int i = fragments.Count - 1; i >= 0; i--)
                        {
                            Fragment frag = (Fragment)fragments[i];
                            frag.DestroyOnly();
                        }
                    }
                    mol.Destroy();
                }
                // Runs last, once every bond, atom and link has been handed to the new
                // abbreviation.
                Destroy(); // delete this abbreviation
            }

        }
        
        // added for very special case clean up.
        private ArrayList GetAttachPointsFromAbbrev()
        {
            // Returns the attachment atoms in the order set by AttachSgroupComparer, then always
            // appends the group's first atom. A group without attachment points yields a
            // one-element list. The group must hold at least one atom, because Atoms[0] is read
            // unconditionally.
            ArrayList names = new ArrayList();
            ArrayList attachList = GetChildrenOfType(AttachmentPointSgroup.OTYPE);
            if (attachList != null && attachList.Count > 0)
            {
                // The clone is sorted so that the child list keeps its own order.
                ArrayList sortedAttachments = attachList.Clone() as ArrayList;
                sortedAttachments.Sort(new AttachSgroupComparer());
                foreach (AttachmentPointSgroup attachSgroup in sortedAttachments)
                {
                    names.Add(attachSgroup.AttachmentAtom);
                }
            }
            names.Add(Atoms[0]);

            return names;
        }
        
        // changed as part of cleanup to middle a situation described above.
        // the reason you need the expanded atom is that there
        // might be multiple orphans ( virtual ) when you put the
        // so only when you get to the LAST atom to
        // replace will all orphans be recycled.
        public static void UpdateAttachAtomAtBond(Bond conBond, Atom oldAttachAtom, Atom newAttachAtom)
        {
            // Replaces the bond's old end with the new atom and resets the bond's cache, so later
            // reads see the new end.
            conBond.ReplaceChild(oldAttachAtom, newAttachAtom);
            conBond.ResetCache();

            // replace the newAtom reference in ap
            Atom leavingAtom = conBond.GetOtherAtom(newAttachAtom);
            // With no atom on the other end, there is nothing to re-link, so the method stops
            // here.
            if (leavingAtom == null) return;

            // Looks for attachment points on the new atom. When the atom is the point's attachment
            // atom and the point's current leaving atom is absent or not in a sequence, the bond's
            // outer atom replaces it as that point's leaving atom.
            ArrayList parentsOfAttachAtom = newAttachAtom.GetParentsOfType(AttachmentPointSgroup.OTYPE);
            if (parentsOfAttachAtom != null)
            {
                foreach (AttachmentPointSgroup ap in parentsOfAttachAtom)
                {
                    if (ap.AttachmentAtom == newAttachAtom)
                    {
                        // remove old leaving group from this ap orphaned temporarily.
                        if (ap.LeavingAtom == null || ap.LeavingAtom.GetSequenceParent() == null)
                        {
                            ap.RemoveLeavingAtom();
                            // Repeats until the atom reports no fragment, detaching it from each
                            // fragment in turn and also dropping the parent link if RemoveChild
                            // left it. The atom then joins the new attachment atom's fragment, if
                            // there is one.
                            while (leavingAtom.Fragment != null)
                            {
                                Fragment fragment = leavingAtom.Fragment;

                                fragment.RemoveChild(leavingAtom);
                                if (leavingAtom.HasParent(fragment))
                                    leavingAtom.RemoveParent(fragment);
                            }
                            if (newAttachAtom.Fragment != null)
                                newAttachAtom.Fragment.AddChild(leavingAtom);
                            ap.AddChild(leavingAtom);
                        }
                    }
                }
            }

            // Fixes the reverse direction. Points owned by the outer atom whose partner at index 1
            // was the old attach atom are re-pointed to the new atom.
            ArrayList contParentsOfLeavingAtom = leavingAtom.GetParentsOfType(AttachmentPointSgroup.OTYPE);
            if (contParentsOfLeavingAtom != null)
            {
                foreach (AttachmentPointSgroup ap in contParentsOfLeavingAtom)
                {
                    if (ap.AtomCount >= 2 && ap.AttachmentAtom == leavingAtom)
                    {
                        Atom other = ap.Atoms[1] as Atom;
                        if (other == oldAttachAtom)
                        {
                            ap.RemoveChild(other);
                            ap.AddChild(newAttachAtom);
                        }
                    }
                }
            }
        }

        public bool IsSequenceAbbreviation()
        {
            bool retval = false;
            // True only for an abbreviation with a non-empty SuperatomClass that either has
            // attachment-point children or is a single unbonded atom. For example, with a class
            // set and no points, one atom with 0 bonds gives true and one atom with 1 bond gives
            // false. GetAtom(0) is read only when AtomCount is 1.
            if (Type.Equals(TYPE_ABBREV))
            {
                ArrayList apList = GetChildrenOfType(AttachmentPointSgroup.OTYPE);
                
                // this is only used for creation. needs to contain an attachment.
                retval = !(string.IsNullOrEmpty(SuperatomClass)) && (apList != null || (AtomCount == 1 && GetAtom(0).BondCount == 0));
            }
            return retval;
        }

        public bool IsCysSequence
        {
            get
            {
                // Besides being a sequence abbreviation whose class ends in CLASS_AMINOACID, it
                // must match one of two case-insensitive names: a DisplayName of "CYS" or a Text
                // of "c" would both qualify.
                return IsSequenceAbbreviation() && SuperatomClass.EndsWith(Sgroup.CLASS_AMINOACID) && (String.Compare("cys", DisplayName, true) == 0 || String.Compare("C", Text, true) == 0);
            }
        }

        public bool IsConnectedToSequence()
        {
            if (Type.Equals(TYPE_ABBREV))
            {
                // True as soon as any crossing bond has a sequence parent other than this group. A
                // non-abbreviation or a group without bonds gives false.
                ArrayList bonds = GetChildrenOfType(Bond.OTYPE);
                if (bonds != null)
                {
                      foreach (Bond bond in bonds)
                    {
                        Sgroup sequence = bond.GetSequenceParent();

                        if (sequence != null && sequence != this)
                        {
                            return true;
                        }
                    }
                }
            }
         
            return false;

        }

        public bool IsInSequence()
        {
            // For an abbreviation only the first atom is checked. For other types the first atom's
            // fragment is tried first, then every atom in turn. A group with no atoms returns
            // false.
            if (Type.Equals(TYPE_ABBREV) && AtomCount > 0)
            {
                return ((Atom)Atoms[0]).GetSequenceParent() != null;
            }
            else if (AtomCount > 0)
            {
                Fragment fragment = ((Atom)Atoms[0]).Fragment;
                if (fragment != null && fragment.HasSequence())
                       return true;
                else
                {
                    foreach (Atom atom in Atoms)
                    {
                        if (atom.GetSequenceParent() != null)
                            return true;
                    }
                }
            }
         
            return false;
        }

        public bool IsAbbreviationWithAttachmentInfo()
        {
            // Counts attachment-point children regardless of Type, so a non-abbreviation with
            // points also returns true.
            ArrayList apList = GetChildrenOfType(AttachmentPointSgroup.OTYPE);
            if (apList != null && apList.Count > 0)
                return true;

            return false;
        }

        public bool IsSingleAbbreviation()
        {
            // A single abbreviation is a one-atom abbreviation with no attachment-point children
            // that is neither a sequence abbreviation nor a leaving group.
            return (TYPE_ABBREV.Equals(Type) && AtomCount == 1 && GetChildrenOfType(AttachmentPointSgroup.OTYPE) == null && !IsSequenceAbbreviation() && !IsLeavingGroup());
        }

        public bool IsAbbreviation()
        {
            return (TYPE_ABBREV.Equals(Type));
        }

        public bool IsBracketSgroupType()
        {
            // Every type except data, abbreviation and link node counts as bracketed.
            return !TYPE_DATA.Equals(Type) && !TYPE_ABBREV.Equals(Type) && !TYPE_LINKNODE.Equals(Type);
        }

        public static bool AtomInSingleContractedAbbreviation(Atom atom)
        {
            // True if any sgroup parent of the atom is a single abbreviation that is currently
            // collapsed. An atom with no sgroup parents gives false.
            ArrayList parents = atom.GetParentsOfType(Sgroup.OTYPE);
            if (parents != null)
            {
                foreach (Sgroup sgroup in parents)
                {
                    if (sgroup.IsSingleAbbreviation() && !sgroup.ExpandedFlag)
                        return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Collapses sgroupIn to one new atom named atomName, placed at the group's DataCoord. An
        /// empty atomName or a null mol leaves everything untouched. Either way the same sgroup is
        /// returned, now holding only the new atom when the replacement ran.
        /// </summary>
        public static Sgroup ReplaceAbbreviationWithSingleAtom(Sgroup sgroupIn, string atomName, Molecule mol)
        {
            if (atomName.Length > 0 && mol != null)
            {
                Atom newAtom = new Atom();
                newAtom.Name = atomName;
                newAtom.Xyz = sgroupIn.DataCoord;
                // The new atom joins the molecule and, if present, the group's fragment before any
                // bonds or memberships are moved.
                newAtom.ClearSgroupChangedFlagExplicitely();

                mol.AddChild(newAtom);
                Fragment fragment = (Fragment)sgroupIn.GetParent(Fragment.OTYPE);
                if (fragment != null)
                {
                    fragment.AddChild(newAtom);
                }

                // copy any collection other lists or selections that point at the old atom to the new one as well.
                // new feature for hypothetical atom allowing selection to work similar to
                // molecules.
                ArrayList terms = sgroupIn.GetChildrenOfType(Atom.OTYPE);
                // Fragment-group and collection memberships are gathered from every atom of the
                // group, so the new atom belongs to the union of them.
                if (terms != null)
                {
                    foreach (Atom atom in terms)
                    {
                        ArrayList fparents = atom.GetParentsOfType(FragmentGroup.OTYPE);
                        if (fparents != null)
                        {
                            foreach (FragmentGroup fg in fparents)
                            {
                                if (!fg.HasChild(newAtom))
                                {
                                    fg.AddChild(newAtom);
                                }
                            }
                        }
                        ArrayList cparents = atom.GetParentsOfType(Collection.OTYPE);
                        if (cparents != null)
                        {
                            foreach (Collection c in cparents)
                            {
                                if (!c.HasChild(newAtom))
                                {
                                    c.AddChild(newAtom);
                                }
                            }
                        }
                    }
                }

                // swap bonds out that are attached to the abbreviation atoms with the new atom.
                ArrayList children = sgroupIn.GetChildrenOfType(Bond.OTYPE);
                if (children != null)
                {
                    for (int i = children.Count - 1; i >= 0; i--)
                    {
                        Bond conBond = (Bond)children[i];
                        Atom con0 = (Atom)conBond.Atoms[0];
                        Atom con1 = (Atom)conBond.Atoms[1];
                        // As in ReplaceWithOtherAbbreviation, the inner end of each crossing bond
                        // is the end that is a child of the group. That end is replaced by the new
                        // atom.
                        Atom attachAtom = sgroupIn.HasChild(con0) ? con0 : con1;

                        conBond.ReplaceChild(attachAtom, newAtom);
                        conBond.ResetCache();
                        
                        // Attachment points that referenced the old inner atom are re-pointed to
                        // the new atom, iterating from the last to the first.
                        ArrayList aparents = attachAtom.GetParentsOfType(AttachmentPointSgroup.OTYPE);
                        if (aparents != null)
                        {
                            for (int j = aparents.Count - 1; j >= 0; j--)
                            {
                                AttachmentPointSgroup ap = (AttachmentPointSgroup)aparents[j];
                                ap.ReplaceChild(attachAtom, newAtom);
                            }
                        }

                        // get rid of those long n-q bond lines to atom positions.
                        // enough atoms create an annoying tangle in macromolecules with many nucleotides - and we are doing a single on a single
                        // try only the for mutation data sgroups.
                        if (attachAtom.Name.Equals("N"))
                        {
                            // Only an inner atom named "N" is checked. Mutation data sgroups on it
                            // gain the new atom, get a fixed data coordinate and have rendering
                            // switched on.
                            ArrayList nAtomParents = attachAtom.GetParentsOfType(Sgroup.OTYPE);
                            if (nAtomParents != null)
                            {
                                foreach (Sgroup sgroup in nAtomParents)
                                {
                                    if (sgroup.Type.Equals(Sgroup.TYPE_DATA) && sgroup.GetStringProperty(Sgroup.FIELDDESCRIPTION).Equals(Sgroup.FIELDNAME_MUTATION))
                                    {
                                        sgroup.AddChild(newAtom);
                                        // redundant code; copied from A1Molecule.MoveMutationDataToIndex.
                                        sgroup.SetProperty(Sgroup.DATACOORD, new Point3d(-0.12, 0.6));
                                        sgroup.DataRenderFlag = true;
                                    }
                                }
                            }
                        }
                    }
                }

                // replace all ap atoms with new atom
                ArrayList apAttachs = sgroupIn.GetChildrenOfType(AttachmentPointSgroup.OTYPE);
                // Catches attachment points whose attachment atom was not on any crossing bond, so
                // that every point ends up on the new atom.
                if (apAttachs != null)
                {
                    foreach (AttachmentPointSgroup ap in apAttachs)
                    {
                        if (ap.AttachmentAtom != newAtom)
							ap.ReplaceChild(ap.AttachmentAtom, newAtom);
                    }
                }
                
                // The new atom is added to the group before the removal pass, which therefore
                // skips it by the atom != newAtom check.
                sgroupIn.AddChild(newAtom);

                // swap out old atom
                ArrayList toRemove = sgroupIn.Atoms;
                if (toRemove != null)
                {
                    if (toRemove.Count > 0)
                    {
                        // Other sgroups that hold the group's first atom also receive the new
                        // atom, so outer groupings keep covering this position.
                        ArrayList collParents = ((Atom)toRemove[0]).GetParentsOfType(Sgroup.OTYPE);
                        if (collParents != null)
                        {
                            foreach (Sgroup parent in collParents)
                            {
                                if (parent != sgroupIn && !parent.HasChild(newAtom))
                                {
                                    parent.AddChild(newAtom);
                                }
                            }
                        }
                    }
                    // The mutation data is read before the old atoms go and is set again on the
                    // group afterwards.
                    Sgroup data = sgroupIn.GetMutationData();

                    // Runs from the last to the first, and the guard re-checks the index on each
                    // pass because the list can shrink while atoms and bonds are destroyed. The
                    // same applies to the bond loop inside.
                    for (int i = toRemove.Count - 1; i >= 0; i--)
                    {
                        if (i < toRemove.Count)
                        {
                            Atom atom = (Atom)toRemove[i];

                            if (atom != newAtom)
                            {
                                ArrayList bParents = atom.GetParentsOfType(Bond.OTYPE);
                                if (bParents != null)
                                {
                                    for (int j = bParents.Count - 1; j >= 0; j--)
                                    {
                                        if (j < bParents.Count)
                                        {
                                            Bond b = bParents[j] as Bond;
                                            // Bonds of an old atom that are not children of
                                            // sgroupIn are destroyed with Destroy(false). Crossing
                                            // bonds are children of the group and already end on
                                            // the new atom.
                                            if (!b.HasParent(sgroupIn))
                                                b.Destroy(false);
                                        }
                                    }
                                }
                                if (atom != null)
                                {
                                    // Each old atom is taken out of the fragment, the molecule and
                                    // the group before it is destroyed.
                                    Fragment frag = sgroupIn.GetParent(Fragment.OTYPE) as Fragment;
                                    if (frag != null)
                                    {
                                        frag.RemoveChild(atom);
                                    }
                                    mol.RemoveChild(atom);
                                    sgroupIn.RemoveChild(atom);
                                    atom.Destroy();
                                }
                            }
                        }
                    }
                    if (data != null)
                    {
                        sgroupIn.SetMutationData(data);
                    }
                }
            }

            return sgroupIn;
        }

        public Bond SproutBond(Molecule mol, int atomType)
        {
            // A leaving-group number of 0 makes the overload below pick the free attachment point
            // with the lowest number.
            return SproutBond(mol, atomType, 0);
        }

        /// <summary>
        /// Returns null when this is not an abbreviation, when no matching point exists or when the
        /// point has no attachment atom. Otherwise it replaces the point's leaving atom with a new
        /// atom and bond, and returns that bond.
        /// </summary>
        public Bond SproutBond(Molecule mol, int atomType, int lgNum)
        {
            if(!Type.Equals(TYPE_ABBREV))
                return null;

            AttachmentPointSgroup attachSgroup;
        
            if(lgNum > 0)
                attachSgroup = GetNthAttachSgroup(lgNum);
            else
                attachSgroup = GetFreeAttachGroupWithLowestNum();


            if(attachSgroup == null)
                return null;

            Atom attachAtom = attachSgroup.AttachmentAtom;
            if(attachAtom == null)
                return null;

            // clear out attachment point...
            attachSgroup.RemoveLeavingAtom();

            // need to make bond length sensible.
            double length = 1;
            // The new bond length copies the attachment atom's first bond, so an existing bond 1.5
            // long gives a 1.5 sprout. The molecule's average bond length is used when the atom
            // has no bonds.
            Bond related = attachAtom.GetBond(0);
            if(related != null){
                length = related.Length();
            } else {
                length = mol.AverageBondLength;
            }

            Point3d direction = attachAtom.GetSensibleSproutPosition(Bond.BondTypeEnum.SINGLE, length);


            Atom newAtom = new Atom();
            // The element symbol is looked up from atomType in the periodic table of the parent
            // molecule.
            newAtom.Name = ParentMoleculePTable.InstanceGetAtomSymbolFromType(atomType);
            newAtom.Xyz.Set(direction);

            mol.AddChild(newAtom);

            Bond newSprout = Edit.AddBond(mol, newAtom, attachAtom);
            // If Edit.AddBond did not place the new atom in a fragment, it joins the attachment
            // atom's fragment when there is one.
            if(newAtom.GetParent(Fragment.OTYPE) == null) {
                Fragment frag = (Fragment)attachAtom.GetParent(Fragment.OTYPE);
                if(frag != null) {
                    frag.AddChild(newAtom);
                }
            }
            // The bond becomes a crossing bond of this group, and the new atom becomes the
            // attachment point's leaving atom.
            AddChild(newSprout);
            attachSgroup.AddChild(newAtom);
            return newSprout;
        }

        public AttachmentPointSgroup GetNthAttachSgroup(int n)
        {
            // A linear search returns the first attachment point whose LeavingGroupID minus 64
            // equals n; for example, n 2 matches an ID of 66. It returns null when there are no
            // points or none match, and returns the earliest in child order if several share a
            // number.
            ArrayList aSgroupList = GetChildrenOfType(AttachmentPointSgroup.OTYPE);
            if (aSgroupList != null)
            {
                foreach (AttachmentPointSgroup attachSgroup in aSgroupList)
                {
                    {
                        if (attachSgroup.LeavingGroupID - 64 == n)
                        {
                            return attachSgroup;
                        }
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// Test for leaving group
        /// </summary>
        /// <returns>bool</returns>
        public bool IsLeavingGroup()
        {
            return SuperatomClass.Equals(CLASS_LEAVINGGROUP);
        }


        public bool IsTerminalGroup()
        {
            if (IsLeavingGroup())
            {
                // Only one bond child is examined. Its end that is a child of this leaving group
                // is the atom whose attachment-point parent is tested.
                Bond sgBond = (Bond)GetChild(Bond.OTYPE);
                if (sgBond != null)
                {
                    Atom leavingAtom = null;
                    if (HasChild(sgBond.GetAtom(0)))
                    {
                        leavingAtom = sgBond.GetAtom(0);
                    }
                    else
                    {
                        leavingAtom = sgBond.GetAtom(1);
                    }
                    if (leavingAtom != null)
                    {
                        AttachmentPointSgroup ap = (AttachmentPointSgroup)leavingAtom.GetParent(AttachmentPointSgroup.OTYPE);
                        if (ap != null)
                        {
                            // Terminal means the point has Left or Right polarity and its parent
                            // sgroup is a sequence abbreviation.
                            if (ap.LeavingGroupPolarity.Equals(AttachmentPointSgroup.LeavingGroupPolarityEnum.Left) ||
                                ap.LeavingGroupPolarity.Equals(AttachmentPointSgroup.LeavingGroupPolarityEnum.Right))
                            {
                                Sgroup attachSgroup =
                                    (Sgroup)ap.GetParent(Sgroup.OTYPE);
                                if (attachSgroup != null && attachSgroup.IsSequenceAbbreviation())
                                {
                                    return true;
                                }
                            }
                        }
                    }
                }
            }
            return false;
        }

        // returns true if it was in the long form and is now in a short form.
        // for toggling in single structures - macro are uses the allow overlap toggle
        public bool TerminalShortForm()
        {
            // Shortens the terminal label of the leaving sgroup on the point: "NH\\s2" becomes "H"
            // for Left polarity and "COOH" becomes "OH" for Right. It returns true only when the
            // text was changed; any other text or polarity returns false.
            if (IsLeavingGroup())
            {
                Bond sgBond = (Bond)GetChild(Bond.OTYPE);
                if (sgBond != null)
                {
                    Atom leavingAtom = null;
                    if (HasChild(sgBond.GetAtom(0)))
                    {
                        leavingAtom = sgBond.GetAtom(0);
                    }
                    else
                    {
                        leavingAtom = sgBond.GetAtom(1);
                    }
                    if (leavingAtom != null)
                    {
                        AttachmentPointSgroup ap = (AttachmentPointSgroup)leavingAtom.GetParent(AttachmentPointSgroup.OTYPE);
                        if (ap != null)
                        {

                            // The sgroup whose Text is toggled is the leaving sgroup of the
                            // point's leaving atom, not necessarily this one.
                            Sgroup attachSgroup = ap.LeavingAtom.GetLeavingSgroupParent();
                            if (attachSgroup != null)
                            {
                                if (ap.LeavingGroupPolarity.Equals(AttachmentPointSgroup.LeavingGroupPolarityEnum.Left))
                                {
                                    if (attachSgroup.Text == "NH\\s2")
                                    {
                                        attachSgroup.Text = "H";
                                        return true;
                                    }
                                }
                                else if (ap.LeavingGroupPolarity.Equals(AttachmentPointSgroup.LeavingGroupPolarityEnum.Right))
                                {
                                    if (attachSgroup.Text == "COOH")
                                    {
                                        attachSgroup.Text = "OH";
                                        return true;
                                    }
                                }
                            }
                        }
                    }
                }
            }
            return false;
        }

        public bool TerminalLongForm()
        {
            // The inverse of TerminalShortForm, using the same lookup path: "H" becomes "NH\\s2"
            // for Left polarity and "OH" becomes "COOH" for Right. It returns true only when a
            // change was made.
            if (IsLeavingGroup())
            {
                Bond sgBond = (Bond)GetChild(Bond.OTYPE);
                if (sgBond != null)
                {
                    Atom leavingAtom = null;
                    if (HasChild(sgBond.GetAtom(0)))
                    {
                        leavingAtom = sgBond.GetAtom(0);
                    }
                    else
                    {
                        leavingAtom = sgBond.GetAtom(1);
                    }
                    if (leavingAtom != null)
                    {
                        AttachmentPointSgroup ap = (AttachmentPointSgroup)leavingAtom.GetParent(AttachmentPointSgroup.OTYPE);
                        if (ap != null)
                        {

                            Sgroup attachSgroup = ap.LeavingAtom.GetLeavingSgroupParent();
                            if (attachSgroup != null)
                            {
                                if (ap.LeavingGroupPolarity.Equals(AttachmentPointSgroup.LeavingGroupPolarityEnum.Left))
                                {
                                    if (attachSgroup.Text == "H")
                                    {
                                        attachSgroup.Text = "NH\\s2";
                                        return true;
                                    }
                                }
                                else if (ap.LeavingGroupPolarity.Equals(AttachmentPointSgroup.LeavingGroupPolarityEnum.Right))
                                {
                                    if (attachSgroup.Text == "OH")
                                    {
                                        attachSgroup.Text = "COOH";
                                        return true;
                                    }
                                }
                            }
                        }
                    }
                }
            }
            return false;
        }


        public bool IsNTerminal()
        {
            SequenceUnit unit = RelatedSeqUnit;
            // N-terminal means the related unit sits at index 0 of its sequence list. In a
            // one-unit sequence, both this and IsCTerminal return true.
            if (unit != null && unit.Sequence != null && unit.Sequence.SequenceList.IndexOf(unit) == 0)
                return true;
            return false;
        }

        public bool IsCTerminal()
        {
            SequenceUnit unit = RelatedSeqUnit;
            // C-terminal means the related unit is at the last index of its sequence list. A
            // missing unit or sequence gives false.
            if (unit != null && unit.Sequence != null && unit.Sequence.SequenceList.IndexOf(unit) == unit.Sequence.SequenceList.Count - 1)
                return true;
            return false;
        }

        public bool IsTerminalSequenceStructure()
        {
            // True for a sequence abbreviation whose left or right attachment point carries a
            // leaving atom that belongs to a leaving sgroup.
            if (!(IsSequenceAbbreviation()))
            {
                return false;
            }

            AttachmentPointSgroup apLeft = GetLeftAttachmentPointSgroup();
            if ((apLeft != null) && (apLeft.LeavingAtom != null) && (apLeft.LeavingAtom.GetLeavingSgroupParent() != null))
            {
                return true;
            }

            AttachmentPointSgroup apRight = GetRightAttachmentPointSgroup();
            if ((apRight != null) && (apRight.LeavingAtom != null) && (apRight.LeavingAtom.GetLeavingSgroupParent() != null))
            {
                return true;
            }

			return false;
        }
		
		public bool IsSequenceLeftOpen()
		{
			// Point 1 counts as open when it has no partner atom (AtomCount of 1 or less) or its
			// partner belongs to a leaving sgroup. A group without point 1 returns false.
			AttachmentPointSgroup apLeft = GetNthAttachSgroup(1);
			if (apLeft != null)
			{
				if (apLeft.AtomCount <= 1 || (apLeft.Atoms[1] as Atom).GetLeavingSgroupParent() != null)
				{
					return true;
				}
			}
			return false;
		}
		
		public bool IsSequenceRightOpen()
		{
			// The same test as IsSequenceLeftOpen, applied to attachment point 2.
			AttachmentPointSgroup apRight = GetNthAttachSgroup(2);
			if (apRight != null)
			{
				if (apRight.AtomCount <= 1 || (apRight.Atoms[1] as Atom).GetLeavingSgroupParent() != null)
				{
					return true;
				}
			}
			return false;
		}

        /// <summary>
        /// Better description would be, does this leaving group belong the a nucleotide, amino,  2 chars - 
        /// doesn't handle set that is independenet - added for leaving group removal
        /// </summary>
        /// <param name="checkForHydrogen"></param>
        /// <returns></returns>
        public bool IsInternalLeavingGroup(bool checkForHydrogen)
		{
            bool retval = false;

			// Requires the leaving group's inner atom to have at most one bond and, when
			// checkForHydrogen is set, a Type equal to 1. Its attachment point must have neither
			// Left nor Right polarity and must belong to a sequence abbreviation. This is the
			// complement of IsTerminalGroup's polarity test.
			if (IsLeavingGroup()) {
			    Bond sgBond = (Bond)GetChild(Bond.OTYPE);
			    if (sgBond != null) {
				    Atom leavingAtom = null;
				    if (HasChild(sgBond.GetAtom(0))) {
					    leavingAtom = sgBond.GetAtom(0);
				    } else {
					    leavingAtom = sgBond.GetAtom(1);
				    }
				    if (leavingAtom != null) {
					    if (leavingAtom.BondCount <= 1) {
						    if(!checkForHydrogen || (leavingAtom.Type == 1)) {
							    AttachmentPointSgroup ap = (AttachmentPointSgroup)leavingAtom.GetParent(AttachmentPointSgroup.OTYPE);
							    if (ap != null) {
								    if (!ap.LeavingGroupPolarity.Equals(AttachmentPointSgroup.LeavingGroupPolarityEnum.Left)
									    && !ap.LeavingGroupPolarity.Equals(AttachmentPointSgroup.LeavingGroupPolarityEnum.Right)) {
									    Sgroup attachSgroup = (Sgroup)ap.GetParent(Sgroup.OTYPE);
									    if (attachSgroup != null && attachSgroup.IsSequenceAbbreviation()) {
										    return true;
									    }
								    }
							    }
						    }
					    }
				    }
			    }
			}

			return retval;
		}



        
        #endregion
        #region Serialization
        
        public override object GetProperty(NodeProperty propertyName)
        {
            return base.GetProperty(propertyName); // changed from transform to match parent
        }

        //
        // Define the SgroupPropertyChanged event type.
        //
        public event SgroupPropertyChangedEventHandler SgroupPropertyChangedEvent;

        //
        // Wrap event invocations inside a protected virtual method
        // to allow derived classes to override the event invocation behavior.
        //
        protected virtual void OnSgroupPropertyChangedEvent(SgroupPropertyChangedEventArgs e)
        {
            // Invoke the event.
            if (SgroupPropertyChangedEvent != null)
                SgroupPropertyChangedEvent(this, e);
        }

        public override void SetProperty(NodeProperty propertyName, object value)
        {
            // For abbreviations, any property outside this list marks the group as changed.
            // Position, data coordinate, brackets, expanded and flipped state, colours, pen and
            // font settings do not.
            if (propertyName != PROP_PROPERTIES_CHANGED &&
                propertyName != XYZ &&
                propertyName != DATACOORD &&
                propertyName != BRACKETPOINTLIST1 &&
                propertyName != BRACKETPOINTLIST2 &&
                propertyName != BRACKETBONDS &&
                propertyName != EXPANDEDFLAG &&
                propertyName != ChemGraphicsObject.PEN_COLOR &&
                propertyName != ChemGraphicsObject.FILL_COLOR &&
                propertyName != ChemGraphicsObject.PEN_WIDTH &&
                propertyName != ChemGraphicsObject.COLOR &&
                propertyName != ChemGraphicsObject.FONT_NAME &&
                propertyName != ChemGraphicsObject.BOLD &&
                propertyName != ChemGraphicsObject.SIZE &&
                propertyName != ChemGraphicsObject.ITALIC &&
                propertyName != ChemGraphicsObject.UNDERLINE &&
                propertyName != FLIPPEDFLAG &&
                Type == TYPE_ABBREV)
            {
                sgroupchanged = true;
            }

            // convert from string
            if(propertyName == Sgroup.DATACOORD)
            {
                // A data coordinate given as a string is parsed into a Point3d. This path stores
                // the value and returns at once, so it skips AgeUp and the change event.
                if (value is string)
                {
                    value = Point3d.FromString(value as string);
                }
                base.SetProperty(propertyName, value);
                return;
            }
            if (propertyName == EXPANDEDFLAG)
            {
                // clear changed / new bits
                if (Convert.ToBoolean(value))
                {
                    // Expanding the group clears its changed marks. Setting the flag either way
                    // still ages every child atom and each of its bonds.
                    RemoveChangedMarks();
                }

                ArrayList atoms = GetChildrenOfType(Atom.OTYPE);
                if (atoms != null)
                {
                    // Use older approach then foreach in case of in class changes to atom.
                    for (int i = 0; i < atoms.Count; i++)
                    {
                        Atom atom = (Atom)atoms[i];
                        atom.AgeUp();

                        ArrayList bonds = atom.Bonds;

                        if (bonds != null)
                        {
                            // Use older approach then foreach in case of in class changes to bond.
                            for (int j = 0; j < bonds.Count; j++)
                            {
                                Bond bond = (Bond)bonds[j];
                                bond.AgeUp();
                            }
                        }
                    }
                }
            }
            else if (propertyName == DATATEXT)
            {
                if (value == null || (value is string && (value as string).Length <= 0))
                {
                    // Clearing the text of a data sgroup that is not internal and has a non-empty
                    // field description destroys the sgroup, and the value is never stored.
                    if (!(IsInternalData) && FieldDescription != string.Empty)
                    {
                        Destroy();
                        return;
                    }
                }
            }
            else if (propertyName == TYPE)
            {
                // all property methods are slow -- lets
                // cache the stringpool string
                if (value is string)
                {
                    // direct cache not stored in string pool
                    _type = value as string;
                }
                else
                {
                    // _type mirrors the TYPE value for fast reads; a non-string value clears the
                    // cache.
                    _type = null;
                }    
            }

            // The event fires only after base.SetProperty has stored the value, so handlers read
            // the new value. It fires only for type, subtype, bracket style, component order,
            // connectivity and multiplier.
            AgeUp();
            base.SetProperty(propertyName, value);

            if (SgroupPropertyChangedEvent != null)
            {
                if (propertyName == TYPE ||
                    propertyName == SUBTYPE ||
                    propertyName == BRACKETSTYLE ||
                    propertyName == COMPONENTORDER ||
                    propertyName == CONNECTIVITY ||
                    propertyName == MULTIPLE_GROUP_MULTIPLIER)
                {
                    SgroupPropertyChangedEventArgs e = new SgroupPropertyChangedEventArgs(propertyName);
                    SgroupPropertyChangedEvent(this, e);
                }
            }
        }

        #endregion
    }
}
