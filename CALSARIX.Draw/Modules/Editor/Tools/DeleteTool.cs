using System;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;

using System.Reflection;
using System.Windows.Forms;

using CALSARIX.Draw.Chemistry;
using CALSARIX.Draw.Nodes;

using CALSARIX.Draw.Rendering;
using CALSARIX.Draw.Utils;

namespace CALSARIX.Draw.Modules.Editor.Tools
{
    /// <summary>
    /// Use to remove elements from the chemistry.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    [Serializable()]
    public class DeleteTool : EditorTool
    {
        private Cursor _eraser_cursor;
        private LassoTool currentLassoTool = null;

        [CleanupHint(CleanupHint.Hint.NoChange)]
        public NodeProperty[] toolObjectTypes;

        public static readonly NodeProperty[] selectNone = new NodeProperty[] { };

        public DeleteTool(GenericEditorModule editor, Widget w)
            : base(editor, w)
        {
            try
            {
                System.Reflection.Assembly ass = System.Reflection.Assembly.GetExecutingAssembly();
                // The eraser cursor is loaded from an embedded resource; if it is missing or
                // unreadable, the default cursor is used so the tool still works.
                _eraser_cursor = new Cursor(ass.GetManifestResourceStream("CALSARIX.Draw.Editor.Eraser.cur"));
            }
            catch (Exception)
            {
                _eraser_cursor = Cursors.Default;
            }
        }

        /// <summary>
        /// Processes the mouse pressed event.
        /// No special action, forwards to lasso tool.
        /// </summary>
        /// <param name="e">MouseEventArgs</param>
        /// <param name="canvasObject">The canvasObject.</param>
        /// <returns>The result of the lasso tool.</returns>
        public override bool MousePressed(MouseEventArgs e, CanvasObject canvasObject)
        {
            Highlighting = false;
            // The lasso tool's translate tool is turned off for the whole gesture so that pressing
            // and dragging erases instead of moving objects; both release handlers turn it back
            // on.
            currentLassoTool.translateTool.Enabled = false;
            return (currentLassoTool.MousePressed(e, canvasObject));
        }

        /// <summary>
        /// Processes the mouse pressed event.
        /// No special action, forwards to lasso tool.
        /// </summary>
        /// <param name="e">MouseEventArgs</param>
        /// <param name="canvas">The canvas object.</param>
        /// <returns>The result of the lasso tool.</returns>
        public override bool MousePressed(MouseEventArgs e, CALSARIX.Draw.Rendering.Canvas canvas)
        {
            Highlighting = false;
            currentLassoTool.translateTool.Enabled = false;
            return (currentLassoTool.MousePressed(e, canvas));
        }

        /// <summary>
        /// Processes the object dragged event.  Using a trick: sets 
        /// the handled object types to empty to avoid error
        /// highlighting (mouse released does the complete selection).
        /// </summary>
        /// <param name="e">MouseEventArgs</param>
        /// <param name="canvas">The canvas object.</param>
        /// <returns>The result of the lasso tool.</returns>
        public override bool MouseDragged(MouseEventArgs e, CALSARIX.Draw.Rendering.Canvas canvas)
        {

            // While the lasso tool processes the drag, this tool reports no handled types, so
            // nothing is highlighted during the drag. The real types are put back straight after,
            // and the full selection happens on release.
            NodeProperty[] tolobs = toolObjectTypes;
            toolObjectTypes = selectNone;
            bool ans = (currentLassoTool.MouseDragged(e, canvas));
            toolObjectTypes = tolobs;            
            return ans;
        }

    
        public override bool MouseMoved(MouseEventArgs e, CALSARIX.Draw.Rendering.Canvas canvas)
        {
            this.Editor.EditorCursor = this._eraser_cursor;
            return (true);
        }
        /// <summary>
        /// Snapping to the grid is disabled for this tool.
        /// </summary>
        /// <returns>Always false.</returns>
        public override bool IsSnap2GridEnabled()
        {
            return false;
        }

        /// <summary>
        /// Processes the object dragged event.  Using a trick: sets 
        /// the handled object types to empty to avoid error
        /// highlighting (mouse released does the complete selection).
        /// </summary>
        /// <param name="e">MouseEventArgs</param>
        /// <param name="canvasObject">The canvasObject.</param>
        /// <returns>The result of the lasso tool.</returns>
        public override bool MouseDragged(MouseEventArgs e, CanvasObject canvasObject)
        {
            NodeProperty[] tolobs = toolObjectTypes;
            toolObjectTypes = selectNone;
            bool ans = (currentLassoTool.MouseDragged(e, canvasObject));
            toolObjectTypes = tolobs;
            return ans;
        }

        /// <summary>
        /// Deletes the selected canvas object (and all of its children
        /// via DestroyNodeChildren) when the mouse is released.
        /// </summary>
        /// <param name="e">The e.</param>
        /// <param name="canvasObject">The canvasObject.</param>
        /// <returns>Always true.</returns>
        public override bool MouseReleased(MouseEventArgs e, CanvasObject canvasObject)
        {
            if (canvasObject != null)
            {
                // With Ctrl held, the release is sent again to the canvas object of the fragment
                // under the mouse, so the whole group fragment is erased. The check that fco
                // differs from canvasObject stops that call from repeating endlessly.
                if ((Control.ModifierKeys & Keys.Control) != 0)
                { //if control down try looking at the fragments in a group
                    ChemGraphicsObject cgo = this.currentLassoTool.objectUnderMouse;
                    Fragment f;
                    if (cgo != null && (f = cgo as Fragment) != null)
                    {
                        CanvasObject fco = TheCanvas.GetFirstCanvasObjectForNode(f);
                        if (fco != null && fco != canvasObject)
                        {
                            return this.MouseReleased(e, fco);
                        }
                    }
                }

                //Single attachment point just do this fragment.
                Fragment nodeFragment = canvasObject.GetRenderedFragment();
                // A plain click on a fragment that is not highlighted, not selected and not in a
                // fragment group is handled like a lasso release on the canvas.
                if( nodeFragment != null && 
                    !canvasObject.Highlighted && 
                    !canvasObject.Selected && 
                    (Control.ModifierKeys & Keys.Control) == 0 &&
                    FragmentGroup.GetRootFragmentGroup(nodeFragment) == null)
                {
                    return this.MouseReleased(e, canvasObject.TheCanvas); 
                }
            }


            // canvasObject is used here without a null check even though the branch above allows
            // null.
            Canvas c = canvasObject.TheCanvas;
            // The formatting toolbar is held off while the lasso tool finishes, so erasing does
            // not pop it up; the earlier value is then put back.
            bool hideFormattingToolbar = Editor.FormattingToolbarEnabled_TemporaryChange;
            Editor.FormattingToolbarEnabled_TemporaryChange = false;
            currentLassoTool.MouseReleased(e, canvasObject);
            Editor.FormattingToolbarEnabled_TemporaryChange = hideFormattingToolbar;
            currentLassoTool.translateTool.Enabled = true;
            if (Editor != null)
                Editor.BeginUndoBlock("Erase");

            base.MouseReleased(e, canvasObject);
            Editor.EditorCursor = this._eraser_cursor;
            // The children are destroyed after the lasso release and the base release, inside the
            // "Erase" undo block, so one undo restores everything erased.
            DeleteSupport.DestroyNodeChildren(canvasObject, Editor);

            Highlighting = true;
            // The handled types are reloaded from the lasso tool, so highlighting matches the
            // lasso again once erasing is done.
            toolObjectTypes = currentLassoTool.HandledObjectTypes;

            // Rings, aromaticity and meso state are worked out again because erasing atoms or
            // bonds can break rings or change symmetry. This runs inside the undo block so the
            // recomputed state is undone together with the erase.
            Editor.Molecule.FindRings();
            Editor.Molecule.MakeRingsAromatic();
            Editor.Molecule.CheckForMesoMolecule();
            Editor.Renderer.Refresh();

            if (Editor != null)
                Editor.EndUndoBlock();

            return true;
        }


        /// <summary>
        /// Deletes the canvas objects contained in the lasso and all of their children.
        /// </summary>
        /// <param name="e">The e.</param>
        /// <param name="canvas">The canvas</param>
        /// <returns>Always true.</returns>
        public override bool MouseReleased(MouseEventArgs e, CALSARIX.Draw.Rendering.Canvas canvas)
        {
            Editor.BeginUndoBlock("Erase");

            // The contained objects are gathered before the lasso tool's release runs, because
            // that release may clear the lasso.
            System.Collections.ArrayList arl = currentLassoTool.GetContainedCanvasObjects(canvas);

            if (arl != null)
            {
                foreach (CanvasObject canvasObject in arl)
                {
                    if (canvasObject != null)
                    {//if the object was already killed, canvasObject may contain a NULL
                        DeleteSupport.DestroyNodeChildren(canvasObject, Editor);
                    }
                }
            }

            bool hideFormattingToolbar = Editor.FormattingToolbarEnabled_TemporaryChange;
            Editor.FormattingToolbarEnabled_TemporaryChange = false;
            {
                currentLassoTool.MouseReleased(e, canvas);
            }
            Editor.FormattingToolbarEnabled_TemporaryChange = hideFormattingToolbar;

            Highlighting = true;
            toolObjectTypes = currentLassoTool.HandledObjectTypes;

            Editor.EditorCursor = this._eraser_cursor;

            Editor.Molecule.FindRings();
            Editor.Molecule.MakeRingsAromatic();
            Editor.Molecule.CheckForMesoMolecule();
            Editor.EndUndoBlock();
            currentLassoTool.translateTool.Enabled = true;

            Editor.Renderer.UpdateContents();
            return true;

        }

        /// <summary>
        /// Makes the cursor in the shape of an eraser when the mouse
        /// enters an object.
        /// </summary>
        /// <param name="mouseEvent">The MouseEventArgs</param>
        /// <param name="canvasObject">The canvasObject.</param>
        /// <returns>The result of the lasso tool.</returns>
        public override bool ObjectEntered(MouseEventArgs mouseEvent, CanvasObject canvasObject)
        {
            bool ans = currentLassoTool.ObjectEntered(mouseEvent, canvasObject);
            Editor.EditorCursor = _eraser_cursor;
            return ans;
        }

        /// <summary>
        /// Keeps the eraser cursor when
        /// the mouse leaves an object.
        /// </summary>
        /// <param name="e">MouseEventArgs</param>
        /// <param name="canvasObject">The canvasObject.</param>
        /// <returns>The result of the lasso tool.</returns>
        public override bool ObjectExited(MouseEventArgs e, CanvasObject canvasObject)
        {
            bool ans = currentLassoTool.ObjectExited(e, canvasObject);
            Editor.EditorCursor = _eraser_cursor;
            return ans;
        }

        /// <summary>
        /// Gets the node properties of this tool.
        /// </summary>
        /// <value>NodeProperties</value>
        /// <returns>The node properties for the tool.</returns>
        /// <remarks>Since a lasso test is used for selection, the lasso tool's node types are returned here.</remarks>
        public override NodeProperty[] HandledObjectTypes
        {
            get
            {
                return toolObjectTypes;
            }
        }

        /// <summary>
        /// Restores the default cursor when this tool stops being used.
        /// </summary>
        public override void CleanUp()
        {
            base.CleanUp();
            Editor.EditorCursor = Cursors.Default;
        }

        /// <summary>
        /// Initializes the tool selection.
        /// Does a lookup of the lasso tool in the palette.
        /// </summary>
        /// <returns>true if initialization was done; otherwise false.</returns>
        public override bool Init()
        {
            bool res = false;
            Editor.UnselectAll();
            try
            {
                // The lasso tool is the one currently placed on the palette button. Without it,
                // the pointer handlers would fail on a null currentLassoTool, so Init reports
                // failure and shows a warning.
                EditorTool lasso = Editor.GetCurrentToolInPaletteButton(typeof(LassoTool));
                if (lasso != null)
                {
                    currentLassoTool = lasso as LassoTool;
                    toolObjectTypes = currentLassoTool.HandledObjectTypes;
                    res = true;
                }
            }
            catch (Exception e)
            {
                res = false;
                Log.Error(e);
            }

            if (!res)
            {
                string s = "Couldn't load LassoTool";
                System.Windows.Forms.MessageBox.Show(s, null, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                System.Console.WriteLine(s);
            }

            return res;
        }
    }
}
