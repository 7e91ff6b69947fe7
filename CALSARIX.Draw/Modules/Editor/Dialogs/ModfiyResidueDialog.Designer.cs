namespace CALSARIX.Draw.Modules.Editor.Dialogs
{
    partial class ModfiyResidueDialog
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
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

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ModfiyResidueDialog));
            this.panel1 = new System.Windows.Forms.Panel();
            this._PhosphateLabel = new System.Windows.Forms.Label();
            this._SugarLabel = new System.Windows.Forms.Label();
            this._BaseLabel = new System.Windows.Forms.Label();
            this._BaseRenderer = new CALSARIX.Draw.Renderer.Renderer();
            this._PhosphateRenderer = new CALSARIX.Draw.Renderer.Renderer();
            this._SugarRenderer = new CALSARIX.Draw.Renderer.Renderer();
            this._ResidueNameLabel = new System.Windows.Forms.Label();
            this._TemplateTabControl = new System.Windows.Forms.TabControl();
            this._BaseTabPage = new System.Windows.Forms.TabPage();
            this._BaseTemplatesListView = new System.Windows.Forms.ListView();
            this._SugarTabPage = new System.Windows.Forms.TabPage();
            this._SugarTemplatesListView = new System.Windows.Forms.ListView();
            this._PhosphateTabPage = new System.Windows.Forms.TabPage();
            this._PhosphateTemplatesListView = new System.Windows.Forms.ListView();
            this._ApplyButton = new System.Windows.Forms.Button();
            this._CancelButton = new System.Windows.Forms.Button();
            this.panel2 = new System.Windows.Forms.Panel();
            this.label2 = new System.Windows.Forms.Label();
            this._PreviewButton = new System.Windows.Forms.Button();
            this.toolTip1 = new System.Windows.Forms.ToolTip(this.components);
            this.panel1.SuspendLayout();
            this._TemplateTabControl.SuspendLayout();
            this._BaseTabPage.SuspendLayout();
            this._SugarTabPage.SuspendLayout();
            this._PhosphateTabPage.SuspendLayout();
            this.panel2.SuspendLayout();
            this.SuspendLayout();
            // 
            // panel1
            // 
            this.panel1.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.panel1.Controls.Add(this._PhosphateLabel);
            this.panel1.Controls.Add(this._SugarLabel);
            this.panel1.Controls.Add(this._BaseLabel);
            this.panel1.Controls.Add(this._BaseRenderer);
            this.panel1.Controls.Add(this._PhosphateRenderer);
            this.panel1.Controls.Add(this._SugarRenderer);
            this.panel1.Location = new System.Drawing.Point(5, 12);
            this.panel1.Name = "panel1";
            this.panel1.Size = new System.Drawing.Size(601, 163);
            this.panel1.TabIndex = 1;
            // 
            // _PhosphateLabel
            // 
            this._PhosphateLabel.AutoSize = true;
            this._PhosphateLabel.ForeColor = System.Drawing.Color.Blue;
            this._PhosphateLabel.Location = new System.Drawing.Point(452, 9);
            this._PhosphateLabel.Name = "_PhosphateLabel";
            this._PhosphateLabel.Size = new System.Drawing.Size(58, 13);
            this._PhosphateLabel.TabIndex = 7;
            this._PhosphateLabel.Text = "Phosphate";
            // 
            // _SugarLabel
            // 
            this._SugarLabel.AutoSize = true;
            this._SugarLabel.ForeColor = System.Drawing.Color.Blue;
            this._SugarLabel.Location = new System.Drawing.Point(267, 9);
            this._SugarLabel.Name = "_SugarLabel";
            this._SugarLabel.Size = new System.Drawing.Size(35, 13);
            this._SugarLabel.TabIndex = 7;
            this._SugarLabel.Text = "Sugar";
            // 
            // _BaseLabel
            // 
            this._BaseLabel.AutoSize = true;
            this._BaseLabel.ForeColor = System.Drawing.Color.Blue;
            this._BaseLabel.Location = new System.Drawing.Point(74, 9);
            this._BaseLabel.Name = "_BaseLabel";
            this._BaseLabel.Size = new System.Drawing.Size(31, 13);
            this._BaseLabel.TabIndex = 7;
            this._BaseLabel.Text = "Base";
            // 
            // _BaseRenderer
            // 
            this._BaseRenderer.AutoSizeStructure = true;
            this._BaseRenderer.BinHexSketch = resources.GetString("_BaseRenderer.BinHexSketch");
            this._BaseRenderer.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this._BaseRenderer.ChimeString = null;
            this._BaseRenderer.CopyingEnabled = false;
            this._BaseRenderer.DisplayOnEmpty = null;
            this._BaseRenderer.FileName = null;
            this._BaseRenderer.HighlightInfo = "";
            this._BaseRenderer.IsBitmapFromOLE = false;
            this._BaseRenderer.Location = new System.Drawing.Point(21, 26);
            this._BaseRenderer.MolfileString = "";
            this._BaseRenderer.Name = "_BaseRenderer";
            this._BaseRenderer.PastingEnabled = false;
            this._BaseRenderer.PreferencesFileName = "default.xml";
            this._BaseRenderer.RendererBorderStyle = System.Windows.Forms.ButtonBorderStyle.Solid;
            this._BaseRenderer.Size = new System.Drawing.Size(161, 121);
            this._BaseRenderer.SketchString = resources.GetString("_BaseRenderer.SketchString");
            this._BaseRenderer.SmilesString = "";
            this._BaseRenderer.TabIndex = 0;
            this._BaseRenderer.ToolTipText = "";
            this._BaseRenderer.URLEncodedMolfileString = "";
            // 
            // _PhosphateRenderer
            // 
            this._PhosphateRenderer.AutoSizeStructure = true;
            this._PhosphateRenderer.BinHexSketch = resources.GetString("_PhosphateRenderer.BinHexSketch");
            this._PhosphateRenderer.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this._PhosphateRenderer.ChimeString = null;
            this._PhosphateRenderer.CopyingEnabled = false;
            this._PhosphateRenderer.DisplayOnEmpty = null;
            this._PhosphateRenderer.FileName = null;
            this._PhosphateRenderer.HighlightInfo = "";
            this._PhosphateRenderer.IsBitmapFromOLE = false;
            this._PhosphateRenderer.Location = new System.Drawing.Point(411, 26);
            this._PhosphateRenderer.MolfileString = "";
            this._PhosphateRenderer.Name = "_PhosphateRenderer";
            this._PhosphateRenderer.PastingEnabled = false;
            this._PhosphateRenderer.PreferencesFileName = "default.xml";
            this._PhosphateRenderer.RendererBorderStyle = System.Windows.Forms.ButtonBorderStyle.Solid;
            this._PhosphateRenderer.Size = new System.Drawing.Size(161, 121);
            this._PhosphateRenderer.SketchString = resources.GetString("_PhosphateRenderer.SketchString");
            this._PhosphateRenderer.SmilesString = "";
            this._PhosphateRenderer.TabIndex = 0;
            this._PhosphateRenderer.ToolTipText = "";
            this._PhosphateRenderer.URLEncodedMolfileString = "";
            // 
            // _SugarRenderer
            // 
            this._SugarRenderer.AutoSizeStructure = true;
            this._SugarRenderer.BinHexSketch = resources.GetString("_SugarRenderer.BinHexSketch");
            this._SugarRenderer.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this._SugarRenderer.ChimeString = null;
            this._SugarRenderer.CopyingEnabled = false;
            this._SugarRenderer.DisplayOnEmpty = null;
            this._SugarRenderer.FileName = null;
            this._SugarRenderer.HighlightInfo = "";
            this._SugarRenderer.IsBitmapFromOLE = false;
            this._SugarRenderer.Location = new System.Drawing.Point(216, 26);
            this._SugarRenderer.MolfileString = "";
            this._SugarRenderer.Name = "_SugarRenderer";
            this._SugarRenderer.PastingEnabled = false;
            this._SugarRenderer.PreferencesFileName = "default.xml";
            this._SugarRenderer.RendererBorderStyle = System.Windows.Forms.ButtonBorderStyle.Inset;
            this._SugarRenderer.Size = new System.Drawing.Size(161, 121);
            this._SugarRenderer.SketchString = resources.GetString("_SugarRenderer.SketchString");
            this._SugarRenderer.SmilesString = "";
            this._SugarRenderer.TabIndex = 0;
            this._SugarRenderer.ToolTipText = "";
            this._SugarRenderer.URLEncodedMolfileString = "";
            // 
            // _ResidueNameLabel
            // 
            this._ResidueNameLabel.AutoSize = true;
            this._ResidueNameLabel.Location = new System.Drawing.Point(21, 6);
            this._ResidueNameLabel.Name = "_ResidueNameLabel";
            this._ResidueNameLabel.Size = new System.Drawing.Size(97, 13);
            this._ResidueNameLabel.TabIndex = 1;
            this._ResidueNameLabel.Text = "Selected Residue: ";
            // 
            // _TemplateTabControl
            // 
            this._TemplateTabControl.Alignment = System.Windows.Forms.TabAlignment.Bottom;
            this._TemplateTabControl.Controls.Add(this._BaseTabPage);
            this._TemplateTabControl.Controls.Add(this._SugarTabPage);
            this._TemplateTabControl.Controls.Add(this._PhosphateTabPage);
            this._TemplateTabControl.Dock = System.Windows.Forms.DockStyle.Fill;
            this._TemplateTabControl.Location = new System.Drawing.Point(0, 0);
            this._TemplateTabControl.Multiline = true;
            this._TemplateTabControl.Name = "_TemplateTabControl";
            this._TemplateTabControl.SelectedIndex = 0;
            this._TemplateTabControl.Size = new System.Drawing.Size(601, 243);
            this._TemplateTabControl.TabIndex = 0;
            this._TemplateTabControl.SelectedIndexChanged += new System.EventHandler(this._TemplateTabControl_SelectedIndexChanged);
            // 
            // _BaseTabPage
            // 
            this._BaseTabPage.Controls.Add(this._BaseTemplatesListView);
            this._BaseTabPage.Location = new System.Drawing.Point(4, 4);
            this._BaseTabPage.Name = "_BaseTabPage";
            this._BaseTabPage.Size = new System.Drawing.Size(593, 217);
            this._BaseTabPage.TabIndex = 0;
            this._BaseTabPage.Text = "Base Templates";
            this._BaseTabPage.UseVisualStyleBackColor = true;
            // 
            // _BaseTemplatesListView
            // 
            this._BaseTemplatesListView.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this._BaseTemplatesListView.Dock = System.Windows.Forms.DockStyle.Fill;
            this._BaseTemplatesListView.HeaderStyle = System.Windows.Forms.ColumnHeaderStyle.None;
            this._BaseTemplatesListView.HideSelection = false;
            this._BaseTemplatesListView.Location = new System.Drawing.Point(0, 0);
            this._BaseTemplatesListView.Name = "_BaseTemplatesListView";
            this._BaseTemplatesListView.ShowGroups = false;
            this._BaseTemplatesListView.Size = new System.Drawing.Size(593, 217);
            this._BaseTemplatesListView.Sorting = System.Windows.Forms.SortOrder.Ascending;
            this._BaseTemplatesListView.TabIndex = 2;
            this._BaseTemplatesListView.UseCompatibleStateImageBehavior = false;
            this._BaseTemplatesListView.SelectedIndexChanged += new System.EventHandler(this._BaseTemplatesListView_SelectedIndexChanged);
            // 
            // _SugarTabPage
            // 
            this._SugarTabPage.Controls.Add(this._SugarTemplatesListView);
            this._SugarTabPage.Location = new System.Drawing.Point(4, 4);
            this._SugarTabPage.Name = "_SugarTabPage";
            this._SugarTabPage.Size = new System.Drawing.Size(593, 217);
            this._SugarTabPage.TabIndex = 1;
            this._SugarTabPage.Text = "Sugar Templates";
            this._SugarTabPage.UseVisualStyleBackColor = true;
            // 
            // _SugarTemplatesListView
            // 
            this._SugarTemplatesListView.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this._SugarTemplatesListView.Dock = System.Windows.Forms.DockStyle.Fill;
            this._SugarTemplatesListView.HeaderStyle = System.Windows.Forms.ColumnHeaderStyle.None;
            this._SugarTemplatesListView.HideSelection = false;
            this._SugarTemplatesListView.Location = new System.Drawing.Point(0, 0);
            this._SugarTemplatesListView.Name = "_SugarTemplatesListView";
            this._SugarTemplatesListView.ShowGroups = false;
            this._SugarTemplatesListView.Size = new System.Drawing.Size(593, 217);
            this._SugarTemplatesListView.Sorting = System.Windows.Forms.SortOrder.Ascending;
            this._SugarTemplatesListView.TabIndex = 2;
            this._SugarTemplatesListView.UseCompatibleStateImageBehavior = false;
            this._SugarTemplatesListView.SelectedIndexChanged += new System.EventHandler(this._SugarTemplatesListView_SelectedIndexChanged);
            // 
            // _PhosphateTabPage
            // 
            this._PhosphateTabPage.Controls.Add(this._PhosphateTemplatesListView);
            this._PhosphateTabPage.Location = new System.Drawing.Point(4, 4);
            this._PhosphateTabPage.Name = "_PhosphateTabPage";
            this._PhosphateTabPage.Size = new System.Drawing.Size(593, 217);
            this._PhosphateTabPage.TabIndex = 2;
            this._PhosphateTabPage.Text = "Phosphate Templates";
            this._PhosphateTabPage.UseVisualStyleBackColor = true;
            // 
            // _PhosphateTemplatesListView
            // 
            this._PhosphateTemplatesListView.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this._PhosphateTemplatesListView.Dock = System.Windows.Forms.DockStyle.Fill;
            this._PhosphateTemplatesListView.HeaderStyle = System.Windows.Forms.ColumnHeaderStyle.None;
            this._PhosphateTemplatesListView.HideSelection = false;
            this._PhosphateTemplatesListView.Location = new System.Drawing.Point(0, 0);
            this._PhosphateTemplatesListView.Name = "_PhosphateTemplatesListView";
            this._PhosphateTemplatesListView.ShowGroups = false;
            this._PhosphateTemplatesListView.Size = new System.Drawing.Size(593, 217);
            this._PhosphateTemplatesListView.Sorting = System.Windows.Forms.SortOrder.Ascending;
            this._PhosphateTemplatesListView.TabIndex = 2;
            this._PhosphateTemplatesListView.UseCompatibleStateImageBehavior = false;
            this._PhosphateTemplatesListView.SelectedIndexChanged += new System.EventHandler(this._PhosphateTemplatesListView_SelectedIndexChanged);
            // 
            // _ApplyButton
            // 
            this._ApplyButton.AutoSize = true;
            this._ApplyButton.Image = global::CALSARIX.Draw.Editor.Properties.Resources.Download_Templates;
            this._ApplyButton.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this._ApplyButton.Location = new System.Drawing.Point(452, 446);
            this._ApplyButton.Name = "_ApplyButton";
            this._ApplyButton.Size = new System.Drawing.Size(75, 27);
            this._ApplyButton.TabIndex = 3;
            this._ApplyButton.Text = "Apply";
            this._ApplyButton.TextImageRelation = System.Windows.Forms.TextImageRelation.ImageBeforeText;
            this.toolTip1.SetToolTip(this._ApplyButton, "Update the changes to main drawing canvas");
            this._ApplyButton.UseVisualStyleBackColor = true;
            this._ApplyButton.Click += new System.EventHandler(this._ApplyButton_Click);
            // 
            // _CancelButton
            // 
            this._CancelButton.AutoSize = true;
            this._CancelButton.Image = global::CALSARIX.Draw.Editor.Properties.Resources.cancel;
            this._CancelButton.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this._CancelButton.Location = new System.Drawing.Point(532, 446);
            this._CancelButton.Name = "_CancelButton";
            this._CancelButton.Size = new System.Drawing.Size(75, 27);
            this._CancelButton.TabIndex = 4;
            this._CancelButton.Text = "Cancel";
            this._CancelButton.TextImageRelation = System.Windows.Forms.TextImageRelation.ImageBeforeText;
            this._CancelButton.UseVisualStyleBackColor = true;
            this._CancelButton.Click += new System.EventHandler(this._CancelButton_Click);
            // 
            // panel2
            // 
            this.panel2.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.panel2.Controls.Add(this._TemplateTabControl);
            this.panel2.Location = new System.Drawing.Point(4, 198);
            this.panel2.Name = "panel2";
            this.panel2.Size = new System.Drawing.Size(603, 245);
            this.panel2.TabIndex = 5;
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(2, 180);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(139, 13);
            this.label2.TabIndex = 6;
            this.label2.Text = "Select Template to Replace";
            // 
            // _PreviewButton
            // 
            this._PreviewButton.AutoSize = true;
            this._PreviewButton.Enabled = false;
            this._PreviewButton.Image = global::CALSARIX.Draw.Editor.Properties.Resources.Preview_Image_icon_16x16;
            this._PreviewButton.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this._PreviewButton.Location = new System.Drawing.Point(4, 446);
            this._PreviewButton.Name = "_PreviewButton";
            this._PreviewButton.Size = new System.Drawing.Size(75, 27);
            this._PreviewButton.TabIndex = 3;
            this._PreviewButton.Text = "Preview";
            this._PreviewButton.TextImageRelation = System.Windows.Forms.TextImageRelation.ImageBeforeText;
            this.toolTip1.SetToolTip(this._PreviewButton, "Preview of the structure with selected templates");
            this._PreviewButton.UseVisualStyleBackColor = true;
            this._PreviewButton.Click += new System.EventHandler(this._PreviewButton_Click);
            // 
            // ModfiyResidueDialog
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(611, 477);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.panel2);
            this.Controls.Add(this._CancelButton);
            this.Controls.Add(this._PreviewButton);
            this.Controls.Add(this._ApplyButton);
            this.Controls.Add(this._ResidueNameLabel);
            this.Controls.Add(this.panel1);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "ModfiyResidueDialog";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Hide;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Modify Residue (Granular)";
            this.Load += new System.EventHandler(this.ModfiyResidueDialog_Load);
            this.panel1.ResumeLayout(false);
            this.panel1.PerformLayout();
            this._TemplateTabControl.ResumeLayout(false);
            this._BaseTabPage.ResumeLayout(false);
            this._SugarTabPage.ResumeLayout(false);
            this._PhosphateTabPage.ResumeLayout(false);
            this.panel2.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private CALSARIX.Draw.Renderer.Renderer _BaseRenderer;
        private CALSARIX.Draw.Renderer.Renderer _SugarRenderer;
        private CALSARIX.Draw.Renderer.Renderer _PhosphateRenderer;
        private System.Windows.Forms.Panel panel1;
        private System.Windows.Forms.Label _ResidueNameLabel;
        private System.Windows.Forms.TabControl _TemplateTabControl;
        private System.Windows.Forms.TabPage _PhosphateTabPage;
        private System.Windows.Forms.TabPage _BaseTabPage;
        private System.Windows.Forms.TabPage _SugarTabPage;
        private System.Windows.Forms.Button _ApplyButton;
        private System.Windows.Forms.Button _CancelButton;
        private System.Windows.Forms.Panel panel2;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.ListView _PhosphateTemplatesListView;
        private System.Windows.Forms.ListView _BaseTemplatesListView;
        private System.Windows.Forms.ListView _SugarTemplatesListView;
        private System.Windows.Forms.Label _PhosphateLabel;
        private System.Windows.Forms.Label _SugarLabel;
        private System.Windows.Forms.Label _BaseLabel;
        private System.Windows.Forms.Button _PreviewButton;
        public System.Windows.Forms.ToolTip toolTip1;
    }
}
