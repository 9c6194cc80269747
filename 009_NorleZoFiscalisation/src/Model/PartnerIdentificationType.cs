/*
 * Documents accepted to identify a partner, with Other for anything else; implicit values 0 to 3.
 */
using System.Runtime.Serialization;

namespace NorleZo.Fiscalisation.Model
{
    [DataContract]
    public enum PartnerIdentificationType
    {
        [EnumMember]
        Passport,
        [EnumMember]
        OfficialIdDocument,
        [EnumMember]
        ResidenceCertificate,
        [EnumMember]
        Other
    }
}
