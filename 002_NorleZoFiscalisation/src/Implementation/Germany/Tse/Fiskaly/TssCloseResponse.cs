using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace NorleZo.Fiscalisation.Implementation.Germany.Tse.Fiskaly
{
    /// <summary>
    /// Full TSS resource as returned after a state change; enum fields other than State use the
    /// default numeric conversion.
    /// </summary>
    public class TssCloseResponse
    {
        /// <summary>
        /// Current state of the TSS
        /// </summary>
        [JsonConverter(typeof(StringEnumConverter))]
        [JsonProperty("state")]
        public FiskalyTssState State { get; set; }

        /// <summary>
        /// Number of currently registered CLIENT for the TSS
        /// </summary>
        [JsonProperty("number_registered_clients")]
        public long NumberRegisteredClients { get; set; }

        /// <summary>
        /// Maximum number of CLIENTs that can be registered for TSS
        /// </summary>
        [JsonProperty("max_number_registered_clients")]
        public long MaxNumberRegisteredClients { get; set; }

        /// <summary>
        /// Number of TRANSACTIONs which are currently active
        /// </summary>
        [JsonProperty("number_active_transactions")]
        public long NumberActiveTransactions { get; set; }

        /// <summary>
        /// Maximum number of TRANSACTIONs which may be active at the same time
        /// </summary>
        [JsonProperty("max_number_active_transactions")]
        public long MaxNumberActiveTransactions { get; set; }

        /// <summary>
        /// key-value map with information related to the TSS
        /// </summary>
        [JsonProperty("metadata")]
        public Dictionary<string, string> Metadata { get; set; }

        /// <summary>
        /// String identifying the TSS resource
        /// </summary>
        [JsonProperty("_id")]
        public Guid Id { get; set; }

        /// <summary>
        /// Type of resource
        /// </summary>
        [JsonProperty("_type")]
        public FiskalyResourceType Type { get; set; }

        /// <summary>
        /// Environment of the TSS
        /// </summary>
        [JsonProperty("_env")]
        public FiskalyEnvironment Environment { get; set; }

        /// <summary>
        /// Arbitrary description text
        /// </summary>
        [JsonProperty("description")]
        public string Description { get; set; } = string.Empty;

        /// <summary>
        /// certificate of the TSS
        /// </summary>
        [JsonProperty("certificate")]
        public string Certificate { get; set; } = string.Empty;

        /// <summary>
        /// serial number of the TSS
        /// </summary>
        [JsonProperty("serial_number")]
        public string SerialNumber { get; set; } = string.Empty;

        /// <summary>
        /// public key of the TSS
        /// </summary>
        [JsonProperty("public_key")]
        public string PublicKey { get; set; } = string.Empty;

        /// <summary>
        /// The BSI certification ID of the TSS
        /// </summary>
        [JsonProperty("bsi_certification_id")]
        public string BsiCertificationId { get; set; } = string.Empty;

        /// <summary>
        /// Methodology of the Signature Counter
        /// </summary>
        [JsonProperty("signature_counter")]
        public string SignatureCounter { get; set; } = string.Empty;

        /// <summary>
        /// Methodology of the Signature Algorithm
        /// </summary>
        [JsonProperty("signature_algorithm")]
        public string SignatureAlgorithm { get; set; } = string.Empty;

        /// <summary>
        /// Methodology of the Signature Timestamp Format
        /// </summary>
        [JsonProperty("signature_timestamp_format")]
        public string SignatureTimestampFormat { get; set; } = string.Empty;

        /// <summary>
        /// Methodology of the Transaction Counter
        /// </summary>
        [JsonProperty("transaction_counter")]
        public string TransactionCounter { get; set; } = string.Empty;

        /// <summary>
        /// Methodology of the Transaction Data Encoding
        /// </summary>
        [JsonProperty("transaction_data_encoding")]
        public string TransactionDataEncoding { get; set; } = string.Empty;

        /// <summary>
        /// Supported Update Variants
        /// </summary>
        [JsonProperty("supported_update_variants")]
        public string SupportedUpdateVariants { get; set; } = string.Empty;

        /// <summary>
        /// String fields default to empty so that missing values are never null.
        /// </summary>
        [JsonProperty("_version")]
        public string Version { get; set; } = string.Empty;

        [JsonProperty("time_creation")]
        public long TimeCreationUnix { get; set; }

        /// <summary>
        /// Lifecycle timestamps are nullable because a TSS only gets one after reaching that state.
        /// </summary>
        [JsonProperty("time_uninit")]
        public long? TimeUninitUnix { get; set; }

        [JsonProperty("time_init")]
        public long? TimeInitUnix { get; set; }

        [JsonProperty("time_defective")]
        public long? TimeDefectiveUnix { get; set; }

        [JsonProperty("time_disable")]
        public long? TimeDisableUnix { get; set; }

        /// <summary>
        /// A missing creation time gives 0, which is the Unix epoch.
        /// </summary>
        [JsonIgnore]
        public DateTimeOffset CreatedAt => DateTimeOffset.FromUnixTimeSeconds(TimeCreationUnix);

        /// <summary>
        /// Null stays null; a present value is read as Unix seconds.
        /// </summary>
        [JsonIgnore]
        public DateTimeOffset? UninitAt => TimeUninitUnix.HasValue ? DateTimeOffset.FromUnixTimeSeconds(TimeUninitUnix.Value) : null;

        [JsonIgnore]
        public DateTimeOffset? InitAt => TimeInitUnix.HasValue ? DateTimeOffset.FromUnixTimeSeconds(TimeInitUnix.Value) : null;

        [JsonIgnore]
        public DateTimeOffset? DefectiveAt => TimeDefectiveUnix.HasValue ? DateTimeOffset.FromUnixTimeSeconds(TimeDefectiveUnix.Value) : null;

        [JsonIgnore]
        public DateTimeOffset? DisabledAt => TimeDisableUnix.HasValue ? DateTimeOffset.FromUnixTimeSeconds(TimeDisableUnix.Value) : null;
    }
}
