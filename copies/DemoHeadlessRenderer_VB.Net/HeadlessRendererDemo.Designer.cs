using System.Windows.Forms;
using CALSARIX.Draw.HeadlessRenderer;
using CALSARIX.Draw.Utils;

namespace DemoHeadlessRenderer_VB.Net {
	public class HeadlessRendererDemo : System.Windows.Forms.Form {
		private System.ComponentModel.IContainer components;
		private System.Windows.Forms.MainMenu _mainMenu;
		private System.Windows.Forms.MenuItem _FileMenu;
		private System.Windows.Forms.MenuItem _ColorsMenu;
		private System.Windows.Forms.MenuItem _BackgroundColorMenu;
		private System.Windows.Forms.MenuItem _ForegroundColorMenu;
		private System.Windows.Forms.ColorDialog _colorDialog;
		private System.Windows.Forms.MenuItem _HydrogenDisplayMenu;
		private System.Windows.Forms.MenuItem _menuItemOff;
		private System.Windows.Forms.MenuItem _menuItemHetero;
		private System.Windows.Forms.MenuItem _menuItemTerminal;
		private System.Windows.Forms.MenuItem _menuItemHeteroTerminal;
		private System.Windows.Forms.MenuItem _menuItemAll;
		private System.Windows.Forms.OpenFileDialog _openFileDialog;
		private CALSARIX.Draw.HeadlessRenderer.HeadlessRenderer _headlessRenderer;
		private System.Windows.Forms.MenuItem _menuload;
		private System.Windows.Forms.MenuItem _RenderModeMenu;
		private System.Windows.Forms.MenuItem _menupaintgraphics;
		private System.Windows.Forms.MenuItem _menupaintbmp;
		private System.Windows.Forms.MenuItem _menupaintmetafile;
		private System.Windows.Forms.PropertyGrid _propertyGrid1;
		private System.Windows.Forms.Button _RedrawButton;
		private System.Windows.Forms.CheckBox _AutoRedrawBox;
		private System.Windows.Forms.MenuItem _PaintModeMenuItem;
		private MoleculeDisplayControl _moleculeDisplayControl2;
		private MoleculeDisplayControl _MoleculeDisplayControl;
		private System.Windows.Forms.Splitter _Splitter1;
		private System.Windows.Forms.Panel _Panel1;
		object StructureData;
		StructureType fileType;
		System.Drawing.Image image;
		[System.STAThread]
		public static void Main() {
			Application.Run(DemoHeadlessRenderer_VB.Net.My.MyProject.Forms.HeadlessRendererDemo);
		}
		public HeadlessRendererDemo() {
			this.Paint += DoPaint;
			StructureData = null;
			fileType = StructureType.CALSARIX_MOLECULE;
			image = null;
			InitializeComponent();
			MoleculeDisplayControl.demo = this;
			PaintModeMenuItem = null;
			menupaintgraphics.Checked = true;
			menupaintbmp.Checked = false;
			menupaintmetafile.Checked = false;
			setHydrogenDisplayModeMenuItem();
		}
		protected override void Dispose(bool disposing) {
			if (disposing && components != null) {
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		internal virtual System.Windows.Forms.MainMenu mainMenu {
			get {
				return this._mainMenu;
			}
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
			set {
				this._mainMenu = value;
			}
		}

		internal virtual System.Windows.Forms.MenuItem FileMenu {
			get {
				return this._FileMenu;
			}
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
			set {
				this._FileMenu = value;
			}
		}

		internal virtual System.Windows.Forms.MenuItem ColorsMenu {
			get {
				return this._ColorsMenu;
			}
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
			set {
				this._ColorsMenu = value;
			}
		}

		internal virtual System.Windows.Forms.MenuItem BackgroundColorMenu {
			get {
				return this._BackgroundColorMenu;
			}
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
			set {
				if (this._BackgroundColorMenu != null) {
					this._BackgroundColorMenu.Click -= menubgcolorclick;
				}
				this._BackgroundColorMenu = value;
				if (this._BackgroundColorMenu != null) {
					this._BackgroundColorMenu.Click += menubgcolorclick;
				}
			}
		}

		internal virtual System.Windows.Forms.MenuItem ForegroundColorMenu {
			get {
				return this._ForegroundColorMenu;
			}
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
			set {
				if (this._ForegroundColorMenu != null) {
					this._ForegroundColorMenu.Click -= menufgcolorclick;
				}
				this._ForegroundColorMenu = value;
				if (this._ForegroundColorMenu != null) {
					this._ForegroundColorMenu.Click += menufgcolorclick;
				}
			}
		}

		internal virtual System.Windows.Forms.ColorDialog colorDialog {
			get {
				return this._colorDialog;
			}
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
			set {
				this._colorDialog = value;
			}
		}

		internal virtual System.Windows.Forms.MenuItem HydrogenDisplayMenu {
			get {
				return this._HydrogenDisplayMenu;
			}
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
			set {
				this._HydrogenDisplayMenu = value;
			}
		}

		internal virtual System.Windows.Forms.MenuItem menuItemOff {
			get {
				return this._menuItemOff;
			}
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
			set {
				if (this._menuItemOff != null) {
					this._menuItemOff.Click -= menuhydrogendisplayclick;
				}
				this._menuItemOff = value;
				if (this._menuItemOff != null) {
					this._menuItemOff.Click += menuhydrogendisplayclick;
				}
			}
		}

		internal virtual System.Windows.Forms.MenuItem menuItemHetero {
			get {
				return this._menuItemHetero;
			}
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
			set {
				if (this._menuItemHetero != null) {
					this._menuItemHetero.Click -= menuhydrogendisplayclick;
				}
				this._menuItemHetero = value;
				if (this._menuItemHetero != null) {
					this._menuItemHetero.Click += menuhydrogendisplayclick;
				}
			}
		}

		internal virtual System.Windows.Forms.MenuItem menuItemTerminal {
			get {
				return this._menuItemTerminal;
			}
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
			set {
				if (this._menuItemTerminal != null) {
					this._menuItemTerminal.Click -= menuhydrogendisplayclick;
				}
				this._menuItemTerminal = value;
				if (this._menuItemTerminal != null) {
					this._menuItemTerminal.Click += menuhydrogendisplayclick;
				}
			}
		}

		internal virtual System.Windows.Forms.MenuItem menuItemHeteroTerminal {
			get {
				return this._menuItemHeteroTerminal;
			}
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
			set {
				if (this._menuItemHeteroTerminal != null) {
					this._menuItemHeteroTerminal.Click -= menuhydrogendisplayclick;
				}
				this._menuItemHeteroTerminal = value;
				if (this._menuItemHeteroTerminal != null) {
					this._menuItemHeteroTerminal.Click += menuhydrogendisplayclick;
				}
			}
		}

		internal virtual System.Windows.Forms.MenuItem menuItemAll {
			get {
				return this._menuItemAll;
			}
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
			set {
				if (this._menuItemAll != null) {
					this._menuItemAll.Click -= menuhydrogendisplayclick;
				}
				this._menuItemAll = value;
				if (this._menuItemAll != null) {
					this._menuItemAll.Click += menuhydrogendisplayclick;
				}
			}
		}

		internal virtual System.Windows.Forms.OpenFileDialog openFileDialog {
			get {
				return this._openFileDialog;
			}
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
			set {
				if (this._openFileDialog != null) {
					this._openFileDialog.FileOk -= DoFileOk;
				}
				this._openFileDialog = value;
				if (this._openFileDialog != null) {
					this._openFileDialog.FileOk += DoFileOk;
				}
			}
		}

		internal virtual CALSARIX.Draw.HeadlessRenderer.HeadlessRenderer headlessRenderer {
			get {
				return this._headlessRenderer;
			}
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
			set {
				this._headlessRenderer = value;
			}
		}

		internal virtual System.Windows.Forms.MenuItem menuload {
			get {
				return this._menuload;
			}
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
			set {
				if (this._menuload != null) {
					this._menuload.Click -= menuloadclick;
				}
				this._menuload = value;
				if (this._menuload != null) {
					this._menuload.Click += menuloadclick;
				}
			}
		}

		internal virtual System.Windows.Forms.MenuItem RenderModeMenu {
			get {
				return this._RenderModeMenu;
			}
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
			set {
				this._RenderModeMenu = value;
			}
		}

		internal virtual System.Windows.Forms.MenuItem menupaintgraphics {
			get {
				return this._menupaintgraphics;
			}
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
			set {
				if (this._menupaintgraphics != null) {
					this._menupaintgraphics.Click -= menupaintmode;
				}
				this._menupaintgraphics = value;
				if (this._menupaintgraphics != null) {
					this._menupaintgraphics.Click += menupaintmode;
				}
			}
		}

		internal virtual System.Windows.Forms.MenuItem menupaintbmp {
			get {
				return this._menupaintbmp;
			}
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
			set {
				if (this._menupaintbmp != null) {
					this._menupaintbmp.Click -= menupaintmode;
				}
				this._menupaintbmp = value;
				if (this._menupaintbmp != null) {
					this._menupaintbmp.Click += menupaintmode;
				}
			}
		}

		internal virtual System.Windows.Forms.MenuItem menupaintmetafile {
			get {
				return this._menupaintmetafile;
			}
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
			set {
				if (this._menupaintmetafile != null) {
					this._menupaintmetafile.Click -= menupaintmode;
				}
				this._menupaintmetafile = value;
				if (this._menupaintmetafile != null) {
					this._menupaintmetafile.Click += menupaintmode;
				}
			}
		}

		internal virtual System.Windows.Forms.PropertyGrid propertyGrid1 {
			get {
				return this._propertyGrid1;
			}
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
			set {
				if (this._propertyGrid1 != null) {
					this._propertyGrid1.PropertyValueChanged -= propertyGrid1_ValueChanged;
				}
				this._propertyGrid1 = value;
				if (this._propertyGrid1 != null) {
					this._propertyGrid1.PropertyValueChanged += propertyGrid1_ValueChanged;
				}
			}
		}

		internal virtual System.Windows.Forms.Button RedrawButton {
			get {
				return this._RedrawButton;
			}
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
			set {
				if (this._RedrawButton != null) {
					this._RedrawButton.Click -= RedrawButton_Click;
				}
				this._RedrawButton = value;
				if (this._RedrawButton != null) {
					this._RedrawButton.Click += RedrawButton_Click;
				}
			}
		}

		internal virtual System.Windows.Forms.CheckBox AutoRedrawBox {
			get {
				return this._AutoRedrawBox;
			}
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
			set {
				this._AutoRedrawBox = value;
			}
		}

		internal virtual System.Windows.Forms.MenuItem PaintModeMenuItem {
			get {
				return this._PaintModeMenuItem;
			}
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
			set {
				this._PaintModeMenuItem = value;
			}
		}

		private MoleculeDisplayControl moleculeDisplayControl2 {
			get {
				return this._moleculeDisplayControl2;
			}
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
			set {
				this._moleculeDisplayControl2 = value;
			}
		}

		internal virtual MoleculeDisplayControl MoleculeDisplayControl {
			get {
				return this._MoleculeDisplayControl;
			}
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
			set {
				this._MoleculeDisplayControl = value;
			}
		}

		internal virtual System.Windows.Forms.Splitter Splitter1 {
			get {
				return this._Splitter1;
			}
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
			set {
				this._Splitter1 = value;
			}
		}

		internal virtual System.Windows.Forms.Panel Panel1 {
			get {
				return this._Panel1;
			}
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
			set {
				this._Panel1 = value;
			}
		}
		[System.Diagnostics.DebuggerStepThrough()]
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
			this.AutoRedrawBox = new System.Windows.Forms.CheckBox();
			this.moleculeDisplayControl2 = new MoleculeDisplayControl();
			this.MoleculeDisplayControl = new MoleculeDisplayControl();
			this.Splitter1 = new System.Windows.Forms.Splitter();
			this.Panel1 = new System.Windows.Forms.Panel();
			this.Panel1.SuspendLayout();
			this.SuspendLayout();
			//
			//mainMenu
			//
			this.mainMenu.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
				this.FileMenu,
				this.RenderModeMenu
			});
			//
			//FileMenu
			//
			this.FileMenu.Index = 0;
			this.FileMenu.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
				this.menuload,
				this.ColorsMenu,
				this.HydrogenDisplayMenu
			});
			this.FileMenu.Text = "file";
			//
			//menuload
			//
			this.menuload.Index = 0;
			this.menuload.Text = "load";
			//
			//ColorsMenu
			//
			this.ColorsMenu.Index = 1;
			this.ColorsMenu.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
				this.BackgroundColorMenu,
				this.ForegroundColorMenu
			});
			this.ColorsMenu.Text = "colors";
			//
			//BackgroundColorMenu
			//
			this.BackgroundColorMenu.Index = 0;
			this.BackgroundColorMenu.Text = "background";
			//
			//ForegroundColorMenu
			//
			this.ForegroundColorMenu.Index = 1;
			this.ForegroundColorMenu.Text = "foreground";
			//
			//HydrogenDisplayMenu
			//
			this.HydrogenDisplayMenu.Index = 2;
			this.HydrogenDisplayMenu.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
				this.menuItemOff,
				this.menuItemHetero,
				this.menuItemTerminal,
				this.menuItemHeteroTerminal,
				this.menuItemAll
			});
			this.HydrogenDisplayMenu.Text = "HydrogenDisplay";
			//
			//menuItemOff
			//
			this.menuItemOff.Checked = true;
			this.menuItemOff.Index = 0;
			this.menuItemOff.RadioCheck = true;
			this.menuItemOff.Text = "Off";
			//
			//menuItemHetero
			//
			this.menuItemHetero.Index = 1;
			this.menuItemHetero.RadioCheck = true;
			this.menuItemHetero.Text = "Hetero";
			//
			//menuItemTerminal
			//
			this.menuItemTerminal.Index = 2;
			this.menuItemTerminal.RadioCheck = true;
			this.menuItemTerminal.Text = "Terminal";
			//
			//menuItemHeteroTerminal
			//
			this.menuItemHeteroTerminal.Index = 3;
			this.menuItemHeteroTerminal.RadioCheck = true;
			this.menuItemHeteroTerminal.Text = "Hetero and Terminal";
			//
			//menuItemAll
			//
			this.menuItemAll.Index = 4;
			this.menuItemAll.RadioCheck = true;
			this.menuItemAll.Text = "All";
			//
			//RenderModeMenu
			//
			this.RenderModeMenu.Index = 1;
			this.RenderModeMenu.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
				this.menupaintgraphics,
				this.menupaintbmp,
				this.menupaintmetafile
			});
			this.RenderModeMenu.Text = "render mode";
			//
			//menupaintgraphics
			//
			this.menupaintgraphics.Index = 0;
			this.menupaintgraphics.RadioCheck = true;
			this.menupaintgraphics.Text = "paint to graphics";
			//
			//menupaintbmp
			//
			this.menupaintbmp.Index = 1;
			this.menupaintbmp.RadioCheck = true;
			this.menupaintbmp.Text = "paint to bmp";
			//
			//menupaintmetafile
			//
			this.menupaintmetafile.Index = 2;
			this.menupaintmetafile.RadioCheck = true;
			this.menupaintmetafile.Text = "paint to Metafile";
			this.openFileDialog.Filter = "molfiles (*.mol)|*.mol|rxnfiles (*.rxn)|*.rxn|sketch files (*.skc)|*.skc|SMILE" + "S files (*.smi)|*.smi|All structure files (*.mol*.rxn*.skc*.smi)|*.mol;*.rxn;*." + "skc;*.smi";
			//
			//propertyGrid1
			//
			this.propertyGrid1.Anchor = AnchorStyles.Bottom | AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
			this.propertyGrid1.CommandsVisibleIfAvailable = true;
			this.propertyGrid1.LargeButtons = false;
			this.propertyGrid1.LineColor = System.Drawing.SystemColors.ScrollBar;
			this.propertyGrid1.Location = new System.Drawing.Point(0, 40);
			this.propertyGrid1.Name = "propertyGrid1";
			this.propertyGrid1.PropertySort = System.Windows.Forms.PropertySort.CategorizedAlphabetical;
			this.propertyGrid1.SelectedObject = this.headlessRenderer;
			this.propertyGrid1.Size = new System.Drawing.Size(232, 328);
			this.propertyGrid1.TabIndex = 1;
			this.propertyGrid1.Text = "propertyGrid1";
			this.propertyGrid1.ViewBackColor = System.Drawing.SystemColors.Window;
			this.propertyGrid1.ViewForeColor = System.Drawing.SystemColors.WindowText;
			//
			//RedrawButton
			//
			this.RedrawButton.Anchor = AnchorStyles.Top | AnchorStyles.Right;
			this.RedrawButton.Location = new System.Drawing.Point(140, 8);
			this.RedrawButton.Name = "RedrawButton";
			this.RedrawButton.Size = new System.Drawing.Size(88, 21);
			this.RedrawButton.TabIndex = 2;
			this.RedrawButton.Text = "Redraw image";
			//
			//AutoRedrawBox
			//
			this.AutoRedrawBox.Location = new System.Drawing.Point(0, 8);
			this.AutoRedrawBox.Name = "AutoRedrawBox";
			this.AutoRedrawBox.Size = new System.Drawing.Size(96, 21);
			this.AutoRedrawBox.TabIndex = 4;
			this.AutoRedrawBox.Text = "Auto Redraw";
			//
			//moleculeDisplayControl2
			//
			this.moleculeDisplayControl2.Anchor = AnchorStyles.Bottom | AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
			this.moleculeDisplayControl2.Location = new System.Drawing.Point(0, 7);
			this.moleculeDisplayControl2.Name = "moleculeDisplayControl2";
			this.moleculeDisplayControl2.Size = new System.Drawing.Size(344, 360);
			this.moleculeDisplayControl2.TabIndex = 3;
			//
			//MoleculeDisplayControl
			//
			this.MoleculeDisplayControl.Dock = System.Windows.Forms.DockStyle.Left;
			this.MoleculeDisplayControl.Location = new System.Drawing.Point(0, 0);
			this.MoleculeDisplayControl.Name = "MoleculeDisplayControl";
			this.MoleculeDisplayControl.Size = new System.Drawing.Size(320, 371);
			this.MoleculeDisplayControl.TabIndex = 5;
			//
			//Splitter1
			//
			this.Splitter1.Location = new System.Drawing.Point(320, 0);
			this.Splitter1.Name = "Splitter1";
			this.Splitter1.Size = new System.Drawing.Size(3, 371);
			this.Splitter1.TabIndex = 6;
			this.Splitter1.TabStop = false;
			//
			//Panel1
			//
			this.Panel1.Controls.Add(this.AutoRedrawBox);
			this.Panel1.Controls.Add(this.RedrawButton);
			this.Panel1.Controls.Add(this.propertyGrid1);
			this.Panel1.Dock = System.Windows.Forms.DockStyle.Fill;
			this.Panel1.Location = new System.Drawing.Point(323, 0);
			this.Panel1.Name = "Panel1";
			this.Panel1.Size = new System.Drawing.Size(236, 371);
			this.Panel1.TabIndex = 7;
			//
			//HeadlessRendererDemo
			//
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(559, 371);
			this.Controls.Add(this.Panel1);
			this.Controls.Add(this.Splitter1);
			this.Controls.Add(this.MoleculeDisplayControl);
			this.Menu = this.mainMenu;
			this.Name = "HeadlessRendererDemo";
			this.Text = "DemoHeadlessRenderer - VB.Net";
			this.Panel1.ResumeLayout(false);
			this.ResumeLayout(false);

		}

		public void DoPaint(object sender, PaintEventArgs e) {
			int W;
			int H;
			if (StructureData == null) {
				StructureData =  "";
			}
			if (StructureData != null) {
				System.Drawing.Graphics g = e.Graphics;
				W = MoleculeDisplayControl.Width;
				H = MoleculeDisplayControl.Height;

				if (PaintModeMenuItem == menupaintgraphics | PaintModeMenuItem == null) {
					headlessRenderer.PaintMolecule(e.Graphics, StructureData, fileType, MoleculeDisplayControl.ClientRectangle.Size, System.Drawing.Point.Empty);
				}
				else if (PaintModeMenuItem == menupaintbmp) {
					if (image == null) {
						image = headlessRenderer.PaintMolecule(StructureData, fileType, W, H);
					}
					g.DrawImage(image, 0, 0, W, H);
				}
				else if (PaintModeMenuItem == menupaintmetafile) {
					if (image == null) {
						System.IntPtr hdc = g.GetHdc();
						image = headlessRenderer.PaintMolecule(StructureData, fileType, hdc, W, H);
						g.ReleaseHdc(hdc);
					}
					g.DrawImage(image, 0, 0, W, H);
				}
			}
		}
		void DoFileOk(object sender, System.ComponentModel.CancelEventArgs e) {
			string name = openFileDialog.FileName;
			name = name.ToLower();
			//set the filetype based on its name
			if (name.EndsWith("smi")) {
				fileType = StructureType.SMILES;
			}
			else if (name.EndsWith("mol") | name.EndsWith("rxn")) {
				fileType = StructureType.CALSARIX_MOLECULE;
			}
			//sketch file format: keep it in a byte array
			if (name.EndsWith(".skc")) {
				fileType = StructureType.CHEMDRAW_7_0_NATIVE;
				System.IO.FileStream skcfile = new System.IO.FileStream(name, System.IO.FileMode.Open);
				byte[] skcdata =  new byte[checked((int)(skcfile.Length + 1))];
				skcfile.Read(skcdata, 0, checked((int)skcfile.Length));
				skcfile.Close();
				StructureData = skcdata;
			}
			else {
				string aString;
				System.IO.StreamReader reader =  new System.IO.StreamReader(name, DrawUtil.Encoding);
				aString = reader.ReadToEnd();
				reader.Close();
				StructureData = aString;
			}
			Text = "DemoHeadlessRenderer - VB.Net  " + name;
			if (image != null) {
				image.Dispose();
				image = null;
			}
			MoleculeDisplayControl.Invalidate();
		}
		private void menuloadclick(object sender, System.EventArgs e) {
			openFileDialog.ShowDialog();
		}
		private void menubgcolorclick(object sender, System.EventArgs e) {
			if (colorDialog.ShowDialog() != DialogResult.OK) {
				return;
			}
			headlessRenderer.Preferences.BackColor = colorDialog.Color;
			if (image != null) {
				image.Dispose();
				image = null;
			}
			MoleculeDisplayControl.Invalidate();
			this.propertyGrid1.Refresh();
		}
		private void menufgcolorclick(object sender, System.EventArgs e) {
			if (colorDialog.ShowDialog() != DialogResult.OK) {
				return;
			}
			headlessRenderer.Preferences.ForeColor = colorDialog.Color;
			if (image != null) {
				image.Dispose();
				image = null;
			}
			MoleculeDisplayControl.Invalidate();
			this.propertyGrid1.Refresh();
		}
		private void menuhydrogendisplayclick(object sender, System.EventArgs e) {
			var source =  (MenuItem)sender;
				foreach (MenuItem m in HydrogenDisplayMenu.MenuItems) {
				if (m == source) {
					var setting =  CALSARIX.Draw.Renderer.Preferences.HydrogenDisplayMode.All;
					if (source == menuItemOff) {
						setting = CALSARIX.Draw.Renderer.Preferences.HydrogenDisplayMode.Off;
					}
					else if (source == menuItemTerminal) {
						setting = CALSARIX.Draw.Renderer.Preferences.HydrogenDisplayMode.Terminal;
					}
					else if (source == menuItemHetero) {
						setting = CALSARIX.Draw.Renderer.Preferences.HydrogenDisplayMode.Hetero;
					}
					else if (source == menuItemHeteroTerminal) {
						setting = CALSARIX.Draw.Renderer.Preferences.HydrogenDisplayMode.HeteroAndTerminal;
					}
					headlessRenderer.Preferences.HydrogenDisplayMode = setting;
				}
				else if ((m.Checked)) {
					m.Checked = false;
				}
			}
			source.Checked = true;
			if (image != null) {
				image.Dispose();
				image = null;
			}
			MoleculeDisplayControl.Invalidate();
			this.propertyGrid1.Refresh();
		}
		private void menupaintmode(object sender, System.EventArgs e) {
			PaintModeMenuItem = (MenuItem)sender;
			menupaintgraphics.Checked = false;
			menupaintbmp.Checked = false;
			menupaintmetafile.Checked = false;
			PaintModeMenuItem.Checked = true;
			if (image != null) {
				image.Dispose();
				image = null;
			}
			MoleculeDisplayControl.Invalidate();
		}
		private void RedrawButton_Click(object sender, System.EventArgs e) {
			if (image != null) {
				image.Dispose();
				image = null;
			}
			MoleculeDisplayControl.Invalidate();
		}
		protected void propertyGrid1_ValueChanged(object sender, System.Windows.Forms.PropertyValueChangedEventArgs e) {
			if ((e.ChangedItem.Label == "HydrogenDisplayMode")) {
				setHydrogenDisplayModeMenuItem();
			}
			if (AutoRedrawBox.Checked) {
				RedrawButton_Click(null, null);
			}
		}
		protected void setHydrogenDisplayModeMenuItem() {
			menuItemOff.Checked = false;
			menuItemTerminal.Checked = false;
			menuItemHetero.Checked = false;
			menuItemHeteroTerminal.Checked = false;
			menuItemAll.Checked = false;
			CALSARIX.Draw.Renderer.Preferences.HydrogenDisplayMode mode = headlessRenderer.Preferences.HydrogenDisplayMode;
			if (mode == CALSARIX.Draw.Renderer.Preferences.HydrogenDisplayMode.Off) {
				menuItemOff.Checked = true;
			}
			else if (mode == CALSARIX.Draw.Renderer.Preferences.HydrogenDisplayMode.Terminal) {
				menuItemTerminal.Checked = true;
			}
			else if (mode == CALSARIX.Draw.Renderer.Preferences.HydrogenDisplayMode.Hetero) {
				menuItemHetero.Checked = true;
			}
			else if (mode == CALSARIX.Draw.Renderer.Preferences.HydrogenDisplayMode.HeteroAndTerminal) {
				menuItemHeteroTerminal.Checked = true;
			}
			else if (mode == CALSARIX.Draw.Renderer.Preferences.HydrogenDisplayMode.All) {
				menuItemAll.Checked = true;
			}
		}
	}
}
