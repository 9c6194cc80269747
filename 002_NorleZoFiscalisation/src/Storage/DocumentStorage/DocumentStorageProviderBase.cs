/*
 * Builds an end-of-day closing document from the day's stored documents, and declares the storage
 * operations that concrete providers implement. GetEndOfDayDocument takes the provider's actual
 * documents and its next end-of-day number and hands them to GetEndOfDayDocumentOfCollection. That
 * method appends positions in a fixed order: opening balance, revenue and returns per VAT rate,
 * other bookings, an expected-balance subtotal, cash differences, an actual-balance subtotal, an
 * optional rounding subtotal, cashbox balances and a closing total. Each subtotal sums the
 * positions appended before it, so the order of the steps decides the figures. Payments, discount
 * and surcharge statistics, special goods sales and counts are then attached, and the new document
 * is returned without being stored.
 */
using Microsoft.Extensions.Logging;
using Newtonsoft.Json;
using NorleZo.Common;
using NorleZo.Common.Logging;
using NorleZo.Fiscalisation.Configuration;
using NorleZo.Fiscalisation.Entities;
using NorleZo.Fiscalisation.Implementation;
using NorleZo.Fiscalisation.Model;
using NorleZo.Fiscalisation.Model.Document;
using System.ComponentModel.DataAnnotations;
using System.Globalization;

namespace NorleZo.Fiscalisation.Storage.DocumentStorage;

public abstract partial class DocumentStorageProviderBase(ILogger logger, Guid clientId) : LoggingBase(logger, nameof(LocalDocumentStorageProvider)), IDocumentStorageProvider
{
    /// <summary>
    /// These captions label the summary rows that GetEndOfDayDocumentOfCollection writes. Changing
    /// a value changes the caption of that row in every end-of-day document built here.
    /// </summary>
    public const string EndOfDayCaptionOpeningBalance = "Opening balance";
    public const string EndOfDayCaptionReturns = "Returns";
    public const string EndOfDayCaptionRevenue = "Revenue";
    public const string EndOfDayCaptionExpectedBalance = "Expected balance";
    public const string EndOfDayCaptionActualBalance = "Actual balance";
    public const string EndOfDayCaptionRoundingBalance = "Rounding balance";
    public const string EndOfDayCaptionClosingBalance = "Closing balance";
    public const string EndOfDayCaptionInvoices = "Invoices";
    /// <summary>
    /// The following names are keys in the end-of-day document's AdditionalFields rather than
    /// position captions. The sums are written with invariant culture and the counts as plain
    /// integers.
    /// </summary>
    public const string EndOfDayAdditionalFieldsCaptionDiscountsSum = "DayDiscountsAmount";
    public const string EndOfDayAdditionalFieldsCaptionSurchargesSum = "DaySurchargesAmount";
    public const string EndOfDayAdditionalFieldsCaptionDiscountsCount = "DayDiscountsNumber";
    public const string EndOfDayAdditionalFieldsCaptionSurchargesCount = "DaySurchargesNumber";
    public static readonly string EndOfDayAdditionalFieldsCaptionSpecialGoodsSales = "SpecialGoodsSales";
    public const string EndOfDayAdditionalFieldsCaptionTerminalVatRateChangeLastDate = "TerminalVatRateChangeLastDate";
    public const string EndOfDayAdditionalFieldsCaptionTerminalVatRateChangeCount = "TerminalVatRateChangeCount";
    /// <summary>
    /// A provider cannot be built for an empty client id: the property initializer throws
    /// ArgumentNullException during construction, before any member can be called.
    /// </summary>
    protected Guid ClientId { get; } = clientId == Guid.Empty ? throw new ArgumentNullException(nameof(clientId)) : clientId;
    public abstract bool StoreErrorDocumentsToDisk { get; set; }

    public abstract bool DocumentExists(Guid documentGuid, int daysBack = -1);

    public abstract bool DocumentExists(string documentId, int daysBack = -1);

    public abstract IEnumerable<StoredDocument> FetchStoredDocuments(DateTime fromDate, DateTime tillDate);

    public abstract int FetchStoredDocumentClosingCount(DateTime fromDate, DateTime tillDate);

    public abstract void ExportDep131(FiscalClient fiscalClient, DateTime fromDate, DateTime tillDate, Stream outputStream);

    public abstract List<Document> GetActualDocuments();

    public abstract Document GetDocument(Guid documentGuid, int daysBack = -1);

    public abstract Document GetDocument(string documentId, int daysBack = -1);

    public abstract Document GetDocumentByDocumentNumber(string documentNumber, int daysBack = -1);

    public abstract Document GetDocument(int fiscalDocumentNr, int daysBack = -1);

    public abstract FiscalResponse GetDocumentResponse(Guid documentGuid, int daysBack = -1);

    public abstract FiscalResponse GetDocumentResponse(string documentId, int daysBack = -1);

    public abstract FiscalResponse GetDocumentResponse(int fiscalDocumentNr, int daysBack = -1);

    /// <summary>
    /// Tries the three identifiers of the reference in turn: GUID, then fiscal document number,
    /// then document id. It returns the first non-null response, or null if none of the three
    /// lookups finds one.
    /// </summary>
    public virtual FiscalResponse GetDocumentResponse(DocumentReference documentReference, int daysBack = -1)
    {
        return (GetDocumentResponse(documentReference.DocumentGuid, daysBack) ??
                GetDocumentResponse(documentReference.FiscalDocumentNumber, daysBack)) ??
                GetDocumentResponse(documentReference.DocumentId, daysBack);
    }

    /// <summary>
    /// The arguments are evaluated left to right, so GetActualDocuments runs before
    /// GetNextEndOfDayNumber. The result is only built here; storing it is left to the caller.
    /// </summary>
    public Document GetEndOfDayDocument(FiscalClient client, bool closeMonth = false, User user = null, List<(BusinessTransactionType BusinessTransactionType, bool AllowPositiveAmounts)> businessTransactionTypesExcludedFromRevenue = null)
    {
        return GetEndOfDayDocumentOfCollection(GetActualDocuments(), client, GetNextEndOfDayNumber(), closeMonth, user, businessTransactionTypesExcludedFromRevenue);
    }

    public abstract DateTimeOffset? GetLastClosingDateTime();

    public abstract Document GetLastClosingDocument();

    public abstract (DateTimeOffset?, bool) GetLastNullReceiptOrFirstReceiptDateTime();
    public abstract Document GetLastDocument(bool onlyActual = true);

    public abstract DateTimeOffset? GetLastBookDateForDocumentType(DocumentType documentType);

    public abstract FiscalResponse GetLastDocumentResponse(bool onlyActual = true, bool requiresFiscalResponseSignature = false);
    public abstract string GetNextEndOfDayNumber();

    public abstract void StoreDocumentDocumentStore(IFiscalModulImplementation fiscalModule, FiscalClient client,
      Document document, FiscalResponse response, string cloudApiKey, string cloudApiSecret);

    public abstract void StoreDocumentErrorInformation(DocumentErrorInformation errorInformation);

    
    /// <summary>
    /// The default does nothing; a provider overrides it to remember the type of a created document
    /// so that GetCreatedDocumentType can return it.
    /// </summary>
    public virtual void StoreCreatedDocumentType(Guid documentGuid, DocumentType documentType) { }


    public abstract Dictionary<Guid, FiscalResponse> GetCreatedDocuments();

    public abstract bool StoreCreatedDocument(Guid documentGuid, out FiscalResponse response);

    public abstract void UpdateCreatedDocument(Guid documentGuid, FiscalResponse fiscalResponse);

    public abstract void RemoveCreatedDocument(Guid documentGuid);


    /// <summary>
    /// Without an override, every created document reports an unknown type (null).
    /// </summary>
    public virtual DocumentType? GetCreatedDocumentType(Guid documentGuid)
    {
        return null;
    }


    public abstract DateTime? GetNextClosingDate(DateTime fromDate);

    #region Implementation

    /// <summary>
    /// Before anything is summed, end-of-day and training-return documents are dropped from the
    /// collection. Their positions therefore never reach any of the totals below.
    /// </summary>
    internal static Document GetEndOfDayDocumentOfCollection(List<Document> actualDayDocuments, FiscalClient client, string nextEodDocumentNumber, bool closeMonth = false, User user = null, List<(BusinessTransactionType BusinessTransactionType, bool AllowPositiveAmounts)> businessTransactionTypesExcludedFromRevenue = null)
    {
        if (actualDayDocuments.Any(a => a.DocumentType == DocumentType.EndOfDay || a.DocumentType == DocumentType.TrainingReturn))
        {
            actualDayDocuments = actualDayDocuments.Where(w => w.DocumentType != DocumentType.EndOfDay && w.DocumentType != DocumentType.TrainingReturn).ToList();
        }

        // Positions are appended strictly in reporting order. Each subtotal and the final total
        // sum the VAT positions already in this list, so moving a step changes the balances that
        // follow it.
        List<DocumentPositionBase> documentPositions = [];

        // A null exclusion list is treated as empty, which switches off the item-to-booking branch
        // further down.
        businessTransactionTypesExcludedFromRevenue ??= [];

        if (actualDayDocuments.Any(a => a.DocumentType == DocumentType.CashbookChangeCashPosition))
        {
            // Bookings from non-training cash position documents become the opening balance. They
            // are grouped by transaction type, VAT data and accounting identifier, and every group
            // is captioned "Opening balance". TaxValue2 is summed only when the group has a second
            // VAT rate.
            documentPositions.AddRange(actualDayDocuments
                                  .Where(w => w.DocumentType == DocumentType.CashbookChangeCashPosition && !w.IsTraining)
                                  .SelectMany(s => s.Positions.Where(w => w.Type == DocumentPositionType.Booking))
                                  .Cast<DocumentPositionBooking>()
                                  .GroupBy(g => new { g.BusinessTransactionType, g.VatIdentification, g.VatPercent, g.VatPercent2, g.AccountingIdentifier })
                                  .Select(u =>
                                  {
                                      DocumentPositionBooking ci = new()
                                      {
                                          Caption = EndOfDayCaptionOpeningBalance,
                                          BusinessTransactionType = u.Key.BusinessTransactionType,
                                          VatIdentification = u.Key.VatIdentification,
                                          VatPercent = u.Key.VatPercent,
                                          VatPercent2 = u.Key.VatPercent2,
                                          AccountingIdentifier = u.Key.AccountingIdentifier,
                                          NetValue = u.Sum(s => s.NetValue),
                                          TaxValue = u.Sum(s => s.TaxValue),
                                          TaxValue2 = u.Key.VatPercent2 == null ? null : u.Sum(s => s.TaxValue2),
                                          GrossValue = u.Sum(s => s.GrossValue)
                                      };
                                      return ci;
                                  })
                                  );
        }

        List<DocumentPositionBooking> revenueBookings = [];
        // Items with a gross value of zero or more count as revenue, and negative items count as
        // returns. An item of 0.00 therefore lands in a "Revenue" row, never in "Returns".
        revenueBookings.AddRange(GetRevenueBookings(actualDayDocuments, EndOfDayCaptionRevenue, w => w.GrossValue >= 0, businessTransactionTypesExcludedFromRevenue));
        revenueBookings.AddRange(GetRevenueBookings(actualDayDocuments, EndOfDayCaptionReturns, w => w.GrossValue < 0, businessTransactionTypesExcludedFromRevenue));
        documentPositions.AddRange(revenueBookings);

        List<DocumentPositionBooking> normalBookings = [];
        // Bookings that IsPayOutBooking accepts are summed per type, VAT data, accounting
        // identifier, caption and pay-out type. Two pay-outs with the same caption and VAT but
        // different PayOutType therefore stay in separate rows.
        normalBookings.AddRange(actualDayDocuments
                                .Where(w => !w.DocumentType.In(DocumentType.CashbookChangeCashPosition, DocumentType.CashbookChangeBalance, DocumentType.OpenReceipt, DocumentType.CashbookRegister) && !w.IsTraining)
                                .SelectMany(s => s.Positions.Where(w => w.Type == DocumentPositionType.Booking))
                                .Cast<DocumentPositionBooking>()
                                .Where(IsPayOutBooking)
                                .GroupBy(g => new { g.BusinessTransactionType, g.VatIdentification, g.VatPercent, g.VatPercent2, g.AccountingIdentifier, g.Caption, g.PayOutType })
                                .Select(u => new DocumentPositionBooking
                                {
                                    Caption = u.Key.Caption,
                                    PayOutType = u.Key.PayOutType,
                                    BusinessTransactionType = u.Key.BusinessTransactionType,
                                    VatIdentification = u.Key.VatIdentification,
                                    VatPercent = u.Key.VatPercent,
                                    VatPercent2 = u.Key.VatPercent2,
                                    AccountingIdentifier = u.Key.AccountingIdentifier,
                                    NetValue = u.Sum(s => s.NetValue),
                                    TaxValue = u.Sum(s => s.TaxValue),
                                    TaxValue2 = u.Key.VatPercent2 == null ? null : u.Sum(s => s.TaxValue2),
                                    GrossValue = u.Sum(s => s.GrossValue),
                                }));
        // Payments and cash deposits are copied one by one, not grouped. Each copy keeps its own
        // caption and AdditionalFields.
        normalBookings.AddRange(actualDayDocuments
                                .Where(w => !w.DocumentType.In(DocumentType.CashbookChangeCashPosition, DocumentType.CashbookChangeBalance, DocumentType.OpenReceipt, DocumentType.CashbookRegister) && !w.IsTraining)
                                .SelectMany(s => s.Positions.Where(w => w.Type == DocumentPositionType.Booking))
                                .Cast<DocumentPositionBooking>()
                                .Where(w => w.BusinessTransactionType.In(BusinessTransactionType.Payment, BusinessTransactionType.CashDeposit))
                                .Select(s => new DocumentPositionBooking
                                {
                                    Caption = s.Caption,
                                    BusinessTransactionType = s.BusinessTransactionType,
                                    VatIdentification = s.VatIdentification,
                                    VatPercent = s.VatPercent,
                                    VatPercent2 = s.VatPercent2,
                                    AccountingIdentifier = s.AccountingIdentifier,
                                    NetValue = s.NetValue,
                                    TaxValue = s.TaxValue,
                                    TaxValue2 = s.TaxValue2,
                                    GrossValue = s.GrossValue,
                                    AdditionalFields = s.AdditionalFields,
                                }));

        // Items of an excluded transaction type leave the revenue rows and appear here as single
        // bookings captioned with the item caption. The test is the one GetRevenueBookings uses: a
        // negative item is always excluded, and a positive item only when AllowPositiveAmounts is
        // false.
        if (businessTransactionTypesExcludedFromRevenue.Count > 0)
        {
            normalBookings.AddRange(actualDayDocuments
                                    .Where(w => !w.DocumentType.In(DocumentType.CashbookChangeCashPosition, DocumentType.CashbookChangeBalance, DocumentType.OpenReceipt, DocumentType.CashbookRegister) && !w.IsTraining)
                                    .SelectMany(s => s.Positions.Where(w => w.Type == DocumentPositionType.Item))
                                    .Cast<DocumentPositionItem>()
                                    .Where(w => businessTransactionTypesExcludedFromRevenue.Any(a => a.BusinessTransactionType == w.BusinessTransactionType && (w.GrossValue < 0 || !a.AllowPositiveAmounts)))
                                    .Select(s => new DocumentPositionBooking
                                    {
                                        Caption = s.ItemCaption,
                                        BusinessTransactionType = s.BusinessTransactionType,
                                        VatIdentification = s.VatIdentification,
                                        VatPercent = s.VatPercent,
                                        VatPercent2 = s.VatPercent2,
                                        NetValue = s.NetValue,
                                        TaxValue = s.TaxValue,
                                        TaxValue2 = s.TaxValue2,
                                        GrossValue = s.GrossValue,
                                        AdditionalFields = s.AdditionalFields,
                                    }));
        }

        documentPositions.AddRange(normalBookings);

        // The expected balance is the gross sum of everything appended so far: opening balance,
        // revenue, returns and the other bookings.
        documentPositions.Add(new DocumentPositionSubTotal
        {
            BaseValue = documentPositions.Where(w => w is DocumentPositionVatPosition).Cast<DocumentPositionVatPosition>().Sum(s => s.GrossValue),
            Value = documentPositions.Where(w => w is DocumentPositionVatPosition).Cast<DocumentPositionVatPosition>().Sum(s => s.GrossValue),
            Caption = EndOfDayCaptionExpectedBalance
        });

        // Cash differences are grouped together with the first non-empty "Reason" entry of their
        // AdditionalFields, so bookings with different reasons stay apart. When no reason exists,
        // the key's value is null and the row stores "Reason" with a null value.
        documentPositions.AddRange(actualDayDocuments
                                   .Where(w => !w.DocumentType.In(DocumentType.CashbookChangeCashPosition, DocumentType.CashbookChangeBalance, DocumentType.OpenReceipt, DocumentType.CashbookRegister) && !w.IsTraining)
                                   .SelectMany(s => s.Positions.Where(w => w.Type == DocumentPositionType.Booking))
                                   .Cast<DocumentPositionBooking>()
                                   .Where(w => w.BusinessTransactionType == BusinessTransactionType.CashDifference)
                                   .GroupBy(g => new
                                   {
                                       g.BusinessTransactionType,
                                       g.VatIdentification,
                                       g.VatPercent,
                                       g.VatPercent2,
                                       g.AccountingIdentifier,
                                       g.Caption,
                                       Reason = g.AdditionalFields.FirstOrDefault(a => a.Key == "Reason" && !string.IsNullOrEmpty(a.Value)).Value
                                   })
                                   .Select(u => new DocumentPositionBooking
                                   {
                                       Caption = u.Key.Caption,
                                       BusinessTransactionType = u.Key.BusinessTransactionType,
                                       VatIdentification = u.Key.VatIdentification,
                                       VatPercent = u.Key.VatPercent,
                                       VatPercent2 = u.Key.VatPercent2,
                                       AdditionalFields = new Dictionary<string, string> { { "Reason", u.Key.Reason } },
                                       AccountingIdentifier = u.Key.AccountingIdentifier,
                                       NetValue = u.Sum(s => s.NetValue),
                                       TaxValue = u.Sum(s => s.TaxValue),
                                       TaxValue2 = u.Key.VatPercent2 == null ? null : u.Sum(s => s.TaxValue2),
                                       GrossValue = u.Sum(s => s.GrossValue)
                                   }));

        // Summed again over the whole list, so the actual balance is the expected balance plus the
        // cash differences just appended.
        documentPositions.Add(new DocumentPositionSubTotal
        {
            BaseValue = documentPositions.Where(w => w is DocumentPositionVatPosition).Cast<DocumentPositionVatPosition>().Sum(s => s.GrossValue),
            Value = documentPositions.Where(w => w is DocumentPositionVatPosition).Cast<DocumentPositionVatPosition>().Sum(s => s.GrossValue),
            Caption = EndOfDayCaptionActualBalance
        });

        // Summarize all rounding of every day document
        IEnumerable<DocumentPositionTotal> roundingTotals = actualDayDocuments
                                      .Where(w => !w.DocumentType.In(DocumentType.CashbookChangeCashPosition, DocumentType.CashbookChangeBalance, DocumentType.OpenReceipt, DocumentType.CashbookRegister) && !w.IsTraining)
                                      .SelectMany(s => s.Positions.Where(w => w.Type == DocumentPositionType.Total))
                                      .Cast<DocumentPositionTotal>()
                                      .Where(w => w.Rounding is not null and not 0);

        // The signed sum of all non-zero roundings on the day's totals. Example: roundings of
        // +0.02 and -0.01 give 0.01.
        decimal documentGroupRounding = roundingTotals.Sum(s => s.Rounding ?? 0);

        IFiscalCountryProperties fiscalCountryProperties = FiscalCountryPropertiesBase<RequiredAttribute>.GetFiscalCountryProperties(client.FiscalCountry);
        // Whether a rounding subtotal row is written depends on the client's fiscal country. The
        // rounding still enters the closing total below in either case.
        if (fiscalCountryProperties.RoundingSummaryInEndOfDay)
        {
            documentPositions.Add(new DocumentPositionSubTotal
            {
                RoundingCount = roundingTotals.Count(),
                Value = documentGroupRounding,
                BaseValue = documentGroupRounding,
                Caption = EndOfDayCaptionRoundingBalance
            });
        }

        // Cashbox balance bookings are grouped the same way as the other bookings and come after
        // the balance subtotals. Only the closing total includes them.
        documentPositions.AddRange(actualDayDocuments
                                   .Where(w => !w.DocumentType.In(DocumentType.CashbookChangeCashPosition, DocumentType.CashbookChangeBalance, DocumentType.OpenReceipt, DocumentType.CashbookRegister) && !w.IsTraining)
                                   .SelectMany(s => s.Positions.Where(w => w.Type == DocumentPositionType.Booking))
                                   .Cast<DocumentPositionBooking>()
                                   .Where(w => w.BusinessTransactionType == BusinessTransactionType.CashboxBalance)
                                   .GroupBy(g => new { g.BusinessTransactionType, g.VatIdentification, g.VatPercent, g.VatPercent2, g.AccountingIdentifier, g.Caption })
                                   .Select(u =>
                                   {
                                       DocumentPositionBooking ci = new()
                                       {
                                           Caption = u.Key.Caption,
                                           BusinessTransactionType = u.Key.BusinessTransactionType,
                                           VatIdentification = u.Key.VatIdentification,
                                           VatPercent = u.Key.VatPercent,
                                           VatPercent2 = u.Key.VatPercent2,
                                           AccountingIdentifier = u.Key.AccountingIdentifier,
                                           NetValue = u.Sum(s => s.NetValue),
                                           TaxValue = u.Sum(s => s.TaxValue),
                                           TaxValue2 = u.Key.VatPercent2 == null ? null : u.Sum(s => s.TaxValue2),
                                           GrossValue = u.Sum(s => s.GrossValue)
                                       };
                                       return ci;
                                   })
                                   );

        // Closing balance is the gross sum of all VAT positions plus the summed rounding. Example:
        // positions totalling 100.00 with a rounding of -0.02 give Value 99.98 and Rounding -0.02.
        documentPositions.Add(new DocumentPositionTotal
        {
            BaseValue = documentPositions.Where(w => w is DocumentPositionVatPosition).Cast<DocumentPositionVatPosition>().Sum(s => s.GrossValue) + documentGroupRounding,
            Value = documentPositions.Where(w => w is DocumentPositionVatPosition).Cast<DocumentPositionVatPosition>().Sum(s => s.GrossValue) + documentGroupRounding,
            Caption = EndOfDayCaptionClosingBalance,
            Rounding = documentGroupRounding
        });

        List<DocumentPayment> payments = GetEndOfDayPayments(actualDayDocuments, client);

        // PositionCount is taken from the finished list, so every position must be appended before
        // this point. Each call creates a new GUID and stamps the local time as both create and
        // book date.
        Document endOfDayClosingDocument = new()
        {
            DocumentType = DocumentType.EndOfDay,
            CreateDate = DateTime.Now,
            BookDate = DateTime.Now,
            CancellationDocument = false,
            DocumentGuid = Guid.NewGuid(),
            ApplicationVersion = client.CashRegister?.Software?.Version,
            DocumentNumber = nextEodDocumentNumber,
            DocumentTypeCaption = "EndOfDay",
            UniqueClientId = client.UniqueClientId,
            Positions = documentPositions,
            Payments = payments,
            AllowedVatDeviation = 0.10M,
            FiscalClient = client,
            PositionCount = Convert.ToUInt32(documentPositions.Count),
            User = user,
        };

        // Discounts and surcharges are read from item positions of the non-training, non-cashbook
        // documents. The sign of DiscountValue decides the kind, and a reversal flips the reading.
        decimal discountsSum = 0.0M;
        decimal surchargesSum = 0.0M;
        int discountsCount = 0;
        int surchargesCount = 0;
        foreach (Document document in actualDayDocuments.Where(w => !w.DocumentType.In(DocumentType.CashbookChangeCashPosition, DocumentType.CashbookChangeBalance, DocumentType.OpenReceipt, DocumentType.CashbookRegister) && !w.IsTraining))
        {
            foreach (DocumentPositionItem item in document.Positions.Where(w => w.Type == DocumentPositionType.Item).Cast<DocumentPositionItem>())
            {
                if (item.Discounts != null)
                {
                    foreach (Discount discount in item.Discounts)
                    {
                        // A position counts as reversed if either its document is a cancellation
                        // or the position itself is a cancellation position.
                        bool isReversal = document.CancellationDocument || item.CancellationPosition;

                        // On a normal position a positive value is a discount. On a reversal a
                        // negative value is a discount, so cancelling an earlier 2.00 discount
                        // adds -2.00 and nets the sum back out. A value of zero is counted as
                        // neither.
                        if ((!isReversal && discount.DiscountValue > 0) || (isReversal && discount.DiscountValue < 0))
                        {
                            discountsSum += discount.DiscountValue;
                            discountsCount++;
                        }

                        if ((!isReversal && discount.DiscountValue < 0) || (isReversal && discount.DiscountValue > 0))
                        {
                            // Surcharges are stored with flipped sign. Example: a normal position
                            // with DiscountValue -1.50 adds 1.50 to surchargesSum and one to the
                            // count.
                            surchargesSum += discount.DiscountValue * -1;
                            surchargesCount++;
                        }
                    }
                }
            }
        }

        // Invariant culture keeps the decimal point fixed, so 1.5 is always written as "1.5"
        // whatever the machine locale is.
        endOfDayClosingDocument.AdditionalFields.Add(EndOfDayAdditionalFieldsCaptionDiscountsSum, discountsSum.ToString(CultureInfo.InvariantCulture));
        endOfDayClosingDocument.AdditionalFields.Add(EndOfDayAdditionalFieldsCaptionSurchargesSum, surchargesSum.ToString(CultureInfo.InvariantCulture));
        endOfDayClosingDocument.AdditionalFields.Add(EndOfDayAdditionalFieldsCaptionDiscountsCount, discountsCount.ToString());
        endOfDayClosingDocument.AdditionalFields.Add(EndOfDayAdditionalFieldsCaptionSurchargesCount, surchargesCount.ToString());

        AddSpecialGoodsSalesToAdditionalFields(actualDayDocuments, endOfDayClosingDocument);

        // The month-close marker is a key with an empty value; only its presence carries meaning.
        if(closeMonth)
        {
            endOfDayClosingDocument.AdditionalFields.Add("CLOSEMONTH", "");
        }

        //Fill in customer count
        int customerCountWithValue = actualDayDocuments.Where(w => !w.DocumentType.In(DocumentType.CashbookRegister, DocumentType.CashbookChangeBalance, DocumentType.DeliveryNote, DocumentType.Training))
            .Count(c => c.Positions.Any(a => a.Type == DocumentPositionType.Item));

        //Fill in item count
        int itemCount = actualDayDocuments
                                    .SelectMany(p => p.Positions.Where(w => w.Type == DocumentPositionType.Item))
                                    .Cast<DocumentPositionItem>()
                                    .GroupBy(g => g.ItemId)
                                    .Count();

        endOfDayClosingDocument.AdditionalFields.Add("Customer count", customerCountWithValue.ToString());
        endOfDayClosingDocument.AdditionalFields.Add("Item count", itemCount.ToString());

        // Position numbers start at 0 and follow the final order of the list, so they must be
        // assigned after the last position is added.
        for (int i = 0; i < endOfDayClosingDocument.Positions.Count; i++)
        {
            endOfDayClosingDocument.Positions[i].PositionNumber = i;
        }

        return endOfDayClosingDocument;
    }

    /// <summary>
    /// The bookings summed per type, VAT, account, caption and pay-out type: all but payments and
    /// cash deposits (copied one by one), cash differences and cashbox balances (placed after the
    /// balances).
    /// </summary>
    private static bool IsPayOutBooking(DocumentPositionBooking booking)
    {
        // Only these four types are routed elsewhere in GetEndOfDayDocumentOfCollection; every
        // other booking type passes this test and is summed.
        return !booking.BusinessTransactionType.In(BusinessTransactionType.Payment, BusinessTransactionType.CashDeposit,
            BusinessTransactionType.CashDifference, BusinessTransactionType.CashboxBalance);
    }

    /// <summary>
    /// Merges the payments of all non-training documents and then adds the gross value of the day's
    /// invoices as an invoice payment.
    /// </summary>
    internal static List<DocumentPayment> GetEndOfDayPayments(List<Document> actualDayDocuments, FiscalClient client)
    {
        // Payments are grouped by caption, readable identifier, currency, exchange rate and
        // payment type, with Amount and ForeignAmount summed per group. Documents whose Payments
        // is null are skipped. The results are new objects, so changing them below leaves the
        // source documents untouched.
        List<DocumentPayment> payments = actualDayDocuments
                            .Where(w => w.Payments != null && !w.IsTraining)
                            .SelectMany(s => s.Payments)
                            .GroupBy(g => new { g.Caption, g.UniqueReadablePaymentIdentifier, g.CurrencyIsoCode, g.ForeignAmountExchangeRate, g.PaymentType })
                            .Select(s => new DocumentPayment
                            {
                                Caption = s.Key.Caption,
                                UniqueReadablePaymentIdentifier = s.Key.UniqueReadablePaymentIdentifier,
                                Amount = s.Sum(f => f.Amount),
                                CurrencyIsoCode = s.Key.CurrencyIsoCode,
                                ForeignAmount = s.Sum(f => f.ForeignAmount),
                                ForeignAmountExchangeRate = s.Key.ForeignAmountExchangeRate,
                                PaymentType = s.Key.PaymentType
                            })
                            .ToList();

        // The gross value of all booking and item positions on non-training invoices. Both
        // position kinds are cast to DocumentPositionVatPosition to read GrossValue.
        decimal invoicesSum = actualDayDocuments
                             .Where(a => a.DocumentType == DocumentType.Invoice && !a.IsTraining)
                             .SelectMany(s => s.Positions)
                             .Where(w => w.Type.In(DocumentPositionType.Booking, DocumentPositionType.Item))
                             .Cast<DocumentPositionVatPosition>()
                             .Sum(s => s.GrossValue);

        // A zero invoice sum, including invoices whose positions cancel out, adds no invoice
        // payment row.
        if (invoicesSum != 0)
        {
            // The sum is booked in the register currency, or in EUR when the register or its
            // currency is missing. If an invoice payment already exists in that currency, the
            // first such group absorbs it. Example: an existing 100.00 plus invoices of 250.00
            // gives 350.00.
            DocumentPayment endOfDayInvoicePayment = payments.FirstOrDefault(a => a.PaymentType == PaymentType.Invoice && a.CurrencyIsoCode == (client.CashRegister?.CurrencyIsoCode ?? "EUR"));
            if (endOfDayInvoicePayment != null)
            {
                endOfDayInvoicePayment.Amount += invoicesSum;
            }
            else
            {
                // Otherwise a new invoice payment row is appended after the grouped payments, with
                // fixed caption and identifier.
                payments.Add(new DocumentPayment
                {
                    Caption = EndOfDayCaptionInvoices,
                    PaymentType = PaymentType.Invoice,
                    CurrencyIsoCode = client.CashRegister?.CurrencyIsoCode ?? "EUR",
                    UniqueReadablePaymentIdentifier = "InvoiceBankAccount",
                    Amount = invoicesSum
                });
            }
        }

        return payments;
    }

    /// <summary>
    /// Collects item positions of non-training receipts and invoices that pass both the exclusion
    /// rule and the caller's filter, and sums them into one booking per VAT rate. A null exclusion
    /// list excludes nothing.
    /// </summary>
    private static List<DocumentPositionBooking> GetRevenueBookings(List<Document> actualDayDocuments, string caption, Func<DocumentPositionItem, bool> revenueReturnEvaluation, List<(BusinessTransactionType BusinessTransactionType, bool AllowPositiveAmounts)> excludedBusinessTransactionTypes = null)
    {
        List<DocumentPositionBooking> revenueBookings = [];

        foreach (DocumentPositionItem itemPosition in actualDayDocuments
            .Where(a => a.DocumentType.In(DocumentType.Receipt, DocumentType.Invoice) && !a.IsTraining)
            .SelectMany(s => s.Positions.Where(w => w.Type == DocumentPositionType.Item))
            .Cast<DocumentPositionItem>()
            .Where(w => excludedBusinessTransactionTypes == null || !excludedBusinessTransactionTypes.Any(a => a.BusinessTransactionType == w.BusinessTransactionType && (w.GrossValue < 0 || !a.AllowPositiveAmounts)))
            .Where(revenueReturnEvaluation))
        {
            DocumentPositionBooking revenueBooking;
            // The plain path is taken unless the item asks for sub item VAT calculation and
            // actually has sub items. An empty or null SubItems list falls back to the item's own
            // VAT data.
            if (!itemPosition.UseSubItemVatCalculation || itemPosition.SubItems == null || itemPosition.SubItems.Count == 0)
            {
                // Rows are matched on VAT identification and both rates, so items sharing all
                // three feed one row.
                revenueBooking = revenueBookings.FirstOrDefault(f =>
                {
                    return (f.VatIdentification == itemPosition.VatIdentification &&
                            f.VatPercent == itemPosition.VatPercent &&
                            f.VatPercent2 == itemPosition.VatPercent2);
                });
                if (revenueBooking == null)
                {
                    // Caption shows the rate with up to two decimals. Example: "Revenue 20" for
                    // 20.00 and "Returns 10.5" for 10.50.
                    revenueBooking = new DocumentPositionBooking
                    {
                        BusinessTransactionType = BusinessTransactionType.PositionBooking,
                        Caption = $"{caption} {itemPosition.VatPercent:0.##}",
                        VatIdentification = itemPosition.VatIdentification,
                        VatPercent = itemPosition.VatPercent,
                        VatPercent2 = itemPosition.VatPercent2,
                        NetValue = 0,
                        TaxValue = 0,
                        TaxValue2 = itemPosition.VatPercent2 == null ? null : 0,
                        GrossValue = 0
                    };
                    revenueBookings.Add(revenueBooking);
                }
                revenueBooking.NetValue += itemPosition.NetValue;
                revenueBooking.GrossValue += itemPosition.GrossValue;
                revenueBooking.TaxValue += itemPosition.TaxValue;
                if (itemPosition.VatPercent2 != null)
                {
                    // TaxValue2 is only accumulated for items with a second rate. Such rows start
                    // at 0 rather than null, so the addition has a value to add to.
                    revenueBooking.TaxValue2 = revenueBooking.TaxValue2 + itemPosition.TaxValue2;
                }
            }
            else
            {
                // Per VAT identification this holds four running sums, in the order gross, net,
                // tax and second tax.
                Dictionary<int, decimal[]> vatTaxDictionary = [];
                // SubItems carry their own VAT rates; this factor scales each sub item's gross by
                // the item's discount or surcharge. Example: item BaseGrossValue 10.00 sold for
                // 9.00 gives factor 0.9, so a 4.00 sub item counts as 3.60. A zero BaseGrossValue
                // gives factor 1, as in the document's own tax positions.
                decimal vatTraceCalculationFactor = itemPosition.BaseGrossValue == 0 ? 1 : itemPosition.GrossValue / itemPosition.BaseGrossValue;

                foreach (DocumentPositionSubItem subItem in itemPosition.SubItems)
                {
                    if (!vatTaxDictionary.ContainsKey(subItem.VatIdentification))
                    {
                        vatTaxDictionary[subItem.VatIdentification] = new decimal[4];
                    }

                    decimal grossValue = subItem.GrossValue * vatTraceCalculationFactor;
                    // Net is taken back out of gross using both rates, with a missing second rate
                    // counting as 0. Example: gross 12.00 at 20% gives net 10.00 and tax 2.00.
                    decimal netValue = grossValue / ((100.0M + subItem.VatPercent + subItem.VatPercent2.GetValueOrDefault()) / 100.0M);
                    decimal taxValue = netValue * (subItem.VatPercent / 100.0M);
                    // A missing or non-positive second rate yields no second tax, and 0 is added
                    // to slot 3 in its place.
                    decimal? taxValue2 = subItem.VatPercent2 == null || subItem.VatPercent2 <= 0 ? null : netValue * (subItem.VatPercent2 / 100.0M);

                    vatTaxDictionary[subItem.VatIdentification][0] += grossValue;
                    vatTaxDictionary[subItem.VatIdentification][1] += netValue;
                    vatTaxDictionary[subItem.VatIdentification][2] += taxValue;
                    vatTaxDictionary[subItem.VatIdentification][3] += taxValue2 ?? 0;
                }

                foreach (KeyValuePair<int, decimal[]> vatTax in vatTaxDictionary)
                {
                    // The rates for a VAT identification come from the first sub item carrying it.
                    // Sub items that share an identification but differ in rate are therefore
                    // reported at that first rate.
                    decimal vatPercent = itemPosition.SubItems.First(a => a.VatIdentification == vatTax.Key).VatPercent;
                    decimal? vatPercent2 = itemPosition.SubItems.First(a => a.VatIdentification == vatTax.Key).VatPercent2;
                    // The lookup here matches only on identification and first rate, so the second
                    // rate of an existing row is kept as it is.
                    revenueBooking = revenueBookings.FirstOrDefault(f => f.VatIdentification == vatTax.Key && f.VatPercent == vatPercent);
                    if (revenueBooking == null)
                    {
                        revenueBooking = new DocumentPositionBooking
                        {
                            BusinessTransactionType = BusinessTransactionType.PositionBooking,
                            Caption = $"{caption} {vatPercent:0.##}",
                            VatIdentification = vatTax.Key,
                            VatPercent = vatPercent,
                            VatPercent2 = vatPercent2,
                            NetValue = 0,
                            TaxValue = 0,
                            TaxValue2 = vatPercent2 == null ? null : 0,
                            GrossValue = 0
                        };
                        revenueBookings.Add(revenueBooking);
                    }

                    // Each item's per-rate sums are rounded to cents, away from zero, before they
                    // are added. Example: 0.125 becomes 0.13 and -0.125 becomes -0.13, so the row
                    // totals are sums of rounded amounts.
                    revenueBooking.GrossValue += Math.Round(vatTax.Value[0], 2, MidpointRounding.AwayFromZero);
                    revenueBooking.NetValue += Math.Round(vatTax.Value[1], 2, MidpointRounding.AwayFromZero);
                    revenueBooking.TaxValue += Math.Round(vatTax.Value[2], 2, MidpointRounding.AwayFromZero);
                    if (revenueBooking.VatPercent2 != null)
                    {
                        revenueBooking.TaxValue2 = revenueBooking.TaxValue2 + Math.Round(vatTax.Value[3], 2, MidpointRounding.AwayFromZero);
                    }
                }
            }

        }

        return revenueBookings;
    }

    private static void AddSpecialGoodsSalesToAdditionalFields(List<Document> actualDayDocuments, Document endOfDayDocument)
    {
        // Non-deleted item positions of non-training receipts and invoices that have an item type
        // classification are grouped by classification and caption. Gross value and quantity are
        // summed per group. Positions are selected by runtime type, not by their Type field.
        List<DocumentSpecialGoodsSale> specialGoodsSales = (from d in actualDayDocuments
                                                            where d.DocumentType.In(DocumentType.Receipt, DocumentType.Invoice) && !d.IsTraining
                                                            from di in d.Positions.Where(p => p is DocumentPositionItemBase && !p.DeletedPosition).Cast<DocumentPositionItemBase>()
                                                            where di.ItemTypeClassification.HasValue
                                                            group di by new
                                                            {
                                                                ItemTypeClassification = di.ItemTypeClassification,
                                                                ItemCaption = di.ItemCaption
                                                            } into g
                                                            select new DocumentSpecialGoodsSale()
                                                            {
                                                                SpecialGoodsGroup = g.Key.ItemTypeClassification.Value,
                                                                SpecialGood = g.Key.ItemCaption,
                                                                SpecialGoodAmount = g.Sum(i => i.GrossValue),
                                                                SpecialGoodQuantity = g.Sum(i => i.Quantity)
                                                            }).ToList();

        // The list is stored as a JSON string under its key, and no matching items gives "[]".
        endOfDayDocument.AdditionalFields.Add(EndOfDayAdditionalFieldsCaptionSpecialGoodsSales, Newtonsoft.Json.JsonConvert.SerializeObject(specialGoodsSales));
    }

    #endregion
}
