/*
 * Declares what the Portugal fiscal module supports and checks Portuguese client settings, by
 * overriding members of a shared country-properties base class. Most members are
 * expression-bodied, so each read builds a fresh list, dictionary or string, and changing a
 * returned collection never changes later reads. VAT rates and the tax-free rate come from
 * PortugalValidation, and the region list comes from the static PortugalRegions field.
 * ValidateClientImplementation first throws on a null, non-Portuguese or wrongly configured
 * client. Otherwise it runs the private validators in a fixed order, each appending to one shared
 * error list that is returned whole, so a caller sees every problem at once rather than only the
 * first.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Text.RegularExpressions;
using NorleZo.Common.Validation;
using NorleZo.Fiscalisation.Configuration;
using static NorleZo.Fiscalisation.Configuration.CompanyIdentification;
using NorleZo.Fiscalisation.Entities;
using NorleZo.Fiscalisation.Implementation.Portugal;
using NorleZo.Fiscalisation.Model;
using NorleZo.Fiscalisation.Model.Document;

namespace NorleZo.Fiscalisation.Implementation.Portugal
{
    /// <summary>
    /// The generic argument ties this properties class to PortugalFiscalisationRequiredAttribute
    /// for the base class's own use.
    /// </summary>
    public class PortugalFiscalProperties : FiscalCountryPropertiesBase<PortugalFiscalisationRequiredAttribute>
    {
        public override FiscalCountry FiscalCountry => FiscalCountry.Portugal;
        public override Version CountryModuleVersion => new Version(0, 7, 9);
        public override CertificationType CertificationType => CertificationType.Mandatory;

        public override List<FiscalModuleEnvironment> SupportedEnvironments => [FiscalModuleEnvironment.Cloud, FiscalModuleEnvironment.Local];
        /// <summary>
        /// Lines are separated by CRLF with an empty line between each item, so the text shows as
        /// four blocks.
        /// </summary>
        public override string SupportedLegislation => "SAF-T (PT) v1.04_01\r\n" +
                                                       "\r\n" +
                                                       "Certified billing software\r\n" +
                                                       "\r\n" +
                                                       "ATCUD + QR\r\n" +
                                                       "\r\n" +
                                                       "Invoice data communication (DL 198/2012)";
        public override List<PlatformType> SupportedPlatformTypes => [
            PlatformType.Linux,
            PlatformType.Windows,
            PlatformType.Ios,
            PlatformType.Android];

        public override FiscalisationType FiscalisationType => FiscalisationType.SignatureWithOnline;

        public override bool FiscalLineInterface => false;

        /// <summary>
        /// These eight types are a subset of SupportedDocumentTypes, which also adds EndOfDay,
        /// AuditLog and NullReceipt.
        /// </summary>
        public override List<DocumentType> FiscalDocumentTypes => [
            DocumentType.Receipt,
            DocumentType.Invoice,
            DocumentType.DeliveryNote,
            DocumentType.ProformaInvoice,
            DocumentType.CustomerOrder,
            DocumentType.PreliminaryReceipt,
            DocumentType.PaymentReceipt,
            DocumentType.LongTermOrder
        ];

        public override List<DocumentType> SupportedDocumentTypes => [
            DocumentType.Receipt,
            DocumentType.Invoice,
            DocumentType.DeliveryNote,
            DocumentType.ProformaInvoice,
            DocumentType.CustomerOrder,
            DocumentType.PreliminaryReceipt,
            DocumentType.LongTermOrder,
            DocumentType.PaymentReceipt,
            DocumentType.EndOfDay,
            DocumentType.AuditLog,
            DocumentType.NullReceipt
        ];

        public override List<DocumentType> NotSupportedDocumentTypes => [
            DocumentType.Inventory,
            DocumentType.PrintingReceipt,
            DocumentType.MiscellaneousNonFiscal,
            DocumentType.PayOut,
            DocumentType.PayIn,
            DocumentType.OpeningBalance,
            DocumentType.CashCheck,
            DocumentType.Purchase];

        public override List<PaymentType> SupportedPaymentTypes => [
            PaymentType.Cash,
            PaymentType.EcCard,
            PaymentType.CreditCard,
            PaymentType.MultiPurposeVoucher,
            PaymentType.PaymentProvider,
            PaymentType.Deposit,
            PaymentType.NoCash,
            PaymentType.Crypto,
            PaymentType.MobilePhoneApps,
            PaymentType.BankAccount,
            PaymentType.CustomerCard,
            PaymentType.Loyalty,
            PaymentType.Cheque,
            PaymentType.CreditNote,
            PaymentType.SinglePurposeVoucher
        ];

        /// <summary>
        /// None is the only payment type listed here, so every real payment type in
        /// SupportedPaymentTypes stays accepted.
        /// </summary>
        public override List<PaymentType> NotSupportedPaymentTypes => [PaymentType.None];

        /// <summary>
        /// The list is empty, so no payment type is singled out by this rule.
        /// </summary>
        public override List<PaymentType> OverpaymentNotAllowed => [];

        public override List<BusinessTransactionType> SupportedBusinessTransactionTypes => [
                BusinessTransactionType.Revenue,
            BusinessTransactionType.Discount,
            BusinessTransactionType.DepositOnEmpties,
            BusinessTransactionType.SinglePurposeVoucher,
            BusinessTransactionType.MultiPurposeVoucher,
            BusinessTransactionType.Tip,
            BusinessTransactionType.CompanyTip,
            BusinessTransactionType.Deposit,
            BusinessTransactionType.PayOut,
            BusinessTransactionType.PayIn,
            BusinessTransactionType.MoneyTransfer,
            BusinessTransactionType.CashDifference
        ];

        public override List<BusinessTransactionType> NotSupportedBusinessTransactionTypes => [
                BusinessTransactionType.GrantGenuine,
                BusinessTransactionType.GrantUnreal,
        ];

        /// <summary>
        /// The same shared collection also feeds TaxFreeVat, so any change to PortugalValidation
        /// affects both members.
        /// </summary>
        public override ReadOnlyCollection<Vat> SupportedVatDefinitions => PortugalValidation.SupportedVatDefinitions;
        /// <summary>
        /// Both identification types map to the same NIF label and are mandatory. A new dictionary
        /// is built on each read, so editing one returned copy changes nothing.
        /// </summary>
        public override Dictionary<IdentificationType, CompanyIdentificationInformation> CompanyIdentification => new Dictionary<IdentificationType, CompanyIdentificationInformation>
        {
            {
                IdentificationType.TaxNumber, new CompanyIdentificationInformation("Número de Identificação Fiscal – NIF", MandatoryType.Mandatory, "")
            },
            {
                IdentificationType.BusinessIdenticationNumber, new CompanyIdentificationInformation("Número de Identificação Fiscal – NIF", MandatoryType.Mandatory, "")
            }
        };

        public override bool CustomerDisplayMandatory => false;
        public override bool TerminalSlaveSupported => false;
        public override bool AuditLogMandatory => false;
        public override bool MustRecordDocumentReprint => false;
        public override ReceiptDomain ReprintAllowedDomain => ReceiptDomain.All;
        public override bool MustSendClosingPerDay => false;
        public override int MaximumHourIntervalForClosing => -1;
        public override ReturnAndSaleBehavior ReturnAndSaleBehavior => ReturnAndSaleBehavior.MultiReceipt;
        public override ReceiptDomain ReturnDomainAllowed => ReceiptDomain.All;
        public override ReturnReferenceBehavior ReturnReferenceBehavior => ReturnReferenceBehavior.Single;

        public override bool PrintFiscalDocumentNumber => true;
        public override string GetCloudArchiveAccessLicense => "CloudArchivePT";
        /// <summary>
        /// First throws InvalidOperationException when no definition has VatIdentification 99, so
        /// that entry must stay in PortugalValidation.SupportedVatDefinitions.
        /// </summary>
        public override Vat TaxFreeVat => PortugalValidation.SupportedVatDefinitions.First(f => f.VatIdentification == 99 );
        public override bool SurchargesPossible => true;
        public override bool TrainingModeAllowed => true;
        public override string RequiredTimeZone => "";
        public override bool AdditionalTaxesMayApply => true;

        /// <summary>
        /// Unlike the expression-bodied members, this is a single public static mutable list shared
        /// by every instance. Anything added to or removed from it changes FiscalRegions on the
        /// next read.
        /// </summary>
        public static List<Region> PortugalRegions = [
            Region.Acores,
            Region.Madeira,
            Region.Portugal
        ];
            
        /// <summary>
        /// Spreads the names returned by Regions.GetRegions into a new list, so callers get their
        /// own copy each time.
        /// </summary>
        public override List<string> FiscalRegions => [..Regions.GetRegions(PortugalRegions)];

        /// <summary>
        /// Throws rather than reporting errors when the client cannot be checked at all. In every
        /// other case it returns all problems found, possibly none. isNewClient is not read here.
        /// </summary>
        protected override List<ValidationError> ValidateClientImplementation(FiscalClient client, bool isNewClient)
        {
            if (client == null) throw new ArgumentNullException(nameof(client));
            // Message text is left as it stands, because callers or tests may match on it.
            if (client.FiscalCountry != FiscalCountry.Portugal) throw new ArgumentException("Client is not a Portugaln client.");
            
            // The pattern match both checks the type and binds config, which the later validators
            // need in order to read the Portugal-only fields.
            if (client.FiscalModulImplementationConfiguration is not ClientConfigurationPortugal config)
                throw new ArgumentException("Client is not a portugal client configuration.");

            var errorList = new List<ValidationError>();

            // A null tax number is treated as empty, which then fails the pattern. \A and \z
            // anchor the whole string, so "123456789" passes while "12345678" or "123456789 "
            // fail. In .NET, \d also matches non-ASCII Unicode digits.
            if (!Regex.IsMatch(client.CompanyTaxNumber ?? "", @"\A\d{9,9}\z")) errorList.Add(new ValidationError(ErrorLevel.Error, "Fiscal client tax number must be exact 9 digits.", ""));

            // Only 1 to 12 pass. A value of 0 or 13 adds one error, and validation carries on.
            if (client.FiscalYearStartMonth < 1 || client.FiscalYearStartMonth > 12) errorList.Add(new ValidationError(ErrorLevel.Error, "Fiscal year start month must be between 1 and 12.", ""));

            // Validators run in this order, and each appends to errorList, so error order follows
            // the call order.
            ValidateConfiguration(config, errorList);
            ValidateCertification(client, config, errorList);
            // CompanyAddress is passed without a null check. ValidateCompanyAddress reads its
            // members directly, so a client without an address throws instead of getting an error
            // entry.
            ValidateCompanyAddress(client.CompanyAddress, errorList);
            ValidateRegion(client, errorList);

            return errorList;
        }

        /// <summary>
        /// Checks that each certification field is present. Here the NIF uses IsNullOrEmpty, so a
        /// NIF made only of spaces passes this check but counts as empty in ValidateCertification.
        /// </summary>
        private static void ValidateConfiguration(ClientConfigurationPortugal config, List<ValidationError> errorList)
        {
            if (string.IsNullOrEmpty(config.NifSoftwareProducer)) errorList.Add(new ValidationError(ErrorLevel.Error, "NIF Software Producer is required.", ""));
            if (!config.SoftwareCertificateNumber.HasValue) errorList.Add(new ValidationError(ErrorLevel.Error, "Software Certificate Number is required.", ""));
        }
        
        /// <summary>
        /// Adds one error per blank field, and a whitespace-only value counts as blank. For
        /// example, an address with only Street and City set gives two errors: StreetNumber and
        /// PostalCode.
        /// </summary>
        private static void ValidateCompanyAddress(Address address, List<ValidationError> errors)
        {
            if (string.IsNullOrWhiteSpace(address.Street))
                errors.Add(new ValidationError(ErrorLevel.Error, "Company Address Street is required", ""));

            if (string.IsNullOrWhiteSpace(address.StreetNumber))
                errors.Add(new ValidationError(ErrorLevel.Error, "Company Address StreetNumber is required", ""));

            if (string.IsNullOrWhiteSpace(address.City))
                errors.Add(new ValidationError(ErrorLevel.Error, "Company Address City is required", ""));

            if (string.IsNullOrWhiteSpace(address.PostalCode))
                errors.Add(new ValidationError(ErrorLevel.Error, "Company Address PostalCode is required", ""));
        }

        /// <summary>
        /// Together with ValidateConfiguration, one missing field can raise two errors. With the
        /// NIF empty and the certificate number set, the result is "NIF Software Producer is
        /// required" plus the "Both ... are required" error.
        /// </summary>
        private static void ValidateCertification(FiscalClient client, ClientConfigurationPortugal clientConfiguration, List<ValidationError> errors)
        {
            var isNifEmpty = string.IsNullOrWhiteSpace(clientConfiguration.NifSoftwareProducer);
            var isCertNull = !clientConfiguration.SoftwareCertificateNumber.HasValue;

            // This is an exclusive-or: the error is added only when exactly one of the two fields
            // is present. When both are missing, only ValidateConfiguration reports it.
            if ((isNifEmpty && !isCertNull) || (!isNifEmpty && isCertNull))
                errors.Add(new ValidationError(ErrorLevel.Error, "Both NifSoftwareProducer and SoftwareCertificateNumber are required", ""));

            if (!isCertNull || !isCertNull)
            {
                // The null-conditional chain means a missing CashRegister or Software counts as a
                // blank brand rather than throwing.
                if (string.IsNullOrWhiteSpace(client.CashRegister?.Software?.Brand))
                    errors.Add(new ValidationError(ErrorLevel.Error, "Software brand is required", ""));

                if (string.IsNullOrWhiteSpace(client.CashRegister?.Software?.Version))
                    errors.Add(new ValidationError(ErrorLevel.Error, "Software version is required", ""));
            }
        }

        private static void ValidateRegion(FiscalClient client, List<ValidationError> errors)
        {
            // The region is accepted only when the lookup returns a value. A null FiscalRegion
            // concatenates as empty text, giving the message "Wrong FiscalRegion - ".
            if (!Regions.GetRegionFromName(client.FiscalRegion).HasValue)
                errors.Add(new ValidationError(ErrorLevel.Error, "Wrong FiscalRegion - " + client.FiscalRegion, ""));
        }

        public override List<BusinessSector> SupportedBusinessSectors =>
        [
            BusinessSector.Retail,
            BusinessSector.Hospitality,
            BusinessSector.PersonTransport,
            BusinessSector.ECharging,
            BusinessSector.Parking,
            BusinessSector.VendingMachines,
            BusinessSector.GasStation
        ];

        /// <summary>
        /// Holds one entry for each of the seven SupportedBusinessSectors, in the same order. Each
        /// entry has a single legislation with Id 1 and the same description. A new list is built
        /// on every read.
        /// </summary>
        public override List<BusinessSectorData> FiscalBusinessSectors => new List<BusinessSectorData>()
        {
            new()
            {
                BusinessSector = BusinessSector.Retail,
                Remarks = null,
                Legislations = new List<BusinessSectorLegislations>
                {
                    new()
                    {
                        Id = 1,
                        Description = "DL 28/2019; Portaria 363/2010",
                    }
                },
            },
            new()
            {
                BusinessSector = BusinessSector.Hospitality,
                Remarks = null,
                Legislations = new List<BusinessSectorLegislations>
                {
                    new()
                    {
                        Id = 1,
                        Description = "DL 28/2019; Portaria 363/2010",
                    }
                },
            },
             new()
             {
                 BusinessSector = BusinessSector.PersonTransport,
                 Remarks = null,
                 Legislations = new List<BusinessSectorLegislations>
                 {
                     new()
                     {
                         Id = 1,
                         Description = "DL 28/2019; Portaria 363/2010",
                     }
                 },
             },
            new()
            {
                BusinessSector = BusinessSector.ECharging,
                Remarks = null,
                Legislations = new List<BusinessSectorLegislations>
                {
                    new()
                    {
                        Id = 1,
                        Description = "DL 28/2019; Portaria 363/2010",
                    }
                },
            },
            new()
            {
                BusinessSector = BusinessSector.Parking,
                Remarks = null,
                Legislations = new List<BusinessSectorLegislations>
                {
                    new()
                    {
                        Id = 1,
                        Description = "DL 28/2019; Portaria 363/2010",
                    }
                },
            },
            new()
            {
                BusinessSector = BusinessSector.VendingMachines,
                Remarks = null,
                Legislations = new List<BusinessSectorLegislations>
                {
                    new()
                    {
                        Id = 1,
                        Description = "DL 28/2019; Portaria 363/2010",
                    }
                },
            },
            new()
            {
                BusinessSector = BusinessSector.GasStation,
                Remarks = null,
                Legislations = new List<BusinessSectorLegislations>
                {
                    new()
                    {
                        Id = 1,
                        Description = "DL 28/2019; Portaria 363/2010",
                    }
                },
            }
        };

        /// <summary>
        /// Amounts are declared with four decimal places for this country.
        /// </summary>
        public override int AmountDecimalPlaces => 4;

    }
}
