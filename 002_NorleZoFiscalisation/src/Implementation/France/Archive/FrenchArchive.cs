/*
 * Holds the content of one archive: its time metadata and client, the module and application
 * versions, the stored documents, the audit and technical event trails, the reprint signature
 * records and the grand totals, together with the fields for chaining its signature to the
 * previous one. It implements IJsonSigned and is serialized with Newtonsoft.Json, where each
 * property marked NullValueHandling.Ignore is left out of the JSON when it is null. GrandTotal
 * records one set of totals with its VAT positions, its own signature fields and an identifier.
 */
using Newtonsoft.Json;
using NorleZo.Fiscalisation.Configuration;
using NorleZo.Fiscalisation.Implementation.France.Model;
using NorleZo.Fiscalisation.Implementation.France.TechnicalEventLog;
using NorleZo.Fiscalisation.Model.Document;
using NorleZo.Fiscalisation.Signing.Jcs;
using NorleZo.Fiscalisation.Storage;
using System;
using System.Collections.Generic;

namespace NorleZo.Fiscalisation.Implementation.France.Archive
{
    public class FrenchArchive : IJsonSigned
    {
        // First 3 fields are considered meta data, necessary for certification
        public DateTime? LastArchiveDateTime { get; set; }
        public DateTime ArchiveDateTime { get; set; }
        public FiscalClient FiscalClient { get; set; }

        public string FiscalModuleName { get; set; }
        public string FiscalModuleVersion { get; set; }
        public string FiscalCountryModuleVersion { get; set; }
        public string ApplicationVersion { get; set; }

        public string CertifiedVersion { get; set; }

        public List<FranceStoredDocument> Documents { get; set; }
        public List<JetEntry> AuditTrail { get; set; }
        public List<JetEntry> TechTrail { get; set; }
        public List<StringStorageRecord> ReprintPreliminaryReceiptSignatures { get; set; }
        public List<StringStorageRecord> ReprintReceiptSignatures { get; set; }
        public List<StringStorageRecord> ReprintInvoiceSignatures { get; set; }
        public List<StringStorageRecord> ReprintProformaInvoiceSignatures { get; set; }
        public List<GrandTotal> GrandTotals { get; set; }

        public char SignatureChaining { get; set; }
        public string PreviousSignature { get; set; }

        [JsonProperty("signature", NullValueHandling = NullValueHandling.Ignore)]
        public string Signature { get; set; }

        [JsonProperty("previousSignature1024", NullValueHandling = NullValueHandling.Ignore)]
        public string PreviousSignature1024 { get; set; }

        [JsonProperty("signature1024", NullValueHandling = NullValueHandling.Ignore)]
        public string Signature1024 { get; set; }

        /// <summary>
        /// NullValueHandling.Ignore only acts on null values, and a non-nullable bool is never
        /// null, so this property is always written, false included.
        /// </summary>
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public bool SignatureCanonicalization { get; set; }

        public string IssuersRcs { get; set; }

        [JsonProperty("signingCertificate", NullValueHandling = NullValueHandling.Ignore)]
        public string SigningCertificate { get; set; }

        [JsonProperty("signingCertificate1024", NullValueHandling = NullValueHandling.Ignore)]
        public string SigningCertificate1024 { get; set; }
    }

    /// <summary>
    /// One grand total entry, with its type and period, per-rate VAT positions, four decimal
    /// totals, signature data and signature, and an optional previous signature.
    /// </summary>
    public class GrandTotal
    {
        public DateTime TimeStamp { get; set; }
        public GrandTotalType Type { get; set; }
        public string PeriodId { get; set; }
        public List<DocumentTaxPosition> VatRates { get; set; }
        public decimal GrossGrandTotal { get; set; }
        public decimal NetGrandTotal { get; set; }
        public decimal CumulativeAlgebraicGrandTotal { get; set; }
        public decimal AbsoluteGrandTotal { get; set; }
        /// <summary>
        /// Left out of the JSON when null, so an entry without a previous signature has no such key
        /// at all.
        /// </summary>
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public string PreviousSignature { get; set; }
        public string SignatureData { get; set; }
        public string Signature { get; set; }

        /// <summary>
        /// Filled with a fresh Guid at construction; Newtonsoft creates the object first and then
        /// sets properties, so a value present in the JSON replaces the generated one on
        /// deserialization.
        /// </summary>
        public Guid Identifier { get; set; } = Guid.NewGuid();
    }
}
