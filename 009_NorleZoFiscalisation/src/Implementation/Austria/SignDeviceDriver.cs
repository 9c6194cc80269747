/*
 * Selects the Austrian signing device driver; members take implicit values 0 to 2 in declaration
 * order.
 */
using System.Runtime.Serialization;

namespace NorleZo.Fiscalisation.Implementation.Austria
{
    [DataContract]
    public enum SignDeviceDriver
    {
        /// <summary>
        /// Labels repeat the implicit numbers, so reordering members breaks them.
        /// </summary>
        [EnumMember(Value = "[0] = " + nameof(ATrustHsmLocal))]
        ATrustHsmLocal,

        [EnumMember(Value = "[1] = " + nameof(ATrustHsm))]
        ATrustHsm,

        [EnumMember(Value = "[2] = " + nameof(PrimeSignHsm))]
        PrimeSignHsm,
    }
}
