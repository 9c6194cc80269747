namespace NorleZo.Cloud.Shared.Model.Monitoring
{
    /// <summary>
    /// What a monitoring log entry reports; Undefined is the zero default.
    /// </summary>
    public enum LogTypes
    {
        Undefined = 0,
        UsbStickStatus = 1,
        BackupError = 2,
        OpenTransactionStatus = 3,
        Start = 4,
        Finish = 5,
        ConfigSuccessfullyUpdated = 6,
        EoDIsNeeded = 7,
        ConfigurationPush = 8,
        ConfigurationUpdate = 9,
        TseReplacementPostponed = 10, // used by Germany
        TseReplacementStarted = 11, // used by Germany
        TseReplaced = 12, // used by Germany
        WarningMessage = 13, // used by Germany
        TseHardwareCheck = 14, // used by Germany
        ClientConfiguration = 15, // used by Germany
    }
}
