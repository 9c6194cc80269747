/*
 * Polish configuration that takes every shared Flink setting and method unchanged and overrides
 * only the fiscal country.
 */
using NorleZo.Fiscalisation.Configuration;
using NorleZo.Fiscalisation.Implementation.Shared.Flink;

namespace NorleZo.Fiscalisation.Implementation.Poland
{
    public class ClientConfiguration : NorleZo.Fiscalisation.Implementation.Shared.Flink.ClientConfiguration
    {
        public override FiscalCountry FiscalCountry => FiscalCountry.Poland;
    }
}
