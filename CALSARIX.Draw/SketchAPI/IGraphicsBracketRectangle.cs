/*
 * Declares a bracket shape in a sketch, with pen colour, width and dash style, arm length and a
 * curved flag.
 */
using System.Drawing;
using System.Drawing.Drawing2D;

namespace CALSARIX.Draw.SketchAPI
{
    public interface IGraphicsBracketRectangle : ISketchContent
    {
        Color PenColor { get; set; }
        int PenWidth { get; set; }
        DashStyle PenStyle { get; set; }
        double ArmsLength { get; set; }
        bool Curved { get; set; }
    }
}
