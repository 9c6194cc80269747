/*
 * Overall TSE status with two text forms: JSON goes through StringEnumConverter, which writes and
 * reads the EnumMember strings such as "[3] = ConnectedWarning", while TypeConverter lookups go to
 * EnumMemberEnumConverter.
 */
using System.ComponentModel;
using System.Runtime.Serialization;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using NorleZo.Fiscalisation.Entities;

namespace NorleZo.Fiscalisation.Implementation.Germany.Tse
{
    [TypeConverter(typeof(EnumMemberEnumConverter))]
    [JsonConverter(typeof(StringEnumConverter))]
    public enum TseStatus
    {
        /// <summary>
        /// Each label embeds the numeric value, so renumbering a member means changing its text as
        /// well.
        /// </summary>
        [EnumMember(Value = "[0] = Connected")]
        Connected = 0,

        [EnumMember(Value = "[1] = Disconnected")]
        Disconnected = 1,

        [EnumMember(Value = "[2] = Critical")]
        Critical = 2,

        [EnumMember(Value = "[3] = ConnectedWarning")]
        ConnectedWarning = 3,

        [EnumMember(Value = "[4] = NotInitialized")]
        NotInitialized = 4,

        [EnumMember(Value = "[5] = Decommissioned")]
        Decommissioned = 5,

        [EnumMember(Value = "[6] = Starting")]
        Starting = 6,

        [EnumMember(Value = "[7] = Defective")]
        Defective = 7
    }
}
