/*
 * Provides the alignment command through the editor's popup menu. It handles no node types of its
 * own. When the selection is non-empty and AlignmentOptionsAction.shouldActivate approves it,
 * every offered menu item is activated, and clicking any of them runs the alignment options
 * action.
 */
using CALSARIX.Draw.Rendering;
using CALSARIX.Draw.Nodes;
using CALSARIX.Draw.Gui;

using System;
using System.Collections;
using System.Windows.Forms;

using CALSARIX.Draw.Chemistry;

using CALSARIX.Draw.Modules.Editor.Actions;

namespace CALSARIX.Draw.Modules.Editor.Tools
{
    /// <summary>
    /// Alignment Tool handler.
    /// </summary>
    [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
    public class AlignTool : EditorTool
    {
        /// <summary>
        /// An empty array, so no node type is handled directly.
        /// </summary>
        internal static CALSARIX.Draw.Nodes.NodeProperty[] toolObjectTypes = new NodeProperty[0] ;

		#region Tool Implimentation
		public AlignTool(GenericEditorModule editor, Widget w)
			: base(editor, w)
		{
		}

		public override CALSARIX.Draw.Nodes.NodeProperty[] HandledObjectTypes
		{
			get { return toolObjectTypes; }
		}

    public override void AddMenuItemsToPopup(ArrayList currentMenuItems, EventArgs ev, CanvasObject canvasObject, Canvas canvas)
    {
      if (currentMenuItems != null)
      {
        // Clears earlier activations so that only this popup's items are shown.
        ClearActiveMenuItems();

        for (int i = 0; i < currentMenuItems.Count; i++)
        {
          System.ComponentModel.Component c = (System.ComponentModel.Component)currentMenuItems[i];
          string menuName = string.Empty;

          if (c is DrawMenuItem)
          {
            menuName = (c as DrawMenuItem).MenuName;
          }

          // The condition does not depend on c, so either all items are activated or none are.
          if (Editor.Selection.Count > 0 && AlignmentOptionsAction.shouldActivate(this.Editor.Selection))
            AddToActiveMenuItems(c, Node.OTYPE);
        }
      }
	
			// The menu opens at the stored event's position, or at 0,0 when there is none.
			if (event_Renamed != null)
				DisplayMenuItems(event_Renamed.X, event_Renamed.Y, false);
			else
				DisplayMenuItems(0,0, false);
    }

    public override void menuItem_click(object sender, EventArgs e)
    {
      // Every item, whatever its sender, runs the same action with a null event argument.
      AlignmentOptionsAction action = (Editor.GetAction(typeof(AlignmentOptionsAction), true) as AlignmentOptionsAction);
      action.ActionPerformed(Editor, null);
    }
		#endregion
		
    }
}
