// The rest of the DiscoveryGate web reference (wsdl.exe output; neither DGWeb's other files nor DGServiceWrapper.cs hold these parts):
// the SOAP client with the four operations its callers use (DG.cs, DGServiceHelper), the request/
// result classes they read and write, and the base classes, enums and XmlInclude targets the proxy
// classes of DGWeb and DGServiceWrapper.cs name. Written from the callers; members only where used.
namespace Seltezo.Draw.StructureResolver.NameService.DGWeb.com.discoverygate.www {
    using System.Web.Services;
    using System.Web.Services.Description;
    using System.Web.Services.Protocols;
    using System.Xml.Schema;
    using System.Xml.Serialization;

    /// <summary>
    /// Binds the client to the DGWSBinding binding in the Ns namespace; each operation below sends
    /// its request through Invoke, which serializes the request as the SOAP body and parses the
    /// reply.
    /// </summary>
    [WebServiceBinding(Name = "DGWSBinding", Namespace = Ns)]
    public class DiscoveryGate : SoapHttpClientProtocol {
        /// <summary>
        /// Namespace of the binding and of the operation wrapper elements; the request and result
        /// types below use the separate types namespace.
        /// </summary>
        internal const string Ns = "http://webservice.discoverygate.com/";

        public DiscoveryGate() {
            // Each new client reads its endpoint from application settings, and Url can still be
            // changed on an instance after construction to point that one client elsewhere.
            this.Url = Properties.Settings.Default.DGWeb_com_discoverygate_www_DiscoveryGate;
        }

        /// <summary>
        /// Document literal with bare parameters: the one request object is the whole body element,
        /// named as given in the Ns namespace, and the empty first argument is the SOAP action
        /// sent.
        /// </summary>
        [SoapDocumentMethod("", Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Bare)]
        [return: XmlElement("getServiceInformationResponse", Namespace = Ns)]
        public getServiceInformationResponse getServiceInformation([XmlElement("getServiceInformation", Namespace = Ns)] getServiceInformation request) {
            // Invoke returns the reply's values as an object array; entry 0 is the return element,
            // cast back to the response wrapper.
            return (getServiceInformationResponse)this.Invoke("getServiceInformation", new object[] { request })[0];
        }

        /// <summary>
        /// Same pattern as above, for a lookup by names: the names go out in the request's arg1
        /// array.
        /// </summary>
        [SoapDocumentMethod("", Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Bare)]
        [return: XmlElement("getMoleculesByNamesResponse", Namespace = Ns)]
        public getMoleculesByNamesResponse getMoleculesByNames([XmlElement("getMoleculesByNames", Namespace = Ns)] getMoleculesByNames request) {
            return (getMoleculesByNamesResponse)this.Invoke("getMoleculesByNames", new object[] { request })[0];
        }

        [SoapDocumentMethod("", Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Bare)]
        [return: XmlElement("getMoleculesBySourceIdResponse", Namespace = Ns)]
        public getMoleculesBySourceIdResponse getMoleculesBySourceId([XmlElement("getMoleculesBySourceId", Namespace = Ns)] getMoleculesBySourceId request) {
            return (getMoleculesBySourceIdResponse)this.Invoke("getMoleculesBySourceId", new object[] { request })[0];
        }

        /// <summary>
        /// Same pattern again; all three molecule operations answer with a MoleculeResults wrapped
        /// in the return element.
        /// </summary>
        [SoapDocumentMethod("", Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Bare)]
        [return: XmlElement("getMoleculesByStructureResponse", Namespace = Ns)]
        public getMoleculesByStructureResponse getMoleculesByStructure([XmlElement("getMoleculesByStructure", Namespace = Ns)] getMoleculesByStructure request) {
            return (getMoleculesByStructureResponse)this.Invoke("getMoleculesByStructure", new object[] { request })[0];
        }
    }

    // operation wrappers (elements of the service namespace, children unqualified)
    [XmlType(Namespace = DiscoveryGate.Ns)]
    public class getServiceInformation { [XmlElement(Form = XmlSchemaForm.Unqualified)] public ServiceRequest arg0 { get; set; } }
    /// <summary>
    /// The @ prefix lets the C# keyword return serve as the property name, while the XmlElement
    /// attribute gives the element name return.
    /// </summary>
    [XmlType(Namespace = DiscoveryGate.Ns)]
    public class getServiceInformationResponse { [XmlElement("return", Form = XmlSchemaForm.Unqualified)] public ServiceInformation @return { get; set; } }
    [XmlType(Namespace = DiscoveryGate.Ns)]
    public class getMoleculesByNames {
        [XmlElement(Form = XmlSchemaForm.Unqualified)] public ServiceRequest arg0 { get; set; }
        /// <summary>
        /// XmlElement on an array writes each entry as its own arg1 element with no enclosing array
        /// element, so three names become three sibling arg1 elements, and an empty or null array
        /// writes none.
        /// </summary>
        [XmlElement("arg1", Form = XmlSchemaForm.Unqualified)] public string[] arg1 { get; set; }
    }
    [XmlType(Namespace = DiscoveryGate.Ns)]
    public class getMoleculesByNamesResponse { [XmlElement("return", Form = XmlSchemaForm.Unqualified)] public MoleculeResults @return { get; set; } }
    [XmlType(Namespace = DiscoveryGate.Ns)]
    public class getMoleculesBySourceId {
        [XmlElement(Form = XmlSchemaForm.Unqualified)] public ServiceRequest arg0 { get; set; }
        /// <summary>
        /// Typed as SourceId[], so entries may be any of the SourceId subclasses declared at the
        /// end of this file.
        /// </summary>
        [XmlElement("arg1", Form = XmlSchemaForm.Unqualified)] public SourceId[] arg1 { get; set; }
    }
    [XmlType(Namespace = DiscoveryGate.Ns)]
    public class getMoleculesBySourceIdResponse { [XmlElement("return", Form = XmlSchemaForm.Unqualified)] public MoleculeResults @return { get; set; } }
    [XmlType(Namespace = DiscoveryGate.Ns)]
    public class getMoleculesByStructure {
        [XmlElement(Form = XmlSchemaForm.Unqualified)] public ServiceRequest arg0 { get; set; }
        /// <summary>
        /// Each MoleculeSearch pairs a structure string with a search type, and EXACT is the only
        /// type declared.
        /// </summary>
        [XmlElement("arg1", Form = XmlSchemaForm.Unqualified)] public MoleculeSearch[] arg1 { get; set; }
    }
    [XmlType(Namespace = DiscoveryGate.Ns)]
    public class getMoleculesByStructureResponse { [XmlElement("return", Form = XmlSchemaForm.Unqualified)] public MoleculeResults @return { get; set; } }

    // request and result types
    [XmlType(Namespace = "http://webservice.discoverygate.com/types")]
    public class ServiceRequest {
        /// <summary>
        /// The license key is sent with every request, as part of arg0 in each operation wrapper.
        /// </summary>
        [XmlElement(Form = XmlSchemaForm.Unqualified)] public string licenseKey { get; set; }
        /// <summary>
        /// A new DataPage has offset and count of 0, and both are always written, since int
        /// elements without a Specified partner are never omitted.
        /// </summary>
        [XmlElement(Form = XmlSchemaForm.Unqualified)] public DataPage page { get; set; }
        [XmlElement("moleculeFlags", Form = XmlSchemaForm.Unqualified)] public MoleculeRetrievalFlags[] moleculeFlags { get; set; }
    }
    [XmlType(Namespace = "http://webservice.discoverygate.com/types")]
    public class DataPage {
        [XmlElement(Form = XmlSchemaForm.Unqualified)] public int offset { get; set; }
        [XmlElement(Form = XmlSchemaForm.Unqualified)] public int count { get; set; }
    }
    [XmlType(Namespace = "http://webservice.discoverygate.com/types")]
    public class ServiceInformation {
        /// <summary>
        /// Same element name and flag type as ServiceRequest.moleculeFlags, so flags read from
        /// service information can be copied into a request unchanged.
        /// </summary>
        [XmlElement("moleculeFlags", Form = XmlSchemaForm.Unqualified)] public MoleculeRetrievalFlags[] moleculeFlags { get; set; }
    }
    [XmlType(Namespace = "http://webservice.discoverygate.com/types")]
    public class MoleculeResults {
        /// <summary>
        /// containedCount is a plain int, so an answer without that element leaves it at 0.
        /// </summary>
        [XmlElement(Form = XmlSchemaForm.Unqualified)] public int containedCount { get; set; }
        [XmlElement("records", Form = XmlSchemaForm.Unqualified)] public Molecule[] records { get; set; }
    }
    [XmlType(Namespace = "http://webservice.discoverygate.com/types")]
    public class MoleculeSearch {
        [XmlElement(Form = XmlSchemaForm.Unqualified)] public string structure { get; set; }
        [XmlElement(Form = XmlSchemaForm.Unqualified)] public MoleculeSearchType searchType { get; set; }
    }

    /// <summary>
    /// Enum members go over the wire by their names as written, for example EXACT, so renaming one
    /// changes what is sent and what can be read back.
    /// </summary>
    [XmlType(Namespace = "http://webservice.discoverygate.com/types")] public enum Datasource { ACD, XFRAE }
    [XmlType(Namespace = "http://webservice.discoverygate.com/types")] public enum NameType { NAME, CAS, CASNUMBER, MDLNUMBER, OHSNUMBER, NEMAKEY }
    [XmlType(Namespace = "http://webservice.discoverygate.com/types")] public enum MoleculeRetrievalFlags { IDENTIFICATION, SOURCE_SUMMARY, SOURCE_STRUCTURE }
    [XmlType(Namespace = "http://webservice.discoverygate.com/types")] public enum MoleculeSearchType { EXACT }

    // base classes and XmlInclude targets named by the proxy classes (no members are used)
    [XmlType(Namespace = "http://webservice.discoverygate.com/types")] public class capped { }
    /// <summary>
    /// capped and the classes below declare no members; on reading, any child elements of these
    /// types are skipped, since the serializer has nothing to map them to.
    /// </summary>
    [XmlType(Namespace = "http://webservice.discoverygate.com/types")] public class MoleculeId : capped { }
    [XmlType(Namespace = "http://webservice.discoverygate.com/types")] public class Company { }
    /// <summary>
    /// XmlInclude lets the serializer accept an Availability where an ExtendedSourceProperties is
    /// typed, marking it with an xsi:type attribute.
    /// </summary>
    [XmlType(Namespace = "http://webservice.discoverygate.com/types"), XmlInclude(typeof(Availability))] public class ExtendedSourceProperties : SourceProperties { }
    [XmlType(Namespace = "http://webservice.discoverygate.com/types")] public class Drug : SourceProperties { }
    [XmlType(Namespace = "http://webservice.discoverygate.com/types")] public class Medicinal : SourceProperties { }
    [XmlType(Namespace = "http://webservice.discoverygate.com/types")] public class Toxicity : SourceProperties { }
    [XmlType(Namespace = "http://webservice.discoverygate.com/types")] public class Screening : SourceProperties { }
    [XmlType(Namespace = "http://webservice.discoverygate.com/types")] public class Chemseek : SourceProperties { }
    /// <summary>
    /// These four derive from SourceId, so instances of them fit the SourceId[] of
    /// getMoleculesBySourceId.
    /// </summary>
    [XmlType(Namespace = "http://webservice.discoverygate.com/types")] public class ToxExperiment : SourceId { }
    [XmlType(Namespace = "http://webservice.discoverygate.com/types")] public class Carcinogenic : SourceId { }
    [XmlType(Namespace = "http://webservice.discoverygate.com/types")] public class ChemicalProperty : SourceId { }
    [XmlType(Namespace = "http://webservice.discoverygate.com/types")] public class ExistenceResult : SourceId { }
}
