/*
 * A modal WinForms dialog that asks how records from an SD file string array should be saved as
 * mol files (all records, the current one, or a typed range) and which name field to use. When
 * first shown, it fills the name-field combo from the writer's list of valid fields for the array,
 * enlarging the form while the "Scanning Records" status strip is on screen. The range box accepts
 * only digits and separators and is checked against the record count whenever it loses focus.
 * Continue will not close the dialog while that box is empty or flagged. Callers read
 * RecordExportOption, Range, FileName and IsCustomName after an OK result.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace CALSARIX.Draw.Modules.Editor.Dialogs.SDFUtility
{
    public class SaveAsMolFileOptionsDialog : Form
    {
        /// <summary>
        /// Its Length is treated as the record count: it is the upper bound for range checks, and
        /// the array is also scanned for name fields.
        /// </summary>
        private string[] _currentSDFStringArray;

        private System.ComponentModel.IContainer components;
        private GroupBox _RecordsGroupBox;
        public TextBox _RangeTextBox;
        private RadioButton _RangeRadioButton;
        private RadioButton _AllRecordsRadioButton;
        private Button _ContinueButton;
        private ToolTip toolTip1;
        private ErrorProvider _RangeErrorProvider;
        private RadioButton _CurrentRecordRadioButton;
        private StatusStrip _StatusStrip;
        private ToolStripStatusLabel _toolStripStatusLabel;
        private ToolStripProgressBar _ToolStripProgressBar;

        /// <summary>
        /// Used here only to list the valid name fields shown in the combo.
        /// </summary>
        protected internal SDFMolfileWriter sdfMolfileWriter = new SDFMolfileWriter();
        private Label lblSDFNameField;
        private ComboBox comboSDFNameField;

        public SaveAsMolFileOptionsDialog(string[] currentSDFStringArray)
        {
            InitializeComponent();
            // Stored after InitializeComponent and first read in the Shown handler or during range
            // validation.
            this._currentSDFStringArray = currentSDFStringArray;
        }

        /// <summary>
        /// Assigned only by the Continue click, so it keeps its default value unless the dialog
        /// closes with OK.
        /// </summary>
        public RecordExport RecordExportOption
        {
            get;
            private set;
        }

        public bool IsCustomName
        {
            get;
            private set;
        }

        /// <summary>
        /// Raw, unparsed text. The caller must parse it, for example "1-5 10,20,30".
        /// </summary>
        public string Range
        {
            get
            {
                return this._RangeTextBox.Text;
            }
        }

        public string FileName
        {
            get
            {
                // Either the selected field name or the literal "Custom Name" entry.
                return this.comboSDFNameField.Text;
            }
        }

        private void _RangeRadioButton_CheckedChanged(object sender, EventArgs e)
        {
            if (this._RangeRadioButton.Checked == true)
            {
                this._RangeTextBox.Enabled = true;
            }
            else
            {
                this._RangeTextBox.Enabled = false;
                // Clears a stale error icon once Range is no longer the chosen option.
                this._RangeErrorProvider.SetError(this._RangeTextBox, string.Empty);
            }
        }

        private void _RangeTextBox_KeyPress(object sender, KeyPressEventArgs e)
        {
            // Only digits, comma, semicolon, space, hyphen and backspace ("\b") are let through;
            // any other key is swallowed.
            if ("0123456789,; -\b".IndexOf(e.KeyChar) == -1)
            {
                e.Handled = true;
            }
        }

        private void _ContinueButton_Click(object sender, EventArgs e)
        {
            // An empty box with no error yet gets the "provide a range" message. The second check
            // below then sees that error on a later click.
            if (this._RangeRadioButton.Checked == true && this._RangeTextBox.Text == string.Empty && this._RangeErrorProvider.GetError(this._RangeTextBox) == string.Empty)
            {
                this._RangeErrorProvider.SetError(this._RangeTextBox, "Provide a range value to continue");
                return;
            }

            //Validate range
            if (this._RangeRadioButton.Checked == true && this._RangeErrorProvider.GetError(this._RangeTextBox) != string.Empty)
            {
                // The error comes from ValidateRange, which runs on Validating when the box loses
                // focus (e.g. on clicking Continue). A flagged range keeps the dialog open.
                return;
            }

            // Set before DialogResult and Close so the caller can read it once ShowDialog returns.
            this.RecordExportOption = this.GetRecordOption();
            this.DialogResult = DialogResult.OK;
            this.Close();
        }

        private RecordExport GetRecordOption()
        {
            if (this._RangeRadioButton.Checked == true)
            {
                return RecordExport.Range;
            }

            if (this._CurrentRecordRadioButton.Checked == true)
            {
                return RecordExport.Current;
            }

            if (this._AllRecordsRadioButton.Checked == true)
            {
                return RecordExport.All;
            }

            // Falls back to All when no radio button is checked.
            return RecordExport.All;
        }

        private bool ValidateRange()
        {
            this._RangeErrorProvider.SetError(this._RangeTextBox, string.Empty);

            // Bounds are 1 and the record count. With 5 records, a yielded 7 sets the limit error
            // and returns false at once.
            IEnumerable<int> rangeCol = SDFHelper.ParseRange(this._RangeTextBox.Text, 1, this._currentSDFStringArray.Length);
            bool isValid = false;
            foreach (int r in rangeCol)
            {
                if (r < 1 || r > this._currentSDFStringArray.Length)
                {
                    this._RangeErrorProvider.SetError(this._RangeTextBox, "Range should be within the limit of the available records");
                    return false;
                }

                // Becomes true on the first in-bounds value. If the parse yields nothing, it stays
                // false and "Invalid range" is set.
                isValid = true;
            }

            if (isValid == false)
            {
                this._RangeErrorProvider.SetError(this._RangeTextBox, "Invalid range");
                return false;
            }

            this._RangeErrorProvider.SetError(this._RangeTextBox, string.Empty);
            return true;
        }

        private void _RangeTextBox_TextChanged(object sender, EventArgs e)
        {
            if (this._RangeErrorProvider.GetError(this._RangeTextBox) != string.Empty)
            {
                // Clearing on each edit means a corrected entry is not blocked until it is
                // validated again on focus loss.
                this._RangeErrorProvider.SetError(this._RangeTextBox, string.Empty);
            }
        }

        private void _RangeTextBox_Validating(object sender, System.ComponentModel.CancelEventArgs e)
        {
            this.ValidateRange();
        }

        private void SaveAsMolFileOptionsDialog_Shown(object sender, EventArgs e)
        {
            this.Height = 238;
            // Lets the enlarged form repaint before the synchronous field scan below.
            Application.DoEvents();

            this.Cursor = Cursors.WaitCursor;

            this.comboSDFNameField.Items.Clear();

            string[] validFieldNames = this.sdfMolfileWriter.GetValidSDFNameFields(this._currentSDFStringArray);
            for (int i = 0; i < validFieldNames.Length; i++)
            {
                this.comboSDFNameField.Items.Add(validFieldNames[i]);
            }

            // This needs the writer to return at least one field, since index 0 must exist.
            this.comboSDFNameField.SelectedIndex = 0;
            this.Height = 210;
            this.Cursor = Cursors.Default;
        }

        private void _CurrentRecordRadioButton_CheckedChanged(object sender, EventArgs e)
        {
            if (this._CurrentRecordRadioButton.Checked == true)
            {
                // "Custom Name" is appended after the real fields, so it never sits at index 0
                // while any field exists.
                this.comboSDFNameField.Items.Add("Custom Name");
            }
            else
            {
                this.comboSDFNameField.Items.Remove("Custom Name");
                if (this.comboSDFNameField.Items.Count > 0)
                {
                    // Moves the selection back to the first field after the custom entry is
                    // removed.
                    this.comboSDFNameField.SelectedIndex = 0;
                }
            }
        }

        private void comboSDFNameField_SelectedIndexChanged(object sender, EventArgs e)
        {
            // The index must be above 0 and the text must match "Custom Name" exactly; any other
            // selection sets IsCustomName to false.
            if (this.comboSDFNameField.SelectedIndex > 0 && this.comboSDFNameField.Text == "Custom Name")
            {
                this.IsCustomName = true;
                return;
            }

            this.IsCustomName = false;
        }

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
        /// Required method for Designer support.
        /// DO NOT modify the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this._RecordsGroupBox = new System.Windows.Forms.GroupBox();
            this.lblSDFNameField = new System.Windows.Forms.Label();
            this.comboSDFNameField = new System.Windows.Forms.ComboBox();
            this._CurrentRecordRadioButton = new System.Windows.Forms.RadioButton();
            this._RangeTextBox = new System.Windows.Forms.TextBox();
            this._RangeRadioButton = new System.Windows.Forms.RadioButton();
            this._AllRecordsRadioButton = new System.Windows.Forms.RadioButton();
            this._ContinueButton = new System.Windows.Forms.Button();
            this.toolTip1 = new System.Windows.Forms.ToolTip(this.components);
            this._RangeErrorProvider = new System.Windows.Forms.ErrorProvider(this.components);
            this._StatusStrip = new System.Windows.Forms.StatusStrip();
            this._toolStripStatusLabel = new System.Windows.Forms.ToolStripStatusLabel();
            this._ToolStripProgressBar = new System.Windows.Forms.ToolStripProgressBar();
            this._RecordsGroupBox.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this._RangeErrorProvider)).BeginInit();
            this._StatusStrip.SuspendLayout();
            this.SuspendLayout();
            // 
            // _RecordsGroupBox
            // 
            this._RecordsGroupBox.Controls.Add(this.lblSDFNameField);
            this._RecordsGroupBox.Controls.Add(this.comboSDFNameField);
            this._RecordsGroupBox.Controls.Add(this._CurrentRecordRadioButton);
            this._RecordsGroupBox.Controls.Add(this._RangeTextBox);
            this._RecordsGroupBox.Controls.Add(this._RangeRadioButton);
            this._RecordsGroupBox.Controls.Add(this._AllRecordsRadioButton);
            this._RecordsGroupBox.Location = new System.Drawing.Point(3, 10);
            this._RecordsGroupBox.Name = "_RecordsGroupBox";
            this._RecordsGroupBox.Size = new System.Drawing.Size(266, 132);
            this._RecordsGroupBox.TabIndex = 0;
            this._RecordsGroupBox.TabStop = false;
            this._RecordsGroupBox.Text = "Records to Save";
            // 
            // lblSDFNameField
            // 
            this.lblSDFNameField.AutoSize = true;
            this.lblSDFNameField.Location = new System.Drawing.Point(12, 103);
            this.lblSDFNameField.Name = "lblSDFNameField";
            this.lblSDFNameField.Size = new System.Drawing.Size(60, 13);
            this.lblSDFNameField.TabIndex = 11;
            this.lblSDFNameField.Text = "Name Field";
            // 
            // comboSDFNameField
            // 
            this.comboSDFNameField.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboSDFNameField.FormattingEnabled = true;
            this.comboSDFNameField.Location = new System.Drawing.Point(75, 99);
            this.comboSDFNameField.Name = "comboSDFNameField";
            this.comboSDFNameField.Size = new System.Drawing.Size(176, 21);
            this.comboSDFNameField.TabIndex = 10;
            this.comboSDFNameField.SelectedIndexChanged += new System.EventHandler(this.comboSDFNameField_SelectedIndexChanged);
            // 
            // _CurrentRecordRadioButton
            // 
            this._CurrentRecordRadioButton.AutoSize = true;
            this._CurrentRecordRadioButton.Location = new System.Drawing.Point(12, 48);
            this._CurrentRecordRadioButton.Name = "_CurrentRecordRadioButton";
            this._CurrentRecordRadioButton.Size = new System.Drawing.Size(59, 17);
            this._CurrentRecordRadioButton.TabIndex = 4;
            this._CurrentRecordRadioButton.TabStop = true;
            this._CurrentRecordRadioButton.Text = "Current";
            this._CurrentRecordRadioButton.UseVisualStyleBackColor = true;
            this._CurrentRecordRadioButton.CheckedChanged += new System.EventHandler(this._CurrentRecordRadioButton_CheckedChanged);
            // 
            // _RangeTextBox
            // 
            this._RangeTextBox.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this._RangeTextBox.Enabled = false;
            this._RangeTextBox.Location = new System.Drawing.Point(75, 71);
            this._RangeTextBox.Name = "_RangeTextBox";
            this._RangeTextBox.Size = new System.Drawing.Size(176, 20);
            this._RangeTextBox.TabIndex = 2;
            this.toolTip1.SetToolTip(this._RangeTextBox, "Example: 1-5 10,20,30");
            this._RangeTextBox.TextChanged += new System.EventHandler(this._RangeTextBox_TextChanged);
            this._RangeTextBox.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this._RangeTextBox_KeyPress);
            this._RangeTextBox.Validating += new System.ComponentModel.CancelEventHandler(this._RangeTextBox_Validating);
            // 
            // _RangeRadioButton
            // 
            this._RangeRadioButton.AutoSize = true;
            this._RangeRadioButton.Location = new System.Drawing.Point(12, 71);
            this._RangeRadioButton.Name = "_RangeRadioButton";
            this._RangeRadioButton.Size = new System.Drawing.Size(57, 17);
            this._RangeRadioButton.TabIndex = 1;
            this._RangeRadioButton.TabStop = true;
            this._RangeRadioButton.Text = "Range";
            this._RangeRadioButton.UseVisualStyleBackColor = true;
            this._RangeRadioButton.CheckedChanged += new System.EventHandler(this._RangeRadioButton_CheckedChanged);
            // 
            // _AllRecordsRadioButton
            // 
            this._AllRecordsRadioButton.AutoSize = true;
            this._AllRecordsRadioButton.Checked = true;
            this._AllRecordsRadioButton.Location = new System.Drawing.Point(12, 25);
            this._AllRecordsRadioButton.Name = "_AllRecordsRadioButton";
            this._AllRecordsRadioButton.Size = new System.Drawing.Size(36, 17);
            this._AllRecordsRadioButton.TabIndex = 3;
            this._AllRecordsRadioButton.TabStop = true;
            this._AllRecordsRadioButton.Text = "All";
            this._AllRecordsRadioButton.UseVisualStyleBackColor = true;
            // 
            // _ContinueButton
            // 
            this._ContinueButton.Image = global::CALSARIX.Draw.Editor.Properties.Resources.continue1;
            this._ContinueButton.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this._ContinueButton.Location = new System.Drawing.Point(99, 148);
            this._ContinueButton.Name = "_ContinueButton";
            this._ContinueButton.Size = new System.Drawing.Size(75, 28);
            this._ContinueButton.TabIndex = 8;
            this._ContinueButton.Text = "Continue";
            this._ContinueButton.TextImageRelation = System.Windows.Forms.TextImageRelation.ImageBeforeText;
            this._ContinueButton.UseVisualStyleBackColor = true;
            this._ContinueButton.Click += new System.EventHandler(this._ContinueButton_Click);
            // 
            // _RangeErrorProvider
            // 
            this._RangeErrorProvider.ContainerControl = this;
            // 
            // _StatusStrip
            // 
            this._StatusStrip.AutoSize = false;
            this._StatusStrip.Dock = System.Windows.Forms.DockStyle.None;
            this._StatusStrip.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this._toolStripStatusLabel,
            this._ToolStripProgressBar});
            this._StatusStrip.Location = new System.Drawing.Point(-1, 186);
            this._StatusStrip.Name = "_StatusStrip";
            this._StatusStrip.Size = new System.Drawing.Size(273, 22);
            this._StatusStrip.SizingGrip = false;
            this._StatusStrip.TabIndex = 11;
            // 
            // _toolStripStatusLabel
            // 
            this._toolStripStatusLabel.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
            this._toolStripStatusLabel.Name = "_toolStripStatusLabel";
            this._toolStripStatusLabel.Size = new System.Drawing.Size(125, 17);
            this._toolStripStatusLabel.Text = "Scanning Records...     ";
            this._toolStripStatusLabel.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // _ToolStripProgressBar
            // 
            this._ToolStripProgressBar.AutoSize = false;
            this._ToolStripProgressBar.MarqueeAnimationSpeed = 10;
            this._ToolStripProgressBar.Name = "_ToolStripProgressBar";
            this._ToolStripProgressBar.Size = new System.Drawing.Size(145, 16);
            this._ToolStripProgressBar.Style = System.Windows.Forms.ProgressBarStyle.Marquee;
            // 
            // SaveAsMolFileOptionsDialog
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.SystemColors.Control;
            this.ClientSize = new System.Drawing.Size(273, 182);
            this.Controls.Add(this._StatusStrip);
            this.Controls.Add(this._ContinueButton);
            this.Controls.Add(this._RecordsGroupBox);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "SaveAsMolFileOptionsDialog";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Hide;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Save As Mol File Options";
            this.Shown += new System.EventHandler(this.SaveAsMolFileOptionsDialog_Shown);
            this._RecordsGroupBox.ResumeLayout(false);
            this._RecordsGroupBox.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this._RangeErrorProvider)).EndInit();
            this._StatusStrip.ResumeLayout(false);
            this._StatusStrip.PerformLayout();
            this.ResumeLayout(false);

        }
        #endregion
    }
}
