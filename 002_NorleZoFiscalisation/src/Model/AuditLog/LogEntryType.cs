/*
 * Audit log event codes, each with an explicit number and grouped by range, for example 100 to 126
 * for document types and 500 to 512 for application events. Because the numbers are explicit,
 * reordering members keeps every code, while editing a value changes that code.
 */
namespace NorleZo.Fiscalisation.Model.AuditLog
{
    public enum LogEntryType
    {
        /// <summary>
        /// Codes 1 to 11: reprint, suspend, resume and training mode switches on a document.
        /// </summary>
        DocumentReprintOther = 1,
        DocumentSuspend = 2,
        DocumentResume = 3,
        DocumentTrainingModeOn = 10,
        DocumentTrainingModeOff = 11,
        /// <summary>
        /// Codes 100 to 126: one code per kind of document.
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
        DocumentTypeOther = 120,
        DocumentTypeVoid = 121,
        DocumentTypeLongTermOrder = 122,
        DocumentTypePaymentConfirmation = 123,
        DocumentTypeCustomerOrder = 124,
        DocumentTypeInventory = 125,
        DocumentTypePurchase = 126,
        /// <summary>
        /// Codes 140 to 173: reprints, abandoning, cancelled or voided lines and updates within a
        /// document.
        /// </summary>
        DocumentReprintLongTermOrder = 140,
        DocumentReprintPaymentConfirmation = 141,
        DocumentAbandonLongTermOrder = 150,
        DocumentTraceUnprintedLongTermOrder = 151,
        DocumentCancelLine = 160,
        DocumentVoidLine = 161,
        DocumentUpdatePayment = 170,
        DocumentUpdateLongTermOrder = 171,
        DocumentUpdateLine = 172,
        DocumentUpdateTable = 173,
        /// <summary>
        /// Codes 200 to 211: drawer and printer availability events.
        /// </summary>
        DrawerOpen = 200,
        DrawerClose = 201,
        PrinterUnavailable = 210,
        PrinterAvailable = 211,
        /// <summary>
        /// Codes 400 to 410: user login, logout and rights changes.
        /// </summary>
        UserLogin = 400,
        UserLogout = 401,
        UserRightsChange = 410,
        /// <summary>
        /// Codes 500 to 512: application start and shutdown, updates, emergency mode and
        /// workstation changes.
        /// </summary>
        ApplicationStart = 500,
        ApplicationShutDown = 501,
        ApplicationUpdate = 502,
        ApplicationUpdateMinor = 503,
        ApplicationFiscalMiddlewareUpdate = 504,
        ApplicationEmergencyModeOn = 505,
        ApplicationEmergencyModeOff = 506,
        ApplicationInitialize = 510, // initialize cash register
        ApplicationAddWorkstation = 511,
        ApplicationDeleteWorkstation = 512,
        /// <summary>
        /// Codes 700 to 702: master data events.
        /// </summary>
        MasterDataItemPriceChange = 700,
        MasterDataItemPriceLookup = 701,
        MasterDataItemUpdateCompany = 702,
        TransferOwnership = 899,
        /// <summary>
        /// Codes 900 to 971: data integrity, sequence, import and export events.
        /// </summary>
        DataIntegrityBackupDatabase = 900,
        DataIntegrityRestoreDatabase = 901,
        DataIntegrityPurgeDatabase = 903,
        DataIntegrityPurgeEventLog = 904,
        DataIntegrityDataRecovery = 905,
        DataIntegrityForwardData = 910,
        DataIntegrityConsolidationComplete = 911,
        DataIntegrityFailure = 949,
        DataSequenceChange = 950,
        DataSequenceFailure = 951,
        DataImportExternal = 960,
        DataExportAccounting = 970,
        DataExportGeneric = 971,
        /// <summary>
        /// Codes 1000 to 1401: fiscal closings, reports, archives, journal export, signature keys
        /// and audits.
        /// </summary>
        FiscalPeriodClosingDay = 1000,
        FiscalPeriodClosingMonth = 1001,
        FiscalPeriodClosingYear = 1002,
        FiscalReportClosingDay = 1010,
        FiscalArchiveYear = 1100,
        FiscalArchiveIntermediate = 1101,
        FiscalJournalExport = 1200,
        FiscalSignatureUpdateKey = 1300,
        FiscalAudit = 1400,
        FiscalAuditFileTransfer = 1401,
        /// <summary>
        /// Code 10000 covers events that fit no other code.
        /// </summary>
        Other = 10000
    }
}
