namespace NorleZo.Cloud.AzureBlob.Mail
{
    /// <summary>
    /// Represents the mail protocol to send mails over mail provider.
    /// </summary>
    public class MailConfiguration
    {
        /// <summary>
        /// Email for sending digital receipt over email.
        /// This email should be agreed with the SMTP service provider.
        /// </summary>
        public string DigitalReceiptSmtpEmailFrom { get; set; }
        /// <summary>
        /// The displayname for email for sending digital receipt
        /// </summary>
        public string DigitalReceiptSmtpEmailFromDisplayName { get; set; }

        /// <summary>
        /// SMTP Configuration for Digital Receipts.
        /// Currently we support only SMTPS (ssl via port number)
        /// </summary>
        public string DigitalReceiptSmtpUrl { get; set; }
        /// <summary>
        /// SMTP Configuration for Digital Receipts.
        /// Currently we support only SMTPS (ssl via port number)
        /// </summary>
        public int? DigitalReceiptSmtpPort { get; set; }
        /// <summary>
        /// SMTP Configuration for Digital Receipts.
        /// Currently we support only SMTPS (ssl via port number)
        /// </summary>
        public string DigitalReceiptSmtpUsername { get; set; }
        /// <summary>
        /// SMTP Configuration for Digital Receipts.
        /// Currently we support only SMTPS (ssl via port number)
        /// </summary>
        public string DigitalReceiptSmtpPassword { get; set; }
    }
}
