/*
 * Lets the user build and edit R-group queries on a molecule canvas. It labels atoms with group
 * numbers, drags fragments, group labels, logic info blocks and attachment asterisks, adds
 * fragments to group definitions and edits the group logic (occurrence, frequency, rest-H and
 * if-then). A press records what was hit in the picked fields, drags move those picks by the
 * pointer delta, and a release either treats the gesture as a click (dialogs, or recording
 * pickedCanvasObject for the context menu) or settles the drop. CleanUp then clears the picks,
 * restores the default hit-test set and closes the undo block. The inRGroup array is shared by the
 * chooser dialogs, which fill it through their button handlers, and by setAtomRGroups and
 * SelectedFragmentRgroupNumber, which read it afterwards.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using CALSARIX.Draw.Chemistry;
using CALSARIX.Draw.Gui;
using CALSARIX.Draw.Modules.Editor.Dialogs;
using CALSARIX.Draw.Nodes;
using CALSARIX.Draw.Rendering;
using CALSARIX.Draw.Renderer.Preferences;
using CALSARIX.Draw.Utils;

namespace CALSARIX.Draw.Modules.Editor.Tools
{
    /// <summary>
    /// All interaction state lives in instance fields, so one instance follows one gesture at a
    /// time. MouseDragged acts on at most one pick per event, checking pickedFragment first, then
    /// pickedRgroup, then pickedLogicInfo, and finally a held attachment point with its dummy atom.
    /// </summary>
    [Serializable, EditorBrowsable(EditorBrowsableState.Never)]
    public class RGroupTool : EditorTool
    {
        #region enum

        /// <summary>
        /// Chosen from the widget's "mode" attribute in the constructor. Only QUERY makes
        /// setAtomRGroups create missing group definitions and logic items for newly checked
        /// groups. Atom only writes the labels and the atom name.
        /// </summary>
        private enum Mode
        {
            Atom,
            QUERY
        }

        #endregion

        #region constants

        /// <summary>
        /// Group numbers run from 1 to this value. inRGroup gets one extra slot so that a group
        /// number can be used as its index directly. Every loop over groups starts at 1, so slot 0
        /// is never read by those loops.
        /// </summary>
        private static int maximumRGroups = 32;
        private static int buttonPixels = 26;
        private static Size buttonSize = new Size(buttonPixels, buttonPixels);
        private static int[] buttonInsets = new[] {0, 0, 0, 0};

        /// <summary>
        /// The default set of node types the tool reacts to. CleanUp restores it at the end of
        /// every gesture and every menu-driven fragment move.
        /// </summary>
        public static readonly NodeProperty[] selectAllButBonds =
        {
            Atom.OTYPE,
            Fragment.OTYPE,
            Rgroup.OTYPE,
            RgroupLogicItem.OTYPE,
            RgroupLogicInfo.OTYPE
        };

        /// <summary>
        /// Installed on the first real drag of a fragment, group label or logic info block. While a
        /// drag runs, only group labels count as handled objects.
        /// </summary>
        public static readonly NodeProperty[] selectRgroups =
        {
            Rgroup.OTYPE
        };

        public static readonly NodeProperty[] selectLogicInfo =
        {
            RgroupLogicInfo.OTYPE
        };

        /// <summary>
        /// Installed by grabAttachmentPoint for the duration of an asterisk drag.
        /// </summary>
        public static readonly NodeProperty[] selectAtoms =
        {
            Atom.OTYPE
        };

        /// <summary>
        /// Installed while a removed or copied fragment follows the mouse, so that no object under
        /// the pointer is handled until the release places the fragment.
        /// </summary>
        public static readonly NodeProperty[] selectNone = Array.Empty<NodeProperty>();

        #endregion

        #region members

        /// <summary>
        /// Replaced by a new dialog each time DisplayLogicDialog runs. It holds no state between
        /// calls.
        /// </summary>
        private RgroupLogicDialog1 logicDialog = null;
        /// <summary>
        /// The last pointer position in object coordinates. It is set on press and advanced after
        /// every drag or move event, so each event translates by the distance moved since the
        /// previous event, not since the press.
        /// </summary>
        private double lastX;
        private double lastY;
        /// <summary>
        /// A copy of the picked fragment's first atom position, taken on press. MouseReleased uses
        /// it to move the fragment back when the drop target group cannot accept it.
        /// </summary>
        private Point3d startingAtomPosition = null;

        /// <summary>
        /// Recorded only on a click release. The context menu commands in menuItem_click read it
        /// and reset it to null, and MousePressed clears it as well, so a command always refers to
        /// the most recent click.
        /// </summary>
        [CleanupHint(CleanupHint.Hint.SetNull)]
        private CanvasObject pickedCanvasObject = null;

        /// <summary>
        /// Holds the atom under the pointer on press. MouseReleased replaces it with the atom under
        /// the release point, which dropAttachmentPoint then uses as the drop target and
        /// setAtomRGroups as the atom being labelled.
        /// </summary>
        [CleanupHint(CleanupHint.Hint.SetNull)]
        private Atom myPickedAtom = null;

        /// <summary>
        /// A temporary, blank-named atom added to the molecule while an attachment asterisk is
        /// dragged. dropAttachmentPoint destroys it.
        /// </summary>
        [CleanupHint(CleanupHint.Hint.SetNull)]
        private Atom dummyAtom = null;

        /// <summary>
        /// The atom whose asterisk was grabbed. CleanUp does not clear it, so the chooseRg command
        /// can fall back to it after the gesture has ended.
        /// </summary>
        [CleanupHint(CleanupHint.Hint.SetNull)]
        private Atom originalAttachmentAtom = null;

        /// <summary>
        /// Always the top-level fragment once set by a press or by a menu command. While it is
        /// non-null and no button is held, MouseMoved keeps translating it.
        /// </summary>
        [CleanupHint(CleanupHint.Hint.SetNull)]
        internal Fragment pickedFragment;

        /// <summary>
        /// Set when a press picks something movable and cleared by the first drag event that really
        /// moves. That first event also opens the undo block and swaps the hit-test set.
        /// </summary>
        private bool firstDrag = false;

        [CleanupHint(CleanupHint.Hint.SetNull)]
        private RgroupLogicItem pickedRLogic = null;

        [CleanupHint(CleanupHint.Hint.SetNull)]
        private RgroupLogicInfo pickedLogicInfo = null;

        [CleanupHint(CleanupHint.Hint.SetNull)]
        internal Rgroup pickedRgroup = null;

        /// <summary>
        /// Text of the last frequency button clicked. editRLogic empties it before and after
        /// showing the dialog, so a dialog closed without a click changes nothing.
        /// </summary>
        private string selectedText = string.Empty;

        /// <summary>
        /// Refreshed from the renderer on every object press. It selects the Isis or Ixlarix
        /// behaviour in the menus, the logic updates and the frequency dialog.
        /// </summary>
        private ApplicationMode mode = ApplicationMode.Isis;
        private Mode toolMode = Mode.QUERY;
        /// <summary>
        /// -1 when no asterisk is held, otherwise 1 or 2 for the asterisk being dragged. It goes
        /// back to -1 when dropAttachmentPoint finishes.
        /// </summary>
        private int pickedAttachmentPoint = -1;
        /// <summary>
        /// Written by the chooser button handlers. It is reset to -1 before the add-to-group dialog
        /// opens, so a dialog confirmed without a click adds nothing.
        /// </summary>
        private int pickedRgroupNumber = -1;

        /// <summary>
        /// Entry n is true when group n is ticked in the most recent chooser dialog.
        /// createRGroupPanel rebuilds it from the atom's labels before the dialog opens.
        /// </summary>
        [CleanupHint(CleanupHint.Hint.NoChange)]
        private bool[] inRGroup = new bool[maximumRGroups + 1];

        /// <summary>
        /// The current hit-test set. It changes during drags and menu moves and is returned through
        /// HandledObjectTypes.
        /// </summary>
        [CleanupHint(CleanupHint.Hint.NoChange)]
        private NodeProperty[] toolObjectTypes = selectAllButBonds;

        #endregion

        #region Constructor

        public RGroupTool(GenericEditorModule editor, Widget w) : base(editor, w)
        {
            // The widget's "mode" attribute selects Atom or QUERY, case-insensitively; an unknown
            // name throws.
            String modeName = w.GetAttributeValue("mode");
            // When the attribute is missing or empty, toolMode keeps its default of QUERY.
            if (modeName != null && modeName.Length > 0)
                toolMode = (Mode) Enum.Parse(typeof(Mode), modeName, true);
        }

        #endregion

        #region properties

        private TemplateTool TemplateTool
        {
            get
            {
                if (Editor == null)
                    return null;

                TemplateTool templateTool = null;
                try
                {
                    // The template tool is looked up by type name; when the editor does not have
                    // one, a new one is built from the editor with no widget. A failure is logged
                    // and null is returned.
                    var type = Type.GetType("CALSARIX.Draw.Modules.Editor.Tools.TemplateTool");
                    templateTool = (TemplateTool) Editor.GetTool(type);
                    if (templateTool == null)
                    {
                        var paramObjs = new object[] {Editor, null};
                        templateTool = (TemplateTool) Activator.CreateInstance(type, paramObjs);
                    }
                }
                catch (Exception err)
                {
                    Log.Error(err, "Couldn't load TemplateTool");
                }

                return templateTool;
            }
        }

        /// <summary>
        /// Reads inRGroup as last filled by a chooser dialog, so its result depends on which dialog
        /// ran most recently.
        /// </summary>
        public virtual int SelectedFragmentRgroupNumber
        {
            get
            {
                // Returns the lowest group number ticked in the chooser, or 0 when none is ticked.
                for (var i = 1; i <= maximumRGroups; i++)
                {
                    if (inRGroup[i])
                        return i;
                }

                return 0;
            }
        }

        /// <summary>
        /// Changes while a gesture runs (selectRgroups, selectAtoms, selectNone) and returns to
        /// selectAllButBonds after CleanUp.
        /// </summary>
        public override NodeProperty[] HandledObjectTypes => toolObjectTypes;

        private void setHandledObjectTypes(NodeProperty[] newTypes)
        {
            toolObjectTypes = newTypes;
        }

        #endregion

        #region get methods

        /// <summary>
        /// Returns null when the group is null, when it has no logic item, or when the item has no
        /// occurrence string. AddMenuItemsToPopup uses a null result to hide the frequency command.
        /// </summary>
        private string getOccurence(Rgroup rg)
        {
            String occurence = null;
            if (rg != null)
            {
                RgroupLogicItem rl = (RgroupLogicItem)rg.GetChild(RgroupLogicItem.OTYPE);
                if (rl != null)
                {
                    occurence = rl.GetStringProperty(RgroupLogicItem.OCCURENCE);
                }
            }

            return occurence;
        }

        #endregion

        #region event handling

        /// <summary>
        /// Keeps the canvas so that updateEditorCanvas and ArrangeFragmentInRgroup can reach it
        /// later, even for presses on empty space.
        /// </summary>
        public override bool MousePressed(MouseEventArgs e, Canvas canvas)
        {
            TheCanvas = canvas;
            return base.MousePressed(e, canvas);
        }

        /// <summary>
        /// The checks run in this order: an attachment asterisk first, then an atom's fragment, a
        /// bond's fragment or a rendered fragment, and last a group label or logic info block. Only
        /// the first match is prepared for dragging. The method always returns true.
        /// </summary>
        public override bool MousePressed(MouseEventArgs e, CanvasObject canvasObject)
        {
            base.MousePressed(e, canvasObject);
            TheCanvas = canvasObject.TheCanvas;
            if (TheCanvas != null)
            {
                // The canvas is cast to MoleculeRenderer here, so the tool expects to be used on a
                // molecule renderer canvas.
                mode = ((MoleculeRenderer) TheCanvas).Mode;
                // Screen pixels are converted to object coordinates, which is the space that
                // Translate and the atom positions use.
                lastX = TheCanvas.objectx(e.X);
                lastY = TheCanvas.objecty(e.Y);
                myPickedAtom = canvasObject.GetRenderedAtom();
                // When an asterisk is grabbed, no fragment, label or logic info is picked, so the
                // drag moves only the dummy atom.
                if (!grabAttachmentPoint(canvasObject))
                {
                    if (myPickedAtom != null)
                    {
                        pickedFragment = (Fragment) myPickedAtom.GetParent(Fragment.OTYPE);
                    }
                    else
                    {
                        // With no atom hit, a bond is tried before the rendered fragment. The
                        // bond's owning fragment becomes the pick.
                        pickedBond = canvasObject.GetRenderedBond();
                        if (pickedBond != null)
                            pickedFragment = (Fragment) pickedBond.GetParent(Fragment.OTYPE);
                        else
                            pickedFragment = canvasObject.GetRenderedFragment();
                    }

                    if (pickedFragment != null)
                    {
                        var atom = (Atom) pickedFragment.GetChild(Atom.OTYPE);
                        if (atom != null)
                            startingAtomPosition = new Point3d(atom.Xyz);

                        // The fragment's first atom position is recorded before the fragment is
                        // lifted to its top-level parent, so a rejected drop can be undone.
                        if (pickedFragment != null)
                            pickedFragment = pickedFragment.GetTopFragParent();

                        firstDrag = true;
                    }

                    // Group labels and logic info can be picked only when neither an atom nor a
                    // fragment was hit.
                    if (myPickedAtom == null && pickedFragment == null)
                    {
                        pickedRgroup = (Rgroup) canvasObject.GetRenderedOfType(typeof(Rgroup));
                        if (pickedRgroup != null)
                            firstDrag = true;
                        else
                        {
                            pickedLogicInfo = (RgroupLogicInfo) canvasObject.GetRenderedOfType(typeof(RgroupLogicInfo));
                            if (pickedLogicInfo != null)
                                firstDrag = true;
                        }
                    }
                }
            }

            // Cleared so that only a click release, and not a press, sets the object the context
            // menu commands act on.
            pickedCanvasObject = null;
            return true;
        }

        /// <summary>
        /// Returns true only when something was translated, letting the caller decide whether to
        /// repaint.
        /// </summary>
        public override bool MouseDragged(MouseEventArgs e, Canvas d)
        {
            var modified = false;
            // A click must not move anything, so the first drag event is ignored until the pointer
            // has moved beyond a click. Later events always move.
            if (!firstDrag || !EventWasClick(e))
            {
                var x = d.objectx(e.X);
                var y = d.objecty(e.Y);
                
                // For example, with lastX at 1.0 and the pointer now at 1.4, xDelta is 0.4. lastX
                // then becomes 1.4, so the next event moves only by the new distance.
                var xDelta = x - lastX;
                var yDelta = y - lastY;

                if (pickedFragment != null)
                {
                    if (firstDrag)
                    {
                        firstDrag = false;
                        Editor.EditorCursor = Cursors.Hand;
                        // From here until CleanUp only group labels are hit-tested, so whatever
                        // lies under the pointer at release can be read as a possible target
                        // group.
                        setHandledObjectTypes(selectRgroups);
                        // The first real drag opens an undo block that CleanUp closes on release,
                        // so the whole drag undoes in one step.
                        Editor.BeginUndoBlock("fragment translation");
                    }

                    pickedFragment.Translate(xDelta, yDelta);
                    modified = true;
                }
                else if (pickedRgroup != null)
                {
                    if (firstDrag)
                    {
                        firstDrag = false;
                        Editor.EditorCursor = Cursors.Hand;
                        setHandledObjectTypes(selectRgroups);
                        Editor.BeginUndoBlock("rgroup translation");
                    }

                    // Each translated node moves by the same delta, which keeps the label, its
                    // member fragments and its logic item in the same relative positions.
                    pickedRgroup.Translate(xDelta, yDelta);
                    // The group label, its member fragments and its logic item move together so
                    // the definition stays in one piece.
                    var fragments = pickedRgroup.GetChildrenOfType(Fragment.OTYPE);
                    if (fragments != null)
                    {
                        for (var i = fragments.Count - 1; i >= 0; i--)
                        {
                            ((Fragment) fragments[i]).Translate(xDelta, yDelta);
                        }
                    }

                    var r1Li = (RgroupLogicItem) pickedRgroup.GetChild(RgroupLogicItem.OTYPE);
                    if (r1Li != null)
                        r1Li.Translate(xDelta, yDelta);

                    modified = true;
                }
                else if (pickedLogicInfo != null)
                {
                    if (firstDrag)
                    {
                        firstDrag = false;
                        Editor.EditorCursor = Cursors.Hand;
                        setHandledObjectTypes(selectRgroups);
                        Editor.BeginUndoBlock("rgroup logic translation");
                    }

                    // A logic info block moves alone; its group labels and fragments stay where
                    // they are.
                    pickedLogicInfo.Translate(xDelta, yDelta);
                    modified = true;
                }
                else if (pickedAttachmentPoint >= 0 && dummyAtom != null)
                {
                    dummyAtom.Translate(xDelta, yDelta);
                    modified = true;
                }

                lastX = x;
                lastY = y;
            }

            return modified;
        }

        public override bool MouseDragged(MouseEventArgs e, CanvasObject canvasObject)
        {
            // Drags over an object are handled exactly like drags over empty canvas, using the
            // object's own canvas.
            return MouseDragged(e, canvasObject.TheCanvas);
        }

        /// <summary>
        /// A click with nothing recorded opens editing dialogs and records the object for the
        /// context menu. Any other release settles a drag: it drops a held asterisk and adds a
        /// dragged fragment to the group it was dropped on.
        /// </summary>
        public override bool MouseReleased(MouseEventArgs ev, CanvasObject canvasObject)
        {
            TheCanvas = canvasObject.TheCanvas;
            Editor.EditorCursor = Cursors.Default;

            // The atom under the release point replaces the pressed atom. For an asterisk drag
            // this makes it the drop target.
            myPickedAtom = canvasObject.GetRenderedAtom();
            // Releases over a reagent fragment are ignored and all drag state is cleared.
            if (Editor.CheckForReagentFragment(myPickedAtom))
            {
                CleanUp();
                return false;
            }

            // pickedCanvasObject was cleared on press, so after a normal press and click release
            // this branch runs.
            if (EventWasClick(ev) && pickedCanvasObject == null)
            {
                base.MouseReleased(ev, canvasObject);
                pickedCanvasObject = canvasObject;

                // Logic items are looked for only when no atom is under the pointer.
                if (myPickedAtom == null)
                    pickedRLogic = (RgroupLogicItem) canvasObject.GetRenderedOfType(typeof(RgroupLogicItem));

                // When the click lands on a logic item, the frequency dialog opens. Otherwise a
                // logic info block opens the full logic dialog. The label chooser below can still
                // run after either one if an atom was hit.
                if (pickedRLogic != null)
                {
                    Editor.BeginUndoBlock("set rgroup frequency");
                    editRLogic(pickedRLogic);
                    Editor.EndUndoBlock();
                }
                else
                {
                    pickedLogicInfo = (RgroupLogicInfo) canvasObject.GetRenderedOfType(typeof(RgroupLogicInfo));
                    if (pickedLogicInfo != null)
                    {
                        Editor.BeginUndoBlock("set rgroup logic");
                        DisplayLogicDialog();
                        Editor.EndUndoBlock();
                    }
                }

                if (myPickedAtom != null)
                {
                    // Clicking an asterisk does not open the group chooser; the user is told to
                    // drag it instead.
                    if (canvasObject.hasTag("attachment1") || canvasObject.hasTag("attachment2"))
                    {
                        MessageBox.Show(Editor.Integrator as Form,
                            "To move attachment point:\nDrag asterisk to another atom.", "Attachment Point",
                            MessageBoxButtons.OK,
                            MessageBoxIcon.Exclamation);
                        myPickedAtom = null;
                    }
                }

                // Clicking a plain atom opens the chooser, prefilled with the atom's current
                // labels.
                if (myPickedAtom != null)
                    DisplayChooseRgDialog(myPickedAtom, TheCanvas);
            }
            else
            {
                // A grabbed attachment point always has value 1 or 2, so "> 0" covers every real
                // grab.
                if (pickedAttachmentPoint > 0)
                    dropAttachmentPoint();

                // A group label picked on press takes priority. Otherwise the label under the
                // release point becomes the drop target.
                if (pickedRgroup == null)
                    pickedRgroup = (Rgroup) canvasObject.GetRenderedOfType(typeof(Rgroup));

                if (pickedRgroup != null && pickedFragment != null)
                {
                    // A fragment cannot join a group whose number it already uses. Dropping it on
                    // such a group undoes the drag by moving the fragment back to where its first
                    // atom started.
                    if (canFragmentBeAddedToRgroup(pickedFragment, pickedRgroup))
                    {
                        // make sure that enough attachment points are available
                        Rgroup.AddAttachmentPointsToFrag(pickedFragment, pickedRgroup.AttachmentCount, null);
                        ArrangeFragmentInRgroup(pickedFragment, pickedRgroup);
                        Rgroup.AddFragmentToRgroup(pickedRgroup, pickedFragment);
                    }
                    else
                    {
                        // moved back within the same rgroup
                        var atom = (Atom) pickedFragment.GetChild(Atom.OTYPE);
                        // For example, if the first atom started at (1, 1) and now sits at (3, 2),
                        // the fragment is translated by (-2, -1) back to its start.
                        if (atom != null && startingAtomPosition != null)
                        {
                            var atomPos = atom.Xyz;
                            var deltaX = startingAtomPosition.x - atomPos.x;
                            var deltaY = startingAtomPosition.y - atomPos.y;
                            pickedFragment.Translate(deltaX, deltaY);
                        }
                    }
                }

                pickedCanvasObject = null;
            }

            // CleanUp runs for both click and drag releases, so the undo block opened by a drag is
            // closed and all picks are reset before the canvas is redrawn.
            CleanUp();
            updateEditorCanvas();

            return true;
        }

        /// <summary>
        /// Prefills the chooser with the atom's current labels. Only when OK is pressed is
        /// setAtomRGroups applied to the atom, inside a single undo block. Cancelling leaves the
        /// atom unchanged, although inRGroup keeps whatever the dialog left in it.
        /// </summary>
        private void DisplayChooseRgDialog(Atom atom, Canvas canvas)
        {
            PropertiesDialog chooseRGroupDialog = null;
            var labelLocations = atom.GetArrayListProperty(Atom.RGROUP_LABELLOCATION);
            Rgroup rGroupParent = null;
            // The group is found through the atom's fragment. Its number is passed on so that the
            // chooser disables that group's button.
            if (atom.GetParent(Fragment.OTYPE) != null &&
                atom.GetParent(Fragment.OTYPE).GetParent(Rgroup.OTYPE) is Rgroup)
            {
                rGroupParent = atom.GetParent(Fragment.OTYPE).GetParent(Rgroup.OTYPE) as Rgroup;
            }

            // The first argument is passed as false; createRGroupPanel builds the same checkbox
            // grid either way.
            chooseRGroupDialog = createRGroupPanel(false, labelLocations, rGroupParent);
            if (chooseRGroupDialog != null)
            {
                if (chooseRGroupDialog.ShowDialog() == DialogResult.OK)
                {
                    Editor.BeginUndoBlock("add rgroup");
                    setAtomRGroups(canvas);
                    Editor.EndUndoBlock();
                    Editor.Refresh();
                }
            }
        }

        /// <summary>
        /// Redirects the hover to the first canvas object of the top-level fragment. The recursion
        /// stops because a top-level fragment is its own top parent. Anything else falls through to
        /// the base handling.
        /// </summary>
        public override bool ObjectEntered(MouseEventArgs e, CanvasObject canvasObject)
        {
            if (canvasObject != null)
            {
                var frag = canvasObject.GetRenderedFragment();
                if (frag != null)
                {
                    var topfrag = frag.GetTopFragParent();
                    // Hovering any part of a nested fragment highlights its top-level fragment, so
                    // the whole fragment reads as one target.
                    if (topfrag != null && topfrag != frag)
                    {
                        var firstCO = TheCanvas.GetFirstCanvasObjectForNode(topfrag);
                        if (firstCO != null)
                        {
                            return ObjectEntered(e, firstCO);
                        }
                    }
                }
                else if (!ObjectIsHandled(canvasObject))
                {
                    var cgo = GetChildObjectFromCanvasObject(canvasObject);
                    if (cgo != null)
                    {
                        var parent = cgo.GetParent(Fragment.OTYPE) as Fragment;
                        if (parent != null)
                        {
                            parent = parent.GetTopFragParent();
                            var firstCO = TheCanvas.GetFirstCanvasObjectForNode(parent);
                            if (firstCO != null)
                            {
                                return ObjectEntered(e, firstCO);
                            }
                        }
                    }
                }
            }

            return base.ObjectEntered(e, canvasObject);
        }

        /// <summary>
        /// Mirrors ObjectEntered. It clears the highlight on the top-level fragment's first canvas
        /// object and returns true, or defers to the base handling when there is no such highlight
        /// to clear.
        /// </summary>
        public override bool ObjectExited(MouseEventArgs e, CanvasObject canvasObject)
        {
            if (canvasObject != null)
            {
                var frag = canvasObject.GetRenderedFragment();
                if (frag != null)
                {
                    var topfrag = frag.GetTopFragParent();
                    if (topfrag != null && topfrag != frag)
                    {
                        var firstCO = TheCanvas.GetFirstCanvasObjectForNode(topfrag);
                        if (firstCO != null && firstCO.Highlight)
                        {
                            firstCO.Highlight = false;
                            return true;
                        }
                    }
                }
                else if (!ObjectIsHandled(canvasObject))
                {
                    var cgo = GetChildObjectFromCanvasObject(canvasObject);
                    if (cgo != null)
                    {
                        var parent = cgo.GetParent(Fragment.OTYPE) as Fragment;
                        if (parent != null)
                        {
                            parent = parent.GetTopFragParent();
                            var firstCO = TheCanvas.GetFirstCanvasObjectForNode(parent);
                            if (firstCO != null && firstCO.Highlight)
                            {
                                firstCO.Highlight = false;
                                return true;
                            }
                        }
                    }
                }
            }

            return base.ObjectExited(e, canvasObject);
        }

        /// <summary>
        /// The offered commands depend on the node under the menu, held in childObject: a group
        /// label, an atom, or a fragment that was picked on press. Items that match none of the
        /// rules are left out.
        /// </summary>
        public override void AddMenuItemsToPopup(ArrayList currentMenuItems, EventArgs ev, CanvasObject canvasObject,
            Canvas canvas)
        {
            // Each popup starts from an empty active list, so items from an earlier menu never
            // carry over.
            ClearActiveMenuItems();
            if (currentMenuItems != null)
            {
                for (var i = 0; i < currentMenuItems.Count; i++)
                {
                    var menuItem = (Component) currentMenuItems[i];
                    var menuName = string.Empty;
                    // Items that are not DrawMenuItem keep an empty name, so none of the name
                    // checks below match them.
                    if (menuItem is DrawMenuItem)
                        menuName = ((DrawMenuItem) menuItem).MenuName;
                    if (childObject is Rgroup)
                    {
                        // Group commands are offered only when a group label is under the menu;
                        // those that need members are disabled for an empty group.
                        if (string.Compare(menuName, "restH") == 0 || string.Compare(menuName, "selectRgroupMembers") == 0 || string.Compare(menuName, "SetRgroupFrequency") == 0 || string.Compare(menuName, "ExcludeRgroup") == 0 || string.Compare(menuName, "deleteRgroup") == 0 || string.Compare(menuName, "in(ex)clude") == 0 || string.Compare(menuName, "rlogic") == 0)
                        { 
                            // The list of member fragments decides whether member-dependent
                            // commands are enabled. A null list or an empty list both count as no
                            // members.
                            var rgChidren = childObject.GetChildrenOfType(Fragment.OTYPE);
                            if (string.Compare(menuName, "ExcludeRgroup") == 0)
                            {
                                // ExcludeRgroup is offered only in Isis mode. Its check mark
                                // mirrors the logic item's excluded state, and it stays unchecked
                                // when the group has no logic item.
                                if (mode == ApplicationMode.Isis)
                                {
                                    if (menuItem is DrawMenuItem drawMenuItem)
                                    {
                                        if (rgChidren == null || rgChidren.Count == 0)
                                            drawMenuItem.Enabled = false;
                                        else
                                        {
                                            drawMenuItem.Enabled = true;
                                            var rLogic = (RgroupLogicItem) ((Rgroup) childObject).GetChild(RgroupLogicItem.OTYPE);
                                            if (rLogic != null && rLogic.IsExcluded)
                                                drawMenuItem.Checked = true;
                                            else
                                                drawMenuItem.Checked = false;
                                        }
                                    }

                                    AddToActiveMenuItems(menuItem, Rgroup.OTYPE);
                                }
                            }
                            else if (string.Compare(menuName, "SetRgroupFrequency") == 0)
                            {
                                // Frequency is offered only when the picked group already has an
                                // occurrence set.
                                if (getOccurence(pickedRgroup) != null)
                                {
                                    if (menuItem is MenuItem menuItem1)
                                    {
                                        if (rgChidren == null || rgChidren.Count == 0)
                                            menuItem1.Enabled = false;
                                        else
                                            menuItem1.Enabled = true;
                                    }

                                    AddToActiveMenuItems(menuItem, Rgroup.OTYPE);
                                }
                            }
                            else if (string.Compare(menuName, "restH") == 0 || string.Compare(menuName, "selectRgroupMembers") == 0)
                            {
                                // The enabled state is set only for items that derive from Menu;
                                // other item kinds are added as they are.
                                if (menuItem is System.Windows.Forms.Menu)
                                {
                                    if (rgChidren == null || rgChidren.Count == 0)
                                        ((MenuItem) menuItem).Enabled = false;
                                    else
                                        ((MenuItem) menuItem).Enabled = true;
                                }

                                AddToActiveMenuItems(menuItem, Rgroup.OTYPE);
                            }
                            else
                            {
                                // deleteRgroup, in(ex)clude and rlogic are added without any
                                // condition once a group label is under the menu.
                                AddToActiveMenuItems(menuItem, Rgroup.OTYPE);
                            }
                        }
                    }
                    else if (childObject is Atom atom)
                    {
                        if (string.Compare(menuName, "chooseRg") == 0)
                        {
                            AddToActiveMenuItems(menuItem, Atom.OTYPE);
                        }
                        else if (string.Compare(menuName, "secondAttach") == 0)
                        {
                            // The second-attachment command applies only to labelled atoms with at
                            // least two bonds.
                            if (atom.IsRgroupAtom() && atom.BondCount >= 2)
                            {
                                AddToActiveMenuItems(menuItem, Atom.OTYPE);
                            }
                        }
                    }
                    else if (childObject is Fragment && pickedFragment != null)
                    {
                        // AtomsAll is used here, so atoms anywhere in the fragment count toward
                        // the non-empty check.
                        System.Collections.ArrayList atomList = pickedFragment.AtomsAll;
                        NoStruct nostruct = pickedFragment.GetChild(NoStruct.OTYPE) as NoStruct;

                        //do not add Menu Items if there are no Atoms in the Fragment or NoStruct 
                        if ((atomList != null && atomList.Count > 0) || nostruct != null)
                        {
                            // Members of a group get the move, remove, delete, copy and select
                            // commands. Free fragments get add, delete, copy and select.
                            if (pickedFragment.GetParent(Rgroup.OTYPE) is Rgroup)
                            {
                                if (String.Compare(menuName, "moveFragmentToRgroup") == 0)
                                {
                                   // Moving a member needs at least one other group in the
                                   // molecule.
                                   int rgroupCount = ((pickedFragment.GetParent(Molecule.OTYPE) as Molecule).Rgroups.Count);
                                    if (rgroupCount > 1)
                                        AddToActiveMenuItems(menuItem, Fragment.OTYPE);
                                }
                                else if (String.Compare(menuName, "removeMember") == 0 ||
                                         string.Compare(menuName, "deleteFragment") == 0 ||
                                         string.Compare(menuName, "copyFragment") == 0 ||
                                         string.Compare(menuName, "selectFragment") == 0)
                                {
                                    AddToActiveMenuItems(menuItem, Fragment.OTYPE);
                                }
                            }
                            else
                            {
                                if ((String.Compare(menuName, "addFragmentToRgroup") == 0 ||
                                     string.Compare(menuName, "deleteFragment") == 0 ||
                                     string.Compare(menuName, "copyFragment") == 0 ||
                                     string.Compare(menuName, "selectFragment") == 0))
                                {
                                    if (string.Compare(menuName, "addFragmentToRgroup") == 0)
                                    {
                                        // Adding is offered only when at least one group in the
                                        // molecule does not already use a number the fragment
                                        // carries.
                                        if (canFragmentBeAddedToAnyRgroup(pickedFragment))
                                            AddToActiveMenuItems(menuItem, Fragment.OTYPE);
                                    }
                                    else
                                    {
                                        AddToActiveMenuItems(menuItem, Fragment.OTYPE);
                                    }
                                }
                            }
                        }
                    }
                }
            }

            // A mouse event places the menu at the pointer; any other event places it at the
            // origin.
            if (ev is MouseEventArgs)
                DisplayMenuItems(((MouseEventArgs) ev).X, ((MouseEventArgs) ev).Y, false);
            else
                DisplayMenuItems(0, 0, false);
        }

        /// <summary>
        /// A release on empty canvas also ends the gesture. For example, it places a fragment that
        /// was following the mouse after removeMember or copyFragment, because CleanUp clears
        /// pickedFragment.
        /// </summary>
        public override bool MouseReleased(MouseEventArgs e, Canvas canvas)
        {
            CleanUp();
            updateEditorCanvas();
            pickedCanvasObject = null;
            return true;
        }

        public override bool MouseMoved(MouseEventArgs e, CanvasObject canvasObject)
        {
            // Moves over an object are handled exactly like moves over empty canvas.
            return MouseMoved(e, canvasObject.TheCanvas);
        }

        /// <summary>
        /// After removeMember or copyFragment, pickedFragment follows the mouse without a button
        /// held until the next release places it.
        /// </summary>
        public override bool MouseMoved(MouseEventArgs e, Canvas canvas)
        {
            // For example, with lastX at 2.0 and the pointer moving to 2.3, the fragment shifts by
            // 0.3 and lastX becomes 2.3. Returning false when nothing is held leaves the move to
            // other handling.
            if (pickedFragment != null)
            {
                var currX = canvas.objectx(e.X);
                var currY = canvas.objecty(e.Y);
                pickedFragment.Translate(currX - lastX, currY - lastY);
                lastX = currX;
                lastY = currY;
                Editor.Renderer.Refresh();
                return true;
            }
            else
            {
                return false;
            }
        }

        #endregion

        /// <summary>
        /// Drops any held attachment point first, because its dummy atom must not stay behind. It
        /// then resets all picks, restores the full hit-test set and closes the undo block opened
        /// by a drag.
        /// </summary>
        public override void CleanUp()
        {
            // Only a held point, with a value of 1 or 2, is dropped. pickedAttachmentPoint is
            // already -1 after a normal drop, so a second drop cannot happen.
            if (pickedAttachmentPoint > 0)
                dropAttachmentPoint();

            pickedFragment = null;
            myPickedAtom = null;
            pickedRLogic = null;
            pickedRgroup = null;
            pickedLogicInfo = null;
            // Any selection made during the gesture is cleared.
            Editor.UnselectAll();
            Editor.EditorCursor = Cursors.Default;
            setHandledObjectTypes(selectAllButBonds);
            // The undo block is closed only when the editor reports tabs.
            if (Editor.HasTabs)
            {
                Editor.EndUndoBlock();
            }
        }

        /// <summary>
        /// Returns true only when the pressed object carries an asterisk tag. The undo block opened
        /// here stays open until CleanUp closes it on release. When the method runs, myPickedAtom
        /// must already hold the atom that owns the asterisk.
        /// </summary>
        private bool grabAttachmentPoint(CanvasObject canvasObject)
        {
            var retVal = false;
            var attach1 = canvasObject.hasTag("attachment1");
            var attach2 = canvasObject.hasTag("attachment2");

            if (attach1 || attach2)
            {
                retVal = true;
                Editor.BeginUndoBlock("drag attachment point");
                
                // grabbing an attachment point
                var existingPickedAttachment = myPickedAtom.RgroupAttachmentPoint;
                // RgroupAttachmentPoint on an atom is a mask-like value: 1 or 2 for a single
                // attachment, and 3 when the atom carries both. Grabbing one point from a 3 leaves
                // the other behind, so the atom keeps 2 when attachment1 is grabbed and 1 when
                // attachment2 is grabbed.
                switch (existingPickedAttachment)
                {
                    case 1:
                    case 2:
                        pickedAttachmentPoint = existingPickedAttachment;
                        // The atom gives up its only attachment while it is being dragged;
                        // dropAttachmentPoint gives it back or moves it.
                        myPickedAtom.RgroupAttachmentPoint = 0;
                        break;
                    case 3:
                        pickedAttachmentPoint = attach1 ? 1 : 2;
                        myPickedAtom.RgroupAttachmentPoint = attach1 ? 2 : 1;
                        break;
                }

                // create a dummy atom for reattaching attachment bond 
                dummyAtom = new Atom(Editor);
                dummyAtom.SetProperty(Atom.NAME, " ");
                dummyAtom.Xyz = new Point3d(myPickedAtom.Xyz);
                // need to know the direction of the atom, so that we start from the correct direction 
                // when moving the attachment point
                var tempAttachmentDirection = attach1 ? 1 : 2;
                // The drawn asterisk position is looked up through the atom's stored direction for
                // that point and scaled by the molecule's average bond length.
                var pickedAttachmentDirection = myPickedAtom.GetAttachmentDirection(tempAttachmentDirection);
                var attachmentPos = new Point3d(myPickedAtom.GetAttachmentPosition(pickedAttachmentDirection, Editor.Molecule.AverageBondLength));
                // Subtracting the atom position and normalising turns the drawn attachment
                // position into a unit direction vector.
                attachmentPos.Subtract(myPickedAtom.Xyz);
                attachmentPos.Normalise();
                dummyAtom.Rgroup_Attachment_Direction = attachmentPos;
                dummyAtom.RgroupAttachmentPoint = tempAttachmentDirection;
                // The dummy atom is added to the molecule so that it renders and moves with drag
                // events until dropAttachmentPoint destroys it.
                myPickedAtom.Molecule.AddChild(dummyAtom);

                originalAttachmentAtom = myPickedAtom;
                // Cleared so that MouseReleased can fill it with the atom under the drop point.
                myPickedAtom = null;
                Editor.EditorCursor = Cursors.Hand;
                Editor.Renderer.Refresh();
                // While an attachment is being dragged only atoms are hit-tested, so the atom
                // under the mouse on release is the drop target.
                setHandledObjectTypes(selectAtoms);
            }

            return retVal;
        }

        /// <summary>
        /// A drop on an atom in the original atom's fragment moves the point to that atom. Any
        /// other drop, including one with no atom under the pointer, returns the point to the
        /// original atom.
        /// </summary>
        private void dropAttachmentPoint()
        {
            // Only the sign is checked here; callers test for values above 0 before calling.
            if (pickedAttachmentPoint < 0)
                return;

            // Dropping on same fragment
            if (myPickedAtom != null &&
                myPickedAtom.GetParent(Fragment.OTYPE) == originalAttachmentAtom.GetParent(Fragment.OTYPE))
            {
                // have we dropped next to another attachment point
                var newAttachmentLocation = myPickedAtom.RgroupAttachmentPoint !=
                                            0
                    ? 3
                    : pickedAttachmentPoint;
                myPickedAtom.RgroupAttachmentPoint = newAttachmentLocation;
            }
                // Dropping on a different fragment
            else
            {
                // have we dropped next to another attachment point
                var newAttachmentLocation = originalAttachmentAtom.RgroupAttachmentPoint ==
                                            0
                    ? pickedAttachmentPoint
                    : 3;
                originalAttachmentAtom.RgroupAttachmentPoint = newAttachmentLocation;
            }

            // Reset first, so that the check in CleanUp skips a second drop once this one has
            // finished.
            pickedAttachmentPoint = -1;
            // The dummy atom is only a drag aid and must not stay in the molecule after the drop.
            dummyAtom.Destroy();
            dummyAtom = null;
        }

        /// <summary>
        /// Moves the fragment into the group's display area. The start is found from the group
        /// label's box or anchor, then pushed past existing members, and finally clamped to the
        /// canvas width. For example, with an average bond length of 1.5 and a label right edge of
        /// 4.0, the start is 5.8. A member ending at 7.0 pushes it to 7.75, and a fragment whose
        /// box left edge is 0 is shifted by 7.95.
        /// </summary>
        public void ArrangeFragmentInRgroup(Fragment fragment, Rgroup rgroup)
        {
            if (fragment == null || rgroup == null)
                return;

            // get the rightmost X coordinate of the R group, and start arranging fragments there
            var avbl = Editor.Renderer.Molecule.AverageBondLength;
            var minGap = 0.2;
            double x = 0;
            double y = 0;
            BoundingBox rgroupBbox = null;
            CanvasObject rgroupCo = null;
            // The tool's own canvas is used when there is one. Otherwise the editor's drawing
            // panel canvas is used, and with neither no label box is found.
            if (TheCanvas != null)
            {
                rgroupCo = TheCanvas.GetFirstCanvasObjectForNode(rgroup);
            }
            else if (Editor != null && Editor.HasTabs && Editor.DrawingPanel.RendererCanvas != null)
            {
                rgroupCo = Editor.DrawingPanel.RendererCanvas.GetFirstCanvasObjectForNode(rgroup);
            }

            if (rgroupCo != null)
            {
                rgroupBbox = rgroupCo.BBox;
                if (rgroupBbox != null)
                {
                    // A fragment is placed 1.2 average bond lengths to the right of the group
                    // label, centred on the label vertically. Existing members push the start to
                    // half a bond length past the rightmost one.
                    x = rgroupBbox.Right + (avbl*1.2);
                    y = rgroupBbox.Top - rgroupBbox.Height/2;
                    var bottom = rgroupBbox.Bottom;
                }
            }

            // With no label box, the group's anchor position is used as the start, and when it has
            // none either the start stays at 0, 0.
            if (rgroupBbox == null)
            {
                // use the rgroup anchor position
                Point3d rgroupPos = rgroup.GetProperty(ChemGraphicsObject.XYZ) as Point3d;
                if (rgroupPos != null)
                {
                    x = rgroupPos.x;
                    y = rgroupPos.y;
                }
            }

            // Only fragments other than the incoming one are measured, so a fragment that is
            // already a member does not push itself further right.
            var allFragmentsInRgroup = rgroup.GetChildrenOfType(Fragment.OTYPE);
            if (allFragmentsInRgroup != null)
            {
                var count = allFragmentsInRgroup.Count;
                for (var i = 0; i < count; i++)
                {
                    var fragInRgroup = (Fragment) allFragmentsInRgroup[i];
                    if (fragInRgroup != fragment)
                    {
                        rgroupCo = null;
                        if (TheCanvas != null)
                        {
                            rgroupCo = TheCanvas.GetFirstCanvasObjectForNode(fragInRgroup);
                        }
                        else if (Editor != null && Editor.HasTabs && Editor.DrawingPanel.RendererCanvas != null)
                        {
                            rgroupCo = Editor.DrawingPanel.RendererCanvas.GetFirstCanvasObjectForNode(fragInRgroup);
                        }

                        if (rgroupCo != null)
                        {
                            rgroupBbox = rgroupCo.BBox;
                            var endPoint = rgroupBbox.Right + (avbl*0.5);
                            if (endPoint > x)
                                x = endPoint;
                        }
                    }
                }
            }

            // get the BBox of the incoming fragment
            var bbox = new BoundingBox();
            {
                var allAtomsInFrag = fragment.Atoms;
                if (allAtomsInFrag != null)
                {
                    for (var i = allAtomsInFrag.Count - 1; i >= 0; i--)
                    {
                        var atom = (Atom) allAtomsInFrag[i];
                        bbox.IncorporatePoint(atom.Xyz);
                        if (atom.RgroupAttachmentPoint > 0)
                        {
                            var vec = atom.SensibleAttachmentDirection;
                            // Attachment bonds are drawn 1.2 bond lengths out from the atom, so
                            // the box is stretched to include their ends.
                            vec.Scale(avbl * 1.2);
                            vec.Add(atom.Xyz);
                            bbox.IncorporatePoint(vec);
                        }
                    }
                }

                // now consider associated groups
                var allSgroupsInFrag = fragment.GetChildrenOfType(Sgroup.OTYPE);
                if (allSgroupsInFrag != null && Editor != null && Editor.Renderer != null)
                {
                    for (var i = 0; i < allSgroupsInFrag.Count; i++)
                    {
                        var sgroup = (Sgroup) allSgroupsInFrag[i];
                        var sgroupCos = Editor.Renderer.GetCanvasObjectsForNode(sgroup);
                        if (sgroupCos != null)
                        {
                            for (var j = 0; j < sgroupCos.Count; j++)
                            {
                                var thisCo = sgroupCos[j];
                                var thisBbox = thisCo.BBox;
                                if (thisBbox != null)
                                    bbox.IncorporateBoundingBox(thisBbox);
                            }
                        }
                    }
                }
                var allNostructsInFrag = fragment.GetChildrenOfType(NoStruct.OTYPE);
                if (allNostructsInFrag != null && Editor != null && Editor.Renderer != null)
                {
                    for (var i = 0; i < allNostructsInFrag.Count; i++)
                    {
                        var sgroup = (NoStruct)allNostructsInFrag[i];
                        var sgroupCos = Editor.Renderer.GetCanvasObjectsForNode(sgroup);
                        if (sgroupCos != null)
                        {
                            for (var j = 0; j < sgroupCos.Count; j++)
                            {
                                var thisCo = sgroupCos[j];
                                var thisBbox = thisCo.BBox;
                                if (thisBbox != null)
                                    bbox.IncorporateBoundingBox(thisBbox);
                            }
                        }
                    }
                }
            }

            // The fragment is aligned by its left edge and by the vertical centre of its box.
            var sourceX = bbox.Left;
            var sourceY = bbox.Top - (bbox.Height/2);

            if (TheCanvas != null)
            {
                var canvasWidth = TheCanvas.WidthObj;
                var width = (bbox.Right - sourceX);
                // The placement is clamped so that the fragment plus the 0.2 gap still fits inside
                // the canvas width.
                if ((x + minGap + width) > canvasWidth)
                    x = canvasWidth - width - minGap;
            }

            // Shifts the fragment so that its left edge is minGap right of x and its vertical
            // centre sits at y.
            var xDelta = (x + minGap) - sourceX;
            var yDelta = y - sourceY;
            fragment.Translate(xDelta, yDelta);
        }

        /// <summary>
        /// Builds the 32-checkbox chooser. inRGroup is reset and then marked from the atom's
        /// existing labels, so the dialog opens with the current state. Each checkbox click writes
        /// back into inRGroup through RgroupCheck_Clicked.
        /// </summary>
        private PropertiesDialog createRGroupPanel(bool useButtonGroup, ArrayList selectedValues,
            Rgroup currentRgParent)
        {
            // Clear current assignments
            var dialog = new RgroupDialog((Form) Editor.Integrator, "Choose Rgroups");
            for (var i = 1; i <= maximumRGroups; i++)
                inRGroup[i] = false;

            if (selectedValues != null)
            {
                for (var i = 0; i < selectedValues.Count; i++)
                {
                    var rgroupIndex = VectorUtil.GetIntFromArrayList(selectedValues, i);
                    // Each stored number indexes inRGroup directly and must lie between 0 and
                    // maximumRGroups.
                    inRGroup[rgroupIndex] = true;
                }
            }

            CheckBox button = null;
            var panel = dialog.RgroupPanel;
            var layMan = new GridLayoutManager();
            layMan.Container = panel;

            layMan.Cols = 8;
            // 32 groups in 8 columns give 4 rows.
            layMan.Rows = maximumRGroups/8;
            layMan.hGap = 1;
            layMan.vGap = 1;
            panel.SuspendLayout();
            for (var i = 1; i <= maximumRGroups; i++)
            {
                // Each checkbox shows "R" followed by its number; RgroupCheck_Clicked parses that
                // text back into the index.
                button = new CheckBox();
                button.Text = "R" + i;
                button.TextAlign = ContentAlignment.MiddleCenter;
                button.Font = ButtonFont8R;
                button.Appearance = Appearance.Button;

                button.Click += RgroupCheck_Clicked;
                if (inRGroup[i])
                    button.Checked = true;
                // An atom inside a group's own definition cannot be labelled with that same group.
                if (currentRgParent != null && currentRgParent.Number == i)
                    button.Enabled = false;
                panel.Controls.Add(button);
            }

            panel.ResumeLayout();
            return dialog;
        }

        /// <summary>
        /// Builds one toggle button per group the fragment can join. Each button click sets
        /// pickedRgroupNumber and inRGroup through RgroupButton_Clicked. The dialog grows by 35
        /// pixels for each row of five buttons.
        /// </summary>
        private PropertiesDialog createExistingRGroupPanel(bool useButtonGroup, Fragment frag)
        {
            var dialog = new CurrentRgroupDialog((Form) Editor.Integrator, "Rgroup to add fragment to:");


            // The fragment has to sit in a molecule, because the molecule's group list is read
            // directly.
            var molecule = (Molecule) frag.GetParent(Molecule.OTYPE);
            var currRg = (Rgroup) frag.GetParent(Rgroup.OTYPE);
            var rgroups = molecule.Rgroups;
            if (rgroups != null)
            {
                ToggleButton button = null;
                var container = dialog.RgroupPanel;
                var layMan = new GridLayoutManager();
                layMan.Container = container;
                layMan.InsetValues = new LayoutManager.Insets(5, 5, 5, 5);
                layMan.Cols = 5;
                // Rows are the ceiling of the group count over 5, for example 7 groups give 2
                // rows, and each row adds 35 pixels to the height.
                var rows = rgroups.Count%5 == 0 ? rgroups.Count/5 : rgroups.Count/5 + 1;
                layMan.Rows = rows;
                layMan.hGap = 2;
                layMan.vGap = 2;
                layMan.AutoResize = true;
                container.SuspendLayout();
                var size = dialog.Size;
                size.Height += 35*rows;
                dialog.Size = size;

                for (var i = 0; i < rgroups.Count; i++)
                {
                    var rgroup = (Rgroup) rgroups[i];
                    // Only groups the fragment can join are offered. The current group is never
                    // listed because the fragment already has its number, so the checks for currRg
                    // never fire.
                    if (canFragmentBeAddedToRgroup(frag, rgroup))
                    {
                        {
                            var rMemberCount = rgroup.Number;
                            button = new ToggleButton("R" + rMemberCount);
                            if (rgroup == currRg)
                                button.Checked = true;
                            button.Click += RgroupButton_Clicked;
                            if (rgroup == currRg)
                                button.Checked = true;
                            container.Controls.Add(button);
                        }
                    }
                }

                container.ResumeLayout();
            }

            return dialog;
        }

        public virtual void actionPerformed(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// Dispatches on the menu name. Most names are compared without regard to case; chooseRg
        /// and secondAttach must match exactly. Each command that changes the model wraps the
        /// change in its own undo block, and pickedCanvasObject is cleared afterwards so that the
        /// next command needs a new click.
        /// </summary>
        public override void menuItem_click(object sender, EventArgs e)
        {
            if (sender is DrawMenuItem)
            {
                var cmd = ((DrawMenuItem) sender).MenuName;
                if (cmd != null && cmd.Length > 0)
                {
                    if (string.Compare(cmd, "deleteRgroup", true) == 0)
                    {
                        // Deleting a group is delegated to Rgroup.DeleteRgroup; the canvas is
                        // refreshed only when a group label was under the click.
                        var rg = (Rgroup) pickedCanvasObject.GetRenderedOfType(typeof(Rgroup));
                        if (rg != null)
                        {
                            Editor.BeginUndoBlock("delete rgroup");
                            Rgroup.DeleteRgroup(rg);
                            Editor.EndUndoBlock();
                            updateEditorCanvas();
                        }
                    }
                    else if (string.Compare(cmd, "setRgroupFrequency", true) == 0)
                    {
                        var rg = (Rgroup) pickedCanvasObject.GetRenderedOfType(typeof(Rgroup));
                        if (rg != null)
                        {
                            // The frequency dialog opens only when the group already has a logic
                            // item; otherwise the command does nothing.
                            var rl = (RgroupLogicItem) rg.GetChild(RgroupLogicItem.OTYPE);
                            if (rl != null)
                            {
                                Editor.BeginUndoBlock("set rgroup frequency");
                                editRLogic(rl); // occurence/range dialog
                                Editor.EndUndoBlock();
                                updateEditorCanvas();
                            }
                        }
                    }
                    else if (string.Compare(cmd, "ExcludeRgroup", true) == 0)
                    {
                        if (pickedCanvasObject != null)
                        {
                            var rg = (Rgroup) pickedCanvasObject.GetRenderedOfType(typeof(Rgroup));
                            if (rg != null)
                            {
                                Editor.BeginUndoBlock("exclude rgroup");
                                // excludeRgroup toggles, so the same command also lifts an
                                // exclusion.
                                excludeRgroup(rg);
                                Editor.EndUndoBlock();
                                updateEditorCanvas();
                            }
                        }
                    }
                    else if (string.Compare(cmd, "IncludeRgroup", true) == 0)
                    {
                        if (pickedCanvasObject != null)
                        {
                            var rg = (Rgroup) pickedCanvasObject.GetRenderedOfType(typeof(Rgroup));
                            if (rg != null)
                            {
                                Editor.BeginUndoBlock("include rgroup");
                                includeRgroup(rg);
                                Editor.EndUndoBlock();
                                updateEditorCanvas();
                            }
                        }
                    }
                    else if (string.Compare(cmd, "restHOn", true) == 0)
                    {
                        if (pickedCanvasObject != null)
                        {
                            var rg = (Rgroup) pickedCanvasObject.GetRenderedOfType(typeof(Rgroup));
                            if (rg != null)
                            {
                                var rl = (RgroupLogicItem) rg.GetChild(RgroupLogicItem.OTYPE);
                                Editor.BeginUndoBlock("set RestH on");
                                // A group without a logic item gets a new one, and an info block
                                // too when the molecule has none. This needs the group to sit in a
                                // molecule; without one, rest-H stays unset.
                                if (rl == null)
                                {
                                    var mol = (Molecule) rg.GetParent(Molecule.OTYPE);
                                    if (mol != null)
                                    {
                                        var rlInMol = (RgroupLogicInfo) mol.GetChild(RgroupLogicInfo.OTYPE);
                                        if (rlInMol == null)
                                        {
                                            rlInMol = new RgroupLogicInfo();
                                            mol.AddChild(rlInMol);
                                        }

                                        rl = new RgroupLogicItem(RgroupLogicItem.OTYPE);
                                        rl.RgroupNumber = rg.Number;
                                        rlInMol.AddChild(rl);
                                        // The new logic item is attached to the info block, the
                                        // molecule and the group.
                                        mol.AddChild(rl);
                                        rg.AddChild(rl);
                                    }
                                }

                                if (rl != null)
                                    rl.RestH = 1;
                                Editor.EndUndoBlock();
                                updateEditorCanvas();
                            }
                        }
                    }
                    else if (string.Compare(cmd, "restHOff", true) == 0)
                    {
                        if (pickedCanvasObject != null)
                        {
                            var rg = (Rgroup) pickedCanvasObject.GetRenderedOfType(typeof(Rgroup));
                            if (rg != null)
                            {
                                // When the group has no logic item, the command only redraws,
                                // inside an empty undo block.
                                Editor.BeginUndoBlock("set restH off");
                                var rl = (RgroupLogicItem) rg.GetChild(RgroupLogicItem.OTYPE);
                                if (rl != null)
                                {
                                    // A nested undo block inside the outer "set restH off" block.
                                    Editor.BeginUndoBlock("set RestH off");
                                    rl.RestH = 0;
                                    Editor.EndUndoBlock();
                                }

                                updateEditorCanvas();
                                Editor.EndUndoBlock();
                            }
                        }
                    }
                    else if (string.Compare(cmd, "selectRgroupMembers", true) == 0)
                    {
                        var rg = (Rgroup) pickedCanvasObject.GetRenderedOfType(typeof(Rgroup));
                        if (rg != null)
                        {
                            // Both member fragments and FragmentGroup children are selected.
                            // Selection is not wrapped in an undo block.
                            var fragments = rg.GetChildrenOfType(Fragment.OTYPE);
                            if (fragments != null)
                            {
                                for (var i = fragments.Count - 1; i >= 0; i--)
                                {
                                    var frag = (Fragment) fragments[i];
                                    Editor.SelectObject(frag);
                                }
                            }

                            var sgroups = rg.GetChildrenOfType(FragmentGroup.OTYPE);
                            if (sgroups != null)
                            {
                                for (var i = sgroups.Count - 1; i >= 0; i--)
                                {
                                    var sgroup = (FragmentGroup) sgroups[i];
                                    Editor.SelectObject(sgroup);
                                }
                            }

                            updateEditorCanvas();
                        }
                    }
                    else if (string.Compare(cmd, "rlogic", true) == 0)
                    {
                        Editor.BeginUndoBlock("set rgroup logic");
                        DisplayLogicDialog();
                        Editor.EndUndoBlock();
                    }
                    else if (string.Compare(cmd, "removeMember", true) == 0)
                    {
                        // The member leaves its group and then follows the mouse. removal and the
                        // translation live in separate undo blocks, so each can be undone on its
                        // own.
                        var frag = pickedCanvasObject.GetRenderedFragment();
                        if (frag != null)
                        {
                            frag = frag.GetTopFragParent();
                            var rgroup = (Rgroup) frag.GetParent(Rgroup.OTYPE);
                            if (rgroup != null)
                            {
                                Editor.BeginUndoBlock("remove rgroup member");
                                // Setting the attachment count to 0 strips the fragment's
                                // attachment points before it leaves the group.
                                Rgroup.AddAttachmentPointsToFrag(frag, 0, null);
                                rgroup.RemoveChild(frag);
                                Editor.EndUndoBlock();
                                // This undo block stays open while the fragment follows the mouse
                                // and is closed by CleanUp on the next release.
                                Editor.BeginUndoBlock("translate fragment");
                                pickedFragment = frag;
                                Editor.EditorCursor = Cursors.Hand;
                                setHandledObjectTypes(selectNone);
                            }

                            updateEditorCanvas();
                        }
                    }
                    else if (string.Compare(cmd, "DeleteFragment", true) == 0)
                    {
                        // Stereo flags are cleared and the children destroyed before the fragment
                        // is detached from its parents, in that order, all inside one undo block.
                        var frag = pickedCanvasObject.GetRenderedFragment();
                        if (frag != null)
                        {
                            frag = frag.GetTopFragParent();
                            Editor.BeginUndoBlock("delete fragment");
                            frag.DestroyStereoFlags();
                            DeleteSupport.DestroyNodeChildren(frag, Editor);
                            frag.RemoveFromParents();
                            Editor.EndUndoBlock();
                            updateEditorCanvas();
                        }
                    }
                    else if (string.Compare(cmd, "CopyFragment", true) == 0)
                    {
                        // The copy is built by selecting the source, copying the selection as a
                        // molecule and appending that molecule to the editor. copiedFrag is the
                        // copy's first fragment node.
                        pickedFragment = pickedCanvasObject.GetRenderedFragment();
                        if (pickedFragment != null)
                        {
                            pickedFragment = pickedFragment.GetTopFragParent();
                            Editor.BeginUndoBlock("copy fragment");
                            Editor.SelectObject(pickedFragment);
                            var mol = Editor.GetSelectionAsMolecule(Editor.Selection).Copy;
                            Editor.UnselectObject(pickedFragment);
                            var copiedFrag = (mol != null && mol.GetChild(Fragment.OTYPE) != null)
                                ? mol.GetChild(Fragment.OTYPE) as Fragment
                                : null;
                            if (copiedFrag != null)
                            {
                                ArrayList addedNodes;
                                Point3d topLeftPos;
                                StructureHoverTool.AppendStructureToEditor(mol, Editor, out addedNodes,
                                    out topLeftPos);
                                var parent = pickedFragment.GetParent(Rgroup.OTYPE);
                                // A copy of a group member stays in place; a copy of a free
                                // fragment follows the mouse until it is placed.
                                if (parent is Rgroup)
                                {
                                    pickedFragment = null;
                                }
                                else
                                {
                                    Editor.EditorCursor = Cursors.Hand;
                                    setHandledObjectTypes(selectNone);
                                    pickedFragment = copiedFrag;
                                }
                            }

                            Editor.EndUndoBlock();
                            updateEditorCanvas();
                        }
                    }
                    else if (string.Compare(cmd, "selectFragment", true) == 0)
                    {
                        // pickedFragment is borrowed to select the fragment and cleared again, so
                        // MouseMoved does not start moving it.
                        pickedFragment = pickedCanvasObject.GetRenderedFragment();
                        if (pickedFragment != null)
                        {
                            pickedFragment = pickedFragment.GetTopFragParent();
                            Editor.SelectObject(pickedFragment);
                            updateEditorCanvas();
                        }

                        pickedFragment = null;
                    }
                    else if (string.Compare(cmd, "AddFragmentToRgroup", true) == 0 ||
                             string.Compare(cmd, "moveFragmentToRgroup", true) == 0)
                    {
                        // Both add and move go through the same dialog and steps. The group is
                        // looked up by the number from the last button clicked, the fragment gets
                        // that group's attachment points and placement, and then it is added to
                        // the group.
                        pickedFragment = pickedCanvasObject.GetRenderedFragment();

                        if (pickedFragment != null)
                        {
                            pickedFragment = pickedFragment.GetTopFragParent();
                            PropertiesDialog dialog;
                            pickedRgroupNumber = -1;
                            dialog = createExistingRGroupPanel(true, pickedFragment);
                            if (dialog != null)
                            {
                                if (dialog.ShowDialog() == DialogResult.OK)
                                {
                                    // The dialog buttons set pickedRgroupNumber, so its value here
                                    // comes from the last button pressed.
                                    if (pickedRgroupNumber >= 0)
                                    {
                                        Editor.BeginUndoBlock("add fragment to rgroup");

                                        var fragMol = (Molecule) pickedFragment.GetParent(Molecule.OTYPE);
                                        pickedRgroup = fragMol.GetRgroup(pickedRgroupNumber);

                                        // make sure that enough attachment points are available
                                        Rgroup.AddAttachmentPointsToFrag(pickedFragment, pickedRgroup.AttachmentCount,
                                            null);
                                        ArrangeFragmentInRgroup(pickedFragment, pickedRgroup);
                                        Rgroup.AddFragmentToRgroup(pickedRgroup, pickedFragment);
                                        Editor.EndUndoBlock();
                                    }
                                }

                                // Both picks are cleared whatever the outcome of the dialog, so
                                // the fragment does not start following the mouse.
                                pickedRgroup = null;
                                pickedFragment = null;
                                updateEditorCanvas();
                            }
                        }
                    }
                    else if (string.Compare(cmd, "chooseRg", false) == 0)
                    {
                        // Sets myPickedAtom because DisplayChooseRgDialog applies its result
                        // through setAtomRGroups, which reads that field.
                        var pickedAtom = (Atom) pickedCanvasObject.GetRenderedOfType(typeof(Atom));
                        // An atom with Type -1, or no atom hit, falls back to the atom whose
                        // attachment point was last grabbed.
                        if (pickedAtom == null || pickedAtom.Type == -1)
                        {
                            pickedAtom = originalAttachmentAtom;
                        }

                        if (pickedAtom != null)
                        {
                            myPickedAtom = pickedAtom;
                            DisplayChooseRgDialog(pickedAtom, Editor.Renderer);
                        }
                    }
                    else if (string.Compare(cmd, "secondAttach", false) == 0)
                    {
                        var pickedAtom = (Atom) pickedCanvasObject.GetRenderedOfType(typeof(Atom));
                        if (pickedAtom != null)
                        {
                            Editor.BeginUndoBlock("move 2nd attachment");
                            MoveSecondAttach(pickedAtom);
                            Editor.EndUndoBlock();
                        }
                    }
                }

                pickedCanvasObject = null;
            }
        }

        /// <summary>
        /// Moves the second-attachment flag to the next bond around the atom, or picks a starting
        /// bond when none is flagged yet. Atoms with fewer than two bonds are left unchanged.
        /// </summary>
        internal void MoveSecondAttach(Atom myPickedAtom)
        {
            var bondList = myPickedAtom.Bonds;
            if (bondList != null && bondList.Count >= 2)
            {
                bool secondAttachFound = false;
                int secondAttachBondIndex = -1;
                // Only the first flagged bond is cleared before the flag moves on.
                foreach (Bond bond in bondList)
                {
                    if (bond.Rgroup_Second_Attach_Flag)
                    {
                        secondAttachFound = true;
                        secondAttachBondIndex = bondList.IndexOf(bond);
                        bond.Rgroup_Second_Attach_Flag = false;
                        break;
                    }
                }

                if (secondAttachFound)
                {
                    // The second-attachment flag moves to the next bond in the atom's bond list
                    // and wraps to the first after the last. For example, with 3 bonds and the
                    // flag on index 2, it moves to index 0.
                    if (secondAttachBondIndex >= (bondList.Count - 1))
                        secondAttachBondIndex = 0;
                    else
                        secondAttachBondIndex++;
                    var bond = bondList[secondAttachBondIndex] as Bond;
                    if (bond != null)
                        bond.Rgroup_Second_Attach_Flag = true;                    
                }
                else
                {
                    // no second attach flag has been set yet. count all the atoms (molecule) in the bond order. 
                    // take the bond descending bond order, the first atom in a found bond is the second attachment.
                    int lastBondPosInMol = -1;
                    Bond secondAttachBond = null;
                    ArrayList allAtomsInMol = Editor.Molecule.Atoms;
                    for (int i = 0, n = bondList.Count; i < n; i++)
                    {
                        var bond = (Bond) bondList[i];
                        var otherAtom = bond.GetOtherAtom(myPickedAtom);
                        var posInMol = allAtomsInMol.IndexOf(otherAtom);
                        if (lastBondPosInMol < posInMol)
                        {
                            lastBondPosInMol = posInMol;
                            secondAttachBond = bond;
                        }
                    }
                    if (secondAttachBond != null)
                        secondAttachBond.Rgroup_Second_Attach_Flag = true;
                }
            }
        }

        /// <summary>
        /// The dialog is filled from the molecule. On OK, each group row is written into that
        /// group's logic item, and the item (and the info block, if needed) is created when
        /// missing.
        /// </summary>
        internal void DisplayLogicDialog()
        {
            logicDialog = new RgroupLogicDialog1();
            logicDialog.UpdateRlogicBox(Editor.Molecule);

            if (logicDialog.ShowDialog(Editor.Integrator as Form) == DialogResult.OK)
            {
                var rLogicInfo = (RgroupLogicInfo) Editor.Molecule.GetChild(RgroupLogicInfo.OTYPE);
                if (rLogicInfo == null)
                {
                    rLogicInfo = new RgroupLogicInfo();

                    Editor.Molecule.AddChild(rLogicInfo);
                }

                var rgLabels = logicDialog.RgLabelList;
                if (rgLabels != null)
                {
                    foreach (Label rgLabel in rgLabels)
                    {
                        var labelText = rgLabel.Text;
                        if (labelText != null && labelText.Length > 0)
                        {
                            // The label text is "R" followed by the group number, so the first
                            // character is dropped before parsing; a label that is not of that
                            // form throws here.
                            var rgNum = int.Parse(labelText.Substring(1));
                            var rg = Editor.Molecule.GetRgroup(rgNum);
                            if (rg != null)
                            {
                                // The label's Tag holds the row's controls in a fixed order: the
                                // occurrence text box, the rest-H combo box and the if-then combo
                                // box.
                                if (rgLabel.Tag != null)
                                {
                                    var al = rgLabel.Tag as ArrayList;
                                    var occurenceTextBox = al[0] as TextBox;
                                    var rHFlagComboBox = al[1] as ComboBox;
                                    var ifThenComboBox = al[2] as ComboBox;
                                    var rLogic = rg.RgroupLogicItem;
                                    if (rLogic == null)
                                    {
                                        rLogic = new RgroupLogicItem();
                                        Editor.Molecule.AddChild(rLogic);
                                        rLogicInfo.AddChild(rLogic);
                                        rg.AddChild(rLogic);
                                    }

                                    // setting the rLogic properties here and not in the dialog to not overwrite the frequency/range data
                                    rLogic.RgroupNumber = rgNum;
                                    // Free text is filtered to digits, commas, comparison signs,
                                    // spaces and hyphens before it is stored.
                                    rLogic.Occurence = ValidateLogicString(occurenceTextBox.Text);
                                    // Index 0 of the rest-H box stores 0; every other index stores
                                    // 1.
                                    rLogic.RestH = (rHFlagComboBox.SelectedIndex == 0) ? 0 : 1;
                                    // Index 0 of the if-then box means no if-then condition and
                                    // stores 0; any other item has the form "R<n>" and n is
                                    // stored.
                                    rLogic.IfThenRgroupNumber = (ifThenComboBox.SelectedIndex == 0)
                                        ? 0
                                        : int.Parse((ifThenComboBox.SelectedItem as string).Substring(1));
                                }
                            }
                        }
                    }
                }

                Editor.Renderer.Refresh();
            }
        }

        // check the string for allowed values and return a fitting values. default is ">0", all digits, "<,>" and "," are accepted
        private string ValidateLogicString(string originalOccurrence)
        {
            var occur = string.Empty;
            var occurChars = originalOccurrence.ToCharArray();
            var containsDigit = false;
            for (var i = 0; i < occurChars.Length; i++)
            {
                var nextChar = occurChars[i];
                if (char.IsDigit(nextChar) || nextChar == ',' || nextChar == '<' || nextChar == '>' || nextChar == ' ' ||
                    nextChar == '-')
                {
                    if (char.IsDigit(nextChar))
                        containsDigit = true;
                    occur += nextChar.ToString();
                }
            }

            // Non-digit characters are dropped, so "abc" becomes empty and falls back to ">0".
            // Input such as " - " also falls back because it has no digit. A result starting with
            // a comma falls back as well.
            if (containsDigit && !occur.Equals(string.Empty) && !occur.StartsWith(","))
                return occur;
            else
                return ">0";
        }

        /// <summary>
        /// Merges the copy into the editor's molecule and returns the top-level fragment that the
        /// copy's first atom ended up in. It returns null when either argument is null, when the
        /// copy has no atoms, or when that atom is not found in the editor's molecule afterwards.
        /// </summary>
        private Fragment CopyFragment(Fragment toCopy, Molecule copyMol)
        {
            Fragment nextAddedFrag = null;
            if (toCopy != null && copyMol != null)
            {
                if (Editor.Molecule != null)
                {
                    // The first atom of the copy is kept so that the fragment it ends up in inside
                    // the editor's molecule can be found after the merge.
                    var allAtoms = copyMol is Fragment
                        ? (copyMol as Fragment).AtomsAll
                        : copyMol.Atoms;
                    if (allAtoms != null && allAtoms.Count > 0)
                    {
                        var nextAtom = allAtoms[0] as Atom;
                        Editor.Molecule.AddMolecule(copyMol);
                        if (Editor.Molecule.HasChild(nextAtom))
                        {
                            nextAddedFrag = nextAtom.Fragment;
                            if (nextAddedFrag != null)
                                nextAddedFrag = nextAddedFrag.GetTopFragParent();
                        }
                    }
                }

                if (nextAddedFrag != null)
                {
                    // The copy joins the same group as the source fragment.
                    var toCopyRG = toCopy.GetParent(Rgroup.OTYPE);
                    if (toCopyRG != null)
                        toCopyRG.AddChild(nextAddedFrag);
                }
            }

            return nextAddedFrag;
        }

        /// <summary>
        /// Needs myPickedAtom to be set. For example, with groups 1 and 3 ticked, the atom's label
        /// list becomes [1, 3] and its name "R1R3". In QUERY mode, missing definitions for those
        /// groups are created and their logic updated.
        /// </summary>
        private void setAtomRGroups(Canvas canvas)
        {
            // The label list is rebuilt from inRGroup, which the chooser dialog filled, so groups
            // that are unchecked disappear from the atom.
            myPickedAtom.RemoveProperty(Atom.RGROUP_LABELLOCATION);
            var rgroupString = string.Empty;
            var mtm = myPickedAtom.Molecule;
            for (var i = 1; i <= maximumRGroups; i++)
            {
                if (inRGroup[i])
                {
                    // The list is re-read and extended for each ticked group, so it ends up in
                    // ascending group order.
                    var rgroups =
                        myPickedAtom.GetArrayListProperty(Atom.RGROUP_LABELLOCATION);
                    if (rgroups == null)
                        rgroups = new ArrayList();
                    rgroups.Add(i);
                    myPickedAtom.SetProperty(Atom.RGROUP_LABELLOCATION, rgroups);
                    rgroupString += "R" + i;
                    if (toolMode == Mode.QUERY)
                    {
                        if (mtm.IsRgroupDefined(i) == false)
                        {
                            // New definitions are placed in an open area of the canvas, and the
                            // atom's current bond count sets how many attachments the group has.
                            var position = canvas.GetPointInOpenQuadrant(2, 6, 0.7);
                            var attachments = myPickedAtom.BondCount;
                            // AddRgroupDefinition is virtual, so a subclass can change how the
                            // definition is made.
                            AddRgroupDefinition(i, attachments, position, mtm);
                        }

                        updateRLogic(mtm, i);
                        canvas.UpdateContents();
                    }
                }
                else
                {
                    // We've removed an Rgroup - if there are no R atoms, then delete
                    if (mtm != null && mtm.IsRgroupDefined(i) && !mtm.IsRgroupAtomDefined(i))
                        Rgroup.DeleteRgroup(mtm.GetRgroup(i));

                    updateRLogic(mtm, i);
                    canvas.UpdateContents();
                }
            }

            var rGroupPoint =
                myPickedAtom.GetArrayListProperty(Atom.RGROUP_LABELLOCATION);
            // An atom left with no group labels goes back to a plain carbon and loses its second
            // attachment.
            if (rGroupPoint == null || rGroupPoint.Count <= 0)
            {
                // no rgroups now - make it a carbon
                myPickedAtom.RemoveProperty(Atom.NAME);
                myPickedAtom.Name = "C";
                myPickedAtom.DeleteSecondAttachment();
            }
            else
            {
                myPickedAtom.Name = rgroupString;
                // Only atoms with exactly two bonds get a default second attachment. The bond
                // chosen is the one whose neighbour sits latest in the molecule's atom list, the
                // same rule MoveSecondAttach uses.
                if (myPickedAtom.BondCount == 2)
                {
                    var allBondsOfAtom = myPickedAtom.Bonds;
                    var allAtomsInMol = mtm.Atoms;
                    if (allBondsOfAtom != null)
                    {
                        int lastBondPosInMol = -1;
                        Bond secondAttachBond = null;
                        for (int i = 0, n = allBondsOfAtom.Count; i < n; i++)
                        {
                            var bond = (Bond) allBondsOfAtom[i];
                            var otherAtom = bond.GetOtherAtom(myPickedAtom);
                            var posInMol = allAtomsInMol.IndexOf(otherAtom);
                            if (lastBondPosInMol < posInMol)
                            {
                                lastBondPosInMol = posInMol;
                                secondAttachBond = bond;
                            }
                        }

                        if (secondAttachBond != null)
                            secondAttachBond.Rgroup_Second_Attach_Flag = true;
                    }
                }
            }
        }

        /// <summary>
        /// Uses the lowest ticked group number and does nothing when none is ticked. A fragment
        /// without a group joins a newly created one. A member of another group leaves it, that
        /// group is destroyed when it becomes empty, and the fragment joins the target group, which
        /// is found or created.
        /// </summary>
        private void setFragmentRGroups()
        {
            var rgroupNumber =
                SelectedFragmentRgroupNumber;
            if (rgroupNumber != 0)
            {
                var mtm = pickedFragment.Molecule;
                var rg = pickedFragment.Rgroup;
                if (rg == null)
                {
                    // add to new R group
                    var newRg = mtm.CreateRgroup(rgroupNumber);
                    newRg.AddChild(pickedFragment);
                }
                else
                {
                    // replace with new rgroup
                    if (rgroupNumber != rg.Number)
                    {
                        rg.RemoveChild(pickedFragment);
                        var ch = rg.GetChildrenOfType(Fragment.OTYPE);
                        if (ch == null || ch.Count == 0)
                            rg.Destroy();
                        var newRg = mtm.FindRgroupNumber(rgroupNumber);
                        if (newRg == null)
                            newRg = mtm.CreateRgroup(rgroupNumber);
                        newRg.AddChild(pickedFragment);
                    }
                }
            }
        }

        /// <summary>
        /// Does nothing when the molecule has no RgroupFragmentInfo child or no group with this
        /// number. The logic item is created, refreshed or removed according to the mode and to how
        /// many atoms carry the label.
        /// </summary>
        private void updateRLogic(Molecule mtm, int rgroupNumber)
        {
            var info = mtm.GetChild(RgroupFragmentInfo.OTYPE);
            if (info == null)
                return;

            var rg = RGroupSupport.GetRgroupNum(info, rgroupNumber);
            if (rg == null)
                return;

            var rLogicItem = (RgroupLogicItem) rg.GetChild(RgroupLogicItem.OTYPE);
            // An existing logic item with an occurrence is touched only in Atom mode. There it is
            // removed when at most one atom uses the group. When frequency is "*", its occurrence
            // is recomputed from the label count.
            if (rLogicItem != null && rLogicItem.Occurence != null && rLogicItem.Occurence.Length > 0)
            {
                // RLogic exists already
                if (mode == ApplicationMode.Ixlarix)
                {
                    // Occurence could be changed due to R label change - update it
                    var newOccurence = getOccurenceOfRgroupLabels(mtm, rgroupNumber);
                    if (newOccurence <= 1) // only one atom referring to this Rgroup, remove its RgroupLogic
                        rLogicItem.Destroy();
                    else
                    {
                        // check if Frequency state has been changed - update it if necessary
                        var freq = rLogicItem.GetStringProperty(RgroupLogicItem.FREQUENCY);
                        // For example, when three atoms carry R2 and the frequency is "*", the
                        // occurrence becomes "3". An empty frequency is set to "*" and the
                        // occurrence is left as it was.
                        if (freq != null && freq.Equals("*"))
                        {
                            rLogicItem.RemoveProperty(RgroupLogicItem.OCCURENCE);
                            var occurence = getOccurenceOfRgroupLabels(mtm, rgroupNumber);
                            rLogicItem.SetProperty(RgroupLogicItem.OCCURENCE, string.Empty + occurence);
                        }
                        else if (String.Empty.Equals(freq))
                            rLogicItem.SetProperty(RgroupLogicItem.FREQUENCY, "*");
                    }
                }
            }
            else
            {
                // A new logic item is made in every mode except Atom, where it is made only for a
                // group with a single attachment. Atom mode stores frequency "*" and the label
                // count as occurrence; other modes store occurrence ">0".
                var attachmentAtomCount = rg.AttachmentCount;
                var occurenceCount = getOccurenceOfRgroupLabels(mtm, rgroupNumber);
                if ((mode != ApplicationMode.Ixlarix) || attachmentAtomCount == 1)
                {
                    if (rLogicItem == null)
                    {
                        // create info block if necessary
                        var rGroupLogicInfo = (RgroupLogicInfo) mtm.GetChild(RgroupLogicInfo.OTYPE);
                        if (rGroupLogicInfo == null)
                        {
                            rGroupLogicInfo = new RgroupLogicInfo();
                            mtm.AddChild(rGroupLogicInfo);
                        }

                        // add a new RgroupLogicItem node
                        rLogicItem = new RgroupLogicItem(RgroupLogicItem.OTYPE);
                        rLogicItem.RgroupNumber = rgroupNumber;
                        if (mode == ApplicationMode.Ixlarix)
                        {
                            rLogicItem.SetProperty(RgroupLogicItem.FREQUENCY, "*");
                            rLogicItem.SetProperty(RgroupLogicItem.OCCURENCE, string.Empty + occurenceCount);
                        }
                        else
                            rLogicItem.SetProperty(RgroupLogicItem.OCCURENCE, ">0");

                        // The logic item is added as a child of the info block, the molecule and
                        // the group; the other logic-creating paths attach it to all three in the
                        // same way.
                        rGroupLogicInfo.AddChild(rLogicItem);
                        mtm.AddChild(rLogicItem);
                        rg.AddChild(rLogicItem);
                    }

                    // If the occurence count is more than 1, go straight to the Occurence/Freq dialog
                    if (occurenceCount > 1)
                        editRLogic(rLogicItem);
                }
            }
        }

        internal void excludeRgroup(Rgroup rgroup)
        {
            var rLogicItem = (RgroupLogicItem) rgroup.GetChild(RgroupLogicItem.OTYPE);
            // A group without a logic item gets a new one first, created in the same way as in
            // includeRgroup. The group must sit in a molecule.
            if (rLogicItem == null)
            {
                // add a now RgroupLogicItem
                var molecule = (Molecule) rgroup.GetParent(Molecule.OTYPE);
                var rGroupLogicInfo = (RgroupLogicInfo) molecule.GetChild(RgroupLogicInfo.OTYPE);
                if (rGroupLogicInfo == null)
                {
                    rGroupLogicInfo = new RgroupLogicInfo();
                    molecule.AddChild(rGroupLogicInfo);
                }

                rLogicItem = new RgroupLogicItem(RgroupLogicItem.OTYPE);
                rLogicItem.RgroupNumber = rgroup.Number;
                rGroupLogicInfo.AddChild(rLogicItem);
                molecule.AddChild(rLogicItem);
                rgroup.AddChild(rLogicItem);
            }

            // Exclude works as a toggle. Excluding sets frequency and occurrence to "0" and rest-H
            // off; excluding again removes both properties.
            if (!rLogicItem.IsExcluded)
            {
                rLogicItem.SetProperty(RgroupLogicItem.FREQUENCY, "0");
                rLogicItem.SetProperty(RgroupLogicItem.OCCURENCE, "0");
                rLogicItem.RestH = 0;
            }
            else // R group is set to be excluded, we include it
            {
                rLogicItem.RemoveProperty(RgroupLogicItem.FREQUENCY);
                rLogicItem.RemoveProperty(RgroupLogicItem.OCCURENCE);
            }
        }

        /// <summary>
        /// Creates the logic item, and the info block when needed, just as excludeRgroup does, and
        /// then overwrites the state.
        /// </summary>
        internal void includeRgroup(Rgroup rgroup)
        {
            var rLogicItem = (RgroupLogicItem) rgroup.GetChild(RgroupLogicItem.OTYPE);
            if (rLogicItem == null)
            {
                // add a now RgroupLogicItem
                var molecule = (Molecule) rgroup.GetParent(Molecule.OTYPE);
                var rGroupLogicInfo = (RgroupLogicInfo) molecule.GetChild(RgroupLogicInfo.OTYPE);
                if (rGroupLogicInfo == null)
                {
                    rGroupLogicInfo = new RgroupLogicInfo();
                    molecule.AddChild(rGroupLogicInfo);
                }

                rLogicItem = new RgroupLogicItem(RgroupLogicItem.OTYPE);
                rLogicItem.RgroupNumber = rgroup.Number;
                rGroupLogicInfo.AddChild(rLogicItem);
                molecule.AddChild(rLogicItem);
                rgroup.AddChild(rLogicItem);
            }

            // Including always resets frequency and occurrence to ">0" and turns rest-H on,
            // whatever the earlier state.
            rLogicItem.SetProperty(RgroupLogicItem.FREQUENCY, ">0");
            rLogicItem.SetProperty(RgroupLogicItem.OCCURENCE, ">0");
            rLogicItem.RestH = 1;
        }

        /// <summary>
        /// Returns true as soon as one group's number is not already used by the fragment. For
        /// example, with groups R1 and R2 and a fragment that uses R1, R2 makes it true. It returns
        /// false when the molecule has no groups.
        /// </summary>
        private bool canFragmentBeAddedToAnyRgroup(Fragment pickedFragment)
        {
            var allRgroupsInMol = Editor.Molecule.GetChildrenOfType(Rgroup.OTYPE);
            if (allRgroupsInMol == null)
                return false;
            var count = allRgroupsInMol.Count;
            for (var i = 0; i < count; i++)
            {
                var rgroupNum = ((Rgroup) allRgroupsInMol[i]).Number;
                if (!pickedFragment.HasRgroupNumber(rgroupNum))
                    return true;
            }

            return false;
        }

        /// <summary>
        /// Used both for dialog filtering and for drop checks, so both paths share one rule.
        /// </summary>
        private bool canFragmentBeAddedToRgroup(Fragment pickedFragment, Rgroup rgroup)
        {
            var rgroupNum = rgroup.Number;
            return !pickedFragment.HasRgroupNumber(rgroupNum);
        }

        /// <summary>
        /// Counts atoms, not labels. An atom whose list holds the number twice still counts once
        /// because of the break.
        /// </summary>
        private int getOccurenceOfRgroupLabels(Molecule mtm, int rgroupNumber)
        {
            var retVal = 0;
            var allAtoms = mtm.Atoms;
            var atomCount = allAtoms.Count;
            for (var k = 0; k < atomCount; k++)
            {
                var rgroups =
                    ((Atom) allAtoms[k]).GetArrayListProperty(Atom.RGROUP_LABELLOCATION);
                if (rgroups != null)
                {
                    var rgroupCount = rgroups.Count;
                    for (var l = 0; l < rgroupCount; l++)
                    {
                        if (VectorUtil.GetIntFromArrayList(rgroups, l) == rgroupNumber)
                        {
                            retVal++;
                            break;
                        }
                    }
                }
            }

            return retVal;
        }

        /// <summary>
        /// For example, with the frequency at "&gt;0", clicking "3" and pressing OK sets both
        /// frequency and occurrence to "3". Clicking the current value, or nothing at all, leaves
        /// the item unchanged.
        /// </summary>
        private void editRLogic(RgroupLogicItem rlogicItem)
        {
            var frequency = rlogicItem.GetStringProperty(RgroupLogicItem.FREQUENCY);
            selectedText = string.Empty;
            var dialog = createFrequencyPanel(rlogicItem);
            if (dialog.ShowDialog() == DialogResult.OK)
            {
                if (selectedText.Length > 0)
                {
                    // The frequency string read before the dialog opened is compared here; a null
                    // frequency counts as different.
                    if (selectedText.Equals(frequency) == false)
                    {
                        rlogicItem.RemoveProperty(RgroupLogicItem.FREQUENCY);
                        rlogicItem.RemoveProperty(RgroupLogicItem.OCCURENCE);
                        // The chosen button text is written as both frequency and occurrence.
                        rlogicItem.SetProperty(RgroupLogicItem.FREQUENCY, selectedText);
                        rlogicItem.SetProperty(RgroupLogicItem.OCCURENCE, selectedText);
                    }
                }
            }

            selectedText = string.Empty;
        }

        /// <summary>
        /// The title is a mode-specific resource string with the group number appended. The grid
        /// size follows the number of atoms carrying the label. For example, three occurrences
        /// outside Ixlarix mode give the buttons 0, 1, 2, 3 and "&gt;0".
        /// </summary>
        private PropertiesDialog createFrequencyPanel(RgroupLogicItem rlogicItem)
        {
            string title = string.Empty;
            if (mode == ApplicationMode.Isis)
                title = ResourceFormatter.GetString("Rgroup_occur", rlogicItem.RgroupNumber);
            else if (mode == ApplicationMode.Ixlarix)
                title = ResourceFormatter.GetString("Rgroup_freq", rlogicItem.RgroupNumber);
            title = title + rlogicItem.RgroupNumber;
            var dialog = new FrequencyDialog((Form) Editor.Integrator, title);
            var panel = dialog.FrequencyPanel;
            // The logic item must be a child of a molecule, because the occurrence count is taken
            // from that molecule's atoms.
            var mol = (Molecule) rlogicItem.GetParent(Molecule.OTYPE);
            var rgNum = rlogicItem.RgroupNumber;
            var occurrence = getOccurenceOfRgroupLabels(mol, rgNum);
            var freq = rlogicItem.GetStringProperty(RgroupLogicItem.FREQUENCY);
            var occur = rlogicItem.GetStringProperty(RgroupLogicItem.OCCURENCE);
            if (freq == null || freq.Length == 0)
                freq = string.Empty;
            ToggleButton button = null;
            var container = panel;
            var layoutMgr = new GridLayoutManager();
            layoutMgr.Container = container;
            layoutMgr.InsetValues = new LayoutManager.Insets(5, 5, 5, 5);
            layoutMgr.Cols = 8;
            // Rows are the ceiling of occurrence/8. For example, 9 occurrences give 2 rows, and
            // each row adds 35 pixels to the dialog height.
            layoutMgr.Rows = (occurrence%8 == 0) ? occurrence/8 : occurrence/8 + 1;
            layoutMgr.hGap = 3;
            layoutMgr.vGap = 3;
            layoutMgr.AutoResize = true;
            var size = dialog.Size;
            size.Height += 35*layoutMgr.Rows;
            dialog.Size = size;
            container.SuspendLayout();
            string s = null;
            // Buttons run from 0 to occurrence and then one extra button: "*" in Atom mode or ">0"
            // otherwise. Atom mode skips 0. For example, 3 occurrences in Atom mode give 1, 2, 3
            // and "*".
            for (var i = 0; i <= occurrence + 1; i++)
            {
                if (i == (occurrence + 1))
                {
                    if (mode == ApplicationMode.Ixlarix)
                        s = "*";
                    else
                        s = ">0";
                }
                else
                {
                    if (i == 0 && mode == ApplicationMode.Ixlarix)
                        continue;

                    s = string.Empty + i;
                }

                button = new ToggleButton(s);
                button.Click += FrequencyButton_Click;
                container.Controls.Add(button);
                // Only Atom mode pre-checks a button; occur is read unguarded, so it must be set
                // whenever freq does not match.
                if (mode == ApplicationMode.Ixlarix && freq.Equals(s))
                    button.Checked = true;
                else if (mode == ApplicationMode.Ixlarix && occur.Equals(s))
                    button.Checked = true;
            }

            return dialog;
        }

        /// <summary>
        /// Creates the group with the given number of attachments and stores the position as its
        /// XYZ property, which ArrangeFragmentInRgroup later uses as the anchor when no label box
        /// is available.
        /// </summary>
        public virtual Rgroup AddRgroupDefinition(int rgroupNumber, int attachmentsCount, Point3d position,
            Molecule mtm)
        {
            var rg = mtm.CreateRgroup(rgroupNumber, attachmentsCount);
            rg.SetProperty(ChemGraphicsObject.XYZ, position);
            var rgroupFragmentInfo = mtm.GetChild(RgroupFragmentInfo.OTYPE);
            // After a definition is added by hand, the automatic layout flag is turned off so that
            // the chosen position is kept.
            rgroupFragmentInfo?.SetBooleanProperty(RgroupFragmentInfo.LAYOUT, false);

            return rg;
        }

        /// <summary>
        /// Does nothing when no canvas has been recorded yet. Model changes then show only on the
        /// next refresh made elsewhere.
        /// </summary>
        private void updateEditorCanvas()
        {
            if (TheCanvas != null)
            {
                TheCanvas.UpdateContents();
                TheCanvas.ParentComponent.Refresh();
            }
        }

        /// <summary>
        /// The selection is cleared on activation only when the base initialisation allows the tool
        /// to continue.
        /// </summary>
        public override bool Init()
        {
            var parentContinue = base.Init();
            if (parentContinue)
                Editor.UnselectAll();

            return parentContinue;
        }

        /// <summary>
        /// For example, a button labelled "R7" sets pickedRgroupNumber to 7 and inRGroup[7] to the
        /// button's checked state.
        /// </summary>
        private void RgroupButton_Clicked(object sender, EventArgs e)
        {
            if (sender is ToggleButton)
            {
                var rgroupString = ((ToggleButton) sender).Text;
                if (rgroupString.StartsWith("R"))
                {
                    rgroupString = rgroupString.Substring(1);
                    pickedRgroupNumber = int.Parse(rgroupString);
                    // The button text "R<n>" gives n, which must fall within inRGroup; the last
                    // button clicked sets the group used by the add and move commands.
                    inRGroup[pickedRgroupNumber] = ((ToggleButton) sender).Checked;
                }
            }
        }

        /// <summary>
        /// The chooser uses the same parsing as RgroupButton_Clicked. Because both write
        /// pickedRgroupNumber, the value left after a dialog comes from the last button clicked in
        /// that dialog.
        /// </summary>
        private void RgroupCheck_Clicked(object sender, EventArgs e)
        {
            if (sender is CheckBox)
            {
                var rgroupString = ((CheckBox) sender).Text;
                if (rgroupString.StartsWith("R"))
                {
                    rgroupString = rgroupString.Substring(1);
                    pickedRgroupNumber = int.Parse(rgroupString);
                    inRGroup[pickedRgroupNumber] = ((CheckBox) sender).Checked;
                }
            }
        }

        /// <summary>
        /// Any control's text is accepted, and the last click wins. editRLogic reads the value
        /// after the dialog has closed.
        /// </summary>
        private void FrequencyButton_Click(object sender, EventArgs e)
        {
            if (sender is Control)
            {
                var text = ((Control) sender).Text;
                selectedText = text;
            }
        }
    }
}
