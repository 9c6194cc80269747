using Newtonsoft.Json.Converters;

namespace NorleZo.Fiscalisation.Attributes
{
    /// <summary>
    /// Reads and writes enum values by their EnumMember value (e.g. "[0] = Item") or name; numbers
    /// are read too.
    /// </summary>
    public class JsonEnumConverter : StringEnumConverter
    {
    }
}
