using System;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using CALSARIX.Draw.Chemistry;
using CALSARIX.Draw.Modules.Editor;
using CALSARIX.Draw.Rendering;
using Xunit;

namespace CALSARIX.Draw.Tests
{
    // Keys pressed on the canvas of the editor the Renditor opens, handed on as the message loop does.
    public class KeyboardTests
    {
        const BindingFlags Any = BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Instance;

        static void CmdKey(Control c, Keys keys)
            => typeof(Control).GetMethod("ProcessCmdKey", Any).Invoke(c, new object[] { Message.Create(c.Handle, 0x100, (IntPtr)(int)(keys & Keys.KeyCode), IntPtr.Zero), keys });

        // The menu shortcuts of the config XML: Ctrl+A selects all, Del deletes it, Ctrl+Z and Ctrl+Y undo and redo.
        [Fact]
        public void MenuShortcutsSelectDeleteUndoAndRedo()
        {
            int deleted = -1, undone = -1, redone = -1;
            EditorTests.InRenditorEditor(EditorTests.Ethane, draw =>
            {
                EditorModule em = draw.EditorModule;
                Control canvas = em.DrawingPanel;
                CmdKey(canvas, Keys.Control | Keys.A);
                CmdKey(canvas, Keys.Delete);
                deleted = em.Molecule.AtomCount;
                CmdKey(canvas, Keys.Control | Keys.Z);
                undone = em.Molecule.AtomCount;
                CmdKey(canvas, Keys.Control | Keys.Y);
                redone = em.Molecule.AtomCount;
            });
            Assert.Equal(0, deleted);
            Assert.Equal(2, undone);
            Assert.Equal(0, redone);
        }

        // A letter typed with the pointer over an atom relabels the atom; no menu takes it as a mnemonic.
        [Fact]
        public void LetterTypedOverAnAtomRelabelsItInsteadOfOpeningAMenu()
        {
            string label = null;
            EditorTests.InRenditorEditor(EditorTests.Ethane, draw =>
            {
                EditorModule em = draw.EditorModule;
                Control canvas = em.DrawingPanel;
                Atom atom = (Atom)em.Molecule.Atoms[0];
                var box = em.Renderer.CanvasObjects.Cast<CanvasObject>().First(o => o.BBox != null && o.GetRenderedAtom() == atom).BBox;
                typeof(Control).GetMethod("OnMouseMove", Any).Invoke(canvas, new object[] { new MouseEventArgs(MouseButtons.None, 0, (int)em.Renderer.screenx(box.Center.x), (int)em.Renderer.screeny(box.Center.y), 0) });
                Message m = Message.Create(canvas.Handle, 0x102, (IntPtr)'O', IntPtr.Zero); // WM_CHAR
                if (!canvas.PreProcessMessage(ref m)) typeof(Control).GetMethod("OnKeyPress", Any).Invoke(canvas, new object[] { new KeyPressEventArgs('O') });
                label = atom.Name;
            });
            Assert.Equal("O", label);
        }
    }
}
