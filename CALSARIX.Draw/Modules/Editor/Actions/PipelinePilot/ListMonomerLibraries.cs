using System;
using System.Windows.Forms;
using System.Net;
using CALSARIX.Draw.Utils;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.ComponentModel;
using System.IO;
using System.Linq;

/// <summary>
/// This call is used to display the list of libraries from the Centeral Libriary server using Web Export
/// </summary>

namespace CALSARIX.Draw.Modules.Editor.Actions.PipelinePilot
{
    public partial class ListMonomerLibraries : Form
    {
        #region constants
        private const string Endpurlkey = "PipelinePilot.CentralLibrary.Endpoint.URL";
        private const string Endpuserkey = "PipelinePilot.Endpoint.username";
        private const string Endppasskey = "PipelinePilot.Endpoint.pass";

        private const string RootFolderkey = "PipelinePilot.Folders.Root";
        private const string DefaultRootFolder = "Protocols/Web Services/OBTAVIK/OBTAVIK Draw/Internal/Centralized Libraries (Hub)";

        private const string UseWinLoginForPP = "PipelinePilot.UseWinLogin";

        private const string ProtocolName = "List Centralized Libraries in Hub (Draw)";
        #endregion constants

        #region variables
        internal EditorModule Editor;

        private bool _UseWindowsCredentials;

        private PPHelperClass _PPHelper;
        private DataTable _HeaderOnlyData;

        private DownloadTemplatesHelper _DtHelper;

        private string TempfileName = string.Empty;

        BackgroundWorker _ListMonomersWorker = new BackgroundWorker();
        #endregion variables

        #region constructor
        public ListMonomerLibraries()
        {
            InitializeComponent();
            _ListMonomersWorker.DoWork += _ListMonomersWorker_DoWork;
            _ListMonomersWorker.RunWorkerCompleted += _ListMonomersWorker_RunWorkerCompleted;

            // setting to user/password is more common
            _ConnectionTypeComboBox.SelectedIndex = 0;

            _ListMonomersWorker.WorkerSupportsCancellation = true;

            // Header back colors only show when header visual styles are off, so the next line is
            // needed for AliceBlue to take effect.
            _DataGridView.ColumnHeadersDefaultCellStyle.BackColor = Color.AliceBlue;
            _DataGridView.EnableHeadersVisualStyles = false;
        }

        /// <summary>
        /// Runs through steps of successful worker completion tied to ListMonomersWorker 
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void _ListMonomersWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            // Undoes the disabling done before the worker starts; this runs on every exit path,
            // including the early return and the catch.
            _loadDataButton.Enabled = true;
            _ProgressBar.Visible = false;
            // Removing the list file after each run stops a later run, whose results hold no .txt
            // entry, from reading this run's stale list in ProcessResult.
            if (File.Exists(TempfileName))
            {
                // Delete the file on completion of task
                File.Delete(TempfileName);
            }
        }

        /// <summary>
        /// Handles the work of the ListMonomersWorker 
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void _ListMonomersWorker_DoWork(object sender, DoWorkEventArgs e)
        {
            try
            {
                UpdateStatus("Connecting to Server...");
                // The helper is rebuilt on each run so that edited server or credential fields
                // take effect.
                string server = null, user = null, pass = null;
                this.Invoke((MethodInvoker)delegate ()
                {
                    server = _ServerTextBox.Text;
                    user = _UserNameTextBox.Text;
                    pass = _PasswordTextBox.Text;
                });
                _PPHelper = new PPHelperClass(server, user, pass, _UseWindowsCredentials);
                // only need to attempt cookie connection if PP webport does not support SPNEGO
                if (!_PPHelper.HasValidPPInstance())
                {
                    UpdateStatus("SPNEGO login is not available for this server.");
                    UpdateStatus("Connecting to server via browser...");

                    // Invoke runs the delegate on the UI thread and rethrows any exception from it
                    // to this thread, so a failed browser login reaches the catch below.
                    if (this.InvokeRequired)
                    {
                        //authentication must be on UI thread - "Windows BrowserSession" task will call PP webport again
                        this.Invoke((MethodInvoker)delegate ()
                        {
                            if (!_PPHelper.TryConnectingViaBrowserSession(_ServerTextBox.Text))
                            {
                                throw new Exception("Unable to authenticate. Invalid Kerberos token.");
                            }
                        });
                    }                    
                }

                // Settings are stored only after the connection steps, so an exception there
                // leaves the saved server and login unchanged.
                this.Invoke((MethodInvoker)SaveSettings);

                UpdateStatus("Getting List...");
                DrawProtocolResults drawProtocolResults = _PPHelper.RunProtocol(ProtocolName, true);

                UpdateStatus("Processing Monomer List...");
                // Three cases: an empty result list, a non-empty list, or error text. If the
                // results are null and the error text is empty, nothing is shown.
                if (drawProtocolResults.WebExportResults != null && drawProtocolResults.WebExportResults.Count == 0)
                {
                    if (_DataGridView.InvokeRequired)
                    {
                        _DataGridView.Invoke((MethodInvoker)delegate ()
                        {
                            _DataGridView.DataSource = _HeaderOnlyData;
                        });
                    }
                    UpdateStatus("No list returned...");
                    // Returning here still raises RunWorkerCompleted, which restores the buttons
                    // and removes the temp file.
                    MessageBox.Show("No Monomer Library info available in the Centralized Library to display", "List Monomer Library", MessageBoxButtons.OK, MessageBoxIcon.Information);
                    return;
                }
                else if (drawProtocolResults.WebExportResults != null && drawProtocolResults.WebExportResults.Count > 0)
                    ProcessResult(drawProtocolResults);
                else if (drawProtocolResults.ErrorText != string.Empty)
                {
                    UpdateStatus("An Error occured, Please try again.");
                    if (_DataGridView.InvokeRequired)
                    {
                        _DataGridView.Invoke((MethodInvoker)delegate ()
                        {
                            _DataGridView.DataSource = _HeaderOnlyData;
                        });
                    }
                    MessageBox.Show(drawProtocolResults.ErrorText, "List Monomer Library", MessageBoxButtons.OK, MessageBoxIcon.Information);
                }
            }
            catch (Exception ex)
            {
                if (_DataGridView.InvokeRequired)
                {
                    _DataGridView.Invoke((MethodInvoker)delegate ()
                    {
                        _DataGridView.DataSource = _HeaderOnlyData;
                    });
                }
                UpdateStatus("An Error occured, Please try again.");
                MessageBox.Show("An error occured while getting the list of Monomer Libraries" + Environment.NewLine + ex.Message, "List Monomer Library", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        /// <summary>
        /// Saves the Server Details entered by the user.
        /// </summary>
        private void SaveSettings()
        {
            DrawUtil.SetUserKey(Endpurlkey, _ServerTextBox.Text);

            // Stored as "True"/"False"; LoadSettings reads it back with Convert.ToBoolean.
            DrawUtil.SetUserKey(UseWinLoginForPP, _UseWindowsCredentials.ToString());
            // With the box unchecked, earlier stored credentials are left as they were. Windows
            // mode unchecks it, so that mode never overwrites them.
            if (_SaveInfoCheckBox.Checked)
            {
                DrawUtil.SetUserKey(Endpuserkey, DrawUtil.EncryptUserName(_UserNameTextBox.Text));
                DrawUtil.SetUserKey(Endppasskey, DrawUtil.EncryptPassword(_PasswordTextBox.Text));
            }
        }

        /// <summary>
        /// Loads the Previously saved Server details from the user
        /// </summary>
        private void LoadSettings()
        {
            // These defaults apply only when the key has never been stored.
            _ServerTextBox.Text = DrawUtil.GetUserKey(Endpurlkey, "http://localhost:9944");
            _UserNameTextBox.Text = DrawUtil.DecryptUserName(DrawUtil.GetUserKey(Endpuserkey, "system"));
            _PasswordTextBox.Text = DrawUtil.DecryptPassword(DrawUtil.GetUserKey(Endppasskey, string.Empty));

            // Convert.ToBoolean accepts only "true"/"false" in any case; any other stored text
            // throws FormatException.
            _UseWindowsCredentials = Convert.ToBoolean(DrawUtil.GetUserKey(UseWinLoginForPP, "false"));
            // Setting SelectedIndex raises SelectedIndexChanged, which also sets the text box and
            // checkbox states for that mode.
            if (_UseWindowsCredentials)
                _ConnectionTypeComboBox.SelectedIndex = 1;
            else
                _ConnectionTypeComboBox.SelectedIndex = 0;
        }

        /// <summary>
        /// Update Status information about the process
        /// </summary>
        /// <param name="msg"></param>
        private void UpdateStatus(string msg)
        {
            if (this.InvokeRequired)
            {
                this.Invoke((MethodInvoker)delegate () { UpdateStatus(msg); });
                return;
            }
            _StatusLabel.Text = msg;
            // Pumps pending messages so the label repaints during long work on the UI thread.
            // Other queued events, such as clicks, can run here too.
            Application.DoEvents();
        }

        //Validates the Input field for any empty entries.
        private bool ValidateInputFields()
        {
            // Earlier errors are cleared so the GetError checks below reflect only this validation
            // pass.
            _ErrorProvider.SetError(_ServerTextBox, string.Empty);
            _ErrorProvider.SetError(_UserNameTextBox, string.Empty);
            _ErrorProvider.SetError(_PasswordTextBox, string.Empty);

            if (string.IsNullOrEmpty(_ServerTextBox.Text))
            {
                _ErrorProvider.SetError(_ServerTextBox, "Pipeline Pilot Server URL cannot be empty");
            }
            // In Windows mode the user name and password are not required.
            if (!_UseWindowsCredentials && string.IsNullOrEmpty(_UserNameTextBox.Text))
            {
                _ErrorProvider.SetError(_UserNameTextBox, "Username field cannot be empty");
            }
            if (!_UseWindowsCredentials && string.IsNullOrEmpty(_PasswordTextBox.Text))
            {
                _ErrorProvider.SetError(_PasswordTextBox, "Password field cannot be empty");
            }

            // Validity is read back from the error provider, so any field with error text fails
            // the check.
            if (_ErrorProvider.GetError(_ServerTextBox) != string.Empty ||
                _ErrorProvider.GetError(_UserNameTextBox) != string.Empty ||
                _ErrorProvider.GetError(_PasswordTextBox) != string.Empty)
            {
                UpdateStatus("Missing input fields");
                return false;
            }
            else
                return true;
        }

        /// <summary>
        /// Method to Download File and Process the list of Monomer Libraries before loading into DataGrid view.
        /// </summary>
        /// <param name="drawProtocolResults"></param>
        private void ProcessResult(DrawProtocolResults drawProtocolResults)
        {
            if (drawProtocolResults != null)
            {
                if (drawProtocolResults.WebExportResults != null)
                {
                    foreach (DictionaryEntry dict in drawProtocolResults.WebExportResults)
                    {
                        string key = (string)dict.Key;
                        string[] fileNames = dict.Value as string[];

                        // loop through the files processing only text type
                        foreach (var item in fileNames)
                        {
                            // only want .txt type returned
                            if (item.LastIndexOf(".txt") > 0)
                            {
                                WebClient client = new WebClient();
                                // Every .txt entry downloads to the same path, so when several
                                // exist only the last one downloaded is processed.
                                TempfileName = Path.GetTempPath() + "Draw_Temp_TxtFile.txt";
                                client.Credentials = _UseWindowsCredentials ? CredentialCache.DefaultCredentials : new NetworkCredential(_UserNameTextBox.Text, _PasswordTextBox.Text);
                                client.DownloadFile(item, TempfileName);
                            }
                        }
                    }
                    //Read from the Downloaded File.
                    if (File.Exists(TempfileName))
                    {
                        UpdateStatus("Processing the List...");
                        ProcessTxtFile(TempfileName);
                        UpdateStatus("Processing Completed.");
                    }
                }
            }
        }

        /// <summary>
        /// Loads the downloaded list of monomer libraries into the grid and checks the libraries already selected
        /// </summary>
        /// <param name="TempfileName"></param>
        private void ProcessTxtFile(string TempfileName)
        {
            DataTable _Data = new DataTable();
            _Data.Columns.Add("Library Name");
            _Data.Columns.Add("Library Type");
            _Data.Columns.Add("Library Description");
            _Data.Columns.Add("Num Monomers");
            _Data.Columns.Add("Date Created");
            _Data.Columns.Add("Date Last Updated");

            // The first line must be a header row; it is removed below, and an empty file makes
            // that removal throw.
            File.ReadAllLines(TempfileName).ToList().ForEach(line =>
            {
                // Tab-separated fields fill the six columns by position. Fewer fields leave the
                // trailing columns null; more fields than columns make Rows.Add throw
                // ArgumentException.
                _Data.Rows.Add(line.Split('\t'));

            });
            //Remove the header row.
            _Data.Rows.RemoveAt(0);

            // When no row has type SCSR_TEMPLATES, CopyToDataTable throws
            // InvalidOperationException, which DoWork's catch reports before restoring the
            // header-only grid.
            _Data = _Data.Select("[Library Type] = 'SCSR_TEMPLATES'").CopyToDataTable();

            if (_DataGridView.InvokeRequired)
            {
                _DataGridView.Invoke((MethodInvoker)delegate ()
                {
                    _DataGridView.DataSource = _Data;
                });
            }
            // The preference holds names joined by commas (see the download handler). For example,
            // "A,B" gives ["A","B"], and an empty string gives [""], which the next check treats
            // as no selection. A name that contains a comma is split apart.
            List<string> selectedLibraries = Editor.prefs.SCSRHubLibraryName.Split(',').ToList<string>();
            if (selectedLibraries.Count > 0 && !string.IsNullOrEmpty(selectedLibraries[0]))
            {
                _DataGridView.Invoke((MethodInvoker)delegate ()
                {
                    foreach (DataGridViewRow row in _DataGridView.Rows)
                    {
                        if (selectedLibraries.Contains(row.Cells["Library Name"].Value.ToString()))
                        {
                            // Cells[0] is the Make_Default checkbox column added in Load before
                            // binding.
                            row.Cells[0].Value = true;
                        }
                    }
                });
            }

        }
        #endregion constructor

        #region event handler
        private void ListMonomerLibraries_Load(object sender, EventArgs e)
        {
            // Editor is not set by the constructor, so it must be assigned before the form loads.
            _DtHelper = new DownloadTemplatesHelper(Editor);

            LoadSettings();

            // Set the selection Check box Column
            DataGridViewCheckBoxColumn saveCol = new DataGridViewCheckBoxColumn();
            saveCol.HeaderText = "Selection";
            saveCol.Name = "Make_Default";
            saveCol.Width = 77;
            // Added before DataSource is bound so that it keeps index 0, which the code relies on
            // with Cells[0].
            _DataGridView.Columns.Add(saveCol);
            saveCol.TrueValue = true;
            saveCol.FalseValue = false;

            // These column names must match those built in ProcessTxtFile. This table is shown
            // when there is no data or an error, so the grid keeps its headers.
            _HeaderOnlyData = new DataTable();
            _HeaderOnlyData.Columns.Add("Library Name");
            _HeaderOnlyData.Columns.Add("Library Type");
            _HeaderOnlyData.Columns.Add("Library Description");
            _HeaderOnlyData.Columns.Add("Num Monomers");
            _HeaderOnlyData.Columns.Add("Date Created");
            _HeaderOnlyData.Columns.Add("Date Last Updated");

            _DataGridView.DataSource = _HeaderOnlyData;
            _DataGridView.AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.Fill;

            // Index 1 is the first bound column, "Library Name", because index 0 is the checkbox
            // column.
            _DataGridView.Columns[1].Width = 139;

            // Refreshes automatically on open when the saved settings already pass validation.
            if (ValidateInputFields())
                _loadDataButton.PerformClick();
        }

        //Based on connection Type disable/enable User name and password fields
        private void _ConnectionTypeComboBox_SelectedIndexChanged(object sender, EventArgs e)
        {
            switch (_ConnectionTypeComboBox.SelectedIndex)
            {
                case 0: //User Name and password
                    _UserNameTextBox.Enabled = true;
                    _PasswordTextBox.Enabled = true;
                    _UseWindowsCredentials = false;
                    // Switching back to user name/password re-checks saving, so credentials are
                    // stored on the next run.
                    _SaveInfoCheckBox.Checked = true;
                    _SaveInfoCheckBox.Enabled = true;
                    break;
                case 1: //Windows Credentials
                    _UserNameTextBox.Enabled = false;
                    _PasswordTextBox.Enabled = false;
                    _ErrorProvider.SetError(_UserNameTextBox, string.Empty);
                    _ErrorProvider.SetError(_PasswordTextBox, string.Empty);
                    _UseWindowsCredentials = true;
                    _SaveInfoCheckBox.Checked = false;
                    _SaveInfoCheckBox.Enabled = false;
                    break;
            }
        }

        //To get the list of monomer libraries from the Centralized Library based on the given input.
        //A background worker thread is used to get the list and the mainthread UI is free to do other stuffs
        private void _loadDataButton_Click(object sender, EventArgs e)
        {
            try
            {
                if (ValidateInputFields())
                {
                    _ProgressBar.Visible = true;
                    // The button stays off until RunWorkerCompleted, so RunWorkerAsync cannot be
                    // called again while the worker is busy, which would throw.
                    _loadDataButton.Enabled = false;
                    _ListMonomersWorker.RunWorkerAsync();
                }
            }
            catch (Exception ex)
            {
                UpdateStatus("An Error occured");
                MessageBox.Show("An error occured while getting the monomer library list from Centralized Library" + Environment.NewLine + ex.Message, "List Monomer Library", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        //Event to handle the Click event on Cell of the grid.Only the check box column event is handled.
        private void _DataGridView_CellContentClick(object sender, DataGridViewCellEventArgs e)
        {
            // RowIndex -1 is the column header row.
            if (e.RowIndex > -1)
            {
                if (_DataGridView.Columns[e.ColumnIndex].Name == "Make_Default")
                {
                    // The grid is ReadOnly, so the checkbox does not toggle by itself. A null
                    // value means the row was never set and becomes checked.
                    if (_DataGridView.Rows[e.RowIndex].Cells[e.ColumnIndex].Value == null || !Convert.ToBoolean(_DataGridView.Rows[e.RowIndex].Cells[e.ColumnIndex].Value))
                        _DataGridView.Rows[e.RowIndex].Cells[e.ColumnIndex].Value = true;
                    else
                        _DataGridView.Rows[e.RowIndex].Cells[e.ColumnIndex].Value = false;
                }
            }
        }

        //Handles the event for the Download of selected Library.
        //Validates if there are any row selected or not.
        //Updates the User Preferences with the Library Name.
        //Validates if the User preference has Support Centralized library options or not.
        //If it is not enabled then change the Support to True and then call the Download Method to Delete the existing templates and then apply the new templates from the server.
        private void _DownloadLibrariesButton_Click(object sender, EventArgs e)
        {
            if (ValidateInputFields())
            {
                if (_DataGridView.Rows != null && _DataGridView.Rows.Count > 0)
                {
                    List<string> selectedLibraries = new List<string>();
                    foreach (DataGridViewRow row in _DataGridView.Rows)
                    {
                        // Convert.ToBoolean(null) returns false, so rows that were never clicked
                        // count as unselected.
                        if (Convert.ToBoolean(row.Cells[0].Value))
                            selectedLibraries.Add(row.Cells["Library Name"].Value.ToString());
                    }
                    if (selectedLibraries.Count > 0)
                    {
                        // Read back and split on commas in ProcessTxtFile to restore the
                        // checkmarks.
                        Editor.prefs.SCSRHubLibraryName = string.Join(",", selectedLibraries);

                        //TURN ON SCSR TEMPLAES FROM DEFAULT LOCAL TO HUB_DEFAULT
                        //UPDATE Support Centralized library
                        if (!Editor.prefs.SupportCentralizedLibrary)
                            Editor.prefs.SupportCentralizedLibrary = true;

                        // The selection is saved to the preferences file before the local
                        // templates are deleted and downloaded again.
                        PreferencesAction.SavePreferencesSettings(Editor.prefs, Editor.PreferencesPathFileName);
                        UpdateStatus("User preferences updated.");
                        _DtHelper.DeleteAndDownloadTemplates(true);

                        UpdateStatus("Download Completed.");
                    }
                    else
                    {
                        MessageBox.Show("Please select a library to download the templates", "Donwload Templates", MessageBoxButtons.OK, MessageBoxIcon.Information);
                        return;
                    }
                }
            }
        }
        #endregion event handler
    }
}
