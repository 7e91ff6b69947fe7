/*
 * Names what is done to a selection, with Empty as the default value 0.
 */
using System.ComponentModel;

namespace CALSARIX.Draw.Modules.Editor
{
    public enum SelectionActionType
    {
        Empty,
        Cut,
        Copy,
        Delete,
        Duplicate
    }
}
