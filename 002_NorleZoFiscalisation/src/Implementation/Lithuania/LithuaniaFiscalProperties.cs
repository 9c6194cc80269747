/*
 * Describes what the Lithuanian fiscal module supports: document, payment and business transaction
 * types, behaviour flags and VAT definitions taken from LithuaniaValidation. Unlike Italy, it
 * splits payment types between supported and unsupported lists, requires a closing each day,
 * records reprints and allows training mode. Client validation adds no rules of its own, so every
 * client passes it.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using NorleZo.Fiscalisation.Configuration;
using NorleZo.Fiscalisation.Model;
using NorleZo.Fiscalisation.Model.Document;
using System;
using NorleZo.Common.Validation;

namespace NorleZo.Fiscalisation.Implementation.Lithuania
{
    public class LithuaniaFiscalProperties : FiscalCountryPropertiesBase<LithuaniaFiscalisationRequiredAttribute>
    {
        public override FiscalCountry FiscalCountry => FiscalCountry.Lithuania;
        public override Version CountryModuleVersion => new Version("0.9.3");
        public override bool FiscalLineInterface => false;
        public override bool CustomerDisplayMandatory => false;
        public override bool MustSendClosingPerDay => true;
        public override int MaximumHourIntervalForClosing => -1;
        public override ReturnAndSaleBehavior ReturnAndSaleBehavior => ReturnAndSaleBehavior.MultiReceipt;
        public override ReceiptDomain ReturnDomainAllowed => ReceiptDomain.All;
        public override ReturnReferenceBehavior ReturnReferenceBehavior => ReturnReferenceBehavior.Multiple;
        public override bool PrintFiscalDocumentNumber => false;
        /// <summary>
        /// Italy keeps the base class value here, while Lithuania sets EndOfDay; the base class
        /// decides how the value is used.
        /// </summary>
        public override DocumentType StartDocumentType => DocumentType.EndOfDay;

        /// <summary>
        /// Only receipts count as fiscal documents, though ten document types are supported. Each
        /// list is rebuilt on every read.
        /// </summary>
        public override List<DocumentType> FiscalDocumentTypes => new List<DocumentType>()
        {
            DocumentType.Receipt
        };


        /// <summary>
        /// Unlike Italy, ProformaInvoice and PreliminaryReceipt are supported here. This list and
        /// the unsupported list below share no entries.
        /// </summary>
        public override List<DocumentType> SupportedDocumentTypes => new List<DocumentType>()
        {
            DocumentType.OpeningBalance,
            DocumentType.Receipt,
            DocumentType.PayIn,
            DocumentType.PayOut,
            DocumentType.EndOfDay,
            DocumentType.Invoice,
            DocumentType.ProformaInvoice,
            DocumentType.PreliminaryReceipt,
            DocumentType.CashCheck,
            DocumentType.NullReceipt
        };


        public override List<DocumentType> NotSupportedDocumentTypes => new List<DocumentType>()
        {
            DocumentType.LongTermOrder,
            DocumentType.DeliveryNote,
            DocumentType.CustomerOrder,
            DocumentType.Inventory,
            DocumentType.Purchase,
            DocumentType.PrintingReceipt
        };


        /// <summary>
        /// Nine payment types are accepted and six are listed as unsupported; CreditNote appears in
        /// neither list.
        /// </summary>
        public override List<PaymentType> SupportedPaymentTypes => new List<PaymentType>()
        {
            PaymentType.Cash,
            PaymentType.EcCard,
            PaymentType.SinglePurposeVoucher,
            PaymentType.MultiPurposeVoucher,
            PaymentType.CreditCard,
            PaymentType.CustomerCard,
            PaymentType.Loyalty,
            PaymentType.Crypto,
            PaymentType.Deposit
        };

        public override List<PaymentType> NotSupportedPaymentTypes => new List<PaymentType>()
        {
            PaymentType.PaymentProvider,
            PaymentType.NoCash,
            PaymentType.None,
            PaymentType.BankAccount,
            PaymentType.Check,
            PaymentType.MobilePhoneApps
        };


        /// <summary>
        /// Tip, DepositOnEmpties and MultiPurposeVoucher are supported here, though Italy lists
        /// them as unsupported. Only CompanyTip and the two grant types are excluded.
        /// </summary>
        public override List<BusinessTransactionType> SupportedBusinessTransactionTypes => new List<BusinessTransactionType>()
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


        public override List<BusinessTransactionType> NotSupportedBusinessTransactionTypes => new List<BusinessTransactionType>()
        {
            BusinessTransactionType.CompanyTip,
            BusinessTransactionType.GrantGenuine,
            BusinessTransactionType.GrantUnreal
        };

        public override bool AuditLogMandatory => false;
        /// <summary>
        /// Reprints must be recorded and may be made in any receipt domain, whereas Italy allows
        /// them only on the terminal and does not record them.
        /// </summary>
        public override bool MustRecordDocumentReprint => true;
        public override ReceiptDomain ReprintAllowedDomain => ReceiptDomain.All;
        public override bool SurchargesPossible => true;
        public override bool TrainingModeAllowed => true;

        public override string GetCloudArchiveAccessLicense => "CloudArchiveLT";

        public override ReadOnlyCollection<Vat> SupportedVatDefinitions => LithuaniaValidation.SupportedVatDefinitions;
        /// <summary>
        /// Picks the entry with VatIdentification 10, which is the 0% rate. First throws
        /// InvalidOperationException if that entry is missing from LithuaniaValidation.
        /// </summary>
        public override Vat TaxFreeVat => LithuaniaValidation.SupportedVatDefinitions.First(f => f.VatIdentification == 10);

        /// <summary>
        /// Returns a new empty list for every client, including null, since nothing here reads the
        /// argument; Italy's version throws for null instead.
        /// </summary>
        protected override List<ValidationError> ValidateClientImplementation(FiscalClient client)
        {
            List<ValidationError> validationErrors = new List<ValidationError>();
            return validationErrors;
        }
    }
}
