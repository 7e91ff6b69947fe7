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

        // Abbreviation Bond from a Cys to a second Cys standing up and to the right of it: the pair of the first one's
        // Br, pointing at the second, with the second's Al (rank 2) is kept over their Cx pair, met later, which points neither way.
        [Fact]
        public void AbbreviationBondKeepsTheBetterAttachmentPair()
        {
            System.Func<Sgroup> cys = () => ((Molecule)Sgroup.GetAbbreviationWithOneLetterDisplayName("C", Sgroup.CLASS_AMINOACID, false, null).MolFileContent.Clone()).GetMainAbbrev();
            Sgroup picked = cys(), near = cys();
            foreach (Atom a in near.Molecule.Atoms) a.Translate(1000, 900);
            var tool = new CALSARIX.Draw.Modules.Editor.Tools.AbbreviationBondTool(null, null);
            var flags = System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance;
            typeof(CALSARIX.Draw.Modules.Editor.Tools.AbbreviationBondTool).GetMethod("SetBestAttachmentPointsBetweenAbbrevs", flags, null, new[] { typeof(Sgroup), typeof(Sgroup) }, null).Invoke(tool, new object[] { picked, near });
            System.Func<string, AttachmentPointSgroup> chosen = name => (AttachmentPointSgroup)typeof(CALSARIX.Draw.Modules.Editor.Tools.AbbreviationBondTool).GetField(name, flags).GetValue(tool);
            Assert.Equal(AttachmentPointSgroup.LeavingGroupPolarityEnum.Right, chosen("pickedAttachGroup").LeavingGroupPolarity);
            Assert.Equal(AttachmentPointSgroup.LeavingGroupPolarityEnum.Left, chosen("nearAttachGroup").LeavingGroupPolarity);
        }
    }
}
