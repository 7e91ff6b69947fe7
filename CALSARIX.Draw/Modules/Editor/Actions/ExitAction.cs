using System;
using System.ComponentModel;
using CALSARIX.Draw.Editor;
using CALSARIX.Draw.Interfaces;

namespace CALSARIX.Draw.Modules.Editor.Actions
{
    /// <summary>
    /// Class ExitAction
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public class ExitAction : EditorAction
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="ExitAction" /> class.
        /// </summary>
        /// <param name="editor">The editor.</param>
        /// <param name="w">The Widget.</param>
        public ExitAction(EditorModule editor, Widget w)
            : base(editor, w)
        {
        }

        /// <summary>
        /// Called when the action is activated.
        /// </summary>
        /// <param name="sender">Source of the event.</param>
        /// <param name="e">Event arguments</param>
        public override void ActionPerformed(object sender, EventArgs e)
        {
            (Editor.Integrator as DrawApp).CloseAllForms();
        }
    }
}
