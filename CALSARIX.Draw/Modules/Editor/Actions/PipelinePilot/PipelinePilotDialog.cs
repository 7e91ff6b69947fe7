/*
 * Lists Pipeline Pilot protocols for a molfile and runs the chosen one on a background worker. The
 * constructor loads endpoint and folder settings and builds a PPHelperClass from them; if that
 * throws, it opens the setup dialog instead. Setting MolfileString rebuilds the protocol list from
 * the helper's reaction or molecule protocols and sets _protocolPath to the matching folder.
 * Picking a protocol sends the molfile to the worker. The completed handler then reads the reply
 * as ctfile, SMILES or plain text and decides whether it may be added to the canvas.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using CALSARIX.Draw.Chemistry;
using CALSARIX.Draw.Chemistry.IO;
using CALSARIX.Draw.Utils;

namespace CALSARIX.Draw.Modules.Editor.Actions.PipelinePilot
{
    public partial class PipelinePilotDialog : Form
    {
        #region Local Variable Declarations
        /// <summary>
        /// Last molfile given through MolfileString; sent as the protocol input.
        /// </summary>
        private string _molfileString;
        /// <summary>
        /// Null until a connection succeeds; HasPPHelper and PopulatePullDown test it.
        /// </summary>
        private PPHelperClass _ppHelper;
        private readonly MoleculeIO _mio = new MoleculeIO();
        private string _endpointUrl = string.Empty;
        private string _endpointUser = string.Empty;
        private string _endpointPass = string.Empty;
        private string _folderMol = string.Empty;
        private string _folderRxn = string.Empty;
        /// <summary>
        /// Folder matching the current list, set by PopulatePullDown and sent as protocolPath.
        /// </summary>
        private string _protocolPath;

        internal EditorModule Editor;

        /// <summary>
        /// Keys under which DrawUtil stores the settings; the user name and password are stored
        /// encrypted.
        /// </summary>
        private const String Endpurlkey = "PipelinePilot.Endpoint.URL";
        private const String Endpuserkey = "PipelinePilot.Endpoint.username";
        private const String Endppasskey = "PipelinePilot.Endpoint.pass";
        private const String Foldermolkey = "PipelinePilot.Folders.Molecule";
        private const String Folderrxnkey = "PipelinePilot.Folders.Reactions";
        /// <summary>
        /// Older default folders; LoadSettings maps a stored value equal to one of them to the
        /// current default.
        /// </summary>
        private const String DefaultFolderMol_Old = "Protocols/Web Services/SeltezoDrawCalculators/Molecules";
        private const String DefaultFolderRxn_Old = "Protocols/Web Services/SeltezoDrawCalculators/Reactions";
        private const String DefaultFolderMol = "Protocols/Web Services/OBTAVIKDrawCalculators/Molecules";
        private const String DefaultFolderRxn = "Protocols/Web Services/OBTAVIKDrawCalculators/Reactions";
        #endregion

        internal bool HasPPHelper
        {
            get { return _ppHelper != null; }
        }

        #region Constructor
        public PipelinePilotDialog()
        {
            InitializeComponent();
            LoadSettings();
            try
            {
                // If the helper can't be built from the saved settings, the setup dialog opens
                // from within the constructor.
                _ppHelper = new PPHelperClass(_endpointUrl, _endpointUser, _endpointPass, _folderMol,_folderRxn);
            }
            catch
            {
                InitializeWebServerConnection();
            }
            // Checked after the fallback, so a helper created by OK in the setup dialog also gets
            // the worker wired.
            if (_ppHelper != null)
            {
                // No cancellation or progress reporting; the marquee bar stays visible until the
                // run completes.
                bgwRunProtocol.WorkerSupportsCancellation = false;
                bgwRunProtocol.WorkerReportsProgress = false;
                bgwRunProtocol.DoWork += BgwRunProtocolDoWork;
                bgwRunProtocol.RunWorkerCompleted += BgwRunProtocolRunWorkerCompleted;
            }
        }
        #endregion

        #region Utilities
        /// <summary>
        /// Each read passes a default for an absent key. The user name and password are decrypted
        /// here and encrypted again in SaveSettings, so the two must stay paired.
        /// </summary>
        private void LoadSettings()
        {
            _endpointUrl = DrawUtil.GetUserKey(Endpurlkey, "http://localhost:9944");
            _endpointUser = DrawUtil.DecryptUserName(DrawUtil.GetUserKey(Endpuserkey, "system"));
            _endpointPass = DrawUtil.DecryptPassword(DrawUtil.GetUserKey(Endppasskey, String.Empty));
            _folderMol = DrawUtil.GetUserKey(Foldermolkey, DefaultFolderMol);
            // Look for migration values
            if (_folderMol == DefaultFolderMol_Old)
            {
                _folderMol = DefaultFolderMol;
            }
            _folderRxn = DrawUtil.GetUserKey(Folderrxnkey, DefaultFolderRxn);
            // Look for migration values
            if (_folderRxn == DefaultFolderRxn_Old)
            {
                _folderRxn = DefaultFolderRxn;
            }
        }

        private void SaveSettings()
        {
            DrawUtil.SetUserKey(PipelinePilotDialog.Endpurlkey, _endpointUrl);
            DrawUtil.SetUserKey(PipelinePilotDialog.Endpuserkey, DrawUtil.EncryptUserName(_endpointUser));
            DrawUtil.SetUserKey(PipelinePilotDialog.Endppasskey, DrawUtil.EncryptPassword(_endpointPass));
            DrawUtil.SetUserKey(PipelinePilotDialog.Foldermolkey, _folderMol);
            DrawUtil.SetUserKey(PipelinePilotDialog.Folderrxnkey, _folderRxn);
        }

        /// <summary>
        /// Write-only; each assignment rebuilds the protocol list, which is how the action's change
        /// handlers refresh it.
        /// </summary>
        public string MolfileString
        {
            set
            {
                _molfileString = value;
                PopulatePullDown();
            }
        }

        /// <summary>
        /// Each new molfile rebuilds the list. Null or empty input, or no helper (setup cancelled),
        /// leaves it empty and keeps the previous _protocolPath.
        /// </summary>
        private void PopulatePullDown()
        {
            comboProtocols.Items.Clear();
            if (!string.IsNullOrEmpty(_molfileString) && _ppHelper != null)
            {
                // The molfile is parsed only to tell a reaction from a molecule; the folder set
                // here must match the protocol list added with it.
                if (_mio.ReadMoleculeFromString(_molfileString).IsReaction())
                {
                    comboProtocols.Items.AddRange(_ppHelper.ReactionProtocols);
                    _protocolPath = _folderRxn;
                }
                else
                {
                    comboProtocols.Items.AddRange(_ppHelper.MoleculeProtocols);
                    _protocolPath = _folderMol;
                }
            }
        }

        /// <summary>
        /// False for null or empty input; otherwise true when the helper has at least one protocol
        /// of the kind the parsed structure needs.
        /// </summary>
        public bool AvailableFor(string s)
        {
            if (string.IsNullOrEmpty(s))
                return false;
            var mol = _mio.ReadMoleculeFromString(s);
            return mol.IsReaction() ? (_ppHelper.ReactionProtocols != null && _ppHelper.ReactionProtocols.Length != 0) : (_ppHelper.MoleculeProtocols != null && _ppHelper.MoleculeProtocols.Length != 0);
        }

        public string PipelinePilotResult { get; private set; }

        #endregion
        #region Delegates and Event Handlers
        /// <summary>
        /// Runs off the UI thread. Only the first element of the reply is kept, prefixed by the
        /// protocol name: protocol A replying with B first gives "A: B". Exceptions thrown here
        /// reach the completed handler as e.Error.
        /// </summary>
        void BgwRunProtocolDoWork(object sender, DoWorkEventArgs e)
        {
            Dictionary<string, string> parameters = (Dictionary<string, string>)e.Argument;
            e.Result = parameters["protocolText"] + ": " + ((System.Collections.IList)_ppHelper.RunProtocol(parameters))[0];
        }

        /// <summary>
        /// Back on the UI thread; a failed run shows its error and leaves adding disabled.
        /// </summary>
        void BgwRunProtocolRunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            toolStripProgressBar1.Visible = false;
            toolStripStatusLabel1.Text = "Ready";
            if (e.Error != null)
            {
                MessageBox.Show(this, e.Error.Message, @"Pipeline Pilot Calculator", MessageBoxButtons.OK, MessageBoxIcon.Error);
                btnAddtoCanvas.Enabled = false;
                return;
            }
            btnAddtoCanvas.Enabled = true;
            PipelinePilotResult = e.Result.ToString();
            lblResult.Text = "Result: ";
            var addToCanvas = true;
            // Tries each reading in turn: molfile, then SMILES, then plain text. A parse that
            // throws or yields no molfile falls through to the next, and the label ends with the
            // kind found or the text itself.
            try
            {
                if (string.IsNullOrEmpty(_mio.ReadMoleculeFromString(PipelinePilotResult).MolfileString)) throw new Exception("MolfileString is null");
                lblResult.Text += "ctfile";
            }
            catch
            {
                try
                {
                    if (string.IsNullOrEmpty(_mio.ReadMoleculeFromSmilesString(PipelinePilotResult).MolfileString)) throw new Exception("MolfileString is null");
                    lblResult.Text += "smiles";
                }
                catch
                { 
                    try
                    {
                        // Text containing "error" in any letter case is shown as an error and
                        // blocks adding to the canvas; other text is accepted.
                        if (PipelinePilotResult.ToLower().Contains("error"))
                        {
                            throw new Exception(PipelinePilotResult);
                        }
                        lblResult.Text += PipelinePilotResult;
                    }
                    catch
                    {
                        MessageBox.Show(this, PipelinePilotResult, @"Pipeline Pilot Calculator", MessageBoxButtons.OK, MessageBoxIcon.Error);
                        addToCanvas = false;
                    }
                }
            }
            btnAddtoCanvas.Enabled = addToCanvas;
        }

        /// <summary>
        /// The worker accepts only one run at a time. A selection made while a previous run is
        /// still busy is ignored.
        /// </summary>
        private void comboProtocols_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (bgwRunProtocol.IsBusy)
                return;
            lblResult.Text = string.Empty;
            toolStripStatusLabel1.Text = @"Running Protocol";
            toolStripProgressBar1.Visible = true;
            btnAddtoCanvas.Enabled = false;
            // protocolText is read back in BgwRunProtocolDoWork to prefix the result; the whole
            // dictionary goes to _ppHelper.RunProtocol.
            Dictionary<string, string> parameters = new Dictionary<string, string>
            {
                {"protocolText", comboProtocols.Text},
                {"protocolPath", _protocolPath},
                {"inputPropertyName", @"ctab"},
                {"inputProperty", _molfileString},
                {"outputPropertyName", @"Output"}
            };
            bgwRunProtocol.RunWorkerAsync(parameters);
        }

        /// <summary>
        /// Setup button; reopens the connection setup so the endpoint or folders can be changed.
        /// </summary>
        private void Button1Click(object sender, EventArgs e)
        {
            InitializeWebServerConnection();
        }

        /// <summary>
        /// On OK the new helper replaces the old one and the fields are copied before the list is
        /// rebuilt. Settings are saved only on OK. On cancel an existing helper is kept, and the
        /// combo is disabled only when there is none.
        /// </summary>
        private DialogResult InitializeWebServerConnection()
        {
            // The setup dialog opens pre-filled with the current values.
            PipelinePilotSetupDialog dialog = new PipelinePilotSetupDialog { Icon = Icon };
            dialog.EndPointURL.Text = _endpointUrl;
            dialog.EndPointUser.Text = _endpointUser;
            dialog.EndPointPass.Text = _endpointPass;
            dialog.FolderMol.Text = _folderMol;
            dialog.FolderRxn.Text = _folderRxn;
            // Modal; the constructor ignores the returned result and checks _ppHelper instead.
            DialogResult dr = dialog.ShowDialog();
            if (dr == DialogResult.OK)
            {
                _ppHelper = dialog.PPHelper;
                toolStripStatusLabel1.Text = @"Ready";
                comboProtocols.Enabled = true;
                _endpointUrl = dialog.EndPointURL.Text;
                _endpointUser = dialog.EndPointUser.Text;
                _endpointPass = dialog.EndPointPass.Text;
                _folderMol = dialog.FolderMol.Text;
                _folderRxn = dialog.FolderRxn.Text;
                PopulatePullDown();
                SaveSettings();
            }
            else
            {
                if (_ppHelper == null)
                {
                    toolStripStatusLabel1.Text = @"Not ready";
                    comboProtocols.Enabled = false;
                }
            }
            return dr;
        }
        /// <summary>
        /// Centers on the owner passed to Show.
        /// </summary>
        private void PipelinePilotDialog_Load(object sender, EventArgs e)
        {
            CenterToParent();
        }
        #endregion
    }
}
