using System.ComponentModel;
using System.Windows.Forms;

namespace CALSARIX.Draw.Modules.Editor
{
  partial class StructureResolverCustomDictionaryBrowser
  {
    /// <summary>
    /// Required designer variable.
    /// </summary>
    private IContainer components = null;

    /// <summary>
    /// Clean up any resources being used.
    /// </summary>
    protected override void Dispose(bool disposing)
    {
      if (disposing && (components != null))
      {
        components.Dispose();
      }
      base.Dispose(disposing);
    }

    #region Windows Form Designer generated code

    /// <summary>
    /// Required method for Designer support - do not modify
    /// the contents of this method with the code editor.
    /// </summary>
    private void InitializeComponent()
    {
      this.Addbutton = new System.Windows.Forms.Button();
      this.Deletebutton = new System.Windows.Forms.Button();
      this.okbutton = new System.Windows.Forms.Button();
      this.cancelbutton = new System.Windows.Forms.Button();
      this.NametextBox = new System.Windows.Forms.TextBox();
      this.structurepanel = new System.Windows.Forms.Panel();
      this.Sourcelabel = new System.Windows.Forms.Label();
      this.Lastbutton = new System.Windows.Forms.Button();
      this.Firstbutton = new System.Windows.Forms.Button();
      this.Positionlabel = new System.Windows.Forms.Label();
      this.IndexnumericUpDown = new System.Windows.Forms.NumericUpDown();
      this.AddResolvedButton = new System.Windows.Forms.Button();
      this.panel1 = new System.Windows.Forms.Panel();
      this.panel2 = new System.Windows.Forms.Panel();
      this.panel3 = new System.Windows.Forms.Panel();
      ((System.ComponentModel.ISupportInitialize)(this.IndexnumericUpDown)).BeginInit();
      this.panel1.SuspendLayout();
      this.panel2.SuspendLayout();
      this.panel3.SuspendLayout();
      this.SuspendLayout();
      //
      // Addbutton
      //
      this.Addbutton.Location = new System.Drawing.Point(153, 13);
      this.Addbutton.Margin = new System.Windows.Forms.Padding(4);
      this.Addbutton.Name = "Addbutton";
      this.Addbutton.Size = new System.Drawing.Size(72, 27);
      this.Addbutton.TabIndex = 2;
      this.Addbutton.Text = "Add...";
      this.Addbutton.UseVisualStyleBackColor = true;
      this.Addbutton.Click += new System.EventHandler(this.Addbutton_Click);
      //
      // Deletebutton
      //
      this.Deletebutton.Location = new System.Drawing.Point(233, 13);
      this.Deletebutton.Margin = new System.Windows.Forms.Padding(4);
      this.Deletebutton.Name = "Deletebutton";
      this.Deletebutton.Size = new System.Drawing.Size(73, 27);
      this.Deletebutton.TabIndex = 3;
      this.Deletebutton.Text = "Delete";
      this.Deletebutton.UseVisualStyleBackColor = true;
      this.Deletebutton.Click += new System.EventHandler(this.Deletebutton_Click);
      //
      // okbutton
      //
      this.okbutton.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
      this.okbutton.Location = new System.Drawing.Point(176, 14);
      this.okbutton.Margin = new System.Windows.Forms.Padding(4);
      this.okbutton.Name = "okbutton";
      this.okbutton.Size = new System.Drawing.Size(110, 27);
      this.okbutton.TabIndex = 4;
      this.okbutton.Text = "OK";
      this.okbutton.UseVisualStyleBackColor = true;
      this.okbutton.Click += new System.EventHandler(this.okbutton_Click);
      //
      // cancelbutton
      //
      this.cancelbutton.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
      this.cancelbutton.Location = new System.Drawing.Point(301, 14);
      this.cancelbutton.Margin = new System.Windows.Forms.Padding(4);
      this.cancelbutton.Name = "cancelbutton";
      this.cancelbutton.Size = new System.Drawing.Size(110, 27);
      this.cancelbutton.TabIndex = 5;
      this.cancelbutton.Text = "Cancel";
      this.cancelbutton.UseVisualStyleBackColor = true;
      this.cancelbutton.Click += new System.EventHandler(this.cancelbutton_Click);
      //
      // NametextBox
      //
      this.NametextBox.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
      this.NametextBox.Location = new System.Drawing.Point(9, 48);
      this.NametextBox.Margin = new System.Windows.Forms.Padding(4);
      this.NametextBox.Name = "NametextBox";
      this.NametextBox.ReadOnly = true;
      this.NametextBox.Size = new System.Drawing.Size(551, 22);
      this.NametextBox.TabIndex = 6;
      //
      // structurepanel
      //
      this.structurepanel.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
      this.structurepanel.BackColor = System.Drawing.Color.White;
      this.structurepanel.Location = new System.Drawing.Point(17, 20);
      this.structurepanel.Margin = new System.Windows.Forms.Padding(4);
      this.structurepanel.Name = "structurepanel";
      this.structurepanel.Size = new System.Drawing.Size(552, 343);
      this.structurepanel.TabIndex = 7;
      //
      // Sourcelabel
      //
      this.Sourcelabel.AutoSize = true;
      this.Sourcelabel.Location = new System.Drawing.Point(13, 74);
      this.Sourcelabel.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
      this.Sourcelabel.Name = "Sourcelabel";
      this.Sourcelabel.Size = new System.Drawing.Size(51, 17);
      this.Sourcelabel.TabIndex = 8;
      this.Sourcelabel.Text = "source";
      //
      // Lastbutton
      //
      this.Lastbutton.Location = new System.Drawing.Point(518, 13);
      this.Lastbutton.Margin = new System.Windows.Forms.Padding(4);
      this.Lastbutton.Name = "Lastbutton";
      this.Lastbutton.Size = new System.Drawing.Size(51, 27);
      this.Lastbutton.TabIndex = 9;
      this.Lastbutton.Text = ">|";
      this.Lastbutton.UseVisualStyleBackColor = true;
      this.Lastbutton.Click += new System.EventHandler(this.Lastbutton_Click);
      //
      // Firstbutton
      //
      this.Firstbutton.Location = new System.Drawing.Point(374, 13);
      this.Firstbutton.Margin = new System.Windows.Forms.Padding(4);
      this.Firstbutton.Name = "Firstbutton";
      this.Firstbutton.Size = new System.Drawing.Size(51, 27);
      this.Firstbutton.TabIndex = 10;
      this.Firstbutton.Text = "|<";
      this.Firstbutton.UseVisualStyleBackColor = true;
      this.Firstbutton.Click += new System.EventHandler(this.Firstbutton_Click);
      //
      // Positionlabel
      //
      this.Positionlabel.AutoSize = true;
      this.Positionlabel.Location = new System.Drawing.Point(326, 16);
      this.Positionlabel.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
      this.Positionlabel.Name = "Positionlabel";
      this.Positionlabel.Size = new System.Drawing.Size(28, 17);
      this.Positionlabel.TabIndex = 12;
      this.Positionlabel.Text = "1/1";
      //
      // IndexnumericUpDown
      //
      this.IndexnumericUpDown.Location = new System.Drawing.Point(433, 17);
      this.IndexnumericUpDown.Margin = new System.Windows.Forms.Padding(4);
      this.IndexnumericUpDown.Name = "IndexnumericUpDown";
      this.IndexnumericUpDown.Size = new System.Drawing.Size(77, 22);
      this.IndexnumericUpDown.TabIndex = 13;
      this.IndexnumericUpDown.ValueChanged += new System.EventHandler(this.IndexnumericUpDown_ValueChanged);
      //
      // AddResolvedButton
      //
      this.AddResolvedButton.Enabled = false;
      this.AddResolvedButton.Location = new System.Drawing.Point(9, 13);
      this.AddResolvedButton.Margin = new System.Windows.Forms.Padding(4);
      this.AddResolvedButton.Name = "AddResolvedButton";
      this.AddResolvedButton.Size = new System.Drawing.Size(136, 27);
      this.AddResolvedButton.TabIndex = 14;
      this.AddResolvedButton.Text = "Add Resolved";
      this.AddResolvedButton.UseVisualStyleBackColor = true;
      this.AddResolvedButton.Click += new System.EventHandler(this.button1_Click);
      //
      // panel1
      //
      this.panel1.Controls.Add(this.Sourcelabel);
      this.panel1.Controls.Add(this.AddResolvedButton);
      this.panel1.Controls.Add(this.IndexnumericUpDown);
      this.panel1.Controls.Add(this.Addbutton);
      this.panel1.Controls.Add(this.NametextBox);
      this.panel1.Controls.Add(this.Firstbutton);
      this.panel1.Controls.Add(this.Positionlabel);
      this.panel1.Controls.Add(this.Lastbutton);
      this.panel1.Controls.Add(this.Deletebutton);
      this.panel1.Dock = System.Windows.Forms.DockStyle.Top;
      this.panel1.Location = new System.Drawing.Point(0, 0);
      this.panel1.Name = "panel1";
      this.panel1.Size = new System.Drawing.Size(584, 105);
      this.panel1.TabIndex = 15;
      //
      // panel2
      //
      this.panel2.Controls.Add(this.structurepanel);
      this.panel2.Dock = System.Windows.Forms.DockStyle.Fill;
      this.panel2.Location = new System.Drawing.Point(0, 105);
      this.panel2.Name = "panel2";
      this.panel2.Size = new System.Drawing.Size(584, 424);
      this.panel2.TabIndex = 16;
      //
      // panel3
      //
      this.panel3.Controls.Add(this.okbutton);
      this.panel3.Controls.Add(this.cancelbutton);
      this.panel3.Dock = System.Windows.Forms.DockStyle.Bottom;
      this.panel3.Location = new System.Drawing.Point(0, 475);
      this.panel3.Name = "panel3";
      this.panel3.Size = new System.Drawing.Size(584, 54);
      this.panel3.TabIndex = 0;
      //
      // StructureResolverCustomDictionaryBrowser
      //
      this.AutoScaleDimensions = new System.Drawing.SizeF(8F, 16F);
      this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
      this.AutoSize = true;
      this.ClientSize = new System.Drawing.Size(584, 529);
      this.ControlBox = false;
      this.Controls.Add(this.panel3);
      this.Controls.Add(this.panel2);
      this.Controls.Add(this.panel1);
      this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
      this.Margin = new System.Windows.Forms.Padding(4);
      this.MaximizeBox = false;
      this.MinimizeBox = false;
      this.Name = "StructureResolverCustomDictionaryBrowser";
      this.ShowIcon = false;
      this.Text = "Structure Resolver Custom Dictionary Browser";
      this.VisibleChanged += new System.EventHandler(this.StructureResolverCustomDictionaryBrowser_VisibleChanged);
      ((System.ComponentModel.ISupportInitialize)(this.IndexnumericUpDown)).EndInit();
      this.panel1.ResumeLayout(false);
      this.panel1.PerformLayout();
      this.panel2.ResumeLayout(false);
      this.panel3.ResumeLayout(false);
      this.ResumeLayout(false);

    }

    #endregion

    private Button Deletebutton;
    private Panel structurepanel;
    private Label Sourcelabel;
    private NumericUpDown IndexnumericUpDown;
    private TextBox NametextBox;
    private Label Positionlabel;
    private Button Lastbutton;
    private Button Firstbutton;
    private Button okbutton;
    private Button cancelbutton;
    internal Button Addbutton;
    internal Button AddResolvedButton;
    private Panel panel1;
    private Panel panel2;
    private Panel panel3;
  }
}
