// Dialog1: the VB form of the add-in example that was never translated (written here from its caller,
// DemoTool.ToolInvoked): a dialog showing text in a multiline box, closed with OK.
using System.Drawing;
using System.Windows.Forms;

namespace AddInToolExample_VB.Net
{
    internal class Dialog1 : Form
    {
        public TextBox TextBox1 = new TextBox { Multiline = true, ReadOnly = true, ScrollBars = ScrollBars.Both, WordWrap = false, Dock = DockStyle.Fill, Font = new Font(FontFamily.GenericMonospace, 9f) };

        public Dialog1()
        {
            Button ok = new Button { Text = "OK", DialogResult = DialogResult.OK, Dock = DockStyle.Bottom };
            Text = "Dialog1";
            ClientSize = new Size(480, 360);
            StartPosition = FormStartPosition.CenterParent;
            Controls.Add(TextBox1);
            Controls.Add(ok);
            AcceptButton = ok;
            CancelButton = ok;
        }
    }
}
