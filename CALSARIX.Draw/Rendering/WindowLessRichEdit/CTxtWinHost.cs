/*
 * Hosts a rich-text box that draws into a shared hooked window and owns no window of its own. The
 * text and its per-character formats live in a RichTextDocument. The selection is an anchor index
 * and an active index, undo and redo keep whole-document snapshots, and a lazily built
 * RichTextLayout draws with GDI+. Every edit follows one path: Record takes a snapshot, the
 * document changes, SetSel moves the caret, and Changed drops the layout, resizes an auto-sized
 * box and invalidates its area. Formatting calls act on the selected characters, or on a pending
 * caret format when nothing is selected. While the box is edited, keyboard and mouse messages
 * arrive through TxWindowProc.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Text;
using System.Windows.Forms;
using CALSARIX.Draw.Foundation.Interfaces;
using CALSARIX.Draw.TextServicesWrapper;
using CALSARIX.Draw.Utils.Win32Util;

namespace CALSARIX.Draw.Rendering.WindowLessRichEdit
{
	/// <summary>
	/// Signature of the installer's notification callback. Notify passes the installer, this box
	/// and the code, with null as pv.
	/// </summary>
	public delegate void TxNotifyCallback(CHostInstaller pInstaller, CTxtWinHost pHost, int iNotify, object pv);

	/// <summary>
	/// One windowless rich-text box on a hooked window: the text host of the text services. The text,
	/// its formats, the selection and undo live in a RichTextDocument; layout and drawing are done by
	/// RichTextLayout with GDI+. While the box has focus, the installer passes it the window's
	/// keyboard and mouse messages (TxWindowProc).
	/// </summary>
	public class CTxtWinHost : IMyRichEditCtrl, ITextEditControl, IDisposable
	{
		/// <summary>Device resolution used for layout; set by the painter to its Graphics' DPI.</summary>
		public static int xPerInch = 96;
		public static int yPerInch = 96;

		/// <summary>
		/// While this is true, SetBgColor also changes bgColor, the colour actually painted.
		/// desired_back_color holds the last colour passed to SetBgColor.
		/// </summary>
		protected bool is_now_auto_back_color = true;
		protected Color desired_back_color = Color.White;

		readonly RichTextDocument doc = new RichTextDocument();
		/// <summary>
		/// Format for the next typed character when nothing is selected. It counts only while
		/// caretFmtSet is true, and SetSel clears that flag whenever the selection moves.
		/// </summary>
		RichCharFormat caretFmt;
		bool caretFmtSet;
		/// <summary>
		/// Selection ends as character indices. The anchor stays where the selection began and
		/// active moves with the caret. They may be in either order, and GetSel sorts them.
		/// </summary>
		int anchor, active;
		/// <summary>
		/// Gap in pixels between the box edge and the text on every side. Inset treats a negative
		/// value as 0.
		/// </summary>
		readonly int border;
		/// <summary>
		/// The box in device pixels of the hooked window.
		/// </summary>
		RECT_GC rc = new RECT_GC(0, 0, 100, 20);
		CHostInstaller installer;
		TxNotifyCallback notify;
		IntPtr hwnd;
		/// <summary>
		/// typingOpen marks a run of typed characters that shares one undo snapshot. Any other
		/// edit, a selection move, or deactivation closes the run.
		/// </summary>
		bool focus, autoResize, wordWrap = true, readOnly, transparent, noHideSel, modified, inPlaceActive, mouseSelecting;
		/// <summary>
		/// limit caps the text length, and SetLimitText turns 0 into 32767. A zoomNum/zoomDen of
		/// 0/0 means no zoom.
		/// </summary>
		uint limit = 32767, eventMask, zoomNum, zoomDen;
		/// <summary>
		/// Nesting counters. While a counter is above zero, Invalidate does nothing (lockUpdate) or
		/// EN_SELCHANGE is not sent (lockSelNotify).
		/// </summary>
		int lockUpdate, lockSelNotify;
		Color bgColor = Color.White, fgColor = Color.Black, borderColor = Color.Empty, topmostBorderColor = Color.Empty;
		/// <summary>
		/// Each entry is a full copy of the document taken before a change, tagged with the kind of
		/// action. Record keeps at most 100 undo entries.
		/// </summary>
		readonly List<KeyValuePair<UndoNameId, RichTextDocument>> undo = new List<KeyValuePair<UndoNameId, RichTextDocument>>();
		readonly List<KeyValuePair<UndoNameId, RichTextDocument>> redo = new List<KeyValuePair<UndoNameId, RichTextDocument>>();
		bool typingOpen;
		/// <summary>
		/// Cached layout. It is rebuilt when null, or when the pixels-per-point value it was built
		/// with, held in layoutPx, differs from the current one.
		/// </summary>
		RichTextLayout layout;
		float layoutPx;

		/// <summary>
		/// The default border inset is 3 pixels.
		/// </summary>
		public CTxtWinHost() : this(3) { }
		public CTxtWinHost(int nHostBorder) { border = nHostBorder; }

		public long CreationOrder { get; set; }
		public uint BorderHitTolerance { get; set; }

		#region set-up, factory, notifications
		internal bool Init(IntPtr hwnd, ref CreateParams cs, object pcf, bool bRegisterDragDrop)
		{
			this.hwnd = hwnd;
			// The caption becomes the initial text, in the document's default format.
			if (!string.IsNullOrEmpty(cs.Caption)) doc.Insert(0, cs.Caption, doc.DefaultFormat);
			return true;
		}

		internal virtual void InitialUpdate(bool bMakeAutoResizable)
		{
			// The factory is the installer. Its default font settings become the document's
			// default format and are forced onto all existing text, which replaces whatever format
			// the caption had. An alignment of 0 or less keeps the default's own alignment.
			IMyRichEditFactory f = GetFactory();
			if (f != null)
			{
				var d = RichCharFormat.Default(f.DefaultTextFont, f.DefaultFontSizeTwips);
				d.Bold = f.DefaultFontMakeBold; d.Italic = f.DefaultFontMakeItalic;
				d.Underline = f.DefaultFontMakeUnderline; d.Strike = f.DefaultFontMakeStrikeout;
				if (f.DefaultAlignment > 0) d.Align = f.DefaultAlignment;
				doc.DefaultFormat = d;
				doc.Apply(0, doc.Length, x => d);
			}
			autoResize = bMakeAutoResizable;
			// Changed(false) drops the layout and resizes an auto-sized box without marking the
			// text modified.
			Changed(false);
		}

		internal void SetHostInstaller(CHostInstaller inst) { installer = inst; }
		internal void SetNotifyCall(TxNotifyCallback cb) { notify = cb; }
		public IMyRichEditFactory GetFactory() { return installer; }
		public IMyRichBaseFactory GetBaseFactory() { return installer; }
		public Control GetHookedControl() { return installer != null ? installer.GetHookedControl() : Control.FromHandle(hwnd); }
		public IMyRichEditCtrl GetTextServices() { return this; }

		void Notify(int code)
		{
			// Nothing is sent when there is no callback, no installer, or an installer whose Count
			// is zero.
			if (notify != null && installer != null && installer.Count > 0) notify(installer, this, code, null);
		}

		/// <summary>After a change of the text or its formats: new layout, resize request, redraw.</summary>
		void Changed(bool modify)
		{
			// With the layout dropped, the next Layout access rebuilds it from the current text.
			layout = null;
			if (modify) modified = true;
			if (autoResize) { SizeToText(); Notify(RichEd.EN_REQUESTRESIZE); }
			Invalidate();
		}

		public void Dispose()
		{
			// Ending editing here lets the installer's listeners hear the focus loss.
			if (installer != null && focus) EndEditing();
			notify = null;
			GC.SuppressFinalize(this);
		}
		#endregion

		#region layout and painting
		float PxPerPoint
		{
			get
			{
				// Example: zoom 3/2 at 96 DPI gives 1.5 × 96 / 72 = 2 pixels per point. A zoom
				// with either part at 0 counts as 1.
				double z = zoomNum != 0 && zoomDen != 0 ? (double)zoomNum / zoomDen : 1.0;
				return (float)(z * xPerInch / 72.0);
			}
		}

		int Inset { get { return Math.Max(0, border); } }

		RichTextLayout Layout
		{
			get
			{
				// Auto-sized boxes and boxes without word wrap get a wrap width of 0. Otherwise
				// the wrap width is the client width, at least 1. Example: a 100-pixel box with
				// border 3 wraps at 94.
				float wrap = autoResize || !wordWrap ? 0 : Math.Max(1, rc.Width() - 2 * Inset);
				// The wrap width is fixed when the layout is built, so a new width takes effect
				// only after layout is cleared, as SetGCClientRect does on a size change.
				if (layout == null || layoutPx != PxPerPoint) { layoutPx = PxPerPoint; layout = new RichTextLayout(doc, wrap, layoutPx); }
				return layout;
			}
		}

		void SizeToText()
		{
			// Clearing first makes Layout rebuild from the current text and zoom before measuring.
			layout = null;
			SizeF e = Layout.Extent;
			// Example: an extent of 40.2 × 15.6 with border 3 gives a 47 × 22 box. Only the size
			// changes; left and top stay.
			rc.Size = new Size((int)Math.Ceiling(e.Width) + 2 * Inset, (int)Math.Ceiling(e.Height) + 2 * Inset);
		}

		/// <summary>
		/// An auto-sized box whose layout is gone, or stale for the zoom, is resized before
		/// returning. The caller gets a copy, so changing it does not move the box.
		/// </summary>
		public RECT_GC GetGCRect() { if (autoResize && (layout == null || layoutPx != PxPerPoint)) SizeToText(); return new RECT_GC(rc); }
		public RECT_GC GetTxClientRect() { RECT_GC r = GetGCRect(); return new RECT_GC(r.left + Inset, r.top + Inset, r.right - Inset, r.bottom - Inset); }

		/// <summary>Places the box (device pixels). An auto-sized box keeps the size of its text.</summary>
		public void SetGCClientRect(RECT_GC r, bool bUpdateExtent)
		{
			if (r == null) return;
			// Only a change of size discards the layout. A move keeps it, because the box position
			// is added at draw time.
			bool sizeChanged = r.Width() != rc.Width() || r.Height() != rc.Height();
			rc = new RECT_GC(r);
			if (sizeChanged) layout = null;
			// An auto-sized box takes the new position but goes back to its text size.
			if (autoResize) SizeToText();
			Invalidate();
		}

		/// <summary>Natural size of the text in device pixels (TxGetNaturalSize).</summary>
		public Size GetExtent()
		{
			SizeF e = Layout.Extent;
			return new Size((int)Math.Ceiling(e.Width), (int)Math.Ceiling(e.Height));
		}

		public void RequestResize() { SizeToText(); Notify(RichEd.EN_REQUESTRESIZE); }

		/// <summary>
		/// Paints with the default border colour, a 1-pixel pen and no gap.
		/// </summary>
		public void OnPaintReq(Graphics g, RECT_GC pUpdateRect) { Paint(g, pUpdateRect, borderColor, 1, 0); }
		public void OnPaintReq(Graphics g, RECT_GC pUpdateRect, Color borderColor, int PenWidth, int BorderGap) { Paint(g, pUpdateRect, borderColor, PenWidth, BorderGap); }
		public void OnPaintReqBorderColorEmpty(Graphics g, RECT_GC pUpdateRect) { Paint(g, pUpdateRect, Color.Empty, 0, 0); }

		public void OnPaintBorderReq(Graphics g, Color borderColor, int PenWidth, int BorderGap)
		{
			// An empty or transparent colour draws no border.
			if (borderColor.IsEmpty || borderColor == Color.Transparent) return;
			// The transform is reset so the border is drawn in device pixels, like rc, and is
			// restored afterwards.
			var m = g.Transform;
			g.ResetTransform();
			using (var p = new Pen(borderColor, Math.Max(1, PenWidth)))
				g.DrawRectangle(p, rc.left - BorderGap, rc.top - BorderGap, rc.Width() + 2 * BorderGap - 1, rc.Height() + 2 * BorderGap - 1);
			g.Transform = m;
		}

		/// <summary>Draws the box in device pixels (the Graphics' transform is set aside while drawing).</summary>
		void Paint(Graphics g, RECT_GC clip, Color borderColor, int penWidth, int gap)
		{
			// Brings an auto-sized box's size up to date before the background is filled.
			if (autoResize) GetGCRect();
			var m = g.Transform;
			var oldClip = g.Clip;
			g.ResetTransform();
			try
			{
				// The update rectangle is intersected with the clip the caller set. The caller's
				// clip and transform come back in finally.
				if (clip != null) g.SetClip(clip.ToRectangle(), System.Drawing.Drawing2D.CombineMode.Intersect);
				if (!transparent)
					using (var b = new SolidBrush(is_now_auto_back_color ? bgColor : desired_back_color)) g.FillRectangle(b, rc.ToRectangle());
				// The selection shows only while the box has focus or noHideSel is set. Otherwise
				// 0,0 passes Draw an empty selection.
				bool showSel = focus || noHideSel;
				int s, e;
				GetSel(out s, out e);
				Layout.Draw(g, doc, rc.left + Inset, rc.top + Inset, fgColor, showSel ? s : 0, showSel ? e : 0, false);
				// The caret is shown only for an empty selection in an editable box that is in
				// place active and has focus.
				if (focus && inPlaceActive && !readOnly && s == e) ShowCaret();
			}
			finally
			{
				g.Transform = m;
				g.Clip = oldClip;
			}
			// The border is drawn after the caller's state is restored. OnPaintBorderReq resets
			// the transform itself.
			OnPaintBorderReq(g, borderColor, penWidth, gap);
		}

		/// <summary>The caret is the window's own, as the Windows system caret, and no part of a render (bitmap,
		/// metafile, print): it is drawn on the hooked window itself once the paint in progress is done.</summary>
		void ShowCaret()
		{
			Control c = GetHookedControl();
			if (c == null || c.IsDisposed || !c.IsHandleCreated) return;
			RichTextLayout l = Layout;
			// active is clamped so that an index past the end of shorter text still finds a line.
			int k = Math.Min(active, doc.Length);
			RichTextLayout.Line line = l.Lines[l.LineOf[k]];
			// Caret position in device pixels: the box origin, plus the inset, plus the line's
			// left offset and the character's x within the line.
			float x = rc.left + Inset + line.Left + l.X[k], y = rc.top + Inset + line.Y, h = line.Height;
			Color col = fgColor;
			// BeginInvoke defers the drawing until the current message, the paint, is done. The
			// position and colour are captured now. The line is skipped if focus was lost or the
			// control was disposed in the meantime.
			c.BeginInvoke((Action)(() =>
			{
				if (!focus || c.IsDisposed) return;
				using (Graphics wg = c.CreateGraphics()) using (var p = new Pen(col)) wg.DrawLine(p, x, y, x, y + h);
			}));
		}

		public void Invalidate() { Invalidate(true); }

		public void Invalidate(bool bErase)
		{
			// Under LockUpdate nothing is invalidated; OnWhole invalidates once after unlocking.
			if (IsLockedUpdate()) return;
			Control c = GetHookedControl();
			if (c != null && !c.IsDisposed)
			{
				Rectangle r = rc.ToRectangle();
				// The area is inflated by 8 pixels so that a border drawn up to that far outside
				// rc is repainted too.
				r.Inflate(8, 8);
				c.Invalidate(r);
			}
		}

		public static RECT_GC ToRectGC(Win32.RECT_API r) { return new RECT_GC(r.left, r.top, r.right, r.bottom); }
		#endregion

		#region hit test, focus, cursor
		public HitType HitTest(int x, int y) { return HitTest(new Win32.POINTAPI(x, y)); }

		public HitType HitTest(Win32.POINTAPI pt)
		{
			// Example: a box with left 10 and tolerance 2 gives HIT_NONE for x below 7, HIT_BORDER
			// for x 7 to 11, and HIT_INSIDE from 12. The outer ring is one pixel wider than the
			// tolerance.
			int tol = (int)BorderHitTolerance;
			Rectangle r = rc.ToRectangle();
			Rectangle outer = Rectangle.Inflate(r, tol + 1, tol + 1);
			if (!outer.Contains(pt.x, pt.y)) return HitType.HIT_NONE;
			Rectangle inner = Rectangle.Inflate(r, -tol, -tol);
			return inner.Contains(pt.x, pt.y) ? HitType.HIT_INSIDE : HitType.HIT_BORDER;
		}

		public bool GetFocusFlag() { return focus; }
		public void SetFocusFlag(bool f)
		{
			// Setting the same value does nothing, so the installer's focus event fires only on a
			// real change.
			if (f == focus) return;
			focus = f;
			if (installer != null) installer.RaiseChangeFocusEvent(this);
			Invalidate();
		}
		/// <summary>
		/// Clears the focus without raising the installer's focus event.
		/// </summary>
		internal void InternalCleanFocusFlag() { focus = false; Invalidate(); }
		public bool IsInPlaceActive() { return inPlaceActive; }
		/// <summary>
		/// The box is top-most when it is the installer's active host.
		/// </summary>
		public bool IsTopMostHost() { return installer != null && installer.GetActiveHst() == this; }

		public void SetFocus() { DoSetFocus(); }

		/// <summary>Makes this box the one being edited: in-place active, keyboard focus on the hooked window.
		/// A window off screen (the hidden one of a headless render) or one that does not take the focus
		/// starts no editing, as the installer ends editing whenever its window loses the focus.</summary>
		public void DoSetFocus()
		{
			Control c = GetHookedControl();
			// Focus is requested only for a window that lacks it, can take it, and is shown
			// together with its top-level window.
			if (c != null && !c.ContainsFocus && c.CanFocus && OnScreen(c)) c.Focus();
			// If the window did not get the focus, the box is not made in-place active and its
			// flags stay as they were.
			if (c != null && !(c.ContainsFocus && OnScreen(c))) return;   // ContainsFocus: the hook consumes WM_SETFOCUS, which Mono's Focused waits for
			inPlaceActive = true;
			SetFocusFlag(true);
		}

		/// <summary>
		/// Both the control and its top-level form must be visible. A control with no top-level
		/// window counts as off screen.
		/// </summary>
		static bool OnScreen(Control c) { Control top = c.TopLevelControl; return c.Visible && top != null && top.Visible; }

		/// <summary>The hooked window got the keyboard focus: a box still in place active (being edited) takes it back; an ended edit stays ended.</summary>
		internal void FocusHandler() { if (inPlaceActive) DoSetFocus(); }

		/// <summary>
		/// Deactivation also ends a mouse drag and closes the typing run, so the next keystroke
		/// starts a new undo entry.
		/// </summary>
		public void OnTxInPlaceDeactivate() { inPlaceActive = false; mouseSelecting = false; typingOpen = false; Invalidate(); }

		void EndEditing() { OnTxInPlaceDeactivate(); SetFocusFlag(false); }

		/// <summary>Leaves editing: caret and selection go, the installer's listeners hear the focus loss.</summary>
		public void StopEditingMode() { EndEditing(); }

		/// <summary>
		/// Closes the typing run, so the next typed character records a new undo snapshot.
		/// </summary>
		internal void SetAllSyncFlags() { typingOpen = false; }

		internal bool DoSetCursor(object prc, Win32.POINTAPI pt)
		{
			// Only the text area sets the cursor. For the border or outside, the method returns
			// false.
			if (HitTest(pt) != HitType.HIT_INSIDE) return false;
			Control c = GetHookedControl();
			// The installer's cursor is used when it has one, the I-beam otherwise.
			Cursor cur = installer != null && installer.CursorForTextBox != null ? installer.CursorForTextBox : Cursors.IBeam;
			if (c != null) c.Cursor = cur;
			return true;
		}
		#endregion

		#region messages (keyboard and mouse while editing)
		const int WM_KEYDOWN = 0x100, WM_CHAR = 0x102, WM_MOUSEMOVE = 0x200, WM_LBUTTONDOWN = 0x201, WM_LBUTTONUP = 0x202, WM_LBUTTONDBLCLK = 0x203, WM_SETCURSOR = 0x20;

		public void TxWindowProc(ref Message m)
		{
			bool handled = true;
			// LParam holds x in the low word and y in the high word. The short casts keep
			// coordinates negative when they lie left of or above the window.
			int lp = (int)(long)m.LParam;
			short x = (short)(lp & 0xFFFF), y = (short)((lp >> 16) & 0xFFFF);
			switch (m.Msg)
			{
				case WM_LBUTTONDOWN:
					// A click outside the box and its tolerance is passed on. A click on the
					// border still places the caret.
					if (HitTest(x, y) == HitType.HIT_NONE) { handled = false; break; }
					// Layout coordinates start at the text origin, so the box position and the
					// inset are subtracted.
					int p = Layout.HitTest(x - rc.left - Inset, y - rc.top - Inset);
					// Shift extends the selection from the anchor; a plain click collapses it to
					// the clicked position.
					if ((Control.ModifierKeys & Keys.Shift) != 0) SetSelKeepAnchor(p); else SetSel(p, p);
					mouseSelecting = true;
					break;
				case WM_MOUSEMOVE:
					// Dragging continues only while the left button is down. A move without the
					// button ends the drag and is passed on.
					if (mouseSelecting && (Control.MouseButtons & MouseButtons.Left) != 0)
						SetSelKeepAnchor(Layout.HitTest(x - rc.left - Inset, y - rc.top - Inset));
					else { mouseSelecting = false; handled = false; }
					break;
				case WM_LBUTTONUP: mouseSelecting = false; break;
				case WM_LBUTTONDBLCLK: SelectWord(); break;
				case WM_SETCURSOR: handled = false; break;
				case WM_KEYDOWN: handled = KeyDown((Keys)(int)(long)m.WParam); break;
				case WM_CHAR: handled = KeyChar((char)(int)(long)m.WParam); break;
				default: handled = false; break;
			}
			// Result 0 marks the message as consumed, and S_MSG_KEY_IGNORED marks it as not
			// handled.
			m.Result = handled ? IntPtr.Zero : (IntPtr)(int)RichEd.S_MSG_KEY_IGNORED;
		}

		/// <summary>
		/// The selection runs from the unchanged anchor to pos, in either order.
		/// </summary>
		void SetSelKeepAnchor(int pos) { int a = anchor; SetSel(a, pos); }

		void SelectWord()
		{
			// Expands from the caret over letters and digits in both directions. Example: in "ab
			// cd1 e" with the caret at 4, s falls to 3 and e rises to 6, selecting "cd1". A caret
			// with no letter or digit on either side gives an empty selection at the caret.
			string t = doc.Text.ToString();
			int s = Math.Min(active, t.Length), e = s;
			while (s > 0 && char.IsLetterOrDigit(t[s - 1])) s--;
			while (e < t.Length && char.IsLetterOrDigit(t[e])) e++;
			SetSel(s, e);
		}

		bool KeyDown(Keys key)
		{
			bool shift = (Control.ModifierKeys & Keys.Shift) != 0, ctrl = (Control.ModifierKeys & Keys.Control) != 0;
			if (installer != null)
			{
				// A registered hot key takes priority over editing keys and is reported to the
				// installer instead.
				CHotKeyInfo hk = installer.FindHotkeyRegistered(key, shift, ctrl);
				if (hk != null) { installer.RaiseHotKeyEvent(this, hk); return true; }
			}
			// Movement starts from active, the moving end of the selection.
			int pos = active, n = doc.Length;
			string t = doc.Text.ToString();
			switch (key)
			{
				case Keys.Left: pos = Math.Max(0, pos - 1); break;
				case Keys.Right: pos = Math.Min(n, pos + 1); break;
				// Home moves to just after the previous newline, and Ctrl+Home to 0. End moves to
				// the next newline or the end of the text, and Ctrl+End to the end.
				case Keys.Home: while (pos > 0 && t[pos - 1] != '\n') pos--; if (ctrl) pos = 0; break;
				case Keys.End: while (pos < n && t[pos] != '\n') pos++; if (ctrl) pos = n; break;
				case Keys.Up: pos = Layout.LineMove(pos, -1); break;
				case Keys.Down: pos = Layout.LineMove(pos, 1); break;
				case Keys.Delete:
					if (readOnly) return true;
					int s, e; GetSel(out s, out e);
					// With no selection, Delete removes the character after the caret. At the end
					// of the text, it does nothing.
					if (s == e && s < n) e = s + 1;
					if (e > s) { Record(UndoNameId.UID_DELETE); doc.Delete(s, e); SetSel(s, s); Changed(true); }
					return true;
				case Keys.Insert:
					// Ctrl+Insert copies and Shift+Insert pastes. Plain Insert is not handled.
					if (ctrl) Copy(); else if (shift) Paste(); else return false;
					return true;
				default: return false;
			}
			// Without Shift, the moving keys collapse the selection to pos; with Shift they extend
			// it from the anchor.
			if (shift) SetSelKeepAnchor(pos); else SetSel(pos, pos);
			return true;
		}

		bool KeyChar(char ch)
		{
			switch (ch)
			{
				// Ctrl+letter combinations arrive through WM_CHAR as control characters. SetSel(0,
				// -1) selects the whole text.
				case (char)1: SetSel(0, -1); return true;        // Ctrl+A
				case (char)3: Copy(); return true;                // Ctrl+C
				case (char)22: Paste(); return true;              // Ctrl+V
				case (char)24: Cut(); return true;                // Ctrl+X
				case (char)26: Undo(); return true;               // Ctrl+Z
				case (char)25: Redo(); return true;               // Ctrl+Y
				case '\b':
					if (readOnly) return true;
					int s, e; GetSel(out s, out e);
					// With no selection, Backspace removes the character before the caret. At
					// position 0, it does nothing.
					if (s == e && s > 0) s--;
					if (e > s) { Record(UndoNameId.UID_DELETE); doc.Delete(s, e); SetSel(s, s); Changed(true); }
					return true;
			}
			// Enter is stored as \n, the document's line separator. Tab and printable characters
			// are typed, and other control characters are passed on.
			if (ch == '\r' || ch == '\t' || ch >= ' ') { PutCharacter(ch == '\r' ? '\n' : ch); return true; }
			return false;
		}
		#endregion

		#region text and selection
		public uint GetTextLength() { return (uint)doc.Length; }
		public uint GetLimitText() { return limit; }
		/// <summary>
		/// 0 is taken as 32767.
		/// </summary>
		public void SetLimitText(uint nVal) { limit = nVal == 0 ? 32767 : nVal; }
		public uint GetEventMask() { return eventMask; }
		public uint SetEventMask(uint dwEventMask) { uint old = eventMask; eventMask = dwEventMask; return old; }

		public void GetSel(out int nStartChar, out int nEndChar)
		{
			nStartChar = Math.Min(anchor, active);
			nEndChar = Math.Max(anchor, active);
		}

		/// <summary>Selects [start, end); an end of -1 means the end of the text, a start of -1 removes the selection.</summary>
		public void SetSel(int nStartChar, int nEndChar)
		{
			int n = doc.Length;
			// A negative start collapses the selection to the end of the text. An end that is
			// negative or too large becomes the end. Example: with length 10, SetSel(3, -1)
			// selects 3 to 10, and SetSel(-1, 5) puts the caret at 10.
			if (nStartChar < 0) nStartChar = nEndChar = n;
			if (nEndChar < 0 || nEndChar > n) nEndChar = n;
			// Start is clamped to the length but not ordered against end; GetSel sorts the two.
			nStartChar = Math.Min(nStartChar, n);
			bool same = anchor == nStartChar && active == nEndChar;
			anchor = nStartChar; active = nEndChar;
			// Moving the selection drops the pending caret format and closes the typing run.
			if (!same) { caretFmtSet = false; typingOpen = false; }
			if (!same || caretFmtSet == false) Invalidate();
			// EN_SELCHANGE is sent only on a real move and not while locked, which OnWhole does.
			if (!same && !IsLockedSelChangeNotify()) Notify(RichEd.EN_SELCHANGE);
		}

		public int GetSelLength() { int s, e; GetSel(out s, out e); return e - s; }

		RichCharFormat CaretFormat()
		{
			// A pending format, set by a formatting call while nothing was selected, takes
			// priority.
			if (caretFmtSet) return caretFmt;
			int s, e; GetSel(out s, out e);
			if (doc.Length == 0) return doc.DefaultFormat;
			// The caret otherwise takes the format of the character before it, or of the first
			// character at position 0. Right after a newline it takes the next character's format,
			// so the start of a line follows that line's text.
			RichCharFormat f = doc.FormatAt(s > 0 ? s - 1 : 0);
			if (s > 0 && doc.Text[s - 1] == '\n' && s < doc.Length) f = doc.FormatAt(s);
			return f;
		}

		/// <summary>Formats of the selection, or the caret's format when nothing is selected.</summary>
		IEnumerable<RichCharFormat> SelFormats()
		{
			int s, e; GetSel(out s, out e);
			// An empty selection yields exactly one format, the caret's. A non-empty one yields
			// one format per selected character.
			if (s == e) { yield return CaretFormat(); yield break; }
			for (int i = s; i < e; i++) yield return doc.Formats[i];
		}

		/// <summary>Changes the selection's characters, or the caret's format when nothing is selected.</summary>
		void ApplySel(Func<RichCharFormat, RichCharFormat> change)
		{
			int s, e; GetSel(out s, out e);
			// With nothing selected, the change goes to the pending caret format and no undo entry
			// is made. The next typed character uses it.
			if (s == e) { caretFmt = change(CaretFormat()); caretFmtSet = true; return; }
			Record(UndoNameId.UID_UNKNOWN);
			doc.Apply(s, e, change);
			Changed(true);
		}

		public void PutCharacter(char ch)
		{
			if (readOnly) return;
			int s, e; GetSel(out s, out e);
			// The length after replacing the selection must stay below limit. With limit 5 and 5
			// characters, typing stops; with 2 of them selected, it goes on.
			if (doc.Length - (e - s) >= limit) return;
			RichCharFormat f = CaretFormat();
			var host = this as CTxtWinHostF;
			// In formula mode, CTxtWinHostF types digits as subscript (Script -1) and other
			// characters on the base line.
			if (host != null && host.IsFormulaMode()) f.Script = char.IsDigit(ch) ? -1 : 0;
			// One snapshot covers a whole run of typed characters. A new entry is made when no run
			// is open or when the typing replaces a selection.
			if (!typingOpen || e > s) Record(UndoNameId.UID_TYPING);
			doc.Delete(s, e);
			doc.Insert(s, ch.ToString(), f);
			// SetSel clears the caret format and the typing run, so both are set again afterwards
			// to let the next character continue the run in the same format.
			SetSel(s + 1, s + 1);
			caretFmt = f; caretFmtSet = true;
			typingOpen = true;
			Changed(true);
		}

		public void Clear() { Delete(); }

		public void Delete()
		{
			if (readOnly) return;
			int s, e; GetSel(out s, out e);
			if (e <= s) return;
			Record(UndoNameId.UID_DELETE);
			doc.Delete(s, e);
			SetSel(s, s);
			Changed(true);
		}

		public void Copy()
		{
			int s, e; GetSel(out s, out e);
			if (e <= s) return;
			try
			{
				var data = new DataObject();
				data.SetData(DataFormats.Rtf, doc.ToRtf(s, e));
				// Plain text goes out with CR LF line ends, while the document stores \n. RTF is
				// placed alongside it.
				data.SetData(DataFormats.UnicodeText, doc.Text.ToString(s, e - s).Replace("\n", "\r\n"));
				// true keeps the data on the clipboard after the application exits. Clipboard
				// errors are swallowed.
				Clipboard.SetDataObject(data, true);
			}
			catch (Exception) { }
		}

		/// <summary>
		/// Copies first, then deletes under a UID_CUT entry. A read-only box neither copies nor
		/// deletes.
		/// </summary>
		public void Cut() { if (readOnly) return; Copy(); if (GetSelLength() > 0) { Record(UndoNameId.UID_CUT); int s, e; GetSel(out s, out e); doc.Delete(s, e); SetSel(s, s); Changed(true); } }

		public void Paste()
		{
			if (readOnly) return;
			RichTextDocument d = null;
			try
			{
				IDataObject data = Clipboard.GetDataObject();
				if (data == null) return;
				// RTF is preferred over plain text, and the caret format is passed as the base
				// format for the pasted text.
				if (data.GetDataPresent(DataFormats.Rtf)) d = RichTextDocument.FromRtf(data.GetData(DataFormats.Rtf) as string, CaretFormat());
				else if (data.GetDataPresent(DataFormats.UnicodeText))
				{
					d = new RichTextDocument();
					d.Insert(0, data.GetData(DataFormats.UnicodeText) as string ?? string.Empty, CaretFormat());
				}
			}
			catch (Exception) { return; }
			if (d == null || d.Length == 0) return;
			int s, e; GetSel(out s, out e);
			Record(UndoNameId.UID_PASTE);
			doc.Delete(s, e);
			doc.Insert(s, d);
			// The caret ends right after the pasted text.
			SetSel(s + d.Length, s + d.Length);
			Changed(true);
		}
		#endregion

		#region character and paragraph formats
		/// <summary>
		/// Maps a format to CFE_ bits. Empty colours count as the auto colours.
		/// </summary>
		static uint Effects(RichCharFormat f)
		{
			uint e = 0;
			if (f.Bold) e |= RichEd.CFE_BOLD;
			if (f.Italic) e |= RichEd.CFE_ITALIC;
			if (f.Underline) e |= RichEd.CFE_UNDERLINE;
			if (f.Strike) e |= RichEd.CFE_STRIKEOUT;
			if (f.Script < 0) e |= RichEd.CFE_SUBSCRIPT;
			if (f.Script > 0) e |= RichEd.CFE_SUPERSCRIPT;
			if (f.Color.IsEmpty) e |= RichEd.CFE_AUTOCOLOR;
			if (f.BackColor.IsEmpty) e |= RichEd.CFE_AUTOBACKCOLOR;
			return e;
		}

		/// <summary>
		/// Only properties whose bit is in the mask change. Under CFM_SUBSCRIPT, subscript wins
		/// over superscript when both effect bits are set.
		/// </summary>
		static RichCharFormat WithEffects(RichCharFormat f, uint mask, uint eff)
		{
			if ((mask & RichEd.CFM_BOLD) != 0) f.Bold = (eff & RichEd.CFE_BOLD) != 0;
			if ((mask & RichEd.CFM_ITALIC) != 0) f.Italic = (eff & RichEd.CFE_ITALIC) != 0;
			if ((mask & RichEd.CFM_UNDERLINE) != 0) f.Underline = (eff & RichEd.CFE_UNDERLINE) != 0;
			if ((mask & RichEd.CFM_STRIKEOUT) != 0) f.Strike = (eff & RichEd.CFE_STRIKEOUT) != 0;
			if ((mask & RichEd.CFM_SUBSCRIPT) != 0)
				f.Script = (eff & RichEd.CFE_SUBSCRIPT) != 0 ? -1 : (eff & RichEd.CFE_SUPERSCRIPT) != 0 ? 1 : 0;
			return f;
		}

		/// <summary>Checked when every character of the selection has the effect bits of dwEffect under dwMask, Unchecked when none, else Indeterminate.</summary>
		public CheckState GetUpdateCharEffect(uint dwMask, uint dwEffect)
		{
			// Each format's bits under the mask are compared with the wanted bits as a whole.
			// Example: with mask bold|italic and only bold wanted, a bold italic character does
			// not match. With nothing selected, the caret format alone decides between Checked and
			// Unchecked.
			uint want = dwEffect & dwMask;
			bool all = true, none = true;
			foreach (RichCharFormat f in SelFormats())
			{
				uint e = Effects(f) & dwMask;
				if (e == want) none = false; else all = false;
			}
			return all ? CheckState.Checked : none ? CheckState.Unchecked : CheckState.Indeterminate;
		}

		public CheckState GetUpdateCharSuperSubEffect(uint dwMask, uint dwEffect) { return GetUpdateCharEffect(dwMask, dwEffect); }

		/// <summary>Toggles the effect: off when the whole selection has it, on otherwise.</summary>
		public void SetCharEffect(uint dwMask, uint dwEffect)
		{
			// The effect is cleared when every selected character already has it, and set
			// otherwise.
			bool on = GetUpdateCharEffect(dwMask, dwEffect) != CheckState.Checked;
			ApplySel(f => WithEffects(f, dwMask, on ? dwEffect : 0));
		}

		public void SetCharSuperSubEffect(uint dwMask, uint dwEffect) { SetCharEffect(dwMask, dwEffect); }

		/// <summary>
		/// Only effects named in both dwMask and dwEffect are cleared.
		/// </summary>
		public void CleanCharEffect(uint dwMask, uint dwEffect) { ApplySel(f => WithEffects(f, dwMask & dwEffect, 0)); }

		public void ApplyRegularText()
		{
			ApplySel(f => { f.Bold = f.Italic = f.Underline = f.Strike = false; f.Script = 0; return f; });
		}

		/// <summary>
		/// A height of 0 or less is ignored.
		/// </summary>
		public void SetTwipsHeight(int yHeight) { if (yHeight > 0) ApplySel(f => { f.Twips = yHeight; return f; }); }

		/// <summary>Height in twips of the selection's characters; 0 when they differ.</summary>
		public int GetTwipsHeight()
		{
			int h = -1;
			// -1 marks that no format has been seen yet.
			foreach (RichCharFormat f in SelFormats()) { if (h < 0) h = f.Twips; else if (h != f.Twips) return 0; }
			return Math.Max(h, 0);
		}

		public void SetAutoColorPick() { ApplySel(f => { f.Color = Color.Empty; return f; }); }
		public void SetColorPick(Color cr) { ApplySel(f => { f.Color = cr; return f; }); }
		public void SetAutoBackColorPick() { ApplySel(f => { f.BackColor = Color.Empty; return f; }); }
		public void SetBackColorPick(Color cr) { ApplySel(f => { f.BackColor = cr; return f; }); }

		/// <summary>
		/// Returns true with the shared value when every format gives an equal value, and false
		/// with the type's default at the first difference.
		/// </summary>
		bool Common<T>(Func<RichCharFormat, T> get, out T value)
		{
			value = default(T);
			bool first = true;
			foreach (RichCharFormat f in SelFormats())
			{
				T v = get(f);
				if (first) { value = v; first = false; }
				else if (!Equals(v, value)) { value = default(T); return false; }
			}
			return !first;
		}

		public bool IsAutoColorPick() { bool v; return Common(f => f.Color.IsEmpty, out v) && v; }
		/// <summary>
		/// The auto colour reads as the foreground colour.
		/// </summary>
		public bool GetColorPick(out Color cr) { return Common(f => f.Color.IsEmpty ? fgColor : f.Color, out cr); }
		public bool IsAutoBackColorPick() { bool v; return Common(f => f.BackColor.IsEmpty, out v) && v; }
		/// <summary>
		/// An auto back colour reports false.
		/// </summary>
		public bool GetBackColorPick(out Color cr) { return Common(f => f.BackColor, out cr) && !cr.IsEmpty; }
		public bool GetSelFaceName(out string strFaceName) { return Common(f => f.Face, out strFaceName); }
		public void SetSelFaceName(string strFaceName) { if (!string.IsNullOrEmpty(strFaceName)) ApplySel(f => { f.Face = strFaceName; return f; }); }
		public bool GetSelCharset(out byte bCharSet) { bCharSet = RichEd.DEFAULT_CHARSET; return true; }
		public void SetSelCharset(byte bCharSet) { }

		/// <summary>Sets the alignment of the paragraphs the selection touches.</summary>
		public void SetParaAlign(ushort wAlign)
		{
			int s, e; GetSel(out s, out e);
			// ParagraphRange widens s and e to whole paragraphs.
			doc.ParagraphRange(ref s, ref e);
			Record(UndoNameId.UID_UNKNOWN);
			doc.Apply(s, e, f => { f.Align = wAlign; return f; });
			// When the range reaches the end of the text, the default format takes the alignment
			// too, so an empty box or text typed at the end shows it.
			if (doc.Length == 0 || e >= doc.Length) { var d = doc.DefaultFormat; d.Align = wAlign; doc.DefaultFormat = d; }
			// The pending caret format gets the alignment as well, so the next typed character
			// keeps it.
			caretFmt.Align = wAlign;
			Changed(true);
		}

		public CheckState GetUpdateParaAlign(ushort wAlign)
		{
			int s, e; GetSel(out s, out e);
			doc.ParagraphRange(ref s, ref e);
			// An empty paragraph range is judged by the default format.
			if (e <= s) return doc.DefaultFormat.Align == wAlign ? CheckState.Checked : CheckState.Unchecked;
			bool all = true, none = true;
			for (int i = s; i < e; i++) { if (doc.Formats[i].Align == wAlign) none = false; else all = false; }
			return all ? CheckState.Checked : none ? CheckState.Unchecked : CheckState.Indeterminate;
		}

		public uint GetSelectionCharFormat(ref CHARFORMATW_GC cf)
		{
			if (cf == null) cf = new CHARFORMATW_GC();
			// Values come from the caret format or the first selected character. A property that
			// differs across the selection is removed from the mask.
			RichCharFormat f = CaretOrFirst();
			cf.dwMask = RichEd.CFM_ALL;
			foreach (uint bit in new[] { RichEd.CFM_BOLD, RichEd.CFM_ITALIC, RichEd.CFM_UNDERLINE, RichEd.CFM_STRIKEOUT })
				if (GetUpdateCharEffect(bit, bit) == CheckState.Indeterminate) cf.dwMask &= ~bit;
			string face; if (!GetSelFaceName(out face)) cf.dwMask &= ~RichEd.CFM_FACE;
			if (GetTwipsHeight() == 0) cf.dwMask &= ~RichEd.CFM_SIZE;
			cf.dwEffects = Effects(f);
			cf.yHeight = f.Twips;
			// yOffset is a third of the height, up for superscript and down for subscript.
			// Example: 240 twips in subscript gives -80.
			cf.yOffset = f.Script * f.Twips / 3;
			cf.crTextColor = f.Color.IsEmpty ? fgColor : f.Color;
			cf.bCharSet = RichEd.DEFAULT_CHARSET;
			cf.strFaceName = f.Face;
			return cf.dwMask;
		}

		public uint GetSelectionCharFormat2(ref CHARFORMAT2W_GC cf)
		{
			if (cf == null) cf = new CHARFORMAT2W_GC();
			// CHARFORMAT2W_GC derives from CHARFORMATW_GC, so the base fields are filled through
			// the same object.
			CHARFORMATW_GC b = cf;
			uint mask = GetSelectionCharFormat(ref b);
			RichCharFormat f = CaretOrFirst();
			cf.crBackColor = f.BackColor;
			// Bold reports weight 700, and anything else 400.
			cf.wWeight = (ushort)(f.Bold ? 700 : 400);
			// Back colour and weight are reported from the first character or the caret, and their
			// bits are added whatever the rest of the selection holds.
			cf.dwMask = mask | RichEd.CFM_BACKCOLOR | RichEd.CFM_WEIGHT;
			return cf.dwMask;
		}

		RichCharFormat CaretOrFirst() { foreach (RichCharFormat f in SelFormats()) return f; return doc.DefaultFormat; }

		RichCharFormat FromCharFormat(RichCharFormat f, CHARFORMATW_GC cf)
		{
			f = WithEffects(f, cf.dwMask, cf.dwEffects);
			// A size is taken only when positive, and a face name only when not empty.
			if ((cf.dwMask & RichEd.CFM_SIZE) != 0 && cf.yHeight > 0) f.Twips = cf.yHeight;
			if ((cf.dwMask & RichEd.CFM_FACE) != 0 && !string.IsNullOrEmpty(cf.strFaceName)) f.Face = cf.strFaceName;
			if ((cf.dwMask & RichEd.CFM_COLOR) != 0) f.Color = (cf.dwEffects & RichEd.CFE_AUTOCOLOR) != 0 ? Color.Empty : cf.crTextColor;
			// Any nonzero offset becomes superscript or subscript by its sign. The amount itself
			// is not kept.
			if ((cf.dwMask & RichEd.CFM_OFFSET) != 0) f.Script = Math.Sign(cf.yOffset);
			var cf2 = cf as CHARFORMAT2W_GC;
			if (cf2 != null && (cf.dwMask & RichEd.CFM_BACKCOLOR) != 0)
				f.BackColor = (cf.dwEffects & RichEd.CFE_AUTOBACKCOLOR) != 0 ? Color.Empty : cf2.crBackColor;
			return f;
		}

		public bool SetSelectionCharFormat(CHARFORMATW_GC cf) { if (cf == null) return false; ApplySel(f => FromCharFormat(f, cf)); return true; }
		public bool SetSelectionCharFormat2(CHARFORMAT2W_GC cf) { return SetSelectionCharFormat(cf); }

		public bool SetDefaultCharFormat(CHARFORMATW_GC cf)
		{
			if (cf == null) return false;
			doc.DefaultFormat = FromCharFormat(doc.DefaultFormat, cf);
			// With empty text the pending caret format is dropped, so the caret picks up the new
			// default.
			if (doc.Length == 0) caretFmtSet = false;
			Changed(false);
			return true;
		}
		public bool SetDefaultCharFormat2(CHARFORMAT2W_GC cf) { return SetDefaultCharFormat(cf); }

		public uint GetParaFormat(ref PARAFORMAT_GC pf)
		{
			if (pf == null) pf = new PARAFORMAT_GC();
			pf.dwMask = RichEd.PFM_ALIGNMENT;
			// Alignments 1 to 4 are tried in turn. The first one that every touched paragraph
			// shares is reported; if none is shared, the mask is 0.
			foreach (ushort a in new ushort[] { 1, 2, 3, 4 })
				if (GetUpdateParaAlign(a) == CheckState.Checked) { pf.wAlignment = a; return pf.dwMask; }
			pf.dwMask = 0;
			return 0;
		}

		public bool SetSelectionParaFormat(PARAFORMAT_GC pf)
		{
			if (pf == null) return false;
			if ((pf.dwMask & RichEd.PFM_ALIGNMENT) != 0) SetParaAlign(pf.wAlignment);
			return true;
		}
		#endregion

		#region whole-text helpers (Complete*)
		/// <summary>Runs f on the whole text and puts the selection back.</summary>
		void OnWhole(Action f, bool keepSelection = true)
		{
			int s, e; GetSel(out s, out e);
			// Selection notifications and repaints are locked while the whole text is temporarily
			// selected. Listeners see no selection change, and the window is invalidated once at
			// the end. The locks nest with any the caller holds.
			LockSelChangeNotify(); LockUpdate();
			SetSel(0, -1);
			f();
			if (keepSelection) SetSel(s, e); else SetSel(0, 0);
			UnlockSelChangeNotify(); UnlockUpdate();
			Invalidate();
		}

		/// <summary>
		/// The default format takes the face too, so text later typed into an empty box uses it.
		/// </summary>
		public void CompleteSetFontName(string font_name, bool keep_selection) { OnWhole(() => SetSelFaceName(font_name), keep_selection); var d = doc.DefaultFormat; d.Face = font_name; doc.DefaultFormat = d; }
		public void CompleteSetFontSizeTwips(int twips, bool keep_selection) { OnWhole(() => SetTwipsHeight(twips), keep_selection); var d = doc.DefaultFormat; d.Twips = twips; doc.DefaultFormat = d; }

		/// <summary>Scales every character's size by the factor.</summary>
		public void CompleteFontScale(double scale)
		{
			if (scale <= 0) return;
			// Example: 240 twips at scale 0.5 gives 120. Sizes never drop below 20 twips. No undo
			// entry is made.
			doc.Apply(0, doc.Length, f => { f.Twips = Math.Max(20, (int)Math.Round(f.Twips * scale)); return f; });
			var d = doc.DefaultFormat; d.Twips = Math.Max(20, (int)Math.Round(d.Twips * scale)); doc.DefaultFormat = d;
			caretFmtSet = false;
			Changed(true);
		}

		/// <summary>
		/// The whole-text getters select everything inside OnWhole, then read it with the
		/// selection-based getters.
		/// </summary>
		public int GetCompleteFontSizeTwips() { int h = 0; OnWhole(() => h = GetTwipsHeight()); return h; }
		public string GetCompleteFontName() { string n = null; OnWhole(() => GetSelFaceName(out n)); return n; }
		public bool GetCompleteColorPick(out Color c) { Color r = Color.Empty; bool ok = false; OnWhole(() => ok = Common(f => f.Color, out r)); c = r; return ok; }
		public bool GetCompleteBackColorPick(out Color c) { Color r = Color.Empty; bool ok = false; OnWhole(() => ok = Common(f => f.BackColor, out r)); c = r; return ok; }

		/// <summary>The alignment shared by all paragraphs (PFA_ value), 0 when they differ.</summary>
		public int GetCompleteParaAlign()
		{
			// Empty text reports the default format's alignment.
			if (doc.Length == 0) return doc.DefaultFormat.Align;
			int a = doc.Formats[0].Align;
			foreach (RichCharFormat f in doc.Formats) if (f.Align != a) return 0;
			return a;
		}
		#endregion

		#region undo
		void Record(UndoNameId id)
		{
			// Each entry is a full copy of the document. The oldest entry is dropped past 100, and
			// any new edit clears redo.
			var snap = doc.Copy(0, doc.Length);
			undo.Add(new KeyValuePair<UndoNameId, RichTextDocument>(id, snap));
			if (undo.Count > 100) undo.RemoveAt(0);
			redo.Clear();
			typingOpen = false;
		}

		bool Restore(List<KeyValuePair<UndoNameId, RichTextDocument>> from, List<KeyValuePair<UndoNameId, RichTextDocument>> to)
		{
			if (from.Count == 0 || readOnly) return false;
			var item = from[from.Count - 1];
			from.RemoveAt(from.Count - 1);
			// The current document goes to the opposite list under the same action id, so undo and
			// redo swap states back and forth.
			to.Add(new KeyValuePair<UndoNameId, RichTextDocument>(item.Key, doc.Copy(0, doc.Length)));
			var def = doc.DefaultFormat;
			doc.CopyFrom(item.Value);
			// The default format survives the restore; only text and character formats come from
			// the snapshot.
			doc.DefaultFormat = def;
			typingOpen = false;
			// The selection is clamped to the restored length.
			SetSel(Math.Min(anchor, doc.Length), Math.Min(active, doc.Length));
			Changed(true);
			return true;
		}

		public bool CanUndo() { return undo.Count > 0; }
		public bool CanRedo() { return redo.Count > 0; }
		public bool GetUndoActionType(out UndoNameId action) { action = undo.Count > 0 ? undo[undo.Count - 1].Key : UndoNameId.UID_UNKNOWN; return undo.Count > 0; }
		public bool GetRedoActionType(out UndoNameId action) { action = redo.Count > 0 ? redo[redo.Count - 1].Key : UndoNameId.UID_UNKNOWN; return redo.Count > 0; }
		public bool Undo() { return Restore(undo, redo); }
		public bool Redo() { return Restore(redo, undo); }
		public void EmptyUndoBuffer() { undo.Clear(); redo.Clear(); typingOpen = false; }
		public bool GetModify() { return modified; }
		public void SetModify(bool bModified) { modified = bModified; }
		#endregion

		#region flags, colours, zoom, locks
		public bool GetNoHideSel() { return noHideSel; }
		public void SetNoHideSel(bool bNoHideSel) { noHideSel = bNoHideSel; Invalidate(); }
		public bool GetReadOnly() { return readOnly; }
		public void SetReadOnly(bool fReadOnly) { readOnly = fReadOnly; }
		public bool GetWordWrap() { return wordWrap; }
		public void SetWordWrap(bool bWordWrap) { wordWrap = bWordWrap; Changed(false); }
		public bool GetAutoResizeFlag() { return autoResize; }
		public void SetAutoResizeFlag(bool bVal) { if (autoResize != bVal) { autoResize = bVal; Changed(false); } }
		public bool IsTransparent() { return transparent; }
		public void SetTransparent(bool bTransparent) { transparent = bTransparent; Invalidate(); }

		/// <summary>Colour of the box behind the text, and of text with the auto colour.</summary>
		public void SetBgColor(Color c) { desired_back_color = c; if (is_now_auto_back_color) bgColor = c; Invalidate(); }
		public void SetFgColor(Color c) { fgColor = c; Invalidate(); }
		protected void SetBgColor_Real(Color c) { bgColor = c; Invalidate(); }
		public Color GetBgColor() { return bgColor; }
		public Color GetBacgroungColor() { return is_now_auto_back_color ? desired_back_color : bgColor; }
		public Color GetDefaultBorderColor() { return borderColor; }
		public void SetDefaultBorderColor(Color c) { borderColor = c; }
		public Color GetDefaultTopmostBorderColor() { return topmostBorderColor; }
		public void SetDefaultTopmostBorderColor(Color c) { topmostBorderColor = c; }

		public bool GetCurrentZoom(out uint numerator, out uint denominator) { numerator = zoomNum; denominator = zoomDen; return true; }

		/// <summary>Zoom num/den (0/0: none); text sizes scale with it.</summary>
		public bool SetCurrentZoom(uint numerator, uint denominator)
		{
			// Either both parts are zero or both are nonzero, and each is capped by the
			// installer's maximum.
			if ((numerator == 0) != (denominator == 0)) return false;
			if (numerator > CHostInstaller.MAX_ZOOM_NUMERATOR || denominator > CHostInstaller.MAX_ZOOM_DENOMINATOR) return false;
			zoomNum = numerator; zoomDen = denominator;
			Changed(false);
			return true;
		}

		public int LockUpdate() { return ++lockUpdate; }
		public int UnlockUpdate() { if (lockUpdate > 0) lockUpdate--; return lockUpdate; }
		public bool IsLockedUpdate() { return lockUpdate > 0; }
		public int LockSelChangeNotify() { return ++lockSelNotify; }
		public int UnlockSelChangeNotify() { if (lockSelNotify > 0) lockSelNotify--; return lockSelNotify; }
		public bool IsLockedSelChangeNotify() { return lockSelNotify > 0; }
		#endregion

		#region streaming RTF and text
		static Encoding EncodingOf(bool unicode)
		{
			if (unicode) return Encoding.Unicode;
			// Falls back to the second code page when the first cannot be created.
			try { return Encoding.GetEncoding(1252); } catch { return Encoding.GetEncoding(28591); }
		}

		public long GetRtfContents(bool bSelection, bool bGetAsUnicode, out string strResult)
		{
			int s = 0, e = doc.Length;
			if (bSelection) GetSel(out s, out e);
			strResult = doc.ToRtf(s, e);
			// The returned length counts characters of the string, not bytes.
			return strResult.Length;
		}

		public long GetTextContents(bool bSelection, bool bGetAsUnicode, out string strResult)
		{
			int s = 0, e = doc.Length;
			if (bSelection) GetSel(out s, out e);
			// Line ends go out as CR LF.
			strResult = doc.Text.ToString(s, e - s).Replace("\n", "\r\n");
			return strResult.Length;
		}

		long Write(Stream to, string s, bool unicode)
		{
			if (to == null) throw new ArgumentException("Invalid argument System::IO::Stream^ writeTo");
			byte[] b = EncodingOf(unicode).GetBytes(s);
			to.Write(b, 0, b.Length);
			// Returns the number of bytes written.
			return b.Length;
		}

		static string Read(Stream from, bool unicode)
		{
			if (from == null) throw new ArgumentException("Invalid argument System::IO::Stream^ readFrom");
			// BOM detection is off, so the chosen encoding is used as given. The last argument
			// leaves the caller's stream open.
			using (var r = new StreamReader(from, EncodingOf(unicode), false, 4096, true)) return r.ReadToEnd();
		}

		public long GetRtfContents(bool bSelection, bool bGetAsUnicode, Stream writeTo) { string s; GetRtfContents(bSelection, bGetAsUnicode, out s); return Write(writeTo, s, bGetAsUnicode); }
		public long GetTextContents(bool bSelection, bool bGetAsUnicode, Stream writeTo) { string s; GetTextContents(bSelection, bGetAsUnicode, out s); return Write(writeTo, s, bGetAsUnicode); }

		/// <summary>Replaces the whole text with the RTF (plain text is taken as it is).</summary>
		public bool SetRtfContents(string strContents, bool bUnicode)
		{
			// The RTF is parsed with the current default format as its base. The old document goes
			// into the undo list before being replaced.
			RichTextDocument d = RichTextDocument.FromRtf(strContents ?? string.Empty, doc.DefaultFormat);
			Record(UndoNameId.UID_UNKNOWN);
			var def = doc.DefaultFormat;
			doc.CopyFrom(d);
			doc.DefaultFormat = def;
			// The caret returns to the start, and the pending caret format is dropped.
			anchor = active = 0; caretFmtSet = false;
			Changed(true);
			return true;
		}

		public bool SetTextContents(string strContents, bool bUnicode)
		{
			Record(UndoNameId.UID_UNKNOWN);
			// The new text takes the format of the first character, or the default format when the
			// box is empty.
			RichCharFormat f = doc.Length > 0 ? doc.Formats[0] : doc.DefaultFormat;
			doc.Clear();
			doc.Insert(0, strContents ?? string.Empty, f);
			anchor = active = 0; caretFmtSet = false;
			Changed(true);
			return true;
		}

		public bool SetRtfContents(Stream readFrom, bool bIsUnicode) { return SetRtfContents(Read(readFrom, bIsUnicode), bIsUnicode); }
		public bool SetTextContents(Stream readFrom, bool bIsUnicode) { return SetTextContents(Read(readFrom, bIsUnicode), bIsUnicode); }

		public long GetRtf(bool bSelection, bool bGetAsUnicode, Stream writeTo) { return GetRtfContents(bSelection, bGetAsUnicode, writeTo); }
		public long GetRtf(bool bSelection, bool bGetAsUnicode, out string strResult) { return GetRtfContents(bSelection, bGetAsUnicode, out strResult); }
		public long GetText(bool bSelection, bool bGetAsUnicode, Stream writeTo) { return GetTextContents(bSelection, bGetAsUnicode, writeTo); }
		public long GetText(bool bSelection, bool bGetAsUnicode, out string strResult) { return GetTextContents(bSelection, bGetAsUnicode, out strResult); }
		public bool SetRtf(Stream readFrom, bool bIsUnicode) { return SetRtfContents(readFrom, bIsUnicode); }
		public bool SetRtf(string strContents, bool bUnicode) { return SetRtfContents(strContents, bUnicode); }
		public bool SetText(Stream readFrom, bool bIsUnicode) { return SetTextContents(readFrom, bIsUnicode); }
		public bool SetText(string strContents, bool bUnicode) { return SetTextContents(strContents, bUnicode); }
		#endregion
	}
}
