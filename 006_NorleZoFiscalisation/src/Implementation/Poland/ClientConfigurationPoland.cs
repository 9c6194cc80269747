/*
 * Flink-based client configuration that differs from its base only in reporting Poland as its
 * fiscal country.
 */
namespace NorleZo.Fiscalisation.Implementation.Poland
{
    using NorleZo.Fiscalisation.Configuration;
    using NorleZo.Fiscalisation.Implementation.Shared.Flink;
    using NorleZo.Fiscalisation.Model;

    public class ClientConfigurationPoland: ClientConfigurationFlink
    {
        public override FiscalCountry FiscalCountry => FiscalCountry.Poland;
    }
}
