/*
 * Defines the handlers a listener supplies for input aimed at a single CanvasObject rather than
 * the whole canvas. They cover mouse, drag-and-drop, keyboard and enter/exit events. Each handler
 * receives the Windows Forms arguments and the object concerned, and returns a bool.
 */
using System.ComponentModel;
using System.Windows.Forms;

namespace CALSARIX.Draw.Rendering
{
	[EditorBrowsable(EditorBrowsableState.Never)]

	public interface ICanvasObjectListener
	{
		bool MouseDoubleClick(MouseEventArgs e, CanvasObject canvasObject);
		bool MousePressed(MouseEventArgs e, CanvasObject canvasObject);
		bool MouseReleased(MouseEventArgs e, CanvasObject canvasObject);
		bool MouseMoved(MouseEventArgs e, CanvasObject canvasObject);
		bool MouseDragged(MouseEventArgs e, CanvasObject canvasObject);
		bool ObjectEntered(MouseEventArgs e, CanvasObject canvasObject);
		bool ObjectExited(MouseEventArgs e, CanvasObject canvasObject);
		bool MouseDragEnter(DragEventArgs e, CanvasObject canvasObject);
		bool MouseDragDrop(DragEventArgs e, CanvasObject canvasObject);
		bool MouseDragOver(DragEventArgs e, CanvasObject canvasObject);
		/// <summary>
		/// ObjectEntered and ObjectExited are overloaded: this pair takes DragEventArgs, while the
		/// earlier pair takes MouseEventArgs.
		/// </summary>
		bool ObjectEntered(DragEventArgs e, CanvasObject canvasObject);
		bool ObjectExited(DragEventArgs e, CanvasObject canvasObject);
		bool KeyPressed(KeyPressEventArgs e, CanvasObject canvasObject);
		bool KeyDown(KeyEventArgs e, CanvasObject canvasObject);
		bool KeyUp(KeyEventArgs e, CanvasObject canvasObject);
		bool ObjectIsHandled(CanvasObject canvasObject);
	}
}
