namespace CALSARIX.Draw.Modules.Editor.Actions.PipelinePilot
{
    partial class ListMonomerLibraries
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
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle1 = new System.Windows.Forms.DataGridViewCellStyle();
            this._DataGridView = new System.Windows.Forms.DataGridView();
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this._loadDataButton = new System.Windows.Forms.Button();
            this._ConnectionTypeComboBox = new System.Windows.Forms.ComboBox();
            this.groupBox2 = new System.Windows.Forms.GroupBox();
            this._SaveInfoCheckBox = new System.Windows.Forms.CheckBox();
            this._PasswordTextBox = new System.Windows.Forms.TextBox();
            this._PasswordLabel = new System.Windows.Forms.Label();
            this._UserNameTextBox = new System.Windows.Forms.TextBox();
            this._UserNameLabel = new System.Windows.Forms.Label();
            this._ConnectionTypeLabel = new System.Windows.Forms.Label();
            this._ServerTextBox = new System.Windows.Forms.TextBox();
            this._URLLabel = new System.Windows.Forms.Label();
            this.statusStrip1 = new System.Windows.Forms.StatusStrip();
            this._StatusLabel = new System.Windows.Forms.ToolStripStatusLabel();
            this._ProgressBar = new System.Windows.Forms.ToolStripProgressBar();
            this._ErrorProvider = new System.Windows.Forms.ErrorProvider(this.components);
            this._DownloadLibrariesButton = new System.Windows.Forms.Button();
            this._CancelButton = new System.Windows.Forms.Button();
            this.toolTip1 = new System.Windows.Forms.ToolTip(this.components);
            ((System.ComponentModel.ISupportInitialize)(this._DataGridView)).BeginInit();
            this.groupBox1.SuspendLayout();
            this.groupBox2.SuspendLayout();
            this.statusStrip1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this._ErrorProvider)).BeginInit();
            this.SuspendLayout();
            // 
            // _DataGridView
            // 
            this._DataGridView.AllowUserToAddRows = false;
            this._DataGridView.AllowUserToDeleteRows = false;
            this._DataGridView.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            dataGridViewCellStyle1.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleLeft;
            dataGridViewCellStyle1.BackColor = System.Drawing.SystemColors.Control;
            dataGridViewCellStyle1.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            dataGridViewCellStyle1.ForeColor = System.Drawing.SystemColors.WindowText;
            dataGridViewCellStyle1.SelectionBackColor = System.Drawing.SystemColors.Highlight;
            dataGridViewCellStyle1.SelectionForeColor = System.Drawing.SystemColors.HighlightText;
            dataGridViewCellStyle1.WrapMode = System.Windows.Forms.DataGridViewTriState.False;
            this._DataGridView.ColumnHeadersDefaultCellStyle = dataGridViewCellStyle1;
            this._DataGridView.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this._DataGridView.Location = new System.Drawing.Point(2, 160);
            this._DataGridView.MultiSelect = false;
            this._DataGridView.Name = "_DataGridView";
            this._DataGridView.ReadOnly = true;
            this._DataGridView.RowHeadersVisible = false;
            this._DataGridView.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.FullRowSelect;
            this._DataGridView.ShowEditingIcon = false;
            this._DataGridView.ShowRowErrors = false;
            this._DataGridView.Size = new System.Drawing.Size(612, 174);
            this._DataGridView.TabIndex = 0;
            this._DataGridView.CellContentClick += new System.Windows.Forms.DataGridViewCellEventHandler(this._DataGridView_CellContentClick);
            // 
            // groupBox1
            // 
            this.groupBox1.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.groupBox1.Controls.Add(this._loadDataButton);
            this.groupBox1.Controls.Add(this._ConnectionTypeComboBox);
            this.groupBox1.Controls.Add(this.groupBox2);
            this.groupBox1.Controls.Add(this._ConnectionTypeLabel);
            this.groupBox1.Controls.Add(this._ServerTextBox);
            this.groupBox1.Controls.Add(this._URLLabel);
            this.groupBox1.Location = new System.Drawing.Point(2, 4);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.Size = new System.Drawing.Size(612, 150);
            this.groupBox1.TabIndex = 1;
            this.groupBox1.TabStop = false;
            this.groupBox1.Text = "List Libraries";
            // 
            // _loadDataButton
            // 
            this._loadDataButton.Image = global::CALSARIX.Draw.Editor.Properties.Resources.refresh;
            this._loadDataButton.Location = new System.Drawing.Point(410, 87);
            this._loadDataButton.Name = "_loadDataButton";
            this._loadDataButton.Size = new System.Drawing.Size(125, 32);
            this._loadDataButton.TabIndex = 26;
            this._loadDataButton.Text = "Refresh Libraries";
            this._loadDataButton.TextImageRelation = System.Windows.Forms.TextImageRelation.ImageBeforeText;
            this.toolTip1.SetToolTip(this._loadDataButton, "Refresh list of libraries from the server");
            this._loadDataButton.UseVisualStyleBackColor = true;
            this._loadDataButton.Click += new System.EventHandler(this._loadDataButton_Click);
            // 
            // _ConnectionTypeComboBox
            // 
            this._ConnectionTypeComboBox.BackColor = System.Drawing.SystemColors.Window;
            this._ConnectionTypeComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this._ConnectionTypeComboBox.FormattingEnabled = true;
            this._ConnectionTypeComboBox.Items.AddRange(new object[] {
            "Use User Name and Password",
            "Use Windows Credentials"});
            this._ConnectionTypeComboBox.Location = new System.Drawing.Point(339, 38);
            this._ConnectionTypeComboBox.Name = "_ConnectionTypeComboBox";
            this._ConnectionTypeComboBox.Size = new System.Drawing.Size(263, 21);
            this._ConnectionTypeComboBox.TabIndex = 21;
            this._ConnectionTypeComboBox.SelectedIndexChanged += new System.EventHandler(this._ConnectionTypeComboBox_SelectedIndexChanged);
            // 
            // groupBox2
            // 
            this.groupBox2.Controls.Add(this._SaveInfoCheckBox);
            this.groupBox2.Controls.Add(this._PasswordTextBox);
            this.groupBox2.Controls.Add(this._PasswordLabel);
            this.groupBox2.Controls.Add(this._UserNameTextBox);
            this.groupBox2.Controls.Add(this._UserNameLabel);
            this.groupBox2.Location = new System.Drawing.Point(9, 65);
            this.groupBox2.Name = "groupBox2";
            this.groupBox2.Size = new System.Drawing.Size(312, 75);
            this.groupBox2.TabIndex = 23;
            this.groupBox2.TabStop = false;
            // 
            // _SaveInfoCheckBox
            // 
            this._SaveInfoCheckBox.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left;
            this._SaveInfoCheckBox.AutoSize = true;
            this._SaveInfoCheckBox.Checked = true;
            this._SaveInfoCheckBox.CheckState = System.Windows.Forms.CheckState.Checked;
            this._SaveInfoCheckBox.Location = new System.Drawing.Point(6, 52);
            this._SaveInfoCheckBox.Name = "_SaveInfoCheckBox";
            this._SaveInfoCheckBox.Size = new System.Drawing.Size(130, 17);
            this._SaveInfoCheckBox.TabIndex = 6;
            this._SaveInfoCheckBox.Text = "Save login information";
            this._SaveInfoCheckBox.UseVisualStyleBackColor = true;
            // 
            // _PasswordTextBox
            // 
            this._PasswordTextBox.Location = new System.Drawing.Point(158, 29);
            this._PasswordTextBox.Name = "_PasswordTextBox";
            this._PasswordTextBox.Size = new System.Drawing.Size(136, 20);
            this._PasswordTextBox.TabIndex = 5;
            this._PasswordTextBox.UseSystemPasswordChar = true;
            // 
            // _PasswordLabel
            // 
            this._PasswordLabel.AutoSize = true;
            this._PasswordLabel.Location = new System.Drawing.Point(155, 12);
            this._PasswordLabel.Name = "_PasswordLabel";
            this._PasswordLabel.Size = new System.Drawing.Size(56, 13);
            this._PasswordLabel.TabIndex = 10;
            this._PasswordLabel.Text = "Password:";
            // 
            // _UserNameTextBox
            // 
            this._UserNameTextBox.Location = new System.Drawing.Point(6, 29);
            this._UserNameTextBox.Name = "_UserNameTextBox";
            this._UserNameTextBox.Size = new System.Drawing.Size(136, 20);
            this._UserNameTextBox.TabIndex = 4;
            // 
            // _UserNameLabel
            // 
            this._UserNameLabel.AutoSize = true;
            this._UserNameLabel.Location = new System.Drawing.Point(3, 12);
            this._UserNameLabel.Name = "_UserNameLabel";
            this._UserNameLabel.Size = new System.Drawing.Size(63, 13);
            this._UserNameLabel.TabIndex = 8;
            this._UserNameLabel.Text = "User Name:";
            // 
            // _ConnectionTypeLabel
            // 
            this._ConnectionTypeLabel.AutoSize = true;
            this._ConnectionTypeLabel.Location = new System.Drawing.Point(336, 22);
            this._ConnectionTypeLabel.Name = "_ConnectionTypeLabel";
            this._ConnectionTypeLabel.Size = new System.Drawing.Size(94, 13);
            this._ConnectionTypeLabel.TabIndex = 22;
            this._ConnectionTypeLabel.Text = "Connection Mode:";
            // 
            // _ServerTextBox
            // 
            this._ServerTextBox.Location = new System.Drawing.Point(9, 38);
            this._ServerTextBox.Name = "_ServerTextBox";
            this._ServerTextBox.Size = new System.Drawing.Size(312, 20);
            this._ServerTextBox.TabIndex = 20;
            // 
            // _URLLabel
            // 
            this._URLLabel.AutoSize = true;
            this._URLLabel.Location = new System.Drawing.Point(6, 22);
            this._URLLabel.Name = "_URLLabel";
            this._URLLabel.Size = new System.Drawing.Size(129, 13);
            this._URLLabel.TabIndex = 19;
            this._URLLabel.Text = "Pipeline Pilot Server URL:";
            // 
            // statusStrip1
            // 
            this.statusStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this._StatusLabel,
            this._ProgressBar});
            this.statusStrip1.Location = new System.Drawing.Point(0, 373);
            this.statusStrip1.Name = "statusStrip1";
            this.statusStrip1.Size = new System.Drawing.Size(617, 22);
            this.statusStrip1.SizingGrip = false;
            this.statusStrip1.TabIndex = 9;
            this.statusStrip1.Text = "statusStrip1";
            // 
            // _StatusLabel
            // 
            this._StatusLabel.AutoSize = false;
            this._StatusLabel.Name = "_StatusLabel";
            this._StatusLabel.Size = new System.Drawing.Size(445, 17);
            this._StatusLabel.Text = "Ready...";
            this._StatusLabel.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // _ProgressBar
            // 
            this._ProgressBar.Alignment = System.Windows.Forms.ToolStripItemAlignment.Right;
            this._ProgressBar.AutoSize = false;
            this._ProgressBar.Name = "_ProgressBar";
            this._ProgressBar.Size = new System.Drawing.Size(165, 16);
            this._ProgressBar.Style = System.Windows.Forms.ProgressBarStyle.Marquee;
            this._ProgressBar.Visible = false;
            // 
            // _ErrorProvider
            // 
            this._ErrorProvider.ContainerControl = this;
            // 
            // _DownloadLibrariesButton
            // 
            this._DownloadLibrariesButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this._DownloadLibrariesButton.Image = global::CALSARIX.Draw.Editor.Properties.Resources.Download_Templates;
            this._DownloadLibrariesButton.ImageAlign = System.Drawing.ContentAlignment.MiddleRight;
            this._DownloadLibrariesButton.Location = new System.Drawing.Point(358, 339);
            this._DownloadLibrariesButton.Name = "_DownloadLibrariesButton";
            this._DownloadLibrariesButton.Size = new System.Drawing.Size(125, 32);
            this._DownloadLibrariesButton.TabIndex = 27;
            this._DownloadLibrariesButton.Text = "Download Libraries";
            this._DownloadLibrariesButton.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            this._DownloadLibrariesButton.TextImageRelation = System.Windows.Forms.TextImageRelation.ImageBeforeText;
            this.toolTip1.SetToolTip(this._DownloadLibrariesButton, "Delete existing local templates and download from server");
            this._DownloadLibrariesButton.UseVisualStyleBackColor = true;
            this._DownloadLibrariesButton.Click += new System.EventHandler(this._DownloadLibrariesButton_Click);
            // 
            // _CancelButton
            // 
            this._CancelButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this._CancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this._CancelButton.Image = global::CALSARIX.Draw.Editor.Properties.Resources.cancel;
            this._CancelButton.ImageAlign = System.Drawing.ContentAlignment.MiddleRight;
            this._CancelButton.Location = new System.Drawing.Point(489, 339);
            this._CancelButton.Name = "_CancelButton";
            this._CancelButton.Size = new System.Drawing.Size(125, 32);
            this._CancelButton.TabIndex = 28;
            this._CancelButton.Text = "Cancel";
            this._CancelButton.TextImageRelation = System.Windows.Forms.TextImageRelation.ImageBeforeText;
            this._CancelButton.UseVisualStyleBackColor = true;
            // 
            // ListMonomerLibraries
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this._CancelButton;
            this.ClientSize = new System.Drawing.Size(617, 395);
            this.Controls.Add(this._CancelButton);
            this.Controls.Add(this._DownloadLibrariesButton);
            this.Controls.Add(this.statusStrip1);
            this.Controls.Add(this.groupBox1);
            this.Controls.Add(this._DataGridView);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.MinimumSize = new System.Drawing.Size(633, 434);
            this.Name = "ListMonomerLibraries";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Hide;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Manage Centralized Libraries";
            this.Load += new System.EventHandler(this.ListMonomerLibraries_Load);
            ((System.ComponentModel.ISupportInitialize)(this._DataGridView)).EndInit();
            this.groupBox1.ResumeLayout(false);
            this.groupBox1.PerformLayout();
            this.groupBox2.ResumeLayout(false);
            this.groupBox2.PerformLayout();
            this.statusStrip1.ResumeLayout(false);
            this.statusStrip1.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this._ErrorProvider)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.DataGridView _DataGridView;
        private System.Windows.Forms.GroupBox groupBox1;
        private System.Windows.Forms.ComboBox _ConnectionTypeComboBox;
        private System.Windows.Forms.GroupBox groupBox2;
        private System.Windows.Forms.CheckBox _SaveInfoCheckBox;
        private System.Windows.Forms.TextBox _PasswordTextBox;
        private System.Windows.Forms.Label _PasswordLabel;
        private System.Windows.Forms.TextBox _UserNameTextBox;
        private System.Windows.Forms.Label _UserNameLabel;
        private System.Windows.Forms.Label _ConnectionTypeLabel;
        private System.Windows.Forms.TextBox _ServerTextBox;
        private System.Windows.Forms.Label _URLLabel;
        private System.Windows.Forms.Button _loadDataButton;
        private System.Windows.Forms.StatusStrip statusStrip1;
        private System.Windows.Forms.ToolStripStatusLabel _StatusLabel;
        private System.Windows.Forms.ToolStripProgressBar _ProgressBar;
        private System.Windows.Forms.ErrorProvider _ErrorProvider;
        private System.Windows.Forms.Button _CancelButton;
        private System.Windows.Forms.Button _DownloadLibrariesButton;
        private System.Windows.Forms.ToolTip toolTip1;
    }
}
