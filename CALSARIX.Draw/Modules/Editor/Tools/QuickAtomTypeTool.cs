using System.Windows.Forms;
using CALSARIX.Draw.Gui;
using CALSARIX.Draw.Rendering;
using CALSARIX.Draw.Utils;
using CALSARIX.Draw.Nodes;
using CALSARIX.Draw.Chemistry;
using CALSARIX.Draw.Foundation;
using System.ComponentModel;
using CALSARIX.Draw.Modules.Editor.Actions;
using CALSARIX.Draw.Modules.Editor.Dialogs;
using CALSARIX.Draw.Gui.FloatingToolbars;
using CALSARIX.Draw.Editor;

namespace CALSARIX.Draw.Modules.Editor.Tools
{
	///<summary>
    ///Quick atom tool to modify atom labels
	///</summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
	public class QuickAtomTypeTool : EditorTool
	{
        ///<summary>
        ///node types handled by the tool
        ///</summary>
        public CALSARIX.Draw.Nodes.NodeProperty[] toolObjectTypes = new CALSARIX.Draw.Nodes.NodeProperty[] { Atom.OTYPE} ;

        ///<summary>
        /// Get all the node types this tool handlers.
        ///</summary>
        public override NodeProperty[] HandledObjectTypes
        {
            // The same array instance is returned each time, so changes to toolObjectTypes change
            // what this tool reports as handled.
            get { return toolObjectTypes; }
        }

        private int atomtype = 0;
        private string atomsymbol = string.Empty;
        private CALSARIX.Draw.Modules.Editor.Dialogs.QuickAtomTypeDialog dialog;

        public QuickAtomTypeTool(GenericEditorModule editor, Widget w)
            : base(editor, w)
        {
            // Until a picker button is chosen, the tool starts with sulfur as its remembered
            // symbol and type.
            atomsymbol = "S";
            atomtype = CALSARIX.Draw.Chemistry.PTable.GetAtomTypeFromSymbol(atomsymbol);
        }


        ///<summary>
        ///Init the tool. Create and show the atom type dialog and park it next to the canvas
        ///</summary>
        public override bool Init()
        {
            // The dialog is created once and then reused: later Init calls only show it again and
            // re-park it.
            if (dialog == null)
            {
                // Editor.Integrator must be a DrawApp here, because its Processor and AddFloater
                // are used without a null check.
                DrawApp app = Editor.Integrator as DrawApp;
                dialog = new QuickAtomTypeDialog(app.Processor);
                dialog.Owner = Editor.Integrator as Form;
                app.AddFloater(dialog);
            }

            // The dialog is shown before it is parked, so the snap manager places a window that is
            // already visible.
            dialog.Show();
            SnapManager snapManager = SnapManager.FindMySnapManager(Editor.ScrollableMoleculeRendererContainer);
            if (snapManager != null)
            {
                snapManager.ParkObstacle(dialog, Editor.ScrollableMoleculeRendererContainer, HorizontalSnapEdge.Top, VerticalSnapEdge.Right);
            }
            return base.Init();
        }


        ///<summary>
        ///remove all dialogs onTool cleanup
        ///</summary>
        public override void CleanUp()
        {
            // The dialog is only hidden, not disposed, so the next Init can show it again. CleanUp
            // therefore assumes Init has already created the dialog.
            dialog.Hide();
            base.CleanUp();
        }


        ///<summary>
        ///while on mouseup set the atom under the cursor to the type selected in the dialog
        ///</summary>
        ///<param name="e">event arguments</param>
        ///<param name="canvasObject">object under the cursor</param>
        public override bool MouseReleased(MouseEventArgs e, CanvasObject canvasObject)
        {
            // Clicks on anything without a rendered atom are ignored, and so are clicks made while
            // no picker button is selected.
            Atom atom = canvasObject.GetRenderedAtom();
            if(atom != null && dialog.selectedButton != null)
            {
                // Name and type are set inside one undo block, so a single undo reverts both
                // together.
                Editor.BeginUndoBlock("set atom type");
                atomsymbol = dialog.selectedButton.Text;
                atomtype = CALSARIX.Draw.Chemistry.PTable.GetAtomTypeFromSymbol(atomsymbol);
                atom.SetProperty(Atom.NAME, atomsymbol);
                atom.SetProperty(Atom.TYPE, atomtype);
                Editor.EndUndoBlock();
            }

            // Returns true whether or not an atom was changed.
            return true;
        }
	}
}
