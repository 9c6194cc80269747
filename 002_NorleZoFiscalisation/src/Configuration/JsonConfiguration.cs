using System.Collections.Generic;

namespace NorleZo.Fiscalisation.Configuration
{
    /// <summary>
    /// Json configuration.
    /// </summary>
    public class JsonConfiguration
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="JsonConfiguration"/> class.
        /// </summary>
        /// <param name="clients">Fiscal client list.</param>
        public JsonConfiguration(List<FiscalClient> clients)
        {
            // The list is stored without copying, so later changes to it show here.
            FiscalClients = clients;
        }

        /// <summary>
        /// Gets or sets the fiscal client list.
        /// </summary>
        public List<FiscalClient> FiscalClients { get; set; }
    }
}
