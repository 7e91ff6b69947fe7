/*
 * Shows GenerateMolFilesDialog modally, centred on screen and owned by the integrator form, and
 * disposes of it afterwards; the dialog result is not used.
 */
using System;
using System.ComponentModel;
using CALSARIX.Draw.Rendering;
using CALSARIX.Draw.Modules.Editor.Dialogs.SDFUtility;
using System.Windows.Forms;

namespace CALSARIX.Draw.Modules.Editor.Actions
{
    [EditorBrowsable(EditorBrowsableState.Never)]
    public class SDFGenMolFilesAction : EditorAction
    {
        public SDFGenMolFilesAction(GenericEditorModule editor, Widget w) : base(editor, w)
        {
        }

        /// <summary>
        /// Execute the SDF generation action.
        /// </summary>
        public override void ActionPerformed(object sender, System.EventArgs e)
        {
            using (GenerateMolFilesDialog dialog = new GenerateMolFilesDialog())
            {
                dialog.StartPosition = FormStartPosition.CenterScreen;
                // The as cast gives null when Integrator is not a Form, and the dialog is then
                // shown with a null owner.
                Form integrator = Editor.Integrator as Form;
                dialog.ShowDialog(integrator);
            }
        }
    }
}
