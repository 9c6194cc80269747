/*
 * Encrypts and decrypts a revenue amount with AES in CTR mode, keyed per receipt. The amount
 * becomes 8 big-endian bytes padded to 16. The IV is derived from the register id and the receipt
 * number, and only the first 8 ciphertext bytes are kept. Decryption rebuilds the same IV from the
 * same two strings and reverses these steps. Keys come from GenerateKey or from a Base64 string.
 */
using System;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using Org.BouncyCastle.Crypto;
using Org.BouncyCastle.Crypto.IO;
using Org.BouncyCastle.Crypto.Parameters;
using Org.BouncyCastle.Security;

namespace NorleZo.Fiscalisation.Implementation.Austria.Dep
{
    public class RevenueEncryption
    {        
        /// <summary>
        /// Returns 32 random bytes from the framework's AES key generator, which matches the
        /// 256-bit key size set here.
        /// </summary>
        public static byte[] GenerateKey()
        {
            var aesAlg = new AesManaged();
            aesAlg.KeySize = 256;
            aesAlg.GenerateKey();

            return aesAlg.Key;
        }

        public static string GenerateBase64Key()
        {
            return Convert.ToBase64String(GenerateKey());
        }

        public static byte[] FromBase64Key(string base64Key)
        {
            return Convert.FromBase64String(base64Key);
        }


        /// <summary>
        /// Overload resolution sends this long-typed call here and sends the byte-array call to the
        /// private Encrypt below. Decrypt needs the same cashRegisterId, receiptNumber and key to
        /// recover the value.
        /// </summary>
        public static byte[] Encrypt(long revenue, string cashRegisterId, string receiptNumber, byte[] aesKey)
        {
            var revenueBytes = _EncodeRevenue(revenue);
            var IV = _GenerateIV(cashRegisterId, receiptNumber);

            return Encrypt(revenueBytes, IV, aesKey);
        }

        public static string EncryptBase64(long revenue, string cashRegisterId, string receiptNumber, byte[] aesKey)
        {
            var encryptedData = Encrypt(revenue, cashRegisterId, receiptNumber, aesKey);
            var encryptedBase64 = Convert.ToBase64String(encryptedData);

            return encryptedBase64;
        }

        public static long Decrypt(byte[] data, string cashRegisterId, string receiptNumber, byte[] aesKey)
        {
            // The result stays -1 when _Decrypt returns null.
            var revenue = -1L;

            var IV = _GenerateIV(cashRegisterId, receiptNumber);
            var revenueBytes = _Decrypt(data, IV, aesKey);
            if (revenueBytes != null)
            {
                revenue = _DecodeRevenue(revenueBytes);
            }

            return revenue;
        }

        public static long DecryptBase64(string data, string cashRegisterId, string receiptNumber, byte[] aesKey)
        {
            var dataEncrypted = Convert.FromBase64String(data);

            return Decrypt(dataEncrypted, cashRegisterId, receiptNumber, aesKey);
        }

        static byte[] Encrypt(byte[] data, byte[] IV, byte[] aesKey)
        {
            byte[] encryptedData = null;

            // CTR acts as a stream cipher, so it needs no padding, and each ciphertext byte
            // depends only on the plaintext byte at the same position.
            var cipher = CipherUtilities.GetCipher("AES/CTR/NoPadding");

            var key = new KeyParameter(aesKey);
            var parms = new ParametersWithIV(key, IV);

            cipher.Init(true, parms);
            using (var ms = new MemoryStream())
            {
                using (var cs = new CipherStream(ms, null, cipher))
                {
                    cs.Write(data, 0, data.Length);
                    encryptedData = ms.ToArray();
                }
            }

            // Because of that, the first 8 ciphertext bytes cover exactly the 8 big-endian revenue
            // bytes, and the bytes encrypted from the zero padding are dropped.
            return encryptedData.Take(8).ToArray();
        }

        static byte[] _Decrypt(byte[] data, byte[] iv, byte[] aesKey)
        {
            byte[] decryptedData = null;

            var cipher = CipherUtilities.GetCipher("AES/CTR/NoPadding");

            var key = new KeyParameter(aesKey);
            var parms = new ParametersWithIV(key, iv);

            cipher.Init(false, parms);
            using (var ms = new MemoryStream(data, false))
            {
                using (var cs = new CipherStream(ms, cipher, null))
                {
                    var reader = new BinaryReader(cs);

                    // The result has at most data.Length bytes, so an 8-byte input decrypts back
                    // to the 8 big-endian revenue bytes.
                    decryptedData = new byte[data.Length];
                    Array.Clear(decryptedData, 0, decryptedData.Length);

                    decryptedData = reader.ReadBytes(decryptedData.Length);
                }
            }

            return decryptedData;
        }

        static byte[] _GenerateIV(string cashRegisterId, string receiptNumber)
        {            
            // Example: register "A" and receipt "7" hash the UTF-8 bytes of "A7", and the first 16
            // of the 32 SHA-256 bytes form the block-sized IV.
            var toBeHashed = Encoding.UTF8.GetBytes(cashRegisterId + receiptNumber);

            using SHA256 hasher = SHA256.Create();

            var hash = hasher.ComputeHash(toBeHashed);
            var ivList = hash.Take(16).ToList();

            return ivList.ToArray();
        }

        static long _DecodeRevenue(byte[] revenueBytes)
        {
            // Reversing turns the big-endian bytes back into the order BitConverter reads on a
            // little-endian machine.
            Array.Reverse(revenueBytes, 0, revenueBytes.Length);

            // Shorter input is padded with zero high-order bytes, so ToInt64 gets the 8 bytes it
            // needs.
            if(revenueBytes.Length < 8)
            {
                var revenueBytesList = revenueBytes.ToList();
                for (int i = revenueBytesList.Count; i < 8; i++)
                {
                    revenueBytesList.Add(0);
                }

                revenueBytes = revenueBytesList.ToArray();
            }                       

            return BitConverter.ToInt64(revenueBytes);
        }

        static byte[] _EncodeRevenue(long revenue)
        {
            // Example on a little-endian machine: 1000 gives E8 03 00 00 00 00 00 00, which is
            // reversed to 00 00 00 00 00 00 03 E8.
            byte[] revenueBytes = BitConverter.GetBytes(revenue);
            Array.Reverse(revenueBytes, 0, revenueBytes.Length);

            // Resize appends 8 zero bytes, which gives one full 16-byte AES block.
            Array.Resize(ref revenueBytes, 16);

            return revenueBytes;
        }
    }
}
