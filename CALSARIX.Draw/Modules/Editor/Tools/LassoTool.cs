/*
 * Implements the editor's pointer tool that selects, moves, resizes and rotates drawn objects and
 * drags R-group attachment points. The mode field, set by hover hit-testing in MouseMoved and
 * ObjectEntered, decides what a press does. In ON_OBJ or OFF_OBJ the press goes to the lasso
 * selection helper or the translate helper; otherwise it stores the press point or opens a
 * rotation undo block. Drags in a handle mode call ResizeBox, which builds SelectionBounds once
 * and redraws a preview with a percent or degree label. Release then calls DoResize, which scales
 * the selection about the opposite side, or DoRotate. LassoSwitchTool gets the first chance at
 * most pointer events.
 */
using CALSARIX.Draw.Chemistry;
using CALSARIX.Draw.Nodes;
using CALSARIX.Draw.Rendering;
using CALSARIX.Draw.Utils;
using System;
using System.Collections;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace CALSARIX.Draw.Modules.Editor.Tools
{
    /// <summary>
    /// Holds the state that the handlers share between events: mode, the press point, the preview
    /// objects and the attachment-drag fields. Most mouse handlers branch on mode, so an operation
    /// is carried through by the sequence MouseMoved, MousePressed, MouseDragged, MouseReleased.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public class LassoTool : EditorTool
    {
        public LassoTool(GenericEditorModule editor, Widget w)
            : base(editor, w)
        {
            // The tool starts off-object with the lasso active.
            mode = ResizeMode.mode_OFF_OBJ;
            // The helpers share this tool's editor and are built with a null widget. They receive
            // their events through the forwarding calls in this class.
            translateTool = new TranslateObjectTool(editor, null);
            selectionTool = new LassoImplTool(editor, null);
            lassoSwitchTool = new LassoSwitchTool(editor, null);
            keyboardTool = new KeyboardTool(editor, null);
            keyboardTool.AddToCanvas = true;
            // currentTool is the helper that receives forwarded drags, drag-overs and releases. It
            // starts as the lasso selection helper and returns to it after each canvas release.
            currentTool = selectionTool;
            isDragged = false;
            Highlighting = true;

            // The rotater keeps the pivot, the start point and the angle of a rotation between
            // MouseMoved, ResizeBox and DoRotate.
            rotater = new Rotater(Editor);
        }
        #region EditorTool implementation
        /// <summary>
        /// Mouse double click. 
        /// Open ole object (MSWord etc).
        /// </summary>
        public override bool MouseDoubleClick(MouseEventArgs e, CanvasObject o)
        {
            // Only OLE objects are handled here, and returning true reports the double click as
            // handled. A double click on anything else goes to the base tool.
            if (o.RenderedObject is OleObj)
            {
                // activate the ole object

                int Id = ((OleObj)o.RenderedObject).Id;
                // The OLE object is activated with the canvas host window as its owner.
                IntPtr hWnd = Editor.Renderer.parentComponent.Handle;
                ClipboardAccess.Clipboard.ActivateOLEObject(Id, hWnd);

                return true;
            }
            return base.MouseDoubleClick(e, o);
        }

        /// <summary>
        /// Press on empty canvas. The keyboard helper sees it first, pop-up dialogs close, and
        /// LassoSwitchTool may consume it. Otherwise the under-mouse fields are cleared because
        /// nothing was hit. In a hover mode the lasso helper starts. In a handle mode the press
        /// point is stored for ResizeBox and false is returned, which leaves the work to the drag
        /// and release handlers.
        /// </summary>
        public override bool MousePressed(MouseEventArgs e, Canvas canvas)
        {
            // The keyboard tool sees every press before any handling can return early.
            keyboardTool.MousePressed(e, canvas);

            Editor.CloseSequenceViewDialog(false);
            Editor.CloseInformationDialog();

            if (lassoSwitchTool.MousePressed(e, canvas))
                return true;

            // isDragged is set in every mode once the switch tool has passed on the press. While
            // it is set, ObjectEntered neither consults LassoSwitchTool nor redirects hover to a
            // fragment group.
            isDragged = true;
            canvasObjectUnderMouse = null;
            objectUnderMouse = null;

            // Resetting to the selection helper means a translate helper chosen on an earlier
            // object press cannot receive this drag.
            currentTool = selectionTool;
            if (mode == ResizeMode.mode_OFF_OBJ || mode == ResizeMode.mode_ON_OBJ)
            {
                return currentTool.MousePressed(e, canvas);
            }
            else
            {
                if (mode == ResizeMode.mode_ROTATE)
                {
                    // The rotation undo block opens on press and closes in DoRotate, so one drag
                    // undoes as one step.
                    rotater.BeginUndoBlock();
                }
                // The press point anchors ResizeBox. Every drag event measures its offset from
                // here rather than from the previous event, so the preview is rebuilt from the
                // original bounds each time.
                xpressed = e.X;
                ypressed = e.Y;
            }
            return false;
        }

        /// <summary>
        /// Press on a drawn object. The steps run in this order: dialogs close, LassoSwitchTool may
        /// consume the press, a handle press is redirected to the canvas handler, an attachment
        /// point is grabbed, the pick is raised to a selected whole, the target object is resolved,
        /// the selection is updated and a helper is chosen. An early return skips every later step,
        /// including the keyboard helper's press.
        /// </summary>
        public override bool MousePressed(MouseEventArgs e, CanvasObject canvasObject)
        {
            Editor.CloseSequenceViewDialog(false);
            Editor.CloseInformationDialog();

            if (lassoSwitchTool.MousePressed(e, canvasObject))
                return true;

            // Pressing on an unselected object while a resize or rotate handle is active is
            // handled as a press on the empty canvas, so the handle operation runs.
            if (!canvasObject.Selected && mode != ResizeMode.mode_OFF_OBJ && mode != ResizeMode.mode_ON_OBJ)
                return MousePressed(e, canvasObject.TheCanvas);

            // The press point is stored before the attachment check, so both the drag tolerance
            // test and a later resize measure from it.
            xpressed = e.X;
            ypressed = e.Y;

            // pickedAtom holds the atom under the press and is the source atom for
            // GrabAttachmentPoint. lastX and lastY seed the attachment drag in object coordinates,
            // and MouseDragged moves the dummy atom by the change from them.
            pickedAtom = canvasObject.GetRenderedAtom();
            if (pickedAtom != null)
            {
                TheCanvas = canvasObject.TheCanvas;
                lastX = TheCanvas.objectx(e.X);
                lastY = TheCanvas.objecty(e.Y);
                if (GrabAttachmentPoint(canvasObject, pickedAtom)) return true;
            }

            // A press on an atom or bond of a structure selected whole (its fragment, or the group
            // holding it, whose children are left unselected) is a press on that fragment or group,
            // so the whole structure is moved.
            Fragment fragment = LassoImplTool.GetFragParent(canvasObject);
            // The fragment is tried first and then its root group. Once the pick has become a
            // selected whole, the !Selected test fails for the group, so a selected fragment wins
            // over a selected group. For example, an unselected bond in an unselected fragment
            // whose group is selected becomes the group's canvas object.
            foreach (Node whole in new Node[] { fragment, fragment == null ? null : FragmentGroup.GetRootFragmentGroup(fragment) })
            {
                CanvasObject wholeObject = canvasObject.TheCanvas.GetFirstCanvasObjectForNode(whole);
                if (!canvasObject.Selected && wholeObject != null && wholeObject.Selected)
                    canvasObject = wholeObject;
            }

            // With Ctrl held, or in molecule selection, the pick resolves to the child object
            // instead of climbing to its group.
            objectUnderMouse = TranslateObjectTool.GetChemGraphicsObjectChild(canvasObject, !isMoleculeSelection && (Control.ModifierKeys & Keys.Control) == 0, true);

            // With Ctrl held, clicking an atom, bond or residue picks its whole parent fragment or
            // sequence.
            if (!(objectUnderMouse is Fragment) && (Control.ModifierKeys & Keys.Control) != 0)
            {
                // GetFragmentSequenceParent returns null when the object renders none of the types
                // it checks, and the resolved child object is then kept.
                ChemObject parent = GetFragmentSequenceParent(canvasObject);
                if (parent != null)
                    objectUnderMouse = parent;
            }

            // An unhighlighted, unselected fragment that has no group is treated as empty canvas,
            // so a drag on it starts a lasso instead of a move.
            if (objectUnderMouse is Fragment && !canvasObject.Highlighted && !canvasObject.Selected && !isMoleculeSelection &&
                (Control.ModifierKeys & Keys.Control) == 0 && FragmentGroup.GetRootFragmentGroup(objectUnderMouse) == null)
            {
                return MousePressed(e, canvasObject.TheCanvas);
            }

            // Unlike the canvas handler, this handler gives the keyboard helper an object press
            // only after every early return above.
            keyboardTool.MousePressed(e, canvasObject);

            // The base result is kept and OR-ed with the selection and helper results, so any of
            // them can report the press as handled.
            bool result = base.MousePressed(e, canvasObject);

            // Clicking an unselected object without Shift replaces the selection. With Shift held
            // it adds to it.
            if (!canvasObject.Selected && (Control.ModifierKeys & Keys.Shift) == 0)
                Editor.UnselectAll();

            if (mode == ResizeMode.mode_OFF_OBJ || mode == ResizeMode.mode_ON_OBJ)
            {
                isDragged = true;
                canvasObjectUnderMouse = canvasObject;

                // The lasso helper is the default. It is replaced by the translate helper when
                // there is a resolved object to move.
                currentTool = selectionTool;
                if (objectUnderMouse != null)
                {
                    // Any resolved object that is not a fragment is moved by the translate helper.
                    if (!(objectUnderMouse is Fragment))
                    {
                        currentTool = translateTool;
                    }
                    else if (objectUnderMouse is Fragment)
                    {
                        // A fragment is moved only when it is already selected or highlighted,
                        // when Ctrl selects it, or in molecule selection. Otherwise the lasso
                        // stays active.
                        if (isMoleculeSelection || (!canvasObject.Selected && (Control.ModifierKeys & Keys.Control) != 0) ||
                            canvasObject.Selected || canvasObject.Highlighted)
                        {
                            currentTool = translateTool;
                        }
                    }
                }
                // FindGroupForFragment is set on every press from the same test that forms the
                // second argument to GetChemGraphicsObjectChild above.
                translateTool.FindGroupForFragment = !isMoleculeSelection && (Control.ModifierKeys & Keys.Control) == 0;
                // The selection is updated before the chosen helper receives the press, so that
                // helper sees the new selection.
                result = SelectCurrentObject(objectUnderMouse, canvasObject.TheCanvas) || result;

                return currentTool.MousePressed(e, canvasObject) || result;
            }
            else
            {
                // In a handle mode an object press only opens the rotation undo block. The resize
                // state is built by ResizeBox on the first drag.
                if (mode == ResizeMode.mode_ROTATE)
                {
                    rotater.BeginUndoBlock();
                }
            }

            return result;
        }

        /// <summary>
        /// Applies a click to the selection and reports whether it acted. An unselected pick is
        /// selected, unless its parent fragment already is. A picked fragment also has its children
        /// unselected. A selected pick is unselected when Shift is held. For example,
        /// Shift-clicking a selected arrow returns true and leaves it unselected, while clicking it
        /// without Shift returns false outside molecule selection.
        /// </summary>
        private bool SelectCurrentObject(ChemGraphicsObject objectUnderMouse, Canvas canvas)
        {
            bool result = false;

            if (objectUnderMouse != null)
            {
                if (!objectUnderMouse.Selected)
                {
                    Fragment parentFragment = (Fragment)objectUnderMouse.GetParent(Fragment.OTYPE);
                    // A child of a selected fragment is not selected separately, except inside a
                    // reaction arrow, so the fragment and its child are not both selected.
                    if (parentFragment == null || parentFragment.GetParent(ReactionArrow.OTYPE) != null || !parentFragment.Selected)
                    {
                        // IsSingleSelected marks the shape as selected on its own. ResizeBox and
                        // MouseMoved then use the shape's own outline and its eight handle points
                        // instead of the union box.
                        if (objectUnderMouse is GraphicsShape)
                        {
                            ((GraphicsShape)objectUnderMouse).IsSingleSelected = true;
                        }

                        Editor.SelectObject(objectUnderMouse);
                    }

                    // Selecting a fragment deselects its children so that only the fragment itself
                    // stays selected.
                    if (objectUnderMouse is Fragment)
                        UnselectFragsChild((Fragment)objectUnderMouse);

                    // The result is true for any unselected pick, even one left unselected because
                    // its fragment is already selected.
                    result = true;
                }
                else if ((Control.ModifierKeys & Keys.Shift) != 0)
                {
                    Editor.UnselectObject(objectUnderMouse);
                    result = true;
                }
            }
            // In molecule selection, everything except whole fragments is stripped from the
            // selection after every click.
            if (isMoleculeSelection && canvas != null)
            {
                UnselectEverythingButFrags(canvas);
                if (!result)
                    result = true;
            }

            return result;
        }

        /// <summary>
        /// Removes the resize preview objects from the canvas and nulls their fields, so ResizeBox
        /// can build new ones and GetOutlineBBox returns null once they are gone. The editor's
        /// rotation marker is destroyed too when it is present.
        /// </summary>
        private void DestroySelectionMarkers()
        {
            if (boundCanvObj != null)
            {
                boundCanvObj.Destroy();
                boundCanvObj = null;
            }
            if (boundGraphObj != null)
            {
                boundGraphObj.Destroy();
                boundGraphObj = null;
            }
            if (ratioLabel != null)
            {
                ratioLabel.Destroy();
                ratioLabel = null;
            }
            if (Editor.rotation_marker != null)
            {
                Editor.rotation_marker.Destroy();
            }
        }

        /// <summary>
        /// Builds the resize preview for a single-selected graphics shape. ResizeHelper turns the
        /// stored box, the mode and the press point into new corners and a label point, and the
        /// shape builds its own outline from them. Returns false, leaving no preview, when there is
        /// no such shape or no outline is created.
        /// </summary>
        private bool ResizeGraphicsObjectBox(MouseEventArgs e, Canvas canvas)
        {
            if (singleCGS != null)
            {
                // Corners 0 and 1 of the shape define the box as (left, right, top, bottom),
                // mirroring GetOutlineBBox.
                SelectionBounds = new BoundingBox(singleCGS.CurrentCoords[0].x, singleCGS.CurrentCoords[1].x,
                                                  singleCGS.CurrentCoords[1].y, singleCGS.CurrentCoords[0].y);
                // The old preview objects are removed first, so only one outline and one label
                // exist at a time.
                DestroySelectionMarkers();
                ResizeHelperReturn data = ResizeHelper(canvas, SelectionBounds, mode, e, xpressed, ypressed);

                boundGraphObj = singleCGS.CreateGraphicsObjectOutline(data.ptLeftBottom, data.ptRightTop);
                if (boundGraphObj != null)
                {
                    // The preview outline is marked unselectable and added to the canvas for
                    // display only.
                    boundGraphObj.Selectable = false;
                    canvas.Add(boundGraphObj);

                    double height1 = boundGraphObj.BBox.Height;
                    double height2 = singleCGS.BBox.Height;
                    // The percentage compares outline height with shape height. For example, 15
                    // over 10 shows "150%".
                    double ratioValue = height1 * 100.0 / height2;

                    // The percent label is drawn only for corner handles. Edge handles show the
                    // outline alone.
                    if (IsCornerMode(mode))
                    {
                        // The label height from ResizeHelper is in object units and is converted
                        // to points with POINTS_PER_OBJECT_UNIT. The percent is truncated, so
                        // 149.9 shows as 149%.
                        ratioLabel = new CanvasText(data.labelPoint.X, data.labelPoint.Y, (float)(data.labelHeight * Chemistry.IO.SkcWriter.POINTS_PER_OBJECT_UNIT),
                                                    canvas, "" + (int)ratioValue + "%");
                        ratioLabel.Selectable = false;
                        canvas.Add(ratioLabel);
                    }
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Handles one drag event in a handle mode. On the first event it gathers SelectionBounds
        /// from the selected canvas objects. Each event then removes the old preview and draws a
        /// new outline with a percent label, or rotates and draws an angle label. When nothing is
        /// selected, SelectionBounds stays null, false is returned and the next event tries again.
        /// </summary>
        private bool ResizeBox(MouseEventArgs e, Canvas canvas)
        {
            // SelectionBounds is computed once, on the first drag event of a resize, and then
            // reused. It is cleared in DoResize and DoRotate.
            if (SelectionBounds == null)
            {
                // singleCGS is cleared before the scan so that a shape left over from an earlier
                // resize is not reused.
                singleCGS = null;

                ArrayList cl = canvas.CanvasObjects;
                if (cl != null)
                {
                    // The first selected object's box is copied into a new BoundingBox, and every
                    // later selected box is merged into that copy, which gives the union of the
                    // selection.
                    for (long i = 0; i < cl.Count; ++i)
                    {
                        CanvasObject co = (CanvasObject)cl[(int)i];

                        if (co.Selected)
                        {
                            CanvasGraphicsShape cgs = co as CanvasGraphicsShape;
                            // A single-selected graphics shape is resized by its own outline
                            // instead of the union box, and all other selected objects are
                            // ignored.
                            if (cgs != null && cgs.IsSingleSelected)
                            {
                                singleCGS = cgs;
                                return ResizeGraphicsObjectBox(e, canvas);
                            }

                            BoundingBox _bbox = co.BBox;
                            if (SelectionBounds == null)
                            {
                                SelectionBounds = new BoundingBox(
                                          _bbox.Left,
                                          _bbox.Right,
                                          _bbox.Top,
                                          _bbox.Bottom);
                            }
                            else
                            {
                                SelectionBounds.IncorporateBoundingBox(_bbox);
                            }
                        }
                    }
                }
            }

            // When a single shape was found on the first event, later resize events go straight to
            // that shape's own preview.
            if (SelectionBounds != null)
            {
                // Rotation always uses the union box path, even when a single graphics shape is
                // selected.
                if (singleCGS != null && mode != ResizeMode.mode_ROTATE)
                {
                    return ResizeGraphicsObjectBox(e, canvas);
                }

                DestroySelectionMarkers();

                double x = canvas.objectx(e.X);
                double y = canvas.objecty(e.Y);

                // Top and Bottom are compared rather than taken as stored, so top is always the
                // smaller y and bot the larger, whatever order the box keeps them in.
                double left = SelectionBounds.Left;
                double top = Math.Min(SelectionBounds.Top, SelectionBounds.Bottom);
                double right = SelectionBounds.Right;
                double bot = Math.Max(SelectionBounds.Top, SelectionBounds.Bottom);
                // The aspect ratio of the original selection. Corner drags recompute the opposite
                // edge from it so the box keeps its proportions.
                double ratio = SelectionBounds.Width / SelectionBounds.Height;
                // The ratio label is offset by 0.4 Å, converted to object units, so it does not
                // sit on the box edge.
                double mindelta = 0.4 / Chemistry.IO.SkcWriter.ANGSTROMS_PER_OBJECT_UNIT;
                // newx and newy start as the raw pixel position. Only the corner branches below
                // change them, and the edge modes use them unchanged.
                int newx = e.X;
                int newy = e.Y;
                double labelx, labely;
                if (mode == ResizeMode.mode_NW)
                {
                    // For the NW corner, the axis with the smaller movement follows the larger one
                    // so the drag stays on the diagonal. For example, moving 10 px left and 4 px
                    // up sets newy to ypressed - 10.
                    if ((xpressed - newx) < (ypressed - newy))
                    {
                        newx = xpressed - (ypressed - newy);
                    }
                    else
                    {
                        newy = ypressed - (xpressed - newx);
                    }
                    left += canvas.objectx(newx) - canvas.objectx(xpressed);
                    // Dragging past the opposite edge flips the box. Swapping the coordinates
                    // keeps left <= right and top <= bot.
                    if (left > right)
                    {
                        double tmpleft = left;
                        left = right;
                        right = tmpleft;
                    }
                    // The new height is derived from the new width and the stored ratio. For
                    // example, a width of 30 with ratio 1.5 gives a height of 20.
                    top = bot - ((right - left) / ratio);
                    if (top > bot)
                    {
                        double tmptop = top;
                        top = bot;
                        bot = tmptop;
                    }
                    // The label goes at the x opposite the dragged corner, inset by mindelta from
                    // bot.
                    labelx = right;
                    labely = bot - mindelta;
                }
                else if (mode == ResizeMode.mode_NE)
                {
                    // For NE the rightward and upward movements are compared. For example, 4 px
                    // right and 10 px up gives 4 < 10, so newx becomes xpressed + 10. Only the
                    // right edge moves, and top is then derived from the new width.
                    if ((newx - xpressed) < (ypressed - newy))
                    {
                        newx = xpressed + (ypressed - newy);
                    }
                    else
                    {
                        newy = ypressed - (newx - xpressed);
                    }
                    right += canvas.objectx(newx) - canvas.objectx(xpressed);
                    if (left > right)
                    {
                        double tmpright = right;
                        right = left;
                        left = tmpright;
                    }
                    top = bot - ((right - left) / ratio);
                    if (top > bot)
                    {
                        double tmptop = top;
                        top = bot;
                        bot = tmptop;
                    }
                    labelx = left;
                    labely = bot - mindelta;
                }
                else if (mode == ResizeMode.mode_SW)
                {
                    // For SW the leftward and downward movements are compared. For example, 10 px
                    // left and 4 px down sets newy to ypressed + 10. The left edge moves, and bot
                    // is rebuilt below the fixed top.
                    if ((xpressed - newx) < (newy - ypressed))
                    {
                        newx = xpressed - (newy - ypressed);
                    }
                    else
                    {
                        newy = ypressed + (xpressed - newx);
                    }
                    left += canvas.objectx(newx) - canvas.objectx(xpressed);
                    if (left > right)
                    {
                        double tmpleft = left;
                        left = right;
                        right = tmpleft;
                    }
                    bot = top + ((right - left) / ratio);
                    if (top > bot)
                    {
                        double tmptop = top;
                        top = bot;
                        bot = tmptop;
                    }
                    labelx = right;
                    labely = top + mindelta;
                }
                else if (mode == ResizeMode.mode_SE)
                {
                    if ((newx - xpressed) < (newy - ypressed))
                    {
                        newx = xpressed - (ypressed - newy);
                    }
                    else
                    {
                        newy = ypressed - (xpressed - newx);
                    }
                    // For SE the right edge moves and bot is derived from the new width and the
                    // ratio, which keeps the top edge fixed.
                    right += canvas.objectx(newx) - canvas.objectx(xpressed);
                    if (left > right)
                    {
                        double tmpright = right;
                        right = left;
                        left = tmpright;
                    }
                    bot = top + ((right - left) / ratio);
                    if (top > bot)
                    {
                        double tmptop = top;
                        top = bot;
                        bot = tmptop;
                    }
                    labelx = left;
                    labely = top + mindelta;
                }
                else
                {
                    // Edge handles move one edge by the pixel delta converted to object units.
                    // There is no ratio constraint and no swap, and the label sits at the box's
                    // left and top.
                    labelx = left;
                    labely = top;
                    if (mode == ResizeMode.mode_North)
                    {
                        top += canvas.objecty(newy) - canvas.objecty(ypressed);
                    }
                    if (mode == ResizeMode.mode_South)
                    {
                        bot += canvas.objecty(newy) - canvas.objecty(ypressed);
                    }
                    if (mode == ResizeMode.mode_West)
                    {
                        left += canvas.objectx(newx) - canvas.objectx(xpressed);
                    }
                    if (mode == ResizeMode.mode_East)
                    {
                        right += canvas.objectx(newx) - canvas.objectx(xpressed);
                    }
                }
                // The font size is divided by the zoom so the feedback text stays the same size on
                // screen at any zoom level.
                double ratioValue;
                float temporaryUserFeedbackFontSize = Editor.Renderer.TemporaryUserFeedbackFontSize / (float)Editor.Renderer.MatrixHelper.ControlZoom;
                if (mode == ResizeMode.mode_ROTATE)
                {
                    // Rotation hands the object-space mouse point to the rotater. The label shows
                    // RotationAngle truncated to whole degrees at the rotater's label position,
                    // offset by mindelta.
                    rotater.Rotate(new Point3d(x, y), canvas);
                    ratioValue = rotater.RotationAngle;
                    ratioLabel = new CanvasText(rotater.radioLabelRight, rotater.radioLabelBottom - mindelta,
                                                temporaryUserFeedbackFontSize, canvas,
                                                "" + (int)ratioValue + "°",
                                                8, FontFamily.GenericSansSerif, System.Drawing.FontStyle.Regular,
                                                Editor.Renderer.TemporaryUserFeedbackFontColor);
                }
                else
                {
                    // The preview box has an empty fill and a black outline and is excluded from
                    // selection.
                    boundCanvObj = new CanvasRectangle(left, top, right, bot, Color.Empty, Color.Black);
                    boundCanvObj.Selectable = false;
                    canvas.Add(boundCanvObj);

                    double height1 = boundCanvObj.BBox.Height;
                    double height2 = SelectionBounds.Height;
                    // For example, an original height of 20 and a preview height of 10 show as
                    // 50%.
                    ratioValue = height1 * 100.0 / height2;

                    ratioLabel = new CanvasText(labelx, labely,
                                                temporaryUserFeedbackFontSize, canvas, "" + (int)ratioValue + "%",
                                                FontFamily.GenericSansSerif, System.Drawing.FontStyle.Regular, Editor.Renderer.TemporaryUserFeedbackFontColor);
                }
                // The finished label is added to the canvas as an unselectable object, and the
                // event is reported as handled.
                ratioLabel.Selectable = false;
                ratioLabel.DrawWhenPanning = true;
                canvas.Add(ratioLabel);
                return true;
            }
            return false;
        }

        public override bool MouseDragOver(DragEventArgs dragEvent, Canvas canvas)
        {
            // Drag-over events go to whichever helper is current.
            return currentTool.MouseDragOver(dragEvent, canvas);
        }

        /// <summary>
        /// Drag over empty canvas. LassoSwitchTool goes first, then a handle-mode resize, then an
        /// attachment-point drag, and only then the current helper. Unlike the object handler, this
        /// handler has no click tolerance, so every movement counts as a drag.
        /// </summary>
        public override bool MouseDragged(MouseEventArgs e, Canvas canvas)
        {
            if (lassoSwitchTool.MouseDragged(e, canvas))
                return true;

            if (mode != ResizeMode.mode_OFF_OBJ && mode != ResizeMode.mode_ON_OBJ)
            {
                return ResizeBox(e, canvas);
            }

            // The dummy atom moves by the change since the last event, and lastX and lastY advance
            // each time, so the steps add up to the whole drag. For example, going from lastX 1.0
            // to x 1.3 translates by 0.3 and sets lastX to 1.3.
            if (pickedAttachmentPoint >= 0 && dummyAtom != null)
            {
                double x = canvas.objectx(e.X);
                double y = canvas.objecty(e.Y);

                double dx = x - lastX;
                double dy = y - lastY;
                lastX = x;
                lastY = y;

                dummyAtom.Translate(dx, dy);
                return true;
            }

            return currentTool.MouseDragged(e, canvas);
        }

        public override bool IsSnap2GridEnabled()
        {
            // Grid snapping follows whichever helper currently owns the drag.
            return currentTool.IsSnap2GridEnabled();
        }

        /// <summary>
        /// Drag over an object. The tolerance test comes before any mode check, so a resize or a
        /// move starts only after the pointer leaves a MOUSE_TOLERANCE square around the press
        /// point. Smaller movements return false as unhandled.
        /// </summary>
        public override bool MouseDragged(MouseEventArgs e, CanvasObject canvasObject)
        {
            if (lassoSwitchTool.MouseDragged(e, canvasObject))
                return true;

            // Movements within MOUSE_TOLERANCE pixels of the press point count as a click rather
            // than a drag.
            if (Math.Abs(xpressed - e.X) < MOUSE_TOLERANCE && Math.Abs(ypressed - e.Y) < MOUSE_TOLERANCE)
                return false;

            if (mode != ResizeMode.mode_OFF_OBJ && mode != ResizeMode.mode_ON_OBJ)
            {
                return ResizeBox(e, canvasObject.TheCanvas);
            }

            if (pickedAttachmentPoint >= 0 && dummyAtom != null)
            {
                // An attachment drag goes through the canvas handler, so the dummy atom follows
                // the same delta logic wherever the pointer is.
                return MouseDragged(e, canvasObject.TheCanvas);
            }
            // Dragging over a fragment ends its hover state first, closing its pop-ups and
            // highlight.
            if (canvasObject.GetRenderedFragment() != null)
            {
                ObjectExited(e, canvasObject);
            }
            // Any other drag over an object is forwarded to the current helper, which is the lasso
            // or the translate helper chosen on the press.
            return currentTool.MouseDragged(e, canvasObject);
        }

        public override bool MouseLeave(EventArgs e, Canvas canvas)
        {
            return currentTool.MouseLeave(e, canvas);
        }

        public override bool KeyPressed(KeyPressEventArgs ev, Canvas canvas)
        {
            // Key presses always go to the keyboard helper, whichever helper owns the mouse.
            return keyboardTool.KeyPressed(ev, canvas);
        }

        public override bool KeyPressed(KeyPressEventArgs ev, CanvasObject canvasObject)
        {
            return keyboardTool.KeyPressed(ev, canvasObject);
        }

        public override bool KeyDown(KeyEventArgs ev, Canvas canvas)
        {
            // Arrow keys get the first chance to move the selection. The base handler runs only
            // when MoveWithArrowKey reports the key as unhandled.
            bool result = Editor.MoveWithArrowKey(ev, canvas);

            if (!result)
                result = base.KeyDown(ev, canvas);

            return result;
        }

        public override bool KeyDown(KeyEventArgs ev, CanvasObject canvasObj)
        {
            // An object key event is handled as a canvas key event when the object's canvas is
            // known, so arrow movement works the same with the pointer over an object.
            if (canvasObj.TheCanvas != null)
                return KeyDown(ev, canvasObj.TheCanvas);
            else
                return base.KeyDown(ev, canvasObj);
        }

        public override void CleanUp()
        {
            // On cleanup the keyboard helper is released, the pop-up dialogs are closed, and the
            // rotation marker is destroyed if it is present.
            keyboardTool.CleanUp();
            Editor.CloseSequenceViewDialog(false);
            Editor.CloseInformationDialog();
            if (Editor.rotation_marker != null)
            {
                Editor.rotation_marker.Destroy();
            }
        }

        public override bool Init()
        {
            return base.Init();
        }

        /// <summary>
        /// Returns the box of the current resize preview. This is the single shape's outline read
        /// from its first two coordinates, in the same order ResizeGraphicsObjectBox used, or else
        /// the preview rectangle's box, or else null. A null result makes DoResize skip scaling.
        /// </summary>
        private BoundingBox GetOutlineBBox()
        {
            if (boundGraphObj != null)
            {
                CanvasGraphicsShape cgs = boundGraphObj as CanvasGraphicsShape;
                if (cgs != null)
                    return new BoundingBox(cgs.CurrentCoords[0].x, cgs.CurrentCoords[1].x, cgs.CurrentCoords[1].y, cgs.CurrentCoords[0].y);
            }
            if (boundCanvObj != null)
            {
                return boundCanvObj.BBox;
            }
            return null;
        }

        /// <summary>
        /// Applies the previewed resize on release. The scale factors are the preview size over
        /// SelectionBounds, and the fixed origin depends on the handle. The geometry and the label
        /// sizes change inside one undo block.
        /// </summary>
        private void DoResize(Canvas canvas)
        {
            ArrayList as1 = canvas.CanvasObjects;
            BoundingBox bb = GetOutlineBBox();
            if (as1 != null && bb != null)
            {
                // The ratios compare the dragged outline with the original selection bounds. For
                // example, an outline 30 wide over bounds 20 wide gives ratiox = 1.5.
                double ratiox = bb.Width / SelectionBounds.Width;
                double ratioy = bb.Height / SelectionBounds.Height;

                // The origin is the edge or corner opposite the dragged handle, so that side stays
                // fixed. The default (left, bottom) applies to any mode not listed below.
                double origin_x = SelectionBounds.Left;
                double origin_y = SelectionBounds.Bottom;
                if (mode == ResizeMode.mode_NW)
                {
                    // For the NW corner the right edge and the larger y stay fixed. The other
                    // corners and the edges choose their opposite side in the same way.
                    origin_x = SelectionBounds.Right;
                    origin_y = Math.Max(SelectionBounds.Bottom, SelectionBounds.Top);
                }
                else if (mode == ResizeMode.mode_NE)
                {
                    origin_x = SelectionBounds.Left;
                    origin_y = Math.Max(SelectionBounds.Bottom, SelectionBounds.Top);
                }
                else if (mode == ResizeMode.mode_SW)
                {
                    origin_x = SelectionBounds.Right;
                    origin_y = Math.Min(SelectionBounds.Bottom, SelectionBounds.Top);
                }
                else if (mode == ResizeMode.mode_SE)
                {
                    origin_x = SelectionBounds.Left;
                    origin_y = Math.Min(SelectionBounds.Bottom, SelectionBounds.Top);
                }
                else if (mode == ResizeMode.mode_South)
                {
                    origin_y = Math.Min(SelectionBounds.Bottom, SelectionBounds.Top);
                }
                else if (mode == ResizeMode.mode_North)
                {
                    origin_y = Math.Max(SelectionBounds.Bottom, SelectionBounds.Top);
                }
                else if (mode == ResizeMode.mode_West)
                {
                    origin_x = SelectionBounds.Right;
                }
                else if (mode == ResizeMode.mode_East)
                {
                    origin_x = SelectionBounds.Left;

                }
                // The undo block covers both the geometry change and the font-size updates below,
                // so they undo together.
                Editor.BeginUndoBlock("resize");
                // ResizeSelection moves and scales the geometry of the editor's selection. The
                // code below changes only font sizes.
                ResizeSelection(as1, origin_x, origin_y, ratiox, ratioy);
                // When the whole structure is selected, font handling is left to AfterResize,
                // which receives both ratios.
                if (Editor.AllStructureSelected)
                {
                    Editor.AfterResize(ratiox, ratioy);
                }
                else
                {
                    // When only part of the structure is selected, label sizes use the mean of the
                    // two axis ratios.
                    double resizeRatio = (ratiox + ratioy) / 2.0;
                    // For example, ratios 1.2 and 0.8 give a resizeRatio of 1.0. An atom of size
                    // 120 keeps 120, and a default-sized atom with AtomLabelFontSize 10 gets 100.
                    ArrayList selectedObjects = FragmentGroup.GetAllObjectFromSelection(Editor.Selection, true);
                    foreach (Node node in selectedObjects)
                    {
                        if (node is Atom)
                        {
                            Atom atom = (Atom)node;
                            // A size of 0 means "default". It is made concrete from the preference
                            // (times 10) and then scaled, and the result is kept at least 1.
                            if (atom.Size != 0)
                                atom.Size = Math.Max(1, (int)(atom.Size * resizeRatio));
                            else
                                atom.Size = (int)(Math.Max(1, Editor.prefs.AtomLabelFontSize * 10 * resizeRatio));
                        }
                        else if (node is Sgroup)
                        {
                            Sgroup sgroup = (Sgroup)node;
                            // Only default-sized Sgroups are made concrete here. An Sgroup with an
                            // explicit size is left as it is.
                            if (sgroup.Size == 0)
                                sgroup.Size = (int)(Math.Max(1, Editor.prefs.AtomLabelFontSize * 10 * resizeRatio));
                        }
                    }
                }
                Editor.EndUndoBlock();
                // The canvas is refreshed after the undo block closes, so the scaled objects are
                // redrawn.
                canvas.Refresh();
            }
            // Markers are torn down, the mode is reset and the bounds are cleared even when there
            // was no outline to apply, so the next drag starts fresh.
            DestroySelectionMarkers();
            mode = ResizeMode.mode_OFF_OBJ;
            SelectionBounds = null;
            UpdateCursor();
        }

        /// <summary>
        /// Sgroups already resized during the current ResizeSelection call.
        /// </summary>
        [CleanupHint(CleanupHint.Hint.ClearList)]
        ArrayList groups = new ArrayList();

        /// <summary>
        /// Fragments already walked during the current ResizeSelection call.
        /// </summary>
        [CleanupHint(CleanupHint.Hint.ClearList)]
        ArrayList _frags = new ArrayList();

        /// <summary>
        /// This walks a fragment tree recursively. _frags guards against resizing the same fragment
        /// twice when it is reached through more than one path.
        /// </summary>
        private void doResizeFragment(Fragment fragment, double originx, double originy, double ratiox, double ratioy)
        {
            // _frags and groups are cleared only at the start of ResizeSelection, so the guards
            // span a whole resize.
            if (_frags.Contains(fragment))
                return;
            _frags.Add(fragment);
            // Atoms for which ObjectInContractedAbbrev reports true are skipped. The rest are
            // moved about the origin by resizeAtom.
            ArrayList atoms = fragment.GetChildrenOfType(Atom.OTYPE);
            if (atoms != null)
            {
                foreach (Atom atom in atoms)
                {
                    if (!Sgroup.ObjectInContractedAbbrev(atom, Editor.Renderer.Molecule.DisplaySinCys))
                        resizeAtom(originx, originy, ratiox, ratioy, atom);
                }
            }
            ArrayList group = fragment.GetChildrenOfType(Sgroup.OTYPE);
            if (group != null)
            {
                foreach (Sgroup sgroup in group)
                {
                    // An Sgroup can be reached from several fragments, and resizing it twice would
                    // scale it twice.
                    if (!groups.Contains(sgroup))
                    {
                        groups.Add(sgroup);
                        // A size of 0 means "default from preferences". The default is made
                        // concrete before scaling so the resize has a real value to multiply.
                        if (sgroup.Size == 0)
                        {
                            // DAT groups default to the data font. SUP groups default to the
                            // leaving-group font or the abbreviation font, depending on their
                            // superatom class. Other types keep size 0.
                            if (sgroup.Type == "DAT")
                                sgroup.Size = Editor.Renderer.prefs.SGroupDataFontSize * 10;
                            else if (sgroup.Type == "SUP")
                                sgroup.Size = sgroup.SuperatomClass.Equals("LGRP") ? Editor.Renderer.prefs.SGroupLeavingFontSize * 10 : Editor.Renderer.prefs.AbbreviationFontSize * 10;
                        }
                        sgroup.Resize(originx, originy, ratiox, ratioy);
                    }
                }
            }
            // Child fragments are walked recursively, and the _frags check at the top stops a
            // fragment from being scaled twice.
            ArrayList frags = fragment.GetChildrenOfType(Fragment.OTYPE);
            if (frags != null)
            {
                foreach (Fragment frag in frags)
                {
                    doResizeFragment(frag, originx, originy, ratiox, ratioy);
                }
            }
            // Arrows and pluses under the fragment are resized with the same origin and ratios as
            // the atoms.
            ArrayList rxnarrows = fragment.GetChildrenOfType(ReactionArrow.OTYPE);
            if (rxnarrows != null)
            {
                foreach (ReactionArrow ra in rxnarrows)
                {
                    ra.Resize(originx, originy, ratiox, ratioy);
                }
            }
            ArrayList rxnpluses = fragment.GetChildrenOfType(ReactionPlus.OTYPE);
            if (rxnpluses != null)
            {
                foreach (ReactionPlus rp in rxnpluses)
                {
                    rp.Resize(originx, originy, ratiox, ratioy);
                }
            }

            ArrayList confLabels = fragment.GetChildrenOfType(ConfigLabel.OTYPE);
            // Config labels and chem text scale only when ratiox and ratioy match within 0.001, so
            // a non-uniform stretch leaves their text size alone.
            if (confLabels != null && Math.Abs(ratiox - ratioy) < 0.001)
            {
                foreach (ConfigLabel confLabel in confLabels)
                {
                    // A config label without an undo listener borrows the fragment's listener, so
                    // its resize is reported to the same listener.
                    if (confLabel.UndoableEditListener == null)
                        confLabel.UndoableEditListener = fragment.UndoableEditListener;
                    if (confLabel.Size == 0)
                        confLabel.Size = (int)(Editor.Renderer.prefs.ConfigLabelFont.Size * 10);
                    confLabel.Resize(originx, originy, ratiox, ratioy);
                }
            }
            ArrayList chemlabels = fragment.GetChildrenOfType(ChemText.OTYPE);
            if (chemlabels != null && Math.Abs(ratiox - ratioy) < 0.001)
            {
                foreach (ChemText chemText in chemlabels)
                {
                    if (chemText.Size == 0)
                        chemText.Size = (int)(Editor.Renderer.prefs.ChemLabelFont.Size * 10);
                    // Chem text has only its size scaled here, not its position. For example, a
                    // size of 100 at ratio 1.5 becomes 150.
                    chemText.Size = (int)(chemText.Size * ratiox);
                }
            }
            FragmentStereo stereo = fragment.StereoFlag;
            if (stereo != null)
            {
                if (stereo.Xyz != null)
                {
                    Point3d pnt = (Point3d)stereo.GetProperty(ChemGraphicsObject.XYZ);
                    // This applies the same about-origin scaling as resizeAtom to the stereo
                    // flag's position.
                    double dx = originx - (ratiox * (originx - pnt.x)) - pnt.x;
                    double dy = originy - (ratioy * (originy - pnt.y)) - pnt.y;
                    stereo.Translate(dx, dy);

                    // A default stereo flag size is taken from ChiralLabelSize times 10 before it
                    // is scaled by ratiox.
                    if (stereo.Size == 0)
                        stereo.Size = (int)(Editor.Renderer.Preferences.ChiralLabelSize * 10);
                    stereo.Size = (int)(stereo.Size * ratiox);
                }
            }
        }

        /// <summary>
        /// Moves one atom about the origin and, under uniform scaling, rescales its label size.
        /// </summary>
        private void resizeAtom(double originx, double originy, double ratiox, double ratioy, Atom atom)
        {
            // This scales the atom about the origin: new = origin + ratio * (old - origin). For
            // example, origin 0, ratio 2 and x 3 give dx = 0 - 2*(0-3) - 3 = 3, moving x to 6.
            double dx = originx - (ratiox * (originx - atom.Xyz.x)) - atom.Xyz.x;
            double dy = originy - (ratioy * (originy - atom.Xyz.y)) - atom.Xyz.y;
            atom.Translate(dx, dy);
            // Label size changes only for proportional scaling. A stretch along one axis moves
            // atoms but leaves their font size unchanged.
            if (Math.Abs(ratiox - ratioy) < 0.001)
            {
                int sz = atom.Size;
                // A size below 1 means "use the preference default". Sizes are stored at ten times
                // the point size, which is why the default is multiplied by 10.
                if (sz < 1)
                {
                    sz = Editor.Renderer.prefs.AtomLabelFontSize * 10;
                }
                // For example, size 100 at ratio 0.5 gives 50, while size 3 at ratio 0.5 gives 1,
                // which is raised to 2.
                int nsz = (int)(sz * ratiox);
                // The size is clamped so that shrinking can never make a label vanish or go to
                // zero.
                if (nsz < 2)
                {
                    nsz = 2;
                }
                atom.Size = nsz;
            }
        }

        /// <summary>
        /// Scales the editor's current selection about (originx, originy).
        /// GetAllObjectFromSelection flattens the selection, and each node is dispatched by type:
        /// nodes that resize themselves, atoms, fragments through the recursive walk, point-placed
        /// nodes that are only moved, and any other GraphicsObject. FragmentGroup nodes themselves
        /// are skipped.
        /// </summary>
        public void ResizeSelection(ArrayList objects, double originx, double originy, double ratiox, double ratioy)
        {
            // The visited lists are cleared here, so their guards cover exactly one call.
            groups.Clear();
            _frags.Clear();

            ArrayList selectedObjects = FragmentGroup.GetAllObjectFromSelection(Editor.Selection, false);
            foreach (Node node in selectedObjects)
            {
                if (!(node is FragmentGroup))
                {
                    if (node.TypeName == ReactionArrow.OTYPE ||
                        node.TypeName == Sgroup.OTYPE ||
                        node.TypeName == ReactionPlus.OTYPE ||
                        node.TypeName == FragmentStereo.OTYPE ||
                        node.TypeName == MoleculeStereo.OTYPE)
                    {
                        node.Resize(originx, originy, ratiox, ratioy);
                        continue;
                    }
                    if (node.TypeName == Atom.OTYPE)
                    {
                        resizeAtom(originx, originy, ratiox, ratioy, node as Atom);
                        continue;
                    }
                    if (node.TypeName == Fragment.OTYPE)
                    {
                        doResizeFragment(node as Fragment, originx, originy, ratiox, ratioy);
                        continue;
                    }
                    // These nodes are placed by their XYZ property. Only that point is moved about
                    // the origin, using the same formula as resizeAtom, and their size is left
                    // unchanged.
                    if (node.TypeName == NoStruct.OTYPE ||
                        node.TypeName == ReagentText.OTYPE ||
                        node.TypeName == Chiral.OTYPE ||
                        node.TypeName == Rgroup.OTYPE)
                    {
                        Point3d pnt = (Point3d)node.GetProperty(ChemGraphicsObject.XYZ);
                        double dx = originx - (ratiox * (originx - pnt.x)) - pnt.x;
                        double dy = originy - (ratioy * (originy - pnt.y)) - pnt.y;
                        node.Translate(dx, dy);
                        continue;
                    }
                    else
                    {
                        if (node is GraphicsObject)
                        {
                            // A resize direction is passed only to rotated shapes, meaning angles
                            // in (0, 2π].
                            if (((GraphicsObject)node).RotationAngle > 0 &&
                                ((GraphicsObject)node).RotationAngle <= (float)(Math.PI * 2))
                                ((GraphicsObject)node).ResizeDirection = (int)mode;

                            node.Resize(originx, originy, ratiox, ratioy);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Finishes a rotation. The rotation itself is applied by rotater.Rotate during the drags,
        /// so release only closes the undo block opened on press, removes the markers and clears
        /// the bounds.
        /// </summary>
        private void DoRotate()
        {
            rotater.EndUndoBlock();
            DestroySelectionMarkers();
            SelectionBounds = null;
            Editor.EditorCursor = Cursors.Default;
        }

        /// <summary>
        /// Release over empty canvas. The base release always runs first, even when LassoSwitchTool
        /// then consumes the event. A handle mode applies the resize or the rotation. Otherwise any
        /// attachment drag is dropped and the current helper finishes its lasso or its move.
        /// </summary>
        public override bool MouseReleased(MouseEventArgs e, Canvas canvas)
        {
            bool result = false;
            base.MouseReleased(e, canvas);

            if (!lassoSwitchTool.MouseReleased(e, canvas))
            {
                if (mode != ResizeMode.mode_OFF_OBJ && mode != ResizeMode.mode_ON_OBJ)
                {
                    if (mode == ResizeMode.mode_ROTATE)
                    {
                        DoRotate();
                    }
                    else
                    {
                        DoResize(canvas);
                    }
                    isDragged = false;
                    // After a resize or rotate the pointer is still on the selection, so the mode
                    // becomes ON_OBJ rather than OFF_OBJ.
                    UpdateMode(ResizeMode.mode_ON_OBJ);
                    result = true;
                }
                else
                {
                    // A pending attachment drag is dropped before the release is passed to the
                    // current tool.
                    AttachClean();

                    // After the helper's release the lasso helper becomes current again, ready for
                    // the next press.
                    result = currentTool.MouseReleased(e, canvas);
                    currentTool = selectionTool;
                    isDragged = false;
                    UpdateCursor();


                    if (isMoleculeSelection)
                    {
                        // Molecule selection prunes the selection after a canvas release as well
                        // as after a click.
                        UnselectEverythingButFrags(canvas);
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Prunes the canvas selection for molecule selection, unselecting both the canvas object
        /// and its node. Returns at once for a null canvas.
        /// </summary>
        private void UnselectEverythingButFrags(Canvas canvas)
        {
            if (canvas == null)
                return;
            ArrayList canv = canvas.CanvasObjects;


            if (canv != null)
            {
                for (int i = 0; i < canv.Count; ++i)
                {
                    CanvasObject co = (CanvasObject)canv[i];

                    if (co.Selected)
                    {
                        // GetChildObjectFromCanvasObject gives the object behind the canvas
                        // object. Anything that is not a ChemObject stays selected.
                        ChemGraphicsObject selectedChild = GetChildObjectFromCanvasObject(co);
                        if (selectedChild is ChemObject)
                        {
                            // Atoms, bonds and Sgroups that belong to a fragment are dropped. A
                            // fragment or Rgroup is dropped only when its root group is selected,
                            // so only the top-level item stays selected.
                            if (selectedChild is Atom || selectedChild is Bond ||
                                (selectedChild is Sgroup && selectedChild.GetParent(Fragment.OTYPE) != null))
                            {
                                co.Unselect();
                                selectedChild.Selected = false;
                            }
                            else if (selectedChild is Fragment || selectedChild is Rgroup)
                            {
                                FragmentGroup fragGroup = FragmentGroup.GetRootFragmentGroup(selectedChild);
                                if (fragGroup != null)
                                {
                                    CanvasObject fragGroupCanvObj = canvas.GetFirstCanvasObjectForNode(fragGroup);
                                    if (fragGroupCanvObj != null && fragGroupCanvObj.Selected)
                                    {
                                        co.Unselect();
                                        selectedChild.Selected = false;
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Finds the whole parent of a picked piece. A sequence unit gives its sequence. Otherwise
        /// the result is the fragment owning the first match among atom, bond, Sgroup, chem text
        /// and ring, checked in that order. Returns null when none of these is rendered.
        /// </summary>
        public static ChemObject GetFragmentSequenceParent(CanvasObject canvObj)
        {
            ChemObject retVal = null;
            SequenceUnit su = (SequenceUnit)canvObj.GetRenderedOfType(typeof(SequenceUnit));
            if (su != null)
            {
                retVal = su.Sequence;
            }
            else
            {
                Atom at = canvObj.GetRenderedAtom();
                Bond bo = canvObj.GetRenderedBond();
                Sgroup sg = canvObj.GetRenderedSgroup();
                Ring ri = (Ring)canvObj.GetRenderedOfType(typeof(Ring));
                ChemText ct = (ChemText)canvObj.GetRenderedOfType(typeof(ChemText));
                Fragment fr = canvObj.GetRenderedFragment();
                if (at != null)
                {
                    retVal = (Fragment)at.GetParent(Fragment.OTYPE);
                }
                else if (bo != null)
                {
                    retVal = (Fragment)bo.GetParent(Fragment.OTYPE);
                }
                else if (sg != null)
                {
                    retVal = (Fragment)sg.GetParent(Fragment.OTYPE);
                }
                else if (ct != null)
                {
                    // A ChemText is mapped to its fragment through its child atom.
                    at = (Atom)ct.GetChild(Atom.OTYPE);
                    retVal = (Fragment)at.GetParent(Fragment.OTYPE);
                }
                else if (ri != null)
                {
                    retVal = (Fragment)ri.GetParent(Fragment.OTYPE);
                }
            }
            return retVal;
        }

        /// <summary>
        /// Unselects every direct child of the fragment, of every child type. Grandchildren are not
        /// visited.
        /// </summary>
        private void UnselectFragsChild(Fragment frag)
        {
            ArrayList childTypes = frag.ChildrenTypes;
            if (childTypes != null)
            {
                foreach (NodeProperty type in childTypes)
                {
                    ArrayList children = frag.GetChildrenOfType(type);
                    if (children != null)
                    {
                        foreach (Node child in children)
                        {
                            Editor.UnselectObject(child);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Release over an object. pickedAtom is set to the atom under the release, and
        /// DropAttachmentPoint uses it as the drop target. A handle mode finishes the resize or
        /// rotation and returns. A grabbed attachment point is dropped. Otherwise the current
        /// helper finishes, the cursor and the formatting toolbar are updated, and a right click on
        /// a chain opens its editor.
        /// </summary>
        public override bool MouseReleased(MouseEventArgs e, CanvasObject canvasObject)
        {
            if (lassoSwitchTool.MouseReleased(e, canvasObject))
                return true;

            Canvas canvas = canvasObject.TheCanvas;

            bool result = base.MouseReleased(e, canvasObject);
            pickedAtom = canvasObject.GetRenderedAtom();
            if (mode != ResizeMode.mode_OFF_OBJ && mode != ResizeMode.mode_ON_OBJ)
            {
                if (mode == ResizeMode.mode_ROTATE)
                {
                    DoRotate();
                }
                else if (boundCanvObj != null || boundGraphObj != null)
                {
                    // A resize is applied only when a preview exists. A release with no resize
                    // drag still returns true and leaves the geometry unchanged.
                    DoResize(canvas);
                }
                return true;
            }
            // The test here is "> 0", while MouseDragged tests ">= 0". Picked points are only ever
            // 1 or 2, so both accept the same values.
            if (pickedAttachmentPoint > 0)
            {
                DropAttachmentPoint();
                AttachClean();
                Editor.Renderer.Refresh();
                return true;
            }

            bool r = currentTool.MouseReleased(e, canvasObject);
            // Highlighting is switched back on after this release, undoing the hover logic that
            // turns it off for ungrouped fragments.
            Highlighting = true;

            isDragged = false;

            if (canvasObject != null && !canvasObject.Selected)
            {
                if (canvas != null)
                {
                    // Releasing over an unselected object restores the default cursor.
                    Editor.EditorCursor = Cursors.Default;
                }
            }
            // Shift-release refreshes the formatting strip. Otherwise the toolbar is hidden for a
            // reagent fragment or when nothing is selected.
            if (Editor.Selection != null && Editor.Selection.Count > 0)
            {
                if ((Control.ModifierKeys & Keys.Shift) == Keys.Shift)
                {
                    Editor.UpdateFormattingToolStrip();
                }
                else
                {
                    // The reagent check looks only at the first selected node.
                    if (CheckForReagentFragment(Editor.Selection[0] as Node))
                        Editor.HideFormattingToolbar();
                    else
                        Editor.ShowFormattingToolbar();
                }
            }
            else
            {
                Editor.HideFormattingToolbar();
            }

            if (e.Button == MouseButtons.Right)
            {
                if (canvasObject.RealRenderedObject != null && canvasObject.RealRenderedObject is Chain)
                {
                    // A right-click that does not move on a chain opens its edit dialog. A
                    // right-drag does not.
                    if (Math.Abs(xpressed - e.X) < MOUSE_TOLERANCE && Math.Abs(ypressed - e.Y) < MOUSE_TOLERANCE)
                    {
                        Chain chain = canvasObject.RealRenderedObject as Chain;
                        if (chain != null)
                        {
                            Editor.OpenChainEditDialog(chain, e);
                        }
                    }
                }
            }

            return r || result;
        }

        /// <summary>
        /// Drops any grabbed attachment point and forgets the picked atom.
        /// </summary>
        private void AttachClean()
        {
            if (pickedAttachmentPoint > 0)
            {
                DropAttachmentPoint();
            }
            pickedAtom = null;
        }

        /// <summary>
        /// Returns true for an atom, a superatom (SUP) Sgroup or a fragment stereo flag, and false
        /// for a null object, an object with nothing rendered, or anything else.
        /// </summary>
        private bool IsAtomOrAbbrev(CanvasObject co)
        {
            bool result = false;
            if (co != null && co.RenderedObject != null)
            {
                Atom atom = co.GetRenderedAtom();
                if (atom != null)
                {
                    result = true;
                }
                else
                {
                    Sgroup sgroup = co.GetRenderedSgroup();
                    if (sgroup != null && sgroup.Type == "SUP")
                    {
                        result = true;
                    }
                    else
                    {
                        FragmentStereo stereoFlag = co.GetRenderedOfType(typeof(FragmentStereo)) as FragmentStereo;
                        if (stereoFlag != null)
                        {
                            result = true;
                        }
                    }
                }
            }
            return result;
        }

        public override bool MouseMoved(MouseEventArgs e, CanvasObject canvasObject)
        {
            // The keyboard helper sees the move before LassoSwitchTool can consume it.
            keyboardTool.MouseMoved(e, canvasObject);

            if (lassoSwitchTool.MouseMoved(e, canvasObject))
                return true;

            // Over atoms, abbreviations and stereo flags the cursor is a plain hand, and no resize
            // handles are searched.
            if (IsAtomOrAbbrev(canvasObject))
            {
                ResizeMode oldMode = mode;
                mode = ResizeMode.mode_ON_OBJ;
                // The cursor is updated only when the mode actually changes.
                if (oldMode != mode)
                    UpdateCursor();
                return false;
            }
            return MouseMoved(e, canvasObject.TheCanvas);
        }

        /// <summary>
        /// Hit-tests the resize and rotation handles on each move and sets mode and the cursor to
        /// match. Returns false unless LassoSwitchTool consumes the move, so the move is not
        /// treated as handled.
        /// </summary>
        public override bool MouseMoved(MouseEventArgs e, Canvas canvas)
        {
            keyboardTool.MouseMoved(e, canvas);

            if (lassoSwitchTool.MouseMoved(e, canvas))
                return true;

            int x = e.X;
            int y = e.Y;
            // The hit distance for handles is 2 pixels scaled by zoom. At zoom 3 this gives a 6 px
            // tolerance.
            int dist = (int)(2 * canvas.MatrixHelper.ControlZoom);

            // The mode is reset on every move and then raised to a handle mode only if a handle is
            // hit below.
            mode = inobject ? ResizeMode.mode_ON_OBJ : ResizeMode.mode_OFF_OBJ;

            if (canvas == null)
            {
                return false;
            }

            ArrayList canv = canvas.CanvasObjects;

            if (canv != null)
            {
                // Finds the first rectangle marker that contains the pointer in object
                // coordinates.
                CanvasRectangleMarker crm = null;
                for (int i = 0; i < canv.Count; ++i)
                {
                    // Explicit rectangle markers take priority over the edges computed from the
                    // bounding box.
                    if (canv[i] is CanvasRectangleMarker && (canv[i] as CanvasRectangleMarker).BBox.Contains(canvas.objectx(x), canvas.objecty(y)))
                    {
                        crm = canv[i] as CanvasRectangleMarker;
                        break;
                    }
                }
                // Selected objects are searched for handles only when the pointer is inside such a
                // marker. Otherwise mode keeps its hover value, apart from the rotation check
                // below.
                if (crm != null)
                {
                    for (int i = 0; i < canv.Count; ++i)
                    {
                        CanvasObject co = (CanvasObject)canv[i];

                        if (co.Selected)
                        {
                            CanvasGraphicsShape cgs = co as CanvasGraphicsShape;

                            // A marker that carries a handle type other than NONE or MT_CENTER
                            // sets the mode directly from that type. Without one, the handles are
                            // computed from each selected object's box or, for a single-selected
                            // shape, from its eight points.
                            if (crm.PointMarkerInfo._obj != null && crm.PointMarkerInfo._type != CanvasObject.MarkerType.NONE &&
                                crm.PointMarkerInfo._type != CanvasObject.MarkerType.MT_CENTER)
                            {
                                switch (crm.PointMarkerInfo._type)
                                {
                                    case CanvasObject.MarkerType.MT_N:
                                        mode = ResizeMode.mode_North;
                                        break;
                                    case CanvasObject.MarkerType.MT_E:
                                        mode = ResizeMode.mode_East;
                                        break;
                                    case CanvasObject.MarkerType.MT_W:
                                        mode = ResizeMode.mode_West;
                                        break;
                                    case CanvasObject.MarkerType.MT_S:
                                        mode = ResizeMode.mode_South;
                                        break;
                                    case CanvasObject.MarkerType.MT_NW:
                                        mode = ResizeMode.mode_NW;
                                        break;
                                    case CanvasObject.MarkerType.MT_NE:
                                        mode = ResizeMode.mode_NE;
                                        break;
                                    case CanvasObject.MarkerType.MT_SE:
                                        mode = ResizeMode.mode_SE;
                                        break;
                                    case CanvasObject.MarkerType.MT_SW:
                                        mode = ResizeMode.mode_SW;
                                        break;
                                    default:
                                        break;
                                }
                            }
                            else if (cgs == null || (cgs != null && !cgs.IsSingleSelected))
                            {
                                BoundingBox _bbox = co.BBox;
                                int left = 0, top = 0, right = 0, bottom = 0;

                                // The box is converted to screen pixels so it can be compared with
                                // the pointer and with dist. top uses the smaller of the box's y
                                // values and bottom the larger.
                                left = (int)canvas.screenx(_bbox.Left);
                                top = (int)canvas.screeny(Math.Min(_bbox.Top, _bbox.Bottom));

                                right = (int)canvas.screenx(_bbox.Right);
                                bottom = (int)canvas.screeny(Math.Max(_bbox.Top, _bbox.Bottom));

                                // Corners stop the search at once. Edge midpoints for West and
                                // East do not, so a later object can still override them.
                                if (Math.Abs(left - x) <= dist)
                                {
                                    if (Math.Abs(top - y) <= dist)
                                    {
                                        mode = ResizeMode.mode_NW;
                                        break;
                                    }
                                    if (Math.Abs(bottom - y) <= dist)
                                    {
                                        mode = ResizeMode.mode_SW;
                                        break;
                                    }
                                    // Edge midpoints use integer division. For example, a top of
                                    // 100 and a bottom of 201 give a midpoint of 150, so with dist
                                    // 6 any y from 144 to 156 hits West.
                                    if (Math.Abs((bottom + top) / 2 - y) <= dist)
                                    {
                                        mode = ResizeMode.mode_West;
                                    }
                                }
                                else if (Math.Abs(right - x) <= dist)
                                {
                                    if (Math.Abs(top - y) <= dist)
                                    {
                                        mode = ResizeMode.mode_NE;
                                        break;
                                    }
                                    if (Math.Abs(bottom - y) <= dist)
                                    {
                                        mode = ResizeMode.mode_SE;
                                        break;
                                    }
                                    if (Math.Abs((bottom + top) / 2 - y) <= dist)
                                    {
                                        mode = ResizeMode.mode_East;
                                    }
                                }
                                else if (Math.Abs((right + left) / 2 - x) <= dist)
                                {
                                    if (Math.Abs(top - y) <= dist)
                                    {
                                        mode = ResizeMode.mode_North;
                                        break;
                                    }
                                    if (Math.Abs(bottom - y) <= dist)
                                    {
                                        mode = ResizeMode.mode_South;
                                        break;
                                    }
                                }
                            }
                            else
                            {
                                // A single-selected shape exposes 8 handle points, running
                                // clockwise from NW. The last match wins.
                                Point[] points = new Point[8];
                                for (int pi = 0; pi < 8; ++pi)
                                {
                                    points[pi] = new Point((int)canvas.screenx(cgs.Points[pi].x), (int)canvas.screeny(cgs.Points[pi].y));
                                }
                                if (Math.Abs(points[0].X - x) <= dist && Math.Abs(points[0].Y - y) <= dist)
                                {
                                    mode = ResizeMode.mode_NW;
                                }
                                if (Math.Abs(points[1].X - x) <= dist && Math.Abs(points[1].Y - y) <= dist)
                                {
                                    mode = ResizeMode.mode_North;
                                }
                                if (Math.Abs(points[2].X - x) <= dist && Math.Abs(points[2].Y - y) <= dist)
                                {
                                    mode = ResizeMode.mode_NE;
                                }
                                if (Math.Abs(points[3].X - x) <= dist && Math.Abs(points[3].Y - y) <= dist)
                                {
                                    mode = ResizeMode.mode_East;
                                }
                                if (Math.Abs(points[4].X - x) <= dist && Math.Abs(points[4].Y - y) <= dist)
                                {
                                    mode = ResizeMode.mode_SE;
                                }
                                if (Math.Abs(points[5].X - x) <= dist && Math.Abs(points[5].Y - y) <= dist)
                                {
                                    mode = ResizeMode.mode_South;
                                }
                                if (Math.Abs(points[6].X - x) <= dist && Math.Abs(points[6].Y - y) <= dist)
                                {
                                    mode = ResizeMode.mode_SW;
                                }
                                if (Math.Abs(points[7].X - x) <= dist && Math.Abs(points[7].Y - y) <= dist)
                                {
                                    mode = ResizeMode.mode_West;
                                }
                            }
                        }
                    }
                }
                Point rotation_markerCenter = Editor.rotation_marker_center;
                // The rotation marker is checked last, so it overrides any resize handle it
                // overlaps.
                if (Editor.rotation_marker != null && Math.Abs(rotation_markerCenter.X - x) <= MOUSE_TOLERANCE && Math.Abs(rotation_markerCenter.Y - y) <= MOUSE_TOLERANCE)
                {
                    // Rotation pivots about the centre of RotateBox and is measured from its
                    // right-bottom corner.
                    rotater.RotationCenter = new Point3d((Editor.RotateBox.Right + Editor.RotateBox.Left) / 2.0, (Editor.RotateBox.Top + Editor.RotateBox.Bottom) / 2.0);
                    rotater.RotationStartPoint = new Point3d(Editor.RotateBox.Right, Editor.RotateBox.Bottom);
                    mode = ResizeMode.mode_ROTATE;
                }
            }
            UpdateCursor();
            return false;
        }

        /// <summary>
        /// Maps a mode to its cursor. NW and SE share one diagonal cursor and NE and SW share the
        /// other. ON_OBJ shows the hand, and OFF_OBJ or any unlisted mode shows the default arrow.
        /// </summary>
        private static Cursor Mode2Cursor(ResizeMode amode)
        {
            Cursor cursor;
            if (amode == ResizeMode.mode_NW)
            {
                cursor = Cursors.SizeNWSE;
            }
            else if (amode == ResizeMode.mode_SW)
            {
                cursor = Cursors.SizeNESW;
            }
            else if (amode == ResizeMode.mode_NE)
            {
                cursor = Cursors.SizeNESW;
            }
            else if (amode == ResizeMode.mode_SE)
            {
                cursor = Cursors.SizeNWSE;
            }
            else if (amode == ResizeMode.mode_ON_OBJ)
            {
                cursor = Cursors.Hand;
            }
            else if (amode == ResizeMode.mode_ROTATE)
            {
                cursor = Rotater.RotateCursor;
            }
            else if (amode == ResizeMode.mode_South || amode == ResizeMode.mode_North)
            {
                cursor = Cursors.SizeNS;
            }
            else if (amode == ResizeMode.mode_East || amode == ResizeMode.mode_West)
            {
                cursor = Cursors.SizeWE;
            }
            else
            {
                cursor = Cursors.Default;
            }
            return cursor;
        }

        private void UpdateCursor()
        {
            Cursor cursor = Mode2Cursor(mode);
            // The editor cursor is assigned only when it differs from the current one.
            if (cursor != Editor.EditorCursor)
            {
                Editor.EditorCursor = cursor;
            }
        }

        private void UpdateMode(ResizeMode amode)
        {
            // Sets the mode and keeps the cursor in step with it.
            mode = amode;
            UpdateCursor();
        }

        /// <summary>
        /// Hover entry over an object. It opens residue and chain pop-ups, highlights a chain's
        /// objects, and may forward the hover to a whole sequence or fragment group. Other objects
        /// fall through to set inobject and, when selected, the ON_OBJ mode. Several branches
        /// return early through the base handler with Highlighting off.
        /// </summary>
        public override bool ObjectEntered(MouseEventArgs e, CanvasObject canvasObject)
        {
            keyboardTool.ObjectEntered(e, canvasObject);

            // LassoSwitchTool is consulted only while the button is up.
            if (!isDragged && lassoSwitchTool.ObjectEntered(e, canvasObject))
                return true;
            // Rings get no hover handling.
            if (canvasObject.GetRenderedOfType(typeof(Ring)) != null)
            {
                return false;
            }

            SequenceUnit su = canvasObject.GetRenderedOfType(typeof(SequenceUnit)) as SequenceUnit;
            if (su != null)
            {
                // Pop-ups for modified or mutated residues open only when the sequence is
                // unselected, Ctrl is not held, and the sequence view is closed.
                if (su.Sequence != null && !su.Sequence.Selected && (Control.ModifierKeys & Keys.Control) == 0)
                {
                    // A modified residue opens the expand-structure pop-up, and a residue with a
                    // non-empty mutation label opens the mutation pop-up. Both stay closed while
                    // the sequence view is open.
                    if (su != null && su.ModifiedFlag && !Editor.IsSequeneViewOpen)
                        Editor.OpenExpandStructureDialog(su, e);

                    if (su != null && su.MutatedLabel != string.Empty && !Editor.IsSequeneViewOpen)
                        Editor.OpenMutationDialog(su, e);
                }
            }

            if (canvasObject.RealRenderedObject != null && canvasObject.RealRenderedObject is Chain)
            {
                Chain chain = canvasObject.RealRenderedObject as Chain;
                if (chain != null)
                {
                    // All canvas objects of the chain are highlighted together, and ObjectExited
                    // clears the same set.
                    ArrayList chainobjects = Editor.FindChainObjects(chain);
                    if (chainobjects != null && chainobjects.Count > 0)
                    {
                        foreach (CanvasObject chainObject in chainobjects)
                        {
                            chainObject.Highlight = true;
                        }
                    }
                    if (!Editor.IsSequeneViewOpen)
                    {
                        Editor.OpenChainInfoDialog(chain, e);
                    }
                }
            }

            if (su != null)
            {
                // When the sequence is selected or Ctrl is held, hover is redirected to the whole
                // sequence.
                if (su.Sequence != null && (su.Sequence.Selected || (Control.ModifierKeys & Keys.Control) != 0))
                {
                    CanvasObject seq = TheCanvas.GetFirstCanvasObjectForNode(su.Sequence);
                    if (seq != null)
                    {
                        return ObjectEntered(e, seq);
                    }
                }
            }

            if (canvasObject != null && (Control.ModifierKeys & Keys.Control) == 0)
            {
                // Without Ctrl, a selected fragment group shows the hand cursor. An unselected
                // fragment piece with no parent group goes to the base handler with Highlighting
                // off, which skips the rest.
                if (canvasObject.RenderedObject is FragmentGroup)
                {
                    if (canvasObject.Selected)
                        canvasObject.TheCanvas.Cursor = Cursors.Hand;
                }
                else
                {
                    Fragment frag = canvasObject.GetRenderedFragment();
                    if (frag != null && !canvasObject.Selected)
                    {
                        if (frag.GetParent(FragmentGroup.OTYPE) == null)
                        {
                            Highlighting = false;
                            return base.ObjectEntered(e, canvasObject);
                        }
                    }
                }
            }

            // inobject tells MouseMoved to use ON_OBJ rather than OFF_OBJ as its baseline mode.
            inobject = true;
            if (canvasObject != null)
            {
                Fragment frag = canvasObject.GetRenderedFragment();
                if (frag != null)
                {
                    // With Ctrl held over a fragment in a hover mode, the mode becomes ON_OBJ,
                    // which shows the hand cursor.
                    if ((Control.ModifierKeys & Keys.Control) != 0 && (mode == ResizeMode.mode_OFF_OBJ || mode == ResizeMode.mode_ON_OBJ))
                    {
                        UpdateMode(ResizeMode.mode_ON_OBJ);
                    }
                    else if (!canvasObject.Selected)
                    {
                        // Hovering over an ungrouped member forwards to its root group's canvas
                        // object, so the whole group highlights. This happens only while not
                        // dragging.
                        FragmentGroup fragGroup = FragmentGroup.GetRootFragmentGroup(frag);
                        if (fragGroup != null && !isDragged)
                        {
                            CanvasObject fragGroupCanvObj = TheCanvas.GetFirstCanvasObjectForNode(fragGroup);
                            if (fragGroupCanvObj != null)
                            {
                                return ObjectEntered(e, fragGroupCanvObj);
                            }
                        }
                        else
                        {
                            Highlighting = false;
                            return base.ObjectEntered(e, canvasObject);
                        }
                    }
                }
                else
                {
                    if ((Control.ModifierKeys & Keys.Control) != 0)
                    {
                        // With Ctrl held over a non-fragment piece, the hover goes to the canvas
                        // object of its parent sequence or fragment.
                        ChemObject sequence = GetFragmentSequenceParent(canvasObject);
                        if (sequence != null)
                        {
                            CanvasObject coSeq = canvasObject.TheCanvas.GetFirstCanvasObjectForNode(sequence);
                            if (coSeq != null)
                            {
                                return base.ObjectEntered(e, coSeq);
                            }
                        }
                    }
                }
                // A selected object under an idle pointer in a hover mode switches the mode to
                // ON_OBJ.
                if (!isDragged && canvasObject.Selected)
                {
                    if (mode == ResizeMode.mode_OFF_OBJ || mode == ResizeMode.mode_ON_OBJ)
                    {
                        UpdateMode(ResizeMode.mode_ON_OBJ);
                    }
                }
            }

            // An object that renders a fragment group is highlighted, and Highlighting is switched
            // on.
            if ((FragmentGroup)canvasObject.GetRenderedOfType(typeof(FragmentGroup)) != null)
            {
                inobject = true;
                Highlighting = true;
                canvasObject.Highlight = true;
            }

            return base.ObjectEntered(e, canvasObject);
        }

        /// <summary>
        /// Hover exit. Closes the information pop-up and unhighlights the chain's objects, then
        /// runs the exit handlers.
        /// </summary>
        public override bool ObjectExited(MouseEventArgs e, CanvasObject co)
        {
            Editor.CloseInformationDialog();
            if (co.RealRenderedObject != null && co.RealRenderedObject is Chain)
            {
                Chain chain = co.RealRenderedObject as Chain;
                if (chain != null)
                {
                    ArrayList chainobjects = Editor.FindChainObjects(chain);
                    if (chainobjects != null && chainobjects.Count > 0)
                    {
                        foreach (CanvasObject chainObject in chainobjects)
                        {
                            chainObject.Highlight = false;
                        }
                    }
                }
            }

            // Non-short-circuit "|" is used so that every exit handler runs, whatever the others
            // return.
            bool b = UnHighlightFragmentOnObjectExited(e, co) | keyboardTool.ObjectExited(e, co) |
                     lassoSwitchTool.ObjectExited(e, co);

            // inobject is cleared so the next MouseMoved starts from OFF_OBJ. Highlighting comes
            // back on only when no drag is in progress.
            inobject = false;
            if (!isDragged)
                Highlighting = true;

            bool r = b | base.ObjectExited(e, co);

            // Leaving a selected object while idle drops the hover mode back to the default
            // cursor.
            if (!isDragged && co.Selected)
            {
                if (mode == ResizeMode.mode_OFF_OBJ || mode == ResizeMode.mode_ON_OBJ)
                {
                    Editor.EditorCursor = Cursors.Default;
                    mode = ResizeMode.mode_OFF_OBJ;
                }
            }

            return r;
        }
        #endregion

        /// <summary>
        /// Starts an attachment-point drag when the pressed canvas object is tagged attachment1 or
        /// attachment2, and returns true only then. A dummy atom carrying the point number and a
        /// unit direction is added to the molecule for MouseDragged to move. An undo block is
        /// opened, and the source atom gives up the grabbed point. DropAttachmentPoint closes the
        /// block.
        /// </summary>
        public virtual bool GrabAttachmentPoint(CanvasObject canvasObject, Atom pickedAtom)
        {
            bool result = false;

            bool attachment1 = canvasObject.hasTag("attachment1");
            bool attachment2 = canvasObject.hasTag("attachment2");
            if (attachment1 || attachment2)
            {
                result = true;

                //Make a clone by copying the relevant info		
                dummyAtom = new Atom(Editor);
                // The name is set only so the clone is a valid atom; its text never matters
                // because the clone is destroyed when the attachment point is dropped.
                dummyAtom.SetProperty(Atom.NAME, " "); // Any name will do...
                dummyAtom.Xyz = new Point3d(pickedAtom.Xyz);

                // attachment1 wins when both tags are present.
                int attachmentPoint = (attachment1) ? 1 : 2;
                Point3d attachmentDir = pickedAtom.GetAttachmentDirection(attachmentPoint);

                // The direction is the attachment position, one average bond length out, minus the
                // atom position, then normalised. For example, an atom at (0, 0) with a position
                // of (1.5, 0) gives (1, 0).
                Point3d attachmentPos = new Point3d(pickedAtom.GetAttachmentPosition(attachmentDir, Editor.Molecule.AverageBondLength));
                attachmentPos.Subtract(pickedAtom.Xyz);
                attachmentPos.Normalise();
                dummyAtom.SetProperty(Atom.RGROUP_ATTACHMENT_DIRECTION, attachmentPos);
                dummyAtom.RgroupAttachmentPoint = attachmentPoint;

                // The dummy atom is added to the molecule so it draws and follows the drag.
                pickedAtom.Molecule.AddChild(dummyAtom);

                originalAttachmentAtom = pickedAtom;

                Editor.EditorCursor = Cursors.Hand;

                Editor.BeginUndoBlock("drag attachment point");
                int atAP = pickedAtom.RgroupAttachmentPoint;


                // RgroupAttachmentPoint holds 1 or 2 for a single attachment and 3 for both.
                // Picking one of two leaves the other behind: grabbing point 1 from an atom
                // holding 3 leaves it with 2.
                if (atAP == 1 || atAP == 2)
                {
                    pickedAttachmentPoint = atAP;
                    pickedAtom.RgroupAttachmentPoint = 0;
                }
                else if (atAP == 3)
                {
                    if (attachment1)
                    {
                        pickedAttachmentPoint = 1;
                        pickedAtom.RgroupAttachmentPoint = 2;
                    }
                    else
                    {
                        pickedAttachmentPoint = 2;
                        pickedAtom.RgroupAttachmentPoint = 1;
                    }
                }
                pickedAtom = null;
                Editor.Renderer.Refresh();
            }
            return result;
        }

        public virtual void DropAttachmentPoint()
        {
            // A value of -1 means no attachment point is being dragged, and dropping then does
            // nothing.
            if (pickedAttachmentPoint < 0)
                return;

            // Dropping onto an atom in the same fragment as the source moves the point there. Any
            // other drop target returns the point to the original atom. If the receiving atom
            // already holds the other point, the result is 3 (both).
            if (pickedAtom != null && pickedAtom.GetParent(Fragment.OTYPE) == originalAttachmentAtom.GetParent(Fragment.OTYPE))
            {
                if (pickedAtom.RgroupAttachmentPoint == 0)
                    pickedAtom.RgroupAttachmentPoint = pickedAttachmentPoint;
                else
                    pickedAtom.RgroupAttachmentPoint = 3;
            }
            else
            {
                int val = (originalAttachmentAtom.RgroupAttachmentPoint == 0) ? pickedAttachmentPoint : 3;
                originalAttachmentAtom.RgroupAttachmentPoint = val;
            }

            // This closes the undo block opened in GrabAttachmentPoint, so the whole drag undoes
            // as one step.
            Editor.EndUndoBlock();
            pickedAttachmentPoint = -1;
            // The dummy atom is destroyed and the drag fields are cleared, so the next press
            // starts with no grabbed point.
            dummyAtom.Destroy();
            dummyAtom = null;
            originalAttachmentAtom = null;
            if (!isAfterAttach)
            {
                isAfterAttach = true;

            }
        }

        public virtual ArrayList GetContainedCanvasObjects(Canvas canvas)
        {
            // The lasso is read from the selection helper cast to LassoImplTool, and the canvas
            // returns the objects that the lasso contains.
            return canvas.FindObjectsContainedBy(((LassoImplTool)selectionTool).lasso);
        }

        /// <summary>
        /// Pixel tolerance for the click-versus-drag test, the right-click chain test and the
        /// rotation marker hit.
        /// </summary>
        public const int MOUSE_TOLERANCE = 5;

        public override NodeProperty[] HandledObjectTypes
        {
            // Returns null when there is no current helper.
            get { return currentTool != null ? currentTool.HandledObjectTypes : null; }
        }

        #region Variables used in the tool
        /// <summary>
        /// Receives most pointer events before this tool handles them. A true result ends the
        /// event.
        /// </summary>
        private LassoSwitchTool lassoSwitchTool;
        protected internal TranslateObjectTool translateTool;
        protected internal EditorTool selectionTool;
        protected internal KeyboardTool keyboardTool;
        /// <summary>
        /// The helper that receives forwarded drags and releases. Presses switch it between
        /// selectionTool and translateTool.
        /// </summary>
        protected internal EditorTool currentTool;

        /// <summary>
        /// Set on an object press in a hover mode and cleared on a canvas press.
        /// </summary>
        [CleanupHint(CleanupHint.Hint.SetNull)]
        internal CanvasObject canvasObjectUnderMouse;
        /// <summary>
        /// The object resolved from the last press and passed to SelectCurrentObject. It is cleared
        /// on a canvas press.
        /// </summary>
        [CleanupHint(CleanupHint.Hint.SetNull)]
        internal ChemGraphicsObject objectUnderMouse;

        /// <summary>
        /// True from a press until its release. While it is set, hover redirection and
        /// LassoSwitchTool hover are blocked.
        /// </summary>
        protected internal bool isDragged;

        /// <summary>
        /// The current hover or handle mode. MouseMoved and ObjectEntered set it, and presses,
        /// drags and releases branch on it.
        /// </summary>
        private ResizeMode mode;
        private Rotater rotater;
        /// <summary>
        /// True while the pointer is over an object, between ObjectEntered and ObjectExited.
        /// </summary>
        private bool inobject;


        /// <summary>
        /// Preview rectangle for a multi-object resize. It exists only between drag events and the
        /// release.
        /// </summary>
        [CleanupHint(CleanupHint.Hint.SetNull)]
        private CanvasRectangle boundCanvObj;
        /// <summary>
        /// Preview outline built by a single-selected shape.
        /// </summary>
        [CleanupHint(CleanupHint.Hint.SetNull)]
        private CanvasObject boundGraphObj;
        /// <summary>
        /// Percent or degree label drawn with the preview.
        /// </summary>
        [CleanupHint(CleanupHint.Hint.SetNull)]
        private CanvasText ratioLabel;

        /// <summary>
        /// Union box of the selection at the start of a resize or rotate. It is null between
        /// operations.
        /// </summary>
        private BoundingBox SelectionBounds;

        /// <summary>
        /// Pixel position of the last press.
        /// </summary>
        private int xpressed;
        private int ypressed;

        /// <summary>
        /// When set, the selection is pruned to whole fragments after each click and release, and
        /// picks are not raised to groups.
        /// </summary>
        internal bool isMoleculeSelection;
        /// <summary>
        /// Holds -1 when no attachment point is being dragged, and otherwise 1 or 2.
        /// </summary>
        private int pickedAttachmentPoint = -1;
        [CleanupHint(CleanupHint.Hint.SetValue, value = new int[] { -1, -1 })]
        private int[] selection_ages = { -1, -1 };

        /// <summary>
        /// Temporary atom that stands in for the dragged attachment point.
        /// </summary>
        [CleanupHint(CleanupHint.Hint.SetNull)]
        private Atom dummyAtom;
        /// <summary>
        /// The atom the point was grabbed from. It gets the point back when the drop target is not
        /// in its fragment.
        /// </summary>
        [CleanupHint(CleanupHint.Hint.SetNull)]
        private Atom originalAttachmentAtom;
        private bool isAfterAttach = false;
        /// <summary>
        /// Object-space pointer position of the previous attachment-drag event.
        /// </summary>
        private double lastX;
        private double lastY;
        /// <summary>
        /// Single-selected shape found by ResizeBox for the current resize, or null.
        /// </summary>
        [CleanupHint(CleanupHint.Hint.SetNull)]
        private CanvasGraphicsShape singleCGS;
        #endregion
    }
}
