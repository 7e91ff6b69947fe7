using System;
using System.Collections;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using CALSARIX.Draw.Chemistry;
using CALSARIX.Draw.Gui;
using CALSARIX.Draw.Modules.Editor.Tools;

namespace CALSARIX.Draw.Modules.Editor.Dialogs
{
	/// <summary>
	/// Modeless helper shown while the end atoms of a Markush or haptic bond are clicked. OK asks
	/// the tool to accept the atoms (it may refuse and keep the box open), Cancel ends the
	/// session. numericUpDown1 sets how many such bonds are drawn (MultipleNumber).
	/// </summary>
	public class MultiEndAtomDialog : Form
	{
		public Label label1;
		public Label label2;
		public NumericUpDown numericUpDown1;
		public Button btnOK;
		public Button btnCancel;
		private MultiEndAtomTool tool;

		internal MultiEndAtomDialog(Form owner, string text, string title, DialogButtons buttons, MultiEndAtomTool tool)
		{
			this.tool = tool;
			label1 = new Label { Text = text, Location = new Point(12, 12), Size = new Size(336, 36) };
			label2 = new Label { Text = "Number of Markush bonds:", Location = new Point(12, 58), AutoSize = true };
			numericUpDown1 = new NumericUpDown { Location = new Point(200, 56), Size = new Size(60, 22), Minimum = 1, Maximum = 99, Value = 1 };
			Controls.AddRange(new Control[] { label1, label2, numericUpDown1 });
			DialogStyle.Apply(this, owner, title, 360, 126);
			btnOK = DialogStyle.AddButton(this, "OK", DialogResult.None, 164, 90);
			btnCancel = DialogStyle.AddButton(this, "&Cancel Drawing", DialogResult.None, 258, 90);
			btnOK.Click += delegate
			{
				CancelEventArgs cea = new CancelEventArgs();
				if (this.tool != null) this.tool.DialogOKButtonClicked(btnOK, cea);
				if (!cea.Cancel) Hide();
			};
			btnCancel.Click += delegate(object s, EventArgs e)
			{
				Hide();
				if (this.tool != null) this.tool.DialogCancelButtonClicked(s, e);
			};
			ControlBox = false;
		}

		public int MultipleNumber
		{
			get { return (int)numericUpDown1.Value; }
		}
	}

	/// <summary>
	/// Sets which R-group attachment point(s) an atom of a building block carries
	/// (0 none, 1 first, 2 second, 3 both). A point given to this atom is taken from the others.
	/// </summary>
	public class BuildingBlockDialog : Form
	{
		private EditorModule editor;
		private Atom atom;
		private CheckBox firstCheckBox;
		private CheckBox secondCheckBox;

		public BuildingBlockDialog(Form owner, string title, EditorModule editor)
		{
			this.editor = editor;
			firstCheckBox = new CheckBox { Text = "First attachment point", Location = new Point(12, 12), AutoSize = true };
			secondCheckBox = new CheckBox { Text = "Second attachment point", Location = new Point(12, 38), AutoSize = true };
			Controls.Add(firstCheckBox);
			Controls.Add(secondCheckBox);
			DialogStyle.Apply(this, owner, title, 240, 110);
			DialogStyle.AddOkCancel(this).Click += delegate { Apply(); };
		}

		public void Initialize(Atom picked)
		{
			atom = picked;
			int p = picked != null ? picked.RgroupAttachmentPoint : 0;
			firstCheckBox.Checked = (p & 1) != 0;
			secondCheckBox.Checked = (p & 2) != 0;
		}

		private void Apply()
		{
			if (atom == null) return;
			int p = (firstCheckBox.Checked ? 1 : 0) | (secondCheckBox.Checked ? 2 : 0);
			if (p == atom.RgroupAttachmentPoint) return;
			editor.BeginUndoBlock("attachment point");
			if (editor.Molecule.Atoms != null)
				foreach (Atom other in editor.Molecule.Atoms)
					if (other != atom && (other.RgroupAttachmentPoint & p) != 0)
						other.RgroupAttachmentPoint &= ~p;
			atom.RgroupAttachmentPoint = p;
			editor.EndUndoBlock();
		}
	}

	/// <summary>
	/// R-group logic: one row per R-group with occurrence, "rest H" and an if-then R-group.
	/// Each label's Tag holds {occurrence TextBox, rest-H ComboBox, if-then ComboBox}.
	/// </summary>
	public class RgroupLogicDialog1 : Form
	{
		private ArrayList rgLabels = new ArrayList();
		private Panel rowsPanel;

		public RgroupLogicDialog1()
		{
			Controls.Add(new Label { Text = "R-group     Occurrence          Rest H          If present, then", Location = new Point(12, 10), AutoSize = true });
			rowsPanel = new Panel { Location = new Point(12, 32), Size = new Size(396, 160), AutoScroll = true };
			Controls.Add(rowsPanel);
			DialogStyle.Apply(this, null, "R-Logic", 420, 240);
			DialogStyle.AddOkCancel(this);
		}

		public ArrayList RgLabelList
		{
			get { return rgLabels; }
		}

		/// <summary>Builds the rows from the R-groups of the molecule and their current logic.</summary>
		public void UpdateRlogicBox(Molecule mol)
		{
			rowsPanel.Controls.Clear();
			rgLabels.Clear();
			ArrayList groups = mol != null ? mol.GetChildrenOfType(Rgroup.OTYPE) : null;
			if (groups == null) return;
			ArrayList numbers = new ArrayList();
			foreach (Rgroup rg in groups) if (!numbers.Contains(rg.Number)) numbers.Add(rg.Number);
			numbers.Sort();
			int y = 0;
			foreach (int n in numbers)
			{
				Rgroup rg = mol.GetRgroup(n);
				RgroupLogicItem logic = rg != null ? rg.RgroupLogicItem : null;
				Label label = new Label { Text = "R" + n, Location = new Point(0, y + 3), Size = new Size(50, 20) };
				TextBox occurrence = new TextBox { Text = logic != null && !string.IsNullOrEmpty(logic.Occurence) ? logic.Occurence : ">0", Location = new Point(60, y), Size = new Size(90, 22) };
				ComboBox restH = new ComboBox { DropDownStyle = ComboBoxStyle.DropDownList, Location = new Point(165, y), Size = new Size(70, 22) };
				restH.Items.AddRange(new object[] { "off", "on" });
				restH.SelectedIndex = logic != null && logic.RestH != 0 ? 1 : 0;
				ComboBox ifThen = new ComboBox { DropDownStyle = ComboBoxStyle.DropDownList, Location = new Point(260, y), Size = new Size(100, 22) };
				ifThen.Items.Add("none");
				foreach (int m in numbers) if (m != n) ifThen.Items.Add("R" + m);
				int sel = logic != null && logic.IfThenRgroupNumber > 0 ? ifThen.Items.IndexOf("R" + logic.IfThenRgroupNumber) : 0;
				ifThen.SelectedIndex = Math.Max(0, sel);
				label.Tag = new ArrayList { occurrence, restH, ifThen };
				rowsPanel.Controls.AddRange(new Control[] { label, occurrence, restH, ifThen });
				rgLabels.Add(label);
				y += 28;
			}
		}
	}

	/// <summary>
	/// Floating palette of common atom types for the quick atom type tool; selectedButton is the
	/// chosen one. Hot keys typed while it has the focus go to the editor's hot key processor.
	/// </summary>
	public class QuickAtomTypeDialog : Form
	{
		private static readonly string[] Symbols = { "C", "N", "O", "S", "P", "F", "Cl", "Br", "I", "H", "B", "Si", "Se", "Na", "K", "Li" };

		public Button selectedButton;
		private HotKeyProcessor processor;

		public QuickAtomTypeDialog(HotKeyProcessor processor)
		{
			this.processor = processor;
			FlowLayoutPanel panel = new FlowLayoutPanel { Dock = DockStyle.Fill, Padding = new Padding(2) };
			foreach (string s in Symbols)
			{
				Button b = new Button { Text = s, Size = new Size(34, 28), Margin = new Padding(1), FlatStyle = FlatStyle.Flat };
				b.Click += delegate(object sender, EventArgs e) { SelectButton((Button)sender); };
				panel.Controls.Add(b);
			}
			Controls.Add(panel);
			Text = "Atom Type";
			FormBorderStyle = FormBorderStyle.FixedToolWindow;
			ShowInTaskbar = false;
			StartPosition = FormStartPosition.Manual;
			ClientSize = new Size(4 * 36 + 6, 4 * 30 + 6);
			SelectButton((Button)panel.Controls[3]);
		}

		private void SelectButton(Button b)
		{
			if (selectedButton != null) selectedButton.BackColor = SystemColors.Control;
			selectedButton = b;
			b.BackColor = SystemColors.Highlight;
		}

		protected override bool ProcessCmdKey(ref Message msg, Keys keyData)
		{
			if (processor != null && processor.Process(keyData)) return true;
			return base.ProcessCmdKey(ref msg, keyData);
		}

		protected override void OnFormClosing(FormClosingEventArgs e)
		{
			// The palette lives as long as the tool; closing it only hides it.
			if (e.CloseReason == CloseReason.UserClosing) { e.Cancel = true; Hide(); }
			base.OnFormClosing(e);
		}
	}
}
