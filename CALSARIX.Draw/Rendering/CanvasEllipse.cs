/*
 * Draws an ellipse spanned by two corner points and an angle. The path is built from the
 * left-bottom corner using the corner-to-corner width and height, then rotated by
 * RotateGraphicsPath. The cached path gp is shared by drawing and hit testing. Translate clears
 * gp, so the next Intersects call rebuilds it at the new position.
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
    public class CanvasEllipse : CanvasGraphicsShape
    {
        public CanvasEllipse(Point3d ptLB, Point3d ptRT, float angl, bool singleSel, System.Drawing.Color fill, 
            System.Drawing.Color outline, int penwidth, System.Drawing.Drawing2D.DashStyle penstyle)
            : base(ptLB, ptRT, angl, 8, singleSel, fill, outline, penwidth, penstyle)
        {
        }

        public override CanvasObject CreateGraphicsObjectOutline(Point3d ptLB, Point3d ptRT)
        {
            return new CanvasEllipse(ptLB, ptRT, angle, true, FillColor, OutlineColor, LineWidth, LineStyle);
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
                    // Single selection uses eight point slots and any other state uses four; the
                    // array is replaced only when the state changes, so setting the same value
                    // again keeps the existing points.
                    Points = value ? new Point3d[8] : new Point3d[4];

                    base.IsSingleSelected = value;
                }
            }
        }
         
        protected override void InitGraphicsPath()
        {
            // Abs keeps the size non-negative whatever the corner order.
            float width = (float)Math.Abs(ptRightTop.x - ptLeftBottom.x);
            float height = (float)Math.Abs(ptRightTop.y - ptLeftBottom.y);

            gp.AddEllipse((float)ptLeftBottom.x, (float)ptLeftBottom.y, width, height);

            base.InitGraphicsPath();
        }

        protected override bool IsRotated(System.Drawing.Drawing2D.GraphicsPath grp)
        {
            double width = Math.Abs(ptRightTop.x - ptLeftBottom.x);
            double height = Math.Abs(ptRightTop.y - ptLeftBottom.y);

            // A circle looks the same at any angle, so it counts as rotated only if width and
            // height differ by more than 0.1; e.g. 10 by 10.05 differs by 0.05 and gives false
            // even when the base reports a rotation.
            return (base.IsRotated(grp) && Math.Abs(width - height) > 0.1f) ? true : false;
        }

        public override bool IsRotated()
        {
            double width = Math.Abs(ptRightTop.x - ptLeftBottom.x);
            double height = Math.Abs(ptRightTop.y - ptLeftBottom.y);

            return (base.IsRotated() && Math.Abs(width - height) > 0.1f) ? true : false;
        }

        public override void PaintHighlight(System.Drawing.Graphics g, System.Drawing.Color highlightColor)
        {
            // The highlight grows by the border distance in canvas units and is shifted back by
            // half of it, so an extent of 4 leaves a margin of 2 on each side.
            float extraExtent = (float)TheCanvas.objectDistX(OUTLINE_BORDER_PX);
            float outlineWidth = (float)(ptRightTop.x - ptLeftBottom.x + extraExtent); // = shape width
            float outlineHeight = (float)(ptRightTop.y - ptLeftBottom.y + extraExtent); // = shape height

            using (System.Drawing.Drawing2D.GraphicsPath gpHighlight = new GraphicsPath())
            {
                gpHighlight.AddEllipse((float)ptLeftBottom.x - extraExtent / 2f, (float)ptLeftBottom.y - extraExtent / 2f,
                    outlineWidth, outlineHeight);

                // shape is rotated once the master points have been moved into place
                RotateGraphicsPath(gpHighlight);

                using (System.Drawing.Pen p = new System.Drawing.Pen(highlightColor))
                {
                    TheCanvas.DrawPath(g, gpHighlight, p);
                }
            }
        }

        public override void Translate(double dx, double dy)
        {
            ptLeftBottom.Translate(dx, dy);
            ptRightTop.Translate(dx, dy);
            // Clearing the cached path makes Intersects rebuild it at the moved corners.
            gp = null;
        }

        public override bool Intersects(double x, double y)
        {
            float width = (float)(ptRightTop.x - ptLeftBottom.x);
            float height = (float)(ptRightTop.y - ptLeftBottom.y);
            // The border distance becomes the pen width, giving the hit tolerance around the
            // outline.
            float penWidth = ( float) TheCanvas.objectDistX(OUTLINE_BORDER_PX);

            // A cached path is reused as is; this path is built at the left-bottom corner.
            if (gp == null)
            {
                gp = new GraphicsPath();
                gp.AddEllipse((float)ptLeftBottom.x, (float)ptLeftBottom.y, width, height);
                RotateGraphicsPath(gp);
            }

            Pen p = new Pen(Color.Black, penWidth);
            // Only points on the outline stroke count as hits; a point inside the ellipse but away
            // from the edge does not.
            bool visible = gp.IsOutlineVisible(new PointF((float)x, (float)y), p);
            p.Dispose();
            return visible;
        }
    }
}
