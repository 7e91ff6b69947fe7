/*
 * Stores a circle as two opposite corners of its bounding square, Points[0] at the centre minus r
 * and Points[1] at the centre plus r. Painting, hit testing and highlighting derive the centre and
 * radius from those corners, always taking the radius from the x span. CanvasGradientCircle keeps
 * that geometry but paints only a two-colour gradient.
 */
using System.ComponentModel;
using System.Drawing;
using CALSARIX.Draw.Chemistry.IO;
using CALSARIX.Draw.Foundation;
using CALSARIX.Draw.Utils;
using CALSARIX.Draw.Rendering;

namespace CALSARIX.Draw.Rendering
{
    [EditorBrowsable(EditorBrowsableState.Never)]
    public class CanvasCircle : CanvasObject
    {
        /// <summary>
        /// Half the x span of the two corners: corners (0, 0) and (20, 20) give 10.
        /// </summary>
        public virtual double Radius
        {
            get
            {
                // Circle is aligned to x axis.
                return 0.5 * (Points[1].x - Points[0].x);
            }
        }

        /// <summary>
        /// Leaves Points unset, but the other members index Points[0] and Points[1].
        /// </summary>
        public CanvasCircle() { }

        public CanvasCircle(double xa, double ya, double r)
            : this(xa, ya, r, Color.White, Color.Black) { }

        public CanvasCircle(double xa, double ya, double r, Color fill, Color outline)
            : this()
        {
            Points = new Point3d[2];
            Points[0] = new Point3d(xa - r, ya - r);
            Points[1] = new Point3d(xa + r, ya + r);
            FillColor = fill;
            OutlineColor = outline;
        }

        /// <summary>
        /// Fills first and outlines second, so the outline is drawn on top. A non-empty shadow
        /// colour replaces both colours.
        /// </summary>
        public override void PaintObject(Graphics g, Color shadowColor)
        {
            double xm = 0.5 * (Points[0].x + Points[1].x);
            double ym = 0.5 * (Points[0].y + Points[1].y);
            double r = 0.5 * (Points[1].x - Points[0].x);

            TheCanvas.SetSmoothMode(g);

            if (FillColor != Color.Empty)
            {
                Color color = shadowColor != Color.Empty ? shadowColor : FillColor;
                TheCanvas.DrawFilledCircle(g, xm, ym, r,
                                           color);
            }

            if (OutlineColor != Color.Empty)
            {
                Pen pen = new Pen(shadowColor != Color.Empty ? shadowColor : OutlineColor);
                TheCanvas.DrawOutlineCircle(g, xm, ym, r, pen);
                pen.Dispose();
            }

            TheCanvas.RestoreSmoothMode(g);
        }

        /// <summary>
        /// A filled circle is hit strictly inside its radius, and an unfilled one within 1 unit of
        /// the ring. For centre (0, 0) and r = 10, (9.5, 0) hits either way, (10.5, 0) hits only
        /// when unfilled, and (5, 0) hits only when filled.
        /// </summary>
        public override bool Intersects(double x, double y)
        {
            double xm = 0.5 * (Points[0].x + Points[1].x);
            double ym = 0.5 * (Points[0].y + Points[1].y);
            double dx = x - xm;
            double dy = y - ym;
            double rsq = (xm - Points[0].x) * (xm - Points[0].x);
            if (FillColor != Color.Empty)
            {
                if (dx * dx + dy * dy < rsq)
                {
                    return true;
                }
            }
            else if (System.Math.Abs(System.Math.Sqrt(dx * dx + dy * dy) - System.Math.Sqrt(rsq)) < 1.0)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Draws a ring at 1.2 times the radius, so r = 10 gives a ring of radius 12.
        /// </summary>
        public override void PaintHighlight(Graphics g, Color highlightColor)
        {
            double xc = 0.5 * (Points[0].x + Points[1].x);
            double yc = 0.5 * (Points[0].y + Points[1].y);
            double r = 0.5 * (Points[1].x - Points[0].x);
            r *= 1.2;
            TheCanvas.DrawOutlineCircle(g, xc, yc, r, highlightColor);
        }

        public override void PaintHighlight(Graphics g, Pen pen)
        {
            double xc = 0.5 * (Points[0].x + Points[1].x);
            double yc = 0.5 * (Points[0].y + Points[1].y);
            double r = 0.5 * (Points[1].x - Points[0].x);
            r *= 1.2;
            TheCanvas.DrawOutlineCircle(g, xc, yc, r, pen);
        }
    }

    /// <summary>
    /// Inherits the white fill from the base constructor, so Intersects counts the whole disc as a
    /// hit. PaintObject, however, draws only a gradient from c1 to c2 and ignores the shadow
    /// colour.
    /// </summary>
    public class CanvasGradientCircle : CanvasCircle
    {
        private Color c1;
        private Color c2;

        public CanvasGradientCircle(double x, double y, double r, Color c1, Color c2)
            :
            base(x, y, r)
        {
            this.c1 = c1;
            this.c2 = c2;
        }

        public override void PaintObject(Graphics g, Color shadowColor)
        {
            double xc = 0.5 * (Points[0].x + Points[1].x);
            double yc = 0.5 * (Points[0].y + Points[1].y);
            double r = 0.5 * (Points[1].x - Points[0].x);

            TheCanvas.SetSmoothMode(g);
            TheCanvas.DrawGradientCircle(g, xc, yc, r, c1, c2);
            TheCanvas.RestoreSmoothMode(g);
        }
    }
}
