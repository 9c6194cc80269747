using System;
using System.Linq;
using System.Text;

namespace NorleZo.Fiscalisation.Implementation.Shared.Swissbit
{
    /// <summary>
    /// Add static methods to convert a numerical Value into a byte array
    /// </summary>
    public partial class ByteArrayConverterBase
    {
        /// <summary>
        /// Returns the 8 bytes of the value in the requested order; little-endian is the default
        /// only in this overload.
        /// </summary>
        public static byte[] GetByteArrayFromNumber(ulong value, bool isLittleEndian = true)
        {
            byte[] valueArray = BitConverter.GetBytes(value);

            // Check if endianness (Little vs Big) of local machine is different that the one required. If so change endianness 
            if (BitConverter.IsLittleEndian != isLittleEndian)
            {
                // Reversing converts between host and requested byte order, for example 0x0102 in
                // big-endian gives 01 02.
                valueArray = valueArray.Reverse().ToArray();
            }

            return valueArray;
        }

        public static byte[] GetByteArrayFromNumber(uint value, bool isLittleEndian)
        {
            byte[] valueArray = BitConverter.GetBytes(value);

            // Check if endianness (Little vs Big) of local machine is different that the one required. If so change endianness 
            if (BitConverter.IsLittleEndian != isLittleEndian)
            {
                valueArray = valueArray.Reverse().ToArray();
            }

            return valueArray;
        }

        public static byte[] GetByteArrayFromNumber(ushort value, bool isLittleEndian)
        {
            byte[] valueArray = BitConverter.GetBytes(value);

            // Check if endianness (Little vs Big) of local machine is different that the one required. If so change endianness 
            if (BitConverter.IsLittleEndian != isLittleEndian)
            {
                valueArray = valueArray.Reverse().ToArray();
            }

            return valueArray;
        }

        /// <summary>
        /// Decoding stops at the first zero byte, or at the end when there is none, so trailing
        /// padding is dropped.
        /// </summary>
        public static string DecodeAscii(byte[] buffer)
        {
            if (buffer == null)
            {
                throw new ArgumentNullException(nameof(buffer));
            }

            var terminatorIndex = Array.IndexOf(buffer, (byte)0);
            if (terminatorIndex < 0)
            {
                terminatorIndex = buffer.Length;
            }

            return Encoding.ASCII.GetString(buffer, 0, terminatorIndex);
        }
    }
}
