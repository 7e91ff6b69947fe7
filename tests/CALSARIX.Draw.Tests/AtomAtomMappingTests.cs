using System;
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

        // Reactions > Delete Atom-Atom Map: a lasso drawn round the reactant, then taken back round its O atom, leaves
        // that atom out, so the release clears the map numbers of the carbons only.
        [Fact]
        public void DeleteLassoTakenBackOffAnAtomKeepsThatAtomsMap()
        {
            int carbon = -1, oxygen = -1;
            EditorTests.InRenditorEditor(Rxn, draw =>
            {
                EditorModule em = draw.EditorModule;
                ArrayList atoms = em.Molecule.Atoms;
                ((Atom)atoms[0]).AtomAtomMappingNumber = ((Atom)atoms[3]).AtomAtomMappingNumber = 1;
                ((Atom)atoms[2]).AtomAtomMappingNumber = ((Atom)atoms[5]).AtomAtomMappingNumber = 2;
                em.GenericTool = em.GetTool(typeof(DeleteAtomAtomMappingTool));
                int[] x = new int[3], y = new int[3];
                for (int i = 0; i < 3; i++) { x[i] = (int)em.Renderer.screenx(((Atom)atoms[i]).Xyz.x); y[i] = (int)em.Renderer.screeny(((Atom)atoms[i]).Xyz.y); }
                int l = x[0] - 15, r = x[2] + 15, c = (x[1] + x[2]) / 2, t = Math.Min(y[0], y[1]) - 15, b = Math.Max(y[0], y[1]) + 15;
                Control canvas = em.DrawingPanel;
                // round all three atoms, then once more round the part right of c: the O is inside twice, so outside
                EditorTests.Mouse(canvas, "OnMouseDown", l, b);
                foreach (var p in new[] { (l, t), (r, t), (r, b), (c, b), (c, t), (r, t), (r, b), (c, b) })
                    EditorTests.Mouse(canvas, "OnMouseMove", p.Item1, p.Item2);
                EditorTests.Mouse(canvas, "OnMouseUp", c, b);
                carbon = ((Atom)atoms[0]).AtomAtomMappingNumber;
                oxygen = ((Atom)atoms[2]).AtomAtomMappingNumber;
            });
            Assert.Equal(0, carbon);
            Assert.Equal(2, oxygen);
        }
    }
}
