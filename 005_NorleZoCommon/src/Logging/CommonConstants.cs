/*
 * Shared logging limits: the recent-message cache size and the file write interval.
 */
namespace NorleZo.Common.Logging;

internal class CommonConstants
{
    internal const short LOG_CACHE_SIZE = 1000;
    internal const short LOG_WRITE_INTERVAL = 5000; // 5 seconds
}
