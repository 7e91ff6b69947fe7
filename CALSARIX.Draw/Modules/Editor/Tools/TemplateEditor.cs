using CALSARIX.Draw.Chemistry;
using CALSARIX.Draw.Gui;
using CALSARIX.Draw.Modules.Editor;
using CALSARIX.Draw.Rendering;
using CALSARIX.Draw.Renderer.Preferences;
using CALSARIX.Draw.Undo;
using System;
using System.Collections;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using CALSARIX.Draw.Nodes;

namespace CALSARIX.Draw.Modules.Editor.Tools
{
    /// <summary>
    /// Builds on PropertiesDialog, which receives the owner and title and supplies HideOnEsc and
    /// the OnEscapeKey hook overridden below.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public class TemplateEditor : PropertiesDialog
	{
        /// <summary>
        /// Simple means one attachment atom and bond flagged directly on the molecule; Multiple
        /// means one AttachmentPointSgroup per order under the main abbreviation. Mode is kept in
        /// step with the checkbox and is copied onto the AttachmentPointTool each time it changes.
        /// </summary>
        public enum ModeEnum { Simple, Multiple };
        /// <summary>
        /// Records which button ended the showing. ActionOnCloseSucceeded treats DR_Unknown as
        /// Cancel, and DR_OK and DR_Save both apply the edits but raise different events (Edit and
        /// Save).
        /// </summary>
        public enum MyDialogResult { DR_Unknown, DR_OK, DR_Cancel, DR_Delete, DR_Save };

        #region Constants

        /// <summary>
        /// Shown in the top label only in Simple mode.
        /// </summary>
        const string Top_Simple_MSG = "To specify the attachment bond, click the bond.\nTo specify the attachment atom, click the atom.";
        const string Top_Multiple_MSG = "";

        /// <summary>
        /// Used by UpdateDescriptTexts in Simple mode when the Delete button is offered; the _b
        /// text below is used when it is not.
        /// </summary>
        const string Bottom_Simple_MSG_a = "To save a template or to persist changes made to the attachment point, click Save. " +
                                         "To remove a template from the toolbar, click Delete.";
        const string Bottom_Simple_MSG_b = "To save a template or to persist changes made to the attachment point, click Save.";
        /// <summary>
        /// Bottom text for Multiple mode, also restored after a red warning is cleared.
        /// </summary>
        const string Bottom_Multiple_MSG = "For each attached atom, specify order and direction. " +
                                           "Optionally, click neighboring bond to specify a leaving group for the attached atom.";
        /// <summary>
        /// Format for the red warning set by TempChangeDescriptTexts: {0} is the order whose bond
        /// matching was forced to cross and {1} is the direction the user just picked for another
        /// order.
        /// </summary>
        static private string Bottom_Temporary_MSG = "Bond matching for atom ordered {0} has been changed from '{1}' to 'cross' to prevent invalid duplication";

        const string strNone = "None";

        /// <summary>
        /// Public so that callers can reuse the same wording; within this class TheSameName_MSG is
        /// shown by DuplicityTestPassed, TheSameName_MSG2 by RequiredRenameTestPassed and
        /// BlankName1 by the blank-name checks.
        /// </summary>
        public const string TheSameName_MSG = "There is already a template with the same name. Please rename the new template.";
        public const string TheSameName_MSG2 = "There is already a template with the name '{0}'.\n Please rename the new template and confirm your change.";
        public const string TheSameName_Title = "Rename Template";
        public const string BlankName1_MSG = "Invalid template name.\nThe template name cannot be blank.";
        public const string BlankName1_Title = "Invalid Name";
        public const string BlankName2_MSG = "The template name cannot be blank.\nPlease rename the template.";
        public const string BlankName2_Title = "Rename Template";
        #endregion
        #region data members

        /// <summary>
        /// Set by any attachment edit or mode switch, or passed in by the caller; together with
        /// bNameChanged it decides whether closing with Save or OK reorders attachment points and
        /// raises an event at all.
        /// </summary>
        bool changed;
        /// <summary>
        /// temporaryExpand is true when this dialog expanded the main abbreviation itself, so
        /// closing must contract it again. bActionOnCloseDone makes the close actions run once per
        /// showing and is cleared each time the form becomes visible.
        /// </summary>
        bool temporaryExpand, bActionOnCloseDone;
        /// <summary>
        /// The abbreviation made by CreateNewAbbrev; RemoveInvalidAbbreviation destroys it on close
        /// if it ends up with no attachment groups.
        /// </summary>
        Sgroup newAbbrev;
        /// <summary>
        /// molecule is edited in place while the dialog is open; mol_copy is taken when the
        /// molecule is assigned and supplies the old name and the Cancel result.
        /// </summary>
        Molecule molecule, mol_copy;
        bool isSequence = false;


		Label label1;
		internal System.Windows.Forms.TextBox nameField;
        Folder currentFolder;
        Button SaveButton;
        Button DeleteButton;
        Button CancelBtn;
        MoleculeRendererContainer DrawingPanel;
        ModeEnum _mode = ModeEnum.Simple;
        /// <summary>
        /// When true, Cancel is refused by RequiredRenameTestPassed so the user has to save under a
        /// new name; cleared after every successful close.
        /// </summary>
        bool bRequestRename = false;
        MyDialogResult _myResult = MyDialogResult.DR_Unknown;
        /// <summary>
        /// Set on close: the typed name for Save or OK, the old name for Cancel, empty after
        /// Delete.
        /// </summary>
        string resultingName = string.Empty;
        /// <summary>
        /// True only when a Save or OK close found a different name in an enabled name field.
        /// </summary>
        bool bNameChanged;
        /// <summary>
        /// Needed by almost every path here (tools, renderer preferences, template store, undo
        /// manager and the Integrator form used as message-box owner), so the constructor assigns
        /// it first.
        /// </summary>
        public EditorModule Editor;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.ComboBox comboBoxClass;
        private System.Windows.Forms.Label label5;
        private System.Windows.Forms.Label label6;
        private System.Windows.Forms.GroupBox groupBox2;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.NumericUpDown numericUpDown1;
        private System.Windows.Forms.CheckBox checkBxAdvanced;
        /// <summary>
        /// One-shot 50 ms timer that moves focus into the name field after the form has been shown.
        /// </summary>
        private System.Windows.Forms.Timer myTimer;
        private System.Windows.Forms.TextBox textBxLeavingGroupName;
        private System.Windows.Forms.ComboBox comboBxDirection;
        private System.Windows.Forms.Label labelDescriptionBottom;
        private System.Windows.Forms.Label labelDescriptionTop;
        private System.Windows.Forms.GroupBox groupBoxAttachmentAtom;
        private System.Windows.Forms.Label label4;
        private System.ComponentModel.IContainer components;
        /// <summary>
        /// True while the bottom label shows the red bond-matching warning; every edit handler
        /// restores the normal texts first and clears it.
        /// </summary>
        private bool tempMessage = false;
        /// <summary>
        /// When true, typing in the name field is not written back to the molecule or its
        /// abbreviation.
        /// </summary>
        internal bool FromAbbreviationFullName;
    
        
        /// <summary>
        /// Must be assigned after construction and before the form is shown, since the handlers and
        /// OnActivated read the molecule field. The setter prepares the molecule for editing and
        /// loads it into the renderer.
        /// </summary>
        public Molecule Molecule
        {
            get { return molecule; }
            set 
            { 
                molecule = value;
                // Taken before the expansion and attachment rewrites below, so it reflects the
                // state that was passed in.
                mol_copy = molecule.Copy;


                // A contracted main abbreviation is expanded through the
                // ExpandContractAbbreviationTool so that its atoms can be clicked; temporaryExpand
                // tells ActionOnCloseSucceeded to contract it again.
                Sgroup mainAbbrev = molecule.GetMainAbbrevAll();
                if ((mainAbbrev != null) && (!mainAbbrev.ExpandedFlag))
                {
                    temporaryExpand = true;
                    ExpandContractAbbreviationTool expandTool = (Editor.GetTool(typeof(ExpandContractAbbreviationTool)) as ExpandContractAbbreviationTool);
                    mainAbbrev = expandTool.ExpandFromAbbreviationName(mainAbbrev, molecule);
                    mainAbbrev.RepositionStructureOnExpandContract(true, Editor.Renderer.Preferences.LabelHeight);
                    mainAbbrev.ExpandedFlag = true;
                }

                // Assigning the text fires nameField_TextChanged, which reads the molecule field,
                // so the field has to be set before this line.
                nameField.Text = molecule.GetGuiName();
                // The presence of a main abbreviation decides the mode: with one the template is
                // edited as Multiple, without one as Simple.
                Sgroup attachGroup = molecule.GetMainAbbrev();
                if (attachGroup != null)
                {
                    // Every load starts at order 1; whether or not ValueChanged fires, the lines
                    // below redo the same flag and control refresh explicitly.
                    numericUpDown1.Value = 1;
                    int attachNum = (int)numericUpDown1.Value;
                    // Mode is switched before Checked is set, so if CheckedChanged fires it skips
                    // both of its conversion branches and only runs its shared tail.
                    this.Mode = ModeEnum.Multiple;
                    if (DrawingPanel.ActionHandler is AttachmentPointTool)
                    {
                        ((AttachmentPointTool)DrawingPanel.ActionHandler).Mode = AttachmentPointTool.ModeEnum.Multiple;
                    }
                    checkBxAdvanced.Checked = true;
                    MakeMultipleEditingVisible(true);
                    // Clears the current flags and then flags the atom and bond of order 1, so the
                    // renderer highlights only the selected order.
                    molecule.RemoveAttachmentPoints();
                    SetAttachmentPointInAbbrev(molecule, attachNum);
                    UpdateLeavingGroupBox(attachNum);

                    // An empty class leaves the class combo as it is.
                    if(attachGroup.SuperatomClass.Length > 0)
                    {
                        comboBoxClass.Text = attachGroup.SuperatomClass;
                    }
                }
                else
                {
                    this.Mode = ModeEnum.Simple;
                    if (DrawingPanel.ActionHandler is AttachmentPointTool)
                    {
                        ((AttachmentPointTool)DrawingPanel.ActionHandler).Mode = AttachmentPointTool.ModeEnum.Simple;
                    }
                    checkBxAdvanced.Checked = false;
                    MakeMultipleEditingVisible(false);
                }

                MoleculeRenderer mr = DrawingPanel.RendererCanvas as MoleculeRenderer;
                // Forces a full redraw before the molecule is added to the renderer.
                molecule.redrawAll = true;
                mr.AddMolecule(molecule);
                UpdateDescriptTexts();
                DrawingPanel.Invalidate();
                mr.UpdateContents();
            }
        }
        /// <summary>
        /// For sequence templates the name field is disabled, which also keeps bNameChanged false
        /// on close, since that needs an enabled field.
        /// </summary>
        public bool IsSequence
        {
            get { return isSequence; }
            set 
            { 
                isSequence = value;
                nameField.Enabled = !IsSequence;
            }
        }
        public string NameFieldText
        {
            get { return this.nameField.Text; }
            set { this.nameField.Text = value; }
        }
        /// <summary>
        /// Each time the dialog is activated, if the selected order has no attachment group or its
        /// polarity is None, the direction combo is reset to left for sequence templates or none
        /// otherwise. Setting SelectedIndex fires the polarity handler, so for a sequence template
        /// an existing order-1 group with polarity None becomes left and any other left group is
        /// forced to cross.
        /// </summary>
        protected override void OnActivated(System.EventArgs e)
        {
            int attachNum = (int)numericUpDown1.Value;
            if (molecule != null)
            {
                AttachmentPointSgroup theAttach = molecule.GetNthAttachSgroup(attachNum);
                if ((theAttach == null) || (theAttach.LeavingGroupPolarity == AttachmentPointSgroup.LeavingGroupPolarityEnum.None)) // initial setting
                {
                	this.comboBxDirection.SelectedIndex = LeavingGroupPolarity2ComboIndex(this.IsSequence ? AttachmentPointSgroup.LeavingGroupPolarityEnum.Left : AttachmentPointSgroup.LeavingGroupPolarityEnum.None);  
				}
            }
            base.OnActivated(e);
        }
        public Folder CurrentFolder
        {
            get { return currentFolder; }
            set { currentFolder = value; }
        }
        public ModeEnum Mode
        {
            get { return _mode; }
            set { _mode = value; }
        }
        public bool RequestRename
        {
            get { return bRequestRename; }
            set { bRequestRename = value; }
        }
        public MyDialogResult MyResult
        {
            get { return _myResult; }
        }
        public string ResultingName
        {
            get { return resultingName; }
        }
        public bool NameChanged
        {
            get { return bNameChanged; }
        }
        #endregion
        #region construction/initialization/destroy methods

        /// <summary>
        /// Convenience overload that starts with changed false.
        /// </summary>
        public TemplateEditor(Form owner, string title, EditorModule ed, bool presentDeleteBtn)
            : this(owner, title, ed, presentDeleteBtn, false)
        {

        }

        /// <summary>
        /// Whether the Delete button is offered; applied on every showing by ShowDeleteButton and
        /// also picks the Simple-mode help text.
        /// </summary>
        private bool bPresentDeleteBtn = true;
        private string strOrigTitle = string.Empty;

        /// <summary>
        /// Designer positions of the buttons, recorded once by InitButtonLocations so
        /// ShowDeleteButton can restore or shift them.
        /// </summary>
        private Point ptLocSaveButton = new Point(0, 0);
        private Point ptLocDeleteButton = new Point(0, 0);
        private Point ptLocCancelButton = new Point(0, 0);
        private Size ptSizeDeleteButton = new Size(0, 0);
        /// <summary>
        /// Builds the dialog. The order matters: the designer controls must exist before the text
        /// and button positions are recorded, and AddDrawingPanel needs both Editor and the
        /// designer's groupBox2 bounds.
        /// </summary>
        public TemplateEditor(Form owner, string title, EditorModule ed, bool presentDeleteBtn, bool changed)
            : base(owner, title)
        {
            this.Text = title;
            this.Editor = ed;
            this.bPresentDeleteBtn = presentDeleteBtn;
            this.changed = changed;
            strOrigTitle = title; 
            InitializeComponent();
            // The Enhanced Templates checkbox is shown only when the editor enables enhanced
            // templates.
            if (this.Editor.EnableEnhancedTemplateMode == false)
            {
                this.checkBxAdvanced.Visible = false;
            }
            else
            {
                this.checkBxAdvanced.Visible = true;
            }
 
            this.InitTextLocations();
            this.InitButtonLocations();
            this.InitColors();
            
            //check if sequence editor is loaded or not, if not, then set Enhanced Template 
            // checkbox as disabled.
            if (ed.GetTool(typeof(SequenceEditorTool), false) == null)
            {
            	// Without a loaded SequenceEditorTool the checkbox stays visible but cannot be
            	// changed.
            	checkBxAdvanced.Enabled = false;
            }
            this.AddDrawingPanel();
            UpdateDescriptTexts();
            UpdateTitle();
            // Keeps the renderer from taking focus, so the name field keeps it.
            DrawingPanel.GrabFocus = false;
        }

        /// <summary>
        /// Escape is treated like a close: with DR_Unknown the close actions run as Cancel, and if
        /// they fail (for example when a rename is required) the dialog stays open.
        /// </summary>
        protected override void OnEscapeKey()
        {
            if (this.HideOnEsc)
            {
                if (!ActionOnCloseSucceeded(null, null))
                    return;
                base.OnEscapeKey(); 
            }
        }
        protected override void Dispose( bool disposing )
        {
            if( disposing )
            {
                if(components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose( disposing );
        }

        #region Windows Form Designer generated code
        /// <summary>
        /// Designer layout. groupBox2 only reserves the renderer's bounds and labelDescriptionTop's
        /// X is replaced by InitTextLocations. The direction items must stay "none", "left",
        /// "right", "cross", because LeavingGroupPolarity2ComboString and FindString match those
        /// words, and the order control is limited to 1..6, the range RefreshDataLabels names.
        /// </summary>
        private void InitializeComponent()
        {
        	this.components = new System.ComponentModel.Container();
        	this.CancelBtn = new System.Windows.Forms.Button();
        	this.label1 = new System.Windows.Forms.Label();
        	this.nameField = new System.Windows.Forms.TextBox();
        	this.DeleteButton = new System.Windows.Forms.Button();
        	this.SaveButton = new System.Windows.Forms.Button();
        	this.label2 = new System.Windows.Forms.Label();
        	this.comboBoxClass = new System.Windows.Forms.ComboBox();
        	this.groupBoxAttachmentAtom = new System.Windows.Forms.GroupBox();
        	this.textBxLeavingGroupName = new System.Windows.Forms.TextBox();
        	this.label6 = new System.Windows.Forms.Label();
        	this.comboBxDirection = new System.Windows.Forms.ComboBox();
        	this.label5 = new System.Windows.Forms.Label();
        	this.numericUpDown1 = new System.Windows.Forms.NumericUpDown();
        	this.label3 = new System.Windows.Forms.Label();
        	this.label4 = new System.Windows.Forms.Label();
        	this.groupBox2 = new System.Windows.Forms.GroupBox();
        	this.checkBxAdvanced = new System.Windows.Forms.CheckBox();
        	this.labelDescriptionBottom = new System.Windows.Forms.Label();
        	this.myTimer = new System.Windows.Forms.Timer(this.components);
        	this.labelDescriptionTop = new System.Windows.Forms.Label();
        	this.groupBoxAttachmentAtom.SuspendLayout();
        	((System.ComponentModel.ISupportInitialize)(this.numericUpDown1)).BeginInit();
        	this.SuspendLayout();
        	// 
        	// CancelBtn
        	// 
        	this.CancelBtn.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
        	this.CancelBtn.Location = new System.Drawing.Point(176, 382);
        	this.CancelBtn.Name = "CancelBtn";
        	this.CancelBtn.Size = new System.Drawing.Size(64, 23);
        	this.CancelBtn.TabIndex = 15;
        	this.CancelBtn.Text = "&Cancel";
        	this.CancelBtn.Click += new System.EventHandler(this.CancelButton_Click);
        	// 
        	// label1
        	// 
        	this.label1.Location = new System.Drawing.Point(8, 8);
        	this.label1.Name = "label1";
        	this.label1.Size = new System.Drawing.Size(100, 20);
        	this.label1.TabIndex = 9;
        	this.label1.Text = "Template &Name:";
        	this.label1.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
        	// 
        	// nameField
        	// 
        	this.nameField.Location = new System.Drawing.Point(104, 8);
        	this.nameField.MaxLength = 64;
        	this.nameField.Name = "nameField";
        	this.nameField.Size = new System.Drawing.Size(162, 20);
        	this.nameField.TabIndex = 0;
        	this.nameField.Text = "";
        	this.nameField.TextChanged += new System.EventHandler(this.nameField_TextChanged);
        	// 
        	// DeleteButton
        	// 
        	this.DeleteButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
        	this.DeleteButton.Location = new System.Drawing.Point(105, 382);
        	this.DeleteButton.Name = "DeleteButton";
        	this.DeleteButton.Size = new System.Drawing.Size(64, 23);
        	this.DeleteButton.TabIndex = 14;
        	this.DeleteButton.Text = "&Delete";
        	this.DeleteButton.Click += new System.EventHandler(this.DeleteButton_Click);
        	// 
        	// SaveButton
        	// 
        	this.SaveButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
        	this.SaveButton.Location = new System.Drawing.Point(34, 382);
        	this.SaveButton.Name = "SaveButton";
        	this.SaveButton.Size = new System.Drawing.Size(64, 23);
        	this.SaveButton.TabIndex = 13;
        	this.SaveButton.Text = "&Save";
        	this.SaveButton.Click += new System.EventHandler(this.SaveButton_Click);
        	// 
        	// label2
        	// 
        	this.label2.Location = new System.Drawing.Point(16, 128);
        	this.label2.Name = "label2";
        	this.label2.Size = new System.Drawing.Size(108, 20);
        	this.label2.TabIndex = 9;
        	this.label2.Text = "&Abbreviation Class";
        	this.label2.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
        	// 
        	// comboBoxClass
        	// 
        	this.comboBoxClass.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
        	this.comboBoxClass.Items.AddRange(new object[] {
			"AA",
			"DNA",
			"RNA",
			"None"});
        	this.comboBoxClass.Location = new System.Drawing.Point(124, 128);
        	this.comboBoxClass.Name = "comboBoxClass";
        	this.comboBoxClass.Size = new System.Drawing.Size(60, 21);
        	this.comboBoxClass.TabIndex = 10;
        	this.comboBoxClass.SelectedIndexChanged += new System.EventHandler(this.comboBox1_SelectedIndexChanged);
        	// 
        	// groupBoxAttachmentAtom
        	// 
        	this.groupBoxAttachmentAtom.Controls.Add(this.textBxLeavingGroupName);
        	this.groupBoxAttachmentAtom.Controls.Add(this.label6);
        	this.groupBoxAttachmentAtom.Controls.Add(this.comboBxDirection);
        	this.groupBoxAttachmentAtom.Controls.Add(this.label5);
        	this.groupBoxAttachmentAtom.Controls.Add(this.numericUpDown1);
        	this.groupBoxAttachmentAtom.Controls.Add(this.label3);
        	this.groupBoxAttachmentAtom.Controls.Add(this.label4);
        	this.groupBoxAttachmentAtom.Location = new System.Drawing.Point(8, 57);
        	this.groupBoxAttachmentAtom.Name = "groupBoxAttachmentAtom";
        	this.groupBoxAttachmentAtom.Size = new System.Drawing.Size(258, 64);
        	this.groupBoxAttachmentAtom.TabIndex = 2;
        	this.groupBoxAttachmentAtom.TabStop = false;
        	this.groupBoxAttachmentAtom.Text = "Attachment Atom";
        	// 
        	// textBxLeavingGroupName
        	// 
        	this.textBxLeavingGroupName.Location = new System.Drawing.Point(192, 40);
        	this.textBxLeavingGroupName.MaxLength = 64;
        	this.textBxLeavingGroupName.Name = "textBxLeavingGroupName";
        	this.textBxLeavingGroupName.Size = new System.Drawing.Size(56, 20);
        	this.textBxLeavingGroupName.TabIndex = 8;
        	this.textBxLeavingGroupName.Text = "";
        	this.textBxLeavingGroupName.TextChanged += new System.EventHandler(this.textBxLeavingGroupName_TextChanged);
        	// 
        	// label6
        	// 
        	this.label6.Location = new System.Drawing.Point(108, 16);
        	this.label6.Name = "label6";
        	this.label6.Size = new System.Drawing.Size(80, 20);
        	this.label6.TabIndex = 5;
        	this.label6.Text = "&Bond Matching";
        	this.label6.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
        	// 
        	// comboBxDirection
        	// 
        	this.comboBxDirection.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
        	this.comboBxDirection.Items.AddRange(new object[] {
			"none",
			"left",
			"right",
			"cross"});
        	this.comboBxDirection.Location = new System.Drawing.Point(192, 16);
        	this.comboBxDirection.Name = "comboBxDirection";
        	this.comboBxDirection.Size = new System.Drawing.Size(56, 21);
        	this.comboBxDirection.TabIndex = 6;
        	this.comboBxDirection.SelectedIndexChanged += new System.EventHandler(this.comboBox2_SelectedIndexChanged);
        	// 
        	// label5
        	// 
        	this.label5.Location = new System.Drawing.Point(4, 40);
        	this.label5.Name = "label5";
        	this.label5.Size = new System.Drawing.Size(180, 20);
        	this.label5.TabIndex = 7;
        	this.label5.Text = "Name of Leaving &Group (Optional):";
        	this.label5.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
        	// 
        	// numericUpDown1
        	// 
        	this.numericUpDown1.Location = new System.Drawing.Point(64, 16);
        	this.numericUpDown1.Maximum = new decimal(new int[] {
			6,
			0,
			0,
			0});
        	this.numericUpDown1.Minimum = new decimal(new int[] {
			1,
			0,
			0,
			0});
        	this.numericUpDown1.Name = "numericUpDown1";
        	this.numericUpDown1.Size = new System.Drawing.Size(40, 20);
        	this.numericUpDown1.TabIndex = 4;
        	this.numericUpDown1.Value = new decimal(new int[] {
			1,
			0,
			0,
			0});
        	this.numericUpDown1.ValueChanged += new System.EventHandler(this.numericUpDown1_ValueChanged);
        	// 
        	// label3
        	// 
        	this.label3.Location = new System.Drawing.Point(8, 16);
        	this.label3.Name = "label3";
        	this.label3.Size = new System.Drawing.Size(44, 20);
        	this.label3.TabIndex = 3;
        	this.label3.Text = "&Order:";
        	this.label3.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
        	// 
        	// label4
        	// 
        	this.label4.Location = new System.Drawing.Point(108, 16);
        	this.label4.Name = "label4";
        	this.label4.Size = new System.Drawing.Size(80, 20);
        	this.label4.TabIndex = 5;
        	this.label4.Text = "Bond Matching";
        	this.label4.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
        	// 
        	// groupBox2
        	// 
        	this.groupBox2.Location = new System.Drawing.Point(8, 154);
        	this.groupBox2.Name = "groupBox2";
        	this.groupBox2.Size = new System.Drawing.Size(258, 176);
        	this.groupBox2.TabIndex = 11;
        	this.groupBox2.TabStop = false;
        	// 
        	// checkBxAdvanced
        	// 
        	this.checkBxAdvanced.Location = new System.Drawing.Point(8, 32);
        	this.checkBxAdvanced.Name = "checkBxAdvanced";
        	this.checkBxAdvanced.Size = new System.Drawing.Size(140, 24);
        	this.checkBxAdvanced.TabIndex = 1;
        	this.checkBxAdvanced.Text = "&Enhanced Templates";
        	this.checkBxAdvanced.CheckedChanged += new System.EventHandler(this.checkBxAdvanced_CheckedChanged);
        	// 
        	// labelDescriptionBottom
        	// 
        	this.labelDescriptionBottom.BackColor = System.Drawing.SystemColors.Control;
        	this.labelDescriptionBottom.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
        	this.labelDescriptionBottom.Location = new System.Drawing.Point(8, 334);
        	this.labelDescriptionBottom.Name = "labelDescriptionBottom";
        	this.labelDescriptionBottom.Size = new System.Drawing.Size(258, 42);
        	this.labelDescriptionBottom.TabIndex = 12;
        	this.labelDescriptionBottom.Text = "To specify the attachment bond, click the bond. To specify attachment atom(s), ch" +
            "oose attachment atom priority and then click the atom.";
        	// 
        	// myTimer
        	// 
        	this.myTimer.Interval = 50;
        	this.myTimer.Tick += new System.EventHandler(this.myTimer_Tick);
        	// 
        	// labelDescriptionTop
        	// 
        	this.labelDescriptionTop.BackColor = System.Drawing.SystemColors.Control;
        	this.labelDescriptionTop.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
        	this.labelDescriptionTop.Location = new System.Drawing.Point(268, 104);
        	this.labelDescriptionTop.Name = "labelDescriptionTop";
        	this.labelDescriptionTop.Size = new System.Drawing.Size(258, 42);
        	this.labelDescriptionTop.TabIndex = 16;
        	// 
        	// TemplateEditor
        	// 
        	this.AcceptButton = this.SaveButton;
        	this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
        	this.ClientSize = new System.Drawing.Size(274, 409);
        	this.Controls.Add(this.labelDescriptionTop);
        	this.Controls.Add(this.labelDescriptionBottom);
        	this.Controls.Add(this.checkBxAdvanced);
        	this.Controls.Add(this.groupBox2);
        	this.Controls.Add(this.groupBoxAttachmentAtom);
        	this.Controls.Add(this.comboBoxClass);
        	this.Controls.Add(this.label2);
        	this.Controls.Add(this.SaveButton);
        	this.Controls.Add(this.nameField);
        	this.Controls.Add(this.label1);
        	this.Controls.Add(this.DeleteButton);
        	this.Controls.Add(this.CancelBtn);
        	this.MaximizeBox = false;
        	this.MinimizeBox = false;
        	this.Name = "TemplateEditor";
        	this.StartPosition = System.Windows.Forms.FormStartPosition.Manual;
        	this.Closing += new System.ComponentModel.CancelEventHandler(this.TemplateEditor_Closing);
        	this.VisibleChanged += new System.EventHandler(this.TemplateEditor_VisibleChanged);
        	this.groupBoxAttachmentAtom.ResumeLayout(false);
        	((System.ComponentModel.ISupportInitialize)(this.numericUpDown1)).EndInit();
        	this.ResumeLayout(false);
        }
        #endregion
        #endregion

        #region initialization functions

        /// <summary>
        /// Creates the embedded renderer with display preferences for template editing (absolute
        /// stereo labels only, standard bond scaling, leaving groups shown, internal groups hidden,
        /// no sequence view) and an empty placeholder molecule until the Molecule setter adds the
        /// real one. The panel takes groupBox2's place and bounds.
        /// </summary>
        private void AddDrawingPanel()
        {
             DisplayPreferences prefs = new DisplayPreferences();
             prefs.DisplayChiralStereoLabels = CALSARIX.Draw.Renderer.Preferences.StereoLabelsDisplayMode.AbsOnly;
             prefs.StructureScalingMode =
                 CALSARIX.Draw.Renderer.Preferences.StructureScalingMode.ScaleToStdBond;
             prefs.LeavingGroupDisplay = true;
             prefs.DisplayTerminalGroup =
                 CALSARIX.Draw.Renderer.Preferences.InternalTerminalGroupDisplay.LongForm;
             prefs.DisplayInternalLeavingGroup = true;
             prefs.DisplayInternalGroup =
                 CALSARIX.Draw.Renderer.Preferences.InternalGroupDisplayMode.HideAll;
             prefs.ShowSequenceView = false;

             Molecule molecule = new Molecule(Editor);
             this.DrawingPanel = new MoleculeRendererContainer(molecule, prefs);


             // The tool's EditEvent is the only path by which clicks in the renderer reach this
             // dialog.
             AttachmentPointTool attachTool = new AttachmentPointTool(Editor, null);
             attachTool.EditEvent += new EditEventHandler(attachTool_EditEvent);

             this.DrawingPanel.ActionHandler = attachTool;
             this.DrawingPanel.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
             this.DrawingPanel.Location = groupBox2.Location;
             this.DrawingPanel.Size = groupBox2.Size;
             // groupBox2 is removed once its bounds have been copied, so the renderer is not
             // covered by it.
             this.Controls.Remove(groupBox2);
             this.Controls.Add(this.DrawingPanel);
        }
        private void InitColors()
        {
            
        }
        /// <summary>
        /// Moves the top help label from the designer's X (268, beyond the 274-wide client area) to
        /// the attachment group box's X (8), keeping Y at 104, and shows it only in Simple mode,
        /// which is the default at construction.
        /// </summary>
        private void InitTextLocations()
        {
            Point ptScrew = this.labelDescriptionTop.Location;
            Point ptTemp = new Point(this.groupBoxAttachmentAtom.Location.X, ptScrew.Y);
            bool bSimple = (Mode == ModeEnum.Simple);

            this.labelDescriptionTop.Location = ptTemp;
            this.labelDescriptionTop.Visible = bSimple;
        }
        /// <summary>
        /// Must run before any ShowDeleteButton call, because hiding the button moves the other two
        /// from these recorded positions.
        /// </summary>
        private void InitButtonLocations()
        {
            this.ptLocSaveButton = this.SaveButton.Location;
            this.ptLocDeleteButton = this.DeleteButton.Location;
            this.ptLocCancelButton = this.CancelBtn.Location;
            this.ptSizeDeleteButton = this.DeleteButton.Size;
        }

        #endregion
        #region GUI functions


        /// <summary>
        /// Acts only when visibility actually changes. Hiding Delete shifts Save right and Cancel
        /// left by half of Delete's width: with the designer values Save moves from 34 to 66 and
        /// Cancel from 176 to 144, closing the gap. Showing it restores all three recorded
        /// positions.
        /// </summary>
        private void ShowDeleteButton(bool bShow)
        {
            if(this.DeleteButton.Visible != bShow)
            {
                this.DeleteButton.Visible = bShow;
                if(bShow)
                {
                    this.SaveButton.Location = this.ptLocSaveButton;
                    this.DeleteButton.Location = this.ptLocDeleteButton;
                    this.CancelBtn.Location = this.ptLocCancelButton;
                }
                else
                {
                    Point ptButtonSave = this.ptLocSaveButton;
                    Point ptButtonCancel = this.ptLocCancelButton;
                    ptButtonSave.Offset(this.ptSizeDeleteButton.Width / 2, 0);
                    ptButtonCancel.Offset(-this.ptSizeDeleteButton.Width / 2, 0);
                    this.SaveButton.Location = ptButtonSave;
                    this.CancelBtn.Location = ptButtonCancel;
                }
            }
        }
        /// <summary>
        /// Rewrites both help labels for the current mode; this is also how the red warning from
        /// TempChangeDescriptTexts is cleared, and only the Multiple branch resets the label's
        /// colour.
        /// </summary>
        private void UpdateDescriptTexts()
        {
            if (Mode == ModeEnum.Simple)
            {
                if (this.bPresentDeleteBtn)
                {
                    this.labelDescriptionBottom.Text = Bottom_Simple_MSG_a;
                }
                else
                {
                    this.labelDescriptionBottom.Text = Bottom_Simple_MSG_b;
                }
                labelDescriptionBottom.BorderStyle = BorderStyle.Fixed3D;
                this.labelDescriptionTop.Text = Top_Simple_MSG;
                this.labelDescriptionTop.Visible = true;
            }
            else
            {
                labelDescriptionBottom.ForeColor = SystemColors.ControlText;
                labelDescriptionBottom.Text = Bottom_Multiple_MSG;
                labelDescriptionBottom.BorderStyle = BorderStyle.Fixed3D;
                this.labelDescriptionTop.Text = Top_Multiple_MSG;
                this.labelDescriptionTop.Visible = false;
            }
        }

        /// <summary>
        /// Appends the mode to the title given to the constructor, so a title T becomes "T -
        /// Standard" or "T - Enhanced"; called again after every mode switch.
        /// </summary>
        private void UpdateTitle() 
        {
            string strNew;
            string strMod;
            if(this.Mode == ModeEnum.Simple)
            {
                strMod = " - Standard";
            }
            else
            {
                strMod = " - Enhanced";
            }
            strNew = strOrigTitle + strMod;
            this.Text = strNew;
        }

        /// <summary>
        /// numericUpDown1 and label3 sit inside groupBoxAttachmentAtom but are toggled as well.
        /// </summary>
        private void MakeMultipleEditingVisible(bool visible)
        {
            groupBoxAttachmentAtom.Visible = visible;
            numericUpDown1.Visible = visible;
            label3.Visible = visible;
            label2.Visible = visible;
            comboBoxClass.Visible = visible;
        }
        #endregion

        #region Event methods

        /// <summary>
        /// Handles the title-bar close and any close that follows setting DialogResult. Save and
        /// Cancel have already run the close actions by then, so this call returns at once through
        /// bActionOnCloseDone.
        /// </summary>
        private void TemplateEditor_Closing(object sender, CancelEventArgs e)
        {
            if (ActionOnCloseSucceeded(sender, e))
            {
                // focus will jump into original window, so there will be no mode change
                // after dialog closes as it is possible with the method Focus to SelectionTool
                ((System.Windows.Forms.Form)Editor.Integrator).Focus();

                this.Hide();
                // Cleared so the next showing requires a rename only if the caller asks again.
                this.RequestRename = false;
                // A modal close goes on (ShowDialog disposes nothing); under Mono only a close that
                // is not cancelled enables the owner again.
                if (Modal) return;
            }
            // Otherwise Cancel is set, so the form is only hidden and never closed, and the same
            // instance is reused. A failed check leaves it on screen.
            e.Cancel = true;
        }
        #region dialog module edit function
        /// <summary>
        /// Applies a click from the AttachmentPointTool. In Simple mode it only marks the template
        /// changed. In Multiple mode an atom click adds, moves or removes the attachment group of
        /// the selected order, and a bond click from the attachment atom sets or clears that
        /// order's leaving group. Orders are stored as the order plus 64, so order 2 is
        /// LeavingGroupID 66.
        /// </summary>
        private void attachTool_EditEvent(object sender, System.EventArgs e)
        {
            // Any edit first replaces a red warning with the normal help text.
            if (tempMessage == true)
            {
                UpdateDescriptTexts();
                tempMessage = false;
            }
            changed = true;
            if (Mode == ModeEnum.Multiple)
            {
                int attachNum = (int)numericUpDown1.Value;
                Sgroup MultiTempSgroup = molecule.GetMainAbbrevAll();
                Sgroup leavingSgroup = molecule.GetNthLeavingGroup(attachNum); // Just changeing the numeric does not need the updated leaving group here
                // attach group numbers are stored numeric value+64

                if (sender is Atom) // currently the only way to specify Leaving group is by clicking on a bond
                {
                    if (MultiTempSgroup != null)
                    {
                        ArrayList theCol = MultiTempSgroup.GetChildrenOfType(AttachmentPointSgroup.OTYPE);
                        if (theCol != null)
                        {
                            for (int i = theCol.Count - 1; i >= 0; i--)
                            {
                                AttachmentPointSgroup theAttach = (AttachmentPointSgroup)theCol[i];
                                if (theAttach.LeavingGroupID - 64 == attachNum)
                                {
                                    // Clicking another atom moves the attachment: any leaving
                                    // group is dissolved first and its atom returned to the main
                                    // abbreviation, then the clicked atom replaces the old
                                    // attachment atom.
                                    if (theAttach.AttachmentAtom != sender)
                                    {
                                        if (theAttach.Atoms.Count >= 2) // there might be no atom counterpart in the leaving group
                                        {
                                            Atom leavingAtom = theAttach.Atoms[1] as Atom;
                                            Sgroup conLG = leavingAtom.GetLeavingSgroupParent();
                                            if (conLG != null)
                                            {
                                                // clean leaving children
                                                foreach (Atom atom in conLG.Atoms)
                                                {
                                                    MultiTempSgroup.AddChild(atom);
                                                }
                                                conLG.ExpandedFlag = true;
                                                conLG.Destroy();

                                                Bond bondLG = theAttach.AttachmentAtom.GetBondTo(leavingAtom);
                                                if (bondLG != null)
                                                {
                                                    MultiTempSgroup.RemoveChild(bondLG);
                                                }
                                            }

                                            if (!MultiTempSgroup.HasChild(leavingAtom))
                                            {
                                                MultiTempSgroup.AddChild(leavingAtom); // moving into abbreviation children
                                            }

                                            theAttach.RemoveChild(leavingAtom);
                                        }
                                        Atom oldAtom = theAttach.AttachmentAtom;
                                        // The new atom is added before the old one is removed, so
                                        // the group never becomes empty in between.
                                        theAttach.AddChild(sender as Atom);
                                        theAttach.RemoveChild(oldAtom);
                                        RefreshDataLabels();
                                        return;
                                    }
                                    else
                                    {
                                        // Clicking the current attachment atom again removes that
                                        // order: its leaving group is dissolved the same way and
                                        // the attachment group destroyed.
                                        if (theAttach.Atoms.Count >= 2) // there might be no atom counterpart in the leaving group
                                        {
                                            Atom leavingAtom = theAttach.Atoms[1] as Atom;
                                            Sgroup conLG = leavingAtom.GetLeavingSgroupParent();
                                            if (conLG != null)
                                            {
                                                // clean leaving children
                                                foreach (Atom atom in conLG.Atoms)
                                                {
                                                    MultiTempSgroup.AddChild(atom);
                                                }
                                                conLG.ExpandedFlag = true;
                                                conLG.Destroy();

                                                Bond bondLG = theAttach.AttachmentAtom.GetBondTo(leavingAtom);
                                                if (bondLG != null)
                                                {
                                                    MultiTempSgroup.RemoveChild(bondLG);
                                                }
                                            }
                                        }

                                        theAttach.Destroy();
                                        RefreshDataLabels();
                                        return;
                                    }
                                }
                            }
                        }

                        // No group has this order yet: a new attachment group is added to both the
                        // molecule and the main abbreviation, with ID order+64 and the polarity
                        // currently shown in the direction combo.
                        AttachmentPointSgroup newAttach = new AttachmentPointSgroup();
                        molecule.AddChild(newAttach);
                        MultiTempSgroup.AddChild(newAttach);
                        newAttach.AddChild(sender as Atom);
                        newAttach.LeavingGroupID = attachNum + 64;
                        AttachmentPointSgroup.LeavingGroupPolarityEnum newPolarity = ComboString2LeavingGroupPolarity(comboBxDirection.Text);
                        newAttach.SetLeavingGroupPolarityString(AttachmentPointSgroup.LeavingGroupPolarity2String(newPolarity));

                        RefreshDataLabels();
                        return;
                    }
                    else
                    {
                        // Without a main abbreviation, one is created first around all atoms of
                        // the molecule, then the attachment group is added as above.
                        Sgroup newSgroup = CreateNewAbbrev(molecule);
                        AttachmentPointSgroup attach = new AttachmentPointSgroup();
                        molecule.AddChild(attach);
                        newSgroup.AddChild(attach);
                        attach.AddChild(sender as Atom);
                        attach.LeavingGroupID = (ushort)(attachNum + 64);
                        AttachmentPointSgroup.LeavingGroupPolarityEnum polarity = ComboString2LeavingGroupPolarity(comboBxDirection.Text);
                        attach.SetLeavingGroupPolarityString(AttachmentPointSgroup.LeavingGroupPolarity2String(polarity));

                        RefreshDataLabels();
                        return;
                    }
                }
                else if (sender is Bond)
                {
                    // The attachment end of the bond is the atom flagged for the selected order;
                    // if neither end is flagged, atom 1 is taken. The other end becomes the
                    // leaving atom. Bond clicks do nothing until an attachment group exists.
                    Bond bond = sender as Bond;
                    Atom attAtom = (bond.GetAtom(0).AttachmentPoint ? bond.GetAtom(0) : bond.GetAtom(1));
                    Atom leavingAtom = bond.GetOtherAtom(attAtom);

                    if (MultiTempSgroup != null)
                    {
                        ArrayList theCol = MultiTempSgroup.GetChildrenOfType(AttachmentPointSgroup.OTYPE);
                        if (theCol != null)
                        {
                            foreach (AttachmentPointSgroup theAttach in theCol)
                            {
                                if (theAttach.LeavingGroupID - 64 == attachNum)
                                {
                                    // An existing leaving atom is always taken out first, its
                                    // leaving-group abbreviation dissolved and the direction combo
                                    // reset to none. Clicking the bond to the same leaving atom
                                    // therefore clears the leaving group, and a different bond
                                    // replaces it.
                                    if (theAttach.AtomCount >= 2) // there might be no atom counterpart in the leaving group
                                    {
                                        Atom oldLeavingAtom = theAttach.Atoms[1] as Atom;
                                        theAttach.RemoveChild(oldLeavingAtom); // move the existing atom out of the leaving group

                                        Bond oldBond = oldLeavingAtom.GetBondTo(theAttach.AttachmentAtom);
                                        if (oldBond != null)
                                        {
                                            MultiTempSgroup.RemoveChild(oldBond); // Remove the bond between old atom connected to the Attachment group
                                        }

                                        Sgroup oldLGsgroup = oldLeavingAtom.GetLeavingSgroupParent();
                                        if (oldLGsgroup != null)
                                        {
                                            foreach (Atom atom in oldLGsgroup.Atoms)
                                            {
                                                MultiTempSgroup.AddChild(atom); // move the old leaving group atoms back into the abbreviation
                                            }
                                            oldLGsgroup.ExpandedFlag = true;
                                            // Setting SelectedIndex fires the direction handler,
                                            // which writes the none polarity to the selected
                                            // order's group.
                                            comboBxDirection.SelectedIndex = LeavingGroupPolarity2ComboIndex(AttachmentPointSgroup.LeavingGroupPolarityEnum.None);
                                            oldLGsgroup.Destroy();
                                        }

                                        if (oldLeavingAtom != leavingAtom)
                                        {
                                            // The new leaving atom joins the attachment group as
                                            // its second atom, and the atoms on its side of the
                                            // bond form a new leaving-group abbreviation that is
                                            // taken out of the main one.
                                            theAttach.AddChild(leavingAtom);
                                            // add leaving group to LGsgroup
                                            Sgroup LGsgroup = CreateNewLeavingGroup(bond, leavingAtom, textBxLeavingGroupName.Text); // the leaving atom will be removed too
                                            if (LGsgroup != null)
                                            {
                                                foreach (Atom atom in LGsgroup.Atoms)
                                                {
                                                    MultiTempSgroup.RemoveChild(atom);
                                                }
                                            }
                                            Bond newBondToAttach = leavingAtom.GetBondTo(theAttach.AttachmentAtom);
                                            if (newBondToAttach != null)
                                            {
                                                MultiTempSgroup.AddChild(newBondToAttach);
                                            }
                                        }
                                    }
                                    else
                                    {
                                        // Same as above for a group that has no leaving atom yet.
                                        theAttach.AddChild(leavingAtom);
                                        // add leaving group to LGsgroup
                                        Sgroup LGsgroup = CreateNewLeavingGroup(bond, leavingAtom, textBxLeavingGroupName.Text); // the leaving atom will be removed too
                                        if (LGsgroup != null)
                                        {
                                            foreach (Atom atom in LGsgroup.Atoms)
                                            {
                                                MultiTempSgroup.RemoveChild(atom);
                                            }
                                        }
                                        Bond newBondToAttach = leavingAtom.GetBondTo(theAttach.AttachmentAtom);

                                        if (newBondToAttach != null)
                                        {
                                            MultiTempSgroup.AddChild(newBondToAttach);
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            } // end multi
        }
        #endregion

        /// <summary>
        /// Wraps every atom of the molecule in a new expanded "SUP" abbreviation named from the
        /// name field, records it in newAbbrev so it can be discarded if unused, and marks it for
        /// contraction on close. The class is copied only for a selected index above 0, so with AA
        /// (index 0) or no selection it is left unset here.
        /// </summary>
        private Sgroup CreateNewAbbrev(Molecule mol)
        {
            Sgroup newSgroup = new Sgroup();
            mol.AddChild(newSgroup);
            newSgroup.Type = "SUP";              // multiple attachment templates need to be in the abbreviation and the type must be SUP
            newSgroup.ExpandedFlag = true;
            newSgroup.Text = nameField.Text;
            mol.SuperatomName = nameField.Text;
            if (this.comboBoxClass.SelectedIndex > 0)
            {
                newSgroup.SuperatomClass = comboBoxClass.Text;
            }

            foreach (Atom atom in mol.Atoms)
            {
                newSgroup.AddChild(atom);
            }
            newAbbrev = newSgroup;
            temporaryExpand = true;
            return newSgroup;
        }

        /// <summary>
        /// Collects the atoms on the leaving atom's side of the bond and puts them, with the bond,
        /// in a contracted "SUP" abbreviation of class "LGRP" labelled with the given text. Returns
        /// null when no atoms are found, and callers then skip removing atoms from the main
        /// abbreviation.
        /// </summary>
        private Sgroup CreateNewLeavingGroup(Bond conBond, Atom leavingAtom, string LGText)
        {
            ArrayList leavingGroup = conBond.GetConnectedPartOfAtoms(leavingAtom);

            if ((leavingGroup != null) && (leavingGroup.Count > 0))
            {
                Sgroup LGsgroup = new Sgroup();
                molecule.AddChild(LGsgroup);
                LGsgroup.Type = "SUP"; // Must be in the abbreviation 
                LGsgroup.SuperatomClass = "LGRP"; // must be LGRP to make a leaving group
                LGsgroup.ExpandedFlag = false;

                foreach (Atom atom in leavingGroup)
                {
                    LGsgroup.AddChild(atom);
                }
                LGsgroup.AddChild(conBond);
                LGsgroup.Text = LGText;
                return LGsgroup;
            }
            return null;
        }
        /// <summary>
        /// Moves the first flagged atom to the front of the molecule's atom list and the first
        /// flagged bond to the front of its bond list, doing nothing when the flagged item is
        /// already first or none is flagged. With atoms A, B, C and C flagged, A is replaced by a
        /// temporary atom T, C by A, then T by C, so C ends where A was and A where C was. Each
        /// swap is wrapped in an undo reset-cache block when the molecule is undoable.
        /// </summary>
        static public Molecule MakeAttachmentPointFirst(Molecule molecule, EditorModule Editor)
        {
            ArrayList atoms = molecule.GetChildrenOfType(Atom.OTYPE);
            if (atoms != null)
            {
                for (int i = 0; i < atoms.Count; i++)
                {
                    Atom atom = (Atom)atoms[i];
                    if ((atom != null) && (atom.AttachmentPoint == true))
                    {
                        Atom firstAtom = (Atom)atoms[0];
                        // if atom and first atom is the same then do nothing
                        if (firstAtom == atom)
                        {
                            break;
                        }

                        Atom transAtom = new Atom(Editor);

                        DrawUndoManager2 undo;
                        if (molecule.Undoable)
                        {
                            undo = Editor.UndoManager;
                            if (undo != null)
                            {
                                undo.BeginResetCacheBlock(molecule);
                            }
                        }

                        molecule.ReplaceChild(firstAtom, transAtom);
                        molecule.ReplaceChild(atom, firstAtom);
                        molecule.ReplaceChild(transAtom, atom);

                        if (molecule.Undoable)
                        {
                            DrawUndoManager2 UndoM = Editor.UndoManager;
                            if (UndoM !=  null)
                            {
                                UndoM.EndResetCacheBlock(molecule);
                            }
                        }
                        break;
                    }
                }
            }
            ArrayList bonds = molecule.GetChildrenOfType(Bond.OTYPE);
            if (bonds != null)
            {
                for (int i = 0; i < bonds.Count; i++)
                {
                    Bond bond = (Bond)bonds[i];
                    if ((bond != null) && (bond.AttachmentPoint == true))
                    {
                        Bond firstBond = (Bond)bonds[0];
                        // if bond and first bond is the same then do nothing
                        if (firstBond == bond)
                        {
                            break;
                        }

                        Bond transBond = new Bond();

                        DrawUndoManager2 undo;
                        if (molecule.Undoable)
                        {
                            undo = Editor.UndoManager;
                            if (undo != null)
                            {
                                undo.BeginResetCacheBlock(molecule);
                            }
                        }

                        molecule.ReplaceChild(firstBond, transBond);
                        molecule.ReplaceChild(bond, firstBond);
                        molecule.ReplaceChild(transBond, bond);

                        if (molecule.Undoable)
                        {
                            DrawUndoManager2 UndoM = Editor.UndoManager;
                            if (UndoM != null)
                            {
                                UndoM.EndResetCacheBlock(molecule);
                            }
                        }
                        break;
                    }
                }
            }
            return molecule;
        }

        /// <summary>
        /// Clears only the first flagged atom and the first flagged bond, which is enough for the
        /// Simple-mode form of one attachment point.
        /// </summary>
        static public void RemoveAttachmentPoints(Molecule mtm)
        {
            // ATTACH ATOM
            ArrayList atoms = mtm.GetChildrenOfType(Atom.OTYPE);
            if (atoms != null)
            {
                for (int i = 0; i < atoms.Count; i++)
                {
                    Atom atom = (Atom)atoms[i];
                    if ((atom != null) && (atom.AttachmentPoint == true))
                    {
                        atom.AttachmentPoint = false;
                        break;
                    }
                }
            }
            // ATTACH BOND
            ArrayList bonds = mtm.GetChildrenOfType(Bond.OTYPE);
            if (bonds != null)
            {
                for (int i = 0; i < bonds.Count; i++)
                {
                    Bond bond = (Bond)bonds[i];
                    if ((bond != null) && (bond.AttachmentPoint == true))
                    {
                        bond.AttachmentPoint = false;
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Raised after a Save or OK close that changed the attachment points or the name; the
        /// dialog itself is passed as sender, whatever sender the caller gave.
        /// </summary>
        public event EditEventHandler Edit;
        protected virtual void OnEdit(object sender, System.EventArgs e)
        {
            if (Edit != null)
            {
                Edit(this, e);
            }
        }

        /// <summary>
        /// Raised for a changed template on a Save close, again with the dialog as sender.
        /// </summary>
        public event System.EventHandler Save;
        protected virtual void OnSave(object sender, System.EventArgs e)
        {
            if (Save != null)
            {
                Save(this, e);
            }
        }

        /// <summary>
        /// Raised by the Delete button; a handler can set Cancel to keep the dialog open.
        /// </summary>
        public event System.ComponentModel.CancelEventHandler Delete;
        protected virtual void OnDelete(object sender, CancelEventArgs e)
        {
            if (Delete != null)
            {
                Delete(this, e);
            }
        }
        #endregion
        #region Actions
        /// <summary>
        /// Only an empty name is refused, so a name of spaces passes; focus goes back to the name
        /// field on failure.
        /// </summary>
        private bool NameValidityTestPassed()
        {
            bool bOK = true;
            if (nameField.Text.Length <= 0)
            {
                MessageBox.Show(this, TemplateEditor.BlankName1_MSG, TemplateEditor.BlankName1_Title);
                nameField.Focus();
                bOK = false;
            }
            return bOK;
        }
        /// <summary>
        /// Checked only for sequence templates with a current folder: another template in that
        /// folder with the same name blocks the close, but finding this very molecule does not.
        /// </summary>
        private bool DuplicityTestPassed()
        {
            if ((this.IsSequence) && (CurrentFolder != null))
            {
                Molecule sameMol = Editor.TemplateStore.FindTemplateInToolbar(nameField.Text, CurrentFolder.Name, true, false);
                if((sameMol != null) && (molecule != sameMol))
                {
                    MessageBox.Show((System.Windows.Forms.Form)Editor.Integrator, 
                        TemplateEditor.TheSameName_MSG,
                        "Rename Template", 
                        MessageBoxButtons.OK, 
                        MessageBoxIcon.Warning);
                    nameField.Focus();
                    return false;
                }

    		}
            return true;
        }

        /// <summary>
        /// Applies when a rename was requested and the user tries to cancel; the message names the
        /// old name, or reports a blank name when the old name is empty, and the close is refused.
        /// </summary>
        private bool RequiredRenameTestPassed()
        {
            bool bOK = true;
            // required rename yes==mol is sequence && cancel was clicked
            if ((this.RequestRename== true) && (this.MyResult == MyDialogResult.DR_Cancel))
            {
                if (mol_copy.GetGuiName().Length > 0)
                {
                    string strMsg = String.Format(TemplateEditor.TheSameName_MSG2, mol_copy.GetGuiName());
                    MessageBox.Show((System.Windows.Forms.Form)Editor.Integrator,
                        strMsg,
                        "Rename Template",
                        MessageBoxButtons.OK,
                        MessageBoxIcon.Warning);
                }
                else
                {
                    MessageBox.Show(this,
                       TemplateEditor.BlankName1_MSG,
                       TemplateEditor.BlankName1_Title);
                }
                nameField.Focus();
                bOK = false;
            }
            return bOK;
        }
        /// <summary>
        /// Runs the close actions once per showing. On success it records the resulting name,
        /// contracts a temporarily expanded abbreviation, drops an unused new abbreviation and the
        /// order labels, then applies the result. Closing with the X and no rename request:
        /// DR_Unknown becomes DR_Cancel, the rename test passes, resultingName is the old name and
        /// molecule is set back to mol_copy. On failure the result goes back to DR_Unknown so a
        /// later attempt is evaluated again.
        /// </summary>
        private bool ActionOnCloseSucceeded(object sender, System.EventArgs e)
        {
            bool bActionCompleted = false;
            if (bActionOnCloseDone)
            {
                bActionCompleted = true;
            }
            else
            {
                bool bDuplicityTestPassed = true; // default is no need for test since user could cancel 
                // the rename dialog action otherwise
                bool bRequiredRenameTestPassed = true; // default is no rename so no preblems with blank...

                bool bAdvanced = this.checkBxAdvanced.Checked;
                // The old name comes from the snapshot, so edits to the molecule's name made
                // through the name field do not affect it.
                string strOldName = mol_copy.GetGuiName();
                if (MyResult == MyDialogResult.DR_Unknown)
                {
                    _myResult = MyDialogResult.DR_Cancel; // Simulate CANCEL press (user hit x button)
                }
                // The duplicate-name test runs only for Save and OK; Cancel runs the rename test
                // instead and Delete runs neither.
                if ((MyResult != MyDialogResult.DR_Cancel) && (MyResult != MyDialogResult.DR_Delete))
                {
                    bDuplicityTestPassed = this.DuplicityTestPassed();
                }
                else if (MyResult == MyDialogResult.DR_Cancel)
                {
                    bDuplicityTestPassed = true; // this does not test for cancel so set it to true (no need to test for rename)
                    bRequiredRenameTestPassed = this.RequiredRenameTestPassed();
                }
                if (bDuplicityTestPassed && bRequiredRenameTestPassed)
                {
                    bActionCompleted = bActionOnCloseDone = true;
                    if ((MyResult != MyDialogResult.DR_Cancel) && (MyResult != MyDialogResult.DR_Delete))
                    {
                        resultingName = nameField.Text;
                        // A disabled name field, as for sequence templates, never reports a name
                        // change.
                        bNameChanged = ((strOldName != resultingName) && nameField.Enabled);
                    }
                    else
                    {
                        resultingName = strOldName;
                    }
                    // Contracts only if the abbreviation is still expanded, and clears the flag so
                    // it is done once.
                    if (temporaryExpand)
                    {
                        Sgroup mainAbbrev = molecule.GetMainAbbrevAll();
                        if ((mainAbbrev != null) && (mainAbbrev.ExpandedFlag))
                        {
                            temporaryExpand = false;
                            mainAbbrev.RepositionStructureOnExpandContract(false, Editor.Renderer.Preferences.LabelHeight);
                            mainAbbrev.ExpandedFlag = false;
                        }
                    }
                    // Must run after the contraction check and before the result is applied, so an
                    // abbreviation with no attachment groups is not saved.
                    RemoveInvalidAbbreviation();
                    RemoveDataLabels(molecule);

                    switch (MyResult)
                    {
                        case MyDialogResult.DR_OK:
                            {
                                if (changed || bNameChanged)
                                {
                                    if (changed)
                                    {
                                        // Reorders only when the attachment points changed; a pure
                                        // rename skips it.
                                        MakeAttachmentPointFirst(molecule, this.Editor);
                                    }
                                    if (bNameChanged)
                                    {
                                        molecule.SetGuiName(resultingName);
                                    }
                                    OnEdit(sender, e);
                                }
                            }
                            break;
                        case MyDialogResult.DR_Cancel:
                            {
                                // Cancel swaps only the field back to the snapshot; callers must
                                // read Molecule afterwards to get it.
                                molecule = mol_copy;
                            }
                            break;
                        case MyDialogResult.DR_Save:
                            {
                                if (changed || bNameChanged)
                                {
                                    if (changed)
                                    {
                                        MakeAttachmentPointFirst(molecule, this.Editor);
                                    }
                                    if (bNameChanged)
                                    {
                                        molecule.SetGuiName(resultingName);
                                    }
                                    OnSave(sender, e);
                                }
                            }
                            break;
                    }
                }
                else
                {
                    this._myResult = MyDialogResult.DR_Unknown;
                }
            }
            return bActionCompleted;
        }

        /// <summary>
        /// Marks the result as Cancel and runs the close actions; if they fail, for example when a
        /// rename is required, the dialog stays open and the result goes back to DR_Unknown.
        /// </summary>
        private void CancelButton_Click(object sender, System.EventArgs e)
        {
            this._myResult = MyDialogResult.DR_Cancel;
            if (!ActionOnCloseSucceeded(sender, e))
                return;

            // focus will jump into original window, so there will be no mode change
            // after dialog closes as it is possible with the method Focus to SelectionTool
            ((System.Windows.Forms.Form)Editor.Integrator).Focus();

            this.DialogResult = DialogResult.Cancel; // ends ShowDialog; under Mono, Hide() alone leaves the owner disabled
            this.Hide();
        }

        /// <summary>
        /// Leaves the decision to the Delete subscribers; if none sets Cancel, the name is cleared
        /// and the dialog hidden, otherwise the result goes back to DR_Unknown and the dialog stays
        /// open.
        /// </summary>
        private void DeleteButton_Click(object sender, System.EventArgs e)
        {
            this._myResult = MyDialogResult.DR_Delete;
            CancelEventArgs evArg = new CancelEventArgs();
            OnDelete(sender, evArg);
            if (!evArg.Cancel)
            {
                this.resultingName = string.Empty;

                // focus will jump into original window, so there will be no mode change
                // after dialog closes as it is possible with the method Focus to SelectionTool
                ((System.Windows.Forms.Form)Editor.Integrator).Focus();


                this.DialogResult = DialogResult.Cancel; // ends ShowDialog; under Mono, Hide() alone leaves the owner disabled
                this.Hide();
            }
            else
            {
                this._myResult = MyDialogResult.DR_Unknown;
            }
        }

        private void SaveButton_Click(object sender, System.EventArgs e)
        {
            // The blank-name check comes before the result is set, so a failure leaves the result
            // at DR_Unknown.
            if (!NameValidityTestPassed())
                return;

            this._myResult = MyDialogResult.DR_Save;
            if (!ActionOnCloseSucceeded(sender, e))
                return;

            // focus will jump into original window, so there will be no mode change
            // after dialog closes as it is possible with the method Focus to SelectionTool
            ((System.Windows.Forms.Form)Editor.Integrator).Focus();
            this.DialogResult = DialogResult.Cancel; // ends ShowDialog; under Mono, Hide() alone leaves the owner disabled
            this.Hide();
        }

        /// <summary>
        /// Switches the selected order: flags are cleared and set for the new order's atom and
        /// bond, and the leaving-group box and direction combo are reloaded. Errors are logged so
        /// the redraw below still runs.
        /// </summary>
        private void numericUpDown1_ValueChanged(object sender, System.EventArgs e)
        {
            try
            {
                int attachNum = (int)numericUpDown1.Value;
                molecule.RemoveAttachmentPoints();
                SetAttachmentPointInAbbrev(molecule, attachNum);
                UpdateLeavingGroupBox(attachNum);
            }
            catch (Exception exception)
            {
                Utils.Log.Error(exception);
			}

            MoleculeRenderer mr = DrawingPanel.RendererCanvas as MoleculeRenderer;
            mr.AddMolecule(molecule, true);
            DrawingPanel.Invalidate();
            DrawingPanel.RendererCanvas.Refresh();
            mr.Refresh();
        }

        /// <summary>
        /// Converts between modes. Turning it on without a main abbreviation asks for confirmation,
        /// destroys every "SUP" abbreviation (expanding each first), redraws, and wraps all atoms
        /// in a new abbreviation; the current order is then flagged. Turning it off asks for
        /// confirmation when attachment groups exist, removes them, and restores the Simple flags
        /// and the molecule name.
        /// </summary>
        private void checkBxAdvanced_CheckedChanged(object sender, System.EventArgs e)
        {
            if (this.tempMessage==true)
            {
                UpdateDescriptTexts();
                tempMessage = false;
            }
            if (checkBxAdvanced.Checked && (Mode != ModeEnum.Multiple))
            {
                try
                {
                    if (molecule.GetMainAbbrevAll() == null)
                    {
                        if (MessageBox.Show((System.Windows.Forms.Form)Editor.Integrator, 
                            "Abbreviations will be removed and Attachment point information will be added to the structure.. Do you want to proceed?", 
                            "Template Editor", MessageBoxButtons.OKCancel, MessageBoxIcon.Warning) == DialogResult.Cancel)
                            return;
                        ArrayList abbrevs = molecule.GetChildrenOfType(Sgroup.OTYPE);
                        bool bChanged = false;
                        if (abbrevs != null)
                        {
                            if (abbrevs.Count > 0)
                            {
                                // The index is rechecked on each pass because Destroy may shrink
                                // the list being walked.
                                for (int index = abbrevs.Count - 1; index >= 0; index--)
                                {
                                    if (index < abbrevs.Count)
                                    {
                                        Sgroup abbrev = abbrevs[index] as Sgroup;
                                        if (abbrev.Type == "SUP")
                                        {
                                            if (!abbrev.ExpandedFlag)
                                                abbrev.ExpandedFlag = true;
                                            
                                            abbrev.Destroy();
                                            bChanged = true;
                                        } 
                                    }
                                }
                            }
                        }
                        if (bChanged)
                        {
                            // Redraw molecule with ExpandedFlag = true
                            MoleculeRenderer mr = DrawingPanel.RendererCanvas as MoleculeRenderer;
                            mr.Clear();
                            mr.AddMolecule(molecule);
                            DrawingPanel.Invalidate();
                            mr.UpdateContents();
                        }

                        // Runs even when nothing was destroyed, so Multiple mode always has a main
                        // abbreviation to hold attachment groups.
                        CreateNewAbbrev(molecule);
                    }

                    int attachNum = (int)numericUpDown1.Value;

                    this.Mode = ModeEnum.Multiple;
                    if (DrawingPanel.ActionHandler is AttachmentPointTool)
                    {
                        ((AttachmentPointTool)DrawingPanel.ActionHandler).Mode = AttachmentPointTool.ModeEnum.Multiple;
                    }
                        
                    MakeMultipleEditingVisible(true);
                    molecule.RemoveAttachmentPoints();
                    SetAttachmentPointInAbbrev(molecule, attachNum);
                    UpdateLeavingGroupBox(attachNum);
                }
                catch (Exception exception)
                {
                    Utils.Log.Error(exception);
				}
            }
            else if (!checkBxAdvanced.Checked && (Mode != ModeEnum.Simple))
            {
                if (molecule.GetMainAbbrev() != null)
                {
                    if (MessageBox.Show((System.Windows.Forms.Form)Editor.Integrator, 
                        "You may lose attachment point information. Do you want to proceed?", 
                        "Template Editor", MessageBoxButtons.OKCancel, MessageBoxIcon.Warning) == DialogResult.Cancel)
                        return;
                    // The unused new abbreviation is removed first, then the attachment-point
                    // abbreviations.
                    RemoveInvalidAbbreviation();
                    molecule.RemoveAttachmentPointAbbreviations();
                }
                this.Mode = ModeEnum.Simple;
                if (DrawingPanel.ActionHandler is AttachmentPointTool)
                {
                    ((AttachmentPointTool)DrawingPanel.ActionHandler).Mode = AttachmentPointTool.ModeEnum.Simple;
                }
                    
                MakeMultipleEditingVisible(false);
                molecule.SetAttachmentPoints();
                if(nameField.Enabled == true)
                {
                    molecule.Name = nameField.Text;
                }
                RemoveDataLabels(molecule);
            }
            // The shared tail runs whenever the handler fires, including when neither branch
            // applied, so the template is marked changed and redrawn.
            changed = true;
            UpdateDescriptTexts();
            UpdateTitle();
            molecule.redrawAll = true;
            MoleculeRenderer ren = DrawingPanel.RendererCanvas as MoleculeRenderer;
            ren.AddMolecule(molecule);
            DrawingPanel.Invalidate();
        }

        private void textBxLeavingGroupName_TextChanged(object sender, System.EventArgs e)
        {
            if (this.tempMessage==true)
            {
                UpdateDescriptTexts();
                tempMessage = false;
            }
            // Renames the selected order's leaving group as the user types; an empty box names it
            // "LG" plus the order, so clearing the box for order 3 gives "LG3". Nothing happens
            // when that order has no leaving group.
            int attachNum = (int)numericUpDown1.Value;
            Sgroup sGroup = molecule.GetNthLeavingGroup(attachNum);
            if (sGroup != null)
            {
                string text = textBxLeavingGroupName.Text;
                if (text.Length == 0)
                {
                    text = GenerateLGname(attachNum);
                }
                sGroup.Text = text;
                molecule.redrawAll = true;
                ((MoleculeRenderer)DrawingPanel.RendererCanvas).AddMolecule(molecule);
                DrawingPanel.Invalidate();
            }
        }

        // leaving group polarity change event
        private void comboBox2_SelectedIndexChanged(object sender, System.EventArgs e)
        {
            // Handles a change of the direction combo. The first letter of the text is stored as
            // the polarity of the selected order's group: "none" gives "n", "left" "l", "right"
            // "r", and "cross" is stored as "x"; empty text stores a space. Left and right may
            // each belong to one order only: choosing left for order 2 while order 1 is left
            // forces order 1 to "x" and shows the red warning for order 1.
            if (this.tempMessage==true)
            {
                UpdateDescriptTexts();
                tempMessage = false;
            }
            int attachNum = (int)numericUpDown1.Value;
            AttachmentPointSgroup metaAttachSgroup = molecule.GetNthAttachSgroup(attachNum);
            if (metaAttachSgroup != null)
            {
                string direction = comboBxDirection.Text;
                string strTemp = " ";
                if ((direction != null) && (direction.Length > 0))
                {
                    strTemp = direction[0].ToString();
                    if (strTemp == "c")
                    {
                        strTemp = "x";	// cross to x
                    }
                }
                metaAttachSgroup.SetLeavingGroupPolarityString(strTemp);
                if ((strTemp == "l") || (strTemp == "r"))	// need to remove other attach groups with the same polarity
                {
                    Sgroup theAbbrev = molecule.GetMainAbbrev();
                    if (theAbbrev != null)
                    {
                        ArrayList theGroups = theAbbrev.GetChildrenOfType(AttachmentPointSgroup.OTYPE);
                        if (theGroups != null)
                        {
                            foreach (AttachmentPointSgroup attachSgroup in theGroups)
                            {
                                if ((attachSgroup != metaAttachSgroup) && attachSgroup.GetLeavingGroupPolarityString().Equals(strTemp))
                                {
                                    attachSgroup.SetLeavingGroupPolarityString("x");
                                    TempChangeDescriptTexts(direction, attachSgroup.LeavingGroupID-64);
                                }
                            }
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Shows the warning in red and sets tempMessage so the next edit restores the normal text.
        /// </summary>
        private void TempChangeDescriptTexts(string direction, int groupNum)
        {
            labelDescriptionBottom.ForeColor = Color.FromKnownColor(KnownColor.Red);
            labelDescriptionBottom.Text = string.Format(TemplateEditor.Bottom_Temporary_MSG, groupNum.ToString(), direction);
            tempMessage = true;
        }
        // abbrev class change event

        private void comboBox1_SelectedIndexChanged(object sender, System.EventArgs e)
        {
            // Copies the chosen class onto the main abbreviation in Multiple mode only; choosing
            // "None" stores that literal text as the class.
            if (this.tempMessage==true)
            {
                UpdateDescriptTexts();
                tempMessage = false;
            }
            string strClass = comboBoxClass.Text;
            Sgroup atSgroup = molecule.GetMainAbbrevAll();
            if ((atSgroup != null) && (Mode == ModeEnum.Multiple))
            {
                atSgroup.SuperatomClass = strClass;
            }
        }

        // Template name text changed event handler
        private void nameField_TextChanged(object sender, System.EventArgs e)
        {
            // Writes the typed name into the template, except for sequence templates or when
            // FromAbbreviationFullName is set. In Multiple mode it becomes the abbreviation's text
            // and the molecule's superatom name, otherwise the molecule's Name; an emptied field
            // changes nothing.
            if (tempMessage == true)
            {
                UpdateDescriptTexts();
                tempMessage = false;
            }
            if((!this.IsSequence) && (!this.FromAbbreviationFullName))
            {
                string name = nameField.Text;

                if (name.Length > 0)
                {
                    Sgroup atSgroup = molecule.GetMainAbbrevAll();
                    if ((atSgroup != null) && (Mode == ModeEnum.Multiple))
                    {
                        atSgroup.Text = name;
                        molecule.SuperatomName = name;
                        molecule.redrawAll = true;
                        ((MoleculeRenderer)DrawingPanel.RendererCanvas).AddMolecule(molecule);
                        DrawingPanel.Invalidate();
                    }
                    else
                    {
                        molecule.Name = name;
                    }
                }
            }
        }
        #endregion

        #region private methods
        /// <summary>
        /// Flags the attachment atom of every group with the given order, and the bond to its
        /// leaving atom when the group has one, then refreshes the order labels. It sets flags but
        /// never clears them, so callers clear the molecule's attachment points first.
        /// </summary>
        public static void SetAttachmentPointInAbbrev(Molecule mol, int attachNum) // Tag AtomID -> attachNum
        {
            Sgroup attachGroup = mol.GetMainAbbrev();
            if (attachGroup != null)
            {
                ArrayList attachSgroups = attachGroup.GetChildrenOfType(AttachmentPointSgroup.OTYPE);
                if (attachSgroups != null)
                {
                    RefreshDataLabels(mol);
                    foreach (AttachmentPointSgroup attachSgroup in attachSgroups)
                    {
                        Atom atom = attachSgroup.AttachmentAtom;
                        if (attachSgroup.LeavingGroupID - 64 == attachNum)
                        {
                            atom.AttachmentPoint = true;
                            if (attachSgroup.AtomCount >= 2)
                            {
                                Atom otherAtom = (Atom)attachSgroup.Atoms[1];
                                Bond bond = atom.GetBondTo(otherAtom);
                                if (bond != null)
                                {
                                    bond.AttachmentPoint = true;
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Removes the "AttachmentInfo" label from every atom, whether or not it carries one.
        /// </summary>
        internal static void RemoveDataLabels(Molecule theMol)
        {
            ArrayList myAtoms = theMol.Atoms;
            if (myAtoms != null)
            {
                foreach (object myAtom in myAtoms)
                {
                    ((Atom)myAtom).RemoveDataLabel("AttachmentInfo");
                }
            }
        }

        private void RefreshDataLabels()
        {
            if (molecule != null)
            {
                RefreshDataLabels(molecule);
            }
        }
        /// <summary>
        /// Labels each attachment atom with its orders, sorted and joined by commas. An atom
        /// holding orders 3 and 1 shows "1,3", or "&lt;LG&gt;,&lt;SC1&gt;" when showAsString is
        /// true. With showAsString an order outside 1..6 adds only its comma, and atoms inside a
        /// contracted abbreviation get no label.
        /// </summary>
        internal static void RefreshDataLabels(Molecule theMol, bool showAsString = false)
        {
            // Existing labels are removed first, so atoms whose attachment was moved or deleted
            // lose theirs.
            RemoveDataLabels(theMol);

            Sgroup attachGroup = theMol.GetMainAbbrev();
            if (attachGroup != null)
            {
                ArrayList attachSgroups = attachGroup.GetChildrenOfType(AttachmentPointSgroup.OTYPE);
                if (attachSgroups != null)
                {
                    HybridDictionary hDict = new HybridDictionary();
                    foreach (AttachmentPointSgroup attachSgroup in attachSgroups)
                    {
                        int groupNum = attachSgroup.LeavingGroupID - 64;
                        if (attachSgroup.AttachmentAtom != null)
                        {
                            ArrayList values = null;
                            if (hDict.Contains(attachSgroup.AttachmentAtom))
                            {
                                values = hDict[attachSgroup.AttachmentAtom] as ArrayList;
                            }
                            else
                            {
                                values = new ArrayList();
                            }
                            values.Add(groupNum);
                            hDict[attachSgroup.AttachmentAtom] = values;
                        }
                    }
                    if (hDict.Count > 0)
                    {
                        foreach (object myAtom in hDict.Keys)
                        {
                            ArrayList values = hDict[myAtom] as ArrayList;
                            if ((values != null) && (values.Count > 0))
                            {
                                if (values.Count > 1)
                                    values.Sort();
                                string labelText = "";
                                foreach (int groupNum in values)
                                {
                                    if (labelText.Length > 0)
                                    {
                                        labelText += ",";
                                    }
                                    if (!showAsString)
                                        labelText += groupNum.ToString();
                                    else
                                    {
                                        switch (groupNum)
                                        {
                                            case 1:
                                                {
                                                    labelText += "<LG>";
                                                }
                                                break;
                                            case 2:
                                                {
                                                    labelText += "<RG>";
                                                }
                                                break;
                                            case 3:
                                                {
                                                    labelText += "<SC1>";
                                                }
                                                break;
                                            case 4:
                                                {
                                                    labelText += "<SC2>";
                                                }
                                                break;
                                            case 5:
                                                {
                                                    labelText += "<SC3>";
                                                }
                                                break;
                                            case 6:
                                                {
                                                    labelText += "<SC4>";
                                                }
                                                break;
                                        }
                                    }
                                }
                                if (!Sgroup.ObjectInContractedAbbrev(myAtom as Node))
                                {
                                    ((Atom)myAtom).AttachDataLabel(labelText, "AttachmentInfo");
                                }
                            }
                        }
                    }
                }
            }

        }

        /// <summary>
        /// Destroys the abbreviation made by CreateNewAbbrev when it holds no attachment groups and
        /// clears temporaryExpand, since nothing is left to contract.
        /// </summary>
        private void RemoveInvalidAbbreviation()
        {
            if (newAbbrev != null)
            {
                ArrayList theGroups = newAbbrev.GetChildrenOfType(AttachmentPointSgroup.OTYPE);
                if ((theGroups == null) || (theGroups.Count <= 0))
                {
                    newAbbrev.ExpandedFlag = true;
                    newAbbrev.Destroy();
                    temporaryExpand = false;
                }
            }
        }

        /// <summary>
        /// Default leaving-group name: order 2 gives "LG2".
        /// </summary>
        private static string GenerateLGname(int attachNum)
        {
            return "LG" + attachNum;
        }

        /// <summary>
        /// Loads the order's leaving-group name (or the default) and its polarity into the
        /// controls. Both assignments fire their change handlers, so an unnamed leaving group of
        /// order 2 is given the text "LG2" here.
        /// </summary>
        private void UpdateLeavingGroupBox(int attachNum)
        {
            Sgroup sGroup = molecule.GetNthLeavingGroup(attachNum);
            if ((sGroup != null) && (sGroup.Text.Length > 0))
            {
                textBxLeavingGroupName.Text = sGroup.Text;
            }
            else
            {
                textBxLeavingGroupName.Text = GenerateLGname(attachNum);
            }

            AttachmentPointSgroup aps = molecule.GetNthAttachSgroup(attachNum);
            int index = -1;
            if (aps != null)
            {
                index = LeavingGroupPolarity2ComboIndex(aps.LeavingGroupPolarity);
            }
            else // initial setting
            {
                index = LeavingGroupPolarity2ComboIndex(AttachmentPointSgroup.LeavingGroupPolarityEnum.None);
            }
            comboBxDirection.SelectedIndex = index;
        }

        /// <summary>
        /// Maps a polarity to the combo's word; None and any unlisted value give "none".
        /// </summary>
        private static string LeavingGroupPolarity2ComboString(AttachmentPointSgroup.LeavingGroupPolarityEnum val)
        {
            string strVal = "none";

            switch (val)
            {
                case AttachmentPointSgroup.LeavingGroupPolarityEnum.Left:
                    strVal = "left";
                    break;
                case AttachmentPointSgroup.LeavingGroupPolarityEnum.Right:
                    strVal = "right";
                    break;
                case AttachmentPointSgroup.LeavingGroupPolarityEnum.Cross:
                    strVal = "cross";
                    break;
            }
            return strVal;
        }

        /// <summary>
        /// Converts the polarity to its stored string form and then to the matching combo index.
        /// </summary>
        private int LeavingGroupPolarity2ComboIndex(AttachmentPointSgroup.LeavingGroupPolarityEnum val)
        {
            string strVal = AttachmentPointSgroup.LeavingGroupPolarity2String(val);
            return this.ComboString2LeavingGroupPolarityComboIndex(strVal);
        }

        /// <summary>
        /// Strings longer than one character are matched against the combo words over all enum
        /// values, so "left" gives Left; one-character strings such as "x", empty strings and null
        /// go to String2LeavingGroupPolarity. An unmatched word gives None.
        /// </summary>
        private static AttachmentPointSgroup.LeavingGroupPolarityEnum ComboString2LeavingGroupPolarity(string strVal)
        {
            AttachmentPointSgroup.LeavingGroupPolarityEnum retVal = AttachmentPointSgroup.LeavingGroupPolarityEnum.None;

            if ((strVal != null) && (strVal.Length > 1))
            {
                System.Array vals = System.Enum.GetValues(typeof(AttachmentPointSgroup.LeavingGroupPolarityEnum));
                foreach (AttachmentPointSgroup.LeavingGroupPolarityEnum val in vals)
                {
                    string strTemp = TemplateEditor.LeavingGroupPolarity2ComboString(val);
                    if (strTemp == strVal)
                    {
                        retVal = val;
                        break;
                    }
                }
            }
            else
            {
                retVal = AttachmentPointSgroup.String2LeavingGroupPolarity(strVal);
            }
            return retVal;


        }

        /// <summary>
        /// Normalises the string through the polarity enum and back to a combo word, then finds it
        /// with FindString, which returns -1 when no item starts with it.
        /// </summary>
        private int ComboString2LeavingGroupPolarityComboIndex(string strVal)
        {
            string strTemp = TemplateEditor.LeavingGroupPolarity2ComboString(ComboString2LeavingGroupPolarity(strVal));
            return comboBxDirection.FindString(strTemp);

        }
        #endregion

        #region myTimer stuff
        /// <summary>
        /// Each time the form is shown, the close guard, name-change flag and result are reset, the
        /// Delete button is shown or hidden, and the focus timer is started.
        /// </summary>
        private void TemplateEditor_VisibleChanged(object sender, System.EventArgs e)
        {
            if (this.Visible)
            {
                this.bActionOnCloseDone = false;
                this.bNameChanged = false;
                this._myResult = MyDialogResult.DR_Unknown;
                this.ShowDeleteButton(this.bPresentDeleteBtn);
                this.myTimer.Enabled = true;
                this.myTimer.Interval = 50;
            }
        }

        /// <summary>
        /// Disables itself after the first tick, so focus and selection are set once per showing.
        /// </summary>
        private void myTimer_Tick(object sender, System.EventArgs e)
        {
            this.nameField.Focus();
            this.nameField.SelectAll();
            this.myTimer.Enabled = false;
        }
        #endregion
    };
}
