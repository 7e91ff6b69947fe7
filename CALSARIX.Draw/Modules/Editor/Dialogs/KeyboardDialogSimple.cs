using System;
using System.Drawing;
using System.Windows.Forms;
using CALSARIX.Draw.Modules.Editor.Tools;

namespace CALSARIX.Draw.Modules.Editor.Dialogs
{
	/// <summary>
	/// Small modeless box for typing an atom symbol or abbreviation on the canvas. Every change of
	/// the text goes to the keyboard tool (Handler.TextChanged); Previous/Next step through the
	/// matches, the check box chooses contracted display, Enter commits and closes, Escape cancels.
	/// </summary>
	public class KeyboardDialogSimple : Form
	{
		public TextBox textBox1;
		public Button Previous;
		public Button Next;
		private CheckBox contractedCheckBox;

		/// <summary>The keyboard tool that gets the input.</summary>
		public KeyboardTool Handler { get; set; }

		public KeyboardDialogSimple(Form owner, string name, KeyboardTool tool)
		{
			Name = name;
			Owner = owner;
			Handler = tool;
			textBox1 = new TextBox { Location = new Point(4, 4), Size = new Size(150, 22) };
			Previous = new Button { Text = "<", Location = new Point(4, 30), Size = new Size(30, 24), Enabled = false };
			Next = new Button { Text = ">", Location = new Point(38, 30), Size = new Size(30, 24) };
			contractedCheckBox = new CheckBox { Text = "Contracted", Location = new Point(74, 32), AutoSize = true, Enabled = false };
			Controls.AddRange(new Control[] { textBox1, Previous, Next, contractedCheckBox });
			textBox1.TextChanged += delegate { if (Handler != null) Handler.TextChanged(textBox1.Text); };
			Previous.Click += delegate(object s, EventArgs e) { if (Handler != null) Handler.Previous_Click(s, e); };
			Next.Click += delegate(object s, EventArgs e) { if (Handler != null) Handler.Next_Click(s, e); };
			contractedCheckBox.CheckedChanged += delegate(object s, EventArgs e) { if (Handler != null && Visible) Handler.Check_Changed(s, e); };
			FormBorderStyle = FormBorderStyle.FixedToolWindow;
			ShowInTaskbar = false;
			StartPosition = FormStartPosition.Manual;
			ClientSize = new Size(158, 58);
			KeyPreview = true;
			// Typing goes on after the character that opened the box.
			VisibleChanged += delegate { if (Visible) { textBox1.Focus(); textBox1.SelectionStart = textBox1.Text.Length; } };
		}

		/// <summary>True when abbreviations are to be added contracted.</summary>
		public bool Checked
		{
			get { return contractedCheckBox.Checked; }
			set { contractedCheckBox.Checked = value; }
		}

		/// <summary>The contracted/expanded choice only applies while an abbreviation is shown.</summary>
		public void EnableCheckBox(bool enable)
		{
			contractedCheckBox.Enabled = enable;
		}

		protected override bool ProcessDialogKey(Keys keyData)
		{
			if (Handler != null && keyData == Keys.Escape)
			{
				Handler.Cancel_Click();
				return true;
			}
			if (Handler != null && keyData == Keys.Enter)
			{
				// Commit: the addition stays; the box closes and the valence of the result is checked.
				Hide();
				if (Owner != null) Owner.Focus();
				textBox1.Clear();
				Handler.HandleEnterKey();
				return true;
			}
			return base.ProcessDialogKey(keyData);
		}

		protected override void OnFormClosing(FormClosingEventArgs e)
		{
			// The box is shared for the editor's lifetime: closing it only cancels the input.
			if (e.CloseReason == CloseReason.UserClosing && Handler != null)
			{
				e.Cancel = true;
				Handler.Cancel_Click();
			}
			base.OnFormClosing(e);
		}
	}

	/// <summary>The keyboard box opened with the main window as owner.</summary>
	public class KeyboardDialog : KeyboardDialogSimple
	{
		public KeyboardDialog(Form owner, string name, KeyboardTool tool) : base(owner, name, tool) { }
	}
}
