/*
 * Kinds of link to another document: cancellation, predecessor or reprint. StringEnumConverter
 * writes the EnumMember text, for example "[2] = Reprint", rather than the bare name.
 */
using System.ComponentModel;
using System.Runtime.Serialization;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using NorleZo.Fiscalisation.Entities;

namespace NorleZo.Fiscalisation.Model.Document
{
    [JsonConverter(typeof(StringEnumConverter))]
    [TypeConverter(typeof(EnumMemberEnumConverter))]
    public enum ReferenceType
    {
        [EnumMember(Value = "[0] = Cancellation")]
        Cancellation,

        [EnumMember(Value = "[1] = Predecessor")]
        Predecessor,

        [EnumMember(Value = "[2] = Reprint")]
        Reprint
    }
}
