using System;
using System.Collections;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using CALSARIX.Draw.Chemistry;
using CALSARIX.Draw.Interfaces;
using CALSARIX.Draw.Modules.Editor.Tools;
using CALSARIX.Draw.Utils;

namespace CALSARIX.Draw.Modules.Editor.Actions
{
    /// <summary>
    /// Class DuplicateAction
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public class DuplicateAction : EditorAction, IMenuPopupListener
    {
        private ToolStripMenuItem menuItem;

        /// <summary>
        /// Initializes a new instance of the <see cref="DuplicateAction" /> class.
        /// </summary>
        /// <param name="editor">The editor.</param>
        /// <param name="w">The Widget.</param>
        public DuplicateAction(GenericEditorModule editor, Widget w)
            : base(editor, w)
        {
        }

        /// <summary>
        /// Called when the action is activated.
        /// </summary>
        /// <param name="sender">Source of the event.</param>
        /// <param name="e">Event arguments</param>
        public override void ActionPerformed(object sender, EventArgs e)
        {
            // Cached data for the selection is refreshed before it is copied.
            Editor.DrawingPanel.RendererCanvas.UpdateCachedData_Selection();
            ArrayList sel = Editor.Selection;
            // The duplicate is abandoned after the editor warns about the selection.
            if (Editor.WarnOneToManyNoBasisSelected(sel))
            {
                return;
            }
            // A null selection molecule is checked before it is copied.
            Molecule selmol = Editor.GetSelectionAsMolecule(sel);
            if (selmol != null)
            {
                selmol = selmol.Copy;
            }
            // With no selection, the whole molecule is duplicated after selecting everything.
            if (selmol == null)
            {
                // There is no selection, select all
                Editor.GetAction(typeof(SelectAllAction)).ActionPerformed(this, null);
                // set molecule
                selmol = Editor.Molecule.Copy;
            }
            // Fragments are perceived on the copy before it is appended.
            Fragment.PerceiveFragments(selmol);
            // check sequence support
            if (selmol.SequenceView == Molecule.SequenceViewEnum.SequenceView ||
                (selmol.SequenceView == Molecule.SequenceViewEnum.None &&
                 Editor.Renderer.prefs.ShowSequenceView))
            {
                // this will generate a set of sequence segments for contiguous
                // simple bases with a phosphodiester or phosphorthioate bond between
                selmol.BuildInternalSequenceStructure();
            }

            // Groups the append and the move into one undo step named "duplicate".
            Editor.BeginUndoBlock("duplicate");

            ArrayList chemgraphics;
            Point3d originalLocation;
            if (StructureHoverTool.AppendStructureToEditor(selmol, Editor, out chemgraphics, out originalLocation))
            {                
                // Put the new structure into our editor, near the cursor
                Editor.Renderer.UpdateContents();
                
                Point mp = Editor.DrawingPanel.PointToClient(Control.MousePosition);                
                double scrx = Editor.Renderer.objectx(mp.X);
                double scry = Editor.Renderer.objecty(mp.Y);
                Point3d p3d = originalLocation;
                double chgrx = p3d.x;
                double chgry = p3d.y;
                // Offset from the structure's original location to the cursor, in object
                // coordinates. For example, a cursor at 5 and an origin at 2 gives dx = 3.
                double dx = scrx - chgrx;
                double dy = scry - chgry;

                // Place the Chemgraphics at cursor position
                TranslateObjectTool.TranslateChemGraphicsObjects(chemgraphics, null, Editor, dx, dy);
                Editor.Renderer.Refresh();
                
                StructureHoverTool st = new StructureHoverTool(Editor.GenericTool, selmol, chemgraphics, mp.X, mp.Y);
                // The hover tool keeps the original location in screen pixels, truncated to int.
                st.OriginalLocation = new Point((int)Editor.Renderer.screenx(p3d.x), (int)Editor.Renderer.screeny(p3d.y));                
                Editor.GenericTool = st;
            }
        }

        /// <summary>
        /// Gets or sets the menu item.
        /// </summary>
        /// <value>The menu item.</value>
        public ToolStripMenuItem MenuItem
        {
            get
            {
                return menuItem;
            }

            set
            {
                menuItem = value;
            }
        }

        /// <summary>
        /// Menus the popup.
        /// </summary>
        /// <param name="sender">The source.</param>
        /// <param name="e">The <see cref="System.EventArgs" /> instance containing the event data.</param>
        public void MenuPopup(object sender, EventArgs e)
        {
            // Re-evaluated each time the menu opens. MenuItem must be assigned before then.
            MenuItem.Enabled = Editor.IsAnythingSelected(SelectionActionType.Duplicate);
        }
    }
}
