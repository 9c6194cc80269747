/*
 * Kinds of additional tax on an item; Other is set to 99, leaving 4 to 98 free for new kinds.
 */
using System.Runtime.Serialization;

namespace NorleZo.Fiscalisation.Model.Document
{
    [DataContract]
    public enum AdditionalTaxType
    {
        [EnumMember]
        Alcohol = 0,
        [EnumMember]
        Tobacco = 1,
        [EnumMember]
        MotorVehicle = 2,
        [EnumMember]
        Gasoline = 3,
        [EnumMember]
        Other = 99
    }
}
