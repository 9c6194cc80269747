/*
 * Configuration for clients that run without fiscalisation. Its country is fixed to
 * NoFiscalisation, and it adds no settings beyond the validation base. Its interface hooks for
 * encryption, sensitive-data removal and value preservation contain no statements, so calling them
 * leaves the object unchanged.
 */
using System;
using NorleZo.Common;
using NorleZo.Common.Validation;
using NorleZo.Fiscalisation.Configuration;
using NorleZo.Fiscalisation.Model;
using NorleZo.Fiscalisation.Model.Document;

namespace NorleZo.Fiscalisation.Implementation.NoFiscalisation
{
    public class ClientConfiguration : ConfigurationValidationBase, IFiscalImplementationConfiguration
    {
        public FiscalCountry FiscalCountry => FiscalCountry.NoFiscalisation;

        public void Encrypt(Guid uniqueClientId)
        {
            //not implemented
        }

        public void RemoveSensitiveData()
        {
            //not implemented
        }

        public void PreserveValues(IFiscalImplementationConfiguration oldConfiguration)
        {
            
        }
    }
}
