/*
 * Describes what the fiscal framework may do for Hungary as a fixed set of capability values,
 * given through overrides on the shared country-properties base class. Most list and dictionary
 * properties are expression-bodied, so each read builds a new collection, and a caller that edits
 * a returned list changes nothing for the next caller. VAT rates come from HungarianValidation,
 * and the tax-free rate is picked out of that same shared set. The only logic is client
 * validation, which throws for null and non-Hungarian clients and otherwise reports no errors.
 * Hardware and business-sector tables close the file.
 */
using NorleZo.Common.Validation;
using NorleZo.Fiscalisation.Configuration;
using NorleZo.Fiscalisation.Entities;
using NorleZo.Fiscalisation.Implementation;
using NorleZo.Fiscalisation.Model;
using NorleZo.Fiscalisation.Model.Document;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Linq.Expressions;
using static NorleZo.Common.Validation.ValidationError;

namespace NorleZo.Fiscalisation.Implementation.Hungary
{
    /// <summary>
    /// Hungary's country properties; the base class is bound to
    /// HungarianFiscalisationRequiredAttribute through its generic argument.
    /// </summary>
    public class HungarianFiscalProperties : FiscalCountryPropertiesBase<HungarianFiscalisationRequiredAttribute>
    {
        /// <summary>
        /// Public name of the configuration parameter for the web service address; this class
        /// declares the name only and holds no value for it.
        /// </summary>
        public const string WEB_SERVICE_URL_PARAMETER_NAME = "WebServiceUrl";

        /// <summary>
        /// Same country that ValidateClientImplementation compares against, so a client passes only
        /// if its FiscalCountry equals this value.
        /// </summary>
        public override FiscalCountry FiscalCountry => FiscalCountry.Hungary;
        public override CertificationType CertificationType => CertificationType.MiniPos;
        public override bool FiscalLineInterface => false;
        /// <summary>
        /// Full name of the governing decree as a plain display string; nothing in this class
        /// parses it.
        /// </summary>
        public override string SupportedLegislation => "48/2013. (XI. 15.) NGM decree on the technical requirements for cash registers, the sale, use and maintenance of cash registers for issuing receipts and the provision of data recorded by the cash register to the tax authorities v0004";
        /// <summary>
        /// Windows and Linux; a new list is created on every read.
        /// </summary>
        public override List<PlatformType> SupportedPlatformTypes => new List<PlatformType>()
        {
            PlatformType.Windows,
            PlatformType.Linux
        };
        public override FiscalisationType FiscalisationType => FiscalisationType.FiscalPrinter;
        /// <summary>
        /// A new Version object is created per read, so compare it by value and not by reference.
        /// </summary>
        public override Version CountryModuleVersion => new Version(1, 0, 9);
        /// <summary>
        /// Six fiscal document types, each also in SupportedDocumentTypes, which adds non-fiscal
        /// types such as PreliminaryReceipt, CashCheck and AuditLog.
        /// </summary>
        public override List<DocumentType> FiscalDocumentTypes => new List<DocumentType>()
        {
            DocumentType.Receipt,
            DocumentType.Invoice,
            DocumentType.PayOut,
            DocumentType.PayIn,
            DocumentType.OpeningBalance,
            DocumentType.EndOfDay
        };
        /// <summary>
        /// Twelve document types are accepted here against seven rejected in
        /// NotSupportedDocumentTypes below, and no type appears in both lists.
        /// </summary>
        public override List<DocumentType> SupportedDocumentTypes => new List<DocumentType>()
        {
            DocumentType.Receipt,
            DocumentType.Invoice,
            DocumentType.PayIn,
            DocumentType.PayOut,
            DocumentType.PreliminaryReceipt,
            DocumentType.OpeningBalance,
            DocumentType.CashCheck,
            DocumentType.EndOfDay,
            DocumentType.LongTermOrder,
            DocumentType.NullReceipt,
            DocumentType.PrintingReceipt,
            DocumentType.AuditLog
        };
        public override List<DocumentType> NotSupportedDocumentTypes => new List<DocumentType>()
        {
            DocumentType.DeliveryNote,
            DocumentType.ProformaInvoice,
            DocumentType.CustomerOrder,
            DocumentType.Inventory,
            DocumentType.MiscellaneousNonFiscal,
            DocumentType.Purchase,
            DocumentType.PaymentReceipt
        };
        /// <summary>
        /// Derived rather than listed: GetValues returns every PaymentType value and the filter
        /// drops Crypto and SinglePurposeVoucher, so any value added to the enum becomes supported
        /// with no edit here. For example, an enum with ten values yields eight. The cast to
        /// PaymentType[] works because GetValues returns an array of the enum's own type.
        /// </summary>
        public override List<PaymentType> SupportedPaymentTypes => ((PaymentType[])Enum.GetValues(typeof(PaymentType))).Where(w => w != PaymentType.Crypto && w != PaymentType.SinglePurposeVoucher).ToList();
        /// <summary>
        /// Mirrors the two values filtered out of SupportedPaymentTypes above; changing one without
        /// the other leaves a payment type in both lists or in neither.
        /// </summary>
        public override List<PaymentType> NotSupportedPaymentTypes => new List<PaymentType>()
        {
            PaymentType.Crypto,
            PaymentType.SinglePurposeVoucher
        };
        /// <summary>
        /// Empty: no payment type is named as barred from overpayment.
        /// </summary>
        public override List<PaymentType> OverpaymentNotAllowed => new List<PaymentType>()
        {
        };
        /// <summary>
        /// Eleven transaction types accepted overall; DocumentTypeBusinessTransactionTypeSupport
        /// narrows which of them each document type may carry.
        /// </summary>
        public override List<BusinessTransactionType> SupportedBusinessTransactionTypes => new List<BusinessTransactionType>()
        {
            BusinessTransactionType.Revenue,
            BusinessTransactionType.DepositOnEmpties,
            BusinessTransactionType.SinglePurposeVoucher,
            BusinessTransactionType.MultiPurposeVoucher,
            BusinessTransactionType.MoneyTransfer,
            BusinessTransactionType.Deposit,
            BusinessTransactionType.PayOut,
            BusinessTransactionType.Tip,
            BusinessTransactionType.CompanyTip,
            BusinessTransactionType.CashDifference,
            BusinessTransactionType.PayIn
        };
        /// <summary>
        /// Both grant kinds and Discount are rejected, and none of the three has an entry in the
        /// per-document table below.
        /// </summary>
        public override List<BusinessTransactionType> NotSupportedBusinessTransactionTypes => new List<BusinessTransactionType>()
        {
            BusinessTransactionType.GrantUnreal,
            BusinessTransactionType.GrantGenuine,
            BusinessTransactionType.Discount
        };
        /// <summary>
        /// Seven pay-out reasons are allowed; NotSupportedPayOutTypes below is empty, so no reason
        /// is explicitly rejected.
        /// </summary>
        public override List<PayOutType> SupportedPayOutTypes => new List<PayOutType>()
        {
            PayOutType.CleaningMaterial,
            PayOutType.OfficeSupplies,
            PayOutType.PostalFee,
            PayOutType.Salary,
            PayOutType.Wages,
            PayOutType.BuyGoods,
            PayOutType.OtherCosts
        };
        /// <summary>
        /// A single company identification, the VAT number, marked Mandatory; the first constructor
        /// argument is its display label and the third is passed as an empty string.
        /// </summary>
        public override Dictionary<CompanyIdentification.IdentificationType, CompanyIdentificationInformation> CompanyIdentification => new Dictionary<CompanyIdentification.IdentificationType, CompanyIdentificationInformation>()
        {
            { NorleZo.Fiscalisation.Configuration.CompanyIdentification.IdentificationType.VatNumber, new CompanyIdentificationInformation("Közösségi adószám", MandatoryType.Mandatory, "")}
        };
        public override List<PayOutType> NotSupportedPayOutTypes => new List<PayOutType>()
        {
        };
        /// <summary>
        /// Delegates to HungarianValidation, so this class and validation read one set of VAT
        /// definitions; TaxFreeVat below is chosen from it.
        /// </summary>
        public override ReadOnlyCollection<Vat> SupportedVatDefinitions => HungarianValidation.SupportedVatDefinitions;

        /// <summary>
        /// For each document type, a table of business transaction types with true for allowed and
        /// false for not. Receipt, PreliminaryReceipt, LongTermOrder, Invoice and DeliveryNote
        /// allow revenue, both voucher kinds and deposit on empties; PayIn allows money transfer,
        /// pay-in, deposit and both tip kinds; PayOut allows money transfer, pay-out, deposit and
        /// cash difference; OpeningBalance allows money transfer only. EndOfDay maps to null
        /// instead of a table, and types such as CashCheck or AuditLog have no key. The whole
        /// nested structure is rebuilt on every read.
        /// </summary>
        public override Dictionary<DocumentType, Dictionary<BusinessTransactionType, bool>> DocumentTypeBusinessTransactionTypeSupport => new Dictionary<DocumentType, Dictionary<BusinessTransactionType, bool>>()
        {
            {
                DocumentType.Receipt, new Dictionary<BusinessTransactionType, bool>()
                {
                    {BusinessTransactionType.Revenue, true },
                    { BusinessTransactionType.SinglePurposeVoucher, true },
                    { BusinessTransactionType.MultiPurposeVoucher, true },
                    {BusinessTransactionType.DepositOnEmpties, true },
                    {BusinessTransactionType.Tip, false },
                    { BusinessTransactionType.CompanyTip, false },
                    { BusinessTransactionType.Deposit, false },
                    {BusinessTransactionType.MoneyTransfer, false },
                    {BusinessTransactionType.PayIn, false },
                    {BusinessTransactionType.PayOut, false },
                    {BusinessTransactionType.CashDifference, false },
                }
            },
            {
                DocumentType.PreliminaryReceipt, new Dictionary<BusinessTransactionType, bool>()
                {
                    {BusinessTransactionType.Revenue, true },
                    {BusinessTransactionType.SinglePurposeVoucher, true },
                    {BusinessTransactionType.MultiPurposeVoucher, true },
                    {BusinessTransactionType.DepositOnEmpties, true },
                    {BusinessTransactionType.Tip, false },
                    {BusinessTransactionType.CompanyTip, false },
                    {BusinessTransactionType.Deposit, false },
                    {BusinessTransactionType.MoneyTransfer, false },
                    {BusinessTransactionType.PayIn, false },
                    {BusinessTransactionType.PayOut, false },
                    {BusinessTransactionType.CashDifference, false },
                }
            },
            {
                DocumentType.LongTermOrder, new Dictionary<BusinessTransactionType, bool>()
                {
                    {BusinessTransactionType.Revenue, true },
                    { BusinessTransactionType.SinglePurposeVoucher, true },
                    { BusinessTransactionType.MultiPurposeVoucher, true },
                    { BusinessTransactionType.DepositOnEmpties, true },
                    { BusinessTransactionType.Tip, false },
                    {BusinessTransactionType.CompanyTip, false },
                    { BusinessTransactionType.Deposit, false },
                    { BusinessTransactionType.MoneyTransfer, false },
                    {BusinessTransactionType.PayIn, false },
                    {BusinessTransactionType.PayOut, false },
                    {BusinessTransactionType.CashDifference, false },
                }
            },
            {
                DocumentType.Invoice, new Dictionary<BusinessTransactionType, bool>()
                {
                    {BusinessTransactionType.Revenue, true},
                    {BusinessTransactionType.SinglePurposeVoucher, true },
                    { BusinessTransactionType.MultiPurposeVoucher, true },
                    {BusinessTransactionType.DepositOnEmpties, true },
                    {BusinessTransactionType.Tip, false},
                    {BusinessTransactionType.CompanyTip, false },
                    { BusinessTransactionType.Deposit, false },
                    {BusinessTransactionType.MoneyTransfer, false },
                    {BusinessTransactionType.PayIn, false },
                    {BusinessTransactionType.PayOut, false },
                    {BusinessTransactionType.CashDifference, false },
                }
            },
            {
                DocumentType.DeliveryNote, new Dictionary<BusinessTransactionType, bool>()
                {
                    {BusinessTransactionType.Revenue, true },
                    { BusinessTransactionType.SinglePurposeVoucher, true },
                    {BusinessTransactionType.MultiPurposeVoucher, true },
                    { BusinessTransactionType.DepositOnEmpties, true },
                    {BusinessTransactionType.Tip, false },
                    {BusinessTransactionType.CompanyTip, false },
                    {BusinessTransactionType.Deposit, false },
                    {BusinessTransactionType.MoneyTransfer, false },
                    {BusinessTransactionType.PayIn, false },
                    {BusinessTransactionType.PayOut, false },
                    {BusinessTransactionType.CashDifference, false }
                }
            },
            {
                DocumentType.PayIn, new Dictionary<BusinessTransactionType, bool>()
                {
                    {BusinessTransactionType.MoneyTransfer, true },
                    {BusinessTransactionType.PayIn, true },
                    {BusinessTransactionType.Deposit, true },
                    {BusinessTransactionType.Tip, true },
                    {BusinessTransactionType.CompanyTip, true },

                    {BusinessTransactionType.Revenue, false },
                    {BusinessTransactionType.SinglePurposeVoucher, false },
                    {BusinessTransactionType.MultiPurposeVoucher, false },
                    {BusinessTransactionType.DepositOnEmpties, false },
                    {BusinessTransactionType.PayOut, false },
                    {BusinessTransactionType.CashDifference, false },
                }
            },
            {
                DocumentType.OpeningBalance, new Dictionary<BusinessTransactionType, bool>()
                {
                    {BusinessTransactionType.MoneyTransfer, true },
                    {BusinessTransactionType.PayIn, false },
                    {BusinessTransactionType.Deposit, false },

                    {BusinessTransactionType.Revenue, false },
                    {BusinessTransactionType.SinglePurposeVoucher, false },
                    {BusinessTransactionType.MultiPurposeVoucher, false },
                    {BusinessTransactionType.DepositOnEmpties, false },
                    {BusinessTransactionType.Tip, false },
                    {BusinessTransactionType.CompanyTip, false },
                    {BusinessTransactionType.PayOut, false },
                    {BusinessTransactionType.CashDifference, false },
                }
            },
            {
                DocumentType.PayOut, new Dictionary<BusinessTransactionType, bool>()
                {
                    {BusinessTransactionType.MoneyTransfer, true },
                    {BusinessTransactionType.PayOut, true },
                    {BusinessTransactionType.Deposit, true },
                    {BusinessTransactionType.CashDifference, true },

                    {BusinessTransactionType.Revenue, false },
                    {BusinessTransactionType.SinglePurposeVoucher, false },
                    {BusinessTransactionType.MultiPurposeVoucher, false },
                    {BusinessTransactionType.DepositOnEmpties, false },
                    {BusinessTransactionType.Tip, false },
                    {BusinessTransactionType.CompanyTip, false },
                    {BusinessTransactionType.PayIn, false },
                }
            },
            {
                DocumentType.EndOfDay, null
            },
        };

        /// <summary>
        /// A customer display is required for this country.
        /// </summary>
        public override bool CustomerDisplayMandatory => true;

        /// <summary>
        /// Terminals may run as slaves of another terminal.
        /// </summary>
        public override bool TerminalSlaveSupported => true;

        /// <summary>
        /// Audit logging is optional here even though AuditLog is in the supported document types.
        /// </summary>
        public override bool AuditLogMandatory => false;

        /// <summary>
        /// Reprints need not be recorded as separate documents.
        /// </summary>
        public override bool MustRecordDocumentReprint => false;

        /// <summary>
        /// Reprints are scoped to ReceiptDomain.Terminal, narrower than the Organization scope used
        /// for returns below.
        /// </summary>
        public override ReceiptDomain ReprintAllowedDomain => ReceiptDomain.Terminal;

        /// <summary>
        /// Paired with the 24-hour limit below: a closing is sent per day, and at most 24 hours may
        /// lie between closings.
        /// </summary>
        public override bool MustSendClosingPerDay => true;

        public override int MaximumHourIntervalForClosing => 24;

        /// <summary>
        /// Selects the MultiReceipt behavior when one transaction holds both returns and sales.
        /// </summary>
        public override ReturnAndSaleBehavior ReturnAndSaleBehavior => ReturnAndSaleBehavior.MultiReceipt;

        /// <summary>
        /// A return refers to a single original receipt.
        /// </summary>
        public override ReturnReferenceBehavior ReturnReferenceBehavior => ReturnReferenceBehavior.Single;

        /// <summary>
        /// Returns may refer to receipts from anywhere in the organization.
        /// </summary>
        public override ReceiptDomain ReturnDomainAllowed => ReceiptDomain.Organization;

        public override bool PrintFiscalDocumentNumber => true;

        /// <summary>
        /// Fixed name of the license needed for cloud archive access in this country.
        /// </summary>
        public override string GetCloudArchiveAccessLicense => "CloudArchiveHU";

        /// <summary>
        /// Searches the shared VAT definitions on each read for the first whose VatIdentification
        /// is 5; Enumerable.First throws InvalidOperationException if HungarianValidation holds no
        /// such entry, so that identifier has to stay present there.
        /// </summary>
        public override Vat TaxFreeVat => HungarianValidation.SupportedVatDefinitions.First(f => f.VatIdentification == 5);
        /// <summary>
        /// Amounts use zero decimal places, so a value such as 1250 fits the setting while 1250.5
        /// has one decimal more than it allows.
        /// </summary>
        public override int AmountDecimalPlaces => 0;

        /// <summary>
        /// Argument faults are thrown as exceptions rather than returned as ValidationError
        /// entries; a Hungarian client yields an empty list.
        /// </summary>
        protected override List<ValidationError> ValidateClientImplementation(FiscalClient client, bool isNewClient)
        {
            // Checked first so that FiscalCountry below is never read through a null reference.
            if (client is null)
            {
                throw new ArgumentNullException(nameof(client));
            }

            // A client of any other country is a caller error for this module, so it throws
            // instead of adding a validation error.
            if (client.FiscalCountry != FiscalCountry.Hungary)
            {
                throw new ArgumentException("Client is not a hungarian client.");
            }

            // No Hungarian field rules are checked here, so a client that passes both guards gets
            // an empty error list.
            return new List<ValidationError>();
        }

        /// <summary>
        /// Null: no particular time zone is required.
        /// </summary>
        public override string RequiredTimeZone => null;
        /// <summary>
        /// Surcharges may appear on documents.
        /// </summary>
        public override bool SurchargesPossible => true;
        /// <summary>
        /// Training mode is not offered for this country.
        /// </summary>
        public override bool TrainingModeAllowed => false;
        /// <summary>
        /// No additional taxes beyond VAT are expected.
        /// </summary>
        public override bool AdditionalTaxesMayApply => false;
        /// <summary>
        /// Printer capabilities are nullable, but this module sets each one explicitly: header,
        /// footer, card data, coupon data, coupon graphics and position graphics are false, and
        /// barcodes alone are true.
        /// </summary>
        public override bool? PrinterSupportsAdditionalHeader => false;
        public override bool? PrinterSupportsAdditionalFooter => false;

        public override bool? PrinterSupportsPrintCardData => false;
        public override bool? PrinterSupportsCouponData => false;
        public override bool? PrinterSupportsCouponDataGraphic => false;
        public override bool? PrinterSupportsBarcode => true;
        public override bool? PrinterSupportsPositionGraphics => false;
        /// <summary>
        /// Created once per HungarianFiscalProperties instance and shared by reference by every
        /// HardwareVersionInfo entry below, so editing one entry's SupportedPlatformTypes changes
        /// all of them; it names the same two platforms as SupportedPlatformTypes above.
        /// </summary>
        private List<PlatformType> _AdeleSupportedPlatformTypes = new List<PlatformType>
        {
            PlatformType.Linux,
            PlatformType.Windows,
        };

        /// <summary>
        /// Supported printer models, declared as a plain public property rather than an override. A
        /// new list is built per read, yet all entries share the platform list above. Each entry
        /// has an empty firmware list and NoVersionCheck set to true, so no firmware version is
        /// listed for any model.
        /// </summary>
        public List<HardwareVersionInfo> SupportedHardwareVersions => new List<HardwareVersionInfo>()
        {
            new HardwareVersionInfo(){ModelIdentifier = "Epson TM-T88VII", SupportedFirmwareVersions = new List<string>(), SupportedPlatformTypes = _AdeleSupportedPlatformTypes, NoVersionCheck = true },
            new HardwareVersionInfo(){ModelIdentifier = "Epson TM-T88VII", SupportedFirmwareVersions = new List<string>(), SupportedPlatformTypes = _AdeleSupportedPlatformTypes, NoVersionCheck = true },
            new HardwareVersionInfo(){ModelIdentifier = "Epson TM-m50", SupportedFirmwareVersions = new List<string>(), SupportedPlatformTypes = _AdeleSupportedPlatformTypes, NoVersionCheck = true },
            new HardwareVersionInfo(){ModelIdentifier = "Epson T810F", SupportedFirmwareVersions = new List<string>(), SupportedPlatformTypes = _AdeleSupportedPlatformTypes, NoVersionCheck = true },
            new HardwareVersionInfo(){ModelIdentifier = "Epson TM-T20X", SupportedFirmwareVersions = new List<string>(), SupportedPlatformTypes = _AdeleSupportedPlatformTypes, NoVersionCheck = true },
            new HardwareVersionInfo(){ModelIdentifier = "Epson TM-m30", SupportedFirmwareVersions = new List<string>(), SupportedPlatformTypes = _AdeleSupportedPlatformTypes, NoVersionCheck = true },
            new HardwareVersionInfo(){ModelIdentifier = "Citizen CTS-8X1", SupportedFirmwareVersions = new List<string>(), SupportedPlatformTypes = _AdeleSupportedPlatformTypes, NoVersionCheck = true },
            new HardwareVersionInfo(){ModelIdentifier = "NCR 7197", SupportedFirmwareVersions = new List<string>(), SupportedPlatformTypes = _AdeleSupportedPlatformTypes, NoVersionCheck = true},
            new HardwareVersionInfo(){ModelIdentifier = "NCR 7199", SupportedFirmwareVersions = new List<string>(), SupportedPlatformTypes = _AdeleSupportedPlatformTypes, NoVersionCheck = true}
        };

        /// <summary>
        /// Seven sectors; FiscalBusinessSectors below gives one entry for each, in the same order.
        /// </summary>
        public override List<BusinessSector> SupportedBusinessSectors => new List<BusinessSector>()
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
        /// Legislation data per supported sector; the seven entries carry identical legislation
        /// data and differ only in the sector.
        /// </summary>
        public override List<BusinessSectorData> FiscalBusinessSectors => new List<BusinessSectorData>()
        {
            new BusinessSectorData()
            {
                // Remarks is null here and in each following sector entry.
                BusinessSector = BusinessSector.Retail,
                Remarks = null,
                Legislations = new List<BusinessSectorLegislations>()
                {
                    new BusinessSectorLegislations()
                    {
                        // Legislation Id 1 with this description is repeated in every sector
                        // entry, so changing the legal reference means editing all seven copies.
                        Id = 1,
                        Description = "48/2013. (XI. 15.) NGM rendelet; 31/2016. (IX. 2.) NGM rendelet"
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
                        // Same legislation entry as for Retail, kept as a separate object per
                        // sector.
                        Id = 1,
                        Description = "48/2013. (XI. 15.) NGM rendelet; 31/2016. (IX. 2.) NGM rendelet"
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
                        Description = "48/2013. (XI. 15.) NGM rendelet; 31/2016. (IX. 2.) NGM rendelet"
                    }
                }
            },
            new BusinessSectorData()
            {
                BusinessSector = BusinessSector.ECharging,
                Remarks = null,
                Legislations = new List<BusinessSectorLegislations>()
                {
                    new BusinessSectorLegislations()
                    {
                        Id = 1,
                        Description = "48/2013. (XI. 15.) NGM rendelet; 31/2016. (IX. 2.) NGM rendelet"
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
                        Description = "48/2013. (XI. 15.) NGM rendelet; 31/2016. (IX. 2.) NGM rendelet"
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
                        Id = 1,
                        Description = "48/2013. (XI. 15.) NGM rendelet; 31/2016. (IX. 2.) NGM rendelet"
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
                        // Last copy of the shared legislation entry; keep it in step with the six
                        // above.
                        Id = 1,
                        Description = "48/2013. (XI. 15.) NGM rendelet; 31/2016. (IX. 2.) NGM rendelet"
                    }
                }
            }
        };
    }
}
