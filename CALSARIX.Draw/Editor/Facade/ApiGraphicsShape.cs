using System.ComponentModel;
using System.Drawing;

namespace CALSARIX.Draw.Editor.Facade
{
    /// <summary>
    /// Base for the closed shapes (ellipse, rectangles, polygon) that add fill and crop on top of
    /// the pen settings.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Always)]
    public class ApiGraphicsShape : ApiGraphicsObject
    {
        /// <summary>
        /// Constructor of the graphical shape
        /// </summary>
        /// <param name="chemgraphicobject">C# object</param>
        public ApiGraphicsShape(object chemgraphicobject)
          : base(chemgraphicobject)
        {
        }

        /// <summary>
        /// Fill Color of the Shape
        /// </summary>
        public System.Drawing.Color FillColor
        {
            get
            {
                return _chemgraphicobject.FillColor;
            }
            set
            {
                _chemgraphicobject.FillColor = value;
            }
        }

        /// <summary>
        /// Gets/Sets the FillStyle for the shape
        /// </summary>
        public FillStyles FillStyle
        {
            get
            {
                // The cast keeps the numeric value, so both FillStyles enums must keep the same
                // numbering.
                return (FillStyles)_chemgraphicobject.FillStyle;
            }
            set
            {
                // The cast does not check the range; a value outside the enum is passed through
                // unchanged.
                _chemgraphicobject.FillStyle = (CALSARIX.Draw.ChemGraphicsObject.FillStyles)value;
            }
        }

        /// <summary>
        /// Gets/Set the Transparent Property
        /// </summary>
        public bool Transparent
        {
            get
            {
                return _chemgraphicobject.Transparent;
            }
            set
            {
                _chemgraphicobject.Transparent = value;
            }
        }

        /// <summary>
        /// Gets/Set the Crop coordinates of the Shape
        /// </summary>
        public System.Drawing.PointF[] CropCoords
        {
            get
            {
                // This goes through the internal helper, which truncates the values to short when
                // they are set.
                return _CropCoords;
            }
            set
            {
                _CropCoords = value;
            }
        }
    }
}
