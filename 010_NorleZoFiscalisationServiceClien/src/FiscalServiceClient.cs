using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using System.Runtime.InteropServices;
using NorleZo.Common;
using NorleZo.Fiscalisation.ServiceClient.Model;
using NorleZo.Fiscalisation.Configuration;
using NorleZo.Fiscalisation.Model;
using NorleZo.Common.Validation;
using NorleZo.Fiscalisation.Model.Document;
using System.IO;
using NorleZo.Fiscalisation.Implementation;
using System.Web;
using System.Net;
using NorleZo.Fiscalisation.Model.Receipts;
using NorleZo.Fiscalisation.Implementation.Austria.Dep;
using NorleZo.Fiscalisation.Implementation.Austria.Model;
using NorleZo.Fiscalisation.Model.AuditLog;
using NorleZo.Fiscalisation.Implementation.France.TechnicalEventLog;
using NorleZo.Fiscalisation.Implementation.Italy.Printer;

namespace NorleZo.Fiscalisation.ServiceClient
{
    /// <summary>
    /// COM clients reach this class only through IFiscalServiceClient, because no class interface
    /// is generated for it. The GUID is its COM class id, so it must stay the same for every
    /// consumer that registered it.
    /// </summary>
    [ClassInterface(ClassInterfaceType.None)]
    [ComVisible(true)]
    [Guid("44FA4711-1A7E-4A92-A4B3-E8C0CF212559")]
    public class FiscalServiceClient : GenericServiceClient, IFiscalServiceClient
    {
        #region Members

        #endregion

        #region Constructors

        /// <summary>
        /// Initialize a new instance of the <see cref="FiscalServiceClient"/> class.
        /// </summary>
        public FiscalServiceClient() : this("http://localhost:7678/api/v1/")
        {
        }

        /// <summary>
        /// Initialize a new instance of the <see cref="FiscalServiceClient"/> class.
        /// </summary>
        public FiscalServiceClient(string baseUrl) : base(baseUrl)
        {
            // Very important otherwise for Enum classes (StoragePointType) will be stored 
            // a typeinfo with normal class name in the json string and then
            // the service's GetTypeFromTypeName method does not find the class to build
            // an instance with...
            _jsonSettings = new JsonSerializerSettings() { TypeNameHandling = TypeNameHandling.None };
        }

        #endregion

        #region Methods

        /// <summary>
        /// Validate document from original documents json string, mostly done by third
        /// parties that want to validate their documents before the are send to this service.
        /// </summary>
        /// <param name="documentString">Original document as json string to validate.</param>
        /// <returns>List of validation errors.</returns>
        public List<ValidationError> ValidateDocumentJsonString(string documentString)
        {
            // An empty string is rejected as well as null, so the service never receives an empty
            // body to validate.
            if (string.IsNullOrEmpty(documentString))
                throw new ArgumentNullException(nameof(documentString));

            // The document string is serialized again, so the body is a single quoted JSON string
            // with the document escaped inside it, not the document object itself.
            string response = DoRequest(
                $"transactions/validateDocumentString",
                "POST",
                JsonConvert.SerializeObject(documentString));

            // Each call stores the raw response here before parsing. If deserialization then
            // throws, the caller can still inspect what the service sent.
            LastServiceResponseString = response;

            return JsonConvert.DeserializeObject<List<ValidationError>>(response, _jsonSettings);
        }
        /// <summary>
        /// Only for internal use
        /// </summary>
        private JsonSerializerSettings _jsonSettings;

        /// <summary>
        /// Get the current url that points to the service's api.
        /// </summary>
        public string FiscalServiceBaseUrl
        {
            get { return BaseUrl; }
            set { if (!value.EndsWith("/")) BaseUrl = value + "/"; else BaseUrl = value; }
        }

        /// <summary>
        /// Get the last service response as json string.
        /// </summary>
        public string LastServiceResponseString
        {
            get;
            set;
        }

        #endregion

        #region Closing

        /// <summary>
        /// Get the actual stock, not yet booked or uploaded to the service.
        /// </summary>
        /// <param name="clientId">Unique client identifier</param>
        /// <returns></returns>
        public List<Payment> GetActualStock(Guid clientId)
        {
            // Guid.Empty is treated like a missing id and reported as ArgumentNullException. The
            // same rule applies throughout this class.
            if (clientId == Guid.Empty)
                throw new ArgumentNullException(nameof(clientId));

            string response = DoRequest(
                $"closing/{clientId}/actualStock",
                "GET");

            LastServiceResponseString = response;

            return JsonConvert.DeserializeObject<List<Payment>>(response, _jsonSettings);
        }

        /// <summary>
        /// Book the opening stock, but only once per day for every payment type.
        /// If you book again for one payment type the booked value will be overwritten.
        /// If using the optional params documentNumber, documentGuid and documentId be aware that
        /// possible results (exceptions occur) need to handled in the kind that if one existed, all must 
        /// exist and vice versa.
        /// </summary>
        /// <param name="clientId">Unique client identifier</param>
        /// <param name="userId">User id</param>
        /// <param name="userCaption">User caption</param>
        /// <param name="openingStockPayment">List of payments, containing the opening stock per payment type.</param>
        /// <param name="documentNumber">Document number or in terms of austria umz trans id.</param>
        /// <param name="documentGuid">Document guid or in terms of austria receipt guid.</param>
        /// <param name="documentId">Document id.</param>
        /// <returns></returns>        
        public FiscalResponse BookOpeningStock(Guid clientId, string userId, string userCaption, 
            List<Payment> openingStockPayment, string documentNumber = null, 
            Guid? documentGuid = null, string documentId = null)
        {
            if (clientId == Guid.Empty)
                throw new ArgumentNullException(nameof(clientId));

            if (string.IsNullOrEmpty(userId))
                throw new ArgumentNullException(nameof(userId));

            if (string.IsNullOrEmpty(userCaption))
                throw new ArgumentNullException(nameof(userCaption));

            if (openingStockPayment == null)
                throw new ArgumentNullException(nameof(openingStockPayment));

            // userId and userCaption are always sent. The three document parameters that follow
            // are added only when non-null, so an empty string is still sent while null leaves the
            // parameter out.
            List<QueryParameter> queryParameters = new List<QueryParameter>()
            {
                new QueryParameter("userId", userId),
                new QueryParameter("userCaption", userCaption)
            };

            // Per the summary, documentNumber, documentGuid and documentId are meant to be
            // supplied together or not at all. The client checks each one on its own and does not
            // enforce that rule.
            if (documentNumber != null)
                queryParameters.Add(new QueryParameter("documentNumber", documentNumber));

            if (documentGuid != null)
                queryParameters.Add(new QueryParameter("documentGuid", documentGuid.ToString()));

            if (documentId != null)
                queryParameters.Add(new QueryParameter("documentId", documentId));

            // The payments list is the request body and the user data travels in the query string.
            // An empty list passes the null check and is sent as "[]".
            string response = DoRequest(
                $"closing/{clientId}/book/openingStock",
                "POST",
                JsonConvert.SerializeObject(openingStockPayment),
                queryParameters.ToArray());

            LastServiceResponseString = response;

            return JsonConvert.DeserializeObject<FiscalResponse>(response, _jsonSettings);            
        }

        /// <summary>
        /// Book the cash difference
        /// </summary>
        /// <param name="clientId">Unique client identifier</param>
        /// <param name="userId">User id</param>
        /// <param name="userCaption">User caption</param>
        /// <param name="paymentToBook">List of payments containing (only) the cash difference per payment type.</param>
        /// <param name="reason">Book reason.</param>
        /// <param name="documentNumber">Document number or in terms of austria umz trans id.</param>
        /// <param name="documentGuid">Document guid or in terms of austria receipt guid.</param>
        /// <param name="documentId">Document id.</param>
        /// <returns></returns>
        public FiscalResponse BookCashDifference(Guid clientId, string userId, string userCaption, 
            List<Payment> paymentToBook, string reason = "",
            string documentNumber = null, Guid? documentGuid = null, string documentId = null)
        {
            if (clientId == Guid.Empty)
                throw new ArgumentNullException(nameof(clientId));

            if (string.IsNullOrEmpty(userId))
                throw new ArgumentNullException(nameof(userId));

            if (string.IsNullOrEmpty(userCaption))
                throw new ArgumentNullException(nameof(userCaption));

            if (paymentToBook == null)
                throw new ArgumentNullException(nameof(paymentToBook));

            // reason defaults to "" and is always sent, even when the caller gives no reason.
            List<QueryParameter> queryParameters = new List<QueryParameter>()
            {
                new QueryParameter("userId", userId),
                new QueryParameter("userCaption", userCaption),
                new QueryParameter("reason", reason)
            };

            if (documentNumber != null)
                queryParameters.Add(new QueryParameter("documentNumber", documentNumber));

            if (documentGuid != null)
                queryParameters.Add(new QueryParameter("documentGuid", documentGuid.ToString()));

            if (documentId != null)
                queryParameters.Add(new QueryParameter("documentId", documentId));

            string response = DoRequest(
                $"closing/{clientId}/book/cashDifference",
                "PUT",
                JsonConvert.SerializeObject(paymentToBook),
                queryParameters.ToArray());

            LastServiceResponseString = response;

            return JsonConvert.DeserializeObject<FiscalResponse>(response, _jsonSettings);
        }

        /// <summary>
        /// Book the content of the cash register
        /// </summary>
        /// <param name="clientId">Unique client identifier</param>
        /// <param name="userId">User id</param>
        /// <param name="userCaption">User caption</param>
        /// <param name="payments">List of payments, containing the content per payment type.</param>
        /// <param name="isStockAmount">
        /// False: if content should subtract from stock DailyStockAmount
        /// True: if content should add to stock DailyStockAmount
        /// </param>
        /// <param name="documentNumber">Document number or in terms of austria umz trans id.</param>
        /// <param name="documentGuid">Document guid or in terms of austria receipt guid.</param>
        /// <param name="documentId">Document id.</param>
        /// <returns></returns>
        public FiscalResponse BookCashLift(Guid clientId, string userId, string userCaption, 
            List<Payment> payments, bool isStockAmount,
            string documentNumber = null, Guid? documentGuid = null, string documentId = null)
        {
            if (clientId == Guid.Empty)
                throw new ArgumentNullException(nameof(clientId));

            if (string.IsNullOrEmpty(userId))
                throw new ArgumentNullException(nameof(userId));

            if (string.IsNullOrEmpty(userCaption))
                throw new ArgumentNullException(nameof(userCaption));

            if (payments == null)
                throw new ArgumentNullException(nameof(payments));

            List<QueryParameter> queryParameters = new List<QueryParameter>()
            {
                new QueryParameter("userId", userId),
                new QueryParameter("userCaption", userCaption),
                new QueryParameter("isStockAmount", JsonConvert.SerializeObject(isStockAmount))
            };

            if (documentNumber != null)
                queryParameters.Add(new QueryParameter("documentNumber", documentNumber));

            if (documentGuid != null)
                queryParameters.Add(new QueryParameter("documentGuid", documentGuid.ToString()));

            if (documentId != null)
                queryParameters.Add(new QueryParameter("documentId", documentId));

            // A cash lift is sent as PUT, while the opening stock is sent as POST on the same
            // closing route.
            string response = DoRequest(
                $"closing/{clientId}/book/cashLift",
                "PUT",
                JsonConvert.SerializeObject(payments),
                queryParameters.ToArray());

            LastServiceResponseString = response;

            return JsonConvert.DeserializeObject<FiscalResponse>(response, _jsonSettings);
        }

        /// <summary>
        /// Experimental: Check the cashpoint
        /// </summary>
        /// <param name="clientId">Unique client identifier</param>
        /// <param name="paymentsToCheck">List of payments containing the amount per payment type to check.</param>
        /// <returns>List of payments containing (only) the cash difference per payment type.</returns>
        public List<Payment> CashPointCheck(
            Guid clientId, List<Payment> paymentsToCheck)
        {
            if (clientId == Guid.Empty)
                throw new ArgumentNullException(nameof(clientId));

            if (paymentsToCheck == null)
                throw new ArgumentNullException(nameof(paymentsToCheck));

            string response = DoRequest(
                $"closing/{clientId}/cashpointCheck",
                "POST",
                JsonConvert.SerializeObject(paymentsToCheck));

            LastServiceResponseString = response;

            return JsonConvert.DeserializeObject<List<Payment>>(response, _jsonSettings);
        }

        /// <summary>
        /// Experimental: Close the cashpoint
        /// </summary>
        /// <param name="clientId">Unique client identifier</param>
        /// <param name="userId">User id</param>
        /// <param name="userCaption">User caption</param>
        /// <param name="paymentsToCheck">
        /// List of payments containing the amount per payment type to check.
        /// If it is null or its count is 0, an automatic payment check will be executed.
        /// </param>
        /// <param name="raiseCashDifferenceException">
        /// Indicates that an exception will be raised if the difference is not equal to 0.
        /// </param>
        /// <returns></returns>
        public FiscalResponse CashPointClose(Guid clientId, string userId, string userCaption, 
            List<Payment> paymentsToCheck = null, bool raiseCashDifferenceException = false)
        {
            if (clientId == Guid.Empty)
                throw new ArgumentNullException(nameof(clientId));

            if (string.IsNullOrEmpty(userId))
                throw new ArgumentNullException(nameof(userId));

            if (string.IsNullOrEmpty(userCaption))
                throw new ArgumentNullException(nameof(userCaption));

            // Unlike the booking calls, paymentsToCheck is not null-checked. A null list is
            // serialized as the JSON literal "null", which per the docs asks the service for an
            // automatic check.
            List<QueryParameter> queryParameters = new List<QueryParameter>()
            {
                new QueryParameter("userId", userId),
                new QueryParameter("userCaption", userCaption),
                new QueryParameter("raiseCashDifferenceException", JsonConvert.SerializeObject(raiseCashDifferenceException))
            };

            string response = DoRequest(
                $"closing/{clientId}/cashpointClose",
                "POST",
                JsonConvert.SerializeObject(paymentsToCheck),
                queryParameters.ToArray());

            LastServiceResponseString = response;

            return JsonConvert.DeserializeObject<FiscalResponse>(response, _jsonSettings);
        }

        /// <summary>
        /// 
        /// </summary>
        /// <param name="clientId"></param>
        /// <returns></returns>
        public Document GetEndOfDayDocument(Guid clientId)
        {
            if (clientId == Guid.Empty)
                throw new ArgumentNullException(nameof(clientId));

            string response = DoRequest(
                $"closing/{clientId}/endofdayDocument",
                "GET");

            LastServiceResponseString = response;

            return JsonConvert.DeserializeObject<Document>(response, _jsonSettings);
        }

        /// <summary>
        /// Returns the timestamp of the last closing (EoD). DateTimeOffset.MinValue will be returned if there was not closing yet.
        /// </summary>
        /// <param name="clientId">Unique client identifier</param>
        /// <returns>Last closing date.</returns>
        public DateTimeOffset? GetLastClosing(Guid clientId)
        {
            if (clientId == Guid.Empty)
                throw new ArgumentNullException(nameof(clientId));

            string response = DoRequest(
                $"closing/{clientId}/lastClosing",
                "GET");

            LastServiceResponseString = response;

            // The value is read as a nullable DateTime, so a JSON null response gives null rather
            // than MinValue.
            DateTime? dt = JsonConvert.DeserializeObject<DateTime?>(response, _jsonSettings);
            // The implicit DateTime to DateTimeOffset conversion uses the Kind of the value. A Utc
            // value gets offset zero, while a Local or Unspecified value gets the machine's local
            // offset.
            return dt == null ? (DateTimeOffset?)null : (DateTimeOffset)dt.GetValueOrDefault();
        }

        /// <summary>
        /// Check if a closing (EoD) is necessary.
        /// </summary>
        /// <param name="clientId">Unique client identifier</param>
        /// <returns>True: If last closing date is older than today. False: otherwise.</returns>
        public bool GetClosingNecessary(Guid clientId)
        {
            if (clientId == Guid.Empty)
                throw new ArgumentNullException(nameof(clientId));

            string response = DoRequest(
                $"closing/{clientId}/closingNecessary",
                "GET");

            LastServiceResponseString = response;

            // A response of "true" or "false" becomes a bool. An empty or non-boolean body throws
            // from the deserializer.
            return JsonConvert.DeserializeObject<bool>(response, _jsonSettings);
        }
        #endregion

        #region Management
        /// <summary>
        /// Get id of a fiscal client identified by a company identification.
        /// </summary>
        /// <param name="companyIdentification">Company identification. This can be the vat number or a national tax number e.g.</param>
        /// <param name="storeNumber">Client store number.</param>
        /// <param name="terminalNumber">Clients terminal number.</param>
        /// <returns></returns>
        [Obsolete]
        public Guid? GetClientId(
            CompanyIdentification companyIdentification, string storeNumber, string terminalNumber)
        {
            if (companyIdentification == null)
                throw new ArgumentNullException(nameof(companyIdentification));

            if (string.IsNullOrEmpty(storeNumber))
                throw new ArgumentException("Value cannot be null or empty.", nameof(storeNumber));

            if (string.IsNullOrEmpty(terminalNumber))
                throw new ArgumentException("Value cannot be null or empty.", nameof(terminalNumber));

            // storeNumber and terminalNumber are interpolated straight into the path's query
            // string, while the company identification goes in the body.
            string response = DoRequest(
                $"information/clientId" +
                $"?storeNumber={storeNumber}&terminalNumber={terminalNumber}",
                "POST",
                JsonConvert.SerializeObject(companyIdentification));

            LastServiceResponseString = response;

            // The raw response text is parsed with new Guid, not first deserialized from JSON. Any
            // response that fails that parse gives null instead of an exception.
            try
            {
                return new Guid(response);
            }
            catch
            {
                // Okay...it was not able to parse it properly
            }

            return null;
        }

        /// <summary>
        /// Get the current status of the fiscal client.
        /// </summary>
        /// <param name="clientId">Unique client identifier.</param>
        /// <returns></returns>
        public NorleZo.Fiscalisation.Model.FiscalClientStatus GetClientStatus(Guid clientId)
        {
            if (clientId == Guid.Empty)
                throw new ArgumentNullException(nameof(clientId));

            string response = DoRequest(
                $"information/client/{clientId}/status",
                "GET");

            LastServiceResponseString = response;

            return JsonConvert.DeserializeObject<NorleZo.Fiscalisation.Model.FiscalClientStatus>(response, _jsonSettings);
        }

        /// <summary>
        /// Get the correctly formated language codes, supported by the cash register.
        /// </summary>
        /// <param name="fiscalCountry">Supported fiscal country</param>
        /// <returns></returns>
        public FiscalCountryProperties GetFiscalCountryProperties(FiscalCountry fiscalCountry)
        {
            // FiscalCountry is sent by its enum name, because enum ToString gives the member name.
            string response = DoRequest(
                $"information/countryProperties",
                "GET", null,
                new QueryParameter("fiscalCountry", fiscalCountry.ToString()));

            LastServiceResponseString = response;

            return JsonConvert.DeserializeObject<FiscalCountryProperties>(response, _jsonSettings);
        }

        /// <summary>
        /// Get the correctly formated language codes, supported by the cash register.
        /// </summary>
        /// <param name="clientId">Unique client identifier.</param>
        /// <returns></returns>
        public FiscalCountryProperties GetFiscalCountryProperties(Guid clientId)
        {
            if (clientId == Guid.Empty)
                throw new ArgumentNullException(nameof(clientId));

            string response = DoRequest(
                $"information/client/{clientId}/countryProperties",
                "GET");

            LastServiceResponseString = response;

            return JsonConvert.DeserializeObject<FiscalCountryProperties>(response, _jsonSettings);
        }

        /// <summary>
        /// Get the Supported tax identification per country.
        /// </summary>
        /// <param name="countryCode">Iso 3166 alpha 3 country code.</param>
        /// <param name="vatPercent">Requested value added tax</param>
        /// <param name="requestDate">Value added tax at request date.</param>
        /// <returns></returns>
        public int? GetVatIdentification(string countryCode, decimal vatPercent, DateTime requestDate)
        {
            if (string.IsNullOrEmpty(countryCode))
                throw new ArgumentNullException(nameof(countryCode));
            // Only the length is checked, so any three characters pass on to the service.
            if (countryCode.Length != 3)
                throw new ArgumentException("Country code must be iso 3601 alpha 3. Therefore country code must be 3 characters.");

            string response = DoRequest(
                $"information/{countryCode}/getVatIdentification",
                "GET", null,
                new QueryParameter("vatPercent", vatPercent.ToString(System.Globalization.CultureInfo.InvariantCulture)),
                new QueryParameter("requestDate", requestDate));

            LastServiceResponseString = response;

            return JsonConvert.DeserializeObject<int?>(response, _jsonSettings);
        }


        /// <summary>
        /// Get the supported Value added tax by the fiscal cash register.
        /// </summary>
        /// <param name="clientId">Unique client identifier.</param>
        /// <returns></returns>
        public Vat[] GetSupportedVatDefinitions(Guid clientId)
        {
            if (clientId == Guid.Empty)
                throw new ArgumentNullException(nameof(clientId));

            string response = DoRequest(
                $"information/client/{clientId}/supportedVatDefinitions",
                "GET");

            LastServiceResponseString = response;

            return JsonConvert.DeserializeObject<Vat[]>(response, _jsonSettings);
        }

        /// <summary>
        /// Enable/Disable storing error documents to disk on every fiscal client.
        /// </summary>
        /// <param name="clientId">Unique client identifier.</param>
        /// <param name="storeErrorDocumentsToDisk">True: store document. False: do not store documents.</param>
        public void SetStoreErrorDocumentsToDisk(Guid clientId, bool storeErrorDocumentsToDisk)
        {
            if (clientId == Guid.Empty)
                throw new ArgumentNullException(nameof(clientId));

            string response = DoRequest(
                $"information/client/{clientId}/storeErrorDocumentsToDisk",
                "POST", null,
                new QueryParameter("storeErrorDocumentsToDisk", storeErrorDocumentsToDisk.ToString()));

            LastServiceResponseString = response;
        }

        /// <summary>
        /// Get information if error documents will be stored to disk on the service machine on every fiscal client.
        /// </summary>
        /// <param name="clientId">Unique client identifier.</param>
        public bool GetstoreErrorDocumentsToDisk(Guid clientId)
        {
            if (clientId == Guid.Empty)
                throw new ArgumentNullException(nameof(clientId));

            string response = DoRequest(
                $"information/client/{clientId}/storeErrorDocumentsToDisk",
                "GET");

            LastServiceResponseString = response;

            return JsonConvert.DeserializeObject<bool>(response, _jsonSettings);
        }

        /// <summary>
        /// Returns UStId with be added to e.g. the purchase/sales item command.
        /// Depends on the tax system of the tax authority.
        /// Ok, super inconvenient, but e.g. in Austria it is necessary to send
        /// a proper UStId.
        /// </summary>
        /// <param name="clientId">Unique client identifier</param>
        /// <param name="vatPercent">Tax percent</param>
        /// <param name="requestDate">Date of request</param>
        /// <returns></returns>
        public int? GetVatIdentification(Guid clientId, decimal vatPercent, DateTime requestDate)
        {
            if (clientId == Guid.Empty)
                throw new ArgumentNullException(nameof(clientId));

            string response = DoRequest(
                $"information/client/{clientId}/getVatIdentification",
                "GET", null,
                new QueryParameter("vatPercent", vatPercent.ToString(System.Globalization.CultureInfo.InvariantCulture)),
                new QueryParameter("requestDate", requestDate));

            LastServiceResponseString = response;

            return JsonConvert.DeserializeObject<int?>(response, _jsonSettings);
        }
        /// <summary>
        /// Only in Bulgaria.
        /// 
        /// Returns the active VAT number of the configuration list if the exemption 
        /// from the tax is active otherwise null.
        /// 
        /// In Bulgaria this returns the value added tax with the identification 10 (tax exempted).
        /// Only the percent value iof the vat will be returned. TaxFreeAmount is not used yet. But prepared.
        /// </summary>
        /// <param name="clientId"></param>
        /// <returns></returns>
        public Vat GetTaxFreeVat(Guid clientId)
        {
            if (clientId == Guid.Empty)
                throw new ArgumentNullException(nameof(clientId));

            string response = DoRequest(
                $"information/client/{clientId}/getTaxFreeVat",
                "GET");

            LastServiceResponseString = response;

            return JsonConvert.DeserializeObject<Vat>(response, _jsonSettings);
        }
        /// <summary>
        /// Executes a restore client on a cash register. In addition it is
        /// possible to use the restore on a blank client and assign it to
        /// another cash register that failed. This method returns a 
        /// new client Id but assigns it to the same cash register unit.
        /// 
        /// This is a fallback method that should only used when all 
        /// other options to restore a client failed.
        /// </summary>
        /// <param name="filename">Backup file to restore the ClientsDatabase.json.</param>
        /// <param name="overWrite">
        /// Only valid if the ClientId restored from backup file already exists 
        /// in target service directory. If set to true, the client database will 
        /// be overwritten (delete then copy). Else the file will be copied with 
        /// another filename (old + date). That means the backup file of which this
        /// method returns a new Guid, will be imported into the FNO journal but
        /// the batch processes like cloud backup or cloud archive will have their
        /// data available under the old ClientId.
        /// </param>

        public void RestoreClient(string filename,
            bool overWrite = false)
        {
            // Only the filename is sent. The file is read by the service on its own machine, so
            // the path must be valid there rather than on the caller's machine.
            if (string.IsNullOrEmpty(filename))
                throw new ArgumentNullException(nameof(filename));

            string response = DoRequest(
                $"management/clients/recovery/restore",
                "POST", null,
                new QueryParameter("filename", filename),
                new QueryParameter("overWrite", overWrite.ToString()));

            LastServiceResponseString = response;
        }

        /// <summary>
        /// Check if the given access license id is available.
        /// </summary>
        /// <param name="clientId">Unique client identifier.</param>
        /// <param name="accessLicenseId">Access license id.</param>
        /// <returns></returns>
        public bool HasAccessLicense(Guid clientId, string accessLicenseId)
        {
            if (clientId == Guid.Empty)
                throw new ArgumentNullException(nameof(clientId));
            if (string.IsNullOrEmpty(accessLicenseId))
                throw new ArgumentNullException(nameof(accessLicenseId));

            string response = DoRequest(
                $"management/clients/{clientId}/licenses/accessLicense",
                "GET", null,
                new QueryParameter("accessLicenseId", accessLicenseId)
                );

            LastServiceResponseString = response;
            // These bool calls deserialize without _jsonSettings and use the Json.NET defaults,
            // which gives the same result for a plain true or false.
            return JsonConvert.DeserializeObject<bool>(response);
        }

        /// <summary>
        /// Check if the given license id is available.
        /// </summary>
        /// <param name="clientId">Unique client identifier.</param>
        /// <param name="licenseId">License id.</param>
        /// <returns></returns>
        public bool HasLicense(Guid clientId, string licenseId)
        {
            if (clientId == Guid.Empty)
                throw new ArgumentNullException(nameof(clientId));
            if (string.IsNullOrEmpty(licenseId))
                throw new ArgumentNullException(nameof(licenseId));

            string response = DoRequest(
                $"management/clients/{clientId}/licenses/license",
                "GET", null,
                new QueryParameter("licenseId", licenseId)
                );

            LastServiceResponseString = response;
            return JsonConvert.DeserializeObject<bool>(response);
        }
        #endregion

        #region Management Clients

        /// <summary>
        /// Creates the client asynchronous.
        /// </summary>
        /// <param name="client">The client.</param>
        public void CreateClient(FiscalClient client)
        {
            // No null check here. A null client is serialized as "null" and sent as a PUT body.
            string response = DoRequest(
                "management/clients",
                "PUT",
                JsonConvert.SerializeObject(client));

            LastServiceResponseString = response;
        }
        /// <summary>
        /// Updates the client asynchronous.
        /// </summary>
        /// <param name="client">FiscalClient object with changed.</param>
        /// <param name="cloudApiKey">For Germany do not provide!! Cloud Api key to cloud data.</param>
        /// <param name="cloudApiSecret">For Germany do not provide!! Cloud Api secret to cloud data.</param>
        /// <returns></returns>
        public void UpdateClient(FiscalClient client, string cloudApiKey = "",
            string cloudApiSecret = "")
        {
            if (client == null)
                throw new ArgumentNullException(nameof(client));

            // The key and secret are wrapped with the client in one body. They default to "",
            // which the summary says must stay unset for Germany.
            CreateClientWithCloudData createClientWithCloudData = new CreateClientWithCloudData()
            {
                FiscalClient = client,
                CloudApiKey = cloudApiKey,
                CloudApiSecret = cloudApiSecret
            };

            string response = DoRequest(
                "management/clients",
                "POST",
                JsonConvert.SerializeObject(createClientWithCloudData));

            LastServiceResponseString = response;
        }
        /// <summary>
        /// Updates the client by cloud asynchronous.
        /// </summary>
        /// <param name="clientId">FiscalClient Id to update.</param>
        /// <param name="cloudApiKey">Cloud API key.</param>
        /// <param name="cloudApiSecret">Cloud API secret.</param>
        public void UpdateClientByCloud(Guid clientId, string cloudApiKey, string cloudApiSecret)
        {
            if (clientId == Guid.Empty)
                throw new ArgumentNullException(nameof(clientId));

            if (string.IsNullOrEmpty(cloudApiKey))
                throw new ArgumentNullException(nameof(cloudApiKey));

            if (string.IsNullOrEmpty(cloudApiSecret))
                throw new ArgumentNullException(nameof(cloudApiSecret));

            // The key travels in the query string and the secret in the body as a quoted JSON
            // string. The same split is used by every byCloud, connect and updateLicense call.
            string response = DoRequest(
                $"management/clients/byCloud/{clientId}?cloudApiKey={cloudApiKey}",
                "PUT",
                JsonConvert.SerializeObject(cloudApiSecret));
            LastServiceResponseString = response;
        }
        /// <summary>
        /// Create a client for all countries by cloud data.
        /// </summary>
        /// <param name="companyIdentification"></param>
        /// <param name="storeNumber"></param>
        /// <param name="terminalNumber"></param>
        /// <param name="cloudApiKey"></param>
        /// <param name="cloudApiSecret"></param>
        /// <returns></returns>
        public Guid CreateClientByCloud(CompanyIdentification companyIdentification,
            string storeNumber, string terminalNumber,
            string cloudApiKey, string cloudApiSecret)
        {
            if (companyIdentification == null)
                throw new ArgumentNullException(nameof(companyIdentification));

            if (string.IsNullOrEmpty(storeNumber))
                throw new ArgumentException("Value cannot be null or empty.", nameof(storeNumber));

            if (string.IsNullOrEmpty(terminalNumber))
                throw new ArgumentException("Value cannot be null or empty.", nameof(terminalNumber));

            if (string.IsNullOrEmpty(cloudApiKey))
                throw new ArgumentNullException(nameof(cloudApiKey));

            if (string.IsNullOrEmpty(cloudApiSecret))
                throw new ArgumentNullException(nameof(cloudApiSecret));

            // Type and Identification are interpolated as they are. An enum Type appears by its
            // member name.
            string response = DoRequest(
                "management/clients/byCloud" +
                $"?Type={companyIdentification.Type}&identification={companyIdentification.Identification}" +
                $"&storeNumber={storeNumber}&terminalNumber={terminalNumber}&cloudApiKey={cloudApiKey}",
                "PUT",
                JsonConvert.SerializeObject(cloudApiSecret));

            LastServiceResponseString = response;

            // The response is expected as a JSON string holding a Guid. Anything else throws,
            // either from the deserializer or as FormatException from new Guid, and is not caught
            // here.
            return new Guid(JsonConvert.DeserializeObject<string>(response));
        }
        /// <summary>
        /// 
        /// </summary>
        /// <param name="licenseConsumerId"></param>
        /// <param name="storeNumber"></param>
        /// <param name="terminalNumber"></param>
        /// <param name="cloudApiKey"></param>
        /// <param name="cloudApiSecret"></param>
        /// <returns></returns>
        public Guid CreateClientByCloud(Guid licenseConsumerId,
            string storeNumber, string terminalNumber,
            string cloudApiKey, string cloudApiSecret)
        {
            if (licenseConsumerId == Guid.Empty)
                throw new ArgumentNullException(nameof(licenseConsumerId));

            if (string.IsNullOrEmpty(storeNumber))
                throw new ArgumentException("Value cannot be null or empty.", nameof(storeNumber));

            if (string.IsNullOrEmpty(terminalNumber))
                throw new ArgumentException("Value cannot be null or empty.", nameof(terminalNumber));

            if (string.IsNullOrEmpty(cloudApiKey))
                throw new ArgumentNullException(nameof(cloudApiKey));

            if (string.IsNullOrEmpty(cloudApiSecret))
                throw new ArgumentNullException(nameof(cloudApiSecret));

            string response = DoRequest(
                $"management/clients/byCloud/Id" +
                $"?licenseConsumerId={licenseConsumerId}" +
                $"&storeNumber={storeNumber}&terminalNumber={terminalNumber}&cloudApiKey={cloudApiKey}",
                "PUT",
                JsonConvert.SerializeObject(cloudApiSecret));

            LastServiceResponseString = response;

            return new Guid(JsonConvert.DeserializeObject<string>(response));
        }

        /// <summary>
        /// Restore a client already exists in the service by supported license identification.
        /// </summary>
        /// <param name="companyIdentification"></param>
        /// <param name="storeNumber"></param>
        /// <param name="terminalNumber"></param>
        /// <param name="cloudApiKey"></param>
        /// <param name="cloudApiSecret"></param>
        /// <returns></returns>
        public Guid RestoreClientByCloud(CompanyIdentification companyIdentification,
            string storeNumber, string terminalNumber,
            string cloudApiKey, string cloudApiSecret)
        {
            if (companyIdentification == null)
                throw new ArgumentNullException(nameof(companyIdentification));

            if (string.IsNullOrEmpty(storeNumber))
                throw new ArgumentException("Value cannot be null or empty.", nameof(storeNumber));

            if (string.IsNullOrEmpty(terminalNumber))
                throw new ArgumentException("Value cannot be null or empty.", nameof(terminalNumber));

            if (string.IsNullOrEmpty(cloudApiKey))
                throw new ArgumentNullException(nameof(cloudApiKey));

            if (string.IsNullOrEmpty(cloudApiSecret))
                throw new ArgumentNullException(nameof(cloudApiSecret));

            string response = DoRequest(
                "management/clients/recovery/restoreByCloud" +
                $"?Type={companyIdentification.Type}&identification={companyIdentification.Identification}" +
                $"&storeNumber={storeNumber}&terminalNumber={terminalNumber}&cloudApiKey={cloudApiKey}",
                "POST",
                JsonConvert.SerializeObject(cloudApiSecret));

            LastServiceResponseString = response;

            return new Guid(JsonConvert.DeserializeObject<string>(response));
        }

        /// <summary>
        /// Create a client with cloud.
        /// </summary>
        /// <param name="fiscalClient">The client.</param>
        /// <param name="licenses">List of licenses to assign to the client.</param>
        /// <param name="cloudApiKey">Cloud API key.</param>
        /// <param name="cloudApiSecret">Cloud API secret.</param>
        /// <returns></returns>
        public Guid CreateClientWithCloud(FiscalClient fiscalClient, 
            List<string> licenses, string cloudApiKey, string cloudApiSecret)
        {
            if (fiscalClient == null)
                throw new ArgumentNullException(nameof(fiscalClient));

            // An empty licence list is rejected with the same ArgumentNullException as a null one,
            // so at least one licence is required.
            if (licenses == null || licenses.Count == 0)
                throw new ArgumentNullException(nameof(licenses));

            if (string.IsNullOrEmpty(cloudApiKey))
                throw new ArgumentNullException(nameof(cloudApiKey));

            if (string.IsNullOrEmpty(cloudApiSecret))
                throw new ArgumentNullException(nameof(cloudApiSecret));

            string response = DoRequest(
                "management/clients/withCloud",
                "POST",
                JsonConvert.SerializeObject(new
                {
                    fiscalClient = fiscalClient,
                    licenses = licenses,
                    cloudApiKey = cloudApiKey,
                    cloudApiSecret = cloudApiSecret
                }));

            LastServiceResponseString = response;

            return new Guid(JsonConvert.DeserializeObject<string>(response));
        }

        /// <summary>
        /// Gets all clients asynchronous.
        /// </summary>
        /// <returns></returns>
        public FiscalClient[] GetClients()
        {
            string response = DoRequest(
                $"management/clients",
                "GET");

            LastServiceResponseString = response;

            return JsonConvert.DeserializeObject<FiscalClient[]>(response, _jsonSettings);
        }
        /// <summary>
        /// Get a client by guid asynchronous.
        /// </summary>
        /// <param name="clientId">Client guid.</param>
        /// <returns></returns>
        public FiscalClient GetClient(Guid clientId)
        {
            // clientId is not checked here. Guid.Empty goes into the path as all zeros.
            string response = DoRequest(
                $"management/clients/{clientId}",
                "GET");

            LastServiceResponseString = response;

            return JsonConvert.DeserializeObject<FiscalClient>(response, _jsonSettings);
        }
        /// <summary>
        /// Validate a client if it contains all necessary configurations.
        /// </summary>
        /// <param name="client">The client.</param>
        public List<ValidationError> ValidateClient(FiscalClient client)
        {
            string response = DoRequest(
                $"management/clients/validate",
                "POST",
                JsonConvert.SerializeObject(client));

            LastServiceResponseString = response;

            return JsonConvert.DeserializeObject<List<ValidationError>>(response, _jsonSettings);
        }
        /// <summary>
        /// Get ClientId.
        /// </summary>
        /// <param name="storeNumber">Unique store number per licenseConsumerId.</param>
        /// <param name="terminalNumber">Unique cash register number per store.</param>
        /// <param name="licenseConsumerId">Unique license consumer id.</param>
        /// <returns>System.Guid.</returns>
        /// <exception cref="System.ArgumentException">Value cannot be null or empty. - terminalNumber
        /// or
        /// Value cannot be null or empty. - storeNumber</exception>
        /// <exception cref="System.ArgumentNullException">Country code of company identification must not be empty.</exception>
        /// <exception cref="System.Collections.Generic.KeyNotFoundException"></exception>
        public Guid GetClientId(Guid licenseConsumerId, string storeNumber, string terminalNumber)
        {
            if (licenseConsumerId == Guid.Empty)
                throw new ArgumentNullException(nameof(licenseConsumerId));

            if (string.IsNullOrEmpty(storeNumber))
                throw new ArgumentException("Value cannot be null or empty.", nameof(storeNumber));

            if (string.IsNullOrEmpty(terminalNumber))
                throw new ArgumentException("Value cannot be null or empty.", nameof(terminalNumber));

            string response = DoRequest(
                $"management/clients/id" +
                $"?licenseConsumerId={licenseConsumerId}&storeNumber={storeNumber}&terminalNumber={terminalNumber}",
                "GET");

            LastServiceResponseString = response;

            // The response is first unwrapped from its JSON string quotes and then parsed. Any
            // failure in either step becomes KeyNotFoundException, so the caller cannot tell a
            // parse error from an unknown client.
            try
            {
                return new Guid(JsonConvert.DeserializeObject<string>(response));
            }
            catch
            {
                // Okay...it was not able to parse it properly
            }

            throw new KeyNotFoundException();
        }
        /// <summary>
        /// Get client by license identification and country e.g. vat and country.
        /// </summary>
        /// <param name="companyIdentification"></param>
        /// <returns></returns>
        public Guid GetLicenseConsumerId(CompanyIdentification companyIdentification)
        {
            if (companyIdentification == null)
                throw new ArgumentNullException(nameof(companyIdentification));

            string response = DoRequest(
                $"management/clients/licenseConsumerId" +
                $"?type={companyIdentification.Type}&identification={companyIdentification.Identification}",
                "GET");

            LastServiceResponseString = response;

            // Same rule as GetClientId: an unreadable answer is reported as KeyNotFoundException.
            try
            {
                return new Guid(JsonConvert.DeserializeObject<string>(response));
            }
            catch
            {
                // Okay...it was not able to parse it properly
            }

            throw new KeyNotFoundException();
        }
        #endregion

        #region Cloud Management
        /// <summary>
        /// 
        /// </summary>
        /// <param name="clientId"></param>
        /// <param name="cloudApiKey"></param>
        /// <param name="cloudApiSecret"></param>
        /// <returns></returns>
        public void CloudConnect(Guid clientId, string cloudApiKey, string cloudApiSecret)
        {
            if (clientId == Guid.Empty)
                throw new ArgumentNullException(nameof(clientId));

            if (string.IsNullOrEmpty(cloudApiKey))
                throw new ArgumentNullException(nameof(cloudApiKey));

            if (string.IsNullOrEmpty(cloudApiSecret))
                throw new ArgumentNullException(nameof(cloudApiSecret));

            // The response is neither read nor stored, so LastServiceResponseString keeps the
            // value from the previous call.
            DoRequest(
                $"management/cloud/connect" +
                $"?clientId={clientId}" +
                $"&cloudApiKey={cloudApiKey}",
                "POST",
                JsonConvert.SerializeObject(cloudApiSecret));
        }
        /// <summary>
        /// 
        /// </summary>
        /// <param name="clientId"></param>
        /// <param name="cloudApiKey"></param>
        /// <param name="cloudApiSecret"></param>
        /// <returns></returns>
        public void UpdateLicense(Guid clientId, string cloudApiKey, string cloudApiSecret)
        {
            if (clientId == Guid.Empty)
                throw new ArgumentNullException(nameof(clientId));

            if (string.IsNullOrEmpty(cloudApiKey))
                throw new ArgumentNullException(nameof(cloudApiKey));

            if (string.IsNullOrEmpty(cloudApiSecret))
                throw new ArgumentNullException(nameof(cloudApiSecret));

            DoRequest(
                $"management/cloud/updateLicense" +
                $"?clientId={clientId}" +
                $"&cloudApiKey={cloudApiKey}",
                "POST",
                JsonConvert.SerializeObject(cloudApiSecret));
        }
        #endregion

        #region Initialize/Decommission/Migrate/ClientBackup&Restore/Support
        /// <summary>
        /// Initialize the client with the given start document. A start document in has a different content and meaning per
        /// fiscal country e.g. Austria: In Germany start document data is inbuild! doc.FccsIdData...
        /// </summary>
        /// <param name="startDocument">Start document.</param>
        /// <returns></returns>
        public FiscalResponse InitializeClient(Document startDocument)
        {
            if (startDocument == null)
                throw new ArgumentNullException(nameof(startDocument));

            // UniqueClientId is checked before DocumentType, so a document failing both reports
            // the empty id first.
            if (startDocument.UniqueClientId == Guid.Empty)
                throw new ArgumentException("UniqueClientId must not be empty");

            // Only a NullReceipt is accepted as a start document, whatever the fiscal country.
            if (startDocument.DocumentType != DocumentType.NullReceipt)
                throw new ArgumentOutOfRangeException(nameof(startDocument),
                    "Document type of startDocument must be NullReceipt.");

            string response = DoRequest(
                $"management/clients/initialize",
                "POST",
                JsonConvert.SerializeObject(startDocument));

            LastServiceResponseString = response;

            return JsonConvert.DeserializeObject<FiscalResponse>(response, _jsonSettings);
        }

        /// <summary>
        /// Copies the FDL data from origin client and create a (new) client with the given client id.
        /// </summary>
        /// <param name="clientId">Unique client identifier.</param>
        /// <param name="serviceUrl">Url to the fiscal service e.g. http://localhost:7678/api/v1</param>
        /// <param name="timeOut">Timeout that will be set temporarily on the client.</param>
        /// <param name="param1">Additional info required when migrating from third party solutions. 1st parameter.</param>
        /// <param name="param2">Additional info required when migrating from third party solutions. 2nd parameter.</param>
        /// <param name="param3">Additional info required when migrating from third party solutions. 3rd parameter.</param>
        /// <param name="param4">Additional info required when migrating from third party solutions. 4th parameter.</param>
        /// <param name="param5">Additional info required when migrating from third party solutions. 5th parameter.</param>
        public void MigrateClient(Guid clientId, string serviceUrl, int? timeOut = 150000,
            string param1 = null, string param2 = null, string param3 = null,
            string param4 = null, string param5 = null)
        {
            // serviceUrl is checked before clientId, so with both invalid the exception names
            // serviceUrl.
            if (string.IsNullOrEmpty(serviceUrl))
                throw new ArgumentNullException(nameof(serviceUrl));

            if (clientId == Guid.Empty)
                throw new ArgumentNullException(nameof(clientId));

            // Temporarily set timeout what depends on the import file size.
            TimeOut = timeOut;

            string response = null;
            // On failure the timeout is reset to null and the exception is rethrown with its stack
            // intact. On success the value set above stays in effect.
            try
            {
                response = DoRequest(
                    $"management/clients/migrate/{clientId}",
                    "POST", null,
                    new QueryParameter("serviceUrl", serviceUrl),
                    new QueryParameter("param1", param1),
                    new QueryParameter("param2", param2),
                    new QueryParameter("param3", param3),
                    new QueryParameter("param4", param4),
                    new QueryParameter("param5", param5)
                    );
            }
            catch
            {
                TimeOut = null;
                throw;
            }

            LastServiceResponseString = response;
        }

        /// <summary>
        /// Copies the FDL data from origin client and create a (new) client with the given client id.
        /// </summary>
        /// <param name="clientId">Unique client identifier.</param>
        /// <param name="importFile">Export file to import (e.g. datev plus export file for france)</param>
        /// <param name="timeOut">Timeout that will be set temporarily on the client.</param>
        /// <param name="param1">Additional info required when migrating from third party solutions. 1st parameter.</param>
        /// <param name="param2">Additional info required when migrating from third party solutions. 2nd parameter.</param>
        /// <param name="param3">Additional info required when migrating from third party solutions. 3rd parameter.</param>
        /// <param name="param4">Additional info required when migrating from third party solutions. 4th parameter.</param>
        /// <param name="param5">Additional info required when migrating from third party solutions. 5th parameter.</param>
        public void MigrateClientFile(Guid clientId, string importFile, int? timeOut = 150000,
            string param1 = null, string param2 = null, string param3 = null,
            string param4 = null, string param5 = null)
        {
            if (string.IsNullOrEmpty(importFile))
                throw new ArgumentNullException(nameof(importFile));

            if (clientId == Guid.Empty)
                throw new ArgumentNullException(nameof(clientId));

            // The file must exist on this machine, yet only its path is sent. The service must
            // also be able to reach that same path.
            if (File.Exists(importFile) == false)
                throw new FileNotFoundException($"File '{importFile}' not found.", importFile);

            // Temporarily set timeout what depends on the import file size.
            TimeOut = timeOut;

            string response = null;
            try
            {
                response = DoRequest(
                    $"management/clients/migrate/{clientId}/file",
                    "POST", null,
                    new QueryParameter("importFile", importFile),
                    new QueryParameter("param1", param1),
                    new QueryParameter("param2", param2),
                    new QueryParameter("param3", param3),
                    new QueryParameter("param4", param4),
                    new QueryParameter("param5", param5)
                    );
            }
            catch
            {
                TimeOut = null;
                throw;
            }

            LastServiceResponseString = response;
        }

        /// <summary>
        /// Decommission the client with the given end document. This will basically clear all FDL databases
        /// that would not be available after re-initialization.
        /// </summary>
        /// <param name="endDocument">End document with signature.</param>
        public FiscalResponse DecommissionClient(Document endDocument)
        {
            if (endDocument == null)
                throw new ArgumentNullException(nameof(endDocument));

            if (endDocument.UniqueClientId == Guid.Empty)
                throw new ArgumentException("UniqueClientId must not be empty");

            // An end document must also be a NullReceipt.
            if (endDocument.DocumentType != DocumentType.NullReceipt)
                throw new ArgumentOutOfRangeException(nameof(endDocument), 
                    "Document type of startDocument must be NullReceipt.");

            string response = DoRequest(
                $"management/clients/decommission",
                "POST",
                JsonConvert.SerializeObject(endDocument));

            LastServiceResponseString = response;

            return JsonConvert.DeserializeObject<FiscalResponse>(response, _jsonSettings);
        }

        /// <summary>
        /// Upload a client support package to cloud data.
        /// </summary>
        /// <param name="clientId"></param>
        public void UploadSupportPackage(Guid clientId)
        {
            if (clientId == Guid.Empty)
                throw new ArgumentNullException(nameof(clientId));

            string response = DoRequest(
                $"management/clients/{clientId}/supportPackage",
                "PUT");

            LastServiceResponseString = response;
        }

        /// <summary>
        /// Experimental!!
        /// 
        /// Activate a German global securityId.
        /// </summary>
        /// <param name="clientId"></param>
        /// <returns>Global security id.</returns>
        public string ActivateGlobalShortId(Guid clientId)
        {
            if (clientId == Guid.Empty)
                throw new ArgumentNullException(nameof(clientId));

            // The raw response text is returned as it is, without JSON unwrapping, so any quotes
            // from the service stay in the string.
            string response = DoRequest(
                $"management/clients/{clientId}/globalShortId",
                "POST");

            LastServiceResponseString = response;

            return response;
        }

        /// <summary>
        /// Stop/start cloud database queue. This will prevent that the service is sending data from client
        /// databases to the cloud.
        /// </summary>
        /// <param name="command">'Start' or 'Stop'</param>
        public void CloudMessageQueueCommand(string command)
        {
            if (string.IsNullOrEmpty(command))
                throw new ArgumentNullException(nameof(command));

            // The check ignores case, so "Start" and "stop" pass. The command is sent with the
            // caller's casing.
            if (command.ToUpper() != "START" && command.ToUpper() != "STOP")
                throw new ArgumentOutOfRangeException(nameof(command), "Command must be 'start' or 'stop'.");

            // HEAD returns no body, so response is expected to be empty.
            string response = DoRequest($"management/cloud/queue",
                "HEAD", null,
                new QueryParameter("command", command)
                );

            LastServiceResponseString = response;
        }

        /// <summary>
        /// Backup the client database to the given directory with the given filename.
        /// </summary>
        /// <param name="clientId">Unique client identifier.</param>
        /// <param name="filename">Backup file.</param>
        /// <param name="removeClient">True: Remove the client from the service database, False: Only backup.</param>
        public void BackupClient(Guid clientId, string filename, bool removeClient = false)
        {
            if (clientId == Guid.Empty)
                throw new ArgumentNullException(nameof(clientId));

            if (string.IsNullOrEmpty(filename))
                throw new ArgumentNullException(nameof(filename));

            // A backup with removeClient "True" also removes the client, yet it is sent as a GET.
            string response = DoRequest(
                 $"management/clients/recovery/{clientId}/backup",
                "GET", null,
                new QueryParameter("filename", filename),
                new QueryParameter("removeClient", removeClient.ToString())
                );

            LastServiceResponseString = response;
        }

        #endregion

        #region Austria
        /// <summary>
        /// Get the last export (DEP) taxmark in Base64-Code.
        /// </summary>
        /// <param name="clientId"></param>
        /// <returns>DEP taxmark in Base64-Code</returns>
        public string Austria_GetStartReceipt(Guid clientId)
        {
            if (clientId == Guid.Empty)
                throw new ArgumentNullException(nameof(clientId));

            string response = DoRequest(
                $"management/austria/{clientId}/dep/startReceipt",
                "GET");

            LastServiceResponseString = response;
            // The Base64 tax mark is returned as the raw response text, without JSON unwrapping.
            return response;
        }


        /// <summary>
        /// 
        /// </summary>
        /// <param name="clientId"></param>
        /// <param name="fromDate"></param>
        /// <param name="tillDate"></param>
        /// <returns></returns>
        public List<string> Austria_GetMonthReceipts(Guid clientId, DateTime? fromDate, DateTime? tillDate)
        {
            if (clientId == Guid.Empty)
                throw new ArgumentNullException(nameof(clientId));

            // A missing date is passed as a null entry in the parameter array rather than left
            // out. How that null is handled is up to DoRequest.
            string response = DoRequest(
                $"management/austria/{clientId}/dep/monthReceipts",
                "GET", null,
                    fromDate != null ? new QueryParameter("fromDate", fromDate) : null,
                    tillDate != null ? new QueryParameter("tillDate", tillDate) : null
                    );

            LastServiceResponseString = response;

            return JsonConvert.DeserializeObject<List<string>>(response, _jsonSettings);
        }

        /// <summary>
        /// 
        /// </summary>
        /// <param name="clientId"></param>
        /// <param name="fromDate"></param>
        /// <param name="tillDate"></param>
        /// <returns></returns>
        public Dep Austria_ExportDep(Guid clientId, DateTime fromDate, DateTime tillDate)
        {
            if (clientId == Guid.Empty)
                throw new ArgumentNullException(nameof(clientId));

            string response = DoRequest(
                $"management/austria/{clientId}/dep",
                "GET", null,
                    new QueryParameter("fromDate", fromDate),
                    new QueryParameter("tillDate", tillDate)
                    );

            LastServiceResponseString = response;

            return JsonConvert.DeserializeObject<Dep>(response, _jsonSettings);
        }

        /// <summary>
        /// 
        /// </summary>
        /// <param name="clientId"></param>
        /// <param name="fromDate"></param>
        /// <param name="tillDate"></param>
        /// <param name="filename"></param>
        public void Austria_ExportDep131(Guid clientId, DateTime fromDate, DateTime tillDate, string filename)
        {
            if (clientId == Guid.Empty)
                throw new ArgumentNullException(nameof(clientId));

            // The file is written to filename by DownloadFile. No directory check is made first,
            // unlike the German exports.
            DownloadFile($"management/austria/{clientId}/dep131",
                        "GET", filename, null,
                        new QueryParameter("fromDate", fromDate),
                        new QueryParameter("tillDate", tillDate));
        }

        /// <summary>
        /// Registers the security certificate of the signature device.
        /// </summary>
        /// <returns>List of signature devices containing activated certificates.</returns>
        public List<SignatureDeviceActivated> Austria_GetSecurityCertificatesActivated(Guid clientId, bool registerIfNot = false)
        {
            if (clientId == Guid.Empty)
                throw new ArgumentNullException(nameof(clientId));

            string response;

            response = DoRequest(
                $"management/austria/{clientId}/fon/certificate",
                "GET", null,
                new QueryParameter("registerIfNot", registerIfNot.ToString()));

            LastServiceResponseString = response;

            return JsonConvert.DeserializeObject<List<SignatureDeviceActivated>>(response);
        }

        /// <summary>
        /// Registers the security certificate of the signature device.
        /// </summary>
        /// <returns></returns>
        public bool Austria_RegisterSecurityCertificate(Guid clientId, string certificateSerial = null)
        {
            if (clientId == Guid.Empty)
                throw new ArgumentNullException(nameof(clientId));

            string response;

            response = DoRequest(
                $"management/austria/{clientId}/fon/certificate",
                "POST", null,
                new QueryParameter("certificateSerial", certificateSerial));

            LastServiceResponseString = response;

            return JsonConvert.DeserializeObject<bool>(response);
        }

        /// <summary>
        /// RecommissioningSecurityCertificate the specified date.
        /// </summary>
        /// <param name="clientId"></param>
        /// <param name="recommissionDate">The date.</param>
        /// <returns></returns>
        public bool Austria_RecommissioningSecurityCertificate(Guid clientId, DateTime recommissionDate, string certificateSerial = null, bool useConfiguration = true)
        {
            if (clientId == Guid.Empty)
                throw new ArgumentNullException(nameof(clientId));

            string response;

            response = DoRequest(
                $"management/austria/{clientId}/fon/certificate",
                "PUT", null,
                new QueryParameter("recommissionDate", recommissionDate),
                new QueryParameter("certificateSerial", certificateSerial),
                new QueryParameter("useConfiguration", useConfiguration.ToString()));

            LastServiceResponseString = response;

            return JsonConvert.DeserializeObject<bool>(response);
        }

        /// <summary>
        /// Unregisters the security certificate of the signature device.
        /// </summary>
        /// <returns></returns>
        public bool Austria_UnRegisterSecurityCertificate(Guid clientId, int reason, string certificateSerial = null)
        {
            if (clientId == Guid.Empty)
                throw new ArgumentNullException(nameof(clientId));

            string response;

            response = DoRequest(
                $"management/austria/{clientId}/fon/certificate",
                "DELETE", null,
                new QueryParameter("reason", reason.ToString()),
                new QueryParameter("certificateSerial", certificateSerial));

            LastServiceResponseString = response;

            return JsonConvert.DeserializeObject<bool>(response);
        }

        /// <summary>
        /// Gets the activated state of cash register identification number.
        /// </summary>
        /// <param name="clientId"></param>
        /// <param name="expectedResponse">True will request Fon and return False if FON returns certSerialOrCashBoxIDActivated as expected and True otherwise</param>
        /// <returns></returns>
        public bool Austria_GetCashRegisterActivated(Guid clientId, bool expectedResponse)
        {
            if (clientId == Guid.Empty)
                throw new ArgumentNullException(nameof(clientId));

            string response;

            response = DoRequest(
                $"management/austria/{clientId}/fon/cashregister",
                "GET", null,
                new QueryParameter("expectedResponse", expectedResponse.ToString()));

            LastServiceResponseString = response;

            return JsonConvert.DeserializeObject<bool>(response);
        }

        /// <summary>
        /// Registers the cash register identification number.
        /// </summary>
        /// <returns></returns>
        public bool Austria_RegisterCashRegister(Guid clientId)
        {
            if (clientId == Guid.Empty)
                throw new ArgumentNullException(nameof(clientId));

            string response;

            response = DoRequest(
                $"management/austria/{clientId}/fon/cashregister",
                "POST");

            LastServiceResponseString = response;

            return JsonConvert.DeserializeObject<bool>(response);
        }

        /// <summary>
        /// RecommissioningCashRegister the specified identifier.
        /// </summary>
        /// <param name="clientId">Client identifier.</param>
        /// <param name="recommissionDate">The recommision date.</param>
        /// <returns></returns>
        public bool Austria_RecommissioningCashRegister(Guid clientId, DateTime recommissionDate)
        {
            if (clientId == Guid.Empty)
                throw new ArgumentNullException(nameof(clientId));

            string response;

            response = DoRequest(
                $"management/austria/{clientId}/fon/cashregister",
                "PUT",
                null,
                new QueryParameter("recommissionDate", recommissionDate));

            LastServiceResponseString = response;

            return JsonConvert.DeserializeObject<bool>(response);
        }

        /// <summary>
        /// Unregisters the cash register identification number.
        /// </summary>
        /// <returns></returns>
        public bool Austria_UnregisterCashRegister(Guid clientId,
            int? reason = null, DateTime? fromDate = null)
        {
            if (clientId == Guid.Empty)
                throw new ArgumentNullException(nameof(clientId));

            string response;
            List<QueryParameter> queryParameters = new List<QueryParameter>();
            if (reason != null)
                queryParameters.Add(new QueryParameter("reason", reason.ToString()));
            if (fromDate != null)
                queryParameters.Add(new QueryParameter("fromDate", fromDate));

            // The DELETE is sent without query parameters when neither reason nor fromDate is
            // given.
            if (queryParameters.Count > 0)
                response = DoRequest(
                    $"management/austria/{clientId}/fon/cashregister",
                    "DELETE", null,
                    queryParameters.ToArray());
            else
                response = DoRequest(
                $"management/austria/{clientId}/fon/cashregister",
                "DELETE");

            LastServiceResponseString = response;

            return JsonConvert.DeserializeObject<bool>(response);
        }

        /// <summary>
        /// Checks the last document validated for errors.
        /// </summary>
        /// <returns></returns>
        public bool Austria_CheckLastDocumentValidatedOnFon(Guid clientId)
        {
            if (clientId == Guid.Empty)
                throw new ArgumentNullException(nameof(clientId));

            string response = DoRequest(
                $"management/austria/{clientId}/fon/document",
                "GET");

            LastServiceResponseString = response;

            return JsonConvert.DeserializeObject<bool>(response);
        }

        /// <summary>
        /// Checks the last document validated for errors.
        /// </summary>
        /// <returns></returns>
        public bool Austria_CheckDocumentValidatedOnFon(Guid clientId, string depDocument)
        {
            if (clientId == Guid.Empty)
                throw new ArgumentNullException(nameof(clientId));

            // The DEP document goes into a path segment, so it must be URL-encoded.
            // HttpUtility.UrlEncode turns a space into "+" and "/" into "%2f", which keeps Base64
            // text as one segment.
            depDocument = HttpUtility.UrlEncode(depDocument);

            string response = DoRequest(
                $"management/austria/{clientId}/fon/document/{depDocument}",
                "GET");

            LastServiceResponseString = response;

            return JsonConvert.DeserializeObject<bool>(response);
        }
        #endregion

        #region Germany
        /// <summary>
        /// Returns a list containing numbers of transactions (signatures) that were
        /// explicitly started but not successfully finished.
        /// This list can be used for further debugging purposes.
        /// </summary>
        /// <returns>List of transaction number</returns>
        public List<long> TseListStartedTransactions(Guid clientId)
        {
            if (clientId == Guid.Empty)
                throw new ArgumentNullException(nameof(clientId));

            string response = DoRequest(
                $"management/germany/{clientId}/tse/listTransactions",
                "GET");

            LastServiceResponseString = response;

            return JsonConvert.DeserializeObject<List<long>>(response, _jsonSettings);
        }

        /// <summary>
        /// Cancels all started transactions that were not successfully finished in one run.
        /// Not finished transactions remain on the device. Its the users choice if the 
        /// signatures should be send for a second time or whatever.
        /// </summary>
        /// <returns>List of cancel transaction results.</returns>
        public List<FiscalResponse> CancelStartedTransactions(Guid clientId)
        {
            if (clientId == Guid.Empty)
                throw new ArgumentNullException(nameof(clientId));

            // The same route as TseListStartedTransactions, but DELETE cancels the transactions
            // instead of listing them.
            string response = DoRequest(
                $"management/germany/{clientId}/tse/listTransactions",
                "DELETE");

            LastServiceResponseString = response;

            return JsonConvert.DeserializeObject<List<FiscalResponse>>(response, _jsonSettings);
        }

        /// <summary>
        /// Update the firmware version to the given version number.
        /// Format: 0.x.yyyy
        /// </summary>
        /// <param name="version">Firmware version to update.</param>
        /// <returns>The new firmware version</returns>
        public string TseUpdateFirmware(Guid clientId, string version)
        {
            if (clientId == Guid.Empty)
                throw new ArgumentNullException(nameof(clientId));

            if (string.IsNullOrEmpty(version))
                throw new ArgumentNullException(nameof(version));

            // The firmware version is not checked against the "0.x.yyyy" format here.
            string response = DoRequest(
                $"management/germany/{clientId}/tse/updateFirmware",
                "POST", null, new QueryParameter("version", version));

            LastServiceResponseString = response;
            return response;
        }

        /// <summary>
        /// Exports the content of the tse as tar file. This will likely take a longer time period.
        /// </summary>
        /// <param name="clientId">Client identifier.</param>
        /// <param name="fromDate">Transactions from this date</param>
        /// <param name="tillDate">Transactions till this date</param>
        /// <param name="filenamePath">Path and filename for the tar file.</param>
        /// <param name="type">Export type.</param>
        public void ExportTaxonomy(Guid clientId, DateTime fromDate, DateTime tillDate, string filenamePath, 
            int type = 0)
        {
            if (clientId == Guid.Empty)
                throw new ArgumentNullException(nameof(clientId));

            if (string.IsNullOrEmpty(filenamePath))
                throw new ArgumentNullException(nameof(filenamePath));

            // Path.GetDirectoryName of a bare filename is "", and Directory.Exists("") is false,
            // so a path without a directory is rejected. The check runs before any request is
            // made.
            if (Directory.Exists(Path.GetDirectoryName(filenamePath)) == false)
                throw new DirectoryNotFoundException($"Directory {Path.GetDirectoryName(filenamePath)} not found.");

            DownloadFile($"management/germany/{clientId}/taxonomy",
                        "GET", filenamePath, null,
                        new QueryParameter("fromDate", fromDate),
                        new QueryParameter("tillDate", tillDate),
                        new QueryParameter("type", type.ToString()));
        }

        /// <summary>
        /// Exports the content of the tse as tar file. This will likely take a longer time period.
        /// </summary>
        /// <param name="filenamePath">Path and filename for the tar file.</param>
        /// <param name="deleteData">Delete the content of the flash storage after file was closed successfully.</param>
        public void ExportTar(Guid clientId, string filenamePath, bool deleteData = false)
        {
            if (clientId == Guid.Empty)
                throw new ArgumentNullException(nameof(clientId));

            if (string.IsNullOrEmpty(filenamePath))
                throw new ArgumentNullException(nameof(filenamePath));

            if (Directory.Exists(Path.GetDirectoryName(filenamePath)) == false)
                throw new DirectoryNotFoundException($"Directory {Path.GetDirectoryName(filenamePath)} not found.");

            // With deleteData "True", the flash storage is cleared on the device after the export.
            DownloadFile($"management/germany/{clientId}/tse/tar",
                        "GET", filenamePath, null,
                        new QueryParameter("deleteData", deleteData.ToString()));
        }

        /// <summary>
        /// Get the count of in offline mode (tse info file) existing (unprocessed) start fiscal events.
        /// </summary>
        public int GetTseOpenofflineSignatureCount(Guid clientId)
        {
            if (clientId == Guid.Empty)
                throw new ArgumentNullException(nameof(clientId));

            string response = DoRequest($"management/germany/{clientId}/tse/openOfflineSignatures/count",
                "GET");

            LastServiceResponseString = response;

            return JsonConvert.DeserializeObject<int>(response, _jsonSettings);
        }

        /// <summary>
        /// Get the count of in offline mode (tse info file) existing (unprocessed) start fiscal events.
        /// </summary>
        public List<long> GetTseOpenOfflineSignatures(Guid clientId)
        {
            if (clientId == Guid.Empty)
                throw new ArgumentNullException(nameof(clientId));

            string response = DoRequest($"management/germany/{clientId}/tse/openOfflineSignatures",
                "GET");

            LastServiceResponseString = response;

            return JsonConvert.DeserializeObject<List<long>>(response, _jsonSettings);
        }

        /// <summary>
        /// Resolves the given amount of open signature events and makes then ready to be uploaded to the cloud.
        /// </summary>
        /// <param name="clientId">Client identifier.</param>
        /// <param name="count">Number of open signature events to process.</param>
        public void ProcessTseOpenOfflineSignatures(Guid clientId, int count)
        {
            if (clientId == Guid.Empty)
                throw new ArgumentNullException(nameof(clientId));

            string response = DoRequest($"management/germany/{clientId}/tse/openOfflineSignatures",
                "PUT",
                null,
                new QueryParameter("count", count.ToString()));

            LastServiceResponseString = response;
        }
        #endregion

        #region Archive

        /// <summary>
        /// Upload DsFinV FON archive asynchronous.
        /// </summary>
        /// <param name="clientId">Client id.</param>
        /// <param name="uploadFolders">Upload folders containing kassen master data, not checked times and time frames.</param>
        public void CloudArchiveUploadGermany(Guid clientId, List<UploadInfo> uploadFolders)
        {
            if (clientId == Guid.Empty)
                throw new ArgumentNullException(nameof(clientId));

            if (uploadFolders == null)
                throw new ArgumentNullException(nameof(uploadFolders));

            if (uploadFolders.Count == 0)
                throw new ArgumentException($"{nameof(uploadFolders)} must contain at least one {nameof(UploadInfo)}.", nameof(uploadFolders));

            string response = DoRequest(
                $"archive/de/{clientId}",
                "POST",
                JsonConvert.SerializeObject(uploadFolders));

            LastServiceResponseString = response;
        }

        /// <summary>
        /// Download DsFinV FON archive.
        /// </summary>
        /// <param name="clientId">Client id.</param>
        /// <param name="fromDate">From date.</param>
        /// <param name="tillDate">Till date.</param>
        /// <param name="destinationFolder">Destination folder.</param>
        /// <returns></returns>
        public void CloudArchiveDownloadGermany(Guid clientId, DateTime fromDate, DateTime tillDate, string destinationFolder)
        {
            if (clientId == Guid.Empty)
                throw new ArgumentNullException(nameof(clientId));

            if (string.IsNullOrEmpty(destinationFolder))
                throw new ArgumentNullException(nameof(destinationFolder));

            // destinationFolder is a path on the service machine and is not checked locally.
            string response = DoRequest(
                $"archive/de/{clientId}",
                "GET", null,
                new QueryParameter("fromDate", fromDate),
                new QueryParameter("tillDate", tillDate),
                new QueryParameter("destinationFolder", destinationFolder));

            LastServiceResponseString = response;
        }

        /// <summary>
        /// Export the saft plus file for the given period of time
        /// containing the cashier specific data.
        /// </summary>
        /// <param name="clientId">Client identifier.</param>
        /// <param name="userId">Cashier user id.</param>
        /// <param name="fromDate">Transactions from this date</param>
        /// <param name="tillDate">Transactions till this date</param>
        /// <param name="filenamePath">Path and filename for the zip archive that contains the two required saft files.</param>
        public void Denmark_ExportSafT(Guid clientId, string userId, DateTime fromDate, DateTime tillDate, string filenamePath)
        {
            if (clientId == Guid.Empty)
                throw new ArgumentNullException(nameof(clientId));

            if (string.IsNullOrEmpty(filenamePath))
                throw new ArgumentNullException(nameof(filenamePath));

            if (string.IsNullOrEmpty(userId))
                throw new ArgumentNullException(nameof(userId));

            // userId is checked after filenamePath, so with both missing the exception names
            // filenamePath.
            if (Directory.Exists(Path.GetDirectoryName(filenamePath)) == false)
                throw new DirectoryNotFoundException($"Directory {Path.GetDirectoryName(filenamePath)} not found.");

            DownloadFile($"management/denmark/{clientId}/saft",
                        "GET", filenamePath, null,
                        new QueryParameter("fromDate", fromDate),
                        new QueryParameter("userId", userId),
                        new QueryParameter("tillDate", tillDate)
                        );
        }

        /// <summary>
        /// Export the Ticket Bai files for the given period of time.
        /// </summary>
        /// <param name="clientId"></param>
        /// <param name="filenamePath"></param>
        public void Spain_ExportTicketBai(Guid clientId, DateTime? fromDate, DateTime? tillDate,
            string filenamePath)
        {
            // This ArgumentNullException carries no parameter name.
            if (clientId == Guid.Empty)
                throw new ArgumentNullException();

            // Unlike the other exports, filenamePath is not checked for null first. A null path
            // makes GetDirectoryName return null, and Directory.Exists(null) is false.
            if (Directory.Exists(Path.GetDirectoryName(filenamePath)) == false)
                throw new DirectoryNotFoundException($"Directory {Path.GetDirectoryName(filenamePath)} not found.");

            List<QueryParameter> queryParameters = new List<QueryParameter>();
            // Each date is added only when it has a value, so either bound can be left open.
            if (fromDate.HasValue)
                queryParameters.Add(new QueryParameter("fromDate", fromDate.Value));
            if (tillDate.HasValue)
                queryParameters.Add(new QueryParameter("tillDate", tillDate.Value));

            DownloadFile($"management/spain/{clientId}/ticketBai",
                        "GET", filenamePath, null,
                        queryParameters.ToArray());
        }

        /// <summary>
        /// Export the Ticket Bai files for the given document number.
        /// </summary>
        /// <param name="clientId"></param>
        /// <param name="documentNumber"></param>
        /// <param name="filenamePath"></param>
        public void Spain_ExportTicketBai(Guid clientId, string documentNumber,
            string filenamePath)
        {
            if (clientId == Guid.Empty)
                throw new ArgumentNullException();

            if (Directory.Exists(Path.GetDirectoryName(filenamePath)) == false)
                throw new DirectoryNotFoundException($"Directory {Path.GetDirectoryName(filenamePath)} not found.");

            // documentNumber is placed into the path without encoding.
            DownloadFile($"management/spain/{clientId}/ticketBai/{documentNumber}",
                        "GET", filenamePath, null);
        }

        /// <summary>
        /// Returns the entries of the technical event log for the given period of time.
        /// </summary>
        /// <param name="clientId">Client identifier.</param>
        /// <param name="fromDate">Entries from this date.</param>
        /// <param name="tillDate">Entries till this date.</param>
        /// <returns></returns>
        public List<JetEntry> France_GetEventLog(Guid clientId, DateTime fromDate, DateTime tillDate)
        {
            if (clientId == Guid.Empty)
                throw new ArgumentNullException();

            List<QueryParameter> queryParameters = new List<QueryParameter>();
            queryParameters.Add(new QueryParameter("fromDate", fromDate));
            queryParameters.Add(new QueryParameter("tillDate", tillDate));

            string response = DoRequest($"management/france/eventlog/{clientId}",
                        "GET", null,
                        queryParameters.ToArray());

            LastServiceResponseString = response;

            return JsonConvert.DeserializeObject<List<JetEntry>>(response, _jsonSettings);
        }

        /// <summary>
        /// Uploads the given archive file to the service and returns the verification result.
        /// </summary>
        /// <param name="clientId">Client identifier.</param>
        /// <param name="filename">Filename with which upload the archive data.</param>
        /// <returns></returns>
        public List<ValidationError> France_VerifyArchive(Guid clientId, string filename)
        {
            if (clientId == Guid.Empty)
                throw new ArgumentNullException(nameof(clientId));

            if (string.IsNullOrEmpty(filename))
                throw new ArgumentNullException(nameof(filename));

            if (File.Exists(filename) == false)
                throw new FileNotFoundException($"File '{filename}' not found.", filename);

            // The stream stays open until the response is read and is disposed when this block
            // exits, even when DoMultiPartFormDataRequest throws.
            using (System.IO.FileStream fs = System.IO.File.OpenRead(filename))
            {
                // Filename with which to store the file
                string json = DoMultiPartFormDataRequest(
                    $"management/france/archive/{clientId}/verify",
                    "POST",
                    $"{Guid.NewGuid()}.json", fs, null, Array.Empty<QueryParameter>());

                LastServiceResponseString = json;

                // The archive check result is deserialized with the default settings.
                return JsonConvert.DeserializeObject<List<ValidationError>>(json);
            }
        }
        #endregion

        #region Hungary
        /// <summary>
        /// 
        /// </summary>
        /// <param name="clientId"></param>
        /// <returns></returns>
        public void Hungary_PingTaxAuthorityServer(Guid clientId)
        {
            if (clientId == Guid.Empty)
                throw new ArgumentNullException(nameof(clientId));

            string response = DoRequest(
                $"management/hungary/{clientId}/commands/ping",
                "POST");

            LastServiceResponseString = response;
        }

        /// <summary>
        /// 
        /// </summary>
        /// <param name="clientId"></param>
        /// <returns></returns>
        public void Hungary_EnableUsbMode(Guid clientId)
        {
            if (clientId == Guid.Empty)
                throw new ArgumentNullException(nameof(clientId));

            string response = DoRequest(
                $"management/hungary/{clientId}/commands/enableUsb",
                "POST");

            LastServiceResponseString = response;
        }

        /// <summary>
        /// 
        /// </summary>
        /// <param name="clientId"></param>
        /// <returns></returns>
        public void Hungary_DisableUsbMode(Guid clientId)
        {
            if (clientId == Guid.Empty)
                throw new ArgumentNullException(nameof(clientId));

            string response = DoRequest(
                $"management/hungary/{clientId}/commands/disableUsb",
                "POST");

            LastServiceResponseString = response;
        }

        /// <summary>
        /// 
        /// </summary>
        /// <param name="clientId"></param>
        /// <returns></returns>
        public void Hungary_PrintDocumentList(Guid clientId, int fiscalDay)
        {
            if (clientId == Guid.Empty)
                throw new ArgumentNullException(nameof(clientId));

            // fiscalDay is placed into the path, so a negative value appears as, for example,
            // "-1".
            string response = DoRequest(
                $"management/hungary/{clientId}/commands/printDocumentList/{fiscalDay}",
                "POST");

            LastServiceResponseString = response;
        }

        /// <summary>
        /// 
        /// </summary>
        /// <param name="clientId"></param>
        /// <returns></returns>
        public int Hungary_GetLastClosingNumber(Guid clientId)
        {
            if (clientId == Guid.Empty)
                throw new ArgumentNullException(nameof(clientId));

            string response = DoRequest(
                $"management/hungary/{clientId}/lastClosingNumber",
                "GET");

            // Convert.ToInt32 parses the raw text in the current culture. An empty or non-numeric
            // response throws FormatException, and the response is not stored in
            // LastServiceResponseString.
            return Convert.ToInt32(response);
        }
        #endregion

        #region Bulgaria
        /// <summary>
        /// Exports the z report by date to the given file path/name.
        /// </summary>
        /// <param name="clientId">Client identifier.</param>
        /// <param name="fromDate">Transactions from this date.</param>
        /// <param name="tillDate">Transactions till this date.</param>
        /// <param name="filename">Path/Filename of the file to store the content to.</param>
        public void Bulgaria_ExportZReportByDate(Guid clientId, bool detailed, DateTime fromDate, DateTime tillDate, string filename)
        {
            if (clientId == Guid.Empty)
                throw new ArgumentNullException(nameof(clientId));

            DownloadFile($"management/bulgaria/{clientId}/reports/zreport",
                        "GET", filename, null,
                        new QueryParameter("detailed", detailed.ToString()),
                        new QueryParameter("fromDate", fromDate),
                        new QueryParameter("tillDate", tillDate));
        }

        /// <summary>
        /// Exports the z report by block to the given file path/name.
        /// </summary>
        /// <param name="clientId">Client identifier.</param>
        /// <param name="fromBlock">Block number to export from.</param>
        /// <param name="toBlock">Block number to export to.</param>
        /// <param name="filename">Path/Filename of the file to store the content to.</param>
        public void Bulgaria_ExportZReportByBlock(Guid clientId, uint fromBlock, uint toBlock, string filename)
        {
            if (clientId == Guid.Empty)
                throw new ArgumentNullException(nameof(clientId));

            DownloadFile($"management/bulgaria/{clientId}/reports/block",
                        "GET", filename, null,
                        new QueryParameter("fromBlock", fromBlock.ToString()),
                        new QueryParameter("toBlock", toBlock.ToString()));
        }

        /// <summary>
        /// Exports the klen file format to the given file path/name.
        /// </summary>
        /// <param name="clientId">Client identifier.</param>
        /// <param name="zReportNumberFrom">Block number to export from.</param>
        /// <param name="zReportNumberTo">Block number to export to.</param>
        /// <param name="filename">Path/Filename of the file to store the content to.</param>
        public void Bulgaria_ExportKlen(Guid clientId, uint zReportNumberFrom, uint zReportNumberTo, string filename)
        {
            if (clientId == Guid.Empty)
                throw new ArgumentNullException(nameof(clientId));

            DownloadFile($"management/bulgaria/{clientId}/reports/klen",
                        "GET", filename, null,
                        new QueryParameter("zReportNumberFrom", zReportNumberFrom.ToString()),
                        new QueryParameter("zReportNumberTo", zReportNumberTo.ToString()));
        }
        #endregion

        #region Poland
        /// <summary>
        /// Exports the z report by date to the given file path/name.
        /// </summary>
        /// <param name="clientId">Client identifier.</param>
        /// <param name="fromDate">Transactions from this date.</param>
        /// <param name="tillDate">Transactions till this date.</param>
        /// <param name="filename">Path/Filename of the file to store the content to.</param>
        public void Poland_ExportZReportByDate(Guid clientId, bool detailed, DateTime fromDate, DateTime tillDate, string filename)
        {
            if (clientId == Guid.Empty)
                throw new ArgumentNullException(nameof(clientId));

            DownloadFile($"management/poland/{clientId}/reports/zreport",
                        "GET", filename, null,
                        new QueryParameter("detailed", detailed.ToString()),
                        new QueryParameter("fromDate", fromDate),
                        new QueryParameter("tillDate", tillDate));
        }

        /// <summary>
        /// Exports the z report by block to the given file path/name.
        /// </summary>
        /// <param name="clientId">Client identifier.</param>
        /// <param name="fromBlock">Block number to export from.</param>
        /// <param name="toBlock">Block number to export to.</param>
        /// <param name="filename">Path/Filename of the file to store the content to.</param>
        public void Poland_ExportZReportByBlock(Guid clientId, uint fromBlock, uint toBlock, string filename)
        {
            if (clientId == Guid.Empty)
                throw new ArgumentNullException(nameof(clientId));

            DownloadFile($"management/poland/{clientId}/reports/block",
                        "GET", filename, null,
                        new QueryParameter("fromBlock", fromBlock.ToString()),
                        new QueryParameter("toBlock", toBlock.ToString()));
        }

        /// <summary>
        /// Exports the klen file format to the given file path/name.
        /// </summary>
        /// <param name="clientId">Client identifier.</param>
        /// <param name="zReportNumberFrom">Block number to export from.</param>
        /// <param name="zReportNumberTo">Block number to export to.</param>
        /// <param name="filename">Path/Filename of the file to store the content to.</param>
        public void Poland_ExportKlen(Guid clientId, uint zReportNumberFrom, uint zReportNumberTo, string filename)
        {
            if (clientId == Guid.Empty)
                throw new ArgumentNullException(nameof(clientId));

            DownloadFile($"management/poland/{clientId}/reports/klen",
                        "GET", filename, null,
                        new QueryParameter("zReportNumberFrom", zReportNumberFrom.ToString()),
                        new QueryParameter("zReportNumberTo", zReportNumberTo.ToString()));
        }
        #endregion

        #region Romania
        /// <summary>
        /// Exports the z report by date to the given file path/name.
        /// </summary>
        /// <param name="clientId">Client identifier.</param>
        /// <param name="fromDate">Transactions from this date.</param>
        /// <param name="tillDate">Transactions till this date.</param>
        /// <param name="filename">Path/Filename of the file to store the content to.</param>
        public void Romania_ExportZReportByDate(Guid clientId, bool detailed, DateTime fromDate, DateTime tillDate, string filename)
        {
            if (clientId == Guid.Empty)
                throw new ArgumentNullException(nameof(clientId));

            DownloadFile($"management/romania/{clientId}/reports/zreport",
                        "GET", filename, null,
                        new QueryParameter("detailed", detailed.ToString()),
                        new QueryParameter("fromDate", fromDate),
                        new QueryParameter("tillDate", tillDate));
        }

        /// <summary>
        /// Exports the z report by block to the given file path/name.
        /// </summary>
        /// <param name="clientId">Client identifier.</param>
        /// <param name="fromBlock">Block number to export from.</param>
        /// <param name="toBlock">Block number to export to.</param>
        /// <param name="filename">Path/Filename of the file to store the content to.</param>
        public void Romania_ExportZReportByBlock(Guid clientId, uint fromBlock, uint toBlock, string filename)
        {
            if (clientId == Guid.Empty)
                throw new ArgumentNullException(nameof(clientId));

            DownloadFile($"management/romania/{clientId}/reports/block",
                        "GET", filename, null,
                        new QueryParameter("fromBlock", fromBlock.ToString()),
                        new QueryParameter("toBlock", toBlock.ToString()));
        }
        #endregion
        #region Italy
        /// <summary>
        /// 
        /// </summary>
        /// <param name="clientId"></param>
        /// <returns></returns>
        public LotteryStatus Italy_GetLotteryStatus(Guid clientId)
        {
            if (clientId == Guid.Empty)
                throw new ArgumentNullException(nameof(clientId));

            string response = DoRequest(
                $"management/italy/{clientId}/lotteryStatus",
                "GET");

            LastServiceResponseString = response;

            return JsonConvert.DeserializeObject<LotteryStatus>(response, _jsonSettings);
        }
        #endregion

        #region Transactions
        /// <summary>
        /// Creates a new document and its number. This way a valid document number is available. 
        /// Add optionally positions and/or payment amounts afterwards to the returned document. 
        /// Sign the document and submit it to service.
        /// </summary>
        /// <param name="clientId">Unique client identifier</param>
        /// <param name="documentType">Document type</param>
        /// <returns></returns>
        public FiscalResponse CreateDocument(Guid clientId, DocumentType documentType)
        {
            // No Guid.Empty check here. The id and the enum name are concatenated straight into
            // the query.
            string response = DoRequest(
                "transactions/createDocument?uniqueClientId=" + clientId.ToString() +
                "&documentType=" + documentType.ToString(),
                "PUT");

            LastServiceResponseString = response;

            return JsonConvert.DeserializeObject<FiscalResponse>(response, _jsonSettings);
        }

        /// <summary>
        /// Generically store a document to the service journal. 
        /// This method should be used by e.g. a web service.
        /// </summary>
        /// <param name="document">Signed document from client.</param>
        /// <returns></returns>
        public FiscalResponse StoreDocument(NorleZo.Fiscalisation.Model.Document.Document document)
        {
            if (document == null)
                throw new ArgumentNullException(nameof(document));

            string response = DoRequest(
                "transactions/storeDocument",
                "POST",
                JsonConvert.SerializeObject(document));

            LastServiceResponseString = response;

            return JsonConvert.DeserializeObject<FiscalResponse>(response, _jsonSettings);
        }

        /// <summary>
        /// Revert the given document. This is mostly done by a tax authority that needs to revert documents
        /// that were not stored to the fiscal journal.
        /// </summary>
        /// <param name="document">Document containing the (mostly cached) document guid.</param>
        /// <returns></returns>
        public NorleZo.Fiscalisation.Model.Document.Document RevertDocument(NorleZo.Fiscalisation.Model.Document.Document document)
        {
            if (document == null)
                throw new ArgumentNullException(nameof(document));

            string response = DoRequest(
                "transactions/revertDocument",
                "POST",
                JsonConvert.SerializeObject(document));

            LastServiceResponseString = response;

            return JsonConvert.DeserializeObject<NorleZo.Fiscalisation.Model.Document.Document>(response, _jsonSettings);
        }

        /// <summary>
        /// Cancel the given document. This is mostly done by the cash register application 
        /// that needs to remove e.g. documents that were not paid by the customer.
        /// </summary>
        /// <param name="document">Document to cancel.</param>
        /// <returns></returns>
        public FiscalResponse CancelDocument(NorleZo.Fiscalisation.Model.Document.Document document)
        {
            if (document == null)
                throw new ArgumentNullException(nameof(document));

            string response = DoRequest(
                "transactions/cancelDocument",
                "POST",
                JsonConvert.SerializeObject(document));

            LastServiceResponseString = response;

            return JsonConvert.DeserializeObject<FiscalResponse>(response, _jsonSettings);
        }

        /// <summary>
        /// Reprint the given document. Will return document to print only (unprinted). 
        /// Reprint will add a unsigned audit log entry but also add a signed audit log entry in the audit log journal.
        /// </summary>
        /// <param name="clientId">Unique client identifier</param>
        /// <param name="documentGuid">Document identifier</param>
        /// <param name="user"></param>
        /// <param name="reason"></param>
        /// <param name="daysBack">Days to go back to search the document. -1 means all.</param>
        /// <param name="reprintType">Optional: Type of the reprint. By default reprint is marked as a copy</param>
        /// <returns></returns>
        public FiscalResponse ReprintDocument(Guid clientId, Guid documentGuid, 
            User user, string reason, int daysBack = -1,
            ReprintType? reprintType = null)
        {
            if (clientId == Guid.Empty)
                throw new ArgumentNullException(nameof(clientId));

            if (documentGuid == Guid.Empty)
                throw new ArgumentNullException(nameof(documentGuid));

            if (user == null)
                throw new ArgumentNullException(nameof(user));

            // A null reprintType gives "" from Nullable.ToString(), so the parameter is still
            // sent, only empty. Per the docs the service then applies its default.
            string response = DoRequest(
                $"transactions/reprintDocument/{clientId}/{documentGuid}",
                "PUT", JsonConvert.SerializeObject(user),
                new QueryParameter("daysBack", daysBack.ToString()),
                new QueryParameter("reason", reason),
                new QueryParameter("reprintType", reprintType.ToString())
                );

            LastServiceResponseString = response;

            return JsonConvert.DeserializeObject<FiscalResponse>(response, _jsonSettings);
        }

        /// <summary>
        /// Reprint the given document. Will return document to print only (unprinted). 
        /// Reprint will add a unsigned audit log entry but also add a signed audit log entry in the audit log journal.
        /// All data required for the reprint is passed over the document.
        /// Be aware that document should be set to old and old type!!
        /// </summary>
        /// <param name="document">Document to reprint.</param>
        /// <param name="reason">If used, this will be added as audit log with user id and user name set in document.</param>
        /// <param name="reprintType">Optional: Type of the reprint. By default the 'Service' value will be used as reprint type.</param>
        /// <returns></returns>
        public FiscalResponse ReprintDocument(NorleZo.Fiscalisation.Model.Document.Document document,
            string reason, ReprintType? reprintType = null)
        {
            if (document == null)
                throw new ArgumentNullException(nameof(document));

            if (document.UniqueClientId == Guid.Empty)
                throw new ArgumentException("UniqueClientId must not be empty");

            string response = DoRequest(
                $"transactions/reprintDocument",
                "PUT", JsonConvert.SerializeObject(document),
                new QueryParameter("reason", reason),
                new QueryParameter("reprintType", reprintType.ToString())
                );

            LastServiceResponseString = response;

            return JsonConvert.DeserializeObject<FiscalResponse>(response, _jsonSettings);
        }

        /// <summary>
        /// Validate document from original documents json string, mostly done by third
        /// parties that want to validate their documents before the are send to this service.
        /// Use DocumentExt.ConvertFrom(...) native for this kind of call.
        /// </summary>
        /// <param name="document">Document to validate.</param>
        /// <param name="cancelledDocument">Indicates that the document should be cancelled.</param>
        /// <param name="reprintDocument">Indicates reprint of a document.</param>
        /// <param name="reprintType">Optional: Type of the reprint. By default the 'Service' value will be used as reprint type.</param>
        /// <returns></returns>
        public List<ValidationError> ValidateDocument(NorleZo.Fiscalisation.Model.Document.Document document, 
            bool cancelledDocument = false, bool reprintDocument = false,
            ReprintType? reprintType = null)
        {
            if (document == null)
                throw new ArgumentNullException(nameof(document));

            // The non-short-circuit & gives the same result as && here, since both operands are
            // plain bools.
            if (cancelledDocument & reprintDocument)
                throw new ArgumentException("It is not allowed to use cancelledDocument and reprintDocument = true at the same call.");

            string response = string.Empty;

            List<QueryParameter> queryParameters = new List<QueryParameter>();
            // Flags are added only when true, so an ordinary validation sends no query parameters
            // at all.
            if (cancelledDocument)
                queryParameters.Add(new QueryParameter("cancelledDocument", "true"));
            if (reprintDocument)
                queryParameters.Add(new QueryParameter("reprintDocument", "true"));
            // Unlike ReprintDocument, reprintType here is left out entirely when null.
            if (reprintType != null)
                queryParameters.Add(new QueryParameter("reprintType", reprintType.Value.ToString()));

            response = DoRequest(
                $"transactions/validateDocument",
                "POST",
                JsonConvert.SerializeObject(document),
                queryParameters.ToArray());

            LastServiceResponseString = response;

            return JsonConvert.DeserializeObject<List<ValidationError>>(response, _jsonSettings);
        }

        /// <summary>
        /// Get a start document in terms of e.g. VAT period.
        /// In addition it is possible to request a start document to a given day, normally the first day of a year.
        /// </summary>
        /// <param name="clientId">Unique client identifier if called on fiscal client.</param>
        /// <param name="bookDate">Optional: If null DateTime.Now will be used.</param>
        /// <returns></returns>
        public Document GetStartDocument(Guid clientId, DateTime? bookDate = null)
        {
            if (clientId == Guid.Empty)
                throw new ArgumentNullException(nameof(clientId));

            // A null bookDate is still passed as a parameter. Per the docs the service then uses
            // the current time.
            string response = DoRequest($"transactions/document/{clientId}/start",
                "GET", 
                null,
                new QueryParameter("bookDate", bookDate)
                );

            LastServiceResponseString = response;

            return JsonConvert.DeserializeObject<NorleZo.Fiscalisation.Model.Document.Document>(response, _jsonSettings);           
        }

        /// <summary>
        /// Display text on ClientDisplay.
        /// </summary>
        /// <param name="clientId">Unique client identifier.</param>
        /// <param name="line1">First line.</param>
        /// <param name="line2">Second line.</param>
        /// <param name="user">User will be shown on first line after startup only.</param>
        /// <returns></returns>
        public void DisplayText(Guid clientId, string line1, string line2, User user)
        {
            if (clientId == Guid.Empty)
                throw new ArgumentNullException(nameof(clientId));

            // Without a user no body is sent, and only the two lines travel in the query.
            string json = user != null ? JsonConvert.SerializeObject(user) : null;

            string response = DoRequest($"transactions/display/{clientId}",
                "POST", json,
                new QueryParameter("line1", line1),
                new QueryParameter("line2", line2)
                );

            LastServiceResponseString = response;
        }

        /// <summary>
        /// Generic helper for qr codes.
        /// </summary>
        public string GetQrCodeBase64(string data, int size = 3)
        {
            // data is URL-encoded ("+" of Base64 would reach the service as a space). size defaults to 3.
            string response = DoRequest($"transactions/getQrCodeBase64?data={HttpUtility.UrlEncode(data)}&size={size}",
                "GET", null);

            LastServiceResponseString = response;

            return response;
        }

        /// <summary>
        /// Get a document from the fiscal journal by its document guid.
        /// </summary>
        /// <param name="uniqueClientId">Unqiue client identifier.</param>
        /// <param name="documentGuid">Document guid.</param>
        /// <param name="daysBack">Days to go back to search the document. -1 means all.</param>
        /// <returns></returns>
        public NorleZo.Fiscalisation.Model.Document.Document GetDocument(Guid uniqueClientId, Guid documentGuid, int daysBack = -1)
        {
            if (uniqueClientId == Guid.Empty)
                throw new ArgumentNullException(nameof(uniqueClientId));

            if (documentGuid == Guid.Empty)
                throw new ArgumentNullException(nameof(documentGuid));

            // daysBack -1 means search all days, so the default lookup is not limited in time.
            string response = DoRequest($"transactions/document/{uniqueClientId}/{documentGuid}",
                "GET", null,
                new QueryParameter("daysBack", daysBack.ToString())
                );

            LastServiceResponseString = response;

            return JsonConvert.DeserializeObject<NorleZo.Fiscalisation.Model.Document.Document>(response, _jsonSettings);
        }

        /// <summary>
        /// Get a document from the fiscal journal by its document id.
        /// </summary>
        /// <param name="uniqueClientId">Unqiue client identifier.</param>
        /// <param name="documentId">Document id.</param>
        /// <param name="daysBack">Days to go back to search the document. -1 means all.</param>
        /// <returns></returns>
        public NorleZo.Fiscalisation.Model.Document.Document GetDocument(Guid uniqueClientId, string documentId, int daysBack = -1)
        {
            if (uniqueClientId == Guid.Empty)
                throw new ArgumentNullException(nameof(uniqueClientId));

            if (string.IsNullOrEmpty(documentId))
                throw new ArgumentNullException(nameof(documentId));

            // documentId is placed into the path without encoding, so it must be valid as a path
            // segment.
            string response = DoRequest($"transactions/document/{uniqueClientId}/id/{documentId}",
                "GET", null,
                new QueryParameter("daysBack", daysBack.ToString()));

            LastServiceResponseString = response;

            return JsonConvert.DeserializeObject<NorleZo.Fiscalisation.Model.Document.Document>(response, _jsonSettings);
        }

        /// <summary>
        /// Get the last document of the fiscal journal.
        /// </summary>
        /// <param name="uniqueClientId">Unqiue client identifier.</param>
        /// <returns></returns>
        public NorleZo.Fiscalisation.Model.Document.Document GetLastDocument(Guid uniqueClientId)
        {
            if (uniqueClientId == Guid.Empty)
                throw new ArgumentNullException(nameof(uniqueClientId));

            string response = DoRequest($"transactions/document/{uniqueClientId}/last",
                "GET");

            LastServiceResponseString = response;

            return JsonConvert.DeserializeObject<NorleZo.Fiscalisation.Model.Document.Document>(response, _jsonSettings);
        }

        /// <summary>
        /// Get response for document from the fiscal journal by its document guid.
        /// </summary>
        /// <param name="uniqueClientId">Unqiue client identifier.</param>
        /// <param name="documentGuid">Document guid.</param>
        /// <param name="daysBack">Days to go back to search the document. -1 means all.</param>
        /// <returns></returns>
        public FiscalResponse GetDocumentResponse(Guid uniqueClientId, Guid documentGuid, int daysBack = -1)
        {
            if (uniqueClientId == Guid.Empty)
                throw new ArgumentNullException(nameof(uniqueClientId));

            if (documentGuid == Guid.Empty)
                throw new ArgumentNullException(nameof(documentGuid));

            string response = DoRequest($"transactions/document/{uniqueClientId}/{documentGuid}/response",
                "GET", null,
                new QueryParameter("daysBack", daysBack.ToString()));

            LastServiceResponseString = response;

            return JsonConvert.DeserializeObject<FiscalResponse>(response, _jsonSettings);
        }

        /// <summary>
        /// Get response for document from the fiscal journal by its document id.
        /// </summary>
        /// <param name="uniqueClientId">Unqiue client identifier.</param>
        /// <param name="documentId">Document id.</param>
        /// <param name="daysBack">Days to go back to search the document. -1 means all.</param>
        /// <returns></returns>
        public FiscalResponse GetDocumentResponse(Guid uniqueClientId, string documentId, int daysBack = -1)
        {
            if (uniqueClientId == Guid.Empty)
                throw new ArgumentNullException(nameof(uniqueClientId));

            if (string.IsNullOrEmpty(documentId))
                throw new ArgumentNullException(nameof(documentId));

            string response = DoRequest($"transactions/document/{uniqueClientId}/id/{documentId}/response",
                "GET", null,
                new QueryParameter("daysBack", daysBack.ToString()));

            LastServiceResponseString = response;

            return JsonConvert.DeserializeObject<FiscalResponse>(response, _jsonSettings);
        }

        /// <summary>
        /// Determines whether the requested document exists.
        /// </summary>
        /// <param name="uniqueClientId">Unqiue client identifier.</param>
        /// <param name="documentId">Document id.</param>
        /// <param name="daysBack">Days to go back to search the document. -1 means all.</param>
        /// <returns></returns>
        /// <exception cref="System.InvalidOperationException">Wrong response status code received.</exception>
        public bool DocumentExists(Guid uniqueClientId, string documentId, int daysBack = -1)
        {
            if (uniqueClientId == Guid.Empty)
                throw new ArgumentNullException(nameof(uniqueClientId));

            if (string.IsNullOrEmpty(documentId))
                throw new ArgumentNullException(nameof(documentId));

            // HEAD only reports the status. 404 means the document does not exist and 200 means it
            // does.
            HttpStatusCode state = DoHeadRequest($"transactions/document/{uniqueClientId}/id/{documentId}",
                new QueryParameter("daysBack", daysBack.ToString()));

            switch (state)
            {
                case HttpStatusCode.NotFound:
                    return false;
                case HttpStatusCode.OK:
                    return true;
                // Any other status, such as 500, is not read as absent and throws instead.
                default:
                    throw new InvalidOperationException("Wrong response status code received.");
            }
        }

        /// <summary>
        /// Determines whether the requested document exists.
        /// </summary>
        /// <param name="uniqueClientId"></param>
        /// <param name="documentGuid"></param>
        /// <param name="daysBack">Days to go back to search the document. -1 means all.</param>
        /// <returns></returns>
        /// <exception cref="System.InvalidOperationException">Wrong response status code received.</exception>
        public bool DocumentExists(Guid uniqueClientId, Guid documentGuid, int daysBack = -1)
        {
            if (uniqueClientId == Guid.Empty)
                throw new ArgumentNullException(nameof(uniqueClientId));

            if (documentGuid == Guid.Empty)
                throw new ArgumentNullException(nameof(documentGuid));

            HttpStatusCode state = DoHeadRequest($"transactions/document/{uniqueClientId}/{documentGuid}",
                new QueryParameter("daysBack", daysBack.ToString()));

            switch (state)
            {
                case HttpStatusCode.NotFound:
                    return false;
                case HttpStatusCode.OK:
                    return true;
                default:
                    throw new InvalidOperationException("Wrong response status code received.");
            }
        }

        /// <summary>
        /// Get printer paper state per client.
        /// </summary>
        /// <param name="uniqueClientId">Unqiue client identifier.</param>
        /// <returns></returns>
        public PaperState PrinterPaperState(Guid uniqueClientId)
        {
            // uniqueClientId is not checked, so Guid.Empty is placed into the path.
            string response = DoRequest($"transactions/printer/{uniqueClientId}/paperState",
                "GET");

            LastServiceResponseString = response;

            return JsonConvert.DeserializeObject<PaperState>(response, _jsonSettings);
        }
        #endregion
        #region Audit Log
        /// <summary>
        /// Add audit log to service journal.
        /// </summary>
        /// <param name="auditLogEntry">The audit log entry.</param>
        public void AddAuditLog(AuditLogEntry auditLogEntry)
        {
            if (auditLogEntry == null)
                throw new ArgumentNullException(nameof(auditLogEntry));

            // A caller may not supply a signature. An entry with an empty or null one is sent, and
            // signing is left to the service.
            if (!string.IsNullOrEmpty(auditLogEntry.Signature))
                    throw new ArgumentException("It is not allowed to set signature when adding audit log.");

            string response = DoRequest(
                $"transactions/auditlog",
                "POST", JsonConvert.SerializeObject(auditLogEntry));

            LastServiceResponseString = response;
        }

        /// <summary>
        /// Get audit log from the service journal.
        /// </summary>
        /// <param name="clientId"></param>
        /// <param name="fromDate">Optional: Fiscal events from the specified date.</param>
        /// <param name="tillDate">Optional: Fiscal events until the specified date.</param>
        public List<AuditLogEntry> GetAuditLog(Guid clientId, DateTime? fromDate = null, DateTime? tillDate = null)
        {
            if (clientId == Guid.Empty)
                throw new ArgumentNullException(nameof(clientId));

            // Null dates are passed as they are, leaving the range open on that side.
            string response = DoRequest(
                $"transactions/auditlog/{clientId}",
                "GET",
                null,
                new QueryParameter("fromDate", fromDate),
                new QueryParameter("tillDate", tillDate)
                );

            LastServiceResponseString = response;

            return JsonConvert.DeserializeObject<List<AuditLogEntry>>(response);
        }
        #endregion

        #region Digital Receipts

        /// <summary>
        /// Upload the digital receipt PDF file via rest service working with pure PDF data and json.
        /// This method supports metadata.
        /// </summary>
        /// <param name="uniqueClientId"></param>
        /// <param name="file"></param>
        /// <param name="receiptMetaData"></param>
        /// <returns></returns>
        public string UploadDigitalReceipt(Guid uniqueClientId, Stream file, ReceiptMetaData receiptMetaData)
        {
            if (uniqueClientId == Guid.Empty)
                throw new ArgumentNullException(nameof(uniqueClientId));

            if (file == null)
                throw new ArgumentNullException(nameof(file));

            // The metadata is serialized into one form field named "receiptMetaData". A null
            // metadata object becomes the text "null".
            System.Collections.Specialized.NameValueCollection nameValueCollection =
                new System.Collections.Specialized.NameValueCollection()
                {
                    { nameof(receiptMetaData), JsonConvert.SerializeObject(receiptMetaData) }
                };

            // Filename with which to store the file
            string response = DoMultiPartFormDataRequest(
                $"receipts/{uniqueClientId}",
                "POST",
                $"{Guid.NewGuid()}.pdf", file, nameValueCollection, Array.Empty<QueryParameter>());

            LastServiceResponseString = response;

            return response;
        }

        /// <summary>
        /// Upload the digital receipt PDF file via rest service working with pure PDF data and json.
        /// This method only supports the document guid as meta data. It is mostly used by other third party online shops.
        /// </summary>
        /// <param name="uniqueClientId"></param>
        /// <param name="file"></param>
        /// <param name="documentGuid"></param>
        /// <returns></returns>
        public string UploadDigitalReceipt(Guid uniqueClientId, Stream file, Guid documentGuid)
        {
            if (uniqueClientId == Guid.Empty)
                throw new ArgumentNullException(nameof(uniqueClientId));

            if (file == null)
                throw new ArgumentNullException(nameof(file));

            // The documentGuid check comes after the file checks. Here it comes after the stream
            // check, and in the filename overload after the file-exists check.
            if (documentGuid == Guid.Empty)
                throw new ArgumentNullException(nameof(documentGuid));

            // Filename with which to store the file
            string response = DoMultiPartFormDataRequest(
                $"receipts/{uniqueClientId}/{documentGuid}",
                "POST",
                $"{Guid.NewGuid()}.pdf", file, null, Array.Empty<QueryParameter>());

            LastServiceResponseString = response;

            return response;
        }

        /// <summary>
        /// Upload the digital receipt PDF file via rest service working with pure PDF data and json.
        /// This method supports metadata.
        /// </summary>
        /// <param name="uniqueClientId"></param>
        /// <param name="filename"></param>
        /// <param name="receiptMetaData"></param>
        /// <returns></returns>
        public string UploadDigitalReceipt(Guid uniqueClientId, string filename, ReceiptMetaData receiptMetaData)
        {
            if (uniqueClientId == Guid.Empty)
                throw new ArgumentNullException(nameof(uniqueClientId));

            if (string.IsNullOrEmpty(filename))
                throw new ArgumentNullException(nameof(filename));

            if (File.Exists(filename) == false)
                throw new FileNotFoundException($"File '{filename}' not found.");

            // The file is opened read-only and disposed after the stream overload returns or
            // throws.
            using (FileStream fs = File.OpenRead(filename))
            {
                return UploadDigitalReceipt(uniqueClientId, fs, receiptMetaData);
            }
        }

        /// <summary>
        /// Upload the digital receipt PDF file via rest service working with pure PDF data and json.
        /// This method only supports the document guid as meta data. It is mostly used by other third party online shops.
        /// </summary>
        /// <param name="uniqueClientId"></param>
        /// <param name="filename"></param>
        /// <param name="documentGuid"></param>
        /// <returns></returns>
        public string UploadDigitalReceipt(Guid uniqueClientId, string filename, Guid documentGuid)
        {
            if (uniqueClientId == Guid.Empty)
                throw new ArgumentNullException(nameof(uniqueClientId));

            if (string.IsNullOrEmpty(filename))
                throw new ArgumentNullException(nameof(filename));

            if (File.Exists(filename) == false)
                throw new FileNotFoundException($"File '{filename}' not found.");

            if (documentGuid == Guid.Empty)
                throw new ArgumentNullException(nameof(documentGuid));

            using (FileStream fs = File.OpenRead(filename))
            {
                return UploadDigitalReceipt(uniqueClientId, fs, documentGuid);
            }
        }
        #endregion

        #region Cloud Backup

        /// <summary>
        /// 
        /// </summary>
        /// <param name="uniqueClientId"></param>
        /// <param name="backupFile"></param>
        public void CloudBackup(Guid uniqueClientId, string backupFile)
        {
            if (uniqueClientId == Guid.Empty)
                throw new ArgumentNullException(nameof(uniqueClientId));

            if (string.IsNullOrEmpty(backupFile))
                throw new ArgumentNullException(nameof(backupFile));

            if (File.Exists(backupFile) == false)
                throw new FileNotFoundException($"File '{backupFile}' not found.");

            // Only the path is sent, as a JSON string. The file must exist locally and the service
            // must be able to read the same path.
            string response = DoRequest(
                $"backup/{uniqueClientId}",
                "POST",
                JsonConvert.SerializeObject(backupFile));

            LastServiceResponseString = response;
        }

        /// <summary>
        /// 
        /// </summary>
        /// <param name="uniqueClientId"></param>
        /// <param name="backupDate"></param>
        public void CloudBackupDelete(Guid uniqueClientId, DateTime? backupDate = null)
        {
            if (uniqueClientId == Guid.Empty)
                throw new ArgumentNullException(nameof(uniqueClientId));

            string response;
            // The date is passed as a non-null DateTime only when given. Otherwise DELETE goes out
            // without parameters and covers the service's default backup.
            if (backupDate != null)
                response = DoRequest(
                    $"backup/{uniqueClientId}",
                    "DELETE", null,
                    new QueryParameter("backupDate", (DateTime)backupDate));
            else
                response = DoRequest(
                    $"backup/{uniqueClientId}",
                    "DELETE");

            LastServiceResponseString = response;
        }

        /// <summary>
        /// 
        /// </summary>
        /// <param name="uniqueClientId"></param>
        /// <param name="destinationPath"></param>
        /// <param name="backupDate"></param>
        public void CloudRestore(Guid uniqueClientId, string destinationPath, DateTime? backupDate = null)
        {
            if (uniqueClientId == Guid.Empty)
                throw new ArgumentNullException(nameof(uniqueClientId));

            if (string.IsNullOrEmpty(destinationPath))
                throw new ArgumentNullException(nameof(destinationPath));

            // The destination must exist locally before the restore. Only its path is sent to the
            // service.
            if (Directory.Exists(destinationPath) == false)
                throw new DirectoryNotFoundException($"Directory '{destinationPath}' not found.");

            if (backupDate == null)
            {
                string response = DoRequest(
                    $"backup/{uniqueClientId}/restore",
                    "POST",
                    JsonConvert.SerializeObject(destinationPath));

                LastServiceResponseString = response;
            }
            else
            {
                string response = DoRequest(
                    $"backup/{uniqueClientId}/restore",
                    "POST",
                    JsonConvert.SerializeObject(destinationPath),
                    new QueryParameter("backupDate", (DateTime)backupDate));

                LastServiceResponseString = response;
            }
        }

        /// <summary>
        /// 
        /// </summary>
        /// <param name="uniqueClientId"></param>
        /// <param name="backupDate"></param>
        public string CloudRestoreUrl(Guid uniqueClientId, DateTime? backupDate = null)
        {
            if (uniqueClientId == Guid.Empty)
                throw new ArgumentNullException(nameof(uniqueClientId));

            // Without a date the service picks the backup. The URL comes back as raw response
            // text, without JSON unwrapping.
            if (backupDate == null)
            {
                string response = DoRequest(
                    $"backup/{uniqueClientId}/restore",
                    "GET");

                LastServiceResponseString = response;

                return response;
            }
            else
            {
                string response = DoRequest(
                    $"backup/{uniqueClientId}/restore",
                    "GET", null,
                    new QueryParameter("backupDate", (DateTime)backupDate));

                LastServiceResponseString = response;

                return response;
            }
        }

        #endregion
    }
}
