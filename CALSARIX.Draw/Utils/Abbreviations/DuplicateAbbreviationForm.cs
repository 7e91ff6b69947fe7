using System.Drawing;
using System.Windows.Forms;

namespace CALSARIX.Draw.Utils.Abbreviations
{
	/// <summary>Tells the user that an abbreviation name is already defined and was not added again.</summary>
	public class DuplicateAbbreviationForm : Form
	{
		private readonly Label message = new Label { AutoSize = true, Location = new Point(12, 12) };

		public DuplicateAbbreviationForm()
		{
			Text = "Duplicate abbreviation";
			FormBorderStyle = FormBorderStyle.FixedDialog;
			StartPosition = FormStartPosition.CenterParent;
			MinimizeBox = MaximizeBox = ShowInTaskbar = false;
			ClientSize = new Size(360, 80);
			Button ok = new Button { Text = "OK", DialogResult = DialogResult.OK, Location = new Point(272, 45) };
			AcceptButton = ok;
			Controls.Add(message);
			Controls.Add(ok);
		}

		/// <summary>The name that is defined twice.</summary>
		public string DuplicateName
		{
			get { return duplicateName; }
			set { duplicateName = value; message.Text = "The abbreviation \"" + value + "\" is already defined; the new definition is not used."; }
		}
		private string duplicateName;
	}
}
