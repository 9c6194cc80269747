/*
 * Wraps a transaction list response, deserializing only the "data" array into TransactionResponse
 * items.
 */
using Newtonsoft.Json;
using NorleZo.Fiscalisation.Implementation.Germany.Tse.Fiskaly.Model;
using NorleZo.Fiscalisation.Implementation.Germany.Tse.Model;
using System.Collections.Generic;

namespace NorleZo.Fiscalisation.Implementation.Germany.Tse.Fiskaly
{
    public class TransactionListResponse
    {
        [JsonProperty("data")]
        public List<TransactionResponse> Data { get; set; }
    }

}
