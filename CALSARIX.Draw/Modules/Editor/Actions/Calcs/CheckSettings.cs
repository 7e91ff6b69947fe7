/*
 * Holds one entry of the check run list: a command name that RunChemCheckAction.ValidateCheck
 * matches, its display text, and whether the entry is included.
 */
using System.ComponentModel;

namespace CALSARIX.Draw.Modules.Editor.Actions.Calcs
{
    [EditorBrowsable(EditorBrowsableState.Never)]
    internal class CheckSettings
    {
        internal bool Include = false;

        internal string Command = string.Empty;
        internal string Text = string.Empty;

        internal CheckSettings(string command, string text, bool include)
        {
            Command = command;
            Text = text;
            Include = include;
        }
    }
}
