/*
 * Sends one prepared mail message through SMTP, building a fresh client per call with SSL on and
 * the given username and password instead of default credentials. Only a null message is rejected
 * up front; connection and send errors come from SmtpClient.
 */
using System;
using System.Net;
using System.Net.Mail;

namespace NorleZo.Cloud.AzureBlob.Mail
{
    /// <summary>
    /// This class implements functionality for sending mails over the smtp protocol.
    /// </summary>
    public static class MailSender
    {
        public static void SendSmtpMail(MailMessage mailMessage, string smtpUrl, int smtpPort, string smtpUsername, string smtpPassword)
        {
            if (mailMessage == null)
                throw new ArgumentNullException(nameof(mailMessage));

            SmtpClient smtpClient = new SmtpClient(smtpUrl, smtpPort);
            smtpClient.EnableSsl = true;
            smtpClient.UseDefaultCredentials = false;
            smtpClient.Credentials = new NetworkCredential(smtpUsername, smtpPassword);
            smtpClient.Send(mailMessage);
        }
    }
}
