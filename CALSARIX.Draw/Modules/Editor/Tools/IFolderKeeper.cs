/*
 * Declares folder bookkeeping: adding a Folder with a bool result, removing one, and saving, which
 * also returns a bool.
 */
using System.ComponentModel;

namespace CALSARIX.Draw.Modules.Editor.Tools
{
    [EditorBrowsable(EditorBrowsableState.Never)]
    public interface IFolderKeeper
    {
        bool AddFolder(Folder folder);

        void RemoveFolder(Folder folder);

        bool SaveFolder();
    }
}
