using System;
using System.Drawing;
using System.Windows.Forms;

namespace CALSARIX.Draw.Modules.Editor.Tools
{
    [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
	public class FrequencyDialog : CALSARIX.Draw.Gui.PropertiesDialog
	{
		/// <summary>
		/// Fill-docked and added before the bottom strip, so it only gets the space the 50-pixel
		/// strip leaves.
		/// </summary>
		public System.Windows.Forms.Panel FrequencyPanel;
        private Button OKButton;

		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;

		/// <summary>
		/// OK is the only button; its DialogResult closes a modal showing with OK, so there is no
		/// Cancel result here.
		/// </summary>
		public FrequencyDialog(Form owner, String title): base(owner,title)
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.FrequencyPanel = new System.Windows.Forms.Panel();
            Panel bottom = new Panel();
            this.OKButton = new System.Windows.Forms.Button();
            bottom.SuspendLayout();
			this.SuspendLayout();
			// 
			// panel1
			// 
            this.FrequencyPanel.Name = "panel1";
            this.FrequencyPanel.Dock = DockStyle.Fill;
            this.FrequencyPanel.TabIndex = 0;
			// 
			// bottom
			// 
            bottom.Name = "bottom";
            bottom.Dock = DockStyle.Bottom;
            bottom.TabIndex = 1;
            bottom.Size = new Size(250, 50);
            
			// 
			// OKButton
			// 
			this.OKButton.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.OKButton.Location = new System.Drawing.Point(100, 15);
			this.OKButton.Name = "OKButton";
			this.OKButton.TabIndex = 0;
			this.OKButton.Text = "OK";
			// 
			// Form1
			// 
			this.ClientSize = new System.Drawing.Size(250, 50);
			this.Controls.Add(this.FrequencyPanel);
			bottom.Controls.Add(this.OKButton);
			this.Controls.Add(bottom);
            this.Name = "Form1";
			this.ResumeLayout(false);
		}
		#endregion
	}
}
