/*
 * Reads a transaction reply: counters, start and end times, state, signature details and QR code
 * text. States travel as upper-case strings. The converter maps them to and from the enum in both
 * directions, for these replies and for payload bodies.
 */
using System;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace NorleZo.Fiscalisation.Implementation.Germany.Tse.Fiskaly.Model {
    public class TransactionResponse {
        [JsonProperty("number")]
        public int Number;
        
        [JsonProperty("latest_revision")]
        public int LatestRevision;

        [JsonProperty("time_start")] 
        public long TimeStart;

        [JsonProperty("time_end")] 
        public long TimeEnd;

        [JsonProperty("state")] 
        [JsonConverter(typeof(TransactionStateConverter))]
        public TransactionState State;

        [JsonProperty("signature")] 
        public SignatureClass Signature;

        [JsonProperty("qr_code_data")] 
        public string QrCodeDataString;
        
        /// <summary>
        /// This is a nested signature block, and its counter is separate from the transaction
        /// number.
        /// </summary>
        public class SignatureClass {
            [JsonProperty("value")]
            public string Value;

            [JsonProperty("algorithm")]
            public string Algorithm;

            [JsonProperty("counter")]
            public int Counter;

            [JsonProperty("public_key")]
            public string PublicKey;
        }

    }
    
    internal class TransactionStateConverter : JsonConverter {
        /// <summary>
        /// Also claims the nullable form, so a JSON null can be read as null.
        /// </summary>
        public override bool CanConvert(Type t) => t == typeof(TransactionState) || t == typeof(TransactionState?);
        
        public override object ReadJson(JsonReader reader, Type t, object existingValue, JsonSerializer serializer) {
            if (reader.TokenType == JsonToken.Null) return null;
            // Matching is exact and case-sensitive, so "active" hits no case and falls through to
            // the throw.
            var value = serializer.Deserialize<string>(reader);
            switch (value) {
                case "ACTIVE":
                    return TransactionState.Active;
                case "CANCELLED":
                    return TransactionState.Cancelled;
                case "FINISHED":
                    return TransactionState.Finished;
            }
            throw new Exception("Cannot unmarshal type TransactionState");
        }
        
        public override void WriteJson(JsonWriter writer, object untypedValue, JsonSerializer serializer) {
            // A null value is written as JSON null rather than as a state string.
            if (untypedValue == null) {
                serializer.Serialize(writer, null);
                return;
            }
            var value = (TransactionState)untypedValue;
            switch (value) {
                case TransactionState.Active:
                    serializer.Serialize(writer, "ACTIVE");
                    return;
                case TransactionState.Cancelled:
                    serializer.Serialize(writer, "CANCELLED");
                    return;
                case TransactionState.Finished:
                    serializer.Serialize(writer, "FINISHED");
                    return;
            }
            // Reached only by an enum value outside the three named states, such as a cast
            // integer.
            throw new Exception("Cannot marshal type TransactionState");
        }
        
        /// <summary>
        /// A shared stateless instance; the JsonConverter attributes build their own instances
        /// rather than using this one.
        /// </summary>
        public static readonly TransactionStateConverter Singleton = new TransactionStateConverter();
    }
}
