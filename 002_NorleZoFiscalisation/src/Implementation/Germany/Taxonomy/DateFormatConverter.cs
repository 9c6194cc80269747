/*
 * Newtonsoft ISO date converter whose format comes from its attribute argument, such as
 * yyyy-MM-dd.
 */
using Newtonsoft.Json.Converters;

namespace NorleZo.Fiscalisation.Implementation.Germany.Taxonomy
{
    public class DateFormatConverter : IsoDateTimeConverter
    {
        public DateFormatConverter(string format)
        {
            this.DateTimeFormat = format;
        }
    }
}
