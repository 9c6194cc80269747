// Stand-in for RegistryManager of the Microsoft.Azure.Devices package (Azure IoT Hub service SDK), which is
// not served here; IoT Hub itself can't be had. The device registry is held in memory, one per connection
// string, for the life of the process.
using System;
using System.Collections.Concurrent;
using System.Security.Cryptography;
using System.Threading.Tasks;
using Microsoft.Azure.Devices.Common.Exceptions;

namespace Microsoft.Azure.Devices
{
    public class RegistryManager : IDisposable
    {
        private static readonly ConcurrentDictionary<string, ConcurrentDictionary<string, Device>> _hubs =
            new ConcurrentDictionary<string, ConcurrentDictionary<string, Device>>();

        private readonly ConcurrentDictionary<string, Device> _devices;

        private RegistryManager(ConcurrentDictionary<string, Device> devices)
        {
            _devices = devices;
        }

        internal static ConcurrentDictionary<string, Device> GetHub(string connectionString)
        {
            if (string.IsNullOrEmpty(connectionString))
            {
                throw new ArgumentNullException(nameof(connectionString));
            }

            return _hubs.GetOrAdd(connectionString, _ => new ConcurrentDictionary<string, Device>());
        }

        public static RegistryManager CreateFromConnectionString(string connectionString)
        {
            return new RegistryManager(GetHub(connectionString));
        }

        /// <summary>
        /// The device, or null when the registry has none with that id.
        /// </summary>
        public Task<Device> GetDeviceAsync(string deviceId)
        {
            _devices.TryGetValue(deviceId, out var device);
            return Task.FromResult(device);
        }

        /// <summary>
        /// Registers the device; keys not given are generated, as the hub does.
        /// </summary>
        public Task<Device> AddDeviceAsync(Device device)
        {
            var keys = device.Authentication.SymmetricKey;
            keys.PrimaryKey ??= Convert.ToBase64String(RandomNumberGenerator.GetBytes(32));
            keys.SecondaryKey ??= Convert.ToBase64String(RandomNumberGenerator.GetBytes(32));
            if (!_devices.TryAdd(device.Id, device))
            {
                throw new DeviceAlreadyExistsException(device.Id);
            }

            return Task.FromResult(device);
        }

        public Task RemoveDeviceAsync(string deviceId)
        {
            if (!_devices.TryRemove(deviceId, out _))
            {
                throw new DeviceNotFoundException(deviceId);
            }

            return Task.CompletedTask;
        }

        public void Dispose()
        {
        }
    }
}
