/*
 * Replaces sequence residue abbreviations with template structures, reverses and complements
 * nucleotide residues, links and unlinks cross-linked residues, and attaches mutation data groups
 * to residues. Each modification path gets a template, moves the existing connection bonds from
 * the old residue's attach atoms onto the template's attach atoms, and moves the template into
 * place. It then merges the template into the editor molecule and rebuilds the fragments. Last, it
 * points each SequenceUnit's RelatedAbbrev at the new abbreviation and destroys the old one.
 * Direction reversal either swaps leaving-group markers on collapsed residues or rotates and
 * relinks expanded ones, then renames the leaving atoms from the abbreviation library. Mutation
 * data is a data-type Sgroup that shares the residue's atoms and holds text of the form
 * original>new;description.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using CALSARIX.Draw.Utils;
using CALSARIX.Draw.Utils.Abbreviations;
using CALSARIX.Draw.Nodes;

namespace CALSARIX.Draw.Chemistry
{
    public partial class Sgroup : ChemObject
    {
        #region Sgroup Members

        /// <summary>
        /// for sequence modification
        /// </summary>
        public static void MakeMultipleSequenceModification(Molecule template, List<SequenceUnit> units, double bondLength, double labelHeight, Molecule editorMol)
        {
            // Every later edit in this method goes to the object returned by Clone, and that
            // object is merged into editorMol at the end, not the template argument.
            Molecule newTemplate;

            newTemplate = template.Clone() as Molecule;

            // find sgroups of the template
            var sgs = newTemplate.GetChildrenOfType(Sgroup.OTYPE);

            // find the first and last sequence abbreviations of the template
            Sgroup SgroupAbbr1 = null;
            // SgroupAbbr1 becomes the template residue that opens the chain and SgroupAbbr2 the
            // one that closes it. Unless both are found, the method does nothing at all.
            Sgroup SgroupAbbr2 = null;

            // A residue counts as first when it has no previous abbreviation or the previous one
            // is a leaving group, and as last under the same test on the next one. If several
            // residues qualify, the one visited last wins. A one-residue template can set both
            // variables to the same Sgroup.
            if (sgs != null)
            {
                foreach (Sgroup sg in sgs)
                {
                    if (sg.IsSequenceAbbreviation())
                    {
                        Sgroup prevAbbr = sg.GetAbbrevPrevious();
                        if (prevAbbr == null || prevAbbr.IsLeavingGroup())
                            SgroupAbbr1 = sg;
                        Sgroup nextAbbr = sg.GetAbbrevAfter();
                        if (nextAbbr == null || nextAbbr.IsLeavingGroup())
                            SgroupAbbr2 = sg;
                    }
                }
            }


            // validation check for structure
            if (SgroupAbbr1 != null && SgroupAbbr2 != null)
            {
                // Fragments of the template are perceived here; at the end all of them are
                // destroyed again, before the template is merged.
                Fragment.PerceiveFragments(newTemplate);

                // units must hold at least one entry, because an empty list makes units[0] throw.
                // With one unit, unit and secondUnit are the same object.
                var unit = units[0];
                var secondUnit = units[units.Count - 1];

                Fragment fragToRemove = null;

                // The first unit's incoming connection bond is moved off the old residue. Its end
                // at the old attach atom is re-pointed to the template's first attach point, and
                // the bond becomes a child of SgroupAbbr1, so the outside neighbour now joins the
                // template.
                Bond bond1 = unit.RelatedAbbrev.GetFirstConnectionBond();
                Atom attachedAtomInBond1 = unit.RelatedAbbrev.GetFirstAttachPoint();
                // The neighbour atom outside the residue is kept, because it is the anchor later
                // used to move the template into place.
                Atom otherAtomInBond1 = null;
                if (bond1 != null && attachedAtomInBond1 != null && SgroupAbbr1.GetFirstAttachPoint() != null)
                {
                    otherAtomInBond1 = bond1.GetOtherAtom(attachedAtomInBond1);
                    UpdateAttachAtomAtBond(bond1, attachedAtomInBond1, SgroupAbbr1.GetFirstAttachPoint());


                    SgroupAbbr1.AddChild(bond1);
                    // The old residue's fragment is recorded so it can be gently destroyed once
                    // the bonds have been moved.
                    fragToRemove = unit.RelatedAbbrev.GetParent(Fragment.OTYPE) as Fragment;
                }

                // This is the mirror step for the last unit's outgoing bond, using the second
                // attach points. It only supplies fragToRemove when the first bond did not.
                Bond bond2 = secondUnit.RelatedAbbrev.GetSecondConnectionBond();
                Atom attachedAtomInBond2 = secondUnit.RelatedAbbrev.GetSecondAttachPoint();
                Atom otherAtomInBond2 = null;
                if (bond2 != null && attachedAtomInBond2 != null && SgroupAbbr2.GetSecondAttachPoint() != null)
                {
                    otherAtomInBond2 = bond2.GetOtherAtom(attachedAtomInBond2);
                    UpdateAttachAtomAtBond(bond2, attachedAtomInBond2, SgroupAbbr2.GetSecondAttachPoint());


                    SgroupAbbr2.AddChild(bond2);
                    if (fragToRemove == null)
                        fragToRemove = bond2.GetParent(Fragment.OTYPE) as Fragment;
                }

                // This loop walks the template's residues from the first one, following
                // GetAbbrevAfter, and pairs them with units in list order. It stops at a null, at
                // a non-sequence abbreviation, or at an Sgroup that no longer belongs to
                // newTemplate.
                Sgroup abbreviation = SgroupAbbr1;

                int cnt = 0;

                while ((abbreviation != null && abbreviation.IsSequenceAbbreviation() && newTemplate.HasChild(abbreviation)))
                {
                    // Template residues beyond units.Count are walked but get no unit. For
                    // example, with 2 units and 3 template residues, cnt reaches 2 on the third
                    // residue, so that residue keeps its own SequenceID.
                    if (cnt < units.Count)
                    {
                        SequenceUnit unit1 = units[cnt];
                        // The template residue takes over the old residue's SequenceID before the
                        // unit is pointed at it. The old residue is collapsed and then destroyed,
                        // so only the new residue stays linked to the unit.
                        abbreviation.SequenceID = unit1.RelatedAbbrev.SequenceID;
                        unit1.RelatedAbbrev.ExpandedFlag = false;

                        Sgroup abbr = unit1.RelatedAbbrev;
                        unit1.RelatedAbbrev = abbreviation;

                        abbr.Destroy();

                        unit1.SetModified();
                    }

                    cnt++;
                    abbreviation = abbreviation.GetAbbrevAfter();
                }

                // The old residue's fragment is gently destroyed after the loop, once the residues
                // it held have already been replaced.
                if (fragToRemove != null)
                {
                    fragToRemove.GentleDestroy();
                }

                // All fragments of the template are destroyed from the last index down; the i <
                // fgs.Count check skips an index if the list has shrunk during earlier destroys.
                var fgs = newTemplate.GetChildrenOfType(Fragment.OTYPE);
                if (fgs != null)
                {
                    for (int i = fgs.Count - 1; i >= 0; i--)
                    {
                        if (i < fgs.Count)
                        {
                            (fgs[i] as Fragment).GentleDestroy();
                        }
                    }
                }


                // make group modification for selected units, if more than one unit
                // group modification is required.
                bool makeGroupModification = (units.Count >= 2);

                GroupModification modification = null;
                if (makeGroupModification)
                {
                    modification = new GroupModification();
                    editorMol.AddChild(modification);
                }

                // For every unit, a disulfide is made to each cross-linked residue that has its
                // own SequenceUnit. This runs after RelatedAbbrev has been switched to the
                // template residue.
                foreach (SequenceUnit u in units)
                {
                    // create disulfide in case of cysteine   
                    var collection = u.RelatedAbbrev.GetListOfCrosslinkedResidue();
                    if (collection != null)
                    {
                        foreach (Sgroup sg in collection)
                        {
                            if (sg != null && sg.RelatedSeqUnit != null)
                            {
                                SequenceUnit crosslinkedUnit = sg.RelatedSeqUnit;

                                if (crosslinkedUnit != null)
                                {
                                    Disulfide.CreateDisulfide(u, crosslinkedUnit, editorMol);
                                }
                            }
                        }
                    }

                    if (makeGroupModification)
                        modification.AddChild(u);
                }

                // When an incoming neighbour exists, the whole template is shifted so its first
                // attach atom lies one bondLength to the right of that neighbour, at the same y.
                // For example, a neighbour at (10,5), a bondLength of 1.5 and an attach atom at
                // (0,0) give a shift of (11.5, 5).
                if (otherAtomInBond1 != null)
                {
                    // get offsets for translation
                    Point3d unitOtherAtomPt = new Point3d(otherAtomInBond1.Xyz.x + bondLength, otherAtomInBond1.Xyz.y);
                    Point3d sgAttachAtomPt = SgroupAbbr1.GetFirstAttachPoint().Xyz;

                    newTemplate.Translate(unitOtherAtomPt.x - sgAttachAtomPt.x, unitOtherAtomPt.y - sgAttachAtomPt.y);
                }
                else if (bond2 != null && otherAtomInBond2 != null)
                {
                    // When only an outgoing neighbour exists, the template stays put, and the
                    // downstream atoms are first shifted vertically so the neighbour's y matches
                    // the last attach point.
                    Point3d sgAttachAtomPt = new Point3d(SgroupAbbr2.GetSecondAttachPoint().Xyz.x + bondLength, SgroupAbbr2.GetSecondAttachPoint().Xyz.y);
                    Point3d unitOtherAtomPt = otherAtomInBond2.Xyz;

                    SgroupAbbr2.TranslateConnectedAtom(otherAtomInBond2, bond2, 0, sgAttachAtomPt.y - unitOtherAtomPt.y, true);
                }

                // This runs in both cases. It shifts the downstream neighbour horizontally to sit
                // one bondLength right of the last attach point. For example, an attach point at x
                // = 20, a bondLength of 1.5 and a neighbour at x = 25 give a dx of -3.5.
                if (bond2 != null && otherAtomInBond2 != null)
                {
                    Point3d sgAttachAtomPt = new Point3d(SgroupAbbr2.GetSecondAttachPoint().Xyz.x + bondLength, SgroupAbbr2.GetSecondAttachPoint().Xyz.y);
                    Point3d unitOtherAtomPt = otherAtomInBond2.Xyz;

                    SgroupAbbr2.TranslateConnectedAtom(otherAtomInBond2, bond2, sgAttachAtomPt.x - unitOtherAtomPt.x, 0, true);
                }


                // add the template to the editor molecule
                editorMol.AddMolecule(newTemplate, false);
                // Fragments of editorMol are rebuilt after the merge, because the moved bonds now
                // join the template atoms to the existing chain.
                Fragment.PerceiveFragments(editorMol);
            }
        }


        /// <summary>
        /// for sequence modification
        /// </summary>
        public Sgroup MakeSequenceModification2(Molecule template, double bondLength, double labelHeight)
        {
            // Only sequence abbreviations are handled; any other Sgroup is returned unchanged.
            if (IsSequenceAbbreviation())
            {
                SequenceUnit unit = RelatedSeqUnit;

                // The expansion state is taken before replacement, so it can be compared with the
                // state of the new Sgroup.
                bool expanded = this.ExpandedFlag;

                // ReplaceAbbrevWithTemplate may return this itself or a new Sgroup. Only a new
                // Sgroup needs the unit link, aging and repositioning below.
                Sgroup replaced = ReplaceAbbrevWithTemplate(this, template, this.Molecule, bondLength);

                if (replaced != this)
                {
                    // The structure is repositioned only when the template's expansion state
                    // differs from the one the residue had.
                    if (expanded != replaced.ExpandedFlag)
                    {
                        replaced.RepositionStructureOnExpandContract(true, labelHeight, false);
                    }

                    if (unit != null)
                    {
                        // The unit is pointed at the new residue. AgeUp runs only on the first
                        // modification, because ModifiedFlag is set just before it and blocks any
                        // repeat.
                        unit.RelatedAbbrev = replaced;

                        if (!unit.ModifiedFlag)
                        {
                            unit.ModifiedFlag = true;
                            unit.AgeUp();
                        }
                    }

                    // The "MOD" prefix is added to the class only while IsSequenceModified is
                    // false, so a residue modified twice does not get the prefix twice.
                    if (!replaced.IsSequenceModified)
                    {
                        replaced.SuperatomClass = "MOD" + replaced.SuperatomClass;
                    }

                    return replaced;
                }
                else
                {
                    // When no new Sgroup came back, the residue itself is still marked modified
                    // with the class prefix.
                    if (!this.IsSequenceModified)
                    {
                        this.SuperatomClass = "MOD" + this.SuperatomClass;
                    }
                }
            }

            return this;
        }


        /// <summary>
        /// for sequence modification
        /// </summary>
        public Sgroup MakeSequenceModification(Molecule template, double bondLength, double labelHeight, Molecule editorMol)
        {
            // This variant also handles cross-linked residues, which are replaced by a two-residue
            // template instead of a single one.
            if (IsSequenceAbbreviation())
            {
                SequenceUnit unit = this.RelatedSeqUnit;
                // A residue with no related sequence unit has no cross-linked unit.
                SequenceUnit crosslinkedUnit = unit != null ? unit.GetCrosslinkedUnit() : null;

                // A residue without a cross-link partner follows the same single-residue path as
                // MakeSequenceModification2. The difference is that ExpandedFlag is read after the
                // replacement, not before it.
                if (crosslinkedUnit == null)
                {
                    Sgroup replaced = ReplaceAbbrevWithTemplate(this, template, this.Molecule, bondLength);

                    if (replaced != this)
                    {
                        // The structure is repositioned only when this residue's ExpandedFlag
                        // differs from the replacement's.
                        if (ExpandedFlag != replaced.ExpandedFlag)
                        {
                            replaced.RepositionStructureOnExpandContract(true, labelHeight, false);
                        }

                        if (unit != null)
                        {
                            unit.RelatedAbbrev = replaced;

                            if (!unit.ModifiedFlag)
                            {
                                unit.ModifiedFlag = true;
                                unit.AgeUp();
                            }
                        }

                        if (!replaced.IsSequenceModified)
                        {
                            replaced.SuperatomClass = "MOD" + replaced.SuperatomClass;
                        }

                        // The replacement is returned only on this path; the cross-linked path
                        // below always returns this.
                        return replaced;
                    }
                    else
                    {
                        if (!this.IsSequenceModified)
                        {
                            this.SuperatomClass = "MOD" + this.SuperatomClass;
                        }
                    }
                }
                else
                {
                    // The template's sequence residues are collected, and only a template holding
                    // exactly two of them is applied. Any other count leaves the structure
                    // unchanged.
                    ArrayList abbs = new ArrayList();
                    foreach (Sgroup sg in template.Sgroups)
                    {
                        if (sg.IsSequenceAbbreviation())
                            abbs.Add(sg);
                    }

                    if (abbs.Count == 2)
                    {

                        // The template residue whose display name matches this unit's residue is
                        // paired with this unit. The unit with the lower SequenceIndex is always
                        // passed first. For example, if this unit is residue 3 with the same name
                        // as abbs[0] and its partner is residue 10, the call is (unit, partner,
                        // abbs[0], abbs[1]). If this unit were residue 10, the call is (partner,
                        // unit, abbs[1], abbs[0]).
                        if (unit.RelatedAbbrev.DisplayName.Equals((abbs[0] as Sgroup).DisplayName))
                        {
                            if (unit.SequenceIndex < crosslinkedUnit.SequenceIndex)
                            {
                                UpdateCrosslinkedTemplate(unit, crosslinkedUnit, abbs[0] as Sgroup, abbs[1] as Sgroup, template, editorMol, bondLength, labelHeight);
                            }
                            else
                            {
                                UpdateCrosslinkedTemplate(crosslinkedUnit, unit, abbs[1] as Sgroup, abbs[0] as Sgroup, template, editorMol, bondLength, labelHeight);
                            }
                        }
                        else
                        {
                            // When the name does not match abbs[0], abbs[1] is taken as this
                            // unit's template residue, and the same lower-index-first ordering
                            // applies.
                            if (unit.SequenceIndex < crosslinkedUnit.SequenceIndex)
                            {
                                UpdateCrosslinkedTemplate(unit, crosslinkedUnit, abbs[1] as Sgroup, abbs[0] as Sgroup, template, editorMol, bondLength, labelHeight);
                            }
                            else
                            {
                                UpdateCrosslinkedTemplate(crosslinkedUnit, unit, abbs[0] as Sgroup, abbs[1] as Sgroup, template, editorMol, bondLength, labelHeight);
                            }
                        }
                    }
                }
            }

            return this;
        }

        #region Sense/Antisense conversion functions

        /// <summary>
        /// sense/antisense conversion
        /// </summary>
        public static bool MakeOppositeSenseSequence(Fragment frag)
        {
            // The result is false for a null fragment or one without a sequence; otherwise it is
            // true when at least one residue was converted.
            if (frag == null || !frag.HasSequence())
                return false;

            bool ret = false;

            ArrayList sgroups = frag.GetChildrenOfType(Sgroup.OTYPE);
            if (sgroups != null)
            {
                // The foreach casts every child to Sgroup, unlike the Fragment overload of
                // SenseAntisenseSequenceConversion, which uses "as" and skips null entries.
                foreach (Sgroup sgroup in sgroups)
                {
                    if (sgroup.IsSequenceAbbreviation())
                    {
                        if (sgroup.SenseAntisenseSequenceConversionForOneResidue())
                            ret = true;
                    }
                }
            }

            return ret;
        }

        /// <summary>
        /// sense/antisense conversion
        /// </summary>
        public static bool SenseAntisenseSequenceConversion(ArrayList fragments)
        {
            bool ret = false;

            if (fragments != null)
            {
                // Every entry is cast to Fragment. A null entry reaches the Fragment overload and
                // counts as not converted. The result is true if any fragment changed.
                foreach (object fragment in fragments)
                {
                    if (SenseAntisenseSequenceConversion((Fragment)fragment))
                    {
                        ret = true;
                    }
                }
            }
            return ret;
        }

        /// <summary>
        /// sense/antisense conversion
        /// </summary>
        public static bool SenseAntisenseSequenceConversion(Fragment frag)
        {
            if (frag == null || !frag.HasSequence())
                return false;

            bool ret = false;

            ArrayList sgroups = frag.GetChildrenOfType(Sgroup.OTYPE);
            if (sgroups != null)
            {
                // Residues are visited by index and converted one at a time. The return value
                // reports whether any residue in the fragment was converted.
                for (int i = 0; i < sgroups.Count; i++)
                {
                    Sgroup sgroup = sgroups[i] as Sgroup;
                    if (sgroup != null)
                    {
                        if (sgroup.IsSequenceAbbreviation())
                        {
                            if (sgroup.SenseAntisenseSequenceConversionForOneResidue())
                                ret = true;
                        }
                    }
                }
            }

            return ret;
        }

        /// <summary>
        /// sense/antisense conversion
        /// </summary>
        public bool SenseAntisenseSequenceConversionForOneResidue()
        {
            // not applicable for modified abbreviation or multiple atom abbreviation.
            if (this.IsSequenceModified || this.AtomCount > 1)
                return false;

            // Only residues whose SuperatomClass is the DNA or RNA class are converted; for those
            // the residue's direction is reversed before its label is changed.
            string cls = this.SuperatomClass;
            if (cls != CLASS_DNA && cls != CLASS_RNA)
                return false;

            this.ChangeSequenceDirection();

            // the following logic only works for the monomeric unit.
            string label = this.Text;
            string newLabel = null;

            // The label is swapped by a fixed table. For the DNA class, A becomes T, T becomes A,
            // U becomes A, C becomes G and G becomes C. The RNA table is the same except that A
            // becomes U.
            if (cls == CLASS_DNA)
            {
                if (label == "A")
                    newLabel = "T";
                else if (label == "T")
                    newLabel = "A";
                else if (label == "U")
                    newLabel = "A";
                else if (label == "C")
                    newLabel = "G";
                else if (label == "G")
                    newLabel = "C";
            }
            else if (cls == CLASS_RNA)
            {
                if (label == "A")
                    newLabel = "U";
                else if (label == "T")
                    newLabel = "A";
                else if (label == "U")
                    newLabel = "A";
                else if (label == "C")
                    newLabel = "G";
                else if (label == "G")
                    newLabel = "C";
            }

            // for the unrecognized, or the case on which a new base isn't defined.
            if (newLabel == null)
            {
                // A label outside the table keeps its text, but the residue still counts as
                // converted, because its direction has already been reversed.
                newLabel = label;
            }

            // update abbreviation of the sgroup group
            this.Text = newLabel;
            // Both Text and DisplayName are set, so the drawn label and the name lookups agree.
            this.DisplayName = newLabel;

            // updat sequence unit name (if it isn't an internal residue from a residue search result structure)
            if (this.RelatedSeqUnit != null)
            {
                SequenceUnit unit = this.RelatedSeqUnit;

                // The linked sequence unit takes the new name. Any mutation mark it has is
                // removed, since its original>new text no longer fits the new label.
                unit.Name = newLabel;

                // remove the mutation label
                if (unit.MutatedLabel != String.Empty)
                {
                    unit.RemoveMutation();
                }
            }

            return true;
        }

        /// <summary>
        /// sense/antisense conversion
        /// </summary>
        public static void ChangeSequenceDirection(Fragment frag)
        {
            // Direction is reversed for every sequence residue in the fragment except linkers.
            if (frag == null || !frag.HasSequence())
                return;

            ArrayList sgroups = frag.GetChildrenOfType(Sgroup.OTYPE);
            if (sgroups != null)
            {
                // The loop iterates a shallow copy of the list, so changes made to the fragment's
                // children while residues are reversed do not alter this loop.
                sgroups = sgroups.Clone() as ArrayList;

                for (int i = 0; i < sgroups.Count; i++)
                {
                    Sgroup sgroup = sgroups[i] as Sgroup;
                    if (sgroup.IsSequenceAbbreviation() && !sgroup.IsSequenceLinker())
                        sgroup.ChangeSequenceDirection();
                }
            }
        }

        /// <summary>
        /// sense/antisense conversion
        /// </summary>
        public void ChangeSequenceDirection()
        {
            // Collapsed single-atom residues only get their leaving-group markers swapped.
            // Expanded or multi-atom residues are rotated and have their connections relinked.
            AttachmentPointSgroup apA, apB;

            if (this.ExpandedFlag == false && this.AtomCount <= 1)
            {
                // handle delimeters for non-expanded monomeric unit
                var aps = this.GetChildrenOfType(AttachmentPointSgroup.OTYPE);
                if (aps != null)
                {
                    foreach (AttachmentPointSgroup ap in aps)
                    {
                        // The two leaving-group ID and polarity pairs are exchanged: 65 with Left
                        // becomes 66 with Right, and 66 with Right becomes 65 with Left. Any other
                        // combination is left as it is.
                        if ((ushort)ap.LeavingGroupID == 65 && ap.LeavingGroupPolarity == AttachmentPointSgroup.LeavingGroupPolarityEnum.Left)
                        {
                            ap.LeavingGroupID = 66;
                            ap.LeavingGroupPolarity = AttachmentPointSgroup.LeavingGroupPolarityEnum.Right;
                        }
                        else if ((ushort)ap.LeavingGroupID == 66 && ap.LeavingGroupPolarity == AttachmentPointSgroup.LeavingGroupPolarityEnum.Right)
                        {
                            ap.LeavingGroupID = 65;
                            ap.LeavingGroupPolarity = AttachmentPointSgroup.LeavingGroupPolarityEnum.Left;
                        }
                    }
                }
            }
            else
            {
                // temporarily collapse it to update its structure
                bool oldExpand = this.ExpandedFlag;
                // The residue is collapsed around the rotation and then restored to its former
                // expansion state.
                this.ExpandedFlag = false;

                // handle delimeters, inner structures and attached structures for expanded abbreviation and the monomeric unit

                // Step1: rotate 180 using rotation logic
                this.Rotate(this.DataCoord, 3.141592654);

                // restore the expansion status
                this.ExpandedFlag = oldExpand;

                // Step2: relink bonds connected to attachment atoms

                // get attachment point sgroup A and B
                apA = this.GetAttachmentPointSgroup_A();
                // Attachment points A and B each pair an attach atom inside the residue with a
                // leaving atom. The relinking below only runs when both points exist.
                apB = this.GetAttachmentPointSgroup_B();

                if (apA != null && apB != null)
                {
                    // get attached atoms A and leaving atoms of A
                    Atom attachA = apA.AttachmentAtom;
                    Atom leaveA = apA.LeavingAtom;

                    Atom attachB = apB.AttachmentAtom;
                    Atom leaveB = apB.LeavingAtom;

                    // get parent of leaving atoms A
                    Sgroup parentA = leaveA != null ? leaveA.GetAbbrevSgroupParent() : null;
                    // The leaving atoms' owning abbreviations are read before any bond changes,
                    // because the bonds are then handed between these two owners.
                    Sgroup parentB = leaveB != null ? leaveB.GetAbbrevSgroupParent() : null;

                    // update bond and change connection
                    if (attachA != null && leaveA != null)
                    {
                        // The bond from attachA to leaveA is re-ended on leaveB and given to
                        // leaveB's owner. The mirror step below moves attachB's bond to leaveA, so
                        // the residue's two ends swap neighbours.
                        Bond bond = attachA.GetBondTo(leaveA);
                        if (bond != null)
                        {
                            bond.ReplaceChild(leaveA, leaveB);
                            bond.ResetCache();

                            if (parentB != null)
                                parentB.AddChild(bond);
                        }
                    }

                    if (attachB != null && leaveB != null) 
                    {
                        Bond bond = attachB.GetBondTo(leaveB);
                        if (bond != null)
                        {
                            bond.ReplaceChild(leaveB, leaveA);
                            bond.ResetCache();

                            if (parentA != null)
                                parentA.AddChild(bond);
                        }
                    }

                    // After the swap, attachA's bond to leaveB is removed from parentA, so only
                    // parentB holds it.
                    if (attachA != null && leaveB != null)
                    {
                        Bond bond = attachA.GetBondTo(leaveB);
                        if (bond != null)
                        {
                            if (parentA != null)
                                parentA.RemoveChild(bond);
                        }
                    }

                    // The same clean-up applies to attachB's new bond to leaveA, which is removed
                    // from parentB.
                    if (attachB != null && leaveA != null)
                    {
                        Bond bond = attachB.GetBondTo(leaveA);
                        if (bond != null)
                        {
                            if (parentB != null)
                                parentB.RemoveChild(bond);
                        }
                    }

                    if (leaveA != null)
                    {
                        // This updates the attachment point Sgroups that hold leaveA. One that
                        // paired leaveA (as attach atom) with attachA now pairs it with attachB.
                        // One that paired attachA with leaveA (as leaving atom) now uses leaveB.
                        // The loop runs backwards because ReplaceChild may change the list.
                        ArrayList aps = leaveA.GetParentsOfType(AttachmentPointSgroup.OTYPE);

                        if (aps != null)
                        {
                            for (int i = aps.Count - 1; i >= 0; i--)
                            {
                                AttachmentPointSgroup attachPtSgroup = aps[i] as AttachmentPointSgroup;

                                if (object.ReferenceEquals(attachPtSgroup.AttachmentAtom, leaveA) && object.ReferenceEquals(attachPtSgroup.LeavingAtom, attachA))
                                    attachPtSgroup.ReplaceChild(attachA, attachB);

                                if (object.ReferenceEquals(attachPtSgroup.LeavingAtom, leaveA) && object.ReferenceEquals(attachPtSgroup.AttachmentAtom, attachA))
                                    attachPtSgroup.ReplaceChild(leaveA, leaveB);
                            }
                        }
                    }

                    if (leaveB != null)
                    {
                        // This is the mirror update for the attachment point Sgroups that hold
                        // leaveB, swapping attachB for attachA and leaveB for leaveA.
                        ArrayList aps = leaveB.GetParentsOfType(AttachmentPointSgroup.OTYPE);

                        if (aps != null)
                        {
                            for (int i = aps.Count - 1; i >= 0; i--)
                            {
                                AttachmentPointSgroup attachPtSgroup = aps[i] as AttachmentPointSgroup;

                                if (object.ReferenceEquals(attachPtSgroup.AttachmentAtom, leaveB) && object.ReferenceEquals(attachPtSgroup.LeavingAtom, attachB))
                                    attachPtSgroup.ReplaceChild(attachB, attachA);

                                if (object.ReferenceEquals(attachPtSgroup.LeavingAtom, leaveB) && object.ReferenceEquals(attachPtSgroup.AttachmentAtom, attachB))
                                    attachPtSgroup.ReplaceChild(leaveB, leaveA);
                            }
                        }
                    }
                }
            }

            // can't trust the existing attachment sgroup
            apA = this.GetAttachmentPointSgroup_A();
            // The leaving atom is renamed only when it is terminal (one bond or none) and belongs
            // to a leaving-group Sgroup.
            if (apA != null && apA.LeavingAtom != null && apA.LeavingAtom.BondCount <= 1 && apA.LeavingAtom.GetLeavingSgroupParent() != null)
            {
                string originalType = GetOriginalSuperAtomClassName(this.SuperatomClass);

                // The library abbreviation is looked up by display name under the original class
                // name, with the one-letter display name as a fallback. Without a match, the
                // leaving atom keeps its name.
                Abbreviation abb = GetAbbreviationWithDisplayName(this.Text, originalType, true, this.Molecule);
                if (abb == null)
                {
                    abb = GetAbbreviationWithOneLetterDisplayName(this.Text, originalType, true, this.Molecule);
                }

                if (abb != null)
                {
                    Molecule mol = abb.MolFileContent;
                    if (mol != null)
                    {
                        AttachmentPointSgroup ap = mol.GetMainAbbrev().GetAttachmentPointSgroup_A();
                        if (ap != null && ap.LeavingAtom != null && ap.LeavingAtom.BondCount <= 1 && ap.LeavingAtom.GetLeavingSgroupParent() != null)
                        {
                            Sgroup parent = apA.LeavingAtom.GetAbbrevSgroupParent();
                            bool oldValue = false;
                            if (parent != null)
                            {
                                // The parent abbreviation is expanded while the atom is renamed,
                                // and its previous state is restored right after.
                                oldValue = parent.ExpandedFlag;
                                if (parent.ExpandedFlag == false)
                                    parent.ExpandedFlag = true;
                            }

                            apA.LeavingAtom.Name = ap.LeavingAtom.Name;

                            if (parent != null)
                                parent.ExpandedFlag = oldValue;

                            if (apA.LeavingAtom.GetLeavingSgroupParent() != null
                                && ap.LeavingAtom.GetLeavingSgroupParent() != null)
                            {
                                Sgroup leaveSg = apA.LeavingAtom.GetLeavingSgroupParent();
                                // The leaving group's label is copied from the library structure's
                                // A-side leaving group, with sgroupchanged saved and restored
                                // around the Text change.
                                bool oldSgChanged = leaveSg.sgroupchanged;

                                leaveSg.Text = ap.LeavingAtom.GetLeavingSgroupParent().Text;

                                leaveSg.sgroupchanged = oldSgChanged;
                            }

                        }
                    }
                }
            }


            // can't trust the existing attachment sgroup
            apB = this.GetAttachmentPointSgroup_B();
            // This repeats the same refresh for attachment point B, taking the name and label from
            // the library structure's B-side leaving group.
            if (apB != null && apB.LeavingAtom != null && apB.LeavingAtom.BondCount <= 1 && apB.LeavingAtom.GetLeavingSgroupParent() != null)
            {
                string originalType = GetOriginalSuperAtomClassName(this.SuperatomClass);

                Abbreviation abb = GetAbbreviationWithDisplayName(this.Text, originalType, true, this.Molecule);
                if (abb == null)
                {
                    abb = GetAbbreviationWithOneLetterDisplayName(this.Text, originalType, true, this.Molecule);
                }

                if (abb != null)
                {
                    Molecule mol = abb.MolFileContent;
                    if (mol != null)
                    {
                        AttachmentPointSgroup ap = mol.GetMainAbbrev().GetAttachmentPointSgroup_B();
                        if (ap != null && ap.LeavingAtom != null && ap.LeavingAtom.BondCount <= 1 && ap.LeavingAtom.GetLeavingSgroupParent() != null)
                        {
                            Sgroup parent = apB.LeavingAtom.GetAbbrevSgroupParent();
                            bool oldValue = false;
                            if (parent != null)
                            {
                                oldValue = parent.ExpandedFlag;
                                if (parent.ExpandedFlag == false)
                                    parent.ExpandedFlag = true;
                            }

                            apB.LeavingAtom.Name = ap.LeavingAtom.Name;

                            if (parent != null)
                                parent.ExpandedFlag = oldValue;

                            if (apB.LeavingAtom.GetLeavingSgroupParent() != null
                                && ap.LeavingAtom.GetLeavingSgroupParent() != null)
                            {
                                Sgroup leaveSg = apB.LeavingAtom.GetLeavingSgroupParent();
                                bool oldSgChanged = leaveSg.sgroupchanged;

                                leaveSg.Text = ap.LeavingAtom.GetLeavingSgroupParent().Text;

                                leaveSg.sgroupchanged = oldSgChanged;

                            }
                        }
                    }
                }
            }
        }
        #endregion

        #region Cross-linking functions

        /// <summary>
        /// for sequence cross-linking
        /// </summary>
        private void UpdateCrosslinkedTemplate(SequenceUnit unit, SequenceUnit anotherUnit, Sgroup sg1, Sgroup sg2, Molecule template, Molecule editorMol, double bondLength, double labelHeight)
        {
            // unit is expected to have the lower SequenceIndex, with sg1 as its template residue
            // and sg2 as anotherUnit's. When any argument is null, nothing changes.
            if (sg1 == null || sg2 == null || unit == null || anotherUnit == null)
                return;

            Fragment frag1 = null;
            // move the structure of unit1 to the new abbreviation.
            Bond firstConnBondInUnit = unit.RelatedAbbrev.GetFirstConnectionBond();
            Atom firstAttachAtom = unit.RelatedAbbrev.GetFirstAttachPoint();
            // The unit's first connection bond moves onto sg1's first attach point, and its
            // fragment is recorded for removal. If sg1 has no first attach point, the old bond is
            // destroyed instead.
            if (firstConnBondInUnit != null && firstAttachAtom != null && sg1.GetFirstAttachPoint() != null)
            {
                Atom otherAtom = firstConnBondInUnit.GetOtherAtom(firstAttachAtom);                
                UpdateAttachAtomAtBond(firstConnBondInUnit, firstAttachAtom, sg1.GetFirstAttachPoint());

                sg1.AddChild(firstConnBondInUnit);

                frag1 = firstConnBondInUnit.GetParent(Fragment.OTYPE) as Fragment;
            }
            else if (sg1.GetFirstAttachPoint() == null && firstConnBondInUnit != null)
            {
                // The template residue has no first attach point, so the old connection bond is
                // removed when there is one.
                firstConnBondInUnit.Destroy();
            }

            // sg1 is moved so its DataCoord matches the old residue's. For example, an old residue
            // at (4,2) and a template residue at (1,1) give a move of (3,1), applied to sg1 and to
            // its attached structure.
            Point3d p1 = unit.RelatedAbbrev.DataCoord;
            Point3d sp1 = sg1.DataCoord;
            
            bool expanded1 = sg1.ExpandedFlag;
            // sg1 is collapsed during the move and then restored to the state it came with.
            sg1.ExpandedFlag = false;
            
            double dx1 = p1.x - sp1.x;
            double dy1 = p1.y - sp1.y;
            sg1.Translate(dx1, dy1);
            sg1.TranslateAttachedStructure(dx1, dy1, 0);
            
            sg1.ExpandedFlag = expanded1;


            Bond secondConnBondInUnit = unit.RelatedAbbrev.GetSecondConnectionBond();
            Atom secondAttachAtom = unit.RelatedAbbrev.GetSecondAttachPoint();
            // The second connection bond is handled the same way. It supplies frag1 only when the
            // first bond did not.
            if (secondConnBondInUnit != null && secondAttachAtom != null && sg1.GetSecondAttachPoint() != null)
            {
                Atom otherAtom = secondConnBondInUnit.GetOtherAtom(secondAttachAtom);
                
                UpdateAttachAtomAtBond(secondConnBondInUnit, secondAttachAtom, sg1.GetSecondAttachPoint());

                sg1.AddChild(secondConnBondInUnit);

                if (frag1 == null)
                {
                    frag1 = secondConnBondInUnit.GetParent(Fragment.OTYPE) as Fragment;
                }
            }
            else if (sg1.GetSecondAttachPoint() == null && secondConnBondInUnit != null)
            {
                secondConnBondInUnit.Destroy();
            }

            // move the structure of unit2 to the new abbreviation. need to move other structure.
            Bond firstConnBondInUnit2 = anotherUnit.RelatedAbbrev.GetFirstConnectionBond();
            Atom firstAttachAtom2 = anotherUnit.RelatedAbbrev.GetFirstAttachPoint();
            // anotherUnit's first bond moves onto sg2 the same way, but its fragment is not
            // recorded.
            if (firstConnBondInUnit2 != null && firstAttachAtom2 != null && sg2.GetFirstAttachPoint() != null)
            {
                Atom otherAtom = firstConnBondInUnit2.GetOtherAtom(firstAttachAtom2);
                UpdateAttachAtomAtBond(firstConnBondInUnit2, firstAttachAtom2, sg2.GetFirstAttachPoint());

                sg2.AddChild(firstConnBondInUnit2);
            }
            else if (sg2.GetFirstAttachPoint() == null && firstConnBondInUnit2 != null)
            {
                firstConnBondInUnit2.Destroy();
            }

            Point3d p2 = anotherUnit.RelatedAbbrev.DataCoord;
            Point3d sp2 = sg2.DataCoord;
            
            bool expanded2 = sg2.ExpandedFlag;
            sg2.ExpandedFlag = false;
            
            double dx2 = p2.x - sp2.x;
            double dy2 = p2.y - sp2.y;
            // sg2 is moved onto anotherUnit's old residue position, using the same collapse, move
            // and restore steps as sg1.
            sg2.Translate(dx2, dy2);
            sg2.TranslateAttachedStructure(dx2, dy2, 0);
            
            sg2.ExpandedFlag = expanded2;


            Bond secondConnBondInUnit2 = anotherUnit.RelatedAbbrev.GetSecondConnectionBond();
            Atom secondAttachAtom2 = anotherUnit.RelatedAbbrev.GetSecondAttachPoint();
            Atom otherAtomInBond = null;
            // anotherUnit's second bond is moved onto sg2 only when the neighbour atom belongs to
            // a sequence and sg2 has a second attach point.
            if (secondConnBondInUnit2 != null && secondAttachAtom2 != null)
            {
                otherAtomInBond = secondConnBondInUnit2.GetOtherAtom(secondAttachAtom2);

                if (otherAtomInBond.GetSequenceParent() != null && sg2.GetSecondAttachPoint() != null)
                {
                    UpdateAttachAtomAtBond(secondConnBondInUnit2, secondAttachAtom2, sg2.GetSecondAttachPoint());

                    sg2.AddChild(secondConnBondInUnit2);
                }
                else
                {
                    // Otherwise the neighbour and its connected atoms that belong to no sequence
                    // are destroyed, which removes the side structure hanging off the old residue.
                    ArrayList connectedAtoms = this.GetConnectedPartOfAtoms(secondConnBondInUnit2, otherAtomInBond, true);
                    if (connectedAtoms != null)
                    {
                        for (int i = connectedAtoms.Count - 1; i >= 0; i--)
                        {
                            Atom anAtom = connectedAtoms[i] as Atom;
                            if (anAtom.GetSequenceParent() == null)
                            {
                                anAtom.Destroy();
                            }
                        }
                    }
                    otherAtomInBond.Destroy();
                }
            }

            // The old fragment of the first unit is gently destroyed.
            if (frag1 != null)
            {
                frag1.GentleDestroy();
            }

            // The template's fragments are destroyed from the last index down, guarded against the
            // list shrinking, before the template is merged.
            var fgs = template.GetChildrenOfType(Fragment.OTYPE);
            if (fgs != null)
            {
                for (int i = fgs.Count - 1; i >= 0; i--)
                {
                    if (i < fgs.Count)
                    {
                        (fgs[i] as Fragment).GentleDestroy();
                    }
                }
            }

            // After the merge, all of editorMol's fragments are destroyed and perceived again, so
            // the new bonds and residues are grouped afresh.
            editorMol.AddMolecule(template, false);


            var fragments = editorMol.GetChildrenOfType(Fragment.OTYPE);
            if (fragments != null)
            {
                for (int i = fragments.Count - 1; i >= 0; i--)
                {
                    if (i < fragments.Count)
                    {
                        (fragments[i] as Fragment).GentleDestroy();
                    }
                }
            }
            Fragment.PerceiveFragments(editorMol);

            // The template object is destroyed after its content has been added to editorMol.
            template.Destroy();

            // unit.RelatedAbbrev is still the old residue here. Labels are repositioned only when
            // the old residue was collapsed and the template residue is expanded, and the later
            // residues' label widths are then rechecked.
            if (!unit.RelatedAbbrev.ExpandedFlag && sg1.ExpandedFlag)
            {
                // reposition the sequence label of the abbreviation
                sg1.RepositionStructureOnExpandContract(true, labelHeight, false, true);

                // update the label widths for the rest of the residues
                editorMol.CheckSequenceSgroupUpdate(sg1, labelHeight);
            }


            if (!anotherUnit.RelatedAbbrev.ExpandedFlag && sg2.ExpandedFlag)
            {
                // reposition the sequence label of the abbreviation
                sg2.RepositionStructureOnExpandContract(true, labelHeight, false, true);

                // update the label widths for the rest of the residues
                editorMol.CheckSequenceSgroupUpdate(sg2, labelHeight);
            }


            // make sure that the sequence does not pop up
            sg1.SequenceID = unit.RelatedAbbrev.SequenceID;
            Sgroup abbreviation = unit.RelatedAbbrev;
            unit.RelatedAbbrev = sg1;
            abbreviation.ExpandedFlag = false;

            // The old residue is collapsed, its attached atoms that belong to no sequence are
            // destroyed from the last index down, and then the residue itself is destroyed.
            ArrayList attachedChildren = abbreviation.GetAttachedStructure();
            if (attachedChildren != null)
            {
                for (int i = attachedChildren.Count - 1; i >= 0; i--)
                {
                    Atom atom = attachedChildren[i] as Atom;
                    if (atom != null && atom.GetSequenceParent() == null)
                        atom.Destroy();
                }
            }

            abbreviation.Destroy();
            unit.SetModified();


            // The same handover is repeated for anotherUnit and sg2.
            sg2.SequenceID = anotherUnit.RelatedAbbrev.SequenceID;
            abbreviation = anotherUnit.RelatedAbbrev;
            anotherUnit.RelatedAbbrev = sg2;
            abbreviation.ExpandedFlag = false;

            attachedChildren = abbreviation.GetAttachedStructure();
            if (attachedChildren != null)
            {
                for (int i = attachedChildren.Count - 1; i >= 0; i--)
                {
                    Atom atom = attachedChildren[i] as Atom;
                    if (atom != null && atom.GetSequenceParent() == null)
                        atom.Destroy();
                }
            }

            abbreviation.Destroy();
            anotherUnit.SetModified();
        }

        /// <summary>
        /// for sequence cross-linking
        /// </summary>
        public Sgroup SetSequenceCrosslink()
        {
            // This calls the other overload with a bond length of 0.
            return SetSequenceCrosslink(0);
        }

        /// <summary>
        /// for sequence cross-linking
        /// </summary>
        public Sgroup SetSequenceCrosslink(double bondlength)
        {
            // Only unmodified sequence residues are marked as cross-linked; any other Sgroup is
            // returned unchanged.
            if (this.IsSequenceAbbreviation() && !this.IsSequenceModified)
            {
                // A collapsed single-atom residue is first converted to its full structure. When a
                // new Sgroup comes back, the unit is linked to it and it gets the cross-link class
                // prefix.
                if (this.ExpandedFlag == false && this.AtomCount == 1)
                {
                    SequenceUnit unit = this.RelatedSeqUnit;

                    Sgroup replaced = ConvertInternalToFullSequence(this, this.GetParent(Molecule.OTYPE) as Molecule, bondlength);

                    if (replaced != this)
                    {
                        if (unit != null)
                        {
                            unit.RelatedAbbrev = replaced;
                        }

                        replaced.SuperatomClass = CLASS_XLINK_IDENTIFIER + replaced.SuperatomClass;

                        return replaced;
                    }
                }

                // When no conversion happened, or the conversion returned this, the prefix is
                // added to this residue.
                this.SuperatomClass = CLASS_XLINK_IDENTIFIER + this.SuperatomClass;
                return this;
            }
            return this;
        }

        /// <summary>
        /// for sequence cross-linking
        /// </summary>
        public void RemoveSequenceCrosslink()
        {
            // The cross-link prefix is stripped from the class when present.
            if (this.SuperatomClass.StartsWith(CLASS_XLINK_IDENTIFIER))
                this.SuperatomClass = this.SuperatomClass.Substring(CLASS_XLINK_IDENTIFIER.Length);

            bool originallyExpanded = false;
            if (this.ExpandedFlag == true)
            {
                originallyExpanded = true;
                // The residue is collapsed before being converted to its internal form. If it was
                // expanded to begin with, it is converted back to full and expanded again.
                this.ExpandedFlag = false;
            }

            Sgroup sg = ConvertFullToInternalSequence(this, this.Molecule);

            if (originallyExpanded)
            {
                sg = ConvertInternalToFullSequence(sg, sg.Molecule);
                sg.ExpandedFlag = true;
            }
        }

        /// <summary>
        /// for sequence cross-linking
        /// </summary>
        public static void RemoveCrosslinkBond(Sgroup abb1, Sgroup abb2)
        {
            // All bonds between the two residues are removed, which may be more than one.
            ArrayList bonds = FindCrossBondsBetween(abb1, abb2);
            if (bonds != null)
            {
                // take care that bonds you want to cross-link might be more than 2, in case of cystine
                for (int i = bonds.Count - 1; i >= 0; i--)
                {
                    Bond bond = bonds[i] as Bond;
                    if (bond != null)
                    {
                        Atom atom1 = bond.GetAtom(0);
                        Atom atom2 = bond.GetAtom(1);

                        // Before each bond is destroyed, its far atom is removed from every
                        // attachment point Sgroup that paired the two bond atoms as attach atom
                        // and leaving atom, checked from both ends.
                        ArrayList ap1s = atom1.GetParentsOfType(AttachmentPointSgroup.OTYPE);
                        if (ap1s != null)
                        {
                            foreach (AttachmentPointSgroup item in ap1s)
                            {
                                if (object.ReferenceEquals(item.AttachmentAtom, atom1) && object.ReferenceEquals(item.LeavingAtom, atom2))
                                {
                                    item.RemoveChild(atom2);
                                }
                            }
                        }

                        ArrayList ap2s = atom2.GetParentsOfType(AttachmentPointSgroup.OTYPE);
                        if (ap2s != null)
                        {
                            foreach (AttachmentPointSgroup item in ap2s)
                            {
                                if (object.ReferenceEquals(item.AttachmentAtom, atom2) && object.ReferenceEquals(item.LeavingAtom, atom1))
                                {
                                    item.RemoveChild(atom1);
                                }
                            }
                        }

                        bond.Destroy(false);
                    }
                }
            }
        }

        #endregion // end of Cross-linking function.


        /// <summary>
        /// for mutagenesis mark
        /// </summary>
        public Sgroup GetMutationData()
        {
            // The first atom's parent Sgroups are searched, and the first one flagged as mutation
            // data is returned. The result is null for a non-sequence residue, a residue without
            // atoms, or a residue without a match.
            if (this.IsSequenceAbbreviation() && this.AtomCount > 0)
            {
                ArrayList at = (this.Atoms[0] as Atom).GetParentsOfType(Sgroup.OTYPE);

                if (at != null)
                {
                    foreach (Sgroup sg in at)
                    {
                        if (sg.IsMutationData)
                            return sg;
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// for mutagenesis mark
        /// </summary>
        public Sgroup GetModificationData()
        {
            // This uses the same search as GetMutationData, but returns the first Sgroup flagged
            // as modification data.
            if (this.IsSequenceAbbreviation() && this.AtomCount > 0)
            {
                ArrayList at = (this.Atoms[0] as Atom).GetParentsOfType(Sgroup.OTYPE);

                if (at != null)
                {
                    foreach (Sgroup sg in at)
                    {
                        if (sg.IsModificationData)
                            return sg;
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// for mutagenesis mark
        /// </summary>
        public void SetMutationData(Sgroup mutData)
        {
            // This makes mutData's atom set equal to this residue's atoms.
            if (mutData == null)
                return;

            // the abbreviation of this object will be replaced because of sequence sense/antisense change rule.
            if (this.IsSequenceAbbreviation()) // sequence unit
            {
                // [add] atoms of this to mutData
                ArrayList atoms = this.Atoms;
                if (atoms != null)
                {
                    // All of this residue's atoms are added to mutData first.
                    foreach (Atom atom in atoms)
                    {
                        mutData.AddChild(atom);
                    }
                }

                
                // [remove] atoms of mutData not in this
                ArrayList atoms2 = mutData.Atoms;
                // Then every atom in mutData that this residue does not contain is removed. The
                // loop runs from the last index down because RemoveChild shortens the list.
                for (int i = atoms2.Count - 1; i >= 0; i--)
                {
                    Atom atom = atoms2[i] as Atom;
                    if (!this.HasChild(atom))
                        mutData.RemoveChild(atom);
                }
            }
        }

        /// <summary>
        /// for mutagenesis mark
        /// </summary>
        public void SetSequenceMutated(string originalLabel, string description)
        {
            // Without existing mutation data, new data is created. Otherwise only the new-label
            // part of its text is replaced.
            Sgroup mutationData = this.GetMutationData();

            if (mutationData == null)
            {
                CreateMutationData(originalLabel, description);
            }
            else
            {
                String oldStr = mutationData.DataText;
                // The text between the first ">" and the first ";" is replaced by the current
                // Text. For example, "A>G;note" with Text "V" gives idx 1 and idx2 3, and so
                // "A>V;note". Text shorter than 3 characters, a ">" at index 0, or a missing
                // separator leaves the text unchanged.
                if (oldStr.Length > 2)
                {
                    int idx = oldStr.IndexOf(">");
                    int idx2 = oldStr.IndexOf(";");

                    if (idx > 0 && idx2 > 0)
                    {
                        mutationData.DataText = oldStr.Substring(0, idx) + ">" + this.Text + ";" + oldStr.Substring(idx2 + ";".Length);
                    }
                }
            }
        }

        internal void CreateMutationData(string originalLabel, string description)
        {
            Sgroup mutationSgroup = new Sgroup();
            mutationSgroup.Type = Sgroup.TYPE_DATA;

            // The data Sgroup is added to the sequence unit's molecule when a unit exists, and to
            // this residue's molecule otherwise. With neither, it is left unattached.
            Molecule mol = (this.RelatedSeqUnit != null ? this.RelatedSeqUnit.Molecule : this.Molecule);
            if (mol != null)
                mol.AddChild(mutationSgroup);

            if (this.AtomCount > 0)
            {
                // The data Sgroup takes the residue's atoms as children, so GetMutationData can
                // find it through the first atom.
                foreach (Atom atom in this.Atoms)
                {
                    mutationSgroup.AddChild(atom);
                }
            }

            mutationSgroup.Coordinate = new Point3d();

            // For three-letter display, both labels are converted to one-letter names through the
            // library. If either lookup fails, DataText is not set.
            if (this.ThreeLetterDisplay)
            {
                Abbreviation oldAbb = GetAbbreviationWithDisplayName(originalLabel, this.SuperatomClass, true, mol);
                Abbreviation newAbb = GetAbbreviationWithDisplayName(this.Text, this.SuperatomClass, true, mol);

                if (oldAbb != null && newAbb != null)
                    mutationSgroup.DataText = oldAbb.GetOneLetterDisplayName() + ">" + newAbb.GetOneLetterDisplayName() + ";" + description;
            }
            else
            {
                // Otherwise the labels are used as they are. For example, originalLabel "A", Text
                // "G" and description "d" give "A>G;d".
                mutationSgroup.DataText = originalLabel + ">" + this.Text + ";" + description;
            }
            
            // The field description marks this data Sgroup as a mutagenesis-site entry.
            mutationSgroup.FieldDescription = "SMMX:mutagenesis site";
        }

        #endregion
    } // Sgroup
} // CALSARIX.Draw.Chemistry
