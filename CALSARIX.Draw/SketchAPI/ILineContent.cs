/*
 * Declares line geometry and styling: start and end points, arrow direction and style, and pen
 * colour and width; this interface doesn't extend ISketchContent.
 */
using System.Drawing;
using System.Drawing.Drawing2D;

namespace CALSARIX.Draw.SketchAPI
{
    public interface ILineContent
    {
        PointF Start { get; set; }
        PointF End { get; set; }
        ArrowDirType ArrowDir { get; set; }
        ArrowStyleType ArrowStyle { get; set; }
        Color PenColor { get; set; }
        int PenWidth { get; set; }
    }
}
