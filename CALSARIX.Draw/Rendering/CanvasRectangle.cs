using System.Drawing;
using CALSARIX.Draw.Utils;

#if UWP
using System.Graphics;
#else
using Point = System.Drawing.Point;
#endif

namespace CALSARIX.Draw.Rendering
{
    /// <summary>
    /// A container for a rectangle for a <see cref="Canvas"/>,
    /// in contrast to <see cref="CanvasRectangleMarker"/>
    /// that serves as a way to mark those objects.
    /// </summary>
    /// <seealso cref ="CanvasRoundedRectangle"/>
    /// <seealso cref ="CanvasOval"/>
    [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
    public class CanvasRectangle : CanvasPolygon
    {
        /// <summary>
        /// This will make a new rectangle with sides aligned to the cartesian coordinates.
        /// </summary>
        public CanvasRectangle (Point3d ptLeftBottom, Point3d ptRightTop,
            float angl, Color fill, Color outline)
            : this (ptLeftBottom.x, ptLeftBottom. y, ptRightTop.x, ptRightTop.y, fill, outline)
        {
        }

        /// <summary>
        /// This will make a new rectangle with sides aligned to the cartesian coordinates.
        /// </summary>
        public CanvasRectangle (double xa, double ya, double xb, double yb, Color fill, Color outline)
            :base (fill, outline)
        {
            Points = new Point3d[4];
            
            SetRectanglePoints (xa, ya, xb, yb);
        }

        /// <summary>
        /// This will make a new rectangle with sides aligned to the cartesian coordinates in 
        /// white color.
        /// </summary>
        public CanvasRectangle (double xa, double ya, double xb, double yb)
            : this (xa, ya, xb, yb, Color.White, Color.Black)
        {
        }

        public override void MakeOutline (){
            MakeOutline(Points);
        }

        public void SetRectanglePoints (double xa, double ya, double xb, double yb)
        {
            if (Points == null || Points.Length != 4) {
                Points = new Point3d[4];
            }
            
            if (xa > xb) {
                double x = xb;
                xb = xa;
                xa = x;
            }
            if (ya > yb) {
                double y = yb;
                yb = ya;
                ya = y;
            }
            
            Points [0] = new Point3d (xa, ya);
            Points [1] = new Point3d (xb, ya);
            Points [2] = new Point3d (xb, yb);
            Points [3] = new Point3d (xa, yb);
        }
    }

    /// <summary>
    /// Just a rectangle overlay designating certain object information.
    /// </summary>
    /// <seealso cref="CanvasObject.MarkerType"/>
    [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
    public class CanvasRectangleMarker : CanvasRectangle
    {
        private MarkerInfo _mi;

        public MarkerInfo PointMarkerInfo {
            get { return _mi; }
        }

        public class MarkerInfo
        {
            public CanvasObject _obj;
            public int _pntIndex;
            public MarkerType _type;

            public MarkerInfo (CanvasObject o, MarkerType type)
            {
                _type = type;
                _obj = o;
                _pntIndex = -1;
            }

            public MarkerInfo (CanvasObject o, int ind)
            {
                _obj = o;
                _type = _obj.getMarkerType4Point (ind);
                _pntIndex = ind;
            }
        }

        public static Point3d getPoint (MarkerInfo mi)
        {
            if (mi._pntIndex > -1) {
                return mi._obj.Points [mi._pntIndex];
            }

            switch (mi._type) {
            case MarkerType.MT_POINT:
                return mi._obj.Points [mi._pntIndex];

            case MarkerType.MT_CENTER:
                return mi._obj.BBox.Center;

            case MarkerType.MT_N:
                return new Point3d (mi._obj.BBox.Center.x, mi._obj.BBox.Bottom);

            case MarkerType.MT_NE:
                return new Point3d (mi._obj.BBox.Right, mi._obj.BBox.Bottom);

            case MarkerType.MT_NW:
                return new Point3d (mi._obj.BBox.Left, mi._obj.BBox.Bottom);

            case MarkerType.MT_E:
                return new Point3d (mi._obj.BBox.Right, mi._obj.BBox.Center.y);

            case MarkerType.MT_W:
                return new Point3d (mi._obj.BBox.Left, mi._obj.BBox.Center.y);

            case MarkerType.MT_S:
                return new Point3d (mi._obj.BBox.Center.x, mi._obj.BBox.Top);

            case MarkerType.MT_SE:
                return new Point3d (mi._obj.BBox.Right, mi._obj.BBox.Top);

            case MarkerType.MT_SW:
                return new Point3d (mi._obj.BBox.Left, mi._obj.BBox.Top);

            default:
                return null;
            }
        }

        public CanvasRectangleMarker (MarkerInfo mi, double x, double y, double halfSize, Color fill, Color outline)
            : base (x + halfSize, y + halfSize, x - halfSize, y - halfSize, fill, outline)
        {
            Selectable = false;
            _mi = mi;
        }

        public CanvasRectangleMarker (MarkerInfo mi, Point3d p, double halfSize, Color fill, Color outline)
            : this (mi, p.x, p.y, halfSize, fill, outline)
        {
        }

        public CanvasRectangleMarker (MarkerInfo mi, double halfSize, Color fill, Color outline)
            : this (mi, getPoint (mi), halfSize, fill, outline)
        {
        }
    }
}
