namespace Seltezo.Draw.StructureResolver.NameService.DGWeb.Properties {
    using System.Configuration;

    // The DiscoveryGate service address (application setting, read from the host program's .config),
    // and the host name whose DNS lookup tells DG.cs that the network is there (user settings).
    public sealed class Settings : ApplicationSettingsBase {
        public static Settings Default { get; } = (Settings)Synchronized(new Settings());

        [ApplicationScopedSetting, SpecialSetting(SpecialSetting.WebServiceUrl)]
        [DefaultSettingValue("https://www.structure-service.example/webservice/1.1/DGWS")]
        public string DGWeb_com_discoverygate_www_DiscoveryGate => (string)this["DGWeb_com_discoverygate_www_DiscoveryGate"];

        [UserScopedSetting, DefaultSettingValue("www.structure-service.example")]
        public string ConnectionTestFQDN { get => (string)this["ConnectionTestFQDN"]; set => this["ConnectionTestFQDN"] = value; }

        [UserScopedSetting, DefaultSettingValue("")]
        public string ConnectionTestIP { get => (string)this["ConnectionTestIP"]; set => this["ConnectionTestIP"] = value; }
    }
}
