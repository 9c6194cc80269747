/*
 * Holds the shared settings of one f-link setup: a country that each subclass supplies, the URL of
 * the f-link HTTP interface, a payment-type mapping, an optional encoding number and captions for
 * simplified invoices. The class is abstract, so a country-specific subclass must supply
 * FiscalCountry. Encrypt, PreserveValues and RemoveSensitiveData do nothing here; subclasses may
 * override them.
 */
using System;
using System.Collections.Generic;
using NorleZo.Fiscalisation.Configuration;
using NorleZo.Fiscalisation.Model.Document;

namespace NorleZo.Fiscalisation.Implementation.Flink
{
    public abstract class ClientConfiguration : ConfigurationValidationBase, IFiscalImplementationConfiguration
    {
        public abstract FiscalCountry FiscalCountry { get; }

        public bool CloudArchive { get; set; }
        public string ItemCaptionFormat { get; set; }
        public string FlinkHttpInterfaceUrl { get; set; }

        /// <summary>
        /// Starts as an empty dictionary, so reading it is null-free unless a caller assigns null.
        /// </summary>
        public Dictionary<PaymentType, int> FLinkPaymentMapping { get; set; } =
            new Dictionary<PaymentType, int>();

        public int? Encoding { get; set; }

        public string SimplifiedInvoiceOriginalText { get; set; }
        public string SimplifiedInvoiceCaption { get; set; }
        public string SimplifiedReturnCaption { get; set; }
        public string SimplifiedInvoiceTaxNumberCaption { get; set; }
        public string SimplifiedInvoiceNetAmountCaption { get; set; }
        public string SimplifiedInvoiceVatAmountCaption { get; set; }
        public string SimplifiedInvoiceReferenceCaption { get; set; }
        public string SimplifiedInvoiceTaxSymbol { get; set; }
        public string SimplifiedInvoiceBusinessTaxNumberCaption { get; set; }

        /// <summary>
        /// Empty hook; a subclass overrides it if it has values to encrypt for the given client id.
        /// </summary>
        public virtual void Encrypt(Guid uniqueClientId)
        {
        }

        /// <summary>
        /// Empty hook; a subclass overrides it to copy values over from the previous configuration.
        /// </summary>
        public virtual void PreserveValues(IFiscalImplementationConfiguration oldConfiguration)
        {
        }

        public virtual void RemoveSensitiveData()
        {
        }
    }
}
