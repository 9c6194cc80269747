/*
 * Describes the Slovak fiscalisation profile as read-only overrides on
 * FiscalCountryPropertiesBase. The overrides cover the hardware, environments, platforms, document
 * types, payment types, business transactions, VAT definitions and business sectors the country
 * module accepts, plus fixed flags for closing, returns, reprints and training mode. Payment types
 * and VAT definitions are taken from SlovakiaValidation, so both classes draw on one source for
 * them. The only logic is ValidateClientImplementation, which checks a client's company
 * identifications and its DkpCode parameter and returns every problem it finds instead of stopping
 * at the first. Every list-valued property builds a new instance on each read.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using NorleZo.Common;
using NorleZo.Common.Validation;
using NorleZo.Fiscalisation.Configuration;
using NorleZo.Fiscalisation.Entities;
using NorleZo.Fiscalisation.Model;
using NorleZo.Fiscalisation.Model.Document;
using IdentificationType = NorleZo.Fiscalisation.Configuration.CompanyIdentification.IdentificationType;

namespace NorleZo.Fiscalisation.Implementation.Slovakia
{
    public class SlovakiaFiscalProperties : FiscalCountryPropertiesBase<SlovakiaFiscalisationRequiredAttribute>
    {

        public override FiscalCountry FiscalCountry => FiscalCountry.Slovakia;

        public override Version CountryModuleVersion => new Version(0, 8, 2);

        /// <summary>
        /// Each read returns a fresh list, so a caller that edits the result does not change what
        /// the next read sees. The single entry allows exactly one firmware version on Linux and
        /// Windows, and version checking stays on because NoVersionCheck is false.
        /// </summary>
        public override List<HardwareVersionInfo> SupportedHardwareVersions => new List<HardwareVersionInfo>
        {
            new HardwareVersionInfo
            {
                ModelIdentifier = "Swissbit microSD CHDU",
                SupportedFirmwareVersions = new List<string>{ "1.0.1"},
                SupportedPlatformTypes = new List<PlatformType> {PlatformType.Linux, PlatformType.Windows },
                NoVersionCheck = false
            }
        };

        public override List<FiscalModuleEnvironment> SupportedEnvironments => new List<FiscalModuleEnvironment>
        {
            FiscalModuleEnvironment.Local,
            FiscalModuleEnvironment.Cloud
        };

        public override string RequiredTimeZone => null;


        /// <summary>
        /// The module itself runs on four platform types, while the one hardware entry above lists
        /// only Linux and Windows.
        /// </summary>
        public override List<PlatformType> SupportedPlatformTypes => new List<PlatformType>
        {
            PlatformType.Linux,
            PlatformType.Windows,
            PlatformType.Ios,
            PlatformType.Android
        };

        public override string SupportedLegislation => "Cash register security regulation (Registrierkassensicherheitsverordnung, RKSV) 2021-05-07";

        public override FiscalisationType FiscalisationType => FiscalisationType.Signature;
        public override bool FiscalLineInterface => false;

        /// <summary>
        /// These are the document types treated as fiscal. Each of the eight entries also appears
        /// in SupportedDocumentTypes below.
        /// </summary>
        public override List<DocumentType> FiscalDocumentTypes => new List<DocumentType>
        {
            DocumentType.Receipt,
            DocumentType.NullReceipt,
            DocumentType.PayIn,
            DocumentType.PayOut,
            DocumentType.CustomerOrder,
            DocumentType.OpeningBalance,
            DocumentType.PaymentReceipt,
            DocumentType.Purchase
        };

        public override List<DocumentType> SupportedDocumentTypes => new List<DocumentType>
        {
            DocumentType.CustomerOrder,
            DocumentType.DeliveryNote,
            DocumentType.EndOfDay,
            DocumentType.Inventory,
            DocumentType.LongTermOrder,
            DocumentType.NullReceipt,
            DocumentType.OpeningBalance,
            DocumentType.PayIn,
            DocumentType.PayOut,
            DocumentType.ProformaInvoice,
            DocumentType.Purchase,
            DocumentType.Receipt,
            DocumentType.CashCheck,
            DocumentType.PreliminaryReceipt,
            DocumentType.PaymentReceipt,
            DocumentType.PrintingReceipt,
            DocumentType.MiscellaneousNonFiscal,
            DocumentType.AuditLog

        };

        public override List<DocumentType> NotSupportedDocumentTypes => new List<DocumentType>
        {
            DocumentType.MiscellaneousNonFiscal,
            DocumentType.PrintingReceipt
        };

        /// <summary>
        /// Joins the cash and non-cash payment types from SlovakiaValidation and then drops
        /// SinglePurposeVoucher, which is the one entry in NotSupportedPaymentTypes. Concat does
        /// not remove duplicates, so a type returned by both helpers would appear twice.
        /// </summary>
        public override List<PaymentType> SupportedPaymentTypes => SlovakiaValidation.GetCashPaymentTypes().Concat(SlovakiaValidation.GetNoCashPaymentTypes()).Where(w => w != PaymentType.SinglePurposeVoucher).ToList();

        public override List<PaymentType> NotSupportedPaymentTypes => new List<PaymentType>
        {
            PaymentType.SinglePurposeVoucher
        };

        /// <summary>
        /// Built from the whole BusinessTransactionType enum minus the not-supported list, so a
        /// newly added enum value becomes supported without any change here. Discount is the only
        /// exclusion, so every other value is returned.
        /// </summary>
        public override List<BusinessTransactionType> SupportedBusinessTransactionTypes => EnumExtension.GetEnumValues<BusinessTransactionType>().Except(NotSupportedBusinessTransactionTypes).ToList();

        public override List<BusinessTransactionType> NotSupportedBusinessTransactionTypes => new List<BusinessTransactionType>
        {
            BusinessTransactionType.Discount
        };

        /// <summary>
        /// Returns the same collection as SlovakiaValidation.SupportedVatDefinitions, so TaxFreeVat
        /// and the validation code look at identical rates.
        /// </summary>
        public override ReadOnlyCollection<Vat> SupportedVatDefinitions => SlovakiaValidation.SupportedVatDefinitions;

        public override bool CustomerDisplayMandatory => false;

        public override bool TerminalSlaveSupported => true;

        public override bool AuditLogMandatory => false;

        public override bool MustRecordDocumentReprint => false;

        public override ReceiptDomain ReprintAllowedDomain => ReceiptDomain.All;

        public override bool MustSendClosingPerDay => true;

        public override int MaximumHourIntervalForClosing => -1;

        public override ReturnAndSaleBehavior ReturnAndSaleBehavior => ReturnAndSaleBehavior.OneReceiptAllowed;

        public override ReceiptDomain ReturnDomainAllowed => ReceiptDomain.All;

        public override ReturnReferenceBehavior ReturnReferenceBehavior => ReturnReferenceBehavior.Multiple;

        public override bool PrintFiscalDocumentNumber => true;

        /// <summary>
        /// Picks the first supported VAT definition whose VatIdentification equals 4.
        /// FirstOrDefault yields null when no definition carries that identification, so callers
        /// must handle a missing tax-free rate.
        /// </summary>
        public override Vat TaxFreeVat => SlovakiaValidation.SupportedVatDefinitions.FirstOrDefault(f => f.VatIdentification == 4);
        public override string GetCloudArchiveAccessLicense => "CloudArchiveSK";
        public override bool SurchargesPossible => true;

        public override bool TrainingModeAllowed => true;

        public override bool AdditionalTaxesMayApply => false;

        public override bool RequiresParagonRegistration => true;

        public override DokumentBookDateMustBeAscendingType DokumentBookDateMustBeAscending => DokumentBookDateMustBeAscendingType.AllFiscalDocuments;

        /// <summary>
        /// Declares three optional per-entity parameters. Required is false for DkpCode here, yet
        /// ValidateClientImplementation still reports an error when a client's DkpCode parameter is
        /// empty.
        /// </summary>
        public override List<EntityParameterInfo> EntityParameters => new List<EntityParameterInfo>
        {
            new EntityParameterInfo
            {
                Caption = "DkpCode",
                Name = "DkpCode",
                Required = false
            },
            new EntityParameterInfo
            {
                Caption = "GpsAxisX",
                Name = "GpsAxisX",
                Required = false
            },
            new EntityParameterInfo
            {
                Caption = "GpsAxisY",
                Name = "GpsAxisY",
                Required = false
            }
        };

        /// <summary>
        /// An empty list means no payment type is singled out as refusing overpayment.
        /// </summary>
        public override List<PaymentType> OverpaymentNotAllowed => new List<PaymentType>();

        public override CertificationType CertificationType => CertificationType.Mandatory;

        /// <summary>
        /// Only VatNumber is listed here, marked Mandatory, while the validation below also accepts
        /// TaxNumber and GlnNumber as identification types.
        /// </summary>
        public override Dictionary<CompanyIdentification.IdentificationType, CompanyIdentificationInformation> CompanyIdentification => new Dictionary<CompanyIdentification.IdentificationType, CompanyIdentificationInformation>
        {
            { IdentificationType.VatNumber, new CompanyIdentificationInformation("VAT Number", MandatoryType.Mandatory, "")}
        };

        /// <summary>
        /// Returns every validation problem found for the client as a list of errors. isNewClient
        /// is not read here, so new and existing clients get the same checks.
        /// </summary>
        protected override List<ValidationError> ValidateClientImplementation(FiscalClient client, bool isNewClient)
        {
            if (client == null)
            {
                throw new ArgumentNullException(nameof(client));
            }

            var result = new List<ValidationError>();

            // The client passes this gate when at least one identification is of type GLN, tax or
            // VAT. A null collection, or one holding only other types, yields a single error and
            // skips all the per-type length checks.
            if (client.CompanyIdentification == null || client.CompanyIdentification.Count(c => c.Type.In(IdentificationType.GlnNumber, IdentificationType.TaxNumber, IdentificationType.VatNumber)) == 0)
            {
                result.Add(new ValidationError(ErrorLevel.Error, "Company identification for slovakia must have vat or taxnumber." ));
            }
            else
            {
                // Only the first identification of each type is checked, and any further entries
                // of the same type are ignored.
                var vatCompanyIdentification = client.CompanyIdentification.FirstOrDefault(f => f.Type == IdentificationType.VatNumber);
                var taxCompanyIdentification = client.CompanyIdentification.FirstOrDefault(f => f.Type == IdentificationType.TaxNumber);
                var glnCompanyIdentification = client.CompanyIdentification.FirstOrDefault(f => f.Type == IdentificationType.GlnNumber);

                // Empty VAT values and values starting with TEST_ skip the length check, so a test
                // identifier of any length passes.
                if (vatCompanyIdentification != null && !string.IsNullOrEmpty(vatCompanyIdentification.Identification) && !vatCompanyIdentification.Identification.StartsWith("TEST_"))
                {
                    // For example, a 16-character VAT value adds an error, while one of 15
                    // characters passes.
                    if (vatCompanyIdentification.Identification.Length < 1 || vatCompanyIdentification.Identification.Length > 15)
                    {
                        result.Add(new ValidationError(ErrorLevel.Error, "Vat number must be between 1 and 15 characters."));
                    }
                }

                // Applies the same 1-to-15 character rule as for VAT, but without the TEST_
                // exemption.
                if (taxCompanyIdentification != null && !string.IsNullOrEmpty(taxCompanyIdentification.Identification))
                {
                    if (taxCompanyIdentification.Identification.Length < 1 || taxCompanyIdentification.Identification.Length > 15)
                    {
                        result.Add(new ValidationError(ErrorLevel.Error, "Tax number must be between 1 and 15 characters."));
                    }
                }

                if (glnCompanyIdentification != null && !string.IsNullOrEmpty(glnCompanyIdentification.Identification))
                {
                    // Only the length is checked, not the characters. A 12-character value adds an
                    // error and a 13-character value passes.
                    if (glnCompanyIdentification.Identification.Length != 13)
                    {
                        result.Add(new ValidationError(ErrorLevel.Error, "Gln number must be 13 characters long."));
                    }
                }

            }


            // This check runs whatever the identification outcome, so one call can report both
            // identification and DkpCode errors together.
            if (string.IsNullOrEmpty(client.GetParameter("DkpCode")))
            {
                result.Add(new ValidationError(ErrorLevel.Error, "DkpCode (= ORP) must be set", "Terminal - Parameters"));
            }

            return result;
        }

        /// <summary>
        /// The seven supported sectors are split between FiscalBusinessSectors (Retail,
        /// Hospitality, PersonTransport, Parking, GasStation) and NotFiscalisedBusinessSectors
        /// (ECharging, VendingMachines), so each supported sector appears in exactly one of the two
        /// lists.
        /// </summary>
        public override List<BusinessSector> SupportedBusinessSectors => new List<BusinessSector>
        {
            BusinessSector.Retail,
            BusinessSector.Hospitality,
            BusinessSector.PersonTransport,
            BusinessSector.ECharging,
            BusinessSector.Parking,
            BusinessSector.VendingMachines,
            BusinessSector.GasStation

        };

        /// <summary>
        /// Each fiscal sector carries one legislation entry with Id 1 and the same description, and
        /// only PersonTransport adds a remark.
        /// </summary>
        public override List<BusinessSectorData> FiscalBusinessSectors => new List<BusinessSectorData>
        {
            new BusinessSectorData
            {
                BusinessSector = BusinessSector.Retail,
                Remarks = null,
                Legislations = new List<BusinessSectorLegislations>
                {
                    new BusinessSectorLegislations
                    {
                        Id = 1,
                        Description = "Zákon č. 289/2008 Z. z."
                    }

                }
            },
            new BusinessSectorData
            {
                BusinessSector = BusinessSector.Hospitality,
                Remarks = null,
                Legislations = new List<BusinessSectorLegislations>
                {
                    new BusinessSectorLegislations
                    {
                        Id = 1,
                        Description = "Zákon č. 289/2008 Z. z."
                    }

                }
            },
            new BusinessSectorData
            {
                BusinessSector = BusinessSector.PersonTransport,
                Remarks =  "Sale of goods related to supplementary transport services may fall under specific exemption rules.",
                Legislations = new List<BusinessSectorLegislations>
                {
                    new BusinessSectorLegislations
                    {
                        Id = 1,
                        Description = "Zákon č. 289/2008 Z. z."
                    }

                }
            },

              new BusinessSectorData
            {
                BusinessSector = BusinessSector.Parking,
                Remarks = null,
                Legislations = new List<BusinessSectorLegislations>
                {
                    new BusinessSectorLegislations
                    {
                        Id = 1,
                        Description = "Zákon č. 289/2008 Z. z."
                    }

                }
            },
            new BusinessSectorData
            {
                BusinessSector = BusinessSector.GasStation,
                Remarks = null,
                Legislations = new List<BusinessSectorLegislations>
                {
                    new BusinessSectorLegislations
                    {
                        Id = 1,
                        Description = "Zákon č. 289/2008 Z. z."
                    }

                }
            }
        };

        /// <summary>
        /// These sectors are supported but not fiscalised. Their Remarks explain the exemption, and
        /// each points to the same legislation entry used by the fiscal sectors.
        /// </summary>
        public override List<BusinessSectorData> NotFiscalisedBusinessSectors => new List<BusinessSectorData>
        {
            new BusinessSectorData
            {
                BusinessSector = BusinessSector.ECharging,
                Remarks = "EV charging may fall outside the eKasa route only where it qualifies under the statutory exemption for selected energy-supply services.",
                Legislations = new List<BusinessSectorLegislations>
                {
                    new BusinessSectorLegislations
                    {
                        Id = 1,
                        Description = "Zákon č. 289/2008 Z. z."
                    }
                }
            },
             new BusinessSectorData
            {
                BusinessSector = BusinessSector.VendingMachines,
                Remarks = "Vending-machine sales are exempt from the eKasa route under the statutory self-service machine exemption.",
                Legislations = new List<BusinessSectorLegislations>
                {
                    new BusinessSectorLegislations
                    {
                        Id = 1,
                        Description = "Zákon č. 289/2008 Z. z."
                    }
                }
            }
        };
    }
}
