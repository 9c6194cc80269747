/*
 * Holds a device id with its primary and secondary access keys, as plain settable strings.
 */
namespace NorleZo.Cloud.Shared.Server.Models.Iot
{
    /// <summary>
    /// DTO Iot device.
    /// </summary>
    public class IotDevice
    {
        public string Id { get; set; }

        public string PrimaryAccessKey { get; set; }

        public string SecondaryAccessKey { get; set; }
    }
}
