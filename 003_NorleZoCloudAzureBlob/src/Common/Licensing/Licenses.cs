/*
 * Groups license identifiers as string constants in two nested static classes, AccessLicense and
 * License, so code can compare against named values instead of repeating literals.
 */
namespace NorleZo.Cloud.AzureBlob.Common.Licensing
{
    /// <summary>
    /// Being const, these values are copied into each calling assembly at compile time, so changing
    /// one means rebuilding those callers as well.
    /// </summary>
    public static class Licenses
    {
        public static class AccessLicense
        {
            // CloudArchive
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
            /// <summary>
            /// Each country constant above is this value plus a two-letter suffix, so a prefix
            /// check against it matches all of them; a new country entry must keep that prefix to
            /// be matched too.
            /// </summary>
            public const string CloudArchiveStartsWith = "CloudArchive";

            // FonID
            public const string FonConnectionAustria = "FonConnectionAT";

            // Base
            public const string DigitalReceiptStore = "DigitalReceiptStore";

            public const string GetConfiguration = "GetConfiguration";

            public const string SupportPackage = "SupportPackage";
            public const string SwissbitCloudProvisioning = "SwissbitCloudProvisioning";
            public const string FiskalyCloudProvisioning = "FiskalyCloudProvisioning";
            public const string Swissbit = "Swissbit";
            public const string SwissbitInitialization = "SwissbitInitialization";

            //Audit log & Backup
            public const string AuditLog = "AuditLog";
            /// <summary>
            /// The field name spells out the number, but the stored value uses the digits "12", and
            /// only the value counts in string comparisons.
            /// </summary>
            public const string BackupTwelveMonth = "Backup12Month";
            public const string BackupWarning = "BackupWarning";
            public const string BackupCloud = "BackupCloud";
        }

        /// <summary>
        /// Holds a separate set of identifiers; none of its values repeats a value in
        /// AccessLicense.
        /// </summary>
        public static class License
        {
            public const string DigitalReceiptLight = "DigitalReceiptLight";
            public const string DigitalReceipt = "DigitalReceipt";
            public const string Backup7 = "Backup7";
            public const string Backup30 = "Backup30";
        }
    }
}
