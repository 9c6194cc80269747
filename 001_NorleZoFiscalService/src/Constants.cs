/*
 * Shared constants, here the status report interval in minutes.
 */
namespace NorleZo.FiscalService;
internal static class Constants
{
    public const double STATUS_REPORT_INTERVAL_IN_MIN = 5.0;
}
