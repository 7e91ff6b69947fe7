/*
 * Declares an internal window-procedure hook. Message is a struct taken by ref, so changes to it,
 * such as its Result, reach the caller.
 */
using System.Windows.Forms;

namespace CALSARIX.Draw.Rendering.WindowLessRichEdit
{
    internal interface ITextEditControl
    {
        void TxWindowProc(ref Message m);
    }
}
