/*
 * Plain data holder pairing a key and a secret with a caption and permission flags.
 */
namespace NorleZo.Common.Security.Model
{
    public class ApiKey
    {
        public string? Key { get; set; }
        public string? Secret { get; set; }
        public string? Caption { get; set; }
        public PortalPermission Permissions { get; set; }
    }
}
