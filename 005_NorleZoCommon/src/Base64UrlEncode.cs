using System;

namespace NorleZo.Common
{
    /// <summary>
    /// Base64url per RFC 4648: '-' and '_' replace '+' and '/', and padding is dropped.
    /// </summary>
    public class Base64UrlEncode
    {

        public static string ToBase64UrlString(byte[] bytes)
        {
            // Null input gives an empty string, while decoding an empty string gives null, so the
            // two do not round-trip for null.
            if (bytes == null) return "";

            var result = Convert.ToBase64String(bytes);
            // Padding only appears at the end, so taking the part before the first '=' removes all
            // of it.
            result = result.Split('=')[0]; // Remove any trailing '='s
            result = result.Replace('+', '-'); // 62nd char of encoding
            result = result.Replace('/', '_'); // 63rd char of encoding

            return result;
        }

        public static byte[] FromBase64UrlString(string base64urlEncoded)
        {
            if (string.IsNullOrEmpty(base64urlEncoded)) return null;

            // Replace base64Url encoding with  Base64 encoding.
            string incoming = base64urlEncoded.Replace('-', '+').Replace('_', '/');

            // Pad with trailing '='s to get the right length.
            switch (incoming.Length % 4)
            {
                case 0: // No pad chars in this case
                    break;
                case 2: // Two pad chars
                    incoming += "==";
                    break;
                case 3: // One pad char
                    incoming += "=";
                    break;
                default:
                    throw new ArgumentOutOfRangeException("base64urlEncoded", "Illegal base64url string.");
            }

            // Decode.
            return Convert.FromBase64String(incoming);
        }
    }
}
