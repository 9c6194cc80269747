/*
 * Builds the command that opens or continues a data import for a transaction, and reads back its
 * sector offset. The highspeed flag picks code 144 * 256 = 0x9000 (90 00) or 145 * 256 = 0x9100
 * (91 00). The constructor checks client id, transaction number and process type according to the
 * transaction type and stores the rest. FormatCommandBytes writes these values in a fixed order
 * after the command bytes, and GetResponseType wraps the reply in the nested Response.
 */
using System;
using NorleZo.Fiscalisation.Implementation.Shared.Swissbit;
using System.Collections.Generic;
using System.Text;

namespace NorleZo.Fiscalisation.Implementation.Germany.Tse.Swissbit.Commands
{
    public class TseCmdDataImportInitialize : TseCmdBase
    {
        private readonly TransactionType _transactionType;
        private readonly string _clientId;
        private readonly ulong _transactionNumber;
        private readonly ulong _processDataLength;
        private readonly ulong _processTypeLength;
        private readonly string _processType;

        public TseCmdDataImportInitialize(TransactionType transactionType,
            string clientId,
            ulong transactionNumber,
            ulong processDataLength,
            ulong processTypeLength,
            string processType,
            bool highspeed = true)
            : base(highspeed ? 144 * 256 : 145 * 256) // 1001 0000 0000 0000 / 1001 0001 0000 0000
        {
            if (string.IsNullOrEmpty(clientId))
                throw new ArgumentNullException(nameof(clientId));
            // The 30-character limit keeps the client id's length within the single byte written
            // before it.
            if (clientId.Length > 30)
                throw new ArgumentException("Length of clientId must not exceed 30 characters.");
            // Only a start is held to transaction number 0; other types accept any number.
            if (transactionType == TransactionType.TransactionStart && transactionNumber != 0)
                throw new ArgumentException($"At transaction type {TransactionType.TransactionStart} transaction number must be set to 0.");
            // Only non-start types check processType; FormatCommandBytes encodes it for every
            // type, writing a null value as empty.
            if (transactionType != TransactionType.TransactionStart && string.IsNullOrEmpty(processType))
                throw new ArgumentNullException(nameof(processType));
            // Allowed process types are matched by exact, case-sensitive string equality, and only
            // for non-start types; a start may carry any process type.
            if (transactionType != TransactionType.TransactionStart
                && processType != "Kassenbeleg-V1"
                && processType != "Bestellung-V1"
                && processType != "SonstigerVorgang")
                throw new ArgumentOutOfRangeException(nameof(processType), @"Possible types are ""Kassenbeleg - V1"", ""Bestellung - V1"" and ""SonstigerVorgang""");

            _transactionType = transactionType;
            _clientId = clientId;
            _transactionNumber = transactionNumber;
            _processDataLength = processDataLength;
            _processTypeLength = processTypeLength;
            _processType = processType;
        }

        public override TseCommandStatusResponse[] PossibleErrorCodes => new[]
        {
            TseCommandStatusResponse.UnspecifiedInternalProcessError, TseCommandStatusResponse.InvalidCommandSyntax,
            TseCommandStatusResponse.WrongStateSelfTestMustBeRunFirst,
            TseCommandStatusResponse.WrongStatePassedSelfTestRequired,
            TseCommandStatusResponse.WrongStateOnGoingDataImportMustBeFinished,
            TseCommandStatusResponse.WrongStateOnGoingFilteredExportMustBeFinished,
            TseCommandStatusResponse.WrongStateActiveCtssInterfaceRequired,
            TseCommandStatusResponse.WrongStateTseNotInitialized,
            TseCommandStatusResponse.WrongStateTseDecomissioned, TseCommandStatusResponse.TimeNotSet,
            TseCommandStatusResponse.SignaturesExceeded, TseCommandStatusResponse.InvalidParameter,
            TseCommandStatusResponse.ClientNotRegistered, TseCommandStatusResponse.GivenTransactionNotStarted,
            TseCommandStatusResponse.MaximumParallelTransactionsReached,
            TseCommandStatusResponse.OperationFailedNotEnoughRemainingCapacity
        };

        #region Public methods

        public override TseCommandResponse GetResponseType(byte[] payload)
        {
            return new Response(payload);
        }

        #endregion

        #region Protected methods

        protected override void FormatCommandBytes()
        {
            // The transaction type is written as its enum value cast to one byte.
            ByteStore.Add((byte)_transactionType);
            // A length byte is followed by the ASCII characters, so a 10-character client id gives
            // 0x0A followed by 10 bytes.
            ByteStore.Add(Convert.ToByte(_clientId.Length));
            ByteStore.AddRange(Encoding.ASCII.GetBytes(_clientId));
            ByteStore.AddRange(ByteArrayConverterBase.GetByteArrayFromNumber(_transactionNumber, false));
            ByteStore.AddRange(ByteArrayConverterBase.GetByteArrayFromNumber(_processDataLength, false));
            // The process type length is written as passed in; nothing here derives it from
            // processType itself.
            ByteStore.AddRange(ByteArrayConverterBase.GetByteArrayFromNumber(_processTypeLength, false));
            // A null process type, which only a start can reach, is written as zero bytes.
            ByteStore.AddRange(Encoding.ASCII.GetBytes(_processType ?? string.Empty));
            // A final zero value closes the parameters, encoded with the second argument true,
            // unlike the numbers before it.
            ByteStore.AddRange(ByteArrayConverterBase.GetByteArrayFromNumber(0UL, true));
        }

        #endregion

        #region Response

        /// <summary>
        /// Response object
        /// </summary>
        public class Response : TseCommandResponse
        {
            public Response(byte[] payload)
                : base(payload)
            {
            }

            /// <summary>
            /// Read from offset 7 of the reply, the same position Finalize uses for its transaction
            /// number.
            /// </summary>
            public ulong TransactionPayloadSectorOffset
            {
                get => GetLongFromByteArray(7, false);
            }
        }

        #endregion
    }
}
