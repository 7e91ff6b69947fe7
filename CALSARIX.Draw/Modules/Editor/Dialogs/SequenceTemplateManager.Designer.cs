namespace CALSARIX.Draw.Modules.Editor.Dialogs
{
	partial class SequenceTemplateManager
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
			global::System.ComponentModel.ComponentResourceManager resources = new global::System.ComponentModel.ComponentResourceManager(typeof(SequenceTemplateManager));
			this.applyButton = new System.Windows.Forms.Button();
			this.ToolbarTypeCombo = new System.Windows.Forms.ComboBox();
			this.label1 = new System.Windows.Forms.Label();
			this.AbbreviationListView = new System.Windows.Forms.ListView();
			this.oneLetterHeader = new System.Windows.Forms.ColumnHeader();
			this.displayNameHeader = new System.Windows.Forms.ColumnHeader();
			this.fullNameHeader = new System.Windows.Forms.ColumnHeader();
			this.classHeader = new System.Windows.Forms.ColumnHeader();
			this.NaterPlace = new System.Windows.Forms.ColumnHeader();
			this.commentHeader1 = new System.Windows.Forms.ColumnHeader();
			this.groupBox1 = new System.Windows.Forms.GroupBox();
			this.groupBox3 = new System.Windows.Forms.GroupBox();
			this.label15 = new System.Windows.Forms.Label();
			this.natreOneLetterNameText = new System.Windows.Forms.TextBox();
			this.natreClassNameText = new System.Windows.Forms.TextBox();
			this.label14 = new System.Windows.Forms.Label();
			this.classLabel = new System.Windows.Forms.Label();
			this.classNameText = new System.Windows.Forms.TextBox();
			this.label11 = new System.Windows.Forms.Label();
			this.label13 = new System.Windows.Forms.Label();
			this.label10 = new System.Windows.Forms.Label();
			this.pasteButton = new System.Windows.Forms.Button();
			this.groupBoxAttachmentAtom = new System.Windows.Forms.GroupBox();
			this.label12 = new System.Windows.Forms.Label();
			this.label5 = new System.Windows.Forms.Label();
			this.textBxLeavingGroupName = new System.Windows.Forms.TextBox();
			this.label7 = new System.Windows.Forms.Label();
			this.comboBxDirection = new System.Windows.Forms.ComboBox();
			this.label8 = new System.Windows.Forms.Label();
			this.numericUpDown1 = new System.Windows.Forms.NumericUpDown();
			this.label9 = new System.Windows.Forms.Label();
			this.groupBox2 = new System.Windows.Forms.GroupBox();
			this.ResetButton = new System.Windows.Forms.Button();
			this.AddAsNewButton = new System.Windows.Forms.Button();
			this.RemoveButton = new System.Windows.Forms.Button();
			this.UpdateButton = new System.Windows.Forms.Button();
			this.commentText = new System.Windows.Forms.TextBox();
			this.oneLetterNameText = new System.Windows.Forms.TextBox();
			this.fullNameText = new System.Windows.Forms.TextBox();
			this.displayNameText = new System.Windows.Forms.TextBox();
			this.label6 = new System.Windows.Forms.Label();
			this.label4 = new System.Windows.Forms.Label();
			this.label3 = new System.Windows.Forms.Label();
			this.label2 = new System.Windows.Forms.Label();
			this.checkBox_attachments = new System.Windows.Forms.CheckBox();
			this.EditableLabel = new System.Windows.Forms.Label();
			this.exportButton = new System.Windows.Forms.Button();
			this.groupBox1.SuspendLayout();
			this.groupBox3.SuspendLayout();
			this.groupBoxAttachmentAtom.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.numericUpDown1)).BeginInit();
			this.SuspendLayout();
			// 
			// applyButton
			// 
			this.applyButton.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.applyButton.Location = new System.Drawing.Point(707, 682);
			this.applyButton.Name = "applyButton";
			this.applyButton.Size = new System.Drawing.Size(63, 23);
			this.applyButton.TabIndex = 9;
			this.applyButton.Text = "&Close";
			this.applyButton.UseVisualStyleBackColor = true;
			// 
			// ToolbarTypeCombo
			// 
			this.ToolbarTypeCombo.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.ToolbarTypeCombo.FormattingEnabled = true;
			this.ToolbarTypeCombo.Location = new System.Drawing.Point(73, 21);
			this.ToolbarTypeCombo.Name = "ToolbarTypeCombo";
			this.ToolbarTypeCombo.Size = new System.Drawing.Size(284, 21);
			this.ToolbarTypeCombo.TabIndex = 7;
			this.ToolbarTypeCombo.SelectedIndexChanged += new System.EventHandler(this.ToolbarTypeCombo_SelectedIndexChanged);
			// 
			// label1
			// 
			this.label1.AutoSize = true;
			this.label1.Location = new System.Drawing.Point(16, 24);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(31, 13);
			this.label1.TabIndex = 8;
			this.label1.Text = "Type";
			// 
			// AbbreviationListView
			// 
			this.AbbreviationListView.AllowColumnReorder = true;
			this.AbbreviationListView.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.oneLetterHeader,
            this.displayNameHeader,
            this.fullNameHeader,
            this.classHeader,
            this.NaterPlace,
            this.commentHeader1});
			this.AbbreviationListView.FullRowSelect = true;
			this.AbbreviationListView.GridLines = true;
			this.AbbreviationListView.Location = new System.Drawing.Point(10, 58);
			this.AbbreviationListView.MultiSelect = false;
			this.AbbreviationListView.Name = "AbbreviationListView";
			this.AbbreviationListView.Size = new System.Drawing.Size(763, 181);
			this.AbbreviationListView.Sorting = System.Windows.Forms.SortOrder.Ascending;
			this.AbbreviationListView.TabIndex = 9;
			this.AbbreviationListView.UseCompatibleStateImageBehavior = false;
			this.AbbreviationListView.View = System.Windows.Forms.View.Details;
			this.AbbreviationListView.SelectedIndexChanged += new System.EventHandler(this.AbbreviationListView_SelectedIndexChanged);
			// 
			// oneLetterHeader
			// 
			this.oneLetterHeader.Text = "Display Name (Short)";
			this.oneLetterHeader.Width = 120;
			// 
			// displayNameHeader
			// 
			this.displayNameHeader.Text = "Name (3-letter)";
			this.displayNameHeader.Width = 120;
			// 
			// fullNameHeader
			// 
			this.fullNameHeader.Text = "Full Name";
			this.fullNameHeader.Width = 110;
			// 
			// classHeader
			// 
			this.classHeader.Text = "Class";
			this.classHeader.Width = 80;
			// 
			// NaterPlace
			// 
			this.NaterPlace.Text = "Natural Replacement";
			this.NaterPlace.Width = 120;
			// 
			// commentHeader1
			// 
			this.commentHeader1.Text = "Comment";
			this.commentHeader1.Width = 190;
			// 
			// groupBox1
			// 
			this.groupBox1.Controls.Add(this.groupBox3);
			this.groupBox1.Controls.Add(this.classLabel);
			this.groupBox1.Controls.Add(this.classNameText);
			this.groupBox1.Controls.Add(this.label11);
			this.groupBox1.Controls.Add(this.label13);
			this.groupBox1.Controls.Add(this.label10);
			this.groupBox1.Controls.Add(this.pasteButton);
			this.groupBox1.Controls.Add(this.groupBoxAttachmentAtom);
			this.groupBox1.Controls.Add(this.groupBox2);
			this.groupBox1.Controls.Add(this.ResetButton);
			this.groupBox1.Controls.Add(this.AddAsNewButton);
			this.groupBox1.Controls.Add(this.RemoveButton);
			this.groupBox1.Controls.Add(this.UpdateButton);
			this.groupBox1.Controls.Add(this.commentText);
			this.groupBox1.Controls.Add(this.oneLetterNameText);
			this.groupBox1.Controls.Add(this.fullNameText);
			this.groupBox1.Controls.Add(this.displayNameText);
			this.groupBox1.Controls.Add(this.label6);
			this.groupBox1.Controls.Add(this.label4);
			this.groupBox1.Controls.Add(this.label3);
			this.groupBox1.Controls.Add(this.label2);
			this.groupBox1.Controls.Add(this.checkBox_attachments);
			this.groupBox1.Location = new System.Drawing.Point(13, 258);
			this.groupBox1.Name = "groupBox1";
			this.groupBox1.Size = new System.Drawing.Size(755, 415);
			this.groupBox1.TabIndex = 10;
			this.groupBox1.TabStop = false;
			this.groupBox1.Text = "Template Detail";
			// 
			// groupBox3
			// 
			this.groupBox3.Controls.Add(this.label15);
			this.groupBox3.Controls.Add(this.natreOneLetterNameText);
			this.groupBox3.Controls.Add(this.natreClassNameText);
			this.groupBox3.Controls.Add(this.label14);
			this.groupBox3.Location = new System.Drawing.Point(290, 180);
			this.groupBox3.Name = "groupBox3";
			this.groupBox3.Size = new System.Drawing.Size(451, 52);
			this.groupBox3.TabIndex = 5;
			this.groupBox3.TabStop = false;
			this.groupBox3.Text = "Natural Replacement";
			// 
			// label15
			// 
			this.label15.AutoSize = true;
			this.label15.Location = new System.Drawing.Point(156, 25);
			this.label15.Name = "label15";
			this.label15.Size = new System.Drawing.Size(106, 13);
			this.label15.TabIndex = 6;
			this.label15.Text = "Display Name (Short)";
			// 
			// natreOneLetterNameText
			// 
			this.natreOneLetterNameText.Location = new System.Drawing.Point(268, 21);
			this.natreOneLetterNameText.Name = "natreOneLetterNameText";
			this.natreOneLetterNameText.Size = new System.Drawing.Size(171, 20);
			this.natreOneLetterNameText.TabIndex = 7;
			// 
			// natreClassNameText
			// 
			this.natreClassNameText.Location = new System.Drawing.Point(43, 21);
			this.natreClassNameText.Name = "natreClassNameText";
			this.natreClassNameText.Size = new System.Drawing.Size(93, 20);
			this.natreClassNameText.TabIndex = 6;
			// 
			// label14
			// 
			this.label14.AutoSize = true;
			this.label14.Location = new System.Drawing.Point(6, 25);
			this.label14.Name = "label14";
			this.label14.Size = new System.Drawing.Size(32, 13);
			this.label14.TabIndex = 5;
			this.label14.Text = "Class";
			// 
			// classLabel
			// 
			this.classLabel.AutoSize = true;
			this.classLabel.Location = new System.Drawing.Point(290, 29);
			this.classLabel.Name = "classLabel";
			this.classLabel.Size = new System.Drawing.Size(32, 13);
			this.classLabel.TabIndex = 19;
			this.classLabel.Text = "Class";
			// 
			// classNameText
			// 
			this.classNameText.Location = new System.Drawing.Point(420, 24);
			this.classNameText.Name = "classNameText";
			this.classNameText.Size = new System.Drawing.Size(93, 20);
			this.classNameText.TabIndex = 18;
			// 
			// label11
			// 
			this.label11.Location = new System.Drawing.Point(12, 194);
			this.label11.Name = "label11";
			this.label11.Size = new System.Drawing.Size(249, 82);
			this.label11.TabIndex = 17;
			this.label11.Text = resources.GetString("label11.Text");
			// 
			// label13
			// 
			this.label13.Location = new System.Drawing.Point(12, 192);
			this.label13.Name = "label13";
			this.label13.Size = new System.Drawing.Size(249, 82);
			this.label13.TabIndex = 15;
			this.label13.Text = resources.GetString("label13.Text");
			// 
			// label10
			// 
			this.label10.AutoSize = true;
			this.label10.Location = new System.Drawing.Point(290, 100);
			this.label10.Name = "label10";
			this.label10.Size = new System.Drawing.Size(106, 13);
			this.label10.TabIndex = 16;
			this.label10.Text = "(3-letter name for AA)";
			// 
			// pasteButton
			// 
			this.pasteButton.AutoSize = true;
			this.pasteButton.Location = new System.Drawing.Point(122, 281);
			this.pasteButton.Name = "pasteButton";
			this.pasteButton.Size = new System.Drawing.Size(136, 27);
			this.pasteButton.TabIndex = 8;
			this.pasteButton.Text = "Paste Structure";
			this.pasteButton.UseVisualStyleBackColor = true;
			this.pasteButton.Click += new System.EventHandler(this.pasteButton_Click);
			// 
			// groupBoxAttachmentAtom
			// 
			this.groupBoxAttachmentAtom.Controls.Add(this.label12);
			this.groupBoxAttachmentAtom.Controls.Add(this.label5);
			this.groupBoxAttachmentAtom.Controls.Add(this.textBxLeavingGroupName);
			this.groupBoxAttachmentAtom.Controls.Add(this.label7);
			this.groupBoxAttachmentAtom.Controls.Add(this.comboBxDirection);
			this.groupBoxAttachmentAtom.Controls.Add(this.label8);
			this.groupBoxAttachmentAtom.Controls.Add(this.numericUpDown1);
			this.groupBoxAttachmentAtom.Controls.Add(this.label9);
			this.groupBoxAttachmentAtom.Location = new System.Drawing.Point(289, 240);
			this.groupBoxAttachmentAtom.Name = "groupBoxAttachmentAtom";
			this.groupBoxAttachmentAtom.Size = new System.Drawing.Size(452, 170);
			this.groupBoxAttachmentAtom.TabIndex = 6;
			this.groupBoxAttachmentAtom.TabStop = false;
			this.groupBoxAttachmentAtom.Text = "Edit Attachment Points";
			// 
			// label12
			// 
			this.label12.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.label12.Location = new System.Drawing.Point(6, 17);
			this.label12.Name = "label12";
			this.label12.Size = new System.Drawing.Size(433, 89);
			this.label12.TabIndex = 9;
			this.label12.Text = resources.GetString("label12.Text");
			// 
			// label5
			// 
			this.label5.Location = new System.Drawing.Point(16, 16);
			this.label5.Name = "label5";
			this.label5.Size = new System.Drawing.Size(270, 49);
			this.label5.TabIndex = 9;
			this.label5.Text = "label5";
			// 
			// textBxLeavingGroupName
			// 
			this.textBxLeavingGroupName.Location = new System.Drawing.Point(257, 137);
			this.textBxLeavingGroupName.MaxLength = 64;
			this.textBxLeavingGroupName.Name = "textBxLeavingGroupName";
			this.textBxLeavingGroupName.Size = new System.Drawing.Size(56, 20);
			this.textBxLeavingGroupName.TabIndex = 8;
			this.textBxLeavingGroupName.TextChanged += new System.EventHandler(this.textBxLeavingGroupName_TextChanged);
			// 
			// label7
			// 
			this.label7.AutoSize = true;
			this.label7.Location = new System.Drawing.Point(147, 106);
			this.label7.Name = "label7";
			this.label7.Size = new System.Drawing.Size(79, 13);
			this.label7.TabIndex = 5;
			this.label7.Text = "&Bond Matching";
			this.label7.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			// 
			// comboBxDirection
			// 
			this.comboBxDirection.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.comboBxDirection.Items.AddRange(new object[] {
            "none",
            "left",
            "right",
            "cross"});
			this.comboBxDirection.Location = new System.Drawing.Point(257, 106);
			this.comboBxDirection.Name = "comboBxDirection";
			this.comboBxDirection.Size = new System.Drawing.Size(56, 21);
			this.comboBxDirection.TabIndex = 6;
			this.comboBxDirection.SelectedIndexChanged += new System.EventHandler(this.comboBxDirection_SelectedIndexChanged);
			// 
			// label8
			// 
			this.label8.AutoSize = true;
			this.label8.Location = new System.Drawing.Point(38, 137);
			this.label8.Name = "label8";
			this.label8.Size = new System.Drawing.Size(171, 13);
			this.label8.TabIndex = 7;
			this.label8.Text = "Name of Leaving &Group (Optional):";
			this.label8.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			// 
			// numericUpDown1
			// 
			this.numericUpDown1.Location = new System.Drawing.Point(103, 106);
			this.numericUpDown1.Maximum = new decimal(new int[] {
            6,
            0,
            0,
            0});
			this.numericUpDown1.Minimum = new decimal(new int[] {
            1,
            0,
            0,
            0});
			this.numericUpDown1.Name = "numericUpDown1";
			this.numericUpDown1.Size = new System.Drawing.Size(40, 20);
			this.numericUpDown1.TabIndex = 4;
			this.numericUpDown1.Value = new decimal(new int[] {
            1,
            0,
            0,
            0});
			this.numericUpDown1.ValueChanged += new System.EventHandler(this.numericUpDown1_ValueChanged);
			// 
			// label9
			// 
			this.label9.Location = new System.Drawing.Point(47, 106);
			this.label9.Name = "label9";
			this.label9.Size = new System.Drawing.Size(56, 20);
			this.label9.TabIndex = 3;
			this.label9.Text = "&Order:";
			this.label9.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// groupBox2
			// 
			this.groupBox2.Location = new System.Drawing.Point(15, 13);
			this.groupBox2.Name = "groupBox2";
			this.groupBox2.Size = new System.Drawing.Size(248, 176);
			this.groupBox2.TabIndex = 12;
			this.groupBox2.TabStop = false;
			// 
			// ResetButton
			// 
			this.ResetButton.AutoSize = true;
			this.ResetButton.Location = new System.Drawing.Point(608, 112);
			this.ResetButton.Name = "ResetButton";
			this.ResetButton.Size = new System.Drawing.Size(137, 30);
			this.ResetButton.TabIndex = 11;
			this.ResetButton.Text = "&Reset to original structure";
			this.ResetButton.UseVisualStyleBackColor = true;
			this.ResetButton.Click += new System.EventHandler(this.B_ResetButton_Click);
			// 
			// AddAsNewButton
			// 
			this.AddAsNewButton.Location = new System.Drawing.Point(608, 80);
			this.AddAsNewButton.Name = "AddAsNewButton";
			this.AddAsNewButton.Size = new System.Drawing.Size(137, 25);
			this.AddAsNewButton.TabIndex = 10;
			this.AddAsNewButton.Text = "&Add as new template";
			this.AddAsNewButton.UseVisualStyleBackColor = true;
			this.AddAsNewButton.Click += new System.EventHandler(this.B_AddAsNewButton_Click);
			// 
			// RemoveButton
			// 
			this.RemoveButton.Location = new System.Drawing.Point(608, 50);
			this.RemoveButton.Name = "RemoveButton";
			this.RemoveButton.Size = new System.Drawing.Size(137, 25);
			this.RemoveButton.TabIndex = 9;
			this.RemoveButton.Text = "&Remove this template";
			this.RemoveButton.UseVisualStyleBackColor = true;
			this.RemoveButton.Click += new System.EventHandler(this.B_RemoveButton_Click);
			// 
			// UpdateButton
			// 
			this.UpdateButton.Location = new System.Drawing.Point(608, 21);
			this.UpdateButton.Name = "UpdateButton";
			this.UpdateButton.Size = new System.Drawing.Size(137, 25);
			this.UpdateButton.TabIndex = 8;
			this.UpdateButton.Text = "&Update this template";
			this.UpdateButton.UseVisualStyleBackColor = true;
			this.UpdateButton.Click += new System.EventHandler(this.B_UpdateButton_Click);
			// 
			// commentText
			// 
			this.commentText.Location = new System.Drawing.Point(369, 150);
			this.commentText.Name = "commentText";
			this.commentText.Size = new System.Drawing.Size(221, 20);
			this.commentText.TabIndex = 4;
			// 
			// oneLetterNameText
			// 
			this.oneLetterNameText.Location = new System.Drawing.Point(419, 54);
			this.oneLetterNameText.Name = "oneLetterNameText";
			this.oneLetterNameText.Size = new System.Drawing.Size(171, 20);
			this.oneLetterNameText.TabIndex = 1;
			// 
			// fullNameText
			// 
			this.fullNameText.Location = new System.Drawing.Point(369, 122);
			this.fullNameText.Name = "fullNameText";
			this.fullNameText.Size = new System.Drawing.Size(221, 20);
			this.fullNameText.TabIndex = 3;
			// 
			// displayNameText
			// 
			this.displayNameText.Location = new System.Drawing.Point(419, 87);
			this.displayNameText.Name = "displayNameText";
			this.displayNameText.Size = new System.Drawing.Size(171, 20);
			this.displayNameText.TabIndex = 2;
			// 
			// label6
			// 
			this.label6.AutoSize = true;
			this.label6.Location = new System.Drawing.Point(290, 154);
			this.label6.Name = "label6";
			this.label6.Size = new System.Drawing.Size(51, 13);
			this.label6.TabIndex = 2;
			this.label6.Text = "Comment";
			// 
			// label4
			// 
			this.label4.AutoSize = true;
			this.label4.Location = new System.Drawing.Point(290, 57);
			this.label4.Name = "label4";
			this.label4.Size = new System.Drawing.Size(106, 13);
			this.label4.TabIndex = 2;
			this.label4.Text = "Display Name (Short)";
			// 
			// label3
			// 
			this.label3.AutoSize = true;
			this.label3.Location = new System.Drawing.Point(290, 126);
			this.label3.Name = "label3";
			this.label3.Size = new System.Drawing.Size(54, 13);
			this.label3.TabIndex = 2;
			this.label3.Text = "Full Name";
			// 
			// label2
			// 
			this.label2.AutoSize = true;
			this.label2.Location = new System.Drawing.Point(290, 86);
			this.label2.Name = "label2";
			this.label2.Size = new System.Drawing.Size(35, 13);
			this.label2.TabIndex = 1;
			this.label2.Text = "Name";
			this.label2.Click += new System.EventHandler(this.label2_Click);
			// 
			// checkBox_attachments
			// 
			this.checkBox_attachments.AutoSize = true;
			this.checkBox_attachments.Location = new System.Drawing.Point(289, 244);
			this.checkBox_attachments.Name = "checkBox_attachments";
			this.checkBox_attachments.Size = new System.Drawing.Size(218, 17);
			this.checkBox_attachments.TabIndex = 10;
			this.checkBox_attachments.Text = "Add attachment as abbreviated structure";
			this.checkBox_attachments.UseVisualStyleBackColor = true;
			// 
			// EditableLabel
			// 
			this.EditableLabel.AutoSize = true;
			this.EditableLabel.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.EditableLabel.Location = new System.Drawing.Point(402, 22);
			this.EditableLabel.Name = "EditableLabel";
			this.EditableLabel.Size = new System.Drawing.Size(216, 16);
			this.EditableLabel.TabIndex = 11;
			this.EditableLabel.Text = "This toolbar is defined not editable.";
			// 
			// exportButton
			// 
			this.exportButton.Location = new System.Drawing.Point(532, 682);
			this.exportButton.Name = "exportButton";
			this.exportButton.Size = new System.Drawing.Size(120, 23);
			this.exportButton.TabIndex = 12;
			this.exportButton.Text = "&Export Templates";
			this.exportButton.UseVisualStyleBackColor = true;
			this.exportButton.Click += new System.EventHandler(this.exportButton_Click);
			// 
			// SequenceTemplateManager
			// 
			this.AcceptButton = this.applyButton;
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.ClientSize = new System.Drawing.Size(782, 712);
			this.Controls.Add(this.exportButton);
			this.Controls.Add(this.EditableLabel);
			this.Controls.Add(this.groupBox1);
			this.Controls.Add(this.AbbreviationListView);
			this.Controls.Add(this.label1);
			this.Controls.Add(this.ToolbarTypeCombo);
			this.Controls.Add(this.applyButton);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
			this.Name = "SequenceTemplateManager";
			this.Text = "Sequence Template Manager";
			this.Load += new System.EventHandler(this.SequenceTemplateManager_Load);
			this.groupBox1.ResumeLayout(false);
			this.groupBox1.PerformLayout();
			this.groupBox3.ResumeLayout(false);
			this.groupBox3.PerformLayout();
			this.groupBoxAttachmentAtom.ResumeLayout(false);
			this.groupBoxAttachmentAtom.PerformLayout();
			((System.ComponentModel.ISupportInitialize)(this.numericUpDown1)).EndInit();
			this.ResumeLayout(false);
			this.PerformLayout();

		}

		#endregion
		private System.Windows.Forms.Button applyButton;
		private System.Windows.Forms.ComboBox ToolbarTypeCombo;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.ListView AbbreviationListView;
		private System.Windows.Forms.GroupBox groupBox1;
		private System.Windows.Forms.ColumnHeader displayNameHeader;
		private System.Windows.Forms.TextBox commentText;
		private System.Windows.Forms.TextBox oneLetterNameText;
		private System.Windows.Forms.TextBox fullNameText;
		private System.Windows.Forms.TextBox displayNameText;
		private System.Windows.Forms.Label label6;
		private System.Windows.Forms.Label label4;
		private System.Windows.Forms.Label label3;
		private System.Windows.Forms.Label label2;
		private System.Windows.Forms.ColumnHeader fullNameHeader;
		private System.Windows.Forms.ColumnHeader oneLetterHeader;
		private System.Windows.Forms.ColumnHeader commentHeader1;
		private System.Windows.Forms.Button AddAsNewButton;
		private System.Windows.Forms.Button RemoveButton;
		private System.Windows.Forms.Button UpdateButton;
		private System.Windows.Forms.GroupBox groupBoxAttachmentAtom;
		private System.Windows.Forms.TextBox textBxLeavingGroupName;
		private System.Windows.Forms.Label label7;
		private System.Windows.Forms.ComboBox comboBxDirection;
		private System.Windows.Forms.Label label8;
		private System.Windows.Forms.NumericUpDown numericUpDown1;
		private System.Windows.Forms.Label label9;
		private System.Windows.Forms.GroupBox groupBox2;
		private System.Windows.Forms.Button pasteButton;
		private System.Windows.Forms.Label label12;
		private System.Windows.Forms.Label label5;
		private System.Windows.Forms.CheckBox checkBox_attachments;
		private System.Windows.Forms.Button ResetButton;
		private System.Windows.Forms.Label label10;
		private System.Windows.Forms.Label label13;
		private System.Windows.Forms.Label label11;
		private System.Windows.Forms.ColumnHeader classHeader;
		private System.Windows.Forms.Label classLabel;
		private System.Windows.Forms.TextBox classNameText;
		private System.Windows.Forms.Label EditableLabel;
		private System.Windows.Forms.Button exportButton;
		private System.Windows.Forms.GroupBox groupBox3;
		private System.Windows.Forms.TextBox natreClassNameText;
		private System.Windows.Forms.Label label14;
		private System.Windows.Forms.TextBox natreOneLetterNameText;
		private System.Windows.Forms.Label label15;
		private System.Windows.Forms.ColumnHeader NaterPlace;
	}
}
