using CALSARIX.Draw.StructureResolver.Interfaces;
using CALSARIX.Draw.StructureResolver;

namespace CALSARIX.Draw.Interfaces
{
    #region NamespaceDoc
    /// <summary>
    /// A <see cref="NamespaceDoc"/> can be used to add remarks to a namespace because no file “namespace.cs” can exist
    /// and a partial namespace declaration is not possible.
    /// </summary>
    /// <example>
    /// Simple example demonstrating XML comments for a namespace
    /// <code>
    /// namespace MyCompany.StructureResolver
    /// {
    ///   internal sealed class NamespaceDoc
    ///   {}
    /// }
    /// </code>
    /// </example>
    #endregion NamespaceDoc
}
