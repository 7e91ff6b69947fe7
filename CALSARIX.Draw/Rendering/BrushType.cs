/*
 * Declares a parameterless mouse-release callback and the kinds of brush fill, with None as 0.
 */
using System.Windows.Forms;

namespace CALSARIX.Draw.Rendering
{
	public delegate void AfterMouseReleaseEventHandler();

	public enum BrushType
	{
		None    = 0x0,
		Solid   = 0x1,
		Hatch   = 0x2,
	}

}
