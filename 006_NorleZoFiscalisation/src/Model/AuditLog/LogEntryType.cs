namespace NorleZo.Fiscalisation.Model.AuditLog;

/// <summary>
/// Values are grouped into numeric ranges per area (documents below 200, hardware 200s, users 400s
/// and so on). New events should go into their area's range, and existing numbers must never
/// change.
/// </summary>
public enum LogEntryType
{
    #region Documents

    /// <summary>
    /// Zero is unused, so a default-initialized value matches no event.
    /// </summary>
    DocumentReprintOther = 1,
    DocumentSuspend = 2,
    DocumentResume = 3,

    DocumentTrainingModeOn = 10,
    DocumentTrainingModeOff = 11,

    /// <summary>
    /// The document type events occupy 100 to 126, with 111 to 118 unused. These values are
    /// separate from the DocumentType numbers.
    /// </summary>
    DocumentTypeSales = 100,
    DocumentTypeReturn = 101,
    DocumentTypeProforma = 102,
    DocumentTypeDelivery = 103,
    DocumentTypeTraining = 104,
    DocumentTypeWithDrawal = 105,
    DocumentTypePayOut = 106,
    DocumentTypePayIn = 107,
    DocumentTypeOpeningBalance = 108,
    DocumentTypeNullReceipt = 109,
    DocumentTypeInvoice = 110,
    DocumentTypeEndOfDay = 119,
    DocumentTypeOther = 120,
    DocumentTypeVoid = 121,
    DocumentTypeLongTermOrder = 122,
    DocumentTypePaymentConfirmation = 123,
    DocumentTypeCustomerOrder = 124,
    DocumentTypeInventory = 125,
    DocumentTypePurchase = 126,

    /// <summary>
    /// The reprint and duplicate events sit apart from DocumentReprintOther (value 1), which covers
    /// any other kind of reprint.
    /// </summary>
    DocumentReprintLongTermOrder = 140,
    DocumentReprintPaymentConfirmation = 141,
    DocumentReprintReceipt = 142,
    DocumentReprintInvoice = 143,
    DocumentReprintPreliminaryReceipt = 144,
    DocumentDuplicateReceipt = 145,
    DocumentDuplicateInvoice = 146,

    DocumentAbandonLongTermOrder = 150,
    DocumentTraceUnprintedLongTermOrder = 151,

    DocumentCancelLine = 160,
    DocumentVoidLine = 161,
    DocumentCancelDocument = 165,

    DocumentUpdatePayment = 170,
    DocumentUpdateLongTermOrder = 171,
    DocumentUpdateLine = 172,
    DocumentUpdateTable = 173,

    #endregion

    #region Hardware

    DrawerOpen = 200,
    DrawerClose = 201,

    PrinterUnavailable = 210,
    PrinterAvailable = 211,

    #endregion

    #region Users

    UserLogin = 400,
    UserLogout = 401,
    UserRightsChange = 410,

    #endregion

    #region Applications

    ApplicationStart = 500,
    ApplicationShutDown = 501,
    ApplicationUpdate = 502,
    ApplicationUpdateMinor = 503,
    ApplicationFiscalMiddlewareUpdate = 504,

    ApplicationEmergencyModeOn = 505,
    ApplicationEmergencyModeOff = 506,

    ApplicationInitialize = 510,
    ApplicationAddWorkstation = 511,
    ApplicationDeleteWorkstation = 512,

    ApplicationOfflineModeOn = 550,
    ApplicationOfflineModeOff = 551,

    #endregion

    #region Master data

    MasterDataItemPriceChange = 700,
    MasterDataItemPriceLookup = 701,
    MasterDataItemUpdateCompany = 702,


    #endregion Master data

    #region Explicit Ownership Transfer

    TransferOwnership = 899,

    #endregion

    #region Data Integrity

    DataIntegrityBackupDatabase = 900,
    DataIntegrityRestoreDatabase = 901,

    /// <summary>
    /// Value 902 is unused in this range.
    /// </summary>
    DataIntegrityPurgeDatabase = 903,
    DataIntegrityPurgeEventLog = 904,
    DataIntegrityDataRecovery = 905,
    DataIntegrityForwardData = 910,
    DataIntegrityConsolidationComplete = 911,

    DataIntegrityFailure = 949,

    #endregion

    #region Data Sequence

    DataSequenceChange = 950,
    DataSequenceFailure = 951,

    #endregion

    #region Imports/Exports

    DataImportExternal = 960,

    DataExportAccounting = 970,

    DataExportGeneric = 971,

    #endregion

    #region Fiscal Periods

    FiscalPeriodClosingDay = 1000,
    FiscalPeriodClosingMonth = 1001,
    FiscalPeriodClosingYear = 1002,

    #endregion

    #region Fiscal Report

    FiscalReportClosingDay = 1010,

    FiscalReportUserReport = 1050,

    FiscalErrorReceivedFromAuthorities = 1070,

    #endregion

    #region Technical Security

    FiscalArchiveYear = 1100,

    FiscalArchiveIntermediate = 1101,

    FiscalJournalExport = 1200,

    #endregion

    #region Cryptographic Security

    FiscalSignatureUpdateKey = 1300,

    #endregion

    #region Audit 

    FiscalAudit = 1400,
    FiscalAuditFileTransfer = 1401,

    FiscalUpdateAffiliation = 1450,

    #endregion

    /// <summary>
    /// Catch-all that lies far outside every area range.
    /// </summary>
    Other = 10000,

    // Named by the code but declared in no copy of this enum; numbered after the existing members.
    DataIntegrityError = 10001,
    DocumentCancelled = 10002,
    EndOfDay = 10003,
    HandlingAuditLog = 10004,
    ModulMajorVersionUpdged = 10005,
    ModulMinorVersionUpdged = 10006,
    ModuleIsSuccessfullyUpgraded = 10007,
    NegativeSale = 10008,
    PositiveSale = 10009,
    Reprint = 10010,
    ReprintNonFiscalClosing = 10011,
    ReprintOven = 10012,
    TrainingSale = 10013,
    CancellationReceiptNotInCloud = 10014, // used by Lithuania
    DocumentCancellationRequested = 10015, // used by Lithuania
    ServerNotAvailable = 10016, // used by Slovakia
    ServerNowOnline = 10017, // used by Slovakia
    EmptyRun = 10018, // used by Norway
    DuplicatePrinting = 10019, // used by Norway
    GrandZTotal = 10020, // used by Norway
    Z = 10021, // used by Norway
    Z_MEMID_IN = 10022, // used by Norway
    Z_MEMID_OUT = 10023, // used by Norway
    PriceCheck = 10024, // used by Denmark
    CloseSystem = 10025, // used by Denmark
    DocumentCopy = 10026, // used by Denmark
    CanadaWebSRMErrorPart = 10027, // used by Canada
    SRS_TrainingMode = 10028, // used by Canada
    SRS_NormalMode = 10029, // used by Canada
    SVS_ItemRemoval = 10030, // used by Canada
    SAF_T_PowerDown = 10031, // used by Canada
    SAF_T_PowerUp = 10032, // used by Canada
    SRS_SystemError = 10033, // used by Canada
    SRS_NormalCopyPrintingTransaction = 10034, // used by Canada
    SRS_CancellationVoided = 10035, // used by Canada
    SRS_ClientCopyReceipt = 10036, // used by Canada
    SRS_ClientCopyBill = 10037, // used by Canada
    SRS_CopyMerchantReceipt = 10038, // used by Canada
    SRS_CopyMerchantBill = 10039, // used by Canada
    SRS_DocumentCancellation = 10040, // used by Canada
    SAF_T_TraceLogin = 10041, // used by Canada
    SRS_UserReport = 10042, // used by Canada
}
