using CALSARIX.Draw.Gui;
using CALSARIX.Draw.Chemistry;
using CALSARIX.Draw.Rendering;

using EditorModule = CALSARIX.Draw.Modules.Editor.GenericEditorModule;
using System.ComponentModel;

namespace CALSARIX.Draw.Modules.Editor.Tools
{
	/// <c>BondStereoEitherTool</c> is a tool that is used to modify the bonds between
	/// two atoms (or one atom and itself).
	[EditorBrowsable(EditorBrowsableState.Never)]
	public class BondStereoEitherTool:BondTool
	{
		/// <summary>
		/// Draws a single bond with an either (unspecified wedge) stereo marking.
		/// </summary>
		public BondStereoEitherTool(EditorModule editor, Widget w):base(editor, w)
		{
			BondOrder = Bond.BondTypeEnum.SINGLE;
			BondStereo = Bond.StereoBondTypeEnum.EITHER;
		}
	}
}
