/*
 * Describes the Denmark fiscal profile as overrides of a base class parameterised by an attribute
 * type. Most members are fixed capability values: versions, environments, document, payment and
 * business transaction types, and return and reprint rules. VAT data comes from
 * DenmarkValidation.SupportedVatDefinitions, and TaxFreeVat selects its entry from that same
 * collection. ValidateClientImplementation checks a FiscalClient and gathers every problem into
 * one list of errors. It throws only when the client is null or belongs to another country.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using NorleZo.Common.Validation;
using NorleZo.Fiscalisation.Configuration;
using NorleZo.Fiscalisation.Implementation;
using NorleZo.Fiscalisation.Model;
using NorleZo.Fiscalisation.Model.Document;

namespace NorleZo.Fiscalisation.Implementation.Denmark
{
    /// <summary>
    /// The generic argument DenmarkFiscalisationRequiredAttribute is handed to
    /// FiscalCountryPropertiesBase, and the base class decides how it is used.
    /// </summary>
    public class DenmarkFiscalProperties : FiscalCountryPropertiesBase<DenmarkFiscalisationRequiredAttribute>
    {
        public override FiscalCountry FiscalCountry => FiscalCountry.Denmark;

        public override Version CountryModuleVersion => new Version(1,1,3);

        /// <summary>
        /// Each read builds a new list, so a caller that changes the returned list does not change
        /// later reads. The same holds for every list property below.
        /// </summary>
        public override List<FiscalModuleEnvironment> SupportedEnvironments => new List<FiscalModuleEnvironment> { FiscalModuleEnvironment.Local, FiscalModuleEnvironment.Cloud };

        public override bool FiscalLineInterface => false;

        public override bool CustomerDisplayMandatory => false;

        public override bool AuditLogMandatory => true;

        public override bool MustSendClosingPerDay => false;

        public override int MaximumHourIntervalForClosing => -1;

        public override ReturnAndSaleBehavior ReturnAndSaleBehavior => ReturnAndSaleBehavior.OneReceiptAllowed;

        public override ReceiptDomain ReturnDomainAllowed => ReceiptDomain.All;

        public override ReturnReferenceBehavior ReturnReferenceBehavior => ReturnReferenceBehavior.Multiple;

        public override bool PrintFiscalDocumentNumber => false;

        /// <summary>
        /// This is the same set as SupportedDocumentTypes except for EndOfDay, which is supported
        /// but is not in this fiscal list.
        /// </summary>
        public override List<DocumentType> FiscalDocumentTypes => new List<DocumentType> { DocumentType.Receipt, DocumentType.PayIn, DocumentType.PayOut, DocumentType.CashCheck, DocumentType.OpeningBalance, DocumentType.LongTermOrder, DocumentType.PreliminaryReceipt, DocumentType.Invoice, DocumentType.NullReceipt, DocumentType.DeliveryNote };

        public override List<DocumentType> SupportedDocumentTypes => new List<DocumentType> { DocumentType.Receipt, DocumentType.PayIn, DocumentType.PayOut, DocumentType.CashCheck, DocumentType.OpeningBalance, DocumentType.LongTermOrder, DocumentType.PreliminaryReceipt, DocumentType.Invoice, DocumentType.NullReceipt, DocumentType.DeliveryNote, DocumentType.EndOfDay };

        public override List<DocumentType> NotSupportedDocumentTypes => new List<DocumentType> { DocumentType.CustomerOrder, DocumentType.Inventory, DocumentType.MiscellaneousNonFiscal, DocumentType.ProformaInvoice, DocumentType.Purchase, DocumentType.PrintingReceipt };

        public override List<PaymentType> SupportedPaymentTypes => new List<PaymentType> { PaymentType.Crypto, PaymentType.BankAccount, PaymentType.Cash, PaymentType.Check, PaymentType.CreditCard, PaymentType.CreditNote, PaymentType.CreditNote, PaymentType.Deposit, PaymentType.EcCard, PaymentType.CustomerCard, PaymentType.MobilePhoneApps, PaymentType.SinglePurposeVoucher, PaymentType.MultiPurposeVoucher, PaymentType.NoCash, PaymentType.None, PaymentType.Loyalty, PaymentType.PaymentProvider };

        /// <summary>
        /// This list is empty, so no payment type is marked as unsupported.
        /// </summary>
        public override List<PaymentType> NotSupportedPaymentTypes => new List<PaymentType>();

        public override List<BusinessTransactionType> SupportedBusinessTransactionTypes => new List<BusinessTransactionType>
        {
            BusinessTransactionType.PayIn,
            BusinessTransactionType.PayOut,
            BusinessTransactionType.Revenue,
            BusinessTransactionType.MoneyTransfer,
            BusinessTransactionType.CashDifference,
            BusinessTransactionType.CompanyTip,
            BusinessTransactionType.Tip,
            BusinessTransactionType.DepositOnEmpties,
            BusinessTransactionType.MultiPurposeVoucher,
            BusinessTransactionType.SinglePurposeVoucher,
            BusinessTransactionType.Deposit
        };

        public override List<BusinessTransactionType> NotSupportedBusinessTransactionTypes => new List<BusinessTransactionType>()
        {
            BusinessTransactionType.GrantGenuine,
            BusinessTransactionType.GrantUnreal
        };

        public override bool MustRecordDocumentReprint => false;

        public override ReceiptDomain ReprintAllowedDomain => ReceiptDomain.All;

        public override string GetCloudArchiveAccessLicense => "CloudArchiveDK";

        /// <summary>
        /// The VAT table is shared with DenmarkValidation rather than defined here, so changes to
        /// that table show up in this property and in TaxFreeVat.
        /// </summary>
        public override ReadOnlyCollection<Vat> SupportedVatDefinitions => DenmarkValidation.SupportedVatDefinitions;

        public override bool SurchargesPossible => true;

        public override bool TrainingModeAllowed => true;

        /// <summary>
        /// Argument problems throw exceptions, while content problems become ValidationError
        /// entries. One call can report several errors at once instead of stopping at the first.
        /// </summary>
        protected override List<ValidationError> ValidateClientImplementation(FiscalClient client)
        {
            if (client == null)
                throw new ArgumentNullException(nameof(client));

            // A client for another country is rejected with an exception before any field checks
            // run.
            if (client.FiscalCountry != FiscalCountry.Denmark)
                throw new ArgumentException("Client is not a denmark client.");

            var errors = new List<ValidationError>();

            // The check passes only if at least one identification has the
            // BusinessIdenticationNumber type and a non-empty value. For example, a null list
            // fails, and a list holding just that type with an empty string also fails.
            if (client.CompanyIdentification == null || !client.CompanyIdentification.Any(a => a.Type == CompanyIdentification.IdentificationType.BusinessIdenticationNumber && !string.IsNullOrEmpty(a.Identification)))
                errors.Add(new ValidationError(ErrorLevel.Error, $"Company identification with type '{CompanyIdentification.IdentificationType.BusinessIdenticationNumber}' must be set."));

            // The nested checks run only when their parent object exists. A missing CashRegister
            // gives one error, and the Software and currency checks are skipped.
            if (client.CashRegister == null)
                errors.Add(new ValidationError(ErrorLevel.Error, "FiscalClient.CashRegister must not be null."));
            else
            {
                if (string.IsNullOrEmpty(client.CashRegister.CurrencyIsoCode))
                    errors.Add(new ValidationError(ErrorLevel.Error, "FiscalClient.CashRegister.CurrencyIsoCode must be set."));
                if (client.CashRegister.Software == null)
                    errors.Add(new ValidationError(ErrorLevel.Error, "FiscalClient.CashRegister.Software must not be null."));
                else
                {
                    if (string.IsNullOrEmpty(client.CashRegister.Software.Brand))
                        errors.Add(new ValidationError(ErrorLevel.Error, "FiscalClient.CashRegister.Software.Brand must not be null or empty."));
                    if (string.IsNullOrEmpty(client.CashRegister.Software.Version))
                        errors.Add(new ValidationError(ErrorLevel.Error, "FiscalClient.CashRegister.Software.Version must not be null or empty."));
                    if (string.IsNullOrEmpty(client.CashRegister.Software.SoftwareCompany))
                        errors.Add(new ValidationError(ErrorLevel.Error, "FiscalClient.CashRegister.Software.SoftwareCompany must not be null or empty."));
                }
            }

            // Both addresses are checked with the same helper and the same errors list. The prefix
            // tells the two sets of messages apart.
            CheckAddress(errors, "FiscalClient.CompanyAddress", client.CompanyAddress);
            CheckAddress(errors, "FiscalClient.StoreAddress", client.StoreAddress);

            // The `as` cast gives null either when no configuration is set or when it is of
            // another type. Both cases lead to the same error below.
            var clientConfiguration = client.FiscalModulImplementationConfiguration as ClientConfiguration;

            if (clientConfiguration == null)
                errors.Add(new ValidationError(ErrorLevel.Error, "Country specific configuration not found."));

            // Months count from 1 to 12. For example, a value of 0 or 13 adds an error.
            if (client.FiscalYearStartMonth < 1 || client.FiscalYearStartMonth > 12)
                errors.Add(new ValidationError(ErrorLevel.Error, "Fiscal year start month must be between 1 and 12."));

            return errors;
        }

        /// <summary>
        /// First throws InvalidOperationException if no definition has VatIdentification 2, so the
        /// VAT table must always contain that entry.
        /// </summary>
        public override Vat TaxFreeVat => DenmarkValidation.SupportedVatDefinitions.First(f => f.VatIdentification == 2);

    }
}
