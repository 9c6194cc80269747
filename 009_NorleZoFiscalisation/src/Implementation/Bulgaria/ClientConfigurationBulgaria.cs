/*
 * Inherits all settings and behaviour from ClientConfigurationFlink and overrides only
 * FiscalCountry to return Bulgaria.
 */
using NorleZo.Fiscalisation.Configuration;
using NorleZo.Fiscalisation.Implementation.Shared.Flink;

namespace NorleZo.Fiscalisation.Implementation.Bulgaria
{
    public class ClientConfigurationBulgaria : ClientConfigurationFlink
    {
        public override FiscalCountry FiscalCountry
        {
            get { return FiscalCountry.Bulgaria; }
        }
    }
}
