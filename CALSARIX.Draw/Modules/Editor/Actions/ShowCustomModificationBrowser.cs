/*
 * Opens the custom modification browser when the editor's list of sequence custom modifications
 * has entries, and otherwise tells the user that none are defined.
 */
using System;
using System.ComponentModel;
using CALSARIX.Draw.Modules.Editor.Dialogs;

namespace CALSARIX.Draw.Modules.Editor.Actions
{
    [EditorBrowsable(EditorBrowsableState.Never)]
    public class ShowCustomModificationBrowser : EditorAction
    {
        public ShowCustomModificationBrowser(GenericEditorModule editor, Widget w)
            : base(editor, w)
        {
        }

        public override void ActionPerformed(object sender, System.EventArgs e)
        {
            // The null and count checks below read CMlist after this load call, so the decision
            // reflects the state right after loading.
            this.Editor.LoadCMList();
            if (this.Editor.CMlist != null && this.Editor.CMlist.CMElements.Count > 0)
            {
                CustomModificationBrowser dlg = new CustomModificationBrowser(this.Editor);
                dlg.ShowDialog(this.Editor.Integrator as System.Windows.Forms.Form);
            }
            else
            {
                MsgBoxExSimple dlg = new MsgBoxExSimple(this.Editor.Integrator as System.Windows.Forms.Form, "There is no sequence custom modification defined.", "No Modification Defined", MsgBoxStyle.OkOnly);
                dlg.ShowDialog(this.Editor);
            }
        }
    }
}
