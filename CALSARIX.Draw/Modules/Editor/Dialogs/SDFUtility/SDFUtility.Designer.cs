using System;
using System.ComponentModel;
using System.Windows.Forms;
using System.Collections.Generic;
using CALSARIX.Draw.Modules.Editor.Dialogs.SDFUtility;
using CALSARIX.Draw.Chemistry;
using CALSARIX.Draw.Renderer.Preferences;
using CALSARIX.Draw.Editor.Properties;
using Label = System.Windows.Forms.Label;

namespace CALSARIX.Draw.Modules.Editor.Dialogs.SDFUtility
{
    partial class SDFUtility
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private IContainer components = null;

        private ToolStrip _SDToolBar;
        private ToolStripButton _SDToolBarOpenSDFileButton;
        private ToolStripSeparator toolStripSeparator2;
        private ToolStripSeparator toolStripSeparator3;
        private ToolStripDropDownButton _SDToolBarSaveAsDropDown;
        private ToolStripMenuItem _SDToolBarSaveAsMolFileMenuItem;
        private ToolStripMenuItem _SDToolBarSaveAsSDFileMenuItem;
        private ToolStripSeparator toolStripSeparator4;
        private ToolStripButton _SDToolBarDiscoveryButton;
        private System.Windows.Forms.ContextMenuStrip _SDListViewContextMenu;
        private ToolStripMenuItem _SelectAllToolStripMenuItem;
        private ToolStripMenuItem _CopySelectedListViewtToolStripMenuItem;
        private ToolStripMenuItem _CopyValuesToolStripMenuItem;
        private ToolTip _toolTip1;
        private SplitContainer _SDFSplitContainer;
        private BackgroundWorker _bgwLoadData;
        private BackgroundWorker _bgwStartup;
        private BackgroundWorker _bgwSDFLoader;
        private Renderer.Renderer renSDF;
        #region Layout Members
        private Panel panel1;
        private Panel panel2;
        private Panel panel3;
        private ListView _MolPropertiesListView;
        
        private ColumnHeader MolpropColumn;
        private ColumnHeader MolValueColumn;
        
        private Label _ToolTipLabel;
        private PictureBox _DGServiceAvailabilityPictureBox;
        private Label _DGAvailable;
        private PictureBox _LoadingPictureBox;
        private TextBox _CountTextBox;
        private Label _TotalCount;
        private ToolStripDropDownButton _ViewSettingsButton;
        private ToolStripMenuItem _ThumbnailsButton;
        private Label _RecordLabel;
        private Button _NextButton;
        private Button _PrevButton;
        private SplitContainer _ThumbnailSplitContainer;
        private ListView _ThumbNailsListView;
        private BackgroundWorker _bgwLoadThumbNails;
        private PictureBox _LoadingThumbNailsPictureBox;
        private Label _LoadingThumbNailsLabel;
        private ToolStripButton _SDToolBarQueryButton;
        private ToolStripSeparator toolStripSeparator1;
        private ToolStripMenuItem dataCalculatedByDrawToolStripMenuItem;
        private ToolStripMenuItem dataFromDGServiceToolStripMenuItem;
        private ToolStripMenuItem dataFromSDFileToolStripMenuItem;
        #endregion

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

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.Windows.Forms.ListViewGroup listViewGroup1 = new System.Windows.Forms.ListViewGroup("Data Calculated by Draw", System.Windows.Forms.HorizontalAlignment.Left);
            System.Windows.Forms.ListViewGroup listViewGroup2 = new System.Windows.Forms.ListViewGroup("Data From DG Web Service", System.Windows.Forms.HorizontalAlignment.Left);
            System.Windows.Forms.ListViewGroup listViewGroup3 = new System.Windows.Forms.ListViewGroup("Data From SD File", System.Windows.Forms.HorizontalAlignment.Left);
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(SDFUtility));
            CALSARIX.Draw.Chemistry.Molecule molecule1 = new CALSARIX.Draw.Chemistry.Molecule();
            CALSARIX.Draw.Renderer.Preferences.DisplayPreferences displayPreferences1 = new CALSARIX.Draw.Renderer.Preferences.DisplayPreferences();
            this._SDToolBar = new System.Windows.Forms.ToolStrip();
            this._SDToolBarOpenSDFileButton = new System.Windows.Forms.ToolStripButton();
            this.toolStripSeparator3 = new System.Windows.Forms.ToolStripSeparator();
            this._SDToolBarSaveAsDropDown = new System.Windows.Forms.ToolStripDropDownButton();
            this._SDToolBarSaveAsMolFileMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this._SDToolBarSaveAsSDFileMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator2 = new System.Windows.Forms.ToolStripSeparator();
            this._SDToolBarQueryButton = new System.Windows.Forms.ToolStripButton();
            this.toolStripSeparator4 = new System.Windows.Forms.ToolStripSeparator();
            this._ViewSettingsButton = new System.Windows.Forms.ToolStripDropDownButton();
            this._ThumbnailsButton = new System.Windows.Forms.ToolStripMenuItem();
            this.dataFromSDFileToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.dataCalculatedByDrawToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.dataFromDGServiceToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this._SDToolBarDiscoveryButton = new System.Windows.Forms.ToolStripButton();
            this.toolStripSeparator1 = new System.Windows.Forms.ToolStripSeparator();
            this._SDListViewContextMenu = new System.Windows.Forms.ContextMenuStrip(this.components);
            this._SelectAllToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this._CopySelectedListViewtToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this._CopyValuesToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this._SDFSplitContainer = new System.Windows.Forms.SplitContainer();
            this._ThumbnailSplitContainer = new System.Windows.Forms.SplitContainer();
            this._LoadingThumbNailsLabel = new System.Windows.Forms.Label();
            this._LoadingThumbNailsPictureBox = new System.Windows.Forms.PictureBox();
            this._ThumbNailsListView = new System.Windows.Forms.ListView();
            this.panel2 = new System.Windows.Forms.Panel();
            this._DGAvailable = new System.Windows.Forms.Label();
            this._LoadingPictureBox = new System.Windows.Forms.PictureBox();
            this._DGServiceAvailabilityPictureBox = new System.Windows.Forms.PictureBox();
            this._MolPropertiesListView = new System.Windows.Forms.ListView();
            this.MolpropColumn = new System.Windows.Forms.ColumnHeader();
            this.MolValueColumn = new System.Windows.Forms.ColumnHeader();
            this._ToolTipLabel = new System.Windows.Forms.Label();
            this._toolTip1 = new System.Windows.Forms.ToolTip(this.components);
            this._bgwLoadData = new System.ComponentModel.BackgroundWorker();
            this._bgwStartup = new System.ComponentModel.BackgroundWorker();
            this._bgwSDFLoader = new System.ComponentModel.BackgroundWorker();
            this._bgwLoadThumbNails = new System.ComponentModel.BackgroundWorker();
            this.panel1 = new System.Windows.Forms.Panel();
            this.panel3 = new System.Windows.Forms.Panel();
            this.renSDF = new CALSARIX.Draw.Renderer.Renderer();
            this._CountTextBox = new System.Windows.Forms.TextBox();
            this._TotalCount = new System.Windows.Forms.Label();
            this._RecordLabel = new System.Windows.Forms.Label();
            this._NextButton = new System.Windows.Forms.Button();
            this._PrevButton = new System.Windows.Forms.Button();
            this._SDToolBar.SuspendLayout();
            this._SDListViewContextMenu.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this._SDFSplitContainer)).BeginInit();
            this._SDFSplitContainer.Panel1.SuspendLayout();
            this._SDFSplitContainer.Panel2.SuspendLayout();
            this._SDFSplitContainer.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this._ThumbnailSplitContainer)).BeginInit();
            this._ThumbnailSplitContainer.Panel1.SuspendLayout();
            this._ThumbnailSplitContainer.Panel2.SuspendLayout();
            this._ThumbnailSplitContainer.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this._LoadingThumbNailsPictureBox)).BeginInit();
            this.panel2.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this._LoadingPictureBox)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this._DGServiceAvailabilityPictureBox)).BeginInit();
            this.panel1.SuspendLayout();
            this.panel3.SuspendLayout();
            this.SuspendLayout();
            // 
            // _SDToolBar
            // 
            this._SDToolBar.AutoSize = false;
            this._SDToolBar.BackColor = System.Drawing.SystemColors.Control;
            this._SDToolBar.GripStyle = System.Windows.Forms.ToolStripGripStyle.Hidden;
            this._SDToolBar.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this._SDToolBarOpenSDFileButton,
            this.toolStripSeparator3,
            this._SDToolBarSaveAsDropDown,
            this.toolStripSeparator2,
            this._SDToolBarQueryButton,
            this.toolStripSeparator4,
            this._ViewSettingsButton,
            this._SDToolBarDiscoveryButton,
            this.toolStripSeparator1});
            this._SDToolBar.Location = new System.Drawing.Point(0, 0);
            this._SDToolBar.Name = "_SDToolBar";
            this._SDToolBar.RenderMode = System.Windows.Forms.ToolStripRenderMode.System;
            this._SDToolBar.Size = new System.Drawing.Size(721, 36);
            this._SDToolBar.TabIndex = 14;
            // 
            // _SDToolBarOpenSDFileButton
            // 
            this._SDToolBarOpenSDFileButton.Image = global::CALSARIX.Draw.Editor.Properties.Resources.open_file;
            this._SDToolBarOpenSDFileButton.ImageTransparentColor = System.Drawing.Color.Magenta;
            this._SDToolBarOpenSDFileButton.Name = "_SDToolBarOpenSDFileButton";
            this._SDToolBarOpenSDFileButton.Size = new System.Drawing.Size(94, 33);
            this._SDToolBarOpenSDFileButton.Text = "Open SD File";
            this._SDToolBarOpenSDFileButton.Click += new System.EventHandler(this._SDToolBarOpenSDFileButton_Click);
            // 
            // toolStripSeparator3
            // 
            this.toolStripSeparator3.Name = "toolStripSeparator3";
            this.toolStripSeparator3.Size = new System.Drawing.Size(6, 36);
            // 
            // _SDToolBarSaveAsDropDown
            // 
            this._SDToolBarSaveAsDropDown.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this._SDToolBarSaveAsMolFileMenuItem,
            this._SDToolBarSaveAsSDFileMenuItem});
            this._SDToolBarSaveAsDropDown.Image = global::CALSARIX.Draw.Editor.Properties.Resources.Save_As;
            this._SDToolBarSaveAsDropDown.ImageTransparentColor = System.Drawing.Color.Magenta;
            this._SDToolBarSaveAsDropDown.Name = "_SDToolBarSaveAsDropDown";
            this._SDToolBarSaveAsDropDown.Size = new System.Drawing.Size(85, 33);
            this._SDToolBarSaveAsDropDown.Text = "Save As...";
            // 
            // _SDToolBarSaveAsMolFileMenuItem
            // 
            this._SDToolBarSaveAsMolFileMenuItem.Image = global::CALSARIX.Draw.Editor.Properties.Resources.molecule_16x16;
            this._SDToolBarSaveAsMolFileMenuItem.Name = "_SDToolBarSaveAsMolFileMenuItem";
            this._SDToolBarSaveAsMolFileMenuItem.Size = new System.Drawing.Size(116, 22);
            this._SDToolBarSaveAsMolFileMenuItem.Text = "Mol File";
            this._SDToolBarSaveAsMolFileMenuItem.ToolTipText = "Save the current structure as a Mol file";
            this._SDToolBarSaveAsMolFileMenuItem.Click += new System.EventHandler(this._SDToolBarSaveAsMolFileMenuItem_Click);
            // 
            // _SDToolBarSaveAsSDFileMenuItem
            // 
            this._SDToolBarSaveAsSDFileMenuItem.Image = global::CALSARIX.Draw.Editor.Properties.Resources.SDFile_16x16;
            this._SDToolBarSaveAsSDFileMenuItem.Name = "_SDToolBarSaveAsSDFileMenuItem";
            this._SDToolBarSaveAsSDFileMenuItem.Size = new System.Drawing.Size(116, 22);
            this._SDToolBarSaveAsSDFileMenuItem.Text = "SD File";
            this._SDToolBarSaveAsSDFileMenuItem.ToolTipText = "Export all or some records to another SD file";
            this._SDToolBarSaveAsSDFileMenuItem.Click += new System.EventHandler(this._SDToolBarSaveAsSDFileMenuItem_Click);
            // 
            // toolStripSeparator2
            // 
            this.toolStripSeparator2.Name = "toolStripSeparator2";
            this.toolStripSeparator2.Size = new System.Drawing.Size(6, 36);
            // 
            // _SDToolBarQueryButton
            // 
            this._SDToolBarQueryButton.Image = global::CALSARIX.Draw.Editor.Properties.Resources.file_search;
            this._SDToolBarQueryButton.ImageTransparentColor = System.Drawing.Color.Magenta;
            this._SDToolBarQueryButton.Name = "_SDToolBarQueryButton";
            this._SDToolBarQueryButton.Size = new System.Drawing.Size(62, 33);
            this._SDToolBarQueryButton.Text = "Search";
            this._SDToolBarQueryButton.ToolTipText = "To perform a search within the current records";
            this._SDToolBarQueryButton.Click += new System.EventHandler(this._SDToolBarQueryButton_Click);
            // 
            // toolStripSeparator4
            // 
            this.toolStripSeparator4.Name = "toolStripSeparator4";
            this.toolStripSeparator4.Size = new System.Drawing.Size(6, 36);
            // 
            // _ViewSettingsButton
            // 
            this._ViewSettingsButton.Alignment = System.Windows.Forms.ToolStripItemAlignment.Right;
            this._ViewSettingsButton.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this._ThumbnailsButton,
            this.dataFromSDFileToolStripMenuItem,
            this.dataCalculatedByDrawToolStripMenuItem,
            this.dataFromDGServiceToolStripMenuItem});
            this._ViewSettingsButton.Image = global::CALSARIX.Draw.Editor.Properties.Resources.ViewSettings;
            this._ViewSettingsButton.ImageTransparentColor = System.Drawing.Color.Magenta;
            this._ViewSettingsButton.Name = "_ViewSettingsButton";
            this._ViewSettingsButton.Size = new System.Drawing.Size(61, 33);
            this._ViewSettingsButton.Text = "View";
            // 
            // _ThumbnailsButton
            // 
            this._ThumbnailsButton.CheckOnClick = true;
            this._ThumbnailsButton.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
            this._ThumbnailsButton.Name = "_ThumbnailsButton";
            this._ThumbnailsButton.Size = new System.Drawing.Size(215, 22);
            this._ThumbnailsButton.Text = "Thumbnails";
            this._ThumbnailsButton.CheckStateChanged += new System.EventHandler(this._ThumbnailsButton_CheckStateChanged);
            // 
            // dataFromSDFileToolStripMenuItem
            // 
            this.dataFromSDFileToolStripMenuItem.Checked = true;
            this.dataFromSDFileToolStripMenuItem.CheckOnClick = true;
            this.dataFromSDFileToolStripMenuItem.CheckState = System.Windows.Forms.CheckState.Checked;
            this.dataFromSDFileToolStripMenuItem.Name = "dataFromSDFileToolStripMenuItem";
            this.dataFromSDFileToolStripMenuItem.Size = new System.Drawing.Size(215, 22);
            this.dataFromSDFileToolStripMenuItem.Text = "Data From SD File";
            this.dataFromSDFileToolStripMenuItem.CheckStateChanged += new System.EventHandler(this.dataFromSDFileToolStripMenuItem_CheckStateChanged);
            // 
            // dataCalculatedByDrawToolStripMenuItem
            // 
            this.dataCalculatedByDrawToolStripMenuItem.Checked = true;
            this.dataCalculatedByDrawToolStripMenuItem.CheckOnClick = true;
            this.dataCalculatedByDrawToolStripMenuItem.CheckState = System.Windows.Forms.CheckState.Checked;
            this.dataCalculatedByDrawToolStripMenuItem.Name = "dataCalculatedByDrawToolStripMenuItem";
            this.dataCalculatedByDrawToolStripMenuItem.Size = new System.Drawing.Size(215, 22);
            this.dataCalculatedByDrawToolStripMenuItem.Text = "Data Calculated by Draw";
            this.dataCalculatedByDrawToolStripMenuItem.CheckStateChanged += new System.EventHandler(this.dataCalculatedByDrawToolStripMenuItem_CheckStateChanged);
            // 
            // dataFromDGServiceToolStripMenuItem
            // 
            this.dataFromDGServiceToolStripMenuItem.Checked = true;
            this.dataFromDGServiceToolStripMenuItem.CheckOnClick = true;
            this.dataFromDGServiceToolStripMenuItem.CheckState = System.Windows.Forms.CheckState.Checked;
            this.dataFromDGServiceToolStripMenuItem.Name = "dataFromDGServiceToolStripMenuItem";
            this.dataFromDGServiceToolStripMenuItem.Size = new System.Drawing.Size(215, 22);
            this.dataFromDGServiceToolStripMenuItem.Text = "Data From DG Web Service";
            this.dataFromDGServiceToolStripMenuItem.CheckStateChanged += new System.EventHandler(this.dataFromDGServiceToolStripMenuItem_CheckStateChanged);
            // 
            // _SDToolBarDiscoveryButton
            // 
            this._SDToolBarDiscoveryButton.CheckOnClick = true;
            this._SDToolBarDiscoveryButton.Image = global::CALSARIX.Draw.Editor.Properties.Resources.power_icon;
            this._SDToolBarDiscoveryButton.ImageTransparentColor = System.Drawing.Color.Magenta;
            this._SDToolBarDiscoveryButton.Name = "_SDToolBarDiscoveryButton";
            this._SDToolBarDiscoveryButton.Size = new System.Drawing.Size(176, 33);
            this._SDToolBarDiscoveryButton.Text = "Availability in DiscoveryGate";
            this._SDToolBarDiscoveryButton.ToolTipText = "Turn ON/OFF to Check for the availability in Discovery Gate";
            this._SDToolBarDiscoveryButton.CheckStateChanged += new System.EventHandler(this._SDToolBarDiscoveryButton_CheckStateChanged);
            // 
            // toolStripSeparator1
            // 
            this.toolStripSeparator1.Name = "toolStripSeparator1";
            this.toolStripSeparator1.Size = new System.Drawing.Size(6, 36);
            // 
            // _SDListViewContextMenu
            // 
            this._SDListViewContextMenu.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this._SelectAllToolStripMenuItem,
            this._CopySelectedListViewtToolStripMenuItem,
            this._CopyValuesToolStripMenuItem});
            this._SDListViewContextMenu.Name = "contextMenuStrip1";
            this._SDListViewContextMenu.Size = new System.Drawing.Size(185, 70);
            // 
            // _SelectAllToolStripMenuItem
            // 
            this._SelectAllToolStripMenuItem.Name = "_SelectAllToolStripMenuItem";
            this._SelectAllToolStripMenuItem.Size = new System.Drawing.Size(184, 22);
            this._SelectAllToolStripMenuItem.Text = "Select All";
            this._SelectAllToolStripMenuItem.Click += new System.EventHandler(this.selectAllToolStripMenuItem_Click);
            // 
            // _CopySelectedListViewtToolStripMenuItem
            // 
            this._CopySelectedListViewtToolStripMenuItem.Name = "_CopySelectedListViewtToolStripMenuItem";
            this._CopySelectedListViewtToolStripMenuItem.Size = new System.Drawing.Size(184, 22);
            this._CopySelectedListViewtToolStripMenuItem.Text = "Copy Name/Value(s)";
            this._CopySelectedListViewtToolStripMenuItem.Click += new System.EventHandler(this.copySelectedListViewtToolStripMenuItem_Click);
            // 
            // _CopyValuesToolStripMenuItem
            // 
            this._CopyValuesToolStripMenuItem.Name = "_CopyValuesToolStripMenuItem";
            this._CopyValuesToolStripMenuItem.Size = new System.Drawing.Size(184, 22);
            this._CopyValuesToolStripMenuItem.Text = "Copy Value(s)";
            this._CopyValuesToolStripMenuItem.Click += new System.EventHandler(this.copyValueToolStripMenuItem_Click);
            // 
            // _SDFSplitContainer
            // 
            this._SDFSplitContainer.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
                        | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this._SDFSplitContainer.Location = new System.Drawing.Point(0, 39);
            this._SDFSplitContainer.Name = "_SDFSplitContainer";
            // 
            // _SDFSplitContainer.Panel1
            // 
            this._SDFSplitContainer.Panel1.Controls.Add(this._ThumbnailSplitContainer);
            // 
            // _SDFSplitContainer.Panel2
            // 
            this._SDFSplitContainer.Panel2.Controls.Add(this.panel2);
            this._SDFSplitContainer.Size = new System.Drawing.Size(721, 326);
            this._SDFSplitContainer.SplitterDistance = 400;
            this._SDFSplitContainer.TabIndex = 32;
            // 
            // _ThumbnailSplitContainer
            // 
            this._ThumbnailSplitContainer.Dock = System.Windows.Forms.DockStyle.Fill;
            this._ThumbnailSplitContainer.Location = new System.Drawing.Point(0, 0);
            this._ThumbnailSplitContainer.Name = "_ThumbnailSplitContainer";
            // 
            // _ThumbnailSplitContainer.Panel1
            // 
            this._ThumbnailSplitContainer.Panel1.Controls.Add(this._LoadingThumbNailsLabel);
            this._ThumbnailSplitContainer.Panel1.Controls.Add(this._LoadingThumbNailsPictureBox);
            this._ThumbnailSplitContainer.Panel1.Controls.Add(this._ThumbNailsListView);
            this._ThumbnailSplitContainer.Panel1Collapsed = true;
            // 
            // _ThumbnailSplitContainer.Panel2
            // 
            this._ThumbnailSplitContainer.Panel2.Controls.Add(this.panel1);
            this._ThumbnailSplitContainer.Size = new System.Drawing.Size(400, 326);
            this._ThumbnailSplitContainer.SplitterDistance = 113;
            this._ThumbnailSplitContainer.TabIndex = 0;
            // 
            // _LoadingThumbNailsLabel
            // 
            this._LoadingThumbNailsLabel.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
                        | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this._LoadingThumbNailsLabel.AutoSize = true;
            this._LoadingThumbNailsLabel.BackColor = System.Drawing.Color.White;
            this._LoadingThumbNailsLabel.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, ((System.Drawing.FontStyle)((System.Drawing.FontStyle.Bold | System.Drawing.FontStyle.Italic))), System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this._LoadingThumbNailsLabel.Location = new System.Drawing.Point(32, 152);
            this._LoadingThumbNailsLabel.Name = "_LoadingThumbNailsLabel";
            this._LoadingThumbNailsLabel.Size = new System.Drawing.Size(64, 13);
            this._LoadingThumbNailsLabel.TabIndex = 26;
            this._LoadingThumbNailsLabel.Text = "Loading...";
            this._LoadingThumbNailsLabel.Visible = false;
            // 
            // _LoadingThumbNailsPictureBox
            // 
            this._LoadingThumbNailsPictureBox.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
                        | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this._LoadingThumbNailsPictureBox.BackColor = System.Drawing.Color.White;
            this._LoadingThumbNailsPictureBox.Image = global::CALSARIX.Draw.Editor.Properties.Resources.Loading;
            this._LoadingThumbNailsPictureBox.Location = new System.Drawing.Point(40, 173);
            this._LoadingThumbNailsPictureBox.Name = "_LoadingThumbNailsPictureBox";
            this._LoadingThumbNailsPictureBox.Size = new System.Drawing.Size(32, 32);
            this._LoadingThumbNailsPictureBox.SizeMode = System.Windows.Forms.PictureBoxSizeMode.AutoSize;
            this._LoadingThumbNailsPictureBox.TabIndex = 25;
            this._LoadingThumbNailsPictureBox.TabStop = false;
            this._LoadingThumbNailsPictureBox.Visible = false;
            // 
            // _ThumbNailsListView
            // 
            this._ThumbNailsListView.Activation = System.Windows.Forms.ItemActivation.OneClick;
            this._ThumbNailsListView.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
                        | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this._ThumbNailsListView.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this._ThumbNailsListView.GridLines = true;
            this._ThumbNailsListView.HeaderStyle = System.Windows.Forms.ColumnHeaderStyle.None;
            this._ThumbNailsListView.HideSelection = false;
            this._ThumbNailsListView.Location = new System.Drawing.Point(0, 0);
            this._ThumbNailsListView.MultiSelect = false;
            this._ThumbNailsListView.Name = "_ThumbNailsListView";
            this._ThumbNailsListView.ShowGroups = false;
            this._ThumbNailsListView.Size = new System.Drawing.Size(113, 368);
            this._ThumbNailsListView.TabIndex = 24;
            this._ThumbNailsListView.UseCompatibleStateImageBehavior = false;
            this._ThumbNailsListView.SelectedIndexChanged += new System.EventHandler(this._ThumbNailsListView_SelectedIndexChanged);
            // 
            // panel2
            // 
            this.panel2.BackColor = System.Drawing.Color.White;
            this.panel2.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.panel2.Controls.Add(this._DGAvailable);
            this.panel2.Controls.Add(this._LoadingPictureBox);
            this.panel2.Controls.Add(this._DGServiceAvailabilityPictureBox);
            this.panel2.Controls.Add(this._MolPropertiesListView);
            this.panel2.Controls.Add(this._ToolTipLabel);
            this.panel2.Dock = System.Windows.Forms.DockStyle.Fill;
            this.panel2.Location = new System.Drawing.Point(0, 0);
            this.panel2.Name = "panel2";
            this.panel2.Size = new System.Drawing.Size(317, 326);
            this.panel2.TabIndex = 0;
            // 
            // _DGAvailable
            // 
            this._DGAvailable.Anchor = System.Windows.Forms.AnchorStyles.Bottom;
            this._DGAvailable.AutoSize = true;
            this._DGAvailable.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this._DGAvailable.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(0)))), ((int)(((byte)(192)))), ((int)(((byte)(0)))));
            this._DGAvailable.Location = new System.Drawing.Point(58, 302);
            this._DGAvailable.Name = "_DGAvailable";
            this._DGAvailable.Size = new System.Drawing.Size(197, 16);
            this._DGAvailable.TabIndex = 16;
            this._DGAvailable.Text = "Available in DiscoveryGate";
            this._DGAvailable.Visible = false;
            this._DGAvailable.VisibleChanged += new System.EventHandler(this.Label_VisibleChanged);
            // 
            // _LoadingPictureBox
            // 
            this._LoadingPictureBox.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this._LoadingPictureBox.Location = new System.Drawing.Point(0, 300);
            this._LoadingPictureBox.Name = "_LoadingPictureBox";
            this._LoadingPictureBox.Size = new System.Drawing.Size(33, 22);
            this._LoadingPictureBox.SizeMode = System.Windows.Forms.PictureBoxSizeMode.StretchImage;
            this._LoadingPictureBox.TabIndex = 19;
            this._LoadingPictureBox.TabStop = false;
            this._LoadingPictureBox.Visible = false;
            // 
            // _DGServiceAvailabilityPictureBox
            // 
            this._DGServiceAvailabilityPictureBox.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this._DGServiceAvailabilityPictureBox.Image = Resources.DGService;
            this._DGServiceAvailabilityPictureBox.Location = new System.Drawing.Point(286, 302);
            this._DGServiceAvailabilityPictureBox.Name = "_DGServiceAvailabilityPictureBox"; 
            this._DGServiceAvailabilityPictureBox.Size = new System.Drawing.Size(16, 16);
            this._DGServiceAvailabilityPictureBox.SizeMode = System.Windows.Forms.PictureBoxSizeMode.AutoSize;
            this._DGServiceAvailabilityPictureBox.TabIndex = 17;
            this._DGServiceAvailabilityPictureBox.TabStop = false;
            this._DGServiceAvailabilityPictureBox.Visible = false;
            // 
            // _MolPropertiesListView
            // 
            this._MolPropertiesListView.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
                        | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this._MolPropertiesListView.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this._MolPropertiesListView.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.MolpropColumn,
            this.MolValueColumn});
            this._MolPropertiesListView.ContextMenuStrip = this._SDListViewContextMenu;
            this._MolPropertiesListView.FullRowSelect = true;
            this._MolPropertiesListView.GridLines = true;
            listViewGroup1.Header = "Data Calculated by Draw";
            listViewGroup1.Name = "Data Calculated by Draw";
            listViewGroup2.Header = "Data From DG Web Service";
            listViewGroup2.Name = "Data From DG Web Service";
            listViewGroup3.Header = "Data From SD File";
            listViewGroup3.Name = "Data From SD File";
            this._MolPropertiesListView.Groups.AddRange(new System.Windows.Forms.ListViewGroup[] {
            listViewGroup1,
            listViewGroup2,
            listViewGroup3});
            this._MolPropertiesListView.HeaderStyle = System.Windows.Forms.ColumnHeaderStyle.Nonclickable;
            this._MolPropertiesListView.HideSelection = false;
            this._MolPropertiesListView.Location = new System.Drawing.Point(-1, 0);
            this._MolPropertiesListView.Name = "_MolPropertiesListView";
            this._MolPropertiesListView.ShowItemToolTips = true;
            this._MolPropertiesListView.Size = new System.Drawing.Size(317, 298);
            this._MolPropertiesListView.TabIndex = 12;
            this._MolPropertiesListView.UseCompatibleStateImageBehavior = false;
            this._MolPropertiesListView.View = System.Windows.Forms.View.Details;
            // 
            // MolpropColumn
            // 
            this.MolpropColumn.Text = "Property";
            this.MolpropColumn.Width = 93;
            // 
            // MolValueColumn
            // 
            this.MolValueColumn.Text = "Value";
            this.MolValueColumn.Width = 197;
            // 
            // _ToolTipLabel
            // 
            this._ToolTipLabel.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right;
            this._ToolTipLabel.AutoSize = true;
            this._ToolTipLabel.Location = new System.Drawing.Point(217, 305);
            this._ToolTipLabel.Name = "_ToolTipLabel";
            this._ToolTipLabel.Size = new System.Drawing.Size(33, 13);
            this._ToolTipLabel.TabIndex = 18;
            this._ToolTipLabel.Text = "`testtt";
            this._ToolTipLabel.Visible = false;
            this._ToolTipLabel.TextChanged += new System.EventHandler(this._ToolTipLabel_TextChanged);
            this._ToolTipLabel.VisibleChanged += new System.EventHandler(this.Label_VisibleChanged);
            // 
            // _bgwLoadData
            // 
            this._bgwLoadData.WorkerSupportsCancellation = true;
            this._bgwLoadData.DoWork += new System.ComponentModel.DoWorkEventHandler(this._bgwLoadData_DoWork);
            this._bgwLoadData.RunWorkerCompleted += new System.ComponentModel.RunWorkerCompletedEventHandler(this._bgwLoadData_RunWorkerCompleted);
            // 
            // _bgwStartup
            // 
            this._bgwStartup.WorkerReportsProgress = true;
            this._bgwStartup.DoWork += new System.ComponentModel.DoWorkEventHandler(this._bgwStartup_DoWork);
            this._bgwStartup.ProgressChanged += new System.ComponentModel.ProgressChangedEventHandler(this._bgwStartup_ProgressChanged);
            this._bgwStartup.RunWorkerCompleted += new System.ComponentModel.RunWorkerCompletedEventHandler(this._bgwStartup_RunWorkerCompleted);
            // 
            // _bgwSDFLoader
            // 
            this._bgwSDFLoader.WorkerReportsProgress = true;
            this._bgwSDFLoader.WorkerSupportsCancellation = true;
            this._bgwSDFLoader.DoWork += new System.ComponentModel.DoWorkEventHandler(this._bgwSDFLoader_DoWork);
            this._bgwSDFLoader.ProgressChanged += new System.ComponentModel.ProgressChangedEventHandler(this._bgwSDFLoader_ProgressChanged);
            this._bgwSDFLoader.RunWorkerCompleted += new System.ComponentModel.RunWorkerCompletedEventHandler(this._bgwSDFLoader_RunWorkerCompleted);
            // 
            // _bgwLoadThumbNails
            // 
            this._bgwLoadThumbNails.WorkerSupportsCancellation = true;
            this._bgwLoadThumbNails.DoWork += new System.ComponentModel.DoWorkEventHandler(this._bgwLoadThumbNails_DoWork);
            this._bgwLoadThumbNails.RunWorkerCompleted += new System.ComponentModel.RunWorkerCompletedEventHandler(this._bgwLoadThumbNails_RunWorkerCompleted);
            // 
            // panel1
            // 
            this.panel1.Controls.Add(this.panel3);
            this.panel1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.panel1.Location = new System.Drawing.Point(0, 0);
            this.panel1.Name = "panel1";
            this.panel1.Size = new System.Drawing.Size(400, 326);
            this.panel1.TabIndex = 0;
            // 
            // panel3
            // 
            this.panel3.BackColor = System.Drawing.SystemColors.Window;
            this.panel3.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.panel3.Controls.Add(this.renSDF);
            this.panel3.Controls.Add(this._CountTextBox);
            this.panel3.Controls.Add(this._TotalCount);
            this.panel3.Controls.Add(this._RecordLabel);
            this.panel3.Controls.Add(this._NextButton);
            this.panel3.Controls.Add(this._PrevButton);
            this.panel3.Dock = System.Windows.Forms.DockStyle.Fill;
            this.panel3.Location = new System.Drawing.Point(0, 0);
            this.panel3.Name = "panel3";
            this.panel3.Size = new System.Drawing.Size(400, 326);
            this.panel3.TabIndex = 25;
            // 
            // renSDF
            // 
            this.renSDF.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
                        | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.renSDF.AutoSizeStructure = true;
            this.renSDF.BinHexSketch = resources.GetString("renSDF.BinHexSketch");
            this.renSDF.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.renSDF.ChimeString = null;
            this.renSDF.CopyingEnabled = true;
            this.renSDF.DisplayOnEmpty = null;
            this.renSDF.FileName = null;
            this.renSDF.HighlightInfo = "";
            this.renSDF.IsBitmapFromOLE = false;
            this.renSDF.Location = new System.Drawing.Point(-1, 0);
            molecule1.ArrowDir = ((CALSARIX.Draw.ArrowDirType)(0));
            molecule1.ArrowStyle = ((CALSARIX.Draw.ArrowStyleType)(0));
            molecule1.AtomValenceDisplay = true;
            molecule1.BaseFormBoxSetting = (int)System.Windows.Forms.ButtonBorderStyle.None;
            molecule1.BondLineThickness = 0D;
            molecule1.CarbonLabelDisplay = false;
            molecule1.ChemLabelFont = null;
            molecule1.ChemLabelFontString = "(none)";
            molecule1.ColorAtomsByTypeInSketch = false;
            molecule1.ConfigLabelFont = null;
            molecule1.ConfigLabelFontString = "(none)";
            molecule1.ConvertRingBondIntoOneToMany = false;
            molecule1.Coords = ((CALSARIX.Draw.Utils.Point3d[])(null));
            molecule1.DashSpacing = 0.1D;
            molecule1.DisableAgeUp = false;
            molecule1.DisplaySinCys = false;
            molecule1.DisplaySulfurInCysSequence = false;
            molecule1.DoubleBondWidth = 0.18D;
            molecule1.FailedArrow = ((CALSARIX.Draw.FailedArrowType)(0));
            molecule1.FillColor = System.Drawing.Color.Empty;
            molecule1.FillStyle = CALSARIX.Draw.ChemGraphicsObject.FillStyles.NONE;
            molecule1.ForeColor = System.Drawing.Color.Empty;
            molecule1.ForeColorString = "";
            molecule1.ForSubsequenceQuery = false;
            molecule1.HighlightChildren = "";
            molecule1.HighlightColor = System.Drawing.Color.Blue;
            molecule1.HydrogenDisplayMode = ((CALSARIX.Draw.Renderer.Preferences.HydrogenDisplayMode)(0));
            molecule1.Id = 219;
            molecule1.Initial = "";
            molecule1.IsAModel = false;
            molecule1.IsARotatedModel = false;
            molecule1.KeepRSLabelsInSketch = true;
            molecule1.LastModifyChemText = -1;
            molecule1.MaintainXMLChildOrderFlag = false;
            molecule1.MustPerceiveStereo = true;
            molecule1.PenColor = System.Drawing.Color.Empty;
            molecule1.PenStyle = System.Drawing.Drawing2D.DashStyle.Solid;
            molecule1.PenStyleToken = ((byte)(0));
            molecule1.PenWidth = ((byte)(0));
            molecule1.PenWidthUnit = ((CALSARIX.Draw.ChemGraphicsObject.PenWidthUnits)(0));
            molecule1.RefId = 219;
            molecule1.Replaced = false;
            molecule1.RgroupCleeanUpNeeded = false;
            molecule1.RgroupLabelsPresentFlag = false;
            molecule1.RLabelAtAbsCenter = "R";
            molecule1.RLabelAtAndCenter = "R*";
            molecule1.RLabelAtOrCenter = "(R)";
            molecule1.ScaleLabelsToBondLength = false;
            molecule1.Selected = false;
            molecule1.SequenceDictionary = ((System.Collections.Generic.Dictionary<int, System.Collections.Generic.List<CALSARIX.Draw.Chemistry.Sgroup>>)(null));
            molecule1.SequenceNeedsRealign = false;
            molecule1.SequenceView = CALSARIX.Draw.Chemistry.Molecule.SequenceViewEnum.StructureView;
            molecule1.Size = 0;
            molecule1.SkcWritten = false;
            molecule1.SkNumber = ((short)(0));
            molecule1.SLabelAtAbsCenter = "S";
            molecule1.SLabelAtAndCenter = "S*";
            molecule1.SLabelAtOrCenter = "(S)";
            molecule1.StandardBondLength = 0D;
            molecule1.StereoChemistryMode = CALSARIX.Draw.Chemistry.Molecule.StereoChemistryModeEnum.Absolute;
            molecule1.Tag = null;
            molecule1.TextBorder = 0.1D;
            molecule1.Transparent = false;
            molecule1.UndoableEditListener = null;
            molecule1.WedgeWidth = 0.1D;
            molecule1.ZLayer = -99785;
            this.renSDF.Molecule = molecule1;
            this.renSDF.MolfileString = "";
            this.renSDF.Name = "renSDF";
            this.renSDF.PastingEnabled = false;
            this.renSDF.Preferences = displayPreferences1;
            this.renSDF.PreferencesFileName = "default.xml";
            this.renSDF.RendererBorderStyle = System.Windows.Forms.ButtonBorderStyle.Inset;
            this.renSDF.Size = new System.Drawing.Size(399, 297);
            this.renSDF.SketchString = resources.GetString("renSDF.SketchString");
            this.renSDF.SmilesString = "";
            this.renSDF.TabIndex = 11;
            this.renSDF.URLEncodedMolfileString = "";
            // 
            // _CountTextBox
            // 
            this._CountTextBox.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this._CountTextBox.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this._CountTextBox.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this._CountTextBox.ForeColor = System.Drawing.Color.Blue;
            this._CountTextBox.Location = new System.Drawing.Point(48, 301);
            this._CountTextBox.Name = "_CountTextBox";
            this._CountTextBox.Size = new System.Drawing.Size(36, 20);
            this._CountTextBox.TabIndex = 21;
            this._CountTextBox.Text = "0";
            this._CountTextBox.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this._CountTextBox_KeyPress);
            // 
            // _TotalCount
            // 
            this._TotalCount.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this._TotalCount.AutoSize = true;
            this._TotalCount.ForeColor = System.Drawing.Color.Blue;
            this._TotalCount.Location = new System.Drawing.Point(85, 304);
            this._TotalCount.Name = "_TotalCount";
            this._TotalCount.Size = new System.Drawing.Size(28, 13);
            this._TotalCount.TabIndex = 22;
            this._TotalCount.Text = "of ...";
            this._TotalCount.TextAlign = System.Drawing.ContentAlignment.TopRight;
            // 
            // _RecordLabel
            // 
            this._RecordLabel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this._RecordLabel.AutoSize = true;
            this._RecordLabel.ForeColor = System.Drawing.Color.Blue;
            this._RecordLabel.Location = new System.Drawing.Point(3, 304);
            this._RecordLabel.Name = "_RecordLabel";
            this._RecordLabel.Size = new System.Drawing.Size(42, 13);
            this._RecordLabel.TabIndex = 9;
            this._RecordLabel.Text = "Record";
            this._RecordLabel.TextAlign = System.Drawing.ContentAlignment.TopRight;
            // 
            // _NextButton
            // 
            this._NextButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this._NextButton.Enabled = false;
            this._NextButton.Location = new System.Drawing.Point(321, 298);
            this._NextButton.Name = "_NextButton";
            this._NextButton.Size = new System.Drawing.Size(77, 24);
            this._NextButton.TabIndex = 7;
            this._NextButton.Text = "Next... >";
            this._toolTip1.SetToolTip(this._NextButton, "Hold CTRL key and click to move to last record");
            this._NextButton.UseVisualStyleBackColor = true;
            this._NextButton.Click += new System.EventHandler(this._NextButton_Click);
            // 
            // _PrevButton
            // 
            this._PrevButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this._PrevButton.Enabled = false;
            this._PrevButton.Location = new System.Drawing.Point(245, 298);
            this._PrevButton.Name = "_PrevButton";
            this._PrevButton.Size = new System.Drawing.Size(77, 24);
            this._PrevButton.TabIndex = 8;
            this._PrevButton.Text = "< Prev...";
            this._toolTip1.SetToolTip(this._PrevButton, "Hold CTRL key and click to move to first record");
            this._PrevButton.UseVisualStyleBackColor = true;
            this._PrevButton.Click += new System.EventHandler(this._PrevButton_Click);
            // 
            // SDFUtility
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(721, 372);
            this.Controls.Add(this._SDToolBar);
            this.Controls.Add(this._SDFSplitContainer);
            this.MinimizeBox = false;
            this.MinimumSize = new System.Drawing.Size(737, 410);
            this.Name = "SDFUtility";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Show;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "SD File Viewer";
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.SDFUtility_FormClosing);
            this._SDToolBar.ResumeLayout(false);
            this._SDToolBar.PerformLayout();
            this._SDListViewContextMenu.ResumeLayout(false);
            this._SDFSplitContainer.Panel1.ResumeLayout(false);
            this._SDFSplitContainer.Panel2.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this._SDFSplitContainer)).EndInit();
            this._SDFSplitContainer.ResumeLayout(false);
            this._ThumbnailSplitContainer.Panel1.ResumeLayout(false);
            this._ThumbnailSplitContainer.Panel1.PerformLayout();
            this._ThumbnailSplitContainer.Panel2.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this._ThumbnailSplitContainer)).EndInit();
            this._ThumbnailSplitContainer.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this._LoadingThumbNailsPictureBox)).EndInit();
            this.panel2.ResumeLayout(false);
            this.panel2.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this._LoadingPictureBox)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this._DGServiceAvailabilityPictureBox)).EndInit();
            this.panel1.ResumeLayout(false);
            this.panel3.ResumeLayout(false);
            this.panel3.PerformLayout();
            this.ResumeLayout(false);

        }

        #endregion

    }
}
