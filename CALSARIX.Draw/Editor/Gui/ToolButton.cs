/*
 * An ImageButton that also holds a GenericEditorTool, which it exposes through GenericTool for
 * IToolKeeper. The field is internal, so code in the same assembly can set it directly.
 */
using System.Drawing;
using SD=System.Drawing;
using System.Windows.Forms;
using System.ComponentModel;

using CALSARIX.Draw.Modules.Editor.Tools;
using CALSARIX.Draw.Utils;


namespace CALSARIX.Draw.Editor.Gui{
	public class ToolButton: ImageButton, ImageHolder, CALSARIX.Draw.Interfaces.IToolKeeper {
		internal GenericEditorTool tool;

        public ToolButton() : base() { }
		public ToolButton(Image image) : base(image) {}
		
		public GenericEditorTool GenericTool {
			get{return tool;}
			set{tool = value;}
		}
	}
}
