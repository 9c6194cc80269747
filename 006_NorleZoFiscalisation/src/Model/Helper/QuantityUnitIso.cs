using NorleZo.Fiscalisation.Model.Document;

namespace NorleZo.Fiscalisation.Model.Helper
{
    /// <summary>
    /// Class for units with ISO information. Since a custom list of measurement units is used, this class is necessrary
    /// to be able to create an ISO xml element when sending a receipt to the fiscalisation service.
    /// </summary>
    public class QuantityUnitIso
    {
        /// <summary>
        /// ISO code as an enum value.
        /// </summary>
        public QuantityUnitIsoCode IsoCodeEnum { get; set; }
        /// <summary>
        /// ISO code as a string.
        /// </summary>
        public string IsoCode { get; set; }
        /// <summary>
        /// ISO code as all caps string, as used in the data structure inside the fiscalisation service with type <see cref="QuantityUnitIsoCodeAllCaps"/>
        /// </summary>
        public string IsoCodeAllCaps { get; set; }
        /// <summary>
        /// Short description of the measurement unit.
        /// </summary>
        public string Description { get; set; }
        /// <summary>
        /// Concatenates the short description with the ISO code.
        /// E.g. for line meters: LM - Lineare Meter
        /// </summary>
        /// <returns></returns>
        public override string ToString()
        {
            // A null Description or IsoCode is treated as empty by string concatenation, so the
            // result can begin or end with the separator.
            return Description + " - " + IsoCode;
        }
    }
}
