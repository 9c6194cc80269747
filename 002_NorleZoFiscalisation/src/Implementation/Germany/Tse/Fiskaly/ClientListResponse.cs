/*
 * Holds a deserialized client list. Each entry carries a serial number, creation and update times
 * as integer seconds, and the GUIDs of the client and its TSS.
 */
using Newtonsoft.Json;
using System;

namespace NorleZo.Fiscalisation.Implementation.Germany.Tse.Fiskaly
{
    public class ClientListResponse
    {
        /// <summary>
        /// Data and Count have no JsonProperty, so Newtonsoft binds them by name without regard to
        /// case.
        /// </summary>
        public ArrayData[] Data { get; set; }


        public int Count { get; set; }

        public class ArrayData
        {
            [JsonProperty("serial_number")]
            public string SerialNumber { get; set; }

            [JsonProperty("time_creation")]
            public int TimeCreation { get; set; }

            [JsonProperty("time_update")]
            public int TimeUpdate { get; set; }

            [JsonProperty("tss_id")]
            public Guid TssId { get; set; }

            [JsonProperty("_id")]
            public Guid Id { get; set; }
        }

    }
}
