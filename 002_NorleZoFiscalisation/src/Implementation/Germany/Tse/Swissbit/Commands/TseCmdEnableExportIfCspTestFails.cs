/*
 * Defines a command object with no arguments under code 0x6201, next to 0x6200 used by
 * TseCmdDisableExportIfCspTestFails. Payload formatting comes from TseCmdBase, because there is no
 * override.
 */
namespace NorleZo.Fiscalisation.Implementation.Germany.Tse.Swissbit.Commands
{
    public class TseCmdEnableExportIfCspTestFails : TseCmdBase
    {
        public TseCmdEnableExportIfCspTestFails() : base(0x6201)
        {
        }

        /// <summary>
        /// Has the same seven entries as TseCmdDisableExportIfCspTestFails. Each read returns a
        /// newly allocated array.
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
                    TseCommandStatusResponse.NotAuthorized
                };
            }
        }
    }
}
