using CALSARIX.Draw.Gui;
namespace CALSARIX.Draw.Modules.Editor.Dialogs.RunChemCheck
{
    partial class RunChemCheckDialog
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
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
            this.panel1 = new System.Windows.Forms.Panel();
            this._cancelbutton = new System.Windows.Forms.Button();
            this._recheckbutton = new System.Windows.Forms.Button();
            this._continuebutton = new System.Windows.Forms.Button();
            this._okbutton = new System.Windows.Forms.Button();
            this._checkTabControl = new System.Windows.Forms.TabControl();
            this.CheckTabPage = new System.Windows.Forms.TabPage();
            this.panel2 = new System.Windows.Forms.Panel();
            this._persistentcheckBox = new System.Windows.Forms.CheckBox();
            this.label2 = new System.Windows.Forms.Label();
            this.registrationRadioButton = new System.Windows.Forms.RadioButton();
            this.queryRadioButton = new System.Windows.Forms.RadioButton();
            this.panel4 = new System.Windows.Forms.Panel();
            this.resultLabel = new System.Windows.Forms.Label();
            this.SettingsTabPage = new System.Windows.Forms.TabPage();
            this.label1 = new System.Windows.Forms.Label();
            this.OverlappingBondsCheckBox = new System.Windows.Forms.CheckBox();
            this.RgroupDefCheckBox = new System.Windows.Forms.CheckBox();
            this.V3000FormatCheckBox = new System.Windows.Forms.CheckBox();
            this._overlappingAtomscheckBox = new System.Windows.Forms.CheckBox();
            this._badValenceCheckBox = new System.Windows.Forms.CheckBox();
            this._generalCheckBox = new System.Windows.Forms.CheckBox();
            this.panel1.SuspendLayout();
            this._checkTabControl.SuspendLayout();
            this.CheckTabPage.SuspendLayout();
            this.panel2.SuspendLayout();
            this.panel4.SuspendLayout();
            this.SettingsTabPage.SuspendLayout();
            this.SuspendLayout();
            // 
            // panel1
            // 
            this.panel1.BackColor = System.Drawing.Color.Transparent;
            this.panel1.Controls.Add(this._cancelbutton);
            this.panel1.Controls.Add(this._recheckbutton);
            this.panel1.Controls.Add(this._continuebutton);
            this.panel1.Controls.Add(this._okbutton);
            this.panel1.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.panel1.Location = new System.Drawing.Point(0, 373);
            this.panel1.Name = "panel1";
            this.panel1.Size = new System.Drawing.Size(406, 47);
            this.panel1.TabIndex = 0;
            // 
            // _cancelbutton
            // 
            this._cancelbutton.Location = new System.Drawing.Point(315, 12);
            this._cancelbutton.Name = "_cancelbutton";
            this._cancelbutton.Size = new System.Drawing.Size(75, 23);
            this._cancelbutton.TabIndex = 3;
            this._cancelbutton.Text = "&Cancel";
            this._cancelbutton.UseVisualStyleBackColor = true;
            this._cancelbutton.Click += new System.EventHandler(this.Cancelbutton_Click);
            // 
            // _recheckbutton
            // 
            this._recheckbutton.Location = new System.Drawing.Point(233, 12);
            this._recheckbutton.Name = "_recheckbutton";
            this._recheckbutton.Size = new System.Drawing.Size(75, 23);
            this._recheckbutton.TabIndex = 2;
            this._recheckbutton.Text = "Recheck";
            this._recheckbutton.UseVisualStyleBackColor = true;
            this._recheckbutton.Click += new System.EventHandler(this._recheckbutton_Click);
            // 
            // _continuebutton
            // 
            this._continuebutton.Location = new System.Drawing.Point(152, 12);
            this._continuebutton.Name = "_continuebutton";
            this._continuebutton.Size = new System.Drawing.Size(75, 23);
            this._continuebutton.TabIndex = 1;
            this._continuebutton.Text = "Continue";
            this._continuebutton.UseVisualStyleBackColor = true;
            this._continuebutton.Click += new System.EventHandler(this._continuebutton_Click);
            // 
            // _okbutton
            // 
            this._okbutton.Location = new System.Drawing.Point(316, 12);
            this._okbutton.Name = "_okbutton";
            this._okbutton.Size = new System.Drawing.Size(75, 23);
            this._okbutton.TabIndex = 0;
            this._okbutton.Text = "&OK";
            this._okbutton.UseVisualStyleBackColor = true;
            this._okbutton.Click += new System.EventHandler(this.Okbutton_Click);
            // 
            // _checkTabControl
            // 
            this._checkTabControl.Controls.Add(this.CheckTabPage);
            this._checkTabControl.Controls.Add(this.SettingsTabPage);
            this._checkTabControl.Dock = System.Windows.Forms.DockStyle.Fill;
            this._checkTabControl.Location = new System.Drawing.Point(0, 0);
            this._checkTabControl.Name = "_checkTabControl";
            this._checkTabControl.SelectedIndex = 0;
            this._checkTabControl.Size = new System.Drawing.Size(406, 373);
            this._checkTabControl.TabIndex = 7;
            this._checkTabControl.SelectedIndexChanged += new System.EventHandler(this.checkTabControl_SelectedIndexChanged);
            // 
            // CheckTabPage
            // 
            this.CheckTabPage.BackColor = System.Drawing.Color.Transparent;
            this.CheckTabPage.Controls.Add(this.panel2);
            this.CheckTabPage.Controls.Add(this.panel4);
            this.CheckTabPage.Location = new System.Drawing.Point(4, 22);
            this.CheckTabPage.Name = "CheckTabPage";
            this.CheckTabPage.Padding = new System.Windows.Forms.Padding(3);
            this.CheckTabPage.Size = new System.Drawing.Size(398, 347);
            this.CheckTabPage.TabIndex = 0;
            this.CheckTabPage.Text = "Check";
            // 
            // panel2
            // 
            this.panel2.BackColor = System.Drawing.SystemColors.Control;
            this.panel2.Controls.Add(this._persistentcheckBox);
            this.panel2.Controls.Add(this.label2);
            this.panel2.Controls.Add(this.registrationRadioButton);
            this.panel2.Controls.Add(this.queryRadioButton);
            this.panel2.Dock = System.Windows.Forms.DockStyle.Fill;
            this.panel2.Location = new System.Drawing.Point(3, 3);
            this.panel2.Name = "panel2";
            this.panel2.Size = new System.Drawing.Size(392, 211);
            this.panel2.TabIndex = 9;
            // 
            // _persistentcheckBox
            // 
            this._persistentcheckBox.AutoSize = true;
            this._persistentcheckBox.Location = new System.Drawing.Point(11, 180);
            this._persistentcheckBox.Name = "_persistentcheckBox";
            this._persistentcheckBox.Size = new System.Drawing.Size(239, 17);
            this._persistentcheckBox.TabIndex = 11;
            this._persistentcheckBox.Text = "Remove persistent collection before continue";
            this._persistentcheckBox.UseVisualStyleBackColor = true;
            this._persistentcheckBox.CheckedChanged += new System.EventHandler(this._persistentcheckBox_CheckedChanged);
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label2.Location = new System.Drawing.Point(16, 17);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(131, 16);
            this.label2.TabIndex = 10;
            this.label2.Text = "Validate Structure";
            // 
            // registrationRadioButton
            // 
            this.registrationRadioButton.AutoSize = true;
            this.registrationRadioButton.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.registrationRadioButton.Location = new System.Drawing.Point(16, 69);
            this.registrationRadioButton.Name = "registrationRadioButton";
            this.registrationRadioButton.Size = new System.Drawing.Size(110, 20);
            this.registrationRadioButton.TabIndex = 9;
            this.registrationRadioButton.TabStop = true;
            this.registrationRadioButton.Text = "for registration";
            this.registrationRadioButton.UseVisualStyleBackColor = true;
            this.registrationRadioButton.CheckedChanged += new System.EventHandler(this.registrationRadioButton_CheckedChanged);
            // 
            // queryRadioButton
            // 
            this.queryRadioButton.AutoSize = true;
            this.queryRadioButton.Checked = true;
            this.queryRadioButton.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.queryRadioButton.Location = new System.Drawing.Point(16, 41);
            this.queryRadioButton.Name = "queryRadioButton";
            this.queryRadioButton.Size = new System.Drawing.Size(78, 20);
            this.queryRadioButton.TabIndex = 8;
            this.queryRadioButton.TabStop = true;
            this.queryRadioButton.Text = "for query";
            this.queryRadioButton.UseVisualStyleBackColor = true;
            this.queryRadioButton.CheckedChanged += new System.EventHandler(this.queryRadioButton_CheckedChanged);
            // 
            // panel4
            // 
            this.panel4.BackColor = System.Drawing.SystemColors.Control;
            this.panel4.Controls.Add(this.resultLabel);
            this.panel4.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.panel4.Location = new System.Drawing.Point(3, 214);
            this.panel4.Name = "panel4";
            this.panel4.Size = new System.Drawing.Size(392, 130);
            this.panel4.TabIndex = 8;
            // 
            // resultLabel
            // 
            this.resultLabel.AutoSize = true;
            this.resultLabel.Location = new System.Drawing.Point(18, 19);
            this.resultLabel.Name = "resultLabel";
            this.resultLabel.Size = new System.Drawing.Size(86, 13);
            this.resultLabel.TabIndex = 14;
            this.resultLabel.Text = "Structure is Valid";
            // 
            // SettingsTabPage
            // 
            this.SettingsTabPage.BackColor = System.Drawing.Color.Transparent;
            this.SettingsTabPage.Controls.Add(this.label1);
            this.SettingsTabPage.Controls.Add(this.OverlappingBondsCheckBox);
            this.SettingsTabPage.Controls.Add(this.RgroupDefCheckBox);
            this.SettingsTabPage.Controls.Add(this.V3000FormatCheckBox);
            this.SettingsTabPage.Controls.Add(this._overlappingAtomscheckBox);
            this.SettingsTabPage.Controls.Add(this._badValenceCheckBox);
            this.SettingsTabPage.Controls.Add(this._generalCheckBox);
            this.SettingsTabPage.Location = new System.Drawing.Point(4, 22);
            this.SettingsTabPage.Name = "SettingsTabPage";
            this.SettingsTabPage.Padding = new System.Windows.Forms.Padding(3);
            this.SettingsTabPage.Size = new System.Drawing.Size(398, 347);
            this.SettingsTabPage.TabIndex = 1;
            this.SettingsTabPage.Text = "Settings";
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label1.Location = new System.Drawing.Point(14, 14);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(254, 16);
            this.label1.TabIndex = 20;
            this.label1.Text = "Select to include Chem Check tests:";
            // 
            // OverlappingBondsCheckBox
            // 
            this.OverlappingBondsCheckBox.AutoSize = true;
            this.OverlappingBondsCheckBox.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.OverlappingBondsCheckBox.Location = new System.Drawing.Point(14, 129);
            this.OverlappingBondsCheckBox.Name = "OverlappingBondsCheckBox";
            this.OverlappingBondsCheckBox.Size = new System.Drawing.Size(142, 20);
            this.OverlappingBondsCheckBox.TabIndex = 19;
            this.OverlappingBondsCheckBox.Tag = "BONDOVERLAP";
            this.OverlappingBondsCheckBox.Text = "Overlapping bonds";
            this.OverlappingBondsCheckBox.UseVisualStyleBackColor = true;
            this.OverlappingBondsCheckBox.CheckedChanged += new System.EventHandler(this.checkBox_CheckedChanged);
            // 
            // RgroupDefCheckBox
            // 
            this.RgroupDefCheckBox.AutoSize = true;
            this.RgroupDefCheckBox.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.RgroupDefCheckBox.Location = new System.Drawing.Point(14, 179);
            this.RgroupDefCheckBox.Name = "RgroupDefCheckBox";
            this.RgroupDefCheckBox.Size = new System.Drawing.Size(217, 20);
            this.RgroupDefCheckBox.TabIndex = 18;
            this.RgroupDefCheckBox.Tag = "RXNWITHRGROUP";
            this.RgroupDefCheckBox.Text = "Reaction has Rgroup definitions";
            this.RgroupDefCheckBox.UseVisualStyleBackColor = true;
            this.RgroupDefCheckBox.CheckedChanged += new System.EventHandler(this.checkBox_CheckedChanged);
            // 
            // V3000FormatCheckBox
            // 
            this.V3000FormatCheckBox.AutoSize = true;
            this.V3000FormatCheckBox.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.V3000FormatCheckBox.Location = new System.Drawing.Point(14, 154);
            this.V3000FormatCheckBox.Name = "V3000FormatCheckBox";
            this.V3000FormatCheckBox.Size = new System.Drawing.Size(242, 20);
            this.V3000FormatCheckBox.TabIndex = 17;
            this.V3000FormatCheckBox.Tag = "V3000CHECK";
            this.V3000FormatCheckBox.Text = "Structure needs V3000 molfile format";
            this.V3000FormatCheckBox.UseVisualStyleBackColor = true;
            this.V3000FormatCheckBox.CheckedChanged += new System.EventHandler(this.checkBox_CheckedChanged);
            // 
            // _overlappingAtomscheckBox
            // 
            this._overlappingAtomscheckBox.AutoSize = true;
            this._overlappingAtomscheckBox.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this._overlappingAtomscheckBox.Location = new System.Drawing.Point(14, 104);
            this._overlappingAtomscheckBox.Name = "_overlappingAtomscheckBox";
            this._overlappingAtomscheckBox.Size = new System.Drawing.Size(141, 20);
            this._overlappingAtomscheckBox.TabIndex = 16;
            this._overlappingAtomscheckBox.Tag = "ATOMOVERLAP";
            this._overlappingAtomscheckBox.Text = "Overlapping atoms";
            this._overlappingAtomscheckBox.UseVisualStyleBackColor = true;
            this._overlappingAtomscheckBox.CheckedChanged += new System.EventHandler(this.checkBox_CheckedChanged);
            // 
            // _badValenceCheckBox
            // 
            this._badValenceCheckBox.AutoSize = true;
            this._badValenceCheckBox.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this._badValenceCheckBox.Location = new System.Drawing.Point(14, 79);
            this._badValenceCheckBox.Name = "_badValenceCheckBox";
            this._badValenceCheckBox.Size = new System.Drawing.Size(103, 20);
            this._badValenceCheckBox.TabIndex = 15;
            this._badValenceCheckBox.Tag = "VALENCECHECK";
            this._badValenceCheckBox.Text = "Bad valence";
            this._badValenceCheckBox.UseVisualStyleBackColor = true;
            this._badValenceCheckBox.CheckedChanged += new System.EventHandler(this.checkBox_CheckedChanged);
            // 
            // _generalCheckBox
            // 
            this._generalCheckBox.AutoSize = true;
            this._generalCheckBox.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this._generalCheckBox.Location = new System.Drawing.Point(14, 54);
            this._generalCheckBox.Name = "_generalCheckBox";
            this._generalCheckBox.Size = new System.Drawing.Size(104, 20);
            this._generalCheckBox.TabIndex = 14;
            this._generalCheckBox.Tag = "CHECK";
            this._generalCheckBox.Text = "Query Check";
            this._generalCheckBox.UseVisualStyleBackColor = true;
            this._generalCheckBox.CheckedChanged += new System.EventHandler(this.checkBox_CheckedChanged);
            // 
            // RunChemCheckDialog
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.BackColor = System.Drawing.SystemColors.Control;
            this.ClientSize = new System.Drawing.Size(406, 420);
            this.Controls.Add(this._checkTabControl);
            this.Controls.Add(this.panel1);
            this.Name = "RunChemCheckDialog";
            this.ShowIcon = false;
            this.Text = "Chem Check";
            this.VisibleChanged += new System.EventHandler(this.RunChemCheckDialog_VisibleChanged);
            this.Closing += new System.ComponentModel.CancelEventHandler(this.RunChemCheckDialog_Closing);
            this.panel1.ResumeLayout(false);
            this._checkTabControl.ResumeLayout(false);
            this.CheckTabPage.ResumeLayout(false);
            this.panel2.ResumeLayout(false);
            this.panel2.PerformLayout();
            this.panel4.ResumeLayout(false);
            this.panel4.PerformLayout();
            this.SettingsTabPage.ResumeLayout(false);
            this.SettingsTabPage.PerformLayout();
            this.ResumeLayout(false);

        }

        #endregion
        private System.Windows.Forms.Panel panel1;
        private System.Windows.Forms.Button _cancelbutton;
        private System.Windows.Forms.Button _recheckbutton;
        private System.Windows.Forms.Button _continuebutton;
        private System.Windows.Forms.Button _okbutton;
        private System.Windows.Forms.TabControl _checkTabControl;
        private System.Windows.Forms.TabPage CheckTabPage;
        private System.Windows.Forms.TabPage SettingsTabPage;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.CheckBox OverlappingBondsCheckBox;
        private System.Windows.Forms.CheckBox RgroupDefCheckBox;
        private System.Windows.Forms.CheckBox V3000FormatCheckBox;
        private System.Windows.Forms.CheckBox _overlappingAtomscheckBox;
        private System.Windows.Forms.CheckBox _badValenceCheckBox;
        private System.Windows.Forms.CheckBox _generalCheckBox;
        private System.Windows.Forms.Panel panel2;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.RadioButton registrationRadioButton;
        private System.Windows.Forms.RadioButton queryRadioButton;
        private System.Windows.Forms.Panel panel4;
        private System.Windows.Forms.Label resultLabel;
        internal System.Windows.Forms.CheckBox _persistentcheckBox;
    }
}
