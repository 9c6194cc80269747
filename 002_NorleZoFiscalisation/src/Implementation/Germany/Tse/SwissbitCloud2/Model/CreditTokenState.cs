/*
 * Credit token state, exchanged in JSON as the EnumMember text "active" or "terminated"; numbers
 * start at 1.
 */
using System.Runtime.Serialization;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace NorleZo.Fiscalisation.Implementation.Germany.Tse.SwissbitCloud2.Model;

[JsonConverter(typeof(StringEnumConverter))]
public enum CreditTokenState
{
    [EnumMember(Value = "active")]
    Active = 1,

    [EnumMember(Value = "terminated")]
    Terminated = 2
}
