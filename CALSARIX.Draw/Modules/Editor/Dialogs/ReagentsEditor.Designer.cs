using System.Collections.Generic;
using CALSARIX.Draw.Chemistry;
using CALSARIX.Draw.Undo;
using CALSARIX.Draw.Utils;

namespace CALSARIX.Draw.Modules.Editor.Dialogs
{
    partial class ReagentsEditor
    {
        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ReagentsEditor));
            CALSARIX.Draw.Chemistry.Molecule molecule1 = new CALSARIX.Draw.Chemistry.Molecule();
            global::CALSARIX.Draw.Renderer.Preferences.DisplayPreferences displayPreferences1 = new global::CALSARIX.Draw.Renderer.Preferences.DisplayPreferences();
            this._SaveButton = new System.Windows.Forms.Button();
            this.CommentColumn = new System.Windows.Forms.ColumnHeader();
            this.NameColumn = new System.Windows.Forms.ColumnHeader();
            this.IndexColumn = new System.Windows.Forms.ColumnHeader();
            this.StructureColumn = new System.Windows.Forms.ColumnHeader();
            this._ListUpButton = new System.Windows.Forms.Button();
            this._ListDownButton = new System.Windows.Forms.Button();
            this._ListDeleteButton = new System.Windows.Forms.Button();
            this._ReagentListView = new System.Windows.Forms.ListView();
            this._CancelButton = new System.Windows.Forms.Button();
            this.panel2 = new System.Windows.Forms.Panel();
            this._ResetButton = new System.Windows.Forms.Button();
            this._AddToListButton = new System.Windows.Forms.Button();
            this._UpdateToListButton = new System.Windows.Forms.Button();
            this._CommentLabel = new System.Windows.Forms.Label();
            this._NameTextBox = new System.Windows.Forms.TextBox();
            this._NameRichTextBox = new System.Windows.Forms.RichTextBox();
            this._CommentTextBox = new System.Windows.Forms.TextBox();
            this._CommentRichTextBox = new System.Windows.Forms.RichTextBox();
            this._NameLabel = new System.Windows.Forms.Label();
            this._StructureImageList = new System.Windows.Forms.ImageList(this.components);
            this.panel1 = new System.Windows.Forms.Panel();
            this._Renderer = new global::CALSARIX.Draw.Renderer.Renderer();
            this._ReagentEditorToolTip = new System.Windows.Forms.ToolTip(this.components);
            this.panel3 = new System.Windows.Forms.Panel();
            this._ReagentToolStrip = new System.Windows.Forms.ToolStrip();
            this._EmptyToolStripLabel = new System.Windows.Forms.ToolStripLabel();
            this._ReagentToolStripSeparator = new System.Windows.Forms.ToolStripSeparator();
            this._SubToolStripButton = new System.Windows.Forms.ToolStripButton();
            this._SuperToolStripButton = new System.Windows.Forms.ToolStripButton();
            this._DegreeToolStripButton = new System.Windows.Forms.ToolStripButton();
            this._NormalToolStripButton = new System.Windows.Forms.ToolStripButton();
            this.panel4 = new System.Windows.Forms.Panel();
            this._SearchToolStripTextBox = new ReagentSearchTextbox();
            this.panel2.SuspendLayout();
            this.panel1.SuspendLayout();
            this.panel3.SuspendLayout();
            this._ReagentToolStrip.SuspendLayout();
            this.panel4.SuspendLayout();
            this.SuspendLayout();
            // 
            // _SaveButton
            // 
            this._SaveButton.Image = global::CALSARIX.Draw.Editor.Properties.Resources.OKButton;
            this._SaveButton.Location = new System.Drawing.Point(282, 389);
            this._SaveButton.Name = "_SaveButton";
            this._SaveButton.Size = new System.Drawing.Size(81, 31);
            this._SaveButton.TabIndex = 4;
            this._SaveButton.Text = " OK";
            this._SaveButton.TextImageRelation = System.Windows.Forms.TextImageRelation.ImageBeforeText;
            this._SaveButton.UseVisualStyleBackColor = true;
            this._SaveButton.Click += new System.EventHandler(this._SaveButton_Click);
            // 
            // CommentColumn
            // 
            this.CommentColumn.Text = "Comment";
            this.CommentColumn.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
            this.CommentColumn.Width = 136;
            // 
            // NameColumn
            // 
            this.NameColumn.Text = "Name";
            this.NameColumn.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
            this.NameColumn.Width = 140;
            // 
            // IndexColumn
            // 
            this.IndexColumn.Text = "Index";
            this.IndexColumn.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
            this.IndexColumn.Width = 38;
            // 
            // StructureColumn
            // 
            this.StructureColumn.Text = "Structure";
            this.StructureColumn.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
            this.StructureColumn.Width = 75;
            // 
            // _ListUpButton
            // 
            this._ListUpButton.Enabled = false;
            this._ListUpButton.Image = global::CALSARIX.Draw.Editor.Properties.Resources.Up_16x;
            this._ListUpButton.Location = new System.Drawing.Point(398, 3);
            this._ListUpButton.Name = "_ListUpButton";
            this._ListUpButton.Size = new System.Drawing.Size(44, 32);
            this._ListUpButton.TabIndex = 9;
            this._ReagentEditorToolTip.SetToolTip(this._ListUpButton, "Move Up");
            this._ListUpButton.UseVisualStyleBackColor = true;
            this._ListUpButton.Click += new System.EventHandler(this._ListUpButton_Click);
            // 
            // _ListDownButton
            // 
            this._ListDownButton.Enabled = false;
            this._ListDownButton.Image = global::CALSARIX.Draw.Editor.Properties.Resources.down_16x;
            this._ListDownButton.Location = new System.Drawing.Point(398, 39);
            this._ListDownButton.Name = "_ListDownButton";
            this._ListDownButton.Size = new System.Drawing.Size(44, 32);
            this._ListDownButton.TabIndex = 8;
            this._ReagentEditorToolTip.SetToolTip(this._ListDownButton, "Move Down");
            this._ListDownButton.UseVisualStyleBackColor = true;
            this._ListDownButton.Click += new System.EventHandler(this._ListDownButton_Click);
            // 
            // _ListDeleteButton
            // 
            this._ListDeleteButton.Image = global::CALSARIX.Draw.Editor.Properties.Resources.delete;
            this._ListDeleteButton.Location = new System.Drawing.Point(398, 162);
            this._ListDeleteButton.Name = "_ListDeleteButton";
            this._ListDeleteButton.Size = new System.Drawing.Size(44, 32);
            this._ListDeleteButton.TabIndex = 7;
            this._ReagentEditorToolTip.SetToolTip(this._ListDeleteButton, "Delete");
            this._ListDeleteButton.UseVisualStyleBackColor = true;
            this._ListDeleteButton.Click += new System.EventHandler(this._ListDeleteButton_Click);
            // 
            // _ReagentListView
            // 
            this._ReagentListView.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this._ReagentListView.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.StructureColumn,
            this.IndexColumn,
            this.NameColumn,
            this.CommentColumn});
            this._ReagentListView.FullRowSelect = true;
            this._ReagentListView.GridLines = true;
            this._ReagentListView.HeaderStyle = System.Windows.Forms.ColumnHeaderStyle.Nonclickable;
            this._ReagentListView.HideSelection = false;
            this._ReagentListView.Location = new System.Drawing.Point(4, 4);
            this._ReagentListView.MultiSelect = false;
            this._ReagentListView.Name = "_ReagentListView";
            this._ReagentListView.ShowGroups = false;
            this._ReagentListView.Size = new System.Drawing.Size(392, 190);
            this._ReagentListView.TabIndex = 24;
            this._ReagentListView.UseCompatibleStateImageBehavior = false;
            this._ReagentListView.View = System.Windows.Forms.View.Details;
            this._ReagentListView.SelectedIndexChanged += new System.EventHandler(this._ReagentListView_SelectedIndexChanged);
            // 
            // _CancelButton
            // 
            this._CancelButton.Image = global::CALSARIX.Draw.Editor.Properties.Resources.cancel;
            this._CancelButton.Location = new System.Drawing.Point(366, 389);
            this._CancelButton.Name = "_CancelButton";
            this._CancelButton.Size = new System.Drawing.Size(81, 31);
            this._CancelButton.TabIndex = 5;
            this._CancelButton.Text = " Cancel";
            this._CancelButton.TextImageRelation = System.Windows.Forms.TextImageRelation.ImageBeforeText;
            this._CancelButton.UseVisualStyleBackColor = true;
            this._CancelButton.Click += new System.EventHandler(this._CancelButton_Click);
            // 
            // panel2
            // 
            this.panel2.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.panel2.Controls.Add(this._ListUpButton);
            this.panel2.Controls.Add(this._ListDownButton);
            this.panel2.Controls.Add(this._ListDeleteButton);
            this.panel2.Controls.Add(this._ReagentListView);
            this.panel2.Location = new System.Drawing.Point(2, 186);
            this.panel2.Name = "panel2";
            this.panel2.Size = new System.Drawing.Size(445, 200);
            this.panel2.TabIndex = 6;
            // 
            // _ResetButton
            // 
            this._ResetButton.Image = global::CALSARIX.Draw.Editor.Properties.Resources.refresh;
            this._ResetButton.Location = new System.Drawing.Point(341, 119);
            this._ResetButton.Name = "_ResetButton";
            this._ResetButton.Size = new System.Drawing.Size(90, 27);
            this._ResetButton.TabIndex = 18;
            this._ResetButton.TabStop = false;
            this._ResetButton.Text = "  Clear";
            this._ResetButton.TextImageRelation = System.Windows.Forms.TextImageRelation.ImageBeforeText;
            this._ReagentEditorToolTip.SetToolTip(this._ResetButton, "Clear");
            this._ResetButton.UseVisualStyleBackColor = true;
            this._ResetButton.Click += new System.EventHandler(this._ResetButton_Click);
            // 
            // _AddToListButton
            // 
            this._AddToListButton.Image = global::CALSARIX.Draw.Editor.Properties.Resources.AddTableHS;
            this._AddToListButton.Location = new System.Drawing.Point(241, 119);
            this._AddToListButton.Name = "_AddToListButton";
            this._AddToListButton.Size = new System.Drawing.Size(90, 27);
            this._AddToListButton.TabIndex = 3;
            this._AddToListButton.Text = " Add";
            this._AddToListButton.TextImageRelation = System.Windows.Forms.TextImageRelation.ImageBeforeText;
            this._ReagentEditorToolTip.SetToolTip(this._AddToListButton, "Add");
            this._AddToListButton.UseVisualStyleBackColor = true;
            this._AddToListButton.Click += new System.EventHandler(this._AddToListButton_Click);
            // 
            // _UpdateToListButton
            // 
            this._UpdateToListButton.Image = global::CALSARIX.Draw.Editor.Properties.Resources.update;
            this._UpdateToListButton.Location = new System.Drawing.Point(241, 119);
            this._UpdateToListButton.Name = "_UpdateToListButton";
            this._UpdateToListButton.Size = new System.Drawing.Size(90, 27);
            this._UpdateToListButton.TabIndex = 3;
            this._UpdateToListButton.Text = " Update";
            this._UpdateToListButton.TextImageRelation = System.Windows.Forms.TextImageRelation.ImageBeforeText;
            this._ReagentEditorToolTip.SetToolTip(this._UpdateToListButton, "Update");
            this._UpdateToListButton.UseVisualStyleBackColor = true;
            this._UpdateToListButton.Visible = false;
            this._UpdateToListButton.Click += new System.EventHandler(this._UpdateToListButton_Click);
            // 
            // _CommentLabel
            // 
            this._CommentLabel.AutoSize = true;
            this._CommentLabel.Location = new System.Drawing.Point(232, 49);
            this._CommentLabel.Name = "_CommentLabel";
            this._CommentLabel.Size = new System.Drawing.Size(54, 13);
            this._CommentLabel.TabIndex = 40;
            this._CommentLabel.Text = "Comment:";
            // 
            // _NameTextBox
            // 
            this._NameTextBox.BackColor = System.Drawing.Color.White;
            this._NameTextBox.Location = new System.Drawing.Point(232, 21);
            this._NameTextBox.Name = "_NameTextBox";
            this._NameTextBox.Size = new System.Drawing.Size(208, 20);
            this._NameTextBox.TabIndex = 37;
            this._NameTextBox.Visible = false;
            this._NameTextBox.TextChanged += new System.EventHandler(this._NameTextBox_TextChanged);
            // 
            // _NameRichTextBox
            // 
            this._NameRichTextBox.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this._NameRichTextBox.Location = new System.Drawing.Point(232, 21);
            this._NameRichTextBox.Multiline = false;
            this._NameRichTextBox.Name = "_NameRichTextBox";
            this._NameRichTextBox.ScrollBars = System.Windows.Forms.RichTextBoxScrollBars.None;
            this._NameRichTextBox.Size = new System.Drawing.Size(208, 25);
            this._NameRichTextBox.TabIndex = 1;
            this._NameRichTextBox.Text = "";
            this._NameRichTextBox.WordWrap = false;
            this._NameRichTextBox.TextChanged += new System.EventHandler(this._NameRichTextBox_TextChanged);
            // 
            // _CommentTextBox
            // 
            this._CommentTextBox.BackColor = System.Drawing.Color.White;
            this._CommentTextBox.Location = new System.Drawing.Point(232, 66);
            this._CommentTextBox.Multiline = true;
            this._CommentTextBox.Name = "_CommentTextBox";
            this._CommentTextBox.Size = new System.Drawing.Size(175, 48);
            this._CommentTextBox.TabIndex = 38;
            this._CommentTextBox.Visible = false;
            this._CommentTextBox.WordWrap = false;
            this._CommentTextBox.TextChanged += new System.EventHandler(this._CommentTextBox_TextChanged);
            // 
            // _CommentRichTextBox
            // 
            this._CommentRichTextBox.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this._CommentRichTextBox.Location = new System.Drawing.Point(232, 66);
            this._CommentRichTextBox.Multiline = false;
            this._CommentRichTextBox.Name = "_CommentRichTextBox";
            this._CommentRichTextBox.ScrollBars = System.Windows.Forms.RichTextBoxScrollBars.None;
            this._CommentRichTextBox.Size = new System.Drawing.Size(208, 48);
            this._CommentRichTextBox.TabIndex = 2;
            this._CommentRichTextBox.Text = "";
            this._CommentRichTextBox.WordWrap = false;
            this._CommentRichTextBox.TextChanged += new System.EventHandler(this._CommentRichTextBox_TextChange);
            // 
            // _NameLabel
            // 
            this._NameLabel.AutoSize = true;
            this._NameLabel.Location = new System.Drawing.Point(232, 4);
            this._NameLabel.Name = "_NameLabel";
            this._NameLabel.Size = new System.Drawing.Size(38, 13);
            this._NameLabel.TabIndex = 39;
            this._NameLabel.Text = "Name:";
            // 
            // _StructureImageList
            // 
            this._StructureImageList.ColorDepth = System.Windows.Forms.ColorDepth.Depth8Bit;
            this._StructureImageList.ImageSize = new System.Drawing.Size(40, 40);
            this._StructureImageList.TransparentColor = System.Drawing.Color.Transparent;
            // 
            // panel1
            // 
            this.panel1.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.panel1.Controls.Add(this._ResetButton);
            this.panel1.Controls.Add(this._CommentLabel);
            this.panel1.Controls.Add(this._NameLabel);
            this.panel1.Controls.Add(this._Renderer);
            this.panel1.Controls.Add(this._NameRichTextBox);
            this.panel1.Controls.Add(this._NameTextBox);
            this.panel1.Controls.Add(this._AddToListButton);
            this.panel1.Controls.Add(this._CommentRichTextBox);
            this.panel1.Controls.Add(this._CommentTextBox);
            this.panel1.Controls.Add(this._UpdateToListButton);
            this.panel1.Location = new System.Drawing.Point(2, 34);
            this.panel1.Name = "panel1";
            this.panel1.Size = new System.Drawing.Size(445, 150);
            this.panel1.TabIndex = 0;
            // 
            // _Renderer
            // 
            this._Renderer.AutoSizeStructure = true;
            this._Renderer.BinHexSketch = resources.GetString("_Renderer.BinHexSketch");
            this._Renderer.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this._Renderer.ChimeString = null;
            this._Renderer.CopyingEnabled = true;
            this._Renderer.DisplayOnEmpty = null;
            this._Renderer.FileName = null;
            this._Renderer.HighlightInfo = "";
            this._Renderer.IsBitmapFromOLE = false;
            this._Renderer.Location = new System.Drawing.Point(4, 4);
            molecule1.ArrowDir = default(ArrowDirType);
            molecule1.ArrowStyle = default(ArrowStyleType);
            molecule1.AtomValenceDisplay = true;
            molecule1.BaseFormBoxSetting = 0;
            molecule1.BondLineThickness = 0D;
            molecule1.CarbonLabelDisplay = false;
            molecule1.ChemLabelFont = null;
            molecule1.ChemLabelFontString = "(none)";
            molecule1.ColorAtomsByTypeInSketch = false;
            molecule1.ConfigLabelFont = null;
            molecule1.ConfigLabelFontString = "(none)";
            molecule1.ConvertRingBondIntoOneToMany = false;
            molecule1.Coords = null;
            molecule1.DashSpacing = 0.1D;
            molecule1.DisableAgeUp = false;
            molecule1.DisplaySinCys = false;
            molecule1.DisplaySulfurInCysSequence = false;
            molecule1.DoubleBondWidth = 0.18D;
            molecule1.FailedArrow = default(FailedArrowType);
            molecule1.FillColor = System.Drawing.Color.Empty;
            molecule1.FillImage = null;
            molecule1.FillStyle = ChemGraphicsObject.FillStyles.NONE;
            molecule1.ForeColor = System.Drawing.Color.Empty;
            molecule1.ForeColorString = "";
            molecule1.ForSubsequenceQuery = false;
            molecule1.FragMeso = null;
            molecule1.HighlightChildren = "";
            molecule1.HighlightColor = System.Drawing.Color.Blue;
            molecule1.HydrogenDisplayMode = default(CALSARIX.Draw.Renderer.Preferences.HydrogenDisplayMode);
            molecule1.Id = 129;
            molecule1.Initial = "";
            molecule1.IsAModel = false;
            molecule1.IsARotatedModel = false;
            molecule1.IsMesoMolecule = false;
            molecule1.KeepRSLabelsInSketch = true;
            molecule1.LastModifyChemText = -1;
            molecule1.MaintainXMLChildOrderFlag = false;
            molecule1.MustPerceiveStereo = true;
            molecule1.PenColor = System.Drawing.Color.Empty;
            molecule1.PenStyle = System.Drawing.Drawing2D.DashStyle.Solid;
            molecule1.PenStyleToken = 0;
            molecule1.PenWidth = ((byte)(0));
            molecule1.PenWidthUnit = default(ChemGraphicsObject.PenWidthUnits);
            molecule1.RefId = 129;
            molecule1.Replaced = false;
            molecule1.RgroupCleeanUpNeeded = false;
            molecule1.RgroupLabelsPresentFlag = false;
            molecule1.RLabelAtAbsCenter = "R";
            molecule1.RLabelAtAndCenter = "R*";
            molecule1.RLabelAtOrCenter = "(R)";
            molecule1.ScaleLabelsToBondLength = false;
            molecule1.Selected = false;
            molecule1.SequenceDictionary = null;
            molecule1.SequenceNeedsRealign = false;
            molecule1.SequenceView = default(CALSARIX.Draw.Chemistry.Molecule.SequenceViewEnum);
            molecule1.Size = 0;
            molecule1.SkcWritten = false;
            molecule1.SkNumber = ((short)(0));
            molecule1.SLabelAtAbsCenter = "S";
            molecule1.SLabelAtAndCenter = "S*";
            molecule1.SLabelAtOrCenter = "(S)";
            molecule1.StandardBondLength = 0D;
            molecule1.StereoChemistryMode = CALSARIX.Draw.Chemistry.Molecule.StereoChemistryModeEnum.And;
            molecule1.Tag = null;
            molecule1.TextBorder = 0.1D;
            molecule1.Transparent = false;
            molecule1.UndoableEditListener = null;
            molecule1.WedgeWidth = 0.1D;
            molecule1.ZLayer = -99874;
            this._Renderer.Molecule = molecule1;
            this._Renderer.MolfileString = "";
            this._Renderer.Name = "_Renderer";
            this._Renderer.PastingEnabled = true;
            displayPreferences1.SCSRHubLibraryName = "";
            displayPreferences1.SequenceGroupWrapSize = 20;
            displayPreferences1.ShowSequenceView = false;
            this._Renderer.Preferences = displayPreferences1;
            this._Renderer.PreferencesFileName = "default.xml";
            this._Renderer.RendererBorderStyle = System.Windows.Forms.ButtonBorderStyle.Inset;
            this._Renderer.Size = new System.Drawing.Size(225, 142);
            this._Renderer.SketchString = resources.GetString("_Renderer.SketchString");
            this._Renderer.SmilesString = "";
            this._Renderer.TabIndex = 34;
            this._Renderer.ToolTipText = "";
            this._Renderer.URLEncodedMolfileString = "";
            // 
            // panel3
            // 
            this.panel3.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.panel3.Controls.Add(this._ReagentToolStrip);
            this.panel3.Controls.Add(this.panel4);
            this.panel3.Location = new System.Drawing.Point(2, 4);
            this.panel3.Name = "panel3";
            this.panel3.Size = new System.Drawing.Size(445, 27);
            this.panel3.TabIndex = 33;
            // 
            // _ReagentToolStrip
            // 
            this._ReagentToolStrip.Dock = System.Windows.Forms.DockStyle.Fill;
            this._ReagentToolStrip.GripStyle = System.Windows.Forms.ToolStripGripStyle.Hidden;
            this._ReagentToolStrip.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this._EmptyToolStripLabel,
            this._ReagentToolStripSeparator,
            this._SubToolStripButton,
            this._SuperToolStripButton,
            this._DegreeToolStripButton,
            this._NormalToolStripButton});
            this._ReagentToolStrip.Location = new System.Drawing.Point(232, 0);
            this._ReagentToolStrip.Name = "_ReagentToolStrip";
            this._ReagentToolStrip.Size = new System.Drawing.Size(211, 25);
            this._ReagentToolStrip.TabIndex = 45;
            this._ReagentToolStrip.Text = "Reagent Toolstrip";
            // 
            // _EmptyToolStripLabel
            // 
            this._EmptyToolStripLabel.Name = "_EmptyToolStripLabel";
            this._EmptyToolStripLabel.Size = new System.Drawing.Size(121, 22);
            this._EmptyToolStripLabel.Text = "                                      ";
            // 
            // _ReagentToolStripSeparator
            // 
            this._ReagentToolStripSeparator.Name = "_ReagentToolStripSeparator";
            this._ReagentToolStripSeparator.Size = new System.Drawing.Size(6, 25);
            // 
            // _SubToolStripButton
            // 
            this._SubToolStripButton.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this._SubToolStripButton.Image = global::CALSARIX.Draw.Editor.Properties.Resources.SubScript;
            this._SubToolStripButton.ImageTransparentColor = System.Drawing.Color.Magenta;
            this._SubToolStripButton.Name = "_SubToolStripButton";
            this._SubToolStripButton.Size = new System.Drawing.Size(23, 22);
            this._SubToolStripButton.Text = "Subscript";
            this._SubToolStripButton.Click += new System.EventHandler(this._SubToolStripButton_Click);
            // 
            // _SuperToolStripButton
            // 
            this._SuperToolStripButton.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this._SuperToolStripButton.Image = global::CALSARIX.Draw.Editor.Properties.Resources.SuperScript;
            this._SuperToolStripButton.ImageTransparentColor = System.Drawing.Color.Magenta;
            this._SuperToolStripButton.Name = "_SuperToolStripButton";
            this._SuperToolStripButton.Size = new System.Drawing.Size(23, 22);
            this._SuperToolStripButton.Text = "Superscript";
            this._SuperToolStripButton.Click += new System.EventHandler(this._SuperToolStripButton_Click);
            // 
            // _DegreeToolStripButton
            // 
            this._DegreeToolStripButton.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this._DegreeToolStripButton.Image = global::CALSARIX.Draw.Editor.Properties.Resources.Degree;
            this._DegreeToolStripButton.ImageTransparentColor = System.Drawing.Color.Magenta;
            this._DegreeToolStripButton.Name = "_DegreeToolStripButton";
            this._DegreeToolStripButton.Size = new System.Drawing.Size(23, 22);
            this._DegreeToolStripButton.Text = "Degree";
            this._DegreeToolStripButton.Click += new System.EventHandler(this._DegreeToolStripButton_Click);
            // 
            // _NormalToolStripButton
            // 
            this._NormalToolStripButton.Checked = true;
            this._NormalToolStripButton.CheckState = System.Windows.Forms.CheckState.Checked;
            this._NormalToolStripButton.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this._NormalToolStripButton.Image = global::CALSARIX.Draw.Editor.Properties.Resources.Normal;
            this._NormalToolStripButton.ImageTransparentColor = System.Drawing.Color.Magenta;
            this._NormalToolStripButton.Name = "_NormalToolStripButton";
            this._NormalToolStripButton.Size = new System.Drawing.Size(23, 20);
            this._NormalToolStripButton.Text = "Normal";
            this._NormalToolStripButton.Visible = false;
            // 
            // panel4
            // 
            this.panel4.Controls.Add(this._SearchToolStripTextBox);
            this.panel4.Dock = System.Windows.Forms.DockStyle.Left;
            this.panel4.Location = new System.Drawing.Point(0, 0);
            this.panel4.Name = "panel4";
            this.panel4.Size = new System.Drawing.Size(232, 25);
            this.panel4.TabIndex = 0;
            // 
            // _SearchToolStripTextBox
            // 
            this._SearchToolStripTextBox.AutoCompleteList = ((List<string>)(resources.GetObject("_SearchToolStripTextBox.AutoCompleteList")));
            this._SearchToolStripTextBox.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this._SearchToolStripTextBox.CaseSensitive = false;
            this._SearchToolStripTextBox.Location = new System.Drawing.Point(3, 3);
            this._SearchToolStripTextBox.MinTypedCharacters = 1;
            this._SearchToolStripTextBox.Name = "_SearchToolStripTextBox";
            this._SearchToolStripTextBox.SelectedIndex = 0;
            this._SearchToolStripTextBox.Size = new System.Drawing.Size(225, 20);
            this._SearchToolStripTextBox.TabIndex = 42;
            this._SearchToolStripTextBox.Text = "Search for Templates...";
            this._SearchToolStripTextBox.TextChanged += new System.EventHandler(this._SearchToolStripTextBox_TextChanged);
            this._SearchToolStripTextBox.Enter += new System.EventHandler(this._SearchToolStripTextBox_Enter);
            this._SearchToolStripTextBox.KeyDown += new System.Windows.Forms.KeyEventHandler(this._SearchToolStripTextBox_KeyDown);
            this._SearchToolStripTextBox.Leave += new System.EventHandler(this._SearchToolStripTextBox_Leave);
            // 
            // ReagentsEditor
            // 
            this.AcceptButton = this._SaveButton;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(450, 423);
            this.Controls.Add(this.panel3);
            this.Controls.Add(this._SaveButton);
            this.Controls.Add(this._CancelButton);
            this.Controls.Add(this.panel2);
            this.Controls.Add(this.panel1);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "ReagentsEditor";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Hide;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "Reagent Editor";
            this.panel2.ResumeLayout(false);
            this.panel1.ResumeLayout(false);
            this.panel1.PerformLayout();
            this.panel3.ResumeLayout(false);
            this.panel3.PerformLayout();
            this._ReagentToolStrip.ResumeLayout(false);
            this._ReagentToolStrip.PerformLayout();
            this.panel4.ResumeLayout(false);
            this.panel4.PerformLayout();
            this.ResumeLayout(false);

        }

        #endregion

        private System.Windows.Forms.Button _SaveButton;
        private System.Windows.Forms.ColumnHeader NameColumn;
        private System.Windows.Forms.ColumnHeader StructureColumn;
        private System.Windows.Forms.ColumnHeader IndexColumn;
        private System.Windows.Forms.Button _ListUpButton;
        private System.Windows.Forms.Button _ListDownButton;
        private System.Windows.Forms.Button _ListDeleteButton;
        private System.Windows.Forms.ListView _ReagentListView;
        private System.Windows.Forms.ColumnHeader CommentColumn;
        private System.Windows.Forms.Button _CancelButton;
        private System.Windows.Forms.Panel panel2;
        private System.Windows.Forms.Button _ResetButton;
        private System.Windows.Forms.Button _AddToListButton;
        private System.Windows.Forms.Button _UpdateToListButton;
        private System.Windows.Forms.Label _CommentLabel;
        private System.Windows.Forms.TextBox _NameTextBox;
        private System.Windows.Forms.RichTextBox _NameRichTextBox;
        private System.Windows.Forms.TextBox _CommentTextBox;
        private System.Windows.Forms.RichTextBox _CommentRichTextBox;
        private System.Windows.Forms.Label _NameLabel;
        private global::CALSARIX.Draw.Renderer.Renderer _Renderer;
        private System.Windows.Forms.Panel panel1;
        private System.Windows.Forms.ImageList _StructureImageList;
        private System.Windows.Forms.ToolTip _ReagentEditorToolTip;
        private System.Windows.Forms.Panel panel3;
        private System.Windows.Forms.ToolStrip _ReagentToolStrip;
        private System.Windows.Forms.ToolStripLabel _EmptyToolStripLabel;
        private System.Windows.Forms.ToolStripSeparator _ReagentToolStripSeparator;
        private System.Windows.Forms.ToolStripButton _SubToolStripButton;
        private System.Windows.Forms.ToolStripButton _SuperToolStripButton;
        private System.Windows.Forms.ToolStripButton _DegreeToolStripButton;
        private System.Windows.Forms.ToolStripButton _NormalToolStripButton;
        private System.Windows.Forms.Panel panel4;
        private ReagentSearchTextbox _SearchToolStripTextBox;
    }
}
