using System;
using System.Drawing;
using CALSARIX.Draw.Chemistry;
using CALSARIX.Draw.Modules.Editor.Actions;
using CALSARIX.Draw.Modules.Editor.Tools;
using CALSARIX.Draw.Undo;
using Xunit;

namespace CALSARIX.Draw.Tests
{
    public class UndoTests
    {
        [Fact]
        public void UndoAndRedoAnEditOnAMolecule()
        {
            var mol = new Molecule();
            var undo = new DrawUndoManager();
            mol.UndoableEditListener = undo;
            undo.Running = true;

            undo.BeginUndoBlock("add atom");
            var atom = new Atom();
            mol.AddChild(atom);
            undo.EndUndoBlock(null);
            undo.BeginUndoBlock("charge");
            atom.Charge = 1;
            undo.EndUndoBlock(null);

            undo.Undo();
            Assert.Equal(0, atom.Charge);
            Assert.Single(mol.Atoms);
            undo.Undo();
            Assert.True(mol.Atoms == null || mol.Atoms.Count == 0);

            undo.Redo();
            Assert.Single(mol.Atoms);
            undo.Redo();
            Assert.Equal(1, atom.Charge);

            // Undo while a block is still open takes back that block only; the step before it stays.
            undo.BeginUndoBlock("charge again");
            atom.Charge = 2;
            undo.Undo();
            Assert.Equal(1, atom.Charge);
        }

        // File > New in the embedded editor is one undo step that keeps the view: undo brings the old drawing back in sight, redo empties it again.
        [Fact]
        public void UndoOfFileNewBringsTheDrawingBackInView()
        {
            int emptied = -1, undone = -1, redone = -1;
            PointF view = new PointF(0, -300), kept = PointF.Empty;
            EditorTests.InRenditorEditor(EditorTests.Ethane, draw =>
            {
                var em = draw.EditorModule;
                em.Renderer.MatrixHelper.ControlOrigin = view;
                em.GetAction(typeof(NewStructureAction)).ActionPerformed(null, EventArgs.Empty);
                emptied = em.Molecule.AtomCount;
                em.GetAction(typeof(UndoAction)).ActionPerformed(null, EventArgs.Empty);
                undone = em.Molecule.AtomCount;
                kept = em.Renderer.MatrixHelper.ControlOrigin;
                em.GetAction(typeof(RedoAction)).ActionPerformed(null, EventArgs.Empty);
                redone = em.Molecule.AtomCount;
            });
            Assert.Equal(0, emptied);
            Assert.Equal(2, undone);
            Assert.Equal(view, kept);
            Assert.Equal(0, redone);
        }

        // File > New after File > Open leaves a fresh, unmodified document (no "[modified]" and no old file name in the title, so
        // Save asks for a name), and the Chain tool draws in it: a press on empty canvas starts a new chain, not one from the atom
        // the tool picked in the old drawing.
        [Fact]
        public void FileNewGivesAFreshDocumentTheChainToolDrawsIn()
        {
            int drawn = -1;
            string title = null, file = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "undotests-filenew.mol");
            System.IO.File.WriteAllText(file, EditorTests.Ethane);
            EditorTests.InRenditorEditor(null, draw =>
            {
                var em = draw.EditorModule;
                var load = (LoadAction)em.GetAction(typeof(LoadAction));
                load.LoadThisFile(new CALSARIX.Draw.Editor.EditorControl.actions.FileLocation(file, load.Provider));
                em.GenericTool = em.GetTool(typeof(ChainTool));
                Action chain = () =>
                {
                    EditorTests.Mouse(em.DrawingPanel, "OnMouseDown", 100, 100);
                    for (int i = 1; i <= 6; i++) EditorTests.Mouse(em.DrawingPanel, "OnMouseMove", 100 + 15 * i, 100);
                    EditorTests.Mouse(em.DrawingPanel, "OnMouseUp", 190, 100);
                };
                chain();
                em.GetAction(typeof(NewStructureAction)).ActionPerformed(null, EventArgs.Empty);
                title = draw.Text;
                chain();
                drawn = em.Molecule.AtomCount;
            });
            Assert.DoesNotContain("[modified]", title);
            Assert.DoesNotContain("undotests-filenew", title);
            Assert.True(drawn > 0);
        }

        // The Renditor's editor, opened again after File > Open and File > Done, edits the Renditor's structure as a fresh
        // document: the title keeps no name of the file opened before, so File > Save asks for one rather than writing over it.
        [Fact]
        public void ReopenedRenditorEditorKeepsNoNameOfTheFileOpenedBefore()
        {
            string title = null, file = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "undotests-reopen.mol");
            System.IO.File.WriteAllText(file, EditorTests.Ethane);
            EditorTests.InRenditorEditor(null, draw =>
            {
                var load = (LoadAction)draw.EditorModule.GetAction(typeof(LoadAction));
                load.LoadThisFile(new CALSARIX.Draw.Editor.EditorControl.actions.FileLocation(file, load.Provider));
            }, (renditor, returned) =>
            {
                renditor.FireEditor();
                var draw = (CALSARIX.Draw.Editor.DrawApp)renditor.GetType().GetField("_draw", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(renditor);
                title = (string)draw.Invoke((Func<string>)(() => draw.Text));
            });
            Assert.Contains("Unnamed", title);
        }

        // A drag with the Move tool released with Ctrl held (Ctrl skips fusion) ends like any drag: undo takes it back, and
        // the tool moves the next atom dragged (the drag's undo block was left open, so undo passed it by, and the tool kept
        // its drag state).
        [Fact]
        public void ACtrlReleasedDragIsUndoneAndTheMoveToolMovesAgain()
        {
            double start = 0, undone = 0, movedAgain = 0;
            EditorTests.InRenditorEditor(EditorTests.Ethane, draw =>
            {
                var em = draw.EditorModule;
                em.GenericTool = em.GetTool(typeof(TranslateObjectTool));
                Atom atom = (Atom)em.Molecule.Atoms[0];
                var keys = (byte[])typeof(System.Windows.Forms.Control).Assembly.GetType("System.Windows.Forms.X11Keyboard")
                    .GetField("key_state_table", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance)
                    .GetValue(typeof(System.Windows.Forms.Control).Assembly.GetType("System.Windows.Forms.XplatUIX11")
                    .GetField("Keyboard", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static).GetValue(null));
                Action<byte> drag = ctrl =>
                {
                    int x = (int)em.Renderer.screenx(atom.Xyz.x), y = (int)em.Renderer.screeny(atom.Xyz.y);
                    keys[0x11] = ctrl; // VK_CONTROL held or not
                    EditorTests.Mouse(em.DrawingPanel, "OnMouseMove", x, y);
                    EditorTests.Mouse(em.DrawingPanel, "OnMouseDown", x, y);
                    for (int i = 1; i <= 4; i++) EditorTests.Mouse(em.DrawingPanel, "OnMouseMove", x + 10 * i, y);
                    EditorTests.Mouse(em.DrawingPanel, "OnMouseUp", x + 40, y);
                    keys[0x11] = 0;
                };
                start = atom.Xyz.x;
                drag(0x80);
                em.GetAction(typeof(UndoAction)).ActionPerformed(null, EventArgs.Empty);
                undone = atom.Xyz.x;
                drag(0);
                movedAgain = atom.Xyz.x;
            });
            Assert.Equal(start, undone, 3);
            Assert.True(movedAgain > undone + 1, undone + " " + movedAgain);
        }
    }
}
