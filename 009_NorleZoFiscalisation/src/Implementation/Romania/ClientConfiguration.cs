/*
 * Romanian configuration built on the shared Flink base, whose one override reports Romania as the
 * fiscal country.
 */
using NorleZo.Fiscalisation.Implementation.Shared.Flink;

namespace NorleZo.Fiscalisation.Implementation.Romania
{
    public class ClientConfiguration : NorleZo.Fiscalisation.Implementation.Shared.Flink.ClientConfiguration
    {
        public override Configuration.FiscalCountry FiscalCountry => Configuration.FiscalCountry.Romania;
    }
}
