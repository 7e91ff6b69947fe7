using System;
using System.ComponentModel;
using System.Windows.Forms;
using CALSARIX.Draw.Interfaces;

namespace CALSARIX.Draw.Modules.Editor.Actions
{
    /// <summary>
    /// Closes the tab containing the current document
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public class CloseTabAction : EditorAction, IMenuPopupListener
    {
        private ToolStripMenuItem _MenuItem;

        /// <summary>
        /// Initializes a new instance of the <see cref="CloseTabAction" /> class.
        /// </summary>
        /// <param name="editor">The editor.</param>
        /// <param name="w">The Widget.</param>
        public CloseTabAction(EditorModule editor, Widget w)
            : base(editor, w)
        {
        }

        /// <summary>
        /// Called when the action is activated.
        /// </summary>
        /// <param name="sender">Source of the event</param>
        /// <param name="e">Event arguments</param>
        public override void ActionPerformed(object sender, EventArgs e)
        {
            // Tabs are closed only in standalone mode and only when a tab is active.
            if (Editor.ActiveTabIndex >= 0 && Editor.Integrator.IsStandalone)
            {
                Editor.SandDockManager.ActiveTabbedDocument.Close();
            }
        }

        /// <summary>
        /// Gets or sets the menu item.
        /// </summary>
        /// <value>The menu item.</value>
        public ToolStripMenuItem MenuItem
        {
            get
            {
                return _MenuItem;
            }
            set
            {
                _MenuItem = value;
            }
        }

        /// <summary>
        /// Menus the popup.
        /// </summary>
        /// <param name="sender">The source.</param>
        /// <param name="e">The <see cref="System.EventArgs" /> instance containing the event data.</param>
        public void MenuPopup(object sender, EventArgs e)
        {
            // Enabled under the same rule that ActionPerformed checks.
            MenuItem.Enabled = Editor.ActiveTabIndex >= 0 && Editor.Integrator.IsStandalone;
        }
    }
}
