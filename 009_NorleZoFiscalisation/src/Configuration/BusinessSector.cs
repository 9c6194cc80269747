/*
 * Lists the business sectors a configuration can name, with fixed numbers 0 to 6 for data contract
 * serialization.
 */
using System.Runtime.Serialization;

namespace NorleZo.Fiscalisation.Configuration
{
    [DataContract]
    public enum BusinessSector
    {
        /// <summary>
        /// Each label is built with nameof, so the serialized text equals the member name and
        /// follows it on a rename.
        /// </summary>
        [EnumMember(Value = nameof(Retail))]
        Retail = 0,
        [EnumMember(Value = nameof(Hospitality))]
        Hospitality = 1,
        [EnumMember(Value = nameof(PersonTransport))]
        PersonTransport = 2,
        [EnumMember(Value = nameof(ECharging))]
        ECharging = 3,
        [EnumMember(Value = nameof(Parking))]
        Parking = 4,
        [EnumMember(Value = nameof(VendingMachines))]
        VendingMachines = 5,
        [EnumMember(Value = nameof(GasStation))]
        GasStation = 6,
    }

}
