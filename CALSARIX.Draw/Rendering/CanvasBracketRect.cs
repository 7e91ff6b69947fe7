/*
 * Draws two brackets, one along the segment p1–p2 and one along p3–p4. Each is a straight or
 * curved open shape whose arms stand perpendicular to its segment. The constructor boxes the four
 * points, plus the bulges when curved, and places eight handles on the padded box. It keeps those
 * handles, together with copies of the four points, in allPoints, and SelectionState switches
 * Points between the 8-handle and 12-point arrays. init_gp builds the bracket paths in vgp lazily
 * from allPoints. PaintObject and Intersects share those paths and Transform discards them.
 * Intersects records the bracket it hit, so PaintHighlight can outline just that one.
 */
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using CALSARIX.Draw.Chemistry;
using CALSARIX.Draw.Chemistry.IO;
using CALSARIX.Draw.Foundation;
using CALSARIX.Draw.Utils;

namespace CALSARIX.Draw.Rendering
{
    [EditorBrowsable(EditorBrowsableState.Never)]
    public class CanvasBracketRect : CanvasObject
    {
        /// <summary>
        /// BORDER pads the box and is the half-width of the highlight boxes. MIN_DIST, a fifth of
        /// BORDER, is the shortest edge that still gets arms.
        /// </summary>
        private static double BORDER = SkcWriter.MIN_OBJECT_DISTANCE / 2f;
        private static double MIN_DIST = BORDER / 5.0;

        /// <summary>
        /// Arm length as a fraction of each bracket's edge length. getBracket multiplies it by that
        /// length.
        /// </summary>
        private double armlength;

        private BoundingBox brBBox = new BoundingBox();

        /// <summary>
        /// One cached path per bracket. ibracket is the bracket hit by the last Intersects on a
        /// selected object, or -1.
        /// </summary>
        private GraphicsPath[] vgp;
        private int ibracket = -1;

        private Point3d[] boxPoints;
        /// <summary>
        /// allPoints holds the same eight handle objects as boxPoints, followed by copies of p1 to
        /// p4. Moving the entries of allPoints therefore moves the handles as well.
        /// </summary>
        private Point3d[] allPoints;

        private bool curved;


        /// <summary>
        /// Chooses whether Points exposes only the 8 box handles or all 12 points.
        /// </summary>
        public enum SELECTION_STATE
        {
            BOX_ONLY,
            ALL
        }

        private SELECTION_STATE state;


        /// <summary>
        /// Parameter for the curve's second inner point. The first inner point uses 0.72.
        /// </summary>
        private const float CURVE_ALFA = 0.28f;

        public int getPointedBracketIndex()
        {
            return ibracket;
        }

        public CanvasBracketRect(Point3d p1, Point3d p2, Point3d p3, Point3d p4, double armlen, Color color, bool bcurved, int penwidth, DashStyle penstyle)
        {
            this.LineWidth = penwidth;
            LineStyle = penstyle;
            OutlineColor = color;
            curved = bcurved;

            brBBox.Reset();
            brBBox.IncorporatePoint(p1);
            brBBox.IncorporatePoint(p2);
            brBBox.IncorporatePoint(p3);
            brBBox.IncorporatePoint(p4);


            // A curved bracket bulges by armlen × edge length from its edge midpoint. The two
            // edges use opposite signs, and both bulge points are added to the box.
            if (curved)
            {

                double edgelen = p1.Distance(p2);

                Point3d pa = Point3d.PerpPointRel(p1, p2, Point3d.Mid(p1, p2), armlen * edgelen);

                brBBox.IncorporatePoint(pa);

                edgelen = p3.Distance(p4);

                pa = Point3d.PerpPointRel(p3, p4, Point3d.Mid(p3, p4), -armlen * edgelen);

                brBBox.IncorporatePoint(pa);
            }


            brBBox.Grow(BORDER);


            // Handles go round the padded box from (Left, Bottom), alternating between corners and
            // edge midpoints, in the same order as the _8points markers.
            boxPoints = new Point3d[8];
            boxPoints[0] = new Point3d(brBBox.Left, brBBox.Bottom);
            boxPoints[1] = new Point3d((brBBox.Left + brBBox.Right) / 2.0, brBBox.Bottom);
            boxPoints[2] = new Point3d(brBBox.Right, brBBox.Bottom);
            boxPoints[3] = new Point3d(brBBox.Right, (brBBox.Top + brBBox.Bottom) / 2.0);
            boxPoints[4] = new Point3d(brBBox.Right, brBBox.Top);
            boxPoints[5] = new Point3d((brBBox.Left + brBBox.Right) / 2.0, brBBox.Top);
            boxPoints[6] = new Point3d(brBBox.Left, brBBox.Top);
            boxPoints[7] = new Point3d(brBBox.Left, (brBBox.Top + brBBox.Bottom) / 2.0);

            allPoints = new Point3d[] { boxPoints[0], boxPoints[1], boxPoints[2], boxPoints[3], boxPoints[4], boxPoints[5], boxPoints[6], boxPoints[7], new Point3d(p1), new Point3d(p2), new Point3d(p3), new Point3d(p4) };

            armlength = armlen;
            // Points ends up as allPoints, so all 12 points are exposed until SelectionState is
            // set.
            Points = boxPoints;
            Points = allPoints;

            ResetBoundingBox();
        }

        static MarkerType[] _8points = new MarkerType[] {
        MarkerType.MT_NW,
        MarkerType.MT_N,
        MarkerType.MT_NE,
        MarkerType.MT_E,
        MarkerType.MT_SE,
        MarkerType.MT_S,
        MarkerType.MT_SW,
        MarkerType.MT_W,
        };

        public override MarkerType getMarkerType4Point(int idx)
        {
            return idx < 8 ? _8points[idx] : MarkerType.MT_POINT;
        }

        /// <summary>
        /// Setting the state swaps the Points array. While the object is selected, Unselect
        /// followed by Select redoes the selection against the new array.
        /// </summary>
        public SELECTION_STATE SelectionState
        {
            get
            {
                return state;
            }

            set
            {
                if (value == SELECTION_STATE.BOX_ONLY)
                {
                    Points = boxPoints;
                }
                else if (value == SELECTION_STATE.ALL)
                {
                    Points = allPoints;
                }

                if (Selected)
                {
                    Unselect();
                    Select();
                }

                state = value;
            }
        }


        private void init_gp()
        {
            // The four points after the eight handles make (12 - 8) / 2 = 2 brackets.
            int nbrackets = (allPoints.Length - 8) / 2;

            vgp = new GraphicsPath[nbrackets];
            vgp[0] = new GraphicsPath();
            vgp[1] = new GraphicsPath();

            if (curved)
            {
                // Only the first bracket's points are compared. If they are equal, both paths stay
                // empty.
                if (!allPoints[8].Equals(allPoints[9]))
                {
                    vgp[0].AddCurve(getBracket(allPoints[8], allPoints[9], true));
                    // The second bracket's points are passed in reverse order, p4 then p3.
                    vgp[1].AddCurve(getBracket(allPoints[11], allPoints[10], true));
                }

            }
            else
            {
                if (!allPoints[8].Equals(allPoints[9]))
                {
                    vgp[0].AddLines(getBracket(allPoints[8], allPoints[9], false));
                    vgp[1].AddLines(getBracket(allPoints[11], allPoints[10], false));
                }

            }
        }

        /// <summary>
        /// Returns four points. The two outer points are arm ends offset perpendicular to the edge
        /// at p1 and at p2 by armlength × edge length; an edge of 50 with armlength 0.1 gives arms
        /// of 5. The two inner points are p1 and p2 for a straight bracket, or LC points at 0.72
        /// and CURVE_ALFA for a curved one.
        /// </summary>
        private PointF[] getBracket(Point3d p1, Point3d p2, bool curve)
        {
            double edgelen = p1.Distance(p2);

            PointF[] points = new PointF[4];

            if (edgelen > MIN_DIST)
            {

                Point3d pa = Point3d.PerpPointRel(p1, p2, p1, armlength * edgelen);
                points[0] = new PointF((float)pa.x, (float)pa.y);
                pa = Point3d.PerpPointRel(p1, p2, p2, armlength * edgelen);
                points[3] = new PointF((float)pa.x, (float)pa.y);

            }
            else
            {
                // An edge no longer than MIN_DIST gets no arms, and its outer points are p1 and p2
                // themselves.
                points[0] = new PointF((float)p1.x, (float)p1.y);
                points[3] = new PointF((float)p2.x, (float)p2.y);
            }


            if (!curve)
            {
                points[1] = new PointF((float)p1.x, (float)p1.y);
                points[2] = new PointF((float)p2.x, (float)p2.y);
            }
            else
            {
                points[1] = new PointF((float)Point3d.LC(p1, p2, 0.72f).x, (float)Point3d.LC(p1, p2, 0.72f).y);
                points[2] = new PointF((float)Point3d.LC(p1, p2, CURVE_ALFA).x, (float)Point3d.LC(p1, p2, CURVE_ALFA).y);
            }
            return points;
        }


        public override void PaintHighlight(Graphics g, Color highlightColor)
        {

            // Both brackets are outlined unless the object is selected, shows all 12 points and
            // has a hit bracket.
            if (Points.Length == 8 || !Selected || ibracket < 0)
            {
                using (Pen p = new Pen(highlightColor))
                {
                    // Each bracket edge gets a quadrilateral 2 × BORDER wide. The corners go
                    // +BORDER, -BORDER at one end and -BORDER, +BORDER at the other, so the
                    // outline does not cross itself.
                    if (allPoints != null && allPoints.Length > 11)
                    {
                        PointF[] points = new PointF[4];
                        double edgelen = allPoints[8].Distance(allPoints[9]);


                        // highlight 2 line segments 

                        Point3d p2a, p2b;
                        p2a = Point3d.PerpPointRel(allPoints[8], allPoints[9], allPoints[8], BORDER);
                        p2b = Point3d.PerpPointRel(allPoints[8], allPoints[9], allPoints[8], -BORDER);

                        Point3d p3a, p3b;
                        p3a = Point3d.PerpPointRel(allPoints[8], allPoints[9], allPoints[9], -BORDER);
                        p3b = Point3d.PerpPointRel(allPoints[8], allPoints[9], allPoints[9], BORDER);


                        points[0] = new PointF((float)p2a.x, (float)p2a.y);
                        points[1] = new PointF((float)p2b.x, (float)p2b.y);
                        points[2] = new PointF((float)p3a.x, (float)p3a.y);
                        points[3] = new PointF((float)p3b.x, (float)p3b.y);

                        g.DrawPolygon(p, points);


                        p2a = Point3d.PerpPointRel(allPoints[10], allPoints[11], allPoints[10], BORDER);
                        p2b = Point3d.PerpPointRel(allPoints[10], allPoints[11], allPoints[10], -BORDER);

                        p3a = Point3d.PerpPointRel(allPoints[10], allPoints[11], allPoints[11], -BORDER);
                        p3b = Point3d.PerpPointRel(allPoints[10], allPoints[11], allPoints[11], BORDER);


                        points[0] = new PointF((float)p2a.x, (float)p2a.y);
                        points[1] = new PointF((float)p2b.x, (float)p2b.y);
                        points[2] = new PointF((float)p3a.x, (float)p3a.y);
                        points[3] = new PointF((float)p3b.x, (float)p3b.y);

                        g.DrawPolygon(p, points);
                    }
                    else
                    {
                        // Falls back to the bounding box when fewer than 12 points exist.
                        g.DrawRectangle(p, (float)BBox.Left, (float)BBox.Bottom, (float)BBox.Width, (float)BBox.Height);
                    }

                }
            }
            else
            {
                // highlight the pointed bracket box only
                int index = 8 + ibracket * 2;
                // Bracket 0 uses points 8 and 9 (p1, p2), and bracket 1 uses points 10 and 11 (p3,
                // p4).
                Point3d p2 = Points[index];
                Point3d p3 = Points[index + 1];

                Point3d[] corners;

                if (curved)
                {

                    // 1 - 2 × ibracket is +1 for the first bracket and -1 for the second, the same
                    // signs as the constructor's bulges. An edge of 40 with armlength 0.1 gives 4
                    // and -4.
                    double edgelen = p2.Distance(p3) * armlength * (1 - 2 * ibracket);

                    corners = new Point3d[] {

                            Point3d.PerpPointRel(p2, p3, p2, edgelen),
                            p2,
                            p3,
                            Point3d.PerpPointRel(p2, p3, p3, edgelen),
                    };
                }
                else
                {

                    // A straight bracket gets a thin box reaching a twentieth of the edge length
                    // to each side, so an edge of 40 gives 2.
                    double edgelen = p2.Distance(p3) / 20;

                    corners = new Point3d[] {

                             Point3d.PerpPointRel(p2, p3, p2, edgelen),
                             Point3d.PerpPointRel(p2, p3, p2, -edgelen),
                             Point3d.PerpPointRel(p2, p3, p3, -edgelen),
                             Point3d.PerpPointRel(p2, p3, p3, edgelen)};

                }


                using (Pen p = new Pen(highlightColor))
                {

                    // Draws the corners as a closed loop, with the final line joining the last
                    // corner back to the first.
                    for (int i = 0; i < corners.Length - 1; i++)
                    {
                        g.DrawLine(p, (float)corners[i].x, (float)corners[i].y, (float)corners[i + 1].x, (float)corners[i + 1].y);
                    }

                    g.DrawLine(p, (float)corners[corners.Length - 1].x, (float)corners[corners.Length - 1].y, (float)corners[0].x, (float)corners[0].y);
                }
            }

        }


        /// <summary>
        /// Builds the bracket paths on first use and strokes each one. A non-empty shadow colour
        /// replaces the outline colour.
        /// </summary>
        public override void PaintObject(Graphics g, Color shadowColor)
        {
            TheCanvas.SetSmoothMode(g);

            Color color = shadowColor != Color.Empty ? shadowColor : OutlineColor;

            if (vgp == null)
                init_gp();


            for (int i = 0; i < vgp.Length; i++)
                TheCanvas.DrawPath(g, vgp[i], LineWidthInPoints, color, LineStyle, GetDefaultDashPatternf(LineStyle, 1));

            TheCanvas.RestoreSmoothMode(g);
        }

        /// <summary>
        /// Reports no hit when there is no canvas. Otherwise it tests each path with a pen 100
        /// units wide and stops at the first hit. ibracket keeps the index of the hit bracket only
        /// while the object is selected, and stays -1 otherwise.
        /// </summary>
        public override bool Intersects(double x, double y)
        {
            bool intersects = false;

            if (TheCanvas != null)
            {

                if (vgp == null)
                    init_gp();

                ibracket = -1;

                using (Pen p = new Pen(Color.Black, 100))
                {
                    for (int i = 0; i < vgp.Length; i++)
                    {
                        intersects |= vgp[i].IsOutlineVisible((float)x, (float)y, p);

                        if (intersects)
                        {
                            if (Selected)
                                ibracket = i;
                            break;
                        }
                    }
                }
            }
            return intersects;
        }

        /// <summary>
        /// Maps allPoints, which also moves the shared handle objects in boxPoints. It then
        /// disposes the cached paths so they are rebuilt from the new coordinates.
        /// </summary>
        public override void Transform()
        {
            foreach (Point3d p in allPoints)
                TheCanvas.TransformPoint2d(p);

            if (vgp != null)
            {
                for (int i = 0; i < vgp.Length; ++i)
                {
                    if (vgp[i] != null)
                    {
                        vgp[i].Dispose();
                        vgp[i] = null;
                    }
                }

                vgp = null;
            }
        }
    }
}
