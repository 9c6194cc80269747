/*
 * Describes a signing unit as exchanged in JSON. The base class carries only the metadata map, so
 * it alone can serve as a request body. The derived class adds the state, times, certificate, key,
 * counters, encoding details and admin PUK read from replies. Through inheritance, one object
 * carries the metadata plus every reply field.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

namespace NorleZo.Fiscalisation.Implementation.Germany.Tse.Fiskaly.Model {
    public class Tss : TssRequest {
        [JsonProperty("description")]
        public string Description { get; set; }

        [JsonProperty("state")]
        public string State { get; set; }

        [JsonProperty("time_creation")]
        public long TimeCreation { get; set; }

        [JsonProperty("time_init")]
        public long TimeInit { get; set; }

        [JsonProperty("time_disable")]
        public long TimeDisable { get; set; }

        [JsonProperty("certificate")]
        public string Certificate { get; set; }

        [JsonProperty("serial_number")]
        public string CertificateSerial { get; set; }

        [JsonProperty("public_key")]
        public string PublicKey { get; set; }

        /// <summary>
        /// Held as a long, unlike the int counter in the transaction signature block.
        /// </summary>
        [JsonProperty("signature_counter")]
        public long SignatureCounter { get; set; }

        [JsonProperty("signature_algorithm")]
        public string SignatureAlgorithm { get; set; }

        [JsonProperty("signature_timestamp_format")]
        public string SignatureTimestampFormat { get; set; }

        [JsonProperty("transaction_counter")]
        public long TransactionCounter { get; set; }

        [JsonProperty("transaction_data_encoding")]
        public string TransactionDataEncoding { get; set; }

        /// <summary>
        /// The lower-case property name maps the JSON "_id" key.
        /// </summary>
        [JsonProperty("_id")]
        public string id { get; set; }
        
        [JsonProperty("admin_puk")]
        public string AdminPuk { get; set; }
    }
    
    public class TssRequest {
        [JsonProperty("metadata")]
        public Dictionary<string, string> Metadata { get; set; }
    }
    
}
