/*
 * Describes the fixed Danish fiscalisation profile: which environments, platforms, document,
 * payment and business-transaction types, identification types, VAT definitions and business
 * sectors the module supports. It also validates a client's configuration against Danish rules.
 * Most members are expression-bodied, so every read builds a fresh value.
 * ValidateClientImplementation throws only for a null or non-Danish client. Every other finding is
 * collected as a ValidationError, and CheckAddress appends address findings to the same list. The
 * severity of many findings depends on isNewClient: a new client gets a Warning where an existing
 * client gets an Error.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using NorleZo.Common.Logging;
using NorleZo.Common.Validation;
using NorleZo.Fiscalisation.Configuration;
using NorleZo.Fiscalisation.Entities;
using NorleZo.Fiscalisation.Model;
using NorleZo.Fiscalisation.Model.Document;
using IdentificationType = NorleZo.Fiscalisation.Configuration.CompanyIdentification.IdentificationType;

namespace NorleZo.Fiscalisation.Implementation.Denmark
{
    /// <summary>
    /// Denmark fiscal properties.
    /// </summary>
    public class DenmarkFiscalProperties : FiscalCountryPropertiesBase<DenmarkFiscalisationRequiredAttribute>
    {
        public override FiscalCountry FiscalCountry => FiscalCountry.Denmark;

        /// <summary>
        /// A new Version instance is created on every read, so compare versions by value rather
        /// than by reference.
        /// </summary>
        public override Version CountryModuleVersion => new Version(1, 2, 12);

        public override CertificationType CertificationType => CertificationType.Optional;

        /// <summary>
        /// Because the collection expression sits in an expression-bodied property, each read
        /// returns a new list. A caller that modifies the returned list does not change what later
        /// reads see.
        /// </summary>
        public override List<FiscalModuleEnvironment> SupportedEnvironments =>
            [FiscalModuleEnvironment.Local, FiscalModuleEnvironment.Cloud];

        public override List<PlatformType> SupportedPlatformTypes =>
            [PlatformType.Linux, PlatformType.Windows, PlatformType.Ios, PlatformType.Android];

        public override bool FiscalLineInterface => false;

        public override string SupportedLegislation => "Technical description Danish SAF-T format for cash register data 1.5.3";

        public override FiscalisationType FiscalisationType => FiscalisationType.Signature;

        public override bool CustomerDisplayMandatory => false;

        public override bool TerminalSlaveSupported => true;

        public override bool AuditLogMandatory => true;

        /// <summary>
        /// Not required for Denmark
        /// </summary>
        public override bool MustSendClosingPerDay => false;

        /// <summary>
        /// -1 = no restriction in Denmark
        /// </summary>
        public override int MaximumHourIntervalForClosing => -1;

        /// <summary>
        /// Together with ReturnDomainAllowed and ReturnReferenceBehavior, this sets how returns may
        /// be combined with sales. It also sets which receipts a return may come from and how many
        /// receipts a return may reference.
        /// </summary>
        public override ReturnAndSaleBehavior ReturnAndSaleBehavior => ReturnAndSaleBehavior.OneReceiptAllowed;

        public override ReceiptDomain ReturnDomainAllowed => ReceiptDomain.All;

        public override ReturnReferenceBehavior ReturnReferenceBehavior => ReturnReferenceBehavior.Multiple;

        public override bool PrintFiscalDocumentNumber => true;

        /// <summary>
        /// Every type here also appears in SupportedDocumentTypes. CashCheck, LongTermOrder,
        /// EndOfDay and AuditLog are supported but not listed as fiscal, so keep this list a subset
        /// when adding types.
        /// </summary>
        public override List<DocumentType> FiscalDocumentTypes =>
        [
            DocumentType.Receipt,
            DocumentType.PayIn,
            DocumentType.PayOut,
            DocumentType.OpeningBalance,
            DocumentType.PreliminaryReceipt,
            DocumentType.Invoice,
            DocumentType.NullReceipt,
            DocumentType.DeliveryNote
        ];

        public override List<DocumentType> SupportedDocumentTypes =>
        [
            DocumentType.Receipt,
            DocumentType.PayIn,
            DocumentType.PayOut,
            DocumentType.CashCheck,
            DocumentType.OpeningBalance,
            DocumentType.LongTermOrder,
            DocumentType.PreliminaryReceipt,
            DocumentType.Invoice,
            DocumentType.NullReceipt,
            DocumentType.DeliveryNote,
            DocumentType.EndOfDay,
            DocumentType.AuditLog
        ];

        /// <summary>
        /// None of these types appear in SupportedDocumentTypes. When moving a type between the two
        /// lists, remove it from one before adding it to the other so the lists stay disjoint.
        /// </summary>
        public override List<DocumentType> NotSupportedDocumentTypes =>
        [
            DocumentType.CustomerOrder,
            DocumentType.Inventory,
            DocumentType.MiscellaneousNonFiscal,
            DocumentType.ProformaInvoice,
            DocumentType.Purchase,
            DocumentType.PrintingReceipt,
            DocumentType.PaymentReceipt
        ];

        public override List<PaymentType> SupportedPaymentTypes =>
        [
            PaymentType.Crypto,
            PaymentType.BankAccount,
            PaymentType.Cash,
            PaymentType.Cheque,
            PaymentType.CreditCard,
            PaymentType.CreditNote,
            PaymentType.Deposit,
            PaymentType.EcCard,
            PaymentType.CustomerCard,
            PaymentType.MobilePhoneApps,
            PaymentType.MultiPurposeVoucher,
            PaymentType.NoCash,
            PaymentType.None,
            PaymentType.Loyalty,
            PaymentType.PaymentProvider
        ];

        /// <summary>
        /// SinglePurposeVoucher is the only payment type excluded here.
        /// BusinessTransactionType.SinglePurposeVoucher is a separate enum value and remains in
        /// SupportedBusinessTransactionTypes.
        /// </summary>
        public override List<PaymentType> NotSupportedPaymentTypes =>
        [
            PaymentType.SinglePurposeVoucher
        ];

        /// <summary>
        /// An empty list means no payment type is singled out as forbidding overpayment.
        /// </summary>
        public override List<PaymentType> OverpaymentNotAllowed => [];

        public override List<BusinessTransactionType> SupportedBusinessTransactionTypes =>
        [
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
        ];

        /// <summary>
        /// Discount, GrantGenuine and GrantUnreal are the business-transaction types declared
        /// unsupported. None of them appear in the supported list above.
        /// </summary>
        public override List<BusinessTransactionType> NotSupportedBusinessTransactionTypes =>
        [
            BusinessTransactionType.GrantGenuine,
            BusinessTransactionType.GrantUnreal,
            BusinessTransactionType.Discount
        ];

        /// <summary>
        /// CVR (BusinessIdenticationNumber) is declared mandatory and SE-Nr. (VatNumber) optional.
        /// ValidateClientImplementation reflects this: it reports a missing CVR, but checks only
        /// the length of a VatNumber that is present. A new dictionary is built on each read.
        /// </summary>
        public override Dictionary<CompanyIdentification.IdentificationType, CompanyIdentificationInformation> CompanyIdentification =>
            new()
            {
                {IdentificationType.VatNumber,
                 new CompanyIdentificationInformation("SE-Nr.", MandatoryType.Optional, "")},
                {IdentificationType.BusinessIdenticationNumber,
                 new CompanyIdentificationInformation("CVR", MandatoryType.Mandatory, "")}
            };

        /// <summary>
        /// Reprints do not require audit record in Denmark
        /// </summary>
        public override bool MustRecordDocumentReprint => false;

        public override ReceiptDomain ReprintAllowedDomain => ReceiptDomain.All;

        public override string GetCloudArchiveAccessLicense => "CloudArchiveDK";

        /// <summary>
        /// TaxFreeVat selects its entry from this same DenmarkValidation collection, so both always
        /// refer to one set of definitions.
        /// </summary>
        public override ReadOnlyCollection<Fiscalisation.Model.Vat> SupportedVatDefinitions => DenmarkValidation.SupportedVatDefinitions;

        /// <summary>
        /// No specific timezone requirement for Denmark
        /// </summary>
        public override string? RequiredTimeZone => null;

        public override bool SurchargesPossible => true;

        public override bool TrainingModeAllowed => true;

        /// <summary>
        /// No additional taxes apply in Denmark
        /// </summary>
        public override bool AdditionalTaxesMayApply => false;

        /// <summary>
        /// Runs the checks in a fixed order and returns all findings at once. The order is: company
        /// identification, platform, cash register and software, both addresses, company name,
        /// store and terminal numbers, country configuration, and fiscal year month. Callers decide
        /// what to do with Warning and Error entries.
        /// </summary>
        protected override List<ValidationError> ValidateClientImplementation(FiscalClient client, bool isNewClient)
        {
            // These two argument checks are the only paths that throw. Every other problem is
            // returned in the list.
            if (client is null)
            {
                throw new ArgumentNullException(nameof(client));
            }

            if (client.FiscalCountry != FiscalCountry.Denmark)
            {
                throw new ArgumentException("Client is not a denmark client.");
            }

            // For example, a VatNumber of 25 characters yields a Warning when isNewClient is true
            // and an Error otherwise. Checks that use a literal ErrorLevel ignore this flag.
            ErrorLevel errorLevelForKnownClients = isNewClient ? ErrorLevel.Warning : ErrorLevel.Error;
            List<ValidationError> validationResult =
            [
            ];

            // Passes only if at least one BusinessIdenticationNumber entry has a non-empty
            // Identification. A null list, no such entry, or only empty values all add one
            // Warning, whatever isNewClient is.
            if (client.CompanyIdentification is null ||
                !client.CompanyIdentification.Any(a => a.Type == IdentificationType.BusinessIdenticationNumber && !string.IsNullOrEmpty(a.Identification)))
            {
                validationResult.Add(new ValidationError(ErrorLevel.Warning,
                    $"Company identification with type '{IdentificationType.BusinessIdenticationNumber}' must be set.", ""));
            }

            if (client.CompanyIdentification is not null)
            {
                // Only non-empty values are measured. A 37-character CVR is flagged, a
                // 36-character one passes, and any single over-long entry among several triggers
                // one finding.
                if (client.CompanyIdentification.Any(a => a.Type == IdentificationType.BusinessIdenticationNumber && !string.IsNullOrEmpty(a.Identification) && a.Identification.Length > 36))
                {
                    validationResult.Add(new ValidationError(errorLevelForKnownClients,
                        $"Company identification with type '{IdentificationType.BusinessIdenticationNumber}' must NOT be longer than 36 characters.", ""));
                }
            }

            if (client.CompanyIdentification is not null)
            {
                // A VatNumber of 21 characters or more is flagged. An absent or empty VatNumber is
                // not reported at all.
                if (client.CompanyIdentification.Any(a => a.Type == IdentificationType.VatNumber && !string.IsNullOrEmpty(a.Identification) && a.Identification.Length > 20))
                {
                    validationResult.Add(new ValidationError(errorLevelForKnownClients,
                        $"Company identification with type '{IdentificationType.VatNumber}' must NOT be longer than 20 characters.", ""));
                }
            }

            // Unlike most checks, a missing platform type is always an Error, even for a new
            // client.
            if (client.PlatformType is null)
            {
                validationResult.Add(new ValidationError(ErrorLevel.Error, "Set platform type to ensure getting correct timezone on iOs.", ""));
            }

            // When CashRegister is null, only this single Warning is added and every currency and
            // software check is skipped.
            if (client.CashRegister is null)
            {
                validationResult.Add(new ValidationError(ErrorLevel.Warning, "FiscalClient.CashRegister must not be null.", ""));
            }
            else
            {
                // The code is upper-cased before comparison, so "dkk" or "Eur" pass, while "SEK"
                // is flagged at the new/known client level. An empty code gives only the Warning
                // and skips the EUR/DKK comparison.
                if (string.IsNullOrEmpty(client.CashRegister.CurrencyIsoCode))
                {
                    validationResult.Add(new ValidationError(ErrorLevel.Warning, "FiscalClient.CashRegister.CurrencyIsoCode must be set.", ""));
                }
                else if (client.CashRegister.CurrencyIsoCode.ToUpper() != "EUR" &&
                        client.CashRegister.CurrencyIsoCode.ToUpper() != "DKK")
                {
                    validationResult.Add(new ValidationError(errorLevelForKnownClients, $"FiscalClient.CashRegister.CurrencyIsoCode must be either EUR or DKK", ""));
                }

                // Brand, Version and SoftwareCompany follow the same pattern. A missing value is a
                // Warning, and an over-long value uses the client-dependent level. The limits are
                // 100, 20 and 100 characters, and the length check runs only when a value is
                // present.
                if (client.CashRegister.Software is null)
                {
                    validationResult.Add(new ValidationError(ErrorLevel.Warning, "FiscalClient.CashRegister.Software must not be null.", ""));
                }
                else
                {
                    if (string.IsNullOrEmpty(client.CashRegister.Software.Brand))
                    {
                        validationResult.Add(new ValidationError(ErrorLevel.Warning, "FiscalClient.CashRegister.Software.Brand must not be null or empty.", ""));
                    }
                    else if (client.CashRegister.Software.Brand.Length > 100)
                    {
                        validationResult.Add(new ValidationError(errorLevelForKnownClients, "FiscalClient.CashRegister.Software.Brand must not be longer than 100 characters.", ""));
                    }

                    if (string.IsNullOrEmpty(client.CashRegister.Software.Version))
                    {
                        validationResult.Add(new ValidationError(ErrorLevel.Warning, "FiscalClient.CashRegister.Software.Version must not be null or empty.", ""));
                    }
                    else if (client.CashRegister.Software.Version.Length > 20)
                    {
                        validationResult.Add(new ValidationError(errorLevelForKnownClients, "FiscalClient.CashRegister.Software.Version must not be longer than 20 characters.", ""));
                    }

                    if (string.IsNullOrEmpty(client.CashRegister.Software.SoftwareCompany))
                    {
                        validationResult.Add(new ValidationError(ErrorLevel.Warning, "FiscalClient.CashRegister.Software.SoftwareCompany must not be null or empty.", ""));
                    }
                    else if (client.CashRegister.Software.SoftwareCompany.Length > 100)
                    {
                        validationResult.Add(new ValidationError(errorLevelForKnownClients, "FiscalClient.CashRegister.Software.SoftwareCompany must not be longer than 100 characters.", ""));
                    }
                }
            }

            // Company address findings are appended before store address findings, so messages
            // appear in that order. Each call prefixes its messages with the given object name.
            CheckAddress(validationResult, "FiscalClient.CompanyAddress", client.CompanyAddress);
            CheckAddress(validationResult, "FiscalClient.StoreAddress", client.StoreAddress);

            // A missing company name, unlike a missing software field, uses the client-dependent
            // level. This makes it an Error for existing clients.
            if (string.IsNullOrEmpty(client.CompanyName))
            {
                validationResult.Add(new ValidationError(errorLevelForKnownClients, "FiscalClient.CompanyName must be set.", ""));
            }
            else if (client.CompanyName.Length > 100)
            {
                validationResult.Add(new ValidationError(errorLevelForKnownClients, "FiscalClient.CompanyName must NOT be longer than 100 characters.", ""));
            }

            // Store and terminal numbers are each reported separately when empty. The
            // combined-length check below then skips, so an empty value is not reported twice.
            if (string.IsNullOrEmpty(client.StoreNumber))
            {
                validationResult.Add(new ValidationError(errorLevelForKnownClients, "FiscalClient.StoreNumber must not be null or empty.", ""));
            }

            if (string.IsNullOrEmpty(client.TerminalNumber))
            {
                validationResult.Add(new ValidationError(errorLevelForKnownClients, "FiscalClient.TerminalNumber must not be null or empty.", ""));
            }

            // Only evaluated when both values are present. A combined length of 100 or more is
            // flagged: 60 + 40 = 100 fails, while 60 + 39 = 99 passes.
            if (!string.IsNullOrEmpty(client.StoreNumber)
                && !string.IsNullOrEmpty(client.TerminalNumber)
                && (client.StoreNumber.Length + client.TerminalNumber.Length) > 99)
            {
                validationResult.Add(new ValidationError(errorLevelForKnownClients, $"(FiscalClient.StoreNumber + FiscalClient.TerminalNumber) must not be longer than 100 characters.", ""));
            }

            // The as-cast yields null both when no configuration is set and when it has a
            // different type. Both cases produce the same Warning.
            ClientConfigurationDenmark? configuration = client.FiscalModulImplementationConfiguration as ClientConfigurationDenmark;
            if (configuration is null)
            {
                validationResult.Add(new ValidationError(ErrorLevel.Warning,
                                                         $"Country specific configuration not found.", ""));
            }

            // Months are checked as 1 to 12, so a value of 0 or 13 adds a Warning.
            if (client.FiscalYearStartMonth < 1 || client.FiscalYearStartMonth > 12)
            {
                validationResult.Add(new ValidationError(ErrorLevel.Warning, "Fiscal year start month must be between 1 and 12.", ""));
            }

            // An empty list means no findings. The caller receives Warnings and Errors mixed and
            // must filter by level itself.
            return validationResult;
        }

        /// <summary>
        /// LINQ First throws InvalidOperationException if no definition has VatIdentification 2, so
        /// that entry must remain in DenmarkValidation.SupportedVatDefinitions.
        /// </summary>
        public override Fiscalisation.Model.Vat TaxFreeVat =>
            DenmarkValidation.SupportedVatDefinitions.First(f => f.VatIdentification == 2);

        /// <summary>
        /// Appends address findings to errorList and returns nothing. A null list, or an objectName
        /// that is null or empty, throws ArgumentNullException. A null address adds one Warning and
        /// stops, so field checks run only on a real address. Every address finding is a Warning,
        /// independent of whether the client is new.
        /// </summary>
        protected void CheckAddress(List<ValidationError> errorList, string objectName, Address? address)
        {
            if (errorList is null)
            {
                throw new ArgumentNullException(nameof(errorList));
            }

            if (string.IsNullOrEmpty(objectName))
            {
                throw new ArgumentNullException(nameof(objectName));
            }

            if (address is null)
            {
                errorList.Add(new ValidationError(ErrorLevel.Warning, objectName + " must not be null.", ""));
                return;
            }

            // Each field follows one pattern: an empty value gets the "must not be null" message,
            // otherwise the upper length limit applies. For example, a 101-character street is
            // flagged and a 100-character one passes.
            if (string.IsNullOrEmpty(address.Street))
            {
                errorList.Add(new ValidationError(ErrorLevel.Warning, objectName + ".Street must not be null.", ""));
            }
            else if (address.Street.Length < 1 || address.Street.Length > 100)
            {
                errorList.Add(new ValidationError(ErrorLevel.Warning, objectName + ".Street must not exceed length of 100 characters.", ""));
            }

            if (string.IsNullOrEmpty(address.StreetNumber))
            {
                errorList.Add(new ValidationError(ErrorLevel.Warning, objectName + ".StreetNumber must not be null.", ""));
            }
            else if (address.StreetNumber.Length < 1 || address.StreetNumber.Length > 20)
            {
                errorList.Add(new ValidationError(ErrorLevel.Warning, objectName + ".StreetNumber must not exceed length of 20 characters.", ""));
            }

            // City has the tightest limit, 50 characters, so a 51-character city name adds a
            // Warning. StreetNumber and PostalCode allow 20 characters each.
            if (string.IsNullOrEmpty(address.City))
            {
                errorList.Add(new ValidationError(ErrorLevel.Warning, objectName + ".City must not be null.", ""));
            }
            else if (address.City.Length < 1 || address.City.Length > 50)
            {
                errorList.Add(new ValidationError(ErrorLevel.Warning, objectName + ".City must not exceed length of 50 characters.", ""));
            }

            if (string.IsNullOrEmpty(address.PostalCode))
            {
                errorList.Add(new ValidationError(ErrorLevel.Warning, objectName + ".PostalCode must not be null.", ""));
            }
            else if (address.PostalCode.Length < 1 || address.PostalCode.Length > 20)
            {
                errorList.Add(new ValidationError(ErrorLevel.Warning, objectName + ".PostalCode must not exceed length of 20 characters.", ""));
            }
        }

        /// <summary>
        /// FiscalBusinessSectors below describes the same two sectors. Adding a sector here without
        /// a matching entry there leaves it with no remarks or legislation.
        /// </summary>
        public override List<BusinessSector> SupportedBusinessSectors =>
        [
            BusinessSector.Retail,
            BusinessSector.Hospitality
        ];

        /// <summary>
        /// Each sector entry lists its legislation separately, although both currently cite the
        /// same entry with Id 1. A new list and new objects are built on every read.
        /// </summary>
        public override List<Fiscalisation.Model.BusinessSectorData> FiscalBusinessSectors => new()
        {
            new Fiscalisation.Model.BusinessSectorData()
            {
                BusinessSector = BusinessSector.Retail,
                Remarks = "Covered for the named retail/convenience activities where the digital sales-registration requirement applies and POS-based sales registration is used.",
                Legislations = new List<Fiscalisation.Model.BusinessSectorLegislations>
                {
                    new Fiscalisation.Model.BusinessSectorLegislations() {Id = 1, Description = "Momsbekendtgørelsen, bekendtgørelse nr. 1435"}
                }
            },
            new Fiscalisation.Model.BusinessSectorData()
            {
                BusinessSector = BusinessSector.Hospitality,
                Remarks = "Covered for the named hospitality activities where the digital sales-registration requirement applies and POS-based sales registration is used.",
                Legislations = new List<Fiscalisation.Model.BusinessSectorLegislations>
                {
                    new Fiscalisation.Model.BusinessSectorLegislations() {Id = 1, Description = "Momsbekendtgørelsen, bekendtgørelse nr. 1435"}
                }
            }
        };
    }
}
