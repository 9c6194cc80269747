/*
 * Settings AzureServer reads: the fallback container, a CDN host for SAS links, and the SAS time
 * window.
 */
namespace NorleZo.Cloud.AzureBlob.Server
{
    public class BlobConfiguration
    {
        public string DefaultContainerName { get; set; }
        public string CdnUrl { get; set; }
        /// <summary>
        /// Negative, so a SAS starts 300 seconds before now.
        /// </summary>
        public int SasTimeStartsOnOffsetSeconds { get; set; } = -300;
        public int SasTimeExpiresOnOffsetSeconds { get; set; } = 600;
    }
}
