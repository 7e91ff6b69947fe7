/*
 * Turns a piece of chemical text into a molecule, shows a preview of it and hands it to the
 * editor's StructureResolverAction for insertion. Editing the text resets the state. Preview,
 * Insert, Paste and Enter call Resolve, which runs useSettings over the settings and services XML
 * loaded in the constructor. useSettings makes two passes: patterned text types first, calling
 * their services through DynamicInvocation, then patternless types through local converters or the
 * same invocation. A success fills the shared fields strMolfilestring, strSource, strType and
 * strChemText; Resolve builds mol from them, and Preview, Insert and Add to Dictionary then read
 * them. The form stays in the clipboard viewer chain to keep Paste current, hides instead of
 * closing, and on Dispose leaves the chain and saves its dictionaries.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Runtime.InteropServices;
using System.Text;
using System.Windows.Forms;
using System.Xml;
using System.Xml.Serialization;
using com.rallebex.csinline;
using CALSARIX.Draw.Chemistry;
using CALSARIX.Draw.Chemistry.IO;
using CALSARIX.Draw.Editor.Properties;
using CALSARIX.Draw.HeadlessRenderer;
using CALSARIX.Draw.Modules.Editor;
using CALSARIX.Draw.Modules.Editor.Actions;
using CALSARIX.Draw.Modules.Editor.Dialogs;
using CALSARIX.Draw.StructureConversion;
using CALSARIX.Draw.StructureResolver;
using CALSARIX.Draw.Utils;
using CALSARIX.Draw.Modules.Editor.Dialogs.SDFUtility;

namespace CALSARIX.Draw.Modules.Editor.Dialogs;

/// <summary>
/// The form owns two user files under StructureConverterPath: the custom dictionary loaded and
/// saved through LandaTiaIO, and the lookup dictionary held in the dictionary field.
/// EditorBrowsable Never only hides the type from editor member lists and has no effect at run
/// time.
/// </summary>
[EditorBrowsable(EditorBrowsableState.Never)]
public class StructureResolverDialog : Form
{
        /// <summary>
        /// Value type stored per key in the dictionary field, which the constructor reads from
        /// Dictionary.xml and frmMain_FormClosing writes back.
        /// </summary>
        public struct DGWSDictionaryEntry
        {
                public string Type;

                public string Source;

                public string ChimeString;

                public bool Available;

                public string AvailableSource;

                public DateTime LastLookupDate;
        }

        /// <summary>
        /// Folder for all resolver files, built from the application data path. It ends with the
        /// directory separator, so file names are appended by plain concatenation. The constructor
        /// creates the folder when it is missing.
        /// </summary>
        internal static string StructureConverterPath = DrawUtil.ApplicationDataPathString + "StructureResolver" + Path.DirectorySeparatorChar;

        /// <summary>
        /// User dictionary file passed to LandaTiaIO for load and save. At construction it is read
        /// only if it already exists.
        /// </summary>
        private static string customdictionaryfilename = StructureConverterPath + "LandaTiaDictionary.xml";

        /// <summary>
        /// File that backs the dictionary field. It is read once in the constructor and written by
        /// frmMain_FormClosing.
        /// </summary>
        private static string dictionaryfilename = StructureConverterPath + "Dictionary.xml";

        /// <summary>
        /// Keyed lookup cache. It is never null after the constructor, which falls back to an empty
        /// instance when the file is absent or cannot be parsed.
        /// </summary>
        internal SerializableDictionary<string, DGWSDictionaryEntry> dictionary;

        /// <summary>
        /// Raw XML text of the settings file, or the sentinel "No Data" when that file is empty. On
        /// the sentinel, useSettings skips every lookup and returns false.
        /// </summary>
        public string strSettings;

        /// <summary>
        /// Raw XML text of the services file, with the same "No Data" sentinel. On the sentinel,
        /// neither pass of useSettings calls any service.
        /// </summary>
        public string strServices;

        private CALSARIX.Draw.Modules.Editor.Actions.StructureResolverAction action;

        /// <summary>
        /// Win32 message sent to clipboard viewers when the clipboard content changes; WndProc
        /// handles it.
        /// </summary>
        private const int WM_DRAWCLIPBOARD = 776;

        /// <summary>
        /// Win32 message sent to clipboard viewers when a window leaves the chain; WndProc handles
        /// it.
        /// </summary>
        private const int WM_CHANGECBCHAIN = 781;

        /// <summary>
        /// Backing field for ReadyForInput.
        /// </summary>
        private bool _readyForInput;

        /// <summary>
        /// Next window in the clipboard viewer chain, first returned by SetClipboardViewer and
        /// later replaced in WndProc. IntPtr.Zero means there is no window to forward chain
        /// messages to.
        /// </summary>
        private IntPtr _chainedWnd;

        private CALSARIX.Draw.StructureResolver.frmChemTextTypes chemTextTypes;

        /// <summary>
        /// Static, so all instances share one status window, and each constructor replaces it.
        /// useSettings reads its dgvStatus grid to decide whether a service may be called.
        /// </summary>
        public static CALSARIX.Draw.StructureResolver.frmStatus myStatus;

        private System.ComponentModel.IContainer components;

        private System.Windows.Forms.GroupBox ChemTextgroupBox;

        private System.Windows.Forms.Button ClearButton;

        /// <summary>
        /// When true, useSettings returns false at once, sets both out flags to false and leaves
        /// the result fields untouched.
        /// </summary>
        private bool loading;

        private System.Windows.Forms.Panel PreviewPanel;

        private System.Windows.Forms.Button InsertButton;

        private System.Windows.Forms.GroupBox PreviewgroupBox;

        private System.Windows.Forms.Label PreviewLabel;

        private System.Windows.Forms.Button SettingsButton;

        private System.Windows.Forms.Panel ClearPastepanel;

        private System.Windows.Forms.ContextMenuStrip contextMenuStrip;

        private System.Windows.Forms.ToolStripMenuItem resolverSettingsToolStripMenuItem;

        private System.Windows.Forms.ToolStripMenuItem serviceStatusToolStripMenuItem;

        private System.Windows.Forms.ToolStripMenuItem hideOnInsertToolStripMenuItem;

        private System.Windows.Forms.ToolTip toolTip;

        private System.Windows.Forms.ToolStripMenuItem onEnterToolStripMenuItem;

        private System.Windows.Forms.ToolStripMenuItem previewToolStripMenuItem;

        private System.Windows.Forms.ToolStripMenuItem insertToolStripMenuItem;

        private System.Windows.Forms.GroupBox ResolutiongroupBox;

        private System.Windows.Forms.TextBox TypetextBox;

        private System.Windows.Forms.Label label6;

        private System.Windows.Forms.Label label5;

        private System.Windows.Forms.Label label4;

        private System.Windows.Forms.TextBox SourcetextBox;

        private System.Windows.Forms.TextBox TexttextBox;

        private System.Windows.Forms.ToolStripMenuItem hideToolStripMenuItem;

        private System.Windows.Forms.ToolStripMenuItem clearTextToolStripMenuItem;

        private System.Windows.Forms.Button AddToDictionaryButton;

        /// <summary>
        /// Molfile text of the last successful lookup. useSettings sets it to null at the start of
        /// a run, and Resolve treats null or empty as no match.
        /// </summary>
        public string strMolfilestring;

        /// <summary>
        /// Type label of the last match: SMILES, Name or ChimeString from the local converters, or
        /// the third element returned by a service.
        /// </summary>
        public string strType;

        /// <summary>
        /// Set to the raw input at the start of each useSettings run. LandaTiaName may replace it
        /// with its corrected text. The value is later shown, inserted and added to the custom
        /// dictionary.
        /// </summary>
        public string strChemText;

        /// <summary>
        /// Source label of the last match. It is shown in the Resolution box and joined with
        /// strType into the source text of a custom dictionary entry.
        /// </summary>
        public string strSource;

        /// <summary>
        /// Molecule that Resolve builds from strMolfilestring; it is null after a failed resolve.
        /// Insert passes mol.Copy to the action.
        /// </summary>
        private CALSARIX.Draw.Chemistry.Molecule mol;

        /// <summary>
        /// True only after Resolve has produced a molfile for the current text. Every user edit of
        /// the text box clears it, so Insert resolves again.
        /// </summary>
        internal bool resolved;

        /// <summary>
        /// Suppresses the state reset in textBox1_TextChanged for one text change. The Enter key
        /// handler sets it, and the end of every TextChanged clears it.
        /// </summary>
        private bool ignoretextchanged;

        /// <summary>
        /// Created on the first successful preview and reused for later ones.
        /// </summary>
        private CALSARIX.Draw.HeadlessRenderer.HeadlessRenderer hlr;

        /// <summary>
        /// Created on the first use of the browse menu item and then kept. Its visibility decides
        /// which of the two Add buttons is enabled.
        /// </summary>
        private StructureResolverCustomDictionaryBrowser browser;

        private System.Windows.Forms.ToolStripMenuItem browseCustomDictionaryToolStripMenuItem;

        private System.Windows.Forms.GroupBox groupBox1;
        /// <summary>
        /// Internal rather than private, so other code in the assembly can reach the input box and
        /// the Paste button.
        /// </summary>
        internal System.Windows.Forms.TextBox ChemTexttextBox;
        internal System.Windows.Forms.Button PasteButton;

        /// <summary>
        /// Gates input. The setter enables the text box, and enables Paste only when the clipboard
        /// also holds text. Both controls start disabled in InitializeComponent, so nothing can be
        /// typed until this is set to true.
        /// </summary>
        internal bool ReadyForInput
        {
            get
            {
                return _readyForInput;
            }
            set
            {
                _readyForInput = value;
                ChemTexttextBox.Enabled = value;
                // The non-short-circuit & still queries the clipboard when value is false; the
                // result is false either way.
                PasteButton.Enabled = System.Windows.Forms.Clipboard.ContainsText() & value;
            }
        }

        /// <summary>
        /// SetClipboardViewer adds the window to the clipboard viewer chain and returns the next
        /// viewer, which must then receive the forwarded messages.
        /// </summary>
        [DllImport("user32.dll")]
        private static extern IntPtr SetClipboardViewer(IntPtr hWndNewViewer);

        /// <summary>
        /// ChangeClipboardChain removes this window and links its successor into the chain; Dispose
        /// calls it.
        /// </summary>
        [DllImport("user32.dll", CharSet = CharSet.Auto)]
        private static extern bool ChangeClipboardChain(IntPtr hWndRemove, IntPtr hWndNewNext);

        /// <summary>
        /// Used to pass chain messages on to the next viewer.
        /// </summary>
        [DllImport("user32.dll", CharSet = CharSet.Auto)]
        private static extern IntPtr SendMessage(IntPtr hWnd, int Msg, IntPtr wParam, IntPtr lParam);

        /// <summary>
        /// Keeps the clipboard chain intact and refreshes the Paste button. Base processing runs
        /// first for every message, and only the two chain messages get extra handling.
        /// </summary>
        protected override void WndProc(ref System.Windows.Forms.Message m)
        {
            base.WndProc(ref m);
            if (m.Msg == WM_CHANGECBCHAIN)
            {
                // wParam is the window leaving the chain. If that window is this one's successor,
                // its own successor in lParam becomes the new next window; otherwise the message
                // is passed on down the chain.
                if (m.WParam == _chainedWnd)
                {
                    _chainedWnd = m.LParam;
                }
                else if (_chainedWnd != IntPtr.Zero)
                {
                    SendMessage(_chainedWnd, m.Msg, m.WParam, m.LParam);
                }
                // A chain change does not alter the clipboard content, so Paste is not updated
                // here.
                return;
            }
            if (m.Msg != WM_DRAWCLIPBOARD)
            {
                return;
            }
            // The content change is forwarded first, so viewers further down the chain are
            // notified as well.
            if (_chainedWnd != IntPtr.Zero)
            {
                SendMessage(_chainedWnd, m.Msg, m.WParam, m.LParam);
            }
            // Paste is enabled only when the clipboard holds text and ReadyForInput is true.
            if (PasteButton != null)
            {
                PasteButton.Enabled = System.Windows.Forms.Clipboard.ContainsText() && ReadyForInput;
            }
        }

        /// <summary>
        /// Shared converter used by LandaTiaName and CaldaDexAPISmiles for the local name and
        /// SMILES readers.
        /// </summary>
        private CALSARIX.Draw.Chemistry.IO.MoleculeIO mio = new CALSARIX.Draw.Chemistry.IO.MoleculeIO();

        private StructureConverter sc = new StructureConverter();

        /// <summary>
        /// The folder is created before the seed files are written, and the seed files are written
        /// before they are read back. As a result, the first run gets the default settings and
        /// services XML from Settings.Default. The status window is created last, receives this
        /// dialog and checks service status at once.
        /// </summary>
        public StructureResolverDialog(CALSARIX.Draw.Modules.Editor.Actions.StructureResolverAction Action)
        {
            action = Action;
            InitializeComponent();
            // Loaded only when the file exists; nothing is created here when it is missing.
            if (System.IO.File.Exists(customdictionaryfilename))
            {
                CALSARIX.Draw.Chemistry.IO.LandaTiaIO.LoadUserDictionary(customdictionaryfilename);
            }
            // Joins the clipboard viewer chain and keeps the previous head of the chain as the
            // window to forward to; Dispose undoes this.
            _chainedWnd = SetClipboardViewer(Handle);
            mio.ReadMoleculeFromIUPACName("BENZENE");
            // Turns the user's close into a hide; see StructureResolverDialog_FormClosing.
            FormClosing += new System.Windows.Forms.FormClosingEventHandler(StructureResolverDialog_FormClosing);
            if (!Directory.Exists(StructureConverterPath))
            {
                Directory.CreateDirectory(StructureConverterPath);
            }
            // A missing settings or services file is seeded from the defaults in Settings.Default.
            // Existing files are never overwritten here.
            if (!System.IO.File.Exists(StructureConverterPath + Settings.Default.SettingsFile))
            {
                System.IO.File.WriteAllText(StructureConverterPath + Settings.Default.SettingsFile, Settings.Default.SettingsXML);
            }
            if (!System.IO.File.Exists(StructureConverterPath + Settings.Default.ServicesFile))
            {
                System.IO.File.WriteAllText(StructureConverterPath + Settings.Default.ServicesFile, Settings.Default.ServicesXML);
            }
            if (!System.IO.File.Exists(dictionaryfilename))
            {
                dictionary = new SerializableDictionary<string, DGWSDictionaryEntry>();
            }
            else
            {
                try
                {
                    System.Xml.XmlTextReader xmlTextReader = new System.Xml.XmlTextReader(dictionaryfilename);
                    // A null XmlResolver stops the reader from fetching external resources that
                    // the file may reference, such as DTDs.
                    xmlTextReader.XmlResolver = null;
                    dictionary = new SerializableDictionary<string, DGWSDictionaryEntry>();
                    // Entries are read from inside the StructureResolverDictionary element, the
                    // same element name that frmMain_FormClosing writes.
                    dictionary.ReadXml(xmlTextReader, "StructureResolverDictionary");
                    xmlTextReader.Close();
                    xmlTextReader = null;
                }
                catch (System.Exception ex)
                {
                    // A file that cannot be read is reported and replaced in memory by an empty
                    // dictionary. The file on disk is left as it is.
                    System.Windows.Forms.MessageBox.Show("Error loading dictionary: " + ex.Message, "OBTAVIK Draw Structure Resolver", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Hand);
                    dictionary = new SerializableDictionary<string, DGWSDictionaryEntry>();
                }
            }
            // Both files are read in full as text. An empty file becomes the "No Data" sentinel
            // that useSettings checks.
            strSettings = System.IO.File.ReadAllText(StructureConverterPath + Settings.Default.SettingsFile);
            if (strSettings == "")
            {
                strSettings = "No Data";
            }
            strServices = System.IO.File.ReadAllText(StructureConverterPath + Settings.Default.ServicesFile);
            if (strServices == "")
            {
                strServices = "No Data";
            }
            // myStatus is static, so this replaces any status window made by an earlier instance.
            myStatus = new CALSARIX.Draw.StructureResolver.frmStatus(this);
            myStatus.CheckStatus(firstload: true);
            chemTextTypes = new CALSARIX.Draw.StructureResolver.frmChemTextTypes(this);
        }

        /// <summary>
        /// The close button and Alt+F4 only hide the form, after returning focus to the owner, so
        /// the text, the result, the chain membership and the loaded dictionaries survive. Other
        /// close reasons, such as application shutdown, proceed normally.
        /// </summary>
        private void StructureResolverDialog_FormClosing(object sender, System.Windows.Forms.FormClosingEventArgs e)
        {
            if (e.CloseReason == System.Windows.Forms.CloseReason.UserClosing)
            {
                e.Cancel = true;
                if (Owner != null)
                {
                    Owner.Focus();
                }
                Hide();
            }
        }

        /// <summary>
        /// Dispose calls this with null arguments, which it does not read. It writes the dictionary
        /// to dictionaryfilename as UTF-8, indented, wrapped in a StructureResolverDictionary
        /// element.
        /// </summary>
        private void frmMain_FormClosing(object sender, System.Windows.Forms.FormClosingEventArgs e)
        {
            System.Xml.XmlTextWriter xmlTextWriter = null;
            try
            {
                // An empty dictionary is not written at all, so an existing file keeps its
                // previous content.
                if (dictionary.Count > 0)
                {
                    xmlTextWriter = new System.Xml.XmlTextWriter(dictionaryfilename, System.Text.Encoding.UTF8);
                    xmlTextWriter.Formatting = System.Xml.Formatting.Indented;
                    xmlTextWriter.WriteStartElement("StructureResolverDictionary");
                    dictionary.WriteXml(xmlTextWriter);
                    xmlTextWriter.WriteEndElement();
                    xmlTextWriter.Close();
                    if (System.IO.File.ReadAllText(dictionaryfilename) == "<StructureResolverDictionary />")
                    {
                        System.IO.File.Delete(System.IO.File.ReadAllText(dictionaryfilename));
                    }
                }
            }
            catch
            {
                xmlTextWriter?.Close();
                if (System.IO.File.ReadAllText(dictionaryfilename) == "<StructureResolverDictionary />")
                {
                    System.IO.File.Delete(System.IO.File.ReadAllText(dictionaryfilename));
                }
            }
        }

        /// <summary>
        /// Determine what to do for a given input.
        /// </summary>
        /// <param name="xmlSettings">The settings xml.</param>
        /// <param name="xmlServices">The services xml.</param>
        /// <param name="strTextString">The input string.</param>
        /// <returns>A value indicating whether the input was resolved.</returns>
        private bool useSettings(string xmlSettings, string xmlServices, string strTextString, out bool AllowAvailabilityLookup, out bool CreateDictionaryEntry)
        {
            // Fills the shared result fields as a side effect. The selected ChemText nodes of the
            // settings XML are resolved in two passes: first nodes whose patterns match the input,
            // then nodes without patterns. The first success ends both passes. The out flags start
            // as true for a run and are replaced by the answers of a winning invoked service. On
            // error or while loading, both flags are false.
            bool result;
            if (!loading)
            {
                try
                {
                    strMolfilestring = null;
                    bool found = false;
                    // Both connection tests run on every call, before it is known whether any
                    // service needs them. The internet test opens a TCP connection.
                    bool internetAvailable = InternetConnectionExists();
                    bool intranetAvailable = IntranetConnectionExists();
                    strChemText = strTextString;
                    AllowAvailabilityLookup = true;
                    CreateDictionaryEntry = true;
                    // Input of 600 characters or more, or the settings sentinel, skips both
                    // passes. The method then returns false with strMolfilestring left null.
                    if (strTextString.Length < 600 && !found && xmlSettings != "No Data")
                    {
                        System.IO.TextReader settingsReader = new System.IO.StringReader(xmlSettings);
                        System.Xml.XmlDocument settingsDocument = new System.Xml.XmlDocument();
                        settingsDocument.Load(settingsReader);
                        // A missing element or attribute, or XML that is not well-formed, throws
                        // here or below and lands in the outer catch, which shows the message and
                        // returns false.
                        XmlNodeList chemTextNodes = settingsDocument.DocumentElement.SelectSingleNode("ChemTextDetectionSettings").SelectNodes("ChemText");
                        string[] lookupResult = new string[3];
                        DynamicInvocation dynamicInvocation = new DynamicInvocation();
                        for (int i = 0; i < chemTextNodes.Count; i++)
                        {
                            // Only nodes whose selected attribute reads true, in any letter case,
                            // take part.
                            if (chemTextNodes.Item(i).Attributes.GetNamedItem("selected").InnerText.ToLower() == "true")
                            {
                                bool patternMatched = false;
                                // Nodes with an empty patterns attribute are left for the second
                                // pass.
                                if (chemTextNodes.Item(i).Attributes.GetNamedItem("patterns").InnerText != "")
                                {
                                    // Patterns are a lower-cased, comma-separated list. Any one
                                    // pattern matching sets the match flag.
                                    string[] patterns = chemTextNodes.Item(i).Attributes.GetNamedItem("patterns").InnerText.ToLower().Split(new char[]
                                    {
                                        System.Convert.ToChar(",")
                                    });
                                    try
                                    {
                                        // Every pattern in the list is tested. A later pattern can
                                        // add a match but not remove one. Entries are used exactly
                                        // as split, without trimming.
                                        for (int j = 0; j < patterns.Length; j++)
                                        {
                                            // number(n) needs an all-digit input of exactly n
                                            // characters. number(a to b) needs an all-digit input
                                            // whose length is from a to b inclusive. For number(3
                                            // to 10), s is "3 " and s2 is "10", so a five-digit
                                            // input matches.
                                            if (patterns[j].StartsWith("number("))
                                            {
                                                string numberSpec = patterns[j].Replace("number(", "").Replace(")", "");
                                                // The test is for "to" but the split is on "to "
                                                // with a trailing space. A spec without that space
                                                // makes IndexOf return -1 and Substring throw, and
                                                // the catch below reports the error.
                                                if (numberSpec.ToLower().Contains("to"))
                                                {
                                                    string s = numberSpec.Substring(0, numberSpec.IndexOf("to "));
                                                    string s2 = numberSpec.Substring(numberSpec.IndexOf("to ") + 3);
                                                    short minLength = System.Convert.ToInt16(s);
                                                    short maxLength = System.Convert.ToInt16(s2);
                                                    if (IsNumber(strTextString) & (strTextString.Length <= maxLength & strTextString.Length >= minLength))
                                                    {
                                                        patternMatched = true;
                                                    }
                                                }
                                                else
                                                {
                                                    short digitCount = System.Convert.ToInt16(numberSpec);
                                                    if (IsNumber(strTextString) & (strTextString.Length == digitCount))
                                                    {
                                                        patternMatched = true;
                                                    }
                                                }
                                            }
                                            else if (patterns[j].StartsWith("string("))
                                            {
                                                // string(n) compares only the length of the input,
                                                // not its characters.
                                                short charCount = System.Convert.ToInt16(patterns[j].Replace("string(", "").Replace(")", ""));
                                                if (strTextString.Length == charCount)
                                                {
                                                    patternMatched = true;
                                                }
                                            }
                                            else if (patterns[j].Contains("%"))
                                            {
                                                // "%x%" is a contains test; Substring(1, Length
                                                // - 2) strips both percent signs from the pattern.
                                                if (patterns[j].Length > 1 & patterns[j].StartsWith("%") & patterns[j].EndsWith("%"))
                                                {
                                                    if (strTextString.ToLower().Contains(patterns[j].Substring(1, patterns[j].Length - 2)))
                                                    {
                                                        patternMatched = true;
                                                    }
                                                }
                                                else if (patterns[j].StartsWith("%"))
                                                {
                                                    // A percent sign at the start only is still a
                                                    // contains test, not an ends-with test. For example,
                                                    // %ane matches hexane and also anemone.
                                                    if (strTextString.ToLower().Contains(patterns[j].Substring(1)))
                                                    {
                                                        patternMatched = true;
                                                    }
                                                    else if (chemTextNodes.Item(i).Attributes.GetNamedItem("type").InnerText.ToLower() == "casnumber" && strTextString.Contains("-") & IsNumber(strTextString.Replace("-", "")))
                                                    {
                                                        // For a casnumber type, hyphenated input that is all
                                                        // digits once the hyphens are removed matches even
                                                        // without the pattern text. For example, 12-34-5
                                                        // passes as 12345.
                                                        patternMatched = true;
                                                    }
                                                }
                                                else if (patterns[j].EndsWith("%"))
                                                {
                                                    // A percent sign at the end only is also a contains
                                                    // test. An earlier match is kept, so this branch
                                                    // never clears one.
                                                    if (patternMatched || strTextString.ToLower().Contains(patterns[j].Substring(0, patterns[j].Length - 1)))
                                                    {
                                                        patternMatched = true;
                                                    }
                                                    else
                                                    {
                                                        patternMatched = false;
                                                    }
                                                }
                                            }
                                        }
                                    }
                                    catch (System.Exception ex)
                                    {
                                        // A malformed pattern, such as a count that is not a
                                        // number, is reported. The whole node then counts as
                                        // unmatched, even if an earlier pattern had matched.
                                        System.Windows.Forms.MessageBox.Show("Error during Pattern Match: " + ex.Message, "OBTAVIK Draw Structure Resolver", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Hand);
                                        patternMatched = false;
                                    }
                                    // The services attribute of a matched node is a
                                    // space-separated list, tried in its own order. The services
                                    // XML is parsed again for each matched node.
                                    if (patternMatched && xmlServices != "No Data")
                                    {
                                        string textType = chemTextNodes.Item(i).Attributes.GetNamedItem("type").InnerText.ToLower();
                                        string[] serviceNames = chemTextNodes.Item(i).Attributes.GetNamedItem("services").InnerText.ToLower().Split(new char[]
                                        {
                                            ' '
                                        });
                                        System.IO.TextReader servicesReader = new System.IO.StringReader(xmlServices);
                                        System.Xml.XmlDocument servicesDocument = new System.Xml.XmlDocument();
                                        servicesDocument.Load(servicesReader);
                                        XmlNodeList serviceNodes = servicesDocument.DocumentElement.SelectSingleNode("Services").SelectNodes("Service");
                                        foreach (string serviceName in serviceNames)
                                        {
                                            // Double spaces in the list produce empty names, which
                                            // are skipped.
                                            if (serviceName.Length == 0)
                                            {
                                                continue;
                                            }
                                            for (int k = 0; k < serviceNodes.Count; k++)
                                            {
                                                // Names are compared case-insensitively with the
                                                // service definitions, and every definition with
                                                // that name is tried.
                                                if (!serviceName.Equals(serviceNodes.Item(k).Attributes.GetNamedItem("name").InnerText.ToLower()))
                                                {
                                                    continue;
                                                }
                                                string assembly = serviceNodes.Item(k).Attributes.GetNamedItem("assembly").InnerText;
                                                string serviceNamespace = serviceNodes.Item(k).Attributes.GetNamedItem("namespace").InnerText;
                                                string token = serviceNodes.Item(k).Attributes.GetNamedItem("token").InnerText;
                                                string serviceType = serviceNodes.Item(k).Attributes.GetNamedItem("servicetype").InnerText.ToLower();
                                                // A service whose network type is unavailable is
                                                // skipped silently, with no message.
                                                if (serviceType == "internet" && !internetAvailable)
                                                {
                                                    found = false;
                                                }
                                                else if (serviceType == "intranet" && !intranetAvailable)
                                                {
                                                    found = false;
                                                }
                                                else
                                                {
                                                    bool serviceReady = false;
                                                    // A service is called only if the status grid has a
                                                    // row with its exact, case-sensitive name and the
                                                    // text "Good Service". Rows with empty cells are
                                                    // skipped.
                                                    for (int l = 0; l < myStatus.dgvStatus.RowCount; l++)
                                                    {
                                                        if (myStatus.dgvStatus.Rows[l].Cells[0].Value != null && myStatus.dgvStatus.Rows[l].Cells[1].Value != null && !(myStatus.dgvStatus.Rows[l].Cells[0].Value.ToString() != serviceNodes.Item(k).Attributes.GetNamedItem("name").InnerText) && !(myStatus.dgvStatus.Rows[l].Cells[1].Value.ToString() != "Good Service"))
                                                        {
                                                            serviceReady = true;
                                                            break;
                                                        }
                                                    }
                                                    if (serviceReady)
                                                    {
                                                        // The reply is read as molfile, source and type, in
                                                        // that order. An empty first element means no
                                                        // result.
                                                        lookupResult = dynamicInvocation.invokeProcess("NameLookup", assembly, serviceNamespace, strTextString, textType, token);
                                                        if (lookupResult[0] != "")
                                                        {
                                                            try
                                                            {
                                                                // A non-empty reply is accepted only if it parses
                                                                // into a molecule for which isNoStructure is false.
                                                                // A parse exception counts as no match.
                                                                if (!new CALSARIX.Draw.Chemistry.IO.MoleculeIO().ReadMoleculeFromString(lookupResult[0]).isNoStructure())
                                                                {
                                                                    found = true;
                                                                    strMolfilestring = lookupResult[0];
                                                                    strSource = lookupResult[1];
                                                                    strType = lookupResult[2];
                                                                    // The winning service also supplies both out flags
                                                                    // through two further invocations.
                                                                    AllowAvailabilityLookup = dynamicInvocation.invokeProcess("AllowAvailabilityLookup", assembly, serviceNamespace);
                                                                    CreateDictionaryEntry = dynamicInvocation.invokeProcess("CreateDictionaryEntry", assembly, serviceNamespace);
                                                                }
                                                            }
                                                            catch
                                                            {
                                                                found = false;
                                                            }
                                                        }
                                                    }
                                                }
                                            }
                                            // The first success stops the service list, then the
                                            // node loop.
                                            if (found)
                                            {
                                                break;
                                            }
                                        }
                                        if (found)
                                        {
                                            break;
                                        }
                                    }
                                }
                            }
                            if (found)
                            {
                                break;
                            }
                        }
                        // Second pass. It is reached only when no patterned node succeeded, and
                        // only selected nodes with an empty patterns attribute take part.
                        if (!found)
                        {
                            for (int m = 0; m < chemTextNodes.Count; m++)
                            {
                                if (!(chemTextNodes.Item(m).Attributes.GetNamedItem("patterns").InnerText != ""))
                                {
                                    if (chemTextNodes.Item(m).Attributes.GetNamedItem("selected").InnerText.ToLower() == "true" && xmlServices != "No Data")
                                    {
                                        string textType = chemTextNodes.Item(m).Attributes.GetNamedItem("type").InnerText.ToLower();
                                        // Unlike the first pass, the services attribute is kept as
                                        // one string. A service matches if its lower-cased name
                                        // occurs anywhere in that string, so a name contained in a
                                        // longer name also matches.
                                        string servicesText = chemTextNodes.Item(m).Attributes.GetNamedItem("services").InnerText.ToLower();
                                        System.IO.TextReader servicesReader = new System.IO.StringReader(xmlServices);
                                        System.Xml.XmlDocument servicesDocument = new System.Xml.XmlDocument();
                                        servicesDocument.Load(servicesReader);
                                        XmlNodeList serviceNodes = servicesDocument.DocumentElement.SelectSingleNode("Services").SelectNodes("Service");
                                        // Reset for each node, so the initialization warning
                                        // appears at most once per patternless node in a call.
                                        bool warningShown = false;
                                        for (int n = 0; n < serviceNodes.Count; n++)
                                        {
                                            // A service takes part only if its usepatternless
                                            // attribute is true. The order of the service
                                            // definitions, not the node's list, decides which
                                            // service is tried first.
                                            if (!(serviceNodes.Item(n).Attributes.GetNamedItem("usepatternless").InnerText.ToLower() != "true") && servicesText.Contains(serviceNodes.Item(n).Attributes.GetNamedItem("name").InnerText.ToLower()))
                                            {
                                                // Services whose names contain landatia, caldadexapi or
                                                // csinline use local converters for the
                                                // chemicalname, smiles and chimestring types only.
                                                // Every other service is called through dynamic
                                                // invocation, and only if the input has none of the
                                                // characters listed in invalidCharacters.
                                                if (serviceNodes.Item(n).Attributes.GetNamedItem("name").InnerText.ToLower().Contains("landatia"))
                                                {
                                                    // These local branches skip the network, status and
                                                    // invalid-character checks. A matching service
                                                    // paired with any other text type does nothing and
                                                    // leaves found as it was.
                                                    if (textType == "chemicalname")
                                                    {
                                                        found = LandaTiaName(strTextString);
                                                    }
                                                }
                                                else if (serviceNodes.Item(n).Attributes.GetNamedItem("name").InnerText.ToLower().Contains("caldadexapi"))
                                                {
                                                    if (textType == "smiles")
                                                    {
                                                        found = CaldaDexAPISmiles(strTextString);
                                                    }
                                                }
                                                else if (serviceNodes.Item(n).Attributes.GetNamedItem("name").InnerText.ToLower().Contains("csinline"))
                                                {
                                                    if (textType.Equals("chimestring"))
                                                    {
                                                        found = ChimeString(strTextString);
                                                    }
                                                }
                                                else if (!CheckInvalidCharacters(strTextString))
                                                {
                                                    // Input containing a listed invalid character never
                                                    // reaches a remote service; see
                                                    // CheckInvalidCharacters.
                                                    string assembly = serviceNodes.Item(n).Attributes.GetNamedItem("assembly").InnerText;
                                                    string serviceNamespace = serviceNodes.Item(n).Attributes.GetNamedItem("namespace").InnerText;
                                                    string token = serviceNodes.Item(n).Attributes.GetNamedItem("token").InnerText;
                                                    string serviceType = serviceNodes.Item(n).Attributes.GetNamedItem("servicetype").InnerText.ToLower();
                                                    if (serviceType == "internet" && !internetAvailable)
                                                    {
                                                        found = false;
                                                    }
                                                    else if (serviceType == "intranet" && !intranetAvailable)
                                                    {
                                                        found = false;
                                                    }
                                                    else
                                                    {
                                                        bool serviceReady = false;
                                                        DataGridView dgvStatus = myStatus.dgvStatus;
                                                        for (int row = 0; row < dgvStatus.RowCount; row++)
                                                        {
                                                            // Any row with an empty cell triggers the warning,
                                                            // even a row for another service, and the scan goes
                                                            // on.
                                                            if ((dgvStatus.Rows[row].Cells[0].Value == null || dgvStatus.Rows[row].Cells[1].Value == null) && !warningShown)
                                                            {
                                                                warningShown = true;
                                                                System.Windows.Forms.MessageBox.Show("Some web services are still initializing. The result may not be correct. You should try again later.", "Warning", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Exclamation);
                                                            }
                                                            if (dgvStatus.Rows[row] != null && dgvStatus.Rows[row].Cells[0] != null && dgvStatus.Rows[row].Cells[0].Value != null && dgvStatus.Rows[row].Cells[0].Value.ToString() == serviceNodes.Item(n).Attributes.GetNamedItem("name").InnerText && dgvStatus.Rows[row].Cells[1].Value != null && dgvStatus.Rows[row].Cells[1].Value.ToString() == "Good Service")
                                                            {
                                                                serviceReady = true;
                                                                break;
                                                            }
                                                        }
                                                        if (serviceReady)
                                                        {
                                                            lookupResult = dynamicInvocation.invokeProcess("NameLookup", assembly, serviceNamespace, strTextString, textType, token);
                                                            if (lookupResult[0] != "")
                                                            {
                                                                // As in the first pass, the reply must parse into a
                                                                // real structure before found and the result fields
                                                                // are set.
                                                                try
                                                                {
                                                                    if (!new CALSARIX.Draw.Chemistry.IO.MoleculeIO().ReadMoleculeFromString(lookupResult[0]).isNoStructure())
                                                                    {
                                                                        found = true;
                                                                        strMolfilestring = lookupResult[0];
                                                                        strSource = lookupResult[1];
                                                                        strType = lookupResult[2];
                                                                        AllowAvailabilityLookup = dynamicInvocation.invokeProcess("AllowAvailabilityLookup", assembly, serviceNamespace);
                                                                        CreateDictionaryEntry = dynamicInvocation.invokeProcess("CreateDictionaryEntry", assembly, serviceNamespace);
                                                                    }
                                                                }
                                                                catch
                                                                {
                                                                    found = false;
                                                                }
                                                            }
                                                        }
                                                    }
                                                }
                                            }
                                            if (found)
                                            {
                                                break;
                                            }
                                        }
                                    }
                                    if (found)
                                    {
                                        break;
                                    }
                                }
                            }
                        }
                    }
                    // Resolve ignores this value and judges success by strMolfilestring alone.
                    result = found;
                }
                catch (System.Exception ex2)
                {
                    // Any unexpected error, including malformed settings or services XML, is
                    // shown. The run then reports no match, with both flags false.
                    System.Windows.Forms.MessageBox.Show(ex2.Message, "OBTAVIK Draw Structure Resolver", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Hand);
                    AllowAvailabilityLookup = false;
                    CreateDictionaryEntry = false;
                    result = false;
                }
            }
            else
            {
                // While loading, nothing else is touched, including the result fields from the
                // previous run.
                AllowAvailabilityLookup = false;
                CreateDictionaryEntry = false;
                result = false;
            }
            return result;
        }

        /// <summary>
        /// Decodes chime text with CSInline. A decoder exception or empty output returns false and
        /// leaves strMolfilestring empty. The type, text and source fields are set only on success.
        /// </summary>
        private bool ChimeString(string strTextString)
        {
            try
            {
                try
                {
                    strMolfilestring = CSInline.csDecodeChimeString(strTextString);
                }
                catch
                {
                    strMolfilestring = string.Empty;
                }
                if (!string.IsNullOrEmpty(strMolfilestring))
                {
                    strType = "ChimeString";
                    strChemText = strTextString;
                    strSource = "CSInline";
                }
                return !string.IsNullOrEmpty(strMolfilestring);
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Check to see if there's an internet connection.
        /// </summary>
        /// <returns>A value indicating whether an internet connection exists.</returns>
        internal static bool InternetConnectionExists()
        {
            // The TcpClient constructor that takes a host and port connects synchronously and
            // throws when resolution or connection fails, which returns false. Otherwise the
            // Connected check decides. The call can block until the socket times out when the host
            // does not answer.
            try
            {
                TcpClient tcpClient = new TcpClient(Settings.Default.InternetConnectionTestURL, Settings.Default.InternetConnectionTestPort);
                bool result = true;
                if (!tcpClient.Connected)
                {
                    result = false;
                }
                tcpClient.Close();
                return result;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Check to see if there's an intranet connection.
        /// </summary>
        /// <returns>A value indicating whether an intranet connection exists.</returns>
        private bool IntranetConnectionExists()
        {
            // A missing test host counts as available. Otherwise the host name is resolved and
            // each address is compared with the stored IP. If none matches but at least one
            // address came back, the first address becomes the new stored IP and is saved, so any
            // resolution that returns an address gives true. Only an empty answer or a resolution
            // exception gives false.
            bool result;
            if (!string.IsNullOrEmpty(Settings.Default.IntranetConnectionTestFQDN))
            {
                try
                {
                    bool found = false;
                    IPAddress[] hostAddresses = Dns.GetHostAddresses(Settings.Default.IntranetConnectionTestFQDN);
                    foreach (IPAddress address in hostAddresses)
                    {
                        string addressText = address.ToString();
                        if (addressText == Settings.Default.IntranetConnectionTestIP)
                        {
                            found = true;
                            break;
                        }
                    }
                    if (!found && hostAddresses.GetLength(0) > 0)
                    {
                        Settings.Default.IntranetConnectionTestIP = hostAddresses[0].ToString();
                        Settings.Default.Save();
                        found = true;
                    }
                    result = found;
                }
                catch
                {
                    result = false;
                }
            }
            else
            {
                result = true;
            }
            return result;
        }

        /// <summary>
        /// Char.IsNumber accepts any Unicode numeric character, not only 0 to 9. The empty string
        /// returns true because the loop never runs.
        /// </summary>
        public bool IsNumber(string input)
        {
            for (int i = 0; i < input.Length; i++)
            {
                if (!System.Char.IsNumber(input[i]))
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Convert an IUPAC name to a molfile.
        /// </summary>
        /// <param name="strTextString">The IUPAC name.</param>
        /// <returns>A value indicating whether the iupac name can be converted.</returns>
        private bool LandaTiaName(string strTextString)
        {
            try
            {
                try
                {
                    strMolfilestring = mio.ReadMoleculeFromIUPACName(strTextString).MolfileString;
                }
                catch
                {
                    strMolfilestring = string.Empty;
                }
                // When there is no result, a second try lower-cases the text and fixes four
                // misspellings; for example, Cloromethane becomes chloromethane. This call sits
                // outside the inner try, so an exception from it reaches the outer catch and
                // returns false.
                if (strMolfilestring == string.Empty)
                {
                    strTextString = strTextString.ToLower().Replace("mehtyl", "methyl").Replace("choro", "chloro").Replace("cloro", "chloro").Replace("flouro", "fluoro");
                    strMolfilestring = mio.ReadMoleculeFromIUPACName(strTextString).MolfileString;
                }
                if (strMolfilestring != string.Empty)
                {
                    strMolfilestring = strMolfilestring.Replace("\n", "\r\n");
                    strType = "Name";
                    // strChemText takes the text that actually resolved, which after a retry is
                    // the lower-cased, corrected form. Line endings in the molfile were converted
                    // to CRLF just above.
                    strChemText = strTextString;
                    strSource = "LandaTia";
                }
                return strMolfilestring != string.Empty;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Convert a smiles to a molfile.
        /// </summary>
        /// <param name="strTextString">The smiles.</param>
        /// <returns>A value indicating whether the smiles can be converted or not.</returns>
        private bool CaldaDexAPISmiles(string strTextString)
        {
            // A reader exception leaves strMolfilestring empty, which returns false.
            try
            {
                try
                {
                    // Unlike ChimeString and LandaTiaName, this one does not update strChemText.
                    strMolfilestring = mio.ReadMoleculeFromSmilesString(strTextString).MolfileString;
                }
                catch
                {
                    strMolfilestring = string.Empty;
                }
                if (strMolfilestring != string.Empty)
                {
                    strType = "SMILES";
                    strSource = "CaldaDexAPI";
                }
                return strMolfilestring != string.Empty;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Returns true if the input contains any character from the invalidCharacters setting,
        /// checked one character at a time. An empty setting is first replaced by a default set and
        /// saved. The literal NEMA Key= is removed before the test, so its equals sign is not
        /// counted: C=C is rejected for its equals sign, while NEMA Key=ABC passes.
        /// </summary>
        private bool CheckInvalidCharacters(string strTextString)
        {
            if (string.IsNullOrEmpty(Settings.Default.invalidCharacters))
            {
                Settings.Default.invalidCharacters = "\"@$£=&^_!?<>|/\\~";
                Settings.Default.Save();
            }
            for (int i = 0; i < Settings.Default.invalidCharacters.Length; i++)
            {
                if (strTextString.Replace("NEMA Key=", "").Contains(Settings.Default.invalidCharacters.Substring(i, 1)))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Resolve the input string into a molecule.
        /// </summary>
        /// <param name="strChemText">The input chemical text.</param>
        private void Resolve(string strChemText)
        {
            // Shows the wait cursor on the editor while useSettings runs, then restores the
            // previous cursor. The return value and out flags of useSettings are discarded;
            // success is judged by strMolfilestring.
            System.Windows.Forms.Cursor cursor = action.Editor.Cursor;
            action.Editor.Cursor = System.Windows.Forms.Cursors.WaitCursor;
            bool AllowAvailabilityLookup;
            bool CreateDictionaryEntry;
            useSettings(strSettings, strServices, strChemText, out AllowAvailabilityLookup, out CreateDictionaryEntry);
            action.Editor.Cursor = cursor;
            if (!string.IsNullOrEmpty(strMolfilestring))
            {
                resolved = true;
                // The molfile is parsed into a new molecule, fragments are perceived, and bond
                // lengths are scaled to the editor's StandardBondLength preference.
                mol = new CALSARIX.Draw.Chemistry.IO.MoleculeIO().ReadMoleculeFromString(strMolfilestring);
                Fragment.PerceiveFragments(mol);
                mol.ScaleModeBondLengthTo(action.Editor.Renderer.prefs.StandardBondLength);
                // The dialog's Add button is enabled only while the browser is absent or hidden.
                // The browser's own button is enabled whenever a browser exists.
                AddToDictionaryButton.Enabled = (browser == null || !browser.Visible);
                if (browser != null)
                {
                    browser.AddResolvedButton.Enabled = true;
                }
            }
            else
            {
                // A failed resolve clears mol and disables both Add buttons; resolved is not
                // changed here.
                mol = null;
                AddToDictionaryButton.Enabled = false;
                if (browser != null)
                {
                    browser.AddResolvedButton.Enabled = false;
                }
            }
        }

        /// <summary>
        /// Either resolve and insert the structure, or insert the structure if it's resolved.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The event.</param>
        private void Insertbutton_Click(object sender, System.EventArgs e)
        {
            // Unresolved text first goes through the preview, which shows No match found on
            // failure; then a non-empty mol is inserted. Clearing the text box fires TextChanged,
            // which resets resolved and the preview. mol and the result fields are untouched by
            // that reset, so action.Resolve still receives the current result.
            if (!resolved)
            {
                Preview_panel_click(sender, e);
            }
            if (mol != null && !mol.IsEmpty())
            {
                if (hideToolStripMenuItem.Checked)
                {
                    if (Owner != null)
                    {
                        Owner.Focus();
                    }
                    Hide();
                }
                if (clearTextToolStripMenuItem.Checked)
                {
                    ChemTexttextBox.Text = string.Empty;
                }
                action.Resolve(strChemText, strMolfilestring, mol.Copy);
            }
        }

        /// <summary>
        /// Hide the dialog.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The event.</param>
        private void Hidebutton_Click(object sender, System.EventArgs e)
        {
            // The owner is focused before hiding, so focus returns to it.
            if (Owner != null)
            {
                Owner.Focus();
            }
            Hide();
        }

        /// <summary>
        /// Clear the text box.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The event.</param>
        private void Clearbutton_Click(object sender, System.EventArgs e)
        {
            ChemTexttextBox.Text = string.Empty;
        }

        /// <summary>
        /// Paste the text in the clipboard into the chemtext box but don't set it if it's empty
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The event.</param>
        private void Pastebutton_Click(object sender, System.EventArgs e)
        {
            // Setting the text fires TextChanged, which strips line breaks and resets the previous
            // result. The On Enter choice then decides between preview and insert.
            if (System.Windows.Forms.Clipboard.ContainsText())
            {
                ChemTexttextBox.Text = System.Windows.Forms.Clipboard.GetText();
                if (previewToolStripMenuItem.Checked)
                {
                    Preview_panel_click(sender, e);
                }
                else
                {
                    Insertbutton_Click(sender, new System.EventArgs());
                }
            }
        }

        /// <summary>
        /// Null gives an empty string. Leading white space is always removed, and trailing white
        /// space only when bKeepTrailingWhiteSpaces is false. Every CR and LF is then dropped
        /// wherever it is. With keep true, "  benzene\r\n" becomes "benzene", and
        /// "ethyl\r\nbenzene" becomes "ethylbenzene" with no space.
        /// </summary>
        private string TrimText(string txt, bool bKeepTrailingWhiteSpaces)
        {
            if (txt == null)
            {
                return "";
            }
            string trimmed;
            if (bKeepTrailingWhiteSpaces)
            {
                trimmed = txt.TrimStart();
            }
            else
            {
                trimmed = (txt = txt.Trim());
            }
            string singleLine = "";
            for (int i = 0; i < trimmed.Length; i++)
            {
                char c = trimmed[i];
                if (c != '\r' && c != '\n')
                {
                    singleLine += c;
                }
            }
            return singleLine;
        }

        /// <summary>
        /// Trims both ends. Preview_panel_click uses this form, so resolution never sees the
        /// trailing spaces that the text box keeps.
        /// </summary>
        private string TrimText(string txt)
        {
            return TrimText(txt, bKeepTrailingWhiteSpaces: false);
        }

        /// <summary>
        /// Handle text change event for the main text box.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The event.</param>
        private void textBox1_TextChanged(object sender, System.EventArgs e)
        {
            // Keeps the box single-line: if stripping CR and LF changed the text, the result is
            // written back and the caret moved to the end. Writing Text raises TextChanged again,
            // and that nested call ends by setting ignoretextchanged to false. For this reason the
            // flag is saved before the write and restored after it.
            string trimmedText = TrimText(ChemTexttextBox.Text, bKeepTrailingWhiteSpaces: true);
            if (ChemTexttextBox.Text.CompareTo(trimmedText) != 0)
            {
                bool wasIgnoring = ignoretextchanged;
                ignoretextchanged = true;
                ChemTexttextBox.Text = trimmedText;
                ignoretextchanged = wasIgnoring;
                ChemTexttextBox.Select(ChemTexttextBox.Text.Length, 0);
            }
            // When Enter is pressed, KeyDown previews and sets the flag, and then the newline
            // arrives. The nested call clears the flag, the restore sets it back, and this check
            // skips the reset, so the new preview survives. Any other edit clears the preview, the
            // Resolution boxes and resolved.
            if (!ignoretextchanged)
            {
                PreviewPanel.BackgroundImage = null;
                TexttextBox.Text = (SourcetextBox.Text = (TypetextBox.Text = string.Empty));
                resolved = false;
                // Insert, Clear and the preview hint are enabled exactly when the box holds text.
                InsertButton.Enabled = (ClearButton.Enabled = (PreviewLabel.Visible = ChemTexttextBox.Text.Length > 0));
                AddToDictionaryButton.Enabled = false;
                if (browser != null)
                {
                    browser.AddResolvedButton.Enabled = false;
                }
            }
            // The suppression covers only one change.
            ignoretextchanged = false;
        }

        /// <summary>
        /// Handle key down event for the main text box.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The event.</param>
        private void textBox1_KeyDown(object sender, System.Windows.Forms.KeyEventArgs e)
        {
            // KeyData includes modifier keys, so only a plain Return is handled and Shift+Return
            // does not match.
            if (e.KeyData == System.Windows.Forms.Keys.Return)
            {
                if (previewToolStripMenuItem.Checked)
                {
                    Preview_panel_click(sender, e);
                }
                else
                {
                    Insertbutton_Click(sender, new System.EventArgs());
                }
                // Set after handling, so the newline the box is about to insert does not discard
                // the result; see textBox1_TextChanged.
                ignoretextchanged = true;
            }
        }

        /// <summary>
        /// Handle user clicking panel.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The event.</param>
        private void Preview_panel_click(object sender, System.EventArgs e)
        {
            // Resolves the trimmed text. On success it fills the Resolution boxes and paints the
            // molecule into the preview panel; on failure it shows No match found. Empty text does
            // nothing.
            string chemText = TrimText(ChemTexttextBox.Text);
            if (!string.IsNullOrEmpty(chemText))
            {
                Resolve(chemText);
                if (mol != null && !mol.IsEmpty())
                {
                    string displayText = strChemText;
                    // Long text is shortened for display only. A 45-character name shows its first
                    // 30 characters followed by three dots.
                    if (strChemText.Length > 30)
                    {
                        displayText = strChemText.Substring(0, 30) + "...";
                    }
                    TexttextBox.Text = displayText;
                    SourcetextBox.Text = strSource;
                    TypetextBox.Text = strType;
                    // The renderer is created once. The table holder and preferences are set again
                    // on every call, so the current editor preferences apply.
                    if (hlr == null)
                    {
                        hlr = new CALSARIX.Draw.HeadlessRenderer.HeadlessRenderer(action.Editor);
                    }
                    mol.PTableHolder = action.Editor;
                    hlr.Preferences = action.Editor.Renderer.prefs;
                    // Painted at the panel's current size, with a transparent background over the
                    // panel's white back color.
                    Bitmap bitmap = hlr.PaintMolecule(mol, PreviewPanel.Width, PreviewPanel.Height, transparent: true);
                    PreviewPanel.BackgroundImage = bitmap;
                    PreviewLabel.Visible = false;
                    return;
                }
                // The answer to the OKCancel box is not read.
                MsgBoxEx msgBoxEx = new MsgBoxEx(ParentForm, "No match found", "Structure Resolver Error", System.Windows.Forms.MessageBoxButtons.OKCancel, showDisclaimer: false);
                msgBoxEx.ShowDialog(ParentForm);
            }
        }

        /// <summary>
        /// Shows the shared status window, owned by the editor's integrator form, or brings it
        /// forward if it is already shown. An integrator that is not a Form gives the window no
        /// owner.
        /// </summary>
        private void serviceStatusToolStripMenuItem_Click(object sender, System.EventArgs e)
        {
            if (myStatus.Visible)
            {
                myStatus.BringToFront();
                return;
            }
            myStatus.Show(action.Editor.Integrator as System.Windows.Forms.Form);
        }

        /// <summary>
        /// Opens the text-type settings form modally over the integrator form.
        /// </summary>
        private void resolverSettingsToolStripMenuItem_Click(object sender, System.EventArgs e)
        {
            chemTextTypes.ShowDialog(action.Editor.Integrator as System.Windows.Forms.Form);
        }

        /// <summary>
        /// Opens the settings menu at the mouse pointer.
        /// </summary>
        private void button1_Click_1(object sender, System.EventArgs e)
        {
            contextMenuStrip.Show(System.Windows.Forms.Control.MousePosition.X, System.Windows.Forms.Control.MousePosition.Y);
        }

        /// <summary>
        /// Preview and Insert act as a radio pair that decides what Enter and Paste do. The
        /// designer starts with Preview checked.
        /// </summary>
        private void insertToolStripMenuItem_Click(object sender, System.EventArgs e)
        {
            insertToolStripMenuItem.Checked = true;
            previewToolStripMenuItem.Checked = false;
        }

        private void previewToolStripMenuItem_Click(object sender, System.EventArgs e)
        {
            insertToolStripMenuItem.Checked = false;
            previewToolStripMenuItem.Checked = true;
        }

        /// <summary>
        /// Toggle read by Insertbutton_Click to hide the dialog after an insert.
        /// </summary>
        private void hideToolStripMenuItem_Click(object sender, System.EventArgs e)
        {
            hideToolStripMenuItem.Checked = !hideToolStripMenuItem.Checked;
        }

        /// <summary>
        /// Toggle read by Insertbutton_Click to empty the text box after an insert.
        /// </summary>
        private void clearTextToolStripMenuItem_Click(object sender, System.EventArgs e)
        {
            clearTextToolStripMenuItem.Checked = !clearTextToolStripMenuItem.Checked;
        }

        /// <summary>
        /// Empties the in-memory dictionary and deletes its file. File.Delete does nothing when the
        /// file is missing.
        /// </summary>
        private void clearCacheToolStripMenuItem_Click(object sender, System.EventArgs e)
        {
            dictionary = new SerializableDictionary<string, DGWSDictionaryEntry>();
            System.IO.File.Delete(dictionaryfilename);
        }

        /// <summary>
        /// Adds the current result to the custom dictionary: the resolved text, the SMILES made
        /// from the molfile, and a source/type label such as CaldaDexAPI/SMILES. On error the
        /// message is shown and the button stays enabled; on success the button is disabled. The
        /// browser, if any, refreshes either way.
        /// </summary>
        private void button1_Click_2(object sender, System.EventArgs e)
        {
            string smiles = StructureConverter.MolfileStringToSmilesString(strMolfilestring);
            string errorMessage = CALSARIX.Draw.Chemistry.IO.LandaTiaIO.AddToDictionary(strChemText, smiles, strSource + "/" + strType);
            if (!string.IsNullOrEmpty(errorMessage))
            {
                MsgBoxEx msgBoxEx = new MsgBoxEx(this, errorMessage, "Add to Dictionary failed.", System.Windows.Forms.MessageBoxButtons.OKCancel, showDisclaimer: false);
                msgBoxEx.ShowDialog(this);
            }
            else
            {
                AddToDictionaryButton.Enabled = false;
            }
            if (browser != null)
            {
                browser.RefreshEntry();
            }
        }

        /// <summary>
        /// Reloads the custom dictionary only when its file exists.
        /// </summary>
        private void loadToolStripMenuItem_Click(object sender, System.EventArgs e)
        {
            if (System.IO.File.Exists(customdictionaryfilename))
            {
                CALSARIX.Draw.Chemistry.IO.LandaTiaIO.LoadUserDictionary(customdictionaryfilename);
            }
        }

        /// <summary>
        /// Writes the custom dictionary to its file.
        /// </summary>
        private void saveToolStripMenuItem_Click(object sender, System.EventArgs e)
        {
            CALSARIX.Draw.Chemistry.IO.LandaTiaIO.SaveUserDictionary(customdictionaryfilename);
        }

        /// <summary>
        /// The browser is created once, so the VisibleChanged handler is attached only once. Each
        /// time it is shown, it is re-initialized and its Add button follows resolved.
        /// </summary>
        private void browseCustomDictionaryToolStripMenuItem_Click(object sender, System.EventArgs e)
        {
            if (browser == null)
            {
                browser = new StructureResolverCustomDictionaryBrowser(action.Editor, this);
                browser.VisibleChanged += new EventHandler(browser_VisibleChanged);
            }
            if (!browser.Visible)
            {
                browser.Init();
                browser.AddResolvedButton.Enabled = resolved;
                browser.Show(action.Editor.Integrator as System.Windows.Forms.Form);
            }
            else
            {
                browser.BringToFront();
            }
        }

        /// <summary>
        /// Keeps a single Add button active. Showing the browser disables the dialog's button, and
        /// hiding it re-enables that button when the current text is resolved.
        /// </summary>
        private void browser_VisibleChanged(object sender, System.EventArgs e)
        {
            AddToDictionaryButton.Enabled = (!browser.Visible && resolved);
        }

        /// <summary>
        /// The work runs only when disposing is true and components exists. The window leaves the
        /// clipboard chain while its handle still exists, the custom dictionary is saved, and the
        /// lookup dictionary is written through frmMain_FormClosing.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
                ChangeClipboardChain(Handle, _chainedWnd);
                _chainedWnd = IntPtr.Zero;
                CALSARIX.Draw.Chemistry.IO.LandaTiaIO.SaveUserDictionary(customdictionaryfilename);
                frmMain_FormClosing(null, null);
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Designer layout. ChemTexttextBox and PasteButton start disabled until ReadyForInput
        /// enables them. Insert, Clear and Add to Dictionary start disabled until text or a result
        /// enables them. Clicking the preview hint label runs Preview_panel_click, and Preview is
        /// the default On Enter choice.
        /// </summary>
        private void InitializeComponent()
        {
            components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager componentResourceManager = new System.ComponentModel.ComponentResourceManager(typeof(StructureResolverDialog));
            ChemTexttextBox = new System.Windows.Forms.TextBox();
            ChemTextgroupBox = new System.Windows.Forms.GroupBox();
            ClearPastepanel = new System.Windows.Forms.Panel();
            ClearButton = new System.Windows.Forms.Button();
            PasteButton = new System.Windows.Forms.Button();
            PreviewPanel = new System.Windows.Forms.Panel();
            PreviewLabel = new System.Windows.Forms.Label();
            InsertButton = new System.Windows.Forms.Button();
            PreviewgroupBox = new System.Windows.Forms.GroupBox();
            SettingsButton = new System.Windows.Forms.Button();
            contextMenuStrip = new System.Windows.Forms.ContextMenuStrip(components);
            onEnterToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            previewToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            insertToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            hideOnInsertToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            hideToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            clearTextToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            resolverSettingsToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            serviceStatusToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            browseCustomDictionaryToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            toolTip = new System.Windows.Forms.ToolTip(components);
            AddToDictionaryButton = new System.Windows.Forms.Button();
            ResolutiongroupBox = new System.Windows.Forms.GroupBox();
            TexttextBox = new System.Windows.Forms.TextBox();
            SourcetextBox = new System.Windows.Forms.TextBox();
            TypetextBox = new System.Windows.Forms.TextBox();
            label6 = new System.Windows.Forms.Label();
            label5 = new System.Windows.Forms.Label();
            label4 = new System.Windows.Forms.Label();
            groupBox1 = new System.Windows.Forms.GroupBox();
            ChemTextgroupBox.SuspendLayout();
            ClearPastepanel.SuspendLayout();
            PreviewPanel.SuspendLayout();
            PreviewgroupBox.SuspendLayout();
            contextMenuStrip.SuspendLayout();
            ResolutiongroupBox.SuspendLayout();
            groupBox1.SuspendLayout();
            SuspendLayout();
            ChemTexttextBox.Dock = System.Windows.Forms.DockStyle.Fill;
            ChemTexttextBox.Enabled = false;
            ChemTexttextBox.Location = new System.Drawing.Point(5, 18);
            ChemTexttextBox.Multiline = true;
            ChemTexttextBox.Name = "ChemTexttextBox";
            ChemTexttextBox.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
            ChemTexttextBox.Size = new System.Drawing.Size(361, 72);
            ChemTexttextBox.TabIndex = 1;
            toolTip.SetToolTip(ChemTexttextBox, "Enter the chemical text here.");
            ChemTexttextBox.TextChanged += new System.EventHandler(textBox1_TextChanged);
            ChemTexttextBox.KeyDown += new System.Windows.Forms.KeyEventHandler(textBox1_KeyDown);
            ChemTextgroupBox.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
            ChemTextgroupBox.Controls.Add(ChemTexttextBox);
            ChemTextgroupBox.Controls.Add(ClearPastepanel);
            ChemTextgroupBox.Location = new System.Drawing.Point(7, 4);
            ChemTextgroupBox.Name = "ChemTextgroupBox";
            ChemTextgroupBox.Padding = new System.Windows.Forms.Padding(5, 5, 5, 5);
            ChemTextgroupBox.Size = new System.Drawing.Size(413, 95);
            ChemTextgroupBox.TabIndex = 3;
            ChemTextgroupBox.TabStop = false;
            ChemTextgroupBox.Text = "Chemical Text";
            ClearPastepanel.Controls.Add(ClearButton);
            ClearPastepanel.Controls.Add(PasteButton);
            ClearPastepanel.Dock = System.Windows.Forms.DockStyle.Right;
            ClearPastepanel.Location = new System.Drawing.Point(366, 18);
            ClearPastepanel.Name = "ClearPastepanel";
            ClearPastepanel.Size = new System.Drawing.Size(42, 72);
            ClearPastepanel.TabIndex = 2;
            ClearButton.Enabled = false;
            ClearButton.Image = (System.Drawing.Image)componentResourceManager.GetObject("ClearButton.Image");
            ClearButton.Location = new System.Drawing.Point(6, 37);
            ClearButton.Name = "ClearButton";
            ClearButton.Size = new System.Drawing.Size(32, 32);
            ClearButton.TabIndex = 2;
            toolTip.SetToolTip(ClearButton, "Clear");
            ClearButton.UseVisualStyleBackColor = true;
            ClearButton.Click += new System.EventHandler(Clearbutton_Click);
            PasteButton.Enabled = false;
            PasteButton.Image = (System.Drawing.Image)componentResourceManager.GetObject("PasteButton.Image");
            PasteButton.Location = new System.Drawing.Point(6, 3);
            PasteButton.Name = "PasteButton";
            PasteButton.Size = new System.Drawing.Size(32, 32);
            PasteButton.TabIndex = 3;
            toolTip.SetToolTip(PasteButton, "Paste and Resolve");
            PasteButton.UseVisualStyleBackColor = true;
            PasteButton.Click += new System.EventHandler(Pastebutton_Click);
            PreviewPanel.BackColor = System.Drawing.Color.White;
            PreviewPanel.Controls.Add(PreviewLabel);
            PreviewPanel.Location = new System.Drawing.Point(5, 18);
            PreviewPanel.Name = "PreviewPanel";
            PreviewPanel.Size = new System.Drawing.Size(400, 300);
            PreviewPanel.TabIndex = 9;
            PreviewLabel.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
            PreviewLabel.AutoSize = true;
            PreviewLabel.Cursor = System.Windows.Forms.Cursors.Hand;
            PreviewLabel.Location = new System.Drawing.Point(148, 141);
            PreviewLabel.Name = "PreviewLabel";
            PreviewLabel.Size = new System.Drawing.Size(109, 13);
            PreviewLabel.TabIndex = 0;
            PreviewLabel.Text = "Click Here to Preview";
            PreviewLabel.Visible = false;
            PreviewLabel.Click += new System.EventHandler(Preview_panel_click);
            InsertButton.Enabled = false;
            InsertButton.Location = new System.Drawing.Point(6, 71);
            InsertButton.Name = "InsertButton";
            InsertButton.Size = new System.Drawing.Size(113, 23);
            InsertButton.TabIndex = 5;
            InsertButton.Text = "Insert Structure";
            toolTip.SetToolTip(InsertButton, "Insert Structure");
            InsertButton.UseVisualStyleBackColor = true;
            InsertButton.Click += new System.EventHandler(Insertbutton_Click);
            PreviewgroupBox.Anchor = System.Windows.Forms.AnchorStyles.Top;
            PreviewgroupBox.Controls.Add(PreviewPanel);
            PreviewgroupBox.Location = new System.Drawing.Point(7, 100);
            PreviewgroupBox.Name = "PreviewgroupBox";
            PreviewgroupBox.Padding = new System.Windows.Forms.Padding(5, 5, 5, 5);
            PreviewgroupBox.Size = new System.Drawing.Size(412, 325);
            PreviewgroupBox.TabIndex = 12;
            PreviewgroupBox.TabStop = false;
            PreviewgroupBox.Text = "Preview";
            SettingsButton.ContextMenuStrip = contextMenuStrip;
            SettingsButton.Location = new System.Drawing.Point(6, 41);
            SettingsButton.Name = "SettingsButton";
            SettingsButton.Size = new System.Drawing.Size(113, 23);
            SettingsButton.TabIndex = 4;
            SettingsButton.Text = "Settings";
            toolTip.SetToolTip(SettingsButton, "Resolver Settings");
            SettingsButton.UseVisualStyleBackColor = true;
            SettingsButton.Click += new System.EventHandler(button1_Click_1);
            contextMenuStrip.Items.AddRange(new System.Windows.Forms.ToolStripItem[5] { onEnterToolStripMenuItem, hideOnInsertToolStripMenuItem, resolverSettingsToolStripMenuItem, serviceStatusToolStripMenuItem, browseCustomDictionaryToolStripMenuItem });
            contextMenuStrip.Name = "contextMenuStrip1";
            contextMenuStrip.Size = new System.Drawing.Size(215, 114);
            onEnterToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[2] { previewToolStripMenuItem, insertToolStripMenuItem });
            onEnterToolStripMenuItem.Name = "onEnterToolStripMenuItem";
            onEnterToolStripMenuItem.Size = new System.Drawing.Size(214, 22);
            onEnterToolStripMenuItem.Text = "On &Enter";
            previewToolStripMenuItem.Checked = true;
            previewToolStripMenuItem.CheckState = System.Windows.Forms.CheckState.Checked;
            previewToolStripMenuItem.Name = "previewToolStripMenuItem";
            previewToolStripMenuItem.Size = new System.Drawing.Size(115, 22);
            previewToolStripMenuItem.Text = "&Preview";
            previewToolStripMenuItem.Click += new System.EventHandler(previewToolStripMenuItem_Click);
            insertToolStripMenuItem.Name = "insertToolStripMenuItem";
            insertToolStripMenuItem.Size = new System.Drawing.Size(115, 22);
            insertToolStripMenuItem.Text = "&Insert";
            insertToolStripMenuItem.Click += new System.EventHandler(insertToolStripMenuItem_Click);
            hideOnInsertToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[2] { hideToolStripMenuItem, clearTextToolStripMenuItem });
            hideOnInsertToolStripMenuItem.Name = "hideOnInsertToolStripMenuItem";
            hideOnInsertToolStripMenuItem.Size = new System.Drawing.Size(214, 22);
            hideOnInsertToolStripMenuItem.Text = "On &Insert";
            hideToolStripMenuItem.Name = "hideToolStripMenuItem";
            hideToolStripMenuItem.Size = new System.Drawing.Size(136, 22);
            hideToolStripMenuItem.Text = "&Hide Dialog";
            hideToolStripMenuItem.Click += new System.EventHandler(hideToolStripMenuItem_Click);
            clearTextToolStripMenuItem.Name = "clearTextToolStripMenuItem";
            clearTextToolStripMenuItem.Size = new System.Drawing.Size(136, 22);
            clearTextToolStripMenuItem.Text = "&Clear Text";
            clearTextToolStripMenuItem.Click += new System.EventHandler(clearTextToolStripMenuItem_Click);
            resolverSettingsToolStripMenuItem.Name = "resolverSettingsToolStripMenuItem";
            resolverSettingsToolStripMenuItem.Size = new System.Drawing.Size(214, 22);
            resolverSettingsToolStripMenuItem.Text = "&Resolver Settings";
            resolverSettingsToolStripMenuItem.Click += new System.EventHandler(resolverSettingsToolStripMenuItem_Click);
            serviceStatusToolStripMenuItem.Name = "serviceStatusToolStripMenuItem";
            serviceStatusToolStripMenuItem.Size = new System.Drawing.Size(214, 22);
            serviceStatusToolStripMenuItem.Text = "&Service Status";
            serviceStatusToolStripMenuItem.Click += new System.EventHandler(serviceStatusToolStripMenuItem_Click);
            browseCustomDictionaryToolStripMenuItem.Name = "browseCustomDictionaryToolStripMenuItem";
            browseCustomDictionaryToolStripMenuItem.Size = new System.Drawing.Size(214, 22);
            browseCustomDictionaryToolStripMenuItem.Text = "Browse Custom Dictionary";
            browseCustomDictionaryToolStripMenuItem.Click += new System.EventHandler(browseCustomDictionaryToolStripMenuItem_Click);
            AddToDictionaryButton.Enabled = false;
            AddToDictionaryButton.Location = new System.Drawing.Point(6, 12);
            AddToDictionaryButton.Name = "AddToDictionaryButton";
            AddToDictionaryButton.Size = new System.Drawing.Size(113, 23);
            AddToDictionaryButton.TabIndex = 16;
            AddToDictionaryButton.Text = "Add to Dictionary";
            toolTip.SetToolTip(AddToDictionaryButton, "Add structure to Custom Dictionary");
            AddToDictionaryButton.UseVisualStyleBackColor = true;
            AddToDictionaryButton.Click += new System.EventHandler(button1_Click_2);
            ResolutiongroupBox.Controls.Add(TexttextBox);
            ResolutiongroupBox.Controls.Add(SourcetextBox);
            ResolutiongroupBox.Controls.Add(TypetextBox);
            ResolutiongroupBox.Controls.Add(label6);
            ResolutiongroupBox.Controls.Add(label5);
            ResolutiongroupBox.Controls.Add(label4);
            ResolutiongroupBox.Location = new System.Drawing.Point(7, 430);
            ResolutiongroupBox.Name = "ResolutiongroupBox";
            ResolutiongroupBox.Size = new System.Drawing.Size(280, 102);
            ResolutiongroupBox.TabIndex = 15;
            ResolutiongroupBox.TabStop = false;
            ResolutiongroupBox.Text = "Resolution";
            TexttextBox.Location = new System.Drawing.Point(49, 14);
            TexttextBox.Name = "TexttextBox";
            TexttextBox.ReadOnly = true;
            TexttextBox.Size = new System.Drawing.Size(225, 20);
            TexttextBox.TabIndex = 5;
            TexttextBox.TabStop = false;
            SourcetextBox.Location = new System.Drawing.Point(49, 43);
            SourcetextBox.Name = "SourcetextBox";
            SourcetextBox.ReadOnly = true;
            SourcetextBox.Size = new System.Drawing.Size(225, 20);
            SourcetextBox.TabIndex = 4;
            SourcetextBox.TabStop = false;
            TypetextBox.Location = new System.Drawing.Point(49, 73);
            TypetextBox.Name = "TypetextBox";
            TypetextBox.ReadOnly = true;
            TypetextBox.Size = new System.Drawing.Size(225, 20);
            TypetextBox.TabIndex = 3;
            TypetextBox.TabStop = false;
            label6.AutoSize = true;
            label6.Location = new System.Drawing.Point(5, 76);
            label6.Name = "label6";
            label6.Size = new System.Drawing.Size(31, 13);
            label6.TabIndex = 2;
            label6.Text = "Type";
            label5.AutoSize = true;
            label5.Location = new System.Drawing.Point(5, 46);
            label5.Name = "label5";
            label5.Size = new System.Drawing.Size(41, 13);
            label5.TabIndex = 1;
            label5.Text = "Source";
            label4.AutoSize = true;
            label4.Location = new System.Drawing.Point(3, 17);
            label4.Name = "label4";
            label4.Size = new System.Drawing.Size(28, 13);
            label4.TabIndex = 0;
            label4.Text = "Text";
            groupBox1.Controls.Add(AddToDictionaryButton);
            groupBox1.Controls.Add(SettingsButton);
            groupBox1.Controls.Add(InsertButton);
            groupBox1.Location = new System.Drawing.Point(293, 430);
            groupBox1.Name = "groupBox1";
            groupBox1.Size = new System.Drawing.Size(127, 102);
            groupBox1.TabIndex = 1;
            groupBox1.TabStop = false;
            base.AutoScaleDimensions = new System.Drawing.SizeF(6f, 13f);
            base.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            base.ClientSize = new System.Drawing.Size(424, 542);
            Controls.Add(groupBox1);
            Controls.Add(PreviewgroupBox);
            Controls.Add(ChemTextgroupBox);
            Controls.Add(ResolutiongroupBox);
            base.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
            base.MaximizeBox = false;
            base.MinimizeBox = false;
            base.Name = "StructureResolverDialog";
            base.ShowIcon = false;
            base.ShowInTaskbar = false;
            base.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            Text = "Structure Resolver";
            ChemTextgroupBox.ResumeLayout(false);
            ChemTextgroupBox.PerformLayout();
            ClearPastepanel.ResumeLayout(false);
            PreviewPanel.ResumeLayout(false);
            PreviewPanel.PerformLayout();
            PreviewgroupBox.ResumeLayout(false);
            contextMenuStrip.ResumeLayout(false);
            ResolutiongroupBox.ResumeLayout(false);
            ResolutiongroupBox.PerformLayout();
            groupBox1.ResumeLayout(false);
            ResumeLayout(false);
        }
}
