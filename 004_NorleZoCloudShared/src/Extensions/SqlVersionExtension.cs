/*
 * Turns version numbers into fixed-width text so that plain string comparison orders them
 * numerically. GetSqlCompareValue formats a Version in C#, and GetWhereValue builds a SQL
 * expression that formats a version column the same way, so both sides of a query comparison share
 * one format. Each of the four parts is left-padded with zeros to ten digits, for example 1.2.3
 * becomes 0000000001.0000000002.0000000003.0000000000.
 */
using System;
using System.Text;

namespace NorleZo.Cloud.Shared.Extensions
{
    public static class SqlVersionExtension
    {
        private const char PADDING_CHAR = '0';

        /// <summary>
        /// Ten digits hold any non-negative int, since int.MaxValue is 2147483647, so every part
        /// comes out exactly ten characters long.
        /// </summary>
        private const int PADDING_NUMBER = 10;

        /// <summary>
        /// Returns a compareable system.version-string representation of the version number
        /// </summary>
        /// <param name="version">The version.</param>
        /// <returns></returns>
        public static string GetSqlCompareValue(this Version version)
        {
            int revision = version.Revision;
            if (revision < 0) revision = 0;
            var build = version.Build;
            if (build < 0) build = 0;
            var minor = version.Minor;
            if (minor < 0) minor = 0;
            var compareBuilder = new StringBuilder();
            compareBuilder.Append(version.Major.ToString().PadLeft(PADDING_NUMBER, PADDING_CHAR) ?? "");
            compareBuilder.Append("." + minor.ToString().PadLeft(PADDING_NUMBER, PADDING_CHAR));
            compareBuilder.Append("." + build.ToString().PadLeft(PADDING_NUMBER, PADDING_CHAR));
            compareBuilder.Append("." + revision.ToString().PadLeft(PADDING_NUMBER, PADDING_CHAR));
            return compareBuilder.ToString();
        }

        /// <summary>
        /// In SQL these ten zeros are prepended and RIGHT(..., 10) then cuts back to ten
        /// characters, which matches PadLeft here.
        /// </summary>
        private static string _paddingValue = new string(PADDING_CHAR, PADDING_NUMBER);

        public static string GetWhereValue(this string fieldName)
        {
            var builder = new StringBuilder();
            // PARSENAME counts parts from the right, so 4 is major and 1 is revision; a null
            // column is treated as 0.0.0.0, and missing trailing parts are filled with .0.
            var value = $"ISNULL({fieldName}, '0.0.0.0')";
            var normalized = $"({value} + REPLICATE('.0', 3 - (LEN({value}) - LEN(REPLACE({value}, '.', '')))))";
            builder.Append($"CONCAT(RIGHT('{_paddingValue}' + PARSENAME({normalized}, 4), {PADDING_NUMBER})");
            builder.Append($", '.', RIGHT('{_paddingValue}' + PARSENAME({normalized}, 3), {PADDING_NUMBER})");
            builder.Append($", '.', RIGHT('{_paddingValue}' + PARSENAME({normalized}, 2), {PADDING_NUMBER})");
            builder.Append($", '.', RIGHT('{_paddingValue}' + PARSENAME({normalized}, 1), {PADDING_NUMBER}))");
            return builder.ToString();
        }
    }
}
