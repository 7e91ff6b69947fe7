/*
 * Declares a sketch text box with its text, colours, autowrap, alignment, formula mode and
 * transparency, taking its bounds from ISketchRectangularContent.
 */
using System.Drawing;
using System.Drawing.Drawing2D;
using CALSARIX.Draw.Chemistry;

namespace CALSARIX.Draw.SketchAPI
{
    public interface IGraphicsSketchText : ISketchContent, ISketchRectangularContent
    {
        string Text { get; set; }
        Color ForegroundColor { get; set; }
        Color BackgroundColor { get; set; }
        bool AutowrapAllowed { get; set; }
        TextAlignType TextAlign { get; set; }
        bool FormulaMode { get; set; }
        bool Transparent { get; set; }
    }
}
