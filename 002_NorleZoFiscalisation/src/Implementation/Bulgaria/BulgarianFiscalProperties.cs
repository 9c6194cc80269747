/*
 * Describes the fiscal capabilities of the Bulgarian country module: which document, payment and
 * business-transaction types it accepts or rejects, its VAT rates and tax-group mapping, and its
 * flags for closing, returns, reprints and training mode. Payment types and VAT definitions are
 * not listed here. They are read from the static tables in BulgarianValidation, so those tables
 * are where they change. Every list property builds a fresh collection on each read, so callers
 * may modify what they get without affecting later reads. BulgarianValidation.ValidateDocument
 * creates an instance of this class to read its unsupported document and payment lists.
 */
namespace NorleZo.Fiscalisation.Implementation.Bulgaria
{
    using NorleZo.Common;
    using NorleZo.Common.Validation;
    using NorleZo.Fiscalisation.Configuration;
    using NorleZo.Fiscalisation.Implementation.Flink;
    using NorleZo.Fiscalisation.Model;
    using NorleZo.Fiscalisation.Model.Document;
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Linq;

    /// <summary>
    /// Builds on the Flink base, parameterised with BulgarianFiscalisationRequiredAttribute;
    /// FiscalCountry returns Bulgaria, as Bulgaria.ClientConfiguration does.
    /// </summary>
    public class BulgarianFiscalProperties : FlinkFiscalProperties<BulgarianFiscalisationRequiredAttribute>
    {
        public override FiscalCountry FiscalCountry
        {
            get
            {
                return FiscalCountry.Bulgaria;
            }
        }

        public override Version CountryModuleVersion
        {
            get
            {
                return new Version(1, 0, 14);
            }
        }

        public override Dictionary<int, int> TaxGroupMapping
        {
            get
            {
                // Keys 1 to 4 are the same numbers as the VatIdentification values in
                // BulgarianValidation.SupportedVatDefinitions, and each key maps to a different
                // value: key 3 gives 1 and key 2 gives 4. A new dictionary is returned on every
                // read.
                return new Dictionary<int, int>() { { 3, 1 }, { 1, 2 }, { 4, 3 }, { 2, 4 } };
            }
        }

        public override List<DocumentType> FiscalDocumentTypes
        {
            get
            {
                // Every type listed here also appears in SupportedDocumentTypes below.
                return new List<DocumentType>()
                {
                    DocumentType.Receipt,
                    DocumentType.PayIn,
                    DocumentType.PayOut,
                    DocumentType.OpeningBalance,
                    DocumentType.Receipt,
                    DocumentType.EndOfDay
                };
            }
        }

        public override List<DocumentType> SupportedDocumentTypes
        {
            get
            {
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
                    DocumentType.PrintingReceipt
                };
            }
        }

        public override List<DocumentType> NotSupportedDocumentTypes
        {
            get
            {
                // BulgarianValidation.ValidateDocument reports a header error for a document whose
                // type is in this list. Types that appear in neither list get no error from that
                // check.
                return new List<DocumentType>()
                {
                    DocumentType.Invoice,
                    DocumentType.MiscellaneousNonFiscal,
                    DocumentType.PreliminaryReceipt
                };
            }
        }

        public override List<PaymentType> SupportedPaymentTypes
        {
            get
            {
                // Derived from the keys of BulgarianValidation.SupportedPaymentsMapping, so adding
                // a payment type to that mapping is what makes it supported here. The order
                // follows the dictionary's enumeration.
                return BulgarianValidation.SupportedPaymentsMapping.Keys.ToList();
            }
        }

        public override List<PaymentType> NotSupportedPaymentTypes
        {
            get
            {
                // Empty, so the unsupported-payment check in BulgarianValidation.ValidateDocument
                // reports nothing; there only payments without a type are rejected.
                return new List<PaymentType>();
            }
        }

        public override List<BusinessTransactionType> SupportedBusinessTransactionTypes
        {
            get
            {
                return new List<BusinessTransactionType>()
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
            get
            {
                // Tip, CompanyTip and DepositOnEmpties are rejected while Deposit is supported,
                // which is the reverse of the Croatian module's choice for these four.
                return new List<BusinessTransactionType>()
                {
                    BusinessTransactionType.GrantGenuine,
                    BusinessTransactionType.GrantUnreal,
                    BusinessTransactionType.Tip,
                    BusinessTransactionType.CompanyTip,
                    BusinessTransactionType.DepositOnEmpties
                };
            }
        }

        public override ReadOnlyCollection<Model.Vat> SupportedVatDefinitions
        {
            get
            {
                // Returns the shared static collection itself rather than a copy. Entries cannot
                // be added or removed through it, but the Vat objects inside are the same
                // instances every caller sees.
                return BulgarianValidation.SupportedVatDefinitions;
            }
        }

        public override bool CustomerDisplayMandatory
        {
            get { return false; }
        }

        public override bool AuditLogMandatory
        {
            get { return false; }
        }

        public override bool MustRecordDocumentReprint
        {
            get { return false; }
        }

        public override ReceiptDomain ReprintAllowedDomain
        {
            get { return ReceiptDomain.All; }
        }

        /// <summary>
        /// A closing is required each day, unlike in the Croatian module.
        /// </summary>
        public override bool MustSendClosingPerDay
        {
            get { return true; }
        }

        public override int MaximumHourIntervalForClosing
        {
            get { return -1; }
        }

        public override ReturnAndSaleBehavior ReturnAndSaleBehavior
        {
            // MultiReceipt is paired with a Single return reference; the Croatian module uses
            // OneReceiptAllowed with Multiple.
            get { return ReturnAndSaleBehavior.MultiReceipt; }
        }

        public override ReceiptDomain ReturnDomainAllowed
        {
            get { return ReceiptDomain.All; }
        }

        public override ReturnReferenceBehavior ReturnReferenceBehavior
        {
            get { return ReturnReferenceBehavior.Single; }
        }

        public override bool PrintFiscalDocumentNumber
        {
            get
            {
                return false;
            }
        }

        public override string GetCloudArchiveAccessLicense
        {
            get
            {
                return "CloudArchiveBG";
            }
        }

        public override bool SurchargesPossible
        {
            get
            {
                return true;
            }
        }

        public override bool TrainingModeAllowed
        {
            get
            {
                return false;
            }
        }

        protected override List<ValidationError> ValidateClientImplementation(Configuration.FiscalClient client)
        {
            // No client-specific checks: this override returns an empty list without looking at
            // the client.
            return new List<ValidationError>();
        }

        public override Model.Vat TaxFreeVat
        {
            get
            {
                // Picks the definition with VatIdentification 3, the 0% entry; First throws
                // InvalidOperationException if that entry is removed from the table.
                return SupportedVatDefinitions.First(f => f.VatIdentification == 3);
            }
        }
    }
}
