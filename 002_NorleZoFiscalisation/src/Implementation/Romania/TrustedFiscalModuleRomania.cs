/*
 * Adapts the shared Flink-based trusted fiscal module to Romania by supplying its configuration,
 * required-attribute and fiscal-property types and overriding the country hooks. Responses are
 * built through FiscalResponseRomania, stamped with the current Unix time and the unique cash
 * register id. Payment types are translated through a configurable mapping with a fallback table,
 * and document validation is handed to RomaniaValidation. The simplified-invoice caption hooks
 * return empty strings, and client initialization returns null.
 */
using System;
using System.Collections.Generic;
using NorleZo.Fiscalisation.Configuration;
using NorleZo.Fiscalisation.Cloud;
using NorleZo.Fiscalisation.Entities;
using NorleZo.Fiscalisation.Model;
using NorleZo.Fiscalisation.Implementation.Shared.Flink;
using NorleZo.Fiscalisation.Model.Document;
using NorleZo.Fiscalisation.Storage;
using Microsoft.Extensions.Logging;

namespace NorleZo.Fiscalisation.Implementation.Romania
{
    public sealed class TrustedFiscalModuleRomania : TrustedFiscalModuleFlink<ClientConfigurationRomania, RomaniaFiscalisationRequiredAttribute, RomaniaFiscalProperties>
    {
        /// <summary>
        /// ClientConfiguration is read after the base constructor has run, so the cloud archive
        /// check sees the configuration the base set up. With CloudArchive on, a null or empty key
        /// or secret makes construction fail with CloudNotConnectedException.
        /// </summary>
        public TrustedFiscalModuleRomania(FiscalClient client,
         ILogger logger,
         Action<IFiscalImplementationConfiguration> storeConfiguration,
         FiscalDataStorageProvider storageProvider,

         CloudService cloudService = null,
         string cloudApiKey = null,
         string cloudApiSecret = null,
         IotService iotService = null)
         : base(client, logger, nameof(TrustedFiscalModuleRomania), storeConfiguration, true, storageProvider, cloudService, cloudApiKey, cloudApiSecret, iotService)
        {

            if(ClientConfiguration.CloudArchive)
            {
                if(string.IsNullOrEmpty(cloudApiKey) || string.IsNullOrEmpty(cloudApiSecret))
                {
                    throw new CloudNotConnectedException("If you want to use cloud archive you have to call cloud connect before you use the trusted fiscal module.");
                }
            }
        }

        public override FiscalClientStatus FiscalClientStatus
        {
            get
            {
                // Starts from the country-independent status built by the base class and only
                // overrides its state.
                var response = GetCountryUnspecificFiscalClientStatus();
                // The state is always reported as Initialized, whatever the base status returns.
                response.State = NorleZo.Fiscalisation.Model.FiscalClientState.Initialized;
                return response;
            }

        }
        /// <summary>
        /// This and each simplified-invoice caption, symbol and text hook below return an empty
        /// string, so the base class gets no wording for these receipt parts.
        /// </summary>
        protected override string SimplifiedInvoiceCaption
        {
            get
            {
                return string.Empty;
            }
        }


        protected override string SimplifiedReturnCaption
        {
            get
            {
                return string.Empty;
            }
        }



        protected override string SimplifiedInvoiceTaxNumberCaption
        {
            get
            {
                return string.Empty;
            }
        }

        protected override string SimplifiedInvoiceOriginalText
        {
            get
            {
                return string.Empty;
            }
        }

        protected override string SimplifiedInvoiceVatAmountCaption
        {
            get
            {
                return string.Empty;
            }
        }

        protected override string SimplifiedInvoiceNetAmountCaption
        {
            get
            {
                return string.Empty;
            }
        }

        protected override string SimplifiedInvoiceReferenceCaption
        {
            get
            {
                return string.Empty;
            }
        }
        protected override string SimplifiedInvoiceTaxSymbol
        {
            get
            {
                return string.Empty;
            }
        }

        protected override string SimplifiedInvoiceBusinessTaxNumberCaption
        {
            get
            {
                return string.Empty;
            }
        }

        /// <summary>
        /// Returns null rather than a FiscalResponse for any start document, so callers must not
        /// dereference the result.
        /// </summary>
        public override FiscalResponse InitializeClient(Document startDocument)
        {
            return null;
        }

        /// <summary>
        /// Memory status comes straight from the _fiscalPrinter held by the base class.
        /// </summary>
        public override MemoryStatus GetMemoryStatus()
        {
            return _fiscalPrinter.GetMemoryStatus();
        }

        protected override FiscalResponse GetEmptyFiscalResponse()
        {
            // Builds a placeholder response with document number 0, no tax positions, and empty
            // signature and texts, stamped with the current Unix seconds.
            return FiscalResponseRomania.GetFiscalResponseRomania(0, null, DateTimeOffset.Now.ToUnixTimeSeconds(), "", GetUniqueCashRegisterId(), "","", "");
        }

        protected override FiscalResponse GetCountrySpecificFiscalResponse(int fiscalDocumentNumber, string signature, List<DocumentTaxPosition> taxPositions, string userMessage = "")
        {
            // The timestamp is taken at call time, not from the document.
            return FiscalResponseRomania.GetFiscalResponseRomania(fiscalDocumentNumber, taxPositions, DateTimeOffset.Now.ToUnixTimeSeconds(), signature, GetUniqueCashRegisterId(), "", "", userMessage);
        }

        /// <summary>
        /// A mapping entry in the client configuration wins over the built-in table: if
        /// FLinkPaymentMapping holds the payment type, its value is returned and
        /// RomaniaValidation.SupportedPaymentsMapping is not consulted. A null configuration or
        /// mapping falls through to the table.
        /// </summary>
        protected override int GetFlinkPaymentType(PaymentType paymentType)
        {
            if (ClientConfiguration?.FLinkPaymentMapping != null && ClientConfiguration.FLinkPaymentMapping.ContainsKey(paymentType))
            {
                return ClientConfiguration.FLinkPaymentMapping[paymentType];
            }
            return RomaniaValidation.SupportedPaymentsMapping[paymentType];
        }

        /// <summary>
        /// reprintDocument is not passed on, so reprints go through the same validation as new
        /// documents.
        /// </summary>
        protected override List<DocumentValidationError> ValidateDocumentCountry(Document document, bool reprintDocument = false)
        {
            return RomaniaValidation.ValidateDocument(document);
        }

    }
}
