using System.ComponentModel;

namespace CALSARIX.Draw.Editor.Facade
{
    /// <summary>
    /// A Rectangle is defined by two opposing bottom corners (i.e., Cartesian 
    /// coordinates specifying the <i>x</i> and <i>y</i> position of the preset bottom corners).
    /// A rectangle can be specified by its coordinate vertices in differing orders and the apiRectangle
    /// function will still produce the expected rectangle.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Always)]
    public class ApiRectangle : ApiGraphicsShape
    {
        #region Constructors

        internal ApiRectangle(CALSARIX.Draw.Chemistry.GraphicsRectangle rect) : base(rect)
        {
            // Coming from ApiObjectFactory.
        }

        /// <summary>
        /// Creates a new ApirectAngle object.
        /// </summary>
        public ApiRectangle() : this(new CALSARIX.Draw.Chemistry.GraphicsRectangle())
        {
        }

        #endregion


        /// <summary>
        /// Coords of the Rectangle (Defined by opposing corners)
        /// </summary>
        public System.Drawing.PointF[] Coords
        {
            get
            {
                // The getter returns null when the object is not a GraphicsRectangle.
                CALSARIX.Draw.Chemistry.GraphicsRectangle rect =
                    _chemgraphicobject as CALSARIX.Draw.Chemistry.GraphicsRectangle;
                System.Drawing.PointF[] points = null;
                if (rect != null)
                {
                    CALSARIX.Draw.Utils.Point3d[] co = rect.Coords;
                    // The caller receives a copy, so its edits are only applied by assigning
                    // Coords again.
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
            // A null value throws; the setter passes no count check, so the factory's two corners
            // are what is expected.
            set
            {
                CALSARIX.Draw.Utils.Point3d[] co =
                  new CALSARIX.Draw.Utils.Point3d[value.Length];
                for (int i = 0; i < value.Length; i++)
                {
                    co[i] = new CALSARIX.Draw.Utils.Point3d(value[i]);
                }

                // A wrapper of another type accepts the value and drops it.
                CALSARIX.Draw.Chemistry.GraphicsRectangle rect =
                    _chemgraphicobject as CALSARIX.Draw.Chemistry.GraphicsRectangle;
                if (rect != null)
                {
                    rect.Coords = co;
                }
            }
        }
    }
}
