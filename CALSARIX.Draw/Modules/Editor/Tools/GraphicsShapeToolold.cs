/*
 * Provides a base tool for editing rectangles and ellipses on the canvas: on mouse moves it
 * hit-tests the resize handles of selected, editable objects and sets a matching cursor, and
 * during a drag it draws an outline with a height-percentage label. On release it either resizes
 * the object in one undo step or, after a drag, puts its two corner coordinates in min/max order
 * and removes it if it is too small. The fields mode, inobject, isDragged, boundCanvObj,
 * ratioLabel, SelectionBounds and _rs are shared across these handlers. They run in order:
 * MouseMoved picks a mode, the drag calls ResizeBox each step, and MouseReleased ends in DoResize.
 * Subclasses supply the edited object, the outline and which objects are editable.
 * DisabledToolException stops construction when sketching is disabled.
 */
using System;
using System.Collections;
using System.Windows.Forms;
using System.Drawing;
using System.Drawing.Drawing2D;
using CALSARIX.Draw.Rendering;
using CALSARIX.Draw.Nodes;
using CALSARIX.Draw.Chemistry;
using CALSARIX.Draw.Chemistry.IO;
using CALSARIX.Draw.Utils;

namespace CALSARIX.Draw.Modules.Editor.Tools
{
    /*@Doc@
    Exception, that indicates that Graphics Shape Tool creation is not allowed
    @Doc@*/
    public class DisabledToolException : ApplicationException
    {
        public DisabledToolException() : base()
        {

        }

        public DisabledToolException(string s) : base(s)
        {

        }

        /*@Doc@
        If SketchEnabled = False, then an exception is thrown
        @Doc@*/
        public static void TestThrowSketchEnabled()
        {
            // Any constructor that calls this fails while DrawUtil.SketchEnabled is false, so the
            // tool is never built in that state.
            if (!DrawUtil.SketchEnabled)
                throw new DisabledToolException("Sketch is not enabled");
        }
    }


    /*@Doc@
    Abstract class, that implementes EditorTool for Graphics Shape object.
    It encapsulates the realization of tool for Graphics Shape class and for class GraphicsText
    
    For resize dataObject (GraphicsText or custom class) should implement CDXObject(GraphicsText) or GraphicsObject interface to use common resize option
    

    @Doc@*/
    public abstract class GraphicsShapeToolold : EditorTool
    {
        /// <summary>
        /// Handle hit tolerance in screen pixels at zoom 1; setBoxMode multiplies it by the control
        /// zoom and truncates to int.
        /// </summary>
        const short MARGIN = 2;


        /*@Doc@
        Translation tool for moving GraphicsShape
        @Doc@*/
        protected internal TranslateObjectTool translateTool;

        /// <summary>
        /// Set to true by MouseReleased once a release with a button other than the right one
        /// passes base handling.
        /// </summary>
        protected bool isLastDragDone = false;

        /*@Doc@
        The boolean shows whether dragging was started or not
        @Doc@*/
        protected internal bool isDragged;
        /*@Doc@
        Bounding box of selection, that is used for resize.
        This is equal to whole GraphicsShape
        @Doc@*/
        protected CALSARIX.Draw.Rendering.BoundingBox SelectionBounds;

        /// <summary>
        /// cu and cw are passed unchanged to ResizeHelper by ResizeBox; this class never assigns
        /// them.
        /// </summary>
        protected int cu;
        protected int cw;

        protected double originx;
        protected double originy;


        /// <summary>
        /// Current hit-test state. MouseMoved, setMode and ObjectEntered/Exited set it, and
        /// DoResize resets it to mode_OFF_OBJ. It chooses the cursor, the IsInEditingObjectMode
        /// answer, the resize anchor and whether a release resizes.
        /// </summary>
        protected GenericEditorTool.ResizeMode mode;

        /// <summary>
        /// True between ObjectEntered and ObjectExited; MouseMoved uses it as the starting mode
        /// (ON_OBJ or OFF_OBJ) before testing any handle.
        /// </summary>
        protected bool inobject = false;


        /// <summary>
        /// Recorded only when setSpecificMode reports a hit, so CleanUp can send it a synthetic
        /// exit.
        /// </summary>
        [CleanupHint(CleanupHint.Hint.SetNull)]
        protected CanvasObject _lastObject;

        /// <summary>
        /// Percentage label shown during corner resizes; it is destroyed together with the outline
        /// in ClearOutline.
        /// </summary>
        [CleanupHint(CleanupHint.Hint.SetNull)]
        protected CanvasText ratioLabel;

        // while resizing this is a bounding box
        [CleanupHint(CleanupHint.Hint.SetNull)]
        protected CanvasObject boundCanvObj;

        /// <summary>
        /// Precomputed resize origin and ratios. DoResize uses it only when both it and the outline
        /// exist, and sets it back to null after each resize.
        /// </summary>
        protected ResizeStruct _rs;

        /*@Doc@
        The constructor is called from module (editor).
        Creates necessary Marker Renderers.
        Sets the Tool Type.
        @Doc@*/
        public GraphicsShapeToolold(GenericEditorModule editor, Widget w)
            : base(editor, w) 
        {
            // Checked before any other construction work, so with sketching disabled the
            // constructor throws DisabledToolException.
            DisabledToolException.TestThrowSketchEnabled();
        }


        /*@Doc@
        Sets the drag mode. This mode indicates what tool is used for dragging,
        since rectangle(ellipse) or markers are dragged.
        @Doc@*/
        protected virtual bool setMode(CanvasObject canvasObject, GenericEditorTool.ResizeMode m)
        {
            // An override that returns false makes setBoxMode report no hit, so MouseMoved goes on
            // to setSpecificMode for the same object.
            this.mode = m;
            return true;
        }

        public override void CleanUp()
        {
            // After base cleanup, a no-button event at (0,0) is sent to ObjectExited so the cursor
            // and mode of the last object reset as if the pointer had left it.
            base.CleanUp();
            if(_lastObject != null)
                ObjectExited(new MouseEventArgs(MouseButtons.None, 0, 0, 0, 0), _lastObject);
            inobject = false;

        }


        protected virtual bool canEdit(CanvasObject co)
        {
            // By default nothing is editable, so MouseMoved finds no handles until a subclass
            // overrides this.
            return false;

        }

        protected bool setBoxMode(CanvasObject canvasObject, int x, int y, CALSARIX.Draw.Rendering.Canvas canvas)
        {
            // Example: a zoom of 1.5 gives (int)3.0 = 3 pixels, and a zoom of 0.4 gives (int)0.8 =
            // 0, which is raised to 1.
            int margin = (int)(MARGIN * canvas.MatrixHelper.ControlZoom);
            if (margin < 1)
                margin = 1;
            CanvasGraphicsShape cgs = canvasObject as CanvasGraphicsShape;
            if (cgs != null)
            {
                Point[] points = null;
                
                // A single-selected shape is tested against eight handle points and any other
                // shape against its first four. Each point is converted to screen space, and a
                // handle is hit only when the pointer is within the margin on both axes.
                if (cgs.IsSingleSelected)
                {
                    points = new Point[8];
                    for (int i = 0; i < 8; i++)
                        points[i] = new Point((int)canvas.screenx(cgs.Points[i].x), (int)canvas.screeny(cgs.Points[i].y));

                    // Points are tested in index order and the first hit wins. Example: with
                    // margin 2, point 0 at (100,50) and the pointer at (101,52), both differences
                    // are at most 2, so NW is chosen.
                    if (Math.Abs(points[0].X - x) <= margin && Math.Abs(points[0].Y - y) <= margin)
                        return setMode(canvasObject, GenericEditorTool.ResizeMode.mode_NW);
                    if (Math.Abs(points[1].X - x) <= margin && Math.Abs(points[1].Y - y) <= margin)
                        return setMode(canvasObject, GenericEditorTool.ResizeMode.mode_North);
                    if (Math.Abs(points[2].X - x) <= margin && Math.Abs(points[2].Y - y) <= margin)
                        return setMode(canvasObject, GenericEditorTool.ResizeMode.mode_NE);
                    if (Math.Abs(points[3].X - x) <= margin && Math.Abs(points[3].Y - y) <= margin)
                        return setMode(canvasObject, GenericEditorTool.ResizeMode.mode_East);
                    if (Math.Abs(points[4].X - x) <= margin && Math.Abs(points[4].Y - y) <= margin)
                        return setMode(canvasObject, GenericEditorTool.ResizeMode.mode_SE);
                    if (Math.Abs(points[5].X - x) <= margin && Math.Abs(points[5].Y - y) <= margin)
                        return setMode(canvasObject, GenericEditorTool.ResizeMode.mode_South);
                    if (Math.Abs(points[6].X - x) <= margin && Math.Abs(points[6].Y - y) <= margin)
                        return setMode(canvasObject, GenericEditorTool.ResizeMode.mode_SW);
                    if (Math.Abs(points[7].X - x) <= margin && Math.Abs(points[7].Y - y) <= margin)
                        return setMode(canvasObject, GenericEditorTool.ResizeMode.mode_West);
                }
                else
                {
                    points = new Point[4];

                    for (int i = 0; i < 4; i++)
                        points[i] = new Point((int)canvas.screenx(cgs.Points[i].x), (int)canvas.screeny(cgs.Points[i].y));

                    if (Math.Abs(points[0].X - x) <= margin && Math.Abs(points[0].Y - y) <= margin)
                        return setMode(canvasObject, GenericEditorTool.ResizeMode.mode_NW);
                    if (Math.Abs(points[1].X - x) <= margin && Math.Abs(points[1].Y - y) <= margin)
                        return setMode(canvasObject, GenericEditorTool.ResizeMode.mode_NE);
                    if (Math.Abs(points[2].X - x) <= margin && Math.Abs(points[2].Y - y) <= margin)
                        return setMode(canvasObject, GenericEditorTool.ResizeMode.mode_SE);
                    if (Math.Abs(points[3].X - x) <= margin && Math.Abs(points[3].Y - y) <= margin)
                        return setMode(canvasObject, GenericEditorTool.ResizeMode.mode_SW);
                }
                
            }
            else
            {
                // Objects that are not graphics shapes use their bounding box. Top is taken from
                // the smaller and bottom from the larger of the box's Top and Bottom values,
                // whichever field holds it.
                BoundingBox bounds = canvasObject.BBox;
                int left = (int)canvas.screenx(bounds.Left);
                int top = (int)canvas.screeny(Math.Min(bounds.Top, bounds.Bottom));
                int right = (int)canvas.screenx(bounds.Right);
                int bottom = (int)canvas.screeny(Math.Max(bounds.Top, bounds.Bottom));

                // The left edge is tested first, and the else-if chain means a narrow box near
                // both edges is only tested on its left side. Midpoints use integer division; for
                // example, left 10 and right 15 give 12.
                if (Math.Abs(left - x) <= margin)
                {
                    if (Math.Abs(top - y) <= margin)
                        return setMode(canvasObject, GenericEditorTool.ResizeMode.mode_NW);
                    if (Math.Abs(bottom - y) <= margin)
                        return setMode(canvasObject, GenericEditorTool.ResizeMode.mode_SW);
                    if (Math.Abs((bottom + top) / 2 - y) <= margin)
                        return setMode(canvasObject, GenericEditorTool.ResizeMode.mode_West);
                }
                else if (Math.Abs(right - x) <= margin)
                {
                    if (Math.Abs(top - y) <= margin)
                        return setMode(canvasObject, GenericEditorTool.ResizeMode.mode_NE);
                    if (Math.Abs(bottom - y) <= margin)
                        return setMode(canvasObject, GenericEditorTool.ResizeMode.mode_SE);
                    if (Math.Abs((bottom + top) / 2 - y) <= margin)
                        return setMode(canvasObject, GenericEditorTool.ResizeMode.mode_East);
                }
                else if (Math.Abs((left + right) / 2 - x) <= margin)
                {
                    if (Math.Abs(top - y) <= margin)
                        return setMode(canvasObject, GenericEditorTool.ResizeMode.mode_North);
                    if (Math.Abs(bottom - y) <= margin)
                        return setMode(canvasObject, GenericEditorTool.ResizeMode.mode_South);
                }
            }
            // Returned when no handle lies within the margin.
            return false;
        }

        /*@Doc@
        Sets the mode when the GraphicsShape has control points or markers.
        For Example CanvasSymbol.
        @Doc@*/
        public virtual bool setSpecificMode(CanvasObject canvasObject, int x, int y, CALSARIX.Draw.Rendering.Canvas canvas)
        {
            // Base tools have no extra control points; MouseMoved calls this only after setBoxMode
            // finds no box handle.
            return false;
        }

        public override bool MouseMoved(MouseEventArgs e, Rendering.CanvasObject o)
        {
            // Object events are handled like canvas events on the object's canvas.
            return MouseMoved(e, o.TheCanvas);
        }

        public override bool IsInEditingObjectMode()
        {
            //because we have several inner states ( mode_NW, mode_North, mode_NE ...  mode_SW, mode_West) then we must not count steps
            //in GenericEditorTool.MouseMoved.   see following
            if (GenericEditorTool.IsCornerMode(mode) || GenericEditorTool.IsSideMode(mode) || mode == GenericEditorTool.ResizeMode.mode_OFF_OBJ || mode == GenericEditorTool.ResizeMode.mode_ON_OBJ)
                return false;
            
            return true;

        }


        /*@Doc@
        This method is called when mouse moves over editor and belongs to
        either entered or exited from some selected GraphicsShape.
        In this case cursor's form will change depending on mode.

        - East or West modes => Cursors.SizeWE
        - North or South modes => Cursors.NS
        - NW or SE modes => Cursors.SizeNWSE
        - NE or SW modes => Cursors.SizeNESW
        - ON_OBJ mode => Cursors.Hand
        The mode is set in setBoxMode function.
        @Doc@*/
        public override bool MouseMoved(MouseEventArgs e, CALSARIX.Draw.Rendering.Canvas canvas)
        {
            int x = e.X;
            int y = e.Y;

            // Reset on every move, so moving off a handle falls back to the hand or default
            // cursor.
            mode = inobject ? GenericEditorTool.ResizeMode.mode_ON_OBJ : GenericEditorTool.ResizeMode.mode_OFF_OBJ;

            foreach (CanvasObject co in canvas.CanvasObjects)
            {
                if (co is CanvasRectangleMarker)
                {
                    ArrayList arr = (co as CanvasRectangleMarker).ParentsTypes;
                }
            }

            ArrayList cobjects = canvas.CanvasObjects;

            if (cobjects != null)
            {
                // Objects are scanned in canvas order. The first selected, editable object with a
                // box-handle hit stops the scan; a specific-mode hit also stops it and records the
                // object in _lastObject.
                for (int i = 0; i < cobjects.Count; i++)
                {
                    if ((cobjects[i] as CanvasObject).Selected && this.canEdit((cobjects[i] as CanvasObject)))
                    {
                        if (setBoxMode((cobjects[i] as CanvasObject), x, y, canvas))
                        {
                            break;
                        }
                        else if (setSpecificMode((cobjects[i] as CanvasObject), x, y, canvas))
                        {
                            _lastObject = (cobjects[i] as CanvasObject);
                            break;
                        }

                    }
                }
            }



            // The cursor is refreshed on every move, including when no handle was hit.
            setUpCursor();

            // Always returns false.
            return false;
        }


        /*@Doc@
        Sets the cursor's form
        @Doc@*/
        protected virtual void setUpCursor()
        {
            Cursor c;
            // The NW and SE corners use the NWSE diagonal cursor and NE and SW the NESW one.
            // East/West and North/South get the matching arrows, ON_OBJ gets the hand, and any
            // other mode gets the default cursor.
            if (mode == GenericEditorTool.ResizeMode.mode_NW)
            {
                c = Cursors.SizeNWSE;
            }
            else if (mode == GenericEditorTool.ResizeMode.mode_SW)
            {
                c = Cursors.SizeNESW;
            }
            else if (mode == GenericEditorTool.ResizeMode.mode_NE)
            {
                c = Cursors.SizeNESW;
            }
            else if (mode == GenericEditorTool.ResizeMode.mode_SE)
            {
                c = Cursors.SizeNWSE;
            }
            else if (mode == GenericEditorTool.ResizeMode.mode_East || mode == GenericEditorTool.ResizeMode.mode_West)
            {
                c = Cursors.SizeWE;
            }
            else if (mode == GenericEditorTool.ResizeMode.mode_North || mode == GenericEditorTool.ResizeMode.mode_South)
            {
                c = Cursors.SizeNS;
            }
            else if (mode == GenericEditorTool.ResizeMode.mode_ON_OBJ)
            {
                c = Cursors.Hand;
            }
            else
            {
                c = Cursors.Default;
            }
            this.Editor.EditorCursor = c;
        }

        /*@Doc@
        Checks if the GraphicsShape should be resized
        @Doc@*/
        protected virtual bool NeedResize()
        {
            // An outline exists only from ResizeBox's successful outline creation until
            // ClearOutline.
            if (boundCanvObj != null)
                return true;
            return false;
        }

        /*@Doc@
        Removes bounding box
        @Doc@*/
        protected virtual void ClearOutline()
        {
            // Both objects are destroyed and nulled, so a second call does nothing.
            if (boundCanvObj != null)
            {
                boundCanvObj.Destroy();
                boundCanvObj = null;
            }
            if (ratioLabel != null)
            {
                ratioLabel.Destroy();
                ratioLabel = null;
            }
        }

        /*@Doc@
        Return bounding box from CanvasBox
        @Doc@*/
        protected virtual CALSARIX.Draw.Rendering.BoundingBox GetOutlineBBox()
        {
			// Null without an outline; DoResize computes ratios from it only after NeedResize has
			// confirmed an outline is present.
			if (boundCanvObj != null)
	            return boundCanvObj.BBox;
			return null;
        }

        /*@Doc@
        Performs resize of GraphicsShape, called on dragging occures
        @Doc@*/
        protected void DoResize(CALSARIX.Draw.Rendering.Canvas canvas, Node node)
        {
            // A node that is not a GraphicsObject returns here, before ClearOutline and the mode
            // reset below run.
            CALSARIX.Draw.Chemistry.GraphicsObject gobj = node as GraphicsObject;
            if (gobj == null)
                return;

            if (canvas.CanvasObjects != null)
            {
                ArrayList selection = this.Editor.Selection;
                
                // Only corner or side modes resize; any other mode takes the refresh-only branch.
                if (GenericEditorTool.IsDirectionMode(mode))
                {
                    if (this.NeedResize())
                    {
                        this.Editor.BeginUndoBlock("resize");

						// Ratios compare the outline with the bounds captured in ResizeBox.
						// Example: a selection 40 wide and an outline 60 wide give resizeX 1.5.
						if (this._rs == null || boundCanvObj == null)
						{
	                        double bx = 0, by = 0;

							double resizeX = GetOutlineBBox().Width / SelectionBounds.Width;
	                        double resizeY = GetOutlineBBox().Height / SelectionBounds.Height;

							// A rotated object within the tested angle range is told which handle
							// was dragged, as the mode's integer value.
							if (gobj.RotationAngle > 0 && gobj.RotationAngle <= 6.28318548f)
								gobj.ResizeDirection = (int)mode;

	                        // The anchor x is Right for the west-side handles and Left for the
	                        // east-side ones; the anchor y is Top for north handles and Bottom for
	                        // south ones, with the bare sides grouped as shown. This point is
	                        // passed as the first two arguments of Resize.
	                        if (mode == GenericEditorTool.ResizeMode.mode_NW || mode == GenericEditorTool.ResizeMode.mode_North)
	                        {
	                            bx = SelectionBounds.Right;
	                            by = SelectionBounds.Top;
	                        }
	                        else if (mode == GenericEditorTool.ResizeMode.mode_NE || mode == GenericEditorTool.ResizeMode.mode_East)
	                        {
	                            bx = SelectionBounds.Left;
	                            by = SelectionBounds.Top;
	                        }
	                        else if (mode == GenericEditorTool.ResizeMode.mode_SW || mode == GenericEditorTool.ResizeMode.mode_West)
	                        {
	                            bx = SelectionBounds.Right;
	                            by = SelectionBounds.Bottom;
	                        }
	                        else if (mode == GenericEditorTool.ResizeMode.mode_SE || mode == GenericEditorTool.ResizeMode.mode_South)
	                        {
	                            bx = SelectionBounds.Left;
	                            by = SelectionBounds.Bottom;
	                        }
	                        gobj.Resize(bx, by, resizeX, resizeY);
						}
						else
						{
							// The stored origin and ratios replace the outline-based computation.
							gobj.Resize(_rs.ox, _rs.oy, _rs.rx, _rs.ry);
						}
						// Cleared so a later resize never reuses stale values.
						_rs = null;
                        canvas.UpdateContents();
                        canvas.ParentComponent.Invalidate();

                        // Closes the block opened above, so the whole resize is one undo step.
                        this.Editor.EndUndoBlock();
                    }
                }

                else
                {
                    canvas.UpdateContents();
                    canvas.ParentComponent.Invalidate();
                    this.Editor.EndUndoBlock();
                }
            }

            // Runs after either branch: the outline and label are removed, the mode returns to
            // OFF_OBJ and the cursor to default.
            ClearOutline();
            
            mode = GenericEditorTool.ResizeMode.mode_OFF_OBJ;
            this.Editor.Renderer.UpdateContents();
            this.Editor.EditorCursor = Cursors.Default;
        }

        /// <summary>
        /// Null in the base class, so ResizeBox and the coordinate branch of MouseReleased do
        /// nothing until a subclass supplies the edited object.
        /// </summary>
        protected virtual GraphicsObject CurrentGraphicsObject
        {
            get
            {
                return null;
            }
        }

        /*@Doc@
        Resize the GraphicsShape, creates bounding box and calls method resize in 
        GraphicsShape object.
        @Doc@*/
        protected virtual bool ResizeBox(MouseEventArgs e, CALSARIX.Draw.Rendering.Canvas canvas)
        {
            GraphicsObject gobj = CurrentGraphicsObject;

            if (gobj != null)
            {
                // The bounds are rebuilt from the node's first canvas object on every drag step;
                // DoResize later divides by their width and height.
                SelectionBounds = new BoundingBox();

                CanvasObject graphicsShape = this.Editor.Renderer.GetFirstCanvasObjectForNode(gobj);
                SelectionBounds.IncorporateBoundingBox(graphicsShape.BBox);

                // The previous step's outline and label are removed first, so at most one outline
                // is on the canvas.
                this.ClearOutline();
                
                // The helper's result feeds CreateGraphicsObjectOutline. Only an override of that
                // method sets boundCanvObj, so the base class returns false here.
                GenericEditorTool.ResizeHelperReturn rhr = ResizeHelper(canvas,
                    SelectionBounds,
                    mode,
                    e,
                    cu, cw);

                CreateGraphicsObjectOutline(rhr);

                if (boundCanvObj != null)
                {
                    // Made unselectable so the outline is not picked up as an editable object.
                    boundCanvObj.Selectable = false;
                    canvas.Add(boundCanvObj);

                    // Ratio = outline height × 100 / shape height, taken from the distance between
                    // Coords[0].y and Coords[1].y. Example: an outline height of 30 over a shape
                    // height of 20 gives 150, shown as "150%" after truncation to int.
                    double outlineHeight = boundCanvObj.BBox.Height;
                    double shapeHeight = Math.Abs(gobj.Coords[0].y - gobj.Coords[1].y);
                    double shapheHeightRatio = outlineHeight * 100 / shapeHeight;
                    // The label appears only for corner drags, at the helper's label point, with
                    // its height scaled by POINTS_PER_OBJECT_UNIT.
                    if (GenericEditorTool.IsCornerMode(mode))
                    {
                        ratioLabel = new CanvasText(rhr.labelPoint.X, rhr.labelPoint.Y, (float)(rhr.labelHeight * SkcWriter.POINTS_PER_OBJECT_UNIT),
                            canvas, string.Empty + (int)shapheHeightRatio + "%");
                        ratioLabel.Selectable = false;
                        canvas.Add(ratioLabel);
                    }
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Ratios are the helper's size over the selection bounds. The origin x is ptLeftBottom.x
        /// for east-side handles (E, NE, SE) and ptRightTop.x otherwise; the origin y is
        /// ptRightTop.y for north-side handles (N, NW, NE) and ptLeftBottom.y otherwise. Example:
        /// for SE both coordinates come from ptLeftBottom.
        /// </summary>
        protected ResizeStruct getDefaultResizeStructfromRHelper(GenericEditorTool.ResizeHelperReturn rhr)
        {
            double resizeX = rhr.Width / SelectionBounds.Width;
            double resizeY = rhr.Height / SelectionBounds.Height;
            return new ResizeStruct(mode == GenericEditorTool.ResizeMode.mode_East || mode == GenericEditorTool.ResizeMode.mode_SE || mode == GenericEditorTool.ResizeMode.mode_NE ?
                rhr.ptLeftBottom.x : rhr.ptRightTop.x, mode == GenericEditorTool.ResizeMode.mode_North || mode == GenericEditorTool.ResizeMode.mode_NW || mode == GenericEditorTool.ResizeMode.mode_NE ?
                rhr.ptRightTop.y : rhr.ptLeftBottom.y, resizeX, resizeY);
        }


        /// <summary>
        /// Hook for subclasses to build boundCanvObj from the helper result; the base version
        /// leaves it null.
        /// </summary>
        protected virtual void CreateGraphicsObjectOutline(GenericEditorTool.ResizeHelperReturn rhr)
        {

        }



        // -------------------------------------------------------------------------
        // EditorTool
        // -------------------------------------------------------------------------
        /*@Doc@
        Called when the tool is instantiated.
        @Doc@*/
        public override bool Init()
        {
            bool result = base.Init();

            // Only after a successful init, and only for an editor with tabs, the selection is
            // cleared and the view redrawn.
            if (result && this.Editor.HasTabs)
            {
                this.Editor.UnselectAll();
                this.Editor.Renderer.Refresh();
            }
                
            return result;
        }

        /// <summary>
        /// Rectangles and ellipses, returned by HandledObjectTypes.
        /// </summary>
        static internal readonly NodeProperty[] toolObjectTypes = new NodeProperty[] { GraphicsRectangle.OTYPE , 
            GraphicsEllipse.OTYPE };

        /*@Doc@
        Returns list of types of objects handled by this tool
        @Doc@*/
        public override NodeProperty[] HandledObjectTypes
        {
            get
            {
                return toolObjectTypes;
            }
        }


        public override bool KeyDown(KeyEventArgs ev, CALSARIX.Draw.Rendering.Canvas canvas)
        {
            // Arrow-key moves are tried first; the base handler runs only when they do not handle
            // the key.
            return this.Editor.MoveWithArrowKey(ev, canvas) || base.KeyDown(ev, canvas);
        }

        public override bool KeyDown(KeyEventArgs ev, CanvasObject canvasObj)
        {
            // Keys on an object are handled as keys on its canvas when the object has one.
            CALSARIX.Draw.Rendering.Canvas canvas = canvasObj.TheCanvas;

            if (canvas != null)
                return this.KeyDown(ev, canvas);

            return base.KeyDown(ev, canvasObj);
        }

        public override bool MousePressed(MouseEventArgs e, CALSARIX.Draw.Rendering.Canvas canvas)
        {
            return base.MousePressed(e, canvas);
        }

        public override bool MousePressed(MouseEventArgs e, CanvasObject o)
        {
            return base.MousePressed(e, o);
        }

        public override bool MouseDragged(MouseEventArgs e, CALSARIX.Draw.Rendering.Canvas canvas)
        {
            return base.MouseDragged(e, canvas);
        }

        public override bool MouseDragged(MouseEventArgs e, CanvasObject o)
        {
            // Unlike press and release, object drags go through this class's canvas overload.
            return MouseDragged(e, o.TheCanvas);
        }

        public override bool MouseDragOver(DragEventArgs dragEvent, CALSARIX.Draw.Rendering.Canvas canvas)
        {
            // Drag-over handling is passed entirely to translateTool, which must be assigned
            // before such events arrive.
            return translateTool.MouseDragOver(dragEvent, canvas);
        }

        public override bool MouseReleased(MouseEventArgs e, CALSARIX.Draw.Rendering.Canvas canvas)
        {
            // Any open undo block is closed before base release handling.
            if(this.Editor != null)
                this.Editor.EndUndoBlock();

            bool baseRes = base.MouseReleased(e, canvas);

            // A right-button release stops after base handling and leaves mode and coordinates
            // unchanged.
            if (e.Button == MouseButtons.Right)
                return false;

            this.isLastDragDone = true;
            GraphicsObject gobj = this.CurrentGraphicsObject;

            // A subclass's special mode takes precedence over resizing and coordinate
            // normalisation.
            if (MakeSpecialMode())
                return true;

            if (GenericEditorTool.IsDirectionMode(mode))
            {
                // The current object may be null here; DoResize then returns at once.
                DoResize(canvas, gobj);
                return true;
            }
            else if (gobj != null)
            {
                // The two corners are reordered so Coords[0] holds the minimum x and y and
                // Coords[1] the maximum. Example: (5,8) and (2,3) become (2,3) and (5,8).
                Point3d[] c = gobj.Coords;
                Point3d[] d = new Point3d[] { new Point3d((Math.Min(c[0].x, c[1].x)), (Math.Min(c[0].y, c[1].y))),
                                    new Point3d((Math.Max(c[0].x, c[1].x)), (Math.Max(c[0].y, c[1].y)))};

                gobj.Coords = d;


                // An object dragged out from empty space becomes selected when the drag ends.
                if (isDragged && mode == GenericEditorTool.ResizeMode.mode_OFF_OBJ)
                    Editor.SelectObject(gobj);

                isDragged = false;
                Editor.EditorCursor = Cursors.Default;


                // Shapes whose corners are closer than MIN_OBJECT_DISTANCE, such as from a click
                // without a drag, are removed.
                if (gobj.Coords[0].Distance(gobj.Coords[1]) < SkcWriter.MIN_OBJECT_DISTANCE)
                    gobj.RemoveFromParents();

                return true;
            }

            return baseRes;
        }

        protected virtual bool MakeSpecialMode()
        {
            return false;
        }

        public override bool MouseReleased(MouseEventArgs e, CanvasObject o)
        {
            return base.MouseReleased(e, o);
        }

        public override bool ObjectEntered(MouseEventArgs e, CanvasObject canvasObject)
        {
            // The hand cursor and ON_OBJ mode are applied only when no drag is running and no
            // handle mode is active.
            inobject = true;

            if (!isDragged)
            {
                if ((mode == GenericEditorTool.ResizeMode.mode_OFF_OBJ) || (mode == GenericEditorTool.ResizeMode.mode_ON_OBJ))
                {
                    // cursor for graphicsshape
                    Editor.EditorCursor = Cursors.Hand;
                    mode = GenericEditorTool.ResizeMode.mode_ON_OBJ;
                }
            }

            return base.ObjectEntered(e, canvasObject);
        }


        public override bool ObjectEntered(DragEventArgs e, CanvasObject o)
        {
            return base.ObjectEntered(e, o);
        }

        public override bool ObjectExited(DragEventArgs e, CanvasObject o)
        {
            return base.ObjectExited(e, o);
        }

        public override bool ObjectExited(MouseEventArgs e, CanvasObject canvas)
        {
            // The reset to OFF_OBJ and the default cursor happens only outside a drag and handle
            // modes. During a drag this returns false whatever the base returns.
            inobject = false;

            if (!isDragged)
            {    // cursor for graphicsshape
                if ((mode == GenericEditorTool.ResizeMode.mode_OFF_OBJ) || (mode == GenericEditorTool.ResizeMode.mode_ON_OBJ))
                {
                    Editor.EditorCursor = Cursors.Default;
                    mode = GenericEditorTool.ResizeMode.mode_OFF_OBJ;

                    return base.ObjectExited(e, canvas);
                }
            }

            return base.ObjectExited(e, canvas) && (!isDragged);
        }

        /*@Doc@
        Origin and ratios of a pending resize
        @Doc@*/
        public class ResizeStruct
        {
            /// <summary>
            /// ox and oy are the origin and rx and ry the ratios, passed in that order to
            /// GraphicsObject.Resize by DoResize.
            /// </summary>
            public double ox;
            public double oy;
            public double rx;
            public double ry;

            public ResizeStruct()
            {

            }

            public ResizeStruct(double orx, double ory, double ratx, double raty)
            {
                ox = orx;
                oy = ory;
                rx = ratx;
                ry = raty;
            }
        }
    }
}
