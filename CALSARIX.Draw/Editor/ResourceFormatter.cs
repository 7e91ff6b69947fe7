using System.Resources;

namespace CALSARIX.Draw.Utils
{
    /// <summary>
    /// Looks up the editor's message strings (the mdlstrings resources) for the current UI
    /// culture; an unknown key, or a build without the resources, gives the key itself.
    /// </summary>
    internal static class ResourceFormatter
    {
        /// <summary>The string with {0}, {1} … filled from args.</summary>
        public static string GetString(string key, params object[] args)
        {
            string s = GetString(key);
            try { return args == null || args.Length == 0 ? s : string.Format(s, args); }
            catch (System.FormatException) { return s; }
        }

        public static string GetString(string key)
        {
            try
            {
                return CALSARIX.Draw.Editor.mdlstrings.ResourceManager.GetString(key, CALSARIX.Draw.Editor.mdlstrings.Culture) ?? key;
            }
            catch (MissingManifestResourceException)
            {
                return key;
            }
        }
    }
}
