/*
 * Declares a popup menu that is cleared, filled with items and separators, and then shown over a
 * control at given coordinates.
 */
using System.ComponentModel;
using System.Windows.Forms;

namespace CALSARIX.Draw.Interfaces
{
    [EditorBrowsable(EditorBrowsableState.Never)]
    public interface IPopupMenu
    {
        void ClearPopup();

        void AddPopupMenuItem(Component item, string propertyName, bool isSubTitle, bool isTitle);

        void DisplayPopup(Control c, int xcoord, int ycoord);

        void AddSeparatorToPopup();
    }
}
