/*
 * Hosts a structure renderer control beside a side panel of buttons, a check box and a property
 * grid in a Windows Forms demo window. The grid edits the renderer object itself, and the check
 * box and the grid keep their carbon-label setting in step through their change handlers.
 * Accepting a file in the dialog hands its path to the renderer, and the renderer's
 * StructureChanged event updates the type label. The constructor must run InitializeComponent
 * before adding a test item to the renderer's context menu.
 */
using System;
using System.Windows.Forms;
using System.ComponentModel;
using CALSARIX.Draw.Renderer;
using CALSARIX.Draw.Chemistry;
using CALSARIX.Draw.Renderer.Preferences;


namespace CALSARIX.Draw.Demo.Renderer
{
	/// <summary>
	/// Demo form hosting the structure renderer control.
	/// </summary>
	public class RendererDemo : System.Windows.Forms.Form
	{
		/// <summary>
		/// The property grid's SelectedObject is this control, so grid edits change it directly.
		/// </summary>
		private CALSARIX.Draw.Renderer.Renderer rendererControl;

		// Printing
		private System.Drawing.Printing.PrintDocument printDocument;
		private System.Windows.Forms.OpenFileDialog openFileDialog;

		private System.Windows.Forms.PropertyGrid PreferencesPropertyGrid;
		private System.Windows.Forms.Panel panel;
		private System.Windows.Forms.Label StructureTypeLabel;
		private System.Windows.Forms.Button OpenButton;
		private System.Windows.Forms.Button PrintPreviewButton;
		private System.Windows.Forms.Button PrintButton;
		private System.Windows.Forms.Button CopyButton;
		private System.Windows.Forms.Button CopyToClipboardButton;
		private System.Windows.Forms.CheckBox ExplicitCarbonCheckBox;
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components;

		public RendererDemo()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();

			// Must follow InitializeComponent, because it reads rendererControl, which does not
			// exist before then.
			AddTestMenuItem();
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if (components != null) 
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			CALSARIX.Draw.Renderer.Preferences.DisplayPreferences displayPreferences1 = new CALSARIX.Draw.Renderer.Preferences.DisplayPreferences();
			this.openFileDialog = new System.Windows.Forms.OpenFileDialog();
			this.printDocument = new System.Drawing.Printing.PrintDocument();
			this.OpenButton = new System.Windows.Forms.Button();
			this.PreferencesPropertyGrid = new System.Windows.Forms.PropertyGrid();
			this.rendererControl = new CALSARIX.Draw.Renderer.Renderer();
			this.panel = new System.Windows.Forms.Panel();
			this.ExplicitCarbonCheckBox = new System.Windows.Forms.CheckBox();
			this.CopyToClipboardButton = new System.Windows.Forms.Button();
			this.StructureTypeLabel = new System.Windows.Forms.Label();
			this.PrintPreviewButton = new System.Windows.Forms.Button();
			this.PrintButton = new System.Windows.Forms.Button();
			this.CopyButton = new System.Windows.Forms.Button();
			this.panel.SuspendLayout();
			this.SuspendLayout();
			// 
			// openFileDialog
			// 
			this.openFileDialog.Filter = "mol files (*.mol)|*.mol|rxn files (*.rxn)|*.rxn|SMILES files (*.smi)|*.smi|Sketc" +
				"h files (*.skc)|*.skc|All structure files (*.mol;*.rxn;*.smi;*.skc)|*.mol;*.rx" +
				"n;*.smi;*.skc";
			this.openFileDialog.FileOk += new System.ComponentModel.CancelEventHandler(this.openFileDialog1_FileOk);
			// 
			// OpenButton
			// 
			this.OpenButton.Location = new System.Drawing.Point(8, 3);
			this.OpenButton.Name = "OpenButton";
			this.OpenButton.Size = new System.Drawing.Size(164, 24);
			this.OpenButton.TabIndex = 2;
			this.OpenButton.Text = "Open File";
			this.OpenButton.Click += new System.EventHandler(this.Open_Click);
			// 
			// PreferencesPropertyGrid
			// 
			this.PreferencesPropertyGrid.Anchor = ((System.Windows.Forms.AnchorStyles) (((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
				| System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right));
			this.PreferencesPropertyGrid.LineColor = System.Drawing.SystemColors.ScrollBar;
			this.PreferencesPropertyGrid.Location = new System.Drawing.Point(8, 90);
			this.PreferencesPropertyGrid.Name = "PreferencesPropertyGrid";
			this.PreferencesPropertyGrid.SelectedObject = this.rendererControl;
			this.PreferencesPropertyGrid.Size = new System.Drawing.Size(316, 395);
			this.PreferencesPropertyGrid.TabIndex = 4;
			this.PreferencesPropertyGrid.PropertyValueChanged += new System.Windows.Forms.PropertyValueChangedEventHandler(this.Preferences_ValueChanged);
			// 
			// rendererControl
			// 
			this.rendererControl.Anchor = ((System.Windows.Forms.AnchorStyles) ((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
				| System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right)));
			this.rendererControl.AutoSizeStructure = true;
			this.rendererControl.ChimeString = null;
			this.rendererControl.CopyingEnabled = true;
			this.rendererControl.DisplayOnEmpty = null;
			this.rendererControl.FileName = null;
			this.rendererControl.HighlightInfo = null;
			this.rendererControl.IsBitmapFromOLE = false;
			this.rendererControl.Location = new System.Drawing.Point(8, 9);
			this.rendererControl.Metafile = null;
			this.rendererControl.Molecule = null;
			this.rendererControl.MolfileString = null;
			this.rendererControl.Name = "rendererControl";
			this.rendererControl.PastingEnabled = true;
			this.rendererControl.Preferences = displayPreferences1;
			this.rendererControl.RendererBorderStyle = System.Windows.Forms.ButtonBorderStyle.Inset;
			this.rendererControl.Size = new System.Drawing.Size(407, 476);
			this.rendererControl.SmilesString = null;
			this.rendererControl.TabIndex = 5;
			this.rendererControl.URLEncodedMolfileString = null;
			this.rendererControl.StructureChanged += new System.EventHandler(this.StructureChanged);
			// 
			// panel
			// 
			this.panel.Anchor = ((System.Windows.Forms.AnchorStyles) (((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
				| System.Windows.Forms.AnchorStyles.Right)));
			this.panel.Controls.Add(this.ExplicitCarbonCheckBox);
			this.panel.Controls.Add(this.CopyToClipboardButton);
			this.panel.Controls.Add(this.StructureTypeLabel);
			this.panel.Controls.Add(this.PrintPreviewButton);
			this.panel.Controls.Add(this.PrintButton);
			this.panel.Controls.Add(this.PreferencesPropertyGrid);
			this.panel.Controls.Add(this.OpenButton);
			this.panel.Location = new System.Drawing.Point(421, 0);
			this.panel.Name = "panel";
			this.panel.Size = new System.Drawing.Size(328, 492);
			this.panel.TabIndex = 6;
			// 
			// ExplicitCarbonCheckBox
			// 
			this.ExplicitCarbonCheckBox.Location = new System.Drawing.Point(192, 9);
			this.ExplicitCarbonCheckBox.Name = "ExplicitCarbonCheckBox";
			this.ExplicitCarbonCheckBox.Size = new System.Drawing.Size(131, 24);
			this.ExplicitCarbonCheckBox.TabIndex = 11;
			this.ExplicitCarbonCheckBox.Text = "Draw Explicit Carbon";
			this.ExplicitCarbonCheckBox.CheckedChanged += new System.EventHandler(this.ExplicitCarbon_CheckedChanged);
			// 
			// CopyToClipboardButton
			// 
			this.CopyToClipboardButton.Location = new System.Drawing.Point(8, 32);
			this.CopyToClipboardButton.Name = "CopyToClipboardButton";
			this.CopyToClipboardButton.Size = new System.Drawing.Size(164, 24);
			this.CopyToClipboardButton.TabIndex = 10;
			this.CopyToClipboardButton.Text = "Copy to Clipboard";
			this.CopyToClipboardButton.Click += new System.EventHandler(this.CopyToClipboard_Click);
			// 
			// StructureTypeLabel
			// 
			this.StructureTypeLabel.BackColor = System.Drawing.SystemColors.Control;
			this.StructureTypeLabel.Location = new System.Drawing.Point(192, 40);
			this.StructureTypeLabel.Name = "StructureTypeLabel";
			this.StructureTypeLabel.Size = new System.Drawing.Size(131, 40);
			this.StructureTypeLabel.TabIndex = 9;
			this.StructureTypeLabel.Text = "Structure Type: No Data Set";
			this.StructureTypeLabel.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
			this.StructureTypeLabel.UseMnemonic = false;
			// 
			// PrintPreviewButton
			// 
			this.PrintPreviewButton.Location = new System.Drawing.Point(77, 64);
			this.PrintPreviewButton.Name = "PrintPreviewButton";
			this.PrintPreviewButton.Size = new System.Drawing.Size(95, 24);
			this.PrintPreviewButton.TabIndex = 8;
			this.PrintPreviewButton.Text = "Print Preview";
			this.PrintPreviewButton.Click += new System.EventHandler(this.PrintPreview_Click);
			// 
			// PrintButton
			// 
			this.PrintButton.Location = new System.Drawing.Point(8, 64);
			this.PrintButton.Name = "PrintButton";
			this.PrintButton.Size = new System.Drawing.Size(63, 24);
			this.PrintButton.TabIndex = 7;
			this.PrintButton.Text = "Print";
			this.PrintButton.Click += new System.EventHandler(this.Print_Click);
			// 
			// CopyButton
			// 
			this.CopyButton.Location = new System.Drawing.Point(0, 0);
			this.CopyButton.Name = "CopyButton";
			this.CopyButton.Size = new System.Drawing.Size(75, 23);
			this.CopyButton.TabIndex = 0;
			this.CopyButton.Click += new System.EventHandler(this.CopyToClipboard_Click);
			// 
			// RendererDemo
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(748, 490);
			this.Controls.Add(this.panel);
			this.Controls.Add(this.rendererControl);
			this.MaximizeBox = false;
			this.Name = "RendererDemo";
			this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Hide;
			this.Text = "DemoRenderer - C#";
			this.panel.ResumeLayout(false);
			this.ResumeLayout(false);

		}
		#endregion

		/// <summary>
		/// The main entry point for the application.
		/// </summary>
		[STAThread]
		static void Main()
		{
			Application.EnableVisualStyles();
			Application.Run(new RendererDemo());
		}

		private void openFileDialog1_FileOk(object sender, System.ComponentModel.CancelEventArgs e)
		{
			// Runs only when the user accepts a file; setting FileName leaves loading to the
			// renderer.
			rendererControl.FileName = openFileDialog.FileName;
		}

		private void Open_Click(object sender, System.EventArgs e)
		{
			openFileDialog.ShowDialog();
		}

		private void ExplicitCarbon_CheckedChanged(object sender, System.EventArgs e)
		{
			rendererControl.Preferences.CarbonLabelDisplay = ExplicitCarbonCheckBox.Checked;
			// The grid does not see changes made outside it, so it is refreshed to show the new
			// value.
			PreferencesPropertyGrid.Refresh();
		}

		private void CopyToClipboard_Click(object sender, System.EventArgs e)
		{
			rendererControl.CopyToClipboard();
		}

		private void Print_Click(object sender, System.EventArgs e)
		{
			rendererControl.DoPrint();
		}

		private void PrintPreview_Click(object sender, System.EventArgs e)
		{
			rendererControl.DoPrintPreview();
		}

		protected void Preferences_ValueChanged(object sender, PropertyValueChangedEventArgs e)
		{
			// Matches the grid row by its label text, so renaming the property stops this sync.
			// Setting Checked raises CheckedChanged, which writes the same value back and
			// refreshes the grid.
			if (e.ChangedItem.Label == "CarbonLabelDisplay")
			{
				ExplicitCarbonCheckBox.Checked = rendererControl.Preferences.CarbonLabelDisplay;
			}
		}

		private void StructureChanged(object sender, System.EventArgs e)
		{
			string structureString;			
			// IsReaction is tested first, so a structure reporting both is labelled a reaction.
			if (rendererControl.IsReaction)
				structureString = "Reaction";
			else if (rendererControl.IsMolecule)
				structureString = "Molecule";
			else
				structureString = "No Data Set";

			StructureTypeLabel.Text = "Structure Type: " + structureString;
		}

		private void testMenuItem_Click(Object sender, System.EventArgs e) 
		{
			MessageBox.Show("Test Menu Click");
		}

		private void AddTestMenuItem() {
			// ContextMenu Click Event Testing
			ContextMenuStrip rendererMenu = rendererControl.ContextMenuStrip;
			// If the renderer has no context menu, no test item is added.
			if (rendererMenu != null) 
			{
				ToolStripMenuItem testMenuItem = new ToolStripMenuItem();
				
				testMenuItem.Name = "TestMenuItem";
				testMenuItem.Text = "&Test Menu Item";
				testMenuItem.ShortcutKeys = (Keys.T | Keys.Control);
				testMenuItem.Click += new System.EventHandler(testMenuItem_Click);
				rendererMenu.Items.Add(testMenuItem);
			}
		}
	}
}
