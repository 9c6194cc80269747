/*
 * Cloud initialization state in lower-case JSON strings; unlike the same-named device enum, it
 * starts at 1 and has Disabled, not Decommissioned.
 */
using System.Runtime.Serialization;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace NorleZo.Fiscalisation.Implementation.Germany.Tse.SwissbitCloud2.Model;

[JsonConverter(typeof(StringEnumConverter))]
public enum TseInitializationState
{
    [EnumMember(Value = "uninitialized")]
    Uninitialized = 1,

    [EnumMember(Value = "initialized")]
    Initialized = 2,

    [EnumMember(Value = "disabled")]
    Disabled = 3
}
