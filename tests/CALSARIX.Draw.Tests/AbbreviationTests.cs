using System.Collections;
using CALSARIX.Draw.Chemistry;
using CALSARIX.Draw.Utils.Abbreviations;
using Xunit;

namespace CALSARIX.Draw.Tests
{
    // %MDLDRAW%/std_abbrev_defs.xml (shipped beside CALSARIX.Draw.dll) -> Sgroup.StandardAbbreviations -> molfile template -> expand.
    public class AbbreviationTests
    {
        [Fact]
        public void StandardAlanineTemplateLoadsAndExpands()
        {
            Abbreviation ala = Sgroup.GetAbbreviationWithOneLetterDisplayName("A", Sgroup.CLASS_AMINOACID, false, null);
            Assert.Equal("Ala", ala.DisplayName);
            Molecule mol = (Molecule)ala.MolFileContent.Clone(); // the expand below must not change the shared template
            Sgroup residue = null;
            foreach (Sgroup sg in mol.GetChildrenOfType(Sgroup.OTYPE))
                if (sg.SuperatomClass == Sgroup.CLASS_AMINOACID) residue = sg;
            // Text follows the sequence editor's display mode (it writes "A" into the shared template); DisplayName is the residue's name.
            Assert.Equal("Ala", residue.DisplayName);
            Assert.Equal(2, residue.GetChildrenOfType(AttachmentPointSgroup.OTYPE).Count);

            Atom inside = (Atom)residue.Atoms[1];
            Assert.False(residue.ExpandedFlag);
            Assert.True(Sgroup.ObjectInContractedAbbrev(inside));
            residue.ExpandedFlag = true;
            residue.RepositionStructureOnExpandContract(true, 1.0);
            Assert.False(Sgroup.ObjectInContractedAbbrev(inside));
        }
    }
}
