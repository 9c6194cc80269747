using System;

namespace NorleZo.Cloud.Shared.Model.ClientStatus
{
    public class ClientStatusDto
    {
        public Guid TerminalId { get; set; }

        /// <summary>
        /// Client DateTime. This part is always required even if the information cannot be gathered. In this
        /// situation just return DateTime.Now
        /// </summary>
        public DateTime ClientDateTime { get; set; }

        /// <summary>
        /// Offset in minutes to the server. Unsigned value. When recieved on the client then include calculation of the
        /// monorail server
        /// </summary>
        public int TotalMinutesOffset { get; set; }

        /// <summary>
        /// Server DateTime. This information will be acquired by the monorail server and can be omitted by the
        /// client 
        /// </summary>
        public DateTime ServerDateTime { get; set; }

        /// <summary>
        /// Count of the docuemnts that exist on the client side (waiting for transmit)
        /// </summary>
        public int DocumentsCount { get; set; }

        /// <summary>
        /// If the client has an open document. Here its the id of the open document
        /// </summary>
        public string HangingDocument { get; set; }

        /// <summary>
        /// Last document date (for unibook)
        /// </summary>
        public DateTime? LastDocumentDate { get; set; }

        /// <summary>
        /// Last document guid (for unibook)
        /// </summary>
        public Guid? LastDocumentGuid { get; set; }

        /// <summary>
        /// Last document date which was an EoD (for unibook)
        /// </summary>
        public DateTime? LastEoDDocumentDate { get; set; }

        /// <summary>
        /// These AC counters are nullable, so null means the value was not reported.
        /// </summary>
        public int? ACQueuedDocumentCount { get; set; }

        public int? ACSentDocumentCount { get; set; }

        public bool? ACHasLastFinishedDocumentError { get; set; }
    }
}
