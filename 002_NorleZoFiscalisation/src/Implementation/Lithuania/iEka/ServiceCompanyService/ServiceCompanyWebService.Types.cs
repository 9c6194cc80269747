/*
 * Maps the XML messages of the service-company namespace onto plain classes and enums for
 * XmlSerializer. Enums travel as their member names, byte arrays travel as base64 text, and Order
 * fixes the sequence of child elements. Each certificate request carries one CSR file, and its
 * response pairs an OperationStatus with a certificate or public key and an error element. The
 * member-less classes serialize to empty elements, and any content that arrives in them is ignored
 * on reading.
 */
using System.Xml.Serialization;

namespace NorleZo.Fiscalisation.Implementation.Lithuania.iEka.ServiceCompanyService
{
    // Schema types of the service-company web service that the other files of this folder and
    // ServiceCompanyConnector name; only the elements the code reads or sets.

    [XmlType(Namespace = "http://service-company.ieka.vmi.lt")]
    public enum OperationStatus { OK, ERROR }

    /// <summary>
    /// Member names LT and EN are the exact text written and parsed, so renaming a member changes
    /// the wire value and makes replies with the old name fail to deserialize.
    /// </summary>
    [XmlType(Namespace = "http://service-company.ieka.vmi.lt")]
    public enum Locale { LT, EN }

    [XmlType(Namespace = "http://service-company.ieka.vmi.lt")]
    public enum CertifiedEmployeeStateEnum { ACTIVE, INACTIVE }

    [XmlType(Namespace = "http://service-company.ieka.vmi.lt")]
    public enum ServicedCashRegisterModelState { ACTIVE, INACTIVE }

    /// <summary>
    /// Same members as ServicedCashRegisterModelState but a separate XML type, so a value of one
    /// needs a cast to become the other.
    /// </summary>
    [XmlType(Namespace = "http://service-company.ieka.vmi.lt")]
    public enum CashRegisterModelStateEnum { ACTIVE, INACTIVE }

    [XmlType(Namespace = "http://service-company.ieka.vmi.lt")]
    public class GetSecurityModuleIntermediateCertificateRequest
    {
        /// <summary>
        /// The base64Binary data type makes XmlSerializer write the raw CSR bytes as base64 text; a
        /// null array leaves the element out.
        /// </summary>
        [XmlElement(DataType = "base64Binary", Order = 0)]
        public byte[] csrFile { get; set; }
    }

    [XmlType(Namespace = "http://service-company.ieka.vmi.lt")]
    public class GetSecurityModuleIntermediateCertificateResponse
    {
        /// <summary>
        /// The status is a value type, so it is always written, and a reply that lacks the element
        /// reads as OK, the first enum member.
        /// </summary>
        [XmlElement(Order = 0)]
        public OperationStatus status { get; set; }

        /// <summary>
        /// Order 0, 1 and 2 fix the sequence status, certificateFile, error used when writing and
        /// reading this element.
        /// </summary>
        [XmlElement(DataType = "base64Binary", Order = 1)]
        public byte[] certificateFile { get; set; }

        [XmlElement(Order = 2)]
        public Error error { get; set; }
    }

    [XmlType(Namespace = "http://service-company.ieka.vmi.lt")]
    public class GetTransportModuleIntermediateCertificateRequest
    {
        [XmlElement(DataType = "base64Binary", Order = 0)]
        public byte[] csrFile { get; set; }
    }

    /// <summary>
    /// Same shape as the security-module pair, for the transport-module certificate.
    /// </summary>
    [XmlType(Namespace = "http://service-company.ieka.vmi.lt")]
    public class GetTransportModuleIntermediateCertificateResponse
    {
        [XmlElement(Order = 0)]
        public OperationStatus status { get; set; }

        [XmlElement(DataType = "base64Binary", Order = 1)]
        public byte[] certificateFile { get; set; }

        [XmlElement(Order = 2)]
        public Error error { get; set; }
    }

    /// <summary>
    /// Has no members, so the request element is sent empty.
    /// </summary>
    [XmlType(Namespace = "http://service-company.ieka.vmi.lt")]
    public class GetCertificatePublicKeyRequest
    {
    }

    [XmlType(Namespace = "http://service-company.ieka.vmi.lt")]
    public class GetCertificatePublicKeyResponse
    {
        [XmlElement(Order = 0)]
        public OperationStatus status { get; set; }

        /// <summary>
        /// Holds the decoded bytes of the base64 text; it stays null when the reply has no such
        /// element.
        /// </summary>
        [XmlElement(DataType = "base64Binary", Order = 1)]
        public byte[] certificatePublicKey { get; set; }

        [XmlElement(Order = 2)]
        public Error error { get; set; }
    }

    /// <summary>
    /// Has no members, so any child elements of this reply are skipped when it is read.
    /// </summary>
    [XmlType(Namespace = "http://service-company.ieka.vmi.lt")]
    public class CancelSecurityModuleIntermediateCertificateResponse
    {
    }

    [XmlType(Namespace = "http://service-company.ieka.vmi.lt")]
    public class CancelTransportModuleIntermediateCertificateRequest
    {
    }

    [XmlType(Namespace = "http://service-company.ieka.vmi.lt")]
    public class CancelTransportModuleIntermediateCertificateResponse
    {
    }

    [XmlType(Namespace = "http://service-company.ieka.vmi.lt")]
    public class ProvideInfoToCrossedOutEmployeeCertificateRequest
    {
    }

    [XmlType(Namespace = "http://service-company.ieka.vmi.lt")]
    public class ProvideInfoToCrossedOutEmployeeCertificateResponse
    {
    }

    [XmlType(Namespace = "http://service-company.ieka.vmi.lt")]
    public class GetCashRegisterModelsRequest
    {
    }

    [XmlType(Namespace = "http://service-company.ieka.vmi.lt")]
    public class GetCashRegisterModelsResponse
    {
    }
}
