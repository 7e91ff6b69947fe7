/*
 * Lets the user save the previewed structure as a custom sequence template under a chosen class.
 * Load filters the global sequence toolbar types by IsSavingAttachment and IsSavingBaseTemplate
 * into a private list and fills the class combo. It then shows a structure in the renderer: the
 * Molecule property, or the editor's only fragment when Molecule is null. Save validates the names
 * and rejects duplicates by name or by SMILES. It then builds an Abbreviation, writes the
 * contracted structure into it, registers it with StandardAbbreviations and notifies the editor.
 * Molecule, SelectedSequenceUnit and both flags must be set before the dialog is shown, because
 * Load and Save read them.
 */
using System;
using System.IO;
using System.Collections;
using System.ComponentModel;
using System.Windows.Forms;

using CALSARIX.Draw.Chemistry;
using static CALSARIX.Draw.Chemistry.Sgroup;
using CALSARIX.Draw.Utils;
using CALSARIX.Draw.Renderer;
using CALSARIX.Draw.Utils.Abbreviations;
using CALSARIX.Draw.Chemistry.IO;
using CALSARIX.Draw.Editor.Properties;
using CALSARIX.Draw.Modules.Editor.Actions;
using CALSARIX.Draw.Modules.Editor.Tools;


namespace CALSARIX.Draw.Modules.Editor.Dialogs
{
    /// <summary>
    /// Class Dialog: Allow user to save a structure as a sequence template.
    /// </summary>
    public partial class SaveAsSCSRTemplateDialog : Form
    {
        /// <summary>
        /// Filtered subset of the global toolbar types. Save and GetCurrentContent index it with
        /// the combo's SelectedIndex, so the order in which Load adds entries matters. It stays
        /// null when the global list is null or empty.
        /// </summary>
        private ArrayList _SequenceTemplateListCopy = null;
        /// <summary>
        /// Used only in Load to look up a folder name for each class. When this is null, the raw
        /// type name is shown instead.
        /// </summary>
        private SequenceEditorTool _SequenceTool = null;
        private EditorModule _Editor = null;
        /// <summary>
        /// Sequence unit that receives the saved structure as a modification after a successful
        /// save; it is read only when Molecule is not null.
        /// </summary>
        internal SequenceUnit SelectedSequenceUnit;


        #region Constructor
        /// <summary>
        /// Keeps the editor and sequence tool for Load and Save. TopMost keeps the dialog above
        /// other windows while it is open.
        /// </summary>
        public SaveAsSCSRTemplateDialog(Form owner, EditorModule editor, SequenceEditorTool seqTool)
        {
            InitializeComponent();

            _Editor = editor;
            _SequenceTool = seqTool;
            TopMost = true;
        }
        #endregion

        #region Properties
        /// <summary>
        /// Structure to save when the dialog is opened from a sequence unit; only this class can
        /// read it. When it is null, Load takes the structure from the editor's drawing and Save
        /// clears that drawing afterwards.
        /// </summary>
        internal Molecule Molecule { private get; set; }
        #endregion

        #region SCSR Templates
        
        /// <summary>
        /// On form load, we get the list of the sequence templates and populate the combobox - _ClassDropDown 
        /// And get molecule from Sequence unit and show the molecule in the renderer.
        /// </summary>
        /// <param name="sender">Form</param>
        /// <param name="e"></param>
        private void SaveAsSCSRTemplateDialog_Load(object sender, EventArgs e)
        {
            if (StandardAbbreviations.SequenceTemplateDefList!=null && 
                StandardAbbreviations.SequenceTemplateDefList.SequenceToolbarTypes.Count > 0)
            {
                _SequenceTemplateListCopy = new ArrayList();
                foreach (AbbreviationToolbarContents abbrType in StandardAbbreviations.SequenceTemplateDefList.SequenceToolbarTypes)
                {
                    // Attachment mode keeps "SAG" and base mode keeps "BASE". With neither flag
                    // set, every type except SAG and BASE is kept. With both flags set, both SAG
                    // and BASE are kept.
                    if ((IsSavingAttachment && abbrType.Name == "SAG") || (IsSavingBaseTemplate && abbrType.Name == "BASE")
                        || (!IsSavingAttachment && abbrType.Name != "SAG" && !IsSavingBaseTemplate && abbrType.Name != "BASE"))
                    {
                        _SequenceTemplateListCopy.Add(abbrType);
                    }
                }
            }

            if (_SequenceTemplateListCopy != null && _SequenceTemplateListCopy.Count > 0)
            {
                foreach (AbbreviationToolbarContents abbrType in _SequenceTemplateListCopy)
                {
                    string abbrbName = string.Empty;
                    Folder abbrFolder = null;
                    if (_SequenceTool != null)
                    {
                        // A folder name from the sequence tool takes precedence over the type name
                        // as the combo text.
                        abbrFolder = _SequenceTool.GetFolder(abbrType.Name);
                    }
                    if (abbrFolder != null)
                    {
                        abbrbName = abbrFolder.Name;
                    }
                    else
                    {
                        abbrbName = abbrType.Name;
                    }
                    // For example "X-HUB" is shown as "X Central Library".
                    if (abbrbName.Contains("-HUB"))
                    {
                        abbrbName = abbrbName.Replace("-HUB", " Central Library");
                    }
                    if (!string.IsNullOrEmpty(abbrbName))
                    {
                        _ClassDropDown.Items.Add(abbrbName);
                        // Setting index 0 after each add fires SelectedIndexChanged each time, so
                        // the first class ends up selected and the display-name box is enabled to
                        // match it.
                        _ClassDropDown.SelectedIndex = 0;
                    }
                }
            }

            // If the current molecule has sequence unit. That means the drawing point is in Sequence mode.
            // Display the selected abbreviation in the Renderer.
            if (Molecule != null)
            {                
                // Without a contracted main abbreviation, the molecule is shown as it is.
                Molecule displayMol = Molecule;

                Sgroup msgroup = Molecule.GetMainAbbrev();
                if (msgroup != null && !msgroup.ExpandedFlag)
                {
                    // A contracted main abbreviation is swapped for its expanded structure so the
                    // preview shows its atoms.
                    displayMol = _Editor.GetAbbrevExpandedStructure(msgroup, msgroup.RelatedSeqUnit);
                }
                // Forces the full structure view in the preview instead of the sequence view.
                _Renderer.Preferences.ShowSequenceView = false;                
                // Data labels are added for display here; Save removes them before writing the
                // molfile and adds them back afterwards.
                TemplateEditor.RefreshDataLabels(displayMol, true);
                _Renderer.Molecule = displayMol;
                _Renderer.Refresh();
            }
            else
            {
                Molecule mol = _Editor.Molecule;
                Molecule selectedMol = null;
                // Proceeds only when the editor's drawing has exactly one fragment and at least
                // one atom; otherwise the preview stays empty.
                if (mol != null && mol.GetChildrenOfType(Fragment.OTYPE) != null && mol.GetChildrenOfType(Fragment.OTYPE).Count == 1
                    && mol.AtomCount >= 1)
                {
                    Fragment fragment = mol.GetChild(Fragment.OTYPE) as Fragment;
                    if (fragment != null)
                    {
                        // Selecting the fragment first makes the next call return that fragment as
                        // a molecule.
                        _Editor.SelectObject(fragment);
                    }

                    selectedMol = _Editor.GetSelectionAsMolecule(_Editor.Selection);
                    _Renderer.Preferences.ShowSequenceView = false;
                    Sgroup seqAbbrMol = selectedMol.GetMainAbbrevAll();
                    // As above, a contracted abbreviation is replaced by its expanded structure
                    // for the preview.
                    if (seqAbbrMol != null && !seqAbbrMol.ExpandedFlag)
                    {
                        selectedMol = _Editor.GetAbbrevExpandedStructure(seqAbbrMol, seqAbbrMol.RelatedSeqUnit);
                    }   
                    TemplateEditor.RefreshDataLabels(selectedMol, true);

                    _Renderer.Molecule = selectedMol;
                    _Renderer.Refresh();
                }               
            }
        }

        private void _CancelButton_Click(object sender, EventArgs e)
        {
            Close();
        }

        private void _ClassDropDown_SelectedIndexChanged(object sender, EventArgs e)
        {
            // SelectedIndex is -1 when nothing is selected, and the box state is left unchanged.
            if (_ClassDropDown.SelectedIndex > -1)
            {
                string templateType = _ClassDropDown.Text;
                // For these classes the 3-letter name box is disabled. Save then skips its empty
                // check and uses the short name as DisplayName.
                if (templateType == "RNA Sequences" || templateType == "DNA Sequences" || templateType == "Linkers" || templateType == "Attachments" || templateType == "BASE")
                {
                    _DisplayNameTextBox.Enabled = false;
                }
                else
                {
                    _DisplayNameTextBox.Enabled = true;
                }
            }
        }

        private AbbreviationToolbarContents GetCurrentContent()
        {
            // Returns null when either list is empty; otherwise returns the type at the combo's
            // selected index.
            if (_SequenceTemplateListCopy.Count > 0 && _ClassDropDown.Items.Count > 0)
            {
                return _SequenceTemplateListCopy[_ClassDropDown.SelectedIndex] as AbbreviationToolbarContents;
            }

            return null;
        }

        /// <summary>
        /// Linear scan that returns the first abbreviation whose stored molecule matches
        /// currentMol, or null. Entries without molfile content are skipped.
        /// </summary>
        private Abbreviation GetIdenticalStructure(Molecule currentMol, StandardAbbreviationContent content)
        {
            foreach (Abbreviation abbr in content.AbbreviationList)
            {
                Molecule currentMol1 = abbr.MolFileContent;
                if (currentMol1 != null)
                {
                    if (IsIdenticalStructure(currentMol1, currentMol))
                    {
                        return abbr;
                    }
                }
            }
            return null;
        }

        private bool IsIdenticalStructure(Molecule mol1, Molecule mol2)
        {
            // Structures count as identical when string.Compare finds their SMILES strings equal.
            string smiles1 = CaldaDexAPIIO.MoleculeToSMILES(mol1);
            string smiles2 = CaldaDexAPIIO.MoleculeToSMILES(mol2);

            if (string.Compare(smiles1, smiles2) == 0)
            {
                return true;
            }
            return false;
        }

        private string GenerateMolfileName(Abbreviation newAbbr)
        {           
            AbbreviationToolbarContents currentTemplateContent = GetCurrentContent();
            // Side effect on the caller's object: double quotes become spaces and the result is
            // trimmed, so ` A"1 ` becomes `A 1`.
            newAbbr.DisplayName = newAbbr.DisplayName.Replace('"',' ').Trim();
            if (currentTemplateContent != null)
            {
                // Builds the path as application data path + "Custom Sequence Templates" +
                // "Sequence-<type name>" + "<DisplayName>.mol". Without a current class, "Unnamed"
                // replaces the class folder.
                return DrawUtil.ApplicationDataPathString + "Custom Sequence Templates" + Path.DirectorySeparatorChar
                    + "Sequence-" + currentTemplateContent.Name + Path.DirectorySeparatorChar + newAbbr.DisplayName + ".mol";
            }

            return DrawUtil.ApplicationDataPathString + "Custom Sequence Templates" + Path.DirectorySeparatorChar
                    + "Unnamed" + Path.DirectorySeparatorChar + newAbbr.DisplayName + ".mol";
        }
        /// <summary>
        /// Set by the caller before showing; Load reads both flags to choose which classes are
        /// offered.
        /// </summary>
        public bool IsSavingAttachment { get; set; } = false;
        public bool IsSavingBaseTemplate { get; set; } = false;
        private void _SaveButton_Click(object sender, EventArgs e)
        {
            try
            {
                // Type name of the chosen class, used as the key for the abbreviation content and
                // stored as the new ClassName.
                string currentMapContentName = (_SequenceTemplateListCopy[_ClassDropDown.SelectedIndex] as AbbreviationToolbarContents).Name;

                AbbreviationToolbarContents currentTemplateContent = GetCurrentContent();
                StandardAbbreviationContent identicalAbbr = StandardAbbreviations.GetStandardAbbreviationContent(currentMapContentName);
                if (identicalAbbr == null)
                {
                    // A class with no stored abbreviations gets a new, empty content so the
                    // duplicate checks below still have something to search.
                    identicalAbbr = StandardAbbreviations.CreateNewStandardAbbreviationContent(currentMapContentName);
                }

                // Checks run in this order: empty short name, empty 3-letter name, empty full
                // name, duplicate short name, duplicate 3-letter name, identical structure. The
                // first failure shows a message and returns with the dialog still open.
                if (_OneLetterNameTextBox.Enabled == true && string.IsNullOrEmpty(_OneLetterNameTextBox.Text))
                {
                    System.Windows.Forms.MessageBox.Show("The Display Name (Short) cannot be empty.", "Invalid Template Name", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Error);
                    return;
                }
                if (_DisplayNameTextBox.Enabled == true && string.IsNullOrEmpty(_DisplayNameTextBox.Text))
                {
                    System.Windows.Forms.MessageBox.Show("The Name (3-letter) cannot be empty.", "Invalid Template Name", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Error);
                    return;
                }

                if (_FullNameTextBox.Enabled == true && string.IsNullOrEmpty(_FullNameTextBox.Text))
                {
                    System.Windows.Forms.MessageBox.Show("The Full Name field cannot be empty.", "Invalid Template Name", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Error);
                    return;
                }               

                if (identicalAbbr.OneLetterDisplayNames != null && identicalAbbr.OneLetterDisplayNames.Contains(_OneLetterNameTextBox.Text))
                {
                    System.Windows.Forms.MessageBox.Show("The Display Name (Short)- " + _OneLetterNameTextBox.Text + " - already exists. Change the Display Name (Short) to something unique.", "Invalid Template Name", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Error);
                    return;
                }

                if (identicalAbbr.DisplayNames != null && identicalAbbr.DisplayNames.Contains(_DisplayNameTextBox.Text))
                {
                    System.Windows.Forms.MessageBox.Show("The Name (3-letter)- " + _DisplayNameTextBox.Text + " - already exists. Change the Name (3-letter) to something unique.", "Invalid Template Name", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Error);
                    return;
                }
                // Duplicate structures are found by SMILES comparison against every stored
                // template of the class.
                Abbreviation identicalStructureAbbr = GetIdenticalStructure(_Renderer.Molecule, identicalAbbr);
                if (identicalStructureAbbr != null)
                {
                    System.Windows.Forms.MessageBox.Show("Template - " + identicalStructureAbbr.DisplayName + " - has identical structure with current structure. \n" 
                        + "Modify current structure and try again.", "Invalid Structure", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Error);
                    return;
                }


                // Data labels are stripped before the molfile is written so they are not saved;
                // they are added back after the write.
                TemplateEditor.RemoveDataLabels(_Renderer.Molecule);

                Abbreviation newAbbr = new Abbreviation();               
                // Disabled 3-letter box (see the class handler) means the short name doubles as
                // DisplayName.
                if (_DisplayNameTextBox.Enabled == false)
                { 
                    newAbbr.DisplayName = _OneLetterNameTextBox.Text;                    
                }
                else
                {
                    newAbbr.DisplayName = _DisplayNameTextBox.Text;
                }
                newAbbr.OneLetterDisplayName = _OneLetterNameTextBox.Text;

                newAbbr.PseudoAtomName = "";
                newAbbr.StarAtomName = "";
                newAbbr.FullName = _FullNameTextBox.Text;
                newAbbr.ClassName = currentMapContentName;
                newAbbr.Comment = _CommentTextBox.Text;                
                newAbbr.NatreClassName = _NaturalClassNameTextBox.Text;
                newAbbr.NatreDisplayName = _NaturalOneLetterNameTextBox.Text;
                // Set only when both natural-replacement fields are filled, joined as
                // "Class/Name"; "A" and "B" give "A/B".
                if (!string.IsNullOrEmpty(_NaturalClassNameTextBox.Text) && !string.IsNullOrEmpty(_NaturalOneLetterNameTextBox.Text))
                    newAbbr.NatreplaceName = newAbbr.NatreClassName + "/" + newAbbr.NatreDisplayName;
                // Must come after DisplayName is set, because the file name is built from it and
                // the call also cleans it.
                newAbbr.MolFile = GenerateMolfileName(newAbbr);                
                Sgroup msgroup = _Renderer.Molecule.GetMainAbbrevAll();

                AbbreviationToolbarContents abbrContent;

                if (msgroup != null)
                {
                    // Except for the LINKER class, the main abbreviation and then every other
                    // expanded Sgroup are contracted, so the saved content holds the contracted
                    // form.
                    if (msgroup.ExpandedFlag && GetCurrentContent().Name != "LINKER")
                    {
                        msgroup.ExpandedFlag = false;
                        msgroup.RepositionStructureOnExpandContract(false, _Editor.Renderer.Preferences.LabelHeight);
                    }
                    if (GetCurrentContent().Name != "LINKER")
                    {
                        foreach (Sgroup sg in _Renderer.Molecule.Sgroups)
                        {
                            if (sg.ExpandedFlag)
                            {
                                sg.ExpandedFlag = false;
                            }
                        }
                    }

                    // Stamps the main Sgroup with the class and names so the saved content carries
                    // them.
                    msgroup.SuperatomClass = currentMapContentName;
                    msgroup.DisplayName = newAbbr.DisplayName;
                    msgroup.Text = newAbbr.GetOneLetterDisplayName();
                    msgroup.NatrePlace = newAbbr.NatreplaceName;
                    _Renderer.Molecule.Name = msgroup.DisplayName;
                }

                // if it is a saving attachment, make attachment point is the first atom of the molecule
                if (GetCurrentContent().Name.Contains("SAG"))
                {
                    // Contains matches any type name that includes "SAG".
                    TemplateEditor.MakeAttachmentPointFirst(_Renderer.Molecule, _Editor);
                }
                // Takes the snapshot after contraction and label removal and before re-expansion;
                // moving it would change what is stored.
                newAbbr.UpdateMolfileContent(_Renderer.Molecule);
         
                TemplateEditor.RefreshDataLabels(_Renderer.Molecule, false);

                // Any main Sgroup left contracted is expanded again for display, so it ends
                // expanded even if it started contracted.
                if (msgroup != null && !msgroup.ExpandedFlag)
                {
                    msgroup.ExpandedFlag = true;
                    msgroup.RepositionStructureOnExpandContract(true, _Editor.Renderer.Preferences.LabelHeight);
                }
                // These flags and the refresh request tell the editor that the template set
                // changed.
                _Editor.SequenceTemplateModified = true;
                _Editor.IsAnySequenceTemplateAddedOrDeleted = true;
                _Editor.SetNeedRefresh();
                // Add the new abbreviation into standard abbreviations.
                abbrContent = GetCurrentContent();
                if (abbrContent != null)
                {
                    // Registers the template with the chosen class only when a current class
                    // exists.
                    StandardAbbreviations.AddNewAbbreviation(newAbbr, abbrContent);
                }
                _Editor.InvokeSequenceModified(SequenceTemplateEventArgs.SequenceModificationType.Added);
                string templateModifiedMessage = " Template.";
                // The message suffix is chosen by the combo text; any other class keeps the
                // generic " Template.".
                switch (_ClassDropDown.Text)
                {
                    case "AA Sequences":
                        templateModifiedMessage = " L-Amino Acid Template.";
                        break;
                    case "dAA Sequences":
                        templateModifiedMessage = " D-Amino Acid Template.";
                        break;
                    case "RNA Sequences":
                        templateModifiedMessage = " RNA Template.";
                        break;
                    case "DNA Sequences":
                        templateModifiedMessage = " DNA Template.";
                        break;
                    case "Linkers":
                        templateModifiedMessage = " Linker Template.";
                        break;
                    case "Attachments":
                        templateModifiedMessage = " Attachment Template.";
                        break;
                }
                // For example, saving under "AA Sequences" reads "Successfully added " + the
                // one-letter display name + " L-Amino Acid Template.".
                System.Windows.Forms.MessageBox.Show(this.Owner, "Successfully added " + newAbbr.GetOneLetterDisplayName() + templateModifiedMessage, "Save Template", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Information);
                if (_Editor.SeqModeUI != null && _Editor.SeqModeUI.Visible == true)
                {             
                    // A visible sequence-mode panel is reloaded now, so the pending
                    // added-or-deleted flag is cleared and the new template appears at once.
                    _Editor.IsAnySequenceTemplateAddedOrDeleted = false;
                    _Editor.SequenceEditorToolInstance.Init();
                    _Editor.SeqModeUI.UpdateContents(true);
                }
                _Editor.prefs.LeavingGroupDisplay = true;
                
                if(Molecule == null)
                {
                    // With no Molecule, the saved structure came from the editor's drawing, which
                    // is cleared through ClearAllAction.
                    ClearAllAction clearAction = (_Editor.GetAction(typeof(ClearAllAction)) as ClearAllAction);
                    if (clearAction != null)
                    {
                        clearAction.ActionPerformed(null, null);
                    }                    
                }
                else
                {
                    // we should update the drawing
                    Molecule moleculeAdded = newAbbr.MolFileContent;
                    // Otherwise the saved molecule is applied to the selected sequence unit as a
                    // modification, then the unit's modification is removed and the editor
                    // redraws.
                    SequenceUnit.AddModificationFromMolecule(SelectedSequenceUnit, moleculeAdded, _Editor.prefs.StandardBondLength, _Editor.prefs.LabelHeight, 1, _Editor.Molecule, true, true);

                    SelectedSequenceUnit.RemoveModification(_Editor.prefs.LabelHeight, true);
                    _Editor.Renderer.UpdateContents();
                    _Editor.Renderer.Refresh();
                    // Realigns only outside sequence view and only when both wrap size and block
                    // size are positive; the spacing is 0.8 of the renderer's object length.
                    if (!_Editor.Renderer.prefs.ShowSequenceView && _Editor.Renderer.prefs.SequenceGroupWrapSize > 0 && _Editor.Renderer.prefs.SequenceGroupBlockSize > 0)
                    {
                        _Editor.Molecule.ReAlignSequence(_Editor.Renderer.prefs.SequenceGroupWrapSize, _Editor.Renderer.prefs.SequenceGroupBlockSize,
                            _Editor.Renderer.ObjectLength * 0.8, Sgroup.BaseSequenceHeight);
                    }
                }
                // The dialog closes only after every step succeeds. Any exception shows its
                // message in an error box and leaves the dialog open.
                Close();
            }
            catch (Exception ex)
            {
                System.Windows.Forms.MessageBox.Show("An error occured while saving the template - " + ex.Message, "Save Structure", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Error);                
            }

        }
        #endregion
    }
}
