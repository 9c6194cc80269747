using Newtonsoft.Json;

namespace NorleZo.Fiscalisation.Implementation.Germany.Tse.Fiskaly
{
    /// <summary>
    /// Sends only the state field, so the client's other attributes stay unchanged.
    /// </summary>
    public class ClientUpdateRequest
    { 
        /// <summary>
        /// Mark client as DEREGISTERED
        /// </summary>
        [JsonProperty("state")]
        public FiskalyClientState State { get; set; }
    }
}
