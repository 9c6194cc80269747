// Stand-in for DeviceClient and its message/method types of the Microsoft.Azure.Devices.Client package
// (Azure IoT Hub device SDK), which is not served here; IoT Hub can't be had. The client keeps its direct-method
// handlers and dispatches a call to them (InvokeMethodAsync, what the hub would deliver); events sent are kept
// on the client (SentEvents), not transmitted.
using System;
using System.Collections.Concurrent;
using System.Text;
using System.Threading.Tasks;

namespace Microsoft.Azure.Devices.Client
{
    public enum TransportType
    {
        Amqp = 0,
        Http1 = 1,
        Mqtt = 4,
    }

    public interface IAuthenticationMethod
    {
    }

    public class DeviceAuthenticationWithRegistrySymmetricKey : IAuthenticationMethod
    {
        public DeviceAuthenticationWithRegistrySymmetricKey(string deviceId, string key)
        {
            DeviceId = deviceId ?? throw new ArgumentNullException(nameof(deviceId));
            Key = key ?? throw new ArgumentNullException(nameof(key));
        }

        public string DeviceId { get; }

        public string Key { get; }
    }

    public class Message
    {
        private readonly byte[] _bytes;

        public Message(byte[] byteArray)
        {
            _bytes = byteArray ?? throw new ArgumentNullException(nameof(byteArray));
        }

        public byte[] GetBytes() => _bytes;
    }

    public class MethodRequest
    {
        public MethodRequest(string name, byte[] data)
        {
            Name = name;
            Data = data;
        }

        public string Name { get; }

        public byte[] Data { get; }

        public string DataAsJson => Data == null ? null : Encoding.UTF8.GetString(Data);
    }

    public class MethodResponse
    {
        public MethodResponse(int status)
        {
            Status = status;
        }

        public MethodResponse(byte[] result, int status)
        {
            Result = result;
            Status = status;
        }

        public int Status { get; }

        public byte[] Result { get; }

        public string ResultAsJson => Result == null ? null : Encoding.UTF8.GetString(Result);
    }

    public delegate Task<MethodResponse> MethodCallback(MethodRequest methodRequest, object userContext);

    public class DeviceClient : IDisposable
    {
        private readonly ConcurrentDictionary<string, (MethodCallback Handler, object UserContext)> _handlers =
            new ConcurrentDictionary<string, (MethodCallback, object)>();

        private DeviceClient(string hostname, DeviceAuthenticationWithRegistrySymmetricKey authentication)
        {
            Hostname = hostname;
            DeviceId = authentication.DeviceId;
        }

        public string Hostname { get; }

        public string DeviceId { get; }

        /// <summary>
        /// The events sent through this client, oldest first.
        /// </summary>
        public ConcurrentQueue<Message> SentEvents { get; } = new ConcurrentQueue<Message>();

        public static DeviceClient Create(string hostname, IAuthenticationMethod authenticationMethod, TransportType transportType)
        {
            if (string.IsNullOrEmpty(hostname))
            {
                throw new ArgumentNullException(nameof(hostname));
            }

            if (authenticationMethod is not DeviceAuthenticationWithRegistrySymmetricKey symmetricKey)
            {
                throw new ArgumentException("Only symmetric-key authentication is supported.", nameof(authenticationMethod));
            }

            return new DeviceClient(hostname, symmetricKey);
        }

        public Task SetMethodHandlerAsync(string methodName, MethodCallback methodHandler, object userContext)
        {
            if (methodHandler == null)
            {
                _handlers.TryRemove(methodName, out _);
            }
            else
            {
                _handlers[methodName] = (methodHandler, userContext);
            }

            return Task.CompletedTask;
        }

        public Task SendEventAsync(Message message)
        {
            SentEvents.Enqueue(message ?? throw new ArgumentNullException(nameof(message)));
            return Task.CompletedTask;
        }

        /// <summary>
        /// Dispatches a direct-method call to the handler registered for its name; without one the answer is
        /// 501 (not implemented), as the device SDK answers.
        /// </summary>
        public Task<MethodResponse> InvokeMethodAsync(MethodRequest methodRequest)
        {
            if (!_handlers.TryGetValue(methodRequest.Name, out var entry))
            {
                return Task.FromResult(new MethodResponse(501));
            }

            return entry.Handler(methodRequest, entry.UserContext);
        }

        public void Dispose()
        {
            _handlers.Clear();
        }
    }
}
