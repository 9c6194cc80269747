/*
 * Builds the command that changes a client's PIN, code 36 * 256 = 0x2400, sent as 24 00. The
 * constructor rejects a user id outside 0 to 2 and any PIN that is null, empty or not exactly five
 * characters, so formatting can write fixed length bytes without further checks.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace NorleZo.Fiscalisation.Implementation.Germany.Tse.Swissbit.Commands
{
    /// <summary>
    /// Changes the PIN of a registered client.
    /// </summary>
    public class TseCmdChangePin : TseCmdBase
    {
        #region Private members

        private readonly int _userId;

        private readonly string _currentPin;

        private readonly string _newPin;

        #endregion

        #region Constructor

        public TseCmdChangePin(int userId, string currentPin, string newPin)
            : base(36 * 256) // 0010 0100 0000 0000
        {
            // Only the ids 0, 1 and 2 pass; the id is later written as a single byte.
            if (userId != 0 && userId != 1 && userId != 2)
                throw new ArgumentOutOfRangeException(nameof(userId), "Must be one of this values: 0 ,1 ,2.");
            if (string.IsNullOrEmpty(currentPin))
                throw new ArgumentNullException(nameof(currentPin));
            if (string.IsNullOrEmpty(newPin))
                throw new ArgumentNullException(nameof(newPin));
            // The length byte written for each PIN is the constant 0x05, so this check is what
            // keeps that byte true.
            if (currentPin.Length != 5)
                throw new ArgumentException("Current pin must be length of 5 characters.", nameof(currentPin));
            if (newPin.Length != 5)
                throw new ArgumentException("New pin must be length of 5 characters.", nameof(newPin));

            _userId = userId;
            _currentPin = currentPin;
            _newPin = newPin;
        }

        #endregion

        #region Public properties

        /// <summary>
        /// Possible errors returned from API
        /// </summary>
        public override TseCommandStatusResponse[] PossibleErrorCodes => new[]
        {
            TseCommandStatusResponse.UnspecifiedInternalProcessError, TseCommandStatusResponse.InvalidCommandSyntax,
            TseCommandStatusResponse.WrongStateSelfTestMustBeRunFirst,
            TseCommandStatusResponse.WrongStateOnGoingDataImportMustBeFinished,
            TseCommandStatusResponse.WrongStateOnGoingFilteredExportMustBeFinished,
            TseCommandStatusResponse.InvalidParameter, TseCommandStatusResponse.GivenUserIsNotAuthenticated,
            TseCommandStatusResponse.PinIsBlocked,
            TseCommandStatusResponse.AuthenticationFailedRemainingRetries0,
            TseCommandStatusResponse.AuthenticationFailedRemainingRetries1,
            TseCommandStatusResponse.AuthenticationFailedRemainingRetries2,
            TseCommandStatusResponse.AuthenticationFailedRemainingRetries3,
            TseCommandStatusResponse.AuthenticationFailedRemainingRetries4,
            TseCommandStatusResponse.AuthenticationFailedRemainingRetries5,
            TseCommandStatusResponse.AuthenticationFailedRemainingRetries6
        };

        #endregion

        #region Protected

        protected override void FormatCommandBytes()
        {
            // Layout: user id, 0x05, current PIN, 0x05, new PIN. This is 1 + 1 + 5 + 1 + 5 = 13
            // parameter bytes; with the two command bytes the frame's length prefix is 00 0F.
            ByteStore.Add((byte)_userId);
            ByteStore.Add(0x05);
            // ASCII text encodes as one byte per character, matching the five characters counted
            // in the constructor.
            ByteStore.AddRange(Encoding.ASCII.GetBytes(_currentPin));
            ByteStore.Add(0x05);
            ByteStore.AddRange(Encoding.ASCII.GetBytes(_newPin));
        }

        #endregion
    }
}
