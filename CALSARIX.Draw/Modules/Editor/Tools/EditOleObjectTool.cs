/*
 * Offers a popup menu for a single selected OLE object and, when an item is clicked, activates
 * that object through clipboard access. AddMenuItemsToPopup shows the menu only while exactly one
 * OleObj is selected, and menuItem_click reads Selection[0] as that object, passing its Id and the
 * window handle of the renderer's parent component.
 */
using System;
using System.Collections;
using System.ComponentModel;
using CALSARIX.Draw;
using CALSARIX.Draw.Gui;
using CALSARIX.Draw.Foundation;
using CALSARIX.Draw.ClipboardAccess;
using CALSARIX.Draw.Chemistry;
using CALSARIX.Draw.Rendering;
using CALSARIX.Draw.Nodes;
namespace CALSARIX.Draw.Modules.Editor.Tools
{
	/// <summary>
	/// Tool to edit Ole objects
	/// </summary>
	
    [ EditorBrowsable(EditorBrowsableState.Never) ]
		internal class EditOleObjectTool : EditorTool
	{
		internal static NodeProperty[] toolObjectTypes = new NodeProperty[]{OleObj.OTYPE};

		public EditOleObjectTool(GenericEditorModule editor, Widget w) : base(editor,w)
		{
		}

		public override NodeProperty[] HandledObjectTypes {get { return toolObjectTypes;}}

		public override void AddMenuItemsToPopup(ArrayList currentMenuItems, EventArgs ev, CanvasObject canvasObject, Canvas canvas)
		{
			// Any selection count other than one, including zero, shows no menu.
			if(Editor.Selection.Count != 1)
				return;
			if( ! (Editor.Selection[0] is OleObj))
				return;
			if( currentMenuItems!=null)
			{
				ClearActiveMenuItems();
				for(int i = 0; i<currentMenuItems.Count;i++)
				{
					Component item = (Component)currentMenuItems[i];
					// Every item is registered under OleObj.OTYPE, with no per-item filtering.
					AddToActiveMenuItems(item, OleObj.OTYPE);
				}
			}
			// Without event_Renamed the menu opens at 0,0.
			if ( event_Renamed != null)
				DisplayMenuItems(event_Renamed.X, event_Renamed.Y, false);
			else 
				DisplayMenuItems(0, 0, false);
		}

		/// <summary>
		/// Executed when menu item is invoked. Activates the selected OLE object.
		/// </summary>
		public override void menuItem_click(object sender, EventArgs e)
		{
			int id = ((OleObj)Editor.Selection[0]).Id;
			IntPtr hWndl = Editor.Renderer.parentComponent.Handle;
			Clipboard.ActivateOLEObject(id, hWndl);
		}
	}
}
