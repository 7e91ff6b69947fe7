/*
 * Draws and hit-tests a rectangle with elliptical corners, where the corner size comes from p3, a
 * point used as an x/y offset rather than a location. The base shape is given 12 points. While
 * single-selected, entries 8–11 hold the corner-curve centers, and pa and pb copy two of them.
 * PaintObject rederives p3 from pa and pb before painting. InitGraphicsPath builds the outline
 * from edges and corner arcs; Intersects builds that path lazily, Translate discards it so it is
 * rebuilt at the new position, and PaintHighlight traces a slightly larger copy.
 */
using System;
using System.Web;
using System.Drawing;
using System.Drawing.Drawing2D;

namespace CALSARIX.Draw.Rendering
{
	[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
	public class CanvasRoundedRectangle : CanvasGraphicsShape
	{
		/// <summary>
		/// Corner size as x/y offsets: halved to place the curve centers, doubled to size each
		/// arc's ellipse box. It holds the very object passed as point3, so the writes in
		/// PaintObject also change that object.
		/// </summary>
		private Utils.Point3d p3;
		/// <summary>
		/// Copy of the curve center near ptRightTop.x and ptLeftBottom.y (Points[9] when selected);
		/// PaintObject reads its y to rebuild p3.y.
		/// </summary>
		private Utils.Point3d pa;
		/// <summary>
		/// Copy of the curve center near ptLeftBottom.x and ptRightTop.y (Points[11] when
		/// selected); PaintObject reads its x to rebuild p3.x.
		/// </summary>
		private Utils.Point3d pb;

		public CanvasRoundedRectangle ()
			: base (Color.White, Color.Black, 1, DashStyle.Solid)
		{
		}

		public CanvasRoundedRectangle (Utils.Point3d point1, Utils.Point3d point2, Utils.Point3d point3)
			: this (point1, point2, point3, 0, true, Color.White, Color.Black, 1, DashStyle.Solid)
		{
		}

		public CanvasRoundedRectangle (Utils.Point3d ptLB, Utils.Point3d ptRT, Utils.Point3d point3,
			float angl, bool singleSel, 
			Color fill, Color outline, int penwidth, DashStyle penstyle)
			: base (ptLB, ptRT, angl, 12, singleSel, fill, outline, penwidth, penstyle)
		{
			// Must be set before InitCurveCenters, which reads p3 to place the centers.
			p3 = point3;
            InitCurveCenters();
		}

        /// <summary>
        /// The copy keeps the current corner size, angle, colors and line settings, and is always
        /// created single-selected.
        /// </summary>
        public override CanvasObject CreateGraphicsObjectOutline(Utils.Point3d ptLB, Utils.Point3d ptRT)
        {
            return new CanvasRoundedRectangle(ptLB, ptRT, p3, angle, true, FillColor, OutlineColor, LineWidth, LineStyle);
        }

        /// <summary>
        /// Example: box (0,0)-(100,50) with p3 (10,6) gives Points[8]=(5,3), [9]=(95,3),
        /// [10]=(95,47), [11]=(5,47). When not single-selected, Points has only 4 entries, so only
        /// pa and pb are computed.
        /// </summary>
        void InitCurveCenters()
        {
            if (IsSingleSelected) {
                Points[8] = new Utils.Point3d(ptLeftBottom.x + p3.x / 2, ptLeftBottom.y + p3.y / 2);
                Points[9] = new Utils.Point3d(ptRightTop.x - p3.x / 2, ptLeftBottom.y + p3.y / 2);
                Points[10] = new Utils.Point3d(ptRightTop.x - p3.x / 2, ptRightTop.y - p3.y / 2);
                Points[11] = new Utils.Point3d(ptLeftBottom.x + p3.x / 2, ptRightTop.y - p3.y / 2);
                pa = new Utils.Point3d(Points[9]);
                pb = new Utils.Point3d(Points[11]);
            } else {
                pa = new Utils.Point3d(ptRightTop.x - p3.x / 2, ptLeftBottom.y + p3.y / 2);
                pb = new Utils.Point3d(ptLeftBottom.x + p3.x / 2, ptRightTop.y - p3.y / 2);
            }
            
            // The centers are turned by -angle around ct, and only when ct exists.
            if (ct != null && IsSingleSelected) {
                Utils.Point3d pt;
                for (int i = 8; i < 12; i++) {
                    pt = Points[i];
                    pt.RotateAround(ct, -angle);
                } 
            }
        }

		/// <summary>
		/// Acts only on a real change. A fresh 12- or 4-entry array makes indices 8–11 exist
		/// exactly while selected, and the base flag is set before InitCurveCenters because that
		/// method branches on it.
		/// </summary>
		public override bool IsSingleSelected {
			get { return base.IsSingleSelected; }
			set {
				if (base.IsSingleSelected != value) {
					if(value) Points = new Utils.Point3d[12];
                    else Points = new Utils.Point3d[4];
                    base.IsSingleSelected = value;
                    InitCurveCenters ();
                }
			}
		}

		public override void PaintObject (System.Drawing.Graphics g, System.Drawing.Color shadowColor)
		{
			// Nothing, fill included, is painted when the outline color is Empty.
			if (OutlineColor != Color.Empty) {
                p3.x = pb.x - ptLeftBottom.x;
                p3.y = pa.y - ptLeftBottom.y;
                base.PaintObject (g, shadowColor);
			}
		}

        public override void PaintHighlight(System.Drawing.Graphics g, Color highlightColor)
        {
            // offset is the highlight border turned into object units; the outline is pushed out
            // by halfOffset on every side.
            float offset = (float)TheCanvas.objectDistX (OUTLINE_BORDER_PX);
            float halfOffset = offset / 2;

            float w = (float)Math.Abs (ptRightTop.x - ptLeftBottom.x + offset);
            float h = (float)Math.Abs (ptRightTop.y - ptLeftBottom.y + offset);

            // Example: a 100x50 box, offset 4 and p3 (5,5) give w=104, h=54, then
            // w=10*(1+4/158)≈10.25 and h=10*(1+4/64.25)≈10.62; the h line uses the already updated
            // w.
            w = (float)Math.Abs (2 * p3.x) * (1 + offset / (w + h));
            h = (float)Math.Abs (2 * p3.y) * (1 + offset / (w + h));

            using (GraphicsPath gp2 = new GraphicsPath ()) {
                gp2.AddLine (
                    (float)(ptLeftBottom.x + (w - offset) / 2),
                    (float)(ptLeftBottom.y - halfOffset),
                    (float)(ptRightTop.x - (w - offset) / 2),
                    (float)(ptLeftBottom.y - halfOffset));
                AddArc (gp2, (float)(ptRightTop.x - (w - halfOffset)),
                    (float)(ptLeftBottom.y - halfOffset),
                    w, h, 270, 90);
                gp2.AddLine (
                    (float)(ptRightTop.x + halfOffset),
                    (float)(ptLeftBottom.y + (h - offset) / 2),
                    (float)(ptRightTop.x + halfOffset),
                    (float)(ptRightTop.y - (h - offset) / 2));
                AddArc (gp2, (float)(ptRightTop.x - (w - halfOffset)),
                    (float)(ptRightTop.y - (h - halfOffset)),
                    w, h, 0, 90);
                gp2.AddLine (
                    (float)(ptRightTop.x - (w + offset) / 2),
                    (float)(ptRightTop.y + halfOffset),
                    (float)(ptLeftBottom.x + (w - offset) / 2),
                    (float)(ptRightTop.y + halfOffset));
                AddArc (gp2, (float)(ptLeftBottom.x - halfOffset),
                    (float)(ptRightTop.y - (h - halfOffset)),
                    w, h, 90, 90);
                gp2.AddLine (
                    (float)(ptLeftBottom.x - halfOffset),
                    (float)(ptRightTop.y - (h - offset) / 2),
                    (float)(ptLeftBottom.x - halfOffset),
                    (float)(ptLeftBottom.y + (h - offset) / 2));
                AddArc (gp2, (float)(ptLeftBottom.x - halfOffset),
                    (float)(ptLeftBottom.y - halfOffset),
                    w, h, 180, 90);
                // The path is built unrotated, then turned to the shape's angle before drawing.
                RotateGraphicsPath (gp2);
                using (Pen hlightPen = new Pen (highlightColor)){
                   TheCanvas.DrawPath (g, gp2, hlightPen);
                };
            }
        }

		/// <summary>
		/// Corners, pa/pb and any curve centers all shift together, so the corner size rebuilt in
		/// PaintObject stays the same.
		/// </summary>
		public override void Translate (double dx, double dy)
		{
			ptLeftBottom.Translate (dx, dy);
			ptRightTop.Translate (dx, dy);
			if (pa != null && pb != null) {
				pa.Translate (dx, dy);
				pb.Translate (dx, dy);
			}
			if (IsSingleSelected) {
				for (int i = 8; i < Points.Length; i++) {
					if (Points[i] != null) Points[i].Translate (dx, dy);
				}
			}
			// The cached path is thrown away so the next Intersects rebuilds it at the new place.
			if (gp != null) {
				gp.Dispose ();
				gp = null;
			}
		}

		public override bool Intersects (double x, double y)
		{
			if (gp == null) {
				gp = new GraphicsPath ();
				InitGraphicsPath ();
			}

			bool containsPoint = false;
			// The 100-wide pen makes points within about 50 units of the outline count as hits,
			// not just points on the line.
			using (Pen p = new Pen (Color.Black, 100f)) {
				containsPoint = gp.IsOutlineVisible (new PointF ((float)x, (float)y), p);
			};
			return containsPoint;
		}

		protected override void InitGraphicsPath ()
		{
			// Example: p3 (5,3) gives a 10x6 arc box, so the horizontal edges stop 5 units and the
			// vertical edges 3 units short of each corner.
			float w = (float)Math.Abs (2 * p3.x);
			float h = (float)Math.Abs (2 * p3.y);

			gp.AddLine (
				(float)(ptLeftBottom.x + w / 2),
				(float)ptLeftBottom.y,
				(float)(ptRightTop.x - w / 2),
				(float)ptLeftBottom.y);
			AddArc (gp, (float)(ptRightTop.x - w),
				(float)ptLeftBottom.y,
				w, h, 270, 90);
			gp.AddLine (
				(float)ptRightTop.x,
				(float)(ptLeftBottom.y + h / 2),
				(float)ptRightTop.x,
				(float)(ptRightTop.y - h / 2));
			AddArc (gp, (float)(ptRightTop.x - w),
				(float)(ptRightTop.y - h),
				w, h, 0, 90);
			gp.AddLine (
				(float)(ptRightTop.x - w / 2),
				(float)ptRightTop.y,
				(float)(ptLeftBottom.x + w / 2),
				(float)ptRightTop.y);
			AddArc (gp, (float)ptLeftBottom.x,
				(float)(ptRightTop.y - h),
				w, h, 90, 90);
			gp.AddLine (
				(float)ptLeftBottom.x,
				(float)(ptRightTop.y - h / 2),
				(float)ptLeftBottom.x,
				(float)(ptLeftBottom.y + h / 2));
			AddArc (gp, (float)ptLeftBottom.x,
				(float)ptLeftBottom.y,
				w, h, 180, 90);

            // The base class runs after the edges and arcs are in gp.
            base.InitGraphicsPath();
        }

		private void AddArc (GraphicsPath gp, float x, float y, float w, float h,
			int startangle, int sweepangle)
		{
			// Arcs smaller than 1 unit in either direction are skipped, which leaves those corners
			// joined by the straight edges alone.
			if (w >= 1 && h >= 1) {
				gp.AddArc (x, y, w, h, startangle, sweepangle);
			}
		}
	}
}
