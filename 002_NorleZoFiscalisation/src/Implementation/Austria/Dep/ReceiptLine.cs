using System;
using System.Globalization;
using System.Security.Cryptography;
using System.Text;
using NorleZo.Common;

namespace NorleZo.Fiscalisation.Implementation.Austria.Dep
{
    /// <summary>
    /// One receipt of the RKSV data collection protocol (DEP): the machine readable code
    /// _R1-{issuer}_{cash register}_{receipt number}_{date}_{amounts normal/reduced1/reduced2/zero/special}_{encrypted turnover}_{certificate serial}_{previous signature}
    /// (what the signature device signs, see <see cref="ToString"/>) and its signature. A DEP line
    /// holds it in compact JWS form (header.payload.signature, base64url).
    /// </summary>
    public class ReceiptLine
    {
        /// <summary>JWS header of the RKSV algorithm R1 (ES256).</summary>
        public const string JwsHeader = "{\"alg\":\"ES256\"}";

        /// <summary>Signature value of a receipt signed while the signature device was out of order.</summary>
        public static readonly string SignatureDeviceFailed = Encoding.UTF8.GetBytes("Sicherheitseinrichtung ausgefallen").ToBase64UrlString();

        /// <summary>Encrypted turnover counter of a training receipt ("TRA").</summary>
        public const string TrainingTurnover = "VFJB";

        /// <summary>Encrypted turnover counter of a cancellation receipt ("STO").</summary>
        public const string CancellationTurnover = "U1RP";

        private static readonly CultureInfo AmountCulture = new CultureInfo("de-AT", false);

        public ReceiptLine()
        {
        }

        /// <summary>
        /// Reads a DEP line (compact receipt, optionally followed by |turnover counter|flag).
        /// </summary>
        public ReceiptLine(string depLine) : this(DepStoreBase.EvaluateDepLine(depLine, out _, out string receiptFlag), receiptFlag, true)
        {
        }

        /// <summary>
        /// Reads a receipt in compact JWS form (compact = true) or as machine readable code with
        /// the base64 signature as last field (compact = false).
        /// </summary>
        public ReceiptLine(string receipt, string receiptFlag, bool compact)
        {
            if (string.IsNullOrEmpty(receipt))
            {
                throw new ArgumentNullException(nameof(receipt));
            }

            ReceiptFlag = receiptFlag ?? "";
            string payload;
            if (compact)
            {
                var parts = receipt.Split('.');
                if (parts.Length != 3)
                {
                    throw new FormatException($"Receipt '{receipt}' is not in compact JWS format.");
                }

                payload = Encoding.UTF8.GetString(Base64UrlEncode.FromBase64UrlString(parts[1]));
                Signature = parts[2];
            }
            else
            {
                var index = receipt.LastIndexOf('_');
                payload = receipt.Substring(0, index);
                Signature = Convert.FromBase64String(receipt.Substring(index + 1)).ToBase64UrlString();
            }

            var fields = payload.Split('_');
            if (fields.Length != 13 || !fields[1].StartsWith("R1-"))
            {
                throw new FormatException($"Receipt payload '{payload}' is not a RKSV machine readable code.");
            }

            CertificateIssuer = fields[1].Substring(3);
            CashRegisterId = fields[2];
            ReceiptNumber = fields[3];
            BookDate = DateTime.ParseExact(fields[4], "yyyy-MM-dd'T'HH:mm:ss", CultureInfo.InvariantCulture);
            AmountNormal = decimal.Parse(fields[5], AmountCulture);
            AmountReduced1 = decimal.Parse(fields[6], AmountCulture);
            AmountReduced2 = decimal.Parse(fields[7], AmountCulture);
            AmountZero = decimal.Parse(fields[8], AmountCulture);
            AmountSpecial = decimal.Parse(fields[9], AmountCulture);
            EncryptedTurnover = fields[10];
            Certificate = fields[11];
            PreviousSignature = fields[12];
        }

        /// <summary>ZDA id of the certificate issuer (AT1, AT2, AT3, AT9).</summary>
        public string CertificateIssuer { get; set; }

        public string CashRegisterId { get; set; }

        public string ReceiptNumber { get; set; }

        /// <summary>Austrian local time of the receipt.</summary>
        public DateTime BookDate { get; set; }

        public decimal AmountNormal { get; set; }

        public decimal AmountReduced1 { get; set; }

        public decimal AmountReduced2 { get; set; }

        public decimal AmountZero { get; set; }

        public decimal AmountSpecial { get; set; }

        /// <summary>Turnover counter (cents) encrypted with the cash register's AES key, base64.</summary>
        public string EncryptedTurnover { get; set; }

        /// <summary>Serial number (hex) of the signature certificate.</summary>
        public string Certificate { get; set; }

        /// <summary>Chaining value: base64 of the first 8 bytes of SHA-256 over the previous receipt's compact form.</summary>
        public string PreviousSignature { get; set; }

        /// <summary>Signature, base64url.</summary>
        public string Signature { get; set; }

        public string ReceiptFlag { get; set; } = "";

        public bool SignatureValid => !string.IsNullOrEmpty(Signature) && Signature != SignatureDeviceFailed;

        /// <summary>
        /// The chaining value for a receipt following the given compact receipt (or, for the start
        /// receipt, the cash register id).
        /// </summary>
        public static string GetChainingValue(string previousCompactReceiptOrCashRegisterId)
        {
            using (var sha256 = SHA256.Create())
            {
                var hash = sha256.ComputeHash(Encoding.UTF8.GetBytes(previousCompactReceiptOrCashRegisterId));
                return Convert.ToBase64String(hash, 0, 8);
            }
        }

        /// <summary>
        /// The machine readable code without signature: the data the signature device signs.
        /// </summary>
        public override string ToString()
        {
            return string.Join("_",
                "",
                "R1-" + CertificateIssuer,
                CashRegisterId,
                ReceiptNumber,
                BookDate.ToString("yyyy-MM-dd'T'HH:mm:ss", CultureInfo.InvariantCulture),
                _FormatAmount(AmountNormal),
                _FormatAmount(AmountReduced1),
                _FormatAmount(AmountReduced2),
                _FormatAmount(AmountZero),
                _FormatAmount(AmountSpecial),
                EncryptedTurnover,
                Certificate,
                PreviousSignature);
        }

        /// <summary>
        /// The compact JWS form stored in the DEP.
        /// </summary>
        public string ToCompactDepString()
        {
            return $"{Encoding.UTF8.GetBytes(JwsHeader).ToBase64UrlString()}.{Encoding.UTF8.GetBytes(ToString()).ToBase64UrlString()}.{(string.IsNullOrEmpty(Signature) ? SignatureDeviceFailed : Signature)}";
        }

        /// <summary>
        /// The machine readable code printed as QR code: payload and base64 signature.
        /// </summary>
        public string ToMachineReadableCode()
        {
            return $"{ToString()}_{Convert.ToBase64String(Base64UrlEncode.FromBase64UrlString(string.IsNullOrEmpty(Signature) ? SignatureDeviceFailed : Signature))}";
        }

        private static string _FormatAmount(decimal amount)
        {
            return Math.Round(amount, 2).ToString("0.00", AmountCulture);
        }
    }
}
