namespace Seltezo.Draw.StructureResolver.NameService.DGWeb.com.discoverygate.www {
    using System.Diagnostics;
    using System.Xml.Serialization;

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.7.3190.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://webservice.discoverygate.com/types")]
    public partial class Availability : ExtendedSourceProperties {

        private Product[] productsField;

        private Company[] suppliersField;

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute("products", Form=System.Xml.Schema.XmlSchemaForm.Unqualified, IsNullable=true)]
        public Product[] products {
            get {
                return this.productsField;
            }
            set {
                this.productsField = value;
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute("suppliers", Form=System.Xml.Schema.XmlSchemaForm.Unqualified, IsNullable=true)]
        public Company[] suppliers {
            get {
                return this.suppliersField;
            }
            set {
                this.suppliersField = value;
            }
        }
    }

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.7.3190.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://webservice.discoverygate.com/types")]
    public partial class RxnReactant : capped {

        private string gradeField;

        private long idxField;

        private bool idxFieldSpecified;

        private string mdlnumberField;

        private Molecule[] moleculeField;

        private long molregnoField;

        private bool molregnoFieldSpecified;

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string grade {
            get {
                return this.gradeField;
            }
            set {
                this.gradeField = value;
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public long idx {
            get {
                return this.idxField;
            }
            set {
                this.idxField = value;
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool idxSpecified {
            get {
                return this.idxFieldSpecified;
            }
            set {
                this.idxFieldSpecified = value;
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string mdlnumber {
            get {
                return this.mdlnumberField;
            }
            set {
                this.mdlnumberField = value;
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute("molecule", Form=System.Xml.Schema.XmlSchemaForm.Unqualified, IsNullable=true)]
        public Molecule[] molecule {
            get {
                return this.moleculeField;
            }
            set {
                this.moleculeField = value;
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public long molregno {
            get {
                return this.molregnoField;
            }
            set {
                this.molregnoField = value;
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool molregnoSpecified {
            get {
                return this.molregnoFieldSpecified;
            }
            set {
                this.molregnoFieldSpecified = value;
            }
        }
    }

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.7.3190.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://webservice.discoverygate.com/types")]
    public partial class Molecule : MoleculeId {

        private Reaction[] asProductField;

        private Reaction[] asReactantField;

        private Availability[] availabilityField;

        private Carcinogenic[] carcinogenicField;

        private float clogpField;

        private bool clogpFieldSpecified;

        private Datasource datasourceField;

        private bool datasourceFieldSpecified;

        private Drug[] drugsField;

        private ExternalSource[] externalField;

        private long hacceptorsField;

        private bool hacceptorsFieldSpecified;

        private long hdonorsField;

        private bool hdonorsFieldSpecified;

        private Medicinal[] medicinalField;

        private string molformulaField;

        private float molweightField;

        private bool molweightFieldSpecified;

        private float molweightFragField;

        private bool molweightFragFieldSpecified;

        private Names[] namesField;

        private string nemakeyField;

        private string nemakeystatusField;

        private ChemicalProperty[] propertiesField;

        private long rule5Field;

        private bool rule5FieldSpecified;

        private Screening[] screeningField;

        private SourceSummary3D[] source3DField;

        private SourceSummary[] sourceSummaryField;

        private System.DateTime strmoddateField;

        private bool strmoddateFieldSpecified;

        private string structureField;

        private long tdfField;

        private bool tdfFieldSpecified;

        private Toxicity[] toxicityField;

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute("asProduct", Form=System.Xml.Schema.XmlSchemaForm.Unqualified, IsNullable=true)]
        public Reaction[] asProduct {
            get {
                return this.asProductField;
            }
            set {
                this.asProductField = value;
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute("asReactant", Form=System.Xml.Schema.XmlSchemaForm.Unqualified, IsNullable=true)]
        public Reaction[] asReactant {
            get {
                return this.asReactantField;
            }
            set {
                this.asReactantField = value;
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute("availability", Form=System.Xml.Schema.XmlSchemaForm.Unqualified, IsNullable=true)]
        public Availability[] availability {
            get {
                return this.availabilityField;
            }
            set {
                this.availabilityField = value;
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute("carcinogenic", Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public Carcinogenic[] carcinogenic {
            get {
                return this.carcinogenicField;
            }
            set {
                this.carcinogenicField = value;
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public float clogp {
            get {
                return this.clogpField;
            }
            set {
                this.clogpField = value;
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool clogpSpecified {
            get {
                return this.clogpFieldSpecified;
            }
            set {
                this.clogpFieldSpecified = value;
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public Datasource datasource {
            get {
                return this.datasourceField;
            }
            set {
                this.datasourceField = value;
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool datasourceSpecified {
            get {
                return this.datasourceFieldSpecified;
            }
            set {
                this.datasourceFieldSpecified = value;
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute("drugs", Form=System.Xml.Schema.XmlSchemaForm.Unqualified, IsNullable=true)]
        public Drug[] drugs {
            get {
                return this.drugsField;
            }
            set {
                this.drugsField = value;
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute("external", Form=System.Xml.Schema.XmlSchemaForm.Unqualified, IsNullable=true)]
        public ExternalSource[] external {
            get {
                return this.externalField;
            }
            set {
                this.externalField = value;
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public long hacceptors {
            get {
                return this.hacceptorsField;
            }
            set {
                this.hacceptorsField = value;
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool hacceptorsSpecified {
            get {
                return this.hacceptorsFieldSpecified;
            }
            set {
                this.hacceptorsFieldSpecified = value;
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public long hdonors {
            get {
                return this.hdonorsField;
            }
            set {
                this.hdonorsField = value;
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool hdonorsSpecified {
            get {
                return this.hdonorsFieldSpecified;
            }
            set {
                this.hdonorsFieldSpecified = value;
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute("medicinal", Form=System.Xml.Schema.XmlSchemaForm.Unqualified, IsNullable=true)]
        public Medicinal[] medicinal {
            get {
                return this.medicinalField;
            }
            set {
                this.medicinalField = value;
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string molformula {
            get {
                return this.molformulaField;
            }
            set {
                this.molformulaField = value;
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public float molweight {
            get {
                return this.molweightField;
            }
            set {
                this.molweightField = value;
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool molweightSpecified {
            get {
                return this.molweightFieldSpecified;
            }
            set {
                this.molweightFieldSpecified = value;
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public float molweightFrag {
            get {
                return this.molweightFragField;
            }
            set {
                this.molweightFragField = value;
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool molweightFragSpecified {
            get {
                return this.molweightFragFieldSpecified;
            }
            set {
                this.molweightFragFieldSpecified = value;
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute("names", Form=System.Xml.Schema.XmlSchemaForm.Unqualified, IsNullable=true)]
        public Names[] names {
            get {
                return this.namesField;
            }
            set {
                this.namesField = value;
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string nemakey {
            get {
                return this.nemakeyField;
            }
            set {
                this.nemakeyField = value;
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string nemakeystatus {
            get {
                return this.nemakeystatusField;
            }
            set {
                this.nemakeystatusField = value;
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute("properties", Form=System.Xml.Schema.XmlSchemaForm.Unqualified, IsNullable=true)]
        public ChemicalProperty[] properties {
            get {
                return this.propertiesField;
            }
            set {
                this.propertiesField = value;
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public long rule5 {
            get {
                return this.rule5Field;
            }
            set {
                this.rule5Field = value;
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool rule5Specified {
            get {
                return this.rule5FieldSpecified;
            }
            set {
                this.rule5FieldSpecified = value;
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute("screening", Form=System.Xml.Schema.XmlSchemaForm.Unqualified, IsNullable=true)]
        public Screening[] screening {
            get {
                return this.screeningField;
            }
            set {
                this.screeningField = value;
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute("source3D", Form=System.Xml.Schema.XmlSchemaForm.Unqualified, IsNullable=true)]
        public SourceSummary3D[] source3D {
            get {
                return this.source3DField;
            }
            set {
                this.source3DField = value;
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute("sourceSummary", Form=System.Xml.Schema.XmlSchemaForm.Unqualified, IsNullable=true)]
        public SourceSummary[] sourceSummary {
            get {
                return this.sourceSummaryField;
            }
            set {
                this.sourceSummaryField = value;
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public System.DateTime strmoddate {
            get {
                return this.strmoddateField;
            }
            set {
                this.strmoddateField = value;
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool strmoddateSpecified {
            get {
                return this.strmoddateFieldSpecified;
            }
            set {
                this.strmoddateFieldSpecified = value;
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string structure {
            get {
                return this.structureField;
            }
            set {
                this.structureField = value;
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public long tdf {
            get {
                return this.tdfField;
            }
            set {
                this.tdfField = value;
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool tdfSpecified {
            get {
                return this.tdfFieldSpecified;
            }
            set {
                this.tdfFieldSpecified = value;
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute("toxicity", Form=System.Xml.Schema.XmlSchemaForm.Unqualified, IsNullable=true)]
        public Toxicity[] toxicity {
            get {
                return this.toxicityField;
            }
            set {
                this.toxicityField = value;
            }
        }
    }

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.7.3190.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://webservice.discoverygate.com/types")]
    public partial class Reaction : ReactionId {

        private RxnClassCode[] classCodesField;

        private Datasource datasourceField;

        private bool datasourceFieldSpecified;

        private long maxOverallYieldField;

        private bool maxOverallYieldFieldSpecified;

        private string structureField;

        private RxnVariation[] variationsField;

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute("classCodes", Form=System.Xml.Schema.XmlSchemaForm.Unqualified, IsNullable=true)]
        public RxnClassCode[] classCodes {
            get {
                return this.classCodesField;
            }
            set {
                this.classCodesField = value;
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public Datasource datasource {
            get {
                return this.datasourceField;
            }
            set {
                this.datasourceField = value;
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool datasourceSpecified {
            get {
                return this.datasourceFieldSpecified;
            }
            set {
                this.datasourceFieldSpecified = value;
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public long maxOverallYield {
            get {
                return this.maxOverallYieldField;
            }
            set {
                this.maxOverallYieldField = value;
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool maxOverallYieldSpecified {
            get {
                return this.maxOverallYieldFieldSpecified;
            }
            set {
                this.maxOverallYieldFieldSpecified = value;
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string structure {
            get {
                return this.structureField;
            }
            set {
                this.structureField = value;
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute("variations", Form=System.Xml.Schema.XmlSchemaForm.Unqualified, IsNullable=true)]
        public RxnVariation[] variations {
            get {
                return this.variationsField;
            }
            set {
                this.variationsField = value;
            }
        }
    }

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.7.3190.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://webservice.discoverygate.com/types")]
    public partial class RxnClassCode {

        private string broadField;

        private long idxField;

        private bool idxFieldSpecified;

        private string mediumField;

        private string narrowField;

        private string rxnmdlnumberField;

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string broad {
            get {
                return this.broadField;
            }
            set {
                this.broadField = value;
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public long idx {
            get {
                return this.idxField;
            }
            set {
                this.idxField = value;
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool idxSpecified {
            get {
                return this.idxFieldSpecified;
            }
            set {
                this.idxFieldSpecified = value;
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string medium {
            get {
                return this.mediumField;
            }
            set {
                this.mediumField = value;
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string narrow {
            get {
                return this.narrowField;
            }
            set {
                this.narrowField = value;
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string rxnmdlnumber {
            get {
                return this.rxnmdlnumberField;
            }
            set {
                this.rxnmdlnumberField = value;
            }
        }
    }

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.7.3190.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://webservice.discoverygate.com/types")]
    public partial class RxnVariation : RxnVariationId {

        private RxnAuxMol[] auxMolsField;

        private RxnCitation[] citationsField;

        private string commentsField;

        private RxnCondition[] conditionsField;

        private string condtextField;

        private long conversionMaxField;

        private bool conversionMaxFieldSpecified;

        private long conversionMinField;

        private bool conversionMinFieldSpecified;

        private Datasource datasourceField;

        private bool datasourceFieldSpecified;

        private string isprimaryField;

        private string keyphrasesField;

        private long maxOverallYieldField;

        private bool maxOverallYieldFieldSpecified;

        private string methodField;

        private string nstepsField;

        private string operationField;

        private string phaseField;

        private RxnProduct[] productsField;

        private RxnReactant[] reactantsField;

        private RxnReference[] referencesField;

        private long refnoField;

        private bool refnoFieldSpecified;

        private string rxnsymField;

        private string rxntextField;

        private RxnScheme schemeField;

        private string ssCommentField;

        private string stoichiometryField;

        private string uKeyphrasesField;

        private string workupField;

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute("auxMols", Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public RxnAuxMol[] auxMols {
            get {
                return this.auxMolsField;
            }
            set {
                this.auxMolsField = value;
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute("citations", Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public RxnCitation[] citations {
            get {
                return this.citationsField;
            }
            set {
                this.citationsField = value;
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string comments {
            get {
                return this.commentsField;
            }
            set {
                this.commentsField = value;
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute("conditions", Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public RxnCondition[] conditions {
            get {
                return this.conditionsField;
            }
            set {
                this.conditionsField = value;
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string condtext {
            get {
                return this.condtextField;
            }
            set {
                this.condtextField = value;
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public long conversionMax {
            get {
                return this.conversionMaxField;
            }
            set {
                this.conversionMaxField = value;
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool conversionMaxSpecified {
            get {
                return this.conversionMaxFieldSpecified;
            }
            set {
                this.conversionMaxFieldSpecified = value;
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public long conversionMin {
            get {
                return this.conversionMinField;
            }
            set {
                this.conversionMinField = value;
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool conversionMinSpecified {
            get {
                return this.conversionMinFieldSpecified;
            }
            set {
                this.conversionMinFieldSpecified = value;
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public Datasource datasource {
            get {
                return this.datasourceField;
            }
            set {
                this.datasourceField = value;
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool datasourceSpecified {
            get {
                return this.datasourceFieldSpecified;
            }
            set {
                this.datasourceFieldSpecified = value;
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string isprimary {
            get {
                return this.isprimaryField;
            }
            set {
                this.isprimaryField = value;
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string keyphrases {
            get {
                return this.keyphrasesField;
            }
            set {
                this.keyphrasesField = value;
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public long maxOverallYield {
            get {
                return this.maxOverallYieldField;
            }
            set {
                this.maxOverallYieldField = value;
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool maxOverallYieldSpecified {
            get {
                return this.maxOverallYieldFieldSpecified;
            }
            set {
                this.maxOverallYieldFieldSpecified = value;
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string method {
            get {
                return this.methodField;
            }
            set {
                this.methodField = value;
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string nsteps {
            get {
                return this.nstepsField;
            }
            set {
                this.nstepsField = value;
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string operation {
            get {
                return this.operationField;
            }
            set {
                this.operationField = value;
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string phase {
            get {
                return this.phaseField;
            }
            set {
                this.phaseField = value;
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute("products", Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public RxnProduct[] products {
            get {
                return this.productsField;
            }
            set {
                this.productsField = value;
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute("reactants", Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public RxnReactant[] reactants {
            get {
                return this.reactantsField;
            }
            set {
                this.reactantsField = value;
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute("references", Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public RxnReference[] references {
            get {
                return this.referencesField;
            }
            set {
                this.referencesField = value;
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public long refno {
            get {
                return this.refnoField;
            }
            set {
                this.refnoField = value;
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool refnoSpecified {
            get {
                return this.refnoFieldSpecified;
            }
            set {
                this.refnoFieldSpecified = value;
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string rxnsym {
            get {
                return this.rxnsymField;
            }
            set {
                this.rxnsymField = value;
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string rxntext {
            get {
                return this.rxntextField;
            }
            set {
                this.rxntextField = value;
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public RxnScheme scheme {
            get {
                return this.schemeField;
            }
            set {
                this.schemeField = value;
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string ssComment {
            get {
                return this.ssCommentField;
            }
            set {
                this.ssCommentField = value;
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string stoichiometry {
            get {
                return this.stoichiometryField;
            }
            set {
                this.stoichiometryField = value;
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string UKeyphrases {
            get {
                return this.uKeyphrasesField;
            }
            set {
                this.uKeyphrasesField = value;
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string workup {
            get {
                return this.workupField;
            }
            set {
                this.workupField = value;
            }
        }
    }

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.7.3190.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://webservice.discoverygate.com/types")]
    public partial class RxnAuxMol : capped {

        private string gradeField;

        private long idxField;

        private bool idxFieldSpecified;

        private string mdlnumberField;

        private Molecule[] moleculeField;

        private long molregnoField;

        private bool molregnoFieldSpecified;

        private string roleField;

        private long stepnoField;

        private bool stepnoFieldSpecified;

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string grade {
            get {
                return this.gradeField;
            }
            set {
                this.gradeField = value;
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public long idx {
            get {
                return this.idxField;
            }
            set {
                this.idxField = value;
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool idxSpecified {
            get {
                return this.idxFieldSpecified;
            }
            set {
                this.idxFieldSpecified = value;
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string mdlnumber {
            get {
                return this.mdlnumberField;
            }
            set {
                this.mdlnumberField = value;
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute("molecule", Form=System.Xml.Schema.XmlSchemaForm.Unqualified, IsNullable=true)]
        public Molecule[] molecule {
            get {
                return this.moleculeField;
            }
            set {
                this.moleculeField = value;
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public long molregno {
            get {
                return this.molregnoField;
            }
            set {
                this.molregnoField = value;
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool molregnoSpecified {
            get {
                return this.molregnoFieldSpecified;
            }
            set {
                this.molregnoFieldSpecified = value;
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string role {
            get {
                return this.roleField;
            }
            set {
                this.roleField = value;
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public long stepno {
            get {
                return this.stepnoField;
            }
            set {
                this.stepnoField = value;
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool stepnoSpecified {
            get {
                return this.stepnoFieldSpecified;
            }
            set {
                this.stepnoFieldSpecified = value;
            }
        }
    }
}
