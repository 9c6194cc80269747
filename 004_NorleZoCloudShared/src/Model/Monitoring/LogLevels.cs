/*
 * Log levels with fixed numbers: Error is 3 and Warning is 4, so comparing the numbers does not
 * rank Warning below Error.
 */
namespace NorleZo.Cloud.Shared.Model.Monitoring
{
    public enum LogLevels
    {
        Undefined = 0,
        Debug = 1,
        Information = 2,
        Error = 3,
        Warning = 4,
        Success = 5, // used by Germany
    }
}
