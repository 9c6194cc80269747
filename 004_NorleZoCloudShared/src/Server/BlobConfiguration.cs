/*
 * Blob settings. The SAS offsets are in seconds and default to -300 (five minutes earlier) and 600
 * (ten minutes later).
 */
namespace NorleZo.Cloud.Shared.Server
{
    public class BlobConfiguration
    {
        public string DefaultContainerName { get; set; }

        public int SasTimeStartsOnOffsetSeconds { get; set; } = -300;

        public int SasTimeExpiresOnOffsetSeconds { get; set; } = 600;

        public string CdnUrl { get; set; }
    }
}
