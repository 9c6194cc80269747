using System;

namespace NorleZo.Common
{
    public static class DecimalExtensions
    {
        /// <summary>
        /// Both null counts as equal and exactly one null as unequal; otherwise both values are
        /// rounded to 2 places before comparing, so 1.004 and 1.001 match with zero deviation.
        /// </summary>
        public static bool DeviationAllowed(this decimal? currentValue, decimal? compareValue, decimal allowedDeviation)
        {
            if (!currentValue.HasValue && !compareValue.HasValue)
                return true;

            if (!currentValue.HasValue || !compareValue.HasValue)
                return false;

            /*--- round to 2 decimal digits ---*/
            decimal difference = Math.Abs(decimal.Round(currentValue.Value, 2) - decimal.Round(compareValue.Value, 2));

            // The sign of allowedDeviation is ignored, and a difference equal to it still passes:
            // 10.00 vs 10.05 with 0.05 returns true.
            if (difference > Math.Abs(allowedDeviation))
                return false;

            return true;
        }

        /// <summary>
        /// Returns the scale of a decimal value.
        /// Replaced by Scale implementation in .Net 7.
        /// </summary>
        [Obsolete("Use Scale property upon .net7.")]
        public static int Scale(this decimal value) => BitConverter.GetBytes(decimal.GetBits(value / 1.0000000000000000000000000000m)[3])[2];

        /// <summary>
        /// Returns true if the scale of the value is less or equal to the specified scale.
        /// </summary>
        public static bool Scale(this decimal value, uint scale) => Scale(value) <= scale;
    }
}
