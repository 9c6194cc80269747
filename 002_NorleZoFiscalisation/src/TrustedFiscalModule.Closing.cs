/*
 * Handles end-of-day cash work: it compares counted payments with the expected stock, closes the
 * cash point, and books opening balances and cash differences as fiscal documents.
 * ClosingCashPointCheck reads the expected stock, pairs it with the counted payments and returns
 * what differs. ClosingCashPointClose can run that check first and abort before any document is
 * created. Each booking method builds a document, passes it to StoreDocument, and stamps the
 * returned response with the request's start and completion times. Supplied payments must carry a
 * non-empty UniqueReadablePaymentIdentifier, or InvalidDataException is thrown.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using Microsoft.Extensions.Logging;
using NorleZo.Fiscalisation.Model;
using NorleZo.Fiscalisation.Model.Document;

namespace NorleZo.Fiscalisation;

public sealed partial class TrustedFiscalModule : TrustedFiscalModuleBase, IDisposable
{
    /// <summary>
    /// Returns expected stock minus counted payments. An empty list means every expected payment
    /// was matched with an equal Amount and nothing extra was counted.
    /// </summary>
    public List<Payment> ClosingCashPointCheck(List<Payment> paymentsToCheck)
    {
        ArgumentNullException.ThrowIfNull(paymentsToCheck);
        // The stored documents are used only for the warning below. They do not affect the result.
        var documents = FiscalStorageProvider.DocumentStorageProvider.GetActualDocuments();

        if (paymentsToCheck.Any(a => string.IsNullOrEmpty(a.UniqueReadablePaymentIdentifier)))
        {
            throw new InvalidDataException("You must set 'UniqueReadablePaymentIdentifier' at each payment to check, Source: paymentsToCheck.");
        }

        // Stored payments without an identifier only cause a warning, while counted payments
        // without one cause an exception above.
        if (documents.SelectMany(s => s.Payments).Any(a => string.IsNullOrEmpty(a.UniqueReadablePaymentIdentifier)))
        {
            _logger.LogWarning("You must set 'UniqueReadablePaymentIdentifier' at each payment to check, Source: actualDayDocuments.");
        }

        var debitStock = this.ClosingGetActualStock();
        // Counted entries with the same identifier, currency and payment type are merged. For
        // example, 50 and 45 become one payment of 95, with the caption of the first entry and the
        // exchange rate of the last.
        var inStock = paymentsToCheck.GroupBy(g => (g.UniqueReadablePaymentIdentifier, g.CurrencyIsoCode, g.PaymentType))
            .Select(s => new Payment
            {
                UniqueReadablePaymentIdentifier = s.Key.UniqueReadablePaymentIdentifier,
                CurrencyIsoCode = s.Key.CurrencyIsoCode,
                PaymentType = s.Key.PaymentType,
                Amount = s.Sum(x => x.Amount),
                ForeignAmount = s.Sum(x => x.ForeignAmount),
                Caption = s.First().Caption,
                ForeignAmountExchangeRate = s.Last().ForeignAmountExchangeRate
            })
            .ToList();

        var difference = new List<Payment>();

        foreach (var debitStockpayment in debitStock)
        {
            // Matching relies on Payment.Equals, and the first counted payment it accepts is used.
            var existingPayment = inStock.FirstOrDefault(f => debitStockpayment.Equals(f));
            if (existingPayment is null)
            {
                // An expected payment with nothing counted is reported at its full amount. The
                // object from the expected stock itself goes into the result.
                difference.Add(debitStockpayment);
                continue;
            }
            // Only Amount decides whether there is a difference. The value is expected minus
            // counted, so expected 100 and counted 95 gives 5. ForeignAmount is subtracted the
            // same way, but a difference in ForeignAmount alone is not reported.
            if (existingPayment.Amount != debitStockpayment.Amount)
            {
                difference.Add(new Payment
                {
                    UniqueReadablePaymentIdentifier = debitStockpayment.UniqueReadablePaymentIdentifier,
                    Amount = debitStockpayment.Amount - existingPayment.Amount,
                    CurrencyIsoCode = debitStockpayment.CurrencyIsoCode,
                    ForeignAmount = debitStockpayment.ForeignAmount - existingPayment.ForeignAmount,
                    ForeignAmountExchangeRate = debitStockpayment.ForeignAmountExchangeRate,
                    PaymentType = debitStockpayment.PaymentType,
                    Caption = debitStockpayment.Caption
                });
            }
            // Each matched counted payment is removed, so whatever remains after the loop was
            // counted but not expected.
            inStock.Remove(existingPayment);
        }

        if (inStock.Count > 0)
        {
            // Leftover counted payments are reported through Invert, because the result is
            // expected minus counted.
            difference.AddRange(inStock.Select(s => s.Invert()).ToList());
        }

        // Counted payments always have identifiers, so only entries taken from the expected stock
        // can lack one. Those objects are given a fresh GUID in place.
        foreach (var t in difference.Where(t => string.IsNullOrEmpty(t.UniqueReadablePaymentIdentifier)))
        {
            t.UniqueReadablePaymentIdentifier = Guid.NewGuid().ToString();
        }

        return difference;
    }

    /// <summary>
    /// Creates and stores an end-of-day document. If a cash check is requested, any difference
    /// throws before anything is created or stored.
    /// </summary>
    public FiscalResponse ClosingCashPointClose(User user, List<Payment> paymentsToCheck = null, bool raiseCashDifferenceException = false, bool closeMonth = false)
    {
        // This test runs before the user check, so a null user with a missing list reports the
        // list.
        if (raiseCashDifferenceException && paymentsToCheck == null) throw new ArgumentNullException(nameof(paymentsToCheck));
        ArgumentNullException.ThrowIfNull(user);

        var requestTime = DateTime.Now;

        // Without raiseCashDifferenceException, the list is only validated and is not otherwise
        // used.
        if (paymentsToCheck != null)
        {
            if (paymentsToCheck.Count(c => string.IsNullOrEmpty(c.UniqueReadablePaymentIdentifier)) > 0)
            {
                throw new InvalidDataException("You must set 'UniqueReadablePaymentIdentifier' at each payment to check.");
            }
        }

        if (raiseCashDifferenceException)
        {
            var difference = this.ClosingCashPointCheck(paymentsToCheck);
            // Any non-zero difference aborts the close, whatever its sign. Differences of +5 and
            // -5 are not netted against each other.
            if (difference.Any(s => s.Amount != 0))
            {
                // Throws DataException, not InvalidDataException, so callers can tell a cash
                // mismatch from bad input.
                throw new DataException("Cash difference occured. Closing aborted.");
            }
        }

        // This response may be null. In that case the fiscal number and revision fall back to 0.
        var response = CreateDocument(DocumentType.EndOfDay);

        var documentGuid = Guid.NewGuid();

        var doc = new Document
        {
            DocumentGuid = documentGuid,
            DocumentId = documentGuid.ToString(),
            DocumentType = DocumentType.EndOfDay,
            DocumentNumber = FiscalStorageProvider.DocumentStorageProvider.GetNextEndOfDayNumber(),
            UniqueClientId = this.Client.UniqueClientId,
            ApplicationVersion = this.Client.CashRegister?.Software?.Version,
            CreateDate = DateTime.Now,
            BookDate = DateTime.Now,
            User = user,
            FiscalDocumentNumber = response?.FiscalisationDocumentNumber ?? 0,
            FiscalDocumentRevision = response != null ? global::NorleZo.Fiscalisation.Implementation.Germany.FiscalResponseGermany.FiscalDocumentRevision(response) : 0,
            FiscalDocumentStartTime = DateTimeOffset.Now.ToUnixTimeSeconds()
        };

        // Set from whatever positions the new document holds. None are added here.
        doc.PositionCount = (uint)doc.Positions.Count;

        if (closeMonth)
        {
            // The marker is signalled by the key alone. Its value is empty.
            doc.AdditionalFields.Add("CLOSEMONTH", "");
        }

        // The response from CreateDocument is replaced by the one from StoreDocument, and the
        // replacement is what gets returned.
        response = this.StoreDocument(doc);

        if (response != null)
        {
            response.RequestTime = requestTime;
            response.RequestCompletionTime = DateTime.Now;
        }

        return response;
    }

    /// <summary>
    /// Books the opening stock as a single-position document. Missing id or GUID values are
    /// generated, with the id defaulting to the GUID text.
    /// </summary>
    public FiscalResponse ClosingBookOpeningBalance(User user, List<Payment> openingStockPayment, string documentNumber = null, Guid? documentGuid = null, string documentId = null, string applicationVersion = null)
    {
        ArgumentNullException.ThrowIfNull(openingStockPayment);
        ArgumentNullException.ThrowIfNull(user);

        var requestTime = DateTime.Now;
        if (openingStockPayment.Count(c => string.IsNullOrEmpty(c.UniqueReadablePaymentIdentifier)) > 0)
        {
            throw new InvalidDataException("You must set 'UniqueReadablePaymentIdentifier' at each payment to check.");
        }

        // All amounts are summed across currencies into one tax-free position, with net equal to
        // gross and tax 0 (without a TaxFreeVat: VAT identification 0 at 0 %).
        var sum = openingStockPayment.Sum(s => s.Amount);
        // A caller-supplied GUID lets the same opening balance be booked again with a stable
        // identity.
        var guid = documentGuid ?? Guid.NewGuid();
        var defaultVat = _fiscalModule.CountryProperties.TaxFreeVat;

        var response = CreateDocument(DocumentType.OpeningStock);

        // Payments are grouped by identifier and currency only, unlike the check, which also
        // groups by type. Caption and payment type come from the last entry of each group.
        var doc = new Document(response)
        {
            DocumentGuid = guid,
            DocumentId = documentId ?? guid.ToString(),
            CreateDate = DateTime.Now,
            BookDate = DateTime.Now,
            User = user,
            DocumentType = DocumentType.OpeningStock,
            DocumentTypeCaption = "OpeningStock",
            UniqueClientId = Client.UniqueClientId,
            DocumentNumber = documentNumber,
            PositionCount = 1,
            Positions =
            [
                new DocumentPositionBooking
                {
                    // Position numbering starts at 0 here.
                    PositionNumber = 0,
                    BusinessTransactionType = BusinessTransactionType.OpeningStock,
                    Caption = "OpeningStock",
                    NetValue = sum,
                    GrossValue = sum,
                    VatIdentification = defaultVat?.VatIdentification ?? 0,
                    VatPercent = defaultVat?.VatPercent ?? 0,
                    TaxValue = 0
                }
            ],
            Payments = openingStockPayment.GroupBy(g => (g.UniqueReadablePaymentIdentifier, g.CurrencyIsoCode))
                .Select(s => new DocumentPayment
                {
                    CurrencyIsoCode = s.Key.CurrencyIsoCode,
                    UniqueReadablePaymentIdentifier = s.Key.UniqueReadablePaymentIdentifier,
                    Amount = s.Sum(x => x.Amount),
                    ForeignAmount = s.Sum(x => x.ForeignAmount),
                    ForeignAmountExchangeRate = s.Last().ForeignAmountExchangeRate,
                    Caption = s.Last().Caption,
                    PaymentType = s.Last().PaymentType
                })
                .ToList()
        };

        // The version is replaced only when one is given. Otherwise the document keeps whatever
        // the response-based constructor set.
        if (applicationVersion != null)
        {
            doc.ApplicationVersion = applicationVersion;
        }

        response = this.StoreDocument(doc);

        if (response != null)
        {
            response.RequestTime = requestTime;
            response.RequestCompletionTime = DateTime.Now;
        }

        return response;
    }

    /// <summary>
    /// Books a cash difference, usually the output of ClosingCashPointCheck, through the shared
    /// pay-out routine under the StockDifference transaction type.
    /// </summary>
    public FiscalResponse ClosingBookCashDifference(User user, List<Payment> paymentToBook, string reason = "", string documentNumber = null, Guid? documentGuid = null, string documentId = null)
    {
        ArgumentNullException.ThrowIfNull(user);
        ArgumentNullException.ThrowIfNull(paymentToBook);
        var requestTime = DateTime.Now;
        if (paymentToBook.Count(c => string.IsNullOrEmpty(c.UniqueReadablePaymentIdentifier)) > 0)
        {
            throw new InvalidDataException("You must set 'UniqueReadablePaymentIdentifier' at each payment to check.");
        }

        // The booking caption is fixed. The free-text reason is passed along separately, and the
        // final argument is left null.
        var response = _ClosingBookPayOut(user, BusinessTransactionType.StockDifference, "Cash difference", paymentToBook, reason, documentNumber, documentGuid, documentId, null);

        if (response != null)
        {
            response.RequestTime = requestTime;
            response.RequestCompletionTime = DateTime.Now;
        }

        return response;
    }
}
