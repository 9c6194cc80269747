/*
 * Defines a command object with no arguments under code 0x8300. It lists its possible status
 * responses and leaves formatting to TseCmdBase.
 */
namespace NorleZo.Fiscalisation.Implementation.Germany.Tse.Swissbit.Commands
{
    public class TseCmdFetchCommandResponse : TseCmdBase
    {
        public TseCmdFetchCommandResponse() : base(0x8300)
        {
        }

        /// <summary>
        /// Has the same entries, in the same order, as TseCmdGetLastTransactionResponse, ending in
        /// NoLastTransactionToFetch. Each read returns a new array.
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
                    TseCommandStatusResponse.NoLastTransactionToFetch
                };
            }
        }
    }
}
