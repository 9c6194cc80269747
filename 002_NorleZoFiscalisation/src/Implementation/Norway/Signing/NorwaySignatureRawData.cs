using System.Globalization;

namespace NorleZo.Fiscalisation.Implementation.Norway.Signing;

/// <summary>
/// Builds the Norway FAF-2008 §2-5-4 character signature input:
///   previousSignature;date;time;sequentialNumber;totalGrossInclVat;totalNetExclVat
/// The output is what gets signed with SHA1withRSA and BASE64-encoded into the file.
/// </summary>
public static class NorwaySignatureRawData
{
    public const string PreviousSignatureSeed = "0";
    public const string SignerAlgorithm = "SHA1withRSA";

    /// <summary>
    /// Midpoints round away from zero, not to even, so 2.345 becomes 2.35 and -2.345 becomes -2.35.
    /// </summary>
    public static decimal RoundAmount(decimal value) => System.Math.Round(value, 2, System.MidpointRounding.AwayFromZero);

    /// <param name="previousSignature">Previous BASE64 signature for this outlet/legal-entity, or "0" for the first record.</param>
    /// <param name="date">Local date of the event.</param>
    /// <param name="time">Local time-of-day of the event.</param>
    /// <param name="sequentialNumber">Per-outlet sequential number.</param>
    /// <param name="totalGrossInclVat">Total gross (incl VAT).</param>
    /// <param name="totalNetExclVat">Total net (excl VAT).</param>
    public static string Build(string previousSignature, System.DateTime date, System.TimeSpan time, long sequentialNumber,
                               decimal totalGrossInclVat, decimal totalNetExclVat)
    {
        // A null or empty previous signature is treated as the first record in the chain, so the
        // seed "0" is used instead of an empty first field.
        var seed = string.IsNullOrEmpty(previousSignature) ? PreviousSignatureSeed : previousSignature;
        // Invariant culture keeps the separators fixed regardless of server locale; for example
        // "0;2024-01-05;09:07:03;12;125.00;100.00".
        return string.Join(";",
            seed,
            date.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture),
            time.ToString(@"hh\:mm\:ss", CultureInfo.InvariantCulture),
            sequentialNumber.ToString(CultureInfo.InvariantCulture),
            RoundAmount(totalGrossInclVat).ToString("0.00", CultureInfo.InvariantCulture),
            RoundAmount(totalNetExclVat).ToString("0.00", CultureInfo.InvariantCulture));
    }
}
