/*
 * Rectangle shape that can be rotated about its centre, built on CanvasGraphicsShape. The base
 * class keeps the normalised corners and the handle points. This class adds the rectangle figure
 * to the shared path before the base rotates it, builds its own rotated highlight outline, and
 * answers hit tests against a cached path. The handle array switches between eight and four
 * entries with the selection mode.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using CALSARIX.Draw.Chemistry;
using CALSARIX.Draw.Chemistry.IO;
using CALSARIX.Draw.Utils;

namespace CALSARIX.Draw.Rendering
{
    [EditorBrowsable(EditorBrowsableState.Never)]
    public class CanvasGraphicsRectangle : CanvasGraphicsShape
    {

        /// <summary>
        /// Appends every handle point to the base text, separated by spaces, so the output
        /// lengthens or shortens with the current eight or four handles.
        /// </summary>
        public override string ToString ()
        {
            string ret = base.ToString();
            foreach( var point in Points)
            {
                ret = ret + " " + point;
            }
            return ret;
        }
            
        /// <summary>
        /// Always asks for eight handle points; the base allocates only four when singleSel is
        /// false.
        /// </summary>
        public CanvasGraphicsRectangle(Point3d ptLB, Point3d ptRT, float angl, bool singleSel,
            System.Drawing.Color fill, System.Drawing.Color outline, int penwidth, DashStyle penstyle)
            : base(ptLB, ptRT, angl, 8, singleSel, fill, outline, penwidth, penstyle)
        {
        }

        /// <summary>
        /// Produces a single-selected copy with the same angle, colours and pen, placed at the
        /// given corners.
        /// </summary>
        public override CanvasObject CreateGraphicsObjectOutline(Point3d ptLB, Point3d ptRT)
        {
            return new CanvasGraphicsRectangle(ptLB, ptRT, angle, true, FillColor, OutlineColor, LineWidth, LineStyle);
        }

        public override bool IsSingleSelected
        {
            get
            {
                return base.IsSingleSelected;
            }
            set
            {
                if (base.IsSingleSelected != value)
                {
                    // Points is resized before the base setter runs, because that setter refills
                    // the array through InitOutLinePoints by fixed index and needs the length for
                    // the new mode.
                    Points = value ? new Point3d[8] : new Point3d[4];
                   
                    base.IsSingleSelected = value;
                }
            }
        }

        public override void PaintHighlight(Graphics g, System.Drawing.Color highlightColor)
        {

            // used to draw rectangles (single-outline) for selected shapes
            float width = (float)(ptRightTop.x - ptLeftBottom.x);
            float height = (float)(ptRightTop.y - ptLeftBottom.y);
            // The border width in pixels is converted to object units, and half of it is added on
            // each side so the highlight sits outside the shape.
            float extraExtent = (float)TheCanvas.objectDistX(OUTLINE_BORDER_PX);

            using (System.Drawing.Drawing2D.GraphicsPath gpHighlight = new GraphicsPath())
            {

                // Integer truncation can shift the highlight by up to one unit compared with the
                // shape.
                Rectangle toDraw = new Rectangle(
                    (int)(ptLeftBottom.x - extraExtent / 2f),
                    (int)(ptLeftBottom.y - extraExtent / 2f),
                    (int)(width + extraExtent), (int)(height + extraExtent)
                    );

                            
                gpHighlight.AddRectangle (toDraw);
                
                // shape is rotated once the master points have been moved into place
                if (angle != 0)
                {
                    // Rotates the highlight directly by angle about ct instead of going through
                    // RotateGraphicsPath; ct exists whenever angle is non-zero because the base
                    // constructor runs InitOutLinePoints.
                    Matrix rotation = new Matrix(1, 0, 0, 1, 0, 0);
                    PointF pointRotation = new PointF((float)ct.x, (float)ct.y);
                    // The angle is in radians and is negated after conversion, so an angle of π/6
                    // becomes a RotateAt of -30 degrees.
                    rotation.RotateAt((float)(-angle * 180.0 / Math.PI), pointRotation);
                    gpHighlight.Transform(rotation);
                }

                using (System.Drawing.Pen p = new System.Drawing.Pen(highlightColor))
                {
                    TheCanvas.DrawPath(g, gpHighlight, p);
                }
            }                               
        }

        protected override void InitGraphicsPath()
        {
            // Corners are truncated to integers, so corners (10.7, 20.3) and (50.2, 40.9) give
            // Rectangle(10, 20, 39, 20).
            Rectangle toDraw = new Rectangle(
                (int)ptLeftBottom.x,
                (int)ptLeftBottom.y,
                (int)(ptRightTop.x - ptLeftBottom.x), (int)(ptRightTop.y - ptLeftBottom.y)
                );
            gp.AddRectangle(toDraw);
            // The base call must come after AddRectangle, because it rotates whatever figure the
            // path already holds.
            base.InitGraphicsPath();
        }

        public override bool Intersects(double x, double y)
        {
            // A path left by the last paint is used as is; only a null gp is rebuilt here, with
            // the same rotation the paint path gets.
            if (gp == null)
            {
                gp = new GraphicsPath();
                Rectangle toDraw = new Rectangle(
                    (int)ptLeftBottom.x,
                    (int)ptLeftBottom.y,
                    (int)(ptRightTop.x - ptLeftBottom.x), (int)(ptRightTop.y - ptLeftBottom.y)
                    );
                gp.AddRectangle(toDraw);
                // Uses the angle rather than IsRotated; ct is set exactly when angle is non-zero.
                if (angle != 0)
                {
                    Matrix rotation = new Matrix(1, 0, 0, 1, 0, 0);
                    PointF pointRotation = new PointF((float)ct.x, (float)ct.y);
                    rotation.RotateAt((float)(-angle * 180.0 / Math.PI), pointRotation);
                    gp.Transform(rotation);
                }
            }
            bool ret = false;

            // Wide pen gives a generous hit band around the edges; the interior does not count as
            // a hit.
            using (Pen p = new Pen(Color.Black, 100f))
            {
                ret = gp.IsOutlineVisible(new PointF((float)x, (float)y), p);
            }
            return ret;
        }
    }
}
