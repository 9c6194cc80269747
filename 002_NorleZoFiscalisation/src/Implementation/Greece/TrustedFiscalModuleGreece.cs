/*
 * Implements the Greek fiscal module by delegating to a myDATA provider chosen from the client
 * configuration at construction. Initialize, decommission, create, cancel and reprint do not
 * contact the provider; they return its placeholder response. StoreDocument filters by document
 * type, payment types and booking types and forwards only qualifying documents to the provider,
 * while Pay always goes straight through. ValidateDocumentImplementation adds Greek checks on item
 * types, card data and document numbers, and GetVatNumber strips country prefixes from VAT
 * numbers.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;
using Microsoft.Extensions.Logging;
using NorleZo.Cloud.Shared.DebugInfoWriter;
using NorleZo.Common;
using NorleZo.Common.Validation;
using NorleZo.Fiscalisation.Cloud;
using NorleZo.Fiscalisation.Configuration;
using NorleZo.Fiscalisation.Implementation;
using NorleZo.Fiscalisation.Implementation.Greece.MyDataProvider;
using NorleZo.Fiscalisation.Implementation.Greece.MyDataProvider.Impact;
using NorleZo.Fiscalisation.Implementation.Greece.MyDataProvider.Primer;
using NorleZo.Fiscalisation.Model;
using NorleZo.Fiscalisation.Model.Document;
using NorleZo.Fiscalisation.Model.ElectronicPayment;
using NorleZo.Fiscalisation.Storage;

namespace NorleZo.Fiscalisation.Implementation.Greece
{
    /// <summary>
    /// The generic arguments fix the configuration, attribute and properties types the base
    /// exposes, which is why ClientConfiguration here carries MyDataProviderType.
    /// </summary>
    public sealed class TrustedFiscalModuleGreece : TrustedFiscalModuleImplementationBase<ClientConfigurationGreece, GreeceFiscalisationRequiredAttribute, GreeceFiscalProperties>
    {
        #region Private members

        /// <summary>
        /// Set once in the constructor and used by every operation, including the empty response.
        /// </summary>
        private MyDataProviderBase _myDataProvider;

        #endregion

        #region Ctor

        public TrustedFiscalModuleGreece(
            FiscalClient client,
            ILogger logger,
            Action<IFiscalImplementationConfiguration> storeConfiguration,
            FiscalDataStorageProvider storageProvider,
            CloudService cloudService = null,
            string cloudApiKey = "",
            string cloudApiSecret = "",
            IotService iotService = null)
            : base(client, logger, "TrustedFiscalModuleGreece", storeConfiguration, storageProvider, cloudService, cloudApiKey, cloudApiSecret, iotService)
        {
            // The provider follows the configured enum, and unknown values throw
            // NotSupportedException, so a module cannot exist without a provider.
            // GetUniqueCashRegisterId can be called here because the base constructor has already
            // set Client.
            MyDataProviderType providerImplementationType = ClientConfiguration.MyDataProviderType;
            MyDataProviderBase myDataProvider;

            switch (providerImplementationType)
            {
                case MyDataProviderType.Primer:
                    myDataProvider = new PrimerMyDataProvider(client, logger, CountryProperties, storageProvider, GetUniqueCashRegisterId(), DebugInfoWriter);
                    break;
                case MyDataProviderType.Impact:
                    myDataProvider = new ImpactMyDataProvider(client, logger, CountryProperties, storageProvider, GetUniqueCashRegisterId(), DebugInfoWriter);
                    break;
                default:
                    throw new NotSupportedException(
                        $"myDATA provider '{ClientConfiguration.MyDataProviderType}' is not supported.");
            }

            _myDataProvider = myDataProvider;
        }

        #endregion

        #region TrustedFiscalModul

        /// <summary>
        /// Makes no country-specific checks; the shared status is always reported as Ready.
        /// </summary>
        public override NorleZo.Fiscalisation.Model.FiscalClientStatus FiscalClientStatus
        {
            get
            {
                var status = GetCountryUnspecificFiscalClientStatus();
                status.State = FiscalClientState.Ready;
                return status;
            }
        }

        /// <summary>
        /// Initialization sends nothing and returns the placeholder carrying the "," signature.
        /// </summary>
        public override NorleZo.Fiscalisation.FiscalResponse InitializeClient(NorleZo.Fiscalisation.Model.Document.Document startDocument)
        {
            return _myDataProvider._getFiscalResponse();
        }

        public override void MigrateClient(string serviceUrl, string param1 = null, string param2 = null, string param3 = null, string param4 = null, string param5 = null)
        {
            throw new NotImplementedException();
        }

        public override void MigrateClientFile(string importFile, string param1 = null, string param2 = null, string param3 = null, string param4 = null, string param5 = null)
        {
            throw new NotImplementedException();
        }

        public override NorleZo.Fiscalisation.FiscalResponse DecommissionClient(NorleZo.Fiscalisation.Model.Document.Document endDocument)
        {
            return _myDataProvider._getFiscalResponse();
        }

        public override NorleZo.Fiscalisation.FiscalResponse CreateDocument(NorleZo.Fiscalisation.Model.Document.DocumentType documentType)
        {
            return _myDataProvider._getFiscalResponse();
        }

        /// <summary>
        /// Only configured fiscal document types can reach the provider; all other types get the
        /// placeholder response.
        /// </summary>
        public override NorleZo.Fiscalisation.FiscalResponse StoreDocument(NorleZo.Fiscalisation.Model.Document.Document document)
        {
            if (document.DocumentType.In(CountryProperties.FiscalDocumentTypes))
            { 

                #region checks for valid Greece document content

                if (document.DocumentType == DocumentType.PrePayment)
                {
                    // A prepayment is sent only when every payment is by credit or EC card. With
                    // an empty payment list All returns true, so this check passes and the deposit
                    // check decides.
                    if (!document.Payments.All(a => a.PaymentType.Value.In(PaymentType.CreditCard, PaymentType.EcCard)))
                    {
                        return _myDataProvider._getFiscalResponse();
                    }

                    // A prepayment must contain a deposit booking and nothing else. Deposits mixed
                    // with other booking types throw, and prepayments without any deposit get the
                    // placeholder.
                    if (document.GetBookingPositions().Any(a => a.BusinessTransactionType == BusinessTransactionType.Deposit))
                    {
                        if (document.GetBookingPositions().Any(a => a.BusinessTransactionType != BusinessTransactionType.Deposit))
                        {
                            throw new InvalidOperationException("It is not allowed to mix deposit with other business transaction types at prepayment.");
                        }
                    }
                    else
                    {
                        return _myDataProvider._getFiscalResponse();
                    }
                }
                else if (document.DocumentType == DocumentType.Undefined)
                {
                    // Undefined documents are never sent, even though reaching this point means
                    // the type is listed as fiscal.
                    return _myDataProvider._getFiscalResponse();
                }

                #endregion


                // Reached by every other fiscal type and by prepayments that passed both checks
                // above.
                return _myDataProvider.StoreDocument(document);
            }

            return _myDataProvider._getFiscalResponse();
        }

        /// <summary>
        /// Cancellation is not reported and returns the same placeholder as an unsent document.
        /// </summary>
        public override NorleZo.Fiscalisation.FiscalResponse CancelDocument(NorleZo.Fiscalisation.Model.Document.Document document)
        {
            return _myDataProvider._getFiscalResponse();
        }

        /// <summary>
        /// Reprints are not reported either and also return the placeholder.
        /// </summary>
        public override NorleZo.Fiscalisation.FiscalResponse ReprintDocument(NorleZo.Fiscalisation.Model.Document.Document document, string reason, ReprintType? reprintType = null)
        {
            return _myDataProvider._getFiscalResponse();
        }

        /// <summary>
        /// Passes the store number, terminal number and '-' to the shared helper. The constructor
        /// hands the result to the provider, which writes it into every response.
        /// </summary>
        public override string GetUniqueCashRegisterId()
        {
            return TrustedFiscalModuleBase.GetUniqueCashRegisterId(Client.StoreNumber, Client.TerminalNumber, '-');
        }

        /// <summary>
        /// Forwarded unchanged; payment handling lies entirely with the provider.
        /// </summary>
        public override ElectronicPaymentResponse Pay(ElectronicPayment paymentData)
        {
            return _myDataProvider.Pay(paymentData);
        }

        #endregion

        #region Helper

        /// <summary>
        /// The prefix match ignores case: "EL123456789" and "el123456789" both give "123456789",
        /// and "TEST_EL123" drops its first five characters and gives "EL123". Without a known
        /// prefix the input comes back unchanged unless raiseException is true. Null or empty input
        /// always throws.
        /// </summary>
        public static string GetVatNumber(string vatNumberWithPrefix, bool raiseException = false)
        {
            if (string.IsNullOrEmpty(vatNumberWithPrefix))
                throw new ArgumentNullException(nameof(vatNumberWithPrefix));

            if (vatNumberWithPrefix.ToUpper().StartsWith("TEST_EL"))
                return vatNumberWithPrefix.Substring(5);

            if (vatNumberWithPrefix.ToUpper().StartsWith("EL"))
                return vatNumberWithPrefix.Substring(2);

            if (raiseException)
            {
                throw new FormatException("Vat number '" + vatNumberWithPrefix + "' has wrong format.");
            }

            return vatNumberWithPrefix;
        }

        #endregion

        /// <summary>
        /// Additional validations of validator from country module implementation (e.g. by law requirements).
        /// </summary>
        protected override List<DocumentValidationError> ValidateDocumentImplementation(Document document, bool reprintDocument = false, ReprintType? reprintType = null)
        {
            // Errors are collected, not thrown, and only for fiscal document types; for any other
            // type the list comes back empty.
            List<DocumentValidationError> errors = new List<DocumentValidationError>();

            // Positions of type Undefined or Item without ItemType are reported by position
            // number, because GetIncomeClassificationForPosition throws ArgumentException on such
            // items.
            if (document.DocumentType.In(CountryProperties.FiscalDocumentTypes))
            {
                // Item needs a tax type
                errors.AddRange(document.GetItemPositions().Where(w => w.Type.In(DocumentPositionType.Undefined, DocumentPositionType.Item) && !w.ItemType.HasValue).Select(s => new DocumentValidationError(ErrorLevel.Error, DocumentLevel.Position, "ItemTaxType must be set for position of type item/subitem.", s.PositionNumber.ToString())));

                // Payment with card => CardData must be set
                foreach (DocumentPayment payment in document.Payments)
                {
                    // A card payment needs CardData with both TerminalId and TransactionId. Each
                    // missing part adds its own error, so one payment can add two.
                    if (payment.PaymentType.Value.In(PaymentType.CreditCard, PaymentType.EcCard))
                    {
                        if (payment.CardData == null)
                        {
                            errors.Add(new DocumentValidationError(ErrorLevel.Error, DocumentLevel.Payment, "CardData object must be set when payment type equals CreditCard or EcCard.", ""));
                        }
                        else
                        {
                            if (string.IsNullOrEmpty(payment.CardData.TerminalId))
                                errors.Add(new DocumentValidationError(ErrorLevel.Error, DocumentLevel.Payment, "TerminalId of CardData object must be set when payment type equals CreditCard or EcCard.", ""));

                            if (string.IsNullOrEmpty(payment.CardData.TransactionId))
                                errors.Add(new DocumentValidationError(ErrorLevel.Error, DocumentLevel.Payment, "TransactionId of CardData object must be set when payment type equals CreditCard or EcCard.", ""));
                        }
                    }
                }

                // DocumentNumber 
                if (String.IsNullOrEmpty(document.DocumentNumber))
                {
                    errors.Add(new DocumentValidationError(ErrorLevel.Error, DocumentLevel.Document, "Document 'DocumentNumber' must not be empty.", ""));
                }
                else
                {
                    // Allows one to 20 digits only, with no sign, spaces or separators.
                    if (!Regex.IsMatch(document.DocumentNumber, "^\\d{1,20}$"))
                    {
                        errors.Add(new DocumentValidationError(ErrorLevel.Error, DocumentLevel.Document, "Document 'DocumentNumber' must be 1 to 20 characters long and may only exist of numbers.", ""));
                    }
                    else
                    {
                        // The regex still lets 20-digit values above the ulong range through, such
                        // as "99999999999999999999", and the parse catches those.
                        if (NumberValidation.OnlyNumbers(document.DocumentNumber) && !ulong.TryParse(document.DocumentNumber, NumberStyles.Any, CultureInfo.InvariantCulture, out _))
                        {
                            errors.Add(new DocumentValidationError(ErrorLevel.Error, DocumentLevel.Document, "Document 'DocumentNumber' must be a value between 0 and 18446744073709551615.", ""));
                        }
                    }
                }
            }

            return errors;
        }

        /// <summary>
        /// Empty responses requested by the base class use the provider's placeholder, the same one
        /// returned for documents that are not sent.
        /// </summary>
        protected override FiscalResponse GetEmptyFiscalResponse()
        {
            return _myDataProvider._getFiscalResponse();
        }
    }
}
