/*
 * Outer JSON envelope nesting a RequestTransaction under "reqTrans", created up front so a new
 * wrapper already holds an empty lot.
 */
using Newtonsoft.Json;
using NorleZo.Fiscalisation.Implementation.Canada.Model;

namespace NorleZo.Fiscalisation.Implementation.Canada.Batch;

public class TransactionPayloadWrapper
{
    [JsonProperty("reqTrans", NullValueHandling = NullValueHandling.Ignore)]
    public RequestTransaction RequestTransaction { get; set; }

    public TransactionPayloadWrapper()
    {
        RequestTransaction = new RequestTransaction();
    }
}
