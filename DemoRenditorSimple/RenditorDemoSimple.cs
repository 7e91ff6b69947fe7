/*
 * Hosts a Renditor control that fills a window. Each time the control's structure changes, the
 * control's molfile text is copied into a second window, which is then shown. When the editor
 * returns, a message box reports whether the user validated the structure. The second window is
 * created once along with the main form, and it hides rather than closes, so later changes can
 * show it again.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using CALSARIX.Draw.Renditor;

namespace DemoRenditorSimple
{
	public class RenditorDemoSimple : System.Windows.Forms.Form
	{
		private CALSARIX.Draw.Renditor.Renditor renditor;
		private System.ComponentModel.IContainer components;
		/// <summary>
		/// Created together with the main form; every structure change reuses this one instance.
		/// </summary>
		private MolfileDisplayForm molfileDisplayForm = new MolfileDisplayForm();

		public RenditorDemoSimple()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();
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
            CALSARIX.Draw.Renderer.Preferences.DisplayPreferences dispPref = new CALSARIX.Draw.Renderer.Preferences.DisplayPreferences();

            this.components = new System.ComponentModel.Container();
            this.renditor = new CALSARIX.Draw.Renditor.Renditor();
            this.SuspendLayout();

            #region renditor properties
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
            this.renditor.OldScalingMode = CALSARIX.Draw.Renderer.Preferences.StructureScalingMode.ScaleToStdBond; // FIXED_AT_75PCT (a fixed scale) is ScaleToStdBond in this version
            this.renditor.PastingEnabled = true;
            this.renditor.Preferences = dispPref;
            this.renditor.PreferencesFileName = "default.xml";
            this.renditor.RendererBorderStyle = System.Windows.Forms.ButtonBorderStyle.Inset;
            this.renditor.RenditorMolecule = null;
            this.renditor.RenditorName = "Demo Renditor";
            this.renditor.Size = new System.Drawing.Size(328, 227);
            this.renditor.SmilesString = null;
            this.renditor.TabIndex = 0;
            this.renditor.URLEncodedMolfileString = null;
            this.renditor.EditorReturned += new CALSARIX.Draw.Renditor.EditorReturnedHandler(this.renditor_EditorReturned);
            this.renditor.StructureChanged += new EventHandler(this.renditor_StructureChanged);
            #endregion
            // 
            // RenditorDemoSimple
            // 
            this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
            this.ClientSize = new System.Drawing.Size(328, 227);
            this.Controls.Add(this.renditor);
            this.Name = "RenditorDemoSimple";
            this.Text = "DemoRenditorSimple - C#";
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
			Application.DoEvents();
			Application.Run(new RenditorDemoSimple());
		}

		private void renditor_StructureChanged(object sender, System.EventArgs e)
		{
			// Overwrites the label with the current molfile each time, and setting Visible on an
			// already visible form changes nothing.
			molfileDisplayForm.Molstring.Text = renditor.MolfileString;
			molfileDisplayForm.Visible = true;
		}

		private void renditor_EditorReturned(object sender, EditorReturnedEventArgs e)
		{
			// e.Validated picks the wording: true gives "structure is validated", while false
			// inserts "not ". The caption is the application's product name.
			System.Windows.Forms.MessageBox.Show("Renditor.EditorReturned event occured: structure is " +
                ((e.Validated)? "" : "not ") + "validated by user", System.Windows.Forms.Application.ProductName); 
		}
    }

    public class MolfileDisplayForm : System.Windows.Forms.Form
    {
        /// <summary>
        /// Public so that the main form can write the molfile text straight into this label.
        /// </summary>
        public System.Windows.Forms.Label Molstring;
        private System.ComponentModel.Container components;

        public MolfileDisplayForm()
        {
            //
            // Required for Windows Form Designer support
            //
            InitializeComponent();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }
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
            this.Molstring = new System.Windows.Forms.Label();
            this.SuspendLayout();
            //
            // Molstring
            //
            this.Molstring.Dock = System.Windows.Forms.DockStyle.Fill;
            this.Molstring.Location = new System.Drawing.Point(0, 0);
            this.Molstring.Name = "Molstring";
            this.Molstring.Size = new System.Drawing.Size(292, 263);
            this.Molstring.TabIndex = 0;
            this.Molstring.Text = "no molecule set";
            //
            // MolfileDisplayForm
            //
            this.AutoScaleBaseSize = new System.Drawing.Size(6, 15);
            this.ClientSize = new System.Drawing.Size(292, 263);
            this.Controls.Add(this.Molstring);
            this.Name = "MolfileDisplayForm";
            this.Text = "Molfile Dump";
            this.Closing +=
                new System.ComponentModel.CancelEventHandler(this.MolfileDisplayForm_Closing);
            this.ResumeLayout(false);
        }
        #endregion

        private void MolfileDisplayForm_Closing(object sender, 
            System.ComponentModel.CancelEventArgs e)
        {
            // Without cancelling, the form would be closed and disposed, and the next structure
            // change could not show it again.
            this.Visible = false;
            // don't close the form,
            // allows us to show it again later on
            e.Cancel = true;
        }
    }
}
