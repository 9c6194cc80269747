/*
 * Requests certificate data starting at an offset the caller gives, then parses the reply.
 * FormatCommandBytes sends the offset as four big-endian bytes under code 0x8600. GetResponseType
 * wraps the returned payload in the nested Response, which reads a two-byte length and then that
 * many certificate bytes.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace NorleZo.Fiscalisation.Implementation.Germany.Tse.Swissbit.Commands
{
    public class TseCmdGetLogMessageCertificate : TseCmdBase
    {
        private readonly uint _dataOffset;

        /// <summary>
        /// Any uint is accepted; the offset is not checked here.
        /// </summary>
        public TseCmdGetLogMessageCertificate(uint dataOffset) : base(0x8600)
        {
            _dataOffset = dataOffset;
        }

        public override TseCommandStatusResponse[] PossibleErrorCodes
        {
            get
            {
                return new[]
                {
                    TseCommandStatusResponse.UnspecifiedInternalProcessError,
                    TseCommandStatusResponse.InvalidCommandSyntax,
                    TseCommandStatusResponse.WrongStateSelfTestMustBeRunFirst,
                    TseCommandStatusResponse.WrongStatePassedSelfTestRequired,
                    TseCommandStatusResponse.WrongStateOnGoingDataImportMustBeFinished,
                    TseCommandStatusResponse.WrongStateOnGoingFilteredExportMustBeFinished,
                    TseCommandStatusResponse.WrongStateActiveCtssInterfaceRequired,
                    TseCommandStatusResponse.WrongStateTseNotInitialized,
                    TseCommandStatusResponse.WrongStateTseDecomissioned,
                    TseCommandStatusResponse.InvalidParameter
                };
            }
        }

        /// <summary>
        /// Returns the nested Response, so callers can cast the result to
        /// ITseCmdGetLogMessageCertificateResponse.
        /// </summary>
        public override TseCommandResponse GetResponseType(byte[] payload)
        {
            return new Response(payload);
        }

        protected override void FormatCommandBytes()
        {
            // BitConverter uses host byte order, so the bytes are reversed on little-endian hosts.
            // 256 then becomes 00 00 01 00 on any host.
            var dataOffsetBytes = BitConverter.GetBytes(_dataOffset);
            if (BitConverter.IsLittleEndian)
                dataOffsetBytes = dataOffsetBytes.Reverse().ToArray();

            ByteStore.AddRange(dataOffsetBytes);
        }

        public interface ITseCmdGetLogMessageCertificateResponse : ITseCommandResponse
        {
            ushort CertificateDataLength { get; }
            byte[] CertificateData { get; }
        }

        public class Response : TseCommandResponse, ITseCmdGetLogMessageCertificateResponse
        {
            public Response(byte[] payload) : base(payload)
            {
            }

            /// <summary>
            /// Reads the first two payload bytes most significant first, so 01 2C gives 300. The
            /// value is recomputed on every access, and CertificateData reads it each time too.
            /// </summary>
            public ushort CertificateDataLength
            {
                get
                {
                    var lengthBytes = Payload.Take(2).ToArray();

                    if (BitConverter.IsLittleEndian)
                        lengthBytes = lengthBytes.Reverse().ToArray();

                    return BitConverter.ToUInt16(lengthBytes, 0);
                }
            }

            /// <summary>
            /// Skips the two-byte prefix and takes CertificateDataLength bytes. If the payload is
            /// shorter, Take returns only the bytes that exist, so the array can be shorter than
            /// the stated length.
            /// </summary>
            public byte[] CertificateData => Payload.Skip(2).Take(CertificateDataLength).ToArray();
        }
    }
}
