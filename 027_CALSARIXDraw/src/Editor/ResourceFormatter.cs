using System.Resources;

namespace CALSARIX.Draw.Utils
{
    /// <summary>
    /// Looks up the editor's message strings (the mdlstrings resources) for the current UI
    /// culture; an unknown key, or a build without the resources, gives the key itself.
    /// </summary>
    internal static class ResourceFormatter
    {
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
