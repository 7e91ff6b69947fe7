/*
 * A fixed-layout properties dialog titled "Choose Rgroups" with absolute positions rather than
 * docking. An empty public RgroupPanel sits at the top, and panel2 below it holds OK and Cancel,
 * whose DialogResult values close the dialog.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace CALSARIX.Draw.Modules.Editor.Tools
{
    [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
	public class RgroupDialog : CALSARIX.Draw.Gui.PropertiesDialog
	{
		/// <summary>
		/// Public and left empty, so content has to be added from outside; it is 322 by 105 pixels
		/// and sits above the button strip at y = 120.
		/// </summary>
		public System.Windows.Forms.Panel RgroupPanel;
		private Panel panel2;
		private Button OKButton;
		private Button RGroupCancelButton;

		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;

		public RgroupDialog(Form owner, String title) : base(owner,title)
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
			// Only an explicit dispose releases the components container; finalizer calls go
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
			this.RgroupPanel = new System.Windows.Forms.Panel();
			this.panel2 = new System.Windows.Forms.Panel();
			this.RGroupCancelButton = new System.Windows.Forms.Button();
			this.OKButton = new System.Windows.Forms.Button();
			this.panel2.SuspendLayout();
			this.SuspendLayout();
			// 
			// RgroupPanel
			// 
			this.RgroupPanel.Location = new System.Drawing.Point(8, 8);
			this.RgroupPanel.Name = "RgroupPanel";
			this.RgroupPanel.Size = new System.Drawing.Size(322, 105);
			this.RgroupPanel.TabIndex = 0;
			// 
			// panel2
			// 
			this.panel2.Controls.Add(this.RGroupCancelButton);
			this.panel2.Controls.Add(this.OKButton);
			this.panel2.Location = new System.Drawing.Point(8, 120);
			this.panel2.Name = "panel2";
			this.panel2.Size = new System.Drawing.Size(322, 40);
			this.panel2.TabIndex = 1;
			// 
			// RGroupCancelButton
			// 
			this.RGroupCancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.RGroupCancelButton.Location = new System.Drawing.Point(168, 5);
			this.RGroupCancelButton.Name = "RGroupCancelButton";
			this.RGroupCancelButton.Size = new System.Drawing.Size(75, 23);
			this.RGroupCancelButton.TabIndex = 1;
			this.RGroupCancelButton.Text = "Cancel";
			// 
			// OKButton
			// 
			this.OKButton.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.OKButton.Location = new System.Drawing.Point(88, 5);
			this.OKButton.Name = "OKButton";
			this.OKButton.Size = new System.Drawing.Size(75, 24);
			this.OKButton.TabIndex = 0;
			this.OKButton.Text = "OK";
			// 
			// RgroupDialog
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(337, 160);
			this.Controls.Add(this.panel2);
			this.Controls.Add(this.RgroupPanel);
			this.Name = "RgroupDialog";
			this.Text = "Choose Rgroups";
			this.panel2.ResumeLayout(false);
			this.ResumeLayout(false);

		}
		#endregion
	}
}
