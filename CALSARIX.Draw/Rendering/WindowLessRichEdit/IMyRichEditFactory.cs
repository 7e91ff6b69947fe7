using System.Drawing;
using System.Windows.Forms;
using CALSARIX.Draw.Foundation.Interfaces;

namespace CALSARIX.Draw.Rendering.WindowLessRichEdit
{
    public interface IMyRichEditFactory : IMyRichBaseFactory
    {
        /// <summary>
        /// Defaults used when new hosts are created; changing them later does not reformat existing
        /// hosts.
        /// </summary>
        string DefaultTextFont { get; set; }

        string DefaultFont { get; set; }

        /// <summary>
        /// DefaultFontSizeTwips and DefaultFontSizePoints describe one size, so 10pt is 200 twips.
        /// </summary>
        int DefaultFontSizeTwips { get; set; }

        float DefaultFontSizePoints { get; set; }

        bool DefaultFontMakeBold { get; set; }

        int DefaultAlignment { get; set; }

        bool DefaultFontMakeItalic { get; set; }

        bool DefaultFontMakeUnderline { get; set; }

        bool DefaultFontMakeStrikeout { get; set; }

        Color DefaultFontColorPick { get; set; }

        Color DefaultFontBackColorPick { get; set; }

        /// <summary>
        /// AllowEditFlag is needed because a host could be readonly yet still
        /// allowing editing. This can happen when the host is inside another one (FormulaEditor)
        /// if this the host is [1 2], the element 1 | 2 would return readonly == false,
        /// which is right. But first we need to select host FormulaEditor and then 1 | 2.
        /// This is because readonly == true and AllowEditFlag == true then we can select 1 | 2
        /// BUT this is an special case.
        /// In other cases readonly implies AllowEditFlag == false
        /// </summary>
        bool AllowEditFlag { get; set; }


        Cursor CursorForTextBox { get; set; }

        Cursor CursorOutOfTextBox { get; set; }
        int NewHostBorder { get; set; }

        void SetFocus();

        bool HasFocus();

        void StopEditingMode();

        bool IsEditingMode();

        /// <summary>
        /// Suspend and Restore should be paired, and IsEditingModeSuspended reports the state
        /// between them.
        /// </summary>
        bool SuspendEditingMode();

        bool IsEditingModeSuspended();

        bool RestoreEditingMode();

        void SetActiveControl(IMyRichEditCtrl pCtrl, bool bSetFocus);

        /// <summary>
        /// Returns the hit control through pCtrl, which is presumably null when the result is
        /// HIT_NONE.
        /// </summary>
        HitType HitTest(int x, int y, out IMyRichEditCtrl pCtrl);

        /// <summary>
        /// Works like HitTest but uses the current mouse position.
        /// </summary>
        HitType MouseHitTest(out IMyRichEditCtrl pCtrl);

        IMyRichEditCtrl GetCtrlAtItem(int nDex);

        IMyRichEditCtrl GetNextCtrl(IMyRichEditCtrl pCtrl);

        IMyRichEditCtrl GetPrevCtrl(IMyRichEditCtrl pCtrl);
    }
}
