/*
 * Runs a dialog that lists the reagents attached to the editor molecule's reaction arrow, lets the
 * user add, update, reorder and delete them, and writes the list back into that molecule when OK
 * is pressed. Each list row carries its Fragment in Tag, shows its 1-based position in column 1,
 * and uses that same position as ImageIndex into _StructureImageList, so every add, delete or move
 * has to keep the rows and the images in step. Names and comments exist twice: a hidden TextBox
 * holds markup text with \s, \S, \n tags and a ^ marker, and a RichTextBox shows the same text
 * with raised or lowered characters. Paired TextChanged handlers convert in each direction, and
 * the _InUpdateName and _InUpdateComment flags stop each conversion from re-triggering the other.
 * On OK, SaveReagents numbers the rows in their current order and AddReagentsToMolecule replaces
 * every reagent fragment in the molecule. If that fails, the molecule copy taken before editing is
 * put back.
 */
using System;
using CALSARIX.Draw.Chemistry;
using CALSARIX.Draw.HeadlessRenderer;
using CALSARIX.Draw.Undo;
using CALSARIX.Draw.Utils;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

namespace CALSARIX.Draw.Modules.Editor.Dialogs
{
    public partial class ReagentsEditor : Form
    {
        /// <summary>
        /// Filled by SaveReagents and keyed by each row's zero-based position.
        /// AddReagentsToMolecule adds its values to the molecule in the order it enumerates them.
        /// </summary>
        private Dictionary<int, Fragment> _NewReagentDnary = new Dictionary<int, Fragment>();
        /// <summary>
        /// Position of the list row to select when the dialog is opened through the three-argument
        /// constructor. LoadForEdit indexes the list with it directly.
        /// </summary>
        private int _SelectedFragIndex = 0;
        /// <summary>
        /// Number of visible characters before the ^ attachment marker, or -1 when there is no
        /// marker. Read through AttachmentOffset, and shared by the name handlers and the comment
        /// handlers.
        /// </summary>
        private int _AttachOffset = -1;
        /// <summary>
        /// These are verbatim strings, so each tag is two characters, a backslash followed by s, S
        /// or n, and not an escape sequence. That is why every parser advances i by Length - 1
        /// after a match. \s opens subscript, \S opens superscript and \n returns to normal. The
        /// matching is case-sensitive, so \s and \S stay distinct.
        /// </summary>
        private const string SUB_TAG_BEGIN = @"\s";
        private const string SUPER_TAG_BEGIN = @"\S";
        private const string NORMAL_TAG_BEGIN = @"\n";
        /// <summary>
        /// The marker is never inserted into a rich text box. The text-to-rich handlers only record
        /// its position, and the rich-to-text handlers write it back before the character at
        /// AttachmentOffset.
        /// </summary>
        private const string ATTACHMENT_STRING = @"^";
        private const char ATTACHMENT_CHAR = '^';
        /// <summary>
        /// Set by add, update, delete and move. SaveReagents does nothing while it is false, and
        /// Cancel asks for confirmation while it is true.
        /// </summary>
        private bool _IsDirty = false;
        /// <summary>
        /// Re-entrancy guards. Each handler of a pair writes into the other control, which raises
        /// that control's TextChanged. The flag makes the nested call return at once, so the two
        /// controls do not rebuild each other in a loop.
        /// </summary>
        private bool _InUpdateName = false;
        private bool _InUpdateComment = false;
        /// <summary>
        /// Markup mode applied to digits typed into a rich box. Set through UpdateMarkupButtons and
        /// read by UpdateSelectionCharOffSet and the rich-text handlers.
        /// </summary>
        private bool _IsSubScript = false;
        private bool _IsSuperScript = false;
        private bool _IsNormal = false;
        /// <summary>
        /// Paints the list thumbnails and the replacement images off screen. SetEditorPreference
        /// gives it the editor's preferences so it draws like the main renderer.
        /// </summary>
        private HeadlessRenderer.HeadlessRenderer _HeadlessRenderer = new HeadlessRenderer.HeadlessRenderer();
        /// <summary>
        /// Maps each fragment taken from the preview renderer in CreateNewFragment to the renderer
        /// molecule that held it. AddReagentEditorMolContentToCurrentMol copies extra child objects
        /// only for fragments found here.
        /// </summary>
        private Dictionary<Fragment, Molecule> _RendererFragList = new Dictionary<Fragment, Molecule>();
        /// <summary>
        /// Keys are a visible position followed by the character at it. For example, "12" is a '2'
        /// at position 1. Each key maps to the tag in force for that character.
        /// _NameTextBox_TextChanged rebuilds it from scratch, the rich-text handler adds unseen
        /// keys, and UpdateRichTextBox rewrites existing values.
        /// </summary>
        private Dictionary<string, string> _NameRichDictionary = new Dictionary<string, string>();
        private Dictionary<string, string> _CommentRichDictionary = new Dictionary<string, string>();
        /// <summary>
        /// The editor's molecule as captured by the constructors. AddReagentsToMolecule edits this
        /// object in place.
        /// </summary>
        private Molecule _CurrentMolecule = null;
        /// <summary>
        /// The fragment the dialog was opened with, or the last deleted fragment once SaveReagents
        /// takes it over. AddReagentsToMolecule removes it from the molecule before adding the new
        /// reagents.
        /// </summary>
        private Fragment _PickedFragment = null;
        private Fragment _SelectedFragment = null;
        /// <summary>
        /// Set only when the last remaining row is deleted. It lets an emptied list still be saved,
        /// which removes the reagents from the molecule.
        /// </summary>
        private Fragment _LastDeletedFragment = null;
        private EditorModule _Editor = null;
        /// <summary>
        /// The getter resets any offset longer than the current name rich text to -1 before
        /// returning it. For example, an offset of 4 with the name "OMe" (length 3) comes back as
        /// -1. The setter stores the value unchecked. The comment handlers are also checked against
        /// the name's length.
        /// </summary>
        protected int AttachmentOffset {
            get
            {
                if (_AttachOffset > this._NameRichTextBox.Text.Length)
                {
                    if (_AttachOffset > this._NameRichTextBox.Text.Length)
                    {
                        _AttachOffset = -1;
                    }
                    else
                    {
                        _AttachOffset = this._NameRichTextBox.Text.Length - 1;
                    }
                }
                return _AttachOffset;
            }
            set
            {
                _AttachOffset = value;
            }
        }

        /// <summary>
        /// Reads and writes the hidden markup box. Setting it raises _NameTextBox_TextChanged,
        /// which rebuilds the formatted rich box, so callers pass tagged text such as @"H\s2\nO".
        /// </summary>
        public string MarkupName
        {
            get
            {
                return this._NameTextBox.Text;
            }
            set
            {
                this._NameTextBox.Text = value;
            }
        }

        /// <summary>
        /// Comment counterpart of MarkupName. Setting it rebuilds _CommentRichTextBox through
        /// _CommentTextBox_TextChanged.
        /// </summary>
        public string MarkupComment
        {
            get
            {
                return this._CommentTextBox.Text;
            }
            set
            {
                this._CommentTextBox.Text = value;
            }
        }

        /// <summary>
        /// Maps template names to template molecules. Filled from the editor by
        /// InitializeSearchTextBox, and the search text must equal a key exactly for a template to
        /// load.
        /// </summary>
        private Dictionary<string, Molecule> _ReagentTemplateList = new Dictionary<string, Molecule>();
        /// <summary>
        /// To display the Datas on the Editor instantiation in runtime
        /// </summary>
        public ReagentsEditor()
        {
            // Builds only the controls. _Editor stays null, so preferences, list population and
            // the template search are all skipped.
            InitializeComponent();
        }

        /// <summary>
        /// Reagent Editor -- Entry point.
        /// </summary>
        /// <param name="editor"></param>
        public ReagentsEditor(EditorModule editor)
        {
            // Editor and molecule are stored first. InitializeComponent must run before
            // SetEditorPreference and PopulateReagents, because both use the renderer and list
            // view it creates.
            _Editor = editor;
            _CurrentMolecule = _Editor.Molecule;

            InitializeComponent();
            SetEditorPreference();
            PopulateReagents();
            ShowAddButton();
        }

        private void SetEditorPreference()
        {
            // Without an editor nothing is copied. Both renderers take the editor preferences, so
            // the preview and thumbnails match the main drawing.
            if (_Editor == null) return;
            if (_Renderer != null)
                _Renderer.Preferences = _Editor.prefs;
            if (_HeadlessRenderer != null)
                _HeadlessRenderer.Preferences = _Editor.prefs;
        }

        /// <summary>
        /// Called to show reagents in editor when double clicked on reagent from the parent Molecule
        /// </summary>
        /// <param name="editor"></param>
        /// <param name="currentFragment"></param>
        public ReagentsEditor(EditorModule editor, Fragment currentFragment)
        {
            // Shows the picked fragment's details, but no list row is selected, so the Add button
            // is shown. On save, AddReagentsToMolecule removes the picked fragment from the
            // molecule before re-adding the listed reagents.
            _Editor = editor;
            _PickedFragment = currentFragment;
            _CurrentMolecule = _Editor.Molecule;

            InitializeComponent();
            SetEditorPreference();
            LoadFromDragDrop();
            ShowAddButton();
        }

        /// <summary>
        /// Called to show the Selected Reagents in editor.
        /// </summary>
        /// <param name="editor"></param>
        /// <param name="selectedFragment"></param>
        /// <param name="selectedIndex"></param>
        public ReagentsEditor(EditorModule editor, Fragment selectedFragment, int selectedIndex)
        {
            // No ShowAddButton call here. LoadForEdit selects a row, and
            // ShowReagentDetailsOnEditor then shows the Update button because a row is selected.
            _SelectedFragment = selectedFragment;
            _SelectedFragIndex = selectedIndex;
            _Editor = editor;
            _CurrentMolecule = _Editor.Molecule;
            InitializeComponent();
            SetEditorPreference();
            LoadForEdit();
        }

        /// <summary>
        /// Loads the list, selects the requested row and fills the fields from the given fragment.
        /// Any failure is only logged, leaving the dialog open with whatever was loaded.
        /// </summary>
        private void LoadForEdit()
        {
            try
            {
                PopulateReagents();
                if (this._ReagentListView.Items.Count > 0)
                {
                    // _SelectedFragIndex must be below the row count. A larger value makes the
                    // indexer throw, the error is logged below, and the details call after it does
                    // not run.
                    this._ReagentListView.Items[_SelectedFragIndex].Selected = true;
                }
                ShowReagentDetailsOnEditor(this._SelectedFragment);
            }
            catch (Exception ex)
            {
                Log.Error(ex);
            }
        }

        /// <summary>
        /// The Add and Update buttons share the same location and size in the designer, so only one
        /// is visible at a time. Update is shown only while a row is selected; otherwise control
        /// falls through to ShowAddButton.
        /// </summary>
        private void ShowUpdateButton()
        {
            if (_ReagentListView != null)
            {
                if (_ReagentListView.Items.Count > 0)
                {
                    if (_ReagentListView.SelectedItems.Count > 0)
                    {
                        this._AddToListButton.Visible = false;
                        this._UpdateToListButton.Visible = true;
                        this._UpdateToListButton.Select();
                        this._UpdateToListButton.Focus();
                        return;
                    }
                }
            }
            ShowAddButton();
        }

        /// <summary>
        /// Shows Add and gives it focus. The form's AcceptButton is OK, so pressing Enter outside
        /// the search box still means OK, not Add.
        /// </summary>
        private void ShowAddButton()
        {
            this._UpdateToListButton.Visible = false;
            this._AddToListButton.Visible = true;
            this._AddToListButton.Select();
            this._AddToListButton.Focus();
        }

        /// <summary>
        /// Reagents are read from a clone of the editor molecule, so the editor molecule itself is
        /// not edited until save. Nothing happens without an editor or when the clone is not a
        /// Molecule.
        /// </summary>
        private void PopulateReagents()
        {
            if (_Editor != null)
            {
                Molecule clonedMolecule = this._Editor.Molecule.Clone() as Molecule;
                if (clonedMolecule != null)
                {
                    try
                    {
                        ReactionArrow rArrow = (ReactionArrow)clonedMolecule.GetChild(ReactionArrow.OTYPE);
                        if (rArrow != null)
                        {
                            // ProcessReagentFragments also creates each thumbnail in list order.
                            // ctr then gives each row the zero-based position that becomes both
                            // its ImageIndex and its displayed number minus one.
                            ArrayList rArrowReagents = ProcessReagentFragments(rArrow.GetReagents());
                            if (rArrowReagents != null)
                            {
                                if (rArrowReagents.Count > 0)
                                {
                                    if (_ReagentListView != null)
                                        _ReagentListView.BeginUpdate();
                                    int ctr = 0;
                                    foreach (Fragment currentFragment in rArrowReagents)
                                    {
                                        AddFragmentToListView(currentFragment, ctr);
                                        ctr++;
                                    }
                                }
                            }
                            // Loads a molfile whose connection table counts no atoms or bonds into
                            // the preview. This is done only when a reaction arrow was found.
                            this._Renderer.MolfileString = "\n  ACCLDraw06162005102D\n\n  0  0  0     0  0            999 V3000\nM  V30 BEGIN CTAB\nM  V30 COUNTS 0 0 0 0 0\nM  V30 END CTAB\nM  END\n";
                        }

                    }
                    catch (Exception ex)
                    {
                        MessageBox.Show("Error while loading Reagents.\n " + ex.Message, "Reagent Editor", MessageBoxButtons.OK, MessageBoxIcon.Error);
                        Log.Error(ex);
                    }
                    finally
                    {
                        // Runs after success or failure. The search box templates are loaded even
                        // when reagent loading failed.
                        if (_ReagentListView != null)
                        {
                            _ReagentListView.Refresh();
                            _ReagentListView.EndUpdate();
                        }
                        InitializeSearchTextBox();
                    }
                }
            }
        }

        /// <summary>
        /// Copies the editor's template map and name list into the dialog. Any failure is
        /// swallowed, and the search box keeps the list it was built with.
        /// </summary>
        private void InitializeSearchTextBox()
        {
            try
            {
                _ReagentTemplateList = _Editor.ReagentTemplates;
                this._SearchToolStripTextBox.AutoCompleteList = this._Editor.ReagentTemplatesList;
            }
            catch
            {
                //if exception while adding reagent templates to search box we can ignore
            }
        }

        /// <summary>
        /// Builds one row. The main text stays empty so the Structure column shows only the image;
        /// column 1 is the 1-based number; columns 2 and 3 are the first plain line of the name and
        /// comments. For example, indexCounter 2 shows "3" and uses image 2. Tag holds the fragment
        /// that save, update and selection read back.
        /// </summary>
        private void AddFragmentToListView(Fragment currentfrag, int indexCounter)
        {
            if (currentfrag != null)
            {
                try
                {
                    _ReagentListView.BeginUpdate();

                    int index = indexCounter + 1;
                    ListViewItem item = new ListViewItem();
                    item.SubItems.Add(index.ToString());

                    if (!string.IsNullOrEmpty(currentfrag.Name))
                    {
                        // Names are stored as markup. GetRichText strips the tags and its first
                        // line is plain text, so @"H\s2\nO" is listed as "H2O".
                        RichTextBox richTextBox = GetRichText(currentfrag.Name);
                        if (richTextBox != null && richTextBox.Lines != null && richTextBox.Lines.Length > 0)
                        {
                            item.SubItems.Add(richTextBox.Lines[0]);
                        }
                        else
                        {
                            item.SubItems.Add("");
                        }
                    }
                    else
                    {
                        item.SubItems.Add("");
                    }

                    if (!string.IsNullOrEmpty(currentfrag.Comments))
                    {
                        RichTextBox richTextBox = GetRichText(currentfrag.Comments);
                        if (richTextBox != null && richTextBox.Lines != null && richTextBox.Lines.Length > 0)
                        {
                            item.SubItems.Add(richTextBox.Lines[0]);
                        }
                        else
                        {
                            item.SubItems.Add("");
                        }
                    }
                    else
                    {
                        item.SubItems.Add("");
                    }

                    // ImageIndex is the row's position, not the ReagentIndex key used when the
                    // image was added. Images must therefore sit in the image list in the same
                    // order as the rows.
                    item.ImageIndex = indexCounter;
                    item.Tag = currentfrag;
                    _ReagentListView.Items.Add(item);

                }
                catch (Exception ex)
                {
                    Log.Error(ex);
                }
                finally
                {
                    if (_ReagentListView != null)
                    {
                        _ReagentListView.EndUpdate();
                    }
                }
            }
        }

        /// <summary>
        /// Renders markup into an off-screen RichTextBox by inserting each visible character
        /// through SelectedText with the current SelectionCharOffset: -5 lowers it, 5 raises it, 0
        /// keeps it on the baseline. For example, @"H\s2\nO" gives the text "H2O" with '2' lowered.
        /// A ^ is not inserted; instead AttachmentOffset is set to the number of visible characters
        /// before it, which changes the shared field.
        /// </summary>
        private RichTextBox GetRichText(string name)
        {
            RichTextBox nameRichTextBox = new RichTextBox();
            string otherString = string.Empty;
            bool beganSub = false;
            bool beganSuper = false;
            int attachmentCounter = 0;

            for (int i = 0; i < name.Length; i++)
            {
                if (name[i].Equals(ATTACHMENT_CHAR))
                {
                    AttachmentOffset = attachmentCounter;
                    continue;
                }

                // A tag counts only where it starts exactly at i. A second \s while subscript is
                // already open is not a tag, so its backslash falls to the else branch and is
                // copied as text. \n is always recognised and closes either kind of run.
                if (((name.IndexOf(SUB_TAG_BEGIN, i) == i) && !beganSub))
                {
                    nameRichTextBox.SelectionCharOffset = -5;
                    beganSub = true;
                    i += SUB_TAG_BEGIN.Length - 1;
                }
                else if (((name.IndexOf(SUPER_TAG_BEGIN, i) == i) && !beganSuper))
                {
                    nameRichTextBox.SelectionCharOffset = 5;
                    beganSuper = true;
                    i += SUPER_TAG_BEGIN.Length - 1;
                }
                else if ((name.IndexOf(NORMAL_TAG_BEGIN, i) == i))
                {
                    nameRichTextBox.SelectionCharOffset = 0;
                    beganSub = false;
                    beganSuper = false;
                    i += NORMAL_TAG_BEGIN.Length - 1;
                }
                else
                {
                    // Each visible character is inserted straight away, so otherString holds one
                    // character at most here. attachmentCounter counts only these characters,
                    // never tags or markers.
                    otherString += name[i].ToString();
                    attachmentCounter++;
                    if (otherString.Length > 0)
                    {
                        nameRichTextBox.SelectedText = otherString;
                        otherString = string.Empty;
                    }
                }
            }
            return nameRichTextBox;
        }

        /// <summary>
        /// Returns null for a null or empty input, which PopulateReagents treats as no reagents.
        /// Iterates a shallow ArrayList clone and creates a thumbnail per fragment. Any failure is
        /// rethrown and reported by PopulateReagents as a loading error.
        /// </summary>
        private ArrayList ProcessReagentFragments(ArrayList arrayList)
        {
            if (arrayList == null) return null;
            if (arrayList.Count <= 0) return null;

            ArrayList fragList = new ArrayList();
            try
            {
                ArrayList cloneList = arrayList.Clone() as ArrayList;
                foreach (Fragment currentfrag in cloneList)
                {
                    fragList.Add(currentfrag);
                    GenerateThumbNailImages(currentfrag);
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
            return fragList;
        }

        /// <summary>
        /// Paints an 80x80 thumbnail and appends it under the fragment's ReagentIndex as key. Rows
        /// address images by position through ImageIndex, so callers must create images in row
        /// order. A fragment with no atoms gets a placeholder molecule labelled "No Structure". The
        /// image list is attached to the list view on the first image added. Errors are rethrown to
        /// the caller.
        /// </summary>
        internal void GenerateThumbNailImages(Fragment imageFrag)
        {
            try
            {
                Image image = null;
                if (imageFrag != null)
                {
                    string molfileString = imageFrag.MolfileString;
                    if (imageFrag.Atoms == null || imageFrag.Atoms.Count == 0)
                    {
                        Molecule emptyMolecule = new Molecule();
                        NoStruct noStrucure = new NoStruct(NoStruct.OTYPE);
                        noStrucure.Xyz = new Point3d();
                        noStrucure.Label = "No Structure";
                        emptyMolecule.AddChild(noStrucure);
                        molfileString = emptyMolecule.MolfileString;
                        image = _HeadlessRenderer.PaintMolecule(emptyMolecule, 80, 80, false);
                    }
                    else
                    {
                        image = _HeadlessRenderer.PaintMolecule(molfileString, StructureType.CTFile, 80, 80);
                    }
                    if (image != null)
                    {
                        _StructureImageList.Images.Add(imageFrag.ReagentIndex.ToString(), image);
                        if (_ReagentListView.SmallImageList == null)
                        {
                            _ReagentListView.SmallImageList = _StructureImageList;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// Like LoadForEdit but selects no row, so the picked fragment is shown with the Add button
        /// rather than Update.
        /// </summary>
        private void LoadFromDragDrop()
        {
            try
            {
                PopulateReagents();
                ShowReagentDetailsOnEditor(this._PickedFragment);
            }
            catch (Exception ex)
            {
                Log.Error(ex);
            }
        }

        /// <summary>
        /// An empty molfile loads a molecule holding only a NoStruct, which ValidateNewReagent and
        /// CreateNewFragment later detect. Name and comment are set through the markup properties,
        /// so their rich boxes are rebuilt; an empty value leaves the field's previous text in
        /// place. The method ends by choosing Add or Update from the current selection.
        /// </summary>
        private void ShowReagentDetailsOnEditor(Fragment fragment)
        {
            if (fragment != null)
            {
                if (string.IsNullOrEmpty(fragment.MolfileString))
                {
                    Molecule emptyMolecule = new Molecule();
                    NoStruct noStrucure = new NoStruct();
                    emptyMolecule.AddChild(noStrucure);
                    this._Renderer.Molecule = emptyMolecule;
                }
                else
                {
                    this._Renderer.MolfileString = fragment.MolfileString;
                }

                if (!string.IsNullOrEmpty(fragment.Name))
                {
                    this.MarkupName = fragment.Name;
                }
                if (!string.IsNullOrEmpty(fragment.Comments))
                {
                    this.MarkupComment = fragment.Comments;
                }
                _Renderer.Refresh();
                ShowUpdateButton();
            }
        }

        /// <summary>
        /// The new fragment takes the next position, which equals the row count. For example, with
        /// two rows it gets 2 and is shown as "3". Its thumbnail is appended before the row is
        /// added, so the image lands at that same position. The fields are then cleared and the
        /// dialog is marked dirty.
        /// </summary>
        private void AddNewReagentToListView()
        {
            if (!ValidateNewReagent())
            {
                MessageBox.Show("Enter a valid reagent.", "Add reagent", MessageBoxButtons.OK, MessageBoxIcon.Information);
                return;
            }

            try
            {
                Fragment newFragment = CreateNewFragment();
                if (newFragment != null)
                {
                    newFragment.ReagentIndex = GetReagentIndex();
                    GenerateThumbNailImages(newFragment);
                    AddFragmentToListView(newFragment, newFragment.ReagentIndex);
                    ClearDialogFields();
                    this._IsDirty = true;
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show("Error while adding New reagent.  \n " + ex.Message, "Reagent Editor", MessageBoxButtons.OK, MessageBoxIcon.Error);
                Log.Error(ex);
            }
        }

        /// <summary>
        /// Check for valid reagent no strcuture
        /// </summary>
        /// <returns></returns>
        private bool ValidateNewReagent()
        {
            // Rejects a reagent only when the preview holds a NoStruct and both markup fields are
            // empty. A real structure with no text is valid, and so is any text without a
            // structure. noNameOrComment is true when at least one field has text. Errors leave
            // the result valid.
            bool validReagent = true;
            try
            {
                bool isNoStructure = false;
                if (_Renderer.Molecule != null && _Renderer.Molecule.GetChild(NoStruct.OTYPE) is NoStruct)
                    isNoStructure = true;

                bool noNameOrComment = false;
                if (!string.IsNullOrEmpty(this._NameTextBox.Text))
                    noNameOrComment = true;
                else if (!string.IsNullOrEmpty(this._CommentTextBox.Text))
                    noNameOrComment = true;

                if (isNoStructure && !noNameOrComment)
                    validReagent = false;
            }
            catch
            {
                //if exception occurs while validating New Reagent we should ignore since the Dialog prompt is handled along 
            }
            return validReagent;
        }

        private Fragment CreateNewFragment()
        {
            // Returns null when the renderer has no Fragment child and both fields are empty;
            // every caller checks for or tolerates that case.
            Fragment newFragment = null;
            try
            {
                if (_Renderer.Molecule != null)
                {
                    Fragment rendererFragment = _Renderer.Molecule.GetChild(Fragment.OTYPE) as Fragment;
                    if (rendererFragment != null)
                    {
                        // Records the renderer fragment and its molecule even when it holds a
                        // NoStruct. Only listed fragments later get their extra children copied
                        // into the main molecule.
                        if (!_RendererFragList.ContainsKey(rendererFragment))
                            this._RendererFragList.Add(rendererFragment, _Renderer.Molecule);
                        if (newFragment == null)
                        {
                            newFragment = new Fragment();
                            // The renderer's own fragment object becomes the reagent. A NoStruct
                            // fragment is replaced by a fresh empty Fragment, so the placeholder
                            // never reaches the molecule.
                            if (!(rendererFragment.GetChild(NoStruct.OTYPE) is NoStruct))
                            {
                                newFragment = rendererFragment;
                            }
                        }
                        else
                        {
                            newFragment.AddFragment(rendererFragment);
                        }
                    }
                }

                // A text label is added only when a name or comment exists, and it is attached as
                // a separate fragment marked IsReagent.
                if (!string.IsNullOrEmpty(_NameTextBox.Text) || !string.IsNullOrEmpty(_CommentTextBox.Text))
                {
                    if (newFragment == null)
                        newFragment = new Fragment();

                    // The label is left-aligned with the structure and placed below its top edge
                    // at a multiple of the box height that shrinks as the atom count grows. For
                    // example, 8 atoms with BBox.Y = 0 and Height = 2 places it at Y = 2 * 1.25 =
                    // 2.5.
                    ReagentText sgroupText = new ReagentText();
                    //place the reagent text below the structure, depending on its size
                    if (newFragment.Atoms != null && newFragment.AtomCount > 15)
                        sgroupText.Xyz = new Point3d(newFragment.BBox.X, newFragment.BBox.Y + newFragment.BBox.Height * 1.1);
                    else if (newFragment.Atoms != null && newFragment.AtomCount > 10)
                        sgroupText.Xyz = new Point3d(newFragment.BBox.X, newFragment.BBox.Y + newFragment.BBox.Height * 1.2);
                    else if (newFragment.Atoms != null && newFragment.AtomCount > 5)
                        sgroupText.Xyz = new Point3d(newFragment.BBox.X, newFragment.BBox.Y + newFragment.BBox.Height * 1.25);
                    else if (newFragment.Atoms != null && newFragment.AtomCount > 2)
                        sgroupText.Xyz = new Point3d(newFragment.BBox.X, newFragment.BBox.Y + newFragment.BBox.Height * 1.3);
                    else
                        sgroupText.Xyz = new Point3d(newFragment.BBox.X, newFragment.BBox.Y + newFragment.BBox.Height * 2f);


                    // Name and comment are joined with a comma and keep their markup tags. For
                    // example, "THF" and "reflux" become "THF,reflux".
                    if (!string.IsNullOrEmpty(_NameTextBox.Text) && !string.IsNullOrEmpty(_CommentTextBox.Text))
                    {
                        sgroupText.Text = _NameTextBox.Text + "," + _CommentTextBox.Text;
                    }
                    else if (!string.IsNullOrEmpty(_NameTextBox.Text))
                    {
                        sgroupText.Text = _NameTextBox.Text;
                    }
                    else if (!string.IsNullOrEmpty(_CommentTextBox.Text))
                    {
                        sgroupText.Text = _CommentTextBox.Text;
                    }

                    // The raw markup is stored on the fragment so ShowReagentDetailsOnEditor can
                    // put it back into the fields later.
                    newFragment.Name = _NameTextBox.Text;
                    newFragment.Comments = _CommentTextBox.Text;
                    Fragment labelFragment = new Fragment();
                    labelFragment.IsReagent = true;
                    labelFragment.AddChild(sgroupText);
                    newFragment.AddFragment(labelFragment);
                }
                return newFragment;
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// Clearing the hidden markup boxes raises their handlers, which empty the rich boxes and
        /// reset the dictionaries. The placeholder put back into the search box is ignored by its
        /// TextChanged handler, so no template is loaded. _IsNormal is left unchanged.
        /// </summary>
        private void ClearDialogFields()
        {
            // Loads the same zero-atom molfile used by PopulateReagents, emptying the preview for
            // the next entry.
            this._Renderer.MolfileString = "\n  ACCLDraw06162005102D\n\n  0  0  0     0  0            999 V3000\nM  V30 BEGIN CTAB\nM  V30 COUNTS 0 0 0 0 0\nM  V30 END CTAB\nM  END\n";
            this._NameTextBox.Text = string.Empty;
            this._CommentTextBox.Text = string.Empty;
            this._NameRichTextBox.Clear();
            this._CommentRichTextBox.Clear();
            _SearchToolStripTextBox.Text = "Search for Templates...";
            _SuperToolStripButton.Checked = false;
            _SubToolStripButton.Checked = false;
            _DegreeToolStripButton.Checked = false;
            _IsSubScript = false;
            _IsSuperScript = false;
            ShowAddButton();
        }

        /// <summary>
        /// Returns the row count, which is the zero-based position the next row will take. It
        /// returns 0 for an empty list.
        /// </summary>
        private int GetReagentIndex()
        {
            int newIndex = 0;
            if (_ReagentListView != null)
            {
                if (_ReagentListView.Items != null)
                {
                    if (_ReagentListView.Items.Count > 0)
                    {
                        newIndex = _ReagentListView.Items.Count;
                    }
                }
            }
            return newIndex;
        }

        /// <summary>
        /// Returns true only when AddReagentsToMolecule reports a change. While the dialog is not
        /// dirty nothing is written and false is returned, so _SaveButton_Click just closes.
        /// </summary>
        private bool SaveReagents()
        {
            bool reagentsAdded = false;
            try
            {
                if (this._IsDirty)
                {
                    if (_ReagentListView != null)
                    {
                        if (_ReagentListView.Items != null)
                        {
                            if (_ReagentListView.Items.Count > 0)
                            {
                                _NewReagentDnary = new Dictionary<int, Fragment>();
                                foreach (ListViewItem lv in _ReagentListView.Items)
                                {
                                    Fragment current = lv.Tag as Fragment;
                                    if (current != null)
                                    {
                                        current.IsReagent = true;
                                        // Both indices come from column 1, the renumbered 1-based
                                        // position, so the visible order after moves and deletes
                                        // becomes the reagent order. For example, the row showing
                                        // "1" gets 0. Renumbering keeps the keys unique; a
                                        // repeated key would make Add throw and be reported by the
                                        // catch below.
                                        current.Component_Num = (Convert.ToInt32(lv.SubItems[1].Text)) - 1; //for selection highlighting
                                        current.ReagentIndex = Convert.ToInt32(lv.SubItems[1].Text) - 1;
                                        this._NewReagentDnary.Add(current.ReagentIndex, current);
                                    }
                                }
                                if (this._NewReagentDnary.Count > 0)
                                {
                                    reagentsAdded = AddReagentsToMolecule();
                                }
                            }
                            else if (this._ReagentListView.Items.Count == 0 && this._LastDeletedFragment != null)
                            {
                                this._PickedFragment = this._LastDeletedFragment;
                                reagentsAdded = AddReagentsToMolecule();
                            }

                        }
                    }
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show("Error while Saving.  \n " + ex.Message, "Reagent Editor", MessageBoxButtons.OK, MessageBoxIcon.Error);
                Log.Error(ex);
            }
            return reagentsAdded;
        }

        /// <summary>
        /// Replaces the molecule's reagents in place. Removal and re-adding happen only when the
        /// molecule already has a Fragment child. The rebuild steps and the true result follow
        /// whenever _CurrentMolecule is not null.
        /// </summary>
        private bool AddReagentsToMolecule()
        {
            //Proceed if only the dictionary is not empty / picked fragment is not null
            if (_NewReagentDnary == null) return false;
            // An empty dictionary is allowed through only when a last-deleted fragment exists,
            // which is the case where the reagents are being removed.
            if (_NewReagentDnary.Count == 0 && this._LastDeletedFragment == null) return false;
            bool bMoleculeChanged = false;
            if (_CurrentMolecule != null)
            {
                // The copy is taken before any edit so the catch below can restore it.
                Molecule cloneMolecule = _CurrentMolecule.Clone() as Molecule;
                try
                {
                    ArrayList rlistFragments = _CurrentMolecule.GetChildrenOfType(Fragment.OTYPE);
                    if (rlistFragments != null && rlistFragments.Count > 0)
                    {
                        // The picked fragment is removed first. Then every remaining fragment
                        // marked IsReagent is removed and destroyed. The filtered list is built
                        // before the loop, so removal does not disturb the iteration.
                        if (_PickedFragment != null)
                        {
                            _CurrentMolecule.RemoveChild(_PickedFragment);
                            _PickedFragment.Destroy();
                        }

                        ArrayList allFragments = new ArrayList(rlistFragments.Cast<Fragment>().Where(d => d.IsReagent == true).ToList());
                        if (allFragments != null && allFragments.Count > 0)
                        {
                            foreach (Fragment currentFragment in allFragments)
                            {
                                _CurrentMolecule.RemoveChild(currentFragment);
                                currentFragment.Destroy();
                            }
                        }
                        // A container fragment marked IsReagent is added to the molecule, and each
                        // new reagent becomes its child, marked IsGroup.
                        Fragment allReagentsFrag = new Fragment();
                        allReagentsFrag.IsReagent = true;
                        _CurrentMolecule.AddChild(allReagentsFrag);
                        Fragment compositeFragment = allReagentsFrag;
                        foreach (KeyValuePair<int, Fragment> fragpair in _NewReagentDnary)
                        {
                            Fragment newReagent = new Fragment();
                            newReagent = fragpair.Value;
                            newReagent.IsGroup = true;
                            compositeFragment.AddChild(newReagent);

                            // Each reagent is also added to the molecule directly. Its atoms,
                            // bonds and sgroups are registered on the molecule too, so
                            // molecule-level lookups find them.
                            _CurrentMolecule.AddChild(newReagent);
                            newReagent.IsReagent = true;
                            newReagent.Component_Num = fragpair.Key;
                            newReagent.ReagentIndex = fragpair.Key;
                            if (newReagent.Atoms != null && newReagent.Atoms.Count > 0)
                            {
                                _CurrentMolecule.AddArrayListOfChildren(CALSARIX.Draw.Chemistry.Atom.OTYPE, newReagent.Atoms, true);
                                _CurrentMolecule.AddArrayListOfChildren(CALSARIX.Draw.Chemistry.Bond.OTYPE, newReagent.Bonds, true);
                            }
                            if (newReagent.Sgroups != null && newReagent.Sgroups.Count > 0)
                            {
                                _CurrentMolecule.AddArrayListOfChildren(CALSARIX.Draw.Chemistry.Sgroup.OTYPE, newReagent.Sgroups, true);
                            }

                            // Copies other drawing objects from fragments that came from the
                            // preview renderer; all other fragments are left as they are.
                            AddReagentEditorMolContentToCurrentMol(_CurrentMolecule, newReagent);

                        }
                    }

                    // After the structure changes, fragments are rebuilt and stereo, the chiral
                    // flag, rings and aromaticity are recomputed, in that order.
                    Fragment.RebuildFragments(_CurrentMolecule);
                    this._CurrentMolecule.RebuildAndUpdateStereo(true);
                    this._CurrentMolecule.CheckAndSetChiralFlag(true, false);
                    _CurrentMolecule.FindRings();
                    _CurrentMolecule.MakeRingsAromatic();
                    bMoleculeChanged = true;
                }
                catch (Exception ex)
                {
                    // On failure the editor and the field are given back the copy taken before
                    // editing. The error goes up to SaveReagents, which reports it and returns false.
                    this._Editor.Molecule = this._CurrentMolecule = cloneMolecule;
                    bMoleculeChanged = false;
                    throw ex;
                }
            }
            return bMoleculeChanged;
        }

        /// <summary>
        /// Works only for fragments recorded by CreateNewFragment. The fragment is handled as a
        /// Molecule, and each child type except the stereo, highlight and R-group types is copied.
        /// Children are visited from last to first. Fragments and objects the molecule already
        /// holds are skipped. Objects are added to _CurrentMolecule, which is the mainMolecule its
        /// only caller passes. Failures are logged so the save carries on.
        /// </summary>
        private void AddReagentEditorMolContentToCurrentMol(Molecule mainMolecule, Fragment currentFrag)
        {
            if (this._RendererFragList == null) return;
            if (_RendererFragList.Count <= 0) return;
            if (!_RendererFragList.ContainsKey(currentFrag)) return;
            try
            {
                CALSARIX.Draw.Chemistry.Molecule reagentEditorMol = currentFrag;
                if (reagentEditorMol != null)
                {
                    ArrayList childrenTypes = reagentEditorMol.ChildrenTypes;
                    if (childrenTypes != null && childrenTypes.Count > 0)
                    {
                        for (int i = 0; i < childrenTypes.Count; ++i)
                        {
                            CALSARIX.Draw.Nodes.NodeProperty type = (CALSARIX.Draw.Nodes.NodeProperty)childrenTypes[i];
                            if (type != MoleculeStereo.OTYPE &&
                                type != FragmentStereo.OTYPE &&
                                type != HighlightInfo.OTYPE &&
                                type != RgroupFragmentInfo.OTYPE &&
                                type != RgroupLogicInfo.OTYPE &&
                                type != RgroupLogicItem.OTYPE &&
                                type != Rgroup.OTYPE)
                            {
                                ArrayList children = reagentEditorMol.GetChildrenOfType(type);
                                if (children != null)
                                {
                                    for (int j = children.Count - 1; j >= 0; --j)
                                    {
                                        ChemGraphicsObject cgo = children[j] as ChemGraphicsObject;

                                        if (cgo != null &&
                                            !(cgo is Fragment) &&
                                            cgo != null &&
                                            !(_CurrentMolecule.HasChild(cgo)))
                                        {
                                            _CurrentMolecule.AddChild(cgo);
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Log.Error(ex);
            }
        }

        /// <summary>
        /// Replaces the selected row with a fragment built from the current fields, keeping the
        /// row's position. Nothing happens without a selection, and nothing changes when
        /// CheckForAnyUpdated finds no difference. After the update the row is deselected, the
        /// dialog is marked dirty and the fields are cleared.
        /// </summary>
        private void UpdateSelectedReagent()
        {
            try
            {
                if (_ReagentListView.SelectedItems.Count > 0)
                {
                    if (ValidateNewReagent())
                    {
                        ListViewItem selectedItem = _ReagentListView.SelectedItems[0];
                        if (selectedItem != null && CheckForAnyUpdated(selectedItem))
                        {
                            this._ReagentListView.BeginUpdate();
                            Fragment updateFragment = CreateNewFragment();
                            updateFragment.ReagentIndex = selectedItem.Index;
                            // The position stays the row's own, so the number shown and the
                            // ImageIndex remain unchanged by an update.
                            this._ReagentListView.Items[selectedItem.Index].SubItems[1].Text = (updateFragment.ReagentIndex + 1).ToString();
                            if (!string.IsNullOrEmpty(updateFragment.Name))
                            {
                                // A non-empty name whose rendered text has no lines leaves the old
                                // column text. Only an empty name clears the column.
                                RichTextBox richTextBox = GetRichText(updateFragment.Name);
                                if (richTextBox != null && richTextBox.Lines != null && richTextBox.Lines.Length > 0)
                                {
                                    this._ReagentListView.Items[selectedItem.Index].SubItems[2].Text = richTextBox.Lines[0];
                                }
                            }
                            else
                            {
                                this._ReagentListView.Items[selectedItem.Index].SubItems[2].Text = string.Empty;
                            }
                            if (!string.IsNullOrEmpty(updateFragment.Comments))
                            {
                                RichTextBox richTextBox = GetRichText(updateFragment.Comments);
                                if (richTextBox != null && richTextBox.Lines != null && richTextBox.Lines.Length > 0)
                                {
                                    this._ReagentListView.Items[selectedItem.Index].SubItems[3].Text = richTextBox.Lines[0];
                                }
                            }
                            else
                            {
                                this._ReagentListView.Items[selectedItem.Index].SubItems[3].Text = string.Empty;
                            }
                            this._ReagentListView.Items[selectedItem.Index].ImageIndex = updateFragment.ReagentIndex;
                            this._ReagentListView.Items[selectedItem.Index].Tag = updateFragment;
                            this._ReagentListView.SelectedItems[0].Selected = false;
                            this._ReagentListView.EndUpdate();
                            this._ReagentListView.Refresh();
                            this._IsDirty = true;
                            ClearDialogFields();
                        }
                    }
                    else
                    {
                        MessageBox.Show("Update valid Reagent Structure/Name/Comment.", "Update Reagent", MessageBoxButtons.OK, MessageBoxIcon.Information);
                        // An invalid entry is discarded. The selected row's stored details are
                        // loaded back over the fields.
                        SelectedIndex(this._ReagentListView.Items.IndexOf(this._ReagentListView.SelectedItems[0]));
                    }
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show("Error while updating.  \n " + ex.Message, "Reagent Editor", MessageBoxButtons.OK, MessageBoxIcon.Error);
                Log.Error(ex);
            }
        }

        /// <summary>
        /// Asks for confirmation, then removes the selected row and its image and renumbers the
        /// rows that remain.
        /// </summary>
        private void DeleteSelected()
        {
            try
            {
                if (_ReagentListView.SelectedItems.Count > 0)
                {
                    ListViewItem selectedItem = _ReagentListView.SelectedItems[0];
                    if (selectedItem != null)
                    {
                        if (MessageBox.Show("Are you sure to delete selected reagent?", "Reagent Editor", MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes)
                        {
                            this._ReagentListView.BeginUpdate();
                            if (this._ReagentListView.Items.Count == 1)
                            {
                                // Remembers the fragment only when the last row is removed, so
                                // SaveReagents can still remove it from the molecule.
                                _LastDeletedFragment = new Fragment();
                                _LastDeletedFragment = selectedItem.Tag as Fragment;
                            }
                            // The image is removed at the row's position before the row itself.
                            // Once removed, the row's Index is -1, so this order is required.
                            this._StructureImageList.Images.RemoveAt(selectedItem.Index);
                            _ReagentListView.Items[selectedItem.Index].Remove();
                            UpdateListViewAfterDelete();
                            this._ReagentListView.EndUpdate();
                            this._ReagentListView.Refresh();
                            this._IsDirty = true;
                            ClearDialogFields();
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show("Error while deleting. \n " + ex.Message, "Reagent Editor", MessageBoxButtons.OK, MessageBoxIcon.Error);
                Log.Error(ex);
            }
        }

        /// <summary>
        /// Renumbers after a delete. Because the image was removed at the same position, the images
        /// shift down with the rows. For example, deleting the second of three rows leaves two rows
        /// numbered 1 and 2 using images 0 and 1.
        /// </summary>
        private void UpdateListViewAfterDelete()
        {
            this._ReagentListView.SmallImageList = this._StructureImageList;
            for (int i = 0; i < this._ReagentListView.Items.Count; i++)
            {
                this._ReagentListView.Items[i].SubItems[1].Text = (i + 1).ToString();
                this._ReagentListView.Items[i].ImageIndex = i;
            }
        }

        /// <summary>
        /// Same renumbering as after a delete. MoveListItem has already swapped the two images, so
        /// position i still points at the right image.
        /// </summary>
        private void UpdateListViewAfterMove()
        {
            this._ReagentListView.BeginUpdate();
            this._ReagentListView.SmallImageList = this._StructureImageList;
            for (int i = 0; i < this._ReagentListView.Items.Count; i++)
            {
                this._ReagentListView.Items[i].SubItems[1].Text = (i + 1).ToString();
                this._ReagentListView.Items[i].ImageIndex = i;
            }
            this._ReagentListView.EndUpdate();
            this._ReagentListView.Refresh();
        }

        /// <summary>
        /// Returns true when the displayed name or comment differs from the markup fields, or when
        /// the stored molfile differs from the preview. Column text is plain while the fields hold
        /// markup, so a tagged name or comment always counts as changed. Only a structure change
        /// replaces the image, with a 40x40 render at the row's position. Errors are rethrown to
        /// UpdateSelectedReagent.
        /// </summary>
        private bool CheckForAnyUpdated(ListViewItem lv)
        {
            bool bUpdate = false;
            try
            {
                if (!lv.SubItems[2].Text.Equals(this._NameTextBox.Text))
                {
                    bUpdate = true;
                }
                else if (!lv.SubItems[3].Text.Equals(this._CommentTextBox.Text))
                {
                    bUpdate = true;
                }
                else
                {
                    Fragment fragment = lv.Tag as Fragment;
                    if (fragment != null)
                    {
                        if (!fragment.MolfileString.Equals(this._Renderer.MolfileString))
                        {
                            bUpdate = true;
                            Image newImage = _HeadlessRenderer.PaintMolecule(_Renderer.MolfileString, StructureType.CTFile, 40, 40);
                            if (newImage != null)
                            {
                                if (_StructureImageList != null)
                                {
                                    if (_StructureImageList.Images.Count > 0)
                                    {
                                        _StructureImageList.Images[lv.Index] = newImage;
                                    }
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
            return bUpdate;
        }

        /// <summary>
        /// direction is -1 for up and 1 for down. A move past either end is ignored. A missing
        /// selection shows a warning chosen by direction.
        /// </summary>
        public void MoveListItem(int direction)
        {
            try
            {
                if (this._ReagentListView.SelectedItems == null) return;
                if (this._ReagentListView.SelectedIndices.Count < 0) return;

                if (this._ReagentListView.SelectedItems != null
                    &&
                    this._ReagentListView.SelectedItems.Count > 0)
                {
                    int newIndex = this._ReagentListView.SelectedItems[0].Index + direction;
                    if (newIndex < 0 || newIndex >= this._ReagentListView.Items.Count)
                        return;
                    ListViewItem selected = this._ReagentListView.SelectedItems[0];
                    this._ReagentListView.Items.Remove(selected);
                    this._ReagentListView.Items.Insert(newIndex, selected);
                    //For structure imagelist - reposition the images in image list
                    object subItemText = selected.SubItems[1].Text;
                    int currentIndex = Convert.ToInt32(subItemText);
                    Image imageToMove = this._StructureImageList.Images[currentIndex - 1];
                    Image existingImageFromHer = this._StructureImageList.Images[newIndex];
                    this._StructureImageList.Images[newIndex] = imageToMove;
                    this._StructureImageList.Images[currentIndex - 1] = existingImageFromHer;
                    // Loads the moved reagent into the fields before renumbering. The row indexing
                    // relies on the reinsert above.
                    SelectedIndex(newIndex);
                    UpdateListViewAfterMove();
                    this._IsDirty = true;
                }
                else if (direction == -1)
                {
                    MessageBox.Show("Select the Reagent in the list to Move UP. ", "Reagent Editor", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                }
                else
                {
                    MessageBox.Show("Select the Reagent in the list to Move Down. ", "Reagent Editor", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show("Error while Moving the list content ! ", "Reagent Editor", MessageBoxButtons.OK, MessageBoxIcon.Error);
                Log.Error(ex);
            }
        }

        /// <summary>
        /// Loads the fragment stored on row v into the fields. A row without a Fragment tag changes
        /// nothing.
        /// </summary>
        private void SelectedIndex(int v)
        {
            Fragment fragment = _ReagentListView.Items[v].Tag as Fragment;
            if (fragment != null)
            {
                ShowReagentDetailsOnEditor(fragment);
            }
        }

        /// <summary>
        /// The search text must equal a template name exactly, using the dictionary's default
        /// case-sensitive string comparer. The template's Fragment child is shown in the fields.
        /// Errors are logged only.
        /// </summary>
        private void AddReagentMoleculeToRenderer()
        {
            try
            {
                if (!string.IsNullOrEmpty(_SearchToolStripTextBox.Text) && _ReagentTemplateList.ContainsKey(_SearchToolStripTextBox.Text))
                {
                    Molecule selectedMolecule = _ReagentTemplateList[_SearchToolStripTextBox.Text];
                    if (selectedMolecule != null)
                    {
                        Fragment selectedFragment = selectedMolecule.GetChild(Fragment.OTYPE) as Fragment;
                        if (selectedFragment != null)
                        {
                            ShowReagentDetailsOnEditor(selectedFragment);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Log.Error(ex);
            }
        }

        /// <summary>
        /// char.IsDigit accepts any Unicode decimal digit. Only these characters get automatic
        /// subscript or superscript in the rich-text handlers.
        /// </summary>
        private bool IsDigit(char selectedChar)
        {
            bool digitFlag = false;
            try
            {
                digitFlag = char.IsDigit(selectedChar);
            }
            catch
            {
                //IF exception we are ignoring, the digit flag should be false
            }
            return digitFlag;
        }

        /// <summary>
        /// Turns the toolbar state into markup flags. Normal wins over Subscript, and Subscript
        /// wins over Superscript. No checked button clears all three flags.
        /// </summary>
        private void UpdateMarkupButtonOnToolstripSelect()
        {
            if (_NormalToolStripButton.Checked)
                UpdateMarkupButtons(true, false, false);
            else if (_SubToolStripButton.Checked)
                UpdateMarkupButtons(false, true, false);
            else if (_SuperToolStripButton.Checked)
                UpdateMarkupButtons(false, false, true);
            else
                UpdateMarkupButtons(false, false, false);
        }

        /// <summary>
        /// Turns a stored tag into markup flags. A value matching none of the three tags leaves the
        /// flags unchanged.
        /// </summary>
        private void UpdateMarkupButtonOnExisting(string existingScript)
        {
            if (existingScript.Equals(SUB_TAG_BEGIN))
                UpdateMarkupButtons(false, true, false);
            else if (existingScript.Equals(SUPER_TAG_BEGIN))
                UpdateMarkupButtons(false, false, true);
            else if (existingScript.Equals(NORMAL_TAG_BEGIN))
                UpdateMarkupButtons(true, false, false);
        }

        /// <summary>
        /// Changes only the current selection. A baseline character is lowered when the subscript
        /// flag is set and raised when the superscript flag is set, with subscript taking priority.
        /// A shifted character returns to the baseline only when _IsNormal is set. In every other
        /// case the offset stays as it is.
        /// </summary>
        private void UpdateSelectionCharOffSet(RichTextBox richTextBox)
        {
            if (richTextBox.SelectionCharOffset == 0 && _IsSubScript)
            {
                richTextBox.SelectionCharOffset = -5;
            }
            else if (richTextBox.SelectionCharOffset == 0 && _IsSuperScript)
            {
                richTextBox.SelectionCharOffset = 5;
            }
            else if (richTextBox.SelectionCharOffset != 0)
            {
                if (_IsNormal)
                {
                    richTextBox.SelectionCharOffset = 0;
                }
            }
        }

        /// <summary>
        /// Appends the degree sign at the end of the text rather than at the caret, then moves the
        /// selection one place right and makes it one longer. Setting Text raises the rich-text
        /// handler, which updates the markup.
        /// </summary>
        private void UpdateDegreeToRichTextBox(RichTextBox richTextBox)
        {
            int currentSelectionStart = richTextBox.SelectionStart;
            int selectionLength = richTextBox.SelectionLength;
            richTextBox.Text += @"°";
            richTextBox.SelectionStart = currentSelectionStart + 1;
            richTextBox.SelectionLength = selectionLength + 1;
        }

        /// <summary>
        /// Sets the three flags read when digits are formatted. Callers pass at most one true
        /// value.
        /// </summary>
        private void UpdateMarkupButtons(bool normal, bool subscript, bool superscript)
        {
            _IsNormal = normal;
            _IsSubScript = subscript;
            _IsSuperScript = superscript;
        }

        /// <summary>
        /// Sets the Checked state of the three buttons directly. Nothing here raises a Click, so no
        /// markup is applied to the text.
        /// </summary>
        private void UpdateToolStripButtons(bool normal, bool subscript, bool superscript)
        {
            _NormalToolStripButton.Checked = normal;
            _SubToolStripButton.Checked = subscript;
            _SuperToolStripButton.Checked = superscript;
        }

        private void UpdateMarkupDictionary(Dictionary<string, string> mainDictionary, Dictionary<string, string> visitedDictionary)
        {
            //while visiting if the mainDictionary has lesser values means its because of line feeding.
            if (visitedDictionary.Count > 0)
            {
                if (mainDictionary.Count != visitedDictionary.Count)
                {
                    Dictionary<string, string> tempDictionary = new Dictionary<string, string>();
                    foreach (KeyValuePair<string, string> currentItem in mainDictionary)
                    {
                        if (visitedDictionary.ContainsKey(currentItem.Key))
                        {
                            tempDictionary.Add(currentItem.Key, currentItem.Value);
                        }
                    }
                    if (tempDictionary.Count > 0)
                    {
                        mainDictionary = tempDictionary;
                    }
                }
            }
        }

        /// <summary>
        /// Copies an entry into the visited set once, and only when the main dictionary has that
        /// key.
        /// </summary>
        private void AddToVisitedDictionary(string key, Dictionary<string, string> visitedDictionary, Dictionary<string, string> mainDictionary)
        {
            if (!visitedDictionary.ContainsKey(key))
            {
                if (mainDictionary.ContainsKey(key))
                {
                    visitedDictionary.Add(key, mainDictionary[key]);
                }
            }
        }

        /// <summary>
        /// Applies a mode to the selected text one character at a time, selecting each in turn and
        /// passing its position-plus-character key to UpdateRichTextBox. For example, selecting the
        /// '2' of "H2O" uses key "12". The mode is then set on the final selection, and the
        /// selection start is moved past the text length with the original length restored. An
        /// empty selection does nothing.
        /// </summary>
        private void UpdateDataInRichTextBox(RichTextBox richTextBox, Dictionary<string, string> updateDictionary, bool normal, bool subScript, bool superScript)
        {
            string selectedText = richTextBox.SelectedText;
            int startIndex = richTextBox.SelectionStart;
            int selectionLength = richTextBox.SelectionLength;
            if (!string.IsNullOrEmpty(selectedText))
            {
                string selectedKey = string.Empty;
                if (selectedText.Length > 1)
                {
                    foreach (char c in selectedText)
                    {
                        selectedKey = startIndex + c.ToString();
                        richTextBox.SelectionStart = startIndex;
                        richTextBox.SelectionLength = 1;
                        UpdateRichTextBox(richTextBox, updateDictionary, selectedKey, normal, subScript, superScript);
                        startIndex++;
                    }
                }
                else if (selectedText.Length == 1)
                {
                    selectedKey = startIndex + selectedText;
                    UpdateRichTextBox(richTextBox, updateDictionary, selectedKey, normal, subScript, superScript);
                    startIndex++;
                }
                if (subScript)
                {
                    richTextBox.SelectionCharOffset = -5;
                }
                else if (superScript)
                {
                    richTextBox.SelectionCharOffset = 5;
                }
                else if (normal)
                {
                    richTextBox.SelectionCharOffset = 0;
                }
                richTextBox.SelectionStart = richTextBox.TextLength + 1;
                richTextBox.SelectionLength = selectionLength;
            }
        }

        /// <summary>
        /// Changes only characters whose key is already in the dictionary. It sets the offset of
        /// the current one-character selection and stores the matching tag, so later markup
        /// rebuilding sees the new mode. Unknown keys are left untouched.
        /// </summary>
        private void UpdateRichTextBox(RichTextBox richTextBox, Dictionary<string, string> updateDictionary, string updateKey, bool normal, bool subScript, bool superScript)
        {
            if (updateDictionary.ContainsKey(updateKey))
            {
                if (subScript)
                {
                    richTextBox.SelectionCharOffset = -5;
                    updateDictionary[updateKey] = SUB_TAG_BEGIN;
                }
                else if (superScript)
                {
                    richTextBox.SelectionCharOffset = 5;
                    updateDictionary[updateKey] = SUPER_TAG_BEGIN;
                }
                else if (normal)
                {
                    richTextBox.SelectionCharOffset = 0;
                    updateDictionary[updateKey] = NORMAL_TAG_BEGIN;
                }
            }
        }

        #region Controls Event Handlers

        /// <summary>
        /// With unsaved changes the dialog closes only after a Yes answer; otherwise it closes
        /// directly.
        /// </summary>
        private void _CancelButton_Click(object sender, EventArgs e)
        {
            if (this._IsDirty)
            {
                if (MessageBox.Show("You have unsaved Reagents.\nDo you want to close the dialog without saving?", "Reagent Editor", MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes)
                    this.Close();
            }
            else
            {
                this.Close();
            }
        }

        /// <summary>
        /// If a markup field is empty while its rich box has text, the rich box's first line is
        /// copied into it. The guard flag is set during the copy so the markup handler does not
        /// rebuild the rich box. The reagent is then added.
        /// </summary>
        private void _AddToListButton_Click(object sender, EventArgs e)
        {
            if (string.IsNullOrEmpty(this._NameTextBox.Text) && this._NameRichTextBox != null)
                if (this._NameRichTextBox.Lines != null)
                    if (this._NameRichTextBox.Lines.Length > 0)
                    {
                        this._InUpdateName = true;
                        this._NameTextBox.Text = this._NameRichTextBox.Lines[0];
                        this._InUpdateName = false;
                    }
            if (string.IsNullOrEmpty(this._CommentTextBox.Text) && this._CommentRichTextBox != null)
                if (this._CommentRichTextBox.Lines != null)
                    if (this._CommentRichTextBox.Lines.Length > 0)
                    {
                        this._InUpdateComment = true;
                        this._CommentTextBox.Text = this._CommentRichTextBox.Lines[0];
                        this._InUpdateComment = false;
                    }
            AddNewReagentToListView();
        }

        private void _UpdateToListButton_Click(object sender, EventArgs e)
        {
            UpdateSelectedReagent();
        }

        private void _ResetButton_Click(object sender, EventArgs e)
        {
            ClearDialogFields();
        }

        /// <summary>
        /// A selection enables the move buttons and loads the row into the fields, which also
        /// switches to Update. An empty selection clears the fields.
        /// </summary>
        private void _ReagentListView_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (this._ReagentListView.SelectedItems.Count > 0)
            {
                this._ListUpButton.Enabled = true;
                this._ListDownButton.Enabled = true;
                SelectedIndex(this._ReagentListView.Items.IndexOf(this._ReagentListView.SelectedItems[0]));
            }
            else
            {
                ClearDialogFields();
            }
        }

        /// <summary>
        /// A successful save sets DialogResult to OK for the caller. A save that changed nothing,
        /// or failed, just closes the form.
        /// </summary>
        private void _SaveButton_Click(object sender, EventArgs e)
        {
            if (SaveReagents())
                this.DialogResult = DialogResult.OK;
            else
                Close();
        }

        private void _ListDeleteButton_Click(object sender, EventArgs e)
        {
            DeleteSelected();
        }

        private void _ListUpButton_Click(object sender, EventArgs e)
        {
            MoveListItem(-1);
        }

        private void _ListDownButton_Click(object sender, EventArgs e)
        {
            MoveListItem(1);
        }

        /// <summary>
        /// Rebuilds the hidden markup from the formatted name. SelectionCharOffset reports only on
        /// a selection, so each character is selected in turn and the user's selection is restored
        /// afterwards. Digits may be re-formatted along the way.
        /// </summary>
        private void _NameRichTextBox_TextChanged(object sender, EventArgs e)
        {
            try
            {
                if (!_InUpdateName)
                {
                    Dictionary<string, string> visitedDictionary = new Dictionary<string, string>();
                    // The flag is set before the selection changes and the final write to
                    // _NameTextBox. Without it, that write would clear and rebuild the rich box
                    // the user is typing in.
                    _InUpdateName = true;
                    string otherString = "";
                    bool foundText = false;
                    if (_NameRichTextBox.Text.Length > 0)
                    {
                        bool beganSub = false;
                        bool beganSuper = false;
                        int currentStart = this._NameRichTextBox.SelectionStart;
                        int selectionLength = this._NameRichTextBox.SelectionLength;
                        for (int i = 0; i < _NameRichTextBox.Text.Length; ++i)
                        {
                            _NameRichTextBox.SelectionStart = i;
                            _NameRichTextBox.SelectionLength = 1;
                            // The marker is written before the character at AttachmentOffset. For
                            // example, offset 0 with "OMe" produces "^OMe".
                            if (AttachmentOffset == i)
                            {
                                otherString += ATTACHMENT_STRING;
                            }
                            char currentChar = this._NameRichTextBox.Text[i];
                            // Same position-plus-character key format that
                            // _NameTextBox_TextChanged uses, so the two handlers find each other's
                            // entries.
                            string selectedKey = i + currentChar.ToString();
                            // A digit takes its mode from its stored tag when its key is known,
                            // and from the toolbar otherwise; UpdateSelectionCharOffSet then
                            // applies it. For example, with "12" stored as \s, the '2' in "H2O"
                            // stays lowered.
                            if (IsDigit(currentChar))
                            {
                                if (_NameRichDictionary.ContainsKey(selectedKey))
                                {
                                    AddToVisitedDictionary(selectedKey, visitedDictionary, _NameRichDictionary);
                                    UpdateMarkupButtonOnExisting(_NameRichDictionary[selectedKey]);
                                }
                                else
                                {
                                    UpdateMarkupButtonOnToolstripSelect();
                                }
                                UpdateSelectionCharOffSet(_NameRichTextBox);
                            }
                            else
                            {
                                // With Normal checked the subscript and superscript flags are
                                // cleared. A shifted non-digit is then put back on the baseline
                                // unless one of those flags is still set.
                                if (_NormalToolStripButton.Checked)
                                {
                                    _IsSubScript = false;
                                    _IsSuperScript = false;
                                }
                                if (_NameRichTextBox.SelectionCharOffset != 0 && !_IsSubScript && !_IsSuperScript)
                                {
                                    _NameRichTextBox.SelectionCharOffset = 0;
                                }
                            }

                            // Tags are written only when the mode changes. \n is written only when
                            // leaving a subscript or superscript run, so plain text gets no tags.
                            // Characters not yet in the dictionary are recorded with their mode.
                            if (_NameRichTextBox.SelectionCharOffset == 0)
                            {
                                if (!_NameRichDictionary.ContainsKey(selectedKey))
                                {
                                    _NameRichDictionary.Add(selectedKey, NORMAL_TAG_BEGIN);
                                    AddToVisitedDictionary(selectedKey, visitedDictionary, _NameRichDictionary);
                                }
                                if (beganSub || beganSuper)
                                    otherString += NORMAL_TAG_BEGIN;
                                beganSub = false;
                                beganSuper = false;
                                foundText = false;
                            }
                            else if (_NameRichTextBox.SelectionCharOffset < 0)
                            {
                                if (!_NameRichDictionary.ContainsKey(selectedKey))
                                {
                                    _NameRichDictionary.Add(selectedKey, SUB_TAG_BEGIN);
                                    AddToVisitedDictionary(selectedKey, visitedDictionary, _NameRichDictionary);
                                }

                                if (!beganSub)
                                    otherString += SUB_TAG_BEGIN;
                                beganSub = true;
                                beganSuper = false;
                                foundText = true;
                            }
                            else if (_NameRichTextBox.SelectionCharOffset > 0)
                            {
                                if (!_NameRichDictionary.ContainsKey(selectedKey))
                                {
                                    _NameRichDictionary.Add(selectedKey, SUPER_TAG_BEGIN);
                                    AddToVisitedDictionary(selectedKey, visitedDictionary, _NameRichDictionary);
                                }

                                if (!beganSuper)
                                    otherString += SUPER_TAG_BEGIN;
                                beganSuper = true;
                                beganSub = false;
                                foundText = true;
                            }
                            else if (_NameRichDictionary.ContainsKey(selectedKey))
                            {
                                AddToVisitedDictionary(selectedKey, visitedDictionary, _NameRichDictionary);
                            }
                            otherString += _NameRichTextBox.Text[i];
                        }
                        UpdateMarkupDictionary(_NameRichDictionary, visitedDictionary);
                        _NameRichTextBox.SelectionStart = currentStart;
                        _NameRichTextBox.SelectionLength = selectionLength;
                    }
                    else
                    {
                        // An emptied name resets the dictionary, checks Normal and clears the
                        // attachment marker.
                        _NameRichDictionary = new Dictionary<string, string>();
                        UpdateToolStripButtons(true, false, false);
                        AttachmentOffset = -1;
                    }
                    // A name that ends inside a subscript or superscript run gets a closing \n.
                    // For example, "CO2" with '2' lowered becomes @"CO\s2\n".
                    if (foundText)
                    {
                        _NameTextBox.Text = otherString + NORMAL_TAG_BEGIN;
                    }
                    else
                    {
                        _NameTextBox.Text = otherString;
                    }
                    // A lone \n means no visible text remained, so the markup is stored as empty.
                    if (_NameTextBox.Text.Equals(NORMAL_TAG_BEGIN))
                        _NameTextBox.Text = string.Empty;
                    _InUpdateName = false;
                }
            }
            catch (Exception ex)
            {
                Log.Error(ex);
                MessageBox.Show(ex.Message, "Error in enterning this Name !", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        /// <summary>
        /// Rebuilds the formatted name from the markup. The rich box is cleared and refilled one
        /// character at a time using the offset of the tag in force, and the dictionary is rebuilt
        /// from scratch. For example, @"H\s2\nO" gives "H2O" with keys "0H", "12" and "2O" mapped
        /// to \n, \s and \n.
        /// </summary>
        private void _NameTextBox_TextChanged(object sender, EventArgs e)
        {
            try
            {
                if (!_InUpdateName)
                {
                    // The flag keeps the rich box's own TextChanged, raised by Clear and each
                    // insertion below, from writing markup back while the rebuild runs.
                    _InUpdateName = true;
                    _NameRichTextBox.Clear();
                    string otherString = "";
                    bool beganSub = false;
                    bool beganSuper = false;
                    int currentStart = this._NameTextBox.SelectionStart;
                    int selectionLength = this._NameTextBox.SelectionLength;
                    int attachmentCounter = 0;
                    _NameRichDictionary = new Dictionary<string, string>();
                    string currentBeginString = NORMAL_TAG_BEGIN;
                    for (int i = 0; i < _NameTextBox.Text.Length; i++)
                    {
                        // The marker is only recorded, with the count of visible characters before
                        // it. It is never inserted into the rich box.
                        if (_NameTextBox.Text[i].Equals(ATTACHMENT_CHAR))
                        {
                            AttachmentOffset = attachmentCounter;
                        }
                        else if (((_NameTextBox.Text.IndexOf(SUB_TAG_BEGIN, i) == i) && !beganSub))
                        {
                            currentBeginString = SUB_TAG_BEGIN;
                            _NameRichTextBox.SelectionCharOffset = -5;
                            beganSub = true;
                            i += SUB_TAG_BEGIN.Length - 1;
                        }
                        else if (((_NameTextBox.Text.IndexOf(SUPER_TAG_BEGIN, i) == i) && !beganSuper))
                        {
                            currentBeginString = SUPER_TAG_BEGIN;
                            _NameRichTextBox.SelectionCharOffset = 5;
                            beganSuper = true;
                            i += SUPER_TAG_BEGIN.Length - 1;
                        }
                        else if ((_NameTextBox.Text.IndexOf(NORMAL_TAG_BEGIN, i) == i))
                        {
                            currentBeginString = NORMAL_TAG_BEGIN;
                            _NameRichTextBox.SelectionCharOffset = 0;
                            beganSub = false;
                            beganSuper = false;
                            i += NORMAL_TAG_BEGIN.Length - 1;
                        }
                        else
                        {
                            otherString += _NameTextBox.Text[i].ToString();
                            // attachmentCounter is the visible position and otherString holds the
                            // single character just read, giving the same key format the rich-text
                            // handler builds.
                            string selectedKey = attachmentCounter.ToString() + otherString;
                            if (!_NameRichDictionary.ContainsKey(selectedKey))
                            {
                                _NameRichDictionary.Add(selectedKey, currentBeginString);
                            }
                            attachmentCounter++;
                            if (otherString.Length > 0)
                            {
                                _NameRichTextBox.SelectedText = otherString;
                                otherString = "";
                            }
                        }
                    }
                    _InUpdateName = false;
                }
            }
            catch (Exception ex)
            {
                Log.Error(ex);
            }
        }

        /// <summary>
        /// Comment counterpart of _NameRichTextBox_TextChanged, using the comment controls and
        /// dictionary. In the non-digit branch it also sets the normal flag through
        /// UpdateMarkupButtons. It reads and resets the same AttachmentOffset the name uses.
        /// </summary>
        private void _CommentRichTextBox_TextChange(object sender, EventArgs e)
        {
            try
            {
                if (!_InUpdateComment)
                {
                    Dictionary<string, string> visitedDictionary = new Dictionary<string, string>();
                    _InUpdateComment = true;
                    string otherString = "";
                    bool foundText = false;
                    if (_CommentRichTextBox.Text.Length > 0)
                    {
                        bool beganSub = false;
                        bool beganSuper = false;
                        int currentStart = this._CommentRichTextBox.SelectionStart;
                        int selectionLength = this._CommentRichTextBox.SelectionLength;
                        for (int i = 0; i < _CommentRichTextBox.Text.Length; ++i)
                        {
                            _CommentRichTextBox.SelectionStart = i;
                            _CommentRichTextBox.SelectionLength = 1;
                            if (AttachmentOffset == i)
                            {
                                otherString += ATTACHMENT_STRING;
                            }
                            char currentChar = this._CommentRichTextBox.Text[i];
                            string selectedKey = i + currentChar.ToString();
                            if (IsDigit(currentChar))
                            {
                                if (_CommentRichDictionary.ContainsKey(selectedKey))
                                {
                                    AddToVisitedDictionary(selectedKey, visitedDictionary, _CommentRichDictionary);
                                    UpdateMarkupButtonOnExisting(_CommentRichDictionary[selectedKey]);
                                }
                                else
                                {
                                    UpdateMarkupButtonOnToolstripSelect();
                                }
                                UpdateSelectionCharOffSet(_CommentRichTextBox);
                            }
                            else
                            {
                                if (_NormalToolStripButton.Checked)
                                {
                                    UpdateMarkupButtons(true, false, false);
                                }
                                if (_CommentRichTextBox.SelectionCharOffset != 0 && !_IsSubScript && !_IsSuperScript)
                                {
                                    _CommentRichTextBox.SelectionCharOffset = 0;
                                }
                            }

                            if (_CommentRichTextBox.SelectionCharOffset == 0)
                            {
                                if (!_CommentRichDictionary.ContainsKey(selectedKey))
                                {
                                    _CommentRichDictionary.Add(selectedKey, NORMAL_TAG_BEGIN);
                                    AddToVisitedDictionary(selectedKey, visitedDictionary, _CommentRichDictionary);
                                }
                                if (beganSub || beganSuper)
                                    otherString += NORMAL_TAG_BEGIN;
                                beganSub = false;
                                beganSuper = false;
                                foundText = false;
                            }
                            else if (_CommentRichTextBox.SelectionCharOffset < 0)
                            {
                                if (!_CommentRichDictionary.ContainsKey(selectedKey))
                                {
                                    _CommentRichDictionary.Add(selectedKey, SUB_TAG_BEGIN);
                                    AddToVisitedDictionary(selectedKey, visitedDictionary, _CommentRichDictionary);
                                }
                                if (!beganSub)
                                    otherString += SUB_TAG_BEGIN;
                                beganSub = true;
                                beganSuper = false;
                                foundText = true;
                            }
                            else if (_CommentRichTextBox.SelectionCharOffset > 0)
                            {
                                if (!_CommentRichDictionary.ContainsKey(selectedKey))
                                {
                                    _CommentRichDictionary.Add(selectedKey, SUPER_TAG_BEGIN);
                                    AddToVisitedDictionary(selectedKey, visitedDictionary, _CommentRichDictionary);
                                }

                                if (!beganSuper)
                                    otherString += SUPER_TAG_BEGIN;
                                beganSuper = true;
                                beganSub = false;
                                foundText = true;
                            }
                            else if (_CommentRichDictionary.ContainsKey(selectedKey))
                            {
                                AddToVisitedDictionary(selectedKey, visitedDictionary, _CommentRichDictionary);
                            }
                            otherString += _CommentRichTextBox.Text[i];
                        }
                        UpdateMarkupDictionary(_CommentRichDictionary, visitedDictionary);
                        _CommentRichTextBox.SelectionStart = currentStart;
                        _CommentRichTextBox.SelectionLength = selectionLength;
                    }
                    else
                    {
                        _CommentRichDictionary = new Dictionary<string, string>();
                        UpdateToolStripButtons(true, false, false);
                        AttachmentOffset = -1;
                    }
                    // As with the name, a comment ending inside a subscript or superscript run
                    // gets a closing \n, and a lone \n becomes empty.
                    if (foundText)
                    {
                        _CommentTextBox.Text = otherString + NORMAL_TAG_BEGIN;
                    }
                    else
                    {
                        _CommentTextBox.Text = otherString;
                    }
                    if (_CommentTextBox.Text.Equals(NORMAL_TAG_BEGIN))
                        _CommentTextBox.Text = string.Empty;
                    _InUpdateComment = false;
                }
            }
            catch (Exception ex)
            {
                Log.Error(ex);
                MessageBox.Show(ex.Message, "Error in enterning this Comment !", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        /// <summary>
        /// Comment counterpart of _NameTextBox_TextChanged. It clears and refills
        /// _CommentRichTextBox and rebuilds _CommentRichDictionary, under _InUpdateComment.
        /// </summary>
        private void _CommentTextBox_TextChanged(object sender, EventArgs e)
        {
            try
            {
                if (!_InUpdateComment)
                {
                    _InUpdateComment = true;
                    _CommentRichTextBox.Clear();
                    string otherString = "";
                    bool beganSub = false;
                    bool beganSuper = false;
                    int currentStart = this._CommentTextBox.SelectionStart;
                    int selectionLength = this._CommentTextBox.SelectionLength;
                    int attachmentCounter = 0;
                    _CommentRichDictionary = new Dictionary<string, string>();
                    string currentBeginString = NORMAL_TAG_BEGIN;
                    for (int i = 0; i < _CommentTextBox.Text.Length; i++)
                    {
                        if (_CommentTextBox.Text[i].Equals(ATTACHMENT_CHAR))
                        {
                            AttachmentOffset = attachmentCounter;
                        }
                        else if (((_CommentTextBox.Text.IndexOf(SUB_TAG_BEGIN, i) == i) && !beganSub))
                        {
                            currentBeginString = SUB_TAG_BEGIN;
                            _CommentRichTextBox.SelectionCharOffset = -5;
                            beganSub = true;
                            i += SUB_TAG_BEGIN.Length - 1;
                        }
                        else if (((_CommentTextBox.Text.IndexOf(SUPER_TAG_BEGIN, i) == i) && !beganSuper))
                        {
                            currentBeginString = SUPER_TAG_BEGIN;
                            _CommentRichTextBox.SelectionCharOffset = 5;
                            beganSuper = true;
                            i += SUPER_TAG_BEGIN.Length - 1;
                        }
                        else if ((_CommentTextBox.Text.IndexOf(NORMAL_TAG_BEGIN, i) == i))
                        {
                            currentBeginString = NORMAL_TAG_BEGIN;
                            _CommentRichTextBox.SelectionCharOffset = 0;
                            beganSub = false;
                            beganSuper = false;
                            i += NORMAL_TAG_BEGIN.Length - 1;
                        }
                        else
                        {
                            otherString += _CommentTextBox.Text[i].ToString();
                            string selectedKey = attachmentCounter.ToString() + otherString;
                            if (!_CommentRichDictionary.ContainsKey(selectedKey))
                            {
                                _CommentRichDictionary.Add(selectedKey, currentBeginString);
                            }
                            attachmentCounter++;
                            if (otherString.Length > 0)
                            {
                                _CommentRichTextBox.SelectedText = otherString;
                                otherString = "";
                            }
                        }
                    }
                    _InUpdateComment = false;
                }
            }
            catch (Exception ex)
            {
                Log.Error(ex);
            }
        }
        #endregion Controls Event Handlers

        /// <summary>
        /// If Normal is already checked, all buttons are unchecked. Otherwise Normal is checked and
        /// applied to the selection in whichever rich box has focus.
        /// </summary>
        private void _NormalToolStripButton_Click(object sender, EventArgs e)
        {
            if (_NormalToolStripButton.Checked)
            {
                UpdateToolStripButtons(false, false, false);
            }
            else if (!_NormalToolStripButton.Checked)
            {
                UpdateToolStripButtons(true, false, false);
                if (_NameRichTextBox.Focused)
                    UpdateDataInRichTextBox(_NameRichTextBox, _NameRichDictionary, true, false, false);
                else if (_CommentRichTextBox.Focused)
                    UpdateDataInRichTextBox(_CommentRichTextBox, _CommentRichDictionary, true, false, false);
            }
        }

        /// <summary>
        /// Mirrors Normal's Checked state into the markup flags. Unchecking it leaves no mode set.
        /// </summary>
        private void _NormalToolStripButton_CheckStateChanged(object sender, EventArgs e)
        {
            if (_NormalToolStripButton.Checked)
            {
                UpdateMarkupButtons(true, false, false);
            }
            else if (!_NormalToolStripButton.Checked)
            {
                UpdateMarkupButtons(false, false, false);
            }
        }

        /// <summary>
        /// CheckOnClick is not set, so Checked still holds the state from before the click. A
        /// checked Subscript button switches back to Normal. An unchecked one becomes checked and
        /// lowers the focused box's selection.
        /// </summary>
        private void _SubToolStripButton_Click(object sender, EventArgs e)
        {
            if (_SubToolStripButton.Checked)
                UpdateToolStripButtons(true, false, false);
            else if (!_SubToolStripButton.Checked)
            {
                UpdateToolStripButtons(false, true, false);
                if (_NameRichTextBox.Focused)
                    UpdateDataInRichTextBox(_NameRichTextBox, _NameRichDictionary, false, true, false);
                else if (_CommentRichTextBox.Focused)
                    UpdateDataInRichTextBox(_CommentRichTextBox, _CommentRichDictionary, false, true, false);
            }
        }

        /// <summary>
        /// Unchecking Subscript sets the flags to normal instead of clearing them all.
        /// </summary>
        private void _SubToolStripButton_CheckStateChanged(object sender, EventArgs e)
        {
            if (_SubToolStripButton.Checked)
            {
                UpdateMarkupButtons(false, true, false);
            }
            else if (!_SubToolStripButton.Checked)
            {
                UpdateMarkupButtons(true, false, false);
            }
        }

        /// <summary>
        /// Same toggle as Subscript, for superscript: a second click returns to Normal, and the
        /// first raises the focused box's selection.
        /// </summary>
        private void _SuperToolStripButton_Click(object sender, EventArgs e)
        {
            if (_SuperToolStripButton.Checked)
                UpdateToolStripButtons(true, false, false);
            else if (!_SuperToolStripButton.Checked)
            {
                UpdateToolStripButtons(false, false, true);
                if (_NameRichTextBox.Focused)
                    UpdateDataInRichTextBox(_NameRichTextBox, _NameRichDictionary, false, false, true);
                else if (_CommentRichTextBox.Focused)
                    UpdateDataInRichTextBox(_CommentRichTextBox, _CommentRichDictionary, false, false, true);
            }
        }

        /// <summary>
        /// Unchecking Superscript sets the flags to normal.
        /// </summary>
        private void _SuperToolStripButton_CheckStateChanged(object sender, EventArgs e)
        {
            if (_SuperToolStripButton.Checked)
            {
                UpdateMarkupButtons(false, false, true);
            }
            else if (!_SuperToolStripButton.Checked)
            {
                UpdateMarkupButtons(true, false, false);
            }
        }

        /// <summary>
        /// Adds a degree sign to whichever rich box has focus. With neither focused nothing
        /// happens.
        /// </summary>
        private void _DegreeToolStripButton_Click(object sender, EventArgs e)
        {
            if (_NameRichTextBox.Focused)
                UpdateDegreeToRichTextBox(_NameRichTextBox);
            else if (_CommentRichTextBox.Focused)
                UpdateDegreeToRichTextBox(_CommentRichTextBox);
        }

        /// <summary>
        /// Clears the placeholder and removes the form's AcceptButton. Enter typed in the search
        /// box then reaches KeyDown and loads a template instead of pressing OK.
        /// </summary>
        private void _SearchToolStripTextBox_Enter(object sender, EventArgs e)
        {
            if (this._SearchToolStripTextBox.Text == "Search for Templates...")
            {
                this._SearchToolStripTextBox.Text = "";
            }
            this.AcceptButton = null;
        }

        /// <summary>
        /// Puts OK back as the accept button and restores the placeholder when the box is left
        /// empty.
        /// </summary>
        private void _SearchToolStripTextBox_Leave(object sender, EventArgs e)
        {
            this.AcceptButton = _SaveButton;
            if (this._SearchToolStripTextBox.Text == "")
            {
                this._SearchToolStripTextBox.Text = "Search for Templates...";
            }
        }

        /// <summary>
        /// Enter retries the exact-name template lookup on the current text.
        /// </summary>
        private void _SearchToolStripTextBox_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Enter)
            {
                AddReagentMoleculeToRenderer();
            }
        }

        /// <summary>
        /// Looks up a template on every change, so a template loads as soon as the typed text
        /// equals its name. The placeholder and empty text are skipped, so resetting the box in
        /// ClearDialogFields loads nothing.
        /// </summary>
        private void _SearchToolStripTextBox_TextChanged(object sender, EventArgs e)
        {
            if (_SearchToolStripTextBox.Text != "Search for Templates..." && _SearchToolStripTextBox.Text != "")
            {
                AddReagentMoleculeToRenderer();
            }
        }
    }
}
