/*
 * Keeps a set of windowless rich-edit text hosts on one subclassed window and routes that window's
 * messages, painting, hit tests and focus changes to them. All hosts sit in one list whose order
 * is the activation order: the last element is the active host, it is hit-tested first, and it is
 * painted last. CreateTextControl builds a host, hooks the window on first use and wires its
 * notification callback. HookWindowProc then hit-tests mouse clicks to change the active host,
 * forwards other messages to the focused active host, and decides whether the base window
 * procedure still sees each message. Hotkeys live in a separate sorted list, and a running
 * creation counter gives the wrap-around next/previous navigation.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Drawing;
using System.Runtime.CompilerServices;
using System.Windows.Forms;
using CALSARIX.Draw.Foundation.Interfaces;
using CALSARIX.Draw.ReflectionUtils;
using CALSARIX.Draw.TextServicesWrapper;
using CALSARIX.Draw.Utils.Win32Util;

#pragma warning disable 1591
namespace CALSARIX.Draw.Rendering.WindowLessRichEdit
{
	/// <summary>
	/// A single instance hooks one window through its base class and owns every host created on it;
	/// hosts are disposed when deleted, on WM_DESTROY and on unhook.
	/// </summary>
	[EditorBrowsable(EditorBrowsableState.Never)]
	public class CHostInstaller : CHwndMessageHook, IMyRichEditFactory
	{
		/// <summary>
		/// The zoom limits bound FindZoomApprox: the smallest accepted factor is 1/64 = 0.015625
		/// and the largest is 64.
		/// </summary>
		public const int MAX_ZOOM_NUMERATOR = 64;
		public const int MAX_ZOOM_DENOMINATOR = 64;
		public const double MAX_ZOOM_FACTOR = MAX_ZOOM_DENOMINATOR;
		public const double MIN_ZOOM_FACTOR = (1.0 / MAX_ZOOM_NUMERATOR);

		/// <summary>
		/// Back-to-front host order: index Count-1 is the active host. SetActiveControl moves a
		/// host to the end, and HitTest scans from the end so the front-most host wins.
		/// </summary>
		ArrayList m_pArrayControlInfo = new ArrayList();
		/// <summary>
		/// Kept sorted after every RegisterHotkey so BinarySearch can be used by the lookup and
		/// unregister methods; the order comes from CHotKeyInfo's own comparison.
		/// </summary>
		ArrayList m_pArrayHotkeyInfo = new ArrayList();

		/// <summary>
		/// Non-null means editing is suspended. SuspendEditingMode sets it; RestoreEditingMode,
		/// DeleteAll and deleting this host clear it.
		/// </summary>
		CTxtWinHost m_pLastActiveHst;

		/// <summary>
		/// When false, WM_PAINT is not drawn by CompletePaint and goes to the base procedure
		/// instead.
		/// </summary>
		bool m_bFlagProcessWM_Paint = true;

		/// <summary>
		/// Set on button down and cleared on button up in HookWindowProc; WM_MOUSEMOVE reads both
		/// flags.
		/// </summary>
		bool m_bLButtonDown;
		bool m_bRButtonDown;

		string m_strDefaultTextFont = sz_DEFAULTTEXTFONT;
		string m_strDefaultFont = sz_DEFAULTFONT;
		/// <summary>
		/// 200 twips is 10 points (20 twips per point).
		/// </summary>
		int m_nDefaultFontSizeTwips = 200;
		Color m_clrDefaultFontColorPick = Color.Empty;
		Color m_clrDefaultFontBackColorPick = Color.Empty;

		bool m_fDefaultFontBold;
		bool m_fDefaultFontItalic;
		bool m_fDefaultFontUnderline;
		bool m_fDefaultFontStrikeout;

		/// <summary>
		/// When false, clicks do not enter editing, SetFocus does nothing and RestoreEditingMode
		/// returns false.
		/// </summary>
		bool m_bAllowEditFlag = true;

		/// <summary>
		/// Incremented once per successful CreateHost, so each host gets a distinct, rising
		/// CreationOrder. GetNextCtrl and GetPrevCtrl use it because list order changes on every
		/// activation.
		/// </summary>
		long m_lGlobalCreationOrder;

		int m_defaultAlignment;

		Cursor m_inTxtBxCursor;

		Cursor m_outTxtBxCursor;

		/// <summary>
		/// Re-entrancy guard for SetCursorFor.
		/// </summary>
		bool m_bInsideSetCursorFor;

		/// <summary>
		/// Net count of LockFocusOnDelete calls; unlocking never takes it below zero. While
		/// positive, deleting the active host does not activate another one.
		/// </summary>
		int m_nLockFoc;

		/// <summary>
		/// Passed to GenerateNewHost; the base implementation ignores it.
		/// </summary>
		int m_nNewHostBorder = 3;

		public event SelectionChangedHandler SelectionChange;
		public event ScrollNotifyHandler ScrollNotify;
		public event ResizeRequestHandler ResizeRequest;
		/// <summary>
		/// Removes every ResizeRequest subscriber at once.
		/// </summary>
		public void ClearResizeRequest() { ResizeRequest = null; }
		public event ActiveHostChangeHandler ActiveHostChangeNotify;
		public event SetFocusHandler SetFocusEvent;
		public event KillFocusHandler KillFocusEvent;
		public event MouseDownEventHandler LMouseDownEvent;						
		public event MouseDownEventHandler RMouseDownEvent;
		public event HotKeyHandler HotKeyEvent;
		public event SysCmdPreProcessHandler SysCmdPreProcessEvent;
		public event SysCmdPostProcessHandler SysCmdPostProcessEvent;

		public CHostInstaller()
			: base()
		{ }

		public int Count
		{
			get
			{
				// Guards a null list so Count reads 0.
				if (this.m_pArrayControlInfo == null) {
					return 0;
				}
				return this.m_pArrayControlInfo.Count;
			}
		}

		public void CallOnSelectionChange(IMyRichEditCtrl sender)
		{
			if (this.SelectionChange != null) {
				this.SelectionChange(sender);
			}
		}

		/// <summary>
		/// Appends the new host to the list before calling Init, and removes and disposes it if
		/// Init fails; on failure pptec is null and the result is false. On success the host gets
		/// this installer and the next creation number, and SetActiveControl is called for it. If
		/// another host was active before, that host's focus flag is cleared and
		/// ActiveHostChangeNotify receives the old host (null when the list was empty), the new
		/// host and userDefinedArg.
		/// </summary>
		public bool CreateHost(
			IntPtr hwnd,
			CreateParams pcs,
			bool bRegisterDragDrop,
			bool bSetFocus,
			object userDefinedArg,
			out CTxtWinHost pptec)
		{
			CTxtWinHost pecNew = null;
			// Captured before the new host is appended, because GetActiveHst afterwards returns
			// the new host.
			CTxtWinHost pecForeground = this.GetActiveHst();
			bool bRet = false;

			// A batch limit of 1 makes GDI flush each drawing call on this thread instead of
			// queuing it.
			Win32.GdiSetBatchLimit(1);

			pptec = null;

			pecNew = this.GenerateNewHost(this.NewHostBorder);
			if (pecNew != null) {
				this.m_pArrayControlInfo.Add(pecNew);

				if (pecNew.Init(hwnd,
					ref pcs, null, bRegisterDragDrop)) {
					pptec = pecNew;
					bRet = true;
				} else {
					this.m_pArrayControlInfo.Remove(pecNew);
				}
			}

			if (!bRet) {
				if (pecNew != null) {
					pecNew.Dispose();
				}
			}
			else {
				pecNew.SetHostInstaller(this);

				pecNew.CreationOrder = this.m_lGlobalCreationOrder++;

				this.SetActiveControl(pecNew, bSetFocus);

				if (pecForeground != pecNew) {
					if (pecForeground != null) {
						pecForeground.InternalCleanFocusFlag();
					}
					if (this.ActiveHostChangeNotify != null) {
						this.ActiveHostChangeNotify(pecForeground, pecNew, userDefinedArg);
					}
				}
			}

			return bRet;
		}

		/// <summary>
		/// Builds CreateParams from the caption, parent handle and style with no extended style,
		/// then creates the host. On success it hooks the window, registers NotifyCallBack and runs
		/// InitialUpdate; on failure it returns null and nothing is hooked.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(MethodImplOptions.AggressiveInlining)]
		public CTxtWinHost CreateTextControl(
			IntPtr hwndControl,
			IntPtr hwndParent,
			int style,
			string pszText,
			bool bRegisterDragDrop,
			bool bMakeAutoResizable,
			bool bSetFocus,
			object userDefinedArg)
		{
			CreateParams cs = new CreateParams();

			cs.Caption = pszText;
			cs.Parent = hwndParent;
			cs.Style = style;
			cs.ExStyle = 0;

			CTxtWinHost pHost;
			bool bret = this.CreateHost(
				hwndControl,
				cs,
				bRegisterDragDrop,
				bSetFocus,
				userDefinedArg,
				out pHost);

			if (bret) {
				// Hook only subclasses when nothing is hooked yet, so every host shares the window
				// hooked by the first successful creation.
				this.Hook(hwndControl, pHost);

				pHost.SetNotifyCall(this.NotifyCallBack);

				pHost.InitialUpdate(bMakeAutoResizable);
			}
			if (!bret) {
				return null;
			}
			return pHost;
		}

		[MethodImpl(MethodImplOptions.AggressiveInlining)]
		public CTxtWinHost CreateTextControl(IWin32Window parentCtrl, int style, string pszText, bool bRegisterDragDrop, bool bMakeAutoResizable, bool bSetFocus, object userDefinedArg)
		{
			if (parentCtrl == null) {
				throw new ArgumentNullException("parentCtrl");
			}
			// The same handle serves as both the hosting window and the parent.
			IntPtr hwndControl = parentCtrl.Handle;
			IntPtr hwndParent = parentCtrl.Handle;
			return this.CreateTextControl(hwndControl, hwndParent, style, pszText, bRegisterDragDrop, bMakeAutoResizable, bSetFocus, userDefinedArg);
		}

		/// <summary>
		/// Does nothing if pHost is not in the list. When the active host is deleted with
		/// bMoveFocus set and no focus lock, the host just behind it becomes active and inherits
		/// its focus flag. With a single host, ActiveHostChangeNotify(host, null, null) fires
		/// instead. The host is always removed and disposed at the end.
		/// </summary>
		public void DeleteTextControl(CTxtWinHost pHost, bool bMoveFocus)
		{
			int nDex;
			int nTotalCount = this.Count;
			CTxtWinHost pActiveHost = this.GetActiveHst();

			if (0 <= (nDex = this.m_pArrayControlInfo.IndexOf(pHost))) {
				if (pHost == this.m_pLastActiveHst) {
					m_pLastActiveHst = null;
				}

				if (pActiveHost == pHost) {
					CTxtWinHost pNewHost = null;
					if (bMoveFocus && !this.IsFocusOnDeleteLocked()) {
						// Count was read before any change, so Count-2 is the host right behind
						// the active one; for [A,B,C] deleting C picks B.
						pNewHost = nTotalCount >= 2 ? this.GetHstAtItem(nTotalCount - 2) : null;
						if (pNewHost != null) {
							var focFlg = pActiveHost.GetFocusFlag();
							this.SetActiveControl(pNewHost, focFlg);
							// SetActiveControl moved the new host to the end, so the deleted
							// host's index changes: [A,B,C] becomes [A,C,B] and C is now at 1.
							nDex = this.m_pArrayControlInfo.IndexOf(pHost);
						} else {
							if (this.ActiveHostChangeNotify != null) {
								this.ActiveHostChangeNotify(pActiveHost, null, null);
							}
						}
					}
				}

				if (nDex >= 0) {
					this.m_pArrayControlInfo.RemoveAt(nDex);
				}
				pHost.Dispose();
			}
		}


		public void DeleteTextControl(CTxtWinHost pHost)
		{
			this.DeleteTextControl(pHost, true);
		}


		[MethodImpl(MethodImplOptions.AggressiveInlining)]
		public Control GetHookedControl()
		{
			return Control.FromHandle(this.HookedHWND);
		}

		/// <summary>
		/// Returns null when the list is empty.
		/// </summary>
		public CTxtWinHost GetActiveHst()
		{
			CTxtWinHost pHost = null;
			int nCount = this.Count;

			if (nCount > 0) {
				pHost = this.GetHstAtItem(nCount - 1);
			}

			return pHost;
		}

		/// <summary>
		/// Out-of-range indexes return null instead of throwing.
		/// </summary>
		public CTxtWinHost GetHstAtItem(int nDex)
		{
			int nCount;
			CTxtWinHost pHost = null;

			nCount = this.Count;

			if (nDex >= 0 && nDex < nCount) {
				pHost = this.m_pArrayControlInfo[nDex] as CTxtWinHost;
			}

			return pHost;
		}

		/// <summary>
		/// Get the control at specified index
		/// </summary>
		/// <param name="nDex">an integer specifies the index of the control to retrieve</param>
		/// <returns>the control at specified index</returns>
		public CTxtWinHost this[int nDex] => this.GetHstAtItem(nDex);

		[MethodImpl(MethodImplOptions.AggressiveInlining)]
		public HitType HitTest(int x, int y)
		{
			IMyRichEditCtrl compInPos;
			return this.HitTest(x, y, out compInPos);
		}

		/// <summary>
		/// Sorts the whole list after each append; duplicates are not rejected.
		/// </summary>
		public void RegisterHotkey(CHotKeyInfo info)
		{
			this.m_pArrayHotkeyInfo.Add(info);
			this.m_pArrayHotkeyInfo.Sort();
		}

		public void UnregisterHotkey(CHotKeyInfo info)
		{
			// Null skips the search; the list must still be in sorted order for BinarySearch to
			// find the entry.
			int nDex = info == null ? -1 : this.m_pArrayHotkeyInfo.BinarySearch(info);
			if (nDex >= 0) {
				this.m_pArrayHotkeyInfo.RemoveAt(nDex);
			}
		}

		public bool IsHotkeyRegistered(CHotKeyInfo info)
		{
			return (-1 < this.m_pArrayHotkeyInfo.BinarySearch(info));
		}

		public CHotKeyInfo FindHotkeyRegistered(CHotKeyInfo info)
		{
			CHotKeyInfo foundItem = null;
			int nDex = this.m_pArrayHotkeyInfo.BinarySearch(info);
			if (nDex >= 0) {
				foundItem = this.m_pArrayHotkeyInfo[nDex] as CHotKeyInfo;
			}
			return foundItem;
		}

		/// <summary>
		/// The lookup key holds only key code and modifiers, so a match depends on CHotKeyInfo
		/// comparing just those fields.
		/// </summary>
		public CHotKeyInfo FindHotkeyRegistered(Keys keyCode, bool shift, bool control)
		{
			CHotKeyInfo info = new CHotKeyInfo(keyCode, shift, control);
			return this.FindHotkeyRegistered(info);
		}



		public void RegisterHotkey(Keys keyCode, bool shift, bool control, string name)
		{
			CHotKeyInfo info = new CHotKeyInfo(keyCode, shift, control, name);
			this.RegisterHotkey(info);
		}

		[MethodImpl(MethodImplOptions.AggressiveInlining)]
		public void RegisterHotkey(Keys keyCode, bool shift, bool control, string name, bool bPostProcessing)
		{
			CHotKeyInfo info = new CHotKeyInfo(
				keyCode, shift, control, name, bPostProcessing);
			this.RegisterHotkey(info);
		}

		[MethodImpl(MethodImplOptions.AggressiveInlining)]
		public void UnregisterHotkey(Keys keyCode, bool shift, bool control)
		{
			CHotKeyInfo info = new CHotKeyInfo(keyCode, shift, control);
			this.UnregisterHotkey(info);
		}


		internal bool FlagProcessWM_Paint
		{
			[System.Runtime.CompilerServices.MethodImpl(MethodImplOptions.AggressiveInlining)]
			get { return this.m_bFlagProcessWM_Paint; }
			[System.Runtime.CompilerServices.MethodImpl(MethodImplOptions.AggressiveInlining)]
			set { this.m_bFlagProcessWM_Paint = value; }
		}

		/// <summary>
		/// Returns false with 0/0 when dVal is outside [1/64, 64]. A whole number gives n/1.
		/// Otherwise it tries denominators 1..64 with numerators 1..63 and keeps the closest
		/// fraction. Only a strictly smaller error replaces the best, so the first and lowest
		/// fraction wins ties. Example 1.5: with dy=1, 1/1 is 0.5 away; with dy=2, 3/2 is exact, so
		/// it returns 3/2.
		/// </summary>
		public static bool FindZoomApprox(double dVal, out uint numerator, out uint denominator)
		{
			double dLowerLimit = MIN_ZOOM_FACTOR;
			double dUpperLimit = MAX_ZOOM_FACTOR;
			uint dx = 0, dy = 0;
			bool fFounded = dLowerLimit <= dVal && dVal <= dUpperLimit;

			if (fFounded) {
				uint nVal = (uint)dVal;
				if (dVal - nVal == 0) {
					dx = nVal;
					dy = 1;
				} else {
					double delta;
					double minDelta = 10 * dUpperLimit;
					double prevMinDelta;
					const uint _max=CHostInstaller.MAX_ZOOM_NUMERATOR;
					for (uint _dy = 1; _dy <= _max; _dy++) {
						prevMinDelta = 10 * dUpperLimit;
						const uint _max2 = CHostInstaller.MAX_ZOOM_NUMERATOR;
						// For a fixed denominator dx/dy rises with dx, so the distance falls and
						// then rises; the loop breaks once it stops shrinking. prevMinDelta tracks
						// that per-denominator trend separately from the overall best.
						for (uint _dx = 1; _dx < _max2; _dx++) {
							double _div = (1.0 * _dx) / _dy;
							//use absolute value of delta
							delta = (dVal > _div) ? (dVal - _div) : (_div - dVal);
							if (delta < minDelta) {
								dx = _dx;
								dy = _dy;
								prevMinDelta = minDelta = delta;
							} else {
								if (delta < prevMinDelta) {
									prevMinDelta = delta;
								} else {
									break;
								}
							}
						}
					}
				}
			}
			numerator = dx;
			denominator = dy;
			return fFounded;
		}

		public bool IsLButtonDown()
		{
			return this.m_bLButtonDown;
		}

		public bool IsRButtonDown()
		{
			return this.m_bRButtonDown;
		}

		#region IMyRichEditFactory members


		public int GetCount()
		{
			return this.Count;
		}

		public IMyRichBaseEdit CreateTextCtrl(IWin32Window parentCtrl, int style, string pszText, bool bRegisterDragDrop, bool bAutoResizable, bool bSetFocus, object userDefinedArg)
		{
			return this.CreateTextControl(parentCtrl, style, pszText, bRegisterDragDrop, bAutoResizable, bSetFocus, userDefinedArg);
		}

		[MethodImpl(MethodImplOptions.AggressiveInlining)]
		public void DeleteTextControl(IMyRichBaseEdit pCtrl)
		{
			var pHost = pCtrl as CTxtWinHost;
			if (pHost != null) {
				this.DeleteTextControl(pHost);
			}
		}

		[MethodImpl(MethodImplOptions.AggressiveInlining)]
		public void DeleteTextControl(IMyRichBaseEdit pCtrl, bool bMoveFocus)
		{
			var pHost = pCtrl as CTxtWinHost;
			if (pHost != null) {
				this.DeleteTextControl(pHost, bMoveFocus);
			}
		}

		/// <summary>
		/// Returns the lock count after incrementing.
		/// </summary>
		public int LockFocusOnDelete()
		{
			return ++this.m_nLockFoc;
		}

		public int UnlockFocusOnDelete()
		{
			if (this.IsFocusOnDeleteLocked()) {
				this.m_nLockFoc--;
			}
			return this.m_nLockFoc;
		}

		[MethodImpl(MethodImplOptions.AggressiveInlining)]
		public bool IsFocusOnDeleteLocked()
		{
			return this.m_nLockFoc > 0;
		}

		/// <summary>
		/// Removes and disposes hosts from the end without raising events, and also clears any
		/// suspended host.
		/// </summary>
		public void DeleteAll()
		{
			this.m_pLastActiveHst = null;
			int nitems;
			while (0 < (nitems = this.Count)) {
				int nDex;
				var hst = this.GetHstAtItem(nDex = nitems - 1);
				this.m_pArrayControlInfo.RemoveAt(nDex);
				hst.Dispose();
			}
		}

		public IMyRichBaseEdit GetActiveCtrl()
		{
			return this.GetActiveHst();
		}

		/// <summary>
		/// the default text font associate with a specific CTxtWinHost
		/// </summary>
		public string DefaultTextFont
		{
			[MethodImpl(MethodImplOptions.AggressiveInlining)]
			get { return this.m_strDefaultTextFont; }
			[MethodImpl(MethodImplOptions.AggressiveInlining)]
			set { this.m_strDefaultTextFont = value; }
		}

		/// <summary>
		/// the default rich-edit image-text font associate with a specific CTxtWinHost
		/// </summary>
		public string DefaultFont
		{
			[MethodImpl(MethodImplOptions.AggressiveInlining)]
			get { return this.m_strDefaultFont; }
			[MethodImpl(MethodImplOptions.AggressiveInlining)]
			set { this.m_strDefaultFont = value; }
		}

		/// <summary>
		/// default font size in twips
		/// </summary>
		public int DefaultFontSizeTwips
		{
			[MethodImpl(MethodImplOptions.AggressiveInlining)]
			get { return this.m_nDefaultFontSizeTwips; }
			[MethodImpl(MethodImplOptions.AggressiveInlining)]
			set { this.m_nDefaultFontSizeTwips = value; }
		}

		/// <summary>
		/// Points are twips/20; the setter truncates, so 10.5 pt gives 210 twips and 10.49 pt gives
		/// 209.
		/// </summary>
		public float DefaultFontSizePoints
		{
			[MethodImpl(MethodImplOptions.AggressiveInlining)]
			get { return ((float)this.DefaultFontSizeTwips) / 20; }
			[MethodImpl(MethodImplOptions.AggressiveInlining)]
			set { this.DefaultFontSizeTwips = (int)(value * 20); }
		}

		/// <summary>
		/// Font is bold by default
		/// </summary>
		public bool DefaultFontMakeBold
		{
			[MethodImpl(MethodImplOptions.AggressiveInlining)]
			get { return this.m_fDefaultFontBold; }
			[MethodImpl(MethodImplOptions.AggressiveInlining)]
			set { this.m_fDefaultFontBold = value; }
		}

		/// <summary>
		/// Default horizontal alignment. Default = 0
		/// </summary>
		public int DefaultAlignment
		{
			[MethodImpl(MethodImplOptions.AggressiveInlining)]
			get { return this.m_defaultAlignment; }
			[MethodImpl(MethodImplOptions.AggressiveInlining)]
			set { this.m_defaultAlignment = value; }
		}

		/// <summary>
		/// Font is Itaclic by default
		/// </summary>
		public bool DefaultFontMakeItalic
		{
			[MethodImpl(MethodImplOptions.AggressiveInlining)]
			get { return this.m_fDefaultFontItalic; }
			[MethodImpl(MethodImplOptions.AggressiveInlining)]
			set { this.m_fDefaultFontItalic = value; }
		}

		/// <summary>
		/// Font is underline by default
		/// </summary>
		public bool DefaultFontMakeUnderline
		{
			[MethodImpl(MethodImplOptions.AggressiveInlining)]
			get { return this.m_fDefaultFontUnderline; }
			[MethodImpl(MethodImplOptions.AggressiveInlining)]
			set { this.m_fDefaultFontUnderline = value; }
		}

		/// <summary>
		/// Font is strikeout by default
		/// </summary>
		public bool DefaultFontMakeStrikeout
		{
			[MethodImpl(MethodImplOptions.AggressiveInlining)]
			get { return this.m_fDefaultFontStrikeout; }
			[MethodImpl(MethodImplOptions.AggressiveInlining)]
			set { this.m_fDefaultFontStrikeout = value; }
		}

		/// <summary>
		/// the default color for a specific text-box control
		/// </summary>
		public Color DefaultFontColorPick
		{
			[MethodImpl(MethodImplOptions.AggressiveInlining)]
			get { return this.m_clrDefaultFontColorPick; }
			[MethodImpl(MethodImplOptions.AggressiveInlining)]
			set { this.m_clrDefaultFontColorPick = value; }
		}

		/// <summary>
		/// the default back color for a specific text-box control
		/// </summary>
		public Color DefaultFontBackColorPick
		{
			[MethodImpl(MethodImplOptions.AggressiveInlining)]
			get { return this.m_clrDefaultFontBackColorPick; }
			[MethodImpl(MethodImplOptions.AggressiveInlining)]
			set { this.m_clrDefaultFontBackColorPick = value; }
		}

		/// <summary>
		/// allow edit
		/// </summary>
		public bool AllowEditFlag
		{
			// Only a real change acts. Switching editing off stops editing when the active host
			// currently has focus.
			get { return this.m_bAllowEditFlag; }
			[MethodImpl(MethodImplOptions.AggressiveInlining)]
			set
			{
				if (value != this.AllowEditFlag) {
					this.m_bAllowEditFlag = value;
					if (!this.AllowEditFlag) {
						CTxtWinHost pActiveHost = this.GetActiveHst();
						if (pActiveHost != null && pActiveHost.GetFocusFlag()) {
							this.StopEditingMode();
						}
					}

				}
			}
		}

		public Cursor CursorForTextBox
		{
			[MethodImpl(MethodImplOptions.AggressiveInlining)]
			get { return this.m_inTxtBxCursor; }
			[MethodImpl(MethodImplOptions.AggressiveInlining)]
			set { this.m_inTxtBxCursor = value; }
		}

		public Cursor CursorOutOfTextBox
		{
			[MethodImpl(MethodImplOptions.AggressiveInlining)]
			get { return this.m_outTxtBxCursor; }
			[MethodImpl(MethodImplOptions.AggressiveInlining)]
			set { this.m_outTxtBxCursor = value; }
		}

		/// <summary>
		/// the default border of a specific text-box control auto-resize to the content
		/// </summary>
		public int NewHostBorder
		{
			[MethodImpl(MethodImplOptions.AggressiveInlining)]
			get { return this.m_nNewHostBorder; }
			[MethodImpl(MethodImplOptions.AggressiveInlining)]
			set { this.m_nNewHostBorder = value; }
		}

		/// <summary>
		/// Acts only when an active host exists, it is not already focused, and editing is allowed.
		/// </summary>
		public void SetFocus()
		{
			CTxtWinHost pActiveHost = this.GetActiveHst();
			if (pActiveHost != null) {
				if (!pActiveHost.GetFocusFlag() && this.AllowEditFlag) {
					pActiveHost.DoSetFocus();
					pActiveHost.DoSetFocus();
				}
			}
		}

		/// <summary>
		/// True only when the Win32 focus window is exactly the hooked window.
		/// </summary>
		public bool HasFocus()
		{
			IntPtr focus;
			bool focusWithin = false;

			if (IntPtr.Zero != (focus = Win32.GetFocus())) {
				focusWithin = (focus == this.HookedHWND);
			}

			return focusWithin;
		}

		[MethodImpl(MethodImplOptions.AggressiveInlining)]
		public void StopEditingMode()
		{
			CTxtWinHost pActiveHost = this.GetActiveHst();
			if (pActiveHost != null) {
				if (pActiveHost.GetFocusFlag()) {
					pActiveHost.StopEditingMode();
				}
			}
		}

		[MethodImpl(MethodImplOptions.AggressiveInlining)]
		public bool IsEditingMode()
		{
			CTxtWinHost pActiveHost = this.GetActiveHst();
			return pActiveHost != null && pActiveHost.GetFocusFlag();
		}

		/// <summary>
		/// Remembers the active host before stopping it, so IsEditingModeSuspended turns true; the
		/// returned value is false in every case.
		/// </summary>
		[MethodImpl(MethodImplOptions.AggressiveInlining)]
		public bool SuspendEditingMode()
		{
			CTxtWinHost pActiveHost = this.GetActiveHst();
			bool bRes = false;

			if (pActiveHost != null) {
				if (pActiveHost.GetFocusFlag()) {
					this.m_pLastActiveHst = pActiveHost;
					this.StopEditingMode();
				}
			}
			return bRes;
		}

		[MethodImpl(MethodImplOptions.AggressiveInlining)]
		public bool IsEditingModeSuspended()
		{
			return (this.m_pLastActiveHst != null);
		}

		/// <summary>
		/// Clears the remembered host, then focuses whichever host is active now (not necessarily
		/// the remembered one) if editing is allowed. Returns true only in that case.
		/// </summary>
		public bool RestoreEditingMode()
		{
			bool bRes = false;
			if (this.m_pLastActiveHst != null) {
				this.m_pLastActiveHst = null;

				if (this.AllowEditFlag) {
					this.SetFocus();
					bRes = true;
				}
			}

			return bRes;
		}

		/// <summary>
		/// Acts only when pCtrl is not already last. It deactivates the current active host and
		/// clears its focus flag, moves pCtrl to the end, optionally focuses it, and raises
		/// ActiveHostChangeNotify. A control not in a non-empty list has index -1 and is appended.
		/// </summary>
		[MethodImpl(MethodImplOptions.AggressiveInlining)]
		public void SetActiveControl(IMyRichEditCtrl pCtrl, bool bSetFocus)
		{
			int count = this.Count;
			int nDex = this.m_pArrayControlInfo.IndexOf(pCtrl);
			CTxtWinHost pOldHost;

			if (nDex < count - 1) {
				pOldHost = this.GetActiveHst();
				pOldHost.OnTxInPlaceDeactivate();
				pOldHost.SetFocusFlag(false);

				this.m_pArrayControlInfo.Remove(pCtrl);
				this.m_pArrayControlInfo.Add(pCtrl);

				if (bSetFocus) {
					(pCtrl as CTxtWinHost).DoSetFocus();
				}
				if (pOldHost != pCtrl) {
					if (this.ActiveHostChangeNotify != null) {
						this.ActiveHostChangeNotify(pOldHost, pCtrl, null);
					}
				}
			}
		}

		[MethodImpl(MethodImplOptions.AggressiveInlining)]
		public HitType HitTest(int x,	//client x
				 int y, //client y
				out IMyRichEditCtrl pCtrl)
		{
			Win32.POINTAPI pt = new Win32.POINTAPI(x, y);
			return this.HitTest(pt, out pCtrl);
		}


		/// <summary>
		/// Converts the screen cursor position to the hooked window's client coordinates, through
		/// the WinForms control when one exists and otherwise through ScreenToClient.
		/// </summary>
		public HitType MouseHitTest(out IMyRichEditCtrl pCtrl)
		{
			Control hookedControl;
			Win32.POINTAPI pt;
			Point ptTest = Cursor.Position;

			if ((hookedControl = this.GetHookedControl()) != null) {
				ptTest = hookedControl.PointToClient(ptTest);
				pt = new Win32.POINTAPI(ptTest);
			} else {
				//the control is not a Control type control
				pt = new Win32.POINTAPI(ptTest);
				Win32.ScreenToClient(this.HookedHWND, ref pt);
			}
			return this.HitTest(pt, out pCtrl);
		}

		public IMyRichEditCtrl GetCtrlAtItem(int nDex)
		{
			return this.GetHstAtItem(nDex);
		}

		/// <summary>
		/// Finds the host with the smallest CreationOrder above pCtrl's. If none exists, the second
		/// pass starts from long.MinValue and wraps to the oldest host. Example: orders 3, 7, 9,
		/// next of 9 gives 3. One host returns pCtrl itself and null returns null.
		/// </summary>
		public IMyRichEditCtrl GetNextCtrl(IMyRichEditCtrl pCtrl)
		{
			IMyRichEditCtrl res = null;
			if (pCtrl != null) {
				int nTotal = this.Count;
				if (nTotal > 1) {
					CTxtWinHost pHost;
					long prevCreationOrder = ((CTxtWinHost)pCtrl).CreationOrder;
					CTxtWinHost minHost = null;

					for (int pass = 1; pass <= 2; pass++) {
						for (int i = 0; i < nTotal; i++) {
							pHost = this.GetHstAtItem(i);
							if (pHost.CreationOrder > prevCreationOrder) {
								if (minHost == null) {
									minHost = pHost;
								} else if (pHost.CreationOrder < minHost.CreationOrder) {
									minHost = pHost;
								}
							}
						}
						if (minHost != null) {
							break;
						}
						prevCreationOrder = long.MinValue;
					}
					res = minHost;
				} else {
					res = pCtrl;
				}
			}

			return res;
		}

		/// <summary>
		/// Mirror of GetNextCtrl: the largest CreationOrder below pCtrl's, wrapping to the newest
		/// host; for orders 3, 7, 9, previous of 3 gives 9.
		/// </summary>
		public IMyRichEditCtrl GetPrevCtrl(IMyRichEditCtrl pCtrl)
		{
			IMyRichEditCtrl res = null;
			if (pCtrl != null) {
				int nTotal = this.Count;
				if (nTotal > 1) {
					CTxtWinHost pHost;
					long creationOrder = ((CTxtWinHost)pCtrl).CreationOrder;
					CTxtWinHost maxHost = null;

					for (int pass = 1; pass <= 2; pass++) {
						for (int i = 0; i < nTotal; i++) {
							pHost = this.GetHstAtItem(i);
							if (pHost.CreationOrder < creationOrder) {
								if (maxHost == null) {
									maxHost = pHost;
								} else if (pHost.CreationOrder > maxHost.CreationOrder) {
									maxHost = pHost;
								}
							}
						}
						if (maxHost != null) {
							break;
						}
						creationOrder = long.MaxValue;
					}
					res = maxHost;
				} else {
					res = pCtrl;
				}
			}

			return res;
		}

		#endregion

		#region private methods

		/// <summary>
		/// Only hooks if nothing is hooked yet; the host argument is not used.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoOptimization | MethodImplOptions.NoInlining)]
		protected internal void Hook(IntPtr hwnd, CTxtWinHost pptec)
		{
			if (!this.IsHooked()) {
				this.HookWindow(hwnd);
			}
		}

		[MethodImpl(MethodImplOptions.AggressiveInlining)]
		protected internal void Unhook()
		{
			this.HookWindow(IntPtr.Zero);
		}

		/// <summary>
		/// Unhooking disposes all hosts, so hosts never outlive their window's subclassing.
		/// </summary>
		protected override void OnUnhook(object pExtraInfo)
		{
			this.DeleteAll();
		}


		/// <summary>
		/// Scans from the front-most (last) host backwards and stops at the first host reporting a
		/// hit, so overlapping hosts resolve to the active one.
		/// </summary>
		protected HitType HitTest(Win32.POINTAPI pt, out IMyRichEditCtrl pCtrl)
		{
			HitType res = HitType.HIT_NONE;
			int nDex = this.Count;
			pCtrl = null;
			for (int cnt = nDex - 1; cnt >= 0; cnt--) {
				CTxtWinHost pHost = this[cnt];
				HitType currRes = pHost.HitTest(pt);

				if (currRes != HitType.HIT_NONE) {
					pCtrl = pHost;
					res = currRes;
					break;
				}
			}
			return res;
		}

		protected virtual CTxtWinHost GenerateNewHost(int nHostBorder)
		{
			return new CTxtWinHost();
		}

		/// <summary>
		/// Returns early while the active host (not necessarily pHost) has updates locked.
		/// EN_SELCHANGE marks pHost's sync flags and raises SelectionChange unless that host locks
		/// the notification. EN_REQUESTRESIZE raises ResizeRequest, and the third code raises
		/// ScrollNotify.
		/// </summary>
		protected void NotifyCallBack(
		   CHostInstaller pInstaller,
		   CTxtWinHost pHost,
		   int iNotify,
		   object pv)
		{
			const int EN_REQUESTRESIZE = 0x0701;
			const int EN_SELCHANGE = 0x0702;
			const int SB_SE_UpdateScrollBar = 0x12345678;

			if (pInstaller.GetActiveHst().IsLockedUpdate()) {
				return;
			}

			switch (iNotify) {
				case EN_SELCHANGE:
					pHost.SetAllSyncFlags();
					if (this.SelectionChange != null
					  && !pHost.IsLockedSelChangeNotify()) {
						this.SelectionChange(pHost);
					}
					break;
				case EN_REQUESTRESIZE:
					if (this.ResizeRequest != null) {
						this.ResizeRequest(pHost);
					}
					break;
				case SB_SE_UpdateScrollBar:
					if (this.ScrollNotify != null) {
						this.ScrollNotify(pHost);
					}
					break;
			}//switch
		}

		/// <summary>
		/// Simulates leaving the focused WinForms control by invoking its OnLeave, then
		/// OnValidating and, unless cancelled, OnValidated through reflection. Returns false only
		/// when validation is cancelled; callers store the negation, so their flag means
		/// "cancelled".
		/// </summary>
		internal virtual bool ValidateFocusedControl()
		{
			bool res = true;
			Control focused;
			if ((focused = Win32.GetFocusedControl()) != null) {
				EventArgs ea = new EventArgs();
				ReflectionUtil.RunInstanceMethod(
					focused.GetType(), "OnLeave", focused, new object[] { ea });
				if (focused.CausesValidation) {
					var cea = new CancelEventArgs();
					EventArgs ea2 = new EventArgs();
					ReflectionUtil.RunInstanceMethod(
						focused.GetType(), "OnValidating", focused, new object[] { cea });
					if (!cea.Cancel) {
						ReflectionUtil.RunInstanceMethod(
							focused.GetType(), "OnValidated", focused, new object[] { ea2 });
					} else {
						res = false;
					}
				}
			}
			return res;
		}

		/// <summary>
		/// Paints hosts in list order so the active host, last in the list, is drawn on top.
		/// </summary>
		internal void OnPaintControlsReq(IntPtr hdc, RECT_GC pUpdateRect)
		{
			int total = this.Count;
			Graphics g = Graphics.FromHdc(hdc);
			for (int i = 0; i < total; i++) {
				CTxtWinHost host = this.GetHstAtItem(i);
				host.OnPaintReq(g, pUpdateRect);
			}
		}

		internal void OnPaintReq(IntPtr hdc, Win32.RECT_API rc, RECT_GC pUpdateRect)
		{
			// Fills the whole client rectangle with the stock light-gray brush before the hosts
			// paint over it.
			const int LTGRAY_BRUSH = 1;
			Win32.FillRect(hdc, ref rc, (int)Win32.GetStockObject(LTGRAY_BRUSH));
			this.OnPaintControlsReq(hdc, pUpdateRect);
		}

		/// <summary>
		/// BeginPaint/EndPaint validate the update region. An update rectangle whose right and
		/// bottom are zero is passed on as null.
		/// </summary>
		internal void CompletePaint()
		{
			RECT_GC rcPaint = null;
			Win32.RECT_API rc = new Win32.RECT_API();
			IntPtr hwnd = HookedHWND;

			Win32.PAINTSTRUCT ps = new Win32.PAINTSTRUCT();
			IntPtr hdc = Win32.BeginPaint(hwnd, ref ps);

			Win32.GetClientRect(hwnd, ref rc);

			if (ps.rcPaint.bottom == 0 && ps.rcPaint.right == 0) {
				rcPaint = null;
			} else {
				rcPaint = CTxtWinHost.ToRectGC(ps.rcPaint);
			}

			this.OnPaintReq(hdc, rc, rcPaint);

			Win32.EndPaint(hwnd, ref ps);
		}

		/// <summary>
		/// Uses the host's cursor when DoSetCursor accepts the current client position. Otherwise,
		/// or with no host, it applies CursorOutOfTextBox to the hooked control or via SetCursor; a
		/// null cursor changes nothing.
		/// </summary>
		[MethodImpl(MethodImplOptions.AggressiveInlining)]
		internal void SetCursorFor(CTxtWinHost pActiveHost)
		{
			if (this.m_bInsideSetCursorFor) {
				return;
			}

			this.m_bInsideSetCursorFor = true;

			{
				bool setDefaultCursor = false;
				if (pActiveHost == null) {
					setDefaultCursor = true;
				} else {
					IntPtr hookedHWND = this.HookedHWND;
					Win32.POINTAPI coord = new Win32.POINTAPI();

					Win32.GetCursorPos(ref coord);
					Win32.ScreenToClient(hookedHWND, ref coord);

					setDefaultCursor = !pActiveHost.DoSetCursor(null, coord);
				}

				if (setDefaultCursor) {
					Control hookedControl = this.GetHookedControl();
					Cursor cursor = this.CursorOutOfTextBox;
					if (cursor != null) {
						if (hookedControl != null) {
							hookedControl.Cursor = cursor;
						} else {
							Win32.SetCursor(cursor.Handle);
						}
					}
				}
			}
			this.m_bInsideSetCursorFor = false;
		}
		#endregion

		#region Subclassing routine
		/// <summary>
		/// Runs in three phases: mouse bookkeeping and hit testing, then message dispatch to the
		/// active host, then either the base procedure or a direct result, and finally mouse and
		/// system-command events.
		/// </summary>
		[MethodImpl(MethodImplOptions.AggressiveInlining)]
		protected override void HookWindowProc(ref Message m)
		{
			const int WM_DESTROY = 2;
			const int WM_SIZE = 5;
			const int WM_ACTIVATE = 6;
			const int WM_SETFOCUS = 7;
			const int WM_KILLFOCUS = 8;
			const int WM_PAINT = 15;
			const int WM_SETCURSOR = 32;
			const int WM_NOTIFY = 78;
			const int WM_SYSCOMMAND = 274;
			const int WM_TIMER = 275;
			const int WA_INACTIVE = 0;
			const int WA_ACTIVE = 1;
			const int WA_CLICKACTIVE = 2;
			const int WM_LBUTTONDOWN = 513;
			const int WM_RBUTTONDOWN = 516;
			const int WM_LBUTTONUP = 514;
			const int WM_RBUTTONUP = 517;
			const int WM_MOUSEMOVE = 512;

			// Client coordinates from LParam; they only mean something for mouse messages.
			int lx = Win32.LOWORD((int)(long)m.LParam);
			int ly = Win32.HIWORD((int)(long)m.LParam);
			IMyRichEditCtrl pCtrl = null;
			CTxtWinHost pActiveHost = this.GetActiveHst();
			HitType ht = HitType.HIT_NONE;
			bool preventPassToWndProc = false;
			bool focused = false;
			bool validated = false;
			bool raiseMouseDown = false;
			bool picked = false;
			bool hotKeyExecuted = false;
			bool handled = false;
			int msgRet = 0;

			// A click on another host first validates the focused control. If not cancelled,
			// editing stops unless the click is inside a host with editing allowed, and the
			// clicked host becomes active (focused when picked) and is redrawn. A click on no host
			// stops editing and skips dispatch.
			if (m.Msg == WM_LBUTTONDOWN) {
				this.m_bLButtonDown = true;
				ht = this.HitTest(lx, ly, out pCtrl);

				if (pCtrl != null) {
					picked = this.AllowEditFlag && ht == HitType.HIT_INSIDE;
					if (pCtrl != pActiveHost) {
						validated = !this.ValidateFocusedControl();
						if (!validated) {
							if (!picked) {
								this.StopEditingMode();
							}
							this.SetActiveControl(pCtrl, picked);
							pActiveHost = this.GetActiveHst();
							pActiveHost.Invalidate(true);//calling CTxtWinHost.Invalidate()
							focused = true;
						}
						//if doesn't validated - pass down to the control behind
					} else {//pCtrl==pActiveHost
						// Clicking the already active but unfocused host validates too, and only a
						// pick inside with editing allowed gives it focus.
						if (!pActiveHost.GetFocusFlag()) {
							validated = !this.ValidateFocusedControl();
							if (!validated) {
								focused = true;
								if (picked) {
									pActiveHost.DoSetFocus();//picked a control already actived but no focus yet
								}
							}
							//if doesn't validated - pass down to the control behind
						} else {
							focused = true;
						}

					}
				} else {//pCtrl == null
					this.StopEditingMode();
					pActiveHost = null;
				}

			} else if (m.Msg == WM_RBUTTONDOWN) {
				this.m_bRButtonDown = true;
				ht = this.HitTest(lx, ly, out pCtrl);
				raiseMouseDown = (pCtrl != null);
			}
			else if (m.Msg == WM_MOUSEMOVE) {
				// With no button held, a move outside the active host sets handled, which forces
				// the base procedure to see it.
				if (!this.IsLButtonDown()
			    && !this.IsRButtonDown()
			    && pActiveHost != null) {
					if (HitType.HIT_INSIDE != pActiveHost.HitTest(lx, ly)) {
						handled = true;
					}
				}
			} else if (m.Msg == WM_LBUTTONUP) {
				this.m_bLButtonDown = false;
			} else if (m.Msg == WM_RBUTTONUP) {
				this.m_bRButtonDown = false;
			}

			// Cancelled validation swallows the message with result 0.
			if (validated) {
				preventPassToWndProc = true;
			} else if (pActiveHost != null) {
				switch (m.Msg) {
					case WM_SIZE:
					case WM_SETCURSOR:
					case WM_NOTIFY:
						break;
					case WM_SYSCOMMAND:
						if (m.WParam == (IntPtr)61696 && m.LParam == IntPtr.Zero) {
							// The high bit of GetKeyState means the key is down; only Control
							// (with or without Shift) plus F10 is looked up as a hotkey.
							bool shift = (Win32.GetKeyState((int)Win32.KeyBoardMessage.VK_SHIFT) & 0x8000) != 0;
							bool control = (Win32.GetKeyState((int)Win32.KeyBoardMessage.VK_CONTROL) & 0x8000) != 0;
							if (control) {
								CHotKeyInfo foundItem = this.FindHotkeyRegistered(
									Keys.F10, shift, control);
								if (null != foundItem) {
									hotKeyExecuted = true;
									this.RaiseHotKeyEvent(pActiveHost, foundItem);
								}
							}
						}

						// A consumed hotkey keeps the message from the base procedure and
						// suppresses both system-command events.
						if (hotKeyExecuted) {//not send rich-edit control
							preventPassToWndProc = true;
						} else if (this.SysCmdPreProcessEvent != null) {
							this.SysCmdPreProcessEvent(m.WParam, m.LParam);
						}
						break;
					case WM_DESTROY:
						// Hosts are disposed on destroy, and the message still reaches the base
						// procedure.
						this.DeleteAll();
						break;
					case WM_PAINT:
						if (this.FlagProcessWM_Paint) {
							this.CompletePaint();
						}
						break;
					case WM_TIMER:
						m.LParam = IntPtr.Zero;
						break;
					// Restores suspended editing when possible; otherwise the active host handles
					// focus. The message is always swallowed with result 0.
					case WM_SETFOCUS:
						if (this.IsEditingModeSuspended()) {
							preventPassToWndProc = this.RestoreEditingMode();
						}
						if (!preventPassToWndProc) {
							pActiveHost.FocusHandler();
						}
						msgRet = 0;
						preventPassToWndProc = true;
						break;
					case WM_KILLFOCUS:
						{
							// Saves the selection, lets the focused host process the message and
							// deactivate, then calls the base procedure itself. Swallowing
							// afterwards prevents a second base call, and any selection change is
							// undone at the end.
							int oldSelStart, oldSelEnd;
							long nLen;
							pActiveHost.GetSel(out oldSelStart, out oldSelEnd);
							if (pActiveHost.GetFocusFlag()) {
								pActiveHost.SetSel(0, 0);
								nLen = pActiveHost.GetTextLength();
								if (nLen != (oldSelEnd - 1 - oldSelStart)
								 && oldSelEnd != oldSelStart) {
									pActiveHost.SetSel(oldSelStart, oldSelEnd);
								}

								pActiveHost.SetFocusFlag(false);
								pActiveHost.TxWindowProc(ref m);
								msgRet = (int)m.Result;
								pActiveHost.OnTxInPlaceDeactivate();
								base.HookWindowProc(ref m);
							} else {
								base.HookWindowProc(ref m);
								msgRet = (int)m.Result;
							}
							int newSelLength;
							int newSelEnd;
							pActiveHost.GetSel(out newSelLength, out newSelEnd);
							if (oldSelStart != newSelLength || oldSelEnd != newSelEnd) {
								pActiveHost.SetSel(oldSelStart, oldSelEnd);
							}
							preventPassToWndProc = true;
						}
						break;
					case WM_ACTIVATE:
						// Deactivation remembers and stops editing, and the message passes on.
						// Activation calls the base first, then restores editing and swallows the
						// message.
						int code = Win32.LOWORD(m.WParam.ToInt32());
						switch (code) {
							case WA_INACTIVE:
								this.SuspendEditingMode();
								break;
							case WA_ACTIVE:
							case WA_CLICKACTIVE:
								base.HookWindowProc(ref m);
								this.RestoreEditingMode();
								preventPassToWndProc = true;
								break;
						}
						break;

					default:
						// The focused host handles all other messages; unless it returns
						// S_MSG_KEY_IGNORED, its result is returned and the base procedure is
						// skipped.
						if (pActiveHost.GetFocusFlag()) {
							pActiveHost.TxWindowProc(ref m);
							msgRet = (int)m.Result;
							if (msgRet != RichEd.S_MSG_KEY_IGNORED) {
								preventPassToWndProc = true;
							}
						}
						break;
				}

			}

			// handled forces the base procedure even when dispatch asked to swallow the message.
			if (!preventPassToWndProc || handled) {
				base.HookWindowProc(ref m);
			} else {
				m.Result = (IntPtr)msgRet;
			}

			switch (m.Msg) {
				case WM_LBUTTONDOWN:
					// pActiveHost here is the host activated by this click.
					if (focused && this.LMouseDownEvent != null) {
						this.LMouseDownEvent(pActiveHost, ht, new Point(lx, ly));
					}
					break;
				case WM_RBUTTONDOWN:
					// Right clicks report the hit host, not the active one, and never change
					// activation.
					if (raiseMouseDown && this.RMouseDownEvent != null) {
						this.RMouseDownEvent(pCtrl, ht, new Point(lx, ly));
					}
					break;
				case WM_SYSCOMMAND:
					if (!hotKeyExecuted && this.SysCmdPostProcessEvent != null) {
						this.SysCmdPostProcessEvent(m.WParam, m.LParam);
					}
					break;
				default:
					break;
			}
		} //HookWindowProc(ref Message m)
		#endregion

		#region Raising events internally
		/// <summary>
		/// Raises SetFocusEvent or KillFocusEvent according to the host's current focus flag.
		/// </summary>
		internal void RaiseChangeFocusEvent(CTxtWinHost pHost)
		{
			if (pHost.GetFocusFlag()) {
				if (this.SetFocusEvent != null) {
					this.SetFocusEvent(pHost);
				}
			} else {
				if (this.KillFocusEvent != null) {
					this.KillFocusEvent(pHost);
				}
			}
		}

		internal void RaiseHotKeyEvent(CTxtWinHost pHost, CHotKeyInfo pInfo)
		{
			if (this.HotKeyEvent != null) {
				this.HotKeyEvent(pHost, pInfo);
			}
		}
		#endregion

		/// <summary>
		/// Lets hosts run the hooked window's default procedure and read its result.
		/// </summary>
		internal int CallBaseHookWindowProc(ref Message m)
		{
			base.HookWindowProc(ref m);
			return (int)m.Result;
		}

		#region private members
		/// <summary>
		/// Initial values for DefaultTextFont and DefaultFont.
		/// </summary>
		static string sz_DEFAULTTEXTFONT = string.Intern("Courier New");
		static string sz_DEFAULTFONT = string.Intern("Times New Roman");
		#endregion
	}
}
#pragma warning restore 1591
