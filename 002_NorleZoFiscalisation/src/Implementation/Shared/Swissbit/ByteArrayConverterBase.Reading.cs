using System;
using System.Linq;

namespace NorleZo.Fiscalisation.Implementation.Shared.Swissbit
{
    public abstract partial class ByteArrayConverterBase
    {
        protected byte[] ByteArray;

        public ByteArrayConverterBase(byte[] byteArray)
        {
            ByteArray = byteArray ?? throw new ArgumentNullException(nameof(byteArray));
        }

        /// <summary>
        /// Offsets are checked against a fixed 512-byte block rather than the array length, so
        /// shorter arrays can yield fewer than 8 bytes and make ToUInt64 throw.
        /// </summary>
        protected ulong GetLongFromByteArray(int offset, bool isLittleEndian = true)
        {
            if (offset > 512 || offset + 8 > 512)
                throw new ArgumentOutOfRangeException(nameof(offset), "Offset or Offset + 8 must not exceed 512.");

            // Extract the relevant bytes for the long value
            byte[] valueArray = ByteArray.Skip(offset).Take(8).ToArray();

            // Check if endianness (Little vs Big) of local machine is different that the one required. If so change endianness 
            if (BitConverter.IsLittleEndian != isLittleEndian)
            {
                valueArray = valueArray.Reverse().ToArray();
            }

            // Convert to ulong
            return BitConverter.ToUInt64(valueArray, 0);
        }
        
        protected uint GetIntFromByteArray(int offset, bool isLittleEndian = true)
        {
            // Offset 508 is the highest accepted value, because 508 + 4 = 512.
            if (offset > 512 || offset + 4 > 512)
                throw new ArgumentOutOfRangeException(nameof(offset), "Offset or Offset + 4 must not exceed 512.");

            // Extract the relevant bytes for the int value
            byte[] valueArray = ByteArray.Skip(offset).Take(4).ToArray();

            // Check if endianness (Little vs Big) of local machine is different that the one required. If so change endianness 
            if (BitConverter.IsLittleEndian != isLittleEndian)
            {
                valueArray = valueArray.Reverse().ToArray();
            }

            // Convert to uint
            return BitConverter.ToUInt32(valueArray, 0);
        }
        
        protected ushort GetShortFromByteArray(int offset, bool isLittleEndian = true)
        {
            // Offset 510 is the highest accepted value, because 510 + 2 = 512.
            if (offset > 512 || offset + 2 > 512)
                throw new ArgumentOutOfRangeException(nameof(offset), "Offset or Offset + 2 must not exceed 512.");

            // Extract the relevant bytes for the short value
            byte[] valueArray = ByteArray.Skip(offset).Take(2).ToArray();

            // Check if endianness (Little vs Big) of local machine is different that the one required. If so change endianness 
            if (BitConverter.IsLittleEndian != isLittleEndian)
            {
                valueArray = valueArray.Reverse().ToArray();
            }

            // Convert to ushort
            return BitConverter.ToUInt16(valueArray, 0);
        }

        protected byte[] GetBytesUntilZero(byte[] byteArray)
        {
            if (byteArray == null)
            {
                throw new ArgumentNullException(nameof(byteArray));
            }

            // An empty array is returned as the same instance rather than a copy.
            if (byteArray.Length == 0)
            {
                return byteArray;
            }

            var terminatorIndex = Array.IndexOf(byteArray, (byte)0);
            if (terminatorIndex < 0)
            {
                terminatorIndex = byteArray.Length;
            }

            return byteArray.Take(terminatorIndex).ToArray();
        }

        protected string DecodeAscii(int offset, int size)
        {
            // An offset equal to the length is allowed and gives an empty string; Take clips the
            // size to the bytes that remain.
            if (offset < 0 || offset > ByteArray.Length)
            {
                throw new ArgumentOutOfRangeException(nameof(offset));
            }

            var buffer = ByteArray.Skip(offset).Take(size).ToArray();
            return DecodeAscii(buffer);
        }
    }
}
