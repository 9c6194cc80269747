using Newtonsoft.Json;

namespace NorleZo.Fiscalisation.Implementation.Germany.Taxonomy
{
    public static class ValidationHelper
    {
        /// <summary>
        /// Tries to parse the raw string and returns one of the enum values, case insensitive on success,
        /// returns null on failure.
        /// </summary>
        public static CountryCode? GetCountryCode(this string countryCode)
        {
            // Parsing goes through the enum's JSON converter, so the accepted spellings are
            // exactly those it reads.
            try
            {
                // Null or empty input returns null without calling the converter.
                return string.IsNullOrEmpty(countryCode)
                    ? (CountryCode?)null
                    : JsonConvert.DeserializeObject<CountryCode>($"\"{countryCode}\"", CountryCodeConverter.Singleton);
            }
            catch
            {
                // Any parse error, including an unknown code, becomes null instead of an
                // exception.
                return null;
            }
        }

        /// <summary>
        /// Tries to parse the raw string and returns one of the enum values, case insensitive on success,
        /// returns null on failure.
        /// </summary>
        public static Currency? GetCurrency(this string currency)
        {
            try
            {
                // Same pattern as for country codes: empty gives null, an unreadable value gives
                // null.
                return string.IsNullOrEmpty(currency)
                    ? (Currency?)null
                    : JsonConvert.DeserializeObject<Currency>($"\"{currency}\"", CurrencyConverter.Singleton);
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// Value needs to be a three character uppercase letter string that is listed in ISO 4217.
        /// </summary>
        public static bool IsValidCurrencyCode(this string currencyIsoCode)
        {
            // Validity here means only that the currency converter accepts the string.
            var result = GetCurrency(currencyIsoCode);
            return result != null;
        }

        /// <summary>
        /// Tries to parse the raw string and returns one of the enum values, case insensitive on success,
        /// returns null on failure.
        /// </summary>
        public static LogTimeFormat? GetLogTimeFormat(this string logTimeFormat)
        {
            try
            {
                // Same quoting pattern; null or empty input returns null.
                return string.IsNullOrEmpty(logTimeFormat)
                    ? (LogTimeFormat?)null
                    : JsonConvert.DeserializeObject<LogTimeFormat>($"\"{logTimeFormat}\"", LogTimeFormatConverter.Singleton);
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// Tries to parse the raw string and returns one of the enum values, case insensitive on success,
        /// returns null on failure.
        /// </summary>
        public static SignatureAlgorithm? GetSignatureAlgorithm(this string signatureAlgorithm)
        {
            try
            {
                // Same quoting pattern; an unrecognised algorithm name returns null rather than
                // throwing.
                return string.IsNullOrEmpty(signatureAlgorithm)
                    ? (SignatureAlgorithm?)null
                    : JsonConvert.DeserializeObject<SignatureAlgorithm>($"\"{signatureAlgorithm}\"", SignatureAlgorithmConverter.Singleton);
            }
            catch
            {
                return null;
            }
        }
    }
}
