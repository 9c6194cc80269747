using System;
using System.Collections.Generic;
using Newtonsoft.Json;

namespace NorleZo.Fiscalisation.Implementation.Germany.Tse.Fiskaly
{
    /// <summary>
    /// Mirrors the client resource returned after a state change.
    /// </summary>
    public sealed class ClientUpdateResponse
    {
        /// <summary>
        /// Current state of the CLIENT
        /// </summary>
        [JsonProperty("state")]
        public FiskalyClientState State { get; set; }

        /// <summary>
        /// String identifying the associated TSS
        /// </summary>
        [JsonProperty("tss_id")]
        public Guid TssId { get; set; }

        /// <summary>
        /// key-value map with information related to the TSS
        /// </summary>
        [JsonProperty("metadata")]
        public Dictionary<string, string> Metadata { get; set; }

        /// <summary>
        /// String identifying the CLIENT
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
        public FiskalyEnvironment Env { get; set; }

        /// <summary>
        /// serial number of the CLIENT
        /// </summary>
        [JsonProperty("serial_number")]
        public string SerialNumber { get; set; } = string.Empty;

        /// <summary>
        /// Version defaults to empty rather than null when the payload omits it.
        /// </summary>
        [JsonProperty("_version")]
        public string Version { get; set; } = string.Empty;

        /// <summary>
        /// Unix seconds; a missing field deserializes to 0 and maps to the Unix epoch in CreatedAt.
        /// </summary>
        [JsonProperty("time_creation")]
        public long TimeCreationUnix { get; set; }

        [JsonProperty("time_update")]
        public long TimeUpdateUnix { get; set; }

        /// <summary>
        /// Computed on every read and excluded from serialization, so only the raw seconds
        /// round-trip.
        /// </summary>
        [JsonIgnore]
        public DateTimeOffset CreatedAt => DateTimeOffset.FromUnixTimeSeconds(TimeCreationUnix);

        [JsonIgnore]
        public DateTimeOffset UpdatedAt => DateTimeOffset.FromUnixTimeSeconds(TimeUpdateUnix);
    }
}
