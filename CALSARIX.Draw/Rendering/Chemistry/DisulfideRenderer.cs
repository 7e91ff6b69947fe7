/*
 * Builds the sequence-view drawing of each Disulfide crosslink as straight CanvasLine segments
 * that run between the labels of its two sequence units. PreRenderHook converts the preference
 * sizes into sketch units once per pass. ShouldRender filters the nodes, and GetCanvasObjects
 * hands each accepted link to RendererDisulfide. That method picks a colour from the attachment
 * points of the two residues, then chooses a route from the sequences, wrapped line numbers and
 * positions of the ends. The overlap lists from GetOverlappedDisulfides and
 * GetInterSequenceOverlappedDisulfides give each link its own bracket height or lane, and the
 * block column helpers locate the gaps that vertical runs pass through.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;

using CALSARIX.Draw.Nodes;
using CALSARIX.Draw.Chemistry;
using CALSARIX.Draw.Chemistry.IO;
using CALSARIX.Draw.Utils;
using CALSARIX.Draw.Utils.Abbreviations;

namespace CALSARIX.Draw.Rendering.Chemistry
{
    /// <summary>
    /// The attribute only hides the class from editor completion lists. It does not change how the
    /// renderer behaves at run time.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    class DisulfideRenderer : ObjectRenderer
    {
        /// <summary>
        /// These sizes are written by PreRenderHook and read throughout the routing arithmetic.
        /// GetCanvasObjects never sets them itself, so they keep their default of zero until
        /// PreRenderHook has run at least once.
        /// </summary>
        double labelHeight, textWidth, spacing, blockSpacing, lineSpacing;

        /// <summary>
        /// The base constructor is given the Disulfide object type. No other state is set up here,
        /// because the cached sizes come from PreRenderHook.
        /// </summary>
        public DisulfideRenderer()
            : base(Disulfide.OTYPE)
        {

        }

        /// <summary>
        /// Caches the preference sizes in sketch units once per pass, since they are used by every
        /// link.
        /// </summary>
        public override void PreRenderHook()
        {
            // Each preference is multiplied by the same SkcWriter.SKETCH_UNITS_PER_ANGSTROM
            // factor, so the five cached fields share one unit and can be added to each other in
            // the routes below.
            labelHeight = prefs.LabelHeight * SkcWriter.SKETCH_UNITS_PER_ANGSTROM;
            // The text width is derived from the font size, not from a measured string. For
            // example, a font size of 10 gives 10 * 0.02 = 0.2 before the sketch-unit factor is
            // applied.
            textWidth = prefs.SequenceLabelFont.Size * 0.02 * SkcWriter.SKETCH_UNITS_PER_ANGSTROM;
            spacing = prefs.SequenceSpacing * SkcWriter.SKETCH_UNITS_PER_ANGSTROM;
            // blockSpacing is the gap placed between blocks of residues and spacing the gap
            // between neighbouring residues. The routes below centre their vertical runs in one of
            // these two gaps.
            blockSpacing = prefs.SequenceBlockSpacing * SkcWriter.SKETCH_UNITS_PER_ANGSTROM;
            lineSpacing = prefs.SequenceLineSpacing * SkcWriter.SKETCH_UNITS_PER_ANGSTROM;
        }

        /// <summary>
        /// Returns false for any node that is not a Disulfide. It also returns false whenever the
        /// sequence view is switched off, either by preference or by the temporary switch.
        /// </summary>
        public override bool ShouldRender(Node node)
        {
            // The type test comes first, so the as casts in the next check always yield a
            // Disulfide and never null.
            if (!(node is Disulfide) || !prefs.ShowSequenceView || prefs.TemporaryTurnOffSequenceView)
            {
                return false;
            }

            // A link missing either end cannot be routed, so it is not rendered.
            if ((node as Disulfide).Start == null || (node as Disulfide).Stop == null)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// The node is cast with as and passed straight on. This relies on ShouldRender having
        /// accepted the node first, and a null from RendererDisulfide is returned to the caller
        /// unchanged.
        /// </summary>
        public override List<CanvasObject> GetCanvasObjects(Node node)
        {
            Disulfide disulfide = node as Disulfide;
            return RendererDisulfide(disulfide);
        }

        /// <summary>
        /// Works in three stages: choose a colour, compute the sizes and overlap lists, then build
        /// one route picked by the layout of the two ends. The routes cover ends in the same
        /// sequence (on one line, on adjacent lines or further apart), different sequences lying
        /// level, a chain's last line to another's first line, horizontally separated chains, and a
        /// general stacked case. Every segment gets the same width.
        /// </summary>
        private List<CanvasObject> RendererDisulfide(Disulfide disulfide)
        {
            // Start and Stop are the two residues of the link. Which one becomes su1 matters only
            // where a route tests su1 or su2 by name; most routes order the two ends by x or y.
            SequenceUnit su1 = disulfide.Start;
            SequenceUnit su2 = disulfide.Stop;
            // A null return, rather than an empty list, is given when an end or its sequence is
            // missing.
            if (su1 == null || su2 == null || su1.Sequence == null || su2.Sequence == null)
            {
                // ShouldRender only checks that both ends exist. A residue that has no sequence
                // therefore still reaches this point, and its link yields null here.
                return null;
            }
            Sequence seq1 = su1.Sequence;
            Sequence seq2 = su2.Sequence;
            if (seq1 == null || seq2 == null)
            {
                return null;
            }
           
            // Segments are appended in path order, each one starting where the previous one ended.
            // The only exception is the general stacked route near the end, which adds them in a
            // different order.
            List<CanvasObject> canvasObjects = new List<CanvasObject>();

            Color lineColor = disulfide.PenColor;
            // Color.Empty means no colour has been set on the link itself, so the molecule
            // renderer's crosslink default is used instead. The checks below may still replace it
            // with a bond-type colour.
            if (lineColor == Color.Empty)
            {
                lineColor = molRenderer.prefs.CrosslinkDefaultColor;
            }
            // RelatedAbbrev is the abbreviation Sgroup behind each residue. The colour refinement
            // runs only when both residues have one; otherwise the colour chosen above is kept.
            Sgroup abbrev1 = su1.RelatedAbbrev;
            Sgroup abbrev2 = su2.RelatedAbbrev;
            if (abbrev1 != null && abbrev2 != null)
            {
                // Only abbrev1's attachment points are scanned. A point qualifies when its leaving
                // atom has abbrev2 as a parent, so the same atom ties the two abbreviations
                // together.
                ArrayList attachs = abbrev1.GetChildrenOfType(AttachmentPointSgroup.OTYPE);
                AttachmentPointSgroup attach1 = null, attach2 = null;
                if (attachs != null)
                {
                    foreach (AttachmentPointSgroup atts in attachs)
                    {
                        if (atts.LeavingAtom != null && atts.LeavingAtom.HasParent(abbrev2))
                        {
                            // When several leaving atoms link the two abbreviations, the one with
                            // the highest LeavingGroupID wins. The matching point on abbrev2 is
                            // taken from that same leaving atom.
                            if (attach1 == null || attach1.LeavingGroupID < atts.LeavingGroupID)
                            {
                                attach1 = atts;
                                // attach2 may come back null even though attach1 was found. In
                                // that case the whole colour step below is skipped.
                                attach2 = abbrev2.GetAttachmentPointSgroup(atts.LeavingAtom);
                            }
                        }
                    }
                }
                if (attach1 != null && attach2 != null)
                {
                    // These atoms start as the ones held by the attachment points. They are
                    // replaced below only for collapsed one-atom abbreviations, and only when
                    // every lookup in the chain succeeds.
                    Atom attchAtom1 = attach1.AttachmentAtom;
                    Atom attchAtom2 = attach2.AttachmentAtom;
                    // A collapsed one-atom abbreviation does not hold the real attachment atom.
                    // The atom is instead looked up in the abbreviation's template by leaving
                    // group ID. The display name is tried first, then the text.
                    if (abbrev1.AtomCount == 1)
                    {
                        Abbreviation ab = Sgroup.GetAbbreviationWithDisplayName(abbrev1.DisplayName, abbrev1.SuperatomClass, true, molRenderer.Molecule);
                        if (ab == null && abbrev1.Text != null)
                        {
                            ab = Sgroup.GetAbbreviationWithDisplayName(abbrev1.Text, abbrev1.SuperatomClass, true, molRenderer.Molecule);
                        }
                        if (ab != null)
                        {
                            // The template's molecule content supplies its main abbreviation, and
                            // the attachment point with attach1's leaving group ID gives the atom
                            // used for colouring. A null at any step leaves attchAtom1 as the atom
                            // taken from attach1.
                            Molecule mol = ab.MolFileContent;
                            if (mol != null)
                            {
                                Sgroup sg = mol.GetMainAbbrev();
                                if (sg != null)
                                {
                                    AttachmentPointSgroup attchGroup = sg.GetAttachmentPointSgroup(attach1.LeavingGroupID);
                                    if (attchGroup != null)
                                    {
                                        attchAtom1 = attchGroup.AttachmentAtom;
                                    }
                                }
                            }

                        }
                    }
                    // This is the same template lookup as for abbrev1, using attach2's leaving
                    // group ID. The two sides are resolved independently, so one may be collapsed
                    // while the other is not.
                    if (abbrev2.AtomCount == 1)
                    {
                        Abbreviation ab = Sgroup.GetAbbreviationWithDisplayName(abbrev2.DisplayName, abbrev2.SuperatomClass, true, molRenderer.Molecule);
                        if (ab == null && abbrev2.Text != null)
                        {
                            ab = Sgroup.GetAbbreviationWithDisplayName(abbrev2.Text, abbrev2.SuperatomClass, true, molRenderer.Molecule);
                        }
                        if (ab != null)
                        {
                            Molecule mol = ab.MolFileContent;
                            if (mol != null)
                            {
                                Sgroup sg = mol.GetMainAbbrev();
                                if (sg != null)
                                {
                                    AttachmentPointSgroup attchGroup = sg.GetAttachmentPointSgroup(attach2.LeavingGroupID);
                                    if (attchGroup != null)
                                    {
                                        attchAtom2 = attchGroup.AttachmentAtom;
                                    }
                                }
                            }
                        }
                    }

                    // Bond-type colours apply only when at least one attachment point is positive.
                    // Otherwise the pen or default colour is kept.
                    if (attach1.LeavingGroupPolarity == AttachmentPointSgroup.LeavingGroupPolarityEnum.Cross || attach2.LeavingGroupPolarity == AttachmentPointSgroup.LeavingGroupPolarityEnum.Cross)
                    {
                        // An amide or ester-like crosslink means N or O next to a carbonyl on one
                        // side and carbon on the other. N (type 7) gives the lactam colour and O
                        // (type 8) gives the lactone colour.
                        if ((attchAtom1.IsToCarbonyl && attchAtom1.IsNorO && (attchAtom2.Type == PTable.C) || (attchAtom2.IsToCarbonyl && attchAtom2.IsNorO && (attchAtom1.Type == PTable.C))))
                        {
                            // One of the two atoms has passed the carbon test, so the type of the
                            // other atom decides the colour. A pair whose atom types match neither
                            // case keeps the pen or default colour.
                            if (attchAtom1.Type == 7 || attchAtom2.Type == 7)
                            {
                                lineColor = prefs.CrosslinkLactamColor;
                            }
                            else if (attchAtom1.Type == 8 || attchAtom2.Type == 8)
                            {
                                lineColor = prefs.CrosslinkLactoneColor;
                            }
                        }
                        // Two cysteine residues joined sulfur to sulfur (type 16) take the
                        // disulfide colour. This check comes after the lactam/lactone check, so it
                        // overrides it.
                        if (abbrev1.IsCysSequence && abbrev2.IsCysSequence && attchAtom1.Type == 16 && attchAtom2.Type == 16)
                        {
                            // Both abbreviations must be cysteine sequences and both attachment
                            // atoms must be sulfur. A cysteine joined through any other atom keeps
                            // the colour chosen above.
                            lineColor = prefs.DisulfideBondColor;
                        }
                    }
                }
            }

            // Line numbers depend on the wrap size from preferences. They decide the route when
            // both ends share a sequence, and they select which line's links are counted as
            // overlapping.
            int su1LineNumber = seq1.GetLineNumber(su1, prefs.SequenceGroupWrapSize);
            int su2LineNumber = seq2.GetLineNumber(su2, prefs.SequenceGroupWrapSize);

            // r1Pt and r2Pt are the label positions of the two residues. Most route points are
            // offset from them by textWidth / 1.5 in x; for example, with textWidth 3 a run starts
            // 2 units to the right of the position.
            Point3d r1Pt = molRenderer.GetSequenceUnitPosition(su1, seq1, textWidth, spacing, blockSpacing, lineSpacing);
            Point3d r2Pt = molRenderer.GetSequenceUnitPosition(su2, seq2, textWidth, spacing, blockSpacing, lineSpacing);

            // Example of the fallback below: a bond line thickness of 1.25 gives 18.75, and the
            // int cast truncates this to 18.
            int lineWidth = disulfide.PenWidth;
            if (lineWidth < 1)
            {
                // A pen width below 1 means unset. The width then falls back to 15 times the bond
                // line thickness preference.
                lineWidth = (int)(prefs.BondLineThickness * 15);
            }

            // The border is a preference fraction of the standard bond length; for example, 0.1 *
            // 30 = 3. As a worked bracket height: lineSpacing 20, textWidth 5 and a border of 3
            // give (20 - 7 - 3) / 2 = 5.
            double highlightBorder = prefs.HighlightBorder * prefs.StandardBondLength;
            // The default bracket height is half the free space between lines, after removing the
            // label height and highlight border.
            double yLength = (lineSpacing - textWidth * 1.4 - highlightBorder) / 2;

            // Each list holds the links counted on the line of one end. The position of this link
            // in that list picks its slot, so the order returned by GetChildrenOfType decides
            // which link gets the shortest bracket.
            ArrayList seq1Overlapped = GetOverlappedDisulfides(seq1, su1LineNumber);
            ArrayList seq2Overlapped = GetOverlappedDisulfides(seq2, su2LineNumber);

            // When both ends are in the same sequence, the route depends on how many wrapped lines
            // lie between the two residues.
            if (seq1 == seq2)
            {
                Sequence seq = seq1;
                // Both ends on one line: a three-segment bracket runs from the right-hand residue
                // by yLength in the negative y direction, then horizontally, then back to the
                // left-hand residue.
                if (su1LineNumber == su2LineNumber)
                {
                    int overlapCount = seq1Overlapped == null ? 0 : seq1Overlapped.Count;
                    if (seq1Overlapped != null && seq1Overlapped.Count > 1 && seq1Overlapped.Contains(disulfide))
                    {
                        // Overlapping links on the same line are spread into evenly spaced
                        // heights. Example: with 3 links and a base of 10, the heights are 20/4*1
                        // = 5, then 10, then 15, so the links stay distinct. A single link keeps
                        // the default height.
                        yLength = yLength * 2 / (overlapCount + 1) * (seq1Overlapped.IndexOf(disulfide) + 1);
                    }

                    // When the two x values are equal, startPt1 takes r2's point and startPt2
                    // takes r1's, so the two ends of the bracket are still different residues.
                    Point3d startPt1 = r1Pt.x > r2Pt.x ? new Point3d(r1Pt.x + textWidth / 1.5, r1Pt.y) : new Point3d(r2Pt.x + textWidth / 1.5, r2Pt.y);

                    Point3d y1Pt = new Point3d(startPt1.x, startPt1.y - yLength);

                    Point3d startPt2 = r1Pt.x <= r2Pt.x ? new Point3d(r1Pt.x + textWidth / 1.5, r1Pt.y) : new Point3d(r2Pt.x + textWidth / 1.5, r2Pt.y);
                    Point3d y2Pt = new Point3d(startPt2.x, startPt2.y - yLength);

                    CanvasLine line1 = molRenderer.GetStyledLine(disulfide, this, lineColor, startPt1.x, startPt1.y, y1Pt.x, y1Pt.y);
                    CanvasLine line2 = molRenderer.GetStyledLine(disulfide, this, lineColor, y1Pt.x, y1Pt.y, y2Pt.x, y2Pt.y);
                    CanvasLine line3 = molRenderer.GetStyledLine(disulfide, this, lineColor, y2Pt.x, y2Pt.y, startPt2.x, startPt2.y);

                    line1.LineWidth = lineWidth;
                    line2.LineWidth = lineWidth;
                    line3.LineWidth = lineWidth;

                    line1.CanvasLayer = MoleculeRenderer.ATOM_LAYER;
                    line2.CanvasLayer = MoleculeRenderer.ATOM_LAYER;
                    line3.CanvasLayer = MoleculeRenderer.ATOM_LAYER;

                    canvasObjects.Add(line1);
                    canvasObjects.Add(line2);
                    canvasObjects.Add(line3);
                }
                else if (Math.Abs(su1LineNumber - su2LineNumber) == 1)
                {
                    // Adjacent lines: the start is on the residue with the smaller y and is pushed
                    // past its label by textWidth / 0.7 in y; for example, 5 / 0.7 is about 7.1.
                    // The end is the other residue's own offset position.
                    Point3d startPt1 = r1Pt.y < r2Pt.y ? new Point3d(r1Pt.x + textWidth / 1.5, r1Pt.y + textWidth / 0.7 + highlightBorder) : new Point3d(r2Pt.x + textWidth / 1.5 + highlightBorder, r2Pt.y + textWidth / 0.7);
                    Point3d startPt2 = r1Pt.y < r2Pt.y ? new Point3d(r2Pt.x + textWidth / 1.5, r2Pt.y) : new Point3d(r1Pt.x + textWidth / 1.5, r1Pt.y);

                    // Here the spread uses the overlap list for su2's line rather than su1's.
                    int overlapCount = seq2Overlapped == null ? 0 : seq2Overlapped.Count;
                    if (seq2Overlapped != null && seq2Overlapped.Count > 1 && seq2Overlapped.Contains(disulfide))
                    {
                        yLength = yLength * 2 / (overlapCount + 1) * (seq2Overlapped.IndexOf(disulfide) + 1);
                    }

                    // The horizontal run lies 1.2 times yLength from the lower end; for example,
                    // with yLength 5 it lies 6 units away. The route goes vertically from the
                    // start to that height, horizontally to the lower residue's x, then vertically
                    // into the lower residue.
                    Point3d y1Pt = new Point3d(startPt2.x, startPt2.y - yLength * 1.2);
                    Point3d xPt = new Point3d(startPt1.x, y1Pt.y);
                    CanvasLine line1 = molRenderer.GetStyledLine(disulfide, this, lineColor, startPt1.x, startPt1.y, xPt.x, xPt.y);
                    CanvasLine line2 = molRenderer.GetStyledLine(disulfide, this, lineColor, xPt.x, xPt.y, y1Pt.x, y1Pt.y);
                    CanvasLine line3 = molRenderer.GetStyledLine(disulfide, this, lineColor, y1Pt.x, y1Pt.y, startPt2.x, startPt2.y);

                    line1.LineWidth = lineWidth;
                    line2.LineWidth = lineWidth;
                    line3.LineWidth = lineWidth;

                    line1.CanvasLayer = MoleculeRenderer.ATOM_LAYER;
                    line2.CanvasLayer = MoleculeRenderer.ATOM_LAYER;
                    line3.CanvasLayer = MoleculeRenderer.ATOM_LAYER;

                    canvasObjects.Add(line1);
                    canvasObjects.Add(line2);
                    canvasObjects.Add(line3);
                }
                else
                {
                    // Two or more lines apart: the column numbers, computed with the wrap size,
                    // decide where the vertical run can pass between the lines that lie in
                    // between.
                    int su1Col = seq.GetColNumber(su1, prefs.SequenceGroupWrapSize);
                    int su2Col = seq.GetColNumber(su2, prefs.SequenceGroupWrapSize);
                    int blockColNum = GetBlockColumnBetween(su1Col, su2Col);
                    // The block gap is used only when blocks are enabled and a block boundary lies
                    // between the two columns. Otherwise the plain spacing gap beside the middle
                    // column is used.
                    if (prefs.SequenceGroupBlockSize > 0 && blockColNum > 0)
                    {
                        Point3d startPt1 = r1Pt.y < r2Pt.y ? new Point3d(r1Pt.x + textWidth / 1.5, r1Pt.y + textWidth / 0.7) : new Point3d(r2Pt.x + textWidth / 1.5 + highlightBorder, r2Pt.y + textWidth / 0.7);

                        Point3d startPt2 = r1Pt.y < r2Pt.y ? new Point3d(r2Pt.x + textWidth / 1.5, r2Pt.y) : new Point3d(r1Pt.x + textWidth / 1.5, r1Pt.y);

                        // The first vertical is twice the bracket height before spreading, and the
                        // last is 1.7 times the spread height. For example, with yLength 5 and no
                        // spreading they are 10 and 8.5. The first uses su1's line list and the
                        // last uses su2's.
                        double yLengthChanged1 = yLength * 2;
                        int overlapCount = seq1Overlapped == null ? 0 : seq1Overlapped.Count;
                        if (seq1Overlapped != null && seq1Overlapped.Count > 1 && seq1Overlapped.Contains(disulfide))
                        {
                            yLengthChanged1 = yLengthChanged1 / (overlapCount + 1) * (seq1Overlapped.IndexOf(disulfide) + 1);
                        }
                        Point3d y1Pt = new Point3d(startPt1.x, startPt1.y + yLengthChanged1);

                        // y2Pt is built the same way as startPt2, so it is the end point that the
                        // last segment reaches.
                        Point3d y2Pt = r1Pt.y < r2Pt.y ? new Point3d(r2Pt.x + textWidth / 1.5, r2Pt.y) : new Point3d(r1Pt.x + textWidth / 1.5, r1Pt.y);

                        double yLengthChanged2 = yLength;
                        overlapCount = seq2Overlapped == null ? 0 : seq2Overlapped.Count;
                        if (seq2Overlapped != null && seq2Overlapped.Count > 1 && seq2Overlapped.Contains(disulfide))
                        {
                            yLengthChanged2 = yLengthChanged2 / (overlapCount + 1) * (seq2Overlapped.IndexOf(disulfide) + 1);
                        }
                        Point3d y3Pt = new Point3d(y2Pt.x, y2Pt.y - yLengthChanged2 * 1.7);

                        // The unit at index blockColNum of the sequence list anchors the x of the
                        // vertical run that passes through the block gap.
                        Point3d r3Pt = molRenderer.GetSequenceUnitPosition(seq.SequenceList[blockColNum], seq, textWidth, spacing, blockSpacing, lineSpacing);
                        // The x position is the centre of the block gap just right of unit r3.
                        // Example: with textWidth 2 and blockSpacing 6, the line runs at r3.x + 2
                        // + 2.
                        Point3d x1Pt = new Point3d(r3Pt.x + textWidth + (blockSpacing - textWidth) / 2, y1Pt.y);
                        Point3d x2Pt = new Point3d(r3Pt.x + textWidth + (blockSpacing - textWidth) / 2, y3Pt.y);

                        // The five segments run vertically from the start, horizontally to the
                        // gap, vertically along the gap past the lines in between, horizontally to
                        // the lower residue's x, and vertically into that residue.
                        CanvasLine line1 = molRenderer.GetStyledLine(disulfide, this, lineColor, startPt1.x, startPt1.y, y1Pt.x, y1Pt.y);
                        CanvasLine line2 = molRenderer.GetStyledLine(disulfide, this, lineColor, y1Pt.x, y1Pt.y, x1Pt.x, x1Pt.y);
                        CanvasLine line3 = molRenderer.GetStyledLine(disulfide, this, lineColor, x1Pt.x, x1Pt.y, x2Pt.x, x2Pt.y);
                        CanvasLine line4 = molRenderer.GetStyledLine(disulfide, this, lineColor, x2Pt.x, x2Pt.y, y3Pt.x, y3Pt.y);
                        CanvasLine line5 = molRenderer.GetStyledLine(disulfide, this, lineColor, y3Pt.x, y3Pt.y, startPt2.x, startPt2.y);

                        line1.LineWidth = lineWidth;
                        line2.LineWidth = lineWidth;
                        line3.LineWidth = lineWidth;
                        line4.LineWidth = lineWidth;
                        line5.LineWidth = lineWidth;

                        line1.CanvasLayer = MoleculeRenderer.ATOM_LAYER;
                        line2.CanvasLayer = MoleculeRenderer.ATOM_LAYER;
                        line3.CanvasLayer = MoleculeRenderer.ATOM_LAYER;
                        line4.CanvasLayer = MoleculeRenderer.ATOM_LAYER;
                        line5.CanvasLayer = MoleculeRenderer.ATOM_LAYER;

                        canvasObjects.Add(line1);
                        canvasObjects.Add(line2);
                        canvasObjects.Add(line3);
                        canvasObjects.Add(line4);
                        canvasObjects.Add(line5);
                    }
                    else
                    {
                        // The vertical run is placed in the gap after the middle column. For
                        // adjacent or equal columns, the run uses the smaller column, so the
                        // arithmetic never steps past either unit. Example: columns 2 and 9 give 2
                        // + 7/2 = 5.
                        int middleColNum = su1Col == su2Col ? su1Col : Math.Abs(su1Col - su2Col) <= 1 ? (su1Col > su2Col ? su2Col : su1Col) : (su1Col > su2Col ? su2Col + (su1Col - su2Col) / 2 : su1Col + (su2Col - su1Col) / 2);
                        Point3d startPt1 = r1Pt.y < r2Pt.y ? new Point3d(r1Pt.x + textWidth / 1.5, r1Pt.y + textWidth / 0.7) : new Point3d(r2Pt.x + textWidth / 1.5 + highlightBorder, r2Pt.y + textWidth / 0.7);

                        Point3d startPt2 = r1Pt.y < r2Pt.y ? new Point3d(r2Pt.x + textWidth / 1.5, r2Pt.y) : new Point3d(r1Pt.x + textWidth / 1.5, r1Pt.y);

                        // The vertical offsets are computed as in the block route, except that the
                        // last one uses 1.2 rather than 1.7 times the spread height.
                        double yLengthChanged1 = yLength * 2;
                        int overlapCount = seq1Overlapped == null ? 0 : seq1Overlapped.Count;
                        if (seq1Overlapped != null && seq1Overlapped.Count > 1 && seq1Overlapped.Contains(disulfide))
                        {
                            yLengthChanged1 = yLengthChanged1 / (overlapCount + 1) * (seq1Overlapped.IndexOf(disulfide) + 1);
                        }
                        Point3d y1Pt = new Point3d(startPt1.x, startPt1.y + yLengthChanged1);

                        Point3d y2Pt = r1Pt.y < r2Pt.y ? new Point3d(r2Pt.x + textWidth / 1.5, r2Pt.y) : new Point3d(r1Pt.x + textWidth / 1.5, r1Pt.y);

                        double yLengthChanged2 = yLength;
                        overlapCount = seq2Overlapped == null ? 0 : seq2Overlapped.Count;
                        if (seq2Overlapped != null && seq2Overlapped.Count > 1 && seq2Overlapped.Contains(disulfide))
                        {
                            yLengthChanged2 = yLengthChanged2 / (overlapCount + 1) * (seq2Overlapped.IndexOf(disulfide) + 1);
                        }
                        Point3d y3Pt = new Point3d(y2Pt.x, y2Pt.y - yLengthChanged2 * 1.2);

                        Point3d r3Pt = molRenderer.GetSequenceUnitPosition(seq.SequenceList[middleColNum], seq, textWidth, spacing, blockSpacing, lineSpacing);
                        // The run is centred in the plain inter-residue gap. For example, with
                        // textWidth 2 and spacing 4 it lies at r3.x + 2 + 1, which is r3.x + 3.
                        Point3d x1Pt = new Point3d(r3Pt.x + textWidth + (spacing - textWidth) / 2, y1Pt.y);
                        Point3d x2Pt = new Point3d(r3Pt.x + textWidth + (spacing - textWidth) / 2, y3Pt.y);

                        CanvasLine line1 = molRenderer.GetStyledLine(disulfide, this, lineColor, startPt1.x, startPt1.y, y1Pt.x, y1Pt.y);
                        CanvasLine line2 = molRenderer.GetStyledLine(disulfide, this, lineColor, y1Pt.x, y1Pt.y, x1Pt.x, x1Pt.y);
                        CanvasLine line3 = molRenderer.GetStyledLine(disulfide, this, lineColor, x1Pt.x, x1Pt.y, x2Pt.x, x2Pt.y);
                        CanvasLine line4 = molRenderer.GetStyledLine(disulfide, this, lineColor, x2Pt.x, x2Pt.y, y3Pt.x, y3Pt.y);
                        CanvasLine line5 = molRenderer.GetStyledLine(disulfide, this, lineColor, y3Pt.x, y3Pt.y, startPt2.x, startPt2.y);

                        line1.CanvasLayer = MoleculeRenderer.ATOM_LAYER;
                        line2.CanvasLayer = MoleculeRenderer.ATOM_LAYER;
                        line3.CanvasLayer = MoleculeRenderer.ATOM_LAYER;
                        line4.CanvasLayer = MoleculeRenderer.ATOM_LAYER;
                        line5.CanvasLayer = MoleculeRenderer.ATOM_LAYER;

                        line1.LineWidth = lineWidth;
                        line2.LineWidth = lineWidth;
                        line3.LineWidth = lineWidth;
                        line4.LineWidth = lineWidth;
                        line5.LineWidth = lineWidth;

                        canvasObjects.Add(line1);
                        canvasObjects.Add(line2);
                        canvasObjects.Add(line3);
                        canvasObjects.Add(line4);
                        canvasObjects.Add(line5);
                    }
                }
            }
            else if (Math.Abs(r1Pt.y - r2Pt.y) < labelHeight * 2)
            {
                // Different sequences whose ends lie within two label heights in y are treated as
                // level. They get the same three-segment bracket as a same-line link, unless the
                // terminal shortcut below applies.
                int overlapCount = seq1Overlapped == null ? 0 : seq1Overlapped.Count;
                if (seq1Overlapped != null && seq1Overlapped.Count > 1 && seq1Overlapped.Contains(disulfide))
                {
                    yLength = yLength * 2 / (overlapCount + 1) * (seq1Overlapped.IndexOf(disulfide) + 1);
                }

                // This is a shortcut for terminal residues of two chains lying side by side. A
                // single straight line joins the facing label edges, and the method returns early.
                if (su1.Index == 0 || su1.Index == (seq1.SequenceList.Count - 1))
                {
                    if (su2.Index == 0 || su2.Index == (seq2.SequenceList.Count - 1))
                    {

                        // Both residues are validated before their canvas objects are read,
                        // because the label boxes found below are taken from those objects.
                        molRenderer.ValidateFoundationObject(su1);
                        molRenderer.ValidateFoundationObject(su2);

                        // lastRight and lastLeft come from su1's label, and firstRight and
                        // firstLeft from su2's. Each point sits at the vertical centre of the box.
                        Point3d lastRight = null, lastLeft = null;
                        List<CanvasObject> su1lo = GetCanvasObjectsForNode(su1);
                        if (su1lo != null && su1lo.Count > 0)
                        {
                            foreach (CanvasObject co in su1lo)
                            {
                                // Only the last canvas object with a bounding box counts. Its
                                // edges are inset by textWidth/8 so the line stops just inside the
                                // label.
                                if (co.BBox != null)
                                {
                                    lastRight = new Point3d(co.BBox.Right - textWidth / 8, (co.BBox.Top + co.BBox.Bottom) / 2);
                                    lastLeft = new Point3d(co.BBox.Left + textWidth / 8, (co.BBox.Top + co.BBox.Bottom) / 2);
                                }
                            }
                        }
                        Point3d firstRight = null, firstLeft = null;
                        // The su1lo variable is reused here to hold su2's objects.
                        su1lo = GetCanvasObjectsForNode(su2);
                        if (su1lo != null && su1lo.Count > 0)
                        {
                            foreach (CanvasObject co in su1lo)
                            {
                                if (co.BBox != null)
                                {
                                    firstRight = new Point3d(co.BBox.Right - textWidth / 8, (co.BBox.Top + co.BBox.Bottom) / 2);
                                    firstLeft = new Point3d(co.BBox.Left + textWidth / 8, (co.BBox.Top + co.BBox.Bottom) / 2);
                                }
                            }
                        }
                        // If either label has no object with a box, or the two ends are not a
                        // first and last residue facing each other, the code falls through to the
                        // bracket route below.
                        if (lastRight != null && lastLeft != null && firstRight != null && firstLeft != null)
                        {
                            // su1 is its chain's first residue and lies to the right of su2, which
                            // is the last residue of its own chain. The line therefore joins su2's
                            // right edge to su1's left edge.
                            if (r1Pt.x > r2Pt.x && su1.Index == 0 && su2.Index == (seq2.SequenceList.Count - 1))
                            {
                                CanvasLine line = molRenderer.GetStyledLine(disulfide, this, lineColor, firstRight.x, firstRight.y, lastLeft.x, lastLeft.y);
                                line.LineWidth = lineWidth;
                                canvasObjects.Add(line);
                                return canvasObjects;
                            }
                            else if (r2Pt.x > r1Pt.x && su2.Index == 0 && su1.Index == (seq1.SequenceList.Count - 1))
                            {
                                // This is the mirror case: su1 is last and on the left, and su2 is
                                // first and on the right. The line joins su1's right edge to su2's
                                // left edge.
                                CanvasLine line = molRenderer.GetStyledLine(disulfide, this, lineColor, lastRight.x, lastRight.y, firstLeft.x, firstLeft.y);
                                line.LineWidth = lineWidth;
                                canvasObjects.Add(line);
                                return canvasObjects;
                            }
                        }
                    }
                }


                // This is the same bracket as the same-line route, using the height spread by
                // seq1's overlap list.
                Point3d startPt1 = r1Pt.x > r2Pt.x ? new Point3d(r1Pt.x + textWidth / 1.5, r1Pt.y) : new Point3d(r2Pt.x + textWidth / 1.5, r2Pt.y);

                Point3d y1Pt = new Point3d(startPt1.x, startPt1.y - yLength);

                Point3d startPt2 = r1Pt.x <= r2Pt.x ? new Point3d(r1Pt.x + textWidth / 1.5, r1Pt.y) : new Point3d(r2Pt.x + textWidth / 1.5, r2Pt.y);
                Point3d y2Pt = new Point3d(startPt2.x, startPt2.y - yLength);

                CanvasLine line1 = molRenderer.GetStyledLine(disulfide, this, lineColor, startPt1.x, startPt1.y, y1Pt.x, y1Pt.y);
                CanvasLine line2 = molRenderer.GetStyledLine(disulfide, this, lineColor, y1Pt.x, y1Pt.y, y2Pt.x, y2Pt.y);
                CanvasLine line3 = molRenderer.GetStyledLine(disulfide, this, lineColor, y2Pt.x, y2Pt.y, startPt2.x, startPt2.y);

                line1.LineWidth = lineWidth;
                line2.LineWidth = lineWidth;
                line3.LineWidth = lineWidth;

                line1.CanvasLayer = MoleculeRenderer.ATOM_LAYER;
                line2.CanvasLayer = MoleculeRenderer.ATOM_LAYER;
                line3.CanvasLayer = MoleculeRenderer.ATOM_LAYER;

                canvasObjects.Add(line1);
                canvasObjects.Add(line2);
                canvasObjects.Add(line3);
            }
            else if (r1Pt.y < r2Pt.y && su1.IsInLastLine(prefs.SequenceGroupWrapSize) && su2.IsInFirstLine(prefs.SequenceGroupWrapSize) || r1Pt.y > r2Pt.y && su1.IsInFirstLine(prefs.SequenceGroupWrapSize) && su2.IsInLastLine(prefs.SequenceGroupWrapSize))
            {
                // Last line of one chain to the first line of another: xLength starts as the y
                // distance minus one text width. For example, ends 40 apart with textWidth 5 give
                // 35; the second of three links then gets 35 / 4 * 2 = 17.5.
                double xLength = Math.Abs(r2Pt.y - r1Pt.y) - textWidth;
                ArrayList su12Overlapped = GetInterSequenceOverlappedDisulfides(seq1, seq2);
                int overlapCount = su12Overlapped == null ? 0 : su12Overlapped.Count;
                // Unlike the per-line check, this also spreads a link that is the only one between
                // the two sequences. With one link, xLength is halved.
                if (su12Overlapped != null && su12Overlapped.Count > 0 && su12Overlapped.Contains(disulfide))
                {
                    xLength = xLength / (overlapCount + 1) * (su12Overlapped.IndexOf(disulfide) + 1);
                }

                // Both ends are offset by textWidth / 1.5 in x and textWidth / 0.7 in y; for
                // example, with textWidth 3 the offsets are 2 and about 4.29.
                double startPt1X = r1Pt.x + textWidth / 1.5;
                double startPt1Y = r1Pt.y + textWidth / 0.7;
                double startPt2X = r2Pt.x + textWidth / 1.5;
                double startPt2Y = r2Pt.y + textWidth / 0.7;
                // A single-unit chain attaches at the side of its label rather than below it.
                if (su1.Sequence.SequenceList.Count <= 1)
                {
                    // The side is chosen by comparing against the other start. If this start lies
                    // to the right, the point goes highlightBorder to the left of the label
                    // position; otherwise it goes one text width to the right. The y offset
                    // becomes twice the text width.
                    startPt1X = startPt1X > startPt2X ? r1Pt.x - highlightBorder : r1Pt.x + textWidth;
                    startPt1Y = r1Pt.y + textWidth / .5;
                }
                if (su2.Sequence.SequenceList.Count <= 1)
                {
                    startPt2X = startPt2X > startPt1X ? r2Pt.x - highlightBorder : r2Pt.x + textWidth;
                    startPt2Y = r2Pt.y + textWidth / .5;
                }

                // startPt1 is on the residue with the smaller y. y1Pt is the other residue's
                // x-offset start but keeps that residue's plain y, not the offset start y.
                Point3d startPt1 = r1Pt.y < r2Pt.y ? new Point3d(startPt1X, startPt1Y) : new Point3d(startPt2X, startPt2Y);
                Point3d y1Pt = r1Pt.y < r2Pt.y ? new Point3d(startPt2X, r2Pt.y) : new Point3d(startPt1X, r1Pt.y);

                // The route goes vertically from the start by xLength, horizontally to the other
                // residue's x, then vertically into that residue.
                Point3d x1Pt = new Point3d(y1Pt.x, startPt1.y + xLength);
                Point3d x2Pt = new Point3d(startPt1.x, x1Pt.y);

                CanvasLine line1 = molRenderer.GetStyledLine(disulfide, this, lineColor, startPt1.x, startPt1.y, x2Pt.x, x2Pt.y);
                CanvasLine line2 = molRenderer.GetStyledLine(disulfide, this, lineColor, x2Pt.x, x2Pt.y, x1Pt.x, x1Pt.y);
                CanvasLine line3 = molRenderer.GetStyledLine(disulfide, this, lineColor, x1Pt.x, x1Pt.y, y1Pt.x, y1Pt.y);

                line1.LineWidth = lineWidth;
                line2.LineWidth = lineWidth;
                line3.LineWidth = lineWidth;

                line1.CanvasLayer = MoleculeRenderer.ATOM_LAYER;
                line2.CanvasLayer = MoleculeRenderer.ATOM_LAYER;
                line3.CanvasLayer = MoleculeRenderer.ATOM_LAYER;

                canvasObjects.Add(line1);
                canvasObjects.Add(line2);
                canvasObjects.Add(line3);
            }
            else
            {
                // For the remaining cases, the widths of both chains decide between routing across
                // a horizontal gap between them and the general stacked route.
                double seq1Width = molRenderer.GetSequenceWidth(seq1, textWidth, spacing, blockSpacing, lineSpacing);
                double seq2Width = molRenderer.GetSequenceWidth(seq2, textWidth, spacing, blockSpacing, lineSpacing);
                // The chains are separated horizontally by more than 3 text widths. The link is
                // routed over the tops and across the gap between them.
                if ((seq1.Xyz.x + seq1Width + textWidth * 3) < seq2.Xyz.x || (seq2.Xyz.x + seq2Width + textWidth * 3) < seq1.Xyz.x)
                {
                    int overlapCount = seq1Overlapped == null ? 0 : seq1Overlapped.Count;
                    if (seq1Overlapped != null && seq1Overlapped.Count > 1 && seq1Overlapped.Contains(disulfide))
                    {
                        yLength = yLength * 2 / (overlapCount + 1) * (seq1Overlapped.IndexOf(disulfide) + 1);
                    }

                    Point3d startPt1 = r1Pt.x > r2Pt.x ? new Point3d(r1Pt.x + textWidth / 1.5, r1Pt.y) : new Point3d(r2Pt.x + textWidth / 1.5, r2Pt.y);

                    Point3d y1Pt = new Point3d(startPt1.x, startPt1.y - yLength);

                    Point3d startPt2 = r1Pt.x <= r2Pt.x ? new Point3d(r1Pt.x + textWidth / 1.5, r1Pt.y) : new Point3d(r2Pt.x + textWidth / 1.5, r2Pt.y);
                    Point3d y2Pt = new Point3d(startPt2.x, startPt2.y - yLength);

                    // xPt is the right edge of the chain holding the left-hand residue, and
                    // xTailPt is the left edge of the other chain. Halfway between, edges at 100
                    // and 140 give 120.
                    double xPt = r1Pt.x > r2Pt.x ? seq2.Xyz.x + seq2Width : seq1.Xyz.x + seq1Width;
                    double xTailPt = r1Pt.x <= r2Pt.x ? seq2.Xyz.x : seq1.Xyz.x;
                    double xMiddlePt = (xPt + xTailPt) / 2;

                    ArrayList su12Overlapped = GetInterSequenceOverlappedDisulfides(seq1, seq2);
                    overlapCount = su12Overlapped == null ? 0 : su12Overlapped.Count;
                    if (su12Overlapped != null && su12Overlapped.Count > 0 && su12Overlapped.Contains(disulfide))
                    {
                        // Between side-by-side chains, each link gets its own vertical lane within
                        // the horizontal gap. Example: with a gap running from 100 to 140 and 3
                        // links, the lanes are at 110, 120 and 130.
                        double xLength = (xTailPt - xPt) / (overlapCount + 1) * (su12Overlapped.IndexOf(disulfide) + 1);
                        xMiddlePt = xPt + xLength;
                    }
                    // The route goes vertically from the right-hand start, horizontally to the
                    // lane, along the lane, horizontally to the left-hand residue's x, and then
                    // into that residue.
                    Point3d x1Pt = new Point3d(xMiddlePt, y1Pt.y);
                    Point3d x2Pt = new Point3d(xMiddlePt, y2Pt.y);

                    CanvasLine line1 = molRenderer.GetStyledLine(disulfide, this, lineColor, startPt1.x, startPt1.y, y1Pt.x, y1Pt.y);
                    CanvasLine line2 = molRenderer.GetStyledLine(disulfide, this, lineColor, y1Pt.x, y1Pt.y, x1Pt.x, x1Pt.y);
                    CanvasLine line3 = molRenderer.GetStyledLine(disulfide, this, lineColor, x1Pt.x, x1Pt.y, x2Pt.x, x2Pt.y);
                    CanvasLine line4 = molRenderer.GetStyledLine(disulfide, this, lineColor, x2Pt.x, x2Pt.y, y2Pt.x, y2Pt.y);
                    CanvasLine line5 = molRenderer.GetStyledLine(disulfide, this, lineColor, y2Pt.x, y2Pt.y, startPt2.x, startPt2.y);

                    line1.CanvasLayer = MoleculeRenderer.ATOM_LAYER;
                    line2.CanvasLayer = MoleculeRenderer.ATOM_LAYER;
                    line3.CanvasLayer = MoleculeRenderer.ATOM_LAYER;
                    line4.CanvasLayer = MoleculeRenderer.ATOM_LAYER;
                    line5.CanvasLayer = MoleculeRenderer.ATOM_LAYER;

                    line1.LineWidth = lineWidth;
                    line2.LineWidth = lineWidth;
                    line3.LineWidth = lineWidth;
                    line4.LineWidth = lineWidth;
                    line5.LineWidth = lineWidth;

                    canvasObjects.Add(line1);
                    canvasObjects.Add(line2);
                    canvasObjects.Add(line3);
                    canvasObjects.Add(line4);
                    canvasObjects.Add(line5);

                }
                else
                {
                    // General case: the chains are neither level nor separated by a horizontal
                    // gap. The link therefore passes beside the upper chain's lines to a height
                    // between the chains, then enters the lower chain.
                    int overlapCount = seq1Overlapped == null ? 0 : seq1Overlapped.Count;
                    if (seq1Overlapped != null && seq1Overlapped.Count > 1 && seq1Overlapped.Contains(disulfide))
                    {
                        yLength = yLength * 2 / (overlapCount + 1) * (seq1Overlapped.IndexOf(disulfide) + 1);
                    }

                    // The upper end, the one with the smaller y, starts past its label by
                    // textWidth / 0.7 plus the border. y1Pt lies yLength beyond the upper start,
                    // and y2Pt lies yLength before the lower end.
                    Point3d startPt1 = r1Pt.y < r2Pt.y ? new Point3d(r1Pt.x + textWidth / 1.5, r1Pt.y + textWidth / 0.7 + highlightBorder) : new Point3d(r2Pt.x + textWidth / 1.5, r2Pt.y + textWidth / 0.7);

                    Point3d startPt2 = r1Pt.y < r2Pt.y ? new Point3d(r2Pt.x + textWidth / 1.5, r2Pt.y) : new Point3d(r1Pt.x + textWidth / 1.5, r1Pt.y);

                    Point3d y1Pt = new Point3d(startPt1.x, startPt1.y + yLength);
                    Point3d y2Pt = new Point3d(startPt2.x, startPt2.y - yLength);

                    double yPt = 0;
                    double yMiddlePt = 0;
                    Point3d middelPt = null;
                    // The last unit of the upper chain marks that chain's final line. yMiddlePt is
                    // the y distance from it to the lower chain's origin, less one text width; for
                    // example, 120 - 80 - 5 = 35.
                    if (r1Pt.y < r2Pt.y)
                    {
                        middelPt = molRenderer.GetSequenceUnitPosition(seq1.SequenceList[(seq1.SequenceList.Count - 1)], seq1, textWidth, spacing, blockSpacing, lineSpacing);
                        yMiddlePt = seq2.Xyz.y - middelPt.y - textWidth;
                    }
                    else
                    {
                        middelPt = molRenderer.GetSequenceUnitPosition(seq2.SequenceList[(seq2.SequenceList.Count - 1)], seq2, textWidth, spacing, blockSpacing, lineSpacing);
                        yMiddlePt = seq1.Xyz.y - middelPt.y - textWidth;
                    }

                    ArrayList su12Overlapped = GetInterSequenceOverlappedDisulfides(seq1, seq2);
                    overlapCount = su12Overlapped == null ? 0 : su12Overlapped.Count;
                    if (su12Overlapped != null && su12Overlapped.Count > 0 && su12Overlapped.Contains(disulfide))
                    {
                        // The fraction of the vertical gap between chains is assigned by the
                        // link's index. Here the link is counted even when it is the only one.
                        yMiddlePt = yMiddlePt / (overlapCount + 1) * (su12Overlapped.IndexOf(disulfide) + 1);
                    }
                    // yPt is the height of the horizontal run between the chains. With 35 free and
                    // this link as the only one, it is 80 + 35 / 2 + 5 = 102.5; as the first of
                    // three links it is 80 + 8.75 + 5 = 93.75.
                    yPt = middelPt.y + yMiddlePt + textWidth;


                    // The column numbers of the two residues drive the block-edge searches that
                    // place the vertical runs.
                    int su1BlockIdx = seq1.GetColNumber(su1, prefs.SequenceGroupWrapSize);
                    int su2BlockIdx = seq2.GetColNumber(su2, prefs.SequenceGroupWrapSize);
                    int cur = 0;
                    Point3d tmpPt = null;
                    double xMiddlePt = 0;
                    // A residue on its chain's last line can drop straight down, since no later
                    // line of that chain is in the way.
                    if (r1Pt.y < r2Pt.y && su1.IsInLastLine(prefs.SequenceGroupWrapSize) || r1Pt.y >= r2Pt.y && su2.IsInLastLine(prefs.SequenceGroupWrapSize))
                    {
                        xMiddlePt = startPt1.x;

                    }
                    else
                    {
                        if (r1Pt.y < r2Pt.y)
                        {
                            // The block edge is searched toward the other residue: to the left
                            // when the upper residue lies to the right of the lower one, and to
                            // the right otherwise.
                            if (r1Pt.x > r2Pt.x)
                            {
                                cur = GetBlockColumnToLeft(su1BlockIdx, seq1);
                            }
                            else
                            {
                                cur = GetBlockColumnToRight(su1BlockIdx, seq1);
                            }
                            // Example with block size 10: column 12 searched to the right gives
                            // 19, a span of 7. Since 10 - 7 = 3, the search steps back to 9.
                            int blockSpan = cur - su1BlockIdx;
                            // When the chosen block edge is within 3 columns of a full block away,
                            // the search steps back one block. This keeps the vertical run nearer
                            // the residue. Negative results are clamped to column 0.
                            if ((prefs.SequenceGroupBlockSize - Math.Abs(blockSpan)) <= 3)
                            {
                                cur = blockSpan > 0 ? cur - prefs.SequenceGroupBlockSize : cur + prefs.SequenceGroupBlockSize;
                                if (cur < 0)
                                {
                                    cur = 0;
                                }
                            }
                            // Example of the slot offset: column 13 gives 13 % 5 - 2 = 1, so with
                            // blockSpacing 9 the lane moves 1 unit in x.
                            tmpPt = molRenderer.GetSequenceUnitPosition(seq1.SequenceList[cur], seq1, textWidth, spacing, blockSpacing, lineSpacing);
                            // Offsets each lane by one of five slots, from -2 to +2 ninths of
                            // blockSpacing, based on column mod 5. Links from neighbouring columns
                            // therefore get separate vertical lanes in the same gap.
                            tmpPt.x += blockSpacing / 9 * ((su1BlockIdx) % 5 - 2);
                        }
                        else
                        {
                            // Here su2 is the upper residue, so the same search runs in seq2, with
                            // the directions swapped so that it still points toward su1.
                            if (r1Pt.x > r2Pt.x)
                            {
                                cur = GetBlockColumnToRight(su2BlockIdx, seq2);
                            }
                            else
                            {
                                cur = GetBlockColumnToLeft(su2BlockIdx, seq2);
                            }
                            int blockSpan = cur - su2BlockIdx;
                            if ((prefs.SequenceGroupBlockSize - Math.Abs(blockSpan)) <= 3)
                            {
                                cur = blockSpan > 0 ? cur - prefs.SequenceGroupBlockSize : cur + prefs.SequenceGroupBlockSize;
                                if (cur < 0)
                                {
                                    cur = 0;
                                }
                            }
                            tmpPt = molRenderer.GetSequenceUnitPosition(seq2.SequenceList[cur], seq2, textWidth, spacing, blockSpacing, lineSpacing);
                            tmpPt.x += blockSpacing / 9 * ((su2BlockIdx) % 5 - 2);
                        }

                        // Column 0 has no gap to its left, so the run is placed just left of the
                        // first unit instead.
                        xMiddlePt = cur > 0 ? tmpPt.x + textWidth + (blockSpacing - textWidth) / 2 : tmpPt.x - textWidth;
                    }

                    // The route opens vertically from the upper start to y1Pt, then horizontally
                    // to the lane, then along the lane down to yPt between the chains.
                    Point3d x1Pt = new Point3d(xMiddlePt, y1Pt.y);
                    Point3d x2Pt = new Point3d(xMiddlePt, yPt);

                    CanvasLine line1 = molRenderer.GetStyledLine(disulfide, this, lineColor, startPt1.x, startPt1.y, y1Pt.x, y1Pt.y);
                    CanvasLine line2 = molRenderer.GetStyledLine(disulfide, this, lineColor, y1Pt.x, y1Pt.y, x1Pt.x, x1Pt.y);
                    CanvasLine line3 = molRenderer.GetStyledLine(disulfide, this, lineColor, x1Pt.x, x1Pt.y, x2Pt.x, x2Pt.y);

                    // The lower residue is past the first line of its chain. The route must cross
                    // in beside that chain's block gap before reaching the residue.
                    if (r1Pt.y < r2Pt.y && su2LineNumber > 1 || r1Pt.y >= r2Pt.y && su1LineNumber > 1)
                    {
                        // The second lane is found in the lower chain around the lower residue's
                        // column. It uses the same search, step back and slot offset as the first
                        // lane, searching toward the upper residue's side.
                        if (r1Pt.y < r2Pt.y)
                        {
                            if (r1Pt.x > r2Pt.x)
                            {
                                cur = GetBlockColumnToRight(su2BlockIdx, seq2);
                            }
                            else
                            {
                                cur = GetBlockColumnToLeft(su2BlockIdx, seq2);
                            }
                            int blockSpan = cur - su2BlockIdx;
                            if ((prefs.SequenceGroupBlockSize - Math.Abs(blockSpan)) <= 3)
                            {
                                cur = blockSpan > 0 ? cur - prefs.SequenceGroupBlockSize : cur + prefs.SequenceGroupBlockSize;
                                if (cur < 0)
                                {
                                    cur = 0;
                                }
                            }
                            tmpPt = molRenderer.GetSequenceUnitPosition(seq2.SequenceList[cur], seq2, textWidth, spacing, blockSpacing, lineSpacing);
                            tmpPt.x += blockSpacing / 9 * ((su2BlockIdx) % 5 - 2);
                        }
                        else
                        {
                            if (r1Pt.x > r2Pt.x)
                            {
                                cur = GetBlockColumnToLeft(su1BlockIdx, seq1);
                            }
                            else
                            {
                                cur = GetBlockColumnToRight(su1BlockIdx, seq1);
                            }
                            int blockSpan = cur - su1BlockIdx;
                            if ((prefs.SequenceGroupBlockSize - Math.Abs(blockSpan)) <= 3)
                            {
                                cur = blockSpan > 0 ? cur - prefs.SequenceGroupBlockSize : cur + prefs.SequenceGroupBlockSize;
                                if (cur < 0)
                                {
                                    cur = 0;
                                }
                            }
                            tmpPt = molRenderer.GetSequenceUnitPosition(seq1.SequenceList[cur], seq1, textWidth, spacing, blockSpacing, lineSpacing);
                            tmpPt.x += blockSpacing / 9 * ((su1BlockIdx) % 5 - 2);
                        }

                        // At column 0 this lane is placed half a text width to the left of the
                        // first unit, whereas the first lane used a full text width.
                        xMiddlePt = cur > 0 ? tmpPt.x + textWidth + (blockSpacing - textWidth) / 2 : tmpPt.x - textWidth / 2;
                        // x3Pt and y3Pt share the second lane's x. The route crosses at yPt to
                        // that lane, runs along it to y2Pt's height, then turns toward the
                        // residue.
                        Point3d x3Pt = new Point3d(xMiddlePt, yPt);
                        Point3d y3Pt = new Point3d(xMiddlePt, y2Pt.y);
                        // If both vertical runs would land within a text width of each other, they
                        // are merged into one. This avoids two near-parallel lines.
                        if (Math.Abs(x2Pt.x - x3Pt.x) < textWidth)
                        {
                            x3Pt.x = x2Pt.x;
                            y3Pt.x = x2Pt.x;
                        }
                        // When the two lanes are merged, line4 starts and ends at the same point,
                        // and it is still added to the list.
                        CanvasLine line4 = molRenderer.GetStyledLine(disulfide, this, lineColor, x2Pt.x, x2Pt.y, x3Pt.x, x3Pt.y);
                        CanvasLine line5 = molRenderer.GetStyledLine(disulfide, this, lineColor, x3Pt.x, x3Pt.y, y3Pt.x, y3Pt.y);
                        CanvasLine line6 = molRenderer.GetStyledLine(disulfide, this, lineColor, y3Pt.x, y3Pt.y, y2Pt.x, y2Pt.y);
                        CanvasLine line7 = molRenderer.GetStyledLine(disulfide, this, lineColor, y2Pt.x, y2Pt.y, startPt2.x, startPt2.y);

                        line1.CanvasLayer = MoleculeRenderer.ATOM_LAYER;
                        line2.CanvasLayer = MoleculeRenderer.ATOM_LAYER;
                        line3.CanvasLayer = MoleculeRenderer.ATOM_LAYER;
                        line4.CanvasLayer = MoleculeRenderer.ATOM_LAYER;
                        line5.CanvasLayer = MoleculeRenderer.ATOM_LAYER;
                        line6.CanvasLayer = MoleculeRenderer.ATOM_LAYER;
                        line7.CanvasLayer = MoleculeRenderer.ATOM_LAYER;

                        line1.LineWidth = lineWidth;
                        line2.LineWidth = lineWidth;
                        line3.LineWidth = lineWidth;
                        line4.LineWidth = lineWidth;
                        line5.LineWidth = lineWidth;
                        line6.LineWidth = lineWidth;
                        line7.LineWidth = lineWidth;

                        canvasObjects.Add(line1);
                        canvasObjects.Add(line2);
                        canvasObjects.Add(line3);
                        // Segments 6 and 7 are added before 4 and 5. List order follows this
                        // sequence, so a change here reorders the output segments.
                        canvasObjects.Add(line6);
                        canvasObjects.Add(line7);
                        canvasObjects.Add(line4);
                        canvasObjects.Add(line5);
                    }
                    else
                    {
                        // The second residue is on the first line, so the vertical run drops
                        // straight to that line's connector height with no detour.
                        y2Pt.y = x2Pt.y;
                        // line4 runs horizontally at yPt from the lane to the lower residue's x,
                        // and line5 then runs into the residue.
                        CanvasLine line4 = molRenderer.GetStyledLine(disulfide, this, lineColor, x2Pt.x, x2Pt.y, y2Pt.x, y2Pt.y);
                        CanvasLine line5 = molRenderer.GetStyledLine(disulfide, this, lineColor, y2Pt.x, y2Pt.y, startPt2.x, startPt2.y);

                        line1.CanvasLayer = MoleculeRenderer.ATOM_LAYER;
                        line2.CanvasLayer = MoleculeRenderer.ATOM_LAYER;
                        line3.CanvasLayer = MoleculeRenderer.ATOM_LAYER;
                        line4.CanvasLayer = MoleculeRenderer.ATOM_LAYER;
                        line5.CanvasLayer = MoleculeRenderer.ATOM_LAYER;

                        line1.LineWidth = lineWidth;
                        line2.LineWidth = lineWidth;
                        line3.LineWidth = lineWidth;
                        line4.LineWidth = lineWidth;
                        line5.LineWidth = lineWidth;
                        canvasObjects.Add(line1);
                        canvasObjects.Add(line2);
                        canvasObjects.Add(line3);
                        canvasObjects.Add(line4);
                        canvasObjects.Add(line5);
                    }
                }

            }
            // Every route above adds at least one segment before reaching this point, so the list
            // returned here is not empty.
            return canvasObjects;

        }

        /// <summary>
        /// Returns links whose bracket occupies the given line of this sequence, or null if there
        /// are none. Same-sequence links count on their own line, on the lower line when the two
        /// lines are adjacent, and on the line below the first residue or the second residue's line
        /// when further apart. Other links count when one end is on the line.
        /// </summary>
        private ArrayList GetOverlappedDisulfides(Sequence thisSeq, int lineNum)
        {
            // The list is created only when a first match is found, so callers receive null rather
            // than an empty list and must check for it, as RendererDisulfide does.
            ArrayList overlappedDisulfides = null;
            // All links of the molecule are scanned on every call. The order of GetChildrenOfType
            // becomes the order of the result, and through it the slot order of the links.
            ArrayList crosslinks = Renderer.Molecule.GetChildrenOfType(Disulfide.OTYPE);
            if (crosslinks != null)
            {
                foreach (Disulfide crosslink in crosslinks)
                {
                    SequenceUnit r1 = crosslink.Start;
                    SequenceUnit r2 = crosslink.Stop;
                    // Links with a missing end or a missing sequence are skipped, in line with the
                    // checks made in ShouldRender and RendererDisulfide.
                    if (r1 != null && r2 != null && r1.Sequence != null && r2.Sequence != null)
                    {
                        if (r1.Sequence == thisSeq || r2.Sequence == thisSeq)
                        {
                            int r1LineNumber = r1.Sequence.GetLineNumber(r1, prefs.SequenceGroupWrapSize);
                            int r2LineNumber = r2.Sequence.GetLineNumber(r2, prefs.SequenceGroupWrapSize);
                            if (r1.Sequence == r2.Sequence)
                            {
                                if (r1LineNumber == r2LineNumber && r2LineNumber == lineNum || r1LineNumber == (r2LineNumber - 1) && r2LineNumber == lineNum
                                    || r2LineNumber == (r1LineNumber - 1) && r1LineNumber == lineNum ||
                                    (r1LineNumber < r2LineNumber - 1 && (r1LineNumber + 1 == lineNum || r2LineNumber == lineNum)) ||
                                    (r2LineNumber < r1LineNumber - 1 && (r2LineNumber + 1 == lineNum || r1LineNumber == lineNum)))
                                {
                                    if (overlappedDisulfides == null)
                                    {
                                        overlappedDisulfides = new ArrayList();
                                    }
                                    overlappedDisulfides.Add(crosslink);
                                }
                            }
                            else if (r1.Sequence == thisSeq && r1LineNumber == lineNum || r2.Sequence == thisSeq && r2LineNumber == lineNum)
                            {
                                if (overlappedDisulfides == null)
                                {
                                    overlappedDisulfides = new ArrayList();
                                }
                                overlappedDisulfides.Add(crosslink);
                            }
                        }
                    }
                }
            }
            return overlappedDisulfides;
        }

        /// <summary>
        /// Returns every link with one end in each given sequence, or null if there are none. With
        /// seq1 equal to seq2 it returns all links touching that sequence.
        /// </summary>
        private ArrayList GetInterSequenceOverlappedDisulfides(Sequence seq1, Sequence seq2)
        {
            // Null is returned when no link qualifies. When the method is called with the two
            // sequences of the link being drawn, that link itself is always in the result.
            ArrayList overlappedDisulfides = null;
            ArrayList crosslinks = Renderer.Molecule.GetChildrenOfType(Disulfide.OTYPE);
            if (crosslinks != null)
            {
                foreach (Disulfide crosslink in crosslinks)
                {
                    SequenceUnit r1 = crosslink.Start;
                    SequenceUnit r2 = crosslink.Stop;
                    if (r1 != null && r2 != null && r1.Sequence != null && r2.Sequence != null)
                    {
                        // Both tests accept either end, so the result does not depend on which end
                        // is Start.
                        if (r1.Sequence == seq1 || r2.Sequence == seq1)
                        {
                            if (r1.Sequence == seq2 || r2.Sequence == seq2)
                            {
                                if (overlappedDisulfides == null)
                                {
                                    overlappedDisulfides = new ArrayList();
                                }
                                overlappedDisulfides.Add(crosslink);
                            }
                        }
                    }
                }
            }
            return overlappedDisulfides;
        }

        /// <summary>
        /// The result is used as an index into seq.SequenceList, so when the list is not empty
        /// every return lies between 0 and Count - 1. The block and wrap sizes are read from prefs
        /// at call time.
        /// </summary>
        public int GetBlockColumnToLeft(int colNum, Sequence seq)
        {
            // Rounds down to the last column of the block before the one holding colNum. Example
            // with block size 10: colNum 23 gives floor(24/10)*10-1 = 19. A column past the end of
            // the list is first pulled back by one wrap width, and otherwise clamped to the last
            // unit. A block size of zero or less is not guarded here.
            int column = (int)(Math.Floor((double)(colNum + 1) / prefs.SequenceGroupBlockSize)
                    * prefs.SequenceGroupBlockSize - 1);
            // column is negative only while colNum + 1 is below one block. For example, colNum 5
            // with block size 10 gives 0 * 10 - 1 = -1, which returns column 0.
            if (column < 0)
            {
                return 0;
            }
            else if (column >= seq.SequenceList.Count)
            {
                // Example with block size 10, wrap size 20 and 25 units: a result of 29 is pulled
                // back to 9. With only 5 units it becomes 4, the last unit.
                if (((column - prefs.SequenceGroupWrapSize < seq.SequenceList.Count) &&
                        (column - prefs.SequenceGroupWrapSize >= 0)))
                {
                    return column - prefs.SequenceGroupWrapSize;
                }
                else
                {
                    return seq.SequenceList.Count - 1;
                }
            }
            else
            {
                return column;
            }
        }

        /// <summary>
        /// This follows the same contract as GetBlockColumnToLeft: when the list is not empty, the
        /// result is a valid index into seq.SequenceList.
        /// </summary>
        public int GetBlockColumnToRight(int colNum, Sequence seq)
        {
            // Rounds up to the last column of the block holding colNum. Example with block size
            // 10: colNum 23 gives ceil(24/10)*10-1 = 29. A block that ends exactly at colNum
            // returns colNum itself, for instance colNum 19 gives 19. Out-of-range results are
            // clamped the same way as in GetBlockColumnToLeft.
            int column = (int)(Math.Ceiling((double)(colNum + 1) / prefs.SequenceGroupBlockSize)
                * prefs.SequenceGroupBlockSize - 1);
            // With a positive block size this happens only for a colNum below 0, since the ceiling
            // of a positive ratio is at least 1.
            if (column < 0)
            {
                return 0;
            }
            else if (column >= seq.SequenceList.Count)
            {
                // Example with block size 10, wrap size 20 and 25 units: colNum 23 gives 29, which
                // lies past the end and is pulled back to 9.
                if (((column - prefs.SequenceGroupWrapSize < seq.SequenceList.Count) &&
                        (column - prefs.SequenceGroupWrapSize >= 0)))
                {
                    return column - prefs.SequenceGroupWrapSize;
                }
                else
                {
                    return seq.SequenceList.Count - 1;
                }
            }
            else
            {
                return column;
            }
        }

        /// <summary>
        /// Returns the last column of a block lying between the two columns, used as the anchor of
        /// a vertical run in the block gap. RendererDisulfide calls it only for same-sequence links
        /// two or more lines apart.
        /// </summary>
        private int GetBlockColumnBetween(int colNum1, int colNum2)
        {
            // The columns are swapped so that colNum1 is always the smaller one. The result
            // therefore does not depend on argument order.
            if (colNum2 < colNum1)
            {
                int tmp = colNum1;
                colNum1 = colNum2;
                colNum2 = tmp;
            }
            // A return of 0 means there is no block gap between the columns, and callers treat 0
            // as "no gap". Adjacent columns and a disabled block grouping (size 0 or less) both
            // return 0. This also keeps the divisions below from dividing by zero.
            if (colNum2 - colNum1 <= 1 || prefs.SequenceGroupBlockSize <= 0)
            {
                return 0;
            }
            else if (colNum2 - colNum1 > prefs.SequenceGroupBlockSize)
            {
                // The units are more than one block apart, so the connector runs in the gap after
                // the end of colNum1's block. Example with block size 10: columns 3 and 25 give
                // 3/10*10+10-1 = 9.
                return colNum1 / prefs.SequenceGroupBlockSize * prefs.SequenceGroupBlockSize + prefs.SequenceGroupBlockSize - 1;
            }
            else
            {
                // For units at most one block apart, a block gap is returned only when they sit in
                // different blocks. Columns 12 and 18 share block 1 and fall through to 0, while 8
                // and 12 return 9.
                if ((colNum1 / prefs.SequenceGroupBlockSize) != (colNum2 / prefs.SequenceGroupBlockSize))
                {
                    return colNum1 / prefs.SequenceGroupBlockSize * prefs.SequenceGroupBlockSize + prefs.SequenceGroupBlockSize - 1;
                }
            }
            // This is reached only when both columns are at most one block apart and lie in the
            // same block.
            return 0;
        }
    }
}
