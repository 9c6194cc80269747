/*
 * XML shapes of the registration service's requests and replies, read and written by XmlSerializer
 * because the service contract carries XmlSerializerFormat, all placed in the cash-register
 * namespace. The contract's wrapper messages carry these requests and responses as single body
 * members. Replies with content pair an OperationStatus with the operation's results, such as
 * registration IDs, numbers or a certificate ID, and one optional Error.
 */
using System.Xml.Serialization;

namespace NorleZo.Fiscalisation.Implementation.Lithuania.iEka.ServiceCompanyCashRegisterService
{
    // Schema types of the cash-register registration web service that the other files of this
    // folder and ServiceCompanyCashRegisterConnector name; only the elements the code reads or sets.

    [XmlType(Namespace = "http://cash-register.ieka.vmi.lt")]
    public enum OperationStatus { OK, ERROR }

    /// <summary>
    /// Status lists registration states and is distinct from OperationStatus, which is the type of
    /// every status property in the responses here.
    /// </summary>
    [XmlType(Namespace = "http://cash-register.ieka.vmi.lt")]
    public enum Status { REGISTERED, SUSPENDED, DEREGISTERED }

    /// <summary>
    /// Problem and CashRegisterPurpose have the single member OTHER, so only that wire text can be
    /// read into or written from them.
    /// </summary>
    [XmlType(Namespace = "http://cash-register.ieka.vmi.lt")]
    public enum Problem { OTHER }

    /// <summary>
    /// No member carries XmlEnum, so member names are the wire text, e.g. LEGAL_PERSON; renaming
    /// one changes what is sent and matched.
    /// </summary>
    [XmlType(Namespace = "http://cash-register.ieka.vmi.lt")]
    public enum CashRegisterOwnerType { NATURAL_PERSON, LEGAL_PERSON }

    [XmlType(Namespace = "http://cash-register.ieka.vmi.lt")]
    public enum CashRegisterPurpose { OTHER }

    [XmlType(Namespace = "http://cash-register.ieka.vmi.lt")]
    public enum CashRegisterPlaceType { STATIONARY, MOBILE }

    [XmlType(Namespace = "http://cash-register.ieka.vmi.lt")]
    public enum TransportModuleCertificateStatusEnum { VALID, REVOKED, EXPIRED }

    [XmlType(Namespace = "http://cash-register.ieka.vmi.lt")]
    public enum SecurityModuleCertificateStatusEnum { VALID, REVOKED, EXPIRED }

    /// <summary>
    /// This Error has no severity or detail, and its descriptions nest as
    /// &lt;descriptions&gt;&lt;description&gt;&lt;errorMessage&gt;text&lt;/errorMessage&gt;&lt;/description&gt;&lt;/descriptions&gt;.
    /// </summary>
    [XmlType(Namespace = "http://cash-register.ieka.vmi.lt")]
    public class Error
    {
        /// <summary>
        /// Order is set on every member, as XmlSerializer demands once any member has it, so a new
        /// member needs the Order of its schema position.
        /// </summary>
        [XmlElement(Order = 0)]
        public string errorCode { get; set; }

        [XmlArray(Order = 1)]
        [XmlArrayItem("description", IsNullable = false)]
        public Description[] descriptions { get; set; }
    }

    [XmlType(Namespace = "http://cash-register.ieka.vmi.lt")]
    public class Description
    {
        [XmlElement(Order = 0)]
        public string errorMessage { get; set; }
    }

    /// <summary>
    /// Address maps no elements and XmlSerializer skips their children, so addresses only tells how
    /// many came back.
    /// </summary>
    [XmlType(Namespace = "http://cash-register.ieka.vmi.lt")]
    public class Address
    {
    }

    [XmlType(Namespace = "http://cash-register.ieka.vmi.lt")]
    public class CancelCashRegisterResponse
    {
        /// <summary>
        /// status has no Specified flag, so a reply omitting it reads as OK, the first member; each
        /// response here holds one error element, not an array, so at most one Error is returned.
        /// </summary>
        [XmlElement(Order = 0)]
        public OperationStatus status { get; set; }

        [XmlElement(Order = 1)]
        public Error error { get; set; }
    }

    [XmlType(Namespace = "http://cash-register.ieka.vmi.lt")]
    public class GetBusinessAddressRequest
    {
        [XmlElement(Order = 0)]
        public string personCode { get; set; }
    }

    [XmlType(Namespace = "http://cash-register.ieka.vmi.lt")]
    public class GetBusinessAddressResponse
    {
        [XmlElement(Order = 0)]
        public OperationStatus status { get; set; }

        /// <summary>
        /// An absent addresses wrapper leaves the property null.
        /// </summary>
        [XmlArray(Order = 1)]
        [XmlArrayItem("address", IsNullable = false)]
        public Address[] addresses { get; set; }

        [XmlElement(Order = 2)]
        public Error error { get; set; }
    }

    [XmlType(Namespace = "http://cash-register.ieka.vmi.lt")]
    public class RegisterTransportModuleCertificateRequest
    {
        /// <summary>
        /// Register and update of a transport module certificate send the same three elements: both
        /// registration identifiers as strings and the certificate byte array as base64 text.
        /// </summary>
        [XmlElement(Order = 0)]
        public string cashRegisterRegistrationID { get; set; }

        [XmlElement(Order = 1)]
        public string cashRegisterRegistrationNo { get; set; }

        [XmlElement(DataType = "base64Binary", Order = 2)]
        public byte[] certificate { get; set; }
    }

    [XmlType(Namespace = "http://cash-register.ieka.vmi.lt")]
    public class RegisterTransportModuleCertificateResponse
    {
        [XmlElement(Order = 0)]
        public OperationStatus status { get; set; }

        [XmlElement(Order = 1)]
        public string certID { get; set; }

        [XmlElement(Order = 2)]
        public Error error { get; set; }
    }

    [XmlType(Namespace = "http://cash-register.ieka.vmi.lt")]
    public class UpdateTransportModuleCertificateRequest
    {
        [XmlElement(Order = 0)]
        public string cashRegisterRegistrationID { get; set; }

        [XmlElement(Order = 1)]
        public string cashRegisterRegistrationNo { get; set; }

        [XmlElement(DataType = "base64Binary", Order = 2)]
        public byte[] certificate { get; set; }
    }

    [XmlType(Namespace = "http://cash-register.ieka.vmi.lt")]
    public class UpdateTransportModuleCertificateResponse
    {
        [XmlElement(Order = 0)]
        public OperationStatus status { get; set; }

        [XmlElement(Order = 1)]
        public string certID { get; set; }

        [XmlElement(Order = 2)]
        public Error error { get; set; }
    }

    [XmlType(Namespace = "http://cash-register.ieka.vmi.lt")]
    public class RegisterCashRegisterRequest
    {
        [XmlElement(Order = 0)]
        public CashRegisterInformation cashRegisterInformation { get; set; }
    }

    [XmlType(Namespace = "http://cash-register.ieka.vmi.lt")]
    public class RegisterCashRegisterResponse
    {
        [XmlElement(Order = 0)]
        public OperationStatus status { get; set; }

        /// <summary>
        /// The registration ID and numbers are strings taken from the reply; any it omits stay
        /// null.
        /// </summary>
        [XmlElement(Order = 1)]
        public string cashRegisterRegistrationID { get; set; }

        [XmlElement(Order = 2)]
        public string cashRegisterRegistrationNo { get; set; }

        [XmlElement(Order = 3)]
        public string securityModuleRegistrationNo { get; set; }

        [XmlElement(Order = 4)]
        public Error error { get; set; }
    }

    [XmlType(Namespace = "http://cash-register.ieka.vmi.lt")]
    public class GetServicedCashRegistersRequest
    {
        /// <summary>
        /// page and pageSize are ints with no Specified flag, so both are always sent, as 0 when
        /// not set.
        /// </summary>
        [XmlElement(Order = 0)]
        public int page { get; set; }

        [XmlElement(Order = 1)]
        public int pageSize { get; set; }
    }

    [XmlType(Namespace = "http://cash-register.ieka.vmi.lt")]
    public class GetServicedCashRegistersResponse
    {
        [XmlElement(Order = 0)]
        public OperationStatus status { get; set; }

        [XmlArray(Order = 1)]
        [XmlArrayItem("cashRegisterRegistration", IsNullable = false)]
        public CashRegisterRegistration[] cashRegisterRegistrations { get; set; }

        [XmlElement(Order = 2)]
        public Error error { get; set; }
    }

    /// <summary>
    /// The prevention-works, service-company, information, versions and address types map no
    /// elements: requests go out as empty elements and reply content is skipped.
    /// </summary>
    [XmlType(Namespace = "http://cash-register.ieka.vmi.lt")]
    public class SubmitCashRegisterPreventionWorksRequest
    {
    }

    [XmlType(Namespace = "http://cash-register.ieka.vmi.lt")]
    public class SubmitCashRegisterPreventionWorksResponse
    {
    }

    [XmlType(Namespace = "http://cash-register.ieka.vmi.lt")]
    public class ChangeServiceCompanyRequest
    {
    }

    [XmlType(Namespace = "http://cash-register.ieka.vmi.lt")]
    public class ChangeServiceCompanyResponse
    {
    }

    [XmlType(Namespace = "http://cash-register.ieka.vmi.lt")]
    public class GetServicedUserCashRegisterInformationByRegistrationIDRequest
    {
    }

    [XmlType(Namespace = "http://cash-register.ieka.vmi.lt")]
    public class GetServicedUserCashRegisterInformationByRegistrationIDResponse
    {
    }

    [XmlType(Namespace = "http://cash-register.ieka.vmi.lt")]
    public class UpdateCashRegisterVersionsRequest
    {
    }

    [XmlType(Namespace = "http://cash-register.ieka.vmi.lt")]
    public class UpdateCashRegisterVersionsResponse
    {
    }

    /// <summary>
    /// Sent as an empty UpdateCashRegisterAddressRequest element.
    /// </summary>
    [XmlType(Namespace = "http://cash-register.ieka.vmi.lt")]
    public class UpdateCashRegisterAddressRequest
    {
    }
}
