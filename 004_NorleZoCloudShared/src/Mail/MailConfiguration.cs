/*
 * Settings for sending digital receipts over SMTP: the sender address and display name, the server
 * URL, an optional port, and login credentials.
 */
namespace NorleZo.Cloud.Shared.Mail
{
    public class MailConfiguration
    {
        public string DigitalReceiptSmtpEmailFrom { get; set; }

        public string DigitalReceiptSmtpEmailFromDisplayName { get; set; }

        public string DigitalReceiptSmtpUrl { get; set; }

        public int? DigitalReceiptSmtpPort { get; set; }

        public string DigitalReceiptSmtpUsername { get; set; }

        public string DigitalReceiptSmtpPassword { get; set; }
    }
}
