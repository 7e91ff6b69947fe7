/*
 * Contract for buttons whose image can be resized to a given size.
 */
namespace CALSARIX.Draw.Editor.Gui
{
	internal interface IResizableButton {
		void ResizeImage(int size);
	}
}
