/*
 * Defines the JSON shape of an export: a Dep holds a single "Belege-Gruppe" entry. That group
 * carries the signing certificate, the "Zertifizierungsstellen" list and every receipt as its
 * compact DEP string. The private constructors let Newtonsoft.Json rebuild the objects, and
 * JsonRequired makes a missing property fail deserialisation.
 */
using System;
using System.Linq;
using Newtonsoft.Json;

namespace NorleZo.Fiscalisation.Implementation.Austria.Dep
{
    public class Dep
    {
        [JsonConstructor]
        private Dep() { }

        public Dep(ReceiptLine[] receiptLines, string signatureCertificate, string[] certificateOrdinaries)
        {
            if (receiptLines == null)
                throw new ArgumentNullException(nameof(receiptLines));

            // A null list becomes an empty array, so the required property is written as []
            // instead of null.
            if (certificateOrdinaries == null)
                certificateOrdinaries = new string[0];

            ReceiptGroups = new ReceiptGroup[1] { new ReceiptGroup(receiptLines) { SignatureCertificate = signatureCertificate, CertificateOrdinaries = certificateOrdinaries } };
        }

        [JsonProperty("Belege-Gruppe")]
        [JsonRequired]
        public ReceiptGroup[] ReceiptGroups { get; private set; }
    }

    public class ReceiptGroup
    {
        [JsonConstructor]
        private ReceiptGroup() { }

        public ReceiptGroup(ReceiptLine[] receiptLines)
        {
            if (receiptLines == null)
                throw new ArgumentNullException(nameof(receiptLines));

            // Receipts are kept only as compact strings, in input order.
            Receipts = receiptLines.Select(s => s.ToCompactDepString()).ToArray();
        }

        [JsonProperty("Signaturzertifikat")]
        [JsonRequired]
        public string SignatureCertificate { get; set; }

        [JsonProperty("Zertifizierungsstellen")]
        [JsonRequired]
        public string[] CertificateOrdinaries { get; set; }

        [JsonProperty("Belege-kompakt")]
        [JsonRequired]
        public string[] Receipts { get; private set; }
    }
}
