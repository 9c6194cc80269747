using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using NorleZo.Fiscalisation.Implementation.Germany.Taxonomy;

namespace NorleZo.Fiscalisation.Implementation.Germany.Tse.Model
{
    /// <summary>
    /// Process data of type Kassenbeleg-V1: the transaction type, the gross amounts per VAT rate
    /// (general, reduced, average 10.7, average 5.5, zero) and the payments, e.g.
    /// "Beleg^75.33_7.99_0.00_0.00_0.00^10.00:Bar_5.00:Bar:CHF_64.30:Unbar". Amounts are in cents.
    /// </summary>
    public class TseReceipt : TseRequest
    {
        private readonly List<TsePayment> _payments = new List<TsePayment>();

        public TseReceipt(int transactionNumber, int transactionRevision, TransactionType transactionType, long generalRateAmount,
            long reducedRateAmount, long averageRate1Amount, long averageRate2Amount, long zeroRateAmount)
            : base(transactionNumber, transactionRevision)
        {
            TransactionType = transactionType;
            Amounts = new[] { generalRateAmount, reducedRateAmount, averageRate1Amount, averageRate2Amount, zeroRateAmount };
        }

        public TransactionType TransactionType { get; }

        public IReadOnlyList<long> Amounts { get; }

        public IReadOnlyList<TsePayment> Payments => _payments;

        public override string ProcessType => PROCESSTYPE_RECEIPT;

        protected override string Separator => "^";

        public void AddPayment(bool cashPayment, long amount, string currencyIsoCode = null)
        {
            _payments.Add(new TsePayment(cashPayment, amount, currencyIsoCode));
        }

        public override string ToString()
        {
            // The transaction type is written with its taxonomy name, e.g. "AVTraining".
            var type = JsonConvert.SerializeObject(TransactionType, TransactionTypeConverter.Singleton).Trim('"');
            return type + Separator + string.Join("_", Amounts.Select(FormatNumber)) + Separator + string.Join("_", _payments.Select(p => p.ToString()));
        }
    }
}
