/*
 * Reuses the Flink client configuration, overriding only the reported fiscal country as Poland.
 */
using NorleZo.Fiscalisation.Configuration;
using NorleZo.Fiscalisation.Implementation.Flink;

namespace NorleZo.Fiscalisation.Implementation.Poland
{
    public class ClientConfiguration : Flink.ClientConfiguration
    {
        public override FiscalCountry FiscalCountry => FiscalCountry.Poland;
    }
}
