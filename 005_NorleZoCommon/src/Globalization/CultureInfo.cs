using System;
using System.Collections.Generic;
using System.Linq;

namespace NorleZo.Common.Globalization
{
    /// <summary>
    /// Helper extension class for <see cref="System.Globalization.CultureInfo"/>.
    /// </summary>
    public static class CultureInfo
    {
        /// <summary>
        /// World map dictionary with key/value pairs (key = ISO 3166-1 Alpha 2-Code, value = ISO 3166-1 Alpha 3-Code).
        /// </summary>
        public static Dictionary<string, string> CountryCodeIsoMapAlpha2 = _getIsoMapAlpha2Dictionary();

        /// <summary>
        /// World map dictionary with key/value pairs (key = ISO 3166-1 Alpha 3-Code, value = ISO 3166-1 Alpha 2-Code).
        /// </summary>
        public static Dictionary<string, string> CountryCodeIsoMapAlpha3 = _getIsoMapAlpha3Dictionary();

        /// <summary>
        /// World map dictionary with key/value pairs (key = ISO 3166-1 Alpha 3-Code, value = country name).
        /// </summary>
        public static Dictionary<string, string> CountryName = _getCountryNameDictionary();

        /// <summary>
        /// Returns the ISO 3166-1 Alpha 3-Code for a single given ISO 3166-1 Alpha 2-Code; will throw an exception if argument is null or not found (configurable).
        /// </summary>
        /// <param name="isoAlpha2Code"></param>
        /// <param name="fallBack">in case mapping is not possible</param>
        /// <returns></returns>
        public static string GetIsoAlpha3Code(this string isoAlpha2Code, string fallBack = "")
        {
            // Despite the summary, this never throws; null, empty and unknown codes all return
            // fallBack.
            if (string.IsNullOrEmpty(isoAlpha2Code))
            {
                return fallBack;
            }

            if (!CountryCodeIsoMapAlpha2.ContainsKey(isoAlpha2Code))
            {
                return fallBack;
            }

            return CountryCodeIsoMapAlpha2[isoAlpha2Code];
        }

        /// <summary>
        /// Returns the ISO 3166-1 Alpha 2-Code for a single given ISO 3166-1 Alpha 3-Code; will throw an exception if argument is null or not found (configurable).
        /// </summary>
        /// <param name="isoAlpha3Code"></param>
        /// <param name="fallBack">in case mapping is not possible</param>
        /// <returns></returns>
        public static string GetIsoAlpha2Code(this string isoAlpha3Code, string fallBack = "")
        {
            if (string.IsNullOrEmpty(isoAlpha3Code))
            {
                return fallBack;
            }

            if (!CountryCodeIsoMapAlpha3.ContainsKey(isoAlpha3Code))
            {
                return fallBack;
            }

            return CountryCodeIsoMapAlpha3[isoAlpha3Code];
        }

        /// <summary>
        /// Returns the English name of a Country for a given ISO 3166-1 Alpha 3-Code; will throw an exception if argument is null or not found (configurable).
        /// </summary>
        /// <param name="isoAlpha3Code"></param>
        /// <param name="fallBack">in case mapping is not possible</param>
        /// <returns></returns>
        public static string GetCountryName(this string isoAlpha3Code, string fallBack = "")
        {
            if (string.IsNullOrEmpty(isoAlpha3Code))
            {
                return fallBack;
            }

            if (!CountryName.ContainsKey(isoAlpha3Code))
            {
                return fallBack;
            }

            return CountryName[isoAlpha3Code];
        }

        private static Dictionary<string, string> _getIsoMapAlpha2Dictionary()
        {
            // Lookups ignore case, so "de" and "DE" map the same.
            Dictionary<string, string> dictionary = new Dictionary<string, string>(StringComparer.InvariantCultureIgnoreCase);

            foreach (var regionInfo in System.Globalization.CultureInfo.GetCultures(System.Globalization.CultureTypes.SpecificCultures)
                .Select(s => new System.Globalization.RegionInfo(s.Name)))
            {
                // Many cultures share one region; only the first culture seen for a code is kept.
                if (!dictionary.ContainsKey(regionInfo.TwoLetterISORegionName) && !string.IsNullOrEmpty(regionInfo.TwoLetterISORegionName))
                {
                    dictionary.Add(regionInfo.TwoLetterISORegionName, regionInfo.ThreeLetterISORegionName);
                }
            }

            return dictionary;
        }

        private static Dictionary<string, string> _getIsoMapAlpha3Dictionary()
        {
            Dictionary<string, string> dictionary = new Dictionary<string, string>(StringComparer.InvariantCultureIgnoreCase);

            foreach (var regionInfo in System.Globalization.CultureInfo.GetCultures(System.Globalization.CultureTypes.SpecificCultures)
                .Select(s => new System.Globalization.RegionInfo(s.Name)))
            {
                if (!dictionary.ContainsKey(regionInfo.ThreeLetterISORegionName) && !string.IsNullOrEmpty(regionInfo.ThreeLetterISORegionName))
                {
                    dictionary.Add(regionInfo.ThreeLetterISORegionName, regionInfo.TwoLetterISORegionName);
                }
            }

            return dictionary;
        }

        private static Dictionary<string, string> _getCountryNameDictionary()
        {
            Dictionary<string, string> dictionary = new Dictionary<string, string>(StringComparer.InvariantCultureIgnoreCase);

            foreach (var regionInfo in System.Globalization.CultureInfo.GetCultures(System.Globalization.CultureTypes.SpecificCultures)
                .Select(s => new System.Globalization.RegionInfo(s.Name)))
            {
                if (!dictionary.ContainsKey(regionInfo.ThreeLetterISORegionName) && !string.IsNullOrEmpty(regionInfo.ThreeLetterISORegionName))
                {
                    // The name comes from the first culture seen for the region; later cultures
                    // for the same region do not change it.
                    dictionary.Add(regionInfo.ThreeLetterISORegionName, regionInfo.EnglishName);
                }
            }

            return dictionary;
        }
    }
}
