namespace Seltezo.Draw.StructureResolver.NameService.PubChemWeb.Properties {
    using System.Configuration;

    // The PubChem PUG SOAP service address (application setting, read from the host program's .config).
    public sealed class Settings : ApplicationSettingsBase {
        public static Settings Default { get; } = (Settings)Synchronized(new Settings());

        [ApplicationScopedSetting, SpecialSetting(SpecialSetting.WebServiceUrl)]
        [DefaultSettingValue("https://pubchem.ncbi.nlm.nih.gov/pug_soap/pug_soap.cgi")]
        public string PubChem_gov_nih_nlm_ncbi_pubchem_PUG => (string)this["PubChem_gov_nih_nlm_ncbi_pubchem_PUG"];
    }
}
