/*
 * A resizable properties dialog whose empty public RgroupPanel fills the area above a 50-pixel
 * bottom strip holding OK and Cancel, which close it with the matching DialogResult. ButtonPanel
 * is added to the form after topPanel, so it is docked to the bottom first and topPanel fills what
 * remains.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace CALSARIX.Draw.Modules.Editor.Tools
{
    [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
	public class CurrentRgroupDialog : CALSARIX.Draw.Gui.PropertiesDialog
	{
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;

		/// <summary>
		/// Left empty here, so any content has to be added from outside through this public field.
		/// </summary>
		public System.Windows.Forms.Panel RgroupPanel;
		public System.Windows.Forms.Panel ButtonPanel;
		private Button OKButton;
		private Button RGroupCancelButton;

		public CurrentRgroupDialog(Form owner, String title): base(owner,title)
		{
			//
			// Required for Windows Form Designer support
			//
			this.FormBorderStyle = FormBorderStyle.Sizable;
			InitializeComponent();
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			// Only an explicit dispose releases the components container; finalizer calls skip
			// straight to the base class.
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
            Panel topPanel = new Panel();
            this.RgroupPanel = new System.Windows.Forms.Panel();
            this.ButtonPanel = new System.Windows.Forms.Panel();
            this.OKButton = new System.Windows.Forms.Button();
            this.RGroupCancelButton = new System.Windows.Forms.Button();
            topPanel.SuspendLayout();
            this.ButtonPanel.SuspendLayout();
            this.SuspendLayout();
            // 
            // topPanel
            // 
            topPanel.Dock = DockStyle.Fill;
            topPanel.Name = "topPanel";
            topPanel.TabIndex = 0;

            //
            // RgroupPanel
            // 
            this.RgroupPanel.Dock = DockStyle.Fill;
            this.RgroupPanel.Name = "RGroupPanel";
            this.RgroupPanel.TabIndex = 0;

            // 
            // ButtonPanel
            // 
            this.ButtonPanel.Controls.Add(this.OKButton);
            this.ButtonPanel.Controls.Add(this.RGroupCancelButton);
            this.ButtonPanel.Dock = DockStyle.Bottom;
            this.ButtonPanel.Name = "ButtonPanel";
            this.ButtonPanel.Size = new System.Drawing.Size(250, 50);
            this.ButtonPanel.TabIndex = 1;
            // 
            // OKButton
            // 
            this.OKButton.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.OKButton.Location = new System.Drawing.Point(32, 15);
            this.OKButton.Name = "OKButton";
            this.OKButton.TabIndex = 1;
            this.OKButton.Text = "OK";
            // 
            // RGroupCancelButton
            // 
            this.RGroupCancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.RGroupCancelButton.Location = new System.Drawing.Point(157, 15);
            this.RGroupCancelButton.Name = "CancelButton";
            this.RGroupCancelButton.TabIndex = 2;
            this.RGroupCancelButton.Text = "Cancel";
            //
            // Form
            //
            ClientSize = new System.Drawing.Size(250, 50);
            topPanel.Controls.Add(this.RgroupPanel);
            Controls.Add(topPanel);
            Controls.Add(this.ButtonPanel);
            Name = "RgroupDialog";
            topPanel.ResumeLayout(false);
            this.ButtonPanel.ResumeLayout(false);
            this.ResumeLayout(false);
        }
		#endregion
	}
}
