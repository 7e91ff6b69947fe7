/*
 * Keeps the editor's AutoConvertArrow flag in step with a persisted user key. The constructor
 * loads the flag from the key, each click flips the flag and writes or removes the key, and the
 * popup mirrors the flag as the menu check mark.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;

using CALSARIX.Draw.Chemistry;
using CALSARIX.Draw.Rendering;
using CALSARIX.Draw.Utils;
using CALSARIX.Draw.Interfaces;

namespace CALSARIX.Draw.Modules.Editor.Actions
{

	#region Auto Convert checkbox Action
	//-----------------
	// Auto Convert checkbox Action
	//-----------------
	[EditorBrowsable(EditorBrowsableState.Never)]
	public class AutoConvertArrowCheckboxAction : EditorAction, IMenuPopupListener
	{
		#region Constructors
		public AutoConvertArrowCheckboxAction(GenericEditorModule editor, Widget w):base(editor, w) 
		{
			// The stored string is parsed with DrawUtil.StringToBoolean, so the key's content sets
			// the initial state each time an instance is built.
			bool chkboxValue = CALSARIX.Draw.Utils.DrawUtil.StringToBoolean(DrawUtil.GetUserKey(AutoconvertArrow));
			this.Editor.AutoConvertArrow = chkboxValue;
		}
		#endregion

		internal const string AutoconvertArrow = "Persistency.Auto-ConvertArrow";
		#region Event handling
		// called when Menu Item or toolstrip button is clicked
		
		public override void ActionPerformed(object sender, EventArgs e)
		{
			this.Editor.AutoConvertArrow=!this.Editor.AutoConvertArrow;
		
			if(this.Editor.AutoConvertArrow==true)
			{
				DrawUtil.SetUserKey(AutoconvertArrow,true.ToString());
			}
			else
			{
				// When the flag is turned off, the key is deleted rather than set to false, so an
				// absent key stands for off; it is deleted only if it currently reads true.
				if(CALSARIX.Draw.Utils.DrawUtil.StringToBoolean(CALSARIX.Draw.Utils.DrawUtil.GetUserKey(AutoconvertArrow))==true)
				{
					DrawUtil.DeleteUserKey(AutoconvertArrow);
				}
			}

		}
		#endregion

		#region Menu popup support
		private ToolStripMenuItem menuItem;
		public ToolStripMenuItem MenuItem
		{
			get
			{
				return this.menuItem;
			}
			set
			{
				this.menuItem = value;
			}
		}

		public void MenuPopup(object sender, EventArgs e)
		{
			this.MenuItem.Checked = this.Editor.AutoConvertArrow;
		}
		#endregion

	}
	#endregion


}
