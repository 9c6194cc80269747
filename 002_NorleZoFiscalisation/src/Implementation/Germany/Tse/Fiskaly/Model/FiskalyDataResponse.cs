/*
 * Generic envelope for list replies: the "data" array becomes a typed list and "count" an integer.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

namespace NorleZo.Fiscalisation.Implementation.Germany.Tse.Fiskaly.Model {
    public class FiskalyDataResponse<TType> {
        [JsonProperty("data")]
        public List<TType> Data { get; set; }

        [JsonProperty("count")]
        public int Count { get; set; }
    }
}
