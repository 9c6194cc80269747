/*
 * Builds the command under code 0x8400 for one client id. The constructor validates the id, and
 * FormatCommandBytes writes it as a length byte plus ASCII text. This is the same encoding the
 * register, deregister and self-test commands use.
 */
using System;
using System.Text;

namespace NorleZo.Fiscalisation.Implementation.Germany.Tse.Swissbit.Commands
{
    public class TseCmdGetLastTransactionResponse : TseCmdBase
    {
        private string _clientId;

        /// <summary>
        /// Null and empty both raise ArgumentNullException, and more than 30 characters raises
        /// ArgumentException. The limit also keeps the length byte in range.
        /// </summary>
        public TseCmdGetLastTransactionResponse(string clientId) : base(0x8400)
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

        /// <summary>
        /// Has the same list as TseCmdFetchCommandResponse, including NoLastTransactionToFetch.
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
                    TseCommandStatusResponse.WrongStatePassedSelfTestRequired,
                    TseCommandStatusResponse.WrongStateOnGoingDataImportMustBeFinished,
                    TseCommandStatusResponse.WrongStateOnGoingFilteredExportMustBeFinished,
                    TseCommandStatusResponse.WrongStateActiveCtssInterfaceRequired,
                    TseCommandStatusResponse.WrongStateTseNotInitialized,
                    TseCommandStatusResponse.WrongStateTseDecomissioned,
                    TseCommandStatusResponse.NoLastTransactionToFetch
                };
            }
        }

        protected override void FormatCommandBytes()
        {
            // Example: "KASSE01" gives 07 followed by its seven ASCII codes, eight bytes in all.
            ByteStore.Add(Convert.ToByte(_clientId.Length));
            ByteStore.AddRange(Encoding.ASCII.GetBytes(_clientId));
        }
    }
}
