/*
 * Client lifecycle: not initialized, initialized, decommissioned, with implicit values 0 to 2.
 */
using System.Runtime.Serialization;

namespace NorleZo.Fiscalisation.Model
{
    [DataContract]
    public enum FiscalClientState
    {
        [EnumMember]
        NotInitialized,
        [EnumMember]
        Initialized,
        [EnumMember]
        Decommissioned
    }

}
