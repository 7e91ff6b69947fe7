/*
 * Declares a delegate with the standard EventHandler shape for edit events.
 */
using System;
using System.ComponentModel;

namespace CALSARIX.Draw.Modules.Editor.Tools
{
    [EditorBrowsable(EditorBrowsableState.Never)]
    public delegate void EditEventHandler(object sender, EventArgs e);
}
