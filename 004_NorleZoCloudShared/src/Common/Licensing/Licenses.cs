/*
 * Groups license keys as string constants in two nested classes. The string values are what get
 * compared, not the field names. Because they are const, each value is copied into every assembly
 * that uses it, so changing one means rebuilding those callers.
 */
namespace NorleZo.Cloud.Shared.Common.Licensing
{
    public static class Licenses
    {
        /// <summary>
        /// Twenty per-country archive keys follow one pattern: the prefix CloudArchive plus a
        /// two-letter ISO 3166 country code, for example CloudArchiveAT.
        /// </summary>
        public static class AccessLicense
        {
            public const string CloudArchiveGermany = "CloudArchiveDE";
            public const string CloudArchiveAustria = "CloudArchiveAT";
            public const string CloudArchiveDenmark = "CloudArchiveDK";
            public const string CloudArchiveBulgaria = "CloudArchiveBG";
            public const string CloudArchiveFrance = "CloudArchiveFR";
            public const string CloudArchivePoland = "CloudArchivePL";
            public const string CloudArchiveSweden = "CloudArchiveSE";
            public const string CloudArchiveRomania = "CloudArchiveRO";
            public const string CloudArchiveSpain = "CloudArchiveES";
            public const string CloudArchiveLithuania = "CloudArchiveLT";
            public const string CloudArchiveSlovenia = "CloudArchiveSI";
            public const string CloudArchiveCroatia = "CloudArchiveHR";
            public const string CloudArchiveItaly = "CloudArchiveIT";
            public const string CloudArchiveSerbia = "CloudArchiveRS";
            public const string CloudArchiveHungary = "CloudArchiveHU";
            public const string CloudArchiveCanada = "CloudArchiveCA";
            public const string CloudArchiveSlovakia = "CloudArchiveSK";
            public const string CloudArchiveGreece = "CloudArchiveGR";
            public const string CloudArchiveNorway = "CloudArchiveNO";
            public const string CloudArchivePortugal = "CloudArchivePT";
            /// <summary>
            /// This is the common prefix of the twenty country keys above. A StartsWith test with
            /// it matches each of them but none of the non-archive keys below.
            /// </summary>
            public const string CloudArchiveStartsWith = "CloudArchive";
            public const string FonConnectionAustria = "FonConnectionAT";
            public const string DigitalReceiptStore = "DigitalReceiptStore";
            public const string DigitalReceiptData = "DigitalReceiptData";
            public const string GetConfiguration = "GetConfiguration";
            public const string CloudFiscalisation = "CloudFiscalisation";
            public const string SupportPackage = "SupportPackage";
            public const string SwissbitCloudProvisioning = "SwissbitCloudProvisioning";
            public const string SwissbitCloud2Provisioning = "SwissbitCloud2Provisioning";
            public const string FiskalyCloudProvisioning = "FiskalyCloudProvisioning";
            public const string Swissbit = "Swissbit";
            public const string SwissbitInitialization = "SwissbitInitialization";
            public const string AuditLog = "AuditLog";
            /// <summary>
            /// Values can differ from field names: BackupTwelveMonth holds Backup12Month and
            /// TseAnnouncement holds TssAnnouncement, so search by value when matching stored keys.
            /// </summary>
            public const string BackupTwelveMonth = "Backup12Month";
            public const string BackupWarning = "BackupWarning";
            public const string BackupCloud = "BackupCloud";
            public const string ClosingTrigger = "ClosingTrigger";
            public const string DocumentTrigger = "DocumentTrigger";
            public const string DocumentPush = "DocumentPush";
            public const string Warrify = "Warrify";
            public const string GaiCloud = "GaiCloud";
            public const string HamsterLicense = "HamsterLoyalty";
            public const string TseAnnouncement = "TssAnnouncement";
            public const string TseAutomaticChange = "TseAutomaticChange";

        }

        /// <summary>
        /// This is a separate key set from AccessLicense. DigitalReceiptLight begins with
        /// DigitalReceipt, so a prefix test for DigitalReceipt would also match it, along with the
        /// access keys DigitalReceiptStore and DigitalReceiptData.
        /// </summary>
        public static class License
        {
            public const string DigitalReceiptLight = "DigitalReceiptLight";
            public const string DigitalReceipt = "DigitalReceipt";
            /// <summary>
            /// Backup7 and Backup30 carry the day count in the value, unlike the access key
            /// Backup12Month.
            /// </summary>
            public const string Backup7 = "Backup7";
            public const string Backup30 = "Backup30";
            public const string TseChange = "TseChange";
        }
    }
}
