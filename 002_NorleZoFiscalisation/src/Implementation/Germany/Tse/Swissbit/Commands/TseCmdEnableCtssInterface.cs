/*
 * Defines a command object with no arguments that passes 0x6000 to TseCmdBase. It lists the status
 * responses it may report and relies on the base class for payload formatting.
 */
namespace NorleZo.Fiscalisation.Implementation.Germany.Tse.Swissbit.Commands
{
    public class TseCmdEnableCtssInterface : TseCmdBase
    {
        public TseCmdEnableCtssInterface() : base(0x6000)
        {
        }

        /// <summary>
        /// Has the same seven entries as TseCmdDisableCtssInterface. Editing the returned array has
        /// no lasting effect, because each read creates a new one.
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
