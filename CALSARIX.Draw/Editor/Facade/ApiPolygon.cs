/*
 * Exposes a drawing-model polygon through its vertex list and a smoothing flag, on top of the
 * fill, pen and crop properties of the shape base. Polypoints converts the model's 3D points to
 * PointF and back, dropping z on read. On write, a null value leaves the model unchanged, and so
 * does a wrapped object that is not a GraphicsPolygon. Smoothed defers to the base _Smoothed
 * helper.
 */
using System.ComponentModel;

namespace CALSARIX.Draw.Editor.Facade
{
    [EditorBrowsable(EditorBrowsableState.Always)]
    public class ApiPolygon : ApiGraphicsShape
    {
        #region Constructors

        /// <summary>
        /// ApiObjectFactory.GetAPIObject uses this constructor, and CreateNewPolygon then assigns
        /// its params array through Polypoints.
        /// </summary>
        internal ApiPolygon(CALSARIX.Draw.Chemistry.GraphicsPolygon pg) : base(pg)
        {
            // Coming from ApiObjectFactory.
        }

        /// <summary>
        /// Creates a new ApiPolygon object.
        /// </summary>
        public ApiPolygon() : this(new CALSARIX.Draw.Chemistry.GraphicsPolygon())
        {
        }

        #endregion

        /// <summary>
        /// Gets/Set points of the polygon
        /// </summary>
        public System.Drawing.PointF[] Polypoints
        {
            get
            {
                CALSARIX.Draw.Chemistry.GraphicsPolygon pg =
                    _chemgraphicobject as CALSARIX.Draw.Chemistry.GraphicsPolygon;

                System.Drawing.PointF[] points = null;
                // A wrapped object that is not a GraphicsPolygon yields null instead of an empty
                // array.
                if (pg != null)
                {
                    CALSARIX.Draw.Utils.Point3d[] co = pg.PolyPoints;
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
                // A null array is ignored, so assigning null cannot clear the vertices. An empty
                // array passes through and stores zero points.
                if (value != null)
                {
                    CALSARIX.Draw.Utils.Point3d[] co =
                      new CALSARIX.Draw.Utils.Point3d[value.Length];
                    for (int i = 0; i < value.Length; i++)
                    {
                        co[i] = new CALSARIX.Draw.Utils.Point3d(value[i]);
                    }

                    CALSARIX.Draw.Chemistry.GraphicsPolygon pg =
                        _chemgraphicobject as CALSARIX.Draw.Chemistry.GraphicsPolygon;
                    if (pg != null)
                    {
                        pg.PolyPoints = co;
                    }
                }
            }
        }


        /// <summary>
        /// Gets/Sets the Smoothed Attribute of the Polygon
        /// </summary>
        public bool Smoothed
        {
            get
            {
                // Reads false unless the model is a GraphicsObject that reports IsSmoothable and
                // has Poly_Smoothed set.
                return _Smoothed;
            }
            set
            {
                // The write is dropped for objects that are not smoothable, so reading back may
                // not return the value just written.
                _Smoothed = value;
            }
        }
    }
}
