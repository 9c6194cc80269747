/*
 * Decodes a raw command-response block read from WORM RAM into a WormCommandResponse. After two
 * skipped control bytes come a 4-byte big-endian write index, a 1-byte result code, a 2-byte
 * big-endian length and then that many payload bytes.
 */
using System;
using System.Linq;

namespace NorleZo.Fiscalisation.Implementation.Shared.Swissbit.Worm
{
    using System;
    using NorleZo.Fiscalisation.Implementation.Shared.Swissbit.Worm.DLLUsage;

    public class WormCommandResponse
    {
        public uint WriteIndex { get; set; }
        public byte ResultCode { get; set; }
        public ushort CommandResponseLength { get; set; }
        public byte[] CommandResponse { get; set; }
        public WormError Error { get; set; }

        // Factory method: parse raw RAM bytes into WormCommandResponse
        public static WormCommandResponse ParseCommandResponse(byte[] block)
        {
            if (block == null || block.Length < 7)
                throw new ArgumentException("Block too short for command response.");

            int offset = 2; // skip first 2 control bytes

            // WriteIndex (4 bytes)
            byte[] idxBytes = new byte[4];
            Buffer.BlockCopy(block, offset, idxBytes, 0, 4);
            // The fields are big-endian, so the bytes are reversed on little-endian hosts; for
            // example, bytes 00 00 01 02 give a WriteIndex of 258.
            if (BitConverter.IsLittleEndian) Array.Reverse(idxBytes);
            uint writeIndex = BitConverter.ToUInt32(idxBytes, 0);
            offset += 4;

            // ResultCode (1 byte)
            byte resultCode = block[offset++];

            // CommandResponseLength (2 bytes)
            byte[] lenBytes = new byte[2];
            Buffer.BlockCopy(block, offset, lenBytes, 0, 2);
            if (BitConverter.IsLittleEndian) Array.Reverse(lenBytes);
            ushort respLength = BitConverter.ToUInt16(lenBytes, 0);
            offset += 2;

            // CommandResponse (variable length)
            byte[] response = new byte[respLength];
            // Array.Copy throws ArgumentException if the length field asks for more bytes than
            // follow offset 9.
            Array.Copy(block, offset, response, 0, respLength);

            // A result code that is not a defined WormError value maps to
            // WORM_UNKNOWN_RESULT_CODE, while ResultCode keeps the raw byte.
            return new WormCommandResponse
            {
                WriteIndex = writeIndex,
                ResultCode = resultCode,
                CommandResponseLength = respLength,
                CommandResponse = response,
                Error = Enum.IsDefined(typeof(WormError), (int)resultCode)
                    ? (WormError)resultCode
                    : WormError.WORM_UNKNOWN_RESULT_CODE // fallback if code not defined
            };
        }
    }
}
