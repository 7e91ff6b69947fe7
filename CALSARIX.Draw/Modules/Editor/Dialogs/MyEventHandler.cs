/*
 * Declares a handler delegate that receives CancelEventArgs, so handlers can set Cancel.
 */
using System.ComponentModel;

namespace CALSARIX.Draw.Modules.Editor.Dialogs
{
    public delegate void MyEventHandler(object sender, CancelEventArgs e);
}
