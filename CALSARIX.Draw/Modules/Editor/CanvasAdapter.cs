/*
 * Supplies a do-nothing implementation of both canvas listener interfaces, so a subclass can
 * override only the handlers it needs. Every input handler returns false. Init, ReInit,
 * IsSnap2GridEnabled and ObjectIsHandled return true. The only state is the editor reference
 * behind GenericEditor, which some outside code has to assign because nothing here sets it.
 */
namespace CALSARIX.Draw.Modules.Editor
{
    using CALSARIX.Draw.Rendering;
    using System;
    using System.ComponentModel;
    using System.Windows.Forms;

    /// <summary>
    /// EditorBrowsableState.Never hides the type from IntelliSense in referencing projects, but
    /// code can still name and subclass it.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public class CanvasAdapter : ICanvasListener, ICanvasObjectListener
    {
        /// <summary>
        /// Stays null until the GenericEditor setter runs, and only that property reads or writes
        /// it.
        /// </summary>
        private GenericEditorModule editor;

        /// <summary>
        /// Has no resources to release, so an override does not need to call this base version.
        /// </summary>
        public virtual void CleanUp()
        {
        }

        /// <summary>
        /// Always reports success and does no work, so overriding ReInit alone leaves this result
        /// unchanged.
        /// </summary>
        public virtual bool Init()
        {
            return true;
        }

        /// <summary>
        /// Returns true on every call and ignores the canvas state.
        /// </summary>
        public virtual bool IsSnap2GridEnabled()
        {
            return true;
        }

        /// <summary>
        /// Each event has a Canvas overload and usually a CanvasObject overload, and they are
        /// separate virtual methods, so overriding one leaves the other returning false.
        /// </summary>
        public virtual bool KeyDown(KeyEventArgs e, Canvas canvas)
        {
            return false;
        }

        public virtual bool KeyDown(KeyEventArgs e, CanvasObject o)
        {
            return false;
        }

        public virtual bool KeyPressed(KeyPressEventArgs e, Canvas canvas)
        {
            return false;
        }

        public virtual bool KeyPressed(KeyPressEventArgs e, CanvasObject o)
        {
            return false;
        }

        public virtual bool KeyUp(KeyEventArgs e, Canvas canvas)
        {
            return false;
        }

        public virtual bool KeyUp(KeyEventArgs e, CanvasObject o)
        {
            return false;
        }

        public virtual bool MouseDoubleClick(MouseEventArgs e, Canvas canvas)
        {
            return false;
        }

        public virtual bool MouseDoubleClick(MouseEventArgs e, CanvasObject o)
        {
            return false;
        }

        public virtual bool MouseDragged(MouseEventArgs e, Canvas canvas)
        {
            return false;
        }

        public virtual bool MouseDragged(MouseEventArgs e, CanvasObject o)
        {
            return false;
        }

        public virtual bool MouseDragDrop(DragEventArgs e, Canvas canvas)
        {
            return false;
        }

        public virtual bool MouseDragDrop(DragEventArgs e, CanvasObject o)
        {
            return false;
        }

        public virtual bool MouseDragEnter(DragEventArgs e, Canvas canvas)
        {
            return false;
        }

        public virtual bool MouseDragEnter(DragEventArgs e, CanvasObject o)
        {
            return false;
        }

        /// <summary>
        /// This event, MouseEnter, MouseLeave and MouseWheel exist only for the Canvas, so they
        /// have no per-object version to override.
        /// </summary>
        public virtual bool MouseDragLeave(EventArgs e, Canvas canvas)
        {
            return false;
        }

        public virtual bool MouseDragOver(DragEventArgs e, Canvas canvas)
        {
            return false;
        }

        public virtual bool MouseDragOver(DragEventArgs e, CanvasObject o)
        {
            return false;
        }

        public virtual bool MouseEnter(EventArgs e, Canvas canvas)
        {
            return false;
        }

        public virtual bool MouseLeave(EventArgs e, Canvas canvas)
        {
            return false;
        }

        public virtual bool MouseMoved(MouseEventArgs e, Canvas canvas)
        {
            return false;
        }

        public virtual bool MouseMoved(MouseEventArgs e, CanvasObject o)
        {
            return false;
        }

        public virtual bool MousePressed(MouseEventArgs e, Canvas canvas)
        {
            return false;
        }

        public virtual bool MousePressed(MouseEventArgs e, CanvasObject o)
        {
            return false;
        }

        public virtual bool MouseReleased(MouseEventArgs e, Canvas canvas)
        {
            return false;
        }

        public virtual bool MouseReleased(MouseEventArgs e, CanvasObject o)
        {
            return false;
        }

        public virtual bool MouseWheel(MouseEventArgs e, Canvas canvas)
        {
            return false;
        }

        /// <summary>
        /// The compiler picks the MouseEventArgs or DragEventArgs overload from the argument's
        /// static type, so a subclass that handles both mouse and drag entry must override both.
        /// </summary>
        public virtual bool ObjectEntered(MouseEventArgs e, CanvasObject o)
        {
            return false;
        }

        public virtual bool ObjectEntered(DragEventArgs e, CanvasObject o)
        {
            return false;
        }

        public virtual bool ObjectExited(MouseEventArgs e, CanvasObject o)
        {
            return false;
        }

        public virtual bool ObjectExited(DragEventArgs e, CanvasObject o)
        {
            return false;
        }

        /// <summary>
        /// Returns true for any argument, null included, because the parameter is never read.
        /// </summary>
        public virtual bool ObjectIsHandled(CanvasObject canvasObject)
        {
            return true;
        }

        public virtual bool ReInit()
        {
            return true;
        }

        /// <summary>
        /// Protected internal, so subclasses and code in the same assembly can use it; the setter
        /// accepts null and replaces the reference without any check.
        /// </summary>
        protected internal virtual GenericEditorModule GenericEditor
        {
            get
            {
                return this.editor;
            }
            set
            {
                this.editor = value;
            }
        }
    }
}
