/*
 * Runs the valence check on a drawing with a five-valent carbon and checks both what the canvas
 * shows and what the dialog's OK button does. Each test opens the PropertiesDialog through
 * ModalDialogTests.WithDialog, records its result inside the callback, and sends Escape to the
 * dialog's non-public key_Down handler. The assertions run only after the editor helper returns.
 */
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
        /// <summary>
        /// Covers both public and non-public instance members, so GetMethod finds key_Down whatever
        /// its access.
        /// </summary>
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
                    // This is read while the dialog is still open. A match needs a rectangle whose
                    // atom has five bonds and whose fill is the highlight colour from the
                    // preferences.
                    lit = em.Renderer.CanvasObjects.OfType<CanvasRectangle>().Any(o => (o.RenderedObject as Atom)?.BondCount == 5 && o.FillColor == em.Renderer.Preferences.HighlightColor);
                    typeof(PropertiesDialog).GetMethod("key_Down", Any).Invoke(d, new object[] { d, new KeyEventArgs(Keys.Escape) });
                });
            });
            Assert.True(lit);
        }

        // Chemistry > Check Valence: the OK button of its dialog hides the dialog and gives the editor back.
        [Fact]
        public void CheckValenceOkHidesTheDialog()
        {
            bool hidden = false, enabled = false;
            EditorTests.InRenditorEditor(ChemistryJobTests.FiveValentCarbon(), draw =>
            {
                ModalDialogTests.WithDialog<PropertiesDialog>(draw.EditorModule, typeof(ValenceCheckAction), d =>
                {
                    d.Controls.OfType<Button>().First(b => b.Text == "OK").PerformClick();
                    hidden = !d.Visible;
                    // Escape is sent only if OK left the dialog visible.
                    if (!hidden)
                        typeof(PropertiesDialog).GetMethod("key_Down", Any).Invoke(d, new object[] { d, new KeyEventArgs(Keys.Escape) });
                });
                // This is read after WithDialog returns, so it shows the editor's state once the
                // dialog is done.
                enabled = draw.Enabled;
            });
            Assert.True(hidden);
            Assert.True(enabled);
        }
    }
}
