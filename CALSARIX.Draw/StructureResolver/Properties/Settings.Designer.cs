namespace CALSARIX.Draw.StructureResolver.Properties {
    
    
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.VisualStudio.Editors.SettingsDesigner.SettingsSingleFileGenerator", "9.0" +
        ".0.0")]
    internal sealed partial class Settings : global::System.Configuration.ApplicationSettingsBase {
        
        private static Settings defaultInstance = ((Settings)(global::System.Configuration.ApplicationSettingsBase.Synchronized(new Settings())));
        
        public static Settings Default {
            get {
                return defaultInstance;
            }
        }
        
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("VelnorioDrawStructureResolver")]
        public string ApplicationName {
            get {
                return ((string)(this["ApplicationName"]));
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        public bool ConvertTexttoStructure {
            get {
                return ((bool)(this["ConvertTexttoStructure"]));
            }
            set {
                this["ConvertTexttoStructure"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("settings.xml")]
        public string SettingsFile {
            get {
                return ((string)(this["SettingsFile"]));
            }
            set {
                this["SettingsFile"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("services.xml")]
        public string ServicesFile {
            get {
                return ((string)(this["ServicesFile"]));
            }
            set {
                this["ServicesFile"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("True")]
        public bool PlaySound {
            get {
                return ((bool)(this["PlaySound"]));
            }
            set {
                this["PlaySound"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("default.xml")]
        public string DrawPreferencesFile {
            get {
                return ((string)(this["DrawPreferencesFile"]));
            }
            set {
                this["DrawPreferencesFile"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("www.google.com")]
        public string InternetConnectionTestURL {
            get {
                return ((string)(this["InternetConnectionTestURL"]));
            }
            set {
                this["InternetConnectionTestURL"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("80")]
        public int InternetConnectionTestPort {
            get {
                return ((int)(this["InternetConnectionTestPort"]));
            }
            set {
                this["InternetConnectionTestPort"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        public bool AutoSaveMolecules {
            get {
                return ((bool)(this["AutoSaveMolecules"]));
            }
            set {
                this["AutoSaveMolecules"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("")]
        public string AutoSaveFolder {
            get {
                return ((string)(this["AutoSaveFolder"]));
            }
            set {
                this["AutoSaveFolder"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("1")]
        public int AutosaveName {
            get {
                return ((int)(this["AutosaveName"]));
            }
            set {
                this["AutosaveName"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("")]
        public string IntranetConnectionTestIP {
            get {
                return ((string)(this["IntranetConnectionTestIP"]));
            }
            set {
                this["IntranetConnectionTestIP"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("")]
        public string IntranetConnectionTestFQDN {
            get {
                return ((string)(this["IntranetConnectionTestFQDN"]));
            }
            set {
                this["IntranetConnectionTestFQDN"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("<?xml version=\"1.0\" encoding=\"utf-8\" standalone=\"yes\"?>\r\n<!--Velnorio Draw" +
            " Clipboard Assistant Settings-->\r\n<VelnorioDrawStructureResolver>\r\n  <Services>\r\n" +
            "    <Service name=\"LandaTia\" provider=\"LandaTia\" types=\"chemicalname smiles\" assembly=\"internal\" namespace=\"internal\" usepatternless=\"True\" token=\"not required\" servicetype=\"Local\" userupdate=\"False\" locked=\"True\" />\r\n" +
            "    <Service name=\"CSInlineDecoder\" provider=\"Velnorio\" types=\"chimestring\" assembly=\"internal\" namespace=\"internal\" usepatternless=\"True\" token=\"not required\" servicetype=\"Local\" userupdate=\"False\" locked=\"True\" />\r\n" +
            "    <Service name=\"DGWebService\" provider=\"Velnorio\" types=\"chemicalname casnumber mdlnumber nemakey ohsnumber brn\" assembly=\"DGWeb.dll\" namespace=\"VelnorioDrawStructureResolver.NameService.DGWeb.DG\" usepatternless=\"True\" token=\"Internal\" servicetype=\"Internet\" userupdate=\"False\" locked=\"True\" />\r\n" +
            "    <Service name=\"ChemSpiderWebService\" provider=\"ChemSpider\" types=\"inchistring inchikey csid\" assembly=\"ChemSpiderWeb.dll\" namespace=\"VelnorioDrawStructureResolver.NameService.ChemSpiderWeb.ChemSpider\" usepatternless=\"False\" token=\"YOUR_CHEMSPIDER_TOKEN\" servicetype=\"Internet\" userupdate=\"False\" locked=\"True\" />\r\n" +
            "    <Service name=\"PubChemWebService\" provider=\"PubChem\" types=\"inchistring\" assembly=\"PubChem.dll\" namespace=\"VelnorioDrawStructureResolver.NameService.PubChemWeb\" usepatternless=\"False\" token=\"\" servicetype=\"Internet\" userupdate=\"True\" locked=\"False\" />\r\n" +
            "    <Service name=\"NCI/CADDResolver\" provider=\"NCI/CADD Group\" types=\"chemicalname smiles inchistring inchikey\" assembly=\"NCICADDWeb.dll\" namespace=\"VelnorioDrawStructureResolver.NameService.NCICADDWeb\" usepatternless=\"True\" token=\"\" servicetype=\"Internet\" userupdate=\"True\" locked=\"False\" />\r\n" +
            "  </Services>\r\n  <Types>\r\n" +
            "    <Type name=\"chemicalname\" description=\"IUPAC Name, Drug Name, Common Name\" />\r\n" +
            "    <Type name=\"chimestring\" description=\"CSInline encoded CT file\" />\r\n" +
            "    <Type name=\"smiles\" description=\"Simplified molecular input line entry specification\" />\r\n" +
            "    <Type name=\"inchistring\" description=\"International chemical identifier string\" />\r\n" +
            "    <Type name=\"inchikey\" description=\"International chemical identifier key\" />\r\n" +
            "    <Type name=\"casnumber\" description=\"CAS registry number\" />\r\n" +
            "    <Type name=\"mdlnumber\" description=\"CALSARIX database registry number\" />\r\n" +
            "    <Type name=\"nemakey\" description=\"New enhanced Morgan algorithm key\" />\r\n" +
            "    <Type name=\"ohsnumber\" description=\"OHS database registry number\" />\r\n" +
            "    <Type name=\"csid\" description=\"ChemSpider database registry number\" />\r\n" +
            "    <Type name=\"corpid\" description=\"Put your description here...\" />\r\n" +
            "    <Type name=\"brn\" description=\"Ixlarix Registry Number\" />\r\n" +
            "  </Types>\r\n</VelnorioDrawStructureResolver>")]
        public string ServicesXML {
            get {
                return ((string)(this["ServicesXML"]));
            }
            set {
                this["ServicesXML"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("<?xml version=\"1.0\" encoding=\"utf-8\" standalone=\"yes\"?>\r\n<!--Velnorio Draw" +
            " Clipboard Assistant Settings-->\r\n<VelnorioDrawStructureResolver>\r\n  <ChemTextDet" +
            "ectionSettings>\r\n    <ChemText selected=\"True\" name=\"Chemical Names\" services=" +
            "\"LandaTia DGWebService NCI/CADDResolver\" type=\"chemicalname\" patterns=\"\" />\r\n   " +
            " <ChemText selected=\"True\" name=\"ChimeString\" services=\"CSInlineDecoder\" type=" +
            "\"chimestring\" patterns=\"\" />\r\n    <ChemText selected=\"True\" name=\"SMILES\" servi" +
            "ces=\"LandaTia NCI/CADDResolver\" type=\"smiles\" patterns=\"\" />\r\n    <ChemText sele" +
            "cted=\"True\" name=\"InChI Strings\" services=\"ChemSpiderWebService PubChemWebService" +
            " NCI/CADDResolver\" type=\"inchistring\" patterns=\"inchi=1/%,inchi=1S/%\" />\r\n    <Ch" +
            "emText selected=\"True\" name=\"InChI Keys\" services=\"ChemSpiderWebService NCI/CADDRe" +
            "solver\" type=\"inchikey\" patterns=\"inchikey=%,string(25),string(27)\" />\r\n    <ChemTex" +
            "t selected=\"True\" name=\"NEMA Keys\" services=\"DGWebService\" type=\"nemakey\" pattern" +
            "s=\"string(30),NEMA Key=%\" />\r\n    <ChemText selected=\"True\" name=\"CAS Numbers\" serv" +
            "ices=\"DGWebService\" type=\"casnumber\" patterns=\"%nn-n\" />\r\n    <ChemText selected=" +
            "\"True\" name=\"CALSARIX Numbers\" services=\"DGWebService\" type=\"mdlnumber\" patterns=\"mfcd%" +
            ",MFCD%\" />\r\n    <ChemText selected=\"False\" name=\"Corporate IDs\" services=\"\" type=" +
            "\"corpid\" patterns=\"\" />\r\n    <ChemText selected=\"True\" name=\"ChemSpider ID\" service" +
            "s=\"ChemSpiderWebService\" type=\"csid\" patterns=\"number(1 to 10)\" />\r\n    <ChemText" +
            " selected=\"False\" name=\"Ixlarix Registry Numbers\" services=\"\" type=\"brn\" patterns" +
            "=\"BRN%,brn%\" />\r\n  </ChemTextDetectionSettings>\r\n</VelnorioDrawStructureResolver>")]
        public string SettingsXML {
            get {
                return ((string)(this["SettingsXML"]));
            }
            set {
                this["SettingsXML"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("C:\\Program Files\\Velnorio\\Velnorio Draw 3.2\\VelnorioDraw.exe")]
        public string VelnorioDrawMainExecutablePath {
            get {
                return ((string)(this["VelnorioDrawMainExecutablePath"]));
            }
            set {
                this["VelnorioDrawMainExecutablePath"] = value;
            }
        }
        
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.SpecialSettingAttribute(global::System.Configuration.SpecialSetting.WebServiceUrl)]
        [global::System.Configuration.DefaultSettingValueAttribute("https://www.structurelookup.example:443/webservice/1.0/DGWS")]
        public string VelnorioDrawStructureResolver_com_discoverygate_www_DiscoveryGate {
            get {
                return ((string)(this["VelnorioDrawStructureResolver_com_discoverygate_www_DiscoveryGate"]));
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("www.structurelookup.example")]
        public string AvailabilityConnectionTestFQDN {
            get {
                return ((string)(this["AvailabilityConnectionTestFQDN"]));
            }
            set {
                this["AvailabilityConnectionTestFQDN"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("203.0.113.10")]
        public string AvailabilityConnectionTestIP {
            get {
                return ((string)(this["AvailabilityConnectionTestIP"]));
            }
            set {
                this["AvailabilityConnectionTestIP"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("internal")]
        public string DGWSKey {
            get {
                return ((string)(this["DGWSKey"]));
            }
            set {
                this["DGWSKey"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("\"@$£=&^_!?<>|/\\~")]
        public string invalidCharacters {
            get {
                return ((string)(this["invalidCharacters"]));
            }
            set {
                this["invalidCharacters"] = value;
            }
        }
    }
}
