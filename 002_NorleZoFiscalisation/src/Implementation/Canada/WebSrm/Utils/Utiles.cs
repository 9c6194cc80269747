using System;
using System.Linq;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Text.RegularExpressions;
using NorleZo.Fiscalisation.Signing;

namespace NorleZo.Fiscalisation.Implementation.Canada.WebSrm.Utils
{
    /// <summary>
    /// The terminal's certificates in the trusted certificate store: the SEV certificate (with its private key) and
    /// the WEB-SRM certificate (MEVWEB, public key only).
    /// </summary>
    internal static class Utiles
    {
        /// <summary>
        /// The first certificate of the store with that serial number, or null (also for a null serial number).
        /// </summary>
        internal static X509Certificate2 GetCertificate(string serialNumber, ITrustedCertificateStore iTrustedCertificateStore)
        {
            if (string.IsNullOrEmpty(serialNumber) || iTrustedCertificateStore == null)
            {
                return null;
            }

            return iTrustedCertificateStore.GetCertificateBySerialNumber(serialNumber)?.Cast<X509Certificate2>().FirstOrDefault();
        }

        /// <summary>
        /// The RSA public key of the WEB-SRM certificate, which the QR code data is encrypted with.
        /// </summary>
        internal static RSA GetRSAPublicKeyWEBSRM(string serialNumber, ITrustedCertificateStore iTrustedCertificateStore)
        {
            var certificate = GetCertificate(serialNumber, iTrustedCertificateStore)
                              ?? throw new InvalidOperationException("No WEB-SRM certificate with serial number " + serialNumber);
            return certificate.GetRSAPublicKey() ?? throw new InvalidOperationException("The WEB-SRM certificate has no RSA key.");
        }
    }

    /// <summary>
    /// ECDSA (P-256, SHA-256) signatures of the SEV: r and s of 32 bytes each, 88 characters in Base64.
    /// </summary>
    internal static class UtilesECDSA
    {
        internal static byte[] GetSignature(string data, X509Certificate2 certificate)
        {
            using var key = certificate.GetECDsaPrivateKey() ?? throw new InvalidOperationException("The SEV certificate has no ECDSA private key.");
            return key.SignData(Encoding.UTF8.GetBytes(data), HashAlgorithmName.SHA256);
        }
    }

    internal static class UtilesFormatterDonnees
    {
        /// <summary>
        /// Date and time as WEB-SRM writes them: yyyyMMddHHmmss.
        /// </summary>
        internal static string GetDateHeureFormatté(DateTime dateTime)
        {
            return dateTime.ToString("yyyyMMddHHmmss", System.Globalization.CultureInfo.InvariantCulture);
        }
    }

    /// <summary>
    /// Formats of the WEB-SRM request headers; a header whose value fails its check is not sent.
    /// </summary>
    internal static class UtilesValidation
    {
        private static bool _Matches(string value, string pattern) => value != null && Regex.IsMatch(value, pattern);

        internal static bool ValiderENVIRN(string value) => value == ValeursPossibles.Envirn.DEV || value == ValeursPossibles.Envirn.ESSAI || value == ValeursPossibles.Envirn.PROD;

        internal static bool ValiderCASESSAI(string value) => _Matches(value, @"^\d{3}\.\d{3}$");

        internal static bool ValiderAPPRLINIT(string value) => value == ValeursPossibles.ApprlInit.SEV || value == ValeursPossibles.ApprlInit.SRV;

        internal static bool ValiderIDAPPRL(string value) => _Matches(value, @"^[0-9A-Z]{4}-[0-9A-Z]{4}-[0-9A-Z]{4}$");

        internal static bool ValiderIDSEV(string value) => _Matches(value, @"^[0-9A-F]{16}$");

        internal static bool ValiderIDVERSI(string value) => _Matches(value, @"^[0-9A-F]{16}$");

        internal static bool ValiderCODCERTIF(string value) => _Matches(value, @"^[0-9A-Z]{1,20}$");

        internal static bool ValiderIDPARTN(string value) => _Matches(value, @"^[0-9A-F]{16}$");

        internal static bool ValiderVERSI(string value) => _Matches(value, @"^[ -~]{1,20}$");

        internal static bool ValiderVERSIPARN(string value) => _Matches(value, @"^[ -~]{1,20}$");
    }

    /// <summary>
    /// The values WEB-SRM knows for the request fields.
    /// </summary>
    internal static class ValeursPossibles
    {
        /// <summary>
        /// What a certificate or user request does: add, replace, remove.
        /// </summary>
        internal static class Modif
        {
            internal const string AJO = "AJO";
            internal const string REM = "REM";
            internal const string SUP = "SUP";
        }

        /// <summary>
        /// The kind of device that sends (SEV: sales recording system, SRV: server).
        /// </summary>
        internal static class ApprlInit
        {
            internal const string SEV = "SEV";
            internal const string SRV = "SRV";
        }

        internal static class Envirn
        {
            internal const string DEV = "DEV";
            internal const string ESSAI = "ESSAI";
            internal const string PROD = "PROD";
        }

        internal static class TypDoc
        {
            /// <summary>
            /// The user report (rapport de l'utilisateur).
            /// </summary>
            internal const string RUT = "RUT";
        }
    }
}
