using CALSARIX.Draw.Gui;
using CALSARIX.Draw.Chemistry;
using CALSARIX.Draw.Rendering;

using EditorModule = CALSARIX.Draw.Modules.Editor.GenericEditorModule;
using System.ComponentModel;

namespace CALSARIX.Draw.Modules.Editor.Tools
{
	/// <c>BondStereoAlternateDownTool</c> is a tool that is used to modify the bonds between
	/// two atoms (or one atom and itself).
	[EditorBrowsable(EditorBrowsableState.Never)]
	public class BondStereoAlternateDownTool:BondTool
	{
		/// <summary>
		/// Same down wedge as BondStereoDownTool; it differs only in setting BondAlternate.
		/// </summary>
		public BondStereoAlternateDownTool(EditorModule editor, Widget w):base(editor, w)
		{
			BondOrder = Bond.BondTypeEnum.SINGLE;
			BondStereo = Bond.StereoBondTypeEnum.DOWN;
			BondAlternate = true;
		}
	}
}
