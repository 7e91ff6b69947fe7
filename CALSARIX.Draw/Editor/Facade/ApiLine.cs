/*
 * Exposes a drawing-model straight line as its end points in System.Drawing coordinates, plus the
 * spacing of its arrow shaft. The arrow direction, style and head size come from the generic line
 * base. Coords converts between the model's 3D points and PointF in both directions and does
 * nothing when the wrapped object is not a GraphicsLine. ArrowShaftSpace reads or replaces only
 * the val member of the model's size value.
 */
using System.ComponentModel;
using System.Drawing;

namespace CALSARIX.Draw.Editor.Facade
{
    /// <summary>
    /// A Line is defined by the coordinates of its two end points.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Always)]
    public class ApiLine : ApiGenericLine
    {
        #region Constructors

        /// <summary>
        /// ApiObjectFactory.GetAPIObject reaches this constructor, and CreateNewLine then assigns
        /// the two end points through Coords.
        /// </summary>
        internal ApiLine(CALSARIX.Draw.Chemistry.GraphicsLine line)
          : base(line)
        {
            // Coming from ApiObjectFactory.
        }

        /// <summary>
        /// Creates a new ApiLine object.
        /// </summary>
        public ApiLine()
          : this(new CALSARIX.Draw.Chemistry.GraphicsLine())
        {
        }

        #endregion


        /// <summary>
        /// Coords of the Line 
        /// </summary>
        public System.Drawing.PointF[] Coords
        {
            get
            {
                CALSARIX.Draw.Chemistry.GraphicsLine l =
                    _chemgraphicobject as CALSARIX.Draw.Chemistry.GraphicsLine;
                System.Drawing.PointF[] points = null;
                // Null is returned, not an empty array, when the wrapped object is not a
                // GraphicsLine.
                if (l != null)
                {
                    CALSARIX.Draw.Utils.Point3d[] co = l.Coords;
                    points = new System.Drawing.PointF[co.Length];
                    for (int i = 0; i < co.Length; i++)
                    {
                        // The double x and y narrow to float and z is discarded.
                        points[i] = new
                          System.Drawing.PointF(
                          (float)co[i].x, (float)co[i].y);
                    }
                }
                return points;
            }
            set
            {
                CALSARIX.Draw.Utils.Point3d[] co =
                  new CALSARIX.Draw.Utils.Point3d[value.Length];
                // The array length is kept as given, so CreateNewLine's two points become two
                // model points.
                for (int i = 0; i < value.Length; i++)
                {
                    co[i] = new CALSARIX.Draw.Utils.Point3d(value[i]);
                }

                CALSARIX.Draw.Chemistry.GraphicsLine l =
                    _chemgraphicobject as CALSARIX.Draw.Chemistry.GraphicsLine;
                if (l != null)
                {
                    l.Coords = co;
                }
            }
        }

        /// <summary>
        /// Gets/sets the Arrow shaft space
        /// </summary>
        public double ArrowShaftSpace
        {
            get
            {
                return _chemgraphicobject.ArrowShaftSpace.val;
            }
            set
            {
                // The size value is read, changed in val only, and assigned back whole, so its
                // other members keep their current values.
                CALSARIX.Draw.ChemGraphicsObject.SizeStruct s = _chemgraphicobject.ArrowShaftSpace;
                s.val = value;
                _chemgraphicobject.ArrowShaftSpace = s;
            }
        }
    }
}
