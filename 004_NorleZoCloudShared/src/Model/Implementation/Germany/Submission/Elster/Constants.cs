/*
 * Holds two fixed submission values; the ID stays a string so its leading zero survives.
 */
namespace NorleZo.Cloud.Shared.Model.Implementation.Germany.Submission.Elster
{
    public static class Constants
    {
        public const string RF_HERSTELLER_ID = "04295";
        public const string RF_DATENLIEFERANT = "NorleZo Software GmbH";
    }
}
