/*
 * Builds the canvas objects that mark an atom's R-group attachment points: a direction line from
 * the atom, finished either with a numbered text label and an arrowhead or with a zigzag crossbar,
 * depending on the attachment display preference. GetCanvasObjects splits an atom flagged for both
 * points (value 3) into two DrawAttachmentPoint calls and tags every object they return.
 * DrawAttachmentPoint works out the position and shortens the line around any visible atom label,
 * and DrawZigZag supplies the crossbar. All sizes come from the base renderer's shared prefs and
 * molRenderer.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using CALSARIX.Draw.Chemistry;
using CALSARIX.Draw.Chemistry.IO;
using CALSARIX.Draw.Nodes;
using CALSARIX.Draw.Renderer;
using Preferences = CALSARIX.Draw.Renderer.Preferences;
using CALSARIX.Draw.Utils;

namespace CALSARIX.Draw.Rendering.Chemistry
{
    /// <summary>
    /// Renders attachment point labels.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)] // for internal use only
    class AttachmentRenderer : ObjectRenderer
    {
        internal Point3d[] attachLabelPos;

        /// <summary>
        /// Registers this renderer for atom objects through the base constructor and fills both
        /// slots of attachLabelPos with new points.
        /// </summary>
        public AttachmentRenderer()
            : base(Atom.OTYPE)
        {
            attachLabelPos = new Point3d[2];
            attachLabelPos[0] = new Point3d();
            attachLabelPos[1] = new Point3d();
        }

        /// <summary>
        /// An atom qualifies only when it carries a nonzero attachment point and is not hidden
        /// inside a contracted abbreviation; any other node type is rejected.
        /// </summary>
        public override bool ShouldRender(Node node)
        {
            Atom atom = node as Atom;
            if (atom == null)
                return false;
            return atom.RgroupAttachmentPoint != 0 && !Sgroup.ObjectInContractedAbbrev(atom, prefs.DisplaySulfurInCysSequence);
        }

        public override List<CanvasObject> GetCanvasObjects(Node node)
        {
            Atom atom = (Atom)node;

            List<CanvasObject> labelsAndLines = null;
            int ap = atom.RgroupAttachmentPoint;
            // Value 3 means both attachment points 1 and 2 are present, so each is drawn
            // separately and the results are concatenated; any other value is passed straight
            // through as the point number.
            if (ap == 3)
            {
                labelsAndLines = DrawAttachmentPoint(atom, 1);

                List<CanvasObject> bl = DrawAttachmentPoint(atom, 2);
                labelsAndLines.AddRange(bl);
            }
            else
            {
                labelsAndLines = DrawAttachmentPoint(atom, ap);
            }

            if (labelsAndLines != null)
            {
                // Objects that DrawAttachmentPoint already tagged per point keep that tag; the
                // rest, such as the zigzag, get the generic "attachment" tag, so every returned
                // object carries one.
                foreach (CanvasObject co in labelsAndLines)
                {
                    if (!co.hasTag("attachment1") && !co.hasTag("attachment2"))
                    {
                        co.addTag("attachment");
                    }
                }
            }

            return labelsAndLines;
        }

        private List<CanvasObject> DrawAttachmentPoint(Atom a, int attachmentPoint)
        {
            List<CanvasObject> labelsAndLines = new List<CanvasObject>();

            // apos lies along pvector at the standard bond length from the atom.
            Point3d pvector = a.GetAttachmentDirection(attachmentPoint);
            Point3d apos = a.GetAttachmentPosition(pvector, (double)prefs.StandardBondLength);

            // normBondLength is the gap left between the atom and the arrow's start; bond_unit
            // keeps the original offset because normBondLength may be zeroed below.
            double normBondLength = prefs.AttachmentOffset;
            double bond_unit = normBondLength;

            double dx = pvector.x;
            double dy = pvector.y;
            // When both x and y of the direction fall within the zero tolerance, the direction
            // cannot orient a line. It is rebuilt from apos relative to the atom, and point 2 is
            // then turned by 25 degrees so it does not sit on top of point 1.
            if (Math.Abs(dx) <= Point3d.ZERO_INTERVAL / SkcWriter.ANGSTROMS_PER_OBJECT_UNIT && Math.Abs(dy) <= Point3d.ZERO_INTERVAL / SkcWriter.ANGSTROMS_PER_OBJECT_UNIT)
            {
                pvector = new Point3d(apos.x - a.Xyz.x, apos.y - a.Xyz.y, apos.z - a.Xyz.z);
                if (attachmentPoint == 2)
                {
                    pvector = Point3d.Rotate(pvector, DrawUtil.DegreesToRadians(25.0));
                    apos = a.GetAttachmentPosition(pvector, (double)prefs.StandardBondLength);
                }
            }

            if (prefs.DisplayRgroupAttachment == Preferences.AttachmentDisplayMode.ArrowAndStar)
            {
                // The label sits two label heights above apos, with the height converted from
                // angstroms to points.
                CanvasText label = new CanvasText(apos.x, apos.y + prefs.LabelHeight * 2.0 * SkcWriter.POINTS_PER_ANGSTROM,
                    (float)prefs.LabelHeight * SkcWriter.POINTS_PER_ANGSTROM, molRenderer, PTable.GetAttachmentLabel(attachmentPoint));
                label.Selectable = false;
                label.AddTag("attachment" + attachmentPoint);
                labelsAndLines.Add(label);
            }
            else
            {
                // The zigzag crosses the direction at 90% of pvector, the same place the line
                // ends.
                double xpos = a.Xyz.x + 0.9 * pvector.x;
                double ypos = a.Xyz.y + 0.9 * pvector.y;
                CanvasObject zigzag = DrawZigZag(a, new Point3d(xpos, ypos));
                zigzag.Selectable = false;
                labelsAndLines.Add(zigzag);
            }

            List<CanvasObject> obstacles = GetCanvasObjectsForNode(a);

            Point3d basepoint = new Point3d(a.Xyz);
            // When the atom already shows visible objects such as a label, the line start is
            // clipped against them. The clipping uses the atom's margin width, or a third of the
            // text border in object units when no margin is set. The arrow offset is then dropped
            // because the clipped start already clears the label.
            if (molRenderer.HasVisibleObjectsNoAttachment(obstacles))
            {
                double labelHeight = a.MarginWidth > 0 ?
                    (double)a.MarginWidth / SkcWriter.SKETCH_UNITS_PER_OBJECT_UNIT :
                    prefs.TextBorder * Canvas.OBJECTUNITSPERINCH / 3.0;
                molRenderer.ClipLineToCanvasText(obstacles, basepoint, apos, labelHeight);
                normBondLength = 0;
            }

            // No line, arrow or highlight is drawn when the direction is still zero after the
            // fallback above.
            if (Math.Abs(pvector.x) > Point3d.ZERO_INTERVAL / SkcWriter.ANGSTROMS_PER_OBJECT_UNIT || Math.Abs(pvector.y) > Point3d.ZERO_INTERVAL / SkcWriter.ANGSTROMS_PER_OBJECT_UNIT)
            {
                double x1 = basepoint.x;
                double y1 = basepoint.y;
                // Example: an atom at (0,0) with pvector (10,0) and offset 0.2 gets an arrow from
                // (2,0) to (9,0) in ArrowAndStar mode, or a line from (0,0) to (9,0) with the
                // zigzag.
                double x2 = a.Xyz.x + 0.9 * pvector.x;
                double y2 = a.Xyz.y + 0.9 * pvector.y;
                if (prefs.DisplayRgroupAttachment == Preferences.AttachmentDisplayMode.ArrowAndStar)
                {
                    x1 = basepoint.x + normBondLength * pvector.x;
                    y1 = basepoint.y + normBondLength * pvector.y;
                }
                CanvasLine line = new CanvasLine(x1, y1, x2, y2, prefs.ForeColor)
                {
                    LineWidthInPoints = (float)prefs.BondLineThickness,
                    Selectable = true
                };
                line.AddTag("attachment" + attachmentPoint);
                line.FillColor = prefs.ForeColor;

                if (prefs.DisplayRgroupAttachment == Preferences.AttachmentDisplayMode.ArrowAndStar)
                {
                    // Adds one arrowhead whose width, length and bevel are preference fractions of
                    // the standard bond length; the head objects enter the list ahead of the line.
                    labelsAndLines.AddRange(line.SetArrowHeads(
                        1,
                            prefs.StandardBondLength * prefs.AttachmentArrowWidth,
                            prefs.StandardBondLength * prefs.AttachmentArrowLength,
                            prefs.StandardBondLength * prefs.AttachmentArrowBevel));
                }
                else
                {
                    // In zigzag mode the second attachment point is told apart by a double-quote
                    // mark centred on the line.
                    if (attachmentPoint == 2)
                    {
                        double x = 0.5 * (x1 + x2);
                        double y = 0.5 * (y1 + y2);
                        labelsAndLines.Add(molRenderer.GetText(a, this, x, y, (float)prefs.LabelHeight * SkcWriter.POINTS_PER_ANGSTROM,
                            "\"", CanvasText.Center, prefs.ForeColor, null));
                    }
                }
                labelsAndLines.Add(line);

                // With a UI attached, an invisible selection polygon is added on the attachment
                // layer and tagged like the line. It is a band of half-width HighlightBorder times
                // the bond length, running from the line start past apos by bond_unit times
                // pvector.
                if (AssociatedUI)
                {
                    CanvasPolygon polygon = new CanvasPolygon(Color.Empty, molRenderer.ContrastingColor);
                    Point3d normal = Point3d.NormalToLine(x1, y1, x2, y2, (double)prefs.HighlightBorder * prefs.StandardBondLength);
                    double x3 = apos.x + bond_unit * pvector.x;
                    double y3 = apos.y + bond_unit * pvector.y;
                    polygon.AddPoint(x1 + normal.x, y1 + normal.y);
                    polygon.AddPoint(x3 + normal.x, y3 + normal.y);
                    polygon.AddPoint(x3 - normal.x, y3 - normal.y);
                    polygon.AddPoint(x1 - normal.x, y1 - normal.y);
                    polygon.SelectMarkStyle = 1;
                    polygon.Visible = false;
                    polygon.AddTag("attachment" + attachmentPoint);
                    polygon.CanvasLayer = MoleculeRenderer.ATTACHMENT_LAYER;
                    labelsAndLines.Add(polygon);
                }
            }
            return labelsAndLines;
        }

        /// <summary>
        /// Draws a zigzag crossbar as a single polyline. The crossbar is centred on
        /// attachmentLabelPosition, perpendicular to the atom-to-position line and one standard
        /// bond length long.
        /// </summary>
        private CanvasObject DrawZigZag(Atom atom, Point3d attachmentLabelPosition)
        {
            // This integer serves both as the stroke width and as the sideways amplitude of the
            // zigzag; for example, a bond thickness of 1.5 gives 15.
            int thickness = (int)(prefs.BondLineThickness * 10);
            Point3d normal = Point3d.NormalToLine(atom.Xyz.x, atom.Xyz.y, attachmentLabelPosition.x,
                attachmentLabelPosition.y, prefs.StandardBondLength / 2.0);
            double startX = attachmentLabelPosition.x + normal.x;
            double startY = attachmentLabelPosition.y + normal.y;
            double endX = attachmentLabelPosition.x - normal.x;
            double endY = attachmentLabelPosition.y - normal.y;

            Point3d start = new Point3d(startX, startY);
            Point3d end = new Point3d(endX, endY);

            Point3d offset = Point3d.NormalToLine(start.x, start.y, end.x, end.y, thickness);
            Point3d unitVector = Point3d.UnitVector(start.x, start.y, end.x, end.y);
            // strokeWidth is the step between vertices along the crossbar, 70% of the wedge width
            // in sketch units.
            double strokeWidth = prefs.WedgeWidth * SkcWriter.SKETCH_UNITS_PER_ANGSTROM;
            strokeWidth *= 0.7d;

            double startVar = 0;
            int swap = 1;
            CanvasLine seg = molRenderer.GetLineObject(atom, prefs.ForeColor);
            seg.LineWidth = thickness;

            double distwithnoS = start.Distance(end.x, end.y);
            startVar = 0;
            // Vertices alternate sides of the crossbar through swap. For example, a crossbar 30
            // long with step 7 gets vertices at 0, 7, 14, 21 and 28 along it, then the exact end
            // point, so the polyline always finishes at end.
            while (startVar < distwithnoS)
            {
                double toggle = 1;
                seg.AddPoint(start.x + (startVar * unitVector.x) + swap * toggle * offset.x,
                        start.y + (startVar * unitVector.y) + swap * toggle * offset.y);
                swap *= -1;
                startVar += strokeWidth;
            }
            seg.AddPoint(end.x, end.y);
            seg.CanvasLayer = MoleculeRenderer.ATTACHMENT_LAYER;
            return seg;
        }
    }
}
