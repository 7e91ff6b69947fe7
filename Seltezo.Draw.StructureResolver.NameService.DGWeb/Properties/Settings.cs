namespace Seltezo.Draw.StructureResolver.NameService.DGWeb.Properties {
    using System.Configuration;

    // The DiscoveryGate service address and the host name whose DNS lookup tells DG.cs that the network
    // is there (application settings, read from the host program's .config); the address that lookup
    // gave last (user setting, saved by DG.cs).
    public sealed class Settings : ApplicationSettingsBase {
        public static Settings Default { get; } = (Settings)Synchronized(new Settings());

        [ApplicationScopedSetting, SpecialSetting(SpecialSetting.WebServiceUrl)]
        [DefaultSettingValue("https://www.structure-service.example/webservice/1.1/DGWS")]
        public string DGWeb_com_discoverygate_www_DiscoveryGate => (string)this["DGWeb_com_discoverygate_www_DiscoveryGate"];

        [ApplicationScopedSetting, DefaultSettingValue("www.structure-service.example")]
        public string ConnectionTestFQDN => (string)this["ConnectionTestFQDN"];

        [UserScopedSetting, DefaultSettingValue("")]
        public string ConnectionTestIP { get => (string)this["ConnectionTestIP"]; set => this["ConnectionTestIP"] = value; }
    }
}
