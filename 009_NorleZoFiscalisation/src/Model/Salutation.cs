/*
 * Forms of address numbered from 1, so 0 matches no member.
 */
using System.Runtime.Serialization;

namespace NorleZo.Fiscalisation.Model
{
    [DataContract]
    public enum Salutation
    {
        [EnumMember]
        Mr = 1,
        [EnumMember]
        Mrs = 2,
        [EnumMember]
        Diverse = 3        
    }
}
