/*
 * Builds a command under code 0x4200 that carries one client id. The constructor checks the id
 * once. FormatCommandBytes later writes it as a length byte followed by the id's ASCII bytes.
 */
using System;
using System.Text;

namespace NorleZo.Fiscalisation.Implementation.Germany.Tse.Swissbit.Commands
{
    public class TseCmdDeregisterClient : TseCmdBase
    {
        private readonly string _clientId;

        /// <summary>
        /// An empty string is rejected with ArgumentNullException, the same as null. An id longer
        /// than 30 characters throws ArgumentException, which also keeps the length within one byte
        /// for Convert.ToByte.
        /// </summary>
        public TseCmdDeregisterClient(string clientId) : base(0x4200)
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

        protected override void FormatCommandBytes()
        {
            // Example: "POS1" gives 04 50 4F 53 31. Encoding.ASCII writes one byte per char, so
            // the length byte always matches the number of bytes that follow.
            ByteStore.Add(Convert.ToByte(_clientId.Length));
            ByteStore.AddRange(Encoding.ASCII.GetBytes(_clientId));
        }
    }
}
