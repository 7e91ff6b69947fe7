using CALSARIX.Draw.Editor.Properties;

namespace CALSARIX.Draw.Modules.Editor.Actions.PipelinePilot
{
    partial class PipelinePilotDialogEx
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(PipelinePilotDialogEx));
            this.splitContainer1 = new System.Windows.Forms.SplitContainer();
            this._MainTabControl = new System.Windows.Forms.TabControl();
            this._SettingsTabPage = new System.Windows.Forms.TabPage();
            this._SettingsPanel = new System.Windows.Forms.Panel();
            this._LogListBox = new System.Windows.Forms.ListBox();
            this.dummylabel = new System.Windows.Forms.Label();
            this._ConnectionTypeComboBox = new System.Windows.Forms.ComboBox();
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this._SaveInfoCheckBox = new System.Windows.Forms.CheckBox();
            this._PasswordTextBox = new System.Windows.Forms.TextBox();
            this._PasswordLabel = new System.Windows.Forms.Label();
            this._UserNameTextBox = new System.Windows.Forms.TextBox();
            this._UserNameLabel = new System.Windows.Forms.Label();
            this._ConnectionTypeLabel = new System.Windows.Forms.Label();
            this._LogLabel = new System.Windows.Forms.Label();
            this._LoginButton = new System.Windows.Forms.Button();
            this._ProtocolRootTextBox = new System.Windows.Forms.TextBox();
            this._RootLabel = new System.Windows.Forms.Label();
            this._ServerTextBox = new System.Windows.Forms.TextBox();
            this._URLLabel = new System.Windows.Forms.Label();
            this._ProtocolsTabPage = new System.Windows.Forms.TabPage();
            this._ProtocolsTreeView = new System.Windows.Forms.TreeView();
            this._TreeImageList = new System.Windows.Forms.ImageList(this.components);
            this._ToolStrip = new System.Windows.Forms.ToolStrip();
            this.toolStripLabel1 = new System.Windows.Forms.ToolStripLabel();
            this._RunProtocolButton = new System.Windows.Forms.ToolStripButton();
            this._ParametersTabpage = new System.Windows.Forms.TabPage();
            this._ParameterPanel = new System.Windows.Forms.Panel();
            this.toolStrip2 = new System.Windows.Forms.ToolStrip();
            this.toolStripLabel4 = new System.Windows.Forms.ToolStripLabel();
            this._RunProtocolWithParamButton = new System.Windows.Forms.ToolStripButton();
            this._TabImageList = new System.Windows.Forms.ImageList(this.components);
            this.splitContainer2 = new System.Windows.Forms.SplitContainer();
            this._ResultsPanel = new System.Windows.Forms.Panel();
            this._HelpAndPreviewTabControl = new System.Windows.Forms.TabControl();
            this._HelpTabPage = new System.Windows.Forms.TabPage();
            this._HelpBrowser = new System.Windows.Forms.WebBrowser();
            this._PreviewTabPage = new System.Windows.Forms.TabPage();
            this._Renderer = new CALSARIX.Draw.Renderer.Renderer();
            this.toolStrip1 = new System.Windows.Forms.ToolStrip();
            this.toolStripLabel2 = new System.Windows.Forms.ToolStripLabel();
            this._AddToCanvasButton = new System.Windows.Forms.ToolStripButton();
            this._ErrorProvider = new System.Windows.Forms.ErrorProvider(this.components);
            this._StatusLabel = new System.Windows.Forms.ToolStripStatusLabel();
            this.toolStripStatusLabel2 = new System.Windows.Forms.ToolStripStatusLabel();
            this._ProgressBar = new System.Windows.Forms.ToolStripProgressBar();
            this._StatusStrip = new System.Windows.Forms.StatusStrip();
            this._RunProtocolBgWorker = new System.ComponentModel.BackgroundWorker();
            this.toolStripLabel3 = new System.Windows.Forms.ToolStripLabel();
            this.toolStripButton1 = new System.Windows.Forms.ToolStripButton();
            this.splitContainer1.Panel1.SuspendLayout();
            this.splitContainer1.Panel2.SuspendLayout();
            this.splitContainer1.SuspendLayout();
            this._MainTabControl.SuspendLayout();
            this._SettingsTabPage.SuspendLayout();
            this._SettingsPanel.SuspendLayout();
            this.groupBox1.SuspendLayout();
            this._ProtocolsTabPage.SuspendLayout();
            this._ToolStrip.SuspendLayout();
            this._ParametersTabpage.SuspendLayout();
            this.toolStrip2.SuspendLayout();
            this.splitContainer2.Panel1.SuspendLayout();
            this.splitContainer2.Panel2.SuspendLayout();
            this.splitContainer2.SuspendLayout();
            this._HelpAndPreviewTabControl.SuspendLayout();
            this._HelpTabPage.SuspendLayout();
            this._PreviewTabPage.SuspendLayout();
            this.toolStrip1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this._ErrorProvider)).BeginInit();
            this._StatusStrip.SuspendLayout();
            this.SuspendLayout();
            // 
            // splitContainer1
            // 
            this.splitContainer1.BackColor = System.Drawing.SystemColors.Control;
            this.splitContainer1.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.splitContainer1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.splitContainer1.Location = new System.Drawing.Point(0, 0);
            this.splitContainer1.Name = "splitContainer1";
            // 
            // splitContainer1.Panel1
            // 
            this.splitContainer1.Panel1.BackColor = System.Drawing.SystemColors.Control;
            this.splitContainer1.Panel1.Controls.Add(this._MainTabControl);
            // 
            // splitContainer1.Panel2
            // 
            this.splitContainer1.Panel2.BackColor = System.Drawing.Color.Transparent;
            this.splitContainer1.Panel2.Controls.Add(this.splitContainer2);
            this.splitContainer1.Panel2.Controls.Add(this.toolStrip1);
            this.splitContainer1.Size = new System.Drawing.Size(709, 350);
            this.splitContainer1.SplitterDistance = 345;
            this.splitContainer1.TabIndex = 2;
            // 
            // _MainTabControl
            // 
            this._MainTabControl.Alignment = System.Windows.Forms.TabAlignment.Bottom;
            this._MainTabControl.Controls.Add(this._SettingsTabPage);
            this._MainTabControl.Controls.Add(this._ProtocolsTabPage);
            this._MainTabControl.Controls.Add(this._ParametersTabpage);
            this._MainTabControl.Dock = System.Windows.Forms.DockStyle.Fill;
            this._MainTabControl.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this._MainTabControl.ImageList = this._TabImageList;
            this._MainTabControl.Location = new System.Drawing.Point(0, 0);
            this._MainTabControl.Name = "_MainTabControl";
            this._MainTabControl.SelectedIndex = 0;
            this._MainTabControl.Size = new System.Drawing.Size(343, 348);
            this._MainTabControl.TabIndex = 0;
            // 
            // _SettingsTabPage
            // 
            this._SettingsTabPage.BackColor = System.Drawing.SystemColors.Control;
            this._SettingsTabPage.Controls.Add(this._SettingsPanel);
            this._SettingsTabPage.ImageIndex = 0;
            this._SettingsTabPage.Location = new System.Drawing.Point(4, 4);
            this._SettingsTabPage.Name = "_SettingsTabPage";
            this._SettingsTabPage.Padding = new System.Windows.Forms.Padding(3);
            this._SettingsTabPage.Size = new System.Drawing.Size(335, 320);
            this._SettingsTabPage.TabIndex = 0;
            this._SettingsTabPage.Text = "Settings";
            // 
            // _SettingsPanel
            // 
            this._SettingsPanel.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this._SettingsPanel.BackColor = System.Drawing.SystemColors.Control;
            this._SettingsPanel.Controls.Add(this._LogListBox);
            this._SettingsPanel.Controls.Add(this.dummylabel);
            this._SettingsPanel.Controls.Add(this._ConnectionTypeComboBox);
            this._SettingsPanel.Controls.Add(this.groupBox1);
            this._SettingsPanel.Controls.Add(this._ConnectionTypeLabel);
            this._SettingsPanel.Controls.Add(this._LogLabel);
            this._SettingsPanel.Controls.Add(this._LoginButton);
            this._SettingsPanel.Controls.Add(this._ProtocolRootTextBox);
            this._SettingsPanel.Controls.Add(this._RootLabel);
            this._SettingsPanel.Controls.Add(this._ServerTextBox);
            this._SettingsPanel.Controls.Add(this._URLLabel);
            this._SettingsPanel.Location = new System.Drawing.Point(3, 3);
            this._SettingsPanel.Name = "_SettingsPanel";
            this._SettingsPanel.Size = new System.Drawing.Size(330, 314);
            this._SettingsPanel.TabIndex = 0;
            // 
            // _LogListBox
            // 
            this._LogListBox.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this._LogListBox.FormattingEnabled = true;
            this._LogListBox.HorizontalScrollbar = true;
            this._LogListBox.IntegralHeight = false;
            this._LogListBox.ItemHeight = 15;
            this._LogListBox.Location = new System.Drawing.Point(3, 263);
            this._LogListBox.Name = "_LogListBox";
            this._LogListBox.Size = new System.Drawing.Size(315, 48);
            this._LogListBox.TabIndex = 8;
            // 
            // dummylabel
            // 
            this.dummylabel.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.dummylabel.BackColor = System.Drawing.SystemColors.ActiveCaptionText;
            this.dummylabel.Location = new System.Drawing.Point(-2, 244);
            this.dummylabel.Name = "dummylabel";
            this.dummylabel.Size = new System.Drawing.Size(330, 1);
            this.dummylabel.TabIndex = 15;
            // 
            // _ConnectionTypeComboBox
            // 
            this._ConnectionTypeComboBox.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this._ConnectionTypeComboBox.BackColor = System.Drawing.SystemColors.Window;
            this._ConnectionTypeComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this._ConnectionTypeComboBox.FormattingEnabled = true;
            this._ConnectionTypeComboBox.Items.AddRange(new object[] {
            "Use User Name and Password",
            "Use Windows Credentials"});
            this._ConnectionTypeComboBox.Location = new System.Drawing.Point(3, 107);
            this._ConnectionTypeComboBox.Name = "_ConnectionTypeComboBox";
            this._ConnectionTypeComboBox.Size = new System.Drawing.Size(315, 23);
            this._ConnectionTypeComboBox.TabIndex = 3;
            this._ConnectionTypeComboBox.SelectedIndexChanged += new System.EventHandler(this._ConnectionTypeComboBox_SelectedIndexChanged);
            // 
            // groupBox1
            // 
            this.groupBox1.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.groupBox1.Controls.Add(this._SaveInfoCheckBox);
            this.groupBox1.Controls.Add(this._PasswordTextBox);
            this.groupBox1.Controls.Add(this._PasswordLabel);
            this.groupBox1.Controls.Add(this._UserNameTextBox);
            this.groupBox1.Controls.Add(this._UserNameLabel);
            this.groupBox1.Location = new System.Drawing.Point(3, 129);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.Size = new System.Drawing.Size(315, 82);
            this.groupBox1.TabIndex = 18;
            this.groupBox1.TabStop = false;
            // 
            // _SaveInfoCheckBox
            // 
            this._SaveInfoCheckBox.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left)));
            this._SaveInfoCheckBox.AutoSize = true;
            this._SaveInfoCheckBox.Checked = true;
            this._SaveInfoCheckBox.CheckState = System.Windows.Forms.CheckState.Checked;
            this._SaveInfoCheckBox.Location = new System.Drawing.Point(6, 58);
            this._SaveInfoCheckBox.Name = "_SaveInfoCheckBox";
            this._SaveInfoCheckBox.Size = new System.Drawing.Size(148, 19);
            this._SaveInfoCheckBox.TabIndex = 6;
            this._SaveInfoCheckBox.Text = "Save login information";
            this._SaveInfoCheckBox.UseVisualStyleBackColor = true;
            // 
            // _PasswordTextBox
            // 
            this._PasswordTextBox.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this._PasswordTextBox.Location = new System.Drawing.Point(162, 31);
            this._PasswordTextBox.Name = "_PasswordTextBox";
            this._PasswordTextBox.Size = new System.Drawing.Size(136, 21);
            this._PasswordTextBox.TabIndex = 5;
            this._PasswordTextBox.UseSystemPasswordChar = true;
            // 
            // _PasswordLabel
            // 
            this._PasswordLabel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this._PasswordLabel.AutoSize = true;
            this._PasswordLabel.Location = new System.Drawing.Point(159, 14);
            this._PasswordLabel.Name = "_PasswordLabel";
            this._PasswordLabel.Size = new System.Drawing.Size(64, 15);
            this._PasswordLabel.TabIndex = 10;
            this._PasswordLabel.Text = "Password:";
            // 
            // _UserNameTextBox
            // 
            this._UserNameTextBox.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left)));
            this._UserNameTextBox.Location = new System.Drawing.Point(6, 31);
            this._UserNameTextBox.Name = "_UserNameTextBox";
            this._UserNameTextBox.Size = new System.Drawing.Size(136, 21);
            this._UserNameTextBox.TabIndex = 4;
            // 
            // _UserNameLabel
            // 
            this._UserNameLabel.AutoSize = true;
            this._UserNameLabel.Location = new System.Drawing.Point(3, 14);
            this._UserNameLabel.Name = "_UserNameLabel";
            this._UserNameLabel.Size = new System.Drawing.Size(73, 15);
            this._UserNameLabel.TabIndex = 8;
            this._UserNameLabel.Text = "User Name:";
            // 
            // _ConnectionTypeLabel
            // 
            this._ConnectionTypeLabel.AutoSize = true;
            this._ConnectionTypeLabel.Location = new System.Drawing.Point(3, 89);
            this._ConnectionTypeLabel.Name = "_ConnectionTypeLabel";
            this._ConnectionTypeLabel.Size = new System.Drawing.Size(107, 15);
            this._ConnectionTypeLabel.TabIndex = 16;
            this._ConnectionTypeLabel.Text = "Connection Mode:";
            // 
            // _LogLabel
            // 
            this._LogLabel.AutoSize = true;
            this._LogLabel.Location = new System.Drawing.Point(3, 245);
            this._LogLabel.Name = "_LogLabel";
            this._LogLabel.Size = new System.Drawing.Size(37, 15);
            this._LogLabel.TabIndex = 13;
            this._LogLabel.Text = "Logs:";
            // 
            // _LoginButton
            // 
            this._LoginButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this._LoginButton.Image = global::CALSARIX.Draw.Editor.Properties.Resources.Login;
            this._LoginButton.Location = new System.Drawing.Point(225, 215);
            this._LoginButton.Name = "_LoginButton";
            this._LoginButton.Size = new System.Drawing.Size(93, 25);
            this._LoginButton.TabIndex = 7;
            this._LoginButton.Text = "Login";
            this._LoginButton.TextImageRelation = System.Windows.Forms.TextImageRelation.ImageBeforeText;
            this._LoginButton.UseVisualStyleBackColor = true;
            this._LoginButton.Click += new System.EventHandler(this._LoginButton_Click);
            // 
            // _ProtocolRootTextBox
            // 
            this._ProtocolRootTextBox.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this._ProtocolRootTextBox.Enabled = false;
            this._ProtocolRootTextBox.Location = new System.Drawing.Point(3, 66);
            this._ProtocolRootTextBox.Name = "_ProtocolRootTextBox";
            this._ProtocolRootTextBox.Size = new System.Drawing.Size(315, 21);
            this._ProtocolRootTextBox.TabIndex = 2;
            this._ProtocolRootTextBox.TextChanged += new System.EventHandler(this._ProtocolRootTextBox_TextChanged);
            // 
            // _RootLabel
            // 
            this._RootLabel.AutoSize = true;
            this._RootLabel.Location = new System.Drawing.Point(3, 48);
            this._RootLabel.Name = "_RootLabel";
            this._RootLabel.Size = new System.Drawing.Size(84, 15);
            this._RootLabel.TabIndex = 2;
            this._RootLabel.Text = "Protocol Root:";
            // 
            // _ServerTextBox
            // 
            this._ServerTextBox.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this._ServerTextBox.Location = new System.Drawing.Point(3, 23);
            this._ServerTextBox.Name = "_ServerTextBox";
            this._ServerTextBox.Size = new System.Drawing.Size(315, 21);
            this._ServerTextBox.TabIndex = 1;
            this._ServerTextBox.TextChanged += new System.EventHandler(this._ServerTextBox_TextChanged);
            // 
            // _URLLabel
            // 
            this._URLLabel.AutoSize = true;
            this._URLLabel.Location = new System.Drawing.Point(2, 5);
            this._URLLabel.Name = "_URLLabel";
            this._URLLabel.Size = new System.Drawing.Size(148, 15);
            this._URLLabel.TabIndex = 0;
            this._URLLabel.Text = "Pipeline Pilot Server URL:";
            // 
            // _ProtocolsTabPage
            // 
            this._ProtocolsTabPage.BackColor = System.Drawing.SystemColors.Control;
            this._ProtocolsTabPage.Controls.Add(this._ProtocolsTreeView);
            this._ProtocolsTabPage.Controls.Add(this._ToolStrip);
            this._ProtocolsTabPage.ImageIndex = 1;
            this._ProtocolsTabPage.Location = new System.Drawing.Point(4, 4);
            this._ProtocolsTabPage.Name = "_ProtocolsTabPage";
            this._ProtocolsTabPage.Padding = new System.Windows.Forms.Padding(3);
            this._ProtocolsTabPage.Size = new System.Drawing.Size(335, 320);
            this._ProtocolsTabPage.TabIndex = 1;
            this._ProtocolsTabPage.Text = "Protocols";
            // 
            // _ProtocolsTreeView
            // 
            this._ProtocolsTreeView.AccessibleName = "";
            this._ProtocolsTreeView.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this._ProtocolsTreeView.Dock = System.Windows.Forms.DockStyle.Fill;
            this._ProtocolsTreeView.HideSelection = false;
            this._ProtocolsTreeView.ImageIndex = 0;
            this._ProtocolsTreeView.ImageList = this._TreeImageList;
            this._ProtocolsTreeView.Location = new System.Drawing.Point(3, 28);
            this._ProtocolsTreeView.Name = "_ProtocolsTreeView";
            this._ProtocolsTreeView.SelectedImageIndex = 0;
            this._ProtocolsTreeView.Size = new System.Drawing.Size(329, 289);
            this._ProtocolsTreeView.TabIndex = 4;
            this._ProtocolsTreeView.NodeMouseDoubleClick += new System.Windows.Forms.TreeNodeMouseClickEventHandler(this._ProtocolsTreeView_NodeMouseDoubleClick);
            this._ProtocolsTreeView.AfterSelect += new System.Windows.Forms.TreeViewEventHandler(this._ProtocolsTreeView_AfterSelect);
            // 
            // _TreeImageList
            // 
            this._TreeImageList.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("_TreeImageList.ImageStream")));
            this._TreeImageList.TransparentColor = System.Drawing.Color.Transparent;
            this._TreeImageList.Images.SetKeyName(0, "folder.png");
            this._TreeImageList.Images.SetKeyName(1, "PP_Protocol.png");
            // 
            // _ToolStrip
            // 
            this._ToolStrip.AutoSize = false;
            this._ToolStrip.GripStyle = System.Windows.Forms.ToolStripGripStyle.Hidden;
            this._ToolStrip.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.toolStripLabel1,
            this._RunProtocolButton});
            this._ToolStrip.Location = new System.Drawing.Point(3, 3);
            this._ToolStrip.Name = "_ToolStrip";
            this._ToolStrip.RenderMode = System.Windows.Forms.ToolStripRenderMode.Professional;
            this._ToolStrip.Size = new System.Drawing.Size(329, 25);
            this._ToolStrip.TabIndex = 3;
            this._ToolStrip.Text = "toolStrip1";
            // 
            // toolStripLabel1
            // 
            this.toolStripLabel1.Name = "toolStripLabel1";
            this.toolStripLabel1.Size = new System.Drawing.Size(117, 22);
            this.toolStripLabel1.Text = "Available Protocols...";
            // 
            // _RunProtocolButton
            // 
            this._RunProtocolButton.Alignment = System.Windows.Forms.ToolStripItemAlignment.Right;
            this._RunProtocolButton.BackColor = System.Drawing.SystemColors.GradientInactiveCaption;
            this._RunProtocolButton.Enabled = false;
            this._RunProtocolButton.Image = global::CALSARIX.Draw.Editor.Properties.Resources.RunProtocol;
            this._RunProtocolButton.ImageTransparentColor = System.Drawing.Color.Magenta;
            this._RunProtocolButton.Name = "_RunProtocolButton";
            this._RunProtocolButton.Size = new System.Drawing.Size(48, 22);
            this._RunProtocolButton.Text = "Run";
            this._RunProtocolButton.ToolTipText = "Run Protocol";
            this._RunProtocolButton.Click += new System.EventHandler(this._RunProtocolButton_Click);
            // 
            // _ParametersTabpage
            // 
            this._ParametersTabpage.BackColor = System.Drawing.SystemColors.Control;
            this._ParametersTabpage.Controls.Add(this._ParameterPanel);
            this._ParametersTabpage.Controls.Add(this.toolStrip2);
            this._ParametersTabpage.ImageIndex = 2;
            this._ParametersTabpage.Location = new System.Drawing.Point(4, 4);
            this._ParametersTabpage.Name = "_ParametersTabpage";
            this._ParametersTabpage.Padding = new System.Windows.Forms.Padding(3);
            this._ParametersTabpage.Size = new System.Drawing.Size(335, 320);
            this._ParametersTabpage.TabIndex = 2;
            this._ParametersTabpage.Text = "Parameters";
            // 
            // _ParameterPanel
            // 
            this._ParameterPanel.AutoScroll = true;
            this._ParameterPanel.Dock = System.Windows.Forms.DockStyle.Fill;
            this._ParameterPanel.Location = new System.Drawing.Point(3, 28);
            this._ParameterPanel.Name = "_ParameterPanel";
            this._ParameterPanel.Size = new System.Drawing.Size(329, 289);
            this._ParameterPanel.TabIndex = 5;
            // 
            // toolStrip2
            // 
            this.toolStrip2.AutoSize = false;
            this.toolStrip2.GripStyle = System.Windows.Forms.ToolStripGripStyle.Hidden;
            this.toolStrip2.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.toolStripLabel4,
            this._RunProtocolWithParamButton});
            this.toolStrip2.Location = new System.Drawing.Point(3, 3);
            this.toolStrip2.Name = "toolStrip2";
            this.toolStrip2.RenderMode = System.Windows.Forms.ToolStripRenderMode.Professional;
            this.toolStrip2.Size = new System.Drawing.Size(329, 25);
            this.toolStrip2.TabIndex = 4;
            this.toolStrip2.Text = "toolStrip1";
            // 
            // toolStripLabel4
            // 
            this.toolStripLabel4.Name = "toolStripLabel4";
            this.toolStripLabel4.Size = new System.Drawing.Size(106, 22);
            this.toolStripLabel4.Text = "Input Parameters...";
            // 
            // _RunProtocolWithParamButton
            // 
            this._RunProtocolWithParamButton.Alignment = System.Windows.Forms.ToolStripItemAlignment.Right;
            this._RunProtocolWithParamButton.BackColor = System.Drawing.SystemColors.GradientInactiveCaption;
            this._RunProtocolWithParamButton.Enabled = false;
            this._RunProtocolWithParamButton.Image = global::CALSARIX.Draw.Editor.Properties.Resources.RunProtocol;
            this._RunProtocolWithParamButton.ImageTransparentColor = System.Drawing.Color.Magenta;
            this._RunProtocolWithParamButton.Name = "_RunProtocolWithParamButton";
            this._RunProtocolWithParamButton.Size = new System.Drawing.Size(48, 22);
            this._RunProtocolWithParamButton.Text = "Run";
            this._RunProtocolWithParamButton.ToolTipText = "Run Protocol";
            this._RunProtocolWithParamButton.Click += new System.EventHandler(this._RunProtocolWithParamButton_Click);
            // 
            // _TabImageList
            // 
            this._TabImageList.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("_TabImageList.ImageStream")));
            this._TabImageList.TransparentColor = System.Drawing.SystemColors.Control;
            this._TabImageList.Images.SetKeyName(0, "settings.png");
            this._TabImageList.Images.SetKeyName(1, "PP_Protocol.png");
            this._TabImageList.Images.SetKeyName(2, "Parameters.png");
            this._TabImageList.Images.SetKeyName(3, "Information-icon.png");
            this._TabImageList.Images.SetKeyName(4, "previewstructure.png");
            this._TabImageList.Images.SetKeyName(5, "Preview_Image_icon_16x16.png");
            // 
            // splitContainer2
            // 
            this.splitContainer2.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.splitContainer2.Dock = System.Windows.Forms.DockStyle.Fill;
            this.splitContainer2.Location = new System.Drawing.Point(0, 32);
            this.splitContainer2.Name = "splitContainer2";
            this.splitContainer2.Orientation = System.Windows.Forms.Orientation.Horizontal;
            // 
            // splitContainer2.Panel1
            // 
            this.splitContainer2.Panel1.Controls.Add(this._ResultsPanel);
            // 
            // splitContainer2.Panel2
            // 
            this.splitContainer2.Panel2.Controls.Add(this._HelpAndPreviewTabControl);
            this.splitContainer2.Size = new System.Drawing.Size(360, 318);
            this.splitContainer2.SplitterDistance = 162;
            this.splitContainer2.TabIndex = 5;
            // 
            // _ResultsPanel
            // 
            this._ResultsPanel.AutoScroll = true;
            this._ResultsPanel.Dock = System.Windows.Forms.DockStyle.Fill;
            this._ResultsPanel.Location = new System.Drawing.Point(0, 0);
            this._ResultsPanel.Name = "_ResultsPanel";
            this._ResultsPanel.Size = new System.Drawing.Size(358, 160);
            this._ResultsPanel.TabIndex = 9;
            // 
            // _HelpAndPreviewTabControl
            // 
            this._HelpAndPreviewTabControl.Alignment = System.Windows.Forms.TabAlignment.Bottom;
            this._HelpAndPreviewTabControl.Controls.Add(this._HelpTabPage);
            this._HelpAndPreviewTabControl.Controls.Add(this._PreviewTabPage);
            this._HelpAndPreviewTabControl.Dock = System.Windows.Forms.DockStyle.Fill;
            this._HelpAndPreviewTabControl.ImageList = this._TabImageList;
            this._HelpAndPreviewTabControl.Location = new System.Drawing.Point(0, 0);
            this._HelpAndPreviewTabControl.Multiline = true;
            this._HelpAndPreviewTabControl.Name = "_HelpAndPreviewTabControl";
            this._HelpAndPreviewTabControl.SelectedIndex = 0;
            this._HelpAndPreviewTabControl.Size = new System.Drawing.Size(358, 150);
            this._HelpAndPreviewTabControl.TabIndex = 0;
            // 
            // _HelpTabPage
            // 
            this._HelpTabPage.BackColor = System.Drawing.Color.Transparent;
            this._HelpTabPage.Controls.Add(this._HelpBrowser);
            this._HelpTabPage.ImageKey = "Information-icon.png";
            this._HelpTabPage.Location = new System.Drawing.Point(4, 4);
            this._HelpTabPage.Name = "_HelpTabPage";
            this._HelpTabPage.Padding = new System.Windows.Forms.Padding(3);
            this._HelpTabPage.Size = new System.Drawing.Size(350, 123);
            this._HelpTabPage.TabIndex = 0;
            this._HelpTabPage.Text = "Info";
            // 
            // _HelpBrowser
            // 
            this._HelpBrowser.AllowWebBrowserDrop = false;
            this._HelpBrowser.CausesValidation = false;
            this._HelpBrowser.Dock = System.Windows.Forms.DockStyle.Fill;
            this._HelpBrowser.IsWebBrowserContextMenuEnabled = false;
            this._HelpBrowser.Location = new System.Drawing.Point(3, 3);
            this._HelpBrowser.MinimumSize = new System.Drawing.Size(20, 20);
            this._HelpBrowser.Name = "_HelpBrowser";
            this._HelpBrowser.Size = new System.Drawing.Size(344, 117);
            this._HelpBrowser.TabIndex = 4;
            // 
            // _PreviewTabPage
            // 
            this._PreviewTabPage.BackColor = System.Drawing.Color.Transparent;
            this._PreviewTabPage.Controls.Add(this._Renderer);
            this._PreviewTabPage.ImageKey = "Preview_Image_icon_16x16.png";
            this._PreviewTabPage.Location = new System.Drawing.Point(4, 4);
            this._PreviewTabPage.Name = "_PreviewTabPage";
            this._PreviewTabPage.Padding = new System.Windows.Forms.Padding(3);
            this._PreviewTabPage.Size = new System.Drawing.Size(348, 123);
            this._PreviewTabPage.TabIndex = 1;
            this._PreviewTabPage.Text = "Preview";
            // 
            // _Renderer
            // 
            this._Renderer.AutoSizeStructure = true;
            this._Renderer.BinHexSketch = "0103000441260023437265617465642062792042494F564941204472617720342E332E3130302E3430303002040000005805000000005905000000000B0B0005417269616C780000140200";
            this._Renderer.ChimeString = null;
            this._Renderer.CopyingEnabled = true;
            this._Renderer.DisplayOnEmpty = "No preview available to display";
            this._Renderer.Dock = System.Windows.Forms.DockStyle.Fill;
            this._Renderer.FileName = null;
            this._Renderer.HighlightInfo = "";
            this._Renderer.IsBitmapFromOLE = false;
            this._Renderer.Location = new System.Drawing.Point(3, 3);
            this._Renderer.MolfileString = "";
            this._Renderer.Name = "_Renderer";
            this._Renderer.PastingEnabled = false;
            this._Renderer.PreferencesFileName = "default.xml";
            this._Renderer.RendererBorderStyle = System.Windows.Forms.ButtonBorderStyle.Inset;
            this._Renderer.Size = new System.Drawing.Size(342, 117);
            this._Renderer.SketchString = "AQMABEEmACNDcmVhdGVkIGJ5IEJJT1ZJQSBEcmF3IDQuMy4xMDAuNDAwMAIEAAAAWAUAAAAAWQUAAAAACwsABUFyaWFseAAAFAIA";
            this._Renderer.SmilesString = "";
            this._Renderer.TabIndex = 0;
            this._Renderer.URLEncodedMolfileString = "";
            // 
            // toolStrip1
            // 
            this.toolStrip1.AutoSize = false;
            this.toolStrip1.GripStyle = System.Windows.Forms.ToolStripGripStyle.Hidden;
            this.toolStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.toolStripLabel2,
            this._AddToCanvasButton});
            this.toolStrip1.Location = new System.Drawing.Point(0, 0);
            this.toolStrip1.Name = "toolStrip1";
            this.toolStrip1.RenderMode = System.Windows.Forms.ToolStripRenderMode.Professional;
            this.toolStrip1.Size = new System.Drawing.Size(360, 32);
            this.toolStrip1.TabIndex = 4;
            this.toolStrip1.Text = "toolStrip1";
            // 
            // toolStripLabel2
            // 
            this.toolStripLabel2.Name = "toolStripLabel2";
            this.toolStripLabel2.Size = new System.Drawing.Size(101, 29);
            this.toolStripLabel2.Text = "Protocol Results...";
            // 
            // _AddToCanvasButton
            // 
            this._AddToCanvasButton.Alignment = System.Windows.Forms.ToolStripItemAlignment.Right;
            this._AddToCanvasButton.BackColor = System.Drawing.SystemColors.GradientInactiveCaption;
            this._AddToCanvasButton.Image = global::CALSARIX.Draw.Editor.Properties.Resources.AddtoCanvas;
            this._AddToCanvasButton.ImageTransparentColor = System.Drawing.Color.Magenta;
            this._AddToCanvasButton.Name = "_AddToCanvasButton";
            this._AddToCanvasButton.Size = new System.Drawing.Size(104, 29);
            this._AddToCanvasButton.Text = "Add to Canvas";
            this._AddToCanvasButton.Click += new System.EventHandler(this._AddToCanvasButton_Click);
            // 
            // _ErrorProvider
            // 
            this._ErrorProvider.ContainerControl = this;
            // 
            // _StatusLabel
            // 
            this._StatusLabel.Name = "_StatusLabel";
            this._StatusLabel.Size = new System.Drawing.Size(48, 17);
            this._StatusLabel.Text = "Ready...";
            // 
            // toolStripStatusLabel2
            // 
            this.toolStripStatusLabel2.Name = "toolStripStatusLabel2";
            this.toolStripStatusLabel2.Size = new System.Drawing.Size(646, 17);
            this.toolStripStatusLabel2.Spring = true;
            // 
            // _ProgressBar
            // 
            this._ProgressBar.Alignment = System.Windows.Forms.ToolStripItemAlignment.Right;
            this._ProgressBar.Name = "_ProgressBar";
            this._ProgressBar.Size = new System.Drawing.Size(100, 16);
            this._ProgressBar.Style = System.Windows.Forms.ProgressBarStyle.Marquee;
            this._ProgressBar.Visible = false;
            // 
            // _StatusStrip
            // 
            this._StatusStrip.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this._StatusLabel,
            this.toolStripStatusLabel2,
            this._ProgressBar});
            this._StatusStrip.Location = new System.Drawing.Point(0, 350);
            this._StatusStrip.Name = "_StatusStrip";
            this._StatusStrip.RenderMode = System.Windows.Forms.ToolStripRenderMode.Professional;
            this._StatusStrip.Size = new System.Drawing.Size(709, 22);
            this._StatusStrip.SizingGrip = false;
            this._StatusStrip.TabIndex = 0;
            // 
            // _RunProtocolBgWorker
            // 
            this._RunProtocolBgWorker.DoWork += new System.ComponentModel.DoWorkEventHandler(this._RunProtocolBgWorker_DoWork);
            this._RunProtocolBgWorker.RunWorkerCompleted += new System.ComponentModel.RunWorkerCompletedEventHandler(this._RunProtocolBgWorker_RunWorkerCompleted);
            // 
            // toolStripLabel3
            // 
            this.toolStripLabel3.Name = "toolStripLabel3";
            this.toolStripLabel3.Size = new System.Drawing.Size(117, 22);
            this.toolStripLabel3.Text = "Available Protocols...";
            // 
            // toolStripButton1
            // 
            this.toolStripButton1.Alignment = System.Windows.Forms.ToolStripItemAlignment.Right;
            this.toolStripButton1.BackColor = System.Drawing.SystemColors.GradientInactiveCaption;
            this.toolStripButton1.Image = global::CALSARIX.Draw.Editor.Properties.Resources.RunProtocol;
            this.toolStripButton1.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.toolStripButton1.Name = "toolStripButton1";
            this.toolStripButton1.Size = new System.Drawing.Size(48, 22);
            this.toolStripButton1.Text = "Run";
            this.toolStripButton1.ToolTipText = "Run Protocol";
            // 
            // PipelinePilotDialogEx
            // 
            this.AcceptButton = this._LoginButton;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.SystemColors.Control;
            this.ClientSize = new System.Drawing.Size(709, 372);
            this.Controls.Add(this.splitContainer1);
            this.Controls.Add(this._StatusStrip);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.MinimumSize = new System.Drawing.Size(725, 410);
            this.Name = "PipelinePilotDialogEx";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "Pipeline Pilot Protocols";
            this.Load += new System.EventHandler(this.PipelinePilotDialogEx_Load);
            this.FormClosed += new System.Windows.Forms.FormClosedEventHandler(this.PipelinePilotDialogEx_FormClosed);
            this.splitContainer1.Panel1.ResumeLayout(false);
            this.splitContainer1.Panel2.ResumeLayout(false);
            this.splitContainer1.ResumeLayout(false);
            this._MainTabControl.ResumeLayout(false);
            this._SettingsTabPage.ResumeLayout(false);
            this._SettingsPanel.ResumeLayout(false);
            this._SettingsPanel.PerformLayout();
            this.groupBox1.ResumeLayout(false);
            this.groupBox1.PerformLayout();
            this._ProtocolsTabPage.ResumeLayout(false);
            this._ToolStrip.ResumeLayout(false);
            this._ToolStrip.PerformLayout();
            this._ParametersTabpage.ResumeLayout(false);
            this.toolStrip2.ResumeLayout(false);
            this.toolStrip2.PerformLayout();
            this.splitContainer2.Panel1.ResumeLayout(false);
            this.splitContainer2.Panel2.ResumeLayout(false);
            this.splitContainer2.ResumeLayout(false);
            this._HelpAndPreviewTabControl.ResumeLayout(false);
            this._HelpTabPage.ResumeLayout(false);
            this._PreviewTabPage.ResumeLayout(false);
            this.toolStrip1.ResumeLayout(false);
            this.toolStrip1.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this._ErrorProvider)).EndInit();
            this._StatusStrip.ResumeLayout(false);
            this._StatusStrip.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.SplitContainer splitContainer1;
        private System.Windows.Forms.ImageList _TabImageList;
        private System.Windows.Forms.ErrorProvider _ErrorProvider;
        private System.Windows.Forms.ImageList _TreeImageList;
        private System.Windows.Forms.TabControl _MainTabControl;
        private System.Windows.Forms.TabPage _SettingsTabPage;
        private System.Windows.Forms.Panel _SettingsPanel;
        private System.Windows.Forms.Label _LogLabel;
        private System.Windows.Forms.ListBox _LogListBox;
        private System.Windows.Forms.Button _LoginButton;
        private System.Windows.Forms.TextBox _ProtocolRootTextBox;
        private System.Windows.Forms.Label _RootLabel;
        private System.Windows.Forms.TextBox _ServerTextBox;
        private System.Windows.Forms.Label _URLLabel;
        private System.Windows.Forms.TabPage _ProtocolsTabPage;
        private System.Windows.Forms.TreeView _ProtocolsTreeView;
        private System.Windows.Forms.ToolStrip _ToolStrip;
        private System.Windows.Forms.ToolStripLabel toolStripLabel1;
        private System.Windows.Forms.ToolStripButton _RunProtocolButton;
        private System.Windows.Forms.TabPage _ParametersTabpage;
        private System.Windows.Forms.StatusStrip _StatusStrip;
        private System.Windows.Forms.ToolStripStatusLabel _StatusLabel;
        private System.Windows.Forms.ToolStripStatusLabel toolStripStatusLabel2;
        private System.Windows.Forms.ToolStripProgressBar _ProgressBar;
        private System.ComponentModel.BackgroundWorker _RunProtocolBgWorker;
        private System.Windows.Forms.Label dummylabel;
        private System.Windows.Forms.ToolStrip toolStrip1;
        private System.Windows.Forms.ToolStripLabel toolStripLabel2;
        private System.Windows.Forms.ToolStripButton _AddToCanvasButton;
        private System.Windows.Forms.ToolStrip toolStrip2;
        private System.Windows.Forms.ToolStripLabel toolStripLabel4;
        private System.Windows.Forms.ToolStripButton _RunProtocolWithParamButton;
        private System.Windows.Forms.ToolStripLabel toolStripLabel3;
        private System.Windows.Forms.ToolStripButton toolStripButton1;
        private System.Windows.Forms.Panel _ParameterPanel;
        private System.Windows.Forms.SplitContainer splitContainer2;
        private System.Windows.Forms.Panel _ResultsPanel;
        private System.Windows.Forms.TabControl _HelpAndPreviewTabControl;
        private System.Windows.Forms.TabPage _HelpTabPage;
        private System.Windows.Forms.TabPage _PreviewTabPage;
        private System.Windows.Forms.WebBrowser _HelpBrowser;
        private CALSARIX.Draw.Renderer.Renderer _Renderer;
        private System.Windows.Forms.GroupBox groupBox1;
        private System.Windows.Forms.CheckBox _SaveInfoCheckBox;
        private System.Windows.Forms.TextBox _PasswordTextBox;
        private System.Windows.Forms.Label _PasswordLabel;
        private System.Windows.Forms.TextBox _UserNameTextBox;
        private System.Windows.Forms.Label _UserNameLabel;
        private System.Windows.Forms.ComboBox _ConnectionTypeComboBox;
        private System.Windows.Forms.Label _ConnectionTypeLabel;
        public struct HelpButtonData
        {
            public string helpText;
        }

        public struct ResultButtonData
        {
            public string propertyName;
            public string propertyValue;
            public bool replace;
            public bool isMolecule;
        }
    }

}
