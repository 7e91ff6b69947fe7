/*
 * Extends Sgroup with helpers for sequence abbreviations laid out in wrapped lines, for
 * attachment-point entries, for fragment bookkeeping, and for teardown and template replacement.
 * The line-walking methods step from one abbreviation to its neighbour through GetAbbrevPrevious
 * or GetAbbrevAfter. IsReverseDirectionalSequence decides which of the two counts as backward.
 * Comparing DataCoord values between steps tells a move along the same line from a wrap to another
 * line. The attachment lookups scan this sgroup's AttachmentPointSgroup children, found with
 * GetChildrenOfType, and return null when nothing matches. MergeFragmentsOnContract and
 * SeparateFragmentsOnExpand rearrange the Fragment parents of the sgroup's atoms inside the node
 * tree. ReplaceAbbrevWithTemplate uses CenterAbbrevTo to place a scaled template copy where the
 * old abbreviation stood.
 */
using System;
using System.Security;
using System.Collections;
using System.ComponentModel;
using System.Diagnostics.Contracts;
using CALSARIX.Draw;
using CALSARIX.Draw.Nodes;
using CALSARIX.Draw.Utils;
using CALSARIX.Draw.Chemistry;

namespace CALSARIX.Draw.Chemistry
{
    /// <summary>
    /// represents S-group entry, which is a Molecule child
    /// </summary>
    public partial class Sgroup : ChemObject
    {
        /// <summary>
        /// Walks backward from this abbreviation until the walk jumps to an earlier line, then
        /// returns that line's first member through GetFirstOfCurrentLineSequence. It returns null
        /// when the walk ends, or when it moves right without dropping far enough in y.
        /// </summary>
        public Sgroup GetFirstOfPreviousLineSequence()
        {
            {
                Sgroup tmpSg = IsReverseDirectionalSequence(this) ? GetAbbrevAfter() : GetAbbrevPrevious(),
                prevSg = this;

                // The walk stops when there is no neighbour, when the neighbour is not a sequence
                // abbreviation, when a step returns the same node, or when the walk comes back to
                // the starting sgroup.
                while ((null != tmpSg) && (tmpSg.IsSequenceAbbreviation()) && (tmpSg != prevSg) && (tmpSg != this))
                {
                    Point3d tmpSgPos = tmpSg.DataCoord;
                    Point3d prevSgPos = prevSg.DataCoord;

                    // Example: prev at (100, 200) and tmpSg at (400, 150). Since 150 < 170 and 400
                    // > 100, tmpSg sits on the earlier line, so the search restarts from it.
                    if (tmpSgPos.y < prevSgPos.y - 30 && tmpSgPos.x > prevSgPos.x)
                    {
                        return tmpSg.GetFirstOfCurrentLineSequence();
                    }
                    // Example: tmpSg at (400, 190) against prev at (100, 200). Here 190 >= 170
                    // while x grew, which is a jump right with too small a y change, so no
                    // previous line is reported.
                    if (tmpSgPos.y >= prevSgPos.y - 30 && tmpSgPos.x > prevSgPos.x)
                    {
                        return null;
                    }

                    prevSg = tmpSg;
                    tmpSg = IsReverseDirectionalSequence(this) ? tmpSg.GetAbbrevAfter() : tmpSg.GetAbbrevPrevious();
                }
            }
            return null;
        }

        /// <summary>
        /// Walks backward while each step stays on the same line, and returns the last sgroup
        /// reached before the line breaks. If the first step already fails, it returns this sgroup.
        /// </summary>
        public Sgroup GetFirstOfCurrentLineSequence()
        {
            Sgroup current = IsReverseDirectionalSequence(this) ? GetAbbrevAfter() : GetAbbrevPrevious(),
            prev = this;

            while ((null != current) && (current.IsSequenceAbbreviation()) && (current != prev) && (current != this))
            {
                Point3d currentPos = current.DataCoord;
                Point3d prevPos = prev.DataCoord;

                // A step that is more than 30 below in y and also to the right is a wrap onto an
                // earlier line, so prev is the first element of this line.
                if (currentPos.y < prevPos.y - 30 && currentPos.x > prevPos.x)
                {
                    return prev;
                }
                // A backward step that moves right by more than 10 also ends the line. Example:
                // prev.x = 100 and current.x = 115, with 115 > 110, so prev is returned.
                if (currentPos.x > prevPos.x + 10)
                {
                    return prev;
                }

                prev = current;
                current = IsReverseDirectionalSequence(this) ? current.GetAbbrevAfter() : current.GetAbbrevPrevious();
            }
            return prev;
        }

        /// <summary>
        /// Mirror of GetFirstOfCurrentLineSequence. It walks forward, using the opposite neighbour
        /// call from the backward walk, and returns the last sgroup before the line breaks.
        /// </summary>
        public Sgroup GetLastOfCurrentLineSequence()
        {
            Sgroup current = IsReverseDirectionalSequence(this) ? GetAbbrevPrevious() : GetAbbrevAfter(),
            prev = this;

            while ((null != current) && (current.IsSequenceAbbreviation()) && (current != prev) && (current != this))
            {
                Point3d currentPos = current.DataCoord;
                Point3d prevPos = prev.DataCoord;

                // A forward step that goes more than 30 higher in y and also to the left is a wrap
                // onto the next line, so prev ends this line.
                if (currentPos.y > prevPos.y + 30 && currentPos.x < prevPos.x)
                {
                    return prev;
                }
                // To continue, each forward step must advance x by at least 10. Example: prev.x =
                // 100 and current.x = 108, with 108 < 110, so the walk stops and returns prev.
                if (currentPos.x < prevPos.x + 10)
                {
                    return prev;
                }

                prev = current;
                current = IsReverseDirectionalSequence(this) ? current.GetAbbrevPrevious() : current.GetAbbrevAfter();
            }
            return prev;
        }

        /// <summary>
        /// Walks forward to the first sgroup that starts the next line. It returns null when a
        /// leftward step does not rise by more than 50 in y, or when the walk ends.
        /// </summary>
        public Sgroup GetFirstOfNextLineSequence()
        {
            {
                Sgroup tmpSg = IsReverseDirectionalSequence(this) ? GetAbbrevPrevious() : GetAbbrevAfter(),
                prevSg = this;

                while ((null != tmpSg) && (tmpSg.IsSequenceAbbreviation()) && (tmpSg != prevSg) && (tmpSg != this))
                {
                    Point3d tmpSgPos = tmpSg.DataCoord;
                    Point3d prevSgPos = prevSg.DataCoord;

                    // Example: prev at (400, 100) and tmpSg at (50, 160). Since 160 > 150 and 50 <
                    // 400, tmpSg opens the next line and is returned directly.
                    if (tmpSgPos.y > prevSgPos.y + 50 && tmpSgPos.x < prevSgPos.x)
                    {
                        return tmpSg;
                    }
                    // A leftward move with a y change of at most 50 is not read as a line wrap, so
                    // the search gives up instead of walking further.
                    if (tmpSgPos.y <= prevSgPos.y + 50 && tmpSgPos.x < prevSgPos.x)
                    {
                        return null;
                    }

                    prevSg = tmpSg;
                    tmpSg = IsReverseDirectionalSequence(this) ? tmpSg.GetAbbrevPrevious() : tmpSg.GetAbbrevAfter();
                }
            }
            return null;
        }

        #region Molecule merge and split functions

        /// <summary>
        /// Gets  the attachment pt sgroup entry for
        /// the given attachment atom 
        /// </summary>
        public AttachmentPointSgroup GetAttachmentPointSgroup(Atom attachAtom)
        {
            // Entries are compared by reference, and the first child whose AttachmentAtom is
            // attachAtom wins. Any later duplicates are ignored.
            ArrayList children = GetChildrenOfType(AttachmentPointSgroup.OTYPE);
            if (children != null)
            {
                foreach (AttachmentPointSgroup attp in children)
                {
                    if (attp.AttachmentAtom == attachAtom)
                    {
                        return attp;
                    }
                }
            }
            return null;
        }


        /// <summary>
        /// Gets  the attachment pt sgroup entry for
        /// the given attachment atom anf leaving atom
        /// </summary>
        public static AttachmentPointSgroup GetAttachmentPointSgroupOfGivenAtom(Atom attachAtom, Atom leavingAtom)
        {
            // Unlike the instance overloads, this searches the attachment atom's own
            // AttachmentPointSgroup parents. It can therefore find the entry without knowing which
            // Sgroup owns it.
            ArrayList children = attachAtom.GetParentsOfType(AttachmentPointSgroup.OTYPE);
            if (children != null)
            {
                foreach (AttachmentPointSgroup attp in children)
                {
                    if (attp.AttachmentAtom == attachAtom && attp.LeavingAtom == leavingAtom)
                    {
                        return attp;
                    }
                }
            }
            return null;
        }


        /// <summary>
        /// Gets  the attachment pt sgroup entry with given
        /// leaving group ID
        /// </summary>
        public AttachmentPointSgroup GetAttachmentPointSgroup(int leavingGroupID)
        {
            ArrayList children = GetChildrenOfType(AttachmentPointSgroup.OTYPE);
            if (children != null)
            {
                foreach (AttachmentPointSgroup attp in children)
                {
                    if (attp.LeavingGroupID == leavingGroupID)
                    {
                        return attp;
                    }
                }
            }
            return null;
        }


        /// <summary>
        /// Gets  the attachment pt sgroup entry with given attachment 
        /// atom and leaving atom
        /// </summary>
        public AttachmentPointSgroup GetAttachmentPointSgroup(Atom attachAtom, Atom leavingAtom)
        {
            // A null leavingAtom here matches entries whose LeavingAtom is null, because the
            // comparison is by reference.
            ArrayList children = GetChildrenOfType(AttachmentPointSgroup.OTYPE);
            if (children != null)
            {
                foreach (AttachmentPointSgroup attp in children)
                {
                    if (attp.AttachmentAtom == attachAtom && attp.LeavingAtom == leavingAtom)
                    {
                        return attp;
                    }
                }
            }
            return null;
        }


        /// <summary>
        /// Gets  the attachment pt sgroup entry with given attachment 
        /// leaving atom
        /// </summary>
        private AttachmentPointSgroup GetAttachmentPointSgroupWithLeavingAtom(Atom leavingAtom)
        {
            ArrayList children = GetChildrenOfType(AttachmentPointSgroup.OTYPE);
            // Unlike the overload above, a null leavingAtom returns null at once instead of
            // matching entries without a leaving atom.
            if (children != null && leavingAtom != null)
            {
                foreach (AttachmentPointSgroup attp in children)
                {
                    if (attp.LeavingAtom == leavingAtom)
                    {
                        return attp;
                    }
                }
            }
            return null;
        }


        /// <summary>
        /// Gets  the first connection bond (polarity right or pair number 1)
        /// </summary>
        public Bond GetFirstConnectionBond()
        {
            Bond firstConnBond = null;
            ArrayList children = GetChildrenOfType(AttachmentPointSgroup.OTYPE);

            if (children != null)
            {
                for (int i = 0; i < children.Count; i++)
                {
                    AttachmentPointSgroup attp = (AttachmentPointSgroup)children[i];
                    // LeavingGroupID is an int, so 'A' compares as its character code 65.
                    if (attp.LeavingGroupID == 'A')
                    {
                        Atom attachAtom = attp.AttachmentAtom;
                        Atom leavingAtom = attp.LeavingAtom;
                        if (attachAtom != null && leavingAtom != null)
                        {
                            firstConnBond = attachAtom.GetBondTo(leavingAtom);
                        }
                        // The loop stops at the first 'A' entry even when one of its atoms is
                        // null. In that case the result stays null and later 'A' entries are not
                        // tried.
                        break;
                    }
                }
            }
            return firstConnBond;
        }

        /// <summary>
        /// Gets the second connection bond (polarity left or pair number 2)
        /// </summary>
        public Bond GetSecondConnectionBond()
        {
            Bond secondConnBond = null;
            ArrayList children = GetChildrenOfType(AttachmentPointSgroup.OTYPE);

            if (children != null)
            {
                for (int i = 0; i < children.Count; i++)
                {
                    AttachmentPointSgroup attp = (AttachmentPointSgroup)children[i];
                    if (attp.LeavingGroupID == 'B')
                    {
                        Atom attachAtom = attp.AttachmentAtom;
                        Atom leavingAtom = attp.LeavingAtom;
                        if (attachAtom != null && leavingAtom != null)
                        {
                            secondConnBond = attachAtom.GetBondTo(leavingAtom);
                        }
                        break;
                    }
                }
            }
            return secondConnBond;
        }


        /// <summary>
        /// Gets the Nth connection bond
        /// </summary>
        public Bond GetNthConnectionBond(int n)
        {
            Bond nthConnBond = null;
            ArrayList children = GetChildrenOfType(AttachmentPointSgroup.OTYPE);

            if (children != null)
            {
                for (int i = 0; i < children.Count; i++)
                {
                    AttachmentPointSgroup attp = (AttachmentPointSgroup)children[i];
                    // Maps IDs to 1-based positions by subtracting 64. 'A' (65) gives n = 1 and
                    // 'B' (66) gives n = 2, so GetNthConnectionBond(1) matches
                    // GetFirstConnectionBond.
                    if (attp.LeavingGroupID - 64 == n)
                    {
                        Atom attachAtom = attp.AttachmentAtom;
                        Atom leavingAtom = attp.LeavingAtom;
                        if (attachAtom != null && leavingAtom != null)
                        {
                            nthConnBond = attachAtom.GetBondTo(leavingAtom);
                        }
                        break;
                    }
                }
            }
            return nthConnBond;
        }


        /// <summary>
        /// Updates connectivity bond to the abbreviation label's needle
        /// </summary>
        public void UpdateConnectingBond()
        {
            // Collects every bond that leaves this sgroup. A bond is added as a child when one end
            // is an atom child of this sgroup and the other end is an atom that does not list this
            // sgroup among its Sgroup parents.
            ArrayList atoms = GetChildrenOfType(Atom.OTYPE);
            if (atoms != null)
            {
                for (int i = 0; i < atoms.Count; i++)
                {
                    Atom atom = (Atom)atoms[i];
                    ArrayList bonds = atom.Bonds;
                    if (bonds != null)
                    {
                        for (int j = 0; j < bonds.Count; j++)
                        {
                            Bond bond = (Bond)bonds[j];
                            Atom otherAtom = bond.GetOtherAtom(atom);
                            if (otherAtom != null)
                            {
                                ArrayList sgroups = otherAtom.GetParentsOfType(OTYPE);
                                // A null parent list means the other atom belongs to no Sgroup at
                                // all, so the bond crosses this sgroup's boundary.
                                if (sgroups == null || sgroups.IndexOf(this) < 0)
                                {
                                    // HasChild keeps repeated calls from adding the same bond
                                    // twice, including when both of its atoms are scanned.
                                    if (!HasChild(bond))
                                    {
                                        AddChild(bond);
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }


        /// <summary>
        /// Gets other nested multiple sgroup types
        /// </summary>
        public ArrayList GetNestedMultipleSgroups(Molecule molecule)
        {
            // Returns null, not an empty list, when no other TYPE_MULTI sgroup in the molecule has
            // all of its atoms among this sgroup's children.
            ArrayList sgroups = molecule.GetChildrenOfType(OTYPE);
            ArrayList foundSgroups = null;
            if (sgroups != null)
            {
                foreach (Sgroup sg in sgroups)
                {
                    if (sg != this && sg.Type == Sgroup.TYPE_MULTI)
                    {
                        ArrayList atom = sg.Atoms;
                        // IsParentOf returns false for a null atom list but true for an empty one,
                        // so a multiple sgroup with no atoms is always reported as nested.
                        if (IsParentOf(this, atom))
                        {
                            if (foundSgroups == null)
                            {
                                foundSgroups = new ArrayList();
                            }
                            foundSgroups.Add(sg);
                        }
                    }
                }
            }
            return foundSgroups;
        }

        /// <summary>
        /// Gets the if a given sgroup contains all the children
        /// </summary>
        private bool IsParentOf(Sgroup sgroup, ArrayList children)
        {
            if (children == null)
            {
                return false;
            }
            // One atom that is not a child of sgroup is enough to return false.
            foreach (Node node in children)
            {
                if (sgroup.HasChild(node) == false)
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Merges the fragments into one of the fragment
        /// </summary>
        public void MergeFragmentsOnContract()
        {
            // Does nothing unless this sgroup has a Fragment parent and at least one atom. That
            // fragment is the target that the other fragments are merged into.
            Fragment frag = GetParent(Fragment.OTYPE) as Fragment;
            if (frag != null && AtomCount > 0)
            {
                ArrayList atoms = Atoms;
                if (atoms != null)
                {
                    ArrayList sgFragments = null;
                    foreach (Atom atom in atoms)
                    {
                        // Each atom's Fragment parent is checked. Fragments other than the target
                        // are gathered once each, and only when they belong to the same molecule
                        // as the target.
                        Fragment frag1 = atom.GetParent(Fragment.OTYPE) as Fragment;
                        if (frag1 != null)
                        {
                            if (frag1 != frag)
                            {
                                if (frag1.Molecule != null)
                                {
                                    if (frag1.Molecule == frag.Molecule)
                                    {
                                        if (sgFragments == null)
                                        {
                                            sgFragments = new ArrayList();
                                        }
                                        if (!sgFragments.Contains(frag1))
                                        {
                                            sgFragments.Add(frag1);
                                        }
                                    }
                                }
                                else
                                {
                                    // A foreign fragment with no molecule is emptied and destroyed
                                    // here, not merged.
                                    frag1.RemoveAllChildren();
                                    frag1.Destroy();
                                }
                            }
                        }
                    }
                    if (sgFragments != null)
                    {
                        // The list is walked from the end, and each fragment is passed to
                        // Fragment.AddFragment with the target fragment as its first argument.
                        for (int i = sgFragments.Count - 1; i >= 0; i--)
                        {
                            Fragment frag2 = (Fragment)sgFragments[i];
                            Fragment.AddFragment(frag, frag2);
                        }
                    }
                }
            }
        }


        /// <summary>
        /// Separates the fragment into its disconnected parts
        /// </summary>
        public void SeparateFragmentsOnExpand()
        {
            // Splits the fragment around this sgroup's atoms into its connected pieces once the
            // abbreviation is expanded. Nothing changes when the atoms form one connected group.
            ArrayList atoms = Atoms;
            if (atoms != null)
            {
                Fragment sgFragment = GetParent(Fragment.OTYPE) as Fragment;
                // An enclosing fragment with no atoms ends the method. A missing fragment does
                // not, and in that case the sgroup children list at the end stays null.
                if (sgFragment != null && sgFragment.AtomCount <= 0)
                {
                    return;
                }

                Molecule mol = GetParent(Molecule.OTYPE) as Molecule;
                Hashtable atmToFragMap = new Hashtable();
                ArrayList formedFragments = new ArrayList();

                for (int i = 0; i < atoms.Count; i++)
                {
                    Atom atom = (Atom)atoms[i];
                    // Each atom without an entry in atmToFragMap seeds a new Fragment and a
                    // PropagateFragmentSearch from it. The number of fragments created decides
                    // whether a split happens.
                    if (atmToFragMap[atom] == null)
                    {
                        Fragment newFragment = new Fragment();
                        formedFragments.Add(newFragment);
                        Fragment.PropagateFragmentSearch(atom, newFragment, atmToFragMap, GetParent(Molecule.OTYPE) as Molecule);
                    }
                }

                // Zero or one new fragment means no split is needed. The new fragments are then
                // dropped without being added to the molecule.
                if (formedFragments.Count <= 1)
                {
                    return;
                }

                foreach (Fragment formedFrag in formedFragments)
                {
                    mol.AddChild(formedFrag);
                }

                ArrayList parentFragments = new ArrayList();
                foreach (Atom atom in atoms)
                {
                    ArrayList parents = atom.GetParentsOfType(Fragment.OTYPE);
                    // Only atoms with exactly two Fragment parents are handled: one newly formed
                    // fragment and one fragment that existed before.
                    if (parents.Count == 2)
                    {
                        Fragment newParent;
                        Fragment oldParent;
                        // Despite the names, newParent ends up as the pre-existing fragment and
                        // oldParent as the freshly formed one.
                        if (formedFragments.Contains(parents[0]))
                        {
                            newParent = (Fragment)parents[1];
                            oldParent = (Fragment)parents[0];
                        }
                        else
                        {
                            newParent = (Fragment)parents[0];
                            oldParent = (Fragment)parents[1];
                        }

                        if (newParent != null)
                        {
                            ArrayList parentTypes = newParent.ParentsTypes;
                            if (parentTypes != null)
                            {
                                foreach (NodeProperty parentType in parentTypes)
                                {
                                    ArrayList parentNodes = newParent.GetParentsOfType(parentType);
                                    if (parentNodes != null)
                                    {
                                        foreach (Node parentNode in parentNodes)
                                        {
                                            // The formed fragment is added under every
                                            // FragmentGroup, Fragment, Rgroup or
                                            // RgroupFragmentInfo parent of the pre-existing
                                            // fragment, so it takes that fragment's place in those
                                            // containers.
                                            if (parentNode is FragmentGroup || parentNode is Fragment
                                               || parentNode is Rgroup || parentNode is RgroupFragmentInfo)
                                            {
                                                parentNode.AddChild(oldParent);
                                            }
                                        }
                                    }
                                }
                            }

                            if (!parentFragments.Contains(newParent))
                            {
                                parentFragments.Add(newParent);
                            }
                        }
                    }
                }
                ArrayList children = null;
                if (sgFragment != null)
                {
                    children = sgFragment.GetChildrenOfType(OTYPE);
                    // Clone gives a separate ArrayList, so the Sgroup list passed to
                    // AddSgroupToFragment is not affected by the fragment destruction that
                    // follows.
                    children = children.Clone() as ArrayList;
                }
                if (parentFragments != null)
                {
                    // The pre-existing fragments are destroyed in reverse order of discovery, and
                    // only after their container links have been copied to the new fragments.
                    for (int i = parentFragments.Count - 1; i >= 0; i--)
                    {
                        ((Fragment)parentFragments[i]).GentleDestroy();
                    }
                }
                // The saved Sgroup children are then given to Fragment.AddSgroupToFragment
                // together with the molecule.
                Fragment.AddSgroupToFragment(children, GetParent(Molecule.OTYPE) as Molecule);
            }
        }
        #endregion


        #region Sequence abbreviation spouting functions


        /// <summary>
        /// Gets attachment groups by polarity
        /// </summary>
        public ArrayList GetAttachGroupsInDirection(AttachmentPointSgroup.LeavingGroupPolarityEnum polarity)
        {
            // Returns null, not an empty list, when no attachment entry has the requested
            // polarity.
            ArrayList freeGroups = null;
            ArrayList explicitGroups = GetChildrenOfType(AttachmentPointSgroup.OTYPE);
            if (explicitGroups != null && explicitGroups.Count > 0)
            {
                foreach (AttachmentPointSgroup explicitGrp in explicitGroups)
                {
                    if (explicitGrp.LeavingGroupPolarity == polarity)
                    {
                        if (freeGroups == null)
                        {
                            freeGroups = new ArrayList();
                        }
                        freeGroups.Add(explicitGrp);
                    }
                }
            }
            return freeGroups;
        }


        /// <summary>
        /// Gets right attachment pt sgroup
        /// </summary>
        public AttachmentPointSgroup GetRightAttachmentPointSgroup()
        {
            AttachmentPointSgroup freeAttpSgroup = null;
            // Only the first Right-polarity entry in child order is returned, even if several
            // exist.
            ArrayList freeGroups = GetAttachGroupsInDirection(AttachmentPointSgroup.LeavingGroupPolarityEnum.Right);
                        
            if (freeGroups != null && freeGroups.Count > 0)
            {
                freeAttpSgroup = freeGroups[0] as AttachmentPointSgroup;
            }
            return freeAttpSgroup;
        }


        /// <summary>
        /// Gets left attachment pt sgroup
        /// </summary>
        public AttachmentPointSgroup GetLeftAttachmentPointSgroup()
        {
            AttachmentPointSgroup freeAttpSgroup = null;
            ArrayList freeGroups = GetAttachGroupsInDirection(AttachmentPointSgroup.LeavingGroupPolarityEnum.Left);

            if (freeGroups != null && freeGroups.Count > 0)
            {
                freeAttpSgroup = freeGroups[0] as AttachmentPointSgroup;
            }
            return freeAttpSgroup;
        }

        #region public AttachmentPointSgroup GetAttachmentPointSgroup_B()
        /// <summary>
        /// Gets attachment pt sgroup 'B'
        /// </summary>
        public AttachmentPointSgroup GetAttachmentPointSgroup_B()
        {
            AttachmentPointSgroup freeAttpSgroup = null;
            // This uses Right polarity, so it returns the same entry as
            // GetRightAttachmentPointSgroup.
            ArrayList freeGroups = GetAttachGroupsInDirection(AttachmentPointSgroup.LeavingGroupPolarityEnum.Right);

            if (freeGroups != null && freeGroups.Count > 0)
            {
                freeAttpSgroup = freeGroups[0] as AttachmentPointSgroup;
            }
            return freeAttpSgroup;
        }
        #endregion


        #region public AttachmentPointSgroup GetAttachmentPointSgroup_A()
        /// <summary>
        /// Gets attachment pt sgroup 'A'
        /// </summary>
        public AttachmentPointSgroup GetAttachmentPointSgroup_A()
        {
            AttachmentPointSgroup freeAttpSgroup = null;
            // This uses Left polarity, so it returns the same entry as
            // GetLeftAttachmentPointSgroup.
            ArrayList freeGroups = GetAttachGroupsInDirection(AttachmentPointSgroup.LeavingGroupPolarityEnum.Left);

            if (freeGroups != null && freeGroups.Count > 0)
            {
                freeAttpSgroup = freeGroups[0] as AttachmentPointSgroup;
            }
            return freeAttpSgroup;
        }
        #endregion


        /// <summary>
        /// Gets the attachment point sgroup on the right based on x coordinate
        /// </summary>
        public AttachmentPointSgroup GetAttachmentPointSgroupOnRight()
        {
            // Picks the Left or Right entry whose leaving atom has the largest x. Example: leaving
            // atoms at x = 10, 40 and 25 give the entry at 40, and ties keep the earlier entry
            // because the comparison is strict.
            ArrayList attpSgroups = GetChildrenOfType(AttachmentPointSgroup.OTYPE);
            if (attpSgroups != null && attpSgroups.Count > 0)
            {
                AttachmentPointSgroup freeAttpSgroup = null;
                double tmpX = Double.MinValue;
                foreach (AttachmentPointSgroup attp in attpSgroups)
                {
                    if (attp.LeavingGroupPolarity == AttachmentPointSgroup.LeavingGroupPolarityEnum.Left ||
                       attp.LeavingGroupPolarity == AttachmentPointSgroup.LeavingGroupPolarityEnum.Right)
                    {
                        Atom leavingAtom = attp.LeavingAtom;
                        // With no leaving atom, the attachment atom's x is used instead, but only
                        // when this sgroup has more than one atom. Otherwise the entry is skipped.
                        if (leavingAtom == null && AtomCount > 1)
                        {
                            leavingAtom = attp.AttachmentAtom;
                        }
                        if (leavingAtom != null)
                        {
                            // The first usable entry is always taken, so the starting value of
                            // tmpX never decides the result.
                            if (freeAttpSgroup == null)
                            {
                                freeAttpSgroup = attp;
                                tmpX = leavingAtom.Xyz.x;
                            }
                            else if (tmpX < leavingAtom.Xyz.x)
                            {
                                freeAttpSgroup = attp;
                                tmpX = leavingAtom.Xyz.x;
                            }
                        }
                    }
                }
                return freeAttpSgroup;
            }
            return null;
        }


        /// <summary>
        /// Gets attachment point sgroup on the left
        /// </summary>
        public AttachmentPointSgroup GetAttachmentPointSgroupOnLeft()
        {
            ArrayList attpSgroups = GetChildrenOfType(AttachmentPointSgroup.OTYPE);
            if (attpSgroups != null && attpSgroups.Count > 0)
            {
                AttachmentPointSgroup freeAttpSgroup = null;
                // Same selection as GetAttachmentPointSgroupOnRight, but keeping the smallest x.
                double tmpX = Double.MaxValue;
                foreach (AttachmentPointSgroup attp in attpSgroups)
                {
                    if (attp.LeavingGroupPolarity == AttachmentPointSgroup.LeavingGroupPolarityEnum.Left ||
                       attp.LeavingGroupPolarity == AttachmentPointSgroup.LeavingGroupPolarityEnum.Right)
                    {
                        Atom leavingAtom = attp.LeavingAtom;
                        if (leavingAtom == null && AtomCount > 1)
                        {
                            leavingAtom = attp.AttachmentAtom;
                        }
                        if (leavingAtom != null)
                        {
                            if (freeAttpSgroup == null)
                            {
                                freeAttpSgroup = attp;
                                tmpX = leavingAtom.Xyz.x;
                            }
                            else if (tmpX > leavingAtom.Xyz.x)
                            {
                                freeAttpSgroup = attp;
                                tmpX = leavingAtom.Xyz.x;
                            }
                        }
                    }
                }
                return freeAttpSgroup;
            }
            return null;
        }


        /// <summary>
        /// Gets attachment pt sgroup with specified polarity
        /// </summary>
        public AttachmentPointSgroup GetFreeAttachGroupWithPolarity(AttachmentPointSgroup.LeavingGroupPolarityEnum pol)
        {
            // Returns the first free entry in the order given by GetFreeAttachmentGroups whose
            // polarity equals pol, or null.
            ArrayList freeGroups = GetFreeAttachmentGroups();
            if (freeGroups != null)
            {
                foreach (AttachmentPointSgroup freeGrp in freeGroups)
                {
                    if (freeGrp.LeavingGroupPolarity == pol)
                    {
                        return freeGrp;
                    }
                }
            }
            return null;
        }


        /// <summary>
        /// Gets  the attachment pt sgroup with direction matched to the point specified
        /// </summary>
        public AttachmentPointSgroup GetFreeAttachGroupWithDirectionMatch(Point3d pos)
        {
            ArrayList freeGroups = GetFreeAttachmentGroups();
            if (freeGroups != null)
            {
                AttachmentPointSgroup freeAttpSgroup = null;
                // vec comes from Point3d.Vector(DataCoord, pos), and the signs of its components
                // choose the matching polarity.
                Point3d vec = CALSARIX.Draw.Utils.Point3d.Vector(DataCoord, pos);
                foreach (AttachmentPointSgroup freeGrp in freeGroups)
                {
                    // Right or Left is taken only while nothing has been chosen yet. A Cross entry
                    // replaces any earlier choice whenever |vec.y| exceeds |vec.x|. Example: vec =
                    // (1, 5) selects a Cross entry, while vec = (5, 1) selects the first Right
                    // entry.
                    if (freeAttpSgroup == null && freeGrp.LeavingGroupPolarity == AttachmentPointSgroup.LeavingGroupPolarityEnum.Right
                        && vec.x >= 0)
                    {
                        freeAttpSgroup = freeGrp;
                    }
                    else if (freeAttpSgroup == null && freeGrp.LeavingGroupPolarity == AttachmentPointSgroup.LeavingGroupPolarityEnum.Left
                        && vec.x < 0)
                    {
                        freeAttpSgroup = freeGrp;
                    }
                    else if (freeGrp.LeavingGroupPolarity == AttachmentPointSgroup.LeavingGroupPolarityEnum.Cross
                             && vec.y > vec.x && vec.y > -vec.x)
                    {
                        freeAttpSgroup = freeGrp;
                    }
                    else if (freeGrp.LeavingGroupPolarity == AttachmentPointSgroup.LeavingGroupPolarityEnum.Cross
                             && vec.y < vec.x && vec.y < -vec.x)
                    {
                        freeAttpSgroup = freeGrp;
                    }
                }
                return freeAttpSgroup;
            }
            return null;
        }


        /// <summary>
        /// Gets the free attachment group with the lowest leaving group ID
        /// </summary>
        public AttachmentPointSgroup GetFreeAttachGroupWithLowestNum()
        {
            ArrayList freeGroups = GetFreeAttachmentGroups();
            if (freeGroups != null)
            {
                AttachmentPointSgroup freeAttpSgroup = null;
                foreach (AttachmentPointSgroup freeGrp in freeGroups)
                {
                    // Keeps the smallest LeavingGroupID. Equal IDs keep the entry seen first
                    // because the comparison is strict.
                    if (freeAttpSgroup == null
                        || freeAttpSgroup.LeavingGroupID > freeGrp.LeavingGroupID)
                    {
                        freeAttpSgroup = freeGrp;
                    }
                }
                return freeAttpSgroup;
            }
            return null;
        }


        /// <summary>
        /// Gets the free attachment groups
        /// </summary>
        public ArrayList GetFreeAttachmentGroups()
        {
            // An entry counts as free when it has at most one atom. With more atoms, it counts as
            // free only when its second atom has a leaving-sgroup parent.
            ArrayList children = GetChildrenOfType(AttachmentPointSgroup.OTYPE);
            ArrayList freeGroups = null;
            if (children != null)
            {
                foreach (AttachmentPointSgroup attpSgroup in children)
                {
                    if (attpSgroup.AtomCount > 1)
                    {
                        if (((Atom)attpSgroup.Atoms[1]).GetLeavingSgroupParent() != null)
                        {
                            if (freeGroups == null)
                            {
                                freeGroups = new ArrayList();
                            }
                            freeGroups.Add(attpSgroup);
                        }
                    }
                    else
                    {
                        if (freeGroups == null)
                        {
                            freeGroups = new ArrayList();
                        }
                        freeGroups.Add(attpSgroup);
                    }
                }
            }
            return freeGroups;
        }


        /// <summary>
        /// Checks if sequence can be spouted with more connections
        /// </summary>
        public bool SequenceCanBeSpouted()
        {
            ArrayList freeGroups = GetFreeAttachmentGroups();
            return (freeGroups != null && freeGroups.Count > 0);
        }


        /// <summary>
        /// Gets empty attachment groups
        /// </summary>
        public ArrayList GetEmptyAttachmentGroups()
        {
            ArrayList children = GetChildrenOfType(AttachmentPointSgroup.OTYPE);
            ArrayList emptyGroups = null;
            if (children != null)
            {
                foreach (AttachmentPointSgroup attpSgroup in children)
                {
                    // Entries with zero or one atom are the same ones GetFreeAttachmentGroups
                    // treats as free without further checks, so every empty entry is also free.
                    if (attpSgroup.AtomCount <= 1)
                    {
                        if (emptyGroups == null)
                        {
                            emptyGroups = new ArrayList();
                        }
                        emptyGroups.Add(attpSgroup);
                    }
                }
            }
            return emptyGroups;
        }

        #endregion


        /// <summary>
        /// destroy this sgroup properly
        /// </summary>
        public override void Destroy()
        {
            // LockParentsAndChildren stops re-entry. If destroying a child calls back into this
            // Destroy while the flag is set, that call returns at once.
            if (LockParentsAndChildren)
            {
                return;
            }
            LockParentsAndChildren = true;

            ArrayList atoms = GetChildrenOfType(Atom.OTYPE);
            // A collapsed abbreviation (TYPE_ABBREV with ExpandedFlag false) destroys its atoms.
            // Any other sgroup destroys only its attachment-point entries and keeps its atoms.
            if (atoms != null && TYPE_ABBREV.Equals(Type) && ExpandedFlag == false)
            {
                for (int i = atoms.Count - 1; i >= 0; i--)
                {
                    Atom atm = (Atom)atoms[i];
                    if (atm != null)
                    {
                        atm.Destroy();
                    }
                }
            }
            else
            {
                ArrayList children = GetChildrenOfType(AttachmentPointSgroup.OTYPE);
                if (children != null)
                {
                    for (int i = children.Count - 1; i >= 0; i--)
                    {
                        // The index is checked again on each pass because a previous Destroy call
                        // may have shortened the list.
                        if (i < children.Count)
                        {
                            AttachmentPointSgroup attpSgp = (AttachmentPointSgroup)children[i];
                            if (attpSgp != null)
                            {
                                attpSgp.Destroy();
                            }
                        }
                    }
                }
            }
            // TagData parents are destroyed from last to first, so removing one does not shift the
            // indices still to be visited.
            ArrayList data = GetParentsOfType(TagData.OTYPE);
            if (data != null)
            {
                for (int i = data.Count - 1; i >= 0; i--)
                {
                    TagData frms = (TagData)data[i];
                    if (frms != null)
                    {
                        frms.Destroy();
                    }
                }
            }

            // remove empty data supergroups
            ArrayList subSgroups = GetChildrenOfType(Sgroup.OTYPE);
            if (subSgroups != null)
            {
                for (int i = subSgroups.Count - 1; i >= 0; i--)
                {
                    Sgroup subSg = subSgroups[i] as Sgroup;
                    if (subSg.Type == TYPE_DATA)
                    {
                        // Only TYPE_DATA sub-sgroups with no children are destroyed. Data sgroups
                        // that still hold nodes are kept.
                        if (subSg.Children == null || subSg.Children.Count <= 0)
                        {
                            subSg.Destroy();
                        }
                    }
                }
            }
            // The lock is released before base.Destroy, so the base teardown runs with the flag
            // clear.
            LockParentsAndChildren = false;
            base.Destroy();
        }


        /// <summary>
        /// Destroy the supergp and its child attachment point
        /// </summary>
        public void GentleDestroy()
        {
            // remove sgroup attachment point entries
            ArrayList children = GetChildrenOfType(AttachmentPointSgroup.OTYPE);
            // Unlike Destroy, this takes no lock and leaves atoms, TagData parents and data
            // sub-sgroups in place. Calling base.Destroy directly skips this class's override.
            if (children != null)
            {
                for (int i = children.Count - 1; i >= 0; i--)
                {
                    AttachmentPointSgroup attpSgp = (AttachmentPointSgroup)children[i];
                    if (attpSgp != null)
                    {
                        attpSgp.Destroy(); // clean parents and children before actually destroying it
                    }
                }
            }
            // remove myself from parent and calls corresponding visitor
            base.Destroy();
        }


        /// <summary>
        /// Replaces abbreviations sgroup with supplied template
        /// </summary>
        internal static Sgroup ReplaceAbbrevWithTemplate(Sgroup sgroup, Molecule template, Molecule currentMol, double bondLength)
        {
            // A null currentMol returns the original sgroup unchanged. The template itself is
            // never modified, because all work happens on its copy.
            if (currentMol != null)
            {
                Molecule txMole = template.Copy;

                txMole.FindRings(true);

                txMole.PTableHolder = currentMol.PTableHolder;

                // get the bndlength based on the curr average value which depends on zoom factor
                bondLength = (bondLength > 0) ? bondLength : currentMol.AverageBondLength;

                // scale template according to current zoom factor
                if (bondLength > 0)
                {
                    // Rescales so that the template's average bond matches the target. Example:
                    // template average 1.5 and bondLength 30 give a factor of 20. No scaling
                    // happens when bondLength is still 0 or less after the fallback.
                    txMole.PrivateScale(bondLength / template.AverageBondLength);
                }

                // If AddMolecule returns null, or the new molecule has no main abbreviation, the
                // original sgroup is returned.
                Molecule newMol = currentMol.AddMolecule(txMole);
                if (newMol != null)
                {
                    newMol.PTableHolder = currentMol.PTableHolder;

                    Point3d position = sgroup.DataCoord;
                    // Centring happens before the rotation below, so the half-turn pivots on the
                    // point where the old abbreviation stood.
                    CenterAbbrevTo(newMol, position.x, position.y);

                    Sgroup modifiedSgroup = newMol.GetMainAbbrev();
                    if (modifiedSgroup != null)
                    {
                        // normalise the sequence type for supported groups
                        if (IsReverseDirectionalSequence(sgroup, bondLength) && !IsReverseDirectionalSequence(modifiedSgroup, bondLength))
                        {
                            // Rotates by half a turn (π radians) so the new abbreviation has the
                            // same reverse direction as the one it replaces.
                            newMol.Rotate(modifiedSgroup.DataCoord, 3.141592654);
                        }

                        modifiedSgroup.Text = sgroup.Text;
                        modifiedSgroup.DisplayName = sgroup.DisplayName;
                        modifiedSgroup.ThreeLetterDisplay = sgroup.ThreeLetterDisplay;
                        modifiedSgroup.SequenceID = sgroup.SequenceID;
                        modifiedSgroup.PenColor = sgroup.PenColor;
                        modifiedSgroup.CopyFont(sgroup);
                        modifiedSgroup.RemoveBracketsInfo();

                        // apply flagged flag
                        if (sgroup.FlippedFlag)
                        {
                            modifiedSgroup.FlipSequenceAbbrev();
                            // The flip has already been applied to the replacement, so the flag on
                            // the old sgroup is cleared.
                            sgroup.FlippedFlag = false; // once flipped above the folp flag
                            //is not needed any more saving space
                        }

                        // apply side chain info
                        if (sgroup.IsSideChain)
                        {
                            modifiedSgroup.IsSideChain = sgroup.IsSideChain;
                            modifiedSgroup.SideChainOrientation = sgroup.SideChainOrientation;
                        }

                        // check if abbrev is attached to frag by fragment,
                        // if yes, don't remove otherwise remove
                        ArrayList frags = sgroup.GetParentsOfType(Fragment.OTYPE);
                        if (frags != null)
                        {
                            for (int i = frags.Count - 1; i >= 0; i--)
                            {
                                Fragment frag = (Fragment)frags[i];
                                // Fragment parents that are not children of currentMol are
                                // unlinked from the old sgroup before it is replaced.
                                if (currentMol.HasChild(frag) == false)
                                {
                                    sgroup.RemoveParent(frag);
                                }
                            }
                        }
                        // The replacement's changed flag is cleared after the swap, so the copied
                        // properties are not reported as a fresh edit.
                        sgroup.ReplaceWithOtherAbbreviation(modifiedSgroup);
                        modifiedSgroup.ClearSgroupChangedFlagExplicitely();
                        return modifiedSgroup;
                    }
                }
            }
            return sgroup;
        }


        #region Sgroud center functions

        /// <summary>
        /// Centers a sequence abbrev
        /// </summary>
        internal static void CenterAbbrevTo(Molecule toCenter, double x, double y)
        {
            Sgroup modSgroup = toCenter.GetMainAbbrev();
            if (modSgroup != null)
            {
                Point3d sp = modSgroup.DataCoord;
                // Moves the whole molecule so that its main abbreviation lands on (x, y). Example:
                // DataCoord (10, 20) and target (50, 5) give a shift of (40, -15).
                toCenter.Translate(x - sp.x, y - sp.y);
            }
        }


        /// <summary>
        /// Centers a sequence abbrev
        /// </summary>
        internal static void CenterAbbrevTo(Sgroup abbrevToCenter, double x, double y)
        {
            // This overload translates only the given sgroup, not the molecule that holds it. A
            // null sgroup is ignored.
            if (abbrevToCenter != null)
            {
                Point3d dataCoord = abbrevToCenter.DataCoord;
                abbrevToCenter.Translate(x - dataCoord.x, y - dataCoord.y);
            }
        }

        #endregion
    }

}
