/*
 * A tray-icon class whose constructor and Hide method both do nothing, holding no state.
 */
using System.ComponentModel;
using System.Resources;
using System.Windows.Forms;
using CALSARIX.Draw.Foundation;
using CALSARIX.Draw.Utils;

namespace CALSARIX.Draw.Editor
{
	public class DrawSystemTrayIcon
	{
		#region Constructor

		public DrawSystemTrayIcon()
		{
		}

		public void Hide()
		{
		}
		#endregion
	}
}
