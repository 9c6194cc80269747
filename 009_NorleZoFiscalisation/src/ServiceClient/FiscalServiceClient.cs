using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.Net;
using System.Runtime.InteropServices;

using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;

using NorleZo.Common;
using NorleZo.Common.Validation;
using NorleZo.Fiscalisation.ServiceClient.Model;
using NorleZo.Fiscalisation.Model;
using NorleZo.Fiscalisation.Model.AuditLog;
using NorleZo.Fiscalisation.Attributes;
using NorleZo.Fiscalisation.Model.Document;
using NorleZo.Fiscalisation.Model.Receipts;
using NorleZo.Fiscalisation.Configuration;
using NorleZo.Fiscalisation.Implementation;
using NorleZo.Fiscalisation.Implementation.Austria.Dep;
using NorleZo.Fiscalisation.Implementation.France.TechnicalEventLog;
using NorleZo.Fiscalisation.Implementation.Italy.Printer;
using NorleZo.Fiscalisation.Implementation.Austria.Model;

namespace NorleZo.Fiscalisation.ServiceClient
{
    /// <summary>
    /// Exposed to COM under a fixed guid, with no class interface generated. COM callers reach the
    /// class only through IFiscalServiceClient, so this guid and that interface have to stay
    /// stable.
    /// </summary>
    [ComVisible(true)]
    [Guid("44FA4711-1A7E-4A92-A4B3-E8C0CF212559")]
    [ClassInterface(ClassInterfaceType.None)]
    public class FiscalServiceClient : GenericServiceClient, IFiscalServiceClient
    {
        /// <summary>
        /// Set once in the constructor and used to read replies only.
        /// </summary>
        private JsonSerializerSettings _jsonSettings;

        #region constructors
        
        /// <summary>
        /// Default endpoint for a service that runs on the same machine. It already ends with '/',
        /// so relative routes can be joined to it directly.
        /// </summary>
        public FiscalServiceClient() : this("http://localhost:7678/api/v1/")
        {
            
        }

        public FiscalServiceClient(string baseUrl) : base(baseUrl)
        {
            // Settings used to read every reply. Requests are written with the default JsonConvert
            // settings, so these converters apply only when reading.
            _jsonSettings = new JsonSerializerSettings();
            _jsonSettings.Converters.Add(new JsonEnumConverter());
            _jsonSettings.Converters.Add(new DocumentJsonConverter());
            // Lets replies fill non-public members of the model types, as the resolver's name
            // states.
            _jsonSettings.ContractResolver = new ContractResolverWithPrivates();
        }

        #endregion constructors

        #region properties

        /// <summary>
        /// Gets or sets the base URL of the fiscal service.
        /// </summary>
        public string FiscalServiceBaseUrl 
        { 
            get
            {
                return BaseUrl;
            }
            set
            {
                if (!value.EndsWith("/"))
                    BaseUrl = value + "/";
                else
                    BaseUrl = value;
            }
        }

        /// <summary>
        /// Contains the last result string of the call to fiscal service.
        /// </summary>
        public string LastServiceResponseString { get; set; }

        #endregion properties

        #region IFiscalService members

        /// <summary>
        /// Book opening stock to Fiscal Service.
        /// </summary>
        /// <param name="clientId"></param>
        /// <param name="userId"></param>
        /// <param name="userCaption"></param>
        /// <param name="openingStockPayment"></param>
        /// <returns></returns>
        public FiscalResponse BookOpeningStock(Guid clientId, string userId, string userCaption, List<Payment> openingStockPayment, string documentNumber = null, Guid? documentGuid = null, string documentId = null)
        {
            // Guid.Empty stands for a missing id and is rejected with ArgumentNullException, the
            // same as a null argument.
            if (clientId == Guid.Empty)
                throw new ArgumentNullException("clientId");
            if (String.IsNullOrEmpty(userId))
                throw new ArgumentNullException("userId");
            if (String.IsNullOrEmpty(userCaption))
                throw new ArgumentNullException("userCaption");
            if (openingStockPayment == null)
                throw new ArgumentNullException("openingStockPayment");

            // User id and caption are always sent. The document identifiers are added below only
            // when given.
            List<QueryParameter> queryParameters = new List<QueryParameter>()
            {
                new QueryParameter("userId", userId), new QueryParameter("userCaption", userCaption)
            };
            if (documentNumber != null)
                queryParameters.Add(new QueryParameter("documentNumber", documentNumber));
            if (documentGuid.HasValue)
                queryParameters.Add(new QueryParameter("documentGuid", documentGuid.ToString()));
            if (documentId != null)
                queryParameters.Add(new QueryParameter("documentId", documentId));

            // The guid is written in the default "D" form, for example
            // closing/0f8fc1e2-.../book/openingStock.
            string resultString = DoRequest("closing/" + clientId + "/book/openingStock"
                , "POST", JsonConvert.SerializeObject(openingStockPayment), queryParameters.ToArray());
            LastServiceResponseString = resultString;

            // Replies are read with _jsonSettings, so the enum and document converters apply.
            return JsonConvert.DeserializeObject<FiscalResponse>(resultString, _jsonSettings);
        }

        /// <summary>
        /// Book cash difference to Fiscal Service.
        /// </summary>
        /// <param name="clientId"></param>
        /// <param name="userId"></param>
        /// <param name="userCaption"></param>
        /// <param name="paymentToBook"></param>
        /// <param name="reason"></param>
        /// <returns></returns>
        public FiscalResponse BookCashDifference(Guid clientId, string userId, string userCaption
            , List<Payment> paymentToBook, string reason = "", string documentNumber = null, Guid? documentGuid = null, string documentId = null)
        {
            if (clientId == Guid.Empty)
                throw new ArgumentNullException("clientId");
            if (String.IsNullOrEmpty(userId))
                throw new ArgumentNullException("userId");
            if (String.IsNullOrEmpty(userCaption))
                throw new ArgumentNullException("userCaption");
            if (paymentToBook == null)
                throw new ArgumentNullException("paymentToBook");

            // The reason is always included, even when it is empty.
            List<QueryParameter> queryParameters = new List<QueryParameter>()
            {
                new QueryParameter("userId", userId), new QueryParameter("userCaption", userCaption)
                , new QueryParameter("reason", reason)
            };
            if (documentNumber != null)
                queryParameters.Add(new QueryParameter("documentNumber", documentNumber));
            if (documentGuid.HasValue)
                queryParameters.Add(new QueryParameter("documentGuid", documentGuid.ToString()));
            if (documentId != null)
                queryParameters.Add(new QueryParameter("documentId", documentId));

            string resultString = DoRequest("closing/" + clientId + "/book/cashDifference"
                , "PUT", JsonConvert.SerializeObject(paymentToBook), queryParameters.ToArray());
            LastServiceResponseString = resultString;

            return JsonConvert.DeserializeObject<FiscalResponse>(resultString, _jsonSettings);
        }

        /// <summary>
        /// Book cash lift to Fiscal Service.
        /// </summary>
        /// <param name="clientId"></param>
        /// <param name="userId"></param>
        /// <param name="userCaption"></param>
        /// <param name="payments"></param>
        /// <param name="isStockAmount"></param>
        /// <returns></returns>
        public FiscalResponse BookCashLift(Guid clientId, string userId, string userCaption, List<Payment> payments
            , bool isStockAmount, string documentNumber = null, Guid? documentGuid = null, string documentId = null)
        {
            if (clientId == Guid.Empty)
                throw new ArgumentNullException("clientId");
            if (String.IsNullOrEmpty(userId))
                throw new ArgumentNullException("userId");
            if (String.IsNullOrEmpty(userCaption))
                throw new ArgumentNullException("userCaption");
            if (payments == null)
                throw new ArgumentNullException("payments");
            
            // isStockAmount is always sent, even when false.
            List<QueryParameter> queryParameters = new List<QueryParameter>()
            {
                new QueryParameter("userId", userId), new QueryParameter("userCaption", userCaption)
                , new QueryParameter("isStockAmount", JsonConvert.SerializeObject(isStockAmount))
            };
            if (documentNumber != null)
                queryParameters.Add(new QueryParameter("documentNumber", documentNumber));
            if (documentGuid.HasValue)
                queryParameters.Add(new QueryParameter("documentGuid", documentGuid.ToString()));
            if (documentId != null)
                queryParameters.Add(new QueryParameter("documentId", documentId));

            string resultString = DoRequest("closing/" + clientId + "/book/cashLift"
                , "PUT", JsonConvert.SerializeObject(payments), queryParameters.ToArray());
            LastServiceResponseString = resultString;

            return JsonConvert.DeserializeObject<FiscalResponse>(resultString, _jsonSettings);
        }

        /// <summary>
        /// Get actual stock from Fiscal Service.
        /// </summary>
        /// <param name="clientId"></param>
        /// <returns></returns>
        public List<Payment> GetActualStock(Guid clientId)
        {
            if (clientId == Guid.Empty)
                throw new ArgumentNullException("clientId");

            // A GET with no body; null is passed for the payload.
            string resultString = DoRequest("closing/" + clientId + "/actualStock", "GET", null);
            LastServiceResponseString = resultString;

            return JsonConvert.DeserializeObject<List<Payment>>(resultString, _jsonSettings);
        }

        /// <summary>
        /// Cash check to Fiscal Service.
        /// </summary>
        /// <param name="clientId"></param>
        /// <param name="paymentsToCheck"></param>
        /// <returns></returns>
        public List<Payment> CashPointCheck(Guid clientId, List<Payment> paymentsToCheck)
        {
            if (clientId == Guid.Empty)
                throw new ArgumentNullException("clientId");
            if (paymentsToCheck == null)
                throw new ArgumentNullException("paymentsToCheck");

            // No query parameters here, unlike the booking calls.
            string resultString = DoRequest("closing/" + clientId + "/cashpointCheck", "POST"
                , JsonConvert.SerializeObject(paymentsToCheck));
            LastServiceResponseString = resultString;

            return JsonConvert.DeserializeObject<List<Payment>>(resultString, _jsonSettings);
        }

        /// <summary>
        /// Cash point close to Fiscal Service.
        /// </summary>
        /// <param name="clientId"></param>
        /// <param name="userId"></param>
        /// <param name="userCaption"></param>
        /// <param name="paymentsToCheck"></param>
        /// <param name="raiseCashDifferenceException"></param>
        /// <returns></returns>
        public FiscalResponse CashPointClose(Guid clientId, string userId, string userCaption, List<Payment> paymentsToCheck = null, bool raiseCashDifferenceException = false)
        {
            if (clientId == Guid.Empty)
                throw new ArgumentNullException("clientId");
            if (String.IsNullOrEmpty(userId))
                throw new ArgumentNullException("userId");
            if (String.IsNullOrEmpty(userCaption))
                throw new ArgumentNullException("userCaption");

            // The flag is always sent, even when false.
            List<QueryParameter> queryParameters = new List<QueryParameter>()
            {
                new QueryParameter("userId", userId), new QueryParameter("userCaption", userCaption)
                , new QueryParameter("raiseCashDifferenceException", JsonConvert.SerializeObject(raiseCashDifferenceException))
            };

            // A null payment list is allowed and is sent as the JSON literal null, not left out.
            string resultString = DoRequest("closing/" + clientId + "/cashpointClose", "POST"
                , JsonConvert.SerializeObject(paymentsToCheck), queryParameters.ToArray());
            LastServiceResponseString = resultString;

            return JsonConvert.DeserializeObject<FiscalResponse>(resultString, _jsonSettings);
        }

        /// <summary>
        /// Returns the end of day document related to the last transaction. Therefore first cash point close must be called.
        /// </summary>
        /// <param name="clientId"></param>
        /// <returns></returns>
        public Document GetEndOfDayDocument(Guid clientId)
        {
            if (clientId == Guid.Empty)
                throw new ArgumentNullException("clientId");

            string resultString = DoRequest("closing/" + clientId + "/endofdayDocument", "GET", null);
            LastServiceResponseString = resultString;

            // Deserialising a JSON null gives a null Document.
            return JsonConvert.DeserializeObject<Document>(resultString, _jsonSettings);
        }

        /// <summary>
        /// Returns date time of last closing. Returns null if there is no closing.
        /// </summary>
        /// <param name="clientId"></param>
        /// <returns></returns>
        public DateTimeOffset? GetLastClosing(Guid clientId)
        {
            if (clientId == Guid.Empty)
                throw new ArgumentNullException("clientId");

            string resultString = DoRequest("closing/" + clientId + "/lastClosing", "GET", null);
            LastServiceResponseString = resultString;

            DateTime? result =  JsonConvert.DeserializeObject<DateTime?>(resultString, _jsonSettings);
            // The service answers with a plain DateTime; it is wrapped in a DateTimeOffset here,
            // which takes the offset from the DateTime's Kind (the local zone for Local or
            // Unspecified values). A JSON null stays null, so "no closing yet" reaches the caller
            // as null.
            return result == null ? (DateTimeOffset?)null : new DateTimeOffset(result.GetValueOrDefault());
        }

        /// <summary>
        /// Returns whether a closing is necessary.
        /// </summary>
        /// <param name="clientId"></param>
        /// <returns></returns>
        public bool GetClosingNecessary(Guid clientId)
        {
            if (clientId == Guid.Empty)
                throw new ArgumentNullException("clientId");

            string resultString = DoRequest("closing/" + clientId + "/closingNecessary", "GET", null);
            LastServiceResponseString = resultString;

            // The reply must be the JSON literal true or false, or deserialisation throws.
            return JsonConvert.DeserializeObject<bool>(resultString, _jsonSettings);
        }

        /// <summary>
        /// Returns the guid for a given company identification (Steuernummer, UId or BusinessId).
        /// Returns null if no mapping can be found. Format of storeNumber and terminalNumber is technology dependent, 
        /// taken from technology configuration.
        /// </summary>
        /// <param name="companyIdentification"></param>
        /// <returns></returns>
        [Obsolete]
        public Guid? GetClientId(CompanyIdentification companyIdentification, string storeNumber, string terminalNumber)
        {
            if (companyIdentification == null)
                throw new ArgumentNullException("companyIdentification");
            if (String.IsNullOrEmpty(storeNumber))
                throw new ArgumentException("Value cannot be null or empty.", "storeNumber");
            if (String.IsNullOrEmpty(terminalNumber))
                throw new ArgumentException("Value cannot be null or empty.", "terminalNumber");

            // Store and terminal numbers are joined into the URL without escaping.
            string resultString = DoRequest("information/clientId?storeNumber=" + storeNumber
                + "&terminalNumber=" + terminalNumber, "POST"
                , JsonConvert.SerializeObject(companyIdentification));
            LastServiceResponseString = resultString;

            // The service answers with a bare guid string. Any text that does not parse as a Guid,
            // such as an error text or a quoted value, is swallowed, and the method returns null
            // instead of throwing.
            try
            {
                // The Guid constructor accepts several layouts, for example 32 hex digits with or
                // without dashes or braces. Surrounding JSON quotes would make it throw, and that
                // also ends in null.
                return new Guid(resultString);
            }
            catch
            {
            }

            return null;
        }

        /// <summary>
        /// Returns the status of the fiscal client.
        /// </summary>
        /// <param name="clientId"></param>
        /// <returns></returns>
        public FiscalClientStatus GetClientStatus(Guid clientId)
        {
            if (clientId == Guid.Empty)
                throw new ArgumentNullException("clientId");

            string resultString = DoRequest("information/client/" + clientId + "/status", "GET", null);
            LastServiceResponseString = resultString;

            // Read with _jsonSettings, like the other information calls.
            return JsonConvert.DeserializeObject<FiscalClientStatus>(resultString, _jsonSettings);
        }

        /// <summary>
        /// Returns the supported VAT definitions for the configured country.
        /// </summary>
        /// <returns></returns>
        public Vat[] GetSupportedVatDefinitions(Guid clientId)
        {
            if (clientId == Guid.Empty)
                throw new ArgumentNullException("clientId");

            string resultString = DoRequest("information/client/" + clientId + "/supportedVatDefinitions", "GET", null);
            LastServiceResponseString = resultString;

            // The VAT definitions are read as an array.
            return JsonConvert.DeserializeObject<Vat[]>(resultString, _jsonSettings);
        }

        /// <summary>
        /// Sets the behavior that if raised exception a copy of the document will be stored on disk so that user could re-read the document.
        /// Files on disk will be saved with extension based on JSON format.
        /// </summary>
        public void SetStoreErrorDocumentsToDisk(Guid clientId, bool storeErrorDocumentsToDisk)
        {
            if (clientId == Guid.Empty)
                throw new ArgumentNullException("clientId");

            string resultString = DoRequest("information/client/" + clientId + "/storeErrorDocumentsToDisk"
                , "POST", null, new QueryParameter("storeErrorDocumentsToDisk"
                , storeErrorDocumentsToDisk.ToString()));
            LastServiceResponseString = resultString;
        }

        /// <summary>
        /// Returns the flag set by the method SetStoreErrorDocumentsToDisk.
        /// </summary>
        public bool GetstoreErrorDocumentsToDisk(Guid clientId)
        {
            if (clientId == Guid.Empty)
                throw new ArgumentNullException("clientId");

            string resultString = DoRequest("information/client/" + clientId + "/storeErrorDocumentsToDisk", "GET", null);
            LastServiceResponseString = resultString;

            return JsonConvert.DeserializeObject<bool>(resultString, _jsonSettings);
        }

        /// <summary>
        /// Returns the VAT identification number for a specific VAT.
        /// </summary>
        /// <param name="clientId"></param>
        /// <param name="vatPercent">precision must be 2 only</param>
        /// <param name="requestDate"></param>
        /// <returns></returns>
        public int? GetVatIdentification(Guid clientId, decimal vatPercent, DateTime requestDate)
        {
            if (clientId == Guid.Empty)
                throw new ArgumentNullException("clientId");

            // The rate is written with the invariant culture, so 20.5 is sent as "20.5" under any
            // culture.
            string resultString = DoRequest("information/client/" + clientId + "/getVatIdentification"
                , "GET", null, new QueryParameter("vatPercent", vatPercent.ToString(System.Globalization.CultureInfo.InvariantCulture))
                , new QueryParameter("requestDate", requestDate));
            LastServiceResponseString = resultString;

            // A JSON null reply becomes a null int?.
            return JsonConvert.DeserializeObject<int?>(resultString, _jsonSettings);
        }

        /// <summary>
        /// Returns the VAT identification number for a specific VAT.
        /// </summary>
        /// <param name="countryCode">Iso 3166-1 alpha 3</param>
        /// <param name="vatPercent">precision must be 2 only</param>
        /// <param name="requestDate"></param>
        /// <returns></returns>
        public int? GetVatIdentification(string countryCode, decimal vatPercent, DateTime requestDate)
        {
            if (String.IsNullOrEmpty(countryCode))
                throw new ArgumentNullException("countryCode");
            // Only the length is checked: any three characters pass, and the case is not changed.
            if (countryCode.Length != 3)
                throw new ArgumentException("Country code must be iso 3601 alpha 3. Therefore country code must be 3 characters.");

            // The country code becomes a path segment as given.
            string resultString = DoRequest("information/" + countryCode + "/getVatIdentification"
                , "GET", null, new QueryParameter("vatPercent", vatPercent.ToString(System.Globalization.CultureInfo.InvariantCulture))
                , new QueryParameter("requestDate", requestDate));
            LastServiceResponseString = resultString;

            return JsonConvert.DeserializeObject<int?>(resultString, _jsonSettings);
        }

        /// <summary>
        /// Returns the VAT definition for the TaxFree rate. Returns null if not supported.
        /// </summary>
        /// <returns></returns>
        public Vat GetTaxFreeVat(Guid clientId)
        {
            if (clientId == Guid.Empty)
                throw new ArgumentNullException("clientId");

            string resultString = DoRequest("information/client/" + clientId + "/getTaxFreeVat", "GET", null);
            LastServiceResponseString = resultString;

            // A JSON null reply gives a null Vat, which is how "not supported" reaches the caller.
            return JsonConvert.DeserializeObject<Vat>(resultString, _jsonSettings);
        }

        public FiscalCountryProperties GetFiscalCountryProperties(FiscalCountry fiscalCountry)
        {
            // The enum is sent by its name, not its number.
            string resultString = DoRequest("information/countryProperties", "GET", null
                , new QueryParameter("fiscalCountry", fiscalCountry.ToString()));
            LastServiceResponseString = resultString;

            return JsonConvert.DeserializeObject<FiscalCountryProperties>(resultString, _jsonSettings);
        }

        public FiscalCountryProperties GetFiscalCountryProperties(Guid clientId)
        {
            if (clientId == Guid.Empty)
                throw new ArgumentNullException("clientId");

            // The country properties are looked up by client here instead of by country.
            string resultString = DoRequest("information/client/" + clientId + "/countryProperties"
                , "GET", null);
            LastServiceResponseString = resultString;

            return JsonConvert.DeserializeObject<FiscalCountryProperties>(resultString, _jsonSettings);
        }
        
        #endregion

        #region administration

        /// <summary>
        /// Creates client.
        /// </summary>
        /// <param name="client"></param>
        public void CreateClient(FiscalClient client)
        {
            // The client is sent as is, with no null check. A null client goes out as the JSON
            // literal null.
            string resultString = DoRequest("management/clients", "PUT", JsonConvert.SerializeObject(client));
            LastServiceResponseString = resultString;
        }

        /// <summary>
        /// Updates client configuration
        /// </summary>
        /// <param name="client"></param>
        public void UpdateClient(FiscalClient client, string cloudApiKey = "", string cloudApiSecret = "")
        {
            if (client == null)
                throw new ArgumentNullException("client");

            // Empty key and secret are the defaults, so a plain configuration update still sends
            // the wrapper object, with empty cloud fields.
            CreateClientWithCloudData body = new CreateClientWithCloudData()
            {
                FiscalClient = client,
                CloudApiKey = cloudApiKey,
                CloudApiSecret = cloudApiSecret
            };

            // POST to the same route that CreateClient uses with PUT; the verb sets whether the
            // client is created or updated.
            string resultString = DoRequest("management/clients", "POST", JsonConvert.SerializeObject(body));
            LastServiceResponseString = resultString;
        }

        /// <summary>
        /// Updates client configuration
        /// </summary>
        public void UpdateClientByCloud(Guid clientId, string cloudApiKey, string cloudApiSecret)
        {
            if (clientId == Guid.Empty)
                throw new ArgumentNullException("clientId");
            if(String.IsNullOrEmpty(cloudApiKey))
                throw new ArgumentNullException("cloudApiKey");
            if (String.IsNullOrEmpty(cloudApiSecret))
                throw new ArgumentNullException("cloudApiSecret");
            
            // The key goes in the query string, but the secret is sent in the request body as a
            // JSON string.
            string resultString = DoRequest("management/clients/byCloud/" + clientId + "?cloudApiKey=" + cloudApiKey
                , "PUT", JsonConvert.SerializeObject(cloudApiSecret));
            LastServiceResponseString = resultString;
        }

        /// <summary>
        /// Creates the client + if not exists slave also
        /// </summary>
        /// <returns>Client Unique Id</returns>
        public Guid CreateClientByCloud(CompanyIdentification companyIdentification, string storeNumber, string terminalNumber, string cloudApiKey, string cloudApiSecret)
        {
            if (companyIdentification == null)
                throw new ArgumentNullException("companyIdentification");
            if (String.IsNullOrEmpty(storeNumber))
                throw new ArgumentException("Value cannot be null or empty.", "storeNumber");
            if (String.IsNullOrEmpty(terminalNumber))
                throw new ArgumentException("Value cannot be null or empty.", "terminalNumber");
            if (String.IsNullOrEmpty(cloudApiKey))
                throw new ArgumentNullException("cloudApiKey");
            if (String.IsNullOrEmpty(cloudApiSecret))
                throw new ArgumentNullException("cloudApiSecret");

            // These values are joined into the URL without escaping. An identification, store
            // number or terminal number holding '&', '=' or '#' changes the query that the service
            // receives.
            string resultString = DoRequest("management/clients/byCloud?Type=" + companyIdentification.Type.ToString()
                + "&identification=" + companyIdentification.Identification + "&storeNumber=" + storeNumber
                + "&terminalNumber=" + terminalNumber + "&cloudApiKey=" + cloudApiKey, "PUT"
                , JsonConvert.SerializeObject(cloudApiSecret));
            LastServiceResponseString = resultString;

            // The reply is a JSON-quoted guid. It is unquoted first, and a reply that is not a
            // guid throws FormatException instead of giving back an empty guid.
            return new Guid(JsonConvert.DeserializeObject<string>(resultString));
        }

        /// <summary>
        /// Creates the client + if not exists slave also
        /// </summary>
        /// <returns>Client Unique Id</returns>
        public Guid CreateClientByCloud(Guid licenseConsumerId, string storeNumber, string terminalNumber, string cloudApiKey, string cloudApiSecret)
        {
            if (licenseConsumerId == Guid.Empty)
                throw new ArgumentNullException("licenseConsumerId");
            if (String.IsNullOrEmpty(storeNumber))
                throw new ArgumentException("Value cannot be null or empty.", "storeNumber");
            if (String.IsNullOrEmpty(terminalNumber))
                throw new ArgumentException("Value cannot be null or empty.", "terminalNumber");
            if (String.IsNullOrEmpty(cloudApiKey))
                throw new ArgumentNullException("cloudApiKey");
            if (String.IsNullOrEmpty(cloudApiSecret))
                throw new ArgumentNullException("cloudApiSecret");

            // Same layout as the CompanyIdentification overload: the identifiers and the key go in
            // the query and the secret goes in the body. The reply is a JSON string holding the
            // new client guid.
            string resultString = DoRequest("management/clients/byCloud/Id?licenseConsumerId=" + licenseConsumerId
                + "&storeNumber=" + storeNumber + "&terminalNumber=" + terminalNumber + "&cloudApiKey=" + cloudApiKey
                , "PUT", JsonConvert.SerializeObject(cloudApiSecret));
            LastServiceResponseString = resultString;

            return new Guid(JsonConvert.DeserializeObject<string>(resultString));
        }

        /// <summary>
        /// Restore the client (a backup (plus ptu) must be available in cloud)
        /// </summary>
        /// <returns>Client Unique Id</returns>
        public Guid RestoreClientByCloud(CompanyIdentification companyIdentification, string storeNumber, string terminalNumber, string cloudApiKey, string cloudApiSecret)
        {
            if (companyIdentification == null)
                throw new ArgumentNullException("companyIdentification");
            if (String.IsNullOrEmpty(storeNumber))
                throw new ArgumentException("Value cannot be null or empty.", "storeNumber");
            if (String.IsNullOrEmpty(terminalNumber))
                throw new ArgumentException("Value cannot be null or empty.", "terminalNumber");
            if (String.IsNullOrEmpty(cloudApiKey))
                throw new ArgumentNullException("cloudApiKey");
            if (String.IsNullOrEmpty(cloudApiSecret))
                throw new ArgumentNullException("cloudApiSecret");

            // Type is joined into the URL through its ToString text, the same as the explicit
            // ToString call in CreateClientByCloud.
            string resultString = DoRequest("management/clients/recovery/restoreByCloud?Type=" + companyIdentification.Type
                + "&identification=" + companyIdentification.Identification + "&storeNumber=" + storeNumber
                + "&terminalNumber=" + terminalNumber + "&cloudApiKey=" + cloudApiKey, "POST"
                , JsonConvert.SerializeObject(cloudApiSecret));
            LastServiceResponseString = resultString;

            return new Guid(JsonConvert.DeserializeObject<string>(resultString));
        }

        /// <summary>
        /// Creates the client based on the configuration. After creating client register on cloud and activates passed licenses. 
        /// </summary>
        /// <param name="fiscalClient"></param>
        /// <param name="licenses"></param>
        /// <param name="cloudApiKey"></param>
        /// <param name="cloudApiSecret"></param>
        public Guid CreateClientWithCloud(FiscalClient fiscalClient, List<string> licenses, string cloudApiKey, string cloudApiSecret)
        {
            if (fiscalClient == null)
                throw new ArgumentNullException("fiscalClient");
            // An empty licence list is treated the same as a missing one.
            if (licenses == null || licenses.Count == 0)
                throw new ArgumentNullException("licenses");
            if (String.IsNullOrEmpty(cloudApiKey))
                throw new ArgumentNullException("cloudApiKey");
            if (String.IsNullOrEmpty(cloudApiSecret))
                throw new ArgumentNullException("cloudApiSecret");

            // An anonymous object sets the JSON property names. They must stay as written
            // (fiscalClient, licenses, cloudApiKey, cloudApiSecret) for the service to bind them.
            var message = new { fiscalClient = fiscalClient, licenses = licenses, cloudApiKey = cloudApiKey, cloudApiSecret = cloudApiSecret };

            string resultString = DoRequest("management/clients/withCloud", "POST", JsonConvert.SerializeObject(message));
            LastServiceResponseString = resultString;

            return new Guid(JsonConvert.DeserializeObject<string>(resultString));
        }

        /// <summary>
        /// Returns all configured clients.
        /// </summary>
        /// <returns></returns>
        public FiscalClient[] GetClients()
        {
            string resultString = DoRequest("management/clients", "GET", null);
            LastServiceResponseString = resultString;

            return JsonConvert.DeserializeObject<FiscalClient[]>(resultString, _jsonSettings);
        }
        
        /// <summary>
        /// Get configuration of the fiscal device / client. 
        /// </summary>
        /// <param name="clientId"></param>
        /// <returns></returns>
        public FiscalClient GetClient(Guid clientId)
        {
            // An empty clientId is not rejected here and is sent as all zeros.
            string resultString = DoRequest("management/clients/" + clientId, "GET", null);
            LastServiceResponseString = resultString;

            return JsonConvert.DeserializeObject<FiscalClient>(resultString, _jsonSettings);
        }

        /// <summary>
        /// Return validation errors for a configuration of client.
        /// </summary>
        /// <param name="client"></param>
        /// <returns></returns>
        public List<ValidationError> ValidateClient(FiscalClient client)
        {
            string resultString = DoRequest("management/clients/validate", "POST", JsonConvert.SerializeObject(client));
            LastServiceResponseString = resultString;

            List<ValidationError> validationErrors = JsonConvert.DeserializeObject<List<ValidationError>>(resultString, _jsonSettings);
            return validationErrors;
        }

        public Guid GetClientId(Guid licenseConsumerId, string storeNumber, string terminalNumber)
        {
            if (licenseConsumerId == Guid.Empty)
                throw new ArgumentNullException("licenseConsumerId");
            if (String.IsNullOrEmpty(storeNumber))
                throw new ArgumentException("Value cannot be null or empty.", "storeNumber");
            if (String.IsNullOrEmpty(terminalNumber))
                throw new ArgumentException("Value cannot be null or empty.", "terminalNumber");

            // The query values are joined in unescaped; characters such as '&' or '#' in the store
            // or terminal number change the request.
            string resultString = DoRequest("management/clients/id?licenseConsumerId=" + licenseConsumerId + "&storeNumber=" +
                storeNumber + "&terminalNumber=" + terminalNumber, "GET", null);
            LastServiceResponseString = resultString;

            // Unlike the obsolete CompanyIdentification overload, the body is first read as a JSON
            // string, so the quotes around the guid are removed. A reply that cannot be read or
            // parsed becomes KeyNotFoundException, never a null or empty Guid.
            try
            {
                return new Guid(JsonConvert.DeserializeObject<string>(resultString));
            }
            catch
            {
            }
            // Only reached when deserialising or parsing failed. The caller therefore sees "not
            // found" for any unreadable reply, not only for a missing mapping.
            throw new KeyNotFoundException();
        }

        public Guid GetLicenseConsumerId(CompanyIdentification companyIdentification)
        {
            if (companyIdentification == null)
                throw new ArgumentNullException("companyIdentification");

            string resultString = DoRequest("management/clients/licenseConsumerId?type=" + companyIdentification.Type 
                + "&identification=" + companyIdentification.Identification, "GET", null);
            LastServiceResponseString = resultString;

            try
            {
                return new Guid(JsonConvert.DeserializeObject<string>(resultString));
            }
            catch
            {
            }
            // Same rule as GetClientId: any reply that does not hold a parseable guid string is
            // reported as KeyNotFoundException.
            throw new KeyNotFoundException();
        }

        /// <summary>
        /// Connects a client to cloud.
        /// </summary>
        /// <param name="clientId"></param>
        /// <param name="cloudApiKey"></param>
        /// <param name="cloudApiSecret"></param>
        public void CloudConnect(Guid clientId, string cloudApiKey, string cloudApiSecret)
        {
            if (clientId == Guid.Empty)
                throw new ArgumentNullException("clientId");
            if (String.IsNullOrEmpty(cloudApiKey))
                throw new ArgumentNullException("cloudApiKey");
            if (String.IsNullOrEmpty(cloudApiSecret))
                throw new ArgumentNullException("cloudApiSecret");

            // Nothing is read from the reply, so LastServiceResponseString keeps the reply of an
            // earlier call.
            DoRequest("management/cloud/connect?clientId=" + clientId.ToString() + "&cloudApiKey=" + cloudApiKey
                , "POST", JsonConvert.SerializeObject(cloudApiSecret));
        }

        /// <summary>
        /// Updates the fiscal device license on cloud
        /// </summary>
        /// <param name="clientId"></param>
        /// <param name="cloudApiKey"></param>
        /// <param name="cloudApiSecret"></param>
        public void UpdateLicense(Guid clientId, string cloudApiKey, string cloudApiSecret)
        {
            if (clientId == Guid.Empty)
                throw new ArgumentNullException("clientId");
            if (String.IsNullOrEmpty(cloudApiKey))
                throw new ArgumentNullException("cloudApiKey");
            if (String.IsNullOrEmpty(cloudApiSecret))
                throw new ArgumentNullException("cloudApiSecret");

            // The reply is ignored here as well, and LastServiceResponseString is left unchanged.
            DoRequest("management/cloud/updateLicense?clientId=" + clientId.ToString() + "&cloudApiKey=" + cloudApiKey
                , "POST", JsonConvert.SerializeObject(cloudApiSecret));
        }

        /// <summary>
        /// Initializes client for communication. Must be called for each configured client before first book.
        /// </summary>
        /// <param name="startDocument">Start document</param>
        public FiscalResponse InitializeClient(Document startDocument)
        {
            if (startDocument == null)
                throw new ArgumentNullException("startDocument");
            if (startDocument.UniqueClientId == Guid.Empty)
                throw new ArgumentException("UniqueClientId must not be empty");
            // Only a NullReceipt may start a client. Any other document type is refused before
            // sending.
            if (startDocument.DocumentType != DocumentType.NullReceipt)
                throw new ArgumentOutOfRangeException("startDocument", "Document type of startDocument must be NullReceipt.");
            
            string resultString = DoRequest("management/clients/initialize", "POST", JsonConvert.SerializeObject(startDocument));
            LastServiceResponseString = resultString;

            return JsonConvert.DeserializeObject<FiscalResponse>(resultString, _jsonSettings);
        }

        /// <summary>
        /// Migrates a fiscal device to another or reconfigure a fiscal device.
        /// </summary>
        /// <param name="clientId">Client id</param>
        /// <param name="serviceUrl">Url of new service must be valid and has to be reachable</param>
        /// <param name="timeOut">Maximum time waiting for service response, use null for default setting</param>
        /// <param name="param1">First parameter if not null</param>
        /// <param name="param2">Second parameter if not null</param>
        /// <param name="param3">Third parameter if not null</param>
        /// <param name="param4">Fourth parameter if not null</param>
        /// <param name="param5">Fifth parameter if not null</param>
        public void MigrateClient(Guid clientId, string serviceUrl, int? timeOut = 150000
            , string param1 = null, string param2 = null, string param3 = null, string param4 = null, string param5 = null)
        {
            if (String.IsNullOrEmpty(serviceUrl))
                throw new ArgumentNullException("serviceUrl");
            if (clientId == Guid.Empty)
                throw new ArgumentNullException("clientId");

            // TimeOut is a member of the base client, so this value applies to every later request
            // made through this instance, not only to the migration call.
            this.TimeOut = timeOut;

            string resultString;
            try
            {
                resultString = DoRequest("management/clients/migrate/" + clientId.ToString(), "POST", null
                    , new QueryParameter("serviceUrl", serviceUrl), new QueryParameter("param1", param1)
                    , new QueryParameter("param2", param2), new QueryParameter("param3", param3)
                    , new QueryParameter("param4", param4), new QueryParameter("param5", param5));
            }
            catch 
            {
                // On failure TimeOut goes back to null before the exception is rethrown. Callers
                // that catch the exception then continue with the default timeout instead of the
                // long migration timeout.
                this.TimeOut = null;
                // A bare throw keeps the original exception and its stack trace.
                throw;
            }
            // When the call succeeds, TimeOut is not reset here; the value set above stays in
            // force for later calls on this instance.
            LastServiceResponseString = resultString;
        }

        /// <summary>
        /// Migrate a device based on file
        /// </summary>
        public void MigrateClientFile(Guid clientId, string importFile, int? timeOut = 150000
            , string param1 = null, string param2 = null, string param3 = null, string param4 = null, string param5 = null)
        {
            if (String.IsNullOrEmpty(importFile))
                throw new ArgumentNullException("importFile");
            if (clientId == Guid.Empty)
                throw new ArgumentNullException("clientId");
            
            // The path goes to the service as a query value, not as an upload, so the service must
            // be able to open it. This check only proves that the file exists as seen from this
            // process.
            if (!File.Exists(importFile))
                throw new FileNotFoundException("File '" + importFile + "' not found.", importFile);

            this.TimeOut = timeOut;

            string resultString;
            try
            {
                resultString = DoRequest("management/clients/migrate/" + clientId.ToString() + "/file", "POST"
                    , null, new QueryParameter("importFile", importFile), new QueryParameter("param1", param1)
                    , new QueryParameter("param2", param2), new QueryParameter("param3", param3)
                    , new QueryParameter("param4", param4), new QueryParameter("param5", param5));
            }
            catch
            {
                // Same rule as MigrateClient: the timeout is reset to null only when the request
                // throws.
                this.TimeOut = null;
                throw;
            }
            LastServiceResponseString = resultString;
        }

        /// <summary>
        /// Decommissions client.
        /// </summary>
        /// <param name="endDocument">End document</param>
        public FiscalResponse DecommissionClient(Document endDocument)
        {
            if (endDocument == null)
                throw new ArgumentNullException("endDocument");
            if (endDocument.UniqueClientId == Guid.Empty)
                throw new ArgumentException("UniqueClientId must not be empty");
            // Decommissioning also accepts only a NullReceipt.
            if (endDocument.DocumentType != DocumentType.NullReceipt)
                throw new ArgumentOutOfRangeException("endDocument", "Document type of startDocument must be NullReceipt.");
            
            string resultString = DoRequest("management/clients/decommission", "POST", JsonConvert.SerializeObject(endDocument));
            LastServiceResponseString = resultString;

            return JsonConvert.DeserializeObject<FiscalResponse>(resultString, _jsonSettings);
        }

        /// <summary>
        /// Uploads a support package to cloud.
        /// </summary>
        /// <param name="clientId"></param>
        public void UploadSupportPackage(Guid clientId)
        {
            if (clientId == Guid.Empty)
                throw new ArgumentNullException("clientId");

            string resultString = DoRequest("management/clients/" + clientId + "/supportPackage", "PUT", null);
            LastServiceResponseString = resultString;
        }

        /// <summary>
        /// Returns the global short id. If not exists creates new one. 
        /// For Italy the lastest short id will be incremented by one and assigned to client. 
        /// Not for use to generate consecutive document numbers!
        /// </summary>
        /// <param name="clientId"></param>
        public string ActivateGlobalShortId(Guid clientId)
        {
            if (clientId == Guid.Empty)
                throw new ArgumentNullException("clientId");

            string resultString = DoRequest("management/clients/" + clientId + "/globalShortId", "POST", null);
            LastServiceResponseString = resultString;

            // The reply is handed back as raw text, so any JSON quotes the service adds stay in
            // the string.
            return resultString;
        }

        /// <summary>
        /// Administrator level command to start or stop sending to cloud.
        /// </summary>
        public void CloudMessageQueueCommand(string command)
        {
            if (String.IsNullOrEmpty(command))
                throw new ArgumentNullException("command");
            // The comparison is case-insensitive, so "Start" and "stop" also pass. The command is
            // then sent unchanged, in its original case.
            if (command.ToUpper() != "START" && command.ToUpper() != "STOP")
                throw new ArgumentOutOfRangeException("command", "Command must be 'start' or 'stop'.");

            // HEAD is used as the verb for this command. A HEAD reply carries no body, so the
            // result string is not expected to hold data.
            string resultString = DoRequest("management/cloud/queue", "HEAD", null
                , new QueryParameter("command", command));
            LastServiceResponseString = resultString;
        }

        /// <summary>
        /// Administrator level command to backup configured client.
        /// </summary>
        public void BackupClient(Guid clientId, string filename, bool removeClient = false)
        {
            if (clientId == Guid.Empty)
                throw new ArgumentNullException("clientId");
            if (String.IsNullOrEmpty(filename))
                throw new ArgumentNullException("filename");

            string resultString = DoRequest("management/clients/recovery/" + clientId + "/backup", "GET", null
                , new QueryParameter("filename", filename), new QueryParameter("removeClient", removeClient.ToString()));
            LastServiceResponseString = resultString;
        }

        /// <summary>
        /// Administrator level to restore a configured client.
        /// </summary>
        public void RestoreClient(string filename, bool overWrite = false)
        {
            if (String.IsNullOrEmpty(filename))
                throw new ArgumentNullException("filename");

            string resultString = DoRequest("management/clients/recovery/restore", "POST", null
                , new QueryParameter("filename", filename), new QueryParameter("overWrite", overWrite.ToString()));
            LastServiceResponseString = resultString;
        }

        /// <summary>
        /// Returns true if configured client has the access license configured else false.
        /// </summary>
        /// <param name="clientId"></param>
        /// <param name="accessLicenseId"></param>
        /// <returns></returns>
        public bool HasAccessLicense(Guid clientId, string accessLicenseId)
        {
            if (clientId == Guid.Empty)
                throw new ArgumentNullException("clientId");
            if (String.IsNullOrEmpty(accessLicenseId))
                throw new ArgumentNullException("accessLicenseId");

            // The licence id is sent as a query value, which the parameter type carries.
            string resultString = DoRequest("management/clients/" + clientId + "/licenses/accessLicense", "GET", null
                , new QueryParameter("accessLicenseId", accessLicenseId));
            LastServiceResponseString = resultString;

            // Read with default settings; the reply must be the JSON literal true or false.
            return JsonConvert.DeserializeObject<bool>(resultString);
        }

        public bool HasLicense(Guid clientId, string licenseId)
        {
            if (clientId == Guid.Empty)
                throw new ArgumentNullException("clientId");
            if (String.IsNullOrEmpty(licenseId))
                throw new ArgumentNullException("licenseId");

            string resultString = DoRequest("management/clients/" + clientId + "/licenses/license", "GET", null
                , new QueryParameter("licenseId", licenseId));
            LastServiceResponseString = resultString;

            return JsonConvert.DeserializeObject<bool>(resultString);
        }

        #endregion

        #region country depended commands

        #region austria specific

        /// <summary>
        /// Returns the start receipt
        /// </summary>
        /// <param name="clientId"></param>
        /// <returns></returns>
        public string Austria_GetStartReceipt(Guid clientId)
        {
            if (clientId == Guid.Empty)
                throw new ArgumentNullException("clientId");

            string resultString = DoRequest("management/austria/" + clientId + "/dep/startReceipt", "GET", null);
            LastServiceResponseString = resultString;

            // The start receipt comes back as raw text, not deserialised.
            return resultString;
        }

        /// <summary>
        /// Gets the paths of all files a with DEP data.
        /// </summary>
        /// <param name="clientId"></param>
        /// <param name="fromDate">Optional greater or equal value for file selection;</param>
        /// <param name="tillDate">Optional lesser or equal value for file selection;</param>
        /// <returns></returns>
        public List<string> Austria_GetMonthReceipts(Guid clientId, DateTime? fromDate, DateTime? tillDate)
        {
            if (clientId == Guid.Empty)
                throw new ArgumentNullException("clientId");

            // A null entry stands for an omitted filter. Only the bounds that have a value are
            // built here; a null element in the parameter array is passed to DoRequest as is.
            string resultString = DoRequest("management/austria/" + clientId + "/dep/monthReceipts", "GET"
                , null, (fromDate.HasValue ? new QueryParameter("fromDate", fromDate) : null)
                , (tillDate.HasValue ? new QueryParameter("tillDate", tillDate) : null));
            LastServiceResponseString = resultString;

            return JsonConvert.DeserializeObject<List<string>>(resultString, _jsonSettings);
        }

        /// <summary>
        /// Gets the DEP data of the DEP files stored in the DEP folder
        /// </summary>
        /// <param name="clientId"></param>
        /// <param name="fromDate">Optional greater or equal value for file selection;</param>
        /// <param name="tillDate">Optional lesser or equal value for file selection;</param>
        /// <returns></returns>
        public Dep Austria_ExportDep(Guid clientId, DateTime fromDate, DateTime tillDate)
        {
            if (clientId == Guid.Empty)
                throw new ArgumentNullException("clientId");

            string resultString = DoRequest("management/austria/" + clientId + "/dep",
                "GET", null
                , new QueryParameter("fromDate", fromDate)
                , new QueryParameter("tillDate", tillDate)
                );
            LastServiceResponseString = resultString;

            // Both bounds are always sent, unlike Austria_GetMonthReceipts.
            return JsonConvert.DeserializeObject<Dep>(resultString, _jsonSettings);
        }
        public void Austria_ExportDep131(Guid clientId, DateTime fromDate, DateTime tillDate, string filename)
        {
            if (clientId == Guid.Empty)
                throw new ArgumentNullException("clientId");

            // The result is written to the given file by the base client rather than read as a
            // string, so LastServiceResponseString is not updated.
            DownloadFile("management/austria/" + clientId + "/dep131",
                "GET", filename, null
                , new QueryParameter("fromDate", fromDate)
                , new QueryParameter("tillDate", tillDate)
                );
        }

        #region Fiskaly Only Calls - No talk with FON

        /// <summary>
        /// Verifies if security certificate is activated on fiskaly
        /// </summary> 
        public List<SignatureDeviceActivated> Austria_GetSecurityCertificatesActivated(Guid clientId, bool registerIfNot = false)
        {
            if (clientId == Guid.Empty)
                throw new ArgumentNullException("clientId");

            string resultString = DoRequest("management/austria/" + clientId + "/fon/certificate",
                "GET", null
                , new QueryParameter("registerIfNot", registerIfNot.ToString()));
            LastServiceResponseString = resultString;
            // These Austria calls read their replies without _jsonSettings, so the custom
            // converters and the private-member resolver are not used for them.
            return JsonConvert.DeserializeObject<List<SignatureDeviceActivated>>(resultString);
        }

        /// <summary>
        /// Registers a security certificate to Fiskaly if not already registered
        /// </summary> 
        public bool Austria_RegisterSecurityCertificate(Guid clientId, string certificateSerial = null)
        {
            if (clientId == Guid.Empty)
                throw new ArgumentNullException("clientId");

            string resultString = DoRequest("management/austria/" + clientId + "/fon/certificate",
                "POST", null
                , new QueryParameter("certificateSerial", certificateSerial));
            LastServiceResponseString = resultString;
            return JsonConvert.DeserializeObject<bool>(resultString);
        }

        /// <summary>
        /// Recommissions a security certificate to Fiskaly if not already recommissioned
        /// </summary> 
        public bool Austria_RecommissioningSecurityCertificate(Guid clientId, DateTime recommissionDate,string certificateSerial = null, bool useConfiguration = true)
        {
            if (clientId == Guid.Empty)
                throw new ArgumentNullException("clientId");

            string resultString = DoRequest("management/austria/" + clientId + "/fon/certificate",
                "PUT", null
                , new QueryParameter("recommissionDate", recommissionDate)
                , new QueryParameter("certificateSerial", certificateSerial)
                , new QueryParameter("useConfiguration", useConfiguration.ToString()));
            LastServiceResponseString = resultString;
            return JsonConvert.DeserializeObject<bool>(resultString);
        }

        /// <summary>
        /// Unregisters a security certificate to Fiskaly if not already unregistered
        /// </summary> 
        public bool Austria_UnRegisterSecurityCertificate(Guid clientId, int reason, string certificateSerial = null)
        {
            // The unregister request sends the reason and the certificate serial in its query.
            if (clientId == Guid.Empty)
                throw new ArgumentNullException("clientId");

            string resultString = DoRequest("management/austria/" + clientId + "/fon/certificate",
                "DELETE", null
                , new QueryParameter("reason", reason.ToString())
                , new QueryParameter("certificateSerial", certificateSerial));
            LastServiceResponseString = resultString;
            return JsonConvert.DeserializeObject<bool>(resultString);
        }

        #endregion

        #region Fiskaly Cash Register

        /// <summary>
        /// Verifies if the client is activated on fiskaly
        /// </summary> 
        /// <returns>Returns true if client is registered on fiskaly</returns>
        public bool Austria_GetCashRegisterActivated(Guid clientId, bool expectedResponse)
        {
            if (clientId == Guid.Empty)
                throw new ArgumentNullException("clientId");

            // expectedResponse is sent as "True" or "False" through bool.ToString.
            string resultString = DoRequest("management/austria/" + clientId + "/fon/cashregister",
                "GET", null
                , new QueryParameter("expectedResponse", expectedResponse.ToString()));
            LastServiceResponseString = resultString;

            return JsonConvert.DeserializeObject<bool>(resultString);
        }

        /// <summary>
        /// Regisers client on FON if not already registered
        /// </summary> 
        /// <returns>Returns true if client is registered on fiskaly</returns>
        public bool Austria_RegisterCashRegister(Guid clientId)
        {
            if (clientId == Guid.Empty)
                throw new ArgumentNullException("clientId");

            string resultString = DoRequest("management/austria/" + clientId + "/fon/cashregister",
                "POST", null);
            LastServiceResponseString = resultString;

            return JsonConvert.DeserializeObject<bool>(resultString);
        }

        /// <summary>
        /// Recommission client on FON if not already recommissioned
        /// </summary> 
        public bool Austria_RecommissioningCashRegister(Guid clientId, DateTime recommissionDate)
        {
            if (clientId == Guid.Empty)
                throw new ArgumentNullException("clientId");

            string resultString = DoRequest("management/austria/" + clientId + "/fon/cashregister",
                "PUT", null, new QueryParameter("recommissionDate", recommissionDate));
            LastServiceResponseString = resultString;

            return JsonConvert.DeserializeObject<bool>(resultString);
        }

        /// <summary>
        /// UnRegisters client on FON
        /// </summary> 
        /// <param name="reason">optional param to unregister the cash register with a specific reason.</param>
        /// <param name="fromDate">optional param to unregister the cash register from a specific date.</param>
        public bool Austria_UnregisterCashRegister(Guid clientId, int? reason = null, DateTime? fromDate = null)
        {
            if (clientId == Guid.Empty)
                throw new ArgumentNullException("clientId");

            string resultString;
            List<QueryParameter> queries = new List<QueryParameter>();
            if (reason != null)
                queries.Add(new QueryParameter("reason", reason.ToString()));
            if (fromDate != null)
                queries.Add(new QueryParameter("fromDate", fromDate));
            // With no optional filter the request is sent without query parameters at all. With
            // one or both filters only those that are set are sent.
            if (queries.Count > 0)
                resultString = DoRequest("management/austria/" + clientId + "/fon/cashregister",
                "DELETE", null, queries.ToArray());
            else
                resultString = DoRequest("management/austria/" + clientId + "/fon/cashregister",
                "DELETE", null);
            LastServiceResponseString = resultString;

            return JsonConvert.DeserializeObject<bool>(resultString);
        }

        #endregion

        #region Fiskaly Document Status

        /// <summary>
        /// Checks if the receipt was already sent to FON and successfully validated.
        /// </summary>
        /// <param name="clientId">Identifier of the client</param>
        public bool Austria_CheckLastDocumentValidatedOnFon(Guid clientId)
        {
            if (clientId == Guid.Empty)
                throw new ArgumentNullException("clientId");

            string resultString = DoRequest("management/austria/" + clientId + "/fon/document",
                "GET", null);
            LastServiceResponseString = resultString;

            return JsonConvert.DeserializeObject<bool>(resultString);
        }

        /// <summary>
        /// Checks if the receipt was already sent to FON and successfully validated.
        /// </summary>
        /// <param name="clientId">Identifier of the client</param>
        public bool Austria_CheckDocumentValidatedOnFon(Guid clientId, string depDocument)
        {

            if (clientId == Guid.Empty)
                throw new ArgumentNullException("clientId");

            // The document text becomes a path segment. It is escaped so that characters such as
            // '/', '?' or '#' in it cannot change the route or start a query string.
            depDocument = Uri.EscapeDataString(depDocument);

            string resultString = DoRequest("management/austria/" + clientId + "/fon/document/" + depDocument,
                "GET", null);
            LastServiceResponseString = resultString;

            return JsonConvert.DeserializeObject<bool>(resultString);
        }
        #endregion

        #endregion

        #region germany specific

        /// <summary>
        /// Returns transaction numbers of all started transactions (TSE Firmware only).
        /// </summary>
        /// <returns>List of started transaction numbers.</returns>
        public List<long> TseListStartedTransactions(Guid clientId)
        {
            if (clientId == Guid.Empty)
                throw new ArgumentNullException("clientId");

            string resultString = DoRequest("management/germany/" + clientId + "/tse/listTransactions"
                , "GET", null);
            LastServiceResponseString = resultString;

            return JsonConvert.DeserializeObject<List<Int64>>(resultString, _jsonSettings);
        }

        /// <summary>
        /// Cancels all started transactions in the TSE without signing.
        /// </summary>
        /// <returns></returns>
        public List<FiscalResponse> CancelStartedTransactions(Guid clientId)
        {
            if (clientId == Guid.Empty)
                throw new ArgumentNullException("clientId");

            // The same route as the listing call; only the DELETE verb turns the listing into a
            // cancellation.
            string resultString = DoRequest("management/germany/" + clientId + "/tse/listTransactions"
                , "DELETE", null);
            LastServiceResponseString = resultString;

            return JsonConvert.DeserializeObject<List<FiscalResponse>>(resultString, _jsonSettings);
        }

        /// <summary>
        /// Updates the firmware of the TSE.
        /// </summary>
        /// <param name="version">Firmware version.</param>
        /// <returns></returns>
        public string TseUpdateFirmware(Guid clientId, string version)
        {
            if (clientId == Guid.Empty)
                throw new ArgumentNullException("clientId");
            if (String.IsNullOrEmpty(version))
                throw new ArgumentNullException("version");

            string resultString = DoRequest("management/germany/" + clientId + "/tse/updateFirmware"
                , "POST", null, new QueryParameter("version", version));
            LastServiceResponseString = resultString;

            // The firmware result is returned as raw text.
            return resultString;
        }

        /// <summary>
        /// Exports the audit files (PTU) stored in the archive.
        /// </summary>
        /// <param name="fromDate">Optional greater or equal value for file selection;</param>
        /// <param name="tillDate">Optional lesser or equal value for file selection;</param>
        /// <param name="filenamePath">Path to the output file (where to save it)</param>
        /// <param name="type">0 for XML, 1 for JSON</param>
        public void ExportTaxonomy(Guid clientId, DateTime fromDate, DateTime tillDate, string filenamePath, int type = 0)
        {
            if (clientId == Guid.Empty)
                throw new ArgumentNullException("clientId");
            if (String.IsNullOrEmpty(filenamePath))
                throw new ArgumentNullException("filenamePath");
            // Path.GetDirectoryName returns an empty string for a bare file name, and
            // Directory.Exists("") is false, so a file name with no folder part is rejected here.
            if (!Directory.Exists(Path.GetDirectoryName(filenamePath)))
                throw new DirectoryNotFoundException("Directory " + Path.GetDirectoryName(filenamePath) + " not found.");

            // The type is sent as its number, for example "0" or "1".
            DownloadFile("management/germany/" + clientId + "/taxonomy", "GET", filenamePath, null
                , new QueryParameter("fromDate", fromDate), new QueryParameter("tillDate", tillDate)
                , new QueryParameter("type", type.ToString()));
        }

        /// <summary>
        /// Exports the tareport in the fiscal days on the archive.
        /// </summary>
        /// <param name="filenamePath">Path to the output file (where to save it)</param>
        /// <param name="deleteData">Optional parameter to delete all transactions starting at the beginning of the data and before October 1st, 2020</param>
        public void ExportTar(Guid clientId, string filenamePath, bool deleteData = false)
        {
            if (clientId == Guid.Empty)
                throw new ArgumentNullException("clientId");
            if (String.IsNullOrEmpty(filenamePath))
                throw new ArgumentNullException("filenamePath");
            // A bare file name with no folder part fails this check as well.
            if (!Directory.Exists(Path.GetDirectoryName(filenamePath)))
                throw new DirectoryNotFoundException("Directory " + Path.GetDirectoryName(filenamePath) + " not found.");

            DownloadFile("management/germany/" + clientId + "/tse/tar", "GET", filenamePath, null
                , new QueryParameter("deleteData", deleteData.ToString()));
        }

        /// <summary>
        /// Returns the actual amount of open offline signatures.
        /// </summary>
        public int GetTseOpenofflineSignatureCount(Guid clientId)
        {
            if (clientId == Guid.Empty)
                throw new ArgumentNullException("clientId");

            string resultString = DoRequest("management/germany/" + clientId + "/tse/openOfflineSignatures/count"
                , "GET", null);
            LastServiceResponseString = resultString;

            // The reply must be a plain JSON integer.
            return JsonConvert.DeserializeObject<Int32>(resultString, _jsonSettings);
        }

        /// <summary>
        /// Returns the IDs of open offline signatures.
        /// </summary>
        public List<Int64> GetTseOpenOfflineSignatures(Guid clientId)
        {
            if (clientId == Guid.Empty)
                throw new ArgumentNullException("clientId");

            string resultString = DoRequest("management/germany/" + clientId + "/tse/openOfflineSignatures"
                , "GET", null);
            LastServiceResponseString = resultString;

            return JsonConvert.DeserializeObject<List<Int64>>(resultString, _jsonSettings);
        }

        /// <summary>
        /// Processes the given amount of the open offline signatures.
        /// </summary>
        public void ProcessTseOpenOfflineSignatures(Guid clientId, Int32 count)
        {
            if (clientId == Guid.Empty)
                throw new ArgumentNullException("clientId");

            // count is sent as plain decimal text and is not range-checked here.
            string resultString = DoRequest("management/germany/" + clientId + "/tse/openOfflineSignatures", "PUT"
                , null, new QueryParameter("count", count.ToString()));
            LastServiceResponseString = resultString;
        }

        #endregion

        #region Germany
        
        /// <summary>
        /// Uploads folders to the cloud archive
        /// </summary>
        /// <param name="clientId"></param>
        /// <param name="uploadFolders"></param>
        public void CloudArchiveUploadGermany(Guid clientId, List<UploadInfo> uploadFolders)
        {
            if (clientId == Guid.Empty)
                throw new ArgumentNullException("clientId");
            if (uploadFolders == null)
                throw new ArgumentNullException("uploadFolders");
            if (uploadFolders.Count == 0)
                throw new ArgumentException("uploadFolders must contain at least one UploadInfo.", "uploadFolders");

            // An empty folder list is rejected before sending, so the service always gets at least
            // one UploadInfo.
            string resultString = DoRequest("archive/de/" + clientId, "POST"
                , JsonConvert.SerializeObject(uploadFolders));
            LastServiceResponseString = resultString;
        }

        /// <summary>
        /// Dump files from the cloud archive
        /// </summary>
        /// <param name="clientId"></param>
        /// <param name="fromDate"></param>
        /// <param name="tillDate"></param>
        /// <param name="destinationFolder"></param>
        public void CloudArchiveDownloadGermany(Guid clientId, DateTime fromDate, DateTime tillDate, string destinationFolder)
        {
            if (clientId == Guid.Empty)
                throw new ArgumentNullException("clientId");
            if (String.IsNullOrEmpty(destinationFolder))
                throw new ArgumentNullException("destinationFolder");

            // The destination folder is passed as a value for the service to use; it is not
            // checked on this machine.
            string resultString = DoRequest("archive/de/" + clientId, "GET", null
                , new QueryParameter("fromDate", fromDate), new QueryParameter("tillDate", tillDate)
                , new QueryParameter("destinationFolder", destinationFolder));
            LastServiceResponseString = resultString;
        }

        #endregion

        #region Denmark
        
        /// <summary>
        /// Exports SAFT file
        /// </summary>
        public void Denmark_ExportSafT(Guid clientId, string userId, DateTime fromDate, DateTime tillDate, string filenamePath)
        {
            if (clientId == Guid.Empty)
                throw new ArgumentNullException("clientId");
            if (String.IsNullOrEmpty(filenamePath))
                throw new ArgumentNullException("filenamePath");
            if (String.IsNullOrEmpty(userId))
                throw new ArgumentNullException("userId");
            // A file name without a folder part fails this check.
            if (!Directory.Exists(Path.GetDirectoryName(filenamePath)))
                throw new DirectoryNotFoundException("Directory " + Path.GetDirectoryName(filenamePath) + " not found.");

            // The parameter order in the query does not matter; the service reads them by name.
            DownloadFile("management/denmark/" + clientId + "/saft", "GET", filenamePath, null
                , new QueryParameter("fromDate", fromDate)
                , new QueryParameter("userId", userId), new QueryParameter("tillDate", tillDate));
        }

        #endregion

        #region Spain

        /// <summary>
        /// Exports Ticket Bai file (XML file) in one folder, the invoice is the same as the xml file.
        /// </summary>
        /// <param name="clientId"></param>
        /// <param name="fromDate"></param>
        /// <param name="tillDate"></param>
        /// <param name="filenamePath"></param>
        public void Spain_ExportTicketBai(Guid clientId, DateTime? fromDate, DateTime? tillDate, string filenamePath)
        {
            if (clientId == Guid.Empty)
                throw new ArgumentNullException();
            
            // filenamePath is not checked for null or empty here. A bare file name fails the
            // directory check.
            if (!Directory.Exists(Path.GetDirectoryName(filenamePath)))
                throw new DirectoryNotFoundException("Directory " + Path.GetDirectoryName(filenamePath) + " not found.");

            List<QueryParameter> parameters = new List<QueryParameter>();
            // Only the bounds that have a value are sent. With neither bound set, the request
            // carries no date filter at all.
            if (fromDate.HasValue)
                parameters.Add(new QueryParameter("fromDate", fromDate.Value));
            if (tillDate.HasValue)
                parameters.Add(new QueryParameter("tillDate", tillDate.Value));

            DownloadFile("management/spain/" + clientId + "/ticketBai", "GET", filenamePath, null, parameters.ToArray());
        }

        /// <summary>
        /// Exports Ticket Bai file the xml and the json together in one folder for a single invoice.
        /// </summary>
        /// <param name="clientId"></param>
        /// <param name="documentNumber"></param>
        /// <param name="filenamePath"></param>
        public void Spain_ExportTicketBai(Guid clientId, string documentNumber, string filenamePath)
        {
            if (clientId == Guid.Empty)
                throw new ArgumentNullException();

            if (!Directory.Exists(Path.GetDirectoryName(filenamePath)))
                throw new DirectoryNotFoundException("Directory " + Path.GetDirectoryName(filenamePath) + " not found.");

            // documentNumber is put into the path without escaping or a null check.
            DownloadFile("management/spain/" + clientId + "/ticketBai/" + documentNumber, "GET", filenamePath, null);
        }

        #endregion

        #region France 

        /// <summary>
        /// Returns the technical event log (log.jet) stored on the device.
        /// </summary>
        /// <param name="clientId"></param>
        /// <param name="fromDate"></param>
        /// <param name="tillDate"></param>
        /// <returns></returns>
        public List<Implementation.France.TechnicalEventLog.JetEntry> France_GetEventLog(Guid clientId, DateTime fromDate, DateTime tillDate)
        {
            if (clientId == Guid.Empty)
                throw new ArgumentNullException();

            List<QueryParameter> parameters = new List<QueryParameter>()
            {
                new QueryParameter("fromDate", fromDate), new QueryParameter("tillDate", tillDate)
            };

            string resultString = DoRequest("management/france/" + clientId + "/eventlog", "GET", null, parameters.ToArray());
            LastServiceResponseString = resultString;

            // JetEntry is reached through the France.TechnicalEventLog using, which is the same
            // type named in the return value.
            return JsonConvert.DeserializeObject<List<JetEntry>>(resultString, _jsonSettings);
        }

        /// <summary>
        /// Verifies an archive. Returns a list of validation errors. An empty list means that the archive is valid.
        /// </summary>
        /// <param name="clientId"></param>
        /// <param name="filename"></param>
        /// <returns></returns>
        public List<ValidationError> France_VerifyArchive(Guid clientId, string filename)
        {
            if (clientId == Guid.Empty)
                throw new ArgumentNullException("clientId");
            if (String.IsNullOrEmpty(filename))
                throw new ArgumentNullException("filename");

            if (!File.Exists(filename))
                throw new FileNotFoundException("File '" + filename + "' not found.", filename);

            // The archive is streamed as multipart form data under a random name ending in .json;
            // the using block closes the file even if the request throws.
            using (FileStream fileStream = File.OpenRead(filename))
            {
                string resultString = DoMultiPartFormDataRequest("management/france/archive/" + clientId + "/verify"
                    , "POST", Guid.NewGuid().ToString() + ".json", fileStream, null);
                LastServiceResponseString = resultString;

                return JsonConvert.DeserializeObject<List<ValidationError>>(resultString);
            }
        }

        #endregion

        #region Hungary

        /// <summary>
        /// Send a ping test message to the TaxAuthority Server. Hungary Technology only.
        /// </summary>
        public void Hungary_PingTaxAuthorityServer(Guid clientId)
        {
            if (clientId == Guid.Empty)
                throw new ArgumentNullException("clientId");

            string resultString = DoRequest("management/hungary/" + clientId + "/commands/ping", "POST", null);
            LastServiceResponseString = resultString;
        }

        /// <summary>
        /// Enables USB mode. Hungary Technology only.
        /// </summary>
        public void Hungary_EnableUsbMode(Guid clientId)
        {
            if (clientId == Guid.Empty)
                throw new ArgumentNullException("clientId");

            string resultString = DoRequest("management/hungary/" + clientId + "/commands/enableUsb", "POST", null);
            LastServiceResponseString = resultString;
        }

        /// <summary>
        /// Disables USB mode. Hungary Technology only.
        /// </summary>
        public void Hungary_DisableUsbMode(Guid clientId)
        {
            if (clientId == Guid.Empty)
                throw new ArgumentNullException("clientId");

            string resultString = DoRequest("management/hungary/" + clientId + "/commands/disableUsb", "POST", null);
            LastServiceResponseString = resultString;
        }

        /// <summary>
        /// Prints the control strip of the given fiscal day.
        /// </summary>
        /// <param name="clientId"></param>
        /// <param name="fiscalDay"></param>
        public void Hungary_PrintDocumentList(Guid clientId, int fiscalDay)
        {
            if (clientId == Guid.Empty)
                throw new ArgumentNullException("clientId");

            string resultString = DoRequest("management/hungary/" + clientId + "/commands/printDocumentList/" + fiscalDay, "POST", null);
            LastServiceResponseString = resultString;
        }

        /// <summary>
        /// Returns the closing number of the last added closing entry.
        /// </summary>
        /// <param name="clientId"></param>
        /// <returns></returns>
        public int Hungary_GetLastClosingNumber(Guid clientId)
        {
            if (clientId == Guid.Empty)
                throw new ArgumentNullException("clientId");

            // No null, empty or format check runs before the conversion below.
            string resultString = DoRequest("management/hungary/" + clientId + "/lastClosingNumber", "GET", null);
            
            // Unlike the other calls, the reply is not read as JSON and is not kept in
            // LastServiceResponseString. Convert.ToInt32 returns 0 for a null string and throws
            // FormatException for text that is not a plain integer, for example a quoted number.
            return Convert.ToInt32(resultString);
        }

        #endregion

        #region Bulgaria

        /// <summary>
        /// Downloads the Z-Protocol (zero report) for the Bulgaria fiscal clients.
        /// </summary>
        /// <param name="clientId"></param>
        /// <param name="detailed"></param>
        /// <param name="fromDate"></param>
        /// <param name="tillDate"></param>
        /// <param name="filename"></param>
        public void Bulgaria_ExportZReportByDate(Guid clientId, bool detailed, DateTime fromDate, DateTime tillDate, string filename)
        {
            if (clientId == Guid.Empty)
                throw new ArgumentNullException("clientId");

            DownloadFile("management/bulgaria/" + clientId + "/reports/zreport", "GET", filename, null, new QueryParameter("detailed", detailed.ToString())
                , new QueryParameter("fromDate", fromDate), new QueryParameter("tillDate", tillDate));
        }

        /// <summary>
        /// Downloads the Z-Protocol (zero report) for Bulgaria fiscal clients, after block number.
        /// </summary>
        /// <param name="clientId"></param>
        /// <param name="fromBlock"></param>
        /// <param name="toBlock"></param>
        /// <param name="filename"></param>
        public void Bulgaria_ExportZReportByBlock(Guid clientId, uint fromBlock, uint toBlock, string filename)
        {
            if (clientId == Guid.Empty)
                throw new ArgumentNullException("clientId");

            // Block numbers go out under the fromDate and tillDate names, written as decimal text.
            // For example fromBlock 5 and toBlock 12 send fromDate=5 and tillDate=12.
            DownloadFile("management/bulgaria/" + clientId + "/reports/block", "GET", filename, null, new QueryParameter("fromDate", fromBlock.ToString())
                , new QueryParameter("tillDate", toBlock.ToString()));
        }

        /// <summary>
        /// Downloads the Z-Protocol print dump for Bulgaria fiscal clients, after zReportNumber number (KLEN process).
        /// </summary>
        /// <param name="clientId"></param>
        /// <param name="zReportNumberFrom"></param>
        /// <param name="zReportNumberTo"></param>
        /// <param name="filename"></param>
        public void Bulgaria_ExportKlen(Guid clientId, uint zReportNumberFrom, uint zReportNumberTo, string filename)
        {
            if (clientId == Guid.Empty)
                throw new ArgumentNullException("clientId");

            // The z-report numbers also travel in the fromDate and tillDate parameters, as plain
            // decimal text.
            DownloadFile("management/bulgaria/" + clientId + "/reports/klen", "GET", filename, null, new QueryParameter("fromDate", zReportNumberFrom.ToString())
                , new QueryParameter("tillDate", zReportNumberTo.ToString()));
        }

        #endregion

        #region Poland

        /// <summary>
        /// Downloads the Z-Protocol (zero report) for the Poland fiscal clients.
        /// </summary>
        /// <param name="clientId"></param>
        /// <param name="detailed"></param>
        /// <param name="fromDate"></param>
        /// <param name="tillDate"></param>
        /// <param name="filename"></param>
        public void Poland_ExportZReportByDate(Guid clientId, bool detailed, DateTime fromDate, DateTime tillDate, string filename)
        {
            if (clientId == Guid.Empty)
                throw new ArgumentNullException("clientId");

            DownloadFile("management/poland/" + clientId + "/reports/zreport", "GET", filename, null, new QueryParameter("detailed", detailed.ToString())
                , new QueryParameter("fromDate", fromDate), new QueryParameter("tillDate", tillDate));
        }

        /// <summary>
        /// Downloads the Z-Protocol (zero report) for Poland fiscal clients, after block number.
        /// </summary>
        /// <param name="clientId"></param>
        /// <param name="fromBlock"></param>
        /// <param name="toBlock"></param>
        /// <param name="filename"></param>
        public void Poland_ExportZReportByBlock(Guid clientId, uint fromBlock, uint toBlock, string filename)
        {
            if (clientId == Guid.Empty)
                throw new ArgumentNullException("clientId");

            // Block numbers are sent in the fromDate and tillDate parameters, as decimal text.
            DownloadFile("management/poland/" + clientId + "/reports/block", "GET", filename, null, new QueryParameter("fromDate", fromBlock.ToString())
                , new QueryParameter("tillDate", toBlock.ToString()));
        }

        /// <summary>
        /// Downloads the Z-Protocol print dump for Poland fiscal clients, after zReportNumber number (KLEN process).
        /// </summary>
        /// <param name="clientId"></param>
        /// <param name="zReportNumberFrom"></param>
        /// <param name="zReportNumberTo"></param>
        /// <param name="filename"></param>
        public void Poland_ExportKlen(Guid clientId, uint zReportNumberFrom, uint zReportNumberTo, string filename)
        {
            if (clientId == Guid.Empty)
                throw new ArgumentNullException("clientId");

            // The z-report range is sent in the fromDate and tillDate parameters.
            DownloadFile("management/poland/" + clientId + "/reports/klen", "GET", filename, null, new QueryParameter("fromDate", zReportNumberFrom.ToString())
                , new QueryParameter("tillDate", zReportNumberTo.ToString()));
        }

        #endregion

        #region Romania

        /// <summary>
        /// Downloads the Z-Protocol (zero report) for the Romania fiscal clients.
        /// </summary>
        /// <param name="clientId"></param>
        /// <param name="detailed"></param>
        /// <param name="fromDate"></param>
        /// <param name="tillDate"></param>
        /// <param name="filename"></param>
        public void Romania_ExportZReportByDate(Guid clientId, bool detailed, DateTime fromDate, DateTime tillDate, string filename)
        {
            if (clientId == Guid.Empty)
                throw new ArgumentNullException("clientId");

            DownloadFile("management/romania/" + clientId + "/reports/zreport", "GET", filename, null, new QueryParameter("detailed", detailed.ToString())
                , new QueryParameter("fromDate", fromDate), new QueryParameter("tillDate", tillDate));
        }

        /// <summary>
        /// Downloads the Z-Protocol (zero report) for Romania fiscal clients, after block number.
        /// </summary>
        /// <param name="clientId"></param>
        /// <param name="fromBlock"></param>
        /// <param name="toBlock"></param>
        /// <param name="filename"></param>
        public void Romania_ExportZReportByBlock(Guid clientId, uint fromBlock, uint toBlock, string filename)
        {
            if (clientId == Guid.Empty)
                throw new ArgumentNullException("clientId");

            // Block numbers are sent in the fromDate and tillDate parameters.
            DownloadFile("management/romania/" + clientId + "/reports/block", "GET", filename, null, new QueryParameter("fromDate", fromBlock.ToString())
                , new QueryParameter("tillDate", toBlock.ToString()));
        }

        #endregion

        #region Italy

        /// <summary>
        /// Gets description of current lottery status from Italy printer.
        /// </summary>
        /// <param name="clientId"></param>
        /// <returns></returns>
        public LotteryStatus Italy_GetLotteryStatus(Guid clientId)
        {
            if (clientId == Guid.Empty)
                throw new ArgumentNullException("clientId");

            string resultString = DoRequest("management/italy/" + clientId + "/lotteryStatus", "GET", null);
            LastServiceResponseString = resultString;

            // Read with _jsonSettings.
            return JsonConvert.DeserializeObject<LotteryStatus>(resultString, _jsonSettings);
        }

        #endregion

        #endregion country depended commands

        #region transactions and documents

        /// <summary>
        /// Create a document to be send to service containing specific data. Please make sure to use the responce document.
        /// </summary>
        /// <param name="clientId">The client identification the document is send for. (Document.UniqueClientId)</param>
        /// <param name="documentType">The document type of the document.</param>
        /// <returns>Document with minimum data.</returns>
        public FiscalResponse CreateDocument(Guid clientId, DocumentType documentType)
        {
            // No check for an empty clientId here; the guid and the enum name go straight into the
            // query.
            string resultString = DoRequest("transactions/createDocument?uniqueClientId=" + clientId.ToString()
                + "&documentType=" + documentType.ToString(), "PUT", null);
            LastServiceResponseString = resultString;

            return JsonConvert.DeserializeObject<FiscalResponse>(resultString, _jsonSettings);
        }

        /// <summary>
        /// Books a document to service. Use CreateDocument first and set all neccessary information in the resulting document.
        /// </summary>
        /// <param name="document">Document to be booked.</param>
        /// <returns>Resulting document. Contains all data needed for print or archive.</returns>
        public FiscalResponse StoreDocument(Document document)
        {
            if (document == null)
                throw new ArgumentNullException("document");

            // Requests are written with the default settings, without the custom converters used
            // for replies.
            string resultString = DoRequest("transactions/storeDocument", "POST"
                , JsonConvert.SerializeObject(document));
            LastServiceResponseString = resultString;

            return JsonConvert.DeserializeObject<FiscalResponse>(resultString, _jsonSettings);
        }

        /// <summary>
        /// Reverts a document from the service. Use CreateDocument first and set all neccessary information in the resulting RevertDocument. Then call this routine.
        /// </summary>
        /// <param name="document">Document to be booked.</param>
        /// <returns>Resulting document. Contains all data needed for print or archive.</returns>
        public Document RevertDocument(Document document)
        {
            if (document == null)
                throw new ArgumentNullException("document");

            string resultString = DoRequest("transactions/revertDocument", "POST"
                , JsonConvert.SerializeObject(document));
            LastServiceResponseString = resultString;

            // Unlike StoreDocument, this returns the Document itself, not a FiscalResponse.
            return JsonConvert.DeserializeObject<Document>(resultString, _jsonSettings);
        }

        /// <summary>
        /// Cancels a document.
        /// In countries cancellation is allowed, document will be declared as stored, else exception will be raised.
        /// </summary>
        /// <param name="document"></param>
        /// <returns>Resulting document with fiscal data.</returns>
        public FiscalResponse CancelDocument(Document document)
        {
            if (document == null)
                throw new ArgumentNullException("document");

            string resultString = DoRequest("transactions/cancelDocument", "POST"
                , JsonConvert.SerializeObject(document));
            LastServiceResponseString = resultString;

            // Whether the cancellation is accepted depends on the country, as the summary says.
            return JsonConvert.DeserializeObject<FiscalResponse>(resultString, _jsonSettings);
        }

        /// <summary>
        /// Reprints the document with the given guid.
        /// </summary>
        public FiscalResponse ReprintDocument(Guid clientId, Guid documentGuid, User user, string reason
            , int daysBack = -1, ReprintType? reprintType = null)
        {
            if (clientId == Guid.Empty)
                throw new ArgumentNullException("clientId");
            if (documentGuid == Guid.Empty)
                throw new ArgumentNullException("documentGuid");
            if (user == null)
                throw new ArgumentNullException("user");

            // reprintType is nullable, so a null value turns into an empty string here and is
            // still sent as a reprintType parameter.
            string resultString = DoRequest("transactions/reprintDocument/"
                + clientId + "/" + documentGuid.ToString(), "PUT", JsonConvert.SerializeObject(user)
                , new QueryParameter("daysBack", daysBack.ToString()), new QueryParameter("reason", reason)
                , new QueryParameter("reprintType", reprintType.ToString()));
            LastServiceResponseString = resultString;

            return JsonConvert.DeserializeObject<FiscalResponse>(resultString, _jsonSettings);
        }

        /// <summary>
        /// Informs the fiscal device on start to reprint a document with specific document number. Alpha Numeric.
        /// </summary>
        /// <param name="document">document must contain valid Document.UniqueClientId.</param>
        /// <returns></returns>
        public FiscalResponse ReprintDocument(Document document, string reason, ReprintType? reprintType = null)
        {
            if (document == null)
                throw new ArgumentNullException("document");
            if (document.UniqueClientId == Guid.Empty)
                throw new ArgumentException("UniqueClientId must not be empty");

            // As in the other ReprintDocument overload, a null reprintType is sent as an empty
            // parameter, not left out.
            string resultString = DoRequest("transactions/reprintDocument", "PUT", JsonConvert.SerializeObject(document)
                , new QueryParameter("reason", reason), new QueryParameter("reprintType", reprintType.ToString()));
            LastServiceResponseString = resultString;

            return JsonConvert.DeserializeObject<FiscalResponse>(resultString, _jsonSettings);
        }

        /// <summary>
        /// Validates a document against implemented fiscal country.
        /// Use this method before calling StoreDocument to check if the document that is about to be stored is valid.
        /// If document is valid empty list will be returned, otherwise a list of validation errors will be returned.
        /// </summary>
        /// <param name="document"></param>
        public List<ValidationError> ValidateDocument(Document document, bool cancelledDocument = false
            , bool reprintDocument = false, ReprintType? reprintType = null)
        {
            if (document == null)
                throw new ArgumentNullException("document");
            // Both flags together are rejected on the client side, before any request is sent.
            if (cancelledDocument && reprintDocument)
                throw new System.ArgumentException("It is not allowed to use cancelledDocument and reprintDocument = true at the same call.");

            string resultString = String.Empty;
            List<QueryParameter> queryParameters = new List<QueryParameter>();
            // Flags that are false are left out of the query rather than sent as "false", so the
            // service uses its own defaults for them.
            if (cancelledDocument)
                queryParameters.Add(new QueryParameter("cancelledDocument", "true"));
            if (reprintDocument)
                queryParameters.Add(new QueryParameter("reprintDocument", "true"));
            // reprintType.Value is only read after the null check. A null reprintType adds no
            // parameter.
            if (reprintType != null)
                queryParameters.Add(new QueryParameter("reprintType", reprintType.Value.ToString()));

            resultString = DoRequest("transactions/validateDocument", "POST", JsonConvert.SerializeObject(document)
                , queryParameters.ToArray());
            LastServiceResponseString = resultString;

            List<ValidationError> validationErrors = JsonConvert.DeserializeObject<List<ValidationError>>(resultString
                , _jsonSettings);
            return validationErrors;
        }

        /// <summary>
        /// Validates a document string against implemented fiscal country.
        /// Use this method to check, before calling StoreDocument, if the document that is about to be stored is valid.
        /// If document is valid empty list will be returned, otherwise a list of validation errors will be returned.
        /// Document MUST BE PASSED AS A JSON STRING WITHOUT WHITE SPACES AND CORRECT ESCAPING OF QUOTATION MARKS 
        /// ('document string' -> "\"document string\     ") .
        /// </summary>
        /// <param name="documentString"></param>
        public List<ValidationError> ValidateDocumentJsonString(string documentString)
        {
            if (String.IsNullOrEmpty(documentString))
                throw new ArgumentNullException("documentString");

            string resultString = DoRequest("transactions/validateDocumentString", "POST"
                , JsonConvert.SerializeObject(documentString));
            LastServiceResponseString = resultString;
            
            List<ValidationError> validationErrors = JsonConvert.DeserializeObject<List<ValidationError>>(resultString
                , _jsonSettings);
            return validationErrors;
        }

        /// <summary>
        /// Creates a partial document containing the minimum information (e.g. OwnerBox, BookDate, DocumentId...) for further processing.
        /// It's not recommended to book the document before checking the 'bookDate' is correct.
        /// </summary>
        /// <param name="clientId">Identifier of the client</param>
        /// <param name="bookDate">optional param to set the Documents 'bookDate'. Helpful if the Fiscal Device was offline at the event date.</param>
        /// <returns>start document</returns>
        public Document GetStartDocument(Guid clientId, DateTime? bookDate = null)
        {
            if (clientId == Guid.Empty)
                throw new ArgumentNullException("clientId");
            
            // A null bookDate is still handed to QueryParameter; how it is written is left to that
            // type.
            string resultString = DoRequest("transactions/document/" + clientId + "/start", "GET", null
                , new QueryParameter("bookDate", bookDate));
            LastServiceResponseString = resultString;

            return JsonConvert.DeserializeObject<Document>(resultString, _jsonSettings);
        }

        /// <summary>
        /// Display Text via NULL Beleg
        /// </summary>
        public void DisplayText(Guid clientId, string line1, string line2, User user)
        {
            if (clientId == Guid.Empty)
                throw new ArgumentNullException("clientId");

            // The user is optional: null sends no body at all rather than the JSON text "null".
            string body = user == null ? null : JsonConvert.SerializeObject(user);
            string resultString = DoRequest("transactions/display/" + clientId, "POST", body
                , new QueryParameter("line1", line1), new QueryParameter("line2", line2));
            LastServiceResponseString = resultString;
        }
        
        /// <summary>
        /// Returns a base 64 string that represents a QRCode containing data. Size 3 means 3 x 3px with MaxRes px.
        /// </summary>
        public string GetQrCodeBase64(string data, int size = 3)
        {
            // data is escaped into the URL, so characters such as '&', '#' or '+' reach the service
            // as given. Size 3 asks for 3 x 3 px modules.
            string resultString = DoRequest("transactions/getQrCodeBase64?data=" + Uri.EscapeDataString(data)
                + "&size=" + size, "GET", null);
            LastServiceResponseString = resultString;
            
            return resultString;
        }
        
        /// <summary>
        /// Gets the document with the given guid. Default daysBack = -1 means that the service is searching
        /// in all available files. Set daysBack = 7 if the service should search in files of last week only.
        /// Returns null if no document found.
        /// </summary>
        public Document GetDocument(Guid uniqueClientId, Guid documentGuid, int daysBack = -1)
        {
            if (uniqueClientId == Guid.Empty)
                throw new ArgumentNullException("uniqueClientId");
            if (documentGuid == Guid.Empty)
                throw new ArgumentNullException("documentGuid");

            // daysBack -1 means "search all files", as in the summary above; other values are sent
            // as decimal text.
            string resultString = DoRequest("transactions/document/" + uniqueClientId + "/" + documentGuid.ToString()
                , "GET", null, new QueryParameter("daysBack", daysBack.ToString()));
            LastServiceResponseString = resultString;

            return JsonConvert.DeserializeObject<Document>(resultString, _jsonSettings);
        }

        /// <summary>
        /// Gets the document with the given document id. Default daysBack = -1 means that the service is searching
        /// in all available files. Set daysBack = 7 if the service should search in files of last week only.
        /// Returns null if no document found.
        /// </summary>
        public Document GetDocument(Guid uniqueClientId, string documentId, int daysBack = -1)
        {
            if (uniqueClientId == Guid.Empty)
                throw new ArgumentNullException("uniqueClientId");
            if (String.IsNullOrEmpty(documentId))
                throw new ArgumentNullException("documentId");

            // documentId is joined into the path unescaped.
            string resultString = DoRequest("transactions/document/" + uniqueClientId + "/id/" + documentId, "GET", null
                , new QueryParameter("daysBack",daysBack.ToString()));
            LastServiceResponseString = resultString;
            
            return JsonConvert.DeserializeObject<Document>(resultString, _jsonSettings);
        }

        /// <summary>
        /// Gets the last booked non cancellation document witch is not a control.
        /// </summary>
        public Document GetLastDocument(Guid uniqueClientId)
        {
            if (uniqueClientId == Guid.Empty)
                throw new ArgumentNullException("uniqueClientId");
            
            string resultString = DoRequest("transactions/document/" + uniqueClientId + "/last"
                , "GET", null);
            LastServiceResponseString = resultString;

            return JsonConvert.DeserializeObject<Document>(resultString, _jsonSettings);
        }

        /// <summary>
        /// Gets the last response. Used if the timeout exception occures so that the response can be read later.
        /// </summary>
        public FiscalResponse GetDocumentResponse(Guid uniqueClientId, Guid documentGuid, int daysBack = -1)
        {
            if (uniqueClientId == Guid.Empty)
                throw new ArgumentNullException("uniqueClientId");
            if (documentGuid == Guid.Empty)
                throw new ArgumentNullException("documentGuid");

            string resultString = DoRequest("transactions/document/" + uniqueClientId + "/"
                + documentGuid.ToString() + "/response", "GET", null
                , new QueryParameter("daysBack", daysBack.ToString()));
            LastServiceResponseString = resultString;

            return JsonConvert.DeserializeObject<FiscalResponse>(resultString, _jsonSettings);
        }

        /// <summary>
        /// Gets the last response. Used if the timeout exception occures so that the response can be read later.
        /// </summary>
        public FiscalResponse GetDocumentResponse(Guid uniqueClientId, string documentId, int daysBack = -1)
        {
            if (uniqueClientId == Guid.Empty)
                throw new ArgumentNullException("uniqueClientId");
            if (String.IsNullOrEmpty(documentId))
                throw new ArgumentNullException("documentId");

            // documentId becomes a path segment before "/response" without escaping.
            string resultString = DoRequest("transactions/document/" + uniqueClientId + "/id/"
                + documentId + "/response", "GET", null, new QueryParameter("daysBack", daysBack.ToString()));
            LastServiceResponseString = resultString;

            return JsonConvert.DeserializeObject<FiscalResponse>(resultString, _jsonSettings);
        }

        public bool DocumentExists(Guid uniqueClientId, string documentId, int daysBack = -1)
        {
            if (uniqueClientId == Guid.Empty)
                throw new ArgumentNullException("uniqueClientId");
            if (String.IsNullOrEmpty(documentId))
                throw new ArgumentNullException("documentId");

            HttpStatusCode headStatusCode = DoHeadRequest("transactions/document/" + uniqueClientId 
                + "/id/" + documentId, new QueryParameter("daysBack", daysBack.ToString()));
            
            // A HEAD request has no body, so the answer is read only from the status code. 404
            // means "no such document" and 200 means "exists". Any other code, for example a
            // server error, throws so that it is never taken for "absent".
            switch(headStatusCode)
            {
                case HttpStatusCode.NotFound:
                    return false;
                case HttpStatusCode.OK:
                    return true;
                default:
                    // Any status other than 200 or 404 ends up here.
                    throw new InvalidOperationException("Wrong response status code received.");
            }
        }

        public bool DocumentExists(Guid uniqueClientId, Guid documentGuid, int daysBack = -1)
        {
            if (uniqueClientId == Guid.Empty)
                throw new ArgumentNullException("uniqueClientId");
            if (documentGuid == Guid.Empty)
                throw new ArgumentNullException("documentGuid");

            HttpStatusCode headStatusCode = DoHeadRequest("transactions/document/" + uniqueClientId 
                + "/" + documentGuid.ToString(), new QueryParameter("daysBack", daysBack.ToString()));

            // Same mapping as the documentId overload: 404 becomes false, 200 becomes true, and
            // anything else throws InvalidOperationException.
            switch (headStatusCode)
            {
                case HttpStatusCode.NotFound:
                    return false;
                case HttpStatusCode.OK:
                    return true;
                default:
                    // Any status other than 200 or 404 ends up here.
                    throw new InvalidOperationException("Wrong response status code received.");
            }
        }

        /// <summary>
        /// Informs of the last paper state, set in any document.
        /// </summary>
        /// <returns></returns>
        public PaperState PrinterPaperState(Guid uniqueClientId)
        {
            // An empty guid is not rejected here.
            string resultString = DoRequest("transactions/printer/" + uniqueClientId + "/paperState"
                , "GET", null);
            LastServiceResponseString = resultString;

            return JsonConvert.DeserializeObject<PaperState>(resultString, _jsonSettings);
        }

        /// <summary>
        /// Adds an entry to the audit log. Used to track issues with the POS software from user to fiscal device.
        /// </summary>
        public void AddAuditLog(AuditLogEntry auditLogEntry)
        {
            if (auditLogEntry == null)
                throw new ArgumentNullException("auditLogEntry");
            // The signature is produced by the service side, so an entry that already carries one
            // is refused before sending. An empty string counts as "not set".
            if(!String.IsNullOrEmpty(auditLogEntry.Signature))
                throw new ArgumentException("It is not allowed to set signature when adding audit log.");

            string resultString = DoRequest("transactions/auditlog", "POST", JsonConvert.SerializeObject(auditLogEntry));
            LastServiceResponseString = resultString;
        }

        /// <summary>
        /// Gets the audit log. Can be used to track issues with the POS software from user to fiscal device.
        /// </summary>
        /// <param name="clientId"></param>
        /// <returns></returns>
        public List<AuditLogEntry> GetAuditLog(Guid clientId
            , DateTime? fromDate = null, DateTime? tillDate = null)
        {
            if (clientId == Guid.Empty)
                throw new ArgumentNullException("clientId");

            // Null dates are still passed to QueryParameter, as in GetStartDocument.
            string resultString = DoRequest("transactions/auditlog/" + clientId, "GET", null
                , new QueryParameter("fromDate", fromDate), new QueryParameter("tillDate", tillDate));
            LastServiceResponseString = resultString;

            // Read with default settings, without _jsonSettings.
            return JsonConvert.DeserializeObject<List<AuditLogEntry>>(resultString);
        }

        #endregion

        #region Digital Receipt

        /// <summary>
        /// Used to upload digital receipts in JSON Format. Called first and successful upload interrupts transaction completion.
        /// This call will be obsolete with update 1.11.3 or higher.
        /// </summary>
        public string UploadDigitalReceipt(Guid uniqueClientId, Stream file, ReceiptMetaData receiptMetaData)
        {
            if (uniqueClientId == Guid.Empty)
                throw new ArgumentNullException("uniqueClientId");
            if (file == null)
                throw new ArgumentNullException("file");

            NameValueCollection parameters = new NameValueCollection();
            parameters.Add("receiptMetaData", JsonConvert.SerializeObject(receiptMetaData));

            // The upload is given a fresh random file name with a .pdf extension, whatever the
            // stream really holds. The metadata travels as a JSON form field next to the file.
            string resultString = DoMultiPartFormDataRequest("receipts/" + uniqueClientId, "POST", Guid.NewGuid().ToString() + ".pdf", file, parameters);
            LastServiceResponseString = resultString;
            return resultString;
        }

        /// <summary>
        /// Used to upload digital receipts in JSON Format. Called first and successful upload interrupts transaction completion.
        /// </summary>
        public string UploadDigitalReceipt(Guid uniqueClientId, Stream file, Guid documentGuid)
        {
            if (uniqueClientId == Guid.Empty)
                throw new ArgumentNullException("uniqueClientId");
            if (file == null)
                throw new ArgumentNullException("file");
            if (documentGuid == Guid.Empty)
                throw new ArgumentNullException("documentGuid");
            
            // The document guid is put in the route instead of sending metadata, and the upload
            // again gets a random .pdf name.
            string resultString = DoMultiPartFormDataRequest("receipts/" + uniqueClientId + "/" + documentGuid.ToString(), "POST", Guid.NewGuid().ToString() + ".pdf", file, null);
            LastServiceResponseString = resultString;
            return resultString;
        }

        /// <summary>
        /// Used to upload digital receipts in JSON Format. Called first and successful upload interrupts transaction completion.
        /// This call will be obsolete with update 1.11.3 or higher.
        /// </summary>
        public string UploadDigitalReceipt(Guid uniqueClientId, string filename, ReceiptMetaData receiptMetaData)
        {
            if (uniqueClientId == Guid.Empty)
                throw new ArgumentNullException("uniqueClientId");
            if (String.IsNullOrEmpty(filename))
                throw new ArgumentNullException("filename");
            if (!File.Exists(filename))
                throw new FileNotFoundException("File '" + filename + "' not found.");
            
            using (FileStream receiptFileStream = File.OpenRead(filename))
            {
                // The stream stays open only for this call; the using block closes the file once
                // the upload returns or throws.
                return this.UploadDigitalReceipt(uniqueClientId, receiptFileStream, receiptMetaData);
            }
        }
        
        /// <summary>
        /// Used to upload digital receipts in JSON Format. Called first and successful upload interrupts transaction completion.
        /// </summary>
        public string UploadDigitalReceipt(Guid uniqueClientId, string filename, Guid documentGuid)
        {
            if (uniqueClientId == Guid.Empty)
                throw new ArgumentNullException("uniqueClientId");
            if (String.IsNullOrEmpty(filename))
                throw new ArgumentNullException("filename");
            if (!File.Exists(filename))
                throw new FileNotFoundException("File '" + filename + "' not found.");
            if (documentGuid == Guid.Empty)
                throw new ArgumentNullException("documentGuid");

            using (FileStream receiptFileStream = File.OpenRead(filename))
            {
                // The file is closed by the using block when the upload returns or throws.
                return this.UploadDigitalReceipt(uniqueClientId, receiptFileStream, documentGuid);
            }
        }

        #endregion

        #region Cloud

        /// <summary>
        /// Creates a differential backup of the current client and uploads it to the cloud.
        /// </summary>
        /// <returns></returns>
        public void CloudBackup(Guid uniqueClientId, string backupFile)
        {
            if (uniqueClientId == Guid.Empty)
                throw new ArgumentNullException("uniqueClientId");
            if (String.IsNullOrEmpty(backupFile))
                throw new ArgumentNullException("backupFile");

            // Only the path is sent, as a JSON string, not the file content. The existence check
            // runs on this machine, so the service must be able to reach the same path.
            if (!File.Exists(backupFile))
                throw new FileNotFoundException("File '" + backupFile + "' not found.");
            
            string resultString = DoRequest("backup/" + uniqueClientId, "POST"
                , JsonConvert.SerializeObject(backupFile));
            LastServiceResponseString = resultString;
        }

        /// <summary>
        /// Deletes a backup from the cloud.
        /// </summary>
        public void CloudBackupDelete(Guid uniqueClientId, DateTime? backupDate = null)
        {
            if (uniqueClientId == Guid.Empty)
                throw new ArgumentNullException("uniqueClientId");

            string resultString;
            // With a date, only that backup is named; without one, the request carries no query at
            // all.
            if (backupDate != null)
                resultString = DoRequest("backup/" + uniqueClientId, "DELETE", null
                    , new QueryParameter("backupDate", backupDate.Value));
            else
                resultString = DoRequest("backup/" + uniqueClientId, "DELETE", null);
            LastServiceResponseString = resultString;
        }

        /// <summary>
        /// Restores a client from a cloud backup.
        /// </summary>
        /// <returns></returns>
        public void CloudRestore(Guid uniqueClientId, string destinationPath, DateTime? backupDate = null)
        {
            if (uniqueClientId == Guid.Empty)
                throw new ArgumentNullException("uniqueClientId");
            if(String.IsNullOrEmpty(destinationPath))
                throw new ArgumentNullException("destinationPath");
            // The destination is sent as a path for the service to write to. It is only checked
            // here that the folder exists on this machine.
            if(!Directory.Exists(destinationPath))
                throw new DirectoryNotFoundException("Directory '" + destinationPath + "' not found.");
            // The two branches differ only in whether the backupDate parameter is added.
            if (backupDate == null)
            {
                string resultString = DoRequest("backup/" + uniqueClientId + "/restore", "POST"
                    , JsonConvert.SerializeObject(destinationPath));
                LastServiceResponseString = resultString;
            }
            else
            {
                string resultString = DoRequest("backup/" + uniqueClientId + "/restore", "POST"
                    , JsonConvert.SerializeObject(destinationPath), new QueryParameter("backupDate", backupDate.Value));
                LastServiceResponseString = resultString;
            }
        }

        /// <summary>
        ///  Returns the Url to perform a restore
        /// </summary>
        /// <returns></returns>
        public string CloudRestoreUrl(Guid uniqueClientId, DateTime? backupDate = null)
        {
            if (uniqueClientId == Guid.Empty)
                throw new ArgumentNullException("uniqueClientId");
            // Both branches return the raw reply text, which is expected to be the restore URL.
            if (backupDate == null)
            {
                string resultString = DoRequest("backup/" + uniqueClientId + "/restore", "GET", null);
                LastServiceResponseString = resultString;
                return resultString;
            }
            else
            {
                string resultString = DoRequest("backup/" + uniqueClientId + "/restore", "GET", null, new QueryParameter("backupDate", backupDate.Value));
                LastServiceResponseString = resultString;
                return resultString;
            }
        }
        #endregion

    }
}
