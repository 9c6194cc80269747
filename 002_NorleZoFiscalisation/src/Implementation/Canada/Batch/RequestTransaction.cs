/*
 * JSON request part with the current transaction under "transActu" and a batch under "transLot",
 * each omitted when null.
 */
using System.Collections.Generic;
using Newtonsoft.Json;
using NorleZo.Fiscalisation.Implementation.Canada.Model;

namespace NorleZo.Fiscalisation.Implementation.Canada.Batch;

public class RequestTransaction
{
    public RequestTransaction()
    {
        // Starts empty so callers can add items directly; an empty list is still serialized, since
        // only null is ignored.
        TransactionLot = new List<Transaction>();
    }

    [JsonProperty("transActu", NullValueHandling = NullValueHandling.Ignore)]
    public Transaction CurrentTransaction { get; set; }

    [JsonProperty("transLot", NullValueHandling = NullValueHandling.Ignore)]
    public List<Transaction> TransactionLot { get; set; }
}
