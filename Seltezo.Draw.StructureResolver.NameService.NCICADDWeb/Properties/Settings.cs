namespace Seltezo.Draw.StructureResolver.NameService.NCICADDWeb.Properties {
    using System.Configuration;

    // The NCI/CADD resolver address, ending in /chemical/structure/ (application setting, read from the
    // host program's .config; the service had it as a constant).
    public sealed class Settings : ApplicationSettingsBase {
        public static Settings Default { get; } = (Settings)Synchronized(new Settings());

        [ApplicationScopedSetting, DefaultSettingValue("http://cactus.nci.nih.gov/chemical/structure/")]
        public string NCICADDWebUrl => (string)this["NCICADDWebUrl"];
    }
}
