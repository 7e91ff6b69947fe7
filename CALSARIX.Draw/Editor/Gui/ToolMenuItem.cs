/*
 * A SandBar menu entry that keeps its own HeldImage and a GenericEditorTool, so SandBarMultiButton
 * can copy an entry's image and tool onto itself.
 */
using System.Drawing;
using System.Windows.Forms;

using CALSARIX.Draw.Modules.Editor.Tools;

using TD.SandBar;

namespace CALSARIX.Draw.Editor.Gui
{
	public class ToolMenuItem : MenuButtonItem, ImageHolder, CALSARIX.Draw.Interfaces.IToolKeeper
	{
        private Image image;
		public Image HeldImage {
			get{return image;}
			set{image=value;}
		}
        private GenericEditorTool tool;
        public GenericEditorTool GenericTool
        {
            get { return tool; }
            set { tool = value; }
        }
	}
}
