/*
 * Identifies one blob by container and blob name, together with its organisation and client ids.
 */
using System;

namespace NorleZo.Cloud.Shared.Server.Models
{
    public class DtoTriggerBlobEvent
    {
        public Guid OrganisationId { get; set; }

        public Guid ClientId { get; set; }

        public string ContainerName { get; set; }

        public string BlobName { get; set; }
    }
}
