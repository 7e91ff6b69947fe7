/*
 * Extends Sgroup with geometry and neighbour queries for abbreviation Sgroups that stand for units
 * of a sequence. GetCenterPosition and the cached AverageBondLength supply positions and a length
 * scale. Static predicates classify a Bond whose two ends lie in sequence units by reading the
 * LeavingGroupPolarity of the AttachmentPointSgroup children on each side and comparing
 * coordinates; several rely on IsReverseDirectionalSequence to tell whether a unit is laid out
 * right to left. Query methods then walk from a unit to its previous and next units through its
 * first and second attach Sgroups, with leaving-group and coordinate-based searches as fallbacks.
 */
using System;
using System.Collections;
using System.Xml.Serialization;

using CALSARIX.Draw.Nodes;
using CALSARIX.Draw.Utils;
using Point3d = CALSARIX.Draw.Utils.Point3d;

namespace CALSARIX.Draw.Chemistry
{
    public partial class Sgroup : ChemObject
    {

        /// <summary>
        ///	Get the logical center position of this Sgroup
        /// </summary>
        ///
        public Point3d GetCenterPosition()
        {
            // Child bonds of this Sgroup; the second strategy below averages the end of each one
            // that lies inside the group.
            ArrayList bonds = GetChildrenOfType(Bond.OTYPE);
            Point3d center = new Point3d(0, 0, 0);
            // Set by whichever strategy first produces a center; each later strategy runs only
            // while it is still false.
            bool bCalcCenterNormal = false;
            // First strategy, used only for sequence abbreviations with more than one atom: the
            // center is the midpoint of the first and second attach points.
            if (IsSequenceAbbreviation() && AtomCount > 1)
            {
                Atom AP1 = GetFirstAttachPoint();
                Atom AP2 = GetSecondAttachPoint();
                if (AP1 == null)
                {
                    // With no first attach point, the group's first atom is used as that end.
                    AP1 = (this.Atoms[0] as Atom);
                }

                if (AP1 != null && AP2 != null)
                {
                    // Example: AP1 at (0,0) and AP2 at (10,4) give a center of (5,2).
                    center = Point3d.Mid(AP1.Xyz, AP2.Xyz);
                    bCalcCenterNormal = true;
                }
                else
                    if (AP2 == null)
                    {
                        // With only one end known, a second end is placed AverageBondLength to the
                        // right at the same y, so the center sits half a bond length right of AP1;
                        // e.g. AP1 at (10,5) with an average length of 1.5 gives (10.75,5).
                        center = Point3d.Mid(AP1.Xyz, new Point3d(AP1.Xyz.x + this.AverageBondLength, AP1.Xyz.y));
                        bCalcCenterNormal = true;
                    }
            }

            // Second strategy: average the inner ends of the child bonds, so the center follows
            // where the group connects to its surroundings; single-atom groups skip it.
            if (!bCalcCenterNormal && bonds != null && bonds.Count > 0 && AtomCount > 1) {
                int bondcnt = bonds.Count;
                for (int i = 0; i < bonds.Count; i++) {
                    Bond bond = (Bond)bonds[i];
                    Atom atom = null;
                    // Takes atom 0 when it belongs to this Sgroup and otherwise takes atom 1
                    // without checking it.
                    if (bond.GetAtom(0).HasParent(this))
                        atom = bond.GetAtom(0);
                    else
                        atom = bond.GetAtom(1); 
                    center.x += atom.Xyz.x;
                    center.y += atom.Xyz.y;
                    center.z += atom.Xyz.z;
                } //for
                // The assignment inside the condition both records success and allows the
                // division; e.g. two bonds with inner ends at (0,0,0) and (4,2,0) give (2,1,0).
                if ((bCalcCenterNormal = (bondcnt > 0)) == true) {
                    center.x /= bondcnt;
                    center.y /= bondcnt;
                    center.z /= bondcnt;
                }
            } //if
            // Last strategy: the plain mean of every member atom's position.
            if (!bCalcCenterNormal) {
                ArrayList atoms = GetChildrenOfType(Atom.OTYPE);
                if (atoms != null) {
                    int i = 0;
                    int count = atoms.Count;
                    while (i < count) {
                        Atom atom = (Atom)atoms[i];
                        center.x += atom.Xyz.x;
                        center.y += atom.Xyz.y;
                        center.z += atom.Xyz.z;
                        i++;
                    }
                    // Guards the division when the atom list is empty, leaving the center at the
                    // origin.
                    if (count>0) {
                        center.x /= count;
                        center.y /= count;
                        center.z /= count;
                    }
                }
            }
            // Returns (0,0,0) when no strategy produced a result.
            return center;
        } //GetCenterPosition


        /// <summary>
        /// Calculate the average bond length for all bonds associated with this Sgroup
        /// (disregarding Bonds that belong to this Sgroup)
        /// </summary>
        ///
        [XmlIgnore]
        public virtual double AverageBondLength {
            get {
                // Recomputes when the cache holds a value below -0.5 or when
                // _avg_bond_ages.equalTo(this) fails, meaning the Sgroup no longer matches what
                // copyFrom recorded at the last computation.
                if (_avg_bond_length < -0.5 || _avg_bond_ages.equalTo(this) == false) {
                    ArrayList atoms = GetChildrenOfType(Atom.OTYPE);
                    // Reset before summing; it stays 0 for a group of one atom or when no bond
                    // qualifies.
                    _avg_bond_length = 0;
                    if (AtomCount > 1) {
                        int bond_cnt = 0;
                        // Walks the member atoms and counts each of their bonds that is not itself
                        // a child of this Sgroup.
                        foreach (Atom atm in atoms) {
                            if (atm.BondCount > 0) {
                                foreach (Bond bond in atm.Bonds)
                                    if (!HasChild(bond)) {
                                        // Example: two qualifying bonds of lengths 1.4 and 1.6
                                        // average to 1.5.
                                        _avg_bond_length += bond.Length();
                                        bond_cnt++;
                                    }
                            }
                        }
                        if (bond_cnt > 0)
                            _avg_bond_length /= bond_cnt;
                    }
                    // Records the current state so later reads return the cached value until
                    // equalTo(this) fails again.
                    _avg_bond_ages.copyFrom(this);
                }
                return _avg_bond_length;
            }
        } //AverageBondLength


        

        //
        //-- BEGIN [Sgroup Helper Methods]
        //      [GetSequenceParent()]
        //      IsCrossSequenceBondContracted(Bond)
        //      IsCrossSequenceBond(Bond)
        //      IsCyclicDiPeptide(Sgroup,Sgroup)
        //      IsSequenceBond(Bond)
        //      IsSequenceBondBetweenLines(Bond,double)
        //      IsWrappingSequenceBond(Bond,double,double)
        //      IsCyclicWrappingSequenceBond(Bond,double,double)
        //      IsWrappingSequenceBondContracted(Bond,double,double)
        //      AppearsToBeCyclicBond(Bond)
        //      IsSequenceBondBetweenOtherSequence(Bond)
        //      IsReverseDirectionalSequence(Sgroup)
        //              LeftIsRight(Sgroup)
        //              RightIsLeft(Sgroup)
        //              IsYDifferentOnLeftAttachment(Sgroup)
        //              IsYDifferentOnRightAttachment(Sgroup)

        public static bool IsCrossSequenceBondContracted(Bond bond) {
            // Tests whether a bond is a cross link between sequence units that are drawn
            // collapsed; only bonds with exactly two atoms are examined and any other count
            // returns false.
            if (bond.AtomCount == 2) {
                Atom atom1 = (Atom)bond.Atoms[0];
                Atom atom2 = (Atom)bond.Atoms[1];
                if (atom1 == null || atom2 == null)
                    return false;

                // First pass: an attachment point on atom1 whose attachment atom is atom1, whose
                // second atom is atom2 and whose owning Sgroup is collapsed (ExpandedFlag false)
                // marks the bond when its polarity is Cross and atom2 lies in a sequence.
                ArrayList parents = atom1.GetParentsOfType(AttachmentPointSgroup.OTYPE);
                if (parents != null) {
                    foreach (AttachmentPointSgroup sgroup in parents) {
                        Sgroup parent = (Sgroup)sgroup.GetParent(OTYPE);
                        if (parent != null && !parent.ExpandedFlag && sgroup.AttachmentAtom == atom1 && sgroup.AtomCount > 1 && sgroup.Atoms[1] == atom2) {
                            AttachmentPointSgroup.LeavingGroupPolarityEnum polarity = sgroup.LeavingGroupPolarity;
                            if (polarity.Equals(AttachmentPointSgroup.LeavingGroupPolarityEnum.Cross) && atom2.GetSequenceParent() != null) {
                                return true;
                            }
                        }
                    }
                }

                // Second pass with the roles of the two atoms swapped, so the result does not
                // depend on the order of the bond's atoms.
                ArrayList parents2 = atom2.GetParentsOfType(AttachmentPointSgroup.OTYPE);
                if (parents2 != null) {
                    foreach (AttachmentPointSgroup sgroup in parents2) {
                        Sgroup parent = (Sgroup)sgroup.GetParent(OTYPE);
                        if (parent != null && !parent.ExpandedFlag && sgroup.AttachmentAtom == atom2 && sgroup.AtomCount > 1 && sgroup.Atoms[1] == atom1) {
                            AttachmentPointSgroup.LeavingGroupPolarityEnum polarity = sgroup.LeavingGroupPolarity;
                            if (polarity.Equals(AttachmentPointSgroup.LeavingGroupPolarityEnum.Cross) && atom1.GetSequenceParent() != null) {
                                return true;
                            }
                        }
                    }
                }

                // Fallback without any Cross polarity: both ends sit in collapsed sequence units.
                Sgroup parent1 = atom1.GetSequenceParent();
                Sgroup parent2 = atom2.GetSequenceParent();
                // This fallback applies only when atom1 has no attachment-point parents at all;
                // atom2's list is not consulted here.
                if (parent1 != null && parent2 != null && !parent1.ExpandedFlag && !parent2.ExpandedFlag && parents == null) {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Same two-pass test as the contracted variant but with no ExpandedFlag checks and no
        /// fallback, so the bond counts only when an attachment point on one end names the other
        /// end as its second atom with Cross polarity.
        /// </summary>
        public static bool IsCrossSequenceBond(Bond bond) {
            if (bond.AtomCount == 2) {
                Atom atom1 = (Atom)bond.Atoms[0];
                Atom atom2 = (Atom)bond.Atoms[1];
                if (atom1 == null || atom2 == null)
                    return false;

                // Attachment points that atom1 belongs to, each checked for atom1 as attachment
                // atom and atom2 as second atom.
                ArrayList parents = atom1.GetParentsOfType(AttachmentPointSgroup.OTYPE);
                if (parents != null) {
                    foreach (AttachmentPointSgroup sgroup in parents) {
                        if (sgroup.AttachmentAtom == atom1 && sgroup.AtomCount > 1 && sgroup.Atoms[1] == atom2) {
                            AttachmentPointSgroup.LeavingGroupPolarityEnum polarity = sgroup.LeavingGroupPolarity;
                            if (polarity.Equals(AttachmentPointSgroup.LeavingGroupPolarityEnum.Cross) && atom2.GetSequenceParent() != null) {
                                return true;
                            }
                        }
                    }
                }

                // Mirror pass starting from atom2, for bonds stored in the other atom order.
                ArrayList parents2 = atom2.GetParentsOfType(AttachmentPointSgroup.OTYPE);
                if (parents2 != null) {
                    foreach (AttachmentPointSgroup sgroup in parents2) {
                        if (sgroup.AttachmentAtom == atom2 && sgroup.AtomCount > 1 && sgroup.Atoms[1] == atom1) {
                            AttachmentPointSgroup.LeavingGroupPolarityEnum polarity = sgroup.LeavingGroupPolarity;
                            if (polarity.Equals(AttachmentPointSgroup.LeavingGroupPolarityEnum.Cross) && atom1.GetSequenceParent() != null) {
                                return true;
                            }
                        }
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// True when seq1's left and right attachment points both lead into seq2, meaning the two
        /// units are joined on both sides; a null argument returns false.
        /// </summary>
        public static bool IsCyclicDiPeptide(Sgroup seq1, Sgroup seq2) {
            if (seq1 == null || seq2 == null)
                return false;

            // A missing attachment point yields a null leaving atom, which fails the test below.
            Atom attachAtomA1 = (seq1.GetLeftAttachmentPointSgroup() != null ? seq1.GetLeftAttachmentPointSgroup().LeavingAtom : null);
            Atom attachAtomA2 = (seq1.GetRightAttachmentPointSgroup() != null ? seq1.GetRightAttachmentPointSgroup().LeavingAtom : null);

            // Both leaving atoms must be present and be children of seq2; one side alone is not
            // enough.
            if (attachAtomA1 != null && seq2.HasChild(attachAtomA1) && attachAtomA2 != null && seq2.HasChild(attachAtomA2)) {
                return true;
            }

            return false;
        }

        /// <summary>
        /// True when both ends of the bond belong to some sequence unit; whether they belong to the
        /// same sequence or to different ones is not checked.
        /// </summary>
        public static bool IsSequenceBond(Bond bond) {
            bool result = false;
            if (bond.AtomCount > 0) {
                Atom atom1 = (Atom) bond.Atoms[0];
                Atom atom2 = (Atom) bond.Atoms[1];
                if (atom1 == null || atom2 == null)
                    return false;

                // GetSequenceParent is asked for each end, and a null on either side leaves the
                // result false.
                Sgroup parent1 = atom1.GetSequenceParent();
                Sgroup parent2 = atom2.GetSequenceParent();
                if (parent1 != null && parent2 != null)
                    result = true;
            }
            return result;
        }

        /// <summary>
        /// Tests whether a bond joins the ends of two sequence units that lie on different rows,
        /// with their middles at least minYDisplacement apart vertically.
        /// </summary>
        public static bool IsSequenceBondBetweenLines(Bond bond, double minYDisplacement) {
            bool result = false;
            Atom atom1 = bond.GetAtom(0);
            Atom atom2 = bond.GetAtom(1);
            if (atom1 == null || atom2 == null)
                return false;

            Sgroup parent1 = atom1.GetSequenceParent();
            Sgroup parent2 = atom2.GetSequenceParent();
            if (parent1 != null && parent2 != null) {
                // Since && binds tighter than ||, the bond is rejected when either unit is both
                // LeftIsRight and RightIsLeft.
                if (LeftIsRight(parent1) && RightIsLeft(parent1) || LeftIsRight(parent2) && RightIsLeft(parent2))
                    return false;

                // Each unit must own an attachment point whose leaving atom is the other end of
                // the bond, so both sides claim this bond.
                AttachmentPointSgroup apSgroup1 = parent1.GetAttachmentPointSgroupWithLeavingAtom(atom2);
                AttachmentPointSgroup apSgroup2 = parent2.GetAttachmentPointSgroupWithLeavingAtom(atom1);
                if (apSgroup1 != null && apSgroup2 != null) {
                    // Both polarities must be Left or Right and must differ, so one unit's left
                    // side meets the other unit's right side.
                    if (apSgroup1.LeavingGroupPolarity == AttachmentPointSgroup.LeavingGroupPolarityEnum.Left ||
                            apSgroup1.LeavingGroupPolarity == AttachmentPointSgroup.LeavingGroupPolarityEnum.Right) {
                        if (apSgroup2.LeavingGroupPolarity == AttachmentPointSgroup.LeavingGroupPolarityEnum.Left ||
                                apSgroup2.LeavingGroupPolarity == AttachmentPointSgroup.LeavingGroupPolarityEnum.Right) {
                            if (apSgroup1.LeavingGroupPolarity != apSgroup2.LeavingGroupPolarity) {
                                AttachmentPointSgroup.LeavingGroupPolarityEnum leftOrRightType = apSgroup1.LeavingGroupPolarity;
                                AttachmentPointSgroup.LeavingGroupPolarityEnum leftOrRightType2 = apSgroup2.LeavingGroupPolarity;
                                // far1 is parent1's attachment point on the side opposite the
                                // bond: a bond leaving its Left side pairs with its right
                                // attachment point, and the reverse.
                                AttachmentPointSgroup far1 = (leftOrRightType == AttachmentPointSgroup.LeavingGroupPolarityEnum.Left) ?
                                            parent1.GetRightAttachmentPointSgroup() : parent1.GetLeftAttachmentPointSgroup();
                                AttachmentPointSgroup far2 = (leftOrRightType2 == AttachmentPointSgroup.LeavingGroupPolarityEnum.Left) ?
                                            parent2.GetRightAttachmentPointSgroup() : parent2.GetLeftAttachmentPointSgroup();
                                if (far1 != null && far2 != null && far1.AttachmentAtom != null && far2.AttachmentAtom != null) {
                                    // near1 and near2 are midpoints between the bonded atom and
                                    // the opposite attachment atom, approximating the middle of
                                    // each unit.
                                    Point3d near1 = Point3d.Mid(atom1.Xyz, far1.AttachmentAtom.Xyz);
                                    Point3d near2 = Point3d.Mid(atom2.Xyz, far2.AttachmentAtom.Xyz);
                                    double deltaY = near1.y - near2.y;
                                    deltaY = (deltaY > 0 ? deltaY : -deltaY);
                                    // Example: near1.y of 100 and near2.y of 40 give a gap of 60,
                                    // which passes with a minYDisplacement of 50 and fails with
                                    // 70.
                                    if (deltaY >= minYDisplacement) {
                                        if (leftOrRightType2 == AttachmentPointSgroup.LeavingGroupPolarityEnum.Left
                                                || leftOrRightType2 == AttachmentPointSgroup.LeavingGroupPolarityEnum.Right) {
                                            result = true;
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Tests whether a bond wraps from the end of one row of sequence units to the start of
        /// another, using both vertical gap and horizontal order, with the order flipped for
        /// reverse-direction units.
        /// </summary>
        public static bool IsWrappingSequenceBond(Bond bond, double minXDisplacement, double minYDisplacement) {
            bool result = false;
            Atom atom1 = bond.GetAtom(0);
            Atom atom2 = bond.GetAtom(1);
            if (atom1 == null || atom2 == null)
                return false;

            Sgroup parent1 = atom1.GetSequenceParent();
            Sgroup parent2 = atom2.GetSequenceParent();
            // A negative or zero minXDisplacement is clamped to 0, and 0 selects the overload of
            // IsReverseDirectionalSequence that derives its own bond length.
            double minXDelta = (minXDisplacement > 0) ? minXDisplacement : 0;
            if (parent1 != null && parent2 != null) {
                // True when either unit is reversed; this flips the expected x order in the cases
                // below.
                bool reverseDirSeq = (minXDelta > 0) ? (IsReverseDirectionalSequence(parent1, minXDelta) || IsReverseDirectionalSequence(parent2, minXDelta)) :
                                       (IsReverseDirectionalSequence(parent1) || IsReverseDirectionalSequence(parent2));

                // As in IsSequenceBondBetweenLines, each unit must claim the bond through an
                // attachment point whose leaving atom is the other end.
                AttachmentPointSgroup apSgroup1 = parent1.GetAttachmentPointSgroupWithLeavingAtom(atom2);
                AttachmentPointSgroup apSgroup2 = parent2.GetAttachmentPointSgroupWithLeavingAtom(atom1);
                if (apSgroup1 != null && apSgroup2 != null) {
                    if (apSgroup1.LeavingGroupPolarity == AttachmentPointSgroup.LeavingGroupPolarityEnum.Left ||
                            apSgroup1.LeavingGroupPolarity == AttachmentPointSgroup.LeavingGroupPolarityEnum.Right) {
                        if (apSgroup2.LeavingGroupPolarity == AttachmentPointSgroup.LeavingGroupPolarityEnum.Left ||
                                apSgroup2.LeavingGroupPolarity == AttachmentPointSgroup.LeavingGroupPolarityEnum.Right) {
                            if (apSgroup1.LeavingGroupPolarity != apSgroup2.LeavingGroupPolarity) {
                                AttachmentPointSgroup.LeavingGroupPolarityEnum leftOrRightType = apSgroup1.LeavingGroupPolarity;
                                AttachmentPointSgroup.LeavingGroupPolarityEnum leftOrRightType2 = apSgroup2.LeavingGroupPolarity;
                                // Left polarity selects GetAttachmentPointSgroup_B and any other
                                // selects GetAttachmentPointSgroup_A, as the far point of each
                                // unit.
                                AttachmentPointSgroup far1 = (leftOrRightType == AttachmentPointSgroup.LeavingGroupPolarityEnum.Left) ?
                                            parent1.GetAttachmentPointSgroup_B() : parent1.GetAttachmentPointSgroup_A();
                                AttachmentPointSgroup far2 = (leftOrRightType2 == AttachmentPointSgroup.LeavingGroupPolarityEnum.Left) ?
                                            parent2.GetAttachmentPointSgroup_B() : parent2.GetAttachmentPointSgroup_A();

                                if (far1 != null && far2 != null && far1.AttachmentAtom != null && far2.AttachmentAtom != null) {
                                    // Midpoints between each bonded atom and its unit's far
                                    // attachment atom, standing for the units' middles.
                                    Point3d near1 = Point3d.Mid(atom1.Xyz, far1.AttachmentAtom.Xyz);
                                    Point3d near2 = Point3d.Mid(atom2.Xyz, far2.AttachmentAtom.Xyz);
                                    double deltaY = near1.y - near2.y;
                                    deltaY = (deltaY > 0 ? deltaY : -deltaY);
                                    double deltaX = near1.x - near2.x;
                                    deltaX = (deltaX > 0 ? deltaX : -deltaX);
                                    // The vertical gap between the two middles must reach
                                    // minYDisplacement.
                                    if (deltaY >= minYDisplacement && deltaX >= 0) {
                                        if (deltaY >= minYDisplacement) {
                                            // Case parent2 Left with parent1 Right: an unreversed
                                            // layout needs near1 right of near2 and a reversed
                                            // layout needs it left; e.g. near1 at (300,100), near2
                                            // at (20,40), minY 50, unreversed gives true.
                                            if (leftOrRightType2 == AttachmentPointSgroup.LeavingGroupPolarityEnum.Left) {
                                                if (!reverseDirSeq && (near1.x > near2.x) && leftOrRightType == AttachmentPointSgroup.LeavingGroupPolarityEnum.Right) {
                                                    result = true;
                                                } else if (reverseDirSeq && (near1.x < near2.x) && leftOrRightType == AttachmentPointSgroup.LeavingGroupPolarityEnum.Right) {
                                                    result = true;
                                                }
                                            } else if (leftOrRightType2 == AttachmentPointSgroup.LeavingGroupPolarityEnum.Right) {
                                                // Mirror case parent2 Right with parent1 Left: an
                                                // unreversed layout needs near2 right of near1 and a
                                                // reversed layout needs it left.
                                                if (!reverseDirSeq && (near2.x > near1.x) && leftOrRightType == AttachmentPointSgroup.LeavingGroupPolarityEnum.Left) {
                                                    result = true;
                                                } else if (reverseDirSeq && (near2.x < near1.x) && leftOrRightType == AttachmentPointSgroup.LeavingGroupPolarityEnum.Left) {
                                                    result = true;
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// A wrapping bond counts as cyclic only when the unit further left in x has a DataCoord y
        /// no more than 50 greater than the other unit's.
        /// </summary>
        public static bool IsCyclicWrappingSequenceBond(Bond bond, double minXDisplacement, double minYDisplacement) {
            if (bond.AtomCount > 0) {
                Atom atom1 = (Atom)bond.Atoms[0];
                Atom atom2 = (Atom)bond.Atoms[1];
                if (atom1 == null || atom2 == null)
                    return false;

                Sgroup parent1 = atom1.GetSequenceParent();
                Sgroup parent2 = atom2.GetSequenceParent();
                // Reuses IsWrappingSequenceBond, so every polarity and gap condition there applies
                // first.
                if (parent1 != null && parent2 != null && IsWrappingSequenceBond(bond, minXDisplacement, minYDisplacement)) {
                    Point3d coord1 = parent1.DataCoord;
                    Point3d coord2 = parent2.DataCoord;
                    // Example: coord1 (10,120) and coord2 (200,80) pass since 120 <= 130; with
                    // coord1.y at 140 both clauses fail and the result is false.
                    if (coord1.x < coord2.x && coord1.y <= coord2.y + 50.0 || coord2.x < coord1.x && coord2.y <= coord1.y + 50.0)
                        return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Restricts IsWrappingSequenceBond to bonds whose two sequence units are both collapsed
        /// (ExpandedFlag false); otherwise returns false.
        /// </summary>
        public static bool IsWrappingSequenceBondContracted(Bond bond, double minXDisplacement, double minYDisplacement) {
            bool result = false;
            if (bond.Atoms.Count > 0) {
                Atom atom1 = (Atom)bond.Atoms[0];
                Atom atom2 = (Atom)bond.Atoms[1];
                if (atom1 == null || atom2 == null)
                    return false;

                Sgroup parent1 = atom1.GetSequenceParent();
                Sgroup parent2 = atom2.GetSequenceParent();
                if (parent1 != null && parent2 != null && !parent1.ExpandedFlag && !parent2.ExpandedFlag) {
                    result = IsWrappingSequenceBond(bond, minXDisplacement, minYDisplacement);
                }
            }
            return result;
        }

        /// <summary>
        /// Decides from the two atoms' y positions alone whether a bond between units with opposite
        /// Left/Right polarities looks like a ring closure.
        /// </summary>
        public static bool AppearsToBeCyclicBond(Bond bond) {
            bool result = false;
            if (bond.AtomCount > 0) {
                Atom atom1 = (Atom)bond.Atoms[0];
                Atom atom2 = (Atom)bond.Atoms[1];
                if (atom1 == null || atom2 == null)
                    return false;

                // Defaults to None, so an end with no matching attachment point compares as None.
                AttachmentPointSgroup.LeavingGroupPolarityEnum polarity = AttachmentPointSgroup.LeavingGroupPolarityEnum.None;
                AttachmentPointSgroup.LeavingGroupPolarityEnum polarity2 = AttachmentPointSgroup.LeavingGroupPolarityEnum.None;
                ArrayList parents = atom1.GetParentsOfType(AttachmentPointSgroup.OTYPE);
                if (parents != null) {
                    foreach (AttachmentPointSgroup sgroup in parents) {
                        // The first attachment point that has an Sgroup parent, with atom1 as
                        // attachment atom and atom2 as leaving atom, supplies atom1's polarity.
                        if (sgroup.GetParent(OTYPE) != null && sgroup.AttachmentAtom == atom1 && sgroup.AtomCount > 1 && sgroup.LeavingAtom == atom2) {
                            polarity = sgroup.LeavingGroupPolarity;
                            break;
                        }
                    }
                    // Only Left or Right on atom1's side continues; Cross or None leaves the
                    // result false.
                    if (polarity == AttachmentPointSgroup.LeavingGroupPolarityEnum.Left || polarity == AttachmentPointSgroup.LeavingGroupPolarityEnum.Right) {
                        ArrayList parents2 = atom2.GetParentsOfType(AttachmentPointSgroup.OTYPE);
                        if (parents2 != null) {
                            foreach (AttachmentPointSgroup sgroup in parents2) {
                                // Matching attachment point on atom2's side, with atom2 attached
                                // and atom1 leaving.
                                if (sgroup.GetParent(OTYPE) != null && sgroup.AttachmentAtom == atom2 && sgroup.AtomCount > 1 && sgroup.LeavingAtom == atom1) {
                                    polarity2 = sgroup.LeavingGroupPolarity;
                                    break;
                                }
                            }
                        }
                        // If atom2 has no match, polarity2 stays None; it differs from polarity,
                        // but neither branch below accepts None, so the result is false.
                        if (polarity != polarity2) {
                            bool reverseDirSeq;
                            // Takes the direction from atom2's sequence, else atom1's;
                            // IsReverseDirectionalSequence returns false for a null Sgroup.
                            if (atom2.GetSequenceParent() != null)
                                reverseDirSeq = IsReverseDirectionalSequence(atom2.GetSequenceParent());
                            else
                                reverseDirSeq = IsReverseDirectionalSequence(atom1.GetSequenceParent());

                            double deltaY = atom1.Xyz.y - atom2.Xyz.y;
                            deltaY = (deltaY > 0 ? deltaY : -deltaY);
                            // With polarity2 Left, the result is true if atom1 has the greater y
                            // in an unreversed unit, if atom2 has it in a reversed unit, or if the
                            // gap is under 30 regardless of direction; e.g. y values 100 and 80
                            // give a gap of 20, so true.
                            if (polarity2 == AttachmentPointSgroup.LeavingGroupPolarityEnum.Left) {
                                if (!reverseDirSeq && atom1.Xyz.y > atom2.Xyz.y ||
                                    (reverseDirSeq && atom2.Xyz.y > atom1.Xyz.y || deltaY < 30)) {
                                    result = true;
                                }
                            } else if (polarity2 == AttachmentPointSgroup.LeavingGroupPolarityEnum.Right) {
                                // Mirror rule for polarity2 Right: atom2 has the greater y when
                                // unreversed, atom1 has it when reversed, or the gap is under 30.
                                if (!reverseDirSeq && atom2.Xyz.y > atom1.Xyz.y ||
                                    (reverseDirSeq && atom1.Xyz.y > atom2.Xyz.y || deltaY < 30)) {
                                    result = true;
                                }
                            }
                        }
                    }
                }

            }
            return result;
        }

        /// <summary>
        /// True only when both ends have sequence parents with a RelatedSeqUnit and those units
        /// point to different Sequence objects, compared by reference; any missing link gives
        /// false.
        /// </summary>
        public static bool IsSequenceBondBetweenOtherSequence(Bond bond) {
            if (bond.AtomCount > 0) {
                Atom atom1 = (Atom)bond.Atoms[0];
                Atom atom2 = (Atom)bond.Atoms[1];
                if (atom1 == null || atom2 == null)
                    return false;

                Sgroup parent1 = atom1.GetSequenceParent();
                Sgroup parent2 = atom2.GetSequenceParent();
                if (parent1 != null && parent2 != null && parent1.RelatedSeqUnit != null && parent2.RelatedSeqUnit != null) {
                    return (parent1.RelatedSeqUnit.Sequence != parent2.RelatedSeqUnit.Sequence);
                }

            }
            return false;
        }

        /// <summary>
        /// Uses GetAbbrevAverageBondLength of the Sgroup as the bondLength for the full test; a
        /// null Sgroup returns false.
        /// </summary>
        public static bool IsReverseDirectionalSequence(Sgroup seqSg) {
            if (seqSg == null) {
                return false;
            }

            return IsReverseDirectionalSequence(seqSg, GetAbbrevAverageBondLength(seqSg));
        } //IsReverseDirectionalSequence



        public static bool IsReverseDirectionalSequence(Sgroup seqSg, double bondLength) {
            // Anything that is not a sequence abbreviation counts as not reversed.
            if (seqSg == null || !seqSg.IsSequenceAbbreviation()) {
                return false;
            }
            // Each flag reports whether the unit's attachment on that side differs in y, with
            // bondLength passed to the helper.
            bool yDiffOnLeft = IsYDifferentOnLeftAttachment(seqSg, bondLength);
            bool yDiffOnRight = IsYDifferentOnRightAttachment(seqSg, bondLength);

            // When both flags agree, y gives no direction, so the decision moves to the x
            // positions of the neighbours on each side.
            if (yDiffOnRight == false && yDiffOnLeft == false || (yDiffOnRight == true && yDiffOnLeft == true)) {

                AttachmentPointSgroup rightAttachPtSg = seqSg.GetRightAttachmentPointSgroup();
                AttachmentPointSgroup leftAttachPtSg = seqSg.GetLeftAttachmentPointSgroup();

                Point3d rightSgCoord = null, leftSgCoord = null,
                        sgCoord = seqSg.DataCoord;
				// The right neighbour's position is the DataCoord of the abbreviation Sgroup
				// holding the leaving atom, or the atom's own Xyz when it has none; a neighbour
				// that is a leaving group is ignored by keeping null.
				if (rightAttachPtSg != null && rightAttachPtSg.LeavingAtom != null) {
					Sgroup rightParentSg = rightAttachPtSg.LeavingAtom.GetAbbrevSgroupParent();
					if (rightParentSg != null && rightParentSg.IsLeavingGroup()) {
						rightSgCoord = null;                        
					} else 
						rightSgCoord = ((rightParentSg != null) ? rightParentSg.DataCoord : rightAttachPtSg.LeavingAtom.Xyz);

				}
				// Same lookup for the left neighbour, ignoring leaving groups in the same way.
				if (leftAttachPtSg != null && leftAttachPtSg.LeavingAtom != null) {
					Sgroup leftParentSg = leftAttachPtSg.LeavingAtom.GetAbbrevSgroupParent();
					if (leftParentSg != null && leftParentSg.IsLeavingGroup()) {
						leftSgCoord = null;
					} else
						leftSgCoord = ((leftParentSg != null) ? leftParentSg.DataCoord : leftAttachPtSg.LeavingAtom.Xyz);
				}
                if (leftSgCoord != null && rightSgCoord != null) {
                    // Example: left neighbour x 300, this unit 200, right neighbour 100 returns
                    // true; a left neighbour at x 100 returns false at once.
                    if (leftSgCoord.x < sgCoord.x) {
                        return false;
                    } else if (leftSgCoord.x > sgCoord.x && sgCoord.x > rightSgCoord.x)
                        return true;
                    else
                        if (Math.Abs(leftSgCoord.x - sgCoord.x) < Math.Abs(rightSgCoord.x - sgCoord.x)) {
                        return LeftIsRight(seqSg, bondLength);
                    } else {
                        return RightIsLeft(seqSg, bondLength);
                    }
                } else if (leftSgCoord != null) {
                    // With only one neighbour known, that side's helper alone decides.
                    return LeftIsRight(seqSg, bondLength);
                } else if (rightSgCoord != null) {
                    return RightIsLeft(seqSg, bondLength);
                } else {
                    // With no usable neighbour, both helpers must report true.
                    return LeftIsRight(seqSg, bondLength) && RightIsLeft(seqSg, bondLength);
                }
            }
            // Exactly one flag is true here: a y difference on the left is settled by RightIsLeft,
            // and one on the right by LeftIsRight.
            if (yDiffOnLeft) {
                return RightIsLeft(seqSg, bondLength);
            }
            return (yDiffOnRight && LeftIsRight(seqSg, bondLength));
        } //IsReverseDirectionalSequence

        /// <summary>
        /// Variant that returns false when both sides differ in y, instead of deciding from x;
        /// every other case goes through IsReverseDirectionalSequence.
        /// </summary>
        public static bool IsReverseDirectionalSequenceII(Sgroup seqSg, double bondLength) {
            if (seqSg != null && seqSg.IsSequenceAbbreviation()) {

                bool yDiffOnLeft = IsYDifferentOnLeftAttachment(seqSg, bondLength);
                bool yDiffOnRight = IsYDifferentOnRightAttachment(seqSg, bondLength);
                if (yDiffOnRight && yDiffOnLeft) {
                    return false;
                }
                return IsReverseDirectionalSequence(seqSg, bondLength);
            }
            return false;
        } //IsReverseDirectionalSequenceII

        //-- END [Sgroup Helper Methods]
        //


        //
        //-- BEGIN [Sgroup Query Methods] -----------------------
        //      CenterAbbreviationInto(Point3d)
        //      GetFirstAttachPoint()
        //      GetLeftAttachPoint()
        //      GetSecondAttachPoint()
        //      GetRightAttachPoint()
        //      GetPreviousSequence()
        //      GetAfterSequence()
        //      GetAbbrevPrevious()
        //      GetAbbrevAfter()
        //      GetBondNext()
        //      GetBondPrevious()
        //      GetNeighborAbbrev()

        /// <summary>
        ///	Move this Abbreviation Sgroup to the specified coordinates.
        /// </summary>
        ///
        public void CenterAbbreviationInto(Point3d newCenter) {
            // DataCoord is taken as the current center and Translate shifts by the difference;
            // e.g. moving from (5,5) to (12,3) translates by (7,-2). Only x and y are used.
            Point3d curCenter = DataCoord;

            double moveX = newCenter.x - curCenter.x;
            double moveY = newCenter.y - curCenter.y;

            Translate(moveX, moveY);
        }

        /// <summary>
        ///	Get the neighboring Abbreviation Sgroup(s).
        ///	Returns null if there are none (quickly).
        /// </summary>
        ///
        public ArrayList GetNeighborAbbrev() {
            // Created lazily; stays null when this is not a TYPE_ABBREV Sgroup, has no child
            // bonds, or has no abbreviation neighbour.
            ArrayList ret_val = null;

            //r Only applies to "SUP" Sgroups
            if (TYPE_ABBREV.Equals(Type)) {
                //r Get all Bonds for this "Sgroup"
                ArrayList bonds = GetChildrenOfType(Bond.OTYPE);
                if (bonds != null && bonds.Count > 0) {
                    //r Great, we have Bonds!
                    //r Loop through each bond
                    int counter = bonds.Count;
                    for (int i = 0; i < counter; ++i) {
                        //r Get the current bond
                        Bond bond = (Bond)bonds[i];
                        //r  Determine which end is NOT part of above "Sgroup"
                        Atom atom = null;
                        // If atom 0 belongs to this Sgroup the outside end is atom 1, otherwise
                        // atom 0.
                        if (bond.GetAtom(0).HasParent(this))
                            atom = bond.GetAtom(1);
                        else
                            atom = bond.GetAtom(0);
                        //r Get all Sgroups (atom should only have one)
                        // for each Sgroup (which is not in the same bond as this Sgroup), add to return array
                        ArrayList sgroupNeighbors = atom.GetParentsOfType(Sgroup.OTYPE);
                        if (sgroupNeighbors != null) {
                            //r Found Sgroups
                            foreach (Sgroup nghbSgroup in sgroupNeighbors) {
                                //r Is this Sgroup an Abbreviation AND 
                                //  is this Sgroup NOT in the same bond as the main Sgroup
                                if (TYPE_ABBREV.Equals(nghbSgroup.Type) &&
                                    nghbSgroup.HasChild(bond.GetOtherAtom(atom)) == false) {
                                    //r -- We have a neighboring Abbreviation Sgroup
                                    if (ret_val == null)
                                        ret_val = new ArrayList();          //-<lazy
                                    // Order follows the child bond order, then the parent order of
                                    // each outside atom.
                                    ret_val.Add(nghbSgroup);
                                } //if Abbreviation Sgroup
                            }//foreach Sgroup
                        }//if Sgroup
                    }//for
                } //if Bonds
            } //if "SUP"

            return ret_val;
        } //GetNeighborAbbrev





        /// <summary>
        ///	Get the first attachment point atom.
        ///	Does not return "right" attachment point (but left point closest to right end).
        ///	Returns null if there are none.
        /// </summary>
        ///
        public Atom GetFirstAttachPoint() {
            // Returns the attachment atom of the first attachment point child whose
            // LeavingGroupID, cast to ushort, equals 65; null when there are no children or none
            // matches.
            Atom retAtom = null;
            ArrayList apSgroups = GetChildrenOfType(AttachmentPointSgroup.OTYPE);
            if (apSgroups != null) {
                for (int i = 0; i < apSgroups.Count; i++) {
                    AttachmentPointSgroup apSgroup = (AttachmentPointSgroup)apSgroups[i];
                    ushort leavingGroupID = (ushort)apSgroup.LeavingGroupID;
                    if (leavingGroupID == 65) {
                        retAtom = apSgroup.AttachmentAtom;
                        break;
                    }
                }
            }
            return retAtom;
        } //GetFirstAttachPoint



        /// <summary>
        /// Get the left-most attachment point atom (the attach_point closest to the begining, or left, end).
        /// </summary>
        /// <remarks>
        /// Returns null if there are none.
        /// </remarks>
        public Atom GetLeftAttachPoint() {
            // Among the member ends of this.Bonds, keeps the one with the smallest x, and on a tie
            // keeps the earlier bond; e.g. ends at x 40, 10 and 25 give the one at 10.
            ArrayList btmbonds = this.Bonds;
            Atom reatm = null;
            if (btmbonds != null) {
                foreach (Bond bond in btmbonds) {
                    Atom atm;
                    if (bond.GetAtom(0).HasParent(this)) {
                        atm = bond.GetAtom(0);
                    } else {
                        atm = bond.GetAtom(1);
                    }
                    if (reatm == null) {
                        reatm = atm;
                    } else {
                        if (reatm.Xyz.x > atm.Xyz.x) {
                            reatm = atm;
                        }
                    }
                }
            }
            return reatm;
        } //GetLeftAttachPoint

        /// <summary>
        ///	Get the second attachment point atom.
        ///	Does not return "left" attachment point (but right point closest to left end).
        ///	Returns null if there are none.
        /// </summary>
        ///
        public Atom GetSecondAttachPoint() {
            // Same scan as GetFirstAttachPoint, matching LeavingGroupID 66 instead.
            Atom retAtom = null;
            ArrayList apSgroups = GetChildrenOfType(AttachmentPointSgroup.OTYPE);
            if (apSgroups != null) {
                for (int i = 0; i < apSgroups.Count; i++) {
                    AttachmentPointSgroup apSgroup = (AttachmentPointSgroup)apSgroups[i];
                    ushort leavingGroupID = (ushort)apSgroup.LeavingGroupID;
                    if (leavingGroupID == 66) {
                        retAtom = apSgroup.AttachmentAtom;
                        break;
                    }
                }
            }
            return retAtom;
        }//GetSecondAttachPoint


        /// <summary>
        /// Get the right-most attachment point atom (the attach_point closest to the end, or right, end).
        /// </summary>
        /// <remarks>
        /// Returns null if there are none.
        /// </remarks>
        public Atom GetRightAttachPoint() {
            // Keeps the member end with the largest x; on a tie the earlier bond wins.
            ArrayList btmbonds = this.Bonds;
            Atom reatm = null;
            if (btmbonds != null) {
                foreach (Bond bond in btmbonds) {
                    Atom atm;
                    if (bond.GetAtom(0).HasParent(this)) {
                        atm = bond.GetAtom(0);
                    } else {
                        atm = bond.GetAtom(1);
                    }
                    if (reatm == null) {
                        reatm = atm;
                    } else
                        if (reatm.Xyz.x < atm.Xyz.x) {
                        reatm = atm;
                    }
                }
            }
            return reatm;
        } //GetRightAttachPoint

        /// <summary>
        ///	Get the Sgroup for the Sequence before this one.
        /// </summary>
        ///
        public Sgroup GetPreviousSequence() {
            // Checks both neighbours and returns whichever has a lower SequenceIndex than this
            // unit, trying the previous one first; e.g. this at 5, previous at 6 and after at 4
            // returns the after neighbour.
            Sgroup result = GetAbbrevPrevious();
            Sgroup result1 = this.GetAbbrevAfter();
            if (result != null && result.RelatedSeqUnit != null && this.RelatedSeqUnit != null && result.RelatedSeqUnit.SequenceIndex < RelatedSeqUnit.SequenceIndex)
                return result;
            if (result1 != null && result1.RelatedSeqUnit != null && this.RelatedSeqUnit != null && result1.RelatedSeqUnit.SequenceIndex < RelatedSeqUnit.SequenceIndex)
                return result1;

            // With no usable index comparison, the GetAbbrevPrevious result is returned, which may
            // be null.
            return result;
        }



        public Sgroup GetAfterSequence() {
            // Only the previous neighbour is checked for a higher SequenceIndex; otherwise the
            // GetAbbrevAfter result is returned with no index check.
            Sgroup result = GetAbbrevPrevious();
            Sgroup result1 = this.GetAbbrevAfter();
            if (result != null && result.RelatedSeqUnit != null && this.RelatedSeqUnit != null && result.RelatedSeqUnit.SequenceIndex > RelatedSeqUnit.SequenceIndex)
                return result;

            return result1;
        }



        /// <summary>
        /// Get the SRU previous to this one.
        /// </summary>
        /// <remarks>
        ///	Does NOT find a LEAVING_GROUP(ji).
        /// </remarks>
        public Sgroup GetAbbrevPrevious() {
            //r Only for SUP Sgroups
            if (IsSequenceAbbreviation()) {
                //r Get the LeftmostAttachPoint
                AttachmentPointSgroup leftMostAttachPoint = GetNthAttachSgroup(1);
                // The first attach Sgroup is preferred; the attachment point found on the left is
                // used only when there is none.
                if (leftMostAttachPoint == null)
                    leftMostAttachPoint = GetAttachmentPointSgroupOnLeft();

                //r Make sure we have an AttachmentPoint and it has bonds
                if (leftMostAttachPoint != null && leftMostAttachPoint.AtomCount > 1) {
                    //r Get the atom OTHER than leftMostAttachSgroup.AttachmentAtom
                    Atom myAtom = (Atom)leftMostAttachPoint.Atoms[1];
                    //r Find all bonds for this Atom
                    ArrayList myBonds = myAtom.GetParentsOfType(Sgroup.OTYPE);
                    // Despite its name, the list holds the Sgroup parents of the atom across the
                    // bond.
                    if (myBonds != null) {
                        //r Found Bonds!
                        //r -- Loop through "ALL" bonds
                        foreach (Sgroup myStgroup in myBonds) {
                            //r Is this Sgroup a Sequence Abbreviation?
                            if (myStgroup.Type == Sgroup.TYPE_ABBREV) {

                                //r We need to check to see if the bond is pointed in the opposite direction like a ji or lp.
                                if (myStgroup.IsSequenceAbbreviation()) {
                                    //r We need to check "this" SRU and it previous SRU to confirm the BONDs are pointed toward each other.
                                    //  If not, then we need to return NULL.
                                    AttachmentPointSgroup leftAttachPointSgroup = myStgroup.GetAttachmentPointSgroupWithLeavingAtom(leftMostAttachPoint.AttachmentAtom);
                                    // A sequence neighbour is accepted only if its own attachment
                                    // point leaves toward our attachment atom, attaches at myAtom
                                    // and has Right polarity, so its right side faces our left;
                                    // the first sequence abbreviation met decides, and a mismatch
                                    // returns null.
                                    if (leftAttachPointSgroup != null &&
                                        leftAttachPointSgroup.AtomCount > 1 &&
                                        leftAttachPointSgroup.AttachmentAtom == myAtom &&
                                        leftAttachPointSgroup.LeavingGroupPolarity == AttachmentPointSgroup.
                                                                                     LeavingGroupPolarityEnum.Right) {
                                        return myStgroup;     //-<return
                                    } else {
                                        //r Check to see if previous SRU is a mirrored Sequence Abbreviation
                                        return null;          //-<return
                                    }
                                } else {
                                    // An abbreviation that is not a sequence is returned without
                                    // any polarity check.
                                    return myStgroup;   //-<return
                                } //else
                            } //if "SUP"
                        }//foreach

                    } //if
                } //if
            }
            // if the SRU is not sequence then it has to be a leaving group or a multimer
            if (CLASS_LEAVINGGROUP.Equals(SuperatomClass) && AtomCount > 0) {
                // Leaving-group case: among the first atom's attachment-point parents, the first
                // with an attachment atom, Right polarity and a sequence parent supplies that
                // sequence.
                ArrayList parentSgroups = ((Atom)Atoms[0]).GetParentsOfType(AttachmentPointSgroup.OTYPE);
                if (parentSgroups != null && parentSgroups.Count > 0) {
                    foreach (AttachmentPointSgroup sgroup in parentSgroups) {
                        if (sgroup.AttachmentAtom != null) {
                            if (sgroup.LeavingGroupPolarity.Equals(AttachmentPointSgroup.LeavingGroupPolarityEnum.Right)) {
                                Sgroup sequence = sgroup.AttachmentAtom.GetSequenceParent();
                                if (sequence != null) {
                                    return sequence;
                                }
                            }
                        }
                    }
                }
            }

            // without attachment point sgroups, fall back to the left-most neighboring abbreviation
            if (GetChildrenOfType(AttachmentPointSgroup.OTYPE) == null) {
                // Reached only when there are no attachment point children; the list holds child
                // Bonds, and every other abbreviation Sgroup containing one of them is a
                // candidate.
                ArrayList attachmentPointSgroups = GetChildrenOfType(Bond.OTYPE);
                if (attachmentPointSgroups != null) {
                    Sgroup possible = null;
                    foreach (Bond sgroup in attachmentPointSgroups) {
                        ArrayList possibleSGs = sgroup.GetParentsOfType(Sgroup.OTYPE);
                        if (possibleSGs != null) {
                            foreach (Sgroup psg in possibleSGs) {
                                if (psg != this && Sgroup.TYPE_ABBREV.Equals(psg.Type)) {
                                    // The first candidate must lie left of this unit in
                                    // DataCoord.x, and later ones need only be further left; e.g.
                                    // this at x 100 with candidates at 150, 80 and 30 ends with
                                    // 30.
                                    if (possible == null && psg.DataCoord.x < this.DataCoord.x) {
                                        possible = psg;
                                    } else if (possible != null && psg.DataCoord.x < possible.DataCoord.x) {
                                        possible = psg;
                                    }

                                }
                            }
                        }
                    }
                    // Returns the leftmost candidate, or null when none qualified.
                    return possible;
                }
            }
            return null;
        } //GetAbbrevPrevious


        /// <summary>
        /// Get the SRU after this one.
        /// </summary>
        ///
        public Sgroup GetAbbrevAfter() {

            //r Get the RightmostAttachPoint
            AttachmentPointSgroup rightMostAttachPoint = GetNthAttachSgroup(2);
            // Unlike GetAbbrevPrevious, this applies to any Sgroup type; the second attach Sgroup
            // is preferred, with the attachment point found on the right as fallback.
            if (rightMostAttachPoint == null)
                rightMostAttachPoint = GetAttachmentPointSgroupOnRight();

            //r Make sure we have an AttachmentPoint and it has bonds
            if (rightMostAttachPoint != null && rightMostAttachPoint.AtomCount > 1) {
                //r Get the atom OTHER than rightMostAttachPoint.AttachmentAtom
                Atom myAtom = (Atom)rightMostAttachPoint.Atoms[1];
                //r Find all bonds for this Atom
                ArrayList myBonds = myAtom.GetParentsOfType(Sgroup.OTYPE);
                // Sgroup parents of the atom across the bond, searched for the next abbreviation.
                if (myBonds != null) {
                    //r Found Bonds!
                    //r -- Loop through "ALL" bonds
                    foreach (Sgroup myStgroup in myBonds) {
                        //r Is this Sgroup a Sequence Abbreviation?
                        if (myStgroup.Type == Sgroup.TYPE_ABBREV) {
                            //r We need to check to see if the bond is pointed in the opposite direction like a ji or lp.
                            if (myStgroup.IsSequenceAbbreviation()) {
                                //r We need to check "this" SRU and it next SRU to confirm the BONDs are pointed toward each other.
                                //  If not, then we need to return NULL.
                                AttachmentPointSgroup leftAttachPointSgroup = myStgroup.GetAttachmentPointSgroupWithLeavingAtom(rightMostAttachPoint.AttachmentAtom);
                                // The neighbour's matching attachment point must have Left
                                // polarity, so its left side faces our right; the first sequence
                                // abbreviation met decides, and a mismatch returns null.
                                if (leftAttachPointSgroup != null &&
                                    leftAttachPointSgroup.AtomCount > 1 &&
                                    leftAttachPointSgroup.AttachmentAtom == myAtom &&
                                    leftAttachPointSgroup.LeavingGroupPolarity == Chemistry.AttachmentPointSgroup.
                            LeavingGroupPolarityEnum.Left) {
                                    return myStgroup;     //-<return
                                } else {
                                    //r Check to see if next SRU is a mirrored Sequence Abbreviation
                                    return null;          //-<return
                                }
                            } else {
                                // A non-sequence abbreviation is returned without a polarity
                                // check.
                                return myStgroup;   //-<return
                            } //else
                        } //if "SUP"
                    }//foreach

                } //if
            } //if
            return null;
        } //GetAbbrevAfter


        /// <summary>
        /// Gets the next bond in a sequence set, portion.  Returns "null" if not found.
        /// </summary>
        public Bond GetBondNext() {
            // Returns the first child bond for which the static GetAbbrevBefore reports this
            // Sgroup, meaning the bond leaves through this unit's second attach Sgroup.
            ArrayList bonds = GetChildrenOfType(Bond.OTYPE);
            if (bonds != null) {
                foreach (Bond bond in bonds) {
                    if (GetAbbrevBefore(bond) == this)
                        return bond;
                }
            }
            return null;
        }

        /// <summary>
        /// Gets the previous bond in the sequence chain.  Returns "null" if not found.
        /// </summary>
        public Bond GetBondPrevious() {
            // Returns the first child bond for which the static GetAbbrevAfter reports this
            // Sgroup, meaning the bond enters through this unit's first attach Sgroup.
            ArrayList bonds = GetChildrenOfType(Bond.OTYPE);
            if (bonds != null) {
                foreach (Bond bond in bonds) {
                    if (GetAbbrevAfter(bond) == this)
                        return bond;
                }
            }
            return null;
        }

    public static Sgroup GetAbbrevAfter(Bond seqBond) {
        if(seqBond == null) {
            return null;}
        // Finds the abbreviation parent of the bond whose first attach Sgroup spans exactly the
        // bond's two atoms; the parent list order decides when several match.
        ArrayList sgroups = seqBond.GetParentsOfType(OTYPE);
        if (sgroups != null) {
            foreach (Sgroup sgroup in sgroups) {
                if (TYPE_ABBREV.Equals(sgroup.Type)) {
                    AttachmentPointSgroup nthAttachSgroup = sgroup.GetNthAttachSgroup(1);
                    if (nthAttachSgroup != null && nthAttachSgroup.AtomCount > 1) {
                        // Atoms[1] of the attach Sgroup is the atom across from its attachment
                        // atom; both must be children of the bond.
                        Atom atom = (Atom)nthAttachSgroup.Atoms[1];
                        if (seqBond.HasChild(nthAttachSgroup.AttachmentAtom) && seqBond.HasChild(atom))
                            return sgroup;
                    }
                }
            }
            // If no abbreviation matches, the first leaving-group parent is returned; null when
            // there is none.
            foreach (Sgroup sgroup in sgroups) {
                if (CLASS_LEAVINGGROUP.Equals(sgroup.SuperatomClass))
                    return sgroup;
            }
        }
        return null;
    }



    public static Sgroup GetAbbrevBefore(Bond seqBond) {
        if(seqBond == null) {
            return null;}
        // Same search as GetAbbrevAfter(Bond) but through each abbreviation's second attach
        // Sgroup, returning the unit the bond leaves from.
        ArrayList sgroups = seqBond.GetParentsOfType(OTYPE);
        if (sgroups != null) {
            foreach (Sgroup sgroup in sgroups) {
                if (TYPE_ABBREV.Equals(sgroup.Type)) {
                    AttachmentPointSgroup nthAttachSgroup = sgroup.GetNthAttachSgroup(2);
                    if (nthAttachSgroup != null && nthAttachSgroup.AtomCount > 1) {
                        Atom atom = (Atom)nthAttachSgroup.Atoms[1];
                        if (seqBond.HasChild(nthAttachSgroup.AttachmentAtom) && seqBond.HasChild(atom))
                            return sgroup;
                    }
                }
            }
            // Falls back to the first leaving-group parent, as in GetAbbrevAfter(Bond).
            foreach (Sgroup sgroup in sgroups) {
                if (CLASS_LEAVINGGROUP.Equals(sgroup.SuperatomClass))
                    return sgroup;
            }
        }
        return null;
    }


    //-- END [Sgroup Query Methods] -----------------------

    } //Sgroup
} //CALSARIX.Draw.Chemistry
