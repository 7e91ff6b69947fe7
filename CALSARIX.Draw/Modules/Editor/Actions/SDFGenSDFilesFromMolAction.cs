/*
 * Runs a two-step flow in which CreateSDFDialog is shown modally with the editor attached. Only
 * when that dialog returns Yes and its OutputFile exists on disk does an SDFUtility window open on
 * the file. Both windows are centred on screen and owned by the integrator form.
 */
using System;
using System.IO;
using System.ComponentModel;
using System.Windows.Forms;
using CALSARIX.Draw.Rendering;
using CALSARIX.Draw.Modules.Editor.Dialogs.SDFUtility;

namespace CALSARIX.Draw.Modules.Editor.Actions
{
    [EditorBrowsable(EditorBrowsableState.Never)]
    public class SDFGenSDFilesFromMolAction : EditorAction
    {
        public SDFGenSDFilesFromMolAction(GenericEditorModule editor, Widget w) : base(editor, w)
        {
        }

        /// <summary>
        /// Execute an SDF generation action
        /// </summary>
        public override void ActionPerformed(object sender, EventArgs e)
        {
            using (CreateSDFDialog dialog = new CreateSDFDialog())
            {
                // The editor is assigned before ShowDialog so that the dialog has it while it is
                // shown.
                dialog._editor = Editor;
                dialog.StartPosition = FormStartPosition.CenterScreen;
                Form integrator = Editor.Integrator as Form;
                // Any result other than Yes, or an output file that does not exist, ends the
                // action without opening the utility.
                if(dialog.ShowDialog(integrator) == DialogResult.Yes)
                {
                    if(File.Exists(dialog.OutputFile))
                    {
                        using (SDFUtility frm = new SDFUtility(Editor, dialog.OutputFile))
                        {
                            frm.StartPosition = FormStartPosition.CenterScreen;
                            frm.ShowDialog(integrator);
                        }
                    }
                }
            }
        }
    }
}
