/*
 * Defines the shared base for Greek myDATA providers that report documents to the tax platform,
 * along with the income classification payload type. A provider is picked by id in CreateProvider.
 * Each provider implements StoreDocument and Pay on top of the protected state the constructor
 * sets once: client, logger, country properties, storage, cash register id and debug writer.
 * Static helpers turn document data into the codes a provider sends: income classifications per
 * position, VAT exemption category, invoice type, and connected marks looked up from earlier
 * stored responses. _GetRestClient builds the authenticated camelCase JSON client that these
 * requests go through.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Extensions.Logging;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;
using RestSharp;
using RestSharp.Authenticators;
using RestSharp.Serializers.NewtonsoftJson;
using NorleZo.Cloud.Shared.DebugInfoWriter;
using NorleZo.Fiscalisation.Configuration;
using NorleZo.Fiscalisation.Implementation.Greece.MyDataProvider.Impact;
using NorleZo.Fiscalisation.Implementation.Greece.MyDataProvider.Primer;
using NorleZo.Fiscalisation.Model;
using NorleZo.Fiscalisation.Model.Document;
using NorleZo.Fiscalisation.Model.ElectronicPayment;
using NorleZo.Fiscalisation.Storage;
using NorleZo.Fiscalisation.Storage.DocumentStorage;

namespace NorleZo.Fiscalisation.Implementation.Greece.MyDataProvider
{
    /// <summary>
    /// One income classification entry for a position. GetIncomeClassificationForPosition returns a
    /// list of these, and they serialize in camelCase through the client from _GetRestClient.
    /// </summary>
    public class IncomeClassification
    {
        /// <summary>
        /// Deposit bookings leave this null, so the ignore setting drops the key from the JSON
        /// instead of writing null.
        /// </summary>
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public string ClassificationType { get; set; }
        public string ClassificationCategory { get; set; }
        /// <summary>
        /// Holds the net value rounded to two places and then multiplied by the caller's factor, so
        /// it can be negative.
        /// </summary>
        public decimal Amount { get; set; }
    }


    /// <summary>
    /// Derived providers must implement Pay and StoreDocument; every other member here is shared.
    /// </summary>
    public abstract class MyDataProviderBase
    {
        #region Protected members

        protected readonly string UniqueCashRegisterId;
        protected readonly GreeceFiscalProperties CountryProperties;
        protected readonly IDebugInfoWriter DebugInfoWriter;

        #endregion

        #region Ctors
        
        /// <summary>
        /// Every dependency is required. A null or empty cash register id also throws
        /// ArgumentNullException, because _getFiscalResponse writes that id into each response.
        /// </summary>
        public MyDataProviderBase(FiscalClient client, ILogger logger, GreeceFiscalProperties countryProperties, FiscalDataStorageProvider documentStorageProvider, string uniqueCashRegisterId, IDebugInfoWriter debugInfoWriter)
        {
            if (string.IsNullOrEmpty(uniqueCashRegisterId))
                throw new ArgumentNullException(nameof(uniqueCashRegisterId));

            Client = client ?? throw new ArgumentNullException(nameof(client));
            Logger = logger ?? throw new ArgumentNullException(nameof(logger));
            FiscalStorageProvider = documentStorageProvider ?? throw new ArgumentNullException(nameof(documentStorageProvider));
            CountryProperties = countryProperties ?? throw new ArgumentNullException(nameof(countryProperties));
            UniqueCashRegisterId = uniqueCashRegisterId;
            DebugInfoWriter = debugInfoWriter ?? throw new ArgumentNullException(nameof(debugInfoWriter));
        }

        #endregion

        #region Properties

        #region Client

        protected FiscalClient Client { get; }

        #endregion

        #region Logger

        protected ILogger Logger { get; }

        #endregion

        /// <summary>
        /// The cast runs on each access, so a client whose configuration is not the Greek type
        /// throws InvalidCastException here, for example while _GetRestClient reads the
        /// credentials.
        /// </summary>
        protected ClientConfigurationGreece ClientConfiguration => (ClientConfigurationGreece)Client.FiscalModulImplementationConfiguration;

        protected FiscalDataStorageProvider FiscalStorageProvider { get; }

        #endregion

        #region Abstract methods

        public abstract ElectronicPaymentResponse Pay(ElectronicPayment paymentData);

        public abstract FiscalResponse StoreDocument(Document document);

        #endregion

        #region Methods

        /// <summary>
        /// Matches the id without regard to case, so "primer" and "Primer" both give
        /// PrimerMyDataProvider. Any other id throws NotImplementedException, and a null or empty
        /// id throws ArgumentNullException.
        /// </summary>
        public static MyDataProviderBase CreateProvider(string providerId, FiscalClient client, ILogger logger, GreeceFiscalProperties countryProperties, FiscalDataStorageProvider documentStorageProvider, string uniqueCashRegisterId, IDebugInfoWriter debugInfoWriter)
        {
            if (string.IsNullOrEmpty(providerId))
                throw new ArgumentNullException(nameof(providerId));

            MyDataProviderBase provider;

            switch (providerId.ToUpper())
            {
                case "PRIMER":
                    provider = new PrimerMyDataProvider(client, logger, countryProperties, documentStorageProvider, uniqueCashRegisterId, debugInfoWriter);
                    break;
                case "IMPACT":
                    provider = new ImpactMyDataProvider(client, logger, countryProperties, documentStorageProvider, uniqueCashRegisterId, debugInfoWriter);
                    break;
                default:
                    throw new NotImplementedException($"Provider '{providerId}' is not implemented.");
            }

            return provider;
        }

        /// <summary>
        /// Response with the "," placeholder signature (as the other countries' empty responses)
        /// and no tax positions, QR code or uid; used wherever nothing is reported to the provider.
        /// </summary>
        internal FiscalResponse _getFiscalResponse()
        {
            return FiscalResponseGreece.GetFiscalResponseGreece(0, null, 0, ",", UniqueCashRegisterId, string.Empty, string.Empty, string.Empty, string.Empty, string.Empty, null);
        }

        /// <summary>
        /// Uses the same response frame as the overload above but carries the provider's signature,
        /// tax positions, QR code, invoice uid, authentication code and printing fields.
        /// </summary>
        internal FiscalResponse _getFiscalResponse(string signature, List<DocumentTaxPosition> taxPositions, string qrCode, string invoiceUid, string authenticationCode, Dictionary<string, string> printingFields)
        {
            return FiscalResponseGreece.GetFiscalResponseGreece(0, taxPositions, 0, signature, UniqueCashRegisterId, string.Empty, string.Empty, qrCode, invoiceUid, authenticationCode, printingFields);
        }

        /// <summary>
        /// Order matters: the transaction type is checked before vatIdentification. A
        /// PaymentOnAccount with vatIdentification 7 yields 5, and a Deposit yields null whatever
        /// its VAT id. Only other transaction types with vatIdentification 7 give 27.
        /// </summary>
        internal static int? GetVatExemptionCategory(BusinessTransactionType businessTransactionType, int vatIdentification)
        {
            if (businessTransactionType == BusinessTransactionType.PaymentOnAccount)
            {
                return 5;
            }
            else if (businessTransactionType == BusinessTransactionType.Deposit)
            {
                return null;
            }
            else if (vatIdentification == 7)
            {
                return 27;
            }

            return null;
        }

        /// <summary>
        /// Maps only item and booking positions; any other position throws. valueMultiplier is
        /// applied after rounding: NetValue 2.345 with multiplier -1 rounds to 2.34 (decimal
        /// rounding to even) and becomes -2.34.
        /// </summary>
        internal static List<IncomeClassification> GetIncomeClassificationForPosition(IBusinessTransactionTypePosition position, int valueMultiplier)
        {
            if (position is DocumentPositionItem positionItem)
            {
                #region DocumentPositionItem

                // An item without ItemType throws ArgumentException. Services and articles get
                // different categories with the same classification type, and any other ItemType
                // value throws.
                if (positionItem.ItemType.HasValue)
                {
                    switch (positionItem.ItemType.Value)
                    {
                        case ItemType.Service:
                            return new List<IncomeClassification> {
                                new IncomeClassification { ClassificationCategory = "category1_3", ClassificationType = "E3_561_003", Amount = Math.Round(positionItem.NetValue, 2) * valueMultiplier }
                            };
                        case ItemType.Article:
                            return new List<IncomeClassification> {
                                new IncomeClassification { ClassificationCategory = "category1_2", ClassificationType = "E3_561_003", Amount = Math.Round(positionItem.NetValue, 2) * valueMultiplier }
                            };
                        default:
                            throw new NotImplementedException($"ItemTaxType with value '{positionItem.ItemType.Value}' not implemented.");
                    }
                }
                else
                {
                    throw new ArgumentException($"Position of type '{positionItem.Type}' must have property '{nameof(positionItem.ItemType)}' set.");
                }

                #endregion
            }
            else if (position is DocumentPositionBooking bookingPosition)
            {
                #region DocumentPositionBooking

                // Only deposits produce a classification, and they set no type. Payment on
                // account, storno payment and rounding return null rather than an empty list, so
                // callers must handle null. Any other transaction type throws.
                switch (bookingPosition.BusinessTransactionType)
                {
                    case BusinessTransactionType.Deposit:
                        // Prepayment
                        return new List<IncomeClassification> { new IncomeClassification { ClassificationCategory = "category1_95", Amount = Math.Round(bookingPosition.NetValue, 2) * valueMultiplier } };
                    case BusinessTransactionType.PaymentOnAccount:
                        return null;
                    case BusinessTransactionType.StornoPayment:
                        return null;
                    case BusinessTransactionType.Rounding:
                        return null;
                    default:
                        throw new NotImplementedException($"Booking position with business transaction type '{bookingPosition.BusinessTransactionType}' not implemented at the moment.");
                }

                #endregion
            }
            else
            {
                throw new NotImplementedException($"Position of type '{position.Type}' not implemented.");
            }
        }

        /// <summary>
        /// Virtual, so a provider can change how its client is built. The stored password is
        /// decrypted with the client's unique id before HTTP basic auth. JSON uses camelCase names,
        /// so Amount is sent as amount.
        /// </summary>
        protected virtual RestClient _GetRestClient(string baseUrl)
        {
            RestClient restClient = new RestClient(baseUrl);
            restClient.Authenticator = new HttpBasicAuthenticator(this.ClientConfiguration.Username, ConfigurationProviderBase.DecryptString(Client.UniqueClientId, this.ClientConfiguration.Password));
            restClient.UseNewtonsoftJson(new JsonSerializerSettings() { ContractResolver = new DefaultContractResolver() { NamingStrategy = new CamelCaseNamingStrategy() }, Formatting = Formatting.Indented });
            return restClient;
        }

        /// <summary>
        /// Collects Mark references from the header first and then from the positions, looks each
        /// one up in storage, and returns the stored signatures that parse as long. Returns null
        /// when there is no Mark reference or when no signature is numeric. A reference that cannot
        /// be resolved throws rather than being skipped.
        /// </summary>
        protected static List<long> ResolveConnectedMarksAsLong(Document document, IDocumentStorageProvider documentStorageProvider)
        {
            List<DocumentReference> referencesToVerify = new List<DocumentReference>();

            // Check Header references
            if (document.DocumentReference != null && document.DocumentReference.ReferenceType == ReferenceType.Mark)
                referencesToVerify.Add(document.DocumentReference);

            // Check Position references
            foreach (DocumentPositionReference documentPositionReference in document.Positions.Where(w => w.PositionReference != null && w.PositionReference.ReferenceType == ReferenceType.Mark).Select(p => p.PositionReference))
            {
                referencesToVerify.Add(documentPositionReference);
            }

            // check if any of the references was found
            if (referencesToVerify.Count == 0)
                return null;

            // verify references and add signature to list
            List<long> connectedInvoiceMarks = new List<long>();
            foreach (var reference in referencesToVerify)
            {
                // query response by reference id
                var response = documentStorageProvider.GetDocumentResponse(reference, -1);

                if (response == null)
                {
                    throw new KeyNotFoundException("Document reference cannot be resolved (must be of this terminal).");
                }

                // Non-numeric signatures, such as the "," placeholder from _getFiscalResponse, are
                // skipped silently.
                if (long.TryParse(response.Signature, out long mark))
                {
                    connectedInvoiceMarks.Add(mark);
                }
            }

            // return null if no invoice marks found
            if (connectedInvoiceMarks.Count <= 0)
                return null;

            return connectedInvoiceMarks;
        }

        /// <summary>
        /// The sign selects the table to use. Receipt and Undefined share one code, PrePayment has
        /// its own, and every other document type throws NotImplementedException in either case.
        /// </summary>
        protected static string GetInvoiceTypeFromDocumentType(DocumentType documentType, bool isNegativeAmount)
        {
            if (isNegativeAmount)
            {
                switch (documentType)
                {
                    case DocumentType.Receipt:
                    case DocumentType.Undefined:
                        return "11.4";
                    case DocumentType.PrePayment:
                        return "8.5";
                    default:
                        throw new NotImplementedException();
                }
            }
            else
            {
                switch (documentType)
                {
                    case DocumentType.Receipt:
                    case DocumentType.Undefined:
                        return "11.1";
                    case DocumentType.PrePayment:
                        return "8.4";
                    default:
                        throw new NotImplementedException();
                }
            }
        }

        #endregion
    }
}
