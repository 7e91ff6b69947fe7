/*
 * Designer-built form for attached data, exposing field, operator and data combos, a data text box
 * and a unit label for callers to fill and read.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace CALSARIX.Draw.Modules.Editor.Tools
{
  [EditorBrowsable(EditorBrowsableState.Never)]
  public class DataSgroupDialog : CALSARIX.Draw.Gui.PropertiesDialog
	{
    private System.Windows.Forms.Label label1;
    private System.Windows.Forms.Label label2;
    private System.Windows.Forms.Label label3;
    public System.Windows.Forms.ComboBox FieldCombo;
    public System.Windows.Forms.ComboBox OperatorCombo;
    /// <summary>
    /// DataCombo and DataTextbox sit at the same position, 8,144.
    /// </summary>
    public System.Windows.Forms.ComboBox DataCombo;
    /// <summary>
    /// OKButton is the AcceptButton but sets no DialogResult, while button2 is the CancelButton and
    /// returns Cancel.
    /// </summary>
    public System.Windows.Forms.Button OKButton;
    private System.Windows.Forms.Button button2;
    public System.Windows.Forms.Label UnitLabel;
    public System.Windows.Forms.TextBox DataTextbox;
    private System.Windows.Forms.GroupBox TagGroup;
    private System.Windows.Forms.Label TagCharLabel;
    /// <summary>
    /// MaxLength limits this box to one character, and its TextChanged handler toggles TagPosCombo.
    /// </summary>
    internal System.Windows.Forms.TextBox TagCharTextBox;
    private System.Windows.Forms.Label TagPosLabel;
    internal System.Windows.Forms.ComboBox TagPosCombo;

    private System.ComponentModel.Container components = null;
    public DataSgroupDialog(Form owner, string title) : base(owner, title)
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

 		private void InitializeComponent()
		{
      this.label1 = new System.Windows.Forms.Label();
      this.label2 = new System.Windows.Forms.Label();
      this.label3 = new System.Windows.Forms.Label();
      this.FieldCombo = new System.Windows.Forms.ComboBox();
      this.OperatorCombo = new System.Windows.Forms.ComboBox();
      this.DataCombo = new System.Windows.Forms.ComboBox();
      this.OKButton = new System.Windows.Forms.Button();
      this.button2 = new System.Windows.Forms.Button();
      this.UnitLabel = new System.Windows.Forms.Label();
      this.DataTextbox = new System.Windows.Forms.TextBox();
      this.TagGroup = new System.Windows.Forms.GroupBox();
      this.TagPosCombo = new System.Windows.Forms.ComboBox();
      this.TagPosLabel = new System.Windows.Forms.Label();
      this.TagCharTextBox = new System.Windows.Forms.TextBox();
      this.TagCharLabel = new System.Windows.Forms.Label();
      this.TagGroup.SuspendLayout();
      this.SuspendLayout();
      // 
      // label1
      // 
      this.label1.Location = new System.Drawing.Point(8, 8);
      this.label1.Name = "label1";
      this.label1.Size = new System.Drawing.Size(160, 23);
      this.label1.TabIndex = 0;
      this.label1.Text = "Field Name:";
      // 
      // label2
      // 
      this.label2.Location = new System.Drawing.Point(8, 64);
      this.label2.Name = "label2";
      this.label2.Size = new System.Drawing.Size(176, 23);
      this.label2.TabIndex = 1;
      this.label2.Text = "Operator (SSS search only) :";
      // 
      // label3
      // 
      this.label3.Location = new System.Drawing.Point(8, 120);
      this.label3.Name = "label3";
      this.label3.Size = new System.Drawing.Size(144, 23);
      this.label3.TabIndex = 2;
      this.label3.Text = "Data:";
      // 
      // FieldCombo
      // 
      this.FieldCombo.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
      this.FieldCombo.Location = new System.Drawing.Point(8, 32);
      this.FieldCombo.Name = "FieldCombo";
      this.FieldCombo.Size = new System.Drawing.Size(168, 21);
      this.FieldCombo.TabIndex = 3;
      // 
      // OperatorCombo
      // 
      this.OperatorCombo.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
      this.OperatorCombo.Location = new System.Drawing.Point(8, 88);
      this.OperatorCombo.Name = "OperatorCombo";
      this.OperatorCombo.Size = new System.Drawing.Size(121, 21);
      this.OperatorCombo.TabIndex = 4;
      // 
      // DataCombo
      // 
      this.DataCombo.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
      this.DataCombo.Location = new System.Drawing.Point(8, 144);
      this.DataCombo.Name = "DataCombo";
      this.DataCombo.Size = new System.Drawing.Size(121, 21);
      this.DataCombo.TabIndex = 5;
      // 
      // OKButton
      // 
      this.OKButton.Location = new System.Drawing.Point(48, 232);
      this.OKButton.Name = "OKButton";
      this.OKButton.Size = new System.Drawing.Size(75, 23);
      this.OKButton.TabIndex = 6;
      this.OKButton.Text = "&OK";
      // 
      // button2
      // 
      this.button2.DialogResult = System.Windows.Forms.DialogResult.Cancel;
      this.button2.Location = new System.Drawing.Point(128, 232);
      this.button2.Name = "button2";
      this.button2.Size = new System.Drawing.Size(75, 23);
      this.button2.TabIndex = 7;
      this.button2.Text = "&Cancel";
      // 
      // UnitLabel
      // 
      this.UnitLabel.Location = new System.Drawing.Point(136, 144);
      this.UnitLabel.Name = "UnitLabel";
      this.UnitLabel.Size = new System.Drawing.Size(100, 23);
      this.UnitLabel.TabIndex = 8;
      this.UnitLabel.Text = "UnitLabel";
      this.UnitLabel.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
      // 
      // DataTextbox
      // 
      this.DataTextbox.Location = new System.Drawing.Point(8, 144);
      this.DataTextbox.MaxLength = 500;
      this.DataTextbox.Name = "DataTextbox";
      this.DataTextbox.Size = new System.Drawing.Size(128, 20);
      this.DataTextbox.TabIndex = 9;
      this.DataTextbox.Text = "textBox1";
      // 
      // TagGroup
      // 
      this.TagGroup.Controls.Add(this.TagPosCombo);
      this.TagGroup.Controls.Add(this.TagPosLabel);
      this.TagGroup.Controls.Add(this.TagCharTextBox);
      this.TagGroup.Controls.Add(this.TagCharLabel);
      this.TagGroup.Location = new System.Drawing.Point(8, 176);
      this.TagGroup.Name = "TagGroup";
      this.TagGroup.Size = new System.Drawing.Size(248, 48);
      this.TagGroup.TabIndex = 10;
      this.TagGroup.TabStop = false;
      this.TagGroup.Text = "Tag";
      // 
      // TagPosCombo
      // 
      this.TagPosCombo.Enabled = false;
      this.TagPosCombo.Items.AddRange(new object[] {
            "Auto",
            "Top left",
            "Top center",
            "Top right",
            "Center left",
            "Center",
            "Center right",
            "Bottom left",
            "Bottom center",
            "Bottom right"});
      this.TagPosCombo.Location = new System.Drawing.Point(152, 16);
      this.TagPosCombo.Name = "TagPosCombo";
      this.TagPosCombo.Size = new System.Drawing.Size(88, 21);
      this.TagPosCombo.TabIndex = 3;
      this.TagPosCombo.Text = "Auto";
      // 
      // TagPosLabel
      // 
      this.TagPosLabel.Location = new System.Drawing.Point(104, 16);
      this.TagPosLabel.Name = "TagPosLabel";
      this.TagPosLabel.Size = new System.Drawing.Size(48, 24);
      this.TagPosLabel.TabIndex = 2;
      this.TagPosLabel.Text = "Position:";
      this.TagPosLabel.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
      // 
      // TagCharTextBox
      // 
      this.TagCharTextBox.Location = new System.Drawing.Point(64, 16);
      this.TagCharTextBox.MaxLength = 1;
      this.TagCharTextBox.Name = "TagCharTextBox";
      this.TagCharTextBox.Size = new System.Drawing.Size(24, 20);
      this.TagCharTextBox.TabIndex = 1;
      this.TagCharTextBox.TextChanged += new System.EventHandler(this.TagCharTextBox_TextChanged);
      // 
      // TagCharLabel
      // 
      this.TagCharLabel.Location = new System.Drawing.Point(8, 16);
      this.TagCharLabel.Name = "TagCharLabel";
      this.TagCharLabel.Size = new System.Drawing.Size(64, 24);
      this.TagCharLabel.TabIndex = 0;
      this.TagCharLabel.Text = "Character:";
      this.TagCharLabel.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
      // 
      // DataSgroupDialog
      // 
      this.AcceptButton = this.OKButton;
      this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
      this.CancelButton = this.button2;
      this.ClientSize = new System.Drawing.Size(258, 268);
      this.Controls.Add(this.TagGroup);
      this.Controls.Add(this.DataTextbox);
      this.Controls.Add(this.UnitLabel);
      this.Controls.Add(this.button2);
      this.Controls.Add(this.OKButton);
      this.Controls.Add(this.DataCombo);
      this.Controls.Add(this.OperatorCombo);
      this.Controls.Add(this.FieldCombo);
      this.Controls.Add(this.label3);
      this.Controls.Add(this.label2);
      this.Controls.Add(this.label1);
      this.Name = "DataSgroupDialog";
      this.Text = "Attached Data";
      this.TagGroup.ResumeLayout(false);
      this.TagGroup.PerformLayout();
      this.ResumeLayout(false);
      this.PerformLayout();

    }
    void TagCharTextBox_TextChanged(object sender, EventArgs e)
    {
      // The position list, which starts at Auto, is usable only while a tag character is present;
      // clearing the box disables it again.
      if (this.TagCharTextBox.Text.Length > 0)
      {
        this.TagPosCombo.Enabled = true;
      }
      else
      {
        this.TagPosCombo.Enabled = false;
      }
    }
  }
}
