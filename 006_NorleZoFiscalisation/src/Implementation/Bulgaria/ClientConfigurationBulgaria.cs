/*
 * Reuses its base client configuration unchanged, overriding only the fiscal country to report
 * Bulgaria.
 */
using NorleZo.Fiscalisation.Configuration;
using NorleZo.Fiscalisation.Implementation.Shared.Flink;

namespace NorleZo.Fiscalisation.Implementation.Bulgaria;

public class ClientConfigurationBulgaria : ClientConfigurationFlink
{
    public override FiscalCountry FiscalCountry => FiscalCountry.Bulgaria;
}
