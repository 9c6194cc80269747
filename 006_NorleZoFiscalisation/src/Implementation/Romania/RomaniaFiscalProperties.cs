/*
 * Declares the fixed capabilities of the Romanian fiscal-printer module. These cover which
 * document, payment and business transaction types are allowed, which VAT rates, hardware and
 * business sectors apply, and the closing and reprint rules. Most list getters build a new
 * collection on every call, so callers may modify what they receive without affecting other
 * callers. The VAT table is the shared read-only collection from RomaniaValidation.
 * RomaniaValidation.ValidateDocument, in turn, creates an instance of this class to read the
 * document and payment type lists it checks against.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using NorleZo.Common;
using NorleZo.Common.Validation;
using NorleZo.Fiscalisation.Configuration;
using NorleZo.Fiscalisation.Entities;
using NorleZo.Fiscalisation.Implementation.Shared.Flink;
using NorleZo.Fiscalisation.Model;
using NorleZo.Fiscalisation.Model.Document;
using Document = NorleZo.Fiscalisation.Model.Document.Document;
using FiscalClient = NorleZo.Fiscalisation.Configuration.FiscalClient;

namespace NorleZo.Fiscalisation.Implementation.Romania
{
    /// <summary>
    /// The generic argument is the attribute type the base class uses to mark fields as required
    /// for this country.
    /// </summary>
    public class RomaniaFiscalProperties : FlinkFiscalProperties<RomaniaFiscalisationRequiredAttribute>
    {
        public override FiscalCountry FiscalCountry
        {
            get
            {
                return FiscalCountry.Romania;
            }
        }

        public override Version CountryModuleVersion
        {
            get
            {
                // This is a fixed module version. A new instance is returned on every read.
                return new Version(1, 0, 20);
            }
        }

        public override CertificationType CertificationType
        {
            get { return CertificationType.NotNecessary; }
        }

        public override string SupportedLegislation
        {
            get
            {
                return "Government resolution Nr. 479/2003 (Flink) 21.2.4";
            }
        }

        public override List<PlatformType> SupportedPlatformTypes
        {
            get
            {
                // The module itself is limited to Windows. Each hardware entry below takes its
                // platforms from the base class's SupportedFlinkPlatforms instead.
                return new List<PlatformType> { PlatformType.Windows };
            }
        }

        public override FiscalisationType FiscalisationType { get { return FiscalisationType.FiscalPrinter; } }

        public override Dictionary<int, int> TaxGroupMapping
        {
            // Keys and values are identical, so group n maps to n (for example 3 to 3). The four
            // numbers match the four VatIdentification values in
            // RomaniaValidation.SupportedVatDefinitions.
            get => new Dictionary<int, int> { { 1, 1 }, { 2, 2 }, { 3, 3 }, { 4, 4 } };
        }

        public override bool MustSendClosingPerDay
        {
            // Together with the next property, this requires a daily closing, with at most 24
            // hours between closings.
            get => true;
        }

        public override int MaximumHourIntervalForClosing
        {
            get => 24;
        }

        public override ReturnAndSaleBehavior ReturnAndSaleBehavior { get => ReturnAndSaleBehavior.NoReturnAllowed; }

        public override ReceiptDomain ReturnDomainAllowed { get => ReceiptDomain.All; }

        public override ReturnReferenceBehavior ReturnReferenceBehavior { get => ReturnReferenceBehavior.Multiple; }

        /// <summary>
        /// Fiscal document numbers are not printed on documents for this country.
        /// </summary>
        public override bool PrintFiscalDocumentNumber { get => false; }

        /// <summary>
        /// Fiscal document types are validated with <see cref="RomaniaValidation"/>
        /// </summary>
        public override List<DocumentType> FiscalDocumentTypes
        {
            // Only documents of these types get the per-position quantity unit check in
            // RomaniaValidation.ValidateDocument.
            get
            {
                return new List<DocumentType>()
                {
                    DocumentType.Receipt,
                    DocumentType.PayIn,
                    DocumentType.PayOut,
                    DocumentType.OpeningBalance,
                    DocumentType.EndOfDay
                };
            }
        }

        public override List<DocumentType> SupportedDocumentTypes
        {
            get
            {
                // This list also includes non-fiscal types such as orders, inventory and audit
                // logs. Only the fiscal subset above is checked further by the validator.
                return new List<DocumentType>()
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
                    DocumentType.Receipt,
                    DocumentType.EndOfDay,
                    DocumentType.CashCheck,
                    DocumentType.PrintingReceipt,
                    DocumentType.AuditLog
                };
            }
        }

        public override List<DocumentType> NotSupportedDocumentTypes
        {
            get
            {
                // ValidateDocument reports a header-level error for each document whose type is in
                // this list.
                return new List<DocumentType>
                {
                    DocumentType.Invoice,
                    DocumentType.MiscellaneousNonFiscal,
                    DocumentType.PreliminaryReceipt,
                    DocumentType.PaymentReceipt
                };
            }
        }

        public override List<PaymentType> SupportedPaymentTypes
        {
            get => Bulgaria.BulgarianValidation.SupportedPaymentsMapping.Keys.ToList();
        }

        public override List<PaymentType> NotSupportedPaymentTypes
        {
            // ValidateDocument reports a payment-level error for every payment of this type, one
            // per payment.
            get => new List<PaymentType>
            {
                PaymentType.SinglePurposeVoucher
            };
        }

        public override List<BusinessTransactionType> SupportedBusinessTransactionTypes
        {
            get
            {
                // SinglePurposeVoucher appears here as a business transaction type, independently
                // of the payment type list above.
                return new List<BusinessTransactionType>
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
            }
        }

        public override List<BusinessTransactionType> NotSupportedBusinessTransactionTypes
        {
            get => new List<BusinessTransactionType>
            {
                BusinessTransactionType.GrantGenuine,
                BusinessTransactionType.GrantUnreal,
                BusinessTransactionType.Tip,
                BusinessTransactionType.CompanyTip,
                BusinessTransactionType.DepositOnEmpties,
                BusinessTransactionType.Discount
            };
        }

        /// <summary>
        /// This returns the shared read-only collection rather than a fresh copy, unlike the list
        /// getters in this class.
        /// </summary>
        public override ReadOnlyCollection<Vat> SupportedVatDefinitions => RomaniaValidation.SupportedVatDefinitions;

        /// <summary>
        /// The only identification entry is the VAT number. It is shown with the label "CIF" and
        /// marked mandatory.
        /// </summary>
        public override Dictionary<CompanyIdentification.IdentificationType, CompanyIdentificationInformation> CompanyIdentification => new Dictionary<CompanyIdentification.IdentificationType, CompanyIdentificationInformation>
        {
            { NorleZo.Fiscalisation.Configuration.CompanyIdentification.IdentificationType.VatNumber, new CompanyIdentificationInformation("CIF", MandatoryType.Mandatory, "") }
        };

        public override bool CustomerDisplayMandatory => true;

        public override bool TerminalSlaveSupported => true;

        public override bool AuditLogMandatory => false;

        public override bool MustRecordDocumentReprint => false;

        public override ReceiptDomain ReprintAllowedDomain => ReceiptDomain.All;

        public override string GetCloudArchiveAccessLicense => "CloudArchiveRO";

        public override string RequiredTimeZone => null;

        public override bool SurchargesPossible => true;

        public override bool TrainingModeAllowed => false;

        public override bool AdditionalTaxesMayApply => false;

        /// <summary>
        /// No client-specific checks are made, so the collection expression returns an empty list
        /// and a client is never rejected here.
        /// </summary>
        protected override List<ValidationError> ValidateClientImplementation(FiscalClient client, bool isNewClient)
        {
            return [];
        }

        /// <summary>
        /// In the current table, exactly one entry has VatIdentification 4, the 0% rate, so First
        /// finds it. If that entry were removed, First would throw InvalidOperationException.
        /// </summary>
        public override Vat TaxFreeVat => SupportedVatDefinitions.First(f => f.VatIdentification == 4);

        /// <summary>
        /// There are five models. Each has an empty firmware list and NoVersionCheck set, so no
        /// firmware version is enforced for any of them.
        /// </summary>
        public override List<HardwareVersionInfo> SupportedHardwareVersions => new List<HardwareVersionInfo>{
        new HardwareVersionInfo
            {
                ModelIdentifier = "DATECS FMP-350",
                SupportedFirmwareVersions= new List<string>(),
                SupportedPlatformTypes = SupportedFlinkPlatforms,
                NoVersionCheck = true
            },
        new HardwareVersionInfo
            {
                ModelIdentifier = "DATECS FP650",
                SupportedFirmwareVersions= new List<string>(),
                SupportedPlatformTypes = SupportedFlinkPlatforms,
                NoVersionCheck = true
            },
        new HardwareVersionInfo
            {
                ModelIdentifier = "DATECS FP700",
                SupportedFirmwareVersions= new List<string>(),
                SupportedPlatformTypes = SupportedFlinkPlatforms,
                NoVersionCheck = true
            },
        new HardwareVersionInfo
            {
                ModelIdentifier = "FP800 (discontinued)",
                SupportedFirmwareVersions= new List<string>(),
                SupportedPlatformTypes = SupportedFlinkPlatforms,
                NoVersionCheck = true
            },
        new HardwareVersionInfo
            {
                ModelIdentifier = "DATECS FP950MX",
                SupportedFirmwareVersions= new List<string>(),
                SupportedPlatformTypes = SupportedFlinkPlatforms,
                NoVersionCheck = true
            }
        };

        /// <summary>
        /// Seven sectors are supported. Four of them are fiscalised (listed in
        /// FiscalBusinessSectors) and the other three are listed in NotFiscalisedBusinessSectors
        /// with a remark explaining the exemption.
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
                        // Each sector carries a single legislation entry with Id 1 and the same
                        // description.
                        Id = 1,
                        Description = "OUG 28/1999; HG 479/2003"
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
                        Description = "OUG 28/1999; HG 479/2003"
                    }
                }
            },
            new BusinessSectorData
            {
                BusinessSector = BusinessSector.PersonTransport,
                Remarks = null,
                Legislations = new List<BusinessSectorLegislations>
                {
                    new BusinessSectorLegislations
                    {
                        Id = 1,
                        Description = "OUG 28/1999; HG 479/2003"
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
                        Description = "OUG 28/1999; HG 479/2003"
                    }
                }
            },
        };

        public override List<BusinessSectorData> NotFiscalisedBusinessSectors => new List<BusinessSectorData>
        {
            new BusinessSectorData
            {
                // The remark describes the conditions under which the exemption applies. It is
                // attached as text and is not evaluated by any code here.
                BusinessSector = BusinessSector.ECharging,
                Remarks = "Specific exemption applies where EV charging fees are collected through unattended commercial vending machines exclusively by credit card, debit card or electronic wallet application.",
                Legislations = new List<BusinessSectorLegislations>
                {
                    new BusinessSectorLegislations
                    {
                        Id = 1,
                        Description = "OUG 28/1999; HG 479/2003"
                    }
                }
            },
            new BusinessSectorData
            {
                BusinessSector = BusinessSector.Parking,
                Remarks = "Parking services are outside the fiscal cash-register obligation where payment is collected through machines operating with banknote or coin acceptors, or where parking is paid through legally printed fixed-value tickets.",
                Legislations = new List<BusinessSectorLegislations>
                {
                    new BusinessSectorLegislations
                    {
                        Id = 1,
                        Description = "OUG 28/1999; HG 479/2003"
                    }
                }
            },
            new BusinessSectorData
            {
                BusinessSector = BusinessSector.VendingMachines,
                Remarks = "Specific exemption applies to card-only unattended commercial vending machines.",
                Legislations = new List<BusinessSectorLegislations>
                {
                    new BusinessSectorLegislations
                    {
                        Id = 1,
                        Description = "OUG 28/1999; HG 479/2003"
                    }
                }
            }
        };
    }
}
