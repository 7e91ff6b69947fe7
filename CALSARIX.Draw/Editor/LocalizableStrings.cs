/*
 * Holds named string constants for alignment undo naming, print warnings, preference and
 * abbreviation load errors, a missing-runtime notice and licence messages, each value an
 * identifier-like key.
 */
namespace CALSARIX.Draw.Editor
{
    internal class LocalizableStrings
    {
        internal const string AlignmentOptionsAction_UndoName = "AlignmentOptionsAction_UndoName";
        internal const string PrintAction_WarningText = "PrintAction_WarningText";
        internal const string PrintAction_WarningCaption = "PrintAction_WarningCaption";
        /// <summary>
        /// Several values differ from their constant names, so anything matching on the string must
        /// use the value, such as PrefLoad_Error here.
        /// </summary>
        internal const string DrawApp_PrefLoad_Error = "PrefLoad_Error";
        internal const string DrawApp_ErrorLoadAbbrev = "DrawApp_ErrorLoadAbbrev";
        internal const string DrawApp_MissingJSharp = "Missing_VJSharp";
        internal const string DrawApp_MissingJSharpTitle = "Missing_VJSharp_Title";
        internal const string DrawApp_BadOrNoLicenseMessage = "Bad_or_No_License_Msg";
        internal const string DrawApp_NoLicTitle = "No_Lic_Title";
        internal const string DrawApp_EmbedLicTitle = "Embed_Lic_Title";
    }
}
