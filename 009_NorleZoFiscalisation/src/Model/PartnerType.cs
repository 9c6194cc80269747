/*
 * Partner roles; only Customer, with value 0, exists.
 */
using System.Runtime.Serialization;

namespace NorleZo.Fiscalisation.Model
{
    [DataContract]
    public enum PartnerType
    {
        [EnumMember(Value = "[0] = " + nameof(Customer))]
        Customer = 0
    }
}
