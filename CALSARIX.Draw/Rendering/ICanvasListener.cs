/*
 * Defines the handlers a canvas listener supplies for mouse, drag-and-drop, keyboard and wheel
 * input on a Canvas. Each handler receives the Windows Forms event arguments together with the
 * Canvas they belong to, and returns a bool.
 */
using System.ComponentModel;
using System.Windows.Forms;

namespace CALSARIX.Draw.Rendering
{
	[EditorBrowsable(EditorBrowsableState.Never)]
	public interface ICanvasListener
	{
		bool MouseEnter(System.EventArgs e, Canvas canvas);
		bool MouseLeave(System.EventArgs e, Canvas canvas);
		bool MouseDoubleClick(MouseEventArgs e, Canvas canvas);
		bool MousePressed(MouseEventArgs e, Canvas canvas);
		bool MouseReleased(MouseEventArgs e, Canvas canvas);
		bool MouseMoved(MouseEventArgs e, Canvas canvas);
		bool MouseDragged(MouseEventArgs e, Canvas canvas);
		bool MouseDragEnter(DragEventArgs e, Canvas canvas);
		bool MouseDragLeave(System.EventArgs eventArgs, Canvas canvas);
		bool MouseDragDrop(DragEventArgs e, Canvas canvas);
		bool MouseDragOver(DragEventArgs e, Canvas canvas);
		bool KeyPressed(KeyPressEventArgs e, Canvas canvas);
		bool KeyDown(KeyEventArgs e, Canvas canvas);
		bool KeyUp(KeyEventArgs e, Canvas canvas);
		bool MouseWheel(MouseEventArgs e, Canvas canvas);
		/// <summary>
		/// This is a query rather than an event handler, and it takes no arguments.
		/// </summary>
		bool IsSnap2GridEnabled();
	}
}
