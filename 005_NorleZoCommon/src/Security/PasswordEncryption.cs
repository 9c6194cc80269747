using System.Security.Cryptography;
using System.Text;

namespace NorleZo.Common.Security
{
    /// <summary>
    /// Encrypts secrets (passwords, keys) for storage in configuration files: AES-256-CBC with a key
    /// derived from a secret and an optional salt (PBKDF2-SHA256). An encrypted string carries a prefix
    /// so that it can be told apart from a plain one.
    /// </summary>
    public static class PasswordEncryption
    {
        private const string ENCRYPTED_PREFIX = "ENC:";
        private const int KEY_DERIVATION_ITERATIONS = 10000;

        public static bool IsEncryptedPasswordString(string text)
        {
            if (string.IsNullOrEmpty(text) || !text.StartsWith(ENCRYPTED_PREFIX, StringComparison.Ordinal))
                return false;

            var buffer = new byte[text.Length];
            // IV (16 bytes) and at least one cipher block
            return Convert.TryFromBase64String(text.Substring(ENCRYPTED_PREFIX.Length), buffer, out var length)
                   && length >= 32 && length % 16 == 0;
        }

        public static string EncryptString(string text, string secret, string salt = "")
        {
            using var aes = _CreateAes(secret, salt);
            aes.GenerateIV();
            var cipher = aes.EncryptCbc(Encoding.UTF8.GetBytes(text ?? ""), aes.IV);
            return ENCRYPTED_PREFIX + Convert.ToBase64String(aes.IV.Concat(cipher).ToArray());
        }

        public static string DecryptPasswordString(string encryptedText, string secret, string salt = "")
        {
            if (!IsEncryptedPasswordString(encryptedText))
                throw new ArgumentException("The text is not an encrypted password string.", nameof(encryptedText));

            var data = Convert.FromBase64String(encryptedText.Substring(ENCRYPTED_PREFIX.Length));
            using var aes = _CreateAes(secret, salt);
            return Encoding.UTF8.GetString(aes.DecryptCbc(data.AsSpan(16), data.AsSpan(0, 16)));
        }

        private static Aes _CreateAes(string secret, string salt)
        {
            if (string.IsNullOrEmpty(secret))
                throw new ArgumentNullException(nameof(secret));

            var aes = Aes.Create();
            aes.Key = Rfc2898DeriveBytes.Pbkdf2(Encoding.UTF8.GetBytes(secret), Encoding.UTF8.GetBytes(ENCRYPTED_PREFIX + salt),
                                                KEY_DERIVATION_ITERATIONS, HashAlgorithmName.SHA256, 32);
            return aes;
        }
    }
}
