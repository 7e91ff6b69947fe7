/*
 * Receives install and uninstall notices for both canvas listeners and canvas-object listeners,
 * and each call passes the listener concerned.
 */
using System.ComponentModel;

namespace CALSARIX.Draw.Rendering
{
	[EditorBrowsable(EditorBrowsableState.Never)]
	public interface IInstallListener
	{
		void CanvasListenerInstalled(ICanvasListener listener);
		void CanvasObjectListenerInstalled(ICanvasObjectListener listener);

		void CanvasListenerUninstalled(ICanvasListener listener);
		void CanvasObjectListenerUninstalled(ICanvasObjectListener listener);

	}
}
