/*
 * Adapts the shared Flink trusted fiscal module to Poland by passing fixed settings to the base
 * constructor and overriding country hooks. When the client configuration asks for cloud archive,
 * construction fails unless both cloud API key and secret are given. Responses are built through
 * FiscalResponsePoland and stamped with the current Unix time and the unique cash register id.
 * Payment codes come from the client's own mapping, otherwise from PolandValidation's table.
 */
using Microsoft.Extensions.Logging;
using NorleZo.Fiscalisation.Configuration;
using NorleZo.Fiscalisation.Entities;
using NorleZo.Fiscalisation.Implementation.Shared.Flink;
using NorleZo.Fiscalisation.Model;
using NorleZo.Fiscalisation.Model.Document;
using NorleZo.Fiscalisation.Storage;
using System;
using System.Collections.Generic;
using NorleZo.Fiscalisation.Cloud;

namespace NorleZo.Fiscalisation.Implementation.Poland
{
    public sealed class TrustedFiscalModulePoland : TrustedFiscalModuleFlink<ClientConfigurationPoland, PolandFiscalisationRequiredAttribute, PolandFiscalProperties>
    {
        /// <summary>
        /// The base constructor runs before this body, so ClientConfiguration is read only after
        /// the base has been set up; the class name is passed as the module name.
        /// </summary>
        public TrustedFiscalModulePoland(FiscalClient client, ILogger logger, Action<IFiscalImplementationConfiguration> storeConfiguration, FiscalDataStorageProvider storageProvider, CloudService cloudService = null, string cloudApiKey = null, string cloudApiSecret = null, IotService iotService = null)
            : base(client, logger, nameof(TrustedFiscalModulePoland), storeConfiguration, true, storageProvider, cloudService, cloudApiKey, cloudApiSecret, iotService)
        {
            if (ClientConfiguration.CloudArchive)
            {
                // Either value being null or empty is enough to throw; with CloudArchive off,
                // missing credentials are accepted.
                if (string.IsNullOrEmpty(cloudApiKey) || string.IsNullOrEmpty(cloudApiSecret))
                {
                    throw new CloudNotConnectedException("If you want to use cloud archive you have to call cloud connect before you use the trusted fiscal module.");
                }
            }
        }

        #region Properties

        public override FiscalClientStatus FiscalClientStatus
        {
            get
            {
                // The shared status is fetched first and only its State is overwritten, so the
                // other fields keep their country-neutral values.
                FiscalClientStatus status = GetCountryUnspecificFiscalClientStatus();
                status.State = FiscalClientState.NoTSEAvailable; //Poland does not have a TSE
                return status;
            }
        }

        /// <summary>
        /// This override and the eight caption overrides after it all return an empty string for
        /// Poland.
        /// </summary>
        protected override string SimplifiedInvoiceCaption
        {
            get
            {
                return "";
            }
        }

        protected override string SimplifiedReturnCaption
        {
            get
            {
                return "";
            }
        }

        protected override string SimplifiedInvoiceTaxNumberCaption
        {
            get
            {
                return "";
            }
        }

        protected override string SimplifiedInvoiceOriginalText
        {
            get
            {
                return "";
            }
        }

        protected override string SimplifiedInvoiceVatAmountCaption
        {
            get
            {
                return "";
            }
        }

        protected override string SimplifiedInvoiceNetAmountCaption
        {
            get
            {
                return "";
            }
        }

        protected override string SimplifiedInvoiceReferenceCaption
        {
            get
            {
                return "";
            }
        }

        protected override string SimplifiedInvoiceTaxSymbol
        {
            get
            {
                return "";
            }
        }

        protected override string SimplifiedInvoiceBusinessTaxNumberCaption
        {
            get
            {
                return "";
            }
        }

        #endregion

        #region Method overrides

        /// <summary>
        /// This request is not supported for Poland, so it always returns null.
        /// </summary>
        public override FiscalResponse InitializeClient(Document startDocument)
        {
            return null;
        }

        public override MemoryStatus GetMemoryStatus()
        {
            // Throws on every call instead of returning a status, so callers must not query memory
            // status for Poland.
            throw new NotImplementedException("Memory status command is not implemented/available for Poland.");
        }
        
        protected override FiscalResponse GetEmptyFiscalResponse()
        {
            // Placeholder response with document number 0, no tax positions, and empty signature
            // and messages, which still carries the current time and register id.
            return FiscalResponsePoland.GetFiscalResponsePoland(0, (List<DocumentTaxPosition>)null, DateTimeOffset.Now.ToUnixTimeSeconds(), "", GetUniqueCashRegisterId(), "", "", "");
        }

        protected override FiscalResponse GetCountrySpecificFiscalResponse(int fiscalDocumentNumber, string signature, List<DocumentTaxPosition> taxPositions, string userMessage = "")
        {
            // The user message fills both of the last two parameters, and the sixth argument is
            // always empty.
            return FiscalResponsePoland.GetFiscalResponsePoland(fiscalDocumentNumber, taxPositions, DateTimeOffset.Now.ToUnixTimeSeconds(), signature, GetUniqueCashRegisterId(), "", userMessage, userMessage);
        }

        protected override int GetFlinkPaymentType(PaymentType paymentType)
        {
            // The null-conditional check lets a missing configuration or mapping fall back to the
            // default table; for example, a client mapping of a payment type to 3 returns 3
            // whatever PolandValidation's table holds for it.
            if (ClientConfiguration?.FLinkPaymentMapping != null && ClientConfiguration.FLinkPaymentMapping.ContainsKey(paymentType))
            {
                return ClientConfiguration.FLinkPaymentMapping[paymentType];
            }
            return PolandValidation.SupportedPaymentsMapping[paymentType];
        }

        protected override List<DocumentValidationError> ValidateDocumentCountry(Document document, bool reprintDocument = false)
        {
            // Validation is delegated entirely to PolandValidation, which receives only the
            // document.
            return PolandValidation.ValidateDocument(document);
        }
        #endregion
    }
}
