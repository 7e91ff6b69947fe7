/*
 * Turns each Bond node into the canvas lines, polygons, circles and texts that draw it.
 * PreRenderHook first copies the marker preferences into fields. ShouldRender then decides from
 * sequence, leaving-group, terminal-group and pi-bond settings whether the bond is drawn at all,
 * and it can switch terminal groups between short and long form while doing so. GetCanvasObjects
 * picks the two end points, clips them against labels, adds an invisible selection polygon and
 * passes the bond to one Draw helper chosen by stereo type and drawn order. The helpers share
 * mutable fields (line_thickness, isCrossBond, isWrappingSequenceBond, appearsToBeCyclicBond) that
 * the caller sets before calling them. Several helpers reuse CanvasLine objects already stored for
 * the bond, and many newly created lines age up the bonds they cross so that those bonds are drawn
 * again.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

using CALSARIX.Draw.Chemistry;
using CALSARIX.Draw.Renderer.Preferences;
using CALSARIX.Draw.Utils;
using CALSARIX.Draw.Nodes;
using CALSARIX.Draw.Chemistry.IO;


namespace CALSARIX.Draw.Rendering.Chemistry
{
    /// <summary>
    /// This is a ChemObjectRenderer responsible for rendering chemical Bond objects.</summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    internal class BondRenderer : ObjectRenderer
    {
        /// <summary>
        /// Compared with Atom.Type at either end of a bond to pick out the sulfur case. It has an
        /// effect only while prefs.DisplaySulfurInCysSequence is on: such bonds inside cys sequence
        /// groups then stay visible, and their sulfur end is placed by GetSulfurInCysPos instead of
        /// at the group centre.
        /// </summary>
        private const int SulfurAtomType = 16;
   
        /// <summary>
        /// The base receives Bond.OTYPE. ShouldRender returns false for any node that is not a
        /// Bond, but GetCanvasObjects casts the node straight to Bond, so it expects only bonds.
        /// </summary>
        public BondRenderer() : base(Bond.OTYPE) 
        {
            
        }
        
        /// <summary>
        /// Pen width in the units given to CanvasObject.LineWidth. GetCanvasObjects overwrites it
        /// for each bond before any Draw helper runs, and every helper reads it. A helper called
        /// from anywhere else therefore uses the width of the last bond that GetCanvasObjects
        /// handled.
        /// </summary>
        private int line_thickness = 1;
        /// <summary>
        /// mode, bondmarkersixlarix and bondmarkerisis are raw copies of prefs that only
        /// PreRenderHook reads. The rest of the class reads only the four flags derived from them
        /// below.
        /// </summary>
        private ApplicationMode mode;
        private bool bondmarkersixlarix;
        private BondChangeMarkerMode bondmarkerisis;

        /// <summary>
        /// The first three flags each need Isis mode plus a different BondChangeMarkerMode value,
        /// so at most one of them is true at a time. drawallmarks can be true only when all three
        /// are false. All four keep the values from the last PreRenderHook call.
        /// </summary>
        private bool drawchangingmarkscolor;
        private bool drawchangingmarksThicker;
        private bool drawchangingmarks;
        private bool drawallmarks;

        /// <summary>
        /// Copies the marker preferences into fields that GetCanvasObjects, Draw, the wedge helpers
        /// and DrawBondRxnCenter read for every bond. A preference change only reaches those
        /// helpers after this hook runs again.
        /// </summary>
        public override void  PreRenderHook() 
        {
            base.PreRenderHook();
            mode = prefs.Mode;
            bondmarkersixlarix = prefs.BondChangeMarkerDisplay;
            bondmarkerisis = prefs.BondChangeMarkerDisplayISIS;
            // Example: Isis mode with HashMarks makes drawchangingmarks true and the colour and
            // thicker flags false. In Ixlarix mode all three are false, whatever
            // BondChangeMarkerDisplayISIS holds.
            drawchangingmarks = (mode == ApplicationMode.Isis) && (bondmarkerisis == BondChangeMarkerMode.HashMarks);
            drawchangingmarkscolor = (mode == ApplicationMode.Isis) && (bondmarkerisis == BondChangeMarkerMode.Color);
            drawchangingmarksThicker = (mode == ApplicationMode.Isis) && (bondmarkerisis == BondChangeMarkerMode.Thicker);
            // True in Ixlarix mode when BondChangeMarkerDisplay is set, or in Isis mode with
            // AllMarks. It widens which reaction statuses get the "#" marker and the centre
            // circle.
            drawallmarks = (mode == ApplicationMode.Ixlarix && bondmarkersixlarix) || (mode == ApplicationMode.Isis && bondmarkerisis == BondChangeMarkerMode.AllMarks);
        }

        /// <summary>
        /// Returns Color.Empty when the bond has no HighlightInfo parent. Otherwise it returns the
        /// highlight's own colour, or prefs.HighlightColor when that colour is Empty. Callers read
        /// Empty as "no override" and keep their base colour.
        /// </summary>
        private Color GetHighlightColor(Bond b)
        {
            var drawColor = Color.Empty;

            // Only a HighlightInfo that is a direct parent of the bond counts; highlights on the
            // atoms have no effect here.
            var hi = b.GetParent(HighlightInfo.OTYPE) as HighlightInfo;
            if (hi != null)
            {
                drawColor = hi.HighlightColor;
                if (drawColor == Color.Empty)
                {
                    drawColor = prefs.HighlightColor;
                }
            }

            return drawColor;
        }

        /// <summary>
        /// Decides visibility only; the drawing is done in GetCanvasObjects. The checks run in
        /// order and the first one that hides the bond returns false, so the terminal-group form
        /// changes further down happen only for bonds that passed the earlier checks. A non-Bond
        /// node, a bond missing an atom, and bonds hidden by sequence, leaving-group,
        /// terminal-group, internal-group or pi-bond settings all return false.
        /// </summary>
        public override bool ShouldRender(Node node)
        {
            var b = node as Bond;
            if (b == null) return false;

            // The sequence parent comes from the bond itself or, failing that, from its first
            // atom, so a bond counts as part of a sequence when either of them has one.
            ChemObject parentSequence = b.GetSequenceParent() ?? b.GetAtom(0).GetSequenceParent();

            // -- Sequence rendering rules --
            var mol = molRenderer.Molecule;
            // Sequence view is on when the molecule forces SequenceView, or when the molecule
            // leaves it at None and the user preference shows it without the temporary switch-off.
            // Any other molecule setting ignores the preference.
            if (mol.SequenceView == Molecule.SequenceViewEnum.SequenceView ||
               (mol.SequenceView == Molecule.SequenceViewEnum.None && prefs.ShowSequenceView && !prefs.TemporaryTurnOffSequenceView))
            {
                // Bonds that belong to a sequence are not drawn in sequence view. Before
                // returning, the terminal group at the bond's second atom may be put into short
                // form, as long as terminal group display is not Off.
                if (parentSequence != null)
                {
                    if (prefs.DisplayTerminalGroup != InternalTerminalGroupDisplay.Off)
                        CheckForChangeDirectionTerminalDisplay(b);

                    return false;
                }
                else
                {
                    // A bond outside any sequence is still hidden when its fragment holds a
                    // sequence, so only fragments without sequences keep their bonds in this view.
                    var frag = b.GetParent(Fragment.OTYPE) as Fragment;
                    if (frag != null && frag.HasSequence()) return false;
                }
            }

            var atom0 = b.GetAtom(0);
            var atom1 = b.GetAtom(1);

            // Every check below reads both atoms, so a bond with a missing atom is hidden here.
            if (atom0 == null || atom1 == null) return false;

            // -- Original rendering rules --

            // -- Sequence --

            var sg0 = atom0.GetContractedSuperParent();
            var sg1 = atom1.GetContractedSuperParent();
            // sg0 and sg1 are the contracted groups of the two atoms, or null. bondInCysSeq marks
            // a bond with a sulfur end where both ends lie in cys sequence groups. It keeps the
            // bond from being hidden inside the contracted abbreviation and sends it through the
            // group checks below even when the bond has no contracted parent of its own.
            bool bondInCysSeq = false;

            if (prefs.DisplaySulfurInCysSequence)
            {
                if (sg0 != null && sg0.IsCysSequence && sg1 != null && sg1.IsCysSequence)
                {
                    if (atom0.Type == SulfurAtomType || atom1.Type == SulfurAtomType)
                        bondInCysSeq = true;
                }
            }

            // A bond inside a contracted abbreviation is hidden only when it is not the connecting
            // bond and both end atoms are inside the contracted abbreviation as well. For example,
            // a bond from a contracted group out to a plain atom still passes.
            if (Sgroup.BondInContractedAbbrev(b) && !Sgroup.IsConnectingBond(b) && !bondInCysSeq)
            {
                if (Sgroup.ObjectInContractedAbbrev(atom0, prefs.DisplaySulfurInCysSequence) && Sgroup.ObjectInContractedAbbrev(atom1, prefs.DisplaySulfurInCysSequence))
                    return false;
            }

            // NOTE: Rather than remove the Pi/dotted bonds from the molecule, we just toggle
            // their view on or off so that ScalBackup works as expected.
            if (prefs.PiBondRendering == PiBondRenderingMode.Radicals)
            {
                // In Radicals mode INORGANIC ring bonds are not drawn at all; in DottedBonds mode
                // GetCanvasObjects draws them dotted.
                if (b.Ring_Bond_Type == Bond.RingBondTypeEnum.INORGANIC)
                {
                    return false;
                }
            }

            // sg_leavingGroup is the bond's own contracted group. The rules in the following block
            // apply only when that group exists or the bond is a cys sulfur bond.
            var sg_leavingGroup = b.GetContractedSuperParent();

            if (sg_leavingGroup != null || bondInCysSeq)
            {
                // With leaving-group display off, a bond whose either end sits in a group of
                // SuperatomClass "LGRP" is hidden.
                if (!prefs.LeavingGroupDisplay)
                {
                    if (sg0 != null && sg0.SuperatomClass.Equals("LGRP")) return false;
                    if (sg1 != null && sg1.SuperatomClass.Equals("LGRP")) return false;
                }

                // DisplayTerminalGroupLocal hides bonds into terminal groups entirely. The global
                // DisplayTerminalGroup option below only changes the form in which the terminal
                // group is shown.
                if (prefs.DisplayTerminalGroupLocal)
                {
                    if (sg0 != null && sg0.IsTerminalGroup()) return false;
                    if (sg1 != null && sg1.IsTerminalGroup()) return false;
                }

                // This changes the terminal group's form during a visibility check. ShortForm
                // applies when it is the option, or when the option is Off and local display is
                // off; LongForm applies only for LongForm. The second atom's group is tried first,
                // and the first atom's group is used only when the second is not a terminal group.
                var option = prefs.DisplayTerminalGroup;
                if (option == InternalTerminalGroupDisplay.ShortForm || (option == InternalTerminalGroupDisplay.Off && !prefs.DisplayTerminalGroupLocal))
                {
                    if (sg1 != null && sg1.IsTerminalGroup()) sg1.TerminalShortForm();
                    else if (sg0 != null && sg0.IsTerminalGroup()) sg0.TerminalShortForm();
                }
                else if (option == InternalTerminalGroupDisplay.LongForm)
                {
                    if (sg1 != null && sg1.IsTerminalGroup()) sg1.TerminalLongForm();
                    else if (sg0 != null && sg0.IsTerminalGroup()) sg0.TerminalLongForm();
                }

                // HideAll passes false to IsInternalLeavingGroup and HideHydrogenOnly passes true,
                // so each mode hides only the groups that call accepts for its argument. Both
                // blocks are checked separately, but only one can match a given setting.
                if (prefs.DisplayInternalGroup == InternalGroupDisplayMode.HideAll)
                {
                    if (sg0 != null && sg0.IsInternalLeavingGroup(false)) return false;
                    if (sg1 != null && sg1.IsInternalLeavingGroup(false)) return false;
                }
                if (prefs.DisplayInternalGroup == InternalGroupDisplayMode.HideHydrogenOnly)
                {
                    if (sg0 != null && sg0.IsInternalLeavingGroup(true)) return false;
                    if (sg1 != null && sg1.IsInternalLeavingGroup(true)) return false;
                }

                // A bond is cyclic only when it also wraps, so cyclicBond implies crossSeq. The
                // two preference checks therefore hide separate cases: plain wrapping bonds
                // through ShowSequenceWrappingBond and cyclic ones through ShowSequenceCyclicBond.
                var crossSeq = Sgroup.IsWrappingSequenceBondContracted(b, AverageBondLength, 0);
                var cyclicBond = crossSeq && Sgroup.AppearsToBeCyclicBond(b);

                if (prefs.ShowSequenceWrappingBond == false && crossSeq && !cyclicBond)
                {
                    return false;
                }

                if (prefs.ShowSequenceCyclicBond == false && cyclicBond)
                {
                    return false;
                }
            }

            // Any bond not filtered above is drawn, including bonds with no contracted group at
            // all.
            return true;

        }

        /// <summary>
        /// Looks only at the bond's second atom: if that atom sits in a contracted terminal group,
        /// the group is put into short form. Exceptions from the model are logged and swallowed, so
        /// ShouldRender goes on to return false as before.
        /// </summary>
        private void CheckForChangeDirectionTerminalDisplay(Bond b) 
        {
            if (b == null)
                return;
            try
            {
                Atom atomB = b.GetAtom(1);
                if (atomB == null)
                    return;
                var sg1 = atomB.GetContractedSuperParent();
                if (sg1 != null)
                {
                    if (sg1.IsTerminalGroup())
                    {
                        sg1.TerminalShortForm();
                    }
                }
            }
            catch (Exception e) 
            {
                Log.Error(e);
            }
        }

        /// <summary>
        /// Builds every canvas object for one bond, in a fixed order. It sets thickness and colour,
        /// adds inorganic spokes, chooses the end points (atom, group or cys sulfur position),
        /// recomputes the shared cross, wrap and cyclic flags, clips the ends against visible
        /// labels and settles the drawn order. Then it adds the invisible selection polygon, draws
        /// the bond body, and finally adds labels, reaction marks, the R-group mark and the
        /// stereo-care mark. Early returns hand back what has been collected so far, which can
        /// already include spokes and the selection polygon.
        /// </summary>
        public override List<CanvasObject> GetCanvasObjects(Node node)
        {
            var canvasObjects = new List<CanvasObject>();
            var bond = (Bond) node;
            Atom atom0 = bond.GetAtom(0);
            Atom atom1 = bond.GetAtom(1);
            // A bond missing an atom is destroyed here, which changes the model during rendering,
            // and an empty list is returned.
            if (atom0 == null || atom1 == null)
            {
                // This should not happen, but it is a faiuler recovery step for it.
                bond.Destroy();
                return canvasObjects;
            }

            // Get the line thickness
            line_thickness = bond.PenWidth;
            // A PenWidth below 1 falls back to the preference times ten, truncated:
            // BondLineThickness 0.25 gives (int)2.5 = 2. The thicker reaction mode below
            // multiplies this by five, giving 10.
            if (line_thickness < 1) line_thickness = (int) (prefs.BondLineThickness*10);

            // Heuristicly validate the atoms
            molRenderer.ValidateFoundationObjectByRendererClass(atom0, typeof (AtomRenderer));
            molRenderer.ValidateFoundationObjectByRendererClass(atom1, typeof (AtomRenderer));

            // Ring encirclment
            Bond.RingBondTypeEnum ringBondType = bond.Ring_Bond_Type;

            // Colour priority, with later steps winning: bond PenColor, else a ring-bond colour
            // shared by all of a ring atom's bonds, else the foreground preference. Then come a
            // highlight colour, then red for changed reaction centres in Color marker mode, and
            // finally red for attachment-point bonds. Example: no pen colour, atom0 a ring atom
            // whose bonds are all blue, no highlight gives blue.
            Color baseColor = bond.PenColor;
            if (baseColor == Color.Empty)
            {
                // When either end is a ring atom (atom0 is preferred), its bonds go to
                // GetRingBondColor, which returns Empty unless all of them share one non-empty pen
                // colour.
                if (atom0.Ring_Atom || atom1.Ring_Atom)
                {
                    Atom atom = atom0.Ring_Atom ? atom0 : atom1;
                    baseColor = GetRingBondColor(atom.GetChildrenOfType(Bond.OTYPE));
                }
            }
            if (baseColor == Color.Empty)
            {
                // Read through molRenderer.prefs rather than this renderer's prefs field.
                baseColor = molRenderer.prefs.ForeColor;
            }

            var drawColor = this.GetHighlightColor(bond);
            if (drawColor != Color.Empty) baseColor = drawColor;

            // rxnStatus is reused at the end to decide on the reaction centre marks.
            int rxnStatus = bond.ReactingCenterStatus;
            // Statuses 0 and 2 never get the red colour or the thicker pen. Any other value,
            // negatives included, gets them when the matching Isis marker mode is on.
            if (drawchangingmarkscolor && rxnStatus != 0 && rxnStatus != 2) baseColor = Color.Red;
            bool thick = (drawchangingmarksThicker && rxnStatus != 0 && rxnStatus != 2);
            // thick is also passed to DrawSolidWedge.
            if (thick) line_thickness *= 5;
            if (bond.AttachmentPoint) baseColor = Color.Red;

            // Inorganic spokes are drawn first. DrawInorganicBond goes through Draw, which
            // overwrites isCrossBond, isWrappingSequenceBond and appearsToBeCyclicBond. Those
            // flags are recomputed for this bond further down, so this call has to stay ahead of
            // that recomputation.
            canvasObjects.AddRange(this.DrawInorganicBond(bond, atom0, atom1, baseColor));

            // -- Check if expanded sequence

            Point3d p0 = null;
            Point3d p1 = null;
            List<CanvasObject> cobs0, cobs1;

            // End points default to the atom positions. Inside a contracted group, the group's
            // DataCoord and canvas objects stand in for the atom, so the bond runs to the group
            // label. The leaving-group visibility rules from ShouldRender are repeated here and
            // return the list built so far.
            var sg_leavingGroup = bond.GetContractedSuperParent();
            var sg0 = atom0.GetContractedSuperParent();
            var sg1 = atom1.GetContractedSuperParent();

            if (sg_leavingGroup != null)
            {
                if (!prefs.LeavingGroupDisplay)
                {
                    if (sg0 != null && sg0.SuperatomClass.Equals("LGRP")) return canvasObjects;
                    if (sg1 != null && sg1.SuperatomClass.Equals("LGRP")) return canvasObjects;
                }

                if (prefs.DisplayTerminalGroupLocal)
                {
                    if (sg0 != null && sg0.IsTerminalGroup()) return canvasObjects;
                    if (sg1 != null && sg1.IsTerminalGroup()) return canvasObjects;
                }

                if (prefs.DisplayInternalGroup == InternalGroupDisplayMode.HideAll)
                {
                    if (sg0 != null && sg0.IsInternalLeavingGroup(false)) return canvasObjects;
                    if (sg1 != null && sg1.IsInternalLeavingGroup(false)) return canvasObjects;
                }

                if (prefs.DisplayInternalGroup == InternalGroupDisplayMode.HideHydrogenOnly)
                {
                    if (sg0 != null && sg0.IsInternalLeavingGroup(true)) return canvasObjects;
                    if (sg1 != null && sg1.IsInternalLeavingGroup(true)) return canvasObjects;
                }

                if (sg0 != null)
                {
                    molRenderer.ValidateFoundationObject(sg0);
                    p0 = sg0.DataCoord;
                    cobs0 = GetCanvasObjectsForNode(sg0);
                    // In a cys sequence group with sulfur display on, a sulfur end keeps its own
                    // canvas objects for clipping and takes its position from GetSulfurInCysPos
                    // instead of the group centre.
                    if (prefs.DisplaySulfurInCysSequence && atom0.Type == SulfurAtomType && sg0.IsCysSequence)
                    {
                        molRenderer.ValidateFoundationObject(atom0);
                        p0 = molRenderer.GetSulfurInCysPos(sg0, atom0);
                        cobs0 = GetCanvasObjectsForNode(atom0);
                    }
                }
                else
                {
                    p0 = atom0.Xyz;
                    cobs0 = GetCanvasObjectsForNode(atom0);
                }
                if (sg1 != null)
                {
                    molRenderer.ValidateFoundationObject(sg1);
                    p1 = sg1.DataCoord;
                    cobs1 = GetCanvasObjectsForNode(sg1);
                    if (prefs.DisplaySulfurInCysSequence && atom1.Type == SulfurAtomType && sg1.IsCysSequence)
                    {
                        molRenderer.ValidateFoundationObject(atom1);
                        p1 = molRenderer.GetSulfurInCysPos(sg1, atom1);
                        cobs1 = GetCanvasObjectsForNode(atom1);
                    }
                }
                else
                {
                    p1 = atom1.Xyz;
                    cobs1 = GetCanvasObjectsForNode(atom1);
                }
            }
            else
            {
                // Without a contracted bond group, the atoms' own positions and canvas objects are
                // used even when the atoms sit in contracted groups; sg0 and sg1 still feed the
                // checks below.
                p0 = atom0.Xyz;
                cobs0 = GetCanvasObjectsForNode(atom0);
                p1 = atom1.Xyz;
                cobs1 = GetCanvasObjectsForNode(atom1);
            }

            // cysSeqBond means both ends are inside the same cys sequence group and one end is
            // sulfur. The other end is placed at that group's DataCoord and the sulfur end at
            // GetSulfurInCysPos for the group, replacing the choices above. The condition
            // guarantees that sg0 and sg1 are non-null and equal.
            bool cysSeqBond = false;
            if (prefs.DisplaySulfurInCysSequence)
            {
                if (sg0 != null && sg0.IsCysSequence && sg1 != null && sg1.IsCysSequence && sg0 == sg1)
                {
                    if (atom0.Type == SulfurAtomType || atom1.Type == SulfurAtomType)
                        cysSeqBond = true;
                }
            }

            if (cysSeqBond)
            {
                if (atom0.Type == SulfurAtomType)
                {
                    molRenderer.ValidateFoundationObject(sg1);
                    p1 = sg1.DataCoord;
                    cobs1 = GetCanvasObjectsForNode(sg1);
                    p0 = molRenderer.GetSulfurInCysPos(sg1, atom0);
                }
                else
                {
                    molRenderer.ValidateFoundationObject(sg0);
                    p0 = sg0.DataCoord;
                    cobs0 = GetCanvasObjectsForNode(sg0);
                    p1 = molRenderer.GetSulfurInCysPos(sg0, atom1);
                }
            }

            // DataCoord or GetSulfurInCysPos can yield null. Nothing more is drawn then, but
            // spokes already collected are returned.
            if (p0 == null || p1 == null) return canvasObjects;

            // The three shared flags are reset and recomputed here for this bond, after
            // DrawInorganicBond has used them for its spokes.
            isCrossBond = false;

            // A cross-sequence bond counts as a cross bond only when its ends are nearly level
            // (IsHorizontal, |dy| < 20). A sulfur bond in a cys sequence group is never treated as
            // one, so it draws as an ordinary line.
            isCrossBond = Sgroup.IsCrossSequenceBondContracted(bond) && IsHorizontal(p0, p1);
            if (isCrossBond && prefs.DisplaySulfurInCysSequence && sg_leavingGroup != null && sg_leavingGroup.IsCysSequence)
            {
                if (bond.GetAtom(0).Type == SulfurAtomType || bond.GetAtom(1).Type == SulfurAtomType)
                    isCrossBond = false;
            }

            appearsToBeCyclicBond = false;

            // These flags are read later by the selection polygon code and by DrawSingleBond, so
            // they must be set before either of them runs.
            isWrappingSequenceBond = Sgroup.IsWrappingSequenceBondContracted(bond, this.AverageBondLength, 0);
            if (isWrappingSequenceBond)
            {
                appearsToBeCyclicBond = Sgroup.AppearsToBeCyclicBond(bond);
            }

            // For a bond in an abbreviation whose left and right attachments both have ends more
            // than 1/40 of the average bond length apart in y, the wrapping and cyclic shapes are
            // dropped and the bond draws straight. Only both sides together cancel the shape; one
            // irregular side keeps it.
            var sg = bond.GetAbbrevSgroupParent();
            if (sg != null && isWrappingSequenceBond)
            {
                var leftIrregular = IsYDifferentOnLeftAttachment(sg);
                var rightIrregular = IsYDifferentOnRightAttachment(sg);

                if (leftIrregular && rightIrregular)
                {
                    isWrappingSequenceBond = false;
                    appearsToBeCyclicBond = false;
                }
            }

            // Clipping moves an end point off a visible label, and it works on a new Point3d made
            // from each end rather than on the object returned by Xyz or DataCoord. A cross bond
            // is clipped along a vertical probe one average bond length in +y from its own end,
            // not toward the other end.
            if (isCrossBond)
            {
                if (molRenderer.HasVisibleObjects(cobs0))
                {
                    p0 = new Point3d(p0);
                    molRenderer.ClipLineToCanvasText(cobs0, p0, new Point3d(p0.x, p0.y + this.AverageBondLength), prefs.TextBorder * Canvas.OBJECTUNITSPERINCH / 3);
                }
                if (molRenderer.HasVisibleObjects(cobs1))
                {
                    p1 = new Point3d(p1);
                    molRenderer.ClipLineToCanvasText(cobs1, p1, new Point3d(p1.x, p1.y + this.AverageBondLength), prefs.TextBorder * Canvas.OBJECTUNITSPERINCH / 3);
                }
            }
            else if (isWrappingSequenceBond)
            {
                // left_to_right is true when p0 lies to the right of p1, and each end is then
                // probed horizontally away from the other. Example: p0.x = 10 and p1.x = 2 give
                // probes at 10 + L and 2 - L, where L is the average bond length.
                var left_to_right = p0.x > p1.x;

                if (molRenderer.HasVisibleObjects(cobs0))
                {
                    p0 = new Point3d(p0);
                    molRenderer.ClipLineToCanvasText(cobs0, p0, new Point3d(left_to_right ? p0.x + this.AverageBondLength : p0.x - this.AverageBondLength, p0.y), prefs.TextBorder * Canvas.OBJECTUNITSPERINCH / 3);
                }
                if (molRenderer.HasVisibleObjects(cobs1))
                {
                    p1 = new Point3d(p1);
                    molRenderer.ClipLineToCanvasText(cobs1, p1, new Point3d(left_to_right ? p1.x - this.AverageBondLength : p1.x + this.AverageBondLength, p1.y), prefs.TextBorder * Canvas.OBJECTUNITSPERINCH / 3);
                }
            }
            else
            {
                // Ordinary bonds clip toward the other end. Labels made only of atom numbers,
                // mapping numbers or attachment marks do not count here (see
                // HasVisibleNonAAMObjects). p1 is clipped toward p0 after p0 may already have
                // moved.
                if (HasVisibleNonAAMObjects(cobs0))
                {
                    // The margin is the atom's MarginWidth converted from sketch units when it is
                    // positive, else a third of TextBorder converted to object units.
                    double b0 = atom0.MarginWidth > 0 ? (double)atom0.MarginWidth / SkcWriter.SKETCH_UNITS_PER_OBJECT_UNIT : prefs.TextBorder * Canvas.OBJECTUNITSPERINCH / 3;
                    p0 = new Point3d(p0);
                    molRenderer.ClipLineToCanvasText(cobs0, p0, p1, b0);
                }
                if (HasVisibleNonAAMObjects(cobs1))
                {
                    double b0 = atom1.MarginWidth > 0 ? (double)atom1.MarginWidth / SkcWriter.SKETCH_UNITS_PER_OBJECT_UNIT : prefs.TextBorder * Canvas.OBJECTUNITSPERINCH / 3;
                    p1 = new Point3d(p1);
                    molRenderer.ClipLineToCanvasText(cobs1, p1, p0, b0);
                }

                // A bond whose clipped ends meet stops here, with no selection polygon, body or
                // markers; only spokes collected earlier are returned.
                if (p0.Equals(p1)) return canvasObjects;
            }

            // Find Aromatic circle
            Bond.BondTypeEnum order = bond.Order;
            // With aromatic ring circles on, a bond flagged aromatic, or any non-single bond whose
            // Ring parent is aromatic, is drawn as single. Only the drawn order changes:
            // bond.Order is untouched, and the selection polygon below still reads bond.Order.
            if (prefs.AromaticRingCircles && order != Bond.BondTypeEnum.SINGLE)
            {
                if (bond.Prop_Aromatic)
                {
                    order = Bond.BondTypeEnum.SINGLE;
                }
                else
                {
                    var bondRingParent = (Ring)bond.GetParent(Ring.OTYPE);
                    if (bondRingParent != null && bondRingParent.PropAromatic)
                    {
                        order = Bond.BondTypeEnum.SINGLE;
                    }
                }
            }
            // GetRingBondOrder can still override the drawn order for bonds whose parent is a ring
            // atom.
            order = GetRingBondOrder(bond, order);

            //Add in the highlight first so that it goes at the bottom of the layers.
            if (this.AssociatedUI == true)
            {
                //Add in an invisible polygon so that we can hitshape and select
                CanvasPolygon cp = null;
                // An existing polygon among the bond's current canvas objects is reused. Only a
                // newly made polygon is added to the list, and a reused one has its points cleared
                // before the new outline is added.
                List<CanvasObject> bondCanObjs = GetCanvasObjectsForNode(bond);
                if (bondCanObjs != null)
                {
                    foreach (CanvasObject co in bondCanObjs)
                    {
                        if (co is CanvasPolygon)
                        {
                            cp = (CanvasPolygon)co;
                            break;
                        }
                    }
                }

                if (cp == null)
                {
                    // Made with an Empty first colour and the renderer's contrasting colour; it is
                    // hidden below and serves only for picking.
                    cp = new CanvasPolygon(Color.Empty, molRenderer.ContrastingColor);
                    canvasObjects.Add(cp);
                }

                // Clearing the points matters for a reused polygon, since AddPoint below appends
                // to whatever it already holds.
                cp.Points = null;

                // x0 caps the length used for the double-bond pick width. With an average of 1.0,
                // a bond of 1.5 uses 1.0 and a bond of 1.05 uses 1.05.
                double x0 = (bond.Length() > AverageBondLength * 1.1) ? AverageBondLength : bond.Length();

                // nm is a normal of length HighlightBorder × average bond length. When Order casts
                // to an int above 1 and HighlightBorder is below DoubleBondWidth, nm widens to
                // (DoubleBondWidth + 0.05) × x0; for example DoubleBondWidth 0.18 and x0 1.0 give
                // 0.23.
                Point3d nm = Point3d.NormalToLine(p0.x, p0.y, p1.x, p1.y, prefs.HighlightBorder * AverageBondLength);

                // Add to make easier to pick double bond highlight
                if (((int)bond.Order > 1) && (prefs.HighlightBorder < prefs.DoubleBondWidth)) nm = Point3d.NormalToLine(p0.x, p0.y, p1.x, p1.y, (prefs.DoubleBondWidth + 0.05) * x0);

                // Reference length for the sequence shapes: the fragment's mode bond length, else
                // the molecule's, else the renderer's average.
                double mol_bond_length;
                if (bond.Fragment != null)
                {
                    mol_bond_length = bond.Fragment.ModeBondLength;
                }
                else if (bond.Molecule != null)
                {
                    mol_bond_length = bond.Molecule.ModeBondLength;
                }
                else
                {
                    mol_bond_length = AverageBondLength;
                }

                // Cross bond outline: a rectangle from p0.x to p1.x between the heights bch + nm.y
                // and och - nm.y. txtHeight is twelve times the label size in points (the
                // abbreviation's size, else the first atom's size, else the font preference). Each
                // height lies that far plus 0.4 mode bond lengths lower in y than its own end.
                if (isCrossBond && bond.Order == Bond.BondTypeEnum.SINGLE && bond.Stereo == Bond.StereoBondTypeEnum.Empty)
                {
                    double txtHeight = 0;
                    Sgroup innerHigh = bond.GetAbbrevSgroupParent();
                    if (innerHigh != null)
                    {
                        txtHeight = ((innerHigh.Size != 0 ? innerHigh.Size * SkcWriter.POINTS_PER_OBJECT_UNIT : prefs.AtomLabelFontSize) * 12);
                    }
                    else
                    {
                        txtHeight = (((((Atom)bond.Atoms[0])).Size != 0 ? ((Atom)bond.Atoms[0]).Size * SkcWriter.POINTS_PER_OBJECT_UNIT : prefs.AtomLabelFontSize) * 12);
                    }

                    double bch = p0.y - txtHeight - mol_bond_length * 0.4;
                    double och = p1.y - txtHeight - mol_bond_length * 0.4;

                    cp.AddPoint(p0.x, (bch + nm.y));
                    cp.AddPoint(p0.x, (och - nm.y));
                    cp.AddPoint(p1.x, (och - nm.y));
                    cp.AddPoint(p1.x, (bch + nm.y));
                }
                else if (isWrappingSequenceBond && bond.Order == Bond.BondTypeEnum.SINGLE && bond.Stereo == Bond.StereoBondTypeEnum.Empty)
                {
                    // Wrapping outline covers the middle run of the path DrawSingleBond draws,
                    // from c1 to c2, padded by nm. c0 and c3 are half a bond length in from left
                    // and right (0.7 on the right when cyclic), and the run is raised by vx: 0.3
                    // of the ends' height difference, or half a bond length when cyclic. Example:
                    // left (0,0), right (100,10), length 20 give vx 3, c1 (10,3) and c2 (90,3).
                    bool left_to_right = p0.x > p1.x;

                    Point3d left = left_to_right ? new Point3d(p0) : new Point3d(p1);
                    Point3d right = left_to_right ? new Point3d(p1) : new Point3d(p0);

                    double vx = (left.y > right.y) ? (left.y - right.y) * 0.3 : ((right.y - left.y) * 0.3);
                    vx = appearsToBeCyclicBond ? mol_bond_length * 0.5 : vx;
                    double hexsize = mol_bond_length * 0.5;
                    double hexsize2 = appearsToBeCyclicBond ? mol_bond_length * 0.7 : hexsize;

                    // Hexagon points
                    Point3d c0 = new Point3d(left.x + hexsize, left.y);
                    Point3d c3 = new Point3d(right.x - hexsize2, right.y);

                    Point3d c1 = new Point3d(c0.x, c0.y + vx);
                    Point3d c2 = new Point3d(c3.x, c0.y + vx);
                    cp.AddPoint(c2.x - nm.x, c2.y - nm.y);
                    cp.AddPoint(c1.x + nm.x, c1.y - nm.y);
                    cp.AddPoint(c1.x + nm.x, c1.y + nm.y);
                    cp.AddPoint(c2.x - nm.x, c2.y + nm.y);
                }
                else
                {
                    // Ordinary outline: a parallelogram offset by ±nm around the segment from p0
                    // to p1.
                    cp.AddPoint((p0.x + nm.x), (p0.y + nm.y));
                    cp.AddPoint((p1.x + nm.x), (p1.y + nm.y));
                    cp.AddPoint((p1.x - nm.x), (p1.y - nm.y));
                    cp.AddPoint((p0.x - nm.x), (p0.y - nm.y));
                }
                // The polygon is invisible and sits on BOND_LAYER, under the objects added after
                // it.
                cp.SelectMarkStyle = 3;
                cp.Visible = false;
                cp.CanvasLayer = MoleculeRenderer.BOND_LAYER;
            }

            // Plain horizontal bonds between two sequence abbreviations of the same sequence are
            // not drawn while ShowSequenceBond is off. This return comes after a new selection
            // polygon has been added, so the bond can still be picked. Cyclic and cross-sequence
            // bonds are kept.
            if (!molRenderer.Preferences.ShowSequenceBond && sg_leavingGroup != null && sg0 != null && sg1 != null && sg0.IsSequenceAbbreviation() && sg1.IsSequenceAbbreviation())
            {
                if (!appearsToBeCyclicBond && IsHorizontal(p0, p1) && !Sgroup.IsCrossSequenceBondContracted(bond) && !Sequence.IsDifferentSequence(sg0, sg1))
                    return canvasObjects;
            }

            // Body choice: dotted for INORGANIC in DottedBonds mode, else by stereo type, else by
            // drawn order. A stereo value other than the four handled, or an order outside the
            // listed ones, leaves bondObjects null, and only labels and markers follow.
            List<CanvasObject> bondObjects = null;
            Bond.StereoBondTypeEnum stereo = bond.Stereo;
            if (ringBondType == Bond.RingBondTypeEnum.INORGANIC && prefs.PiBondRendering == PiBondRenderingMode.DottedBonds)
            {
                bondObjects = this.DrawDottedBond(bond, p0, p1, baseColor);
            }
            else if (stereo != Bond.StereoBondTypeEnum.Empty)
            {
                // UP draws a solid wedge unless AltStereoDisplay asks for the rectangular form.
                // DOWN likewise chooses between the hashed wedge and the dash form.
                if (stereo == Bond.StereoBondTypeEnum.UP)
                {
                    if (bond.AltStereoDisplay)
                    {
                        bondObjects = this.DrawAlternateUpBond(bond, p0, p1, baseColor);
                    }
                    else
                    {
                        bondObjects = this.DrawSolidWedge(bond, p0, p1, baseColor, thick);
                    }
                }
                else if (stereo == Bond.StereoBondTypeEnum.DOWN)
                {
                    if (bond.AltStereoDisplay)
                    {
                        bondObjects = this.DrawAlternateDownBond(bond, p0, p1, baseColor);
                    }
                    else
                    {
                        bondObjects = this.DrawDashedWedge(bond, p0, p1, baseColor);
                    }
                }
                else if (stereo == Bond.StereoBondTypeEnum.EITHER)
                {
                    bondObjects = this.DrawZigZagWedge(bond, p0, p1, baseColor);
                }
                else if (stereo == Bond.StereoBondTypeEnum.DOUBLE_EITHER)
                {
                    bondObjects = this.DrawDoubleEitherWedge(bond, p0, p1, baseColor);
                }
            }
            else
            {
                //  Cover for a condition when the bond has a zero-order markup for all the attached
                //  Atom/Sgroup to form haptic or multiendpoint bonds.
                ArrayList atomParents = atom0.MultiEndAtomAllParents;
                // For each multi-end parent of atom0 that is also a parent of atom1, a parent with
                // two atoms marks the bond haptic and one with more than two marks it coordinate.
                // When both occur, coordinate wins.
                bool coor = false, haptic = false;
                if (atomParents != null)
                {
                    foreach (Atom ap in atomParents)
                    {
                        if (atom1.HasParent(ap))
                        {
                            if (ap.AtomCount == 2)
                                haptic = true;
                            else if (ap.AtomCount > 2)
                                coor = true;
                        }
                    }
                    if (coor && haptic)
                        haptic = false;
                }

                // These two cases only apply with HapticBondDisplay on: coordinate draws as a
                // single line, haptic as a double bond whose second line may be dotted. They take
                // precedence over the order, so a double-order haptic bond is drawn with the
                // haptic style.
                if (prefs.HapticBondDisplay && coor)
                {
                    bondObjects = DrawSingleBond(bond, p0, p1, baseColor, order);
                }
                else if (prefs.HapticBondDisplay && haptic)
                {
                    bondObjects = DrawDoubleBond(bond, p0, p1, baseColor, order, true);
                }
                else if (order == Bond.BondTypeEnum.SINGLE || order == Bond.BondTypeEnum.ANY)
                {
                    bondObjects = this.DrawSingleBond(bond, p0, p1, baseColor, order);
                }
                else if (order == Bond.BondTypeEnum.DOUBLE || 
                    order == Bond.BondTypeEnum.AROMATIC || 
                    order == Bond.BondTypeEnum.DOUBLE_OR_AROMATIC ||
                    order == Bond.BondTypeEnum.SINGLE_OR_AROMATIC ||
                    order == Bond.BondTypeEnum.SINGLE_OR_DOUBLE )
                {
                    bondObjects = this.DrawDoubleBond(bond, p0, p1, baseColor, order);
                    // Only the first returned object is set smooth. DrawDoubleBond returns at
                    // least one object on every path, so index 0 exists.
                    bondObjects[0].smooth = true;
                }
                else if (order == Bond.BondTypeEnum.TRIPLE || order == Bond.BondTypeEnum.DOUBLE_OR_TRIPLE)
                {
                    bondObjects = this.DrawTripleBond(bond, p0, p1, baseColor, order);
                }
                else if (order == Bond.BondTypeEnum.COORDINATION_BOND || order == Bond.BondTypeEnum.HYDROGEN_BOND)
                {
                    // Coordination and hydrogen bonds go to DrawZeroOrderBond, which picks a plain
                    // line, an arrow or a dash pattern.
                    bondObjects = this.DrawZeroOrderBond(bond, p0, p1, baseColor, order);
                }
            }

            // Check for Topology
            // DrawLabelFlag does not depend on Topology
            Bond.BondTopologyEnum topology = bond.Topology;
            bool drawLabelFlag = bond.DrawLabelFlag;
            // An Rn or Ch topology tag is shown only when the bond has a topology and its
            // Rxn_Topology is Unknown; DrawBondRxnCenter prints the topology inside its own text
            // when the reaction topology is known. A bond label can be shown in either case.
            if ((topology != Bond.BondTopologyEnum.Any && bond.Rxn_Topology == Bond.BondReactionTopologyEnum.Unknown) || drawLabelFlag)
            {
                double px = 0.5 * (p0.x + p1.x);
                double py = 0.5 * (p0.y + p1.y);
                double textSize = prefs.BondLabelSize;
                string charT = null;
                CanvasText cT = null;
                if (topology == Bond.BondTopologyEnum.Ring)
                {
                    charT = "Rn";
                }
                else if (topology == Bond.BondTopologyEnum.AsChain)
                {
                    charT = "Ch";
                }

                if (charT != null)
                {
                    float ctSize = 0;
                    // The tag size is the smaller of bond length × BondLabelSize × 1.2 in points
                    // and the chem label font size, so short bonds get smaller tags. The tag sits
                    // one layer above the bond.
                    ctSize = (float)Math.Min(bond.Length() * textSize * 1.2 * SkcWriter.POINTS_PER_OBJECT_UNIT, prefs.ChemLabelFont.SizeInPoints);
                    cT = this.molRenderer.GetCenteredText(bond, this, px, py, ctSize, charT, baseColor);
                    cT.Selectable = false;
                    cT.CanvasLayer = MoleculeRenderer.BOND_LAYER + 1;
                    // The body lines are cut around the tag by ClipCanvasObjectsToText, so the tag
                    // is not drawn over a line.
                    if (bondObjects != null)
                    {
                        canvasObjects.AddRange(ClipCanvasObjectsToText(bondObjects, cT));
                    }
                    canvasObjects.Add(cT);
                }
                else if (bondObjects != null)
                {
                    // With only the label flag set and no topology tag, the body goes in uncut.
                    canvasObjects.AddRange(bondObjects);
                }

                // The label is placed at the same centre as the tag and is added after it, so both
                // can overlap.
                if (drawLabelFlag)
                {
                    string label = bond.GetStringProperty(Bond.LABEL);
                    if (label != null)
                    {
                        // The label colour falls back to the bond colour when its property is
                        // Color.Empty, and a non-empty background colour becomes the text's fill.
                        Color labelColor = (Color)bond.GetProperty(Bond.LABELFOREGROUNDCOLOR);
                        if (labelColor == Color.Empty)
                            labelColor = baseColor;
                        cT = this.molRenderer.GetCenteredOpaqueText(bond, this, px, py, (float)textSize, label, labelColor);
                        cT.Selectable = false;
                        cT.CanvasLayer = MoleculeRenderer.BOND_LAYER + 1;
                        Color labelBackgroundColor = (Color)bond.GetProperty(Bond.LABELBACKGROUNDCOLOR);
                        if (labelBackgroundColor != Color.Empty)
                            cT.FillColor = labelBackgroundColor;
                        canvasObjects.Add(cT);
                    }
                }
            }
            else
            {
                if (bondObjects != null)
                {
                    canvasObjects.AddRange(bondObjects);
                }
            }

            // Check for rxn status
            if (rxnStatus != 0)
            {
                // Reaction centre marks need both a non-zero status and either the Isis hash-mark
                // or the all-marks setting.
                if (drawchangingmarks || drawallmarks)
                {
                    canvasObjects.AddRange(this.DrawBondRxnCenter(bond, p0, p1, rxnStatus, baseColor));
                }
            }

            // Check for rgroup second attachment point
            if (bond.GetContractedSuperParent() == null && bond.Rgroup_Second_Attach_Flag)
            {
                // The second R-group attachment mark is a centred double-quote character, sized
                // BondLabelSize × 2 × average bond length in points. Bonds inside a contracted
                // group do not get it.
                double tx0 = 0.5 * (p0.x + p1.x);
                double tx1 = 0.5 * (p0.y + p1.y);
                double annoSize = prefs.BondLabelSize * 2 * AverageBondLength * SkcWriter.POINTS_PER_OBJECT_UNIT;
                canvasObjects.Add(molRenderer.GetCenteredText(bond, this, tx0, tx1, (float) annoSize, "\"", baseColor));
            }

            // Check for stereo care
            if (bond.Stereo_Care)
            {
                // Stereo-care mark: a square in the bond colour centred on the bond middle with
                // half-side average × StereoBoxSize × 0.5. With average 1.0 and StereoBoxSize 0.4
                // it is 0.4 wide.
                double px = 0.5 * (p0.x + p1.x);
                double py = 0.5 * (p0.y + p1.y);
                double boxSize = this.AverageBondLength * prefs.StereoBoxSize * 0.5;
                CanvasPolygon cpoly = new CanvasPolygon(Color.Empty, baseColor);
                cpoly.Selectable = false; //Make it clear to the user that this is just an informational marking
                cpoly.AddPoint(px - boxSize, py - boxSize);
                cpoly.AddPoint(px + boxSize, py - boxSize);
                cpoly.AddPoint(px + boxSize, py + boxSize);
                cpoly.AddPoint(px - boxSize, py + boxSize);
                cpoly.CanvasLayer = MoleculeRenderer.BOND_LAYER;
                canvasObjects.Add(cpoly);
            }

            // Return the objects
            return canvasObjects;
        }

        /// <summary>
        /// Returns true when the abbreviation's left attachment has its leaving and attachment ends
        /// more than 1/40 of the molecule's average bond length apart in y. Each position is the
        /// contracted group's DataCoord when there is one, else the atom's Xyz. A missing
        /// attachment point, attachment atom or leaving atom gives false. Example: an average of 40
        /// gives a threshold of 1.0, so ends 1.5 apart vertically return true.
        /// </summary>
        public static bool IsYDifferentOnLeftAttachment(Sgroup test)
        {
            var offset = test.Molecule.AverageBondLength / 40f;

            var ap = test.GetLeftAttachmentPointSgroup();


            if(ap != null && ap.AttachmentAtom != null)
            {
                if (ap.LeavingAtom == null) return false;

                Point3d la = new Point3d(ap.LeavingAtom.GetContractedSuperParent() != null ? ap.LeavingAtom.GetContractedSuperParent().DataCoord: ap.LeavingAtom.Xyz);
                Point3d aa = ap.AttachmentAtom.GetContractedSuperParent() != null ? ap.AttachmentAtom.GetContractedSuperParent().DataCoord : ap.AttachmentAtom.Xyz;

                // Subtract acts on la, a new Point3d built from the leaving position, and leaves
                // aa alone; only the y of the difference is compared.
                la.Subtract(aa);

                return (la.y > 0 ? la.y : -la.y) > offset;
            }

            return false;

        }

        /// <summary>
        /// Same test for the right attachment point. GetCanvasObjects needs both sides to return
        /// true before it stops treating a bond as wrapping.
        /// </summary>
        public static bool IsYDifferentOnRightAttachment(Sgroup test)
        {
            var offset = test.Molecule.AverageBondLength / 40f;

            var ap = test.GetRightAttachmentPointSgroup();

            if (ap != null && ap.AttachmentAtom != null)
            {
                if (ap.LeavingAtom == null) return false;

                Point3d la = new Point3d(ap.LeavingAtom.GetContractedSuperParent() != null ? ap.LeavingAtom.GetContractedSuperParent().DataCoord : ap.LeavingAtom.Xyz);
                Point3d aa = ap.AttachmentAtom.GetContractedSuperParent() != null ? ap.AttachmentAtom.GetContractedSuperParent().DataCoord : ap.AttachmentAtom.Xyz;

                la.Subtract(aa);

                return (la.y > 0 ? la.y : -la.y) > offset;
            }

            return false;
        }

        /// <summary>
        /// Cuts bond objects around a text box so the tag is not drawn over. A two-point line
        /// crossing the box becomes two clones with a gap, and a two-point line with both ends
        /// inside the box is dropped. Lines with any other point count are split at the box, and 4-
        /// and 5-point polygons (the wedge shapes) are cut across their long edges into two
        /// polygons. Other objects pass through unchanged.
        /// </summary>
        private List<CanvasObject> ClipCanvasObjectsToText(List<CanvasObject> inCanvasObjects, CanvasText textobj)
        {
            var newCanvasObjects = new List<CanvasObject>();
            var textbounds = textobj.Points;
            foreach (var canvasObj in inCanvasObjects)
            {
                if (canvasObj is CanvasLine)
                {
                    var cl = canvasObj as CanvasLine;
                    if (cl != null)
                    {
                        if (cl.Points.Length == 2)
                        {
                            // Only lines with at least one end outside the box are handled
                            // further; a line with both ends inside is not added at all.
                            if (!textobj.BoundingBoxIntersects(cl.Points[0].x, cl.Points[0].y) || !textobj.BoundingBoxIntersects(cl.Points[1].x, cl.Points[1].y))
                            {
                                if (cl.Intersects(textobj))
                                {
                                    var l1a = cl.Points[0];
                                    var l1b = new Point3d();
                                    var l2a = new Point3d();
                                    var l2b = cl.Points[1];
                                    // SplitLine fills l1b, the end of the first piece, and l2a,
                                    // the start of the second piece. Each clone keeps the original
                                    // style and has one end moved.
                                    SplitLine(l1a, out l1b, out l2a, l2b, textbounds);

                                    var L1 = cl.Clone() as CanvasLine;
                                    var L2 = cl.Clone() as CanvasLine;
                                    L1.Points[1] = l1b;
                                    L2.Points[0] = l2a;
                                    L1.UpdateBoundingBox();
                                    L2.UpdateBoundingBox();

                                    newCanvasObjects.Add(L1);
                                    newCanvasObjects.Add(L2);
                                }
                                else
                                {
                                    newCanvasObjects.Add(cl);
                                }
                            }
                        }
                        // Check for clipping point count > 2
                        // this is for crossed bonds
                        else
                        {
                            // Points are split in order: those before the first point inside the
                            // box go to the first line, and every later point outside the box goes
                            // to the second. Example: A, B (inside), C, D give [A] and [C, D].
                            var CBpoints = cl.Points;
                            var L1_newCB = cl.Clone() as CanvasLine;
                            var L2_newCB = cl.Clone() as CanvasLine;

                            // Use a List of Point3d to store points of clipping lines
                            var P1Points = new List<Point3d>();
                            var P2Points = new List<Point3d>();

                            var workingPoints = P1Points;

                            // Create the two clipping lines
                            for (var h = 0; h < CBpoints.Length; h++)
                            {
                                var point = CBpoints[h];
                                // Points inside the box are dropped and switch the output to the
                                // second list for good.
                                if (textobj.BoundingBoxIntersects(point.x, point.y))
                                {
                                    workingPoints = P2Points;
                                    continue;
                                }
                                workingPoints.Add(point);
                            }

                            // Make the clipped crossed bond lines and add to outputs
                            L1_newCB.Points = P1Points.ToArray();
                            L2_newCB.Points = P2Points.ToArray();
                            newCanvasObjects.Add(L1_newCB);
                            newCanvasObjects.Add(L2_newCB);
                        }
                    }
                }
                else if (canvasObj is CanvasPolygon)
                {
                    var cp = (CanvasPolygon) canvasObj;
                    if (cp.Intersects(textobj))
                    {
                        // Five points, as built by DrawSolidWedge: the long edges P1→P2 and P4→P0
                        // are split. The first polygon keeps P0, P1 and the cut points nearest
                        // them, and the second takes the rest, including P2, P3 and P4.
                        if (cp.Points.Length == 5)
                        {
                            var P0 = cp.Points[0];
                            var P1 = cp.Points[1];
                            var P2 = cp.Points[2];
                            var P3 = cp.Points[3];
                            var P4 = cp.Points[4];

                            Point3d c1, c2, c3, c4;
                            SplitLine(P1, out c1, out c2, P2, textbounds);
                            SplitLine(P4, out c3, out c4, P0, textbounds);

                            var np = cp.Clone() as CanvasPolygon;
                            np.Points = new Point3d[4];
                            np.Points[0] = P0;
                            np.Points[1] = P1;
                            np.Points[2] = c1;
                            np.Points[3] = c4;
                            newCanvasObjects.Add(np);

                            np = cp.Clone() as CanvasPolygon;
                            np.Points = new Point3d[5];
                            np.Points[0] = c2;
                            np.Points[1] = P2;
                            np.Points[2] = P3;
                            np.Points[3] = P4;
                            np.Points[4] = c3;
                            newCanvasObjects.Add(np);
                        }
                        else if (cp.Points.Length == 4)
                        {
                            // Four points, as built by DrawAlternateUpBond: edges P0→P1 and P2→P3
                            // are split, giving two quadrilaterals, one on each side of the text.
                            var P0 = cp.Points[0];
                            var P1 = cp.Points[1];
                            var P2 = cp.Points[2];
                            var P3 = cp.Points[3];

                            Point3d c1, c2, c3, c4;
                            SplitLine(P0, out c1, out c2, P1, textbounds);
                            SplitLine(P2, out c3, out c4, P3, textbounds);

                            var np = cp.Clone() as CanvasPolygon;
                            np.Points = new Point3d[4];
                            np.Points[0] = P0;
                            np.Points[1] = c1;
                            np.Points[2] = c4;
                            np.Points[3] = P3;

                            newCanvasObjects.Add(np);

                            np = cp.Clone() as CanvasPolygon;
                            np.Points = new Point3d[4];
                            np.Points[0] = c2;
                            np.Points[1] = P1;
                            np.Points[2] = P2;
                            np.Points[3] = c3;

                            newCanvasObjects.Add(np);
                        }
                        else
                        {
                            newCanvasObjects.Add(canvasObj);
                        }
                    }
                    else
                    {
                        newCanvasObjects.Add(canvasObj);
                    }
                }
                else
                {
                    newCanvasObjects.Add(canvasObj);
                }
            }

            return newCanvasObjects;
        }

        /// <summary>
        /// Finds where the segment from l1a to l2b enters and leaves the text box. l1b becomes the
        /// intersection nearer l1a that lies farthest from it, and l2a the one nearer l2b that lies
        /// farthest from l2b; squared distances are compared throughout. With no usable
        /// intersection the defaults stay, l1b = l2b and l2a = l1a, so both pieces are the whole
        /// line. Example: (0,0) to (10,0) through a box spanning x 4 to 6 gives pieces 0–4 and
        /// 6–10.
        /// </summary>
        private void SplitLine(Point3d l1a, out Point3d l1b, out Point3d l2a, Point3d l2b, Point3d[] textbounds)
        {
            l1b = l2b;
            l2a = l1a;

            // Get the maximum distance of both intersections from respective
            // outer line points
            var maxDist1 = 0.0;
            var maxDist2 = 0.0;

            var maxLen = l1a.Distancesq(l2b);
            // textbounds must hold at least four points taken as box corners in order; edge i runs
            // from corner i to corner (i + 1) mod 4.
            for (var i = 0; i < 4; i++)
            {
                var tb1 = textbounds[i];
                var tb2 = textbounds[(i + 1)%4];

                var pt = Point3d.FindLinesIntersection(l1a, l2b, tb1, tb2);
                if (pt == null) continue;

                var dist1 = l1a.Distancesq(pt);
                var dist2 = l2b.Distancesq(pt);
                // Intersections whose squared distance from either end is not below the squared
                // segment length are skipped, so points at or past the segment ends are ignored.
                if (dist1 >= maxLen || dist2 >= maxLen) continue;

                // An intersection exactly midway (dist1 equal to dist2) updates neither result.
                if (dist1 > maxDist1 && dist1 < dist2)
                {
                    maxDist1 = dist1;
                    l1b = pt;
                }
                if (dist2 > maxDist2 && dist2 < dist1)
                {
                    maxDist2 = dist2;
                    l2a = pt;
                }
            }
        }

        /// <summary>
        /// True when some object is visible, has a real fill (not Empty or Transparent) and carries
        /// none of the number, mapping or attachment tags. Bond end clipping uses it so that such
        /// decorations alone do not shorten a bond. Null or empty lists give false.
        /// </summary>
        public virtual bool HasVisibleNonAAMObjects(List<CanvasObject> canvasObjects)
        {
            var hasVisibleObjects = false;
            if (canvasObjects != null && canvasObjects.Count > 0)
            {
                for (var i = 0; i < canvasObjects.Count; i++)
                {
                    var co = canvasObjects[i];
                    // Objects without a fill colour do not count, however visible they are.
                    if (co.Visible && co.FillColor != Color.Empty && co.FillColor != Color.Transparent &&
                        !co.hasTag("atom_render_number") && !co.hasTag("atom_render_aam") &&
                        !co.hasTag("attachment1") && !co.hasTag("attachment2") && !co.hasTag("attachment"))
                    {
                        hasVisibleObjects = true;
                        break;
                    }
                }
            }
            return hasVisibleObjects;
        }

        /// <summary>
        /// Largest |dy| between bond ends, in point coordinates, for IsHorizontal to call a bond
        /// level; the comparison is strict, so dy = 20 is not level. It is static and not readonly,
        /// so a change affects every instance.
        /// </summary>
        protected static double BOND_HORIZONTAL_TOLERANCE = 20;

        /// <summary>
        /// In DottedBonds mode, an INORGANIC bond touching a ring atom (atom0 is checked first) is
        /// drawn as one spoke per atom child of that ring atom, each from that child to the bond's
        /// other atom through Draw. Every other case gives an empty list.
        /// </summary>
        private List<CanvasObject> DrawInorganicBond(Bond b, Atom atom0, Atom atom1, Color drawColor)
        {
            var canvasObjects = new List<CanvasObject>();
            // Check for half bonds
            if (prefs.PiBondRendering == PiBondRenderingMode.DottedBonds)
            {
                if ((atom0.Ring_Atom || atom1.Ring_Atom) &&
                    b.Ring_Bond_Type == Bond.RingBondTypeEnum.INORGANIC)
                {
                    Atom rAtom;
                    Atom othAtom;
                    if (atom0.Ring_Atom)
                    {
                        rAtom = atom0;
                        othAtom = atom1;
                    }
                    else
                    {
                        rAtom = atom1;
                        othAtom = atom0;
                    }
                    if (rAtom != null)
                    {
                        // Each child atom gets its own spoke, and every spoke overwrites the
                        // shared cross, wrap and cyclic flags.
                        ArrayList rAtoms = rAtom.GetChildrenOfType(Atom.OTYPE);
                        if (rAtoms != null)
                        {
                            var size = rAtoms.Count;
                            for (var i0 = 0; i0 < size; i0++)
                            {
                                var na = (Atom) rAtoms[i0];
                                canvasObjects.AddRange(Draw(b, na, othAtom, drawColor));
                            }
                        }
                    }
                }
            }
            return canvasObjects;
        }

        /// <summary>
        /// Returns the pen colour shared by all bonds in the list, or Empty as soon as one bond has
        /// no pen colour or a different one, compared by ARGB value. Example: blue, blue, red gives
        /// Empty; a null or empty list also gives Empty.
        /// </summary>
        private Color GetRingBondColor(ArrayList bonds)
        {
            var drawColor = Color.Empty;
            if (bonds != null)
            {
                // This builds a color off of the bond colors that lead into the bond atom
                foreach (Bond ringBond in bonds)
                {
                    if (ringBond.PenColor == Color.Empty)
                        return Color.Empty;

                    if (drawColor == Color.Empty)
                        drawColor = ringBond.PenColor;
                    else if (drawColor.ToArgb() != ringBond.PenColor.ToArgb())
                        return Color.Empty;
                }
            }
            return drawColor;
        }

        /// <summary>
        /// Adjusts the drawn order for a bond whose Atom parent is a ring atom with an INORGANIC
        /// bond parent. Radicals mode gives single. Otherwise, unless every child bond of that ring
        /// atom is aromatic, 5 or 7 child atoms give single, 6 with aromatic circles on gives
        /// single, and 6 with Alternate_Double gives double. Every other case returns the order
        /// unchanged.
        /// </summary>
        private Bond.BondTypeEnum GetRingBondOrder(Bond b, Bond.BondTypeEnum order)
        {
            var atom = (Atom) b.GetParent(Atom.OTYPE);
            if (atom != null)
            {
                if (atom.Ring_Atom)
                {
                    molRenderer.ValidateFoundationObject(atom);
                    var parent = (Bond)atom.GetParent(Bond.OTYPE);
                    if (parent!=null)
                    {
                        if (parent.Ring_Bond_Type == Bond.RingBondTypeEnum.INORGANIC)
                        {
                            if (prefs.PiBondRendering == PiBondRenderingMode.Radicals)
                            {
                                order = Bond.BondTypeEnum.SINGLE;
                            }
                            else
                            {
                                ArrayList bonds = atom.GetChildrenOfType(Bond.OTYPE);
                                if (bonds!=null && bonds.Count >0)
                                {
                                    Bond frstBond = (Bond)bonds[0];
                                    bool aromatic = false;
                                    if (frstBond.Prop_Aromatic)
                                    {
                                        aromatic = true;
                                        for (int i = 0, sz = bonds.Count; i < sz; i++)
                                        {
                                            if ((((Bond)bonds[i]).Prop_Aromatic) == false)
                                            {
                                                aromatic = false;
                                                break;
                                            }
                                        }
                                    }
                                    if (!aromatic)
                                    {
                                        ArrayList atoms = atom.GetChildrenOfType(Atom.OTYPE);
                                        // Just an absolute carbon guard against collapsing huge rings with "even'ish" numbers
                                        if (atoms!=null)
                                        {
                                            int count = atoms.Count;
                                            // Only counts of 5, 6 and 7 are acted on; any other
                                            // ring size keeps the order.
                                            if ((count==5) || (count==7) || (count == 6 && prefs.AromaticRingCircles))
                                            {
                                                order = Bond.BondTypeEnum.SINGLE;
                                            }
                                            else if ((count == 6) && b.Alternate_Double)
                                            {
                                                order = Bond.BondTypeEnum.DOUBLE;
                                                // Promoting the bond to double also removes its
                                                // ALTERNATE_DOUBLE property, so this rendering step
                                                // changes the model.
                                                b.RemoveProperty(Bond.ALTERNATE_DOUBLE);
                                            }

                                        }
                                    } 
                                }
                            }
                        }
                    }
                }
            }
            return order;
        }

        /// <summary>
        /// Draws one spoke of an inorganic ring bond from atom0 to atom1, which need not be the
        /// bond's own atoms. It follows GetCanvasObjects closely but always makes a fresh selection
        /// polygon, has no cys sulfur handling and no ring-parent aromatic lookup or ring order
        /// override, and shows the topology tag whenever the topology is not Any. It writes the
        /// shared cross, wrap and cyclic flags and uses the line_thickness already set by
        /// GetCanvasObjects.
        /// </summary>
        private List<CanvasObject> Draw(Bond b, Atom atom0, Atom atom1, Color bondColor)
        {
            List<CanvasObject> canvasObjects = new List<CanvasObject>();

            var drawColor = bondColor;
            var highlightColor = GetHighlightColor(b);
            if (highlightColor != Color.Empty) drawColor = highlightColor;

            // The colour rules of GetCanvasObjects are applied on top of the colour passed in.
            // drawchangeThicker reaches only DrawSolidWedge; line_thickness is not multiplied
            // here.
            int rxnStatus = b.ReactingCenterStatus;
            if (drawchangingmarkscolor && rxnStatus != 0 && rxnStatus != 2) drawColor = Color.Red;
            bool drawchangeThicker = (drawchangingmarksThicker && rxnStatus != 0 && rxnStatus != 2);
            if (b.AttachmentPoint) drawColor = Color.Red;


            Point3d p0;
            Point3d p1;
            List<CanvasObject> cobs0;
            List<CanvasObject> cobs1;

            var sg_leavingGroup = b.GetContractedSuperParent();
            Sgroup sg0 = null;
            Sgroup sg1 = null;

            // sg0 and sg1 stay null unless the bond is itself in a contracted group, and the
            // sequence-bond check further down then cannot apply.
            if (sg_leavingGroup != null)
            {
                sg0 = atom0.GetContractedSuperParent();
                sg1 = atom1.GetContractedSuperParent();

                if (!prefs.LeavingGroupDisplay)
                {
                    if (sg0 != null && sg0.SuperatomClass.Equals("LGRP")) return canvasObjects;
                    if (sg1 != null && sg1.SuperatomClass.Equals("LGRP")) return canvasObjects;
                }

                // Terminal groups are hidden here only when DisplayTerminalGroup is Off and local
                // display is on, which is narrower than the rule in GetCanvasObjects.
                if (prefs.DisplayTerminalGroup == InternalTerminalGroupDisplay.Off && prefs.DisplayTerminalGroupLocal)
                {
                    if (sg0 != null && sg0.IsTerminalGroup()) return canvasObjects;
                    if (sg1 != null && sg1.IsTerminalGroup()) return canvasObjects;
                }

                if (prefs.DisplayInternalGroup == InternalGroupDisplayMode.HideAll)
                {
                    if (sg0 != null && sg0.IsInternalLeavingGroup(false)) return canvasObjects;
                    if (sg1 != null && sg1.IsInternalLeavingGroup(false)) return canvasObjects;
                }

                if (prefs.DisplayInternalGroup == InternalGroupDisplayMode.HideHydrogenOnly)
                {
                    if (sg0 != null && sg0.IsInternalLeavingGroup(true)) return canvasObjects;
                    if (sg1 != null && sg1.IsInternalLeavingGroup(true)) return canvasObjects;
                }

                if (sg0 != null)
                {
                    molRenderer.ValidateFoundationObject(sg0);
                    p0 = sg0.DataCoord;
                    cobs0 = GetCanvasObjectsForNode(sg0);
                }
                else
                {
                    p0 = atom0.Xyz;
                    cobs0 = GetCanvasObjectsForNode(atom0);
                }
                if (sg1 != null)
                {
                    molRenderer.ValidateFoundationObject(sg1);
                    p1 = sg1.DataCoord;
                    cobs1 = GetCanvasObjectsForNode(sg1);
                }
                else
                {
                    p1 = atom1.Xyz;
                    cobs1 = GetCanvasObjectsForNode(atom1);
                }
            }
            else
            {
                p0 = atom0.Xyz;
                cobs0 = GetCanvasObjectsForNode(atom0);
                p1 = atom1.Xyz;
                cobs1 = GetCanvasObjectsForNode(atom1);
            }
            
            // Sets the shared flags for this spoke; GetCanvasObjects sets them again for its own
            // bond afterwards.
            isCrossBond = false;
            isCrossBond = Sgroup.IsCrossSequenceBondContracted(b) && IsHorizontal(p0, p1);

            appearsToBeCyclicBond = false;

            isWrappingSequenceBond = Sgroup.IsWrappingSequenceBondContracted(b, this.AverageBondLength, 0);
            if (isWrappingSequenceBond)
            {
                appearsToBeCyclicBond = Sgroup.AppearsToBeCyclicBond(b);
            }


            if (isCrossBond)
            {
                if (molRenderer.HasVisibleObjects(cobs0))
                {
                    p0 = new Point3d(p0);
                    molRenderer.ClipLineToCanvasText(cobs0, p0, new Point3d(p0.x, p0.y + this.AverageBondLength), prefs.TextBorder * Canvas.OBJECTUNITSPERINCH / 3);
                }
                if (molRenderer.HasVisibleObjects(cobs1))
                {
                    p1 = new Point3d(p1);
                    molRenderer.ClipLineToCanvasText(cobs1, p1, new Point3d(p1.x, p1.y + this.AverageBondLength), prefs.TextBorder * Canvas.OBJECTUNITSPERINCH / 3);
                }
            }
            else if (isWrappingSequenceBond)
            {
                var left_to_right = p0.x > p1.x;

                if (molRenderer.HasVisibleObjects(cobs0))
                {
                    p0 = new Point3d(p0);
                    molRenderer.ClipLineToCanvasText(cobs0, p0, new Point3d(left_to_right ? p0.x + this.AverageBondLength : p0.x - this.AverageBondLength, p0.y), prefs.TextBorder * Canvas.OBJECTUNITSPERINCH / 3);
                }
                if (molRenderer.HasVisibleObjects(cobs1))
                {
                    p1 = new Point3d(p1);
                    molRenderer.ClipLineToCanvasText(cobs1, p1, new Point3d(left_to_right ? p1.x - this.AverageBondLength : p1.x + this.AverageBondLength, p1.y), prefs.TextBorder * Canvas.OBJECTUNITSPERINCH / 3);
                }
            }
            else
            {
                if (HasVisibleNonAAMObjects(cobs0))
                {
                    var b0 = atom0.MarginWidth > 0 ? (double) atom0.MarginWidth/SkcWriter.SKETCH_UNITS_PER_OBJECT_UNIT: prefs.TextBorder * Canvas.OBJECTUNITSPERINCH / 3;
                    p0 = new Point3d( p0 );
                    molRenderer.ClipLineToCanvasText(cobs0, p0, p1, b0);
                }
                if (HasVisibleNonAAMObjects(cobs1))
                {
                    var b0 = atom1.MarginWidth > 0 ? (double) atom1.MarginWidth / SkcWriter.SKETCH_UNITS_PER_OBJECT_UNIT : prefs.TextBorder * Canvas.OBJECTUNITSPERINCH / 3;
                    p1 = new Point3d( p1 );
                    molRenderer.ClipLineToCanvasText(cobs1, p1, p0, b0);
                }
            }

            // The selection polygon is always new here and is added right away, before the
            // sequence-bond check can return.
            if (AssociatedUI)
            {
                //Add in an invisible polygon so that we can hitshape and select
                CanvasPolygon cp = new CanvasPolygon(Color.Empty, molRenderer.ContrastingColor);

                var nm = Point3d.NormalToLine(p0.x, p0.y, p1.x, p1.y, prefs.HighlightBorder * AverageBondLength);

                double mol_bond_length;
                if (b.Fragment != null)
                {
                    mol_bond_length = b.Fragment.ModeBondLength;
                }
                else if (b.Molecule != null)
                {
                    mol_bond_length = b.Molecule.ModeBondLength;
                }
                else
                {
                    mol_bond_length = AverageBondLength;
                }

                // Cross bond outline: it uses bch on the p0 side and och on the p1 side, with nm
                // added and subtracted around each height.
                if (isCrossBond && b.Order == Bond.BondTypeEnum.SINGLE && b.Stereo == Bond.StereoBondTypeEnum.Empty)
                {
                    double txtHeight = 0;
                    Sgroup innerHigh = b.GetAbbrevSgroupParent();
                    if (innerHigh != null)
                    {
                        txtHeight = ((innerHigh.Size != 0 ? innerHigh.Size * SkcWriter.POINTS_PER_OBJECT_UNIT : prefs.AtomLabelFontSize) * 12);
                    }
                    else
                    {
                        txtHeight = (((((Atom)b.Atoms[0])).Size != 0 ? ((Atom)b.Atoms[0]).Size * SkcWriter.POINTS_PER_OBJECT_UNIT : prefs.AtomLabelFontSize) * 12);
                    }
                    double bch = p0.y - txtHeight - mol_bond_length * 0.4;
                    double och = p1.y - txtHeight - mol_bond_length * 0.4;

                    double x0p0 = p0.x;
                    double x0p1 = p1.x;

                    cp.AddPoint((x0p0 + nm.x), (bch - nm.y));
                    cp.AddPoint((x0p1 + nm.x), (och - nm.y));
                    cp.AddPoint((x0p1 - nm.x), (och + nm.y));
                    cp.AddPoint((x0p0 - nm.x), (bch + nm.y));
                }
                else if (isWrappingSequenceBond && b.Order == Bond.BondTypeEnum.SINGLE && b.Stereo == Bond.StereoBondTypeEnum.Empty)
                {
                    // For wrapping bonds the middle run is placed at c0.y - vx here, the opposite
                    // side from the polygon in GetCanvasObjects.
                    bool left_to_right = p0.x > p1.x;

                    Point3d left = left_to_right ? new Point3d(p0) : new Point3d(p1);
                    Point3d right = left_to_right ? new Point3d(p1) : new Point3d(p0);

                    double vx = (left.y > right.y) ? (left.y - right.y) * 0.3 : ((right.y - left.y) * 0.3);
                    vx = appearsToBeCyclicBond ? mol_bond_length * 0.5 : vx;
                    double hexsize = mol_bond_length * 0.5;
                    double hexsize2 = appearsToBeCyclicBond ? mol_bond_length * 0.7 : hexsize;

                    // Hexagon points
                    Point3d c0 = new Point3d(left.x + hexsize, left.y);
                    Point3d c3 = new Point3d(right.x - hexsize2, right.y);

                    Point3d c1 = new Point3d(c0.x, c0.y - vx);
                    Point3d c2 = new Point3d(c3.x, c0.y - vx);
                    cp.AddPoint(c2.x - nm.x, c2.y + nm.y);
                    cp.AddPoint(c1.x + nm.x, c1.y + nm.y);
                    cp.AddPoint(c1.x + nm.x, c1.y - nm.y);
                    cp.AddPoint(c2.x - nm.x, c2.y - nm.y);
                }

                else
                {
                    cp.AddPoint((p0.x + nm.x), (p0.y + nm.y));
                    cp.AddPoint((p1.x + nm.x), (p1.y + nm.y));
                    cp.AddPoint((p1.x - nm.x), (p1.y - nm.y));
                    cp.AddPoint((p0.x - nm.x), (p0.y - nm.y));
                }

                cp.SelectMarkStyle = 3;
                cp.Visible = false;
                cp.CanvasLayer = MoleculeRenderer.BOND_LAYER;
                canvasObjects.Add(cp);
            }
            
            // The order is read from the bond, with no ring lookup and no GetRingBondOrder step.
            var order = b.Order;
            
            // Requires both ends in sequence abbreviations, a nearly level bond and the same
            // sequence; unlike GetCanvasObjects it does not exclude cyclic or cross-sequence
            // bonds.
            if (!molRenderer.Preferences.ShowSequenceBond && sg0 != null && sg1 != null 
                && sg0.IsSequenceAbbreviation() && sg1.IsSequenceAbbreviation() 
                && IsHorizontal(p0, p1)
                && !Sequence.IsDifferentSequence(sg0,sg1))
                return canvasObjects;

            // Only the bond's own aromatic flag turns a non-single order into single here.
            if (prefs.AromaticRingCircles && order != Bond.BondTypeEnum.SINGLE)
            {
                if (b.Prop_Aromatic)
                {
                    order = Bond.BondTypeEnum.SINGLE;
                }
            }

            Bond.RingBondTypeEnum ringBondType = b.Ring_Bond_Type;
            Bond.StereoBondTypeEnum stereo = b.Stereo;
            // In Radicals mode an INORGANIC spoke draws no body at all, only labels and markers.
            if (ringBondType == Bond.RingBondTypeEnum.INORGANIC)
            {
                if (prefs.PiBondRendering == PiBondRenderingMode.DottedBonds)
                {
                    canvasObjects.AddRange(DrawDottedBond(b, p0, p1, drawColor));
                }
            }
            else if (stereo != Bond.StereoBondTypeEnum.Empty)
            {
                if (stereo == Bond.StereoBondTypeEnum.UP)
                {
                    if (b.AltStereoDisplay)
                    {
                        canvasObjects.AddRange(DrawAlternateUpBond(b, p0, p1, drawColor));
                    }
                    else
                    {
                        canvasObjects.AddRange(DrawSolidWedge(b, p0, p1, drawColor, drawchangeThicker));
                    }
                }
                else if (stereo == Bond.StereoBondTypeEnum.DOWN)
                {
                    if (b.AltStereoDisplay)
                    {
                        canvasObjects.AddRange(DrawAlternateDownBond(b, p0, p1, drawColor));
                    }
                    else
                    {
                        canvasObjects.AddRange(DrawDashedWedge(b, p0, p1, drawColor));
                    }
                }
                else if (stereo == Bond.StereoBondTypeEnum.EITHER)
                {
                    canvasObjects.AddRange(DrawZigZagWedge(b, p0, p1, drawColor));
                }
                else if (stereo == Bond.StereoBondTypeEnum.DOUBLE_EITHER)
                {
                    canvasObjects.AddRange(DrawDoubleEitherWedge(b, p0, p1, drawColor));
                }
            }
            else if (order == Bond.BondTypeEnum.SINGLE || order == Bond.BondTypeEnum.ANY)
            {
                canvasObjects.AddRange(DrawSingleBond(b, p0, p1, drawColor, order));
            }
            else if (order == Bond.BondTypeEnum.DOUBLE || 
                order == Bond.BondTypeEnum.AROMATIC || 
                order == Bond.BondTypeEnum.DOUBLE_OR_AROMATIC ||
                order == Bond.BondTypeEnum.SINGLE_OR_AROMATIC ||
                order == Bond.BondTypeEnum.SINGLE_OR_DOUBLE )
            {
                canvasObjects.AddRange(DrawDoubleBond(b, p0, p1, drawColor, order));
            }
            else if (order == Bond.BondTypeEnum.TRIPLE || order == Bond.BondTypeEnum.DOUBLE_OR_TRIPLE)
            {
                canvasObjects.AddRange(DrawTripleBond(b, p0, p1, drawColor, order));
            }

            // Check for Topology
            Bond.BondTopologyEnum topology = b.Topology;
            bool drawLabelFlag = b.DrawLabelFlag;
            // Unlike GetCanvasObjects, the topology tag here ignores Rxn_Topology and uses opaque
            // text instead of cutting the body lines.
            if (topology != Bond.BondTopologyEnum.Any || drawLabelFlag)
            {
                double px = 0.5*(p0.x + p1.x);
                double py = 0.5*(p0.y + p1.y);
                double textSize = prefs.BondLabelSize;
                String chart = null;
                CanvasText cText = null;
                if (topology == Bond.BondTopologyEnum.Ring)
                {
                    chart = "Rn";
                }
                else if (topology == Bond.BondTopologyEnum.AsChain)
                {
                    chart = "Ch";
                }
                if (chart != null)
                {
                    // The tag size here is BondLabelSize itself, not scaled by bond length.
                    cText = molRenderer.GetCenteredOpaqueText(b, this, px, py, (float) textSize, chart, drawColor);
                    cText.Selectable = false;
                    cText.CanvasLayer = MoleculeRenderer.BOND_LAYER + 1;
                    canvasObjects.Add(cText);
                }

                if (drawLabelFlag)
                {
                    String label = b.GetStringProperty(Bond.LABEL);
                    if (label != null)
                    {
                        Color labelColor = (Color) b.GetProperty(Bond.LABELFOREGROUNDCOLOR);
                        if (labelColor == Color.Empty)
                            labelColor = drawColor;
                        cText = molRenderer.GetCenteredOpaqueText(b, this, px, py, (float) textSize, label, labelColor);
                        cText.Selectable = false;
                        cText.CanvasLayer = MoleculeRenderer.BOND_LAYER + 1;
                        canvasObjects.Add(cText);
                        Color labelBackgroundColor = (Color) b.GetProperty(Bond.LABELBACKGROUNDCOLOR);
                        if (labelBackgroundColor != Color.Empty)
                            cText.FillColor = labelBackgroundColor;
                    }
                }
            }

            // Check for rxn status
            if (rxnStatus != 0)
            {
                // Same gate as in GetCanvasObjects: a non-zero status and hash marks or all marks
                // on.
                if (drawchangingmarks || drawallmarks)
                {
                    canvasObjects.AddRange(DrawBondRxnCenter(b, p0, p1, rxnStatus, drawColor));
                }
            }

            // Check for rgroup second attachment point
            if (b.Rgroup_Second_Attach_Flag)
            {
                double px = (p0.x + p1.x)*0.5;
                double py = (p0.y + p1.y)*0.5;
                // The quote mark here is sized BondLabelSize × 2 without the bond length factor
                // and is placed through GetText with centre alignment.
                double annoSize = prefs.BondLabelSize * 2;
                canvasObjects.Add(molRenderer.GetText(b, this, px, py, (float) annoSize, "\"", CanvasText.Center, drawColor));
            }

            // Check for stereo care
            if (b.Stereo_Care)
            {
                double px = (p0.x + p1.x)*0.5;
                double py = (p0.y + p1.y)*0.5;
                double boxSize = AverageBondLength*prefs.StereoBoxSize*0.5;
                // The stereo-care square uses the same size rule as in GetCanvasObjects.
                CanvasPolygon cpoly = new CanvasPolygon(Color.Empty, drawColor);
                cpoly.Selectable = false; //Make it clear to the user that this is just an informational marking
                cpoly.AddPoint(px - boxSize, py - boxSize);
                cpoly.AddPoint(px + boxSize, py - boxSize);
                cpoly.AddPoint(px + boxSize, py + boxSize);
                cpoly.AddPoint(px - boxSize, py + boxSize);
                cpoly.CanvasLayer = MoleculeRenderer.BOND_LAYER;
                canvasObjects.Add(cpoly);
            }
            return canvasObjects;
        }

        /// <summary>
        /// Shared per-bond flags, written by GetCanvasObjects and Draw just before the body helpers
        /// run and read by DrawSingleBond and the selection polygon code. They belong to the
        /// renderer instance, so only one bond can be in progress at a time.
        /// </summary>
        private bool isCrossBond;
        private bool isWrappingSequenceBond;
        private bool appearsToBeCyclicBond;

        /// <summary>
        /// Adds reaction centre marks at the bond middle. Status 1, or 3 when all marks are on,
        /// gives "#", and -1 gives "X". Statuses 8–15 get one short line across the bond and
        /// statuses 4–7 and 12–15 get two, so 12–15 show three lines. Statuses 2, 3, 6, 7, 10, 11,
        /// 14 and 15 may get a centre circle, and status 8 also prints the order change text.
        /// </summary>
        private List<CanvasObject> DrawBondRxnCenter(Bond bnd, Point3d pa, Point3d pb, int rxnStatus, Color drawColor)
        {
            var canvasObjects = new List<CanvasObject>();

            double cx = 0.5 * (pa.x + pb.x);
            double cy = 0.5 * (pa.y + pb.y);

            // Check for text markers
            string textMarker = null;
            // Status 3 gets "#" only in all-marks mode; in hash-marks mode it gets only the circle
            // further down.
            if (rxnStatus == 1 || (rxnStatus == 3 && drawallmarks))
            {
                textMarker = "#";
            }
            else if (rxnStatus == -1)
            {
                textMarker = "X";
            }

            // Place a text marker on the bond
            if (textMarker != null)
            {
                // Text size is ReactionCenterLabelSize × average bond length, in points.
                double size = prefs.ReactionCenterLabelSize * AverageBondLength * SkcWriter.POINTS_PER_OBJECT_UNIT;
                CanvasText cText = molRenderer.GetCenteredText(bnd, this, cx, cy, (float) size, textMarker, drawColor);
                cText.CanvasLayer = MoleculeRenderer.BOND_LAYER + 1;
                cText.Selectable = false;
                canvasObjects.Add(cText);
                textMarker = null; // Used again below
            }

            // normV is perpendicular to the bond and half of size_ long, so each cross line is
            // ReactionCenterSize × average bond length long and centred on the bond.
            double size_ = prefs.ReactionCenterSize * AverageBondLength;
            Point3d normV = Point3d.NormalToLine(pa.x, pa.y, pb.x, pb.y, 0.5 * size_);
            double progx = cx + normV.x;
            double progy = cy + normV.y;
            double retrox = cx - normV.x;
            double retroy = cy - normV.y;
            // Draw a line across the bond
            if (rxnStatus == 8 || rxnStatus == 9 || rxnStatus == 12 || rxnStatus == 13 || rxnStatus == 10 || rxnStatus == 11 || rxnStatus == 14 || rxnStatus == 15)
            {
                // The single cross line runs through the bond middle from one side to the other.
                CanvasLine circleLine = molRenderer.GetStyledLine(bnd, this, drawColor, progx, progy, retrox, retroy);
                circleLine.CanvasLayer = MoleculeRenderer.BOND_LAYER + 1;
                canvasObjects.Add(circleLine);
            }
            // Draw two lines across the bond
            if (rxnStatus == 12 || rxnStatus == 13 || rxnStatus == 4 || rxnStatus == 5 || rxnStatus == 6 || rxnStatus == 7 || rxnStatus == 14 || rxnStatus == 15)
            {
                // The pair sits ±0.25 × size_ along the bond from the middle; with size_ 0.4 the
                // two lines are 0.2 apart.
                Point3d p = Point3d.UnitVector(pa, pb);
                p.Scale(size_ * 0.25);
                CanvasLine circleLine;
                circleLine = molRenderer.GetStyledLine(bnd, this, drawColor, (progx + p.x), (progy + p.y), (retrox + p.x), (retroy + p.y));
                circleLine.CanvasLayer = MoleculeRenderer.BOND_LAYER + 1;
                canvasObjects.Add(circleLine);
                circleLine = molRenderer.GetStyledLine(bnd, this, drawColor, (progx - p.x), (progy - p.y), (retrox - p.x), (retroy - p.y));
                circleLine.CanvasLayer = MoleculeRenderer.BOND_LAYER + 1;
                canvasObjects.Add(circleLine);
            }

            // Draw small circle on the bond
            if (drawallmarks || drawchangingmarks && rxnStatus != 2)
            {
                // && binds tighter than ||, so all-marks mode draws the circle for status 2 while
                // hash-marks mode does not. The radius is average × ReactionCenterLabelSize / 6.
                if (rxnStatus == 2 || rxnStatus == 3 || rxnStatus == 6 || rxnStatus == 7 || rxnStatus == 10 || rxnStatus == 11 || rxnStatus == 14 || rxnStatus == 15)
                {
                    double radius = AverageBondLength * prefs.ReactionCenterLabelSize / 6;
                    var cCirc = new CanvasCircle(cx, cy, radius, drawColor, drawColor);
                    cCirc.CanvasLayer = MoleculeRenderer.BOND_LAYER + 1;
                    cCirc.Selectable = false;
                    canvasObjects.Add(cCirc);
                }
            }
            // Check for orderchange
            if (rxnStatus == 8)
            {
                // Order change text: a prefix from the bond topology ("[Rn]>[", "[Ch]>[", or ">["
                // when the topology is Any), then the reaction order (23 printed as "2/3") with
                // ",Ex" when Rxn_Aromatic is set, then "Ri" or "Ch" for a known reaction topology,
                // comma-separated and closed by "]". Example: topology Any, order 2, aromatic,
                // AsRing gives ">[2,Ex,Ri]". Order 0 with an Unknown reaction topology prints
                // nothing.
                size_ = prefs.BondLabelSize;
                int ring = bnd.Rxn_Order;
                int aromatic = bnd.Rxn_Aromatic;
                Bond.BondReactionTopologyEnum chain_ring = bnd.Rxn_Topology;
                CanvasText cText = null;
                if (ring != 0 || chain_ring != Bond.BondReactionTopologyEnum.Unknown)
                {
                    Bond.BondTopologyEnum topology = bnd.Topology;
                    if (topology != Bond.BondTopologyEnum.Any)
                    {
                        if (topology == Bond.BondTopologyEnum.Ring)
                        {
                            textMarker = "[Rn]>[";
                        }
                        else if (topology == Bond.BondTopologyEnum.AsChain)
                        {
                            textMarker = "[Ch]>[";
                        }
                    }
                    else
                    {
                        textMarker = ">[";
                    }
                    if (ring != 0)
                    {
                        if (ring == 23)
                        {
                            textMarker += "2/3";
                        }
                        else
                        {
                            textMarker += ring;
                        }
                        if (aromatic != 0)
                        {
                            textMarker += ",Ex";
                        }
                    }
                    if (chain_ring != Bond.BondReactionTopologyEnum.Unknown)
                    {
                        if (ring != 0)
                        {
                            textMarker += ",";
                        }
                        if (chain_ring == Bond.BondReactionTopologyEnum.AsRing)
                        {
                            textMarker += "Ri";
                        }
                        else if (chain_ring == Bond.BondReactionTopologyEnum.AsChain)
                        {
                            textMarker += "Ch";
                        }
                    }
                    textMarker += "]";
                }
                if (textMarker != null)
                {
                    // Sized by BondLabelSize times the standard bond length rather than the
                    // average one.
                    cText = molRenderer.GetCenteredOpaqueText(bnd, this, cx, cy, (float) (size_ * prefs.StandardBondLength * SkcWriter.POINTS_PER_OBJECT_UNIT), textMarker, drawColor);
                    cText.CanvasLayer = MoleculeRenderer.BOND_LAYER + 1;
                    cText.Selectable = false;
                    canvasObjects.Add(cText);
                }
            }
            return canvasObjects;
        }

        /// <summary>
        /// Draws a single, any-order or multi-end bond. The first CanvasLine already stored for the
        /// bond is reused by moving its two points; a new line is made only when none exists, and
        /// only then are crossing gaps computed and crossed bonds aged up. Cross bonds draw a
        /// three-segment bracket and wrapping bonds a five-segment path, both governed by the
        /// shared flags the caller set. Any other order returns only a reused line, if one exists.
        /// </summary>
        private List<CanvasObject> DrawSingleBond(Bond bnd, Point3d pa, Point3d pb, Color drawColor, Bond.BondTypeEnum order)
        {
            var canvasObjects = new List<CanvasObject>();
            
            CanvasLine cLine = null;
            
            // Reuse keeps the same CanvasLine object across renders instead of creating a new one
            // each time.
            List<CanvasObject> stored = GetCanvasObjectsForNode(bnd);
            if (stored != null)
            {
                foreach (CanvasObject co in stored)
                {
                    if (co is CanvasLine)
                    {
                        cLine = (CanvasLine) co;
                        break;
                    }
                }
            }

            // Multi-end bonds take this branch even with order ANY, so they draw solid; coordinate
            // haptic bonds from GetCanvasObjects also arrive here.
            if (order == Bond.BondTypeEnum.SINGLE || bnd.GetAtom(0).MultiEndAtomAllParents!=null)
            {
                double mol_bond_length;
                if (bnd.Fragment != null)
                {
                    mol_bond_length = bnd.Fragment.ModeBondLength;
                }
                else if (bnd.Molecule != null)
                {
                    mol_bond_length = bnd.Molecule.ModeBondLength;
                }
                else
                {
                    mol_bond_length = AverageBondLength;
                }

                // Bracket: a vertical line at pa.x from bch to och, a horizontal line at och over
                // to pb.x, and a vertical line back to bch, all measured from pa.y. Example: pa.y
                // 100, txtHeight 10 and mode length 20 give bch 90 and och 82.
                if (isCrossBond)
                {
                    double txtHeight = 0;
                    Sgroup innerHigh = bnd.GetAbbrevSgroupParent();
                    if (innerHigh != null)
                    {
                        txtHeight = ((innerHigh.Size != 0 ? innerHigh.Size * SkcWriter.POINTS_PER_OBJECT_UNIT : prefs.AtomLabelFontSize) * 12);
                    }
                    else
                    {
                        txtHeight = (((((Atom)bnd.Atoms[0])).Size != 0 ? ((Atom)bnd.Atoms[0]).Size * SkcWriter.POINTS_PER_OBJECT_UNIT : prefs.AtomLabelFontSize) * 12);
                    }

                    double bch = pa.y - txtHeight;
                    double och = bch - mol_bond_length * 0.4;

                    double x0p0 = pa.x;
                    double x0p1 = pb.x;

                    CanvasLine cLine1 = molRenderer.GetStyledLine(bnd, this, drawColor, x0p0, bch, x0p0, och);
                    CanvasLine cLine2 = molRenderer.GetStyledLine(bnd, this, drawColor, x0p0, och, x0p1, och);
                    CanvasLine cLine3 = molRenderer.GetStyledLine(bnd, this, drawColor, x0p1, och, x0p1, bch);

                    cLine1.LineWidth = line_thickness;
                    cLine2.LineWidth = line_thickness;
                    cLine3.LineWidth = line_thickness;

                    canvasObjects.Add(cLine1);
                    canvasObjects.Add(cLine2);
                    canvasObjects.Add(cLine3);

                }
                else if (isWrappingSequenceBond)
                {
                    // Path: left end, c0, c1, c2, c3, right end, using the same c-points as the
                    // selection polygon in GetCanvasObjects. Example with length 20, left (0,0)
                    // and right (100,10): c0 (10,0), c1 (10,3), c2 (90,3), c3 (90,10).
                    bool left_to_right = pa.x > pb.x;

                    Point3d left = left_to_right ? new Point3d(pa) : new Point3d(pb);
                    Point3d right = left_to_right ? new Point3d(pb) : new Point3d(pa);

                    double vx = (left.y > right.y) ? (left.y - right.y) * 0.3 : ((right.y - left.y) * 0.3);
                    vx = appearsToBeCyclicBond ? mol_bond_length * 0.5 : vx;
                    double hexsize = mol_bond_length * 0.5;
                    double hexsize2 = appearsToBeCyclicBond ? mol_bond_length * 0.7 : hexsize;

                    // Hexagon points
                    Point3d c0 = new Point3d(left.x + hexsize, left.y);
                    Point3d c3 = new Point3d(right.x - hexsize2, right.y);

                    Point3d c1 = new Point3d(c0.x, c0.y + vx);
                    Point3d c2 = new Point3d(c3.x, c0.y + vx);

                    CanvasLine cLine0 = molRenderer.GetStyledLine(bnd, this, drawColor, left.x, left.y, c0.x, c0.y);
                    CanvasLine cLine1 = molRenderer.GetStyledLine(bnd, this, drawColor, c0.x, c0.y, c1.x, c1.y);
                    CanvasLine cLine2 = molRenderer.GetStyledLine(bnd, this, drawColor, c1.x, c1.y, c2.x, c2.y);
                    CanvasLine cLine3 = molRenderer.GetStyledLine(bnd, this, drawColor, c2.x, c2.y, c3.x, c3.y);
                    CanvasLine cLine4 = molRenderer.GetStyledLine(bnd, this, drawColor, c3.x, c3.y, right.x, right.y);

                    cLine0.LineWidth = line_thickness;
                    cLine1.LineWidth = line_thickness;
                    cLine2.LineWidth = line_thickness;
                    cLine3.LineWidth = line_thickness;
                    cLine4.LineWidth = line_thickness;

                    canvasObjects.Add(cLine0);
                    canvasObjects.Add(cLine1);
                    canvasObjects.Add(cLine2);
                    canvasObjects.Add(cLine3);
                    canvasObjects.Add(cLine4);
                }
                else if (cLine == null)
                {
                    // Crossing points cut gaps where this line passes over other bonds, and
                    // RedrawCrossedBonds then ages those bonds so they are drawn again.
                    ArrayList crossings = bnd.GetCrossedPoints(pa, pb, prefs.BondLineThickness, prefs.DoubleBondWidth);
                    cLine = molRenderer.GetStyledLine(bnd, this, drawColor, pa.x, pa.y, pb.x, pb.y, null, crossings);
                    canvasObjects.Add(cLine);
                    RedrawCrossedBonds(bnd, drawColor);
                }
                else
                {
                    // A reused line has its points moved in place; its crossing gaps are not
                    // recomputed.
                    cLine.Points[0].Set(pa.x, pa.y, pa.z);
                    cLine.Points[1].Set(pb.x, pb.y, pb.z);
                }
            }
            else if (order == Bond.BondTypeEnum.ANY)
            {
                // Order ANY without multi-end parents draws a dash-dot line.
                if (cLine == null)
                {
                    ArrayList crossings = bnd.GetCrossedPoints(pa, pb, prefs.BondLineThickness, prefs.DoubleBondWidth);
                    cLine = molRenderer.GetStyledLine(bnd, this, drawColor, pa.x, pa.y, pb.x, pb.y, CALSARIX.Draw.Renderer.Preferences.DisplayPreferences.PEN_DASH_DOT, crossings);
                    canvasObjects.Add(cLine);
                    RedrawCrossedBonds(bnd, drawColor);
                }
                else
                {
                    cLine.Points[0].Set(pa.x, pa.y, pa.z);
                    cLine.Points[1].Set(pb.x, pb.y, pb.z);
                }
            }

            // Whichever line ended up in cLine gets the current width and is added once.
            if (cLine != null)
            {
                cLine.LineWidth = line_thickness;
                if (!canvasObjects.Contains(cLine))
                {
                    canvasObjects.Add(cLine);
                }
            }
            return canvasObjects;
        }

        /// <summary>
        /// Draws coordination and hydrogen bonds. A coordination bond without its own display
        /// choice becomes a plain line when the preference is IONIC or when haptic display is on
        /// and the bond is hapto, otherwise a dative arrow. Hydrogen bonds use the HBond2 dash for
        /// HBOND2 and the HBond1 dash for any other value. A stored line is kept only when no
        /// branch creates a new one.
        /// </summary>
        private List<CanvasObject> DrawZeroOrderBond(Bond bnd, Point3d pa, Point3d pb, Color drawColor, Bond.BondTypeEnum order)
        {
            var canvasObjects = new List<CanvasObject>();
                
            CanvasLine cLine = null;
            
            List<CanvasObject> stored = GetCanvasObjectsForNode(bnd);
            if (stored != null)
            {
                foreach (CanvasObject co in stored)
                {
                    if (co is CanvasLine)
                    {
                        cLine = (CanvasLine) co;
                        break;
                    }
                }
            }

            var crossings = bnd.GetCrossedPoints(pa, pb, prefs.BondLineThickness, prefs.DoubleBondWidth);
            // spacing is the bond's Spacing converted from sketch units when positive, else
            // WedgeWidth scaled by sketch units per angstrom; it and four times it are passed to
            // GetArrowHeads.
            double spacing = bnd.Spacing > 0 ? (double)(bnd.Spacing) / SkcWriter.SKETCH_UNITS_PER_OBJECT_UNIT : prefs.WedgeWidth * SkcWriter.SKETCH_UNITS_PER_ANGSTROM;
            if (order == Bond.BondTypeEnum.COORDINATION_BOND)
            {
                // A display set on the bond wins over the preference; only Empty falls back to the
                // defaults.
                Bond.ZeroOrderBondDisplayEnum zob_display = bnd.ZeroOrderBondDisplay;
                if (zob_display == Bond.ZeroOrderBondDisplayEnum.Empty)
                {
                    if (prefs.CoordinationBondDefaultDisplay == DisplayPreferences.CoordinationBondDefaultDisplayType.IONIC || (prefs.HapticBondDisplay && bnd.MultiEndPoints == Bond.MultiEndPointsEnum.Hapto)) zob_display = Bond.ZeroOrderBondDisplayEnum.COORD;
                    else zob_display = Bond.ZeroOrderBondDisplayEnum.DATIVE;
                }

                if (zob_display == Bond.ZeroOrderBondDisplayEnum.COORD)
                { // Solid line
                    cLine = molRenderer.GetStyledLine(bnd, this, drawColor, pa.x, pa.y, pb.x, pb.y, null, crossings);
                    canvasObjects.Add(cLine);
                }
                else if (zob_display == Bond.ZeroOrderBondDisplayEnum.DATIVE)
                { // Arrow
                    cLine = molRenderer.GetStyledLine(bnd, this, drawColor, pa.x, pa.y, pb.x, pb.y, null, crossings);
                    // The arrow heads are added ahead of the line itself.
                    canvasObjects.AddRange(cLine.GetArrowHeads(1, true, spacing, spacing * 4, 2.0, 2.0));
                    canvasObjects.Add(cLine);
                }
            }
            else if (order == Bond.BondTypeEnum.HYDROGEN_BOND)
            {
                switch (bnd.ZeroOrderBondDisplay)
                {
                    case Bond.ZeroOrderBondDisplayEnum.HBOND2: // Dotted line with large space
                    {
                        cLine = molRenderer.GetStyledLine(bnd, this, drawColor, pa.x, pa.y, pb.x, pb.y, prefs.HBond2DisplayDash, crossings);
                        canvasObjects.Add(cLine);
                        break;
                    }
                    default: // Dotted line with small space
                    {
                        cLine = molRenderer.GetStyledLine(bnd, this, drawColor, pa.x, pa.y, pb.x, pb.y, prefs.HBond1DisplayDash, crossings);
                        canvasObjects.Add(cLine);
                        break;
                    }
                }
                // Only the hydrogen bond branch ages up crossed bonds.
                RedrawCrossedBonds(bnd, drawColor);
            }
            // Add it
            if (cLine != null)
            {
                cLine.LineWidth = line_thickness;
                if (!canvasObjects.Contains(cLine))
                {
                    canvasObjects.Add(cLine);
                }
            }
            return canvasObjects;
        }

        /// <summary>
        /// Ages up every bond this one crosses, and both atoms of each, after a line with crossing
        /// gaps has been created. A bond with no crossed bonds is left alone.
        /// </summary>
        private void RedrawCrossedBonds(Bond bond, Color drawColor)
        {
            ArrayList crossedBonds = bond.GetCrossedBonds();
            if (crossedBonds != null)
            {
                foreach (Bond cr in crossedBonds)
                {
                    // AgeUp and redraw
                    cr.AgeUp();
                    cr.GetAtom(0).AgeUp();
                    cr.GetAtom(1).AgeUp();
                }
            }
        }

        /// <summary>
        /// INORGANIC bonds in DottedBonds mode: one PEN_DASH_DOT_3 line at the current width.
        /// </summary>
        private List<CanvasObject> DrawDottedBond(Bond bnd, Point3d pa, Point3d pb, Color drawColor)
        {
            CanvasLine cLine = molRenderer.GetStyledLine(bnd, this, drawColor, pa.x, pa.y, pb.x, pb.y, CALSARIX.Draw.Renderer.Preferences.DisplayPreferences.PEN_DASH_DOT_3);
            cLine.LineWidth = line_thickness;
            return new List<CanvasObject> {cLine};
        }

        /// <summary>
        /// Draws the DOWN bond as short dashes along the axis: dashes of half the hash spacing
        /// alternate with spaces of a full hash spacing, starting with a dash at pa. Example:
        /// length 10 and spacing 4 give dashes 0–2 and 6–8, then the next space overshoots and
        /// drawing stops; with length 7 the last dash runs from 6 to pb at 7.
        /// </summary>
        private List<CanvasObject> DrawAlternateDownBond(Bond b, Point3d pa, Point3d pb, Color drawColor)
        {
            var canvasObjects = new List<CanvasObject>();                       
            var dist = pa.DistanceXY(pb);
            
            var hashSpacing = b.HashSpacing > 0 ? (double)(b.HashSpacing) / SkcWriter.SKETCH_UNITS_PER_OBJECT_UNIT
                : prefs.DashSpacing * SkcWriter.SKETCH_UNITS_PER_ANGSTROM;

            // Hash spacing comes from the bond's HashSpacing converted from sketch units when
            // positive, else DashSpacing scaled by sketch units per angstrom.
            var gap = hashSpacing / 2;
            // Stereo group colouring from GetDrawColor replaces the colour passed in when it
            // applies.
            drawColor = GetDrawColor(b, drawColor);
            var lastPoint = pa;
            Point3d nextPoint = null;
            CanvasLine line = null;
            double done = 0;
            var currGap = gap;
            var onGap = true;
            // onGap is true while the next step draws a dash, false while it skips a space. A
            // zero-length bond never enters the loop.
            while (done < dist)
            {
                nextPoint = Point3d.ProjectPoint(lastPoint, currGap, pb);
                done += currGap;
                if (done > dist)
                { // Last dash
                    // On overshoot a dash in progress is finished at pb, while a space ends the
                    // drawing.
                    if (!onGap) break;
                    line = molRenderer.GetStyledLine(b, this, drawColor, lastPoint.x, lastPoint.y, pb.x, pb.y);
                    line.LineWidth = line_thickness;
                    canvasObjects.Add(line);
                }
                else
                {
                    if (onGap)
                    {
                        line = molRenderer.GetStyledLine(b, this, drawColor, lastPoint.x, lastPoint.y, nextPoint.x, nextPoint.y);
                        line.LineWidth = line_thickness;
                        canvasObjects.Add(line);
                        onGap = false;
                        currGap = hashSpacing;
                    }
                    else
                    {
                        onGap = true;
                        currGap = gap;
                    }
                    lastPoint = nextPoint;
                }
            }
            return canvasObjects;
        }

        /// <summary>
        /// Hashed wedge: short lines across the bond every hashSpacing from pa, each reaching frac
        /// × pp to both sides, where frac is the share of the length travelled, so the first hash
        /// at pa has zero width. Example: length 10 and spacing 3 give hashes at 0, 3, 6 and 9 with
        /// half-widths 0, 0.3, 0.6 and 0.9 of |pp|.
        /// </summary>
        private List<CanvasObject> DrawDashedWedge(Bond b, Point3d pa, Point3d pb, Color drawColor)
        {
            var canvasObjects = new List<CanvasObject>();
                
            double spacing = b.Spacing > 0 ? (double)(b.Spacing) / SkcWriter.SKETCH_UNITS_PER_OBJECT_UNIT
                : prefs.WedgeWidth * SkcWriter.SKETCH_UNITS_PER_ANGSTROM;

            // pp sets the full half-width at pb, (spacing + line_thickness) / 2, so the wedge
            // widens with the pen.
            Point3d pp = Point3d.NormalToLine(pa.x, pa.y, pb.x, pb.y, (spacing + line_thickness) / 2);
            Point3d pu = Point3d.UnitVector(pa.x, pa.y, pb.x, pb.y);
            
            var hashSpacing = b.HashSpacing > 0 ? (double)(b.HashSpacing) / SkcWriter.SKETCH_UNITS_PER_OBJECT_UNIT
                : prefs.DashSpacing * SkcWriter.SKETCH_UNITS_PER_ANGSTROM;

            double dist = 0;
            // The same stereo group colouring as GetDrawColor, written out inline.
            if (b.GetParent(HighlightInfo.OTYPE) == null)
            {
                if (prefs.StereoGroupDisplay == StereoGroupDisplayMode.BondsOnly || prefs.StereoGroupDisplay == StereoGroupDisplayMode.LabelsAndBonds)
                {
                    int rxnStatus = b.ReactingCenterStatus;
                    if (!drawchangingmarkscolor || rxnStatus == 0 || rxnStatus == 2)
                    {
                        var ct = (ChemText)b.GetAtom(0).GetParent(ChemText.OTYPE);
                        if (ct != null)
                        {
                            var sg = (StereoGroup)ct.GetParent(StereoGroup.OTYPE);
                            if (sg != null)
                            {
                                StereoGroup.StereoGroupType type = sg.Type;
                                if (type == StereoGroup.StereoGroupType.Or)
                                {
                                    drawColor = prefs.StereoAndColor;
                                    for (int number = sg.Number, i = 1; i < number; ++i)
                                    {
                                        drawColor = ControlPaint.Light(drawColor);
                                    }
                                }
                                else if (type == StereoGroup.StereoGroupType.And)
                                {
                                    drawColor = prefs.StereoOrColor;
                                    for (int number = sg.Number, i = 1; i < number; ++i)
                                    {
                                        drawColor = ControlPaint.Light(drawColor);
                                    }
                                }
                                else if (type == StereoGroup.StereoGroupType.Absolute)
                                {
                                    drawColor = prefs.StereoAbsColor;
                                }
                            }
                        }
                    }
                }
            }
            // A zero length skips the loop and returns no hashes.
            double length = pa.Distance(pb.x, pb.y);
            dist = 0;
            while (dist < length)
            {
                double frac = dist / length;
                // Each hash is centred on the axis point pa + dist × pu.
                CanvasLine cl = molRenderer.GetStyledLine(b, this, drawColor, pa.x + dist * pu.x + frac * pp.x, pa.y + dist * pu.y + frac * pp.y, pa.x + dist * pu.x - frac * pp.x, pa.y + dist * pu.y - frac * pp.y);
                cl.LineWidth = line_thickness;
                canvasObjects.Add(cl);
                dist += hashSpacing;
            }
            return canvasObjects;
        }

        /// <summary>
        /// Stereo group colour for a bond that is not highlighted, when the display shows stereo
        /// groups on bonds and no red reaction colour applies. The group comes from the ChemText
        /// parent of the bond's first atom. Or starts from StereoAndColor and And from
        /// StereoOrColor, each lightened once per group number above one (Number 3 lightens twice),
        /// and Absolute uses StereoAbsColor. Otherwise the colour passed in is returned.
        /// </summary>
        private Color GetDrawColor(Bond b, Color drawColor)
        {
            if (b.GetParent(HighlightInfo.OTYPE) == null)
            {
                if (prefs.StereoGroupDisplay == StereoGroupDisplayMode.BondsOnly || prefs.StereoGroupDisplay == StereoGroupDisplayMode.LabelsAndBonds)
                {
                    int rxnStatus = b.ReactingCenterStatus;
                    if (!drawchangingmarkscolor || rxnStatus == 0 || rxnStatus == 2)
                    {
                        var ct = (ChemText)b.GetAtom(0).GetParent(ChemText.OTYPE);
                        if (ct != null)
                        {
                            var sg = (StereoGroup)ct.GetParent(StereoGroup.OTYPE);
                            if (sg != null)
                            {
                                StereoGroup.StereoGroupType type = sg.Type;
                                if (type == StereoGroup.StereoGroupType.Or)
                                {
                                    drawColor = prefs.StereoAndColor;
                                    for (int number = sg.Number, i = 1; i < number; ++i)
                                    {
                                        drawColor = ControlPaint.Light(drawColor);
                                    }
                                }
                                else if (type == StereoGroup.StereoGroupType.And)
                                {
                                    drawColor = prefs.StereoOrColor;
                                    for (int number = sg.Number, i = 1; i < number; ++i)
                                    {
                                        drawColor = ControlPaint.Light(drawColor);
                                    }
                                }
                                else if (type == StereoGroup.StereoGroupType.Absolute)
                                {
                                    drawColor = prefs.StereoAbsColor;
                                }
                            }
                        }
                    }
                }
            }
            return drawColor;
        }

        /// <summary>
        /// Wavy bond drawn as one polyline. Points are placed every 0.7 × spacing along the axis,
        /// alternating sides with an offset that grows linearly from zero at pa to pp, and a final
        /// point lands on pb. distanceSq holds the plain distance.
        /// </summary>
        private List<CanvasObject> DrawZigZagWedge(Bond b, Point3d pa, Point3d pb, Color drawColor)
        {
            double spacing = b.Spacing > 0 ? (double)(b.Spacing) / SkcWriter.SKETCH_UNITS_PER_OBJECT_UNIT 
                : prefs.WedgeWidth * SkcWriter.SKETCH_UNITS_PER_ANGSTROM;
            Point3d pp = Point3d.NormalToLine(pa.x, pa.y, pb.x, pb.y, (spacing + line_thickness) / 2);
            Point3d pu = Point3d.UnitVector(pa.x, pa.y, pb.x, pb.y);
            double spacing2 = b.Spacing > 0 ? (double)(b.Spacing) / SkcWriter.SKETCH_UNITS_PER_OBJECT_UNIT 
                : prefs.WedgeWidth * SkcWriter.SKETCH_UNITS_PER_ANGSTROM;
            // Example: spacing 5 gives a step of 3.5 along the bond.
            spacing2 *= 0.7;
            double dist = 0;
            int c = 1; // sign change
            CanvasLine cl = molRenderer.GetLineObject(b, drawColor);
            cl.LineWidth = line_thickness;
            double distanceSq = pa.Distance(pb.x, pb.y);
            dist = 0;
            while (dist < distanceSq)
            {
                double frac = dist / distanceSq;
                cl.AddPoint(pa.x + dist * pu.x + c * frac * pp.x, pa.y + dist * pu.y + c * frac * pp.y);
                c = -c;
                dist += spacing2;
            }
            cl.AddPoint(pb.x, pb.y);
            cl.CanvasLayer = MoleculeRenderer.BOND_LAYER;
            return new List<CanvasObject> {cl};
        }

        /// <summary>
        /// Rectangle of half-width (spacing + line_thickness) / 2 around the segment pa–pb, filled
        /// with the bond colour.
        /// </summary>
        private List<CanvasObject> DrawAlternateUpBond(Bond b, Point3d pa, Point3d pb, Color drawColor)
        {
            var canvasObjects = new List<CanvasObject>();
                
            var spacing = b.Spacing > 0 ? (double)(b.Spacing) / SkcWriter.SKETCH_UNITS_PER_OBJECT_UNIT
                : prefs.WedgeWidth * SkcWriter.SKETCH_UNITS_PER_ANGSTROM;

            // Stereo group colouring is applied here as well, through GetDrawColor.
            var pp = Point3d.NormalToLine(pa.x, pa.y, pb.x, pb.y, (spacing + line_thickness) / 2);
            drawColor = GetDrawColor(b, drawColor);
            var bond = new CanvasPolygon(drawColor, Color.Empty);

            var p1 = new Point3d(pa);
            p1.Add(pp);
            var p2 = new Point3d(pb);
            p2.Add(pp);

            var p3 = new Point3d(pa);
            p3.Subtract(pp);
            var p4 = new Point3d(pb);
            p4.Subtract(pp);
                
            bond.AddPoint(p1.x, p1.y);
            bond.AddPoint(p2.x, p2.y);
            bond.AddPoint(p4.x, p4.y);
            bond.AddPoint(p3.x, p3.y);
                
            bond.smooth = true;
            if (this.AssociatedUI)
            {
                // With a UI the shape is not selectable; the invisible polygon from
                // GetCanvasObjects or Draw takes selection.
                bond.Selectable = false;
            }
            bond.CanvasLayer = MoleculeRenderer.BOND_LAYER;
            canvasObjects.Add(bond);
            return canvasObjects;
        }

        /// <summary>
        /// Solid wedge: the pa end is line_thickness wide, the pb end spreads (spacing +
        /// line_thickness) / 2 to each side, and pb itself sits in the middle of the wide edge,
        /// giving five points. Or and And groups are lightened by their position in the molecule's
        /// group list rather than by their number, and at most four times.
        /// </summary>
        private List<CanvasObject> DrawSolidWedge(Bond bond, Point3d pa, Point3d pb, Color drawColor, bool thicker)
        {
                
            double spacing = bond.Spacing > 0 ? (double)(bond.Spacing) / SkcWriter.SKETCH_UNITS_PER_OBJECT_UNIT 
                : prefs.WedgeWidth * SkcWriter.SKETCH_UNITS_PER_ANGSTROM;
            Point3d pp = Point3d.NormalToLine(pa.x, pa.y, pb.x, pb.y, (spacing + line_thickness) / 2);
            // pn is half the pen width, so the narrow end is as wide as a plain line rather than a
            // point.
            Point3d pn = Point3d.NormalToLine(pb.x, pb.y, pa.x, pa.y, line_thickness / 2);
            
            CanvasPolygon cPoly = null;
            if (bond.GetParent(HighlightInfo.OTYPE) == null)
            {
                if (prefs.StereoGroupDisplay == StereoGroupDisplayMode.LabelsAndBonds || prefs.StereoGroupDisplay == StereoGroupDisplayMode.BondsOnly)
                {
                    int status = bond.ReactingCenterStatus;
                    if (!drawchangingmarkscolor || status == 0 || status == 2)
                    {
                        var ct = (ChemText)bond.GetAtom(0).GetParent(ChemText.OTYPE);
                        if (ct != null)
                        {
                            var sg = (StereoGroup)ct.GetParent(StereoGroup.OTYPE);
                            if (sg != null) 
                            {
                                StereoGroup.StereoGroupType type = sg.Type;
                                if (type == StereoGroup.StereoGroupType.Or)
                                {   
                                    drawColor = prefs.StereoAndColor;
                                    int number = sg.Number;
                                    object[] groupNumbers = StereoGroup.GetGroupNumberList(molRenderer.Molecule, StereoGroup.StereoGroupType.Or);
                                    if (groupNumbers!=null && groupNumbers.Length > 0)
                                    {
                                        // Lightens once for each group number listed before this
                                        // one. Example: list [1, 2, 3] and number 3 lighten twice;
                                        // with ten groups and the last number, lighting reaches 5
                                        // after four lightenings and the loop stops.
                                        for (int i2 = 0, lighting = 1; i2 < groupNumbers.Length; i2++)
                                        {
                                            if (((int)groupNumbers[i2] == number) || (lighting >= 5)) break;
                                            drawColor = ControlPaint.Light(drawColor);
                                            lighting++;
                                        }
                                    }
                                }
                                else if (type == StereoGroup.StereoGroupType.And)
                                {
                                    drawColor = prefs.StereoOrColor;
                                    int number = sg.Number;
                                    object[] groupNumbers = StereoGroup.GetGroupNumberList(molRenderer.Molecule, StereoGroup.StereoGroupType.And);
                                    if (groupNumbers!=null && groupNumbers.Length >0)
                                    {
                                        for (int i2 = 0, lighting = 1; i2 < groupNumbers.Length; i2++)
                                        {
                                            if (((int)groupNumbers[i2] == number) || (lighting >= 5)) break;
                                            drawColor = ControlPaint.Light(drawColor);
                                            lighting++;
                                        }
                                    }
                                }
                                else if (type == StereoGroup.StereoGroupType.Absolute)
                                {
                                    drawColor = prefs.StereoAbsColor;
                                }
                            }
                        }
                    }
                }
            }
            cPoly = new CanvasPolygon(drawColor, Color.Empty);   
                
            var f2 = new Point3d(pb);
            f2.Add(pp);

            var b1 = new Point3d(pb);
            b1.Subtract(pp);

            var p1 = new Point3d(pa);
            p1.Add(pn);
            var p2 = new Point3d(pa);
            p2.Subtract(pn);

            var atom1 = bond.GetAtom(1);
            var superSg = bond.GetContractedSuperParent();

            // When atom1 is not in the bond's contracted group and shows no label,
            // ClipLineToAtomBonds is called for both long edges at the pb end.
            if(superSg == null || !superSg.HasChild(atom1))
            {
                if (!molRenderer.HasVisibleObjects(atom1))
                {
                    ClipLineToAtomBonds(bond, atom1, f2, p1);
                    ClipLineToAtomBonds(bond, atom1, b1, p2);
                }
            }

            // Point order p1, p2, f2, pb, b1 is the 5-point layout that ClipCanvasObjectsToText
            // splits.
            cPoly.AddPoint(p1.x, p1.y);
            cPoly.AddPoint(p2.x, p2.y);
            cPoly.AddPoint(f2.x, f2.y);
            cPoly.AddPoint(pb.x, pb.y);
            cPoly.AddPoint(b1.x, b1.y);
            cPoly.smooth = true;
            if (this.AssociatedUI)
            {
                cPoly.Selectable = false;
            }

            cPoly.CanvasLayer = bond.ZLayer;
            cPoly.CanvasLayer = MoleculeRenderer.BOND_LAYER;

            return new List<CanvasObject> { cPoly };
        }

        /// <summary>
        /// Crossed double bond: two lines joining opposite offsets, forming an X across the axis.
        /// The offset per side is x0 × spacing / 2, with spacing as Spacing / 100 or
        /// DoubleBondWidth, and x0 as the bond length capped at the average when it exceeds 110% of
        /// it. Example: DoubleBondWidth 0.18 and x0 1.0 give 0.09 per side.
        /// </summary>
        private List<CanvasObject> DrawDoubleEitherWedge(Bond b, Point3d pa, Point3d pb, Color drawColor)
        {
            double spacing = b.Spacing>0 ? b.Spacing/100.0 : prefs.DoubleBondWidth;
            var x0 = (((b.Length()) > (this.AverageBondLength*1.1))?this.AverageBondLength:b.Length());
            Point3d p1 = Point3d.NormalToLine(pa.x, pa.y, pb.x, pb.y, x0*spacing/2);
            var l0 = molRenderer.GetStyledLine(b, this, drawColor, pa.x+p1.x, pa.y+p1.y, pb.x-p1.x, pb.y-p1.y);
            var l1 = molRenderer.GetStyledLine(b, this, drawColor, pa.x-p1.x, pa.y-p1.y, pb.x+p1.x, pb.y+p1.y);
            l0.LineWidth = line_thickness;
            l1.LineWidth = line_thickness;
            return new List<CanvasObject> {l0, l1};
        }
            
        /// <summary>
        /// Triple bond: a middle line on pa–pb and two side lines offset by ±x0 × spacing. Up to
        /// three stored CanvasLines are reused in order (+offset, middle, −offset). New side lines
        /// are shortened at each end where they meet another bond of that atom, while reused ones
        /// are moved without shortening.
        /// </summary>
        private List<CanvasObject> DrawTripleBond(Bond b, Point3d pa, Point3d pb, Color drawColor, Bond.BondTypeEnum order)
        {
            var canvasObjects = new List<CanvasObject>();
            double spacing = b.Spacing>0 ? b.Spacing/100.0 : prefs.DoubleBondWidth;
            var x0 = (((b.Length()) > (AverageBondLength*1.1))?AverageBondLength:b.Length());
            Point3d p1 = Point3d.NormalToLine(pa.x, pa.y, pb.x, pb.y, x0*spacing);
            CanvasLine cLine = null;
            CanvasLine cLine1 = null;
            CanvasLine cLine2 = null;
            // Stored lines are matched by position in the list, so the first three CanvasLines are
            // assumed to be in the same roles as when created.
            List<CanvasObject> stored = this.GetCanvasObjectsForNode(b);
            
            if (stored != null)
            {
                foreach (CanvasObject co in stored)
                {
                    if (co is CanvasLine)
                    {
                        if (cLine == null)
                        {
                            cLine = (CanvasLine) co;
                        }
                        else if (cLine1 == null)
                        {
                            cLine1 = (CanvasLine) co;
                        }
                        else if (cLine2 == null)
                        {
                            cLine2 = (CanvasLine) co;
                            break;
                        }
                    }
                }
            }

            var a0 = b.GetAtom(0);
            var a1 = b.GetAtom(1);
            // unitVector is one eighth of Point3d.Vector(pa, pb). The side line is lengthened by
            // it for the intersection test, and the cut point is moved back by it, leaving a small
            // gap before the other bond.
            Point3d unitVector = Point3d.Vector(pa, pb);
            unitVector.Scale(0.125);
            if (cLine == null)
            {                  
                var ap = new Point3d(pa.x+p1.x, pa.y+p1.y); 
                var bp = new Point3d(pb.x+p1.x, pb.y+p1.y);

                // Each other bond at atom0 that the lengthened side line crosses moves ap, so with
                // several crossings the last one found wins.
                if(a0.BondCount > 1)
                {
                    foreach(Bond tb in a0.GetParentsOfType(Bond.OTYPE))
                    {
                        if(tb != b)
                        {
                            double[] intersecting = CanvasObject.lineIntersects(ap.x - unitVector.x, ap.y - unitVector.y, bp.x + unitVector.x, bp.y + unitVector.y, tb.GetAtom(0).Xyz.x, tb.GetAtom(0).Xyz.y, tb.GetAtom(1).Xyz.x, tb.GetAtom(1).Xyz.y);

                            if(intersecting != null)
                            {
                                ap.x = intersecting[0] + unitVector.x;
                                ap.y = intersecting[1] + unitVector.y;
                            }
                        }
                    }
                }

                if(a1.BondCount > 1)
                {
                    foreach(Bond tb in a1.GetParentsOfType(Bond.OTYPE))
                    {
                        if(tb != b)
                        {
                            double[] intersecting = CanvasObject.lineIntersects(ap.x - unitVector.x, ap.y - unitVector.y, bp.x + unitVector.x, bp.y + unitVector.y, tb.GetAtom(0).Xyz.x, tb.GetAtom(0).Xyz.y, tb.GetAtom(1).Xyz.x, tb.GetAtom(1).Xyz.y);

                            if(intersecting != null)
                            {
                                bp.x = intersecting[0] - unitVector.x;
                                bp.y = intersecting[1] - unitVector.y;
                            }
                        }
                    }
                }

                var crossings = b.GetCrossedPoints(ap, bp, prefs.BondLineThickness, prefs.DoubleBondWidth);
                cLine = molRenderer.GetStyledLine(b, this, drawColor, ap.x, ap.y, bp.x, bp.y, null, crossings);
                canvasObjects.Add(cLine);
                RedrawCrossedBonds(b, drawColor);
            }
            else
            {
                cLine.Points[0].Set(pa.x+p1.x, pa.y+p1.y, pa.z+p1.z); 
                cLine.Points[1].Set(pb.x+p1.x, pb.y+p1.y, pb.z+p1.z); 
            }

            if (cLine1 == null)
            {
                // DOUBLE_OR_TRIPLE draws the middle line with PEN_DASH_DOT_2 and no crossing gaps.
                if (order == Bond.BondTypeEnum.DOUBLE_OR_TRIPLE)
                {
                    double[] dots = CALSARIX.Draw.Renderer.Preferences.DisplayPreferences.PEN_DASH_DOT_2;
                    cLine1 = molRenderer.GetStyledLine(b, this, drawColor, pa.x, pa.y, pb.x, pb.y, dots);
                }
                else
                {
                    ArrayList crossings = b.GetCrossedPoints(pa, pb, prefs.BondLineThickness, prefs.DoubleBondWidth);
                    cLine1 = molRenderer.GetStyledLine(b, this, drawColor, pa.x, pa.y, pb.x, pb.y, null, crossings);
                    RedrawCrossedBonds(b, drawColor); // bond was at age zero
                }
                canvasObjects.Add(cLine1);
            }
            else
            {
                cLine1.Points[0].Set(pa.x, pa.y, pa.z);
                cLine1.Points[1].Set(pb.x, pb.y, pb.z);
            }

            // The −offset side line gets the same shortening as the +offset one.
            if (cLine2 == null)
            {
                Point3d ap = new Point3d(pa.x-p1.x, pa.y-p1.y); 
                Point3d bp = new Point3d(pb.x-p1.x, pb.y-p1.y);

                if(a0.BondCount > 1)
                {
                    foreach(Bond tb in a0.GetParentsOfType(Bond.OTYPE))
                    {
                        if(tb != b)
                        {
                            double[] intersecting = CanvasObject.lineIntersects(ap.x - unitVector.x, ap.y - unitVector.y, bp.x + unitVector.x, bp.y + unitVector.y, tb.GetAtom(0).Xyz.x, tb.GetAtom(0).Xyz.y, tb.GetAtom(1).Xyz.x, tb.GetAtom(1).Xyz.y);

                            if(intersecting != null)
                            {
                                ap.x = intersecting[0] + unitVector.x;
                                ap.y = intersecting[1] + unitVector.y;
                            }
                        }
                    }
                }

                if(a1.BondCount > 1)
                {
                    foreach(Bond tb in a1.GetParentsOfType(Bond.OTYPE))
                    {
                        if(tb != b)
                        {
                            double[] intersecting = CanvasObject.lineIntersects(ap.x - unitVector.x, ap.y - unitVector.y, bp.x + unitVector.x, bp.y + unitVector.y, tb.GetAtom(0).Xyz.x, tb.GetAtom(0).Xyz.y, tb.GetAtom(1).Xyz.x, tb.GetAtom(1).Xyz.y);

                            if(intersecting != null)
                            {
                                bp.x = intersecting[0] - unitVector.x;
                                bp.y = intersecting[1] - unitVector.y;
                            }
                        }
                    }
                }

                {
                    ArrayList crossings = b.GetCrossedPoints(ap, bp, prefs.BondLineThickness, prefs.DoubleBondWidth);
                    cLine2 = molRenderer.GetStyledLine(b, this, drawColor, ap.x, ap.y, bp.x, bp.y, null, crossings);
                    canvasObjects.Add(cLine2);
                    RedrawCrossedBonds(b, drawColor);
                }
            }
            else
            {
                cLine2.Points[0].Set(pa.x-p1.x, pa.y-p1.y, pa.z-p1.z); 
                cLine2.Points[1].Set(pb.x-p1.x, pb.y-p1.y, pb.z-p1.z); 
            }

            // Every line gets the current width and is added to the returned list here.
            if (cLine != null)
            {
                cLine.LineWidth = line_thickness;
                canvasObjects.Add(cLine);
            }
            if (cLine1 != null)
            {
                cLine1.LineWidth = line_thickness;
                canvasObjects.Add(cLine1);
            }
            if (cLine2 != null)
            {
                cLine2.LineWidth = line_thickness;
                canvasObjects.Add(cLine2);
            }
            return canvasObjects;
        }

        /// <summary>
        /// Ordinary double bond, without the haptic dotted style.
        /// </summary>
        private List<CanvasObject> DrawDoubleBond(Bond b, Point3d pa, Point3d pb, Color drawColor, Bond.BondTypeEnum order)
        {
            return DrawDoubleBond(b, pa, pb, drawColor, order, false);
        }

        /// <summary>
        /// Double bond drawing. cLine is the first line and cLine1 the second, reused from stored
        /// lines when present. SINGLE_OR_DOUBLE dashes both lines and SINGLE_OR_AROMATIC dash-dots
        /// both; AROMATIC dashes and DOUBLE_OR_AROMATIC dash-dots only the second; a haptic bond
        /// with the Dotted style dots the second; plain DOUBLE stays solid. The side of the second
        /// line follows the ring and neighbour directions, and a bond whose ends both count as
        /// single is centred.
        /// </summary>
        private List<CanvasObject> DrawDoubleBond(Bond b, Point3d pa, Point3d pb, Color drawColor, Bond.BondTypeEnum order, bool isHapticDoubleBond)
        {
            var canvasObjects = new List<CanvasObject>();

            double[] dashList = null;
            double[] dashList1 = null;
            if(isHapticDoubleBond && prefs.HapticBondStyle == HapticBondStyleMode.Dotted)
            {
                dashList1 = CALSARIX.Draw.Renderer.Preferences.DisplayPreferences.PEN_DASH_DOT_1;
            }
            else if (order == Bond.BondTypeEnum.AROMATIC || order == Bond.BondTypeEnum.SINGLE_OR_DOUBLE)
            {
                dashList1 = CALSARIX.Draw.Renderer.Preferences.DisplayPreferences.PEN_DASH;
            }
            else if(order == Bond.BondTypeEnum.DOUBLE_OR_AROMATIC || order == Bond.BondTypeEnum.SINGLE_OR_AROMATIC)
            {
                dashList1 = CALSARIX.Draw.Renderer.Preferences.DisplayPreferences.PEN_DASH_DOT;
            }

                
            if (order == Bond.BondTypeEnum.SINGLE_OR_DOUBLE)
            {
                dashList = CALSARIX.Draw.Renderer.Preferences.DisplayPreferences.PEN_DASH;
            }
            else if(order == Bond.BondTypeEnum.SINGLE_OR_AROMATIC)
            {
                dashList = CALSARIX.Draw.Renderer.Preferences.DisplayPreferences.PEN_DASH_DOT;
            }

            // shift is the offset to the second line: x0 × spacing along the normal, with x0
            // capped at the average when the bond exceeds 110% of it.
            double spacing = b.Spacing > 0 ? b.Spacing / 100.0 : prefs.DoubleBondWidth;
            double x0 = ((b.Length()) > (AverageBondLength * 1.1)) ? AverageBondLength : b.Length();
            var shift = Point3d.NormalToLine(pa.x, pa.y, pb.x, pb.y, x0 * spacing);

            bool thisAromatic = b.Prop_Aromatic;
            ArrayList thisRing = b.GetParentsOfType(Ring.OTYPE);
            // Ring choice: a non-aromatic bond takes its first ring, and an aromatic bond takes
            // the first aromatic ring, or none. With several rings and no aromatic ring chosen,
            // the first IsAromaticCandidate ring is used.
            if (thisRing != null)
            {
                Ring ring = null;
                int ringSize = thisRing.Count;
                for (int k = 0; k < ringSize; k++)
                {
                    ring = (Ring)thisRing[k];
                    if (!thisAromatic || ring.PropAromatic) // Find first convenient ring
                    {
                        break;
                    }
                    else
                    {
                        ring = null;
                    }
                }
                if (ringSize > 1) // Try to find a good one if there are more than one ring
                {
                    if ((ring == null) || !(ring.PropAromatic))
                    {
                        foreach (Ring r in thisRing)
                        {
                            if (r.IsAromaticCandidate())
                            {
                                ring = r;
                                break;
                            }
                        }
                    }
                }
                // shift is negated when its dot product with Point3d.UnitVector(ring centre, pa)
                // is positive, which fixes the second line's side relative to the ring centre. A
                // ring without a centre leaves shift as it is.
                if (ring != null)
                {
                    var tempPoint = ring.RingCenter();
                    if (tempPoint != null &&
                        ((Point3d.UnitVector(tempPoint, pa)).Dot(shift) > 0))
                    {
                        shift.Negate();
                    }
                }
            }

            Atom atom0 = b.GetAtom(0);
            Atom atom1 = b.GetAtom(1);
            var b1 = atom0.BondCount;
            var b2 = atom1.BondCount;
            var hasText0 = molRenderer.HaveVisibleCanvasText(b.GetAtom(0), "atom_symbol_or_alias");
            var hasText1 = molRenderer.HaveVisibleCanvasText(b.GetAtom(1), "atom_symbol_or_alias");
            bool crossedDouble = false;
            var bondStereo = b.Stereo;
            // DOUBLE_EITHER is always centred. Otherwise an end with exactly two bonds can flip
            // the side, and this applies whether or not a ring was found above.
            if (bondStereo == Bond.StereoBondTypeEnum.DOUBLE_EITHER)
            {
                crossedDouble = true;
            }
            else if (b1 == 2 || b2 == 2)
            {
                // b1Sing is true when shift points along atom0's VectorSumOfBonds (positive dot
                // product). With two two-bond ends, shift is negated only when both are true; with
                // one, when that one is true.
                bool b1Sing = false;
                bool b2Sing = false;
                if (b1 == 2)
                {
                    b1Sing = ((shift.Dot(b.GetAtom(0).VectorSumOfBonds())) > 0);
                }
                if (b2 == 2)
                {
                    b2Sing = ((shift.Dot(b.GetAtom(1).VectorSumOfBonds())) > 0);
                }
                if ((b1 == 2) && (b2 == 2))
                {
                    if (b1Sing)
                    {
                        if (b2Sing)
                        {
                            shift.Negate();
                        }
                    }
                }
                else if ((b1 == 2) & b1Sing)
                {
                    shift.Negate();
                }
                else if ((b2 == 2) & b2Sing)
                {
                    shift.Negate();
                }
            }
            else if ((b1 == 3) && (b2 == 1))
            {
                // An end with three bonds facing a one-bond end: shift is negated once if it
                // points away from the neighbour across a non-stereo bond (negative dot product).
                for (int k = 0; k < 3; k++)
                {
                    Bond bond = atom0.GetBond(k);
                    {
                        if ((b != bond) && (bond.Stereo == Bond.StereoBondTypeEnum.Empty))
                        {
                            Atom atom = bond.GetOtherAtom(atom0);
                            if (atom != null)
                            {
                                Point3d ldp4 = new Point3d(atom.Xyz);
                                ldp4.Subtract(atom0.Xyz);
                                if (shift.Dot(ldp4) < 0)
                                {
                                    shift.Negate();
                                    break;
                                }
                            }
                        }
                    }
                }
            }
            else if ((b2 == 3) && (b1 == 1))
            {
                for (int k = 0; k < 3; k++)
                {
                    Bond bond = atom1.GetBond(k);
                    {
                        if ((b != bond) && (bond.Stereo == Bond.StereoBondTypeEnum.Empty))
                        {
                            Atom atom = bond.GetOtherAtom(atom0);
                            if (atom != null)
                            {
                                Point3d ldp4 = new Point3d(atom.Xyz);
                                ldp4.Subtract(atom1.Xyz);
                                if (shift.Dot(ldp4) < 0)
                                {
                                    shift.Negate();
                                    break;
                                }
                            }
                        }
                    }
                }
            }
            // An end counts as single when it has one bond, or three bonds with this bond in no
            // ring and no stereo bond at that atom, or a visible symbol or alias.
            bool single_0 = false;
            bool single_1 = false;
            bool is_MType = thisRing != null && thisRing.Count > 0;
            bool ihs = false;
            bool ihp = false;
            for (int k = 0; k < b1; k++)
            {
                if (b.GetAtom(0).GetBond(k).Stereo != Bond.StereoBondTypeEnum.Empty)
                {
                    ihs = true;
                    break;
                }
            }
            for (int k = 0; k < b2; k++)
            {
                if (b.GetAtom(1).GetBond(k).Stereo != Bond.StereoBondTypeEnum.Empty)
                {
                    ihp = true;
                    break;
                }
            }
            if ((b1 == 1) || ((b1 == 3) && !is_MType && !ihs) ||
                hasText0)
            {
                single_0 = true;
            }
            if ((b2 == 1) || ((b2 == 3) && !is_MType && !ihp) ||
                hasText1)
            {
                single_1 = true;
            }
            // A double bond with no placement set and both ends single is centred. Example: a bond
            // from a one-bond atom to a labelled atom is centred.
            if ((b.Double_Placement == Bond.DoubleBondPlacementEnum.Empty)
                && single_0 && single_1)
            {
                crossedDouble = true;
            }

            CanvasLine cLine = null;
            CanvasLine cLine1 = null;

            // The first two stored CanvasLines are reused as the first and second lines.
            List<CanvasObject> stored = this.GetCanvasObjectsForNode(b);
            if (stored != null)
            {
                foreach (CanvasObject co in stored)
                {
                    if (co is CanvasLine)
                    {
                        if (cLine == null)
                        {
                            cLine = (CanvasLine) co;
                        }
                        else if (cLine1 == null)
                        {
                            cLine1 = (CanvasLine) co;
                            break;
                        }
                    }
                }
            }

                
            // Centred drawing halves shift so the lines sit at ±x0 × spacing / 2 about the axis.
            // DOUBLE_EITHER crosses them into an X instead, always as new lines.
            if (crossedDouble || (b.Double_Placement == Bond.DoubleBondPlacementEnum.Center))
            {
                shift.Scale(0.5);
                if (bondStereo == Bond.StereoBondTypeEnum.DOUBLE_EITHER)
                { // Crossed double bond
                    canvasObjects.Add(molRenderer.GetStyledLine(b, this, drawColor, pa.x + shift.x, pa.y + shift.y, pb.x - shift.x, pb.y - shift.y));
                    canvasObjects.Add(molRenderer.GetStyledLine(b, this, drawColor, pa.x - shift.x, pa.y - shift.y, pb.x + shift.x, pb.y + shift.y));
                }
                else
                { // Regular double bond, but close to the atoms..
                    var f1 = new Point3d(pa.x + shift.x, pa.y + shift.y);
                    var f2 = new Point3d(pb.x + shift.x, pb.y + shift.y);
                    var b1v = new Point3d(pa.x - shift.x, pa.y - shift.y);
                    var b2v = new Point3d(pb.x - shift.x, pb.y - shift.y);
                    // When atom0 has a single bond and atom1 shows nothing, both lines go through
                    // ClipLineToAtomBonds at atom1, and likewise the other way round; only the
                    // first matching case runs.
                    if ((b1 == 1) && !molRenderer.HasVisibleObjects(b.GetAtom(1)))
                    {
                        this.ClipLineToAtomBonds(b, b.GetAtom(1), f2, f1);
                        this.ClipLineToAtomBonds(b, b.GetAtom(1), b2v, b1v);
                    }
                    else if ((b2 == 1) && !molRenderer.HasVisibleObjects(b.GetAtom(0)))
                    {
                        this.ClipLineToAtomBonds(b, b.GetAtom(0), f1, f2);
                        this.ClipLineToAtomBonds(b, b.GetAtom(0), b1v, b2v);
                    }

                    // A new line gets crossing gaps and ages up crossed bonds; a reused line only
                    // has its points moved.
                    if (cLine == null)
                    {
                        ArrayList crossings = b.GetCrossedPoints(f1, f2, prefs.BondLineThickness, prefs.DoubleBondWidth);
                        cLine = molRenderer.GetStyledLine(b, this, drawColor, f1.x, f1.y, f2.x, f2.y, dashList, crossings);
                        canvasObjects.Add(cLine);
                        RedrawCrossedBonds(b, drawColor);
                    }
                    else
                    {
                        cLine.Points[0].Set(f1.x, f1.y, f1.z); 
                        cLine.Points[1].Set(f2.x, f2.y, f2.z); 
                    }

                    if (cLine1 == null)
                    {
                        ArrayList crossings = b.GetCrossedPoints(b1v, b2v, prefs.BondLineThickness, prefs.DoubleBondWidth);
                        cLine1 = molRenderer.GetStyledLine(b, this, drawColor, b1v.x, b1v.y, b2v.x, b2v.y, dashList1, crossings);
                        canvasObjects.Add(cLine1);
                        RedrawCrossedBonds(b, drawColor); // bond was at age zero
                    }
                    else
                    {
                        cLine1.Points[0].Set(b1v.x, b1v.y, b1v.z); 
                        cLine1.Points[1].Set(b2v.x, b2v.y, b2v.z); 
                    }
                }
            }
            else
            {
                // Offset drawing: the first line is the axis pa–pb and the second is shifted.
                if (cLine == null)
                {
                    ArrayList crossings = b.GetCrossedPoints(pa, pb, prefs.BondLineThickness, prefs.DoubleBondWidth);
                    cLine = molRenderer.GetStyledLine(b, this, drawColor, pa.x, pa.y, pb.x, pb.y, dashList, crossings);
                    canvasObjects.Add(cLine);
                    RedrawCrossedBonds(b, drawColor); // bond was at age zero
                }
                else
                {
                    cLine.Points[0].Set(pa.x, pa.y, pa.z); 
                    cLine.Points[1].Set(pb.x, pb.y, pb.z); 
                }

                Atom a0 = b.GetAtom(0);
                Atom a1 = b.GetAtom(1);
                Point3d unitVector = Point3d.Vector(a0.Xyz, a1.Xyz);
                unitVector.Scale(0.125);

                // Second_Right flips the side after all the automatic choices above.
                if (b.Double_Placement == Bond.DoubleBondPlacementEnum.Second_Right)
                {
                    shift.Negate();
                }

                List<CanvasObject> f1set = GetCanvasObjectsForNode(a0);
                List<CanvasObject> f2set = GetCanvasObjectsForNode(a1);
                Point3d f1 = null;
                Point3d f2 = null;

                // The inner line's ends are pulled in by one eighth of the atom-to-atom vector at
                // atoms with more than one bond and no visible label. Example: a bond of length
                // 1.0 between two unlabelled atoms with three bonds each starts and ends 0.125
                // inside.
                if (a0.BondCount == 1 || molRenderer.HasVisibleObjects(f1set))
                {
                    f1 = new Point3d(pa.x + shift.x, pa.y + shift.y);
                }
                else
                {
                    f1 = new Point3d(pa.x + shift.x + unitVector.x, pa.y + shift.y + unitVector.y);
                }

                if (a1.BondCount == 1 || molRenderer.HasVisibleObjects(f2set))
                {
                    f2 = new Point3d(pb.x + shift.x, pb.y + shift.y);
                }
                else
                {
                    f2 = new Point3d(pb.x + shift.x - unitVector.x, pb.y + shift.y - unitVector.y);
                }

                // Labelled ends are clipped against the text instead, with the same margin rule as
                // in GetCanvasObjects.
                if (molRenderer.HasVisibleObjects(f1set))
                {
                    double clipa = (b.GetAtom(0)).MarginWidth > 0 ? (double)b.GetAtom(0).MarginWidth / SkcWriter.SKETCH_UNITS_PER_OBJECT_UNIT : prefs.TextBorder * Canvas.OBJECTUNITSPERINCH / 3;
                    molRenderer.ClipLineToCanvasText(f1set, f1, f2, clipa);
                }
                if (molRenderer.HasVisibleObjects(f2set))
                {
                    double clipa = (b.GetAtom(1)).MarginWidth > 0 ? (double)b.GetAtom(1).MarginWidth / SkcWriter.SKETCH_UNITS_PER_OBJECT_UNIT : prefs.TextBorder * Canvas.OBJECTUNITSPERINCH / 3;
                    molRenderer.ClipLineToCanvasText(f2set, f2, f1, clipa);
                }

                // Shorten the inner line where it crosses the other bonds of each atom
                
                if (a0.BondCount > 1)
                {
                    // An inner line end that crosses another bond of that atom is set to the
                    // crossing point plus one eighth inward, and the last crossing found wins.
                    foreach (Bond thesebonds in a0.GetParentsOfType(Bond.OTYPE))
                    {
                        if ((thesebonds != b) && (thesebonds.AtomCount >= 2))
                        {
                            double[] intersecting = CanvasObject.lineIntersects(pa.x + shift.x, pa.y + shift.y, pb.x + shift.x, pb.y + shift.y,
                                thesebonds.GetAtom(0).Xyz.x, thesebonds.GetAtom(0).Xyz.y, thesebonds.GetAtom(1).Xyz.x, thesebonds.GetAtom(1).Xyz.y);

                            if (intersecting != null)
                            {
                                f1.x = intersecting[0] + unitVector.x;
                                f1.y = intersecting[1] + unitVector.y;
                            }
                        }
                    }
                }

                if (a1.BondCount > 1)
                {
                    foreach (Bond thesebonds in a1.GetParentsOfType(Bond.OTYPE))
                    {
                        if ((thesebonds != b) && (thesebonds.BondCount >= 2))
                        {
                            double[] intersecting = CanvasObject.lineIntersects(pb.x + shift.x, pb.y + shift.y, pa.x + shift.x, pa.y + shift.y,
                                thesebonds.GetAtom(0).Xyz.x, thesebonds.GetAtom(0).Xyz.y, thesebonds.GetAtom(1).Xyz.x, thesebonds.GetAtom(1).Xyz.y);

                            if (intersecting != null)
                            {
                                f2.x = intersecting[0] - unitVector.x;
                                f2.y = intersecting[1] - unitVector.y;

                            }
                        }
                    }
                }

                // The second line takes dashList1, the main line dashList.
                if (cLine1 == null)
                {
                    ArrayList crossings = b.GetCrossedPoints(f1, f2, prefs.BondLineThickness, prefs.DoubleBondWidth);
                    cLine1 = molRenderer.GetStyledLine(b, this, drawColor, f1.x, f1.y, f2.x, f2.y, dashList1, crossings);
                    canvasObjects.Add(cLine1);
                    RedrawCrossedBonds(b, drawColor); // bond was at age zero
                }
                else
                {
                    cLine1.Points[0].Set(f1.x, f1.y, f1.z); 
                    cLine1.Points[1].Set(f2.x, f2.y, f2.z); 
                }
            }

            // Both lines get the current width here and are added to the list.
            if (cLine != null)
            {
                cLine.LineWidth = line_thickness;
                canvasObjects.Add(cLine);
            }
            if (cLine1 != null)
            {
                cLine1.LineWidth = line_thickness;
                canvasObjects.Add(cLine1);
            }
            return canvasObjects;
        }

        /// <summary>
        /// Takes a probe from pb through tip and looks for the crossing with another bond at atom a
        /// that lies nearest to pb. If none crosses, the same search runs against each of those
        /// bonds mirrored through a. It returns false.
        /// </summary>
        private bool ClipLineToAtomBonds(Bond b, Atom a, Point3d pa, Point3d pb)
        {
            ArrayList rbs = a.GetParentsOfType(Bond.OTYPE);
            if (rbs == null) return false;
            double[] best = null;
            double bestd = double.PositiveInfinity;
            // tip is pa plus Point3d.UnitVector(pb, pa) scaled to one average bond length.
            Point3d unitVector = Point3d.UnitVector(pb, pa);
            unitVector.Scale(AverageBondLength);
            Point3d tip = new Point3d(pa);
            tip.Add(unitVector);
            Point3d p1 = a.Xyz;
            int size = rbs.Count;
            for (int i = 0; i < size; i++)
            {
                Bond bond = (Bond) rbs[i];
                if (bond != b)
                {
                    Atom ta = bond.GetOtherAtom(a);
                    if (ta != null)
                    {
                        Point3d p2 = ta.Xyz;
                        double[] intersect = CanvasObject.lineIntersects(pb.x, pb.y, tip.x, tip.y, p1.x, p1.y, p2.x, p2.y);
                        if (intersect != null)
                        {
                            double dx = intersect[0] - pb.x;
                            double dy = intersect[1] - pb.y;
                            double d2 = dx * dx + dy * dy;
                            if (d2 < bestd)
                            {
                                best = intersect;
                                bestd = d2;
                            }
                        }
                    }
                }
            }
            // The mirrored test uses the point a + (a − neighbour) as the far end of each bond.
            if (best == null)
            {
                for (int i = 0; i < size; i++)
                {
                    Bond bond = (Bond) rbs[i];
                    if (bond != b)
                    {
                        Atom ta = bond.GetOtherAtom(a);
                        if (ta != null)
                        {
                            Point3d p2 = ta.Xyz;
                            double[] intersect = CanvasObject.lineIntersects(pb.x, pb.y, tip.x, tip.y, p1.x, p1.y, (p1.x + (p1.x - p2.x)), (p1.y + (p1.y - p2.y)));
                            if (intersect != null)
                            {
                                double dx = intersect[0] - pb.x;
                                double dy = intersect[1] - pb.y;
                                double d2 = dx * dx + dy * dy;
                                if (d2 < bestd)
                                {
                                    best = intersect;
                                    bestd = d2;
                                }
                            }
                        }
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Level test on the y of Point3d.Vector(pa, pb): |dy| must be strictly below
        /// BOND_HORIZONTAL_TOLERANCE. Example: dy of 19.9 or -19.9 is level, 20 is not.
        /// </summary>
        public static bool IsHorizontal(Point3d pa, Point3d pb)
        {
            Point3d vdp = Point3d.Vector(pa, pb);
            return ((vdp.y < BOND_HORIZONTAL_TOLERANCE) && (vdp.y > -1 * BOND_HORIZONTAL_TOLERANCE));
        }

        // Deal with canvas changes that occurred after bond has been drawn.
        // Otherwise bond will not move with its atoms.
        public void ValidatePosition(CanvasObject canvasObject, Node source)
        {
            // Handles only a CanvasLine drawn for a Bond.
            var sourceFoundation = source as Bond;

            var canvasLine = canvasObject as CanvasLine;
            if (sourceFoundation == null || canvasLine == null) return;
            var p0 = sourceFoundation.GetAtom(0).Xyz;
            var p1 = sourceFoundation.GetAtom(1).Xyz;
            // The line gets Clone() results of both atom positions, so any label clipping, offset
            // or shaped path applied in GetCanvasObjects is replaced by a straight line from
            // centre to centre.
            canvasLine.Points = new[] {p0.Clone(), p1.Clone()};
        }
    }
} 
