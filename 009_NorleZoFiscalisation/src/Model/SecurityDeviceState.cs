/*
 * State of the security device. Connection states take 0 to 2, and lifecycle states take 10 and
 * 11, named like the FiscalClientState values.
 */
using System.Runtime.Serialization;

namespace NorleZo.Fiscalisation.Model
{
    [DataContract]
    public enum SecurityDeviceState
    {
        [EnumMember(Value = "[0] = " + nameof(Connected))]
        Connected = 0,
        [EnumMember(Value = "[1] = " + nameof(NotConnected))]
        NotConnected = 1,
        [EnumMember(Value = "[2] = " + nameof(Error))]
        Error = 2,
        [EnumMember(Value = "[10] = " + nameof(NotInitialized))]
        NotInitialized = 10,
        [EnumMember(Value = "[11] = " + nameof(Decommissioned))]
        Decommissioned = 11
    }
}
