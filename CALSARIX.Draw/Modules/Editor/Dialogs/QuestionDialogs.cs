using System;
using System.Drawing;
using System.Reflection;
using System.Windows.Forms;

namespace CALSARIX.Draw.Modules.Editor.Dialogs
{
	/// <summary>Base of the fixed question dialogs: a text and a row of answer buttons.</summary>
	public class QuestionDialog : Form
	{
		protected Label questionLabel;

		protected QuestionDialog(IWin32Window owner, string title, string question, int width, int height)
		{
			questionLabel = new Label { Text = question, Location = new Point(12, 12), Size = new Size(width - 24, height - 60) };
			Controls.Add(questionLabel);
			DialogStyle.Apply(this, owner, title, width, height);
		}

		/// <summary>Adds answer buttons from the right; the first is the accept button.</summary>
		protected Button[] AddAnswers(params object[] textAndResult)
		{
			int n = textAndResult.Length / 2;
			Button[] buttons = new Button[n];
			int x = ClientSize.Width - 12;
			for (int i = n - 1; i >= 0; i--)
			{
				Button b = DialogStyle.AddButton(this, (string)textAndResult[2 * i], (DialogResult)textAndResult[2 * i + 1], 0, ClientSize.Height - 36);
				b.Width = Math.Max(90, TextRenderer.MeasureText(b.Text, b.Font).Width + 20);
				x -= b.Width;
				b.Left = x;
				x -= 6;
				buttons[i] = b;
			}
			AcceptButton = buttons[0];
			return buttons;
		}
	}

	/// <summary>
	/// Asked when new preferences are applied to a drawing whose objects carry their own colour,
	/// font or arrow size: OK keeps them, Cancel removes them so the preferences apply.
	/// </summary>
	public class ForceSettingDialog : QuestionDialog
	{
		public ForceSettingDialog(Form owner, string title)
			: base(owner, title, "Some objects in this drawing have their own colour, font or arrow size settings.\n\n" +
				"Keep these settings, or apply the new preferences to all objects?", 400, 130)
		{
			CancelButton = AddAnswers("Keep", DialogResult.OK, "Apply to All", DialogResult.Cancel)[1];
		}
	}

	/// <summary>
	/// Valence warning: OK keeps the structure, Retry reduces the bond orders, Cancel undoes the
	/// last change.
	/// </summary>
	public class ValenceWarningForm : QuestionDialog
	{
		private Button undoButton;
		private Button reduceButton;

		public ValenceWarningForm()
			: base(null, "Valence Exceeded", "The highlighted atoms exceed their valence.\n\n" +
				"Keep the structure as drawn, reduce the bond orders, or undo the change?", 420, 130)
		{
			Button[] b = AddAnswers("Keep", DialogResult.OK, "Reduce Bond Order", DialogResult.Retry, "Undo", DialogResult.Cancel);
			reduceButton = b[1];
			undoButton = b[2];
		}

		public void EnableUndo(bool enable) { undoButton.Enabled = enable; }

		public void EnableReduceBondOrder(bool enable) { reduceButton.Enabled = enable; }
	}

	/// <summary>
	/// Asked when a drawing change (new bond, chain, paste, move) touches a 3D model fragment: OK
	/// drops its original coordinates, Cancel undoes the change (EditorModule.RemoveOriginalCoords).
	/// </summary>
	public class RemoveOriginalCoordsDialog : QuestionDialog
	{
		public RemoveOriginalCoordsDialog()
			: base(null, "3D Model", "This change edits a model that keeps its original 3D coordinates.\n\n" +
				"Remove the original coordinates and keep the change, or undo the change?", 400, 130)
		{
			CancelButton = AddAnswers("Remove", DialogResult.OK, "Undo", DialogResult.Cancel)[1];
		}
	}

	/// <summary>Told when the Discovery Studio Visualizer control is not installed.</summary>
	public class DiscoveryStudioMissingDialog : QuestionDialog
	{
		public DiscoveryStudioMissingDialog()
			: base(null, "Discovery Studio Visualizer", "The Discovery Studio Visualizer is not installed on this computer, " +
				"so the structure cannot be shown in 3D.", 400, 110)
		{
			CancelButton = AddAnswers("OK", DialogResult.OK)[0];
		}
	}

	/// <summary>Asks whether to convert to 3D before showing the visualizer; chkAsk3D stops the question.</summary>
	public class frmAsk3D : QuestionDialog
	{
		public CheckBox chkAsk3D;

		public frmAsk3D()
			: base(null, "Discovery Studio Visualizer", "The structure is 2D. Convert it to 3D before it is shown?", 400, 130)
		{
			questionLabel.Height = 36;
			chkAsk3D = new CheckBox { Text = "Don't ask again", Location = new Point(12, 56), AutoSize = true };
			Controls.Add(chkAsk3D);
			CancelButton = AddAnswers("Yes", DialogResult.Yes, "No", DialogResult.No, "Cancel", DialogResult.Cancel)[2];
		}
	}

	/// <summary>
	/// Tells the user that this copy runs under a trial licence. Continue answers OK, Exit
	/// answers Cancel. It shows information only; it grants and stores nothing.
	/// </summary>
	public class TrialDialog : QuestionDialog
	{
		public TrialDialog()
			: base(null, "Trial Version", "This copy of OBTAVIK Draw runs under a trial licence.\n\n" +
				"Contact your vendor for a licence key; register it with the -register KEY command line option.", 420, 140)
		{
			CancelButton = AddAnswers("Continue", DialogResult.OK, "Exit", DialogResult.Cancel)[1];
		}
	}

	/// <summary>Product name, version and copyright, read from the assembly.</summary>
	public class AboutBox : QuestionDialog
	{
		public AboutBox(Form owner, string title) : base(owner, title, string.Empty, 400, 150)
		{
			Assembly a = typeof(AboutBox).Assembly;
			AssemblyProductAttribute product = (AssemblyProductAttribute)Attribute.GetCustomAttribute(a, typeof(AssemblyProductAttribute));
			AssemblyCopyrightAttribute copyright = (AssemblyCopyrightAttribute)Attribute.GetCustomAttribute(a, typeof(AssemblyCopyrightAttribute));
			questionLabel.Text = (product != null ? product.Product : "OBTAVIK Draw") + "\nVersion " + a.GetName().Version +
				(copyright != null ? "\n\n" + copyright.Copyright : string.Empty);
			CancelButton = AddAnswers("OK", DialogResult.OK)[0];
		}
	}

	/// <summary>
	/// Asked when a structure does not fit the document: extend the canvas, leave it, scale it to
	/// fit (optionally the settings too) or scale it to the standard bond length.
	/// </summary>
	public class ResizingDialog : Form
	{
		public enum ResultType { ExtendCanvas, DoNotScale, ScaleToFit, ScaleToStdBondLength }

		public RadioButton FitDocument;
		public CheckBox UseSettingsCheckBox;
		public Button OK;
		public Button cancelButton;
		private RadioButton extendCanvas, doNotScale, stdBondLength;
		private CheckBox rememberCheckBox;

		public ResizingDialog()
		{
			Controls.Add(new Label { Text = "The structure does not fit the document. What do you want to do?", Location = new Point(12, 12), Size = new Size(316, 34) });
			extendCanvas = new RadioButton { Text = "Extend the document", Location = new Point(20, 50), AutoSize = true, Checked = true };
			doNotScale = new RadioButton { Text = "Do not scale", Location = new Point(20, 76), AutoSize = true };
			FitDocument = new RadioButton { Text = "Scale to fit the document", Location = new Point(20, 102), AutoSize = true };
			UseSettingsCheckBox = new CheckBox { Text = "Scale the settings too", Location = new Point(40, 128), AutoSize = true };
			stdBondLength = new RadioButton { Text = "Scale to the standard bond length", Location = new Point(20, 154), AutoSize = true };
			rememberCheckBox = new CheckBox { Text = "Remember my choice", Location = new Point(20, 196), AutoSize = true };
			Controls.AddRange(new Control[] { extendCanvas, doNotScale, FitDocument, UseSettingsCheckBox, stdBondLength, rememberCheckBox });
			DialogStyle.Apply(this, null, "Structure Size", 340, 270);
			OK = DialogStyle.AddButton(this, "OK", DialogResult.OK, 167, 235);
			cancelButton = DialogStyle.AddButton(this, "Cancel", DialogResult.Cancel, 262, 235);
			cancelButton.Width = 70;
			AcceptButton = OK;
		}

		public bool rememberMyChoice
		{
			get { return rememberCheckBox.Checked; }
		}

		public ResultType Result
		{
			get
			{
				if (FitDocument.Checked) return ResultType.ScaleToFit;
				if (stdBondLength.Checked) return ResultType.ScaleToStdBondLength;
				if (doNotScale.Checked) return ResultType.DoNotScale;
				return ResultType.ExtendCanvas;
			}
		}
	}
}
