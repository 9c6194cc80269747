using Newtonsoft.Json;
using NorleZo.Fiscalisation.Configuration;
using NorleZo.Fiscalisation.Model.Document;
using System;
using System.Collections.Generic;

namespace NorleZo.Fiscalisation.Implementation.Flink
{
    /// <summary>
    /// Base configuration class for Flink fiscal client configuration.
    /// </summary>
    public abstract class ClientConfiguration : ConfigurationValidationBase, IFiscalImplementationConfiguration
    {
        /// <summary>
        /// Fiscal implementation country.
        /// </summary>
        public abstract FiscalCountry FiscalCountry { get; }

        /// <summary>
        /// Indicates if the receipts should be sent to the Cloud archive.
        /// </summary>
        public bool CloudArchive { get; set; }

        /// <summary>
        /// Format in which the item names are going to be sent to Flink(%d - discount, %s - surcharge).
        /// </summary>
        public string ItemCaptionFormat { get; set; }

        /// <summary>
        /// Url over which fiscalisation to Flink will be performed.
        /// </summary>
        public string FlinkHttpInterfaceUrl { get; set; }

        /// <summary>
        /// Flink service message encoding.
        /// </summary>
        public int? Encoding { get; set; }

        /// <summary>
        /// Caption strings for simplified invoices and returns. Each has a public setter and no
        /// default value, so it stays null until it is assigned.
        /// </summary>
        public string SimplifiedInvoiceOriginalText { get; set; }
        public string SimplifiedInvoiceCaption { get; set; }
        public string SimplifiedReturnCaption { get; set; }
        public string SimplifiedInvoiceTaxNumberCaption { get; set; }
        /// <summary>
        /// Net and VAT amount captions are set separately from each other and from the tax symbol,
        /// so changing one caption leaves the others as they are.
        /// </summary>
        public string SimplifiedInvoiceNetAmountCaption { get; set; }
        public string SimplifiedInvoiceVatAmountCaption { get; set; }
        public string SimplifiedInvoiceReferenceCaption { get; set; }
        public string SimplifiedInvoiceTaxSymbol { get; set; }
        /// <summary>
        /// The business tax number caption is a separate property from
        /// SimplifiedInvoiceTaxNumberCaption, so each can carry its own text.
        /// </summary>
        public string SimplifiedInvoiceBusinessTaxNumberCaption { get; set; }

        /// <summary>
        /// Mapping between configured payment types and corresponding Flink SID keys.
        /// </summary>
        public Dictionary<PaymentType, int> FLinkPaymentMapping { get; set; } = new Dictionary<PaymentType, int>();

        /// <summary>
        /// Encrypts the sensitive configuration values with the specified key.
        /// </summary>
        /// <param name="uniqueClientId">Public key used for encrypting sensitive data.</param>
        public virtual void Encrypt(Guid uniqueClientId)
        {
        }

        /// <summary>
        /// Preserves the values from the old configuration 
        /// when decryption of the sensitive data cannot be performed.
        /// </summary>
        /// <param name="oldConfiguration">Old configuration which was used to decrypt the configuration properties.</param>
        public virtual bool PreserveValues(IFiscalImplementationConfiguration oldConfiguration)
        {
            return false;
        }

        public virtual void UpdateCloudConfiguration(System.Guid uniqueClientId, Common.ICloudConnector connector)
        {
            // Intentionaly empty
        }

        /// <summary>
        /// Removes sensitive data from the configuration.
        /// This method is typically used to remove the sensitive data before printing on the screen or logging. 
        /// </summary>
        public virtual void RemoveSensitiveData()
        {
        }
    }
}
