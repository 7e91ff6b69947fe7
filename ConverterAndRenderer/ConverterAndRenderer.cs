/*
 * Renders a chemical structure into the Renderer1 control from a file, and converts the text box
 * contents between chime and molfile strings in place. Button1 and Button2 read a file and hand
 * its text to the renderer, while Button3 and Button4 rewrite TextBox1 and enable each other so
 * that conversions alternate.
 */
using System;
using System.IO;
using System.Windows.Forms;
using System.Drawing;
using CALSARIX.Draw.StructureConversion;
using CALSARIX.Draw.Renderer;
using CALSARIX.Draw.Chemistry;

namespace ConverterAndRenderer
{
	public partial class ConverterAndRenderer : System.Windows.Forms.Form
	{
		private System.Windows.Forms.Button Button1;
		private System.Windows.Forms.Button Button2;
		private System.Windows.Forms.GroupBox GroupBox1;
		private System.Windows.Forms.TextBox TextBox1;
		private System.Windows.Forms.Button Button3;
		private System.Windows.Forms.Button Button4;
		private System.Windows.Forms.GroupBox GroupBox2;
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;

		public ConverterAndRenderer()
		{
			InitializeComponent();
		}


		// Clean up any resources being used.
		protected override void Dispose( bool disposing )
		{
			if( disposing )
				if (components != null) 
				{
					components.Dispose();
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
			this.Renderer1 = new CALSARIX.Draw.Renderer.Renderer();
			this.Button1 = new System.Windows.Forms.Button();
			this.Button2 = new System.Windows.Forms.Button();
			this.GroupBox1 = new System.Windows.Forms.GroupBox();
			this.TextBox1 = new System.Windows.Forms.TextBox();
			this.Button3 = new System.Windows.Forms.Button();
			this.Button4 = new System.Windows.Forms.Button();
			this.GroupBox2 = new System.Windows.Forms.GroupBox();
			this.GroupBox1.SuspendLayout();
			this.GroupBox2.SuspendLayout();
			this.SuspendLayout();
			// 
			// Renderer1
			// 
			this.Renderer1.ChimeString = null;
			this.Renderer1.FileName = null;
			this.Renderer1.HighlightInfo = null;
			this.Renderer1.Location = new System.Drawing.Point(33, 62);
			this.Renderer1.Molecule = null;
			this.Renderer1.Name = "Renderer1";
			this.Renderer1.Size = new System.Drawing.Size(214, 218);
			this.Renderer1.SmilesString = null;
			this.Renderer1.TabIndex = 0;
			// 
			// Button1
			// 
			this.Button1.Location = new System.Drawing.Point(24, 296);
			this.Button1.Name = "Button1";
			this.Button1.Size = new System.Drawing.Size(207, 35);
			this.Button1.TabIndex = 1;
			this.Button1.Text = "Render molfile";
			this.Button1.Click += new System.EventHandler(this.Button1_Click);
			// 
			// Button2
			// 
			this.Button2.Location = new System.Drawing.Point(24, 352);
			this.Button2.Name = "Button2";
			this.Button2.Size = new System.Drawing.Size(207, 28);
			this.Button2.TabIndex = 2;
			this.Button2.Text = "Render SMILES file";
			this.Button2.Click += new System.EventHandler(this.Button2_Click);
			// 
			// GroupBox1
			// 
			this.GroupBox1.Controls.AddRange(new System.Windows.Forms.Control[] {
				this.Button1,
				this.Button2});
			this.GroupBox1.Location = new System.Drawing.Point(13, 21);
			this.GroupBox1.Name = "GroupBox1";
			this.GroupBox1.Size = new System.Drawing.Size(267, 427);
			this.GroupBox1.TabIndex = 3;
			this.GroupBox1.TabStop = false;
			this.GroupBox1.Text = "Render from File";
			// 
			// TextBox1
			// 
			this.TextBox1.AutoSize = false;
			this.TextBox1.Location = new System.Drawing.Point(327, 76);
			this.TextBox1.Multiline = true;
			this.TextBox1.Name = "TextBox1";
			this.TextBox1.Size = new System.Drawing.Size(213, 319);
			this.TextBox1.TabIndex = 4;
			this.TextBox1.Text = "tYg7bj3AEt7QWOqIh387jIU2AukGT0r621Cmplzmp5iHirhwnG1X6dLRGEG6kKqpaFVRXe29E2fo1YILX34JPltQ9icr^v" +
				"Qv5$sTFkFlWbwSyFpZWgfoXIyJXdrA9PZRr6d8Aow9SxniNNlMMLz^v0lqUHbzz^mLEXle3JRA1dZtl4Ym1pVrZUi1EVmqeOMqGP$" +
				"gmvTQZIBUqsATSAYKrBXitYDQAwFMGHXpObghbT5ul4wPThO1$bP73qQN44O45JQRVV9P5uvyv1xSsA9hdcxcGTggoUir8midJ1lib" +
				"ImabMlmOd0CUxaXpq0cHTEtX$i^bzecmjVdlB^ApHe4HiRd29QtP$srpIeQMCOdS3Z90^v13ucCLL9qB83l7FW6mC";
			// 
			// Button3
			// 
			this.Button3.Location = new System.Drawing.Point(253, 49);
			this.Button3.Name = "Button3";
			this.Button3.Size = new System.Drawing.Size(187, 41);
			this.Button3.TabIndex = 5;
			this.Button3.Text = "ChimeStringToMolfileString";
			this.Button3.Click += new System.EventHandler(this.Button3_Click);
			// 
			// Button4
			// 
			this.Button4.Enabled = false;
			this.Button4.Location = new System.Drawing.Point(260, 111);
			this.Button4.Name = "Button4";
			this.Button4.Size = new System.Drawing.Size(172, 42);
			this.Button4.TabIndex = 6;
			this.Button4.Text = "MolfileStringToChimeString";
			this.Button4.Click += new System.EventHandler(this.Button4_Click);
			// 
			// GroupBox2
			// 
			this.GroupBox2.Controls.AddRange(new System.Windows.Forms.Control[] {
				this.Button3,
				this.Button4});
			this.GroupBox2.Location = new System.Drawing.Point(307, 35);
			this.GroupBox2.Name = "GroupBox2";
			this.GroupBox2.Size = new System.Drawing.Size(461, 413);
			this.GroupBox2.TabIndex = 7;
			this.GroupBox2.TabStop = false;
			this.GroupBox2.Text = "StructureConversion from Text Input";
			// 
			// ConverterAndRenderer
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(792, 478);
			this.Controls.AddRange(new System.Windows.Forms.Control[] {
				this.TextBox1,
				this.Renderer1,
				this.GroupBox1,
				this.GroupBox2});
			this.Name = "ConverterAndRenderer";
			this.Text = "Demo on CALSARIX Draw Renderer and StructureConverter - C #";
			this.GroupBox1.ResumeLayout(false);
			this.GroupBox2.ResumeLayout(false);
			this.ResumeLayout(false);
		}
		#endregion


		[STAThread]
		static void Main() 
		{
			Application.Run(new ConverterAndRenderer());
		}

		private void Button3_Click(object sender, System.EventArgs e)
		{
			// Once the text box holds a molfile string, only the reverse conversion is offered;
			// Button4 starts disabled for the same reason.
			Button3.Enabled = false;
			Button4.Enabled = true;

			TextBox1.Text = StructureConverter.ChimeStringToMolfileString(TextBox1.Text);
		}

		private void Button4_Click(object sender, System.EventArgs e)
		{
			// Re-enables the forward conversion now that the text box holds a chime string again.
			Button3.Enabled = true;
			Button4.Enabled = false;
			TextBox1.Text = StructureConverter.MolfileStringToChimeString(TextBox1.Text);

		}

		private void Button1_Click(object sender, System.EventArgs e)
		{
			string strFile;
			StreamReader fFile;

			// The path is resolved against the current working directory, two levels up.
			fFile = new StreamReader("../../test.mol");
			strFile = fFile.ReadToEnd();
			
			Renderer1.Preferences.HighlightColor = Color.Red;
			Renderer1.MolfileString = strFile;
		}


		private void Button2_Click(object sender, System.EventArgs e)
		{
			string strFile;
			StreamReader fFile;


			// Resolved two levels above the current working directory, like the molfile path.
			fFile = new StreamReader("../../test.smi");
			strFile = fFile.ReadToEnd();

			Renderer1.SmilesString = strFile;
		}
	}
}
