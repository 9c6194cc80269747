/*
 * Hex string helpers: one turns hex into a decimal string through BouncyCastle BigInteger, the
 * other turns it into bytes.
 */
using System;
using System.Globalization;
using System.Text.RegularExpressions;
using BigInteger = Org.BouncyCastle.Math.BigInteger;

namespace NorleZo.Common
{
    public static class Conversion
    {
        public static string DecimalFromHex(string hexString)
        {
            // Parses base 16 with no size limit, so "ff" gives "255".
            return new BigInteger(hexString, 16).ToString();
        }

        [Obsolete("Obsolete with .net 5")]
        public static byte[] ByteFromHex(string hexString)
        {
            // Null or empty input returns null, while odd length or non-hex characters throw
            // before any parsing. Each character pair then becomes one byte, so "0aFF" gives 0x0A,
            // 0xFF.
            if (string.IsNullOrEmpty(hexString)) return null;
            if (hexString.Length % 2 != 0) throw new ArgumentException("Input string has invalid length.");

            if (!Regex.IsMatch(hexString, "^[a-fA-F0-9]+$")) throw new FormatException("Input string has invalid format.");


            byte[] output = new byte[hexString.Length / 2];
            int outputIndex = 0;

            for (int i = 0; i < hexString.Length; i += 2)
            {
                output[outputIndex] = (byte)int.Parse(hexString.Substring(i, 2), NumberStyles.HexNumber);
                outputIndex++;
            }

            return output;
        }
    }
}
