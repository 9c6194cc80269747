using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using NorleZo.Fiscalisation.Entities;
using System.ComponentModel;
using System.Runtime.Serialization;

namespace NorleZo.Fiscalisation.Implementation.Germany
{
    /// <summary>
    /// These values are read and written as their EnumMember strings, for example "[0] = Fiskaly",
    /// not as plain names.
    /// </summary>
    [JsonConverter(typeof(StringEnumConverter))]
    [TypeConverter(typeof(EnumMemberEnumConverter))]
    public enum TseDriver
    {
        /// <summary>
        /// Fiskaly via retail cloud
        /// </summary>
        [EnumMember(Value = "[0] = Fiskaly")]
        Fiskaly = 0,

        /// <summary>
        /// Swissbit (C and D-Type)
        /// </summary>
        [EnumMember(Value = "[1] = Swissbit")]
        Swissbit = 1,

        /// <summary>
        /// Swissbit Cloud
        /// </summary>
        [EnumMember(Value = "[2] = Swissbit Cloud")]
        [System.Obsolete("Not supported for new TSE configurations. Kept for backward compatibility.")]
        SwissbitCloud = 2,

        /// <summary>
        /// Swissbit Cloud 2.0 (fw v16+)
        /// </summary>
        [EnumMember(Value = "[3] = Swissbit Cloud 2.0")]
        SwissbitCloud2 = 3,

        /// <summary>
        /// Test TSE for development purposes
        /// </summary>
        [EnumMember(Value = "[1000] = TestTse")]
        TestTse = 1000
    }
}
