using System;
using System.Windows.Forms;
using System.Collections;
using System.Drawing;
using System.ComponentModel;
using CALSARIX.Draw.Chemistry;

namespace CALSARIX.Draw.Modules.Editor.Dialogs
{
	/// <summary>
	///  a UserControl, to handle N>118 atoms
	/// </summary>
	[ToolboxItem(false)]
	[EditorBrowsable(EditorBrowsableState.Never)]
	public class ExtendedPeriodicTableControl : UserControl
	{
		/// <summary> 
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components;
		
		// Cache the buttons with hashtable
		Hashtable ht = new Hashtable(20);
		// Cache the buttons with ArrayList
		ArrayList al = new ArrayList(20);

		/// <summary>
		/// Constructor to inject Extended periodic table buttons into 5th "tab" of editor
		/// </summary>
		/// <param name="e"></param>
		public ExtendedPeriodicTableControl(EditorModule e)
		{
			InitializeComponent();
			this.SuspendLayout();

			CreatePeriodicTablePanel(e.EditorModulePtable);
			this.ResumeLayout();
		}

		/// <summary>
		/// Create the periodic table 
		/// </summary>
		/// <param name="ptable"></param>
		public void CreatePeriodicTablePanel(PTable ptable)
		{
			ToolTip atomToolTip = new ToolTip();
			// Only element numbers 119 to 200 are probed; numbers with no element are skipped.
			for (int i = 119; i <= 200; i++)
			{
				AtomicElement ae = ptable.InstanceElementAt(i); 
				if (ae != null)
				{
					Button btn = new Button();
					btn.Name = btn.Text = ae.symbol;
					btn.Tag = ae;
					if (ae.Tooltip != string.Empty)
					{
						atomToolTip.SetToolTip(btn, ae.Tooltip);
					}
					this.Controls.Add(btn);
					// ht maps each button to its element, and al keeps creation order, which the
					// layout follows.
					ht.Add(btn, ae);
					al.Add(btn);
				}
			}
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if(components != null)
					components.Dispose();
			}
			base.Dispose( disposing );
		}

		#region Component Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.Name = "ExtendedPeriodicTableControl";
			this.Size = new System.Drawing.Size(550, 100);
			this.Layout += new System.Windows.Forms.LayoutEventHandler(this.ExtendedPeriodicTableControl_Layout);
		}
		#endregion

		/// <summary>
		/// Layout panel
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void ExtendedPeriodicTableControl_Layout(object sender, System.Windows.Forms.LayoutEventArgs e)
		{
			int horizontalCount = AtomicElement.ncol; 
			int colCount, rowCount;
			if (this.Controls.Count > horizontalCount) 
			{
				colCount = horizontalCount;
				// With 18 columns and 20 buttons, this gives 20/18 + 1 = 2 rows.
				rowCount = (this.Controls.Count)/colCount + 1;
			}
			else 
			{
				colCount = (this.Controls.Count);
				rowCount = 1;
			}

			// Width/horizontalCount is integer division done before the widening. A width of 550
			// over 18 columns gives 30, and ycoef is 20.
			double dim = this.Width/horizontalCount;
			double ycoef = (dim*2)/3;
			this.Height = (int)(rowCount*ycoef);
			// Centres the rows. With the numbers above, (550 - 30*18)/2 = 5.
			int leftShift = (Width - (int)dim*colCount)/2;
			int k = leftShift;

			int current_y_pos = 0; 
			int buttonCount = 0;
			foreach (Button btn in this.al) 
			{
				AtomicElement atom = (AtomicElement )this.ht[btn];

				btn.Width = (int)dim;
				btn.Height = (int)ycoef;
				btn.Location = new Point(k, current_y_pos);
				// Moves to a new row after every horizontalCount buttons.
				if ((buttonCount+1)%horizontalCount ==0) 
				{
					k = leftShift;
					current_y_pos += (int) ycoef;
				}
				else 
				{
					k += (int) dim;
				}
				buttonCount++;
			}
		}
	}
}
