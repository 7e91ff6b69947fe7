/*
 * A bond tool fixed to the triple bond type: the constructor passes Bond.BondTypeEnum.TRIPLE to
 * BondTool along with the editor and widget, and all behavior comes from there.
 */
using System.ComponentModel;
using System.Windows.Forms;

using CALSARIX.Draw.Chemistry;
using CALSARIX.Draw.Gui;
using CALSARIX.Draw.Nodes;
using CALSARIX.Draw.Rendering;
using CALSARIX.Draw.Modules;
using CALSARIX.Draw.Modules.Editor.Actions;

namespace CALSARIX.Draw.Modules.Editor.Tools
{
	/// <summary>
	/// Summary description for TripleBondTool.
	/// </summary>
	[EditorBrowsable(EditorBrowsableState.Never)]
	public class TripleBondTool : BondTool
	{
		public TripleBondTool(GenericEditorModule editor, Widget w)
			: base(Bond.BondTypeEnum.TRIPLE, editor, w)
		{
		}
	}
}
