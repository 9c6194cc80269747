using System.Threading.Tasks;

namespace NorleZo.Cloud.Shared
{
    /// <summary>
    /// Device registry and direct-method calls of an IoT hub.
    /// </summary>
    public interface IIotHubServer
    {
        Task<(bool, bool)> CheckDeviceExistsAsync(string deviceId);

        Task<(bool, V, string)> TryCallDeviceMethodAsync<T, V>(string deviceId, string functionName, T payloadJson);
    }
}
