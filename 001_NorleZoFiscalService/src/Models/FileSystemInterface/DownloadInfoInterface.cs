/*
 * Plain data holder naming a client, a date range and a target folder for an archive download.
 */
using System;

namespace NorleZo.FiscalService.Models.FileSystemInterface
{
    public class DownloadInfoInterface
    {
        public Guid UniqueClientId { get; set; }
        public DateTime FromDate { get; set; }
        public DateTime TillDate { get; set; }
        public string DestinationFolder { get; set; }

    }
}
