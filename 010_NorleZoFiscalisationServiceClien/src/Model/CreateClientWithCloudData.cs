/*
 * Carries a fiscal client together with cloud API key and secret strings and a list of license
 * strings.
 */
using NorleZo.Fiscalisation.Configuration;
using System.Collections.Generic;

namespace NorleZo.Fiscalisation.ServiceClient.Model
{
    public class CreateClientWithCloudData
    {
        public FiscalClient FiscalClient { get; set; }

        public string CloudApiKey { get; set; }

        public string CloudApiSecret { get; set; }

        public List<string> Licenses { get; set; }


    }
}
