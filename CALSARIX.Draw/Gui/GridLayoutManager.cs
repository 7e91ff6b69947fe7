using System.Windows.Forms;
using System.ComponentModel;

namespace CALSARIX.Draw.Gui
{
	/// <summary>
	/// Lays out the controls of the container in a grid of equally sized cells.
    /// Has members Rows, Cols and AutoResize;
    /// with AutoResize the number of columns (or rows) is computed in DoLayout().
	/// </summary>
    [ToolboxItem(false)][System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
	public class GridLayoutManager:LayoutManager
	{
		private int _hGap;
		private int _vGap;
		private int _rows;
		private int _cols;
		private bool resize;
		
		public GridLayoutManager()
			:base()
		{
			_hGap = 0;
			_vGap = 0;
			_rows = 1;
			_cols = 0;
			resize = false;
			// The defaults reserve 10 pixels on the right and 25 at the bottom.
			insets = new LayoutManager.Insets(0,10,0,25);
			//setting the insets to a non-zero value is a good way to make
			//a fairly universal Grid Layout Manager that looks almost like
			//a pretty "normal" Layout Manager
		}
		protected override void DoLayout()
		{
			Control.ControlCollection controls = myContainer.Controls;
			int n = controls.Count; 
			int nrows = _rows;
			int ncols = _cols;
			bool ltr = (myContainer.RightToLeft == RightToLeft.No);
		
			if (n == 0) 
			{
				return;
			}
			if (resize || ncols == 0)
			{
				if (nrows > 0) 
				{
					// With AutoResize, the non-zero Rows value fixes the row count and the column
					// count is rounded up. For example, 7 controls in 3 rows gives 3 columns. When
					// Rows is 0, Cols must be greater than 0, or this divides by zero.
					ncols = (n + nrows - 1) / nrows;
				} 
				else 
				{
					nrows = (n + ncols - 1) / ncols;
				}
			}
			int cellWidth = myContainer.Width - (insets.Left + insets.Right);
			int cellHeight = myContainer.Height - (insets.Top + insets.Bottom);

			// Cell size is the inner area minus the gaps, shared equally. The integer division
			// leaves any leftover pixels unused at the far edge. Without AutoResize, a Cols
			// value of 0 is computed from Rows above.
			cellWidth = (cellWidth - (ncols - 1) * _hGap) / ncols;
			cellHeight = (cellHeight - (nrows - 1) * _vGap) / nrows;

			if (ltr) 
			{
				for (int c = 0, x = insets.Left ; c < ncols ; c++, x += cellWidth + _hGap) 
				{
					for (int r = 0, y = insets.Top ; r < nrows ; r++, y += cellHeight + _vGap) 
					{
						// Controls fill the grid row by row, so index r * ncols + c. Cells past
						// the last control stay empty.
						int i = r * ncols + c;
						if (i < n)
						{
							controls[i].SetBounds(x, y, cellWidth, cellHeight);
						}
					}
				}
			} 
			else 
			{
				// In right-to-left mode, column 0 sits at the right edge and the columns step
				// leftward.
				for (int c = 0, x = myContainer.Width - insets.Right - cellWidth ; c < ncols ; c++, x -= cellWidth + _hGap) 
				{
					for (int r = 0, y = insets.Top ; r < nrows ; r++, y += cellHeight + _vGap) 
					{
						int i = r * ncols + c;
						if (i < n)
						{
							controls[i].SetBounds(x, y, cellWidth, cellHeight);
						}
					}
				}
			}
		}
		public int hGap
		{
			get
			{
				return _hGap;
			}
			set
			{
				_hGap = value;
			}
		}

		public int vGap
		{
			get
			{
				return _vGap;
			}
			set
			{
				_vGap = value;
			}
		}
		public int Rows
		{
			get
			{
				return _rows;
			}
			set
			{
				_rows = value;
			}
		}
		public int Cols
		{
			get
			{
				return _cols;
			}
			set
			{
				_cols = value;
			}
		}
		public bool AutoResize
		{
			get
			{
				return resize;
			}
			set
			{
				resize = value;
			}
		}
	}
}
