/*
 * Builds a complete command frame. The buffer is sized to the fixed fields plus the parameters'
 * measured size. It is filled with the header, Length, command code and number, the current local
 * time, a protocol error byte of 3 and the parameters, then a trailing CRC32 over everything
 * before it.
 */
using NorleZo.Fiscalisation.Implementation.Lithuania.SecurityModule.Communication.Common;
using NorleZo.Fiscalisation.Implementation.Lithuania.SecurityModule.Communication.RequestParams;
using System;

namespace NorleZo.Fiscalisation.Implementation.Lithuania.SecurityModule.Communication
{
    class SmRequest<TRequestParams> where TRequestParams : IRequestParamsBase
    {
        public static readonly byte DefaultHeaderValue = 0xb1;
        /// <summary>
        /// Byte count of the fixed fields, including the 4-byte CRC. The CRC covers data.Length - 4
        /// bytes, so this total must match what the fixed writes actually produce.
        /// </summary>
        public static readonly ushort RequestSizeWithoutParameters = 14;

        public byte Header { get; set; } = DefaultHeaderValue; // required
        /// <summary>
        /// Not derived from Parameters; ToBytes writes whatever value the caller set.
        /// </summary>
        public ushort Length { get; set; } // required
        public byte CmdCode { get; set; } // required
        public byte CmdNr { get; set; } // required
        public TRequestParams Parameters { get; set; }

        public byte[] ToBytes()
        {
            var paramsDataSize = (uint?)Parameters?.TotalDataSizeInBytes ?? 0;

            byte[] data = new byte[RequestSizeWithoutParameters + paramsDataSize];
            uint offset = 0;

            ByteArrayHelper.ToBytes(Header, false, data, ref offset);
            ByteArrayHelper.ToBytes(Length, false, data, ref offset, true);
            ByteArrayHelper.ToBytes(CmdCode, false, data, ref offset);
            ByteArrayHelper.ToBytes(CmdNr, false, data, ref offset);
            // Taken at serialization time, so two calls on the same object give different bytes
            // and a different CRC.
            ByteArrayHelper.ToBytes(DateTime.Now, false, data, ref offset, true);
            byte defaultProtocolErrorValue = 3;
            ByteArrayHelper.ToBytes(defaultProtocolErrorValue, false, data, ref offset);
            Parameters?.ToBytes(data, ref offset);

            var cmdCrc = LithuaniaCrcHelper.CalculateCrc32ForBuffer(data, (uint)data.Length - 4 /* exclude CRC value */);
            ByteArrayHelper.ToBytes(cmdCrc, false, data, ref offset, true);

            return data;
        }
    }
}
