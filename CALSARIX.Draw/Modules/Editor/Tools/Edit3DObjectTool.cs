using System;
using System.ComponentModel;
using System.Collections;
using System.Windows.Forms;
using CALSARIX.Draw.Chemistry;
using CALSARIX.Draw;
using CALSARIX.Draw.Gui;
using CALSARIX.Draw.Rendering;
using CALSARIX.Draw.Foundation;
using CALSARIX.Draw.Modules.Editor.Actions;
using CALSARIX.Draw.Modules.Editor.Dialogs;
using CALSARIX.Draw.Nodes;
namespace CALSARIX.Draw.Modules.Editor.Tools
{
	/// <summary>
	/// A tool for editing a <see cref="Feature3D">3d Feature</see>
	/// </summary> 
	    
    [ EditorBrowsable(EditorBrowsableState.Never) ]
		public class Edit3DObjectTool : EditorTool
	{
		/// <summary>
		/// Current 3D we are editing.
		/// </summary>
		[ CleanupHint(CleanupHint.Hint.SetNull) ] public Feature3D Current3DObj=null;
		/// <summary>
		/// A single dialog is reused across edits and is recreated only after it has been disposed.
		/// </summary>
		private Create3DDialog dialog;
		internal static NodeProperty[] toolObjectTypes = new NodeProperty[]{Feature3D.OTYPE};

		/// <summary>
		/// The "Edit" menu item's name.
		/// </summary>
		public const string EDIT = "Edit";

		/// <summary>
		/// The "Select" menu item's name.
		/// </summary>
		public const string SELECT = "Select";

		/// <summary>
		/// Creates a new tool for editing a <see cref="Feature3D">3d Feature</see>.
		/// </summary>
		/// <param name="editor">The <see cref="GenericEditorModule"/> to add this tool to.</param>
		/// <param name="w">The <see cref="Widget"/> to use for this tool. If no custom <c>Widget</c> is provided, this parameter can be <c>null</c>.</param>
		public Edit3DObjectTool(GenericEditorModule editor, Widget w) : base(editor,w)
		{
		}

		/// <summary>
		/// Gets an array listing the object types this tool handles.
		/// In this case the only object type is <c>Feature3D.OTYPE</c>.
		/// </summary>
		public override NodeProperty[] HandledObjectTypes {get { return toolObjectTypes;}}

		///<inheritdoc/>
		public override void AddMenuItemsToPopup(ArrayList currentMenuItems, EventArgs ev, CanvasObject canvasObject, Canvas canvas)
		{
			// The menu is offered only when exactly one object is selected and that object is a 3D
			// feature.
			if(Editor.Selection.Count != 1)
				return;
			if(! (Editor.Selection[0] is Feature3D))
				return;
			if( currentMenuItems!=null)
			{
				ClearActiveMenuItems();
				for(int i = 0; i<currentMenuItems.Count;i++)
				{
					Component item = (Component)currentMenuItems[i];
					// Items are added only when the object under the cursor is a Feature3D;
					// otherwise the active menu is left empty.
					if (childObject is Feature3D)
						AddToActiveMenuItems(item, Feature3D.OTYPE);
                }
            }
			// Without a stored mouse event the menu opens at the origin.
			if ( event_Renamed != null)
				DisplayMenuItems(event_Renamed.X, event_Renamed.Y, false);
			else 
				DisplayMenuItems(0, 0, false);
		}
		
		/// <summary>
		/// Called when a menu item is clicked. Switches to Editing tool and starts the dialog.
		/// </summary>
		public override void menuItem_click(object sender, EventArgs e)
		{
			string name = ((DrawMenuItem)sender).MenuName;
			if(name.Equals(EDIT))
			{
				if(dialog == null || dialog.IsDisposed)
				{
					dialog = new Create3DDialog(true);
					dialog.EditTool = this;
					dialog.Text = "Edit 3D Object";
				}

				// The edited feature is captured on every click, so a reused dialog always targets
				// the current object.
				Current3DObj = childObject as Feature3D;				
				// Opens modally; the dialog calls Update3DFeature through EditTool.
				dialog.ShowDialog(this.Editor.Integrator as Form);
				return;
			}

			if (name.Equals(SELECT))
			{
				SelectBasis3DAction action = Editor.GetAction(typeof(SelectBasis3DAction)) as SelectBasis3DAction;
				if (action != null)
					action.ActionPerformed(this, null);
			}
		}
		
		/// <summary>
		/// Called to update 3D Feature. ActionPerformed of Actions holding a 3D Feature.
		/// </summary>
		public void Update3DFeature()
		{
			// The dialog is hidden before the model changes and the owner form takes focus back.
			if(dialog.Visible)
			{
				(Editor.Integrator as Form).Focus();
				dialog.DialogResult = DialogResult.Cancel; // ends ShowDialog; under Mono, Hide() alone leaves the editor disabled
				dialog.Hide();
			}
			// The name and the 3D properties are changed inside one undo block, so a single undo
			// reverts both.
			Editor.BeginUndoBlock("edit 3D feature");
			Current3DObj.Name = dialog.FeatureName;
			dialog.Set3DProperties(Current3DObj);
			Editor.Renderer.UpdateContents();
			Editor.EndUndoBlock();
			// The refresh runs after the undo block is closed.
			Editor.Renderer.Refresh();
		}
	}
}
