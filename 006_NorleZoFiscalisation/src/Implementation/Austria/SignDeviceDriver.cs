namespace NorleZo.Fiscalisation.Implementation.Austria
{
    using Newtonsoft.Json;
    using Newtonsoft.Json.Converters;
    using NorleZo.Fiscalisation.Entities;
    using System.ComponentModel;
    using System.Runtime.Serialization;

    /// <summary>
    /// Specifies the signature device driver.
    /// </summary>
    [JsonConverter(typeof(StringEnumConverter))]
    [TypeConverter(typeof(EnumMemberEnumConverter))]
    public enum SignDeviceDriver
    {
        /// <summary>
        /// ATrustHsmLocal
        /// </summary>
        [EnumMember(Value = "[0] = ATrustHsmLocal")]
        ATrustHsmLocal = 0,

        /// <summary>
        /// ATrustHsm
        /// </summary>
        [EnumMember(Value = "[1] = ATrustHsm")]
        ATrustHsm = 1,

        /// <summary>
        /// PrimeSign
        /// </summary>
        [EnumMember(Value = "[2] = PrimeSignHsm")]
        PrimeSignHsm = 2
    }
}
