/*
 * Collects an abbreviation name and a contract flag and hands them to the NewAbbreviationTool set
 * through Tool. Apply and Save As Template check the name, then call Tool.Apply_Click or
 * Tool.CreateTemplate_Click; Cancel calls Tool.Cancel_Click. Tool must be assigned before any
 * button is clicked, because the handlers use it without a null check.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using CALSARIX.Draw.Chemistry;
using CALSARIX.Draw.Gui;
using CALSARIX.Draw.Editor;
using CALSARIX.Draw.Utils;

namespace CALSARIX.Draw.Modules.Editor.Tools
{ 
	public class NewAbbrevDialog : CALSARIX.Draw.Gui.PropertiesDialog
	{
        
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.TextBox textBox1;
		private System.Windows.Forms.CheckBox checkBox1;
		private System.Windows.Forms.Button buttonApply;
		private System.Windows.Forms.Button buttonSaveAs;
		private System.Windows.Forms.Button buttonCancel;
		private System.ComponentModel.Container components;
        private NewAbbreviationTool _tool;

			
		/// <summary>
		/// Reads and writes the checkbox directly. The designer starts it checked, so a new dialog
		/// asks for contraction unless the user clears it.
		/// </summary>
		public bool Abbreviated
		{
			get
			{
				return checkBox1.Checked;
			}
			set
			{
				checkBox1.Checked = value;
			}
		}

        public NewAbbrevDialog(Form owner, string title)
            : base(owner, title)
        {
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
			this.label1 = new System.Windows.Forms.Label();
			this.textBox1 = new System.Windows.Forms.TextBox();
			this.checkBox1 = new System.Windows.Forms.CheckBox();
			this.buttonApply = new System.Windows.Forms.Button();
			this.buttonSaveAs = new System.Windows.Forms.Button();
			this.buttonCancel = new System.Windows.Forms.Button();
			this.SuspendLayout();
			// 
			// label1
			// 
			this.label1.Location = new System.Drawing.Point(16, 8);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(176, 23);
			this.label1.TabIndex = 0;
            this.label1.Text = "Enter name for the template";
			// 
			// textBox1
			// 
			this.textBox1.Location = new System.Drawing.Point(16, 32);
			this.textBox1.MaxLength = 69;
			this.textBox1.Name = "textBox1";
			this.textBox1.Size = new System.Drawing.Size(272, 20);
			this.textBox1.TabIndex = 1;
			this.textBox1.Text = "";
			// 
			// checkBox1
			// 
			this.checkBox1.Checked = true;
			this.checkBox1.CheckState = System.Windows.Forms.CheckState.Checked;
			this.checkBox1.Location = new System.Drawing.Point(16, 64);
			this.checkBox1.Name = "checkBox1";
			this.checkBox1.Size = new System.Drawing.Size(184, 24);
			this.checkBox1.TabIndex = 2;
			this.checkBox1.Text = "Contract a&bbreviation";
			// 
			// buttonApply
			// 
			this.buttonApply.Location = new System.Drawing.Point(16, 96);
			this.buttonApply.Name = "buttonApply";
			this.buttonApply.TabIndex = 3;
			this.buttonApply.Text = "&Apply";
			this.buttonApply.Click += new System.EventHandler(this.buttonApply_Click);
			// 
			// buttonSaveAs
			// 
			this.buttonSaveAs.Location = new System.Drawing.Point(96, 96);
			this.buttonSaveAs.Name = "buttonSaveAs";
			this.buttonSaveAs.Size = new System.Drawing.Size(112, 23);
			this.buttonSaveAs.TabIndex = 4;
			this.buttonSaveAs.Text = "&Save As Template";
			this.buttonSaveAs.Click += new System.EventHandler(this.buttonSaveAs_Click);
			// 
			// buttonCancel
			// 
            this.buttonCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.buttonCancel.Location = new System.Drawing.Point(216, 96);
			this.buttonCancel.Name = "buttonCancel";
			this.buttonCancel.TabIndex = 5;
			this.buttonCancel.Text = "&Cancel";
			this.buttonCancel.Click += new System.EventHandler(this.buttonCancel_Click);
			// 
			// NewAbbrevDialog
			// 
			this.AcceptButton = this.buttonApply;
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.CancelButton = this.buttonCancel;
			this.ClientSize = new System.Drawing.Size(304, 133);
			this.Controls.Add(this.buttonCancel);
			this.Controls.Add(this.buttonSaveAs);
			this.Controls.Add(this.buttonApply);
			this.Controls.Add(this.checkBox1);
			this.Controls.Add(this.textBox1);
			this.Controls.Add(this.label1);
			this.Name = "NewAbbrevDialog";
			this.Text = "Create Abbreviation";
			this.VisibleChanged += new System.EventHandler(this.NewAbbrevDialog_VisibleChanged);
			this.ResumeLayout(false);

		}
		#endregion

        public NewAbbreviationTool Tool
        {
            get
            {
                return _tool;
            }
            set
            {
                _tool = value;
            }
        }

		public string TemplateText
		{
			get
			{
				return textBox1.Text;
			}
			set
			{
                textBox1.Text = value;
			}
		}

		private void buttonApply_Click(object sender, System.EventArgs e)
		{
            // Only an empty name is rejected; a name made of spaces passes and reaches the tool
            // unchanged.
            if (textBox1.Text.Length <= 0)
	        {
                MessageBox.Show("Please enter name for the abbreviation", "Invalid Name");
		        textBox1.Focus();
		        return;
	        }
            
            Tool.Apply_Click(textBox1.Text,checkBox1.Checked);
		}

		private void buttonSaveAs_Click(object sender, System.EventArgs e)
		{
            // The verbatim string doubles its quote, so the set holds the double quote as well as
            // the dot, both slashes, pipe, angle brackets, star, question mark and colon. A name
            // such as Me.Ph is refused for its dot.
            char[] InvalidChars = @"./\|<>*?"":".ToCharArray();

            if (textBox1.Text.Length <= 0 || textBox1.Text.IndexOfAny(InvalidChars) > -1)
	        {
		        MessageBox.Show(CALSARIX.Draw.Utils.ResourceFormatter.GetString("Edit_BadTemplName"), "Invalid Name");
		        textBox1.Focus();					
		        return;
	        }  
            
            // The same text goes out both as the template name and as the abbreviation label, and
            // asSketch is fixed to false.
            Tool.CreateTemplate_Click(textBox1.Text, textBox1.Text, checkBox1.Checked, false);
		}

		private void buttonCancel_Click(object sender, System.EventArgs e)
		{
            Tool.Cancel_Click();
		}

		/// <summary>
		/// Puts the caret in the name box whenever visibility changes, so typing can start as soon
		/// as the form shows.
		/// </summary>
		private void NewAbbrevDialog_VisibleChanged(object sender, EventArgs e)
		{
			textBox1.Focus();
		}



    }
}
