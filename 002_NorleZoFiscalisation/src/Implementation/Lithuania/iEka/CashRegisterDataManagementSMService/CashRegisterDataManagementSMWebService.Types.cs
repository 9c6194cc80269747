/*
 * Data contracts for DataContractSerializer in the cash-register-data-management-sm namespace:
 * enums for statuses, locales and deregistration reasons, plus request and response classes.
 * Member order on the wire comes from Order. The IsRequired and EmitDefaultValue settings decide
 * which members must be filled before sending and which may be missing in a reply.
 */
using System.Runtime.Serialization;

namespace NorleZo.Fiscalisation.Implementation.Lithuania.iEka.CashRegisterDataManagementSMService
{
    // Data contracts of the security-module data management web service that DataContracts.cs and
    // CashRegisterDataManagementConnector name but that file lacks; only the members the code uses.

    [DataContract(Name = "OperationStatus", Namespace = "http://cash-register-data-management-sm.ieka.vmi.lt")]
    public enum OperationStatus
    {
        /// <summary>
        /// EnumMember without a Value serializes the member name, so the wire text is OK or ERROR.
        /// </summary>
        [EnumMember] OK,
        [EnumMember] ERROR,
    }

    [DataContract(Name = "Locale", Namespace = "http://cash-register-data-management-sm.ieka.vmi.lt")]
    public enum Locale
    {
        [EnumMember] LT,
        [EnumMember] EN,
    }

    [DataContract(Name = "DeregistrationReason", Namespace = "http://cash-register-data-management-sm.ieka.vmi.lt")]
    public enum DeregistrationReason
    {
        [EnumMember] OTHER,
    }

    [DataContract(Name = "RegisterSecurityModuleCertificateRequest", Namespace = "http://cash-register-data-management-sm.ieka.vmi.lt")]
    public class RegisterSecurityModuleCertificateRequest
    {
        /// <summary>
        /// Every member of this request is IsRequired with EmitDefaultValue false, so
        /// DataContractSerializer throws if any of them is null at serialization; all eight must be
        /// set.
        /// </summary>
        [DataMember(IsRequired = true, EmitDefaultValue = false, Order = 0)]
        public string cashRegisterRegistrationID { get; set; }

        [DataMember(IsRequired = true, EmitDefaultValue = false, Order = 1)]
        public string cashRegisterRegistrationNo { get; set; }

        /// <summary>
        /// This and the other byte array members are sent as Base64 text.
        /// </summary>
        [DataMember(IsRequired = true, EmitDefaultValue = false, Order = 2)]
        public byte[] securityModuleCertificate { get; set; }

        [DataMember(IsRequired = true, EmitDefaultValue = false, Order = 3)]
        public byte[] symmetricKeyReceiptDocuments { get; set; }

        [DataMember(IsRequired = true, EmitDefaultValue = false, Order = 4)]
        public byte[] symmetricKeyReceiptDocumentsSignature { get; set; }

        [DataMember(IsRequired = true, EmitDefaultValue = false, Order = 5)]
        public byte[] symmetricKeyFiscalPreOrderDocument { get; set; }

        [DataMember(IsRequired = true, EmitDefaultValue = false, Order = 6)]
        public byte[] symmetricKeyFiscalPreOrderDocumentSignature { get; set; }

        [DataMember(IsRequired = true, EmitDefaultValue = false, Order = 7)]
        public SecurityModuleSettings securityModuleSettings { get; set; }
    }

    [DataContract(Name = "RegisterSecurityModuleCertificateResponse", Namespace = "http://cash-register-data-management-sm.ieka.vmi.lt")]
    public class RegisterSecurityModuleCertificateResponse
    {
        /// <summary>
        /// Required, so a reply without a status element fails to deserialize.
        /// </summary>
        [DataMember(IsRequired = true, Order = 0)]
        public OperationStatus status { get; set; }

        /// <summary>
        /// Optional: a missing element leaves certID null.
        /// </summary>
        [DataMember(EmitDefaultValue = false, Order = 1)]
        public string certID { get; set; }

        [DataMember(EmitDefaultValue = false, Order = 2)]
        public SettingsCryptogram settingsCryptogram { get; set; }

        /// <summary>
        /// Optional like certID, so it is null when the reply carries none.
        /// </summary>
        [DataMember(EmitDefaultValue = false, Order = 3)]
        public Error error { get; set; }
    }

    /// <summary>
    /// A member-less contract: it serializes as an empty element, and incoming child elements are
    /// ignored.
    /// </summary>
    [DataContract(Name = "UpdateSymmetricKeyResponse", Namespace = "http://cash-register-data-management-sm.ieka.vmi.lt")]
    public class UpdateSymmetricKeyResponse
    {
    }

    [DataContract(Name = "ProvideSettingsRequest", Namespace = "http://cash-register-data-management-sm.ieka.vmi.lt")]
    public class ProvideSettingsRequest
    {
    }

    [DataContract(Name = "ProvideSettingsResponse", Namespace = "http://cash-register-data-management-sm.ieka.vmi.lt")]
    public class ProvideSettingsResponse
    {
    }

    /// <summary>
    /// Has the same empty form as UpdateSymmetricKeyResponse.
    /// </summary>
    [DataContract(Name = "SuspendCashRegisterRequest", Namespace = "http://cash-register-data-management-sm.ieka.vmi.lt")]
    public class SuspendCashRegisterRequest
    {
    }

    [DataContract(Name = "SuspendCashRegisterResponse", Namespace = "http://cash-register-data-management-sm.ieka.vmi.lt")]
    public class SuspendCashRegisterResponse
    {
    }
}
