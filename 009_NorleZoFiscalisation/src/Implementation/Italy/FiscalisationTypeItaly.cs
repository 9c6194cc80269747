/*
 * Italian fiscalisation kinds; Printer is the only member.
 */
using System.Runtime.Serialization;

namespace NorleZo.Fiscalisation.Implementation.Italy
{
    [DataContract]
    public enum FiscalisationTypeItaly
    {
        [EnumMember]
        Printer
    }
}
