/*
 * Builds the sequence-mode side panel: a toolbar of sequence editing buttons above three tabs
 * (Protein, DNA, RNA), each holding an accordion of abbreviation tool strips. On load, each tab's
 * Tag is filled with a list of toolbar types taken from the static toolbar widget, then extended
 * with types read from the central library dictionary file. UpdateContents clears all three
 * accordions and rebuilds only the selected tab, keeping the strips from the editor's toolbar list
 * whose MolType is in that tab's list. The NeedRefresh flag, the editor's LibraryNamesUpdated flag
 * and the one- or three-letter mode decide which strips are reloaded and how their labels read.
 * Button handlers switch the sequence tool's mode, and the display-mode combo rewrites sequence
 * unit names and abbreviation sgroup texts in the molecule.
 */
#region Using directives

using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using System.Xml;
using CALSARIX.Draw.Chemistry;
using CALSARIX.Draw.Gui;
using CALSARIX.Draw.Modules;
using CALSARIX.Draw.Modules.Editor;
using CALSARIX.Draw.Modules.Editor.Actions.PipelinePilot;
using CALSARIX.Draw.Modules.Editor.Dialogs;
using CALSARIX.Draw.Modules.Editor.Tools;
using CALSARIX.Draw.Nodes;
using CALSARIX.Draw.Rendering;
using CALSARIX.Draw.Utils.Abbreviations;
using CALSARIX.Draw.Modules.Editor.Dialogs.SDFUtility;

#endregion

namespace CALSARIX.Draw.Editor.Gui
{
    /// <summary>
    /// The static members are shared by every instance: the toolbar widget and the central library
    /// dictionary are read by whichever instance loads next, while each instance keeps its own
    /// editor, tab lists and display mode.
    /// </summary>
    public class SequenceModeEx : UserControl
    {
        #region Variables

        /// <summary>
        /// Editor that supplies preferences, the molecule, the renderer and the sequence tool to
        /// every handler; it is set once in the constructor.
        /// </summary>
        private EditorModule _Editor;
        /// <summary>
        /// Guard that stays true only while the view switch handler writes ShowSequenceView, so
        /// that prefs_PropertiesChangedEvent, if raised during that write, does not resync the
        /// button and rebuild the contents.
        /// </summary>
        private bool _IsSequenceViewSwitchCheckStateChanging;
        /// <summary>
        /// Source of the per-tab toolbar types; when it is null at load, SetResidueTypes is skipped
        /// and the tab Tags are left as this control found them.
        /// </summary>
        public static Widget SeqToolBarInfoWidget = null;

        /// <summary>
        /// Holds central library toolbar types keyed by the three sequence constants below. It is
        /// filled from XML only while empty, and UpdateCentralLibraryResidueTypes clears it after
        /// merging, so each batch of entries is handed to the tab lists once.
        /// </summary>
        public static SerializableDictionary<string, List<string>> CentralLibToolbarTypes =
            new SerializableDictionary<string, List<string>>();

        /// <summary>
        /// These strings must equal both the widget "name" attributes matched in SetResidueTypes
        /// and the dictionary keys matched in UpdateCentralLibraryResidueTypes.
        /// </summary>
        public const string AMINOACIDSEQUENCES = "Amino Acid Sequences";
        public const string DNASEQUENCES = "DNA Sequences";
        public const string RNASEQUENCES = "RNA Sequences";

        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.Panel _ContainerPanel;
        private System.Windows.Forms.TabControl _MainTabControl;
        private System.Windows.Forms.ToolStrip _MainToolStrip;
        private System.Windows.Forms.ToolStripButton _SequenceViewSwitchButton;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator1;
        private System.Windows.Forms.ToolStripButton _CreateChainButton;
        private System.Windows.Forms.ToolStripButton _EditChainButton;
        private System.Windows.Forms.ToolStripButton _CustomModificationBrowserButton;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator2;
        private System.Windows.Forms.ToolStripComboBox _DisplayModeComboBox;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator3;
        private System.Windows.Forms.ToolStripButton _SequenceTemplateManagerButton;
        /// <summary>
        /// Each tab page's Tag holds a List&lt;string&gt; of toolbar MolTypes that decides which
        /// abbreviation strips appear on that tab.
        /// </summary>
        private System.Windows.Forms.TabPage _DNATabPage;
        private CALSARIX.Draw.Gui.Accordion _DNAAccordian;
        private System.Windows.Forms.TabPage _RNATabPage;
        private CALSARIX.Draw.Gui.Accordion _RNAAccordion;
        private System.Windows.Forms.TabPage _ProteinsTabPage;
        private CALSARIX.Draw.Gui.Accordion _ProteinsAccordion;
        private System.Windows.Forms.ToolStripButton _CreateBondButton;

        #endregion

        #region Constructor
        /// <summary>
        /// Constructor for this control
        /// </summary>
        public SequenceModeEx(EditorModule editor)
        {
            // Stored before InitializeComponent so the designer-wired handlers can reach the
            // editor.
            _Editor = editor;
            InitializeComponent();
        }
        #endregion

        #region Event Handlers
        /// <summary>
        /// Code to execute when this object is loaded
        /// Current set to display sequence mode UI
        /// </summary>
        /// <param name="sender">The object which calls this event</param>
        /// <param name="e">The Event Parameter</param>
        private void SequenceModeEx_Load(object sender, EventArgs e)
        {
            // Sets the three tab Tag lists from the widget; this must happen before any call that
            // casts a Tag to a list and appends to it.
            if (SeqToolBarInfoWidget != null)
            {
                SetResidueTypes();
            }
            // Runs after SetResidueTypes, so the central library types can be appended to lists
            // that already exist.
            PopulateCentralLibraryToolbarTypes();
            Dock = DockStyle.Fill;
            // Changing Checked raises CheckStateChanged only when the value differs, which writes
            // the preference back and refreshes the renderer.
            _SequenceViewSwitchButton.Checked = _Editor.prefs.ShowSequenceView;
            // Moving from no selection to index 0 raises SelectedIndexChanged, so the display-mode
            // handler runs and puts the panel in one-letter mode unless the editor has no tabs.
            _DisplayModeComboBox.SelectedIndex = 0;
            // Later preference edits, for example from a preferences tab, reach
            // prefs_PropertiesChangedEvent so the view switch stays in sync.
            _Editor.Renderer.prefs.PropertiesChangedEvent += prefs_PropertiesChangedEvent;
        }

        /// <summary>
        /// Code to execute when this object is loaded, with settings that are dependent on saved user information
        /// </summary>
        public void PopulateCentralLibraryToolbarTypes()
        {
            // Reads the file only when the centralized library is enabled, the dictionary is empty
            // and the dictionary file exists.
            if (_Editor.prefs.SupportCentralizedLibrary && CentralLibToolbarTypes.Count == 0 && System.IO.File.Exists(DownloadTemplatesHelper.CustomDictionaryFilename))
            {
                try
                {
                    // The reader is opened on the file path, and XmlResolver is set to null so no
                    // external resources named in the XML are resolved.
                    XmlTextReader cdr = new XmlTextReader(DownloadTemplatesHelper.CustomDictionaryFilename);
                    cdr.XmlResolver = null;
                    // A fresh dictionary replaces the static one before ReadXml fills it from the
                    // "dictionary" element.
                    CentralLibToolbarTypes = new SerializableDictionary<string, List<string>>();
                    CentralLibToolbarTypes.ReadXml(cdr, "dictionary");
                    cdr.Close();
                    cdr = null;

                    // Add the central library Toolbars
                    if (CentralLibToolbarTypes.Count > 0)
                    {                        
                        (_Editor.GetTool(Type.GetType("CALSARIX.Draw.Modules.Editor.Tools.SequenceEditorTool")) as SequenceEditorTool).AddCentralLibraryToolbars();
                        // Merges the new types into the tab lists after the toolbars are added;
                        // this also empties the dictionary.
                        UpdateCentralLibraryResidueTypes();
                    }                    
                }
                catch
                {
                    // Any exception thrown by the read, the tool lookup or the merge ends here
                    // with an information box, so the panel keeps loading without the central
                    // library toolbars.
                    MessageBox.Show("An error occured while setting up the central library toolbars", "Central Library set-up", MessageBoxButtons.OK, MessageBoxIcon.Information);
                }
            }
        }

        /// <summary>
        /// Event Handler for dealing with changes to the preferences
        /// </summary>
        /// <param name="sender">The object which calls this event</param>
        /// <param name="e">The Event Parameter</param>
        private void prefs_PropertiesChangedEvent(object sender, EventArgs e)
        {
            // if MSV was ON, it may have been turned Off in the preferences tab.
            // Resynch the button with the Preference settings
            if (!_IsSequenceViewSwitchCheckStateChanging)
            {
                // Brings the button back in line with the preference, then rebuilds the selected
                // tab without forcing a full reload.
                _SequenceViewSwitchButton.Checked = _Editor.prefs.ShowSequenceView;
                UpdateContents(false);
            }
        }

        /// <summary>
        /// Event to apply when clicking on the Main Tab Control
        /// </summary>
        /// <param name="sender">The object which calls this event</param>
        /// <param name="e">The Event Parameter</param>
        private void _MainTabControl_TabIndexChanged(object sender, EventArgs e)
        {
            // Only the Protein tab enables the one/three-letter combo. A tab whose Text matches
            // none of the cases leaves the combo as it was.
            switch (_MainTabControl.SelectedTab.Text)
            {
                case "Protein":
                    _DisplayModeComboBox.Enabled = true;
                    break;
                case "DNA":
                    _DisplayModeComboBox.Enabled = false;
                    break;
                case "RNA":
                    _DisplayModeComboBox.Enabled = false;
                    break;
            }

            // The editor now shares the selected tab's list instance, and the sequence tool's
            // folder and standard abbreviations are refreshed from it before the accordion is
            // rebuilt.
            _Editor.SequenceTabTagList = _MainTabControl.SelectedTab.Tag as List<string>;
            _Editor.SequenceEditorToolInstance.UpdateFolder();
            _Editor.SequenceEditorToolInstance.UpdateStandardAbbreviations();

            UpdateContents(false);
        }

        /// <summary>
        /// Event handler for opening the sequence template manager
        /// </summary>
        /// <param name="sender">The object which calls this event</param>
        /// <param name="e">The Event Parameter</param>
        private void _SequenceTemplateManagerButton_Click(object sender, EventArgs e)
        {
            // The template manager is created and shown once, then reused; when it already exists
            // this handler does not show it again.
            if (_Editor.SequenceEditorToolInstance.EditTemplateManagerEx == null)
            {
                _Editor.SequenceEditorToolInstance.EditTemplateManagerEx = new SequenceTemplateManagerEx(_Editor.Integrator as Form, "Sequence Template Manager", _Editor, _Editor.SequenceEditorToolInstance);
                _Editor.SequenceEditorToolInstance.EditTemplateManagerEx.Show();
            }

            // Init Data
            _Editor.SequenceEditorToolInstance.Init();
            // Forces every non-HELM-AA strip on the selected tab to be reloaded on this rebuild.
            NeedRefresh = true;
            UpdateContents(false);
        }

        /// <summary>
        /// Event Handler for switching to create chain mode
        /// </summary>
        /// <param name="sender">The object which calls this event</param>
        /// <param name="e">The Event Parameter</param>
        private void _CreateChainButton_Click(object sender, EventArgs e)
        {
            // Create chain, edit chain and crosslink act as one exclusive group. With
            // CheckOnClick, Checked already holds the new state when Click runs, so the other two
            // are cleared first.
            _EditChainButton.Checked = false;
            _CreateBondButton.Checked = false;

            if (_CreateChainButton.Checked)
            {
                // The chain tool is initialized before the tool type switches to CHAIN, so chain
                // information is current when chain mode starts.
                _Editor.SequenceEditorToolInstance.sequenceChainTool.Init(); // init chains info
                _Editor.SequenceEditorToolInstance.ToolType = SequenceEditorTool.SequenceToolTypeEnum.CHAIN;
            }
            else
            {
                // at the end, make it switch to Sequence mode
                _Editor.SequenceEditorToolInstance.ToolType = SequenceEditorTool.SequenceToolTypeEnum.SEQUENCE;
                // Unchecking the button returns the sequence tool to plain SEQUENCE mode.
                _Editor.SequenceEditorToolInstance.Init(); // redundant with tooltype, but no evil
            }
        }

        /// <summary>
        /// Event Handler for switching to edit chain mode
        /// </summary>
        /// <param name="sender">The object which calls this event</param>
        /// <param name="e">The Event Parameter</param>
        private void _EditChainButton_Click(object sender, EventArgs e)
        {
            // Same exclusive behaviour as create chain; here checking the button selects CHAINEDIT
            // mode.
            _CreateChainButton.Checked = false;
            _CreateBondButton.Checked = false;

            if (_EditChainButton.Checked)
            {
                _Editor.SequenceEditorToolInstance.sequenceChainTool.Init(); // init chains info
                _Editor.SequenceEditorToolInstance.ToolType = SequenceEditorTool.SequenceToolTypeEnum.CHAINEDIT;
            }
            else
            {
                // at the end, make it switch to Sequence mode
                _Editor.SequenceEditorToolInstance.ToolType = SequenceEditorTool.SequenceToolTypeEnum.SEQUENCE;
                // Unchecking edit chain likewise falls back to SEQUENCE mode.
                _Editor.SequenceEditorToolInstance.Init(); // redundant with tooltype, but no evil
            }
        }

        /// <summary>
        /// Event Handler for opening the custom modification browser
        /// </summary>
        /// <param name="sender">The object which calls this event</param>
        /// <param name="e">The Event Parameter</param>
        private void _CustomModificationBrowserButton_Click(object sender, EventArgs e)
        {
            // The tool is looked up by type here, and if the editor has no such tool the click
            // does nothing.
            SequenceEditorTool sequenceEditorTool = _Editor.GetTool(typeof(SequenceEditorTool)) as SequenceEditorTool;
            if (sequenceEditorTool != null)
            {
                sequenceEditorTool.OpenCustomModBrowser();
            }
        }

        /// <summary>
        /// Event Handler for turning on/off sequence view
        /// </summary>
        /// <param name="sender">The object which calls this event</param>
        /// <param name="e">The Event Parameter</param>
        private void _SequenceViewSwitchButton_CheckStateChanged(object sender, EventArgs e)
        {
            // The flag brackets only the preference write, so a properties-changed event raised by
            // it is ignored.
            _IsSequenceViewSwitchCheckStateChanging = true;
            _Editor.prefs.ShowSequenceView = _SequenceViewSwitchButton.Checked;
            _IsSequenceViewSwitchCheckStateChanging = false;

            // make sure we actually have matching abbreviations before we try to switch to text mode
            if (_Editor.prefs.ShowSequenceView)
            {
                // Abbreviations are checked only when the view is being turned on.
                _Editor.CheckAbbreviationsAreValid();
            }

            // If we have already two sgroup on the molecule, and that we switch back to structure view
            // we need to refresh the indexes otherwise both abbreviations  will have the same index
            // RNA / DNA indexes and peptide SGroup Ids need to be refreshed here,
            // because the preferences boolean value is changed just above...
            // keep in mind that this can be called through the "Preferences" tab ...
            if (_Editor.Molecule != null
                && _Editor.GetSequenceToolIfActive() != null && _Editor.prefs.ShowSequenceView
                || (_Editor.Molecule != null && _Editor.Molecule.HasSequence() && _Editor.prefs.ShowSequenceView))
            {
                // The condition above reads as (molecule and active sequence tool and view on) or
                // (molecule with a sequence and view on), because && binds tighter than ||. When
                // it holds, every atom number is reset to 0 and atom numbers are hidden on the
                // canvas.
                if (_Editor.Molecule.Atoms != null)
                {
                    for (int i = 0; i < _Editor.Molecule.Atoms.Count; i++)
                    {
                        Atom atom = (Atom)_Editor.Molecule.Atoms[i];
                        atom.Number = 0;
                        atom.DisplayNumber = false;
                    }

                    _Editor.DrawingPanel.RendererCanvas.DisplayAtomNumber = false;
                }
            }

            // this is needed, because at this stage, even though the widget is showing, the sequence is not displayed, or not correctly
            if (_Editor.Renderer != null)
            {
                // Redraws so the sequence view shows correctly right after the switch.
                _Editor.Renderer.Refresh();
            }

            // The icon and tooltip follow the new check state and offer the opposite action.
            if (_SequenceViewSwitchButton.Checked)
            {
                _SequenceViewSwitchButton.Image = Properties.Resources.success;
                _SequenceViewSwitchButton.ToolTipText = "Turn Sequence View OFF";
            }
            else
            {
                _SequenceViewSwitchButton.Image = Properties.Resources.power_icon;
                _SequenceViewSwitchButton.ToolTipText = "Turn Sequence View ON";
            }
        }
        /// <summary>
        /// Event Handler for enabling the creation of crosslinks
        /// </summary>
        /// <param name="sender">The object which calls this event</param>
        /// <param name="e">The Event Parameter</param>
        private void _CreateBondButton_Click(object sender, EventArgs e)
        {
            // Clears the chain buttons and returns to SEQUENCE mode; the crosslink button's own
            // check state is not read here.
            _CreateChainButton.Checked = false;
            _EditChainButton.Checked = false;
            _Editor.SequenceEditorToolInstance.ToolType = SequenceEditorTool.SequenceToolTypeEnum.SEQUENCE;
        }

        /// <summary>
        /// Event Handler for switching sequence view between 1 letter and 3 letter display
        /// </summary>
        /// <param name="sender">The object which calls this event</param>
        /// <param name="e">The Event Parameter</param>
        private void _DisplayModeComboBox_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Return early if we do not have any tabs defined
            if (!_Editor.HasTabs)
            {
                // With no tabs the mode is left unchanged, including IsThreeLetterMode.
                return;
            }

            // return early if we are set to 3-letter and we select 3-letter
            if (IsThreeLetterMode && _DisplayModeComboBox.SelectedIndex == 1)
            {
                // Only a repeated three-letter choice is skipped; choosing one-letter while
                // already in one-letter still walks the molecule again.
                return;
            }

            switch (_DisplayModeComboBox.SelectedIndex)
            {
                case 0:
                    // Index 0 is "1-Letter Display" and index 1 is "3-Letter Display", matching
                    // the item order set in InitializeComponent.
                    _Editor.IsThreeLetterDisplay = IsThreeLetterMode = false;
                    break;
                case 1:
                    _Editor.IsThreeLetterDisplay = IsThreeLetterMode = true;
                    break;
            }

            // Update Sequence Abbreviation SuperGroups
            ArrayList seqArray = _Editor.Molecule.GetChildrenOfType(Sequence.OTYPE);
            // For each sequence unit whose related abbreviation has attachment-point children, the
            // abbreviation is found again by display name and superatom class, and the unit's Name
            // becomes the three-letter DisplayName or the one-letter name.
            if (seqArray != null)
            {
                foreach (Sequence i in seqArray)
                {
                    foreach (SequenceUnit p in i.SequenceList)
                    {
                        // Check for the unknown sequence abbreviation. It appears to have the same
                        // SuprAtomClass as regular nucleotides, but only the unknown abbreviation
                        // will have an AttachmentPointSgroup Child
                        if (p != null && p.RelatedAbbrev != null && p.RelatedAbbrev.GetChildrenOfType(AttachmentPointSgroup.OTYPE) != null)
                        {
                            Abbreviation ab = Sgroup.GetAbbreviationWithDisplayName(p.RelatedAbbrev.DisplayName,
                                p.RelatedAbbrev.SuperatomClass, true, _Editor.Molecule);
                            if (ab != null)
                            {
                                p.Name = IsThreeLetterMode ? ab.DisplayName : ab.GetOneLetterDisplayName();
                            }
                        }
                    }
                }
            }

            // Update Residue FragmentStereos and Sgroups
            ArrayList fragChildren = _Editor.Renderer.Molecule.GetChildrenOfType(FragmentStereo.OTYPE);
            // Fragments are reached through their FragmentStereo children, so a fragment with
            // several of them is visited more than once. That is harmless because
            // SetThreeLetterDisplay does nothing when an sgroup already has the requested mode.
            if (fragChildren != null)
            {
                foreach (FragmentStereo fragStereo in fragChildren)
                {
                    Fragment fragment = fragStereo.GetParent(Fragment.OTYPE) as Fragment;
                    if (fragment != null && fragment.HasSequence() && fragment.Sgroups != null)
                    {
                        foreach (Sgroup sgroup in fragment.Sgroups)
                        {
                            if (sgroup != null && sgroup.IsSequenceAbbreviation()) SetThreeLetterDisplay(sgroup, IsThreeLetterMode);
                        }
                    }
                }
            }

            // Forces the strips to reload so their buttons use the new letter mode, then redraws
            // the molecule.
            NeedRefresh = true;
            UpdateContents(false);
            _Editor.Renderer.Refresh();
        }
        /// <summary>
        /// Current letter mode, false (one-letter) by default. DisplayAbbreviationToolBar and
        /// DisplayFolder read it when they build strips.
        /// </summary>
        private bool IsThreeLetterMode { get; set; }
        #endregion

        /// <summary>
        /// Value to set if we need to refresh the toolbars
        /// </summary>
        private bool NeedRefresh { get; set; }

        /// <summary>
        /// Method for refreshing the accordion to show the changes to the current document
        /// </summary>
        /// <param name="needfullrefresh">Boolean flag to force an entire refresh of the toolbar folders</param>
        /// <returns>Nothing</returns>
        public void UpdateContents(bool needfullrefresh = false)
        {
            // The finally block restores the default cursor even if the rebuild throws.
            try
            {
                // Passing true only sets NeedRefresh; passing false never clears it, so a pending
                // refresh requested elsewhere still runs.
                if (needfullrefresh) NeedRefresh = true;
                Cursor = Cursors.WaitCursor;

                // Clear the Accordion
                _ProteinsAccordion.Controls.Clear();
                _DNAAccordian.Controls.Clear();
                _RNAAccordion.Controls.Clear();
                // Processes pending window messages so the emptied accordions repaint before the
                // rebuild; other queued events can also run at this point.
                System.Windows.Forms.Application.DoEvents();

                // Only the selected tab is rebuilt; the other accordions stay empty until their
                // tab is chosen, since tab changes call UpdateContents again.
                DisplayAbbreviationToolBar(_MainTabControl.SelectedTab);

                // Scroll 0 on open
                _ProteinsAccordion.AutoScroll = true;
                // Scrolls the Protein accordion back to the top whichever tab is selected.
                _ProteinsAccordion.VerticalScroll.Value = 0;
                _ProteinsAccordion.AutoScrollPosition = new Point(0, 0);
                // Resyncs the view switch; if the value differs, its CheckStateChanged handler
                // runs.
                _SequenceViewSwitchButton.Checked = _Editor.prefs.ShowSequenceView;
            }
            finally
            {
                Cursor = Cursors.Default;
            }
        }

        #region Private Methods
        /// <summary>
        /// Method to set 3 letter display mode, Replace DisplayName and DisplayOneLetterName
        /// </summary>
        /// <param name="sgroup">The sgroup to act on</param>
        /// <param name="threeLetterValue">Boolean flag determining display mode</param>
        private void SetThreeLetterDisplay(Sgroup sgroup, bool threeLetterValue)
        {
            // Does nothing when standard abbreviations are unavailable, when sgroup is null or
            // when the sgroup is already in the requested mode.
            if (Sgroup.StandardAbbreviations != null)
            {
                if (sgroup != null)
                {
                    if (threeLetterValue != sgroup.ThreeLetterDisplay)
                    {
                        //StandardAbbreviations contains both display names and copy of them ThreeLetter Display
                        var abbrev = sgroup.ThreeLetterDisplay ? Sgroup.GetAbbreviationWithDisplayName(sgroup.Text, sgroup.SuperatomClass, true, sgroup.Molecule) : Sgroup.GetAbbreviationWithOneLetterDisplayName(sgroup.Text, sgroup.SuperatomClass, true, sgroup.Molecule);
                        // The lookup above matches the sgroup's current text: a display name when
                        // it is in three-letter mode, a one-letter name otherwise.
                        if (abbrev != null)
                        {
                            // An empty or null replacement leaves the sgroup unchanged.
                            string s = threeLetterValue ? abbrev.DisplayName : abbrev.GetOneLetterDisplayName();
                            if (s != null && s.Length > 0)
                            {
                                // This handles all the positioning info
                                sgroup.RepositionStructureOnTextChange(s.Length - sgroup.Text.Length,
                                                                       _Editor.Renderer.Preferences.
                                                                           LabelHeight);
                                // Repositioning uses the length change against the old text, so it
                                // must run before Text is replaced; for example, switching a
                                // one-letter label of length 1 to a three-letter label of length 3
                                // passes 3 - 1 = 2.
                                sgroup.Text = s;
                                sgroup.ThreeLetterDisplay = threeLetterValue;
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Method from setting residue types that AbbreviationToolStrips respond to
        /// </summary>
        /// <returns>Nothing</returns>
        private void SetResidueTypes()
        {
            // Each toolbar button widget whose "name" equals one of the three constants sets that
            // tab's list from its comma-separated "toolbarType". For example, "X,Y" gives
            // ["X","Y"]; Split does not trim spaces, and a later widget with the same name
            // replaces the earlier list.
            ArrayList sequenceArray = SeqToolBarInfoWidget.GetChildrenOfType(XMLControls.SEQUENCEEDITORTOOLBUTTON);
            if (sequenceArray != null)
            {
                Widget residue;
                string residueName;
                string toolbarType;
                foreach (var item in sequenceArray)
                {
                    residue = (Widget)item;
                    residueName = residue.GetAttributeValue("name");
                    toolbarType = residue.GetAttributeValue("toolbarType");
                    switch (residueName)
                    {
                        case AMINOACIDSEQUENCES:
                            // The Protein list is also handed to the editor as its
                            // SequenceTabTagList, as the same list instance.
                            _ProteinsTabPage.Tag = _Editor.SequenceTabTagList = toolbarType.Split(',').ToList();
                            break;
                        case DNASEQUENCES:
                            _DNATabPage.Tag = toolbarType.Split(',').ToList();
                            break;
                        case RNASEQUENCES:
                            _RNATabPage.Tag = toolbarType.Split(',').ToList();
                            break;
                    }
                }
                // Appends any central library types already loaded to the new lists.
                UpdateCentralLibraryResidueTypes();
            }
        }

        /// <summary>
        /// Method from setting central library residue types that AbbreviationToolStrips respond to
        /// </summary>
        /// <returns>Nothing</returns>
        public void UpdateCentralLibraryResidueTypes()
        {
            // Each known key appends its types to the matching tab list and unknown keys are
            // ignored; clearing afterwards stops the same entries from being appended again on a
            // later call.
            if (CentralLibToolbarTypes.Count > 0)
            {                
                foreach (var key in CentralLibToolbarTypes.Keys)
                {                    
                    switch (key)
                    {
                        case AMINOACIDSEQUENCES:
                            (_ProteinsTabPage.Tag as List<string>).AddRange(CentralLibToolbarTypes[key]);
                            break;
                        case DNASEQUENCES:
                            (_DNATabPage.Tag as List<string>).AddRange(CentralLibToolbarTypes[key]);
                            break;
                        case RNASEQUENCES:
                            (_RNATabPage.Tag as List<string>).AddRange(CentralLibToolbarTypes[key]);
                            break;
                    }
                }
                CentralLibToolbarTypes.Clear();
            }
        }

        /// <summary>
        /// Method from setting the toolbar files based on the labelFolderFormat.XML file
        /// </summary>
        /// <returns>A boolean flag which determines if any toolbars are to be shown</returns>
        private bool DisplayAbbreviationToolBar(TabPage TargetTab)
        {
            // Return early if there is not renderer
            if (_Editor.Renderer == null)
            {
                return false;
            }

            // Returns false when there is no renderer or no toolbar list, and true after
            // processing a non-empty list.
            var sb = _Editor.AbbrevationToolbarList;
            if (sb != null && sb.Count > 0)
            {
                var tg = _Editor.TemplGroupSelector;
                var tagList = TargetTab.Tag as List<string>;
                foreach (AbbreviationToolStrip ats in sb)
                {
                    // The strip's MolType must appear in this tab's type list; the Tag must
                    // therefore already hold a List<string>.
                    if (tagList.Contains(ats.Group.MolType))
                    {
                        // Every strip on the tab gets the current letter mode before it is loaded
                        // or reloaded.
                        ats.AbbreviationGroup.ForceThreeLetter = IsThreeLetterMode;
                        // A strip is reloaded when a refresh is pending, except HELM-AA strips, or
                        // when library names changed and the MolType contains "-HUB".
                        if ((NeedRefresh && !ats.Group.MolType.Equals("HELM-AA")) ||
                            _Editor.LibraryNamesUpdated && ats.Group.MolType.Contains("-HUB"))
                        {
                            ats.Items.Clear();
                            var seqnode = tg.AddToTemplateStore(ats.AbbreviationGroup);
                            DisplayFolder(seqnode, ats);
                        }

                        // Empty strips are filled on demand: HELM-AA only when HELM monomers are
                        // shown, "-HUB" strips only with centralized library support, and every
                        // other MolType always.
                        if (ats.Items.Count <= 0 && tg != null)
                        {
                            // Add nodes to folders
                            if (ats.Group.MolType.Equals("HELM-AA"))
                            {
                                if (_Editor.prefs.DisplayHELMMonomers)
                                {
                                    var seqnode = tg.AddToTemplateStore(ats.AbbreviationGroup);
                                    DisplayFolder(seqnode, ats);
                                }
                            }
                            else if (ats.Group.MolType.Contains("-HUB"))
                            {
                                if (_Editor.prefs.SupportCentralizedLibrary)
                                {
                                    TreeNode seqnode = tg.AddToTemplateStore(ats.AbbreviationGroup);
                                    DisplayFolder(seqnode, ats);
                                }
                            }
                            else if (!ats.Group.MolType.Equals("HELM-AA"))
                            {
                                var seqnode = tg.AddToTemplateStore(ats.AbbreviationGroup);
                                DisplayFolder(seqnode, ats);
                            }
                        }

                        // Strips that are still empty after loading are not shown or added.
                        if (ats.Items.Count < 1) continue;

                        // HELM-AA and "-HUB" strips are shown or hidden by the same preferences as
                        // above; hidden strips skip the accordion.
                        if (ats.Group.MolType.Equals("HELM-AA"))
                        {
                            if (_Editor.prefs.DisplayHELMMonomers)
                            {
                                ats.Show();
                            }
                            else
                            {
                                ats.Hide();
                                continue;
                            }
                        }
                        else if (ats.Group.MolType.Contains("-HUB"))
                        {
                            if (_Editor.prefs.SupportCentralizedLibrary)
                            {
                                ats.Show();
                            }
                            else
                            {
                                ats.Hide();
                                continue;
                            }
                        }
                        else
                        {
                            ats.Show();
                        }

                        // The strip goes into the accordion that matches the tab's Text, which
                        // must be one of the three designer tab titles.
                        switch (TargetTab.Text)
                        {
                            case "Protein":
                                AddListToProteinsTab(ats);
                                break;
                            case "DNA":
                                AddListToDNATab(ats);
                                break;
                            case "RNA":
                                AddListToRNATab(ats);
                                break;
                        }
                    }
                    else
                    {
                        // Reload central library toolbars whose library names were updated
                        if (_Editor.LibraryNamesUpdated && ats.Group.MolType.Contains("-HUB"))
                        {
                            // "-HUB" strips that belong to other tabs are still reloaded when
                            // library names change, so they are current when their tab is shown.
                            ats.Items.Clear();
                            TreeNode seqnode = tg.AddToTemplateStore(ats.AbbreviationGroup);
                            DisplayFolder(seqnode, ats);
                        }
                    }
                }

                // Both flags are cleared once per pass, so a requested refresh and a library-name
                // update each affect a single rebuild.
                NeedRefresh = false;
                if (_Editor.LibraryNamesUpdated)
                {
                    _Editor.LibraryNamesUpdated = false;
                }
            }
            else
            {
                return false;
            }

            return true;
        }

        private void AddListToRNATab(AbbreviationToolStrip ats)
        {
            // Wraps the strip in a filling panel 5 pixels taller than the strip and adds it to the
            // RNA accordion under the abbreviation group's name; the DNA and Protein versions
            // below differ only in accordion and label.
            var p = new Panel {Dock = DockStyle.Fill, Height = ats.Height + 5};
            p.TabStop = true;
            p.Controls.Add(ats);
            _RNAAccordion.Add(p, ats.AbbreviationGroup.Name, "RNA", 0d, true);
        }

        private void AddListToDNATab(AbbreviationToolStrip ats)
        {
            var p = new Panel {Dock = DockStyle.Fill, Height = ats.Height + 5};
            p.TabStop = true;
            p.Controls.Add(ats);
            _DNAAccordian.Add(p, ats.AbbreviationGroup.Name, "DNA", 0d, true);
        }

        private void AddListToProteinsTab(AbbreviationToolStrip ats)
        {
            var p = new Panel {Dock = DockStyle.Fill, Height = ats.Height + 5};
            p.TabStop = true;
            p.Controls.Add(ats);
            _ProteinsAccordion.Add(p, ats.AbbreviationGroup.Name, "Protein", 0d, true);
        }

        /// <summary>
        /// Populate a toolbar with the actions\itms that were read from the file
        /// </summary>
        /// <param name="node">Treenode which represents the folders previously loaded</param>
       /// <param name="toolStrip">Particular AbbreviationToolStrip to display</param>
        private void DisplayFolder(TreeNode node, AbbreviationToolStrip toolStrip)
        {
            // A null folder node leaves the strip unchanged.
            if (node == null)
            {
                return;
            }

            // The node's Tag is expected to be an ArrayList of PathListViewItem, and each item's
            // own Tag an ArrayList whose third entry is the Abbreviation.
            if (node.Tag != null && node.Tag is ArrayList)
            {
                foreach (PathListViewItem pl in node.Tag as ArrayList)
                {
                    Abbreviation abbr = null;
                    if (pl.Tag != null && pl.Tag is ArrayList && ((ArrayList)pl.Tag).Count > 2)
                    {
                        abbr = (pl.Tag as ArrayList)[2] as Abbreviation;
                    }

                    // Query-only abbreviations get no button. The folder counts as default when
                    // its lowercased text starts with "default".
                    if (abbr != null && !abbr.IsQueryOnly)
                    {
                        _Editor.TemplGroupSelector.AddTemplateButton(pl, _Editor.TemplGroupSelector.Handler,
                                                                     node.Text.ToLower().StartsWith("default"), true,
                                                                     toolStrip, abbr, IsThreeLetterMode);
                    }
                }

                // include a panel to expand the size of the abbreviation tool bar
                // when it is empty, or short and not already ending with a panel
                if (toolStrip.Items.Count <= 0 || ((node.Tag as ArrayList).Count <= 5 && !toolStrip.Group.Sequence && !(toolStrip.Items[toolStrip.Items.Count - 1] is PanelItem)))
                {
                    // A padding item is added when the strip is empty, or when the folder has at
                    // most five entries, the group is not a sequence group and the strip does not
                    // already end with a PanelItem. The empty check comes first, so the last-item
                    // lookup never runs on an empty strip.
                    var p = new PanelItem();
                    toolStrip.Items.Add(p);
                    toolStrip.DrawActionsButton = false;
                }
            }
        }
        #endregion

        /// <summary>
        /// Disposes the designer components before the base control.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Designer layout. It also wires the event handlers used above; the tab texts "Protein",
        /// "DNA" and "RNA" and the combo item order are matched by the switch statements in the
        /// handlers, and the view switch starts checked.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(SequenceModeEx));
            this._ContainerPanel = new System.Windows.Forms.Panel();
            this._MainTabControl = new System.Windows.Forms.TabControl();
            this._ProteinsTabPage = new System.Windows.Forms.TabPage();
            this._ProteinsAccordion = new CALSARIX.Draw.Gui.Accordion();
            this._DNATabPage = new System.Windows.Forms.TabPage();
            this._DNAAccordian = new CALSARIX.Draw.Gui.Accordion();
            this._RNATabPage = new System.Windows.Forms.TabPage();
            this._RNAAccordion = new CALSARIX.Draw.Gui.Accordion();
            this._MainToolStrip = new System.Windows.Forms.ToolStrip();
            this._SequenceViewSwitchButton = new System.Windows.Forms.ToolStripButton();
            this.toolStripSeparator1 = new System.Windows.Forms.ToolStripSeparator();
            this._CreateBondButton = new System.Windows.Forms.ToolStripButton();
            this._CreateChainButton = new System.Windows.Forms.ToolStripButton();
            this._EditChainButton = new System.Windows.Forms.ToolStripButton();
            this._CustomModificationBrowserButton = new System.Windows.Forms.ToolStripButton();
            this.toolStripSeparator2 = new System.Windows.Forms.ToolStripSeparator();
            this._DisplayModeComboBox = new System.Windows.Forms.ToolStripComboBox();
            this.toolStripSeparator3 = new System.Windows.Forms.ToolStripSeparator();
            this._SequenceTemplateManagerButton = new System.Windows.Forms.ToolStripButton();
            this._ContainerPanel.SuspendLayout();
            this._MainTabControl.SuspendLayout();
            this._ProteinsTabPage.SuspendLayout();
            this._DNATabPage.SuspendLayout();
            this._RNATabPage.SuspendLayout();
            this._MainToolStrip.SuspendLayout();
            this.SuspendLayout();
            // 
            // _ContainerPanel
            // 
            this._ContainerPanel.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this._ContainerPanel.Controls.Add(this._MainTabControl);
            this._ContainerPanel.Controls.Add(this._MainToolStrip);
            this._ContainerPanel.Dock = System.Windows.Forms.DockStyle.Fill;
            this._ContainerPanel.Location = new System.Drawing.Point(0, 0);
            this._ContainerPanel.Name = "_ContainerPanel";
            this._ContainerPanel.Size = new System.Drawing.Size(336, 560);
            this._ContainerPanel.TabIndex = 0;
            // 
            // _MainTabControl
            // 
            this._MainTabControl.Alignment = System.Windows.Forms.TabAlignment.Bottom;
            this._MainTabControl.Controls.Add(this._ProteinsTabPage);
            this._MainTabControl.Controls.Add(this._DNATabPage);
            this._MainTabControl.Controls.Add(this._RNATabPage);
            this._MainTabControl.Dock = System.Windows.Forms.DockStyle.Fill;
            this._MainTabControl.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this._MainTabControl.Location = new System.Drawing.Point(0, 31);
            this._MainTabControl.Multiline = true;
            this._MainTabControl.Name = "_MainTabControl";
            this._MainTabControl.SelectedIndex = 0;
            this._MainTabControl.Size = new System.Drawing.Size(334, 527);
            this._MainTabControl.TabIndex = 2;
            this._MainTabControl.SelectedIndexChanged += new System.EventHandler(this._MainTabControl_TabIndexChanged);
            // 
            // _ProteinsTabPage
            // 
            this._ProteinsTabPage.BackColor = System.Drawing.SystemColors.Control;
            this._ProteinsTabPage.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this._ProteinsTabPage.Controls.Add(this._ProteinsAccordion);
            this._ProteinsTabPage.Location = new System.Drawing.Point(4, 4);
            this._ProteinsTabPage.Name = "_ProteinsTabPage";
            this._ProteinsTabPage.Size = new System.Drawing.Size(326, 499);
            this._ProteinsTabPage.TabIndex = 4;
            this._ProteinsTabPage.Text = "Protein";
            // 
            // _ProteinsAccordion
            // 
            this._ProteinsAccordion.AddResizeBars = false;
            this._ProteinsAccordion.AllowMouseResize = true;
            this._ProteinsAccordion.AnimateCloseEffect = CALSARIX.Draw.Gui.AnimateWindowFlags.Hide | CALSARIX.Draw.Gui.AnimateWindowFlags.Slide | CALSARIX.Draw.Gui.AnimateWindowFlags.VerticalNegative;
            this._ProteinsAccordion.AnimateCloseMillis = 300;
            this._ProteinsAccordion.AnimateOpenEffect = CALSARIX.Draw.Gui.AnimateWindowFlags.Show | CALSARIX.Draw.Gui.AnimateWindowFlags.Slide | CALSARIX.Draw.Gui.AnimateWindowFlags.VerticalPositive;
            this._ProteinsAccordion.AnimateOpenMillis = 300;
            this._ProteinsAccordion.AutoFixDockStyle = true;
            this._ProteinsAccordion.AutoScroll = true;
            this._ProteinsAccordion.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this._ProteinsAccordion.BackColor = System.Drawing.SystemColors.Control;
            this._ProteinsAccordion.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this._ProteinsAccordion.CheckBoxFactory = null;
            this._ProteinsAccordion.CheckBoxMargin = new System.Nullable<System.Windows.Forms.Padding>(new System.Windows.Forms.Padding(0));
            this._ProteinsAccordion.ContentBackColor = null;
            this._ProteinsAccordion.ContentMargin = null;
            this._ProteinsAccordion.ContentPadding = new System.Nullable<System.Windows.Forms.Padding>(new System.Windows.Forms.Padding(5));
            this._ProteinsAccordion.ControlBackColor = null;
            this._ProteinsAccordion.ControlMinimumHeightIsItsPreferredHeight = true;
            this._ProteinsAccordion.ControlMinimumWidthIsItsPreferredWidth = true;
            this._ProteinsAccordion.Dock = System.Windows.Forms.DockStyle.Fill;
            this._ProteinsAccordion.DownArrow = null;
            this._ProteinsAccordion.FillHeight = false;
            this._ProteinsAccordion.FillLastOpened = false;
            this._ProteinsAccordion.FillModeGrowOnly = false;
            this._ProteinsAccordion.FillResetOnCollapse = false;
            this._ProteinsAccordion.FillWidth = true;
            this._ProteinsAccordion.GrabCursor = System.Windows.Forms.Cursors.SizeNS;
            this._ProteinsAccordion.GrabRequiresPositiveFillWeight = true;
            this._ProteinsAccordion.GrabWidth = 6;
            this._ProteinsAccordion.GrowAndShrink = true;
            this._ProteinsAccordion.Insets = new System.Windows.Forms.Padding(0);
            this._ProteinsAccordion.Location = new System.Drawing.Point(0, 0);
            this._ProteinsAccordion.Name = "_ProteinsAccordion";
            this._ProteinsAccordion.OpenOnAdd = false;
            this._ProteinsAccordion.OpenOneOnly = false;
            this._ProteinsAccordion.ResizeBarFactory = null;
            this._ProteinsAccordion.ResizeBarsAlign = 0.5;
            this._ProteinsAccordion.ResizeBarsArrowKeyDelta = 10;
            this._ProteinsAccordion.ResizeBarsFadeInMillis = 800;
            this._ProteinsAccordion.ResizeBarsFadeOutMillis = 800;
            this._ProteinsAccordion.ResizeBarsFadeProximity = 24;
            this._ProteinsAccordion.ResizeBarsFill = 1D;
            this._ProteinsAccordion.ResizeBarsKeepFocusAfterMouseDrag = false;
            this._ProteinsAccordion.ResizeBarsKeepFocusIfControlOutOfView = true;
            this._ProteinsAccordion.ResizeBarsKeepFocusOnClick = true;
            this._ProteinsAccordion.ResizeBarsMargin = null;
            this._ProteinsAccordion.ResizeBarsMinimumLength = 50;
            this._ProteinsAccordion.ResizeBarsStayInViewOnArrowKey = true;
            this._ProteinsAccordion.ResizeBarsStayInViewOnMouseDrag = true;
            this._ProteinsAccordion.ResizeBarsStayVisibleIfFocused = true;
            this._ProteinsAccordion.ResizeBarsTabStop = true;
            this._ProteinsAccordion.ShowPartiallyVisibleResizeBars = false;
            this._ProteinsAccordion.ShowToolMenu = true;
            this._ProteinsAccordion.ShowToolMenuOnHoverWhenClosed = false;
            this._ProteinsAccordion.ShowToolMenuOnRightClick = true;
            this._ProteinsAccordion.ShowToolMenuRequiresPositiveFillWeight = false;
            this._ProteinsAccordion.Size = new System.Drawing.Size(324, 497);
            this._ProteinsAccordion.TabIndex = 3;
            this._ProteinsAccordion.UpArrow = null;
            // 
            // _DNATabPage
            // 
            this._DNATabPage.BackColor = System.Drawing.SystemColors.Control;
            this._DNATabPage.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this._DNATabPage.Controls.Add(this._DNAAccordian);
            this._DNATabPage.Location = new System.Drawing.Point(4, 4);
            this._DNATabPage.Name = "_DNATabPage";
            this._DNATabPage.Size = new System.Drawing.Size(326, 499);
            this._DNATabPage.TabIndex = 2;
            this._DNATabPage.Text = "DNA";
            // 
            // _DNAAccordian
            // 
            this._DNAAccordian.AddResizeBars = false;
            this._DNAAccordian.AllowMouseResize = true;
            this._DNAAccordian.AnimateCloseEffect = CALSARIX.Draw.Gui.AnimateWindowFlags.Hide | CALSARIX.Draw.Gui.AnimateWindowFlags.Slide | CALSARIX.Draw.Gui.AnimateWindowFlags.VerticalNegative;
            this._DNAAccordian.AnimateCloseMillis = 300;
            this._DNAAccordian.AnimateOpenEffect = CALSARIX.Draw.Gui.AnimateWindowFlags.Show | CALSARIX.Draw.Gui.AnimateWindowFlags.Slide | CALSARIX.Draw.Gui.AnimateWindowFlags.VerticalPositive;
            this._DNAAccordian.AnimateOpenMillis = 300;
            this._DNAAccordian.AutoFixDockStyle = true;
            this._DNAAccordian.AutoScroll = true;
            this._DNAAccordian.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this._DNAAccordian.BackColor = System.Drawing.SystemColors.Control;
            this._DNAAccordian.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this._DNAAccordian.CheckBoxFactory = null;
            this._DNAAccordian.CheckBoxMargin = new System.Nullable<System.Windows.Forms.Padding>(new System.Windows.Forms.Padding(0));
            this._DNAAccordian.ContentBackColor = null;
            this._DNAAccordian.ContentMargin = null;
            this._DNAAccordian.ContentPadding = new System.Nullable<System.Windows.Forms.Padding>(new System.Windows.Forms.Padding(5));
            this._DNAAccordian.ControlBackColor = null;
            this._DNAAccordian.ControlMinimumHeightIsItsPreferredHeight = true;
            this._DNAAccordian.ControlMinimumWidthIsItsPreferredWidth = true;
            this._DNAAccordian.Dock = System.Windows.Forms.DockStyle.Fill;
            this._DNAAccordian.DownArrow = null;
            this._DNAAccordian.FillHeight = true;
            this._DNAAccordian.FillLastOpened = false;
            this._DNAAccordian.FillModeGrowOnly = false;
            this._DNAAccordian.FillResetOnCollapse = false;
            this._DNAAccordian.FillWidth = true;
            this._DNAAccordian.GrabCursor = System.Windows.Forms.Cursors.SizeNS;
            this._DNAAccordian.GrabRequiresPositiveFillWeight = true;
            this._DNAAccordian.GrabWidth = 6;
            this._DNAAccordian.GrowAndShrink = true;
            this._DNAAccordian.Insets = new System.Windows.Forms.Padding(0);
            this._DNAAccordian.Location = new System.Drawing.Point(0, 0);
            this._DNAAccordian.Name = "_DNAAccordian";
            this._DNAAccordian.OpenOnAdd = false;
            this._DNAAccordian.OpenOneOnly = false;
            this._DNAAccordian.ResizeBarFactory = null;
            this._DNAAccordian.ResizeBarsAlign = 0.5;
            this._DNAAccordian.ResizeBarsArrowKeyDelta = 10;
            this._DNAAccordian.ResizeBarsFadeInMillis = 800;
            this._DNAAccordian.ResizeBarsFadeOutMillis = 800;
            this._DNAAccordian.ResizeBarsFadeProximity = 24;
            this._DNAAccordian.ResizeBarsFill = 1D;
            this._DNAAccordian.ResizeBarsKeepFocusAfterMouseDrag = false;
            this._DNAAccordian.ResizeBarsKeepFocusIfControlOutOfView = true;
            this._DNAAccordian.ResizeBarsKeepFocusOnClick = true;
            this._DNAAccordian.ResizeBarsMargin = null;
            this._DNAAccordian.ResizeBarsMinimumLength = 50;
            this._DNAAccordian.ResizeBarsStayInViewOnArrowKey = true;
            this._DNAAccordian.ResizeBarsStayInViewOnMouseDrag = true;
            this._DNAAccordian.ResizeBarsStayVisibleIfFocused = true;
            this._DNAAccordian.ResizeBarsTabStop = true;
            this._DNAAccordian.ShowPartiallyVisibleResizeBars = false;
            this._DNAAccordian.ShowToolMenu = true;
            this._DNAAccordian.ShowToolMenuOnHoverWhenClosed = false;
            this._DNAAccordian.ShowToolMenuOnRightClick = true;
            this._DNAAccordian.ShowToolMenuRequiresPositiveFillWeight = false;
            this._DNAAccordian.Size = new System.Drawing.Size(324, 497);
            this._DNAAccordian.TabIndex = 1;
            this._DNAAccordian.UpArrow = null;
            // 
            // _RNATabPage
            // 
            this._RNATabPage.BackColor = System.Drawing.SystemColors.Control;
            this._RNATabPage.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this._RNATabPage.Controls.Add(this._RNAAccordion);
            this._RNATabPage.Location = new System.Drawing.Point(4, 4);
            this._RNATabPage.Name = "_RNATabPage";
            this._RNATabPage.Size = new System.Drawing.Size(326, 499);
            this._RNATabPage.TabIndex = 3;
            this._RNATabPage.Text = "RNA";
            // 
            // _RNAAccordion
            // 
            this._RNAAccordion.AddResizeBars = false;
            this._RNAAccordion.AllowMouseResize = true;
            this._RNAAccordion.AnimateCloseEffect = CALSARIX.Draw.Gui.AnimateWindowFlags.Hide | CALSARIX.Draw.Gui.AnimateWindowFlags.Slide | CALSARIX.Draw.Gui.AnimateWindowFlags.VerticalNegative;
            this._RNAAccordion.AnimateCloseMillis = 300;
            this._RNAAccordion.AnimateOpenEffect = CALSARIX.Draw.Gui.AnimateWindowFlags.Show | CALSARIX.Draw.Gui.AnimateWindowFlags.Slide | CALSARIX.Draw.Gui.AnimateWindowFlags.VerticalPositive;
            this._RNAAccordion.AnimateOpenMillis = 300;
            this._RNAAccordion.AutoFixDockStyle = true;
            this._RNAAccordion.AutoScroll = true;
            this._RNAAccordion.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this._RNAAccordion.BackColor = System.Drawing.SystemColors.Control;
            this._RNAAccordion.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this._RNAAccordion.CheckBoxFactory = null;
            this._RNAAccordion.CheckBoxMargin = new System.Nullable<System.Windows.Forms.Padding>(new System.Windows.Forms.Padding(0));
            this._RNAAccordion.ContentBackColor = null;
            this._RNAAccordion.ContentMargin = null;
            this._RNAAccordion.ContentPadding = new System.Nullable<System.Windows.Forms.Padding>(new System.Windows.Forms.Padding(5));
            this._RNAAccordion.ControlBackColor = null;
            this._RNAAccordion.ControlMinimumHeightIsItsPreferredHeight = true;
            this._RNAAccordion.ControlMinimumWidthIsItsPreferredWidth = true;
            this._RNAAccordion.Dock = System.Windows.Forms.DockStyle.Fill;
            this._RNAAccordion.DownArrow = null;
            this._RNAAccordion.FillHeight = true;
            this._RNAAccordion.FillLastOpened = false;
            this._RNAAccordion.FillModeGrowOnly = false;
            this._RNAAccordion.FillResetOnCollapse = false;
            this._RNAAccordion.FillWidth = true;
            this._RNAAccordion.GrabCursor = System.Windows.Forms.Cursors.SizeNS;
            this._RNAAccordion.GrabRequiresPositiveFillWeight = true;
            this._RNAAccordion.GrabWidth = 6;
            this._RNAAccordion.GrowAndShrink = true;
            this._RNAAccordion.Insets = new System.Windows.Forms.Padding(0);
            this._RNAAccordion.Location = new System.Drawing.Point(0, 0);
            this._RNAAccordion.Name = "_RNAAccordion";
            this._RNAAccordion.OpenOnAdd = false;
            this._RNAAccordion.OpenOneOnly = false;
            this._RNAAccordion.ResizeBarFactory = null;
            this._RNAAccordion.ResizeBarsAlign = 0.5;
            this._RNAAccordion.ResizeBarsArrowKeyDelta = 10;
            this._RNAAccordion.ResizeBarsFadeInMillis = 800;
            this._RNAAccordion.ResizeBarsFadeOutMillis = 800;
            this._RNAAccordion.ResizeBarsFadeProximity = 24;
            this._RNAAccordion.ResizeBarsFill = 1D;
            this._RNAAccordion.ResizeBarsKeepFocusAfterMouseDrag = false;
            this._RNAAccordion.ResizeBarsKeepFocusIfControlOutOfView = true;
            this._RNAAccordion.ResizeBarsKeepFocusOnClick = true;
            this._RNAAccordion.ResizeBarsMargin = null;
            this._RNAAccordion.ResizeBarsMinimumLength = 50;
            this._RNAAccordion.ResizeBarsStayInViewOnArrowKey = true;
            this._RNAAccordion.ResizeBarsStayInViewOnMouseDrag = true;
            this._RNAAccordion.ResizeBarsStayVisibleIfFocused = true;
            this._RNAAccordion.ResizeBarsTabStop = true;
            this._RNAAccordion.ShowPartiallyVisibleResizeBars = false;
            this._RNAAccordion.ShowToolMenu = true;
            this._RNAAccordion.ShowToolMenuOnHoverWhenClosed = false;
            this._RNAAccordion.ShowToolMenuOnRightClick = true;
            this._RNAAccordion.ShowToolMenuRequiresPositiveFillWeight = false;
            this._RNAAccordion.Size = new System.Drawing.Size(324, 497);
            this._RNAAccordion.TabIndex = 1;
            this._RNAAccordion.UpArrow = null;
            // 
            // _MainToolStrip
            // 
            this._MainToolStrip.AutoSize = false;
            this._MainToolStrip.GripStyle = System.Windows.Forms.ToolStripGripStyle.Hidden;
            this._MainToolStrip.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this._SequenceViewSwitchButton,
            this.toolStripSeparator1,
            this._CreateBondButton,
            this._CreateChainButton,
            this._EditChainButton,
            this._CustomModificationBrowserButton,
            this.toolStripSeparator2,
            this._DisplayModeComboBox,
            this.toolStripSeparator3,
            this._SequenceTemplateManagerButton});
            this._MainToolStrip.Location = new System.Drawing.Point(0, 0);
            this._MainToolStrip.Name = "_MainToolStrip";
            this._MainToolStrip.RenderMode = System.Windows.Forms.ToolStripRenderMode.System;
            this._MainToolStrip.Size = new System.Drawing.Size(334, 31);
            this._MainToolStrip.TabIndex = 3;
            this._MainToolStrip.Text = "_MainToolStrip";
            // 
            // _SequenceViewSwitchButton
            // 
            this._SequenceViewSwitchButton.Checked = true;
            this._SequenceViewSwitchButton.CheckOnClick = true;
            this._SequenceViewSwitchButton.CheckState = System.Windows.Forms.CheckState.Checked;
            this._SequenceViewSwitchButton.Image = global::CALSARIX.Draw.Editor.Properties.Resources.success;
            this._SequenceViewSwitchButton.Name = "_SequenceViewSwitchButton";
            this._SequenceViewSwitchButton.Size = new System.Drawing.Size(106, 28);
            this._SequenceViewSwitchButton.Text = "Sequence View";
            this._SequenceViewSwitchButton.ToolTipText = "Turn Structure View ON";
            this._SequenceViewSwitchButton.CheckStateChanged += new System.EventHandler(this._SequenceViewSwitchButton_CheckStateChanged);
            // 
            // toolStripSeparator1
            // 
            this.toolStripSeparator1.Name = "toolStripSeparator1";
            this.toolStripSeparator1.Size = new System.Drawing.Size(6, 31);
            // 
            // _CreateBondButton
            // 
            this._CreateBondButton.CheckOnClick = true;
            this._CreateBondButton.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this._CreateBondButton.Image = global::CALSARIX.Draw.Editor.Properties.Resources.CrossBond;
            this._CreateBondButton.Name = "_CreateBondButton";
            this._CreateBondButton.Size = new System.Drawing.Size(23, 28);
            this._CreateBondButton.Text = "Create Crosslink";
            this._CreateBondButton.ToolTipText = "Create Crosslink";
            this._CreateBondButton.Click += new System.EventHandler(this._CreateBondButton_Click);
            // 
            // _CreateChainButton
            // 
            this._CreateChainButton.CheckOnClick = true;
            this._CreateChainButton.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this._CreateChainButton.Image = ((System.Drawing.Image)(resources.GetObject("_CreateChainButton.Image")));
            this._CreateChainButton.Name = "_CreateChainButton";
            this._CreateChainButton.Size = new System.Drawing.Size(23, 28);
            this._CreateChainButton.Text = "Create Chain";
            this._CreateChainButton.Click += new System.EventHandler(this._CreateChainButton_Click);
            // 
            // _EditChainButton
            // 
            this._EditChainButton.CheckOnClick = true;
            this._EditChainButton.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this._EditChainButton.Image = ((System.Drawing.Image)(resources.GetObject("_EditChainButton.Image")));
            this._EditChainButton.Name = "_EditChainButton";
            this._EditChainButton.Size = new System.Drawing.Size(23, 28);
            this._EditChainButton.Text = "Edit Chain";
            this._EditChainButton.Click += new System.EventHandler(this._EditChainButton_Click);
            // 
            // _CustomModificationBrowserButton
            // 
            this._CustomModificationBrowserButton.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this._CustomModificationBrowserButton.Image = global::CALSARIX.Draw.Editor.Properties.Resources.CusModEdit;
            this._CustomModificationBrowserButton.Name = "_CustomModificationBrowserButton";
            this._CustomModificationBrowserButton.Size = new System.Drawing.Size(23, 28);
            this._CustomModificationBrowserButton.Text = "Custom Modification Browser";
            this._CustomModificationBrowserButton.Click += new System.EventHandler(this._CustomModificationBrowserButton_Click);
            // 
            // toolStripSeparator2
            // 
            this.toolStripSeparator2.Name = "toolStripSeparator2";
            this.toolStripSeparator2.Size = new System.Drawing.Size(6, 31);
            // 
            // _DisplayModeComboBox
            // 
            this._DisplayModeComboBox.AutoSize = false;
            this._DisplayModeComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this._DisplayModeComboBox.DropDownWidth = 85;
            this._DisplayModeComboBox.FlatStyle = System.Windows.Forms.FlatStyle.Standard;
            this._DisplayModeComboBox.Items.AddRange(new object[] {
            "1-Letter Display",
            "3-Letter Display"});
            this._DisplayModeComboBox.Name = "_DisplayModeComboBox";
            this._DisplayModeComboBox.Size = new System.Drawing.Size(92, 23);
            this._DisplayModeComboBox.SelectedIndexChanged += new System.EventHandler(this._DisplayModeComboBox_SelectedIndexChanged);
            // 
            // toolStripSeparator3
            // 
            this.toolStripSeparator3.Name = "toolStripSeparator3";
            this.toolStripSeparator3.Size = new System.Drawing.Size(6, 31);
            // 
            // _SequenceTemplateManagerButton
            // 
            this._SequenceTemplateManagerButton.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this._SequenceTemplateManagerButton.Image = global::CALSARIX.Draw.Editor.Properties.Resources.SeqTempManag;
            this._SequenceTemplateManagerButton.ImageTransparentColor = System.Drawing.Color.White;
            this._SequenceTemplateManagerButton.Name = "_SequenceTemplateManagerButton";
            this._SequenceTemplateManagerButton.Size = new System.Drawing.Size(23, 20);
            this._SequenceTemplateManagerButton.Text = "toolStripButton4";
            this._SequenceTemplateManagerButton.ToolTipText = "Sequence Template Manager";
            this._SequenceTemplateManagerButton.Click += new System.EventHandler(this._SequenceTemplateManagerButton_Click);
            // 
            // SequenceModeEx
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.Controls.Add(this._ContainerPanel);
            this.Name = "SequenceModeEx";
            this.Size = new System.Drawing.Size(336, 560);
            this.Load += new System.EventHandler(this.SequenceModeEx_Load);
            this._ContainerPanel.ResumeLayout(false);
            this._MainTabControl.ResumeLayout(false);
            this._ProteinsTabPage.ResumeLayout(false);
            this._DNATabPage.ResumeLayout(false);
            this._RNATabPage.ResumeLayout(false);
            this._MainToolStrip.ResumeLayout(false);
            this._MainToolStrip.PerformLayout();
            this.ResumeLayout(false);

        }


    }
}
