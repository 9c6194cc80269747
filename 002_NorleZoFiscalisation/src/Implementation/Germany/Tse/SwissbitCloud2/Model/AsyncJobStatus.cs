/*
 * Status of an asynchronous job; the converter maps each member to the lower-case text in its
 * EnumMember attribute, e.g. Pending as "pending".
 */
using System.Runtime.Serialization;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace NorleZo.Fiscalisation.Implementation.Germany.Tse.SwissbitCloud2.Model;

[JsonConverter(typeof(StringEnumConverter))]
public enum AsyncJobStatus
{
    [EnumMember(Value = "pending")]
    Pending = 1,

    [EnumMember(Value = "success")]
    Success = 2,

    [EnumMember(Value = "failure")]
    Failure = 3
}
