/*
 * String names for the result files of transmission and validation, one each for success and
 * failure.
 */
namespace NorleZo.Cloud.Shared.Model.Implementation.Germany.Submission
{
    // ReSharper disable InconsistentNaming
    public static class Constants
    {
        public const string TRANSMISSION_SUCCESSFUL_FILE = "TransmissionSuccessfulFile";
        public const string TRANSMISSION_UNSUCCESSFUL_FILE = "TransmissionUnsuccessfulFile";
        public const string VALIDATION_SUCCESSFUL_FILE = "ValidationSuccessfulFile";
        public const string VALIDATION_UNSUCCESSFUL_FILE = "ValidationUnsuccessfulFile";

        /// <summary>
        /// Gathers all four names in a fixed order: transmission success, transmission failure,
        /// validation success, validation failure.
        /// </summary>
        public static readonly string[] TRANSMISSION_AND_VALIDATION_FILES = { TRANSMISSION_SUCCESSFUL_FILE, TRANSMISSION_UNSUCCESSFUL_FILE, VALIDATION_SUCCESSFUL_FILE, VALIDATION_UNSUCCESSFUL_FILE };
    }
    // ReSharper restore InconsistentNaming
}
