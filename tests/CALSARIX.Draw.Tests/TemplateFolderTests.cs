using System.IO;
using CALSARIX.Draw.Modules.Editor.Tools;
using Xunit;

namespace CALSARIX.Draw.Tests
{
    // Issue 23: deploying the templates copies the install folder's Rings into the user's template folder as Rings.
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
    }
}
