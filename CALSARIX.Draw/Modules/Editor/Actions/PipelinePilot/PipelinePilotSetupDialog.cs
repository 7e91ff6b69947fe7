/*
 * Collects a server address, user name, password and two protocol folder paths, and turns them
 * into a PPHelperClass when OK is clicked. The constructor lays out five label and text box rows,
 * then assigns the boxes to the public fields in label order. PPHelper is set only when
 * construction of the helper does not throw.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using CALSARIX.Draw.Modules.Editor.Dialogs;

namespace CALSARIX.Draw.Modules.Editor.Actions.PipelinePilot
{
	/// <summary>
	/// Pipeline Pilot server and protocol folders. OK connects (PPHelper) and closes only when
	/// the connection could be made.
	/// </summary>
	public class PipelinePilotSetupDialog : Form
	{
		public TextBox EndPointURL;
		public TextBox EndPointUser;
		public TextBox EndPointPass;
		public TextBox FolderMol;
		public TextBox FolderRxn;

		/// <summary>The connection made on OK.</summary>
		public PPHelperClass PPHelper { get; private set; }

		public PipelinePilotSetupDialog()
		{
			// The order of these labels decides which box each public field receives below. Rows
			// are 30 pixels apart, and each label sits 3 pixels lower than its box.
			string[] labels = { "Server URL:", "User:", "Password:", "Molecule protocols:", "Reaction protocols:" };
			TextBox[] boxes = new TextBox[labels.Length];
			for (int i = 0; i < labels.Length; i++)
			{
				Controls.Add(new Label { Text = labels[i], Location = new Point(12, 15 + 30 * i), AutoSize = true });
				boxes[i] = new TextBox { Location = new Point(150, 12 + 30 * i), Size = new Size(300, 22) };
				Controls.Add(boxes[i]);
			}
			EndPointURL = boxes[0];
			EndPointUser = boxes[1];
			EndPointPass = boxes[2];
			EndPointPass.UseSystemPasswordChar = true;
			FolderMol = boxes[3];
			FolderRxn = boxes[4];
			DialogStyle.Apply(this, null, "Pipeline Pilot Server", 462, 200);
			DialogStyle.AddOkCancel(this).Click += delegate
			{
				try
				{
					// The URL and folder paths are trimmed, but the user name and password are
					// passed exactly as typed, so their leading and trailing spaces are kept.
					PPHelper = new PPHelperClass(EndPointURL.Text.Trim(), EndPointUser.Text, EndPointPass.Text, FolderMol.Text.Trim(), FolderRxn.Text.Trim());
				}
				catch (Exception ex)
				{
					MessageBox.Show(this, "Cannot connect to the server: " + ex.Message, Text, MessageBoxButtons.OK, MessageBoxIcon.Error);
					// Setting DialogResult back to None stops this click from closing the form
					// after the error message, so the entries can be corrected.
					DialogResult = DialogResult.None;
				}
			};
		}
	}
}
