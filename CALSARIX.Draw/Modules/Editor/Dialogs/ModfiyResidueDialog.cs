/*
 * Lets the user replace the base, sugar and/or phosphate part of one nucleotide residue in the
 * editor with templates from the standard abbreviation definitions. On load it gathers templates
 * into three dictionaries keyed by display name and fills the base list at once; the sugar and
 * phosphate lists are filled on first visit to their tab. LoadPreview shows the residue's current
 * parts in three renderers and stores each part's display name in the renderer's ToolTipText,
 * which ValidateTemplateSelections later compares against the chosen templates. Preview and Apply
 * both chain ModifyMonolithicNucleotide over base, sugar, then phosphate; only Apply writes the
 * result back into the editor, inside an undo block. All methods that expand abbreviations share
 * one lazily fetched expand tool.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

using CALSARIX.Draw.Chemistry;
using CALSARIX.Draw.Chemistry.IO;
using CALSARIX.Draw.Modules.Editor.Tools;
using CALSARIX.Draw.Renderer;
using CALSARIX.Draw.Utils;
using CALSARIX.Draw.Utils.Abbreviations;
using CALSARIX.Draw.Nodes;
using CALSARIX.Draw.HeadlessRenderer;
using System.Runtime.InteropServices;

namespace CALSARIX.Draw.Modules.Editor.Dialogs
{
    /// <summary>
    /// This Dialog class is to modify single residue of an RNA or DNA structure
    /// </summary>
    public partial class ModfiyResidueDialog : Form
    {
        #region class level variables
        /// <summary>
        /// Sugar display names that FillTemplateList leaves out of the sugar dictionary; base and
        /// phosphate templates are never filtered by this list.
        /// </summary>
        private List<string> _ExcludedSugarTemplates = new List<string> { "12ddR", "3FAM", "3SS6", "am12", "am6" };
        /// <summary>
        /// Keyed by DisplayName, so one entry per name; these dictionaries stay null if Load finds
        /// no template definitions.
        /// </summary>
        private Dictionary<string, Abbreviation> _SugarTemplateList; 
        private Dictionary<string, Abbreviation> _BaseTemplateList; 
        private Dictionary<string, Abbreviation> _PhosphateTemplateList;
        /// <summary>
        /// The residue being edited; LoadPreview, Preview and Apply all read it, and only
        /// _NextResidueButton_Click replaces it.
        /// </summary>
        private SequenceUnit _SelectedSequenceUnit;
        /// <summary>
        /// Supplies the molfile export of the residue, the expand tool, preferences, the undo
        /// blocks and the target molecule.
        /// </summary>
        private EditorModule _Editor;

        /// <summary>
        /// Draws the list-view thumbnails; one instance is reused for every image.
        /// </summary>
        private readonly HeadlessRenderer.HeadlessRenderer _HeadlessRenderer = new HeadlessRenderer.HeadlessRenderer();
        
        #endregion class level variables

        /// <summary>
        /// Both fields are set before InitializeComponent, and the Load handler reads the unit's
        /// Name, so a null unit fails at load when templates exist.
        /// </summary>
        public ModfiyResidueDialog(EditorModule editor, SequenceUnit unit)
        {
            _Editor = editor;
            _SelectedSequenceUnit = unit;
            InitializeComponent();
        }

        /// <summary>
        /// Win32 SendMessage, used because ListView has no managed property for icon spacing.
        /// </summary>
        [DllImport("user32.dll")]
        static extern IntPtr SendMessage(IntPtr hWnd, uint Msg, IntPtr wParam, IntPtr lParam);

        /// <summary>
        /// Packs two 16-bit values into one int with the low part in bits 0-15; the ushort cast
        /// stops a negative low part from sign-extending into the high bits. Example: MakeLong(92,
        /// 104) = 92 | (104 &lt;&lt; 16) = 92 + 6815744 = 6815836.
        /// </summary>
        int MakeLong(short lowPart, short highPart)
        {
            return (ushort)lowPart | highPart << 16;
        }

        /// <summary>
        /// Win32 list-view message that sets icon spacing in large-icon view.
        /// </summary>
        const uint LVM_SETICONSPACING = 0x1035;

        /// <summary>
        /// cx is the horizontal and cy the vertical distance between icons; reading Handle creates
        /// the control's window if it does not exist yet.
        /// </summary>
        void ListView_SetSpacing(ListView listview, short cx, short cy)
        {
            SendMessage(listview.Handle, LVM_SETICONSPACING, IntPtr.Zero, (IntPtr)MakeLong(cx, cy));
        }

        #region events

        /// <summary>
        /// When there are no template definitions or no toolbar types, nothing happens: the
        /// dictionaries stay null, the lists stay empty, and the name label and renderers keep
        /// their designer content.
        /// </summary>
        private void ModfiyResidueDialog_Load(object sender, EventArgs e)
        {
            //Check templates availability
            if (Sgroup.StandardAbbreviations.SequenceTemplateDefList != null && Sgroup.StandardAbbreviations.SequenceTemplateDefList.SequenceToolbarTypes.Count > 0)
            {
                // New dictionaries on every load, so templates from a previous load cannot leak
                // in.
                _SugarTemplateList = new Dictionary<string, Abbreviation>();
                _BaseTemplateList = new Dictionary<string, Abbreviation>();
                _PhosphateTemplateList = new Dictionary<string, Abbreviation>();

                // Several toolbars can feed one dictionary (the exact name and any "-HUB"
                // variant); FillTemplateList keeps the first template seen for each display name.
                foreach (AbbreviationToolbarContents content in Sgroup.StandardAbbreviations.SequenceTemplateDefList.SequenceToolbarTypes)
                {
                    String toolbarName = content.Name;
                    if (toolbarName != null)
                    {
                        // Names are tested in the order BASE, SUGAR, PHOSPHATE, so a name holding
                        // more than one hub marker goes to the first matching kind; toolbars
                        // matching none are ignored.
                        if (toolbarName == "BASE" || toolbarName.Contains("BASE-HUB"))
                        {
                            //Check if the template has already been added to the list.
                            FillTemplateList(_BaseTemplateList, content);
                        }
                        else if (toolbarName == "SUGAR" || toolbarName.Contains("SUGAR-HUB"))
                        {
                            //Check if the template has already been added to the list.
                            FillTemplateList(_SugarTemplateList, content, true);
                        }
                        else if (toolbarName == "PHOSPHATE" || toolbarName.Contains("PHOSPHATE-HUB"))
                        {
                            //Check if the template has already been added to the list.
                            FillTemplateList(_PhosphateTemplateList, content);
                        }
                    }
                }

                // Attaches each non-empty dictionary to its tab page's Tag.
                PopulateTabPageTagContent();
                // Only the base list is filled now because the base tab is shown first; the other
                // two wait for the tab change handler.
                PopulateListView(_BaseTemplateList, _BaseTemplatesListView);

                //Populate Base tab first 
                _ResidueNameLabel.Text += _SelectedSequenceUnit.Name;
                // The designer already sets SelectedIndex to 0, and the tab change handler would
                // only fill sugar or phosphate, so this does not trigger a base refill.
                _TemplateTabControl.SelectedTab = _BaseTabPage;
                // Runs last so the renderers show the residue's current parts once the lists and
                // label are ready.
                LoadPreview();
            }
        }

        /// <summary>
        /// Fills a list only while it is empty, so each fill happens once; if its dictionary is
        /// null or empty, PopulateListView returns at once and the list stays empty on every visit.
        /// </summary>
        private void _TemplateTabControl_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (_TemplateTabControl.SelectedTab == _SugarTabPage && _SugarTemplatesListView.Items.Count == 0)
            {
                PopulateListView(_SugarTemplateList, _SugarTemplatesListView);
            }
            else if (_TemplateTabControl.SelectedTab == _PhosphateTabPage && _PhosphateTemplatesListView.Items.Count == 0)
            {
                PopulateListView(_PhosphateTemplateList, _PhosphateTemplatesListView);
            }
        }

        /// <summary>
        /// Moves to the next unit in the same sequence and stops at the last one; template
        /// selections and part labels are kept, so a new preview shows the old choices again.
        /// </summary>
        private void _NextResidueButton_Click(object sender, EventArgs e)
        {
            int currentResidueIndex = _SelectedSequenceUnit.SequenceIndex;

            // With 5 units, index 3 moves to 4, while index 4 (the last) leaves the selection
            // unchanged.
            if (currentResidueIndex < _SelectedSequenceUnit.Sequence.SequenceList.Count - 1)
            {
                _SelectedSequenceUnit = _SelectedSequenceUnit.Sequence.SequenceList[currentResidueIndex + 1];

                //Update label with selected residue's name
                _ResidueNameLabel.Text = "Selected Residue: " + _SelectedSequenceUnit.Name;

                LoadPreview();
            }
        }

        /// <summary>
        /// Closing needs no rollback, because selecting templates and previewing never change the
        /// editor.
        /// </summary>
        private void _CancelButton_Click(object sender, EventArgs e)
        {
            this.Close();
        }

        /// <summary>
        /// Validates, exports the residue as a molfile, applies each selected part in base, sugar,
        /// phosphate order with each result feeding the next, then writes the molecule into the
        /// editor and closes. Any exception shows a message and leaves the dialog open so the user
        /// can retry.
        /// </summary>
        private void _ApplyButton_Click(object sender, EventArgs e)
        {
            try
            {
                if (ValidateTemplateSelections())
                {
                    // Stays null when no part step runs; the write-back below is then skipped.
                    string modifiedMolfileString = null;
                    // Tells AddModificationFromMolecule whether the base part was among the
                    // replaced ones.
                    bool isBaseModified = false;
                    //To get molfile string of the selected residue
                    ArrayList structs = new ArrayList();
                    structs.Add(_SelectedSequenceUnit);
                    
                    // The single unit goes in an ArrayList because the export method takes a
                    // selection list.
                    string molfileString = _Editor.GetSelectionAsMolfileString(structs);


                    if (_BaseTemplatesListView.SelectedItems.Count == 1)
                    {
                        var template = GetTemplateForModification(_BaseTemplatesListView);
                        // Assigning to both variables chains the steps, so the sugar step receives
                        // the base-modified molfile instead of the original.
                        modifiedMolfileString = molfileString = CaldaDexAPIIO.ModifyMonolithicNucleotide(molfileString, 0,
                            CaldaDexAPIIO.NucleotideGranuleType.BASE, template.MolfileString);
                        isBaseModified = true;
                    }

                    if (_SugarTemplatesListView.SelectedItems.Count == 1)
                    {
                        var template = GetTemplateForModification(_SugarTemplatesListView);
                        modifiedMolfileString = molfileString = CaldaDexAPIIO.ModifyMonolithicNucleotide(molfileString, 0,
                            CaldaDexAPIIO.NucleotideGranuleType.SUGAR, template.MolfileString);
                    }

                    if (_PhosphateTemplatesListView.SelectedItems.Count == 1)
                    {
                        var template = GetTemplateForModification(_PhosphateTemplatesListView);
                        // Phosphate is the last step, so its result goes only to
                        // modifiedMolfileString and nothing reads molfileString afterwards.
                        modifiedMolfileString = CaldaDexAPIIO.ModifyMonolithicNucleotide(molfileString, 0,
                            CaldaDexAPIIO.NucleotideGranuleType.P5, template.MolfileString);
                    }

                    if (modifiedMolfileString != null)
                    {
                        // Parsing happens before BeginUndoBlock, so a parse exception reaches the
                        // catch without opening an undo block.
                        var mol = new MoleculeIO().ReadMoleculeFromString(modifiedMolfileString);
                        _Editor.BeginUndoBlock("granular modification");
                        // The editor's standard bond length and label height size the inserted
                        // structure, and the change lands in the editor's own molecule.
                        SequenceUnit.AddModificationFromMolecule(_SelectedSequenceUnit, mol,
                            _Editor.prefs.StandardBondLength, _Editor.prefs.LabelHeight, 1, _Editor.Molecule, isBaseModified,false);
                        // Marks the unit as changed through this dialog.
                        _SelectedSequenceUnit.ModificationDescription = "MOD_GRANULAR";
                        // Redraws the canvas before the undo block closes so the change is visible
                        // at once.
                        _Editor.Renderer.Refresh();

                        _Editor.EndUndoBlock("granular modification");
                    }

                    // Reached only after validation passed and no step threw.
                    this.Close();
                }
            }
            catch (Exception ex)
            {
                // The exception text is appended after a fixed line so the user sees the cause.
                MessageBox.Show("An error occured while updating the residue!\n" + ex.Message, "Modify Residue",
                    MessageBoxButtons.OK, MessageBoxIcon.Hand);
            }
        }

        /// <summary>
        /// Acts only on exactly one selected item, so deselecting leaves the renderer, the red
        /// label and the enabled Preview button as they were. The renderer now shows the template,
        /// but ToolTipText still holds the residue's original part name, which validation compares
        /// against.
        /// </summary>
        private void _BaseTemplatesListView_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (_BaseTemplatesListView.SelectedItems.Count == 1)
            {
                _BaseRenderer.Molecule = GetTemplateForModification(_BaseTemplatesListView);
                _BaseLabel.Text = "Base" + "(" + GetSelectedTemplateName(_BaseTemplatesListView) + ")";
                // Red marks this part as changed, against the blue labels set in the designer.
                _BaseLabel.ForeColor = Color.Red;
                // Preview starts disabled in the designer and is enabled by the first template
                // choice; nothing here disables it again.
                _PreviewButton.Enabled = true;
            }
        }

        /// <summary>
        /// Same pattern as the base handler, for the sugar part.
        /// </summary>
        private void _SugarTemplatesListView_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (_SugarTemplatesListView.SelectedItems.Count == 1)
            {
                _SugarRenderer.Molecule = GetTemplateForModification(_SugarTemplatesListView);
                _SugarLabel.Text = "Sugar" + "(" + GetSelectedTemplateName(_SugarTemplatesListView) + ")";
                _SugarLabel.ForeColor = Color.Red;
                _PreviewButton.Enabled = true;
            }
        }

        /// <summary>
        /// Same pattern as the base handler, for the phosphate part.
        /// </summary>
        private void _PhosphateTemplatesListView_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (_PhosphateTemplatesListView.SelectedItems.Count == 1)
            {
                _PhosphateRenderer.Molecule = GetTemplateForModification(_PhosphateTemplatesListView);
                _PhosphateLabel.Text = "Phosphate" + "(" + GetSelectedTemplateName(_PhosphateTemplatesListView) + ")";
                _PhosphateLabel.ForeColor = Color.Red;
                _PreviewButton.Enabled = true;
            }
        }

        /// <summary>
        /// Builds the same chained molfile as Apply but skips validation and never touches the
        /// editor; the result is expanded and shown in a modal preview window.
        /// </summary>
        private void _PreviewButton_Click(object sender, EventArgs e)
        {
            string modifiedMolfileString = null;

            //To get molfile string of the selected residue
            ArrayList structs = new ArrayList();
            structs.Add(_SelectedSequenceUnit);
            string molfileString = _Editor.GetSelectionAsMolfileString(structs);

            if (_BaseTemplatesListView.SelectedItems.Count == 1)
            {
                var template = GetTemplateForModification(_BaseTemplatesListView);
                modifiedMolfileString = molfileString = CaldaDexAPIIO.ModifyMonolithicNucleotide(molfileString, 0,
                    CaldaDexAPIIO.NucleotideGranuleType.BASE, template.MolfileString);
            }

            if (_SugarTemplatesListView.SelectedItems.Count == 1)
            {
                var template = GetTemplateForModification(_SugarTemplatesListView);
                modifiedMolfileString = molfileString = CaldaDexAPIIO.ModifyMonolithicNucleotide(molfileString, 0,
                    CaldaDexAPIIO.NucleotideGranuleType.SUGAR, template.MolfileString);
            }

            if (_PhosphateTemplatesListView.SelectedItems.Count == 1)
            {
                var template = GetTemplateForModification(_PhosphateTemplatesListView);
                modifiedMolfileString = CaldaDexAPIIO.ModifyMonolithicNucleotide(molfileString, 0,
                    CaldaDexAPIIO.NucleotideGranuleType.P5, template.MolfileString);
            }

            if (modifiedMolfileString != null)
            {
                //Making node copy of modified molecule to expand sgroup
                var mol = new MoleculeIO().ReadMoleculeFromString(modifiedMolfileString);
                // If Clone does not yield a Molecule, the cast gives null and no preview opens.
                Molecule molecule = mol.Clone() as Molecule;
                if (molecule != null)
                {
                    // No preview is shown when the molecule has no main abbreviation group.
                    Sgroup sgrp = molecule.GetMainAbbrevAll();
                    if (sgrp != null)
                    {
                        if (!sgrp.ExpandedFlag)
                        {
                            //To Get Expand Contract Tool
                            if (expandTool == null)
                            {
                                // Fetched from the editor on first use and cached in the field
                                // shared with the other expanding methods.
                                expandTool =
                                    _Editor.GetTool(typeof(ExpandContractAbbreviationTool)) as
                                        ExpandContractAbbreviationTool;
                            }
                            // Expand first, then reposition with the label height, then set the
                            // flag so this group is not expanded a second time.
                            sgrp = expandTool.ExpandFromAbbreviationName(sgrp, molecule);
                            sgrp.RepositionStructureOnExpandContract(true, _Editor.prefs.LabelHeight);
                            sgrp.ExpandedFlag = true;
                        }
                        var previewDialog = new ModifyResiduePreviewDialog();
                        // The preview gets a molfile string, blocks until closed, and is disposed
                        // right after.
                        previewDialog.AddMolecule(molecule.MolfileString);
                        previewDialog.ShowDialog(this);
                        previewDialog.Dispose();
                    }                    
                }
            }
        }        

        #endregion events

        #region private methods

        /// <summary>
        /// Keys on DisplayName and keeps the first abbreviation for each name; for sugars it also
        /// skips excluded names. Example: if name X appears in SUGAR and again in a SUGAR-HUB
        /// toolbar, only the SUGAR entry is kept, and an excluded name is never added.
        /// </summary>
        private void FillTemplateList(Dictionary<string, Abbreviation> _TemplateList, AbbreviationToolbarContents content, bool IsSugar = false)
        {
            foreach (Abbreviation tempabbrev in content.AbbreviationList)
            {
                if (IsSugar)
                {
                    if (!_TemplateList.ContainsKey(tempabbrev.DisplayName) && (!_ExcludedSugarTemplates.Contains(tempabbrev.DisplayName)))
                        _TemplateList.Add(tempabbrev.DisplayName, tempabbrev);
                }
                else
                {
                    if (!_TemplateList.ContainsKey(tempabbrev.DisplayName))
                        _TemplateList.Add(tempabbrev.DisplayName, tempabbrev);
                }
            }
        }
        /// <summary>
        /// Clears the three renderers, finds the residue's granular parts and shows each expanded
        /// in its renderer, with ToolTipText set to the part's display name. Residues with a
        /// standard abbreviation use that abbreviation's molfile; the others are exported through
        /// HELM, and custom-modified residues with no matched parts use the fallback.
        /// </summary>
        private void LoadPreview()
        {
            //Common block to Load Renderer
            Abbreviation abbrv = null;
            Molecule originalNucleotide = null;
            var isCustomModified = false;

            // Resetting matters because LoadPreview also runs for the next residue, and the empty
            // molecules are tested at the end to decide on the fallback.
            _BaseRenderer.Molecule = new Molecule();
            _BaseRenderer.ToolTipText = string.Empty;
            _SugarRenderer.Molecule = new Molecule();
            _SugarRenderer.ToolTipText = string.Empty;
            _PhosphateRenderer.Molecule = new Molecule();
            _PhosphateRenderer.ToolTipText = string.Empty;

            // A superatom class starting with "MOD" skips the lookup, so such residues always take
            // the export path below.
            if (!_SelectedSequenceUnit.RelatedAbbrev.SuperatomClass.StartsWith("MOD"))
            {
                abbrv = Sgroup.GetAbbreviationWithDisplayName(_SelectedSequenceUnit.RelatedAbbrev.DisplayName,
                _SelectedSequenceUnit.RelatedAbbrev.SuperatomClass, false, _SelectedSequenceUnit.Molecule);                
            }
            
            if (abbrv == null)
            {
                //To get molfile string of the selected residue
                var structs = new ArrayList();
                structs.Add(_SelectedSequenceUnit);
                // The unit's molfile is turned into HELM; HELM text containing "Modified" marks
                // the residue as custom-modified.
                var helm = CaldaDexAPIIO.MolfileStringToHelm(_Editor.GetSelectionAsMolfileString(structs));
                if (helm.Contains("Modified"))
                {
                    isCustomModified = true;
                }
                originalNucleotide = CaldaDexAPIIO.HelmToGranularMolecule(helm);
            }
            else if (abbrv != null)
            {
                // Uses the abbreviation's stored molfile instead of the editor's export of the
                // unit.
                originalNucleotide = CaldaDexAPIIO.HelmToGranularMolecule(CaldaDexAPIIO.MolfileStringToHelm(abbrv.MolFileContent.MolfileString));
            }

            //Showing Template for Residue
            if (originalNucleotide != null && !originalNucleotide.IsEmpty())
            {
                // Each group is looked up by display name and class; classes other than the three
                // are ignored, and a later group of the same class overwrites an earlier one.
                foreach (Sgroup sg in originalNucleotide.Sgroups)
                {
                    Abbreviation tempabbrev = Sgroup.GetAbbreviationWithDisplayName(sg.DisplayName, sg.SuperatomClass, true, _Editor.Molecule);
                    if (tempabbrev != null)
                    {
                        switch (sg.SuperatomClass)
                        {
                            case "BASE":
                                {
                                    _BaseRenderer.Preferences.ShowSequenceView = false;
                                    _BaseRenderer.Molecule = GetExpandedStructure(tempabbrev);
                                    _BaseRenderer.ToolTipText = tempabbrev.DisplayName;
                                }
                                break;

                            case "SUGAR":
                                {
                                    _SugarRenderer.Preferences.ShowSequenceView = false;
                                    _SugarRenderer.Molecule = GetExpandedStructure(tempabbrev);
                                    _SugarRenderer.ToolTipText = tempabbrev.DisplayName;
                                }
                                break;

                            case "PHOSPHATE":
                                {
                                    _PhosphateRenderer.Preferences.ShowSequenceView = false;
                                    _PhosphateRenderer.Molecule = GetExpandedStructure(tempabbrev);
                                    _PhosphateRenderer.ToolTipText = tempabbrev.DisplayName;
                                }
                                break;
                        }
                    }
                }                
            }

            // The fallback runs only for custom-modified residues where no renderer got a part.
            if (isCustomModified && _BaseRenderer.Molecule.IsEmpty() && _SugarRenderer.Molecule.IsEmpty() && _PhosphateRenderer.Molecule.IsEmpty())
            {
                LoadPreviewForCustomTemplate();
            }
        }

        /// <summary>
        /// Reads the parts from the related abbreviation only when it has exactly 3 groups; in each
        /// DAT group the field description gives the part class and the data text the template
        /// name.
        /// </summary>
        private void LoadPreviewForCustomTemplate()
        {
            if (_SelectedSequenceUnit != null && _SelectedSequenceUnit.RelatedAbbrev != null &&  _SelectedSequenceUnit.RelatedAbbrev.SgroupCount == 3)
            {
                foreach (Sgroup sg in _SelectedSequenceUnit.RelatedAbbrev.Sgroups)
                {
                    if (sg.Type == "DAT")
                    {
                        // An unrecognised description yields an empty string, which matches no
                        // case below, so that group is skipped.
                        var sgroupType = GetClassNameFromFieldDescription(sg.FieldDescription);
                        Abbreviation tempabbrev = Sgroup.GetAbbreviationWithDisplayName(sg.DataText, sgroupType, true, _Editor.Molecule);
                        if (tempabbrev != null)
                        {
                            switch (sgroupType)
                            {
                                case "BASE":
                                {
                                    _BaseRenderer.Preferences.ShowSequenceView = false;
                                    _BaseRenderer.Molecule = GetExpandedStructure(tempabbrev);
                                    _BaseRenderer.ToolTipText = tempabbrev.DisplayName;
                                }
                                    break;

                                case "SUGAR":
                                {
                                    _SugarRenderer.Preferences.ShowSequenceView = false;
                                    _SugarRenderer.Molecule = GetExpandedStructure(tempabbrev);
                                    _SugarRenderer.ToolTipText = tempabbrev.DisplayName;
                                }
                                    break;

                                case "PHOSPHATE":
                                {
                                    _PhosphateRenderer.Preferences.ShowSequenceView = false;
                                    _PhosphateRenderer.Molecule = GetExpandedStructure(tempabbrev);
                                    _PhosphateRenderer.ToolTipText = tempabbrev.DisplayName;
                                }
                                    break;
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Maps the three nucleotide field descriptions to part classes; null, empty or any other
        /// text gives an empty string.
        /// </summary>
        private string GetClassNameFromFieldDescription(string fielddescription)
        {
            if (!string.IsNullOrEmpty(fielddescription))
            {
                switch (fielddescription)
                {
                    case "SMMX:NUCLEOTIDE_BASE":
                        return "BASE";

                    case "SMMX:NUCLEOTIDE_SUGAR":
                        return "SUGAR";

                    case "SMMX:NUCLEOTIDE_P5":
                        return "PHOSPHATE";
                }
            }
            return string.Empty;
        }

        /// <summary>
        /// Expands the abbreviation's main group only when one exists and is not yet expanded;
        /// otherwise the molecule is returned as it is.
        /// </summary>
        private Molecule GetExpandedStructure(Abbreviation tempabbrev)
        {
            Molecule molecule = tempabbrev.MolFileContent;
            Sgroup sgrp = molecule.GetMainAbbrevAll();
            if (sgrp != null && !sgrp.ExpandedFlag)
            {
                //To Get Expand Contract Tool
                if (expandTool == null)
                {
                    expandTool = _Editor.GetTool(typeof(ExpandContractAbbreviationTool)) as ExpandContractAbbreviationTool;
                }
                sgrp = expandTool.ExpandFromAbbreviationName(sgrp, molecule);
                sgrp.RepositionStructureOnExpandContract(true, _Editor.prefs.LabelHeight);
                sgrp.ExpandedFlag = true;
            }
            return molecule;
        }

        /// <summary>
        /// To Store the Template list defined in Abbreviations.def to TagPage content
        /// This will allow to populate ListView faster on tab click using tag content
        /// </summary>
        private void PopulateTabPageTagContent()
        {
            // Only non-empty dictionaries are attached; for empty or null ones the tab's Tag is
            // left untouched.
            if (_BaseTemplateList != null && _BaseTemplateList.Count > 0)
            {
                
                _BaseTabPage.Tag = _BaseTemplateList;
            }

            if (_SugarTemplateList != null && _SugarTemplateList.Count > 0)
            {
               
                _SugarTabPage.Tag = _SugarTemplateList;
            }

            if (_PhosphateTemplateList != null && _PhosphateTemplateList.Count > 0)
            {
               
                _PhosphateTabPage.Tag = _PhosphateTemplateList;
            }
        }

        /// <summary>
        /// Returns expanded molecule for modification
        /// </summary>
        private Molecule GetTemplateForModification(ListView listview)
        {
            //Must use tag instead of Text as name in the list may not be unique
            if (listview.SelectedItems[0].Tag as Abbreviation != null)
            {
                // Callers check for exactly one selected item first, since SelectedItems[0] throws
                // on an empty selection; an item whose Tag is not an Abbreviation returns null.
                Molecule molecule = (listview.SelectedItems[0].Tag as Abbreviation).MolFileContent;
                Sgroup sgrp = molecule.GetMainAbbrevAll();
                if (sgrp != null && !sgrp.ExpandedFlag)
                {
                    //To Get Expand Contract Tool
                    if (expandTool == null)
                    {
                        expandTool = _Editor.GetTool(typeof(ExpandContractAbbreviationTool)) as ExpandContractAbbreviationTool;
                    }
                    sgrp = expandTool.ExpandFromAbbreviationName(sgrp, molecule);
                    sgrp.RepositionStructureOnExpandContract(true, _Editor.prefs.LabelHeight);
                    sgrp.ExpandedFlag = true;
                }
                return molecule;
            }
            return null;
        }

        private string GetSelectedTemplateName(ListView listview)
        {
            // Assumes one selected item whose Tag is an Abbreviation; the selection handlers call
            // this only after checking for exactly one item.
            return (listview.SelectedItems[0].Tag as Abbreviation).DisplayName;
        }

        /// <summary>
        /// Null until the first expansion needs it; shared by Preview, GetExpandedStructure,
        /// GetTemplateForModification and GetThumbnailImage.
        /// </summary>
        private ExpandContractAbbreviationTool expandTool = null;

        /// <summary>
        /// To populate appropriate tab on tab selection
        /// </summary>
        /// <param name="templateList"></param>
        /// <param name="listview"></param>
        private void PopulateListView(Dictionary<string, Abbreviation> templateList, ListView listview)
        {
            // A null or empty dictionary leaves the list view as it was.
            if (templateList != null && templateList.Count > 0)
            {
                // Clearing first makes a refill replace the items instead of adding to them.
                listview.Items.Clear();
                listview.BeginUpdate();
                // A new image list per fill; its 80x80 size matches the size GetThumbnailImage
                // paints.
                ImageList imageList = new ImageList();
                imageList.ImageSize = new Size(80, 80);
                foreach (var item in templateList.Values)
                {
                    if (item.MolFileContent != null)
                    {
                        var image = GetThumbnailImage(item.MolFileContent);
                        // The item uses the last image index, so a template without a thumbnail
                        // reuses the previous image, or gets index -1 if no image has been added
                        // yet.
                        if(image != null)
                            imageList.Images.Add(image);

                        //To get a unique name in picture box tooltip
                        var listviewitem = new ListViewItem(item.GetOneLetterDisplayName(), imageList.Images.Count-1);
                        // Tag holds the Abbreviation itself, which template lookup and validation
                        // read instead of the item text.
                        listviewitem.Tag = item;
                        listview.Items.Add(listviewitem);
                    }
                }
                // Assigned after the items exist; the designer's ascending sort orders items by
                // their one-letter text.
                listview.LargeImageList = imageList;
                listview.EndUpdate();
                // With single selection, the checks for exactly one selected item cover every
                // selection.
                listview.MultiSelect = false;
                // Spacing of 92 by 104 leaves 12 and 24 pixels around each 80-pixel thumbnail for
                // gaps and the item label.
                ListView_SetSpacing(listview, 92, 104);
            }
        }

        /// <summary>
        /// Takes the molecule's Copy, expands its main abbreviation if needed, removes attachment
        /// points and paints an 80x80 image.
        /// </summary>
        private Image GetThumbnailImage(Molecule molecule)
        {
            Molecule mol = molecule.Copy;
            //To Expand Nucleotide Abbreviations
            Sgroup sgrp = mol.GetMainAbbrevAll();
            if (sgrp != null && !sgrp.ExpandedFlag)
            {
                //To Get Expand Contract Tool
                if (expandTool == null)
                {
                    expandTool = _Editor.GetTool(typeof(ExpandContractAbbreviationTool)) as ExpandContractAbbreviationTool;
                }
                sgrp = expandTool.ExpandFromAbbreviationName(sgrp, mol);
                sgrp.RepositionStructureOnExpandContract(true, _Editor.prefs.LabelHeight);
                sgrp.ExpandedFlag = true;
            }

            // Checked after expansion; a null mol gives no image, and PopulateListView then skips
            // adding one.
            if (mol != null)
            {
                TemplateEditor.RemoveAttachmentPoints(mol);
                // Sequence view is turned off so the thumbnail shows the chemical structure.
                _HeadlessRenderer.Preferences.ShowSequenceView = false;
                return _HeadlessRenderer.PaintMolecule(mol, 80,80);
            }

            return null;
        }

        /// <summary>
        /// Rejects an empty selection, and rejects any selection in which every chosen part has the
        /// same name as the residue's current part, held in the renderer's ToolTipText. The
        /// branches cover all seven non-empty combinations, so one part matching and another
        /// differing passes. Example: base A chosen while the base tooltip is A, nothing else
        /// chosen: blocked; base A plus a new sugar: allowed.
        /// </summary>
        private bool ValidateTemplateSelections()
        {
            if (_BaseTemplatesListView.SelectedItems.Count == 0 && _SugarTemplatesListView.SelectedItems.Count == 0 &&
                _PhosphateTemplatesListView.SelectedItems.Count == 0)
            {
                // Hand icon for the empty selection; the same-name cases below use the Information
                // icon.
                MessageBox.Show("Please select any template for modification and then click Apply", "Modify Residue",
                    MessageBoxButtons.OK, MessageBoxIcon.Hand);
                return false;
            }
            // Base is the only selection and equals the current base.
            if (_BaseTemplatesListView.SelectedItems.Count == 1 && 
                _BaseRenderer.ToolTipText == (_BaseTemplatesListView.SelectedItems[0].Tag as Abbreviation).DisplayName &&
                _SugarTemplatesListView.SelectedItems.Count == 0 &&
                _PhosphateTemplatesListView.SelectedItems.Count == 0)
            {
                MessageBox.Show("Selected template (BASE) for modification has same name as selected residue!", "Modify Residue",
                    MessageBoxButtons.OK, MessageBoxIcon.Information);
                return false;
            }
            else if (_SugarTemplatesListView.SelectedItems.Count == 1 && 
                _SugarRenderer.ToolTipText == (_SugarTemplatesListView.SelectedItems[0].Tag as Abbreviation).DisplayName &&
                _BaseTemplatesListView.SelectedItems.Count == 0 &&
                _PhosphateTemplatesListView.SelectedItems.Count == 0)
            {
                MessageBox.Show("Selected template (SUGAR) for modification has same name as selected residue!", "Modify Residue",
                    MessageBoxButtons.OK, MessageBoxIcon.Information);
                return false;
            }
            else if (_PhosphateTemplatesListView.SelectedItems.Count == 1 && 
                _PhosphateRenderer.ToolTipText == (_PhosphateTemplatesListView.SelectedItems[0].Tag as Abbreviation).DisplayName &&
                _SugarTemplatesListView.SelectedItems.Count == 0 &&
                _BaseTemplatesListView.SelectedItems.Count == 0)
            {
                MessageBox.Show("Selected template (PHOSPHATE) for modification has same name as selected residue!", "Modify Residue",
                    MessageBoxButtons.OK, MessageBoxIcon.Information);
                return false;
            }
            else if (_BaseTemplatesListView.SelectedItems.Count == 1 && 
                _BaseRenderer.ToolTipText == (_BaseTemplatesListView.SelectedItems[0].Tag as Abbreviation).DisplayName &&
                _SugarTemplatesListView.SelectedItems.Count == 1 && 
                _SugarRenderer.ToolTipText == (_SugarTemplatesListView.SelectedItems[0].Tag as Abbreviation).DisplayName &&
                _PhosphateTemplatesListView.SelectedItems.Count == 1 && 
                _PhosphateRenderer.ToolTipText == (_PhosphateTemplatesListView.SelectedItems[0].Tag as Abbreviation).DisplayName)
            {
                // All three selected and all equal to the current parts.
                MessageBox.Show("Selected templates for modification has same names as selected residue!", "Modify Residue",
                    MessageBoxButtons.OK, MessageBoxIcon.Information);
                return false;
            }
            else if (_BaseTemplatesListView.SelectedItems.Count == 0 &&
                _SugarTemplatesListView.SelectedItems.Count == 1 && 
                _SugarRenderer.ToolTipText == (_SugarTemplatesListView.SelectedItems[0].Tag as Abbreviation).DisplayName &&
                _PhosphateTemplatesListView.SelectedItems.Count == 1 && 
                _PhosphateRenderer.ToolTipText == (_PhosphateTemplatesListView.SelectedItems[0].Tag as Abbreviation).DisplayName)
            {
                // Sugar and phosphate selected, both unchanged, no base selected.
                MessageBox.Show("Selected templates for modification has same names as selected residue!", "Modify Residue",
                    MessageBoxButtons.OK, MessageBoxIcon.Information);
                return false;
            }
            else if (_BaseTemplatesListView.SelectedItems.Count == 1 &&
                _BaseRenderer.ToolTipText == (_BaseTemplatesListView.SelectedItems[0].Tag as Abbreviation).DisplayName &&
                _SugarTemplatesListView.SelectedItems.Count == 0 &&
                _PhosphateTemplatesListView.SelectedItems.Count == 1 && 
                _PhosphateRenderer.ToolTipText == (_PhosphateTemplatesListView.SelectedItems[0].Tag as Abbreviation).DisplayName)
            {
                // Base and phosphate selected, both unchanged, no sugar selected.
                MessageBox.Show("Selected templates for modification has same names as selected residue!", "Modify Residue",
                    MessageBoxButtons.OK, MessageBoxIcon.Information);
                return false;
            }
            else if (_BaseTemplatesListView.SelectedItems.Count == 1 && 
                _BaseRenderer.ToolTipText == (_BaseTemplatesListView.SelectedItems[0].Tag as Abbreviation).DisplayName &&
                    _SugarTemplatesListView.SelectedItems.Count == 1 && 
                    _SugarRenderer.ToolTipText == (_SugarTemplatesListView.SelectedItems[0].Tag as Abbreviation).DisplayName &&
                _PhosphateTemplatesListView.SelectedItems.Count == 0)
            {
                // Base and sugar selected, both unchanged, no phosphate selected.
                MessageBox.Show("Selected templates for modification has same names as selected residue!", "Modify Residue",
                    MessageBoxButtons.OK, MessageBoxIcon.Information);
                return false;
            }
            // At least one selected part differs from the residue's current part.
            return true;
        }

        #endregion private methods
    }
}
