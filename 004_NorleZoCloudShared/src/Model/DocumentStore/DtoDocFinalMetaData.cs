/*
 * Holds closing metadata: the closing identifier and date, the end-of-day number, the terminal and
 * organisation ids, and a zip file name. The two numeric ids are nullable, so they can be left
 * unset.
 */
using System;

namespace NorleZo.Cloud.Shared.Model.DocumentStore
{
    public class DtoDocFinalMetaData
    {
        public long? DocFinalMetaDataId { get; set; }

        public int? DocTerminalId { get; set; }
        
        public short ClosingIdentifierNumber { get; set; }

        public DateTimeOffset? ClosingDate { get; set; }

        public int EndOfDayNumber { get; set; }

        public Guid TerminalId { get; set; }

        public Guid OrganisationId { get; set; }

        public string ZipFileName { get; set; }
    }
}
