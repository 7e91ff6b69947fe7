/*
 * Declares what every sketch item exposes: its sketch, a settable origin and its bounding
 * rectangle. A second, hidden interface adds a rectangle and a size for box-shaped items.
 */
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;

namespace CALSARIX.Draw.SketchAPI
{
    public interface ISketchContent
    {
        ISketch Sketch { get; }
        PointF Origin { get; set; }
        RectangleF ObjectRectangle { get; }
    }

    /// <summary>
    /// Because this interface stands apart, types such as IFragment list it next to ISketchContent.
    /// </summary>
    [EditorBrowsable( EditorBrowsableState.Never )]
    public interface ISketchRectangularContent  //do no make it derived from ISketchContent
    {
        [EditorBrowsable( EditorBrowsableState.Never )]
        RectangleF Rectangle
        {
            [EditorBrowsable( EditorBrowsableState.Never )]
            get;
        }

        [EditorBrowsable( EditorBrowsableState.Never )]
        SizeF Size
        {
            [EditorBrowsable( EditorBrowsableState.Never )]
            get;
        }
    }
}
