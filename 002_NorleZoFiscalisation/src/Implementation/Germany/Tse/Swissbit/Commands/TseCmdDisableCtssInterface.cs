/*
 * Defines a command object with no arguments under code 0x6100. It has no FormatCommandBytes
 * override, so TseCmdBase formats the request, and the class adds only the status responses it may
 * report.
 */
namespace NorleZo.Fiscalisation.Implementation.Germany.Tse.Swissbit.Commands
{
    public class TseCmdDisableCtssInterface : TseCmdBase
    {
        public TseCmdDisableCtssInterface() : base(0x6100)
        {
        }

        /// <summary>
        /// Lists the same seven codes, in the same order, as TseCmdEnableCtssInterface and both
        /// export-if-CSP-test-fails commands. A fresh array is returned each time.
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
