/*
 * Declares a readable and writable GenericEditorTool slot, hidden from IntelliSense.
 */
using System.ComponentModel;
using CALSARIX.Draw.Modules.Editor.Tools;

namespace CALSARIX.Draw.Interfaces
{
    [EditorBrowsable(EditorBrowsableState.Never)]
    public interface IToolKeeper
    {
        GenericEditorTool GenericTool { get; set; }
    }
}
