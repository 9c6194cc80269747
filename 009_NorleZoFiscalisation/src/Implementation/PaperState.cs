/*
 * Printer paper level: fine, running low, or out.
 */
using System.Runtime.Serialization;

namespace NorleZo.Fiscalisation.Implementation
{
    public enum PaperState
    {
        [EnumMember]
        Ok,
        [EnumMember]
        LessPaper,
        [EnumMember]
        PaperOut
    }
}
