/*
 * Runs protocols on a remote protocol server from inside the drawing editor. The user connects
 * with a server URL, a root folder, and either a user name and password or Windows credentials.
 * The dialog then lists protocols in a tree, builds input controls for the chosen protocol's
 * parameters, runs it on a background worker, and shows the results so they can be added to the
 * canvas. Settings are stored through DrawUtil user keys: they are read on Load and written only
 * after a successful protocol load from Login. Every tree, parameter and run action goes through
 * the shared helper _PPHelper, which also carries the molfile taken from the editor. A run stores
 * the protocol name in _CurrentRunningProtocol on the UI thread, DoWork passes it with the inputs
 * to the helper, and RunWorkerCompleted sends the returned DrawProtocolResults to LoadResults.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using CALSARIX.Draw.Chemistry;
using CALSARIX.Draw.Chemistry.IO;
using CALSARIX.Draw.Editor.Properties;
using CALSARIX.Draw.Modules.Editor.Dialogs.SDFUtility;
using CALSARIX.Draw.Nodes;
using CALSARIX.Draw.Rendering;
using CALSARIX.Draw.Utils;
using CALSARIX.Draw.Renderer;
using System.Diagnostics;
using System.Net;
using System.IO;
using System.Linq;

namespace CALSARIX.Draw.Modules.Editor.Actions.PipelinePilot
{
    public partial class PipelinePilotDialogEx : Form
    {
        /// <summary>
        /// Names of the parameter controls that LoadParameters creates. GetInputParameters finds
        /// each control by name, so each entry must equal the Name set on its control. The list is
        /// replaced on every LoadParameters call.
        /// </summary>
        private List<string> _InputParameterNames = new List<string>();
        /// <summary>
        /// Connection helper. It is null until a Load or Login attempt builds it, and each attempt
        /// replaces it with a new one made from the current field values.
        /// </summary>
        private PPHelperClass _PPHelper;
        /// <summary>
        /// Set on the UI thread just before the worker starts. DoWork reads it as the protocol to
        /// run, and LoadResults shows it in brackets as the results header.
        /// </summary>
        private string _CurrentRunningProtocol = string.Empty;

        /// <summary>
        /// Text result of the last run. It holds the bracketed protocol header followed by one
        /// "name = value" line per plain-text result, and _AddToCanvasButton_Click pastes it.
        /// </summary>
        public String PipelinePilotResult { get; private set; }

        /// <summary>
        /// Reader used by _AddToCanvasButton_Click, first to parse the result as a molecule and
        /// then as a SMILES string.
        /// </summary>
        private readonly MoleculeIO _MolIo = new MoleculeIO();

        /// <summary>
        /// Raised from FormClosed through OnDialogClosedEvent, passing the same FormClosedEventArgs
        /// on.
        /// </summary>
        public event EventHandler<FormClosedEventArgs> DialogClosedEvent;

        /// <summary>
        /// Host editor. It supplies the canvas molfile and selection, the drawing panel and
        /// renderer for placing text, and the undo operations. It must be assigned before the
        /// dialog loads, because the Load and run paths dereference it.
        /// </summary>
        internal EditorModule Editor;
        public PipelinePilotDialogEx()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Write-only. It forwards the value to the helper and drops it silently when no connection
        /// attempt has created a helper yet.
        /// </summary>
        internal string MolfileString
        {
            set
            {
                if (_PPHelper != null) _PPHelper.MolfileString = value;
            }
        }

        /// <summary>
        /// Lets callers check that a helper exists before relying on MolfileString taking effect.
        /// </summary>
        internal bool HasPPHelper => _PPHelper != null;

        /// <summary>
        /// Follows the connection-mode combo box: index 1 sets it true and index 0 sets it false.
        /// When it is true, ValidateInputFields skips the user name and password checks, and the
        /// value is passed to the helper constructor.
        /// </summary>
        private bool _UseWindowsCredentials = false;
        /// <summary>
        /// Key names for the persisted settings. SaveSettings and LoadSettings must use the same
        /// names, and renaming a key leaves earlier stored values unread.
        /// </summary>
        private const string Endpurlkey = "PipelinePilot.Endpoint.URL";
        private const string Endpuserkey = "PipelinePilot.Endpoint.username";
        private const string Endppasskey = "PipelinePilot.Endpoint.pass";
        private const string RootFolderkey = "PipelinePilot.Folders.Root";
        /// <summary>
        /// Root folder used when no root folder value has been stored yet.
        /// </summary>
        private const string DefaultRootFolder = "Protocols/Web Services/OBTAVIK/OBTAVIK Draw";
        private const string UseWinLoginForPP = "PipelinePilot.UseWinLogin";

        /// <summary>
        /// Always writes the server URL, the credential mode as bool text and the root folder. It
        /// writes the user name and password, each passed through DrawUtil encryption first, only
        /// while the save box is checked. Nothing is cleared when the box is unchecked, so
        /// credentials stored earlier stay as they were.
        /// </summary>
        private void SaveSettings()
        {
            DrawUtil.SetUserKey(Endpurlkey, _ServerTextBox.Text);
            DrawUtil.SetUserKey(UseWinLoginForPP, _UseWindowsCredentials.ToString());
            DrawUtil.SetUserKey(RootFolderkey, _ProtocolRootTextBox.Text);

            if (_SaveInfoCheckBox.Checked)
            {
                DrawUtil.SetUserKey(Endpuserkey, DrawUtil.EncryptUserName(_UserNameTextBox.Text));
                DrawUtil.SetUserKey(Endppasskey, DrawUtil.EncryptPassword(_PasswordTextBox.Text));
            }
        }

        /// <summary>
        /// Each field falls back to a default when its key is absent. The stored user name and
        /// password are decrypted with the counterparts of the helpers SaveSettings encrypts with.
        /// </summary>
        private void LoadSettings()
        {
            _ServerTextBox.Text = DrawUtil.GetUserKey(Endpurlkey, "http://localhost:9944");
            _UserNameTextBox.Text = DrawUtil.DecryptUserName(DrawUtil.GetUserKey(Endpuserkey, "system"));
            _PasswordTextBox.Text = DrawUtil.DecryptPassword(DrawUtil.GetUserKey(Endppasskey, string.Empty));
            _ProtocolRootTextBox.Text = DrawUtil.GetUserKey(RootFolderkey, DefaultRootFolder);

            // Convert.ToBoolean accepts "True" or "False" in any case, which matches the
            // bool.ToString() text that SaveSettings writes. Any other stored text throws
            // FormatException, and the try in the Load handler catches it.
            _UseWindowsCredentials = Convert.ToBoolean(DrawUtil.GetUserKey(UseWinLoginForPP, "false"));
            // Setting SelectedIndex raises SelectedIndexChanged, which enables or disables the
            // credential boxes and sets the save box. This relies on InitializeComponent having
            // wired that handler first.
            if (_UseWindowsCredentials)
            {
                _ConnectionTypeComboBox.SelectedIndex = 1;
            }
            else
            {
                _ConnectionTypeComboBox.SelectedIndex = 0;
            }
        }

        /// <summary>
        /// Skips empty entries. DoEvents pumps the message loop so the new entry paints before the
        /// connect or load calls that follow, which block the UI thread.
        /// </summary>
        private void UpdateLog(String logEntry)
        {
            if (logEntry != "")
            {
                _LogListBox.Items.Add(logEntry);
                Application.DoEvents();
            }
        }

        /// <summary>
        /// Clears all four error marks first, so a field corrected since the last check no longer
        /// shows an error. It then marks each empty required field. The user name and password
        /// count as required only without Windows credentials. For example, URL "x", root "y" and
        /// blank credentials in Windows mode return true.
        /// </summary>
        private Boolean ValidateInputFields()
        {
            _ErrorProvider.SetError(_ServerTextBox, string.Empty);
            _ErrorProvider.SetError(_ProtocolRootTextBox, string.Empty);
            _ErrorProvider.SetError(_UserNameTextBox, string.Empty);
            _ErrorProvider.SetError(_PasswordTextBox, string.Empty);

            if (String.IsNullOrEmpty(_ServerTextBox.Text))
                _ErrorProvider.SetError(_ServerTextBox, "Pipeline Pilot Server URL cannot be empty");
            if (String.IsNullOrEmpty(_ProtocolRootTextBox.Text))
                _ErrorProvider.SetError(_ProtocolRootTextBox, "Protocol root folder cannot be empty");
            if(!_UseWindowsCredentials && String.IsNullOrEmpty(_UserNameTextBox.Text))
                _ErrorProvider.SetError(_UserNameTextBox, "Username field cannot be empty");
            if (!_UseWindowsCredentials && String.IsNullOrEmpty(_PasswordTextBox.Text))
                _ErrorProvider.SetError(_PasswordTextBox, "Password field cannot be empty");

            // Validity is read back from the error provider, so a new check needs only one more
            // SetError call above and one more clause here.
            if (_ErrorProvider.GetError(_ServerTextBox) != string.Empty
                || _ErrorProvider.GetError(_ProtocolRootTextBox) != string.Empty
                || _ErrorProvider.GetError(_UserNameTextBox) != string.Empty
                || _ErrorProvider.GetError(_PasswordTextBox) != string.Empty)
            {
                UpdateLog("Missing input fields");
                return false;
            }
            return true;
        }

        /// <summary>
        /// Rebuilds the Parameters tab for one protocol. It clears the old controls, the query map
        /// and the name list, adds a header label, then stacks a label, an input control and a help
        /// button for each parameter that is not an implementation parameter, moving yval downward.
        /// Any exception, from the helper or while building controls, is swallowed, and the
        /// controls added up to that point stay on the panel.
        /// </summary>
        private void LoadParameters(String protocolName)
        {
            _ParameterPanel.Controls.Clear();
            _QueryInformation.Clear();
            _InputParameterNames = new List<string>();

            Font paramFont = new Font("Microsoft Sans Serif", 10,
                FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));

            Label protocolLabel = new Label();
            protocolLabel.Text = $@"Protocol: {protocolName}";
            protocolLabel.Font = paramFont;
            protocolLabel.ForeColor = SystemColors.MenuHighlight;
            protocolLabel.Location = new Point(4, 10);
            protocolLabel.Size = new Size(280, 20);
            _ParameterPanel.Controls.Add(protocolLabel);

            try
            {
                // yval starts below the header label placed at y=10. tabIndex gives the input
                // controls a rising tab order starting at 10.
                var yval = 40;
                var tabIndex = 10;
                var counter = 0;
                var totalparams = 0;
                var Parameters = _PPHelper.GetParameters(protocolName);
                // Count of visible parameters. Together with counter it identifies the last one,
                // whose checked list is resized to fit all its items.
                totalparams = GetParameterCountWithImplementation(Parameters);
                foreach (com.scitegic.proxy.ParameterInfo pInfo in Parameters)
                {
                    if (pInfo.Implementation)
                        continue;

                    // counter goes up before the Query/ctab and group checks, so those parameters
                    // also count toward reaching totalparams.
                    counter++;
                    // Structure inputs get no control. Their value is the helper's molfile as it
                    // is at this moment, and GetInputParameters sends that unchanged.
                    // Dictionary.Add throws on a repeated name, and the catch then ends the build.
                    if (pInfo.Name == "Query" || pInfo.Name == "ctab")
                    {
                        _QueryInformation.Add(pInfo.Name, _PPHelper.MolfileString);
                        continue;
                    }

                    // A group parameter gets a bold, italic, underlined heading, then continue
                    // skips the input control and help button for it.
                    if (pInfo.Type != "GroupType")
                    {
                        var plabel = new Label();
                        plabel.Text = pInfo.Name + ":";
                        plabel.Location = new Point(4, yval);
                        plabel.Size = new Size(200, 20);
                        plabel.AutoSize = true;
                        _ParameterPanel.Controls.Add(plabel);
                        yval += 20;
                    }
                    else
                    {
                        var plabel = new Label();
                        plabel.Text = pInfo.Name + ":";
                        plabel.Location = new Point(4, yval);
                        plabel.Size = new Size(200, 20);
                        plabel.Font = new Font("Microsoft Sans Serif", 9.75F,
                            FontStyle.Bold | FontStyle.Italic | FontStyle.Underline, GraphicsUnit.Point, 0);
                        plabel.ForeColor = SystemColors.Highlight;
                        plabel.AutoSize = true;
                        _ParameterPanel.Controls.Add(plabel);
                        yval += 20;
                        continue;
                    }


                    // Set when a checked list is added, so the row takes 60 pixels beyond the
                    // usual 25.
                    var scrollerVisible = false;
                    // The control depends on MultipleSelect and on whether legal values exist: a
                    // free text box, a single-choice drop-down, a checked list of legal values, or
                    // a checked list of the current values. A multi-select parameter with neither
                    // legal nor current values gets no input control and no entry in
                    // _InputParameterNames, only a help button.
                    if (!pInfo.MultipleSelect && pInfo.LegalValues.Length == 0)
                    {
                        TextBox textbox = new TextBox();
                        textbox.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
                        textbox.Name = pInfo.Name;
                        _InputParameterNames.Add(pInfo.Name);
                        textbox.Size = new Size(275, 20);
                        textbox.Location = new Point(4, yval);
                        textbox.TabIndex = tabIndex;

                        // Only the first default value fills the box; any further values are
                        // ignored.
                        if (pInfo.Value.Length != 0)
                        {
                            textbox.Text = pInfo.Value[0];
                        }
                        _ParameterPanel.Controls.Add(textbox);
                    }
                    else if (!pInfo.MultipleSelect && pInfo.LegalValues.Length != 0)
                    {
                        ComboBox combobox = new ComboBox();
                        combobox.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
                        combobox.Name = pInfo.Name;
                        _InputParameterNames.Add(pInfo.Name);
                        combobox.Size = new Size(275, 20);
                        combobox.Location = new Point(4, yval);
                        combobox.TabIndex = tabIndex;
                        combobox.DropDownStyle = ComboBoxStyle.DropDownList;

                        if (pInfo.LegalValues.Length != 0)
                        {
                            for (int i = 0; i < pInfo.LegalValues.Length; i++)
                            {
                                combobox.Items.Add(pInfo.LegalValues[i]);
                            }

                            // With exactly one default, SelectedItem is set to it, and it stays
                            // unselected if that text is not one of the items. With zero or
                            // several defaults, the first legal value is selected.
                            if (pInfo.Value.Length == 1)
                                combobox.SelectedItem = pInfo.Value[0];
                            else
                                combobox.SelectedIndex = 0;
                        }
                        _ParameterPanel.Controls.Add(combobox);
                    }
                    else if (pInfo.MultipleSelect && pInfo.LegalValues.Length != 0)
                    {
                        CheckedListBox listBox = new CheckedListBox();
                        listBox.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
                        listBox.Name = pInfo.Name;
                        _InputParameterNames.Add(pInfo.Name);
                        listBox.Size = new Size(275, 90);
                        listBox.Location = new Point(4, yval);
                        listBox.TabIndex = tabIndex;
                        listBox.CheckOnClick = true;
                        listBox.IntegralHeight = true;
                        scrollerVisible = true;

                        if (pInfo.LegalValues.Length != 0)
                        {
                            for (int i = 0; i < pInfo.LegalValues.Length; i++)
                            {
                                listBox.Items.Add(pInfo.LegalValues[i]);
                            }
                            listBox.SelectedIndex = 0;
                        }

                        // Checks each legal value that exactly equals one of the defaults, using a
                        // case-sensitive string comparison. Both loops run in full, so the cost is
                        // items times defaults.
                        if (pInfo.Value.Length != 0)
                        {
                            for (var i = 0; i < listBox.Items.Count; i++)
                            {
                                for (var j = 0; j < pInfo.Value.Length; j++)
                                {
                                    if (listBox.Items[i].ToString() == pInfo.Value[j])
                                        listBox.SetItemChecked(i, true);
                                }
                            }
                            listBox.SelectedIndex = 0;
                        }

                        // Only the last visible parameter's list is resized to show all of its
                        // items, since no control sits below it. Earlier lists keep the fixed
                        // 90-pixel height and scroll.
                        if (totalparams == counter)
                            AdjustListSize(listBox);

                        _ParameterPanel.Controls.Add(listBox);
                    }
                    else if (pInfo.MultipleSelect && pInfo.Value.Length != 0)
                    {
                        CheckedListBox listBox = new CheckedListBox();
                        listBox.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
                        listBox.Name = pInfo.Name;
                        _InputParameterNames.Add(pInfo.Name);
                        listBox.Size = new Size(275, 90);
                        listBox.Location = new Point(4, yval);
                        listBox.TabIndex = tabIndex;
                        listBox.CheckOnClick = true;
                        listBox.IntegralHeight = true;
                        scrollerVisible = true;

                        if (pInfo.Value.Length != 0)
                        {
                            for (int i = 0; i < pInfo.Value.Length; i++)
                            {
                                listBox.Items.Add(pInfo.Value[i]);
                            }
                            listBox.SelectedIndex = 0;
                        }

                        if (totalparams == counter)
                            AdjustListSize(listBox);

                        _ParameterPanel.Controls.Add(listBox);
                    }


                    // The help button sits at x=284, just right of the 275-wide input. Its Tag
                    // holds the parameter's help text, which helpButton_Click reads back.
                    var button = new Button();
                    button.Location = new Point(284, yval);
                    button.Anchor = AnchorStyles.Top | AnchorStyles.Right;
                    button.Name = pInfo.Name + "_Help";
                    button.Tag = new HelpButtonData
                    {
                        helpText = pInfo.Help
                    };
                    button.Size = new Size(17, 20);
                    button.TabStop = false;
                    button.Text = string.Empty;
                    button.Image = Resources.info;
                    button.AutoSize = true;
                    button.Click += helpButton_Click;
                    _ParameterPanel.Controls.Add(button);
                    // Rows advance 25 pixels, or 85 when a checked list was added. For example, a
                    // text parameter whose label is at 40 puts its box at 60, and the next label
                    // then starts at 85.
                    yval += 25;
                    if (scrollerVisible)
                        yval += 60;
                    tabIndex++;
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Counts the parameters whose Implementation flag is false. For example, five parameters
        /// with two implementation ones give 3.
        /// </summary>
        private int GetParameterCountWithImplementation(com.scitegic.proxy.ParameterInfo[] Parameters)
        {
            var paramscount = 0;
            var totalparams = 0;
            foreach (com.scitegic.proxy.ParameterInfo pInfo in Parameters)
            {
                if (pInfo.Implementation)
                    continue;

                paramscount++;
            }
            totalparams = paramscount;
            return totalparams;
        }

        /// <summary>
        /// Resizes the list so its client area fits every item. Outer height minus client height is
        /// the border overhead; ItemHeight times the item count is added to it, plus 10 spare
        /// pixels. For example, 4 items of 15 pixels at height 90 with client 86 give 90-86+60=64,
        /// then 74.
        /// </summary>
        private void AdjustListSize(CheckedListBox lstBox)
        {
            var preferred = lstBox.ItemHeight * lstBox.Items.Count;
            lstBox.Height = lstBox.Height - lstBox.ClientSize.Height + preferred;
            lstBox.Height += 10;
        }

        /// <summary>
        /// Clears the old results and preview, adds the bracketed protocol header, then adds one
        /// row for each value of each web-export result. A row is an SD file button, a link,
        /// add/replace buttons for a parsed structure, or a "name = value" label that is also
        /// appended to PipelinePilotResult.
        /// </summary>
        private void LoadResults(DrawProtocolResults drawProtocolResults)
        {
            _ResultsPanel.Controls.Clear();
            _Renderer.MolfileString = string.Empty;

            int yval = 7;

            var mIo = new MoleculeIO();

            // a quick means to let the user know which protocol instance this is associated with
            Label runningProtocol = new Label();
            runningProtocol.Text = $@"[{_CurrentRunningProtocol}]";
            // The text result starts as just the header line, and plain-text values are appended
            // below it.
            PipelinePilotResult = runningProtocol.Text;

            runningProtocol.Location = new Point(4, yval);
            runningProtocol.Size = new Size(200, 20);
            runningProtocol.AutoSize = true;
            _ResultsPanel.Controls.Add(runningProtocol);
            yval += 30;
            // Row spacing. A wrapped label taller than 30 pixels raises it, and the raised value
            // stays in force for every later row.
            var padding = 30;

            if (drawProtocolResults.WebExportResults != null)
            {
                foreach (DictionaryEntry keypair in drawProtocolResults.WebExportResults)
                {
                    var resultsName = (string)keypair.Key;
                    var resultsValues = keypair.Value as string[];
                    foreach (var resultsValue in resultsValues)
                    {
                        Molecule result = null;
                        var isURI = false;
                        var isSDFile = false;
                        if (resultsValue.LastIndexOf(".sd") > 0 ||
                            resultsValue.LastIndexOf(".sdf") > 0)
                        {
                            isSDFile = true;
                        }

                        // Only absolute http or https values count as links. Any other value is
                        // parsed as a molecule, and a parse failure just leaves result null.
                        if (Uri.TryCreate(resultsValue, UriKind.Absolute, out var uriResult)
                           && (uriResult.Scheme == Uri.UriSchemeHttp || uriResult.Scheme == Uri.UriSchemeHttps))
                        {
                            isURI = true;
                        }
                        else
                        {
                            try
                            {
                                result = mIo.ReadMoleculeFromString(resultsValue);
                            }
                            catch
                            {
                                // ignored
                            }
                        }

                        if (isSDFile)
                        {
                            Button button = new Button();
                            button.Tag = new ResultButtonData { propertyValue = resultsValue };
                            button.Text = @"View SD File";
                            button.Size = new Size(93, 27);
                            button.Location = new Point(4, yval);
                            button.Image = Resources.SDFile_16x16;
                            button.TextImageRelation = TextImageRelation.ImageBeforeText;
                            button.AutoSize = true;
                            button.Click += viewSDFile_Click;
                            _ResultsPanel.Controls.Add(button);
                        }
                        else if (isURI)
                        {
                            // The link text is the part after the last slash. The link spans that
                            // whole text, and LinkData keeps the full URL for
                            // resultFileLink_Clicked.
                            var uriSource = resultsValue.Substring(resultsValue.LastIndexOf('/') + 1);
                            LinkLabel.Link uriLink = new LinkLabel.Link();
                            uriLink.Enabled = true;
                            uriLink.Name = resultsValue;
                            uriLink.LinkData = resultsValue;
                            uriLink.Length = uriSource.Length;
                            LinkLabel linkLabel = new LinkLabel();
                            linkLabel.Links.Add(uriLink);
                            linkLabel.Text = uriSource;
                            linkLabel.Size = new Size(250, 30);
                            linkLabel.AutoSize = true;
                            linkLabel.Location = new Point(4, yval);
                            linkLabel.LinkClicked += resultFileLink_Clicked;
                            _ResultsPanel.Controls.Add(linkLabel);
                        }
                        else if ((result != null) && result.AtomCount > 0)
                        {
                            Button button = new Button();
                            button.Tag = new ResultButtonData { propertyValue = resultsValue };
                            if (result.IsReaction())
                                button.Text = @"Add Reaction To Canvas";
                            else
                                button.Text = @"Add Molecule To Canvas";
                            button.Size = new Size(98, 39);
                            button.Location = new Point(4, yval);
                            button.Image = Resources.molecule_16x16;
                            button.TextImageRelation = TextImageRelation.ImageBeforeText;
                            button.Click += copyStructureButton_Click;
                            _ResultsPanel.Controls.Add(button);

                            Button buttonReplace = new Button();
                            buttonReplace.Tag = new ResultButtonData { propertyValue = resultsValue };
                            buttonReplace.Text = @"Replace Structure";
                            buttonReplace.Size = new Size(98, 39);
                            buttonReplace.Location = new Point(108, yval);
                            buttonReplace.Image = Resources.replace;
                            buttonReplace.TextImageRelation = TextImageRelation.ImageBeforeText;
                            buttonReplace.Click += replaceStructureButton_Click;
                            _ResultsPanel.Controls.Add(buttonReplace);

                            _Renderer.MolfileString = result.MolfileString;
                            _HelpAndPreviewTabControl.SelectedTab = _PreviewTabPage;
                            // Adds 30 pixels on top of the padding, because these buttons are 39
                            // pixels tall.
                            yval = yval + 30;
                        }
                        else
                        {
                            // Any other value becomes a "name = value" label. It is appended to
                            // the text result and enables Add to Canvas.
                            Label label = new Label();
                            label.Text = $"{resultsName} = {resultsValue}";
                            label.Size = new Size(150, 30);
                            label.AutoSize = true;
                            label.Location = new Point(4, yval);
                            _ResultsPanel.Controls.Add(label);
                            PipelinePilotResult = PipelinePilotResult + Environment.NewLine + label.Text;
                            _AddToCanvasButton.Enabled = true;
                            if (label.PreferredHeight > 30)
                                padding = label.PreferredHeight;
                        }
                        yval += padding;
                    }
                }
            }
            else if (drawProtocolResults.ErrorText != string.Empty)
            {
                // This branch runs only when there are no web-export results. A null ErrorText
                // also reaches it, because null differs from string.Empty.
                MessageBox.Show("An error occured while executing the protocol", @"Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                _HelpBrowser.DocumentText = drawProtocolResults.ErrorText;
                _HelpAndPreviewTabControl.SelectedTab = _HelpTabPage;
            }
        }

        /// <summary>
        /// Adds plain text to the canvas. A throwaway RichTextBox turns the value into RTF in the
        /// editor's chemistry label font. A text graphic placed at the mouse position, converted to
        /// the drawing panel's object coordinates, carries that RTF inside a new Molecule, which is
        /// appended to the editor.
        /// </summary>
        private void AddToCanvas(string value)
        {
            var test = new RichTextBox()
            {
                Font = Editor.Renderer.Preferences.ChemLabelFont,
                Text = value
            };

            Point p = this.Editor.DrawingPanel.PointToClient(MousePosition);
            Point3d p1Object = new Point3d(Editor.Renderer.objectx(p.X), Editor.Renderer.objecty(p.Y));
            // Both coordinates start at the same point; the graphic's AutoResizeFlag is set along
            // with them.
            Point3d[] points = { p1Object.Clone(), p1Object.Clone() };

            var text = new GraphicsSkText
            {
                Coords = points,
                AutoResizeFlag = true,
                rtf_text = test.Rtf
            };

            var molecule = new Molecule();
            molecule.AddChild(text);
            Editor.AppendStructureToEditor(molecule);
        }

        /// <summary>
        /// Structure inputs recorded by LoadParameters, keyed by parameter name ("Query" or
        /// "ctab"), each holding the molfile as it was at that time.
        /// </summary>
        private Dictionary<string, string> _QueryInformation = new Dictionary<string, string>();
        /// <summary>
        /// Builds the run inputs. Each structure input becomes a one-element array; then each named
        /// control supplies its values. A checked list gives its checked items, for example
        /// {"A","C"}, and is left out if none are checked. Text and combo boxes always give one
        /// value, which can be empty.
        /// </summary>
        private Dictionary<string, string[]> GetInputParameters()
        {
            Dictionary<string, string[]> keyValue = new Dictionary<string, string[]>();
            List<String> InputParameterValues = null;

            if (_QueryInformation.Count > 0)
            {
                foreach (var queryValue in _QueryInformation)
                {
                    keyValue.Add(queryValue.Key, new List<string> { queryValue.Value }.ToArray());
                }
            }

            foreach (var InputParameter in _InputParameterNames)
            {
                // The search includes nested panels and uses the first match, so parameter names
                // must differ from the Name of every other control on the form.
                Control[] ControlArray = this.Controls.Find(InputParameter, true);
                InputParameterValues = new List<string>();
                if (ControlArray[0] is CheckedListBox)
                {
                    for (int i = 0; i < (ControlArray[0] as CheckedListBox).CheckedIndices.Count; i++)
                    {
                        InputParameterValues.Add((ControlArray[0] as CheckedListBox).CheckedItems[i].ToString());
                    }
                }
                else
                {
                    InputParameterValues.Add(ControlArray[0].Text);
                }

                if (InputParameterValues.Count > 0)
                    keyValue.Add(InputParameter, InputParameterValues.ToArray());
            }
            return keyValue;
        }

        /// <summary>
        /// Copies the delegate to a local first, so a handler removed between the null check and
        /// the call cannot cause a null invocation.
        /// </summary>
        protected virtual void OnDialogClosedEvent(FormClosedEventArgs e)
        {
            EventHandler<FormClosedEventArgs> handler = DialogClosedEvent;

            if (handler != null)
            {
                handler(this, e);
            }
        }

        #region Event Handler

        /// <summary>
        /// Validates the fields, clears the log and builds a new helper from them. If the helper
        /// reports no valid instance, it falls back to a browser session, then loads the protocol
        /// tree under the root folder. On success it saves settings, switches to the Protocols tab
        /// and gives the helper the editor's selection, or the whole canvas, as molfile. Any
        /// exception marks the helper disconnected and is logged.
        /// </summary>
        private void _LoginButton_Click(object sender, EventArgs e)
        {
            try
            {
                if (ValidateInputFields())
                {
                    _LogListBox.Items.Clear();
                    UpdateLog(@"Connecting to server...");
                    _PPHelper = new PPHelperClass(_ServerTextBox.Text, _UserNameTextBox.Text, _PasswordTextBox.Text, _UseWindowsCredentials);

                    if (!_PPHelper.HasValidPPInstance())
                    {
                        UpdateLog(@"SPNEGO login is not available for this server.");
                        UpdateLog(@"Connecting to server via browser...");

                        // A failed browser session is turned into an exception, so the catch below
                        // logs it and marks the helper disconnected.
                        if (!_PPHelper.TryConnectingViaBrowserSession(_ServerTextBox.Text))
                            throw new Exception(@"Unable to authenticate. Invalid Kerberos token.");
                    }

                    UpdateLog(@"Loading Protocols...");

                    _StatusLabel.Text = @"Loading Protocols...";
                    _ProgressBar.Visible = true;

                    if (_PPHelper.LoadProtocols(_ProtocolsTreeView, _ProtocolRootTextBox.Text))
                    {
                        UpdateLog(@"Protocols Loaded successfully");
                        // Settings are saved only here, after protocols load, so a failed login
                        // never overwrites what is stored.
                        SaveSettings();
                        _MainTabControl.SelectedTab = _ProtocolsTabPage;
                        _StatusLabel.Text = @"Ready";
                        _ProgressBar.Visible = false;
                        // A selection takes precedence over the whole canvas.
                        _PPHelper.MolfileString = Editor.ChemistrySelected()
                            ? Editor.SelectionAsMolfileString
                            : Editor.MolfileString;
                    }
                    else
                    {
                        UpdateLog(@"An error occured, Try again");
                        _ProgressBar.Visible = false;
                    }
                }
            }
            catch (Exception exception)
            {
                if (_PPHelper != null) _PPHelper.IsConnected = false;
                UpdateLog(@"Error - " + exception.Message);
            }
        }

        /// <summary>
        /// Clears the error mark as soon as the field is edited, instead of waiting for the next
        /// validation.
        /// </summary>
        private void _ServerTextBox_TextChanged(object sender, EventArgs e)
        {
            _ErrorProvider.SetError(_ServerTextBox, string.Empty);
        }

        private void _ProtocolRootTextBox_TextChanged(object sender, EventArgs e)
        {
            _ErrorProvider.SetError(_ProtocolRootTextBox, string.Empty);
        }

        private void _UserNameTextBox_TextChanged(object sender, EventArgs e)
        {
            _ErrorProvider.SetError(_UserNameTextBox, string.Empty);
        }

        private void _PasswordTextBox_TextChanged(object sender, EventArgs e)
        {
            _ErrorProvider.SetError(_PasswordTextBox, string.Empty);
        }

        /// <summary>
        /// Tries to connect on open with the stored settings, using the same steps as Login. It
        /// does not connect when the stored fields fail validation, and it does not save settings.
        /// On error the status returns to Ready. Add to Canvas stays disabled until a run yields a
        /// plain-text result.
        /// </summary>
        private void PipelinePilotDialogEx_Load(object sender, EventArgs e)
        {
            try
            {
                LoadSettings();
                _LogListBox.Items.Clear();
                _AddToCanvasButton.Enabled = false;

                if (ValidateInputFields())
                {
                    _StatusLabel.Text = @"Connecting to server...";
                    _PPHelper =
                        new PPHelperClass(_ServerTextBox.Text, _UserNameTextBox.Text, _PasswordTextBox.Text,
                            _UseWindowsCredentials);

                    if (!_PPHelper.HasValidPPInstance())
                    {
                        UpdateLog(@"SPNEGO login is not available for this server.");
                        UpdateLog(@"Connecting to server via browser...");

                        if(!_PPHelper.TryConnectingViaBrowserSession(_ServerTextBox.Text))
                            throw new Exception(@"Unable to authenticate. Invalid Kerberos token.");
                    }

                    _StatusLabel.Text = @"Loading Protocols...";
                    _ProgressBar.Visible = true;

                    // Lets the status text and marquee paint before LoadProtocols blocks the UI
                    // thread.
                    Application.DoEvents();

                    if (_PPHelper.LoadProtocols(_ProtocolsTreeView, _ProtocolRootTextBox.Text))
                    {
                        _StatusLabel.Text = @"Protocols Loaded successfully";
                        _MainTabControl.SelectedTab = _ProtocolsTabPage;
                        _StatusLabel.Text = @"Ready";
                        _ProgressBar.Visible = false;
                        _PPHelper.MolfileString = Editor.ChemistrySelected()
                            ? Editor.SelectionAsMolfileString
                            : Editor.MolfileString;
                    }
                    else
                    {
                        UpdateLog(@"An error occured, Try again");
                        _ProgressBar.Visible = false;
                    }
                }
            }
            catch (Exception exception)
            {
                if (_PPHelper != null) _PPHelper.IsConnected = false;
                UpdateLog(@"Error - " + exception.Message);
                _StatusLabel.Text = @"Ready";
            }
        }

        /// <summary>
        /// Disables Run first. For a protocol node it loads the description into the Info tab,
        /// clears stale parameter controls and disables the parameter Run button. The main button's
        /// text becomes "Next" when inputs are required and "Run" otherwise.
        /// _RunProtocolButton_Click switches on that text, so the two strings drive behavior. A
        /// folder node leaves Run disabled. Every node's Tag must be a PPHelperClass.TreeTag for
        /// the cast to work.
        /// </summary>
        private void _ProtocolsTreeView_AfterSelect(object sender, TreeViewEventArgs e)
        {
            _RunProtocolButton.Enabled = false;
            Application.DoEvents();
            if ((e.Node != null) && ((PPHelperClass.TreeTag)e.Node.Tag).isProtocol)
            {
                _HelpBrowser.DocumentText = _PPHelper.GetDescriptionForProtocol(e.Node.Text);
                _ParameterPanel.Controls.Clear();
                _RunProtocolWithParamButton.Enabled = false;
                if (_PPHelper.IsAnyInputParameterRequired(e.Node.Text))
                {
                    _RunProtocolButton.Text = @"Next";
                    _RunProtocolButton.Image = Resources.Next_icon;
                    _RunProtocolButton.ToolTipText = @"Select Parameters";
                }
                else
                {
                    _RunProtocolButton.Text = @"Run";
                    _RunProtocolButton.Image = Resources.RunProtocol;
                    _RunProtocolButton.ToolTipText = @"Run Protocol";
                }
                // The window title becomes the fixed caption followed by the node name in braces.
                Text = $@"{"Pipeline Pilot Protocols {"}{e.Node.Text}{"}"}";
                _RunProtocolButton.Enabled = true;
                _HelpAndPreviewTabControl.SelectedTab = _HelpTabPage;
            }
        }

        /// <summary>
        /// Passed to RunProtocol by DoWork. It is set false when a protocol run directly takes a
        /// molecule input.
        /// </summary>
        private bool _ReleaseFlag = true;
        /// <summary>
        /// Ignores clicks while a run is in progress. When the canvas has content it first
        /// refreshes the helper's molfile from the editor, then acts on the button text. Run needs
        /// a non-empty canvas and starts the worker. Next needs one only if the protocol has a
        /// molecule parameter, then builds the Parameters tab. The finally re-enables the button
        /// even on early returns, and IsBusy guards re-entry during a run.
        /// </summary>
        private void _RunProtocolButton_Click(object sender, EventArgs e)
        {
            if (_RunProtocolBgWorker.IsBusy)
                return;
            try
            {
                _RunProtocolButton.Enabled = false;
                Application.DoEvents();

                // Captured before the worker starts, because DoWork reads it from the other
                // thread.
                _CurrentRunningProtocol = _ProtocolsTreeView.SelectedNode.Text;

                if (Editor.HasTabs && !Editor.IsEmpty)
                {
                    _PPHelper.MolfileString = Editor.ChemistrySelected()
                        ? Editor.SelectionAsMolfileString
                        : Editor.MolfileString;
                }

                switch (_RunProtocolButton.Text)
                {
                    case "Run":
                        if (!Editor.HasTabs || Editor.IsEmpty)
                        {
                            MessageBox.Show("Canvas cannot be empty, Please draw a structure to proceed", "Run Protocol",
                                MessageBoxButtons.OK, MessageBoxIcon.Error);
                            return;
                        }
                        _StatusLabel.Text = @"Running Protocol";
                        _ProgressBar.Visible = true;
                        _AddToCanvasButton.Enabled = false;

                        var inputs = new Dictionary<string, string[]>();
                        if (_PPHelper.IsMoleculeParameter(_ProtocolsTreeView.SelectedNode.Text))
                        {
                            // A protocol that takes a molecule gets the molfile under the "ctab"
                            // key; any other protocol runs with an empty input dictionary.
                            inputs["ctab"] = new[] { _PPHelper.MolfileString };
                            _ReleaseFlag = false;
                        }
                        _RunProtocolBgWorker.RunWorkerAsync(inputs);
                        break;
                    case "Next":
                        if (!Editor.HasTabs || Editor.IsEmpty)
                        {
                            if (_PPHelper.HasMoleculeParameter(_ProtocolsTreeView.SelectedNode.Text))
                            {
                                MessageBox.Show("Canvas cannot be empty, Please draw a structure to proceed", "Run Protocol",
                                    MessageBoxButtons.OK, MessageBoxIcon.Error);
                                return;
                            }
                        }
                        LoadParameters(_ProtocolsTreeView.SelectedNode.Text);
                        _MainTabControl.SelectedTab = _ParametersTabpage;
                        _RunProtocolWithParamButton.Enabled = true;
                        break;
                }
            }
            finally
            {
                _RunProtocolButton.Enabled = true;
                Application.DoEvents();
            }
        }

        /// <summary>
        /// Shows the help text from the Tag in the Info tab. The buttons wired to this handler are
        /// those from LoadParameters, and each carries a HelpButtonData.
        /// </summary>
        private void helpButton_Click(object sender, EventArgs e)
        {
            var button = (sender as Button);
            _HelpBrowser.DocumentText = ((HelpButtonData)button.Tag).helpText;
            _HelpAndPreviewTabControl.SelectedTab = _HelpTabPage;
        }

        /// <summary>
        /// After the user confirms, replaces the whole canvas with the result molfile and discards
        /// the undo history, so this replacement cannot be undone, as the prompt says.
        /// </summary>
        private void replaceStructureButton_Click(object sender, EventArgs e)
        {
            if (Editor.HasTabs)
            {
                if (MessageBox.Show(@"This operation cannot be undone. Would you like to proceed?", @"Replace structure?",
                        MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes)
                {
                    var button = (sender as Button);

                    var result = ((ResultButtonData)button.Tag).propertyValue;

                    Editor.MolfileString = result;
                    Editor.UndoManager.DiscardAllEdits();
                }
            }
        }

        /// <summary>
        /// Appends the raw result text inside a named undo block, so a single undo removes it.
        /// </summary>
        private void copyStructureButton_Click(object sender, EventArgs e)
        {
            if (Editor.HasTabs)
            {
                Editor.BeginUndoBlock(@"Add molecule to canvas");
                var button = (sender as Button);

                var result = ((ResultButtonData)button.Tag).propertyValue;

                Editor.AppendStructureToEditor(result);
                Editor.EndUndoBlock(@"Add molecule to canvas");
            }
        }

        /// <summary>
        /// Downloads the result URL to a fixed temp file name, using the typed user name and
        /// password. It then opens the file in the SD file viewer, owned by the editor's host form,
        /// and tries to delete the file. Delete errors are ignored and any other error is shown.
        /// Because the name is fixed, each click overwrites the previous download.
        /// </summary>
        private void viewSDFile_Click(object sender, EventArgs e)
        {
            try
            {
                var webClient = new WebClient();
                var tempFilename = Path.GetTempPath() + @"Draw_Temp_SDFile.sd";
                webClient.Credentials = new NetworkCredential(_UserNameTextBox.Text, _PasswordTextBox.Text);
                webClient.DownloadFile((((ResultButtonData)((Button)sender).Tag).propertyValue), tempFilename);
                Form parentForm = Editor.Integrator as Form;
                new SDFUtility(Editor, tempFilename) { StartPosition = FormStartPosition.CenterScreen }.Show(parentForm);
                //Cleanup
                if (File.Exists(tempFilename))
                {
                    try
                    {
                        File.Delete(tempFilename);
                    }
                    catch { /*ignore*/ }
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show($@"An error occured while opening the SD file - .{ex.Message}", @"Pipeline Pilot", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        private void resultFileLink_Clicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            // Starts a browser process with the link's full URL taken from LinkData.
            Process.Start(@"IExplore.exe", (e.Link.LinkData as string));
        }

        #endregion

        /// <summary>
        /// Pastes PipelinePilotResult inside one undo block, trying three forms in order: a
        /// molfile, then a SMILES string, and if neither gives a structure, rich text through
        /// AddToCanvas. The wait cursor is set for the duration and reset afterwards.
        /// </summary>
        private void _AddToCanvasButton_Click(object sender, EventArgs e)
        {
            if (Editor.HasTabs)
            {
                if (string.IsNullOrEmpty(PipelinePilotResult))
                {
                    MessageBox.Show(@"No result to paste");
                    return;
                }

                Editor.BeginUndoBlock(@"PipelinePilot action");
                Editor.Cursor = Cursors.WaitCursor;

                var result = PipelinePilotResult;

                // to check if the result is a molecule.
                try
                {
                    var molecule = _MolIo.ReadMoleculeFromString(result);

                    // An empty molfile or a no-structure result is treated like a parse failure,
                    // so the next format is tried.
                    if (string.IsNullOrEmpty(molecule.MolfileString) || molecule.isNoStructure())
                        throw new Exception(@"MolfileString is null");
                    Editor.AppendStructureToEditor(molecule.MolfileString);
                }
                catch
                {
                    // to check if the result is a smiles string
                    try
                    {
                        var molecule = _MolIo.ReadMoleculeFromSmilesString(result);

                        if (string.IsNullOrEmpty(molecule.MolfileString) || molecule.isNoStructure())
                            throw new Exception(@"MolfileString is null");
                        Editor.AppendStructureToEditor(molecule.MolfileString);
                    }
                    catch
                    {
                        AddToCanvas(result);
                    }
                }
                Editor.Cursor = Cursors.Default;
                Editor.EndUndoBlock();
            }
        }

        /// <summary>
        /// Runs the protocol with the values from the Parameters tab, using the same busy guard and
        /// status handling as the Run path. There is no empty-canvas check here; the structure
        /// input is whatever LoadParameters captured.
        /// </summary>
        private void _RunProtocolWithParamButton_Click(object sender, EventArgs e)
        {
            if (_RunProtocolBgWorker.IsBusy)
                return;
            try
            {
                _RunProtocolWithParamButton.Enabled = false;
                Application.DoEvents();

                _CurrentRunningProtocol = _ProtocolsTreeView.SelectedNode.Text;

                _StatusLabel.Text = @"Running Protocol";
                _ProgressBar.Visible = true;
                _AddToCanvasButton.Enabled = false;

                var inputs = GetInputParameters();

                _RunProtocolBgWorker.RunWorkerAsync(inputs);
            }
            finally
            {
                _RunProtocolWithParamButton.Enabled = true;
                Application.DoEvents();
            }
        }

        /// <summary>
        /// A double-click goes through the same Run/Next logic as the button. PerformClick does
        /// nothing while the button is disabled, for example after selecting a folder node.
        /// </summary>
        private void _ProtocolsTreeView_NodeMouseDoubleClick(object sender, TreeNodeMouseClickEventArgs e)
        {
            _RunProtocolButton.PerformClick();
        }

        private void PipelinePilotDialogEx_FormClosed(object sender, FormClosedEventArgs e)
        {
            OnDialogClosedEvent(e);
        }

        /// <summary>
        /// Index 0 enables the user name, password and save box. Index 1 disables them, clears
        /// their error marks and unchecks save, so SaveSettings will not store credentials. The
        /// flag set here is read by ValidateInputFields and passed to the helper constructor.
        /// </summary>
        private void _ConnectionTypeComboBox_SelectedIndexChanged(object sender, EventArgs e)
        {
            switch (_ConnectionTypeComboBox.SelectedIndex)
            {
                case 0:
                    _UserNameTextBox.Enabled = true;
                    _PasswordTextBox.Enabled = true;
                    _UseWindowsCredentials = false;
                    _SaveInfoCheckBox.Checked = true;
                    _SaveInfoCheckBox.Enabled = true;
                    break;
                case 1:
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

        /// <summary>
        /// Runs on a worker thread, so the cursor change is marshaled to the UI thread with
        /// BeginInvoke. The helper's return value, or any exception it throws, reaches
        /// RunWorkerCompleted through e.Result or e.Error.
        /// </summary>
        private void _RunProtocolBgWorker_DoWork(object sender, DoWorkEventArgs e)
        {
            BeginInvoke((Action)(() => Cursor = Cursors.WaitCursor));
            var inputs = (Dictionary<string, string[]>)e.Argument;

            // The protocol name is _CurrentRunningProtocol, captured on the UI thread with the
            // inputs before the worker started.
            e.Result = _PPHelper.RunProtocol(_CurrentRunningProtocol, inputs, _ReleaseFlag);
        }

        /// <summary>
        /// Runs on the UI thread. It resets the progress bar and status and disables Add to Canvas,
        /// which LoadResults re-enables only for plain-text values. It then shows the error or
        /// loads the results; a result of any other type is ignored. The cursor is reset in every
        /// case.
        /// </summary>
        private void _RunProtocolBgWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            _ProgressBar.Visible = false;
            _StatusLabel.Text = @"Ready";
            _AddToCanvasButton.Enabled = false;
            if (e.Error != null)
                MessageBox.Show($@"An error occured while executing the protocol - {e.Error.Message}", @"Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
            else if (e.Result is DrawProtocolResults drawProtocolResults)
                LoadResults(drawProtocolResults);

            Cursor = Cursors.Default;
        }
    }
}
