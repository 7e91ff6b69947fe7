/*
 * Draws a cardinal spline through its control points, with optional arrow heads at either end.
 * Points holds the control points followed by eight box handles placed around a box that contains
 * points sampled along the curve; getMarkerType4Point maps handle indices to compass marker types
 * in that same order. Every constructor or AddPoint call rebuilds Points through fillPoints.
 * PaintObject recaches the control points as PointF each time and draws an open or closed curve,
 * while Intersects lazily builds a GraphicsPath from those cached points. MakeArrowHeads samples
 * the curve near each end with getCardinalSplinePoint to aim the heads.
 */
using System.Collections.Generic;
using System.Web;
using System.Drawing;
using System.Drawing.Drawing2D;

using CALSARIX.Draw.Chemistry.IO;

namespace CALSARIX.Draw.Rendering
{
	/// <summary>
	/// Canvas spline.
	/// </summary>
	[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
	public class CanvasSpline : GenericCanvasLine
	{
		/// <summary>
		/// Chooses a closed curve over an open one, both when drawing and when building the
		/// hit-test path.
		/// </summary>
		public bool Closed;
        /// <summary>
        /// Holds the Graphics being drawn on only during PaintObject; it is null otherwise.
        /// </summary>
        public static Graphics Curg;
        /// <summary>
        /// Control points only, without the eight box handles that Points adds after them.
        /// </summary>
        private Utils.Point3d[] _curvePoints;
        private GraphicsPath gp;
        /// <summary>
        /// Control points as PointF for the GDI+ curve calls; rebuilt on every paint.
        /// </summary>
        private PointF[] _cached_points;
        /// <summary>
        /// Handle order used by fillPoints: Points[n+k] gets marker _8points[k], where n is the
        /// control-point count.
        /// </summary>
        private static CanvasObject.MarkerType[] _8points = {
            MarkerType.MT_NW, MarkerType.MT_N,
            MarkerType.MT_NE, MarkerType.MT_E,
            MarkerType.MT_SE, MarkerType.MT_S,
            MarkerType.MT_SW, MarkerType.MT_W
        };

		public virtual bool SplineClosed {
			get { return Closed; }
			set { Closed = value; }
		}

		public CanvasSpline ()
            :this(Color.Black)
		{
		}

        public CanvasSpline(Color outline)
        {
            OutlineColor = outline;
        }

        public CanvasSpline(Utils.Point3d[] pts, Color outline, bool ClosedSpline)
            : this (outline)
		{
            // With two or fewer points, no curve or Points array is set up.
            if (pts.Length > 2){
                _curvePoints = new Utils.Point3d[pts.Length];
                for (int i = 0; i < _curvePoints.Length; i++){
                    _curvePoints[i] = new Utils.Point3d(pts[i]);
                }
                fillPoints();
            }
			Closed = ClosedSpline;
		}

        private void fillPoints()
        {
            // Example: 5 control points give 13 entries, with indices 0–4 for the curve and 5–12
            // for the handles.
            Points = new Utils.Point3d[_curvePoints.Length + 8];
            
            BoundingBox bbox = new BoundingBox(); 
            for(int i = 0; i < _curvePoints.Length; i++){
                Points[i] = _curvePoints[i];
                bbox.IncorporatePoint(Points[i]);
            }
            for (int i = 0; i < _curvePoints.Length - 1; i++){
                // Nine samples per segment at 0.1 to 0.9; the 0.99 bound stops the loop before the
                // accumulated step reaches about 1.0, where the point equals Points[i+1], which is
                // already included.
                for(double ds = 0.1; ds < 0.99; ds += 0.1){    
                    bbox.IncorporatePoint(
                        getCardinalSplinePoint (
                            Points[i], 
                            Utils.Point3d.Vector(Points[i - 1 > -1 ? i - 1 : i], Points[i + 1]),
                            Points[i + 1], 
                            Utils.Point3d.Vector(Points[i], Points[i + 2 < _curvePoints.Length ? i + 2 : i + 1]), 
                            ds, 
                            0.5)
                    );
                }
            }
            // The box grows by half the minimum object distance, keeping the handles off the curve
            // itself.
            bbox.Grow(SkcWriter.MIN_OBJECT_DISTANCE / 2.0f);
            double xside = bbox.Width / 2.0f;
            double yside = bbox.Height / 2.0f;
            Utils.Point3d c = new Utils.Point3d(bbox.Center);

            // The handles run from the (min x, min y) corner through the midpoints and corners to
            // (min x, mid y), matching _8points.
            Points[_curvePoints.Length] = new Utils.Point3d(c.x - xside, c.y - yside);
            Points[_curvePoints.Length+1] = new Utils.Point3d(c.x, c.y - yside);
            Points[_curvePoints.Length+2] = new Utils.Point3d(c.x + xside, c.y - yside);
            
            Points[_curvePoints.Length+3] = new Utils.Point3d(c.x + xside, c.y);
            
            Points[_curvePoints.Length+4] = new Utils.Point3d(c.x + xside, c.y + yside);
            Points[_curvePoints.Length+5] = new Utils.Point3d(c.x, c.y + yside);
            Points[_curvePoints.Length+6] = new Utils.Point3d(c.x - xside, c.y + yside);
            
            Points[_curvePoints.Length+7] = new Utils.Point3d(c.x - xside, c.y);
        }

        public override void MakeOutline()
        {
            MakeOutline(Points);
        }

		public override CanvasObject.MarkerType getMarkerType4Point (int idx)
		{
            // Example: with 5 control points, index 7 gives _8points[2], MT_NE, and indices 0–4
            // give MT_POINT.
            if(idx >= _curvePoints.Length)
                return _8points [idx - _curvePoints.Length];
            return MarkerType.MT_POINT;
		}

		public CanvasSpline (Utils.Point3d[] pts, Color outline, int penwidth, DashStyle penstyle, bool ClosedSpline)
			: this (pts, outline, ClosedSpline)
		{
			LineWidth = penwidth;
			LineStyle = penstyle;
		}

        public CanvasSpline(double[] pts, Color outline, bool ClosedSpline)
			: this (outline)
		{
            // Values are read as x,y pairs; an odd trailing value is ignored, and fewer than three
            // pairs leave the curve empty.
            int n = pts.Length / 2;
            if(n >= 3){
                _curvePoints = new Utils.Point3d[n];
                for (int i = 0; i < _curvePoints.Length; i++){
                    _curvePoints[i] = new Utils.Point3d(pts[2 * i], pts[2 * i + 1]);
                }
                fillPoints();
            }
			Closed = ClosedSpline;
		}


        public override void AddPoint (double x, double y)
        {
            // The array is rebuilt with the new point appended, then fillPoints recomputes the
            // handles around the longer curve.
            List<Utils.Point3d> list = new List<Utils.Point3d>();
            if (_curvePoints != null){
                list.AddRange(_curvePoints);
            }
            list.Add (new Utils.Point3d (x, y));
            _curvePoints = list.ToArray ();
            fillPoints ();
        }

        public override bool Intersects (double x, double y)
        {
            if (gp == null) {
                gp = new GraphicsPath ();
                // The path is built once from the cached points and kept until this object is
                // replaced.
                if(_cached_points == null)_cachePoints();
                if (Closed) gp.AddClosedCurve (_cached_points);
                else gp.AddCurve (_cached_points);
            }

            bool containsPoint = false;
            // The 100-wide pen counts points within about 50 units of the curve as hits.
            using (Pen p = new Pen (Color.Black, 100f)) {
                containsPoint = gp.IsOutlineVisible (new PointF ((float)x, (float)y), p);
            };
            return containsPoint;
        }

        private void _cachePoints(){
            int count = _curvePoints != null ? _curvePoints.Length : 0;
            PointF[] l = new PointF[count];
            for (int i = 0; i < count; i++){
                l[i].X = (float)_curvePoints[i].x;
                l[i].Y = (float)_curvePoints[i].y;
            }
            _cached_points = l;
        }

        /**
         * integrates cardinal spline.
         * s == [0.0, 1.0], tension == 0.0 is linear
         * http://en.wikipedia.org/wiki/Cubic_Hermite_spline
         */
        public static Utils.Point3d getCardinalSplinePoint(Utils.Point3d p1, Utils.Point3d t1, Utils.Point3d p2, Utils.Point3d t2, double s, double tension)
        {
            // Example: at s=0.5 the weights are h1=0.5, h2=0.5, h3=0.125, h4=-0.125; s=0 returns
            // p1 and s=1 returns p2.
            t1.Scale(tension);
            t2.Scale(tension);
            double h1 = ( 2 * s - 3) * s * s + 1;
            double h2 = (-2 * s + 3) * s * s;
            double h3 = s * (1 - s) * (1 - s);
            double h4 = s * s * (s - 1);
            return new Utils.Point3d(
                p1.x * h1 + p2.x * h2 + t1.x * h3 + t2.x * h4,
                p1.y * h1 + p2.y * h2 + t1.y * h3 + t2.y * h4);
        }

        public override List<CanvasObject> MakeArrowHeads ()
        {
            List<CanvasObject> l = new List<CanvasObject>();
            // Both heads are cleared first, so each call fully replaces them; at least three
            // points are needed because index 2 (or lp-2) is read.
            FirstArrowHead = LastArrowHead = null;
            if (_curvePoints == null || _curvePoints.Length < 3) return l;
			// When the HEAD_N_TORSO bit is set, ArrowHeads is forced to 3 before the two end flags
			// are tested.
			if ((ArrowHeads & (int)ArrowHeadPosition.HEAD_N_TORSO) != 0) {
				ArrowHeads = 3;
			}
			if ((ArrowHeads & (int)ArrowHeadPosition.HEAD_TORSO_N) != 0){
                // Samples the curve 10% along the first segment; the head is aimed from that
                // sample toward the first point.
                Utils.Point3d pa = getCardinalSplinePoint(_curvePoints[0],  Utils.Point3d.Vector(_curvePoints[0], _curvePoints[1]), _curvePoints[1], Utils.Point3d.Vector(_curvePoints[0], _curvePoints[2]), 0.1, 0.5);
                Utils.Point3d n = Utils.Point3d.Vector(pa, _curvePoints[0]);
                // The tip is placed ArrowLength minus ArrowBevel past the first point along that
                // direction.
                n.ScaleTo(ArrowLength - ArrowBevel);
                n.Add(_curvePoints[0]);
				l.Add (FirstArrowHead = MakeArrowHead(pa, n));
            }
            if ((ArrowHeads & (int)ArrowHeadPosition.TORSO_N_HEAD) != 0) {
                int lp = _curvePoints.Length - 1;
                // Same as the start head, mirrored by walking the last three points backward.
                Utils.Point3d pa = getCardinalSplinePoint(_curvePoints[lp], Utils.Point3d.Vector(_curvePoints[lp], _curvePoints[lp - 1]), _curvePoints[lp - 1], Utils.Point3d.Vector(_curvePoints[lp], _curvePoints[lp - 2]), 0.1, 0.5);
                Utils.Point3d n = Utils.Point3d.Vector(pa, _curvePoints[lp]);
                n.ScaleTo(ArrowLength - ArrowBevel);
                n.Add(_curvePoints[lp]);
				l.Add (LastArrowHead = MakeArrowHead(pa, n));
            }
          
		    return l;
        }        

        public override void PaintObject (System.Drawing.Graphics g, Color shadowColor)
        {
            if (_curvePoints != null) {
                // A non-empty shadow color replaces the outline color for the curve and both
                // heads.
                Color color = shadowColor != Color.Empty ? shadowColor : OutlineColor;
				TheCanvas.SetSmoothMode (g);
                Pen p = TheCanvas.getPen (color, LineWidthInPoints);
                p.StartCap = LineCap.Round;
                p.EndCap = LineCap.Round;
                // A non-solid LineStyle takes the default pattern; otherwise a custom DashPattern,
                // if present, is converted to floats.
                if (LineStyle != DashStyle.Solid) {
                    p.DashPattern = CanvasObject.GetDefaultDashPatternf (LineStyle, 1f);
                } else if (DashPattern != null) {
                    float[] m = new float[DashPattern.Length];
                    for (int i = 0; i < m.Length; i++) {
                        m[i] = (float)DashPattern[i];
                    }
                    p.DashPattern = m;
                }
                Curg = g;
                // Recached on each paint, so the drawn curve follows the current control points.
                _cachePoints();
                if (Closed) {
                    Curg.DrawClosedCurve(p, _cached_points);
                } else {
                    Curg.DrawCurve(p, _cached_points);
                }
                if (FirstArrowHead != null) {
                    FirstArrowHead.PaintObject(g, shadowColor);
                }
                if (LastArrowHead != null) {
                    LastArrowHead.PaintObject(g, shadowColor);
                }
                p.Dispose();
                // Cleared after drawing so the static field holds no Graphics outside PaintObject.
                Curg = null;
				TheCanvas.RestoreSmoothMode (g);
            }
        }
    }
}
