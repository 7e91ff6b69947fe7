/*
 * Lets the user pick an SD file and an output folder, then passes both, with the chosen name
 * field, to the one SDFMolfileWriter that writes the mol files. Picking a file scans it with
 * GetValidSDFNameFields to fill the name-field combo box. If the output box is still empty, it is
 * filled with the file's folder. Every change to the output text re-runs the folder check, which
 * enables OK only for an existing folder. While a scan or a run blocks the UI thread, the form is
 * made taller so the status strip shows, and it is shrunk back afterwards.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Windows.Forms;

namespace CALSARIX.Draw.Modules.Editor.Dialogs.SDFUtility
{
    /// <summary>
    /// Splits one SD file into separate mol files in a chosen folder. Each file is named by the
    /// data field picked in the combo box.
    /// </summary>
    public class GenerateMolFilesDialog : System.Windows.Forms.Form
    {
        /// <summary>
        /// Owns errorProvider1, which is created with this container, so disposing it in Dispose
        /// also releases the error provider.
        /// </summary>
        private System.ComponentModel.IContainer components;
        #region Constructor
        private System.Windows.Forms.TextBox _InputFileTextBox;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Button _FileBrowseButton;
        private System.Windows.Forms.Button _OutputBrowseButton;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.TextBox _OutputLocationTextBox;
        private System.Windows.Forms.Button _CancelButton;
        private System.Windows.Forms.Button _CreateMolButton;
        private System.Windows.Forms.ErrorProvider errorProvider1;
        private System.Windows.Forms.Label lblSDFNameField;
        private System.Windows.Forms.ComboBox comboSDFNameField;

        /// <summary>
        /// One writer per dialog, reused for every scan and every run.
        /// </summary>
        protected internal SDFMolfileWriter sdfMolfileWriter = new SDFMolfileWriter();
        private System.Windows.Forms.StatusStrip _StatusStrip;
        private System.Windows.Forms.ToolStripStatusLabel _toolStripStatusLabel;
        /// <summary>
        /// Marquee style, so it animates without any progress value being set. It is seen only
        /// while the form is at its taller height.
        /// </summary>
        private ToolStripProgressBar _ToolStripProgressBar;

        public GenerateMolFilesDialog()
        {
              this.InitializeComponent();
        }


        /// <summary>
        /// Disposing components also releases errorProvider1, since it was registered with that
        /// container in InitializeComponent.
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
        #region Custom Methods
        /// <summary>
        /// Event to select the input SD files.
        /// </summary>
        private void _FileBrowseButton_Click(object sender, EventArgs e)
        {

              // CheckFileExists means a returned FileName names an existing file, so the scan
              // below is handed a real path.
              OpenFileDialog OpenDialog = new OpenFileDialog();
              OpenDialog.CheckFileExists = true;
              OpenDialog.CheckPathExists = true;
              OpenDialog.DefaultExt = "sdf";
              OpenDialog.Multiselect = false;
              OpenDialog.RestoreDirectory = true;
              // One filter entry that shows both .sdf and .sd files together.
              OpenDialog.Filter = "SD files |*.sdf; *.sd";
              OpenDialog.Title = "Select SDF...";
              if (OpenDialog.ShowDialog() == DialogResult.OK)
              {
                    _toolStripStatusLabel.Text = "Scanning SDF File...";
                    // Growing the form from 165 to 190 brings the status strip into view; it sits
                    // at y=137, just below the 137-high client area. DoEvents lets the status text
                    // paint before the blocking scan.
                    this.Height = 190;
                    Application.DoEvents();
                    // The input box is read-only, so this assignment is the only way its text
                    // changes from the UI.
                    this._InputFileTextBox.Text = OpenDialog.FileName;
                    this.Cursor = Cursors.WaitCursor;
                    /* Clear prevois items */
                    comboSDFNameField.Items.Clear();
                    /* Add sdfile field properties */
                    string[] fieldNames = sdfMolfileWriter.GetValidSDFNameFields(this._InputFileTextBox.Text);
                    // Items keep the order the scan returned, so index 0, selected below, is the
                    // scan's first name.
                    for (int i = 0; i < fieldNames.Length; i++)
                    {
                          comboSDFNameField.Items.Add(fieldNames[i]);
                    }
                    // Selects the first field name when the scan returned any; an empty list is
                    // left without a selection.
                    if (comboSDFNameField.Items.Count > 0)
                    {
                          comboSDFNameField.SelectedIndex = 0;
                    }
                    /* Take the parent directory of the sdfile as output path */
                    if (this._OutputLocationTextBox.Text == string.Empty)
                    {
                          // Setting the text raises TextChanged, so the folder check runs and
                          // enables OK for this folder. A folder the user already chose is kept
                          // when a second SD file is picked.
                          this._OutputLocationTextBox.Text = Path.GetDirectoryName(this._InputFileTextBox.Text);
                    }
                    this.Cursor = Cursors.Default;
                    // 165 is the compact height. It puts the status strip back outside the visible
                    // area until the next scan or run.
                    this.Height = 165;
              }
        }

        /// <summary>
        /// Event to select the output file location
        /// </summary>        
        private void _OutputBrowseButton_Click(object sender, EventArgs e)
        {

              // The browser's result is only copied into the text box. Validation happens in
              // _OutputLocationTextBox_TextChanged, not here.
              FolderBrowserDialog saveDirectoryDialog = new FolderBrowserDialog();
              saveDirectoryDialog.Description = "Select the folder location to save the Mol files";
              if (this._OutputLocationTextBox.Text != string.Empty)
              {
                  try
                  {
                      // Starts the browser at the parent of the current folder. A path
                      // GetDirectoryName rejects is ignored, and the browser keeps its default
                      // start.
                      saveDirectoryDialog.SelectedPath = Path.GetDirectoryName(this._OutputLocationTextBox.Text);
                  }
                  catch (Exception)
                  {
                  }
              }
              saveDirectoryDialog.ShowNewFolderButton = true;
              if (saveDirectoryDialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
              {
                    // This assignment raises TextChanged too, so a chosen folder is checked for
                    // existence before OK is enabled.
                    this._OutputLocationTextBox.Text = saveDirectoryDialog.SelectedPath;
              }

        }

        /// <summary>
        /// event to create individual mol files
        /// </summary>
        private void _CreateMolButton_Click(object sender, EventArgs e)
        {
              // The input box has no validation of its own, so this is the only check that a file
              // was chosen.
              if ((_InputFileTextBox.Text == string.Empty) || (_OutputLocationTextBox.Text == string.Empty))
              {
                    MessageBox.Show("Please specify SD file or the output path", "SDF Molfile Writer", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    // Nothing else changes state before this return, so the form keeps its compact
                    // height and normal cursor.
                    return;
              }
              try
              {
                // Disabled for the length of the run. Only the success path below turns it back
                // on, because the failure path closes the form.
                _CreateMolButton.Enabled = false;
                _toolStripStatusLabel.Text = "Processing SDF File...";
                this.Cursor = System.Windows.Forms.Cursors.WaitCursor;
                this.Height = 190;
                // Only a file name, not a path: for output folder C:\data\mols the log is named
                // "mols.log".
                var logFile = Path.GetFileNameWithoutExtension(_OutputLocationTextBox.Text) + ".log";
                // Runs synchronously on the UI thread. The form keeps the taller height and the
                // wait cursor until it returns.
                sdfMolfileWriter.MolfileWriter(this._InputFileTextBox.Text, this.comboSDFNameField.Text, this._OutputLocationTextBox.Text,logFile, this._toolStripStatusLabel);                

                _toolStripStatusLabel.Text = "Processing Completed.";
                // Lets "Processing Completed." paint before the modal message box takes over.
                Application.DoEvents();
                if (MessageBox.Show("Created Mol files successfully, Do you want to view this in folder?", "SDF Utility", MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes)
                {
                      // Starting a folder path through the shell opens it in Explorer.
                      Process.Start(_OutputLocationTextBox.Text);
                }
                // Restores the three things changed at the start of the run, in reverse order.
                _CreateMolButton.Enabled = true;
                this.Cursor = System.Windows.Forms.Cursors.Default;
                this.Height = 165;
              }
              catch (System.Exception ex)
              {
                    // Any failure closes the dialog, so a retry means reopening it.
                    MessageBox.Show("Error: " + ex.Message, "SDF Molfile Writer", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    this.Height = 165;
                    // Close runs before the cursor reset, so the reset only matters if the form is
                    // still shown after Close returns.
                    this.Close();
                    this.Cursor = System.Windows.Forms.Cursors.Default;
              }

        }

        /// <summary>
        /// Event to cancel the dialog.
        /// </summary>
        private void _CancelButton_Click(object sender, EventArgs e)
        {
              // Esc also ends up here, because the form's CancelButton is this button. Its
              // DialogResult of Cancel is what the caller receives.
              this.Close();
        }

        /// <summary>
        /// Event to validate output file
        /// </summary>
        private void _OutputLocationTextBox_TextChanged(object sender, EventArgs e)
        {
              // Clears the previous error before re-checking, so that only the current text's
              // state is shown.
              if (this.errorProvider1.GetError(this._OutputLocationTextBox) != string.Empty)
              {
                    this.errorProvider1.SetError(this._OutputLocationTextBox, string.Empty);
              }
              // Create is enabled only while the text names an existing folder. This also runs
              // when the browse handlers set the text, and the button starts disabled.
              this._CreateMolButton.Enabled = false;
              // For example, while "C:\da" is typed on the way to "C:\data", the error stays. OK
              // becomes enabled only once the full text names an existing folder.
              if (string.IsNullOrEmpty(_OutputLocationTextBox.Text) || (!Directory.Exists(_OutputLocationTextBox.Text)))
              {
                    this.errorProvider1.SetError(this._OutputLocationTextBox, "Please provide a valid location");
              }
              else
              {
                    this._CreateMolButton.Enabled = true;
              }
        }


        /// <summary>
        /// Enter maps to OK and Esc maps to Cancel, through AcceptButton and CancelButton. The
        /// status strip is placed just below the 137-high client area.
        /// </summary>
        private void InitializeComponent()
        {
              this.components = new System.ComponentModel.Container();
              this._InputFileTextBox = new System.Windows.Forms.TextBox();
              this.label1 = new System.Windows.Forms.Label();
              this._FileBrowseButton = new System.Windows.Forms.Button();
              this._OutputBrowseButton = new System.Windows.Forms.Button();
              this.label2 = new System.Windows.Forms.Label();
              this._OutputLocationTextBox = new System.Windows.Forms.TextBox();
              this.errorProvider1 = new System.Windows.Forms.ErrorProvider(this.components);
              this._CreateMolButton = new System.Windows.Forms.Button();
              this._CancelButton = new System.Windows.Forms.Button();
              this.lblSDFNameField = new System.Windows.Forms.Label();
              this.comboSDFNameField = new System.Windows.Forms.ComboBox();
              this._StatusStrip = new System.Windows.Forms.StatusStrip();
              this._toolStripStatusLabel = new System.Windows.Forms.ToolStripStatusLabel();
              this._ToolStripProgressBar = new System.Windows.Forms.ToolStripProgressBar();
              ((System.ComponentModel.ISupportInitialize)(this.errorProvider1)).BeginInit();
              this._StatusStrip.SuspendLayout();
              this.SuspendLayout();
              // 
              // _InputFileTextBox
              // 
              this._InputFileTextBox.BackColor = System.Drawing.SystemColors.Window;
              this._InputFileTextBox.Location = new System.Drawing.Point(7, 28);
              this._InputFileTextBox.Name = "_InputFileTextBox";
              this._InputFileTextBox.ReadOnly = true;
              this._InputFileTextBox.Size = new System.Drawing.Size(309, 20);
              this._InputFileTextBox.TabIndex = 0;
              // 
              // label1
              // 
              this.label1.AutoSize = true;
              this.label1.Location = new System.Drawing.Point(7, 11);
              this.label1.Name = "label1";
              this.label1.Size = new System.Drawing.Size(89, 13);
              this.label1.TabIndex = 2;
              this.label1.Text = "Select SDF File...";
              // 
              // _FileBrowseButton
              // 
              this._FileBrowseButton.Location = new System.Drawing.Point(326, 26);
              this._FileBrowseButton.Name = "_FileBrowseButton";
              this._FileBrowseButton.Size = new System.Drawing.Size(67, 23);
              this._FileBrowseButton.TabIndex = 3;
              this._FileBrowseButton.Text = "Browse";
              this._FileBrowseButton.UseVisualStyleBackColor = true;
              this._FileBrowseButton.Click += new System.EventHandler(this._FileBrowseButton_Click);
              // 
              // _OutputBrowseButton
              // 
              this._OutputBrowseButton.Location = new System.Drawing.Point(326, 67);
              this._OutputBrowseButton.Name = "_OutputBrowseButton";
              this._OutputBrowseButton.Size = new System.Drawing.Size(67, 23);
              this._OutputBrowseButton.TabIndex = 6;
              this._OutputBrowseButton.Text = "Browse";
              this._OutputBrowseButton.UseVisualStyleBackColor = true;
              this._OutputBrowseButton.Click += new System.EventHandler(this._OutputBrowseButton_Click);
              // 
              // label2
              // 
              this.label2.AutoSize = true;
              this.label2.Location = new System.Drawing.Point(7, 52);
              this.label2.Name = "label2";
              this.label2.Size = new System.Drawing.Size(92, 13);
              this.label2.TabIndex = 5;
              this.label2.Text = "Output Location...";
              // 
              // _OutputLocationTextBox
              // 
              this._OutputLocationTextBox.Location = new System.Drawing.Point(7, 69);
              this._OutputLocationTextBox.Name = "_OutputLocationTextBox";
              this._OutputLocationTextBox.Size = new System.Drawing.Size(309, 20);
              this._OutputLocationTextBox.TabIndex = 4;
              this._OutputLocationTextBox.TextChanged += new System.EventHandler(this._OutputLocationTextBox_TextChanged);
              // 
              // errorProvider1
              // 
              this.errorProvider1.ContainerControl = this;

              // 
              // _CreateMolButton
              // 
              this._CreateMolButton.Enabled = false;
              this._CreateMolButton.Image = global::CALSARIX.Draw.Editor.Properties.Resources.molecule_16x16;
              this._CreateMolButton.Location = new System.Drawing.Point(237, 108);
              this._CreateMolButton.Name = "_CreateMolButton";
              this._CreateMolButton.Size = new System.Drawing.Size(75, 23);
              this._CreateMolButton.TabIndex = 7;
              this._CreateMolButton.Text = "OK";
              this._CreateMolButton.TextImageRelation = System.Windows.Forms.TextImageRelation.ImageBeforeText;
              this._CreateMolButton.UseVisualStyleBackColor = true;
              this._CreateMolButton.Click += new System.EventHandler(this._CreateMolButton_Click);
              // 
              // _CancelButton
              // 
              this._CancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
              this._CancelButton.Image = global::CALSARIX.Draw.Editor.Properties.Resources.cancel;
              this._CancelButton.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
              this._CancelButton.Location = new System.Drawing.Point(318, 108);
              this._CancelButton.Name = "_CancelButton";
              this._CancelButton.Size = new System.Drawing.Size(75, 23);
              this._CancelButton.TabIndex = 7;
              this._CancelButton.Text = "Cancel";
              this._CancelButton.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
              this._CancelButton.TextImageRelation = System.Windows.Forms.TextImageRelation.ImageBeforeText;
              this._CancelButton.UseVisualStyleBackColor = true;
              this._CancelButton.Click += new System.EventHandler(this._CancelButton_Click);
              // 
              // lblSDFNameField
              // 
              this.lblSDFNameField.AutoSize = true;
              this.lblSDFNameField.Location = new System.Drawing.Point(7, 93);
              this.lblSDFNameField.Name = "lblSDFNameField";
              this.lblSDFNameField.Size = new System.Drawing.Size(60, 13);
              this.lblSDFNameField.TabIndex = 9;
              this.lblSDFNameField.Text = "Name Field";
              // 
              // comboSDFNameField
              // 
              this.comboSDFNameField.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
              this.comboSDFNameField.FormattingEnabled = true;
              this.comboSDFNameField.Location = new System.Drawing.Point(7, 110);
              this.comboSDFNameField.Name = "comboSDFNameField";
              this.comboSDFNameField.Size = new System.Drawing.Size(155, 21);
              this.comboSDFNameField.TabIndex = 8;
              // 
              // _StatusStrip
              // 
              this._StatusStrip.AutoSize = false;
              this._StatusStrip.Dock = System.Windows.Forms.DockStyle.None;
              this._StatusStrip.Items.AddRange(new System.Windows.Forms.ToolStripItem[] { this._toolStripStatusLabel, this._ToolStripProgressBar });
              this._StatusStrip.Location = new System.Drawing.Point(1, 137);
              this._StatusStrip.Name = "_StatusStrip";
              this._StatusStrip.Size = new System.Drawing.Size(397, 22);
              this._StatusStrip.SizingGrip = false;
              this._StatusStrip.TabIndex = 10;
              // 
              // _toolStripStatusLabel
              // 
              this._toolStripStatusLabel.AutoSize = false;
              this._toolStripStatusLabel.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
              this._toolStripStatusLabel.Name = "_toolStripStatusLabel";
              this._toolStripStatusLabel.Size = new System.Drawing.Size(235, 17);
              this._toolStripStatusLabel.Text = "Scanning SDF File...      ";
              this._toolStripStatusLabel.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
              // 
              // _ToolStripProgressBar
              // 
              this._ToolStripProgressBar.AutoSize = false;
              this._ToolStripProgressBar.MarqueeAnimationSpeed = 10;
              this._ToolStripProgressBar.Name = "_ToolStripProgressBar";
              this._ToolStripProgressBar.Size = new System.Drawing.Size(154, 16);
              this._ToolStripProgressBar.Style = System.Windows.Forms.ProgressBarStyle.Marquee;
              // 
              // GenerateMolFilesDialog
              // 
              this.AcceptButton = this._CreateMolButton;
              this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
              this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
              this.CancelButton = this._CancelButton;
              this.ClientSize = new System.Drawing.Size(398, 137);
              this.Controls.Add(this._StatusStrip);
              this.Controls.Add(this.lblSDFNameField);
              this.Controls.Add(this.comboSDFNameField);
              this.Controls.Add(this._CreateMolButton);
              this.Controls.Add(this._CancelButton);
              this.Controls.Add(this._OutputBrowseButton);
              this.Controls.Add(this.label2);
              this.Controls.Add(this._OutputLocationTextBox);
              this.Controls.Add(this._FileBrowseButton);
              this.Controls.Add(this.label1);
              this.Controls.Add(this._InputFileTextBox);
              this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
              this.MaximizeBox = false;
              this.MinimizeBox = false;
              this.Name = "GenerateMolFilesDialog";
              this.ShowIcon = false;
              this.ShowInTaskbar = false;
              this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Hide;
              this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
              this.Text = "Generate Mol Files";
              ((System.ComponentModel.ISupportInitialize)(this.errorProvider1)).EndInit();
              this._StatusStrip.ResumeLayout(false);
              this._StatusStrip.PerformLayout();
              this.ResumeLayout(false);
              this.PerformLayout();

        }
        #endregion
    }
}
