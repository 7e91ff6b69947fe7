#region Using directives

using CALSARIX.Draw.Rendering;
using CALSARIX.Draw.Renderer.Preferences;
using CALSARIX.Draw.Interfaces;

#endregion Using directives

namespace CALSARIX.Draw.Interfaces
{
	/// <summary>
	/// MoleculeRendererHolder.
	/// </summary>
	public interface IMoleculeRendererHolder
	{
		/// <summary>
		/// Get for the Renderer.
		/// </summary>
		MoleculeRenderer Renderer { get; }
	}
}
