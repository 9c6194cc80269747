/*
 * Request body that sets a TSS state. The converter writes the enum as its name string instead of
 * its number.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace NorleZo.Fiscalisation.Implementation.Germany.Tse.Fiskaly
{
    public class TssCloseRequest
    {
        /// <summary>
        /// Current state of the TSS
        /// </summary>
        [JsonConverter(typeof(StringEnumConverter))]
        [JsonProperty("state")]
        public FiskalyTssState State { get; set; }
    }
}
