/*
 * Wraps transaction data under the "raw" key, so the body nests as schema, then raw, then process
 * type and data.
 */
using System;
using Newtonsoft.Json;

namespace NorleZo.Fiscalisation.Implementation.Germany.Tse.Fiskaly.Model {
    public class TransactionPayloadSchema {
        public TransactionPayloadSchema(TransactionData data) {
            Data = data ?? throw new ArgumentNullException("data");
        }
        
        [JsonProperty("raw", NullValueHandling = NullValueHandling.Ignore)]
        [JsonRequired]
        public TransactionData Data { get; private set; }
        
        
    }
}
