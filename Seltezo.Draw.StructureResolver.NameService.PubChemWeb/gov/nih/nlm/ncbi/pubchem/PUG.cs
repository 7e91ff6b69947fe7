namespace Seltezo.Draw.StructureResolver.NameService.PubChemWeb.gov.nih.nlm.ncbi.pubchem {

    using System;
    using System.CodeDom.Compiler;
    using System.ComponentModel;
    using System.Diagnostics;
    using System.Threading;
    using System.Web.Services;
    using System.Web.Services.Description;
    using System.Web.Services.Protocols;
    using System.Xml.Serialization;

    /// <remarks/>
    [GeneratedCode("System.Web.Services", "4.7.3190.0")]
    [DebuggerStepThrough]
    [DesignerCategory("code")]
    [WebServiceBinding(Name = "PUGSoap", Namespace = "http://pubchem.ncbi.nlm.nih.gov/")]
    public class PUG : SoapHttpClientProtocol {

        private const string ServiceNamespace = "http://pubchem.ncbi.nlm.nih.gov/";

        private SendOrPostCallback AssayDownloadOperationCompleted;
        private SendOrPostCallback DownloadOperationCompleted;
        private SendOrPostCallback GetAssayColumnDescriptionOperationCompleted;
        private SendOrPostCallback GetAssayColumnDescriptionsOperationCompleted;
        private SendOrPostCallback GetAssayDescriptionOperationCompleted;
        private SendOrPostCallback GetDownloadUrlOperationCompleted;
        private SendOrPostCallback GetEntrezKeyOperationCompleted;
        private SendOrPostCallback GetEntrezUrlOperationCompleted;
        private SendOrPostCallback GetIDListOperationCompleted;
        private SendOrPostCallback GetListItemsCountOperationCompleted;
        private SendOrPostCallback GetOperationStatusOperationCompleted;
        private SendOrPostCallback GetStandardizedCIDOperationCompleted;
        private SendOrPostCallback GetStandardizedStructureOperationCompleted;
        private SendOrPostCallback GetStandardizedStructureBase64OperationCompleted;
        private SendOrPostCallback GetStatusMessageOperationCompleted;
        private SendOrPostCallback IdentitySearchOperationCompleted;
        private SendOrPostCallback IDExchangeOperationCompleted;
        private SendOrPostCallback InputAssayOperationCompleted;
        private SendOrPostCallback InputEntrezOperationCompleted;
        private SendOrPostCallback InputListOperationCompleted;
        private SendOrPostCallback InputListStringOperationCompleted;
        private SendOrPostCallback InputListTextOperationCompleted;
        private SendOrPostCallback InputStructureOperationCompleted;
        private SendOrPostCallback InputStructureBase64OperationCompleted;
        private SendOrPostCallback MFSearchOperationCompleted;
        private SendOrPostCallback ScoreMatrixOperationCompleted;
        private SendOrPostCallback SimilaritySearch2DOperationCompleted;
        private SendOrPostCallback StandardizeOperationCompleted;
        private SendOrPostCallback SubstructureSearchOperationCompleted;
        private SendOrPostCallback SuperstructureSearchOperationCompleted;

        private bool useDefaultCredentialsSetExplicitly;

        /// <remarks/>
        public PUG() {
            this.Url = Seltezo.Draw.StructureResolver.NameService.PubChemWeb.Properties.Settings.Default.PubChem_gov_nih_nlm_ncbi_pubchem_PUG;
            if (this.IsLocalFileSystemWebService(this.Url)) {
                this.UseDefaultCredentials = true;
                this.useDefaultCredentialsSetExplicitly = false;
            }
            else {
                this.useDefaultCredentialsSetExplicitly = true;
            }
        }

        public new string Url {
            get { return base.Url; }
            set {
                if (this.IsLocalFileSystemWebService(base.Url)
                        && !this.useDefaultCredentialsSetExplicitly
                        && !this.IsLocalFileSystemWebService(value)) {
                    base.UseDefaultCredentials = false;
                }
                base.Url = value;
            }
        }

        public new bool UseDefaultCredentials {
            get { return base.UseDefaultCredentials; }
            set {
                base.UseDefaultCredentials = value;
                this.useDefaultCredentialsSetExplicitly = true;
            }
        }

        /// <remarks/>
        public event AssayDownloadCompletedEventHandler AssayDownloadCompleted;
        /// <remarks/>
        public event DownloadCompletedEventHandler DownloadCompleted;
        /// <remarks/>
        public event GetAssayColumnDescriptionCompletedEventHandler GetAssayColumnDescriptionCompleted;
        /// <remarks/>
        public event GetAssayColumnDescriptionsCompletedEventHandler GetAssayColumnDescriptionsCompleted;
        /// <remarks/>
        public event GetAssayDescriptionCompletedEventHandler GetAssayDescriptionCompleted;
        /// <remarks/>
        public event GetDownloadUrlCompletedEventHandler GetDownloadUrlCompleted;
        /// <remarks/>
        public event GetEntrezKeyCompletedEventHandler GetEntrezKeyCompleted;
        /// <remarks/>
        public event GetEntrezUrlCompletedEventHandler GetEntrezUrlCompleted;
        /// <remarks/>
        public event GetIDListCompletedEventHandler GetIDListCompleted;
        /// <remarks/>
        public event GetListItemsCountCompletedEventHandler GetListItemsCountCompleted;
        /// <remarks/>
        public event GetOperationStatusCompletedEventHandler GetOperationStatusCompleted;
        /// <remarks/>
        public event GetStandardizedCIDCompletedEventHandler GetStandardizedCIDCompleted;
        /// <remarks/>
        public event GetStandardizedStructureCompletedEventHandler GetStandardizedStructureCompleted;
        /// <remarks/>
        public event GetStandardizedStructureBase64CompletedEventHandler GetStandardizedStructureBase64Completed;
        /// <remarks/>
        public event GetStatusMessageCompletedEventHandler GetStatusMessageCompleted;
        /// <remarks/>
        public event IdentitySearchCompletedEventHandler IdentitySearchCompleted;
        /// <remarks/>
        public event IDExchangeCompletedEventHandler IDExchangeCompleted;
        /// <remarks/>
        public event InputAssayCompletedEventHandler InputAssayCompleted;
        /// <remarks/>
        public event InputEntrezCompletedEventHandler InputEntrezCompleted;
        /// <remarks/>
        public event InputListCompletedEventHandler InputListCompleted;
        /// <remarks/>
        public event InputListStringCompletedEventHandler InputListStringCompleted;
        /// <remarks/>
        public event InputListTextCompletedEventHandler InputListTextCompleted;
        /// <remarks/>
        public event InputStructureCompletedEventHandler InputStructureCompleted;
        /// <remarks/>
        public event InputStructureBase64CompletedEventHandler InputStructureBase64Completed;
        /// <remarks/>
        public event MFSearchCompletedEventHandler MFSearchCompleted;
        /// <remarks/>
        public event ScoreMatrixCompletedEventHandler ScoreMatrixCompleted;
        /// <remarks/>
        public event SimilaritySearch2DCompletedEventHandler SimilaritySearch2DCompleted;
        /// <remarks/>
        public event StandardizeCompletedEventHandler StandardizeCompleted;
        /// <remarks/>
        public event SubstructureSearchCompletedEventHandler SubstructureSearchCompleted;
        /// <remarks/>
        public event SuperstructureSearchCompletedEventHandler SuperstructureSearchCompleted;

        // ---- AssayDownload ----

        /// <remarks/>
        [SoapDocumentMethod(ServiceNamespace + "AssayDownload", RequestNamespace = ServiceNamespace, ResponseNamespace = ServiceNamespace, Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        [return: XmlElement("DownloadKey")]
        public string AssayDownload(string AssayKey, AssayFormatType AssayFormat, CompressType eCompress, [XmlIgnore] bool eCompressSpecified) {
            object[] results = this.Invoke("AssayDownload", new object[] { AssayKey, AssayFormat, eCompress, eCompressSpecified });
            return (string)results[0];
        }

        /// <remarks/>
        public void AssayDownloadAsync(string AssayKey, AssayFormatType AssayFormat, CompressType eCompress, bool eCompressSpecified) {
            this.AssayDownloadAsync(AssayKey, AssayFormat, eCompress, eCompressSpecified, null);
        }

        /// <remarks/>
        public void AssayDownloadAsync(string AssayKey, AssayFormatType AssayFormat, CompressType eCompress, bool eCompressSpecified, object userState) {
            if (this.AssayDownloadOperationCompleted == null) {
                this.AssayDownloadOperationCompleted = new SendOrPostCallback(this.OnAssayDownloadOperationCompleted);
            }
            this.InvokeAsync("AssayDownload", new object[] { AssayKey, AssayFormat, eCompress, eCompressSpecified }, this.AssayDownloadOperationCompleted, userState);
        }

        private void OnAssayDownloadOperationCompleted(object arg) {
            if (this.AssayDownloadCompleted != null) {
                InvokeCompletedEventArgs invokeArgs = (InvokeCompletedEventArgs)arg;
                this.AssayDownloadCompleted(this, new AssayDownloadCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }

        // ---- Download ----

        /// <remarks/>
        [SoapDocumentMethod(ServiceNamespace + "Download", RequestNamespace = ServiceNamespace, ResponseNamespace = ServiceNamespace, Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        [return: XmlElement("DownloadKey")]
        public string Download(string ListKey, FormatType eFormat, CompressType eCompress, [XmlIgnore] bool eCompressSpecified, bool Use3D, [XmlIgnore] bool Use3DSpecified, int N3DConformers, [XmlIgnore] bool N3DConformersSpecified, bool SynchronousSingleRecord, [XmlIgnore] bool SynchronousSingleRecordSpecified, out DataBlobType DataBlob) {
            object[] results = this.Invoke("Download", new object[] { ListKey, eFormat, eCompress, eCompressSpecified, Use3D, Use3DSpecified, N3DConformers, N3DConformersSpecified, SynchronousSingleRecord, SynchronousSingleRecordSpecified });
            DataBlob = (DataBlobType)results[1];
            return (string)results[0];
        }

        /// <remarks/>
        public void DownloadAsync(string ListKey, FormatType eFormat, CompressType eCompress, bool eCompressSpecified, bool Use3D, bool Use3DSpecified, int N3DConformers, bool N3DConformersSpecified, bool SynchronousSingleRecord, bool SynchronousSingleRecordSpecified) {
            this.DownloadAsync(ListKey, eFormat, eCompress, eCompressSpecified, Use3D, Use3DSpecified, N3DConformers, N3DConformersSpecified, SynchronousSingleRecord, SynchronousSingleRecordSpecified, null);
        }

        /// <remarks/>
        public void DownloadAsync(string ListKey, FormatType eFormat, CompressType eCompress, bool eCompressSpecified, bool Use3D, bool Use3DSpecified, int N3DConformers, bool N3DConformersSpecified, bool SynchronousSingleRecord, bool SynchronousSingleRecordSpecified, object userState) {
            if (this.DownloadOperationCompleted == null) {
                this.DownloadOperationCompleted = new SendOrPostCallback(this.OnDownloadOperationCompleted);
            }
            this.InvokeAsync("Download", new object[] { ListKey, eFormat, eCompress, eCompressSpecified, Use3D, Use3DSpecified, N3DConformers, N3DConformersSpecified, SynchronousSingleRecord, SynchronousSingleRecordSpecified }, this.DownloadOperationCompleted, userState);
        }

        private void OnDownloadOperationCompleted(object arg) {
            if (this.DownloadCompleted != null) {
                InvokeCompletedEventArgs invokeArgs = (InvokeCompletedEventArgs)arg;
                this.DownloadCompleted(this, new DownloadCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }

        // ---- GetAssayColumnDescription ----

        /// <remarks/>
        [SoapDocumentMethod(ServiceNamespace + "GetAssayColumnDescription", RequestNamespace = ServiceNamespace, ResponseNamespace = ServiceNamespace, Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        [return: XmlElement("ColumnDescription")]
        public ColumnDescriptionType GetAssayColumnDescription(int AID, HeadingType Heading, int TID, [XmlIgnore] bool TIDSpecified) {
            object[] results = this.Invoke("GetAssayColumnDescription", new object[] { AID, Heading, TID, TIDSpecified });
            return (ColumnDescriptionType)results[0];
        }

        /// <remarks/>
        public void GetAssayColumnDescriptionAsync(int AID, HeadingType Heading, int TID, bool TIDSpecified) {
            this.GetAssayColumnDescriptionAsync(AID, Heading, TID, TIDSpecified, null);
        }

        /// <remarks/>
        public void GetAssayColumnDescriptionAsync(int AID, HeadingType Heading, int TID, bool TIDSpecified, object userState) {
            if (this.GetAssayColumnDescriptionOperationCompleted == null) {
                this.GetAssayColumnDescriptionOperationCompleted = new SendOrPostCallback(this.OnGetAssayColumnDescriptionOperationCompleted);
            }
            this.InvokeAsync("GetAssayColumnDescription", new object[] { AID, Heading, TID, TIDSpecified }, this.GetAssayColumnDescriptionOperationCompleted, userState);
        }

        private void OnGetAssayColumnDescriptionOperationCompleted(object arg) {
            if (this.GetAssayColumnDescriptionCompleted != null) {
                InvokeCompletedEventArgs invokeArgs = (InvokeCompletedEventArgs)arg;
                this.GetAssayColumnDescriptionCompleted(this, new GetAssayColumnDescriptionCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }

        // ---- GetAssayColumnDescriptions ----

        /// <remarks/>
        [SoapDocumentMethod(ServiceNamespace + "GetAssayColumnDescriptions", RequestNamespace = ServiceNamespace, ResponseNamespace = ServiceNamespace, Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        [return: XmlElement("ColumnDescription")]
        public ColumnDescriptionType[] GetAssayColumnDescriptions(int AID) {
            object[] results = this.Invoke("GetAssayColumnDescriptions", new object[] { AID });
            return (ColumnDescriptionType[])results[0];
        }

        /// <remarks/>
        public void GetAssayColumnDescriptionsAsync(int AID) {
            this.GetAssayColumnDescriptionsAsync(AID, null);
        }

        /// <remarks/>
        public void GetAssayColumnDescriptionsAsync(int AID, object userState) {
            if (this.GetAssayColumnDescriptionsOperationCompleted == null) {
                this.GetAssayColumnDescriptionsOperationCompleted = new SendOrPostCallback(this.OnGetAssayColumnDescriptionsOperationCompleted);
            }
            this.InvokeAsync("GetAssayColumnDescriptions", new object[] { AID }, this.GetAssayColumnDescriptionsOperationCompleted, userState);
        }

        private void OnGetAssayColumnDescriptionsOperationCompleted(object arg) {
            if (this.GetAssayColumnDescriptionsCompleted != null) {
                InvokeCompletedEventArgs invokeArgs = (InvokeCompletedEventArgs)arg;
                this.GetAssayColumnDescriptionsCompleted(this, new GetAssayColumnDescriptionsCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }

        // ---- GetAssayDescription ----

        /// <remarks/>
        [SoapDocumentMethod(ServiceNamespace + "GetAssayDescription", RequestNamespace = ServiceNamespace, ResponseNamespace = ServiceNamespace, Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        [return: XmlElement("AssayDescription")]
        public AssayDescriptionType GetAssayDescription(int AID, bool GetVersion, [XmlIgnore] bool GetVersionSpecified, bool GetCounts, [XmlIgnore] bool GetCountsSpecified, bool GetFullDataBlob, [XmlIgnore] bool GetFullDataBlobSpecified, FormatType eFormat, [XmlIgnore] bool eFormatSpecified, out DataBlobType DataBlob) {
            object[] results = this.Invoke("GetAssayDescription", new object[] { AID, GetVersion, GetVersionSpecified, GetCounts, GetCountsSpecified, GetFullDataBlob, GetFullDataBlobSpecified, eFormat, eFormatSpecified });
            DataBlob = (DataBlobType)results[1];
            return (AssayDescriptionType)results[0];
        }

        /// <remarks/>
        public void GetAssayDescriptionAsync(int AID, bool GetVersion, bool GetVersionSpecified, bool GetCounts, bool GetCountsSpecified, bool GetFullDataBlob, bool GetFullDataBlobSpecified, FormatType eFormat, bool eFormatSpecified) {
            this.GetAssayDescriptionAsync(AID, GetVersion, GetVersionSpecified, GetCounts, GetCountsSpecified, GetFullDataBlob, GetFullDataBlobSpecified, eFormat, eFormatSpecified, null);
        }

        /// <remarks/>
        public void GetAssayDescriptionAsync(int AID, bool GetVersion, bool GetVersionSpecified, bool GetCounts, bool GetCountsSpecified, bool GetFullDataBlob, bool GetFullDataBlobSpecified, FormatType eFormat, bool eFormatSpecified, object userState) {
            if (this.GetAssayDescriptionOperationCompleted == null) {
                this.GetAssayDescriptionOperationCompleted = new SendOrPostCallback(this.OnGetAssayDescriptionOperationCompleted);
            }
            this.InvokeAsync("GetAssayDescription", new object[] { AID, GetVersion, GetVersionSpecified, GetCounts, GetCountsSpecified, GetFullDataBlob, GetFullDataBlobSpecified, eFormat, eFormatSpecified }, this.GetAssayDescriptionOperationCompleted, userState);
        }

        private void OnGetAssayDescriptionOperationCompleted(object arg) {
            if (this.GetAssayDescriptionCompleted != null) {
                InvokeCompletedEventArgs invokeArgs = (InvokeCompletedEventArgs)arg;
                this.GetAssayDescriptionCompleted(this, new GetAssayDescriptionCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }

        // ---- GetDownloadUrl ----

        /// <remarks/>
        [SoapDocumentMethod(ServiceNamespace + "GetDownloadUrl", RequestNamespace = ServiceNamespace, ResponseNamespace = ServiceNamespace, Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        [return: XmlElement("url")]
        public string GetDownloadUrl(string DownloadKey) {
            object[] results = this.Invoke("GetDownloadUrl", new object[] { DownloadKey });
            return (string)results[0];
        }

        /// <remarks/>
        public void GetDownloadUrlAsync(string DownloadKey) {
            this.GetDownloadUrlAsync(DownloadKey, null);
        }

        /// <remarks/>
        public void GetDownloadUrlAsync(string DownloadKey, object userState) {
            if (this.GetDownloadUrlOperationCompleted == null) {
                this.GetDownloadUrlOperationCompleted = new SendOrPostCallback(this.OnGetDownloadUrlOperationCompleted);
            }
            this.InvokeAsync("GetDownloadUrl", new object[] { DownloadKey }, this.GetDownloadUrlOperationCompleted, userState);
        }

        private void OnGetDownloadUrlOperationCompleted(object arg) {
            if (this.GetDownloadUrlCompleted != null) {
                InvokeCompletedEventArgs invokeArgs = (InvokeCompletedEventArgs)arg;
                this.GetDownloadUrlCompleted(this, new GetDownloadUrlCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }

        // ---- GetEntrezKey ----

        /// <remarks/>
        [SoapDocumentMethod(ServiceNamespace + "GetEntrezKey", RequestNamespace = ServiceNamespace, ResponseNamespace = ServiceNamespace, Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        [return: XmlElement("EntrezKey")]
        public EntrezKey GetEntrezKey(string ListKey) {
            object[] results = this.Invoke("GetEntrezKey", new object[] { ListKey });
            return (EntrezKey)results[0];
        }

        /// <remarks/>
        public void GetEntrezKeyAsync(string ListKey) {
            this.GetEntrezKeyAsync(ListKey, null);
        }

        /// <remarks/>
        public void GetEntrezKeyAsync(string ListKey, object userState) {
            if (this.GetEntrezKeyOperationCompleted == null) {
                this.GetEntrezKeyOperationCompleted = new SendOrPostCallback(this.OnGetEntrezKeyOperationCompleted);
            }
            this.InvokeAsync("GetEntrezKey", new object[] { ListKey }, this.GetEntrezKeyOperationCompleted, userState);
        }

        private void OnGetEntrezKeyOperationCompleted(object arg) {
            if (this.GetEntrezKeyCompleted != null) {
                InvokeCompletedEventArgs invokeArgs = (InvokeCompletedEventArgs)arg;
                this.GetEntrezKeyCompleted(this, new GetEntrezKeyCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }

        // ---- GetEntrezUrl ----

        /// <remarks/>
        [SoapDocumentMethod(ServiceNamespace + "GetEntrezUrl", RequestNamespace = ServiceNamespace, ResponseNamespace = ServiceNamespace, Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        [return: XmlElement("url")]
        public string GetEntrezUrl(EntrezKey EntrezKey) {
            object[] results = this.Invoke("GetEntrezUrl", new object[] { EntrezKey });
            return (string)results[0];
        }

        /// <remarks/>
        public void GetEntrezUrlAsync(EntrezKey EntrezKey) {
            this.GetEntrezUrlAsync(EntrezKey, null);
        }

        /// <remarks/>
        public void GetEntrezUrlAsync(EntrezKey EntrezKey, object userState) {
            if (this.GetEntrezUrlOperationCompleted == null) {
                this.GetEntrezUrlOperationCompleted = new SendOrPostCallback(this.OnGetEntrezUrlOperationCompleted);
            }
            this.InvokeAsync("GetEntrezUrl", new object[] { EntrezKey }, this.GetEntrezUrlOperationCompleted, userState);
        }

        private void OnGetEntrezUrlOperationCompleted(object arg) {
            if (this.GetEntrezUrlCompleted != null) {
                InvokeCompletedEventArgs invokeArgs = (InvokeCompletedEventArgs)arg;
                this.GetEntrezUrlCompleted(this, new GetEntrezUrlCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }

        // ---- GetIDList ----

        /// <remarks/>
        [SoapDocumentMethod(ServiceNamespace + "GetIDList", RequestNamespace = ServiceNamespace, ResponseNamespace = ServiceNamespace, Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        [return: XmlArray("IDList")]
        public int[] GetIDList(string ListKey, int Start, [XmlIgnore] bool StartSpecified, int Count, [XmlIgnore] bool CountSpecified) {
            object[] results = this.Invoke("GetIDList", new object[] { ListKey, Start, StartSpecified, Count, CountSpecified });
            return (int[])results[0];
        }

        /// <remarks/>
        public void GetIDListAsync(string ListKey, int Start, bool StartSpecified, int Count, bool CountSpecified) {
            this.GetIDListAsync(ListKey, Start, StartSpecified, Count, CountSpecified, null);
        }

        /// <remarks/>
        public void GetIDListAsync(string ListKey, int Start, bool StartSpecified, int Count, bool CountSpecified, object userState) {
            if (this.GetIDListOperationCompleted == null) {
                this.GetIDListOperationCompleted = new SendOrPostCallback(this.OnGetIDListOperationCompleted);
            }
            this.InvokeAsync("GetIDList", new object[] { ListKey, Start, StartSpecified, Count, CountSpecified }, this.GetIDListOperationCompleted, userState);
        }

        private void OnGetIDListOperationCompleted(object arg) {
            if (this.GetIDListCompleted != null) {
                InvokeCompletedEventArgs invokeArgs = (InvokeCompletedEventArgs)arg;
                this.GetIDListCompleted(this, new GetIDListCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }

        // ---- GetListItemsCount ----

        /// <remarks/>
        [SoapDocumentMethod(ServiceNamespace + "GetListItemsCount", RequestNamespace = ServiceNamespace, ResponseNamespace = ServiceNamespace, Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        [return: XmlElement("count")]
        public int GetListItemsCount(string ListKey) {
            object[] results = this.Invoke("GetListItemsCount", new object[] { ListKey });
            return (int)results[0];
        }

        /// <remarks/>
        public void GetListItemsCountAsync(string ListKey) {
            this.GetListItemsCountAsync(ListKey, null);
        }

        /// <remarks/>
        public void GetListItemsCountAsync(string ListKey, object userState) {
            if (this.GetListItemsCountOperationCompleted == null) {
                this.GetListItemsCountOperationCompleted = new SendOrPostCallback(this.OnGetListItemsCountOperationCompleted);
            }
            this.InvokeAsync("GetListItemsCount", new object[] { ListKey }, this.GetListItemsCountOperationCompleted, userState);
        }

        private void OnGetListItemsCountOperationCompleted(object arg) {
            if (this.GetListItemsCountCompleted != null) {
                InvokeCompletedEventArgs invokeArgs = (InvokeCompletedEventArgs)arg;
                this.GetListItemsCountCompleted(this, new GetListItemsCountCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }

        // ---- GetOperationStatus ----

        /// <remarks/>
        [SoapDocumentMethod(ServiceNamespace + "GetOperationStatus", RequestNamespace = ServiceNamespace, ResponseNamespace = ServiceNamespace, Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        [return: XmlElement("status")]
        public StatusType GetOperationStatus(string AnyKey) {
            object[] results = this.Invoke("GetOperationStatus", new object[] { AnyKey });
            return (StatusType)results[0];
        }

        /// <remarks/>
        public void GetOperationStatusAsync(string AnyKey) {
            this.GetOperationStatusAsync(AnyKey, null);
        }

        /// <remarks/>
        public void GetOperationStatusAsync(string AnyKey, object userState) {
            if (this.GetOperationStatusOperationCompleted == null) {
                this.GetOperationStatusOperationCompleted = new SendOrPostCallback(this.OnGetOperationStatusOperationCompleted);
            }
            this.InvokeAsync("GetOperationStatus", new object[] { AnyKey }, this.GetOperationStatusOperationCompleted, userState);
        }

        private void OnGetOperationStatusOperationCompleted(object arg) {
            if (this.GetOperationStatusCompleted != null) {
                InvokeCompletedEventArgs invokeArgs = (InvokeCompletedEventArgs)arg;
                this.GetOperationStatusCompleted(this, new GetOperationStatusCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }

        // ---- GetStandardizedCID ----

        /// <remarks/>
        [SoapDocumentMethod(ServiceNamespace + "GetStandardizedCID", RequestNamespace = ServiceNamespace, ResponseNamespace = ServiceNamespace, Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        [return: XmlElement("CID")]
        public int GetStandardizedCID(string StrKey) {
            object[] results = this.Invoke("GetStandardizedCID", new object[] { StrKey });
            return (int)results[0];
        }

        /// <remarks/>
        public void GetStandardizedCIDAsync(string StrKey) {
            this.GetStandardizedCIDAsync(StrKey, null);
        }

        /// <remarks/>
        public void GetStandardizedCIDAsync(string StrKey, object userState) {
            if (this.GetStandardizedCIDOperationCompleted == null) {
                this.GetStandardizedCIDOperationCompleted = new SendOrPostCallback(this.OnGetStandardizedCIDOperationCompleted);
            }
            this.InvokeAsync("GetStandardizedCID", new object[] { StrKey }, this.GetStandardizedCIDOperationCompleted, userState);
        }

        private void OnGetStandardizedCIDOperationCompleted(object arg) {
            if (this.GetStandardizedCIDCompleted != null) {
                InvokeCompletedEventArgs invokeArgs = (InvokeCompletedEventArgs)arg;
                this.GetStandardizedCIDCompleted(this, new GetStandardizedCIDCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }

        // ---- GetStandardizedStructure ----

        /// <remarks/>
        [SoapDocumentMethod(ServiceNamespace + "GetStandardizedStructure", RequestNamespace = ServiceNamespace, ResponseNamespace = ServiceNamespace, Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        [return: XmlElement("structure")]
        public string GetStandardizedStructure(string StrKey, FormatType format) {
            object[] results = this.Invoke("GetStandardizedStructure", new object[] { StrKey, format });
            return (string)results[0];
        }

        /// <remarks/>
        public void GetStandardizedStructureAsync(string StrKey, FormatType format) {
            this.GetStandardizedStructureAsync(StrKey, format, null);
        }

        /// <remarks/>
        public void GetStandardizedStructureAsync(string StrKey, FormatType format, object userState) {
            if (this.GetStandardizedStructureOperationCompleted == null) {
                this.GetStandardizedStructureOperationCompleted = new SendOrPostCallback(this.OnGetStandardizedStructureOperationCompleted);
            }
            this.InvokeAsync("GetStandardizedStructure", new object[] { StrKey, format }, this.GetStandardizedStructureOperationCompleted, userState);
        }

        private void OnGetStandardizedStructureOperationCompleted(object arg) {
            if (this.GetStandardizedStructureCompleted != null) {
                InvokeCompletedEventArgs invokeArgs = (InvokeCompletedEventArgs)arg;
                this.GetStandardizedStructureCompleted(this, new GetStandardizedStructureCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }

        // ---- GetStandardizedStructureBase64 ----

        /// <remarks/>
        [SoapDocumentMethod(ServiceNamespace + "GetStandardizedStructureBase64", RequestNamespace = ServiceNamespace, ResponseNamespace = ServiceNamespace, Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        [return: XmlElement("structure", DataType = "base64Binary")]
        public byte[] GetStandardizedStructureBase64(string StrKey, FormatType format) {
            object[] results = this.Invoke("GetStandardizedStructureBase64", new object[] { StrKey, format });
            return (byte[])results[0];
        }

        /// <remarks/>
        public void GetStandardizedStructureBase64Async(string StrKey, FormatType format) {
            this.GetStandardizedStructureBase64Async(StrKey, format, null);
        }

        /// <remarks/>
        public void GetStandardizedStructureBase64Async(string StrKey, FormatType format, object userState) {
            if (this.GetStandardizedStructureBase64OperationCompleted == null) {
                this.GetStandardizedStructureBase64OperationCompleted = new SendOrPostCallback(this.OnGetStandardizedStructureBase64OperationCompleted);
            }
            this.InvokeAsync("GetStandardizedStructureBase64", new object[] { StrKey, format }, this.GetStandardizedStructureBase64OperationCompleted, userState);
        }

        private void OnGetStandardizedStructureBase64OperationCompleted(object arg) {
            if (this.GetStandardizedStructureBase64Completed != null) {
                InvokeCompletedEventArgs invokeArgs = (InvokeCompletedEventArgs)arg;
                this.GetStandardizedStructureBase64Completed(this, new GetStandardizedStructureBase64CompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }

        // ---- GetStatusMessage ----

        /// <remarks/>
        [SoapDocumentMethod(ServiceNamespace + "GetStatusMessage", RequestNamespace = ServiceNamespace, ResponseNamespace = ServiceNamespace, Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        [return: XmlElement("message")]
        public string GetStatusMessage(string AnyKey) {
            object[] results = this.Invoke("GetStatusMessage", new object[] { AnyKey });
            return (string)results[0];
        }

        /// <remarks/>
        public void GetStatusMessageAsync(string AnyKey) {
            this.GetStatusMessageAsync(AnyKey, null);
        }

        /// <remarks/>
        public void GetStatusMessageAsync(string AnyKey, object userState) {
            if (this.GetStatusMessageOperationCompleted == null) {
                this.GetStatusMessageOperationCompleted = new SendOrPostCallback(this.OnGetStatusMessageOperationCompleted);
            }
            this.InvokeAsync("GetStatusMessage", new object[] { AnyKey }, this.GetStatusMessageOperationCompleted, userState);
        }

        private void OnGetStatusMessageOperationCompleted(object arg) {
            if (this.GetStatusMessageCompleted != null) {
                InvokeCompletedEventArgs invokeArgs = (InvokeCompletedEventArgs)arg;
                this.GetStatusMessageCompleted(this, new GetStatusMessageCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }

        // ---- IdentitySearch ----

        /// <remarks/>
        [SoapDocumentMethod(ServiceNamespace + "IdentitySearch", RequestNamespace = ServiceNamespace, ResponseNamespace = ServiceNamespace, Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        [return: XmlElement("ListKey")]
        public string IdentitySearch(string StrKey, IdentitySearchOptions idOptions, LimitsType limits) {
            object[] results = this.Invoke("IdentitySearch", new object[] { StrKey, idOptions, limits });
            return (string)results[0];
        }

        /// <remarks/>
        public void IdentitySearchAsync(string StrKey, IdentitySearchOptions idOptions, LimitsType limits) {
            this.IdentitySearchAsync(StrKey, idOptions, limits, null);
        }

        /// <remarks/>
        public void IdentitySearchAsync(string StrKey, IdentitySearchOptions idOptions, LimitsType limits, object userState) {
            if (this.IdentitySearchOperationCompleted == null) {
                this.IdentitySearchOperationCompleted = new SendOrPostCallback(this.OnIdentitySearchOperationCompleted);
            }
            this.InvokeAsync("IdentitySearch", new object[] { StrKey, idOptions, limits }, this.IdentitySearchOperationCompleted, userState);
        }

        private void OnIdentitySearchOperationCompleted(object arg) {
            if (this.IdentitySearchCompleted != null) {
                InvokeCompletedEventArgs invokeArgs = (InvokeCompletedEventArgs)arg;
                this.IdentitySearchCompleted(this, new IdentitySearchCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }

        // ---- IDExchange ----

        /// <remarks/>
        [SoapDocumentMethod(ServiceNamespace + "IDExchange", RequestNamespace = ServiceNamespace, ResponseNamespace = ServiceNamespace, Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        [return: XmlElement("ListKey")]
        public string IDExchange(string InputListKey, IDOperationType Operation, PCIDType OutputType, string OutputSourceName, IDOutputFormatType OutputFormat, string ToWebEnv, CompressType eCompress, [XmlIgnore] bool eCompressSpecified, out string DownloadKey) {
            object[] results = this.Invoke("IDExchange", new object[] { InputListKey, Operation, OutputType, OutputSourceName, OutputFormat, ToWebEnv, eCompress, eCompressSpecified });
            DownloadKey = (string)results[1];
            return (string)results[0];
        }

        /// <remarks/>
        public void IDExchangeAsync(string InputListKey, IDOperationType Operation, PCIDType OutputType, string OutputSourceName, IDOutputFormatType OutputFormat, string ToWebEnv, CompressType eCompress, bool eCompressSpecified) {
            this.IDExchangeAsync(InputListKey, Operation, OutputType, OutputSourceName, OutputFormat, ToWebEnv, eCompress, eCompressSpecified, null);
        }

        /// <remarks/>
        public void IDExchangeAsync(string InputListKey, IDOperationType Operation, PCIDType OutputType, string OutputSourceName, IDOutputFormatType OutputFormat, string ToWebEnv, CompressType eCompress, bool eCompressSpecified, object userState) {
            if (this.IDExchangeOperationCompleted == null) {
                this.IDExchangeOperationCompleted = new SendOrPostCallback(this.OnIDExchangeOperationCompleted);
            }
            this.InvokeAsync("IDExchange", new object[] { InputListKey, Operation, OutputType, OutputSourceName, OutputFormat, ToWebEnv, eCompress, eCompressSpecified }, this.IDExchangeOperationCompleted, userState);
        }

        private void OnIDExchangeOperationCompleted(object arg) {
            if (this.IDExchangeCompleted != null) {
                InvokeCompletedEventArgs invokeArgs = (InvokeCompletedEventArgs)arg;
                this.IDExchangeCompleted(this, new IDExchangeCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }

        // ---- InputAssay ----

        /// <remarks/>
        [SoapDocumentMethod(ServiceNamespace + "InputAssay", RequestNamespace = ServiceNamespace, ResponseNamespace = ServiceNamespace, Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        [return: XmlElement("AssayKey")]
        public string InputAssay(int AID, AssayColumnsType Columns, string ListKeyTIDs, string ListKeySCIDs, AssayOutcomeFilterType OutcomeFilter, [XmlIgnore] bool OutcomeFilterSpecified) {
            object[] results = this.Invoke("InputAssay", new object[] { AID, Columns, ListKeyTIDs, ListKeySCIDs, OutcomeFilter, OutcomeFilterSpecified });
            return (string)results[0];
        }

        /// <remarks/>
        public void InputAssayAsync(int AID, AssayColumnsType Columns, string ListKeyTIDs, string ListKeySCIDs, AssayOutcomeFilterType OutcomeFilter, bool OutcomeFilterSpecified) {
            this.InputAssayAsync(AID, Columns, ListKeyTIDs, ListKeySCIDs, OutcomeFilter, OutcomeFilterSpecified, null);
        }

        /// <remarks/>
        public void InputAssayAsync(int AID, AssayColumnsType Columns, string ListKeyTIDs, string ListKeySCIDs, AssayOutcomeFilterType OutcomeFilter, bool OutcomeFilterSpecified, object userState) {
            if (this.InputAssayOperationCompleted == null) {
                this.InputAssayOperationCompleted = new SendOrPostCallback(this.OnInputAssayOperationCompleted);
            }
            this.InvokeAsync("InputAssay", new object[] { AID, Columns, ListKeyTIDs, ListKeySCIDs, OutcomeFilter, OutcomeFilterSpecified }, this.InputAssayOperationCompleted, userState);
        }

        private void OnInputAssayOperationCompleted(object arg) {
            if (this.InputAssayCompleted != null) {
                InvokeCompletedEventArgs invokeArgs = (InvokeCompletedEventArgs)arg;
                this.InputAssayCompleted(this, new InputAssayCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }

        // ---- InputEntrez ----

        /// <remarks/>
        [SoapDocumentMethod(ServiceNamespace + "InputEntrez", RequestNamespace = ServiceNamespace, ResponseNamespace = ServiceNamespace, Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        [return: XmlElement("ListKey")]
        public string InputEntrez(EntrezKey EntrezKey) {
            object[] results = this.Invoke("InputEntrez", new object[] { EntrezKey });
            return (string)results[0];
        }

        /// <remarks/>
        public void InputEntrezAsync(EntrezKey EntrezKey) {
            this.InputEntrezAsync(EntrezKey, null);
        }

        /// <remarks/>
        public void InputEntrezAsync(EntrezKey EntrezKey, object userState) {
            if (this.InputEntrezOperationCompleted == null) {
                this.InputEntrezOperationCompleted = new SendOrPostCallback(this.OnInputEntrezOperationCompleted);
            }
            this.InvokeAsync("InputEntrez", new object[] { EntrezKey }, this.InputEntrezOperationCompleted, userState);
        }

        private void OnInputEntrezOperationCompleted(object arg) {
            if (this.InputEntrezCompleted != null) {
                InvokeCompletedEventArgs invokeArgs = (InvokeCompletedEventArgs)arg;
                this.InputEntrezCompleted(this, new InputEntrezCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }

        // ---- InputList ----

        /// <remarks/>
        [SoapDocumentMethod(ServiceNamespace + "InputList", RequestNamespace = ServiceNamespace, ResponseNamespace = ServiceNamespace, Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        [return: XmlElement("ListKey")]
        public string InputList(int[] ids, PCIDType idType) {
            object[] results = this.Invoke("InputList", new object[] { ids, idType });
            return (string)results[0];
        }

        /// <remarks/>
        public void InputListAsync(int[] ids, PCIDType idType) {
            this.InputListAsync(ids, idType, null);
        }

        /// <remarks/>
        public void InputListAsync(int[] ids, PCIDType idType, object userState) {
            if (this.InputListOperationCompleted == null) {
                this.InputListOperationCompleted = new SendOrPostCallback(this.OnInputListOperationCompleted);
            }
            this.InvokeAsync("InputList", new object[] { ids, idType }, this.InputListOperationCompleted, userState);
        }

        private void OnInputListOperationCompleted(object arg) {
            if (this.InputListCompleted != null) {
                InvokeCompletedEventArgs invokeArgs = (InvokeCompletedEventArgs)arg;
                this.InputListCompleted(this, new InputListCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }

        // ---- InputListString ----

        /// <remarks/>
        [SoapDocumentMethod(ServiceNamespace + "InputListString", RequestNamespace = ServiceNamespace, ResponseNamespace = ServiceNamespace, Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        [return: XmlElement("ListKey")]
        public string InputListString([XmlArrayItem(IsNullable = false)] string[] strids, PCIDType idType, string SourceName) {
            object[] results = this.Invoke("InputListString", new object[] { strids, idType, SourceName });
            return (string)results[0];
        }

        /// <remarks/>
        public void InputListStringAsync(string[] strids, PCIDType idType, string SourceName) {
            this.InputListStringAsync(strids, idType, SourceName, null);
        }

        /// <remarks/>
        public void InputListStringAsync(string[] strids, PCIDType idType, string SourceName, object userState) {
            if (this.InputListStringOperationCompleted == null) {
                this.InputListStringOperationCompleted = new SendOrPostCallback(this.OnInputListStringOperationCompleted);
            }
            this.InvokeAsync("InputListString", new object[] { strids, idType, SourceName }, this.InputListStringOperationCompleted, userState);
        }

        private void OnInputListStringOperationCompleted(object arg) {
            if (this.InputListStringCompleted != null) {
                InvokeCompletedEventArgs invokeArgs = (InvokeCompletedEventArgs)arg;
                this.InputListStringCompleted(this, new InputListStringCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }

        // ---- InputListText ----

        /// <remarks/>
        [SoapDocumentMethod(ServiceNamespace + "InputListText", RequestNamespace = ServiceNamespace, ResponseNamespace = ServiceNamespace, Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        [return: XmlElement("ListKey")]
        public string InputListText(string ids, PCIDType idType) {
            object[] results = this.Invoke("InputListText", new object[] { ids, idType });
            return (string)results[0];
        }

        /// <remarks/>
        public void InputListTextAsync(string ids, PCIDType idType) {
            this.InputListTextAsync(ids, idType, null);
        }

        /// <remarks/>
        public void InputListTextAsync(string ids, PCIDType idType, object userState) {
            if (this.InputListTextOperationCompleted == null) {
                this.InputListTextOperationCompleted = new SendOrPostCallback(this.OnInputListTextOperationCompleted);
            }
            this.InvokeAsync("InputListText", new object[] { ids, idType }, this.InputListTextOperationCompleted, userState);
        }

        private void OnInputListTextOperationCompleted(object arg) {
            if (this.InputListTextCompleted != null) {
                InvokeCompletedEventArgs invokeArgs = (InvokeCompletedEventArgs)arg;
                this.InputListTextCompleted(this, new InputListTextCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }

        // ---- InputStructure ----

        /// <remarks/>
        [SoapDocumentMethod(ServiceNamespace + "InputStructure", RequestNamespace = ServiceNamespace, ResponseNamespace = ServiceNamespace, Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        [return: XmlElement("StrKey")]
        public string InputStructure(string structure, FormatType format) {
            object[] results = this.Invoke("InputStructure", new object[] { structure, format });
            return (string)results[0];
        }

        /// <remarks/>
        public void InputStructureAsync(string structure, FormatType format) {
            this.InputStructureAsync(structure, format, null);
        }

        /// <remarks/>
        public void InputStructureAsync(string structure, FormatType format, object userState) {
            if (this.InputStructureOperationCompleted == null) {
                this.InputStructureOperationCompleted = new SendOrPostCallback(this.OnInputStructureOperationCompleted);
            }
            this.InvokeAsync("InputStructure", new object[] { structure, format }, this.InputStructureOperationCompleted, userState);
        }

        private void OnInputStructureOperationCompleted(object arg) {
            if (this.InputStructureCompleted != null) {
                InvokeCompletedEventArgs invokeArgs = (InvokeCompletedEventArgs)arg;
                this.InputStructureCompleted(this, new InputStructureCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }

        // ---- InputStructureBase64 ----

        /// <remarks/>
        [SoapDocumentMethod(ServiceNamespace + "InputStructureBase64", RequestNamespace = ServiceNamespace, ResponseNamespace = ServiceNamespace, Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        [return: XmlElement("StrKey")]
        public string InputStructureBase64([XmlElement(DataType = "base64Binary")] byte[] structure, FormatType format) {
            object[] results = this.Invoke("InputStructureBase64", new object[] { structure, format });
            return (string)results[0];
        }

        /// <remarks/>
        public void InputStructureBase64Async(byte[] structure, FormatType format) {
            this.InputStructureBase64Async(structure, format, null);
        }

        /// <remarks/>
        public void InputStructureBase64Async(byte[] structure, FormatType format, object userState) {
            if (this.InputStructureBase64OperationCompleted == null) {
                this.InputStructureBase64OperationCompleted = new SendOrPostCallback(this.OnInputStructureBase64OperationCompleted);
            }
            this.InvokeAsync("InputStructureBase64", new object[] { structure, format }, this.InputStructureBase64OperationCompleted, userState);
        }

        private void OnInputStructureBase64OperationCompleted(object arg) {
            if (this.InputStructureBase64Completed != null) {
                InvokeCompletedEventArgs invokeArgs = (InvokeCompletedEventArgs)arg;
                this.InputStructureBase64Completed(this, new InputStructureBase64CompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }

        // ---- MFSearch ----

        /// <remarks/>
        [SoapDocumentMethod(ServiceNamespace + "MFSearch", RequestNamespace = ServiceNamespace, ResponseNamespace = ServiceNamespace, Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        [return: XmlElement("ListKey")]
        public string MFSearch(string MF, MFSearchOptions mfOptions, LimitsType limits) {
            object[] results = this.Invoke("MFSearch", new object[] { MF, mfOptions, limits });
            return (string)results[0];
        }

        /// <remarks/>
        public void MFSearchAsync(string MF, MFSearchOptions mfOptions, LimitsType limits) {
            this.MFSearchAsync(MF, mfOptions, limits, null);
        }

        /// <remarks/>
        public void MFSearchAsync(string MF, MFSearchOptions mfOptions, LimitsType limits, object userState) {
            if (this.MFSearchOperationCompleted == null) {
                this.MFSearchOperationCompleted = new SendOrPostCallback(this.OnMFSearchOperationCompleted);
            }
            this.InvokeAsync("MFSearch", new object[] { MF, mfOptions, limits }, this.MFSearchOperationCompleted, userState);
        }

        private void OnMFSearchOperationCompleted(object arg) {
            if (this.MFSearchCompleted != null) {
                InvokeCompletedEventArgs invokeArgs = (InvokeCompletedEventArgs)arg;
                this.MFSearchCompleted(this, new MFSearchCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }

        // ---- ScoreMatrix ----

        /// <remarks/>
        [SoapDocumentMethod(ServiceNamespace + "ScoreMatrix", RequestNamespace = ServiceNamespace, ResponseNamespace = ServiceNamespace, Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        [return: XmlElement("DownloadKey")]
        public string ScoreMatrix(string ListKey, string SecondaryListKey, ScoreTypeType ScoreType, MatrixFormatType MatrixFormat, CompressType eCompress, [XmlIgnore] bool eCompressSpecified, int N3DConformers, [XmlIgnore] bool N3DConformersSpecified, bool No3DParent, [XmlIgnore] bool No3DParentSpecified) {
            object[] results = this.Invoke("ScoreMatrix", new object[] { ListKey, SecondaryListKey, ScoreType, MatrixFormat, eCompress, eCompressSpecified, N3DConformers, N3DConformersSpecified, No3DParent, No3DParentSpecified });
            return (string)results[0];
        }

        /// <remarks/>
        public void ScoreMatrixAsync(string ListKey, string SecondaryListKey, ScoreTypeType ScoreType, MatrixFormatType MatrixFormat, CompressType eCompress, bool eCompressSpecified, int N3DConformers, bool N3DConformersSpecified, bool No3DParent, bool No3DParentSpecified) {
            this.ScoreMatrixAsync(ListKey, SecondaryListKey, ScoreType, MatrixFormat, eCompress, eCompressSpecified, N3DConformers, N3DConformersSpecified, No3DParent, No3DParentSpecified, null);
        }

        /// <remarks/>
        public void ScoreMatrixAsync(string ListKey, string SecondaryListKey, ScoreTypeType ScoreType, MatrixFormatType MatrixFormat, CompressType eCompress, bool eCompressSpecified, int N3DConformers, bool N3DConformersSpecified, bool No3DParent, bool No3DParentSpecified, object userState) {
            if (this.ScoreMatrixOperationCompleted == null) {
                this.ScoreMatrixOperationCompleted = new SendOrPostCallback(this.OnScoreMatrixOperationCompleted);
            }
            this.InvokeAsync("ScoreMatrix", new object[] { ListKey, SecondaryListKey, ScoreType, MatrixFormat, eCompress, eCompressSpecified, N3DConformers, N3DConformersSpecified, No3DParent, No3DParentSpecified }, this.ScoreMatrixOperationCompleted, userState);
        }

        private void OnScoreMatrixOperationCompleted(object arg) {
            if (this.ScoreMatrixCompleted != null) {
                InvokeCompletedEventArgs invokeArgs = (InvokeCompletedEventArgs)arg;
                this.ScoreMatrixCompleted(this, new ScoreMatrixCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }

        // ---- SimilaritySearch2D ----

        /// <remarks/>
        [SoapDocumentMethod(ServiceNamespace + "SimilaritySearch2D", RequestNamespace = ServiceNamespace, ResponseNamespace = ServiceNamespace, Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        [return: XmlElement("ListKey")]
        public string SimilaritySearch2D(string StrKey, SimilaritySearchOptions simOptions, LimitsType limits) {
            object[] results = this.Invoke("SimilaritySearch2D", new object[] { StrKey, simOptions, limits });
            return (string)results[0];
        }

        /// <remarks/>
        public void SimilaritySearch2DAsync(string StrKey, SimilaritySearchOptions simOptions, LimitsType limits) {
            this.SimilaritySearch2DAsync(StrKey, simOptions, limits, null);
        }

        /// <remarks/>
        public void SimilaritySearch2DAsync(string StrKey, SimilaritySearchOptions simOptions, LimitsType limits, object userState) {
            if (this.SimilaritySearch2DOperationCompleted == null) {
                this.SimilaritySearch2DOperationCompleted = new SendOrPostCallback(this.OnSimilaritySearch2DOperationCompleted);
            }
            this.InvokeAsync("SimilaritySearch2D", new object[] { StrKey, simOptions, limits }, this.SimilaritySearch2DOperationCompleted, userState);
        }

        private void OnSimilaritySearch2DOperationCompleted(object arg) {
            if (this.SimilaritySearch2DCompleted != null) {
                InvokeCompletedEventArgs invokeArgs = (InvokeCompletedEventArgs)arg;
                this.SimilaritySearch2DCompleted(this, new SimilaritySearch2DCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }

        // ---- Standardize ----

        /// <remarks/>
        [SoapDocumentMethod(ServiceNamespace + "Standardize", RequestNamespace = ServiceNamespace, ResponseNamespace = ServiceNamespace, Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        public void Standardize(ref string StrKey) {
            object[] results = this.Invoke("Standardize", new object[] { StrKey });
            StrKey = (string)results[0];
        }

        /// <remarks/>
        public void StandardizeAsync(string StrKey) {
            this.StandardizeAsync(StrKey, null);
        }

        /// <remarks/>
        public void StandardizeAsync(string StrKey, object userState) {
            if (this.StandardizeOperationCompleted == null) {
                this.StandardizeOperationCompleted = new SendOrPostCallback(this.OnStandardizeOperationCompleted);
            }
            this.InvokeAsync("Standardize", new object[] { StrKey }, this.StandardizeOperationCompleted, userState);
        }

        private void OnStandardizeOperationCompleted(object arg) {
            if (this.StandardizeCompleted != null) {
                InvokeCompletedEventArgs invokeArgs = (InvokeCompletedEventArgs)arg;
                this.StandardizeCompleted(this, new StandardizeCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }

        // ---- SubstructureSearch ----

        /// <remarks/>
        [SoapDocumentMethod(ServiceNamespace + "SubstructureSearch", RequestNamespace = ServiceNamespace, ResponseNamespace = ServiceNamespace, Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        [return: XmlElement("ListKey")]
        public string SubstructureSearch(string StrKey, StructureSearchOptions ssOptions, LimitsType limits) {
            object[] results = this.Invoke("SubstructureSearch", new object[] { StrKey, ssOptions, limits });
            return (string)results[0];
        }

        /// <remarks/>
        public void SubstructureSearchAsync(string StrKey, StructureSearchOptions ssOptions, LimitsType limits) {
            this.SubstructureSearchAsync(StrKey, ssOptions, limits, null);
        }

        /// <remarks/>
        public void SubstructureSearchAsync(string StrKey, StructureSearchOptions ssOptions, LimitsType limits, object userState) {
            if (this.SubstructureSearchOperationCompleted == null) {
                this.SubstructureSearchOperationCompleted = new SendOrPostCallback(this.OnSubstructureSearchOperationCompleted);
            }
            this.InvokeAsync("SubstructureSearch", new object[] { StrKey, ssOptions, limits }, this.SubstructureSearchOperationCompleted, userState);
        }

        private void OnSubstructureSearchOperationCompleted(object arg) {
            if (this.SubstructureSearchCompleted != null) {
                InvokeCompletedEventArgs invokeArgs = (InvokeCompletedEventArgs)arg;
                this.SubstructureSearchCompleted(this, new SubstructureSearchCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }

        // ---- SuperstructureSearch ----

        /// <remarks/>
        [SoapDocumentMethod(ServiceNamespace + "SuperstructureSearch", RequestNamespace = ServiceNamespace, ResponseNamespace = ServiceNamespace, Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        [return: XmlElement("ListKey")]
        public string SuperstructureSearch(string StrKey, StructureSearchOptions ssOptions, LimitsType limits) {
            object[] results = this.Invoke("SuperstructureSearch", new object[] { StrKey, ssOptions, limits });
            return (string)results[0];
        }

        /// <remarks/>
        public void SuperstructureSearchAsync(string StrKey, StructureSearchOptions ssOptions, LimitsType limits) {
            this.SuperstructureSearchAsync(StrKey, ssOptions, limits, null);
        }

        /// <remarks/>
        public void SuperstructureSearchAsync(string StrKey, StructureSearchOptions ssOptions, LimitsType limits, object userState) {
            if (this.SuperstructureSearchOperationCompleted == null) {
                this.SuperstructureSearchOperationCompleted = new SendOrPostCallback(this.OnSuperstructureSearchOperationCompleted);
            }
            this.InvokeAsync("SuperstructureSearch", new object[] { StrKey, ssOptions, limits }, this.SuperstructureSearchOperationCompleted, userState);
        }

        private void OnSuperstructureSearchOperationCompleted(object arg) {
            if (this.SuperstructureSearchCompleted != null) {
                InvokeCompletedEventArgs invokeArgs = (InvokeCompletedEventArgs)arg;
                this.SuperstructureSearchCompleted(this, new SuperstructureSearchCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }

        /// <remarks/>
        public new void CancelAsync(object userState) {
            base.CancelAsync(userState);
        }

        private bool IsLocalFileSystemWebService(string url) {
            if (url == null || url == string.Empty) {
                return false;
            }
            Uri wsUri = new Uri(url);
            if (wsUri.Port >= 1024
                    && string.Compare(wsUri.Host, "localHost", StringComparison.OrdinalIgnoreCase) == 0) {
                return true;
            }
            return false;
        }
    }
}
