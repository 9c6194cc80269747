using System;
using NorleZo.Fiscalisation.Configuration;
using System.Collections.Generic;
using NorleZo.Fiscalisation.Model.Document;

namespace NorleZo.Fiscalisation.Implementation.Shared.Flink
{
    /// <summary>
    ///     Client configuration container, which will distinguish what type of configuration is it and what implementation
    ///     should be used.
    /// </summary>
    public abstract class ClientConfiguration : ConfigurationValidationBase, IFiscalImplementationConfiguration
    {
        #region Public members

        /// <summary>
        ///     Fiscal country. To determine which driver should be used.
        /// </summary>
        public abstract FiscalCountry FiscalCountry { get; }

        /// <summary>
        /// Shared by every country built on FLink, together with the receipt captions below.
        /// </summary>
        public bool CloudArchive { get; set; }

        public string ItemCaptionFormat { get; set; }

        public string FlinkHttpInterfaceUrl { get; set; }

        /// <summary>
        /// Nullable so that an unset encoding stays distinguishable from any numeric value.
        /// </summary>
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
        /// Starts empty; a payment type with no entry has no mapping to an FLink code.
        /// </summary>
        public Dictionary<PaymentType, int> FLinkPaymentMapping { get; set; } = new Dictionary<PaymentType, int>();

        public virtual void Encrypt(Guid uniqueClientId)
        {
            // Intentionaly empty
        }

        /// <summary>
        /// Virtual so that a country can carry values over from its earlier setup; none does here.
        /// </summary>
        public virtual bool PreserveValues(IFiscalImplementationConfiguration oldConfiguration)
        {
            // no values to preserve
            return false;
        }

        public virtual void UpdateCloudConfiguration(System.Guid uniqueClientId, Common.ICloudConnector connector)
        {
            // Intentionaly empty
        }

        public virtual void RemoveSensitiveData()
        {
            // Intentionaly empty
        }
        #endregion
    }
}
