/*
 * Declares the contract for a windowless rich-edit control, together with its undo and hit-test
 * enumerations and the delegates for its notifications. Formatting passes through the
 * CHARFORMATW_GC, CHARFORMAT2W_GC and PARAFORMAT_GC structures. Content moves as RTF or plain text
 * through streams or strings, and painting is requested by handing over a Graphics and an update
 * rectangle. A control reaches its factory through GetFactory and its Windows Forms control
 * through GetHookedControl.
 */
using System;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using CALSARIX.Draw.Foundation.Interfaces;
using CALSARIX.Draw.TextServicesWrapper;

namespace CALSARIX.Draw.Rendering.WindowLessRichEdit
{
    /// <summary>
    /// Names the kind of action waiting to be undone or redone, as reported by GetUndoActionType
    /// and GetRedoActionType; 0 means unknown.
    /// </summary>
    public enum UndoNameId
    {
        UID_UNKNOWN = 0,
        UID_TYPING = 1,
        UID_DELETE = 2,
        UID_DRAGDROP = 3,
        UID_CUT = 4,
        UID_PASTE = 5
    }

    public enum HitType
    {
        HIT_NONE = 0,     //no hit
        HIT_BORDER = 1,     //on the border or grab handle
        HIT_INSIDE = 2      //inside (not on an edge)
    }

    public delegate void FormulaModeChangedHandler(CTxtWinHostF sender);
    /// <summary>
    /// Receives oldActive alongside sender, plus an untyped argument supplied by whoever raises the
    /// event.
    /// </summary>
    public delegate void ActiveHostChangeHandler(IMyRichEditCtrl oldActive, IMyRichEditCtrl sender, object userDefinedArg);
    public delegate void ResizeRequestHandler(IMyRichEditCtrl sender);
    public delegate void KillFocusHandler(IMyRichEditCtrl sender);
    public delegate void SetFocusHandler(IMyRichEditCtrl sender);
    public delegate void SelectionChangedHandler(IMyRichEditCtrl sender);
    public delegate void MouseDownEventHandler(IMyRichEditCtrl sender, HitType hitT, Point pt);
    public delegate void ScrollNotifyHandler(IMyRichEditCtrl sender);
    public delegate void HotKeyHandler(IMyRichEditCtrl sender, CHotKeyInfo info);
    public delegate void SysCmdPreProcessHandler(IntPtr WParam, IntPtr LParam);
    public delegate void SysCmdPostProcessHandler(IntPtr WParam, IntPtr LParam);


    public interface IMyRichEditCtrl : IMyRichBaseEdit
    {
        IMyRichEditFactory GetFactory();

        Control GetHookedControl();

        /// <summary>
        /// The getters take the format structure by ref so the control writes into the caller's
        /// copy. The setters below take it by value and report their outcome as a bool.
        /// </summary>
        uint GetSelectionCharFormat(ref CHARFORMATW_GC cf);
        uint GetSelectionCharFormat2(ref CHARFORMAT2W_GC cf);
        uint GetParaFormat(ref PARAFORMAT_GC pf);

        bool SetDefaultCharFormat(CHARFORMATW_GC cf);
        bool SetDefaultCharFormat2(CHARFORMAT2W_GC cf);

        bool SetSelectionCharFormat(CHARFORMATW_GC cf);
        bool SetSelectionCharFormat2(CHARFORMAT2W_GC cf);

        bool SetSelectionParaFormat(PARAFORMAT_GC pf);

        uint GetTextLength();
        uint GetLimitText();
        void SetLimitText(uint nVal);

        uint GetEventMask();
        uint SetEventMask(uint dwEventMask);

        void GetSel(out int nStartChar, out int nEndChar);

        void SetSel(int nStartChar, int nEndChar);

        int GetSelLength();

        bool GetNoHideSel();
        void SetNoHideSel(bool bNoHideSel);

        bool GetReadOnly();

        void SetReadOnly(bool fReadOnly);

        void SetFocus();

        bool GetFocusFlag();

        bool IsInPlaceActive();

        bool IsTopMostHost();

        /// <summary>
        /// Each effect call pairs a mask, which chooses the effect bits that apply, with an effect
        /// value that gives their state.
        /// </summary>
        void SetCharEffect(uint dwMask, uint dwEffect);
        void SetCharSuperSubEffect(uint dwMask, uint dwEffect);

        void CleanCharEffect(uint dwMask, uint dwEffect);

        /// <summary>
        /// Heights are in twips, twentieths of a point, so a value of 240 means 12-point text.
        /// </summary>
        void SetTwipsHeight(int yHeight);

        void SetAutoColorPick();

        void SetColorPick(Color cr);

        void SetAutoBackColorPick();

        void SetBackColorPick(Color cr);

        void SetParaAlign(ushort wAlign);
        /// <summary>
        /// Returns a three-state CheckState instead of a bool, so Indeterminate is available
        /// besides Checked and Unchecked.
        /// </summary>
        CheckState GetUpdateCharEffect(uint dwMask, uint dwEffect);
        CheckState GetUpdateCharSuperSubEffect(uint dwMask, uint dwEffect);

        CheckState GetUpdateParaAlign(ushort wAlign);

        int GetTwipsHeight();
        bool IsAutoColorPick();
        bool GetColorPick(out Color cr);

        bool IsAutoBackColorPick();
        bool GetBackColorPick(out Color cr);

        bool GetSelFaceName(out string strFaceName);
        bool GetSelCharset(out byte bCharSet);
        void SetSelFaceName(string strFaceName);
        void SetSelCharset(byte bCharSet);

        void ApplyRegularText();

        bool CanUndo();

        bool CanRedo();

        /// <summary>
        /// The bool reports whether an action type was obtained, and the type itself comes out
        /// through action.
        /// </summary>
        bool GetUndoActionType(out UndoNameId action);

        bool GetRedoActionType(out UndoNameId action);

        bool Undo();

        bool Redo();

        void EmptyUndoBuffer();

        bool GetModify();

        void SetModify(bool bModified);

        bool GetWordWrap();

        void SetWordWrap(bool bWordWrap);

        /// <summary>
        /// Zoom is a ratio of two unsigned integers, so numerator 3 over denominator 2 stands for
        /// 150 percent.
        /// </summary>
        bool GetCurrentZoom(out uint numerator, out uint denominator);

        bool SetCurrentZoom(uint numerator, uint denominator);

        /// <summary>
        /// Locking and unlocking are paired calls that return an int, and IsLockedUpdate reports
        /// the current state. Selection-change notifications follow the same pattern.
        /// </summary>
        int LockUpdate();
        int UnlockUpdate();
        bool IsLockedUpdate();

        int LockSelChangeNotify();
        int UnlockSelChangeNotify();
        bool IsLockedSelChangeNotify();

        bool IsTransparent();
        void SetTransparent(bool bTransparent);

        Color GetBgColor();

        Color GetBacgroungColor();

        Color GetDefaultBorderColor();

        void SetDefaultBorderColor(Color borderColor);

        Color GetDefaultTopmostBorderColor();

        void SetDefaultTopmostBorderColor(Color borderColor);

        void RequestResize();

        RECT_GC GetGCRect();   // Returns our rect
        RECT_GC GetTxClientRect();   // Returns our rect

        // HitTest function - point is in client coordinates
        HitType HitTest(int x, int y);

        // The tolerance when hit testing the border (client pixels)
        uint BorderHitTolerance { get; set; }

        // Paint our border if the color is set
        void OnPaintBorderReq(System.Drawing.Graphics g, Color borderColor, int PenWidth, int BorderGap);

        // Handle a paint event when we're windowless
        void OnPaintReq(Graphics g, RECT_GC pUpdateRect);

        /// <summary>
        /// This OnPaintReq overload also takes a border colour, pen width and gap, the same values
        /// that OnPaintBorderReq accepts.
        /// </summary>
        void OnPaintReq(Graphics g, RECT_GC pUpdateRect, Color borderColor, int PenWidth, int BorderGap);

        void OnPaintReqBorderColorEmpty(Graphics g, RECT_GC pUpdateRect);

        void Invalidate();
        void Cut();
        void Copy();
        void Paste();
        void Clear();
        void Delete();
        void PutCharacter(char ch);

        /// <summary>
        /// RTF can be written into a caller's Stream or returned as a string through an out
        /// parameter, and bSelection limits it to the selection. Both forms return a long.
        /// </summary>
        long GetRtfContents(bool bSelection, bool bGetAsUnicode, Stream writeTo);

        long GetRtfContents(bool bSelection, bool bGetAsUnicode, out string strResult);

        /// <summary>
        /// Loading accepts either a Stream or a string, with a flag that says whether the content
        /// is Unicode, and reports its outcome as a bool.
        /// </summary>
        bool SetRtfContents(Stream readFrom, bool bIsUnicode);
        bool SetRtfContents(string strContents, bool bUnicode);


        /// <summary>
        /// These are the plain-text counterparts of the RTF methods above, with the same parameters
        /// and return types.
        /// </summary>
        long GetTextContents(bool bSelection, bool bGetAsUnicode, Stream writeTo);

        long GetTextContents(bool bSelection, bool bGetAsUnicode, out string strResult);

        bool SetTextContents(Stream readFrom, bool bIsUnicode);
        bool SetTextContents(string strContents, bool bUnicode);


    }
}
