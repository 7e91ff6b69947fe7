using System.Drawing;
using System.Windows.Forms;
using CALSARIX.Draw.Modules.Editor.Tools;
using TD.SandBar;


namespace CALSARIX.Draw.Editor.Gui
{
	public class ResizeableDropDownMenuItem : DropDownMenuItem, ImageHolder
	{
        private System.Drawing.Image heldImage;
        public ResizeableDropDownMenuItem() { }
		public ResizeableDropDownMenuItem(Image image)
		{
			// The displayed Image and HeldImage start as the same image. The parameterless
			// constructor leaves both unset.
			HeldImage=Image= image;
		}
        public Image HeldImage {
            get { return heldImage; }
            set { heldImage = value; }
        }
	}
}
