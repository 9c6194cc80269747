/*
 * Base for TSE text formats. FormatNumber renders cents as two-decimal invariant text (1234 gives
 * 12.34), and subclasses supply the separator.
 */
using Newtonsoft.Json;
using System.Globalization;

namespace NorleZo.Fiscalisation.Implementation.Germany.Tse.Model
{
    public abstract class TseRequestFormatBase
    {
        protected string FormatNumber(long number)
        {
            return ((decimal)number /100).ToString("0.00", CultureInfo.InvariantCulture);
        }

        protected abstract string Separator { get; }
    }
}
