using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Linq;
using CALSARIX.Draw.Chemistry;
using CALSARIX.Draw.Chemistry.IO;
using CALSARIX.Draw.Utils;

namespace CALSARIX.Draw.Rendering
{
    /// <summary>
    /// The last four entries of Points are always the outline handles, so every loop over polygon
    /// vertices stops at Points.Length - 4.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public class CanvasGraphicsPolygon : CanvasObject
    {
        /*
         * CanvasGraphicsPolygon extends CanvasObject and is used to implement
         * closed polygons using GDI+ graphics paths.
         * 
         * CanvasGraphicsPolygon has two modes: notsmoothed (undelying GraphicsPath uses line segments)
         * and smoothed (underlying GraphicsPath uses splines - actually closed cardinal splines).
         * 
         * CanvasGraphicsPolygon adds four points
         * (forming outline rectangle) to the polygon. These four points are selection handles
         * and are used to SELECT AND MOVE the polygon.
         * 
         * IMPORTANT: If you create a polygon from an array of polygon points, then you MUST account
         * for the presence of these four extra points.
         */

        /// <summary>Path for polygon</summary>
        public GraphicsPath gp;

       
        public CanvasGraphicsPolygon() :
            this(Color.White, Color.Black, 1, DashStyle.Solid)
        {
        }



        public CanvasGraphicsPolygon(Color fill, Color outline, int penwidth, DashStyle penstyle)
        {
            FillColor = fill;
            OutlineColor = outline;
            LineWidth = penwidth;
            LineStyle = penstyle;
        }


        /// <summary>Create a polygon from data</summary>
        /// <param name="pts">raw double array with coordinates of polygon points, x1,y1, x2,y2, ..., xn, yn</param>
        /// <param name="fill">filling color</param>
        /// <param name="outline">outline color</param>
        public CanvasGraphicsPolygon(double[] pts, Color fill, Color outline)
            : this(fill, outline, 1, DashStyle.Solid)
        {
            // create new polygon points
            Points = new Point3d[pts.Length / 2];
            // Pairs are read as x,y; an odd trailing value in pts is ignored because the length is
            // halved with integer division.
            for (int i = 0; i < Points.Length; i++)
            {
                Point3d p = new Point3d(pts[2 * i], pts[2 * i + 1]);
                Points[i] = p;
            }
        }

        private static MarkerType[] _4points = new MarkerType[]
       {
            MarkerType.MT_NW, MarkerType.MT_NE, MarkerType.MT_SE, MarkerType.MT_SW,
       };

        public override MarkerType getMarkerType4Point(int idx)
        {
            // Indices below the four trailing outline handles are polygon vertices.
            if (idx < Points.Length - 4)
                return MarkerType.MT_POINT;

            // indices of outline points are in [0, 3]
            return _4points[idx - Points.Length + 4];

        }


        /// <summary>Create a polygon from data</summary>
        /// <param name="pts">An array of Point3d polygon points</param>
        /// <param name="fill">filling color</param>
        /// <param name="outline">outline color</param>
        public CanvasGraphicsPolygon(Point3d[] pts, Color fill, Color outline, bool smoothpoly)
            : this(fill, outline, 1, DashStyle.Solid)
        {
            smooth = smoothpoly;

            // internally, 4 points are allocated for the additional outline rectangle
            Points = new Point3d[pts.Length + 4];

            for (int i = 0; i < pts.Length; i++)
                Points[i] = new Point3d(pts[i]);

            // find outline rectangle with known polygon points

            BoundingBox bbox = new BoundingBox();
            for (int j = 0; j < Points.Length - 4; j++)
                bbox.IncorporatePoint(Points[j]);

            // if smoothing, may have to expand outline rectangle
            if (smooth)
            {
                List<Point3d> spl_pts = new List<Point3d>();

                // The spline sample list is padded with the last vertex before and the first two
                // vertices after, so each segment has the neighbours that the cardinal tangents
                // need.
                spl_pts.Add(Points[Points.Length - 5]);
                
                for (int i = 0; i < Points.Length - 4; i++)
                    spl_pts.Add(Points[i]);

                spl_pts.Add(Points[0]);
                spl_pts.Add(Points[1]);

                for (int i = 1; i < spl_pts.Count-2; i++)
                {
                    // Nine samples per segment, t = 0.1 to 0.9, find spline bulges that go past
                    // the vertices and widen the box.
                    for (double t = 0.1; t < 0.99; t += 0.1)
                        bbox.IncorporatePoint(CanvasSpline.getCardinalSplinePoint(spl_pts[i],
                            Point3d.Vector(spl_pts[i - 1], spl_pts[i + 1]),
                            spl_pts[i + 1],
                            Point3d.Vector(spl_pts[i], spl_pts[i+2]),
                            t, TENSION));

                }
            }

            // outline points are last 4 points in GraphicsPolygon, add small margin
            bbox.Grow(SkcWriter.MIN_OBJECT_DISTANCE / 2.0f);

            // Handles run counter-clockwise from left-bottom in y-up terms: left-bottom,
            // right-bottom, right-top, left-top.
            Outline = new Point3d[4];
            // create Points in some order CLOCKWISE which is more natural for bounding box handle indices
            Outline[0] = Points[Points.Length - 4] = new Point3d(bbox.Left, bbox.Bottom);
            Outline[1] = Points[Points.Length - 3] = new Point3d(bbox.Right, bbox.Bottom);
            Outline[2] = Points[Points.Length - 2] = new Point3d(bbox.Right, bbox.Top);
            Outline[3] = Points[Points.Length - 1] = new Point3d(bbox.Left, bbox.Top);

            ResetBoundingBox();
        }

        ///<summary>Create graphics path for the polygon (separate step because polygon points can be changed dynamically) </summary>
        private void createGP()
        {
            if (gp == null)
            {
                gp = new GraphicsPath();

                // The path array holds n - 4 vertices, plus one closing point when not smoothed.
                // For example, 5 vertices make n = 9, so the array has 6 slots when not smoothed
                // and 5 when smoothed.
                int pts_delta = 3 + (smooth ? 1 : 0);
                int n = Points.Length;

                PointF[] pts = new PointF[n - pts_delta];

                for (int i = 0; i < n - 4; i++)
                {
                    pts[i].X = (float)Points[i].x;
                    pts[i].Y = (float)Points[i].y;
                }

                if (!smooth)
                {
                    // add closing point
                    pts[n - 4].X = pts[0].X;
                    pts[n - 4].Y = pts[0].Y;

                    gp.AddPolygon(pts);
                }
                else
                {
                    // The closed curve closes itself, so no repeated start point is added.
                    gp.AddClosedCurve(pts, TENSION);
                }
            }
        }

        /// <summary>
        /// Shared with the bounding-box spline sampling so that the box matches the drawn curve.
        /// </summary>
        private static float TENSION = 0.8f;

        public override void PaintObject(System.Drawing.Graphics g, Color shadowColor)
        {
            if (OutlineColor != Color.Empty)
            {
                System.Drawing.Color cl = (!shadowColor.Equals(Color.Empty) ? shadowColor : OutlineColor);

                TheCanvas.SetSmoothMode(g);
                createGP();
                if (FillBrushType != BrushType.None)
                {
                    // transparency
                    if (RenderedObject != null)
                    {
                        bool tr = false;
                        if (RenderedObject is GraphicsShape)
                        {
                            tr = (RenderedObject as GraphicsShape).Transparent;
                        }
                        else if (RenderedObject is Feature3D)
                        {
                            tr = (RenderedObject as Feature3D).Transparent;
                        }
                        // A transparent rendered object fills with the last FillPath argument set
                        // to false.
                        TheCanvas.FillPath(g, gp, FillColor, FillBrushType, FillStyle, !tr);
                    }
                    else
                    {
                        TheCanvas.FillPath(g, gp, FillColor, FillBrushType, FillStyle, true);
                    }
                }
                TheCanvas.DrawPath(g, gp, LineWidthInPoints, cl, LineStyle, GetDefaultDashPatternf(LineStyle));
                TheCanvas.RestoreSmoothMode(g);
            }
        }
        public override bool Intersects(double x, double y)
        {
            createGP();
            bool ret;
           if (TheCanvas != null)
            {
                // The very wide pen gives a large tolerance band around the outline for hit tests.
                using (Pen p1 = new Pen(Color.Black, 100f))
                {
                    ret = gp.IsOutlineVisible(new PointF((float)x, (float)y), p1);
                }
            }
           else
           {
               return false;
           }
            return ret;
        }

        /// <summary>transform canvas object (coordinates, bbox, etc) from doc to screen</summary>
        public override void Transform()
        {
            base.Transform();

            if (Outline != null)
            {
                foreach (Point3d p in Outline)
                    TheCanvas.TransformPoint2d(p);
            }

            // need to update gp as points have changed
            if (gp != null)
            {
                // Points are now in screen coordinates, so the cached path is dropped and rebuilt
                // lazily by createGP.
                gp.Dispose();
                gp = null;
            }
        }
    }
}
