/*
 * Defines a command object with no arguments under code 0xA200. It supplies only its expected
 * status responses and leaves payload formatting to TseCmdBase, because it has no
 * FormatCommandBytes override.
 */
namespace NorleZo.Fiscalisation.Implementation.Germany.Tse.Swissbit.Commands
{
    public class TseCmdDeleteExportedData : TseCmdBase
    {
        public TseCmdDeleteExportedData() : base(0xA200)
        {
        }

        /// <summary>
        /// Besides the state and authorization outcomes that most commands here share, the list has
        /// FailedToDeleteDataNotCompletelyExported, which no other command in these files lists.
        /// Each read returns a new array.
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
                    TseCommandStatusResponse.WrongStateActiveCtssInterfaceRequired,
                    TseCommandStatusResponse.WrongStateTseNotInitialized,
                    TseCommandStatusResponse.WrongStateTseDecomissioned,
                    TseCommandStatusResponse.NotAuthorized,
                    TseCommandStatusResponse.FailedToDeleteDataNotCompletelyExported
                };
            }
        }
    }
}
