/*
 * Chooses the German signing device driver. The first four members take implicit values 0 to 3,
 * and their labels repeat those numbers.
 */
using System.Runtime.Serialization;

namespace NorleZo.Fiscalisation.Implementation.Germany
{
    [DataContract]
    public enum TseDriver
    {
        [EnumMember(Value = "[0] = " + nameof(Fiskaly))]
        Fiskaly,

        [EnumMember(Value = "[1] = " + nameof(Swissbit))]
        Swissbit,

        [EnumMember(Value = "[2] = Swissbit Cloud")]
        SwissbitCloud,

        [EnumMember(Value = "[3] = Swissbit Cloud 2.0")]
        SwissbitCloud2,

        /// <summary>
        /// Set to 1000 explicitly, so a driver added above it continues the implicit count at 4
        /// without colliding.
        /// </summary>
        [EnumMember(Value = "[1000] = " + nameof(TestTse))]
        TestTse = 1000
    }
}
