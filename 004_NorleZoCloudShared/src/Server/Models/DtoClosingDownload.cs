using System;

namespace NorleZo.Cloud.Shared.Server.Models
{
    /// <summary>
    /// DTO for closing download
    /// </summary>
    public class DtoClosingDownload
    {
        public Guid OrganisationId { get; set; }

        /// <summary>
        /// Both ids identify whose closing download the URL points to.
        /// </summary>
        public Guid ClientId { get; set; }

        public string DownloadUrl { get; set; }
    }
}
