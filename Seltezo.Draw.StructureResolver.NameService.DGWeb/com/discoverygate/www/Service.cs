namespace Seltezo.Draw.StructureResolver.NameService.DGWeb.com.discoverygate.www {
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.7.3190.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://webservice.discoverygate.com/types")]
    public class RxnCitation : capped {
        
        private string authorField;
        
        private long docnoField;
        
        private bool docnoFieldSpecified;
        
        private string fullCitationField;
        
        private string journalCodenField;
        
        private string journalJrnlField;
        
        private string journalNoField;
        
        private string journalPgField;
        
        private string journalVolField;
        
        private long journalYearField;
        
        private bool journalYearFieldSpecified;
        
        private string languageField;
        
        private string locationField;
        
        private string openurlField;
        
        private string titleField;
        
        private RxnVariation[] variationsField;
        
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string author {
            get {
                return this.authorField;
            }
            set {
                this.authorField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public long docno {
            get {
                return this.docnoField;
            }
            set {
                this.docnoField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool docnoSpecified {
            get {
                return this.docnoFieldSpecified;
            }
            set {
                this.docnoFieldSpecified = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string fullCitation {
            get {
                return this.fullCitationField;
            }
            set {
                this.fullCitationField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string journalCoden {
            get {
                return this.journalCodenField;
            }
            set {
                this.journalCodenField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string journalJrnl {
            get {
                return this.journalJrnlField;
            }
            set {
                this.journalJrnlField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string journalNo {
            get {
                return this.journalNoField;
            }
            set {
                this.journalNoField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string journalPg {
            get {
                return this.journalPgField;
            }
            set {
                this.journalPgField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string journalVol {
            get {
                return this.journalVolField;
            }
            set {
                this.journalVolField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public long journalYear {
            get {
                return this.journalYearField;
            }
            set {
                this.journalYearField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool journalYearSpecified {
            get {
                return this.journalYearFieldSpecified;
            }
            set {
                this.journalYearFieldSpecified = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string language {
            get {
                return this.languageField;
            }
            set {
                this.languageField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string location {
            get {
                return this.locationField;
            }
            set {
                this.locationField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string openurl {
            get {
                return this.openurlField;
            }
            set {
                this.openurlField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string title {
            get {
                return this.titleField;
            }
            set {
                this.titleField = value;
            }
        }
        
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
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.7.3190.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://webservice.discoverygate.com/types")]
    public class RxnCondition {
        
        private string atmosphereField;
        
        private long equipmentSizeField;
        
        private bool equipmentSizeFieldSpecified;
        
        private long idxField;
        
        private bool idxFieldSpecified;
        
        private string mdlnumberField;
        
        private string otherField;
        
        private long phMaxField;
        
        private bool phMaxFieldSpecified;
        
        private long phMinField;
        
        private bool phMinFieldSpecified;
        
        private long pressureMaxField;
        
        private bool pressureMaxFieldSpecified;
        
        private long pressureMinField;
        
        private bool pressureMinFieldSpecified;
        
        private long stepnoField;
        
        private bool stepnoFieldSpecified;
        
        private long tempMaxField;
        
        private bool tempMaxFieldSpecified;
        
        private long tempMinField;
        
        private bool tempMinFieldSpecified;
        
        private long timeMaxField;
        
        private bool timeMaxFieldSpecified;
        
        private long timeMinField;
        
        private bool timeMinFieldSpecified;
        
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string atmosphere {
            get {
                return this.atmosphereField;
            }
            set {
                this.atmosphereField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public long equipmentSize {
            get {
                return this.equipmentSizeField;
            }
            set {
                this.equipmentSizeField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool equipmentSizeSpecified {
            get {
                return this.equipmentSizeFieldSpecified;
            }
            set {
                this.equipmentSizeFieldSpecified = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public long idx {
            get {
                return this.idxField;
            }
            set {
                this.idxField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool idxSpecified {
            get {
                return this.idxFieldSpecified;
            }
            set {
                this.idxFieldSpecified = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string mdlnumber {
            get {
                return this.mdlnumberField;
            }
            set {
                this.mdlnumberField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string other {
            get {
                return this.otherField;
            }
            set {
                this.otherField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public long phMax {
            get {
                return this.phMaxField;
            }
            set {
                this.phMaxField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool phMaxSpecified {
            get {
                return this.phMaxFieldSpecified;
            }
            set {
                this.phMaxFieldSpecified = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public long phMin {
            get {
                return this.phMinField;
            }
            set {
                this.phMinField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool phMinSpecified {
            get {
                return this.phMinFieldSpecified;
            }
            set {
                this.phMinFieldSpecified = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public long pressureMax {
            get {
                return this.pressureMaxField;
            }
            set {
                this.pressureMaxField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool pressureMaxSpecified {
            get {
                return this.pressureMaxFieldSpecified;
            }
            set {
                this.pressureMaxFieldSpecified = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public long pressureMin {
            get {
                return this.pressureMinField;
            }
            set {
                this.pressureMinField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool pressureMinSpecified {
            get {
                return this.pressureMinFieldSpecified;
            }
            set {
                this.pressureMinFieldSpecified = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public long stepno {
            get {
                return this.stepnoField;
            }
            set {
                this.stepnoField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool stepnoSpecified {
            get {
                return this.stepnoFieldSpecified;
            }
            set {
                this.stepnoFieldSpecified = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public long tempMax {
            get {
                return this.tempMaxField;
            }
            set {
                this.tempMaxField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool tempMaxSpecified {
            get {
                return this.tempMaxFieldSpecified;
            }
            set {
                this.tempMaxFieldSpecified = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public long tempMin {
            get {
                return this.tempMinField;
            }
            set {
                this.tempMinField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool tempMinSpecified {
            get {
                return this.tempMinFieldSpecified;
            }
            set {
                this.tempMinFieldSpecified = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public long timeMax {
            get {
                return this.timeMaxField;
            }
            set {
                this.timeMaxField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool timeMaxSpecified {
            get {
                return this.timeMaxFieldSpecified;
            }
            set {
                this.timeMaxFieldSpecified = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public long timeMin {
            get {
                return this.timeMinField;
            }
            set {
                this.timeMinField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool timeMinSpecified {
            get {
                return this.timeMinFieldSpecified;
            }
            set {
                this.timeMinFieldSpecified = value;
            }
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.7.3190.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://webservice.discoverygate.com/types")]
    public class RxnProduct : capped {
        
        private long bpPressMaxField;
        
        private bool bpPressMaxFieldSpecified;
        
        private long bpPressMinField;
        
        private bool bpPressMinFieldSpecified;
        
        private long bpTempMaxField;
        
        private bool bpTempMaxFieldSpecified;
        
        private long bpTempMinField;
        
        private bool bpTempMinFieldSpecified;
        
        private string classificationBroadField;
        
        private string classificationMediumField;
        
        private string classificationNarrowField;
        
        private long csMaxField;
        
        private bool csMaxFieldSpecified;
        
        private long csMinField;
        
        private bool csMinFieldSpecified;
        
        private long deMaxField;
        
        private bool deMaxFieldSpecified;
        
        private long deMinField;
        
        private bool deMinFieldSpecified;
        
        private long dsMaxField;
        
        private bool dsMaxFieldSpecified;
        
        private long dsMinField;
        
        private bool dsMinFieldSpecified;
        
        private long eeMaxField;
        
        private bool eeMaxFieldSpecified;
        
        private long eeMinField;
        
        private bool eeMinFieldSpecified;
        
        private string gradeField;
        
        private long idxField;
        
        private bool idxFieldSpecified;
        
        private string mdlnumberField;
        
        private Molecule[] moleculeField;
        
        private long molregnoField;
        
        private bool molregnoFieldSpecified;
        
        private long mpMaxField;
        
        private bool mpMaxFieldSpecified;
        
        private long mpMinField;
        
        private bool mpMinFieldSpecified;
        
        private long opMaxField;
        
        private bool opMaxFieldSpecified;
        
        private long opMinField;
        
        private bool opMinFieldSpecified;
        
        private long recrystMpRetMaxField;
        
        private bool recrystMpRetMaxFieldSpecified;
        
        private long recrystMpRetMinField;
        
        private bool recrystMpRetMinFieldSpecified;
        
        private long recrystPctRetMinField;
        
        private bool recrystPctRetMinFieldSpecified;
        
        private string recrystSolventField;
        
        private long recrystWtInMaxField;
        
        private bool recrystWtInMaxFieldSpecified;
        
        private long recrystWtInMinField;
        
        private bool recrystWtInMinFieldSpecified;
        
        private long recrystWtOutMaxField;
        
        private bool recrystWtOutMaxFieldSpecified;
        
        private long recrystWtOutMinField;
        
        private bool recrystWtOutMinFieldSpecified;
        
        private long yieldMaxField;
        
        private bool yieldMaxFieldSpecified;
        
        private long yieldMinField;
        
        private bool yieldMinFieldSpecified;
        
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public long bpPressMax {
            get {
                return this.bpPressMaxField;
            }
            set {
                this.bpPressMaxField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool bpPressMaxSpecified {
            get {
                return this.bpPressMaxFieldSpecified;
            }
            set {
                this.bpPressMaxFieldSpecified = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public long bpPressMin {
            get {
                return this.bpPressMinField;
            }
            set {
                this.bpPressMinField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool bpPressMinSpecified {
            get {
                return this.bpPressMinFieldSpecified;
            }
            set {
                this.bpPressMinFieldSpecified = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public long bpTempMax {
            get {
                return this.bpTempMaxField;
            }
            set {
                this.bpTempMaxField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool bpTempMaxSpecified {
            get {
                return this.bpTempMaxFieldSpecified;
            }
            set {
                this.bpTempMaxFieldSpecified = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public long bpTempMin {
            get {
                return this.bpTempMinField;
            }
            set {
                this.bpTempMinField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool bpTempMinSpecified {
            get {
                return this.bpTempMinFieldSpecified;
            }
            set {
                this.bpTempMinFieldSpecified = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string classificationBroad {
            get {
                return this.classificationBroadField;
            }
            set {
                this.classificationBroadField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string classificationMedium {
            get {
                return this.classificationMediumField;
            }
            set {
                this.classificationMediumField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string classificationNarrow {
            get {
                return this.classificationNarrowField;
            }
            set {
                this.classificationNarrowField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public long csMax {
            get {
                return this.csMaxField;
            }
            set {
                this.csMaxField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool csMaxSpecified {
            get {
                return this.csMaxFieldSpecified;
            }
            set {
                this.csMaxFieldSpecified = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public long csMin {
            get {
                return this.csMinField;
            }
            set {
                this.csMinField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool csMinSpecified {
            get {
                return this.csMinFieldSpecified;
            }
            set {
                this.csMinFieldSpecified = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public long deMax {
            get {
                return this.deMaxField;
            }
            set {
                this.deMaxField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool deMaxSpecified {
            get {
                return this.deMaxFieldSpecified;
            }
            set {
                this.deMaxFieldSpecified = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public long deMin {
            get {
                return this.deMinField;
            }
            set {
                this.deMinField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool deMinSpecified {
            get {
                return this.deMinFieldSpecified;
            }
            set {
                this.deMinFieldSpecified = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public long dsMax {
            get {
                return this.dsMaxField;
            }
            set {
                this.dsMaxField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool dsMaxSpecified {
            get {
                return this.dsMaxFieldSpecified;
            }
            set {
                this.dsMaxFieldSpecified = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public long dsMin {
            get {
                return this.dsMinField;
            }
            set {
                this.dsMinField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool dsMinSpecified {
            get {
                return this.dsMinFieldSpecified;
            }
            set {
                this.dsMinFieldSpecified = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public long eeMax {
            get {
                return this.eeMaxField;
            }
            set {
                this.eeMaxField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool eeMaxSpecified {
            get {
                return this.eeMaxFieldSpecified;
            }
            set {
                this.eeMaxFieldSpecified = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public long eeMin {
            get {
                return this.eeMinField;
            }
            set {
                this.eeMinField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool eeMinSpecified {
            get {
                return this.eeMinFieldSpecified;
            }
            set {
                this.eeMinFieldSpecified = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string grade {
            get {
                return this.gradeField;
            }
            set {
                this.gradeField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public long idx {
            get {
                return this.idxField;
            }
            set {
                this.idxField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool idxSpecified {
            get {
                return this.idxFieldSpecified;
            }
            set {
                this.idxFieldSpecified = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string mdlnumber {
            get {
                return this.mdlnumberField;
            }
            set {
                this.mdlnumberField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute("molecule", Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public Molecule[] molecule {
            get {
                return this.moleculeField;
            }
            set {
                this.moleculeField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public long molregno {
            get {
                return this.molregnoField;
            }
            set {
                this.molregnoField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool molregnoSpecified {
            get {
                return this.molregnoFieldSpecified;
            }
            set {
                this.molregnoFieldSpecified = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public long mpMax {
            get {
                return this.mpMaxField;
            }
            set {
                this.mpMaxField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool mpMaxSpecified {
            get {
                return this.mpMaxFieldSpecified;
            }
            set {
                this.mpMaxFieldSpecified = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public long mpMin {
            get {
                return this.mpMinField;
            }
            set {
                this.mpMinField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool mpMinSpecified {
            get {
                return this.mpMinFieldSpecified;
            }
            set {
                this.mpMinFieldSpecified = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public long opMax {
            get {
                return this.opMaxField;
            }
            set {
                this.opMaxField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool opMaxSpecified {
            get {
                return this.opMaxFieldSpecified;
            }
            set {
                this.opMaxFieldSpecified = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public long opMin {
            get {
                return this.opMinField;
            }
            set {
                this.opMinField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool opMinSpecified {
            get {
                return this.opMinFieldSpecified;
            }
            set {
                this.opMinFieldSpecified = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public long recrystMpRetMax {
            get {
                return this.recrystMpRetMaxField;
            }
            set {
                this.recrystMpRetMaxField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool recrystMpRetMaxSpecified {
            get {
                return this.recrystMpRetMaxFieldSpecified;
            }
            set {
                this.recrystMpRetMaxFieldSpecified = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public long recrystMpRetMin {
            get {
                return this.recrystMpRetMinField;
            }
            set {
                this.recrystMpRetMinField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool recrystMpRetMinSpecified {
            get {
                return this.recrystMpRetMinFieldSpecified;
            }
            set {
                this.recrystMpRetMinFieldSpecified = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public long recrystPctRetMin {
            get {
                return this.recrystPctRetMinField;
            }
            set {
                this.recrystPctRetMinField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool recrystPctRetMinSpecified {
            get {
                return this.recrystPctRetMinFieldSpecified;
            }
            set {
                this.recrystPctRetMinFieldSpecified = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string recrystSolvent {
            get {
                return this.recrystSolventField;
            }
            set {
                this.recrystSolventField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public long recrystWtInMax {
            get {
                return this.recrystWtInMaxField;
            }
            set {
                this.recrystWtInMaxField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool recrystWtInMaxSpecified {
            get {
                return this.recrystWtInMaxFieldSpecified;
            }
            set {
                this.recrystWtInMaxFieldSpecified = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public long recrystWtInMin {
            get {
                return this.recrystWtInMinField;
            }
            set {
                this.recrystWtInMinField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool recrystWtInMinSpecified {
            get {
                return this.recrystWtInMinFieldSpecified;
            }
            set {
                this.recrystWtInMinFieldSpecified = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public long recrystWtOutMax {
            get {
                return this.recrystWtOutMaxField;
            }
            set {
                this.recrystWtOutMaxField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool recrystWtOutMaxSpecified {
            get {
                return this.recrystWtOutMaxFieldSpecified;
            }
            set {
                this.recrystWtOutMaxFieldSpecified = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public long recrystWtOutMin {
            get {
                return this.recrystWtOutMinField;
            }
            set {
                this.recrystWtOutMinField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool recrystWtOutMinSpecified {
            get {
                return this.recrystWtOutMinFieldSpecified;
            }
            set {
                this.recrystWtOutMinFieldSpecified = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public long yieldMax {
            get {
                return this.yieldMaxField;
            }
            set {
                this.yieldMaxField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool yieldMaxSpecified {
            get {
                return this.yieldMaxFieldSpecified;
            }
            set {
                this.yieldMaxFieldSpecified = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public long yieldMin {
            get {
                return this.yieldMinField;
            }
            set {
                this.yieldMinField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool yieldMinSpecified {
            get {
                return this.yieldMinFieldSpecified;
            }
            set {
                this.yieldMinFieldSpecified = value;
            }
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.7.3190.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://webservice.discoverygate.com/types")]
    public class RxnReference {
        
        private string extregField;
        
        private long issueField;
        
        private bool issueFieldSpecified;
        
        private string mdlnumberField;
        
        private long pageField;
        
        private bool pageFieldSpecified;
        
        private string pathField;
        
        private string stepField;
        
        private long volumeField;
        
        private bool volumeFieldSpecified;
        
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string extreg {
            get {
                return this.extregField;
            }
            set {
                this.extregField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public long issue {
            get {
                return this.issueField;
            }
            set {
                this.issueField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool issueSpecified {
            get {
                return this.issueFieldSpecified;
            }
            set {
                this.issueFieldSpecified = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string mdlnumber {
            get {
                return this.mdlnumberField;
            }
            set {
                this.mdlnumberField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public long page {
            get {
                return this.pageField;
            }
            set {
                this.pageField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool pageSpecified {
            get {
                return this.pageFieldSpecified;
            }
            set {
                this.pageFieldSpecified = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string path {
            get {
                return this.pathField;
            }
            set {
                this.pathField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string step {
            get {
                return this.stepField;
            }
            set {
                this.stepField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public long volume {
            get {
                return this.volumeField;
            }
            set {
                this.volumeField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool volumeSpecified {
            get {
                return this.volumeFieldSpecified;
            }
            set {
                this.volumeFieldSpecified = value;
            }
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.7.3190.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://webservice.discoverygate.com/types")]
    public class RxnScheme {
        
        private byte[] displayimageField;
        
        private string displaytextField;
        
        private long refnoField;
        
        private bool refnoFieldSpecified;
        
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified, DataType="base64Binary")]
        public byte[] displayimage {
            get {
                return this.displayimageField;
            }
            set {
                this.displayimageField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string displaytext {
            get {
                return this.displaytextField;
            }
            set {
                this.displaytextField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public long refno {
            get {
                return this.refnoField;
            }
            set {
                this.refnoField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool refnoSpecified {
            get {
                return this.refnoFieldSpecified;
            }
            set {
                this.refnoFieldSpecified = value;
            }
        }
    }

}
