/*
 * Sequence (biopolymer) residues, held as sequence-abbreviation Sgroups, are validated, annotated,
 * turned into a substructure query and laid out in rows by this part of Molecule. Layout runs
 * ReAlignSequence, then RealignSequenceInFragment for each fragment, then AlignSequence for each
 * chain. AlignSequence follows GetAbbrevAfter from residue to residue and places each one with
 * MoveSequenceTogether or MoveGroupSequenceTogether, or with MoveSequenceToNextLine when a row is
 * full. Those moves call TranslateConnectedAtom, which floods outward through
 * IncludeSamePartOfAtoms so side atoms follow their residue. A visited Hashtable and a running
 * startingPos are passed down the chain and handed back up, so each chain starts after the one
 * before it.
 */
using System;
using System.Collections;

using CALSARIX.Draw.Nodes;
using CALSARIX.Draw.Utils;


using CALSARIX.Draw.Chemistry.IO;

namespace CALSARIX.Draw.Chemistry {
    public partial class Molecule : ChemObject, IStructureHandle {
        /// <summary>
        /// Returns an empty string on success or the first error message. All changes are made on a
        /// clone, so this molecule is never altered. The clone is created lazily once and then
        /// shared by the ring-bond step and the multiple-group step, so the second step sees the
        /// first step's conversion.
        /// </summary>
        public string GetValidateStructureString(bool includeMultiGroupExpansion, MoleculePrefs molPrefs) {
            Molecule molecule = null;
            // A null or empty result skips ring-bond conversion entirely, and no clone is made for
            // it.
            ArrayList ringBondList = Molecule.FindRingBonds(this);
            if ((ringBondList != null) && (ringBondList.Count > 0)) {
                if (molecule == null) {
                    molecule = this.Clone() as Molecule;
                }
                if (!molecule.ConvertRingBond(molPrefs)) {
                    return "Ring bond conversion failed";
                }
            }
            // The test runs on this molecule, but the bracket updates and expansion below act on
            // the clone, whose Sgroups mirror this one's.
            if (this.HasMultGroup()) {
                if (molecule == null) {
                    molecule = this.Clone() as Molecule;
                }
                // Each bracket-type Sgroup on the clone has its atom children refreshed. The first
                // non-empty error string aborts the method and is returned as is.
                foreach (Sgroup child in molecule.GetChildrenOfType(Sgroup.OTYPE)) {
                    if (child.IsBracketSgroupType()) {
                        string error = child.UpdateAtomChildrenNew(true);
                        if (error.Length > 0) {
                            return error;
                        }
                    }
                }
                // The bracket updates above still run when includeMultiGroupExpansion is false.
                // Only the actual expansion of MUL groups is optional.
                if (includeMultiGroupExpansion && !molecule.ExpandMultGroups()) {
                    return "Multiple Sgroup conversion failed";
                }
            }
            return string.Empty;
        }

        /// <summary>
        /// Adds one DAT Sgroup with field "SMMX:modification" for each Sgroup tied to a sequence
        /// unit that is modified with a superatom class starting "MOD", or that has any
        /// modification description. The new Sgroup covers the same atoms and carries the
        /// description as its data text.
        /// </summary>
        public void ConvertSequenceModToDataSgroup() {
            ArrayList arrayList = GetChildrenOfType(Sgroup.OTYPE);
            if (arrayList != null) {
                // The loop walks a shallow copy, so the DAT Sgroups added by AddChild inside it
                // never change the collection being enumerated.
                foreach (Sgroup sgroup in arrayList.Clone() as ArrayList) {
                    if (sgroup.RelatedSeqUnit != null) {
                        // Either test is enough. A modified "MOD" unit with an empty description
                        // still gets a DAT Sgroup, but its DataText is empty.
                        if ((sgroup.RelatedSeqUnit.ModifiedFlag && (sgroup.SuperatomClass.Length > 0) && sgroup.SuperatomClass.StartsWith("MOD")) || (sgroup.RelatedSeqUnit.ModificationDescription.Length > 0))
                        {
                            Sgroup dataSgroup = new Sgroup();
                            dataSgroup.Type = "DAT";
                            dataSgroup.Coordinate = new Point3d();
                            // The DAT Sgroup is attached to the molecule first, and only then are
                            // the residue's atoms linked to it as children.
                            this.AddChild(dataSgroup);
                            dataSgroup.AddArrayListOfChildren(Atom.OTYPE, sgroup.Atoms, true);
                            dataSgroup.FieldDescription = "SMMX:modification";
                            dataSgroup.DataText = sgroup.RelatedSeqUnit.ModificationDescription;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Linear search over all Sgroups. Returns the first sequence abbreviation whose SequenceID
        /// equals pos, or null when none matches or there are no Sgroups.
        /// </summary>
        public Sgroup GetNthSequence(int pos) {
            ArrayList arrayList = GetChildrenOfType(Sgroup.OTYPE);
            if ((arrayList != null) && (arrayList.Count > 0)) {
                foreach (Sgroup sgroup in arrayList) {
                    if (sgroup.IsSequenceAbbreviation() && sgroup.SequenceID.Equals(pos)) {
                        return sgroup;
                    }
                }
            }
            return null;
        }


        /// <summary>
        /// Rewrites the sequence as a subsequence query in three passes. First it deletes terminal
        /// and internal leaving groups. Then, for each residue, it either collects star-atom name
        /// tags (for query-only abbreviations) or sets SubstitutionCount -2 on atoms that have no
        /// free attachment. Finally it strips data Sgroups from atoms whose Type is 1 and renames
        /// "*" atoms to "A".
        /// </summary>
        public void BiopolymerToSubsequenceQuery() {
            ArrayList arrayList = GetChildrenOfType(Sgroup.OTYPE);
            ArrayList starAtomNameGroups = new ArrayList();
            ArrayList atoms;
            if (arrayList != null) {
                // Walks from the end, so any entries Destroy removes from this list cannot cause
                // later ones to be skipped.
                for (int j = arrayList.Count - 1; j >= 0; j--) {
                    Sgroup sgroup = arrayList[j] as Sgroup;
                    if (sgroup.IsTerminalGroup() || sgroup.IsInternalLeavingGroup(true)) {
                        sgroup.ExpandedFlag = false;
                        sgroup.Destroy();
                    }
                }
                foreach (Sgroup sgroup in arrayList) {
                    if (sgroup.IsSequenceAbbreviation()) {
                        // The abbreviation is looked up with the display mode the residue
                        // currently uses, three-letter or one-letter.
                        Utils.Abbreviations.Abbreviation abbreviation = sgroup.ThreeLetterDisplay ? Sgroup.GetAbbreviationWithDisplayName(sgroup.Text, sgroup.SuperatomClass, true, this) : Sgroup.GetAbbreviationWithOneLetterDisplayName(sgroup.Text, sgroup.SuperatomClass, true, this);
                        bool hasFreeAttachment;
                        if ((abbreviation != null) && abbreviation.IsQueryOnly) {
                            if (sgroup.AtomCount > 0) {
                                foreach (Atom atom in sgroup.Atoms) {
                                    foreach (Sgroup parentSgroup in atom.GetParentsOfType(Sgroup.OTYPE)) {
                                        // Only data Sgroups with no data operator and the field
                                        // description CALSARIX_STARATOM_NAME are collected. The
                                        // Contains check stops a tag shared by several atoms from
                                        // being listed, and later destroyed, twice.
                                        string stringProperty = parentSgroup.GetStringProperty(Sgroup.DATAOPERATOR);
                                        if ((stringProperty == null) || (stringProperty.Length == 0)) {
                                            if (parentSgroup.FieldDescription.Equals("CALSARIX_STARATOM_NAME") && (!starAtomNameGroups.Contains(parentSgroup))) {
                                                starAtomNameGroups.Add(parentSgroup);
                                            }
                                        }
                                    }
                                }
                            }
                        } else {
                            ArrayList residueAtoms = sgroup.GetChildrenOfType(Atom.OTYPE);
                            // Residues with exactly one atom, or with no atom list at all, are
                            // left untouched.
                            if ((residueAtoms != null) && (residueAtoms.Count != 1)) {
                                // The residue is expanded for the time the free attachment groups
                                // and atoms are read. It is collapsed again at the end only if it
                                // was collapsed on entry, so its display state is kept.
                                bool wasExpanded = sgroup.ExpandedFlag;
                                if (!wasExpanded) {
                                    sgroup.ExpandedFlag = true;
                                }
                                ArrayList freeAttachmentGroups = sgroup.GetFreeAttachmentGroups();
                                for (int i = 0; i < residueAtoms.Count; i++) {
                                    Atom atom = residueAtoms[i] as Atom;
                                    hasFreeAttachment = false;
                                    if (freeAttachmentGroups != null) {
                                        foreach (AttachmentPointSgroup attachmentPointSgroup in freeAttachmentGroups) {
                                            if (attachmentPointSgroup.AttachmentAtom == atom) {
                                                hasFreeAttachment = true;
                                                break;
                                            }
                                        }
                                    }
                                    // Atoms that already have an explicit SubstitutionCount
                                    // property keep it. Only atoms with neither that property nor
                                    // a free attachment point get -2.
                                    if (!hasFreeAttachment && (atom.HasProperty(Atom.SUBSTITUTIONCOUNT) ? false : true)) {
                                        atom.SubstitutionCount = -2;
                                    }
                                }
                                if (!wasExpanded) {
                                    sgroup.ExpandedFlag = wasExpanded;
                                }
                            }
                        }
                    }
                }
            }
            // The tags are destroyed only after all residues are scanned, so the parent lists read
            // above are not changed while they are being enumerated.
            if (starAtomNameGroups.Count > 0) {
                for (int j = starAtomNameGroups.Count - 1; j >= 0; j--) {
                    (starAtomNameGroups[j] as Sgroup).Destroy();
                }
            }
            atoms = Atoms;
            if (atoms != null) {
                // The "name" property key is created once and reused for every atom.
                NodeProperty nameProperty = NodeProperty.Create("name");
                foreach (Atom atom in atoms) {
                    // Data Sgroups on these atoms are destroyed from the last to the first.
                    if (atom.Type == 1) {
                        ArrayList dataSgroups = atom.GetDataSgroups();
                        if (dataSgroups != null) {
                            for (int i = dataSgroups.Count - 1; i >= 0; i--) {
                                (dataSgroups[i] as Sgroup).Destroy();
                            }
                        }
                    }
                    // Every atom named "*" is renamed "A", using a setter that skips the
                    // contraction check.
                    if (atom.Name.Equals("*")) {
                        atom.SetPropertyWithoutContractionCheck(nameProperty, "A");
                    }
                }
            }
        }


        /// <summary>
        /// Moves sequences so they line up with the data coordinate of the first residue's
        /// abbreviation. The first Sequence whose first unit has an abbreviation fixes one offset,
        /// that coordinate minus the sequence's Xyz, and that sequence and every later one are
        /// shifted by it. For example, DataCoord (10,5) and Xyz (2,1) give a shift of (8,4).
        /// Sequences before that one are not moved.
        /// </summary>
        public void CenterSequence() {
            ArrayList children = GetChildrenOfType(Sequence.OTYPE);
            if (children != null) {
                Point3d point = null;
                double deltaX = 0.0;
                double deltaY = 0.0;
                foreach (Sequence sequence in children) {
                    if (point == null) {
                        if ((sequence.SequenceList != null) && (sequence.SequenceList.Count > 0) && (sequence.SequenceList[0].RelatedAbbrev != null)) {
                            point = sequence.SequenceList[0].RelatedAbbrev.DataCoord;
                        }
                        // If the point is found but Xyz is null, the deltas stay 0. Later
                        // sequences are then translated by zero.
                        if ((point != null) && (sequence.Xyz != null)) {
                            deltaX = point.x - sequence.Xyz.x;
                            deltaY = point.y - sequence.Xyz.y;
                            sequence.Translate(deltaX, deltaY);
                        }
                    } else {
                        sequence.Translate(deltaX, deltaY);
                    }
                }
            }
        }


        /// <summary>
        /// Convenience form that adds 100 to sequenceHeight, passes includeCross as true, and
        /// swallows any exception. Atoms already moved before a failure stay where they were put.
        /// </summary>
        public void ReAlignSequence(int rowNum, int groupNum, double seqBondLength, double sequenceHeight) {
            try {
                this.ReAlignSequence(rowNum, groupNum, seqBondLength, sequenceHeight + 100.0, true);
            } catch {
            }
        }

        public void ReAlignSequence(int rowNum, int groupNum, double seqBondLength, double sequenceHeight, bool includeCross) {
            // A group length no shorter than a full row would never split a row, so grouping is
            // turned off. For example, rowNum 10 with groupNum 10 becomes groupNum 0.
            if ((rowNum > 0) && (groupNum >= rowNum)) {
                groupNum = 0;
            }
            // Starts with x 0. AlignSequence reads x == 0 as "no target yet", so the first chain
            // is laid out where it already is.
            Point3d startingPos = new Point3d();
            ArrayList arrayList = GetChildrenOfType(Fragment.OTYPE);
            if (arrayList != null) {
                foreach (Fragment fragment in arrayList) {
                    if (fragment.HasSequence()) {
                        // The position returned for one fragment becomes the start for the next,
                        // so fragments are stacked one after another.
                        startingPos = RealignSequenceInFragment(fragment, rowNum, groupNum, seqBondLength, sequenceHeight, startingPos, includeCross);
                    }
                }
            }
        }


        /// <summary>
        /// Lays out every chain of sequence abbreviations in one fragment and returns where the
        /// next chain should start. The visited table is shared across all chains of the fragment,
        /// so each residue is placed only once.
        /// </summary>
        public Point3d RealignSequenceInFragment(Fragment frag, int rowNum, int groupNum, double seqBondLength, double sequenceHeight, Point3d startingPos, bool includeCross) {
            if ((rowNum > 0) && (groupNum >= rowNum)) {
                groupNum = 0;
            }
            Sgroup upperLeftSeq = null;
            Hashtable visited = new Hashtable();
            foreach (Sgroup child in frag.GetChildrenOfType(Sgroup.OTYPE)) {
                // The Hashtable indexer returns null for missing keys, so this means "not yet
                // placed".
                if (child.IsSequenceAbbreviation() && (visited[child] == null)) {
                    // The chain start is the fragment's first sequence if one is found, otherwise
                    // its upper-left residue.
                    upperLeftSeq = frag.GetFirstSeqence(visited);
                    if (upperLeftSeq == null) {
                        upperLeftSeq = frag.GetUpperLeftSeqence(visited, seqBondLength);
                    }
                    // If the chosen start runs in reverse direction, the method returns that
                    // residue's coordinate at once, and no later chain in this fragment is laid
                    // out.
                    if ((upperLeftSeq != null) && Sgroup.IsReverseDirectionalSequence(upperLeftSeq, seqBondLength)) {
                        return upperLeftSeq.DataCoord;
                    }
                    // This guard also keeps Hashtable.Add from throwing on a duplicate key.
                    if (visited[upperLeftSeq] == null) {
                        visited.Add(upperLeftSeq, true);
                        startingPos = AlignSequence(upperLeftSeq, rowNum, groupNum, seqBondLength, sequenceHeight, visited, startingPos, includeCross);
                        // Leaves a gap of two sequence heights in y before the next chain.
                        startingPos.y += sequenceHeight * 2.0;
                    }
                }
            }
            return startingPos;
        }

        /// <summary>
        /// Places a chain row by row, starting from upperLeftSeq. The inner loop places residues to
        /// the right of the previous one. The outer part wraps the next residue to a new row under
        /// the chain start. The walk ends at the chain's end, when it comes back to the start (a
        /// cyclic chain), or when it meets a residue already visited.
        /// </summary>
        Point3d AlignSequence(Sgroup upperLeftSeq, int rowNum, int groupNum, double seqBondLength, double sequenceHeight, Hashtable visited, Point3d startingPos, bool includeCross) {
            int rowCount = 1;
            Sgroup other = upperLeftSeq;
            Point3d centerPosition = upperLeftSeq.GetCenterPosition();
            // With a non-zero x, the chain start is first moved so its centre sits on startingPos.
            if (startingPos.x != 0.0) {
                upperLeftSeq.Translate(startingPos.x - centerPosition.x, startingPos.y - centerPosition.y);
            }
            Sgroup abbrevAfter = null;
            while ((other != null) && (abbrevAfter != upperLeftSeq)) {
                bool anyExpanded = false;
                double maxLowerHeight = 0.0;
                // rowCount counts the residues already on the row, starting at 1 for the row's first
                // residue, so a row holds at most rowNum residues. rowNum 0 means one unbroken
                // row.
                while (((rowNum == 0) || (rowCount < rowNum)) && (other != null)) {
                    abbrevAfter = other.GetAbbrevAfter();
                    // Stopping at the start residue or at any visited residue keeps cyclic or
                    // merged chains from looping or being placed twice.
                    if ((abbrevAfter == upperLeftSeq) || ((abbrevAfter != null) && visited.ContainsKey(abbrevAfter))) {
                        break;
                    }
                    // Marks the residue before it is moved, so later walks from other chains will
                    // stop at it.
                    if (abbrevAfter != null) {
                        visited.Add(abbrevAfter, true);
                    }
                    // Wider labels get more room. With seqBondLength 10 and Text "Ala", spacing is
                    // 10 + 4.5 × 1.5 = 16.75. A one-letter label keeps 10.
                    double spacing = seqBondLength;
                    if (other.Text.Length > 1) {
                        spacing += (0.45 * seqBondLength) * (other.Text.Length * 0.5);
                    }
                    // Half the atom width of an expanded residue is added on each side of the gap,
                    // so expanded structures do not overlap.
                    if (other.ExpandedFlag) {
                        spacing += (other.GetRightmostAtom().Xyz.x - other.GetLeftmostAtom().Xyz.x) / 2.0;
                    }
                    if ((abbrevAfter != null) && abbrevAfter.ExpandedFlag) {
                        spacing += (abbrevAfter.GetRightmostAtom().Xyz.x - abbrevAfter.GetLeftmostAtom().Xyz.x) / 2.0;
                    }
                    // rowCount is the number of residues already on this row, and it restarts at 1
                    // on each row. With groupNum 5, an extra bond length is left after the 5th and
                    // 10th residues of every row, but not after the last residue of the chain.
                    if (((groupNum > 0) && ((rowCount % groupNum) == 0)) && (abbrevAfter != null)) {
                        spacing += seqBondLength;
                    }
                    if (abbrevAfter != null) {
                        SequenceUnit relatedSeqUnit = abbrevAfter.RelatedSeqUnit;
                        // A residue in a group modification moves its whole group as one block,
                        // and only when it is entered from a residue outside any group. Steps
                        // between members of the same group move nothing.
                        if ((relatedSeqUnit != null) && (relatedSeqUnit.GetGroupModification() != null)) {
                            if (other.RelatedSeqUnit.GetGroupModification() == null) {
                                MoveGroupSequenceTogether(abbrevAfter, other, spacing, 1.0, sequenceHeight, upperLeftSeq, false);
                            }
                        } else {
                            MoveSequenceTogether(abbrevAfter, other, spacing, 1.0, sequenceHeight, upperLeftSeq, false);
                        }
                    }
                    rowCount++;
                    other = abbrevAfter;
                    // Keeps the deepest lower extent of any expanded residue on this row; it is
                    // added to the pitch of the next row.
                    if ((abbrevAfter != null) && abbrevAfter.ExpandedFlag) {
                        anyExpanded = true;
                        double lowerHeightSequence = abbrevAfter.GetLowerHeightSequence();
                        if (maxLowerHeight < lowerHeightSequence) {
                            maxLowerHeight = lowerHeightSequence;
                        }
                    }
                }
                // Reached with a non-null other when the row is full or the walk hit a stop
                // residue. In the second case the lookup below finds the visited residue and ends
                // the walk.
                if (other != null) {
                    // Row pitch = sequenceHeight + the deepest lower extent on this row + the
                    // tallest upper extent found by GetNextExpanded, starting from abbrevAfter.
                    double rowPitch = sequenceHeight;
                    if (anyExpanded) {
                        rowPitch += maxLowerHeight;
                    }
                    double height = 0.0;
                    if (GetNextExpanded(abbrevAfter, rowNum, out height)) {
                        rowPitch += height;
                    }
                    abbrevAfter = other.GetAbbrevAfter();
                    if ((abbrevAfter != null) && visited.ContainsKey(abbrevAfter)) {
                        break;
                    }
                    if (abbrevAfter != null) {
                        visited.Add(abbrevAfter, true);
                    }
                    if (((abbrevAfter != null) && (abbrevAfter != upperLeftSeq)) && abbrevAfter.IsSequenceAbbreviation()) {
                        // The first residue of the new row is placed one pitch below the last
                        // residue of this row, at the x of the chain start.
                        MoveSequenceToNextLine(abbrevAfter, rowPitch, other, upperLeftSeq, false);
                        if (abbrevAfter != null) {
                            // Tracks the y of the latest row, so the caller can start the next
                            // chain below it.
                            startingPos.y = abbrevAfter.GetCenterPosition().y;
                        }
                    }
                    rowCount = 1;
                    other = abbrevAfter;
                }
            }
            return startingPos;
        }

        /// <summary>
        /// Looks at up to rowNum residues, starting at nextSeq and following GetAbbrevAfter.
        /// Returns whether any of them is expanded, and gives the largest upper height through
        /// height. With rowNum 0 or a null nextSeq it returns false with height 0.
        /// </summary>
        bool GetNextExpanded(Sgroup nextSeq, int rowNum, out double height) {
            bool anyExpanded = false;
            height = 0.0;
            for (int i = 1; i <= rowNum; i++) {
                if (nextSeq == null) {
                    break;
                }
                if (nextSeq.ExpandedFlag) {
                    anyExpanded = true;
                    double upperHeightSequence = nextSeq.GetUpperHeightSequence();
                    if (height < upperHeightSequence) {
                        height = upperHeightSequence;
                    }
                }
                nextSeq = nextSeq.GetAbbrevAfter();
            }
            return anyExpanded;
        }

        /// <summary>
        /// Moves every unit of nextSeq's group modification as a block, so that the centroid of
        /// their centres lands one spacing to the right of beforeSeq's centre, at the same y. Its
        /// seqBondLength parameter receives the spacing computed in AlignSequence. For example,
        /// with beforeSeq at (0,0) and units at (4,2) and (8,2), the centroid is (6,2), and each
        /// unit moves by (−6 + spacing, −2).
        /// </summary>
        void MoveGroupSequenceTogether(Sgroup nextSeq, Sgroup beforeSeq, double seqBondLength, double lineWidth, double sequenceHeight, Sgroup upperLeftSeq, bool includeCross) {
            if ((nextSeq != null) && (beforeSeq != null)) {
                Point3d centerPosition = beforeSeq.GetCenterPosition();
                Point3d centroid = new Point3d();
                SequenceUnit relatedSeqUnit = nextSeq.RelatedSeqUnit;
                if ((relatedSeqUnit != null) && (relatedSeqUnit.GetGroupModification() != null)) {
                    ArrayList children = relatedSeqUnit.GetGroupModification().GetChildrenOfType(SequenceUnit.OTYPE);
                    if (children != null) {
                        foreach (SequenceUnit unit in children) {
                            Point3d unitCenter = unit.RelatedAbbrev.GetCenterPosition();
                            centroid.x += unitCenter.x;
                            centroid.y += unitCenter.y;
                        }
                        centroid.x /= children.Count;
                        centroid.y /= children.Count;
                        double deltay = centerPosition.y - centroid.y;
                        double deltax = centerPosition.x - centroid.x;
                        foreach (SequenceUnit unit in children) {
                            ArrayList atoms = unit.RelatedAbbrev.Atoms;
                            if (atoms != null) {
                                foreach (Atom atom in atoms) {
                                    atom.Translate(deltax + seqBondLength, deltay);
                                }
                            }
                            ArrayList attachments = unit.RelatedAbbrev.GetChildrenOfType(AttachmentPointSgroup.OTYPE);
                            if (attachments != null) {
                                foreach (AttachmentPointSgroup attachment in attachments) {
                                    // Only Cross-polarity leaving atoms are carried along. Those
                                    // inside another sequence stay put unless includeCross is set.
                                    if ((attachment.LeavingGroupPolarity == AttachmentPointSgroup.LeavingGroupPolarityEnum.Cross) && (attachment.LeavingAtom != null)) {
                                        if (includeCross || attachment.LeavingAtom.GetSequenceParent() == null) {
                                            TranslateConnectedAtom(attachment.LeavingAtom, attachment.AttachmentAtom.FindBondToAtom(attachment.LeavingAtom), deltax + seqBondLength, deltay, upperLeftSeq);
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
        /// Puts nextSeq's centre at beforeSeq's centre plus (seqBondLength, 0). Nothing moves if
        /// the residue is already within a tenth of sequenceHeight vertically and a tenth of
        /// seqBondLength horizontally. For example, with before (0,0), next (16,0.5), spacing 16.75
        /// and height 10, the offsets 0.75 and 0.5 are under 1.675 and 1, so it stays. Unlike the
        /// row-wrap and group moves, leaving atoms of any polarity are carried.
        /// </summary>
        void MoveSequenceTogether(Sgroup nextSeq, Sgroup beforeSeq, double seqBondLength, double lineWidth, double sequenceHeight, Sgroup upperLeftSeq, bool includeCross) {
            if ((nextSeq != null) && (beforeSeq != null)) {
                Point3d centerPosition = beforeSeq.GetCenterPosition();
                Point3d nextCenter = nextSeq.GetCenterPosition();
                double deltay = centerPosition.y - nextCenter.y;
                double deltax = centerPosition.x - nextCenter.x;
                if ((Math.Abs(deltay) > (sequenceHeight / 10.0)) || (Math.Abs((double)(deltax + seqBondLength)) > (seqBondLength / 10.0))) {
                    ArrayList atoms = nextSeq.Atoms;
                    if (atoms != null) {
                        foreach (Atom atom in atoms) {
                            atom.Translate(deltax + seqBondLength, deltay);
                        }
                    }
                    ArrayList children = nextSeq.GetChildrenOfType(AttachmentPointSgroup.OTYPE);
                    if (children != null) {
                        foreach (AttachmentPointSgroup attachment in children) {
                            if (attachment.LeavingAtom != null) {
                                if (includeCross || (attachment.LeavingAtom.GetSequenceParent() == null)) {
                                    TranslateConnectedAtom(attachment.LeavingAtom, attachment.AttachmentAtom.FindBondToAtom(attachment.LeavingAtom), deltax + seqBondLength, deltay, upperLeftSeq);
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Puts seq's centre at beforeSeq's y plus height, and at upperLeftSeq's x. It moves only
        /// when the vertical gap falls outside 95–105% of height, or when x is off by more than 5%
        /// of height. For example, with height 40, before y 100 and seq y 141, the gap of 41 lies
        /// within 38–42, so the residue is left in place if x matches.
        /// </summary>
        void MoveSequenceToNextLine(Sgroup seq, double height, Sgroup beforeSeq, Sgroup upperLeftSeq, bool includeCross) {
            if ((seq != null) && (upperLeftSeq != null)) {
                double deltay = beforeSeq.GetCenterPosition().y - seq.GetCenterPosition().y;
                double deltax = upperLeftSeq.GetCenterPosition().x - seq.GetCenterPosition().x;
                if (((-deltay < (height * 0.95)) || (-deltay > (height * 1.05))) || (Math.Abs(deltax) > (height * 0.05))) {
                    ArrayList atoms = seq.Atoms;
                    if (atoms != null) {
                        foreach (Atom atom in atoms) {
                            atom.Translate(deltax, deltay + height);
                        }
                    }
                    ArrayList children = seq.GetChildrenOfType(AttachmentPointSgroup.OTYPE);
                    if (children != null) {
                        foreach (AttachmentPointSgroup attachment in children) {
                            if ((attachment.LeavingGroupPolarity == AttachmentPointSgroup.LeavingGroupPolarityEnum.Cross) && (attachment.LeavingAtom != null)) {
                                if (includeCross || (attachment.LeavingAtom.GetSequenceParent() == null)) {
                                    TranslateConnectedAtom(attachment.LeavingAtom, attachment.AttachmentAtom.FindBondToAtom(attachment.LeavingAtom), deltax, deltay + height, upperLeftSeq);
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Moves the leaving atom, plus every atom reachable from it without crossing conBond and
        /// without entering upperLeftSg, by the same offset.
        /// </summary>
        private static void TranslateConnectedAtom(Atom atom, Bond conBond, double deltax, double deltay, Sgroup upperLeftSg) {
            atom.Translate(deltax, deltay);
            foreach (Atom atom2 in GetConnectedPartOfAtoms(conBond, atom.GetParent(Fragment.OTYPE) as Fragment, atom, upperLeftSg)) {
                atom2.Translate(deltax, deltay);
            }
        }

        /// <summary>
        /// Starts the flood from each neighbour of selectedAtom, reached through any bond except
        /// pickedBond, and collects the results into a single list.
        /// </summary>
        private static ArrayList GetConnectedPartOfAtoms(Bond pickedBond, Fragment frag, Atom selectedAtom, Sgroup upperLeftSg) {
            ArrayList selectedAtoms = new ArrayList();
            ArrayList bondArray = selectedAtom.Bonds;
            if (bondArray != null) {
                int i = 0;
                int count = bondArray.Count;
                while (i < count) {
                    Bond bond = bondArray[i] as Bond;
                    if (bond != pickedBond) {
                        IncludeSamePartOfAtoms(bond.GetOtherAtom(selectedAtom), selectedAtoms, pickedBond, upperLeftSg);
                    }
                    i++;
                }
            }
            return selectedAtoms;
        }

        /// <summary>
        /// Depth-first recursive flood that adds atoms to selectedAtoms in place; callers use that
        /// list and not the return value. It skips atoms already collected and atoms under
        /// pickedBond. It stops at atoms of upperLeftSg, so the chain start never moves. Recursion
        /// depth grows with the size of the connected part.
        /// </summary>
        private static ArrayList IncludeSamePartOfAtoms(Atom atom, ArrayList selectedAtoms, Bond pickedBond, Sgroup upperLeftSg) {
            if ((selectedAtoms.IndexOf(atom) < 0) && (!atom.HasParent(pickedBond))) {
                if ((upperLeftSg != null) && atom.HasParent(upperLeftSg)) {
                    return selectedAtoms;
                }
                selectedAtoms.Add(atom);
                ArrayList parentsOfType = atom.GetParentsOfType(AttachmentPointSgroup.OTYPE);
                AttachmentPointSgroup upperLeftAnchor = null;
                if (parentsOfType != null) {
                    foreach (AttachmentPointSgroup anchor in parentsOfType) {
                        // Records a Cross attachment whose attachment atom is this atom and which
                        // has more than one atom. If several match, the last one is used.
                        if ((((anchor.AttachmentAtom == atom) && (anchor.LeavingGroupPolarity == AttachmentPointSgroup.LeavingGroupPolarityEnum.Cross)) && (anchor.AtomCount > 1))) {
                            upperLeftAnchor = anchor;
                        }
                    }
                }

                ArrayList bonds = atom.Bonds;
                if (bonds != null) {
                    int i = 0;
                    int count = bonds.Count;
                    while (i < count) {
                        Bond bond = bonds[i] as Bond;
                        if (bond != pickedBond) {
                            bool intoSequence = false;
                            // The flood does not go through this attachment to its second atom
                            // when that atom has no leaving Sgroup parent and belongs to a
                            // sequence abbreviation. This keeps a cross-link from pulling a whole
                            // neighbouring residue along.
                            if ((upperLeftAnchor != null) && (upperLeftAnchor.Atoms[1] == bond.GetOtherAtom(atom)) && ((upperLeftAnchor.Atoms[1] as Atom).GetLeavingSgroupParent() == null)) {
                                ArrayList otherAtomSgroups = bond.GetOtherAtom(atom).GetParentsOfType(Sgroup.OTYPE);
                                if (otherAtomSgroups != null) {
                                    foreach (Sgroup sgroup in otherAtomSgroups) {
                                        if (sgroup.IsSequenceAbbreviation()) {
                                            intoSequence = true;
                                            break;
                                        }
                                    }
                                }
                            }
                            if (intoSequence == false) {
                                IncludeSamePartOfAtoms(bond.GetOtherAtom(atom), selectedAtoms, pickedBond, upperLeftSg);
                            }
                        }
                        i++;
                    }
                }
            }
            return selectedAtoms;
        }

        /// <summary>
        /// True as soon as any Sgroup has Type "MUL"; false when there are none or when there are
        /// no Sgroups.
        /// </summary>
        public bool HasMultGroup() {
            ArrayList arrayList = this.GetChildrenOfType(Sgroup.OTYPE);
            if (arrayList != null) {
                foreach (Sgroup sgroup in arrayList) {
                    if ("MUL".Equals(sgroup.Type)) {
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Returns the first stereo group that reports itself as the implicit AND group, or null.
        /// </summary>
        public StereoGroup GetImplicitAndGroup() {
            ArrayList children = this.GetChildrenOfType(StereoGroup.OTYPE);
            if (children != null) {
                foreach (StereoGroup group in children) {
                    if (group.IsImplicitAndGroup()) {
                        return group;
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Expands MUL Sgroups in ascending atom count. Each group is inserted before the first
        /// entry with an equal or larger count, so equal counts come out in reverse order. For
        /// example, A(3), B(1), C(3) gives [B], then [B,A], then [B,C,A]. The molecule's bond list
        /// is read once, before any expansion.
        /// </summary>
        public bool ExpandMultGroups() {
            ArrayList children = this.GetChildrenOfType(Sgroup.OTYPE);
            ArrayList parentConnectedBondArray = this.GetChildrenOfType(Bond.OTYPE);
            if (children != null) {
                ArrayList orderedList = null;
                int i = 0;

                for (int count = children.Count; i < count; i++) {
                    Sgroup mulGroup = children[i] as Sgroup;
                    if (mulGroup.GetStringProperty(Sgroup.TYPE) == "MUL") {
                        if (orderedList == null) {
                            orderedList = new ArrayList();
                        }
                        bool inserted = false;
                        int j = 0;
                        for (int count2 = orderedList.Count; j < count2; j++) {
                            if ((orderedList[j] as Sgroup).AtomCount >= mulGroup.AtomCount) {
                                orderedList.Insert(j, mulGroup);
                                inserted = true;
                                break;
                            }
                        }
                        if (!inserted) {
                            orderedList.Add(mulGroup);
                        }
                    }
                }
                // No MUL groups means there is nothing to do, which counts as success.
                if (orderedList == null) {
                    return true;
                }
                int index = 0;
                int groupCount = orderedList.Count;
                while (index < groupCount) {
                    Sgroup sgroup = orderedList[index] as Sgroup;
                    // Groups with a variable repeat are skipped; only fixed-count groups are
                    // expanded.
                    if ((sgroup.GetStringProperty(Sgroup.TYPE) == "MUL") && (sgroup.MultGroupVariableRepeat.Length <= 0)) {
                        sgroup.UpdateConnectingBond();
                        ArrayList groupAtoms = sgroup.GetChildrenOfType(Atom.OTYPE);
                        if ((groupAtoms != null) && (groupAtoms.Count >= 1)) {
                            foreach (Atom atom in groupAtoms) {
                                sgroup.AddParent(atom);
                            }
                            ArrayList connectedBondArray = sgroup.GetChildrenOfType(Bond.OTYPE);
                            // A group must be crossed by either 0 or 2 bonds. Any other count
                            // returns false at once, and groups already expanded stay expanded.
                            if (((connectedBondArray != null) && (connectedBondArray.Count != 0)) && (connectedBondArray.Count != 2)) {
                                return false;
                            }
                            // Collects the molecule's bonds whose first atom is in the group and
                            // that are not crossing bonds. These are the group's internal bonds
                            // that the copies need.
                            ArrayList parentConnectingList = new ArrayList();
                            if (parentConnectedBondArray != null) {
                                for (int k = 0; k < parentConnectedBondArray.Count; k++) {
                                    Bond bond = parentConnectedBondArray[k] as Bond;
                                    if ((groupAtoms != null) && (groupAtoms.IndexOf(bond.GetAtom(0)) >= 0)) {
                                        if ((connectedBondArray == null) || (connectedBondArray.IndexOf(bond) < 0)) {
                                            parentConnectingList.Add(bond);
                                        }
                                    }
                                }
                            }
                            // A multiplier of 1 or less creates no copies. An exception while
                            // copying is logged and reported as failure.
                            if (sgroup.MultGroupMultiplier > 1) {
                                try {
                                    CreateAndConnectNewAtomsForMultGroup(sgroup, groupAtoms, parentConnectingList, connectedBondArray);
                                } catch (Exception exception) {
                                    Log.Error(exception);
                                    return false;
                                }
                            }
                        }
                    }
                    index++;
                }
            }
            return true;
        }

        /// <summary>
        /// True when any nested multiple Sgroup of sgroup is not yet in processedList. A null or
        /// empty nested list gives false.
        /// </summary>
        bool HasUnprocessedNestedMultiSgroup(Sgroup sgroup, ArrayList processedList) {
            ArrayList nestedMultipleSgroups = sgroup.GetNestedMultipleSgroups(this);
            if ((nestedMultipleSgroups == null) || (nestedMultipleSgroups.Count <= 0)) {
                return false;
            }
            foreach (Sgroup nested in nestedMultipleSgroups) {
                if (!processedList.Contains(nested)) {
                    return true;
                }
            }
            return false;
        }
    }
}
