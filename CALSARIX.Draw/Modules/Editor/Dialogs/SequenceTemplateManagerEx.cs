using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Runtime.InteropServices;
using System.Text;
using System.Windows.Forms;
using CALSARIX.Draw.Chemistry;
using CALSARIX.Draw.HeadlessRenderer;
using CALSARIX.Draw.Modules.Editor.Tools;
using CALSARIX.Draw.Renderer;
using CALSARIX.Draw.Rendering;
using CALSARIX.Draw.Utils;
using static CALSARIX.Draw.Chemistry.Sgroup;
using CALSARIX.Draw.Nodes;
using CALSARIX.Draw.Utils.Abbreviations;
using CALSARIX.Draw.Chemistry.IO;
namespace CALSARIX.Draw.Modules.Editor.Dialogs
{
     
     /// <summary>
    /// Descrition	:	Sequence Template Manager Class	
    /// Method		:	SequenceTemplateManagerEx ( Constructor )
    /// Method		:	SequenceTemplateManagerEx_Load
    /// Method		:	PopulateTextContentDictionary
    /// Method		:	PopulateLibraryTree
    /// Method		:	UpdateCurrentContent
    /// Method		:	GetThumbnailImage
    /// Method		:	GetCurrentClass
    /// Method		:	_ExportContextMenu_Click
    /// Method		:	ExportTemplates
    /// Method		:	GetTemplateBlockString
    /// Method		:	GetContentAsSDString
    /// Method		:	GetCurrentContent
    /// Method		:	GetSubstring
    /// Method		:	_LibraryTreeView_BeforeExpand
    /// Method		:	_LibraryTreeView_AfterCollapse
    /// Method		:	_LibraryTreeView_AfterSelect
    /// Method		:	MakeLong
    /// Method		:	ListView_SetSpacing
    /// Method		:	_TemplatesListView_SelectedIndexChanged
    /// Method		:	_SearchTextBox_Enter
    /// Method		:	_SearchTextBox_Leave
    /// Method		:	_SearchTextBox_TextChanged
    /// Method		:	DrawingPanel_Click
    /// Method		:	IsNatreplaceChanged
    /// Method		:	_SaveButton_Click
    /// Method		:	GetAbbreviationWithDisplayNameMatch
    /// Method		:	_DeleteToolBarButton_Click
    /// Method		:	ClearDetailFields
    /// Method		:	_CancelButton_Click
    /// Method		:	_DeleteContextmenu_Click
    /// Method		:	_ListViewContextMenu_Opening
    /// Method		:	templateLibraryToolStripMenuItem_Click
    /// Method		:	selectedTemplatesToolStripMenuItem_Click
    /// Method		:	SequenceTemplateManagerEx_FormClosed
    /// Method		:	_NaturalOneLetterNameTextBox_TextChanged
    /// Pre-Condition	: 	N/A
    /// Post-condition	: 	N/A
    /// History         :	Added for Standard template editor.
    /// </summary>
    public class SequenceTemplateManagerEx : Form
    {
        #region VAR_DECLARATION
        /// <summary>
        /// Desc: The copied list from template definition file
        /// </summary>
        private System.Collections.ArrayList _SequenceTemplateListCopy;
        /// <summary>
        /// Desc: The sequence tool instance
        /// </summary>
        SequenceEditorTool _SequenceTool;
        /// <summary>
        /// Desc: The editor module
        /// </summary>
        private EditorModule _Editor;
        /// <summary>
        /// Desc: The image list to populate the thumbnails
        /// </summary>
        private ImageList _ImageList = new ImageList();
        /// <summary>
        /// Desc: The head less renderer to create thumbnails
        /// </summary>
        private readonly CALSARIX.Draw.HeadlessRenderer.HeadlessRenderer _HeadlessRenderer = new CALSARIX.Draw.HeadlessRenderer.HeadlessRenderer();
        /// <summary>
        /// Desc: The expand conttact tool
        /// </summary>
        private ExpandContractAbbreviationTool expandTool = null;
        /// <summary>
        /// Desc: The current abbreviation instance
        /// </summary>
        private Abbreviation _CurrentAbbreviation;
        /// <summary>
        /// Desc: The current molecule
        /// </summary>
        Molecule _Molecule;
        /// <summary>
        /// Desc: The v3000 mol string buffer
        /// </summary>
        V3000StringBuffer _MolStringBuffer = null;
        /// <summary>
        /// Desc: To compare the original content of text box and holds until save button is clicked
        /// </summary>
        private readonly Dictionary<TextBox, string> _TextBoxContent = new Dictionary<TextBox, string>();
        /// <summary>
        /// Desc: The library whose templates the list view currently shows
        /// </summary>
        private AbbreviationToolbarContents _CurrentContent;

        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.Panel panel3;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Panel panel4;
        private System.Windows.Forms.Panel panel2;
        private System.Windows.Forms.GroupBox groupBox3;
        private System.Windows.Forms.Label _NatNameLabel;
        private System.Windows.Forms.TextBox _NaturalOneLetterNameTextBox;
        private System.Windows.Forms.TextBox _NaturalClassNameTextBox;
        private System.Windows.Forms.Label _NatClassLabel;
        private System.Windows.Forms.Label classLabel;
        private System.Windows.Forms.TextBox _ClassNameTextBox;
        private System.Windows.Forms.Label _3LetterLabel;
        private System.Windows.Forms.TextBox _OneLetterNameTextBox;
        private System.Windows.Forms.TextBox _FullNameTextBox;
        private System.Windows.Forms.TextBox _DisplayNameTextBox;
        private System.Windows.Forms.Label _DisplayNameLabel;
        private System.Windows.Forms.Label _FullNameLabel;
        private System.Windows.Forms.Label _NameLabel;
        private System.Windows.Forms.Button _CancelButton;
        private System.Windows.Forms.Button _SaveButton;
        private System.Windows.Forms.Label label5;
        private System.Windows.Forms.ToolStrip _MainToolStrip;
        private System.Windows.Forms.ToolStripTextBox _SearchTextBox;
        private System.Windows.Forms.ListView _TemplatesListView;
        private System.Windows.Forms.TreeView _LibraryTreeView;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator4;
        private System.Windows.Forms.ToolStripButton _DeleteToolBarButton;
        private System.Windows.Forms.ImageList _TreeViewImages;
        private System.Windows.Forms.PictureBox pictureBox1;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator1;
        private System.Windows.Forms.TextBox _CommentTextBox;
        private System.Windows.Forms.Label _CommentLabel;
        private System.Windows.Forms.ContextMenuStrip _ListViewContextMenu;
        private System.Windows.Forms.ToolStripMenuItem _DeleteContextmenu;
        private System.Windows.Forms.ToolStripMenuItem _ExportContextMenu;
        private System.Windows.Forms.ToolTip toolTip1;
        private System.Windows.Forms.ToolStripSplitButton toolStripButton4;
        private System.Windows.Forms.ToolStripMenuItem templateLibraryToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem selectedTemplatesToolStripMenuItem;
        private global::CALSARIX.Draw.Renderer.Renderer _Renderer;
        private System.Windows.Forms.ErrorProvider errorProvider1;

        #endregion

        #region CONSTRUCTOR
        /// <summary>
        /// Constructor for SequenceTemplateManagerEx
        /// </summary>
        /// <param name="owner">represents the parent of the dialog box</param>
        /// <param name="title">the title name to be rendered</param>
        /// <param name="editor">represents the editor module instance</param>
        public SequenceTemplateManagerEx(Form owner, string title, EditorModule editor, SequenceEditorTool seqTool)
        {
            // InitializeComponent runs first so the designer controls exist before anything else
            // uses them.
            InitializeComponent();
            _SequenceTool = seqTool;
            _Editor = editor;
            Owner = owner;
        }
        #endregion

        #region EVENTS
        /// <summary>
        /// Desc:		 The load event for the form
        /// Pre-Condition	: 	N/A
        /// Post-condition	: 	N/A
        /// Params         :	sender - the object instance that raised this event
        ///                 e - the event args instance associated with this event 
        /// </summary>
        /// <param name="sender">object - the control that raises this event</param>
        /// <param name="e">EventArgs - the event arguments</param>
        private void SequenceTemplateManagerEx_Load(object sender, EventArgs e)
        {
            // Without a definition list, or with no toolbar types, the tree stays empty and
            // _SequenceTemplateListCopy stays null.
            if (StandardAbbreviations.SequenceTemplateDefList != null && StandardAbbreviations.SequenceTemplateDefList.SequenceToolbarTypes.Count > 0)
            {
                _SequenceTemplateListCopy = new System.Collections.ArrayList();
                //Copy the contents of the template list in another datastructure to avoid live presenetation of the template definiton file
                foreach (AbbreviationToolbarContents abbrContents in StandardAbbreviations.SequenceTemplateDefList.SequenceToolbarTypes)
                {
                    // Only the list is copied. Its entries are the same
                    // AbbreviationToolbarContents objects, so removing an abbreviation from the
                    // current library in the delete handler also changes the entry the definition
                    // list holds.
                    _SequenceTemplateListCopy.Add(abbrContents);
                }
                PopulateLibraryTree();
            }
        }

        /// <summary>
        /// Desc:		 To populate the content of the textboxes
        /// Pre-Condition	: 	N/A
        /// Post-condition	: 	N/A
        /// Params         :	-
        /// </summary>
        private void PopulateTextContentDictionary()
        {
            // Snapshot of the editable boxes; Save is enabled only when one of them differs from
            // this text. A box added here also needs its TextChanged wired to
            // _NaturalOneLetterNameTextBox_TextChanged.
            _TextBoxContent.Clear();
            _TextBoxContent.Add(_FullNameTextBox, _FullNameTextBox.Text);
            _TextBoxContent.Add(_NaturalClassNameTextBox, _NaturalClassNameTextBox.Text);
            _TextBoxContent.Add(_NaturalOneLetterNameTextBox, _NaturalOneLetterNameTextBox.Text);
            _TextBoxContent.Add(_CommentTextBox, _CommentTextBox.Text);
        }

        /// <summary>
        /// Desc:		 To populate the library tree with standard templates
        /// Pre-Condition	: 	N/A
        /// Post-condition	: 	N/A
        /// Params         :	-
        /// </summary>
        private void PopulateLibraryTree()
        {
            if (_SequenceTemplateListCopy != null && _SequenceTemplateListCopy.Count > 0)
            {
                TreeNode rootNode = new TreeNode("Sequence Templates");
                rootNode.ImageIndex = 0;
                foreach (AbbreviationToolbarContents item in _SequenceTemplateListCopy)
                {
                    string templateTypeName = string.Empty;
                    Folder folder = null;
                    if (_SequenceTool != null)
                    {
                        // The folder name from the sequence tool is preferred. Without a tool or a
                        // matching folder, the list entry's name is shown.
                        folder = _SequenceTool.GetFolder(item.Name);
                    }
                    if (folder != null)
                    {
                        templateTypeName = folder.Name;
                    }
                    else
                    {
                        templateTypeName = item.Name;
                    }
                    if (templateTypeName.Contains("-HUB"))
                    {
                        // A "-HUB" part is shown as " Central Library", so "X-HUB" becomes "X
                        // Central Library". Every occurrence is replaced.
                        templateTypeName = templateTypeName.Replace("-HUB", " Central Library");
                    }
                    // An entry whose name ends up empty gets no node.
                    if (!String.IsNullOrEmpty(templateTypeName))
                    {
                        TreeNode node = new TreeNode(templateTypeName);
                        node.ImageIndex = 2;
                        node.Tag = item;
                        node.ToolTipText = string.Empty;
                        rootNode.Nodes.Add(node);
                    }
                }
                _LibraryTreeView.Nodes.Add(rootNode);
                rootNode.ExpandAll();
                // Selecting the first library raises AfterSelect, which fills the template list
                // and, through its first item, the detail fields.
                _LibraryTreeView.SelectedNode = rootNode.Nodes[0];
            }
        }

        /// <summary>
        /// Desc:		 To update the current content of the dialog box
        /// Pre-Condition	: 	N/A
        /// Post-condition	: 	N/A
        /// Params         :	currentContent - the current abrreviation toolbar contents instance
        /// </summary>
        /// <param name="currentContent">the current abrreviation toolbar contents instance</param>
        private void UpdateCurrentContent(AbbreviationToolbarContents currentContent)
        {
            if (currentContent == null)
            {
                return;
            }
            _CurrentContent = currentContent;
            //Search for the same template type in Main toolstrips
            if ( currentContent.AbbreviationList.Count >= 0 )
            {
                _TemplatesListView.Items.Clear();
                _TemplatesListView.BeginUpdate();

                foreach (AbbreviationToolStrip abrStrip in _Editor.AbbrevationToolbarList )
                {
                    // Only toolbars that match this library by MolType and still have no items are
                    // added to the template store. A toolbar that already has items is left alone.
                    if( currentContent.Name.Equals(abrStrip.Group.MolType) && abrStrip.Items.Count <= 0 && _Editor.TemplGroupSelector != null )
                    {
                        //Prepopulate the Template tree with the details
                      _Editor.TemplGroupSelector.AddToTemplateStore( abrStrip.AbbreviationGroup );
                    }
                }
                // A fresh image list for each library keeps image indices starting at 0, in step
                // with the items added below.
                _ImageList = new ImageList();
                _ImageList.ImageSize = new Size(80, 80);

                foreach (Abbreviation item in currentContent.AbbreviationList)
                {
                    if (item.MolFileContent != null)
                    {
                        Image img = GetThumbnailImage(item.MolFileContent);
                        if (img != null)
                        {
                            _ImageList.Images.Add(img);
                        }
                        // The item uses the index of the image just added. When GetThumbnailImage
                        // returns null, the item reuses the previous item's image, or gets -1 (no
                        // image) if none was added yet.
                        var listItem = new ListViewItem(item.GetOneLetterDisplayName(), _ImageList.Images.Count - 1);
                        listItem.Tag = item;
                        _TemplatesListView.Items.Add(listItem);
                    }
                }
                _TemplatesListView.LargeImageList = _ImageList;
                _TemplatesListView.EndUpdate();

                // Selecting the first item raises SelectedIndexChanged, which fills the preview
                // and detail fields; an empty library clears them instead.
                if (_TemplatesListView.Items.Count > 0)
                {
                    // Select the first item.
                    _TemplatesListView.Items[0].Selected = true;
                }
                else
                {
                    ClearDetailFields();
                }
                //Function call to set the spacing between list view items
                ListView_SetSpacing(_TemplatesListView, 92, 104);
            }
        }

       
        /// <summary>
        /// Desc:		 get thumbnail image for Molecule for dialog box
        /// Pre-Condition	: 	N/A
        /// Post-condition	: 	N/A
        /// Params         :	molecule - the molecule whose thumbnail image is to be generated
        /// </summary>
        /// <param name="molecule">the molecule whose thumbnail image is to be generated</param>
        /// <returns>Image the renderered image of the molecule</returns>
        private Image GetThumbnailImage( Molecule molecule )
        {
            // Works on a copy, so expanding the abbreviation and stripping attachment points never
            // touch the stored template.
            Molecule templateMolecule = molecule.Copy;
            Sgroup currentTemplate = templateMolecule.GetMainAbbrevAll();

            if (currentTemplate != null)
            {
                //Check whether the current template is in the expanded mode or not
                if (currentTemplate.ExpandedFlag == false)
                {
                    if (expandTool == null)
                    {
                        // The expand tool is looked up once and cached in expandTool; the preview
                        // and canvas-click paths share the same lazy lookup.
                        expandTool = _Editor.GetTool(typeof(ExpandContractAbbreviationTool)) as ExpandContractAbbreviationTool;
                    }

                    // A contracted template is expanded on the copy so the thumbnail shows the
                    // full structure, and the flag records that state.
                    currentTemplate = expandTool.ExpandFromAbbreviationName(currentTemplate, templateMolecule);
                    currentTemplate.RepositionStructureOnExpandContract(true, _Editor.prefs.LabelHeight);
                    currentTemplate.ExpandedFlag = true;
                }
            }
            if (templateMolecule != null)
            {
                TemplateEditor.RemoveAttachmentPoints(templateMolecule);
                // Sequence view is turned off so the thumbnail is drawn as a structure.
                _HeadlessRenderer.Preferences.ShowSequenceView = false;
                // 80 x 80 matches _ImageList.ImageSize, the size at which the list stores
                // thumbnails.
                return _HeadlessRenderer.PaintMolecule(templateMolecule, 80, 80, false);
            }
            return null;
        }

        /// <summary>
        /// Desc:		 get the current abbreviation class
        /// Pre-Condition	: 	N/A
        /// Post-condition	: 	N/A
        /// Params         :	abbr - the current abbreviation instance
        /// </summary>
        /// <param name="abbr">the current abbreviation instance</param>
        /// <returns>string - the abbreviation class name</returns>
        private string GetCurrentClass(Abbreviation abbr)
        {

            // Class name fallback order: abbr.ClassName, then abbr.MolType, then the selected
            // library's Class, then its Name, else empty. Example: no ClassName and MolType "X"
            // yields "X". With neither, a library with an empty Class and Name "Y" yields "Y".
            if (abbr != null)
            {
                string abbrClassName = abbr.ClassName;
                if ((abbrClassName == null) || (abbrClassName.Length <= 0))
                {
                    if (abbr.MolType != null && abbr.MolType.Length > 0)
                    {
                        abbrClassName = abbr.MolType;
                    }
                }
                if (!string.IsNullOrEmpty(abbrClassName))
                {
                    return abbrClassName;
                }
            }
            AbbreviationToolbarContents abbrContents = GetCurrentContent();
            if (abbrContents != null)
            {
                if (abbrContents.Class.Length > 0)
                {
                    return abbrContents.Class;
                }
                else
                {
                    return abbrContents.Name;
                }
            }
            return string.Empty;
        }

        /// <summary>
        /// Desc:		 the click event for export context menu
        /// Pre-Condition	: 	N/A
        /// Post-condition	: 	N/A
        /// Params         :	sender - the object instance that raised this event
        ///                 e - the event args instance associated with this event 
        /// </summary>
        /// <param name="sender">object - the control that raises this event</param>
        /// <param name="e">EventArgs - the event arguments</param>
        private void _ExportContextMenu_Click(object sender, EventArgs e)
        {
            if (_TemplatesListView.SelectedItems.Count > 0)
            {
                DialogResult result = DialogResult.No;
                if (_TemplatesListView.SelectedItems.Count == 1)
                {
                    result = MessageBox.Show(this, "Do you want to export " + _CurrentAbbreviation.GetOneLetterDisplayName() + " Template?", "Export Template",
                         MessageBoxButtons.YesNo, MessageBoxIcon.Question);
                }
                else
                {
                    result = MessageBox.Show(this, "Do you want to export the selected " + _TemplatesListView.SelectedItems.Count + " Templates?", "Export Templates",
                        MessageBoxButtons.YesNo, MessageBoxIcon.Question);
                }
                if (result == DialogResult.Yes)
                {
                    if (ExportTemplates())
                    {
                        MessageBox.Show(this, "Successfully exported the Template(s).", "Export Template", MessageBoxButtons.OK, MessageBoxIcon.Information);
                    }
                }
            }
        }
        /// <summary>
        /// Desc:		 export the selected templates to a molfile
        /// Pre-Condition	: 	N/A
        /// Post-condition	: 	N/A
        /// Params         :	-
        /// </summary>
        /// <returns>bool - if the templates are exported successfully</returns>
        private bool ExportTemplates()
        {
            SaveFileDialog fileDialog = null;
            fileDialog = new SaveFileDialog();
            fileDialog.RestoreDirectory = true;
            fileDialog.AddExtension = true;
            fileDialog.Filter = "molfiles(*.mol)|*.mol|All files (*.*)|*.*";
            fileDialog.InitialDirectory = _Editor.DataPath;

           
            if (DialogResult.OK == fileDialog.ShowDialog())
            {
                StringBuilder sb = new StringBuilder();
                // An empty molecule supplies the molfile header and trailer. The template block is
                // inserted just before the "M  END" line, so all templates sit inside that one
                // molfile.
                sb.AppendLine(V3000MolfileWriter.GenerateSimpleMolfileString(new Molecule(), null, string.Empty, null, false, "\r\n"));
                sb.Insert(sb.ToString().IndexOf("M  END"), GetTemplateBlockString());
                if (sb.Length <= 0)
                {
                    MessageBox.Show(this, "File is empty or could not be saved", "Export Template", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                    return false;
                }

                try
                {
                    // write out the contents of the file
                    using (StreamWriter writer = new StreamWriter(new System.IO.FileStream(fileDialog.FileName, System.IO.FileMode.Create, System.IO.FileAccess.Write, System.IO.FileShare.None), DrawUtil.Encoding))
                    {
                        writer.Write(sb.ToString());
                    }
                    return true;
                }
                catch (Exception ex)
                {
                    MessageBox.Show(this, "Error while exporting the templates." + ex.Message, _Editor.Integrator.ApplicationName, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                    return false;
                }
            }
            else
            {
                return false;
            }
        }


        /// <summary>
        /// Desc:		 to get template block string
        /// Pre-Condition	: 	N/A
        /// Post-condition	: 	N/A
        /// Params         :	-
        /// </summary>
        /// <returns>string - the template block string</returns>
        private string GetTemplateBlockString()
        {
            // Template numbers start at 1 and advance only for items that resolve to an
            // abbreviation, so they stay consecutive when an entry is skipped. Example: three
            // selected items with the second unresolved are written as templates 1 and 2.
            int index = 1;
            StringBuilder sb = new StringBuilder();
            sb.Append ( "M  V30 BEGIN TEMPLATE");
            // The block lines end in CRLF, matching the line ending passed to the molfile writer.
            sb.Append("\r\n");

            foreach (ListViewItem selItem in _TemplatesListView.SelectedItems)
            {

                // Items normally carry their Abbreviation in Tag. Without one, the first
                // abbreviation in the current library with the same one-letter display name is
                // used.
                Abbreviation currentAbbr = selItem.Tag as Abbreviation;
                if (currentAbbr == null)
                {
                    currentAbbr = GetAbbreviationWithDisplayNameMatch(selItem.Text);
                }
                if (currentAbbr != null)
                {

                    sb.Append(GetContentAsSDString(currentAbbr, index));
                    index++;
                }
            }
            sb.Append ( "M  V30 END TEMPLATE");
            sb.Append("\r\n");
            return sb.ToString();
        }

        /// <summary>
        /// Desc:		 to get content as sd string
        /// Pre-Condition	: 	N/A
        /// Post-condition	: 	N/A
        /// Params         :	currentAbbr - the current abbreviation
        ///                 index - the index
        /// </summary>
        /// <param name="currentAbbr">the current abbreviation</param>
        /// <param name="index">the index</param>
        /// <returns>string - the content as sd string</returns>
        private string GetContentAsSDString(Abbreviation currentAbbr, int index)
        {
            // A new buffer is made for each template, so the field holds only the last template's
            // text.
            _MolStringBuffer = new V3000StringBuffer("\r\n");
            Molecule tempMol = currentAbbr.MolFileContent;

            tempMol.GetMainAbbrev();

            _MolStringBuffer.Append(V3000MolfileWriter.lineStart);
            // The header is built from the stored molecule. Only the CTAB below is written from a
            // clone, so setting the chiral flag leaves the stored content unchanged.
            _MolStringBuffer.Append(V3000MolfileWriter.GetTemplateHeader(currentAbbr, tempMol, index));
            tempMol = tempMol.Clone() as Molecule;
            tempMol.CheckAndSetChiralFlag(false, true); 

            _MolStringBuffer.AppendBlock(V3000MolfileWriter.GenerateCTAB(tempMol, null, string.Empty, null, false, "\r\n"));
            _MolStringBuffer.Append("\r\n");
            return _MolStringBuffer.ToString();
        }

        /// <summary>
        /// Desc:		 to get the current content
        /// Pre-Condition	: 	N/A
        /// Post-condition	: 	N/A
        /// Params         :	-
        /// </summary>
        /// <returns>AbbreviationToolbarContents - the current content instance</returns>
        private AbbreviationToolbarContents GetCurrentContent()
        {
            if (_SequenceTemplateListCopy.Count > 0 && _LibraryTreeView.Nodes.Count > 0)
            {
                // The library last shown in the list view is returned, so selecting the root
                // node keeps acting on that library.
                return _CurrentContent;
            }
            return null;
        }

        /// <summary>
        /// Desc:		 get the substring
        /// Pre-Condition	: 	N/A
        /// Post-condition	: 	N/A
        /// Params         :	mainString - the main string
        ///                 property - the property
        /// </summary>
        /// <param name="mainString">the main string</param>
        /// <param name="property">the property</param>
        /// <returns>string - the substring value</returns>
        private string GetSubstring(string mainString, string property)
        {
            // "CLASS" returns the text before the first '/', "ONENAME" the text after the last
            // '/', and any other property an empty string. Example: "AA/Ala" gives "AA" and "Ala".
            // Without a '/', CLASS throws inside the try and returns empty. ONENAME returns the
            // whole string, because LastIndexOf gives -1 and the start becomes 0.
            string returnValue = string.Empty;
            try
            {

                if (property.Equals("CLASS"))
                    returnValue = mainString.Substring(0, mainString.IndexOf("/"));
                else if (property.Equals("ONENAME"))
                    returnValue = mainString.Substring(mainString.LastIndexOf("/") + 1);
            }
            catch
            {
                return returnValue;
            }
            return returnValue;
        }

        /// <summary>
        /// Desc:		 the before expand event for the library tree view
        /// Pre-Condition	: 	N/A
        /// Post-condition	: 	N/A
        /// Params         :	sender - the object instance that raised this event
        ///                 e - the event args instance associated with this event 
        /// </summary>
        /// <param name="sender">object - the control that raises this event</param>
        /// <param name="e">TreeViewCancelEventArgs - the event arguments</param>
        private void _LibraryTreeView_BeforeExpand(object sender, TreeViewCancelEventArgs e)
        {
            if (e.Node.Nodes.Count > 0)
            {
                // In _TreeViewImages, index 1 is the open-folder image and index 0 the closed one.
                // Only nodes with children switch, and the root's image follows along.
                e.Node.ImageIndex = 1;
                e.Node.SelectedImageIndex = 1;
                _LibraryTreeView.Nodes[0].ImageIndex = 1;
            }
        }

        /// <summary>
        /// Desc:		 the after collapse event for the library tree view
        /// Pre-Condition	: 	N/A
        /// Post-condition	: 	N/A
        /// Params         :	sender - the object instance that raised this event
        ///                 e - the event args instance associated with this event 
        /// </summary>
        /// <param name="sender">object - the control that raises this event</param>
        /// <param name="e">TreeViewEventArgs - the event arguments</param>
        private void _LibraryTreeView_AfterCollapse(object sender, TreeViewEventArgs e)
        {
            if (e.Node.Nodes.Count > 0)
            {
                e.Node.ImageIndex = 0;
                e.Node.SelectedImageIndex = 0;
                _LibraryTreeView.Nodes[0].ImageIndex = 0;
            }
        }

        /// <summary>
        /// Desc:		 the after seclect event for the library tree view
        /// Pre-Condition	: 	N/A
        /// Post-condition	: 	N/A
        /// Params         :	sender - the object instance that raised this event
        ///                 e - the event args instance associated with this event 
        /// </summary>
        /// <param name="sender">object - the control that raises this event</param>
        /// <param name="e">TreeViewEventArgs - the event arguments</param>
        private void _LibraryTreeView_AfterSelect(object sender, TreeViewEventArgs e)
        {
            // The root node carries no Tag, so selecting it leaves the template list as it was.
            if (_LibraryTreeView.SelectedNode != null && _LibraryTreeView.SelectedNode.Tag != null && _LibraryTreeView.SelectedNode.Tag is AbbreviationToolbarContents)
            {
                UpdateCurrentContent(_LibraryTreeView.SelectedNode.Tag as AbbreviationToolbarContents);
            }
        }

        /// <summary>
        /// Desc:		 make long by shifting the bit
        /// Pre-Condition	: 	N/A
        /// Post-condition	: 	N/A
        /// Params         :	lowPart - the lower part
        ///                 highPart - the higher part
        /// </summary>
        /// <param name="lowPart">the lower part</param>
        /// <param name="highPart">the higher part</param>
        /// <returns>int - the shifted output</returns>
        public int MakeLong(short lowPart, short highPart)
        {
            // Packs lowPart into the low 16 bits and highPart into the high 16 bits, the layout
            // LVM_SETICONSPACING expects in lParam. The ushort cast stops a negative low part from
            // sign-extending over the high word. Example: MakeLong(92, 104) = 104 << 16 | 92 =
            // 6815836, which is 0x0068005C.
            return (ushort)lowPart | highPart << 16;
        }

        /// <summary>
        /// The WinForms ListView has no icon-spacing property, so the spacing is set through the
        /// native message.
        /// </summary>
        [DllImport("user32.dll")]
        public static extern IntPtr SendMessage(IntPtr hWnd, uint Msg, IntPtr wParam, IntPtr lParam);

        /// <summary>
        /// Desc:		 set the spacing for the list view
        /// Pre-Condition	: 	N/A
        /// Post-condition	: 	N/A
        /// Params         :	listview - the list view
        ///                 cx - cordinate x
        ///                 cy - cordinate y
        /// </summary>
        /// <param name="listview">the list view</param>
        /// <param name="cx">cordinate x</param>
        /// <param name="cy">cordinate y</param>
        public void ListView_SetSpacing(ListView listview, short cx, short cy)
        {
            const int LVM_FIRST = 0x1000;
            const int LVM_SETICONSPACING = LVM_FIRST + 53;
            // LVM_SETICONSPACING is 0x1000 + 53 = 0x1035. Reading listview.Handle creates the
            // native window if it does not exist yet.
            SendMessage(listview.Handle, LVM_SETICONSPACING, IntPtr.Zero, (IntPtr)MakeLong(cx, cy));
        }
        /// <summary>
        /// Desc:		 the selection change event
        /// Pre-Condition	: 	N/A
        /// Post-condition	: 	N/A
        /// Params         :	sender - the object instance that raised this event
        ///                 e - the event args instance associated with this event 
        /// </summary>
        /// <param name="sender">object - the control that raises this event</param>
        /// <param name="e">EventArgs - the event arguments</param>
        private void _TemplatesListView_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (_SequenceTemplateListCopy.Count > 0 && _TemplatesListView.SelectedItems.Count > 0 && _TemplatesListView.SelectedItems[0].Tag != null)
            {
                // The snapshot is emptied before the fields are refilled, so every TextChanged
                // raised below finds nothing to compare and leaves Save disabled. The new snapshot
                // is taken only once all fields hold the new template's values.
                _TextBoxContent.Clear();
                Abbreviation abbreviation = _TemplatesListView.SelectedItems[0].Tag as Abbreviation;
                // The preview works on a copy. Edits reach the stored template only through Save,
                // which compares this copy with MolFileContent.
                Molecule templateMolecule = abbreviation.MolFileContent.Copy;
                Sgroup currentTemplate = templateMolecule.GetMainAbbrevAll();

                if (currentTemplate != null)
                {
                    //Check whether the current template is in the expanded mode or not
                    if (currentTemplate.ExpandedFlag == false)
                    {
                        if (expandTool == null)
                        {
                            expandTool = _Editor.GetTool(typeof(ExpandContractAbbreviationTool)) as ExpandContractAbbreviationTool;
                        }

                        currentTemplate = expandTool.ExpandFromAbbreviationName(currentTemplate, templateMolecule);
                        currentTemplate.RepositionStructureOnExpandContract(true, _Editor.prefs.LabelHeight);
                        currentTemplate.ExpandedFlag = true;
                    }
                }
                // In libraries whose name contains "SAG", the first atom is marked as the
                // attachment point when the template has more than one atom.
                if (GetCurrentContent().Name.Contains("SAG"))
                {
                    ArrayList atomList = templateMolecule.GetChildrenOfType(Atom.OTYPE);
                    if (atomList != null && atomList.Count > 1)
                    {
                        (atomList[0] as Atom).AttachmentPoint = true;
                    }
                }
                // Removing before adding keeps exactly one DrawingPanel_Click subscription however
                // often the selection changes. Delegates built from the same method and target
                // compare equal, so the removal matches an earlier addition and does nothing when
                // there is none.
                _Editor.DrawingPanel.Click -= new System.EventHandler(DrawingPanel_Click);
                _Editor.DrawingPanel.Click += new System.EventHandler(DrawingPanel_Click);

                if (templateMolecule != null)
                {
                    TemplateEditor.RefreshDataLabels(templateMolecule, true);
                    _Renderer.Preferences.ShowSequenceView = false;
                    // _Molecule is the working copy that Save edits and writes back, and the
                    // renderer shows that same instance.
                    _Renderer.Molecule = _Molecule = templateMolecule;
                }
                
                string templateClass = GetCurrentClass(abbreviation);
                Sgroup newAbb = abbreviation.MolFileContent != null ? abbreviation.MolFileContent.GetMainAbbrev() : null;
                // The class box is cleared and disabled for "SAG" classes, for templates without a
                // main abbreviation, and for main abbreviations that are not sequence
                // abbreviations.
                if (templateClass.Contains("SAG") || newAbb == null || newAbb.IsSequenceAbbreviation() == false)
                {
                    _ClassNameTextBox.Text = string.Empty;
                    _ClassNameTextBox.Enabled = false;
                }
                else if (!string.IsNullOrEmpty(templateClass))
                {
                    _ClassNameTextBox.Enabled = true;
                    _ClassNameTextBox.Text = templateClass;
                }
                _DisplayNameTextBox.Text = abbreviation.DisplayName;
                _FullNameTextBox.Text = abbreviation.FullName;
                _OneLetterNameTextBox.Text = abbreviation.GetOneLetterDisplayName();

                // The template date is shown in the comment box only when there is no comment.
                if (string.IsNullOrEmpty(abbreviation.Comment))
                {
                    _CommentTextBox.Text = abbreviation.TemplateDate;
                }
                else
                {
                    _CommentTextBox.Text = abbreviation.Comment;
                }

                // The natural replacement on the molecule's main abbreviation takes precedence
                // over the abbreviation's NatreplaceName. Both use the "class/name" form that
                // GetSubstring splits.
                if ( newAbb != null && !string.IsNullOrEmpty(newAbb.NatrePlace))
                {
                    _NaturalClassNameTextBox.Text = GetSubstring(newAbb.NatrePlace, "CLASS");
                    _NaturalOneLetterNameTextBox.Text = GetSubstring(newAbb.NatrePlace, "ONENAME");
                }
                 else if (abbreviation != null && !string.IsNullOrEmpty(abbreviation.NatreplaceName))
                {
                    _NaturalClassNameTextBox.Text = GetSubstring(abbreviation.NatreplaceName, "CLASS");
                    _NaturalOneLetterNameTextBox.Text = GetSubstring(abbreviation.NatreplaceName, "ONENAME");
                }
                else
                {
                    _NaturalClassNameTextBox.Text = string.Empty;
                    _NaturalOneLetterNameTextBox.Text = string.Empty;
                }
                // Only the full name, natural replacement and comment stay editable, the same
                // boxes PopulateTextContentDictionary snapshots.
                _ClassNameTextBox.ReadOnly = true;
                _DisplayNameTextBox.ReadOnly = true;
                _OneLetterNameTextBox.ReadOnly = true;

                _CurrentAbbreviation = abbreviation;
                PopulateTextContentDictionary();
                // Called with a null sender to skip the paired-field check and only recompute
                // Save. Save stays disabled because nothing differs from the fresh snapshot.
                _NaturalOneLetterNameTextBox_TextChanged(null,null);
            }
        }

        /// <summary>
        /// Desc:		 To get custom molfile name
        /// Pre-Condition	: 	N/A
        /// Post-condition	: 	N/A
        /// Params         :	abbr - the abbreviation instance
        /// </summary>
        /// <param name="abbr">the abbreviation instance</param>
        /// <returns></returns>
        private string GetCustomMolfilename(Abbreviation abbr)
        {
            // Maps a template's molfile into the "Custom Sequence Templates" folder under the
            // application data path, keeping its parent folder name and file name. Example:
            // "...\Lib\P\a.mol" becomes ApplicationDataPathString + "Custom Sequence
            // Templates\P\a.mol". Paths already containing that folder name are returned
            // unchanged, so repeated saves reuse the same file. ApplicationDataPathString is
            // joined without a separator, so it must end with one.
            string orgMol = System.IO.Path.GetDirectoryName(abbr.MolFile);
            string fileName = System.IO.Path.GetFileName(abbr.MolFile);
            string folderNameToLookFor = orgMol.Substring(orgMol.LastIndexOf(System.IO.Path.DirectorySeparatorChar) + 1);

            string localMolfile = abbr.MolFile;
            if (!orgMol.Contains("Custom Sequence Templates"))
            {
                localMolfile = DrawUtil.ApplicationDataPathString + @"Custom Sequence Templates" + System.IO.Path.DirectorySeparatorChar + folderNameToLookFor + System.IO.Path.DirectorySeparatorChar + fileName;
            }
            return localMolfile;
        }

        /// <summary>
        /// Desc:		 the searchtextbox enter event 
        /// Pre-Condition	: 	N/A
        /// Post-condition	: 	N/A
        /// Params         :	sender - the object instance that raised this event
        ///                 e - the event args instance associated with this event 
        /// </summary>
        /// <param name="sender">object - the control that raises this event</param>
        /// <param name="e">EventArgs - the event arguments</param>
        private void _SearchTextBox_Enter(object sender, EventArgs e)
        {

            // Entering the box clears the placeholder. The resulting TextChanged searches for an
            // empty prefix, which matches every item, so the first list item is selected.
            if (_SearchTextBox.Text == "Search...")
            {
                _SearchTextBox.Text = "";
            }

        }
        /// <summary>
        /// Desc:		 the searchtextbox leave event 
        /// Pre-Condition	: 	N/A
        /// Post-condition	: 	N/A
        /// Params         :	sender - the object instance that raised this event
        ///                 e - the event args instance associated with this event 
        /// </summary>
        /// <param name="sender">object - the control that raises this event</param>
        /// <param name="e">EventArgs - the event arguments</param>
        private void _SearchTextBox_Leave(object sender, EventArgs e)
        {

            // Leaving always restores the placeholder and discards any typed search text; that
            // assignment also runs a search for "Search...".
            if (_SearchTextBox.Text != "Search...")
            {
                _SearchTextBox.Text = "Search...";
            }
        }
        /// <summary>
        /// Desc:		 the text changed event for the template list view search
        /// Pre-Condition	: 	N/A
        /// Post-condition	: 	N/A
        /// Params         :	sender - the object instance that raised this event
        ///                 e - the event args instance associated with this event 
        /// </summary>
        /// <param name="sender">object - the control that raises this event</param>
        /// <param name="e">EventArgs - the event arguments</param>
        private void _SearchTextBox_TextChanged(object sender, EventArgs e)
        {
            //If list view has items
            if (_TemplatesListView.Items.Count > 0)
            {
                foreach (ListViewItem lItem in _TemplatesListView.Items)
                {
                    // Case-insensitive prefix match in list order, which is sorted ascending. The
                    // first hit replaces the whole selection and is scrolled into view.
                    if (lItem.Text.ToLower().StartsWith(_SearchTextBox.Text.ToLower()))
                    {
                        //unselect all the selected items 
                        _TemplatesListView.SelectedItems.Clear();
                        //select the found item
                        _TemplatesListView.Items[lItem.Index].Selected = true;
                        //make found item visible
                        lItem.EnsureVisible();
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Desc:		 the comment text changed event
        /// Pre-Condition	: 	N/A
        /// Post-condition	: 	N/A
        /// Params         :	sender - the object instance that raised this event
        ///                 e - the event args instance associated with this event 
        /// </summary>
        /// <param name="sender">object - the control that raises this event</param>
        /// <param name="e">EventArgs - the event arguments</param>
        private void _CommentTextBox_TextChanged(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// Desc:		 the drawing panel left mouse click event
        /// Pre-Condition	: 	N/A
        /// Post-condition	: 	N/A
        /// Params         :	sender - the object instance that raised this event
        ///                 e - the event args instance associated with this event 
        /// </summary>
        /// <param name="sender">object - the control that raises this event</param>
        /// <param name="e">EventArgs - the event arguments</param>
        private void DrawingPanel_Click(object sender, EventArgs e)
        {
            // The placed structure is a clone of the preview, so the editor and the dialog do not
            // share one molecule instance.
            Molecule moleculeToDraw = _Renderer.Molecule.Clone() as Molecule;
            Sgroup currentTemplate = moleculeToDraw.GetMainAbbrevAll();

            if (currentTemplate != null)
            {
                //Check whether the current template is in the expanded mode or not
                if (currentTemplate.ExpandedFlag == false)
                {
                    if (expandTool == null)
                    {
                        expandTool = _Editor.GetTool(typeof(ExpandContractAbbreviationTool)) as ExpandContractAbbreviationTool;
                    }

                    currentTemplate = expandTool.ExpandFromAbbreviationName(currentTemplate, moleculeToDraw);
                    currentTemplate.RepositionStructureOnExpandContract(true, _Editor.prefs.LabelHeight);
                    currentTemplate.ExpandedFlag = true;
                }
            }
            if (moleculeToDraw != null)
            {
                // All changes from one placement sit in a single undo block.
                _Editor.BeginUndoBlock("add sequence template");
                // Scaled to the editor's standard bond length so the template matches the drawing
                // scale.
                moleculeToDraw.ScaleAverageBondLengthTo(_Editor.prefs.StandardBondLength);

                _Editor.Renderer.prefs.ShowSequenceView = false;
                Fragment.PerceiveFragments(moleculeToDraw);
                ArrayList objectsAdded;
                Point3d addLocation;
                if (!StructureHoverTool.AppendStructureToEditor(moleculeToDraw, _Editor, out objectsAdded, out addLocation))
                {
                    // On failure the undo block is aborted and the user is told; the handler is
                    // still detached below.
                    _Editor.AbortUndoBlock();
                    MsgBoxEx boxEx = new MsgBoxEx(_Editor.Integrator as Form, "Cannot transfer the structure, please try again.", "Add structure",
                       1, false);
                    boxEx.ShowDialog(_Editor);
                }
                else
                {
                    //Remove all the conflicted groups
                    StereoGroup.ResolveStereoGroupConflicts(_Editor.Molecule);

                    _Editor.Renderer.UpdateContents();
                    Point previousLocation = _Editor.DrawingPanel.PointToClient(Control.MousePosition);
                    // The click point is converted from screen to panel to object coordinates. The
                    // added objects are then shifted by its difference from the add location.
                    // Example: added at (2, 3) and clicked at (10, 5) moves them by (8, 2).
                    double x = _Editor.Renderer.objectx(previousLocation.X);
                    double y = _Editor.Renderer.objecty(previousLocation.Y);
                    double dx = addLocation.x;
                    double dy = addLocation.y;
                    // Walking backwards lets RemoveAt run without skipping the next entry.
                    // Fragments with no parent molecule are dropped, so only objects inside a
                    // molecule are translated.
                    for (int i = objectsAdded.Count - 1; i >= 0; i--)
                    {
                        if ( objectsAdded[i] is Fragment && ((Fragment)objectsAdded[i]).GetParent(Molecule.OTYPE) == null )
                        {
                            objectsAdded.RemoveAt(i);
                            continue;
                        }
                    }
                    TranslateObjectTool.TranslateChemGraphicsObjects(objectsAdded, null, _Editor, x - dx, y - dy);
                    _Editor.Renderer.Refresh();
                }
                _Editor.Renderer.UpdateContents();
                _Editor.Refresh();
                // The handler is detached after each placement, so one canvas click adds one copy.
                // Selecting a template again re-arms it.
                _Editor.DrawingPanel.Click -= new System.EventHandler(DrawingPanel_Click);
                _Editor.EndUndoBlock("add sequence template");
            }
        }

       
        /// <summary>
        /// Desc:		 To check whther natreplace name changed or not
        /// Pre-Condition	: 	N/A
        /// Post-condition	: 	N/A
        /// Params         :	molecule1 - the first molecule
        ///                 molecule2 - the second molecule
        /// </summary>
        /// <param name="molecule1">the first molecule</param>
        /// <param name="molecule2">the second molecule</param>
        /// <returns>bool - if the natreplace name changed or not</returns>
        private bool IsNatreplaceChanged(Molecule molecule1, Molecule molecule2)
        {
            // Returns false when either molecule is null. Otherwise it returns true when only one
            // has a natural replacement or when their replacements differ.
            if (molecule1 == null)
            {
                return false;
            }
            if (molecule2 == null)
            {
                return false;
            }

            bool isNatReplaceChanged = false;
            if (molecule1.HASNATREPLACE() != molecule2.HASNATREPLACE())
            {
                isNatReplaceChanged = true;
            }
            else if (molecule1.GetNaturalReplacement() != molecule2.GetNaturalReplacement())
            {
                isNatReplaceChanged = true;
            }
            return isNatReplaceChanged;
        }

        /// <summary>
        /// Desc:		 the save button click event
        /// Pre-Condition	: 	N/A
        /// Post-condition	: 	N/A
        /// Params         :	sender - the object instance that raised this event
        ///                 e - the event args instance associated with this event 
        /// </summary>
        /// <param name="sender">object - the control that raises this event</param>
        /// <param name="e">EventArgs - the event arguments</param>
        private void _SaveButton_Click(object sender, EventArgs e)
        {
            _CurrentAbbreviation.FullName = _FullNameTextBox.Text;
            _CurrentAbbreviation.OneLetterDisplayName = _OneLetterNameTextBox.Text;

         
            _CurrentAbbreviation.NatreClassName = _NaturalClassNameTextBox.Text;
            _CurrentAbbreviation.NatreDisplayName = _NaturalOneLetterNameTextBox.Text;
            if (!string.IsNullOrEmpty(_CurrentAbbreviation.NatreClassName) && !string.IsNullOrEmpty(_CurrentAbbreviation.NatreDisplayName))
            {
                // Natural replacement is stored as "class/name", which GetSubstring splits back on
                // load. Example: "AA" and "A" give "AA/A". When either part is empty,
                // NatreplaceName keeps its earlier value.
                _CurrentAbbreviation.NatreplaceName = _CurrentAbbreviation.NatreClassName + "/" + _CurrentAbbreviation.NatreDisplayName;
            }
            _CurrentAbbreviation.Comment = _CommentTextBox.Text;
            Sgroup currentMainAbbreviation = _Molecule.GetMainAbbrevAll();
            // The preview copy was expanded for display; it is contracted again so the structure
            // is saved in abbreviated form. Repositioning needs the editor's renderer for the
            // label height.
            if ( currentMainAbbreviation != null && currentMainAbbreviation.ExpandedFlag )
            {
                currentMainAbbreviation.ExpandedFlag = false;
                if (_Editor != null && _Editor.Renderer != null)
                {
                    currentMainAbbreviation.RepositionStructureOnExpandContract ( false , _Editor.Renderer.Preferences.LabelHeight );
                }
            }
            if (currentMainAbbreviation != null)
            {
                // Names are copied onto the main abbreviation and the molecule, so the stored
                // structure carries the same display name, text and natural replacement as the
                // abbreviation.
                currentMainAbbreviation.DisplayName = _CurrentAbbreviation.DisplayName;
                currentMainAbbreviation.Text = _CurrentAbbreviation.GetOneLetterDisplayName();
                currentMainAbbreviation.NatrePlace = _CurrentAbbreviation.NatreplaceName;
                _Molecule.Name = _CurrentAbbreviation.DisplayName;
            }
            //Set the expanded flag of all sgroups to false.
            foreach (Sgroup sgroupAbbr in _Molecule.Sgroups)
            {
                // Every Sgroup, not only the main one, is stored contracted.
                if (sgroupAbbr.ExpandedFlag)
                {
                    sgroupAbbr.ExpandedFlag = false;
                }
            }
            if (GetCurrentContent().Name.Contains("SAG"))
            {
                // Mirrors the preview, which marks the first atom as attachment point for the same
                // "SAG" libraries.
                TemplateEditor.MakeAttachmentPointFirst(_Molecule, _Editor);
            }
            // The molfile is rewritten only when there is no stored content, the structure
            // differs, or the natural replacement changed. Name and comment edits alone update
            // only the abbreviation object.
            if (_CurrentAbbreviation.MolFileContent == null || !Molecule.IsIdenticalStructure(_Molecule, _CurrentAbbreviation.MolFileContent) ||
                IsNatreplaceChanged(_Molecule, _CurrentAbbreviation.MolFileContent ) )
            {
                if (!_CurrentAbbreviation.HasCustomizedStructure)
                {
                    // OriginalMolfile is recorded only before the first customization, so later
                    // saves keep pointing at the original file.
                    _CurrentAbbreviation.OriginalMolfile = _CurrentAbbreviation.MolFile;
                }
                _CurrentAbbreviation.MolFile = GetCustomMolfilename(_CurrentAbbreviation);
                // Data labels are removed while the content is updated and added back afterwards.
                // They are therefore not stored in the template but still show in the preview.
                TemplateEditor.RemoveDataLabels(_Molecule);
                _CurrentAbbreviation.UpdateMolfileContent(_Molecule);
                TemplateEditor.RefreshDataLabels(_Molecule, false);
            }
            _Editor.SequenceTemplateModified = true;
            _Editor.SetNeedRefresh();

            //To update the changes in the UI without refreshing the entire content
            if (_TemplatesListView.SelectedItems.Count > 0)
            {
                // The item keeps the same abbreviation object, so later selections read the saved
                // values without rebuilding the list.
                _TemplatesListView.SelectedItems[0].Tag = _CurrentAbbreviation;
            }
            _Editor.InvokeSequenceModified(SequenceTemplateEventArgs.SequenceModificationType.Modified);

            MessageBox.Show(this, "Successfully updated the detail information of " + _CurrentAbbreviation.GetOneLetterDisplayName() + " Template.", "Save Details", MessageBoxButtons.OK, MessageBoxIcon.Information);
            // A new snapshot after saving disables Save until the next edit.
            PopulateTextContentDictionary();
            _NaturalOneLetterNameTextBox_TextChanged(null,null);
        }

        /// <summary>
        /// Desc:		 To get the templates that missed their natrereplace part
        /// Pre-Condition	: 	N/A
        /// Post-condition	: 	N/A
        /// Params         :	text - the text
        /// </summary>
        /// <param name="text">the text</param>
        /// <returns>Abbreviation - the abbreviation instance</returns>
        private Abbreviation GetAbbreviationWithDisplayNameMatch(string text)
        {
            // The first match by one-letter display name wins when names repeat. Returns null when
            // the library has no entries or none match.
            AbbreviationToolbarContents currentContent = GetCurrentContent();
            if (currentContent != null && currentContent.AbbreviationList.Count > 0)
            {
                foreach (Abbreviation abbr in currentContent.AbbreviationList)
                {
                    if (text == abbr.GetOneLetterDisplayName())
                    {
                        return abbr;
                    }
                }
            }
            return null;
        }


        /// <summary>
        /// Desc:		 the delete button click event
        /// Pre-Condition	: 	N/A
        /// Post-condition	: 	N/A
        /// Params         :	sender - the object instance that raised this event
        ///                 e - the event args instance associated with this event 
        /// </summary>
        /// <param name="sender">object - the control that raises this event</param>
        /// <param name="e">EventArgs - the event arguments</param>
        private void _DeleteToolBarButton_Click(object sender, EventArgs e)
        {
            if (_TemplatesListView.SelectedItems.Count > 0)
            {
                DialogResult result = DialogResult.No;
                if (_TemplatesListView.SelectedItems.Count == 1)
                {

                    // The single-item message names _CurrentAbbreviation, which the last selection
                    // change set.
                    result = MessageBox.Show(this, "Do you want to remove this " + _CurrentAbbreviation.GetOneLetterDisplayName() + " Template permanently?",
                        "Remove Template", MessageBoxButtons.OKCancel, MessageBoxIcon.None);
                }
                else
                {
                    result = MessageBox.Show(this, "Do you want to remove the selected " + _TemplatesListView.SelectedItems.Count + " Templates permanently?",
                        "Remove Templates", MessageBoxButtons.OKCancel, MessageBoxIcon.None);
                }
                if (result == DialogResult.OK)
                {
                    int deletedCount = 0;
                    foreach (ListViewItem selItem in _TemplatesListView.SelectedItems)
                    {

                    Abbreviation currentAbbr = selItem.Tag as Abbreviation;
                    if (currentAbbr == null)
                    {
                        // check for display name match 
                        currentAbbr = GetAbbreviationWithDisplayNameMatch(selItem.Text);
                    }
                        selItem.Remove();

                        // The abbreviation is removed both from the standard content for its class
                        // and from the current library. deletedCount also counts list items whose
                        // abbreviation could not be found.
                        if (currentAbbr != null)
                        {
                            //remove the abbreviation
                            StandardAbbreviationContent abbreviationContent = StandardAbbreviations.GetStandardAbbreviationContent(currentAbbr.ClassName);
                            if (abbreviationContent != null)
                            {
                                abbreviationContent.RemoveAbbreviation(currentAbbr);
                            }
                            AbbreviationToolbarContents abbrContent = GetCurrentContent();
                            if (abbrContent != null)
                            {
                                abbrContent.RemoveAbbreviation(currentAbbr);
                            }
                        }
                        if (_TemplatesListView.Items.Count > 0)
                        {
                            // Select the first item. 
                            _TemplatesListView.Items[0].Selected = true;
                        }
                        else
                        {
                            ClearDetailFields();
                        }
                        _TemplatesListView.Invalidate();
                        deletedCount++;
                    }

                    _Editor.SequenceTemplateModified = true;
                    _Editor.IsAnySequenceTemplateAddedOrDeleted = true;
                    _Editor.SetNeedRefresh();
                    _Editor.InvokeSequenceModified(SequenceTemplateEventArgs.SequenceModificationType.Removed);

                    MessageBox.Show(this, "Successfully deleted " + deletedCount + " Template(s).", "Delete Template", MessageBoxButtons.OK, MessageBoxIcon.Information);
                    if (_Editor.SeqModeUI != null && _Editor.SeqModeUI.Visible)
                    {
                        // When the sequence mode UI is open, it is rebuilt at once and the
                        // added-or-deleted flag is reset; otherwise the flag stays set for later.
                        _Editor.IsAnySequenceTemplateAddedOrDeleted = false;
                        _Editor.SequenceEditorToolInstance.Init();
                         _Editor.SeqModeUI.UpdateContents(true);
                    }
                }
            }
        }

        /// <summary>
        /// Desc:		 to clear the content of the detail fields
        /// Pre-Condition	: 	N/A
        /// Post-condition	: 	N/A
        /// Params         :	-
        /// </summary>
        private void ClearDetailFields()
        {
            _TextBoxContent.Clear();
            _Renderer.Molecule = null;
            _DisplayNameTextBox.Text = string.Empty;
            _FullNameTextBox.Text = string.Empty;
            _OneLetterNameTextBox.Text = string.Empty;
            _CommentTextBox.Text = string.Empty;
            _ClassNameTextBox.Text = string.Empty;
            _NaturalClassNameTextBox.Text = string.Empty;
            _NaturalOneLetterNameTextBox.Text = string.Empty;
            // _CurrentAbbreviation is null after this, and Save and the single-item messages read
            // it.
            _CurrentAbbreviation = null;
        }

        /// <summary>
        /// Desc:		 the cancel button click event
        /// Pre-Condition	: 	N/A
        /// Post-condition	: 	N/A
        /// Params         :	sender - the object instance that raised this event
        ///                 e - the event args instance associated with this event 
        /// </summary>
        /// <param name="sender">object - the control that raises this event</param>
        /// <param name="e">EventArgs - the event arguments</param>
        private void _CancelButton_Click(object sender, EventArgs e)
        {
            // Clears the sequence tool's reference to this dialog; FormClosed does the same when
            // the dialog closes by other routes.
            _Editor.SequenceEditorToolInstance.EditTemplateManagerEx = null;
            Close();
        }
        /// <summary>
        /// Desc:		 the delete context menu click event
        /// Pre-Condition	: 	N/A
        /// Post-condition	: 	N/A
        /// Params         :	sender - the object instance that raised this event
        ///                 e - the event args instance associated with this event 
        /// </summary>
        /// <param name="sender">object - the control that raises this event</param>
        /// <param name="e">EventArgs - the event arguments</param>
        private void _DeleteContextmenu_Click(object sender, EventArgs e)
        {
            // Runs the toolbar delete handler, so both entry points share one confirmation and
            // removal path.
            _DeleteToolBarButton.PerformClick();
        }

        /// <summary>
        /// Desc:		 the opening event of the context menu
        /// Pre-Condition	: 	N/A
        /// Post-condition	: 	N/A
        /// Params         :	sender - the object instance that raised this event
        ///                 e - the event args instance associated with this event 
        /// </summary>
        /// <param name="sender">object - the control that raises this event</param>
        /// <param name="e">CancelEventArgs - the event arguments</param>
        private void _ListViewContextMenu_Opening(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // The list context menu does not open without a selection, so Delete and Export never
            // start from it with nothing selected.
            e.Cancel = _TemplatesListView.SelectedItems.Count == 0;
        }

        /// <summary>
        /// Desc:		 the click event for the template library menu
        /// Pre-Condition	: 	N/A
        /// Post-condition	: 	N/A
        /// Params         :	sender - the object instance that raised this event
        ///                 e - the event args instance associated with this event 
        /// </summary>
        /// <param name="sender">object - the control that raises this event</param>
        /// <param name="e">EventArgs - the event arguments</param>
        private void templateLibraryToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // TopMost is dropped while the library export dialog is open so this window does not
            // cover it, then set back afterwards.
            this.TopMost = false;
            ExportTemplateDialog libExport = new ExportTemplateDialog(_Editor);
            libExport.ShowDialog();
            this.TopMost = true;
        }

        /// <summary>
        /// Desc:		 the click event for the selected templates menu
        /// Pre-Condition	: 	N/A
        /// Post-condition	: 	N/A
        /// Params         :	sender - the object instance that raised this event
        ///                 e - the event args instance associated with this event 
        /// </summary>
        /// <param name="sender">object - the control that raises this event</param>
        /// <param name="e">EventArgs - the event arguments</param>
        private void selectedTemplatesToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // Runs the context menu export handler, so both entry points export the current
            // selection the same way.
            this._ExportContextMenu.PerformClick();
        }

        /// <summary>
        /// Descrition	:	Desctructor to dispose resources while form is closedevents	
        /// Method		:	SequenceTemplateManagerEx_FormClosed
        /// Pre-Condition	: 	N/A
        /// Post-condition	: 	N/A
        /// Params         :	sender - the object instance that raised this event
        ///                 e - the event args instance associated with this event 
        /// </summary>
        /// <param name="sender">object - the control that raises this event</param>
        /// <param name="e">FormClosedEventArgs - the event arguments</param>
        private void SequenceTemplateManagerEx_FormClosed(object sender, FormClosedEventArgs e)
        {
            _Editor.SequenceEditorToolInstance.EditTemplateManagerEx = null;
            // Detaches the canvas handler so clicks after closing no longer add templates.
            _Editor.DrawingPanel.Click -= new System.EventHandler(DrawingPanel_Click);
        }

        /// <summary>
        /// Desc:		 the text changed event for the display name textboxes
        /// Pre-Condition	: 	N/A
        /// Post-condition	: 	N/A
        /// Params         :	sender - the object instance that raised this event
        ///                 e - the event args instance associated with this event 
        /// </summary>
        /// <param name="sender">object - the control that raises this event</param>
        /// <param name="e">EventArgs - the event arguments</param>
        private void _NaturalOneLetterNameTextBox_TextChanged(object sender, EventArgs e)
        {
            // Shared TextChanged handler for the full name, comment and both natural replacement
            // boxes. Save is disabled first and enabled again only when a box differs from the
            // snapshot. For user edits, both natural replacement parts must be filled or both left
            // empty. Example: class "AA" with an empty name flags the name box and keeps Save
            // disabled.
            errorProvider1.Clear();
            _SaveButton.Enabled = false;
            if (sender != null && _NaturalClassNameTextBox.Text != string.Empty && _NaturalOneLetterNameTextBox.Text == string.Empty)
            {
                errorProvider1.SetError(_NaturalOneLetterNameTextBox, "Display name cannot be empty");
                return;
            }
            if (sender != null && _NaturalOneLetterNameTextBox.Text != string.Empty && _NaturalClassNameTextBox.Text == string.Empty)
            {
                errorProvider1.SetError(_NaturalClassNameTextBox, "Natural class name cannot be empty");
                return;
            }
            foreach (TextBox textBox in _TextBoxContent.Keys)
            {
                string presentContent = _TextBoxContent[textBox];
                string changedContent = textBox.Text;
                if (presentContent != changedContent)
                {
                    _SaveButton.Enabled = true;
                    return;
                }
            }
        }
        #endregion

        #region Windows Form Designer generated code
        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Required method for Designer support.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(SequenceTemplateManagerEx));
            this.panel3 = new System.Windows.Forms.Panel();
            this._TemplatesListView = new System.Windows.Forms.ListView();
            this._ListViewContextMenu = new System.Windows.Forms.ContextMenuStrip(this.components);
            this._DeleteContextmenu = new System.Windows.Forms.ToolStripMenuItem();
            this._ExportContextMenu = new System.Windows.Forms.ToolStripMenuItem();
            this.pictureBox1 = new System.Windows.Forms.PictureBox();
            this._MainToolStrip = new System.Windows.Forms.ToolStrip();
            this._SearchTextBox = new System.Windows.Forms.ToolStripTextBox();
            this.toolStripButton4 = new System.Windows.Forms.ToolStripSplitButton();
            this.templateLibraryToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.selectedTemplatesToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator4 = new System.Windows.Forms.ToolStripSeparator();
            this._DeleteToolBarButton = new System.Windows.Forms.ToolStripButton();
            this.toolStripSeparator1 = new System.Windows.Forms.ToolStripSeparator();
            this.label1 = new System.Windows.Forms.Label();
            this.panel4 = new System.Windows.Forms.Panel();
            this._Renderer = new global::CALSARIX.Draw.Renderer.Renderer();
            this.panel2 = new System.Windows.Forms.Panel();
            this._CommentTextBox = new System.Windows.Forms.TextBox();
            this._CommentLabel = new System.Windows.Forms.Label();
            this.label5 = new System.Windows.Forms.Label();
            this._CancelButton = new System.Windows.Forms.Button();
            this._SaveButton = new System.Windows.Forms.Button();
            this.groupBox3 = new System.Windows.Forms.GroupBox();
            this._NatNameLabel = new System.Windows.Forms.Label();
            this._NaturalOneLetterNameTextBox = new System.Windows.Forms.TextBox();
            this._NaturalClassNameTextBox = new System.Windows.Forms.TextBox();
            this._NatClassLabel = new System.Windows.Forms.Label();
            this.classLabel = new System.Windows.Forms.Label();
            this._ClassNameTextBox = new System.Windows.Forms.TextBox();
            this._3LetterLabel = new System.Windows.Forms.Label();
            this._OneLetterNameTextBox = new System.Windows.Forms.TextBox();
            this._FullNameTextBox = new System.Windows.Forms.TextBox();
            this._DisplayNameTextBox = new System.Windows.Forms.TextBox();
            this._DisplayNameLabel = new System.Windows.Forms.Label();
            this._FullNameLabel = new System.Windows.Forms.Label();
            this._NameLabel = new System.Windows.Forms.Label();
            this._LibraryTreeView = new System.Windows.Forms.TreeView();
            this._TreeViewImages = new System.Windows.Forms.ImageList(this.components);
            this.toolTip1 = new System.Windows.Forms.ToolTip(this.components);
            this.errorProvider1 = new System.Windows.Forms.ErrorProvider(this.components);
            this.panel3.SuspendLayout();
            this._ListViewContextMenu.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).BeginInit();
            this._MainToolStrip.SuspendLayout();
            this.panel4.SuspendLayout();
            this.panel2.SuspendLayout();
            this.groupBox3.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.errorProvider1)).BeginInit();
            this.SuspendLayout();
            // 
            // panel3
            // 
            this.panel3.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.panel3.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.panel3.Controls.Add(this._TemplatesListView);
            this.panel3.Controls.Add(this.pictureBox1);
            this.panel3.Controls.Add(this._MainToolStrip);
            this.panel3.Location = new System.Drawing.Point(182, 1);
            this.panel3.Name = "panel3";
            this.panel3.Size = new System.Drawing.Size(574, 250);
            this.panel3.TabIndex = 2;
            // 
            // _TemplatesListView
            // 
            this._TemplatesListView.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this._TemplatesListView.ContextMenuStrip = this._ListViewContextMenu;
            this._TemplatesListView.Dock = System.Windows.Forms.DockStyle.Fill;
            this._TemplatesListView.HeaderStyle = System.Windows.Forms.ColumnHeaderStyle.None;
            this._TemplatesListView.HideSelection = false;
            this._TemplatesListView.Location = new System.Drawing.Point(0, 31);
            this._TemplatesListView.Name = "_TemplatesListView";
            this._TemplatesListView.ShowGroups = false;
            this._TemplatesListView.Size = new System.Drawing.Size(572, 217);
            this._TemplatesListView.Sorting = System.Windows.Forms.SortOrder.Ascending;
            this._TemplatesListView.TabIndex = 1;
            this._TemplatesListView.UseCompatibleStateImageBehavior = false;
            this._TemplatesListView.SelectedIndexChanged += new System.EventHandler(this._TemplatesListView_SelectedIndexChanged);
            // 
            // _ListViewContextMenu
            // 
            this._ListViewContextMenu.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this._DeleteContextmenu,
            this._ExportContextMenu});
            this._ListViewContextMenu.Name = "_ListViewContextMenu";
            this._ListViewContextMenu.Size = new System.Drawing.Size(108, 48);
            this._ListViewContextMenu.Opening += new System.ComponentModel.CancelEventHandler(this._ListViewContextMenu_Opening);
            // 
            // _DeleteContextmenu
            // 
            this._DeleteContextmenu.Image = global::CALSARIX.Draw.Editor.Properties.Resources.delete;
            this._DeleteContextmenu.Name = "_DeleteContextmenu";
            this._DeleteContextmenu.Size = new System.Drawing.Size(107, 22);
            this._DeleteContextmenu.Text = "Delete";
            this._DeleteContextmenu.Click += new System.EventHandler(this._DeleteContextmenu_Click);
            // 
            // _ExportContextMenu
            // 
            this._ExportContextMenu.Image = global::CALSARIX.Draw.Editor.Properties.Resources.export;
            this._ExportContextMenu.Name = "_ExportContextMenu";
            this._ExportContextMenu.Size = new System.Drawing.Size(107, 22);
            this._ExportContextMenu.Text = "Export";
            this._ExportContextMenu.Click += new System.EventHandler(this._ExportContextMenu_Click);
            // 
            // pictureBox1
            // 
            this.pictureBox1.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.pictureBox1.BackColor = System.Drawing.Color.White;
            this.pictureBox1.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Center;
            this.pictureBox1.Image = global::CALSARIX.Draw.Editor.Properties.Resources.Search16x16;
            this.pictureBox1.Location = new System.Drawing.Point(553, 7);
            this.pictureBox1.Name = "pictureBox1";
            this.pictureBox1.Size = new System.Drawing.Size(16, 16);
            this.pictureBox1.SizeMode = System.Windows.Forms.PictureBoxSizeMode.AutoSize;
            this.pictureBox1.TabIndex = 2;
            this.pictureBox1.TabStop = false;
            // 
            // _MainToolStrip
            // 
            this._MainToolStrip.AutoSize = false;
            this._MainToolStrip.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this._SearchTextBox,
            this.toolStripButton4,
            this.toolStripSeparator4,
            this._DeleteToolBarButton,
            this.toolStripSeparator1});
            this._MainToolStrip.Location = new System.Drawing.Point(0, 0);
            this._MainToolStrip.Name = "_MainToolStrip";
            this._MainToolStrip.RenderMode = System.Windows.Forms.ToolStripRenderMode.System;
            this._MainToolStrip.Size = new System.Drawing.Size(572, 31);
            this._MainToolStrip.TabIndex = 0;
            this._MainToolStrip.Text = "toolStrip1";
            // 
            // _SearchTextBox
            // 
            this._SearchTextBox.Alignment = System.Windows.Forms.ToolStripItemAlignment.Right;
            this._SearchTextBox.Name = "_SearchTextBox";
            this._SearchTextBox.Size = new System.Drawing.Size(150, 31);
            this._SearchTextBox.Text = "Search...";
            this._SearchTextBox.Enter += new System.EventHandler(this._SearchTextBox_Enter);
            this._SearchTextBox.Leave += new System.EventHandler(this._SearchTextBox_Leave);
            this._SearchTextBox.TextChanged += new System.EventHandler(this._SearchTextBox_TextChanged);
            // 
            // toolStripButton4
            // 
            this.toolStripButton4.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.templateLibraryToolStripMenuItem,
            this.selectedTemplatesToolStripMenuItem});
            this.toolStripButton4.Image = global::CALSARIX.Draw.Editor.Properties.Resources.export;
            this.toolStripButton4.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.toolStripButton4.Name = "toolStripButton4";
            this.toolStripButton4.Size = new System.Drawing.Size(72, 28);
            this.toolStripButton4.Text = "Export";
            // 
            // templateLibraryToolStripMenuItem
            // 
            this.templateLibraryToolStripMenuItem.Image = global::CALSARIX.Draw.Editor.Properties.Resources.SeqTempManag;
            this.templateLibraryToolStripMenuItem.ImageTransparentColor = System.Drawing.Color.White;
            this.templateLibraryToolStripMenuItem.Name = "templateLibraryToolStripMenuItem";
            this.templateLibraryToolStripMenuItem.Size = new System.Drawing.Size(184, 22);
            this.templateLibraryToolStripMenuItem.Text = "Template Library";
            this.templateLibraryToolStripMenuItem.Click += new System.EventHandler(this.templateLibraryToolStripMenuItem_Click);
            // 
            // selectedTemplatesToolStripMenuItem
            // 
            this.selectedTemplatesToolStripMenuItem.Image = global::CALSARIX.Draw.Editor.Properties.Resources.TextFormat;
            this.selectedTemplatesToolStripMenuItem.Name = "selectedTemplatesToolStripMenuItem";
            this.selectedTemplatesToolStripMenuItem.Size = new System.Drawing.Size(184, 22);
            this.selectedTemplatesToolStripMenuItem.Text = "Selected Template(s)";
            this.selectedTemplatesToolStripMenuItem.Click += new System.EventHandler(this.selectedTemplatesToolStripMenuItem_Click);
            // 
            // toolStripSeparator4
            // 
            this.toolStripSeparator4.Name = "toolStripSeparator4";
            this.toolStripSeparator4.Size = new System.Drawing.Size(6, 31);
            // 
            // _DeleteToolBarButton
            // 
            this._DeleteToolBarButton.Image = global::CALSARIX.Draw.Editor.Properties.Resources.delete;
            this._DeleteToolBarButton.ImageTransparentColor = System.Drawing.Color.Magenta;
            this._DeleteToolBarButton.Name = "_DeleteToolBarButton";
            this._DeleteToolBarButton.Size = new System.Drawing.Size(60, 28);
            this._DeleteToolBarButton.Text = "Delete";
            this._DeleteToolBarButton.Click += new System.EventHandler(this._DeleteToolBarButton_Click);
            // 
            // toolStripSeparator1
            // 
            this.toolStripSeparator1.Name = "toolStripSeparator1";
            this.toolStripSeparator1.Size = new System.Drawing.Size(6, 31);
            // 
            // label1
            // 
            this.label1.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.label1.BackColor = System.Drawing.SystemColors.GradientInactiveCaption;
            this.label1.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.label1.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label1.Location = new System.Drawing.Point(1, 253);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(756, 23);
            this.label1.TabIndex = 3;
            this.label1.Text = "Template Details";
            this.label1.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // panel4
            // 
            this.panel4.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
            | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.panel4.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.panel4.Controls.Add(this._Renderer);
            this.panel4.Location = new System.Drawing.Point(1, 277);
            this.panel4.Name = "panel4";
            this.panel4.Size = new System.Drawing.Size(179, 214);
            this.panel4.TabIndex = 4;
            // 
            // _Renderer
            // 
            this._Renderer.AutoSizeStructure = true;
            this._Renderer.BinHexSketch = resources.GetString("_Renderer.BinHexSketch");
            ((System.Windows.Forms.UserControl)(this._Renderer)).BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this._Renderer.ChimeString = "CYAAFQwAofwQWewa3CUGfz0WkMPL5qxVmFo5m76ACOjWJ8ky^U2fTm6Fps93hFc^brsAxOcgXUWg1ixCrlJCfVwh4Ea^$9elWrJo8^GwaEId6SYHAQu5hEUSVzNTuWwzmjsDhDgATphh";
            this._Renderer.CopyingEnabled = true;
            this._Renderer.DisplayOnEmpty = null;
            ((System.Windows.Forms.Control)(this._Renderer)).Dock = System.Windows.Forms.DockStyle.Fill;
            this._Renderer.FileName = null;
            this._Renderer.HighlightInfo = "";
            this._Renderer.IsBitmapFromOLE = false;
            ((System.Windows.Forms.Control)(this._Renderer)).Location = new System.Drawing.Point(0, 0);
            this._Renderer.MolfileString = "\n  NORVETODraw07261717222D\n\n  0  0  0     0  0            999 V3000\nM  V30 BEGIN CTAB\nM  V30 COUNTS 0 0 0 0 0\nM  V30 END CTAB\nM  END\n";
            ((System.Windows.Forms.Control)(this._Renderer)).Name = "_Renderer";
            this._Renderer.PastingEnabled = false;
            this._Renderer.PreferencesFileName = "default.xml";
            this._Renderer.RendererBorderStyle = System.Windows.Forms.ButtonBorderStyle.Inset;
            ((System.Windows.Forms.Control)(this._Renderer)).Size = new System.Drawing.Size(177, 212);
            this._Renderer.SketchString = resources.GetString("_Renderer.SketchString");
            this._Renderer.SmilesString = "";
            ((System.Windows.Forms.Control)(this._Renderer)).TabIndex = 13;
            this._Renderer.URLEncodedMolfileString = "%0a++NORVETODraw07261717222D%0a%0a++0++0++0+++++0++0++++++++++++999+V3000%0aM++V30+BEGIN+CTAB%0aM++V30+COUNTS+0+0+0+0+0%0aM++V30+END+CTAB%0aM++END%0a";
            // 
            // panel2
            // 
            this.panel2.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.panel2.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.panel2.Controls.Add(this._CommentTextBox);
            this.panel2.Controls.Add(this._CommentLabel);
            this.panel2.Controls.Add(this.label5);
            this.panel2.Controls.Add(this._CancelButton);
            this.panel2.Controls.Add(this._SaveButton);
            this.panel2.Controls.Add(this.groupBox3);
            this.panel2.Controls.Add(this.classLabel);
            this.panel2.Controls.Add(this._ClassNameTextBox);
            this.panel2.Controls.Add(this._3LetterLabel);
            this.panel2.Controls.Add(this._OneLetterNameTextBox);
            this.panel2.Controls.Add(this._FullNameTextBox);
            this.panel2.Controls.Add(this._DisplayNameTextBox);
            this.panel2.Controls.Add(this._DisplayNameLabel);
            this.panel2.Controls.Add(this._FullNameLabel);
            this.panel2.Controls.Add(this._NameLabel);
            this.panel2.Location = new System.Drawing.Point(182, 278);
            this.panel2.Name = "panel2";
            this.panel2.Size = new System.Drawing.Size(574, 214);
            this.panel2.TabIndex = 5;
            // 
            // _CommentTextBox
            // 
            this._CommentTextBox.Location = new System.Drawing.Point(243, 103);
            this._CommentTextBox.Multiline = true;
            this._CommentTextBox.Name = "_CommentTextBox";
            this._CommentTextBox.Size = new System.Drawing.Size(320, 61);
            this._CommentTextBox.TabIndex = 35;
            this._CommentTextBox.TextChanged += new System.EventHandler(this._NaturalOneLetterNameTextBox_TextChanged);
            // 
            // _CommentLabel
            // 
            this._CommentLabel.AutoSize = true;
            this._CommentLabel.Location = new System.Drawing.Point(240, 87);
            this._CommentLabel.Name = "_CommentLabel";
            this._CommentLabel.Size = new System.Drawing.Size(51, 13);
            this._CommentLabel.TabIndex = 34;
            this._CommentLabel.Text = "Comment";
            // 
            // label5
            // 
            this.label5.BackColor = System.Drawing.SystemColors.ActiveCaptionText;
            this.label5.Location = new System.Drawing.Point(0, 173);
            this.label5.Name = "label5";
            this.label5.Size = new System.Drawing.Size(572, 1);
            this.label5.TabIndex = 33;
            this.label5.Text = "label5";
            // 
            // _CancelButton
            // 
            this._CancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this._CancelButton.Image = global::CALSARIX.Draw.Editor.Properties.Resources.cancel;
            this._CancelButton.Location = new System.Drawing.Point(483, 180);
            this._CancelButton.Name = "_CancelButton";
            this._CancelButton.Size = new System.Drawing.Size(81, 26);
            this._CancelButton.TabIndex = 32;
            this._CancelButton.Text = "Cancel";
            this._CancelButton.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            this._CancelButton.TextImageRelation = System.Windows.Forms.TextImageRelation.ImageBeforeText;
            this._CancelButton.UseVisualStyleBackColor = true;
            this._CancelButton.Click += new System.EventHandler(this._CancelButton_Click);
            // 
            // _SaveButton
            // 
            this._SaveButton.Enabled = false;
            this._SaveButton.Image = global::CALSARIX.Draw.Editor.Properties.Resources.Save1;
            this._SaveButton.Location = new System.Drawing.Point(396, 180);
            this._SaveButton.Name = "_SaveButton";
            this._SaveButton.Size = new System.Drawing.Size(81, 26);
            this._SaveButton.TabIndex = 32;
            this._SaveButton.Text = "Update";
            this._SaveButton.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            this._SaveButton.TextImageRelation = System.Windows.Forms.TextImageRelation.ImageBeforeText;
            this._SaveButton.UseVisualStyleBackColor = true;
            this._SaveButton.Click += new System.EventHandler(this._SaveButton_Click);
            // 
            // groupBox3
            // 
            this.groupBox3.Controls.Add(this._NatNameLabel);
            this.groupBox3.Controls.Add(this._NaturalOneLetterNameTextBox);
            this.groupBox3.Controls.Add(this._NaturalClassNameTextBox);
            this.groupBox3.Controls.Add(this._NatClassLabel);
            this.groupBox3.Location = new System.Drawing.Point(243, 10);
            this.groupBox3.Name = "groupBox3";
            this.groupBox3.Size = new System.Drawing.Size(320, 74);
            this.groupBox3.TabIndex = 28;
            this.groupBox3.TabStop = false;
            this.groupBox3.Text = "Natural Replacement";
            // 
            // _NatNameLabel
            // 
            this._NatNameLabel.AutoSize = true;
            this._NatNameLabel.Location = new System.Drawing.Point(162, 24);
            this._NatNameLabel.Name = "_NatNameLabel";
            this._NatNameLabel.Size = new System.Drawing.Size(106, 13);
            this._NatNameLabel.TabIndex = 6;
            this._NatNameLabel.Text = "Display Name (Short)";
            // 
            // _NaturalOneLetterNameTextBox
            // 
            this._NaturalOneLetterNameTextBox.Location = new System.Drawing.Point(165, 41);
            this._NaturalOneLetterNameTextBox.Name = "_NaturalOneLetterNameTextBox";
            this._NaturalOneLetterNameTextBox.Size = new System.Drawing.Size(147, 20);
            this._NaturalOneLetterNameTextBox.TabIndex = 7;
            this._NaturalOneLetterNameTextBox.TextChanged += new System.EventHandler(this._NaturalOneLetterNameTextBox_TextChanged);
            // 
            // _NaturalClassNameTextBox
            // 
            this._NaturalClassNameTextBox.Location = new System.Drawing.Point(9, 41);
            this._NaturalClassNameTextBox.Name = "_NaturalClassNameTextBox";
            this._NaturalClassNameTextBox.Size = new System.Drawing.Size(147, 20);
            this._NaturalClassNameTextBox.TabIndex = 6;
            this._NaturalClassNameTextBox.TextChanged += new System.EventHandler(this._NaturalOneLetterNameTextBox_TextChanged);
            // 
            // _NatClassLabel
            // 
            this._NatClassLabel.AutoSize = true;
            this._NatClassLabel.Location = new System.Drawing.Point(6, 24);
            this._NatClassLabel.Name = "_NatClassLabel";
            this._NatClassLabel.Size = new System.Drawing.Size(32, 13);
            this._NatClassLabel.TabIndex = 5;
            this._NatClassLabel.Text = "Class";
            // 
            // classLabel
            // 
            this.classLabel.AutoSize = true;
            this.classLabel.Location = new System.Drawing.Point(4, 7);
            this.classLabel.Name = "classLabel";
            this.classLabel.Size = new System.Drawing.Size(32, 13);
            this.classLabel.TabIndex = 31;
            this.classLabel.Text = "Class";
            // 
            // _ClassNameTextBox
            // 
            this._ClassNameTextBox.BackColor = System.Drawing.Color.White;
            this._ClassNameTextBox.Location = new System.Drawing.Point(7, 24);
            this._ClassNameTextBox.Name = "_ClassNameTextBox";
            this._ClassNameTextBox.ReadOnly = true;
            this._ClassNameTextBox.Size = new System.Drawing.Size(222, 20);
            this._ClassNameTextBox.TabIndex = 30;
            this.toolTip1.SetToolTip(this._ClassNameTextBox, "Non-Editable");
            // 
            // _3LetterLabel
            // 
            this._3LetterLabel.AutoSize = true;
            this._3LetterLabel.Location = new System.Drawing.Point(38, 87);
            this._3LetterLabel.Name = "_3LetterLabel";
            this._3LetterLabel.Size = new System.Drawing.Size(106, 13);
            this._3LetterLabel.TabIndex = 29;
            this._3LetterLabel.Text = "(3 letter name for AA)";
            // 
            // _OneLetterNameTextBox
            // 
            this._OneLetterNameTextBox.BackColor = System.Drawing.Color.White;
            this._OneLetterNameTextBox.Location = new System.Drawing.Point(7, 64);
            this._OneLetterNameTextBox.Name = "_OneLetterNameTextBox";
            this._OneLetterNameTextBox.ReadOnly = true;
            this._OneLetterNameTextBox.Size = new System.Drawing.Size(222, 20);
            this._OneLetterNameTextBox.TabIndex = 20;
            this.toolTip1.SetToolTip(this._OneLetterNameTextBox, "Non-Editable");
            // 
            // _FullNameTextBox
            // 
            this._FullNameTextBox.Location = new System.Drawing.Point(7, 144);
            this._FullNameTextBox.Name = "_FullNameTextBox";
            this._FullNameTextBox.Size = new System.Drawing.Size(222, 20);
            this._FullNameTextBox.TabIndex = 26;
            this._FullNameTextBox.TextChanged += new System.EventHandler(this._NaturalOneLetterNameTextBox_TextChanged);
            // 
            // _DisplayNameTextBox
            // 
            this._DisplayNameTextBox.BackColor = System.Drawing.Color.White;
            this._DisplayNameTextBox.Location = new System.Drawing.Point(7, 104);
            this._DisplayNameTextBox.Name = "_DisplayNameTextBox";
            this._DisplayNameTextBox.ReadOnly = true;
            this._DisplayNameTextBox.Size = new System.Drawing.Size(222, 20);
            this._DisplayNameTextBox.TabIndex = 22;
            this.toolTip1.SetToolTip(this._DisplayNameTextBox, "Non-Editable");
            // 
            // _DisplayNameLabel
            // 
            this._DisplayNameLabel.AutoSize = true;
            this._DisplayNameLabel.Location = new System.Drawing.Point(4, 48);
            this._DisplayNameLabel.Name = "_DisplayNameLabel";
            this._DisplayNameLabel.Size = new System.Drawing.Size(106, 13);
            this._DisplayNameLabel.TabIndex = 24;
            this._DisplayNameLabel.Text = "Display Name (Short)";
            // 
            // _FullNameLabel
            // 
            this._FullNameLabel.AutoSize = true;
            this._FullNameLabel.Location = new System.Drawing.Point(4, 127);
            this._FullNameLabel.Name = "_FullNameLabel";
            this._FullNameLabel.Size = new System.Drawing.Size(54, 13);
            this._FullNameLabel.TabIndex = 25;
            this._FullNameLabel.Text = "Full Name";
            // 
            // _NameLabel
            // 
            this._NameLabel.AutoSize = true;
            this._NameLabel.Location = new System.Drawing.Point(4, 87);
            this._NameLabel.Name = "_NameLabel";
            this._NameLabel.Size = new System.Drawing.Size(35, 13);
            this._NameLabel.TabIndex = 21;
            this._NameLabel.Text = "Name";
            // 
            // _LibraryTreeView
            // 
            this._LibraryTreeView.HideSelection = false;
            this._LibraryTreeView.HotTracking = true;
            this._LibraryTreeView.ImageIndex = 0;
            this._LibraryTreeView.ImageList = this._TreeViewImages;
            this._LibraryTreeView.LineColor = System.Drawing.Color.FromArgb(((int)(((byte)(51)))), ((int)(((byte)(153)))), ((int)(((byte)(255)))));
            this._LibraryTreeView.Location = new System.Drawing.Point(1, 1);
            this._LibraryTreeView.Name = "_LibraryTreeView";
            this._LibraryTreeView.SelectedImageIndex = 0;
            this._LibraryTreeView.Size = new System.Drawing.Size(179, 250);
            this._LibraryTreeView.TabIndex = 34;
            this._LibraryTreeView.AfterCollapse += new System.Windows.Forms.TreeViewEventHandler(this._LibraryTreeView_AfterCollapse);
            this._LibraryTreeView.BeforeExpand += new System.Windows.Forms.TreeViewCancelEventHandler(this._LibraryTreeView_BeforeExpand);
            this._LibraryTreeView.AfterSelect += new System.Windows.Forms.TreeViewEventHandler(this._LibraryTreeView_AfterSelect);
            // 
            // _TreeViewImages
            // 
            this._TreeViewImages.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("_TreeViewImages.ImageStream")));
            this._TreeViewImages.TransparentColor = System.Drawing.Color.Transparent;
            this._TreeViewImages.Images.SetKeyName(0, "folder.png");
            this._TreeViewImages.Images.SetKeyName(1, "OpenFolder.png");
            this._TreeViewImages.Images.SetKeyName(2, "SeqTemplateFolder.png");
            // 
            // errorProvider1
            // 
            this.errorProvider1.ContainerControl = this;
            // 
            // SequenceTemplateManagerEx
            // 
            this.AcceptButton = this._SaveButton;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this._CancelButton;
            this.ClientSize = new System.Drawing.Size(759, 493);
            this.Controls.Add(this.panel3);
            this.Controls.Add(this._LibraryTreeView);
            this.Controls.Add(this.panel2);
            this.Controls.Add(this.panel4);
            this.Controls.Add(this.label1);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.MinimumSize = new System.Drawing.Size(775, 532);
            this.Name = "SequenceTemplateManagerEx";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Show;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "Sequence Template Manager";
            this.TopMost = true;
            this.FormClosed += new System.Windows.Forms.FormClosedEventHandler(this.SequenceTemplateManagerEx_FormClosed);
            this.Load += new System.EventHandler(this.SequenceTemplateManagerEx_Load);
            this.panel3.ResumeLayout(false);
            this.panel3.PerformLayout();
            this._ListViewContextMenu.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).EndInit();
            this._MainToolStrip.ResumeLayout(false);
            this._MainToolStrip.PerformLayout();
            this.panel4.ResumeLayout(false);
            this.panel2.ResumeLayout(false);
            this.panel2.PerformLayout();
            this.groupBox3.ResumeLayout(false);
            this.groupBox3.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.errorProvider1)).EndInit();
            this.ResumeLayout(false);
        }
        #endregion
    }
}
