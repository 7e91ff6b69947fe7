using CALSARIX.Draw.Chemistry;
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
        }
    }
}
