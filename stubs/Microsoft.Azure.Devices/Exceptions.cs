// Stand-in for the exceptions of the Microsoft.Azure.Devices package (namespace
// Microsoft.Azure.Devices.Common.Exceptions), which is not served here.
using System;

namespace Microsoft.Azure.Devices.Common.Exceptions
{
    /// <summary>
    /// Only these five codes exist in this stub, while the service SDK's ErrorCode enum defines
    /// many more hub errors.
    /// </summary>
    public enum ErrorCode
    {
        InvalidErrorCode = 0,
        DeviceNotFound = 404001,
        DeviceNotOnline = 404103,
        DeviceAlreadyExists = 409001,
        ServerError = 500001,
    }

    public class IotHubException : Exception
    {
        public IotHubException(ErrorCode code, string message)
            : base(message)
        {
            Code = code;
        }

        public ErrorCode Code { get; }
    }

    public class DeviceAlreadyExistsException : IotHubException
    {
        public DeviceAlreadyExistsException(string deviceId)
            : base(ErrorCode.DeviceAlreadyExists, $"Device {deviceId} already registered")
        {
        }
    }

    public class DeviceNotFoundException : IotHubException
    {
        public DeviceNotFoundException(string deviceId)
            : base(ErrorCode.DeviceNotFound, $"Device {deviceId} is not registered")
        {
        }

        public DeviceNotFoundException(ErrorCode code, string message)
            : base(code, message)
        {
        }
    }

    public class ServerErrorException : IotHubException
    {
        public ServerErrorException(ErrorCode code, string message)
            : base(code, message)
        {
        }
    }
}
