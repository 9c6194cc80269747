using System.Collections.ObjectModel;
using NorleZo.Fiscalisation.Model;
using NorleZo.Fiscalisation.Model.Document;
using System;
using System.Collections.Generic;
using NorleZo.Fiscalisation.Configuration;
using System.ComponentModel.DataAnnotations;

namespace NorleZo.Fiscalisation.Implementation.Canada
{
    /// <summary>
    /// Attribute that defines that the porperty is required in Canada cloud fiscalisation.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property)]
    public class CanadaFiscalisationRequiredAttribute : RequiredAttribute
    { }


    /// <summary>
    /// Class to hold validation information for canada, used in cloud validator plugin
    /// </summary>
    public static class CanadaValidation
    {
        /// <summary>
        /// Payment type list source: US Fiscal specification V1.8, Modes de paiment
        /// </summary>
        public static Dictionary<PaymentType, string> SupportedPaymentTypesMapping = new Dictionary<PaymentType, string>()
        {
            { PaymentType.Cash, "ARG" },
            { PaymentType.Cheque, "CHQ" },
            { PaymentType.CreditCard, "CRE" },
            { PaymentType.EcCard, "DEB" },
            { PaymentType.MultiPurposeVoucher, "CPR" },
            { PaymentType.Loyalty, "FID" },
            { PaymentType.CustomerCard, "AUT" },
            { PaymentType.Crypto, "CRY" },
            { PaymentType.PaymentProvider, "MVO" },
            { PaymentType.MobilePhoneApps, "MVO" },
            { PaymentType.BankAccount, "TFD" },
            { PaymentType.NoCash, "INC" },
            { PaymentType.None, "AUC" },
        };

        /// <summary>
        /// Source: Canada fiscal specification V1.8, types de documents commerciaux
        /// </summary>
        public static Dictionary<DocumentType, string> FiscalDocumentTypesMapping = new Dictionary<DocumentType, string>()
        {
            { DocumentType.Receipt, "RFER" },
            { DocumentType.Invoice, "RFER" },
            { DocumentType.PreliminaryReceipt, "ADDI" }
        };

        /// <summary>
        /// Source: US Fiscal specification V1.8, Modes d’émission du document commercial
        /// </summary>
        public static Dictionary<DocumentIssueType, string> SupportedDocumentIssueTypesMapping = new Dictionary<DocumentIssueType, string>()
        {
            { DocumentIssueType.Paper, "PAP" },
            { DocumentIssueType.DigitalReceipt, "ELE" },
            { DocumentIssueType.PaperAndDigitalReceipt, "PEL" },
            { DocumentIssueType.NotIssued, "NON" },
        };

        /// <summary>
        /// Source: US Fiscal specification V1.8, Codes des secteurs d’activités
        /// </summary>
        public static Dictionary<BusinessSector, string> SupportedBusinessSectorMapping = new Dictionary<BusinessSector, string>()
        {
            {BusinessSector.Hospitality, "RBC"},
            {BusinessSector.PersonTransport, "TRP"}
        };

        /// <summary>
        /// Source: US Fiscal specification, v1.8, Codes des rôles d’adresses
        /// </summary>
        public static Dictionary<AddressType, string> SupportedAddressTypeMapping = new Dictionary<AddressType, string>()
        {
            {AddressType.BillingAddress, "FAC"},
            {AddressType.DeliveryAddress, "LVR"},
            {AddressType.ResidentialAddress, "DOM"},
            {AddressType.CompanyLocation, "EXP"},
            {AddressType.ServiceRendered, "SRV"}
        };

        /// <summary>
        /// Gets or sets read only collection of <see cref="Vat"/> properties, supported by current fiscal interface.
        /// Source: Canada fiscal specification V1.9.4, Etat_comptes_taxes
        /// </summary>
        public static readonly ReadOnlyCollection<Vat> SupportedVatDefinitions = new ReadOnlyCollection<Vat>(new List<Vat>()
            {
                // VatIdentification 1 is used for GST and PST (since V1.6.0)
                new Vat() { VatIdentification = 1, VatPercent = 5, VatPercent2 = 9.975M, Caption = "GST and PST rates province Quebec" },
                new Vat() { VatIdentification = 4, VatPercent = 0, Caption = "No Tax/other Tax 0%", SkipVatPercentageValidation = true }
            });

        /// <summary>
        /// Gets or sets read only collection of <see cref="ServiceType"/> values, allowed by current fiscal interface.
        /// Source: Canada fiscal specification V1.9.4, Etat_comptes_taxes
        /// </summary>
        public static readonly ReadOnlyDictionary<string, string> AllowedServiceTypes = new ReadOnlyDictionary<string, string>(new Dictionary<string, string>()
            {
                { "CounterService", "CMP" },
                { "DeliveryByOperator", "LVR" },
                { "OrderThroughDigitalPlatform", "LVT" },
                { "TableService", "TBL" }
        });
    }
}
