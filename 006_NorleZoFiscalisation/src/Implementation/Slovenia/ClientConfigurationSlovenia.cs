/*
 * Slovenia-specific client settings layered on the shared Adria configuration, which fix the
 * fiscal country and add software company details.
 */
using NorleZo.Fiscalisation.Configuration;
using NorleZo.Fiscalisation.Implementation.Shared.Adria;

namespace NorleZo.Fiscalisation.Implementation.Slovenia;

public class ClientConfigurationSlovenia : ClientConfigurationAdria
{
    public override FiscalCountry FiscalCountry => FiscalCountry.Slovenia;

    public string? SoftwareCompanyTaxNumber { get; set; }

    public string? SoftwareCompanyForeignName { get; set; }
}
