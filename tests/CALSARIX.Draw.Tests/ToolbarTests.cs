using System;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using CALSARIX.Draw.Editor;
using CALSARIX.Draw.Modules.Editor;
using CALSARIX.Draw.Modules.Editor.Actions;
using CALSARIX.Draw.Rendering;
using Xunit;

namespace CALSARIX.Draw.Tests
{
    // The template toolbars: a Rings button places its template selected; undo takes it away with its selection marks.
    public class ToolbarTests
    {
        const BindingFlags Any = BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Instance;
        static Control Find(Control c, Func<Control, bool> match)
            => match(c) ? c : c.Controls.Cast<Control>().Select(k => Find(k, match)).FirstOrDefault(k => k != null);

        [Fact]
        public void UndoOfAPlacedRingTemplateLeavesNoSelectionMarks()
        {
            int atoms = 0, selectedBefore = 0, marksBefore = 0, selectedAfter = -1, marksAfter = -1;
            EditorTests.InShownDrawApp(app =>
            {
                EditorModule ed = app.EditorModule;
                var rings = (TD.SandBar.ToolBar)Find(app, c => c is TD.SandBar.ToolBar && c.Text == "Rings");
                rings.Items[0].PerformActivate();
                var args = new MouseEventArgs(MouseButtons.Left, 1, 150, 150, 0);
                typeof(Control).GetMethod("OnMouseDown", Any).Invoke(ed.DrawingPanel, new object[] { args });
                typeof(Control).GetMethod("OnMouseUp", Any).Invoke(ed.DrawingPanel, new object[] { args });
                atoms = ed.Molecule.AtomCount;
                selectedBefore = ed.Selection.Count;
                marksBefore = ed.Renderer.CanvasObjects.OfType<CanvasRectangleMarker>().Count();
                ed.GetAction(typeof(UndoAction)).ActionPerformed(null, EventArgs.Empty);
                selectedAfter = ed.Selection.Count;
                marksAfter = ed.Renderer.CanvasObjects.OfType<CanvasRectangleMarker>().Count();
            });
            Assert.True(atoms > 0 && selectedBefore > 0 && marksBefore > 0);
            Assert.Equal(0, selectedAfter);
            Assert.Equal(0, marksAfter);
        }

        // The Rings toolbar is found from the install folder when the program starts in another working folder.
        [Fact]
        public void RingsToolbarShowsWhenStartedFromAnotherFolder()
        {
            int buttons = 0;
            string cwd = Environment.CurrentDirectory;
            Environment.CurrentDirectory = System.IO.Path.GetTempPath();
            try
            {
                EditorTests.InShownDrawApp(app => buttons = ((TD.SandBar.ToolBar)Find(app, c => c is TD.SandBar.ToolBar && c.Text == "Rings"))?.Items.Count ?? 0);
            }
            finally { Environment.CurrentDirectory = cwd; }
            Assert.True(buttons > 0);
        }
    }
}
