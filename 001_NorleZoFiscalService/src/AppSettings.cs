/*
 * Extends the base service configuration with a secret, a proxy configuration and a file system
 * interface path, all bound as settable properties.
 */
using NorleZo.Common;
using NorleZo.Fiscalisation;
using NorleZo.FiscalService.Base;

namespace NorleZo.FiscalService
{
    public class AppSettings : ServiceConfigurationBase, IAppSettings
    {
        public string Secret { get; set; }
        public ProxyConfiguration ProxyConfiguration { get; set; }
        public string FileSystemInterfacePath { get; set; }
    }
}
