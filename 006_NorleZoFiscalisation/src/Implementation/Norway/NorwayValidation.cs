using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using NorleZo.Fiscalisation.Configuration;
using NorleZo.Fiscalisation.Model;
using NorleZo.Fiscalisation.Model.AuditLog;
using NorleZo.Fiscalisation.Model.Document;

namespace NorleZo.Fiscalisation.Implementation.Norway;

/// <summary>
/// Validation- and business rules for Norway.
/// </summary>
public static class NorwayValidation
{
    /// <summary>
    /// Non Sales Event Codes, that you can find at https://skatteetaten.github.io/datautveksling-dokumentasjon/dokumentasjon/regnskapssystem/eventcodes/
    /// </summary>
    public const string OtherEventCode = "13999";

    /// <summary>
    /// Event codes for non- sales based document types
    /// </summary>
    private static readonly Dictionary<DocumentType, string> NonSalesEventCodeMapping = new()
    {
        { DocumentType.PayOut, "13019" },
        { DocumentType.PreliminaryReceipt, "13015" },
        { DocumentType.DeliveryNote, "13016" },
        { DocumentType.NullReceipt, "13018" },
        { DocumentType.Invoice, "13018" }
    };

    /// <summary>
    /// This dictionary provides the Event Codes for all Event Types.
    /// </summary>
    public static readonly Dictionary<LogEntryType, string> EventCodeMapping = new()
    {
        { LogEntryType.ApplicationStart, "13001" },
        { LogEntryType.ApplicationShutDown, "13002" },
        { LogEntryType.UserLogin, "13003" },
        { LogEntryType.UserLogout, "13004" },
        { LogEntryType.DrawerOpen, "13005" },
        { LogEntryType.DrawerClose, "13006" },
        { LogEntryType.ApplicationUpdate, "13007" },
        { LogEntryType.FiscalReportClosingDay, "13008" },
        { LogEntryType.FiscalPeriodClosingDay, "13009" },
        { LogEntryType.DocumentSuspend, "13010" },
        { LogEntryType.DocumentResume, "13011" },
        { LogEntryType.DocumentTypeSales, "13012" },
        { LogEntryType.DocumentTypeReturn, "13013" },
        { LogEntryType.DocumentReprintOther, "13014" },
        { LogEntryType.DocumentTypeProforma, "13015" },
        { LogEntryType.DocumentTypeDelivery, "13016" },
        { LogEntryType.DocumentTypeTraining, "13017" },
        { LogEntryType.DocumentTypeOther, "13018" },
        { LogEntryType.DocumentTypeWithDrawal, "13019" },
        { LogEntryType.FiscalJournalExport, "13020" },
        { LogEntryType.MasterDataItemPriceChange, "13021" },
        { LogEntryType.MasterDataItemPriceLookup, "13022" },
        { LogEntryType.DocumentTrainingModeOn, "13023" },
        { LogEntryType.DocumentTrainingModeOff, "13024" },
        { LogEntryType.ApplicationEmergencyModeOn, "13026" },
        { LogEntryType.ApplicationEmergencyModeOff, "13027" },
        { LogEntryType.DocumentTypeVoid, "13028" },
        { LogEntryType.DocumentTypePayOut, "13019" },
        { LogEntryType.DocumentTypeInvoice, "13018" },
        { LogEntryType.DocumentTypeNullReceipt, "13018" },
        { LogEntryType.DocumentTypeLongTermOrder, "13018" },
        { LogEntryType.DocumentTypePayIn, OtherEventCode },
        { LogEntryType.DocumentTypeOpeningBalance, OtherEventCode },
        { LogEntryType.Other, OtherEventCode }
    };

    /// <summary>
    /// Gets the non sales event code.
    /// </summary>
    /// <param name="documentType">Type of the non sales document.</param>
    /// <returns>The Event Code, that you can find at https://skatteetaten.github.io/datautveksling-dokumentasjon/dokumentasjon/regnskapssystem/eventcodes/</returns>
    public static string NonSalesEventCode(DocumentType documentType)
    {
        // Document types without an entry, including every sales type, fall back to the generic
        // "other" code rather than throwing, so callers always get a code. Invoice and NullReceipt
        // share the same code on purpose in the mapping above.
        return NonSalesEventCodeMapping.TryGetValue(documentType, out string? value) ? value : OtherEventCode;
    }

    /// <summary>
    /// Gross amount (NOK, including VAT) from which a receipt paid in cash requires identification data of the purchaser.
    /// </summary>
    public static readonly decimal PurchaserIdentificationCashThreshold = 40_000m;

    /// <summary>
    /// Checks whether the purchaser has to be identified: the document is a receipt, its gross total reaches
    /// <see cref="PurchaserIdentificationCashThreshold"/> and at least one payment is made in cash.
    /// </summary>
    /// <param name="document">The document.</param>
    /// <returns><c>true</c> if the purchaser has to be identified; otherwise, <c>false</c>.</returns>
    public static bool RequiresPurchaserIdentification(Document? document)
    {
        // Only plain receipts are checked; a null document or any other document type, including
        // invoices, never requires identification.
        if (document == null || document.DocumentType != DocumentType.Receipt)
        {
            return false;
        }

        // The comparison is strict, so a gross total of exactly 40,000 NOK already requires
        // identification, while 39,999.99 does not. Passing null to GetTotalGrossAmount means the
        // total is taken without a filter argument.
        if (document.GetTotalGrossAmount(null) < PurchaserIdentificationCashThreshold)
        {
            return false;
        }

        // A single cash payment of any size is enough once the total reaches the threshold. For
        // example, a 45,000 receipt paid 44,000 by card and 1,000 in cash still requires
        // identification. A null payment list counts as no cash.
        return document.Payments != null && document.Payments.Any(p => p.PaymentType == PaymentType.Cash);
    }

    /// <summary>
    /// Checks whether the partner holds enough data to identify the purchaser: an organisation number,
    /// or a name together with a postal address.
    /// </summary>
    /// <param name="partner">The partner.</param>
    /// <returns><c>true</c> if the purchaser is identified; otherwise, <c>false</c>.</returns>
    public static bool HasPurchaserIdentification(Partner? partner)
    {
        // A missing partner can never identify the purchaser.
        if (partner == null)
        {
            return false;
        }

        // An organisation number alone is sufficient. The name-and-address route below is only
        // checked when no such number exists.
        if (HasOrganisationNumber(partner))
        {
            return true;
        }

        // A caption made only of whitespace counts as no name, so a postal address without a
        // usable caption is not enough.
        return !string.IsNullOrWhiteSpace(partner.Caption) && HasPostalAddress(partner);
    }

    private static bool HasOrganisationNumber(Partner partner)
    {
        // Null entries and entries with blank identification are skipped, so a list holding only
        // empty placeholders does not count as an organisation number.
        bool hasBusinessIdentification = partner.CompanyIdentification != null && partner.CompanyIdentification.Any(c =>
            c != null
            && c.Type == CompanyIdentification.IdentificationType.BusinessIdenticationNumber
            && !string.IsNullOrWhiteSpace(c.Identification));
        // A non-blank VAT number is accepted as an organisation number too, even when no business
        // identification entry exists.
        return hasBusinessIdentification || !string.IsNullOrWhiteSpace(partner.VatNumber);
    }

    private static bool HasPostalAddress(Partner partner)
    {
        // At least one single address must carry a street plus either a postal code or a city. A
        // street in one entry and a city in another does not satisfy the rule.
        return partner.Addresses != null && partner.Addresses.Any(address =>
            address != null
            && !string.IsNullOrWhiteSpace(address.Street)
            && (!string.IsNullOrWhiteSpace(address.PostalCode) || !string.IsNullOrWhiteSpace(address.City)));
    }

    /// <summary>
    /// Transaction code 11001  : Salg av varer eller tjenester mot betaling normalt kontant eller med kort, for eksempel et kiosk- eller butikksalg.
    /// </summary>
    public const string CashSaleTransactionCode = "11001";

    /// <summary>
    /// Transaction code 11006 : Return payment.
    /// </summary>
    public const string ReturnPaymentTransactionCode = "11006";

    /// <summary>
    /// Transaction code 11016 : Cash sale and return.
    /// </summary>
    public const string CashSaleAndReturnTransactionCode = "11016";

    /// <summary>
    /// Transaction code 11999 : Other.
    /// </summary>
    public const string OtherTransactionCode = "11999";

    /// <summary>
    /// Other payment 
    /// </summary>
    public const string OtherPaymentCode = "12999";

    /// <summary>
    /// Cash payment code that you can find at https://skatteetaten.github.io/datautveksling-dokumentasjon/kodelister/transactionpaymentcode/
    /// </summary>
    public const string CashPaymentCode = "12001";

    /// <summary>
    /// Mapping of line type codes to the position type and the business transaction type.
    /// </summary>
    public static readonly Dictionary<int, (DocumentPositionType, BusinessTransactionType?)> LineTypeMapping =
        new()
        {
            { 0, (DocumentPositionType.Item, BusinessTransactionType.Revenue) },
            { 1, (DocumentPositionType.Item, BusinessTransactionType.DepositOnEmpties) },
            { 100, (DocumentPositionType.SubItem, BusinessTransactionType.Revenue) },
            { 101, (DocumentPositionType.SubItem, BusinessTransactionType.DepositOnEmpties) },
            { 200, (DocumentPositionType.Text, null) },
            { 300, (DocumentPositionType.Booking, BusinessTransactionType.MultiPurposeVoucher) },
            { 301, (DocumentPositionType.Booking, BusinessTransactionType.SinglePurposeVoucher) },
            { 302, (DocumentPositionType.Booking, BusinessTransactionType.MoneyTransfer) },
            { 303, (DocumentPositionType.Booking, BusinessTransactionType.PayIn) },
            { 304, (DocumentPositionType.Booking, BusinessTransactionType.PayOut) },
            { 305, (DocumentPositionType.Booking, BusinessTransactionType.CashDifference) },
            { 306, (DocumentPositionType.Booking, BusinessTransactionType.Deposit) },
            { 307, (DocumentPositionType.Booking, BusinessTransactionType.DepositOnEmpties) },
            { 308, (DocumentPositionType.Booking, BusinessTransactionType.Tip) },
            { 309, (DocumentPositionType.Booking, BusinessTransactionType.CompanyTip) },
            { 900, (DocumentPositionType.SubTotal, null) },
            { 1000, (DocumentPositionType.Total, null) }
        };

    /// <summary>
    /// Mapping of internal to externalized codes for DocumentType. You can find it here: https://skatteetaten.github.io/datautveksling-dokumentasjon/kodelister/transactioncode/
    /// </summary>
    public static readonly Dictionary<DocumentType, string> TransactionTypeMapping = new()
    {
        { DocumentType.Receipt, CashSaleTransactionCode },
        { DocumentType.Invoice, "11002" },
        { DocumentType.OpeningBalance, "11007" },
        { DocumentType.PayOut, "11010" },
        { DocumentType.PayIn, "11011" }
    };

    /// <summary>
    /// Transaction-codes that count as sales.
    /// </summary>
    public static readonly IReadOnlyCollection<string> SalesTransactionCodes = new HashSet<string>
    {
        CashSaleTransactionCode,
        ReturnPaymentTransactionCode,
        CashSaleAndReturnTransactionCode
    };

    /// <summary>
    /// <see href="https://skatteetaten.github.io/datautveksling-dokumentasjon/kodelister/transactioncode/"/>
    /// </summary>
    public static readonly ReadOnlyDictionary<string, string> TransactionTypeDescriptions =
        new(new Dictionary<string, string>
        {
            {"11001", "Cash sale"},
            {"11002", "Credit sale"},
            {"11006", "Return payment"},
            {"11007", "Cash declaration"},
            {"11010", "Out Payment"},
            {"11011", "In Payment"},
            {"11016", "Cash sale and return"},
            {"11999", "Other"}
        });

    /// <summary>
    /// Mapping of internal to externalized codes for PaymentType. You can find it here: https://skatteetaten.github.io/datautveksling-dokumentasjon/kodelister/transactionpaymentcode/
    /// </summary>
    public static readonly Dictionary<PaymentType, string> PaymentTypeMapping = new()
    {
        {PaymentType.Cash,"12001"},
        {PaymentType.EcCard,"12002"},
        {PaymentType.CreditCard,"12003"},
        {PaymentType.BankAccount,"12004"},
        {PaymentType.MultiPurposeVoucher,"12005"},
        {PaymentType.CustomerCard,"12006"},
        {PaymentType.Loyalty,"12007"},
        {PaymentType.Cheque,"12009"},
        {PaymentType.CreditNote,"12010"},
        {PaymentType.MobilePhoneApps,"12011"},
        {PaymentType.NoCash,OtherPaymentCode},
        {PaymentType.Deposit,OtherPaymentCode},
        {PaymentType.None, OtherPaymentCode},
        {PaymentType.PaymentProvider, OtherPaymentCode},
        {PaymentType.Crypto, OtherPaymentCode}
    };

    /// <summary>
    /// Zero rate vat identification (Norway, VAT field 5).
    /// </summary>
    public const int ZeroRateVatIdentification = 5;

    /// <summary>
    /// The supported vat definitions, see https://skatteetaten.github.io/datautveksling-dokumentasjon/integrasjon-elektronisk-kvittering/tekniske_spesifikasjoner/mva/
    /// </summary>
    public static readonly ReadOnlyCollection<Vat> SupportedVatDefinitions = new(
        [
            new Vat { VatIdentification = 1, VatPercent = 25, Caption = "Alminnelig sats 25%", Caption_EN = "25% Standard" },
            new Vat { VatIdentification = 2, VatPercent = 15, Caption = "Redusert sats 15% (mat)", Caption_EN = "15% Reduced (foodstuffs)" },
            new Vat { VatIdentification = 3, VatPercent = 12, Caption = "Lav sats 12%", Caption_EN = "12% Low" },
            new Vat { VatIdentification = 4, VatPercent = 11.11m, Caption = "Råfisk 11,11%", Caption_EN = "11.11% Raw fish" },
            new Vat { VatIdentification = ZeroRateVatIdentification, VatPercent = 0, Caption = "Fritatt / 0-sats", Caption_EN = "0% Zero-rated / exempt" }
        ]);

    /// <summary>
    /// Standard VAT codes (SAF-T) per vat identification.
    /// </summary>
    public static readonly ReadOnlyDictionary<int, string> StandardVatCodeDictionary = new(new Dictionary<int, string>
    {
        { 1, "3" }, // 3 Utgående norsk mva
        { 2, "31" }, // 31 Avgiftsberegning grunnlag varer og tjenester i Norge (15% mva)
        { 3, "33" }, // 33 Avgiftsberegning Grunnlag varer og tjenester i Norge (12% mva)
        { 4, "32" }, // 32 Avgiftsberegning grunnlag varer og tjenester i Norge (11,11% mva)
        { 5, "5" } // Mva-fritt salg - Alminnelig omsetning innenfor mva-loven som er unntatt fra plikt til å beregne mva
    });
}
