/*
 * Numbers every audit log event type, grouped into ranges by area. Document events and types start
 * at 1, drawer events at 200, printer at 210, user at 400, application at 500 and master data at
 * 700. Ownership and data integrity start at 899, periodic closing at 1000, signature keys at
 * 1300, fiscal audit at 1400, and Other sits at 10000. All values are explicit, so a new entry
 * should take an unused number inside its group's range.
 */
using System.Runtime.Serialization;

namespace NorleZo.Fiscalisation.Model.AuditLog
{
    [DataContract]
    public enum LogEntryType
    {
        // Document Journal Events

        DocumentReprintOther = 1,
        DocumentSuspend = 2,
        DocumentResume = 3,
        DocumentTrainingModeOn = 10,
        DocumentTrainingModeOff = 11,
        // Document Types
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
        /// From 140 on, entries log actions on existing documents: reprints at 140, abandon and
        /// trace at 150, line cancel and void at 160, and updates at 170.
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

        // Drawer Journal Events

        DrawerOpen = 200,
        DrawerClose = 201,

        // Printer Journal Events

        PrinterUnavailable = 210,
        PrinterAvailable = 211,

        // User Journal Events

        UserLogin = 400,
        UserLogout = 401,
        UserRightsChange = 410,

        // Application Journal Events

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

        // Masterdata Journal Events

        MasterDataItemPriceChange = 700,
        MasterDataItemPriceLookup = 701,
        MasterDataItemUpdateCompany = 702,

        // Database Journal Events

        //Ownership
        TransferOwnership = 899,

        //Integrity
        DataIntegrityBackupDatabase = 900,
        DataIntegrityRestoreDatabase = 901,
        DataIntegrityPurgeDatabase = 903,
        DataIntegrityPurgeEventLog = 904,
        DataIntegrityDataRecovery = 905,

        //Forwarding
        DataIntegrityForwardData = 910,
        DataIntegrityConsolidationComplete = 911,

        /// <summary>
        /// Closes the integrity range, before the sequence events at 950.
        /// </summary>
        DataIntegrityFailure = 949,

        //Sequence / Counting
        DataSequenceChange = 950,
        DataSequenceFailure = 951,

        // Import / Export

        DataImportExternal = 960,
        DataExportAccounting = 970,
        DataExportGeneric = 971,

        // Periodic Closing Journal Events

        FiscalPeriodClosingDay = 1000,
        FiscalPeriodClosingMonth = 1001,
        FiscalPeriodClosingYear = 1002,
        FiscalReportClosingDay = 1010,
        FiscalArchiveYear = 1100,
        FiscalArchiveIntermediate = 1101,
        FiscalJournalExport = 1200,

        // Digital Security Journal Events

        FiscalSignatureUpdateKey = 1300,

        //Fiscal Audit

        FiscalAudit = 1400,
        FiscalAuditFileTransfer = 1401,

        // Sonstige Journal Events

        Other = 10000
    }
}
