/*
 * Contract for objects that paint a menu item onto a popup menu host.
 */
using System.Drawing;
using System.Windows.Forms;
using TD.SandBar;

namespace CALSARIX.Draw.Editor.Gui {
	public interface IOwnerDraw {
		void DrawMenuItem(Graphics graphics, 
			IPopupMenuHost host, 
			int marginWidth, 
			DrawItemState state, 
			bool drawSpecial);
	}
}
