/*
 * Pairs a menu item with a MenuPopup method shaped like an EventHandler, so the method can be
 * hooked to menu events.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;

namespace CALSARIX.Draw.Interfaces
{
    [EditorBrowsable (EditorBrowsableState.Never)]
    public interface IMenuPopupListener
	{
        ToolStripMenuItem MenuItem
		{
            get;
            set;
		}

        void MenuPopup(object sender, EventArgs e);
    }
}
