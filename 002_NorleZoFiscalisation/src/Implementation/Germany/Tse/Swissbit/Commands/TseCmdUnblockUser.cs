/*
 * Builds a command (code 0x2200) that unblocks one of three user slots with a PUK and sets a new
 * PIN. The constructor validates and stores the values. FormatCommandBytes writes the user id,
 * then the PUK and the PIN, each preceded by a fixed byte. PossibleErrorCodes lists the status
 * responses this command can produce, including the authentication failures for each remaining
 * retry count.
 */
using System;
using System.Collections.Generic;
using System.Text;
using NorleZo.Fiscalisation.Implementation.Shared.Swissbit;

namespace NorleZo.Fiscalisation.Implementation.Germany.Tse.Swissbit.Commands;

public class TseCmdUnblockUser : TseCmdBase
{
    private readonly int _userId;
    private readonly string _puk;
    private readonly string _pin;

    public TseCmdUnblockUser(int userId, string puk, string pin) :
        base(0x2200)
    {
        // Only 0, 1 and 2 pass, so the later cast to byte cannot overflow.
        if (userId is not (0 or 1 or 2))
            throw new ArgumentOutOfRangeException(nameof(userId), "Must be one of this values: 0 ,1 ,2.");

        // Empty strings are rejected with ArgumentNullException, just like null; no length or
        // character checks are made here.
        if (string.IsNullOrEmpty(puk))
            throw new ArgumentNullException(nameof(puk));

        if (string.IsNullOrEmpty(pin))
            throw new ArgumentNullException(nameof(pin));

        _userId = userId;
        _puk = puk;
        _pin = pin;
    }

    public override TseCommandStatusResponse[] PossibleErrorCodes
    {
        get
        {
            return new[]
            {
                TseCommandStatusResponse.UnspecifiedInternalProcessError, TseCommandStatusResponse.InvalidCommandSyntax,
                TseCommandStatusResponse.WrongStateSelfTestMustBeRunFirst,
                TseCommandStatusResponse.WrongStateOnGoingDataImportMustBeFinished,
                TseCommandStatusResponse.WrongStateOnGoingFilteredExportMustBeFinished,
                TseCommandStatusResponse.InvalidParameter,
                TseCommandStatusResponse.WrongStateChangedPinRequired,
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
        ByteStore.Add((byte)_userId);
        // The fixed bytes 0x06 and 0x05 come before the PUK text and the PIN text; they are the
        // same whatever the input strings are.
        ByteStore.Add(0x06);
        // The text is encoded as ASCII, so any character outside that range is sent as '?'.
        ByteStore.AddRange(Encoding.ASCII.GetBytes(_puk));
        ByteStore.Add(0x05);
        ByteStore.AddRange(Encoding.ASCII.GetBytes(_pin));
    }
}
