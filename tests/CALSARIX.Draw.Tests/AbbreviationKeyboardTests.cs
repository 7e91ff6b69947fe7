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
    // Letters typed over an atom -> KeyboardTool -> TemplateStore.FindTemplateInTree -> the shipped abbreviation template.
    public class AbbreviationKeyboardTests
    {
        const BindingFlags Any = BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Instance;
        const string Ethane = "\n  test\n\n  2  1  0  0  0  0  0  0  0  0999 V2000\n"
            + "    0.0000    0.0000    0.0000 C   0  0  0  0  0  0  0  0  0  0  0  0\n"
            + "    1.2990    0.7500    0.0000 C   0  0  0  0  0  0  0  0  0  0  0  0\n"
            + "  1  2  1  0  0  0  0\nM  END\n";

        // "Ph" typed over an atom puts a phenyl abbreviation there: six ring atoms under an SUP group labelled Ph.
        [Fact]
        public void PhTypedOverAnAtomGivesThePhenylAbbreviation()
        {
            string molfile = null;
            EditorTests.InRenditorEditor(Ethane, draw =>
            {
                EditorModule em = draw.EditorModule;
                Control canvas = em.DrawingPanel;
                var box = em.Renderer.CanvasObjects.Cast<CanvasObject>().First(o => o.BBox != null && o.GetRenderedAtom() == em.Molecule.Atoms[0]).BBox;
                typeof(Control).GetMethod("OnMouseMove", Any).Invoke(canvas, new object[] { new MouseEventArgs(MouseButtons.None, 0, (int)em.Renderer.screenx(box.Center.x), (int)em.Renderer.screeny(box.Center.y), 0) });
                foreach (char c in "Ph")
                {
                    Message m = Message.Create(canvas.Handle, 0x102, (IntPtr)c, IntPtr.Zero); // WM_CHAR
                    if (!canvas.PreProcessMessage(ref m)) typeof(Control).GetMethod("OnKeyPress", Any).Invoke(canvas, new object[] { new KeyPressEventArgs(c) });
                }
            }, (renditor, validated) => molfile = renditor.MolfileString);
            Assert.Contains("M  STY  1   1 SUP", molfile);
            Assert.Contains("M  SMT   1 Ph", molfile);
        }
    }
}
