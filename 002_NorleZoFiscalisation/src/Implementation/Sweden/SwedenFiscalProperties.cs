/*
 * Describes how fiscalisation behaves for Sweden: fixed flags, the document, payment and
 * business-transaction types it fiscalises, supports or lists as not supported, the VAT rates it
 * accepts, and validation of a client's setup. Each list property is expression-bodied and builds
 * a new list on every read, so a caller that changes one does not affect later reads.
 * ValidateClientImplementation collects every failed check into one list instead of stopping at
 * the first, so one client can receive several errors at once. All VAT rates, including the
 * tax-free rate, come from SwedishValidation.SupportedVatDefinitions.
 */
using Microsoft.Extensions.Logging;
using NorleZo.Common;
using NorleZo.Common.Validation;
using NorleZo.Fiscalisation.Configuration;
using NorleZo.Fiscalisation.Model;
using NorleZo.Fiscalisation.Model.Document;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Text.RegularExpressions;

namespace NorleZo.Fiscalisation.Implementation.Sweden
{
    /// <summary>
    /// SwedenFiscalProperties
    /// </summary>
    public class SwedenFiscalProperties : FiscalCountryPropertiesBase<SwedishFiscalisationRequiredAttribute>
    {
        public override FiscalCountry FiscalCountry => FiscalCountry.Sweden;

        public override Version CountryModuleVersion => new Version(1, 0, 9);

        public override bool FiscalLineInterface => false;

        public override bool MustSendClosingPerDay => false;

        public override int MaximumHourIntervalForClosing => -1;

        /// <summary>
        /// Each type here also appears in SupportedDocumentTypes, so the fiscal list is a subset of
        /// the supported one.
        /// </summary>
        public override List<Model.Document.DocumentType> FiscalDocumentTypes => new List<Model.Document.DocumentType>()
        {
            Model.Document.DocumentType.Receipt,
            Model.Document.DocumentType.PayIn,
            Model.Document.DocumentType.PayOut,
            Model.Document.DocumentType.OpeningBalance,
            Model.Document.DocumentType.Invoice,
            Model.Document.DocumentType.ProformaInvoice,
            Model.Document.DocumentType.PreliminaryReceipt
        };

        public override List<Model.Document.DocumentType> SupportedDocumentTypes => new List<Model.Document.DocumentType>()
        {
            Model.Document.DocumentType.CustomerOrder,
            Model.Document.DocumentType.DeliveryNote,
            Model.Document.DocumentType.EndOfDay,
            Model.Document.DocumentType.Inventory,
            Model.Document.DocumentType.Invoice,
            Model.Document.DocumentType.LongTermOrder,
            Model.Document.DocumentType.NullReceipt,
            Model.Document.DocumentType.OpeningBalance,
            Model.Document.DocumentType.PayIn,
            Model.Document.DocumentType.PayOut,
            Model.Document.DocumentType.ProformaInvoice,
            Model.Document.DocumentType.Purchase,
            Model.Document.DocumentType.Receipt,
            Model.Document.DocumentType.PreliminaryReceipt,
            Model.Document.DocumentType.CashCheck
        };

        /// <summary>
        /// MiscellaneousNonFiscal and PrintingReceipt appear only here and in neither list above.
        /// </summary>
        public override List<Model.Document.DocumentType> NotSupportedDocumentTypes => new List<Model.Document.DocumentType>()
        {
            Model.Document.DocumentType.MiscellaneousNonFiscal,
            Model.Document.DocumentType.PrintingReceipt
        };

        public override List<PaymentType> SupportedPaymentTypes => new List<PaymentType>()
        {
            PaymentType.Crypto,
            PaymentType.BankAccount,
            PaymentType.Cash,
            PaymentType.Check,
            PaymentType.CreditCard,
            PaymentType.CreditNote,
            PaymentType.CreditNote,
            PaymentType.Deposit,
            PaymentType.EcCard,
            PaymentType.CustomerCard,
            PaymentType.MobilePhoneApps,
            PaymentType.SinglePurposeVoucher,
            PaymentType.MultiPurposeVoucher,
            PaymentType.NoCash,
            PaymentType.None,
            PaymentType.Loyalty,
            PaymentType.PaymentProvider
        };

        public override List<PaymentType> NotSupportedPaymentTypes => new List<PaymentType>()
        {
        };

        /// <summary>
        /// Business transaction types come from EnumExtension.GetEnumValues for the whole enum
        /// rather than a fixed list, and the not-supported list below stays empty.
        /// </summary>
        public override List<BusinessTransactionType> SupportedBusinessTransactionTypes => EnumExtension.GetEnumValues<BusinessTransactionType>();

        public override List<BusinessTransactionType> NotSupportedBusinessTransactionTypes => new List<BusinessTransactionType>()
        {
        };

        public override ReadOnlyCollection<Vat> SupportedVatDefinitions => SwedishValidation.SupportedVatDefinitions;

        public override bool CustomerDisplayMandatory => false;

        public override bool AuditLogMandatory => false;

        public override bool MustRecordDocumentReprint => true;

        public override ReceiptDomain ReprintAllowedDomain => ReceiptDomain.All;

        public override ReturnAndSaleBehavior ReturnAndSaleBehavior => ReturnAndSaleBehavior.OneReceiptAllowedPerVatRate;

        public override ReceiptDomain ReturnDomainAllowed => ReceiptDomain.All;

        public override ReturnReferenceBehavior ReturnReferenceBehavior => ReturnReferenceBehavior.Multiple;

        public override bool PrintFiscalDocumentNumber => true;

        public override string GetCloudArchiveAccessLicense => "CloudArchiveSE";

        public override bool SurchargesPossible => true;

        public override bool TrainingModeAllowed => false;

        protected override List<ValidationError> ValidateClientImplementation(FiscalClient client)
        {
            // A null client throws before any rule runs. Every other failure is returned as a
            // ValidationError rather than thrown.
            if (client == null) throw new ArgumentNullException(nameof(client));
            var errors = new List<ValidationError>();

            // Fails when the identification list is null, holds no BusinessIdenticationNumber
            // entry, or its first such entry is not exactly ten digits. The || short-circuits, so
            // First is reached only when such an entry exists. Example: "123456789" has nine
            // digits and adds this error.
            if ((client.CompanyIdentification?.All(c => c.Type != CompanyIdentification.IdentificationType.BusinessIdenticationNumber) ?? true)
                || (!Regex.IsMatch(client.CompanyIdentification.First(f => f.Type == CompanyIdentification.IdentificationType.BusinessIdenticationNumber).Identification, @"\A[0-9]{10}\Z")))
                errors.Add(new ValidationError(ErrorLevel.Error, "Companyidentification with type BusinessIdentificationNumber must set with swedish organization number (10 numbers).", ""));

            // Runs whenever such an entry exists, independent of the digit-count check above. A
            // nine-digit number that also fails the check digit therefore adds this error too,
            // giving two errors for one field.
            if (client.CompanyIdentification?.Any(c => c.Type == CompanyIdentification.IdentificationType.BusinessIdenticationNumber) == true
                && !NumberValidation.CheckLuhn(client.CompanyIdentification.First(f => f.Type == CompanyIdentification.IdentificationType.BusinessIdenticationNumber).Identification))
                errors.Add(new ValidationError(ErrorLevel.Error, "Companyidentification with type BusinessIdentificationNumber in sweden must follow the luhn algorithm (last digit = check digit).", ""));

            // The * quantifier lets an empty store number pass, while spaces or punctuation, as in
            // "S-01", fail.
            if (!Regex.IsMatch(client.StoreNumber, "^[0-9a-zA-Z]*$"))
                errors.Add(new ValidationError(ErrorLevel.Error, "Store number must only consist numbers and characters.", ""));

            // Same rule as for the store number.
            if (!Regex.IsMatch(client.TerminalNumber, "^[0-9a-zA-Z]*$"))
                errors.Add(new ValidationError(ErrorLevel.Error, "Terminal number must only consist numbers and characters.", ""));

            // A missing or empty version is skipped; "1.2." fails while "1.2" passes.
            if (!string.IsNullOrEmpty(client.CashRegister?.Software?.Version) && client.CashRegister.Software.Version.EndsWith("."))
                errors.Add(new ValidationError(ErrorLevel.Error, "CashRegister.Software.Version must not end with '.'.", ""));

            // When the configuration is not a ClientConfiguration, including null, none of the
            // control-unit checks run and no error is added for them.
            if (client.FiscalModulImplementationConfiguration is ClientConfiguration clientConfiguration)
            {
                if (clientConfiguration.CentralControlUnit == null)
                {
                    errors.Add(new ValidationError(ErrorLevel.Error, "Control unit configuration is missing.", ""));
                }
                else
                {
                    // Only the AxenaCentralControlUnit driver needs further parameters; other
                    // drivers pass once a control unit is present.
                    if (clientConfiguration.CentralControlUnit.ControlUnitDriver == ControlUnitDriver.AxenaCentralControlUnit)
                    {
                        // Test clients skip the serial-number requirement.
                        if (!client.TestClient)
                        {
                            // The error is added both when no parameter named "CCUSerial" exists
                            // and when the first one with that name has a null or empty value. Any
                            // runs first, so First never throws here.
                            if (!clientConfiguration.CentralControlUnit.ControlUnitParameter.Any(a => a.ParameterName == "CCUSerial") || (string.IsNullOrEmpty(clientConfiguration.CentralControlUnit.ControlUnitParameter.First(f => f.ParameterName == "CCUSerial").ParameterValue)))
                            {
                                errors.Add(new ValidationError(ErrorLevel.Error, "Control unit configuration serial number (parameter) is missing.", ""));
                            }
                        }
                    }
                }
            }

            // An empty list means the client passed every check.
            return errors;
        }

        /// <summary>
        /// Picks the first definition whose VatIdentification is 3; First throws
        /// InvalidOperationException if SwedishValidation holds none.
        /// </summary>
        public override Vat TaxFreeVat => SwedishValidation.SupportedVatDefinitions.First(f => f.VatIdentification == 3);
    }
}
