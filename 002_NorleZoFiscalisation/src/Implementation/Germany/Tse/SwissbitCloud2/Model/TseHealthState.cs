/*
 * Cloud TSE health state, with JSON text taken from the EnumMember values; numbering starts at 1,
 * so a default value of 0 matches no member.
 */
using System.Runtime.Serialization;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace NorleZo.Fiscalisation.Implementation.Germany.Tse.SwissbitCloud2.Model;

[JsonConverter(typeof(StringEnumConverter))]
public enum TseHealthState
{
    [EnumMember(Value = "starting")]
    Starting = 1,

    [EnumMember(Value = "started")]
    Started = 2,

    [EnumMember(Value = "stopped")]
    Stopped = 3,

    [EnumMember(Value = "defect")]
    Defect = 4
}
