/*
 * Restructures ring and R-group bonds in a molecule graph and keeps the molecule's sketch display
 * settings. ConvertMarkushRingBondToNonRgAtom moves the substituent behind a ring bond into a new
 * R group and labels the ring atoms that can take it. ConvertInorganicTypeRingBond replaces a ring
 * bond with single bonds to every ring member, or with radicals, and then sets alternating double
 * bonds. Both rely on the private graph helpers FindConnectedAtom, GetNextBond and
 * GetNumberOfNeighborAtoms. The rest exposes display preferences, with font and color properties
 * that round-trip through invariant-culture strings, copies preferences by reflection, caches
 * crossed bonds and gathers per-object sketch features.
 */
using System;
using System.Collections;
using System.Xml.Serialization;
using System.Reflection;
using CALSARIX.Draw.Nodes;
using CALSARIX.Draw.Utils;
using CALSARIX.Draw.Chemistry.IO;
using Drawing = System.Drawing;
using ComponentModel = System.ComponentModel;
using Globalization = System.Globalization;

namespace CALSARIX.Draw.Chemistry
{
    /// <summary>
    /// A Molecule defines a collection of Fragments. It is a root node from which all nodes
    /// representing a chemical structure are rooted.
    /// </summary>
    public partial class Molecule : ChemObject, IStructureHandle
    {
        /// <param name="ringAtom">atom that is in a ring</param>
        /// <param name="otherAtom">atom that is selected to convert to Markush R group atom</param>
        private bool ConvertMarkushRingBondToNonRgAtom(Bond bond, CALSARIX.Draw.Chemistry.Atom ringAtom, CALSARIX.Draw.Chemistry.Atom otherAtom)
        {
            // handle the other atom selected to be part of the structure
            ArrayList otherAtoms = FindConnectedAtom(otherAtom, bond);
            // A substituent that reaches back into the ring atom's own atoms stops the
            // conversion with false before anything is changed.
            if (otherAtoms != null)
            {
                // FindConnectedAtom skips the ring bond only at its first step, so any other path
                // from the substituent back to a ring member puts that member in this list, and
                // the check below catches it.
                for (int k = 0, lenCO = otherAtoms.Count; k < lenCO; k++)
                {
                    if (ringAtom.HasChild((Atom)otherAtoms[k]))
                    {
                        Console.WriteLine("Substituted structure should not be connected to the ring! Can't save this structure.");
                        return false;
                    }
                }
            }
            // get the child atoms of ring atom
            bool displaySubstitutionHole = false;
            // The search tries ids 1 through 999 and takes the first unused one. For example, if
            // ids 1 and 2 are defined, rID becomes 3; if all are defined, rID stays 0.
            int rBids = 999;
            int rID = 0;
            // get the next available r group id
            for (int i = 1; i <= rBids; i++)
            {
                if (!IsRgroupDefined(i))
                {
                    rID = i;
                    break;
                }
            }
            // New R atoms are added to the fragment that holds the ring atom, as well as to the
            // molecule, so they stay in the same structure as the ring.
            Fragment frag = (Fragment)(ringAtom.GetParent(Fragment.OTYPE));
            // The ring atom's child atoms are the ring members it stands for; each one is tested
            // below as a place to attach the R label.
            ArrayList childAtoms = ringAtom.GetChildrenOfType(Atom.OTYPE);
            if (childAtoms != null)
            {
                // Shared across all children: the first bond length found is reused for every
                // sprouted atom, so all new R atoms sit at the same distance.
                double length = 0;
                // generate a new atom
                for (int j = 0, lenChild = childAtoms.Count; j < lenChild; j++)
                {
                    Atom childAtom = (Atom)childAtoms[j];
                    //handle atom in ring
                    Atom aRA = null;
                    ArrayList childBonds = childAtom.Bonds;
                    if (childBonds != null && childBonds.Count > 0)
                    {
                        // Looks for a neighbour outside the ring members that already carries
                        // R-group label locations. Such an atom is reused instead of sprouting a
                        // new one. If several match, the last one found wins.
                        for (int k = 0, lenBond = childBonds.Count; k < lenBond; k++)
                        {
                            Bond ringChildBond = (Bond)childBonds[k];
                            if (length == 0)
                            {
                                //get the bond length of child atom bond
                                length = ringChildBond.Length();
                            }
                            Atom befa = ringChildBond.GetOtherAtom(childAtom);
                            if ((befa != null) && (childAtoms.IndexOf(befa) < 0))
                            {
                                ArrayList locations = befa.GetArrayListProperty(Atom.RGROUP_LABELLOCATION);
                                if ((locations != null) && (locations.Count > 0))
                                {
                                    aRA = befa;
                                }
                            }
                        }


                    }
                    int type = childAtom.Type;
                    // A ring member gets an R label only if it has free valence or already has a
                    // labelled neighbour. Members that match neither are left unchanged.
                    if ((childAtom.FreeValence() > 0) || (aRA != null))
                    {
                        displaySubstitutionHole = true;
                        // Falls back to 0.85 only when no bond of any ring member gave a length.
                        if (length == 0)
                        {
                            length = 0.85;
                        }
                        Point3d sensibleSproutPosition = childAtom.GetSensibleSproutPosition(Bond.BondTypeEnum.SINGLE, length);
                        // A new R atom is placed at the child's sprout position, added to the
                        // molecule and the fragment, and joined to the child by a single bond.
                        if (aRA == null)
                        {
                            // create a new atom
                            aRA = new Atom();
                            aRA.SetProperty(ChemGraphicsObject.XYZ, sensibleSproutPosition);
                            AddChild(aRA);
                            if (frag != null)
                            {
                                frag.AddChild(aRA);
                            }
                            AddBond(childAtom, aRA, Bond.BondTypeEnum.SINGLE);
                        }
                        // The same rID is appended to every labelled atom, so all of them point to
                        // the one R group created below.
                        aRA.AddItemToVectorProperty(Atom.RGROUP_LABELLOCATION, rID);
                        //check label
                        string atLabel = aRA.GetStringProperty(Atom.NAME);
                        // A name that already starts with "R" is extended rather than replaced.
                        // For example, "R1" with rID 2 becomes "R1R2"; any other name becomes
                        // "R2".
                        if (atLabel.StartsWith("R")) // has "R1" in label
                            aRA.SetProperty(Atom.NAME, atLabel + "R" + rID);
                        else
                            aRA.SetProperty(Atom.NAME, "R" + rID);
                    }

                }
            }
            // FindConnectedAtom may have swapped a ring-atom selection for one of its children,
            // which then heads the list. In that case the original selection is destroyed and the
            // list head becomes the atom used as the attachment point.
            if ((otherAtoms != null) && (otherAtoms.Count > 0) && (otherAtom != otherAtoms[0]))
            {
                otherAtom.Destroy();
                otherAtom = (Atom)otherAtoms[0];
            }
            // The flag is set only when at least one ring member got an R label. Without it, no R
            // group is built and the substituent is deleted instead.
            if (displaySubstitutionHole) // only do this if rgroup atom is added to "R"
            {
                // copyFrag collects every substituent atom, the atoms' bonds, and any Sgroups they
                // belonged to inside frag, so the whole piece can move into the R group together.
                Fragment copyFrag = new Fragment();
                if ((otherAtoms != null) && (otherAtoms.Count > 0))
                {
                    for (int k = 0, lenCO = otherAtoms.Count; k < lenCO; k++)
                    {
                        Atom copyAtom = (Atom)otherAtoms[k];
                        Fragment atomFrag = (Fragment)(copyAtom.GetParent(Fragment.OTYPE));
                        if (atomFrag != null)
                        {
                            // Each atom is detached from its old fragment before it joins
                            // copyFrag, so it never belongs to both.
                            atomFrag.RemoveChild(copyAtom);
                        }
                        if (copyFrag != null && !copyFrag.HasChild(copyAtom))
                        {
                            copyFrag.AddChild(copyAtom);
                            //check copy atom sgroup parent, should move to new structure also since the group maybe part of the said structures
                            ArrayList copyAtomSparent = copyAtom.GetParentsOfType(Sgroup.OTYPE);
                            if (copyAtomSparent != null)
                            {

                                // Walks the Sgroup list from the end; each Sgroup still under frag
                                // moves once, guarded by HasChild.
                                for (int l = copyAtomSparent.Count - 1; l >= 0; l--)
                                {
                                    Sgroup sg = (Sgroup)copyAtomSparent[l];
                                    if (sg.HasParent(frag) && (!copyFrag.HasChild(sg)))
                                    {
                                        copyFrag.AddChild(sg);
                                        if (frag != null && frag.HasChild(sg))
                                        {
                                            frag.RemoveChild(sg);
                                        }
                                    }
                                }
                            }
                        }
                        //,now iterate  copy atom bonds also
                        ArrayList bonds = copyAtom.Bonds;
                        // A bond between two substituent atoms is visited from both ends; the
                        // HasChild test adds it to copyFrag only once.
                        if (bonds != null && bonds.Count > 0)
                        {
                            for (int l = 0, lenBonds = bonds.Count; l < lenBonds; l++)
                            {
                                Bond copyAtomBond = (Bond)bonds[l];
                                if (atomFrag != null)
                                {
                                    atomFrag.RemoveChild(copyAtomBond);
                                }
                                if (copyFrag != null && !copyFrag.HasChild(copyAtomBond))
                                {
                                    copyFrag.AddChild(copyAtomBond);
                                    //check bond sgroup parent, should move to new structure also since the group maybe part of the said structures
                                    ArrayList bondSParent = copyAtomBond.GetParentsOfType(Sgroup.OTYPE);
                                    if (bondSParent != null)
                                    {
                                        for (int m = bondSParent.Count - 1; m >= 0; m--)
                                        {
                                            Sgroup sg = (Sgroup)bondSParent[m];
                                            if (sg.HasParent(frag) && (!copyFrag.HasChild(sg)))
                                            {
                                                copyFrag.AddChild(sg);
                                                if (frag != null && frag.HasChild(sg))
                                                {
                                                    frag.RemoveChild(sg);
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }

                //create R group
                otherAtom.RgroupAttachmentPoint = 1;
                // Builds the R group for the id chosen above; the logic item and fragment attached
                // next are tied to the same id.
                Rgroup rgroup = CreateRgroup(rID);
                //set location for rgroup
                Drawing::RectangleF r2d = BBox;
                // Places the R group at the structure's left edge, two average bond lengths beyond
                // the bounding box's Bottom. For example, with Bottom 5 and an average length of
                // 1, y is 7.
                rgroup.Xyz = new CALSARIX.Draw.Utils.Point3d(r2d.Left, r2d.Bottom + 2 * AverageBondLength, 0);
                // create Rgroup logic if needed
                RgroupLogicInfo rLinfo = (RgroupLogicInfo)GetChild(RgroupLogicInfo.OTYPE);
                // Only one RgroupLogicInfo exists per molecule: it is created on first use and
                // reused by later conversions.
                if (rLinfo == null)
                {
                    rLinfo = new RgroupLogicInfo();
                    AddChild(rLinfo);
                }
                // add new logic
                RgroupLogicItem logicItem = new RgroupLogicItem(RgroupLogicItem.OTYPE);
                // The logic item is set to rest H 1, with occurrence "1" and frequency "1". It is
                // added to the logic info, the molecule and the R group, so each of them can reach
                // it.
                logicItem.RgroupNumber = rID;
                logicItem.RestH = 1;
                logicItem.SetProperty(RgroupLogicItem.OCCURENCE, "1");
                logicItem.SetProperty(RgroupLogicItem.FREQUENCY, "1");
                rLinfo.AddChild(logicItem);
                AddChild(logicItem);
                rgroup.AddChild(logicItem);
                //add group as part of the structure
                AddChild(copyFrag);
                // copyFrag becomes a child of both the molecule and the R group, like the logic
                // item.
                rgroup.AddChild(copyFrag);
                Point3d g2pPt3d = copyFrag.Center;
                // Moves the fragment's centre to three average bond lengths right of the R group
                // and level with it. For example, with the R group at (0,7), centre (4,2) and
                // length 1, the translation is (-1,5).
                copyFrag.Translate(rgroup.Xyz.x - g2pPt3d.x + 3 * AverageBondLength, rgroup.Xyz.y - g2pPt3d.y);
            }
            else
            {
                // no data part, delete the original copy atoms
                if ((otherAtoms != null) && (otherAtoms.Count > 0))
                {
                    // With no R atom created, the collected substituent atoms have nothing to
                    // attach to and are destroyed.
                    for (int k = 0, lenCO = otherAtoms.Count; k < lenCO; k++)
                    {
                        Atom oa = (Atom)otherAtoms[k];
                        oa.Destroy();
                    }
                }
            }
            // The ring bond is destroyed in both branches. The ring atom goes only when it has no
            // bonds left, and true reports that the conversion ran.
            bond.Destroy();
            if (ringAtom.BondCount <= 0)
                ringAtom.Destroy();
            return true;
        }

        /// <summary>
        /// Convert pointed bond of the dummy atom into an appropriate bond
        /// </summary>
        public void ConvertInorganicTypeRingBond(Bond bond, Atom ringAtom, Atom otherAtom, MoleculePrefs molPrefs)
        {
            // The ring atom's child atoms are the ring members. If there are none, this block is
            // skipped, ixlarixTypeBonds stays null and the double-bond pass at the end does
            // nothing.
            ArrayList childAtomList = ringAtom.GetChildrenOfType(Atom.OTYPE);
            ArrayList ixlarixTypeBonds = null;
            if (childAtomList != null)
            {
                ArrayList bondList2 = ringAtom.GetChildrenOfType(Bond.OTYPE);
                if (bondList2 != null)
                {
                    // Every ring bond whose order value is at most 2 is reset to single before new
                    // double bonds are chosen; higher orders are kept.
                    for (int i = 0, lenBond = bondList2.Count; i < lenBond; i++)
                    {
                        Bond bd = (Bond)bondList2[i];
                        if ((int)bd.Order <= 2)
                        {
                            bd.Order = Bond.BondTypeEnum.SINGLE;
                        }
                    }
                }

                // In radical-writing mode with more than two ring members, each member gets
                // Radical 2 and no bonds are cached, so no double bonds are set later.
                if (molPrefs.PiBondWriting == MoleculePrefs.PI_RADICALS_WRITE && childAtomList.Count > 2)
                {
                    // Abbreviation groups on the first member are expanded only while radicals are
                    // set. The list holds just the groups this call expanded, so
                    // ContractAbbrevTemp restores only those.
                    var atomList = ExpandAbbrevTemp(childAtomList[0] as Atom);
                    for (int i = 0, lenAtom = childAtomList.Count; i < lenAtom; i++)
                    {
                        Atom atom = (Atom)childAtomList[i];
                        atom.Radical = 2;
                    }
                    ContractAbbrevTemp(atomList);
                }
                else
                {
                    // Otherwise, each ring member gets its own single bond to the atom outside,
                    // turning one ring bond into one bond per member. The ring's own bonds are
                    // then cloned into ixlarixTypeBonds for the double-bond pass.
                    Atom rdA = bond.GetOtherAtom(ringAtom);
                    if (rdA != null)
                    {
                        for (int i = 0, lenAt = childAtomList.Count; i < lenAt; i++)
                        {
                            Atom childAtom = (Atom)childAtomList[i];

                            //create a bond between child atom and the atom outside the ring
                            Bond parentBd = new Bond(Bond.BondTypeEnum.SINGLE, Bond.StereoBondTypeEnum.Empty);
                            // A bond's child nodes are its two end atoms. The bond joins the
                            // molecule and, when rdA has one, rdA's fragment.
                            parentBd.AddChild(childAtom);
                            parentBd.AddChild(rdA);
                            AddChild(parentBd);
                            Fragment frag = (Fragment)(rdA.GetParent(Fragment.OTYPE));

                            if (frag != null)
                            {
                                frag.AddChild(parentBd);
                            }
                        }
                    }
                    //only cache bonds of inorganic type ring atoms
                    ixlarixTypeBonds = (ArrayList)ringAtom.GetChildrenOfType(Bond.OTYPE).Clone();

                }

            }
            // firstNeighborAtom is the first ring member bonded to fewer than two other members,
            // that is, an open end of the ring chain. In a closed ring every member has two such
            // neighbours, so it stays null.
            Atom firstNeighborAtom = null;
            if (childAtomList != null)
            {
                for (int i = 0, lenAt = childAtomList.Count; i < lenAt; i++)
                {
                    Atom nbA = (Atom)childAtomList[i];
                    if (GetNumberOfNeighborAtoms(nbA, ringAtom) < 2 && firstNeighborAtom == null)
                    {
                        firstNeighborAtom = nbA;
                    }
                }

                // For a closed ring with an odd bond count, each charged member moves the cached
                // bond one step beyond each of its ring neighbours to the front. The double-bond
                // pass then starts away from the charge.
                if ((firstNeighborAtom == null) && (ixlarixTypeBonds != null && (ixlarixTypeBonds.Count % 2 > 0)))
                {
                    //odd count of bonds to ring .... so either pick an outside N or O and make the bond to it double or
                    //pick an charged ring atom and off we go.
                    for (int i = 0, lenAt = childAtomList.Count; i < lenAt; i++)
                    {
                        Atom nbA = (Atom)childAtomList[i];
                        if (nbA.Charge != 0)
                        {
                            ArrayList ringNbBonds = nbA.Bonds; //should always be on two bonds in a ring or it indicates a branching ring
                            for (int j = 0, lenBond = ringNbBonds.Count; j < lenBond; j++)
                            {
                                Bond rgBondNb = (Bond)ringNbBonds[j];
                                int ind = ixlarixTypeBonds.IndexOf(rgBondNb);
                                if (ind >= 0) //it is one of the ringBonds that we are ok
                                {
                                    Atom oaOwb = rgBondNb.GetOtherAtom(nbA);

                                    if (oaOwb != null)
                                    {
                                        Bond bd3 = GetNextBond(oaOwb, rgBondNb, ixlarixTypeBonds);
                                        if (bd3 != null)
                                        {

                                            ind = ixlarixTypeBonds.IndexOf(bd3);
                                            ixlarixTypeBonds.RemoveAt(ind);
                                            ixlarixTypeBonds.Insert(0, bd3);
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
            // The outside atom is taken before the ring bond is destroyed. An atom's bonds are its
            // Bond-type parents, so an empty list means it is now isolated.
            Atom rbA = bond.GetOtherAtom(ringAtom);
            bond.Destroy(); //destroy ring bond
            if (rbA.GetParentsOfType(Bond.OTYPE) == null || (rbA.GetParentsOfType(Bond.OTYPE)).Count == 0)
            {
                Fragment parentFrag = (Fragment)(rbA.GetParent(Fragment.OTYPE));
                if (parentFrag != null)
                {
                    // remove connection from current fragment
                    parentFrag.RemoveChild(rbA);
                }
                // create a new connection
                parentFrag = new Fragment();
                // The isolated atom moves into a fresh fragment under its molecule, so it no
                // longer sits in the ring's fragment.
                Molecule parentMol = (Molecule)(rbA.GetParent(Molecule.OTYPE));
                if (parentMol != null)
                {
                    parentMol.AddChild(parentFrag);
                }
                parentFrag.AddChild(rbA);
            }



            // Destroyed here only after the outside atom is handled, since rbA was found through
            // the ring bond.
            if (ringAtom.BondCount <= 0)
                ringAtom.Destroy();  // destroy ring atom if no bonds are left

            if (ixlarixTypeBonds != null && ixlarixTypeBonds.Count > 0)
            {
                if (firstNeighborAtom != null)
                {
                    // With an open chain, the end atom's cached bonds are moved to the front, so
                    // the first double bond starts at the chain end.
                    ArrayList rBonds = firstNeighborAtom.Bonds;
                    for (int i = 0, lenRbonds = rBonds.Count; i < lenRbonds; i++)
                    {
                        Bond bn = (Bond)rBonds[i];
                        int ind = ixlarixTypeBonds.IndexOf(bn);
                        if (ind >= 0)
                        {
                            ixlarixTypeBonds.RemoveAt(ind);
                            ixlarixTypeBonds.Insert(0, bn);
                        }
                    }
                }

                // The front cached bond becomes the first double bond if its order value is at
                // most 2.
                Bond bd = (Bond)ixlarixTypeBonds[0];
                if ((int)bd.Order <= 2)
                {
                    bd.Order = Bond.BondTypeEnum.DOUBLE;

                }
                // The walk runs away from firstNeighborAtom; for a closed ring it starts from atom
                // 0 of the first bond, with atom 1 as the far side.
                Atom bondingAtom = null;
                if (firstNeighborAtom != null)
                {
                    bondingAtom = bd.GetOtherAtom(firstNeighborAtom);
                }
                else
                {
                    bondingAtom = bd.GetAtom(0);
                    firstNeighborAtom = bd.GetAtom(1);
                }
                Bond ld = bd;
                Bond newBd = null;
                if (bondingAtom != null)
                {
                    // Steps from bond to bond around the cached ring bonds and stops at a dead
                    // end, at the first bond again, or at an uncached bond. The walk also ends if
                    // bondingAtom becomes null.
                    do
                    {
                        newBd = GetNextBond(bondingAtom, ld, ixlarixTypeBonds);

                        if ((newBd == null) || (newBd == bd) || (ixlarixTypeBonds.IndexOf(newBd) < 0))
                        {
                            break;
                        }
                        bool noRadicalO = false;
                        if (newBd.GetAtom(0).Charge != 0)
                        {
                            noRadicalO = true;
                        }
                        if (!noRadicalO && newBd.GetAtom(1).Charge != 0)
                        {
                            noRadicalO = true;
                        }

                        // A bond becomes double only if the previous bond's order value is below
                        // 2, neither end is charged, it shares no atom with the first double bond,
                        // and its own order value is at most 2. This keeps double bonds from
                        // touching each other.
                        if (((int)ld.Order < 2) && (!noRadicalO) && ((!bd.HasChild(newBd.GetAtom(0))) && (!bd.HasChild(newBd.GetAtom(1)))) && (int)newBd.Order <= 2)
                        {
                            newBd.Order = Bond.BondTypeEnum.DOUBLE;
                        }
                        bondingAtom = newBd.GetOtherAtom(bondingAtom);
                        ld = newBd;
                    }
                    while (bondingAtom != null);
                }
            }
        }



        /// <summary>
        /// Returns null when the atom has no Sgroup parents or none needed changing. Only SUP
        /// groups that were not already expanded are flipped and recorded.
        /// </summary>
        private static ArrayList ExpandAbbrevTemp(Atom atom)
        {
            ArrayList parents = atom.GetParentsOfType(Sgroup.OTYPE);
            if (parents == null)
                return parents;

            ArrayList undoList = null;
            foreach (Sgroup node in parents)
            {
                if (node.Type.Equals("SUP"))
                {
                    if (!node.ExpandedFlag)
                    {
                        node.ExpandedFlag = true;
                        if (undoList == null)
                            undoList = new ArrayList();
                        undoList.Add(node);
                    }
                }
            }
            return undoList;
        }
        /// <summary>
        /// A null list, as returned when nothing was expanded, makes this a no-op.
        /// </summary>
        private static void ContractAbbrevTemp(ArrayList list)
        {
            if (list == null)
                return;
            foreach (var item in list)
            {
                ((Sgroup)item).ExpandedFlag = false;
            }
        }
        /// <summary>
        /// Returns the first bond of nextAtom, in its Bonds order, that is in the cache and is not
        /// previousBond. Returns null at a chain end.
        /// </summary>
        private static Bond GetNextBond(Atom nextAtom, Bond previousBond, ArrayList ixlarixTypeBonds)
        {
            var bonds = nextAtom.Bonds;
            for (int i = 0, lenBd = bonds.Count; i < lenBd; i++)
            {
                Bond bd = (Bond)bonds[i];

                int idx = ixlarixTypeBonds.IndexOf(bd);
                if ((bd != previousBond) && (idx >= 0))
                {
                    return bd;
                }
            }
            return null;

        }
        /// <summary>
        /// Counts ring members bonded to the atom. In a closed ring each member scores 2, and a
        /// chain end scores less.
        /// </summary>
        private static int GetNumberOfNeighborAtoms(Atom atom, Atom ringAtom)
        {
            int nC = 0;
            ArrayList allAtoms = ringAtom.GetChildrenOfType(Atom.OTYPE);
            for (int i = 0, lenAtom = allAtoms.Count; i < lenAtom; i++)
            {
                if (((Atom)allAtoms[i]).HasBondToAtom(atom))
                    nC = nC + 1;
            }
            return nC;

        }

        /// <summary>
        /// Returns the atoms reachable from the selection without crossing ringBond at the first
        /// step; the start atom is always first in the list.
        /// </summary>
        private static ArrayList FindConnectedAtom(Atom selectedAtom, Bond ringBond)
        {
            // get connected atom for creation of Sup Group
            ArrayList connectedAtoms = new ArrayList();
            // A ring-atom selection is replaced by its first child whose free valence for its
            // element at charge 0 is above 2 and that has at most two bonds. If no child matches,
            // the selection is kept.
            if (selectedAtom.Ring_Atom)
            {
                // search its child atom
                ArrayList childAtoms = selectedAtom.GetChildrenOfType(Atom.OTYPE);
                if ((childAtoms != null) && (childAtoms.Count > 0))
                {
                    for (int i = 0, len = childAtoms.Count; i < len; i++)
                    {
                        Atom child = (Atom)childAtoms[i];
                        int validBonds = selectedAtom.ParentMoleculePTable.InstanceFreeValence(child.Type, 0);
                        if ((validBonds > 2) && (child.BondCount <= 2))
                        {
                            selectedAtom = child;
                            break;
                        }
                    }
                }
            }
            connectedAtoms.Add(selectedAtom);
            ArrayList bonds = selectedAtom.Bonds;
            if (bonds != null)
            {
                for (int i = 0, lenBd = bonds.Count; i < lenBd; i++)
                {
                    Bond connBnd = (Bond)bonds[i];
                    if (connBnd != ringBond) // skip ring bond
                    {
                        FindConnectedAtomImpl(connBnd.GetOtherAtom(selectedAtom), connectedAtoms);
                    }
                }
            }
            return connectedAtoms;
        }

        /// <summary>
        /// Depth-first flood fill through every bond. The IndexOf test stops revisits, so cycles
        /// end and each atom appears once. It returns the same list it fills.
        /// </summary>
        private static ArrayList FindConnectedAtomImpl(Atom atom, ArrayList selectedAtoms)
        {
            if (atom != null)
            {
                if (selectedAtoms.IndexOf(atom) < 0)
                {
                    selectedAtoms.Add(atom);
                    ArrayList connBonds = atom.Bonds;
                    if (connBonds != null)
                    {
                        for (int i = 0, lenBd = connBonds.Count; i < lenBd; i++)
                        {
                            FindConnectedAtomImpl(((Bond)connBonds[i]).GetOtherAtom(atom), selectedAtoms);
                        }
                    }
                }
            }
            return selectedAtoms;
        }

        #region Extended Properties

        /// <summary>
        /// get sketch settings properties
        /// </summary>
        public static string[] SketchPropertyNameList
        {
            // Static array shared by all molecules; CopySketchPropertiesTo reads property names
            // from it.
            get { return _sketchPorpertyNameList; }
        }

        #endregion

        #region Sketch Preference Properties
        /// <summary>
        /// Chemical label font.
        /// </summary>
        [XmlIgnore]
        public Drawing::Font ChemLabelFont
        {
            get { return _chemLabelFont; }
            set
            {
                // A new Font replaces the old one only if it is a different object and its
                // invariant-culture string differs. Two separate "Arial, 10pt" fonts therefore
                // keep the first object.
                if (!ReferenceEquals(_chemLabelFont, value))
                {
                    var converter = ComponentModel::TypeDescriptor.GetConverter(typeof(Drawing::Font));
                    string fontString1 = converter.ConvertToString(null, Globalization::CultureInfo.InvariantCulture, _chemLabelFont);
                    string fontString2 = converter.ConvertToString(null, Globalization::CultureInfo.InvariantCulture, value);
                    if (fontString1 != fontString2)
                        _chemLabelFont = value;
                }
            }
        }

        /// <summary>
        ///  Configuration label font.
        /// </summary>
        [XmlIgnore]
        public Drawing::Font ConfigLabelFont
        {
            get { return _configLabelFont; }
            set
            {
                // Same two-step comparison as ChemLabelFont: equal invariant-culture strings keep
                // the existing Font object.
                if (!ReferenceEquals(_configLabelFont, value))
                {
                    var converter = ComponentModel::TypeDescriptor.GetConverter(typeof(Drawing::Font));
                    string fontString1 = converter.ConvertToString(null, Globalization::CultureInfo.InvariantCulture, _configLabelFont);
                    string fontString2 = converter.ConvertToString(null, Globalization::CultureInfo.InvariantCulture, value);
                    if (fontString1 != fontString2)
                        _configLabelFont = value;

                }
            }
        }

        /// <summary>
        /// foreground color of molecule.
        /// </summary>
        public Drawing::Color ForeColor
        {
            get { return _foreColor; }
            set
            {
                // Same value: the field is left as is.
                if (_foreColor != value)
                {
                    _foreColor = value;
                }
            }
        }

        /// <summary>
        /// foreground color of molecule when it is highlighted.
        /// </summary>
        public Drawing::Color HighlightColor
        {
            get { return _highlightColor; }
            set
            {
                if (_highlightColor != value)
                {
                    _highlightColor = value;
                }
            }
        }

        /// <summary>
        /// Line width of Molecule
        /// </summary>
        public double BondLineThickness
        {
            get { return _bondLineThickness; }
            set { _bondLineThickness = value; }
        }

        /// <summary>
        /// Standard bond length.
        /// </summary>
        public double StandardBondLength
        {
            get { return _standardBondLength; }
            set { _standardBondLength = value; }
        }

        /// <summary>
        /// hydrogen display mode.
        /// </summary>
        public CALSARIX.Draw.Renderer.Preferences.HydrogenDisplayMode HydrogenDisplayMode
        {
            get { return _hydDispMode; }
            set { _hydDispMode = value; }
        }

        /// <summary>
        /// display atom valence
        /// </summary>
        public bool AtomValenceDisplay
        {
            get { return _atomValenceDisplay; }
            set { _atomValenceDisplay = value; }
        }

        /// <summary>
        /// display sulfur in cys monomer.
        /// </summary>
        public bool DisplaySulfurInCysSequence
        {
            get { return DisplaySinCys; }
            set { DisplaySinCys = value; }
        }
        /// <summary>
        /// reveal implicit carbon labels on carbon atoms attached only to two neighboring atoms.
        /// </summary>
        public bool CarbonLabelDisplay
        {
            get { return _carbonLabelDisplay; }
            set { _carbonLabelDisplay = value; }
        }

        /// <summary>
        /// The white space between atom label and the bond attachment point, multiple of bond length.
        /// </summary>
        public double TextBorder
        {
            get { return _textBorder; }
            set { _textBorder = value; }
        }

        /// <summary>
        /// Unit dash spacing, multiple of bond length.
        /// </summary>
        public double DashSpacing
        {
            get { return _dashSpacing; }
            set { _dashSpacing = value; }
        }

        /// <summary>
        /// Double bond line spacing, multiple of bond length.
        /// </summary>
        public double DoubleBondWidth
        {
            get { return _doubleBondWidth; }
            set { _doubleBondWidth = value; }
        }

        /// <summary>
        /// Wedge bond width, multiple of bond length.
        /// </summary>
        public double WedgeWidth
        {
            get { return _wedgeWidth; }
            set { _wedgeWidth = value; }
        }

        /// <summary>
        /// font string for chemical label.
        /// </summary>
        public string ChemLabelFontString
        {
            get
            {
                // Uses the invariant culture, so the string is the same on every machine. This
                // string property, not the XmlIgnore'd Font, is what XmlSerializer can write.
                var converter = ComponentModel::TypeDescriptor.GetConverter(typeof(Drawing::Font));
                return converter.ConvertToString(null, Globalization::CultureInfo.InvariantCulture, _chemLabelFont);
            }
            set
            {
                var converter = ComponentModel::TypeDescriptor.GetConverter(typeof(Drawing::Font));
                // The stored font is re-parsed only when the incoming string differs from the
                // current one; an equal string keeps the existing Font object.
                string fontString = converter.ConvertToString(null, Globalization::CultureInfo.InvariantCulture, _chemLabelFont);
                if (fontString != value)
                    _chemLabelFont = (Drawing::Font)converter.ConvertFromString(null, Globalization::CultureInfo.InvariantCulture, value);
            }
        }

        /// <summary>
        /// font string for configuration label.
        /// </summary>
        public string ConfigLabelFontString
        {
            get
            {
                var converter = ComponentModel::TypeDescriptor.GetConverter(typeof(Drawing::Font));
                return converter.ConvertToString(null, Globalization::CultureInfo.InvariantCulture, _configLabelFont);
            }
            set
            {
                var converter = ComponentModel::TypeDescriptor.GetConverter(typeof(Drawing::Font));
                // Same comparison as ChemLabelFontString, applied to the configuration font.
                string fontString = converter.ConvertToString(null, Globalization::CultureInfo.InvariantCulture, _configLabelFont);
                if (fontString != value)
                    _configLabelFont = (Drawing::Font)converter.ConvertFromString(null, Globalization::CultureInfo.InvariantCulture, value);
            }
        }

        /// <summary>
        /// color string value for substance and moiety wireframe.
        /// </summary>
        public string ForeColorString
        {
            get
            {
                // Converts through the Color type converter in the invariant culture. Unlike the
                // font strings, the setter always assigns.
                return _ColorToString(_foreColor);
            }
            set
            {
               _foreColor = _StringToColor(value);
            }
        }

        /// <summary>
        /// The invariant culture keeps ForeColorString stable across locales; _StringToColor
        /// reverses it.
        /// </summary>
        private string _ColorToString(Drawing::Color color)
        {
            return ComponentModel::TypeDescriptor.GetConverter(typeof(Drawing::Color)).ConvertToString(null, Globalization::CultureInfo.InvariantCulture, color);
        }
        private Drawing::Color _StringToColor(string colorString)
        {
            return (Drawing::Color)ComponentModel::TypeDescriptor.GetConverter(typeof(Drawing::Color)).ConvertFromString(null, Globalization::CultureInfo.InvariantCulture, colorString);
        }

        /// <summary>
        /// color atom by atom type in the molecule.
        /// </summary>
        public bool ColorAtomsByTypeInSketch
        {
            get { return _ColorAtomsByTypeInSketch; }
            set { _ColorAtomsByTypeInSketch = value; }
        }
        /// <summary>
        /// keep R/S label in the molecule.
        /// </summary>
        public bool KeepRSLabelsInSketch
        {
            get { return _keepRSLabelsInSketch; }
            set { _keepRSLabelsInSketch = value; }
        }

        /// <summary>
        /// convert ring bond into one-to-many bonds on the molecule.
        /// </summary>
        public bool ConvertRingBondIntoOneToMany
        {
            get { return _convertRingBondIntoOneToMany; }
            set { _convertRingBondIntoOneToMany = value; }
        }

        /// <summary>
        /// label for atom centered R.
        /// </summary>
        public string RLabelAtAbsCenter
        {
            get { return _RLabelAtAbsCenter; }
            set { _RLabelAtAbsCenter = value; }
        }

        /// <summary>
        /// label for atom centered S.
        /// </summary>
        public string SLabelAtAbsCenter
        {
            get { return _SLabelAtAbsCenter; }
            set { _SLabelAtAbsCenter = value; }
        }

        /// <summary>
        /// label for "and" centered R.
        /// </summary>
        public string RLabelAtAndCenter
        {
            get { return _RLabelAtAndCenter; }
            set { _RLabelAtAndCenter = value; }
        }

        /// <summary>
        /// label for "and" centered S.
        /// </summary>
        public string SLabelAtAndCenter
        {
            get { return _SLabelAtAndCenter; }
            set { _SLabelAtAndCenter = value; }
        }

        /// <summary>
        /// label for "or" centered R.
        /// </summary>
        public string RLabelAtOrCenter
        {
            get { return _RLabelAtOrCenter; }
            set { _RLabelAtOrCenter = value; }
        }

        /// <summary>
        /// label for "or" centered S.
        /// </summary>
        public string SLabelAtOrCenter
        {
            get { return _SLabelAtOrCenter; }
            set { _SLabelAtOrCenter = value; }
        }
        #endregion

        /// <summary>
        /// remove sketch preference
        /// </summary>
        public void RemoveSketchHeaderProperties()
        {
            // ChemLabelFont is cleared through its setter, so its comparison logic runs, not a
            // direct field write.
            this.ForeColor = Drawing::Color.Empty;
            this.FillColor = Drawing::Color.Empty;
            this.ChemLabelFont = null ;

        }

        /// <summary>
        /// copy the current sketch header preference to the Molecule mol
        /// </summary>
        /// <param name="mol"></param>
        public void CopySketchPropertiesTo(Molecule mol)
        {
            // Each listed name is looked up as a public property of this object's runtime type,
            // and its value is read from this and set on mol. Names with no matching property are
            // skipped.
            if (SketchPropertyNameList.Length > 0)
            {
                for (int i = 0; i < SketchPropertyNameList.Length; i++)
                {
                    PropertyInfo prp = this.GetType().GetProperty(SketchPropertyNameList[i]);
                    if (prp != null)
                    {
                        prp.SetValue(mol, prp.GetValue(this, null), null);
                    }
                }
            }
        }

        /// <summary>
        /// get single OLE object id if there is one of them
        /// </summary>
        /// <returns></returns>
        public int GetSingleOLEObjectID()
        {
            // Only a molecule with exactly two child node types is checked. If one of them is
            // OleObj.OTYPE, the Id of the first ChemGraphicsObject of that type is returned; any
            // other shape gives -1.
            if ((ChildrenTypes != null) && (ChildrenTypes.Count == 2))
            {
                var child = ChildrenTypes.GetEnumerator();
                while (child.MoveNext())
                {
                    NodeProperty nodeProperty = (NodeProperty)child.Current;
                    if (nodeProperty == OleObj.OTYPE)
                    {
                        foreach (var item in GetChildrenOfType(nodeProperty))
                        {
                            if (item is ChemGraphicsObject)
                            {
                                ChemGraphicsObject chemGObj = (ChemGraphicsObject)item;
                                if (chemGObj != null)
                                {
                                    return chemGObj.Id;
                                }
                            }

                        }
                    }
                }
            }
            return -1;
        }
        /// <summary>
        /// Reset "crossed bond" marks
        /// </summary>
        public void ResetCrossedBonds()
        {
            // Clearing the list and setting it to null makes the next read of CrossedBonds rebuild
            // it from the current bonds.
            if (_crossedBonds != null)
            {
                _crossedBonds.Clear();
                _crossedBonds = null;
            }
        }
        /// <summary>
        /// Keep track of "Crossed" bonds.
        /// </summary>
        public ArrayList CrossedBonds
        {
            get
            {
                ArrayList bonds = Bonds;
                // Built lazily on first read and then cached, even when empty. Later changes to a
                // bond's Crossed flag are not seen until ResetCrossedBonds runs. With no bonds,
                // this stays null.
                if (_crossedBonds == null && bonds != null && bonds.Count > 0)
                {
                    _crossedBonds = new ArrayList();
                    foreach (Bond bd in bonds)
                    {
                        if (bd.Crossed)
                        {
                            _crossedBonds.Add(bd);
                        }
                    }
                }
                return _crossedBonds;
            }

        }
        /// <summary>
        /// Refresh displayed tag data
        /// </summary>
        public void RefreshTagData()
        {
            ArrayList sgroups = Sgroups;
            if (sgroups != null)
            {
                foreach (Sgroup sgroup in sgroups)
                {
                    // Only DAT groups whose DataTagChar is exactly one character long regenerate
                    // their tag data.
                    if (sgroup.Type.Equals("DAT"))
                    {
                        if (sgroup.DataTagChar.Length > 0 && sgroup.DataTagChar.Length < 2)
                        {
                            sgroup.CreateTagData();
                        }
                    }
                }
            }
        }
        /// <summary>
        /// this can be used to pass across sketch feature data of atoms, bonds and sgroups: color, thickness, hydrogen display, font
        /// </summary>
        public void CreateTemporaryDataSgroupForSketchFeature()
        {
            // Each atom, bond and Sgroup passes AddToData one key/value pair per feature set away
            // from its default. A style with several flags adds one entry per flag, for example
            // "B" then "I" for bold italic.
            ArrayList data = new ArrayList();
            if (AtomCount > 0)
            {
                foreach (Atom atom in Atoms)
                {
                    if (atom.PenColor != Drawing::Color.Empty)
                    {
                        // Atoms and Sgroups share the key CALSARIX_DRAW_COLOR, while bonds use
                        // CALSARIX_DRAW_COLOR_BOND.
                        AddToData(atom, data, "CALSARIX_DRAW_COLOR", atom.PenColor.ToString());
                    }
                    if (atom.HPosition != Atom.HPositionEnum.OFF)
                    {
                        // The hydrogen position is written as the numeric value of its enum; OFF
                        // writes nothing.
                        AddToData(atom, data, "CALSARIX_DRAW_HPOS", ((int)atom.HPosition).ToString());
                    }
                    if (atom.DisplayHydrogens != Atom.HDisplayEnum.OFF && atom.DisplayHydrogens != Atom.HDisplayEnum.NONE)
                    {
                        // Both OFF and NONE count as no hydrogen display and write nothing.
                        AddToData(atom, data, "CALSARIX_DRAW_HDIS", ((int)atom.DisplayHydrogens).ToString());
                    }
                    if (atom.Font_Name != string.Empty)
                    {
                        AddToData(atom, data, "CALSARIX_DRAW_FONTNAME", atom.Font_Name);
                    }
                    if (atom.Size > 0)
                    {
                        AddToData(atom, data, "CALSARIX_DRAW_FONTSIZE", atom.Size.ToString());
                    }
                    // Regular is passed as the default, so an object with no style of its own
                    // writes no style entries.
                    Drawing::FontStyle style = atom.GetFontStyle(Drawing::FontStyle.Regular);
                    if (style != Drawing::FontStyle.Regular)
                    {
                        if ((style & Drawing::FontStyle.Bold) == Drawing::FontStyle.Bold)
                        {
                            AddToData(atom, data, "CALSARIX_DRAW_FONTSTYLE", "B");
                        }
                        if ((style & Drawing::FontStyle.Italic) == Drawing::FontStyle.Italic)
                        {
                            AddToData(atom, data, "CALSARIX_DRAW_FONTSTYLE", "I");
                        }
                        if ((style & Drawing::FontStyle.Underline) == Drawing::FontStyle.Underline)
                        {
                            AddToData(atom, data, "CALSARIX_DRAW_FONTSTYLE", "U");
                        }
                    }
                }
            }
            if (BondCount > 0)
            {
                foreach (Bond bond in Bonds)
                {
                    if (bond.PenColor != Drawing::Color.Empty)
                    {
                        AddToData(bond, data, "CALSARIX_DRAW_COLOR_BOND", bond.PenColor.ToString());
                    }
                    // Only a positive pen width is recorded; zero or negative widths write
                    // nothing.
                    if (bond.PenWidth > 0)
                    {
                        AddToData(bond, data, "CALSARIX_DRAW_THICKNESS", bond.PenWidth.ToString());
                    }
                    if (bond.AltStereoDisplay)
                    {
                        AddToData(bond, data, "CALSARIX_DRAW_ALTSTEREODISPLAY", "true");
                    }
                    if (bond.Font_Name != string.Empty)
                    {
                        AddToData(bond, data, "CALSARIX_DRAW_FONTNAME", bond.Font_Name);
                    }
                    if (bond.Size > 0)
                    {
                        AddToData(bond, data, "CALSARIX_DRAW_FONTSIZE", bond.Size.ToString());
                    }
                    Drawing::FontStyle style = bond.GetFontStyle(Drawing::FontStyle.Regular);
                    if (style != Drawing::FontStyle.Regular)
                    {
                        if ((style & Drawing::FontStyle.Bold) == Drawing::FontStyle.Bold)
                        {
                            AddToData(bond, data, "CALSARIX_DRAW_FONTSTYLE", "B");
                        }
                        if ((style & Drawing::FontStyle.Italic) == Drawing::FontStyle.Italic)
                        {
                            AddToData(bond, data, "CALSARIX_DRAW_FONTSTYLE", "I");
                        }
                        if ((style & Drawing::FontStyle.Underline) == Drawing::FontStyle.Underline)
                        {
                            AddToData(bond, data, "CALSARIX_DRAW_FONTSTYLE", "U");
                        }
                    }
                }
            }
            if (SgroupCount > 0)
            {
                var roots = Sgroups;
                // Sgroups carry no hydrogen or stereo entries, only color, thickness and font
                // features.
                for (int i = 0; i < roots.Count; i++)
                {
                    Sgroup sg = roots[i] as Sgroup;
                    if (sg.PenColor != Drawing::Color.Empty)
                    {
                        AddToData(sg, data, "CALSARIX_DRAW_COLOR", sg.PenColor.ToString());
                    }
                    if (sg.PenWidth > 0)
                    {
                        AddToData(sg, data, "CALSARIX_DRAW_THICKNESS", sg.PenWidth.ToString());
                    }
                    if (sg.Font_Name != string.Empty)
                    {
                        AddToData(sg, data, "CALSARIX_DRAW_FONTNAME", sg.Font_Name);
                    }
                    if (sg.Size > 0)
                    {
                        AddToData(sg, data, "CALSARIX_DRAW_FONTSIZE", sg.Size.ToString());
                    }
                    Drawing::FontStyle style = sg.GetFontStyle(Drawing::FontStyle.Regular);
                    if (style != Drawing::FontStyle.Regular)
                    {
                        if ((style & Drawing::FontStyle.Bold) == Drawing::FontStyle.Bold)
                        {
                            AddToData(sg, data, "CALSARIX_DRAW_FONTSTYLE", "B");
                        }
                        if ((style & Drawing::FontStyle.Italic) == Drawing::FontStyle.Italic)
                        {
                            AddToData(sg, data, "CALSARIX_DRAW_FONTSTYLE", "I");
                        }
                        if ((style & Drawing::FontStyle.Underline) == Drawing::FontStyle.Underline)
                        {
                            AddToData(sg, data, "CALSARIX_DRAW_FONTSTYLE", "U");
                        }
                    }
                }
            }
        }
    }
}
