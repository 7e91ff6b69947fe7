/*
 * Declares an empty sealed class in this namespace; it has no members.
 */
namespace CALSARIX.Draw.HeadlessRenderer {
    sealed class NamespaceDoc {
    }
}
