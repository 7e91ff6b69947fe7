/*
 * Ties a chemistry text object (GraphicsSkText) on the canvas to a rich-edit host (CTxtWinHostF)
 * that edits and paints its RTF. The canvas object keeps eight box points built from two corners.
 * DoPaint converts the text's coordinates to device pixels, syncs the host's zoom and client
 * rectangle, then has the host paint the text and its border. When the host resizes itself,
 * UpdateCanvasGraphicsSkTextSize carries the new bottom-right corner back into the text's
 * coordinates and this object's points. UpdateCachedData copies RTF, colors and alignment from the
 * host into the text model, and Destroy or Dispose hand the host back to its factory.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

using CALSARIX.Draw.Chemistry;
using CALSARIX.Draw.Rendering.WindowLessRichEdit;
using CALSARIX.Draw.Foundation.Interfaces;
using CALSARIX.Draw.Interfaces;
using CALSARIX.Draw.TextServicesWrapper;
using CALSARIX.Draw.Utils;

namespace CALSARIX.Draw.Rendering
{
	public class CanvasGraphicsSkText : CanvasObject, IDisposable
	{
		/// <summary>
		/// Host bound to the text by CreateEditCtrlForTextObject; each method here that uses it
		/// returns early or skips that step while it is null.
		/// </summary>
		public CTxtWinHostF rich_edit = null;

		/// <summary>
		/// Hands the host back to the factory that created it and drops the reference. A second
		/// call returns at once because the field is already null, and with a null factory the
		/// reference is simply dropped.
		/// </summary>
		public void DisposeRichEdit()
		{
			if (rich_edit == null) return;

			IMyRichBaseFactory fact = rich_edit.GetBaseFactory();
			{
				if (fact != null) fact.DeleteTextControl(rich_edit);
			}
			rich_edit = null;
		}

		/// <summary>
		/// Passed to the host as its border hit tolerance when the control is created.
		/// </summary>
		public const int nScreenHitTolerance = 1;

		/// <summary>
		/// Copies of model state; UpdateCachedData refreshes the RTF, color and alignment copies
		/// each time it runs with a live host.
		/// </summary>
		public string	cached_rtf_text = string.Empty;
		public bool		cached_auto_resize_flag = false;
		public Color	cached_fg_color = Color.Empty;
		public Color	cached_bg_color = Color.Empty;
		public bool		cached_formula_mode = false;
		public TextAlignType cached_text_align_type;

		private bool	m_bDestroyed = false;

		/// <summary>
		/// Shared by all instances: each constructor overwrites it with its own Id, and Intersects
		/// uses it to ignore hits on the newest text object shortly after creation.
		/// </summary>
		static private int		m_nLastCreatedCanvasGraphicsSkTextId = -1;

		private const int		MAX_RECURSIVE_CREATION_LEVEL = 64;
		private static int		MY_CONTROL_STYLE = 452;
		public static int		SkTextCanvasLayer = 0;
		/// <summary>
		/// Creation time; Intersects measures the object's age from it.
		/// </summary>
		private DateTime		m_creationTime = DateTime.Now;

		public CanvasGraphicsSkText(double x1, double y1, double x2, double y2)
		{
			// must set this *before* calling UpdatePoints!
			m_nLastCreatedCanvasGraphicsSkTextId = this.Id;
			UpdatePoints(x1, y1, x2, y2);
		}

		/// <summary>
		/// Rebuilds the eight points from two opposite corners: Points[0..3] are (x1,y1), (x1,y2),
		/// (x2,y2), (x2,y1), and Points[4..7] are the midpoints of the y1 and y2 edges and of the
		/// x1 and x2 edges. For x1=0, y1=0, x2=10, y2=4 the midpoints are (5,0), (5,4), (0,2),
		/// (10,2). The cached bounding box is reset so it follows the new points.
		/// </summary>
		public void UpdatePoints(double x1, double y1, double x2, double y2)
		{
			Points = new Point3d[8];
			Points[0] = new Point3d(x1, y1);
			Points[1] = new Point3d(x1, y2);
			Points[2] = new Point3d(x2, y2);
			Points[3] = new Point3d(x2, y1);

			Points[4] = new Point3d((x1 + x2) / 2, y1);
			Points[5] = new Point3d((x1 + x2) / 2, y2);
			Points[6] = new Point3d(x1, (y1 + y2) / 2);
			Points[7] = new Point3d(x2, (y1 + y2) / 2);

			ResetBoundingBox();
		}

		/// <summary>
		/// Builds an integer rectangle at coords[0], truncating fractions: coords[0]=(10.7,20.2)
		/// and coords[1]=(110.9,70.0) give location (10,20) and size (100,49). Because the size
		/// uses absolute differences, the rectangle matches the box only when coords[0] is the
		/// top-left corner.
		/// </summary>
		static internal Rectangle DrawingRectangle(Point3d[] coords)
		{
			Point3d p0 = coords[0];
			Point3d p1 = coords[1];
			Point p = new Point((int)p0.x, (int)p0.y);
			Size s = new Size((int)Math.Abs(p1.x - p0.x), (int)Math.Abs(p1.y - p0.y));
			return new Rectangle(p, s);
		}

		/// <summary>
		/// The rendered model object cast to GraphicsSkText; the cast throws if RenderedObject is
		/// of another type.
		/// </summary>
		public GraphicsSkText GetGraphicsSkText()
		{
			return (GraphicsSkText)RenderedObject;
		}

		protected bool Destroyed
		{
			get { return m_bDestroyed; }
		}

		protected MoleculeRenderer GetMoleculeRenderer()
		{
			return TheCanvas as MoleculeRenderer;
		}

		protected TimeSpan GetTimeSpan
		{
			get { return DateTime.Now - m_creationTime; }
		}

		protected int LastCreatedCanvasGraphicsSkTextId
		{
			get { return m_nLastCreatedCanvasGraphicsSkTextId; }
		}

		/// <summary>
		/// Callback for a host whose size changed: the bottom-right corner of the host's rectangle,
		/// in control pixels, is mapped to object coordinates and stored as Coords[1], while
		/// Coords[0] is left as is. It does nothing when the canvas has no UI, the host has no text
		/// container, coordinate updates are locked, or no MatrixHelper exists. On a
		/// MoleculeRenderer, the matching canvas object then rebuilds its eight points from the two
		/// corners.
		/// </summary>
		public static void UpdateCanvasGraphicsSkTextSize(IMyRichEditCtrl sender, Canvas canv)
		{
			Rectangle minimal_rect = sender.GetGCRect().ToRectangle();
			GraphicsSkText text = (sender as CTxtWinHostF).container as GraphicsSkText;

			if (!canv.AssociatedUI) return;

			if (text == null) return;
			if (text.lock_coords_update) return;
			if (canv.MatrixHelper == null) return;

			// Location plus size gives the bottom-right corner: (40,30) with size (200,50) gives
			// (240,80).
			Point p = minimal_rect.Location + minimal_rect.Size;
			Point3d[] coords = text.Coords;

			PointF new_point = canv.MatrixHelper.ControlToObjectCoordinate(p.X, p.Y);
			coords[1] = new Point3d(new_point.X, new_point.Y);

			// Written back through the Coords property so the text object receives the changed
			// array.
			text.Coords = coords;

			if (canv is MoleculeRenderer)
			{
				CanvasGraphicsSkText canv_sk_txt = (canv as MoleculeRenderer).GetCanvasGraphicsSkTextOf(text);
				if (canv_sk_txt != null)
				{
					Point3d[] c = text.Coords;
					canv_sk_txt.UpdatePoints(c[0].x, c[0].y, c[1].x, c[1].y);
				}
			}
		}

		public override bool Intersects(double x, double y)
		{
			bool ret_val = false;
			TimeSpan ts = GetTimeSpan;

			// For the newest text object, no hit is reported while the seconds part of its age is
			// at most 2.
			if (ts.Seconds <= 2 && LastCreatedCanvasGraphicsSkTextId == this.Id) return false;

			Canvas canv = TheCanvas;
			{
				double l	= this.Points[0].x;
				double r	= this.Points[2].x;
				double t	= this.Points[0].y;
				double b	= this.Points[1].y;
				// A slack of one unit lets the point lie up to one unit outside each edge: with
				// l=10, x=9.5 gives dl=-0.5 and still hits, while x=8.5 gives -1.5 and misses. The
				// test assumes Points[0] holds the smaller x and y.
				int		d	= -1;

				float dl = (float)(x - l);			
				float dr = (float)(r - x);
				float dt = (float)(y - t);			
				float db = (float)(b - y);			

				if ((dl >= d && dr >= d && dt >= d && db >= d)) ret_val = true;
			}

			return ret_val;
		}

		/// <summary>
		/// Asks the host to paint only its border, in the color ActualBorderColor picks and with
		/// the preference pen width and gap; nothing happens when the object is hidden or has no
		/// host.
		/// </summary>
		public void RedrawBorder(Graphics g)
		{
			if (Visible)
			{
				if (rich_edit != null)
				{
					rich_edit.OnPaintBorderReq(g, ActualBorderColor(), PenWidthBorder(), BorderGap()
						);
				}
			}
		}

		/// <summary>
		/// It draws text to bitmap using System.Drawing.Gdi
		/// this is needed to partially decide problem of blured font when
		/// zoomimg in by one step.
		/// </summary>
		internal void PaintToBitmap(Graphics g)
		{
			if (Visible)
			{
				if (rich_edit == null) return;
				GraphicsSkText canv_sk_txt = GetGraphicsSkText();
				Bitmap bitmap = null;
				string rtf_data = canv_sk_txt.rtf_text;

				// A temporary RichTextBox extracts the plain text, so RTF with no visible
				// characters draws nothing.
				using (System.Windows.Forms.RichTextBox rtf = new System.Windows.Forms.RichTextBox())
				{
					rtf.Rtf = rtf_data;
					if (rtf.Text == string.Empty) return;
				}

				Point3d[] coordinates = this.GetTransformedCoords(canv_sk_txt, g);

				// The Rectangle width and height are taken from the second point's distance to
				// the first point.
				Rectangle r = DrawingRectangle(coordinates);
				// The bitmap is rendered for the preference image DPI relative to the canvas's
				// active DPI; it is owned here and disposed after drawing.
				bitmap = Graphics_DrawRtfText.DrawRtfText(rtf_data, r, (int)renderer.molRenderer.prefs.ImageDPI, (int)renderer.molRenderer.activeDPI, renderer.molRenderer.prefs.BackColor, canv_sk_txt.text_align_type);

				// The rectangle is already in device pixels, so the world transform is cleared for
				// DrawImage and restored afterwards so that later painting is unaffected.
				Matrix mx = g.Transform;
				g.ResetTransform();
				g.DrawImage(bitmap, r.X, r.Y);
				g.Transform = mx;

				bitmap.Dispose();
			}
		}

		/// <summary>
		/// Applies the Graphics world transform to p, then scales by device DPI over canvas active
		/// DPI: with g.DpiX=192 and activeDPI=96, an x of 50 after the transform becomes 100.
		/// </summary>
		private void TransformCoord(GraphicsSkText text, Graphics g, Point3d p)
		{
			PointF[] point_buf = new PointF[1] { new PointF((float)p.x, (float)p.y) };
			g.Transform.TransformPoints(point_buf);
			p.x = point_buf[0].X;
			p.y = point_buf[0].Y;
		   	p.x *= g.DpiX / TheCanvas.activeDPI; 
		   	p.y *= g.DpiY / TheCanvas.activeDPI; 
		}

		/// <summary>
		/// Runs TransformCoord on each point of the array obtained from text.Coords and returns
		/// that array.
		/// </summary>
		public Point3d[] GetTransformedCoords(GraphicsSkText text, Graphics g)
		{
			Point3d[] coordinates = text.Coords;
			foreach (Point3d p in coordinates)
			{
				this.TransformCoord(text, g, p);
			}

			return coordinates;
		}

		public override void Paint(Graphics g)
		{
			if (Visible) this.DoPaint(g);
		}

		/// <summary>
		/// Highlight and selection painting ignore the passed color and skip the Visible check;
		/// DoPaint picks the border color from the object's own state.
		/// </summary>
		public override void PaintHighlight(Graphics g, Color highlightColor)
		{
			this.DoPaint(g);
		}

		public override void PaintSelect(Graphics g, Color selectColor)
		{
			this.DoPaint(g);
		}

		/// <summary>
		/// Creates and binds a host for the text. The renderer's one-shot focus request is read and
		/// cleared before creation, so only this control receives it. Returns false when the canvas
		/// has no parent component, or when the installer returns nothing that is a CTxtWinHostF.
		/// On success, container links the host back to the text, which
		/// UpdateCanvasGraphicsSkTextSize and DoPaint rely on.
		/// </summary>
		public bool CreateEditCtrlForTextObject(GraphicsSkText text)
		{
			CTxtWinHostF re_ctrl;
			MoleculeRenderer rend = GetMoleculeRenderer();
			Canvas canv = rend;

			if (canv.ParentComponent == null) return false;

			bool bShouldSetFocusToCreatedRichEditAfterCreation = rend.ShouldSetFocusToNextCreatedRichEdit;
			bool ret_val = false;

			rend.ShouldSetFocusToNextCreatedRichEdit = false;
			re_ctrl = rend.HostInstaller.CreateTextControl(canv.ParentComponent, MY_CONTROL_STYLE, string.Empty, false, text.AutoResizeFlag, bShouldSetFocusToCreatedRichEditAfterCreation, text) as CTxtWinHostF;

			if (re_ctrl != null)
			{
				rich_edit = re_ctrl;
				rich_edit.container = text;

				re_ctrl.BorderHitTolerance = nScreenHitTolerance;
				// The host gets no text length limit, a transparent background and the renderer's
				// colors.
				re_ctrl.SetLimitText(uint.MaxValue);
				re_ctrl.SetTransparent(true);
				re_ctrl.SetBgColor(rend.Background);
				re_ctrl.SetFgColor(rend.Foreground);

				ret_val = true;
			}

			return ret_val;
		}

		/// <summary>
		/// Base cleanup runs first, then the host is released; Dispose follows the same order and
		/// also suppresses finalization.
		/// </summary>
		public override void Destroy()
		{
			base.Destroy();
			DisposeRichEdit();
		}

		public override void Dispose()
		{
			base.Dispose();
			DisposeRichEdit();
			GC.SuppressFinalize(this);
		}

		public void CompleteChangeFontName(string font_name, bool keep_selection)
		{
			if (rich_edit == null) return;

			rich_edit.CompleteSetFontName(font_name, keep_selection);
		}

		/// <summary>
		/// Size in twips, twentieths of a point, so 240 means 12 pt; without a host the call does
		/// nothing.
		/// </summary>
		public void CompleteChangeFontSize(int twips, bool keep_selection)
		{
			if (rich_edit == null) return;
			rich_edit.CompleteSetFontSizeTwips(twips, keep_selection);
		}


		/// <summary>
		/// Paints the host for the current Graphics. The steps run in this order: pick a zoom and
		/// push it to the host if it changed, convert coordinates to device pixels and publish the
		/// device DPI, fit the host's client rectangle, choose a border color, refresh the extent,
		/// then paint with or without a border. An AccessViolationException from any step is caught
		/// and that paint is dropped.
		/// </summary>
		protected void DoPaint(Graphics g)
		{
			try
			{
				if (rich_edit == null) return;
			

			GraphicsSkText text = GetGraphicsSkText();

			double zoom_x;

			// The zoom is the control zoom when a MatrixHelper exists. When printing without one,
			// it is the world transform's x scale over the canvas scale, e.g. 1.5 / 1.0 = 1.5.
			// Otherwise it is 1.
			if (TheCanvas.MatrixHelper != null)
			{
				zoom_x = TheCanvas.MatrixHelper.ControlZoom;
			}
			//when saving document with embedded render picture we have no MatrixHelper allocated
			else if (TheCanvas.printingcanvas == true)
			{
				zoom_x = g.Transform.Elements[0] / TheCanvas.OverallScale;
			}
			else
			{
				zoom_x = 1.0f;
			}

			uint wx;
			uint wy;

			bool patch_for_vista = false;


			// The host zoom is set only when the approximated pair differs from the host's current
			// pair; if no approximation is found, the host's zoom is left alone.
			if (CHostInstaller.FindZoomApprox(zoom_x, out wx, out wy))
			{
				bool set_zoom = true;

				uint prev_x, prev_y;

				if (rich_edit.GetCurrentZoom(out prev_x, out prev_y))
					if (prev_x == wx && prev_y == wy)
						set_zoom = false;

				if (set_zoom) rich_edit.SetCurrentZoom(wx, wy);
			}

			Point3d[] coordinates = this.GetTransformedCoords(text, g);

			// These are static fields shared by all hosts, so the last painted Graphics sets the
			// DPI that every host sees.
			CTxtWinHost.xPerInch = (int)g.DpiX;
			CTxtWinHost.yPerInch = (int)g.DpiY;

			// In auto-resize mode the host keeps its own minimal size and is only moved to the
			// text's top-left corner.
			if (rich_edit.GetAutoResizeFlag())
			{
				Rectangle minimal_rect = rich_edit.GetGCRect().ToRectangle();
				Rectangle target_rect = DrawingRectangle(coordinates);
				Rectangle aligned_rect = new Rectangle(target_rect.Location, minimal_rect.Size);
				bool adjusted_to_page_width = false;
				// One-shot page fit: if the box crosses the page's right edge, its width is cut at
				// the edge and its height is scaled by old width over new width in integer math.
				// For minimal width 500, height 40, left 200 and page edge 600, the width becomes
				// 400 and the height 40*500/400=50. The flag is cleared either way.
				if (text.ForceResize)
				{
					int docwidth = (int)TheCanvas.screenx(TheCanvas.DocumentWidth * Canvas.OBJECTUNITSPERINCH);
					if (aligned_rect.Right > docwidth && aligned_rect.Left < docwidth) // text width is larger than page width
					{
						aligned_rect.Width = docwidth - aligned_rect.Left;
						aligned_rect.Height = aligned_rect.Height * minimal_rect.Width / aligned_rect.Width;
						adjusted_to_page_width = true;
					}
				}
				text.ForceResize = false;

				// On a change, the lock is lifted so the callback writes the new corner back into
				// the model. After a page fit, auto-resize is switched off for the text so the cut
				// width is kept, and the canvas contents are updated.
				if (minimal_rect != aligned_rect)
				{
					text.lock_coords_update = false;
					rich_edit.SetGCClientRect(new RECT_GC(aligned_rect), true);
					UpdateCanvasGraphicsSkTextSize(rich_edit, TheCanvas);
					if (adjusted_to_page_width)
					{
						(rich_edit.container as GraphicsSkText).AutoResizeFlag = false;
						this.TheCanvas.UpdateContents();
					}
				}
			}
			else
			{
				Rectangle target_rect = DrawingRectangle(coordinates);

				// When printing, the rectangle grows by 10 percent in both directions and shifts
				// by alignment. For width 200 and height 50 the size becomes 220 by 55, and X
				// moves left by 20 for Right, left by 10 for Center and right by 5 for Left; Empty
				// alignment keeps X.
				if (TheCanvas.printingcanvas)
				{
					double inflate_coef = 1.1;
					target_rect.Height = (int)(target_rect.Height * inflate_coef);

					int w = target_rect.Width;
					target_rect.Width += (int)(w * (inflate_coef - 1));

					Point p = target_rect.Location;

					if (text.text_align_type == TextAlignType.Right)
						p.X -= (int)(w * (inflate_coef - 1));
					else if (text.text_align_type == TextAlignType.Center)
						p.X -= (int)(w * (inflate_coef - 1) * 0.5);
					else if (text.text_align_type == TextAlignType.Left)
						p.X += (int)(w * (inflate_coef - 1) * 0.25);

					target_rect.Location = p;
				}

				Rectangle current_rect = rich_edit.GetGCRect().ToRectangle();

				patch_for_vista = false;
				try
				{
					// True for OS version 6.2 or 6.3; it selects the second SetGCClientRect
					// argument below and the print zoom handling after it. Reading the version can
					// throw InvalidOperationException, which counts as false.
					patch_for_vista = Environment.OSVersion.Version.Major == 6 && (Environment.OSVersion.Version.Minor == 3 || Environment.OSVersion.Version.Minor == 2);
				}
				catch (InvalidOperationException)
				{
					patch_for_vista = false;
				}

				// The client rectangle is set only when it differs from the target.
				if (current_rect != target_rect && patch_for_vista == true)
					rich_edit.SetGCClientRect(new RECT_GC(target_rect), true);
				else if (current_rect != target_rect)
					rich_edit.SetGCClientRect(new RECT_GC(target_rect),false);
			}
			
			// The priority is the same as in ActualBorderColor: focused in-place editing, then
			// highlight, then selection, then the inactive color. Hidden objects keep Color.Empty,
			// which paints without a border.
			Color border_color = Color.Empty;

			if (Visible)
			{
				GraphicsSkText canv_gsk_txt = GetGraphicsSkText();
				if (rich_edit.IsInPlaceActive() && rich_edit.GetFocusFlag())
				{
					border_color = ClrBorderEditMode(rich_edit.GetAutoResizeFlag());
				}
				else if (Highlighted)
				{
					border_color = TheCanvas.HighlightColor;
				}
				else if (Selected)
				{
					border_color = TheCanvas.SelectionColor;
				}
				else if (canv_gsk_txt != null)
				{
					border_color = ClrBorderNotEditMode(canv_gsk_txt.AutoResizeFlag);
				}
			}

			// Here we must update EXTENT!
			rich_edit.GetExtent();

			// When printing on OS 6.2 or 6.3, a nonzero host zoom is saved and cleared to 0,0.
			// disable_print_zoom records that the clear succeeded, so the finally block restores
			// the saved pair only in that case.
			uint zoom_x_print = 0, zoom_y_print = 0;
			bool disable_print_zoom = false;

			try
			{
				if (TheCanvas.printingcanvas & patch_for_vista)
				{
					if (
						rich_edit.GetCurrentZoom(out zoom_x_print, out zoom_y_print)
						&& zoom_x_print != 0
						&& rich_edit.SetCurrentZoom(0, 0)
						)
						disable_print_zoom = true;

				}

				if (border_color == Color.Empty)
				{
						rich_edit.OnPaintReqBorderColorEmpty(g, null);
				}
				else
				{
					RECT_GC crop_rect2 = null;

					GraphicsSkText gr_sk_text = GetGraphicsSkText();
					// An optional crop rectangle is converted to device pixels in the same way as
					// the text corners before it is passed to the host.
					ChemGraphicsObject.SkRect crop_rect = gr_sk_text.CropCoords;
					if (crop_rect != null)
					{
						Point3d p1 = new Point3d(crop_rect.leftx, crop_rect.topy);
						Point3d p2 = new Point3d(crop_rect.rightx, crop_rect.bottomy);

						this.TransformCoord(gr_sk_text, g, p1);
						this.TransformCoord(gr_sk_text, g, p2);

						crop_rect2 = new RECT_GC((int)p1.x, (int)p1.y, (int)p2.x, (int)p2.y);
					}

					rich_edit.OnPaintReq(g, crop_rect2, border_color, renderer.prefs.TextControlBorderPenWidth, renderer.prefs.TextControlBorderGap);
				}
			}
			finally
			{
				//don't call it unless OnPaintBorderReq is absolutely done
				if (TheCanvas.printingcanvas & patch_for_vista)
				{
					if (disable_print_zoom)
					{
						rich_edit.SetCurrentZoom(zoom_x_print, zoom_y_print);
					}
				}
			}
			}
			catch(System.AccessViolationException) { }
		}

		/// <summary>
		/// Edit-mode border color: one preference for auto-resizing hosts and another for
		/// fixed-size ones.
		/// </summary>
		protected Color ClrBorderEditMode(bool bAutoResize)
		{
			Color ret_val;
			IPreferences prefs = GetMoleculeRenderer().Preferences;
			if (bAutoResize)
				ret_val = prefs.TextControlBorderColorForEditAutoResize;
			else
				ret_val = prefs.TextControlBorderColorForEditMode;

			return ret_val;
		}

		private int PenWidthBorder()
		{
			IPreferences prefs = GetMoleculeRenderer().Preferences;
			return prefs.TextControlBorderPenWidth;
		}

		private int BorderGap()
		{
			IPreferences prefs = GetMoleculeRenderer().Preferences;
			return prefs.TextControlBorderGap;
		}


		/// <summary>
		/// Returns the inactive border color whatever bAutoResize is.
		/// </summary>
		protected Color ClrBorderNotEditMode(bool bAutoResize)
		{
			return GetMoleculeRenderer().Preferences.TextControlBorderColorInactive;
		}

		/// <summary>
		/// Border color for RedrawBorder, chosen in the same order as in DoPaint. Without a host
		/// the edit-mode case is skipped and the other cases still apply.
		/// </summary>
		protected Color ActualBorderColor()
		{
			Color border_color = Color.Empty;

			if (Visible)
			{
				GraphicsSkText canv_gsk_txt = GetGraphicsSkText();
				if (rich_edit != null && rich_edit.IsInPlaceActive() && rich_edit.GetFocusFlag())
				{
					border_color = ClrBorderEditMode(rich_edit.GetAutoResizeFlag());
				}
				else if (Highlighted)
				{
					border_color = TheCanvas.HighlightColor;
				}
				else if (Selected)
				{
					border_color = TheCanvas.SelectionColor;
				}
				else if (canv_gsk_txt != null)
				{
					border_color = ClrBorderNotEditMode(canv_gsk_txt.AutoResizeFlag);
				}
			}

			return border_color;
		}

		/// <summary>
		/// Copies the host's state into the GraphicsSkText model and the cached_ fields: formula
		/// mode, the hidden flag (set when the object is neither visible nor selectable), the full
		/// RTF, the colors and the alignment. Returns without change when there is no host or no
		/// GraphicsSkText rendered object.
		/// </summary>
		public override void UpdateCachedData()
		{
			if (rich_edit == null) return;

			GraphicsSkText gsk_text = (GraphicsSkText)GetRenderedOfType(typeof(GraphicsSkText));
			if (gsk_text == null)
				return;

			gsk_text.formula_mode = rich_edit.persistent_formula_mode;
			gsk_text.hidden_text = !Visible && !Selectable;
			string rtf;
			rich_edit.GetRtf(false, false, out rtf);
			gsk_text.rtf_text = rtf;
			cached_rtf_text = rtf;

			System.Drawing.Color pen_color;

			if (rich_edit.GetCompleteColorPick(out pen_color)) // apply only if all color in sgi really became the same
			{
				gsk_text.PenColor = pen_color;
				cached_fg_color = pen_color;
			}

			// The fill color follows the same whole-text rule as the pen color.
			if (rich_edit.GetCompleteBackColorPick(out pen_color))
			{
				gsk_text.FillColor = pen_color;
				cached_bg_color = pen_color;
			}

			// Only the left, right and center values map to an alignment; any other value becomes
			// Empty.
			int align_int = rich_edit.GetCompleteParaAlign();

			switch(align_int)
			{
				case (int)PARAFORMAT_ALIGN.PFA_LEFT:
					gsk_text.text_align_type = TextAlignType.Left;
					break;
				case (int)PARAFORMAT_ALIGN.PFA_RIGHT:
					gsk_text.text_align_type = TextAlignType.Right;
					break;
				case (int)PARAFORMAT_ALIGN.PFA_CENTER:
					gsk_text.text_align_type = TextAlignType.Center;
					break;
				default:
					gsk_text.text_align_type = TextAlignType.Empty;
					break;
			}

			cached_text_align_type = gsk_text.text_align_type;
		}

		/// <summary>
		/// Text objects report that they cannot be rotated.
		/// </summary>
		public override bool IsRotateable()
		{
			return false;
		}
	}
}
