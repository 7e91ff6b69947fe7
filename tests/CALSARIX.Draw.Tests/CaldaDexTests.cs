using CALSARIX.Draw.Chemistry;
using CALSARIX.Draw.Chemistry.IO;
using Xunit;

namespace CALSARIX.Draw.Tests
{
    // Through CaldaDexAPIIO/SmilesIO -> CaldaDexAPIHelper -> CytaTor -> libppchemapi.so (stubs/ppchemapi over Open Babel).
    public class CaldaDexTests
    {
        const string Alanine = "C[C@H](N)C(=O)O";

        [Fact]
        public void SmilesToMolfileAndBack()
        {
            string molfile = SmilesIO.SmilesToMolfileString(Alanine);
            Assert.Contains("M  END", molfile);
            string smiles = SmilesIO.MolfileStringToSmiles(molfile);
            Assert.Equal("C[C@@H](C(=O)O)N", smiles);   // the same L-alanine, written canonically
            Molecule mol = SmilesIO.SmilesToMolecule(smiles);
            Assert.Equal(smiles, SmilesIO.MoleculeToSmiles(mol));
        }

        [Fact]
        public void InChIOfAMolecule()
        {
            Molecule mol = CaldaDexAPIIO.SMILESToMolecule(Alanine);
            Assert.Equal("InChI=1S/C3H7NO2/c1-2(4)3(5)6/h2H,4H2,1H3,(H,5,6)/t2-/m0/s1", CaldaDexAPIIO.MoleculeToInChIString(mol, false));
            Assert.Equal("QNAYBMKLOCPYGJ-REOHCLBHSA-N", CaldaDexAPIIO.MoleculeToInChIKey(mol));
            Assert.Equal("C[C@@H](C(=O)O)N", CaldaDexAPIIO.MoleculeToSMILES(CaldaDexAPIIO.InChIStringToMolecule(CaldaDexAPIIO.MoleculeToInChIString(mol, false))));
        }

        [Fact]
        public void FormulaAndWeight()
        {
            string molfile = CaldaDexAPIIO.SMILESToMolfileString(Alanine);
            string formula, weight;
            Assert.True(CaldaDexAPIIO.GetMolecularFormula(molfile, out formula));
            Assert.Equal("C3 H7 N O2", formula);
            Assert.True(CaldaDexAPIIO.GetMolecularWeight(molfile, 2, out weight));
            Assert.Equal("89.09", weight);
        }

        [Fact]
        public void IdenticalStructureByNEMAKey()
        {
            Molecule mol = CaldaDexAPIIO.SMILESToMolecule(Alanine);
            Assert.True(Molecule.IsIdenticalStructure(mol, CaldaDexAPIIO.SMILESToMolecule("N[C@@H](C)C(O)=O")));   // L-alanine, other atom order
            Assert.False(Molecule.IsIdenticalStructure(mol, CaldaDexAPIIO.SMILESToMolecule("N[C@H](C)C(O)=O")));   // D-alanine
            Assert.False(Molecule.IsIdenticalStructure(mol, CaldaDexAPIIO.SMILESToMolecule("CC(O)C(=O)O")));
        }

        [Fact]
        public void MolecularComposition()
        {
            string composition;
            Assert.True(CaldaDexAPIIO.GetMolecularComposition(CaldaDexAPIIO.SMILESToMolfileString(Alanine), out composition));
            Assert.Equal("C:0.4044;H:0.0792;N:0.1572;O:0.3592", composition);   // mass fractions of C3H7NO2
        }
    }
}
