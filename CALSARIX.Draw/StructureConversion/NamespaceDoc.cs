/*
 * Declares an empty, internal, sealed class with no members in this namespace.
 */
namespace CALSARIX.Draw.StructureConversion
{
    internal sealed class NamespaceDoc
    {
    }
}
