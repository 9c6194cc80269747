/*
 * DateTime helpers: an inclusive range check, and truncation to whole seconds for DateTime and
 * DateTimeOffset.
 */
using System;

namespace NorleZo.Common
{
    public static class DateTimeExtension
    {
        public static bool Between(this DateTime currentValue, DateTime fromDate, DateTime tillDate)
        {
            // Both bounds are inclusive, so a value equal to fromDate or tillDate counts as
            // between.
            return currentValue >= fromDate && currentValue <= tillDate;
        }

        public static DateTime TruncateMilliseconds(this DateTime currentValue)
        {
            // Rebuilds the value from its parts down to seconds, which drops milliseconds and
            // finer ticks but keeps Kind; the offset overload keeps Offset.
            return new DateTime(currentValue.Year, currentValue.Month, currentValue.Day, currentValue.Hour,currentValue.Minute ,currentValue.Second, currentValue.Kind);
        }

        public static DateTimeOffset TruncateMilliseconds(this DateTimeOffset currentValue)
        {
            return new DateTimeOffset(currentValue.Year, currentValue.Month, currentValue.Day, currentValue.Hour, currentValue.Minute, currentValue.Second, currentValue.Offset);
        }
    }
}
