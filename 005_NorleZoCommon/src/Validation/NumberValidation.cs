using System.Text.RegularExpressions;

namespace NorleZo.Common.Validation
{
    /// <summary>
    /// Checks of identification numbers and number strings.
    /// </summary>
    public static class NumberValidation
    {
        // two-letter country prefix, then 2 to 12 letters or digits (EU VAT identification numbers)
        private static readonly Regex _vatNumberRegex = new Regex(@"^([A-Z]{2})[0-9A-Z]{2,12}$");

        public static bool OnlyNumbers(string value)
        {
            return value != null && value.All(char.IsDigit);
        }

        public static bool OnlyNumbersAndLetters(string value)
        {
            return value != null && value.All(char.IsLetterOrDigit);
        }

        /// <summary>
        /// Luhn algorithm: the last digit is the check digit of the others.
        /// </summary>
        public static bool CheckLuhn(string number)
        {
            if (string.IsNullOrEmpty(number) || !OnlyNumbers(number))
                return false;

            var sum = 0;
            for (var i = 0; i < number.Length; i++)
            {
                var digit = number[number.Length - 1 - i] - '0';
                if (i % 2 == 1)
                {
                    digit *= 2;
                    if (digit > 9)
                        digit -= 9;
                }
                sum += digit;
            }
            return sum % 10 == 0;
        }

        /// <summary>
        /// A VAT number starts with its country's prefix (Greece: EL); without a country code any prefix is taken.
        /// </summary>
        public static bool CheckVatNumber(string vatNumber, string isoAlpha2CountryCode)
        {
            var match = _vatNumberRegex.Match(vatNumber?.Replace(" ", "").ToUpperInvariant() ?? "");
            if (!match.Success)
                return false;

            if (string.IsNullOrWhiteSpace(isoAlpha2CountryCode))
                return true;

            var prefix = isoAlpha2CountryCode.ToUpperInvariant() == "GR" ? "EL" : isoAlpha2CountryCode.ToUpperInvariant();
            return match.Groups[1].Value == prefix;
        }
    }
}
