/*
 * Requests the registered client ids starting at an offset, then parses them. The constructor
 * rejects negative offsets. FormatCommandBytes sends the offset as four big-endian bytes under
 * code 0x4300. The nested Response reads a count byte followed by fixed 31-byte id slots.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace NorleZo.Fiscalisation.Implementation.Germany.Tse.Swissbit.Commands
{
    public class TseCmdListRegisteredClients : TseCmdBase
    {
        private readonly int _clientOffset;

        public TseCmdListRegisteredClients(int clientOffset) : base(0x4300)
        {
            // Because negatives throw, only 0 to int.MaxValue ever reach the payload, so the
            // signed int is written with its top bit clear.
            if (clientOffset < 0)
            {
                throw new ArgumentOutOfRangeException(nameof(clientOffset), "Clientoffset must be greater or equal zero.");
            }

            _clientOffset = clientOffset;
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
                    TseCommandStatusResponse.NotAuthorized
                };
            }
        }

        /// <summary>
        /// Returns the nested Response, which implements ITseCmdListRegisteredClientsResponse.
        /// </summary>
        public override TseCommandResponse GetResponseType(byte[] payload)
        {
            return new Response(payload);
        }

        /// <summary>
        /// The int's 4 bytes are sent big-endian.
        /// </summary>
        protected override void FormatCommandBytes()
        {
           var offsetBytes = BitConverter.GetBytes(_clientOffset);
           if (BitConverter.IsLittleEndian)
               Array.Reverse(offsetBytes);
           ByteStore.AddRange(offsetBytes);
        }

        public interface ITseCmdListRegisteredClientsResponse : ITseCommandResponse
        {
            int ClientCount { get; }
            List<string> Clients { get; }
        }

        public class Response : TseCommandResponse, ITseCmdListRegisteredClientsResponse
        {
            public Response(byte[] payload) : base(payload)
            {
            }

            /// <summary>
            /// Taken straight from the first payload byte, so it ranges from 0 to 255.
            /// </summary>
            public int ClientCount => Payload[0];

            public List<string> Clients
            {
                get
                {
                    // The loop visits i = 1, 32, 63, ... 435, fifteen slots in all, whatever
                    // ClientCount is. A payload that ends early yields empty slots instead of
                    // throwing.
                    var clients = new List<byte[]>();
                    for (var i = 1; i < 466; i += 31) //1 index for byte payload[0] with client count, and max 15 client id with 31 byte size each (30 byte + separator)
                        clients.Add(Payload.Skip(i).Take(31).ToArray());

                    // Each slot is cut at its first zero byte, and then only the first ClientCount
                    // ids are kept. For example, count 2 with slots "POS1\0..." and "POS2\0..."
                    // gives ["POS1", "POS2"]. A count above 15 still yields at most fifteen ids.
                    return clients
                        .Select(s => Encoding.ASCII.GetString(s.TakeWhile(x => x > 0).ToArray()))
                        .Take(ClientCount).ToList();
                }
            }
        }
    }
}
