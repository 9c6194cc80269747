using System.Collections.Generic;
using NorleZo.Fiscalisation.Configuration;

namespace NorleZo.FiscalService.Base.Models.Api
{
    /// <summary>
    /// Data needed to create a FiscalClient and create the fiscal clinet reference in the cloud
    /// </summary>
    public class CreateClientWithCloudData
    {
        /// <summary>
        /// FiscalClient
        /// </summary>
        public FiscalClient FiscalClient { get; set; }
        /// <summary>
        /// List of licenses
        /// </summary>
        public List<string> Licenses { get; set; }
        /// <summary>
        /// Passed on to the cloud connection together with the secret.
        /// </summary>
        public string CloudApiKey { get; set; }
        public string CloudApiSecret { get; set; }
    }
}
