/*
 * Describes one error entry; Newtonsoft.Json maps each camel-case JSON name onto its matching
 * string property.
 */
using Newtonsoft.Json;

namespace NorleZo.Fiscalisation.Implementation.Canada.Models;

public class ResponseError
{
   [JsonProperty("id")]
   public string Id { get; set; }

   [JsonProperty("message")]
   public string Message { get; set; }

   [JsonProperty("returnCode")]
   public string ReturnCode { get; set; }

   [JsonProperty("fiscalDocumentNumber")]
   public string FiscalDocumentNumber { get; set; }
}
