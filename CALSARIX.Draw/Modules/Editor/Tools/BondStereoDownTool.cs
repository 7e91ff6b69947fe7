using CALSARIX.Draw.Gui;
using CALSARIX.Draw.Chemistry;
using CALSARIX.Draw.Rendering;
using CALSARIX.Draw.Modules.Editor;

using EditorModule = CALSARIX.Draw.Modules.Editor.GenericEditorModule;
using System.ComponentModel;

namespace CALSARIX.Draw.Modules.Editor.Tools
{
	/// <c>BondStereoDownTool</c> is a tool that is used to modify the bonds between
	/// two atoms (or one atom and itself).
	[EditorBrowsable(EditorBrowsableState.Never)]
	public class BondStereoDownTool:BondTool
	{
		/// <summary>
		/// Draws a single bond with a down wedge, without the alternate flag.
		/// </summary>
		public BondStereoDownTool(EditorModule editor, Widget w):base(editor, w)
		{
			BondOrder = Bond.BondTypeEnum.SINGLE;
			BondStereo = Bond.StereoBondTypeEnum.DOWN;
		}
	}
}
