/*
 * Lets controllers get, update and restart a client's trusted fiscal module by its client guid,
 * each call optionally carrying cloud credentials.
 */
using System;

using NorleZo.Fiscalisation;
using NorleZo.Fiscalisation.Configuration;

namespace NorleZo.FiscalService.Base
{
    /// <summary>
    /// The fiscal module cache the controllers use (implemented by <see cref="TrustedFiscalModuleService"/>).
    /// </summary>
    public interface ITrustedFiscalModuleService
    {
        /// <summary>
        /// Callers that pass only the guid send empty cloud credentials and moveToCloud false.
        /// </summary>
        TrustedFiscalModule GetTrustedFiscalModule(Guid uniqueClientId, string cloudApiKey = "", string cloudApiSecret = "", bool moveToCloud = false);

        void UpdateClient(FiscalClient client, string cloudApiKey = "", string cloudApiSecret = "");

        void RestartFiscalModule(Guid uniqueClientId, string cloudApiKey = "", string cloudApiSecret = "", bool isConfigurationPush = false);
    }
}
