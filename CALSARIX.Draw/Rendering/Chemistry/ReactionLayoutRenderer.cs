/*
 * Lays out a reaction once, in a horizontal row, by moving the model objects themselves rather
 * than producing drawables. GetCanvasObjects walks reactants and then products, sliding one shared
 * x cursor to the right. Each fragment, or its whole fragment group, is translated to the cursor
 * and followed by a plus sign when one exists. When the walk reaches the first product, the
 * reagents are stacked above and below the arrow's start and the arrow is placed.
 * GetReagentSortedList splits the reagents into an above half and a below half and shrinks each
 * through ScaleReagent and ScaleReagentSketch, whose resize is gated by CanResizeMolecule. The
 * arrow's Layout flag gates ShouldRender and is cleared at the end.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Linq;

using CALSARIX.Draw.Chemistry;
using CALSARIX.Draw.Nodes;
using CALSARIX.Draw.Renderer.Preferences.TypeEditors;
using CALSARIX.Draw.Utils;

namespace CALSARIX.Draw.Rendering.Chemistry
{
    [EditorBrowsable(EditorBrowsableState.Never)]
    internal class ReactionLayoutRenderer : ObjectRenderer
    {
        /// <summary>
        /// Registers for reaction arrows; the arrow drives the placement of every member it
        /// references.
        /// </summary>
        public ReactionLayoutRenderer() : base(ReactionArrow.OTYPE)
        {
        }

        public override bool ShouldRender(Node node)
        {
            // True only while the arrow's Layout flag is set; GetCanvasObjects clears it, so the
            // layout runs once per request.
            return (node is ReactionArrow && (node as ReactionArrow).Layout);
        }

        /// <summary>
        /// Always returns an empty list, since the work is the side effect of translating fragments
        /// and plus signs and setting the arrow's coordinates. Member indexes below reactantCount
        /// are reactants and the rest are products, and the arrow goes in just before index
        /// reactantCount. Example with two reactants and one product: reactant 0, plus, reactant 1,
        /// reagents and arrow, product.
        /// </summary>
        public override List<CanvasObject> GetCanvasObjects(Node arrowObj)
        {
            var result = new List<CanvasObject>();
            var rxnArrow = (ReactionArrow)arrowObj;
            Fragment frag;
            var reactantCount = rxnArrow.ReactantCount;
            var productCount = rxnArrow.ProductCount;
            var frags = reactantCount + productCount;
            var reagentCount = rxnArrow.ReagentCount;
            var offset = new Point3d(0, 0);
            // AverageBondLength can be NaN or not positive; in that case the preferred standard
            // bond length scales all spacing instead.
            var bondLength = AverageBondLength;
            if (double.IsNaN(bondLength) || bondLength <= 0)
                bondLength = molRenderer.prefs.StandardBondLength;
            // This gap follows every fragment, plus sign and the arrow, and both the gap and the
            // default arrow length scale with bond length.
            var horizontalOffset = bondLength * prefs.RxnMemberHorizontalOffset;
            var arrowLength = bondLength * prefs.RxnArrowLength;
            // Index of the next plus sign to look up; it advances only when a plus sign is found.
            var plusIndex = 0;
            // Fragments already positioned. Grouped fragments and reagents are recorded here so
            // that a later member belonging to them is not moved a second time.
            var fragsOffset = new ArrayList();

            var rxnMemberIndex = 0;
            for (; rxnMemberIndex < frags; rxnMemberIndex++)
            {
                // Runs once, when the walk reaches the first product, so reagents and arrow sit
                // between reactants and products. With no products this index is never reached,
                // and the reagents are not placed.
                if (rxnMemberIndex == reactantCount)
                {
                    //additional spacing with Reagents if any.
                    if (reagentCount > 0)
                    {
                        var maxWidthOfReagentFragment = 0.0;

                        // Separate cursors for the stack above and the stack below, both starting
                        // at the arrow's start point. The upper stack moves in negative y and the
                        // lower one in positive y.
                        var leftUpOffSet = new Point3d(offset.x, offset.y);
                        var leftDownOffSet = new Point3d(offset.x, offset.y);
                        BoundingBox bbox = new BoundingBox();

                        var reagentFragsList = new Dictionary<Fragment, bool>();
                        var sortedReagentFragList =
                            GetReagentSortedList(reagentCount, rxnArrow);

                        // GetReagentSortedList builds this list with the above reagents first, in
                        // reverse index order, then the below ones. As a result, each stack grows
                        // outward from the arrow.
                        foreach (var reagentKeyValuePair in sortedReagentFragList)
                        {
                            var reagentFrag = reagentKeyValuePair.Key;
                            if (reagentFrag == null) continue;
                            if (reagentFrag != null)
                            {
                                // Text-only reagents, meaning a non-empty label with no atoms, get
                                // different spacing from drawn structures.
                                var isReagentTextWithNoAtoms = false;
                                var reagentText = reagentFrag.GetChild(ReagentText.OTYPE) as ReagentText;
                                if (reagentText != null && !string.IsNullOrEmpty(reagentText.Text) &&
                                    reagentFrag.AtomCount == 0)
                                    isReagentTextWithNoAtoms = true;
                                bbox = molRenderer.CalcFragmentCanvasBoundingBox(reagentFrag);

                                if (reagentKeyValuePair.Value)
                                {
                                    if (isReagentTextWithNoAtoms)
                                    {
                                        // Above the arrow, text no taller than 225 moves up by its
                                        // height plus one bond length of clearance; taller text
                                        // moves up by its height only.
                                        if (bbox.Height > 225)
                                        {
                                            leftUpOffSet.y +=
                                                (-bbox.Height);
                                        }
                                        else {
                                            leftUpOffSet.y +=
                                                (-bbox.Height - bondLength);
                                        }
                                    }
                                    else {
                                        // Structures shorter than 730 move up by their height;
                                        // taller ones move up by their height less 0.8 bond
                                        // length, so they sit slightly closer.
                                        if (bbox.Height < 730)
                                        {
                                            leftUpOffSet.y +=
                                                (-bbox.Height);
                                        }
                                        else {
                                            leftUpOffSet.y +=
                                                (-bbox.Height +
                                                 bondLength * (0.8));
                                        }
                                    }

                                    // Moves the reagent to the cursor and returns its width, which
                                    // may then stretch the arrow.
                                    maxWidthOfReagentFragment =
                                        molRenderer.TranslateFragmentCanvasBoundingBox(
                                            leftUpOffSet, reagentFrag, true);

                                    // For structures the cursor is set to this reagent's negated
                                    // height rather than accumulated, so the next reagent above
                                    // stacks from that value.
                                    if (!isReagentTextWithNoAtoms)
                                    {
                                        leftUpOffSet.y =
                                            (-bbox.Height);
                                    }
                                }
                                else {
                                    // Below the arrow mirrors the branch above with its own
                                    // thresholds. Text taller than 222 moves down by its height,
                                    // and shorter text by its height plus 1.1 bond lengths.
                                    // Structures under 600 move down by their height plus 0.8 bond
                                    // length, and taller ones by their height minus 0.8.
                                    if (isReagentTextWithNoAtoms)
                                    {
                                        if (bbox.Height > 222)
                                        {
                                            leftDownOffSet.y += bbox.Height;
                                        } else
                                        {
                                            leftDownOffSet.y +=
                                                (bbox.Height + bondLength * 1.1);
                                        }
                                    }
                                    else {
                                        if (bbox.Height < 600)
                                        {
                                            leftDownOffSet.y +=
                                                (bbox.Height + bondLength * (0.8));

                                        }
                                        else {
                                            leftDownOffSet.y +=
                                                (bbox.Height - bondLength * (0.8));
                                        }
                                    }

                                    maxWidthOfReagentFragment =
                                        molRenderer.TranslateFragmentCanvasBoundingBox(
                                            leftDownOffSet, reagentFrag, true);

                                    // As above, but structures reset the lower cursor to the
                                    // positive height of this reagent.
                                    if (!isReagentTextWithNoAtoms)
                                    {
                                        leftDownOffSet.y =
                                            (bbox.Height);
                                    }
                                }
                                // The arrow widens to the widest reagent, ignoring infinite
                                // widths. Example: bond length 1.5 and RxnArrowLength 3 give 4.5,
                                // and a reagent 6 wide makes the arrow 6 long.
                                if (!double.IsInfinity(maxWidthOfReagentFragment)
                                    && arrowLength < maxWidthOfReagentFragment)
                                {
                                    arrowLength =
                                        maxWidthOfReagentFragment;
                                }
                                // Marks the reagent as placed so the member loop will not move it
                                // again.
                                if (!fragsOffset.Contains(reagentFrag))
                                {
                                    fragsOffset.Add(reagentFrag);
                                }
                            }
                        }
                    }

                    // The arrow spans from the cursor to cursor plus arrowLength at the same y.
                    // The cursor then jumps past the arrow and one gap.
                    rxnArrow.StartCoordinate = offset;
                    rxnArrow.EndCoordinate = new Point3d(offset.x + arrowLength, offset.y);
                    offset.x += arrowLength;
                    offset.x += horizontalOffset;
                    // Product plus signs are looked up from index reactantCount onward; with no
                    // reactants plusIndex is left as it is.
                    plusIndex = (reactantCount > 0) ? (reactantCount) : plusIndex;
                }

                frag = rxnArrow.GetReactionComponent(rxnMemberIndex);
                // Members already placed as part of a group or as a reagent are skipped, adding
                // neither width nor a plus sign.
                if (!fragsOffset.Contains(frag))
                {
                    // A fragment inside a fragment group moves the whole group as one block. Every
                    // fragment of that group is marked as placed, so its later members are
                    // skipped.
                    var parentGrp = frag.GetParent(FragmentGroup.OTYPE) as FragmentGroup;
                    var maxWidthOfFragment = 0.0;
                    if (parentGrp != null)
                    {
                        var parentGrpFrags = parentGrp.GetChildrenOfType(Fragment.OTYPE);
                        if (parentGrpFrags != null)
                        {
                            foreach (Fragment childFrag in parentGrpFrags)
                                fragsOffset.Add(childFrag);

                            maxWidthOfFragment =
                                molRenderer.TranslateFragmenGroupCanvasBoundingBox(
                                    offset,
                                    parentGrp, true);
                        }
                    }
                    else {

                        maxWidthOfFragment =
                            molRenderer.TranslateFragmentCanvasBoundingBox(
                                offset, frag, true);
                        fragsOffset.Add(frag);

                    }
                    // The cursor advances by the placed width plus one gap; for example, width 3
                    // and gap 0.5 move x from 10 to 13.5.
                    offset.x += maxWidthOfFragment;
                    offset.x += horizontalOffset;
                    // A found plus sign is set at the cursor and takes 0.2 bond length plus
                    // another gap; if none is found, plusIndex stays where it is.
                    var plusSpacer = rxnArrow.GetReactionComponentPlus(plusIndex);

                    if (plusSpacer != null)
                    {
                        plusSpacer.Coordinate = offset;
                        offset.x += (bondLength * (0.2));
                        offset.x += horizontalOffset;
                        plusIndex++;
                    }
                }
            }

            // After the loop the index equals the reactant plus product count, so this matches
            // only when there are no products. The arrow then follows the last reactant, or sits
            // at the origin when the reaction is empty.
            if (rxnMemberIndex == reactantCount) //layout with no products.
            {
                rxnArrow.StartCoordinate = offset;
                rxnArrow.EndCoordinate = new Point3d(offset.x + arrowLength, offset.y);
            }
            // Clearing the flag stops ShouldRender from selecting this arrow again until the flag
            // is set anew.
            rxnArrow.Layout = false;
            return result;
        }

        /// <summary>
        /// Maps each reagent to true for above the arrow or false for below, scaling each one as it
        /// is read. The above half is numReagents/2 rounded away from zero: 3 reagents put indexes
        /// 0 and 1 above and index 2 below, and 1 reagent goes above. Zero reagents, or any
        /// exception such as Dictionary.Add rejecting a null or repeated reagent, yields an empty
        /// result, so no reagent is placed.
        /// </summary>
        private Dictionary<Fragment, bool> GetReagentSortedList(int numReagents,
            ReactionArrow rxnArrow)
        {
            var sortedReagents = new Dictionary<Fragment, bool>();
            try
            {
                var aboveReagents = new Dictionary<Fragment, bool>();
                var belowReagents = new Dictionary<Fragment, bool>();
                var divideByTwo = Convert.ToInt32(Math.Round(decimal.Divide(numReagents, 2), 0, MidpointRounding.AwayFromZero));
                for (var i = 0; i < numReagents; i++)
                {
                    var reagentFragment = rxnArrow.GetReagent(i);
                    ScaleReagent(reagentFragment);

                    if (i <= (divideByTwo - 1))
                    {
                        aboveReagents.Add(reagentFragment, true);
                    }
                    else
                    {
                        belowReagents.Add(reagentFragment, false);
                    }
                }
                // Reversing puts index 1 before index 0; since the first one placed sits nearest
                // the arrow, index 0 ends up outermost.
                if (aboveReagents.Count > 0)
                {
                    sortedReagents = sortedReagents
                        .Union(aboveReagents.Reverse()).Union(belowReagents)
                        .ToDictionary(keySelector: (kvp) => kvp.Key, elementSelector: (kvp) => kvp.Value);
                }
            }
            catch (Exception ex)
            {
                //Added this catch block with so that the sorting purposes would not get interfered. Scaling Reagents - NON CRITICAL code
                Log.Error(ex);
            }
            return sortedReagents;
        }

        /// <summary>
        /// Shrinks one reagent to 0.75 about its bounding box's left and bottom edges. A null
        /// reagent, or one that is its own Fragment parent, is left alone. Exceptions are logged
        /// and swallowed so the sorting goes on.
        /// </summary>
        private void ScaleReagent(Fragment reagentFragment)
        {
            if (reagentFragment == null)
                return;
            var fragBBox = reagentFragment.BBox;
            try
            {
                var xMin = reagentFragment.BBox.Left;
                var yMin = reagentFragment.BBox.Bottom;
                var fragScaleFactor = 0.75;
                var fragParent = reagentFragment.GetParent(Fragment.OTYPE);
                if (reagentFragment != fragParent)
                    ScaleReagentSketch(reagentFragment, xMin, yMin, fragScaleFactor);
                else
                    return;
            }
            catch (Exception ex)
            {
                //Added this catch block with so that the sorting purposes would not get interfered. Scaling Reagents - NON CRITICAL code
                Log.Error(ex);
            }
        }

        /// <summary>
        /// Passes Translate a per-text delta. The x delta moves a point to origin_x - s*(origin_x -
        /// x); for example, origin 0, x 10 and s 0.75 give a delta of -2.5, landing at 7.5. The y
        /// delta is origin_y + s*(origin_y - y) - y. Texts without an XYZ property are untouched.
        /// </summary>
        private void ScaleReagetText(Fragment reagentFragment, double origin_x, double origin_y, double scale_factor)
        {
            var fragChildrenReagentText = reagentFragment.GetChildrenOfType(ReagentText.OTYPE);
            if (fragChildrenReagentText != null)
            {
                foreach (ChemObject reagText in fragChildrenReagentText)
                {
                    var xyz = (Point3d)reagText.GetProperty(ChemGraphicsObject.XYZ);
                    if (xyz != null)
                    {
                        //Apply node scaling into the Reagent Text as well.
                        var newX = origin_x - (scale_factor * (origin_x - xyz.x)) - (xyz.x);
                        var newY = origin_y + (scale_factor * (origin_y - xyz.y)) - (xyz.y);
                        reagText.Translate(newX, newY);
                    }
                }
            }
        }

        /// <summary>
        /// Resizes only when CanResizeMolecule allows, using 0.65 instead of the given factor for
        /// more than 12 atoms. It then gives zero-sized atoms and Sgroups a label size from the
        /// possibly changed factor. Example: AtomLabelFontSize 10 and factor 0.75 give 75, and the
        /// size is never below 1.
        /// </summary>
        private void ScaleReagentSketch(Molecule molecule, double origin_x, double origin_y, double scale_factor)
        {
            if (CanResizeMolecule(molecule))
            {
                if (molecule.AtomCount > 12)
                {
                    scale_factor = 0.65;
                }
                molecule.Resize(origin_x, origin_y, scale_factor,scale_factor);
            }
            var atoms = new ArrayList();
            if (molecule is Fragment)
            {
                atoms = (molecule as Fragment).AtomsAll;
            }
            else
                atoms = molecule.GetChildrenOfType(Atom.OTYPE);
            if (atoms != null)
            {
                foreach (Atom atom in atoms)
                {
                    // The loop stops at the first atom that already has a size, so later atoms
                    // keep their size even if it is zero.
                    if (atom.Size != 0)
                        break;
                    atom.Size = Math.Max(1, (int)(prefs.AtomLabelFontSize * 10 * scale_factor));
                }
            }

            var lstSgroups = molecule.GetChildrenOfType(Sgroup.OTYPE);
            if (lstSgroups != null)
            {
                foreach (Sgroup sGroup in lstSgroups)
                {
                    if(sGroup.Size==0)
                        sGroup.Size = Math.Max(1, (int)(prefs.AtomLabelFontSize * 10 * scale_factor));
                }
            }

        }

        /// <summary>
        /// The first non-null atom that has bonds decides the result. It is false if that atom's
        /// first bond, rounded, is shorter than the rounded standard bond length, and true
        /// otherwise. A null molecule gives true, no atoms gives false, and atoms with no bonds
        /// give true.
        /// </summary>
        private bool CanResizeMolecule(Molecule molecule)
        {
            bool returnVal = true;
            if (molecule != null)
            {
                var atoms = molecule.GetChildrenOfType(Atom.OTYPE);
                if (atoms != null && atoms.Count > 0)
                {
                    foreach (Atom atom in atoms)
                    {
                        if (atom != null)
                        {
                            if (atom.BondCount > 0)
                            {
                                if ((Math.Round(atom.GetBond(0).Length(), 0) < Math.Round(prefs.StandardBondLength)))
                                {
                                    returnVal = false;
                                    break;
                                }
                                else
                                {
                                    returnVal = true;
                                    break;
                                }
                            }
                        }
                    }
                }
                else
                    returnVal = false;
            }
            return returnVal;
        }
    }
}
