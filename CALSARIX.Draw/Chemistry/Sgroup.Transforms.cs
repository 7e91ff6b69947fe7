/*
 * Moves, scales, mirrors and rotates a superatom's own geometry: its two bracket point lists, its
 * data coordinate and, for a collapsed abbreviation, its child atoms. It also reports whether the
 * group should go away after losing a child. For sequence abbreviations it finds and moves the
 * non-sequence structure bonded to the group, and it re-lays out neighbouring atoms and sequence
 * lines when the group is expanded or collapsed. Most transforms turn undoManager.Running off
 * while they move child atoms, restore it only if it had been on, then call AgeUp and fire a
 * single undo event for the whole group. The recursive GetConnectedAtomNonSequence flood fill is
 * shared by the attached-structure methods.
 */
using CALSARIX.Draw.Nodes;
using CALSARIX.Draw.Utils;
using System;
using System.Collections;
using System.Runtime.CompilerServices;
using System.Xml.Serialization;

namespace CALSARIX.Draw.Chemistry
{
    /// <summary>
    /// Superatom object in a reaction. Non-reaction Superatom objects are represented by superatom
    /// nodes.
    /// </summary>
    /// <remarks>documentId: $RCSfile: Sgroup.java,v $.$Revision: 1.13 $</remarks>
    public partial class Sgroup : ChemObject
    {
        /// <summary>
        /// Returns null when the group has fewer than two atoms. Otherwise it returns a list,
        /// possibly empty, of the bonds that join two member atoms but are not themselves children
        /// of the group. Example: member atoms A and B share bond A-B, which is not a child; the
        /// bond is seen once from A and once from B, but it is listed only once.
        /// </summary>
        [XmlIgnore]
        public ArrayList InsideBonds
        {
            get
            {
                if (AtomCount > 1)
                {
                    ArrayList insideBondList = new ArrayList();

                    foreach (Atom atm in Atoms)
                    {
                        if (atm.BondCount > 0)
                        {
                            foreach (Bond bond in atm.Bonds)
                            {
                                Atom atm2 = bond.GetOtherAtom(atm);

                                // The partner atom must exist and be a member, and the bond must
                                // not be a child of the group. The IndexOf test keeps a bond found
                                // from both of its ends from being added twice; it is a linear
                                // search, so the cost grows with the square of the bond count.
                                if (atm2 != null && !HasChild(bond) && HasChild(atm2) && insideBondList.IndexOf(bond) < 0)
                                {
                                    insideBondList.Add(bond);
                                }
                            }
                        }
                    }

                    return insideBondList;
                }

                return null;
            }
        }

        /// <summary>
        /// When true, LostWillToLiveAfterLosingChild returns false at once, so the group survives
        /// however many children it loses.
        /// </summary>
        public bool NeverLooseWillTolive
        {
            get { return _neverLooseWillToLive; }
            set { _neverLooseWillToLive = value; }
        }

        public bool IsNonDefaultStereoSequence
        {
            get { return _isNonDefaultStereoSequence; }
            set { _isNonDefaultStereoSequence = value; }
        }

        public StereoGroup.StereoGroupType NonDefaultStereoType
        {
            get { return _nonDefaultStereoType; }
            set { _nonDefaultStereoType = value; }
        }

        /// <summary>
        /// Indicate whether this Sgroup lost its will to live after losing a child
        /// </summary>
        /// <param name="lostChild">The child that was removed from this Sgroup</param>
        /// <returns>Whether this Sgroup lost its will to live after losing a child</returns>
        public override bool LostWillToLiveAfterLosingChild(Node lostChild)
        {
            // The override flag is checked before any type-specific rule, so it wins over every
            // case below, including a group left with no children.
            if (NeverLooseWillTolive)
            {
                return false;
            }
            // Abbreviations die as soon as they have no atoms. A leaving group that still has
            // atoms but no bonds also dies, and it is marked collapsed before returning.
            if (TYPE_ABBREV == Type)
            {
                if (AtomCount <= 0)
                {
                    return true;
                }
                else if (IsLeavingGroup() && BondCount <= 0)
                {
                    ExpandedFlag = false;

                    return true;
                }
            }
            else if (TYPE_DATA == Type)
            {
                // A data Sgroup is only removed here when its field is the star-atom field and it
                // has no atoms left. Any other data group falls through to the generic checks
                // below.
                if (FieldDescription.Equals(FIELDNAME_STARATOM) && AtomCount <= 0)
                {
                    return true;
                }
            }
            else if (TYPE_MULTI == Type)
            {
                if (AtomCount <= 0)
                {
                    return true;
                }
            }
            // An empty or missing child collection means the group is removed, whatever its type.
            if (Children == null || Children.Count == 0)
            {
                return true;
            }
            // A child is "applicable" when it is anything other than a data Sgroup. Example: a
            // group whose only remaining children are two data Sgroups finds none, so it returns
            // true and is removed.
            Boolean hasApplicableChild = false;
            ArrayList childTypes = ChildrenTypes;
            if (childTypes != null)
            {
                foreach (NodeProperty childType in childTypes)
                {
                    ArrayList children = GetChildrenOfType(childType);
                    if (children != null)
                    {
                        foreach (Node child in children)
                        {
                            if (!(child is Sgroup) || !(((Sgroup)child).Type == TYPE_DATA))
                            {
                                hasApplicableChild = true;
                                // This break only leaves the loop over the children of one type;
                                // the test below then leaves the loop over types as soon as one
                                // applicable child is found.
                                break;
                            }
                        }
                    }
                    if (hasApplicableChild)
                    {
                        break;
                    }
                }
            }
            if (!hasApplicableChild)
            {
                return true;
            }
            // Only a group that has at least one non-data child reaches the base class rule.
            return base.LostWillToLiveAfterLosingChild(lostChild);
        }

        /// <summary>
        /// Each point p is moved to origin + ratio * (p - origin). The displacement passed to
        /// Translate is that target minus p. Example: originx 0, ratiox 2, p.x 3 gives tox = 0 -
        /// 2*(0-3) - 3 = 3, so p.x becomes 6.
        /// </summary>
        public override void Resize(double originx, double originy, double ratiox, double ratioy)
        {
            ArrayList ary = BracketPointList1;
            ArrayList ary2;
            Boolean oldUndoable;

            if (ary != null)
            {

                for (int i = 0; i < ary.Count; i++)
                {
                    Point3d p = DrawUtil.GetPoint3dFromArrayList(ary, i);
                    double tox = originx - ratiox * (originx - p.x) - p.x;
                    double toy = originy - ratioy * (originy - p.y) - p.y;


                    p.Translate(tox, toy);
                }

                // A rounded-rectangle curve is recomputed from the first two points of bracket
                // list 1, so when this property is set, that list must hold at least two points.
                Point3d pt = (Point3d)this.GetProperty(GraphicsRoundedRectangle.ROUNDED_RECT_CURVE);
                if (pt != null)
                {
                    this.SetProperty(GraphicsRoundedRectangle.ROUNDED_RECT_CURVE, GraphicsRoundedRectangle.CorrectCurve((Point3d)ary[0], (Point3d)ary[1], pt));
                }
            }

            ary2 = BracketPointList2;

            if (ary2 != null)
            {

                // The second bracket list gets the same origin-based scaling as the first. It has
                // no curve property to correct.
                for (int i = 0; i < ary2.Count; i++)
                {
                    Point3d p = DrawUtil.GetPoint3dFromArrayList(ary2, i);
                    double tox = originx - ratiox * (originx - p.x) - (p.x);
                    double toy = originy - ratioy * (originy - p.y) - (p.y);


                    p.Translate(tox, toy);
                }
            }

            if (Type.Equals(TYPE_DATA))
            {
                Point3d dataPoint = DataCoord;

                if (dataPoint != null)
                {
                    // With relative placement the data coordinate is treated as an offset vector
                    // and scaled per axis, but only if its squared length exceeds 0.0001. Example:
                    // ratio (2, 0.5) turns (1, 4) into (2, 2). With absolute placement it is moved
                    // like the bracket points.
                    if (DataRelativePlacementFlag)
                    {
                        // view it as a direction vector and and scale with original data coordinate as unit
                        if (dataPoint.Distancesq(0, 0) > 0.0001)
                        {
                            dataPoint.x *= ratiox;
                            dataPoint.y *= ratioy;
                        }
                    }
                    else
                    {
                        double tox = originx - ratiox * (originx - dataPoint.x) - (dataPoint.x);
                        double toy = originy - ratioy * (originy - dataPoint.y) - (dataPoint.y);

                        dataPoint.Translate(tox, toy);
                    }
                }
            }

            // Only a collapsed abbreviation carries its child atoms along. Undo recording is
            // paused while they move and is switched back on only if it had been running before.
            if (TYPE_ABBREV == Type && !ExpandedFlag)
            {
                ArrayList atoms = GetChildrenOfType(Atom.OTYPE);

                if (atoms != null)
                {
                    Boolean runner = false;
                    if (undoManager != null)
                    {
                        runner = undoManager.Running;
                        undoManager.Running = false;
                    }

                    for (int i = 0; i < atoms.Count; i++)
                    {
                        Atom pAtom = (Atom)atoms[i];

                        if (pAtom != null)
                        {
                            // Same origin-based formula as for the bracket points, applied to each
                            // atom's Xyz. Null entries in the child list are skipped.
                            double tox = originx - ratiox * (originx - pAtom.Xyz.x) - pAtom.Xyz.x;
                            double toy = originy - ratioy * (originy - pAtom.Xyz.y) - pAtom.Xyz.y;

                            pAtom.Translate(tox, toy);
                        }
                    }

                    if (runner)
                    {
                        undoManager.Running = runner;
                    }
                }
            }

            // Undoable is turned off around the Size assignment and then restored, and the whole
            // resize is reported by the single FireResizeEvent below. Size scales by ratiox only
            // and is truncated: Size 10 with ratiox 1.55 gives 15.
            oldUndoable = Undoable;
            Undoable = false;
            Size = (int)(ratiox * Size);
            Undoable = oldUndoable;

            // AgeUp runs after all coordinates have changed and before the undo event is fired.
            AgeUp();

            // put the edit action on the undoManager stack.
            if (Node.UNDOABLE && IsUndoable)
            {
                undoManager.FireResizeEvent(this, originx, originy, ratiox, ratioy);
            }
        }

        /// <summary>
        /// Drops both bracket point lists and the bracket bond list without checking whether they
        /// exist. RemoveBracketsInfo removes the same three keys, but only those that are present.
        /// </summary>
        public void ResetBracketCoordinate()
        {
            this.RemoveProperty(BRACKETPOINTLIST1);
            this.RemoveProperty(BRACKETPOINTLIST2);
            this.RemoveProperty(BRACKETBONDS);
        }

        /// <summary>
        /// Each bracket point is scaled first and then translated, so the translation itself is not
        /// scaled. Example: factor 2 and shift (1, 1) turn (2, 3) into (5, 7). Unlike Resize, this
        /// overload neither calls AgeUp nor fires an undo event.
        /// </summary>
        internal void Scale(double xtrans, double ytrans, double scaleFactor)
        {
            ArrayList ary = BracketPointList1;
            if (ary != null)
            {
                for (int i = 0; i < ary.Count; i++)
                {
                    Point3d p = DrawUtil.GetPoint3dFromArrayList(ary, i);
                    p.Scale(scaleFactor);
                    p.Translate(xtrans, ytrans);
                }
            }

            ArrayList ary2 = BracketPointList2;
            if (ary2 != null)
            {
                for (int i = 0; i < ary2.Count; i++)
                {
                    Point3d p = DrawUtil.GetPoint3dFromArrayList(ary2, i);
                    p.Scale(scaleFactor);
                    p.Translate(xtrans, ytrans);
                }
            }

            // Only an absolutely placed data coordinate is transformed; a relative one is an
            // offset and is left as is. The coordinate is cloned, changed and written back through
            // the DataCoord setter, rather than changed on the returned object.
            if (!DataRelativePlacementFlag)
            {
                Point3d dataCoord = DataCoord;
                if (dataCoord != null)
                {
                    dataCoord = dataCoord.Clone();
                    dataCoord.Scale(scaleFactor);
                    dataCoord.Translate(xtrans, ytrans);
                    DataCoord = dataCoord;
                }
            }
        }

        /// <summary>
        /// The 2D overload uses z = 0, and the 3D overload always moves the child atoms; both end
        /// in the four-argument version.
        /// </summary>
        public override void Translate( double xtrans, double ytrans)
        {
            Translate(xtrans, ytrans, 0.0);
        }

        public override void Translate(double xtrans, double ytrans, double transz)
        {
            Translate(xtrans, ytrans, transz, true);
        }

        /// <summary>
        /// Bracket points move in all three axes, while the data coordinate moves only in x and y.
        /// translateChild false lets a caller shift the group's own geometry without carrying along
        /// the atoms of a collapsed abbreviation.
        /// </summary>
        public void Translate(double xtrans, double ytrans, double transz, bool translateChild)
        {
            ArrayList ary = BracketPointList1;
            if (ary != null)
            {
                for (int i = 0; i < ary.Count; i++)
                {
                    Point3d p = DrawUtil.GetPoint3dFromArrayList(ary, i);
                    p.Translate(xtrans, ytrans, transz);
                }
            }

            ArrayList ary2 = BracketPointList2;
            if (ary2 != null)
            {
                for (int i = 0; i < ary2.Count; i++)
                {
                    Point3d p = DrawUtil.GetPoint3dFromArrayList(ary2, i);
                    p.Translate(xtrans, ytrans, transz);
                }
            }

            // An abbreviation's data coordinate is left untouched here; every other type has its
            // coordinate shifted by the same x/y amount.
            Point3d coord = DataCoord;
            if (coord != null && !TYPE_ABBREV.Equals(Type))
            {
                coord.Translate(xtrans, ytrans);
            }

            // The child atoms are translated with undo recording paused, so the single translation
            // event below stands for the whole group.
            if (TYPE_ABBREV.Equals(Type) && !ExpandedFlag && translateChild)
            {
                Boolean runner = false;
                if (undoManager != null)
                {
                    runner = undoManager.Running;
                    undoManager.Running = false;
                }

                // translate if children exist
                ArrayList children = GetChildrenOfType(Atom.OTYPE);
                if (children != null)
                {
                    for (int i = 0; i < children.Count; i++)
                    {
                        Atom pAtom = (Atom)children[i];

                        if (pAtom != null)
                        {
                            pAtom.Translate(xtrans, ytrans, transz);
                        }
                    }
                }

                if (runner)
                {
                    undoManager.Running = runner;
                }

            }

            // The group and its direct child Sgroups are aged, but the atoms it moved are not aged
            // here.
            AgeUp();

            // go through the children to age their coordinates as well.
            ArrayList sgroups = GetChildrenOfType(Sgroup.OTYPE);

            if (sgroups != null)
            {
                foreach (Sgroup childSgroup in sgroups)
                {
                    childSgroup.AgeUp();
                }
            }

            // put the edit action on the undoManager stack.
            if (Node.UNDOABLE && IsUndoable)
            {
                undoManager.FireTranslationEvent(this, xtrans, ytrans, transz);
            }
        }

        /// <summary>
        /// By default, atoms that belong to a leaving group are not collected or moved.
        /// </summary>
        public void TranslateAttachedStructure(double xtrans, double ytrans, double transz)
        {
            TranslateAttachedStructure(xtrans, ytrans, transz, false);
        }

        /// <summary>
        /// Only a sequence abbreviation does anything here. Starting from each bond that leaves a
        /// member atom to an atom outside the group and outside any sequence, the flood fill
        /// gathers the whole attached non-sequence structure. Each gathered atom is then translated
        /// once.
        /// </summary>
        public void TranslateAttachedStructure(double xtrans, double ytrans, double transz, Boolean includeLeavingAtom)
        {
            if (IsSequenceAbbreviation())
            {
                ArrayList retList = new ArrayList();

                if (AtomCount > 0)
                {
                    foreach (Atom atom in Atoms)
                    {
                        ArrayList bonds = atom.Bonds;
                        if (bonds != null)
                        {
                            foreach (Bond bond in bonds)
                            {
                                Atom atom2 = bond.GetOtherAtom(atom);
                                if (!HasChild(atom2) && atom2.GetSequenceParent() == null)
                                {
                                    // The flood fill also skips leaving-group atoms unless
                                    // includeLeavingAtom is set; this first neighbour is not
                                    // screened for that here.
                                    GetConnectedAtomNonSequence(bond, atom2, retList, includeLeavingAtom);
                                }
                            }
                        }
                    }
                }

                if (retList.Count > 0)
                {
                    foreach (Atom atom in retList)
                    {
                        atom.Translate(xtrans, ytrans, transz);
                    }
                }
            }
        }

        /// <summary>
        /// Get the list of leaving group atoms associated with this possibly sequence Sgroup
        /// </summary>
        /// <returns>leaving group atoms</returns>
        public ArrayList GetLeavingAtoms()
        {
            // Returns null, not an empty list, when the group is not a sequence abbreviation, has
            // no bonds, or finds no qualifying leaving group. A bond's leaving parent counts only
            // when it is a different Sgroup and has atoms; all of its atoms are then appended.
            ArrayList retList = null;
            if (IsSequenceAbbreviation() && BondCount > 0)
            {
                foreach (Bond b in Bonds)
                {
                    Sgroup leavingParent = b.GetLeavingSgroupParent();
                    if (leavingParent != null && leavingParent != this && leavingParent.AtomCount > 0)
                    {
                        if (retList == null)
                        {
                            retList = new ArrayList();
                        }
                        retList.AddRange(leavingParent.Atoms);
                    }
                }
            }
            return retList;
        }

        /// <summary>
        /// If this is a sequence superatom, then find all non-sequence chain of atoms connected to this
        /// superatom
        /// </summary>
        /// <returns>All non-sequence chain of atoms connected to this sequence sgroup</returns>
        public ArrayList GetAttachedStructure()
        {
            // Returns null for groups that are not sequence abbreviations. For those that are, it
            // returns a list, possibly empty. A seed neighbour must be non-null, outside the
            // group, not in a sequence and not in a leaving group, and the flood fill never takes
            // leaving atoms here.
            if (IsSequenceAbbreviation())
            {
                ArrayList retList = new ArrayList();
                if (AtomCount > 0)
                {
                    foreach (Atom atom in Atoms)
                    {
                        ArrayList bonds = atom.Bonds;
                        if (bonds != null)
                        {
                            foreach (Bond bond in bonds)
                            {
                                Atom atom2 = bond.GetOtherAtom(atom);
                                if (atom2 != null && !HasChild(atom2) && atom2.GetSequenceParent() == null && atom2.GetLeavingSgroupParent() == null)
                                {
                                    GetConnectedAtomNonSequence(bond, atom2, retList, false);
                                }
                            }
                        }
                    }
                }

                return retList;
            }
            return null;
        }

        /// <summary>
        /// Starting from the starting atom/bond recursively going finding all connected atoms that is
        /// not part of a sequence nor being chemically attached to a leaving attachment point
        /// </summary>
        /// <param name="bond">building block</param>
        /// <param name="retList">collection of recursive found atoms that are chemically connected
        /// together</param>
        /// <param name="includeLeavingAtom">whether to include leaving atom in the list</param>
        private void GetConnectedAtomNonSequence(Bond bond, Atom atom, ArrayList retList, Boolean includeLeavingAtom)
        {
            // Depth-first recursion. It stops at null atoms, at sequence members, at leaving-group
            // atoms unless included, and at atoms already collected. That last test is what ends
            // the walk around rings. Example: in ring A-B-C-A, the walk adds A, B and C, and the
            // bond from C back to A finds A already listed.
            if (atom != null && atom.GetSequenceParent() == null)
            {
                if (includeLeavingAtom || atom.GetLeavingSgroupParent() == null)
                {
                    if (!retList.Contains(atom))
                    {
                        retList.Add(atom);

                        if (atom.BondCount > 0)
                        {
                            foreach (Bond b in atom.Bonds)
                            {
                                Atom atom2 = b.GetOtherAtom(atom);
                                GetConnectedAtomNonSequence(b, atom2, retList, includeLeavingAtom);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Each bracket property is removed only when it is present as a list, so calling this on a
        /// group without brackets has no effect.
        /// </summary>
        public virtual void RemoveBracketsInfo()
        {
            ArrayList ary1 = GetArrayListProperty(BRACKETPOINTLIST1);
            ArrayList ary2 = GetArrayListProperty(BRACKETPOINTLIST2);
            ArrayList ary3 = GetArrayListProperty(BRACKETBONDS);

            if (ary1 != null)
            {
                RemoveProperty(BRACKETPOINTLIST1);
            }
            if (ary2 != null)
            {
                RemoveProperty(BRACKETPOINTLIST2);
            }
            if (ary3 != null)
            {
                RemoveProperty(BRACKETBONDS);
            }
        }

        /// <summary>
        /// XorY == 0 mirrors x values about the line x = centerVal; any other value mirrors y
        /// values about y = centerVal. Each reflection is p' = 2c - p, applied as a shift of -2(p -
        /// c). Example: centerVal 5 and p.y 8 give a shift of -6, so p.y becomes 2.
        /// </summary>
        public override void Flip(double centerVal, double XorY)
        {
            // flip this Superatom: 0: flip vertically;  1 : flip horizontally
            bool flipY = true;
            if (XorY == 0)
            {
                flipY = false;
            }
            ArrayList bracketPoints1 = BracketPointList1;

            // flip the node
            if (bracketPoints1 != null)
            {
                for (int i = 0; i < bracketPoints1.Count; i++)
                {
                    Point3d p = DrawUtil.GetPoint3dFromArrayList(bracketPoints1, i);
                    if (flipY)
                    {
                        p.Translate(0, -(p.y - centerVal) * 2);
                    }
                    else
                    {
                        p.Translate(-(p.x - centerVal) * 2, 0);
                    }
                }
            }

            ArrayList bracketPoints2 = BracketPointList2;

            // flip the node
            if (bracketPoints2 != null)
            {
                for (int i = 0; i < bracketPoints2.Count; i++)
                {
                    Point3d p = DrawUtil.GetPoint3dFromArrayList(bracketPoints2, i);
                    if (flipY)
                    {
                        p.Translate(0, -(p.y - centerVal) * 2);
                    }
                    else
                    {
                        p.Translate(-(p.x - centerVal) * 2, 0);
                    }
                }
            }

            // After mirroring, the two bracket lists trade places. The swap is made through the
            // property setters with undo recording paused, and recording is restored only if it
            // had been running.
            Boolean runner = false;
            if (undoManager != null)
            {
                runner = undoManager.Running;
                undoManager.Running = false;
            }

            ArrayList temp = BracketPointList2;
            BracketPointList2 = BracketPointList1;
            BracketPointList1 = temp;

            if (runner)
            {
                undoManager.Running = runner;
            }

            // Only an absolutely placed coordinate on a non-abbreviation group is mirrored; it is
            // cloned, reflected and written back through the setter.
            if (!DataRelativePlacementFlag)
            {
                Point3d coord = DataCoord;
                if (coord != null && !TYPE_ABBREV.Equals(Type))
                {
                    coord = coord.Clone();

                    if (flipY)
                    {
                        coord.Translate(0, -(coord.y - centerVal) * 2);
                    }
                    else
                    {
                        coord.Translate(-(coord.x - centerVal) * 2, 0);
                    }
                    DataCoord = coord;
                }
            }

            // The curve is rebuilt from the first two points of the new list 1, which held list
            // 2's points before the swap.
            Point3d roundedRect = (Point3d)this.GetProperty(GraphicsRoundedRectangle.ROUNDED_RECT_CURVE);
            if (roundedRect != null && this.BracketPointList1 != null)
            {
                this.SetProperty(GraphicsRoundedRectangle.ROUNDED_RECT_CURVE, GraphicsRoundedRectangle.CorrectCurve((Point3d)BracketPointList1[0], (Point3d)BracketPointList1[1], roundedRect));
            }

            // age up
            AgeUp();

            // put the edit action on the undoManager stack.
            if (Node.UNDOABLE && IsUndoable)
            {
                undoManager.FireFlipEvent(this, centerVal, XorY);
            }
        }

        /// <summary>
        /// Only bracket points are scaled, about the coordinate origin. The data coordinate and
        /// child atoms stay as they are, no AgeUp is called and no undo event is fired.
        /// </summary>
        public override void Scale(double scaleFactor)
        {
            ArrayList ary = BracketPointList1;
            if (ary != null)
            {
                for (int i = 0; i < ary.Count; i++)
                {
                    Point3d p = DrawUtil.GetPoint3dFromArrayList(ary, i);
                    p.Scale(scaleFactor);
                }
            }

            ArrayList ary2 = BracketPointList2;
            if (ary2 != null)
            {
                for (int i = 0; i < ary2.Count; i++)
                {
                    Point3d p = DrawUtil.GetPoint3dFromArrayList(ary2, i);
                    p.Scale(scaleFactor);
                }
            }
        }

        /// <summary>
        /// List 1 is rotated with RotateAround. List 2 is rotated by hand with the standard 2D
        /// rotation about center. Example: theta π/2 about (0, 0) turns (1, 0) into (0, 1).
        /// </summary>
        public override void Rotate(Point3d center, double theta)
        {
            ArrayList ary = BracketPointList1;
            if (ary != null)
            {
                for (int j = 0; j < ary.Count; j++)
                {
                    Point3d p = DrawUtil.GetPoint3dFromArrayList(ary, j);
                    p.RotateAround(center, theta);
                }
            }

            ArrayList temp = BracketPointList2;

            // rotate the node
            if (temp != null)
            {
                for (int j = 0; j < temp.Count; j++)
                {
                    Point3d p = DrawUtil.GetPoint3dFromArrayList(temp, j);
                    // The point is shifted to the origin, rotated with x' = x cos - y sin and y' =
                    // x sin + y cos, and shifted back. cos and sin are computed again for each
                    // point.
                    double cos = Math.Cos(theta);
                    double sin = Math.Sin(theta);
                    p.x = p.x - center.x;
                    p.y = p.y - center.y;
                    double xTemp = p.x;
                    double yTemp = p.y;
                    p.x = xTemp * cos - yTemp * sin;
                    p.y = xTemp * sin + yTemp * cos;
                    p.x = p.x + center.x;
                    p.y = p.y + center.y;
                }
            }

            // Only a data Sgroup with absolute placement has its data coordinate rotated.
            if (TYPE_DATA.Equals(Type) && !DataRelativePlacementFlag)
            {
                Point3d p = DataCoord;
                if (p != null)
                {
                    p.RotateAround(center, theta);
                }
            }

            String type = Type;

            // rotate all Atom(s) contained in node
            if (TYPE_ABBREV.Equals(type))
            {

                // In a collapsed abbreviation, each child atom is rotated and aged with undo
                // recording paused.
                if (!ExpandedFlag)
                {
                    Boolean runner = false;
                    if (undoManager != null)
                    {
                        runner = undoManager.Running;
                        undoManager.Running = false;
                    }

                    ArrayList n = GetChildrenOfType(Atom.OTYPE);

                    if (n != null)
                    {
                        for (int j = 0, z = n.Count; j < z; j++)
                        {
                            Atom pAtom = (Atom)n[j];

                            if (pAtom != null)
                            {
                                pAtom.Rotate(center, theta);
                                pAtom.AgeUp();
                            }
                        }
                    }

                    // For each attachment point with a Cross-polarity leaving atom, the leaving
                    // atom's parent Sgroup is rotated too. Its ExpandedFlag is forced false for
                    // that call and then restored, so that if it is an abbreviation, its own atoms
                    // are rotated by the branch above.
                    ArrayList atpoints = GetChildrenOfType(AttachmentPointSgroup.OTYPE);

                    if (atpoints != null && atpoints.Count > 0)
                    {
                        foreach (AttachmentPointSgroup cap in atpoints)
                        {
                            if (cap.LeavingAtom != null)
                            {
                                if (cap.LeavingGroupPolarity.Equals(AttachmentPointSgroup.LeavingGroupPolarityEnum.Cross))
                                {
                                    Sgroup pLeavingParent = cap.LeavingAtom.GetLeavingSgroupParent();
                                    if (pLeavingParent != null)
                                    {
                                        Boolean isExpand = pLeavingParent.ExpandedFlag;
                                        pLeavingParent.ExpandedFlag = false;
                                        pLeavingParent.Rotate(center, theta);
                                        pLeavingParent.ExpandedFlag = isExpand;
                                    }
                                }
                            }
                        }
                    }

                    if (runner)
                    {
                        undoManager.Running = runner;
                    }
                }
                // Any abbreviation, expanded or collapsed, has its data coordinate cleared after
                // rotating.
                DataCoord = null;
            }

            AgeUp();

            // put the edit action on the undoManager stack.
            if (Node.UNDOABLE && IsUndoable)
            {
                undoManager.FireRotateEvent(this, center, theta);
            }
        }

        /// <summary>
        /// Returns true only when b runs from the attachment atom of an attachment-point child that
        /// has more than one atom and Cross polarity to that child's leaving atom. A null bond, or
        /// a group with no attachment points, gives false.
        /// </summary>
        protected Boolean IsBondInCrossingGroup(Bond b)
        {
            Boolean isBondInCrossing = false;
            if (b != null)
            {
                ArrayList aps = GetChildrenOfType(AttachmentPointSgroup.OTYPE);
                if (aps != null && aps.Count > 0)
                {
                    foreach (AttachmentPointSgroup ap in aps)
                    {
                        if (b.HasChild(ap.AttachmentAtom) && ap.AtomCount > 1)
                        {
                            if (ap.LeavingGroupPolarity.Equals(AttachmentPointSgroup.LeavingGroupPolarityEnum.Cross))
                            {
                                Atom pLeaving = ap.LeavingAtom;
                                if (b.HasChild(pLeaving))
                                {
                                    isBondInCrossing = true;
                                    break;
                                }
                            }
                        }
                    }
                }
            }

            return isBondInCrossing;
        }

        /// <summary>
        /// Defaults: crossing bonds are included and rightOnly is false.
        /// </summary>
        public void RepositionStructureOnExpandContract(bool expand, double labelHeight)
        {
            RepositionStructureOnExpandContract(expand, labelHeight, true);
        }


        public void RepositionStructureOnExpandContract(bool expand, double labelHeight, bool includeCrossAtoms)
        {
            RepositionStructureOnExpandContract(expand, labelHeight, includeCrossAtoms, false);
        }

        /// <summary>
        /// Runs only for abbreviations. The first pass looks at each bond child and shifts the
        /// structure beyond it, so that it stays attached whether the group is drawn at its label
        /// (DataCoord) or at its expanded atoms. The second pass adjusts the vertical gaps between
        /// lines of a sequence.
        /// </summary>
        public void RepositionStructureOnExpandContract(bool expand, double labelHeight, bool includeCrossAtoms, bool rightOnly)
        {
            if (Type != TYPE_ABBREV)
            {
                return;
            }

            double bondLength = GetAbbrevAverageBondLength(this);
            ArrayList abbrevBonds = GetChildrenOfType(Bond.OTYPE);
            if (abbrevBonds != null && abbrevBonds.Count > 0)
            {
                for (int i = 0; i < abbrevBonds.Count; i++)
                {
                    Point3d labelCoord = DataCoord;
                    Bond pBond = (Bond)abbrevBonds[i];
                    // The end atom whose parent is this group becomes startingAtom, and the other
                    // end becomes child. If atom 0 is not a member, atom 1 is assumed to be.
                    if (pBond.AtomCount >= 2)
                    {
                        Atom startingAtom = null;
                        Atom child = null;
                        if (pBond.GetAtom(0).HasParent(this))
                        {
                            startingAtom = pBond.GetAtom(0);
                            child = pBond.GetAtom(1);
                        }
                        else
                        {
                            startingAtom = pBond.GetAtom(1);
                            child = pBond.GetAtom(0);
                        }

                        if (IsBondInCrossingGroup(pBond))
                        {
                            // A crossing bond is skipped when includeCrossAtoms is false, or when
                            // the structure on the child side leads back to startingAtom, as in a
                            // ring closed through the cross bond.
                            if (GetConnectedPartOfAtoms(pBond, child, true).Contains(startingAtom) || includeCrossAtoms == false)
                            {
                                continue;
                            }
                        }

                        // A DNA or RNA sequence group bonded to another sequence's atom is handled
                        // only along x, and then the generic handling below is skipped.
                        if (IsSequenceAbbreviation() && child.GetSequenceParent() != null)
                        {
                            if (SuperatomClass == CLASS_DNA || SuperatomClass == CLASS_RNA)
                            {
                                Atom right = GetRightmostAtom();
                                Atom left = GetLeftmostAtom();

                                if (IsBondInCrossingGroup(pBond))
                                {
                                    continue;
                                }

                                // isChildRight is true only when both LeftIsRight and RightIsLeft
                                // hold for the x span between the rightmost and leftmost atoms.
                                Boolean isChildRight = LeftIsRight(this, right.Xyz.x - left.Xyz.x) && RightIsLeft(this, right.Xyz.x - left.Xyz.x);

                                // A wrapping sequence bond is left alone unless isChildRight is
                                // true.
                                if (IsWrappingSequenceBond(pBond, 0.7, 0) && !isChildRight)
                                {
                                    continue;
                                }

                                Sgroup childParent = child.GetSequenceParent();
                                // The neighbour's reference x is its atom's own x when its
                                // sequence group is expanded, and its label x when collapsed.
                                double startingCoord = childParent.ExpandedFlag ? child.Xyz.x : childParent.DataCoord.x;
                                // xtrans is half the label width, estimated as labelHeight *
                                // Text.Length * 0.5. Example: labelHeight 10 and a four-character
                                // Text give 20. It is zero when the child is not to the right of
                                // the label and isChildRight is false.
                                double xtrans = IsHorizontalToRight(labelCoord, child.Xyz) ? labelHeight * (Text.Length * 0.5) :
                                    (isChildRight ? labelHeight * (Text.Length * 0.5) : 0);
                                double labelTranslation = 0;
                                if (expand)
                                {
                                    xtrans = 0 - xtrans;
                                    // On expand, xtrans is negated and the default shift is
                                    // startingAtom.x - label.x.
                                    labelTranslation = startingAtom.Xyz.x - labelCoord.x;

                                    // anything in the middle, calculate the right translation.
                                    if (!IsSequenceAbbreviation() || AtomCount <= 1)
                                    {
                                        // For a group of at most one atom, the label jumps to the
                                        // rightmost or leftmost atom depending on which side the
                                        // neighbour lies. Example: label x 10, neighbour 20,
                                        // rightmost atom 14 gives a shift of 4, plus xtrans.
                                        labelTranslation = (labelCoord.x < startingCoord ? right.Xyz.x : left.Xyz.x) - labelCoord.x;
                                    }
                                    else
                                    {
                                        // do a special check for anything left label coord
                                        if (GetAbbrevPrevious() != child.GetSequenceParent() && (startingAtom.Xyz.x > labelCoord.x || child.Xyz.x > labelCoord.x))
                                        {
                                            // Taken when the neighbour is not the previous
                                            // sequence group and either end of the bond lies right
                                            // of the label. isChildRight uses the leftmost atom,
                                            // else the rightmost, and each applies only when it
                                            // lies beyond startingAtom.
                                            if (isChildRight)
                                            {
                                                if (left.Xyz.x < startingAtom.Xyz.x)
                                                {
                                                    labelTranslation = left.Xyz.x - labelCoord.x;
                                                }

                                            }
                                            else
                                            {
                                                if (right.Xyz.x > startingAtom.Xyz.x)
                                                {
                                                    labelTranslation = right.Xyz.x - labelCoord.x;
                                                }
                                            }
                                        }
                                        else
                                        {
                                            // The mirror case: isChildRight uses the rightmost
                                            // atom and otherwise the leftmost, again only when
                                            // that atom lies beyond startingAtom.
                                            if (isChildRight)
                                            {
                                                if (right.Xyz.x > startingAtom.Xyz.x)
                                                {
                                                    labelTranslation = right.Xyz.x - labelCoord.x;
                                                }
                                            }
                                            else
                                            {
                                                if (left.Xyz.x < startingAtom.Xyz.x)
                                                {
                                                    labelTranslation = left.Xyz.x - labelCoord.x;
                                                }
                                            }
                                        }
                                    }
                                }
                                else
                                {
                                    // On collapse, the signs are reversed: the shift runs from the
                                    // starting atom, or the chosen extreme atom, back to the
                                    // label.
                                    labelTranslation = labelCoord.x - startingAtom.Xyz.x;

                                    if (!IsSequenceAbbreviation() || AtomCount <= 1)
                                    {
                                        labelTranslation = labelCoord.x - (startingAtom.Xyz.x < startingCoord ? right.Xyz.x : left.Xyz.x);
                                    }
                                    else
                                    {
                                        // With the start right of the label, the rightmost atom is
                                        // used only if it lies beyond the start and the neighbour
                                        // lies beyond it. Example: label 10, start 12, rightmost
                                        // 15, neighbour 20 gives a shift of -5.
                                        if (startingAtom.Xyz.x > labelCoord.x)
                                        {
                                            if (right.Xyz.x > startingAtom.Xyz.x && startingCoord > right.Xyz.x)
                                            {
                                                labelTranslation = labelCoord.x - right.Xyz.x;
                                            }
                                        }
                                        else
                                        {
                                            if (left.Xyz.x < startingAtom.Xyz.x && startingCoord < left.Xyz.x)
                                            {
                                                labelTranslation = labelCoord.x - left.Xyz.x;
                                            }
                                        }
                                    }
                                }
                                // The neighbour's structure moves only along x, by the label shift
                                // plus the half-width term. continue skips the generic handling
                                // below.
                                TranslateConnectedAtom(child, pBond, labelTranslation + xtrans, 0, true);
                                continue;
                            }
                        }

                        // Nothing moves when the starting atom already sits exactly on the label
                        // coordinate.
                        if (startingAtom.Xyz.x - labelCoord.x != 0 || startingAtom.Xyz.y - labelCoord.y != 0)
                        {
                            if (expand)
                            {
                                // On expand, a leaving atom with one bond across a crossing bond
                                // is placed directly above or below startingAtom, one average bond
                                // length away. It goes to y minus bondLength when the unit vector
                                // from UnitVector(labelCoord, startingAtom.Xyz) has negative y,
                                // and to y plus bondLength otherwise.
                                if (child.GetLeavingSgroupParent() != null && child.BondCount == 1 && IsBondInCrossingGroup(pBond))
                                {
                                    Point3d v = Point3d.UnitVector(labelCoord, startingAtom.Xyz);

                                    child.Xyz.x = startingAtom.Xyz.x;
                                    child.Xyz.y = startingAtom.Xyz.y + (v.y < 0 ? -bondLength : bondLength);
                                }
                                else
                                {
                                    // Otherwise the child's structure is shifted by the full
                                    // vector from the label to the starting atom.
                                    TranslateConnectedAtom(child, pBond, startingAtom.Xyz.x - labelCoord.x, startingAtom.Xyz.y - labelCoord.y, true, false);
                                }
                            }
                            else
                            {
                                double ytrans = 0;

                                // On collapse, the shift is the reverse vector, from the starting
                                // atom back to the label; ytrans stays zero.
                                TranslateConnectedAtom(child, pBond, labelCoord.x - startingAtom.Xyz.x + ytrans, labelCoord.y - startingAtom.Xyz.y, true, false);
                            }
                        }
                    }
                }
            }

            // The line spacing pass runs for a sequence whose left or right attachment lacks a y
            // difference, or when a neighbouring sequence label lies within BaseSequenceHeight in
            // y.
            if ((IsSequenceAbbreviation() && (!IsYDifferentOnLeftAttachment(this, bondLength) || !IsYDifferentOnRightAttachment(this, bondLength))) ||
                HasNeighborSequenceOnSameX(BaseSequenceHeight))
            {
                Point3d labelCoord = DataCoord;

                // translate it over in Y-direction
                if (expand)
                {
                    // On expand, the gap needed above is upperHeight plus twice
                    // BaseSequenceHeight. A negative distanceBetween means overlap. Example: label
                    // y 50, previous y 40, upper 5, base 4 gives 50 - 40 - 5 - 8 = -3, so the line
                    // moves by +3.
                    double baseSeqHeight = BaseSequenceHeight * 2;

                    double upperHeight = GetUpperHeightSequence();
                    Sgroup firstOfPreviousSequence = GetFirstOfPreviousLineSequence();

                    double distanceBetween = 0;
                    if (firstOfPreviousSequence != null)
                    {
                        distanceBetween = labelCoord.y - firstOfPreviousSequence.DataCoord.y - upperHeight - baseSeqHeight;
                    }

                    // overlaping previous sequence label
                    if (firstOfPreviousSequence != null && distanceBetween < 0)
                    {
                        Sgroup start = GetFirstOfCurrentLineSequence();

                        // find the last of the current group that can stretch it towards to the previous block
                        if (!IsReverseDirectionalSequence(this))
                        {
                            // In the forward direction, the shift goes through the previous line's
                            // last group's second connection bond, or this line's first connection
                            // bond if there is none, starting from the first attach point of this
                            // line.
                            Sgroup previousStart = start.GetAbbrevPrevious();
                            if (previousStart != previousStart.GetLastOfCurrentLineSequence())
                            {
                                previousStart = previousStart.GetLastOfCurrentLineSequence();
                            }
                            if (previousStart != null)
                            {
                                Bond pPreviousEnd = previousStart.GetSecondConnectionBond();
                                pPreviousEnd = pPreviousEnd == null ? start.GetFirstConnectionBond() : pPreviousEnd;
                                Atom previousEndStart = start.GetFirstAttachPoint();
                                TranslateConnectedAtom(previousEndStart, pPreviousEnd, 0, -distanceBetween, false);
                            }
                        }
                        else
                        {
                            // The reverse-direction version uses the following group, its first
                            // connection bond and this line's second attach point.
                            Sgroup previousEnd = start.GetAbbrevAfter();
                            if (previousEnd != previousEnd.GetLastOfCurrentLineSequence())
                            {
                                previousEnd = previousEnd.GetLastOfCurrentLineSequence();
                            }
                            if (previousEnd != null)
                            {
                                Bond pStart = previousEnd.GetFirstConnectionBond();
                                pStart = pStart == null ? start.GetSecondConnectionBond() : pStart;
                                Atom previousStartEnd = start.GetSecondAttachPoint();
                                TranslateConnectedAtom(previousStartEnd, pStart, 0, -distanceBetween, false);
                            }
                        }
                    }

                    Sgroup nextLineToMove = GetFirstOfNextLineSequence();
                    if (nextLineToMove != null)
                    {
                        Point3d next = nextLineToMove.DataCoord;
                        labelCoord = DataCoord;
                        // The next line must sit at least lowerHeight plus twice the base height
                        // below. Example: next y 60, label y 50, lower 6, base 4 need 14 against
                        // 10, so the next line is pushed by 4.
                        double distanceBetweenNew = next.y - labelCoord.y;
                        double lowerHeight = GetLowerHeightSequence();

                        // overlaping next line's sequence
                        if (lowerHeight + baseSeqHeight > distanceBetweenNew)
                        {
                            double ytrans = lowerHeight + baseSeqHeight - distanceBetweenNew;

                            if (!IsReverseDirectionalSequence(this))
                            {
                                TranslateConnectedAtom(nextLineToMove.GetFirstAttachPoint(), nextLineToMove.GetFirstConnectionBond(), 0, ytrans, false);
                            }
                            else
                            {
                                TranslateConnectedAtom(nextLineToMove.GetSecondAttachPoint(), nextLineToMove.GetSecondConnectionBond(), 0, ytrans, false);
                            }
                        }
                    }
                }
                else
                {
                    // On collapse, the gap needed is the larger of this line's upper height and
                    // the previous line's lower height, plus half the base height. If both heights
                    // are zero, the full base height is used instead.
                    double ytrans = BaseSequenceHeight / 2;
                    Sgroup firstOfPreviousSequence = GetFirstOfPreviousLineSequence();

                    if (firstOfPreviousSequence != null)
                    {
                        Point3d previous = firstOfPreviousSequence.DataCoord;
                        double distanceBetween = labelCoord.y - previous.y;
                        double upperHeight = GetUpperHeightCurrentLineSequence();
                        double lowerHeightPreviousLine = GetLowerHeightPreviousLineSequence();
                        double baseHeight = Math.Max(upperHeight, lowerHeightPreviousLine);

                        baseHeight = baseHeight + (baseHeight == 0 ? ytrans * 2 : ytrans);

                        // Example: distance 20, upper 3, lower 5, base 4 give a needed gap of 7,
                        // so toMove is 13 and this line is shifted by -13.
                        if (baseHeight < distanceBetween)
                        {
                            // When collapsing, lines are pulled closer by the surplus spacing;
                            // toMove is positive and is subtracted in either direction.
                            double toMove = distanceBetween - baseHeight;
                            Sgroup start = GetFirstOfCurrentLineSequence();

                            // find the last of the current group that can stretch it towards to the previous block
                            if (!IsReverseDirectionalSequence(this))
                            {
                                Sgroup previousStart = start.GetAbbrevPrevious();
                                if (previousStart != previousStart.GetLastOfCurrentLineSequence())
                                {
                                    previousStart = previousStart.GetLastOfCurrentLineSequence();
                                }
                                if (previousStart != null)
                                {
                                    Bond pPreviousEnd = previousStart.GetSecondConnectionBond();
                                    pPreviousEnd = pPreviousEnd == null ? start.GetFirstConnectionBond() : pPreviousEnd;
                                    Atom previousEndStart = start.GetFirstAttachPoint();
                                    TranslateConnectedAtom(previousEndStart, pPreviousEnd, 0, -toMove, false);
                                }
                            }
                            else
                            {
                                Sgroup previousEnd = start.GetAbbrevAfter();
                                if (previousEnd != previousEnd.GetLastOfCurrentLineSequence())
                                {
                                    previousEnd = previousEnd.GetLastOfCurrentLineSequence();
                                }
                                if (previousEnd != null)
                                {
                                    Bond pStart = previousEnd.GetFirstConnectionBond();
                                    pStart = pStart == null ? start.GetSecondConnectionBond() : pStart;
                                    Atom previousStartEnd = start.GetSecondAttachPoint();
                                    TranslateConnectedAtom(previousStartEnd, pStart, 0, -toMove, false);
                                }
                            }
                        }
                    }

                    Sgroup firstOfNextSequence = GetFirstOfNextLineSequence();

                    if (firstOfNextSequence != null)
                    {
                        Point3d next = firstOfNextSequence.DataCoord;
                        labelCoord = DataCoord;
                        double distanceBetween = next.y - labelCoord.y;
                        double lowerHeight = GetLowerHeightCurrentLineSequence();

                        double nextUpperHeight = GetUpperHeightNextLineSequence();
                        double baseHeight = Math.Max(nextUpperHeight, lowerHeight);
                        // The gap to the next line is built the same way, from the next line's
                        // upper height and this line's lower height.
                        baseHeight = baseHeight + (baseHeight == 0 ? ytrans * 2 : ytrans);

                        if (baseHeight < distanceBetween)
                        {
                            // Here toMove is baseHeight minus distance, so it is negative, and it
                            // is passed unchanged. Example: distance 20 and needed gap 7 shift the
                            // next line by -13.
                            double toMove = baseHeight - distanceBetween;

                            if (!IsReverseDirectionalSequence(this))
                            {
                                TranslateConnectedAtom(firstOfNextSequence.GetFirstAttachPoint(), firstOfNextSequence.GetFirstConnectionBond(), 0, toMove, false);
                            }
                            else
                            {
                                TranslateConnectedAtom(firstOfNextSequence.GetSecondAttachPoint(), firstOfNextSequence.GetSecondConnectionBond(), 0, toMove, false);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Despite the name, this compares label y values. It returns true when the previous or
        /// following sequence label lies strictly within tolerance in y. Example: tolerance 4,
        /// label y 10, previous y 12.5 gives true. Groups that are not sequence abbreviations
        /// always give false.
        /// </summary>
        public Boolean HasNeighborSequenceOnSameX(double tolerance)
        {
            if (IsSequenceAbbreviation())
            {
                Sgroup previous = GetAbbrevPrevious();
                Sgroup after = GetAbbrevAfter();
                Point3d labelCoord = DataCoord;

                if (previous != null && Math.Abs(previous.DataCoord.y - labelCoord.y) < tolerance)
                {
                    return true;
                }
                if (after != null && Math.Abs(after.DataCoord.y - labelCoord.y) < tolerance)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// By default, leaving atoms that belong to a leaving group are kept.
        /// </summary>
        public void RemoveAttachmentStructure()
        {
            RemoveAttachmentStructure(false);
        }

        public void RemoveAttachmentStructure(Boolean removeLeavingAtom)
        {
            ArrayList aps = GetChildrenOfType(AttachmentPointSgroup.OTYPE);
            if (aps != null)
            {
                foreach (AttachmentPointSgroup ap in aps)
                {
                    Atom leavingAtom = ap.LeavingAtom;
                    // A free leaving atom, one in no sequence and no leaving group, is removed
                    // together with every non-sequence atom connected beyond its bond to the
                    // attachment atom. The leaving atom itself is destroyed last.
                    if (leavingAtom != null && leavingAtom.GetSequenceParent() == null && leavingAtom.GetLeavingSgroupParent() == null)
                    {
                        Bond bond = ap.AttachmentAtom.GetBondTo(leavingAtom);
                        ArrayList connectedAtoms = GetConnectedPartOfAtoms(bond, leavingAtom, true);
                        if (connectedAtoms != null)
                        {
                            // The connected atoms are destroyed from the end of the list to the
                            // start, and atoms belonging to a sequence are spared.
                            for (int i = connectedAtoms.Count - 1; i >= 0; i--)
                            {
                                Atom child = connectedAtoms[i] as Atom;
                                if (child.GetSequenceParent() == null)
                                {
                                    child.Destroy();
                                }
                            }
                        }
                        leavingAtom.Destroy();
                    }
                    else if (removeLeavingAtom && leavingAtom != null && leavingAtom.GetLeavingSgroupParent() != null)
                    {
                        // With removeLeavingAtom set, a leaving atom owned by a leaving group is
                        // destroyed alone; its connected structure is left in place.
                        leavingAtom.Destroy();
                    }
                }
            }
        }
    }
}
