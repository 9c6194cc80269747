/*
 * Describes the Romanian country module to the fiscalisation framework through read-only overrides
 * of the Flink base properties. These cover which document, payment and business transaction types
 * it handles, its tax group mapping, and its closing, return and reprint rules. They also give its
 * VAT definitions and tax-free VAT. Each getter either builds its result afresh or reads shared
 * tables from RomaniaValidation and BulgarianValidation. The class keeps no state of its own.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using NorleZo.Common.Validation;
using NorleZo.Fiscalisation.Configuration;
using NorleZo.Fiscalisation.Implementation.Bulgaria;
using NorleZo.Fiscalisation.Implementation.Flink;
using NorleZo.Fiscalisation.Model;
using NorleZo.Fiscalisation.Model.Document;

namespace NorleZo.Fiscalisation.Implementation.Romania
{
    public class RomaniaFiscalProperties : FlinkFiscalProperties<RomaniaFiscalisationRequiredAttribute>
    {
        public override FiscalCountry FiscalCountry
        {
            get { return FiscalCountry.Romania; }
        }

        public override Version CountryModuleVersion
        {
            get { return new Version(1, 0, 9); }
        }

        public override Dictionary<int, int> TaxGroupMapping
        {
            get
            {
                // Maps each tax group from 1 to 4 onto the same number, so group 3 stays 3. A
                // group outside 1–4 has no entry, and looking it up with the dictionary indexer
                // would throw KeyNotFoundException.
                return new Dictionary<int, int>
                {
                    {1, 1},
                    {2, 2},
                    {3, 3},
                    {4, 4}
                };
            }
        }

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

        public override List<DocumentType> FiscalDocumentTypes
        {
            get
            {
                // A new list is built on every read, so a caller that changes the returned list
                // does not affect later reads.
                return new List<DocumentType>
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
                // Every fiscal document type from the list above appears here as well. It sits
                // alongside types that are listed as supported but not as fiscal, such as
                // DeliveryNote, Inventory and ProformaInvoice.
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
                    DocumentType.PrintingReceipt
                };
            }
        }

        public override List<DocumentType> NotSupportedDocumentTypes
        {
            get
            {
                // None of these three types appears in either of the lists above.
                return new List<DocumentType>
                {
                    DocumentType.Invoice,
                    DocumentType.MiscellaneousNonFiscal,
                    DocumentType.PreliminaryReceipt
                };
            }
        }

        public override List<PaymentType> SupportedPaymentTypes
        {
            // Reuses the keys of the Bulgarian payment mapping, so a payment type added to that
            // dictionary becomes supported here too. The order follows the dictionary's
            // enumeration.
            get { return BulgarianValidation.SupportedPaymentsMapping.Keys.ToList(); }
        }

        public override List<PaymentType> NotSupportedPaymentTypes
        {
            // Names no payment type as explicitly unsupported.
            get { return new List<PaymentType>(); }
        }

        public override List<BusinessTransactionType> SupportedBusinessTransactionTypes
        {
            get
            {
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
            get
            {
                return new List<BusinessTransactionType>
                {
                    BusinessTransactionType.GrantGenuine,
                    BusinessTransactionType.GrantUnreal,
                    BusinessTransactionType.Tip,
                    BusinessTransactionType.CompanyTip,
                    BusinessTransactionType.DepositOnEmpties
                };
            }
        }

        public override System.Collections.ObjectModel.ReadOnlyCollection<Vat> SupportedVatDefinitions
        {
            // This is the shared collection from RomaniaValidation. Because it is a
            // ReadOnlyCollection, callers cannot add or remove definitions through it.
            get { return RomaniaValidation.SupportedVatDefinitions; }
        }

        public override bool CustomerDisplayMandatory
        {
            get { return true; }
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
            get { return "CloudArchiveRO"; }
        }

        public override bool SurchargesPossible
        {
            get { return true; }
        }

        public override bool TrainingModeAllowed
        {
            get { return false; }
        }

        /// <summary>
        /// Returning an empty list means this module adds no client validation errors of its own.
        /// </summary>
        protected override List<ValidationError> ValidateClientImplementation(FiscalClient client)
        {
            // No custom implementation is required.
            return new List<ValidationError>();
        }

        /// <summary>
        ///     Represents the tax free VAT definition for this country module.
        /// </summary>
        public override Vat TaxFreeVat
        {
            // Takes the first VAT definition whose VatIdentification is 4, which matches tax group
            // 4 in TaxGroupMapping. If RomaniaValidation holds no such definition, First throws
            // InvalidOperationException on every read.
            get { return RomaniaValidation.SupportedVatDefinitions.First(f => f.VatIdentification == 4); }
        }
    }
}
