#region Using directives

using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

using CALSARIX.Draw.Foundation.Interfaces;
using CALSARIX.Draw.Gui;
using CALSARIX.Draw.Interfaces;
using CALSARIX.Draw.Modules.Editor.Actions;
using CALSARIX.Draw.Renderer.Preferences;
using CALSARIX.Draw.Rendering;
using CALSARIX.Draw.Utils;

#endregion

namespace CALSARIX.Draw.Modules.Editor
{
	/// <summary>
	/// Handles Overlaying, scrolling and zooming of <see cref="CALSARIX.Draw.Rendering.MoleculeRenderer"/>.
	/// </summary>
	/// <remarks>
	/// This includes Container (scrollbars, rulers for scrollable window editor) and the
	/// child <see cref="MoleculeRenderer"/>.
	/// </remarks>
	internal class ScrollableMoleculeRendererContainer: Panel, IScrollable
	{
		#region Definition

		internal ScrollBar	hscroll;
		Ruler				hruler;
		internal ScrollBar	vscroll;
		Ruler				vruler;

		/// <summary>
		/// Reference to <see cref="EditorModule">Editor</see> Modules <see cref="MoleculeRenderer"/> member.
		/// </summary>
		internal MoleculeRendererContainer	DrawingPanel;

		/// <summary>
		/// Reference to <see cref="EditorModule">Editor</see> Module.
		/// </summary>
		internal EditorModule				_editor;

		bool		_rulerVisible;
		#endregion

		/// <summary>
		/// Construct everything and add within the container.
		/// </summary>
		internal ScrollableMoleculeRendererContainer(EditorModule editor, MoleculeRendererContainer mrc)
		{
			// Layout is suspended while children are added, so the Layout handler does not run on
			// a partly built control.
			this.SuspendLayout();

			this.Name = "ScrollableMoleculeRendererContainer";
			_editor = editor;

			MoleculeRendererContainer control = mrc;
			vscroll = new NonSelectableVScroll();
			vscroll.Dock = DockStyle.None;
			vscroll.Scroll += new ScrollEventHandler(vscroll_Scroll);
			this.Controls.Add(vscroll);

			hscroll = new NonSelectableHScroll();
			hscroll.Dock = DockStyle.None;
			// Both scrollbars share one handler, which tells them apart by sender.
			hscroll.Scroll += new ScrollEventHandler(vscroll_Scroll);
			this.Controls.Add(hscroll);

			hruler = new Ruler(editor, true);
			hruler.RulerMarginChanged += new EventHandler(RulerMarginChanged);
			this.Controls.Add(hruler);

			vruler = new Ruler(editor, false);
			vruler.RulerMarginChanged += new EventHandler(RulerMarginChanged);
			this.Controls.Add(vruler);

			control.MouseMove += new MouseEventHandler(ScrollableMoleculeRendererContainer_MouseMove);
			control.MouseMove += new MouseEventHandler(editor.DrawingPanel_MouseMove);
			control.DragOver += new DragEventHandler(editor.DrawingPanel_DragOver);

			this.Layout += new LayoutEventHandler(ScrollableMoleculeRendererContainer_Layout);
			this.VisibleChanged += new EventHandler(ScrollableMoleculeRendererContainer_VisibleChanged);
			this.SizeChanged += new EventHandler(ScrollableMoleculeRendererContainer_SizeChanged);

			DrawingPanel = control;
			control.SizeChanged += new EventHandler(DrawingPanel_SizeChanged);
			control.Dock = DockStyle.None;
			control.RendererCanvas.MatrixHelper.ScalingChanged += new EventHandler(RendererCanvas_ScalingChanged);

			this.Controls.Add(control);
			this.ResumeLayout();
		}
		#region Event Handlers

		void DrawingPanel_SizeChanged(object sender, System.EventArgs e)
		{
			// After a panel resize under an active zoom mode, the zoom is re-applied through the
			// registered ZoomAction.
			if (DrawingPanel.ZoomMode != ZoomAction.Mode.Empty)
				((ZoomAction)_editor.GetAction(typeof(ZoomAction))).Zoom(DrawingPanel.ZoomMode);
		}

		void DrawingPanel_MouseLeave(object sender, EventArgs e)
		{
			// The ruler mouse markers are hidden and repainted so no stale position stays drawn.
			this.hruler.ShowMousePosition = this.vruler.ShowMousePosition = false;
			this.hruler.Invalidate();
			this.vruler.Invalidate();
		}
		void DrawingPanel_MouseEnter(object sender, EventArgs e)
		{
			this.hruler.ShowMousePosition = this.vruler.ShowMousePosition = true;
		}
		void ScrollableMoleculeRendererContainer_MouseMove(object sender, MouseEventArgs e)
		{
			// refresh rulers once in each mouse move e.g. to track position
			vruler.Invalidate();
			hruler.Invalidate();
		}

		/// <summary>
		/// Clean-Up.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
   				// Handlers are removed before the references are cleared, because the fields are
   				// needed to reach each event.
   				DrawingPanel.RendererCanvas.MatrixHelper.ScalingChanged	-= new EventHandler(RendererCanvas_ScalingChanged);
				this.SizeChanged										-= new EventHandler(ScrollableMoleculeRendererContainer_SizeChanged);
				this.VisibleChanged										-= new EventHandler(ScrollableMoleculeRendererContainer_VisibleChanged);
				this.Layout												-= new LayoutEventHandler(ScrollableMoleculeRendererContainer_Layout);
				this.hruler.RulerMarginChanged							-= new EventHandler(RulerMarginChanged);
				this.vruler.RulerMarginChanged							-= new EventHandler(RulerMarginChanged);
				this.hscroll.Scroll										-= new ScrollEventHandler(vscroll_Scroll);
				this.vscroll.Scroll                                     -= new ScrollEventHandler(vscroll_Scroll);

				hruler										= null;
				vruler										= null;
				hscroll										= null;
				vscroll                                     = null;
				DrawingPanel								= null;
				_editor										= null;
			}
			base.Dispose (disposing);
		}
		/// <summary>
		/// Intercepts the MarginChanged Event of the <see cref="CALSARIX.Draw.Gui.Ruler"/> and
		/// synchronizes the margins with the Page Margins.
		/// </summary>
		private void RulerMarginChanged(object sender, System.EventArgs e)
		{
			if(sender == this.hruler)
			{
				// Inch ruler margins are scaled by 100, other ruler margins by 100 * 0.394, into page
				// margin units. For example, a metric ruler margin of 2.54 gives 100.076, which
				// truncates to 100.
				_editor.PageSettings.Margins.Left   = (int)(this.hruler.LeftMargin  * 100 * (this.hruler.Unit == Units.Inch ? 1 : 0.394));
				_editor.PageSettings.Margins.Right  = (int)(this.hruler.RightMargin * 100 * (this.hruler.Unit == Units.Inch ? 1 : 0.394));
			}
			else if(sender == this.vruler)
			{
				// The vertical ruler's Left and Right margins map to the page's Top and Bottom.
				_editor.PageSettings.Margins.Top    = (int)(this.vruler.LeftMargin  * 100 * (this.vruler.Unit == Units.Inch ? 1 : 0.394));
				_editor.PageSettings.Margins.Bottom = (int)(this.vruler.RightMargin * 100 * (this.vruler.Unit == Units.Inch ? 1 : 0.394));
			}
		}

		#endregion
		#region Public Properties, Methods etc.

		/// <summary>
		/// Screen bounds of the visible part of the document.
		/// </summary>
		public Rectangle VisibleDocumentBounds
		{
			get
			{
				Rectangle clientRect = DrawingPanel.ClientRectangle;
				return DrawingPanel.RectangleToScreen(clientRect);
			}
		}

		/// <summary>
		/// Visibility of the Rulers.
		/// </summary>
		public bool RulerVisible
		{
			get { return _rulerVisible;	}
			set
			{
				this.hruler.Visible = this.vruler.Visible = _rulerVisible = value;
			}
		}
		/// <summary>
		/// Refreshes the rulers, due to new scrolling settings.
		/// </summary>
		/// <remarks>calls <b>RefreshRulers(bool)</b> with (false).</remarks>
		public void RefreshRulers()
		{
			RefreshRulers(false);
		}
		/// <summary>
		/// Refreshes the rulers, with possibility of full refresh.
		/// </summary>
		/// <remarks>Used for InlineEditing, we have to recalculate the offsets of the rulers.</remarks>
		public void RefreshRulers(bool fullrefresh)
		{
			if(_rulerVisible)
			{
				RectangleF rect = this.DrawingPanel.RendererCanvas.MatrixHelper.ObjectRectangle;
				RectangleF page = this.DrawingPanel.RendererCanvas.MatrixHelper.PageRectangle;
				if(hruler.Unit == Units.Inch)
				{
					// 720 object units make one inch, so a page edge at 1440 is drawn at 2 inches.
					hruler.MinPaper = page.Left  / 720f;
					hruler.MaxPaper = page.Right / 720f;
					hruler.Min  = rect.Left / 720f;
					hruler.Max  = rect.Right / 720f;
				}
				else if(hruler.Unit == Units.Cm)
				{
					// 283.46457 is 720 / 2.54, which is object units per centimetre.
					hruler.MinPaper = page.Left / 283.46457f;
					hruler.MaxPaper = page.Right / 283.46457f;
					hruler.Min  = rect.Left / 283.46457f;
					hruler.Max  = rect.Right / 283.46457f;
				}
				if(vruler.Unit == Units.Inch)
				{
					vruler.MinPaper = page.Top  / 720f;
					vruler.MaxPaper = page.Bottom / 720f;
					vruler.Min  = (rect.Top)  / 720f;
					vruler.Max  = (rect.Bottom)  / 720f;
				}
				else
				{
					// Any unit other than Inch is treated as metric here.
					vruler.MinPaper = page.Top / 283.46457f;
					vruler.MaxPaper = page.Bottom / 283.46457f;
					vruler.Min  = (rect.Top) / 283.46457f;
					vruler.Max  = (rect.Bottom) / 283.46457f;
				}
				
                // A full refresh re-runs the whole layout, which calls RefreshRulers again without
                // the flag.
                if (fullrefresh)
                    this.ScrollableMoleculeRendererContainer_SizeChanged(null, null);

				hruler.Invalidate();
				vruler.Invalidate();
			}
		}
		/// <summary>
		/// Gets or sets the <see cref="Unit"/> of the Rulers.
		/// </summary>
		public Units RulerUnit
		{
			get
			{
				if(this.hruler != null)
					return this.hruler.Unit;
				// Returns -1 cast to Units once the rulers have been released.
				return (Units)(-1);
			}
			set
			{
				this.hruler.Unit = this.vruler.Unit = value;
			}
		}
		/// <summary>
		/// Sets the <see cref="Margins"/> of the Rulers.
		/// </summary>
		public System.Drawing.Printing.Margins RulerMargins
		{
			set
			{
				if(hruler.Unit == Units.Inch)
				{
					// Page margins are in hundredths of an inch, so 100 gives 1 inch, or 2.54 in
					// metric.
					this.hruler.LeftMargin   =    value.Left   / 100d;
					this.hruler.RightMargin  =    value.Right  / 100d;
				}
				else if(hruler.Unit == Units.Cm)
				{
					this.hruler.LeftMargin   =   (value.Left  / 100d * 2.54);
					this.hruler.RightMargin  =   (value.Right / 100d * 2.54);
				}
				if(vruler.Unit == Units.Inch)
				{
					this.vruler.LeftMargin   =    value.Top    / 100d;
					this.vruler.RightMargin  =    value.Bottom / 100d;
				}
				else if(vruler.Unit == Units.Cm)
				{
					this.vruler.LeftMargin   =   (value.Top    / 100d * 2.54);
					this.vruler.RightMargin  =   (value.Bottom / 100d * 2.54);
				}
				hruler.Invalidate();
				vruler.Invalidate();
			}
		}
		
        public void PerformSizeChangedEvent()
        {
            this.ScrollableMoleculeRendererContainer_SizeChanged(null, null); 
        }

		/// <summary>
		/// Handles the the SizeChanged Event.
		/// </summary>
		/// <remarks>
		/// In this case we have to take care that the scrollbars are placed correctly.
		/// Order is important. Add xcanvas first. 
		/// </remarks>
		internal void ScrollableMoleculeRendererContainer_SizeChanged(object sender, System.EventArgs e)
		{
			//need to suspend and resume layout here, otherwise we cause stack overflow:
			//the corners of the scrollbars will trigger again this ScrollableMoleculeRendererContainer_SizeChanged
			//which will trigger SuspendLayout() of the corners which will cause another form_onLayout event... 
			this.SuspendLayout();
			
			// Sets scrollbar visibility first, because the ruler and panel placement below read
			// vscroll.Visible and hscroll.Visible.
			UpdateScrollbarButtonSizes();


			// With a zoom mode set, the view is re-zoomed on every resize so the fit follows the
			// new size. The editor's saving state is then updated.
			if (DrawingPanel.ZoomMode != ZoomAction.Mode.Empty)
			{
				ZoomAction.Zoom((MoleculeRenderer)DrawingPanel.RendererCanvas, DrawingPanel.ZoomMode);
				_editor.UpdateNeedsSavingState(null, null);
			}

			// The rulers take an 18 pixel band along the top and left edges. When they are hidden
			// the band is 0, and the scrollbars and panel start at the container's edge.
			int RULERMARGIN = 0;
			if(_rulerVisible)
			{
				RULERMARGIN = 18;
				// hruler
				hruler.Location= new Point(RULERMARGIN, 0);
				// The horizontal ruler stops short of the vertical scrollbar so the two do not
				// overlap. For example, with Width 600 and a 17 pixel wide scrollbar it is 600 -
				// 18 - 17 = 565 wide.
				hruler.Size = new Size(Width - RULERMARGIN - ((vscroll.Visible) ? vscroll.Width : 0), RULERMARGIN);
				// vruler
				vruler.Location = new Point(0, RULERMARGIN);
				vruler.Size = new Size(RULERMARGIN, Height - RULERMARGIN - ((hscroll.Visible) ? hscroll.Height : 0));
			}

			// set vscroll
			int xcanvasmargin = 0;
			if(vscroll.Visible)
			{
				vscroll.Location = new Point(Width- vscroll.Width, RULERMARGIN);
				// The height always subtracts hscroll.Height, whether or not hscroll is visible.
				vscroll.Size = new Size(vscroll.Width, Height- hscroll.Height - RULERMARGIN);
				xcanvasmargin = vscroll.Width;
			}

			// set hscroll
			int ycanvasMargin = 0;
			if(hscroll.Visible)
			{
				hscroll.Location = new Point(RULERMARGIN, Height - hscroll.Height);
				// The width always subtracts vscroll.Width, whether or not vscroll is visible.
				hscroll.Size = new Size(Width- vscroll.Width - RULERMARGIN, hscroll.Height);
				ycanvasMargin = hscroll.Height;
			}

			// Rulers are refreshed before the panel is resized, using the current scaling
			// rectangles.
			RefreshRulers();

			// set xcanvas
			DrawingPanel.Location = new Point(RULERMARGIN, RULERMARGIN);
			Size oldPanelSize = DrawingPanel.Size;
			Size newPanelSize = new Size(Width - xcanvasmargin - RULERMARGIN, Height - ycanvasMargin - RULERMARGIN);			
			// Resizing and re-centring happen only on a real size change, so repeated layout
			// passes with an unchanged size leave the view where it is.
			if (!oldPanelSize.Equals(newPanelSize))
			{
				DrawingPanel.Size = newPanelSize;

                // scroll left aligned window so that the molecule remains at its position 
                int xDelta = oldPanelSize.Width - newPanelSize.Width;
                int yDelta = oldPanelSize.Height - newPanelSize.Height;
                CALSARIX.Draw.Rendering.Canvas myCanvas = DrawingPanel.RendererCanvas;
                Point3d moveDelta = myCanvas.CenterOfDisplay;
                moveDelta.x -= myCanvas.objectdistance((float)xDelta / 2);
                moveDelta.y += myCanvas.objectdistance((float)yDelta / 2);
                myCanvas.CenterOfDisplay = moveDelta;
                
			}
			this.ResumeLayout();
		}
		private void vscroll_Scroll(object sender, ScrollEventArgs e)
		{
			MoleculeRenderer mr = DrawingPanel.RendererCanvas as MoleculeRenderer;
			Point3d center = mr.CenterOfDisplay;
			if(sender == this.vscroll)
			{
                // when MatrixHelper exists, use that
                if (mr.MatrixHelper != null)
                {
                    // The scrollbar range is about three times the document, so the thumb can go
                    // past the page. A value beyond Maximum - LargeChange is clamped there, so
                    // further dragging leaves the origin fixed.
                    var maxMiddleXPosition = (float)(vscroll.Maximum - vscroll.LargeChange);
                    // to create additional space around the molecules, we use a much larger range (3X) as the maximum range -
                    // when the mouse dragging has moved the mousePosition beyond the maximum range, the mousePosition will 
                    // remain unchanged, producing a "panning" dragging movement (see method OnThumbTrack in NonSelectableElements)

                    // check if the mouse dragging has moved the mousePosition beyond the maximum range
                    // if this is the case, the mousePosition will remain unchanged
                    var newMiddleXPosition = e.NewValue <= maxMiddleXPosition ? e.NewValue : maxMiddleXPosition;

                    // A vertical scroll changes only the origin's Y, and X is kept.
                    mr.MatrixHelper.ControlOrigin = new PointF(mr.MatrixHelper.ControlOrigin.X, newMiddleXPosition);
                }
                else
                {
				// Without a MatrixHelper the value maps linearly onto a travel of three document
				// heights less one window height. For example, with Maximum 1000, LargeChange 100
				// and SmallChange 10, the range is 910 and a value of 455 gives offset 0.5.
				float yrange = (float)vscroll.Maximum - vscroll.LargeChange + vscroll.SmallChange;	// no more by '1'
				float offset = e.NewValue / yrange;
				center.y = (0.0 - (mr.objectdistance(mr.height / 2) + (mr.DocumentHeight * 3 - mr.objectdistance(mr.height)) * offset));
			}
			}
            else if (sender == this.hscroll)
			{
                // when MatrixHelper exists, use that
                if (mr.MatrixHelper != null)
                {
                    // This clamp mirrors the vertical case: a value past Maximum - LargeChange is
                    // held there.
                    var maxMiddleYPosition = (float)(hscroll.Maximum - hscroll.LargeChange);
                    // to create additional space around the molecules, we use a much larger range (3X) as the maximum range -
                    // when the mouse dragging has moved the mousePosition beyond the maximum range, the mousePosition will 
                    // remain unchanged, producing a "panning" dragging movement (see method OnThumbTrack in NonSelectableElements)

                    // check if the mouse dragging has moved the mousePosition beyond the maximum range
                    // if this is the case, the mousePosition will remain unchanged
                    var newMiddleYPosition = e.NewValue <= maxMiddleYPosition ? e.NewValue : maxMiddleYPosition;

                    // A horizontal scroll changes only the origin's X, and Y is kept.
                    mr.MatrixHelper.ControlOrigin = new PointF(newMiddleYPosition, mr.MatrixHelper.ControlOrigin.Y);
                }
                else
                {
				// This is the horizontal fallback and uses the same linear mapping over three
				// document widths as the vertical one.
				float xrange = (float)hscroll.Maximum - hscroll.LargeChange + hscroll.SmallChange;	// no more by '1'
				float offset = e.NewValue / xrange;
				center.x = (0.0 - (mr.objectdistance(mr.width / 2) + (mr.DocumentWidth * 3 - mr.objectdistance(mr.width)) * offset));
			}
			}

			// The center is set even on the MatrixHelper path. There it is the unchanged value
			// read above.
			mr.CenterOfDisplay = center;
			DrawingPanel.Invalidate();
            // Rulers must follow the new origin right away, otherwise they lag one step behind the
            // drawing.
            this.RefreshRulers(); // this is needed, otherwise strange jump is displayed by ruler
		}

		/// <summary>
		/// Sets the Size of the two Scrollbarbuttons to actual width or height.
		/// </summary>
		/// <remarks>Called initially and after every ScalingChanged event.</remarks>
		private void UpdateScrollbarButtonSizes()
		{
			// show/hide vscroll and hscroll
			vscroll.Visible = DrawingPanel.RendererCanvas.NeedVScroll;
			hscroll.Visible = DrawingPanel.RendererCanvas.NeedHScroll;

            // Determine the Window-Rectangle
            MoleculeRenderer mr = DrawingPanel.RendererCanvas as MoleculeRenderer;
            RectangleF rect = RectangleF.Empty;
            if (mr.MatrixHelper != null)
            {
                // The page size is pushed into the MatrixHelper before ObjectRectangle is read, so
                // the rectangle matches the current document size.
                mr.MatrixHelper.PageSize = new SizeF((float)mr.DocumentWidth, (float)mr.DocumentHeight);
                rect = mr.MatrixHelper.ObjectRectangle;
            }

            // Calculate vscroll.LargeChange
			if(vscroll.Visible)
			{
                // when MatrixHelper exists, use that
			    if (mr.MatrixHelper != null)
			    {
                    int height = (int)rect.Height;
				    // A negative rectangle height is ignored and the previous LargeChange is kept.
				    if(height >= 0)
					    vscroll.LargeChange = height;
			    }
                else
                {
                    float totalDocumentHeight = mr.screendistance(mr.DocumentHeight * MoleculeRenderer.OBJECTUNITSPERINCH);
                    float windowHeight = mr.height;
                    // The thumb is sized by the window-to-document ratio. For example, a 500 pixel
                    // window over a 2000 pixel document with Maximum 1000 gives LargeChange 250.
                    vscroll.LargeChange = (int)(windowHeight * vscroll.Maximum / totalDocumentHeight);
                }
			}
			
            // Calculate hscroll.LargeChange
            if(hscroll.Visible)
			{
                // when MatrixHelper exists, use that
			    if (mr.MatrixHelper != null)
			    {
                    int width = (int)rect.Width;
				    // A negative rectangle width is ignored and the previous LargeChange is kept.
				    if(width >= 0)
					    hscroll.LargeChange = width;
			    }
                else
                {
                    float totalDocumentWidth = mr.screendistance(mr.DocumentWidth * MoleculeRenderer.OBJECTUNITSPERINCH);
                    float windowWidth = mr.width;
                    // The thumb is sized by the window-to-document width ratio, the same way as
                    // for the vertical scrollbar.
                    hscroll.LargeChange = (int)(windowWidth * hscroll.Maximum / totalDocumentWidth);
                }
			}

		}

		void RendererCanvas_ScalingChanged(object sender, EventArgs e)
		{
			UpdateScrollbarButtonSizes();
            this.Invalidate();
		}

		private void ScrollableMoleculeRendererContainer_Layout(object sender, System.Windows.Forms.LayoutEventArgs e)
		{
            // Every layout pass re-runs the full placement.
            this.ScrollableMoleculeRendererContainer_SizeChanged(sender, null);
		}

        public void AdjustScrollBarsIfNeeded()
        {
            // this method is called, when e.g. a scrollbar or something else (like the ruler) changes their
            // visibility to make sure the Maximum + Minimum + Value fo the vscroll is considered e.g. when a mousewheel
            // scrolling triggers a Invalidate(); of the Window which cause unexpected jumps in the Position otherwise

            MoleculeRenderer mr = DrawingPanel.RendererCanvas as MoleculeRenderer;
            
            Point3d center = mr.CenterOfDisplay;
            RectangleF rect = RectangleF.Empty;
            RectangleF windowRect = RectangleF.Empty;

            // when MatrixHelper exists, use that
            if (mr.MatrixHelper != null)
            {
                mr.MatrixHelper.PageSize = new SizeF((float)mr.DocumentWidth, (float)mr.DocumentHeight);
                rect = mr.MatrixHelper.PageRectangle;
                windowRect = mr.MatrixHelper.ObjectRectangle;
            }


            if (mr.NeedVScroll)
            {
                if (mr.MatrixHelper != null)
                {
                    // The range covers both the page and the visible window, so the thumb can
                    // still reach a view scrolled outside the page.
                    this.vscroll.Minimum = (int)Math.Min(rect.Top, windowRect.Top);
                    this.vscroll.Maximum = (int)Math.Max(rect.Bottom, windowRect.Bottom);

                    // The value is only seeded from the window while the bar is hidden. A visible
                    // bar keeps the value it already has.
                    if (!vscroll.Visible)
                        vscroll.Value = (int)windowRect.Top;
                    // One small step is a hundredth of the range, so a range of 0..5000 steps by
                    // 50. A range under 100 gives 0.
                    this.vscroll.SmallChange = (this.vscroll.Maximum - this.vscroll.Minimum) / 100;
                    if (windowRect.Height > 0)
                    {
                        vscroll.LargeChange = (int) windowRect.Height;
                    }
                }
                else
                {
                    double height = mr.objectdistance(mr.height / 2);
                    double newheight = mr.objectdistance(mr.height);
                    double scaleFaktor = mr.DocumentHeight * 3;
                    // This is the inverse of the fallback mapping in the scroll handler. The
                    // result is clamped to the range the scrollbar accepts.
                    int newvalue = (int)Math.Round((float)(-(height + center.y) / (scaleFaktor - newheight)) * (this.vscroll.Maximum - this.vscroll.LargeChange + this.vscroll.SmallChange));
                    newvalue = Math.Max(this.vscroll.Minimum, newvalue);
                    newvalue = Math.Min(this.vscroll.Maximum - this.vscroll.LargeChange + this.vscroll.SmallChange, newvalue);
                    this.vscroll.Value = newvalue;
                }
            }

            if (mr.NeedHScroll)
            {
                if (mr.MatrixHelper != null)
                {
                    // The horizontal range likewise covers both the page and the visible window.
                    hscroll.Minimum = (int)Math.Min(rect.Left, windowRect.Left);
                    hscroll.Maximum = (int)Math.Max(rect.Right, windowRect.Right);

                    if (!hscroll.Visible)
                        hscroll.Value = (int)windowRect.Left;
                    // One small step is a hundredth of the horizontal range.
                    hscroll.SmallChange = (hscroll.Maximum - hscroll.Minimum)/100;
                    if (windowRect.Width > 0)
                    {
                        hscroll.LargeChange = (int)windowRect.Width;
                    }
                }
                else
                {
                    double width = mr.objectdistance(mr.width / 2);
                    double newwidth = mr.objectdistance(mr.width);
                    double scaleFaktorX = mr.DocumentWidth * 3;
                    // This is the horizontal inverse mapping. Unlike the vertical one it truncates
                    // rather than rounds.
                    int newvalueX = (int)((float)((-width + center.x) / (scaleFaktorX - newwidth)) * (hscroll.Maximum - hscroll.LargeChange + hscroll.SmallChange));
                    newvalueX = Math.Max(hscroll.Minimum, newvalueX);
                    newvalueX = Math.Min(hscroll.Maximum - hscroll.LargeChange + hscroll.SmallChange, newvalueX);
                    this.hscroll.Value = newvalueX;
                }
            }
        }
            
		private void ScrollableMoleculeRendererContainer_VisibleChanged(object sender, System.EventArgs e)
		{
			// not inside the constructor because we have to be childctrl first
			// recalculate needed offset
			if(Parent.Parent != null)
			{
				// The fourth ancestor is cast to EditorModule. A different ancestor type would
				// throw here.
				EditorModule editorModule = (EditorModule)Parent.Parent.Parent.Parent;
				if(editorModule == null || editorModule.Visible)
				{
					IRenditor renditor = null;
					if(editorModule != null
						&& editorModule.Integrator != null)
						renditor = editorModule.Integrator.Renditor;
					// With a renditor, the editor fits all structures into view. Otherwise the
					// center is moved so the object origin sits at the top-left of the window.
					if(renditor != null)
					{
						editorModule.MakeAllStructureVisible();
					}
					else 
					{
						MoleculeRenderer mr = DrawingPanel.RendererCanvas as MoleculeRenderer;
						Point3d center = mr.CenterOfDisplay;
						Point3d newcenter = new Point3d(mr.objectdistance(mr.width / 2), -mr.objectdistance(mr.height / 2));
						mr.CenterOfDisplay = newcenter;
					}
				}
			}
		}
        
        #endregion
    }
}
