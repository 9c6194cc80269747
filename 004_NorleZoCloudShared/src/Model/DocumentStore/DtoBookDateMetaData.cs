/*
 * Pairs a client id with an optional book date, and has no logic.
 */
using System;

namespace NorleZo.Cloud.Shared.Model.DocumentStore
{
    public class DtoBookDateMetaData
    {
        public Guid ClientId { get; set; }

        public DateTimeOffset? BookDate { get; set; }
    }
}
