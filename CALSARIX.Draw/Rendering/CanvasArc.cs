/*
 * Draws an elliptical arc, optionally with arrow heads, inside the frame spanned by p1 and p2. The
 * arc starts and ends at the directions of p3 and p4 as seen from the frame centre. The
 * constructor gets the start angle and a non-positive sweep from GetArcParameters, pads a box
 * around the arc's real extent and lays out ten handles rotated by the stored angle. PaintObject
 * and Intersects rebuild the arc from the same parameters and rotate it only when a centre of
 * rotation is set. Intersects caches its path in gp, and Transform drops that cache after mapping
 * every stored point through the canvas.
 */
using System.Drawing.Drawing2D;
using CALSARIX.Draw.Chemistry.IO;
using CALSARIX.Draw.Foundation;
using CALSARIX.Draw.Utils;
using System.Drawing;
using System;
using System.Collections.Generic;

namespace CALSARIX.Draw.Rendering
{
    public class CanvasArc : GenericCanvasLine
    {
        /// <summary>
        /// p1 and p2 are opposite corners of the ellipse frame. The arc maths treats p1 as the
        /// top-left corner and adds the half extents a and b to it to reach the centre, while the
        /// extents themselves come from absolute differences.
        /// </summary>
        private Point3d p1;

        private Point3d p2;
        /// <summary>
        /// Only the direction of p3 and p4 from the frame centre sets the arc's start and end
        /// angles. Both points also go into the initial box and become handles 8 and 9.
        /// </summary>
        private Point3d p3;
        private Point3d p4;

        /// <summary>
        /// When this is null, PaintObject and Intersects apply no rotation, while the constructor
        /// still turns the handles around the frame midpoint.
        /// </summary>
        private Point3d centerOfRotation;
        /// <summary>
        /// Rotation angle in radians. Every use negates it, both for the handle points and for the
        /// Matrix, which is given degrees.
        /// </summary>
        private float angle;

        private BoundingBox initBox;
        /// <summary>
        /// Arc path cached by Intersects for hit testing. Transform disposes it so it is rebuilt
        /// from the moved points.
        /// </summary>
        private GraphicsPath gp;

        /// <summary>
        /// Marker types for handles 0 to 7, in the order the constructor places them around the
        /// box.
        /// </summary>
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

        /// <summary>
        /// Sets only the pen. FillColor stays empty, and MakeArrowHead passes that same fill on to
        /// the arrow polygons.
        /// </summary>
        public CanvasArc(Color c, int penwidth, DashStyle penstyle)
        {
            OutlineColor = c;
            FillColor = Color.Empty;
            LineWidth = penwidth;
            LineStyle = penstyle;
        }

        public override void MakeOutline()
        {
        }

        /// <summary>
        /// Parametric point on an axis-aligned ellipse for an angle in radians. For centre (0, 0),
        /// a = 4, b = 2 and angle π/2 it gives about (0, 2).
        /// </summary>
        public Point3d getPointOnEllipse(double cx, double cy, double a, double b, double angle)
        {
            return new Point3d(cx + a * System.Math.Cos(angle), cy + b * System.Math.Sin(angle));
        }

        /// <summary>
        /// Copies every input point, so transforming the arc later does not move the caller's
        /// points. If an angle cannot be computed, it returns before Points, Outline and initBox
        /// are set up.
        /// </summary>
        public CanvasArc(Point3d pt1, Point3d pt2, Point3d pt3, Point3d pt4, Point3d cor, float angl, Color c, int penwidth, DashStyle penstyle) : this(c, penwidth, penstyle)
        {
            this.p1 = new Point3d(pt1);
            this.p2 = new Point3d(pt2);
            this.p3 = new Point3d(pt3);
            this.p4 = new Point3d(pt4);

            this.angle = angl;

            if (cor != null)
            {
                centerOfRotation = new Point3d(cor);
            }

            double dang_calc_start = 0;
            double sweep_angle = 0;
            // original box 
            double a = System.Math.Abs(p2.x - p1.x) / 2.0;
            double b = System.Math.Abs(p2.y - p1.y) / 2.0;

            // a and b are half the frame width and height. The arc angles are measured from the
            // frame centre p1 + (a, b).
            if (!GetArcParameters(a, b, ref dang_calc_start, ref sweep_angle))
                return;

            // With dang = 0 and sweep_angle2 = π/2, the array below holds every multiple of π/2
            // from -2π to 3π/2. These are the angles at which the ellipse reaches its extreme in x
            // or y.
            double dang = 0 * System.Math.PI / 180.0; // degree to radians
            double sweep_angle2 = 90 * System.Math.PI / 180.0;

            initBox = new BoundingBox();
            Point3d CenterPoint = Point3d.Mid(p1, p2);

            // The four axis directions repeat over several turns. Because the sweep is negative,
            // the start-to-end interval can run below zero, and it still contains the matching
            // copies.
            double[] angles = new double[] { -2.0 * System.Math.PI - dang, -2.0 * System.Math.PI + sweep_angle2, -System.Math.PI - dang, -System.Math.PI + sweep_angle2, -dang, sweep_angle2, System.Math.PI - dang, System.Math.PI + sweep_angle2 };
            List<Point3d> extra = new List<Point3d>();

            extra.Add(new Point3d(p3));
            extra.Add(new Point3d(p4));

            for (int i = 0; i < angles.Length; i++)
            {
                // The product is negative when the angle lies strictly between start and start +
                // sweep, and near zero at either end, so each extreme the arc passes through is
                // added. Example: start π/2 and sweep -π give end -π/2. Angle 0 yields -π²/4 and
                // is kept, while angle π yields 3π²/4 and is dropped.
                if ((angles[i] - dang_calc_start) * (angles[i] - (dang_calc_start + sweep_angle)) < 0.001)
                {

                    extra.Add(getPointOnEllipse(CenterPoint.x, CenterPoint.y, a, b, angles[i]));
                }
            }

            // Falls back to the frame midpoint computed above, not the centre of the padded box
            // computed below.
            Point3d centerOfRotationToUse = new Point3d(centerOfRotation == null ? CenterPoint : centerOfRotation);

            foreach (Point3d p in extra)
            {
                initBox.IncorporatePoint(p);
            }

            // The box covers the arc's two end points and every extreme it crosses, padded by half
            // the minimum object distance.
            initBox.Grow(SkcWriter.MIN_OBJECT_DISTANCE / 2f);

            // a, b and CenterPoint are reused for the padded box, so the handles sit on its edges
            // rather than on the ellipse frame.
            a = initBox.Width / 2.0;
            b = initBox.Height / 2.0;
            CenterPoint = new Point3d(initBox.Center);

            // Handles 0 to 7 go round the padded box from the corner with the smallest x and y,
            // alternating between corners and edge midpoints. Handles 8 and 9 are the arc's start
            // and end points.
            Points = new Point3d[10];

            Points[8] = new Point3d(extra[0]);
            Points[9] = new Point3d(extra[1]);

            Points[0] = new Point3d(CenterPoint.x - a, CenterPoint.y - b);
            Points[1] = new Point3d(CenterPoint.x, CenterPoint.y - b);
            Points[2] = new Point3d(CenterPoint.x + a, CenterPoint.y - b);
            Points[3] = new Point3d(CenterPoint.x + a, CenterPoint.y);
            Points[4] = new Point3d(CenterPoint.x + a, CenterPoint.y + b);
            Points[5] = new Point3d(CenterPoint.x, CenterPoint.y + b);
            Points[6] = new Point3d(CenterPoint.x - a, CenterPoint.y + b);
            Points[7] = new Point3d(CenterPoint.x - a, CenterPoint.y);

            Outline = new Point3d[4];

            Outline[0] = new Point3d(Points[0]);
            Outline[1] = new Point3d(Points[2]);
            Outline[2] = new Point3d(Points[4]);
            Outline[3] = new Point3d(Points[6]);

            // Handles and outline are rotated last, around the chosen centre by -angle, the same
            // turn PaintObject gives the path.
            foreach (Point3d point in Points)
                point.RotateAround(centerOfRotationToUse, -angle);
            foreach (Point3d point in Outline)
                point.RotateAround(centerOfRotationToUse, -angle);

            ResetBoundingBox();

        }

        public override MarkerType getMarkerType4Point(int idx)
        {
            // Indices 8 and 9, the arc's end points, get a plain point marker.
            return idx < 8 ? _8points[idx] : MarkerType.MT_POINT;
        }

        private double _round1(double val)
        {
            // Clamps to [-1, 1], so a unit-vector component pushed past 1 by rounding, such as
            // 1.0000000002, becomes exactly 1. NaN passes through unchanged because both
            // comparisons are false.
            if (val > 1.0)
                return 1.0;
            if (val < -1.0)
                return -1.0;
            return val;
        }


        public override bool IsRotateable()
        {
            return true;
        }

        /// <summary>
        /// Computes the start angle towards p3 and a non-positive sweep to p4, both in radians,
        /// from the centre p1 + (a, b). Returns false when either angle comes out NaN, and every
        /// caller then draws or adds nothing.
        /// </summary>
        private bool GetArcParameters(double a, double b, ref double dang_calc_start, ref double sweep_angle)
        {
            // start angle
            double len = Math.Sqrt((p1.x + a - p3.x) * (p1.x + a - p3.x) + (p1.y + b - p3.y) * (p1.y + b - p3.y));

            // Components of the unit vector from the centre to p3. If p3 lies on the centre, len
            // is 0 and both quotients are 0/0, which is NaN.
            double yl = _round1((p3.y - (p1.y + b)) / len);
            double xl = _round1((p3.x - (p1.x + a)) / len);

            dang_calc_start = Point3d.getAngle(xl, yl);

            // end angle
            len = Math.Sqrt((p1.x + a - p4.x) * (p1.x + a - p4.x) + (p1.y + b - p4.y) * (p1.y + b - p4.y));

            yl = _round1((p4.y - (p1.y + b)) / len);
            xl = _round1((p4.x - (p1.x + a)) / len);

            double end_angle = Point3d.getAngle(xl, yl);

            if (double.IsNaN(dang_calc_start) || double.IsNaN(end_angle))
                return false;

            sweep_angle = end_angle - dang_calc_start;

            // Makes the arc run in the negative angle direction from p3 to p4. For example, start
            // 30° and end 120° give +90°, which becomes -270°. Equal angles leave a sweep of 0.
            if (sweep_angle > 0)
                sweep_angle -= (2.0 * System.Math.PI);

            return true;
        }


        /// <summary>
        /// Rebuilds the arc path on every call instead of reusing gp, then draws the arc and any
        /// arrow heads with the same rotation.
        /// </summary>
        public override void PaintObject(Graphics g, Color shadowColor)
        {
            float frameWidth = (float)Math.Abs(p2.x - p1.x);
            float frameHeight = (float)Math.Abs(p2.y - p1.y);

            // Draws nothing without an outline colour or when the frame has zero width or height.
            if (OutlineColor == Color.Empty || frameHeight <= 0 || frameWidth <= 0)
                return;


            double a = frameWidth / 2.0;
            double b = frameHeight / 2.0;

            double dang_calc_start = 0;
            double sweep_angle = 0;

            if (!GetArcParameters(a, b, ref dang_calc_start, ref sweep_angle))
                return;

            TheCanvas.SetSmoothMode(g);

            // object before rotation
            GraphicsPath tmp_gp = new GraphicsPath();

            // AddArc takes the frame's top-left corner, its size and angles in degrees, hence the
            // radian-to-degree conversions.
            tmp_gp.AddArc((float)p1.x, (float)p1.y, frameWidth, frameHeight, (float)(dang_calc_start * 180.0 / System.Math.PI), (float)(sweep_angle * 180.0 / Math.PI));


            Matrix rotation = null;

            // The path is rotated only when a centre of rotation exists. Without one, the stored
            // angle has no effect here.
            if (centerOfRotation != null)
            {

                rotation = new Matrix(1, 0, 0, 1, 0, 0);
                PointF rotationCenter = new PointF((float)centerOfRotation.x, (float)centerOfRotation.y);

                rotation.RotateAt((float)(-angle * 180.0 / System.Math.PI), rotationCenter);

                tmp_gp.Transform(rotation);
            }

            // draw the object

            Color real_color = shadowColor != Color.Empty ? shadowColor : OutlineColor;

            TheCanvas.DrawPath(g, tmp_gp, LineWidthInPoints, real_color, LineStyle, GetDefaultDashPatternf(LineStyle, 1));


            // Arrow head paths get the same rotation matrix so they follow the rotated arc.
            if (FirstArrowHead != null)
            {

                GraphicsPath gp = new GraphicsPath();

                FirstArrowHead.PrepareObjectPath(gp);

                if (rotation != null)
                {
                    gp.Transform(rotation);
                }


                FirstArrowHead.PaintObjectPath(g, gp, shadowColor);
            }


            if (LastArrowHead != null)
            {

                GraphicsPath gp = new GraphicsPath();

                LastArrowHead.PrepareObjectPath(gp);

                if (rotation != null)
                {
                    gp.Transform(rotation);
                }

                LastArrowHead.PaintObjectPath(g, gp, shadowColor);
            }

            TheCanvas.RestoreSmoothMode(g);
        }


        /// <summary>
        /// Builds and caches the rotated arc path on first use, then tests against a pen 100 units
        /// wide. A point within about 50 units of the stroke counts as a hit.
        /// </summary>
        public override bool Intersects(double x, double y)
        {
            if (gp == null)
            {
                gp = new GraphicsPath();

                // Unlike in PaintObject, width and height are signed here, so the check below also
                // requires p2 to lie past p1 in both x and y.
                float frameWidth = (float)(p2.x - p1.x);
                float frameHeight = (float)(p2.y - p1.y);

                double a = frameWidth / 2.0;
                double b = frameHeight / 2.0;

                double dang_calc_start = 0;
                double sweep_angle = 0;

                if (!(a > 0.0 && b > 0.0))
                    return false;

                if (!GetArcParameters(a, b, ref dang_calc_start, ref sweep_angle))
                    return false;

                gp.AddArc((float)p1.x, (float)p1.y, frameWidth, frameHeight, (float)(dang_calc_start * 180.0 / System.Math.PI), (float)(sweep_angle * 180.0 / Math.PI));

                Matrix rotation = null;

                if (centerOfRotation != null)
                {

                    rotation = new Matrix(1, 0, 0, 1, 0, 0);
                    PointF rotationCenter = new PointF((float)centerOfRotation.x, (float)centerOfRotation.y);

                    rotation.RotateAt((float)(-angle * 180.0 / System.Math.PI), rotationCenter);

                    gp.Transform(rotation);
                }
            }

            Pen outline_pen = new Pen(Color.Black, 100);

            bool result = gp.IsOutlineVisible(new PointF((float)x, (float)y), outline_pen);

            outline_pen.Dispose();

            return result;

        }

        /// <summary>
        /// After the base transform, maps the outline, all four defining points and any centre of
        /// rotation through the canvas. The angle itself is left unchanged.
        /// </summary>
        public override void Transform()
        {
            base.Transform();

            if (Outline != null)
            {
                foreach (Point3d p in Outline)
                {
                    TheCanvas.TransformPoint2d(p);
                }
            }

            TheCanvas.TransformPoint2d(p1);
            TheCanvas.TransformPoint2d(p2);
            TheCanvas.TransformPoint2d(p3);
            TheCanvas.TransformPoint2d(p4);
            if (centerOfRotation != null)
                TheCanvas.TransformPoint2d(centerOfRotation);

            // The cached hit path still holds the old coordinates, so it is dropped and rebuilt by
            // the next Intersects.
            if (gp != null)
            {
                gp.Dispose();
                gp = null;
            }
        }


        public override List<CanvasObject> MakeArrowHeads()
        {
            List<CanvasObject> ret = new List<CanvasObject>();

            // When the BOTH bit is set, ArrowHeads becomes exactly FIRST | LAST, so both checks
            // below pass.
            if ((ArrowHeads & (int)ARROW_STYLE.BOTH) != 0)
                ArrowHeads = (int)(ARROW_STYLE.FIRST | ARROW_STYLE.LAST);


            if ((ArrowHeads & (int)ARROW_STYLE.FIRST) != 0)
            {

                // The first head sits at p4, the arc's end point, with sign 1. The last head sits
                // at p3, the start point, with sign -1.
                FirstArrowHead = MakeArrowHead(p4, 1);
                ret.Add(FirstArrowHead);
            }

            if ((ArrowHeads & (int)ARROW_STYLE.LAST) != 0)
            {
                LastArrowHead = MakeArrowHead(p3, -1);
                ret.Add(LastArrowHead);
            }

            return ret;
        }


        /// <summary>
        /// Builds a polygon arrow head at end, pointing along the arc direction corrected for the
        /// frame's aspect ratio. s reverses that direction for the other end.
        /// </summary>
        public virtual CanvasPolygon MakeArrowHead(Point3d end, double s)
        {
            // Get point of center
            Point3d pc = Point3d.Mid(p1, p2);

            if (pc == null)
                return null;

            // rel becomes the offset from end of the point that PerpPointRel places relative to
            // the line from the centre to end.
            Point3d rel = Point3d.PerpPointRel(pc, end, end, 1.0);
            rel.Subtract(end);

            // scaling because of aspect ratio (< 1)
            double scaler = (p1.x - p2.x) / (p2.y - p1.y) * s;
            // x is multiplied and y is divided by the signed width-to-height ratio. With p1 left
            // of and above p2, a 40 by 20 frame and s = 1, the scaler is -2.
            rel.x *= scaler;
            rel.y /= scaler;
            rel.Normalise(); ;

            // The direction is computed again at a point moved half a bevel against rel. This
            // second direction is the one the polygon uses.
            Point3d pbevel = new Point3d(end);
            pbevel.x -= rel.x * ArrowBevel * 0.5;
            pbevel.y -= rel.y * ArrowBevel * 0.5;

            rel = Point3d.PerpPointRel(pc, pbevel, end, 1.0);
            rel.Subtract(end);

            // scaling because of aspect ratio (< 1)
            scaler = (p1.x - p2.x) / (p2.y - p1.y) * s;
            rel.x *= scaler;
            rel.y /= scaler;
            rel.Normalise(); ;

            // normal to line
            Point3d nl = Point3d.NormalToLine(rel);

            // invert if normal is on the wrong side
            if (end.x < pc.x)
            {
                // Each component of the normal is flipped so it points from end towards the frame
                // centre on that axis. When end is left of the centre, nl.x is made non-negative,
                // otherwise non-positive, and likewise for y.
                if (nl.x < 0)
                    nl.x *= -1;
            }
            else
            {
                if (nl.x > 0)
                    nl.x *= -1;
            }

            if (end.y < pc.y)
            {
                if (nl.y < 0)
                    nl.y *= -1;
            }
            else
            {
                if (nl.y > 0)
                    nl.y *= -1;
            }


            // scale
            nl.Scale(ArrowWidth * (((ArrowHeads & (int)ARROW_STYLE.CLOSED) != 0) ? 0.7 : 0.5));

            // final polygon
            CanvasPolygon arrow = new CanvasPolygon(FillColor, OutlineColor);

            arrow.LineWidth = LineWidth;
            arrow.LineStyle = LineStyle;

            // The points are the tip at end, a barb offset by -nl and set back by the bevel, and a
            // point ArrowLength - ArrowBevel along rel. The normal was scaled to 0.7 × ArrowWidth
            // when CLOSED is set and to 0.5 × ArrowWidth otherwise.
            arrow.AddPoint(end.x, end.y);
            arrow.AddPoint(end.x - nl.x - rel.x * ArrowBevel, end.y - nl.y - rel.y * ArrowBevel);
            arrow.AddPoint(end.x + rel.x * (ArrowLength - ArrowBevel), end.y + rel.y * (ArrowLength - ArrowBevel));

            // Without CLOSED, a fourth point (the mirror barb on the +nl side) is added. With
            // CLOSED, the polygon keeps three points.
            if ((ArrowHeads & (int)ARROW_STYLE.CLOSED) == 0)
            {
                arrow.AddPoint(end.x + nl.x - rel.x * ArrowBevel, end.y + nl.y - rel.y * ArrowBevel);
            }

            // copy the canvas reference into the polygon object
            arrow.TheCanvas = TheCanvas;

            return arrow;
        }
    }
}
