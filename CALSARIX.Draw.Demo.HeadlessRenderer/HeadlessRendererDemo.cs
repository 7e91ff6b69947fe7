/*
 * A Windows Forms window loads a structure file and passes its contents to a headless renderer.
 * The result is drawn in a display control next to a property grid that edits that renderer.
 * Loading stores the file's text or bytes in StructureData and picks fileType from the extension.
 * DoPaint then draws either straight onto the control's Graphics or through a bitmap or metafile
 * cached in image. Each handler that changes the drawing disposes and clears image and invalidates
 * the control. The hydrogen menu and the grid are kept in step in both directions.
 */
using System;
using System.Drawing;
using System.IO;
using System.ComponentModel;
using System.Windows.Forms;

using CALSARIX.Draw.HeadlessRenderer;
using CALSARIX.Draw.Utils;

namespace CALSARIX.Draw.Demo.HeadlessRenderer {
	public class HeadlessRendererDemo : System.Windows.Forms.Form {
		private System.Windows.Forms.MainMenu mainMenu;
		private System.Windows.Forms.MenuItem FileMenu;
		private System.Windows.Forms.MenuItem ColorsMenu;
		private System.Windows.Forms.MenuItem BackgroundColorMenu;
		private System.Windows.Forms.MenuItem ForegroundColorMenu;
		private System.Windows.Forms.ColorDialog colorDialog;
		private System.Windows.Forms.MenuItem HydrogenDisplayMenu;
		private System.Windows.Forms.MenuItem menuItemOff;
		private System.Windows.Forms.MenuItem menuItemHetero;
		private System.Windows.Forms.MenuItem menuItemTerminal;
		private System.Windows.Forms.MenuItem menuItemHeteroTerminal;
		private System.Windows.Forms.MenuItem menuItemAll;
		private System.Windows.Forms.OpenFileDialog openFileDialog;
		private CALSARIX.Draw.HeadlessRenderer.HeadlessRenderer headlessRenderer;
		/// <summary>
		/// Starts as CTFile, so a first load whose name matches none of the extension tests is read
		/// as text and rendered as a CTFile.
		/// </summary>
		private CALSARIX.Draw.HeadlessRenderer.StructureType fileType = StructureType.CTFile;
		private System.Windows.Forms.MenuItem menuload;
		private System.Windows.Forms.MenuItem RenderModeMenu;
		private System.Windows.Forms.MenuItem menupaintgraphics;
		private System.Windows.Forms.MenuItem menupaintbmp;
		private System.Windows.Forms.MenuItem menupaintmetafile;

		private System.Windows.Forms.PropertyGrid propertyGrid1;
		private System.Windows.Forms.Button RedrawButton;
		private System.ComponentModel.IContainer components;
		private System.Windows.Forms.CheckBox AutoRedrawBox;
		private System.Windows.Forms.Panel panel1;
		private System.Windows.Forms.Splitter splitter1;
		private MoleculeDisplayControl moleculeDisplayControl;
		/// <summary>
		/// A string for text formats, a byte array for sketch files.
		/// </summary>
		private object StructureData;
		/// <summary>
		/// Cached render for the bitmap and metafile modes; null means it is rebuilt on the next
		/// paint.
		/// </summary>
		private Image image;
		/// <summary>
		/// Holds the render-mode menu item last clicked; DoPaint compares it by reference against
		/// the three mode items.
		/// </summary>
		private System.Windows.Forms.MenuItem PaintModeMenuItem;

		public HeadlessRendererDemo() {
			InitializeComponent();
			// Also hands the display control a reference back to this form.
			headlessRenderer.ParentComponent = this;
			moleculeDisplayControl.demo = this;
			// Null is the startup state, which DoPaint treats as Graphics mode, and the three
			// checks below match that.
			PaintModeMenuItem = null;
			menupaintgraphics.Checked = true;
			menupaintbmp.Checked = false;
			menupaintmetafile.Checked = false;
			// Re-derives the hydrogen menu checks from the renderer's actual preference, replacing
			// the designer's default check on Off.
			setHydrogenDisplayModeMenuItem();
			propertyGrid1.PropertyValueChanged += new PropertyValueChangedEventHandler(propertyGrid1_ValueChanged);
		}
	
		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing ) {
			// The container is only disposed on an explicit dispose; it is the container passed to
			// the renderer's constructor.
			if(disposing) {
				if (components != null) {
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
		private void InitializeComponent() {
			this.components = new System.ComponentModel.Container();
			this.mainMenu = new System.Windows.Forms.MainMenu();
			this.FileMenu = new System.Windows.Forms.MenuItem();
			this.menuload = new System.Windows.Forms.MenuItem();
			this.ColorsMenu = new System.Windows.Forms.MenuItem();
			this.BackgroundColorMenu = new System.Windows.Forms.MenuItem();
			this.ForegroundColorMenu = new System.Windows.Forms.MenuItem();
			this.HydrogenDisplayMenu = new System.Windows.Forms.MenuItem();
			this.menuItemOff = new System.Windows.Forms.MenuItem();
			this.menuItemHetero = new System.Windows.Forms.MenuItem();
			this.menuItemTerminal = new System.Windows.Forms.MenuItem();
			this.menuItemHeteroTerminal = new System.Windows.Forms.MenuItem();
			this.menuItemAll = new System.Windows.Forms.MenuItem();
			this.RenderModeMenu = new System.Windows.Forms.MenuItem();
			this.menupaintgraphics = new System.Windows.Forms.MenuItem();
			this.menupaintbmp = new System.Windows.Forms.MenuItem();
			this.menupaintmetafile = new System.Windows.Forms.MenuItem();
			this.headlessRenderer = new CALSARIX.Draw.HeadlessRenderer.HeadlessRenderer(this.components);
			this.colorDialog = new System.Windows.Forms.ColorDialog();
			this.openFileDialog = new System.Windows.Forms.OpenFileDialog();
			this.propertyGrid1 = new System.Windows.Forms.PropertyGrid();
			this.RedrawButton = new System.Windows.Forms.Button();
			this.moleculeDisplayControl = new MoleculeDisplayControl();
			this.AutoRedrawBox = new System.Windows.Forms.CheckBox();
			this.panel1 = new System.Windows.Forms.Panel();
			this.splitter1 = new System.Windows.Forms.Splitter();
			this.panel1.SuspendLayout();
			this.SuspendLayout();
			// 
			// mainMenu
			// 
			this.mainMenu.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
																					 this.FileMenu,
																					 this.RenderModeMenu});
			// 
			// FileMenu
			// 
			this.FileMenu.Index = 0;
			this.FileMenu.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
																					 this.menuload,
																					 this.ColorsMenu,
																					 this.HydrogenDisplayMenu});
			this.FileMenu.Text = "File";
			// 
			// menuload
			// 
			this.menuload.Index = 0;
			this.menuload.Text = "Load...";
			this.menuload.Click += new System.EventHandler(this.menuloadclick);
			// 
			// ColorsMenu
			// 
			this.ColorsMenu.Index = 1;
			this.ColorsMenu.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
																					   this.BackgroundColorMenu,
																					   this.ForegroundColorMenu});
			this.ColorsMenu.Text = "Colors";
			// 
			// BackgroundColorMenu
			// 
			this.BackgroundColorMenu.Index = 0;
			this.BackgroundColorMenu.Text = "Background...";
			this.BackgroundColorMenu.Click += new System.EventHandler(this.menubgcolorclick);
			// 
			// ForegroundColorMenu
			// 
			this.ForegroundColorMenu.Index = 1;
			this.ForegroundColorMenu.Text = "Foreground...";
			this.ForegroundColorMenu.Click += new System.EventHandler(this.menufgcolorclick);
			// 
			// HydrogenDisplayMenu
			// 
			this.HydrogenDisplayMenu.Index = 2;
			this.HydrogenDisplayMenu.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
																								this.menuItemOff,
																								this.menuItemHetero,
																								this.menuItemTerminal,
																								this.menuItemHeteroTerminal,
																								this.menuItemAll});
			this.HydrogenDisplayMenu.Text = "HydrogenDisplay";
			// 
			// menuItemOff
			// 
			this.menuItemOff.Checked = true;
			this.menuItemOff.Index = 0;
			this.menuItemOff.RadioCheck = true;
			this.menuItemOff.Text = "Off";
			this.menuItemOff.Click += new System.EventHandler(this.menuhydrogendisplayclick);
			// 
			// menuItemHetero
			// 
			this.menuItemHetero.Index = 1;
			this.menuItemHetero.RadioCheck = true;
			this.menuItemHetero.Text = "Hetero";
			this.menuItemHetero.Click += new System.EventHandler(this.menuhydrogendisplayclick);
			// 
			// menuItemTerminal
			// 
			this.menuItemTerminal.Index = 2;
			this.menuItemTerminal.RadioCheck = true;
			this.menuItemTerminal.Text = "Terminal";
			this.menuItemTerminal.Click += new System.EventHandler(this.menuhydrogendisplayclick);
			// 
			// menuItemHeteroTerminal
			// 
			this.menuItemHeteroTerminal.Index = 3;
			this.menuItemHeteroTerminal.RadioCheck = true;
			this.menuItemHeteroTerminal.Text = "Hetero and Terminal";
			this.menuItemHeteroTerminal.Click += new System.EventHandler(this.menuhydrogendisplayclick);
			// 
			// menuItemAll
			// 
			this.menuItemAll.Index = 4;
			this.menuItemAll.RadioCheck = true;
			this.menuItemAll.Text = "All";
			this.menuItemAll.Click += new System.EventHandler(this.menuhydrogendisplayclick);
			// 
			// RenderModeMenu
			// 
			this.RenderModeMenu.Index = 1;
			this.RenderModeMenu.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
																							this.menupaintgraphics,
																							this.menupaintbmp,
																							this.menupaintmetafile});
			this.RenderModeMenu.Text = "Render Mode";
			// 
			// menupaintgraphics
			// 
			this.menupaintgraphics.Index = 0;
			this.menupaintgraphics.RadioCheck = true;
			this.menupaintgraphics.Text = "Paint to Graphics";
			this.menupaintgraphics.Click += new System.EventHandler(this.menupaintmode);
			// 
			// menupaintbmp
			// 
			this.menupaintbmp.Index = 1;
			this.menupaintbmp.RadioCheck = true;
			this.menupaintbmp.Text = "Paint to Bitmap";
			this.menupaintbmp.Click += new System.EventHandler(this.menupaintmode);
			// 
			// menupaintmetafile
			// 
			this.menupaintmetafile.Index = 2;
			this.menupaintmetafile.RadioCheck = true;
			this.menupaintmetafile.Text = "Paint to Metafile";
			this.menupaintmetafile.Click += new System.EventHandler(this.menupaintmode);
			// 
			// openFileDialog
			// 
			this.openFileDialog.Filter = "molfiles (*.mol)|*.mol|rxnfiles (*.rxn)|*.rxn|sketch files (*.skc)|*.skc|SMILES " +
				"files (*.smi)|*.smi|All structure files (*.mol;*.rxn;*.skc;*.smi)|*.mol;*.rxn;*" +
				".skc;*.smi";
			this.openFileDialog.FileOk += new System.ComponentModel.CancelEventHandler(this.DoFileOk);
			// 
			// propertyGrid1
			// 
			this.propertyGrid1.Anchor = (System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
				| (System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right);
			this.propertyGrid1.CommandsVisibleIfAvailable = true;
			this.propertyGrid1.LargeButtons = false;
			this.propertyGrid1.LineColor = System.Drawing.SystemColors.ScrollBar;
			this.propertyGrid1.Location = new System.Drawing.Point(8, 40);
			this.propertyGrid1.Name = "propertyGrid1";
			this.propertyGrid1.PropertySort = System.Windows.Forms.PropertySort.CategorizedAlphabetical;
			this.propertyGrid1.SelectedObject = this.headlessRenderer;
			this.propertyGrid1.Size = new System.Drawing.Size(290, 331);
			this.propertyGrid1.TabIndex = 1;
			this.propertyGrid1.Text = "propertyGrid1";
			this.propertyGrid1.ViewBackColor = System.Drawing.SystemColors.Window;
			this.propertyGrid1.ViewForeColor = System.Drawing.SystemColors.WindowText;
			// 
			// RedrawButton
			// 
			this.RedrawButton.Anchor = (System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right);
			this.RedrawButton.Location = new System.Drawing.Point(200, 8);
			this.RedrawButton.Name = "RedrawButton";
			this.RedrawButton.Size = new System.Drawing.Size(88, 21);
			this.RedrawButton.TabIndex = 2;
			this.RedrawButton.Text = "Redraw image";
			this.RedrawButton.Click += new System.EventHandler(this.RedrawButton_Click);
			// 
			// moleculeDisplayControl
			// 
			this.moleculeDisplayControl.Dock = System.Windows.Forms.DockStyle.Left;
			this.moleculeDisplayControl.Location = new System.Drawing.Point(0, 0);
			this.moleculeDisplayControl.Name = "moleculeDisplayControl";
			this.moleculeDisplayControl.Size = new System.Drawing.Size(400, 371);
			this.moleculeDisplayControl.TabIndex = 3;
			// 
			// AutoRedrawBox
			// 
			this.AutoRedrawBox.Location = new System.Drawing.Point(8, 8);
			this.AutoRedrawBox.Name = "AutoRedrawBox";
			this.AutoRedrawBox.Size = new System.Drawing.Size(96, 21);
			this.AutoRedrawBox.TabIndex = 4;
			this.AutoRedrawBox.Text = "Auto Redraw";
			// 
			// panel1
			// 
			this.panel1.Controls.Add(this.AutoRedrawBox);
			this.panel1.Controls.Add(this.RedrawButton);
			this.panel1.Controls.Add(this.propertyGrid1);
			this.panel1.Dock = System.Windows.Forms.DockStyle.Fill;
			this.panel1.Location = new System.Drawing.Point(400, 0);
			this.panel1.Name = "panel1";
			this.panel1.Size = new System.Drawing.Size(304, 371);
			this.panel1.TabIndex = 5;
			// 
			// splitter1
			// 
			this.splitter1.Location = new System.Drawing.Point(400, 0);
			this.splitter1.Name = "splitter1";
			this.splitter1.Size = new System.Drawing.Size(8, 371);
			this.splitter1.TabIndex = 6;
			this.splitter1.TabStop = false;
			// 
			// HeadlessRendererDemo
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(704, 371);
			this.Controls.Add(this.splitter1);
			this.Controls.Add(this.panel1);
			this.Controls.Add(this.moleculeDisplayControl);
			this.Menu = this.mainMenu;
			this.Name = "HeadlessRendererDemo";
			this.Text = "DemoHeadlessRenderer - C#";
			this.panel1.ResumeLayout(false);
			this.ResumeLayout(false);

		}
		#endregion

		/// <summary>
		/// The main entry point for the application.
		/// </summary>
		[STAThread]
		static void Main() {
			// Blocks until the window closes.
			Application.Run(new HeadlessRendererDemo());
		}

		/// <summary>
		/// Graphics mode renders straight to the control on every paint; bitmap and metafile modes
		/// render once into image and afterwards only draw that copy.
		/// </summary>
		public void DoPaint( object sender, System.Windows.Forms.PaintEventArgs e ){
			// Before any file is loaded the renderer is given an empty string instead of null.
			if(StructureData == null){
				StructureData = "";
			}
			if(StructureData != null){
				Graphics g = e.Graphics;
				// Used by the bitmap and metafile modes; Graphics mode passes ClientRectangle.Size
				// instead.
				int Width = moleculeDisplayControl.Width;
				int Height = moleculeDisplayControl.Height;
				// A null PaintModeMenuItem is the startup state and means Graphics mode.
				if(PaintModeMenuItem == menupaintgraphics || PaintModeMenuItem == null){
					headlessRenderer.PaintMolecule(
						e.Graphics,
						StructureData,
						fileType,
						moleculeDisplayControl.ClientRectangle.Size,
						Point.Empty
					);
				}else if(PaintModeMenuItem == menupaintbmp){
					// The cached image keeps the size of the paint that made it; after a resize it
					// is stretched to the new size until something clears image.
					if(image == null){
						image = headlessRenderer.PaintMolecule(StructureData,fileType,Width,Height);
					}
					// Scales the cached image to the current size; for example, a 400x371 bitmap
					// is stretched to 500x371 after the control widens.
					g.DrawImage(image,0,0,Width,Height);
				}else if(PaintModeMenuItem == menupaintmetafile){
					if(image == null){
						// The HDC must be released before g is used again for DrawImage, since
						// GDI+ calls on a Graphics fail while its HDC is held.
						IntPtr hdc = g.GetHdc();
						// This overload takes the device context as well as the size, unlike the
						// bitmap call above.
						image = headlessRenderer.PaintMolecule(StructureData,fileType,hdc,Width,Height);
						g.ReleaseHdc(hdc);
					}
					g.DrawImage(image,0,0,Width,Height);
				}
			}
		}
		/// <summary>
		/// Runs only when the user confirms the dialog, so a cancelled Load changes nothing.
		/// </summary>
		private void DoFileOk( object sender, System.ComponentModel.CancelEventArgs e){
			String filename = openFileDialog.FileName;
			// Lowered so the extension tests ignore case; the lowered name is also what gets
			// shown in the title; the dialog's own name is what gets opened (Linux paths are case-sensitive).
			filename = filename.ToLower();
			// Sketch files are kept as raw bytes; every other type is read as text.
			if(filename.EndsWith(".skc")){
				fileType = StructureType.SketchFile;
				using(FileStream infile = new FileStream(openFileDialog.FileName,FileMode.Open,FileAccess.Read)){
					byte[] bArray = new byte[infile.Length];
					// The cast to int limits this path to files whose length fits in an int.
					infile.Read(bArray,0,(int)infile.Length);
					StructureData = bArray;
				}
			}else{
				// If no test matches, fileType keeps its value from the previous load.
				if(filename.EndsWith("smi")){
					fileType = StructureType.Smiles;
				}else if(filename.EndsWith("mol") || filename.EndsWith("rxn")){
					fileType = StructureType.CTFile;
				}
				// Text formats are decoded with the shared encoding from DrawUtil rather than the
				// reader's default.
				using(StreamReader filestream = new StreamReader(openFileDialog.FileName,DrawUtil.Encoding)){
					StructureData = filestream.ReadToEnd();
				}
			}
			// Shows the lowered name, so the title can differ in case from the path on disk.
			this.Text = "DemoHeadlessRenderer - C#  " + filename;
			// Every change that affects the drawing disposes and clears the cached image so the
			// next paint rebuilds it.
			if(image != null){
				// Disposing before dropping the reference frees the old image's resources at once
				// rather than waiting for collection.
				image.Dispose();
				image = null;
			}
			moleculeDisplayControl.Invalidate();
		}

		private void menuloadclick(object sender, System.EventArgs e) {
			// The result is ignored because loading happens in DoFileOk through the FileOk event.
			openFileDialog.ShowDialog();
		}
		
		private void menubgcolorclick(object sender, System.EventArgs e) {
			// Cancelling leaves the color, the cached image and the grid untouched.
			if(colorDialog.ShowDialog() != DialogResult.OK){
				return;
			}
			headlessRenderer.Preferences.BackColor = colorDialog.Color;
			if(image != null){
				image.Dispose();
				image = null;
			}
			moleculeDisplayControl.Invalidate();
			// Refresh so the grid shows a preference changed outside it.
			propertyGrid1.Refresh();
		}

		private void menufgcolorclick(object sender, System.EventArgs e) {
			if(colorDialog.ShowDialog() != DialogResult.OK){
				return;
			}
			// Writes the same preferences object the grid shows, which is why the grid is
			// refreshed below.
			headlessRenderer.Preferences.ForeColor = colorDialog.Color;
			if(image != null){
				image.Dispose();
				image = null;
			}
			moleculeDisplayControl.Invalidate();
			propertyGrid1.Refresh();
		}

		private void menuhydrogendisplayclick(object sender, System.EventArgs e) {
			// All five hydrogen items share this handler, so sender is always one of them.
			MenuItem selectedItem = (MenuItem)sender;
			foreach( MenuItem item in HydrogenDisplayMenu.MenuItems){
				if(item == selectedItem){
					// ALL is the default, which covers menuItemAll.
					CALSARIX.Draw.Renderer.Preferences.HydrogenDisplayMode hmode = CALSARIX.Draw.Renderer.Preferences.HydrogenDisplayMode.All;
					if (selectedItem == menuItemOff) {
						hmode = CALSARIX.Draw.Renderer.Preferences.HydrogenDisplayMode.Off;
					} else if (selectedItem == menuItemTerminal) {
						hmode = CALSARIX.Draw.Renderer.Preferences.HydrogenDisplayMode.Terminal;
					} else if (selectedItem == menuItemHetero) {
						hmode = CALSARIX.Draw.Renderer.Preferences.HydrogenDisplayMode.Hetero;
					} else if (selectedItem == menuItemHeteroTerminal) {
						hmode = CALSARIX.Draw.Renderer.Preferences.HydrogenDisplayMode.HeteroOrTerminal;
					}
					// Setting the preference here does not raise the grid's PropertyValueChanged,
					// so the grid is refreshed explicitly below.
					headlessRenderer.Preferences.HydrogenDisplayMode = hmode;
				}else{
					if(item.Checked){
						item.Checked = false;
					}
				}
			}
			// The loop skips the selected item, so it is checked here.
			selectedItem.Checked = true;
			if(image != null){
				image.Dispose();
				image = null;
			}
			moleculeDisplayControl.Invalidate();
			propertyGrid1.Refresh();
		}

		private void menupaintmode(object sender, System.EventArgs e) {
			// Shared by all three render-mode items; the clicked item becomes the mode DoPaint
			// checks.
			PaintModeMenuItem = (MenuItem)sender;
			menupaintgraphics.Checked = false;
			menupaintbmp.Checked = false;
			menupaintmetafile.Checked = false;
			PaintModeMenuItem.Checked = true;
			// The cache is cleared so that a bitmap is not reused in metafile mode, or the other
			// way round.
			if(image != null){
				image.Dispose();
				image = null;
			}
			moleculeDisplayControl.Invalidate();
		}

		/// <summary>
		/// In bitmap and metafile modes this forces a fresh render; in Graphics mode it only
		/// repaints.
		/// </summary>
		private void RedrawButton_Click(object sender, System.EventArgs e) {
			if(image != null){
				image.Dispose();
				image = null;
			}
			moleculeDisplayControl.Invalidate();
		}

		protected void propertyGrid1_ValueChanged(object sender, PropertyValueChangedEventArgs e) {
			// Keeps the menu in step when the mode is edited in the grid; matched by label text.
			if("HydrogenDisplayMode" == e.ChangedItem.Label){
				setHydrogenDisplayModeMenuItem();
			}
			// Without Auto Redraw, grid edits show only after the Redraw button is pressed.
			if(AutoRedrawBox.Checked){
				// Reuses the button handler; it ignores its arguments, so null is passed.
				RedrawButton_Click(null,null);
			}
		}

		/// <summary>
		/// All five items are cleared first; a mode outside these five leaves none checked.
		/// </summary>
		protected void setHydrogenDisplayModeMenuItem(){
			// Called from the constructor and after grid edits; each branch below checks exactly
			// one item and returns.
			menuItemOff.Checked = false;
			menuItemTerminal.Checked = false;
			menuItemHetero.Checked = false;
			menuItemHeteroTerminal.Checked = false;
			menuItemAll.Checked = false;
						
			CALSARIX.Draw.Renderer.Preferences.HydrogenDisplayMode hmode = headlessRenderer.Preferences.HydrogenDisplayMode;

			if (hmode == CALSARIX.Draw.Renderer.Preferences.HydrogenDisplayMode.Off) {
				menuItemOff.Checked = true;
				return;
			}
			if (hmode == CALSARIX.Draw.Renderer.Preferences.HydrogenDisplayMode.Terminal) {
				menuItemTerminal.Checked = true;
				return;
			}
			if (hmode == CALSARIX.Draw.Renderer.Preferences.HydrogenDisplayMode.Hetero) {
				menuItemHetero.Checked = true;
				return;
			}
			if (hmode == CALSARIX.Draw.Renderer.Preferences.HydrogenDisplayMode.HeteroOrTerminal) {
				menuItemHeteroTerminal.Checked = true;
				return;
			}
			if (hmode == CALSARIX.Draw.Renderer.Preferences.HydrogenDisplayMode.All) {
				menuItemAll.Checked = true;
				return;
			}
		}
	}
}
