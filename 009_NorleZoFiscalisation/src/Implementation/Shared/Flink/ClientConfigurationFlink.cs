using NorleZo.Common;
using NorleZo.Fiscalisation.Configuration;
using NorleZo.Fiscalisation.Model.Document;
using System;
using System.Collections.Generic;

namespace NorleZo.Fiscalisation.Implementation.Shared.Flink
{
    /// <summary>
    /// This is the configuration for all countries which are using Flink - a SITEL product
    /// </summary>
    public abstract class ClientConfigurationFlink: ConfigurationValidationBase, IFiscalImplementationConfiguration
    {
        /// <see cref="IFiscalImplementationConfiguration.FiscalCountry"/>
        public abstract FiscalCountry FiscalCountry { get; }

        /// <summary>
        /// Indicates whether receipts are archived in the cloud.
        /// </summary>
        public bool CloudArchive { get; set; }

        /// <summary>
        /// Determines the format of the item caption of receipt lines.
        /// </summary>
        public string ItemCaptionFormat { get; set; }

        /// <summary>
        /// The url of the Flink http interface.
        /// </summary>
        public string FlinkHttpInterfaceUrl { get; set; }

        /// <summary>
        /// Defines the encoding which is used, when data is send to SLCR.
        /// </summary>
        public int? Encoding { get; set; }

        /// <summary>
        /// The original text of a receipt. Used when any receipt is cancelled, cancelling the original one.
        /// </summary>
        public string SimplifiedInvoiceOriginalText { get; set; }

        /// <summary>
        /// The main title of a simplified invoice.
        /// </summary>
        public string SimplifiedInvoiceCaption { get; set; }

        /// <summary>
        /// The main title of a simplified return.
        /// </summary>
        public string SimplifiedReturnCaption { get; set; }

        /// <summary>
        /// The caption for the vat number of the entry taxation of product, which are leviable in frame of a time or a subject related exception.
        /// </summary>
        public string SimplifiedInvoiceTaxNumberCaption { get; set; }

        /// <summary>
        /// The caption for the net amount.
        /// </summary>
        public string SimplifiedInvoiceNetAmountCaption { get; set; }

        /// <summary>
        /// The caption for the vat amount.
        /// </summary>
        public string SimplifiedInvoiceVatAmountCaption { get; set; }

        /// <summary>
        /// The caption for the reference number.
        /// </summary>
        public string SimplifiedInvoiceReferenceCaption { get; set; }

        /// <summary>
        /// Controls the used tax symbol
        /// </summary>
        public string SimplifiedInvoiceTaxSymbol { get; set; }

        /// <summary>
        /// The caption for the business tax number.
        /// </summary>
        public string SimplifiedInvoiceBusinessTaxNumberCaption { get; set; }

        /// <summary>
        /// Pairs of characters in which each key is replaced by its value. This property has no
        /// initial value, so it can be null.
        /// </summary>
        public Dictionary<char, char> ReplacementChars { get; set; }

        /// <summary>
        /// Key value pairs to decrypt/encrypt payments send to flink
        /// </summary>
        public Dictionary<PaymentType, int> FLinkPaymentMapping { get; set; } = new Dictionary<PaymentType, int>();

        /// <see cref="IFiscalImplementationConfiguration.Encrypt()"/>
        public virtual void Encrypt(Guid uniqueClientId)
        {

        }

        /// <see cref="IFiscalImplementationConfiguration.PreserveValues"/>
        public virtual bool PreserveValues(IFiscalImplementationConfiguration oldConfiguration)
        {
            return false;
        }

        /// <summary>
        /// These members are virtual with empty bodies so that a country subclass can override
        /// them. By default there is nothing to encrypt, preserve, upload or remove.
        /// </summary>
        public virtual void UpdateCloudConfiguration(Guid uniqueClientId, ICloudConnector connector)
        {

        }

        public virtual void RemoveSensitiveData()
        {

        }
    }
}
