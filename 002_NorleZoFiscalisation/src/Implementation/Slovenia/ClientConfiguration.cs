/*
 * Holds the Slovenian client settings: a CloudArchive flag and the software company's tax number
 * or foreign name. SlovenienFiscalProperties validation needs at least one of these two. Encrypt,
 * PreserveValues and RemoveSensitiveData have empty bodies.
 */
using System;
using System.ComponentModel.DataAnnotations;
using NorleZo.Common;
using NorleZo.Common.Serialization;
using NorleZo.Common.Validation;
using NorleZo.Fiscalisation.Configuration;
using NorleZo.Fiscalisation.Model;
using NorleZo.Fiscalisation.Model.Document;

namespace NorleZo.Fiscalisation.Implementation.Slovenia
{
    public class ClientConfiguration : ConfigurationValidationBase, IFiscalImplementationConfiguration
    {
        public FiscalCountry FiscalCountry => FiscalCountry.Slovenia;

        public bool CloudArchive { get; set; }

        /// <summary>
        /// If set, this must parse as an int, or client validation reports an error.
        /// </summary>
        public string SoftwareCompanyTaxNumber { get; set; }

        public string SoftwareCompanyForeignName { get; set; }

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
