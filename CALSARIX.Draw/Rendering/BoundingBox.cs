/*
 * Keeps an axis-aligned 2D rectangle as four doubles, with left and bottom as the minimum x and y
 * and right and top as the maximum. A box starts empty with inverted infinite bounds and grows as
 * points or other boxes are incorporated. The Extend methods only ever widen it, so the order in
 * which points arrive does not change the result. Grow, Translate and Scale then adjust a filled
 * box, and Contains, Intersects and AsRectangleF read it.
 */
using CALSARIX.Draw.Foundation;
using CALSARIX.Draw.Utils;
using System;
using SD = System.Drawing;

namespace CALSARIX.Draw.Rendering {
    [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
    public class BoundingBox {
        private double left, right, top, bottom;

        public virtual double Width {
            get {
                // On an empty box this is |+inf - (-inf)| = +inf, not a negative width.
                return Math.Abs(left - right);
            }

        }
        public virtual double Height {
            get {
                return Math.Abs(top - bottom);
            }
        }

        public virtual double Left {
            get { return left; }
            set { left = value; }
        }

        public virtual double Right {
            get { return right; }
            set { right = value; }
        }

        public virtual double Bottom {
            get { return bottom; }
            set { bottom = value; }
        }

        public virtual double Top {
            get { return top; }
            set { top = value; }
        }

        public Point3d Center {
            get {
                // Z keeps its default value. On an empty box each sum is -inf + +inf, so both
                // coordinates are NaN.
                return new Point3d {
                   x = (right + left) / 2,
                   y = (top + bottom) / 2
                };
            }
        }

        public BoundingBox() {
            Reset();
        }


        /// <summary>
        /// Any finite x is below +inf and above -inf, so the first point sets all four edges. For
        /// example, IncorporatePoint(3, 5) gives left = right = 3 and top = bottom = 5.
        /// </summary>
        public virtual void Reset() {
            left = double.PositiveInfinity;
            bottom = double.PositiveInfinity;
            right = double.NegativeInfinity;
            top = double.NegativeInfinity;
        }

        /// <summary>
        /// Stays true after Reset until both axes have received finite values. Infinite values
        /// passed to the constructor also make it true.
        /// </summary>
        public bool HasInfiniteBound {
            get {
                bool hasInfinite = false;
                if (double.IsInfinity(left) || double.IsInfinity(right) || double.IsInfinity(top) || double.IsInfinity(bottom)) {
                    hasInfinite = true;
                }
                return hasInfinite;
            }
        }

        /// <summary>
        /// Anchors the box at the origin, so (10, 4) gives left 0, right 10, bottom 0 and top 4.
        /// </summary>
        public BoundingBox(double width, double height) {
            this.left = 0;
            this.bottom = 0;
            this.top = bottom + height;
            this.right = left + width;
        }



        /// <summary>
        /// The arguments go in the order left, right, top, bottom, and they are stored without any
        /// check.
        /// </summary>
        public BoundingBox(double l, double r, double t, double b) {
            left = l;
            right = r;
            top = t;
            bottom = b;
        }

        public void IncorporatePoint(Point3d p) {
            IncorporatePoint(p.x, p.y);
        }

        /// <summary>
        /// Each coordinate is offered to both edges of its axis, so the box widens on whichever
        /// side needs it.
        /// </summary>
        public void IncorporatePoint(double x, double y) {
            ExtendLeft(x);
            ExtendRight(x);
            ExtendTop(y);
            ExtendBottom(y);
        }
        /// <summary>
        /// A null box is ignored. An empty box changes nothing, because its infinities never win a
        /// comparison.
        /// </summary>
        public void IncorporateBoundingBox(BoundingBox boundingBox) {
            if (boundingBox != null) {
                ExtendLeft(boundingBox.left);
                ExtendRight(boundingBox.right);
                ExtendTop(boundingBox.top);
                ExtendBottom(boundingBox.bottom);
            }
        }
        /// <summary>
        /// The left and bottom edges come from min, and the right and top edges come from max.
        /// </summary>
        public void IncorporateBoundingBox(Point3d min, Point3d max) {
            this.ExtendLeft(min.x);
            this.ExtendRight(max.x);
            this.ExtendTop(max.y);
            this.ExtendBottom(min.y);
        }
        public void ExtendRight(double newRight) {
            if (newRight > right) right = newRight;
        }
        public void ExtendLeft(double newLeft) {
            if (newLeft < left) left = newLeft;
        }
        public void ExtendTop(double newTop) {
            if (newTop > top) top = newTop;
        }
        public void ExtendBottom(double newBottom) {
            if (newBottom < bottom) bottom = newBottom;
        }

        /// <summary>
        /// A negative d shrinks the box. Grow(1) on left 0, right 10, top 4, bottom 0 gives -1, 11,
        /// 5, -1.
        /// </summary>
        public void Grow(double d) {
            left = left - d;
            right = right + d;
            top = top + d;
            bottom = bottom - d;
        }
        public void Translate(double dx, double dy) {
            left = left + dx;
            right = right + dx;
            top = top + dy;
            bottom = bottom + dy;
        }

        /// <summary>
        /// Scales about the origin rather than the center, so (2..4) scaled by 2 becomes (4..8).
        /// </summary>
        public void Scale(double scaleFactor) {
            left = left * scaleFactor;
            right = right * scaleFactor;
            top = top * scaleFactor;
            bottom = bottom * scaleFactor;
        }

        /// <summary>
        /// Edges are inclusive, so a point lying on the border counts as inside.
        /// </summary>
        public virtual bool Contains(double x, double y) {
            if ((x >= left && x <= right) && (y >= bottom && y <= top)) return true;
            return false;
        }

        /// <summary>
        /// The comparisons are strict, so boxes that only share an edge or a corner do not
        /// intersect.
        /// </summary>
        public bool Intersects(BoundingBox box) {
            return (left < box.Right) && (bottom < box.Top) &&
                   (right > box.Left) && (top > box.Bottom);
        }

        public override string ToString() {
            return base.ToString() + " left " + left + " right " + right + " top " + top + " bottom " + bottom;
        }

        /// <summary>
        /// Bottom becomes the rectangle's Y, with height extending toward larger y. The casts to
        /// float can lose precision.
        /// </summary>
        public SD.RectangleF AsRectangleF {
            get {
                return new SD.RectangleF((float)Left, (float)Bottom, (float)Width, (float)Height);
            }
        }
    }
}
