/*
 * Builds the logout command under code 0x2100 for user 0, 1 or 2. It writes the user id as one
 * byte in front of whatever TseCmdBase.FormatCommandBytes adds.
 */
using System;

namespace NorleZo.Fiscalisation.Implementation.Germany.Tse.Swissbit.Commands
{
    public class TseCmdLogout : TseCmdBase
    {
        /// <summary>
        /// Protected, so subclasses can read it. It is set once, after the range check in the
        /// constructor.
        /// </summary>
        protected readonly int _userId;

        public TseCmdLogout(int userId) : base(0x2100)
        {
            if (userId != 0x00 && userId != 0x01 && userId != 0x02)
            {
                throw new ArgumentOutOfRangeException(nameof(userId), "Must be one of this values: 0 ,1 ,2.");
            }

            _userId = userId;
        }

        /// <summary>
        /// Lists GivenUserIsNotAuthenticated, which TseCmdLogin does not, but leaves out the PIN
        /// and retry codes that TseCmdLogin has.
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
                    TseCommandStatusResponse.WrongStateOnGoingDataImportMustBeFinished,
                    TseCommandStatusResponse.WrongStateOnGoingFilteredExportMustBeFinished,
                    TseCommandStatusResponse.GivenUserIsNotAuthenticated,
                    TseCommandStatusResponse.CertificateExpired,
                    TseCommandStatusResponse.OperationFailedNotEnoughRemainingCapacity,
                    TseCommandStatusResponse.SignatureCreationError
                };
            }
        }

        protected override void FormatCommandBytes()
        {
           ByteStore.Add((byte) _userId);
           // Runs after the user byte is added, so any bytes the base writes come after it.
           // Swapping the two lines would change the byte order.
           base.FormatCommandBytes();
        }
    }
}
