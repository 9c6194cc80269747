/*
 * Supplies the fixed Bulgarian settings that the shared fiscal-printer base class reads. These
 * cover identity values, the allowed document, payment and business-transaction types, tax-group
 * and VAT data, company-identification fields, device models and business sectors. Most collection
 * overrides are expression-bodied with new initialisers, so each read builds a fresh instance that
 * callers may change without affecting later reads. Payment types and VAT definitions are not
 * listed here but taken from BulgarianValidation, so the two classes must be kept in step.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using NorleZo.Common.Validation;
using NorleZo.Fiscalisation.Configuration;
using NorleZo.Fiscalisation.Entities;
using NorleZo.Fiscalisation.Implementation.Romania;
using NorleZo.Fiscalisation.Implementation.Shared.Flink;
using NorleZo.Fiscalisation.Model;
using NorleZo.Fiscalisation.Model.Document;
using IdentificationType = NorleZo.Fiscalisation.Configuration.CompanyIdentification.IdentificationType;

namespace NorleZo.Fiscalisation.Implementation.Bulgaria;

/// <summary>
/// Closing the base class over BulgarianFiscalisationRequiredAttribute gives this country its own
/// attribute type, distinct from the Romania one referenced in the hardware list below.
/// </summary>
public class BulgarianFiscalProperties : FlinkFiscalProperties<BulgarianFiscalisationRequiredAttribute>
{
   public override FiscalCountry FiscalCountry => FiscalCountry.Bulgaria;

   public override CertificationType CertificationType => CertificationType.MiniPos;

   public override FiscalisationType FiscalisationType => FiscalisationType.FiscalPrinter;

   /// <summary>
   /// A new Version is built on every read, so reference comparison of two reads is always false;
   /// compare with Equals or the version operators.
   /// </summary>
   public override System.Version CountryModuleVersion => new System.Version(1, 0, 25);

   public override string SupportedLegislation => "Value Added Tax Act 21.2.4";

   /// <summary>
   /// Windows is the only platform type listed for the country itself; the hardware entries below
   /// take their platform lists from elsewhere.
   /// </summary>
   public override List<PlatformType> SupportedPlatformTypes => new List<PlatformType> { PlatformType.Windows };

   /// <summary>
   /// Maps each tax-group number one-to-one onto another within 1 to 4: key 3 gives 1 and key 2
   /// gives 4. A key outside 1 to 4 is absent, so the indexer throws KeyNotFoundException for it,
   /// while TryGetValue returns false.
   /// </summary>
   public override Dictionary<int, int> TaxGroupMapping => new Dictionary<int, int>
   {
      { 3, 1 },
      { 1, 2 },
      { 4, 3 },
      { 2, 4 }
   };

   /// <summary>
   /// Every type listed here also appears in SupportedDocumentTypes, so a type added here belongs
   /// in that list too.
   /// </summary>
   public override List<DocumentType> FiscalDocumentTypes => new List<DocumentType>
   {
      DocumentType.Receipt,
      DocumentType.PayIn,
      DocumentType.PayOut,
      DocumentType.OpeningBalance,
      DocumentType.EndOfDay
   };

   public override List<DocumentType> SupportedDocumentTypes => new List<DocumentType>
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
      DocumentType.PrintingReceipt,
      DocumentType.PaymentReceipt,
      DocumentType.AuditLog
   };

   /// <summary>
   /// None of these three types appears in SupportedDocumentTypes; keep the two lists disjoint when
   /// editing either.
   /// </summary>
   public override List<DocumentType> NotSupportedDocumentTypes => new List<DocumentType>
   {
      DocumentType.Invoice,
      DocumentType.MiscellaneousNonFiscal,
      DocumentType.PreliminaryReceipt,
   };

   /// <summary>
   /// A payment type becomes supported only by adding it to
   /// BulgarianValidation.SupportedPaymentsMapping. ToList copies the keys into a new list on each
   /// read, in the dictionary's enumeration order.
   /// </summary>
   public override List<PaymentType> SupportedPaymentTypes => BulgarianValidation.SupportedPaymentsMapping.Keys.ToList();

   public override List<PaymentType> NotSupportedPaymentTypes => new List<PaymentType>
   {
      PaymentType.SinglePurposeVoucher
   };

   /// <summary>
   /// Disjoint from NotSupportedBusinessTransactionTypes below; a type moved to the other list must
   /// be removed from this one.
   /// </summary>
   public override List<BusinessTransactionType> SupportedBusinessTransactionTypes => new List<BusinessTransactionType>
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

   public override List<BusinessTransactionType> NotSupportedBusinessTransactionTypes => new List<BusinessTransactionType>
   {
      BusinessTransactionType.GrantGenuine,
      BusinessTransactionType.GrantUnreal,
      BusinessTransactionType.Tip,
      BusinessTransactionType.CompanyTip,
      BusinessTransactionType.DepositOnEmpties,
      BusinessTransactionType.Discount
   };

   /// <summary>
   /// Only the tax number is mandatory; the VAT number and the statistical classification entry are
   /// optional.
   /// </summary>
   public override Dictionary<IdentificationType, CompanyIdentificationInformation> CompanyIdentification => new Dictionary<IdentificationType, CompanyIdentificationInformation>
   {
      { IdentificationType.VatNumber, new CompanyIdentificationInformation("DDS / ДДС", MandatoryType.Optional, "") },

      { IdentificationType.TaxNumber, new CompanyIdentificationInformation("TIN / ЕИК", MandatoryType.Mandatory, "") },
      { IdentificationType.StatisticalClassification, new CompanyIdentificationInformation("KID", MandatoryType.Optional, "") }
   };

   /// <summary>
   /// Returned straight from BulgarianValidation rather than built here. As a ReadOnlyCollection it
   /// cannot be changed through this property, and TaxFreeVat searches it.
   /// </summary>
   public override ReadOnlyCollection<Vat> SupportedVatDefinitions => BulgarianValidation.SupportedVatDefinitions;

   public override bool CustomerDisplayMandatory => false;

   public override bool TerminalSlaveSupported => true;

   public override bool AuditLogMandatory => false;

   public override bool MustRecordDocumentReprint => false;

   public override ReceiptDomain ReprintAllowedDomain => ReceiptDomain.All;

   public override bool MustSendClosingPerDay => true;

   public override int MaximumHourIntervalForClosing => -1;

   public override ReturnAndSaleBehavior ReturnAndSaleBehavior => ReturnAndSaleBehavior.MultiReceipt;

   public override ReceiptDomain ReturnDomainAllowed => ReceiptDomain.All;

   public override ReturnReferenceBehavior ReturnReferenceBehavior => ReturnReferenceBehavior.Single;

   public override bool PrintFiscalDocumentNumber => false;

   public override string GetCloudArchiveAccessLicense => "CloudArchiveBG";

   public override string RequiredTimeZone => null;

   public override bool SurchargesPossible => true;

   public override bool TrainingModeAllowed => false;

   public override bool AdditionalTaxesMayApply => false;

   /// <summary>
   /// Adds no Bulgaria-specific client checks: whatever isNewClient is, a fresh empty list comes
   /// back, so only validation outside this override can report errors for a client.
   /// </summary>
   protected override List<ValidationError> ValidateClientImplementation(FiscalClient client, bool isNewClient)
   {
      return new List<ValidationError>();
   }

   /// <summary>
   /// Picks the first definition whose VatIdentification equals 3. If SupportedVatDefinitions holds
   /// none, First throws InvalidOperationException on every read, so that entry must stay in
   /// BulgarianValidation.
   /// </summary>
   public override Vat TaxFreeVat => SupportedVatDefinitions.First(f => f.VatIdentification == 3);

   /// <summary>
   /// Nine printer models, identical except for ModelIdentifier. Each has an empty firmware list
   /// with NoVersionCheck set, and takes its platforms from SupportedFlinkPlatforms, read through
   /// the base class closed over RomaniaFiscalisationRequiredAttribute rather than from
   /// SupportedPlatformTypes above.
   /// </summary>
   public override List<HardwareVersionInfo> SupportedHardwareVersions => new List<HardwareVersionInfo>
   {
      new HardwareVersionInfo
      {
         ModelIdentifier = "DATECS FMP-10",
         SupportedFirmwareVersions = new List<string>(),
         SupportedPlatformTypes = FlinkFiscalProperties<RomaniaFiscalisationRequiredAttribute>.SupportedFlinkPlatforms,
         NoVersionCheck = true
      },
      new HardwareVersionInfo
      {
         ModelIdentifier = "DATECS FP-280",
         SupportedFirmwareVersions = new List<string>(),
         SupportedPlatformTypes = FlinkFiscalProperties<RomaniaFiscalisationRequiredAttribute>.SupportedFlinkPlatforms,
         NoVersionCheck = true
      },
      new HardwareVersionInfo
      {
         ModelIdentifier = "DATECS DK1-31F",
         SupportedFirmwareVersions = new List<string>(),
         SupportedPlatformTypes = FlinkFiscalProperties<RomaniaFiscalisationRequiredAttribute>.SupportedFlinkPlatforms,
         NoVersionCheck = true
      },
      new HardwareVersionInfo
      {
         ModelIdentifier = "DATECS FP-60",
         SupportedFirmwareVersions = new List<string>(),
         SupportedPlatformTypes = FlinkFiscalProperties<RomaniaFiscalisationRequiredAttribute>.SupportedFlinkPlatforms,
         NoVersionCheck = true
      },
      new HardwareVersionInfo
      {
         ModelIdentifier = "DATECS FP-600",
         SupportedFirmwareVersions = new List<string>(),
         SupportedPlatformTypes = FlinkFiscalProperties<RomaniaFiscalisationRequiredAttribute>.SupportedFlinkPlatforms,
         NoVersionCheck = true
      },
      new HardwareVersionInfo
      {
         ModelIdentifier = "DATECS FP-700",
         SupportedFirmwareVersions = new List<string>(),
         SupportedPlatformTypes = FlinkFiscalProperties<RomaniaFiscalisationRequiredAttribute>.SupportedFlinkPlatforms,
         NoVersionCheck = true
      },
      new HardwareVersionInfo
      {
         ModelIdentifier = "DATECS FP-2000",
         SupportedFirmwareVersions = new List<string>(),
         SupportedPlatformTypes = FlinkFiscalProperties<RomaniaFiscalisationRequiredAttribute>.SupportedFlinkPlatforms,
         NoVersionCheck = true
      },
      new HardwareVersionInfo
      {
         ModelIdentifier = "DATECS DK1-21F",
         SupportedFirmwareVersions = new List<string>(),
         SupportedPlatformTypes = FlinkFiscalProperties<RomaniaFiscalisationRequiredAttribute>.SupportedFlinkPlatforms,
         NoVersionCheck = true
      },
      new HardwareVersionInfo
      {
         ModelIdentifier = "DATECS DP-150",
         SupportedFirmwareVersions = new List<string>(),
         SupportedPlatformTypes = FlinkFiscalProperties<RomaniaFiscalisationRequiredAttribute>.SupportedFlinkPlatforms,
         NoVersionCheck = true
      }
   };

   /// <summary>
   /// Only these two sectors are declared supported, while FiscalBusinessSectors below describes
   /// seven, including both of these.
   /// </summary>
   public override List<BusinessSector> SupportedBusinessSectors => new List<BusinessSector>
   {
      BusinessSector.Retail,
      BusinessSector.Hospitality
   };

   /// <summary>
   /// Each of the seven entries carries one legislation record with Id 1 and the same description
   /// string. Only the PersonTransport entry sets Remarks; the others leave it null.
   /// </summary>
   public override List<BusinessSectorData> FiscalBusinessSectors => new List<BusinessSectorData>
   {
      new BusinessSectorData
      {
         BusinessSector = BusinessSector.Retail,
         Remarks = null,
         Legislations = new List<BusinessSectorLegislations> { new BusinessSectorLegislations { Id = 1, Description = "Наредба Н-18" } }
      },
      new BusinessSectorData
      {
         BusinessSector = BusinessSector.Hospitality,
         Remarks = null,
         Legislations = new List<BusinessSectorLegislations>
         {
            new BusinessSectorLegislations { Id = 1, Description = "Наредба Н-18" }
         }
      },
      new BusinessSectorData
      {
         BusinessSector = BusinessSector.PersonTransport,
         Remarks = "Rules may vary by passenger-transport type, ticketing route and applicable sector-specific documentation rules.",
         Legislations = new List<BusinessSectorLegislations>
         {
            new BusinessSectorLegislations { Id = 1, Description = "Наредба Н-18" }
         }
      },
      new BusinessSectorData
      {
         BusinessSector = BusinessSector.ECharging,
         Remarks = null,
         Legislations = new List<BusinessSectorLegislations>
         {
            new BusinessSectorLegislations { Id = 1, Description = "Наредба Н-18" }
         }
      },
      new BusinessSectorData
      {
         BusinessSector = BusinessSector.Parking,
         Remarks = null,
         Legislations = new List<BusinessSectorLegislations>
         {
            new BusinessSectorLegislations { Id = 1, Description = "Наредба Н-18" }
         }
      },
      new BusinessSectorData
      {
         BusinessSector = BusinessSector.VendingMachines,
         Remarks = null,
         Legislations = new List<BusinessSectorLegislations>
         {
            new BusinessSectorLegislations { Id = 1, Description = "Наредба Н-18" }
         }
      },
      new BusinessSectorData
      {
         BusinessSector = BusinessSector.GasStation,
         Remarks = null,
         Legislations = new List<BusinessSectorLegislations>
         {
            new BusinessSectorLegislations { Id = 1, Description = "Наредба Н-18" }
         }
      }
   };
}
