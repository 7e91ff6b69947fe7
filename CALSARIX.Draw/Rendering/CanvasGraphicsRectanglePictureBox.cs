/*
 * Picture-box shape: a rectangle whose interior is filled and then covered by an image stretched
 * to the shape's bounding box. It reuses CanvasGraphicsShape's corner and handle bookkeeping,
 * builds its rectangle path at each paint, hit-tests against the cached path and draws a rotated
 * highlight around the box. Painting leaves out the outline stroke that the base shape draws, and
 * nothing is painted when OutlineColor is empty. IsRotateable returns false, yet a non-zero angle
 * still turns the handles, the path and the highlight.
 */
using CALSARIX.Draw.Chemistry;
using CALSARIX.Draw.Chemistry.IO;
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using CALSARIX.Draw.Utils;

namespace CALSARIX.Draw.Rendering
{
    /// <summary>
    /// Rectangle that draws an image scaled into its bounding box in place of an outline stroke.
    /// </summary>
    public class CanvasGraphicsRectanglePictureBox : CanvasGraphicsShape
    {
        /// <summary>
        /// Image drawn over the filled rectangle; when it is null only the fill is painted.
        /// </summary>
        Image _Image;

        /// <summary>
        /// Passes eight as the handle count, as the other box shapes do; the image reference is
        /// kept as given.
        /// </summary>
        public CanvasGraphicsRectanglePictureBox(Image img, Point3d ptLB, Point3d ptRT, float angle, bool singleSel,
            System.Drawing.Color fill, System.Drawing.Color outline, int penwidth, DashStyle penstyle)
            : base(ptLB, ptRT, angle, 8, singleSel, fill, outline, penwidth, penstyle)
        {
            _Image = img;

        }

        public override string ToString()
        {
            // Lists every current handle point after the base text, so a multi-selected box prints
            // four points and a single-selected one eight.
            string ret = base.ToString();
            foreach (var point in Points)
            {
                ret = ret + " " + point;
            }
            return ret;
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
                    // The array is resized before the base setter repopulates it, as in the other
                    // shapes.
                    Points = value ? new Point3d[8] : new Point3d[4];

                    base.IsSingleSelected = value;


                }
            }
        }

        public override CanvasObject CreateGraphicsObjectOutline(Point3d ptLB, Point3d ptRT)
        {
            // Reuses the same Image instance.
            return new CanvasGraphicsRectanglePictureBox(_Image, ptLB, ptRT, angle, true, FillColor, OutlineColor, LineWidth, LineStyle);
        }

        protected override void InitGraphicsPath()
        {
            // Uses the same integer-truncated rectangle as the hit-test path, so painting and hit
            // testing work on matching geometry.
            Rectangle toDraw = new Rectangle(
                (int)ptLeftBottom.x,
                (int)ptLeftBottom.y,
                (int)(ptRightTop.x - ptLeftBottom.x), (int)(ptRightTop.y - ptLeftBottom.y)
                );
            gp.AddRectangle(toDraw);
            // The base rotates the path only after the rectangle has been added to it.
            base.InitGraphicsPath();
        }

        public override bool Intersects(double x, double y)
        {
            // The path is built here only when no paint has left one; otherwise the path from the
            // last paint is reused.
            if (gp == null)
            {
                gp = new GraphicsPath();
                Rectangle toDraw = new Rectangle(
                    (int)ptLeftBottom.x,
                    (int)ptLeftBottom.y,
                    (int)(ptRightTop.x - ptLeftBottom.x), (int)(ptRightTop.y - ptLeftBottom.y)
                    );
                gp.AddRectangle(toDraw);
                if (angle != 0)
                {
                    Matrix rotation = new Matrix(1, 0, 0, 1, 0, 0);
                    PointF pointRotation = new PointF((float)ct.x, (float)ct.y);
                    rotation.RotateAt((float)(-angle * 180.0 / Math.PI), pointRotation);
                    gp.Transform(rotation);
                }
            }
            bool ret = false;

            // The 100-unit pen makes a band about 50 units wide on each side of the edges, so a
            // point deep inside a large picture is not a hit.
            using (Pen p = new Pen(Color.Black, 100f))
            {
                ret = gp.IsOutlineVisible(new PointF((float)x, (float)y), p);
            }
            return ret;
        }

        public override void PaintObject(System.Drawing.Graphics g, Color shadowColor)
        {
            if (OutlineColor != Color.Empty)
            {
                // Each paint replaces gp with a fresh path, and Intersects later tests against
                // this rotated path.
                gp = new GraphicsPath();

                InitGraphicsPath();

                TheCanvas.SetSmoothMode(g);

                // Fills only when FillColor is not empty; when there is a RenderedObject, its
                // Transparent flag switches off the last FillPath argument.
                if (!this.FillColor.Equals(Color.Empty))
                {

                    if (RenderedObject == null)
                    {
                        TheCanvas.FillPath(g, gp, FillColor, FillBrushType, FillStyle, true);
                    }
                    else
                    {
                        TheCanvas.FillPath(g, gp, FillColor, FillBrushType, FillStyle, !(RenderedObject as GraphicsShape).Transparent);
                    }
                }

                if (_Image != null)
                {
                    // The image fills the axis-aligned bounding box, so on a rotated shape it is
                    // drawn without rotation.
                    g.DrawImage(_Image, this.BBox.AsRectangleF);
                }

                // No DrawPath call comes before this point, so no outline stroke is drawn whatever
                // OutlineColor holds.
                TheCanvas.RestoreSmoothMode(g);
            }
        }

        public override void PaintHighlight(Graphics g, System.Drawing.Color highlightColor)
        {
            // used to draw rectangles (single-outline) for selected shapes
            float width = (float)(ptRightTop.x - ptLeftBottom.x);
            float height = (float)(ptRightTop.y - ptLeftBottom.y);
            // The highlight grows by the border converted to object units, half on each side, with
            // its corners truncated to integers.
            float extraExtent = (float)TheCanvas.objectDistX(OUTLINE_BORDER_PX);

            using (System.Drawing.Drawing2D.GraphicsPath gpHighlight = new GraphicsPath())
            {

                Rectangle toDraw = new Rectangle(
                    (int)(ptLeftBottom.x - extraExtent / 2f),
                    (int)(ptLeftBottom.y - extraExtent / 2f),
                    (int)(width + extraExtent), (int)(height + extraExtent)
                    );


                gpHighlight.AddRectangle(toDraw);

                // shape is rotated once the master points have been moved into place
                if (angle != 0)
                {
                    // Rotates by angle about ct directly; the base sets ct whenever angle is
                    // non-zero.
                    Matrix rotation = new Matrix(1, 0, 0, 1, 0, 0);
                    PointF pointRotation = new PointF((float)ct.x, (float)ct.y);
                    rotation.RotateAt((float)(-angle * 180.0 / Math.PI), pointRotation);
                    gpHighlight.Transform(rotation);
                }

                using (System.Drawing.Pen p = new System.Drawing.Pen(highlightColor))
                {
                    TheCanvas.DrawPath(g, gpHighlight, p);
                }
            }
        }

        /// <summary>
        /// Picture boxes refuse rotation even though they keep the angle they were given.
        /// </summary>
        public override bool  IsRotateable()
        {
            return false;
        }
    }
}
