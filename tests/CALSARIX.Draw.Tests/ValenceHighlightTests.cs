using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using CALSARIX.Draw.Chemistry;
using CALSARIX.Draw.Gui;
using CALSARIX.Draw.Modules.Editor;
using CALSARIX.Draw.Modules.Editor.Actions.Calcs;
using CALSARIX.Draw.Rendering;
using Xunit;

namespace CALSARIX.Draw.Tests
{
    public class ValenceHighlightTests
    {
        const BindingFlags Any = BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Instance;

        // Chemistry > Check Valence: while its dialog shows, the canvas draws the five-valent carbon highlighted (a dot).
        [Fact]
        public void CheckValenceDrawsTheExceededAtomHighlighted()
        {
            bool lit = false;
            EditorTests.InRenditorEditor(ChemistryJobTests.FiveValentCarbon(), draw =>
            {
                EditorModule em = draw.EditorModule;
                ModalDialogTests.WithDialog<PropertiesDialog>(em, typeof(ValenceCheckAction), d =>
                {
                    lit = em.Renderer.CanvasObjects.OfType<CanvasRectangle>().Any(o => (o.RenderedObject as Atom)?.BondCount == 5 && o.FillColor == em.Renderer.Preferences.HighlightColor);
                    typeof(PropertiesDialog).GetMethod("key_Down", Any).Invoke(d, new object[] { d, new KeyEventArgs(Keys.Escape) });
                });
            });
            Assert.True(lit);
        }
    }
}
