/*
 * Contract for objects that expose a held image that can be read and replaced.
 */
using System.Drawing;

namespace CALSARIX.Draw.Editor.Gui
{
	internal interface ImageHolder {
		Image HeldImage {
			get;
			set;
		}
	} 
}
