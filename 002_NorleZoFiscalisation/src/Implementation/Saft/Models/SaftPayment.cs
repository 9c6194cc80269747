using NorleZo.Fiscalisation.Model.Document;
using System;

namespace NorleZo.Fiscalisation.Implementation.Saft.Models
{
    /// <summary>
    /// One payment on a cash transaction, grouped by Document Guid in
    /// SaftDocument.CashTransactionsPayments.
    /// </summary>
    public class SaftPayment
    {
        public PaymentType? PaymentType { get; set; }
        public decimal Amount { get; set; }
        public string CurrencyIsoCode { get; set; }
        /// <summary>
        /// Media el precio de 1 divisa extranjera de esta forma de pago en Euros
        /// </summary>
        /// <remarks>Uses InvariantCulture</remarks>
        public decimal ForeignAmountExchangeRate { get; set; }
        public string PaymentTerminalReferenceId { get; set; }
        public string DocumentUserId { get; set; }
        public DateTime? CreateDate { get; set; }
    }
}
