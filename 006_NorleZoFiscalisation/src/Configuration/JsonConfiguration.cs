/*
 * Wraps the client list as the root object that the JSON configuration provider serializes and
 * parses.
 */
using System.Collections.Generic;

namespace NorleZo.Fiscalisation.Configuration
{
    public class JsonConfiguration
    {
        public JsonConfiguration(List<FiscalClient> clients)
        {
            this.FiscalClients = clients;
        }
        public List<FiscalClient> FiscalClients { get; set;}
    }
}
