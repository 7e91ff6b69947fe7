/*
 * Edits the autosave options held in Settings.Default: Load copies the checkbox, folder and naming
 * choice into the controls, and OK writes them back and persists them with Save. The naming choice
 * is stored as an integer from 1 to 5, one for each of radAutosave1 to radAutosave5. Unchecking
 * the autosave box disables the folder box, the browse button and all five radio buttons, but
 * their values are still written on OK. Cancel closes the form through its DialogResult and
 * CancelButton setting without touching Settings.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using CALSARIX.Draw.Editor.Properties;
using CALSARIX.Draw.Modules.Editor.Dialogs;



namespace CALSARIX.Draw.StructureResolver
{
    public class frmAutoSaveOptions : Form
    {
        private IContainer components;
        private TextBox txtAutoSave;
        private Button btnAutoSave;
        private Label lblAutoSave;
        private CheckBox chkAutoSave;
        private Button btnOk;
        private Button btnCancel;
        private RadioButton radAutosave1;
        private RadioButton radAutosave2;
        private RadioButton radAutosave5;
        private Label lblAutosaveName;
        private RadioButton radAutosave3;
        private RadioButton radAutosave4;
        
        public frmAutoSaveOptions() 
        { 
            InitializeComponent();
        }
        /// <summary>
        /// Picks the naming number by testing the radio buttons from 5 down to 2. If none is
        /// checked, for example because Load found a stored value outside 1..5, it falls back to 1.
        /// </summary>
        private void btnOk_Click(object sender, EventArgs e)
        {
            if (radAutosave5.Checked == true)
            {
                Settings.Default.AutosaveName = 5;
            }
            else if (radAutosave4.Checked == true)
            {
                Settings.Default.AutosaveName = 4;
            }
            else if (radAutosave3.Checked == true)
            {
                Settings.Default.AutosaveName = 3;
            }
            else if (radAutosave2.Checked == true)
            {
                Settings.Default.AutosaveName = 2;
            }
            else
            {
                Settings.Default.AutosaveName = 1;
            }
            // The folder text is stored exactly as typed, with no existence check, and it is
            // stored even when autosave is switched off.
            Settings.Default.AutoSaveFolder = txtAutoSave.Text;
            Settings.Default.AutoSaveMolecules = chkAutoSave.Checked;
            if (radAutosave5.Checked == true)
            {
                Settings.Default.AutosaveName = 5;
            }
            else if (radAutosave4.Checked == true)
            {
                Settings.Default.AutosaveName = 4;
            }
            else if(radAutosave3.Checked == true)
            {
                Settings.Default.AutosaveName = 3;
            }
            else if (radAutosave2.Checked == true)
            {
                Settings.Default.AutosaveName = 2;
            }
            else
            {
                Settings.Default.AutosaveName = 1;
            }

            // Save persists the values beyond this session; without it, the assignments above last
            // only until the process ends.
            Settings.Default.Save();
            Close();
        }
        /// <summary>
        /// Enables the folder box, browse button and naming options only while autosave is checked.
        /// Disabling them keeps their current values.
        /// </summary>
        private void chkAutoSave_CheckedChanged(object sender, EventArgs e)
        {
            txtAutoSave.Enabled = chkAutoSave.Checked;
            btnAutoSave.Enabled = chkAutoSave.Checked;
            radAutosave1.Enabled = chkAutoSave.Checked;
            radAutosave2.Enabled = chkAutoSave.Checked;
            radAutosave3.Enabled = chkAutoSave.Checked;
            radAutosave4.Enabled = chkAutoSave.Checked;
            radAutosave5.Enabled = chkAutoSave.Checked;
        }
        private void btnAutoSave_Click(object sender, EventArgs e)
        {
            // ShowNewFolderButton lets the user create the target folder from the browser. On
            // Cancel the text box keeps its previous path.
            FolderBrowserDialog MyDlg = new FolderBrowserDialog();
            MyDlg.ShowNewFolderButton = true;
            if (MyDlg.ShowDialog() == DialogResult.OK)
            {
                txtAutoSave.Text = MyDlg.SelectedPath;
            }
        }
        /// <summary>
        /// Fills the controls from Settings.Default each time the form loads, so reopening it shows
        /// the last saved state rather than unsaved edits.
        /// </summary>
        private void frmAutoSaveOptions_Load(object sender, EventArgs e)
        {
            chkAutoSave.Checked = Settings.Default.AutoSaveMolecules;
            txtAutoSave.Text = Settings.Default.AutoSaveFolder;

            // A stored value outside 1..5 checks no radio button. In that case btnOk_Click will
            // store 1.
            switch (Settings.Default.AutosaveName)
            {
                case (1):
                    radAutosave1.Checked = true;
                    break;
                case (2):
                    radAutosave2.Checked = true;
                    break;
                case (3):
                    radAutosave3.Checked = true;
                    break;
                case (4):
                    radAutosave4.Checked = true;
                    break;
                case (5):
                    radAutosave5.Checked = true;
                    break;
                default:
                    break;
            }

            // Setting chkAutoSave.Checked raises CheckedChanged only when the value actually
            // changes. If the saved value is false and the box starts unchecked, no event fires,
            // so the enable states are applied here directly.
            txtAutoSave.Enabled = chkAutoSave.Checked;
            btnAutoSave.Enabled = chkAutoSave.Checked;
            radAutosave1.Enabled = chkAutoSave.Checked;
            radAutosave2.Enabled = chkAutoSave.Checked;
            radAutosave3.Enabled = chkAutoSave.Checked;
            radAutosave4.Enabled = chkAutoSave.Checked;
            radAutosave5.Enabled = chkAutoSave.Checked;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
        /// <summary>
        /// AcceptButton routes Enter to btnOk_Click, and CancelButton plus the Cancel DialogResult
        /// let Esc close the form without saving.
        /// </summary>
        private void InitializeComponent()
        {
            this.txtAutoSave = new System.Windows.Forms.TextBox();
            this.btnAutoSave = new System.Windows.Forms.Button();
            this.lblAutoSave = new System.Windows.Forms.Label();
            this.chkAutoSave = new System.Windows.Forms.CheckBox();
            this.btnOk = new System.Windows.Forms.Button();
            this.btnCancel = new System.Windows.Forms.Button();
            this.radAutosave1 = new System.Windows.Forms.RadioButton();
            this.radAutosave2 = new System.Windows.Forms.RadioButton();
            this.radAutosave5 = new System.Windows.Forms.RadioButton();
            this.lblAutosaveName = new System.Windows.Forms.Label();
            this.radAutosave3 = new System.Windows.Forms.RadioButton();
            this.radAutosave4 = new System.Windows.Forms.RadioButton();
            this.SuspendLayout();
            // 
            // txtAutoSave
            // 
            this.txtAutoSave.Anchor = ((AnchorStyles)((AnchorStyles.Bottom | AnchorStyles.Left)));
            this.txtAutoSave.Location = new System.Drawing.Point( 94, 94 );
            this.txtAutoSave.Name = "txtAutoSave";
            this.txtAutoSave.Size = new System.Drawing.Size( 259, 20 );
            this.txtAutoSave.TabIndex = 15;
            // 
            // btnAutoSave
            // 
            this.btnAutoSave.Anchor = ((AnchorStyles)((AnchorStyles.Bottom | AnchorStyles.Left)));
            this.btnAutoSave.Location = new System.Drawing.Point( 359, 92 );
            this.btnAutoSave.Name = "btnAutoSave";
            this.btnAutoSave.Size = new System.Drawing.Size( 25, 23 );
            this.btnAutoSave.TabIndex = 14;
            this.btnAutoSave.Text = "...";
            this.btnAutoSave.UseVisualStyleBackColor = true;
            this.btnAutoSave.Click += new System.EventHandler( this.btnAutoSave_Click );
            // 
            // lblAutoSave
            // 
            this.lblAutoSave.Anchor = ((AnchorStyles)((AnchorStyles.Bottom | AnchorStyles.Left)));
            this.lblAutoSave.AutoSize = true;
            this.lblAutoSave.Location = new System.Drawing.Point( 9, 97 );
            this.lblAutoSave.Name = "lblAutoSave";
            this.lblAutoSave.Size = new System.Drawing.Size( 79, 13 );
            this.lblAutoSave.TabIndex = 13;
            this.lblAutoSave.Text = "AutoSave Path";
            // 
            // chkAutoSave
            // 
            this.chkAutoSave.AutoSize = true;
            this.chkAutoSave.Location = new System.Drawing.Point( 12, 12 );
            this.chkAutoSave.Name = "chkAutoSave";
            this.chkAutoSave.Size = new System.Drawing.Size( 111, 17 );
            this.chkAutoSave.TabIndex = 12;
            this.chkAutoSave.Text = "AutoSave Molfiles";
            this.chkAutoSave.UseVisualStyleBackColor = true;
            this.chkAutoSave.CheckedChanged += new System.EventHandler( this.chkAutoSave_CheckedChanged );
            // 
            // btnOk
            // 
            this.btnOk.Anchor = ((AnchorStyles)((AnchorStyles.Bottom | AnchorStyles.Right)));
            this.btnOk.Location = new System.Drawing.Point( 228, 120 );
            this.btnOk.Name = "btnOk";
            this.btnOk.Size = new System.Drawing.Size( 75, 23 );
            this.btnOk.TabIndex = 11;
            this.btnOk.Text = "OK";
            this.btnOk.UseVisualStyleBackColor = true;
            this.btnOk.Click += new System.EventHandler( this.btnOk_Click );
            // 
            // btnCancel
            // 
            this.btnCancel.Anchor = ((AnchorStyles)((AnchorStyles.Bottom | AnchorStyles.Right)));
            this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.btnCancel.Location = new System.Drawing.Point( 309, 120 );
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Size = new System.Drawing.Size( 75, 23 );
            this.btnCancel.TabIndex = 10;
            this.btnCancel.Text = "Cancel";
            this.btnCancel.UseVisualStyleBackColor = true;
            // 
            // radAutosave1
            // 
            this.radAutosave1.AutoSize = true;
            this.radAutosave1.Location = new System.Drawing.Point( 12, 58 );
            this.radAutosave1.Name = "radAutosave1";
            this.radAutosave1.Size = new System.Drawing.Size( 77, 17 );
            this.radAutosave1.TabIndex = 16;
            this.radAutosave1.TabStop = true;
            this.radAutosave1.Text = "NEMA Key";
            this.radAutosave1.UseVisualStyleBackColor = true;
            // 
            // radAutosave2
            // 
            this.radAutosave2.AutoSize = true;
            this.radAutosave2.Location = new System.Drawing.Point( 95, 58 );
            this.radAutosave2.Name = "radAutosave2";
            this.radAutosave2.Size = new System.Drawing.Size( 71, 17 );
            this.radAutosave2.TabIndex = 17;
            this.radAutosave2.TabStop = true;
            this.radAutosave2.Text = "InChI Key";
            this.radAutosave2.UseVisualStyleBackColor = true;
            // 
            // radAutosave5
            // 
            this.radAutosave5.AutoSize = true;
            this.radAutosave5.Location = new System.Drawing.Point( 337, 58 );
            this.radAutosave5.Name = "radAutosave5";
            this.radAutosave5.Size = new System.Drawing.Size( 56, 17 );
            this.radAutosave5.TabIndex = 18;
            this.radAutosave5.TabStop = true;
            this.radAutosave5.Text = "Simple";
            this.radAutosave5.UseVisualStyleBackColor = true;
            // 
            // lblAutosaveName
            // 
            this.lblAutosaveName.AutoSize = true;
            this.lblAutosaveName.Location = new System.Drawing.Point( 9, 42 );
            this.lblAutosaveName.Name = "lblAutosaveName";
            this.lblAutosaveName.Size = new System.Drawing.Size( 104, 13 );
            this.lblAutosaveName.TabIndex = 19;
            this.lblAutosaveName.Text = "Name Molfiles using:";
            // 
            // radAutosave3
            // 
            this.radAutosave3.AutoSize = true;
            this.radAutosave3.Location = new System.Drawing.Point( 172, 58 );
            this.radAutosave3.Name = "radAutosave3";
            this.radAutosave3.Size = new System.Drawing.Size( 88, 17 );
            this.radAutosave3.TabIndex = 20;
            this.radAutosave3.TabStop = true;
            this.radAutosave3.Text = "IUPAC Name";
            this.radAutosave3.UseVisualStyleBackColor = true;
            // 
            // radAutosave4
            // 
            this.radAutosave4.AutoSize = true;
            this.radAutosave4.Location = new System.Drawing.Point( 267, 58 );
            this.radAutosave4.Name = "radAutosave4";
            this.radAutosave4.Size = new System.Drawing.Size( 64, 17 );
            this.radAutosave4.TabIndex = 21;
            this.radAutosave4.TabStop = true;
            this.radAutosave4.Text = "SMILES";
            this.radAutosave4.UseVisualStyleBackColor = true;
            // 
            // frmAutoSaveOptions
            // 
            this.AcceptButton = this.btnOk;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.btnCancel;
            this.ClientSize = new System.Drawing.Size( 396, 155 );
            this.Controls.Add( this.radAutosave4 );
            this.Controls.Add( this.radAutosave3 );
            this.Controls.Add( this.lblAutosaveName );
            this.Controls.Add( this.radAutosave5 );
            this.Controls.Add( this.radAutosave2 );
            this.Controls.Add( this.radAutosave1 );
            this.Controls.Add( this.txtAutoSave );
            this.Controls.Add( this.btnAutoSave );
            this.Controls.Add( this.lblAutoSave );
            this.Controls.Add( this.chkAutoSave );
            this.Controls.Add( this.btnOk );
            this.Controls.Add( this.btnCancel );
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "frmAutoSaveOptions";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.Manual;
            this.Text = "Autosave Options";
            this.Load += new System.EventHandler( this.frmAutoSaveOptions_Load );
            this.ResumeLayout( false );
            this.PerformLayout();

        }
    }
}
