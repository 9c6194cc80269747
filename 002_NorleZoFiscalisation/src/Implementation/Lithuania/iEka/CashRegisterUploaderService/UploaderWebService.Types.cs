/*
 * XML shapes of the uploader service's requests and replies, read and written by XmlSerializer
 * because the service contract carries XmlSerializerFormat. Each type sits in the uploader
 * namespace through XmlType, and the contract's wrapper messages carry these requests and
 * responses as their single body member. Submissions send a base64 document with a request number,
 * and replies return an operation status, a tracking number, an optional settings cryptogram and
 * errors.
 */
using System;
using System.Xml.Serialization;

namespace NorleZo.Fiscalisation.Implementation.Lithuania.iEka.CashRegisterUploaderService
{
    // Schema types of the document uploader web service that CashRegisterUploaderConnector,
    // iEkaUtilityService and the module name; only the elements the code reads or sets.

    [XmlType(Namespace = "http://uploader.ieka.vmi.lt")]
    public enum ServiceOperationStatus { OK, ERROR }

    /// <summary>State of a submitted request.</summary>
    [XmlType(Namespace = "http://uploader.ieka.vmi.lt")]
    public enum State
    {
        /// <summary>
        /// Only this member carries XmlEnum, so its wire text is WAITING_FOR_PROCESSING while the
        /// others travel under their own names; renaming a member changes the text matched in
        /// replies, and a reply value not listed here cannot be read into this type.
        /// </summary>
        [XmlEnum("WAITING_FOR_PROCESSING")] WaitingForProcessing,
        ACCEPTED,
        PARTIALLY_ACCEPTED,
        REJECTED,
    }

    /// <summary>State of one document of a submitted request.</summary>
    [XmlType(Namespace = "http://uploader.ieka.vmi.lt")]
    public enum DocumentState { PROCESSING, OK, ACCEPTED_WITH_WARNINGS, HAD_ERRORS, DECLINED }

    [XmlType(Namespace = "http://uploader.ieka.vmi.lt")]
    public enum Severity { WARNING, ERROR, FATAL }

    /// <summary>
    /// Descriptions nest two levels, as in
    /// &lt;descriptions&gt;&lt;description&gt;&lt;description&gt;text&lt;/description&gt;&lt;/description&gt;&lt;/descriptions&gt;,
    /// because the array item and the Description property share the name description.
    /// </summary>
    [XmlType(Namespace = "http://uploader.ieka.vmi.lt")]
    public class Error
    {
        /// <summary>
        /// Every member uses Order, which XmlSerializer demands of all members once one has it, so
        /// a new member also needs an Order matching its schema position.
        /// </summary>
        [XmlElement(Order = 0)]
        public string errorCode { get; set; }

        /// <summary>
        /// Severity is a value type with no Specified flag, so an error that omits it reads as
        /// WARNING, the first member.
        /// </summary>
        [XmlElement(Order = 1)]
        public Severity severity { get; set; }

        [XmlElement(Order = 2)]
        public string detail { get; set; }

        /// <summary>
        /// XmlArray with XmlArrayItem writes a wrapper element around item elements; when the
        /// wrapper is absent the property stays null, and this holds for every array in this file.
        /// </summary>
        [XmlArray(Order = 3)]
        [XmlArrayItem("description", IsNullable = false)]
        public Description[] descriptions { get; set; }
    }

    [XmlType(Namespace = "http://uploader.ieka.vmi.lt")]
    public class Description
    {
        [XmlElement(Order = 0)]
        public string description { get; set; }
    }

    [XmlType(Namespace = "http://uploader.ieka.vmi.lt")]
    public class SettingsCryptogram
    {
        /// <summary>
        /// DataType base64Binary sends the byte array as base64 text; a null array is left out.
        /// </summary>
        [XmlElement(DataType = "base64Binary", Order = 0)]
        public byte[] settingsCryptogram { get; set; }

        [XmlElement(DataType = "base64Binary", Order = 1)]
        public byte[] settingsCryptogramSignature { get; set; }
    }

    [XmlType(Namespace = "http://uploader.ieka.vmi.lt")]
    public class DocumentStatus
    {
        /// <summary>
        /// As value types, documentNumber and documentState read as 0 and PROCESSING when the reply
        /// omits them.
        /// </summary>
        [XmlElement(Order = 0)]
        public int documentNumber { get; set; }

        [XmlElement(Order = 1)]
        public DocumentState documentState { get; set; }

        [XmlArray(Order = 2)]
        [XmlArrayItem("error", IsNullable = false)]
        public Error[] errors { get; set; }
    }

    /// <summary>
    /// HistoryItem maps no elements and XmlSerializer skips their children, so stateHistory only
    /// tells how many items came back.
    /// </summary>
    [XmlType(Namespace = "http://uploader.ieka.vmi.lt")]
    public class HistoryItem
    {
    }

    [XmlType(Namespace = "http://uploader.ieka.vmi.lt")]
    public class SubmitFiscalDayRequest
    {
        [XmlElement(DataType = "base64Binary", Order = 0)]
        public byte[] fiscalDayDocument { get; set; }

        [XmlElement(Order = 1)]
        public string requestNumber { get; set; }
    }

    [XmlType(Namespace = "http://uploader.ieka.vmi.lt")]
    public class SubmitFiscalDayResponse
    {
        /// <summary>
        /// operationStatus has no Specified flag, so a reply that omits it reads as OK, the first
        /// member; the other responses behave the same way.
        /// </summary>
        [XmlElement(Order = 0)]
        public ServiceOperationStatus operationStatus { get; set; }

        [XmlElement(Order = 1)]
        public string trackingNumber { get; set; }

        [XmlElement(Order = 2)]
        public string requestNumber { get; set; }

        [XmlElement(Order = 3)]
        public SettingsCryptogram settingsCryptogram { get; set; }

        [XmlArray(Order = 4)]
        [XmlArrayItem("error", IsNullable = false)]
        public Error[] errors { get; set; }
    }

    [XmlType(Namespace = "http://uploader.ieka.vmi.lt")]
    public class SubmitDocumentsRequest
    {
        [XmlElement(DataType = "base64Binary", Order = 0)]
        public byte[] packageDocuments { get; set; }

        [XmlElement(Order = 1)]
        public string requestNumber { get; set; }
    }

    [XmlType(Namespace = "http://uploader.ieka.vmi.lt")]
    public class SubmitDocumentsResponse
    {
        [XmlElement(Order = 0)]
        public ServiceOperationStatus operationStatus { get; set; }

        [XmlElement(Order = 1)]
        public string trackingNumber { get; set; }

        [XmlElement(Order = 2)]
        public string requestNumber { get; set; }

        [XmlElement(Order = 3)]
        public SettingsCryptogram settingsCryptogram { get; set; }

        [XmlArray(Order = 4)]
        [XmlArrayItem("error", IsNullable = false)]
        public Error[] errors { get; set; }
    }

    /// <summary>
    /// The property name Item differs from the wire name, which XmlElement fixes at requestNumber.
    /// </summary>
    [XmlType(Namespace = "http://uploader.ieka.vmi.lt")]
    public class CheckStateRequest
    {
        /// <summary>The request number of the submission asked about.</summary>
        [XmlElement("requestNumber", Order = 0)]
        public string Item { get; set; }
    }

    [XmlType(Namespace = "http://uploader.ieka.vmi.lt")]
    public class CheckStateResponse
    {
        [XmlElement(Order = 0)]
        public ServiceOperationStatus operationStatus { get; set; }

        [XmlElement(Order = 1)]
        public State state { get; set; }

        /// <summary>
        /// stateDate is read as an xs:dateTime and stays DateTime.MinValue when absent.
        /// </summary>
        [XmlElement(Order = 2)]
        public DateTime stateDate { get; set; }

        [XmlArray(Order = 3)]
        [XmlArrayItem("error", IsNullable = false)]
        public Error[] stateErrors { get; set; }

        [XmlArray(Order = 4)]
        [XmlArrayItem("documentStatus", IsNullable = false)]
        public DocumentStatus[] documentsStatuses { get; set; }

        [XmlElement(Order = 5)]
        public SettingsCryptogram settingsCryptogram { get; set; }

        [XmlArray(Order = 6)]
        [XmlArrayItem("error", IsNullable = false)]
        public Error[] errors { get; set; }
    }

    [XmlType(Namespace = "http://uploader.ieka.vmi.lt")]
    public class StateHistoryRequest
    {
        /// <summary>The request number of the submission asked about.</summary>
        [XmlElement("requestNumber", Order = 0)]
        public string Item { get; set; }
    }

    [XmlType(Namespace = "http://uploader.ieka.vmi.lt")]
    public class StateHistoryResponse
    {
        [XmlElement(Order = 0)]
        public ServiceOperationStatus operationStatus { get; set; }

        [XmlArray(Order = 1)]
        [XmlArrayItem("historyItem", IsNullable = false)]
        public HistoryItem[] stateHistory { get; set; }

        [XmlElement(Order = 2)]
        public SettingsCryptogram settingsCryptogram { get; set; }

        [XmlArray(Order = 3)]
        [XmlArrayItem("error", IsNullable = false)]
        public Error[] errors { get; set; }
    }

    /// <summary>
    /// Both GetDocumentsWithErrors types map no elements: the request goes out as an empty element
    /// and the reply's content is skipped.
    /// </summary>
    [XmlType(Namespace = "http://uploader.ieka.vmi.lt")]
    public class GetDocumentsWithErrorsRequest
    {
    }

    [XmlType(Namespace = "http://uploader.ieka.vmi.lt")]
    public class GetDocumentsWithErrorsResponse
    {
    }
}
