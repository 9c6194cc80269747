/*
 * Posts a body to a URL and returns the reply as the requested type; body defaults to null.
 */
namespace NorleZo.Common
{
    public interface ICloudConnector //NOSONAR
    {
        TReturnType Post<TReturnType>(string url, object body = null);
    }
}
