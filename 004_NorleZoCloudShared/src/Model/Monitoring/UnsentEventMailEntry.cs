/*
 * Holds one event mail entry: an id, the technical contact principal, and the organisation, store
 * and terminal ids with their captions. Store and terminal also carry a number stored as text,
 * alongside the mail message and its creation time.
 */
using System;

namespace NorleZo.Cloud.Shared.Model.Monitoring
{
    public class UnsentEventMailEntry
    {
        public int Id { get; set; }
        
        public Guid TechnicalContactPrincipal { get; set; }

        public Guid OrganisationId { get; set; }

        public string OrganisationCaption { get; set; }

        public Guid StoreId { get; set; }

        public string StoreCaption { get; set; }

        public string StoreNumber { get; set; }

        public Guid TerminalId { get; set; }

        public string TerminalCaption { get; set; }

        public string TerminalNumber { get; set; }

        public string MailMessage { get; set; }

        public DateTimeOffset CreatedAt { get; set; }
    }
}
