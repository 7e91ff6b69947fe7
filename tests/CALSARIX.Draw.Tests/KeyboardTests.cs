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

        // Types text with the pointer over the first atom, handed on as the message loop does.
        static void TypeOverFirstAtom(EditorModule em, string text)
        {
            Control canvas = em.DrawingPanel;
            var box = em.Renderer.CanvasObjects.Cast<CanvasObject>().First(o => o.BBox != null && o.GetRenderedAtom() == em.Molecule.Atoms[0]).BBox;
            typeof(Control).GetMethod("OnMouseMove", Any).Invoke(canvas, new object[] { new MouseEventArgs(MouseButtons.None, 0, (int)em.Renderer.screenx(box.Center.x), (int)em.Renderer.screeny(box.Center.y), 0) });
            foreach (char c in text)
            {
                Message m = Message.Create(canvas.Handle, 0x102, (IntPtr)c, IntPtr.Zero); // WM_CHAR
                if (!canvas.PreProcessMessage(ref m)) typeof(Control).GetMethod("OnKeyPress", Any).Invoke(canvas, new object[] { new KeyPressEventArgs(c) });
            }
        }

        // A letter typed with the pointer over an atom relabels the atom; no menu takes it as a mnemonic.
        [Fact]
        public void LetterTypedOverAnAtomRelabelsItInsteadOfOpeningAMenu()
        {
            string label = null;
            EditorTests.InRenditorEditor(EditorTests.Ethane, draw =>
            {
                TypeOverFirstAtom(draw.EditorModule, "O");
                label = ((Atom)draw.EditorModule.Molecule.Atoms[0]).Name;
            });
            Assert.Equal("O", label);
        }

        // "Ph" typed over an atom -> KeyboardTool -> TemplateStore.FindTemplateInTree -> the shipped abbreviation
        // template: six ring atoms under an SUP group labelled Ph.
        [Fact]
        public void PhTypedOverAnAtomGivesThePhenylAbbreviation()
        {
            string molfile = null;
            EditorTests.InRenditorEditor(EditorTests.Ethane, draw => TypeOverFirstAtom(draw.EditorModule, "Ph"),
                (renditor, validated) => molfile = renditor.MolfileString);
            Assert.Contains("M  STY  1   1 SUP", molfile);
            Assert.Contains("M  SMT   1 Ph", molfile);
        }

        // Right arrow with the two bonds of C-C-O selected (no atoms): every atom moves by the same step, the middle
        // atom both bonds share too.
        [Fact]
        public void ArrowKeyMovesAnAtomSharedByTwoSelectedBondsOnce()
        {
            double[] shift = null;
            EditorTests.InRenditorEditor(FacadeScriptTests.Ethanol, draw =>
            {
                EditorModule em = draw.EditorModule;
                var atoms = em.Molecule.Atoms.Cast<Atom>().ToArray();
                double[] before = atoms.Select(a => a.Xyz.x).ToArray();
                foreach (Bond b in em.Molecule.Bonds) em.SelectObject(b);
                Assert.True(em.MoveWithArrowKey(new KeyEventArgs(Keys.Right), em.Renderer));
                shift = atoms.Select((a, i) => Math.Round(a.Xyz.x - before[i], 6)).ToArray();
            });
            Assert.True(shift[0] > 0);
            Assert.Equal(new[] { shift[0], shift[0], shift[0] }, shift);
        }
    }
}
