/*
 * Names the groups for log entries; Undefined = 0 is the unset default.
 */
namespace NorleZo.Cloud.Shared.Model.Monitoring
{
    public enum LogGroups
    {
        Undefined = 0,
        TseReplacement = 1,
        PushConfiguration = 2,
        Configuration = 3,
        Event = 4,
        TSE = 5, // used by Germany
    }
}
