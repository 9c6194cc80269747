using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;

namespace NorleZo.Fiscalisation.Configuration
{
    /// <summary>
    /// Json configuration provider base class.
    /// </summary>
    public abstract class JsonConfigurationProviderBase : CachedConfigurationProviderBase
    {
        /// <summary>
        /// Get json configuration string from cached configuration.
        /// </summary>
        /// <returns>Json configuration string.</returns>
        protected string GetJsonConfiguration()
        {
            // Only the client values are serialised; the dictionary keys are rebuilt from
            // UniqueClientId when loading.
            return JsonConvert.SerializeObject(new JsonConfiguration(Clients.Values.ToList()));
        }

        /// <summary>
        /// Initialize cached configuration from json configuration string.
        /// </summary>
        /// <param name="jsonConfigurationString">Json configuration string.</param>
        protected void GetFiscalClients(string jsonConfigurationString)
        {
            JsonConfiguration jsonConfiguration = null;
            // Null or empty input gives an empty client map instead of an exception.
            if (!string.IsNullOrEmpty(jsonConfigurationString))
            {
                jsonConfiguration = JsonConvert.DeserializeObject<JsonConfiguration>(jsonConfigurationString);
            }

            // Always replaced, so clients from an earlier load never remain.
            Clients = new Dictionary<Guid, FiscalClient>();
            if (jsonConfiguration is not null)
            {
                if (jsonConfiguration.FiscalClients is not null)
                {
                    foreach (var fiscalClient in jsonConfiguration.FiscalClients)
                    {
                        // Add throws on a repeated UniqueClientId, so a file with duplicate ids
                        // fails to load.
                        Clients.Add(fiscalClient.UniqueClientId, fiscalClient);
                    }
                }
            }
        }
    }
}
