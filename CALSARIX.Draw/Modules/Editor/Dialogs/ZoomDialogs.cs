using System.Drawing;
using System.Windows.Forms;

namespace CALSARIX.Draw.Modules.Editor.Dialogs
{
	/// <summary>Popup showing an enlarged structure picture with a text under it.</summary>
	public class SequenceZoomDialog : Form
	{
		protected PictureBox picture;
		protected Label footLabel;

		public SequenceZoomDialog()
		{
			picture = new PictureBox { Dock = DockStyle.Fill, SizeMode = PictureBoxSizeMode.Zoom };
			footLabel = new Label { Dock = DockStyle.Bottom, AutoSize = false, Height = 0, TextAlign = ContentAlignment.MiddleCenter };
			Controls.Add(picture);
			Controls.Add(footLabel);
			ShowInTaskbar = false;
			StartPosition = FormStartPosition.Manual;
			ClientSize = new Size(220, 220);
		}

		/// <summary>The picture; the window takes the picture's size (plus the text line).</summary>
		public Image Image
		{
			get { return picture.Image; }
			set
			{
				picture.Image = value;
				if (value != null) ClientSize = new Size(value.Width, value.Height + footLabel.Height);
			}
		}

		/// <summary>Text under the picture; an empty text hides the line.</summary>
		public string SequenceText
		{
			get { return footLabel.Text; }
			set { SetFootText(value); }
		}

		protected void SetFootText(string value)
		{
			int old = footLabel.Height;
			footLabel.Text = value ?? string.Empty;
			footLabel.Height = footLabel.Text.Length > 0 ? TextRenderer.MeasureText(footLabel.Text, footLabel.Font, new Size(ClientSize.Width, 0), TextFormatFlags.WordBreak).Height + 6 : 0;
			ClientSize = new Size(ClientSize.Width, ClientSize.Height - old + footLabel.Height);
		}

		/// <summary>When true the picture is shown on the tooltip colour, otherwise on the window's colour.</summary>
		public bool ColorBackGround
		{
			get { return picture.BackColor == SystemColors.Info; }
			set { picture.BackColor = value ? SystemColors.Info : Color.Transparent; }
		}
	}

	/// <summary>Popup showing a template enlarged, its name above and a hint under it.</summary>
	public class TemplateZoomDialog : SequenceZoomDialog
	{
		private Label titleLabel;

		public TemplateZoomDialog()
		{
			titleLabel = new Label { Dock = DockStyle.Top, AutoSize = false, Height = 18, TextAlign = ContentAlignment.MiddleCenter };
			Controls.Add(titleLabel);
			FormBorderStyle = FormBorderStyle.None;
			BackColor = SystemColors.Info;
			picture.BackColor = SystemColors.Info;
		}

		public string TemplateText
		{
			get { return titleLabel.Text; }
			set { titleLabel.Text = value ?? string.Empty; }
		}

		public string FootText
		{
			get { return footLabel.Text; }
			set { SetFootText(value); }
		}
	}
}
