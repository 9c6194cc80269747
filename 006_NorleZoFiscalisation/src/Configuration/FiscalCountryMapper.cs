/*
 * Converts between FiscalCountry values and two-letter ISO 3166-1 alpha-2 codes in both
 * directions, using the same 21 countries in each switch. The Try methods report success through
 * their return value and out parameter. The Get methods wrap them and throw
 * NotImplementedException when a mapping is missing. A country added to one switch has to be added
 * to the other as well, or conversion fails in one direction.
 */
using System;
using NorleZo.Fiscalisation.Entities;

namespace NorleZo.Fiscalisation.Configuration
{
    public static class FiscalCountryMapper
    {
        /// <summary>
        /// Extension form: Germany.GetIsoAlpha2CountryCode() returns "DE", and any country without
        /// a case throws NotImplementedException naming that country.
        /// </summary>
        public static string GetIsoAlpha2CountryCode(this FiscalCountry fiscalCountry)
        {
            if (TryGetIsoAlpha2CountryCode(fiscalCountry, out string code))
            {
                return code;
            }
            else
            {
                throw new System.NotImplementedException($"Countrycode mapping for '{fiscalCountry}' not implemented.");
            }
        }

        /// <summary>
        /// Sets countryCode to the two-letter code and returns true for each listed country. Every
        /// other value, including integers outside the enum's named members, sets null and returns
        /// false. Unlike the getter above, this is a plain static method rather than an extension.
        /// </summary>
        public static bool TryGetIsoAlpha2CountryCode(FiscalCountry fiscalCountry, out string countryCode)
        {
            switch (fiscalCountry)
            {
                case FiscalCountry.Austria:
                    countryCode = "AT";
                    break;

                case FiscalCountry.Germany:
                    countryCode = "DE";
                    break;

                case FiscalCountry.Denmark:
                    countryCode = "DK";
                    break;

                case FiscalCountry.Bulgaria:
                    countryCode = "BG";
                    break;

                case FiscalCountry.Poland:
                    countryCode = "PL";
                    break;

                case FiscalCountry.France:
                    countryCode = "FR";
                    break;

                case FiscalCountry.Sweden:
                    countryCode = "SE";
                    break;
                
                case FiscalCountry.Romania:
                    countryCode = "RO";
                    break;
                
                case FiscalCountry.Spain:
                    countryCode = "ES";
                    break;
                
                case FiscalCountry.Italy:
                    countryCode = "IT";
                    break;
                
                case FiscalCountry.Slovenia:
                    countryCode = "SI";
                    break;

                case FiscalCountry.Croatia:
                    countryCode = "HR";
                    break;

                case FiscalCountry.Serbia:
                    countryCode = "RS";
                    break;

                case FiscalCountry.Lithuania:
                    countryCode = "LT";
                    break;

                case FiscalCountry.Hungary:
                    countryCode = "HU";
                    break;

                case FiscalCountry.Slovakia:
                    countryCode = "SK";
                    break;

                case FiscalCountry.SaudiArabia:
                    countryCode = "SA";
                    break;

                case FiscalCountry.Portugal:
                    countryCode = "PT";
                    break;

                case FiscalCountry.Canada:
                    countryCode = "CA";
                    break;

                case FiscalCountry.Greece:
                    countryCode = "GR";
                    break;

                case FiscalCountry.Norway:
                    countryCode = "NO";
                    break;
                
                // Unlisted countries land here, and the null code makes the method return false.
                default:
                    countryCode = null;
                    break;
            }

            // Success is judged from the code string itself, so a case assigning an empty string
            // would be reported as unmapped.
            return !String.IsNullOrEmpty(countryCode);
        }

        #region static members

        /// <summary>
        /// Example: "pt" or "PT" returns FiscalCountry.Portugal, while an unknown code such as "XX"
        /// throws NotImplementedException with the code in its message.
        /// </summary>
        public static FiscalCountry GetFiscalCountryFromIsoAlpha2(string countryCode)
        {
            // Result is non-null whenever true is returned, so reading .Value does not throw here.
            if (TryGetFiscalCountryFromIsoAlpha2(countryCode, out FiscalCountry? result))
            {
                return result.Value;
            }
            else
            {
                throw new System.NotImplementedException($"Countrycode mapping for '{countryCode}' not implemented.");
            }
        }

        /// <summary>
        /// Matching ignores case because the input is upper-cased before the switch. Surrounding
        /// whitespace is not trimmed, so " DE" does not match. A null countryCode throws
        /// NullReferenceException from ToUpper instead of returning false, so callers must pass a
        /// non-null code.
        /// </summary>
        public static bool TryGetFiscalCountryFromIsoAlpha2(string countryCode, out FiscalCountry? fiscalCountry)
        {
            switch (countryCode.ToUpper())
            {
                case "AT":
                    fiscalCountry = FiscalCountry.Austria;
                    break;


                case "DE":
                    fiscalCountry = FiscalCountry.Germany;
                    break;

                case "DK":
                    fiscalCountry = FiscalCountry.Denmark;
                    break;

                case "BG":
                    fiscalCountry = FiscalCountry.Bulgaria;
                    break;

                case "PL":
                    fiscalCountry = FiscalCountry.Poland;
                    break;

                case "FR":
                    fiscalCountry = FiscalCountry.France;
                    break;

                case "SE":
                    fiscalCountry = FiscalCountry.Sweden;
                    break;

                case "RO":
                    fiscalCountry = FiscalCountry.Romania;
                    break;

                case "ES":
                    fiscalCountry = FiscalCountry.Spain;
                    break;

                case "IT":
                    fiscalCountry = FiscalCountry.Italy;
                    break;

                case "SI":
                    fiscalCountry = FiscalCountry.Slovenia;
                    break;

                case "HR":
                    fiscalCountry = FiscalCountry.Croatia;
                    break;

                case "RS":
                    fiscalCountry = FiscalCountry.Serbia;
                    break;
                
                case "LT":
                    fiscalCountry = FiscalCountry.Lithuania;
                    break;
                
                case "HU":
                    fiscalCountry = FiscalCountry.Hungary;
                    break;

                case "SK":
                    fiscalCountry = FiscalCountry.Slovakia;
                    break;
                
                case "SA":
                    fiscalCountry = FiscalCountry.SaudiArabia;
                    break;

                case "PT":
                    fiscalCountry = FiscalCountry.Portugal;
                    break;

                case "CA":
                    fiscalCountry = FiscalCountry.Canada;
                    break;

                case "GR":
                    fiscalCountry = FiscalCountry.Greece;
                    break;

                case "NO":
                    fiscalCountry = FiscalCountry.Norway;
                    break;
                
                // Unknown codes yield null and therefore a false return.
                default:
                    fiscalCountry = null;
                    break;
            }

            return fiscalCountry != null;
        }
        #endregion
    }
}
