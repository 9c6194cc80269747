/*
 * Builds the command under code 0x4100 that registers one client id. The constructor checks the
 * id, and FormatCommandBytes writes a length byte followed by the id's ASCII bytes.
 */
using System;
using System.Text;

namespace NorleZo.Fiscalisation.Implementation.Germany.Tse.Swissbit.Commands
{
    public class TseCmdRegisterClient : TseCmdBase
    {
        private readonly string _clientId;

        /// <summary>
        /// Null and empty ids both throw ArgumentNullException, and ids over 30 characters throw
        /// ArgumentException. This guarantees a non-zero length byte of at most 30.
        /// </summary>
        public TseCmdRegisterClient(string clientId) : base(0x4100)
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
        /// Differs from the deregister list by having WrongStateChangedPinRequired and
        /// MaximumRegisteredClientsReached instead of the unregistered-client and
        /// unfinished-transaction codes.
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
                    TseCommandStatusResponse.NotAuthorized,
                    TseCommandStatusResponse.InvalidParameter,
                    TseCommandStatusResponse.WrongStateChangedPinRequired,
                    TseCommandStatusResponse.MaximumRegisteredClientsReached
                };
            }
        }

        protected override void FormatCommandBytes()
        {
            // Example: "A" gives 01 41. The count always equals the number of bytes that follow,
            // because Encoding.ASCII writes one byte per char.
            ByteStore.Add(Convert.ToByte(_clientId.Length));
            ByteStore.AddRange(Encoding.ASCII.GetBytes(_clientId));
        }
    }
}
