/*
 * Names resource kinds, written to JSON by member name; CLIENT is the only one.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace NorleZo.Fiscalisation.Implementation.Germany.Tse.Fiskaly
{
    [JsonConverter(typeof(StringEnumConverter))]
    public enum FiskalyResourceType
    {
        CLIENT
    }
}
