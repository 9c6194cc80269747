/*
 * Converts decimals, strings, dates, flags and document fields into the fixed-format text codes of
 * the Quebec fiscal output. The decimal and text helpers format or filter values on their own. The
 * document helpers pick a code either by checking document flags in a fixed priority or by looking
 * it up in the CanadaValidation mapping tables, and throw ArgumentOutOfRangeException when a
 * document, payment or address type has no entry. All members are static with no shared state, so
 * calls can come in any order.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;
using NorleZo.Fiscalisation.Configuration;
using NorleZo.Fiscalisation.Model;
using NorleZo.Fiscalisation.Model.Document;

namespace NorleZo.Fiscalisation.Implementation.Canada.Model
{
    public static class TypeConverterExtensions
    {
        /// <summary>
        /// Allow-list character class; RemoveNotMatchingCharacters strips the outer brackets and
        /// negates it, so any character outside this set is removed.
        /// </summary>
        public static readonly string QuebecAsciiRegexPattern = "[ a-zA-Z0-9 @:!#$%&'()*+,\\-\\.=?_|~ÀÁÂÃÄÅÆÇÈÉÊËÌÍÎÏÑÒÓÔÕÖØÙÚÛÜÝàáâãäåæçèéêëìíîïðñòóôõöøùúûüýÿ]";
        
        /// <summary>
        /// Truncates to digitsAfterSepator decimals and zero-pads to a fixed width, with a plus
        /// sign for zero and positive values. With the defaults, 12.345 becomes +000000012.34 and
        /// -12.345 becomes -000000012.34.
        /// </summary>
        public static string ToQuebecDecimalString(this decimal value, int digitsBeforeSeparator = 9, int digitsAfterSepator = 2)
        {
            string integerOnlyValue = Math.Truncate(value).ToString();

            // The length is measured on the truncated integer text, so a minus sign counts as a
            // digit: -123456789 has length 10 and throws with the default of 9.
            if (integerOnlyValue.Length > digitsBeforeSeparator)
            {
                throw new ArgumentException($"The value: {value} is too big. It cannot be represent by {digitsBeforeSeparator} digit before the decimal point");
            }

            // Effectively truncate, don't round
            decimal epsilonValue = (decimal)Math.Pow(10, (double)(-1 * digitsAfterSepator));
            // The remainder keeps the sign of value, so subtracting it moves toward zero for both
            // signs: 12.345 % 0.01 is 0.005, which gives 12.34.
            decimal decimalOnlyAccuracyValue = value - (value % epsilonValue);

            // A digit count of zero or less uses an optional-digit placeholder instead of forced
            // zeros, so no decimals are printed when digitsAfterSepator is 0.
            string zeroBeforeSeparator = digitsBeforeSeparator <= 0 ? "#" : new string('0', digitsBeforeSeparator);
            string zeroAfterSepator = digitsAfterSepator <= 0 ? "#" : new string('0', digitsAfterSepator);

            // Negative values get no prefix here because the numeric format writes the minus sign
            // itself.
            string format = (value >= decimal.Zero ? "+" : "")
                + zeroBeforeSeparator + "." + zeroAfterSepator;

            string decimalString = decimalOnlyAccuracyValue.ToString(format, System.Globalization.CultureInfo.InvariantCulture);

            return decimalString;
        }

        public enum QuebecDecimalPrefix
        {
            Plus,
            Minus,
        }

        public static string ToAsciiString(this string text, int maxLength = -1, bool trimSpaces = true)
        {
            return text.RemoveNotMatchingCharacters(QuebecAsciiRegexPattern, "", maxLength, trimSpaces);
        }

        /// <summary>
        /// Null or empty text comes back unchanged, and so does any text when allowedPattern is
        /// null or empty. Otherwise characters are replaced first, then the result is trimmed, then
        /// it is cut to maxLength; -1 or below means no limit.
        /// </summary>
        public static string RemoveNotMatchingCharacters(this string text, string allowedPattern, string replacement = "", int maxLength = -1, bool trimSpaces = true)
        {
            if (string.IsNullOrEmpty(text) || string.IsNullOrEmpty(allowedPattern))
            {
                return text;
            }

            // The pattern may come with or without surrounding brackets: [abc] and abc both become
            // the class [^abc].
            if (allowedPattern.StartsWith("[") && allowedPattern.EndsWith("]"))
            {
                allowedPattern = allowedPattern.Substring(1, allowedPattern.Length - 2);
            }

            string value = Regex.Replace(text, $"[^{allowedPattern}]", replacement);

            if (trimSpaces)
            {
                value = value.Trim();
            }

            if (maxLength > -1 && value.Length > maxLength)
            {
                value = value.Substring(0, maxLength);
            }

            return value;
        }

        public static string ToQuebecFormattedDateTime(this DateTime date)
        {
            // Produces fourteen digits from year through seconds with no separators, and applies
            // no time zone conversion.
            return date.ToString("yyyyMMddHHmmss");
        }

        public static string ToQuebecMode(this bool isTraining)
        {
            return isTraining ? "FOR" : "OPE";
        }


        /// <summary>
        /// With a LocationTimeZone of -5:00 and a BookDate offset of -04:00, the result is -05:00A,
        /// because -4 hours is greater than the parsed -5 hours.
        /// </summary>
        public static string ToUtcIndicator(this Document document, ClientConfigurationCanada clientConfigurationCanada)
        {
            // Single-digit hour offsets are padded to two digits; "A" is appended when the book
            // date's offset is ahead of the location's standard offset (daylight saving time at the
            // location), otherwise "N".
            return clientConfigurationCanada.LocationTimeZone.Replace("-4:00", "-04:00").Replace("-5:00", "-05:00")
                + (document.BookDate.Offset > TimeSpan.Parse(clientConfigurationCanada.LocationTimeZone, CultureInfo.InvariantCulture) ? "A" : "N");
        }

        public static string ToQuebecDocumentType(this Document document)
        {
            if (document != null && document.CancelledDocument)
            {
                return "SOB";
            }

            if (CanadaValidation.FiscalDocumentTypesMapping.TryGetValue(document.DocumentType, out string supportedQuebecDocumentTypeName))
            {
                return supportedQuebecDocumentTypeName;
            }

            throw new ArgumentOutOfRangeException($"Mapping to Quebec document type does not exist for '{document.DocumentType}'");
        }

        /// <summary>
        /// Quotes and orders return before payments are read. Payments without a type are skipped.
        /// A single mapped payment returns its own code, and two or more return MIX even when they
        /// share a type, such as two cash payments. One unmapped type throws for the whole
        /// document.
        /// </summary>
        public static string ToQuebecPaymentType(this Document document)
        {
            if (document?.DocumentType == DocumentType.QuoteOrOrder)
            {
                return "SOB";
            }

            if (document?.Payments == null || document.Payments.Count == 0)
            {
                return null;
            }

            var paymentTypeNames = new System.Collections.Generic.List<string>();

            foreach (var payment in document.Payments.Where(x => x.PaymentType != null))
            {
                PaymentType paymentType = payment.PaymentType.Value;
                if (CanadaValidation.SupportedPaymentTypesMapping.TryGetValue(paymentType, out string supportedQuebecPaymentTypeName))
                {
                    paymentTypeNames.Add(supportedQuebecPaymentTypeName);
                }
                else
                {
                    throw new ArgumentOutOfRangeException($"Mapping to Quebec payment type does not exist for '{paymentType}'");
                }
            }

            if (paymentTypeNames.Count == 0)
            {
                return null;
            }

            if (paymentTypeNames.Count == 1)
            {
                return paymentTypeNames[0];
            }

            return "MIX";
        }

        /// <summary>
        /// A null or unmapped issue type falls back to NON instead of throwing.
        /// </summary>
        public static string ToQuebecDocumentIssueType(this DocumentIssueType? issueType)
        {
            if (issueType == null || !CanadaValidation.SupportedDocumentIssueTypesMapping.TryGetValue(issueType.Value, out string supportedRevenueCanadaName))
            {
                return "NON";
            }

            return supportedRevenueCanadaName;
        }


        /// <summary>
        /// A cancellation document takes priority over a failed payment, which takes priority over
        /// any reprint type. A reprint type other than Reproduction or Duplicate yields SOB.
        /// </summary>
        public static string ToQuebecPrintMode(this Document document, ReprintType? reprintType)
        {
            if (document.CancellationDocument)
            {
                return "ANN";
            }
            
            if (document.FailedToPay)
            {
                return "PSP";
            }

            if (reprintType == null)
            {
                return "FAC";
            }

            return reprintType == ReprintType.Reproduction ? "RPR" 
                    : (reprintType == ReprintType.Duplicate ? "DUP" :
                        "SOB");
        }


        public static string ToQuebecBusinessSector(this BusinessSector? businessSector)
        {
            return "RBC";
        }
        /// <summary>
        /// Unlike the issue type helper, a null or unmapped value throws instead of falling back.
        /// </summary>
        public static string ToQuebecAddressType(this AddressType? addressType)
        {
            if (addressType == null) throw new ArgumentNullException("addressType cannot be null !");
            if (!CanadaValidation.SupportedAddressTypeMapping.TryGetValue(addressType.Value, out string supportedQuebecAddressType))
            {
                throw new ArgumentOutOfRangeException($"Mapping to Quebec address type does not exist for '{addressType.Value}'");
            }
            return supportedQuebecAddressType;
        }
    }
    
}
