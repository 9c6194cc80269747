// Stand-in for ServiceClient and direct-method types of the Microsoft.Azure.Devices package (Azure IoT Hub
// service SDK), which is not served here; IoT Hub can't be had, so no device is ever connected to it. A direct
// method call therefore gets the hub's answer for a device that is not online.
using System;
using System.Threading.Tasks;
using Microsoft.Azure.Devices.Common.Exceptions;

namespace Microsoft.Azure.Devices
{
    public class CloudToDeviceMethod
    {
        private string _payload;

        public CloudToDeviceMethod(string methodName, TimeSpan responseTimeout)
        {
            MethodName = methodName;
            ResponseTimeout = responseTimeout;
        }

        public string MethodName { get; }

        public TimeSpan ResponseTimeout { get; }

        public CloudToDeviceMethod SetPayloadJson(string json)
        {
            _payload = json;
            return this;
        }

        public string GetPayloadAsJson() => _payload;
    }

    public class CloudToDeviceMethodResult
    {
        public int Status { get; set; }

        public string Payload { get; set; }

        public string GetPayloadAsJson() => Payload;
    }

    public class ServiceClient : IDisposable
    {
        private readonly string _connectionString;

        private ServiceClient(string connectionString)
        {
            _connectionString = connectionString;
        }

        public static ServiceClient CreateFromConnectionString(string connectionString)
        {
            RegistryManager.GetHub(connectionString);
            return new ServiceClient(connectionString);
        }

        public Task<CloudToDeviceMethodResult> InvokeDeviceMethodAsync(string deviceId, CloudToDeviceMethod cloudToDeviceMethod)
        {
            if (!RegistryManager.GetHub(_connectionString).ContainsKey(deviceId))
            {
                throw new DeviceNotFoundException(deviceId);
            }

            throw new DeviceNotFoundException(ErrorCode.DeviceNotOnline,
                "{\"Message\":\"{\\\"errorCode\\\":404103,\\\"message\\\":\\\"Timed out waiting for device to connect.\\\"}\"}");
        }

        public void Dispose()
        {
        }
    }
}
