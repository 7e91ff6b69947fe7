using System.Linq;
using System.Windows.Forms;
using CALSARIX.Draw.Chemistry;
using Xunit;

namespace CALSARIX.Draw.Tests
{
    // Edit > Paste As > Structure with a SMILES on the clipboard inserts the structure.
    public class PasteAsTests
    {
        [Fact]
        public void PasteAsStructureOfASmilesInsertsTheStructure()
        {
            string caption = null;
            int atoms = -1;
            EditorTests.InShownDrawApp(app =>
            {
                Clipboard.SetText("CCO");
                ToolStripMenuItem edit = app.MainMenuStrip.Items.OfType<ToolStripMenuItem>().First(i => i.Text.Replace("&", "") == "Edit");
                edit.ShowDropDown();   // works out the clipboard's format for the caption
                ToolStripMenuItem pasteAs = edit.DropDownItems.OfType<ToolStripMenuItem>().First(i => i.DropDownItems.OfType<ToolStripItem>().Any(s => s.Text == "Structure"));
                caption = pasteAs.Text.Replace("&", "");
                pasteAs.ShowDropDown();
                pasteAs.DropDownItems.OfType<ToolStripItem>().First(s => s.Text == "Structure").PerformClick();
                edit.HideDropDown();
                atoms = app.EditorModule.Molecule.GetChildrenOfType(Atom.OTYPE)?.Count ?? 0;
            });
            Assert.Equal("Paste SMILES As", caption);
            Assert.Equal(3, atoms);
        }
    }
}
