using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using NorleZo.Common;
using NorleZo.Common.Validation;
using NorleZo.Fiscalisation.Configuration;
using NorleZo.Fiscalisation.Model;
using NorleZo.Fiscalisation.Model.Document;

namespace NorleZo.Fiscalisation.Implementation.Serbia
{
    /// <summary>
    /// Serbian specific validation rules.
    /// </summary>
    public class SerbiaValidation
    {
        /// <summary>
        /// Supported vat rates for serbian implementation
        /// </summary>
        public static readonly ReadOnlyCollection<Vat> SupportedVatDefinitions = new ReadOnlyCollection<Vat>(new List<Vat> {
            new Vat() {VatIdentification = 1, VatPercents = new List<decimal> {20}, Caption = "општа 20%", Caption_EN = "20% Standard"},
            new Vat() {VatIdentification = 2, VatPercents = new List<decimal> {10}, Caption = "посебна 10%", Caption_EN = "10% Reduced"},
            new Vat() {VatIdentification = 5, VatPercents = new List<decimal> {0}, Caption = "0%", Caption_EN = "0% Zero"}});

        /// <summary>
        /// Mapping of PaymentType to payment type code in serbia
        /// </summary>
        public static readonly Dictionary<PaymentType, int> PaymentTypeDictionary = new Dictionary<PaymentType, int>() {
            { PaymentType.Cash, 1 },
            { PaymentType.BankAccount, 4 },
            { PaymentType.Check, 3 },
            { PaymentType.CreditCard, 2 },
            { PaymentType.CreditNote, 5 },
            { PaymentType.Crypto, 0 },
            { PaymentType.CustomerCard, 5 },
            { PaymentType.EcCard, 2 },
            { PaymentType.Loyalty, 0 },
            { PaymentType.MobilePhoneApps, 6 },
            { PaymentType.MultiPurposeVoucher, 5 },
            { PaymentType.SinglePurposeVoucher, 5 },
            { PaymentType.NoCash, 0 },
            { PaymentType.Deposit, 0 },
            { PaymentType.PaymentProvider, 0 },
        };
    }

    /// <summary>
    /// Serbian implementation properies. Serbia country specific implementation
    /// </summary>
    public class SerbiaFiscalProperties : FiscalCountryPropertiesBase<SerbiaFiscalisationRequiredAttribute>
    {
        /// <summary>
        /// Fiscal country name
        /// </summary>
        public override FiscalCountry FiscalCountry => FiscalCountry.Serbia;

        /// <summary>
        /// Country module version
        /// </summary>
        public override Version CountryModuleVersion => new Version(1, 0, 1);

        /// <summary>
        /// Fiscalisation module use classic wde/wdm communication trough prtecProtocol.dll
        /// </summary>
        public override bool FiscalLineInterface => false;

        /// <summary>
        /// These documents can be fiscalised
        /// </summary>
        public override List<DocumentType> FiscalDocumentTypes => new List<DocumentType>()
        {
            DocumentType.Receipt, DocumentType.ProformaInvoice, DocumentType.Invoice, DocumentType.CustomerOrder
        };

        /// <summary>
        /// All supported document types
        /// </summary>
        public override List<DocumentType> SupportedDocumentTypes => new List<DocumentType>()
        {
            DocumentType.Receipt,
            DocumentType.EndOfDay,
            DocumentType.OpeningBalance,
            DocumentType.ProformaInvoice,
            DocumentType.CustomerOrder,
            DocumentType.PayIn,
            DocumentType.PayOut,
            DocumentType.DeliveryNote,
            DocumentType.Inventory,
            DocumentType.Invoice,
            DocumentType.LongTermOrder,
            DocumentType.Purchase,
            DocumentType.PreliminaryReceipt,
            DocumentType.CashCheck,
            DocumentType.NullReceipt
        };

        /// <summary>
        /// Not supported document types
        /// </summary>
        public override List<DocumentType> NotSupportedDocumentTypes => new List<DocumentType>() {
            DocumentType.MiscellaneousNonFiscal, DocumentType.PrintingReceipt
        };

        /// <summary>
        /// Supported payment types
        /// </summary>
        public override List<PaymentType> SupportedPaymentTypes => new List<PaymentType>(SerbiaValidation.PaymentTypeDictionary.Keys);

        /// <summary>
        /// Not supported payment types
        /// </summary>
        public override List<PaymentType> NotSupportedPaymentTypes => new List<PaymentType>(EnumExtension.GetEnumValues<PaymentType>().Except(SerbiaValidation.PaymentTypeDictionary.Keys));

        /// <summary>
        /// Supported business transaction types
        /// </summary>
        public override List<BusinessTransactionType> SupportedBusinessTransactionTypes => new List<BusinessTransactionType>() {
            BusinessTransactionType.PayIn, BusinessTransactionType.PayOut, BusinessTransactionType.CashDifference, BusinessTransactionType.Revenue,
            BusinessTransactionType.Tip, BusinessTransactionType.CompanyTip, BusinessTransactionType.Deposit, BusinessTransactionType.DepositOnEmpties,
            BusinessTransactionType.MoneyTransfer
        };

        /// <summary>
        /// Not supported business transaction types
        /// </summary>
        public override List<BusinessTransactionType> NotSupportedBusinessTransactionTypes => new List<BusinessTransactionType>() {
            BusinessTransactionType.GrantGenuine, BusinessTransactionType.GrantUnreal, BusinessTransactionType.SinglePurposeVoucher, BusinessTransactionType.MultiPurposeVoucher
        };

        /// <summary>
        /// Supported vat definitions
        /// </summary>
        public override ReadOnlyCollection<Vat> SupportedVatDefinitions => SerbiaValidation.SupportedVatDefinitions;

        /// <summary>
        /// Fiscal module calculates tax rates
        /// </summary>
        public override bool FiscalModuleCalculatesTaxRates => true;

        /// <summary>
        /// Serbia does not have customer display
        /// </summary>
        public override bool CustomerDisplayMandatory => false;

        /// <summary>
        /// Logging does not exist in serbia
        /// </summary>
        public override bool AuditLogMandatory => false;

        /// <summary>
        /// Printing of duplicate must be recorded as reprint at fiscal module
        /// </summary>
        public override bool MustRecordDocumentReprint => true;

        /// <summary>
        /// Can print by any transaction
        /// </summary>
        public override ReceiptDomain ReprintAllowedDomain => ReceiptDomain.All;

        /// <summary>
        /// Closing does not have to be sent per day
        /// </summary>
        public override bool MustSendClosingPerDay => false;

        /// <summary>
        /// No need to close day
        /// </summary>
        public override int MaximumHourIntervalForClosing => -1;

        /// <summary>
        /// Serbian specific behavior for return and sale
        /// </summary>
        public override ReturnAndSaleBehavior ReturnAndSaleBehavior => ReturnAndSaleBehavior.MultiReceipt;

        /// <summary>
        /// Return with sale validation rule
        /// </summary>
        public override ReceiptDomain ReturnDomainAllowed => ReceiptDomain.All;

        /// <summary>
        /// Serbian specific validation for return reference
        /// </summary>
        public override ReturnReferenceBehavior ReturnReferenceBehavior => ReturnReferenceBehavior.Single;

        /// <summary>
        /// Used for printing on document
        /// </summary>
        public override bool PrintFiscalDocumentNumber => true;

        /// <summary>
        /// Required license name for cloud archive feature
        /// </summary>
        public override string GetCloudArchiveAccessLicense => "CloudArchiveRS";

        /// <summary>
        /// Tax free vat definition. Used for tax free customers
        /// </summary>
        public override Vat TaxFreeVat => SerbiaValidation.SupportedVatDefinitions.First(f => f.VatIdentification == 5);

        /// <summary>
        /// Surcharges are possible at any time
        /// </summary>
        public override bool SurchargesPossible => true;

        /// <summary>
        /// Training mode is available
        /// </summary>
        public override bool TrainingModeAllowed => true;

        /// <summary>
        /// Entity parameters (D&amp;M configuration)
        /// </summary>
        public override List<EntityParameterInfo> EntityParameters => new List<EntityParameterInfo>() {
            new EntityParameterInfo() { Caption = "Pac", Description = "Pac value for online (V-SDC) connection to tax authorities in serbia.", Name = "Pac", ClientEncrypted = true, EntityType = "DISTRIBUTOR", Required = true }
        };


        /// <summary>
        /// Country specific validation
        /// </summary>
        /// <param name="client">Client entity</param>
        /// <returns>Validation errors</returns>
        protected override List<ValidationError> ValidateClientImplementation(FiscalClient client)
        {
            // Only the Serbian configuration type is accepted; any other configuration type,
            // including null, is treated as a setup error and throws instead of producing a
            // validation error.
            var countryConfiguration = client.FiscalModulImplementationConfiguration as ClientConfiguration;
            if (countryConfiguration == null)
                throw new InvalidOperationException("Configuration is not serbian configuration.");
            // Both rules are checked independently, so a client can receive zero, one or both
            // errors but never both at once, since they depend on opposite values of DoNotUseVSdc.
            var validationErrors = new List<ValidationError>();
            // Pac is needed only when V-SDC is used; with DoNotUseVSdc set, a missing Pac is not
            // reported.
            if (!countryConfiguration.DoNotUseVSdc && string.IsNullOrEmpty(client.GetParameter("Pac")))
                validationErrors.Add(new ValidationError(ErrorLevel.Error, "Parameter 'Pac' not set.", ""));
            // With V-SDC switched off the E-SDC url becomes the only connection, so it must be
            // set. With V-SDC on, an empty url is accepted.
            if (string.IsNullOrEmpty(countryConfiguration.VdcUrl) && countryConfiguration.DoNotUseVSdc)
                validationErrors.Add(new ValidationError(ErrorLevel.Error, "If you don't want to use V-SDC you must configure url for E-SDC service.", ""));
            // An empty list means the client passed the Serbian checks.
            return validationErrors;
        }
    }
}
