/*
 * Builds the command under code 0x5000 that carries one piece of data. The constructor checks only
 * the byte array. FormatCommandBytes writes the offset, then the length, then the raw bytes.
 */
using System;
using NorleZo.Fiscalisation.Implementation.Shared.Swissbit;

namespace NorleZo.Fiscalisation.Implementation.Germany.Tse.Swissbit.Commands
{
    public class TseCmdFirmwareUpdateTransfer : TseCmdBase
    {
        private readonly uint _chunkOffset;
        private readonly ushort _chunkLength;
        private byte[] _chunkData;

        /// <summary>
        /// A null chunkData throws ArgumentNullException, and an empty one throws
        /// ArgumentException. chunkOffset and chunkLength are stored exactly as passed. The array
        /// is kept by reference, so changes the caller makes to it afterwards appear in the bytes
        /// written.
        /// </summary>
        public TseCmdFirmwareUpdateTransfer(uint chunkOffset, ushort chunkLength, byte[] chunkData) : base(0x5000)
        {
            if (chunkData == null)
            {
                throw new ArgumentNullException(nameof(chunkData));
            }

            if (chunkData.Length == 0)
            {
                throw new ArgumentException("Chunkdata must have at least one byte.", nameof(chunkData));
            }

            _chunkOffset = chunkOffset;
            _chunkLength = chunkLength;
            _chunkData = chunkData;
        }

        /// <summary>
        /// Has only the generic syntax, state, authorization and parameter codes, unlike the apply
        /// command, which adds the firmware-update outcomes.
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
                    TseCommandStatusResponse.WrongStateOnGoingFilteredExportMustBeFinished,
                    TseCommandStatusResponse.NotAuthorized,
                    TseCommandStatusResponse.InvalidParameter
                };
            }
        }

        protected override void FormatCommandBytes()
        {
            // Both numbers go through ByteArrayConverterBase with false as the second argument,
            // the same as in TseCmdFirmwareUpdateApply. The order offset, length, data must be
            // kept.
            ByteStore.AddRange(ByteArrayConverterBase.GetByteArrayFromNumber(_chunkOffset, false));
            ByteStore.AddRange(ByteArrayConverterBase.GetByteArrayFromNumber(_chunkLength, false));
            ByteStore.AddRange(_chunkData);
        }
    }
}
