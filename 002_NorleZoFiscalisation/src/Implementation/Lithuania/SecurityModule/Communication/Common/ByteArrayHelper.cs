/*
 * Extension methods that read and write fixed-size integers, raw bytes, ASCII strings and dates at
 * a running offset into a byte array, advancing the offset by each field's size. The writers take
 * a calculateSizeOnly flag. A caller can run the same sequence of calls once to measure the total
 * size without touching the buffer, then again to fill it, and both passes end at the same offset.
 * Integers default to little-endian. Dates travel as a four-byte count of seconds since
 * 1970-01-01.
 */
using System;
using System.Buffers.Binary;
using System.Runtime.CompilerServices;

namespace NorleZo.Fiscalisation.Implementation.Lithuania.SecurityModule.Communication.Common;

internal static class ByteArrayHelper
{
    /// <summary>
    /// Copies 8 bytes starting at offset into a temporary array and decodes them. Buffer.BlockCopy
    /// throws ArgumentException if fewer than 8 bytes remain.
    /// </summary>
    public static ulong ToUlong(this byte[] bytes, ref uint offset, bool littleEndian = true)
    {
        const int typeSize = sizeof(ulong);
            
        byte[] int64Bytes = new byte[typeSize];
        Buffer.BlockCopy(bytes, (int)offset, int64Bytes, 0, typeSize);

        ulong result = littleEndian
            ? BinaryPrimitives.ReadUInt64LittleEndian(int64Bytes)
            : BinaryPrimitives.ReadUInt64BigEndian(int64Bytes);
            
        offset += typeSize;

        return result;
    }
        
    /// <summary>
    /// Writes value as 8 bytes at offset, or only advances offset when calculateSizeOnly is set.
    /// Returns the size so callers can add up lengths. For example, little-endian 1 becomes 01 00
    /// 00 00 00 00 00 00.
    /// </summary>
    public static uint ToBytes(this ulong value, bool calculateSizeOnly, byte[] bytes, ref uint offset, bool littleEndian = true)
    {
        const uint typeSize = sizeof(ulong);
            
        if (!calculateSizeOnly)
        {
            var arrayBytes = new byte[typeSize];
                
            if (littleEndian)
            {
                BinaryPrimitives.WriteUInt64LittleEndian(arrayBytes, value);
            }
            else
            {
                BinaryPrimitives.WriteUInt64BigEndian(arrayBytes, value);
            }
                
            Array.Copy(arrayBytes, 0, bytes, offset, typeSize);
        }

        // Offset advances in both modes, which keeps the sizing pass and the writing pass in step.
        offset += typeSize;
            
        return typeSize;
    }

    /// <summary>
    /// Same pattern as ToUlong with 4 bytes. For example, little-endian bytes 01 02 00 00 decode to
    /// 513.
    /// </summary>
    public static uint ToUint(this byte[] bytes, ref uint offset, bool useLittleEndian = true)
    {
        const int typeSize = sizeof(uint);
            
        byte[] uint32Bytes = new byte[typeSize];
        Buffer.BlockCopy(bytes, (int)offset, uint32Bytes, 0, typeSize);

        uint result = useLittleEndian
            ? BinaryPrimitives.ReadUInt32LittleEndian(uint32Bytes)
            : BinaryPrimitives.ReadUInt32BigEndian(uint32Bytes);
            
        offset += typeSize;

        return result;
    }
        
    public static uint ToBytes(this uint value, bool calculateSizeOnly, byte[] bytes, ref uint offset, bool littleEndian = true)
    {
        const uint typeSize = sizeof(uint);
            
        if (!calculateSizeOnly)
        {
            var arrayBytes = new byte[typeSize];
                
            if (littleEndian)
            {
                BinaryPrimitives.WriteUInt32LittleEndian(arrayBytes, value);
            }
            else
            {
                BinaryPrimitives.WriteUInt32BigEndian(arrayBytes, value);
            }
                
            Array.Copy(arrayBytes, 0, bytes, offset, typeSize);
        }

        offset += typeSize;
            
        return typeSize;
    }

    /// <summary>
    /// Two-byte read, used by the answer classes for length prefixes. For example, bytes 03 00
    /// decode to 3.
    /// </summary>
    public static ushort ToUshort(this byte[] bytes, ref uint offset, bool useLittleEndian = true)
    {
        const int typeSize = sizeof(ushort);
            
        byte[] uint16Bytes = new byte[typeSize];
        Buffer.BlockCopy(bytes, (int)offset, uint16Bytes, 0, typeSize);

        ushort result = useLittleEndian
            ? BinaryPrimitives.ReadUInt16LittleEndian(uint16Bytes)
            : BinaryPrimitives.ReadUInt16BigEndian(uint16Bytes);
            
        offset += typeSize;

        return result;
    }
        
    /// <summary>
    /// For example, 0x1234 written little-endian becomes 34 12 at offset and offset+1.
    /// </summary>
    public static uint ToBytes(this ushort value, bool calculateSizeOnly, byte[] bytes, ref uint offset, bool littleEndian = true)
    {
        const uint typeSize = sizeof(ushort);
            
        if (!calculateSizeOnly)
        {
            var arrayBytes = new byte[typeSize];
                
            if (littleEndian)
            {
                BinaryPrimitives.WriteUInt16LittleEndian(arrayBytes, value);
            }
            else
            {
                BinaryPrimitives.WriteUInt16BigEndian(arrayBytes, value);
            }

            Array.Copy(arrayBytes, 0, bytes, offset, typeSize);
        }

        offset += typeSize;
            
        return typeSize;
    }

    /// <summary>
    /// No bounds check beyond the array's own, so an offset at or past the end throws
    /// IndexOutOfRangeException.
    /// </summary>
    public static byte ToByte(this byte[] bytes, ref uint offset)
    {
        byte result = bytes[offset];
            
        offset++;
            
        return result;
    }
        
    public static uint ToBytes(this byte value, bool calculateSizeOnly, byte[] bytes, ref uint offset)
    {
        const uint typeSize = sizeof(byte);
            
        if (!calculateSizeOnly)
        {
            bytes[offset] = value;
        }
            
        offset++;

        return typeSize;
    }
        
    /// <summary>
    /// The direction here is the reverse of the writing overload below: it copies length bytes out
    /// of value starting at offset into bytes starting at index 0. The destination must already
    /// hold at least length bytes.
    /// </summary>
    public static uint ToBytes(this byte[] value, ref uint offset, uint length, byte[] bytes)
    {
        Array.Copy(value, offset, bytes, 0, length);
            
        offset += length;

        return length;
    }
        
    /// <summary>
    /// Copies length bytes from the start of value to bytes at offset, or only advances offset when
    /// sizing.
    /// </summary>
    public static uint ToBytes(this byte[] value, bool calculateSizeOnly, uint length, byte[] bytes, ref uint offset)
    {
        if (!calculateSizeOnly)
        {
            Array.Copy(value, 0, bytes, offset, length);
        }
            
        offset += length;
            
        return length;
    }

    public static string ToString(this byte[] bytes, uint length, ref uint offset)
    {
        string result = System.Text.Encoding.ASCII.GetString(bytes, (int)offset, (int)length);
            
        // ASCII decoding yields one char per byte, so the string length equals length and offset
        // moves exactly past the field.
        offset += (uint)result.Length;

        return result;
    }
        
    public static uint ToBytes(this string value, bool calculateSizeOnly, byte[] bytes, ref uint offset)
    {
        // The length comes from the char count. ASCII encoding produces one byte per char, so this
        // matches the bytes written.
        uint length = (uint)value.Length;
            
        if (!calculateSizeOnly)
        {
            byte[] charBytes = System.Text.Encoding.ASCII.GetBytes(value);
            Array.Copy(charBytes, 0, bytes, offset, length);
        }

        offset += length;

        return length;
    }

    /// <summary>
    /// Reads a four-byte uint of seconds and turns it into a DateTime through StickToDateTime.
    /// </summary>
    public static DateTime ToDateTime(this byte[] bytes, ref uint offset)
    {
        return bytes.ToUint(ref offset).StickToDateTime();
    }
        
    /// <summary>
    /// For example, 86400 seconds gives 1970-01-02 00:00:00.
    /// </summary>
    public static DateTime StickToDateTime(this uint secondsSinceEpoch)
    {
        return GetUnixDateTimeStartDate().AddSeconds(secondsSinceEpoch);
    }
        
    internal static DateTime GetUnixDateTimeStartDate()
    {
        // The result is tagged DateTimeKind.Local, so callers see epoch-based times as local times
        // without any offset conversion.
        return new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Local);
    }

    /// <summary>
    /// Applies two implied decimal places. For example, 12345 becomes 123.45.
    /// </summary>
    public static decimal StickToDecimal(this ulong value)
    {
        return (decimal)value / 100;
    }
        
    /// <summary>
    /// Writes the date as a four-byte uint of whole seconds since 1970-01-01. In sizing mode it
    /// only advances offset by 4.
    /// </summary>
    public static uint ToBytes(this DateTime dateTime, bool calculateSizeOnly, byte[] bytes, ref uint offset, bool littleEndian = true)
    {
        uint length;
            
        if (!calculateSizeOnly)
        {
            var date = new DateTime(1970, 1, 1);
            // DateTime subtraction ignores Kind, so the seconds are counted from the wall-clock
            // values. The fraction is truncated by the cast, so 90.7 seconds becomes 90.
            uint secondsSinceEpoch = (uint)(dateTime - date).TotalSeconds;

            length = secondsSinceEpoch.ToBytes(false, bytes, ref offset, littleEndian);
        }
        else
        {
            const uint typeSize = sizeof(uint);
                
            length = typeSize;

            offset += typeSize;
        }

        return length;
    }

}
