namespace Seltezo.Draw.StructureResolver.NameService.DGWeb.com.discoverygate.www {
    using System;
    using System.Web.Services;
    using System.Diagnostics;
    using System.Xml.Serialization;

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.7.3056.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://webservice.discoverygate.com/types")]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(RxnVariation))]
    public partial class RxnVariationId : capped {
        
        private string mdlnumberField;
        
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string mdlnumber {
            get {
                return this.mdlnumberField;
            }
            set {
                this.mdlnumberField = value;
            }
        }

        public RxnVariationId()
        {
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.7.3056.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://webservice.discoverygate.com/types")]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(Reaction))]
    public partial class ReactionId : capped {
        
        private string rxnmdlnumberField;
        
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string rxnmdlnumber {
            get {
                return this.rxnmdlnumberField;
            }
            set {
                this.rxnmdlnumberField = value;
            }
        }

        public ReactionId()
        {
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.7.3056.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://webservice.discoverygate.com/types")]
    public partial class Product : capped {
        
        private string bulkFineField;
        
        private long catalogIdField;
        
        private bool catalogIdFieldSpecified;
        
        private long cdbregnoField;
        
        private bool cdbregnoFieldSpecified;
        
        private long companyIdField;
        
        private bool companyIdFieldSpecified;
        
        private Datasource datasourceField;
        
        private string newFlagField;
        
        private Package[] packagesField;
        
        private ProductData[] productDataField;
        
        private long productIdField;
        
        private bool productIdFieldSpecified;
        
        private long purityField;
        
        private bool purityFieldSpecified;
        
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string bulkFine {
            get {
                return this.bulkFineField;
            }
            set {
                this.bulkFineField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public long catalogId {
            get {
                return this.catalogIdField;
            }
            set {
                this.catalogIdField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool catalogIdSpecified {
            get {
                return this.catalogIdFieldSpecified;
            }
            set {
                this.catalogIdFieldSpecified = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public long cdbregno {
            get {
                return this.cdbregnoField;
            }
            set {
                this.cdbregnoField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool cdbregnoSpecified {
            get {
                return this.cdbregnoFieldSpecified;
            }
            set {
                this.cdbregnoFieldSpecified = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public long companyId {
            get {
                return this.companyIdField;
            }
            set {
                this.companyIdField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool companyIdSpecified {
            get {
                return this.companyIdFieldSpecified;
            }
            set {
                this.companyIdFieldSpecified = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public Datasource datasource {
            get {
                return this.datasourceField;
            }
            set {
                this.datasourceField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string newFlag {
            get {
                return this.newFlagField;
            }
            set {
                this.newFlagField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute("packages", Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public Package[] packages {
            get {
                return this.packagesField;
            }
            set {
                this.packagesField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute("productData", Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public ProductData[] productData {
            get {
                return this.productDataField;
            }
            set {
                this.productDataField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public long productId {
            get {
                return this.productIdField;
            }
            set {
                this.productIdField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool productIdSpecified {
            get {
                return this.productIdFieldSpecified;
            }
            set {
                this.productIdFieldSpecified = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public long purity {
            get {
                return this.purityField;
            }
            set {
                this.purityField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool puritySpecified {
            get {
                return this.purityFieldSpecified;
            }
            set {
                this.purityFieldSpecified = value;
            }
        }

        public Product()
        {
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.7.3056.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://webservice.discoverygate.com/types")]
    public partial class Package {
        
        private string ctnumField;
        
        private string currencyField;
        
        private Datasource datasourceField;
        
        private long lotsizeField;
        
        private bool lotsizeFieldSpecified;
        
        private float normpriceField;
        
        private bool normpriceFieldSpecified;
        
        private string notesField;
        
        private long packageIdField;
        
        private bool packageIdFieldSpecified;
        
        private float priceField;
        
        private bool priceFieldSpecified;
        
        private string priceStringField;
        
        private long productIdField;
        
        private bool productIdFieldSpecified;
        
        private long quantField;
        
        private bool quantFieldSpecified;
        
        private float quantityField;
        
        private bool quantityFieldSpecified;
        
        private string quantityStringField;
        
        private string unitsField;
        
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string ctnum {
            get {
                return this.ctnumField;
            }
            set {
                this.ctnumField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string currency {
            get {
                return this.currencyField;
            }
            set {
                this.currencyField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public Datasource datasource {
            get {
                return this.datasourceField;
            }
            set {
                this.datasourceField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public long lotsize {
            get {
                return this.lotsizeField;
            }
            set {
                this.lotsizeField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool lotsizeSpecified {
            get {
                return this.lotsizeFieldSpecified;
            }
            set {
                this.lotsizeFieldSpecified = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public float normprice {
            get {
                return this.normpriceField;
            }
            set {
                this.normpriceField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool normpriceSpecified {
            get {
                return this.normpriceFieldSpecified;
            }
            set {
                this.normpriceFieldSpecified = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string notes {
            get {
                return this.notesField;
            }
            set {
                this.notesField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public long packageId {
            get {
                return this.packageIdField;
            }
            set {
                this.packageIdField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool packageIdSpecified {
            get {
                return this.packageIdFieldSpecified;
            }
            set {
                this.packageIdFieldSpecified = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public float price {
            get {
                return this.priceField;
            }
            set {
                this.priceField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool priceSpecified {
            get {
                return this.priceFieldSpecified;
            }
            set {
                this.priceFieldSpecified = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string priceString {
            get {
                return this.priceStringField;
            }
            set {
                this.priceStringField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public long productId {
            get {
                return this.productIdField;
            }
            set {
                this.productIdField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool productIdSpecified {
            get {
                return this.productIdFieldSpecified;
            }
            set {
                this.productIdFieldSpecified = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public long quant {
            get {
                return this.quantField;
            }
            set {
                this.quantField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool quantSpecified {
            get {
                return this.quantFieldSpecified;
            }
            set {
                this.quantFieldSpecified = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public float quantity {
            get {
                return this.quantityField;
            }
            set {
                this.quantityField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool quantitySpecified {
            get {
                return this.quantityFieldSpecified;
            }
            set {
                this.quantityFieldSpecified = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string quantityString {
            get {
                return this.quantityStringField;
            }
            set {
                this.quantityStringField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string units {
            get {
                return this.unitsField;
            }
            set {
                this.unitsField = value;
            }
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.7.3056.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://webservice.discoverygate.com/types")]
    public partial class ProductData {
        
        private long propIdField;
        
        private bool propIdFieldSpecified;
        
        private string valueCharField;
        
        private string valueFlagField;
        
        private string valueNumericField;
        
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public long propId {
            get {
                return this.propIdField;
            }
            set {
                this.propIdField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool propIdSpecified {
            get {
                return this.propIdFieldSpecified;
            }
            set {
                this.propIdFieldSpecified = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string valueChar {
            get {
                return this.valueCharField;
            }
            set {
                this.valueCharField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string valueFlag {
            get {
                return this.valueFlagField;
            }
            set {
                this.valueFlagField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string valueNumeric {
            get {
                return this.valueNumericField;
            }
            set {
                this.valueNumericField = value;
            }
        }

        public ProductData()
        {
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.7.3056.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://webservice.discoverygate.com/types")]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(Toxicity))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(ExtendedSourceProperties))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(Screening))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(Medicinal))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(Drug))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(Chemseek))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(Availability))]
    public partial class SourceProperties : SourceId {
        
        private long cdbregnoField;
        
        private bool cdbregnoFieldSpecified;
        
        private float clogpField;
        
        private bool clogpFieldSpecified;
        
        private long hacceptorsField;
        
        private bool hacceptorsFieldSpecified;
        
        private long hdonorsField;
        
        private bool hdonorsFieldSpecified;
        
        private float molweightField;
        
        private bool molweightFieldSpecified;
        
        private float molweightFragField;
        
        private bool molweightFragFieldSpecified;
        
        private string nemakeyField;
        
        private long rule5Field;
        
        private bool rule5FieldSpecified;
        
        private string structureField;
        
        private long tdfField;
        
        private bool tdfFieldSpecified;
        
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public long cdbregno {
            get {
                return this.cdbregnoField;
            }
            set {
                this.cdbregnoField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool cdbregnoSpecified {
            get {
                return this.cdbregnoFieldSpecified;
            }
            set {
                this.cdbregnoFieldSpecified = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public float clogp {
            get {
                return this.clogpField;
            }
            set {
                this.clogpField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool clogpSpecified {
            get {
                return this.clogpFieldSpecified;
            }
            set {
                this.clogpFieldSpecified = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public long hacceptors {
            get {
                return this.hacceptorsField;
            }
            set {
                this.hacceptorsField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool hacceptorsSpecified {
            get {
                return this.hacceptorsFieldSpecified;
            }
            set {
                this.hacceptorsFieldSpecified = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public long hdonors {
            get {
                return this.hdonorsField;
            }
            set {
                this.hdonorsField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool hdonorsSpecified {
            get {
                return this.hdonorsFieldSpecified;
            }
            set {
                this.hdonorsFieldSpecified = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public float molweight {
            get {
                return this.molweightField;
            }
            set {
                this.molweightField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool molweightSpecified {
            get {
                return this.molweightFieldSpecified;
            }
            set {
                this.molweightFieldSpecified = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public float molweightFrag {
            get {
                return this.molweightFragField;
            }
            set {
                this.molweightFragField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool molweightFragSpecified {
            get {
                return this.molweightFragFieldSpecified;
            }
            set {
                this.molweightFragFieldSpecified = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string nemakey {
            get {
                return this.nemakeyField;
            }
            set {
                this.nemakeyField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public long rule5 {
            get {
                return this.rule5Field;
            }
            set {
                this.rule5Field = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool rule5Specified {
            get {
                return this.rule5FieldSpecified;
            }
            set {
                this.rule5FieldSpecified = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string structure {
            get {
                return this.structureField;
            }
            set {
                this.structureField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public long tdf {
            get {
                return this.tdfField;
            }
            set {
                this.tdfField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool tdfSpecified {
            get {
                return this.tdfFieldSpecified;
            }
            set {
                this.tdfFieldSpecified = value;
            }
        }

        public SourceProperties()
        {
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.7.3056.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://webservice.discoverygate.com/types")]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(SimilaritySourceResult))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(SourceSummary))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(SourceSummary3D))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(ChemicalProperty))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(Names))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(ExternalSource))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(Carcinogenic))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(ToxExperiment))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(SourceProperties))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(Toxicity))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(ExtendedSourceProperties))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(Screening))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(Medicinal))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(Drug))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(Chemseek))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(Availability))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(ExistenceResult))]
    public partial class SourceId : capped {
        
        private string compoundIdField;
        
        private Datasource datasourceField;
        
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string compoundId {
            get {
                return this.compoundIdField;
            }
            set {
                this.compoundIdField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public Datasource datasource {
            get {
                return this.datasourceField;
            }
            set {
                this.datasourceField = value;
            }
        }

        public SourceId()
        {
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.7.3056.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://webservice.discoverygate.com/types")]
    public partial class SimilaritySourceResult : SourceId {
        
        private long similarityPercentField;
        
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public long similarityPercent {
            get {
                return this.similarityPercentField;
            }
            set {
                this.similarityPercentField = value;
            }
        }

        public SimilaritySourceResult()
        {
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.7.3056.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://webservice.discoverygate.com/types")]
    public partial class SourceSummary : SourceId {
        
        private string bulkFineField;
        
        private string molformulaField;
        
        private string molnameField;
        
        private float molweightFragField;
        
        private bool molweightFragFieldSpecified;
        
        private string nemakeyField;
        
        private string structureField;
        
        private float molweightField;
        
        private bool molweightFieldSpecified;
        
        private string inchiStringField;
        
        private string inchiKeyField;
        
        public SourceSummary() {
            this.structureField = "";
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string bulkFine {
            get {
                return this.bulkFineField;
            }
            set {
                this.bulkFineField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string molformula {
            get {
                return this.molformulaField;
            }
            set {
                this.molformulaField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string molname {
            get {
                return this.molnameField;
            }
            set {
                this.molnameField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public float molweightFrag {
            get {
                return this.molweightFragField;
            }
            set {
                this.molweightFragField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool molweightFragSpecified {
            get {
                return this.molweightFragFieldSpecified;
            }
            set {
                this.molweightFragFieldSpecified = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string nemakey {
            get {
                return this.nemakeyField;
            }
            set {
                this.nemakeyField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        [System.ComponentModel.DefaultValueAttribute("")]
        public string structure {
            get {
                return this.structureField;
            }
            set {
                this.structureField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public float molweight {
            get {
                return this.molweightField;
            }
            set {
                this.molweightField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool molweightSpecified {
            get {
                return this.molweightFieldSpecified;
            }
            set {
                this.molweightFieldSpecified = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string inchiString {
            get {
                return this.inchiStringField;
            }
            set {
                this.inchiStringField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string inchiKey {
            get {
                return this.inchiKeyField;
            }
            set {
                this.inchiKeyField = value;
            }
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.7.3056.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://webservice.discoverygate.com/types")]
    public partial class SourceSummary3D : SourceId {
        
        private float ccRatioField;
        
        private bool ccRatioFieldSpecified;
        
        private string sourceField;
        
        private string structureField;
        
        private string warningField;
        
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public float ccRatio {
            get {
                return this.ccRatioField;
            }
            set {
                this.ccRatioField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool ccRatioSpecified {
            get {
                return this.ccRatioFieldSpecified;
            }
            set {
                this.ccRatioFieldSpecified = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string source {
            get {
                return this.sourceField;
            }
            set {
                this.sourceField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string structure {
            get {
                return this.structureField;
            }
            set {
                this.structureField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string warning {
            get {
                return this.warningField;
            }
            set {
                this.warningField = value;
            }
        }

        public SourceSummary3D()
        {
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.7.3056.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://webservice.discoverygate.com/types")]
    public partial class Names : SourceId {
        
        private NameType typeField;
        
        private bool typeFieldSpecified;
        
        private string[] valuesField;
        
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public NameType type {
            get {
                return this.typeField;
            }
            set {
                this.typeField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool typeSpecified {
            get {
                return this.typeFieldSpecified;
            }
            set {
                this.typeFieldSpecified = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute("values", Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string[] values {
            get {
                return this.valuesField;
            }
            set {
                this.valuesField = value;
            }
        }

        public Names()
        {
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.7.3056.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://webservice.discoverygate.com/types")]
    public partial class ExternalSource : SourceId {
        
        private string uRLField;
        
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string URL {
            get {
                return this.uRLField;
            }
            set {
                this.uRLField = value;
            }
        }

        public ExternalSource()
        {
        }
    }
}
