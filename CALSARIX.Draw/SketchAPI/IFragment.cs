/*
 * Declares a sketch fragment that reports whether it is a reactant or a product and gives its
 * ChimeString.
 */
using CALSARIX.Draw.Chemistry;

namespace CALSARIX.Draw.SketchAPI
{
    public interface IFragment : ISketchContent, ISketchRectangularContent
    {
        bool IsReactant();
        bool IsProduct();

        string ChimeString { get; }
    }
}
