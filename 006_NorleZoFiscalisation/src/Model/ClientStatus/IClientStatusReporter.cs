using NorleZo.Fiscalisation.Configuration;

namespace NorleZo.Fiscalisation.Model.ClientStatus;

/// <summary>
/// Implementations send the given status data for the specified fiscal client to an online service.
/// </summary>
public interface IClientStatusReporter
{
    /// <summary>
    /// Send status information to an online service.
    /// </summary>
    void ReportStatus(FiscalClient fiscalClient, ClientStatusData model);
}
