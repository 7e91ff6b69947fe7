/*
 * Shows a dialog that logs into a protocol server and downloads templates for each configured
 * library on a background worker. Load builds the helper from Editor and fills the fields from
 * stored user keys, and the Download button validates the fields and then starts the worker.
 * DoWork connects, saves the settings, and checks local templates against the stored total when
 * one exists. It then runs the templates protocol once per library, followed by the time stamp and
 * config-file protocols. RunWorkerCompleted enables the button again, adds this run's count to the
 * stored total and closes the dialog on success. The worker touches controls only through Invoke,
 * either directly or via UpdateStatus.
 */
#region Using directives

using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using CALSARIX.Draw.Modules.Editor.Dialogs.SDFUtility;
using CALSARIX.Draw.Utils;
using CALSARIX.Draw.Editor.Properties;

#endregion

namespace CALSARIX.Draw.Modules.Editor.Actions.PipelinePilot
{
    public class DownloadTemplatesDialog : Form
    {
        /// <summary>
        /// Must be set before the form loads: Load builds the helper from it, and DoWork reads the
        /// library preference from it.
        /// </summary>
        internal EditorModule Editor;
        /// <summary>
        /// User-setting key names: LoadSettings reads them and SaveSettings writes them, so their
        /// values carry over from one dialog session to the next.
        /// </summary>
        const String Endpurlkey = "PipelinePilot.CentralLibrary.Endpoint.URL";
        const string Endpuserkey = "PipelinePilot.Endpoint.username";
        const String Endppasskey = "PipelinePilot.Endpoint.pass";
        const String RootFolderkey = "PipelinePilot.Folders.Root";
        const String DefaultRootFolder = "Protocols/Web Services/OBTAVIK/OBTAVIK Draw/Internal/Centralized Libraries (Hub)";
        const String UseWinLoginForPP = "PipelinePilot.UseWinLogin";
        /// <summary>
        /// Protocol names passed to RunProtocol; ProtocolName runs once for each library, and the
        /// other three run at most once per download.
        /// </summary>
        const string ProtocolName = "Get Recently Updated Templates (Draw)";
        const string ListMonomersProtocol = "List Centralized Libraries in Hub (Draw)";
        /// <summary>
        /// This user key holds the running template total, and DoWork also treats its presence as a
        /// sign that an earlier download succeeded.
        /// </summary>
        const string NumTemplatesKey = "Num of Templates Downloaded";
        const string TimeStampProtocol = "Get Hub Server Time Stamp (Draw)";
        const string GetConfigurationFilesProtocol = "Create Configuration Files from Hub Centralized Libraries (Draw)";

        /// <summary>
        /// Mirrors the combo box selection; the SelectedIndexChanged handler and LoadSettings set
        /// it, and DoWork reads it on the worker thread.
        /// </summary>
        private bool _UseWindowsCredentials;
        /// <summary>
        /// Recreated on every DoWork run from the current field values, so a changed login takes
        /// effect on the next click.
        /// </summary>
        private PPHelperClass _PPHelper;
        /// <summary>
        /// Summed over all libraries; added to the stored total only on success.
        /// </summary>
        private int _DownloadedFilesCount = 0;
        /// <summary>
        /// Created in Load from Editor; DoWork and RunWorkerCompleted both pass their per-result
        /// work to it.
        /// </summary>
        private DownloadTemplatesHelper _DtHelper;

        private IContainer components;
        private Panel _SettingsPanel;
        private ComboBox _ConnectionTypeComboBox;
        private GroupBox groupBox1;
        private CheckBox _SaveInfoCheckBox;
        private TextBox _PasswordTextBox;
        private Label _PasswordLabel;
        private TextBox _UserNameTextBox;
        private Label _UserNameLabel;
        private Label _ConnectionTypeLabel;
        private Button _LoginButton;
        private TextBox _ServerTextBox;
        private Label _URLLabel;
        private Button _DownloadButton;
        private StatusStrip statusStrip1;
        private ToolStripStatusLabel _StatusLabel;
        private ToolStripProgressBar _ProgressBar;
        private ErrorProvider _ErrorProvider;
        private TextBox _LibraryNameTextBox;
        private Label _LibraryNameLabel;

        private CALSARIX.Draw.Modules.Editor.Dialogs.SDFUtility.SDFMolfileWriter molFileWriter = new CALSARIX.Draw.Modules.Editor.Dialogs.SDFUtility.SDFMolfileWriter();

        /// <summary>
        /// Runs DoWork off the UI thread; the constructor attaches its handlers once for the life
        /// of the form.
        /// </summary>
        private BackgroundWorker _DownloadWorker = new BackgroundWorker();

        public DownloadTemplatesDialog()
        {
            InitializeComponent();
            _DownloadWorker.DoWork += new DoWorkEventHandler(_DownloadWorker_DoWork);
            // RunWorkerAsync is called from the button click on the UI thread, so this handler
            // runs there and can touch controls directly.
            _DownloadWorker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(_DownloadWorker_RunWorkerCompleted);
            // Starts in user-name mode; LoadSettings may switch it on Load.
            _ConnectionTypeComboBox.SelectedIndex = 0;
            // Lets FormClosing call CancelAsync without throwing.
            _DownloadWorker.WorkerSupportsCancellation = true;
        }

        void _DownloadWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            // This runs on every completion, so the button disabled in DoWork comes back even
            // after an error or an early return.
            _DownloadButton.Enabled = true;
            _ProgressBar.Visible = false;
            // Closes the dialog only when the whole sequence finished (Result true) and at least
            // one template was counted; otherwise it stays open for another try.
            if ((bool)e.Result&&_DownloadedFilesCount>0)
            {
                // The stored key holds a running total across sessions: a stored "12" plus 5 from
                // this run saves "17".
                if (!string.IsNullOrEmpty(DrawUtil.GetUserKey(NumTemplatesKey)))
                    this._DownloadedFilesCount += Convert.ToInt32(DrawUtil.GetUserKey(NumTemplatesKey, "0"));
                // The total is saved before the residue-type update and the message box, so it
                // stays stored even if either of those throws.
                DrawUtil.SetUserKey(NumTemplatesKey, _DownloadedFilesCount.ToString());
                _DtHelper.UpdateCentralLibraryResidueTypes();
                MessageBox.Show(String.Concat("Successfully downloaded ", this._DownloadedFilesCount, " templates from Centralized Library."), "Synchronize Central Library", MessageBoxButtons.OK, MessageBoxIcon.Information);
                // Close raises FormClosing, and the worker is no longer busy at this point, so
                // nothing is cancelled.
                Close();
            }
        }

        void _DownloadWorker_DoWork(object sender, DoWorkEventArgs e)
        {
            try
            {
                // Invoke blocks until the UI thread applies the change, so the button is off
                // before any network call starts.
                Invoke((MethodInvoker)(() => _DownloadButton.Enabled = false));
                UpdateStatus("Connecting to Server...");
                string server = null, user = null, pass = null;
                // Controls may only be read on the UI thread; the captured locals are filled
                // before this blocking Invoke returns.
                Invoke((MethodInvoker)(() => { server = _ServerTextBox.Text; user = _UserNameTextBox.Text; pass = _PasswordTextBox.Text; }));
                _PPHelper = new PPHelperClass(server, user, pass, _UseWindowsCredentials);
                // When the helper has no usable instance for the chosen login, a browser session
                // is tried instead, on the UI thread.
                if(!_PPHelper.HasValidPPInstance())
                {
                    UpdateStatus("SPNEGO login is not available for this server.");
                    UpdateStatus("Connecting to server via browser...");
                    // Exceptions thrown inside Invoke reach the catch below, so a failed browser
                    // session ends the run with Result false.
                    if (InvokeRequired)
                    {
                        Invoke((MethodInvoker)(() =>
                        {
                            if (!_PPHelper.TryConnectingViaBrowserSession(_ServerTextBox.Text))
                            {
                                throw new Exception("Unable to authenticate. Invalid Kerberos token.");
                            }
                        }));
                    }
                }
                // Reached only after a connection, so a failed login leaves the saved settings
                // unchanged.
                Invoke((MethodInvoker)SaveSettings);
                // Passed to ProcessResult for every library; it ends true only when local analysis
                // ran and the stored total did not exceed the reported count.
                bool IsActive = false;
                // The key exists only after an earlier successful download, so on the first run
                // local analysis is skipped and IsActive stays false.
                if (!string.IsNullOrEmpty(DrawUtil.GetUserKey(NumTemplatesKey)))
                {
                    UpdateStatus("Analysing Local Templates");
                    DrawProtocolResults localFilesResults = _PPHelper.RunProtocol(ListMonomersProtocol, true);
                    int isMonomerDownloaded = 0;
                    // With no rows isMonomerDownloaded stays 0, so any stored total above 0 then
                    // leads to deleting the local templates.
                    if (localFilesResults.WebExportResults != null && localFilesResults.WebExportResults.Count > 0)
                    {
                        // Fills isMonomerDownloaded, which the next step compares with the stored
                        // total.
                        _DtHelper.ProcessListMonomerResult(localFilesResults, user, pass ,out isMonomerDownloaded);
                    }
                    // A stored total above the reported count (say 17 against 15) deletes the
                    // local templates and their time stamp key; otherwise templates are processed
                    // with IsActive true.
                    if (Convert.ToInt32(DrawUtil.GetUserKey(NumTemplatesKey, "0")) > isMonomerDownloaded)
                    {
                        if (!string.IsNullOrEmpty(DrawUtil.GetUserKey("TemplatesDownloadedTimeStamp")))
                            DrawUtil.DeleteUserKey("TemplatesDownloadedTimeStamp");
                        UpdateStatus("Deleting Local Templates");
                        // Runs before the per-library download below, so that download starts
                        // after the local templates are deleted.
                        _DtHelper.DeleteAndDownloadTemplates(false);
                    }
                    else
                        IsActive = true;
                }
                
                // WebResults adds up row counts over all libraries and decides the "nothing new"
                // branch; each ProcessResult call overwrites monomerCount through its out
                // parameter.
                int WebResults = 0;
                int monomerCount = 0;
                // Each comma-separated name gets its own protocol run, with no trimming, so "A, B"
                // sends " B". An empty preference still gives one run, with an empty name.
                foreach(string cLibrary in this.Editor.Preferences.SCSRHubLibraryName.Split(','))
                {
                    UpdateStatus("Getting Templates...");
                    // GetInputParameters builds the protocol inputs from this single library name.
                    DrawProtocolResults results = _PPHelper.RunProtocol(ProtocolName,_DtHelper.GetInputParameters(cLibrary), true);
                    WebResults += results.WebExportResults.Count;

                    if (results.WebExportResults != null && results.WebExportResults.Count > 0)
                    {
                        UpdateStatus("Processing Templates...");
                        UpdateStatus("Generating Mol Files...");
                        
                        _DtHelper.ProcessResult(results, user, pass, cLibrary, IsActive, out monomerCount);
                        // For example, libraries that yield 3 and 2 templates leave 5 here for
                        // RunWorkerCompleted.
                        _DownloadedFilesCount += monomerCount;
                    }
                    else if (results.ErrorText != string.Empty)
                    {
                        UpdateStatus("An Error occured, Please try again.");
                        MessageBox.Show(results.ErrorText, "Download Templates", MessageBoxButtons.OK, MessageBoxIcon.Information);
                        // Returning here skips the remaining libraries and the time stamp and
                        // config steps. With Result false, the completed handler adds nothing to
                        // the stored total and leaves the dialog open.
                        e.Result = false;
                        return;
                    }
                }
                // Zero rows across all libraries means nothing is new, and the time stamp and
                // config files are left as they are.
                if(WebResults == 0)
                {
                    UpdateStatus("No New Templates Found...");
                    MessageBox.Show("No new templates available in the Centralized Library to download", "Download Templates", MessageBoxButtons.OK, MessageBoxIcon.Information);
                    e.Result = false;
                    return;
                }
                // The server time stamp and config files are fetched only after every library's
                // templates were processed.
                this._DtHelper.SaveAbbreviationToolbarInfo();
                // Each of these two follow-up protocols is processed only when it returns rows; an
                // empty result is not an error, and Result still ends true.
                DrawProtocolResults timeStampResults = _PPHelper.RunProtocol(TimeStampProtocol, true);
                if (timeStampResults.WebExportResults != null && timeStampResults.WebExportResults.Count > 0)
                {
                    _DtHelper.ProcessTimeStamp(timeStampResults, user, pass);
                }
                DrawProtocolResults configResults = _PPHelper.RunProtocol(GetConfigurationFilesProtocol, true);
                if (configResults.WebExportResults != null && configResults.WebExportResults.Count > 0)
                {
                    _DtHelper.ProcessConfigFilesResult(configResults, user, pass);
                }
                UpdateStatus("Processing Completed.");
                // true tells RunWorkerCompleted to store the count and close the dialog.
                e.Result = true;
            }
            catch(Exception ex)
            {
                // Any exception above ends here, including the one thrown inside the browser
                // Invoke; this catch does not undo steps the helper already finished.
                UpdateStatus("An Error occured, Please try again.");
                MessageBox.Show("An error occured while downloading templates from Centralized Library" + Environment.NewLine + ex.Message, "Download Templates", MessageBoxButtons.OK, MessageBoxIcon.Error);
                e.Result = false;
            }
        }

        private void _DownloadButton_Click(object sender, EventArgs e)
        {
            try
            {
                // The button is disabled in DoWork and enabled again on every completion, success
                // or failure.
                if (ValidateInputFields())
                {
                    _ProgressBar.Visible = true;
                    // RunWorkerAsync throws if the worker is still busy, and the catch below
                    // reports that like any other error.
                    _DownloadWorker.RunWorkerAsync();
                }
            }
            catch(Exception ex)
            {
                UpdateStatus("An Error occured");
                MessageBox.Show("An error occured while downloading templates from Centralized Library" + Environment.NewLine + ex.Message, "Download Templates", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        /// <summary>
        /// Validates the Input Fields in the Login Form and set the Error Messages accordingly.
        /// </summary>
        /// <returns> Returns true when all input fields contain valid entries, Returns false otherwise.</returns>
        private bool ValidateInputFields()
        {
            // Old errors are cleared first, so each call shows only the current problems.
            _ErrorProvider.SetError(_ServerTextBox, String.Empty);
            _ErrorProvider.SetError(_UserNameTextBox, String.Empty);
            _ErrorProvider.SetError(_PasswordTextBox, String.Empty);
            if (String.IsNullOrEmpty(_ServerTextBox.Text))
            {
                _ErrorProvider.SetError(_ServerTextBox, "Pipeline Pilot Server URL cannot be empty");
            }
            // User name and password are required only for user-name login; the server URL is
            // always required.
            if (!_UseWindowsCredentials && String.IsNullOrEmpty(_UserNameTextBox.Text))
            {
                _ErrorProvider.SetError(_UserNameTextBox, "Username field cannot be empty");
            }
            if (!_UseWindowsCredentials && String.IsNullOrEmpty(_PasswordTextBox.Text))
            {
                _ErrorProvider.SetError(_PasswordTextBox, "Password field cannot be empty");
            }
            // Reading the provider's errors back gathers all three checks, so every empty field is
            // marked at once before false is returned.
            if (_ErrorProvider.GetError(_ServerTextBox) != string.Empty || _ErrorProvider.GetError(_UserNameTextBox) != String.Empty || _ErrorProvider.GetError(_PasswordTextBox) != String.Empty)
            {
                UpdateStatus("Missing input fields");
                return false;
            }
            return true;
        }

        /// <summary>
        /// URL and login mode are always saved. User name and password are saved encrypted, and
        /// only when the box is checked. Otherwise earlier saved values stay.
        /// </summary>
        private void SaveSettings()
        {
            // Called through Invoke from DoWork once a connection exists, so the control values
            // are read on the UI thread.
            DrawUtil.SetUserKey(UseWinLoginForPP, _UseWindowsCredentials.ToString());
            DrawUtil.SetUserKey(Endpurlkey, _ServerTextBox.Text);
            if (_SaveInfoCheckBox.Checked)
            {
                // The user name and password each go through their own encryptor before storage;
                // LoadSettings applies the matching decryptors.
                DrawUtil.SetUserKey(Endpuserkey, DrawUtil.EncryptUserName(_UserNameTextBox.Text));
                DrawUtil.SetUserKey(Endppasskey, DrawUtil.EncryptPassword(_PasswordTextBox.Text));
            }
        }
        
        /// <summary>
        /// Missing keys fall back to a local server URL, user "system", an empty password and
        /// user-name login.
        /// </summary>
        private void LoadSettings()
        {
            // The server box is read-only, so this stored key or its default is the only source of
            // the URL.
            _ServerTextBox.Text = DrawUtil.GetUserKey(Endpurlkey, "http://localhost:9944");
            if (Editor != null && Editor.prefs != null)
            {
                // For display only; the box is read-only, and DoWork takes the library names from
                // the editor preferences instead.
                _LibraryNameTextBox.Text = Editor.prefs.SCSRHubLibraryName;
            }
            // When the key is missing, the default "system" still goes through the decryptor, just
            // like a stored value.
            _UserNameTextBox.Text = DrawUtil.DecryptUserName(DrawUtil.GetUserKey(Endpuserkey, "system"));
            _PasswordTextBox.Text = DrawUtil.DecryptPassword(DrawUtil.GetUserKey(Endppasskey, string.Empty));
            // SaveSettings writes bool.ToString output, which Convert.ToBoolean parses back; a
            // missing key parses "false".
            _UseWindowsCredentials = Convert.ToBoolean(DrawUtil.GetUserKey(UseWinLoginForPP, "false"));
            // The index change runs the handler that sets _UseWindowsCredentials and enables or
            // disables the login fields.
            if (_UseWindowsCredentials)
                _ConnectionTypeComboBox.SelectedIndex = 1;
            else
                _ConnectionTypeComboBox.SelectedIndex = 0;
        }
        
        #region Show Progress Methods

        /// <summary>
        /// DoEvents lets the status text repaint while a long step runs.
        /// </summary>
        private void UpdateStatus(string msg)
        {
            // Callable from both threads; on the worker thread it re-enters itself on the UI
            // thread and waits there.
            if (InvokeRequired)
            {
                Invoke((MethodInvoker)(() => UpdateStatus(msg)));
                return;
            }
            _StatusLabel.Text = msg;
            Application.DoEvents();
        }

        #endregion

        private void DownloadTemplatesDialog_Load(object sender, EventArgs e)
        {
            // The helper must exist before any download can start, so Editor has to be set before
            // the form loads.
            this._DtHelper = new DownloadTemplatesHelper(Editor);
            LoadSettings();
        }

        private void DownloadTemplatesDialog_FormClosing(object sender, FormClosingEventArgs e)
        {
            // CancelAsync only sets CancellationPending; the form goes on closing without waiting
            // for the worker.
            if (_DownloadWorker.IsBusy)
                _DownloadWorker.CancelAsync();
        }

        /// <summary>
        /// Windows mode clears and disables the credential errors and unchecks "save", so
        /// SaveSettings stores no user name or password.
        /// </summary>
        private void _ConnectionTypeComboBox_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Index 0 is user-name login and 1 is Windows login, in the same order as the combo
            // box items added by the designer.
            switch (_ConnectionTypeComboBox.SelectedIndex)
            {
                case 0:
                    _UserNameTextBox.Enabled = true;
                    _PasswordTextBox.Enabled = true;
                    _UseWindowsCredentials = false;
                    // Switching back to user-name mode checks the save box again, so credentials
                    // are saved unless the user unchecks it.
                    _SaveInfoCheckBox.Checked = true;
                    _SaveInfoCheckBox.Enabled = true;
                    break;
                case 1:
                    _UserNameTextBox.Enabled = false;
                    _PasswordTextBox.Enabled = false;
                    this._ErrorProvider.SetError(this._UserNameTextBox, string.Empty);
                    this._ErrorProvider.SetError(this._PasswordTextBox, string.Empty);
                    _UseWindowsCredentials = true;
                    _SaveInfoCheckBox.Checked = false;
                    _SaveInfoCheckBox.Enabled = false;
                    break;
            }
        }

        /// <summary>
        /// Disposes the designer container that holds the error provider; the base Form disposes
        /// the child controls.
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
        /// Designer layout: the server and library boxes are read-only, the save box starts
        /// checked, and the progress bar is a hidden marquee that the click handler shows.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this._SettingsPanel = new System.Windows.Forms.Panel();
            this._LibraryNameTextBox = new System.Windows.Forms.TextBox();
            this._LibraryNameLabel = new System.Windows.Forms.Label();
            this._DownloadButton = new System.Windows.Forms.Button();
            this._ConnectionTypeComboBox = new System.Windows.Forms.ComboBox();
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this._SaveInfoCheckBox = new System.Windows.Forms.CheckBox();
            this._PasswordTextBox = new System.Windows.Forms.TextBox();
            this._PasswordLabel = new System.Windows.Forms.Label();
            this._UserNameTextBox = new System.Windows.Forms.TextBox();
            this._UserNameLabel = new System.Windows.Forms.Label();
            this._ConnectionTypeLabel = new System.Windows.Forms.Label();
            this._ServerTextBox = new System.Windows.Forms.TextBox();
            this._URLLabel = new System.Windows.Forms.Label();
            this._LoginButton = new System.Windows.Forms.Button();
            this.statusStrip1 = new System.Windows.Forms.StatusStrip();
            this._StatusLabel = new System.Windows.Forms.ToolStripStatusLabel();
            this._ProgressBar = new System.Windows.Forms.ToolStripProgressBar();
            this._ErrorProvider = new System.Windows.Forms.ErrorProvider(this.components);
            this._SettingsPanel.SuspendLayout();
            this.groupBox1.SuspendLayout();
            this.statusStrip1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this._ErrorProvider)).BeginInit();
            this.SuspendLayout();
            // 
            // _SettingsPanel
            // 
            this._SettingsPanel.BackColor = System.Drawing.SystemColors.Control;
            this._SettingsPanel.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this._SettingsPanel.Controls.Add(this._LibraryNameTextBox);
            this._SettingsPanel.Controls.Add(this._LibraryNameLabel);
            this._SettingsPanel.Controls.Add(this._DownloadButton);
            this._SettingsPanel.Controls.Add(this._ConnectionTypeComboBox);
            this._SettingsPanel.Controls.Add(this.groupBox1);
            this._SettingsPanel.Controls.Add(this._ConnectionTypeLabel);
            this._SettingsPanel.Controls.Add(this._ServerTextBox);
            this._SettingsPanel.Controls.Add(this._URLLabel);
            this._SettingsPanel.Dock = System.Windows.Forms.DockStyle.Fill;
            this._SettingsPanel.Location = new System.Drawing.Point(0, 0);
            this._SettingsPanel.Name = "_SettingsPanel";
            this._SettingsPanel.Size = new System.Drawing.Size(339, 257);
            this._SettingsPanel.TabIndex = 1;
            // 
            // _LibraryNameTextBox
            // 
            this._LibraryNameTextBox.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
                        | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this._LibraryNameTextBox.BackColor = System.Drawing.Color.White;
            this._LibraryNameTextBox.Location = new System.Drawing.Point(8, 108);
            this._LibraryNameTextBox.Name = "_LibraryNameTextBox";
            this._LibraryNameTextBox.ReadOnly = true;
            this._LibraryNameTextBox.Size = new System.Drawing.Size(322, 20);
            this._LibraryNameTextBox.TabIndex = 22;
            // 
            // _LibraryNameLabel
            // 
            this._LibraryNameLabel.AutoSize = true;
            this._LibraryNameLabel.Location = new System.Drawing.Point(6, 91);
            this._LibraryNameLabel.Name = "_LibraryNameLabel";
            this._LibraryNameLabel.Size = new System.Drawing.Size(77, 13);
            this._LibraryNameLabel.TabIndex = 21;
            this._LibraryNameLabel.Text = "Library Names:";
            // 
            // _DownloadButton
            // 
            this._DownloadButton.Image = global::CALSARIX.Draw.Editor.Properties.Resources.Download_Templates;
            this._DownloadButton.Location = new System.Drawing.Point(120, 221);
            this._DownloadButton.Name = "_DownloadButton";
            this._DownloadButton.Size = new System.Drawing.Size(99, 30);
            this._DownloadButton.TabIndex = 20;
            this._DownloadButton.Text = "Download";
            this._DownloadButton.TextImageRelation = System.Windows.Forms.TextImageRelation.ImageBeforeText;
            this._DownloadButton.UseVisualStyleBackColor = true;
            this._DownloadButton.Click += new System.EventHandler(this._DownloadButton_Click);
            // 
            // _ConnectionTypeComboBox
            // 
            this._ConnectionTypeComboBox.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
                        | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this._ConnectionTypeComboBox.BackColor = System.Drawing.SystemColors.Window;
            this._ConnectionTypeComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this._ConnectionTypeComboBox.FormattingEnabled = true;
            this._ConnectionTypeComboBox.Items.AddRange(new object[] {
            "Use User Name and Password",
            "Use Windows Credentials"});
            this._ConnectionTypeComboBox.Location = new System.Drawing.Point(7, 64);
            this._ConnectionTypeComboBox.Name = "_ConnectionTypeComboBox";
            this._ConnectionTypeComboBox.Size = new System.Drawing.Size(322, 21);
            this._ConnectionTypeComboBox.TabIndex = 3;
            this._ConnectionTypeComboBox.SelectedIndexChanged += new System.EventHandler(this._ConnectionTypeComboBox_SelectedIndexChanged);
            // 
            // groupBox1
            // 
            this.groupBox1.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.groupBox1.Controls.Add(this._SaveInfoCheckBox);
            this.groupBox1.Controls.Add(this._PasswordTextBox);
            this.groupBox1.Controls.Add(this._PasswordLabel);
            this.groupBox1.Controls.Add(this._UserNameTextBox);
            this.groupBox1.Controls.Add(this._UserNameLabel);
            this.groupBox1.Location = new System.Drawing.Point(7, 133);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.Size = new System.Drawing.Size(322, 82);
            this.groupBox1.TabIndex = 18;
            this.groupBox1.TabStop = false;
            // 
            // _SaveInfoCheckBox
            // 
            this._SaveInfoCheckBox.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
                        | System.Windows.Forms.AnchorStyles.Left)));
            this._SaveInfoCheckBox.AutoSize = true;
            this._SaveInfoCheckBox.Checked = true;
            this._SaveInfoCheckBox.CheckState = System.Windows.Forms.CheckState.Checked;
            this._SaveInfoCheckBox.Location = new System.Drawing.Point(6, 59);
            this._SaveInfoCheckBox.Name = "_SaveInfoCheckBox";
            this._SaveInfoCheckBox.Size = new System.Drawing.Size(130, 17);
            this._SaveInfoCheckBox.TabIndex = 6;
            this._SaveInfoCheckBox.Text = "Save login information";
            this._SaveInfoCheckBox.UseVisualStyleBackColor = true;
            // 
            // _PasswordTextBox
            // 
            this._PasswordTextBox.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this._PasswordTextBox.Location = new System.Drawing.Point(169, 31);
            this._PasswordTextBox.Name = "_PasswordTextBox";
            this._PasswordTextBox.Size = new System.Drawing.Size(136, 20);
            this._PasswordTextBox.TabIndex = 5;
            this._PasswordTextBox.UseSystemPasswordChar = true;
            // 
            // _PasswordLabel
            // 
            this._PasswordLabel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this._PasswordLabel.AutoSize = true;
            this._PasswordLabel.Location = new System.Drawing.Point(166, 14);
            this._PasswordLabel.Name = "_PasswordLabel";
            this._PasswordLabel.Size = new System.Drawing.Size(56, 13);
            this._PasswordLabel.TabIndex = 10;
            this._PasswordLabel.Text = "Password:";
            // 
            // _UserNameTextBox
            // 
            this._UserNameTextBox.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
                        | System.Windows.Forms.AnchorStyles.Left)));
            this._UserNameTextBox.Location = new System.Drawing.Point(6, 31);
            this._UserNameTextBox.Name = "_UserNameTextBox";
            this._UserNameTextBox.Size = new System.Drawing.Size(136, 20);
            this._UserNameTextBox.TabIndex = 4;
            // 
            // _UserNameLabel
            // 
            this._UserNameLabel.AutoSize = true;
            this._UserNameLabel.Location = new System.Drawing.Point(3, 14);
            this._UserNameLabel.Name = "_UserNameLabel";
            this._UserNameLabel.Size = new System.Drawing.Size(63, 13);
            this._UserNameLabel.TabIndex = 8;
            this._UserNameLabel.Text = "User Name:";
            // 
            // _ConnectionTypeLabel
            // 
            this._ConnectionTypeLabel.AutoSize = true;
            this._ConnectionTypeLabel.Location = new System.Drawing.Point(5, 47);
            this._ConnectionTypeLabel.Name = "_ConnectionTypeLabel";
            this._ConnectionTypeLabel.Size = new System.Drawing.Size(94, 13);
            this._ConnectionTypeLabel.TabIndex = 16;
            this._ConnectionTypeLabel.Text = "Connection Mode:";
            // 
            // _ServerTextBox
            // 
            this._ServerTextBox.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
                        | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this._ServerTextBox.BackColor = System.Drawing.Color.White;
            this._ServerTextBox.Location = new System.Drawing.Point(7, 23);
            this._ServerTextBox.Name = "_ServerTextBox";
            this._ServerTextBox.ReadOnly = true;
            this._ServerTextBox.Size = new System.Drawing.Size(322, 20);
            this._ServerTextBox.TabIndex = 1;
            // 
            // _URLLabel
            // 
            this._URLLabel.AutoSize = true;
            this._URLLabel.Location = new System.Drawing.Point(5, 6);
            this._URLLabel.Name = "_URLLabel";
            this._URLLabel.Size = new System.Drawing.Size(129, 13);
            this._URLLabel.TabIndex = 0;
            this._URLLabel.Text = "Pipeline Pilot Server URL:";
            // 
            // _LoginButton
            // 
            this._LoginButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this._LoginButton.Image = global::CALSARIX.Draw.Editor.Properties.Resources.Login;
            this._LoginButton.Location = new System.Drawing.Point(275, 180);
            this._LoginButton.Name = "_LoginButton";
            this._LoginButton.Size = new System.Drawing.Size(93, 25);
            this._LoginButton.TabIndex = 7;
            this._LoginButton.Text = "Login";
            this._LoginButton.TextImageRelation = System.Windows.Forms.TextImageRelation.ImageBeforeText;
            this._LoginButton.UseVisualStyleBackColor = true;
            // 
            // statusStrip1
            // 
            this.statusStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this._StatusLabel,
            this._ProgressBar});
            this.statusStrip1.Location = new System.Drawing.Point(0, 257);
            this.statusStrip1.Name = "statusStrip1";
            this.statusStrip1.Size = new System.Drawing.Size(339, 22);
            this.statusStrip1.SizingGrip = false;
            this.statusStrip1.TabIndex = 8;
            this.statusStrip1.Text = "statusStrip1";
            // 
            // _StatusLabel
            // 
            this._StatusLabel.AutoSize = false;
            this._StatusLabel.Name = "_StatusLabel";
            this._StatusLabel.Size = new System.Drawing.Size(179, 17);
            this._StatusLabel.Text = "Ready...";
            this._StatusLabel.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // _ProgressBar
            // 
            this._ProgressBar.Alignment = System.Windows.Forms.ToolStripItemAlignment.Right;
            this._ProgressBar.AutoSize = false;
            this._ProgressBar.Name = "_ProgressBar";
            this._ProgressBar.Size = new System.Drawing.Size(157, 16);
            this._ProgressBar.Style = System.Windows.Forms.ProgressBarStyle.Marquee;
            this._ProgressBar.Visible = false;
            // 
            // _ErrorProvider
            // 
            this._ErrorProvider.ContainerControl = this;
            // 
            // DownloadTemplatesDialog
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(339, 279);
            this.Controls.Add(this._SettingsPanel);
            this.Controls.Add(this.statusStrip1);
            this.Controls.Add(this._LoginButton);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "DownloadTemplatesDialog";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Hide;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Synchronize Central Library";
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.DownloadTemplatesDialog_FormClosing);
            this.Load += new System.EventHandler(this.DownloadTemplatesDialog_Load);
            this._SettingsPanel.ResumeLayout(false);
            this._SettingsPanel.PerformLayout();
            this.groupBox1.ResumeLayout(false);
            this.groupBox1.PerformLayout();
            this.statusStrip1.ResumeLayout(false);
            this.statusStrip1.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this._ErrorProvider)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion
    }
}
