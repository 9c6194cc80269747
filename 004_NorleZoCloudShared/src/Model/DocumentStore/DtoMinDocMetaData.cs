/*
 * Holds a document's metadata: the row id, the document GUID, the zip and actual file names, the
 * closing date, the end-of-day number, the client and organisation ids, and whether a fiscal
 * response exists.
 */
using System;

namespace NorleZo.Cloud.Shared.Model.DocumentStore
{
    public class DtoMinDocMetaData
    {
        public long DocMetaDataId { get; set; }

        public Guid DocumentGuid { get; set; }

        public string ZipFileName { get; set; }

        public string ActualFileName { get; set; }

        public DateTimeOffset? ClosingDate { get; set; }

        public int EndOfDayNumber { get; set; }

        public Guid ClientId { get; set; }

        public Guid OrganisationId { get; set; }

        public bool HasFiscalResponse { get; set; }
    }
}
