/*
 * Parses a response frame in the order it arrives: header, protocol version, length, command code
 * and number, then the command-specific answer, the status block, a protocol error byte and a
 * trailing 32-bit checksum. One offset is threaded through every reader, so each part starts
 * exactly where the previous one stopped.
 */
using NorleZo.Fiscalisation.Implementation.Lithuania.SecurityModule.Communication.AnswerData;
using NorleZo.Fiscalisation.Implementation.Lithuania.SecurityModule.Communication.Common;

namespace NorleZo.Fiscalisation.Implementation.Lithuania.SecurityModule.Communication
{
    class SmResponse<TAnswerData> where TAnswerData : IAnswerData, new()
    {
        /// <summary>
        /// Parse never sets this, so it stays false unless other code sets it.
        /// </summary>
        public bool IsGeneralFailureResponse { get; set; } = false;
        public ushort Header { get; set; }
        public byte ProtocolVersion { get; set; }
        public ushort Length { get; set; }
        public byte CmdCode { get; set; }
        public byte CmdNr { get; set; }
        public TAnswerData AnswerData { get; set; }

        public StatusData StatusData { get; set; }
        public LithuaniaSecurityModuleErrorCode ProtocolError { get; set; }
        public uint Crc16 { get; set; }

        public static SmResponse<TAnswerData> Parse(byte[] responseBytes, ConditionalParsing conditionalParsing = null)
        {
            var data = new SmResponse<TAnswerData>();
            uint offset = 0;

            // The header is read big-endian, unlike the other multi-byte fields here.
            data.Header = ByteArrayHelper.ToUshort(responseBytes, ref offset, useLittleEndian: false);
            data.ProtocolVersion = ByteArrayHelper.ToByte(responseBytes, ref offset);
            data.Length = ByteArrayHelper.ToUshort(responseBytes, ref offset, useLittleEndian: true);
            data.CmdCode = ByteArrayHelper.ToByte(responseBytes, ref offset);
            data.CmdNr = ByteArrayHelper.ToByte(responseBytes, ref offset);


            // TAnswerData is created through its parameterless constructor and parses itself. If
            // it consumes too many or too few bytes, StatusData and the checksum are read from the
            // wrong position.
            data.AnswerData = new TAnswerData();
            data.AnswerData.Parse(responseBytes, ref offset, conditionalParsing);

            data.StatusData = StatusData.Parse(responseBytes, ref offset);
            data.ProtocolError = (LithuaniaSecurityModuleErrorCode)ByteArrayHelper.ToByte(responseBytes, ref offset);
            data.Crc16 = ByteArrayHelper.ToUint(responseBytes, ref offset, useLittleEndian: true);

            return data;
        }

    }
}
