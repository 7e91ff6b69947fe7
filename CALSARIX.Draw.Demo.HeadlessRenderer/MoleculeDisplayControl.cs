using System;
using System.ComponentModel;
using System.Windows.Forms;

namespace CALSARIX.Draw.Demo.HeadlessRenderer {
	public class MoleculeDisplayControl : System.Windows.Forms.UserControl
	{
		/// <summary> 
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;

		public HeadlessRendererDemo demo;
		public MoleculeDisplayControl()
		{
			// This call is required by the Windows.Forms Designer.
			InitializeComponent();
		}

		/// <summary> 
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing ) {
				if (components != null) {
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Component Designer generated code
		/// <summary> 
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent() {
			this.Name = "MoleculeDisplayControl";
			this.SizeChanged += new System.EventHandler(this.MoleculeDisplayControl_SizeChanged);
			this.Paint += new System.Windows.Forms.PaintEventHandler(this.MoleculeDisplayControl_Paint);

		}
		#endregion

		private void MoleculeDisplayControl_Paint(object sender, System.Windows.Forms.PaintEventArgs e) {
			// demo stays null in the designer and until the form's constructor sets it.
			if(demo != null){
				demo.DoPaint(sender,e);
			}
		}

		private void MoleculeDisplayControl_SizeChanged(object sender, System.EventArgs e) {
			// Repaint at the new size; the form's cached image is not cleared here.
			this.Invalidate();
		}

		/// <summary>
		/// Outside the designer the background is never erased, so DoPaint has to fill the whole
		/// client area itself.
		/// </summary>
		protected override void OnPaintBackground(PaintEventArgs pevent) {
			if(this.DesignMode){
				base.OnPaintBackground(pevent);
			}
		}
	}
}
