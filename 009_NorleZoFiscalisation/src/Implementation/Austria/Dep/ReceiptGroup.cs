/*
 * One JSON receipt group holding a signature certificate string and two string arrays; all three
 * are JsonRequired, so deserialising input that lacks any of them throws.
 */
using Newtonsoft.Json;

namespace NorleZo.Fiscalisation.Implementation.Austria.Dep
{
    public class ReceiptGroup
    {

        [JsonProperty("Signaturzertifikat")]
        [JsonRequired]
        public string SignatureCertificate { get; set; }

        [JsonProperty("Zertifizierungsstellen")]
        [JsonRequired]
        public string[] CertificateOrdinaries { get; set; }

        [JsonProperty("Belege-kompakt")]
        [JsonRequired]
        public string[] Receipts { get; set; }
    }
}
