/*
 * Presets the inherited BondTool's order and stereo at construction; all drawing behaviour comes
 * from BondTool itself.
 */
using CALSARIX.Draw.Gui;
using CALSARIX.Draw.Chemistry;
using CALSARIX.Draw.Rendering;

using EditorModule = CALSARIX.Draw.Modules.Editor.GenericEditorModule;
using System.ComponentModel;

namespace CALSARIX.Draw.Modules.Editor.Tools
{
	/// <summary>
	/// Draws a single bond with an up wedge.
	/// </summary>
	[EditorBrowsable(EditorBrowsableState.Never)]
	public class BondStereoUpTool:BondTool
	{
		public BondStereoUpTool(EditorModule editor, Widget w):base(editor, w)
		{
			BondOrder = Bond.BondTypeEnum.SINGLE;
			// BondAlternate is not set here, which is the only difference from
			// BondStereoAlternateUpTool.
			BondStereo = Bond.StereoBondTypeEnum.UP;
		}
	}
}
