// Stand-in for DeviceClient and its message/method types of the Microsoft.Azure.Devices.Client package
// (Azure IoT Hub device SDK), which is not served here; IoT Hub can't be had. The client keeps its direct-method
// handlers and dispatches a call to them (InvokeMethodAsync). The hub is the IoT hub of the stand-in
// stubs/FiscalCloud, reached over HTTP at the host name given to Create ("host[:port]"): once a handler is set,
// the client fetches its direct-method calls from the hub and sends the answers back; events are sent to the hub,
// which keeps them. Requests carry a shared access signature made from the device key.
using System;
using System.Collections.Concurrent;
using System.Net;
using System.Net.Http;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json.Nodes;
using System.Threading;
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

        private readonly string _key;
        private readonly HttpClient _hub;
        private readonly CancellationTokenSource _closing = new CancellationTokenSource();
        private Task _receiving;

        private DeviceClient(string hostname, DeviceAuthenticationWithRegistrySymmetricKey authentication)
        {
            Hostname = hostname;
            DeviceId = authentication.DeviceId;
            _key = authentication.Key;
            _hub = new HttpClient { BaseAddress = new Uri("http://" + hostname + "/"), Timeout = TimeSpan.FromSeconds(60) };
        }

        public string Hostname { get; }

        public string DeviceId { get; }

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
                lock (_handlers)
                {
                    _receiving ??= Task.Run(_ReceiveMethodCallsAsync);
                }
            }

            return Task.CompletedTask;
        }

        public async Task SendEventAsync(Message message)
        {
            ArgumentNullException.ThrowIfNull(message);
            using var response = await _hub.SendAsync(_Request(HttpMethod.Post, $"devices/{DeviceId}/messages/events", new ByteArrayContent(message.GetBytes())));
            response.EnsureSuccessStatusCode();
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
            _closing.Cancel();
            _handlers.Clear();
        }

        /// <summary>
        /// Fetches the direct-method calls the hub holds for the device and answers each with its handler; an
        /// unreachable hub or a refused signature is tried again a little later.
        /// </summary>
        private async Task _ReceiveMethodCallsAsync()
        {
            while (!_closing.IsCancellationRequested)
            {
                try
                {
                    using var response = await _hub.SendAsync(_Request(HttpMethod.Get, $"devices/{DeviceId}/methods/pending", null), _closing.Token);
                    if (response.StatusCode == HttpStatusCode.NoContent)
                    {
                        continue;
                    }

                    response.EnsureSuccessStatusCode();
                    var call = JsonNode.Parse(await response.Content.ReadAsStringAsync())!.AsObject();
                    var payload = (string)call["payload"];
                    var result = await InvokeMethodAsync(new MethodRequest((string)call["methodName"], payload == null ? null : Encoding.UTF8.GetBytes(payload)));
                    var answer = new JsonObject { ["status"] = result.Status, ["payload"] = result.ResultAsJson };
                    using var sent = await _hub.SendAsync(_Request(HttpMethod.Post, $"devices/{DeviceId}/methods/{(string)call["requestId"]}/response",
                        new StringContent(answer.ToJsonString(), Encoding.UTF8, "application/json")), _closing.Token);
                }
                catch (OperationCanceledException) when (_closing.IsCancellationRequested)
                {
                    return;
                }
                catch (Exception)
                {
                    try
                    {
                        await Task.Delay(TimeSpan.FromSeconds(2), _closing.Token);
                    }
                    catch (OperationCanceledException)
                    {
                        return;
                    }
                }
            }
        }

        private HttpRequestMessage _Request(HttpMethod method, string path, HttpContent content)
        {
            var resource = $"{Hostname}/devices/{DeviceId}";
            var expiry = DateTimeOffset.UtcNow.AddHours(1).ToUnixTimeSeconds().ToString();
            var signature = Convert.ToBase64String(HMACSHA256.HashData(Convert.FromBase64String(_key), Encoding.UTF8.GetBytes(WebUtility.UrlEncode(resource) + "\n" + expiry)));
            var request = new HttpRequestMessage(method, path) { Content = content };
            request.Headers.TryAddWithoutValidation("Authorization",
                $"SharedAccessSignature sr={WebUtility.UrlEncode(resource)}&sig={WebUtility.UrlEncode(signature)}&se={expiry}");
            return request;
        }
    }
}
