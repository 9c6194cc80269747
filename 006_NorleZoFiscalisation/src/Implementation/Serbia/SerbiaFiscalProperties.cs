/*
 * Describes what the Serbia fiscal module supports and validates a Serbian client's configuration,
 * building on FiscalCountryPropertiesBase with SerbiaFiscalisationRequiredAttribute as its
 * required-field marker. Most members return fixed capability answers. The payment-type and VAT
 * members read SerbiaValidation, so changing its tables changes what is reported here. The list
 * properties build a new list on each read, so a caller that edits a returned list does not affect
 * later reads. ValidateClientImplementation checks the Pac entity parameter declared in
 * EntityParameters against the V-SDC or E-SDC choice in ClientConfigurationSerbia.
 */
using NorleZo.Common;
using NorleZo.Common.Validation;
using NorleZo.Fiscalisation.Configuration;
using NorleZo.Fiscalisation.Model;
using NorleZo.Fiscalisation.Model.Document;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using static NorleZo.Fiscalisation.Configuration.CompanyIdentification;

namespace NorleZo.Fiscalisation.Implementation.Serbia
{
    public class SerbiaFiscalProperties : FiscalCountryPropertiesBase<SerbiaFiscalisationRequiredAttribute>
    {
        public const string CERTIFICATE_NAME = "PosSupplierSerbia";
        /// <summary>
        /// Used both by the EntityParameters declaration and by the lookup in
        /// ValidateClientImplementation, so both refer to the same parameter name.
        /// </summary>
        public const string PAC_PARAMETER_NAME = "Pac";

        public override FiscalCountry FiscalCountry => FiscalCountry.Serbia;
        public override Version CountryModuleVersion => new Version(1, 0, 3);
        public override CertificationType CertificationType => CertificationType.Mandatory;
        public override string SupportedLegislation => "Fiscalisation Act (ZAKON O FISKALIZACIJI) E-SDC 1.2";
        public override List<PlatformType> SupportedPlatformTypes => new List<PlatformType> { PlatformType.Linux, PlatformType.Windows, PlatformType.Ios, PlatformType.Android };
        public override FiscalisationType FiscalisationType => FiscalisationType.Online;
        public override Boolean FiscalLineInterface => false;

        /// <summary>
        /// Each of these four fiscal types also appears in SupportedDocumentTypes; nothing here
        /// enforces that, so an edit to one list has to be mirrored in the other.
        /// </summary>
        public override List<DocumentType> FiscalDocumentTypes => new List<DocumentType>
        {
            DocumentType.Receipt,
            DocumentType.ProformaInvoice,
            DocumentType.Invoice,
            DocumentType.CustomerOrder
        };

        public override List<DocumentType> SupportedDocumentTypes => new List<DocumentType>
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
            DocumentType.NullReceipt,
            DocumentType.AuditLog
        };

        /// <summary>
        /// None of these three types appears in SupportedDocumentTypes.
        /// </summary>
        public override List<DocumentType> NotSupportedDocumentTypes => new List<DocumentType>
        {
            DocumentType.MiscellaneousNonFiscal,
            DocumentType.PrintingReceipt,
            DocumentType.PaymentReceipt
        };

        /// <summary>
        /// Supported payment types are every key of SerbiaValidation.PaymentTypeDictionary plus
        /// None, which has no entry there; a type whose code is 0 still counts as supported.
        /// </summary>
        public override List<PaymentType> SupportedPaymentTypes => SerbiaValidation.PaymentTypeDictionary.Keys.Append(PaymentType.None).ToList();
        /// <summary>
        /// The complement of SupportedPaymentTypes over all PaymentType values, so together the two
        /// lists cover the enum without overlap. Adding a dictionary key moves that type from this
        /// list to the supported one.
        /// </summary>
        public override List<PaymentType> NotSupportedPaymentTypes => EnumExtension.GetEnumValues<PaymentType>().Except(SerbiaValidation.PaymentTypeDictionary.Keys.Append(PaymentType.None)).ToList();
        /// <summary>
        /// Empty list, so no payment type is marked here as rejecting overpayment.
        /// </summary>
        public override List<PaymentType> OverpaymentNotAllowed => new List<PaymentType>();

        public override List<BusinessTransactionType> SupportedBusinessTransactionTypes => new List<BusinessTransactionType>
        {
            BusinessTransactionType.PayIn,
            BusinessTransactionType.PayOut,
            BusinessTransactionType.CashDifference,
            BusinessTransactionType.Revenue,
            BusinessTransactionType.Tip,
            BusinessTransactionType.CompanyTip,
            BusinessTransactionType.Deposit,
            BusinessTransactionType.DepositOnEmpties,
            BusinessTransactionType.MoneyTransfer
        };

        public override List<BusinessTransactionType> NotSupportedBusinessTransactionTypes => new List<BusinessTransactionType>
        {
            BusinessTransactionType.GrantGenuine,
            BusinessTransactionType.GrantUnreal,
            BusinessTransactionType.SinglePurposeVoucher,
            BusinessTransactionType.MultiPurposeVoucher,
            BusinessTransactionType.Discount
        };

        /// <summary>
        /// Returns the single read-only collection from SerbiaValidation instead of building a
        /// copy.
        /// </summary>
        public override ReadOnlyCollection<Vat> SupportedVatDefinitions => SerbiaValidation.SupportedVatDefinitions;
        /// <summary>
        /// No company identification types are defined; a new empty dictionary is returned on each
        /// read.
        /// </summary>
        public override Dictionary<CompanyIdentification.IdentificationType, CompanyIdentificationInformation> CompanyIdentification => new Dictionary<CompanyIdentification.IdentificationType, CompanyIdentificationInformation>();

        public override bool FiscalModuleCalculatesTaxRates => true;
        public override bool CustomerDisplayMandatory => false;
        public override bool TerminalSlaveSupported => true;
        public override bool AuditLogMandatory => false;
        public override bool MustRecordDocumentReprint => true;
        public override ReceiptDomain ReprintAllowedDomain => ReceiptDomain.All;
        public override bool MustSendClosingPerDay => false;
        public override int MaximumHourIntervalForClosing => -1;
        public override ReturnAndSaleBehavior ReturnAndSaleBehavior => ReturnAndSaleBehavior.MultiReceipt;
        public override ReceiptDomain ReturnDomainAllowed => ReceiptDomain.All;
        public override ReturnReferenceBehavior ReturnReferenceBehavior => ReturnReferenceBehavior.Single;
        public override bool PrintFiscalDocumentNumber => true;
        public override string GetCloudArchiveAccessLicense => "CloudArchiveRS";
        /// <summary>
        /// Picks the VAT entry with identification 5, which is the 0% rate in SerbiaValidation;
        /// First throws InvalidOperationException if that entry is removed.
        /// </summary>
        public override Vat TaxFreeVat => SerbiaValidation.SupportedVatDefinitions.First(f => f.VatIdentification == 5);
        public override string? RequiredTimeZone => null;
        public override bool SurchargesPossible => true;
        public override bool TrainingModeAllowed => true;
        public override bool AdditionalTaxesMayApply => false;
        /// <summary>
        /// Declares Pac as a required, client-encrypted parameter on the DISTRIBUTOR entity;
        /// ValidateClientImplementation looks it up under the same name.
        /// </summary>
        public override List<EntityParameterInfo> EntityParameters => new List<EntityParameterInfo>
        {
            new EntityParameterInfo
            {
                Caption = PAC_PARAMETER_NAME,
                Description = "Pac value for online (V-SDC) connection to tax authorities in serbia.",
                Name = PAC_PARAMETER_NAME,
                ClientEncrypted = true,
                EntityType = "DISTRIBUTOR",
                Required = true
            }
        };
        /// <summary>
        /// Collects configuration problems as errors instead of throwing. It throws only when the
        /// module configuration is not a ClientConfigurationSerbia, because no Serbian setting can
        /// be read then.
        /// </summary>
        protected override List<ValidationError> ValidateClientImplementation(FiscalClient client, bool isNewClient)
        {
            List<ValidationError> validationErrors = new List<ValidationError>();
            // The as cast yields null both for a missing configuration and for another country's
            // type, and both cases reach the throw below.
            var fiscalModuleConfiguration = client.FiscalModulImplementationConfiguration as ClientConfigurationSerbia;
            if (fiscalModuleConfiguration == null)
            {
                throw new InvalidOperationException("Configuration is not serbian configuration.");
            }

            // Pac is needed only while V-SDC is in use: DoNotUseVSdc false with a null or empty
            // Pac adds an error.
            if (!fiscalModuleConfiguration.DoNotUseVSdc && String.IsNullOrEmpty(client.GetParameter(PAC_PARAMETER_NAME)))
            {
                validationErrors.Add(new ValidationError(ErrorLevel.Error, "Parameter 'Pac' not set.", ""));
            }

            // With V-SDC turned off, VdcUrl must hold the E-SDC address. For example, DoNotUseVSdc
            // true with an empty VdcUrl gives one error, while DoNotUseVSdc false with empty Pac
            // and empty VdcUrl also gives exactly one, from the Pac check.
            if (String.IsNullOrEmpty(fiscalModuleConfiguration.VdcUrl) && fiscalModuleConfiguration.DoNotUseVSdc)
            {
                validationErrors.Add(new ValidationError(ErrorLevel.Error, "If you don't want to use V-SDC you must configure url for E-SDC service.", ""));
            }

            // An empty list means the configuration passed both checks.
            return validationErrors;
        }

        /// <summary>
        /// The same seven sectors as FiscalBusinessSectors, which adds remarks and legislation for
        /// each one.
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
        /// Every sector cites the same legislation entry with Id 1; Remarks is null where no
        /// sector-specific exception is given.
        /// </summary>
        public override List<BusinessSectorData> FiscalBusinessSectors => new List<BusinessSectorData>
        {
            new BusinessSectorData
            {
                BusinessSector = BusinessSector.Retail,
                Remarks = "Market-stall, green-market seller and similar-facility sales benefit from a time-limited postponement of the mandatory electronic fiscal device obligation until 1 January 2027.",
                Legislations = new List<BusinessSectorLegislations>
                {
                    new BusinessSectorLegislations
                    {
                        Id = 1,
                        Description = "Закон о фискализацији, 153/2020, 96/2021, 138/2022",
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
                        Description = "Закон о фискализацији, 153/2020, 96/2021, 138/2022",
                    }
                }
            },
            new BusinessSectorData
            {
                BusinessSector = BusinessSector.PersonTransport,
                Remarks = "Passenger air transport is not covered by Serbian fiscalisation.",
                Legislations = new List<BusinessSectorLegislations>
                {
                    new BusinessSectorLegislations
                    {
                        Id = 1,
                        Description = "Закон о фискализацији, 153/2020, 96/2021, 138/2022",
                    }
                }
            },
            new BusinessSectorData
            {
                BusinessSector = BusinessSector.ECharging,
                Remarks = null,
                Legislations = new List<BusinessSectorLegislations>
                {
                    new BusinessSectorLegislations
                    {
                        Id = 1,
                        Description = "Закон о фискализацији, 153/2020, 96/2021, 138/2022",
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
                        Description = "Закон о фискализацији, 153/2020, 96/2021, 138/2022",
                    }
                }
            },
            new BusinessSectorData
            {
                BusinessSector = BusinessSector.VendingMachines,
                Remarks = null,
                Legislations = new List<BusinessSectorLegislations>
                {
                    new BusinessSectorLegislations
                    {
                        Id = 1,
                        Description = "Закон о фискализацији, 153/2020, 96/2021, 138/2022",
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
                        Description = "Закон о фискализацији, 153/2020, 96/2021, 138/2022",
                    }
                }
            }
        };
    }
}
