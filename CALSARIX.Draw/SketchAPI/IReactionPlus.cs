/*
 * Declares a reaction plus sign whose font size is given in decipoints, which are tenths of a
 * point.
 */
namespace CALSARIX.Draw.SketchAPI
{
    public interface IReactionPlus : ISketchContent
    {
        int FontSizeInDecipoints { get; set; }
    }
}
