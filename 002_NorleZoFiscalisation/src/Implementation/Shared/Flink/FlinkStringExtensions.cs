using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;

namespace NorleZo.Common
{
    /// <summary>
    /// Text helpers the Flink receipt layout uses: fixed-width columns and item caption templates.
    /// </summary>
    public static class FlinkStringExtensions
    {
        /// <summary>
        /// Joins the texts, each right-aligned in its column width and cut to it, e.g.
        /// ("1.00", 6), (" = ", 3) gives "  1.00 = ".
        /// </summary>
        public static string GenerateFixLengthString(this (string Text, int Length)[] columns)
        {
            return string.Concat(columns.Select(c => c.Text.SubstringChecked(0, c.Length).PadLeft(c.Length)));
        }

        /// <summary>
        /// Replaces each {PropertyName} or {PropertyName:format} in the template by that property's value
        /// of the object (empty for null); names the object lacks stay as written.
        /// </summary>
        public static string MapProperties(this string template, object source)
        {
            if (string.IsNullOrEmpty(template) || source == null)
                return template;

            return Regex.Replace(template, @"\{(?<name>[A-Za-z_][A-Za-z0-9_]*)(:(?<format>[^}]*))?\}", match =>
            {
                var property = source.GetType().GetProperty(match.Groups["name"].Value, BindingFlags.Public | BindingFlags.Instance);
                if (property == null)
                    return match.Value;

                var value = property.GetValue(source);
                var format = match.Groups["format"].Success ? match.Groups["format"].Value : null;
                if (value is System.IFormattable formattable && format != null)
                    return formattable.ToString(format, null);
                return value?.ToString() ?? string.Empty;
            });
        }
    }
}
