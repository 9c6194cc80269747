/*
 * Holds the Hungarian client settings, a cloud-archive flag and a web service URL, and always
 * reports Hungary as its country. Its encrypt, sensitive-data and preserve-values methods leave
 * every property as it is.
 */
using NorleZo.Common.Validation;
using NorleZo.Fiscalisation.Configuration;
using System;

namespace NorleZo.Fiscalisation.Implementation.Hungary
{
    public class ClientConfiguration : ConfigurationValidationBase, IFiscalImplementationConfiguration
    {
        public FiscalCountry FiscalCountry => FiscalCountry.Hungary;

        public bool CloudArchive { get; set; }

        public string WebServiceUrl { get; set; }

        public void Encrypt(Guid uniqueClientId)
        {
        }

        public void RemoveSensitiveData()
        {
        }

        public void PreserveValues(IFiscalImplementationConfiguration oldConfiguration)
        {
        }
    }
}
