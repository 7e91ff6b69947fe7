using System;
using System.Drawing;
using System.Windows.Forms;
using CALSARIX.Draw.Chemistry.IO;

namespace CALSARIX.Draw.Modules.Editor.Dialogs
{
	/// <summary>
	/// Adds a name for a structure to the custom naming dictionary. The structure is the drawing
	/// in the editor (as SMILES, editable); Add hands both to the browser, which checks and stores
	/// them and closes this dialog on success.
	/// </summary>
	public class LandaTiaCustomDictionaryAddDialog : Form
	{
		public TextBox NametextBox;
		private TextBox smilesTextBox;
		private StructureResolverCustomDictionaryBrowser browser;

		public LandaTiaCustomDictionaryAddDialog(StructureResolverCustomDictionaryBrowser browser)
		{
			this.browser = browser;
			Controls.Add(new Label { Text = "Name:", Location = new Point(12, 15), AutoSize = true });
			NametextBox = new TextBox { Location = new Point(80, 12), Size = new Size(320, 22) };
			Controls.Add(new Label { Text = "SMILES:", Location = new Point(12, 45), AutoSize = true });
			smilesTextBox = new TextBox { Location = new Point(80, 42), Size = new Size(320, 22) };
			Controls.Add(NametextBox);
			Controls.Add(smilesTextBox);
			DialogStyle.Apply(this, browser, "Add to Dictionary", 412, 110);
			Button add = DialogStyle.AddButton(this, "Add", DialogResult.None, 216, 74);
			CancelButton = DialogStyle.AddButton(this, "Cancel", DialogResult.Cancel, 312, 74);
			AcceptButton = add;
			add.Enabled = false;
			EventHandler check = delegate { add.Enabled = NametextBox.Text.Trim().Length > 0 && SMILESString.Length > 0; };
			NametextBox.TextChanged += check;
			smilesTextBox.TextChanged += check;
			add.Click += delegate { this.browser.AddCallback(this); };
			((Button)CancelButton).Click += delegate { Close(); };
			CALSARIX.Draw.Interfaces.IEditor editor = browser.Editor;
			if (editor != null && editor.MoleculeHasContents)
			{
				try { smilesTextBox.Text = CaldaDexAPIIO.MolfileStringToSMILES(editor.MolfileString) ?? string.Empty; }
				catch (Exception) { }
			}
		}

		/// <summary>The structure to name, as SMILES.</summary>
		public string SMILESString
		{
			get { return smilesTextBox.Text.Trim(); }
		}
	}
}
