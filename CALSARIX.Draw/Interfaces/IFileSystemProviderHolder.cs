/*
 * Declares a readable and writable FileSystemProvider slot for objects that hold one.
 */
using CALSARIX.Draw.Editor.EditorControl.actions;

namespace CALSARIX.Draw.Interfaces
{
    public interface IFileSystemProviderHolder
    {
        FileSystemProvider Provider { get; set; }
    }
}
