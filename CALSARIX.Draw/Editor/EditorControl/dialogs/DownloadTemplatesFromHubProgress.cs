/*
 * Shows a borderless progress dialog while a background worker copies templates from a Pipeline
 * Pilot hub into the editor. Loading the form starts the worker. The worker connects using the
 * server fields set by the caller, runs a chain of named protocols through PPHelperClass, and
 * hands each result to DownloadTemplatesHelper, adding up the files written in
 * _DownloadedFilesCount. Status text reaches the label through UpdateStatus, which moves onto the
 * UI thread when needed. On success the completion handler adds the count to a stored per-user
 * total, refreshes residue types and closes the form. The failure and nothing-new paths close the
 * form from inside the worker.
 */
using CALSARIX.Draw.Editor.Properties;
using CALSARIX.Draw.Modules.Editor;
using CALSARIX.Draw.Modules.Editor.Actions.PipelinePilot;
using CALSARIX.Draw.Modules.Editor.Dialogs.SDFUtility;
using CALSARIX.Draw.Utils;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Threading;
using System.Windows.Forms;

namespace CALSARIX.Draw.Editor.EditorControl.dialogs
{
    /// <summary>
    /// UI Dialog to display the download templates progress
    /// 
    /// </summary>
    public partial class DownloadTemplatesFromHubProgress : Form
    {
        #region Constants
        //Constants
        private const string ProtocolName = "Get Recently Updated Templates (Draw)";
        /// <summary>
        /// These strings are passed unchanged as protocol names to RunProtocol.
        /// </summary>
        private const string TimeStampProtocol = "Get Hub Server Time Stamp (Draw)";
        private const string ListMonomersProtocol = "List Centralized Libraries in Hub (Draw)";
        private const string GetConfigurationFilesProtocol = "Create Configuration Files from Hub SCSR Libraries (Draw)";

        #endregion 

        #region members
        private PPHelperClass _PPHelper;  //Pipeline Pilot object
        /// <summary>
        /// Sum of tempFilesCount over every library processed by the worker. It is read in the
        /// completion handler, which runs after the worker has finished.
        /// </summary>
        private int _DownloadedFilesCount;
        private DownloadTemplatesHelper _DtHelper;
        //Mol File Creation 
        private SDFMolfileWriter molFileWriter = new SDFMolfileWriter();
        //Key to track the number of local templates
        private const string NumTemplatesKey = "Num of Templates Downloaded";
        //Worker that runs the download
        private BackgroundWorker _DownloadWorker = new BackgroundWorker();
        private string TempfileName = string.Empty;
        #endregion 

        #region internal public members
        //Editor to operate upon
        internal EditorModule Editor;
        //True=Uses the Windows login (SPNEGO)
        internal bool UseWinLogin = false;
        //True=Displays border to the form
        internal bool ShowBorder = false;
        //Server connection details
        internal string ServerName = string.Empty;
        /// <summary>
        /// Passed to PPHelperClass and to each DownloadTemplatesHelper Process call. All these
        /// internal fields must be set before the form is shown, because Load starts the worker
        /// straight away.
        /// </summary>
        internal string UserName = string.Empty;
        internal string Password = string.Empty;
        #endregion

        /// <summary>
        /// Downloads Templates from Hub
        /// </summary>
        public DownloadTemplatesFromHubProgress()
        {
            InitializeComponent();
            _DownloadWorker.DoWork += new System.ComponentModel.DoWorkEventHandler(_DownloadWorker_DoWork);
            _DownloadWorker.RunWorkerCompleted += new System.ComponentModel.RunWorkerCompletedEventHandler(_DownloadWorker_RunWorkerCompleted);
            _DownloadWorker.WorkerSupportsCancellation = true;
        }

        /// <summary>
        /// Occurs while loading the From
        /// </summary>
        private void DownloadTemplatesFromHubProgress_Load(object sender, EventArgs e)
        {
            if (ShowBorder)
            {
                _PanelContainer.BorderStyle = BorderStyle.FixedSingle;
            }
            // Built here rather than in the constructor so that it receives the Editor value the
            // caller assigned before showing the form.
            _DtHelper = new DownloadTemplatesHelper(Editor);
            _DownloadWorker.RunWorkerAsync();
        }

        /// <summary>
        /// Background worker run worker complete function
        /// </summary>
        private void _DownloadWorker_RunWorkerCompleted(object sender, System.ComponentModel.RunWorkerCompletedEventArgs e)
        {
            // Worked example: a stored total of "12" and 5 files downloaded this run give 17,
            // which is written back under NumTemplatesKey. A false result or zero downloaded files
            // skips this block entirely.
            if ((bool)e.Result == true && _DownloadedFilesCount > 0)
            {
                if (!string.IsNullOrEmpty(DrawUtil.GetUserKey(NumTemplatesKey)))
                {
                    _DownloadedFilesCount = _DownloadedFilesCount + Convert.ToInt32(DrawUtil.GetUserKey(NumTemplatesKey, "0"));
                }
                DrawUtil.SetUserKey(NumTemplatesKey, _DownloadedFilesCount.ToString());
                _DtHelper.UpdateCentralLibraryResidueTypes();
                MessageBox.Show("Successfully downloaded " + _DownloadedFilesCount + " templates from Centralized Library.", "Synchronize Central Library", MessageBoxButtons.OK, MessageBoxIcon.Information);
                this.Close();
                Application.DoEvents();
            }
        }

        //This is too heavy to do on main thread.
        private void _DownloadWorker_DoWork(object sender, System.ComponentModel.DoWorkEventArgs e)
        {
            try
            {
                UpdateStatus("Connecting to Server");
                _PPHelper = new PPHelperClass(ServerName, UserName, Password, UseWinLogin);
                // Without a valid instance for the given login, the UI thread is asked to connect
                // through a browser session. An exception thrown inside Invoke is rethrown on this
                // thread, so a failed browser login ends in the catch below.
                if (!_PPHelper.HasValidPPInstance())
                {
                    UpdateStatus("SPNEGO login is not available for this server.");
                    UpdateStatus("Connecting to server via browser...");
                    
                    if (this.InvokeRequired)
                    {
                        this.Invoke((MethodInvoker)delegate
                        {
                            if (!_PPHelper.TryConnectingViaBrowserSession(ServerName))
                            {
                                throw new Exception("Unable to authenticate. Invalid Kerberos token.");
                            }
                        });
                    }
                }
                bool allTemplatesAreNew = false;
                // A stored count means templates were downloaded before. serverTemplatesCount
                // stays 0 when the list protocol returns nothing. So with 12 stored and 10 listed,
                // or with an empty list, local templates are deleted. Otherwise allTemplatesAreNew
                // becomes true and is passed to every ProcessResult call.
                if (!string.IsNullOrEmpty(DrawUtil.GetUserKey(NumTemplatesKey)))
                {
                    //Check the need to delete all the local files
                    UpdateStatus("Analysing Local Templates");
                    DrawProtocolResults results = _PPHelper.RunProtocol(ListMonomersProtocol, true);
                    int serverTemplatesCount = 0;
                    if (results.WebExportResults != null && results.WebExportResults.Count > 0)
                    {
                        _DtHelper.ProcessListMonomerResult(results, UserName, Password, out serverTemplatesCount);
                    }
                    if (Convert.ToInt32(DrawUtil.GetUserKey(NumTemplatesKey, "0")) > serverTemplatesCount)
                    {
                        UpdateStatus("Deleting Local Templates");
                        _DtHelper.DeleteAndDownloadTemplates(false);
                    }
                    else
                    {
                        allTemplatesAreNew = true;
                    }
                }
                int TotalTemplateCount = 0;
                int tempFilesCount = 0;
                //split the central library names to support comma seperated configuration
                foreach (string _CentralLibraryName in this.Editor.Preferences.SCSRHubLibraryName.Split(','))
                {
                    // Library names come from splitting SCSRHubLibraryName on commas with no
                    // trimming. For example, "A,B" runs the protocol twice, once for each name.
                    UpdateStatus("Getting Templates - " + _CentralLibraryName);
                    DrawProtocolResults _results;
                    _results = _PPHelper.RunProtocol(ProtocolName, _DtHelper.GetInputParameters(_CentralLibraryName), true);
                    if (_results.WebExportResults != null && _results.WebExportResults.Count > 0)
                    {
                        TotalTemplateCount = TotalTemplateCount + _results.WebExportResults.Count;
                        UpdateStatus("Processing Templates");

                        UpdateStatus("Generating Mol Files");
                        _DtHelper.ProcessResult(_results, UserName, Password, _CentralLibraryName, allTemplatesAreNew, out tempFilesCount);
                        _DownloadedFilesCount = _DownloadedFilesCount + tempFilesCount;
                    }
                    else if (_results.ErrorText != string.Empty)
                    {
                        // A library with no results but with error text shows that text, and the
                        // loop goes on to the next library.
                        MessageBox.Show(_results.ErrorText, "Download Templates - " + _CentralLibraryName, MessageBoxButtons.OK, MessageBoxIcon.Information);
                    }
                }
                //check if there are any templates downloaded
                if (TotalTemplateCount == 0)//no templates to get
                {
                    if (_StatusLabel.InvokeRequired)
                    {
                        _StatusLabel.Invoke((MethodInvoker)delegate
                        {
                            _StatusLabel.Text = "No new templates available to download";
                        });
                    }
                    else
                    {
                        _StatusLabel.Text = "No new templates available to download";
                    }
                    // The worker sleeps five seconds so the no-templates message stays visible. It
                    // then sets a false result and closes the form itself, because the completion
                    // handler closes it only after a successful download.
                    Application.DoEvents();
                    Thread.Sleep(5000);
                    e.Result = false;
                    if (this.InvokeRequired)
                    {
                        this.Invoke((MethodInvoker)delegate
                        {
                            this.Close();
                        });
                    }
                    else
                    {
                        this.Close();
                    }
                    return;
                }
                //get the time from Hub
                DrawProtocolResults resultsTimeStamp;
                // The time stamp, toolbar info and configuration files are fetched only when at
                // least one library returned template results.
                resultsTimeStamp = _PPHelper.RunProtocol(TimeStampProtocol, true);
                if (resultsTimeStamp.WebExportResults != null && resultsTimeStamp.WebExportResults.Count > 0)
                {
                    _DtHelper.ProcessTimeStamp(resultsTimeStamp, UserName, Password);
                }
                /*****If everything is fine save the Abbreviation ToolBar Information******/
                _DtHelper.SaveAbbreviationToolbarInfo();

                DrawProtocolResults _resultsConfig;
                // Unlike the per-library loop, the configuration download receives the whole
                // unsplit SCSRHubLibraryName.
                _resultsConfig = _PPHelper.RunProtocol(GetConfigurationFilesProtocol, _DtHelper.GetInputParametersForConfigFileDownload(this.Editor.Preferences.SCSRHubLibraryName), true);
                if (_resultsConfig.WebExportResults != null && _resultsConfig.WebExportResults.Count > 0)
                {
                    _DtHelper.ProcessConfigFilesResult(_resultsConfig, UserName, Password);
                }
                UpdateStatus("Processing Completed.");
                // This is the only place that sets a true result.
                e.Result = true;
            }
            catch(Exception ex)
            {
                // Any failure above, including the browser login, shows this message, sets a false
                // result and closes the form from here.
                MessageBox.Show("An error occured while downloading templates from Centralized Library" + Environment.NewLine + ex.Message, "Download Templates", MessageBoxButtons.OK, MessageBoxIcon.Error);
                e.Result = false;
                
                if (this.InvokeRequired)
                {
                    this.Invoke((MethodInvoker)delegate
                    {
                        this.Close();
                    });
                }
                else
                {
                    this.Close();
                }
            }
            
        }

        /// <summary>
        /// Appends "... Please Wait", so "Processing Templates" shows as "Processing Templates...
        /// Please Wait". Called from the worker, it runs on the UI thread through Invoke, which
        /// blocks the worker until the label has been updated.
        /// </summary>
        private void UpdateStatus(string msg)
        {
            if (_StatusLabel.InvokeRequired)
            {
                _StatusLabel.Invoke((MethodInvoker)delegate
                {
                    _StatusLabel.Text = msg + "... Please Wait";
                    Application.DoEvents();
                });
            }
            else
            {
                _StatusLabel.Text = msg + "... Please Wait";
                Application.DoEvents();
            }
        }
    }
}
