/*
 * Lists the TSS lifecycle states, exchanged in JSON as the member names themselves.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace NorleZo.Fiscalisation.Implementation.Germany.Tse.Fiskaly
{
    [JsonConverter(typeof(StringEnumConverter))]
    public enum FiskalyTssState { UNINITIALIZED, INITIALIZED, DISABLED, DEFECTIVE }
}
