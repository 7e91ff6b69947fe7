using System.ComponentModel;
using System.Windows.Forms;

namespace CALSARIX.Draw.Rendering
{
	/// <summary>
	/// Per-object counterpart of ICanvasListener, where handlers get the CanvasObject under the
	/// pointer.
	/// </summary>
	[EditorBrowsable(EditorBrowsableState.Never)]

	public interface ICanvasObjectListener
	{
		bool MouseDoubleClick(MouseEventArgs event_Renamed, CanvasObject object_Renamed);
		bool MousePressed(MouseEventArgs event_Renamed, CanvasObject object_Renamed);
		bool MouseReleased(MouseEventArgs event_Renamed, CanvasObject object_Renamed);
		bool MouseMoved(MouseEventArgs event_Renamed, CanvasObject object_Renamed);
		bool MouseDragged(MouseEventArgs event_Renamed, CanvasObject object_Renamed);
		/// <summary>
		/// ObjectEntered and ObjectExited are overloaded on MouseEventArgs and DragEventArgs, one
		/// pair for hover and one for drag.
		/// </summary>
		bool ObjectEntered(MouseEventArgs event_Renamed, CanvasObject object_Renamed);
		bool ObjectExited(MouseEventArgs event_Renamed, CanvasObject object_Renamed);
		bool MouseDragEnter(DragEventArgs event_Renamed, CanvasObject object_Renamed);
		bool MouseDragDrop(DragEventArgs event_Renamed, CanvasObject object_Renamed);
		bool MouseDragOver(DragEventArgs event_Renamed, CanvasObject object_Renamed);
		bool ObjectEntered(DragEventArgs event_Renamed, CanvasObject object_Renamed);
		bool ObjectExited(DragEventArgs event_Renamed, CanvasObject object_Renamed);
		bool KeyPressed(KeyPressEventArgs event_Renamed, CanvasObject object_Renamed);
		bool KeyDown(KeyEventArgs event_Renamed, CanvasObject object_Renamed);
		bool KeyUp(KeyEventArgs event_Renamed, CanvasObject object_Renamed);
		/// <summary>
		/// This takes no event args and reports whether the listener deals with the given object.
		/// </summary>
		bool ObjectIsHandled(CanvasObject canvasObject);
	}
}
