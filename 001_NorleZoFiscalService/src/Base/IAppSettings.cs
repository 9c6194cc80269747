using NorleZo.Common;

namespace NorleZo.FiscalService.Base
{
    /// <summary>
    /// The app settings the controllers read (implemented by <see cref="AppSettings"/>).
    /// </summary>
    public interface IAppSettings
    {
        ProxyConfiguration ProxyConfiguration { get; }
    }
}
