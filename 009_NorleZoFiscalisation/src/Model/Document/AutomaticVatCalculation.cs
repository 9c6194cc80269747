/*
 * Whether VAT is left as given or derived from the net or the gross value, numbered 0 to 2.
 */
using System.Runtime.Serialization;

namespace NorleZo.Fiscalisation.Model.Document
{
    public enum AutomaticVatCalculation
    {
        [EnumMember]
        NoCalculation = 0,
        [EnumMember]
        NetValueCalculation = 1,
        [EnumMember]
        GrossValueCalculation = 2
    }
}
