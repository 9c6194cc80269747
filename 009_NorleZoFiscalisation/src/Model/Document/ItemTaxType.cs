/*
 * Tax treatment of an item, as a delivery (0) or a service (1).
 */
using System.Runtime.Serialization;

namespace NorleZo.Fiscalisation.Model.Document
{
    [DataContract]
    public enum ItemTaxType
    {
        [EnumMember]
        Deliveries = 0,
        [EnumMember]
        Services = 1
    }
}
