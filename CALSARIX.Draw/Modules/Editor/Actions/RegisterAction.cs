using System;
using System.ComponentModel;
using System.Windows.Forms;
using CALSARIX.Draw.Editor;
using CALSARIX.Draw.Modules.Editor.Dialogs;
using CALSARIX.Draw.Utils;
using CALSARIX.Draw.Interfaces;

namespace CALSARIX.Draw.Modules.Editor.Actions
{ 
	/// 
	/// The RegisterAction class is used to register the editor
	///
	[EditorBrowsable( EditorBrowsableState.Never )]
	public class RegisterAction :	EditorAction, IMenuPopupListener
	{ 

		#region Constructors 

		public RegisterAction( GenericEditorModule editor, Widget w )	: base( editor, w ) 
		{		 
		}
		#endregion //Constructors 

		#region	Public Properties 
		/// 
		/// The MenuItem property lets programs get or set the MenuItem associated with 
		/// this button.
		///
		public ToolStripMenuItem MenuItem 
		{
			set { menuItem = value; }
			get { return menuItem; }
		}

		/// <summary>
		/// For every license other than a trial one the menu item removes itself from its owner the
		/// first time the menu opens.
		/// </summary>
		public void MenuPopup(Object sender, EventArgs e)
		{
			if (LicenseKey.GetLicense() != LicenseKey.License.ValidTrial)
			{
				ToolStripMenuItem me = this.Component as ToolStripMenuItem;
				if (me.Owner != null)
					me.Owner.Items.Remove(me);			
			}
		}

		#endregion //	Public Properties 

		#region	Protected and Private Properties 
		private	ToolStripMenuItem	menuItem			=	null;
		#endregion //  Protected and Private Properties 
		#region	PublicMethods 
		#endregion //Methods 

		#region Standard Action Member Functions 
		/// 
		/// The ActionPerformed method performs this Action.
		///
		/// The object calling the method.
		/// The argument passed to the method.
		public override void ActionPerformed( object sender, EventArgs action )
		{
			TrialDialog trial	=	new TrialDialog();
			trial.ShowDialog();
		}
		#endregion //Standard Action Member Functions 
	}
}
