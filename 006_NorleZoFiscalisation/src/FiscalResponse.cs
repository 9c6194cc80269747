using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Newtonsoft.Json;
using NorleZo.Fiscalisation.Configuration;
using NorleZo.Fiscalisation.Model.Document;

namespace NorleZo.Fiscalisation
{
    /// <summary>
    /// The answer of the fiscal module to a document: fiscal numbers, signature, tax positions and the
    /// country-specific fields, which the FiscalResponse[Country] helpers write and read by name.
    /// Stored as "*.response.json", the name the document storage reads responses back by.
    /// </summary>
    [Storage.StorageName("Response")]
    public class FiscalResponse
    {
        [JsonConstructor]
        public FiscalResponse(FiscalCountry fiscalCountry, int fiscalisationDocumentNumber, string fiscalDocumentNumber,
            List<DocumentTaxPosition> taxPositions, long fiscalDocumentStartTime, string signature, string cashRegisterId,
            string printMessage, Dictionary<string, string> printingFields, Dictionary<string, object> additionalFields,
            string userMessage = null, string errorDescription = null, string norleZoReceiptId = null, string qrCode = null,
            string signatureImage = null)
        {
            FiscalCountry = fiscalCountry;
            FiscalisationDocumentNumber = fiscalisationDocumentNumber;
            FiscalDocumentNumber = fiscalDocumentNumber;
            TaxPositions = taxPositions;
            FiscalDocumentStartTime = fiscalDocumentStartTime;
            Signature = signature;
            CashRegisterId = cashRegisterId;
            PrintMessage = printMessage;
            PrintingFields = printingFields;
            AdditionalFieldsProtected = additionalFields ?? new Dictionary<string, object>();
            UserMessage = userMessage;
            ErrorDescription = errorDescription;
            NorleZoReceiptId = norleZoReceiptId;
            QrCode = qrCode;
            SignatureImage = signatureImage;
        }

        public FiscalCountry FiscalCountry { get; set; }

        /// <summary>
        /// The fiscal counter of the document.
        /// </summary>
        public int FiscalisationDocumentNumber { get; set; }

        /// <summary>
        /// The document number as the fiscal authority or device knows it.
        /// </summary>
        public string FiscalDocumentNumber { get; set; }

        public List<DocumentTaxPosition> TaxPositions { get; set; }

        /// <summary>
        /// Start of the fiscalisation in Unix seconds.
        /// </summary>
        public long FiscalDocumentStartTime { get; set; }

        public string Signature { get; set; }

        public string CashRegisterId { get; set; }

        public string PrintMessage { get; set; }

        /// <summary>
        /// Fields the cash register prints on the receipt.
        /// </summary>
        public Dictionary<string, string> PrintingFields { get; set; }

        /// <summary>
        /// Country-specific values, read through the extension methods of FiscalResponse[Country].
        /// </summary>
        public ReadOnlyDictionary<string, object> AdditionalFields => new ReadOnlyDictionary<string, object>(AdditionalFieldsProtected);

        /// <summary>
        /// The writable store behind <see cref="AdditionalFields"/>, for the modules that complete a response.
        /// </summary>
        [JsonIgnore]
        public Dictionary<string, object> AdditionalFieldsProtected { get; }

        public string UserMessage { get; set; }

        public string ErrorDescription { get; set; }

        public string NorleZoReceiptId { get; set; }

        public string QrCode { get; set; }

        /// <summary>
        /// Signature to print as an image (e.g. the QR code data of the signature).
        /// </summary>
        public string SignatureImage { get; set; }

        /// <summary>
        /// The unique id the fiscal authority assigned to the document.
        /// </summary>
        public string AssignedFiscalUniqueId { get; set; }

        public List<DocumentValidationError> ValidationResult { get; set; }

        public DateTime RequestTime { get; set; }

        public DateTime RequestCompletionTime { get; set; }

        /// <summary>
        /// Start of the business process of the document in Unix seconds (UTC).
        /// </summary>
        public long? ProcessStartTime { get; set; }
    }
}
