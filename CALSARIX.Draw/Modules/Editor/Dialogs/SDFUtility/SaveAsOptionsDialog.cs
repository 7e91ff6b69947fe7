/*
 * Collects export choices for saving SD records. The first choice is all records or a typed range,
 * checked against the record array's length. The second is a set of DataExport flags built from
 * four check boxes. The constructor takes the records and three flags that decide which boxes
 * start enabled or checked. The range is checked when its box loses focus and again on Continue,
 * which only then fills RecordExportOption and DataExportOption, sets OK and closes. Every data
 * check box shares one handler that can uncheck and disable Selected Rows.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace CALSARIX.Draw.Modules.Editor.Dialogs.SDFUtility
{
    /// <summary>
    /// Collects which records and which kinds of data to save. The caller reads RecordExportOption,
    /// DataExportOption and Range after an OK result.
    /// </summary>
    public class SaveAsOptionsDialog : System.Windows.Forms.Form
    {
        #region Private Fields
        /// <summary>
        /// Kept from the constructor so that AnyCheckBox_CheckedChanged can restore Selected Rows
        /// later.
        /// </summary>
        bool _HasAnySelectedRows = false;

        /// <summary>
        /// Only its Length is read here, as the record count that bounds a range.
        /// </summary>
        string[] _currentSDFStringArray = null;

        private System.ComponentModel.IContainer components;
        #endregion

        #region Constructor

        private System.Windows.Forms.GroupBox _RecordsGroupBox;
        public System.Windows.Forms.TextBox _RangeTextBox;
        private System.Windows.Forms.RadioButton _RangeRadioButton;
        private System.Windows.Forms.RadioButton _AllRecordsRadioButton;
        private System.Windows.Forms.GroupBox _DataGroupBox;
        private System.Windows.Forms.Button _ContinueButton;
        private System.Windows.Forms.ToolTip toolTip1;
        private System.Windows.Forms.CheckBox _DataFromDGServiceCheckBox;
        private System.Windows.Forms.CheckBox _DataFromSDFileCheckBox;
        private System.Windows.Forms.CheckBox _SelectedRowsCheckBox;
        private System.Windows.Forms.CheckBox _DataCalcByDrawCheckBox;
        /// <summary>
        /// Shows range errors next to the range box. ValidateRange sets it, and typing clears it.
        /// </summary>
        private ErrorProvider _RangeErrorProvider;

        /// <summary>
        /// InitializeComponent must run first, because it creates the boxes set below.
        /// </summary>
        public SaveAsOptionsDialog(string[] currentSDFStringArray, bool HasAnySelectedRows, bool DGServiceEnabled, bool HasAnySDFileData)
        {
              this.InitializeComponent();
              _currentSDFStringArray = currentSDFStringArray;
              // One value drives all three. The Selected Rows box is enabled and checked only when
              // the caller has selected rows, and the flag is kept for AnyCheckBox_CheckedChanged.
              _SelectedRowsCheckBox.Enabled = _SelectedRowsCheckBox.Checked = _HasAnySelectedRows = HasAnySelectedRows;
              // Changing Enabled does not change Checked, so no handler runs here. A disabled DG
              // or SD box stays unchecked, since the user cannot tick it.
              _DataFromDGServiceCheckBox.Enabled = DGServiceEnabled;
              _DataFromSDFileCheckBox.Enabled = HasAnySDFileData;
        }
        #endregion

        #region Public Properties
        /// <summary>
        /// Both are set only in _ContinueButton_Click. If the dialog is closed any other way, both
        /// keep their default values.
        /// </summary>
        public RecordExport RecordExportOption { get; private set; }
        public DataExport DataExportOption { get; private set; }
        /// <summary>
        /// The raw text, unparsed, returned even when All is chosen. A caller must check
        /// RecordExportOption and parse the text itself.
        /// </summary>
        public string Range { get { return _RangeTextBox.Text; } }
        #endregion

        #region UI Event Handling

        /// <summary>
        /// The radio buttons share a group, so choosing All unchecks Range and raises this handler
        /// as well. That is what disables the box again.
        /// </summary>
        private void _RangeRadioButton_CheckedChanged(object sender, EventArgs e)
        {
              if (_RangeRadioButton.Checked)
              {
                    _RangeTextBox.Enabled = true;
              }
              else
              {
                    _RangeTextBox.Enabled = false;
              }
        }

        /// <summary>
        /// Backspace arrives as the character '\b', so it has to be in the list, or the user could
        /// not delete text.
        /// </summary>
        private void _RangeTextBox_KeyPress(object sender, KeyPressEventArgs e)
        {
              // Accepts digits, comma, semicolon, space, hyphen and backspace; every other typed
              // character is dropped.
              if (("0123456789,; -" + '\b').IndexOf(e.KeyChar) == -1)
                    e.Handled = true;
        }

        private void _ContinueButton_Click(object sender, EventArgs e)
        {
              // The range is checked again here, since Validating never runs when the range box
              // was never focused.
              if (_RangeRadioButton.Checked && !ValidateRange())
              {
                    return;
              }
              // Any state other than All counts as Range. By this point a Range choice has already
              // passed ValidateRange.
              RecordExportOption = _AllRecordsRadioButton.Checked ? RecordExport.All : RecordExport.Range;
              if (_DataFromSDFileCheckBox.Checked)
              {
                    // Flags accumulate from the enum's zero value. Each checked box adds its own
                    // bit, so with none checked no data bits are set.
                    DataExportOption |= DataExport.SDFileData;
              }
              if (_DataCalcByDrawCheckBox.Checked)
              {
                    DataExportOption |= DataExport.DrawCalcData;
              }
              if (_DataFromDGServiceCheckBox.Checked)
              {
                    DataExportOption |= DataExport.DGServiceData;
              }
              if (_SelectedRowsCheckBox.Checked)
              {
                    DataExportOption |= DataExport.SelectedRows;
              }
              // Setting DialogResult is what lets the caller tell Continue apart from closing the
              // window.
              this.DialogResult = System.Windows.Forms.DialogResult.OK;
              this.Close();
        }

        /// <summary>
        /// Returns true only when ParseRange yields at least one number and every number lies in 1
        /// to the record count. With 8 records, a result of 2, 3, 4 passes.
        /// </summary>
        private bool ValidateRange()
        {
              // Starts from no error, so a range that passes leaves the box without an icon.
              _RangeErrorProvider.SetError(this._RangeTextBox, string.Empty);
              // Each yielded number is checked against 1..record count. With 8 records, a 10 in
              // the result sets the limit error.
              IEnumerable<int> expand = SDFHelper.ParseRange(this._RangeTextBox.Text, 1, _currentSDFStringArray.Length);
              bool hasValidRowsInRange = false;
              foreach (int i in expand)
              {
                    if (i < 1 || i > _currentSDFStringArray.Length)
                    {
                        _RangeErrorProvider.SetError(this._RangeTextBox, "Range should be within the limit of the available records");
                        return false;
                    }

                    hasValidRowsInRange = true;
              }
              // A parse that yields no numbers at all is rejected separately.
              if (!hasValidRowsInRange)
              {
                    _RangeErrorProvider.SetError(this._RangeTextBox, "Invalid range");
                    return false;
              }

              _RangeErrorProvider.SetError(this._RangeTextBox, string.Empty);

              return true;
        }
        private void _RangeTextBox_TextChanged(object sender, EventArgs e)
        {
              // Drops a stale error as soon as the text changes; Validating sets it again when
              // focus leaves.
              if (this._RangeErrorProvider.GetError(this._RangeTextBox) != string.Empty)
              {
                    this._RangeErrorProvider.SetError(this._RangeTextBox, string.Empty);
              }
        }
        /// <summary>
        /// The result only drives the error icon. e.Cancel is left false, so focus still moves on
        /// from an invalid range.
        /// </summary>
        private void _RangeTextBox_Validating(object sender, CancelEventArgs e)
        {
              ValidateRange();
        }

        /// <summary>
        /// Selected Rows is forced off and disabled once every available source is checked. A
        /// disabled SD file or DG service box counts as satisfied. Otherwise the box is re-enabled
        /// and re-checked only when rows were selected, which overrides a manual uncheck.
        /// </summary>
        private void AnyCheckBox_CheckedChanged(object sender, EventArgs e)
        {
              // The three branches are the same rule with an unavailable source left out. If SD
              // and DG are both disabled and only Calc is checked, no branch matches, and Selected
              // Rows is left as it was.
              if (_DataFromSDFileCheckBox.Checked && _DataFromDGServiceCheckBox.Checked && _DataCalcByDrawCheckBox.Checked)
              {
                    _SelectedRowsCheckBox.Checked = false;
                    _SelectedRowsCheckBox.Enabled = false;
              }
              else if (_DataFromSDFileCheckBox.Checked && !_DataFromDGServiceCheckBox.Enabled && _DataCalcByDrawCheckBox.Checked)
              {
                    // The DG service is unavailable, so the SD file plus Calc is enough.
                    _SelectedRowsCheckBox.Checked = false;
                    _SelectedRowsCheckBox.Enabled = false;
              }
              else if (!_DataFromSDFileCheckBox.Enabled && _DataFromDGServiceCheckBox.Checked && _DataCalcByDrawCheckBox.Checked)
              {
                    // No SD file data is available, so DG plus Calc is enough.
                    _SelectedRowsCheckBox.Checked = false;
                    _SelectedRowsCheckBox.Enabled = false;
              }
              else if (_HasAnySelectedRows)
              {
                    // Without selected rows, no branch ever turns the box back on. It stays
                    // disabled and unchecked from the constructor.
                    _SelectedRowsCheckBox.Checked = true;
                    _SelectedRowsCheckBox.Enabled = true;
              }

        }

        #endregion
        #region Dispose and Disposead
        /// <summary>
        /// Disposing components also releases toolTip1 and _RangeErrorProvider, which were created
        /// with this container.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
              if (disposing && (components != null))
              {
                    components.Dispose();
              }
              base.Dispose(disposing);
        }
        #endregion

        /// <summary>
        /// All starts checked, so the range box starts disabled. No AcceptButton or CancelButton is
        /// set, so closing by the title bar returns Cancel.
        /// </summary>
        private void InitializeComponent()
        {
              this.components = new System.ComponentModel.Container();
              this._RecordsGroupBox = new System.Windows.Forms.GroupBox();
              this._RangeTextBox = new System.Windows.Forms.TextBox();
              this._RangeRadioButton = new System.Windows.Forms.RadioButton();
              this._AllRecordsRadioButton = new System.Windows.Forms.RadioButton();
              this._DataGroupBox = new System.Windows.Forms.GroupBox();
              this._DataCalcByDrawCheckBox = new System.Windows.Forms.CheckBox();
              this._DataFromDGServiceCheckBox = new System.Windows.Forms.CheckBox();
              this._DataFromSDFileCheckBox = new System.Windows.Forms.CheckBox();
              this._SelectedRowsCheckBox = new System.Windows.Forms.CheckBox();
              this._ContinueButton = new System.Windows.Forms.Button();
              this.toolTip1 = new System.Windows.Forms.ToolTip(this.components);
              this._RangeErrorProvider = new System.Windows.Forms.ErrorProvider(this.components);
              this._RecordsGroupBox.SuspendLayout();
              this._DataGroupBox.SuspendLayout();
              ((System.ComponentModel.ISupportInitialize)(this._RangeErrorProvider)).BeginInit();
              this.SuspendLayout();
              // 
              // _RecordsGroupBox
              // 
              this._RecordsGroupBox.Controls.Add(this._RangeTextBox);
              this._RecordsGroupBox.Controls.Add(this._RangeRadioButton);
              this._RecordsGroupBox.Controls.Add(this._AllRecordsRadioButton);
              this._RecordsGroupBox.Location = new System.Drawing.Point(3, 10);
              this._RecordsGroupBox.Name = "_RecordsGroupBox";
              this._RecordsGroupBox.Size = new System.Drawing.Size(266, 87);
              this._RecordsGroupBox.TabIndex = 0;
              this._RecordsGroupBox.TabStop = false;
              this._RecordsGroupBox.Text = "Records to Save";
              // 
              // _RangeTextBox
              // 
              this._RangeTextBox.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
              this._RangeTextBox.Enabled = false;
              this._RangeTextBox.Location = new System.Drawing.Point(75, 48);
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
              this._RangeRadioButton.Location = new System.Drawing.Point(12, 48);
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
              // _DataGroupBox
              // 
              this._DataGroupBox.BackColor = System.Drawing.SystemColors.Control;
              this._DataGroupBox.Controls.Add(this._DataCalcByDrawCheckBox);
              this._DataGroupBox.Controls.Add(this._DataFromDGServiceCheckBox);
              this._DataGroupBox.Controls.Add(this._DataFromSDFileCheckBox);
              this._DataGroupBox.Controls.Add(this._SelectedRowsCheckBox);
              this._DataGroupBox.Location = new System.Drawing.Point(3, 109);
              this._DataGroupBox.Name = "_DataGroupBox";
              this._DataGroupBox.Size = new System.Drawing.Size(266, 126);
              this._DataGroupBox.TabIndex = 1;
              this._DataGroupBox.TabStop = false;
              this._DataGroupBox.Text = "Data to Save";
              // 
              // _DataCalcByDrawCheckBox
              // 
              this._DataCalcByDrawCheckBox.AutoSize = true;
              this._DataCalcByDrawCheckBox.Location = new System.Drawing.Point(12, 95);
              this._DataCalcByDrawCheckBox.Name = "_DataCalcByDrawCheckBox";
              this._DataCalcByDrawCheckBox.Size = new System.Drawing.Size(144, 17);
              this._DataCalcByDrawCheckBox.TabIndex = 9;
              this._DataCalcByDrawCheckBox.Text = "Data Calculated by Draw";
              this._DataCalcByDrawCheckBox.UseVisualStyleBackColor = true;
              this._DataCalcByDrawCheckBox.CheckedChanged += new System.EventHandler(this.AnyCheckBox_CheckedChanged);
              // 
              // _DataFromDGServiceCheckBox
              // 
              this._DataFromDGServiceCheckBox.AutoSize = true;
              this._DataFromDGServiceCheckBox.Location = new System.Drawing.Point(12, 72);
              this._DataFromDGServiceCheckBox.Name = "_DataFromDGServiceCheckBox";
              this._DataFromDGServiceCheckBox.Size = new System.Drawing.Size(133, 17);
              this._DataFromDGServiceCheckBox.TabIndex = 9;
              this._DataFromDGServiceCheckBox.Text = "Data From DG Service";
              this._DataFromDGServiceCheckBox.UseVisualStyleBackColor = true;
              this._DataFromDGServiceCheckBox.CheckedChanged += new System.EventHandler(this.AnyCheckBox_CheckedChanged);
              // 
              // _DataFromSDFileCheckBox
              // 
              this._DataFromSDFileCheckBox.AutoSize = true;
              this._DataFromSDFileCheckBox.Location = new System.Drawing.Point(12, 49);
              this._DataFromSDFileCheckBox.Name = "_DataFromSDFileCheckBox";
              this._DataFromSDFileCheckBox.Size = new System.Drawing.Size(112, 17);
              this._DataFromSDFileCheckBox.TabIndex = 9;
              this._DataFromSDFileCheckBox.Text = "Data From SD File";
              this._DataFromSDFileCheckBox.UseVisualStyleBackColor = true;
              this._DataFromSDFileCheckBox.CheckedChanged += new System.EventHandler(this.AnyCheckBox_CheckedChanged);
              // 
              // _SelectedRowsCheckBox
              // 
              this._SelectedRowsCheckBox.AutoSize = true;
              this._SelectedRowsCheckBox.Checked = true;
              this._SelectedRowsCheckBox.CheckState = System.Windows.Forms.CheckState.Checked;
              this._SelectedRowsCheckBox.Location = new System.Drawing.Point(12, 26);
              this._SelectedRowsCheckBox.Name = "_SelectedRowsCheckBox";
              this._SelectedRowsCheckBox.Size = new System.Drawing.Size(98, 17);
              this._SelectedRowsCheckBox.TabIndex = 8;
              this._SelectedRowsCheckBox.Text = "Selected Rows";
              this._SelectedRowsCheckBox.UseVisualStyleBackColor = true;
              // 
              // _ContinueButton
              // 
              this._ContinueButton.Image = global::CALSARIX.Draw.Editor.Properties.Resources.continue1;
              this._ContinueButton.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
              this._ContinueButton.Location = new System.Drawing.Point(99, 241);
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
              // SaveAsOptionsDialog
              // 
              this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
              this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
              this.BackColor = System.Drawing.SystemColors.Control;
              this.ClientSize = new System.Drawing.Size(273, 276);
              this.Controls.Add(this._ContinueButton);
              this.Controls.Add(this._DataGroupBox);
              this.Controls.Add(this._RecordsGroupBox);
              this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
              this.MaximizeBox = false;
              this.MinimizeBox = false;
              this.Name = "SaveAsOptionsDialog";
              this.ShowIcon = false;
              this.ShowInTaskbar = false;
              this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Hide;
              this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
              this.Text = "Save File Options...";
              this._RecordsGroupBox.ResumeLayout(false);
              this._RecordsGroupBox.PerformLayout();
              this._DataGroupBox.ResumeLayout(false);
              this._DataGroupBox.PerformLayout();
              ((System.ComponentModel.ISupportInitialize)(this._RangeErrorProvider)).EndInit();
              this.ResumeLayout(false);

        }
    }
}
