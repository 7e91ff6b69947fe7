/*
 * Prepares an Sgroup for SKC output. It records which atoms, bonds, attachment points, fragments
 * and parent Sgroups the Sgroup crosses, then places it, sometimes after rebuilding the fragment
 * tree around it, in the container list where it will be written. The work branches on Type: data
 * Sgroups fold every fragment they touch into one; link nodes collect the bonds of their inner
 * atom; abbreviations either stay expanded or are collapsed into a new alias atom that takes over
 * their atoms and crossing bonds; any other type goes in or beside the container holding its
 * atoms, or into the top-level list. A node's CNode names its container and its CList is that
 * container's Objects list, and each move of an atom into another container here resets both. The
 * preparedForSk flag set at the end lets a data Sgroup prepare a parent Sgroup first and skip one
 * already done, using GetChildrenParent to find that parent's container.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Drawing.Drawing2D;
using System.Collections;
using CALSARIX.Draw.Nodes;
using CALSARIX.Draw.Utils;
using CALSARIX.Draw.Chemistry.IO;

namespace CALSARIX.Draw.Chemistry
{
    /// <summary>
    /// Summary description: Sgroup draw object
    /// </summary>
    public partial class Sgroup : ChemObject
    {
        /// <summary>
        /// Prepare the Object to write into the xml file
        /// </summary>
        /// <param name="w">SkcWriter Object</param>
        /// <param name="al">ArrayList</param>
        [SuppressMessage("Microsoft.Maintainability", "CA1502:AvoidExcessiveComplexity")]
        public override void PrepareSkObjects(SkcWriter w, System.Collections.ArrayList al)
        {
            // Data Sgroup: gather every outermost atom, visible bond, parent Sgroup and fragment
            // it touches, then fold all those fragments into the first one so the Sgroup can be
            // placed inside a single fragment.
            if (this.Type.Equals(Sgroup.TYPE_DATA))
            {
                // The lists are recreated on every call, so preparing twice starts from empty
                // lists instead of appending to the earlier result.
                crossingAtoms = new System.Collections.ArrayList();
                crossingBonds = new System.Collections.ArrayList();
                crossingSgrps = new System.Collections.ArrayList();
                crossingFrags = new System.Collections.ArrayList();
                System.Collections.ArrayList tem = GetChildrenOfType(Atom.OTYPE);
                if (tem != null)
                {
                    foreach (Atom atom in tem)
                    {
                        Atom tmp = atom;
                        // Atoms nested inside another atom, as the collapse step below nests
                        // abbreviation atoms inside an alias atom, are walked up through CNode to
                        // the outermost atom, whose CNode is then cast to the fragment.
                        while (tmp.CNode is Atom)
                        {
                            tmp = (Atom)tmp.CNode;
                        }
                        Fragment frag = (Fragment)tmp.CNode;
                        // Duplicates are skipped because several child atoms can resolve to the
                        // same outermost atom or the same fragment.
                        if (!this.crossingAtoms.Contains(tmp))
                        {
                            this.crossingAtoms.Add(tmp);
                        }
                        if (!this.crossingFrags.Contains(frag))
                        {
                            this.crossingFrags.Add(frag);
                        }
                    }
                }

                // Bonds are handled through their first atom only; that atom alone decides the
                // bond's fragment and whether the bond is hidden inside a nested atom.
                System.Collections.ArrayList bondList = GetChildrenOfType(Bond.OTYPE);

                if (bondList != null)
                {
                    foreach (Bond bond in bondList)
                    {
                        Atom atom = (Atom)bond.Atoms[0];
                        while (atom.CNode is Atom)
                        {
                            atom = (Atom)atom.CNode;
                        }
                        Fragment frag = (Fragment)atom.CNode;
                        // If the first atom was not nested, the bond is visible at fragment level
                        // and is recorded itself; otherwise the outer atom hiding it is recorded
                        // instead, so a bond inside a collapsed alias atom contributes that alias
                        // atom.
                        if (atom == (Atom)bond.Atoms[0])
                        {
                            if (!this.crossingBonds.Contains(bond))
                            { this.crossingBonds.Add(bond); }
                        }
                        else if (!this.crossingAtoms.Contains(atom))
                        {
                            this.crossingAtoms.Add(atom);
                        }
                        if (!this.crossingFrags.Contains(frag))
                        {
                            this.crossingFrags.Add(frag);
                        }
                    }
                }

                // Each parent Sgroup is recorded; for abbreviation parents the outermost atoms of
                // their atoms are recorded as crossing atoms too.
                System.Collections.ArrayList tempS = GetParentsOfType(Sgroup.OTYPE);
                if (tempS != null)
                {
                    foreach (Sgroup sgroup in tempS)
                    {
                        if (sgroup.Type == TYPE_ABBREV)
                        {
                            System.Collections.ArrayList atomList = sgroup.GetChildrenOfType(Atom.OTYPE);
                            if (atomList != null)
                            {
                                foreach (Atom atom in atomList)
                                {
                                    Atom tmp = atom;
                                    while (tmp.CNode is Atom)
                                    {
                                        tmp = (Atom)tmp.CNode;
                                    }
                                    if (!this.crossingAtoms.Contains(tmp))
                                    {
                                        this.crossingAtoms.Add(tmp);
                                    }
                                }
                            }
                        }
                        if (!this.crossingSgrps.Contains(sgroup))
                        {
                            this.crossingSgrps.Add(sgroup);
                        }

                        // The parent's fragment is looked up first as a Fragment, then as a
                        // FragmentGroup, and at most one of them is added.
                        Fragment parFrag = (Fragment)sgroup.GetParent(Fragment.OTYPE);
                        FragmentGroup parFragGroup = (FragmentGroup)sgroup.GetParent(FragmentGroup.OTYPE);
                        if (parFrag != null && !this.crossingFrags.Contains(parFrag))
                        {
                            this.crossingFrags.Add(parFrag);
                        }
                        else if (parFragGroup != null && !this.crossingFrags.Contains(parFragGroup))
                        {
                            this.crossingFrags.Add(parFragGroup);
                        }
                        else
                        {
                            // With neither found, the parent Sgroup is prepared first unless
                            // preparedForSk shows it already was, so its atoms sit in their final
                            // container before that container is read.
                            if (!sgroup.preparedForSk)
                            {
                                sgroup.PrepareSkObjects(w, al);
                            }
                            Node node = sgroup.GetChildrenParent();
                            // Fragments in that container's own container list whose Objects
                            // contain the container are added as crossing fragments as well.
                            if (node != null && node is Fragment && ((Fragment)node).CList != null && ((Fragment)node).CList.Count > 0)
                            {
                                foreach (Node nd in ((Fragment)node).CList)
                                {
                                    if (nd is Fragment && ((Fragment)nd).Objects.Contains(node) && !this.crossingFrags.Contains(nd))
                                    {
                                        this.crossingFrags.Add(nd);
                                    }
                                }
                            }
                        }
                    }
                }

                // Merge loop: each object of the second crossing fragment is appended to the
                // first, the emptied fragment is marked SkcWritten and removed from its container
                // list and from crossingFrags, and this repeats until one is left. With F1, F2 and
                // F3, all objects end in F1 and F2 and F3 are gone from their lists.
                while (crossingFrags.Count > 1)
                {
                    foreach (Node nd in ((Fragment)this.crossingFrags[1]).Objects)
                    {
                        ((Fragment)this.crossingFrags[0]).Objects.Add(nd);
                        // Only atoms get CNode and CList repointed to the surviving fragment here;
                        // other moved nodes are not touched.
                        if (nd is Atom)
                        {
                            ((Atom)nd).CNode = (Node)this.crossingFrags[0];
                            ((Atom)nd).CList = ((Fragment)this.crossingFrags[0]).Objects;
                        }
                    }
                    ((Fragment)this.crossingFrags[1]).SkcWritten = true;
                    ((Fragment)this.crossingFrags[1]).CList.Remove(this.crossingFrags[1]);
                    this.crossingFrags.Remove(this.crossingFrags[1]);
                }

                // The data Sgroup is then put into the surviving fragment's Objects; with no
                // crossing fragment this branch places it nowhere.
                if (this.crossingFrags.Count > 0)
                {
                    if (this.crossingFrags[0] is Fragment)
                    {
                        ((Fragment)this.crossingFrags[0]).Objects.Add(this);
                    }
                    else if (this.crossingFrags[0] is FragmentGroup)
                    {
                        ((FragmentGroup)this.crossingFrags[0]).Objects.Add(this);
                    }
                }
            }
            else if (this.Type.Equals(Sgroup.TYPE_LINKNODE))
            {
                // crossingBonds and crossingAtoms are parallel lists, so the inner atom is added
                // once per bond: an inner atom with two bonds gives two entries in each list at
                // matching indexes.
                this.crossingBonds = new System.Collections.ArrayList();
                this.crossingAtoms = new System.Collections.ArrayList();
                InsideSgroup inSgrp = (InsideSgroup)GetChild(InsideSgroup.OTYPE);
                OutsideSgroup outSgrp = (OutsideSgroup)GetChild(OutsideSgroup.OTYPE);
                // The inside and outside child Sgroups and the inside one's atom are used without
                // a null check.
                Atom inAtom = (Atom)inSgrp.GetChild(Atom.OTYPE);
                foreach (Bond bond in inAtom.Bonds)
                {
                    this.crossingBonds.Add(bond);
                    this.crossingAtoms.Add(inAtom);
                }
                // Both child Sgroups are marked SkcWritten, as merged-away fragments are in the
                // data branch.
                inSgrp.SkcWritten = true;
                outSgrp.SkcWritten = true;

                // The link node goes into the Objects list of the inner atom's container, which is
                // either a fragment or an atom holding nested atoms.
                System.Collections.ArrayList node = inAtom.CNode is Fragment ? ((Fragment)inAtom.CNode).Objects : inAtom.CNode is Atom ? ((Atom)inAtom.CNode).Objects : null;

                node.Add(this);
            }
            else if (this.Type.Equals(Sgroup.TYPE_ABBREV))
            {
                // Abbreviation: find the containers of its atoms and split them into those whose
                // atoms all belong to it (crossingFrags) and those it covers only in part (left in
                // fList).
                this.crossingFrags = new System.Collections.ArrayList();
                this.crossingBonds = new System.Collections.ArrayList();
                this.crossingAtoms = new System.Collections.ArrayList();
                this.crossingAtchs = new System.Collections.ArrayList();
                System.Collections.ArrayList abbrevAtoms = GetChildrenOfType(Atom.OTYPE);
                System.Collections.ArrayList fList = new System.Collections.ArrayList();
                // fList holds each distinct container of the abbreviation's atoms, in first-seen
                // order.
                foreach (Atom atom in abbrevAtoms)
                {
                    if (!fList.Contains(atom.CNode))
                    {
                        fList.Add(atom.CNode);
                    }
                }
                foreach (Node node in fList)
                {
                    System.Collections.ArrayList parentObjects = node is Fragment ? ((Fragment)node).Objects : node is Atom ? ((Atom)node).Objects : null;
                    // A container counts as covered when every Atom in its Objects is a child of
                    // this Sgroup; bonds and other non-atom objects do not count.
                    bool covered = true;
                    foreach (Node child in parentObjects)
                    {
                        if (child is Atom)
                        {
                            if (!HasChild(child))
                            {
                                covered = false;
                                break;
                            }
                        }
                    }
                    if (covered)
                    {
                        crossingFrags.Add(node);
                    }
                }

                // Afterwards fList holds only partly covered containers; atoms spread over F1 (all
                // covered) and F2 (one atom outside) give crossingFrags [F1] and fList [F2].
                foreach (Node node in this.crossingFrags)
                {
                    fList.Remove(node);
                }

                // Expanded: the atoms stay where they are; the Sgroup is only placed, and in the
                // partly covered case its crossing bonds are listed.
                if (ExpandedFlag)
                {
                    if (fList.Count == 0)
                    {
                        // When the first covered fragment sits directly under a Molecule, a new
                        // fragment holding the covered fragments and this Sgroup is added to their
                        // container lists in their place.
                        if (crossingFrags.Count >= 1 && ((Fragment)crossingFrags[0]).CNode is Molecule)
                        {
                            Fragment frag = new Fragment();
                            frag.Objects = new ArrayList();
                            foreach (Fragment f in crossingFrags)
                            {
                                frag.Objects.Add(f);
                                f.CList.Add(frag);
                                f.CList.Remove(f);
                            }
                            frag.Objects.Add(this);
                        }
                        else
                        {
                            ((Fragment)crossingFrags[0]).CList.Add(this);
                        }
                    }
                    else
                    {
                        // Partly covered: the first such container receives this Sgroup and every
                        // fully covered fragment, each detached from its old container list, given
                        // the new list as CList and given SKCPROP_MOL_TYPE 3.
                        Node node = (Node)fList[0];
                        System.Collections.ArrayList parentObjects = node is Fragment ? ((Fragment)node).Objects : node is Atom ? ((Atom)node).Objects : null;
                        parentObjects.Add(this);
                        foreach (Fragment frag in crossingFrags)
                        {
                            frag.CList.Remove(frag);
                            parentObjects.Add(frag);
                            frag.CList = parentObjects;
                            frag.SetIntegerProperty(Fragment.SKCPROP_MOL_TYPE, 3);
                        }
                        {
                            // For each bond child, the end found in the Sgroup's atom list becomes
                            // atom1 and the other end atom2; whenever Atoms[0] is not in the list
                            // the ends are swapped without checking Atoms[1].
                            System.Collections.ArrayList bondList = this.GetChildrenOfType(Bond.OTYPE);
                            System.Collections.ArrayList atomList = this.GetChildrenOfType(Atom.OTYPE);
                            System.Collections.ArrayList atchList = this.GetChildrenOfType(AttachmentPointSgroup.OTYPE);
                            if (bondList != null)
                            {
                                foreach (Bond bond in bondList)
                                {
                                    Atom atom1, atom2;
                                    if (atomList.Contains(bond.Atoms[0]))
                                    {
                                        atom1 = (Atom)bond.Atoms[0];
                                        atom2 = (Atom)bond.Atoms[1];
                                    }
                                    else
                                    {
                                        atom1 = (Atom)bond.Atoms[1];
                                        atom2 = (Atom)bond.Atoms[0];
                                    }
                                    AttachmentPointSgroup tmpAtc = null;
                                    if (atchList != null)
                                    {
                                        foreach (AttachmentPointSgroup atc in atchList)
                                        {
                                            // An attachment point matches only when it lists atom1
                                            // first and atom2 second; an unmatched bond still adds
                                            // a null, keeping the three crossing lists
                                            // index-aligned.
                                            if ((atc.Atoms[0] == atom1) && (atc.AtomCount > 1) && ((atc.Atoms[1] == atom2)))
                                            {
                                                tmpAtc = atc;
                                                break;
                                            }
                                        }
                                    }
                                    crossingAtoms.Add(atom1);
                                    crossingBonds.Add(bond);
                                    crossingAtchs.Add(tmpAtc);
                                }
                            }
                            // Attachment points not matched to any bond are appended with a null
                            // bond, so the three lists keep the same length.
                            if (atchList != null)
                            {
                                foreach (AttachmentPointSgroup atc in atchList)
                                {
                                    if (!crossingAtchs.Contains(atc))
                                    {
                                        crossingAtoms.Add(atc.Atoms[0]);
                                        crossingBonds.Add(null);
                                        crossingAtchs.Add(atc);
                                    }
                                }
                            }
                        }
                    }
                }
                else
                {
                    // Collapsed: collect every ancestor Sgroup, so the atoms moved into the new
                    // alias atom can be replaced by that atom in each of them.
                    System.Collections.ArrayList parants = this.GetParentsOfType(Sgroup.OTYPE);
                    if (parants != null)
                    {
                        // The list is cloned so appending grandparents leaves the list
                        // GetParentsOfType returned unchanged; the for loop rereads Count, so
                        // appended Sgroups are scanned too and the list grows to all ancestors,
                        // repeats included.
                        parants = (System.Collections.ArrayList)parants.Clone();
                        for (int tm = 0; tm < parants.Count; tm++)
                        {
                            System.Collections.ArrayList tmpl = ((Sgroup)parants[tm]).GetParentsOfType(Sgroup.OTYPE);
                            if (tmpl != null)
                            { parants.AddRange(tmpl); }
                        }
                    }
                    else
                    {
                        parants = new ArrayList();
                    }
                    // The new atom stands for the collapsed abbreviation: it shows the Sgroup's
                    // Text as alias at DataCoord with its pen colour and font, has this Sgroup as
                    // parent, and Abbrev_atch collects the original crossing bonds.
                    Atom atom = new Atom();
                    atom.Type = 272;
                    atom.Alias = this.Text;
                    atom.Xyz = this.DataCoord;
                    atom.PenColor = this.PenColor;
                    atom.CopyFont(this);
                    atom.Objects = new ArrayList();
                    atom.AddParent(this);
                    atom.Abbrev_atch = new ArrayList();
                    Node fn = null;
                    System.Collections.ArrayList parentObjects = null;
                    // Partly covered: the alias atom is built inside the first partly covered
                    // container and takes the abbreviation's internal bonds and atoms out of it.
                    if (fList.Count > 0)
                    {
                        fn = (Node)fList[0];
                        parentObjects = fn is Fragment ? ((Fragment)fn).Objects : fn is Atom ? ((Atom)fn).Objects : null;
                        System.Collections.ArrayList atomList = this.GetChildrenOfType(Atom.OTYPE);
                        System.Collections.ArrayList atchList = this.GetChildrenOfType(AttachmentPointSgroup.OTYPE);
                        // Walk backwards because matching bonds are removed from parentObjects during the
                        // loop.
                        for (int ind = parentObjects.Count - 1; ind >= 0; ind--)
                        {
                            // Example: fragment F has atoms A1, A2, A3 and bonds A1-A2, A2-A3, and
                            // the abbreviation holds A1 and A2. A2-A3 is rewired to join the alias
                            // atom to A3 and stays in F, while the alias atom gains a new atom N
                            // at A3's coordinates and a bond A2-N. A1-A2, then A2 and A1, move
                            // into the alias atom, leaving F with A3, the rewired bond and the
                            // alias atom.
                            if (parentObjects[ind] is Bond)
                            {
                                Bond tmpBond = (Bond)parentObjects[ind];
                                Atom atom1 = (Atom)tmpBond.Atoms[0];
                                Atom atom2 = (Atom)tmpBond.Atoms[1];
                                // A bond with both ends in the abbreviation moves into the alias
                                // atom; a bond with exactly one end inside is a crossing bond and
                                // is rewired.
                                if (atomList.Contains(atom1) && atomList.Contains(atom2))
                                {
                                    atom.Objects.Add(tmpBond);
                                    parentObjects.Remove(tmpBond);
                                }
                                else if (atomList.Contains(atom1) || atomList.Contains(atom2))
                                {
                                    Atom tmpAtm1, tmpAtm2;
                                    // tmpAtm1 is the inner end and tmpAtm2 the outer end.
                                    if (atomList.Contains(atom1))
                                    {
                                        tmpAtm1 = atom1;
                                        tmpAtm2 = atom2;
                                    }
                                    else
                                    {
                                        tmpAtm1 = atom2;
                                        tmpAtm2 = atom1;
                                    }
                                    AttachmentPointSgroup tmpAtc = null;
                                    // Among the inner atom's parents, a reversed attachment point
                                    // (outer atom first) is kept but the search continues; a
                                    // forward one (inner atom first) replaces it and stops, so a
                                    // forward match wins.
                                    if (tmpAtm1.GetParentsOfType(AttachmentPointSgroup.OTYPE) is System.Collections.ArrayList attachPoints)
                                    {
                                        foreach (AttachmentPointSgroup atc in attachPoints)
                                        {
                                            if (atc.AtomCount >= 2)
                                            {
                                                if (atc.Atoms[1] == tmpAtm1 && atc.Atoms[0] == tmpAtm2)
                                                    tmpAtc = atc;
                                                if (atc.Atoms[0] == tmpAtm1 && atc.Atoms[1] == tmpAtm2)
                                                {
                                                    tmpAtc = atc;
                                                    break;
                                                }
                                            }
                                        }
                                    }
                                    // In each kind of parent of the inner atom, the alias atom
                                    // replaces it, except in Sgroups, StereoGroups, bonds other
                                    // than this crossing bond, and attachment points lacking
                                    // either end. Each parent list is walked over a copy, so
                                    // changes ReplaceChild makes to those lists cannot disturb the
                                    // loop.
                                    foreach (NodeProperty type in tmpAtm1.ParentsTypes)
                                    {
                                        if (tmpAtm1.GetParentsOfType(type) is System.Collections.ArrayList tmpList)
                                        {
                                            foreach (Node tmpNode in (System.Collections.ArrayList)(tmpList.Clone()))
                                            {
                                                if (!(tmpNode is Sgroup || tmpNode is StereoGroup))
                                                {
                                                    if (!(tmpNode is Bond) || tmpNode == tmpBond)
                                                    {
                                                        if (!(tmpNode is AttachmentPointSgroup) || (tmpNode.HasChild(tmpAtm1) && tmpNode.HasChild(tmpAtm2)))
                                                            tmpNode.ReplaceChild(tmpAtm1, atom);
                                                    }
                                                }
                                            }
                                        }
                                    }
                                    {
                                        // Inside the alias atom, a new atom at the outer atom's
                                        // coordinates and a new bond with the original's order and
                                        // stereo from the inner atom to it keep the inner side of
                                        // the crossing bond. The original bond goes into
                                        // Abbrev_atch, and the new bond, inner atom and matched
                                        // attachment point (or null) form one aligned entry of the
                                        // crossing lists.
                                        Atom newAtm = new Atom();
                                        newAtm.Xyz = tmpAtm2.Xyz;
                                        atom.Objects.Add(newAtm);
                                        {
                                            Bond tmpB = new Bond(tmpBond.Order, tmpBond.Stereo);
                                            tmpB.AddChild(tmpAtm1);
                                            tmpB.AddChild(newAtm);
                                            atom.Abbrev_atch.Add(tmpBond);
                                            crossingBonds.Add(tmpB);
                                            crossingAtoms.Add(tmpAtm1);
                                            crossingAtchs.Add(tmpAtc);
                                            atom.Objects.Add(tmpB);
                                        }
                                    }
                                }
                            }
                        }
                        // Second backward pass: each abbreviation atom still in the container
                        // moves into the alias atom with CNode and CList repointed, and each
                        // ancestor Sgroup swaps that atom for the alias atom, adding the alias
                        // atom only once.
                        for (int ind = parentObjects.Count - 1; ind >= 0; --ind)
                        {
                            if (parentObjects[ind] is Atom)
                            {
                                Atom tmpAtm = (Atom)parentObjects[ind];
                                if (atomList.Contains(tmpAtm))
                                {
                                    atom.Objects.Add(tmpAtm);
                                    parentObjects.Remove(tmpAtm);
                                    tmpAtm.CNode = atom;
                                    tmpAtm.CList = atom.Objects;
                                    if (parants != null)
                                    {
                                        foreach (Sgroup sgrp in parants)
                                        {
                                            if (sgrp.HasChild(tmpAtm))
                                            {
                                                sgrp.RemoveChild(tmpAtm);
                                                if (!sgrp.HasChild(atom))
                                                    sgrp.AddChild(atom);
                                            }
                                        }
                                    }
                                }
                            }
                        }
                        if (atchList != null)
                        {
                            foreach (AttachmentPointSgroup atc in atchList)
                            {
                                if (!crossingAtchs.Contains(atc))
                                {
                                    crossingAtoms.Add(atc.Atoms[0]);
                                    crossingBonds.Add(null);
                                    crossingAtchs.Add(atc);
                                }
                            }
                        }
                        // If no crossing bond was found, the Sgroup's first atom child is listed
                        // as its crossing atom.
                        if (atom.Abbrev_atch == null || atom.Abbrev_atch.Count <= 0)
                        {
                            crossingAtoms.Add(GetChild(Atom.OTYPE));
                        }
                    }
                    else
                    {
                        // Fully covered: the alias atom goes into the container of the first
                        // covered fragment; under a Molecule a new fragment is first added to the
                        // Molecule's list and the alias atom will go into its new, empty Objects
                        // list.
                        fn = ((Fragment)crossingFrags[0]).CNode;
                        parentObjects = ((Fragment)crossingFrags[0]).CList;
                        if (fn is Molecule)
                        {
                            Fragment frag = new Fragment();
                            frag.CNode = fn;
                            frag.CList = parentObjects;
                            parentObjects.Add(frag);
                            fn = frag;
                            parentObjects = frag.Objects = new ArrayList();
                        }
                    }
                    // Each covered fragment moves into the alias atom; in each ancestor Sgroup its
                    // atoms are replaced by the alias atom, which is added once, and the fragment
                    // is dropped from that Sgroup's crossingFrags.
                    foreach (Fragment f in crossingFrags)
                    {
                        atom.Objects.Add(f);
                        f.CList.Remove(f);
                        f.CNode = atom;
                        f.CList = atom.Objects;
                        if (parants != null)
                        {
                            foreach (Sgroup sd in parants)
                            {
                                foreach (Atom atom2 in f.GetChildrenOfType(Atom.OTYPE))
                                {
                                    if (sd.HasChild(atom2))
                                    {
                                        sd.RemoveChild(atom2);
                                        if (!sd.HasChild(atom))
                                        {
                                            sd.AddChild(atom);
                                        }
                                    }
                                }
                                if (sd.crossingFrags != null)
                                {
                                    sd.crossingFrags.Remove(f);
                                }
                            }
                        }
                    }

                    // Finally the Sgroup itself goes inside the alias atom, and the alias atom
                    // joins the chosen container with CNode and CList set to match.
                    atom.Objects.Add(this);
                    atom.CNode = fn;
                    atom.CList = parentObjects;
                    parentObjects.Add(atom);
                }
            }
            else
            {
                // Other types: search the Sgroup's parent fragment for where its atoms live,
                // collecting nested fragments in crossingFrags and the containers of its atoms in
                // leftRightAtoms.
                System.Collections.ArrayList atoms = GetChildrenOfType(Atom.OTYPE);
                this.crossingFrags = new System.Collections.ArrayList();
                this.crossingBonds = new System.Collections.ArrayList();
                this.crossingAtoms = new System.Collections.ArrayList();
                this.crossingAtchs = new System.Collections.ArrayList();
                System.Collections.ArrayList leftRightAtoms = new System.Collections.ArrayList();
                Fragment frag = (Fragment)GetParent(Fragment.OTYPE);
                if (frag != null)
                {
                    foreach (Node node in frag.Objects)
                    {
                        System.Collections.ArrayList tem = new System.Collections.ArrayList();
                        if (node is Atom)
                        {
                            Atom atom = (Atom)node;
                            // An atom of this Sgroup lying directly in the fragment contributes
                            // its container, and no search is needed.
                            if (this.HasChild(node))
                            {
                                if (!leftRightAtoms.Contains(atom.CNode))
                                {
                                    leftRightAtoms.Add(atom.CNode);
                                }
                                continue;
                            }
                            else if (atom.Objects != null)
                            {
                                tem.AddRange(atom.Objects);
                            }
                        }
                        else if (node is Fragment)
                        {
                            tem.AddRange(((Fragment)node).Objects);
                        }

                        // Breadth-first search through nested Objects: items are appended at the
                        // end and the front is removed, and the loop stops with the found atom at
                        // tem[0] once an atom of this Sgroup turns up; an empty tem means none was
                        // found.
                        while (tem.Count != 0)
                        {
                            if (tem[0] is Atom)
                            {
                                if (HasChild((Node)tem[0]))
                                {
                                    break;
                                }
                                else if (((Atom)tem[0]).Objects != null)
                                {
                                    tem.AddRange(((Atom)tem[0]).Objects);
                                }
                            }
                            else if (tem[0] is Fragment)
                            {
                                tem.AddRange(((Fragment)tem[0]).Objects);
                            }
                            tem.Remove(tem[0]);
                        }
                        // A find under a nested fragment records that fragment; a find under a
                        // nested atom records the found atom's container.
                        if (tem.Count > 0)
                        {
                            if (node is Fragment && !crossingFrags.Contains(node))
                            {
                                crossingFrags.Add(node);
                            }
                            else if (tem[0] is Atom && !leftRightAtoms.Contains(((Atom)tem[0]).CNode))
                            {
                                leftRightAtoms.Add(((Atom)tem[0]).CNode);
                            }
                        }
                    }
                }

                // No atom container found: with no crossing fragment either, the Sgroup goes into
                // the top-level list al; with several, it joins the first one's container list.
                if (leftRightAtoms.Count == 0)
                {
                    if (crossingFrags.Count == 0)
                    {
                        al.Add(this);
                    }
                    else if (crossingFrags.Count == 1)
                    {
                        // With one crossing fragment, the Sgroup joins that fragment's container
                        // list when its parent is a Fragment or FragmentGroup.
                        if (((Fragment)crossingFrags[0]).CNode is Fragment)
                        {
                            ((Fragment)crossingFrags[0]).CList.Add(this);
                        }
                        else if (((Fragment)crossingFrags[0]).CNode is FragmentGroup)
                        {
                            ((Fragment)crossingFrags[0]).CList.Add(this);
                        }
                        else if (((Fragment)crossingFrags[0]).CNode is Molecule)
                        {
                            // Under a Molecule, a new fragment holding the crossing fragment and
                            // this Sgroup is added to the Molecule's list and the old fragment is
                            // removed from it.
                            Fragment temF = new Fragment();
                            temF.Objects = new ArrayList();
                            temF.Objects.Add(crossingFrags[0]);
                            temF.Objects.Add(this);
                            ((Fragment)crossingFrags[0]).CList.Add(temF);
                            ((Fragment)crossingFrags[0]).CList.Remove(crossingFrags[0]);
                        }

                    }
                    else
                    {
                        if (crossingFrags[0] is Fragment)
                        {
                            ((Fragment)crossingFrags[0]).CList.Add(this);
                        }
                        else if (crossingFrags[0] is FragmentGroup)
                        {
                            ((FragmentGroup)crossingFrags[0]).CList.Add(this);
                        }
                    }
                }
                else
                {
                    // Otherwise each bond child is a crossing bond paired with its end among the
                    // Sgroup's atoms (Atoms[1] whenever Atoms[0] is not), and the Sgroup goes into
                    // the Objects of the first container found.
                    if (GetChildrenOfType(Bond.OTYPE) != null)
                    {
                        foreach (Bond bond in GetChildrenOfType(Bond.OTYPE))
                        {
                            this.crossingBonds.Add(bond);
                            this.crossingAtoms.Add(atoms.Contains(bond.Atoms[0]) ? bond.Atoms[0] : bond.Atoms[1]);
                        }
                    }
                    if (leftRightAtoms[0] is Atom)
                    {
                        ((Atom)leftRightAtoms[0]).Objects.Add(this);
                    }
                    else if (leftRightAtoms[0] is Fragment)
                    {
                        ((Fragment)leftRightAtoms[0]).Objects.Add(this);
                    }
                }
            }
            // Set for every type, so a data Sgroup that meets this one as a parent does not
            // prepare it again.
            preparedForSk = true;
        }

        /// <summary>
        /// Returns the container (CNode) of the first atom in Atoms, or null when Atoms is null or
        /// empty; building the distinct list never changes which container comes first.
        /// </summary>
        private Node GetChildrenParent()
        {
            System.Collections.ArrayList atoms = this.Atoms;
            if (atoms != null)
            {
                System.Collections.ArrayList node = new System.Collections.ArrayList();
                foreach (Atom atom in atoms)
                {
                    if (!node.Contains(atom.CNode))
                        node.Add(atom.CNode);
                }
                if (node.Count > 0)
                {
                    return node[0] as Node;
                }
            }
            return null;
        }
    }
}
