using System;
using System.Collections.Generic;

namespace NorleZo.Fiscalisation.Model.Document
{
    /// <summary>
    /// Terminal and provider fields are initialised with null! to silence nullable warnings, so
    /// they may still be null at runtime until the payment terminal fills them.
    /// </summary>
    public class DocumentPaymentCardData
    {
        /// <summary>
        /// Optional receipt printed by POS
        /// </summary>
        public List<string> Receipt { get; set; } = new List<string>();

        /// <summary>
        /// This is the number of customer receipt copies to print. Zero is allowed and comes from
        /// the uint default.
        /// </summary>
        public uint ReceiptCopyCount { get; set; }

        /// <summary>
        /// These are the merchant receipt lines, kept separate from the customer Receipt lines.
        /// MerchantCopyCount controls how many copies of them are printed.
        /// </summary>
        public List<string> MerchantReceipt { get; set; } = new List<string>();

        public uint MerchantCopyCount { get; set; }

        /// <summary>
        /// Indicates which type of card has been used to tender
        /// </summary>
        public string CardType { get; set; }

        /// <summary>
        /// Masked card number as returned by the payment terminal
        /// </summary>
        public string CardNumberMasked { get; set; }

        /// <summary>
        /// Unique identifier of the respective card returned by the payment terminal
        /// </summary>
        public string IdentificationToken { get; set; }

        public string AuthorizationCode { get; set; }

        public string TerminalId { get; set; } = null!;
        public string MerchantId { get; set; } = null!;

        public string TransactionId { get; set; } = null!;

        public string ProviderSignature { get; set; } = null!;

        public string ProviderTransactionId { get; set; } = null!;

        public string ProviderSignatureMessage { get; set; } = null!;

        /// <summary>
        /// The null! here has no effect, because the property is nullable anyway. A missing
        /// transaction date stays null.
        /// </summary>
        public DateTimeOffset? TransactionDate { get; set; } = null!;

        public string TransactionNumber { get; set; } = null!;
    }
}
