/*
 * Builds the right-click popup for one selected Rgroup and runs the Rgroup command the user picks.
 * AddMenuItemsToPopup does nothing unless exactly one object is selected and that object is an
 * Rgroup. It then sets the enabled and checked state of the exclude item from the group's
 * fragments and logic item before adding items and showing the menu. menuItem_click matches the
 * item name without regard to case and wraps each change in an undo block. It hands exclude,
 * include and the logic dialog to an RGroupTool that the constructor builds with the same editor
 * and widget.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Windows.Forms;



using CALSARIX.Draw.Chemistry;
using CALSARIX.Draw.Gui;
using CALSARIX.Draw.Nodes;
using CALSARIX.Draw.Rendering;

namespace CALSARIX.Draw.Modules.Editor.Tools
{

    /// <summary>
    /// Rgroup menu tool.  This tool is used to
    /// provide right-click access to Rgroup
    /// functions.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)] 
    public class RgroupMenuTool : EditorTool
    {

        /// <summary>
        /// Rgroup is the only object type this tool reports as handled.
        /// </summary>
        internal static NodeProperty[] toolObjectTypes = new NodeProperty[]{
			Rgroup.OTYPE};

        /// <summary>
        /// Helper that performs exclude, include and the logic dialog. It is created once per menu
        /// tool.
        /// </summary>
        protected internal RGroupTool rgTool;

        public override NodeProperty[] HandledObjectTypes { get { return toolObjectTypes; } }
        /// <summary>
        /// Constructor for the tool which just calls it's superclass.
        /// </summary>
        /// <param name="editor">GenericEditorModule</param>
        /// <param name="w">Widget</param>
        public RgroupMenuTool(GenericEditorModule editor, Widget w) : base(editor, w)
        {
            rgTool = new RGroupTool(editor, w);
        }

        /// <summary>
        /// This routine adds all of the menu items for the
        /// Rgroup tool to the specified popup menu.
        /// <p>
        /// Only objects of type Rgroup are allowed to use
        /// this tool.
        /// </summary>
        /// <param name="currentMenuItems">ArrayList</param>
        /// <param name="ev">EventArgs</param>
        /// <param name="canvasObject">CanvasObject</param>
        /// <param name="canvas">Canvas</param>
        public override void AddMenuItemsToPopup(ArrayList currentMenuItems, System.EventArgs ev, CanvasObject canvasObject, Canvas canvas)
        {
            // Returns before clearing or showing anything, so no popup appears when nothing or
            // several objects are selected.
            if (Editor.Selection.Count != 1)
                return;

            if (!(Editor.Selection[0] is Rgroup))
                return;

            if (currentMenuItems != null)
            {

                ClearActiveMenuItems();

                for (int i = 0; i < currentMenuItems.Count; i++)
                {
                    // Every entry is cast to Component. Entries that are not DrawMenuItem keep an
                    // empty name but are still added when childObject is an Rgroup.
                    System.ComponentModel.Component mItem = (System.ComponentModel.Component)currentMenuItems[i];
                    string mName = string.Empty;
                    if (mItem is DrawMenuItem)
                        mName = ((DrawMenuItem)mItem).MenuName;
                    // This tests childObject rather than the selection. If childObject is not an
                    // Rgroup, no items are added, but the menu display below still runs.
                    if (childObject is Rgroup)
                    {
                        ArrayList rgFrags = childObject.GetChildrenOfType(Fragment.OTYPE);
                        if (mName.Equals("ExcludeRgroup") && mItem is DrawMenuItem)
                        {
                            // A group with no Fragment children has its exclude item disabled.
                            // Otherwise the item is enabled and its check mark follows the logic
                            // item.
                            if (rgFrags == null || rgFrags.Count == 0)
                            {
                                // If no children, we cannot exclude the Rgroup...
                                ((DrawMenuItem)mItem).Enabled = false;
                            }
                            else
                            {
                                ((DrawMenuItem)mItem).Enabled = true;
                                // A missing logic item counts as not excluded, so the item is left
                                // unchecked.
                                RgroupLogicItem rgLogic = (RgroupLogicItem)((Rgroup)childObject).GetChild(RgroupLogicItem.OTYPE);
                                if (rgLogic != null && rgLogic.IsExcluded)
                                {
                                    // Mark as checked if excluded...
                                    ((DrawMenuItem)mItem).Checked = true;
                                }
                                else
                                {
                                    // Othersie, mark as unchecked
                                    ((DrawMenuItem)mItem).Checked = false;
                                }
                            }
                        }
                        // Every item is added, including an exclude item that is disabled.
                        AddToActiveMenuItems(mItem, Rgroup.OTYPE);
                    }
                }
            }
            // With no stored event the menu is shown at (0, 0).
            if (event_Renamed != null)
            {
                DisplayMenuItems(event_Renamed.X, event_Renamed.Y, false);
            }

            else
            {
                DisplayMenuItems(0, 0, false);
            }
        }

        /// <summary>
        /// Executes a specific menu item based on the
        /// name of the item hit by the (right-click) click event.
        /// </summary>
        /// <param name="sender">object</param>
        /// <param name="e">EventArgs</param>
        public override void menuItem_click(object sender, System.EventArgs e)
        {
            if (sender is DrawMenuItem)
            {
                DrawMenuItem mItem = (DrawMenuItem)sender;
                string mName = mItem.MenuName;
                // Null when childObject is not an Rgroup. The delete, exclude and include commands
                // then do nothing, but "rlogic" still runs.
                Rgroup curRgroup = childObject as Rgroup;
                if (mName != null && mName.Length > 0)
                {
                    // Both sides are upper-cased, so "DeleteRgroup" and "deleteRgroup" both match.
                    if (mName.ToUpper().Equals("deleteRgroup".ToUpper()))
                    {
                        if (curRgroup != null)
                        {
                            // The Begin/End pair makes the deletion one undo step. UpdateContents
                            // and Refresh then redraw the canvas to show it.
                            Editor.BeginUndoBlock("delete rgroup");
                            Rgroup.DeleteRgroup(curRgroup);
                            Editor.EndUndoBlock();
                            Editor.Renderer.UpdateContents();
                            Editor.Refresh();
                        }
                    }
                    else if (mName.ToUpper().Equals("ExcludeRgroup".ToUpper()))
                    {
                        if (curRgroup != null)
                        {
                            // The same undo-and-redraw sequence as delete, here setting the group
                            // as excluded through the helper tool.
                            Editor.BeginUndoBlock("exclude rgroup");
                            rgTool.excludeRgroup(curRgroup);
                            Editor.EndUndoBlock();
                            Editor.Renderer.UpdateContents();
                            Editor.Refresh();
                        }
                    }
                    else if (mName.ToUpper().Equals("IncludeRgroup".ToUpper()))
                    {
                        if (curRgroup != null)
                        {
                            // Mirrors exclude, clearing the excluded state through the helper
                            // tool.
                            Editor.BeginUndoBlock("include rgroup");
                            rgTool.includeRgroup(curRgroup);
                            Editor.EndUndoBlock();
                            Editor.Renderer.UpdateContents();
                            Editor.Refresh();
                        }
                    }
                    else if (mName.ToUpper().Equals("rlogic".ToUpper()))
                    {
                        // The dialog runs inside its own undo block with no redraw afterward, and
                        // it runs even when there is no current Rgroup.
                        Editor.BeginUndoBlock("set rgroup logic");
                        rgTool.DisplayLogicDialog();
                        Editor.EndUndoBlock();
                    }
                }
            }
        }  // End of routine: menuItem_click
    }  // End of class: RgroupMenuTool
}
