/*
 * Defines a command object with no arguments: it hands 0x9400 to TseCmdBase and adds only its list
 * of possible status responses. It has no FormatCommandBytes override, so whatever TseCmdBase
 * writes is used.
 */
namespace NorleZo.Fiscalisation.Implementation.Germany.Tse.Swissbit.Commands
{
    public class TseCmdDataImportRollback : TseCmdBase
    {
        public TseCmdDataImportRollback() : base(0x9400)
        {
        }

        /// <summary>
        /// Each read builds a new array, so a caller that edits the returned array does not affect
        /// later reads.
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
                    TseCommandStatusResponse.WrongStateOnGoingFilteredExportMustBeFinished,
                    TseCommandStatusResponse.WrongStateActiveCtssInterfaceRequired,
                    TseCommandStatusResponse.WrongStateTseNotInitialized,
                    TseCommandStatusResponse.WrongStateTseDecomissioned
                };
            }
        }
    }
}
