namespace CALSARIX.Draw.Interfaces {
	/// <summary>
	/// <p>This is the collection of the SET of interfaces that drive the process of dynamically loading in external 
	/// code (<see cref="CALSARIX.Draw.Chemistry.IO"/> sub-projects) and the <see cref="CALSARIX.Draw.Clipboard"/> libraries.</p>
	/// <p>The concepts being applied here are:</p>
	/// <ul>
	/// <li><see cref="CALSARIX.Draw.Interfaces.IDrawMacros"/> - ultimately allows you to call into the 
	/// <see cref="CALSARIX.Draw.Foundation.Chemistry.Application"/> framework to do whatever you want.
	/// </li>
	/// <li><see cref="CALSARIX.Draw.Interfaces.IService"/> - provides for a callback so that the loaded in code may play nice with user menus.
	/// </li>
	/// <li><see cref="CALSARIX.Draw.Interfaces.IDocumentTransformers"/> - is the namespace that <see cref="CALSARIX.Draw.Chemistry.IO"/> clients subclass from.
	/// This interface defines how to take generic molecular data and turn it into the proper CALSARIX structure tree.
	/// </li></ul>
	/// </summary>
	internal sealed class NamespaceDoc {
		/// <summary>EXTERNAL CTOR - DO NOT USE!</summary>
		public NamespaceDoc() {
		}
	}
}
