/*
 * Declares an empty sealed internal class with no members or behavior.
 */
namespace CALSARIX.Draw.Chemistry
{
    internal sealed class NamespaceDoc
    {
    }
}
