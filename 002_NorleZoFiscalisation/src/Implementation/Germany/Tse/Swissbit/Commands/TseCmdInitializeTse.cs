/*
 * Defines a command object with no arguments under code 0x7000. It declares its possible status
 * responses and relies on TseCmdBase for the payload, because FormatCommandBytes is not
 * overridden.
 */
namespace NorleZo.Fiscalisation.Implementation.Germany.Tse.Swissbit.Commands
{
    public class TseCmdInitializeTse : TseCmdBase
    {
        public TseCmdInitializeTse() : base(0x7000)
        {
        }

        /// <summary>
        /// Has the same entries, in the same order, as TseCmdDecommissionTse, including TimeNotSet,
        /// NotAuthorized, unfinished transactions, expired certificate, capacity and signature
        /// creation. Each read returns a new array.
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
                    TseCommandStatusResponse.TimeNotSet,
                    TseCommandStatusResponse.NotAuthorized,
                    TseCommandStatusResponse.TseContainsUnfinishedTransactions,
                    TseCommandStatusResponse.CertificateExpired,
                    TseCommandStatusResponse.OperationFailedNotEnoughRemainingCapacity,
                    TseCommandStatusResponse.SignatureCreationError
                };
            }
        }
    }
}
