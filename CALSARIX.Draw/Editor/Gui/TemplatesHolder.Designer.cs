namespace CALSARIX.Draw.Editor.Gui
{
    partial class TemplatesHolder
    {
        /// <summary> 
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;
        private System.Windows.Forms.Panel _ContainerPanel;
        private System.Windows.Forms.FolderBrowserDialog OpenFolderDialog;
        private System.Windows.Forms.FolderBrowserDialog SaveFolderDialog;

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

        #region Component Designer generated code

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this._ContainerPanel = new System.Windows.Forms.Panel();
            this._TemplatesAccordion = new CALSARIX.Draw.Gui.Accordion();
            this.toolStrip1 = new System.Windows.Forms.ToolStrip();
            this._ViewSettingsButton = new System.Windows.Forms.ToolStripDropDownButton();
            this.toolStripSeparator1 = new System.Windows.Forms.ToolStripSeparator();
            this._ExportToolbarButton = new System.Windows.Forms.ToolStripDropDownButton();
            this.toolStripSeparator2 = new System.Windows.Forms.ToolStripSeparator();
            this._ImportToolBarButton = new System.Windows.Forms.ToolStripButton();
            this.toolStripSeparator4 = new System.Windows.Forms.ToolStripSeparator();
            this.toolStripDropDownButton1 = new System.Windows.Forms.ToolStripDropDownButton();
            this._CreateBlankToolbarMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this._RenameToolbarMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this._RemoveToolBarMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this._ContainerPanel.SuspendLayout();
            this.toolStrip1.SuspendLayout();
            this.SuspendLayout();
            // 
            // _ContainerPanel
            // 
            this._ContainerPanel.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this._ContainerPanel.Controls.Add(this._TemplatesAccordion);
            this._ContainerPanel.Controls.Add(this.toolStrip1);
            this._ContainerPanel.Dock = System.Windows.Forms.DockStyle.Fill;
            this._ContainerPanel.Location = new System.Drawing.Point(0, 0);
            this._ContainerPanel.Name = "_ContainerPanel";
            this._ContainerPanel.Size = new System.Drawing.Size(336, 560);
            this._ContainerPanel.TabIndex = 1;
            // 
            // _TemplatesAccordion
            // 
            this._TemplatesAccordion.AddResizeBars = false;
            this._TemplatesAccordion.AllowMouseResize = true;
            this._TemplatesAccordion.AnimateCloseEffect = CALSARIX.Draw.Gui.AnimateWindowFlags.Hide | CALSARIX.Draw.Gui.AnimateWindowFlags.Slide | CALSARIX.Draw.Gui.AnimateWindowFlags.VerticalNegative;
            this._TemplatesAccordion.AnimateCloseMillis = 300;
            this._TemplatesAccordion.AnimateOpenEffect = CALSARIX.Draw.Gui.AnimateWindowFlags.Show | CALSARIX.Draw.Gui.AnimateWindowFlags.Slide | CALSARIX.Draw.Gui.AnimateWindowFlags.VerticalPositive;
            this._TemplatesAccordion.AnimateOpenMillis = 300;
            this._TemplatesAccordion.AutoFixDockStyle = true;
            this._TemplatesAccordion.AutoScroll = true;
            this._TemplatesAccordion.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this._TemplatesAccordion.BackColor = System.Drawing.SystemColors.Control;
            this._TemplatesAccordion.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this._TemplatesAccordion.CheckBoxFactory = null;
            this._TemplatesAccordion.CheckBoxMargin = new System.Nullable<System.Windows.Forms.Padding>(new System.Windows.Forms.Padding(0));
            this._TemplatesAccordion.ContentBackColor = null;
            this._TemplatesAccordion.ContentMargin = null;
            this._TemplatesAccordion.ContentPadding = new System.Nullable<System.Windows.Forms.Padding>(new System.Windows.Forms.Padding(5));
            this._TemplatesAccordion.ControlBackColor = null;
            this._TemplatesAccordion.ControlMinimumHeightIsItsPreferredHeight = true;
            this._TemplatesAccordion.ControlMinimumWidthIsItsPreferredWidth = true;
            this._TemplatesAccordion.Dock = System.Windows.Forms.DockStyle.Fill;
            this._TemplatesAccordion.DownArrow = null;
            this._TemplatesAccordion.FillHeight = false;
            this._TemplatesAccordion.FillLastOpened = false;
            this._TemplatesAccordion.FillModeGrowOnly = false;
            this._TemplatesAccordion.FillResetOnCollapse = false;
            this._TemplatesAccordion.FillWidth = true;
            this._TemplatesAccordion.GrabCursor = System.Windows.Forms.Cursors.SizeNS;
            this._TemplatesAccordion.GrabRequiresPositiveFillWeight = true;
            this._TemplatesAccordion.GrabWidth = 6;
            this._TemplatesAccordion.GrowAndShrink = true;
            this._TemplatesAccordion.Insets = new System.Windows.Forms.Padding(0);
            this._TemplatesAccordion.Location = new System.Drawing.Point(0, 33);
            this._TemplatesAccordion.Name = "_TemplatesAccordion";
            this._TemplatesAccordion.OpenOnAdd = false;
            this._TemplatesAccordion.OpenOneOnly = false;
            this._TemplatesAccordion.ResizeBarFactory = null;
            this._TemplatesAccordion.ResizeBarsAlign = 0.5D;
            this._TemplatesAccordion.ResizeBarsArrowKeyDelta = 10;
            this._TemplatesAccordion.ResizeBarsFadeInMillis = 800;
            this._TemplatesAccordion.ResizeBarsFadeOutMillis = 800;
            this._TemplatesAccordion.ResizeBarsFadeProximity = 24;
            this._TemplatesAccordion.ResizeBarsFill = 1D;
            this._TemplatesAccordion.ResizeBarsKeepFocusAfterMouseDrag = false;
            this._TemplatesAccordion.ResizeBarsKeepFocusIfControlOutOfView = true;
            this._TemplatesAccordion.ResizeBarsKeepFocusOnClick = true;
            this._TemplatesAccordion.ResizeBarsMargin = null;
            this._TemplatesAccordion.ResizeBarsMinimumLength = 50;
            this._TemplatesAccordion.ResizeBarsStayInViewOnArrowKey = true;
            this._TemplatesAccordion.ResizeBarsStayInViewOnMouseDrag = true;
            this._TemplatesAccordion.ResizeBarsStayVisibleIfFocused = true;
            this._TemplatesAccordion.ResizeBarsTabStop = true;
            this._TemplatesAccordion.ShowPartiallyVisibleResizeBars = false;
            this._TemplatesAccordion.ShowToolMenu = true;
            this._TemplatesAccordion.ShowToolMenuOnHoverWhenClosed = false;
            this._TemplatesAccordion.ShowToolMenuOnRightClick = true;
            this._TemplatesAccordion.ShowToolMenuRequiresPositiveFillWeight = false;
            this._TemplatesAccordion.Size = new System.Drawing.Size(334, 525);
            this._TemplatesAccordion.TabIndex = 4;
            this._TemplatesAccordion.UpArrow = null;
            // 
            // toolStrip1
            // 
            this.toolStrip1.GripStyle = System.Windows.Forms.ToolStripGripStyle.Hidden;
            this.toolStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this._ViewSettingsButton,
            this.toolStripSeparator1,
            this._ExportToolbarButton,
            this.toolStripSeparator2,
            this._ImportToolBarButton,
            this.toolStripSeparator4,
            this.toolStripDropDownButton1});
            this.toolStrip1.Location = new System.Drawing.Point(0, 0);
            this.toolStrip1.Name = "toolStrip1";
            this.toolStrip1.Size = new System.Drawing.Size(334, 33);
            this.toolStrip1.TabIndex = 5;
            this.toolStrip1.Text = "toolStrip1";
            // 
            // _ViewSettingsButton
            // 
            this._ViewSettingsButton.Image = global::CALSARIX.Draw.Editor.Properties.Resources.TempGroup;
            this._ViewSettingsButton.ImageTransparentColor = System.Drawing.Color.Magenta;
            this._ViewSettingsButton.Name = "_ViewSettingsButton";
            this._ViewSettingsButton.Size = new System.Drawing.Size(61, 30);
            this._ViewSettingsButton.Text = "View";
            // 
            // toolStripSeparator1
            // 
            this.toolStripSeparator1.Name = "toolStripSeparator1";
            this.toolStripSeparator1.Size = new System.Drawing.Size(6, 33);
            // 
            // _ExportToolbarButton
            // 
            this._ExportToolbarButton.AutoSize = false;
            this._ExportToolbarButton.Image = global::CALSARIX.Draw.Editor.Properties.Resources.export;
            this._ExportToolbarButton.ImageTransparentColor = System.Drawing.Color.Magenta;
            this._ExportToolbarButton.Name = "_ExportToolbarButton";
            this._ExportToolbarButton.Size = new System.Drawing.Size(69, 30);
            this._ExportToolbarButton.Text = "Export";
            this._ExportToolbarButton.ToolTipText = "Export template sets";
            // 
            // toolStripSeparator2
            // 
            this.toolStripSeparator2.Name = "toolStripSeparator2";
            this.toolStripSeparator2.Size = new System.Drawing.Size(6, 33);
            // 
            // _ImportToolBarButton
            // 
            this._ImportToolBarButton.AutoSize = false;
            this._ImportToolBarButton.Image = global::CALSARIX.Draw.Editor.Properties.Resources.import_down_arrow;
            this._ImportToolBarButton.ImageTransparentColor = System.Drawing.Color.Magenta;
            this._ImportToolBarButton.Name = "_ImportToolBarButton";
            this._ImportToolBarButton.Size = new System.Drawing.Size(69, 30);
            this._ImportToolBarButton.Text = "Import";
            this._ImportToolBarButton.ToolTipText = "Import Templates";
            this._ImportToolBarButton.Click += new System.EventHandler(this._ImportToolBarButton_Click);
            // 
            // toolStripSeparator4
            // 
            this.toolStripSeparator4.Name = "toolStripSeparator4";
            this.toolStripSeparator4.Size = new System.Drawing.Size(6, 33);
            // 
            // toolStripDropDownButton1
            // 
            this.toolStripDropDownButton1.Alignment = System.Windows.Forms.ToolStripItemAlignment.Right;
            this.toolStripDropDownButton1.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this._CreateBlankToolbarMenuItem,
            this._RenameToolbarMenuItem,
            this._RemoveToolBarMenuItem});
            this.toolStripDropDownButton1.Image = global::CALSARIX.Draw.Editor.Properties.Resources.tools;
            this.toolStripDropDownButton1.ImageTransparentColor = System.Drawing.Color.White;
            this.toolStripDropDownButton1.Name = "toolStripDropDownButton1";
            this.toolStripDropDownButton1.Size = new System.Drawing.Size(65, 30);
            this.toolStripDropDownButton1.Text = "Tools";
            // 
            // _CreateBlankToolbarMenuItem
            // 
            this._CreateBlankToolbarMenuItem.Image = global::CALSARIX.Draw.Editor.Properties.Resources.AddTableHS;
            this._CreateBlankToolbarMenuItem.Name = "_CreateBlankToolbarMenuItem";
            this._CreateBlankToolbarMenuItem.Size = new System.Drawing.Size(184, 22);
            this._CreateBlankToolbarMenuItem.Text = "Create Blank Toolbar";
            this._CreateBlankToolbarMenuItem.Click += new System.EventHandler(this._CreateBlankToolbarMenuItem_Click);
            // 
            // _RenameToolbarMenuItem
            // 
            this._RenameToolbarMenuItem.Image = global::CALSARIX.Draw.Editor.Properties.Resources.Rename;
            this._RenameToolbarMenuItem.Name = "_RenameToolbarMenuItem";
            this._RenameToolbarMenuItem.Size = new System.Drawing.Size(184, 22);
            this._RenameToolbarMenuItem.Text = "Rename Toolbar";
            // 
            // _RemoveToolBarMenuItem
            // 
            this._RemoveToolBarMenuItem.Image = global::CALSARIX.Draw.Editor.Properties.Resources.delete;
            this._RemoveToolBarMenuItem.Name = "_RemoveToolBarMenuItem";
            this._RemoveToolBarMenuItem.Size = new System.Drawing.Size(184, 22);
            this._RemoveToolBarMenuItem.Text = "Remove Toolbar";
            // 
            // TemplatesHolder
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this._ContainerPanel);
            this.Name = "TemplatesHolder";
            this.Size = new System.Drawing.Size(336, 560);
            this.Load += new System.EventHandler(this._TemplatesHolder_Load);
            this._ContainerPanel.ResumeLayout(false);
            this._ContainerPanel.PerformLayout();
            this.toolStrip1.ResumeLayout(false);
            this.toolStrip1.PerformLayout();
            this.ResumeLayout(false);

        }

        #endregion
        private CALSARIX.Draw.Gui.Accordion _TemplatesAccordion;
        private System.Windows.Forms.ToolStrip toolStrip1;
        private System.Windows.Forms.ToolStripDropDownButton _ViewSettingsButton;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator1;
        private System.Windows.Forms.ToolStripDropDownButton _ExportToolbarButton;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator2;
        private System.Windows.Forms.ToolStripButton _ImportToolBarButton;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator4;
        private System.Windows.Forms.ToolStripDropDownButton toolStripDropDownButton1;
        private System.Windows.Forms.ToolStripMenuItem _CreateBlankToolbarMenuItem;
        private System.Windows.Forms.ToolStripMenuItem _RenameToolbarMenuItem;
        private System.Windows.Forms.ToolStripMenuItem _RemoveToolBarMenuItem;


    }
}
