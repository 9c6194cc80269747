/*
 * Builds the iEKA receipt and non-fiscal document payloads that the Lithuanian fiscal module sends
 * for a document. _getIekaReceipt turns item and booking positions into per-VAT sales lines and
 * totals, and moves booking-type positions and one payment type into separate cash collection
 * entries. It also totals discounts and additions, splits payments into paid and paid-out lists,
 * and adds any rounding as an extra entry. GetNonFiscalDocument builds the document header first
 * and then picks a builder and an item type from the document type. Payment documents and non-cash
 * postings go through _getIekaNonFiscalForReceipt, which chooses between a cancellation and a
 * return document, and unsupported document types end in NotSupportedException.
 */
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Logging.Abstractions;
using RestSharp;
using NorleZo.Common.Cryptography;
using NorleZo.Fiscalisation.Implementation.Lithuania.Model;
using NorleZo.Fiscalisation.Model;
using NorleZo.Fiscalisation.Model.Document;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Linq.Expressions;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Net.Security;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.ServiceModel.Description;
using System.Xml.Serialization;
using ICSharpCode.SharpZipLib.Zip;
using NorleZo.Fiscalisation.Implementation.Lithuania.iEka;
using System.Net.Http.Json;
using Newtonsoft.Json.Linq;

// ReSharper disable InconsistentNaming

namespace NorleZo.Fiscalisation.Implementation.Lithuania
{
  public sealed partial class TrustedFiscalModuleLithuania : TrustedFiscalModuleImplementationBase<ClientConfigurationLithuania, LithuaniaFiscalisationRequiredAttribute, LithuaniaFiscalProperties>, IDisposable
  {
    /// <summary>
    /// Produces the fiscal receipt body, passing every amount through _RoundIeka. Several blocks
    /// below append to otherCashCollectionOperations in a fixed order: Bo positions, then the
    /// BookV2 sum, then the PaymentAccount6 sum, then the booking sum. The array order follows that
    /// sequence.
    /// </summary>
    private static Receipt _getIekaReceipt(NorleZo.Fiscalisation.Model.Document.Document document)
    {
      Receipt receipt = new Receipt();
      // salesOperationData is created up front because the discount block further down reads its
      // totalSalesAmount without a null check.
      receipt.documentFiscalAmounts = new DocumentFiscalAmounts();
      receipt.documentFiscalAmounts.salesOperationData =
        new SalesOperationData();
      // Sales lines leave out every position that is reported as a cash collection further down:
      // Bo, BookV2, Booking, and BookV1 with a negative gross value. A BookV1 with a gross of 0 or
      // more stays in sales, e.g. +20 is a sale while -20 becomes part of the type 2 collection.
      IEnumerable<DocumentTaxPosition> taxPositions = document.GetItemAndBookingPositions(delegate (IBusinessTransactionTypePosition p)
      {
        if (p.BusinessTransactionType == BusinessTransactionType.Bo)
        {
          return false;
        }

        if (p.BusinessTransactionType == BusinessTransactionType.BookV2)
        {
          return false;
        }

        if (p.BusinessTransactionType == BusinessTransactionType.Booking)
        {
          return false;
        }

        return p.BusinessTransactionType != BusinessTransactionType.BookV1 || !(p.GrossValue < decimal.Zero);
      })?.GetTaxPositions(true, document.AutomaticVatCalculation, true);
      // One tax line is written per tax position, and the rate is formatted with the invariant
      // culture, so a rate of 5.5 is written as 5.5 and never as 5,5 whatever the machine's
      // locale.
      receipt.documentFiscalAmounts.salesOperationData.salesOperationTaxDetails = (from p in taxPositions select new SalesOperationTaxLine
      {
        salesAmountAfterTax = _RoundIeka(p.GrossAmount),
        taxAmount = _RoundIeka(p.VatAmount),
        taxRate = p.VatPercent1.ToString(CultureInfo.InvariantCulture)
      }).ToArray();
      // The totals sum the raw GrossAmount and VatAmount values and round only the result, rather
      // than adding up the already rounded tax lines.
      receipt.documentFiscalAmounts.salesOperationData.totalSalesAmount =
        _RoundIeka(taxPositions.Sum(delegate (DocumentTaxPosition p)
        {
          return p.GrossAmount;
        }));
      receipt.documentFiscalAmounts.salesOperationData.totalSalesTaxAmount = _RoundIeka(
        taxPositions.Sum(delegate (DocumentTaxPosition p)
        {
          return p.VatAmount;
        }));
      // Each tax position returned for the Bo positions becomes its own type 1 entry, so Bo
      // amounts are not merged into a single summed entry the way BookV2 amounts are.
      receipt.otherCashCollectionOperations = (from p in document.GetTaxPositions(
        true,
        delegate (IBusinessTransactionTypePosition p)
        {
          return p.BusinessTransactionType == BusinessTransactionType.Bo;
        }, false)
                                               select new OtherCashCollectionOperation
                                               {
                                                 // The direction comes from the sign of the gross
                                                 // amount, while the reported amount is always the
                                                 // absolute gross amount.
                                                 collectionDirection = (p.GrossAmount >= decimal.Zero)
                        ? Direction.IN
                        : Direction.OUT,
                                                 collectionType = "1",
                                                 collectionAmount = _RoundIeka(Math.Abs(p.GrossAmount))
                                               }).ToArray();
      // All BookV2 positions collapse into one type 1 entry; a sum of zero, including +10 and -10
      // cancelling each other out, adds nothing.
      decimal bookV2Sum = (from p in document.GetItemAndBookingPositions()
                     where p.BusinessTransactionType == BusinessTransactionType.BookV2
                     select p).Sum(delegate (IBusinessTransactionTypePosition p)
                     {
                       return p.GrossValue;
                     });
      if (bookV2Sum != 0m)
      {
        receipt.otherCashCollectionOperations =
          receipt.otherCashCollectionOperations.Append(new OtherCashCollectionOperation
          {
            collectionDirection = ((bookV2Sum >= 0m) ? Direction.IN : Direction.OUT),
            collectionType = "1",
            collectionAmount = _RoundIeka(Math.Abs(bookV2Sum))
          }).ToArray();
      }

      // PaymentAccount6 payments use the opposite sign convention to the position-based entries: a
      // positive total of 50 becomes OUT 50 and a negative total becomes IN.
      decimal paymentAccount6Sum = (from payment in document.Payments
                      where payment.PaymentType == PaymentType.PaymentAccount6
                      select payment).Sum(delegate (DocumentPayment p)
                      {
                        return p.Amount;
                      });
      if (paymentAccount6Sum != 0m)
      {
        receipt.otherCashCollectionOperations =
          receipt.otherCashCollectionOperations.Append(new OtherCashCollectionOperation
          {
            collectionDirection = ((paymentAccount6Sum >= 0m) ? Direction.OUT : Direction.IN),
            collectionType = "1",
            collectionAmount = _RoundIeka(Math.Abs(paymentAccount6Sum))
          }).ToArray();
      }

      // Booking positions and negative BookV1 positions go into one collection of type "2",
      // separate from the type "1" entries. The direction follows the sign of the summed gross
      // value, e.g. -30 becomes an OUT of 30.
      decimal bookingSum = (from p in document.GetItemAndBookingPositions()
                      where p.BusinessTransactionType == BusinessTransactionType.Booking || p.BusinessTransactionType == BusinessTransactionType.BookV1 && p.GrossValue < decimal.Zero
                      select p).Sum(delegate (IBusinessTransactionTypePosition p)
                      {
                        return p.GrossValue;
                      });
      if (bookingSum != 0m)
      {
        receipt.otherCashCollectionOperations =
          (receipt.otherCashCollectionOperations ?? Array.Empty<OtherCashCollectionOperation>())
            .Append(new OtherCashCollectionOperation
            {
              collectionDirection = ((bookingSum >= 0m) ? Direction.IN : Direction.OUT),
              collectionType = "2",
              collectionAmount = _RoundIeka(Math.Abs(bookingSum))
            }).ToArray();
      }

      // An empty array is replaced by null so the field is left unset instead of holding an empty
      // collection.
      if (receipt.otherCashCollectionOperations.Length == 0)
      {
        receipt.otherCashCollectionOperations = null;
      }

      // Discounts and additions are gathered only from item positions; a DiscountValue of exactly
      // zero matches neither branch and is ignored.
      decimal discountSum = 0m;
      decimal additionSum = 0m;
      foreach (DocumentPositionItem item in (from w in document.Positions
                                             where w.Type == DocumentPositionType.Item
                                             select w).Cast<DocumentPositionItem>())
      {
        // Items whose discount list is null or empty are skipped.
        if (!(item.Discounts?.Count > 0))
        {
          continue;
        }

        foreach (Discount discount in item.Discounts)
        {
          // On a cancellation document or cancellation position, each discount is counted in both
          // totals. For example, a value of 2 adds 2 to discountSum and -2 to additionSum.
          bool isCancellation = document.CancellationDocument || item.CancellationPosition;
          // Outside cancellations, a positive DiscountValue is a discount and goes into discountSum.
          if (discount.DiscountValue > decimal.Zero || (isCancellation && discount.DiscountValue < decimal.Zero))
          {
            discountSum += discount.DiscountValue;
          }

          // Outside cancellations, a negative DiscountValue is an addition and goes into additionSum with
          // its sign flipped. For example, -3 adds 3.
          if (discount.DiscountValue < decimal.Zero || (isCancellation && discount.DiscountValue > decimal.Zero))
          {
            additionSum += discount.DiscountValue * decimal.MinusOne;
          }
        }
      }

      // The discounts block is set only when one of the totals is non-zero. The pre-discount
      // amount adds discounts back and removes additions: sales of 100 with discountSum 5 and
      // additionSum 2 give 103.
      if (discountSum != decimal.Zero || additionSum != decimal.Zero)
      {
        receipt.documentFiscalAmounts.discountsAdditions = new DiscountsAdditions
        {
          totalSalesAmountWithoutDiscountAddition = _RoundIeka(receipt.documentFiscalAmounts.salesOperationData.totalSalesAmount + discountSum - additionSum),
          totalSalesDiscountAmount = _RoundIeka(discountSum),
          totalSalesDiscountAmountSpecified = true,
          totalSalesAdditionAmount = _RoundIeka(additionSum),
          totalSalesAdditionAmountSpecified = true
        };
      }

      // totalAmountToPay comes from the document's own gross total, not from the sales total
      // computed above.
      receipt.receiptPayments = new ReceiptPayments
      {
        totalAmountToPay = _RoundIeka(document.GetTotalGrossAmount())
      };
      // Positive payments become payment details and negative ones payout details. A payment of
      // exactly zero lands in neither list, and each list stays null when it has nothing to hold.
      if (document.Payments.Any(w => w.Amount > decimal.Zero))
      {
        receipt.receiptPayments.paymentDetails = document.Payments
          .Where(w => w.Amount > decimal.Zero)
          .Select(delegate (DocumentPayment p)
          {
            PaymentDetail paymentDetail = new PaymentDetail();
            // Currency fields are filled only for non-EUR payments. The foreign amount is added
            // only when it is non-zero, while the currency and exchange rate are always set for
            // such a payment.
            if (p.CurrencyIsoCode != "EUR")
            {
              if (p.ForeignAmount != decimal.Zero)
              {
                paymentDetail.paidAmountPaymentCur = _RoundIeka(Math.Abs(p.ForeignAmount));
                paymentDetail.paidAmountPaymentCurSpecified = true;
              }

              paymentDetail.paymentCurrency = p.CurrencyIsoCode;
              paymentDetail.exchangeRate = p.ForeignAmountExchangeRate;
              paymentDetail.exchangeRateSpecified = true;
            }

            // The national amount is reported as an absolute value, as it is for every amount in
            // these lists.
            paymentDetail.paidAmountNatCur = _RoundIeka(Math.Abs(p.Amount));
            paymentDetail.paymentType = LithuaniaValidation.GetPaymentType(p.PaymentType.Value);
            return paymentDetail;
          }).ToArray();
      }

      if (document.Payments.Any(w => w.Amount < decimal.Zero))
      {
        receipt.receiptPayments.payoutDetails = document.Payments
          .Where(w => w.Amount < decimal.Zero)
          .Select(delegate (DocumentPayment p)
          {
            PayoutDetail payoutDetail = new PayoutDetail();
            // Currency handling matches the payment details above; payout amounts are made
            // absolute, so a payout of -15 is reported as 15.
            if (p.CurrencyIsoCode != "EUR")
            {
              if (p.ForeignAmount != decimal.Zero)
              {
                payoutDetail.payoutAmountPaymentCur = _RoundIeka(Math.Abs(p.ForeignAmount));
                payoutDetail.payoutAmountPaymentCurSpecified = true;
              }

              payoutDetail.payoutCurrency = p.CurrencyIsoCode;
              payoutDetail.exchangeRate = p.ForeignAmountExchangeRate;
              payoutDetail.exchangeRateSpecified = true;
            }

            payoutDetail.payoutAmountNatCur = _RoundIeka(Math.Abs(p.Amount));
            payoutDetail.payoutType = LithuaniaValidation.GetPaymentType(p.PaymentType.Value);
            return payoutDetail;
          }).ToArray();
      }

      // Only the first Rounding position is used, and it is cast to DocumentPositionTotal to read
      // its Rounding value.
      DocumentPositionTotal rounding = (DocumentPositionTotal)document.Positions.Where(delegate (DocumentPositionBase p)
      {
        DocumentPositionType type = p.Type;
        return type == DocumentPositionType.Rounding;
      }).FirstOrDefault();
      // A negative rounding is added as a payment of type 10 and a positive one as a payout of
      // type 10, e.g. -0.02 adds a paid amount of 0.02. The existing list is copied and extended,
      // or started if it is null.
      if (rounding != null && rounding.Rounding.HasValue && rounding.Rounding.Value != 0m)
      {
        if (rounding.Rounding.Value < 0m)
        {
          List<PaymentDetail> paymentDetails = receipt.receiptPayments.paymentDetails?.ToList() ?? new List<PaymentDetail>();
          paymentDetails.Add(new PaymentDetail
          {
            paidAmountNatCur = _RoundIeka(Math.Abs(rounding.Rounding.Value)),
            paymentType = "10"
          });
          receipt.receiptPayments.paymentDetails = paymentDetails.ToArray();
        }
        else
        {
          List<PayoutDetail> payoutDetails = receipt.receiptPayments.payoutDetails?.ToList() ?? new List<PayoutDetail>();
          payoutDetails.Add(new PayoutDetail
          {
            payoutAmountNatCur = _RoundIeka(Math.Abs(rounding.Rounding.Value)),
            payoutType = "10"
          });
          receipt.receiptPayments.payoutDetails = payoutDetails.ToArray();
        }
      }

      return receipt;
    }

    /// <summary>
    /// Returns the built document together with the item type that tells which payload sits in
    /// Item. The header is built before the switch, so it is created even when the document type
    /// then throws.
    /// </summary>
    public (Model.Document Item, IEkaItemType? itemType) GetNonFiscalDocument(NorleZo.Fiscalisation.Model.Document.Document document, SmDocumentInfoBase smInfos, string locationId, ClientConfigurationLithuania clientConfig, bool cancelDocument = false)
    {
      Model.Document iekaDocument = new Model.Document();
      IEkaItemType? iekaItemType = null;
      iekaDocument.documentHeader = GetNextDocumentHeader(document, smInfos, locationId, clientConfig, _logger);
      switch (document.DocumentType)
      {
        case DocumentType.Payment:
          // A payment document takes the receipt path only when it is being cancelled or is itself
          // a cancellation; otherwise it becomes a non-fiscal financial document.
          if ((document.CancellationDocument || cancelDocument))
          {
            iekaDocument.Item = _getIekaNonFiscalForReceipt(document, cancelDocument);
            // The item type depends only on cancelDocument. A cancellation document without
            // cancelDocument is typed NonFiscalReceipt, while _getIekaNonFiscalForReceipt builds a
            // return document for it.
            iekaItemType = (cancelDocument ? IEkaItemType.NonFiscalReceiptCancellation : IEkaItemType.NonFiscalReceipt);
          }
          else
          {
            iekaDocument.Item = _getIekaNonFiscalFinancialDocument(document);
            iekaItemType = IEkaItemType.NonFiscalFinancialDocument;
          }
          break;

        case DocumentType.NonCashPosting:
          // NonCashPosting always goes through the receipt path, which throws
          // NotImplementedException when neither cancelDocument nor CancellationDocument is set.
          iekaDocument.Item = _getIekaNonFiscalForReceipt(document, cancelDocument);
          iekaItemType = (cancelDocument ? IEkaItemType.NonFiscalReceiptCancellation : IEkaItemType.NonFiscalReceipt);
          break;

        // These five document types share the collection document builder.
        case DocumentType.PartialInvoice:
        case DocumentType.FinalInvoice:
        case DocumentType.SubsequentBill:
        case DocumentType.PayIn:
        case DocumentType.PayOut:
          iekaDocument.Item = _getIekaNonFiscalCollectionDocument(document);
          iekaItemType = IEkaItemType.NonFiscalCollectionDocument;
          break;

        case DocumentType.BuildingOrder:
          iekaDocument.Item = _getIekaPreOrderDocument(document);
          iekaItemType = IEkaItemType.PreOrderDocument;
          break;

        case DocumentType.NonFiscalDocument:
          iekaDocument.Item = _getIekaNonFiscalDocument(document);
          iekaItemType = IEkaItemType.NonFiscalDocument;
          break;

        // Purchase uses the same financial document builder as a payment that is not being
        // cancelled.
        case DocumentType.Purchase:
          iekaDocument.Item = _getIekaNonFiscalFinancialDocument(document);
          iekaItemType = IEkaItemType.NonFiscalFinancialDocument;
          break;

        default:
          throw new NotSupportedException($"DocumentType not supported: '{document.DocumentType}'");
      }

      return (Item: iekaDocument, itemType: iekaItemType);
    }

    /// <summary>
    /// An explicit cancellation takes precedence over a cancellation document. If neither isCancellation is
    /// set, this throws.
    /// </summary>
    private object _getIekaNonFiscalForReceipt(NorleZo.Fiscalisation.Model.Document.Document document, bool cancelDocument = false)
    {
      if (cancelDocument)
      {
        return _getIekaNonFiscalCancelationDocument(document);
      }

      if (document.CancellationDocument)
      {
        return _getIekaNonFiscalReturnDocument(document);
      }

      throw new NotImplementedException("this is not a non-fiscal document");
    }

    /// <summary>
    /// Uses the document notes as the operation name and falls back to a fixed default text when
    /// the notes are null or empty.
    /// </summary>
    private static NonFiscalDocument _getIekaNonFiscalDocument(NorleZo.Fiscalisation.Model.Document.Document document)
    {
      NonFiscalDocument fiscalDocument = new NonFiscalDocument();
      fiscalDocument.operationName = (!string.IsNullOrEmpty(document.Notes) ? document.Notes : "DIENOS TARPINĖ ATASKAITA");
      return fiscalDocument;
    }
  }
}
