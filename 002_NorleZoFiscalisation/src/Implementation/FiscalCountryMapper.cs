/*
 * Translates between the FiscalCountry enum and two-letter country code strings in both
 * directions. Each direction has a Try method that reports success and a throwing wrapper built on
 * it. Both switches cover the same 20 countries, and every code string is identical to the enum
 * member's name. A country added to one switch must also be added to the other, or the round trip
 * breaks. A lookup that finds no mapping ends in NotImplementedException from the wrappers.
 */
using System;
using NorleZo.Fiscalisation.Configuration;

namespace NorleZo.Fiscalisation.Implementation
{
    public static class FiscalCountryMapper
    {
        /// <summary>
        /// Extension form, usable as fiscalCountry.GetIsoAlpha2CountryCode(). All the mapping is
        /// done by TryGetIsoAlpha2CountryCode; this method only adds the exception for unmapped
        /// values.
        /// </summary>
        public static string GetIsoAlpha2CountryCode(this FiscalCountry fiscalCountry)
        {
            if (TryGetIsoAlpha2CountryCode(fiscalCountry, out var countryCode))
            {
                return countryCode;
            }

            // Reached for any value without a case below, including integers cast to FiscalCountry
            // that are not defined members.
            throw new NotImplementedException($"Countrycode mapping for '{fiscalCountry}' not implemented.");
        }

        /// <summary>
        /// Returns true with the code in countryCode, or false with countryCode set to null, and
        /// never throws; for example FiscalCountry.ES yields "ES" and true.
        /// </summary>
        public static bool TryGetIsoAlpha2CountryCode(FiscalCountry fiscalCountry, out string countryCode)
        {
            switch (fiscalCountry)
            {
                case FiscalCountry.AT:
                    countryCode = "AT";
                    break;
                case FiscalCountry.DE:
                    countryCode = "DE";
                    break;
                case FiscalCountry.DK:
                    countryCode = "DK";
                    break;
                case FiscalCountry.BG:
                    countryCode = "BG";
                    break;
                case FiscalCountry.PL:
                    countryCode = "PL";
                    break;
                case FiscalCountry.FR:
                    countryCode = "FR";
                    break;
                case FiscalCountry.SE:
                    countryCode = "SE";
                    break;
                case FiscalCountry.RO:
                    countryCode = "RO";
                    break;
                case FiscalCountry.ES:
                    countryCode = "ES";
                    break;
                case FiscalCountry.IT:
                    countryCode = "IT";
                    break;
                case FiscalCountry.SI:
                    countryCode = "SI";
                    break;
                case FiscalCountry.HR:
                    countryCode = "HR";
                    break;
                case FiscalCountry.RS:
                    countryCode = "RS";
                    break;
                case FiscalCountry.LT:
                    countryCode = "LT";
                    break;
                case FiscalCountry.HU:
                    countryCode = "HU";
                    break;
                case FiscalCountry.SK:
                    countryCode = "SK";
                    break;
                case FiscalCountry.SA:
                    countryCode = "SA";
                    break;
                case FiscalCountry.PT:
                    countryCode = "PT";
                    break;
                case FiscalCountry.CA:
                    countryCode = "CA";
                    break;
                case FiscalCountry.GR:
                    countryCode = "GR";
                    break;
                // Every value not listed lands here, which makes the final check return false.
                default:
                    countryCode = null;
                    break;
            }

            // Success is read from the assigned string rather than tracked separately: each listed
            // case sets a non-empty literal, and only the default leaves null.
            return !String.IsNullOrEmpty(countryCode);
        }

        /// <summary>
        /// Inverse of GetIsoAlpha2CountryCode; a code not in the table, such as "US", throws
        /// NotImplementedException.
        /// </summary>
        public static FiscalCountry GetFiscalCountryFromIsoAlpha2(string countryCode)
        {
            if (TryGetFiscalCountryFromIsoAlpha2(countryCode, out var fiscalCountry))
            {
                // Value cannot fail here, because the Try method returns true only when the
                // nullable has a value.
                return fiscalCountry.Value;
            }

            throw new NotImplementedException($"Countrycode mapping for '{countryCode}' not implemented.");
        }

        /// <summary>
        /// Matching ignores case through the upper-casing below, so "de" gives FiscalCountry.DE. A
        /// null argument throws NullReferenceException from ToUpper before any case is tested.
        /// Spaces are not trimmed, so " DE" falls to the default.
        /// </summary>
        public static bool TryGetFiscalCountryFromIsoAlpha2(string countryCode, out FiscalCountry? fiscalCountry)
        {
            switch (countryCode.ToUpper())
            {
                case "AT":
                    fiscalCountry = FiscalCountry.AT;
                    break;
                case "DE":
                    fiscalCountry = FiscalCountry.DE;
                    break;
                case "DK":
                    fiscalCountry = FiscalCountry.DK;
                    break;
                case "BG":
                    fiscalCountry = FiscalCountry.BG;
                    break;
                case "PL":
                    fiscalCountry = FiscalCountry.PL;
                    break;
                case "FR":
                    fiscalCountry = FiscalCountry.FR;
                    break;
                case "SE":
                    fiscalCountry = FiscalCountry.SE;
                    break;
                case "RO":
                    fiscalCountry = FiscalCountry.RO;
                    break;
                case "ES":
                    fiscalCountry = FiscalCountry.ES;
                    break;
                case "IT":
                    fiscalCountry = FiscalCountry.IT;
                    break;
                case "SI":
                    fiscalCountry = FiscalCountry.SI;
                    break;
                case "HR":
                    fiscalCountry = FiscalCountry.HR;
                    break;
                case "RS":
                    fiscalCountry = FiscalCountry.RS;
                    break;
                case "LT":
                    fiscalCountry = FiscalCountry.LT;
                    break;
                case "HU":
                    fiscalCountry = FiscalCountry.HU;
                    break;
                case "SK":
                    fiscalCountry = FiscalCountry.SK;
                    break;
                case "SA":
                    fiscalCountry = FiscalCountry.SA;
                    break;
                case "PT":
                    fiscalCountry = FiscalCountry.PT;
                    break;
                case "CA":
                    fiscalCountry = FiscalCountry.CA;
                    break;
                case "GR":
                    fiscalCountry = FiscalCountry.GR;
                    break;
                // An unknown code, including the empty string, leaves the out value null, and the
                // method returns false.
                default:
                    fiscalCountry = null;
                    break;
            }

            return fiscalCountry.HasValue;
        }
    }
}
