using Microsoft.Azure.Devices;
using Microsoft.Azure.Devices.Common.Exceptions;
using Microsoft.Extensions.Logging;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using NorleZo.Cloud.Shared.Server.Models.Iot;
using System;
using System.Threading.Tasks;

namespace NorleZo.Cloud.Shared
{
    /// <summary>
    /// Client for Azure IoT Hub Server for .Net Core.
    /// </summary>
    public class AzureIotHubServer : IIotHubServer, IDisposable
    {
        #region Private Fields

        private readonly string _iotHubConnection;
        private readonly ILogger _logger;
        private readonly RegistryManager _registryManager;
        private readonly ServiceClient _serviceClient;

        private bool _disposedValue;

        #endregion Private Fields

        #region Public Constructors

        /// <summary>
        /// Default constructor for <see cref="AzureIotHubServer"/>.
        /// </summary>
        /// <param name="logger">A logger implementation.</param>
        /// <param name="iotHubConnection">The iot hub connection.</param>
        public AzureIotHubServer(ILogger logger, string iotHubConnection)
        {
            _logger = logger ?? throw new ArgumentNullException(nameof(logger));
            // A null connection string is reported as an ArgumentException whose message is the
            // parameter name.
            _iotHubConnection = iotHubConnection ?? throw new ArgumentException(nameof(iotHubConnection));
            _registryManager = RegistryManager.CreateFromConnectionString(_iotHubConnection);
            _serviceClient = ServiceClient.CreateFromConnectionString(_iotHubConnection);
        }

        #endregion Public Constructors

        #region Destructor

        /// <summary>
        /// Destructor.
        /// </summary>
        ~AzureIotHubServer()
        {
            // Called from the finalizer with disposing false. It still disposes both clients,
            // because Dispose(bool) does not look at the flag.
            Dispose(false);
        }

        #endregion Destructor

        #region Public methods

        /// <summary>
        /// Checks if a device exists.
        /// </summary>
        /// <param name="deviceId">The device id.</param>
        /// <returns>(Device enabled, Device disconnected).</returns>
        public async Task<(bool, bool)> CheckDeviceExistsAsync(string deviceId)
        {
            // Any failure, such as a missing device or a network error, is reported the same as
            // "not enabled, not disconnected". Callers cannot tell an error apart from a disabled
            // device.
            try
            {
                var device = await _registryManager.GetDeviceAsync(deviceId).ConfigureAwait(false);
                if (device is null)
                {
                    return (false, false);
                }
                return (device.Status == DeviceStatus.Enabled, device.ConnectionState == DeviceConnectionState.Disconnected);
            }
            catch
            {
                return (false, false);
            }
        }

        /// <summary>
        /// Creates an Iot Device to the portal.
        /// </summary>
        /// <param name="deviceId">The iotDevice Id.</param>
        /// <returns>The <see cref="IotDevice"/> data.</returns>
        public async Task<IotDevice> CreateOrGetIotDeviceAsync(string deviceId)
        {
            if (string.IsNullOrEmpty(deviceId))
            {
                throw new ArgumentNullException(nameof(deviceId));
            }

            var device = new Device(deviceId);
            try
            {
                // Adding the device first and falling back to a lookup makes repeated calls return
                // the same device and its keys, instead of failing.
                device = await _registryManager.AddDeviceAsync(device);
            }
            catch (DeviceAlreadyExistsException)
            {
                _logger.LogWarning($"Iot Device with Id {deviceId} already exists.");
                device = await _registryManager.GetDeviceAsync(deviceId);
            }
            catch (Exception ex)
            {
                _logger.LogError($"Error at creating Iot Device with Id {deviceId}.", ex);
                throw;
            }

            return new IotDevice
            {
                Id = device.Id,
                PrimaryAccessKey = device.Authentication.SymmetricKey.PrimaryKey,
                SecondaryAccessKey = device.Authentication.SymmetricKey.SecondaryKey
            };
        }

        /// <summary>
        /// Deletes an Iot Device from the portal.
        /// </summary>
        /// <param name="deviceId">The iotDevice Id.</param>
        public async Task DeleteIotDeviceAsync(string deviceId)
        {
            if (string.IsNullOrEmpty(deviceId))
            {
                throw new ArgumentNullException(nameof(deviceId));
            }

            try
            {
                await _registryManager.RemoveDeviceAsync(deviceId);
            }
            catch (DeviceNotFoundException)
            {
                // A device that is already gone is only logged, so deleting a missing device
                // counts as success.
                _logger.LogError($"Iot Device with Id {deviceId} doesn't exist.");
            }
            catch (Exception ex)
            {
                _logger.LogError($"Error at deleting Iot Device with Id {deviceId}.", ex);
                throw;
            }
        }

        /// <summary>
        /// Calls a device method and gets the result.
        /// </summary>
        /// <typeparam name="T">The result class.</typeparam>
        /// <typeparam name="V">The payload data class.</typeparam>
        /// <param name="deviceId">The <see cref="IotDevice"/> id.</param>
        /// <param name="functionName">The <see cref="IotDevice"/> function name.</param>
        /// <param name="payloadJson">The <see cref="IotDevice"/> payload.</param>
        /// <returns>The <see cref="IotDevice"/> result.</returns>
        public async Task<(bool, V, string)> TryCallDeviceMethodAsync<T, V>(string deviceId, string functionName, T payloadJson)
        {
            if (string.IsNullOrEmpty(deviceId))
            {
                throw new ArgumentNullException(nameof(deviceId));
            }

            if (string.IsNullOrEmpty(functionName))
            {
                throw new ArgumentNullException(nameof(functionName));
            }

            bool success = false;
            V payloadResult = default;
            string message = null;
            // The device must answer within 30 seconds, otherwise the call fails and the failure
            // is handled in the catch block.
            CloudToDeviceMethod method = new CloudToDeviceMethod(functionName, TimeSpan.FromSeconds(30));
            // With a null payload, the method is invoked with no payload set.
            if (payloadJson != null)
            {
                var data = JsonConvert.SerializeObject(payloadJson);
                method.SetPayloadJson(data);
            }

            try
            {
                var methodResult = await _serviceClient.InvokeDeviceMethodAsync(deviceId, method);
                // Only status 200 counts as success. Any other status returns false with a null
                // message and a default result, and nothing is logged.
                if (methodResult.Status == 200)
                {
                    var jsonString = methodResult.GetPayloadAsJson();
                    payloadResult = JsonConvert.DeserializeObject<V>(jsonString);
                    success = true;
                }
            }
            catch (Exception ex)
            {
                // Failures are not rethrown. They come back to the caller as success false plus a
                // readable message.
                _logger.LogWarning(ex, $"Error at call device method");
                message = GetIotHubMessage(ex);
            }
            return (success, payloadResult, message);
        }

        #endregion Public methods

        #region Private methods

        /// <summary>
        /// Resolves an IoT Hub message of an Exception.
        /// </summary>
        /// <param name="ex">The Exception to Resolve.</param>
        /// <returns>The IoT Hub Message.</returns>
        private static string GetIotHubMessage(Exception ex)
        {
            if (ex == null)
            {
                return null;
            }

            try
            {
                // The exception message may hold JSON whose "Message" field holds more JSON with a
                // "message" field. If any step fails to parse, the raw exception message is
                // returned.
                var resultObject = JObject.Parse(ex.Message);
                if (resultObject["Message"] != null)
                {
                    var message = JObject.Parse(resultObject["Message"].ToString());
                    if (message["message"] != null)
                    {
                        return message["message"].ToString();
                    }
                }
            }
            catch { }

            return ex.Message;
        }

        #endregion Private methodss

        #region IDisposable Support

        /// <summary>
        /// Disposable implementation.
        /// </summary>
        /// <param name="disposing">Indicates if its disposing.</param>
        protected virtual void Dispose(bool disposing)
        {
            if (!_disposedValue)
            {
                // The _disposedValue flag makes repeated Dispose calls, or a Dispose followed by
                // the finalizer, release each client only once.
                _registryManager?.Dispose();
                _serviceClient?.Dispose();
                _disposedValue = true;
            }
        }

        /// <summary>
        /// Disposable Implementation.
        /// </summary>
        public void Dispose()
        {
            // Dieser Code wird hinzugefügt, um das Dispose-Muster richtig zu implementieren.
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        #endregion IDisposable Support
    }
}
