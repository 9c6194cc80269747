/*
 * Builds a command (code 0x8000) that sets the device clock, sending the time as Unix seconds in
 * an eight-byte big-endian field. The parameterless constructor uses the current local time. The
 * other constructor checks the year before storing the value, and FormatCommandBytes does the
 * conversion when the bytes are written.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using NorleZo.Fiscalisation.Implementation.Shared.Swissbit;

namespace NorleZo.Fiscalisation.Implementation.Germany.Tse.Swissbit.Commands
{
    public class TseCmdUpdateTime : TseCmdBase
    {
        private readonly DateTimeOffset _timeStamp;

        /// <summary>
        /// The current time is captured when the command object is created, not when it is sent.
        /// </summary>
        public TseCmdUpdateTime() : this(DateTimeOffset.Now)
        {

        }

        public TseCmdUpdateTime(DateTimeOffset timeStamp) : base(0x8000)
        {
            // Years before 1970 would give negative Unix seconds, which the unsigned field written
            // later cannot hold.
            if (timeStamp.Year < 1970)
                throw new ArgumentOutOfRangeException(nameof(timeStamp), "Timestamp must be after the year 1970.");

            _timeStamp = timeStamp;
        }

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
                TseCommandStatusResponse.NotAuthorized,
                TseCommandStatusResponse.CertificateExpired,
                TseCommandStatusResponse.OperationFailedNotEnoughRemainingCapacity,
                TseCommandStatusResponse.SignatureCreationError,
                };
            }
        }

        protected override void FormatCommandBytes()
        {
            // ToUnixTimeSeconds counts from the UTC epoch whatever the offset is; 100 seconds past
            // the epoch is sent as 00 00 00 00 00 00 00 64.
            var timeToSend = BitConverter.GetBytes((ulong)_timeStamp.ToUnixTimeSeconds());

            // Reversing on little-endian hosts puts the most significant byte first.
            if (BitConverter.IsLittleEndian)
                timeToSend = timeToSend.Reverse().ToArray();

            ByteStore.AddRange(timeToSend);
        }
    }
}
