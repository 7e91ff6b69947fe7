/*
 * Selects the search mode, SSS or ExactMatch, whose values are 0 and 1.
 */
namespace CALSARIX.Draw.Modules.Editor.Dialogs.SDFUtility
{
    public enum SearchCriteria
    {
        SSS,
        ExactMatch
    }
}
