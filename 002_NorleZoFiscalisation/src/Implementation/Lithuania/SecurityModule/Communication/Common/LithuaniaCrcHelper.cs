/*
 * Computes checksums over the first length bytes of a buffer. A CRC-16 is computed MSB-first with
 * polynomial 0x8005, initial value 0xFFFF and no final XOR. A CRC-32 is computed LSB-first with
 * reflected polynomial 0xEDB88320, a seeded initial register and a final complement. Both return
 * uint, and the CRC-16 result fits in the low 16 bits.
 */
using System.Runtime.CompilerServices;

namespace NorleZo.Fiscalisation.Implementation.Lithuania.SecurityModule.Communication.Common;

public static class LithuaniaCrcHelper
    {
        /// <summary>
        /// CRC-16 (IBM / ANSI)
        /// </summary>
        public static uint CalculateCrc16ForBuffer(byte[] buffer, uint length)
        {
            ushort crc = 0xFFFF;
            byte i;
            
            // This read happens before the loop, so buffer needs at least one element even when
            // length is 0.
            byte currentByte = buffer[0];
            
            for (uint index = 0; index < length; index++)
            {
                currentByte = buffer[index];
                
                // Each byte enters the top of the 16-bit register. The shifts are promoted to int,
                // and the ushort cast drops bits above 16.
                crc ^= (ushort)(currentByte << 8);
                
                for (i = 0; i < 8; i++)
                {
                    if ((crc & 0x8000) != 0)
                    {
                        crc = (ushort)((crc << 1) ^ 0x8005);
                    }
                    else
                    {
                        crc <<= 1;
                    }
                }
            }
            return crc;
        }

        /// <summary>
        /// CRC-32
        /// </summary>
        public static uint CalculateCrc32ForBuffer(byte[] buffer, uint length)
        {
            // The register starts at ~0x5A5A5A5A, which is 0xA5A5A5A5, not the usual all-ones
            // value, so results differ from a standard CRC-32.
            uint crc = 0x5A5A5A5A;
            crc = ~crc;
            
            for (uint index = 0; index <length ; index++)
            {
                crc ^= buffer[index];
                
                for (var c = 0; c < 8; c++)
                {
                    if ((crc & 1) != 0) 
                    { 
                        crc = (crc >> 1)^0xEDB88320;
                    }
                    else
                    {
                        crc >>= 1; 
                    }
                }
            }
            
            // The final complement is applied, so an empty input (length 0) returns 0x5A5A5A5A.
            return ~crc;
        }
    }
