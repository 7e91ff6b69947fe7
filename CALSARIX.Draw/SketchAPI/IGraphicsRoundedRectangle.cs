/*
 * Declares a sketch rounded rectangle with background and foreground colours and a pen width, plus
 * rectangle bounds.
 */
using System.Drawing;
using System.Drawing.Drawing2D;

namespace CALSARIX.Draw.SketchAPI
{
    public interface IGraphicsRoundedRectangle : ISketchContent, ISketchRectangularContent
    {
        Color BackgroundColor { get; set; }
        Color ForegroundColor { get; set; }
        int PenWidth { get; set; }
    }
}
