/*
 * Builds the login command under code 0x2000 for a user id and a five-character PIN. The
 * constructor enforces both values. FormatCommandBytes emits the user byte, a fixed length byte
 * and the PIN's ASCII bytes.
 */
using System;
using System.Text;

namespace NorleZo.Fiscalisation.Implementation.Germany.Tse.Swissbit.Commands
{
    public class TseCmdLogin : TseCmdBase
    {
        private int _userId;
        private string _pin;

        public TseCmdLogin(int userId, string pin) : base(0x2000)
        {
            // Only 0, 1 and 2 pass, so the later (byte) cast never truncates.
            if (userId != 0x00 && userId != 0x01 && userId != 0x02)
            {
                throw new ArgumentOutOfRangeException(nameof(userId), "Must be one of this values: 0 ,1 ,2.");
            }

            // An exact length of 5 is what makes the constant 0x05 written in FormatCommandBytes
            // correct, so changing one means changing the other. Encoding.ASCII writes one byte
            // per char, even for non-ASCII chars, so five chars always become five bytes.
            if (pin.Length != 5)
            {
                throw new ArgumentException("Pin must be length of 5 characters.", nameof(pin));
            }

            _userId = userId;
            _pin = pin;
        }

        /// <summary>
        /// Has an AuthenticationFailed entry for each remaining-retry count from 0 to 6, plus
        /// PinIsBlocked and WrongStateChangedPukRequired, alongside the usual state and parameter
        /// codes.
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
                    TseCommandStatusResponse.InvalidParameter,
                    TseCommandStatusResponse.WrongStateChangedPukRequired,
                    TseCommandStatusResponse.PinIsBlocked,
                    TseCommandStatusResponse.AuthenticationFailedRemainingRetries0,
                    TseCommandStatusResponse.AuthenticationFailedRemainingRetries1,
                    TseCommandStatusResponse.AuthenticationFailedRemainingRetries2,
                    TseCommandStatusResponse.AuthenticationFailedRemainingRetries3,
                    TseCommandStatusResponse.AuthenticationFailedRemainingRetries4,
                    TseCommandStatusResponse.AuthenticationFailedRemainingRetries5,
                    TseCommandStatusResponse.AuthenticationFailedRemainingRetries6,
                    TseCommandStatusResponse.CertificateExpired,
                    TseCommandStatusResponse.OperationFailedNotEnoughRemainingCapacity,
                    TseCommandStatusResponse.SignatureCreationError
                };
            }
        }

        protected override void FormatCommandBytes()
        {
            // Example: user 1 with PIN "12345" gives 01 05 31 32 33 34 35, seven bytes.
            ByteStore.Add((byte) _userId);
            ByteStore.Add(0x05);
            ByteStore.AddRange(Encoding.ASCII.GetBytes(_pin));
        }
    }
}
