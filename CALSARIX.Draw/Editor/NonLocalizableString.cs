/*
 * Holds the product name as one fixed string constant.
 */
namespace CALSARIX.Draw.Editor
{
    internal class NonLocalizableString
    {
        internal const string ProductName = "Velnorio Draw";
    }
}
