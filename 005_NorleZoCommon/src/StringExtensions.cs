using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace NorleZo.Common
{
    public static class StringExtensions
    {
        // the digits of NorleZo receipt ids (NorleZoReceiptId)
        private const string BASE62_DIGITS = "0123456789ABCDEFGHIJKLMNOPQRSTUVWXYZabcdefghijklmnopqrstuvwxyz";

        public static string IsNull(this string value, string replacement) => value ?? replacement;

        /// <summary>
        /// The value, or the replacement where the value is null or empty.
        /// </summary>
        public static string IsNullOrEmpty(this string value, string replacement) => string.IsNullOrEmpty(value) ? replacement : value;

        public static MemoryStream GetMemoryStreamFromBase64(this string base64) => new MemoryStream(Convert.FromBase64String(base64));

        public static string ToBase64UrlString(this byte[] bytes) => Base64UrlEncode.ToBase64UrlString(bytes);

        public static byte[] FromBase64UrlString(this string base64urlEncoded) => Base64UrlEncode.FromBase64UrlString(base64urlEncoded);

        /// <summary>
        /// The text before the first occurrence of until (all of it if until does not occur).
        /// </summary>
        public static string LeftUntil(this string value, string until)
        {
            var index = value.IndexOf(until, StringComparison.Ordinal);
            return index < 0 ? value : value.Substring(0, index);
        }

        /// <summary>
        /// The text after the last occurrence of until (all of it if until does not occur).
        /// </summary>
        public static string RightUntil(this string value, string until)
        {
            var index = value.LastIndexOf(until, StringComparison.Ordinal);
            return index < 0 ? value : value.Substring(index + until.Length);
        }

        public static string Right(this string value, int length) => value.Length <= length ? value : value.Substring(value.Length - length);

        /// <summary>
        /// Substring that stops at the end of the text instead of throwing.
        /// </summary>
        public static string SubstringChecked(this string value, int startIndex, int length)
        {
            if (value == null || startIndex >= value.Length)
                return string.Empty;
            return value.Substring(startIndex, Math.Min(length, value.Length - startIndex));
        }

        /// <summary>
        /// As SubstringChecked, but null stays null.
        /// </summary>
        public static string CheckedSubStringNullReturn(this string value, int startIndex, int length)
        {
            return value == null ? null : value.SubstringChecked(startIndex, length);
        }

        /// <summary>
        /// "key1:value1/key2:value2" split by pairSeparator and keyValueSeparator.
        /// </summary>
        public static Dictionary<string, string> GetDictionary(this string value, char pairSeparator, char keyValueSeparator)
        {
            return value.Split(new[] { pairSeparator }, StringSplitOptions.RemoveEmptyEntries)
                        .Select(pair => pair.Split(new[] { keyValueSeparator }, 2))
                        .ToDictionary(pair => pair[0], pair => pair.Length > 1 ? pair[1] : string.Empty);
        }

        public static T FromBase62<T>(this string value)
        {
            ulong result = 0;
            foreach (var digit in value)
            {
                var digitValue = BASE62_DIGITS.IndexOf(digit);
                if (digitValue < 0)
                    throw new FormatException($"'{digit}' is no base62 digit.");
                result = checked(result * 62 + (ulong)digitValue);
            }
            return (T)Convert.ChangeType(result, typeof(T));
        }
    }
}
