using NorleZo.Common;
using NorleZo.Common.Validation;
using NorleZo.Fiscalisation.Configuration;
using NorleZo.Fiscalisation.Entities;
using NorleZo.Fiscalisation.Implementation.Bulgaria;
using NorleZo.Fiscalisation.Implementation.Shared.Flink;
using NorleZo.Fiscalisation.Model;
using NorleZo.Fiscalisation.Model.Document;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using System.Linq.Expressions;
using System.Runtime.CompilerServices;

namespace NorleZo.Fiscalisation.Implementation.Poland
{
    /// <inheritdoc/>
    public class PolandFiscalProperties : FlinkFiscalProperties<PolandFiscalisationRequiredAttribute>
    {
        /// <summary>
        /// Poland.
        /// </summary>
        public override FiscalCountry FiscalCountry => FiscalCountry.Poland;

        /// <summary>
        /// 1.0.25 Add communication.
        /// 1.0.24 Fix webfiscal module version.
        /// 1.0.23 Compatibility with Chrome 138.
        /// 1.0.22 FLink on Apple Silicon.
        /// 1.0.21 Virtual FinalReceiptPath to be registered.
        /// 1.0.20 Increases the window in which the printer must respond.
        /// 1.0.19 Compatibility with Chrome 134, Edge v136.
        /// 1.0.18 Logging for FPC query.
        /// 1.0.17 Return reference rebate impossible for coupon types. Fix Fiscalguard startdate if no documentnumber for this day is found.
        /// 1.0.16 Fix communication port.
        /// 1.0.15 Support for connections over CC backbone.
        /// 1.0.14 Upload of UpdateTransactionsPack fixed.
        /// 1.0.13 Fixerror in transaction update.
        /// 1.0.12 Support for backend reconnect.
        /// 1.0.11 Support for IVA devices.
        /// 1.0.10 Certified.
        /// </summary>
        public override Version CountryModuleVersion => new Version(1, 0, 25);

        /// <summary>
        /// No certification necessary.
        /// </summary>
        public override CertificationType CertificationType => CertificationType.NotNecessary;

        /// <summary>
        /// Flink 21.2.4.
        /// </summary>
        public override string SupportedLegislation => "Ordinance of the Minister of Development, Labour and Technology of 12 September 2021 on technical requirements for cash registers Flink 21.2.4";

        /// <summary>
        /// Windows.
        /// </summary>
        public override List<PlatformType> SupportedPlatformTypes => new List<PlatformType>() { PlatformType.Windows };

        /// <summary>
        /// Fiscal printer.
        /// </summary>
        public override FiscalisationType FiscalisationType => FiscalisationType.FiscalPrinter;

        /// <summary>
        /// Vat groups are.
        /// 1, 2, 3, 4.
        /// </summary>
        public override Dictionary<int, int> TaxGroupMapping => new Dictionary<int, int>() { { 1, 1 }, { 2, 2 }, { 3, 3 }, { 4, 4 } };

        /// <summary>
        /// Closing per day.
        /// </summary>
        public override bool MustSendClosingPerDay => true;

        /// <summary>
        /// No maximum interval for closing.
        /// </summary>
        public override int MaximumHourIntervalForClosing => -1;

        /// <summary>
        /// Returns within a sale are not allowed.
        /// </summary>
        public override ReturnAndSaleBehavior ReturnAndSaleBehavior => ReturnAndSaleBehavior.NoReturnAllowed;

        /// <summary>
        /// Returns allowed for all receipt domains.
        /// </summary>
        public override ReceiptDomain ReturnDomainAllowed => ReceiptDomain.All;

        /// <summary>
        /// Multiple rebates for one sales receipt are allowed.
        /// </summary>
        public override ReturnReferenceBehavior ReturnReferenceBehavior => ReturnReferenceBehavior.Multiple;

        /// <summary>
        /// Not required.
        /// </summary>
        public override bool PrintFiscalDocumentNumber => false;

        /// <summary>
        /// List of implemented document types.
        /// </summary>
        public override List<DocumentType> FiscalDocumentTypes => new List<DocumentType>()
        {
            DocumentType.Receipt,
            DocumentType.PayIn,
            DocumentType.PayOut,
            DocumentType.OpeningBalance,
            DocumentType.Receipt,
            DocumentType.EndOfDay
        };

        /// <summary>
        /// All supported document types.
        /// </summary>
        public override List<DocumentType> SupportedDocumentTypes => new List<DocumentType>()
        {
            DocumentType.DeliveryNote,
            DocumentType.CustomerOrder,
            DocumentType.Inventory,
            DocumentType.LongTermOrder,
            DocumentType.NullReceipt,
            DocumentType.ProformaInvoice,
            DocumentType.Purchase,
            DocumentType.Receipt,
            DocumentType.PayIn,
            DocumentType.PayOut,
            DocumentType.OpeningBalance,
            DocumentType.EndOfDay,
            DocumentType.CashCheck,
            DocumentType.AuditLog
        };

        /// <summary>
        /// List of not supported document types.
        /// </summary>
        public override List<DocumentType> NotSupportedDocumentTypes => new List<DocumentType>()
        {
            DocumentType.Invoice,
            DocumentType.MiscellaneousNonFiscal,
            DocumentType.PreliminaryReceipt,
            DocumentType.PaymentReceipt,
            DocumentType.PrintingReceipt,
        };

        /// <summary>
        /// This country does not allow setting its own values (not a Mutli VAT definition scenario).
        /// </summary>
        public override ReadOnlyCollection<Vat> SupportedVatDefinitions => PolandValidation.SupportedVatDefinitions;

        /// <summary>
        /// List of all supported payment types.
        /// </summary>
        public override List<PaymentType> SupportedPaymentTypes => BulgarianValidation.SupportedPaymentsMapping.Keys.ToList();

        /// <summary>
        /// Single purpose vouchers are not supported.
        /// </summary>
        public override List<PaymentType> NotSupportedPaymentTypes => new List<PaymentType> { PaymentType.SinglePurposeVoucher };

        /// <summary>
        /// List of all supported business transaction types.
        /// </summary>
        public override List<BusinessTransactionType> SupportedBusinessTransactionTypes => new List<BusinessTransactionType>()
        {
            BusinessTransactionType.CashDifference,
            BusinessTransactionType.MoneyTransfer,
            BusinessTransactionType.PayIn,
            BusinessTransactionType.PayOut,
            BusinessTransactionType.MultiPurposeVoucher,
            BusinessTransactionType.SinglePurposeVoucher,
            BusinessTransactionType.Revenue,
            BusinessTransactionType.Deposit
        };

        /// <summary>
        /// List of all not supported business transaction types.
        /// </summary>
        public override List<BusinessTransactionType> NotSupportedBusinessTransactionTypes => new List<BusinessTransactionType>()
        {
            BusinessTransactionType.GrantGenuine,     //coupon reimbursment
            BusinessTransactionType.GrantUnreal,      //coupon distribution
            BusinessTransactionType.Tip,
            BusinessTransactionType.CompanyTip,
            BusinessTransactionType.DepositOnEmpties,
            BusinessTransactionType.Discount
        };

        /// <summary>
        /// Vat number or national serial code.
        /// </summary>
        public override Dictionary<Configuration.CompanyIdentification.IdentificationType, CompanyIdentificationInformation> CompanyIdentification => new Dictionary<Configuration.CompanyIdentification.IdentificationType, CompanyIdentificationInformation>()
        {
            { Configuration.CompanyIdentification.IdentificationType.VatNumber, new CompanyIdentificationInformation("NIP", MandatoryType.Mandatory, "") }
        };

        /// <summary>
        /// Customer display not mandatory.
        /// </summary>
        public override bool CustomerDisplayMandatory => false;

        /// <summary>
        /// The value is true, so terminal slave setups are accepted for this country.
        /// </summary>
        public override bool TerminalSlaveSupported => true;

        /// <summary>
        /// Audit log is optional.
        /// </summary>
        public override bool AuditLogMandatory => false;

        /// <summary>
        /// Recording of document reprints is not required.
        /// </summary>
        public override bool MustRecordDocumentReprint => false;

        /// <summary>
        /// Reprint for all fiscal receipts.
        /// </summary>
        public override ReceiptDomain ReprintAllowedDomain => ReceiptDomain.All;

        /// <summary>
        /// Gets the access license name for the CloudArchive that is required.
        /// </summary>
        public override string GetCloudArchiveAccessLicense => "CloudArchivePL";

        /// <summary>
        /// No special time zones required in Poland.
        /// </summary>
        public override string? RequiredTimeZone => null;

        /// <summary>
        /// Surcharges possible.
        /// </summary>
        public override bool SurchargesPossible => true;

        /// <summary>
        /// Training mode not allowed.
        /// </summary>
        public override bool TrainingModeAllowed => false;

        /// <summary>
        /// No additional taxes apply.
        /// </summary>
        public override bool AdditionalTaxesMayApply => false;

        /// <summary>
        /// Client validation for this country always returns an empty list, so no client-specific
        /// errors are ever reported here.
        /// </summary>
        protected override List<ValidationError> ValidateClientImplementation(FiscalClient client, bool isNewClient) => new List<ValidationError>();

        /// <summary>
        /// Referes to 0% VAT.
        /// </summary>
        public override Vat TaxFreeVat => PolandValidation.SupportedVatDefinitions.First(f => f.VatIdentification == 4);

        /// <summary>
        /// Both models have an empty firmware list and NoVersionCheck set, so any firmware is
        /// accepted. The escaped quotes stay part of the model identifier text, and matching
        /// against that text needs them exactly as written.
        /// </summary>
        public override List<HardwareVersionInfo> SupportedHardwareVersions => new List<HardwareVersionInfo>
        {
            new HardwareVersionInfo
            {
                // The two entries differ only in the model name. Platforms come from
                // SupportedFlinkPlatforms, not from SupportedPlatformTypes above.
                ModelIdentifier = "POSNET Thermal XL ONLINE (2\", 3\")",
                SupportedFirmwareVersions = new List<string>(),
                SupportedPlatformTypes = SupportedFlinkPlatforms,
                NoVersionCheck = true
            },
            new HardwareVersionInfo
            {
                ModelIdentifier = "POSNET Thermal XL2 ONLINE (2\", 3\")",
                SupportedFirmwareVersions = new List<string>(),
                SupportedPlatformTypes = SupportedFlinkPlatforms,
                NoVersionCheck = true
            }
        };

        /// <summary>
        /// 1 Retail and all other sectors.
        /// 2 Gastronomy.
        /// 3 Passenger transport.
        /// 4 Parking.
        /// 5 Vending machines.
        /// 6 Gas stations.
        /// Not fiscalised: equipment charging electric cars (energy = electricity exempt from accounting for KSEF).
        /// </summary>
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
        /// ECharging is listed in SupportedBusinessSectors but has no entry here; it is kept in
        /// NotFiscalisedBusinessSectors instead. When adding a sector, put it in exactly one of the
        /// two lists.
        /// </summary>
        public override List<BusinessSectorData> FiscalBusinessSectors => new List<BusinessSectorData>()
        {
            new BusinessSectorData()
            {
                // Every sector refers to the same legislation entry with Id 1. Only Parking and
                // VendingMachines carry remarks.
                BusinessSector = BusinessSector.Retail,
                Remarks = null,
                Legislations = new List<BusinessSectorLegislations>
                {
                    new BusinessSectorLegislations() { Id = 1, Description = "Rozporządzenie MF ws. kas rejestrujących, 2025" },
                }
            },
            new BusinessSectorData()
            {
                BusinessSector = BusinessSector.Hospitality,
                Remarks = null,
                Legislations = new List<BusinessSectorLegislations>
                {
                    new BusinessSectorLegislations() { Id = 1, Description = "Rozporządzenie MF ws. kas rejestrujących, 2025" },
                }
            },
            new BusinessSectorData()
            {
                BusinessSector = BusinessSector.PersonTransport,
                Remarks = null,
                Legislations = new List<BusinessSectorLegislations>
                {
                    new BusinessSectorLegislations() { Id = 1, Description = "Rozporządzenie MF ws. kas rejestrujących, 2025" },
                }
            },
            new BusinessSectorData()
            {
                BusinessSector = BusinessSector.Parking,
                Remarks = "Certain parking transactions may be exempt under specific rules.",
                Legislations = new List<BusinessSectorLegislations>
                {
                    new BusinessSectorLegislations() { Id = 1, Description = "Rozporządzenie MF ws. kas rejestrujących, 2025" },
                }
            },
            new BusinessSectorData()
            {
                BusinessSector = BusinessSector.VendingMachines,
                Remarks = "Certain vending-machine transactions may be exempt under specific rules.",
                Legislations = new List<BusinessSectorLegislations>
                {
                    new BusinessSectorLegislations() { Id = 1, Description = "Rozporządzenie MF ws. kas rejestrujących, 2025" },
                },
            },
            new BusinessSectorData()
            {
                BusinessSector = BusinessSector.GasStation,
                Remarks = null,
                Legislations = new List<BusinessSectorLegislations>
                {
                    new BusinessSectorLegislations() { Id = 1, Description = "Rozporządzenie MF ws. kas rejestrujących, 2025" },
                },
            },
        };

        /// <summary>
        /// Not fiscalised: equipment charging electric cars (energy = electricity exempt from accounting for KSEF).
        /// </summary>
        public override List<BusinessSectorData> NotFiscalisedBusinessSectors =>
        [
            new BusinessSectorData()
            {
                // The sector is supported, but documents in it are treated as outside
                // fiscalisation.
                BusinessSector = BusinessSector.ECharging,
                Remarks = "EV charging is outside fiscalisation where it is treated as an exempt electricity supply.",
                Legislations = new List<BusinessSectorLegislations>
                {
                    new BusinessSectorLegislations() { Id = 1, Description = "Rozporządzenie MF ws. kas rejestrujących, 2025" },
                }
            },
        ];
    }
}
