/*
 * Product mode, read and written in JSON as the EnumMember strings, with camel-case "topUp" for
 * TopUp; numbering starts at 1.
 */
using System.Runtime.Serialization;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace NorleZo.Fiscalisation.Implementation.Germany.Tse.SwissbitCloud2.Model;

[JsonConverter(typeof(StringEnumConverter))]
public enum ProductTypeMode
{
    [EnumMember(Value = "unlimited")]
    Unlimited = 1,

    [EnumMember(Value = "topUp")]
    TopUp = 2,

    [EnumMember(Value = "slowdown")]
    Slowdown = 3
}
