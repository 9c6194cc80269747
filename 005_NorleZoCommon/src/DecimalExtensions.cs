using System;

namespace NorleZo.Common;

/// <summary>
/// Decimal helpers for money comparisons and scale checks.
/// </summary>
public static class DecimalExtensions
{
    /// <summary>
    /// Helper method which you can supply an allowed deviance and have it check whether the devience between 2 decimals are allowed.
    /// </summary>
    /// <param name="currentValue"></param>
    /// <param name="compareValue"></param>
    /// <param name="allowedDeviation"></param>
    /// <returns></returns>
    public static bool DeviationAllowed(this decimal? currentValue, decimal? compareValue, decimal allowedDeviation)
    {
        // Two nulls count as equal; exactly one null never matches.
        if (!currentValue.HasValue && !compareValue.HasValue) return true;
        if (!currentValue.HasValue || !compareValue.HasValue) return false;

        // Both values are rounded to 2 decimals first (banker's rounding by default), so 10.004
        // and 10.00 differ by 0.
        decimal diff = Math.Abs(Math.Round(currentValue.Value, 2) - Math.Round(compareValue.Value, 2));

        // The sign of allowedDeviation is ignored; the limit itself is allowed.
        if (diff > Math.Abs(allowedDeviation)) return false;

        return true;
    }

#pragma warning disable CS0419
    /// <summary>
    ///  Helper method to directly get the scale (decimalcount) for the decimal
    /// </summary>
    /// <param name="value"></param>
    /// <returns></returns>
    [Obsolete("Use Scale property upon .net7.")]
    public static int Scale(this decimal value)
    {
        // Dividing by 1 with 28 trailing zeros normalises away trailing zeros, so 1.50m reports
        // scale 1, not 2.
        decimal scale = (value / 1.0000000000000000000000000000m);

        // Byte 2 of the flags element of decimal.GetBits holds the scale.
        return BitConverter.GetBytes(decimal.GetBits(scale)[3])[2];
    }
#pragma warning restore CS0419

    /// <summary>
    /// Helper method to directly check if the scale (count of decimals) is not bigger then the check.
    /// </summary>
    /// <param name="value"></param>
    /// <param name="scale"></param>
    /// <returns></returns>
    public static bool Scale(this decimal value, uint scale)
    {
        // True when the value has no more decimals than scale, e.g. 1.25m with 2 is true and with
        // 1 is false.
        return Scale(value) <= scale;
    }
}
