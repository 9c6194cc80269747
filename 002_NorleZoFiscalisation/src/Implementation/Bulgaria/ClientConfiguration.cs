/*
 * Client configuration for the Bulgarian module: reuses the Flink client configuration and only
 * reports Bulgaria as its fiscal country.
 */
namespace NorleZo.Fiscalisation.Implementation.Bulgaria
{
    using NorleZo.Fiscalisation.Configuration;

    public class ClientConfiguration : Flink.ClientConfiguration
    {
        public override FiscalCountry FiscalCountry
        {
            get
            {
                return FiscalCountry.Bulgaria;
            }
        }
    }
}
