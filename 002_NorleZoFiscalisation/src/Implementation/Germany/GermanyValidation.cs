/*
 * Checks a fiscal document, the client that issues it and a TSE signing response against German
 * fiscal rules, and reports each problem as a DocumentValidationError in a list instead of
 * throwing. ValidateDocument is the main entry point. It checks the user and the fiscal client,
 * then, for every document type except end-of-day, the header, partner, payments, document
 * reference and each position through ValidatePosition. The read-only tables at the top set which
 * document types, buyer classifications, VAT identifications, business transaction types and
 * payment types are accepted, and map them to the German taxonomy enums. ValidateTseSecurity is a
 * separate check for a signing response; ValidateDocument does not call it.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using NorleZo.Common;
using NorleZo.Common.Validation;
using NorleZo.Fiscalisation.Configuration;
using NorleZo.Fiscalisation.Implementation.Germany.Taxonomy;
using NorleZo.Fiscalisation.Model;
using NorleZo.Fiscalisation.Model.Document;
using CashRegister = NorleZo.Fiscalisation.Configuration.CashRegister;
using ReferenceType = NorleZo.Fiscalisation.Model.Document.ReferenceType;
using User = NorleZo.Fiscalisation.Model.User;

namespace NorleZo.Fiscalisation.Implementation.Germany
{
    /// <summary>
    /// Stateless holder of the German rule tables and validators; every member is static, and the
    /// tables are read-only wrappers, so nothing here changes after type initialisation.
    /// </summary>
    public static class GermanyValidation
    {
        /// <summary>
        /// Source tag passed to header-level errors and to some header warnings. Payment and
        /// position errors put caption, amount or position text in that slot instead, and the
        /// Partner and Notes warnings use the constructor without a source.
        /// </summary>
        private const string ValidationErrorSource = "TrustedFiscalModuleGermany";

        private static readonly System.DateTime MaxDateEmpty = new System.DateTime(2199, 12, 31);

        /// <summary>
        /// The keys are the document types with a German transaction mapping: four map to Beleg,
        /// LongTermOrder to AvBestellung and NullReceipt to AvSonstige. EndOfDay is not a key here;
        /// SupportedDocumentTypes adds it separately.
        /// </summary>
        public static readonly ReadOnlyDictionary<DocumentType, TransactionType> SupportedDocumentTypesMapping =
            new ReadOnlyDictionary<DocumentType, TransactionType>(
                new Dictionary<DocumentType, TransactionType>
                {
                    {DocumentType.Receipt, TransactionType.Beleg},
                    {DocumentType.PayIn, TransactionType.Beleg},
                    {DocumentType.OpeningBalance, TransactionType.Beleg},
                    {DocumentType.PayOut, TransactionType.Beleg},
                    {DocumentType.LongTermOrder, TransactionType.AvBestellung},
                    {DocumentType.NullReceipt, TransactionType.AvSonstige}
                });

        /// <summary>
        /// Builds a new list on every read, so callers can change the result without touching the
        /// mapping. ValidateDocument reads it once per call, which costs one small allocation each
        /// time.
        /// </summary>
        public static List<DocumentType> SupportedDocumentTypes
        {
            get
            {
                var types = SupportedDocumentTypesMapping
                    .Keys
                    .ToList();
                // EndOfDay is accepted as a document type but has no transaction mapping, so it is
                // appended after the mapped keys.
                types.Add(DocumentType.EndOfDay);
                return types;
            }
        }


        /// <summary>
        /// Keys are the exact strings accepted in Partner.PartnerClassification. The dictionary
        /// uses the default string comparer, so lookups are case-sensitive: "Staff" matches,
        /// "staff" does not.
        /// </summary>
        public static readonly ReadOnlyDictionary<string, BuyerType> SupportedBuyerTypeMapping =
            new ReadOnlyDictionary<string, BuyerType>(
                new Dictionary<string, BuyerType>
                {
                    {"Staff", BuyerType.Mitarbeiter},
                    {"Customer", BuyerType.Kunde}
                });

        /// <summary>
        ///     Vat definition with validity dates.
        /// </summary>
        public static readonly ReadOnlyCollection<Vat> SupportedVatDefinitions = new ReadOnlyCollection<Vat>(
            new List<Vat>
            {
                //valid until 30-06-2020
                new Vat
                {
                    // Several entries share one VatIdentification and differ only by validity
                    // window. The payment check in ValidateDocument uses the booking date to pick
                    // the first entry, in list order, whose window contains that date. Entries
                    // without ValidFrom or ValidTo rely on the defaults of those Vat properties.
                    VatIdentification = 1,
                    VatPercent = 19.0M,
                    Caption = "Regelsteuersatz",
                    ValidTo = new System.DateTime(2020, 06, 30)
                },
                //valid from 01-07-2020 to 31-12-2020
                new Vat
                {
                    VatIdentification = 1,
                    VatPercent = 16.0M,
                    Caption = "Regelsteuersatz",
                    ValidFrom = new System.DateTime(2020, 07, 01),
                    ValidTo = new System.DateTime(2020, 12, 31)
                },

                //valid from 01-01-2021
                new Vat
                {
                    VatIdentification = 1,
                    VatPercent = 19.0M,
                    Caption = "Regelsteuersatz",
                    ValidFrom = new System.DateTime(2021, 01, 01)
                },

                //valid until 30-06-2020
                new Vat
                {
                    VatIdentification = 2,
                    VatPercent = 7.0M,
                    Caption = "Ermäßigter Steuersatz",
                    ValidTo = new System.DateTime(2020, 06, 30)
                },

                //valid from 01-07-2020 to 31-12-2020
                new Vat
                {
                    VatIdentification = 2,
                    VatPercent = 5.0M,
                    Caption = "Ermäßigter Steuersatz",
                    ValidFrom = new System.DateTime(2020, 07, 01),
                    ValidTo = new System.DateTime(2020, 12, 31)
                },

                //valid from 01-01-2021 to 30-06-2021
                new Vat
                {
                    VatIdentification = 2,
                    VatPercent = 5.0M,
                    Caption = "Ermäßigter Steuersatz",
                    ValidFrom = new System.DateTime(2021, 01, 01),
                    ValidTo = new System.DateTime(2021, 06, 30)
                },
                new Vat
                {
                    VatIdentification = 2,
                    VatPercent = 7.0M,
                    Caption = "Ermäßigter Steuersatz",
                    ValidFrom = new System.DateTime(2021, 01, 01),
                    ValidTo = new System.DateTime(2021, 06, 30)
                },

                //valid from 01-07-2021
                new Vat
                {
                    VatIdentification = 2,
                    VatPercent = 7.0M,
                    Caption = "Ermäßigter Steuersatz",
                    ValidFrom = new System.DateTime(2021, 07, 01)
                },
                new Vat
                {
                    VatIdentification = 3,
                    VatPercent = 10.7M,
                    Caption = "Durchschnittsatz (§ 24 Abs. 1 Nr. 3 UStG) übrige Fälle"
                },
                new Vat
                {
                    VatIdentification = 4,
                    VatPercent = 5.5M,
                    Caption = "Durchschnittsatz (§ 24 Abs. 1 Nr. 1 UStG)"
                },
                new Vat
                {
                    VatIdentification = 5,
                    VatPercent = 0M,
                    Caption = "Nicht Steuerbar"
                },
                new Vat
                {
                    VatIdentification = 6,
                    VatPercent = 0M,
                    Caption = "Umsatzsteuerfrei"
                },
                new Vat
                {
                    VatIdentification = 7,
                    VatPercent = 0M,
                    Caption = "UmsatzsteuerNichtErmittelbar"
                }
            });

        /// <summary>
        /// Maps the business transaction types set on positions to German business case codes. The
        /// two voucher types map to the purchase (Kauf) cases here; redeeming a voucher as a
        /// payment is covered by PaymentTypesConvertToBusinessCaseTypes.
        /// </summary>
        public static readonly ReadOnlyDictionary<BusinessTransactionType, BusinessCaseType>
            SupportedBusinessTypesMapping =
                new ReadOnlyDictionary<BusinessTransactionType, BusinessCaseType>(
                    new Dictionary<BusinessTransactionType, BusinessCaseType>
                    {
                        {BusinessTransactionType.MoneyTransfer, BusinessCaseType.Geldtransit},
                        {BusinessTransactionType.PayIn, BusinessCaseType.Einzahlung},
                        {BusinessTransactionType.PayOut, BusinessCaseType.Auszahlung},
                        {BusinessTransactionType.CashDifference, BusinessCaseType.DifferenzSollIst},
                        {BusinessTransactionType.Revenue, BusinessCaseType.Umsatz},
                        {BusinessTransactionType.Tip, BusinessCaseType.TrinkgeldAn},
                        {BusinessTransactionType.CompanyTip, BusinessCaseType.TrinkgeldAg},
                        {BusinessTransactionType.GrantGenuine, BusinessCaseType.ZuschussEcht},
                        {BusinessTransactionType.GrantUnreal, BusinessCaseType.ZuschussUnecht},
                        {BusinessTransactionType.DepositOnEmpties, BusinessCaseType.Pfand},
                        {BusinessTransactionType.MultiPurposeVoucher, BusinessCaseType.MehrzweckgutscheinKauf},
                        {BusinessTransactionType.SinglePurposeVoucher, BusinessCaseType.EinzweckgutscheinKauf},
                        {BusinessTransactionType.Deposit, BusinessCaseType.Anzahlungseinstellung}
                    });

        /// <summary>
        /// Maps the payment types to German payment kinds; many distinct types (vouchers, bank
        /// account, cheque, loyalty, crypto, NoCash) collapse to Unbar. PaymentType.Deposit has no
        /// entry here and appears only in PaymentTypesConvertToBusinessCaseTypes.
        /// </summary>
        public static readonly ReadOnlyDictionary<PaymentType, TypeEnum>
            SupportedPaymentTypesMapping =
                new ReadOnlyDictionary<PaymentType, TypeEnum>(
                    new Dictionary<PaymentType, TypeEnum>
                    {
                        {PaymentType.Cash, TypeEnum.Bar},
                        {PaymentType.EcCard, TypeEnum.EcKarte},
                        {PaymentType.PaymentProvider, TypeEnum.ElZahlungsdienstleister},
                        {PaymentType.SinglePurposeVoucher, TypeEnum.Unbar},
                        {PaymentType.MultiPurposeVoucher, TypeEnum.Unbar},
                        {PaymentType.CreditCard, TypeEnum.Kreditkarte},
                        {PaymentType.NoCash, TypeEnum.Unbar},
                        {PaymentType.None, TypeEnum.Keine},
                        {PaymentType.BankAccount, TypeEnum.Unbar},
                        {PaymentType.Cheque, TypeEnum.Unbar},
                        {PaymentType.MobilePhoneApps, TypeEnum.ElZahlungsdienstleister},
                        {PaymentType.CustomerCard, TypeEnum.GuthabenKarte},
                        {PaymentType.Loyalty, TypeEnum.Unbar},
                        {PaymentType.Crypto, TypeEnum.Unbar}
                    });

        /// <summary>
        /// Payment types that stand for redeeming a deposit or voucher rather than ordinary
        /// payment. ValidateDocument requires a VatIdentification on any payment whose type is one
        /// of these three keys.
        /// </summary>
        public static readonly ReadOnlyDictionary<PaymentType, BusinessCaseType>
            PaymentTypesConvertToBusinessCaseTypes =
                new ReadOnlyDictionary<PaymentType, BusinessCaseType>(
                    new Dictionary<PaymentType, BusinessCaseType>
                    {
                        {PaymentType.Deposit, BusinessCaseType.Anzahlungsaufloesung},
                        {PaymentType.MultiPurposeVoucher, BusinessCaseType.MehrzweckgutscheinEinloesung},
                        {PaymentType.SinglePurposeVoucher, BusinessCaseType.EinzweckgutscheinEinloesung}
                    });


        /// <summary>
        /// Collects every error and warning in one pass instead of stopping at the first, so the
        /// caller gets the full list. An empty list means no findings; warnings and errors are told
        /// apart by their ErrorLevel.
        /// </summary>
        public static List<DocumentValidationError> ValidateDocument(Document document)
        {
            // Created here and returned at the end; the private and internal validators append to
            // it and never replace it.
            List<DocumentValidationError> retVal = new List<DocumentValidationError>();
            // A null document yields exactly one header error, and no other check runs because
            // they all dereference the document.
            if (document == null)
            {
                retVal.Add(new DocumentValidationError(ErrorLevel.Error, DocumentLevel.Header,
                    "document must be set.", ValidationErrorSource));
            }
            else
            {
                // User and fiscal client are checked for every non-null document, end-of-day
                // included, before the type-specific branch below.
                ValidateUser(retVal, document.User);
                ValidateFiscalClient(retVal, document.FiscalClient);

                // End-of-day documents skip every check in this block: header fields, partner,
                // payments, reference and positions.
                if (document.DocumentType != DocumentType.EndOfDay)
                {
                    // Inside this branch EndOfDay is already excluded, so in effect this checks
                    // membership in the mapping keys.
                    if (!SupportedDocumentTypes.Contains(document.DocumentType))
                        retVal.Add(_GetHeaderError($"Document type '{document.DocumentType}' not supported."));

                    if (string.IsNullOrEmpty(document.DocumentId))
                        retVal.Add(_GetHeaderError("DocumentId must be set."));

                    // Activator.CreateInstance builds a default value of the same type; for a date
                    // struct that is the unset default, so a date never assigned is flagged.
                    if (document.CreateDate.Equals(System.Activator.CreateInstance(document.CreateDate.GetType())))
                        retVal.Add(_GetHeaderError("CreateDate must be set."));

                    if (document.BookDate.Equals(System.Activator.CreateInstance(document.BookDate.GetType())))
                        retVal.Add(_GetHeaderError("BookDate must be set."));

                    // Only negative numbers trigger this, and only as a warning, so zero passes
                    // and the document stays usable.
                    if (document.FiscalDocumentNumber < 0)
                        retVal.Add(new DocumentValidationError(ErrorLevel.Warning, DocumentLevel.Header,
                            "FiscalDocumentNumber must be greater 0, you have to call CreateDocument before using StoreDocument.",
                            ValidationErrorSource));

                    if (document.FiscalDocumentRevision < 0)
                        retVal.Add(new DocumentValidationError(ErrorLevel.Warning, DocumentLevel.Header,
                            "FiscalDocumentRevision must be greater 0, you have to call CreateDocument before using StoreDocument.",
                            ValidationErrorSource));

                    // ValidateUser above already reports a null user or an empty Id. A missing
                    // user therefore appears twice in the result, once from each check.
                    if (document.User == null)
                        retVal.Add(_GetHeaderError("User must be set"));
                    else
                    {
                        if (string.IsNullOrEmpty(document.User.Id))
                            retVal.Add(_GetHeaderError("User.Id must be set"));
                    }

                    // Partner validations
                    if ((document.Partner == null) &&
                        System.Math.Abs(document.Positions.Where(w => w.Type.In(DocumentPositionType.Item, DocumentPositionType.Booking))
                            .Cast<DocumentPositionVatPosition>().Sum(s => s.GrossValue)) > Document.SmallAmountInvoiceMaxAmount &&
                        document.DocumentType.In(DocumentType.Invoice, DocumentType.Receipt))
                        retVal.Add(new DocumentValidationError(ErrorLevel.Warning, DocumentLevel.Header,
                            string.Format("{0} should be set when total amount is greater than {1} EUR.",
                                nameof(document.Partner), Document.SmallAmountInvoiceMaxAmount)));

                    // A partner is optional, but once given it must be a Customer and carry an Id,
                    // Caption, PostalCode and a known classification.
                    if (document.Partner != null)
                    {
                        if (document.Partner.PartnerType != PartnerType.Customer)
                            retVal.Add(_GetHeaderError(string.Format("{0}.{1} must be {2}",
                                nameof(document.Partner), nameof(document.Partner.PartnerType),
                                PartnerType.Customer)));

                        if (string.IsNullOrEmpty(document.Partner.Id))
                            retVal.Add(_GetHeaderError("Partner.Id must be set"));

                        if (string.IsNullOrEmpty(document.Partner.Caption))
                            retVal.Add(_GetHeaderError("Partner.Caption must be set"));

                        if (string.IsNullOrEmpty(document.Partner.PostalCode))
                            retVal.Add(_GetHeaderError("Partner.PostalCode must be set"));

                        // Null is tested first because ContainsKey throws on a null key. The
                        // message joins the dictionary's key/value pairs, which print in the form
                        // "[Staff, Mitarbeiter]".
                        if (document.Partner.PartnerClassification == null ||
                            !SupportedBuyerTypeMapping.ContainsKey(document.Partner.PartnerClassification))
                            retVal.Add(_GetHeaderError("Partner.PartnerClassification must be of type '" +
                                                       string.Join(", ", SupportedBuyerTypeMapping) + "'."));
                    }

                    // The null-conditional makes the comparison false for null notes, so only
                    // notes longer than 255 characters give a warning.
                    if (document.Notes?.Length > 255)
                        retVal.Add(new DocumentValidationError(ErrorLevel.Warning, DocumentLevel.Header,
                            "Notes will be shorten (maxlength = 255)"));

                    // Date used to choose the VAT definition for every payment below.
                    var dateToValidate = document.BookDate.DateTime;

                    // A cancellation is checked against the rate that applied on the original
                    // document's book date. A cancellation booked after a rate change then still
                    // accepts the old percentage. This uses the reference even when its
                    // ReferenceType is not Cancellation.
                    if (document.CancellationDocument && document.DocumentReference != null)
                    {
                        dateToValidate = document.DocumentReference.DocumentBookDate.DateTime;
                    }

                    // A null Payments collection is allowed and skips all payment checks.
                    if (document.Payments != null)
                    {
                        foreach (var payment in document.Payments)
                        {
                            // Null, empty and over-length captions all give the same error; 60
                            // characters is the largest accepted length.
                            if (string.IsNullOrEmpty(payment.Caption) || payment.Caption.Length > 60)
                                retVal.Add(_GetPaymentError(
                                    "Payment caption must be at least 1 and max 60 characters long.",
                                    payment.Caption,
                                    payment.Amount));

                            if (string.IsNullOrEmpty(payment.CurrencyIsoCode))
                            {
                                retVal.Add(_GetPaymentError("CurrencyIsoCode in payment row must be set",
                                    payment.Caption,
                                    payment.Amount));
                            }
                            else
                            {
                                // A code that is set but unknown to ValidationHelper.GetCurrency
                                // is a separate error from a missing code.
                                if (!IsValidCurrencyCode(payment.CurrencyIsoCode))
                                    retVal.Add(
                                        _GetPaymentError("CurrencyIsoCode is not valid", payment.Caption,
                                            payment.Amount));
                            }

                            // The VAT checks form one chain, and each payment gets at most one VAT
                            // error. A missing VatPercent is reported first, then a missing
                            // TaxValue, then an identification absent from the table, then no
                            // definition valid on the date, then a wrong percentage.
                            if (payment.VatIdentification != null)
                            {
                                if (payment.VatPercent == null)
                                {
                                    retVal.Add(_GetPaymentError(
                                        $"When setting {nameof(payment.VatIdentification)} property {nameof(payment.VatPercent)} must also be set.",
                                        payment.Caption,
                                        payment.Amount));
                                }
                                else if (payment.TaxValue == null)
                                {
                                    retVal.Add(_GetPaymentError(
                                        $"When setting {nameof(payment.VatIdentification)} property {nameof(payment.TaxValue)} must also be set.",
                                        payment.Caption,
                                        payment.Amount));
                                }
                                else if (SupportedVatDefinitions.Count(c =>
                                    c.VatIdentification == payment.VatIdentification) > 0)
                                {
                                    // FirstOrDefault returns the first entry in table order whose
                                    // window contains dateToValidate, so where windows overlap the
                                    // earlier entry wins.
                                    var vatDefinition = SupportedVatDefinitions.FirstOrDefault(f =>
                                        f.VatIdentification == payment.VatIdentification &&
                                        dateToValidate >= f.ValidFrom && dateToValidate <= f.ValidTo);

                                    if (vatDefinition == null)
                                        retVal.Add(_GetPaymentError(
                                            string.Format("Vat identification with number {0} and percentage {1:0.00} is not supported at date {2}.",
                                                payment.VatIdentification, payment.VatPercent, dateToValidate),
                                            payment.Caption,
                                            payment.Amount));
                                    else
                                    if (!vatDefinition.SkipVatPercentageValidation && !vatDefinition.VatPercents.Contains(payment.VatPercent.Value))
                                        retVal.Add(_GetPaymentError(
                                            string.Format("VatIdentification with number {0} has incorrect percentage of {1}. Correct percentage are {2}",
                                                payment.VatIdentification, payment.VatPercent,
                                                string.Join(",",
                                                    vatDefinition.VatPercents.Select(d => d.ToString()))),
                                            payment.Caption,
                                            payment.Amount));
                                }
                                else
                                    retVal.Add(_GetPaymentError("Vat identification with number " +
                                                                payment.VatIdentification + " is not supported.",
                                        payment.Caption,
                                        payment.Amount));
                            }
                            else
                            {
                                // Without a VatIdentification, only deposit and voucher redemption
                                // payments are rejected; any other payment type, or a null
                                // PaymentType, passes.
                                if (payment.PaymentType != null &&
                                    PaymentTypesConvertToBusinessCaseTypes.ContainsKey(
                                        payment.PaymentType.Value))
                                    retVal.Add(_GetPaymentError(
                                        $"When using payment type {payment.PaymentType} you must set {nameof(payment.VatIdentification)}.",
                                        payment.Caption,
                                        payment.Amount));
                            }
                        }
                    }

                    // DocumentReference validations inkl. Cancellation
                    if (document.DocumentReference != null)
                    {
                        // Only a Cancellation reference is validated. It needs the referenced
                        // DocumentId and a non-default DocumentBookDate, the same default test
                        // used for CreateDate.
                        if (document.DocumentReference.ReferenceType == ReferenceType.Cancellation)
                        {
                            if (string.IsNullOrEmpty(document.DocumentReference.DocumentId))
                                retVal.Add(_GetHeaderError(
                                    $"{nameof(document.DocumentReference)}.{nameof(DocumentReference.DocumentId)} must be set for a {ReferenceType.Cancellation}."));

                            if (document.DocumentReference.DocumentBookDate.Equals(
                                System.Activator.CreateInstance(
                                    document.DocumentReference.DocumentBookDate.GetType())))
                                retVal.Add(_GetHeaderError(
                                    $"{nameof(document.DocumentReference)}.{nameof(DocumentReference.DocumentBookDate)} must be set for a {ReferenceType.Cancellation}."));
                        }
                        else
                        {
                            // Any other reference type is kept as a warning only, telling the
                            // caller the reference has no effect.
                            retVal.Add(new DocumentValidationError(ErrorLevel.Warning, DocumentLevel.Header,
                                $"{nameof(document.DocumentReference)} will be ignored because {nameof(ReferenceType.Cancellation)} is false.",
                                ValidationErrorSource));
                        }
                    }

                    // Validate each position
                    foreach (var position in document.Positions)
                    {
                        // Each position appends its own errors to the same list. Positions are
                        // iterated without a null check on the collection.
                        ValidatePosition(retVal, position);
                    }
                }
            }

            // Returned even when empty; the caller decides what to do with warnings and errors.
            return retVal;
        }

        /// <summary>
        /// True only when ValidationHelper.GetCurrency resolves the code to a currency. Payments,
        /// and the cash register in ValidateFiscalClient, share this test.
        /// </summary>
        private static bool IsValidCurrencyCode(string currencyIsoCode)
        {
            return ValidationHelper.GetCurrency(currencyIsoCode) != null;
        }

        /// <summary>
        /// Branches on the Type property rather than the runtime type, and casts to
        /// DocumentPositionItem when Type is Item. Findings are appended to errorList; nothing is
        /// returned or thrown for invalid data.
        /// </summary>
        internal static void ValidatePosition(List<DocumentValidationError> errorList, DocumentPositionBase position)
        {
            if (position.Type == DocumentPositionType.Item)
            {
                // Validierung für ItemPosition
                DocumentPositionItem item = (DocumentPositionItem) position;
                if (string.IsNullOrEmpty(item.ItemCaption))
                    errorList.Add(_GetPositionError(nameof(item.ItemCaption) + " must be set", position.PositionNumber));

                if (string.IsNullOrEmpty(item.ItemId))
                    errorList.Add(_GetPositionError(nameof(item.ItemId) + " must be set", position.PositionNumber));

                // Only exactly zero is rejected; negative quantities, as on returns, pass.
                if (item.Quantity == 0)
                    errorList.Add(_GetPositionError(nameof(item.Quantity) + " can't be 0", position.PositionNumber));

                // Items accept only these six business transaction types. Money transfers,
                // pay-ins, pay-outs, cash differences, grants and deposits are rejected on items.
                if (!item.BusinessTransactionType.In(
                    BusinessTransactionType.Revenue, BusinessTransactionType.Tip, BusinessTransactionType.CompanyTip,
                    BusinessTransactionType.DepositOnEmpties, BusinessTransactionType.MultiPurposeVoucher,
                    BusinessTransactionType.SinglePurposeVoucher))
                    errorList.Add(_GetPositionError(
                            $"Business transaction type {item.BusinessTransactionType} not allowed on {nameof(DocumentPositionType.Item)}.",
                            position.PositionNumber));

                // Distinguishes null, which is allowed, from an empty string, which is an error.
                if (item.GTIN != null && item.GTIN.Length == 0)
                    errorList.Add(_GetPositionError(
                            "GTIN of position must be null or have at least one character.",
                            position.PositionNumber));

                // DocumentReference Validation / Cancellation validation
                if (item.PositionReference != null)
                {
                    // A reference counts only on a cancellation position. It then needs a
                    // DocumentId and a non-default DocumentBookDate, the same rule as the
                    // document-level cancellation reference.
                    if (item.CancellationPosition)
                    {
                        if (string.IsNullOrEmpty(item.PositionReference.DocumentId))
                            errorList.Add(_GetPositionError(
                                $"{nameof(item.PositionReference)}.{nameof(DocumentReference.DocumentId)} must be set if {nameof(item.CancellationPosition)} is true.",
                                position.PositionNumber));

                        if (item.PositionReference.DocumentBookDate.Equals(
                            System.Activator.CreateInstance(item.PositionReference.DocumentBookDate.GetType())))
                            errorList.Add(_GetPositionError(
                                $"{nameof(item.PositionReference)}.{nameof(DocumentReference.DocumentBookDate)} must be set if {nameof(item.CancellationPosition)} is true.",
                                position.PositionNumber));
                    }
                    else
                    {
                        // A reference on a position that is not a cancellation only raises a
                        // warning.
                        errorList.Add(_GetPositionWarning(
                            $"{nameof(item.PositionReference)} will be ignored because {nameof(item.CancellationPosition)} is false.",
                            position.PositionNumber));
                    }
                }

                // QuantityUnit verification
                if (item.QuantityUnit != null)
                {
                    // Only an empty Id is flagged; a null Id, or a QuantityUnit that is itself
                    // null, passes.
                    if (item.QuantityUnit.Id == string.Empty)
                        errorList.Add(_GetPositionError(
                            "Id of quantity unit must be null or string with 1 to 50 characters. Empty string not allowed.",
                            item.PositionNumber));
                }

                // fields are not mandatory, warning instead exception if wrongly set
                if (item.ItemGroupId?.Length > 40)
                    errorList.Add(_GetPositionWarning("ItemGroupId will be shorten (maxlength = 40)",
                        position.PositionNumber));

                // Over-long group fields are optional data, so they give warnings rather than
                // errors.
                if (item.ItemGroupCaption?.Length > 50)
                    errorList.Add(_GetPositionWarning("ItemGroupCaption will be shorten (maxlength = 50)",
                        position.PositionNumber));
            }
            else
            {
                // Validierung für andere Position als ItemPosition
                DocumentPositionBase generalPosition = position;

                // Non-item positions that do not implement IBusinessTransactionTypePosition get no
                // checks at all.
                if (generalPosition is IBusinessTransactionTypePosition)
                {
                    var businessTransactionPosition = (IBusinessTransactionTypePosition) generalPosition;

                    // DepositOnEmpties is allowed on items and sub-items. Items never reach this
                    // branch, so here any position other than a DocumentPositionSubItem fails.
                    if (businessTransactionPosition.BusinessTransactionType == BusinessTransactionType.DepositOnEmpties &&
                        (!(position is DocumentPositionItem) && !(position is DocumentPositionSubItem)))
                        errorList.Add(_GetPositionError(
                            $"Business transaction type {BusinessTransactionType.DepositOnEmpties} only allowed on {nameof(DocumentPositionType.Item)} or SubItem.",
                            position.PositionNumber));

                    // In this branch Type is never Item, so a multi-purpose voucher passes only on
                    // a Booking; on a SubItem it is an error.
                    if (businessTransactionPosition.BusinessTransactionType == BusinessTransactionType.MultiPurposeVoucher &&
                        !businessTransactionPosition.Type.In(DocumentPositionType.Item, DocumentPositionType.Booking))
                        errorList.Add(_GetPositionError(
                            $"Business transaction type {BusinessTransactionType.MultiPurposeVoucher} only allowed on {nameof(DocumentPositionType.Item)} or {nameof(DocumentPositionType.Booking)}.",
                            position.PositionNumber));

                    // Same rule for single-purpose vouchers: a Booking passes, any other non-item
                    // position type is rejected.
                    if (businessTransactionPosition.BusinessTransactionType == BusinessTransactionType.SinglePurposeVoucher &&
                        !businessTransactionPosition.Type.In(DocumentPositionType.Item, DocumentPositionType.Booking))
                        errorList.Add(_GetPositionError(
                            $"Business transaction type {BusinessTransactionType.SinglePurposeVoucher} only allowed on {nameof(DocumentPositionType.Item)} or {nameof(DocumentPositionType.Booking)}.",
                            position.PositionNumber));
                }
            }
        }

        /// <summary>
        /// Public so callers can check a user alone. A null user gives one error; otherwise a
        /// missing Id and a missing Caption are reported separately.
        /// </summary>
        public static void ValidateUser(List<DocumentValidationError> errorList, User documentUser)
        {
            if (documentUser == null)
            {
                errorList.Add(_GetHeaderError(nameof(User) + " must be set."));
            }
            else
            {
                if (string.IsNullOrEmpty(documentUser.Id))
                    errorList.Add(_GetHeaderError(nameof(User) + "." + nameof(documentUser.Id) +
                                                  " must be set."));

                if (string.IsNullOrEmpty(documentUser.Caption))
                    errorList.Add(_GetHeaderError(nameof(User) + "." + nameof(documentUser.Caption) +
                                                  " must be set."));
            }
        }

        /// <summary>
        /// Every check reports a header error. A null client stops here with one error, because all
        /// later checks read its members.
        /// </summary>
        private static void ValidateFiscalClient(List<DocumentValidationError> errorList,
            FiscalClient documentFiscalClient)
        {
            if (documentFiscalClient == null)
            {
                errorList.Add(_GetHeaderError($"{nameof(FiscalClient)} must be set."));
            }
            else
            {
                // Guid.Empty is the value of an unassigned Guid, so it counts as not set.
                if (documentFiscalClient.UniqueClientId == System.Guid.Empty)
                    errorList.Add(_GetHeaderError(
                        $"{nameof(FiscalClient)}.{nameof(FiscalClient.UniqueClientId)} is not set"));

                if (string.IsNullOrEmpty(documentFiscalClient.CompanyName))
                    errorList.Add(_GetHeaderError(
                        $"{nameof(FiscalClient)}.{nameof(FiscalClient.CompanyName)} is not set"));

                // The null-conditional means a missing CompanyAddress yields four errors (street,
                // city, postal code, country code) rather than an exception.
                if (string.IsNullOrEmpty(documentFiscalClient.CompanyAddress?.FullStreet))
                    errorList.Add(_GetHeaderError(
                        $"{nameof(FiscalClient)}.{nameof(FiscalClient.CompanyAddress)}.{nameof(Address.FullStreet)} is not set"));

                if (string.IsNullOrEmpty(documentFiscalClient.CompanyAddress?.City))
                    errorList.Add(_GetHeaderError(
                        $"{nameof(FiscalClient)}.{nameof(FiscalClient.CompanyAddress)}.{nameof(Address.City)} is not set"));

                if (string.IsNullOrEmpty(documentFiscalClient.CompanyAddress?.PostalCode))
                    errorList.Add(_GetHeaderError(
                        $"{nameof(FiscalClient)}.{nameof(FiscalClient.CompanyAddress)}.{nameof(Address.PostalCode)} is not set"));

                if (string.IsNullOrEmpty(documentFiscalClient.CompanyAddress?.CountryCode))
                    errorList.Add(_GetHeaderError(
                        $"{nameof(FiscalClient)}.{nameof(FiscalClient.CompanyAddress)}.{nameof(Address.CountryCode)} is not set"));
                else if (ValidationHelper.GetCountryCode(documentFiscalClient.CompanyAddress.CountryCode) == null)
                    errorList.Add(_GetHeaderError(
                        $"{nameof(FiscalClient)}.{nameof(FiscalClient.CompanyAddress)}.{nameof(Address.CountryCode)} is not valid"));

                if (documentFiscalClient.CashRegister == null)
                {
                    errorList.Add(_GetHeaderError($"{nameof(FiscalClient)}.CashRegister is not set."));
                }
                else
                {
                    if (string.IsNullOrEmpty(documentFiscalClient.CashRegister.Id))
                        errorList.Add(_GetHeaderError(
                            $"{nameof(FiscalClient)}.{nameof(FiscalClient.CashRegister)}.{nameof(CashRegister.Id)} is not set"));

                    // The cash register currency runs through the same currency lookup as
                    // payments; unlike payments, there is no separate "not set" message.
                    if (!IsValidCurrencyCode(documentFiscalClient.CashRegister.CurrencyIsoCode))
                        errorList.Add(_GetHeaderError(
                            $"{nameof(FiscalClient)}.{nameof(FiscalClient.CashRegister)}.{nameof(CashRegister.CurrencyIsoCode)} is not valid"));
                }
            }
        }

        /// <summary>
        /// Public check for a signing response, kept apart from ValidateDocument. A null response
        /// or a non-German response stops after one error. Otherwise each field is checked
        /// independently, so one response can produce several errors.
        /// </summary>
        public static void ValidateTseSecurity(List<DocumentValidationError> errorList,
            FiscalResponse fiscalResponse)
        {
            if (fiscalResponse == null)
            {
                errorList.Add(_GetHeaderError(nameof(FiscalResponse) + " must be set."));
            }
            else
            {
                if (fiscalResponse.FiscalCountry != FiscalCountry.Germany)
                {
                    errorList.Add(_GetHeaderError(nameof(FiscalResponse) + " must be an FiscalResponseGermany."));
                }
                else
                {
                    // Counters and times are treated as unset only when negative, so zero passes.
                    if (fiscalResponse.FiscalisationDocumentNumber < 0)
                        errorList.Add(_GetHeaderError("FiscalResponseGermany.FiscalisationDocumentNumber is not set."));

                    // The German-specific fields are read through static FiscalResponseGermany
                    // accessors that take the generic response.
                    if (FiscalResponseGermany.TransactionStartTime(fiscalResponse) < 0)
                        errorList.Add(_GetHeaderError("FiscalResponseGermany.TransactionStartTime is not set."));

                    if (FiscalResponseGermany.TransactionEndTime(fiscalResponse) < 0)
                        errorList.Add(_GetHeaderError("FiscalResponseGermany.TransactionEndTime is not set."));

                    if (string.IsNullOrEmpty(FiscalResponseGermany.ProcessType(fiscalResponse)))
                        errorList.Add(_GetHeaderError("FiscalResponseGermany.ProcessType is not set."));

                    if (FiscalResponseGermany.TseSignatureCounter(fiscalResponse) < 0)
                        errorList.Add(_GetHeaderError("FiscalResponseGermany.TseSignatureCounter is not set."));

                    if (string.IsNullOrEmpty(fiscalResponse.Signature))
                        errorList.Add(_GetHeaderError("FiscalResponseGermany.Signature is not set."));

                    if (string.IsNullOrEmpty(FiscalResponseGermany.TseSerial(fiscalResponse)))
                        errorList.Add(_GetHeaderError("FiscalResponseGermany.TseSerial is not set."));

                    // The null guard keeps Length from being read on null. An empty serial is not
                    // null, so it gets both the "not set" and the "at least 64 chars" error.
                    if (FiscalResponseGermany.TseSerial(fiscalResponse) != null &&
                        FiscalResponseGermany.TseSerial(fiscalResponse).Length < 64)
                        errorList.Add(_GetHeaderError("FiscalResponseGermany.TseSerial must have at least 64 chars."));

                    if (string.IsNullOrEmpty(FiscalResponseGermany.TseTimeFormat(fiscalResponse)))
                        errorList.Add(_GetHeaderError("FiscalResponseGermany.TseTimeFormat is not set."));

                    // Runs even when the format is empty, so whether an empty format also counts
                    // as invalid depends on ValidationHelper.GetLogTimeFormat.
                    if (ValidationHelper.GetLogTimeFormat(FiscalResponseGermany.TseTimeFormat(fiscalResponse)) == null)
                        errorList.Add(_GetHeaderError("FiscalResponseGermany.TseTimeFormat is invalid."));

                    if (string.IsNullOrEmpty(FiscalResponseGermany.TseHashAlgorithm(fiscalResponse)))
                        errorList.Add(_GetHeaderError("FiscalResponseGermany.TseHashAlgorithm is not set."));

                    // Same pattern for the hash algorithm: the presence check and the validity
                    // check run independently.
                    if (ValidationHelper.GetSignatureAlgorithm(FiscalResponseGermany.TseHashAlgorithm(fiscalResponse)) ==
                        null)
                        errorList.Add(_GetHeaderError("FiscalResponseGermany.TseHashAlgorithm is invalid."));

                    if (string.IsNullOrEmpty(FiscalResponseGermany.TseCertificate(fiscalResponse)))
                        errorList.Add(_GetHeaderError("FiscalResponseGermany.TseCertificate is not set."));
                }
            }
        }

        /// <summary>
        /// Shared shape for header errors: level Error, level Header, and the module source tag.
        /// </summary>
        internal static DocumentValidationError _GetHeaderError(string text)
        {
            return new DocumentValidationError(ErrorLevel.Error, DocumentLevel.Header, text, ValidationErrorSource);
        }

        /// <summary>
        /// Puts caption and amount in the slot where header errors carry ValidationErrorSource. The
        /// "0.##" format turns 12.50 into "12.5" and 10 into "10".
        /// </summary>
        internal static DocumentValidationError _GetPaymentError(string text, string caption, decimal amount)
        {
            return new DocumentValidationError(ErrorLevel.Error, DocumentLevel.Payment, text,
                $"Caption: {caption}, Amount: {amount:0.##}");
        }

        /// <summary>
        /// Tags the error with its position number, for example "PositionNumber: 3", so callers can
        /// find the failing line.
        /// </summary>
        private static DocumentValidationError _GetPositionError(string text, int positionNumber)
        {
            return new DocumentValidationError(ErrorLevel.Error, DocumentLevel.Position, text,
                $"PositionNumber: {positionNumber}");
        }


        /// <summary>
        /// Same as _GetPositionError but at Warning level, for findings that do not block the
        /// document.
        /// </summary>
        private static DocumentValidationError _GetPositionWarning(string text, int positionNumber)
        {
            return new DocumentValidationError(ErrorLevel.Warning, DocumentLevel.Position, text,
                $"PositionNumber: {positionNumber}");
        }
    }
}
