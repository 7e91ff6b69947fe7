/*
 * Converts a molecule's sequence representation between its internal form, where residues are
 * abbreviation Sgroups linked into Sequence objects, and the full-structure and data-Sgroup forms
 * used for saving, reading, import and export. BuildInternalSequenceStructure depends on
 * SequenceDictionary, which ConvertSeqIDData fills from stored sequence IDs; it uses up the
 * entries while chaining Sgroups into sequences and then sets the dictionary to null. The Attach
 * methods write DAT Sgroups carrying sequence IDs, modifications, mutations, multi-end bonds and
 * variable repeats. The matching Convert methods read those DAT Sgroups back onto their owners and
 * destroy them. Other methods relabel shorthand hydrogen atoms, refresh edited residues, store
 * position data and decide whether the molecule or its fragments are meso.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;

using CALSARIX.Draw.Nodes;
using CALSARIX.Draw.Undo;
using NodeProperty = CALSARIX.Draw.Nodes.NodeProperty;

using CALSARIX.Draw.Utils;
using CALSARIX.Draw.Chemistry.IO;

namespace CALSARIX.Draw.Chemistry
{
    public partial class Molecule : ChemObject, IStructureHandle
    {
        /// <summary>
        /// Rewrites atoms whose label is one of four shorthand hydrogen symbols into plain "H"
        /// atoms carrying an isotope, a charge or an extra bonded hydrogen. Atoms with any other
        /// label are left untouched.
        /// </summary>
        public void ConvertExtendedPTableAtomsOnConversion()
        {
            ArrayList childAtoms = GetChildrenOfType(Atom.OTYPE);
            for (int atomIndex = 0; atomIndex < childAtoms.Count; atomIndex++)
            {
                Atom atom = (Atom)childAtoms[atomIndex];
                string atomLabel = atom.Name;

                // The match is on the exact Name and is case-sensitive, so labels such as "d" or
                // "h2" stay as they are.
                switch (atomLabel)
                {
                    case "D":
                        atom.SetProperty(Atom.NAME, "H");
                        atom.Type = 1;
                        atom.Isotope = 1;
                        break;
                    
                    case "T":
                        atom.SetProperty(Atom.NAME, "H");
                        atom.Type = 1;
                        atom.Isotope = 2;
                        break;

                    // The atom itself becomes one hydrogen. A second hydrogen is created from the
                    // already relabelled atom, added to the same parent node and joined to it with
                    // a single bond, so one "H2" atom becomes a bonded pair.
                    case "H2":
                        atom.SetProperty(Atom.NAME, "H");
                        atom.Type = 1;
                        // The new atom and bond go to the enclosing node of this class's type
                        // found through GetParent, not necessarily to this molecule directly.
                        Node molNode = atom.GetParent(OTYPE);
                        Atom hAtom = new Atom(atom);
                        molNode.AddChild(hAtom);

                        Bond hAtomBond = new Bond(atom, hAtom, Bond.BondTypeEnum.SINGLE, null);
                        molNode.AddChild(hAtomBond);
                        break;

                    // This case keeps the hydrogen label and only sets a charge of one; no isotope
                    // is set.
                    case "H+":
                        atom.SetProperty(Atom.NAME, "H");
                        atom.Type = 1;
                        atom.Charge = 1;
                        break;
                        
                    default:
                        break;
                }
            }
        }

        /// <summary>
        /// Turns SequenceDictionary, which maps a position number to the Sgroups found at that
        /// position, into Sequence children of this molecule. It then applies chain, mutation,
        /// modification and position data Sgroups and creates disulfides between crosslinked
        /// residues. When the dictionary is null, empty or holds only the key -1, it builds
        /// sequences per fragment from orphan abbreviations instead. Both paths return this
        /// molecule.
        /// </summary>
        public Molecule BuildInternalSequenceStructure()
        {
            // Age-up is disabled for the whole build and turned back on just before each of the
            // two returns.
            this.DisableAgeUp = true;
            if (SequenceDictionary != null && SequenceDictionary.Count > 0)
            {
                // A dictionary whose only key is -1 skips chain building and falls through to the
                // orphan path below, and in that case the dictionary is not cleared.
                if (SequenceDictionary.Count > 1 || SequenceDictionary.ContainsKey(-1) == false)
                {
                    // build internal sequence
                    Sequence aSequence = new Sequence();
                    this.AddChild(aSequence);
                    ArrayList seqList = new ArrayList();
                    seqList.Add(aSequence);

                    // start build sequence before loop
                    int k = 1;
                    Sgroup prevSgp = null;
                    // Each pass of this outer loop walks positions upward from the smallest one
                    // present. A position with several candidate Sgroups keeps its key until its
                    // list is down to one entry, so it is revisited on later passes, and each pass
                    // takes one candidate and so yields one more chain.
                    while (SequenceDictionary.Count > 0)
                    {
                        // back-bone, left-to-right, top-to-bottom
                        k = 1;
                        // This scan stops at the smallest key of 1 or more; with keys {2, 3} it
                        // stops at k = 2. It only ends when such a key exists, so entries are
                        // expected to be keyed by positive positions.
                        while (SequenceDictionary.ContainsKey(k) == false)
                        {
                            k++;
                        }
                        // A pass continues while positions are contiguous. With keys 1, 2 and 4
                        // the pass ends at k = 3, and the next pass restarts from the smallest key
                        // left.
                        while (SequenceDictionary.ContainsKey(k) == true)
                        {
                            List<Sgroup> sgpList = SequenceDictionary[k];
                            // start a new sequence for each new chain
                            if (k == 1 && aSequence.SequenceList.Count > 0)
                            {
                                // Reaching position 1 again after units were placed means a new
                                // chain, so a fresh Sequence is created and registered both in
                                // seqList and as a child.
                                aSequence = new Sequence();
                                seqList.Add(aSequence);
                                this.AddChild(aSequence);
                            }
                            if (sgpList.Count == 1)
                            {
                                Sgroup aSgroup = sgpList[0];
                                // A lone candidate is accepted when there is no previous unit, or
                                // when it has a backbone link to the previous unit and carries no
                                // stored sequence position. Otherwise the pass breaks with prevSgp
                                // cleared, and the key stays so that a later pass can accept it as
                                // the start of a run.
                                if (prevSgp == null || (aSgroup.HasBackBoneTo(prevSgp) == true && aSgroup.HasSeqPositionData == false))
                                {
                                    // realign
                                    if (aSgroup.HasSeqPositionData == true && aSequence.SequenceList.Count > 0)
                                    {
                                        // start a new sequence
                                        aSequence = new Sequence();
                                        // This branch is only reachable with prevSgp null, because
                                        // the acceptance test above requires HasSeqPositionData to
                                        // be false whenever a previous unit exists. A positioned
                                        // Sgroup therefore starts its own Sequence unless the
                                        // current one is still empty.
                                        seqList.Add(aSequence);
                                        this.AddChild(aSequence);
                                    }
                                    else if (aSgroup.IsSequenceLeftOpen() == true)
                                    {
                                        // concat
                                        foreach (Sequence seq in seqList)
                                        {
                                            // For a left-open Sgroup at position k, the unit is
                                            // appended to a sequence that already holds exactly k
                                            // - 1 units. With several matches the last one in
                                            // seqList wins, and with none the current sequence is
                                            // kept.
                                            if (seq.SequenceList.Count == k - 1)
                                            {
                                                aSequence = seq;
                                            }
                                        }
                                    }
                                    // The unit goes into whichever sequence was selected above: a
                                    // fresh one, a concatenation target or the current one.
                                    aSequence.CreateSequenceUnit(aSgroup);
                                    // Only single-entry positions remove their key, which is what
                                    // lets the outer loop finish.
                                    SequenceDictionary.Remove(k);
                                    prevSgp = aSgroup;
                                }
                                else
                                {
                                    // backbone missing
                                    prevSgp = null;
                                    // Trace: with {1:[A], 2:[B]} and no backbone from B to A, A is
                                    // placed and this break clears prevSgp. The next pass starts
                                    // at k = 2 with prevSgp null and accepts B, which lands in the
                                    // Sequence holding A unless B carries position data.
                                    break;
                                }
                            }
                            else
                            {
                                Sgroup nextSgroup = null;
                                // At position 1 there is no previous unit to compare with, so the
                                // first candidate starts the chain.
                                if (k == 1)
                                    nextSgroup = sgpList[0];
                                else
                                {
                                    // check for backbone
                                    if (prevSgp != null)
                                    {
                                        // Candidates are chosen in this order: the first with a
                                        // backbone link to prevSgp, else the first sharing a chain
                                        // with it, else the non-backbone candidate whose DataCoord
                                        // is nearest to prevSgp's. A backbone or shared-chain
                                        // match found later in the loop overrides a nearest pick
                                        // made earlier.
                                        Point3d prevPt = prevSgp.DataCoord;
                                        foreach (Sgroup aSgroup in sgpList)
                                        {
                                            if (aSgroup.HasBackBoneTo(prevSgp))
                                            {
                                                // alternate chain
                                                nextSgroup = aSgroup;
                                                break;
                                            }
                                            else if (aSgroup.SharesChainWith(prevSgp))
                                            {
                                                nextSgroup = aSgroup;
                                                break;
                                            }
                                            else if (aSgroup.IsInBackBone() == false)
                                            {
                                                // The strict comparison keeps the earlier candidate
                                                // on a distance tie; two candidates both at distance
                                                // 2.0 leave the first one selected.
                                                if (nextSgroup == null || prevPt.Distance(nextSgroup.DataCoord) > prevPt.Distance(aSgroup.DataCoord))
                                                {
                                                    nextSgroup = aSgroup;
                                                }
                                            }
                                        }
                                    }

                                    // just get one
                                    if (nextSgroup == null)
                                    {
                                        // Falls back to the first entry only when attachment point
                                        // 65 is absent, spans fewer than two atoms, its leaving
                                        // atom sits in a leaving Sgroup, or no previous unit is
                                        // set. Otherwise the run stops with prevSgp cleared.
                                        Sgroup theSgroup = sgpList[0];
                                        AttachmentPointSgroup aap = theSgroup.GetAttachmentPointSgroup(65);
                                        if (aap == null || aap.AtomCount < 2)
                                        {
                                            nextSgroup = theSgroup;
                                        }
                                        else if (aap.LeavingAtom.GetLeavingSgroupParent() != null)
                                        {
                                            nextSgroup = theSgroup;
                                        }
                                        else if (prevSgp == null)
                                        {
                                            nextSgroup = theSgroup;
                                        }
                                        else
                                        {
                                            // Clearing prevSgp and breaking leaves this position's
                                            // list intact. On a later pass that reaches it with no
                                            // previous unit, the fallback takes the first entry.
                                            prevSgp = null;
                                            break;
                                        }
                                    }
                                }
                                // got it
                                aSequence.CreateSequenceUnit(nextSgroup); // create seq unit
                                // The chosen Sgroup is taken out of the shared list, but the key
                                // is kept. Once the list shrinks to one entry, the
                                // single-candidate branch handles it and removes the key.
                                sgpList.Remove(nextSgroup);
                                prevSgp = nextSgroup;
                            }
                            k++;
                        }
                    }

                    // add any linkers missing
                    foreach (Sgroup aGroup in Sgroups)
                    {
                        // Linker Sgroups without a sequence unit each get a Sequence of their own.
                        if (aGroup.RelatedSeqUnit == null && aGroup.SuperatomClass == "LINKER")
                        {
                            aSequence = new Sequence();
                            seqList.Add(aSequence);
                            this.AddChild(aSequence);
                            aSequence.CreateSequenceUnit(aGroup); // create seq unit
                        }
                    }

                    // set xyz
                    foreach (Sequence aSeq in seqList)
                    {
                        // Each sequence is placed at the data coordinate of its first unit's
                        // abbreviation, and an empty sequence keeps its default Xyz.
                        SequenceUnit aUnit = aSeq.SequenceList != null && aSeq.SequenceList.Count > 0 ? aSeq.SequenceList[0] : null;
                        if (aUnit != null)
                            aSeq.Xyz = aUnit.RelatedAbbrev.DataCoord;
                    }
                    // Clearing the dictionary marks it as used up, so a later call goes straight
                    // to the orphan path.
                    SequenceDictionary = null;

                    // build any modifications, chains, mutations, etc.
                    if (this.SgroupCount > 0)
                    {
                        // The loop runs from the last index down, so removing the entry at i does
                        // not shift the indices still to visit. One Sgroup can match several
                        // flags, and each matching handler runs in turn; mutation data is the only
                        // kind left in place.
                        for (int i = SgroupCount - 1; i >= 0; i--)
                        {
                            Sgroup aSgroup = Sgroups[i] as Sgroup;
                            if (aSgroup.IsChainData == true)
                            {
                                // Chain data becomes a Chain on this molecule and is then
                                // destroyed, as are modification, group modification and position
                                // data below.
                                Chain.CreateChainFromData(aSgroup, this);
                                aSgroup.Destroy();
                            }
                            if (aSgroup.IsMutationData == true)
                            {
                                SequenceUnit.CreateMutationFromData(aSgroup, this);
                            }
                            if (aSgroup.IsModificationData == true)
                            {
                                SequenceUnit.SetModificationInformation(aSgroup);
                                aSgroup.Destroy();
                            }
                            if(aSgroup.IsGroupModificationData==true)
                            {
                                SequenceUnit.SetGroupModificationInformation(aSgroup);
                                aSgroup.Destroy();
                            }
                            if (aSgroup.IsSequencePositionData == true)
                            {
                                Sequence.RestorePositionFromData(aSgroup);
                                aSgroup.Destroy();
                            }
                        }
                    }

                    // Disulfides are created only after all units exist, because both ends need a
                    // RelatedSeqUnit. GetDisulfideWith stops a second disulfide when the same pair
                    // is met again from the other residue, and the unit's crosslink flag is passed
                    // on.
                    foreach (Sequence seqObj in seqList)
                    {
                        if (seqObj.SequenceList.Count > 0)
                        {
                            foreach (SequenceUnit seqUnit in seqObj.SequenceList)
                            {
                                Sgroup aGroup = seqUnit.RelatedAbbrev;
                                if (aGroup != null)
                                {
                                    ArrayList disulfides = aGroup.GetListOfCrosslinkedResidue();
                                    if (disulfides != null)
                                    {
                                        foreach (Sgroup disulfide in disulfides)
                                        {
                                            if (disulfide != null && disulfide.RelatedSeqUnit != null)
                                            {
                                                SequenceUnit otherUnit = disulfide.RelatedSeqUnit;
                                                if (otherUnit != null)
                                                {
                                                    if (seqUnit.GetDisulfideWith(otherUnit) == null)
                                                    {
                                                        Disulfide.CreateDisulfide(seqUnit, otherUnit, this, seqUnit.IsCrosslinked);
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }

                    this.DisableAgeUp = false;
                    return this;
                }
            }

            // check for orphan
            ArrayList frags = this.GetChildrenOfType(Fragment.OTYPE);
            // Orphan path: each fragment that reports a sequence is rebuilt only when none of its
            // sequence abbreviations is tied to a sequence unit yet.
            if (frags != null)
            {
                for (int i = 0; i < frags.Count; i++)
                {
                    Fragment aFrag = frags[i] as Fragment;
                    if (aFrag.HasSequence() == true)
                    {
                        bool hasSequence = true;
                        // see if frag has many abbrev
                        foreach (Sgroup aSgroup in aFrag.GetChildrenOfType(Sgroup.OTYPE))
                        {
                            // A single abbreviation already bound to a unit marks the whole
                            // fragment as handled, so its sequences are not built twice.
                            if (aSgroup.IsSequenceAbbreviation() == true)
                            {
                                if (aSgroup.RelatedSeqUnit != null)
                                {
                                    hasSequence = false;
                                    break;
                                }
                                // else sequence orphan
                            }
                        }

                        if (hasSequence == true)
                        {
                            // can use the automatical sequencing                        
                            try
                            {
                                // recheck for sequence and attach them to this molecule
                                ArrayList seqList = aFrag.BuildSequence(this);
                                // The results of BuildSequence and BuildLinkerSequence are merged,
                                // and either may be null; when both are null nothing is attached.
                                ArrayList linkerList = aFrag.BuildLinkerSequence(this);
                                if (seqList == null && linkerList != null)
                                    seqList = linkerList;
                                else if (seqList != null && linkerList != null)
                                    seqList.AddRange(linkerList);

                                if (seqList != null)
                                {
                                    foreach (Sequence aSeq in seqList)
                                    {
                                        if (aSeq.SequenceList.Count > 0)
                                        {
                                            foreach (SequenceUnit seqUnit in aSeq.SequenceList)
                                            {
                                                Sgroup aGroup = seqUnit.RelatedAbbrev;
                                                if (aGroup != null)
                                                {
                                                    ArrayList disulfides = aGroup.GetListOfCrosslinkedResidue();
                                                    if (disulfides != null)
                                                    {
                                                        foreach (Sgroup disulfide in disulfides)
                                                        {
                                                            if (disulfide != null && disulfide.RelatedSeqUnit != null)
                                                            {
                                                                SequenceUnit otherUnit = disulfide.RelatedSeqUnit;
                                                                if (otherUnit != null)
                                                                {
                                                                    // Unlike the chain path, this path makes no check
                                                                    // for an existing disulfide and passes no crosslink
                                                                    // flag.
                                                                    Disulfide.CreateDisulfide(seqUnit, otherUnit, this);
                                                                }
                                                            }
                                                        }
                                                    }
                                                }
                                            }
                                            // get the first seq unit and set xyz
                                            SequenceUnit aUnit1 = aSeq.SequenceList != null && aSeq.SequenceList.Count > 0 ? aSeq.SequenceList[0] : null;
                                            // Each built sequence is placed at its first unit's
                                            // data coordinate, as in the chain path.
                                            if (aUnit1 != null)
                                                aSeq.Xyz = aUnit1.RelatedAbbrev.DataCoord;
                                        }
                                    }
                                }
                            }
                            catch (Exception exc)
                            {
                                // A failure while building one fragment's sequences is logged, and
                                // the loop moves on to the next fragment.
                                Log.Error(exc);
                            }
                        }
                    }
                }

                // build any modifications, chains, mutations, etc.
                if (this.SgroupCount > 0)
                {
                    // This pass only looks at Sgroups whose Type starts with "DAT", and it runs
                    // only when fragments were found. It uses the same reverse order and handler
                    // sequence as the chain path.
                    for (int i = SgroupCount - 1; i >= 0; i--)
                    {
                        Sgroup aSgroup = Sgroups[i] as Sgroup;
                        if (aSgroup.Type.StartsWith("DAT") == true)
                        {
                            if (aSgroup.IsChainData == true)
                            {
                                Chain.CreateChainFromData(aSgroup, this);
                                aSgroup.Destroy();
                            }
                            if (aSgroup.IsMutationData == true)
                            {
                                SequenceUnit.CreateMutationFromData(aSgroup, this);
                            }
                            if (aSgroup.IsModificationData == true)
                            {
                                SequenceUnit.SetModificationInformation(aSgroup);
                                aSgroup.Destroy();
                            }
                            if (aSgroup.IsGroupModificationData == true)
                            {
                                SequenceUnit.SetGroupModificationInformation(aSgroup);
                                aSgroup.Destroy();
                            }
                            if (aSgroup.IsSequencePositionData == true)
                            {
                                Sequence.RestorePositionFromData(aSgroup);
                                aSgroup.Destroy();
                            }
                        }
                    }
                }
            }
            this.DisableAgeUp = false;
            return this;
        }


        /// <summary>
        /// Re-examines each expanded sequence abbreviation that carries a change mark, updates it
        /// through CheckSequenceSgroupUpdate and then clears its marks. Collapsed or unmarked
        /// abbreviations are skipped, and labelHeight is only passed on.
        /// </summary>
        public void CheckSequenceUpdate(double labelHeight)
        {
            ArrayList aList = this.GetChildrenOfType(Sgroup.OTYPE);
            var destroyList = new ArrayList();
            if (aList != null)
            {
                // check for a level of difference
                for (int i = aList.Count - 1; i >= 0; i--)
                {
                    // The list is walked from the end, and this guard skips an index past the end
                    // if an earlier update shortened the list.
                    if (i >= aList.Count)
                        continue;
                    Sgroup aGroup = aList[i] as Sgroup;
                    if (aGroup.IsSequenceAbbreviation() == true)
                    {
                        if (aGroup.ExpandedFlag == true)
                        {
                            Sgroup.AbbrevChangeMarks aMark = aGroup.HasChangedMark();
                            // A value of zero means no change mark is set.
                            if (aMark != 0)
                            {
                                // has changes
                                this.CheckSequenceSgroupUpdate(aGroup, labelHeight);
                                aGroup.RemoveChangedMarks();
                            }
                        }
                    }
                }
                foreach(var sg in destroyList)
                {
                    ((Sgroup)sg).Destroy();
                }
            }
        }

        /// <summary>
        /// Rebuilds the structure of one edited residue and then classifies it. A structure that
        /// differs from its template means modified, and so does the same structure with extra
        /// structure attached. A residue crosslinked to another is left alone, and otherwise a
        /// previously modified unit is reverted to its original abbreviation.
        /// </summary>
        public void CheckSequenceSgroupUpdate(Sgroup sgroup, double labelHeight)
        {
            Sgroup.UpdateSequenceStructure(sgroup, Sgroups, this);
            if (Sgroup.IsDifferentStructureFromTemplate(sgroup, this) == true)
            {
                // needs to change this to a modification
                SequenceUnit aUnit = sgroup.RelatedSeqUnit;
                if (aUnit != null)
                {
                    // A unit already marked modified or crosslinked is left as it is, and an
                    // Sgroup with no unit is flagged on itself.
                    if (aUnit.IsModified == false && aUnit.IsCrosslinked == false)
                    {
                        aUnit.SetModified();
                    }
                }
                else
                {
                    sgroup.SetSequenceModified();
                }
            }
            else
            {
                // still same residue, make sure it has no os hooks
                ArrayList attached = sgroup.GetAttachedStructure();
                if (attached != null && attached.Count > 0)
                {
                    // mark it as modified
                    SequenceUnit aUnit = sgroup.RelatedSeqUnit;
                    // When the unit exists but is already modified or crosslinked, control reaches
                    // the else and flags the Sgroup itself instead.
                    if (aUnit != null && aUnit.IsModified == false && aUnit.IsCrosslinked == false)
                    {
                        aUnit.SetModified();
                    }
                    else
                        sgroup.SetSequenceModified();
                }
                else if (sgroup.GetOtherCrosslinkedResidue() != null && sgroup.GetOtherCrosslinkedResidue() != sgroup)
                {
                    // crosslinked, so no revert
                }
                else if (sgroup.RelatedSeqUnit != null && sgroup.RelatedSeqUnit.IsModified == true)
                {
                    // revert back to original structure
                    int anIndex = Sgroups.IndexOf(sgroup);
                    // The abbreviation's index is kept so that the original abbreviation is
                    // inserted back at the same place, which preserves Sgroup order.
                    Sgroups.Remove(sgroup);
                    // reset back to the original abbreviation
                    SequenceUnit aUnit = sgroup.RelatedSeqUnit;
                    aUnit.RemoveModification(labelHeight);
                    this.Sgroups.Insert(anIndex, aUnit.RelatedAbbrev);
                }
            }
        }

        /// <summary>
        /// Replaces oldSg with newSg in every position list of SequenceDictionary that holds it,
        /// keeping its place in that list. Nothing happens when the dictionary is null.
        /// </summary>
        public void ReplaceSequence(Sgroup oldSg, Sgroup newSg)
        {
            if (SequenceDictionary != null)
            {
                foreach (KeyValuePair<int, List<Sgroup>> sequence in SequenceDictionary)
                {
                    List<Sgroup> aList = sequence.Value;
                    if (aList != null && aList.Contains(oldSg))
                    {
                        // replace it with the new one
                        int oldSgIndex = aList.IndexOf(oldSg);
                        // Inserting first puts newSg at the old index and pushes oldSg one place
                        // on; Remove then drops the first occurrence, which is that pushed entry.
                        // For example, [A, old, C] becomes [A, new, old, C] and then [A, new, C].
                        aList.Insert(oldSgIndex, newSg);
                        aList.Remove(oldSg);
                    }
                }
            }
        }

        /// <summary>
        /// Returns a clone with every sequence ID set to zero and its superatom sequences expanded
        /// to full structure. When there is nothing to convert it returns this molecule itself, so
        /// callers must not assume they received a separate copy.
        /// </summary>
        public Molecule ForceFullSequenceStructure()
        {
            if (this.HasAbbreviationToConvert() == true)
            {
                Molecule bigMol = (Molecule)this.Clone(); // make a copy, so not to affect original
                ArrayList sgList = bigMol.GetChildrenOfType(Sgroup.OTYPE);
                if (sgList != null)
                {
                    foreach (Sgroup sgp in sgList)
                    {
                        // Zeroing the IDs on the clone leaves the original's IDs intact.
                        if (sgp.SequenceID != 0)
                        {
                            sgp.SequenceID = 0;
                        }
                    }
                }
                // Expansion runs on the clone only, so this molecule keeps its internal sequence
                // form.
                bigMol.ConvertSequenceRepresentationOnExport();
                return bigMol;
            }
            return this;
        }

        public void ConvertSequenceMoleculeForSequenceView(int rowNum, int groupNum, double seqBondLength, double sequenceHeight)
        {
        }

        /// <summary>
        /// Realigns the sequence fragments of CheshireMolecule, then moves all its children into
        /// this molecule, destroys it and clears the field. Nothing happens unless that molecule
        /// needs realignment and both sizes are positive.
        /// </summary>
        public void AddUniprotMolecule(double seqBondLength, double sequenceHeight, int rowNum, int groupNum)
        {
            if (this.CheshireMolecule.SequenceNeedsRealign == true)
            {
                if (seqBondLength > 0
                    && sequenceHeight > 0)
                {
                    ArrayList frags = this.CheshireMolecule.GetChildrenOfType(Fragment.OTYPE);
                    if (frags == null)
                    {
                        // Fragments are perceived only when none are present yet.
                        Fragment.PerceiveFragments(this.CheshireMolecule);
                        frags = this.CheshireMolecule.GetChildrenOfType(Fragment.OTYPE);
                    }
                    if (frags != null)
                    {
                        // A group number at or beyond a positive row number wraps to 0. For
                        // example, rowNum 10 with groupNum 12 gives 0, while rowNum 0 leaves
                        // groupNum unchanged.
                        if (rowNum > 0 && groupNum >= rowNum)
                        {
                            groupNum = 0;
                        }
                        // The starting label offset is twice the bond length and twice the
                        // sequence height, so 1.5 and 0.8 give (3.0, 1.6). Each fragment's
                        // realignment returns the offset that the next fragment starts from.
                        Point3d defaultLabelOffset = new Point3d((seqBondLength * 2), (sequenceHeight * 2));
                        foreach (Fragment aFrag in frags)
                        {
                            if (aFrag.HasSequence() == true)
                            {
                                defaultLabelOffset = this.RealignSequenceInFragment(aFrag, rowNum, groupNum, seqBondLength, sequenceHeight, defaultLabelOffset, false);
                            }
                        }
                    }
                    // Children are moved before the source is emptied and destroyed. Fragments are
                    // then perceived again on this molecule because its contents have changed.
                    AddAllChildrenOf(CheshireMolecule);
                    CheshireMolecule.RemoveAllChildren();
                    CheshireMolecule.Destroy();
                    CheshireMolecule = null;
                    Fragment.PerceiveFragments(this);
                }
            }
        }

        ///<summary>
        /// Stores position data on the atoms of the leading sequence Sgroups of the molecule,
        /// replacing any position data stored before
        /// </summary>
        public void StoreSequencePositionData()
        {
            if (Sgroups != null)
            {
                // remove all old position data
                for (int sgpIndex = Sgroups.Count - 1; sgpIndex >= 0; sgpIndex--)
                {
                    // All old position data Sgroups are destroyed, walking from the end, before
                    // any new position data is written.
                    Sgroup aSgp = Sgroups[sgpIndex] as Sgroup;
                    if (aSgp != null && aSgp.IsSequencePositionData)
                    {
                        aSgp.Destroy();
                    }
                }
                // map molecule again 
                for (int k = 0; k < Sgroups.Count; k++)
                {
                    Sgroup aSgp = Sgroups[k] as Sgroup;
                    if (aSgp.IsSequenceAbbreviation())
                    {
                        // An Sgroup counts as leading when its sequence ID is 1, when it is a
                        // linker, or when its unit is first in its sequence; only these Sgroups
                        // get stored positions.
                        if (aSgp.SequenceID == 1 || aSgp.IsSequenceLinker() || (aSgp.RelatedSeqUnit != null
                            && aSgp.RelatedSeqUnit.Sequence != null && aSgp.RelatedSeqUnit.Sequence.SequenceList.IndexOf(aSgp.RelatedSeqUnit) == 0))
                        {
                            Sgroup.StoreSequencePositionOnAtom(aSgp);
                        }
                    }
                }
            }
        }

        ///<summary>
        /// Stores side chain data on the atoms of each side chain Sgroup of the molecule
        /// </summary>
        public void StoreSideChainData()
        {
            if (Sgroups != null)
            {
                for (int k = 0; k < Sgroups.Count; k++)
                {
                    Sgroup aSgp = Sgroups[k] as Sgroup;
                    // Only Sgroups flagged as side chains are stored, and the null check skips
                    // entries that are not Sgroups.
                    if (aSgp != null && aSgp.IsSideChain)
                    {
                        Sgroup.StoreSideChainOnAtom(aSgp);
                    }
                }
            }
        }

        // handle serialization for saving
        public void ConvertSequenceRepresentationOnSave()
        {
            // Converts each superatom Sgroup (Type "SUP") out of internal sequence form for
            // saving. The list is walked from the end, and the bound check skips an index left
            // past the end if a conversion shortened it.
            ArrayList sgList = this.GetChildrenOfType(Sgroup.OTYPE);
            if (sgList != null)
            {
                for (int i = sgList.Count - 1; i >= 0; i--)
                {
                    if (i >= sgList.Count)
                        continue;
                    Sgroup aGroup = (Sgroup)sgList[i];
                    if (aGroup.Type == "SUP")
                    {
                        Sgroup.ConvertFromInternalSequence(aGroup, this);
                    }
                }
            }
        }

        // handle serialization for reading
        public void ConvertSequenceRepresentationOnRead()
        {
            ArrayList sgList = this.GetChildrenOfType(Sgroup.OTYPE);
            if (sgList != null)
            {
                // The average bond length is computed once, before any conversion, and the same
                // value is given to every group.
                double ABL = AverageBondLength;
                for (int i = sgList.Count - 1; i >= 0; i--)
                {
                    Sgroup aGroup = (Sgroup)sgList[i];
                    if (aGroup.Type == "SUP")
                    {
                        // Missing attachment info is added with a flag that is true only for a
                        // group with non-default stereo that is not marked as sequence-modified.
                        Sgroup.AddMissingAttachmentInfo(aGroup, this, (aGroup.IsNonDefaultStereoStructure() && !aGroup.IsSequenceModified));
                        Sgroup.ConvertToInternalSequence(aGroup, this, ABL);
                    }
                }
            }
        }


        public void ConvertCysSequenceRepresentationOnRead()
        {
            ArrayList sgList = this.GetChildrenOfType(Sgroup.OTYPE);
            if (sgList != null)
            {
                for (int i = sgList.Count - 1; i >= 0; i--)
                {
                    Sgroup aGroup = (Sgroup)sgList[i];
                    if (aGroup.Type == "SUP" && aGroup.IsCysSequence == true)
                    {
                        int atomCount = aGroup.AtomCount;
                    }
                }
            }
        }

        /// <summary>
        /// Export to molfile/rxn
        /// </summary>
        public void ConvertSequenceRepresentationOnExport()
        {
            // The parameterless form is the normal export, which clears sequence IDs and the XLINK
            // class prefix.
            ConvertSequenceRepresentationOnExport(false);
        }

        /// <summary>
        /// Expands each superatom Sgroup to full structure. When isSketchWriting is false, the
        /// resulting Sgroup also loses its sequence ID and any "XLINK" class prefix. The stereo
        /// flag is refreshed afterwards because the atoms have changed.
        /// </summary>
        public void ConvertSequenceRepresentationOnExport(bool isSketchWriting)
        {
            ArrayList sgList = this.GetChildrenOfType(Sgroup.OTYPE);
            if (sgList != null)
            {
                for (int i = sgList.Count - 1; i >= 0; i--)
                {
                    // Skips an index left past the end if a conversion shortened the list.
                    if (sgList.Count - 1 < i)
                        continue;
                    Sgroup aGroup = (Sgroup)sgList[i];
                    if (aGroup.Type == "SUP")
                    {
                        Sgroup bigMole = Sgroup.ConvertInternalToFullSequence(aGroup, this);
                        if (!isSketchWriting) // Don't clear ID and Seq Class when writing to redraw ctab.
                        {
                            if (bigMole.SequenceID != 0)
                            {
                                bigMole.SequenceID = 0;
                            }
                            if (bigMole.SuperatomClass.StartsWith("XLINK"))
                            {
                                // Substring(5) drops exactly the five characters of the prefix, so
                                // "XLINKAB" becomes "AB".
                                bigMole.SuperatomClass = bigMole.SuperatomClass.Substring(5); // remove the xlink
                            }
                        }
                    }
                }
            }
            // Update StereoFlag
            MoleculeStereo stereo = this.StereoFlag;
            if (stereo != null)
            {
                stereo.UpdateNeeded = true;
                stereo.ForceUpdateStereoMode();
            }
        }

        // handle conversion
        public void ConvertSequenceRepresentationOnImport()
        {
            // Converts each superatom Sgroup from full structure to internal sequence form, from
            // the last Sgroup to the first.
            ArrayList sgList = this.GetChildrenOfType(Sgroup.OTYPE);
            if (sgList != null)
            {
                for (int i = sgList.Count - 1; i >= 0; i--)
                {
                    Sgroup aGroup = (Sgroup)sgList[i];
                    if (aGroup.Type == "SUP")
                    {
                        Sgroup.ConvertFullToInternalSequence(aGroup, this);
                    }
                }
            }
        }

        /// <summary>
        /// Writes DAT Sgroups that record, for each Sgroup, its nonzero sequence ID, its unit's
        /// modification description, and its unit's mutation when no mutation data exists yet. Each
        /// DAT Sgroup holds the first atom of its source Sgroup, and ConvertSeqIDData uses that
        /// atom to find the owner again.
        /// </summary>
        public void AttachSeqIDData()
        {
            ArrayList sgList = this.GetChildrenOfType(Sgroup.OTYPE);
            if (sgList != null)
            {
                // Iterating a shallow copy keeps the loop independent of the DAT Sgroups added to
                // the molecule during this pass.
                ArrayList childList = sgList.Clone() as ArrayList;

                // add individual residues data if any
                foreach (Sgroup sgroup in childList)
                {
                    // Zero means no sequence ID, so residues without one get no seqid data.
                    if (sgroup.SequenceID != 0)
                    {
                        Sgroup dataGrp = new Sgroup();
                        dataGrp.Type = "DAT";
                        dataGrp.Coordinate = new Point3d();
                        AddChild(dataGrp);

                        dataGrp.AddChild(sgroup.Atoms[0] as Atom);
                        dataGrp.FieldDescription = "SMMX:seqid";
                        // The ID is stored as decimal text; for example, 3 becomes "3".
                        dataGrp.DataText = sgroup.SequenceID.ToString();
                    }

                    if (sgroup.RelatedSeqUnit != null && sgroup.RelatedSeqUnit.ModificationDescription.Length > 0)
                    {
                        Sgroup dataGrp = new Sgroup();
                        dataGrp.Type = "DAT";
                        dataGrp.Coordinate = new Point3d();
                        AddChild(dataGrp);

                        dataGrp.AddChild(sgroup.Atoms[0] as Atom);
                        dataGrp.FieldDescription = "SMMX:modification";
                        dataGrp.DataText = sgroup.RelatedSeqUnit.ModificationDescription;
                    }

                    if (sgroup.RelatedSeqUnit != null && sgroup.GetMutationData() == null && sgroup.RelatedSeqUnit.MutatedLabel.Length > 0)
                    {
                        Sgroup dataGrp = new Sgroup();
                        dataGrp.Type = "DAT";
                        dataGrp.Coordinate = new Point3d();
                        AddChild(dataGrp);

                        dataGrp.AddChild(sgroup.Atoms[0] as Atom);
                        dataGrp.FieldDescription = "SMMX:mutagenesis site";
                        // The text has the form old label, ">", current name, "; ", description.
                        // For example, labels X and Y with description "note" give "X>Y; note".
                        dataGrp.DataText = sgroup.RelatedSeqUnit.MutatedLabel + ">" + sgroup.RelatedSeqUnit.Name + "; " + sgroup.RelatedSeqUnit.MutatedDescription;
                    }
                }
            }
        }

        /// <summary>
        /// Rebuilds SequenceDictionary from "SMMX:seqid" DAT Sgroups and from Sgroups that already
        /// carry a nonzero sequence ID. The dictionary is created and assigned only when the first
        /// entry is found, so with no entries SequenceDictionary keeps whatever value it had.
        /// </summary>
        public void ConvertSeqIDData()
        {
            ArrayList sgList = this.GetChildrenOfType(Sgroup.OTYPE);
            Dictionary<int, List<Sgroup>> tempSequenceDictionary = null;
            if (sgList != null)
            {
                for (int i = sgList.Count - 1; i >= 0; i--)
                {
                    Sgroup dataGrp = sgList[i] as Sgroup;
                    if (dataGrp.Type == "DAT" && String.Compare(dataGrp.FieldDescription, "SMMX:seqid") == 0)
                    {
                        // The DAT Sgroup's atom leads back to its residue through
                        // GetSequenceParent. The DAT Sgroup is destroyed whether or not a residue
                        // was found.
                        Atom anAtom = dataGrp.GetChild(Atom.OTYPE) as Atom;
                        if (anAtom != null)
                        {
                            Sgroup aGroup = anAtom.GetSequenceParent();
                            if (aGroup != null)
                            {
                                // int.Parse throws on text that is not an integer. Any parsed
                                // value is kept on the residue, but only a positive ID enters the
                                // dictionary here.
                                aGroup.SequenceID = int.Parse(dataGrp.DataText);
                                if (aGroup.SequenceID > 0)
                                {
                                    // add it to the map
                                    if (tempSequenceDictionary == null)
                                    {
                                        tempSequenceDictionary = new Dictionary<int, List<Sgroup>>();
                                        SequenceDictionary = tempSequenceDictionary;
                                    }
                                    // A residue seen twice at the same position is listed once.
                                    // Several different residues at one position form the
                                    // candidate list that BuildInternalSequenceStructure picks
                                    // from.
                                    if (tempSequenceDictionary.ContainsKey(aGroup.SequenceID) == true)
                                    {
                                        List<Sgroup> aList = tempSequenceDictionary[aGroup.SequenceID];
                                        if (aList.Contains(aGroup) == false)
                                            aList.Add(aGroup);
                                    }
                                    else
                                    {
                                        // new chain
                                        List<Sgroup> aList = new List<Sgroup>();
                                        aList.Add(aGroup);
                                        tempSequenceDictionary.Add(aGroup.SequenceID, aList);
                                    }
                                }
                            }
                        }
                        dataGrp.Destroy();
                    }
                    else if (dataGrp.SequenceID != 0)
                    {
                        // add it to the map
                        if (tempSequenceDictionary == null)
                        {
                            // This branch takes any nonzero ID, including negative ones such as
                            // -1, which BuildInternalSequenceStructure treats specially.
                            tempSequenceDictionary = new Dictionary<int, List<Sgroup>>();
                            SequenceDictionary = tempSequenceDictionary;
                        }
                        if (tempSequenceDictionary.ContainsKey(dataGrp.SequenceID) == true)
                        {
                            List<Sgroup> aList = tempSequenceDictionary[dataGrp.SequenceID];
                            if (aList.Contains(dataGrp) == false)
                                aList.Add(dataGrp);
                        }
                        else
                        {
                            // new chain
                            List<Sgroup> aList = new List<Sgroup>();
                            aList.Add(dataGrp);
                            tempSequenceDictionary.Add(dataGrp.SequenceID, aList);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Decides whether the molecule, or each of its fragments or reaction components, is meso,
        /// and writes the result to IsMesoMolecule or FragMeso. Sequence molecules, molecules with
        /// no atom list or more than 300 atoms, and molecules without stereo centres are marked
        /// non-meso at once. Any exception is logged.
        /// </summary>
        public void CheckForMesoMolecule()
        {
            try
            {
                // If sequence, large or without stereo centers, stop further processing
                if (IsSequenceMolecule() || this.Atoms == null || this.Atoms.Count > 300 || ArrayListOfStereoCenters == null || ArrayListOfStereoCenters.Count <= 0)
                {
                    IsMesoMolecule = false;
                    return;
                }
                // here for RXN molecules
                if (IsReaction())
                {
                    string molString = MolfileString;
                    if (!string.IsNullOrEmpty(molString))
                    {
                        // For reactions, only components reported as meso are kept in FragMeso.
                        // IsMesoMolecule is changed on this path only when the molfile text is
                        // empty.
                        Dictionary<int, bool> isMesoFragDict = CaldaDexAPIIO.CheckForMesoReactionMolecule(molString); // returns true if molecule is Meso
                        FragMeso = new Dictionary<int, bool>();
                        foreach (KeyValuePair<int, bool> entry in isMesoFragDict)
                        {
                            if (entry.Value == true)
                                FragMeso.Add(entry.Key, entry.Value);
                        }
                    }
                    else
                        IsMesoMolecule = false;
                }
                else
                {
                    // check if heterogenous mixture with atleast two fragmets
                    ArrayList fragList = this.GetChildrenOfType(Fragment.OTYPE);
                    // With two or more fragments, each fragment's own molfile is tested and its
                    // result is stored under the fragment Id. With one fragment or none, the whole
                    // molecule is tested.
                    if (fragList != null && fragList.Count > 1)
                    {
                        FragMeso = new Dictionary<int, bool>();
                        // here for heterogenous mixture with multiple fragments
                        foreach (Fragment aFrag in fragList)
                        {
                            if (aFrag != null)
                                FragMeso.Add(aFrag.Id, ValidateMoleculeForMeso(aFrag.MolfileString));
                        }
                    }
                    else
                    {
                        IsMesoMolecule = ValidateMoleculeForMeso(this.MolfileString);
                    }
                }
            }
            catch (Exception e)
            {
                Log.Error(e);
            }
        }

        /// <summary>
        /// Returns true only when the text is non-empty, contains none of the skip markers, and the
        /// meso check reports true. Any exception is logged and yields false.
        /// </summary>
        private bool ValidateMoleculeForMeso(string strMolFile)
        {
            bool isMeso = false;
            try
            {
                // The markers below are matched as substrings anywhere in the molfile text, not
                // only in its header.
                if (!string.IsNullOrEmpty(strMolFile))
                {
                    // Skip it for Reactions, Templates, Saltings and Classification
                    if (strMolFile.Contains("TEMPLATE") || strMolFile.Contains("SCL") || strMolFile.Contains("CLASS") || strMolFile.Contains("$RXN"))
                        return isMeso;
                    if (CaldaDexAPIIO.CheckForMesoMolecule(strMolFile)) // returns true if molecule is Meso
                        isMeso = true;
                    else
                        isMeso = false;
                }
            }
            catch (Exception e)
            {
                Log.Error(e);
            }
            return isMeso;
        }

        /// <summary>
        /// Returns true when at least one Sgroup is a sequence abbreviation; a null Sgroups list or
        /// an exception in the query gives false.
        /// </summary>
        public bool IsSequenceMolecule()
        {
            if (Sgroups == null)
            {
                return false;
            }

            bool retVal = false;
            try
            {
                // Cast<Sgroup> throws on an entry of another type; that exception is caught and
                // logged, and the method returns false.
                var queryProteins = from sgp in Sgroups.Cast<Sgroup>()
                                    where sgp != null && sgp.IsSequenceAbbreviation()
                                    select sgp;

                if (queryProteins.Any() == true)
                {
                    retVal = true;
                }
            }
            catch (Exception exc)
            {
                Log.Error(exc);
            }
            return retVal;
        }

        /// <summary>
        /// Returns true when the FieldDescription of some sequence abbreviation names a nucleotide
        /// base, sugar or P5 part. Any exception in the query is logged and yields false.
        /// </summary>
        internal bool IsGranularSequence()
        {
            if (Sgroups == null)
            {
                return false;
            }

            bool granularSeq = false;
            try
            {
                var querySgroups = from sgp in Sgroups.Cast<Sgroup>()
                                   where sgp != null && sgp.IsSequenceAbbreviation() && (sgp.FieldDescription.Contains("SMMX:NUCLEOTIDE_BASE") || sgp.FieldDescription.Contains("SMMX:NUCLEOTIDE_SUGAR") || sgp.FieldDescription.Contains("SMMX:NUCLEOTIDE_P5"))
                                   select sgp;

                if (querySgroups.Any() == true)
                {
                    granularSeq = true;
                }
            }
            catch (Exception exc)
            {
                Log.Error(exc);
            }
            return granularSeq;
        }

        /// <summary>
        /// For each multi-end atom that is defined and has atom children, writes a DAT Sgroup
        /// holding that atom and its children, with the parent bond's end-point mode as text.
        /// ConvertMultiEndPointBondData reverses this.
        /// </summary>
        public void AttachMultiEndPointBondData()
        {
            // For each ENDPTS Atoms, Create and add a DAT Sgroup to the molecule
            if (AtomCount > 0)
            {
                foreach (Atom aAtom in Atoms)
                {
                    // The last test requires at least one atom child, so a flagged atom without
                    // children writes nothing.
                    if(aAtom.MultiEndAtom && aAtom.MultiEndAtomDefined && aAtom.GetChild(Atom.OTYPE) != null)
                    {
                        Sgroup endPointsSgp = new Sgroup();
                        AddChild(endPointsSgp);
                        endPointsSgp.Type = "DAT";
                        endPointsSgp.Coordinate = new Point3d();

                        endPointsSgp.AddChild(aAtom);
                        ArrayList children = aAtom.GetChildrenOfType(Atom.OTYPE);
                        foreach(Atom child in children)
                        {
                            endPointsSgp.AddChild(child);
                        }
                        
                        endPointsSgp.FieldDescription = "SMMX:CALSARIX_MULTI_END_BOND";
                        // The enum member name is written, and ANY is used when the atom has no
                        // parent bond; a bond set to ANY stores "ANY".
                        endPointsSgp.DataText = (aAtom.GetParent(Bond.OTYPE) != null ? ((Bond)aAtom.GetParent(Bond.OTYPE)).MultiEndPoints : Bond.MultiEndPointsEnum.ANY).ToString();
                    }                    
                }
            }
        }

        /// <summary>
        /// Records the non-empty variable repeat text of each MUL Sgroup in a DAT Sgroup. The DAT
        /// Sgroup is added to the molecule, made a child of the MUL Sgroup and, when the MUL
        /// Sgroup's parent is a Fragment, a child of that fragment too.
        /// </summary>
        public void AttachMultiVariableRepeatData()
        {
            ArrayList sgList = this.GetChildrenOfType(Sgroup.OTYPE);
            if (sgList != null)
            {
                for (int i = 0; i < sgList.Count; i++)
                {
                    Sgroup aGroup = sgList[i] as Sgroup;
                    if (aGroup.Type == "MUL" && aGroup.MultGroupVariableRepeat.Length > 0)
                    {
                        // add data
                        Sgroup dataGrp = new Sgroup();
                        AddChild(dataGrp);
                        dataGrp.Type = "DAT";
                        dataGrp.Coordinate = new Point3d();
                        // ConvertMultiVarialbeRepeat finds its target through GetParent, so the
                        // DAT Sgroup must be a child of the MUL Sgroup.
                        aGroup.AddChild(dataGrp);
                        Fragment aFrag = aGroup.GetParent(Sgroup.OTYPE) as Fragment;
                        if (aFrag != null)
                        {
                            aFrag.AddChild(dataGrp);
                        }
                        dataGrp.FieldDescription = "SMMX:CALSARIX_MULTIVARIABLE_REPEAT";
                        dataGrp.DataText = aGroup.MultGroupVariableRepeat;
                    }
                }
            }
        }

        /// <summary>
        /// Copies the text of each variable repeat DAT Sgroup back onto its parent MUL Sgroup and
        /// destroys the DAT Sgroup, walking the list from the end. A DAT Sgroup without a MUL
        /// parent is destroyed with no other effect.
        /// </summary>
        public void ConvertMultiVarialbeRepeat()
        {
            ArrayList sgList = this.GetChildrenOfType(Sgroup.OTYPE);
            if (sgList != null)
            {
                for (int i = sgList.Count - 1; i >= 0; i--)
                {
                    Sgroup dataGrp = sgList[i] as Sgroup;
                    if (dataGrp.Type == "DAT" && String.Compare(dataGrp.FieldDescription, "SMMX:CALSARIX_MULTIVARIABLE_REPEAT") == 0)
                    {
                        Sgroup aGroup = dataGrp.GetParent(Sgroup.OTYPE) as Sgroup;
                        if (aGroup != null && aGroup.Type == "MUL")
                        {
                            aGroup.MultGroupVariableRepeat = dataGrp.DataText;
                        }

                        dataGrp.Destroy();
                    }
                }
            }
        }

        /// <summary>
        /// Rebuilds multi-end bonds from their DAT Sgroups. The first star atom (or atom of type
        /// -1) with exactly one bond becomes the multi-end atom, its bond gets the stored end-point
        /// mode, and every other atom of the DAT Sgroup becomes its child.
        /// </summary>
        public void ConvertMultiEndPointBondData()
        {
            ArrayList sgList = this.GetChildrenOfType(Sgroup.OTYPE);
            if (sgList != null)
            {
                for (int i = sgList.Count - 1; i >= 0; i--)
                {
                    Sgroup dataGrp = sgList[i] as Sgroup;
                    if (dataGrp.Type == "DAT" && String.Compare(dataGrp.FieldDescription, "SMMX:CALSARIX_MULTI_END_BOND") == 0)
                    {
                        ArrayList aSgpAtoms = dataGrp.Atoms;
                        Atom multiEndAtom = null;
                        if(aSgpAtoms != null)
                        {
                            foreach (Atom anAtom in aSgpAtoms)
                            {
                                // An atom of type -1 is accepted alongside STAR and is reset to
                                // STAR below.
                                if(anAtom.Type == (int)ELEMENTS.STAR || anAtom.Type == -1)
                                {
                                    // With exactly one bond the atom's parent bond is expected to
                                    // exist. Enum.Parse then reads the stored mode, ignoring case,
                                    // and throws if the text names no member.
                                    if(anAtom.BondCount == 1)
                                    {
                                        anAtom.Ring_Atom = true;
                                        anAtom.MultiEndAtom = true;
                                        anAtom.Name = "*";
                                        anAtom.Type = (int)ELEMENTS.STAR;
                                        // set Bond end points data
                                        ((Bond)anAtom.GetParent(Bond.OTYPE)).MultiEndPoints = (Bond.MultiEndPointsEnum)Enum.Parse(typeof(Bond.MultiEndPointsEnum), dataGrp.DataText, true);
                                        multiEndAtom = anAtom;
                                        break;
                                    }
                                }
                            }

                            // Add children Atoms to multi end atom
                            if(multiEndAtom != null)
                            {
                                foreach(Atom childAtom in aSgpAtoms)
                                {
                                    if (childAtom != multiEndAtom)
                                    {
                                        multiEndAtom.AddChild(childAtom);
                                    }
                                }
                                // When no atom qualifies, no children are added and the defined
                                // flag is not set, but the DAT Sgroup is still destroyed.
                                multiEndAtom.MultiEndAtomDefined = true;
                            }
                        }
                        dataGrp.Destroy();
                    }
                }
            }
        }
    }
}
