/*
 * Polls a filtered export that is in progress, under code 0xA100, and parses each reply into a
 * length-prefixed block of export data. It has no payload override, so TseCmdBase formats the
 * request.
 */
using System;
using System.Linq;

namespace NorleZo.Fiscalisation.Implementation.Germany.Tse.Swissbit.Commands
{
    public class TseCmdPollFilteredExport : TseCmdBase
    {
        public TseCmdPollFilteredExport() : base(0xA100)
        {
        }

        /// <summary>
        /// Besides the state errors, the list has FilteredExportNoExportInProgress,
        /// FilteredExportNoNewDataKeepPolling and FilteredExportNoMatchingEntries, which only this
        /// command lists.
        /// </summary>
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
                    TseCommandStatusResponse.WrongStateActiveCtssInterfaceRequired,
                    TseCommandStatusResponse.WrongStateTseNotInitialized,
                    TseCommandStatusResponse.FilteredExportNoExportInProgress,
                    TseCommandStatusResponse.FilteredExportNoNewDataKeepPolling,
                    TseCommandStatusResponse.FilteredExportNoMatchingEntries
                };
            }
        }

        /// <summary>
        /// Returns the nested Response, whose properties read from the inherited ByteArray.
        /// </summary>
        public override TseCommandResponse GetResponseType(byte[] payload)
        {
            return new Response(payload);
        }

        public class Response : TseCommandResponse
        {
            public Response(byte[] payload) : base(payload)
            {
            }

            /// <summary>
            /// Read by the inherited GetShortFromByteArray at offset 0, with false as its second
            /// argument.
            /// </summary>
            public ushort ExportDataLength => GetShortFromByteArray(0, false);
            /// <summary>
            /// Takes the bytes after the two-byte length, up to ExportDataLength. A shorter
            /// ByteArray simply yields fewer bytes.
            /// </summary>
            public byte[] ExportData => ByteArray.Skip(2).Take(Convert.ToInt32(ExportDataLength)).ToArray();
        }
    }
}
