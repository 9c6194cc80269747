/*
 * Turns a stored fiscal Document into the request objects for Lithuanian non-fiscal submissions:
 * cash collection, cancellation, pre-order, return and financial documents, each with a payment
 * summary where one is needed. Each builder walks the document's item and booking positions and
 * takes direction and collection type from the business transaction type, the document type and
 * the cancellation flag. Every amount passes through _RoundIeka, so all values are rounded to two
 * digits. The collection builder also reads stored documents to find the cash on hand before the
 * operation. Combinations that no mapping covers throw InvalidOperationException instead of
 * sending a guessed value, and a SHA-256 hash over canonical JSON fingerprints a document.
 */
using System.Security.Cryptography;
using System.ServiceModel;
using Newtonsoft.Json;
using NorleZo.Fiscalisation.Implementation.Lithuania.Model;
using NorleZo.Fiscalisation.Model;
using NorleZo.Fiscalisation.Model.Document;
using Document = NorleZo.Fiscalisation.Model.Document.Document;
using NorleZo.Fiscalisation.Signing.Jcs;
using NorleZo.Fiscalisation.Storage.DocumentStorage;

namespace NorleZo.Fiscalisation.Implementation.Lithuania
{
    public sealed partial class TrustedFiscalModuleLithuania : TrustedFiscalModuleImplementationBase<ClientConfigurationLithuania, LithuaniaFiscalisationRequiredAttribute, LithuaniaFiscalProperties>, IDisposable
    {
        /// <summary>
        /// Builds three parts: one row with the cash before the operation, one operation row per
        /// position, and one row with the cash after the operation. The closing amount is the
        /// opening amount plus the document's gross total, so a negative total lowers it.
        /// </summary>
        private NonFiscalCollectionDocument _getIekaNonFiscalCollectionDocument(Document document)
        {
            // The opening amount is read from storage once and used for both the before and after
            // rows, so the two rows cannot disagree.
            decimal initialCashAmount = _GetInitialCashAmount();

            NonFiscalCollectionDocument iekaNonFiscalCollectionDocument = new NonFiscalCollectionDocument { documentAmounts = new DocumentAmounts() };

            iekaNonFiscalCollectionDocument.documentAmounts.PICashDetailsBeforeOperations = new List<PICashDetailsBeforeOperation>
            {
                new PICashDetailsBeforeOperation
                {
                    // _GetCashCurrency throws when the payments are empty or use more than one
                    // currency, so a collection document needs payments in a single currency. It
                    // runs three times on the same list and gives the same result each time.
                    cashCurrency = _GetCashCurrency( document.Payments ),

                    initialCashAmount = _RoundIeka( initialCashAmount )
                }
            }.ToArray();

            // Each amount is sent without its sign, because the direction field carries it. A
            // document type or transaction type that _GetOperationDirection does not map aborts
            // the whole build.
            iekaNonFiscalCollectionDocument.documentAmounts.PICashOperationDetails = document.GetItemAndBookingPositions().Select( p => new PICashOperationDetail
            {
                operationDirection = _GetOperationDirection( p.BusinessTransactionType, document.DocumentType ),

                cashCurrency = _GetCashCurrency( document.Payments ),

                operationCashAmount = _RoundIeka( Math.Abs( p.GrossValue ) )
            } ).ToArray();

            // Example: opening cash 150.00 and a document gross total of -50.00 give a closing
            // amount of 100.00. The sum is rounded, not its two parts.
            iekaNonFiscalCollectionDocument.documentAmounts.PICashDetailsAfterOperations = new List<PICashDetailsAfterOperation>
            {
                new PICashDetailsAfterOperation
                {
                    cashCurrency = _GetCashCurrency( document.Payments ),

                    finalCashAmount = _RoundIeka( initialCashAmount + document.GetTotalGrossAmount() )
                }
            }.ToArray();

            return iekaNonFiscalCollectionDocument;
        }

        private static NonFiscalCancelationDocument _getIekaNonFiscalCancelationDocument(Document document)
        {
            NonFiscalCancelationDocument iekaNonFiscalCancelationDocument = new NonFiscalCancelationDocument();

            // Positions with the Service business transaction type are left out of the cancelled
            // amount; all other positions count at their gross value.
            iekaNonFiscalCancelationDocument.canceledAmount = _RoundIeka( document.GetTotalGrossAmount( p => p.BusinessTransactionType != BusinessTransactionType.Service ) );

            return iekaNonFiscalCancelationDocument;
        }

        private static PreOrderDocument _getIekaPreOrderDocument(Document document)
        {
            PreOrderDocument iekaPreOrderDocument = new PreOrderDocument();

            // The pre-sale amount is the document's whole gross total, rounded.
            iekaPreOrderDocument.preSaleAmount = _RoundIeka( document.GetTotalGrossAmount() );

            return iekaPreOrderDocument;
        }

        private NonFiscalReturnDocument _getIekaNonFiscalReturnDocument(Document document)
        {
            NonFiscalReturnDocument iekaNonFiscalReturnDocument = new NonFiscalReturnDocument();

            // Each position becomes one operation, with its direction taken from the sign of its
            // gross value and its amount taken without the sign. If the referenced document has a
            // fiscal number above zero, that number is sent and marked as specified. Otherwise the
            // number is 0, the flag is false and the reference's plain DocumentNumber is sent
            // instead. With no DocumentReference at all, the number is 0, the flag is false and
            // the other number is null.
            List<OtherCashCollectionOperation> otherCashCollectionOperations = document.GetItemAndBookingPositions().Select( p => new OtherCashCollectionOperation
            {
                collectionDirection = p.GrossValue < 0 ? Direction.OUT : Direction.IN,

                collectionType = _GetCollectionType( document, p.BusinessTransactionType ),

                collectionAmount = _RoundIeka( Math.Abs( p.GrossValue ) ),

                returnedDocumentCashRegisterRegistrationNo = ClientConfiguration.CashRegisterRegistrationNo,

                returnedDocumentNumber = document.DocumentReference?.FiscalDocumentNumber ?? 0,

                returnedDocumentNumberSpecified = document.DocumentReference?.FiscalDocumentNumber > 0,

                returnedOtherSalesDocumentNumber = document.DocumentReference?.FiscalDocumentNumber > 0 ? null : document.DocumentReference?.DocumentNumber
            } ).ToList();

            // The "as" cast gives null when the first Total-type position is missing or is not a
            // DocumentPositionTotal, and the check below then adds nothing.
            DocumentPositionTotal? documentPositionTotal = document.Positions.Where( p => p.Type == DocumentPositionType.Total ).FirstOrDefault() as DocumentPositionTotal;

            // A missing or zero rounding adds no operation.
            if ( documentPositionTotal != null && documentPositionTotal.Rounding != null && documentPositionTotal.Rounding != 0 )
            {
                // The cash rounding is reported as its own operation of collection type "4", with
                // the same reference fields as the positions. Example: a rounding of -0.02 becomes
                // an OUT operation of 0.02.
                otherCashCollectionOperations.Add( new OtherCashCollectionOperation
                {
                    collectionDirection = documentPositionTotal.Rounding.Value < 0 ? Direction.OUT : Direction.IN,

                    collectionType = "4",

                    collectionAmount = _RoundIeka( Math.Abs( documentPositionTotal.Rounding.Value ) ),

                    returnedDocumentCashRegisterRegistrationNo = ClientConfiguration.CashRegisterRegistrationNo,

                    returnedDocumentNumber = document.DocumentReference?.FiscalDocumentNumber ?? 0,

                    returnedDocumentNumberSpecified = document.DocumentReference?.FiscalDocumentNumber > 0,

                    returnedOtherSalesDocumentNumber = document.DocumentReference?.FiscalDocumentNumber > 0 ? null : document.DocumentReference?.DocumentNumber,
                } );
            }

            iekaNonFiscalReturnDocument.otherCashCollectionOperations = otherCashCollectionOperations.ToArray();

            iekaNonFiscalReturnDocument.receiptPayments = _GetReceiptPayments( document );

            return iekaNonFiscalReturnDocument;
        }

        /// <summary>
        /// Like the return document, but with no reference fields and no rounding row. Direction
        /// here comes from _GetCollectionDirection, which also takes the cancellation flag into
        /// account.
        /// </summary>
        private static NonFiscalFinancialDocument _getIekaNonFiscalFinancialDocument(Document document)
        {
            NonFiscalFinancialDocument iekaNonFiscalFinancialDocument = new NonFiscalFinancialDocument();

            iekaNonFiscalFinancialDocument.otherCashCollectionOperations = document.GetItemAndBookingPositions().Select( p => new OtherCashCollectionOperation
            {
                collectionDirection = _GetCollectionDirection( document, p.BusinessTransactionType, p.GrossValue ),

                collectionType = _GetCollectionType( document, p.BusinessTransactionType ),

                collectionAmount = _RoundIeka( Math.Abs( p.GrossValue ) )
            } ).ToArray();

            iekaNonFiscalFinancialDocument.receiptPayments = _GetReceiptPayments( document );

            return iekaNonFiscalFinancialDocument;
        }

        /// <summary>
        /// totalAmountToPay is the sum of each payment's rounded amount, so payouts reduce it.
        /// Example: a cash payment of 50 and a cash payout of -10 give a total of 40, one payment
        /// detail of 50 and one payout detail of 10. A zero-amount payment adds nothing to the
        /// total and appears in neither list.
        /// </summary>
        private static ReceiptPayments _GetReceiptPayments(Document document)
        {
            ReceiptPayments receiptPayments = new ReceiptPayments();

            receiptPayments.totalAmountToPay = document.Payments.Sum( p => _RoundIeka( p.Amount ) );

            PaymentDetail[] paymentDetails = document.Payments.Where( p => p.Amount > 0 ).Select( p =>
            {
                PaymentDetail paymentDetail = new PaymentDetail();

                paymentDetail.paymentType = _GetPaymentType( p.PaymentType );

                paymentDetail.paidAmountNatCur = _RoundIeka( p.Amount );

                // Only payments in a currency other than EUR report their currency, foreign amount
                // and exchange rate. EUR payments leave the currency null and set the foreign
                // amount and exchange rate to 0.
                paymentDetail.paymentCurrency = p.CurrencyIsoCode != "EUR" ? p.CurrencyIsoCode : null;

                paymentDetail.paidAmountPaymentCur = _RoundIeka( p.CurrencyIsoCode != "EUR" ? p.ForeignAmount : 0 );

                paymentDetail.exchangeRate = p.CurrencyIsoCode != "EUR" ? p.ForeignAmountExchangeRate : 0;

                return paymentDetail;
            } ).ToArray();

            // Each list is assigned only when it has entries; otherwise the property keeps its
            // default value.
            if ( paymentDetails != null && paymentDetails.Length > 0 )
            {
                receiptPayments.paymentDetails = paymentDetails;
            }

            // Payouts are the payments with negative amounts, sent without their sign and mapped
            // the same way as the payments above.
            PayoutDetail[] payoutDetails = document.Payments.Where( p => p.Amount < 0 ).Select( p =>
            {
                PayoutDetail payoutDetail = new PayoutDetail();

                payoutDetail.payoutType = _GetPaymentType( p.PaymentType );

                payoutDetail.payoutAmountNatCur = _RoundIeka( Math.Abs( p.Amount ) );

                payoutDetail.payoutCurrency = p.CurrencyIsoCode != "EUR" ? p.CurrencyIsoCode : null;

                payoutDetail.payoutAmountPaymentCur = _RoundIeka( p.CurrencyIsoCode != "EUR" ? p.ForeignAmount : 0 );

                payoutDetail.exchangeRate = p.CurrencyIsoCode != "EUR" ? p.ForeignAmountExchangeRate : 0;

                return payoutDetail;
            } ).ToArray();

            if ( payoutDetails != null && payoutDetails.Length > 0 )
            {
                receiptPayments.payoutDetails = payoutDetails;
            }

            return receiptPayments;
        }

        /// <summary>
        /// The opening cash is the cash total of the end-of-day payments over the current stored
        /// documents. Null receipts and training receipts are removed first so that they do not
        /// change the drawer amount.
        /// </summary>
        private decimal _GetInitialCashAmount()
        {
            List<Document> documents = FiscalStorageProvider.DocumentStorageProvider.GetActualDocuments();

            // The Any test only skips building a new list when no such receipts exist; the
            // filtered result is the same either way.
            if ( documents.Any( a => a.DocumentType == DocumentType.NullReceipt || a.DocumentType == DocumentType.TrainingReceipt ) )
            {
                documents = documents.Where( w => w.DocumentType != DocumentType.NullReceipt && w.DocumentType != DocumentType.TrainingReceipt ).ToList();
            }

            List<DocumentPayment> endOfDayPayments = DocumentStorageProviderBase.GetEndOfDayPayments( documents, FiscalClient );

            return _GetCashAmount( endOfDayPayments );
        }

        private static decimal _GetCashAmount(List<DocumentPayment> endOfDayPayments)
        {
            // Only Cash payments are summed, and the result is clamped at zero. Example: cash
            // amounts of 20 and -25 sum to -5, which is returned as 0.
            return Math.Max( endOfDayPayments.Where( w => w.PaymentType == PaymentType.Cash )?.Sum( p => p.Amount ) ?? 0, 0 );
        }

        /// <summary>
        /// The first non-null currency becomes the reference, and any later payment that differs
        /// from it throws, including a later null currency. Example: EUR, EUR gives EUR; EUR, USD
        /// throws. An empty list, or one where every currency is null, throws the "cannot be
        /// determined" error.
        /// </summary>
        private static string _GetCashCurrency(List<DocumentPayment> payments)
        {
            string cashCurrency = null;

            foreach ( DocumentPayment dp in payments )
            {
                if ( cashCurrency == null && dp.CurrencyIsoCode != cashCurrency )
                {
                    cashCurrency = dp.CurrencyIsoCode;
                }

                if ( cashCurrency != null && dp.CurrencyIsoCode != cashCurrency )
                {
                    throw new InvalidOperationException( "Cash currency cannot be determined unambiguously from payments." );
                }
            }

            if ( cashCurrency == null )
            {
                throw new InvalidOperationException( "Cash currency cannot be determined from payments." );
            }

            return cashCurrency;
        }

        /// <summary>
        /// PayIn and PayOut decide the direction whatever the document type is. Others depends on
        /// the document type, and OthersInternBooking is mapped only on cash withdrawals. Any other
        /// combination throws.
        /// </summary>
        private static Direction _GetOperationDirection(BusinessTransactionType businessTransactionType, DocumentType documentType)
        {
            if ( businessTransactionType == BusinessTransactionType.PayIn )
            {
                return Direction.IN;
            }

            if ( businessTransactionType == BusinessTransactionType.PayOut )
            {
                return Direction.OUT;
            }

            if ( businessTransactionType == BusinessTransactionType.Others && documentType == DocumentType.CashInternBooking )
            {
                return Direction.IN;
            }

            if ( businessTransactionType == BusinessTransactionType.Others && documentType == DocumentType.CashDeposit )
            {
                return Direction.IN;
            }

            if ( businessTransactionType == BusinessTransactionType.Others && documentType == DocumentType.CashWithdrawal )
            {
                return Direction.OUT;
            }

            if ( businessTransactionType == BusinessTransactionType.OthersInternBooking && documentType == DocumentType.CashWithdrawal )
            {
                return Direction.OUT;
            }

            throw new InvalidOperationException( $"Operation direction cannot be determined from business transaction type '{businessTransactionType}' and document type '{documentType}'." );
        }

        /// <summary>
        /// Maps payment types to string codes. CashCard and OnTheHookCard share a code, and a null
        /// or unlisted type gives null.
        /// </summary>
        private static string? _GetPaymentType(PaymentType? paymentType)
        {
            if ( paymentType == PaymentType.Cash )
            {
                return "1";
            }

            if ( paymentType == PaymentType.CashCard || paymentType == PaymentType.OnTheHookCard )
            {
                return "2";
            }

            if ( paymentType == PaymentType.MobilePayment )
            {
                return "3";
            }

            if ( paymentType == PaymentType.EFT )
            {
                return "4";
            }

            if ( paymentType == PaymentType.TicketRestaurant )
            {
                return "5";
            }

            if ( paymentType == PaymentType.NonCommercialCredit )
            {
                return "8";
            }

            return null;
        }

        /// <summary>
        /// stornoDirection is IN on a normal document and OUT on a cancellation; standardDirection
        /// is the reverse. The checks run in order and the first match wins, so transaction-type
        /// rules for deposits, services and cash input come before the document-type rules.
        /// Example: a Deposit on a cancellation document gives OUT.
        /// </summary>
        private static Direction _GetCollectionDirection(Document document, BusinessTransactionType businessTransactionType, decimal grossValue)
        {
            var stornoDirection = document.CancellationDocument ? Direction.OUT : Direction.IN;
            var standardDirection = document.CancellationDocument ? Direction.IN : Direction.OUT;
            if ( businessTransactionType == BusinessTransactionType.Deposit )
            {
                return stornoDirection;
            }

            if ( businessTransactionType == BusinessTransactionType.Service )
            {
                return stornoDirection;
            }

            if ( businessTransactionType == BusinessTransactionType.CashInput )
            {
                return stornoDirection;
            }

            // A Withdrawal with a gross value of zero or more does not match here and falls
            // through. On a CashDeposit document, for example, it then gets stornoDirection.
            if ( businessTransactionType == BusinessTransactionType.Withdrawal && grossValue < 0 )
            {
                return standardDirection;
            }

            if ( document.DocumentType == DocumentType.CashDeposit )
            {
                return stornoDirection;
            }

            if ( businessTransactionType == BusinessTransactionType.CashDeposit )
            {
                return stornoDirection;
            }

            if ( document.DocumentType == DocumentType.CashCollection )
            {
                return standardDirection;
            }

            if ( document.DocumentType == DocumentType.CashWithdrawal )
            {
                return standardDirection;
            }

            if ( businessTransactionType == BusinessTransactionType.CashWithdrawal )
            {
                return standardDirection;
            }

            throw new InvalidOperationException( $"Collection direction cannot be determined from business transaction type '{businessTransactionType}' and document type '{document.DocumentType}'." );
        }

        /// <summary>
        /// The first match wins. Deposit gives "1", or "4" on a cancellation. Cash input, deposit
        /// and withdrawal cases give "2", and CashCollection documents give "3". Any other position
        /// gets "4" only when the whole document's gross total is negative, and otherwise throws.
        /// The total is worked out again for every position that reaches that check.
        /// </summary>
        private static string _GetCollectionType(Document document, BusinessTransactionType businessTransactionType)
        {
            if ( businessTransactionType == BusinessTransactionType.Deposit )
            {
                return document.CancellationDocument ? "4" : "1";
            }

            if ( businessTransactionType == BusinessTransactionType.CashInput )
            {
                return "2";
            }

            if ( document.DocumentType == DocumentType.CashDeposit )
            {
                return "2";
            }

            if ( businessTransactionType == BusinessTransactionType.CashDeposit )
            {
                return "2";
            }

            if ( document.DocumentType == DocumentType.CashWithdrawal )
            {
                return "2";
            }

            if ( businessTransactionType == BusinessTransactionType.CashWithdrawal )
            {
                return "2";
            }

            if ( document.DocumentType == DocumentType.CashCollection )
            {
                return "3";
            }

            if ( document.GetTotalGrossAmount() < 0 )
            {
                return "4";
            }

            throw new InvalidOperationException( $"Collection type cannot be determined from business transaction type '{businessTransactionType}' and document with document type '{document.DocumentType}' and non-negative total gross amount." );
        }
        
        /// <summary>
        /// Serialises the document with null properties left out, canonicalises the JSON, and
        /// returns the 32-byte SHA-256 hash of its UTF-8 encoding. Because of canonicalisation,
        /// property order in the serialised text does not change the hash, and a property set to
        /// null hashes the same as one that is absent.
        /// </summary>
        public static byte[] GetHashForDocument(Document document)
        {
            var documentString = JsonConvert.SerializeObject(document, new JsonSerializerSettings { NullValueHandling = NullValueHandling.Ignore });
            var canonicalizer = new JsonCanonicalizer(documentString);
            using (SHA256 sha256 = SHA256.Create())
            {
                return sha256.ComputeHash(canonicalizer.GetEncodedUTF8());
            }
        }

        /// <summary>
        /// The single rounding point for every amount built here; changing it changes all the
        /// amounts that are sent.
        /// </summary>
        internal static decimal _RoundIeka(decimal value)
        {
            return value.RoundTwoDigits();
        }

        private static DateTime _RemoveTicks(DateTime dateTime)
        {
            // Drops the ticks below one millisecond. Example: with 10,000 ticks per millisecond, a
            // value whose Ticks end in 12,345 loses 2,345 ticks.
            return dateTime.AddTicks( -( dateTime.Ticks % TimeSpan.TicksPerMillisecond ) );
        }
    }
}
