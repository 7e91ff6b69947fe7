using System;
using System.Drawing;
using System.Windows.Forms;
using CALSARIX.Draw.Chemistry;
using CALSARIX.Draw.Renderer.Preferences;

namespace CALSARIX.Draw.Modules.Editor.Dialogs
{
	/// <summary>
	/// Type, name and colour of a new sequence chain. The type list is Chain.typeListUI for the
	/// sequence class; a typed type that is not in the list is a new type (AddANewChainType is
	/// the index it gets).
	/// </summary>
	public class ChainTextDialog : Form
	{
		protected ComboBox typeComboBox;
		protected TextBox nameTextBox;
		protected Panel colorPanel;
		protected CheckBox breakCheckBox;
		private ColorDialog colorDialog = new ColorDialog();
		private Color chosenColor = Color.Empty;

		public ChainTextDialog(Form owner, string sequenceClass) : this(owner, sequenceClass, "Chain", 150) { }

		protected ChainTextDialog(Form owner, string sequenceClass, string title, int height)
		{
			Chain.InitializeChainTypeLists(sequenceClass);
			Controls.Add(new Label { Text = "Type:", Location = new Point(12, 15), AutoSize = true });
			typeComboBox = new ComboBox { Location = new Point(80, 12), Size = new Size(220, 22), DropDownStyle = ComboBoxStyle.DropDown };
			Controls.Add(new Label { Text = "Name:", Location = new Point(12, 45), AutoSize = true });
			nameTextBox = new TextBox { Location = new Point(80, 42), Size = new Size(220, 22) };
			Controls.Add(new Label { Text = "Color:", Location = new Point(12, 75), AutoSize = true });
			colorPanel = new Panel { Location = new Point(80, 72), Size = new Size(60, 22), BorderStyle = BorderStyle.FixedSingle };
			breakCheckBox = new CheckBox { Text = "Break the sequence at the chain ends", Location = new Point(12, 102), AutoSize = true };
			Controls.AddRange(new Control[] { typeComboBox, nameTextBox, colorPanel, breakCheckBox });
			colorPanel.Click += delegate
			{
				colorDialog.Color = colorPanel.BackColor;
				if (colorDialog.ShowDialog(this) == DialogResult.OK) ChosenColor = colorDialog.Color;
			};
			FillTypes();
			DialogStyle.Apply(this, owner, title, 312, height);
			DialogStyle.AddOkCancel(this);
		}

		protected void FillTypes()
		{
			typeComboBox.Items.Clear();
			foreach (object t in Chain.typeListUI) typeComboBox.Items.Add(t);
			if (typeComboBox.Items.Count > 0 && typeComboBox.SelectedIndex < 0) typeComboBox.SelectedIndex = 0;
		}

		/// <summary>Colour shown in the panel; Color.Empty means none (the panel then shows the form colour).</summary>
		protected Color ChosenColor
		{
			get { return chosenColor; }
			set { chosenColor = value; colorPanel.BackColor = value; }
		}

		public string TypeValue
		{
			get { return typeComboBox.Text.Trim(); }
		}

		/// <summary>Index a new type gets at the end of the type lists.</summary>
		public int AddANewChainType
		{
			get { return Chain.typeListUI.Count; }
		}

		public string NameValue
		{
			get { return nameTextBox.Text; }
		}

		/// <summary>The colour as the chain stores it; empty when no colour was chosen.</summary>
		public string ColorValue
		{
			get { return chosenColor.IsEmpty ? string.Empty : DisplayPreferences._ColorToString(chosenColor); }
		}

		public bool ToBreakTheSequence
		{
			get { return breakCheckBox.Checked; }
		}
	}

	/// <summary>
	/// Edits an existing chain: type, name, colour and the start/stop positions (1-based).
	/// OK applies, "Delete Chain" answers Yes, Cancel leaves the chain.
	/// </summary>
	public class ChainEditDialog : ChainTextDialog
	{
		private NumericUpDown startNumeric;
		private NumericUpDown stopNumeric;

		public ChainEditDialog(Form owner, string sequenceClass) : base(owner, sequenceClass, "Edit Chain", 180)
		{
			breakCheckBox.Visible = false;
			Controls.Add(new Label { Text = "From:", Location = new Point(12, 105), AutoSize = true });
			startNumeric = new NumericUpDown { Location = new Point(80, 102), Size = new Size(70, 22), Minimum = 1 };
			Controls.Add(new Label { Text = "To:", Location = new Point(165, 105), AutoSize = true });
			stopNumeric = new NumericUpDown { Location = new Point(200, 102), Size = new Size(70, 22), Minimum = 1 };
			Controls.Add(startNumeric);
			Controls.Add(stopNumeric);
			DialogStyle.AddButton(this, "Delete Chain", DialogResult.Yes, 12, ClientSize.Height - 36);
		}

		/// <summary>Reloads the type list for the class of the chain's sequence.</summary>
		public void UpdateChainEditDialog(Chain chain)
		{
			string sequenceClass = Chain.SequenceClassForChainTools(chain);
			if (sequenceClass.Length > 0)
			{
				Chain.InitializeChainTypeLists(sequenceClass);
				FillTypes();
			}
		}

		/// <summary>Shows the values of the chain.</summary>
		public void UpdateChain(Chain chain)
		{
			int index = Chain.typeList.IndexOf(chain.Type);
			if (index >= 0 && index < typeComboBox.Items.Count) typeComboBox.SelectedIndex = index;
			else typeComboBox.Text = chain.Type != null && chain.Type.StartsWith(Chain.TYPE_PREFIX) ? chain.Type.Substring(Chain.TYPE_PREFIX.Length) : chain.Type;
			nameTextBox.Text = chain.Name;
			ChosenColor = string.IsNullOrEmpty(chain.Color) ? Color.Empty : DisplayPreferences._StringToColor(chain.Color);
			int count = chain.Sequence != null ? chain.Sequence.SequenceList.Count : 1;
			startNumeric.Maximum = stopNumeric.Maximum = Math.Max(1, count);
			if (chain.Sequence != null)
			{
				startNumeric.Value = Math.Max(1, Math.Min(count, chain.Sequence.SequenceList.IndexOf(chain.Start) + 1));
				stopNumeric.Value = Math.Max(1, Math.Min(count, chain.Sequence.SequenceList.IndexOf(chain.Stop) + 1));
			}
		}

		public int StartNum
		{
			get { return (int)Math.Min(startNumeric.Value, stopNumeric.Value); }
		}

		public int StopNum
		{
			get { return (int)Math.Max(startNumeric.Value, stopNumeric.Value); }
		}
	}
}
