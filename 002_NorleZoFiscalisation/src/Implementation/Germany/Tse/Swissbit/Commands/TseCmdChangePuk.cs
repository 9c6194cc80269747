/*
 * Builds the command that changes the PUK, code 35 * 256 = 0x2300, sent as 23 00. Unlike the PIN
 * command it carries no user id. Both PUKs must be exactly six characters, and the constructor
 * checks this before any bytes are formatted.
 */
using System;
using System.Collections.Generic;
using System.Text;

namespace NorleZo.Fiscalisation.Implementation.Germany.Tse.Swissbit.Commands
{
    public class TseCmdChangePuk : TseCmdBase
    {
        #region Private 

        private readonly string _currentPuk;
        private readonly string _newPuk;

        #endregion

        #region Constructor

        public TseCmdChangePuk(string currentPuk, string newPuk)
            : base(35 * 256) // 0010 0011 0000 0000
        {
            if (string.IsNullOrEmpty(currentPuk))
                throw new ArgumentNullException(nameof(currentPuk));
            if (string.IsNullOrEmpty(newPuk))
                throw new ArgumentNullException(nameof(newPuk));
            // The fixed length matters because FormatCommandBytes writes the constant 0x06 as each
            // PUK's length byte.
            if (currentPuk.Length != 6)
                throw new ArgumentException("Current puk must have a length of 6 characters.", nameof(currentPuk));
            if (newPuk.Length != 6)
                throw new ArgumentException("New puk must have a length of 6 characters.", nameof(newPuk));


            _currentPuk = currentPuk;
            _newPuk = newPuk;
        }


        #endregion


        #region Public properties

        public override TseCommandStatusResponse[] PossibleErrorCodes => new[]
        {
            TseCommandStatusResponse.UnspecifiedInternalProcessError,
            TseCommandStatusResponse.InvalidCommandSyntax,
            TseCommandStatusResponse.WrongStateSelfTestMustBeRunFirst,
            TseCommandStatusResponse.WrongStateOnGoingDataImportMustBeFinished,
            TseCommandStatusResponse.WrongStateOnGoingFilteredExportMustBeFinished,
            TseCommandStatusResponse.InvalidParameter,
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
            // Layout: 0x06, current PUK, 0x06, new PUK, giving 14 parameter bytes. With the two
            // command bytes the frame's length prefix is 00 10.
            ByteStore.Add(0x06);
            // ASCII text encodes as one byte per character, so six characters fill exactly the six
            // bytes announced.
            ByteStore.AddRange(Encoding.ASCII.GetBytes(_currentPuk));
            ByteStore.Add(0x06);
            ByteStore.AddRange(Encoding.ASCII.GetBytes(_newPuk));
        }

        #endregion
    }
}
