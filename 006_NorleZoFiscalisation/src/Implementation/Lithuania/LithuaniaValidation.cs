/*
 * Checks fiscal documents against Lithuanian rules and maps payment and document types to the
 * codes used for Lithuania. ValidateDocument is the entry point. It runs the application-version,
 * cash-rounding, decimal-place and cash-movement checks, and each of these appends
 * DocumentValidationError entries to one shared list. It then runs the end-of-day amount check,
 * which throws InvalidOperationException on a mismatch instead of adding to the list. The list is
 * returned even when empty, so callers must inspect its entries and their error levels.
 * CashRounding serves the rounding check, and the VAT and mapping tables are static and read
 * through lookups.
 */
using System.Collections.ObjectModel;
using NorleZo.Common.Validation;
using NorleZo.Fiscalisation.Model;
using NorleZo.Fiscalisation.Model.Document;

namespace NorleZo.Fiscalisation.Implementation.Lithuania;

public class LithuaniaValidation
{
    /// <summary>
    /// The four VAT rates accepted for Lithuania, each pairing an identification number with a
    /// percent and a local and English caption. The identification numbers are not consecutive (1,
    /// 2, 3, 10), so rates must be found by VatIdentification rather than by position.
    /// </summary>
    public static readonly ReadOnlyCollection<Vat> SupportedVatDefinitions = new([
        new Vat
        {
            VatIdentification = 1,
            VatPercent = 21,
            Caption = "Standartinis 21%",
            Caption_EN = "21% Standard"
        },
        new Vat
        {
            VatIdentification = 2,
            VatPercent = 9,
            Caption = "Lengvatinis 9%",
            Caption_EN = "9% Reduced"
        },
        new Vat
        {
            VatIdentification = 3,
            VatPercent = 5,
            Caption = "Lengvatinis 5%",
            Caption_EN = "5% Reduced"
        },
        new Vat
        {
            VatIdentification = 10,
            VatPercent = 0,
            Caption = "0% proc. PVM tarifas",
            Caption_EN = "0% Zero"
        }
    ]);

    /// <summary>
    /// stickSalesAmount and endOfDayCaptionReturns are used only by the end-of-day check. A null
    /// document throws ArgumentNullException before any check runs.
    /// </summary>
    public static List<DocumentValidationError> ValidateDocument(Fiscalisation.Model.Document.Document document,
        LithuaniaFiscalProperties lithuaniaFiscalProperties, Fiscalisation.Configuration.FiscalClient fiscalClient, decimal stickSalesAmount, string endOfDayCaptionReturns)
    {
        if (document == null)
        {
            throw new ArgumentNullException(nameof(document));
        }

        var errorList = new List<DocumentValidationError>();

        _ValidateApplicationVersion(document, fiscalClient, errorList);
        _ValidateRounding(document, errorList);
        _ValidateDecimalPlaces(document, lithuaniaFiscalProperties, errorList);
        _ValidateCashMovementIdentifier(document, errorList);
        // Called last and without the error list, so a mismatch throws and the errors already
        // collected by the earlier checks are never returned.
        _ValidateEndOfDayAmounts(document, stickSalesAmount, endOfDayCaptionReturns);

        return errorList;
    }

    /// <summary>
    /// Skipped for null receipts, cash checks and end-of-day documents. A test client turns a
    /// missing or unlisted version into a warning. A missing or non-Lithuanian client configuration
    /// is always an error.
    /// </summary>
    private static void _ValidateApplicationVersion(Fiscalisation.Model.Document.Document document, Fiscalisation.Configuration.FiscalClient fiscalClient, List<DocumentValidationError> errorList)
    {
        if (document == null || document.DocumentType == DocumentType.NullReceipt
            || document.DocumentType == DocumentType.CashCheck || document.DocumentType == DocumentType.EndOfDay)
        {
            return;
        }

        var errorLevel = fiscalClient?.TestClient == true ? ErrorLevel.Warning : ErrorLevel.Error;

        if (string.IsNullOrEmpty(document.ApplicationVersion))
        {
            errorList.Add(new DocumentValidationError(
                errorLevel,
                DocumentLevel.Header,
                "Application version must not be empty.", string.Empty));
            return;
        }

        if (fiscalClient?.FiscalModulImplementationConfiguration is not ClientConfigurationLithuania configuration)
        {
            errorList.Add(new DocumentValidationError(
                ErrorLevel.Error,
                DocumentLevel.Header,
                "Client configuration was not provided or is not for Lithuania.", string.Empty));
            return;
        }

        var allowedVersions = configuration.SecuredFields?.AllowedApplicationVersions;

        // Comparing with false makes a null allowed-version list, or missing secured fields, count
        // as no restriction. Only a list that is present and lacks the version adds an error.
        if (allowedVersions?.Contains(document.ApplicationVersion) == false)
        {
            errorList.Add(new DocumentValidationError(
                errorLevel,
                DocumentLevel.Header,
                $"Application version \"{document.ApplicationVersion}\" is not in the list of allowed application versions.", string.Empty));
        }
    }

    /// <summary>
    /// Gathers the net, tax and gross values of item and booking positions, and the amount and
    /// foreign amount of each payment. It then flags each value whose scale exceeds
    /// AmountDecimalPlaces. Null values are skipped, and a null position or payment collection is
    /// treated as empty.
    /// </summary>
    private static void _ValidateDecimalPlaces(Fiscalisation.Model.Document.Document document, LithuaniaFiscalProperties lithuaniaFiscalProperties, List<DocumentValidationError> errorList)
    {
        if (document == null)
        {
            return;
        }

        var valuesToCheck = new List<(decimal? value, string description)>();

        var itemsAndBookingPositions = document.GetItemAndBookingPositions() ?? [];

        foreach (var position in itemsAndBookingPositions)
        {
            valuesToCheck.Add(new ValueTuple<decimal?, string>(position.NetValue, "position - net value"));
            valuesToCheck.Add(new ValueTuple<decimal?, string>(position.TaxValue, "position - tax value"));
            valuesToCheck.Add(new ValueTuple<decimal?, string>(position.GrossValue, "position - gross value"));
        }

        var payments = document.Payments ?? [];

        foreach (var payment in payments)
        {
            valuesToCheck.Add(new ValueTuple<decimal?, string>(payment.Amount, "payment - amount"));
            valuesToCheck.Add(new ValueTuple<decimal?, string>(payment.ForeignAmount, "payment - foreign amount"));
        }

        foreach (var (value, description) in valuesToCheck)
        {
            // Trailing zeros are ignored, so with two allowed places 1.2300 passes while 1.235 is
            // reported.
            if (HasMoreThanNDecimalPlaces(value, lithuaniaFiscalProperties.AmountDecimalPlaces))
            {
                errorList.Add(new DocumentValidationError(
                    ErrorLevel.Error,
                    DocumentLevel.Position,
                    $"Has more than {lithuaniaFiscalProperties.AmountDecimalPlaces} decimal places: {description} ({value})",
                    string.Empty));
            }
        }
    }

    /// <summary>
    /// Applies only when some position is a pay-in, pay-out, money transfer or cash difference. In
    /// that case, any payment whose identifier differs from CashMovement adds one error for the
    /// whole document. The identifier is compared ignoring case under the current culture.
    /// Documents with null positions or payments, end-of-day documents and cash checks are not
    /// checked.
    /// </summary>
    private static void _ValidateCashMovementIdentifier(Fiscalisation.Model.Document.Document document, List<DocumentValidationError> errorList)
    {
        if (document == null || document.Positions == null || document.Payments == null
            || document.DocumentType == DocumentType.EndOfDay || document.DocumentType == DocumentType.CashCheck)
        {
            return;
        }

        var hasCashMovementPositions = document.Positions.Any(pos =>
            pos is IBusinessTransactionTypePosition position &&
            (position.BusinessTransactionType == BusinessTransactionType.PayIn ||
             position.BusinessTransactionType == BusinessTransactionType.PayOut ||
             position.BusinessTransactionType == BusinessTransactionType.MoneyTransfer ||
             position.BusinessTransactionType == BusinessTransactionType.CashDifference));

        if (hasCashMovementPositions)
        {
            // there is at least 1 payment without "CashMovement"
            if (document.Payments.Any(payment =>
                    !payment.UniqueReadablePaymentIdentifier.Equals("CashMovement",
                        StringComparison.CurrentCultureIgnoreCase)))
            {
                errorList.Add(new DocumentValidationError(ErrorLevel.Error, DocumentLevel.Payment,
                    "\"UniqueReadablePaymentIdentifier\" needs to be set to \"CashMovement\" at payment (because there are positions with BusinessTransactionType \"PayIn\", \"PayOut\", \"Moneytransfer\" or \"CashDifference\").",
                    string.Empty));
            }
        }
    }

    /// <summary>
    /// Runs only for end-of-day documents and reports mismatches by throwing. The first comparison
    /// requires at least one payment. The second runs whenever a matching booking exists, whether
    /// or not there are payments.
    /// </summary>
    private static void _ValidateEndOfDayAmounts(Fiscalisation.Model.Document.Document document, decimal stickSalesAmount, string endOfDayCaptionReturns)
    {
        if (document == null || document.DocumentType != DocumentType.EndOfDay)
        {
            return;
        }
        IEnumerable<DocumentPositionBooking> payInsAndOuts;

        if (document.Payments?.Count > 0)
        {
            var payments = document.Payments;
            // Sums every payment except cash payments marked CashMovement. For example, a card
            // payment of 100 and a CashMovement cash payment of 20 give 100.
            var cashPayments = payments?.Where(w => w.PaymentType != PaymentType.Cash
                || !w.UniqueReadablePaymentIdentifier.Equals("CashMovement", StringComparison.CurrentCultureIgnoreCase))
                .Sum(p => p.Amount) ?? decimal.Zero;

            // Subtracts the Total position's rounding. With the 100 above and a rounding of 0.02
            // the result is 99.98. A missing Total or a null rounding subtracts nothing.
            decimal totalAmountToPay = cashPayments + (document.Positions?.FirstOrDefault(p => p.Type == DocumentPositionType.Total) is DocumentPositionTotal totalId ? (totalId.Rounding ?? 0) * decimal.MinusOne : 0);
            // Returns are recognised only by a caption prefix on the end-of-day document's revenue
            // bookings (PositionBooking). Deposits, empties and vouchers are added to the expected amount.
            payInsAndOuts = document.GetBookingPositions().Where(w => (w.BusinessTransactionType == BusinessTransactionType.PositionBooking && (w.Caption.StartsWith(endOfDayCaptionReturns))) || w.BusinessTransactionType == BusinessTransactionType.DepositOnEmpties || w.BusinessTransactionType == BusinessTransactionType.MultiPurposeVoucher || w.BusinessTransactionType == BusinessTransactionType.Deposit);
            decimal calculatedAdditionalAmount = payInsAndOuts?.Sum(p => p.GrossValue) ?? decimal.Zero;

            // Uses exact decimal equality. Continuing the example, 99.98 passes only if
            // stickSalesAmount plus the gross of the returns, deposit, empties and voucher
            // bookings is exactly 99.98.
            if (totalAmountToPay != stickSalesAmount + calculatedAdditionalAmount)
            {
                throw new InvalidOperationException("AWARE - totalAmountToPay must be same as totalSalesAmount + payin operations - payout operations (" + totalAmountToPay + " vs. " + stickSalesAmount + " + " + calculatedAdditionalAmount + ")");
            }
        }

        // This is the complementary set: revenue bookings without the returns prefix, plus tips.
        // Their gross sum must equal stickSalesAmount by itself.
        payInsAndOuts = document.GetBookingPositions().Where(w => (w.BusinessTransactionType == BusinessTransactionType.PositionBooking && (!w.Caption.StartsWith(endOfDayCaptionReturns))) || w.BusinessTransactionType == BusinessTransactionType.Tip);
        // When no booking matches, the sales amount is not compared at all, even if
        // stickSalesAmount is non-zero.
        if (payInsAndOuts != null && payInsAndOuts.Count() > 0)
        {
            decimal calculatedSumPayInsAndOuts = payInsAndOuts.Sum(detail => detail.GrossValue);
            if (stickSalesAmount != calculatedSumPayInsAndOuts)
            {
                throw new InvalidOperationException("AWARE - totalSalesAmount must be same as sum of salesAmountAfterTax (" + stickSalesAmount + " vs. " + calculatedSumPayInsAndOuts + ")");
            }
        }
    }


    /// <summary>
    /// Returns the Lithuanian payment code as text. CreditCard and EcCard share code 2, and a type
    /// absent from the table throws NotSupportedException.
    /// </summary>
    public static string GetPaymentType(PaymentType paymentType)
    {
        if (SupportedPaymentTypesMapping.ContainsKey(paymentType))
        {
            return SupportedPaymentTypesMapping[paymentType];
        }
        throw new NotSupportedException($"Payment type {paymentType} is not supported yet");
    }

    /// <summary>
    /// Codes are stored as strings built from integers, so callers receive text such as "1" for
    /// cash rather than a number.
    /// </summary>
    public static readonly Dictionary<PaymentType, string> SupportedPaymentTypesMapping = new()
    {
        {PaymentType.Cash, 1.ToString()},
        {PaymentType.CreditCard, 2.ToString()},
        {PaymentType.EcCard, 2.ToString()},
        {PaymentType.MultiPurposeVoucher, 4.ToString()},
        {PaymentType.Loyalty, 3.ToString()},
        {PaymentType.Crypto, 8.ToString()},
        {PaymentType.BankAccount, 5.ToString()},
        {PaymentType.Deposit, ""},
    };
    
    /// <summary>
    /// Each entry is a function so that PayIn and PayOut can choose by a parameter: null or empty
    /// gives nonFiscalCollectionDocument, and anything else gives nonFiscalFinancialDocument. Null
    /// receipts map to receipt. Several types map to notImplemented instead of being absent, so
    /// looking them up does not throw.
    /// </summary>
    public static Dictionary<DocumentType, Func<string, string>> SupportedDocumentTypesMapping = new ()
        {
            {DocumentType.Receipt, (_) => LithuaniaDocumentType.receipt.ToString()},
            {DocumentType.PayOut, (par) => string.IsNullOrEmpty(par) ? LithuaniaDocumentType.nonFiscalCollectionDocument.ToString() : LithuaniaDocumentType.nonFiscalFinancialDocument.ToString()},
            {DocumentType.PayIn, (par) => string.IsNullOrEmpty(par) ? LithuaniaDocumentType.nonFiscalCollectionDocument.ToString() : LithuaniaDocumentType.nonFiscalFinancialDocument.ToString()},
            {DocumentType.LongTermOrder, (_) => LithuaniaDocumentType.notImplemented.ToString()},
            {DocumentType.OpeningBalance, (_) => LithuaniaDocumentType.notImplemented.ToString()},
            {DocumentType.CashCheck, (_) => LithuaniaDocumentType.notImplemented.ToString()},
            {DocumentType.EndOfDay, (_) => LithuaniaDocumentType.fiscalDay.ToString()},
            {DocumentType.Purchase, (_) => LithuaniaDocumentType.nonFiscalFinancialDocument.ToString()},
            {DocumentType.NullReceipt, (_) => LithuaniaDocumentType.receipt.ToString()},
            {DocumentType.Report, (_) => LithuaniaDocumentType.nonFiscalDocument.ToString()}
        };
    /// <summary>
    /// Always calls the mapping with an empty string, so PayIn and PayOut resolve to
    /// nonFiscalCollectionDocument here. An unmapped type or a null function throws
    /// NotSupportedException.
    /// </summary>
    public static string GetDocumentType(DocumentType documentType)
    {
        if (SupportedDocumentTypesMapping.TryGetValue(documentType, out var func) && func != null)
        {
            return func("");
        }
        
        throw new NotSupportedException($"Document type {documentType} is not supported yet");
    }

    /// <summary>
    /// Round to nearest multiple of 5 cent
    /// </summary>
    internal static decimal CashRounding(decimal amount) => Math.Round(amount / .05m, MidpointRounding.AwayFromZero) * .05m;



    /// <summary>
    /// Skips cash checks and end-of-day documents. With exactly one payment, and that payment cash,
    /// the first Total's value rounded to 5 cents must equal the payment amount. With payments
    /// present and none of them cash, the Total must carry no rounding. A document with several
    /// payments that include cash matches neither case and is not checked, and neither is a
    /// document without payments.
    /// </summary>
    private static void _ValidateRounding(Fiscalisation.Model.Document.Document document, List<DocumentValidationError> errorList)
    {
        if (document == null)
        {
            return;
        }

        if (document.DocumentType == DocumentType.CashCheck ||
            document.DocumentType == DocumentType.EndOfDay)
        {
            return;
        }

        // if document has only payment via cash, total should be rounded to nearest 5 cent
        if (document?.Payments?.Count == 1
            && document?.Payments[0].PaymentType == PaymentType.Cash)
        {
            var total = document?.Positions?.Where(w => w.Type == DocumentPositionType.Total).Cast<DocumentPositionTotal>()
                .FirstOrDefault();
            if (total != null)
            {
                // Midpoints round away from zero: 10.02 becomes 10.00, while both 10.025 and 10.03
                // become 10.05. A cash payment of 10.00 against a 10.03 total is therefore
                // reported.
                decimal roundedTotal = CashRounding(total.Value);
                if (roundedTotal != document?.Payments[0].Amount)
                {
                    errorList.Add(new DocumentValidationError(
                        ErrorLevel.Error,
                        DocumentLevel.Transaction,
                        $"Total position amount must be rounded to nearest 5 cent for cash payments: {total?.Value} (total origin) --> {roundedTotal} (total rounded) vs. {document?.Payments[0].Amount} (cash payment)",
                        string.Empty));
                }
            }
        }

        // if there is no cash payment, there should not be a rounding
        if
        (document.Payments != null && document.Payments.Count > 0
          && document.Payments.Any(p => p.PaymentType == PaymentType.Cash) == false)
        {
            var total = document?.Positions?.Where(p => p.Type == DocumentPositionType.Total).Cast<DocumentPositionTotal>()
                .FirstOrDefault();
            // A null Rounding counts as no rounding here and is not reported.
            if (total != null && (total.Rounding ?? 0) != 0)
            {
                errorList.Add(new DocumentValidationError(
                    ErrorLevel.Error,
                    DocumentLevel.Position,
                    $"Should not have rounding if payment is not cash",
                    string.Empty));
            }
        }

    }


    /// <summary>
    /// Reads the decimal's scale, the number of digits after the point, which decimal.GetBits
    /// stores in bits 16 to 23 of the fourth element. A null value never counts as exceeding the
    /// limit.
    /// </summary>
    private static bool HasMoreThanNDecimalPlaces(decimal? value, int decimalPlaces, bool ignoreTrailingZeros = true)
    {
        if (value == null)
        {
            return false;
        }

        int[] bits;

        if (ignoreTrailingZeros)
        {
            // Dividing by a one written with many zeros after the point drops trailing zeros, so
            // 1.2300 normalizes to scale 2 and 5.000 to scale 0.
            var normalized = value.Value / 1.000000000000000000000000000000000m;
            bits = decimal.GetBits(normalized);
        }
        else
        {
            bits = decimal.GetBits(value.Value);
        }

        byte scale = (byte)((bits[3] >> 16) & 0x7F);

        return scale > decimalPlaces;
    }


}
