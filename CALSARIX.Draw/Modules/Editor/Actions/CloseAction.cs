using System;
using System.ComponentModel;
using CALSARIX.Draw.Editor;
using CALSARIX.Draw.Interfaces;

namespace CALSARIX.Draw.Modules.Editor.Actions
{
    /// <summary>
    /// Class CloseAction
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public class CloseAction : EditorAction
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="CloseAction" /> class.
        /// </summary>
        /// <param name="editor">The editor.</param>
        /// <param name="w">The Widget.</param>
        public CloseAction(EditorModule editor, Widget w)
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
            DrawApp appDrawApp = Editor.Integrator as DrawApp;
            // When embedding, with several draw instances, or with a renditor host, the whole form
            // is closed instead of a single tab.
            if (appDrawApp.IsEmbedding == true)
            {
                appDrawApp.Close();
                return;
            }
            if (appDrawApp.drawInstanceList != null)
            {
                if (appDrawApp.drawInstanceList.Size > 1)
                {
                    appDrawApp.Close();
                    return;
                }
            }
            if (appDrawApp.Renditor != null)
            {
                appDrawApp.Close();
                return;
            }
            // The active tab index is restored after the close.
            int idx = Editor.ActiveTabIndex;
            Editor.SandDockManager.ActiveTabbedDocument.Close();
            Editor.ActiveTabIndex = idx;
        }
    }
}
