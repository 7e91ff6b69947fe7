using System;
using System.Drawing;
using System.Windows.Forms;

namespace CALSARIX.Draw.Modules.Editor.Dialogs
{
	/// <summary>Button sets of the editor's message boxes; the values are the int codes callers pass.</summary>
	public enum MsgBoxExButType { OkCancel = 0, Ok = 1, YesNo = 2 }

	/// <summary>Button choice of MultiEndAtomDialog and MsgBoxExSimple (same codes as MsgBoxExButType).</summary>
	public enum DialogButtons { Cancel = 0, OK = 1 }

	public enum MsgBoxStyle { OkOnly = 1 }

	public enum MsgBoxIcon { Information }

	/// <summary>
	/// Layout shared by the small fixed dialogs written for the editor: owner, title, no resize,
	/// centred on the owner. It loads no resources.
	/// </summary>
	internal static class DialogStyle
	{
		internal static void Apply(Form f, IWin32Window owner, string title, int width, int height)
		{
			f.Owner = owner as Form;
			f.Text = title;
			f.ClientSize = new Size(width, height);
			f.FormBorderStyle = FormBorderStyle.FixedDialog;
			f.MaximizeBox = false;
			f.MinimizeBox = false;
			f.ShowInTaskbar = false;
			f.StartPosition = f.Owner != null ? FormStartPosition.CenterParent : FormStartPosition.CenterScreen;
		}

		internal static Button AddButton(Form f, string text, DialogResult result, int x, int y)
		{
			Button b = new Button { Text = text, DialogResult = result, Location = new Point(x, y), Size = new Size(90, 26) };
			f.Controls.Add(b);
			return b;
		}

		/// <summary>OK and Cancel at the bottom right; OK is the accept button, Cancel the cancel button.</summary>
		internal static Button AddOkCancel(Form f)
		{
			int y = f.ClientSize.Height - 36;
			Button ok = AddButton(f, "OK", DialogResult.OK, f.ClientSize.Width - 196, y);
			f.CancelButton = AddButton(f, "Cancel", DialogResult.Cancel, f.ClientSize.Width - 100, y);
			f.AcceptButton = ok;
			return ok;
		}
	}

	/// <summary>
	/// Message box with a choice of buttons (codes 0 = OK/Cancel, 1 = OK, 2 = Yes/No) and an
	/// optional icon.
	/// </summary>
	public class MsgBoxExSimple : Form
	{
		public enum BUTTONS { OkCancel = 0, Ok = 1, YesNo = 2 }

		protected Label messageLabel;
		protected PictureBox iconBox;
		protected FlowLayoutPanel buttonPanel;

		public MsgBoxExSimple(IWin32Window owner, string text, string caption, int buttons) { Build(owner, text, caption, buttons, null); }
		public MsgBoxExSimple(IWin32Window owner, string text, string caption, BUTTONS buttons) : this(owner, text, caption, (int)buttons) { }
		public MsgBoxExSimple(IWin32Window owner, string text, string caption, DialogButtons buttons) : this(owner, text, caption, (int)buttons) { }
		public MsgBoxExSimple(IWin32Window owner, string text, string caption, MsgBoxStyle style) : this(owner, text, caption, (int)style) { }
		public MsgBoxExSimple(IWin32Window owner, string text, string caption, MessageBoxIcon icon) { Build(owner, text, caption, (int)MsgBoxExButType.Ok, IconFor(icon)); }
		public MsgBoxExSimple(IWin32Window owner, string text, string caption, MessageBoxButtons buttons) { Build(owner, text, caption, FromMessageBoxButtons(buttons), null); }
		protected MsgBoxExSimple() { }

		protected static int FromMessageBoxButtons(MessageBoxButtons b)
		{
			switch (b)
			{
				case MessageBoxButtons.OK: return (int)MsgBoxExButType.Ok;
				case MessageBoxButtons.YesNo: return (int)MsgBoxExButType.YesNo;
				default: return (int)MsgBoxExButType.OkCancel;
			}
		}

		protected static Icon IconFor(MessageBoxIcon icon)
		{
			switch (icon)
			{
				case MessageBoxIcon.Information: return SystemIcons.Information;
				case MessageBoxIcon.Warning: return SystemIcons.Warning;
				case MessageBoxIcon.Error: return SystemIcons.Error;
				case MessageBoxIcon.Question: return SystemIcons.Question;
				default: return null;
			}
		}

		/// <summary>Lays out icon, text and the buttons of the given code.</summary>
		protected void Build(IWin32Window owner, string text, string caption, int buttons, Icon icon)
		{
			DialogResult[] results;
			switch (buttons)
			{
				case (int)MsgBoxExButType.Ok: results = new[] { DialogResult.OK }; break;
				case (int)MsgBoxExButType.YesNo: results = new[] { DialogResult.Yes, DialogResult.No }; break;
				case 3: results = new[] { DialogResult.Yes, DialogResult.No, DialogResult.Cancel }; break;
				default: results = new[] { DialogResult.OK, DialogResult.Cancel }; break;
			}
			Build(owner, text, caption, results, icon);
		}

		protected void Build(IWin32Window owner, string text, string caption, DialogResult[] results, Icon icon)
		{
			SuspendLayout();
			int left = 12;
			if (icon != null)
			{
				iconBox = new PictureBox { Image = icon.ToBitmap(), Location = new Point(12, 14), Size = new Size(32, 32) };
				Controls.Add(iconBox);
				left = 56;
			}
			messageLabel = new Label { Text = text ?? string.Empty, Location = new Point(left, 14) };
			Controls.Add(messageLabel);
			Size textSize = TextRenderer.MeasureText(messageLabel.Text, messageLabel.Font, new Size(420, 0), TextFormatFlags.WordBreak);
			messageLabel.Size = textSize;   // Mono's auto-sized label does not wrap at MaximumSize
			int bottom = Math.Max(46, 14 + textSize.Height) + 12;
			bottom = AddExtraControls(left, bottom);
			buttonPanel = new FlowLayoutPanel { FlowDirection = FlowDirection.RightToLeft, Location = new Point(12, bottom), Size = new Size(Math.Max(300, left + textSize.Width) , 34) };
			for (int i = results.Length - 1; i >= 0; i--)
			{
				Button b = new Button { Text = results[i] == DialogResult.OK ? "OK" : results[i].ToString(), DialogResult = results[i], Size = new Size(85, 26) };
				buttonPanel.Controls.Add(b);
				if (i == 0) AcceptButton = b;
				if (results[i] == DialogResult.Cancel || results[i] == DialogResult.No || results.Length == 1) CancelButton = b;
			}
			Controls.Add(buttonPanel);
			DialogStyle.Apply(this, owner, caption, buttonPanel.Right + 12, buttonPanel.Bottom + 8);
			ResumeLayout(false);
			PerformLayout();
		}

		/// <summary>Hook for subclasses that put controls between the text and the buttons; returns the new bottom.</summary>
		protected virtual int AddExtraControls(int left, int top) { return top; }
	}

	/// <summary>
	/// Message box that can also show a "Don't show this message again" box; DontWarn reads it.
	/// Buttons: 0 = OK/Cancel, 1 = OK, 2 = Yes/No (also the constants OK and YES_NO).
	/// </summary>
	public class MsgBoxEx : MsgBoxExSimple
	{
		public const int OK_CANCEL = (int)MsgBoxExButType.OkCancel;
		public const int OK = (int)MsgBoxExButType.Ok;
		public const int YES_NO = (int)MsgBoxExButType.YesNo;

		private CheckBox dontWarnCheckBox;
		private bool showDontWarn;

		public MsgBoxEx(IWin32Window owner, string text, string caption) : this(owner, text, caption, OK, true) { }
		public MsgBoxEx(IWin32Window owner, string text, string caption, int buttons) : this(owner, text, caption, buttons, true) { }
		public MsgBoxEx(IWin32Window owner, string text, string caption, int buttons, bool showDisclaimer)
		{
			showDontWarn = showDisclaimer;
			Build(owner, text, caption, buttons, null);
		}
		public MsgBoxEx(IWin32Window owner, string text, string caption, MessageBoxButtons buttons, bool showDisclaimer)
			: this(owner, text, caption, FromMessageBoxButtons(buttons), showDisclaimer) { }
		public MsgBoxEx(IWin32Window owner, string text, string caption, MessageBoxIcon icon, bool showDisclaimer)
		{
			showDontWarn = showDisclaimer;
			Build(owner, text, caption, OK, IconFor(icon));
		}
		public MsgBoxEx(IWin32Window owner, string text, string caption, MsgBoxIcon icon) : this(owner, text, caption, icon, true) { }
		public MsgBoxEx(IWin32Window owner, string text, string caption, MsgBoxIcon icon, bool showDisclaimer)
			: this(owner, text, caption, MessageBoxIcon.Information, showDisclaimer) { }

		/// <summary>True when the user ticked "Don't show this message again".</summary>
		public bool DontWarn
		{
			get { return dontWarnCheckBox != null && dontWarnCheckBox.Checked; }
		}

		protected override int AddExtraControls(int left, int top)
		{
			if (!showDontWarn) return top;
			dontWarnCheckBox = new CheckBox { Text = "Don't show this message again", Location = new Point(left, top), AutoSize = true };
			Controls.Add(dontWarnCheckBox);
			return top + 28;
		}
	}

	/// <summary>Message box with Yes, No and Cancel.</summary>
	public class MsgBoxExThreeButton : MsgBoxExSimple
	{
		public MsgBoxExThreeButton(IWin32Window owner, string text, string caption)
		{
			Build(owner, text, caption, 3, SystemIcons.Question);
		}
	}

	/// <summary>Shows the warnings collected while reading a file.</summary>
	public class WarningBox : Form
	{
		public WarningBox(string warning)
		{
			TextBox text = new TextBox { Multiline = true, ReadOnly = true, ScrollBars = ScrollBars.Vertical, Text = warning ?? string.Empty, Location = new Point(12, 12), Size = new Size(396, 150) };
			Controls.Add(text);
			DialogStyle.Apply(this, null, "Warning", 420, 210);
			AcceptButton = CancelButton = DialogStyle.AddButton(this, "OK", DialogResult.OK, 318, 174);
		}
	}

	/// <summary>Small modeless information window (chain name, mutation origin).</summary>
	public class InformationDialog : Form
	{
		private Label informationLabel;

		public InformationDialog()
		{
			informationLabel = new Label { Location = new Point(8, 8), AutoSize = true, MaximumSize = new Size(300, 0) };
			Controls.Add(informationLabel);
			FormBorderStyle = FormBorderStyle.FixedToolWindow;
			ShowInTaskbar = false;
			StartPosition = FormStartPosition.Manual;
			AutoSize = true;
			AutoSizeMode = AutoSizeMode.GrowAndShrink;
			Padding = new Padding(0, 0, 8, 8);
		}

		public string InformationText
		{
			get { return informationLabel.Text; }
			set { informationLabel.Text = value; }
		}
	}
}
