using System;
using System.Windows.Forms;
using CALSARIX.Draw.Modules.Editor.Dialogs.SDFUtility;
using System.ComponentModel;

namespace CALSARIX.Draw.Modules.Editor.Actions
{
    /// <summary>
    /// Shows the SDF utility window.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public class SDFViewerAction : EditorAction
    {
        SDFUtility sdfDialog;
        /// <summary>
        /// Default constructor
        /// </summary>
        /// <param name="editor"> Owning IntegratorModule </param>
        /// <param name="w"> XML based configuration </param>
        public SDFViewerAction(GenericEditorModule editor, Widget w) : base(editor, w)
        {
        }

        /// <summary>
        /// gets called when the user makes a selection (by pressing a toolbar icon or the system menu)
        /// </summary>
        /// <param name="sender"> to be ignored </param>
        /// <param name="e"> to be ignored </param>
        public override void ActionPerformed(object sender, System.EventArgs e)
        {
            // Show the SDFUtility non-modally   
            if (sdfDialog == null || sdfDialog.IsDisposed)
            {
                sdfDialog = new SDFUtility(this.Editor);
                sdfDialog.StartPosition = FormStartPosition.CenterScreen;
                System.Windows.Forms.Form defaultWindow = (this.Editor.Integrator as System.Windows.Forms.Form);
                sdfDialog.Show(defaultWindow);
            }

        }
    }
}
