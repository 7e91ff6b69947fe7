using System.ComponentModel;
using System.Drawing;

namespace CALSARIX.Draw.Editor.Facade
{
    /// <summary>
    /// A RoundedRectangle is defined by two opposing bottom corners (i.e., Cartesian coordinates
    /// specifying the <i>x</i> and <i>y</i> position of the preset bottom corners)
    /// and an <i>x</i> and <i>y</i> position of the point in the rectangle that defines the roundedness.
    /// A rectangle can be specified by its coordinate vertices in differing orders and the apiRectangle
    /// function will still produce the expected rectangle.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Always)]
    public class ApiRoundedRectangle : ApiGraphicsShape
    {
        #region Constructors

        internal ApiRoundedRectangle(CALSARIX.Draw.Chemistry.GraphicsRoundedRectangle rect) : base(rect)
        {
            // Coming from ApiObjectFactory.
        }

        /// <summary>
        /// Creates a new ApiRoundedRectangle object.
        /// </summary>
        public ApiRoundedRectangle() : this(new CALSARIX.Draw.Chemistry.GraphicsRoundedRectangle())
        {
        }

        #endregion

        /// <summary>
        /// Coords of the Bounding box
        /// </summary>
        public System.Drawing.PointF[] Coords
        {
            get
            {
                // The getter returns null for anything other than a GraphicsRoundedRectangle.
                CALSARIX.Draw.Chemistry.GraphicsRoundedRectangle rect =
                    _chemgraphicobject as CALSARIX.Draw.Chemistry.GraphicsRoundedRectangle;
                System.Drawing.PointF[] points = null;
                if (rect != null)
                {
                    CALSARIX.Draw.Utils.Point3d[] co = rect.Coords;
                    points = new System.Drawing.PointF[co.Length];
                    for (int i = 0; i < co.Length; i++)
                    {
                        points[i] = new
                          System.Drawing.PointF(
                          (float)co[i].x, (float)co[i].y);
                    }
                }
                return points;
            }
            set
            {
                // A null value throws NullReferenceException here, unlike the polygon and spline
                // setters.
                CALSARIX.Draw.Utils.Point3d[] co =
                  new CALSARIX.Draw.Utils.Point3d[value.Length];
                for (int i = 0; i < value.Length; i++)
                {
                    co[i] = new CALSARIX.Draw.Utils.Point3d(value[i]);
                }
                // Assignment is ignored silently when the type does not match.
                CALSARIX.Draw.Chemistry.GraphicsRoundedRectangle rect =
                    _chemgraphicobject as CALSARIX.Draw.Chemistry.GraphicsRoundedRectangle;
                if (rect != null)
                {
                    rect.Coords = co;
                }
            }
        }

        /// <summary>
        /// Gets/Sets the point that defines the roundedness of the corners
        /// </summary>
        public System.Drawing.PointF RoundedRectCoords
        {
            get
            {
                CALSARIX.Draw.Chemistry.GraphicsRoundedRectangle rect =
                    _chemgraphicobject as CALSARIX.Draw.Chemistry.GraphicsRoundedRectangle;
                // PointF is a value type, so a wrong type is reported as PointF.Empty and not as
                // null.
                if (rect != null)
                {
                    // Z is dropped; x and y are narrowed to float.
                    CALSARIX.Draw.Utils.Point3d p = rect.RoundedRectCurve;
                    return new PointF((float)p.x, (float)p.y);
                }
                return PointF.Empty;
            }
            set
            {
                // The point is built before the type check, so a mismatched wrapper simply
                // discards it.
                CALSARIX.Draw.Utils.Point3d p =
                    new CALSARIX.Draw.Utils.Point3d(value);
                CALSARIX.Draw.Chemistry.GraphicsRoundedRectangle rect =
                    _chemgraphicobject as CALSARIX.Draw.Chemistry.GraphicsRoundedRectangle;
                if (rect != null)
                {
                    rect.RoundedRectCurve = p;
                }
            }
        }
    }
}
