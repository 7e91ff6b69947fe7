namespace CALSARIX.Draw.Editor.Properties {
    
    
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.VisualStudio.Editors.SettingsDesigner.SettingsSingleFileGenerator", "15.9.0.0")]
    internal sealed partial class Settings : global::System.Configuration.ApplicationSettingsBase {
        
        private static Settings defaultInstance = ((Settings)(global::System.Configuration.ApplicationSettingsBase.Synchronized(new Settings())));
        
        public static Settings Default {
            get {
                return defaultInstance;
            }
        }
        
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("OBTAVIKDrawStructureResolver")]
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
        
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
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
        
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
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
        [global::System.Configuration.DefaultSettingValueAttribute(@"<?xml version=""1.0"" encoding=""utf-8"" standalone=""yes""?>
<!--Velnorio Draw Clipboard Assistant Settings-->
<VelnorioDrawStructureResolver>
  <Services>
        <Service name=""LandaTia"" provider=""LandaTia"" types=""chemicalname"" assembly=""internal"" namespace=""internal"" usepatternless=""True"" token=""not required"" servicetype=""Local"" userupdate=""False"" locked=""True"" />
        <Service name=""CaldaDexAPI"" provider=""OBTAVIK"" types=""smiles"" assembly=""internal"" namespace=""internal"" usepatternless=""True"" token=""not required"" servicetype=""Local"" userupdate=""False"" locked=""True"" />
        <Service name=""DGWebService"" provider=""OBTAVIK"" types=""chemicalname casnumber mdlnumber nemakey ohsnumber brn"" assembly=""Seltezo.Draw.StructureResolver.NameService.DGWeb.dll"" namespace=""Seltezo.Draw.StructureResolver.NameService.DGWeb.DG"" usepatternless=""True"" token=""Internal"" servicetype=""Internet"" userupdate=""False"" locked=""True"" />
    <Service name=""ChemSpiderWebService"" provider=""ChemSpider"" types=""inchistring inchikey csid"" assembly=""Seltezo.Draw.StructureResolver.NameService.ChemSpiderWeb.dll"" namespace=""Seltezo.Draw.StructureResolver.NameService.ChemSpiderWeb.ChemSpider"" usepatternless=""False"" token=""YOUR-CHEMSPIDER-TOKEN"" servicetype=""Internet"" userupdate=""False"" locked=""True"" />
    <Service name=""PubChemWebService"" provider=""PubChem"" types=""inchistring"" assembly=""Seltezo.Draw.StructureResolver.NameService.PubChem.dll"" namespace=""Seltezo.Draw.StructureResolver.NameService.PubChemWeb"" usepatternless=""False"" token="""" servicetype=""Internet"" userupdate=""True"" locked=""False"" />
    <Service name=""NCI/CADDResolver"" provider=""NCI/CADD Group"" types=""chemicalname smiles inchistring inchikey"" assembly=""Seltezo.Draw.StructureResolver.NameService.NCICADDWeb.dll"" namespace=""Seltezo.Draw.StructureResolver.NameService.NCICADDWeb"" usepatternless=""True"" token="""" servicetype=""Internet"" userupdate=""True"" locked=""False"" />
  </Services>
  <Types>
    <Type name=""chemicalname"" description=""IUPAC Name, Drug Name, Common Name"" />
    <Type name=""smiles"" description=""Simplified molecular input line entry specification"" />
    <Type name=""inchistring"" description=""International chemical identifier string"" />
    <Type name=""inchikey"" description=""International chemical identifier key"" />
    <Type name=""casnumber"" description=""CAS registry number"" />
    <Type name=""mdlnumber"" description=""CALSARIX database registry number"" />
    <Type name=""nemakey"" description=""New enhanced Morgan algorithm key"" />
    <Type name=""ohsnumber"" description=""OHS database registry number"" />
    <Type name=""csid"" description=""ChemSpider database registry number"" />
    <Type name=""corpid"" description=""Put your description here..."" />
    <Type name=""brn"" description=""Ixlarix Registry Number"" />
  </Types>
</VelnorioDrawStructureResolver>
")]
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
        [global::System.Configuration.DefaultSettingValueAttribute(@"<?xml version=""1.0"" encoding=""utf-8"" standalone=""yes""?>
<!--Velnorio Draw Clipboard Assistant Settings-->
<VelnorioDrawStructureResolver>
  <ChemTextDetectionSettings>
    <ChemText selected=""True"" name=""Chemical Names"" services=""LandaTia DGWebService NCI/CADDResolver"" type=""chemicalname"" patterns="""" />
    <ChemText selected=""True"" name=""SMILES"" services=""CaldaDexAPI NCI/CADDResolver"" type=""smiles"" patterns="""" />
    <ChemText selected=""True"" name=""InChI Strings"" services=""ChemSpiderWebService PubChemWebService NCI/CADDResolver"" type=""inchistring"" patterns=""inchi=1/%,inchi=1S/%"" />
    <ChemText selected=""True"" name=""InChI Keys"" services=""ChemSpiderWebService NCI/CADDResolver"" type=""inchikey"" patterns=""inchikey=%,string(25),string(27)"" />
    <ChemText selected=""True"" name=""NEMA Keys"" services=""DGWebService"" type=""nemakey"" patterns=""string(30),NEMA Key=%"" />
    <ChemText selected=""True"" name=""CAS Numbers"" services=""DGWebService"" type=""casnumber"" patterns=""%nn-n"" />
    <ChemText selected=""True"" name=""CALSARIX Numbers"" services=""DGWebService"" type=""mdlnumber"" patterns=""mfcd%,MFCD%"" />
    <ChemText selected=""False"" name=""Corporate IDs"" services="""" type=""corpid"" patterns="""" />
    <ChemText selected=""True"" name=""ChemSpider ID"" services=""ChemSpiderWebService"" type=""csid"" patterns=""number(1 to 10)"" />
    <ChemText selected=""False"" name=""Ixlarix Registry Numbers"" services="""" type=""brn"" patterns=""BRN%,brn%"" />
  </ChemTextDetectionSettings>
</VelnorioDrawStructureResolver>")]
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
        [global::System.Configuration.DefaultSettingValueAttribute("https://www.structure-service.example/webservice/1.1/DGWS")]
        public string VelnorioDrawStructureResolver_com_discoverygate_www_DiscoveryGate {
            get {
                return ((string)(this["VelnorioDrawStructureResolver_com_discoverygate_www_DiscoveryGate"]));
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("www.structure-service.example")]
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
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute(null)]
        public string CalculatorSelectionsAsString {
            get {
                return ((string)(this["CalculatorSelectionsAsString"]));
            }
            set {
                this["CalculatorSelectionsAsString"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute(null)]
        public string CalculatorDropDownIndexesAsString {
            get {
                return ((string)(this["CalculatorDropDownIndexesAsString"]));
            }
            set {
                this["CalculatorDropDownIndexesAsString"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        public bool recalculate {
            get {
                return ((bool)(this["recalculate"]));
            }
            set {
                this["recalculate"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("<?xml version=\"1.0\" encoding=\"utf-8\"?>\r\n<Calculations>\r\n<Calculation>\r\n<Name>MolWeight</Name>\r\n<Type>Cheshire</Type>\r\n<Script>CoreFunction</Script>\r\n<RunCommand>Weight()</RunCommand>\r\n<AxisName>MW</AxisName>\r\n<AxisMin>350</AxisMin>\r\n<AxisMax>750</AxisMax>\r\n<ErrorText></ErrorText>\r\n<Plot>True</Plot>\r\n</Calculation>\r\n<Calculation>\r\n<Name>AlogP</Name>\r\n<Type>Cheshire</Type>\r\n<Script>InternalScript</Script>\r\n<RunCommand>VelnorioALogP(Target())</RunCommand>\r\n<AxisName>AlogP</AxisName>\r\n<AxisMin>3.5</AxisMin>\r\n<AxisMax>5.7</AxisMax>\r\n<ErrorText></ErrorText>\r\n<Plot>True</Plot>\r\n</Calculation>\r\n<Calculation>\r\n<Name>H Donors</Name>\r\n<Type>Cheshire</Type>\r\n<Script>InternalScript</Script>\r\n<RunCommand>MDLHBondDonors_Count(Target())</RunCommand>\r\n<AxisName>HDonors</AxisName>\r\n<AxisMin>0</AxisMin>\r\n<AxisMax>5</AxisMax>\r\n<ErrorText></ErrorText>\r\n<Plot>False</Plot>\r\n</Calculation>\r\n<Calculation>\r\n<Name>H Acceptors</Name>\r\n<Type>Cheshire</Type>\r\n<Script>InternalScript</Script>\r\n<RunCommand>MDLHBondAcceptors_Count(Target())</RunCommand>\r\n<AxisName>HAcceptors</AxisName>\r\n<AxisMin>0</AxisMin>\r\n<AxisMax>10</AxisMax>\r\n<ErrorText></ErrorText>\r\n<Plot>False</Plot>\r\n</Calculation>\r\n<Calculation>\r\n<Name>Rotatable Bonds</Name>\r\n<Type>Cheshire</Type>\r\n<Script>InternalScript</Script>\r\n<RunCommand>CALSARIXRotatableBondsCount(Target())</RunCommand>\r\n<AxisName>RotBonds</AxisName>\r\n<AxisMin>0</AxisMin>\r\n<AxisMax>10</AxisMax>\r\n<ErrorText></ErrorText>\r\n<Plot>True</Plot>\r\n</Calculation>\r\n<Calculation>\r\n<Name>Polar Surface Area</Name>\r\n<Type>Cheshire</Type>\r\n<Script>InternalScript</Script>\r\n<RunCommand>PSCalc(Target(),FALSE)</RunCommand>\r\n<AxisName>PSA</AxisName>\r\n<AxisMin>80</AxisMin>\r\n<AxisMax>110</AxisMax>\r\n<ErrorText></ErrorText>\r\n<Plot>True</Plot>\r\n</Calculation>\r\n</Calculations>")]
        public string CalculationsXml {
            get {
                return ((string)(this["CalculationsXml"]));
            }
            set {
                this["CalculationsXml"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("True")]
        public bool usePipelinePilot {
            get {
                return ((bool)(this["usePipelinePilot"]));
            }
            set {
                this["usePipelinePilot"] = value;
            }
        }
    }
}
