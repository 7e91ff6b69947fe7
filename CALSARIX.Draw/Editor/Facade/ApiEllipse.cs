/*
 * Wraps a drawing-model ellipse so callers can read and write its two bounding-box corners as
 * System.Drawing points, while the shape base supplies fill, pen and crop settings. Coords
 * converts the model's 3D points to PointF and back, and it acts only when the wrapped object
 * really is a GraphicsEllipse.
 */
using System.ComponentModel;
using System.Drawing;

namespace CALSARIX.Draw.Editor.Facade
{
    /// <summary>
    /// Ellipses are defined by a pair of coordinates that define a bounding
    /// box - as in apiLine
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Always)]
    public class ApiEllipse : ApiGraphicsShape
    {
        #region Constructors

        /// <summary>
        /// ApiObjectFactory.GetAPIObject wraps an existing model ellipse here, and the public
        /// constructor chains here with a fresh one.
        /// </summary>
        internal ApiEllipse(CALSARIX.Draw.Chemistry.GraphicsEllipse ellipse) : base(ellipse)
        {
            // Coming from ApiObjectFactory.
        }

        /// <summary>
        /// Creates a new ApiEllipse object.
        /// </summary>
        public ApiEllipse() : this(new CALSARIX.Draw.Chemistry.GraphicsEllipse())
        {
        }

        #endregion

        /// <summary>
        /// Coords of the Ellipse bounding box
        /// </summary>
        public System.Drawing.PointF[] Coords
        {
            get
            {
                CALSARIX.Draw.Chemistry.GraphicsEllipse ell =
                    _chemgraphicobject as CALSARIX.Draw.Chemistry.GraphicsEllipse;
                System.Drawing.PointF[] points = null;
                // If the wrapped object is not a GraphicsEllipse, the getter returns null rather
                // than an empty array.
                if (ell != null)
                {
                    CALSARIX.Draw.Utils.Point3d[] co = ell.Coords;
                    points = new System.Drawing.PointF[co.Length];
                    for (int i = 0; i < co.Length; i++)
                    {
                        // Only x and y are kept and z is dropped, so a model point (12.5, 3.25, 1)
                        // reads as (12.5f, 3.25f).
                        points[i] = new System.Drawing.PointF((float)co[i].x, (float)co[i].y);
                    }
                }
                return points;
            }
            set
            {
                CALSARIX.Draw.Utils.Point3d[] co =
                  new CALSARIX.Draw.Utils.Point3d[value.Length];
                // CreateNewEllipse passes exactly two corners, so two model points result.
                for (int i = 0; i < value.Length; i++)
                {
                    co[i] = new CALSARIX.Draw.Utils.Point3d(value[i]);
                }

                CALSARIX.Draw.Chemistry.GraphicsEllipse ell =
                    _chemgraphicobject as CALSARIX.Draw.Chemistry.GraphicsEllipse;
                if (ell != null)
                {
                    // The model receives a newly built array, so later edits to the caller's
                    // PointF array do not reach it.
                    ell.Coords = co;
                }
            }
        }
    }
}
