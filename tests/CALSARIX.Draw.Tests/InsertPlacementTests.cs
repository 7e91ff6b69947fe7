using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Reflection;
using CALSARIX.Draw.Chemistry;
using CALSARIX.Draw.Chemistry.IO;
using CALSARIX.Draw.Modules.Editor;
using CALSARIX.Draw.Modules.Editor.Actions;
using Xunit;

namespace CALSARIX.Draw.Tests
{
    // Structures inserted one after another (as the resolver dialog's Insert does) land each clear of the others, the first in view.
    public class InsertPlacementTests
    {
        [Fact]
        public void InsertedStructuresLandInViewWithoutOverlapping()
        {
            var boxes = new List<RectangleF>();
            RectangleF view = RectangleF.Empty;
            EditorTests.InShownDrawApp(app =>
            {
                EditorModule em = app.EditorModule;
                var action = em.GetAction(typeof(StructureResolverAction));
                MethodInfo resolve = action.GetType().GetMethod("Resolve", BindingFlags.NonPublic | BindingFlags.Instance);
                var r = em.Renderer;
                view = new RectangleF((float)(r.XOriginObj - r.WidthObj / 2), (float)(r.YOriginObj - r.HeightObj / 2), (float)r.WidthObj, (float)r.HeightObj);
                int before = 0;
                foreach (string smiles in new[] { "c1ccccc1", "CCO", "CCC" })
                {
                    Molecule mol = new MoleculeIO().ReadMoleculeFromSmilesString(smiles);
                    Fragment.PerceiveFragments(mol);
                    mol.ScaleModeBondLengthTo(r.prefs.StandardBondLength);
                    resolve.Invoke(action, new object[] { smiles, "", mol });
                    var atoms = em.Molecule.Atoms.Cast<Atom>().Skip(before).ToArray();
                    before += atoms.Length;
                    float x = (float)atoms.Min(a => a.Xyz.x), y = (float)atoms.Min(a => a.Xyz.y);
                    boxes.Add(new RectangleF(x, y, (float)atoms.Max(a => a.Xyz.x) - x, (float)atoms.Max(a => a.Xyz.y) - y));
                }
            });
            Assert.True(view.Contains(boxes[0]));
            Assert.False(boxes[0].IntersectsWith(boxes[1]) || boxes[0].IntersectsWith(boxes[2]) || boxes[1].IntersectsWith(boxes[2]));
        }
    }
}
