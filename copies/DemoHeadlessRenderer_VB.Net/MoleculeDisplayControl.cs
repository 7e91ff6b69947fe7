#region Using directives

using System;
using System.ComponentModel;
using System.Windows.Forms;

#endregion

namespace DemoHeadlessRenderer_VB.Net
{
	/// <summary>
	/// Displays a molecule. This control is a contrived example
	/// for allowing redrawing of a molecule for demonstration purposes.
	/// </summary>
	public class MoleculeDisplayControl : System.Windows.Forms.UserControl
	{
		private System.ComponentModel.Container components;

		/// <summary>
		/// This is a plain field, so assigning it does not redraw the control; the drawing updates
		/// on the next paint.
		/// </summary>
		public HeadlessRendererDemo demo;

		public MoleculeDisplayControl()
		{
			this.Paint += new System.Windows.Forms.PaintEventHandler(this.MoleculeDisplayControl_Paint);
			this.SizeChanged += new System.EventHandler(this.MoleculeDisplayControl_SizeChanged);

            components = null;
			demo = null;

			InitializeComponent();
			
			this.Name = "MoleculeDisplayControl";
		}

		/// <summary> 
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			// Managed components are released only on explicit disposal, not from the finalizer.
			if( disposing )
			{
				if(components != null)
				{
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
		[System.Diagnostics.DebuggerStepThrough]
		private void InitializeComponent()
		{
            this.components = new System.ComponentModel.Container();
            this.Text = "MoleculeDisplayControl";
		}

		#endregion
		
		private void MoleculeDisplayControl_Paint(object sender, System.Windows.Forms.PaintEventArgs e)
		{
			// Until a demo is attached, nothing is drawn over the background.
			if(demo != null)
			{
				demo.DoPaint(sender, e);
			}
		}

		private void MoleculeDisplayControl_SizeChanged(object sender, System.EventArgs e)
		{
            // Without this, Windows Forms repaints only the newly exposed strip after a resize, so
            // the drawing would not rescale to the new size.
            this.Invalidate();
		}

		protected void OnPaintBackground(PaintEventArgs pevent)
		{
			if (this.DesignMode)
			{
				base.OnPaintBackground(pevent);
			}
		}
	}
}
