/*
 * Fiscal rules for Poland, built on the Flink device properties and tagged with the
 * Poland-required attribute. It fixes the tax-group mapping, a daily closing duty, the document,
 * payment and business-transaction lists, and the tax-free rate. Two of its values come from
 * PolandValidation: the VAT definitions and the payment types. PolandValidation.ValidateDocument
 * in turn creates this class to read the unsupported document and payment lists. Every list getter
 * builds a new instance on each read.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using NorleZo.Common.Validation;
using NorleZo.Fiscalisation.Configuration;
using NorleZo.Fiscalisation.Model;
using NorleZo.Fiscalisation.Model.Document;
using NorleZo.Fiscalisation.Implementation.Flink;
using NorleZo.Fiscalisation.Implementation.Bulgaria;

namespace NorleZo.Fiscalisation.Implementation.Poland
{
    public class PolandFiscalProperties : FlinkFiscalProperties<PolandFiscalisationRequiredAttribute>
    {
        public override FiscalCountry FiscalCountry => FiscalCountry.Poland;

        public override Version CountryModuleVersion { get { return new Version(1, 0, 10); } }

        public override Dictionary<int, int> TaxGroupMapping
        {
            // Keys 1 and 2 map to themselves, while 3 and 4 swap: 3 yields 4 and 4 yields 3. A new
            // dictionary is created per read, so callers may change it freely.
            get { return new Dictionary<int, int> {{1, 1}, {2, 2}, {3, 4}, {4, 3}}; }
        }

        public override bool MustSendClosingPerDay
        {
            // A daily closing is required, but no hour limit is set; the -1 below disables that
            // interval.
            get { return true; }
        }

        public override int MaximumHourIntervalForClosing
        {
            get { return -1; }
        }

        public override ReturnAndSaleBehavior ReturnAndSaleBehavior
        {
            get { return ReturnAndSaleBehavior.NoReturnAllowed; }
        }

        public override ReceiptDomain ReturnDomainAllowed
        {
            get { return ReceiptDomain.All; }
        }

        public override ReturnReferenceBehavior ReturnReferenceBehavior
        {
            get { return ReturnReferenceBehavior.Multiple; }
        }

        public override bool PrintFiscalDocumentNumber
        {
            get { return false; }
        }

        /// <summary>
        /// These are the document types treated as fiscal; every one of them also appears in
        /// SupportedDocumentTypes.
        /// </summary>
        public override List<DocumentType> FiscalDocumentTypes
        {
            get
            {
                return new List<DocumentType>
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

        /// <summary>
        /// Includes the fiscal types above plus non-fiscal ones such as delivery notes, orders and
        /// pro forma invoices.
        /// </summary>
        public override List<DocumentType> SupportedDocumentTypes
        {
            get
            {
                return new List<DocumentType>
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
                };
            }
        }

        /// <summary>
        /// Only these three types are rejected by PolandValidation.ValidateDocument; any type in
        /// neither list is not rejected on type grounds.
        /// </summary>
        public override List<DocumentType> NotSupportedDocumentTypes
        {
            get
            {
                return new List<DocumentType>
                {
                    DocumentType.Invoice,
                    DocumentType.MiscellaneousNonFiscal,
                    DocumentType.PreliminaryReceipt
                };
            }
        }

        public override ReadOnlyCollection<Vat> SupportedVatDefinitions
        {
            // Returns the shared static collection, not a copy; it is read-only, so callers cannot
            // change the rates.
            get { return PolandValidation.SupportedVatDefinitions; }
        }
        
        public override List<PaymentType> SupportedPaymentTypes
        {
            get
            {
                // Payment types are taken from the keys of
                // PolandValidation.SupportedPaymentsMapping.
                return PolandValidation.SupportedPaymentsMapping.Keys.ToList();
            }
        }

        public override List<PaymentType> NotSupportedPaymentTypes
        {
            // Empty, so ValidateDocument rejects no payment type that has a value.
            get { return new List<PaymentType>(); }
        }

        public override List<BusinessTransactionType> SupportedBusinessTransactionTypes
        {
            get
            {
                return new List<BusinessTransactionType> {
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

        /// <summary>
        /// These five types are explicitly excluded. Types in neither this list nor the supported
        /// one are left undecided by these properties.
        /// </summary>
        public override List<BusinessTransactionType> NotSupportedBusinessTransactionTypes
        {
            get
            {
                return new List<BusinessTransactionType> {
                    BusinessTransactionType.GrantGenuine,
                    BusinessTransactionType.GrantUnreal,
                    BusinessTransactionType.Tip,
                    BusinessTransactionType.CompanyTip,
                    BusinessTransactionType.DepositOnEmpties
                };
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

        public override string GetCloudArchiveAccessLicense
        {
            // The licence name returned for Polish cloud archive access.
            get { return "CloudArchivePL"; }
        }

        public override bool SurchargesPossible
        {
            get { return true; }
        }

        public override bool TrainingModeAllowed
        {
            get { return false; }
        }

        protected override List<ValidationError> ValidateClientImplementation(FiscalClient client)
        {
            // No Poland-specific client checks: every client yields an empty error list, never
            // null.
            return new List<ValidationError>();
        }

        public override Vat TaxFreeVat
        {
            // Picks the VatIdentification 4 entry, the 0% rate. First throws
            // InvalidOperationException if that entry is removed from SupportedVatDefinitions.
            get { return PolandValidation.SupportedVatDefinitions.First(f => f.VatIdentification == 4); }
        }
    }
}
