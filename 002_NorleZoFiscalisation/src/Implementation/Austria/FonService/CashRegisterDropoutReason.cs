/*
 * Lists cash register dropout reasons with fixed, non-contiguous numeric codes. Newtonsoft's
 * StringEnumConverter writes EnumMember values, so JSON carries text such as "[5] = NotWorking"
 * rather than the name.
 */
using System.ComponentModel;
using System.Runtime.Serialization;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using NorleZo.Fiscalisation.Entities;

namespace NorleZo.Fiscalisation.Implementation.Austria.FonService
{
    [JsonConverter(typeof(StringEnumConverter))]
    [TypeConverter(typeof(EnumMemberEnumConverter))]
    public enum CashRegisterDropoutReason
    {
        /// <summary>
        /// The bracketed number in each value matches the member's numeric value.
        /// </summary>
        [EnumMember(Value = "[1] = Stolen")]
        Stolen = 1,

        [EnumMember(Value = "[5] = NotWorking")]
        NotWorking = 5,

        [EnumMember(Value = "[6] = PlanedDropout")]
        PlanedDropout = 6,

        [EnumMember(Value = "[7] = Unrepairable")]
        Unrepairable = 7,

        [EnumMember(Value = "[99] = Others")]
        Others = 99,
    }
}
