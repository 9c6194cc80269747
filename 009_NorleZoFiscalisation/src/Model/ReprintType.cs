/*
 * Kind of reprint: reproduction (0) or duplicate (1).
 */
using System.Runtime.Serialization;

namespace NorleZo.Fiscalisation.Model
{
    [DataContract]
    public enum ReprintType
    {
        [EnumMember]
        Reproduction = 0,
        [EnumMember]
        Duplicate = 1
    }
    
}
