using Newtonsoft.Json;

namespace NorleZo.Fiscalisation.Implementation.Greece.MyDataProvider.Primer.Model.Payment
{
    public class FetchPaymentSignature
    {
        /// <summary>
        /// Uid and Mark identify the invoice already sent; the signature is requested after
        /// submission.
        /// </summary>
        public string Uid { get; set; }// UID of the (recently) sent invoice on myDATA
        /// <summary>
        /// DefaultValueHandling.Ignore drops Mark when it is null, the default for a string, so a
        /// request without a mark omits the key.
        /// </summary>
        [JsonProperty(DefaultValueHandling = DefaultValueHandling.Ignore)]
        public string Mark { get; set; }// MARK of the (recently) sent invoice on myDATA
        public decimal NetValue { get; set; } // Invoice net value, e.g. 950.5
        public decimal VatValue { get; set; }// VAT amount of the invoice, e.g. 180.6
        public decimal TotalValue { get; set; }// Total amount of the invoice, e.g. 1131.1
        /// <summary>
        /// Carries the full invoice total rather than a partial amount, so the terminal driver
        /// prints the whole sum.
        /// </summary>
        public decimal PaymentAmount { get; set; }// Payment amount, e.g. 1131.1 (NOT 12.95 because we want to P.O.S. driver to print)
        public string Tid { get; set; }// ID of the terminal use, e.g. 00000170
        public string Acquirer { get; set; }// Name of the card reader (acquirer) network, e.g. Euronet
    }

    public class FetchPaymentSignatureResponse
    {
        public string ApiUrl { get; set; }
        public string Signature { get; set; }
        public string Message { get; set; }
        public string Status { get; set; }
    }
}
