/*
 * Constants shared by authority communication code: a timestamp format for document names with a
 * matching regex, a Guid length, file extensions, cloud type tags and a response file name.
 */
namespace NorleZo.Fiscalisation.Constants
{
    /// <summary>
    /// Constants concerned during authority communication.
    /// </summary>
    public class AuthorityCommunicationConstants
    {
        /// <summary>
        /// 4+2+2+2+2+2+3 characters give 17 digits, which the regex below checks as a prefix only,
        /// since it has no end anchor.
        /// </summary>
        public const string DocumentDateFormat = "yyyyMMddHHmmssfff";
        public const string DocumentDateFormatRegexPattern = @"^\d{17}";
        /// <summary>
        /// Length of a Guid in its default hyphenated text form: 32 hex digits plus 4 hyphens.
        /// </summary>
        public const int GuidStringLength = 36;
        public const string RawFileExtension = ".raw";
        public const string ZipFileExtension = ".zip";
        public const string JsonFileExtension = ".json";
        public const string DelFileExtension = ".del";
        public const string JourFileExtension = ".jour";
        public const string CloudQueueType = "acqueue";
        public const string CloudDataType = "acdata";
        public const string CloudDoneType = "acdone";
        public const string CloudDeletedType = "acdeleted";
        public const string CloudJournalType = "acjour";

        public const string IntermediateResponseFileName = "response.raw";

        public AuthorityCommunicationConstants()
        {
        }
    }
}
