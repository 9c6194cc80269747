/*
 * Describes what the Slovenian fiscal module supports and validates a Slovenian client's setup.
 * The overridden properties report fixed capabilities (document, payment and transaction types,
 * VAT rates, reprint and return rules) and the three store parameters the country needs. The list
 * properties build a fresh list on each read. ValidateClientImplementation throws when the client
 * is not a Slovenian client with a Slovenian ClientConfiguration. Otherwise it gathers each setup
 * problem into a list, checking tax numbers, store and terminal numbers, the store address, the
 * opening date, the software company data and the store parameter values.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using NorleZo.Common;
using NorleZo.Common.Validation;
using NorleZo.Fiscalisation.Configuration;
using NorleZo.Fiscalisation.Model;
using NorleZo.Fiscalisation.Model.Document;

namespace NorleZo.Fiscalisation.Implementation.Slovenia
{
    public class SlovenienFiscalProperties : FiscalCountryPropertiesBase<SloveniaFiscalisationRequiredAttribute>
    {
        public override FiscalCountry FiscalCountry => FiscalCountry.Slovenia;

        public override Version CountryModuleVersion => new Version(1, 0, 1);

        public override bool FiscalLineInterface => false;

        /// <summary>
        /// Only these two types are fiscal, matching the types SloveniaValidation.ValidateDocument
        /// examines beyond the guid check.
        /// </summary>
        public override List<DocumentType> FiscalDocumentTypes => new List<DocumentType>()
        {
            DocumentType.Receipt,
            DocumentType.Invoice,
        };

        /// <summary>
        /// Each read builds a new list, so a caller may change its copy without affecting later
        /// reads.
        /// </summary>
        public override List<DocumentType> SupportedDocumentTypes => new List<DocumentType>()
        {
            DocumentType.Receipt,
            DocumentType.EndOfDay,
            DocumentType.OpeningBalance,
            DocumentType.NullReceipt,
            DocumentType.PayIn,
            DocumentType.PayOut,
            DocumentType.Invoice,
            DocumentType.LongTermOrder,
            DocumentType.PreliminaryReceipt,
            DocumentType.CustomerOrder,
            DocumentType.DeliveryNote,
            DocumentType.Inventory,
            DocumentType.ProformaInvoice,
            DocumentType.Purchase,
            DocumentType.CashCheck,
        };

        /// <summary>
        /// This list and SupportedDocumentTypes share no entry.
        /// </summary>
        public override List<DocumentType> NotSupportedDocumentTypes => new List<DocumentType>()
        {
            DocumentType.MiscellaneousNonFiscal,
            DocumentType.PrintingReceipt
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
            PaymentType.PaymentProvider,
        };

        /// <summary>
        /// Empty, so no payment type is explicitly listed as unsupported.
        /// </summary>
        public override List<PaymentType> NotSupportedPaymentTypes => new List<PaymentType>()
        {
        };

        /// <summary>
        /// Deposit sits in the not-supported list below, while DepositOnEmpties is a separate
        /// supported type.
        /// </summary>
        public override List<BusinessTransactionType> SupportedBusinessTransactionTypes => new List<BusinessTransactionType>()
        {
            BusinessTransactionType.PayIn,
            BusinessTransactionType.PayOut,
            BusinessTransactionType.Revenue,
            BusinessTransactionType.MoneyTransfer,
            BusinessTransactionType.MultiPurposeVoucher,
            BusinessTransactionType.SinglePurposeVoucher,
            BusinessTransactionType.CashDifference,
            BusinessTransactionType.Tip,
            BusinessTransactionType.CompanyTip,
            BusinessTransactionType.DepositOnEmpties
        };

        public override List<BusinessTransactionType> NotSupportedBusinessTransactionTypes => new List<BusinessTransactionType>()
        {
            BusinessTransactionType.GrantGenuine,
            BusinessTransactionType.GrantUnreal,
            BusinessTransactionType.Deposit
        };

        /// <summary>
        /// Returns the shared static collection from SloveniaValidation rather than a copy, so both
        /// classes report the same rates.
        /// </summary>
        public override ReadOnlyCollection<Vat> SupportedVatDefinitions => SloveniaValidation.SupportedVatDefinitions;

        public override bool CustomerDisplayMandatory => false;

        public override bool AuditLogMandatory => false;

        public override bool MustRecordDocumentReprint => false;

        public override ReceiptDomain ReprintAllowedDomain => ReceiptDomain.All;

        public override bool MustSendClosingPerDay => false;

        public override int MaximumHourIntervalForClosing => -1;

        public override ReturnAndSaleBehavior ReturnAndSaleBehavior => ReturnAndSaleBehavior.OneReceiptAllowed;

        public override ReceiptDomain ReturnDomainAllowed => ReceiptDomain.All;

        public override ReturnReferenceBehavior ReturnReferenceBehavior => ReturnReferenceBehavior.Multiple;

        public override bool PrintFiscalDocumentNumber => false;

        public override string GetCloudArchiveAccessLicense => "CloudArchiveSI";

        /// <summary>
        /// Looks up identification 5, the 0% entry; if that entry is removed, First throws
        /// InvalidOperationException on every read.
        /// </summary>
        public override Vat TaxFreeVat => SloveniaValidation.SupportedVatDefinitions.First(f => f.VatIdentification == 5);

        public override bool SurchargesPossible => true;

        public override bool TrainingModeAllowed => false;

        /// <summary>
        /// The Name values must match the keys that ValidateClientImplementation passes to
        /// GetStoreParameter; renaming only one side leaves that parameter's content unchecked.
        /// </summary>
        public override List<EntityParameterInfo> EntityParameters => new List<EntityParameterInfo>()
        {
            new EntityParameterInfo()
            {
                // STORE marks these as store-level values, which validation reads through
                // client.GetStoreParameter.
                EntityType = "STORE",
                Name = "CadastralNumber",
                Caption = "CadastralNumber",
                Required = true,
                Description = "Cadastral number of the land register."
            },
            new EntityParameterInfo()
            {
                EntityType = "STORE",
                Name = "BuildingNumber",
                Caption = "BuildingNumber",
                Required = true,
                Description = "Name for building number of the land register."
            },
            new EntityParameterInfo()
            {
                EntityType = "STORE",
                Name = "BuildingSectionNumber",
                Caption = "BuildingSectionNumber",
                Required = true,
                Description = "Name for building section number of the land register."
            },
        };

        /// <summary>
        /// A wrong client or configuration type throws instead of returning errors, because the
        /// later checks use the Slovenian ClientConfiguration. Every other problem is added to the
        /// list, so one call reports them all.
        /// </summary>
        protected override List<ValidationError> ValidateClientImplementation(FiscalClient client)
        {
            if (client == null)
                throw new ArgumentNullException(nameof(client));
            if (client.FiscalCountry != FiscalCountry.Slovenia)
                throw new ArgumentException("Client is not a slovenian client.");
            // The pattern match checks the type and also binds configuration for the software
            // company checks below.
            if (!(client.FiscalModulImplementationConfiguration is ClientConfiguration configuration))
                throw new ArgumentException("Client is not a slovenian client configuration.");

            var result = new List<ValidationError>();

            // Used only as an out target; the parsed values are discarded.
            int taxNumber;

            // The digits check runs only when a tax number identification is present, so a missing
            // number produces one error, not two.
            if (!CompanyIdentificationSet(client, CompanyIdentification.IdentificationType.TaxNumber))
            {
                result.Add(new ValidationError(ErrorLevel.Error,
                    $"Tax number must be set for slovenian fiscal client.", ""));
            }
            else
            {
                // int.TryParse also rejects digit strings above 2147483647, so "12345678901" gets
                // the only-numbers error even though it has no letters.
                if (!int.TryParse(client.CompanyTaxNumber, out taxNumber))
                    result.Add(new ValidationError(ErrorLevel.Error,
                        $"Tax number must contain only numbers.", ""));
            }

            // Store and terminal numbers may mix letters and digits, unlike the digit-only
            // document number in SloveniaValidation.
            if (!Common.Validation.NumberValidation.OnlyNumbersAndLetters(client.StoreNumber))
                result.Add(new ValidationError(ErrorLevel.Error,
                    $"Store number must only contain numbers and letters.", ""));

            if (!Common.Validation.NumberValidation.OnlyNumbersAndLetters(client.TerminalNumber))
                result.Add(new ValidationError(ErrorLevel.Error,
                    $"Terminal number must only contain numbers and letters.", ""));


            // A missing address gives one error; otherwise each empty field adds its own error.
            if (client.StoreAddress == null)
                result.Add(new ValidationError(ErrorLevel.Error, 
                    $"Store address must be set.", ""));
            else
            {
                if (string.IsNullOrEmpty(client.StoreAddress.Street))
                    result.Add(new ValidationError(ErrorLevel.Error,
                        $"Store address street field must be set.", ""));

                if (string.IsNullOrEmpty(client.StoreAddress.StreetNumber))
                    result.Add(new ValidationError(ErrorLevel.Error, 
                        $"Store address street number field must be set.", ""));

                if (string.IsNullOrEmpty(client.StoreAddress.PostalCode))
                    result.Add(new ValidationError(ErrorLevel.Error, 
                        $"Store address postal code field must be set.", ""));

                if (string.IsNullOrEmpty(client.StoreAddress.City))
                    result.Add(new ValidationError(ErrorLevel.Error,
                        $"Store address city field must be set.", ""));

                if (string.IsNullOrEmpty(client.StoreAddress.Community))
                    result.Add(new ValidationError(ErrorLevel.Error, 
                        $"Store address community field must be set.", ""));

                if (string.IsNullOrEmpty(client.StoreAddress.CountryCode))
                    result.Add(new ValidationError(ErrorLevel.Error, 
                        $"Store address country code field must be set.", ""));

            }

            // Only presence is checked; any date value passes.
            if(!client.StoreOpeningDate.HasValue)
                result.Add(new ValidationError(ErrorLevel.Error,
                    $"Client store opening date (can be set at store level) must be set.", ""));

            // Either value alone satisfies this rule; if both are empty, one error is added.
            if (string.IsNullOrEmpty(configuration.SoftwareCompanyForeignName) &&
                string.IsNullOrEmpty(configuration.SoftwareCompanyTaxNumber))
                result.Add(new ValidationError(ErrorLevel.Error,
                    $"Either tax number or foreign name of software company in SL configuration must be set.", ""));

            // A foreign name alone passes; a set tax number must parse as an int, so "SI123"
            // fails.
            if (!string.IsNullOrEmpty(configuration.SoftwareCompanyTaxNumber)
                && !int.TryParse(configuration.SoftwareCompanyTaxNumber, out taxNumber))
                result.Add(new ValidationError(ErrorLevel.Error,
                    $"Software company tax number (client configuration for SL) must contain only numbers.", ""));

            // An unset parameter passes here; only a set value must be digits, so this method does
            // not check Required from EntityParameters.
            if (!string.IsNullOrEmpty(client.GetStoreParameter("CadastralNumber")) && 
                !Common.Validation.NumberValidation.OnlyNumbers(client.GetStoreParameter("CadastralNumber")))
                result.Add(new ValidationError(ErrorLevel.Error,
                    $"Cadastralnumber parameter must contain only numbers.", ""));

            if (!string.IsNullOrEmpty(client.GetStoreParameter("BuildingNumber")) && 
                !Common.Validation.NumberValidation.OnlyNumbers(client.GetStoreParameter("BuildingNumber")))
                result.Add(new ValidationError(ErrorLevel.Error,
                    $"Building number parameter must contain only numbers.", ""));

            if (!string.IsNullOrEmpty(client.GetStoreParameter("BuildingSectionNumber")) && 
                !Common.Validation.NumberValidation.OnlyNumbers(client.GetStoreParameter("BuildingSectionNumber")))
                result.Add(new ValidationError(ErrorLevel.Error,
                    $"Building section number parameter must contain only numbers.", ""));

            // An empty list means the client setup passed every check.
            return result;
        }



    }
}
