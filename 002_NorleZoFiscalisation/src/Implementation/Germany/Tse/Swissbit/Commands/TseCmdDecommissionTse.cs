/*
 * Defines a command object with no arguments. It passes 0x7100 to TseCmdBase and declares which
 * status responses it may report. It has no FormatCommandBytes override, so TseCmdBase decides the
 * payload.
 */
namespace NorleZo.Fiscalisation.Implementation.Germany.Tse.Swissbit.Commands
{
    public class TseCmdDecommissionTse : TseCmdBase
    {
        /// <summary>
        /// Takes no arguments, so every instance sends the same request.
        /// </summary>
        public TseCmdDecommissionTse() : base(0x7100)
        {
        }

        /// <summary>
        /// Has the same entries, in the same order, as TseCmdInitializeTse, including the
        /// unfinished-transaction, capacity, certificate and signature-creation outcomes. A new
        /// array is returned on each read.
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
