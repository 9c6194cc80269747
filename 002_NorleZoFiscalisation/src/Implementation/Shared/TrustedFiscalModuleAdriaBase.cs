/*
 * Shared base for the Adria country modules. It reports the client as initialized only when the
 * certificate store holds a certificate, and InitializeClient downloads that certificate. Creating
 * and cancelling documents return empty responses. GetProtectedMark concatenates invoice fields,
 * signs them with the certificate's RSA private key and reduces the signature to an MD5 hex string
 * through GetMD5Hash. Subclasses supply the test tax number and build the FiscalResponse from
 * signature, mark, taxes, QR code and printing fields.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Globalization;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using Microsoft.Extensions.Logging;
using NorleZo.Fiscalisation.Cloud;
using NorleZo.Fiscalisation.Configuration;
using NorleZo.Fiscalisation.Model;
using NorleZo.Fiscalisation.Model.Document;
using NorleZo.Fiscalisation.Storage;

namespace NorleZo.Fiscalisation.Implementation.Shared.Adria
{
    public abstract class TrustedFiscalModuleAdriaBase<TClientConfiguration, TRequiredAttribute, TCountryProperties> : TrustedFiscalModuleImplementationBase<TClientConfiguration, TRequiredAttribute, TCountryProperties>
      where TClientConfiguration : ConfigurationValidationBase, IFiscalImplementationConfiguration
        where TRequiredAttribute : RequiredAttribute
        where TCountryProperties : IFiscalCountryProperties, new()
    {
        protected TrustedFiscalModuleAdriaBase(
            FiscalClient client,
            ILogger logger,
            string logSource,
            Action<IFiscalImplementationConfiguration> storeConfiguration,
            FiscalDataStorageProvider storageProvider,
            CloudService cloudService = null,
            string cloudApiKey = "", string cloudApiSecret = "", IotService iotService = null) : base(client, logger, logSource, storeConfiguration,
            storageProvider, cloudService, cloudApiKey, cloudApiSecret, iotService)
        {
        }

        /// <summary>
        /// Tax number the authority's test system accepts; test clients send it instead of their own.
        /// </summary>
        protected abstract string TestClientCompanyTaxNumber { get; }

        /// <summary>
        /// Country subclasses turn the signature, protective mark, tax positions, QR code and
        /// printing fields into the response that goes back to the caller.
        /// </summary>
        protected abstract FiscalResponse GetFiscalResponse(string signature, string protectiveMark, List<DocumentTaxPosition> taxPositions, string qrCode, Dictionary<string, string> printingFields);

        /// <summary>
        /// Ready once the certificate that InitializeClient downloads is in the store.
        /// </summary>
        public override FiscalClientStatus FiscalClientStatus
        {
            get
            {
                // Starts from the shared status and replaces only State, so every other status
                // field comes from the base.
                var fiscalClientStatus = GetCountryUnspecificFiscalClientStatus();
                fiscalClientStatus.State = CertificateStore.CertificateExists() ? FiscalClientState.Initialized : FiscalClientState.NotInitialized;
                return fiscalClientStatus;
            }
        }

        /// <summary>
        /// Code that builds the mark should use this rather than Client.CompanyTaxNumber; otherwise
        /// test clients would report their real number.
        /// </summary>
        protected string _GetClientCompanyTaxNumber()
        {
            return Client.TestClient ? TestClientCompanyTaxNumber : Client.CompanyTaxNumber;
        }

        public override FiscalResponse CancelDocument(Document document)
        {
            return GetEmptyFiscalResponse();
        }

        public override FiscalResponse CreateDocument(DocumentType documentType)
        {
            return GetEmptyFiscalResponse();
        }

        public override string GetUniqueCashRegisterId()
        {
            return GetUniqueCashRegisterId(Client.StoreNumber, Client.TerminalNumber, '-');
        }

        public override FiscalResponse InitializeClient(Document startDocument)
        {
            // Nothing is sent for the start document; only the certificate download matters, and
            // FiscalClientStatus becomes Initialized once the certificate is stored.
            DownloadExternalCertificate(null, true, "");
            return GetEmptyFiscalResponse();
        }

        /// <summary>
        /// The mark depends on every listed field and on the private key, so any change to value
        /// formatting, field order or encoding produces a different mark.
        /// </summary>
        internal static string GetProtectedMark(
            string taxNumber, DateTime issuedDateTime, string invoiceNumber, string storeNumber,
            string terminalNumber, decimal invoiceAmount, X509Certificate2 certificate)
        {
            //TaxNumber + IssuedDateTime(dd.MM.yyyy HH:mm:ss) + InvoiceNumber + BusinessPremise + ElectronicDevice + InvoiceAmount
            var input = taxNumber;
            // Invariant culture with a fixed pattern keeps the date text independent of machine
            // locale: day.month.year and then 24-hour time, all zero-padded.
            input += issuedDateTime.ToString("dd.MM.yyyy HH:mm:ss", CultureInfo.InvariantCulture);
            input += invoiceNumber;
            input += storeNumber;
            input += terminalNumber;
            // Always two decimals with a dot, whatever the machine culture; for example, 12.5m
            // becomes "12.50" and 100m becomes "100.00".
            input += invoiceAmount.ToString("0.00", CultureInfo.InvariantCulture);

            // ASCII encoding turns any non-ASCII character in the fields into '?', so such
            // characters all sign alike.
            var data = Encoding.ASCII.GetBytes(input);
            // The certificate must carry an RSA private key; the using block disposes the key
            // object after signing.
            using (RSA privateKey = certificate.GetRSAPrivateKey())
            {
                // PKCS#1 v1.5 padding is deterministic, so the same input and key always give the
                // same signature and therefore the same mark.
                byte[] signedData = privateKey.SignData(data, HashAlgorithmName.SHA256, RSASignaturePadding.Pkcs1);
                // The signature, whatever its length, collapses to a 32-character hex mark.
                return GetMD5Hash(signedData);
            }
        }

        internal static string GetMD5Hash(byte[] input)
        {
            // Create a new instance of the MD5 object.
            var md5 = MD5.Create();

            //Hash the input.
            byte[] hash = md5.ComputeHash(input);

            // Create a new Stringbuilder to collect the bytes
            // and create a string.
            var sBuilder = new StringBuilder();

            // Loop through each byte of the hashed data
            // and format each one as a hexadecimal string.
            for (int i = 0; i < hash.Length; i++)
            {
                // "x2" writes each byte as two lowercase hex digits, so 10 becomes "0a" and the
                // 16-byte MD5 hash always yields 32 characters.
                sBuilder.Append(hash[i].ToString("x2"));
            }

            // Return the hexadecimal string.
            return sBuilder.ToString();
        }
    }
}
