using System.Drawing;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using CALSARIX.Draw.Editor.Gui;
using Xunit;

namespace CALSARIX.Draw.Tests
{
    // A click on the arrow of a palette button below the first row opens its drop-down, and its Benzene is picked.
    public class PaletteDropDownTests
    {
        const BindingFlags Any = BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Instance;

        [Fact]
        public void ChainsAndRingsArrowOpensItsToolsAndBenzeneIsPicked()
        {
            bool opened = false;
            string picked = null;
            EditorTests.InShownDrawApp(app =>
            {
                var palette = (ToolStrip)app.Controls.Find("leftSandBarDock", true)[0].Controls[0];
                var button = (ToolStripSplitButton)palette.Items.Cast<ToolStripItem>().First(i => i.Text == "Chains and Rings");
                var arrow = new Point(button.Bounds.Right - 3, button.Bounds.Top + button.Height / 2);
                foreach (string name in new[] { "OnMouseMove", "OnMouseDown", "OnMouseUp" })
                    typeof(Control).GetMethod(name, Any).Invoke(palette, new object[] { new MouseEventArgs(MouseButtons.Left, 1, arrow.X, arrow.Y, 0) });
                opened = button.DropDown.Visible;
                button.DropDownItems.Cast<ToolStripItem>().First(i => i.Text == "Benzene").PerformClick();
                var keeper = (SandBarMultiButton)button.Tag;
                picked = keeper.GenericTool == app.EditorModule.GenericTool ? keeper.ButtonText : null;
            });
            Assert.True(opened);
            Assert.Equal("Benzene", picked);
        }
    }
}
