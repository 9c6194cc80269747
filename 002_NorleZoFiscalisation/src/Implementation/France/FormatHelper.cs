namespace NorleZo.Fiscalisation.Implementation.France;
using System;
using System.Text;

public static class FormatHelper
{
    public static string FormatStatisticalClassificationIdentification(string value)
    {
        if (string.IsNullOrWhiteSpace(value))
        {
            return string.Empty;
        }

        // Split on a single space: any embedded space means the value is returned unchanged,
        // untrimmed.
        var split = value.Split(' ');
        // If value is already formatted, always return
        if (split.Length > 1)
        {
            return value;
        }

        // Reached only when there is no space, so this trims just other whitespace, such as tabs
        // or newlines.
        value = value.Trim(); // Trim directly if only one element present

        var finishedNumbers = false;
        var finishedLetters = false;

        var stringBuilder = new StringBuilder();

        // Puts a space before the first digit run and before the first letter that follows it,
        // e.g. "AB12C3" becomes "AB 12 C3".
        for (var i = 0; i < value.Length; i++)
        {
            var character = value[i];

            if (char.IsDigit(character) && !finishedNumbers)
            {
                finishedNumbers = true;

                // Add space only if it is not at the start
                if (i > 0)
                {
                    stringBuilder.Append(' ');
                }
            }

            if (char.IsLetter(character) && finishedNumbers && !finishedLetters)
            {
                finishedLetters = true;

                // Add space before first letter after the digits
                stringBuilder.Append(' ');
            }

            stringBuilder.Append(character);
        }

        return stringBuilder.ToString();
    }
}
