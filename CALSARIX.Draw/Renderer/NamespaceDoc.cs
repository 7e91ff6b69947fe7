namespace CALSARIX.Draw.Renderer
{
	/// <summary>
	///  This namespace holds the interface and base classes that are used for
	///  the core rendering functions.	
	/// </summary>
	internal sealed class NamespaceDoc
	{}
}
