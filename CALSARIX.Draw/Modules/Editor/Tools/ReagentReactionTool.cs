/*
 * Builds the right-click popup for reagents and runs the chosen reagent command.
 * AddMenuItemsToPopup clears the active menu list and keeps only the "EditReagent" and
 * "AddReagent" items that suit childObject, the object under the click, then shows them at
 * event_Renamed's position. menuItem_click later reads the same childObject to choose which
 * fragment the editor's ReagentAction works on, and then runs that action. The popup has to be
 * built from childObject before a click on one of its items can arrive.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Linq;
using System.Windows.Forms;



using CALSARIX.Draw.Chemistry;
using CALSARIX.Draw.Gui;
using CALSARIX.Draw.Interfaces;
using CALSARIX.Draw.Modules.Editor.Actions;
using CALSARIX.Draw.Nodes;
using CALSARIX.Draw.Rendering;

namespace CALSARIX.Draw.Modules.Editor.Tools
{

    /// <summary>
    /// Reagent menu tool.  This tool is used to
    /// provide right-click access to reagent
    /// functions.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)] 
    public class ReagentReactionTool : EditorTool, IToolKeeper
    {

        /// <summary>
        /// Empty array, so HandledObjectTypes reports no object types for this tool.
        /// </summary>
        internal static readonly NodeProperty[] toolObjectTypes = new NodeProperty[]{};

        internal GenericEditorTool tool;
        public GenericEditorTool GenericTool { get => tool; set => tool = value; }

        public override NodeProperty[] HandledObjectTypes { get { return toolObjectTypes; } }
        /// <summary>
        /// Constructor for the tool which just calls it's superclass.
        /// </summary>
        /// <param name="editor">GenericEditorModule</param>
        /// <param name="w">Widget</param>
        public ReagentReactionTool(GenericEditorModule editor, Widget w) : base(editor, w)
        {

        }

        /// <summary>
        /// The popup filter compares these names exactly, while menuItem_click only checks that the
        /// item name starts with them.
        /// </summary>
        internal static string EDITREAGENT = "EditReagent";
        internal static string ADDREAGENT = "AddReagent";

        /// <summary>
        /// This routine adds the reagent menu items
        /// that apply to the current object to the
        /// specified popup menu.
        /// </summary>
        /// <param name="currentMenuItems">ArrayList</param>
        /// <param name="ev">EventArgs</param>
        /// <param name="canvasObject">CanvasObject</param>
        /// <param name="canvas">Canvas</param>
        public override void AddMenuItemsToPopup(ArrayList currentMenuItems, EventArgs ev, CanvasObject canvasObject, Canvas canvas)
        {
            // A null item list skips everything, including showing the menu.
            if (currentMenuItems != null)
            {
                // Cleared first so that items kept for an earlier popup do not carry over into
                // this one.
                ClearActiveMenuItems();
                CALSARIX.Draw.Chemistry.Fragment frag = null;

                foreach (DrawMenuItem mItem in currentMenuItems)
                {
                    // A null entry keeps the empty name, matches neither branch and is left out.
                    string mName = string.Empty;
                    if (mItem != null)
                        mName = mItem.MenuName;
                    if (mName.Equals(EDITREAGENT))
                    {
                        // "Edit reagent" is offered for a reagent fragment, for any ReagentText,
                        // or for an Sgroup, atom or bond that sits in a reagent fragment.
                        if (childObject is CALSARIX.Draw.Chemistry.Fragment || childObject is CALSARIX.Draw.Chemistry.FragmentGroup)
                        {
                            frag = childObject as CALSARIX.Draw.Chemistry.Fragment;
                            // A fragment that is not a reagent does not get the item.
                            if (frag.IsReagent)
                                AddToActiveMenuItems(mItem, CALSARIX.Draw.Chemistry.Fragment.OTYPE);
                        }
                        else if (childObject is CALSARIX.Draw.Chemistry.ReagentText)
                        {
                            // ReagentText qualifies with no IsReagent check.
                            AddToActiveMenuItems(mItem, CALSARIX.Draw.Chemistry.Fragment.OTYPE);
                        }
                        else if (childObject is Sgroup || childObject is Atom || childObject is Bond)
                        {
                            // If the Fragment that GetParent returns is not a reagent, every
                            // Fragment from GetParentsOfType is checked instead, so one reagent
                            // among the ancestors is enough.
                            Fragment sLinkFrag = childObject.GetParent(Fragment.OTYPE) as Fragment;
                            if (sLinkFrag != null && sLinkFrag.IsReagent)
                            {
                                AddToActiveMenuItems(mItem, CALSARIX.Draw.Chemistry.Fragment.OTYPE);
                            }
                            else
                            {
                                ArrayList al = childObject.GetParentsOfType(Fragment.OTYPE);
                                if (al != null)
                                {
                                    // Keeps only the reagent fragments, so a count above zero
                                    // means at least one reagent ancestor was found.
                                    ArrayList newAl = new ArrayList(al.Cast<Fragment>().Where(RF => RF.IsReagent).ToList());
                                    if (newAl != null && newAl.Count > 0)
                                    {
                                        AddToActiveMenuItems(mItem, CALSARIX.Draw.Chemistry.Fragment.OTYPE);
                                    }

                                }
                            }
                        }

                    }
                    else if (mName.Equals(ADDREAGENT))
                    {
                        // "Add reagent" is offered only for an arrow that points right, has the
                        // pointy style and is not marked as failed.
                        if (childObject is ReactionArrow)
                        {
                            ReactionArrow react = childObject as ReactionArrow;
                            if (react != null && react.ArrowDir == ReactionArrow.ARROW_RIGHT && react.ArrowStyle == ReactionArrow.ARROW_POINTY && react.FailedArrow == ReactionArrow.ARROW_FAILED_NO)
                            {
                                // The arrow qualifies if it has both reactants and products.
                                // Otherwise its molecule needs at least two Fragment children: for
                                // example, ReactantCount 0 with two fragments still qualifies,
                                // while one fragment does not.
                                if (react.ReactantCount > 0 && react.ProductCount > 0)
                                {
                                    AddToActiveMenuItems(mItem, CALSARIX.Draw.Chemistry.Fragment.OTYPE);
                                }
                                else
                                {
                                    Molecule mol = react.Molecule;
                                    if (mol != null)
                                    {
                                        ArrayList frags = mol.GetChildrenOfType(CALSARIX.Draw.Chemistry.Fragment.OTYPE);
                                        if (frags != null && frags.Count >= 2)
                                        {
                                            AddToActiveMenuItems(mItem, CALSARIX.Draw.Chemistry.Fragment.OTYPE);
                                        }
                                    }
                                }
                            }
                        }
                    }
                }

                // Shows whatever items passed the filter at the click position.
                DisplayMenuItems(event_Renamed.X, event_Renamed.Y, false);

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
                // The ReagentAction is looked up once for both commands. If the editor returns
                // none, neither command does anything.
                ReagentAction rAction = this.Editor.GetAction(typeof(ReagentAction)) as ReagentAction;
                if (mName.StartsWith(EDITREAGENT))
                {
                    if (rAction != null)
                    {
                        // A Fragment is picked as is, without the IsReagent check that the popup
                        // applies.
                        if (childObject is Fragment)
                            rAction.pickedFragment = childObject as Fragment;

                        else if (childObject is ReagentText || childObject is Sgroup || childObject is Atom || childObject is Bond)
                        {
                            // Takes the first reagent Fragment in the order the parent list gives.
                            // If there is none, pickedFragment keeps the value it already had.
                            ArrayList al = childObject.GetParentsOfType(Fragment.OTYPE);
                            if (al != null)
                            {
                                foreach (Node currObj in al)
                                {
                                    if (currObj != null && currObj is Fragment && ((Fragment)currObj).IsReagent)
                                    {
                                        rAction.pickedFragment = currObj as Fragment;
                                        break;
                                    }
                                }
                            }
                        }
                        // Runs the edit with this tool as the source and no event arguments.
                        rAction.ActionPerformed(this, null);
                    }
                }

                else if (mName.StartsWith(ADDREAGENT))
                {
                    if (rAction != null)
                    {
                        // Adding a reagent sets no picked fragment and runs the action directly.
                        rAction.ActionPerformed(this, null);
                    }
                }
            }
        }

    }
}
