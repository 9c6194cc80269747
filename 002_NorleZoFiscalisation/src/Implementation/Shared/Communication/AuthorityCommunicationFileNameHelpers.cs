/*
 * Builds and parses authority communication file names that start with a yyyyMMddHHmmss timestamp
 * prefix, and derives a year folder name from that prefix.
 */
using System;
using System.IO;

namespace NorleZo.Fiscalisation.Implementation.Shared.Communication
{
    public static class AuthorityCommunicationFileNameHelpers
    {
        /// <summary>
        /// Adds the given DateTime with the pattern 'yyyyMMddHHmmss_' to any given filename
        /// of the form '<prefix>_<numeric counter>.xml'
        /// </summary>
        /// <example>
        /// With given input file: "UR_1_00062.xml" and exemplary date 2023-08-21T07:42:38.199Z
        /// the function will return "20230821074238_UR_1_00062.xml".
        /// </example>
        public static string GetFileNameWithDateTimePrefix(string originalFileName, DateTime dateTime)
        {
            var onlyFilenameWithoutExtension = Path.GetFileNameWithoutExtension(originalFileName);
            var extensionWithLeadingDot = Path.GetExtension(originalFileName);
            // The fourteen digits have no separators, so prefixes sort lexically in time order and
            // can be read back with the exact format below.
            var datetimeFormatted = dateTime.ToString("yyyyMMddHHmmss");
            return $"{datetimeFormatted}_{onlyFilenameWithoutExtension}{extensionWithLeadingDot}";
        }

        public static DateTime? ExtractDateTimeFromFileName(string fileName)
        {
            string filenameWithoutExtension = Path.GetFileNameWithoutExtension(fileName);
            string[] parts = filenameWithoutExtension.Split('_');
            // At least one underscore is required: a name such as "report.xml" throws
            // FormatException. A name with underscores but no leading timestamp returns null
            // instead.
            if (parts.Length < 2)
            {
                throw new FormatException("Filename does not contain a valid datetime prefix.");
            }
            var dateTimeString = parts[0];
            if (DateTime.TryParseExact(dateTimeString, "yyyyMMddHHmmss", null, System.Globalization.DateTimeStyles.None, out DateTime dateTime))
            {
                return dateTime;
            }
            // For example, "UR_1_00062.xml" splits into "UR", "1" and "00062"; "UR" is not a
            // 14-digit stamp, so the result is null.
            return null;
        }

        /// <summary>
        /// Returns the four-digit year of the prefix as a string, or null when the first segment is
        /// not a timestamp; the FormatException from the parser passes through.
        /// </summary>
        public static string GetYearSubfolderFromFileName(string fileName)
        {
            DateTime? dateTime = ExtractDateTimeFromFileName(fileName);
            return dateTime?.Year.ToString();
        }
    }
}
