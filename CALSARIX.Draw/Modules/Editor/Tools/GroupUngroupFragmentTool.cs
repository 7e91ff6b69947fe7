/*
 * Offers Group and Ungroup on the popup menu for fragments and fragment groups, and carries out
 * the chosen command as undoable edits. AddMenuItemsToPopup keeps only the items that isEnabled
 * allows for the editor's current selection and shows them at the mouse position. isEnabled allows
 * grouping when FragmentGroup.canGroup accepts the selection. It allows ungrouping when a fragment
 * group is recorded in the inherited selectedObjectsHash and the selection is neither charge-like
 * nor a picture box. menuItem_click registers each GroupUngroupUndoableEdit with the editor's
 * UndoManager, applies it through Redo, then resets and refreshes the renderer and notifies
 * undo-state listeners.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Windows.Forms;

using CALSARIX.Draw.Rendering;
using CALSARIX.Draw.Nodes;

namespace CALSARIX.Draw.Modules.Editor.Tools
{
    using Gui = CALSARIX.Draw.Gui;
    using Chemistry = CALSARIX.Draw.Chemistry;
    using Undo = CALSARIX.Draw.Undo;

    /// <summary>
    /// Serializable and hidden from IntelliSense by EditorBrowsableState.Never; the editor module
    /// and widget go straight to the EditorTool base.
    /// </summary>
    [Serializable]
    [EditorBrowsable(EditorBrowsableState.Never)]
    public class GroupUngroupFragmentTool : EditorTool
    {
        /// <summary>
        /// Each command is matched both as its menu label, where the ampersand marks the mnemonic
        /// letter, and as the lower-case name in GROUPC and UNGROUPC; isEnabled and menuItem_click
        /// both test both forms.
        /// </summary>
        const string GROUP = "&Group";
        const string UNGROUP = "&Ungroup";
        const string GROUPC = "group";
        const string UNGROUPC = "ungroup";
        /// <summary>
        /// Fragments and groups: the canvas hands the tool a release over one of them (a click on
        /// an atom or inside the box), which offers the menu.
        /// </summary>
        internal static readonly NodeProperty[] toolObjectTypes = new NodeProperty[] { Chemistry.Fragment.OTYPE, Chemistry.FragmentGroup.OTYPE };
        /// <summary>
        /// Returns the shared static array, so every instance reports the same two object types.
        /// </summary>
        public override NodeProperty[] HandledObjectTypes
        {
            get { return toolObjectTypes; }
        }
 
        public GroupUngroupFragmentTool(GenericEditorModule editor, Widget w) : base(editor,w)
        {
        }


        public override void AddMenuItemsToPopup(ArrayList currentMenuItems, EventArgs ev, CanvasObject canvasObject, Canvas canvas)
        {
            // A null list shows no popup at all; otherwise the previously active items are cleared
            // first so items from an earlier popup do not carry over.
            if (currentMenuItems != null)
            {
                ClearActiveMenuItems();
                foreach (Gui.DrawMenuItem dm in currentMenuItems)
                {
                    string command = dm.MenuName;
                    // Items whose names match neither command are dropped, because isEnabled
                    // returns false for them.
                    if (isEnabled(command))
                        AddToActiveMenuItems(dm, Chemistry.Fragment.OTYPE);
                }

                // ev must be a MouseEventArgs; any other EventArgs throws InvalidCastException
                // here.
                DisplayMenuItems(((MouseEventArgs)ev).X, ((MouseEventArgs)ev).Y, false);
            }
        }

        public bool isEnabled(string command)
        {
            // command must not be null, since Equals is called on it.
            if (command.Equals(GROUP) || command.Equals(GROUPC))
            {
                return Chemistry.FragmentGroup.canGroup(this.Editor.Selection);
            }
            if (command.Equals(UNGROUP) || command.Equals(UNGROUPC))
            {
                // Ungroup is refused for charge-like or picture-box selections before the group
                // check, so such a selection cannot be ungrouped even when a fragment group is
                // recorded.
                if (IsCharge(command) || IsPictureBox(command))
                {
                    return false;
                }
                if (IsFragmentGroupSelected())
                {
                    return true;
                }
            }
            return false;
        }

        private bool IsCharge(string command)
        {
            bool isCharge = false;
            try
            {
                if (command.Equals(UNGROUP) || command.Equals(UNGROUPC))
                {
                    if (this.Editor.Selection != null)
                    {
                        // Only selections of three or four nodes are examined. isCharge is
                        // overwritten for every node with a non-empty name other than subsketch,
                        // so the last such node decides: subsketch, ellipse, line gives true,
                        // while ellipse, line, text gives false.
                        if (this.Editor.Selection.Count == 4 || this.Editor.Selection.Count == 3)
                        {
                            foreach (Node chemGO in this.Editor.Selection)
                            {
                                if (chemGO != null && !string.IsNullOrEmpty(chemGO.PropertyName) &&
                                    !chemGO.PropertyName.Equals("subsketch"))
                                {
                                    if (chemGO.PropertyName == "Graphics_ellipse")
                                        isCharge = true;
                                    else if (chemGO.PropertyName == "chem_line")
                                        isCharge = true;
                                    else
                                        isCharge = false;

                                }

                            }

                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // The exception is logged and swallowed; the value reached so far is returned.
                CALSARIX.Draw.Utils.Log.Error(ex);
            }
            return isCharge;
        }

        private bool IsPictureBox(string command)
        {
            bool isImage = false;
            try
            {
                if (command.Equals(UNGROUP) || command.Equals(UNGROUPC))
                {
                    if (this.Editor.Selection != null)
                    {
                        // Only a two-node selection is checked; one picture-box node among the two
                        // is enough and ends the loop.
                        if (this.Editor.Selection.Count == 2)
                        {

                            foreach (Node chemGO in this.Editor.Selection)
                            {
                                if (chemGO != null && ! string.IsNullOrEmpty(chemGO.PropertyName))
                                {
                                    if (chemGO.PropertyName.Equals("Graphics_rectangle_picture_box"))
                                    {
                                        isImage = true;
                                        break;
                                    }
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                CALSARIX.Draw.Utils.Log.Error(ex);
            }
            return isImage;
        }

        /// <summary>
        /// Every element must be a Fragment, or the cast throws. Returns false as soon as a
        /// fragment's group is not itself in the list, and true only when more than one fragment
        /// has no group: two ungrouped fragments plus one whose group is listed give true, a single
        /// ungrouped fragment gives false.
        /// </summary>
        private bool IsFragmentForGroup(ArrayList fragList)
        {
            int nullCount = 0;
		
            foreach (object myObject in fragList)
            {
                Node fg = ((Chemistry.Fragment)myObject).GetFragmentGroup();
                if (fg != null && fragList.IndexOf(fg) < 0)
                {                
                    return false;
                }
                if (fg == null)
                {
                    nullCount++;
                }
            }
		
            if (nullCount > 1)
            {
                return true;
            }
		
            return false;
        }
        private bool IsFragmentGroupSelected()
        {
            // selectedObjectsHash is keyed by object type; any non-null entry under the
            // FragmentGroup type counts as a selected group.
            if (selectedObjectsHash[Chemistry.FragmentGroup.OTYPE] != null)
            {
                return true;
            }
            return false;
        }

        public override void menuItem_click(object source, EventArgs e)
        {
            if (source is Gui.DrawMenuItem || source is ToolStripMenuItem)
            {
                string command;
                // The command comes from MenuName for a DrawMenuItem and from the displayed Text
                // for a ToolStripMenuItem, which is why both the label and the lower-case name are
                // matched below.
                if (source is Gui.DrawMenuItem)
                    command = (source as Gui.DrawMenuItem).MenuName;
                else
                    command = (source as ToolStripMenuItem).Text;
                
                Node g = this.Editor.Molecule;
                // TheCanvas falls back to the editor's renderer when the tool has none yet.
                if (this.TheCanvas == null)
                {
                    this.TheCanvas = this.Editor.Renderer;
                }



                if (command.Equals(GROUPC) || command.Equals(GROUP))
                {
                    GroupUngroupUndoableEdit un = new GroupUngroupUndoableEdit(GroupUngroupUndoableEdit.TYPE.GROUP);


                    if (un != null)
                    {
                        // The edit receives the selected objects and its parent editor and is
                        // added to the undo history before Redo performs the grouping.
                        un.AddChildrenlist(Chemistry.FragmentGroup.GetObjectListFromSelection(this.Editor.Selection));
                        un._parent = this.Editor;
                        this.Editor.UndoManager.AddEdit(un);

                        un.Redo();
                        // After Redo the members of _fg are deselected and the group itself is
                        // selected in their place.
                        if (un._fg != null)
                        {
                            foreach (ChemGraphicsObject cgo in un._fg)
                            {
                                if (cgo != null)
                                {
                                    cgo.Selected = false;
                                }       
                            }
                        }
                        this.Editor.SelectObject(un._fg);
                        
                    }
                }
                else if (command.Equals(UNGROUPC) || command.Equals(UNGROUP))
                {
                    ArrayList children = Chemistry.FragmentGroup.GetObjectListFromSelection(this.Editor.Selection);
                    ArrayList uned = new ArrayList();
                    // One UNGROUP edit is made per fragment group found among the selected
                    // objects; other nodes are skipped.
                    foreach (Node n in children)
                    {
                        if (n is Chemistry.FragmentGroup)
                        {
                            GroupUngroupUndoableEdit un = new GroupUngroupUndoableEdit(GroupUngroupUndoableEdit.TYPE.UNGROUP);
                            un._parent = this.Editor;
                            un._fg = n as Chemistry.FragmentGroup;
                            if (un._fg != null)
                            {
                                foreach (ChemGraphicsObject cgo in un._fg)
                                {
                                    if (cgo != null)
                                    {
                                        // Members are marked selected before their group is
                                        // dissolved.
                                        cgo.Selected = true;
                                    }
                                }
                            }


                         
                            uned.Add(un);
                            this.Editor.UndoManager.AddEdit(un);
                        }
                    }

                    // Redo runs only after every group has its edit in the undo history, so the
                    // walk over children finishes before any group is taken apart.
                    foreach (object ed in uned)
                    {
                        (ed as GroupUngroupUndoableEdit).Redo();
                    }
                }
                
                // Reset, Refresh and the listener notification run for either command, and also
                // when the command matched neither.
                this.Editor.Renderer.Reset();

                this.Editor.Renderer.Refresh();
                // Added outside an undo block, whose end would tell the tab and title of the change.
                this.Editor.UndoManager.FireStateChangedListeners();


            }
        }
    }
 }
