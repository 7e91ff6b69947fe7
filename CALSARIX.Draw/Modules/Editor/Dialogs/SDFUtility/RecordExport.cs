/*
 * Chooses which records to export: all of them, the current one, or a range.
 */
namespace CALSARIX.Draw.Modules.Editor.Dialogs.SDFUtility
{
    public enum RecordExport
    {
        All,
        Current,
        Range
    }
}
