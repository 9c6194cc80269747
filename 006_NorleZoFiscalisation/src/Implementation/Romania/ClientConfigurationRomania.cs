/*
 * Romania client configuration that keeps every setting of the shared Flink configuration and only
 * reports Romania as its fiscal country.
 */
using NorleZo.Fiscalisation.Configuration;
using NorleZo.Fiscalisation.Implementation.Shared.Flink;
using System.ComponentModel.DataAnnotations;
using System.Xml.Serialization;

namespace NorleZo.Fiscalisation.Implementation.Romania
{
    public class ClientConfigurationRomania : ClientConfigurationFlink
    {
        public override FiscalCountry FiscalCountry => FiscalCountry.Romania;
    }
}
