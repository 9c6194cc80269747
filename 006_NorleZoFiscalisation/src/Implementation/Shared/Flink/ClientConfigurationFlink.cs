/*
 * Base settings for the Flink-based countries: the Flink HTTP interface URL, an optional encoding,
 * a payment-type mapping, the item caption format, character replacements and caption texts for
 * simplified invoices and returns. Derived classes name the country and may override the virtual
 * configuration hooks. By default those hooks do nothing, keep no old values and report no secured
 * fields.
 */
using NorleZo.Fiscalisation.Configuration;
using NorleZo.Fiscalisation.Model.Document;
using System.Collections.Generic;

namespace NorleZo.Fiscalisation.Implementation.Shared.Flink
{
    public abstract class ClientConfigurationFlink : ConfigurationValidationBase, IFiscalImplementationConfiguration
    {
        public bool CloudArchive { get; set; }

        public abstract FiscalCountry FiscalCountry { get; }

        public string ItemCaptionFormat { get; set; }

        public string FlinkHttpInterfaceUrl { get; set; }

        public int? Encoding { get; set; }

        /// <summary>
        /// Starts as an empty dictionary, so lookups work before any mapping is assigned.
        /// ReplacementChars has no initial value and stays null until it is set.
        /// </summary>
        public Dictionary<PaymentType, int> FLinkPaymentMapping { get; set; } = new();

        public string SimplifiedInvoiceOriginalText { get; set; }

        public string SimplifiedInvoiceCaption { get; set; }

        public string SimplifiedReturnCaption { get; set; }

        public string SimplifiedInvoiceTaxNumberCaption { get; set; }

        public string SimplifiedInvoiceNetAmountCaption { get; set; }

        public string SimplifiedInvoiceVatAmountCaption { get; set; }

        public string SimplifiedInvoiceReferenceCaption { get; set; }

        public string SimplifiedInvoiceTaxSymbol { get; set; }

        public string SimplifiedInvoiceBusinessTaxNumberCaption { get; set; }

        public Dictionary<char, char> ReplacementChars { get; set; }

        public virtual void Encrypt(System.Guid uniqueClientId) { }

        public virtual bool PreserveValues(IFiscalImplementationConfiguration oldConfiguration) => false;

        public virtual void UpdateCloudConfiguration(System.Guid uniqueClientId, NorleZo.Common.ICloudConnector connector) { }

        public virtual void RemoveSensitiveData() {  }

        public virtual SecuredFields GetSecuredFields()
        {
            return null;
        }
    }
}
