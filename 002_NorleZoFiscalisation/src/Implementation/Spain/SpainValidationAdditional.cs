/*
 * Helpers for Spanish validation: a conversion from three-letter to two-letter country codes in
 * the CountryType2 enum, and fixed tables from integer codes to exemption and non-taxable causes.
 */
namespace NorleZo.Fiscalisation.Implementation.Spain
{
    using NorleZo.Common.Globalization;
    using NorleZo.Fiscalisation.Implementation.Spain.TicketBai;
    using System;
    using System.Collections.Generic;

    public class SpainValidationAdditional : SpainValidation
    {
        public static CountryType2? GetCountryType2FromIsoAlphaCode3(string isoAlphaCode3)
        {
            // Unknown codes fall back to an empty string. Parsing that, or any two-letter code
            // with no enum member, fails, and the method returns null.
            var alpha2 = CultureInfo.GetIsoAlpha2Code(isoAlphaCode3, "").ToUpper();
            if (Enum.TryParse(alpha2, true, out CountryType2 returnValue))
            {
                return returnValue;
            }

            return null;
        }

        public SpainValidationAdditional() : base() { }

        /// <summary>
        /// Integer codes 10 to 15 map in order to E1 to E6. An unlisted code makes the indexer
        /// throw, so use TryGetValue for lookups.
        /// </summary>
        public static readonly Dictionary<int, CausaExencionType> VatExemptionDictionary = new Dictionary<int, CausaExencionType>
        {
            {10, CausaExencionType.E1},
            {11, CausaExencionType.E2},
            {12, CausaExencionType.E3},
            {13, CausaExencionType.E4},
            {14, CausaExencionType.E5},
            {15, CausaExencionType.E6}
        };

        /// <summary>
        /// Only codes 5 and 6 are listed, mapping to OT and RL.
        /// </summary>
        public static readonly Dictionary<int, CausaNoSujetaType> VatNotTaxableDictionay = new Dictionary<int, CausaNoSujetaType>
        {
            {5, CausaNoSujetaType.OT},
            {6, CausaNoSujetaType.RL}
        };
    }
}
