/*
 * A checked-toggle ToolButton. When activated, it makes its own tool the active tool of that
 * tool's editor and points the tool's Button back to itself, unless the editor is using a
 * StructureHoverTool. A button without a tool does nothing when activated.
 */
using TD.SandBar;
using System;
using System.Drawing;

namespace CALSARIX.Draw.Editor.Gui{
	public class SandBarSingleButton: ToolButton{
        public SandBarSingleButton(Image image) : base(image) {
            AutoToggle = AutoToggleType.Checked;
            Activate += new System.EventHandler(SandBarSingleButton_Activate);
        }

        public SandBarSingleButton() : base() {
            AutoToggle = AutoToggleType.Checked;
            Activate += new System.EventHandler(SandBarSingleButton_Activate);
        }

        private void SandBarSingleButton_Activate(object sender, System.EventArgs e) {
            SandBarSingleButton sBarButton = this;
            if (this.GenericTool != null) {
                CALSARIX.Draw.Modules.Editor.GenericEditorModule editor = this.GenericTool.GenericEditor;
                if (!(editor.GenericTool is CALSARIX.Draw.Modules.Editor.Tools.StructureHoverTool)) {
                    CALSARIX.Draw.Modules.Editor.Tools.GenericEditorTool oldtool = sBarButton.GenericTool;
                    oldtool.Button = sBarButton;
                    editor.GenericTool = oldtool;
                }
            }
        }
    }
}
