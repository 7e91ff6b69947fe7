/*
 * Declares paste support, with a check that takes the candidate data and a paste that takes a
 * PasteAction, plus an EventHandler-shaped delegate.
 */
using System;
using System.ComponentModel;

namespace CALSARIX.Draw.Modules.Editor.Actions
{
    [EditorBrowsable(EditorBrowsableState.Never)]
    public delegate void ActionPerformedEventHandler(object sender, EventArgs e);

    [EditorBrowsable(EditorBrowsableState.Never)]
    public interface IPasteSupport
    {
        bool CanPaste(object infoData);
        bool Paste(PasteAction action);
    }
}
