/*
 * Builds the command that finalizes a data import, code 149 * 256 = 0x9500, sent as 95 00 with no
 * parameters, and parses its reply. GetResponseType returns the nested Response, whose properties
 * read fixed offsets from the reply: transaction number, 32-byte serial, log time, signature
 * counter, signature length and then the signature itself.
 */
using System;
using System.Linq;

namespace NorleZo.Fiscalisation.Implementation.Germany.Tse.Swissbit.Commands
{
    public class TseCmdDataImportFinalize : TseCmdBase
    {
        public TseCmdDataImportFinalize()
            : base(149 * 256)  // 1001 0101 0000 0000
        {
        }
        public override TseCommandStatusResponse[] PossibleErrorCodes => new[]
                                                                         {
                                                                            TseCommandStatusResponse.UnspecifiedInternalProcessError,
                                                                            TseCommandStatusResponse.InvalidCommandSyntax,
                                                                            TseCommandStatusResponse.WrongStateSelfTestMustBeRunFirst,
                                                                            TseCommandStatusResponse.WrongStatePassedSelfTestRequired,
                                                                            TseCommandStatusResponse.WrongStateOnGoingFilteredExportMustBeFinished,
                                                                            TseCommandStatusResponse.WrongStateActiveCtssInterfaceRequired,
                                                                            TseCommandStatusResponse.WrongStateTseNotInitialized,
                                                                            TseCommandStatusResponse.WrongStateTseDecomissioned,
                                                                            TseCommandStatusResponse.TimeNotSet,
                                                                            TseCommandStatusResponse.NoTransactionInProgress,
                                                                            TseCommandStatusResponse.NotEnoughDataWrittenDuringTransaction,
                                                                            TseCommandStatusResponse.CertificateExpired,
                                                                            TseCommandStatusResponse.SignatureCreationError
                                                                         };

        #region Public members

        public override TseCommandResponse GetResponseType(byte[] payload)
        {
            return new Response(payload);
        }

        /// <summary>
        /// Fields sit back to back, spaced 8 bytes apart: values at 7, the 32-byte serial from 15
        /// to 46, then values at 47, 55 and 63, and the signature from 71.
        /// </summary>
        public class Response : TseCommandResponse
        {
            public Response(byte[] payload)
                : base(payload)
            {
            }

            public ulong TransactionNumber
            {
                get => GetLongFromByteArray(7, false);
            }

            public byte[] SerialNumber
            {
                get => ByteArray.Skip(15).Take(32).ToArray();
            }

            public ulong LogTime
            {
                get => GetLongFromByteArray(47, false);
            }

            public DateTimeOffset LogTimeDateTimeOffset
            {
                // Treats the log time as Unix seconds. A value above long.MaxValue makes
                // Convert.ToInt64 throw, and one outside DateTimeOffset's range makes
                // FromUnixTimeSeconds throw.
                get => DateTimeOffset.FromUnixTimeSeconds(Convert.ToInt64(LogTime));
            }

            public ulong SignatureCounter
            {
                get => GetLongFromByteArray(55, false);
            }

            public ulong SignatureLength
            {
                get => GetLongFromByteArray(63, false);
            }

            public byte[] Signature
            {
                // The length comes from offset 63. Take stops at the end of the reply, so a stated
                // length past the available bytes yields a shorter array. A length above
                // int.MaxValue throws in Convert.ToInt32.
                get => ByteArray.Skip(71).Take(Convert.ToInt32(SignatureLength)).ToArray();
            }

            public string SignatureString
            {
                // Base64 text of the signature bytes, recomputed on each read.
                get => Convert.ToBase64String(Signature);

            }
        }
        #endregion
    }
}
