/*
 * Builds the Danish SAF-T cash-transaction record for one fiscal document and supplies the helpers
 * that classify it. GetCashTransactionFromDocument converts the book date into the platform's time
 * zone and fills the header, lines, VAT and payments. It then patches the payment list based on
 * the type code that GetTransactionCodeFromDocument derives through GetTransactionType.
 * GetDebitCreditCode picks a base side per document type, and RotateDebitCreditCode flips it for
 * negative totals. GetRounding reads the rounding amount from the total line.
 */
using System.Xml.Serialization;
using NorleZo.Common;
using NorleZo.Fiscalisation.Configuration;
using NorleZo.Fiscalisation.Implementation.Denmark.Model;
using NorleZo.Fiscalisation.Model;
using NorleZo.Fiscalisation.Model.Document;
using Document = NorleZo.Fiscalisation.Model.Document.Document;

namespace NorleZo.Fiscalisation.Implementation.Denmark
{
    public partial class SaftGenerator
    {
        /// <summary>
        /// A null fiscalResponse is accepted: nr falls back to the document's own number, and
        /// signature and keyVersion stay null. The periods list must contain a period covering the
        /// book date, otherwise First throws.
        /// </summary>
        public static auditfileCompanyLocationCashregisterCashtransaction GetCashTransactionFromDocument(Document document, FiscalClient fiscalClient, bool inCloud, FiscalResponse fiscalResponse, Dictionary<string, string> itemGroupDictionary, List<auditfileCompanyPeriodsPeriod> periods, string certificatePem, bool exportRawData)
        {
            var sourceTimeZone =
              TrustedFiscalModuleDenmark.GetTimeZoneInfoForPlatform(fiscalClient.PlatformType, inCloud);
            // The converted value supplies both transDate and transTime, so both carry the offset
            // of the platform's zone rather than the raw BookDate.
            var transactionDate = TimeZoneInfo.ConvertTimeBySystemTimeZoneId(document.BookDate, sourceTimeZone.Id);

            var cashTransaction = new auditfileCompanyLocationCashregisterCashtransaction();
            cashTransaction.nr = fiscalResponse?.FiscalDocumentNumber ?? document.FiscalDocumentNumber.ToString();
            cashTransaction.transID = GetCashTransactionTransIdFromDocument(document);
            cashTransaction.transType = GetTransactionCodeFromDocument(document);
            cashTransaction.transAmntIn = document.GetTotalGrossAmount();
            cashTransaction.transAmntEx = document.GetTotalNetAmount();
            // The side is chosen from the sign of the gross total; a zero total counts as positive
            // and keeps the base side.
            cashTransaction.amntTp = GetDebitCreditCode(document.DocumentType,
              document.GetTotalGrossAmount() >= 0);

            cashTransaction.empID = document.User?.Id;
            cashTransaction.custSupID = document.Partner?.Id;
            cashTransaction.trainingID = document.IsTraining;
            cashTransaction.voidTransaction = false;
            // The match uses the unconverted BookDate.Date, not transactionDate, so a time near
            // midnight can fall in a different period than transDate shows.
            cashTransaction.periodNumber = periods
              .First(f => document.BookDate.Date
                 .Between(f.startDatePeriod, f.endDatePeriod)).periodNumber;
            // The "zzz" specifier appends the UTC offset, such as "+01:00", to both the date and
            // the time strings.
            cashTransaction.transDate = transactionDate.ToString("yyyy-MM-ddzzz");
            cashTransaction.transTime = transactionDate.ToString("HH:mm:sszzz");

            cashTransaction.invoiceID =
              document.DocumentType == DocumentType.FullInvoice ? document.DocumentNumber : null;
            cashTransaction.refID = document.AllocationGroups?.FirstOrDefault();
            // When exportRawData is set, desc holds the signed data, or an empty string without a
            // response. Otherwise it holds the document GUID followed by the application and
            // module versions.
            cashTransaction.desc = exportRawData ? fiscalResponse?.SignedData() ?? string.Empty : document.DocumentGuid.ToString() + $"|{document.ApplicationVersion}[FM{document.FiscalModuleVersion}/{document.FiscalCountryModuleVersion}]";
            cashTransaction.ctLine =
              MapPositions(document, itemGroupDictionary);
            // Positions of the Transaction business type are left out of the VAT breakdown; they
            // are reported further down as a separate payment entry.
            cashTransaction.vat = document.GetBusinessTransactionTypePositions()
              ?.Where(w => w.BusinessTransactionType != BusinessTransactionType.Transaction).GetTaxPositions(FiscalCountryPropertiesBase<DenmarkFiscalisationRequiredAttribute>.GetFiscalCountryProperties(FiscalCountry.Denmark).NetValuePositionCalculation,
                  document.AutomaticVatCalculation, true)
              ?.Select(taxPosition => new auditfileCompanyLocationCashregisterCashtransactionVat
              {
                  vatCode = taxPosition.VatIdentification.ToString(),
                  vatPerc = taxPosition.VatPercent1,
                  vatPercSpecified = true,
                  vatAmnt = Math.Round(taxPosition.VatAmount, 2),
                  vatBasAmnt = Math.Round(taxPosition.NetAmount, 2),
                  vatBasAmntSpecified = true    
              })
              ?.ToArray();


            // If document.Payments is null, the null-conditional skips the whole chain and payment
            // stays null. A missing payment type becomes "Other", and an empty terminal reference
            // is written as null.
            cashTransaction.payment = document.Payments?.Select(payment =>
            {
                var cashtransactionPayment = new auditfileCompanyLocationCashregisterCashtransactionPayment();
                cashtransactionPayment.paymentType = payment.PaymentType?.ToString() ?? "Other";
                cashtransactionPayment.paidAmnt = payment.Amount;
                cashtransactionPayment.empID = document.User?.Id;
                cashtransactionPayment.curCode = GetCurrencyCode(payment.CurrencyIsoCode);
                cashtransactionPayment.curCodeSpecified = true;
                cashtransactionPayment.exchRt = payment.ForeignAmountExchangeRate;
                cashtransactionPayment.paymentRefID = string.IsNullOrEmpty(payment.PaymentTerminalReferenceId)
                  ? null
                  : payment.PaymentTerminalReferenceId;

                return cashtransactionPayment;
            }).ToArray();
            cashTransaction.rounding = GetRounding(document);
            cashTransaction.signature = fiscalResponse?.Signature;
            // The key version is only set when a signature from a fiscal response is present.
            cashTransaction.keyVersion = fiscalResponse != null ? "1" : null;
            cashTransaction.certificateData = certificatePem;

            // transType always comes from a CashTransactionType name, so Enum.Parse succeeds, and
            // its numeric value is compared as text with the listed codes. For every other type,
            // an empty payment list gets one zero-amount "Other" entry.
            if (!Convert.ToInt32((CashTransactionType)Enum.Parse(typeof(CashTransactionType), cashTransaction.transType)).ToString().In("11007", "11010", "11011", "11013", "11014"))
            {
                if (cashTransaction.payment == null || cashTransaction.payment.Length == 0)
                {
                    cashTransaction.payment = [
                                new ()
                                {
                                    paymentType = "Other",
                                    paidAmnt = 0,
                                    empID = document.User?.Id
                          }];
                }
            }

            // This step only takes effect if the list is still null or empty after the previous
            // step. It then adds a zero-amount "None" entry in DKK.
            if (cashTransaction.transType == CashTransactionType.CreditSale.ToString())
            {
                if (cashTransaction.payment == null || cashTransaction.payment.Length == 0)
                {
                    cashTransaction.payment =
                        [
                            new ()
                            {
                                paymentType = "None",
                                paidAmnt = 0,
                                empID = document.User?.Id,
                                curCode = Currencycode.DKK,
                                curCodeSpecified = true
                            }
                        ];
                }
            }

                // Transaction-type positions are summed by gross value into an extra "12008"
                // payment. The entry is appended after the placeholders above and works even when
                // payment is null.
                if (document.GetBusinessTransactionTypePositions(BusinessTransactionType.Transaction).Any())
                {
                    var payments = (cashTransaction.payment?.ToList())
                   ?? new List<auditfileCompanyLocationCashregisterCashtransactionPayment>();
                    payments.Add(new auditfileCompanyLocationCashregisterCashtransactionPayment() { paymentType = "12008", paidAmnt = document.GetBusinessTransactionTypePositions(BusinessTransactionType.Transaction).Sum(s => s.GrossValue), empID = document.User?.Id, exchRt = 0, paymentRefID = null });
                    cashTransaction.payment = payments.ToArray();
                }
            return cashTransaction;
        }

        /// <summary>
        /// Returns null when the document is null, has no total line, or the total line carries no
        /// rounding value.
        /// </summary>
        public static auditfileCompanyLocationCashregisterCashtransactionRounding? GetRounding(Document document)
        {
            if (document == null)
            {
                return null;
            }

            // Only the first TotalLine position is inspected, and it must also be a
            // DocumentPositionTotal instance.
            if (document.Positions.FirstOrDefault(f => f.Type == DocumentPositionType.TotalLine) is not DocumentPositionTotal documentPositionTotal)
            {
                return null;
            }

            if (!documentPositionTotal.Rounding.HasValue)
            {
                return null;
            }

            return new auditfileCompanyLocationCashregisterCashtransactionRounding
            {
                roundingAmnt = documentPositionTotal.Rounding.Value
            };
        }

        /// <summary>
        /// Returns the CashTransactionType name as a string. Document types not listed in the
        /// switch throw NotImplementedException.
        /// </summary>
        public static string GetTransactionType(DocumentType documentType, int posCount = default, int returnPosCount = default, bool creditSale = default)
        {
            switch (documentType)
            {
                case DocumentType.InPayment:
                case DocumentType.AutomaticInPayment:
                    return CashTransactionType.InPayment.ToString();
                case DocumentType.OutPayment:
                    return CashTransactionType.OutPayment.ToString();
                case DocumentType.Receipt:
                case DocumentType.FullInvoice:
                    // Every item line is a return (for example 3 of 3), which gives
                    // ReturnProducts. With 0 of 0 the result falls through to a plain cash or
                    // credit sale.
                    if (posCount == returnPosCount && returnPosCount != 0)
                    {
                        return CashTransactionType.ReturnProducts.ToString();
                    }

                    if (!creditSale)
                    {
                        // Mixed lines, for example 3 positions with 1 negative, give
                        // CashSaleAndReturn. A cash sale with no negative lines gives CashSale.
                        return returnPosCount != 0 ? CashTransactionType.CashSaleAndReturn.ToString() : CashTransactionType.CashSale.ToString();
                    }

                    return returnPosCount != 0 ? CashTransactionType.CreditSaleAndReturn.ToString() : CashTransactionType.CreditSale.ToString();
                case DocumentType.PartnerAccountIn:
                case DocumentType.PartnerAccountOut:
                    return CashTransactionType.Other.ToString();
            }

            throw new NotImplementedException();
        }

        /// <summary>
        /// Return lines are item positions with a negative gross value. GetItemPositions is
        /// evaluated twice, once for the total count and once for the returns.
        /// </summary>
        public static string GetTransactionCodeFromDocument(Document document)
        {
            var documentType = document.DocumentType;
            var posCount = document.GetItemPositions().Count;
            var returnPosCount =
              document.GetItemPositions().Count(c => c.GrossValue < 0);
            // A FullInvoice always counts as a credit sale, as does any document with a CreditSale
            // payment. A fully returned document still yields ReturnProducts.
            return GetTransactionType(documentType, posCount, returnPosCount,
              (document.DocumentType == DocumentType.FullInvoice) || (document.Payments?.Any(a => a.PaymentType.GetValueOrDefault() == PaymentType.CreditSale) ?? false));
        }


        /// <summary>
        /// OutPayment starts on the debit side; every other listed type starts on credit. Unlisted
        /// types throw NotImplementedException.
        /// </summary>
        public static Debitcredittype GetDebitCreditCode(DocumentType documentType, bool isPositiveValue)
        {
            Debitcredittype debitCreditType;
            switch (documentType)
            {
                case DocumentType.PartnerAccountIn:
                    debitCreditType = Debitcredittype.C;
                    break;
                case DocumentType.PartnerAccountOut:
                    debitCreditType = Debitcredittype.C;
                    break;
                case DocumentType.InPayment:
                case DocumentType.AutomaticInPayment:
                    debitCreditType = Debitcredittype.C;
                    break;
                case DocumentType.OutPayment:
                    debitCreditType = Debitcredittype.D;
                    break;
                case DocumentType.Receipt:
                case DocumentType.FullInvoice:
                    debitCreditType = Debitcredittype.C;
                    break;
                case DocumentType.FiscalizeInfoDocument:
                case DocumentType.WorkOrder:
                case DocumentType.Offer:
                    debitCreditType = Debitcredittype.C;
                    break;
                default:
                    throw new NotImplementedException();
            }

            // The base side is flipped for negative totals, so an OutPayment with a negative gross
            // total ends up as C.
            return RotateDebitCreditCode(debitCreditType, isPositiveValue);
        }

        /// <summary>
        /// A positive value keeps the given side; otherwise D becomes C and any other value becomes
        /// D.
        /// </summary>
        public static Debitcredittype RotateDebitCreditCode(Debitcredittype debitCreditType, bool isPositiveValue)
        {
            if (isPositiveValue)
            {
                return debitCreditType;
            }

            return debitCreditType switch
            {
                Debitcredittype.D => Debitcredittype.C,
                _ => Debitcredittype.D
            };
        }
    }
}
