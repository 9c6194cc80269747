using System;
using System.Linq;

namespace NorleZo.Fiscalisation.Model.ElectronicPayment
{
    /// <summary>
    /// Class for a Response for an Electronic payment
    /// </summary>
    public class ElectronicPaymentResponse
    {
        /// <summary>
        /// Gets or Sets the Payment amount of the Response
        /// </summary>
        public decimal PaymentAmount { get; set; }
        /// <summary>
        /// Gets or Sets the Provider Signature of the Electronic Payment
        /// </summary>
        public string ProviderSignature { get; set; }
        /// <summary>
        /// Gets or Sets the Provider Signature Message of the Electronic Payment
        /// </summary>
        public string ProviderSignatureMessage { get; set; }
        /// <summary>
        /// Gets the Provider Transaction Id of the Electronic Payment
        /// </summary>
        public string ProviderTransactionId
        {
            get
            {
                // An empty result covers three cases: no message, a message without a semicolon,
                // or a message that starts with a semicolon.
                if (string.IsNullOrEmpty(ProviderSignatureMessage))
                    return string.Empty;
                if (!ProviderSignatureMessage.Contains(";"))
                    return string.Empty;
                // Only the text before the first semicolon is returned; for example "ABC123;OK"
                // yields "ABC123".
                return ProviderSignatureMessage.Split(';')[0];
            }
        }
    }
}
