/*
 * Lists the started transaction numbers for one client, skipping a given number of entries. The
 * constructor validates the client id the same way the other client commands do.
 * FormatCommandBytes writes the request under code 0x8500. The nested Response reads a count byte
 * followed by 8-byte transaction numbers.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace NorleZo.Fiscalisation.Implementation.Germany.Tse.Swissbit.Commands
{
    public class TseCmdListStartedTransactions : TseCmdBase
    {
        private readonly string _clientId;
        private readonly uint _skipTransactionOffset;

        /// <summary>
        /// skipTransactionOffset is unsigned, so it needs no negative check. For the id, null or
        /// empty throws ArgumentNullException, and more than 30 characters throws
        /// ArgumentException.
        /// </summary>
        public TseCmdListStartedTransactions(uint skipTransactionOffset, string clientId) : base(0x8500)
        {
            if (string.IsNullOrEmpty(clientId))
            {
                throw new ArgumentNullException(nameof(clientId));
            }

            if (clientId.Length > 30)
            {
                throw new ArgumentException("Length of clientId must not exceed 30 characters.");
            }

            _clientId = clientId;
            _skipTransactionOffset = skipTransactionOffset;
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
                    TseCommandStatusResponse.WrongStateOnGoingDataImportMustBeFinished,
                    TseCommandStatusResponse.WrongStateOnGoingFilteredExportMustBeFinished,
                    TseCommandStatusResponse.NotAuthorized,
                    TseCommandStatusResponse.InvalidParameter,
                    TseCommandStatusResponse.ClientNotRegistered,
                    TseCommandStatusResponse.ClientHasUnfinishedTransactions
                };
            }
        }

        /// <summary>
        /// Returns the nested Response, so callers can cast to
        /// ITseCmdListStartedTransactionsResponse.
        /// </summary>
        public override TseCommandResponse GetResponseType(byte[] payload)
        {
            return new Response(payload);
        }

        /// <summary>
        /// The order is the 4-byte offset (big-endian), then the length
        /// byte, then the ASCII id.
        /// </summary>
        protected override void FormatCommandBytes()
        {
            var offsetBytes = BitConverter.GetBytes(_skipTransactionOffset);
            if (BitConverter.IsLittleEndian)
                Array.Reverse(offsetBytes);
            ByteStore.AddRange(offsetBytes);
            ByteStore.Add(Convert.ToByte(_clientId.Length));
            ByteStore.AddRange(Encoding.ASCII.GetBytes(_clientId));
        }

        public interface ITseCmdListStartedTransactionsResponse : ITseCommandResponse
        {
            int Count { get; }
            List<ulong> TransactionList { get; }
        }

        public class Response : TseCommandResponse, ITseCmdListStartedTransactionsResponse
        {
            public Response(byte[] payload) : base(payload)
            {
            }

            /// <summary>
            /// The first payload byte, so it ranges from 0 to 255.
            /// </summary>
            public int Count => Payload[0];

            public List<ulong> TransactionList
            {
                get
                {
                    // The loop stops at whichever bound is reached first, i <= Count * 8 or i <
                    // 62. Count 3 visits i = 1, 9, 17 and returns three numbers. Any Count of 8 or
                    // more returns at most eight (i = 1 to 57), and Count 0 returns an empty list.
                    var retList = new List<ulong>();
                    for (var i = 1; i <= Count * 8 && i < 62; i += 8) //1 index for byte payload[0] with count, and max 8 transactionnumbers with 8 byte size each
                        retList.Add(BitConverter.ToUInt64(Payload.Skip(i).Take(8).Reverse().ToArray(), 0));

                    return retList;
                }
            }
        }
    }
}
