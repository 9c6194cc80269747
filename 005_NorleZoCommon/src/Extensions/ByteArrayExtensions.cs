using System;
using System.Security.Cryptography;

namespace NorleZo.Common.Extensions
{
    /// <summary>
    /// A helper class for extending byte arrays.
    /// </summary>
    public static class ByteArrayExtensions
    {
        /// <summary>
        /// Converts a byte array to a Base64 string representation of the MD5 hash.
        /// </summary>
        /// <param name="bytes">the byte array.</param>
        /// <returns>a Base64 string representation of the MD5 hash.</returns>
        public static string GetMd5Hash(this byte[] bytes)
        {
            // A fresh MD5 instance is created per call and disposed; the hash is 16 bytes, which
            // gives a 24-character Base64 string.
            using (MD5 md5 = MD5.Create())
            {
                byte[] hash = md5.ComputeHash(bytes);
                return Convert.ToBase64String(hash);
            }
        }
    }
}
