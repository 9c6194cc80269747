// Stand-in for the device model of the Microsoft.Azure.Devices package (Azure IoT Hub service SDK), which is
// not served here: a device identity with its status, connection state and symmetric keys.
namespace Microsoft.Azure.Devices
{
    public enum DeviceStatus
    {
        Enabled = 0,
        Disabled = 1,
    }

    public enum DeviceConnectionState
    {
        Disconnected = 0,
        Connected = 1,
    }

    public class SymmetricKey
    {
        public string PrimaryKey { get; set; }

        public string SecondaryKey { get; set; }
    }

    public class AuthenticationMechanism
    {
        public SymmetricKey SymmetricKey { get; set; } = new SymmetricKey();
    }

    public class Device
    {
        public Device(string id)
        {
            Id = id;
        }

        public string Id { get; }

        public DeviceStatus Status { get; set; } = DeviceStatus.Enabled;

        public DeviceConnectionState ConnectionState { get; set; } = DeviceConnectionState.Disconnected;

        public AuthenticationMechanism Authentication { get; set; } = new AuthenticationMechanism();
    }
}
