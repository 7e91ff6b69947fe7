using System;
using System.Drawing;
using System.Globalization;
using System.Windows.Forms;
using CALSARIX.Draw.Renderer.Preferences;
using CALSARIX.Draw.Renderer.Preferences.TypeEditors;

namespace CALSARIX.Draw.Modules.Editor.Dialogs
{
	/// <summary>
	/// One-line text entry with a prompt: TextValue is the text, LabelText the prompt and
	/// MaxInput the longest text accepted.
	/// </summary>
	public class TextDialog : Form
	{
		protected Label promptLabel;
		protected TextBox valueTextBox;

		public TextDialog(Form owner, string title)
		{
			promptLabel = new Label { Text = "Enter a name:", Location = new Point(12, 12), Size = new Size(396, 20) };
			valueTextBox = new TextBox { Location = new Point(12, 36), Size = new Size(396, 22) };
			Controls.Add(promptLabel);
			Controls.Add(valueTextBox);
			DialogStyle.Apply(this, owner, title, 420, 106);
			DialogStyle.AddOkCancel(this);
			Shown += delegate { valueTextBox.SelectAll(); valueTextBox.Focus(); };
		}

		public string TextValue
		{
			get { return valueTextBox.Text.Trim(); }
			set { valueTextBox.Text = value ?? string.Empty; }
		}

		public string LabelText
		{
			get { return promptLabel.Text; }
			set { promptLabel.Text = value; }
		}

		public int MaxInput
		{
			get { return valueTextBox.MaxLength; }
			set { valueTextBox.MaxLength = value; }
		}
	}

	/// <summary>Entry of an atom's value text (the atom's "Value" property).</summary>
	public class AtomValueDialog : TextDialog
	{
		public AtomValueDialog(Form owner, string title) : base(owner, title)
		{
			LabelText = "Atom value:";
		}

		public string ValueText
		{
			get { return valueTextBox.Text; }
			set { valueTextBox.Text = value ?? string.Empty; }
		}
	}

	/// <summary>Entry of an InChI string to insert as a structure.</summary>
	public class InChIStringEntryDialog : TextDialog
	{
		public InChIStringEntryDialog() : base(null, "Insert InChI String")
		{
			LabelText = "Enter InChI String (InChI=...)";
			valueTextBox.MaxLength = 0;
		}
	}

	/// <summary>New base name for the file of a tab; the extension is kept by the caller.</summary>
	public class RenameTabDialogBox : TextDialog
	{
		public RenameTabDialogBox() : base(null, "Rename")
		{
			LabelText = "New file name:";
		}

		public string CurrentFilename
		{
			get { return valueTextBox.Text; }
			set { valueTextBox.Text = value ?? string.Empty; }
		}

		public string Filename
		{
			get { return valueTextBox.Text; }
		}
	}

	/// <summary>
	/// Rename of an abbreviation whose structure was changed: OK renames, Cancel leaves it.
	/// </summary>
	public class RenameAbbreviationDialog : TextDialog
	{
		public RenameAbbreviationDialog(Form owner, string title) : base(owner, title)
		{
			LabelText = "The structure of this abbreviation was changed. New name:";
			valueTextBox.MaxLength = 68;
		}

		public string AbbreviationName
		{
			get { return TextValue; }
			set { TextValue = value; }
		}
	}

	/// <summary>
	/// Like RenameAbbreviationDialog, with a third choice: "Rename" answers Yes, "Remove
	/// Abbreviation" answers OK, Cancel leaves the abbreviation unchanged.
	/// </summary>
	public class RenameAbbreviationDialog2 : RenameAbbreviationDialog
	{
		public RenameAbbreviationDialog2(Form owner, string title) : base(owner, title)
		{
			foreach (Control c in Controls)
			{
				Button b = c as Button;
				if (b != null && b.DialogResult == DialogResult.OK)
				{
					b.Text = "Rename";
					b.DialogResult = DialogResult.Yes;
				}
			}
			DialogStyle.AddButton(this, "Remove Abbreviation", DialogResult.OK, 12, ClientSize.Height - 36).Width = 150;
		}
	}

	/// <summary>
	/// Bond length entry: a number and a unit. BondLength is null when the text is not a number;
	/// a length whose number is negative infinity (mixed lengths) shows an empty box.
	/// </summary>
	public class BondLengthDialog : Form
	{
		private TextBox numberTextBox;
		private ComboBox unitComboBox;

		public BondLengthDialog(Form owner, string title)
		{
			Controls.Add(new Label { Text = "Bond length:", Location = new Point(12, 15), AutoSize = true });
			numberTextBox = new TextBox { Location = new Point(110, 12), Size = new Size(100, 22) };
			unitComboBox = new ComboBox { DropDownStyle = ComboBoxStyle.DropDownList, Location = new Point(220, 12), Size = new Size(90, 22) };
			foreach (Units u in Enum.GetValues(typeof(Units))) if ((int)u >= 0) unitComboBox.Items.Add(u);
			unitComboBox.SelectedIndex = 0;
			Controls.Add(numberTextBox);
			Controls.Add(unitComboBox);
			DialogStyle.Apply(this, owner, title, 320, 84);
			DialogStyle.AddOkCancel(this);
		}

		public NumberUnit BondLength
		{
			get
			{
				double d;
				if (!double.TryParse(numberTextBox.Text, NumberStyles.Float, CultureInfo.CurrentCulture, out d) || d <= 0)
					return null;
				return new NumberUnit(d, (Units)unitComboBox.SelectedItem);
			}
			set
			{
				if (value == null) { numberTextBox.Text = string.Empty; return; }
				if (unitComboBox.Items.Contains(value.Unit)) unitComboBox.SelectedItem = value.Unit;
				numberTextBox.Text = double.IsInfinity(value.Number) ? string.Empty : Math.Round(value.Number, 4).ToString(CultureInfo.CurrentCulture);
			}
		}
	}
}
