/*
 * Declares an empty, sealed, internal class in this namespace, with no members.
 */
namespace CALSARIX.Draw.Editor.EditorControl.StructureResolver
{
    internal sealed class NamespaceDoc
    {
    }
}
