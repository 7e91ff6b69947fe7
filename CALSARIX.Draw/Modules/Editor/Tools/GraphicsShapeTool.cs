/*
 * Turns mouse gestures into new graphics shapes or edits of existing ones, with subclasses
 * supplying the shape-specific work through the sh* hooks. MouseMoved and
 * ObjectEntered/ObjectExited track the hovered marker and object and set the cursor. MousePressed
 * starts a MouseInfo and picks the object to edit, taking the marker's object before the hovered
 * one. MouseDragged redraws a ghost Outline through the hooks, or hands the gesture to
 * translateTool when an object is pressed without a marker. MouseReleased commits the result
 * through addShape or changeShape inside an undo block, then selects it. Complex creation tools
 * collect clicks over several presses and finish on a double click.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

using CALSARIX.Draw.Gui;
using CALSARIX.Draw.Nodes;
using CALSARIX.Draw.Rendering;
using CALSARIX.Draw.Chemistry;
using CALSARIX.Draw.Chemistry.IO;
using CALSARIX.Draw.Modules.Editor.Tools;
using CALSARIX.Draw.Utils;


namespace CALSARIX.Draw.Modules.Editor.Tools
{
    /// <summary>
    /// Base class for all tools that create/edit graphics shapes
    /// </summary>
    public abstract class GraphicsShapeTool : EditorTool
    {
        /// <summary>
        /// Moves whole objects; it receives the press, drag and release whenever no marker is held,
        /// or when no gesture is in progress.
        /// </summary>
        protected internal TranslateObjectTool translateTool;

        /// <summary>
        /// The object currently under the mouse pointer. May be null.
        /// </summary>
        [CleanupHint(CleanupHint.Hint.SetNull)]
        private CanvasObject _pointedObject;

        /// <summary>
        /// The object the mouse pointer has been last pressed on. May be null.
        /// </summary>
        [CleanupHint(CleanupHint.Hint.SetNull)]
        private CALSARIX.Draw.Chemistry.GraphicsObject _currentObject;

        /// <summary>
        /// The marker the mouse pointer button has been last pressed on. May be null.
        /// </summary>
        private CanvasRectangleMarker.MarkerInfo _currentMarker;

        /// <summary>
        /// State of the current gesture; MousePressed creates it and changeShape or
        /// MouseDoubleClick may clear it; while null, drags fall through to translateTool and
        /// releases go straight to the base handler.
        /// </summary>
        private MouseInfo _mouseinfo;

        /// <summary>
        /// This represents the "ghost shape" that will be added later. Will automatically
        /// cleans up when set to null
        /// </summary>
        [CleanupHint(CleanupHint.Hint.SetNull)]
        private CanvasObject _outline;

        /// <summary>
        /// This represents ratio percentage.
        /// Will automatically clean up when set to null
        /// </summary>
        [CleanupHint(CleanupHint.Hint.SetNull)]
        private CanvasText _ratioLabel;

        /// <summary>
        /// Color of ghost shape.
        /// </summary>
        public static Color OutlineColor = Color.Black;

        /// <summary>
        /// The sketch check runs before the translate helper is created; the helper is built with a
        /// null widget.
        /// </summary>
        public GraphicsShapeTool(GenericEditorModule editor, Widget w)
            : base(editor, w)
        {
            DisabledToolException.TestThrowSketchEnabled();
            translateTool = new TranslateObjectTool(editor, null);
        }

        /// <summary>
        /// Attaches the data-changed handler only while OneTimeInitHasBeenDone is false, so running
        /// Init again does not attach a second handler.
        /// </summary>
        public override bool Init()
        {
            bool inited = base.Init();

            if (inited)
            {
                if (this.Editor.HasTabs)
                {
                    this.Editor.UnselectAll();

                    this.Editor.Renderer.Refresh();
                }

                if (!OneTimeInitHasBeenDone)
                {
                    this.Editor.EditorDataChanged += new EditorModule.EditorDataChangedEventHandler(Editor_EditorDataChanged);
                }
            }
            return inited;
        }

        /// <summary>
        /// Any change to the editor data drops the gesture in progress, because the held object,
        /// marker or ghost may no longer match the document.
        /// </summary>
        private void Editor_EditorDataChanged(EditorModule module, object data)
        {
            cleanTmpData();
        }

        public override void CleanUp()
        {
            base.CleanUp();

            cleanTmpData();


        }

        /// <summary>
        /// Outline is cleared through its property, so the ghost shape on the canvas is destroyed
        /// and not just forgotten.
        /// </summary>
        private void cleanTmpData()
        {
            _pointedObject = null;
            _ratioLabel = null;
            _mouseinfo = null;
            _currentObject = null;
            _currentMarker = null;
            Outline = null;
        }

        #region Current Object and MarkerShape
        /// <summary>
        /// Exposes the hovered object (_pointedObject), not the pressed one (_currentObject); the
        /// setter also switches the cursor between hand and default.
        /// </summary>
        public CanvasObject CurrentObject
        {
            get { return _pointedObject; }
            set
            {
                _pointedObject = value;

                if (_pointedObject == null)
                {
                    Editor.EditorCursor = Cursors.Default;
                }
                else
                {
                    Editor.EditorCursor = Cursors.Hand;
                }
            }
        }

        /// <summary>
        /// The cursor shows the resize direction of the marker; marker types missing from the
        /// switch leave the cursor as it is; clearing the marker falls back to the hand or default
        /// cursor, based on hover.
        /// </summary>
        public CanvasRectangleMarker.MarkerInfo CurrentMarker
        {
            get { return _currentMarker; }
            set
            {
                this._currentMarker = value;

                if (this._currentMarker != null)
                {
                    switch (this._currentMarker._type)
                    {
                        case CanvasObject.MarkerType.MT_CENTER:
                        case CanvasObject.MarkerType.MT_POINT:
                            Editor.EditorCursor = Cursors.SizeAll;
                            break;
                        case CanvasObject.MarkerType.MT_W:
                        case CanvasObject.MarkerType.MT_E:
                            Editor.EditorCursor = Cursors.SizeWE;
                            break;
                        case CanvasObject.MarkerType.MT_N:
                        case CanvasObject.MarkerType.MT_S:
                            Editor.EditorCursor = Cursors.SizeNS;
                            break;
                        case CanvasObject.MarkerType.MT_NW:
                        case CanvasObject.MarkerType.MT_SE:
                            Editor.EditorCursor = Cursors.SizeNWSE;
                            break;
                        case CanvasObject.MarkerType.MT_NE:
                        case CanvasObject.MarkerType.MT_SW:
                            Editor.EditorCursor = Cursors.SizeNESW;
                            break;
                    }

                    return;
                }

                if (_pointedObject == null)
                {
                    Editor.EditorCursor = Cursors.Default;
                }
                else
                {
                    Editor.EditorCursor = Cursors.Hand;
                }
            }
        }
        #endregion

        #region Drag distance test utilities
        /// <summary>
        /// Both the width and the height of the drag must pass the minimum; with dV (30, -2) the
        /// smaller extent is 2, so a thin drag is rejected even though it is long.
        /// </summary>
        public static bool IsDragRectLargeEnough(MouseInfo mi)
        {
            return Math.Min(Math.Abs(mi.dV.x), Math.Abs(mi.dV.y)) > CALSARIX.Draw.Chemistry.IO.SkcWriter.MIN_OBJECT_DISTANCE;
        }

        public static bool IsDragLenghtLargeEnough(MouseInfo mi)
        {
            return mi.dV.Length > CALSARIX.Draw.Chemistry.IO.SkcWriter.MIN_OBJECT_DISTANCE;
        }

        /// <summary>
        /// With fewer than two clicks this uses the drag length; otherwise it uses the diagonal of
        /// the box around the clicked points, leaving out the current drag point; clicks (0,0) and
        /// (3,4) give a diagonal of 5.
        /// </summary>
        public static bool IsDragBoxLargeEnough(MouseInfo mi)
        {
            if (mi.Count < 2)
                return IsDragLenghtLargeEnough(mi);

            double x1 = double.MaxValue, y1 = double.MaxValue, x2 = double.MinValue, y2 = double.MinValue;

            for (int i = 0; i < mi.Count; i++)
            {
                x1 = Math.Min(x1, mi[i].x); x2 = Math.Max(x2, mi[i].x);
                y1 = Math.Min(y1, mi[i].y); y2 = Math.Max(y2, mi[i].y);
            }
            return Math.Sqrt((x2 - x1) * (x2 - x1) + (y2 - y1) * (y2 - y1)) > CALSARIX.Draw.Chemistry.IO.SkcWriter.MIN_OBJECT_DISTANCE;
        }
        #endregion

        #region subclass interface

        /// <summary>
        /// re define this method to let tool differentiate selected obj for modification 
        /// </summary>
        /// <param name="co">candidate objects</param>
        /// <returns>true if the object is a proper one to modifying, false else </returns>
        public virtual bool shCanEdit(CanvasObject co)
        {
            return false;
        }

        /// <summary>
        /// re define this method to be a complex toolwhose construction need multi-clicks.
        /// </summary>
        /// <returns>true if the creation is complex, and need more click;false else </returns>
        public virtual bool shIsComplexCreationTool()
        {
            // Returning true makes MousePressed keep the MouseInfo across presses, MouseMoved feed
            // moves to MouseDragged, and creation wait for MouseDoubleClick.
            return false;
        }

        /// <summary>
        /// This method should produce a graphics object to be added to the screen
        /// </summary>
        public virtual GraphicsObject shCreateObject(MouseInfo inf)
        {
            // A null result means nothing is added: addShape skips the undo block and the
            // molecule.
            return null;
        }

        /// <summary>
        /// This method should produce a CanvasObject the user sees as the overlay outline of
        /// the add shape
        /// </summary>
        public virtual CanvasObject shCreateObjectOutline(MouseInfo inf)
        {
            return null;
        }

        /// <summary>
        /// Used while dragging a marker of an existing object; a null result leaves no ghost on the
        /// canvas.
        /// </summary>
        public virtual CanvasObject shCreateObjectOutline(MouseInfo inf, CanvasRectangleMarker.MarkerInfo controlmarker, GraphicsObject _object)
        {
            return null;
        }

        /// <summary>
        /// changeShape stores the result as the current object and measures it at once, so an
        /// override used with markers must return an object.
        /// </summary>
        public virtual Draw.Chemistry.GraphicsObject shChangeObject(MouseInfo inf, CanvasRectangleMarker.MarkerInfo controlmarker, GraphicsObject _object)
        {
            return null;
        }

        
        #endregion


        /// <summary>
        /// Assigning a value destroys the previous ghost first, so each drag step replaces the
        /// ghost, and assigning null removes it from the canvas.
        /// </summary>
        protected CanvasObject Outline
        {
            get
            {
                return _outline;
            }
            set
            {
                if (_outline != null)
                {
                    _outline.Destroy();
                    _outline = null;
                }

                _outline = value;
            }
        }

        /// <summary>
        /// Same replace-and-destroy rule as Outline, for the ratio label.
        /// </summary>
        protected CanvasText RatioLabel
        {
            get { return _ratioLabel;
            }
            set
            {
                if (_ratioLabel != null)
                {
                    _ratioLabel.Destroy();
                    _ratioLabel = null;
                }

                _ratioLabel = value;
            }
        }

        /// <summary>
        /// Clicked is the first recorded click; dV needs both a click and Dragged set, and the
        /// indexer returns null outside the recorded range.
        /// </summary>
        public class MouseInfo
        {
            public Point3d Dragged
            {
                get{return _dragged;}
                set{_dragged = value;}
            }

            /// <summary>
            /// Commits the current drag position as a new click and clears Dragged, so dV cannot be
            /// read until the next drag sets it again.
            /// </summary>
            public void Click()
            {
                if(_dragged != null)
                {
                    Click(_dragged);
                }
                Dragged = null;
            }

            public void Click(Point3d pos)
            {
                _vclicked.Add(pos);
            }

            public Point3d this[int n]
            {
                get{return (n >= 0 && n < _vclicked.Count)? _vclicked[n] : null;}
            }

            public int Count
            {
                get{return _vclicked.Count;}
            }

            public Point3d Clicked
            {
                get{return this[0];}
            }

            /// <summary>
            /// A new point on every read: clicked (2,3) and dragged (5,1) give (3,-2).
            /// </summary>
            public Point3d dV
            {
                get{return new Point3d(Dragged.x - Clicked.x, Dragged.y - Clicked.y);}
            }

            /// <summary>
            /// MouseDragged keeps updating this while the drag is still shorter than the minimum
            /// distance, so it holds the last short offset once the drag grows longer.
            /// </summary>
            public Point3d _initialDirection; 
            
            Point3d _dragged;
            System.Collections.Generic.List<Point3d> _vclicked = new System.Collections.Generic.List<Point3d>();
        }

        /// <summary>
        /// Maps the before box onto the after box, with a separate scale and offset on each axis;
        /// before (0,0)-(10,10) and after (0,0)-(20,10) give k_x=2 and k_y=1, so (5,5) maps to
        /// (10,5); a before box with equal x or y at both corners gives a zero divisor.
        /// </summary>
        public static Point3d[] TransformPoints(Point3d[] pnts, Point3d[] box_before, Point3d[] box_after)
        {
            double k_x = (box_after[0].x - box_after[1].x)/(box_before[0].x - box_before[1].x);
            double k_y = (box_after[0].y - box_after[1].y)/(box_before[0].y - box_before[1].y);
            double tr_x = box_after[0].x - k_x * box_before[0].x;
            double tr_y = box_after[0].y - k_y * box_before[0].y;

            Point3d[] coords = new Point3d[pnts.Length];
            for (int i = 0; i < coords.Length; ++i)
            {
                coords[i] = new Point3d(pnts[i].x * k_x + tr_x, pnts[i].y * k_y + tr_y);
            }        
            return coords;
        }

        /// <summary>
        /// Sorts the corners, moves the edges named by the marker mask (N takes precedence over S
        /// and E over W), then sorts again, so dragging past the opposite edge flips the box:
        /// (0,0),(10,10) with MT_E and dv (-15,0) gives (-5,0),(0,10).
        /// </summary>
        public static Point3d[] TransformRect(Point3d[] coords, Point3d dv, CanvasObject.MarkerType type)
        {
            Point3d pos1 = new Point3d(Math.Min(coords[0].x, coords[1].x), Math.Min(coords[0].y, coords[1].y));
            Point3d pos2 = new Point3d(Math.Max(coords[0].x, coords[1].x), Math.Max(coords[0].y, coords[1].y));
            if (((int)type & CanvasObject.MT_MASK_N) != 0)
            {
                pos1.y += dv.y;
            }
            else if (((int)type & CanvasObject.MT_MASK_S) != 0)
            {
                pos2.y += dv.y;
            }
            if (((int)type & CanvasObject.MT_MASK_E) != 0)
            {
                pos2.x += dv.x;
            }
            else if (((int)type & CanvasObject.MT_MASK_W) != 0)
            {
                pos1.x += dv.x;
            }

            
            return new Point3d[]{new Point3d(Math.Min(pos1.x, pos2.x), Math.Min(pos1.y, pos2.y)),
                                 new Point3d(Math.Max(pos1.x, pos2.x), Math.Max(pos1.y, pos2.y))};
        }

        /// <summary>
        /// Transforms a point and rotation angle to a rectangle around the rectangle with the same center and rotation. (rotation is clockwise)
        /// </summary>
        /// <param name="coords"> 2-element array containing 2 points of the rectangle's diameter</param>
        /// <param name="angle">rotation angle</param>
        /// <param name="dv">drag vector</param>
        /// <returns>2-element array - positioned, rotated rectangle</returns>
        public static Point3d[] TransformRotatedRect(Point3d[] coords, float angle, Point3d dv, CanvasObject.MarkerType type)
        {
            // Rotates dv in place into the shape's own axes; the offsets below shift the resized
            // unrotated box, which is rotated about its centre, so that the opposite edge stays
            // still on screen; at angle 0 both offsets are 0 and the result matches TransformRect.
            dv.RotateAroundOrigin(angle);
            double tr_x = 0, tr_y = 0;
            if (((int)type & (CanvasObject.MT_MASK_N | CanvasObject.MT_MASK_S)) != 0)
            {
                tr_x = -dv.y / 2 * Math.Sin(-angle);
                tr_y = dv.y / 2 * Math.Cos(-angle) - dv.y / 2;
            }
            if (((int)type & (CanvasObject.MT_MASK_W | CanvasObject.MT_MASK_E)) != 0)
            {
                tr_x += dv.x / 2 * Math.Cos(-angle) - dv.x / 2;
                tr_y += dv.x / 2 * Math.Sin(-angle);
            }

            Point3d[] pnts = TransformRect(coords, dv, type);
            pnts[0].Translate(tr_x, tr_y);
            pnts[1].Translate(tr_x, tr_y);

            return pnts;
        }

        public override bool MouseDragged(System.Windows.Forms.MouseEventArgs e, Canvas canvas)
        {
            if (_mouseinfo != null)
            {
                // Convert from screen pixels to object coordinates before any size test or outline
                // is built.
                _mouseinfo.Dragged = new Point3d(canvas.objectx(e.X), canvas.objecty(e.Y));
                if(!IsDragLenghtLargeEnough(_mouseinfo))
                {
                    _mouseinfo._initialDirection = new Point3d(_mouseinfo.Dragged);
                    _mouseinfo._initialDirection.Subtract(_mouseinfo.Clicked);
                }

                // No pressed object means creation, a held marker means resize or curve edit, and
                // a pressed object without a marker means a move handled by translateTool.
                if (_currentObject == null)
                {
                    Outline = shCreateObjectOutline(_mouseinfo);
                }
                else if (_currentMarker != null)
                {
                    Outline = shCreateObjectOutline(_mouseinfo, _currentMarker, _currentObject);
                }
                else
                {
                    return translateTool.MouseDragged(e, canvas);
                }

                if (Outline != null)
                {
                    // The ghost is not selectable, so hover and marker tests do not pick it up as
                    // a real object.
                    Outline.Selectable = false;
                    canvas.Add(Outline);
                }

                return true;
            }
            else
            {
                return translateTool.MouseDragged(e, canvas);
            }
        }

        public override bool MouseDragged(MouseEventArgs e, CanvasObject o)
        {
            return MouseDragged(e, o.TheCanvas);
        }

        /// <summary>
        /// Translate unhandled
        /// </summary>
        /// <param name="dragEvent"></param>
        /// <param name="canvas"></param>
        /// <returns></returns>
        public override bool MouseDragOver(DragEventArgs dragEvent, Canvas canvas)
        {
            return this.translateTool.MouseDragOver(dragEvent, canvas);
        }

        void addShape(MoleculeRenderer r)
        {
            // The object is stored in _currentObject so MouseReleased can select it afterwards.
            _currentObject = shCreateObject(_mouseinfo);
            if (_currentObject != null)
            {
                if (this.Editor != null)
                {
                    this.Editor.BeginUndoBlock("add shape");
                }
                // Defaults are applied before the object joins the molecule, and both steps sit in
                // one undo block, so a single undo removes the new shape.
                Editor.SetGraphicObjectDefaults(_currentObject);
                r.Molecule.AddChild(_currentObject);
                if (this.Editor != null)
                {
                    this.Editor.EndUndoBlock();
                }
            }
        }
        /// <summary>
        /// Calculates the size of a graphics object as square root of the squre of its bounding box
        /// </summary>
        /// <param name="o"></param>
        /// <returns></returns>
        public virtual double shObjectSize(GraphicsObject o)
        {
            // Returns the diagonal of the box around all coords; (0,0) and (3,4) give 5, which
            // changeShape compares with the minimum distance.
            BoundingBox bbox = new BoundingBox();
            foreach (Point3d pnt in o.Coords)
                bbox.IncorporatePoint(pnt);
            
            return Math.Sqrt(bbox.Height * bbox.Height + bbox.Width * bbox.Width);
        }

        void changeShape()
        {
            if (this.Editor != null)
            {
                // The undo block opens before shChangeObject, which changes the object in place,
                // so the edit can be undone.
                this.Editor.BeginUndoBlock("edit shape");
            } 
            _currentObject = shChangeObject(_mouseinfo, _currentMarker, _currentObject);
            // A resize that shrinks the diagonal below the minimum distance destroys the object
            // instead of leaving a degenerate shape, and ends the gesture, so the release selects
            // nothing.
            if(shObjectSize(_currentObject) < SkcWriter.MIN_OBJECT_DISTANCE)
            {
                _currentObject.Destroy();
                _currentObject = null;
                _mouseinfo = null;
            }
            if (this.Editor != null)
            {
                this.Editor.EndUndoBlock();
            }
            
        }
        public override bool MouseReleased(MouseEventArgs e, Canvas canvas)
        {
            if (_mouseinfo != null)
            {
                // The release point becomes the final drag position, which the create and change
                // hooks read through dV.
                _mouseinfo.Dragged = new Point3d(canvas.objectx(e.X), canvas.objecty(e.Y));
                Outline = null;
                RatioLabel = null;
                // A complex tool still in construction falls through to the last branch: the
                // release goes to translateTool and _mouseinfo is kept, so the next press adds
                // another point.
                if (_currentObject == null && !shIsComplexCreationTool())
                {
                    addShape((MoleculeRenderer)canvas);
                }
                else if (_currentMarker != null)
                {
                    changeShape();
                }
                else
                {
                    return translateTool.MouseReleased(e, canvas);
                }

                // After adding or editing, only the resulting object stays selected; it is null
                // when the hook created nothing or the edit shrank the shape away.
                this.Editor.UnselectAll();
                if (_currentObject != null)
                {
                    ((MoleculeRenderer)canvas).ValidateFoundationObject(_currentObject);
                    this.Editor.SelectObject(_currentObject);
                }
                
                this.Editor.Renderer.Refresh();
            }
            return base.MouseReleased(e, canvas);
        }

        /// <summary>
        /// Releasing over the hovered object selects its graphics object; the result is true when
        /// either the canvas handler or this hover match handled it.
        /// </summary>
        public override bool MouseReleased(MouseEventArgs e, CanvasObject o)
        {
            if (this.CurrentObject == o)
            {
                this.Editor.UnselectAll();
                this.Editor.SelectObject(shGetGraphicsObject(o));
            }
            
            return MouseReleased(e, o.TheCanvas) || this.CurrentObject == o;
        }

        public override bool ObjectEntered(DragEventArgs e, CanvasObject o)
        {
            return base.ObjectEntered(e, o);
        }

        /// <summary>
        /// Only objects this tool can edit become hovered; entering any other object keeps the
        /// previous hover.
        /// </summary>
        public override bool ObjectEntered(MouseEventArgs e, CanvasObject o)
        {
            if (shCanEdit(o))
            {
                this.CurrentObject = o;
            }
            return base.ObjectEntered(e, o);
        }

        public override bool ObjectExited(DragEventArgs e, CanvasObject o)
        {
            this.CurrentObject = null;
            return base.ObjectExited(e, o);
            
        }

        /// <summary>
        /// Leaving any object clears the hover, whichever object it was.
        /// </summary>
        public override bool ObjectExited(MouseEventArgs e, CanvasObject o)
        {
            this.CurrentObject = null;
            return base.ObjectExited(e, o);
        }

        public override bool ObjectIsHandled(CanvasObject canvasObject)
        {
            return shCanEdit(canvasObject);
        }

        /// <summary>
        /// No node properties are listed as handled.
        /// </summary>
        public override NodeProperty[] HandledObjectTypes
        {
            get
            {
                return new NodeProperty[] 
                {
                 
                };
            }
        }
        public override bool KeyDown(KeyEventArgs ev, Canvas canvas)
        {
            // Arrow-key moves come first; other keys go to the base handler.
            if (this.Editor.MoveWithArrowKey(ev, canvas))
                return true;

            return base.KeyDown(ev, canvas);
        }
        /// <summary>
        /// Goes through the canvas handler when the object has a canvas, so arrow keys act the same
        /// way over an object.
        /// </summary>
        public override bool KeyDown(KeyEventArgs ev, CanvasObject canvasObj)
        {
            Canvas canvas = canvasObj.TheCanvas;
            if (canvas != null)
                return KeyDown(ev, canvas);
            return base.KeyDown(ev, canvasObj);
        }

        public override bool MouseMoved(MouseEventArgs e, Canvas canvas)
        {
            // While a complex shape is being built, plain moves update its ghost as if they were
            // drags.
            if (shIsComplexCreationTool() && _currentObject == null && _mouseinfo != null)
            {
                return this.MouseDragged(e, canvas);
            }
            // The marker is cleared first, so the cursor falls back to hover state when no marker
            // is under the pointer; when several markers match, the last one in canvas order wins.
            CurrentMarker = null;
            foreach (CanvasObject co in canvas.CanvasObjects)
            {
                if (co is CanvasRectangleMarker)
                {
                    CanvasRectangleMarker r = co as CanvasRectangleMarker;
                    if (r.BoundingBoxIntersects(canvas.objectx(e.X), canvas.objecty(e.Y)))
                    {
                        if (shCanEdit(r.PointMarkerInfo._obj))
                        {
                            CurrentMarker = r.PointMarkerInfo;
                        }
                    }
                }
            }
            return base.MouseMoved(e, canvas);
        }

        public override bool MouseMoved(MouseEventArgs e, CanvasObject o)
        {
            Canvas canvas = o.TheCanvas;
            return MouseMoved(e, canvas);
        }

        public override bool MouseDoubleClick(MouseEventArgs e, Canvas canvas)
        {
            // A double click finishes a complex shape from the clicks collected so far, then
            // clears _mouseinfo so the next press starts a new shape.
            if (shIsComplexCreationTool() && _currentObject == null)
            {
                this.Outline = null;
                this.RatioLabel = null;
                addShape((MoleculeRenderer)canvas);
                this._mouseinfo = null;
                this.Editor.UnselectAll();
                if (_currentObject != null)
                {
                    ((MoleculeRenderer)canvas).ValidateFoundationObject(_currentObject);
                    this.Editor.SelectObject(_currentObject);
                }
                this.Editor.Renderer.Refresh();
            }
            return base.MouseDoubleClick(e, canvas);
        }
      

        public override bool MouseDoubleClick(MouseEventArgs e, CanvasObject o)
        {
            return MouseDoubleClick(e, o.TheCanvas);
        }
        public override bool MousePressed(MouseEventArgs e, Canvas canvas)
        {
            this.Editor.UnselectAll();
            // A complex tool in mid-construction keeps its MouseInfo so the click is added to the
            // earlier ones; any other press starts a fresh gesture.
            if(shIsComplexCreationTool() && _currentObject == null)
            {
                if(_mouseinfo == null)
                {
                    _mouseinfo = new MouseInfo();
                }
            }
            else
            {
                _mouseinfo = new MouseInfo();
            }
            _mouseinfo.Click(new Point3d(canvas.objectx(e.X), canvas.objecty(e.Y)));

            // A held marker decides the edited object before the hovered object does; when neither
            // gives an object, the gesture creates a new shape.
            if (_currentMarker != null)
            {

                _currentObject = shGetGraphicsObject(_currentMarker._obj);
            }
            else
            {
                _currentObject = (_pointedObject != null) ? shGetGraphicsObject(_pointedObject) : null;
            }
            return base.MousePressed(e, canvas);
        }

        /// <summary>
        /// The base version returns null, so a tool that does not override this never edits
        /// existing objects.
        /// </summary>
        public virtual GraphicsObject shGetGraphicsObject(CanvasObject co)
        {
            return null;
        }

        public override bool MousePressed(MouseEventArgs e, CanvasObject o)
        {
            // Without a marker, translateTool also sees the press so that a drag on the object's
            // body can move it; the canvas handler then runs as well.
            if (_currentMarker == null)
            {
                this.translateTool.MousePressed(e, o);
            }

            return MousePressed(e, o.TheCanvas);
        }
    }
}
