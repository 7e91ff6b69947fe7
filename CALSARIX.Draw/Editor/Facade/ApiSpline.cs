/*
 * Exposes a drawing-model spline through its point list and a smoothing flag, and inherits arrow,
 * pen and crop properties through the cropped generic line. Polypoints converts between the
 * model's 3D points and PointF in both directions. Null input and a wrapped object that is not a
 * GraphicsSpline both leave the model untouched.
 */
using System.ComponentModel;
using System.Drawing;

namespace CALSARIX.Draw.Editor.Facade
{
    /// <summary>
    /// The inherited CropCoords setter casts each coordinate to short, so a crop corner of (10.7,
    /// 2.9) is stored as (10, 2).
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Always)]
    public class ApiSpline : ApiCroppedGenericLine
    {
        #region Constructors

        /// <summary>
        /// ApiObjectFactory.GetAPIObject uses this constructor, and CreateNewSpline then assigns
        /// its params array to Polypoints.
        /// </summary>
        internal ApiSpline(CALSARIX.Draw.Chemistry.GraphicsSpline spline)
          : base(spline)
        {
            // Coming from ApiObjectFactory.
        }

        /// <summary>
        /// Creates a new ApiSpline object.
        /// </summary>
        public ApiSpline() : this(new CALSARIX.Draw.Chemistry.GraphicsSpline())
        {
        }

        #endregion

        /// <summary>
        /// Gets/Sets points of the spline
        /// </summary>
        public System.Drawing.PointF[] Polypoints
        {
            get
            {
                CALSARIX.Draw.Chemistry.GraphicsSpline sp =
                    _chemgraphicobject as CALSARIX.Draw.Chemistry.GraphicsSpline;
                System.Drawing.PointF[] points = null;
                // Returns null, not an empty array, when the model object is not a GraphicsSpline.
                if (sp != null)
                {
                    CALSARIX.Draw.Utils.Point3d[] co = sp.PolyPoints;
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
                // A null value is ignored, so the existing points stay in place.
                if (value != null)
                {
                    CALSARIX.Draw.Utils.Point3d[] co =
                      new CALSARIX.Draw.Utils.Point3d[value.Length];
                    for (int i = 0; i < value.Length; i++)
                    {
                        co[i] = new CALSARIX.Draw.Utils.Point3d(value[i]);
                    }

                    CALSARIX.Draw.Chemistry.GraphicsSpline sp =
                        _chemgraphicobject as CALSARIX.Draw.Chemistry.GraphicsSpline;
                    if (sp != null)
                    {
                        sp.PolyPoints = co;
                    }
                }
            }
        }

        /// <summary>
        /// Gets/Sets the Smoothed attribute of the Spline
        /// </summary>
        public bool Smoothed
        {
            get
            {
                // Reads true only when the model is smoothable and its Poly_Smoothed flag is set.
                return _Smoothed;
            }
            set
            {
                // The write has no effect on non-smoothable model objects.
                _Smoothed = value;
            }
        }
    }
}
