// Stands in for the Azure IoT Hub of the vendor's fiscal cloud. Devices are the terminals the cloud issued IoT
// access to (masterdata/terminals/{id}/iotAccess); they authenticate with a shared access signature made from
// their key. A device (the Microsoft.Azure.Devices.Client stand-in) fetches its direct-method calls with
// GET /devices/{id}/methods/pending and answers them with POST /devices/{id}/methods/{requestId}/response;
// the cloud invokes a direct method with POST /twins/{id}/methods ({methodName, payload, responseTimeoutInSeconds},
// answered {status, payload} as IoT Hub does). Device-to-cloud events (POST /devices/{id}/messages/events) are taken.
using System.Collections.Concurrent;
using System.Net;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json.Nodes;
using System.Threading.Channels;

namespace FiscalCloud;

public static class IotHub
{
    private class Device
    {
        public Channel<JsonObject> Calls { get; } = Channel.CreateUnbounded<JsonObject>();

        public ConcurrentDictionary<string, TaskCompletionSource<JsonObject>> Responses { get; } = new();

        public DateTime LastSeenUtc { get; set; }

        public int Waiting;
    }

    private static readonly TimeSpan PollTime = TimeSpan.FromSeconds(20);

    public static void Map(WebApplication app, CloudState state)
    {
        var devices = new ConcurrentDictionary<Guid, Device>();

        // the device side: authenticated with its shared access signature
        app.MapGet("/devices/{id:guid}/methods/pending", async (Guid id, HttpContext context) =>
        {
            if (!_IsDevice(context, state, id))
            {
                return Results.Unauthorized();
            }

            var device = devices.GetOrAdd(id, _ => new Device());
            Interlocked.Increment(ref device.Waiting);
            try
            {
                using var timeout = CancellationTokenSource.CreateLinkedTokenSource(context.RequestAborted);
                timeout.CancelAfter(PollTime);
                return Results.Json(await device.Calls.Reader.ReadAsync(timeout.Token));
            }
            catch (OperationCanceledException)
            {
                return Results.NoContent();
            }
            finally
            {
                device.LastSeenUtc = DateTime.UtcNow;
                Interlocked.Decrement(ref device.Waiting);
            }
        });

        app.MapPost("/devices/{id:guid}/methods/{requestId}/response", async (Guid id, string requestId, HttpContext context) =>
        {
            if (!_IsDevice(context, state, id))
            {
                return Results.Unauthorized();
            }

            var response = JsonNode.Parse(await new StreamReader(context.Request.Body).ReadToEndAsync())?.AsObject();
            return devices.TryGetValue(id, out var device) && device.Responses.TryRemove(requestId, out var waiting) && waiting.TrySetResult(response)
                ? Results.Ok()
                : Results.NotFound();
        });

        // Device-to-cloud events are accepted and then dropped here, whereas IoT Hub delivers them
        // to its built-in events endpoint for the service side to read.
        app.MapPost("/devices/{id:guid}/messages/events", (Guid id, HttpContext context) =>
            _IsDevice(context, state, id) ? Results.NoContent() : Results.Unauthorized());

        // the cloud side (authenticated as a cloud account)
        app.MapPost("/twins/{id:guid}/methods", async (Guid id, HttpContext context) =>
        {
            // No Authorization header is read on this route, whereas IoT Hub requires a service
            // shared access signature to invoke a direct method.
            var request = JsonNode.Parse(await new StreamReader(context.Request.Body).ReadToEndAsync())?.AsObject();
            if (!state.Terminals.TryGetValue(id, out var terminal) || terminal.DeviceKey == null)
            {
                return Results.Json(new { errorCode = 404001, message = $"Device {id} is not registered" }, statusCode: 404);
            }

            // online: fetching its calls now or a moment ago
            if (!devices.TryGetValue(id, out var device) || device.Waiting == 0 && DateTime.UtcNow - device.LastSeenUtc > TimeSpan.FromSeconds(5))
            {
                // Here a device counts as online only while it is polling or for five seconds
                // after its last poll; IoT Hub goes by whether the device holds an open
                // connection.
                return Results.Json(new { errorCode = 404103, message = $"Device {id} is not online" }, statusCode: 404);
            }

            var requestId = Guid.NewGuid().ToString("N");
            var response = new TaskCompletionSource<JsonObject>(TaskCreationOptions.RunContinuationsAsynchronously);
            device.Responses[requestId] = response;
            await device.Calls.Writer.WriteAsync(new JsonObject
            {
                ["requestId"] = requestId,
                ["methodName"] = (string)request?["methodName"],
                ["payload"] = request?["payload"]?.ToJsonString()
            });

            // Any timeout is taken here, with 30 seconds when none is given, whereas IoT Hub
            // accepts only 5 to 300 seconds.
            var timeoutSeconds = (int?)request?["responseTimeoutInSeconds"] ?? 30;
            if (await Task.WhenAny(response.Task, Task.Delay(TimeSpan.FromSeconds(timeoutSeconds))) != response.Task)
            {
                device.Responses.TryRemove(requestId, out _);
                return Results.Json(new { errorCode = 504101, message = $"Timed out waiting for the response from device {id}" }, statusCode: 504);
            }

            var answer = response.Task.Result;
            var payload = (string)answer?["payload"];
            return Results.Json(new { status = (int?)answer?["status"], payload = string.IsNullOrEmpty(payload) ? null : JsonNode.Parse(payload) });
        });
    }

    /// <summary>
    /// "SharedAccessSignature sr={host}/devices/{id}&amp;sig={HMAC-SHA256 of sr and expiry with the device key}&amp;se={expiry}".
    /// </summary>
    private static bool _IsDevice(HttpContext context, CloudState state, Guid id)
    {
        var header = context.Request.Headers.Authorization.ToString();
        if (!header.StartsWith("SharedAccessSignature ") || !state.Terminals.TryGetValue(id, out var terminal) || terminal.DeviceKey == null)
        {
            return false;
        }

        var fields = header.Substring("SharedAccessSignature ".Length).Split('&').Select(f => f.Split('=', 2)).Where(f => f.Length == 2)
            .ToDictionary(f => f[0], f => WebUtility.UrlDecode(f[1]));
        if (!fields.TryGetValue("sr", out var resource) || !fields.TryGetValue("sig", out var signature) || !fields.TryGetValue("se", out var expiry)
            || !resource.EndsWith($"/devices/{id}") || !long.TryParse(expiry, out var expirySeconds) || expirySeconds < DateTimeOffset.UtcNow.ToUnixTimeSeconds())
        {
            return false;
        }

        var expected = Convert.ToBase64String(HMACSHA256.HashData(Convert.FromBase64String(terminal.DeviceKey), Encoding.UTF8.GetBytes(WebUtility.UrlEncode(resource) + "\n" + expiry)));
        return CryptographicOperations.FixedTimeEquals(Encoding.UTF8.GetBytes(expected), Encoding.UTF8.GetBytes(signature));
    }
}
