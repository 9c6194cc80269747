/*
 * Describes the Lithuanian fiscal client settings. The country is fixed to Lithuania, and the
 * class carries a cloud-archive flag and an iEKA public key string beside the validation base. It
 * also provides the configuration interface's encryption, value-preservation and sensitive-data
 * hooks.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.Security.Cryptography;
using Newtonsoft.Json;
using NorleZo.Common.Extensions;
using NorleZo.Common.Validation;
using NorleZo.Fiscalisation.Configuration;

namespace NorleZo.Fiscalisation.Implementation.Lithuania
{
    public class ClientConfiguration : ConfigurationValidationBase, IFiscalImplementationConfiguration
    {
        /// <summary>
        /// Expression-bodied and without a setter, so every instance reports Lithuania, whatever
        /// was deserialized into it.
        /// </summary>
        public FiscalCountry FiscalCountry => FiscalCountry.Lithuania;

        public bool CloudArchive { get; set; }

        /// <summary>
        ///     Public key of the iEKA
        /// </summary>
        public string IekaPublicKey { get; set; }

        public void Encrypt(Guid uniqueClientId)
        {
        }

        public void PreserveValues(IFiscalImplementationConfiguration oldConfiguration)
        {

        }
        
        public void RemoveSensitiveData()
        {
        }
    }
}
