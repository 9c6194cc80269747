/*
 * Canonicalizes JSON text. The constructor parses the input with JsonDocument and writes the
 * canonical form into a buffer by recursing through Serialize, so the result is complete once the
 * object exists, and GetEncodedString and GetEncodedUTF8 only read that buffer. Objects, arrays
 * and literals are written directly, strings pass through SerializeString, and numbers pass
 * through NumberToString. An instance handles only one input, because the buffer is never cleared.
 * Invalid JSON makes the constructor throw.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Text.Json;

namespace NorleZo.Fiscalisation.Signing.Jcs
{
    /// <summary>
    /// JSON Canonicalization Scheme (RFC 8785): object members sorted by their UTF-16 code units,
    /// no whitespace, strings with the minimal escapes, numbers in ECMAScript form.
    /// </summary>
    public class JsonCanonicalizer
    {
        private readonly StringBuilder _buffer = new StringBuilder();

        public JsonCanonicalizer(string jsonData)
        {
            // The document is disposed once the recursion ends, because the elements are read only
            // during Serialize.
            using (JsonDocument document = JsonDocument.Parse(jsonData))
            {
                Serialize(document.RootElement);
            }
        }

        public JsonCanonicalizer(byte[] jsonData) : this(Encoding.UTF8.GetString(jsonData))
        {
        }

        public string GetEncodedString() => _buffer.ToString();

        public byte[] GetEncodedUTF8() => Encoding.UTF8.GetBytes(GetEncodedString());

        private void Serialize(JsonElement element)
        {
            switch (element.ValueKind)
            {
                case JsonValueKind.Object:
                    _buffer.Append('{');
                    bool nextProperty = false;
                    // Ordinal comparison orders names by UTF-16 code unit, so "B" (0x42) sorts
                    // before "a" (0x61). Duplicate names are kept, in source order, because
                    // OrderBy is stable.
                    foreach (JsonProperty property in element.EnumerateObject().OrderBy(p => p.Name, StringComparer.Ordinal))
                    {
                        if (nextProperty) _buffer.Append(',');
                        nextProperty = true;
                        SerializeString(property.Name);
                        _buffer.Append(':');
                        Serialize(property.Value);
                    }
                    _buffer.Append('}');
                    break;
                case JsonValueKind.Array:
                    _buffer.Append('[');
                    bool nextElement = false;
                    foreach (JsonElement item in element.EnumerateArray())
                    {
                        if (nextElement) _buffer.Append(',');
                        nextElement = true;
                        Serialize(item);
                    }
                    _buffer.Append(']');
                    break;
                case JsonValueKind.String:
                    SerializeString(element.GetString());
                    break;
                case JsonValueKind.Number:
                    // Every number passes through a double, so an integer above 2^53 is rounded:
                    // for example, 9007199254740993 is written as 9007199254740992.
                    _buffer.Append(NumberToString(element.GetDouble()));
                    break;
                case JsonValueKind.True:
                    _buffer.Append("true");
                    break;
                case JsonValueKind.False:
                    _buffer.Append("false");
                    break;
                // This default case writes the Null kind.
                default:
                    _buffer.Append("null");
                    break;
            }
        }

        private void SerializeString(string value)
        {
            _buffer.Append('"');
            foreach (char c in value)
            {
                switch (c)
                {
                    case '"': _buffer.Append("\\\""); break;
                    case '\\': _buffer.Append("\\\\"); break;
                    case '\b': _buffer.Append("\\b"); break;
                    case '\f': _buffer.Append("\\f"); break;
                    case '\n': _buffer.Append("\\n"); break;
                    case '\r': _buffer.Append("\\r"); break;
                    case '\t': _buffer.Append("\\t"); break;
                    default:
                        if (c < 0x20) _buffer.Append("\\u").Append(((int)c).ToString("x4"));
                        else _buffer.Append(c);
                        break;
                }
            }
            _buffer.Append('"');
        }

        /// <summary>ECMAScript Number.prototype.toString of a double (shortest round-trip digits).</summary>
        private static string NumberToString(double value)
        {
            if (double.IsNaN(value) || double.IsInfinity(value)) throw new ArgumentException("NaN and Infinity are not JSON numbers");
            // Negative zero also compares equal to 0 here, so it is written as "0" with no sign.
            if (value == 0) return "0";

            // The "R" format gives the shortest round-trip digits, possibly with an exponent, such
            // as "1E+21" or "1.5E-07". The code below takes that text apart into the sign, the
            // digits and the decimal position n.
            string roundTrip = value.ToString("R", CultureInfo.InvariantCulture);
            string sign = roundTrip.StartsWith("-") ? "-" : "";
            roundTrip = roundTrip.TrimStart('-');
            string[] parts = roundTrip.Split('E');
            int exponent = parts.Length > 1 ? int.Parse(parts[1], CultureInfo.InvariantCulture) : 0;
            int dot = parts[0].IndexOf('.');
            string digits = parts[0].Replace(".", "");
            // value = 0.digits * 10^n
            int n = (dot < 0 ? parts[0].Length : dot) + exponent;
            // Leading zeros shift the decimal point. For "0.001", the digits are "0001" and n = 1.
            // Removing 3 zeros leaves the digit "1" with n = -2.
            int leadingZeros = digits.Length - digits.TrimStart('0').Length;
            digits = digits.Substring(leadingZeros).TrimEnd('0');
            n -= leadingZeros;
            int k = digits.Length;

            // This case is a plain integer: 100 gives the digit "1" with n = 3, which becomes "1"
            // + "00".
            if (k <= n && n <= 21) return sign + digits + new string('0', n - k);
            if (0 < n && n <= 21) return sign + digits.Substring(0, n) + "." + digits.Substring(n);
            // A small fraction with -6 < n <= 0 is written with leading zeros: n = -2 and "1" give
            // "0.001".
            if (-6 < n && n <= 0) return sign + "0." + new string('0', -n) + digits;
            // Anything else uses an exponent. For 1e21, n = 22 > 21, so e = 21 and the result is
            // "1e+21". For 1.5E-07, n = -6, so e = -7 and the result is "1.5e-7".
            int e = n - 1;
            return sign + digits.Substring(0, 1) + (k > 1 ? "." + digits.Substring(1) : "") + "e" + (e >= 0 ? "+" : "-") + Math.Abs(e);
        }
    }
}
