using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using CALSARIX.Draw.Utils;
using CALSARIX.Draw.Chemistry.IO;

namespace CALSARIX.Draw.Rendering
{
    /// <summary>
    /// Represents an arc of a circle.
    /// </summary>
    [Serializable]
    public class CanvasCircularArc : GenericCanvasLine
    {
        private Point3d p1 = null, p2 = null, p3 = null, p4 = null, p5 = null;

        private static MarkerType[] _p4 = new MarkerType[] { MarkerType.MT_NW, MarkerType.MT_NE, MarkerType.MT_SE, MarkerType.MT_SW };

        private bool _basline;

        /// <summary>
        /// True to render a stright line between the arc <c>start</c> and <c>end</c> points.
        /// </summary>
        public bool DrawAsLine { get { return _basline; } set { _basline = value; } }

        /// <summary>
        /// Creates an arc
        /// </summary>
        /// <param name="c">The line colour</param>
        /// <param name="penwidth">The pen width</param>
        /// <param name="penstyle">The pen style</param>
        public CanvasCircularArc(Color c, int penwidth, DashStyle penstyle)
        {
            OutlineColor = c;
            FillColor = Color.Empty;
            LineWidth = penwidth;
            LineStyle = penstyle;
        }


        /// <summary>
        /// Calculates the outline of the arc i.e. the bounding box.
        /// </summary>
        public override void MakeOutline()
        {
        }

        /// <summary>
        /// Creates an arc
        /// </summary>
        /// <param name="p1">The left side of the bounding box</param>
        /// <param name="p2">The right side of the bounding box</param>
        /// <param name="p3">The start of the arc</param>
        /// <param name="p4">The end of the arc</param>
        /// <param name="p5">A point on the arc of indeterminate position</param>
        /// <param name="c">The line colour</param>
        /// <param name="penwidth">The pen width</param>
        /// <param name="penstyle">The pen style</param>
        public CanvasCircularArc(Point3d p1, Point3d p2,
                                 Point3d p3, Point3d p4,
                                 Point3d p5, Color c, int penwidth, DashStyle penstyle)
            : this(c, penwidth, penstyle)
        {
            this.p1 = p1;
            this.p2 = p2;
            this.p3 = p3;
            this.p4 = p4;
            this.p5 = p5;

            // Starts from +/- infinity so the first Min/Max call adopts that point's coordinates.
            Point3d minpt = new Point3d(double.PositiveInfinity),
                maxpt = new Point3d(double.NegativeInfinity);

            minpt.Min(p3);
            minpt.Min(p4);
            minpt.Min(p5);
            maxpt.Max(p3);
            maxpt.Max(p4);
            maxpt.Max(p5);
            // When p5 sits farther than a quarter of the box width from the chord midpoint, the
            // arc bulges well past its three defining points, so the full p1/p2 box is used as the
            // extent instead.
            if (p5.Distance((p3.x + p4.x) / 2, (p3.y + p4.y) / 2) > (p2.x - p1.x) / 4)
            {
                minpt = new Point3d(p1);
                maxpt = new Point3d(p2);
            }

            // Points 0 to 3 are the padded box corners, which carry the corner markers, and 4 to 6
            // are the start, end and mid arc points; getMarkerType4Point depends on this order.
            Points = new Point3d[7];

            // Pads the extent by half the minimum object distance on each side so the handles do
            // not sit exactly on the stroke.
            minpt.x -= SkcWriter.MIN_OBJECT_DISTANCE / 2;
            minpt.y -= SkcWriter.MIN_OBJECT_DISTANCE / 2;
            maxpt.x += SkcWriter.MIN_OBJECT_DISTANCE / 2;
            maxpt.y += SkcWriter.MIN_OBJECT_DISTANCE / 2;

            Points[0] = new Point3d(minpt.x, minpt.y);
            Points[1] = new Point3d(maxpt.x, minpt.y);
            Points[2] = new Point3d(maxpt.x, maxpt.y);
            Points[3] = new Point3d(minpt.x, maxpt.y);
            Points[4] = p3;
            Points[5] = p4;
            Points[6] = p5;

            Outline = new Point3d[4];
            Outline[0] = new Point3d(minpt.x, minpt.y);
            Outline[1] = new Point3d(maxpt.x, minpt.y);
            Outline[2] = new Point3d(maxpt.x, maxpt.y);
            Outline[3] = new Point3d(minpt.x, maxpt.y);

            ResetBoundingBox();
        }

        /// <summary>
        /// Gets the mouse interaction type corresponding to a vertex of the object
        /// </summary>
        /// <param name="idx">The vertex index</param>
        /// <returns></returns>
        public override MarkerType getMarkerType4Point(int idx)
        {
            // Indices 0 to 3 map in order to NE, NW, SW and SE; any other index is an arc point.
            if (idx < 4)
                return _p4[idx];
            return MarkerType.MT_POINT;
        }

        /// <summary>
        /// Moves the object by the specified offset
        /// </summary>
        /// <param name="dx">Horizontal offset</param>
        /// <param name="dy">Vertical offset</param>
        public override void Translate(double dx, double dy)
        {
            base.Translate(dx, dy);

            if (p1 != null) { p1.x += dx; p1.y += dy; }
            if (p2 != null) { p2.x += dx; p2.y += dy; }
            if (gp != null)
            {
                gp.Dispose();
                gp = null;
            }

            if (FirstArrowHead != null) FirstArrowHead.Translate(dx, dy);
            if (LastArrowHead != null) LastArrowHead.Translate(dx, dy);
        }

        private double _round1(double val)
        {
            if (val > 1) return 1;
            if (val < -1) return -1;
            return val;
        }

        /// <summary>
        /// Returns false when the arc should be drawn as a straight chord: either DrawAsLine is set
        /// or the computed angles are NaN.
        /// </summary>
        private bool GetArcParameters(double r, ref double dang_calc_start, ref double sweep_angle)
        {
            if (DrawAsLine)
                return false;

            // CIRCULAR ARC
            // Get arc  parameters
            double cosang = (p3.x - (p2.x - r)) / r;
            double sinang = (p3.y - (p2.y - r)) / r;
            // Rounding and measurement error can push a ratio just past +/-1; clamping keeps
            // getAngle within its domain.
            cosang = _round1(cosang);
            sinang = _round1(sinang);
            dang_calc_start = Point3d.getAngle(cosang, sinang);

            double cosang0 = (p5.x - (p2.x - r)) / r;
            double sinang0 = (p5.y - (p2.y - r)) / r;
            cosang0 = _round1(cosang0);
            sinang0 = _round1(sinang0);
            double dang_calc_mid = Point3d.getAngle(cosang0, sinang0);

            double cosang1 = (p4.x - (p2.x - r)) / r;
            double sinang1 = (p4.y - (p2.y - r)) / r;
            cosang1 = _round1(cosang1);
            sinang1 = _round1(sinang1);
            double dang_calc_end = Point3d.getAngle(cosang1, sinang1);

            // Summing the two half sweeps, start to mid and mid to end, fixes the direction so the
            // arc passes through p5 rather than taking the complementary arc.
            sweep_angle = Point3d.roundAngle(dang_calc_mid - dang_calc_start) + Point3d.roundAngle(dang_calc_end - dang_calc_mid);

            if (double.IsNaN(dang_calc_start) || double.IsNaN(sweep_angle))
                return false;

            return true;
        }

        /// <summary>
        /// Renders the arc on the specified graphics object
        /// </summary>
        /// <param name="g">The graphics object on which to paint the arc</param>
        public override void PaintObject(Graphics g, Color shadowColor)
        {
            float width = Math.Abs((float)(p2.x - p1.x));
            float height = Math.Abs((float)(p2.y - p1.y));

            TheCanvas.SetSmoothMode(g);

            if (OutlineColor != Color.Empty)
            {
                double r = width / 2;
                double dang_calc_start = 0, sweep_angle = 0;

                Color c = shadowColor != Color.Empty ? shadowColor : OutlineColor;

                DashStyle penstyle = LineStyle;
                float[] dashpattern = null;
                double[] pattern = null;

                // Non-solid styles are drawn as a custom pattern at scale 1: float values for the
                // arc and double values for the line fallback.
                if (LineStyle != DashStyle.Solid)
                {
                    penstyle = DashStyle.Custom;
                    dashpattern = GetDefaultDashPatternf(LineStyle, 1f);
                    pattern = GetDefaultDashPattern(LineStyle, 1d);
                }

                // Exceptions thrown while drawing are swallowed, so a degenerate arc leaves no
                // stroke but arrowheads are still painted.
                try
                {
                    // A box that truncates to zero width or height cannot define an arc, so the
                    // chord p3 to p4 is drawn instead.
                    if ((int)width == 0 || (int)height == 0 || !GetArcParameters(r, ref dang_calc_start, ref sweep_angle))
                        TheCanvas.DrawLine(g, new Point3d[] { p3, p4 }, 2, LineWidthInPoints, c, pattern);
                    else
                        TheCanvas.DrawArc(g,
                                          p1.x, p1.y,
                                          width, height,
                                          dang_calc_start * 180 / Math.PI,
                                          sweep_angle * 180 / Math.PI, LineWidthInPoints, c, penstyle, dashpattern);
                }
                catch (Exception)
                {
                }
            }

            // Arrowheads are painted even when OutlineColor is empty.
            if (FirstArrowHead != null) FirstArrowHead.PaintObject(g, shadowColor);
            if (LastArrowHead != null) LastArrowHead.PaintObject(g, shadowColor);

            TheCanvas.RestoreSmoothMode(g);
        }

        /// <summary>
        /// Cached hit-test path; Transform disposes it so it is rebuilt from the moved points.
        /// </summary>
        private GraphicsPath gp = null;

        /// <summary>
        /// Determines if the visual object intersects the currently visible client area
        /// </summary>
        /// <param name="x">X - coordinate the integer X - coordinate of the point to check</param>
        /// <param name="y">Y - coordinate of the point to check</param>
        /// <returns>True if the specified point lies within the client area; otherwise false</returns>
        /// <remarks>The coordinates are assumed to be relative to Canvas.Origin</remarks>
        public override bool Intersects(double x, double y)
        {
            if (gp == null)
            {
                gp = new GraphicsPath();

                float width = (float)(p2.x - p1.x);
                float height = (float)(p2.y - p1.y);

                // The radius comes from the width only, so a box with unequal axes gives a hit
                // path that does not match the drawn arc exactly.
                double r = width / 2;  // Ignoring scaling of one axis

                double dang_calc_start = 0, sweep_angle = 0;

                if (!GetArcParameters(r, ref dang_calc_start, ref sweep_angle))
                {
                    gp.AddLine((float)p3.x, (float)p3.y, (float)p4.x, (float)p4.y);
                }
                else
                {
                    gp.AddArc((float)p1.x, (float)p1.y,
                                      width, height,
                                      (float)(dang_calc_start / Math.PI * 180),
                                      (float)(sweep_angle / Math.PI * 180));
                }
            }

            // The 100-wide pen widens the hit tolerance around the stroke, measured in the path's
            // own coordinates.
            Pen p = new Pen(Color.Black, 100);
            
            // If mouse cursor is on the path outline then return true
            bool ret = gp.IsOutlineVisible(new PointF((float)x, (float)y), p);
            
            p.Dispose();
            
            return ret;
        }

        /// <summary>
        /// Assigns set attributes using the calling canvas and its associated matrix helper object.
        /// </summary>
        public override void Transform()
        {
            base.Transform();

            if (FirstArrowHead != null) TheCanvas.TransformCanvasObject(FirstArrowHead);
            if (LastArrowHead != null) TheCanvas.TransformCanvasObject(LastArrowHead);

            if (Outline != null)
                foreach (Point3d p in Outline)
                    TheCanvas.TransformPoint2d(p);
            // Only p1 and p2 are transformed here; p3 to p5 are expected to be moved through
            // Points by the base call.
            TheCanvas.TransformPoint2d(p1);
            TheCanvas.TransformPoint2d(p2);
            if (gp != null)
            {
                gp.Dispose();
                gp = null;
            }
        }

        /// <summary>
        /// Generates the arrow head objects
        /// </summary>
        /// <returns>A list containing the CanvasObject arrow head objects</returns>
        public override List<CanvasObject> MakeArrowHeads()
        {
            List<CanvasObject> toReturn = new List<CanvasObject>();
            FirstArrowHead = null;
            LastArrowHead = null;

            // Bit 4 means "both" and is rewritten as bits 2 and 1, so ArrowHeads is changed
            // permanently.
            if ((ArrowHeads & 4) != 0)
            {
                // Draw Both arrowheads
                ArrowHeads = 3;
            }
            if ((ArrowHeads & 2) != 0)
            {
                // Bit 2 heads p4 and bit 1 heads p3 (the drag end, where the arc tool's AtFirst puts
                // the head), each pointing away from the other end through p5.
                FirstArrowHead = MakeArrowHead(p3, p5, p4);
                if (FirstArrowHead != null)
                    toReturn.Add(FirstArrowHead);
            }
            if ((ArrowHeads & 1) != 0)
            {
                LastArrowHead = MakeArrowHead(p4, p5, p3);
                if (LastArrowHead != null)
                    toReturn.Add(LastArrowHead);
            }
            return toReturn;
        }

        /// <summary>
        /// Creates an arrow head at the specified vertex. 
        /// </summary>
        /// <param name="st">The logical start of the line</param>
        /// <param name="mid">The middle point of the line, or left arc bounding coordinate</param>
        /// <param name="end">The end at which the arrow-head is to be created</param>
        /// <returns></returns>
        public virtual CanvasPolygon MakeArrowHead(Point3d st, Point3d mid, Point3d end)
        {
            Point3d dp, dir;
            // For collinear points there is no circle, so a far-off centre on the perpendicular,
            // at ten times the chord length, makes the curve nearly straight.
            Point3d circcentre = Point3d.GetCircleCenterXY(st, mid, end);
            if (circcentre == null)
                circcentre = Point3d.PerpPointRel(st, end, mid, st.Distance(end) * 10);

            double d = 1;

            dp = Point3d.PerpPointRel(circcentre, end, end, d);
            // The perpendicular direction is flipped when it falls on the same side of the radius
            // as mid, so dp points away from the arc body.
            if (Point3d.GetSignedAreaOfTriangle(circcentre, end, dp) * Point3d.GetSignedAreaOfTriangle(circcentre, end, mid) > 0)
            {
                d = -1;
                dp = Point3d.PerpPointRel(circcentre, end, end, d);
            }

            dp.Subtract(end);

            // The tangent is re-evaluated half a bevel back along the arc so the head follows the
            // curve.
            Point3d ie2 = new Point3d(end);
            ie2.x -= dp.x * ArrowBevel * 0.5;
            ie2.y -= dp.y * ArrowBevel * 0.5;

            dp = Point3d.PerpPointRel(circcentre, ie2, end, d);
            dp.Subtract(end);

            dir = Point3d.NormalToLine(dp);

            // The normal is forced to point toward the centre on each axis, keeping the barb order
            // consistent around the circle.
            if (end.x < circcentre.x)
            {
                if (dir.x < 0)
                    dir.x *= -1;
            }
            else
            {
                if (dir.x > 0)
                    dir.x *= -1;
            }
            if (end.y < circcentre.y)
            {
                if (dir.y < 0)
                    dir.y *= -1;
            }
            else
            {
                if (dir.y > 0)
                    dir.y *= -1;
            }

            // Bit 8 draws a half head with one barb, made 0.7 instead of 0.5 of the arrow width.
            dir.Scale(ArrowWidth * ((ArrowHeads & 8) != 0 ? 0.7 : 0.5));

            var toReturn = new CanvasPolygon(FillColor, OutlineColor);
            toReturn.LineWidth = LineWidth;
            toReturn.LineStyle = LineStyle;
            toReturn.AddPoint(end.x, end.y);
            toReturn.AddPoint(end.x - dir.x - (dp.x * ArrowBevel), end.y - dir.y - (dp.y * ArrowBevel));
            toReturn.AddPoint(end.x + (dp.x * (ArrowLength - ArrowBevel)), end.y + (dp.y * (ArrowLength - ArrowBevel)));
            if ((ArrowHeads & 8) == 0)
                toReturn.AddPoint(end.x + dir.x - (dp.x * ArrowBevel), end.y + dir.y - (dp.y * ArrowBevel));
            toReturn.TheCanvas = TheCanvas;

            return toReturn;
        }

        /// <summary>
        /// Generates the cross line hatch objects
        /// </summary>
        /// <returns>A list containing the Canvas objects which form the line hatching</returns>
        protected override List<CanvasObject> MakeCrossLines()
        {
            try
            {
                return base.MakeCrossLines();
            }
            catch (Exception e)
            {
                throw e;
            }
        }

        protected override void AddPairLine(List<CanvasObject> toReturn, double crr, Point3d dir, Point3d p)
        {
            base.AddPairLine(toReturn, crr, dir, p);
        }

        /// <summary>
        /// Generates the parallel hash line objects
        /// </summary>
        /// <returns>A list containing the Canvas objects which form the parallel hash hatching.</returns>
        protected override List<CanvasObject> MakeHashLines()
        {
            return base.MakeHashLines();
        }
    }

}
