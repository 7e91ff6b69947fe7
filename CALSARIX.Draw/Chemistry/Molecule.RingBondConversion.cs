/*
 * Rewrites the molecule's atom and bond graph for two jobs: expanding a multiple-group Sgroup into
 * explicit repeated atoms, and converting ring bonds that point at a ring atom.
 * CreateAndConnectNewAtomsForMultGroup builds the extra copies, uses IsLinear to choose between
 * chaining them head to tail or hanging each off the same outside neighbours, and hands the end
 * bonds to ConnectNewAtoms. It gathers new atoms and bonds in per-fragment tables and attaches
 * them to the molecule and fragments only at the end. ConvertRingBond either delegates to the
 * 1:any/1:all conversion or, for Markush bonds, builds R-group atoms and logic items.
 * FindRingBonds supplies the bonds for both paths, and the destroy helpers clear children or
 * stereo flags.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

using CALSARIX.Draw.Chemistry.IO;
using CALSARIX.Draw.Nodes;
using CALSARIX.Draw.Utils;

namespace CALSARIX.Draw.Chemistry
{
    /// <summary>
    /// Molecule is the core of ChemNG. It defines a molecule (a collection of atoms,
    /// bonds and sgroups.
    /// Molecule is an implementation of the IStructureHandle interface, which provides
    /// methods for data import and export with most of the
    /// chemistry software/API in a consistent way.
    /// </summary>
    public partial class Molecule : ChemObject, IStructureHandle
    {
        /// <summary>
        /// Expands a multiple group whose multiplier is N by adding N - 1 copies of the group atoms
        /// (sAtoms) and of its inner bonds (sBonds). Each copy is then wired to the rest of the
        /// molecule through the group's crossing bonds (cBonds). The new objects are added to the
        /// molecule, to the enclosing Sgroups and to the fragments that held the originals.
        /// </summary>
        private void CreateAndConnectNewAtomsForMultGroup(Sgroup sgroup, ArrayList sAtoms, ArrayList sBonds, ArrayList cBonds)
        {
            // firstAtom and lastAtom are the group atoms at the inside ends of the first and last
            // crossing bonds. firstBond and lastBond are those crossing bonds. All four stay null
            // when cBonds is null.
            Atom firstAtom = null;
            Atom lastAtom = null;
            Bond firstBond = null;
            Bond lastBond = null;

            if (cBonds != null)
            {
                // The first crossing bond fills the first pair, and every later one overwrites the
                // last pair. With three crossing bonds, only the first and the third are used.
                for (int i = 0; i < cBonds.Count; i++)
                {
                    Bond crossBond = (Bond)cBonds[i];
                    Atom thisAtom = crossBond.GetAtom(0);

                    if (firstAtom == null)
                    {
                        // Atom 0 of a crossing bond may lie outside the group. In that case atom 1
                        // is taken as the inside end.
                        if (sAtoms != null && sAtoms.IndexOf(thisAtom) < 0)
                        {
                            firstAtom = crossBond.GetAtom(1);
                        }
                        else
                        {
                            firstAtom = thisAtom;
                        }

                        firstBond = crossBond;
                    }
                    else
                    {
                        if (sAtoms != null && sAtoms.IndexOf(thisAtom) < 0)
                        {
                            lastAtom = crossBond.GetAtom(1);
                        }
                        else
                        {
                            lastAtom = thisAtom;
                        }

                        lastBond = crossBond;
                    }
                }

                if (firstAtom != null && lastAtom != null)
                {
                    // Swaps the pairs so that firstAtom comes before lastAtom in sAtoms. The copy
                    // loop then meets a copy's first atom before its last atom, so in linear mode
                    // newLastAtom still holds the previous copy's last atom when the chaining bond
                    // is made.
                    if (sAtoms.IndexOf(firstAtom) > sAtoms.IndexOf(lastAtom))
                    {
                        Atom temp = firstAtom;
                        firstAtom = lastAtom;
                        lastAtom = temp;

                        Bond tempBond = firstBond;
                        firstBond = lastBond;
                        lastBond = tempBond;
                    }
                }
            }

            Atom newFirstAtom = null;
            Atom newLastAtom = null;
            ArrayList newAtoms = new ArrayList();
            ArrayList newBonds = new ArrayList();
            ArrayList fragAtoms = new ArrayList();
            // abbrAtoms holds the abbreviation Sgroups found inside the group. The two hashtables
            // map each original fragment to the new atoms or new bonds that must join it once
            // every copy is built.
            ArrayList abbrAtoms = sgroup.GetIncludedAbbreviation();
            Hashtable fragRecordAtom = new Hashtable();
            Hashtable fragRecordBond = new Hashtable();
            // The original atoms count as the first repeat, so the loop below runs multiplier - 1
            // times. A multiplier of 3 makes two copies, and a multiplier of 1 or less makes none.
            int multGroup = sgroup.MultGroupMultiplier;
            // Computed once from the bracket geometry, before any atoms or bonds are added.
            var isLinear = IsLinear(sgroup);

            for (int i = 0; i < multGroup - 1; i++)
            {
                if (sAtoms != null)
                {
                    // For this copy, tempAbbrAtoms holds one new abbreviation Sgroup per entry of
                    // abbrAtoms, at the same position as that entry.
                    ArrayList tempAbbrAtoms = null;

                    if (abbrAtoms != null)
                    {
                        if (tempAbbrAtoms != null)
                        {
                            tempAbbrAtoms.Clear();
                        }
                        else
                        {
                            tempAbbrAtoms = new ArrayList();
                        }

                        foreach (Sgroup parentAbbrGroup in abbrAtoms)
                        {
                            // The new abbreviation group takes its type, text and expanded flag
                            // from the original. Its atoms are added further down, as each atom
                            // copy is made.
                            Sgroup newParentAbbrGroup = new Sgroup();
                            newParentAbbrGroup.Type = parentAbbrGroup.Type;
                            newParentAbbrGroup.Text = parentAbbrGroup.Text;
                            newParentAbbrGroup.ExpandedFlag = parentAbbrGroup.ExpandedFlag;

                            Fragment fragFromAbbr2 = parentAbbrGroup.GetParent(Fragment.OTYPE) as Fragment;
                            if (fragFromAbbr2 != null)
                            {
                                fragFromAbbr2.AddChild(newParentAbbrGroup);
                            }

                            tempAbbrAtoms.Add(newParentAbbrGroup);
                            fragAtoms.Add(newParentAbbrGroup); //add abbrevs
                        }
                    }

                    for (int j = 0, fAtomCount = sAtoms.Count; j < fAtomCount; j++)
                    {
                        Atom thisAtom = (Atom)sAtoms[j];
                        // One new atom is built from each original group atom, in sAtoms order.
                        Atom newAtom = new Atom(thisAtom);

                        Fragment fragFromAtom = thisAtom.GetParent(Fragment.OTYPE) as Fragment;

                        if (fragFromAtom != null)
                        {
                            // Collects the new atom under the original atom's fragment. The whole
                            // list is attached after the loops end.
                            object newFragAtom = fragRecordAtom[fragFromAtom];

                            if (newFragAtom == null)
                            {
                                newFragAtom = new ArrayList();
                            }

                            (newFragAtom as ArrayList).Add(newAtom);
                            fragRecordAtom[fragFromAtom] = newFragAtom;
                        }

                        if (abbrAtoms != null)
                        {
                            foreach (Sgroup parentAbbrGroup in abbrAtoms)
                            {
                                if (parentAbbrGroup.HasChild(thisAtom))
                                {
                                    // Finds the new abbreviation group through the original
                                    // group's position in abbrAtoms. This relies on tempAbbrAtoms
                                    // having been filled in the same order.
                                    Sgroup newParentAbbrGroup = tempAbbrAtoms[abbrAtoms.IndexOf(parentAbbrGroup)] as Sgroup;
                                    if (newParentAbbrGroup != null)
                                    {
                                        newParentAbbrGroup.AddChild(newAtom);
                                    }
                                }
                            }
                        }

                        if (thisAtom == firstAtom)
                        {
                            // The first copy's first atom is only remembered here. Its bond to the
                            // outside atom is made later, in ConnectNewAtoms.
                            if (newFirstAtom == null)
                            {
                                newFirstAtom = newAtom;
                            }
                            else if (isLinear)
                            {
                                // Linear case: newLastAtom still holds the previous copy's last
                                // atom, so this bond chains the copies head to tail. It uses the
                                // order and stereo of lastBond.
                                if (newLastAtom != null)
                                {
                                    Bond newBond = new Bond(lastBond.Order, lastBond.Stereo);
                                    newBond.AddChild(newLastAtom);
                                    newBond.AddChild(newAtom);

                                    // The new bond is filed under the fragment of lastBond, which
                                    // is not necessarily the fragment of the atom.
                                    fragFromAtom = lastBond.GetParent(Fragment.OTYPE) as Fragment;
                                    if (fragFromAtom != null)
                                    {
                                        object newFragBond = fragRecordBond[fragFromAtom];

                                        if (newFragBond == null)
                                        {
                                            newFragBond = new ArrayList();
                                        }

                                        (newFragBond as ArrayList).Add(newBond);
                                        fragRecordBond[fragFromAtom] = newFragBond;
                                    }

                                    newBonds.Add(newBond);
                                }
                            }
                            else
                            {
                                // Ring case: the copy's first atom is bonded to the outside atom
                                // of firstBond. Every copy after the first therefore hangs off the
                                // same neighbour.
                                if (newLastAtom != null)
                                {
                                    Atom lastAtom2 = firstBond.GetOtherAtom(firstAtom);
                                    Bond newBond = new Bond(firstBond.Order, firstBond.Stereo);
                                    newBond.AddChild(newAtom);
                                    newBond.AddChild(lastAtom2);

                                    fragFromAtom = lastBond.GetParent(Fragment.OTYPE) as Fragment;
                                    if (fragFromAtom != null)
                                    {
                                        object newFragBond = fragRecordBond[fragFromAtom];

                                        if (newFragBond == null)
                                        {
                                            newFragBond = new ArrayList();
                                        }

                                        (newFragBond as ArrayList).Add(newBond);
                                        fragRecordBond[fragFromAtom] = newFragBond;
                                    }

                                    newBonds.Add(newBond);
                                }
                            }
                        }

                        if (thisAtom == lastAtom)
                        {
                            // Linear case: this always moves to the newest copy. After the loop it
                            // holds the final copy's last atom, which ConnectNewAtoms bonds back
                            // to the original group.
                            if (isLinear)
                            {
                                newLastAtom = newAtom;
                            }
                            else if (newLastAtom == null)
                            {
                                newLastAtom = newAtom;
                            }
                            else if (newFirstAtom != null)
                            {
                                // Later ring copies bond their last atom to the outside atom of
                                // lastBond. Both branches of the test below end up with that same
                                // atom.
                                Atom lastAtom2 = firstBond.GetOtherAtom(firstAtom);
                                Bond newBond = new Bond(lastBond.Order, lastBond.Stereo);
                                newBond.AddChild(newAtom);

                                if (lastAtom2 != lastBond.GetOtherAtom(lastAtom))
                                {
                                    newBond.AddChild(lastBond.GetOtherAtom(lastAtom));
                                }
                                else
                                {
                                    newBond.AddChild(lastAtom2);
                                }

                                fragFromAtom = lastBond.GetParent(Fragment.OTYPE) as Fragment;

                                if (fragFromAtom != null)
                                {
                                    object newFragBond = fragRecordBond[fragFromAtom];

                                    if (newFragBond == null)
                                    {
                                        newFragBond = new ArrayList();
                                    }

                                    (newFragBond as ArrayList).Add(newBond);
                                    fragRecordBond[fragFromAtom] = newFragBond;
                                }

                                newBonds.Add(newBond);
                            }
                        }
                        // Each copy adds its atoms in sAtoms order. Copy i therefore fills
                        // newAtoms from index i * sAtoms.Count to (i + 1) * sAtoms.Count - 1.
                        newAtoms.Add(newAtom);
                    }
                }

                if (sBonds != null)
                {
                    // Inner bonds are recreated for copy i between the matching new atoms.
                    for (int j = 0, bondCount = sBonds.Count; j < bondCount; j++)
                    {
                        Bond bond = (Bond)sBonds[j];
                        Node[] newNodes = new Node[2];

                        int count = 0;
                        for (int k = 0; k < 2; k++)
                        {
                            // Maps an end of the original bond to its copy in this pass. With 3
                            // group atoms, on pass i = 1, an atom at index 2 maps to newAtoms[5].
                            int thisAtom = sAtoms.IndexOf(bond.GetAtom(k));
                            if (thisAtom >= 0)
                            {
                                count++;
                                thisAtom = thisAtom + (i * sAtoms.Count);
                                if (thisAtom >= 0)
                                {
                                    newNodes[k] = (Node)newAtoms[thisAtom];
                                }
                            }
                        }

                        // Only bonds with both ends in the group are copied here. A bond with an
                        // outside end leaves count at 1 and is skipped.
                        if (count >= 2)
                        {
                            Bond newBond = new Bond(bond.Order, bond.Stereo);
                            newBond.AddArrayOfChildren(2, newNodes);

                            newBonds.Add(newBond);

                            // The copied bond is filed under the fragment of the original bond's
                            // atom 0.
                            Fragment fragFromAtom = bond.GetAtom(0).GetParent(Fragment.OTYPE) as Fragment;
                            if (fragFromAtom != null)
                            {
                                object newFragBond = fragRecordBond[fragFromAtom];

                                if (newFragBond == null)
                                {
                                    newFragBond = new ArrayList();
                                }

                                (newFragBond as ArrayList).Add(newBond);
                                fragRecordBond[fragFromAtom] = newFragBond;
                            }
                        }
                    }
                }
            }

            // The end bonds of the copies are made only when the group has crossing bonds.
            if (cBonds != null && cBonds.Count > 0)
            {
                ConnectNewAtoms(firstAtom, lastAtom, firstBond, lastBond, newBonds, newFirstAtom, newLastAtom, fragRecordBond, isLinear);
            }

            if (newAtoms.Count > 0)
            {
                // The candidate Sgroups are the parents of the first group atom.
                ArrayList sgs = (sAtoms[0] as Atom).GetParentsOfType(Sgroup.OTYPE);

                // Check all the parent Sgroups of S atoms.
                // BASE-53480 - This fixes the SMILES transformation, in which the base parent sgroup
                // had no atoms at all, because it was smaller than the index of first atom
                var atomStack = (sAtoms.Clone() as ArrayList);
                foreach (Sgroup sg in sgs)
                {
                    // New atoms join the multiple group itself and any Sgroup that already
                    // contains every original group atom.
                    if (sgroup == sg || IsParentOf(sg, atomStack))
                    {
                        sg.AddArrayListOfChildren(Atom.OTYPE, newAtoms, true);
                    }
                }

                // Atoms, bonds and the new abbreviation groups join the molecule only after all
                // copies exist.
                AddArrayListOfChildren(Atom.OTYPE, newAtoms, true);
                AddArrayListOfChildren(Bond.OTYPE, newBonds, true);

                if (fragAtoms != null && fragAtoms.Count > 0)
                {
                    AddArrayListOfChildren(Sgroup.OTYPE, fragAtoms, true);
                }
            }

            // add fragment atoms
            if (fragRecordAtom != null && fragRecordAtom.Count > 0)
            {
                // Gives each original fragment the new atoms recorded for it during the copy loop.
                foreach (Fragment frag in fragRecordAtom.Keys)
                {
                    ArrayList newFragAtom = fragRecordAtom[frag] as ArrayList;
                    if (newFragAtom != null && newFragAtom.Count > 0)
                    {
                        frag.AddArrayListOfChildren(Atom.OTYPE, newFragAtom, true);
                    }
                }
            }

            // add fragment bonds
            if (fragRecordBond != null && fragRecordBond.Count > 0)
            {
                // Gives each original fragment the new bonds recorded for it, including those
                // added by ConnectNewAtoms.
                foreach (Fragment frag in fragRecordBond.Keys)
                {
                    ArrayList newFragBond = fragRecordBond[frag] as ArrayList;
                    if (newFragBond != null && newFragBond.Count > 0)
                    {
                        frag.AddArrayListOfChildren(Bond.OTYPE, newFragBond, true);
                    }
                }
            }
        }

        /// <summary>
        /// Counts the molecule's bonds that cross each of the two bracket lines of the sgroup. It
        /// reports linear only when both brackets are crossed and by the same number of bonds.
        /// </summary>
        private bool IsLinear(Sgroup sgroup)
        {
            var crossingBonds = new ArrayList[2] { new ArrayList(), new ArrayList() };
            if (BondCount > 0)
            {
                foreach (Bond bond in this.Bonds)
                {
                    // testing against the brackets can only be done for crossing bonds
                    if (!Sgroup.BondInContractedAbbrev(bond))
                    {
                        var firstAtom = bond.GetAtom(0);
                        var secondAtom = bond.GetAtom(1);

                        // An atom inside a contracted abbreviation is placed at that
                        // abbreviation's DataCoord rather than at its own coordinates.
                        Point3d pos1;
                        if (Sgroup.ObjectInContractedAbbrev(firstAtom, this.DisplaySinCys))
                            pos1 = firstAtom.GetContractedSuperParent().DataCoord;
                        else
                            pos1 = firstAtom.Xyz;

                        Point3d pos2;
                        if (Sgroup.ObjectInContractedAbbrev(secondAtom, this.DisplaySinCys))
                            pos2 = secondAtom.GetContractedSuperParent().DataCoord;
                        else
                            pos2 = secondAtom.Xyz;

                        // With no bracket point lists, no bond is counted, so the method returns
                        // false.
                        if (sgroup.BracketPointList1 != null && sgroup.BracketPointList2 != null)
                        {
                            // we look for intersection of bonds and the bracket to determine whether the repeats structure is nested

                            var left1 = sgroup.BracketPointList1[0] as Point3d;
                            var right1 = sgroup.BracketPointList2[0] as Point3d;
                            var left2 = sgroup.BracketPointList2[1] as Point3d;
                            var right2 = sgroup.BracketPointList1[1] as Point3d;

                            // The intersection is taken between the bond's line and the bracket's
                            // line as infinite lines. It comes back null when they are parallel.
                            var intersection1 = Point3d.FindLinesIntersection(pos1, pos2, left1, right1);
                            if (intersection1 != null) //parallel check
                            {
                                // The hit must lie at exactly the bracket start's x and strictly
                                // between the two end y values. This needs the start point to have
                                // the larger y.
                                if (intersection1.x == left1.x && intersection1.y > right1.y && intersection1.y < left1.y)
                                {
                                    // Check whether the bond is crossing the "bracket line"
                                    if ((pos1.x < intersection1.x && pos2.x > intersection1.x) || (pos1.x > intersection1.x && pos2.x < intersection1.x))
                                    {
                                        crossingBonds[0].Add(bond);
                                    }
                                }
                            }

                            // The same crossing test is repeated for the second bracket line.
                            var intersection2 = Point3d.FindLinesIntersection(pos1, pos2, left2, right2);
                            if (intersection2 != null) //parallel check
                            {
                                if (intersection2.x == left2.x && intersection2.y > right2.y && intersection2.y < left2.y)
                                {
                                    if ((pos1.x < intersection2.x && pos2.x > intersection2.x) || (pos1.x > intersection2.x && pos2.x < intersection2.x))
                                    {
                                        crossingBonds[1].Add(bond);
                                    }
                                }
                            }
                        }
                    }
                }
            }

            // Example: one bond crossing each bracket gives 1 and 1, which is linear. Two bonds
            // crossing the first bracket and none crossing the second give false.
            return crossingBonds[0].Count == crossingBonds[1].Count && crossingBonds[0].Count != 0 && crossingBonds[1].Count != 0;
        }

        /// <summary>
        /// Makes the end bonds for the copies and replaces firstBond. It reads both firstBond and
        /// lastBond, so it needs at least two crossing bonds to have been found. Linear: outside
        /// atom - first copy ... last copy - original group - lastBond's outside atom. Ring: the
        /// first copy hangs off both outside atoms, like the original.
        /// </summary>
        private void ConnectNewAtoms(Atom firstAtom, Atom lastAtom, Bond firstBond, Bond lastBond, ArrayList newBonds,
            Atom newFirstAtom, Atom newLastAtom, Hashtable fragRecordBond, bool isLinear)
        {
            Atom atom0 = firstAtom;
            // First new bond, using the order and stereo of lastBond. It starts at the original
            // group's first atom.
            Bond newBond = new Bond(lastBond.Order, lastBond.Stereo);
            Atom atom1 = firstBond.GetOtherAtom(atom0);

            newBond.AddChild(atom0);

            // Linear: the original first atom joins the final copy's last atom, closing the chain.
            // Ring: it rejoins firstBond's outside atom, because firstBond itself is destroyed at
            // the end.
            if (isLinear)
            {
                newBond.AddChild(newLastAtom);
            }
            else
            {
                newBond.AddChild(atom1);
            }

            // When both crossing bonds share one outside atom, sameAtom is true. Either way, the
            // ring bond below reaches that atom.
            bool sameAtom = atom1 == lastBond.GetOtherAtom(lastAtom);
            // Bonds made here are filed under the fragment of the crossing bond's atom 0.
            Fragment fragFromAtom = lastBond.GetAtom(0).GetParent(Fragment.OTYPE) as Fragment;

            if (fragFromAtom != null)
            {
                object newFragBond = fragRecordBond[fragFromAtom];

                if (newFragBond == null)
                {
                    newFragBond = new ArrayList();
                }

                (newFragBond as ArrayList).Add(newBond);
                fragRecordBond[fragFromAtom] = newFragBond;
            }

            newBonds.Add(newBond);

            // if not linear need to create a new bond (ring), otherwise skip
            if (!isLinear)
            {
                // Ring case: newLastAtom is the first copy's last atom. It is bonded to lastBond's
                // outside atom.
                atom0 = newLastAtom;
                newBond = new Bond(lastBond.Order, lastBond.Stereo);

                newBond.AddChild(atom0);
                if (!sameAtom)
                {
                    newBond.AddChild(lastBond.GetOtherAtom(lastAtom));
                }
                else
                {
                    newBond.AddChild(atom1);
                }

                fragFromAtom = lastBond.GetAtom(0).GetParent(Fragment.OTYPE) as Fragment;
                if (fragFromAtom != null)
                {
                    object newFragBond = fragRecordBond[fragFromAtom];

                    if (newFragBond == null)
                    {
                        newFragBond = new ArrayList();
                    }

                    (newFragBond as ArrayList).Add(newBond);
                    fragRecordBond[fragFromAtom] = newFragBond;
                }

                newBonds.Add(newBond);
            }


            // The first copy's first atom is bonded to firstBond's outside atom, using firstBond's
            // order and stereo.
            newBond = new Bond(firstBond.Order, firstBond.Stereo);
            newBond.AddChild(newFirstAtom);
            newBond.AddChild(atom1);

            fragFromAtom = firstBond.GetAtom(0).GetParent(Fragment.OTYPE) as Fragment;
            if (fragFromAtom != null)
            {
                object newFragBond = fragRecordBond[fragFromAtom];

                if (newFragBond == null)
                {
                    newFragBond = new ArrayList();
                }

                (newFragBond as ArrayList).Add(newBond);
                fragRecordBond[fragFromAtom] = newFragBond;
            }

            newBonds.Add(newBond);

            // This last new bond joins every Sgroup that held firstBond.
            var parents = firstBond.GetParentsOfType(Sgroup.OTYPE);
            if (parents != null)
            {
                foreach (var parent in parents)
                {
                    ((Sgroup)parent).AddChild(newBond);
                }
            }

            // firstBond is destroyed only after its order, stereo, outside atom and parent Sgroups
            // have all been read.
            firstBond.Destroy(false);
        }

        /// <summary>
        /// Returns true when the sgroup has every node in children. An empty list also gives true.
        /// </summary>
        private bool IsParentOf(Sgroup sgroup, ArrayList children)
        {
            foreach (Node child in children)
            {
                if (!sgroup.HasChild(child))
                    return false;
            }
            return true;
        }

        /// <summary>
        /// This method deletes ALL nodes of the molecule.
        /// </summary>
        public void DestroyAllChildren()
        {
            // Clears the molecule: bonds first, then fragments, then the children of every other
            // type. The stereo flag object is kept but reset.
            MoleculeStereo molStereo = StereoFlag;

            if (molStereo != null)
            {
                // Stereo updates are switched off while children are removed, and switched back on
                // at the end.
                molStereo.UpdateNeeded = false;
                molStereo.Relocate();
            }

            ArrayList bonds = GetChildrenOfType(Bond.OTYPE);

            if (bonds != null)
            {
                // Bonds are removed back to front. The index check skips positions past the end if
                // destroying a bond has shortened the list.
                for (int i = bonds.Count - 1; i >= 0; i--)
                {
                    if (i < bonds.Count)
                    {
                        ((Bond)bonds[i]).Destroy(false);
                    }
                }
            }

            ArrayList fragments = GetChildrenOfType(Fragment.OTYPE);

            if (fragments != null)
            {
                // Fragments are removed with GentleDestroy rather than Destroy.
                for (int i = fragments.Count - 1; i >= 0; i--)
                {
                    ((Fragment)fragments[i]).GentleDestroy();
                }
            }

            ArrayList l = ChildrenTypes;
            if (l == null)
                return;

            // Iterates over clones of the type list and child lists, so destroying a node does not
            // change the list being walked.
            foreach (NodeProperty typeInGroup in (ArrayList)l.Clone())
            {
                // The molecule stereo flag is left in place and set to an empty stereo mode below.
                if (typeInGroup != MoleculeStereo.OTYPE)
                {
                    ArrayList lp = GetChildrenOfType(typeInGroup);
                    if (lp != null && lp.Count > 0)
                    {
                        foreach (object l2 in (ArrayList)lp.Clone())
                        {
                            ((Node)l2).Destroy();
                        }
                    }
                }
            }

            // Re-enables stereo updates and marks the stereo mode as empty.
            if (molStereo != null)
            {
                molStereo.UpdateNeeded = true;
                molStereo.StereoMode = global::CALSARIX.Draw.Chemistry.StereoFlag.StereoModeEnum.Empty;
            }
        }

        /// <summary>
        /// This method destroys all stereo flags from Molecule.
        /// </summary>
        public void DestroyStereoFlags()
        {
            // Destroys every molecule-level stereo flag, then every fragment-level one, walking
            // each list from the end.
            ArrayList flags = GetChildrenOfType(MoleculeStereo.OTYPE);

            if (flags != null)
            {
                for (int i = flags.Count - 1; i >= 0; i--)
                {
                    (flags[i] as Node).Destroy();
                }
            }

            flags = GetChildrenOfType(FragmentStereo.OTYPE);

            if (flags != null)
            {
                for (int i = flags.Count - 1; i >= 0; i--)
                {
                    (flags[i] as Node).Destroy();
                }
            }
        }

        /// <summary>
        /// Gets/Sets whether to perceive stereo when server executes 3D editor code.
        /// </summary>
        public bool MustPerceiveStereo
        {
            // Only reads and writes the backing field, with no other effect.
            get
            {
                return _mustPerceiveStereo;
            }
            set
            {
                _mustPerceiveStereo = value;
            }
        }

        /// <summary>
        /// If ConvertRingBondIntoOneToMany is true, converts ring bond to 1:n or 1:any or 1:ALL.
        /// Otherwise, remove all the double and triple bonds for ring atom.
        /// </summary>
        protected internal void ConvertRingBondToOneToMany()
        {
            // For each ring bond that has no multi-endpoint setting yet, a Markush bond becomes
            // 1:any and an inorganic bond becomes 1:all. Other ring bond types are left unchanged.
            ArrayList ringBonds = FindRingBonds(this);
            if (ringBonds != null && ringBonds.Count > 0)
            {
                for (int i = 0, ringBondCount = ringBonds.Count; i < ringBondCount; i++)
                {
                    Bond bond = (Bond)ringBonds[i];
                    Atom atom0 = bond.GetAtom(0);
                    Atom atom1 = bond.GetAtom(1);
                    Atom ringAtom;
                    Atom otherAtom;

                    // FindRingBonds only returns bonds with at least one ring atom. When both ends
                    // are ring atoms, atom 0 is taken.
                    if (atom0.Ring_Atom)
                    {
                        ringAtom = atom0;
                        otherAtom = atom1;
                    }
                    else
                    {
                        ringAtom = atom1;
                        otherAtom = atom0;
                    }

                    // A converted bond gets a non-empty MultiEndPoints value, so running this
                    // again skips it.
                    if (bond.MultiEndPoints == Bond.MultiEndPointsEnum.Empty)
                    {
                        // if ConvertRingBondIntoOneToMany property of Molecule is true, the ring bond should be converted into 1:n bond.
                        // so we don't allow only ring bond and ring atom are in the molecule.
                        // if these are standalone ring bond and ring atom, we just remove the ring bond

                        if (bond.Ring_Bond_Type == Bond.RingBondTypeEnum.MARKUSH)
                        {
                            ConvertMarkushTypeToOneToAny(bond, ringAtom, otherAtom);
                        }
                        else if (bond.Ring_Bond_Type == Bond.RingBondTypeEnum.INORGANIC)
                        {
                            ConvertInorganicTypeToOneToAll(bond, ringAtom, otherAtom);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Change ring bond into 1:any or 1:n
        /// </summary>
        /// <param name="bond">A ring bond</param>
        /// <param name="ringAtom">An atom of ring bond connected to ring atom</param>
        /// <param name="otherAtom">Another atom of ring bond not connected to ring atom</param>
        protected internal void ConvertMarkushTypeToOneToAny(Bond bond, Atom ringAtom, Atom otherAtom)
        {
            //if the ring atom is a query structure, the 1:any property is enabled
            bond.MultiEndPoints = Bond.MultiEndPointsEnum.ANY;
            // Clearing the ring bond type stops the bond from being treated as a ring bond again.
            bond.Ring_Bond_Type = Bond.RingBondTypeEnum.Empty;
            // The ring atom becomes a star multi-end atom.
            ringAtom.Name = "*";
            ringAtom.Type = (int)ELEMENTS.STAR;
            ringAtom.MultiEndAtom = true;
            ringAtom.MultiEndAtomDefined = true;

            if (ringAtom.AtomCount > 0)
            {
                // Works on a clone, so filtering does not touch the ring atom's own list.
                ArrayList stackAtoms = ringAtom.Atoms.Clone() as ArrayList;

                for (int i = stackAtoms.Count - 1; i >= 0; i--)
                {
                    var stackAtom = stackAtoms[i] as Atom;
                    // Drops the child atoms with no free valence, keeping only those that can
                    // still take a bond.
                    if (stackAtom.FreeValence() <= 0)
                    {
                        stackAtoms.Remove(stackAtom);
                    }
                }

                // If no child atom has free valence, nothing is removed.
                if (stackAtoms.Count > 0)
                {
                    // Removes from the ring atom every child atom that was not kept. The atoms are
                    // only detached from the ring atom here, not destroyed.
                    for (int i = ringAtom.Atoms.Count - 1; i >= 0; i--)
                    {
                        Atom destoryAtom = ringAtom.Atoms[i] as Atom;

                        if (!stackAtoms.Contains(destoryAtom))
                        {
                            // destory all the atoms except single bond connected atoms.
                            // for example, CCOC1C(CCC2C(*)CCCC12)*, atoms, except O, C, C and C, should be removed.
                            // N1CCC(CCO)N(*)C1, atoms, except O and C, should be removed.
                            ringAtom.RemoveChild(destoryAtom);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Converts ring bond into 1:all
        /// </summary>
        /// <param name="bond">A ring bond</param>
        /// <param name="ringAtom">An atom of ring bond connected to ring atom</param>
        /// <param name="otherAtom">Another atom of ring bond not connected to ring atom</param>
        public void ConvertInorganicTypeToOneToAll(Bond bond, Atom ringAtom, Atom otherAtom)
        {
            // The bond becomes a 1:all coordination bond, and its ring bond type is cleared.
            bond.MultiEndPoints = Bond.MultiEndPointsEnum.ALL;
            bond.Order = Bond.BondTypeEnum.COORDINATION_BOND;
            bond.Ring_Bond_Type = Bond.RingBondTypeEnum.Empty;

            ArrayList atoms = ringAtom.GetChildrenOfType(Atom.OTYPE);
            if (atoms != null)
            {
                // Changes the bonds under the ring atom only when it has child atoms.
                ArrayList bonds = ringAtom.GetChildrenOfType(Bond.OTYPE);

                if (bonds != null)
                {
                    for (int i = 0, bondCount = bonds.Count; i < bondCount; i++)
                    {
                        Bond tempBond = (Bond)bonds[i];

                        // Any order that compares at or below DOUBLE in the enum is set to SINGLE.
                        // Higher orders are kept.
                        if (tempBond.Order <= Bond.BondTypeEnum.DOUBLE)
                        {
                            tempBond.Order = Bond.BondTypeEnum.SINGLE;
                        }
                    }
                }

                // Radical and charge are reset only when the ring atom holds more than two atoms.
                if (atoms.Count > 2)
                {
                    for (int i = 0, atomCount = atoms.Count; i < atomCount; i++)
                    {
                        Atom tempAtom = (Atom)atoms[i];
                        tempAtom.Radical = 2;
                        tempAtom.Charge = 0;
                    }
                }
            }

            // As in the 1:any case, the ring atom becomes a star multi-end atom.
            ringAtom.Name = "*";
            ringAtom.Type = (int)ELEMENTS.STAR;
            ringAtom.MultiEndAtom = true;
            ringAtom.MultiEndAtomDefined = true;
        }

        /// <summary>
        /// Find ring bonds that have been defined in Molecule
        /// </summary>
        /// <param name="molecule">molecule to find ring bond from</param>
        /// <returns>ArrayList of ring bonds</returns>
        public static ArrayList FindRingBonds(Molecule molecule)
        {
            // Collects the molecule's bonds that touch at least one ring atom. Because it walks
            // from the end, the list is in reverse bond order.
            ArrayList bonds = molecule.GetChildrenOfType(Bond.OTYPE);
            ArrayList ringBonds = null;

            if (bonds != null)
            {
                for (int i = bonds.Count - 1; i >= 0; i--)
                {
                    Bond bond = (Bond)bonds[i];
                    // Resets the bond's cache before its atoms are read.
                    bond.ResetCache();

                    Atom atom0 = bond.GetAtom(0);
                    Atom atom1 = bond.GetAtom(1);
                    // Bonds missing either atom are skipped, so every returned bond has both ends.
                    if (atom0 != null && atom1 != null)
                    {
                        if (atom0.Ring_Atom || atom1.Ring_Atom)
                        {
                            if (ringBonds == null)
                            {
                                ringBonds = new ArrayList();
                            }

                            ringBonds.Add(bond);
                        }
                    }
                }
            }

            // Returns null, not an empty list, when there are no bonds or none qualify.
            return ringBonds;
        }

        /// <summary>
        /// Convert markush type ring bond to things that make sense for CDX format.
        /// </summary>
        /// <param name="molPrefs">MoleculePrefs loaded from user preference</param>
        /// <returns>Whether the converting ring bond is successful or not.</returns>
        protected internal bool ConvertRingBond(MoleculePrefs molPrefs)
        {
            // When the molecule's ConvertRingBondIntoOneToMany property is set, the 1:any/1:all
            // path is used instead, and the method always returns true.
            if (ConvertRingBondIntoOneToMany)
            {
                ConvertRingBondToOneToMany();
                return true;
            }

            try
            {
                ArrayList ringBonds = FindRingBonds(this);

                if (ringBonds != null && ringBonds.Count > 0)
                {
                    for (int i = 0, ringBondCount = ringBonds.Count; i < ringBondCount; i++)
                    {
                        Bond bond = (Bond)ringBonds[i];
                        Atom atom0 = bond.GetAtom(0);
                        Atom atom1 = bond.GetAtom(1);
                        Atom ringAtom = null;
                        Atom otherAtom = null;

                        // ringAtom is atom 0 if it is a ring atom, otherwise atom 1. The null
                        // checks never fail for bonds from FindRingBonds.
                        if (atom0 != null && atom0.Ring_Atom)
                        {
                            ringAtom = atom0;
                            otherAtom = atom1;
                        }
                        else if (atom1 != null)
                        {
                            ringAtom = atom1;
                            otherAtom = atom0;
                        }

                        // Bonds that already have multi-endpoints are left unchanged.
                        if (bond.MultiEndPoints == Bond.MultiEndPointsEnum.Empty)
                        {
                            //if ConvertRingBondIntoOneToMany property of Molecule is true, the ring bond should be converted into 1:n bond.
                            // so we don't allow only "ring bond" and "ring atom" are in the molecule.
                            // if these are standalone ring bond and ring atom, we just remove the ring bond properly.
                            if (bond.Ring_Bond_Type == Bond.RingBondTypeEnum.MARKUSH)
                            {
                                // A Markush bond that cannot be converted stops the loop and makes
                                // the method return false. Bonds converted before it keep their
                                // changes.
                                if (ConvertMarkushTypeRingBond(bond, ringAtom, otherAtom)) continue;
                                else return false;
                            }
                            else if (bond.Ring_Bond_Type == Bond.RingBondTypeEnum.INORGANIC)
                            {
                                // Inorganic ring bonds are passed to ConvertInorganicTypeRingBond,
                                // together with the preferences.
                                ConvertInorganicTypeRingBond(bond, ringAtom, otherAtom, molPrefs);
                            }
                        }
                    }
                }
            }
            catch
            {
                // Leave the structure as is.
                return true;
            }

            // Also reached after an exception; bonds converted before the failure keep their
            // changes.
            return true;
        }

        /// <summary>
        /// Chooses the path by whether the outer atom carries R-group labels, and returns false if
        /// that path fails.
        /// </summary>
        private bool ConvertMarkushTypeRingBond(Bond bond, Atom ringAtom, Atom otherAtom)
        {
            // The labels are read from the R-group label property of the atom outside the ring.
            ArrayList rgnums = otherAtom.GetArrayListProperty(Atom.RGROUP_LABELLOCATION);
            // 1. ring bond has a 2 to 4 atoms and some of them has R group label.
            if (rgnums != null && rgnums.Count > 0)
            {
                // 1-1. ring bond has a R group label and can save this as a fragment in r group.
                if (!ConvertMarkushRingBondToRgAtom(bond, ringAtom, otherAtom, rgnums))
                {
                    //don't save this data if only ring atom and not R group atom are in fragment
                    return false;
                }
            }
            //2. Non R group in the substituted structure
            else
            {
                // 1-2. substituted carbon is not R group. we can only use 1:any notation.
                if (!ConvertMarkushRingBondToNonRgAtom(bond, ringAtom, otherAtom)) return false;
            }

            return true;
        }

        /// <summary>
        /// Moves the substituent reached through the ring bond into a temporary fragment. When the
        /// substituent has more than one atom, a copy of it is attached to the attachment atom of
        /// each fragment of each labelled R-group. The original ring bond and substituent are then
        /// removed, and R-group atoms are added around the ring atom.
        /// </summary>
        private bool ConvertMarkushRingBondToRgAtom(Bond bond, Atom ringAtom, Atom otherAtom, ArrayList rgnums)
        {
            // Collects the atoms of the substituent that is reached from otherAtom through the
            // ring bond.
            ArrayList subStructureAtoms = FindConnectedAtom(otherAtom, bond);
            Fragment subStructureFrag = new Fragment();

            if (subStructureAtoms != null && subStructureAtoms.Count > 0)
            {
                for (int i = 0, subAtomCount = subStructureAtoms.Count; i < subAtomCount; i++)
                {
                    Atom subAtom = (Atom)subStructureAtoms[i];
                    // Fails if a substituent atom also belongs to the ring atom. Atoms handled
                    // before it have already been moved into the temporary fragment.
                    if (ringAtom.HasChild(subAtom))
                    {
                        Console.WriteLine("Substituted structure should not be connected to the ring! Can't save this structure.");
                        return false;
                    }

                    // Each substituent atom leaves its fragment and joins the temporary fragment,
                    // together with its bonds.
                    Fragment fragment = (Fragment)subAtom.GetParent(Fragment.OTYPE);
                    if (fragment != null)
                    {
                        fragment.RemoveChild(subAtom);
                    }

                    if (subStructureFrag != null && !subStructureFrag.HasChild(subAtom))
                    {
                        subStructureFrag.AddChild(subAtom);
                    }

                    var bonds = subAtom.Bonds;
                    if (bonds != null && bonds.Count > 0)
                    {
                        for (int j = 0, subBondCount = bonds.Count; j < subBondCount; j++)
                        {
                            Bond subBond = (Bond)bonds[j];
                            // The ring bond itself is not moved.
                            if (subBond != bond)
                            {
                                if (fragment != null)
                                {
                                    fragment.RemoveChild(subBond);
                                }

                                if (subStructureFrag != null && !subStructureFrag.HasChild(subBond))
                                {
                                    subStructureFrag.AddChild(subBond);
                                }
                            }
                        }
                    }
                }
            }

            // 1-1. 1 or more R group label.
            if (subStructureAtoms != null && subStructureAtoms.Count > 1)
            {
                // A one-atom substituent is not copied into R-groups. It is only removed further
                // down, while the ring atom still gets R-group atoms.
                for (int i = 0, rgnumCount = rgnums.Count; i < rgnumCount; i++)
                {
                    int rgLabelNumber = DrawUtil.GetIntFromArrayList(rgnums, i);
                    Rgroup rGroup = FindRgroupNumber(rgLabelNumber);

                    if (rGroup != null)
                    {
                        ArrayList rfrags = rGroup.GetChildrenOfType(Fragment.OTYPE);
                        if (rfrags != null && rfrags.Count > 0)
                        {
                            // Each fragment of the R-group gets its own copy of the substituent.
                            for (int j = rfrags.Count - 1; j >= 0; j--)
                            {
                                var atomStack = ((Fragment)rfrags[j]).Atoms;
                                Atom firstOfRgAtom = null;

                                if (atomStack != null && atomStack.Count > 0)
                                {
                                    // The attachment atom is the first atom in the fragment with
                                    // an R-group attachment point above 0. Fragments without one
                                    // are skipped.
                                    for (int k = 0, atomCount = atomStack.Count; k < atomCount; k++)
                                    {
                                        var testAtom = (Atom)atomStack[k];
                                        if (testAtom.RgroupAttachmentPoint > 0)
                                        {
                                            firstOfRgAtom = testAtom;
                                            break;
                                        }
                                    }
                                }

                                if (firstOfRgAtom != null)
                                {
                                    // The substituent is written to XML and read back to get a
                                    // fragment with separate atoms and bonds to place.
                                    Fragment newRgFragment = (Fragment)MoleculeIO.ReadXML(MoleculeIO.GenerateXML(subStructureFrag));
                                    ArrayList copyAtoms = newRgFragment.GetChildrenOfType(Atom.OTYPE);
                                    Atom removeAtom = null;

                                    if (copyAtoms != null)
                                    {
                                        for (int k = 0, atomCount = copyAtoms.Count; k < atomCount; k++)
                                        {
                                            var tempAtom = (Atom)copyAtoms[k];
                                            // The copy of otherAtom is found by matching
                                            // coordinates, and it is removed. Every other copied
                                            // atom joins the molecule.
                                            if (tempAtom.Xyz.Equals(otherAtom.Xyz))
                                            {
                                                removeAtom = tempAtom;
                                            }
                                            else
                                            {
                                                AddChild(tempAtom);
                                            }
                                        }
                                    }

                                    ArrayList copyBonds = newRgFragment.GetChildrenOfType(Bond.OTYPE);
                                    if (copyBonds != null)
                                    {
                                        for (int k = 0, atomCount = copyBonds.Count; k < atomCount; k++)
                                        {
                                            var tempBond = (Bond)copyBonds[k];
                                            // Every copied bond joins the molecule, including the
                                            // bonds of the atom to be removed. Those are replaced
                                            // below.
                                            AddChild(tempBond);
                                        }
                                    }

                                    // Remove first atom of R group and update bond information of rest atoms
                                    if (removeAtom != null)
                                    {
                                        var bondStack = removeAtom.Bonds;
                                        if (bondStack != null)
                                        {
                                            Point3d delta = new Point3d();

                                            // Each neighbour of the removed copy is single-bonded
                                            // to the R-group attachment atom, and the old bond is
                                            // destroyed.
                                            for (int k = 0, bondCount = bondStack.Count; k < bondCount; k++)
                                            {
                                                Bond tempBond = (Bond)bondStack[k];

                                                Atom otatom = tempBond.GetOtherAtom(removeAtom);
                                                // delta is the distance from the neighbour to a free
                                                // spot beside the attachment atom. Each bond
                                                // overwrites it, so the last one processed sets the
                                                // shift.
                                                Point3d pointSprout = firstOfRgAtom.GetSensibleSproutPosition(tempBond.Order, tempBond.Length());
                                                delta.x = pointSprout.x - otatom.Xyz.x;
                                                delta.y = pointSprout.y - otatom.Xyz.y;
                                                AddBond(otatom, firstOfRgAtom, Bond.BondTypeEnum.SINGLE);
                                                tempBond.Destroy();
                                            }

                                            // Shifts all copied atoms by delta so that the
                                            // neighbour lands on the sprout position.
                                            if (copyAtoms != null && delta != null)
                                            {
                                                for (int k = 0, atomCount = copyAtoms.Count; k < atomCount; k++)
                                                {
                                                    ((Atom)copyAtoms[k]).Translate(delta.x, delta.y);
                                                }
                                            }
                                        }

                                        removeAtom.Destroy();
                                    }
                                }
                            }
                        }
                    }
                }
            }

            // The original ring bond is destroyed before R-group atoms are added to the ring atom.
            bond.Destroy();

            AddRgroupToRingAtom(ringAtom, rgnums);

            // A ring atom left with no bonds is destroyed.
            if (ringAtom.BondCount <= 0)
            {
                ringAtom.Destroy();
            }

            // Remove stack atoms
            if (subStructureAtoms != null && subStructureAtoms.Count > 0)
            {
                // Destroys the original substituent atoms and then the temporary fragment, since
                // the R-group copies replace them.
                for (int i = subStructureAtoms.Count - 1; i >= 0; i--)
                {
                    Atom removeAtom = (Atom)subStructureAtoms[i];

                    if (removeAtom != null)
                    {
                        removeAtom.Destroy();
                    }
                }
            }

            // Remove sub structure frag
            if (subStructureFrag != null)
            {
                subStructureFrag.Destroy();
            }

            return true;
        }

        /// <summary>
        /// For each atom held by the ring atom, finds or creates one neighbour to carry the labels
        /// in rgnums. A new neighbour is created only when the atom has free valence. The labels
        /// are then added to that neighbour, and the Rgroup logic items are set up.
        /// </summary>
        private void AddRgroupToRingAtom(Atom ringAtom, ArrayList rgnums)
        {
            // New R-group atoms also join the ring atom's fragment when there is one.
            Fragment parentFragment = (Fragment)ringAtom.GetParent(Fragment.OTYPE);
            var atomStack = ringAtom.GetChildrenOfType(Atom.OTYPE);
            if (atomStack != null)
            {
                // bondLength is set from the first bond found with a positive length and is reused
                // for all later atoms. It falls back to 0.85 when none is found.
                double bondLength = 0.0;

                for (int cAtomIndex = 0, atomCount = atomStack.Count; cAtomIndex < atomCount; cAtomIndex++)
                {
                    Atom cAtom = (Atom)atomStack[cAtomIndex];
                    Atom rgAtom = null;

                    var bonds = cAtom.Bonds;
                    if (bonds != null && bonds.Count > 0)
                    {
                        for (int bondIndex = 0, bondCount = bonds.Count; bondIndex < bondCount; bondIndex++)
                        {
                            Bond tempBond = (Bond)bonds[bondIndex];
                            if (bondLength <= 0)
                            {
                                bondLength = tempBond.Length();
                            }

                            Atom otatom = tempBond.GetOtherAtom(cAtom);
                            if (otatom != null)
                            {
                                // Only neighbours outside the ring atom's own atom set can serve
                                // as the R-group atom. If several carry labels, the last one found
                                // is used.
                                if (atomStack.IndexOf(otatom) < 0)
                                {
                                    ArrayList tempRgnums = otatom.GetArrayListProperty(Atom.RGROUP_LABELLOCATION);
                                    if (tempRgnums != null && tempRgnums.Count > 0)
                                    {
                                        rgAtom = otatom;
                                    }
                                }
                            }
                        }
                    }

                    int freeValence = cAtom.FreeValence();

                    // A new R-group atom is created only when the atom can take another bond and
                    // has no labelled neighbour. A labelled neighbour is still relabelled even
                    // when there is no free valence.
                    if (freeValence > 0)
                    {
                        if (bondLength <= 0)
                        {
                            bondLength = 0.85;
                        }

                        Point3d pointSprout = cAtom.GetSensibleSproutPosition(Bond.BondTypeEnum.SINGLE, bondLength);

                        if (rgAtom == null)
                        {
                            // The new atom is placed at the sprout position, added to the
                            // molecule, and single-bonded to the ring member.
                            rgAtom = new Atom();
                            rgAtom.SetProperty(ChemGraphicsObject.XYZ, pointSprout);
                            AddChild(rgAtom);
                            if (parentFragment != null)
                            {
                                parentFragment.AddChild(rgAtom);
                            }
                            AddBond(cAtom, rgAtom, Bond.BondTypeEnum.SINGLE);
                        }
                    }

                    if (rgAtom != null)
                    {
                        for (int i = 0, rgnumCount = rgnums.Count; i < rgnumCount; i++)
                        {
                            int rgLabelNumber = DrawUtil.GetIntFromArrayList(rgnums, i);
                            Rgroup rGroup = FindRgroupNumber(rgLabelNumber);
                            // Reuses the molecule's RgroupLogicInfo child if it has one, and
                            // creates one otherwise.
                            RgroupLogicInfo rgi = (RgroupLogicInfo)GetChild(RgroupLogicInfo.OTYPE);

                            if (rgi == null)
                            {
                                rgi = new RgroupLogicInfo();
                                AddChild(rgi);
                            }

                            if (rGroup != null)
                            {
                                RgroupLogicItem rgItem = (RgroupLogicItem)rGroup.GetChild(RgroupLogicItem.OTYPE);

                                // A new logic item carries the label number and RestH 1, and is
                                // added to the info, the molecule and the R-group.
                                if (rgItem == null)
                                {
                                    rgItem = new RgroupLogicItem(RgroupLogicItem.OTYPE);
                                    rgItem.RgroupNumber = rgLabelNumber;
                                    rgItem.RestH = 1;
                                    // Add rgroup logic item to rgroup logic information
                                    rgi.AddChild(rgItem);
                                    // Add rgroup logic item to molecule
                                    AddChild(rgItem);
                                    rGroup.AddChild(rgItem);
                                }

                                // Frequency and occurrence are both set to "1", on new and
                                // existing items alike.
                                rgItem.SetProperty(RgroupLogicItem.FREQUENCY, "1");
                                rgItem.SetProperty(RgroupLogicItem.OCCURENCE, "1");
                            }

                            // Set R-group label
                            rgAtom.AddItemToVectorProperty(Atom.RGROUP_LABELLOCATION, rgLabelNumber);
                            string attName = rgAtom.GetStringProperty(Atom.NAME);

                            // The label is appended to the atom's name. For an atom whose name
                            // does not start with R, labels 1 then 2 give "R1" and then "R1R2".
                            if (attName.StartsWith("R"))
                            {
                                rgAtom.SetProperty(Atom.NAME, attName + "R" + rgLabelNumber);
                            }
                            else
                            {
                                rgAtom.SetProperty(Atom.NAME, "R" + rgLabelNumber);
                            }
                        }
                    }
                }
            }
        }
    } // Molecule
} // namespace

// EOF
