/*
 * Defines a command object with no arguments under code 0x6200. It declares its possible status
 * responses and lets TseCmdBase produce the bytes, because FormatCommandBytes is not overridden.
 */
namespace NorleZo.Fiscalisation.Implementation.Germany.Tse.Swissbit.Commands
{
    public class TseCmdDisableExportIfCspTestFails : TseCmdBase
    {
        public TseCmdDisableExportIfCspTestFails() : base(0x6200)
        {
        }

        /// <summary>
        /// Has only the shared self-test, ongoing-import, ongoing-export, syntax, internal-error
        /// and authorization outcomes. A new array is built on every read.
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
