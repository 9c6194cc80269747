/*
 * Encodes one chunk of a firmware update transfer as a Swissbit TSE command. The constructor
 * captures the chunk offset, declared length and payload. FormatCommandBytes then appends them to
 * the base class's ByteStore in a fixed order: offset, length, data. PossibleErrorCodes lists the
 * status responses the command declares it may return.
 */
using System;
using System.Collections.Generic;
using NorleZo.Fiscalisation.Implementation.Shared.Swissbit;

namespace NorleZo.Fiscalisation.Implementation.Germany.Tse.Swissbit.Commands
{
    public class TseCmdTseFirmwareUpdateTransfer : TseCmdBase
    {
        private readonly uint _chunkOffset;
        private readonly ushort _chunkLength;
        private byte[] _chunkData;


        public TseCmdTseFirmwareUpdateTransfer(uint chunkOffset, ushort chunkLength, byte[] chunkData)
            : base(20480)
        {
            // Null or empty chunks are rejected here, so FormatCommandBytes always has at least
            // one payload byte to append.
            if (chunkData == null) throw new ArgumentNullException(nameof(chunkData));
            if (chunkData.Length == 0) throw new ArgumentException("Chunkdata must have at least one byte.", nameof(chunkData));

            _chunkOffset = chunkOffset;
            _chunkLength = chunkLength;
            _chunkData = chunkData;

        }



        /// <summary>
        /// A new array is built on each access, so a caller that modifies the result doesn't affect
        /// later calls.
        /// </summary>
        public override TseCommandStatusResponse[] PossibleErrorCodes => new[]
            {
                TseCommandStatusResponse.UnspecifiedInternalProcessError,
                TseCommandStatusResponse.InvalidCommandSyntax,
                TseCommandStatusResponse.WrongStateSelfTestMustBeRunFirst,
                TseCommandStatusResponse.WrongStatePassedSelfTestRequired,
                TseCommandStatusResponse.WrongStateOnGoingDataImportMustBeFinished,
                TseCommandStatusResponse.WrongStateOnGoingFilteredExportMustBeFinished,
                TseCommandStatusResponse.NotAuthorized,
                TseCommandStatusResponse.InvalidParameter
            };


        protected override void FormatCommandBytes()
        {
            // The order of these calls defines the command's byte layout, so reordering them
            // changes what the device receives.
            ByteStore.AddRange(ByteArrayConverterBase.GetByteArrayFromNumber(_chunkOffset, false));
            ByteStore.AddRange(ByteArrayConverterBase.GetByteArrayFromNumber(_chunkLength, false));
            ByteStore.AddRange(_chunkData);
        }
    }
}
