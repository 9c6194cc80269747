using System.Collections.Generic;
using System.Text.RegularExpressions;

namespace NorleZo.Common.Linq
{
    public static class RegexFilterExtension
    {
        /// <summary>
        /// The values that match the pattern, each with the values of the two named groups.
        /// </summary>
        public static IEnumerable<(string, string, string)> FilterByGroupValue(this IEnumerable<string> values, string pattern, string groupName1, string groupName2)
        {
            var regex = new Regex(pattern);
            foreach (var value in values)
            {
                var match = regex.Match(value);
                if (match.Success)
                {
                    yield return (value, match.Groups[groupName1].Value, match.Groups[groupName2].Value);
                }
            }
        }
    }
}
