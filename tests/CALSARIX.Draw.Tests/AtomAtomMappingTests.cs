using System.Collections;
using System.Windows.Forms;
using CALSARIX.Draw.Chemistry;
using CALSARIX.Draw.Modules.Editor;
using CALSARIX.Draw.Modules.Editor.Tools;
using Xunit;

namespace CALSARIX.Draw.Tests
{
    // Reactions > Atom-Atom Map: a drag from a reactant atom, released over a product atom, gives both one map number.
    public class AtomAtomMappingTests
    {
        // ethanol -> ethanol, laid out side by side as the rxnfile is read
        const string Rxn = "$RXN\n\n  test\n\n  1  1\n$MOL\n" + FacadeScriptTests.Ethanol + "$MOL\n" + FacadeScriptTests.Ethanol;

        [Fact]
        public void DragFromAReactantAtomToAProductAtomMapsBoth()
        {
            int reactant = 0, product = 0;
            EditorTests.InRenditorEditor(Rxn, draw =>
            {
                EditorModule em = draw.EditorModule;
                em.GenericTool = em.GetTool(typeof(AtomAtomMappingTool));
                ArrayList atoms = em.Molecule.Atoms;
                Atom from = (Atom)atoms[2], to = (Atom)atoms[5];
                int x0 = (int)em.Renderer.screenx(from.Xyz.x), y0 = (int)em.Renderer.screeny(from.Xyz.y);
                int x1 = (int)em.Renderer.screenx(to.Xyz.x), y1 = (int)em.Renderer.screeny(to.Xyz.y);
                Control canvas = em.DrawingPanel;
                EditorTests.Mouse(canvas, "OnMouseDown", x0, y0);
                for (int i = 1; i <= 6; i++) EditorTests.Mouse(canvas, "OnMouseMove", x0 + (x1 - x0) * i / 6, y0 + (y1 - y0) * i / 6);
                EditorTests.Mouse(canvas, "OnMouseUp", x1, y1);
                reactant = from.AtomAtomMappingNumber;
                product = to.AtomAtomMappingNumber;
            });
            Assert.NotEqual(0, reactant);
            Assert.Equal(reactant, product);
        }
    }
}
