/*
 * Describes how fiscalisation behaves for Lithuania: fixed flags, document, payment, business
 * transaction, VAT, sector, item classification and hardware sets, plus a check of a client's
 * configuration. Every list- and dictionary-valued member builds a new instance on each read, so a
 * caller may change the returned collection without affecting later reads. Supported document and
 * payment types and the VAT definitions come from the LithuaniaValidation mappings. The matching
 * not-supported lists are the remaining enum values, so between them they cover every declared
 * value with no overlap. ValidateClientImplementation collects every problem it finds into one
 * list rather than stopping at the first.
 */
#region using directives

using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using NorleZo.Common.Validation;
using NorleZo.Fiscalisation.Configuration;
using static NorleZo.Fiscalisation.Configuration.CompanyIdentification;
using NorleZo.Fiscalisation.Entities;
using NorleZo.Fiscalisation.Model;
using NorleZo.Fiscalisation.Model.Document;
#endregion

namespace NorleZo.Fiscalisation.Implementation.Lithuania
{
    /// <summary>
    /// The type argument is the attribute carried by the required properties of
    /// LithuaniaTerminalParameter.
    /// </summary>
    public class LithuaniaFiscalProperties : FiscalCountryPropertiesBase<LithuaniaFiscalisationRequiredAttribute>
    {
        #region Application properties

        public override FiscalCountry FiscalCountry => FiscalCountry.Lithuania;

        public override Version CountryModuleVersion => new Version(0, 9, 16);

        /// <summary>
        /// Book dates must ascend across all fiscal documents, not only across a subset of them.
        /// </summary>
        public override DokumentBookDateMustBeAscendingType DokumentBookDateMustBeAscending => DokumentBookDateMustBeAscendingType.AllFiscalDocuments;

        public override CertificationType CertificationType => CertificationType.Mandatory;

        public override string SupportedLegislation => "Law on Tax Administration of the Republic of Lithuania Nr. IX-2112, technical Req. VA-40 1.3";

        public override List<PlatformType> SupportedPlatformTypes => new List<PlatformType> { PlatformType.Linux, PlatformType.Windows };

        #endregion

        public override FiscalisationType FiscalisationType => FiscalisationType.SignatureWithOnline;

        public override bool FiscalLineInterface => false;

        public override bool CustomerDisplayMandatory => false;

        public override bool MustSendClosingPerDay => true;

        public override int MaximumHourIntervalForClosing => -1;

        /// <summary>
        /// Sales and returns are handled as several receipts, and a return may reference more than
        /// one earlier document.
        /// </summary>
        public override ReturnAndSaleBehavior ReturnAndSaleBehavior => ReturnAndSaleBehavior.MultiReceipt;

        public override ReceiptDomain ReturnDomainAllowed => ReceiptDomain.All;

        public override ReturnReferenceBehavior ReturnReferenceBehavior => ReturnReferenceBehavior.Multiple;

        public override bool TimeSynchronizationNecessary => true;

        public override bool PrintFiscalDocumentNumber => false;

        #region Fiscal documents

        /// <summary>
        /// This country expects a start document beginning with a zeta report / end of day report to begin fiscalisation. 
        /// </summary>
        public override DocumentType StartDocumentType => DocumentType.EndOfDay;

        /// <summary>
        /// All document types that are treated as fiscal documents
        /// </summary>
        public override List<DocumentType> FiscalDocumentTypes => new List<DocumentType>
		{
			DocumentType.Receipt,
			DocumentType.PayOut,
			DocumentType.PayIn,
			DocumentType.CashCheck,
			DocumentType.OpeningBalance,
			DocumentType.EndOfDay,
			DocumentType.Purchase,
            DocumentType.NullReceipt
		};

        /// <summary>
        /// Document types this mode is able to process
        /// </summary>
        public override List<DocumentType> SupportedDocumentTypes => LithuaniaValidation.SupportedDocumentTypesMapping.Keys.ToList();

        /// <summary>
        /// Document types this mode is not able to process
        /// </summary>
        public override List<DocumentType> NotSupportedDocumentTypes => Enum.GetValues(typeof(DocumentType)).Cast<DocumentType>().Except(SupportedDocumentTypes).ToList();

        #endregion Fiscal documents

        /// <summary>
        /// Built from the keys of the validation mapping on each read, so adding a mapping entry is
        /// enough to support a new payment type here.
        /// </summary>
        public override List<PaymentType> SupportedPaymentTypes => LithuaniaValidation.SupportedPaymentTypesMapping.Keys.ToList();

        /// <summary>
        /// Every declared PaymentType minus the supported keys; Except also drops duplicates, so
        /// each value appears at most once.
        /// </summary>
        public override List<PaymentType> NotSupportedPaymentTypes => Enum.GetValues(typeof(PaymentType)).Cast<PaymentType>().ToList().Except(SupportedPaymentTypes).ToList();

        /// <summary>
        /// An empty list, so no payment type is listed as barred from overpayment.
        /// </summary>
        public override List<PaymentType> OverpaymentNotAllowed => new List<PaymentType>();
        public override List<BusinessTransactionType> SupportedBusinessTransactionTypes => new List<BusinessTransactionType>
        {
            BusinessTransactionType.PayIn,
            BusinessTransactionType.PayOut,
            BusinessTransactionType.Tip,
            BusinessTransactionType.DepositOnEmpties,
            BusinessTransactionType.MultiPurposeVoucher,
            BusinessTransactionType.SinglePurposeVoucher,
            BusinessTransactionType.Deposit,
            BusinessTransactionType.Revenue,
            BusinessTransactionType.CashDifference,
            BusinessTransactionType.MoneyTransfer
        };

        /// <summary>
        /// An explicit list rather than the complement of the supported list, as is done for
        /// document and payment types; a new BusinessTransactionType value lands in neither list
        /// until it is added to one of them.
        /// </summary>
        public override List<BusinessTransactionType> NotSupportedBusinessTransactionTypes => new List<BusinessTransactionType>
        {
            BusinessTransactionType.CompanyTip,
            BusinessTransactionType.GrantGenuine,
            BusinessTransactionType.GrantUnreal,
            BusinessTransactionType.Discount
        };

        /// <summary>
        /// Keyed by identification type, with the display label and whether the entry is mandatory:
        /// the company code is mandatory and the VAT entry optional. ValidateClientImplementation
        /// separately requires a BusinessIdenticationNumber entry on the client.
        /// </summary>
        public override Dictionary<CompanyIdentification.IdentificationType, CompanyIdentificationInformation> CompanyIdentification =>
            new Dictionary<CompanyIdentification.IdentificationType, CompanyIdentificationInformation> {
                { Configuration.CompanyIdentification.IdentificationType.VatNumber, new CompanyIdentificationInformation("PVM", MandatoryType.Optional, "") },
                { Configuration.CompanyIdentification.IdentificationType.BusinessIdenticationNumber, new CompanyIdentificationInformation("Company Code", MandatoryType.Mandatory, "") }
            };

        public override bool AuditLogMandatory => true;

        public override bool TerminalSlaveSupported => true;

        public override bool MustRecordDocumentReprint => true;

        public override ReceiptDomain ReprintAllowedDomain => ReceiptDomain.All;

        public override String RequiredTimeZone => "Europe/Vilnius";

        public override bool SurchargesPossible => true;

        public override bool TrainingModeAllowed => false;

        public override bool AdditionalTaxesMayApply => false;

        /// <summary>
        /// A rounding summary must be printed during the end of day processing.
        /// </summary>
        public override bool RoundingSummaryInEndOfDay => true;

        public override String GetCloudArchiveAccessLicense => "CloudArchiveLT";

        public override ReadOnlyCollection<Vat> SupportedVatDefinitions => LithuaniaValidation.SupportedVatDefinitions;
        /// <summary>
        /// Picks the first VAT definition whose VatIdentification equals 10. Enumerable.First
        /// throws InvalidOperationException if the shared definitions contain no such entry, so
        /// that entry must stay in LithuaniaValidation.
        /// </summary>
        public override Vat TaxFreeVat => LithuaniaValidation.SupportedVatDefinitions.First(f => f.VatIdentification == 10);

        #region Supported Business Sector

        /// <summary>
        /// Lists the same six sectors as FiscalBusinessSectors, in a different order.
        /// </summary>
        public override List<BusinessSector> SupportedBusinessSectors
        {
            get
            {
                return new List<BusinessSector>
                {
                    BusinessSector.Retail,
                    BusinessSector.Hospitality,
                    BusinessSector.PersonTransport,
                    BusinessSector.Parking,
                    BusinessSector.GasStation,
                    BusinessSector.VendingMachines
                };
            }
        }

        /// <summary>
        /// Maps each sector to the legislation it falls under. Id 1 is always "VA-40" and Id 2 is
        /// always "VA-9" here: Retail and Hospitality have only VA-40, VendingMachines only VA-9,
        /// and PersonTransport, Parking and GasStation have both.
        /// </summary>
        public override List<BusinessSectorData> FiscalBusinessSectors => new List<BusinessSectorData>
        {
            new BusinessSectorData()
            {
                BusinessSector = BusinessSector.Retail,
                Remarks = null,
                Legislations = new List<BusinessSectorLegislations>()
                {
                    new BusinessSectorLegislations()
                    {
                        Id = 1,
                        Description = "VA-40",
                    }
                }
            },
            new BusinessSectorData()
            {
                BusinessSector = BusinessSector.Hospitality,
                Remarks = null,
                Legislations = new List<BusinessSectorLegislations>()
                {
                    new BusinessSectorLegislations()
                    {
                        Id = 1,
                        Description = "VA-40",
                    }
                }
            },
            new BusinessSectorData()
            {
                BusinessSector = BusinessSector.PersonTransport,
                Remarks = null,
                Legislations = new List<BusinessSectorLegislations>()
                {
                    new BusinessSectorLegislations()
                    {
                        Id = 1,
                        Description = "VA-40",
                    },
                    new BusinessSectorLegislations()
                    {
                        Id = 2,
                        Description = "VA-9"
                    }
                }
            },
            new BusinessSectorData()
            {
                BusinessSector = BusinessSector.Parking,
                Remarks = null,
                Legislations = new List<BusinessSectorLegislations>()
                {
                    new BusinessSectorLegislations()
                    {
                        Id = 1,
                        Description = "VA-40",
                    },
                    new BusinessSectorLegislations()
                    {
                        Id = 2,
                        Description = "VA-9"
                    }
                }
            },
            new BusinessSectorData()
            {
                BusinessSector = BusinessSector.VendingMachines,
                Remarks = null,
                Legislations = new List<BusinessSectorLegislations>()
                {
                    new BusinessSectorLegislations()
                    {
                        // Vending machines fall under VA-9 alone, which is why this list holds
                        // only Id 2.
                        Id = 2,
                        Description = "VA-9"
                    }
                }
            },
            new BusinessSectorData()
            {
                BusinessSector = BusinessSector.GasStation,
                Remarks = null,
                Legislations = new List<BusinessSectorLegislations>()
                {
                    new BusinessSectorLegislations()
                    {
                        Id = 1,
                        Description = "VA-40",
                    },
                    new BusinessSectorLegislations()
                    {
                        Id = 2,
                        Description = "VA-9"
                    }
                }
            },
        };

        #endregion Supported Business Sector

        #region Configuration Validation

        /// <summary>
        /// Reads client.FiscalModulImplementationConfiguration directly, so client must be non-null
        /// on entry. The terminal checks run only when both the configuration and its terminal
        /// parameter exist, while the software, company identification and VAT checks always run.
        /// For example, a missing configuration plus an empty VAT number gives two errors.
        /// </summary>
        protected override List<ValidationError> ValidateClientImplementation(FiscalClient client, bool isNewClient)
        {
            // Every check adds to this list, so the caller sees all problems at once; an empty
            // list means the configuration passed.
            var result = new List<ValidationError>();

            // The "as" cast yields null both when no configuration is set and when it is of
            // another type, so the next check reports both cases with one message.
            var configuration = client.FiscalModulImplementationConfiguration as ClientConfigurationLithuania;

            // This chain stops at the first level that is missing, because the terminal field
            // checks below would dereference a null parameter.
            if (configuration == null)
            {
                result.Add(new ValidationError(ErrorLevel.Error, "No country specific client configuration found."));
            }
            else if (configuration.LithuaniaTerminalParameter == null)
            {
                result.Add(new ValidationError(ErrorLevel.Error, "No service company configuration found."));
            }
            else
            {
                // Nullable numeric fields are checked only for HasValue, so 0 or a negative id
                // passes.
                if (!configuration.LithuaniaTerminalParameter.AddressId.HasValue)
                {
                    result.Add(new ValidationError(ErrorLevel.Error, "No service company ieka AddressId found.", "Terminal - Service Company Parameters"));
                }

                // String fields use IsNullOrEmpty, so a value of only spaces passes.
                if (string.IsNullOrEmpty(configuration.LithuaniaTerminalParameter.CashRegisterSeriesNo))
                {
                    result.Add(new ValidationError(ErrorLevel.Error, "No service company cash register series number found.", "Terminal - Service Company Parameters"));
                }

                if (!configuration.LithuaniaTerminalParameter.CashRegisterModelNo.HasValue)
                {
                    result.Add(new ValidationError(ErrorLevel.Error, "No service company cash register model number found.", "Terminal - Service Company Parameters"));
                }

                if (!configuration.LithuaniaTerminalParameter.CertifiedEmployeeId.HasValue)
                {
                    result.Add(new ValidationError(ErrorLevel.Error, "No service company ieka CertifiedEmployeeId found.", "Terminal - Service Company Parameters"));
                }

                if (string.IsNullOrEmpty(configuration.LithuaniaTerminalParameter.SecurityModuleIdentificationNo))
                {
                    result.Add(new ValidationError(ErrorLevel.Error, "No service company ieka SecurityModuleIdentificationNo found.", "Terminal - Service Company Parameters"));
                }

                if (!configuration.LithuaniaTerminalParameter.SecurityModuleHardwareVersionId.HasValue)
                {
                    result.Add(new ValidationError(ErrorLevel.Error, "No service company ieka SecurityModuleHardwareVersionId found.", "Terminal - Service Company Parameters"));
                }

                if (!configuration.LithuaniaTerminalParameter.SecurityModuleSoftwareVersionId.HasValue)
                {
                    result.Add(new ValidationError(ErrorLevel.Error, "No service company ieka SecurityModuleSoftwareVersionId found.", "Terminal - Service Company Parameters"));
                }

                if (!configuration.LithuaniaTerminalParameter.CashRegisterHardwareVersionId.HasValue)
                {
                    result.Add(new ValidationError(ErrorLevel.Error, "No service company ieka CashRegisterHardwareVersionId found.", "Terminal - Service Company Parameters"));
                }

                if (!configuration.LithuaniaTerminalParameter.CashRegisterSoftwareVersionId.HasValue)
                {
                    result.Add(new ValidationError(ErrorLevel.Error, "No service company ieka CashRegisterSoftwareVersionId found.", "Terminal - Service Company Parameters"));
                }

                if (string.IsNullOrEmpty(configuration.LithuaniaTerminalParameter.WorkingNameOfCashregister))
                {
                    result.Add(new ValidationError(ErrorLevel.Error, "No service company working name of cashregister not found.", "Terminal - Service Company Parameters"));
                }

                // The address name is checked as required here, even though the property does not
                // carry the required attribute.
                if (string.IsNullOrEmpty(configuration.LithuaniaTerminalParameter.CashRegisterAddressName))
                {
                    result.Add(new ValidationError(ErrorLevel.Error, "No service company address name found.", "Terminal - Service Company Parameters"));
                }
            }

            // The null-conditional chain turns a missing CashRegister or Software into null, which
            // IsNullOrEmpty reports as unset instead of throwing.
            if (string.IsNullOrEmpty(client?.CashRegister?.Software?.SoftwareCompany))
            {
                result.Add(new ValidationError(ErrorLevel.Error, "Cash register software company must be set.", "Config"));
            }

            if (string.IsNullOrEmpty(client?.CashRegister?.Software?.Brand))
            {
                result.Add(new ValidationError(ErrorLevel.Error, $"Cash register software brand must be set.", "Config"));
            }

            if (string.IsNullOrEmpty(client?.CashRegister?.Software?.Version))
            {
                result.Add(new ValidationError(ErrorLevel.Error, $"Cash register software version must be set.", "Config"));
            }

            // Fails when the collection is null or holds no entry of type
            // BusinessIdenticationNumber. An empty collection fails too, because All returns true
            // for no elements.
            if (client?.CompanyIdentification == null || (client != null && client.CompanyIdentification.All(c => c.Type != Configuration.CompanyIdentification.IdentificationType.BusinessIdenticationNumber)))
            {
                result.Add(new ValidationError(ErrorLevel.Error, $"CompanyIdentification with type BusinessIdentificationNumber must be set.", "Company"));
            }

            // Checks the client's CompanyVatNumber field, not the optional VAT entry in
            // CompanyIdentification.
            if (string.IsNullOrEmpty(client?.CompanyVatNumber))
            {
                result.Add(new ValidationError(ErrorLevel.Error, $"Company VAT number must be set.", "Company"));
            }
            else if (client?.CompanyVatNumber.ToUpper().StartsWith("LT") == false && client?.CompanyVatNumber.ToUpper().StartsWith("TEST_") == false)
            {
                result.Add(new ValidationError(ErrorLevel.Error, $"Company VAT number must begin with \"LT\".", "Company"));
            }

            // Returned even when empty; no exception is used to report a failed check.
            return result;
        }

        #endregion

        public override List<ItemTypeClassification> SupportedItemTypeClassification => new List<ItemTypeClassification>
        {
            ItemTypeClassification.AlcoholicBeverage,
            ItemTypeClassification.Petrol,
            ItemTypeClassification.AutomotiveEthanolFuel,
            ItemTypeClassification.DieselFuel,
            ItemTypeClassification.FattyAcidMethylEster,
            ItemTypeClassification.DesignatedDieselFuelForAgriculturalAndFisheryUse,
            ItemTypeClassification.NaturalGasForTransport,
            ItemTypeClassification.LiquefiedPetroleumGasForTransport,
            ItemTypeClassification.FuelForTransportNotElsewhereClassified
        };
        /// <summary>
        /// Item type classification is required, and the allowed values are the alcohol and fuel
        /// categories listed above.
        /// </summary>
        public override bool ItemTypeClassificationRequired => true;

        /// <summary>
        /// Two entries with the same caption and type that differ only in version, 2.29 and 2.30,
        /// each allowed on Windows and Linux.
        /// </summary>
        public override List<SupportedHardware> SupportedHardware => new List<SupportedHardware>
        {
            new SupportedHardware
            {
                Caption = "Lithuanian Security USB Stick",
                HardwareType = SupportedHardwareType.SecurityUsbStick,
                Platform = new List<PlatformType>
                    {
                        PlatformType.Windows,
                        PlatformType.Linux
                    },
                Version = new Version(2, 29)
            },
            new SupportedHardware
            {
                Caption = "Lithuanian Security USB Stick",
                HardwareType = SupportedHardwareType.SecurityUsbStick,
                Platform = new List<PlatformType>
                    {
                        PlatformType.Windows,
                        PlatformType.Linux
                    },
                Version = new Version(2, 30)
            }
        };
    }
}
