/*
 * Declares a void delegate that takes a single GenericEditorTool argument.
 */
using System.ComponentModel;
using CALSARIX.Draw.Chemistry;
using CALSARIX.Draw.Modules.Editor.Tools;

namespace CALSARIX.Draw.Modules.Editor
{
    [EditorBrowsable(EditorBrowsableState.Never)]
    public delegate void GenericToolChangeEventHandler(GenericEditorTool gt);
}
