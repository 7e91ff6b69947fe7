using CALSARIX.Draw.Gui;
using CALSARIX.Draw.Chemistry;
using CALSARIX.Draw.Rendering;

using EditorModule = CALSARIX.Draw.Modules.Editor.GenericEditorModule;
using System.ComponentModel;

namespace CALSARIX.Draw.Modules.Editor.Tools
{
	/// <c>BondStereoDoubleEitherTool</c> is a tool that is used to modify the bonds between
	/// two atoms (or one atom and itself).
	[EditorBrowsable(EditorBrowsableState.Never)]
	public class BondStereoDoubleEitherTool:BondTool
	{
		/// <summary>
		/// Draws a double bond with unspecified stereo, the form used for either double bonds.
		/// </summary>
		public BondStereoDoubleEitherTool(EditorModule editor, Widget w):base(editor, w)
		{
			BondOrder = Bond.BondTypeEnum.DOUBLE;
			BondStereo = Bond.StereoBondTypeEnum.DOUBLE_EITHER;
		}
	}
}
