/*
 * Models one residue of a drawn sequence. Its state lives in node properties: index, name,
 * modified flag, and mutation and modification text. It is paired with one child Sgroup that
 * carries the residue's structure. Instance methods set or clear the modification, crosslink and
 * mutation states by updating the flags, delegating the structural work to that Sgroup and then
 * calling AgeUp. Static helpers read data Sgroups into unit state, build modifications by running
 * a script engine and merging its molecule into the unit, and switch a residue between D and L
 * forms. Parent links to Sequence, Disulfide and GroupModification nodes provide the unit's
 * position, crosslink partner and grouping.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Threading;
using System.Xml.Serialization;

using CALSARIX.Draw.Nodes;
using CALSARIX.Draw.Utils.Abbreviations;

namespace CALSARIX.Draw.Chemistry
{
    /// <summary>
    /// Hidden from editor completion. Most state goes through the ChemObject property bag, keyed by
    /// the static NodeProperty fields at the end of the class.
    /// </summary>
    [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
    public class SequenceUnit : ChemObject
    {
        /// <summary>
        /// Kept in a plain field rather than in the property bag, unlike the other state. Only the
        /// TemporaryCrosslinkUnit accessor reads or writes it.
        /// </summary>
        CrossLinkStateEnum _temporaryCrosslinkUnit;


        #region //  Properties

        /// <summary>
        /// Returns -1 when the property was never set, so callers can tell that apart from a stored
        /// 0. CreateModification uses the value as a position in the parent's SequenceList.
        /// </summary>
        [XmlIgnore]
        public int SequenceIndex
        {
            get
            {
                if (!HasProperty(SEQUENCEINDEX))
                {
                    return -1;
                }

                else return GetIntegerProperty(SEQUENCEINDEX);
            }
            set
            {
                SetIntegerProperty(SEQUENCEINDEX, value);
                // The Sgroup's SequenceID is kept one higher than the index, but only once it is
                // already positive. For example, value 4 gives SequenceID 5, while an Sgroup whose
                // SequenceID is 0 stays at 0.
                if (RelatedAbbrev != null && RelatedAbbrev.SequenceID > 0)
                {
                    RelatedAbbrev.SequenceID = value + 1;
                }
            }
        }

        /// <summary>
        /// Changing the name resets the parent Sequence's maxLabelUpdated flag. A unit with no
        /// parent Sequence only stores the new name.
        /// </summary>
        [XmlIgnore]
        public string Name
        {
            get
            {
                return GetStringProperty(NAME);
            }
            set
            {
                SetProperty(NAME, value);
                if (Sequence != null)
                {
                    Sequence.maxLabelUpdated = false;
                }
            }
        }

        /// <summary>
        /// Read by GetModifiedColor. SetModified, SetCrosslink and AddModificationFromMolecule set
        /// it. RemoveModification clears it, RemoveCrosslink clears it for XLINK classes, and
        /// SetMutated clears it unless keepModification is true.
        /// </summary>
        [XmlIgnore]
        public bool ModifiedFlag
        {
            get
            {
                return GetBooleanProperty(MODIFIEDFLAG);
            }
            set
            {
                SetBooleanProperty(MODIFIEDFLAG, value);
            }
        }

        /// <summary>
        /// Holds the label the residue had before mutation. SetMutated treats an empty string as
        /// "not yet mutated" and records a label only then.
        /// </summary>
        [XmlIgnore]
        public string MutatedLabel
        {
            get
            {
                return GetStringProperty(MUTATEDLABEL);
            }
            set
            {
                SetProperty(MUTATEDLABEL, value);
            }
        }

        [XmlIgnore]
        public string MutatedDescription
        {
            get
            {
                return GetStringProperty(MUTATEDDESCRIPTION);
            }
            set
            {
                SetProperty(MUTATEDDESCRIPTION, value);
            }
        }

        [XmlIgnore]
        public string ModificationDescription
        {
            get
            {
                return GetStringProperty(MODIFICATIONDESCRIPTION);
            }
            set
            {
                SetProperty(MODIFICATIONDESCRIPTION, value);
            }
        }

        /// <summary>
        /// The parent node of Sequence type, or null. Index, IsInFirstLine and IsInLastLine depend
        /// on it.
        /// </summary>
        [XmlIgnore]
        public Sequence Sequence
        {
            get
            {
                return GetParent(Sequence.OTYPE) as Sequence;
            }
        }

        /// <summary>
        /// Unlike the stored SequenceIndex, this is found by searching the parent's list on every
        /// call. It returns -1 when there is no parent and, through IndexOf, also when the list
        /// does not hold this unit.
        /// </summary>
        [XmlIgnore]
        public int Index
        {
            get
            {
                if (Sequence == null)
                {
                    return -1;
                }
                return (Sequence.SequenceList.IndexOf(this));
            }
        }

        /// <summary>
        /// The Sgroup child that holds the residue's structure. The setter adds the new Sgroup
        /// before removing the old one. If removal came first, LostWillToLiveAfterLosingChild would
        /// see no Sgroup child and return true. Setting the same instance does nothing, and setting
        /// null removes the current child.
        /// </summary>
        [XmlIgnore]
        public Sgroup RelatedAbbrev
        {
            get
            {
                return GetChild(Sgroup.OTYPE) as Sgroup;
            }
            set
            {
                if (value != null && RelatedAbbrev != value)
                {
                    Sgroup prevSg = RelatedAbbrev;
                    AddChild(value);
                    if (prevSg != null)
                    {
                        RemoveChild(prevSg);
                    }
                }
                if (value == null && RelatedAbbrev != null)
                {
                    RemoveChild(RelatedAbbrev);
                }
            }
        }

        /// <summary>
        /// Returns true when the lost child was an Sgroup and no Sgroup child remains. Any other
        /// loss defers to the base rule.
        /// </summary>
        public override bool LostWillToLiveAfterLosingChild(Node lostChild)
        {
            if (lostChild is Sgroup && RelatedAbbrev == null)
            {
                return true;
            }
            return base.LostWillToLiveAfterLosingChild(lostChild);
        }

        /// <summary>
        /// Setting the value calls AgeUp, so the change is visible to anything that tracks the
        /// node's age.
        /// </summary>
        [XmlIgnore]
        public CrossLinkStateEnum TemporaryCrosslinkUnit
        {
            get
            {
                return _temporaryCrosslinkUnit;
            }
            set
            {
                _temporaryCrosslinkUnit = value;
                AgeUp();
            }
        }

        /// <summary>
        /// Any XLINK-prefixed superatom class counts at once. Otherwise, a modified unit or a
        /// sequence-linker Sgroup counts only if its Sgroup finds another crosslinked residue. For
        /// example, "MODAA" with a partner gives true, and a non-linker "AA" gives false. No Sgroup
        /// gives false.
        /// </summary>
        public bool IsCrosslinked
        {
            get
            {
                Sgroup s = RelatedAbbrev;
                if (s != null && s.SuperatomClass.StartsWith("XLINK"))
                {
                    return true;
                }
                else if (s != null && (IsModified || s.IsSequenceLinker()))
                {
                    if (RelatedAbbrev.GetOtherCrosslinkedResidue() != null)
                    {
                        return true;
                    }
                }

                return false;
            }
        }

        /// <summary>
        /// Tests only the "MOD" prefix of the superatom class, not ModifiedFlag, so the two can
        /// disagree. For example, SetCrosslink raises the flag on a unit that may not have a MOD
        /// class.
        /// </summary>
        public bool IsModified
        {
            get
            {
                Sgroup s = RelatedAbbrev;
                if (s != null && s.SuperatomClass.StartsWith("MOD"))
                {
                    return true;
                }
                return false;
            }
        }

        /// <summary>
        /// Compares this unit's wrapped line with the line of the last unit in SequenceList.
        /// Requires a parent Sequence with at least one unit.
        /// </summary>
        public bool IsInLastLine(int wrapSize)
        {
            return Sequence.GetLineNumber(this, wrapSize) == Sequence.GetLineNumber(Sequence.SequenceList[Sequence.SequenceList.Count - 1], wrapSize);
        }

        /// <summary>
        /// Same comparison as IsInLastLine, but against the first unit in SequenceList.
        /// </summary>
        public bool IsInFirstLine(int wrapSize)
        {
            return Sequence.GetLineNumber(this, wrapSize) == Sequence.GetLineNumber(Sequence.SequenceList[0], wrapSize);
        }
        #endregion
        #region //  Public Methods

        public SequenceUnit()
            : base(OTYPE)
        {
            // New units start with writeToSketch cleared.
            writeToSketch = false;
        }

        public SequenceUnit(string name)
            : this()
        {
            // Goes through the Name setter. A fresh unit has no Sequence parent yet, so the name
            // is only stored.
            Name = name;
        }
        public override object Clone()
        {
            // The copy is a new, unparented unit that takes this unit's properties through
            // CopyProperties.
            SequenceUnit copy = new SequenceUnit();
            copy.CopyProperties(this);
            return (copy);
        }

        public override void CopyProperties(Node newObj)
        {
            // A target that is not a SequenceUnit is silently left unchanged.
            if (!(newObj is SequenceUnit)) { return; }
            base.CopyProperties(newObj);
        }

        public override void Destroy()
        {
            // The related Sgroup is destroyed before the base teardown runs.
            Sgroup s = RelatedAbbrev;
            if (s != null)
            {
                s.Destroy();
            }

            base.Destroy();
        }

        public Color GetModifiedColor()
        {
            // Color.Empty means "no special colour" for an unmodified unit.
            if (ModifiedFlag)
            {
                return Color.Red;
            }
            return Color.Empty;
        }

        public void SetModified()
        {
            ModifiedFlag = true;
            Sgroup s = RelatedAbbrev;
            if (s != null)
            {
                // The Sgroup gets its own modified marking after the flag is set. AgeUp then
                // records the change.
                s.SetSequenceModified();
            }
            AgeUp();
        }

        public void RemoveModification(double labelHeight)
        {
            // Passes false for forceStructureChange, so only labels, flags and data are reset.
            RemoveModification(labelHeight, false);
        }

        public void RemoveModification(double labelHeight, bool forceStructureChange)
        {
            // Disulfides are removed from the end backwards. That way, entries still to be visited
            // keep their positions if removals shrink the list.
            ArrayList disul = GetParentsOfType(Disulfide.OTYPE);
            if (disul != null)
            {
                for (int i = disul.Count - 1; i >= 0; i--)
                {
                    Disulfide.RemoveDisulfide(disul[i] as Disulfide);
                }                
            }

            ArrayList datas = RelatedAbbrev.GetChildrenOfType(Sgroup.OTYPE);
            if (datas != null)
            {
                for (int i = datas.Count - 1; i >= 0; i--)
                {
                    // Only child Sgroups of type "DAT" under the residue Sgroup are destroyed.
                    // Other child Sgroups stay.
                    if ((datas[i] as Sgroup).Type == "DAT")
                    {
                        (datas[i] as Sgroup).Destroy();
                    }
                }
            }
            ModifiedFlag = false;
            // For a granular modification, the name and Sgroup text are restored from the Sgroup's
            // DisplayName before the description is cleared.
            if (ModificationDescription == "MOD_GRANULAR")
            {
                this.Name = RelatedAbbrev.DisplayName;
                RelatedAbbrev.Text = RelatedAbbrev.DisplayName;
            }
            ModificationDescription = string.Empty;
            Sgroup residueSgroup = RelatedAbbrev;
            if (residueSgroup != null)
            {
                if (residueSgroup.SuperatomClass.StartsWith("MOD"))
                {
                    // Strips the prefix only. For example, "MODdAA" becomes "dAA", and the
                    // template lookup below then searches that unprefixed class.
                    residueSgroup.SuperatomClass = residueSgroup.SuperatomClass.Substring("MOD".Length);
                }

                if (forceStructureChange)
                {
                    // An expanded residue is contracted first. On each of its bonds, an expanded
                    // leaving-group Sgroup on the outside atom is collapsed too.
                    if (residueSgroup.ExpandedFlag)
                    {
                        residueSgroup.RepositionStructureOnExpandContract(false, labelHeight);
                        residueSgroup.ExpandedFlag = false;

                        ArrayList bonds = residueSgroup.Bonds;
                        if (bonds != null)
                            foreach (Bond b in bonds)
                            {
                                Atom a1 = (Atom)b.Atoms[0];
                                Atom a2 = (Atom)b.Atoms[1];

                                // For each bond, the atom that is not a child of the residue
                                // Sgroup is the one checked for a leaving-group parent.
                                Atom leavingAtom = residueSgroup.HasChild(a1) ? a2 : a1;
                                Sgroup leavingSg = leavingAtom.GetLeavingSgroupParent();
                                if (leavingSg != null && leavingSg.ExpandedFlag == true)
                                {
                                    leavingSg.ExpandedFlag = false;
                                }
                            }
                    }
                    // we need to get the full, non-modified, template structure back, but keep the links
                    RelatedAbbrev.RemoveAttachmentStructure();

                    // Looks up the unmodified template by the unit's name within the residue's
                    // current superatom class.
                    Abbreviation templateAbbrev = Sgroup.GetAbbreviationWithOneLetterDisplayName(Name, residueSgroup.SuperatomClass, true, Molecule);
                    if (templateAbbrev != null)
                    {
                        Molecule template = templateAbbrev.MolFileContent;
                        if (template != null)
                        {
                            // Cys residues have their whole Sgroup replaced by the template. Other
                            // residues keep their Sgroup and only lose unneeded attachment points.
                            if (residueSgroup.IsCysSequence)
                            {
                                residueSgroup = Sgroup.ReplaceAbbrevWithTemplate(residueSgroup, template, Molecule, residueSgroup.AverageBondLength);
                            }
                            else
                            {
                                Sgroup templateResidueSg = template.GetMainAbbrev();

                                // remove attachment points that have no connection(no bond) in the orginal template sequence collection, 
                                // e.g. no N in N-ACE.
                                ArrayList aps = RelatedAbbrev.GetChildrenOfType(AttachmentPointSgroup.OTYPE);
                                if (aps != null)
                                {
                                    for (int i = aps.Count - 1; i >= 0; i--)
                                    {
                                        AttachmentPointSgroup ap = aps[i] as AttachmentPointSgroup;
                                        // An attachment point is destroyed when the template's
                                        // main abbreviation has no attach Sgroup at that number
                                        // (LeavingGroupID minus 64) and the point holds at most
                                        // one atom.
                                        if (templateResidueSg.GetNthAttachSgroup((ap.LeavingGroupID) - 64) == null && ap.AtomCount <= 1)
                                            ap.Destroy();
                                    }
                                }
                            }
                        }
                    }

                    // Whichever Sgroup results, the replacement or the original, is converted back
                    // and assigned through the setter. The setter swaps out the old child.
                    RelatedAbbrev = Sgroup.ConvertFullToInternalSequence(residueSgroup, this.Molecule);
                }

            }
        }

        public void SetCrosslink()
        {
            ModifiedFlag = true;
            Sgroup s = RelatedAbbrev;
            if (s != null)
            {
                // The Sgroup may return a different Sgroup, so the result goes through the setter.
                // The setter removes the previous child.
                RelatedAbbrev = s.SetSequenceCrosslink();   // these can get replaced....
            }
            AgeUp();
        }

        public void RemoveCrosslink()
        {
            // The flag is cleared only for an XLINK class. The Sgroup removes its crosslink in
            // every case where it exists.
            if (RelatedAbbrev.SuperatomClass.StartsWith("XLINK"))
            {
                ModifiedFlag = false;
            }
            Sgroup s = RelatedAbbrev;
            if (s != null)
            {
                s.RemoveSequenceCrosslink();
            }
            AgeUp();
        }

        public void SetMutated(string originalLabel, string description, bool createDatasgroup)
        {
            // Passes keepModification as false, so a raised ModifiedFlag is cleared.
            SetMutated(originalLabel, description, createDatasgroup, false);
        }

        public void SetMutated(string originalLabel, string description, bool createDatasgroup, bool keepModification)
        {
            // Only the first mutation records the original label, so later calls keep the earliest
            // one. An empty description does not overwrite a stored one.
            if (MutatedLabel == string.Empty)
            {
                MutatedLabel = originalLabel;
                if (description.Length > 0)
                {
                    MutatedDescription = description;
                }

                AgeUp();
            }
            if (createDatasgroup)
            {
                Sgroup s = RelatedAbbrev;
                if (s != null)
                {
                    // Passes the stored MutatedLabel, not originalLabel. After the first mutation,
                    // the two can differ.
                    s.SetSequenceMutated(MutatedLabel, description);
                }
            }

            if (!keepModification && ModifiedFlag)
            {
                ModifiedFlag = false;
            }
        }

        public void RemoveMutation()
        {
            // Resetting the label to empty lets a later SetMutated record a new original label.
            MutatedLabel = string.Empty;
            if (RelatedAbbrev != null)
            {
                RelatedAbbrev.RemoveMutationData();
            }
            AgeUp();
        }

        public static void SetModificationInformation(Sgroup modData)
        {
            // Acts only when the data spans exactly one residue: the start and end abbreviations
            // are the same non-null Sgroup.
            Sgroup startAbbrev = modData.GetStartAbbreviation();
            Sgroup stopAbbrev = modData.GetEndAbbreviation();
            if (startAbbrev != null || stopAbbrev != null)
            {
                if (startAbbrev == stopAbbrev)
                {
                    SequenceUnit unit = startAbbrev.RelatedSeqUnit;
                    if (unit != null)
                    {
                        // With a unit, the data text becomes the description and SetModified runs.
                        // Without one, only the Sgroup is marked.
                        unit.ModificationDescription = modData.DataText;
                        unit.SetModified();
                    }
                    else
                    {
                        startAbbrev.SetSequenceModified();
                    }
                }
            }
        }

        public static void SetGroupModificationInformation(Sgroup modData)
        {
            // Collects the distinct units whose residue Sgroups own the data Sgroup's atoms.
            // Duplicates are skipped with a linear Contains check.
            ArrayList uniqueSequenceUnits = new ArrayList();
            ArrayList atoms = modData.Atoms;
            if (atoms != null)
            {
                foreach (Atom a in atoms)
                {
                    Sgroup residueSg = a.GetSequenceParent();
                    if (residueSg != null)
                    {
                        if (residueSg.RelatedSeqUnit != null && !uniqueSequenceUnits.Contains(residueSg.RelatedSeqUnit))
                            uniqueSequenceUnits.Add(residueSg.RelatedSeqUnit);
                    }
                }
            }

            // A group is created only when more than one unit is involved. Each unit becomes a
            // child of the new GroupModification, which is how GetGroupModification finds it
            // later.
            if (uniqueSequenceUnits.Count > 1)
            {
                GroupModification gm = new GroupModification();
                modData.Molecule.AddChild(gm);
                foreach (SequenceUnit unit in uniqueSequenceUnits)
                {
                    gm.AddChild(unit);
                }
            }
        }

        public GroupModification GetGroupModification()
        {
            // Returns the GroupModification parent set up by SetGroupModificationInformation, or
            // null.
            return GetParent(GroupModification.OTYPE) as GroupModification;
        }

        public static void CreateMutationFromData(Sgroup mutationDataSgroup, Molecule mol)
        {
            Sgroup startAbbrev = mutationDataSgroup.GetStartAbbreviation();
            Sgroup stopAbbrev = mutationDataSgroup.GetEndAbbreviation();
            if (startAbbrev != null || stopAbbrev != null)
            {
                if (startAbbrev == stopAbbrev)
                {
                    SequenceUnit unit = startAbbrev.RelatedSeqUnit;
                    if (unit != null)
                    {
                        // Parses "prefix>suffix;description". For example, "A>G;test" gives prefix
                        // "A", suffix "G" and description "test". The text must be longer than 3
                        // characters and contain '>' after its first character; otherwise nothing
                        // happens.
                        string data = mutationDataSgroup.DataText;
                        int idx = data.IndexOf(">");
                        if (data.Length > 3 && idx > 0)
                        {
                            int idx2 = data.IndexOf(";", idx);
                            // Without a ';' after the '>', the whole text is the mutation and the
                            // description is empty.
                            string mutation = idx2 > 0 ? data.Substring(0, idx2) : data;
                            string prefix = mutation.Substring(0, idx);
                            string suffix = mutation.Substring(idx + 1);
                            string description = idx2 > 0 ? data.Substring(idx2 + ";".Length).Trim() : string.Empty;
                            // A name of three or more letters is compared against display names.
                            // Both one-letter lookups must succeed, or the data is ignored.
                            if (unit.Name.Length >= 3)
                            {
                                Abbreviation abbrev = Sgroup.GetAbbreviationWithOneLetterDisplayName(prefix, unit.RelatedAbbrev.SuperatomClass, true, mol);
                                Abbreviation abbrev1 = Sgroup.GetAbbreviationWithOneLetterDisplayName(suffix, unit.RelatedAbbrev.SuperatomClass, true, mol);
                                if (abbrev != null && abbrev1 != null)
                                {
                                    prefix = abbrev.DisplayName;
                                    suffix = abbrev1.DisplayName;
                                    // The mutation is recorded only when the unit's name matches
                                    // the suffix, case-insensitively. It is also skipped when the
                                    // unit already holds that prefix as its original label.
                                    if (string.Compare(unit.Name, suffix, true) == 0 && (unit.MutatedLabel == string.Empty || string.Compare(unit.MutatedLabel, prefix, true) != 0))
                                    {
                                        // keepModification is true, so reading mutation data never
                                        // clears ModifiedFlag. createDatasgroup is false, so no
                                        // new data Sgroup is written.
                                        unit.SetMutated(prefix, description, false, true);
                                    }
                                }
                            }
                            else
                            {
                                if (string.Compare(unit.Name, suffix, true) == 0 && (unit.MutatedLabel == string.Empty || string.Compare(unit.MutatedLabel, prefix, true) != 0))
                                {
                                    unit.SetMutated(prefix, description, false, true);
                                }
                            }
                        }
                    }
                }
            }
        }

        public Disulfide GetDisulfide()
        {
            // Returns the first Disulfide parent only. GetDisulfideList returns them all.
            return GetParent(Disulfide.OTYPE) as Disulfide;
        }

        public ArrayList GetDisulfideList()
        {
            return GetParentsOfType(Disulfide.OTYPE);
        }

        public Disulfide GetDisulfideWith(SequenceUnit otherUnit)
        {
            ArrayList disulfides = GetParentsOfType(Disulfide.OTYPE);
            if (disulfides != null)
            {
                // A Disulfide matches in either orientation of its Start and Stop.
                foreach (Disulfide d in disulfides)
                    if ((d.Start == this && d.Stop == otherUnit) ||
                        (d.Start == otherUnit && d.Stop == this))
                    {
                        return d;
                    }
            }
            return null;
        }

        public SequenceUnit GetCrosslinkedUnit()
        {
            // Uses only the first Disulfide parent. It returns the Start unit unless this unit is
            // the Start, in which case it returns Stop.
            Disulfide d = GetDisulfide();
            if (d != null)
            {
                SequenceUnit start = d.Start;
                SequenceUnit stop = d.Stop;
                if (this != start)
                {
                    return start;
                }
                else
                {
                    return stop;
                }
            }
            return null;
        }

        public static void AddCustomModification(SequenceUnit unit, CMElement element, double bondLength, double LabelHeight, Molecule editorMol)
        {
            if ((null != element) && (null != element.Molecule))
            {
                // Merges the element's molecule as chain 1. The description is then overwritten
                // with the element Id, replacing any text the merge took from a modification data
                // Sgroup.
                AddModificationFromMolecule(unit, element.Molecule, bondLength, LabelHeight, 1, editorMol);
                unit.ModificationDescription = element.Id;
            }
        }

        public static void AddCustomModificationMultiple(List<SequenceUnit> seqList, CMElement element, double bondLength, double LabelHeight, Molecule editorMol)
        {
            if ((null != element) && (null != element.Molecule))
            {
                // All structure work is delegated to Sgroup.MakeMultipleSequenceModification.
                // Nothing runs when the element or its molecule is null.
                AddMultipleModificationFromMolecule(seqList, element.Molecule, bondLength, LabelHeight, editorMol);
            }
        }

        public static void CreateModification(SequenceUnit unit, string modText, double bondLength, double labelHeight, Molecule editorMol)
        {
            Sequence seq = unit.Sequence;
            int pos = 1; // default for monomer chain
            // When a previous residue exists, it is prepended below. The unit then becomes the
            // second letter of the script sequence, so pos is 2. At index 0 the unit is first and
            // pos stays 1.
            if (seq != null && unit.SequenceIndex > 0)
                pos = 2; // start seq is for second polymer chain

            // For example, pos 2 and modText "X" give ModifyResidue(2,"X");. modText is inserted
            // verbatim between the quotes.
            string runStr = "ModifyResidue(" + pos + ",\"" + modText + "\");";

            CheshireAccess cs = CheshireAccess.StaticInstance;
            // Nothing happens unless the script engine reports itself initialized.
            if (cs.IsUniprotInitializedInstance)
            {
                cs.RunScriptInstance("InitializeEnvironment()");

                string resultOfMsg = null;

                string seqText = unit.Name.ToUpper();

                // In three-letter display mode, the one-letter form comes from an abbreviation
                // lookup. If the lookup fails, the upper-cased name stays.
                if (unit.RelatedAbbrev.ThreeLetterDisplay)
                {
                    Abbreviation abbr = Sgroup.GetAbbreviationWithDisplayName(unit.RelatedAbbrev.DisplayName, unit.RelatedAbbrev.SuperatomClass, true, editorMol);
                    if (abbr != null)
                    {
                        seqText = abbr.GetOneLetterDisplayName();
                    }
                }

                if (seq != null)
                {
                    if (unit.SequenceIndex > 0)
                    {
                        if (unit.RelatedAbbrev.ThreeLetterDisplay)
                        {
                            Abbreviation abbr = Sgroup.GetAbbreviationWithDisplayName(seq.SequenceList[unit.SequenceIndex - 1].Name, unit.RelatedAbbrev.SuperatomClass, true, editorMol);
                            if (abbr != null)
                            {
                                seqText = abbr.GetOneLetterDisplayName() + seqText;
                            }
                        }
                        else
                        {
                            seqText = seq.SequenceList[unit.SequenceIndex - 1].Name.ToUpper() + seqText;
                        }
                    }

                    // The next residue is appended when one exists. For a unit in the middle, this
                    // gives three letters: previous, unit, next.
                    if (unit.SequenceIndex < seq.SequenceList.Count - 1)
                    {
                        if (unit.RelatedAbbrev.ThreeLetterDisplay)
                        {
                            Abbreviation abbr = Sgroup.GetAbbreviationWithDisplayName(seq.SequenceList[unit.SequenceIndex + 1].Name, unit.RelatedAbbrev.SuperatomClass, true, editorMol);
                            if (abbr != null)
                            {
                                seqText += abbr.GetOneLetterDisplayName();
                            }
                        }
                        else
                        {
                            seqText += seq.SequenceList[unit.SequenceIndex + 1].Name.ToUpper();
                        }
                    }
                }

                // The scripts run in a fixed order: InitializeEnvironment, ProcessSequence,
                // ModifyResidue, FinalizeStructure. A failure is only written to the console, and
                // the target molecule is still read afterwards.
                if (!cs.RunScriptInstance("ProcessSequence(\"" + seqText + "\");", out resultOfMsg))
                {
                    System.Console.WriteLine(resultOfMsg);
                }

                if (!cs.RunScriptInstance(runStr))
                {
                    System.Console.WriteLine(cs.ScriptResultInstance);
                }

                if (!cs.RunScriptInstance("FinalizeStructure()"))
                {
                    System.Console.WriteLine(cs.ScriptResultInstance);
                }

                Molecule mol = cs.GetTargetAsMoleculeInstance();
                // The unit is reset to the L form without replacing its structure before the
                // script's molecule is merged in.
                Sgroup.CreateSequenceCrossAttachmentPoint(mol);
                ConvertToL(unit, false, bondLength, labelHeight); // first convert the unit back to L
                // When the unit's residue runs in the reverse direction, the script's chain at pos
                // is flipped before merging.
                if (Sgroup.IsReverseDirectionalSequence(unit.RelatedAbbrev, bondLength))
                {
                    Sgroup chain = mol.GetNthSequence(pos);
                    if (chain != null)
                    {
                        chain.ChangeSequenceDirection();
                    }
                }

                AddModificationFromMolecule(unit, mol, bondLength, labelHeight, pos, editorMol);

                // Runs after the merge and walks backwards. Only atoms whose name is longer than 2
                // characters are destroyed, except "Mod".
                if (mol.AtomCount > 0)
                {
                    // clean sequences of extra Hs
                    ArrayList position = mol.Atoms;
                    for (int i = position.Count - 1; i >= 0; i--)
                    {
                        Atom a = position[i] as Atom;
                        if (a.Name.Length > 2 && a.Name != "Mod")
                        {
                            a.Destroy();
                        }

                    }
                }
            }


        }

        public static void AddModificationFromMolecule(SequenceUnit unit, Molecule mol, double bondLength, double labelHeight, int pos, Molecule editorMol, bool updateSeqUnitName = false, bool updateSeqDisplayName = false)
        {
            // Does nothing for a null molecule. Otherwise the flag is raised and AgeUp runs even
            // when the unit has no related Sgroup.
            if (mol != null)
            {
                unit.ModifiedFlag = true;
                if (unit.RelatedAbbrev != null)
                {
                    Sgroup chain = mol.GetNthSequence(pos);
                    // For pos 1, the molecule's main abbreviation is used when no numbered chain
                    // is found.
                    if (chain == null && pos == 1)
                        chain = mol.GetMainAbbrev();
                    if (chain != null && chain.AtomCount > 1)
                    {
                        Molecule chainMol = new Molecule();
                        // The temporary molecule is scaled to the drawing's bond length, merged,
                        // and destroyed again. The name updates apply only on this multi-atom
                        // path.
                        chainMol.AddAbbrevSequence(chain); // just move to new spot to strip bonds to polymer
                        chainMol.ScaleModeBondLengthTo(bondLength);
                        
                        unit.RelatedAbbrev.MakeSequenceModification(chainMol, bondLength, labelHeight, editorMol);
                        if (updateSeqUnitName)
                        {
                            unit.Name = chain.Text;
                            unit.RelatedAbbrev.Text = chain.Text;
                            if (updateSeqDisplayName)
                            {
                                unit.RelatedAbbrev.DisplayName = chain.DisplayName;
                            }                            
                        }
                        chainMol.Destroy();
                    }
                    else if (chain != null && chain.AtomCount == 1)
                    {
                        unit.RelatedAbbrev.MakeSequenceModificationSingleAtom(chain, bondLength, labelHeight);
                    }
                    if (chain != null)
                    {
                        // The modification data Sgroup's text becomes the unit's description. The
                        // data Sgroup is then destroyed so it is not merged as well.
                        Sgroup dataSg = chain.GetModificationData();
                        if (dataSg != null)
                        {
                            unit.ModificationDescription = dataSg.DataText;
                            dataSg.Destroy();
                        }
                    }
                }

                unit.AgeUp();
            }
        }

        public static void AddMultipleModificationFromMolecule(List<SequenceUnit> seqList, Molecule mol, double bondLength, double labelHeight, Molecule editorMol)
        {
            if (mol != null)
            {
                Sgroup.MakeMultipleSequenceModification(mol, seqList, bondLength, labelHeight, editorMol);
            }
        }

        public SequenceModificationElement.PositionEnum GetCurrentPosition()
        {
            // Without a related Sgroup, the result is Anywhere.
            Sgroup s = RelatedAbbrev;
            if (s != null)
            {
                Sgroup prev = s.GetAbbrevPrevious();
                // The N-terminal test runs first, so a lone residue with no sequence neighbours on
                // either side reports NTerminal.
                if (prev == null || prev.IsLeavingGroup() || !prev.IsSequenceAbbreviation())
                {
                    return SequenceModificationElement.PositionEnum.NTerminal;
                }
                Sgroup after = s.GetAbbrevAfter();
                if (after == null || after.IsLeavingGroup() || !after.IsSequenceAbbreviation())
                {
                    return SequenceModificationElement.PositionEnum.CTerminal;
                }
            }
            return SequenceModificationElement.PositionEnum.Anywhere;
        }

        /// <summary>
        /// Returns early when there is no related Sgroup. The text and name become lower case.
        /// </summary>
        public static void ConvertToD(SequenceUnit currentUnit, bool replaceStructure, double bondLength, double labelHeight)
        {
            if (currentUnit.RelatedAbbrev == null)
            {
                return;
            }

            currentUnit.RelatedAbbrev.Text = currentUnit.RelatedAbbrev.Text.ToLower();
            currentUnit.Name = currentUnit.Name.ToLower();

            // With replaceStructure the class becomes "dAA", even for MOD or XLINK classes.
            // Otherwise "AA" becomes "dAA", "MOD…" becomes "MODdAA" and "XLINK…" becomes
            // "XLINKdAA". Other classes are unchanged.
            if (replaceStructure || currentUnit.RelatedAbbrev.SuperatomClass.Equals("AA"))
            {
                currentUnit.RelatedAbbrev.SuperatomClass = "dAA";
            }
            else if (currentUnit.RelatedAbbrev.SuperatomClass.StartsWith("MOD"))
            {
                currentUnit.RelatedAbbrev.SuperatomClass = "MODdAA";
            }
            else if (currentUnit.RelatedAbbrev.SuperatomClass.StartsWith("XLINK"))
            {
                currentUnit.RelatedAbbrev.SuperatomClass = "XLINKdAA";
            }

            // The display name comes from the "dAA" template. If the lookup fails, the old display
            // name stays.
            Abbreviation assoAbbrev = Sgroup.GetAbbreviationWithOneLetterDisplayName(currentUnit.Name, "dAA", true, currentUnit.Molecule);
            if (assoAbbrev != null)
            {
                currentUnit.RelatedAbbrev.DisplayName = assoAbbrev.DisplayName;
            }
            currentUnit.AgeUp();

            if (replaceStructure)
            {
                if (assoAbbrev != null)
                {
                    Molecule template = assoAbbrev.MolFileContent;
                    if (template != null)
                    {
                        // The replacement Sgroup is repositioned and assigned only when it differs
                        // from the current one.
                        Sgroup repSg1 = Sgroup.ReplaceAbbrevWithTemplate(currentUnit.RelatedAbbrev, template, currentUnit.Molecule, bondLength);
                        if (repSg1 != currentUnit.RelatedAbbrev)
                        {
                            repSg1.RepositionStructureOnExpandContract(true, labelHeight, false);
                            if (currentUnit != null)
                            {
                                currentUnit.RelatedAbbrev = repSg1;
                            }
                        }
                    }
                }

            }
            else if (currentUnit.RelatedAbbrev.AtomCount > 1) // Amino-acid with side-chain
            {
                // Without replacement, UP stereo bonds on carbons bonded to the first attach point
                // are turned DOWN. Nothing changes if there is no attach point.
                Atom chAlphaCarbon1 = currentUnit.RelatedAbbrev.GetFirstAttachPoint();
                if (chAlphaCarbon1 != null)
                    foreach (Atom a in currentUnit.RelatedAbbrev.Atoms)
                    {
                        if (a.HasBondToAtom(chAlphaCarbon1) && a.Type == Atom.CARBON_TYPE)
                            foreach (Bond df in a.Bonds)
                            {
                                if (df.IsStereoBond() && df.Stereo == Bond.StereoBondTypeEnum.UP)
                                {
                                    // ForcePropertyChange is raised only around the single
                                    // assignment and reset right after it.
                                    df.ForcePropertyChange = true;
                                    df.Stereo = Bond.StereoBondTypeEnum.DOWN;
                                    df.ForcePropertyChange = false;
                                }
                            }
                    }
            }
        }

        public static void ConvertToL(SequenceUnit currentUnit, bool replaceStructure, double bondLength, double labelHeight)
        {
            if (currentUnit.RelatedAbbrev == null)
            {
                return;
            }

            // Uses the current culture's title casing. For example, "ala" becomes "Ala", but an
            // all-capital word such as "ALA" is left unchanged by ToTitleCase.
            System.Globalization.TextInfo textInfo = System.Threading.Thread.CurrentThread.CurrentCulture.TextInfo;
            currentUnit.RelatedAbbrev.Text = textInfo.ToTitleCase(currentUnit.RelatedAbbrev.Text);

            // Mirrors ConvertToD. With replaceStructure, or for "dAA", the class becomes "AA".
            // "MOD…" becomes "MODAA" and "XLINK…" becomes "XLINKAA".
            if (replaceStructure || currentUnit.RelatedAbbrev.SuperatomClass.Equals("dAA"))
            {
                currentUnit.RelatedAbbrev.SuperatomClass = "AA";
            }
            else if (currentUnit.RelatedAbbrev.SuperatomClass.StartsWith("MOD"))
            {
                currentUnit.RelatedAbbrev.SuperatomClass = "MODAA";
            }
            else if (currentUnit.RelatedAbbrev.SuperatomClass.StartsWith("XLINK"))
            {
                currentUnit.RelatedAbbrev.SuperatomClass = "XLINKAA";
            }

            // The name is title-cased before the "AA" template lookup that supplies the display
            // name.
            currentUnit.Name = textInfo.ToTitleCase(currentUnit.Name);
            Abbreviation assoAbbrev = Sgroup.GetAbbreviationWithOneLetterDisplayName(currentUnit.Name, "AA", true, currentUnit.Molecule);
            if (assoAbbrev != null)
            {
                currentUnit.RelatedAbbrev.DisplayName = assoAbbrev.DisplayName;
            }
            currentUnit.AgeUp();

            if (replaceStructure)
            {
                if (assoAbbrev != null)
                {
                    Molecule template = assoAbbrev.MolFileContent;
                    if (template != null)
                    {
                        // As in ConvertToD, the template Sgroup replaces the current one only when
                        // it comes back as a different Sgroup.
                        Sgroup repSg1 = Sgroup.ReplaceAbbrevWithTemplate(currentUnit.RelatedAbbrev, template, currentUnit.Molecule, bondLength);
                        if (repSg1 != currentUnit.RelatedAbbrev)
                        {
                            repSg1.RepositionStructureOnExpandContract(true, labelHeight, false);
                            if (currentUnit != null)
                            {
                                currentUnit.RelatedAbbrev = repSg1;
                            }
                        }
                    }
                }

            }
            else if (currentUnit.RelatedAbbrev.AtomCount > 1) // Amino-acid with side-chain
            {
                Atom chAlphaCarbon1 = currentUnit.RelatedAbbrev.GetFirstAttachPoint();
                if (chAlphaCarbon1 != null)
                    foreach (Atom a in currentUnit.RelatedAbbrev.Atoms)
                    {
                        if (a.HasBondToAtom(chAlphaCarbon1) && a.Type == Atom.CARBON_TYPE)
                            foreach (Bond df in a.Bonds)
                            {
                                // Reverses ConvertToD: DOWN stereo bonds next to the first attach
                                // point become UP.
                                if (df.IsStereoBond() && df.Stereo == Bond.StereoBondTypeEnum.DOWN)
                                {
                                    df.ForcePropertyChange = true;
                                    df.Stereo = Bond.StereoBondTypeEnum.UP;
                                    df.ForcePropertyChange = false;
                                }
                            }
                    }
            }
        }

        #endregion

        internal bool CanPerformDeleteModification()
        {
            // Returns false only when nothing would be undone. The description must be granular,
            // or empty for a name that is not an RNA or DNA template, and the name, the Sgroup
            // text and the display name must all be equal. Every other case returns true.
            if (ModificationDescription == "MOD_GRANULAR" ||
                (ModificationDescription == string.Empty && !IsRNADNATemplate(Name)))
                if (Name == RelatedAbbrev.DisplayName && RelatedAbbrev.Text == RelatedAbbrev.DisplayName)
                    return false;
            return true;
        }

        private bool IsRNADNATemplate(string templateName)
        {
            // Looks up the name as a display name in the RNA and DNA classes, with no molecule
            // passed.
            if (Sgroup.GetAbbreviationWithDisplayName(templateName, "RNA", false, null) != null ||
                Sgroup.GetAbbreviationWithDisplayName(templateName, "DNA", false, null) != null)
                return true;
            else
                return false;
        }

        #region //  Statics

        /// <summary>
        /// Keys for the property bag that the accessors above read and write.
        /// </summary>
        public static NodeProperty OTYPE = NodeProperty.Create("sequence unit");

        public static NodeProperty SEQUENCEINDEX = NodeProperty.Create("sequenceIndex");

        public static NodeProperty NAME = NodeProperty.Create("name");

        public static NodeProperty MODIFIEDFLAG = NodeProperty.Create("modified");

		public static NodeProperty MUTATEDLABEL = NodeProperty.Create("mutated label");

        public static NodeProperty MUTATEDDESCRIPTION = NodeProperty.Create("mutated description");

        public static NodeProperty MODIFICATIONDESCRIPTION = NodeProperty.Create("modification description");

        /// <summary>
        /// The states held by TemporaryCrosslinkUnit, with explicit numeric values.
        /// </summary>
        public enum CrossLinkStateEnum
        {
            None = 0,
            Start = 1,
            EndGood = 2,
            EndBad = 3,
            StartBad = 4,
        }
        #endregion
    }
}
