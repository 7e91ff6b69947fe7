using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

using CALSARIX.Draw.Utils;
using CALSARIX.Draw.Chemistry;
using CALSARIX.Draw.Rendering;
using CALSARIX.Draw.Nodes;
using CALSARIX.Draw.Gui;

namespace CALSARIX.Draw.Modules.Editor.Tools
{
    /// <summary>
    /// Tool that inserts an image as a grouped rectangle picture box.
    /// </summary>
    public class GraphicsRectanglePictureBoxTool : GraphicsShapeTool
    {
        private System.Drawing.Image _Image = null;

        public GraphicsRectanglePictureBoxTool(System.Drawing.Image fillimage, GenericEditorModule editor, Widget w)
            : base(editor, w)
        {
            _Image = fillimage;
        }



        /// <summary>
        /// Activating the tool inserts the picture at once; deselecting first keeps the earlier
        /// selection out of the implicit group.
        /// </summary>
        public override bool Init()
        {
            this.Editor.UnselectAll();
            this.InsertPicture();

            return base.Init();
        }
        //////////////////////////////////////////////////////////////////////////////


        ///--------------------------------------------------------------------
        /// <summary>
        /// Inserts the image as a selected, grouped picture box.
        /// </summary>
        private void InsertPicture()
        {
            this.Editor.BeginUndoBlock("Insert picture");
            // Create the picture box...
            CALSARIX.Draw.Chemistry.GraphicsRectanglePictureBox pb = new GraphicsRectanglePictureBox();
            // Fixed origin at 1500,1500; size is the image pixel size times the control scale, so
            // a 100 x 50 image at scale 2 becomes 200 x 100.
            System.Drawing.Rectangle rect = new System.Drawing.Rectangle(1500, 1500, (int)(this._Image.Width * this.Editor.Renderer.MatrixHelper.ControlScale), (int)(this._Image.Height * this.Editor.Renderer.MatrixHelper.ControlScale));
            // The first corner is left/bottom and the second right/top.
            pb.Coords = new Point3d[] { new Point3d(rect.Left, rect.Bottom), new Point3d(rect.Right, rect.Top) };
            pb.FillImage = _Image;
            // ...set it up according to the current preferences...
            this.Editor.SetGraphicObjectDefaults(pb);
            // ...add the picture box to the drawn molecule...
            this.Editor.Renderer.Molecule.AddChild(pb);
            // ...validate so that it gets the rendering object and wrapper associated...
            this.Editor.Renderer.ValidateFoundationObject(pb);
            // ...and use the received reference to select it and visualize.
            this.Editor.SelectObject(pb);

            //Do the group implicitly for new tools!
            GroupUngroupUndoableEdit undo = new GroupUngroupUndoableEdit(GroupUngroupUndoableEdit.TYPE.GROUP);
            // Groups whatever is selected, which is only the new picture box because of the
            // earlier UnselectAll.
            if (undo != null)
            {
                undo.AddChildrenlist(FragmentGroup.GetObjectListFromSelection(this.Editor.Selection));
                undo._parent = this.Editor;
                undo.Redo();
                if (undo._fg != null)
                {
                    // Group members are deselected after grouping so that the new group, not its
                    // parts, stays the selection.
                    foreach (ChemGraphicsObject gc in undo._fg)
                    {
                        if (gc != null)
                        {
                            gc.Selected = false;
                        }
                    }
                }
            }
            // Begin and end share the label, so the insertion and the grouping undo as one step.
            this.Editor.EndUndoBlock("Insert picture");
        }
        ///--------------------------------------------------------------------

    }
}
