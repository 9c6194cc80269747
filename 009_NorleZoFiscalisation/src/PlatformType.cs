/*
 * Operating systems a country module can support, listed in SupportedPlatformTypes, with implicit
 * values 0 to 3.
 */
using System.Runtime.Serialization;

namespace NorleZo.Fiscalisation
{
    [DataContract]
    public enum PlatformType
    {
        [EnumMember]
        Windows,
        [EnumMember]
        Linux,
        [EnumMember]
        Android,
        [EnumMember]
        Ios
    }

}
