/*
 * Defines the command that aborts a filtered export. It overrides no FormatCommandBytes, so its
 * frame carries only the command bytes A4 00 from code 0xA400 (41984), and it lists the status
 * responses the device may return for it.
 */
using System;

namespace NorleZo.Fiscalisation.Implementation.Germany.Tse.Swissbit.Commands
{
    public class TseCmdAbortFilteredExport : TseCmdBase
    {
        public TseCmdAbortFilteredExport()
            : base(Convert.ToInt32("A400", 16)) // 1010 0100 0000 0000
        {
        }

        /// <summary>
        /// Each read of this property builds a new array.
        /// </summary>
        public override TseCommandStatusResponse[] PossibleErrorCodes => new[]
        {
            TseCommandStatusResponse.UnspecifiedInternalProcessError,
            TseCommandStatusResponse.InvalidCommandSyntax,
            TseCommandStatusResponse.WrongStateSelfTestMustBeRunFirst,
            TseCommandStatusResponse.WrongStatePassedSelfTestRequired,
            TseCommandStatusResponse.WrongStateOnGoingDataImportMustBeFinished,
            TseCommandStatusResponse.WrongStateActiveCtssInterfaceRequired,
            TseCommandStatusResponse.WrongStateTseNotInitialized
        };
    }
}
