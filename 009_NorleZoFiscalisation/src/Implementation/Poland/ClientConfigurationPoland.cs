using NorleZo.Fiscalisation.Configuration;
using NorleZo.Fiscalisation.Model.Document;

namespace NorleZo.Fiscalisation.Implementation.Poland
{
    /// <summary>
    /// Client configuration for IF-PL-B
    /// </summary>
    public class ClientConfigurationPoland : NorleZo.Fiscalisation.Implementation.Shared.Flink.ClientConfigurationFlink
    {

        /// <see cref="IFiscalImplementationConfiguration.FiscalCountry"/>
        public override FiscalCountry FiscalCountry => FiscalCountry.Poland;
    }
}
