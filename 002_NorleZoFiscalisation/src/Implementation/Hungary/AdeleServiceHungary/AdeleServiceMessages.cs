/*
 * Defines the wrapped message contracts for the service operations: each request class becomes a
 * body element named by its WrapperName, and each public field becomes one child element, written
 * in the order its Order value gives. Request classes carry a call's arguments as positional
 * fields arg0, arg1 and arg2. Response classes either have no members, so their reply gives the
 * caller no data, or have a single field named return whose type comes from the companion types
 * file. Several replies return only an adeleError, and DocumentResponse wraps a documentResult
 * with an Error and a DocumentID; AdeleResponse pairs an adeleError with that whole
 * DocumentResponse. Every field keeps its XmlElement form unqualified, so when the XmlSerializer
 * writes it, the child element has no namespace even though its wrapper sits in the service
 * namespace.
 */
namespace NorleZo.Fiscalisation.Implementation.Hungary.AdeleServiceHungary {
    using System.ServiceModel;
    using System.Xml.Schema;
    using System.Xml.Serialization;

    [MessageContract(WrapperName="WriteCustomerDisplay", WrapperNamespace="http://service.adelehu.bbox.hu/", IsWrapped=true)]
    public partial class WriteCustomerDisplayRequest {
        /// <summary>
        /// Order 0 makes arg0 the first child of the WriteCustomerDisplay wrapper; the argument
        /// names carry nothing beyond position, so a value's role is fixed by its place in the
        /// sequence alone.
        /// </summary>
        [MessageBodyMember(Namespace="http://service.adelehu.bbox.hu/", Order=0)]
        [XmlElement(Form=XmlSchemaForm.Unqualified)]
        public string arg0;
        /// <summary>
        /// Order 1 places arg1 second; a null string here is left out by the XmlSerializer rather
        /// than sent as an empty element, since the element is not marked nullable.
        /// </summary>
        [MessageBodyMember(Namespace="http://service.adelehu.bbox.hu/", Order=1)]
        [XmlElement(Form=XmlSchemaForm.Unqualified)]
        public string arg1;
    }

    [MessageContract(WrapperName="WriteCustomerDisplayResponse", WrapperNamespace="http://service.adelehu.bbox.hu/", IsWrapped=true)]
    public partial class WriteCustomerDisplayResponse {
    }

    [MessageContract(WrapperName="GetMiddlewareParameter", WrapperNamespace="http://service.adelehu.bbox.hu/", IsWrapped=true)]
    public partial class GetMiddlewareParameterRequest {
        /// <summary>
        /// Two string parts as in WriteCustomerDisplay, here wrapped in GetMiddlewareParameter;
        /// Order 0 writes arg0 first.
        /// </summary>
        [MessageBodyMember(Namespace="http://service.adelehu.bbox.hu/", Order=0)]
        [XmlElement(Form=XmlSchemaForm.Unqualified)]
        public string arg0;
        /// <summary>
        /// Second string part of the parameter request, written after arg0.
        /// </summary>
        [MessageBodyMember(Namespace="http://service.adelehu.bbox.hu/", Order=1)]
        [XmlElement(Form=XmlSchemaForm.Unqualified)]
        public string arg1;
    }

    [MessageContract(WrapperName="GetMiddlewareParameterResponse", WrapperNamespace="http://service.adelehu.bbox.hu/", IsWrapped=true)]
    public partial class GetMiddlewareParameterResponse {
        [MessageBodyMember(Namespace="http://service.adelehu.bbox.hu/", Order=0)]
        [XmlElement(Form=XmlSchemaForm.Unqualified)]
        public string @return;
    }

    [MessageContract(WrapperName="PrintFiscalMemoryListbyZ", WrapperNamespace="http://service.adelehu.bbox.hu/", IsWrapped=true)]
    public partial class PrintFiscalMemoryListbyZRequest {
        /// <summary>
        /// An int part has no null state, so arg0 is always written, and 0 is sent when the caller
        /// leaves it unset.
        /// </summary>
        [MessageBodyMember(Namespace="http://service.adelehu.bbox.hu/", Order=0)]
        [XmlElement(Form=XmlSchemaForm.Unqualified)]
        public int arg0;
        /// <summary>
        /// Second int part, also always written; the PrintFiscalMemoryListbyZ wrapper holds both
        /// numbers in the sequence Order 0 then 1.
        /// </summary>
        [MessageBodyMember(Namespace="http://service.adelehu.bbox.hu/", Order=1)]
        [XmlElement(Form=XmlSchemaForm.Unqualified)]
        public int arg1;
    }

    [MessageContract(WrapperName="PrintFiscalMemoryListbyZResponse", WrapperNamespace="http://service.adelehu.bbox.hu/", IsWrapped=true)]
    public partial class PrintFiscalMemoryListbyZResponse {
    }

    [MessageContract(WrapperName="PrintFiscalMemoryList", WrapperNamespace="http://service.adelehu.bbox.hu/", IsWrapped=true)]
    public partial class PrintFiscalMemoryListRequest {
        /// <summary>
        /// A DateTime part is written as an xs:dateTime value; unlike a string it is never omitted,
        /// so an unset field sends DateTime.MinValue.
        /// </summary>
        [MessageBodyMember(Namespace="http://service.adelehu.bbox.hu/", Order=0)]
        [XmlElement(Form=XmlSchemaForm.Unqualified)]
        public DateTime arg0;
        /// <summary>
        /// Second date of the PrintFiscalMemoryList request, written after arg0.
        /// </summary>
        [MessageBodyMember(Namespace="http://service.adelehu.bbox.hu/", Order=1)]
        [XmlElement(Form=XmlSchemaForm.Unqualified)]
        public DateTime arg1;
    }

    [MessageContract(WrapperName="PrintFiscalMemoryListResponse", WrapperNamespace="http://service.adelehu.bbox.hu/", IsWrapped=true)]
    public partial class PrintFiscalMemoryListResponse {
    }

    [MessageContract(WrapperName="DeletePendingDocuments", WrapperNamespace="http://service.adelehu.bbox.hu/", IsWrapped=true)]
    public partial class DeletePendingDocumentsRequest {
    }

    [MessageContract(WrapperName="DeletePendingDocumentsResponse", WrapperNamespace="http://service.adelehu.bbox.hu/", IsWrapped=true)]
    public partial class DeletePendingDocumentsResponse {
    }

    [MessageContract(WrapperName="GetDailyDocuments", WrapperNamespace="http://service.adelehu.bbox.hu/", IsWrapped=true)]
    public partial class GetDailyDocumentsRequest {
        /// <summary>
        /// Single int part of GetDailyDocuments; the matching response has no members, so nothing
        /// from the reply reaches the caller.
        /// </summary>
        [MessageBodyMember(Namespace="http://service.adelehu.bbox.hu/", Order=0)]
        [XmlElement(Form=XmlSchemaForm.Unqualified)]
        public int arg0;
    }

    [MessageContract(WrapperName="GetDailyDocumentsResponse", WrapperNamespace="http://service.adelehu.bbox.hu/", IsWrapped=true)]
    public partial class GetDailyDocumentsResponse {
    }

    [MessageContract(WrapperName="SetUUC", WrapperNamespace="http://service.adelehu.bbox.hu/", IsWrapped=true)]
    public partial class SetUUCRequest {
        /// <summary>
        /// First of two strings for SetUUC; as with every string part here, null leaves the element
        /// out.
        /// </summary>
        [MessageBodyMember(Namespace="http://service.adelehu.bbox.hu/", Order=0)]
        [XmlElement(Form=XmlSchemaForm.Unqualified)]
        public string arg0;
        /// <summary>
        /// Second SetUUC string, placed after arg0 by Order 1.
        /// </summary>
        [MessageBodyMember(Namespace="http://service.adelehu.bbox.hu/", Order=1)]
        [XmlElement(Form=XmlSchemaForm.Unqualified)]
        public string arg1;
    }

    [MessageContract(WrapperName="SetUUCResponse", WrapperNamespace="http://service.adelehu.bbox.hu/", IsWrapped=true)]
    public partial class SetUUCResponse {
    }

    [MessageContract(WrapperName="Document", WrapperNamespace="http://service.adelehu.bbox.hu/", IsWrapped=true)]
    public partial class DocumentRequest {
        /// <summary>
        /// The whole document travels in one complex part: the DocumentContainer from the types
        /// file is written as the arg0 child of the Document wrapper, with its own properties
        /// nested inside it.
        /// </summary>
        [MessageBodyMember(Namespace="http://service.adelehu.bbox.hu/", Order=0)]
        [XmlElement(Form=XmlSchemaForm.Unqualified)]
        public DocumentContainer arg0;
    }

    [MessageContract(WrapperName="DocumentResponse", WrapperNamespace="http://service.adelehu.bbox.hu/", IsWrapped=true)]
    public partial class DocumentResponse {
        /// <summary>
        /// Holds the documentResult whose Error and DocumentID a caller reads; AdeleResponse keeps
        /// this DocumentResponse beside an adeleError.
        /// </summary>
        [MessageBodyMember(Namespace="http://service.adelehu.bbox.hu/", Order=0)]
        [XmlElement(Form=XmlSchemaForm.Unqualified)]
        public documentResult @return;
    }

    [MessageContract(WrapperName="GetAdeleInfo", WrapperNamespace="http://service.adelehu.bbox.hu/", IsWrapped=true)]
    public partial class GetAdeleInfoRequest {
    }

    [MessageContract(WrapperName="GetAdeleInfoResponse", WrapperNamespace="http://service.adelehu.bbox.hu/", IsWrapped=true)]
    public partial class GetAdeleInfoResponse {
        /// <summary>
        /// GetAdeleInfo takes no parts; its reply returns an adeleInfo carrying the values VAT1 to
        /// VAT5 as doubles.
        /// </summary>
        [MessageBodyMember(Namespace="http://service.adelehu.bbox.hu/", Order=0)]
        [XmlElement(Form=XmlSchemaForm.Unqualified)]
        public adeleInfo @return;
    }

    [MessageContract(WrapperName="CloseFiscalDay", WrapperNamespace="http://service.adelehu.bbox.hu/", IsWrapped=true)]
    public partial class CloseFiscalDayRequest {
    }

    [MessageContract(WrapperName="CloseFiscalDayResponse", WrapperNamespace="http://service.adelehu.bbox.hu/", IsWrapped=true)]
    public partial class CloseFiscalDayResponse {
        /// <summary>
        /// CloseFiscalDay's reply is just an adeleError, the same shape used by EnableUSB,
        /// DisableUSB, CashReport, Ping and PrintDocumentList.
        /// </summary>
        [MessageBodyMember(Namespace="http://service.adelehu.bbox.hu/", Order=0)]
        [XmlElement(Form=XmlSchemaForm.Unqualified)]
        public adeleError @return;
    }

    [MessageContract(WrapperName="GetClosureData", WrapperNamespace="http://service.adelehu.bbox.hu/", IsWrapped=true)]
    public partial class GetClosureDataRequest {
        /// <summary>
        /// Single int part of GetClosureData, always written since an int cannot be null.
        /// </summary>
        [MessageBodyMember(Namespace="http://service.adelehu.bbox.hu/", Order=0)]
        [XmlElement(Form=XmlSchemaForm.Unqualified)]
        public int arg0;
    }

    [MessageContract(WrapperName="GetClosureDataResponse", WrapperNamespace="http://service.adelehu.bbox.hu/", IsWrapped=true)]
    public partial class GetClosureDataResponse {
        /// <summary>
        /// closureData carries ClosureDate as a string, so the date text in the reply reaches the
        /// caller unparsed.
        /// </summary>
        [MessageBodyMember(Namespace="http://service.adelehu.bbox.hu/", Order=0)]
        [XmlElement(Form=XmlSchemaForm.Unqualified)]
        public closureData @return;
    }

    [MessageContract(WrapperName="LoginCashier", WrapperNamespace="http://service.adelehu.bbox.hu/", IsWrapped=true)]
    public partial class LoginCashierRequest {
        /// <summary>
        /// First LoginCashier string; both parts are strings, and either is omitted when null.
        /// </summary>
        [MessageBodyMember(Namespace="http://service.adelehu.bbox.hu/", Order=0)]
        [XmlElement(Form=XmlSchemaForm.Unqualified)]
        public string arg0;
        /// <summary>
        /// Second LoginCashier string at Order 1; the response class is empty, so the call returns
        /// no data.
        /// </summary>
        [MessageBodyMember(Namespace="http://service.adelehu.bbox.hu/", Order=1)]
        [XmlElement(Form=XmlSchemaForm.Unqualified)]
        public string arg1;
    }

    [MessageContract(WrapperName="LoginCashierResponse", WrapperNamespace="http://service.adelehu.bbox.hu/", IsWrapped=true)]
    public partial class LoginCashierResponse {
    }

    [MessageContract(WrapperName="PrintAEEInfo", WrapperNamespace="http://service.adelehu.bbox.hu/", IsWrapped=true)]
    public partial class PrintAEEInfoRequest {
    }

    [MessageContract(WrapperName="PrintAEEInfoResponse", WrapperNamespace="http://service.adelehu.bbox.hu/", IsWrapped=true)]
    public partial class PrintAEEInfoResponse {
    }

    [MessageContract(WrapperName="StartComlog", WrapperNamespace="http://service.adelehu.bbox.hu/", IsWrapped=true)]
    public partial class StartComlogRequest {
        /// <summary>
        /// First StartComlog string part.
        /// </summary>
        [MessageBodyMember(Namespace="http://service.adelehu.bbox.hu/", Order=0)]
        [XmlElement(Form=XmlSchemaForm.Unqualified)]
        public string arg0;
        /// <summary>
        /// Second StartComlog string, written after arg0.
        /// </summary>
        [MessageBodyMember(Namespace="http://service.adelehu.bbox.hu/", Order=1)]
        [XmlElement(Form=XmlSchemaForm.Unqualified)]
        public string arg1;
    }

    [MessageContract(WrapperName="StartComlogResponse", WrapperNamespace="http://service.adelehu.bbox.hu/", IsWrapped=true)]
    public partial class StartComlogResponse {
    }

    [MessageContract(WrapperName="RequestFirmware", WrapperNamespace="http://service.adelehu.bbox.hu/", IsWrapped=true)]
    public partial class RequestFirmwareRequest {
        /// <summary>
        /// Only part of RequestFirmware, a string.
        /// </summary>
        [MessageBodyMember(Namespace="http://service.adelehu.bbox.hu/", Order=0)]
        [XmlElement(Form=XmlSchemaForm.Unqualified)]
        public string arg0;
    }

    [MessageContract(WrapperName="RequestFirmwareResponse", WrapperNamespace="http://service.adelehu.bbox.hu/", IsWrapped=true)]
    public partial class RequestFirmwareResponse {
    }

    [MessageContract(WrapperName="EnableUSB", WrapperNamespace="http://service.adelehu.bbox.hu/", IsWrapped=true)]
    public partial class EnableUSBRequest {
    }

    [MessageContract(WrapperName="EnableUSBResponse", WrapperNamespace="http://service.adelehu.bbox.hu/", IsWrapped=true)]
    public partial class EnableUSBResponse {
        /// <summary>
        /// adeleError return of EnableUSB; the request carries no parts, so its wrapper element is
        /// sent empty.
        /// </summary>
        [MessageBodyMember(Namespace="http://service.adelehu.bbox.hu/", Order=0)]
        [XmlElement(Form=XmlSchemaForm.Unqualified)]
        public adeleError @return;
    }

    [MessageContract(WrapperName="DisableUSB", WrapperNamespace="http://service.adelehu.bbox.hu/", IsWrapped=true)]
    public partial class DisableUSBRequest {
    }

    [MessageContract(WrapperName="DisableUSBResponse", WrapperNamespace="http://service.adelehu.bbox.hu/", IsWrapped=true)]
    public partial class DisableUSBResponse {
        /// <summary>
        /// DisableUSB mirrors EnableUSB: an empty request wrapper and an adeleError reply.
        /// </summary>
        [MessageBodyMember(Namespace="http://service.adelehu.bbox.hu/", Order=0)]
        [XmlElement(Form=XmlSchemaForm.Unqualified)]
        public adeleError @return;
    }

    [MessageContract(WrapperName="getDrawerContent", WrapperNamespace="http://service.adelehu.bbox.hu/", IsWrapped=true)]
    public partial class getDrawerContentRequest {
    }

    [MessageContract(WrapperName="getDrawerContentResponse", WrapperNamespace="http://service.adelehu.bbox.hu/", IsWrapped=true)]
    public partial class getDrawerContentResponse {
    }

    [MessageContract(WrapperName="Personalization", WrapperNamespace="http://service.adelehu.bbox.hu/", IsWrapped=true)]
    public partial class PersonalizationRequest {
        /// <summary>
        /// Personalization is the only request here with three parts; Order 0, 1 and 2 fix arg0,
        /// arg1 and arg2 as the element sequence.
        /// </summary>
        [MessageBodyMember(Namespace="http://service.adelehu.bbox.hu/", Order=0)]
        [XmlElement(Form=XmlSchemaForm.Unqualified)]
        public string arg0;
        /// <summary>
        /// Second Personalization string.
        /// </summary>
        [MessageBodyMember(Namespace="http://service.adelehu.bbox.hu/", Order=1)]
        [XmlElement(Form=XmlSchemaForm.Unqualified)]
        public string arg1;
        /// <summary>
        /// Third string, written last by Order 2; a further part would take the next Order value to
        /// keep the sequence intact.
        /// </summary>
        [MessageBodyMember(Namespace="http://service.adelehu.bbox.hu/", Order=2)]
        [XmlElement(Form=XmlSchemaForm.Unqualified)]
        public string arg2;
    }

    [MessageContract(WrapperName="PersonalizationResponse", WrapperNamespace="http://service.adelehu.bbox.hu/", IsWrapped=true)]
    public partial class PersonalizationResponse {
    }

    [MessageContract(WrapperName="PrintReceiptCopy", WrapperNamespace="http://service.adelehu.bbox.hu/", IsWrapped=true)]
    public partial class PrintReceiptCopyRequest {
        /// <summary>
        /// Single string part of PrintReceiptCopy.
        /// </summary>
        [MessageBodyMember(Namespace="http://service.adelehu.bbox.hu/", Order=0)]
        [XmlElement(Form=XmlSchemaForm.Unqualified)]
        public string arg0;
    }

    [MessageContract(WrapperName="PrintReceiptCopyResponse", WrapperNamespace="http://service.adelehu.bbox.hu/", IsWrapped=true)]
    public partial class PrintReceiptCopyResponse {
    }

    [MessageContract(WrapperName="RestartAEE", WrapperNamespace="http://service.adelehu.bbox.hu/", IsWrapped=true)]
    public partial class RestartAEERequest {
        /// <summary>
        /// Single string part of RestartAEE.
        /// </summary>
        [MessageBodyMember(Namespace="http://service.adelehu.bbox.hu/", Order=0)]
        [XmlElement(Form=XmlSchemaForm.Unqualified)]
        public string arg0;
    }

    [MessageContract(WrapperName="RestartAEEResponse", WrapperNamespace="http://service.adelehu.bbox.hu/", IsWrapped=true)]
    public partial class RestartAEEResponse {
    }

    [MessageContract(WrapperName="GetDocumentInfo", WrapperNamespace="http://service.adelehu.bbox.hu/", IsWrapped=true)]
    public partial class GetDocumentInfoRequest {
        /// <summary>
        /// Single string part of GetDocumentInfo; its response has no members, so the call returns
        /// no data to the caller.
        /// </summary>
        [MessageBodyMember(Namespace="http://service.adelehu.bbox.hu/", Order=0)]
        [XmlElement(Form=XmlSchemaForm.Unqualified)]
        public string arg0;
    }

    [MessageContract(WrapperName="GetDocumentInfoResponse", WrapperNamespace="http://service.adelehu.bbox.hu/", IsWrapped=true)]
    public partial class GetDocumentInfoResponse {
    }

    [MessageContract(WrapperName="GetLedState", WrapperNamespace="http://service.adelehu.bbox.hu/", IsWrapped=true)]
    public partial class GetLedStateRequest {
    }

    [MessageContract(WrapperName="GetLedStateResponse", WrapperNamespace="http://service.adelehu.bbox.hu/", IsWrapped=true)]
    public partial class GetLedStateResponse {
        /// <summary>
        /// ledStateData bundles an adeleError with the LedState string, so this reply carries both
        /// an error and data.
        /// </summary>
        [MessageBodyMember(Namespace="http://service.adelehu.bbox.hu/", Order=0)]
        [XmlElement(Form=XmlSchemaForm.Unqualified)]
        public ledStateData @return;
    }

    [MessageContract(WrapperName="DownloadElectronicJorunal", WrapperNamespace="http://service.adelehu.bbox.hu/", IsWrapped=true)]
    public partial class DownloadElectronicJorunalRequest {
        /// <summary>
        /// DownloadElectronicJorunal mixes part types, an int first and a string second: the int is
        /// always written, while a null string is left out.
        /// </summary>
        [MessageBodyMember(Namespace="http://service.adelehu.bbox.hu/", Order=0)]
        [XmlElement(Form=XmlSchemaForm.Unqualified)]
        public int arg0;
        /// <summary>
        /// String part placed after the int by Order 1.
        /// </summary>
        [MessageBodyMember(Namespace="http://service.adelehu.bbox.hu/", Order=1)]
        [XmlElement(Form=XmlSchemaForm.Unqualified)]
        public string arg1;
    }

    [MessageContract(WrapperName="DownloadElectronicJorunalResponse", WrapperNamespace="http://service.adelehu.bbox.hu/", IsWrapped=true)]
    public partial class DownloadElectronicJorunalResponse {
    }

    [MessageContract(WrapperName="PrintMonthlyServiceChargeReport", WrapperNamespace="http://service.adelehu.bbox.hu/", IsWrapped=true)]
    public partial class PrintMonthlyServiceChargeReportRequest {
        /// <summary>
        /// First of two ints for PrintMonthlyServiceChargeReport; both are always written.
        /// </summary>
        [MessageBodyMember(Namespace="http://service.adelehu.bbox.hu/", Order=0)]
        [XmlElement(Form=XmlSchemaForm.Unqualified)]
        public int arg0;
        /// <summary>
        /// Second int, written after arg0.
        /// </summary>
        [MessageBodyMember(Namespace="http://service.adelehu.bbox.hu/", Order=1)]
        [XmlElement(Form=XmlSchemaForm.Unqualified)]
        public int arg1;
    }

    [MessageContract(WrapperName="PrintMonthlyServiceChargeReportResponse", WrapperNamespace="http://service.adelehu.bbox.hu/", IsWrapped=true)]
    public partial class PrintMonthlyServiceChargeReportResponse {
    }

    [MessageContract(WrapperName="GetServiceToken", WrapperNamespace="http://service.adelehu.bbox.hu/", IsWrapped=true)]
    public partial class GetServiceTokenRequest {
        /// <summary>
        /// Single string part of GetServiceToken; the reply class is empty.
        /// </summary>
        [MessageBodyMember(Namespace="http://service.adelehu.bbox.hu/", Order=0)]
        [XmlElement(Form=XmlSchemaForm.Unqualified)]
        public string arg0;
    }

    [MessageContract(WrapperName="GetServiceTokenResponse", WrapperNamespace="http://service.adelehu.bbox.hu/", IsWrapped=true)]
    public partial class GetServiceTokenResponse {
    }

    [MessageContract(WrapperName="BlockSystem", WrapperNamespace="http://service.adelehu.bbox.hu/", IsWrapped=true)]
    public partial class BlockSystemRequest {
    }

    [MessageContract(WrapperName="BlockSystemResponse", WrapperNamespace="http://service.adelehu.bbox.hu/", IsWrapped=true)]
    public partial class BlockSystemResponse {
    }

    [MessageContract(WrapperName="getModemDetails", WrapperNamespace="http://service.adelehu.bbox.hu/", IsWrapped=true)]
    public partial class getModemDetailsRequest {
    }

    [MessageContract(WrapperName="getModemDetailsResponse", WrapperNamespace="http://service.adelehu.bbox.hu/", IsWrapped=true)]
    public partial class getModemDetailsResponse {
    }

    [MessageContract(WrapperName="CloseServiceMode", WrapperNamespace="http://service.adelehu.bbox.hu/", IsWrapped=true)]
    public partial class CloseServiceModeRequest {
    }

    [MessageContract(WrapperName="CloseServiceModeResponse", WrapperNamespace="http://service.adelehu.bbox.hu/", IsWrapped=true)]
    public partial class CloseServiceModeResponse {
    }

    [MessageContract(WrapperName="GetIdenData", WrapperNamespace="http://service.adelehu.bbox.hu/", IsWrapped=true)]
    public partial class GetIdenDataRequest {
    }

    [MessageContract(WrapperName="GetIdenDataResponse", WrapperNamespace="http://service.adelehu.bbox.hu/", IsWrapped=true)]
    public partial class GetIdenDataResponse {
    }

    [MessageContract(WrapperName="StartServiceMode", WrapperNamespace="http://service.adelehu.bbox.hu/", IsWrapped=true)]
    public partial class StartServiceModeRequest {
        /// <summary>
        /// Single string part of StartServiceMode, while CloseServiceMode takes none.
        /// </summary>
        [MessageBodyMember(Namespace="http://service.adelehu.bbox.hu/", Order=0)]
        [XmlElement(Form=XmlSchemaForm.Unqualified)]
        public string arg0;
    }

    [MessageContract(WrapperName="StartServiceModeResponse", WrapperNamespace="http://service.adelehu.bbox.hu/", IsWrapped=true)]
    public partial class StartServiceModeResponse {
    }

    [MessageContract(WrapperName="CashReport", WrapperNamespace="http://service.adelehu.bbox.hu/", IsWrapped=true)]
    public partial class CashReportRequest {
    }

    [MessageContract(WrapperName="CashReportResponse", WrapperNamespace="http://service.adelehu.bbox.hu/", IsWrapped=true)]
    public partial class CashReportResponse {
        /// <summary>
        /// CashReport takes no parts and returns an adeleError; CashReport2 below takes parts and
        /// returns nothing.
        /// </summary>
        [MessageBodyMember(Namespace="http://service.adelehu.bbox.hu/", Order=0)]
        [XmlElement(Form=XmlSchemaForm.Unqualified)]
        public adeleError @return;
    }

    [MessageContract(WrapperName="UnblockSystem", WrapperNamespace="http://service.adelehu.bbox.hu/", IsWrapped=true)]
    public partial class UnblockSystemRequest {
        /// <summary>
        /// Single string part of UnblockSystem, while BlockSystem sends an empty wrapper.
        /// </summary>
        [MessageBodyMember(Namespace="http://service.adelehu.bbox.hu/", Order=0)]
        [XmlElement(Form=XmlSchemaForm.Unqualified)]
        public string arg0;
    }

    [MessageContract(WrapperName="UnblockSystemResponse", WrapperNamespace="http://service.adelehu.bbox.hu/", IsWrapped=true)]
    public partial class UnblockSystemResponse {
    }

    [MessageContract(WrapperName="LightCOMmand", WrapperNamespace="http://service.adelehu.bbox.hu/", IsWrapped=true)]
    public partial class LightCOMmandRequest {
        /// <summary>
        /// Single string part of LightCOMmand.
        /// </summary>
        [MessageBodyMember(Namespace="http://service.adelehu.bbox.hu/", Order=0)]
        [XmlElement(Form=XmlSchemaForm.Unqualified)]
        public string arg0;
    }

    [MessageContract(WrapperName="LightCOMmandResponse", WrapperNamespace="http://service.adelehu.bbox.hu/", IsWrapped=true)]
    public partial class LightCOMmandResponse {
    }

    [MessageContract(WrapperName="OpenDrawer", WrapperNamespace="http://service.adelehu.bbox.hu/", IsWrapped=true)]
    public partial class OpenDrawerRequest {
    }

    [MessageContract(WrapperName="OpenDrawerResponse", WrapperNamespace="http://service.adelehu.bbox.hu/", IsWrapped=true)]
    public partial class OpenDrawerResponse {
    }

    [MessageContract(WrapperName="DirectCommand", WrapperNamespace="http://service.adelehu.bbox.hu/", IsWrapped=true)]
    public partial class DirectCommandRequest {
        /// <summary>
        /// Single string part of DirectCommand.
        /// </summary>
        [MessageBodyMember(Namespace="http://service.adelehu.bbox.hu/", Order=0)]
        [XmlElement(Form=XmlSchemaForm.Unqualified)]
        public string arg0;
    }

    [MessageContract(WrapperName="DirectCommandResponse", WrapperNamespace="http://service.adelehu.bbox.hu/", IsWrapped=true)]
    public partial class DirectCommandResponse {
    }

    [MessageContract(WrapperName="CashReport2", WrapperNamespace="http://service.adelehu.bbox.hu/", IsWrapped=true)]
    public partial class CashReport2Request {
        /// <summary>
        /// XmlElement on an array writes one arg0 element per FreeLine with no enclosing list
        /// element: three lines give three arg0 children, and a null array gives none.
        /// </summary>
        [MessageBodyMember(Namespace="http://service.adelehu.bbox.hu/", Order=0)]
        [XmlElement(Form=XmlSchemaForm.Unqualified)]
        public FreeLine[] arg0;
        /// <summary>
        /// bool part written after the lines; like an int it has no null state, so false is still
        /// sent.
        /// </summary>
        [MessageBodyMember(Namespace="http://service.adelehu.bbox.hu/", Order=1)]
        [XmlElement(Form=XmlSchemaForm.Unqualified)]
        public bool arg1;
    }

    [MessageContract(WrapperName="CashReport2Response", WrapperNamespace="http://service.adelehu.bbox.hu/", IsWrapped=true)]
    public partial class CashReport2Response {
    }

    [MessageContract(WrapperName="DirectIO", WrapperNamespace="http://service.adelehu.bbox.hu/", IsWrapped=true)]
    public partial class DirectIORequest {
        /// <summary>
        /// Single string part of DirectIO.
        /// </summary>
        [MessageBodyMember(Namespace="http://service.adelehu.bbox.hu/", Order=0)]
        [XmlElement(Form=XmlSchemaForm.Unqualified)]
        public string arg0;
    }

    [MessageContract(WrapperName="DirectIOResponse", WrapperNamespace="http://service.adelehu.bbox.hu/", IsWrapped=true)]
    public partial class DirectIOResponse {
    }

    [MessageContract(WrapperName="Ping", WrapperNamespace="http://service.adelehu.bbox.hu/", IsWrapped=true)]
    public partial class PingRequest {
    }

    [MessageContract(WrapperName="PingResponse", WrapperNamespace="http://service.adelehu.bbox.hu/", IsWrapped=true)]
    public partial class PingResponse {
        /// <summary>
        /// Ping sends an empty wrapper and reads back only an adeleError.
        /// </summary>
        [MessageBodyMember(Namespace="http://service.adelehu.bbox.hu/", Order=0)]
        [XmlElement(Form=XmlSchemaForm.Unqualified)]
        public adeleError @return;
    }

    [MessageContract(WrapperName="PrintDocumentList", WrapperNamespace="http://service.adelehu.bbox.hu/", IsWrapped=true)]
    public partial class PrintDocumentListRequest {
        /// <summary>
        /// Single int part of PrintDocumentList, always written.
        /// </summary>
        [MessageBodyMember(Namespace="http://service.adelehu.bbox.hu/", Order=0)]
        [XmlElement(Form=XmlSchemaForm.Unqualified)]
        public int arg0;
    }

    [MessageContract(WrapperName="PrintDocumentListResponse", WrapperNamespace="http://service.adelehu.bbox.hu/", IsWrapped=true)]
    public partial class PrintDocumentListResponse {
        /// <summary>
        /// adeleError reply of PrintDocumentList.
        /// </summary>
        [MessageBodyMember(Namespace="http://service.adelehu.bbox.hu/", Order=0)]
        [XmlElement(Form=XmlSchemaForm.Unqualified)]
        public adeleError @return;
    }

    [MessageContract(WrapperName="CustomerDisplayShowitem", WrapperNamespace="http://service.adelehu.bbox.hu/", IsWrapped=true)]
    public partial class CustomerDisplayShowitemRequest {
        /// <summary>
        /// itemRow has no members, so this part is written as an empty arg0 element, or left out
        /// when null.
        /// </summary>
        [MessageBodyMember(Namespace="http://service.adelehu.bbox.hu/", Order=0)]
        [XmlElement(Form=XmlSchemaForm.Unqualified)]
        public itemRow arg0;
    }

    [MessageContract(WrapperName="CustomerDisplayShowitemResponse", WrapperNamespace="http://service.adelehu.bbox.hu/", IsWrapped=true)]
    public partial class CustomerDisplayShowitemResponse {
    }

    [MessageContract(WrapperName="EndOfAeeOperation", WrapperNamespace="http://service.adelehu.bbox.hu/", IsWrapped=true)]
    public partial class EndOfAeeOperationRequest {
        /// <summary>
        /// First EndOfAeeOperation string.
        /// </summary>
        [MessageBodyMember(Namespace="http://service.adelehu.bbox.hu/", Order=0)]
        [XmlElement(Form=XmlSchemaForm.Unqualified)]
        public string arg0;
        /// <summary>
        /// Second EndOfAeeOperation string, written after arg0.
        /// </summary>
        [MessageBodyMember(Namespace="http://service.adelehu.bbox.hu/", Order=1)]
        [XmlElement(Form=XmlSchemaForm.Unqualified)]
        public string arg1;
    }

    [MessageContract(WrapperName="EndOfAeeOperationResponse", WrapperNamespace="http://service.adelehu.bbox.hu/", IsWrapped=true)]
    public partial class EndOfAeeOperationResponse {
    }

    [MessageContract(WrapperName="ContinueOfAeeOperation", WrapperNamespace="http://service.adelehu.bbox.hu/", IsWrapped=true)]
    public partial class ContinueOfAeeOperationRequest {
        /// <summary>
        /// Single string part of ContinueOfAeeOperation.
        /// </summary>
        [MessageBodyMember(Namespace="http://service.adelehu.bbox.hu/", Order=0)]
        [XmlElement(Form=XmlSchemaForm.Unqualified)]
        public string arg0;
    }

    [MessageContract(WrapperName="ContinueOfAeeOperationResponse", WrapperNamespace="http://service.adelehu.bbox.hu/", IsWrapped=true)]
    public partial class ContinueOfAeeOperationResponse {
    }

    [MessageContract(WrapperName="GetCustomerByTaxId", WrapperNamespace="http://service.adelehu.bbox.hu/", IsWrapped=true)]
    public partial class GetCustomerByTaxIdRequest {
        /// <summary>
        /// Single string part of GetCustomerByTaxId; the response has no members, so no data is
        /// read from the reply.
        /// </summary>
        [MessageBodyMember(Namespace="http://service.adelehu.bbox.hu/", Order=0)]
        [XmlElement(Form=XmlSchemaForm.Unqualified)]
        public string arg0;
    }

    [MessageContract(WrapperName="GetCustomerByTaxIdResponse", WrapperNamespace="http://service.adelehu.bbox.hu/", IsWrapped=true)]
    public partial class GetCustomerByTaxIdResponse {
    }
}
