/*
 * Bundles a fiscal client with license strings and a cloud API key and secret as settable
 * properties.
 */
using NorleZo.Fiscalisation;
using System.Collections.Generic;

namespace NorleZo.FiscalService.Controller
{
    public class CreateClientWithCloudData
    {
        public Fiscalisation.Configuration.FiscalClient FiscalClient { get; set; }
        /// <summary>
        /// Stays null until a caller assigns it, because no list is created here.
        /// </summary>
        public List<string> Licenses { get; set; }
        public string CloudApiKey { get; set; }
        public string CloudApiSecret { get; set; }
    }
}
