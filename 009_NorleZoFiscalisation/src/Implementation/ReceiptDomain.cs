/*
 * Scope for reprints and returns in the country properties, narrowing from All (0) to a single
 * Terminal (3).
 */
using System.Runtime.Serialization;

namespace NorleZo.Fiscalisation.Implementation
{
    public enum ReceiptDomain
    {
        [EnumMember]
        All = 0,
        [EnumMember]
        Organization = 1,
        [EnumMember]
        Store = 2,
        [EnumMember]
        Terminal = 3
    }
}
