/*
 * Builds the command that acknowledges an export of a given size. The size is stored at
 * construction and written after the command bytes A3 00 when TseCmdBase assembles the frame,
 * encoded through ByteArrayConverterBase with its second argument false.
 */
using System;
using NorleZo.Fiscalisation.Implementation.Shared.Swissbit;
using System.Collections.Generic;

namespace NorleZo.Fiscalisation.Implementation.Germany.Tse.Swissbit.Commands
{
    public class TseCmdAcknowledgeExport : TseCmdBase
    {
        /// <summary>
        /// Sent to the device as given; no range check is made here.
        /// </summary>
        private readonly ulong _exportSize;

        public TseCmdAcknowledgeExport(ulong exportSize)
            : base(Convert.ToInt32("A300", 16)) // 1010 0011 0000 0000
        {
            _exportSize = exportSize;
        }

        public override TseCommandStatusResponse[] PossibleErrorCodes => new[]
        {
            TseCommandStatusResponse.UnspecifiedInternalProcessError,
            TseCommandStatusResponse.InvalidCommandSyntax,
            TseCommandStatusResponse.WrongStateSelfTestMustBeRunFirst,
            TseCommandStatusResponse.WrongStatePassedSelfTestRequired,
            TseCommandStatusResponse.WrongStateOnGoingDataImportMustBeFinished,
            TseCommandStatusResponse.WrongStateOnGoingFilteredExportMustBeFinished,
            TseCommandStatusResponse.WrongStateActiveCtssInterfaceRequired,
            TseCommandStatusResponse.WrongStateTseNotInitialized,
            TseCommandStatusResponse.WrongStateTseDecomissioned
        };

        protected override void FormatCommandBytes()
        {
            // Runs after the base has written A3 00, so the encoded size follows the two command
            // bytes inside the length-prefixed frame.
            ByteStore.AddRange(ByteArrayConverterBase.GetByteArrayFromNumber(_exportSize, false));
        }
    }
}
