using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;

namespace CALSARIX.Draw.Editor.Facade
{
    /// <summary>
    /// Base class for GraphicsObjects
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Always)]
    public class ApiGraphicsObject : ApiObject
    {
        #region Constructors

        /// <summary>
        /// Constructor of the graphical object
        /// </summary>
        /// <param name="chemgraphicobject">C# object</param>
        public ApiGraphicsObject(object chemgraphicobject)
          : base(chemgraphicobject)
        {
        }

        #endregion

        /// <summary>
        /// Gets/Sets the color of the default Pen
        /// </summary>
        public System.Drawing.Color PenColor
        {
            get
            {
                return _chemgraphicobject.PenColor;
            }
            set
            {
                _chemgraphicobject.PenColor = value;
            }
        }

        /// <summary>
        /// Gets/Sets the intended ZLayer for the object to be displayed in
        /// </summary>
        public int ZLayer
        {
            get
            {
                return _chemgraphicobject.ZLayer;
            }
            set
            {
                _chemgraphicobject.ZLayer = value;
            }
        }

        /// <summary>
        /// Gets/Sets width of the default Pen
        /// </summary>
        public byte PenWidth
        {
            get
            {
                return _chemgraphicobject.PenWidth;
            }
            set
            {
                _chemgraphicobject.PenWidth = value;
            }
        }

        /// <summary>
        /// Gets/Sets pen style of the default Pen
        /// </summary>
        public DashStyle PenStyle
        {
            get
            {
                return _chemgraphicobject.PenStyle;
            }
            set
            {
                _chemgraphicobject.PenStyle = value;
            }
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        internal PointF[] _CropCoords
        {
            get
            {
                // A null crop rect still yields two points, both at the origin, never null.
                CALSARIX.Draw.ChemGraphicsObject.SkRect r =
                    _chemgraphicobject.CropCoords;
                PointF[] c = new PointF[2];
                if (r != null)
                {
                    c[0].X = (float)r.leftx;
                    c[0].Y = (float)r.topy;

                    c[1].X = (float)r.rightx;
                    c[1].Y = (float)r.bottomy;
                }
                return c;
            }
            set
            {
                // Each value is truncated to short, so fractions are lost and values beyond short
                // range wrap; for example, 12.9 becomes 12.
                CALSARIX.Draw.ChemGraphicsObject.SkRect r =
                    new CALSARIX.Draw.ChemGraphicsObject.SkRect(
                        (short)value[0].X, (short)value[0].Y,
                        (short)value[1].X, (short)value[1].Y);
                // At least two points are needed; a shorter array throws IndexOutOfRangeException
                // before anything is stored.
                _chemgraphicobject.CropCoords = r;
            }
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        internal bool _Smoothed
        {
            get
            {
                // Only GraphicsObject instances that report IsSmoothable hold a smoothed flag; the
                // others read as false.
                CALSARIX.Draw.Chemistry.GraphicsObject go =
                    _chemgraphicobject as CALSARIX.Draw.Chemistry.GraphicsObject;
                return (go != null &&
                    go.IsSmoothable &&
                    ((_chemgraphicobject as CALSARIX.Draw.Chemistry.GraphicsObject).Poly_Smoothed));
            }
            set
            {
                CALSARIX.Draw.Chemistry.GraphicsObject go =
                    _chemgraphicobject as CALSARIX.Draw.Chemistry.GraphicsObject;
                // Setting is ignored without error when the object cannot be smoothed, so reading
                // it back may not return the value just set.
                if (go != null && go.IsSmoothable)
                    (_chemgraphicobject as CALSARIX.Draw.Chemistry.GraphicsObject).Poly_Smoothed =
                        value;
            }
        }

        /// <summary>List of available Fill Styles</summary> 
        public enum FillStyles
        {
            /// <summary>
            /// No fill
            /// </summary>
            NONE = 0,
            /// <summary>
            /// Solid Fill
            /// </summary>
            SOLID = 1,
            /// <summary>
            /// Backword diagonal
            /// </summary>
            BDIAG = 2,
            /// <summary>
            /// Cross 
            /// </summary>
            CROSS = 3,
            /// <summary>
            /// Diagonal cross
            /// </summary>
            DIAGCROSS = 4,
            /// <summary>
            /// Forward diagonal
            /// </summary>
            FDIAG = 5,
            /// <summary>
            /// Horizontal 
            /// </summary>
            HORZ = 6,
            /// <summary>
            /// Vertical
            /// </summary>
            VERT = 7
        }
    }
}
