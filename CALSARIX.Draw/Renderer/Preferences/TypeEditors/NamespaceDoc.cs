namespace CALSARIX.Draw.Renderer.Preferences.TypeEditors 
{
	/// <summary>
	/// This namespace is populated to support the extensibility aspects of .NET
	/// </summary>
	internal sealed class NamespaceDoc {}
}
