/*
 * Declares the fixed fiscal settings for Hungary as overrides of a shared country-properties base.
 * They cover which document, payment, business-transaction and pay-out types are accepted or
 * refused, which VAT rates exist, how returns, reprints and daily closings behave, and how amounts
 * are shown. Payment types and VAT definitions are not listed here but read from the static tables
 * in HungarianValidation, so edits there change what this class reports. Most list and dictionary
 * properties are expression-bodied and build a new collection on each read, so a caller that edits
 * a returned collection does not affect later reads. Client validation only checks that the client
 * is present and Hungarian.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using NorleZo.Common.Validation;
using NorleZo.Fiscalisation.Configuration;
using NorleZo.Fiscalisation.Model;
using NorleZo.Fiscalisation.Model.Document;

namespace NorleZo.Fiscalisation.Implementation.Hungary
{
    // used for annotations
    public class HungarianFiscalisationRequiredAttribute : FiscalisationRequiredAttribute
    {
    }
    /// <summary>
    /// Closes the generic base over the Hungarian attribute type declared above; the class keeps no
    /// fields, so every answer comes from a property body or from the HungarianValidation tables.
    /// </summary>
    public class HungarianFiscalProperties : FiscalCountryPropertiesBase<HungarianFiscalisationRequiredAttribute>
    {
        #region Properties

        public override FiscalCountry FiscalCountry => FiscalCountry.Hungary;

        public override bool FiscalLineInterface => false;

        public override Version CountryModuleVersion => new Version(1, 0, 3);
        /// <summary>
        /// The document types treated as fiscal; every entry here also appears in
        /// SupportedDocumentTypes below.
        /// </summary>
        public override List<DocumentType> FiscalDocumentTypes => new List<DocumentType>
        {
            DocumentType.Receipt,
            DocumentType.Invoice,
            DocumentType.PayOut,
            DocumentType.PayIn,
            DocumentType.OpeningBalance,
            DocumentType.EndOfDay,
        };

        /// <summary>
        /// The inline Yes marks are notes only. Unmarked entries such as CashCheck, EndOfDay and
        /// NullReceipt sit in the same list and carry no flag beyond membership.
        /// </summary>
        public override List<DocumentType> SupportedDocumentTypes => new List<DocumentType>
        {
            //Fiscal
            DocumentType.Receipt, //Yes
            DocumentType.Invoice, //Yes
            DocumentType.PayIn, //Yes
            DocumentType.PayOut, //Yes

            //Non-Fiscal
            DocumentType.PreliminaryReceipt, //Yes

            //Reports
            DocumentType.OpeningBalance, //Yes
            DocumentType.CashCheck,
            DocumentType.EndOfDay,
            DocumentType.LongTermOrder, // Yes
            DocumentType.NullReceipt,
            DocumentType.PrintingReceipt,
        };

        /// <summary>
        /// A document type that is in neither this list nor SupportedDocumentTypes, such as a value
        /// added to the enum later, has no stated status in this class.
        /// </summary>
        public override List<DocumentType> NotSupportedDocumentTypes => new List<DocumentType>
        {
        //Fiscal
            DocumentType.DeliveryNote, //No
            DocumentType.ProformaInvoice, //No

            //Non-Fiscal
            DocumentType.CustomerOrder, //No
            DocumentType.Inventory, //No
            DocumentType.MiscellaneousNonFiscal, //No
            DocumentType.Purchase //No
        };

        /// <summary>
        /// Built from the keys of HungarianValidation.PaymentTypeDictionary on every read, so a
        /// payment type counts as supported as soon as it has a mapping there.
        /// </summary>
        public override List<PaymentType> SupportedPaymentTypes => HungarianValidation.PaymentTypeDictionary.Keys.ToList();

        /// <summary>
        /// Crypto has no key in PaymentTypeDictionary, which also keeps it out of the supported
        /// list above.
        /// </summary>
        public override List<PaymentType> NotSupportedPaymentTypes => new List<PaymentType>
        {
            PaymentType.Crypto
        };

        /// <summary>
        /// The global list of accepted transaction types; which document type may carry each one is
        /// decided separately by DocumentTypeBusinessTransactionTypeSupport.
        /// </summary>
        public override List<BusinessTransactionType> SupportedBusinessTransactionTypes => new List<BusinessTransactionType>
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
            BusinessTransactionType.PayIn,
        };

        /// <summary>
        /// The two grant types are the only refused ones, and neither has a row in any of the
        /// per-document tables below.
        /// </summary>
        public override List<BusinessTransactionType> NotSupportedBusinessTransactionTypes => new List<BusinessTransactionType>
        {
            BusinessTransactionType.GrantUnreal,
            BusinessTransactionType.GrantGenuine
        };

        public override List<PayOutType> SupportedPayOutTypes => new List<PayOutType>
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
        /// Empty, so no pay-out type is explicitly refused.
        /// </summary>
        public override List<PayOutType> NotSupportedPayOutTypes => new List<PayOutType>();

        /// <summary>
        /// Returns the same read-only collection instance held by HungarianValidation instead of
        /// building a new list, unlike the list properties above.
        /// </summary>
        public override ReadOnlyCollection<Vat> SupportedVatDefinitions => HungarianValidation.SupportedVatDefinitions;

        /// <summary>
        /// Maps each document type to a table saying which transaction types it may carry (true) or
        /// must not carry (false). Receipt, PreliminaryReceipt, LongTermOrder, Invoice and
        /// DeliveryNote share one pattern: Revenue, both voucher types and DepositOnEmpties are
        /// allowed. PayIn allows MoneyTransfer, PayIn, Deposit, Tip and CompanyTip. PayOut allows
        /// MoneyTransfer, PayOut, Deposit and CashDifference. OpeningBalance allows only
        /// MoneyTransfer. EndOfDay maps to null instead of a table, and any document type without a
        /// key is simply absent.
        /// </summary>
        public override Dictionary<DocumentType, Dictionary<BusinessTransactionType, bool>> DocumentTypeBusinessTransactionTypeSupport => new Dictionary<DocumentType, Dictionary<BusinessTransactionType, bool>>
        {
            { DocumentType.Receipt, new Dictionary<BusinessTransactionType, bool>
                {
                    { BusinessTransactionType.Revenue, true },
                    { BusinessTransactionType.SinglePurposeVoucher, true },
                    { BusinessTransactionType.MultiPurposeVoucher, true },
                    { BusinessTransactionType.DepositOnEmpties, true },
                    { BusinessTransactionType.Tip, false },
                    { BusinessTransactionType.CompanyTip, false },
                    { BusinessTransactionType.Deposit, false },
                    { BusinessTransactionType.MoneyTransfer, false },
                    { BusinessTransactionType.PayIn, false },
                    { BusinessTransactionType.PayOut, false },
                    { BusinessTransactionType.CashDifference, false },
                } },
            { DocumentType.PreliminaryReceipt, new Dictionary<BusinessTransactionType, bool>
                {
                    { BusinessTransactionType.Revenue, true },
                    { BusinessTransactionType.SinglePurposeVoucher, true },
                    { BusinessTransactionType.MultiPurposeVoucher, true },
                    { BusinessTransactionType.DepositOnEmpties, true },
                    { BusinessTransactionType.Tip, false },
                    { BusinessTransactionType.CompanyTip, false },
                    { BusinessTransactionType.Deposit, false },
                    { BusinessTransactionType.MoneyTransfer, false },
                    { BusinessTransactionType.PayIn, false },
                    { BusinessTransactionType.PayOut, false },
                    { BusinessTransactionType.CashDifference, false },
                } },
            { DocumentType.LongTermOrder, new Dictionary<BusinessTransactionType, bool>
                {
                    { BusinessTransactionType.Revenue, true },
                    { BusinessTransactionType.SinglePurposeVoucher, true },
                    { BusinessTransactionType.MultiPurposeVoucher, true },
                    { BusinessTransactionType.DepositOnEmpties, true },
                    { BusinessTransactionType.Tip, false },
                    { BusinessTransactionType.CompanyTip, false },
                    { BusinessTransactionType.Deposit, false },
                    { BusinessTransactionType.MoneyTransfer, false },
                    { BusinessTransactionType.PayIn, false },
                    { BusinessTransactionType.PayOut, false },
                    { BusinessTransactionType.CashDifference, false },
                } },
            { DocumentType.Invoice, new Dictionary<BusinessTransactionType, bool>
                {
                    { BusinessTransactionType.Revenue, true },
                    { BusinessTransactionType.SinglePurposeVoucher, true },
                    { BusinessTransactionType.MultiPurposeVoucher, true },
                    { BusinessTransactionType.DepositOnEmpties, true },
                    { BusinessTransactionType.Tip, false },
                    { BusinessTransactionType.CompanyTip, false },
                    { BusinessTransactionType.Deposit, false },
                    { BusinessTransactionType.MoneyTransfer, false },
                    { BusinessTransactionType.PayIn, false },
                    { BusinessTransactionType.PayOut, false },
                    { BusinessTransactionType.CashDifference, false },
                } },
            { DocumentType.DeliveryNote, new Dictionary<BusinessTransactionType, bool>
                {
                    { BusinessTransactionType.Revenue, true },
                    { BusinessTransactionType.SinglePurposeVoucher, true },
                    { BusinessTransactionType.MultiPurposeVoucher, true },
                    { BusinessTransactionType.DepositOnEmpties, true },
                    { BusinessTransactionType.Tip, false },
                    { BusinessTransactionType.CompanyTip, false },
                    { BusinessTransactionType.Deposit, false },
                    { BusinessTransactionType.MoneyTransfer, false },
                    { BusinessTransactionType.PayIn, false },
                    { BusinessTransactionType.PayOut, false },
                    { BusinessTransactionType.CashDifference, false },
                } },
            { DocumentType.PayIn, new Dictionary<BusinessTransactionType, bool>
                {
                    { BusinessTransactionType.MoneyTransfer, true },
                    { BusinessTransactionType.PayIn, true },
                    { BusinessTransactionType.Deposit, true },
                    { BusinessTransactionType.Tip, true }, // also support for Money Transfer BusinessTransactionType
                    { BusinessTransactionType.CompanyTip, true }, // also support for Money Transfer BusinessTransactionType
                    { BusinessTransactionType.Revenue, false },
                    { BusinessTransactionType.SinglePurposeVoucher, false },
                    { BusinessTransactionType.MultiPurposeVoucher, false },
                    { BusinessTransactionType.DepositOnEmpties, false },
                    { BusinessTransactionType.PayOut, false },
                    { BusinessTransactionType.CashDifference, false },
                } },
            { DocumentType.OpeningBalance, new Dictionary<BusinessTransactionType, bool>
                {
                    { BusinessTransactionType.MoneyTransfer, true },
                    { BusinessTransactionType.PayIn, false },
                    { BusinessTransactionType.Deposit, false },
                    { BusinessTransactionType.Revenue, false },
                    { BusinessTransactionType.SinglePurposeVoucher, false },
                    { BusinessTransactionType.MultiPurposeVoucher, false },
                    { BusinessTransactionType.DepositOnEmpties, false },
                    { BusinessTransactionType.Tip, false },
                    { BusinessTransactionType.CompanyTip, false },
                    { BusinessTransactionType.PayOut, false },
                    { BusinessTransactionType.CashDifference, false },
                } },
            { DocumentType.PayOut, new Dictionary<BusinessTransactionType, bool>
                {
                    { BusinessTransactionType.MoneyTransfer, true },
                    { BusinessTransactionType.PayOut, true },
                    { BusinessTransactionType.Deposit, true },
                    { BusinessTransactionType.CashDifference, true },
                    { BusinessTransactionType.Revenue, false },
                    { BusinessTransactionType.SinglePurposeVoucher, false },
                    { BusinessTransactionType.MultiPurposeVoucher, false },
                    { BusinessTransactionType.DepositOnEmpties, false },
                    { BusinessTransactionType.Tip, false },
                    { BusinessTransactionType.CompanyTip, false },
                    { BusinessTransactionType.PayIn, false },
                } },
            { DocumentType.EndOfDay, null },
        };

        public override bool CustomerDisplayMandatory => true;
        public override bool AuditLogMandatory => false;

        public override bool MustRecordDocumentReprint => false;
        /// <summary>
        /// Reprints use the Terminal domain, whereas returns use Organization through
        /// ReturnDomainAllowed; the two settings are independent of each other.
        /// </summary>
        public override ReceiptDomain ReprintAllowedDomain => ReceiptDomain.Terminal;
        public override bool MustSendClosingPerDay => true;
        public override int MaximumHourIntervalForClosing => 24;
        public override ReturnAndSaleBehavior ReturnAndSaleBehavior => ReturnAndSaleBehavior.MultiReceipt;


        /// <summary>
        /// Gets the setting if the current country allows multiple return references or only single
        /// </summary>
        public override ReturnReferenceBehavior ReturnReferenceBehavior => ReturnReferenceBehavior.Single;

        public override ReceiptDomain ReturnDomainAllowed => ReceiptDomain.Organization;


        public override bool PrintFiscalDocumentNumber => true;

        public override string GetCloudArchiveAccessLicense => "CloudArchiveHU";

        /// <summary>
        /// Picks the VAT entry with VatIdentification 5, the "Zero (AJT) 0%" definition. Entry 6 is
        /// also 0% but is never returned here. First throws InvalidOperationException if no entry
        /// has identification 5, so removing or renumbering it breaks every read of this property.
        /// </summary>
        public override Vat TaxFreeVat => HungarianValidation.SupportedVatDefinitions.First(f => f.VatIdentification == 5);
        #endregion

        /// <summary>
        /// Zero decimal places for amounts in this country; this setting is separate from the
        /// two-place rounding done by HungarianValidation.GetMiddlewareAmount.
        /// </summary>
        public override int AmountDecimalPlaces => 0;

        /// <summary>
        /// Hungary adds no client checks of its own. After the two guard clauses the result is
        /// always an empty list, so a wrong client is reported only through an exception.
        /// </summary>
        protected override List<ValidationError> ValidateClientImplementation(FiscalClient client)
        {

            // A null client throws ArgumentNullException rather than producing a ValidationError
            // entry.
            if (client == null)
                throw new ArgumentNullException(nameof(client));
            // A client of any other country also throws, here ArgumentException, instead of adding
            // an entry to the returned list.
            if (client.FiscalCountry != FiscalCountry.Hungary)
                throw new ArgumentException("Client is not a hungarian client.");

            // The list is created fresh on each call, so a caller can add its own errors to it
            // without affecting other calls.
            var validationErrors = new List<ValidationError>();

            return validationErrors;
        }

        public override bool SurchargesPossible => true;

        public override bool TrainingModeAllowed => false;

        /// <summary>
        /// The constructor does no work; every setting is computed when it is read.
        /// </summary>
        public HungarianFiscalProperties()
        {
        }

    }
}
