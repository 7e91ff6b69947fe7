using CALSARIX.Draw.Gui;
using CALSARIX.Draw.Chemistry;
using CALSARIX.Draw.Rendering;

using EditorModule = CALSARIX.Draw.Modules.Editor.GenericEditorModule;
using System.ComponentModel;

namespace CALSARIX.Draw.Modules.Editor.Tools
{
	/// <c>BondStereoAlternateUpTool</c> is a tool that is used to modify the bonds between
	/// two atoms (or one atom and itself).
	[EditorBrowsable(EditorBrowsableState.Never)]
	public class BondStereoAlternateUpTool:BondTool
	{
		/// <summary>
		/// Same up wedge as BondStereoUpTool; it differs only in setting BondAlternate.
		/// </summary>
		public BondStereoAlternateUpTool(EditorModule editor, Widget w):base(editor, w)
		{
			BondOrder = Bond.BondTypeEnum.SINGLE;
			BondStereo = Bond.StereoBondTypeEnum.UP;
			BondAlternate = true;
		}
	}
}
