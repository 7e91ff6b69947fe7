using System.ComponentModel;

namespace CALSARIX.Draw.Rendering.WindowLessRichEdit
{
	/// <summary>
	/// The installer whose text boxes are formula hosts (CTxtWinHostF); it tells listeners when a
	/// box's formula mode changes.
	/// </summary>
	[EditorBrowsable(EditorBrowsableState.Never)]
	public class CInstallerWithFormula : CHostInstaller, IMyRichEditFactoryF
	{
		public event FormulaModeChangedHandler ModeChange;

		// The canvas paints its boxes itself (CanvasGraphicsSkText); the installer's own WM_PAINT
		// handling would fill the whole window grey and draw only the boxes.
		public CInstallerWithFormula() { this.FlagProcessWM_Paint = false; }

		protected override CTxtWinHost GenerateNewHost(int nHostBorder)
		{
			return new CTxtWinHostF(nHostBorder);
		}

		public void FireModeChange(CTxtWinHostF sender)
		{
			if (this.ModeChange != null) {
				this.ModeChange(sender);
			}
		}
	}
}
