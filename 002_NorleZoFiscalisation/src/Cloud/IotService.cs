/*
 * Manages Azure IoT Hub device clients for each fiscal client id. The listener registrations and
 * SendMessage share these clients. The two Add…Listener methods create or reuse a device client,
 * register a direct-method handler, store the callback and cloud credentials, and then may run an
 * initial sync. Each direct-method handler finds its entry through the Guid passed as user
 * context, answers 200 at once, and does the work on a background task. Printer images are
 * mirrored as local files downloaded through CloudConnector. Dispose disposes every stored device
 * client.
 */
using System.Collections.Concurrent;
using System.Text;
using Microsoft.Azure.Devices.Client;
using Microsoft.Extensions.Logging;
using Newtonsoft.Json;
using NorleZo.Cloud.Shared.Model.Iot;
using NorleZo.Common.Extensions;
using NorleZo.Common.Security;
using NorleZo.Fiscalisation.Entities;
using NorleZo.Fiscalisation.Model;
using NorleZo.Fiscalisation.Model.ClientStatus;
using NorleZo.Fiscalisation.Model.Helper;

namespace NorleZo.Fiscalisation.Cloud;

public class IotService : IDisposable
{
    private readonly ILogger _logger;
    /// <summary>
    /// One entry per client id holds both listener callbacks and shares a single device client
    /// between them.
    /// </summary>
    private readonly ConcurrentDictionary<Guid, IotServiceClientUpdates> _clients = new();
    private readonly string _localStorageBasePath;

    public IotService(ILogger logger, string localStoragePath)
    {
        if (logger == null)
        {
            throw new ArgumentNullException();
        }

        if (String.IsNullOrEmpty(localStoragePath))
        {
            throw new ArgumentOutOfRangeException(nameof(localStoragePath));
        }
        _localStorageBasePath = Path.Combine(localStoragePath);
        // Only the base directory is created here. The per-client image folders under it are
        // created when first needed, by _GetImageFullFileName.
        if (!Directory.Exists(_localStorageBasePath))
        {
            Directory.CreateDirectory(_localStorageBasePath);
        }
        _logger = logger;
    }

    public void AddImageUpdatedClientListener(Guid uniqueClientId, string accessKey, string cloudApiKey,
        string cloudApiSecret, Action<string, int> callbackAction)
    {
        // Without an access key no device can authenticate, so registration is skipped without
        // logging.
        if (string.IsNullOrEmpty(accessKey))
        {
            return;
        }
        // A client that already has an image callback is not registered again, so the first
        // callback stays in place.
        if (this._clients.ContainsKey(uniqueClientId) && this._clients[uniqueClientId].CallbackImageUpdateAction != null)
        {
            return;
        }
        IotServiceClientUpdates iotClient = null;
        if(this._clients.ContainsKey(uniqueClientId))
        {
            iotClient = this._clients[uniqueClientId];
        }
        else
        {
            // The stored access key is encrypted. It is decrypted with a key that
            // TrustedFiscalModule supplies for this client id, which yields the symmetric device
            // key.
            string primaryAuthKey =
                PasswordEncryption.DecryptPasswordString(accessKey, TrustedFiscalModule.GetExternalCertificateKeySecHelper(uniqueClientId));
            var authenticationWithRegistrySymmetricKey = new DeviceAuthenticationWithRegistrySymmetricKey(uniqueClientId.ToString(), primaryAuthKey);
            // The device id is the client Guid as a string, and the client connects over MQTT to
            // the shared hub host.
            var deviceClient = DeviceClient.Create(NorleZoCloudUrl.IotHost, authenticationWithRegistrySymmetricKey, TransportType.Mqtt);
            iotClient = new IotServiceClientUpdates
            {
                UniqueClientId = uniqueClientId,
                IotClient = deviceClient
            };
        }
        // This blocks until registration completes. The Guid passed as user context is how the
        // handler finds this entry in _clients again.
        iotClient.IotClient.SetMethodHandlerAsync("ImageUpdated", _HandleImageUpdatedAsync, uniqueClientId).ConfigureAwait(false).GetAwaiter().GetResult();
        iotClient.CallbackImageUpdateAction = callbackAction;
        iotClient.CloudApiKey = cloudApiKey;
        iotClient.CloudApiSecret = cloudApiSecret;
        // exists is only set when AddOrUpdate replaces a different entry for the key. The initial
        // image sync therefore runs whenever this listener is first attached to the client.
        bool exists = false;
        this._clients.AddOrUpdate(uniqueClientId, iotClient, (clientId, oldClient) =>
        {
            exists = oldClient != null && !ReferenceEquals(oldClient, iotClient);
            return iotClient;
         });
        if (!exists)
        {
            this._InitImageUpdate(iotClient);
        }
    }

    public void AddPushConfigurationClientListener(Guid uniqueClientId, string accessKey, string cloudApiKey,
        string cloudApiSecret, Action<string, string, CommandExecutionParameter> callbackAction)
    {
        if (string.IsNullOrEmpty(accessKey))
        {
            return;
        }
        else if (this._clients.ContainsKey(uniqueClientId ) && this._clients[uniqueClientId].CallbackConfigurationUpdateAction != null)
        {
            return;
        }
        IotServiceClientUpdates iotClient = null;
        if (this._clients.ContainsKey(uniqueClientId))
        {
            iotClient = this._clients[uniqueClientId];
        }
        else
        {
            string primaryAuthKey = PasswordEncryption.DecryptPasswordString(accessKey, TrustedFiscalModule.GetExternalCertificateKeySecHelper(uniqueClientId));
            var authenticationWithRegistrySymmetricKey = new DeviceAuthenticationWithRegistrySymmetricKey(uniqueClientId.ToString(), primaryAuthKey);
            var deviceClient = DeviceClient.Create(NorleZoCloudUrl.IotHost, authenticationWithRegistrySymmetricKey, TransportType.Mqtt);
            iotClient = new IotServiceClientUpdates
            {
                UniqueClientId = uniqueClientId,
                IotClient = deviceClient
            };
        }
        iotClient.IotClient.SetMethodHandlerAsync("PushConfiguration", this._HandlePushConfigurationAsync, uniqueClientId).ConfigureAwait(false).GetAwaiter().GetResult();
        iotClient.CallbackConfigurationUpdateAction = callbackAction;
        iotClient.CloudApiKey = cloudApiKey;
        iotClient.CloudApiSecret = cloudApiSecret;
        bool exists = false;
        this._clients.AddOrUpdate(uniqueClientId, iotClient, (clientId, oldClient) =>
        {
            // Unlike the image listener, this is true even when the stored entry is the same
            // object. So the init step runs only when this call inserted a new entry.
            exists = oldClient != null;
            return iotClient;
        });
        if (!exists)
        {
            this._InitPushConfiguration(iotClient);
        }
    }
    /// <summary>
    /// A client that is not registered gets a new device client created only for this send. It is
    /// not stored, and is disposed after the send.
    /// </summary>
    public void SendMessage(Guid uniqueClientId, string accessKey, object message)
    {
        // A blank key means nothing is sent and nothing is logged.
        if (string.IsNullOrWhiteSpace(accessKey))
        {
            return;
        }
        DeviceClient deviceClient = null;
        bool ownsClient = false;
        if (_clients.ContainsKey(uniqueClientId))
        {
            // A registered client's device client belongs to _clients, so it is reused here and
            // not disposed after the send.
            deviceClient = _clients[uniqueClientId].IotClient;
        }
        else
        {
            string primaryAuthKey = PasswordEncryption.DecryptPasswordString(accessKey, TrustedFiscalModule.GetExternalCertificateKeySecHelper(uniqueClientId));
            var authenticationWithRegistrySymmetricKey = new DeviceAuthenticationWithRegistrySymmetricKey(uniqueClientId.ToString(), primaryAuthKey);
            deviceClient = DeviceClient.Create(NorleZoCloudUrl.IotHost, authenticationWithRegistrySymmetricKey, TransportType.Mqtt);
            ownsClient = true;
        }

        var messageString = JsonConvert.SerializeObject(message);
        var messageBytes = new Message(Encoding.UTF8.GetBytes(messageString));

        try
        {
            // A send failure is logged together with the serialized message and then swallowed, so
            // the caller cannot tell whether the send succeeded.
            deviceClient.SendEventAsync(messageBytes).ConfigureAwait(false).GetAwaiter().GetResult();
        }
        catch (Exception e)
        {
            _logger.LogError(e, $"{nameof(SendMessage)} for {uniqueClientId} Message: {messageString}");
        }
        finally
        {
            if (ownsClient)
            {
                deviceClient.Dispose();
            }
        }
    }

    #region Private

    /// <summary>
    /// Fetches the cloud's printer image list and reconciles image slots 0 to 9 with local files. A
    /// slot is downloaded when its file is missing or its MD5 differs from FileHash, and a slot
    /// absent from the list has its file deleted. Example: a list with OrderId 0 and 3 checks slots
    /// 0 and 3 and deletes any files for slots 1, 2 and 4 to 9. A null list leaves all files
    /// untouched. Exceptions here reach the caller of AddImageUpdatedClientListener.
    /// </summary>
    private void _InitImageUpdate(IotServiceClientUpdates client)
    {
        using var connector = new CloudConnector(this._logger, accessUserId: nameof(IotService));
        connector.Authenticate(client.CloudApiKey, client.CloudApiSecret);
        List<PrinterImageFile> printerImages = connector.Get<List<PrinterImageFile>>($"configuration/it/clientConfiguration/{client.UniqueClientId}/printerImages");
        if (printerImages != null)
        {
            // Images whose OrderId falls outside 0 to 9 are never looked at.
            for (int i = 0; i < 10; i++)
            {
                var file = _GetImageFullFileName(client.UniqueClientId, i, this._localStorageBasePath);
                var printerImage = printerImages.FirstOrDefault( f => f.OrderId == i );
                if (printerImage != null)
                {
                    if (!File.Exists(file) || !printerImage.FileHash.Equals(File.ReadAllBytes(file).GetMd5Hash()))
                    {
                        _UpdateFile(connector, _logger, i, client.UniqueClientId, client.CallbackImageUpdateAction, this._localStorageBasePath);
                    }
                }
                else 
                {
                    if (File.Exists(file))
                    {
                        File.Delete(file);
                    }
                }
            }
        }
    }

    /// <summary>
    /// A payload that fails to deserialize returns 404 with the exception text. Otherwise the hub
    /// gets 200 before the download runs, so the response says nothing about whether the download
    /// succeeded.
    /// </summary>
    private async Task<MethodResponse> _HandleImageUpdatedAsync(MethodRequest methodRequest, object userContext)
    {
        IotServiceClientUpdates client = _clients[(Guid)userContext];
        try
        {
            var imageChanged = JsonConvert.DeserializeObject<IotConfigurationImageChanged>(methodRequest.DataAsJson);
            Task.Run(() => { _InvokeImageChangedCallback(client, _logger, imageChanged, this._localStorageBasePath); });
        }
        catch (Exception ex)
        {
            return new MethodResponse(Encoding.UTF8.GetBytes(ex.Message), 404);
        }
        return new MethodResponse(200);
    }

    /// <summary>
    /// Builds the path &lt;base&gt;/&lt;clientId&gt;/PrinterImages/&lt;order&gt;.bmp, for example
    /// 3.bmp for order 3, and creates the folder if it does not exist.
    /// </summary>
    private static string _GetImageFullFileName(Guid uniqueClientId, int order, string localstoragePath)
    {
        string path = Path.Combine(localstoragePath, uniqueClientId.ToString(), "PrinterImages");
        if (!Directory.Exists(path))
        {
            Directory.CreateDirectory(path);
        }
        return Path.Combine(path, $"{order}.bmp");
    }

    /// <summary>
    /// Downloads to a sibling "work" file and then copies it over the target, so a failed download
    /// never leaves a half-written image. The callback gets the full path and order only after the
    /// copy. A 404 from the cloud deletes the local copy. Any other failure keeps the existing
    /// file.
    /// </summary>
    private static void _UpdateFile(CloudConnector cloudConnector, ILogger logger, int order, Guid uniqueClientId, Action<string, int> callbackFunc, string localstoragePath)
    {
        var file = _GetImageFullFileName(uniqueClientId, order, localstoragePath);
        var workFile = file + "work";
        try
        {
            var (success, statusCode) = cloudConnector.GetDownloadFileWithStatusCode($"configuration/it/clientConfiguration/{uniqueClientId}/printerImages/{order}", workFile);
            if (success)
            {
                File.Copy(workFile, file, true);
                if (callbackFunc != null)
                {
                    callbackFunc.Invoke(file, order);
                }
            }
            else if (statusCode == System.Net.HttpStatusCode.NotFound)
            {
                if (File.Exists(file))
                {
                    File.Delete(file);
                }
            }
        }
        catch (Exception)
        {
            logger.LogError("Check response Type");
        }
        finally
        {
            // The temporary work file is removed on every path, whether the download succeeded,
            // failed or threw.
            if (File.Exists(workFile))
            {
                File.Delete(workFile);
            }
        }
    }

    /// <summary>
    /// Runs on a background task after the direct method has already returned. It opens its own
    /// authenticated connector and logs every exception, because no caller is waiting.
    /// </summary>
    private static void _InvokeImageChangedCallback(IotServiceClientUpdates client, ILogger logger,
        IotConfigurationImageChanged parameter, string localstoragePath)
    {
        try
        {
            using var connector = new CloudConnector(logger, accessUserId: nameof(IotService));
            connector.Authenticate(client.CloudApiKey, client.CloudApiSecret);
            _UpdateFile(connector, logger, parameter.Order, client.UniqueClientId, client.CallbackImageUpdateAction, localstoragePath);
        }
        catch (Exception e)
        {
            logger.LogError(e, nameof(_InvokeImageChangedCallback));
        }
    }

    private void _InitPushConfiguration(IotServiceClientUpdates client)
    {
        return;
    }

    /// <summary>
    /// Parse errors are caught inside _GetCommandExecutionParameterFromRequest and come back as
    /// null, so the callback can receive a null parameter and still get 200.
    /// </summary>
    private async Task<MethodResponse> _HandlePushConfigurationAsync(MethodRequest methodRequest, object userContext)
    {
        IotServiceClientUpdates client = _clients[(Guid)userContext];
        try
        {
            var result = _GetCommandExecutionParameterFromRequest(methodRequest);
            Task.Run(() => { _InvokeConfigurationUpdateCallback(client, _logger, result); });
        }
        catch (Exception ex)
        {
            return new MethodResponse(Encoding.UTF8.GetBytes(ex.Message), 404);
        }
        return new MethodResponse(200);
    }

    /// <summary>
    /// Returns null for a null request, for an empty or whitespace payload, and for JSON that fails
    /// to deserialize (that case is logged).
    /// </summary>
    private CommandExecutionParameter _GetCommandExecutionParameterFromRequest(MethodRequest methodRequest)
    {
        CommandExecutionParameter result = null;
        try
        {
            if (methodRequest is null)
            {
                return result;
            }

            var jsonString = methodRequest.DataAsJson;
            if (!string.IsNullOrWhiteSpace(jsonString))
            {
                result = JsonConvert.DeserializeObject<CommandExecutionParameter>(jsonString);
            }
            return result;
        }
        catch (Exception e)
        {
            _logger.LogError(e, nameof(_GetCommandExecutionParameterFromRequest));
        }

        return result;
    }

    private static void _InvokeConfigurationUpdateCallback(IotServiceClientUpdates client, ILogger logger, CommandExecutionParameter parameter)
    {
        try
        {
            // The callback receives the stored cloud key and secret together with the parsed
            // parameter.
            client.CallbackConfigurationUpdateAction(client.CloudApiKey, client.CloudApiSecret, parameter);
        }
        catch (Exception e)
        {
            logger.LogError(e, nameof(_InvokeConfigurationUpdateCallback));
        }
    }

    #endregion \Private

    public void Dispose()
    {
        // Each stored device client is disposed. The dictionary itself is not cleared.
        foreach (var client in this._clients.Values)
        {
            client.IotClient.Dispose();
        }
    }
}
