/*
 * Shows a modal About box, using the editor's integrator as the owner form, and disposes the box
 * once it is closed.
 */
using System;
using System.ComponentModel;
using CALSARIX.Draw.Interfaces;
using CALSARIX.Draw.Modules.Editor.Dialogs;

namespace CALSARIX.Draw.Modules.Editor.Actions
{
	[EditorBrowsable(EditorBrowsableState.Never)]
	public class AboutBoxAction : EditorAction
	{
		public AboutBoxAction(GenericEditorModule editor, Widget w):base(editor,w)
		{
		}

		public override void ActionPerformed (object sender, EventArgs e)
		{
			// The integrator goes through an as-cast, so the owner passed here and to ShowDialog
			// is null when the integrator is not a Form.
			using (AboutBox box = new AboutBox (Editor.Integrator as System.Windows.Forms.Form, "About OBTAVIK Draw"))
			{
				box.ShowDialog (Editor.Integrator as System.Windows.Forms.Form);
			}
		}
	}
}
