/*
 * Inherits all settings and behaviour from ClientConfigurationAdria and overrides only
 * FiscalCountry to return Croatia.
 */
using NorleZo.Fiscalisation.Configuration;
using NorleZo.Fiscalisation.Implementation.Shared.Adria;

namespace NorleZo.Fiscalisation.Implementation.Croatia
{
    public class ClientConfigurationCroatia : ClientConfigurationAdria
    {
        public override FiscalCountry FiscalCountry
        {
            get { return FiscalCountry.Croatia; }
        }
    }
}
