namespace CALSARIX.Draw.Modules.Editor.Dialogs
{
    partial class SaveAsSCSRTemplateDialog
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
            this.components = new System.ComponentModel.Container();
            this.panel3 = new System.Windows.Forms.Panel();
            this._Renderer = new CALSARIX.Draw.Renderer.Renderer();
            this.label1 = new System.Windows.Forms.Label();
            this.panel2 = new System.Windows.Forms.Panel();
            this._ClassDropDown = new System.Windows.Forms.ComboBox();
            this._CommentTextBox = new System.Windows.Forms.TextBox();
            this._CommentLabel = new System.Windows.Forms.Label();
            this.label5 = new System.Windows.Forms.Label();
            this._CancelButton = new System.Windows.Forms.Button();
            this._SaveButton = new System.Windows.Forms.Button();
            this.groupBox3 = new System.Windows.Forms.GroupBox();
            this._NatNameLabel = new System.Windows.Forms.Label();
            this._NaturalOneLetterNameTextBox = new System.Windows.Forms.TextBox();
            this._NaturalClassNameTextBox = new System.Windows.Forms.TextBox();
            this._NatClassLabel = new System.Windows.Forms.Label();
            this.classLabel = new System.Windows.Forms.Label();
            this._3LetterLabel = new System.Windows.Forms.Label();
            this._OneLetterNameTextBox = new System.Windows.Forms.TextBox();
            this._FullNameTextBox = new System.Windows.Forms.TextBox();
            this._DisplayNameTextBox = new System.Windows.Forms.TextBox();
            this._DisplayNameLabel = new System.Windows.Forms.Label();
            this._FullNameLabel = new System.Windows.Forms.Label();
            this._NameLabel = new System.Windows.Forms.Label();
            this.panel3.SuspendLayout();
            this.panel2.SuspendLayout();
            this.groupBox3.SuspendLayout();
            this.SuspendLayout();
            // 
            // panel3
            // 
            this.panel3.Anchor = System.Windows.Forms.AnchorStyles.None;
            this.panel3.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.panel3.Controls.Add(this._Renderer);
            this.panel3.Location = new System.Drawing.Point(1, 1);
            this.panel3.Name = "panel3";
            this.panel3.Size = new System.Drawing.Size(446, 193);
            this.panel3.TabIndex = 2;
            // 
            // _Renderer
            // 
            this._Renderer.AutoSizeStructure = true;
            this._Renderer.BinHexSketch = "0103000441250022437265617465642062792042494F56494120447261772031372E322E302E3430" +
    "303002040000005805000000005905000000000B0B0005417269616C780000140200";
            this._Renderer.ChimeString = "CYAAFQwAofwQWewa3CUGfz0WkMPL5qxVmFo5m76ARMjW$iB6aaSLxVPqFfcWmU6tfLeKH1QrdvPGDykjnpTxdepEC$$ko95cA0jLb4WIAxw6HmfXkesqhEEoVzNTuWwzmjsDcDgAIpBk";
            this._Renderer.CopyingEnabled = true;
            this._Renderer.DisplayOnEmpty = null;
            this._Renderer.Dock = System.Windows.Forms.DockStyle.Fill;
            this._Renderer.FileName = null;
            this._Renderer.HighlightInfo = "";
            this._Renderer.IsBitmapFromOLE = false;
            this._Renderer.Location = new System.Drawing.Point(0, 0);
            this._Renderer.MolfileString = "\n  NORVETODraw04031714402D\n\n  0  0  0     0  0            999 V3000\nM  V30 BEGIN CTAB\n" +
    "M  V30 COUNTS 0 0 0 0 0\nM  V30 END CTAB\nM  END\n";
            this._Renderer.Name = "_Renderer";
            this._Renderer.PastingEnabled = false;
            this._Renderer.PreferencesFileName = "default.xml";
            this._Renderer.RendererBorderStyle = System.Windows.Forms.ButtonBorderStyle.Inset;
            this._Renderer.Size = new System.Drawing.Size(444, 191);
            this._Renderer.SketchString = "AQMABEElACJDcmVhdGVkIGJ5IEJJT1ZJQSBEcmF3IDE3LjIuMC40MDAwAgQAAABYBQAAAABZBQAAAAAL" +
    "CwAFQXJpYWx4AAAUAgA=";
            this._Renderer.SmilesString = "";
            this._Renderer.TabIndex = 0;
            this._Renderer.URLEncodedMolfileString = "%0a++NORVETODraw04031714402D%0a%0a++0++0++0+++++0++0++++++++++++999+V3000%0aM++V3" +
    "0+BEGIN+CTAB%0aM++V30+COUNTS+0+0+0+0+0%0aM++V30+END+CTAB%0aM++END%0a";
            // 
            // label1
            // 
            this.label1.Anchor = System.Windows.Forms.AnchorStyles.None;
            this.label1.BackColor = System.Drawing.SystemColors.GradientInactiveCaption;
            this.label1.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.label1.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label1.Location = new System.Drawing.Point(1, 196);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(446, 23);
            this.label1.TabIndex = 3;
            this.label1.Text = "Template Details";
            this.label1.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // panel2
            // 
            this.panel2.Anchor = System.Windows.Forms.AnchorStyles.None;
            this.panel2.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.panel2.Controls.Add(this._ClassDropDown);
            this.panel2.Controls.Add(this._CommentTextBox);
            this.panel2.Controls.Add(this._CommentLabel);
            this.panel2.Controls.Add(this.label5);
            this.panel2.Controls.Add(this._CancelButton);
            this.panel2.Controls.Add(this._SaveButton);
            this.panel2.Controls.Add(this.groupBox3);
            this.panel2.Controls.Add(this.classLabel);
            this.panel2.Controls.Add(this._3LetterLabel);
            this.panel2.Controls.Add(this._OneLetterNameTextBox);
            this.panel2.Controls.Add(this._FullNameTextBox);
            this.panel2.Controls.Add(this._DisplayNameTextBox);
            this.panel2.Controls.Add(this._DisplayNameLabel);
            this.panel2.Controls.Add(this._FullNameLabel);
            this.panel2.Controls.Add(this._NameLabel);
            this.panel2.Location = new System.Drawing.Point(1, 221);
            this.panel2.Name = "panel2";
            this.panel2.Size = new System.Drawing.Size(446, 216);
            this.panel2.TabIndex = 5;
            // 
            // _ClassDropDown
            // 
            this._ClassDropDown.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this._ClassDropDown.FormattingEnabled = true;
            this._ClassDropDown.Location = new System.Drawing.Point(5, 23);
            this._ClassDropDown.Name = "_ClassDropDown";
            this._ClassDropDown.Size = new System.Drawing.Size(175, 21);
            this._ClassDropDown.TabIndex = 36;
            this._ClassDropDown.SelectedIndexChanged += new System.EventHandler(this._ClassDropDown_SelectedIndexChanged);
            // 
            // _CommentTextBox
            // 
            this._CommentTextBox.Anchor = System.Windows.Forms.AnchorStyles.None;
            this._CommentTextBox.Location = new System.Drawing.Point(191, 103);
            this._CommentTextBox.Multiline = true;
            this._CommentTextBox.Name = "_CommentTextBox";
            this._CommentTextBox.Size = new System.Drawing.Size(249, 61);
            this._CommentTextBox.TabIndex = 35;
            // 
            // _CommentLabel
            // 
            this._CommentLabel.AutoSize = true;
            this._CommentLabel.Location = new System.Drawing.Point(188, 87);
            this._CommentLabel.Name = "_CommentLabel";
            this._CommentLabel.Size = new System.Drawing.Size(51, 13);
            this._CommentLabel.TabIndex = 34;
            this._CommentLabel.Text = "Comment";
            // 
            // label5
            // 
            this.label5.Anchor = System.Windows.Forms.AnchorStyles.None;
            this.label5.BackColor = System.Drawing.SystemColors.ActiveCaptionText;
            this.label5.Location = new System.Drawing.Point(-2, 173);
            this.label5.Name = "label5";
            this.label5.Size = new System.Drawing.Size(457, 1);
            this.label5.TabIndex = 33;
            this.label5.Text = "label5";
            // 
            // _CancelButton
            // 
            this._CancelButton.Anchor = System.Windows.Forms.AnchorStyles.None;
            this._CancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this._CancelButton.Image = global::CALSARIX.Draw.Editor.Properties.Resources.cancel;
            this._CancelButton.Location = new System.Drawing.Point(360, 181);
            this._CancelButton.Name = "_CancelButton";
            this._CancelButton.Size = new System.Drawing.Size(81, 26);
            this._CancelButton.TabIndex = 32;
            this._CancelButton.Text = "Cancel";
            this._CancelButton.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            this._CancelButton.TextImageRelation = System.Windows.Forms.TextImageRelation.ImageBeforeText;
            this._CancelButton.UseVisualStyleBackColor = true;
            this._CancelButton.Click += new System.EventHandler(this._CancelButton_Click);
            // 
            // _SaveButton
            // 
            this._SaveButton.Anchor = System.Windows.Forms.AnchorStyles.None;
            this._SaveButton.Image = global::CALSARIX.Draw.Editor.Properties.Resources.Save1;
            this._SaveButton.Location = new System.Drawing.Point(273, 181);
            this._SaveButton.Name = "_SaveButton";
            this._SaveButton.Size = new System.Drawing.Size(81, 26);
            this._SaveButton.TabIndex = 32;
            this._SaveButton.Text = "Save";
            this._SaveButton.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            this._SaveButton.TextImageRelation = System.Windows.Forms.TextImageRelation.ImageBeforeText;
            this._SaveButton.UseVisualStyleBackColor = true;
            this._SaveButton.Click += new System.EventHandler(this._SaveButton_Click);
            // 
            // groupBox3
            // 
            this.groupBox3.Anchor = System.Windows.Forms.AnchorStyles.None;
            this.groupBox3.Controls.Add(this._NatNameLabel);
            this.groupBox3.Controls.Add(this._NaturalOneLetterNameTextBox);
            this.groupBox3.Controls.Add(this._NaturalClassNameTextBox);
            this.groupBox3.Controls.Add(this._NatClassLabel);
            this.groupBox3.Location = new System.Drawing.Point(191, 10);
            this.groupBox3.Name = "groupBox3";
            this.groupBox3.Size = new System.Drawing.Size(249, 74);
            this.groupBox3.TabIndex = 28;
            this.groupBox3.TabStop = false;
            this.groupBox3.Text = "Natural Replacement";
            // 
            // _NatNameLabel
            // 
            this._NatNameLabel.AutoSize = true;
            this._NatNameLabel.Location = new System.Drawing.Point(127, 24);
            this._NatNameLabel.Name = "_NatNameLabel";
            this._NatNameLabel.Size = new System.Drawing.Size(106, 13);
            this._NatNameLabel.TabIndex = 6;
            this._NatNameLabel.Text = "Display Name (Short)";
            // 
            // _NaturalOneLetterNameTextBox
            // 
            this._NaturalOneLetterNameTextBox.Anchor = System.Windows.Forms.AnchorStyles.None;
            this._NaturalOneLetterNameTextBox.Location = new System.Drawing.Point(129, 41);
            this._NaturalOneLetterNameTextBox.Name = "_NaturalOneLetterNameTextBox";
            this._NaturalOneLetterNameTextBox.Size = new System.Drawing.Size(111, 20);
            this._NaturalOneLetterNameTextBox.TabIndex = 7;
            // 
            // _NaturalClassNameTextBox
            // 
            this._NaturalClassNameTextBox.Anchor = System.Windows.Forms.AnchorStyles.None;
            this._NaturalClassNameTextBox.Location = new System.Drawing.Point(8, 41);
            this._NaturalClassNameTextBox.Name = "_NaturalClassNameTextBox";
            this._NaturalClassNameTextBox.Size = new System.Drawing.Size(111, 20);
            this._NaturalClassNameTextBox.TabIndex = 6;
            // 
            // _NatClassLabel
            // 
            this._NatClassLabel.AutoSize = true;
            this._NatClassLabel.Location = new System.Drawing.Point(6, 24);
            this._NatClassLabel.Name = "_NatClassLabel";
            this._NatClassLabel.Size = new System.Drawing.Size(32, 13);
            this._NatClassLabel.TabIndex = 5;
            this._NatClassLabel.Text = "Class";
            // 
            // classLabel
            // 
            this.classLabel.Anchor = System.Windows.Forms.AnchorStyles.None;
            this.classLabel.AutoSize = true;
            this.classLabel.Location = new System.Drawing.Point(2, 7);
            this.classLabel.Name = "classLabel";
            this.classLabel.Size = new System.Drawing.Size(32, 13);
            this.classLabel.TabIndex = 31;
            this.classLabel.Text = "Class";
            // 
            // _3LetterLabel
            // 
            this._3LetterLabel.Anchor = System.Windows.Forms.AnchorStyles.None;
            this._3LetterLabel.AutoSize = true;
            this._3LetterLabel.Location = new System.Drawing.Point(36, 87);
            this._3LetterLabel.Name = "_3LetterLabel";
            this._3LetterLabel.Size = new System.Drawing.Size(106, 13);
            this._3LetterLabel.TabIndex = 29;
            this._3LetterLabel.Text = "(3 letter name for AA)";
            // 
            // _OneLetterNameTextBox
            // 
            this._OneLetterNameTextBox.Anchor = System.Windows.Forms.AnchorStyles.None;
            this._OneLetterNameTextBox.BackColor = System.Drawing.Color.White;
            this._OneLetterNameTextBox.Location = new System.Drawing.Point(5, 64);
            this._OneLetterNameTextBox.Name = "_OneLetterNameTextBox";
            this._OneLetterNameTextBox.Size = new System.Drawing.Size(175, 20);
            this._OneLetterNameTextBox.TabIndex = 20;
            // 
            // _FullNameTextBox
            // 
            this._FullNameTextBox.Anchor = System.Windows.Forms.AnchorStyles.None;
            this._FullNameTextBox.Location = new System.Drawing.Point(5, 144);
            this._FullNameTextBox.Name = "_FullNameTextBox";
            this._FullNameTextBox.Size = new System.Drawing.Size(175, 20);
            this._FullNameTextBox.TabIndex = 26;
            // 
            // _DisplayNameTextBox
            // 
            this._DisplayNameTextBox.Anchor = System.Windows.Forms.AnchorStyles.None;
            this._DisplayNameTextBox.BackColor = System.Drawing.Color.White;
            this._DisplayNameTextBox.Location = new System.Drawing.Point(5, 104);
            this._DisplayNameTextBox.Name = "_DisplayNameTextBox";
            this._DisplayNameTextBox.Size = new System.Drawing.Size(175, 20);
            this._DisplayNameTextBox.TabIndex = 22;
            // 
            // _DisplayNameLabel
            // 
            this._DisplayNameLabel.Anchor = System.Windows.Forms.AnchorStyles.None;
            this._DisplayNameLabel.AutoSize = true;
            this._DisplayNameLabel.Location = new System.Drawing.Point(2, 48);
            this._DisplayNameLabel.Name = "_DisplayNameLabel";
            this._DisplayNameLabel.Size = new System.Drawing.Size(106, 13);
            this._DisplayNameLabel.TabIndex = 24;
            this._DisplayNameLabel.Text = "Display Name (Short)";
            // 
            // _FullNameLabel
            // 
            this._FullNameLabel.Anchor = System.Windows.Forms.AnchorStyles.None;
            this._FullNameLabel.AutoSize = true;
            this._FullNameLabel.Location = new System.Drawing.Point(2, 127);
            this._FullNameLabel.Name = "_FullNameLabel";
            this._FullNameLabel.Size = new System.Drawing.Size(54, 13);
            this._FullNameLabel.TabIndex = 25;
            this._FullNameLabel.Text = "Full Name";
            // 
            // _NameLabel
            // 
            this._NameLabel.Anchor = System.Windows.Forms.AnchorStyles.None;
            this._NameLabel.AutoSize = true;
            this._NameLabel.Location = new System.Drawing.Point(2, 87);
            this._NameLabel.Name = "_NameLabel";
            this._NameLabel.Size = new System.Drawing.Size(35, 13);
            this._NameLabel.TabIndex = 21;
            this._NameLabel.Text = "Name";
            // 
            // SaveAsSCSRTemplateDialog
            // 
            this.AcceptButton = this._SaveButton;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this._CancelButton;
            this.ClientSize = new System.Drawing.Size(448, 438);
            this.Controls.Add(this.panel3);
            this.Controls.Add(this.panel2);
            this.Controls.Add(this.label1);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "SaveAsSCSRTemplateDialog";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Hide;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Save Template";
            this.Load += new System.EventHandler(this.SaveAsSCSRTemplateDialog_Load);
            this.panel3.ResumeLayout(false);
            this.panel2.ResumeLayout(false);
            this.panel2.PerformLayout();
            this.groupBox3.ResumeLayout(false);
            this.groupBox3.PerformLayout();
            this.ResumeLayout(false);

        }

        #endregion

        private System.Windows.Forms.Panel panel3;
        private CALSARIX.Draw.Renderer.Renderer _Renderer;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Panel panel2;
        private System.Windows.Forms.GroupBox groupBox3;
        private System.Windows.Forms.Label _NatNameLabel;
        private System.Windows.Forms.TextBox _NaturalOneLetterNameTextBox;
        private System.Windows.Forms.TextBox _NaturalClassNameTextBox;
        private System.Windows.Forms.Label _NatClassLabel;
        private System.Windows.Forms.Label classLabel;
        private System.Windows.Forms.Label _3LetterLabel;
        private System.Windows.Forms.TextBox _OneLetterNameTextBox;
        private System.Windows.Forms.TextBox _FullNameTextBox;
        private System.Windows.Forms.TextBox _DisplayNameTextBox;
        private System.Windows.Forms.Label _DisplayNameLabel;
        private System.Windows.Forms.Label _FullNameLabel;
        private System.Windows.Forms.Label _NameLabel;
        private System.Windows.Forms.Button _CancelButton;
        private System.Windows.Forms.Button _SaveButton;
        private System.Windows.Forms.Label label5;
        private System.Windows.Forms.TextBox _CommentTextBox;
        private System.Windows.Forms.Label _CommentLabel;
        private System.Windows.Forms.ComboBox _ClassDropDown;
    }
}
