using Newtonsoft.Json;
using System.Collections.Generic;
using System.Linq;

namespace NorleZo.Fiscalisation.Configuration
{
    /// <summary>
    /// The simple cache-based configuration provider using json serialization as the persisted configuration text format.
    /// </summary>
    /// <seealso cref="FiscalClient"/>
    public abstract class JsonConfigurationProviderBase : CachedConfigurationProviderBase
    {
        /// <summary>
        /// Common algorithm for the json serialization of configuration
        /// </summary>
        protected string GetJsonConfiguration()
        {
            // Clients.Values has no defined order, so the order of clients in the written file may
            // differ between saves.
            return JsonConvert.SerializeObject(new JsonConfiguration(Clients.Values.ToList()));
        }

        /// <summary>
        /// Deserialize clients from string representation of configuration file or object
        /// </summary>
        /// <param name="jsonConfigurationString">Json configuration from file (or an empty string)</param>
        protected void GetFiscalClients(string jsonConfigurationString)
        {
            JsonConfiguration jsonConfiguration = null;

            // Null or empty text leaves jsonConfiguration null, which produces an empty client
            // list.
            if (!string.IsNullOrEmpty(jsonConfigurationString))
            {
                jsonConfiguration = JsonConvert.DeserializeObject<JsonConfiguration>(jsonConfigurationString);
            }

            // The dictionary is replaced rather than cleared, so clients from a previous load
            // never remain.
            this.Clients = new Dictionary<System.Guid, FiscalClient>();

            if ((jsonConfiguration != null) && (jsonConfiguration.FiscalClients != null))
            {
                // Dictionary.Add throws when two clients in the file share a UniqueClientId, so a
                // file with duplicate ids fails to load.
                jsonConfiguration.FiscalClients.ForEach(f => this.Clients.Add(f.UniqueClientId, f));
            }
        }

        protected JsonConfigurationProviderBase()
        {
        }
    }
}
