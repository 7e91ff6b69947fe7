/*
 * Draws a ruler strip for the editor, either horizontal or vertical. It maps document units
 * between Min and Max onto the control's full Width or Height. It labels each whole unit and
 * subdivides it into inch or centimetre ticks. It shades the areas off the paper and the two
 * margin bands. Users can drag the margin edges, which snap to 1/MarginStep of a unit. A drag
 * updates LeftMargin or RightMargin, raises RulerMarginChanged and repaints. The conversion
 * helpers share min, max and the current size, so every paint and hit test follows the latest
 * range and layout.
 */
using System;
using System.Windows.Forms;
using System.ComponentModel;
using System.Drawing;
using CALSARIX.Draw.Modules.Editor;
using CALSARIX.Draw.Renderer.Preferences;

namespace CALSARIX.Draw.Gui
{
	/// <summary>
	/// User control that owns the ruler's range, paper extent and margins, and does all of its own
	/// painting.
	/// </summary>
	public class Ruler : System.Windows.Forms.UserControl
	{
		/// <summary>
		/// Only OnPaint reads this, so a change shows at the next repaint.
		/// </summary>
		public bool ShowMousePosition {
			get { return _ShowMousePosition; }
			set { _ShowMousePosition = value; }
		}

		private Font labelFont;
		private CALSARIX.Draw.Renderer.Preferences.Units _unit = CALSARIX.Draw.Renderer.Preferences.Units.Inch;
		private bool _horizontal = true;
		private bool _ShowMousePosition = true;
		
		/// <summary>
		/// sfH uses default layout. sfV turns label text vertical for the upright ruler.
		/// </summary>
		private StringFormat sfH;
		private StringFormat sfV;
		

		private CALSARIX.Draw.Modules.Editor.EditorModule editormodule;

		/// <summary>
		/// Horizontal is set before anything is measured, because every coordinate conversion picks
		/// Width or Height from it.
		/// </summary>
		public Ruler(CALSARIX.Draw.Modules.Editor.EditorModule editor,
			bool horizontal)
		{
			InitializeComponent();
			Horizontal = horizontal ;

			labelFont = new Font(FontFamily.GenericSansSerif, 8);
			sfH = new StringFormat();
			editormodule = editor;


			sfV = new StringFormat();
			sfV.FormatFlags = StringFormatFlags.DirectionVertical;
			DoubleBuffered = true;
			// Sets both margins to one unit. Each assignment raises its margin-changed event.
			initlimits();
			
		}

		/// <summary>
		/// Raised only while the user drags a margin, after LeftMargin or RightMargin has already
		/// been updated.
		/// </summary>
		public event EventHandler RulerMarginChanged = null;

		/// <summary>
		/// Only OnPaint reads the unit, to choose the tick pattern, so a change shows at the next
		/// repaint.
		/// </summary>
		public Units Unit {
			get { return _unit; }
			set { if (value != _unit) { _unit = value; } }
		}

		private void initlimits()
		{
			LeftMargin = 1;
			RightMargin = 1;
		}
		public bool Horizontal {
			get { return _horizontal; }
			set { _horizontal = value; }
		}

		/// <summary>
		/// Min and Max are the visible range in document units. Setting either one repaints.
		/// </summary>
		private double min;
		public double Min {
			get { return min; }
			set { min = value; Invalidate(); }
		}

		private double max = 8.5;
		public double Max {
			get { return max; }
			set { max = value; Invalidate(); }
		}

		/// <summary>
		/// MinPaper and MaxPaper are the paper's edges in the same units. Outside them the ruler is
		/// shaded as off-paper.
		/// </summary>
		private double minPaper;
		public double MinPaper {
			get { return minPaper; }
			set { minPaper = value; Invalidate(); }
		}

		private double maxPaper = 8.5;
		public double MaxPaper {
			get { return maxPaper; }
			set { maxPaper = value; Invalidate(); }
		}

		/// <summary>
		/// Margins are distances measured inward from the paper edges. Setting one raises its event
		/// but does not repaint by itself.
		/// </summary>
		private double leftMargin;
		public double LeftMargin {
			get { return leftMargin; }
			set { leftMargin = value; OnLeftMarginChanged(this, EventArgs.Empty); }
		}

		private double rightMargin;
		public double RightMargin {
			get { return rightMargin; }
			set { rightMargin = value; OnRightMarginChanged(this, EventArgs.Empty); }
		}

		/// <summary>
		/// Margin positions snap to 1/MarginStep of a unit, so 4 gives quarter units. The value
		/// also sets the width of the grab zone.
		/// </summary>
		public double MarginStep = 4;
		

		public event EventHandler LeftMarginChanged;
		public event EventHandler RightMarginChanged;

		protected virtual void OnLeftMarginChanged(object src, EventArgs args) { if (LeftMarginChanged != null) LeftMarginChanged(src, args); }
		protected virtual void OnRightMarginChanged(object src, EventArgs args) { if (RightMarginChanged != null) RightMarginChanged(src, args); }

		/// <summary>
		/// Linear map from units to pixels along the ruler. With min 0, max 8.5 and Width 850, the
		/// value 2 maps to 200.
		/// </summary>
		private float objecttoscreen(double d)
		{
			return (float)((d - min) / (max - min) * (Horizontal ? Width : Height));
		}

		/// <summary>
		/// Same scale as objecttoscreen but without the min offset, so it converts lengths rather
		/// than positions.
		/// </summary>
		private float objecttoscreendistance(double d)
		{
			return (float)(d / (max - min) * (Horizontal ? Width : Height));
		}

		/// <summary>
		/// Inverse of objecttoscreen. With the figures above, pixel 200 maps back to 2.0.
		/// </summary>
		private double screentoobject(float i)
		{
			return min + i * (max - min) / (Horizontal ? Width : Height);
		}

		private double screentoobjectdistance(float i)
		{
			return i * (max - min) / (Horizontal ? Width : Height);
		}


		/// <summary>
		/// Set on mouse down when the press lands near a margin edge, and both are cleared on mouse
		/// up. They decide whether MouseMove drags or only updates the cursor.
		/// </summary>
		bool dragLeft = false;
		bool dragRight = false;
		private void Ruler_MouseUp(object sender, MouseEventArgs e)
		{
			dragLeft = dragRight = false;
			Cursor = Cursors.Default;
		}


		private void Ruler_MouseDown(object sender, MouseEventArgs e)
		{
			float xl = objecttoscreen(minPaper + LeftMargin);
			float xr = objecttoscreen(maxPaper - RightMargin);
			float xp = Horizontal ? e.X : e.Y;
			screentoobject(xp);
			// The grab zone is 1.5/MarginStep units on each side of an edge. With MarginStep 4 at
			// 100 px per unit that is 37.5 px.
			float dmouse = objecttoscreendistance(1.5 / MarginStep);

			// The left edge is tested first, so where the two zones overlap the left margin wins.
			if (xp > xl - dmouse && xp < xl + dmouse) {
				dragLeft = true;
			} else if (xp > xr - dmouse && xp < xr + dmouse) {
				dragRight = true;
			}
		}

		void Ruler_MouseMove(object sender, MouseEventArgs e)
		{
			int xMouse = Horizontal ? e.X : e.Y;
			double xM = screentoobject(xMouse);
			float xl = objecttoscreen(minPaper + LeftMargin);
			float xr = objecttoscreen(maxPaper - RightMargin);
            
			// With no drag in progress, only the cursor changes to show whether a margin edge can
			// be grabbed.
			if (dragLeft == false && dragRight == false) {
				Cursor cursor = null;
				float dmouse = objecttoscreendistance(1.5 / MarginStep);

				if (xMouse > xl - dmouse && xMouse < xl + dmouse) {
					cursor = Horizontal ? Cursors.SizeWE : Cursors.SizeNS;
				} else if (xMouse > xr - dmouse && xMouse < xr + dmouse) {
					cursor = Horizontal ? Cursors.SizeWE : Cursors.SizeNS;
				} else {
					cursor = Cursors.Default;
				}

				// Assigns the cursor only when it differs, so plain movement does not reset it on
				// every event.
				if (cursor != null && cursor != Cursor)
					Cursor = cursor;
			} else {
				// The left edge can only move while the pointer stays before the current right
				// edge on screen.
				if (dragLeft == true && xMouse < xr) {
					// Truncates to a multiple of 1/MarginStep. With minPaper 0, xM 1.6 and step 4:
					// 6.4 becomes 6, giving 1.5.
					double newValueLeft = ((int)((xM - minPaper) * MarginStep)) / MarginStep;
					// Values that would fall outside the paper's extent are ignored, and the
					// margin keeps its last value.
					if (newValueLeft >= minPaper && newValueLeft <= maxPaper) {
						LeftMargin = newValueLeft;
						EventArgs evt = new EventArgs();
						if (RulerMarginChanged != null) RulerMarginChanged(this, evt);
						Invalidate();
					}
				} else if (dragRight == true && xMouse > xl) {
					// Measured from the right paper edge. With maxPaper 8.5, xM 7.3 and step 4:
					// 4.8 becomes 4, giving 1.0.
					double newValueRight = ((int)((maxPaper - xM) * MarginStep)) / MarginStep;
					if (newValueRight >= minPaper && newValueRight <= maxPaper) {
						RightMargin = newValueRight;
						EventArgs evt = new EventArgs();
						if (RulerMarginChanged != null) RulerMarginChanged(this, evt);
						Invalidate();
					}
				}
			}
		}
		/// <summary>
		/// marginBrush fills the margin bands and the 2-px border. offPaperBrush fills the areas
		/// before MinPaper and after MaxPaper.
		/// </summary>
		private Brush marginBrush = new SolidBrush(SystemColors.InactiveCaptionText);
		private Brush offPaperBrush = new SolidBrush(SystemColors.InactiveCaption);

		/// <summary>
		/// Draws the labels and ticks on top of the background drawn by OnPaintBackground. Then it
		/// draws the red mouse marker.
		/// </summary>
		protected override void OnPaint(PaintEventArgs e)
		{
			StringFormat sf;
			int length, thickness;
			if (Horizontal) {
				sf = sfH;
				length = Width;
				thickness = Height;
			} else {
				sf = sfV;
				length = Height;
				thickness = Width;
			}

			// The width of a "0" label acts as the minimum gap between ticks. A subdivision is
			// drawn only when its spacing in pixels is larger than this.
			int margin = (int)e.Graphics.MeasureString("0", labelFont, Width, sf).Width;
			// Example: a range of 8.5 units over 850 px gives 100 px per unit.
			double pixelsPerUnit = (double)length / (max - min);
			// One label per whole unit from floor(min) up to below max, centred on its position.
			for (int i = (int)Math.Floor(min) ; i < max ; i++) {
				float xx = this.objecttoscreen(i);
				SizeF sz = e.Graphics.MeasureString(i.ToString(), labelFont, Width, sf);
				if (Horizontal) {
					e.Graphics.DrawString(i.ToString(), labelFont, Brushes.Black, xx - (sz.Width / 2), (Height - sz.Height) / 2, sf);
				} else {
					e.Graphics.DrawString(i.ToString(), labelFont, Brushes.Black, (Width - sz.Width) / 2, xx - (sz.Height / 2), sf);
				}
				// Halves appear once a half unit is wider than the gap. Quarters (j 2 and 6) and
				// eighths (odd j) each need their own spacing to pass the same test.
				if (_unit == CALSARIX.Draw.Renderer.Preferences.Units.Inch) {
					if (pixelsPerUnit / 2 > margin) {
						bool line4 = pixelsPerUnit / 4 > margin;
						bool line8 = pixelsPerUnit / 8 > margin;
						for (int j = 1; j < 8; j++) {
							if ((j == 2 || j == 6) && !line4)
								continue;
							if ((j == 1 || j == 3 || j == 5 || j == 7) && !line8)
								continue;
							float xs = (float)(xx + pixelsPerUnit * j / 8.0);
							float ys = thickness / 2;
							// The half-unit tick reaches 3 px from the centre line and every other
							// tick reaches 1 px.
							float ye = j == 4 ? 3 : 1;
							if (Horizontal) {
								e.Graphics.DrawLine(Pens.Black, xs, ys - ye, xs, ys + ye);
							} else {
								e.Graphics.DrawLine(Pens.Black, ys - ye, xs, ys + ye, xs);
							}
						}
					}
				} else if (_unit == CALSARIX.Draw.Renderer.Preferences.Units.Cm) {
					// The 5/10 tick appears once a half unit is wide enough. The other tenths are
					// drawn only if a fifth of a unit also exceeds the gap.
					if (pixelsPerUnit / 2 > margin) {
						bool line5 = pixelsPerUnit / 5 > margin;
						for (int j = 1; j < 10; j++) {
							if (j == 5 || line5) {
								float xs = (float)(xx + pixelsPerUnit * j / 10.0);
								float ys = thickness / 2;
								float ye = j == 5 ? 3 : 1;
								if (Horizontal) {
									e.Graphics.DrawLine(Pens.Black, xs, ys - ye, xs, ys + ye);
								} else {
									e.Graphics.DrawLine(Pens.Black, ys - ye, xs, ys + ye, xs);
								}
							}
						}
					}
				}
			}

			// The marker uses the pointer's position at paint time, converted to client
			// coordinates. It moves only when something invalidates the control.
			if (ShowMousePosition) {
				Point p = this.PointToClient(Control.MousePosition);
				if (Horizontal) {
					e.Graphics.DrawLine(Pens.Red, p.X, 2, p.X, Height - 2);
				} else {
					e.Graphics.DrawLine(Pens.Red, 2, p.Y, Width - 2, p.Y);
				}
			}
		}


		/// <summary>
		/// Layers, in order: white fill, 2-px border, off-paper areas, then the left and right
		/// margin bands, each starting at its paper edge.
		/// </summary>
		protected override void OnPaintBackground(PaintEventArgs e)
		{
			base.OnPaintBackground(e);
			e.Graphics.FillRectangle(Brushes.White, 0, 0, Width, Height);
			e.Graphics.FillRectangle(marginBrush, 0, 0, Width, 2);
			e.Graphics.FillRectangle(marginBrush, 0, 0, 2, Height);
			e.Graphics.FillRectangle(marginBrush, 0, Height - 2, Width, 2);
			e.Graphics.FillRectangle(marginBrush, Width - 2, 0, 2, Height);

			if (Horizontal) {
				e.Graphics.FillRectangle(offPaperBrush, 0, 0, objecttoscreen(MinPaper), Height);
			} else {
				e.Graphics.FillRectangle(offPaperBrush, 0, 0, Width, objecttoscreen(MinPaper));
			}

			if (Horizontal) {
				e.Graphics.FillRectangle(marginBrush, objecttoscreen(minPaper), 0, objecttoscreendistance(LeftMargin), Height);
			} else {
				e.Graphics.FillRectangle(marginBrush, 0, objecttoscreen(minPaper), Width, objecttoscreendistance(LeftMargin));
			}

			if (Horizontal) {
				e.Graphics.FillRectangle(marginBrush, objecttoscreen(maxPaper - RightMargin), 0, objecttoscreendistance(RightMargin), Height);
			} else {
				e.Graphics.FillRectangle(marginBrush, 0, objecttoscreen(maxPaper - RightMargin), Width, objecttoscreendistance(RightMargin));
			}

			if (Horizontal) {
				e.Graphics.FillRectangle(offPaperBrush, objecttoscreen(MaxPaper), 0, Width - objecttoscreen(MaxPaper), Height);
			} else {
				e.Graphics.FillRectangle(offPaperBrush, 0, objecttoscreen(MaxPaper), Width, Height - objecttoscreen(MaxPaper));
			}
		}

		/// <summary>
		/// Every conversion scales by Width or Height, so any size change needs a full repaint.
		/// </summary>
		private void Ruler_Resize(object sender, EventArgs e)
		{
			Invalidate();
		}

		#region Component Designer generated code
		/// <summary> 
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components;

		/// <summary> 
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			// Releases the designer container when disposing, then defers to the base control.
			if (disposing && components != null)
				components.Dispose();
			base.Dispose(disposing);
		}

		/// <summary> 
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.SuspendLayout();
			// 
			// Ruler
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6, 13);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Name = "Ruler";
			this.Size = new System.Drawing.Size(369, 19);
			this.MouseDown += new System.Windows.Forms.MouseEventHandler(this.Ruler_MouseDown);
			this.MouseMove += new System.Windows.Forms.MouseEventHandler(this.Ruler_MouseMove);
			this.Resize += new System.EventHandler(this.Ruler_Resize);
			this.MouseUp += new System.Windows.Forms.MouseEventHandler(this.Ruler_MouseUp);
			this.ResumeLayout(false);

		}
		#endregion
	}
}
