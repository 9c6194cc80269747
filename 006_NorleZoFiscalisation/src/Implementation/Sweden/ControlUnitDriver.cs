namespace NorleZo.Fiscalisation.Implementation.Sweden
{
    using Newtonsoft.Json;
    using Newtonsoft.Json.Converters;
    using NorleZo.Fiscalisation.Entities;
    using System.ComponentModel;
    using System.Runtime.Serialization;

    /// <summary>
    /// Sweden Control unit driver.
    /// </summary>
    [JsonConverter(typeof(StringEnumConverter))]
    [TypeConverter(typeof(EnumMemberEnumConverter))]
    public enum ControlUnitDriver
    {
        /// <summary>
        /// AxenaCentralControlUnit
        /// </summary>
        [EnumMember(Value = "[0] = AxenaCentralControlUnit")]
        AxenaCentralControlUnit = 0,
    }
}
