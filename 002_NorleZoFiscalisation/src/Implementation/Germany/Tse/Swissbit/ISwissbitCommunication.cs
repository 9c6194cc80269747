using System;
using System.IO;
using NorleZo.Fiscalisation.Implementation.Germany.Tse.Model;
using NorleZo.Fiscalisation.Implementation.Germany.Tse.Swissbit.Commands;
using static NorleZo.Fiscalisation.Implementation.Germany.Tse.Swissbit.Commands.TseCmdGetLogMessageCertificate;
using static NorleZo.Fiscalisation.Implementation.Germany.Tse.Swissbit.Commands.TseCmdListRegisteredClients;
using static NorleZo.Fiscalisation.Implementation.Germany.Tse.Swissbit.Commands.TseCmdListStartedTransactions;
using NorleZo.Fiscalisation.Implementation.Germany.Tse.Swissbit.Status;

namespace NorleZo.Fiscalisation.Implementation.Germany.Tse.Swissbit
{
    //
    // Summary:
    //     API used for communication with the TSE
    public interface ISwissbitCommunication
    {
        //
        // Summary:
        //     Executes a self-test.
        //
        // Parameters:
        //   clientId:
        //     unique identifier for central administration using a management system.
        TseCommandStatusResponse CommandSelfTestRun(string clientId);
        //
        // Summary:
        //     Authenticate the user with provided userId and pin.
        //
        // Parameters:
        //   userId:
        //     User Id.
        //
        //   pin:
        //     The secret pin.
        ITseCommandResponse CommandLogin(int userId, string pin, bool raiseException = false);
        //
        // Summary:
        //     Deauthenticate the user.
        //
        // Parameters:
        //   userId:
        //     User Id.
        TseCommandStatusResponse CommandLogout(int userId);
        //
        // Summary:
        //     Registers the client.
        //
        // Parameters:
        //   clientId:
        //     unique identifier for central administration using a management system.
        TseCommandStatusResponse CommandRegisterClient(string clientId);
        //
        // Summary:
        //     Enable TSE CTSS Interface.
        TseCommandStatusResponse CommandEnableCtssInterface();
        //
        // Summary:
        //     Perform TSE initialization.
        TseCommandStatusResponse CommandInitializeTse();
        //
        // Summary:
        //     Update TSE internal date and time.
        //
        // Parameters:
        //   timeStamp:
        //     New date and time to set.
        //
        //   raiseException:
        //     Set to true when an error should be raised
        TseCommandStatusResponse CommandUpdateTime(DateTimeOffset timeStamp, bool raiseException = false);
        //
        // Summary:
        //     After TAR-file export is successfully completed, the export process should be
        //     acknowledged with matching TAR-file size.
        //
        // Parameters:
        //   exportSize:
        //     Expected TAR-file size
        TseCommandStatusResponse CommandAcknowledgeExport(ulong exportSize);
        //
        // Summary:
        //     Deletes data confirmed as exported.
        TseCommandStatusResponse CommandDeleteExportedData();
        //
        // Summary:
        //     Retrieves the log message certificate.
        //
        // Parameters:
        //   dataOffset:
        //     Defines which sector of the certificate shall be transferred.
        ITseCmdGetLogMessageCertificateResponse CommandGetLogMessageCertificate(uint dataOffset);
        //
        // Summary:
        //     Retrieve client at offset.
        //
        // Parameters:
        //   clientOffset:
        //     Clients are numbered 0..N in order of registration.
        ITseCmdListRegisteredClientsResponse CommandListRegisteredClients(int clientOffset);
        //
        // Summary:
        //     Changes the PUK.
        //
        // Parameters:
        //   currentPuk:
        //     Current PUK.
        //
        //   newPuk:
        //     New PUK.
        TseCommandStatusResponse CommandChangePuk(string currentPuk, string newPuk);
        //
        // Summary:
        //     Change PIN for selected User ID.
        //
        // Parameters:
        //   userId:
        //     User ID.
        //
        //   currentPin:
        //     Current PIN for the User ID.
        //
        //   newPin:
        //     New PIN.
        TseCommandStatusResponse CommandChangePin(int userId, string currentPin, string newPin);
        //
        // Summary:
        //     Starts a transaction.
        //
        // Parameters:
        //   clientId:
        //     unique identifier for central administration using a management system.
        //
        //   processType:
        //     Process Type descriptor of a data.
        TseResponse StartTransaction(string clientId, string processType);
        //
        // Summary:
        //     Cancels a transaction.
        //
        // Parameters:
        //   clientId:
        //     unique identifier for central administration using a management system.
        //
        //   processType:
        //     Process Type descriptor of a data.
        TseResponse CancelTransaction(string clientId, int transactionNumber, int lastRevision, string processType);
        //
        // Summary:
        //     Finalizes transaction.
        //
        // Parameters:
        //   clientId:
        //     Unique identifier for central administration using a management system.
        //
        //   request:
        //     The previously created transaction.
        TseResponse FinishTransaction(string clientId, TseRequest request);
        //
        // Summary:
        //     List started transactions
        //
        // Parameters:
        //   skipTransactionOffset:
        //     Identifies, which transaction is the oldest in the response.
        //
        //   clientId:
        //     unique identifier for central administration using a management system.
        ITseCmdListStartedTransactionsResponse CommandListStartedTransactions(uint skipTransactionOffset, string clientId);
        //
        // Summary:
        //     Sets TSE into 'blank-state'.
        void FactoryReset();

        //
        // Summary:
        //     Updates firmware of the TSE.
        bool FirmwareUpdate(string clientId, string updateFile, Version newVersion, string adminPin = null);

        //
        // Summary:
        //     Returns the TSE certificate.
        byte[] GetTseCertificate();

        //
        // Summary:
        //     Gets the status of the TSE.
        ISwissbitStatus GetSwissbitStatus();

        /// <summary>
        /// This maps the device state onto TseStatus rather than ISwissbitStatus. The caller passes
        /// in the value it currently holds as tseStatus. setStatusConnected is a parameterless
        /// Action, so it can signal that a connection happened but carries no data back. The
        /// returned value is the result to keep.
        /// </summary>
        TseStatus GetTseStatus(Action setStatusConnected, TseStatus tseStatus);

        /// <summary>
        /// Exports all stored signed transactions as tar format to a stream.
        /// </summary>
        /// <returns>Length of stream</returns>
        ulong ExportFullTar(Stream exportStream);

        //
        // Summary:
        //     Gets or sets the TSE serial number.
        string TseSerial { get; set; }
        /// <summary>
        /// This is the object to lock on while working with this device. A sequence such as login,
        /// command and logout only stays together if every caller that touches the device locks on
        /// this same object. A caller that skips the lock is not excluded.
        /// </summary>
        object Lockobject { get; }
        bool IsInitialized { get; }
    }
}
