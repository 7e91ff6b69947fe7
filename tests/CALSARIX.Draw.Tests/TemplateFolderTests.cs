using System.IO;
using CALSARIX.Draw.Modules.Editor.Tools;
using Xunit;

namespace CALSARIX.Draw.Tests
{
    // Deploying the templates copies the install folder's Rings into the user's template folder as Rings.
    public class TemplateFolderTests
    {
        [Fact]
        public void TemplatesCopyKeepsTheirRingsFolder()
        {
            string root = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName()), from = Path.Combine(root, "from"), to = Path.Combine(root, "to") + Path.DirectorySeparatorChar;
            Directory.CreateDirectory(Path.Combine(from, "Rings"));
            File.WriteAllText(Path.Combine(from, "Rings", "Benzene.mol"), "");
            TemplateSelector.copyDir(from, to, true);
            bool copied = File.Exists(Path.Combine(to, "Rings", "Benzene.mol"));
            Directory.Delete(root, true);
            Assert.True(copied);
        }

        // A folder move (cut and paste) deletes the source only when the copy succeeded: a subfolder that cannot be copied
        // (here a file of that name stands in the way) must fail the copy, or the cut deletes the only copy of its templates.
        [Fact]
        public void FolderCopyFailsWhenASubfolderCannotBeCopied()
        {
            string root = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName()), from = Path.Combine(root, "from"), to = Path.Combine(root, "to");
            Directory.CreateDirectory(Path.Combine(from, "Rings"));
            File.WriteAllText(Path.Combine(from, "Rings", "Benzene.mol"), "");
            Directory.CreateDirectory(to);
            File.WriteAllText(Path.Combine(to, "Rings"), "");
            TemplateSelector.FileManageStatus status = TemplateSelector.copyDir(from, to, true);
            Directory.Delete(root, true);
            Assert.NotEqual(TemplateSelector.FileManageStatus.Success, status);
        }

        // Find Next in the template browser's folder tree after a search of the template sets (as a toolbar lookup makes)
        // goes on in the folder tree instead of failing on the set tree's node.
        [Fact]
        public void FindNextInTheFolderTreeFollowsASearchOfTheTemplateSets()
        {
            System.Windows.Forms.ListViewItem found = null, next = null;
            EditorTests.InShownDrawApp(app =>
            {
                TemplateStore store = app.EditorModule.TemplateStore;
                found = store.FindNodeInToolbar("Benzene", false, false);
                next = store.FindNextNodeInTree(false, false);
            });
            Assert.NotNull(found);
            Assert.Equal("Benzene", next.Text);
        }
    }
}
