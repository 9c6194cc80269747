/*
 * Builds the command under code 0x5100 whose payload is one package size. The constructor stores
 * the uint without checking it. FormatCommandBytes turns it into bytes through
 * ByteArrayConverterBase, and those bytes are the entire payload.
 */
using NorleZo.Fiscalisation.Implementation.Shared.Swissbit;

namespace NorleZo.Fiscalisation.Implementation.Germany.Tse.Swissbit.Commands
{
    public class TseCmdFirmwareUpdateApply : TseCmdBase
    {
        /// <summary>
        /// Any uint is accepted, including zero; no range check happens here.
        /// </summary>
        private readonly uint _firmwareUpdatePackageSize;

        public TseCmdFirmwareUpdateApply(uint firmwareUpdatePackageSize) : base(0x5100)
        {
            _firmwareUpdatePackageSize = firmwareUpdatePackageSize;
        }

        /// <summary>
        /// Adds the firmware-update outcomes (integrity check, decryption, format, downgrade,
        /// internal error and the base, extension and CSP update errors) to the usual syntax,
        /// state, authorization and parameter codes.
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
                    TseCommandStatusResponse.NotAuthorized,
                    TseCommandStatusResponse.InvalidParameter,
                    TseCommandStatusResponse.FirmwareUpdateIntegrityCheckFailed,
                    TseCommandStatusResponse.FirmwareUpdateDecryptionFailed,
                    TseCommandStatusResponse.FirmwareUpdateWrongFormat,
                    TseCommandStatusResponse.FirmwareUpdateInternalError,
                    TseCommandStatusResponse.FirmwareUpdateDowngradeProhibited,
                    TseCommandStatusResponse.FirmwareUpdateBaseFwUpdateError,
                    TseCommandStatusResponse.FirmwareUpdateFwExtensionUpdateError,
                    TseCommandStatusResponse.FirmwareUpdateCspUpdateError
                };
            }
        }

        protected override void FormatCommandBytes()
        {
            // The false argument is passed to ByteArrayConverterBase as is.
            // TseCmdFirmwareUpdateTransfer passes the same argument for its numbers.
            ByteStore.AddRange(ByteArrayConverterBase.GetByteArrayFromNumber(_firmwareUpdatePackageSize, false));
        }
    }
}
