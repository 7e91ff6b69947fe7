/*
 * Exposes a read-only flag telling whether a popup is visible, hidden from IntelliSense.
 */
using System.ComponentModel;

namespace CALSARIX.Draw.Interfaces
{
    [EditorBrowsable (EditorBrowsableState.Never)]
    public interface IGetPopupVisible
	{
        bool PopupVisible
		{
            get;
		}
	}
}
