// The rest of the PubChem PUG web reference (wsdl.exe output; PUG.cs holds only the client class):
// the enums, classes, delegates and EventArgs its operations name. Enum members only where
// PubChem.cs uses them (plus the input-error status the service answers with); an enum no caller
// uses keeps one member, as the client's XmlSerializer refuses an empty enum. The classes have no
// members: no caller reads or fills them.
namespace Seltezo.Draw.StructureResolver.NameService.PubChemWeb.gov.nih.nlm.ncbi.pubchem {
    using System;
    using System.ComponentModel;
    using System.Xml.Serialization;

    /// <summary>
    /// Members serialize by name, so eFormat_SMILES and eFormat_InChI are exactly the strings sent,
    /// and renaming either changes the request.
    /// </summary>
    [XmlType(Namespace = "http://pubchem.ncbi.nlm.nih.gov/")] public enum FormatType { eFormat_SMILES, eFormat_InChI }
    /// <summary>
    /// Declaration order gives these values 0 to 5, so eStatus_Success is 0 and is what a new or
    /// default StatusType holds; a reply carrying a status name not listed here makes
    /// deserialization throw.
    /// </summary>
    [XmlType(Namespace = "http://pubchem.ncbi.nlm.nih.gov/")] public enum StatusType { eStatus_Success, eStatus_HitLimit, eStatus_TimeLimit, eStatus_InputError, eStatus_Queued, eStatus_Running }
    /// <summary>
    /// With one member, each of these enums has that member as its default, so an unset value of
    /// one is always written as that name.
    /// </summary>
    [XmlType(Namespace = "http://pubchem.ncbi.nlm.nih.gov/")] public enum CompressType { eCompress_None }
    [XmlType(Namespace = "http://pubchem.ncbi.nlm.nih.gov/")] public enum PCIDType { eID_CID }
    [XmlType(Namespace = "http://pubchem.ncbi.nlm.nih.gov/")] public enum AssayFormatType { eAssayFormat_XML }
    [XmlType(Namespace = "http://pubchem.ncbi.nlm.nih.gov/")] public enum AssayColumnsType { eAssayColumns_Complete }
    [XmlType(Namespace = "http://pubchem.ncbi.nlm.nih.gov/")] public enum AssayOutcomeFilterType { eAssayOutcome_All }
    [XmlType(Namespace = "http://pubchem.ncbi.nlm.nih.gov/")] public enum HeadingType { eHeading_TID }
    [XmlType(Namespace = "http://pubchem.ncbi.nlm.nih.gov/")] public enum IDOperationType { eIDOperation_Same }
    [XmlType(Namespace = "http://pubchem.ncbi.nlm.nih.gov/")] public enum IDOutputFormatType { eIDOutputFormat_Entrez }
    [XmlType(Namespace = "http://pubchem.ncbi.nlm.nih.gov/")] public enum MatrixFormatType { eMatrixFormat_CSV }
    [XmlType(Namespace = "http://pubchem.ncbi.nlm.nih.gov/")] public enum ScoreTypeType { eScoreType_ShapeSimilarity }

    /// <summary>
    /// These classes declare no members: an instance serializes as an empty element, and on
    /// reading, any children the service sends are skipped.
    /// </summary>
    [XmlType(Namespace = "http://pubchem.ncbi.nlm.nih.gov/")] public class LimitsType { }
    [XmlType(Namespace = "http://pubchem.ncbi.nlm.nih.gov/")] public class EntrezKey { }
    [XmlType(Namespace = "http://pubchem.ncbi.nlm.nih.gov/")] public class StructureSearchOptions { }
    [XmlType(Namespace = "http://pubchem.ncbi.nlm.nih.gov/")] public class SimilaritySearchOptions { }
    [XmlType(Namespace = "http://pubchem.ncbi.nlm.nih.gov/")] public class MFSearchOptions { }
    [XmlType(Namespace = "http://pubchem.ncbi.nlm.nih.gov/")] public class IdentitySearchOptions { }
    [XmlType(Namespace = "http://pubchem.ncbi.nlm.nih.gov/")] public class DataBlobType { }
    [XmlType(Namespace = "http://pubchem.ncbi.nlm.nih.gov/")] public class ColumnDescriptionType { }
    [XmlType(Namespace = "http://pubchem.ncbi.nlm.nih.gov/")] public class AssayDescriptionType { }

    // the events of the asynchronous calls: one handler and one EventArgs per operation
    public class PUGCompletedEventArgs : AsyncCompletedEventArgs {
        /// <summary>
        /// The results array is taken but not stored, so a handler can read e.Error, e.Cancelled
        /// and e.UserState from these arguments and no result.
        /// </summary>
        internal PUGCompletedEventArgs(object[] results, Exception error, bool cancelled, object userState) : base(error, cancelled, userState) { }
    }
    /// <summary>
    /// Each line pair from here on is a handler delegate of the usual sender-and-args shape and its
    /// argument class, whose internal constructor forwards all four values unchanged to
    /// PUGCompletedEventArgs.
    /// </summary>
    public delegate void AssayDownloadCompletedEventHandler(object sender, AssayDownloadCompletedEventArgs e);
    /// <summary>
    /// Internal constructors mean only code in this assembly can create these arguments; handlers
    /// only receive them.
    /// </summary>
    public class AssayDownloadCompletedEventArgs : PUGCompletedEventArgs { internal AssayDownloadCompletedEventArgs(object[] r, Exception e, bool c, object s) : base(r, e, c, s) { } }
    /// <summary>
    /// Download is one pair and AssayDownload another, so their handlers are not interchangeable
    /// even though both carry only the base properties.
    /// </summary>
    public delegate void DownloadCompletedEventHandler(object sender, DownloadCompletedEventArgs e);
    public class DownloadCompletedEventArgs : PUGCompletedEventArgs { internal DownloadCompletedEventArgs(object[] r, Exception e, bool c, object s) : base(r, e, c, s) { } }
    /// <summary>
    /// GetAssayColumnDescription and the plural GetAssayColumnDescriptions each have their own
    /// delegate and argument type, so a method written for one delegate does not convert to the
    /// other.
    /// </summary>
    public delegate void GetAssayColumnDescriptionCompletedEventHandler(object sender, GetAssayColumnDescriptionCompletedEventArgs e);
    public class GetAssayColumnDescriptionCompletedEventArgs : PUGCompletedEventArgs { internal GetAssayColumnDescriptionCompletedEventArgs(object[] r, Exception e, bool c, object s) : base(r, e, c, s) { } }
    public delegate void GetAssayColumnDescriptionsCompletedEventHandler(object sender, GetAssayColumnDescriptionsCompletedEventArgs e);
    public class GetAssayColumnDescriptionsCompletedEventArgs : PUGCompletedEventArgs { internal GetAssayColumnDescriptionsCompletedEventArgs(object[] r, Exception e, bool c, object s) : base(r, e, c, s) { } }
    /// <summary>
    /// GetAssayDescription, like the column description pairs, gives a handler nothing but
    /// completion state.
    /// </summary>
    public delegate void GetAssayDescriptionCompletedEventHandler(object sender, GetAssayDescriptionCompletedEventArgs e);
    public class GetAssayDescriptionCompletedEventArgs : PUGCompletedEventArgs { internal GetAssayDescriptionCompletedEventArgs(object[] r, Exception e, bool c, object s) : base(r, e, c, s) { } }
    /// <summary>
    /// The download URL, Entrez key and Entrez URL pairs follow the same pattern, and as with all
    /// of them, their arguments report completion and errors only.
    /// </summary>
    public delegate void GetDownloadUrlCompletedEventHandler(object sender, GetDownloadUrlCompletedEventArgs e);
    public class GetDownloadUrlCompletedEventArgs : PUGCompletedEventArgs { internal GetDownloadUrlCompletedEventArgs(object[] r, Exception e, bool c, object s) : base(r, e, c, s) { } }
    public delegate void GetEntrezKeyCompletedEventHandler(object sender, GetEntrezKeyCompletedEventArgs e);
    public class GetEntrezKeyCompletedEventArgs : PUGCompletedEventArgs { internal GetEntrezKeyCompletedEventArgs(object[] r, Exception e, bool c, object s) : base(r, e, c, s) { } }
    public delegate void GetEntrezUrlCompletedEventHandler(object sender, GetEntrezUrlCompletedEventArgs e);
    public class GetEntrezUrlCompletedEventArgs : PUGCompletedEventArgs { internal GetEntrezUrlCompletedEventArgs(object[] r, Exception e, bool c, object s) : base(r, e, c, s) { } }
    /// <summary>
    /// GetIDList and GetListItemsCount share the pattern too; a handler checks e.Error first, since
    /// a non-null Error means the call failed.
    /// </summary>
    public delegate void GetIDListCompletedEventHandler(object sender, GetIDListCompletedEventArgs e);
    public class GetIDListCompletedEventArgs : PUGCompletedEventArgs { internal GetIDListCompletedEventArgs(object[] r, Exception e, bool c, object s) : base(r, e, c, s) { } }
    public delegate void GetListItemsCountCompletedEventHandler(object sender, GetListItemsCountCompletedEventArgs e);
    public class GetListItemsCountCompletedEventArgs : PUGCompletedEventArgs { internal GetListItemsCountCompletedEventArgs(object[] r, Exception e, bool c, object s) : base(r, e, c, s) { } }
    /// <summary>
    /// The status pair follows the same pattern, and no StatusType value reaches a handler through
    /// these arguments, because the base keeps no results.
    /// </summary>
    public delegate void GetOperationStatusCompletedEventHandler(object sender, GetOperationStatusCompletedEventArgs e);
    public class GetOperationStatusCompletedEventArgs : PUGCompletedEventArgs { internal GetOperationStatusCompletedEventArgs(object[] r, Exception e, bool c, object s) : base(r, e, c, s) { } }
    /// <summary>
    /// Three standardization pairs, by CID, by structure and by Base64 structure, each with its own
    /// delegate and argument type.
    /// </summary>
    public delegate void GetStandardizedCIDCompletedEventHandler(object sender, GetStandardizedCIDCompletedEventArgs e);
    public class GetStandardizedCIDCompletedEventArgs : PUGCompletedEventArgs { internal GetStandardizedCIDCompletedEventArgs(object[] r, Exception e, bool c, object s) : base(r, e, c, s) { } }
    public delegate void GetStandardizedStructureCompletedEventHandler(object sender, GetStandardizedStructureCompletedEventArgs e);
    public class GetStandardizedStructureCompletedEventArgs : PUGCompletedEventArgs { internal GetStandardizedStructureCompletedEventArgs(object[] r, Exception e, bool c, object s) : base(r, e, c, s) { } }
    public delegate void GetStandardizedStructureBase64CompletedEventHandler(object sender, GetStandardizedStructureBase64CompletedEventArgs e);
    public class GetStandardizedStructureBase64CompletedEventArgs : PUGCompletedEventArgs { internal GetStandardizedStructureBase64CompletedEventArgs(object[] r, Exception e, bool c, object s) : base(r, e, c, s) { } }
    public delegate void GetStatusMessageCompletedEventHandler(object sender, GetStatusMessageCompletedEventArgs e);
    public class GetStatusMessageCompletedEventArgs : PUGCompletedEventArgs { internal GetStatusMessageCompletedEventArgs(object[] r, Exception e, bool c, object s) : base(r, e, c, s) { } }
    /// <summary>
    /// The search pairs, identity here and MF, 2D similarity, substructure and superstructure
    /// further down, all share the one base and so expose the same three properties.
    /// </summary>
    public delegate void IdentitySearchCompletedEventHandler(object sender, IdentitySearchCompletedEventArgs e);
    public class IdentitySearchCompletedEventArgs : PUGCompletedEventArgs { internal IdentitySearchCompletedEventArgs(object[] r, Exception e, bool c, object s) : base(r, e, c, s) { } }
    public delegate void IDExchangeCompletedEventHandler(object sender, IDExchangeCompletedEventArgs e);
    public class IDExchangeCompletedEventArgs : PUGCompletedEventArgs { internal IDExchangeCompletedEventArgs(object[] r, Exception e, bool c, object s) : base(r, e, c, s) { } }
    /// <summary>
    /// The input pairs for assays, Entrez, lists, list strings, list text and structures, plain and
    /// Base64, each add no members of their own.
    /// </summary>
    public delegate void InputAssayCompletedEventHandler(object sender, InputAssayCompletedEventArgs e);
    public class InputAssayCompletedEventArgs : PUGCompletedEventArgs { internal InputAssayCompletedEventArgs(object[] r, Exception e, bool c, object s) : base(r, e, c, s) { } }
    public delegate void InputEntrezCompletedEventHandler(object sender, InputEntrezCompletedEventArgs e);
    public class InputEntrezCompletedEventArgs : PUGCompletedEventArgs { internal InputEntrezCompletedEventArgs(object[] r, Exception e, bool c, object s) : base(r, e, c, s) { } }
    public delegate void InputListCompletedEventHandler(object sender, InputListCompletedEventArgs e);
    public class InputListCompletedEventArgs : PUGCompletedEventArgs { internal InputListCompletedEventArgs(object[] r, Exception e, bool c, object s) : base(r, e, c, s) { } }
    /// <summary>
    /// InputListString and InputListText each get a pair distinct from InputList's, though all
    /// three argument classes have identical content.
    /// </summary>
    public delegate void InputListStringCompletedEventHandler(object sender, InputListStringCompletedEventArgs e);
    public class InputListStringCompletedEventArgs : PUGCompletedEventArgs { internal InputListStringCompletedEventArgs(object[] r, Exception e, bool c, object s) : base(r, e, c, s) { } }
    public delegate void InputListTextCompletedEventHandler(object sender, InputListTextCompletedEventArgs e);
    public class InputListTextCompletedEventArgs : PUGCompletedEventArgs { internal InputListTextCompletedEventArgs(object[] r, Exception e, bool c, object s) : base(r, e, c, s) { } }
    /// <summary>
    /// InputStructure and InputStructureBase64 are separate pairs, one per variant, like the two
    /// GetStandardizedStructure pairs above.
    /// </summary>
    public delegate void InputStructureCompletedEventHandler(object sender, InputStructureCompletedEventArgs e);
    public class InputStructureCompletedEventArgs : PUGCompletedEventArgs { internal InputStructureCompletedEventArgs(object[] r, Exception e, bool c, object s) : base(r, e, c, s) { } }
    public delegate void InputStructureBase64CompletedEventHandler(object sender, InputStructureBase64CompletedEventArgs e);
    public class InputStructureBase64CompletedEventArgs : PUGCompletedEventArgs { internal InputStructureBase64CompletedEventArgs(object[] r, Exception e, bool c, object s) : base(r, e, c, s) { } }
    public delegate void MFSearchCompletedEventHandler(object sender, MFSearchCompletedEventArgs e);
    public class MFSearchCompletedEventArgs : PUGCompletedEventArgs { internal MFSearchCompletedEventArgs(object[] r, Exception e, bool c, object s) : base(r, e, c, s) { } }
    /// <summary>
    /// ScoreMatrix follows the same pattern; its arguments, like every other class here, add
    /// nothing to the base.
    /// </summary>
    public delegate void ScoreMatrixCompletedEventHandler(object sender, ScoreMatrixCompletedEventArgs e);
    public class ScoreMatrixCompletedEventArgs : PUGCompletedEventArgs { internal ScoreMatrixCompletedEventArgs(object[] r, Exception e, bool c, object s) : base(r, e, c, s) { } }
    public delegate void SimilaritySearch2DCompletedEventHandler(object sender, SimilaritySearch2DCompletedEventArgs e);
    public class SimilaritySearch2DCompletedEventArgs : PUGCompletedEventArgs { internal SimilaritySearch2DCompletedEventArgs(object[] r, Exception e, bool c, object s) : base(r, e, c, s) { } }
    /// <summary>
    /// Standardize has its own pair, apart from the three GetStandardized pairs above.
    /// </summary>
    public delegate void StandardizeCompletedEventHandler(object sender, StandardizeCompletedEventArgs e);
    public class StandardizeCompletedEventArgs : PUGCompletedEventArgs { internal StandardizeCompletedEventArgs(object[] r, Exception e, bool c, object s) : base(r, e, c, s) { } }
    public delegate void SubstructureSearchCompletedEventHandler(object sender, SubstructureSearchCompletedEventArgs e);
    public class SubstructureSearchCompletedEventArgs : PUGCompletedEventArgs { internal SubstructureSearchCompletedEventArgs(object[] r, Exception e, bool c, object s) : base(r, e, c, s) { } }
    /// <summary>
    /// The superstructure search pair closes the list, and its arguments, like the rest, differ
    /// from the others only by type.
    /// </summary>
    public delegate void SuperstructureSearchCompletedEventHandler(object sender, SuperstructureSearchCompletedEventArgs e);
    public class SuperstructureSearchCompletedEventArgs : PUGCompletedEventArgs { internal SuperstructureSearchCompletedEventArgs(object[] r, Exception e, bool c, object s) : base(r, e, c, s) { } }
}
