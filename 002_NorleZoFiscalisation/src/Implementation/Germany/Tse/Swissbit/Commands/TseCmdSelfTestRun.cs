/*
 * Builds the command under code 0x4000 that carries a client id, using the same checks and
 * length-plus-ASCII encoding as the client registration commands.
 */
using System;
using System.Text;

namespace NorleZo.Fiscalisation.Implementation.Germany.Tse.Swissbit.Commands
{
    public class TseCmdSelfTestRun : TseCmdBase
    {
        private string _clientId;

        /// <summary>
        /// Null or empty throws ArgumentNullException, and more than 30 characters throws
        /// ArgumentException, so the id always fits one length byte.
        /// </summary>
        public TseCmdSelfTestRun(string clientId) : base(0x4000)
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
        /// Unlike most commands here, the list leaves out WrongStateSelfTestMustBeRunFirst and
        /// WrongStatePassedSelfTestRequired. Instead it has the firmware, CSP and RNG self-test
        /// failures and ClientNotRegistered.
        /// </summary>
        public override TseCommandStatusResponse[] PossibleErrorCodes
        {
            get
            {
                return new[]
                {
                    TseCommandStatusResponse.UnspecifiedInternalProcessError,
                    TseCommandStatusResponse.InvalidCommandSyntax,
                    TseCommandStatusResponse.WrongStateOnGoingDataImportMustBeFinished,
                    TseCommandStatusResponse.WrongStateOnGoingFilteredExportMustBeFinished,
                    TseCommandStatusResponse.InvalidParameter,
                    TseCommandStatusResponse.ClientNotRegistered,
                    TseCommandStatusResponse.SelfTestFwFailed,
                    TseCommandStatusResponse.SelfTestCspFailed,
                    TseCommandStatusResponse.SelfTestRngFailed
                };
            }
        }

        protected override void FormatCommandBytes()
        {
            // Example: "POS2" gives 04 50 4F 53 32, five bytes.
            ByteStore.Add(Convert.ToByte(_clientId.Length));
            ByteStore.AddRange(Encoding.ASCII.GetBytes(_clientId));
        }
    }
}
