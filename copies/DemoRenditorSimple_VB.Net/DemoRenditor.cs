/*
 * Hosts a Renditor control that fills the window and reacts to two of its events. A structure
 * change copies the control's molfile text into a companion MolfileDisplayForm and shows that
 * form. An editor return shows a message box saying whether the user validated the structure.
 * Assigning the renditor property in InitializeComponent is what attaches both handlers, and the
 * constructor creates the companion form only after that.
 */
namespace DemoRenditorSimple_VB.Net {
    public class DemoRenditor : System.Windows.Forms.Form {
        protected override void Dispose(bool disposing) {
            if (disposing && components != null) {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
        
        private CALSARIX.Draw.Renditor.Renditor _renditor;
        private System.ComponentModel.IContainer components = null;
        
        public MolfileDisplayForm MolfileDisplayForm;
        
        internal virtual CALSARIX.Draw.Renditor.Renditor renditor {
            get {
                return this._renditor;
            }
            // Synchronized locks on this instance, so two assignments cannot interleave their
            // detach and attach steps.
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            set {
                // Detaching from the outgoing control first means a replaced control no longer
                // calls these handlers.
                if ((this._renditor != null)) {
                    this._renditor.StructureChanged -= this.renditor_StructureChanged;
                    this._renditor.EditorReturned -= this.renditor_EditorReturned;
                }
                this._renditor = value;
                if ((this._renditor != null)) {
                    this._renditor.StructureChanged += this.renditor_StructureChanged;
                    this._renditor.EditorReturned += this.renditor_EditorReturned;
                }
            }
        }
        
        [System.Diagnostics.DebuggerStepThrough()]
        private void InitializeComponent() {
            this.components = new System.ComponentModel.Container();
            CALSARIX.Draw.Renderer.Preferences.DisplayPreferences displayPreferences1 = new CALSARIX.Draw.Renderer.Preferences.DisplayPreferences();
            this.renditor = new CALSARIX.Draw.Renditor.Renditor();
            this.SuspendLayout();
            // 
            // renditor
            // 
            this.renditor.AutoSizeStructure = true;
            this.renditor.ChimeString = null;
            this.renditor.ClearingEnabled = true;
            this.renditor.CopyingEnabled = true;
            this.renditor.DisplayOnEmpty = null;
            this.renditor.Dock = System.Windows.Forms.DockStyle.Fill;
            this.renditor.EditingEnabled = true;
            this.renditor.FileName = null;
            this.renditor.HighlightInfo = null;
            this.renditor.IsBitmapFromOLE = false;
            this.renditor.Location = new System.Drawing.Point(0, 0);
            this.renditor.Metafile = null;
            this.renditor.Molecule = null;
            this.renditor.MolfileString = null;
            this.renditor.Name = "renditor";
            this.renditor.OldScalingMode = CALSARIX.Draw.Renderer.Preferences.StructureScalingMode.LinearlyScaled;
            this.renditor.PastingEnabled = true;
            displayPreferences1.DefaultDistanceRange = "0,5";
            displayPreferences1.DefaultRMSRange = "0,5";
            displayPreferences1.PiBondRendering = CALSARIX.Draw.Renderer.Preferences.PiBondRenderingMode.Laying;
            this.renditor.Preferences = displayPreferences1;
            this.renditor.PreferencesFileName = "default.xml";
            this.renditor.RendererBorderStyle = System.Windows.Forms.ButtonBorderStyle.Inset;
            this.renditor.RenditorMolecule = null;
            this.renditor.RenditorName = "Demo Renditor";
            this.renditor.Size = new System.Drawing.Size(243, 227);
            this.renditor.SmilesString = null;
            this.renditor.TabIndex = 0;
            this.renditor.URLEncodedMolfileString = null;
            this.renditor.UseLocalXMLConfig = false;
            // 
            // DemoRenditor
            // 
            this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
            this.ClientSize = new System.Drawing.Size(243, 227);
            this.Controls.Add(this.renditor);
            this.Name = "DemoRenditor";
            this.Text = "DemoRenditor";
            this.ResumeLayout(false);
        }
        
        [System.STAThreadAttribute()]
        public static void Main() {
            System.Windows.Forms.Application.EnableVisualStyles();
            System.Windows.Forms.Application.DoEvents();
            System.Windows.Forms.Application.Run(new DemoRenditor());
        }
        
        public DemoRenditor() : 
                base() {
            //This call is required by the Windows Form Designer.
            this.InitializeComponent();
            this.MolfileDisplayForm = new MolfileDisplayForm();
        }
        
        private void renditor_StructureChanged(object sender, System.EventArgs e) {
            // MolfileDisplayForm is assigned only after InitializeComponent, so this check skips
            // any change raised before then.
            if ((this.MolfileDisplayForm != null)) {
                // A null molfile is shown as an empty string, and because IIf returns object the
                // result is converted back to a string.
                this.MolfileDisplayForm.Molstring.Text = Microsoft.VisualBasic.CompilerServices.Conversions.ToString(Microsoft.VisualBasic.Interaction.IIf(this.renditor.MolfileString == null, "", this.renditor.MolfileString));
                this.MolfileDisplayForm.Visible = true;
            }
        }
        
        private void renditor_EditorReturned(object sender, CALSARIX.Draw.Renditor.EditorReturnedEventArgs e) {
            // When Validated is false, IIf picks "not ", so the message reads "...structure is not
            // validated by user".
            System.Windows.Forms.MessageBox.Show((("Renditor.EditorReturned event occured: structure is " + Microsoft.VisualBasic.Interaction.IIf(e.Validated, "", "not ")) 
                            + "validated by user"), 
                            "DemoRenditorSimple-VB");
        }
    }
}
