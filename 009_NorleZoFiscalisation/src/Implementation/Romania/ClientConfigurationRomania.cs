using NorleZo.Fiscalisation.Configuration;
using NorleZo.Fiscalisation.Model.Document;

namespace NorleZo.Fiscalisation.Implementation.Romania
{
    /// <summary>
    /// Client configuration for IF-RO-B
    /// </summary>
    public class ClientConfigurationRomania : Shared.Flink.ClientConfigurationFlink
    {
        /// <see cref="IFiscalImplementationConfiguration.FiscalCountry"/>
        public override FiscalCountry FiscalCountry => FiscalCountry.Romania;
    }
}
