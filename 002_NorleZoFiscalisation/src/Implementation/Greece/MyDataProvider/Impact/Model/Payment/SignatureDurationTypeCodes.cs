/*
 * Signature duration codes, written to JSON by member name, e.g. H_24.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace NorleZo.Fiscalisation.Implementation.Greece.MyDataProvider.Impact.Model.Payment;

[JsonConverter(typeof(StringEnumConverter))]
public enum SignatureDurationTypeCodes
{
    H_24,
    H_2

}
