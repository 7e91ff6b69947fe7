/*
 * Opens a bond length dialog for the bonds in the inherited bonds list and rescales the structure
 * to the chosen length. menuItem_click fills the dialog with the bonds' shared length, or with a
 * NegativeInfinity value when the lengths differ. On OK with a changed value it calls
 * SetBondLength inside an undo block. With nothing selected, SetBondLength scales the whole
 * molecule. Otherwise, for each fragment touched by the selected bonds, it records the affected
 * rings and their pre-edit average bond lengths in RingsToChange, resets atomProcessState, and
 * walks the atoms depth first from a starting atom, moving each atom by an offset accumulated from
 * its ancestors. The projection helpers read those two fields, so their results only make sense
 * during that walk.
 */
using System;
using System.Collections;
using CALSARIX.Draw.Chemistry;
using CALSARIX.Draw.Modules.Editor.Dialogs;
using CALSARIX.Draw.Nodes;
using CALSARIX.Draw.Renderer.Preferences;
using CALSARIX.Draw.Renderer.Preferences.TypeEditors;
using CALSARIX.Draw.Rendering;
using CALSARIX.Draw.Utils;

namespace CALSARIX.Draw.Modules.Editor.Tools
{
    [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
	public class EditBondLengthTool : BondAnnotationBaseTool
	{
	    /// <summary>
	    /// Created on the first menu click and reused on later clicks.
	    /// </summary>
	    BondLengthDialog dialog = null;
            
	    public EditBondLengthTool(GenericEditorModule editor, Widget w) : base(editor, w)
	    {
	    }

	    public override void menuItem_click(object sender, EventArgs e)
	    {
            if(dialog == null)
	            dialog = new BondLengthDialog(Editor.Integrator as System.Windows.Forms.Form, "Bond length");
	        if(bonds.Count <= 1)
	        {
	            // The raw Length() is wrapped with Units.Empty and converted into the unit of the
	            // standard bond length preference, so the dialog shows it in that unit. Rounding
	            // to three decimals keeps floating-point noise out of the displayed text.
	            NumberUnit curBondLengthNumUnit = new NumberUnit(((Bond) bonds[0]).Length(), Units.Empty);
	            curBondLengthNumUnit.ConvertUnit(Editor.Renderer.Preferences.StandardBondLengthWithUnit.Unit);
	            curBondLengthNumUnit.Number = Math.Round(curBondLengthNumUnit.Number, 3);
                dialog.BondLength = curBondLengthNumUnit;
	        }
	        else
	        {
	            bool allBondLengthsAreSame = true;
	            double currentBondLengthDecipoint = 0;
	            foreach (var o in bonds)
	            {
	                Bond bond = (Bond) o;
	                // Zero marks the reference as not yet set. The first bond sets the reference,
	                // and every later bond is compared by exact double equality, so lengths that
	                // differ only in their last bits count as different.
	                if (currentBondLengthDecipoint == 0)
	                    currentBondLengthDecipoint = bond.Length();
	                else if (currentBondLengthDecipoint != bond.Length())
	                {
	                    allBondLengthsAreSame = false;
	                    break;
	                }
	            }
	            if(allBondLengthsAreSame)
	            {
                    // Here the length is rounded both before and after the unit conversion, while
                    // the single-bond branch rounds only after it.
                    NumberUnit curBondLengthNumUnit = new NumberUnit(Math.Round(currentBondLengthDecipoint, 3), Units.Empty);
	                curBondLengthNumUnit.ConvertUnit(Editor.Renderer.Preferences.StandardBondLengthWithUnit.Unit);
	                curBondLengthNumUnit.Number = Math.Round(curBondLengthNumUnit.Number, 3);
                    dialog.BondLength = curBondLengthNumUnit;
	            }
	            else
	            {
                    // When the lengths differ, the dialog gets NegativeInfinity in the preference
                    // unit rather than any one of the lengths.
                    dialog.BondLength = new NumberUnit(Double.NegativeInfinity, Editor.Renderer.Preferences.StandardBondLengthWithUnit.Unit, true);
	            }
	        }

	        // The prefilled value is kept so that pressing OK without editing does nothing: when
	        // Equals holds below, both the undo block and the geometry change are skipped.
	        NumberUnit origBondLength = dialog.BondLength;
            if (dialog.ShowDialog(Editor.Integrator as CALSARIX.Draw.Editor.DrawApp) == System.Windows.Forms.DialogResult.OK && dialog.BondLength != null)
            {
	            if (origBondLength == null || !origBondLength.Equals(dialog.BondLength))
	            {
                    // Begin and end sit behind the same check, so when an editor exists the whole
                    // edit forms one undo step named "Set bond length".
                    if (Editor != null)
                        Editor.BeginUndoBlock("Set bond length");
	                // The dialog's NumberInDecipoint is the value SetBondLength uses for all of
	                // its distance arithmetic.
	                SetBondLength(bonds, dialog.BondLength.NumberInDecipoint);
                    if (Editor != null)
                        Editor.EndUndoBlock();
	                Editor.Renderer.Refresh();
	            }
	        }
	    }

        /// <summary>
        /// Works in two modes. With an empty editor selection it ignores selectedBonds and scales
        /// the whole molecule with ScaleFragmentModeBondLengthTo, anchored at the left-bottom
        /// corner of the main molecule's bounding box. Otherwise it processes each distinct
        /// fragment that owns a selected bond once.
        /// </summary>
        internal void SetBondLength(ArrayList selectedBonds, double newBondLength)
        {
            // Rings are perceived first so that the Ring parents queried by UpdateRingsToChange,
            // InSelectedRing and GetNewAtomLoc match the current structure.
            Editor.Molecule.FindRings();
	        if (Editor.Selection.Count == 0)
	        {
                var box = Editor.Renderer.MainMoleculeBoundingBox;
                double x = box.Left;
                double y = box.Bottom;
                Editor.Molecule.ScaleFragmentModeBondLengthTo(newBondLength, x, y);
                return;
            }

	        ArrayList modifiedFrags = new ArrayList();

            foreach (var o in selectedBonds)
            {
                Bond bond = (Bond) o;
                Fragment frag = (Fragment) bond.GetParent(Fragment.OTYPE);
                // IndexOf removes duplicates: two selected bonds in the same fragment add it once,
                // so that fragment is walked only once.
                if (modifiedFrags.IndexOf(frag) < 0)
                {
                    modifiedFrags.Add(frag);
                }
            }
            if(modifiedFrags.Count > 0)
            {
                foreach (Fragment frag in modifiedFrags)
                {       
                    if(frag.BondCount > 0)
                    {
                        // One state table is shared across fragments and cleared for each
                        // fragment. Every atom starts as NOT_MOVED_YET, so the recursion visits
                        // each atom at most once.
                        if (atomProcessState == null)
                            atomProcessState = new Hashtable();
                        else
                            atomProcessState.Clear();
                        int atomCount = frag.AtomCount;
                        for (int i = 0; i < atomCount; i++)
			            {
			                Atom atom = (Atom) frag.Atoms[i];
                            atomProcessState[atom] = NOT_MOVED_YET;
			            }
                        // Ring averages must be captured before any atom moves, because the walk
                        // changes the lengths that AverageRingBondLength would later report.
                        this.UpdateRingsToChange(selectedBonds, frag);
                        Atom startingAtom = GetStartingAtom(frag);

                        if (startingAtom != null)
                            SetBondLengthRecursive(startingAtom, null, new Point3d(0, 0), newBondLength, selectedBonds);
                        this.ResetSgroupCoordinates(frag);
                    }
                }
            }
	    }

	    /// <summary>
	    /// Depth-first walk that moves toAtom by offset only after all of its descendants are
	    /// handled. Each child receives this atom's offset plus its own displacement, so a move
	    /// carries to everything farther from the start. Because translation follows the recursive
	    /// calls, every projection in the subtree reads the unmoved coordinates of toAtom and its
	    /// ancestors. Example: a selected bond of length 15 set to 20 shifts the far atom by 5
	    /// along the bond, and that 5 is added to the offset of every atom reached through it.
	    /// </summary>
	    private void SetBondLengthRecursive(Atom toAtom, Atom prevAtom, Point3d offset, double newbondLength,
	        ArrayList selectedBonds)
		{
		    // MOVED is set on entry, before any recursion, so a cycle through a ring stops when
		    // the walk reaches an atom it has already entered.
		    if (((int) atomProcessState[toAtom]).Equals(MOVED))
		        return;
		    atomProcessState[toAtom] = MOVED;
		    Point3d workingOffset = new Point3d(offset);
		    ArrayList bondsToProcess;
            if (toAtom.BondCount > 0)
            {
                // For an atom with Ring_Atom set, its child atoms are walked first. Each child in
                // a recorded ring is shifted along the line from toAtom by
                // ProjectNewAtomLocationInRing.
                if (toAtom.Ring_Atom)
                {
                    ArrayList ringAtoms = toAtom.GetChildrenOfType(Atom.OTYPE);
                    foreach (Atom atom in ringAtoms)
                    {
                        // workingOffset is reset to the incoming offset for each child, so one
                        // sibling's displacement never leaks into the next.
                        workingOffset.Set(offset);    
                        if (InSelectedRing(atom))
                        {
                            Point3d newLoc = ProjectNewAtomLocationInRing(toAtom, atom, newbondLength);
                            if(newLoc != null)
                            {
                                workingOffset.x += newLoc.x - atom.Xyz.x;
                                workingOffset.y += newLoc.y - atom.Xyz.y;
                            }
                        }
                        this.SetBondLengthRecursive(atom, toAtom, workingOffset, newbondLength, selectedBonds);
                    }
                    bondsToProcess = toAtom.Bonds;
                }
                else
                {
                    bondsToProcess = toAtom.BondsAll;
                }

                foreach (Bond bond in bondsToProcess)
                {
                    Atom otherAtom = bond.GetOtherAtom(toAtom);
                    Atom anotherAtom = bond.GetOtherAtom(otherAtom);
                    if(anotherAtom != toAtom && anotherAtom.Ring_Atom) // for bridge bond, ignore it from selection, so process the other end atom.
                    {
                        otherAtom = anotherAtom;
                    }
                    
                    // Skipping prevAtom stops the walk from stepping straight back along the bond
                    // it arrived by.
                    if (otherAtom != prevAtom)
                    {
                        workingOffset.Set(offset);    
                        // A neighbour with Ring_Atom set is shifted by ProjectNewRingCenter, which
                        // places the centre of its children at a distance scaled by the new bond
                        // length.
                        if (otherAtom.Ring_Atom)
                        {
                            Point3d newLoc = ProjectNewRingCenter(otherAtom, toAtom, newbondLength);
                            if(newLoc != null)
                            {
                                workingOffset.x += newLoc.x - otherAtom.Xyz.x;
                                workingOffset.y += newLoc.y - otherAtom.Xyz.y;
                            }
                        }
                        else if(selectedBonds.IndexOf(bond) >= 0 || InSelectedRing(bond))
                        {
                            Point3d otherAtomLoc = otherAtom.Xyz;
                            Point3d newOtherAtLoc = GetNewAtomLoc(bond, toAtom,
                                otherAtom, newbondLength);
                            workingOffset.x += newOtherAtLoc.x - otherAtomLoc.x;
                            workingOffset.y += newOtherAtLoc.y - otherAtomLoc.y;
                        }
                        this.SetBondLengthRecursive(otherAtom, toAtom, workingOffset, newbondLength, selectedBonds);
                    }
                }
            }
            // A zero offset skips Translate, which is the case for the starting atom.
            if (offset.x != 0 || offset.y != 0)
			    toAtom.Translate(offset.x, offset.y);
		}

        /// <summary>
        /// Prefers the first atom with Ring_Atom set, so the walk begins inside a ring. Otherwise
        /// it returns the fragment's first atom, or null when there are no atoms, in which case the
        /// caller skips the walk.
        /// </summary>
        private Atom GetStartingAtom(Fragment frag)
        {
            ArrayList atoms = frag.Atoms;
            if (atoms != null && atoms.Count > 0)
            {
                for (int i = 0; i < atoms.Count; i++)
                {
                    Atom atom = (Atom) atoms[i];
                    if(atom.Ring_Atom)
                        return atom;
                }
                return (Atom)atoms[0];
            }
            return null;
        }

        /// <summary>
        /// Rebuilds RingsToChange for one fragment, mapping each ring that holds a selected bond of
        /// that fragment to its pre-edit average bond length. A second pass adds every ring that
        /// shares a bond with one of those rings, so fused neighbours scale together; this reaches
        /// only one step outward. New rings are gathered in oRings first, because adding keys to
        /// the Hashtable while enumerating its Keys would throw.
        /// </summary>
        private void UpdateRingsToChange(ArrayList selectedBonds, Fragment frag)
        {
            if (this.RingsToChange == null)
                this.RingsToChange = new Hashtable();
            else
                this.RingsToChange.Clear();
            foreach (Bond bond in frag.Bonds)
            {
                if (selectedBonds.IndexOf(bond) < 0)
                    continue;
                ArrayList bondParent = bond.GetParentsOfType(Ring.OTYPE);
                if(bondParent != null && bondParent.Count > 0)
                {
                    foreach (Ring ring in bondParent)
                    {
                        if(!RingsToChange.ContainsKey(ring))
                        {
                            RingsToChange[ring] = ring.AverageRingBondLength;
                        }
                    }
                }
            }
            // if ring is fused ring, we need to update all ring which involved in fused ring
            ArrayList oRings = null;
            foreach (var key in RingsToChange.Keys)
            {
                Ring ring = (Ring)key;
                ArrayList ringBonds = ring.Bonds;
                if (bonds != null)
                {
                    foreach (var o in ringBonds)
                    {
                        Bond bond = (Bond) o;
                        ArrayList rings =  bond.GetParentsOfType(Ring.OTYPE);
                        foreach (Ring r in rings)
                        {
                            if(!RingsToChange.ContainsKey(r))
                            {
                                if (oRings == null)
                                    oRings = new ArrayList();
                                oRings.Add(r);
                            }
                        }
                    }
                }
               
            }
            if(oRings != null)
            {
                foreach (var o in oRings)
                {
                    Ring ring = (Ring) o;
                    RingsToChange[ring] = ring.AverageRingBondLength;
                }
            }
        }

        private bool InSelectedRing(ChemObject atomOrBond)
        {
            ArrayList rings = atomOrBond.GetParentsOfType(Ring.OTYPE);
            if (rings != null && rings.Count > 0)
            {
                foreach (var o in rings)
                {
                    Ring r = (Ring) o;
                    if (RingsToChange.ContainsKey(r))
                        return true;
                }
                return false;
            }
            return false;
        }

        /// <summary>
        /// For a bond in a ring, the requested length is rescaled by the bond's share of its rings'
        /// pre-edit average, so the ring keeps its shape. Example: a bond of 14 with average 15 and
        /// a request of 20 gives 14*20/15 ≈ 18.67. The result is the point at that distance from
        /// origAtom on the line toward otherAtom.
        /// </summary>
        private Point3d GetNewAtomLoc(Bond bond, Atom origAtom, Atom otherAtom, double newBondLength)
        {
            Point3d origCenter = origAtom.Xyz;
            Point3d othAtCenter = otherAtom.Xyz;
            if(bond.GetParent(Ring.OTYPE) != null)
            {
                newBondLength = (bond.Length() * newBondLength) / GetRingsAvg(bond.GetParentsOfType(Ring.OTYPE));
            }
            return Point3d.ProjectPoint(origCenter, newBondLength, othAtCenter);
        }

        /// <summary>
        /// Averages the given rings' bond lengths, using the value recorded in RingsToChange where
        /// one exists so that atoms already moved do not skew it. Returns 0 for no rings.
        /// </summary>
        private double GetRingsAvg(ArrayList rings)
        {
            if (rings != null && rings.Count > 0)
            {
                double result = 0;
                foreach (var o in rings)
                {
                    Ring ring = (Ring) o;
                    if(RingsToChange.ContainsKey(ring))
                    {
                        result += (double)RingsToChange[ring];
                    }
                    else
                        result += ring.AverageRingBondLength;
                }
                return result/rings.Count;
            }
            return 0;
        }

        /// <summary>
        /// Scales the distance from atomOnRing to the centre of ringAtom's child atoms by the new
        /// bond length over the current length of the bond from atomOnRing into the ring. Example:
        /// a centre 30 away, a bond of 15 and a new length of 20 give 40, and the point 40 along
        /// that line is returned. Returns null when no child atom is bonded to atomOnRing.
        /// </summary>
        private Point3d ProjectNewRingCenter(Atom ringAtom, Atom atomOnRing, double newBondLength)
        {
            ArrayList atoms = ringAtom.GetChildrenOfType(Atom.OTYPE);
            Point3d laAtom = GetCenter(atoms);
            Atom neighborAtom = this.FindNeigborRingAtom(ringAtom, atomOnRing);
            if(neighborAtom == null)
                return null;
            double distance = atomOnRing.Xyz.DistanceXY(neighborAtom.Xyz);
            double newDis = (atomOnRing.Xyz.DistanceXY(laAtom)*newBondLength)/(distance);
            return Point3d.ProjectPoint(atomOnRing.Xyz, newDis, laAtom);
        }

        /// <summary>
        /// Applies the same scaling to a child atom seen from a ring centre: its distance times the
        /// new length over the ring's recorded average. Example: 15 away, average 15, new length 20
        /// gives a point 20 away.
        /// </summary>
        private Point3d ProjectNewAtomLocationInRing(Atom centerAtom, Atom atomOnRing, double newBondLength)
        {
            Ring ring = this.GetRingFromRingAtom(centerAtom);
		    double avgBondLength = RingsToChange.ContainsKey(ring) ? (double)RingsToChange[ring] : ring.AverageRingBondLength;
		    double newDis = (centerAtom.Xyz.DistanceXY(atomOnRing.Xyz)*newBondLength)/avgBondLength;
            return Point3d.ProjectPoint(centerAtom.Xyz, newDis, atomOnRing.Xyz);
        }

        /// <summary>
        /// Finds the ring holding ringAtom's child atoms. If the first child belongs to exactly one
        /// ring, that ring is returned; otherwise the first of its rings that contains every child,
        /// or null.
        /// </summary>
        private Ring GetRingFromRingAtom(Atom ringAtom)
        {
            ArrayList atoms = ringAtom.GetChildrenOfType(Atom.OTYPE);
            if (atoms != null && atoms.Count > 0)
            {
                ArrayList rings = ((Atom) atoms[0]).GetParentsOfType(Ring.OTYPE);
                if (rings != null)
                {
                    if (rings.Count == 1)
                        return rings[0] as Ring;
                    foreach (Ring ring in rings)
                    {
                        bool isInRing = true;
                        foreach (var o in atoms)
                        {
                            Atom atom = (Atom) o;
                            if(!atom.HasParent(ring))
                            {
                                isInRing = false;
                                break;
                            }
                        }
                        if (isInRing)
                            return ring;
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Returns the first child atom of ringAtom that is bonded to atomOnRing, or null.
        /// </summary>
        private Atom FindNeigborRingAtom(Atom ringAtom, Atom atomOnRing)
        {
            ArrayList atoms = ringAtom.GetChildrenOfType(Atom.OTYPE);
            foreach (Atom atom in atoms)
            {
                if(atomOnRing.HasBondToAtom(atom))
                    return atom;
            }
            return null;
        }

        /// <summary>
        /// An Sgroup that spans several of the fragment's atoms has its brackets reset once for
        /// each such atom.
        /// </summary>
        private void ResetSgroupCoordinates(Fragment frag)
        {
            ArrayList atoms = frag.Atoms;
            foreach (var o in atoms)
            {
                Atom atom = (Atom) o;
                ArrayList sgroups = atom.GetParentsOfType(Sgroup.OTYPE);
                if(sgroups != null)
                {
                    foreach (var o1 in sgroups)
                    {
                        Sgroup sgroup = (Sgroup) o1;
                        sgroup.ResetBracketCoordinate();
                    }
                }
            }
        }

        /// <summary>
        /// Arithmetic mean of the atoms' coordinates; null for a null or empty list.
        /// </summary>
        private Point3d GetCenter(ArrayList v)
        {
            if (v != null && v.Count > 0)
            {
                Point3d center = new Point3d();
                for (int i = 0; i < v.Count; i++)
                {
                    Atom curAtom = (Atom) v[i];
                    center.Add(curAtom.Xyz);
                }
                center.Scale(1.0 / v.Count);
                return center;
            }
            return null;
        }
        /// <summary>
        /// Maps each ring to its average bond length captured before the walk, and doubles as the
        /// set of rings whose atoms get moved.
        /// </summary>
        [CleanupHint(CleanupHint.Hint.SetNull)]
        private Hashtable RingsToChange;

        /// <summary>
        /// Maps each atom of the fragment being walked to MOVED or NOT_MOVED_YET.
        /// </summary>
        [CleanupHint(CleanupHint.Hint.SetNull)]
	    private Hashtable atomProcessState;
	    public const int MOVED = 1;
	    public const int NOT_MOVED_YET = 0;
	}
}
