namespace NorleZo.Fiscalisation.Implementation.Germany.Tse.Swissbit.Commands;

/// <summary>
/// Values are explicit and sparse, for example 4108 follows 4106 and 4099 is absent. Never renumber
/// members or insert one between existing codes. NotSupported is -1, and ExecutionSuccessful is 0.
/// </summary>
public enum TseCommandStatusResponse
{
    //
    // Summary:
    //     Not supported in this TSE.
    NotSupported = -1,
    //
    // Summary:
    //     Command was executed successfully.
    ExecutionSuccessful = 0,
    //
    // Summary:
    //     Unspecified internal processing failure occurred.
    UnspecifiedInternalProcessError = 4097,
    //
    // Summary:
    //     TSE time not set or date is outside of certificate validity period.
    TimeNotSet = 4098,
    NoTransactionInProgress = 4100,
    //
    // Summary:
    //     Command had an invalid syntax.
    InvalidCommandSyntax = 4101,
    //
    // Summary:
    //     During the ongoing transaction the amount of data collected for the final transaction
    //     log was too short.
    NotEnoughDataWrittenDuringTransaction = 4102,
    //
    // Summary:
    //     One or more of submitted parameter is not valid.
    InvalidParameter = 4103,
    GivenTransactionNotStarted = 4104,
    MaximumParallelTransactionsReached = 4105,
    //
    // Summary:
    //     Secure Element's certificate expired.
    CertificateExpired = 4106,
    //
    // Summary:
    //     There are no transactions in the logging memory.
    NoLastTransactionToFetch = 4108,
    WrongStateOnGoingDataImportMustBeFinished = 4109,
    //
    // Summary:
    //     All available TSE-Signatures were used.
    SignaturesExceeded = 4110,
    //
    // Summary:
    //     Given user cannot be authenticated - check if user has rights to run this command.
    NotAuthorized = 4111,
    //
    // Summary:
    //     No more clients could be registered.
    MaximumRegisteredClientsReached = 4112,
    //
    // Summary:
    //     If not previously registered.
    ClientNotRegistered = 4113,
    FailedToDeleteDataNotCompletelyExported = 4114,
    //
    // Summary:
    //     There are some unfinished transactions for the client.
    ClientHasUnfinishedTransactions = 4115,
    //
    // Summary:
    //     There are some unfinished transactions in this TSE.
    TseContainsUnfinishedTransactions = 4116,
    //
    // Summary:
    //     There is nothing to fetch. Perform another command that generates a response.
    WrongStateNoCommandResponseToFetch = 4117,
    //
    // Summary:
    //     Trying to execute any command other than "getFilteredTarFileExport".
    WrongStateOnGoingFilteredExportMustBeFinished = 4118,
    //
    // Summary:
    //     No space left to store transaction data.
    OperationFailedNotEnoughRemainingCapacity = 4119,
    WrongStateChangedPukRequired = 4176,
    WrongStateChangedPinRequired = 4177,
    WrongStateActiveCtssInterfaceRequired = 4179,
    WrongStateSelfTestMustBeRunFirst = 4180,
    WrongStatePassedSelfTestRequired = 4181,
    FirmwareUpdateIntegrityCheckFailed = 4193,
    FirmwareUpdateDecryptionFailed = 4194,
    FirmwareUpdateWrongFormat = 4196,
    FirmwareUpdateInternalError = 4197,
    FirmwareUpdateDowngradeProhibited = 4199,
    WrongStateTseAlreadyInitialized = 4349,
    WrongStateTseDecomissioned = 4350,
    WrongStateTseNotInitialized = 4351,
    /// <summary>
    /// The retry codes are consecutive from 4352 to 4358. Remaining retries equal the value minus
    /// 4352, so 4355 means 3 retries left.
    /// </summary>
    AuthenticationFailedRemainingRetries0 = 4352,
    AuthenticationFailedRemainingRetries1 = 4353,
    AuthenticationFailedRemainingRetries2 = 4354,
    AuthenticationFailedRemainingRetries3 = 4355,
    AuthenticationFailedRemainingRetries4 = 4356,
    AuthenticationFailedRemainingRetries5 = 4357,
    AuthenticationFailedRemainingRetries6 = 4358,
    PinIsBlocked = 4609,
    //
    // Summary:
    //     Given user is not authenticated.
    GivenUserIsNotAuthenticated = 4610,
    /// <summary>
    /// The self-test failure codes step by 16: 4864, 4880, 4896.
    /// </summary>
    SelfTestFwFailed = 4864,
    SelfTestCspFailed = 4880,
    SelfTestRngFailed = 4896,
    /// <summary>
    /// The firmware update error codes step by 256: 5120, 5376, 5632.
    /// </summary>
    FirmwareUpdateBaseFwUpdateError = 5120,
    FirmwareUpdateFwExtensionUpdateError = 5376,
    FirmwareUpdateCspUpdateError = 5632,
    FilteredExportNoExportInProgress = 8193,
    FilteredExportNoNewDataKeepPolling = 8194,
    FilteredExportNoMatchingEntries = 8195,
    //
    // Summary:
    //     Command not found.
    CommandNotFound = 61440,
    /// <summary>
    /// 65280 is 0xFF00, and CommandNotFound is 0xF000. These are the two highest codes.
    /// </summary>
    SignatureCreationError = 65280
}
