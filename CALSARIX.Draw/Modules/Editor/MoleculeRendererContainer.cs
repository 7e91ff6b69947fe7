/*
 * Hosts a drawing canvas in a Windows Forms control and routes user input to the current tool.
 * CanvasContainer keeps the canvas size in step with the client area and paints through the
 * canvas's object-to-control transform. For each mouse, key and drag event, it hit-tests the
 * canvas and calls the ActionHandler with either the object under the pointer or the canvas
 * itself. It remembers the pressed object for a drag and the hovered object for enter/exit and key
 * events, and forgets both whenever the handler changes. MoleculeRendererContainer builds a
 * MoleculeRenderer as that canvas and exposes its display preferences.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Reflection;
using System.Windows.Forms;
using CALSARIX.Draw.Chemistry;
using CALSARIX.Draw.Modules.Editor.Actions;
using CALSARIX.Draw.Renderer.Preferences;
using CALSARIX.Draw.Rendering;
using CALSARIX.Draw.Undo;

namespace CALSARIX.Draw.Modules.Editor
{
    /// <summary>
    /// The control a Canvas draws on. It paints the canvas and hands the mouse, key and
    /// drag-and-drop events to the installed ActionHandler (the current tool): to the canvas
    /// object under the pointer when the handler deals with it, else to the canvas.
    /// </summary>
    [ToolboxItem(false)]
    public class CanvasContainer : UserControl
    {
        /// <summary>
        /// _pressed is the object a drag started on, and _hover is the object last reported as
        /// entered. _down marks a button held since a press in this control, and _grabLocks counts
        /// LockGrabFocus calls not yet undone.
        /// </summary>
        Canvas _canvas;
        CanvasAdapter _handler;
        CanvasObject _pressed, _hover;
        bool _down;
        int _grabLocks;

        public CanvasContainer()
        {
            SetStyle(ControlStyles.AllPaintingInWmPaint | ControlStyles.UserPaint | ControlStyles.OptimizedDoubleBuffer | ControlStyles.ResizeRedraw | ControlStyles.Selectable, true);
            AllowDrop = true;
        }

        public Canvas RendererCanvas
        {
            get { return _canvas; }
            set
            {
                _canvas = value;
                // The canvas gets its host and the current client size at once, so it has a size
                // even before the next resize event.
                if (_canvas != null) { _canvas.ParentComponent = this; _canvas.width = ClientSize.Width; _canvas.height = ClientSize.Height; }
                // The canvas can end a press or a hover itself through these callbacks. The exit
                // callback clears _hover, so the next move reports a fresh enter.
                if (_canvas != null) { _canvas.HostMouseReleased = OnMouseUp; _canvas.HostObjectExited = e => { if (_hover != null) _handler?.ObjectExited(e, _hover); _hover = null; }; }
            }
        }

        /// <summary>True when the canvas shows no object.</summary>
        public bool IsCanvasEmpty => RendererCanvas == null || RendererCanvas.CanvasObjects.Count == 0;

        /// <summary>Each canvas object described on its own line (the Facade script's "canvasobjects" dump).</summary>
        public string CanvasObjectToString
        {
            get
            {
                var sb = new System.Text.StringBuilder();
                if (RendererCanvas != null)
                    foreach (CanvasObject o in RendererCanvas.CanvasObjects) { o.AppendCanvasObjectToString(sb); sb.AppendLine(); }
                return sb.ToString();
            }
        }

        /// <summary>The tool that receives the events.</summary>
        public CanvasAdapter ActionHandler
        {
            get { return _handler; }
            // Pressed and hovered objects belong to the previous tool, so a new tool never
            // receives an exit or drag for an object it never saw pressed or entered.
            set { _handler = value; _pressed = _hover = null; }
        }

        public DrawUndoManager2 UndoManager { get; set; }

        /// <summary>Take the keyboard focus when the pointer enters (unless locked).</summary>
        public bool GrabFocus { get; set; } = true;
        /// <summary>
        /// Locks nest: grabbing resumes only after as many unlocks as locks, and extra unlocks
        /// leave the count at zero.
        /// </summary>
        public void LockGrabFocus() { _grabLocks++; }
        public void UnlockGrabFocus() { if (_grabLocks > 0) _grabLocks--; }

        protected override void OnResize(EventArgs e)
        {
            base.OnResize(e);
            if (_canvas != null) { _canvas.width = ClientSize.Width; _canvas.height = ClientSize.Height; }
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            if (_canvas == null) { base.OnPaint(e); return; }
            // The control is cleared to the canvas background first, because user painting is on
            // and nothing else erases it.
            e.Graphics.Clear(_canvas.Background);
            if (_canvas.MatrixHelper != null) e.Graphics.Transform = _canvas.MatrixHelper.ObjectToControl; // objects paint in object units
            _canvas.Paint(e.Graphics);
        }

        CanvasObject ObjectAt(int x, int y)
        {
            // Without a canvas or a tool, nothing can be hit; pixel coordinates are converted to
            // object units before the search.
            if (_canvas == null || _handler == null) return null;
            return _canvas.FindObjectUnderMouse(_canvas.objectx(x), _canvas.objecty(y), _handler.ObjectIsHandled);   // the topmost object the tool handles
        }

        protected override void OnMouseEnter(EventArgs e)
        {
            base.OnMouseEnter(e);
            // Focus is taken only when grabbing is on and unlocked, so keys typed afterwards reach
            // this control's key handlers.
            if (GrabFocus && _grabLocks == 0 && !Focused) Focus();
            _handler?.MouseEnter(e, _canvas);
        }

        protected override void OnMouseLeave(EventArgs e)
        {
            base.OnMouseLeave(e);
            if (_handler == null) return;
            // Leaving the control ends any hover with a synthetic event at (-1, -1) and no button,
            // before the tool hears MouseLeave.
            if (_hover != null) { _handler.ObjectExited(new MouseEventArgs(MouseButtons.None, 0, -1, -1, 0), _hover); _hover = null; }
            _handler.MouseLeave(e, _canvas);
        }

        protected override void OnMouseDown(MouseEventArgs e)
        {
            base.OnMouseDown(e);
            if (GrabFocus && _grabLocks == 0 && !Focused) Focus();
            if (_handler == null || _canvas == null) return;
            _down = true;
            // The object found at press time receives the whole drag, even after the pointer moves
            // off it.
            _pressed = ObjectAt(e.X, e.Y);
            if (_pressed != null) _handler.MousePressed(e, _pressed); else _handler.MousePressed(e, _canvas);
            Invalidate();
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            base.OnMouseMove(e);
            if (_handler == null || _canvas == null) return;
            // A move counts as a drag only while a press started here and a button is still held.
            // Otherwise it is a hover move, which may report an exit and then an enter.
            if (_down && e.Button != MouseButtons.None)
            {
                _canvas.Dragging = true;
                if (_pressed != null) _handler.MouseDragged(e, _pressed); else _handler.MouseDragged(e, _canvas);
            }
            else
            {
                CanvasObject o = ObjectAt(e.X, e.Y);
                // The exit for the old object always comes before the enter for the new one.
                if (o != _hover)
                {
                    if (_hover != null) _handler.ObjectExited(e, _hover);
                    _hover = o;
                    if (o != null) _handler.ObjectEntered(e, o);
                }
                if (o != null) _handler.MouseMoved(e, o); else _handler.MouseMoved(e, _canvas);
            }
            Invalidate();
        }

        protected override void OnMouseUp(MouseEventArgs e)
        {
            base.OnMouseUp(e);
            if (_handler == null || _canvas == null) return;
            CanvasObject o = ObjectAt(e.X, e.Y);   // the object released over: tools take it as the drop target
            // Drag state is cleared before the handler runs, so the canvas reports Dragging as
            // false while the tool handles the release.
            _down = false; _pressed = null;
            _canvas.Dragging = false;
            if (o != null) _handler.MouseReleased(e, o); else _handler.MouseReleased(e, _canvas);
            // Raised only after the tool has handled the release.
            _canvas.FireAfterMouseRelease();
            Invalidate();
        }

        protected override void OnMouseDoubleClick(MouseEventArgs e)
        {
            base.OnMouseDoubleClick(e);
            if (_handler == null || _canvas == null) return;
            CanvasObject o = ObjectAt(e.X, e.Y);
            if (o != null) _handler.MouseDoubleClick(e, o); else _handler.MouseDoubleClick(e, _canvas);
            Invalidate();
        }

        protected override void OnMouseWheel(MouseEventArgs e)
        {
            base.OnMouseWheel(e);
            // Ctrl+wheel zooms the canvas and never reaches the tool.
            if (_canvas != null && (ModifierKeys & Keys.Control) != 0) _canvas.FireMouseWheelScrollZoom(e);
            else if (_handler != null && _canvas != null) _handler.MouseWheel(e, _canvas);
        }

        protected override bool IsInputKey(Keys keyData)
        {
            // Arrow keys are claimed as input, so they reach OnKeyDown instead of moving focus to
            // another control.
            switch (keyData & Keys.KeyCode)
            {
                case Keys.Left: case Keys.Right: case Keys.Up: case Keys.Down: return true;
            }
            return base.IsInputKey(keyData);
        }

        // Typed characters go to the tool (text boxes, atom labels, sequences), not to menu mnemonics, which on Windows
        // need Alt and Mono fires without it (Alt+letter comes as WM_SYSCHAR, which Mono does not ask about).
        protected override bool IsInputChar(char charCode) { return true; }

        protected override void OnKeyDown(KeyEventArgs e)
        {
            base.OnKeyDown(e);
            if (_handler == null || _canvas == null) return;
            // Keys go to the hovered object when there is one, so a key acts on whatever is under
            // the pointer.
            if (_hover != null) _handler.KeyDown(e, _hover); else _handler.KeyDown(e, _canvas);
            Invalidate();
        }

        protected override void OnKeyUp(KeyEventArgs e)
        {
            base.OnKeyUp(e);
            if (_handler == null || _canvas == null) return;
            if (_hover != null) _handler.KeyUp(e, _hover); else _handler.KeyUp(e, _canvas);
        }

        protected override void OnKeyPress(KeyPressEventArgs e)
        {
            base.OnKeyPress(e);
            if (_handler == null || _canvas == null) return;
            if (_hover != null) _handler.KeyPressed(e, _hover); else _handler.KeyPressed(e, _canvas);
            Invalidate();
        }

        /// <summary>
        /// Drag-enter and drop both tell the tool first and then raise the canvas file event,
        /// passing false on enter and true on drop.
        /// </summary>
        protected override void OnDragEnter(DragEventArgs e) { base.OnDragEnter(e); _handler?.MouseDragEnter(e, _canvas); _canvas?.FireDragFileEvent(e, false); }
        protected override void OnDragOver(DragEventArgs e) { base.OnDragOver(e); _handler?.MouseDragOver(e, _canvas); }
        protected override void OnDragLeave(EventArgs e) { base.OnDragLeave(e); _handler?.MouseDragLeave(e, _canvas); }
        protected override void OnDragDrop(DragEventArgs e) { base.OnDragDrop(e); _handler?.MouseDragDrop(e, _canvas); _canvas?.FireDragFileEvent(e, true); Invalidate(); }

        /// <summary>Drops the tool, the canvas and the undo manager.</summary>
        public virtual void Cleanup()
        {
            // Only references are dropped; the canvas is detached from this control but otherwise
            // left as it is.
            _handler = null; _pressed = _hover = null;
            UndoManager = null;
            if (_canvas != null) _canvas.ParentComponent = null;
        }
    }

    /// <summary>A CanvasContainer whose canvas is a MoleculeRenderer showing one molecule.</summary>
    [ToolboxItem(false)]
    public class MoleculeRendererContainer : CanvasContainer
    {
        public MoleculeRendererContainer(Molecule molecule, DisplayPreferences prefs)
            : this(molecule, prefs, false, PTable.DefaultPTableHolder) { }

        public MoleculeRendererContainer(Molecule molecule, DisplayPreferences prefs, bool sketchMode, IPTableHolder ptableHolder)
        {
            MoleculeRenderer r = new MoleculeRenderer(prefs, ptableHolder);
            // sketchMode makes the renderer a main-editor canvas; otherwise it is a plain
            // renderer.
            r.Type = sketchMode ? Canvas.MainEditorType : CALSARIX.Draw.Renderer.RendererType.Renderer;
            r.AssociatedUI = true; // an editing canvas: renderers add their invisible hit shapes
            r.MatrixHelper = new CanvasMatrixHelper(this); // scrolling, zoom and the rulers work through it
            // Assigned through RendererCanvas, so the canvas has this control as host and its size
            // before the molecule is added.
            RendererCanvas = r;
            if (prefs != null) BackColor = prefs.BackColor;
            if (molecule != null) r.AddMolecule(molecule);
        }

        /// <summary>
        /// Reads null when the canvas is not a MoleculeRenderer, and setting does nothing in that
        /// case.
        /// </summary>
        public DisplayPreferences Preferences
        {
            get { return (RendererCanvas as MoleculeRenderer)?.Preferences; }
            set { MoleculeRenderer r = RendererCanvas as MoleculeRenderer; if (r != null) { r.Preferences = value; Invalidate(); } }
        }

        /// <summary>The zoom mode last chosen for this document (re-applied on resize).</summary>
        internal ZoomAction.Mode ZoomMode { get; set; } = ZoomAction.Mode.Empty;

        /// <summary>Copies each sketch property of the preferences to the molecule property of the same name.</summary>
        public void SetSketchPropertiesToMol(Molecule mol, DisplayPreferences prefs)
        {
            if (mol == null || prefs == null) return;
            // A name is copied only when it exists on both types, is readable on the preferences
            // and writable on the molecule, and has an assignable type; any other name is skipped
            // silently. For example, an int preference never goes into a string property of the
            // same name.
            foreach (string name in Molecule.SketchPropertyNameList)
            {
                PropertyInfo from = prefs.GetType().GetProperty(name);
                PropertyInfo to = mol.GetType().GetProperty(name);
                if (from == null || to == null || !from.CanRead || !to.CanWrite) continue;
                if (!to.PropertyType.IsAssignableFrom(from.PropertyType)) continue;
                to.SetValue(mol, from.GetValue(prefs, null), null);
            }
        }
    }
}
