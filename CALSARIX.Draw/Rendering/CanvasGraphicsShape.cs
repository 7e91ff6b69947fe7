/*
 * Abstract base for box-shaped canvas objects defined by two corners and an optional rotation
 * angle in radians. The constructor normalises the corners and fills the Points handle array
 * through InitOutLinePoints: eight edge and corner handles when single-selected, four corners
 * otherwise, rotated around the box centre when the angle is non-zero. Painting rebuilds the
 * GraphicsPath each time: subclasses add their figure in InitGraphicsPath and then call the base,
 * which rotates the figure by the same negated angle used for the handles. Subclasses that
 * override IsSingleSelected resize Points before calling the base setter, which refills the array
 * and copies the flag onto the rendered GraphicsShape.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Linq;
using CALSARIX.Draw.Chemistry;
using CALSARIX.Draw.Utils;

namespace CALSARIX.Draw.Rendering
{
    [EditorBrowsable(EditorBrowsableState.Never)]
    public abstract class CanvasGraphicsShape : CanvasObject
    {
        /// <summary>
        /// Rebuilt on every paint; Intersects reuses whatever path is cached.
        /// </summary>
        protected GraphicsPath gp;

        /// <summary>
        /// Hold the smaller and the larger coordinate on each axis, in that order, as normalised by
        /// the constructor.
        /// </summary>
        protected Point3d ptLeftBottom;
        protected Point3d ptRightTop;
        /// <summary>
        /// Rotation centre; it stays null while the angle is zero, and that is how IsRotated tells
        /// rotated shapes apart.
        /// </summary>
        protected Point3d ct;
        /// <summary>
        /// Rotation in radians; it is applied negated to both the handles and the paths.
        /// </summary>
        protected float angle;

        public float RotationAngle
        {
            get { return angle; }
        }

        /// <summary>
        /// Starts as true but is replaced by the constructor's singleSel argument.
        /// </summary>
        private bool singleSelected = true;
        public virtual bool IsSingleSelected
        {
            get { return singleSelected; }
            set
            {
                if (singleSelected != value)
                {
                    // The flag is updated before InitOutLinePoints, which branches on it and
                    // expects Points already sized for the new mode.
                    singleSelected = value;
                    (RenderedObject as GraphicsShape).IsSingleSelected = value;
                    InitOutLinePoints();
                }
            }
        }

        public void ToggleIsSingleSelected(bool val)
        {
            // Switching the handle mode of a selected shape unselects it first, so markers for the
            // old point count are not kept.
            if (IsSingleSelected == !val && Selected)
            {
                Unselect();
            }
            IsSingleSelected = val;
        }

        private static MarkerType[] _4points = new MarkerType[]
        {
            MarkerType.MT_NW, MarkerType.MT_NE, MarkerType.MT_SE, MarkerType.MT_SW,
        };

        private static MarkerType[] _8points = new MarkerType[]
        {
            MarkerType.MT_NW, MarkerType.MT_N, MarkerType.MT_NE, MarkerType.MT_E,
            MarkerType.MT_SE, MarkerType.MT_S, MarkerType.MT_SW, MarkerType.MT_W
        };

        /// <summary>
        /// With eight handles, index 3 is the right-edge midpoint and maps to MT_E; indices of 8
        /// and above go to the base class.
        /// </summary>
        public override MarkerType getMarkerType4Point(int idx)
        {
            // Four points means multi-selection mode, which only has corner handles.
            if (Points.Length == 4)
            {
                return _4points[idx];
            }
            else if (idx < 8)
            {
                return _8points[idx];
            }
            else
            {
                return base.getMarkerType4Point(idx);
            }
        }

        protected CanvasGraphicsShape() { }

        protected CanvasGraphicsShape(Color fill, Color outline, int penwidth, DashStyle penstyle)
        {
            FillColor = fill;
            OutlineColor = outline;
            LineWidth = penwidth;
            LineStyle = penstyle;
        }

        /// <summary>
        /// ptsCount is used only in single-selected mode; since InitOutLinePoints writes eight
        /// handles, it must be at least eight.
        /// </summary>
        protected CanvasGraphicsShape(Point3d ptLB, Point3d ptRT, float angl, int ptsCount, bool singleSel,
            Color fill, Color outline, int penwidth, DashStyle penstyle)
            : this(fill, outline, penwidth, penstyle)
        {
            singleSelected = singleSel;

            // The corners are normalised so ptLeftBottom holds the minimum and ptRightTop the
            // maximum of each axis, whatever order the caller gave.
            ptLeftBottom = new Point3d(Math.Min(ptLB.x, ptRT.x), Math.Min(ptLB.y, ptRT.y));
            ptRightTop = new Point3d(Math.Max(ptLB.x, ptRT.x), Math.Max(ptLB.y, ptRT.y));
            angle = angl;

            // Points must be allocated before InitOutLinePoints, which writes to fixed indices.
            Points = singleSelected ? new Point3d[ptsCount] : new Point3d[4];
            InitOutLinePoints();
        }

        private void InitOutLinePoints()
        {
            // With corners (0,0) and (40,20), the eight handles land at (0,0), (20,0), (40,0),
            // (40,10), (40,20), (20,20), (0,20) and (0,10).
            float width = (float)(ptRightTop.x - ptLeftBottom.x);
            float height = (float)(ptRightTop.y - ptLeftBottom.y);
            int len = this.Points.Length;

            if (singleSelected)
            {
                Points[0] = new Point3d(ptLeftBottom.x, ptLeftBottom.y);
                Points[1] = new Point3d(ptLeftBottom.x + width / 2f, ptLeftBottom.y);
                Points[2] = new Point3d(ptRightTop.x, ptLeftBottom.y);
                Points[3] = new Point3d(ptRightTop.x, ptLeftBottom.y + height / 2f);
                Points[4] = new Point3d(ptRightTop.x, ptRightTop.y);
                Points[5] = new Point3d(ptLeftBottom.x + width / 2f, ptRightTop.y);
                Points[6] = new Point3d(ptLeftBottom.x, ptRightTop.y);
                Points[7] = new Point3d(ptLeftBottom.x, ptLeftBottom.y + height / 2f);
                for (int i = 8; i < len; i++)
                {
                    // Points past the eighth, which subclasses may allocate, are placed at the box
                    // centre.
                    Points[i] = new Point3d((ptLeftBottom.x + ptRightTop.x) / 2.0, (ptLeftBottom.y + ptRightTop.y) / 2.0);
                }
            }
            else
            {
                Points[0] = new Point3d(ptLeftBottom.x, ptLeftBottom.y);
                Points[1] = new Point3d(ptRightTop.x, ptLeftBottom.y);
                Points[2] = new Point3d(ptRightTop.x, ptRightTop.y);
                Points[3] = new Point3d(ptLeftBottom.x, ptRightTop.y);
            }

            if (angle != 0)
            {
                // ct is only set when the angle is non-zero; IsRotated relies on it staying null
                // for shapes that are not rotated.
                ct = new Point3d((ptLeftBottom.x + ptRightTop.x) / 2.0, (ptLeftBottom.y + ptRightTop.y) / 2.0);
                int pts_len;
                if (singleSelected)
                {
                    pts_len = 8;
                }
                else
                {
                    pts_len = 4;
                }

                // Only the eight or four handles are rotated; extra points past the eighth already
                // sit at ct, so rotating them would not move them.
                for (int i = 0; i < pts_len; i++)
                {
                    // The angle is in radians and is applied negated, the same sign
                    // RotateGraphicsPath uses in degrees.
                    Points[i].RotateAround(ct, -angle);
                }
            }

            // The bounding box is computed from the rotated handles, so it is the axis-aligned
            // extent of the turned shape.
            UpdateBoundingBox();

            // In multi-select mode a rotated shape's handles are replaced by the axis-aligned box
            // around its rotated corners.
            if (ct != null && !singleSelected)
            {
                BoundingBox bbox = this.BBox;
                double left = bbox.Left;
                double top = bbox.Top;
                double right = bbox.Right;
                double bottom = bbox.Bottom;
                Points[0] = new Point3d(left, top);
                Points[1] = new Point3d(right, top);
                Points[2] = new Point3d(right, bottom);
                Points[3] = new Point3d(left, bottom);
                // Recomputed from the replacement corners, which cover the same extent.
                UpdateBoundingBox();
            }
        }

        public override void MakeOutline()
        {
            // The outline is built from whichever handle array the current mode holds.
            this.MakeOutline(Points);
        }

        /// <summary>
        /// The base returns null; the subclasses here override it to return a new single-selected
        /// copy at the given corners.
        /// </summary>
        public virtual CanvasObject CreateGraphicsObjectOutline(Point3d ptLeftBottom, Point3d ptRightTop)
        {
            return null;
        }

        public override void PaintObject(System.Drawing.Graphics g, Color shadowColor)
        {
            if (OutlineColor != Color.Empty)
            {
                // A new path is made on each paint and kept in gp, so the subclasses' Intersects
                // tests against the latest drawn geometry.
                gp = new GraphicsPath();
                System.Drawing.Color cl = (shadowColor != Color.Empty) ? shadowColor : OutlineColor;

                // The subclass adds its figure and the base then rotates it; this must happen
                // before the path is filled or stroked.
                InitGraphicsPath();

                TheCanvas.SetSmoothMode(g);

                if (!this.FillColor.Equals(Color.Empty))
                {
                    if (RenderedObject == null)
                    {
                        TheCanvas.FillPath(g, gp, FillColor, FillBrushType, FillStyle, true);
                    }
                    else
                    {
                        // When there is a RenderedObject, a transparent GraphicsShape passes false
                        // as the last FillPath argument.
                        TheCanvas.FillPath(g, gp, FillColor, FillBrushType, FillStyle, !(RenderedObject as GraphicsShape).Transparent);
                    }
                }
                // The stroke is drawn after the fill, so the outline ends up on top of it.
                TheCanvas.DrawPath(g, gp, LineWidthInPoints, cl, LineStyle, GetDefaultDashPatternf(LineStyle));
                TheCanvas.RestoreSmoothMode(g);
            }
        }

        protected virtual void InitGraphicsPath()
        {
            RotateGraphicsPath(gp);
        }

        protected void RotateGraphicsPath(GraphicsPath grp)
        {
            if (IsRotated(grp))
            {
                Matrix rotation = new Matrix(1, 0, 0, 1, 0, 0);
                PointF pointRotation = new PointF((float)ct.x, (float)ct.y);
                // Converts radians to degrees for GDI+, negated to match the handle rotation.
                rotation.RotateAt((float)(-angle * 180.0 / Math.PI), pointRotation);
                grp.Transform(rotation);
            }
        }

        protected virtual bool IsRotated(GraphicsPath grp)
        {
            // Subclasses can add conditions, as the ellipse does when it treats a near-circle as
            // not rotated.
            return (ct != null && grp != null) ? true : false;
        }

        public virtual bool IsRotated()
        {
            return (ct != null) ? true : false;
        }

        public Point3d[] CurrentCoords
        {
            get
            {
                // Returns new Point3d objects built from the two corners, in left-bottom,
                // right-top order.
                return new Point3d[] { new Point3d(ptLeftBottom), new Point3d(ptRightTop) };
            }
        }

        public override bool IsRotateable()
        {
            // Rotation is allowed by default; the picture box overrides this to return false.
            return true;
        }
    }
}
