/*
 * Binds the shared Adria client configuration to Croatia by overriding only the reported fiscal
 * country.
 */
using NorleZo.Fiscalisation.Configuration;
using NorleZo.Fiscalisation.Implementation.Shared.Adria;

namespace NorleZo.Fiscalisation.Implementation.Croatia
{
    public class ClientConfigurationCroatia : ClientConfigurationAdria
    {
        public override FiscalCountry FiscalCountry => FiscalCountry.Croatia;
    }
}
