/*
 * Whether a return may reference multiple sales or only a single one.
 */
using System.Runtime.Serialization;

namespace NorleZo.Fiscalisation.Implementation
{
    public enum ReturnReferenceBehavior
    {
        [EnumMember]
        Multiple,
        [EnumMember]
        Single
    }
}
