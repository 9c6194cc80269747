using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace NorleZo.Fiscalisation.Implementation.Germany.Tse.Fiskaly
{
    /// <summary>
    /// State of a client on a fiskaly TSS; member names are the wire values.
    /// </summary>
    [JsonConverter(typeof(StringEnumConverter))]
    public enum FiskalyClientState { REGISTERED, DEREGISTERED }
}
