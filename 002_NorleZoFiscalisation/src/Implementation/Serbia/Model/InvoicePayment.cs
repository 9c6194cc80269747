namespace NorleZo.Fiscalisation.Implementation.Serbia.Model
{
    /// <summary>
    /// Invoice Payment According to "Posban obrazac_v2"
    /// </summary>
    public class InvoicePayment
    {
        /// <summary>
        /// 1 Amount of the payment
        /// </summary>
        public decimal Amount { get; set; }

        /// <summary>
        /// 2 Type of the payment. Compliant with code list. See the payment means types in Electronic
        /// invoice taxation standard. This parameter identifies payment instrument used payment.
        /// </summary>
        public int PaymentType { get; set; }
    }
}
