/*
 * Opens the calculator dialog as a modeless window shown with the integrator form as parent,
 * reusing one dialog per action until it is disposed, and enables the menu item only while the
 * editor has tabs.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;

using CALSARIX.Draw.Chemistry;
using CALSARIX.Draw.Rendering;
using CALSARIX.Draw.Interfaces;
using CALSARIX.Draw.Editor;

namespace CALSARIX.Draw.Modules.Editor.Actions
{
	#region Calculator Action
	//-----------------
	// Calculator Action
	//-----------------
	[EditorBrowsable(EditorBrowsableState.Never)]
	public class CalculatorAction : EditorAction, IMenuPopupListener
	{
		internal CALSARIX.Draw.Modules.Editor.Dialogs.Calculator dialog;

		#region Constructors
		public CalculatorAction(GenericEditorModule editor, Widget w):base(editor, w) {}
		#endregion

		#region Event handling
		
		// called when Menu Item or toolstrip button is clicked
		// user clicks on Calculator
		public override void ActionPerformed(object sender, EventArgs e)
		{
            // A closed dialog has been disposed, so a new one is built in that case; otherwise the
            // existing window is shown again.
            if (this.dialog == null || this.dialog.IsDisposed)
            {
                this.dialog = new CALSARIX.Draw.Modules.Editor.Dialogs.Calculator(this.Editor);
            }

			Form parent = this.Editor.Integrator as Form;
            // The running flag is set before the dialog is shown.
            this.Editor.IsCalculatorRunning = true;
			this.dialog.Show(parent);
		}
		#endregion

        #region Menu popup support

        public System.Windows.Forms.ToolStripMenuItem MenuItem { get; set; }
        public void MenuPopup(object sender, EventArgs e)
        {
            this.MenuItem.Enabled = this.Editor.HasTabs;
        }
        #endregion

    }
	#endregion


}
