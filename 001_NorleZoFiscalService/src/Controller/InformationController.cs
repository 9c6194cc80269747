namespace NorleZo.FiscalService.Controller
{
    using Microsoft.AspNetCore.Mvc;
    using Microsoft.Extensions.Logging;
    using NLog.Web;
    using NorleZo.Common.Diagnostics;
    using NorleZo.Common.Licensing;
    using NorleZo.Fiscalisation;
    using NorleZo.Fiscalisation.Cloud;
    using NorleZo.Fiscalisation.Configuration;
    using NorleZo.Fiscalisation.Diagnostics;
    using NorleZo.Fiscalisation.Implementation;
    using NorleZo.Fiscalisation.Licensing;
    using NorleZo.Fiscalisation.Model;
    using NorleZo.Fiscalisation.Model.Document;
    using System;
    using System.Collections.Generic;
    using System.ComponentModel.DataAnnotations;
    using System.Linq;
    using System.Reflection;

    [Route("/api/v1/information")]
    public class InformationController : BaseController
    {
        private FiscalModuleManagement _fiscalModuleManagement;

        public InformationController(ILogger<InformationController> logger, FileConfigurationProvider fileConfigurationProvider, TrustedFiscalModuleService fiscalModuleCache, AppSettings appSettings)
            : base(logger, fiscalModuleCache)
        {
            // This is checked by hand because it is used only for the management object built
            // below. The logger and module cache go to the base class unchecked.
            if (fileConfigurationProvider is null)
            {
                throw new ArgumentNullException(nameof(fileConfigurationProvider));
            }

            // An empty string is passed as the third argument and the proxy configuration is
            // optional. When appSettings is null, management runs with a null proxy configuration
            // and no exception is thrown here.
            _fiscalModuleManagement = new FiscalModuleManagement(logger, fileConfigurationProvider, "", appSettings?.ProxyConfiguration);
        }

        [HttpGet]
        [Route("version")]
        public Version GetVersion()
        {
            // This is the version of the assembly running this controller. It is null only if the
            // assembly carries no version.
            return Assembly.GetExecutingAssembly().GetName().Version;
        }

        [HttpGet]
        [Route("version/{clientId}")]
        public Version GetClientVersion([FromRoute] Guid clientId)
        {
            // Guid.Empty is what model binding leaves for a route value that is all zeros. It is
            // treated as a missing id, so the check throws ArgumentNullException even though Guid
            // is a value type. The same guard opens every client route below.
            if (clientId == Guid.Empty)
            {
                throw new ArgumentNullException(nameof(clientId));
            }

            // A null result means the client is not loaded in the cache. Each route maps that to
            // KeyNotFoundException, except GetVatIdentification, which throws ArgumentException.
            TrustedFiscalModule trustedFiscalModule = FiscalModuleCache.GetTrustedFiscalModule(clientId);
            if (trustedFiscalModule is null)
            {
                throw new KeyNotFoundException("Client not found.");
            }

            // This returns the country module version the loaded client reports, not this
            // service's assembly version. Compare GetVersion above.
            return trustedFiscalModule.GetFiscalCountryProperties().CountryModuleVersion;
        }

        /// <summary>
        /// Gets the country properties for a certain fiscal country
        /// </summary>
        /// <param name="fiscalCountry">The fiscal country.</param>
        /// <returns>A <see cref="IFiscalCountryProperties"/>.</returns>
        [HttpGet]
        [Route("countryProperties")]
        public IFiscalCountryProperties GetCountryProperties([FromQuery] FiscalCountry fiscalCountry)
        {
            // This is a static lookup by country and needs no loaded client. Per-client properties
            // come from the overload that takes clientId.
            return TrustedFiscalModule.GetFiscalCountryProperties(fiscalCountry);
        }

        /// <summary>
        /// Returns the client side used <see cref="IFiscalCountryProperties"/> for a
        /// certain fiscal module
        /// </summary>
        /// <param name="clientId">The unique client identification</param>
        /// <returns>A <see cref="IFiscalCountryProperties"/>.</returns>
        [HttpGet]
        [Route("client/{clientId}/countryProperties")]
        public IFiscalCountryProperties GetCountryProperties([FromRoute] [Required] Guid clientId)
        {
            if (clientId == Guid.Empty)
            {
                throw new ArgumentNullException(nameof(clientId));
            }

            TrustedFiscalModule trustedFiscalModule = FiscalModuleCache.GetTrustedFiscalModule(clientId);
            if (trustedFiscalModule is null)
            {
                throw new KeyNotFoundException("Client not found.");
            }

            return trustedFiscalModule.GetFiscalCountryProperties();
        }

        /// <summary>
        /// This method reads the client ID of an existing client.
        /// </summary>
        /// <param name="companyIdentification">The unique identification of the company to search.</param>
        /// <param name="storeNumber">The store number to search.</param>
        /// <param name="terminalNumber">The termnal number to search.</param>
        /// <returns>A <see cref="System.Guid"/> value, the unique identification of a client.</returns>
        /// <exception cref="System.ArgumentException">If one of the parameters are <c>null</c> or empty.</exception>
        /// <exception cref="System.InvalidOperationException">If no fiscal client found.</exception>
        [HttpGet]
        [Route("clientId")]
        [Obsolete("use /api/v1/management/clients/id")]
        public Guid GetClientId([FromBody] CompanyIdentification companyIdentification, [FromQuery] string storeNumber, [FromQuery] string terminalNumber)
        {
            if (companyIdentification is null)
            {
                throw new ArgumentNullException(nameof(companyIdentification));
            }

            if (string.IsNullOrEmpty(storeNumber))
            {
                throw new ArgumentException("Value cannot be null or empty.", nameof(storeNumber));
            }

            if (string.IsNullOrEmpty(terminalNumber))
            {
                throw new ArgumentException("Value cannot be null or empty.", nameof(terminalNumber));
            }

            // This path reads the client list from file configuration through
            // _fiscalModuleManagement, not from FiscalModuleCache. A client can be found here even
            // if no module for it is loaded. First throws InvalidOperationException when nothing
            // matches, which is the failure described in the summary.
            return _fiscalModuleManagement.GetClients()
                .Where(f => f.CompanyIdentification.Contains(companyIdentification) && f.StoreNumber == storeNumber && f.TerminalNumber == terminalNumber)
                .Select(s => s.UniqueClientId)
                .First();
        }

        [HttpGet]
        [Route("client/{clientId}/uniqueCashRegisterId")]
        public string GetUniqueCashRegisterId([FromRoute][Required] Guid clientId)
        {
            if (clientId == Guid.Empty)
            {
                throw new ArgumentNullException(nameof(clientId));
            }

            TrustedFiscalModule trustedFiscalModule = FiscalModuleCache.GetTrustedFiscalModule(clientId);
            if (trustedFiscalModule is null)
            {
                throw new KeyNotFoundException("Client not found.");
            }

            return trustedFiscalModule.GetUniqueCashRegisterId();
        }

        [HttpGet]
        [Route("client/{clientId}/status")]
        public FiscalClientStatus GetClientStatus([FromRoute]Guid clientId)
        {
            if (clientId == Guid.Empty)
            {
                throw new ArgumentNullException(nameof(clientId));
            }

            TrustedFiscalModule trustedFiscalModule = FiscalModuleCache.GetTrustedFiscalModule(clientId);
            if(trustedFiscalModule is null)
            {
                throw new KeyNotFoundException("Client not found.");
            }

            return trustedFiscalModule.FiscalClientStatus;
        }

        [HttpGet]
        [Route("client/{clientId}/accessLicenses")]
        public List<string> GetClientAccessLicenses([FromRoute]Guid clientId)
        {
            if (clientId == Guid.Empty)
            {
                throw new ArgumentNullException(nameof(clientId));
            }

            TrustedFiscalModule trustedFiscalModule = FiscalModuleCache.GetTrustedFiscalModule(clientId);
            if (trustedFiscalModule is null)
            {
                throw new KeyNotFoundException("Client not found.");
            }

            // Licence data is resolved from the client's id, consumer id and key, all read from
            // the cached module. A client must be loaded before its licences can be queried.
            return ClientLicensing.GetClientLicenseAccessLicenses(trustedFiscalModule.UniqueClientId, trustedFiscalModule.LicenseConsumerId, trustedFiscalModule.LicenseKey);
        }

        [HttpGet]
        [Route("client/{clientId}/licenses")]
        public ClientLicenseClaim GetClientLicenses([FromRoute] Guid clientId)
        {
            if (clientId == Guid.Empty)
            {
                throw new ArgumentNullException(nameof(clientId));
            }

            TrustedFiscalModule trustedFiscalModule = FiscalModuleCache.GetTrustedFiscalModule(clientId);
            if (trustedFiscalModule is null)
            {
                throw new KeyNotFoundException("Client not found.");
            }

            return ClientLicensing.GetClientLicenseClaim(trustedFiscalModule.UniqueClientId, trustedFiscalModule.LicenseConsumerId, trustedFiscalModule.LicenseKey);
        }

        /// <summary>
        /// This method reads all supported VAT definitions of a client.
        /// </summary>
        /// <param name="clientId">The unique identification of the client.</param>
        /// <returns>A list with all supported <see cref="Vat"/> data objects.</returns>
        /// <exception cref="System.ArgumentException">If the client do not exists.</exception>
        [Route("client/{clientId}/supportedVatDefinitions")]
        [HttpGet]
        [Obsolete("Use client/{clientId}/countryProperties to fetch country properties instead.")]
        public List<Vat> GetClientSupportedVatDefinitions([FromRoute] Guid clientId)
        {
            if (clientId == Guid.Empty)
            {
                throw new ArgumentNullException(nameof(clientId));
            }

            FiscalClient fiscalClient = _fiscalModuleManagement.GetClient(clientId);
            // fiscalClient is used without a null check. The country is taken from the stored
            // configuration, not from a loaded module, so this works for clients that are
            // configured but not cached.
            var countryProperties = TrustedFiscalModule.GetFiscalCountryProperties(fiscalClient.FiscalCountry);
            if (countryProperties is null)
            {
                // A null result means the client's country has no properties. It is reported as
                // NotImplementedException, not as a lookup failure.
                throw new NotImplementedException("Country not supported.");
            }

            // The sequence is copied into a new list, so callers cannot change the country's own
            // collection through it. The document-type route returns SupportedDocumentTypes as it
            // is.
            return countryProperties.SupportedVatDefinitions.ToList();
        }

        /// <summary>
        /// Gets the VAT identification.
        /// </summary>
        /// <param name="clientId">The client identifier.</param>
        /// <param name="vatPercent">The vat percentage.</param>
        /// <param name="requestDate">The request date.</param>
        /// <exception cref="ArgumentException">Client with id '{clientId}' not found.</exception>
        [Route("client/{clientId}/getVatIdentification")]
        [HttpGet]
        public int? GetVatIdentification([FromRoute] Guid clientId, [FromQuery] decimal vatPercent, [FromQuery] DateTime requestDate)
        {
            if (clientId == Guid.Empty)
            {
                throw new ArgumentNullException(nameof(clientId));
            }

            TrustedFiscalModule trustedFiscalModule = this.FiscalModuleCache.GetTrustedFiscalModule(clientId);
            if(trustedFiscalModule is null)
            {
                // Unlike the other routes, a missing client here raises ArgumentException, as the
                // summary documents.
                throw new ArgumentException($"Client with id '{clientId}' not found.");
            }

            // The result is nullable. Null is passed straight to the caller when the module finds
            // no identification for the given percentage and date.
            return trustedFiscalModule.GetVatIdentification(vatPercent, requestDate);
        }

        [Route("client/{clientId}/getTaxFreeVat")]
        [HttpGet]
        [Obsolete("Use client/{clientId}/countryProperties to fetch country properties instead.")]
        public Vat GetTaxFreeVat([FromRoute] Guid clientId)
        {
            // This route neither checks for Guid.Empty nor checks the cache result for null.
            TrustedFiscalModule trustedFiscalModule = FiscalModuleCache.GetTrustedFiscalModule(clientId);
            return trustedFiscalModule.GetTaxFreeVat();
        }

        /// <summary>
        /// This method reads all supported document types of a client.
        /// </summary>
        /// <param name="clientId">The unique identification of the client.</param>
        /// <returns>A list with all supported <see cref="DocumentType"/> data objects.</returns>
        /// <exception cref="System.ArgumentException">If the client do not exists.</exception>
        [Route("client/{clientId}/supportedDocumentTypes")]
        [HttpGet]
        [Obsolete("Use client/{clientId}/countryProperties to fetch country properties instead.")]
        public List<DocumentType> GetClientSupportedDocumentTypes([FromRoute] Guid clientId)
        {
            if (clientId == Guid.Empty)
            {
                throw new ArgumentNullException(nameof(clientId));
            }

            FiscalClient fiscalClient = _fiscalModuleManagement.GetClient(clientId);
            var countryProperties = TrustedFiscalModule.GetFiscalCountryProperties(fiscalClient.FiscalCountry);
            if (countryProperties is null)
            {
                throw new NotImplementedException("Country not supported.");
            }

            return countryProperties.SupportedDocumentTypes;
        }

        /// <summary>
        /// Several client routes carry no XML summary. This one returns the fields a client's
        /// country module requires for a document type. The injected CloudService parameter is
        /// never read in the body.
        /// </summary>
        [Route("client/{clientId}/documentMandatoryFields/{typeName}")]
        [HttpGet]
        public IReadOnlyList<string> GetClientDocumentMandatoryFields([FromRoute] Guid clientId, [FromRoute] string typeName, [FromServices] CloudService cloudService)
        {
            if (clientId == Guid.Empty)
            {
                throw new ArgumentNullException(nameof(clientId));
            }

            // An empty type name would not reach this route segment, so the check mainly guards
            // direct calls.
            if (string.IsNullOrEmpty(typeName))
            {
                throw new ArgumentNullException(nameof(typeName));
            }

            // The module from the cache is wrapped in using, so it is disposed when the request
            // ends. No null check comes before the call, so an unknown client fails on the call
            // itself instead of with KeyNotFoundException as other routes do.
            using (TrustedFiscalModule trustedFiscalModule = this.FiscalModuleCache.GetTrustedFiscalModule(clientId))
            {
                return trustedFiscalModule.GetDocumentMandatoryFields(typeName);
            }
        }

        /// <summary>
        /// This feature lets you configure whether to store failed Fiscal Service documents to disk, if service were to encounter an non-transient error while processing document (for example underlying fiscal service being down etc.).
        /// </summary>
        /// <exception cref="KeyNotFoundException"></exception>
        [Route("client/{clientId}/storeErrorDocumentsToDisk")]
        [HttpPost]
        public void SetStoreErrorDocumentsToDisk([FromRoute] Guid clientId, [FromQuery] bool storeErrorDocumentsToDisk)
        {
            if (clientId == Guid.Empty)
            {
                throw new ArgumentNullException(nameof(clientId));
            }

            // The module is disposed after the setting is written. Whatever keeps the setting must
            // outlive this instance, or the change is lost once the request returns.
            using (TrustedFiscalModule trustedFiscalModule = this.FiscalModuleCache.GetTrustedFiscalModule(clientId))
            {
                if (trustedFiscalModule is not null)
                {
                    trustedFiscalModule.StoreErrorDocumentsToDisk = storeErrorDocumentsToDisk;
                    return;
                }
                // This runs only when the cache returned null. Disposing a null reference at the
                // end of a using block is skipped, so throwing inside the block is valid.
                throw new KeyNotFoundException($"Client with id {clientId} not found.");
            }
        }

        /// <summary>
        /// This API reads the store error documents to disk setting for a client.
        /// </summary>
        /// <exception cref="KeyNotFoundException"></exception>
        [Route("client/{clientId}/storeErrorDocumentsToDisk")]
        [HttpGet]
        public bool GetStoreErrorDocumentsToDisk([FromRoute] Guid clientId)
        {
            if (clientId == Guid.Empty)
            {
                throw new ArgumentNullException(nameof(clientId));
            }

            using (TrustedFiscalModule trustedFiscalModule = this.FiscalModuleCache.GetTrustedFiscalModule(clientId))
            {
                if (trustedFiscalModule is not null)
                {
                    return trustedFiscalModule.StoreErrorDocumentsToDisk;
                }
                throw new KeyNotFoundException($"Client with id {clientId} not found.");
            }
        }

        [HttpGet]
        [Route("performance/{clientId}")]
        public List<string> GetPerformanceCounterIds([FromRoute] Guid clientId)
        {
            if (clientId == Guid.Empty)
            {
                throw new ArgumentNullException(nameof(clientId));
            }

            // Performance data is kept per client id in FiscalModulePerformanceInfo and read
            // without the module cache. An id that was never loaded is not rejected here.
            return FiscalModulePerformanceInfo.GetPerformanceCounterIds(clientId);
        }


        [HttpGet]
        [Route("performance/{clientId}/{performanceCounterId}")]
        public PerformanceCounter.AverageData GetAveragePerformanceCounter([FromRoute] Guid clientId, [FromRoute] string performanceCounterId)
        {
            if (clientId == Guid.Empty)
            {
                throw new ArgumentNullException(nameof(clientId));
            }

            if (string.IsNullOrEmpty(performanceCounterId))
            {
                throw new ArgumentNullException(nameof(performanceCounterId));
            }

            return FiscalModulePerformanceInfo.GetAveragePerformanceCounter(clientId, performanceCounterId);
        }

        [HttpDelete]
        [Route("performance/{clientId}")]
        public void ResetAveragePerformanceCounterClient([FromRoute] Guid clientId)
        {
            if (clientId == Guid.Empty)
            {
                throw new ArgumentNullException(nameof(clientId));
            }

            // This clears the averages of every counter of the client. The route below clears a
            // single counter.
            FiscalModulePerformanceInfo.ResetAveragePerformanceCounterClient(clientId);
        }

        [HttpDelete]
        [Route("performance/{clientId}/{performanceCounterId}")]
        public void ResetAveragePerformanceCounter([FromRoute] Guid clientId, [FromRoute] string performanceCounterId)
        {
            if (clientId == Guid.Empty)
            {
                throw new ArgumentNullException(nameof(clientId));
            }

            if (string.IsNullOrEmpty(performanceCounterId))
            {
                throw new ArgumentNullException(nameof(performanceCounterId));
            }

            FiscalModulePerformanceInfo.ResetAveragePerformanceCounter(clientId, performanceCounterId);
        }

        /// <summary>
        /// Toggles performance counter file tracing.
        /// </summary>
        /// <param name="clientId">The unique client identification.</param>
        /// <param name="disable">
        /// Enables or resets (opitional) performance counter file tracing to false by default.
        /// </param>
        [HttpPut]
        [Route("performance/{clientId}/file")]
        public void SetPerformanceCounterFileTracing([FromRoute] Guid clientId, [FromQuery] bool disable = false)
        {
            if (clientId == Guid.Empty)
            {
                throw new ArgumentNullException(nameof(clientId));
            }

            using (TrustedFiscalModule trustedFiscalModule = FiscalModuleCache.GetTrustedFiscalModule(clientId))
            {
                if (trustedFiscalModule is not null)
                {
                    // The query flag is inverted. A PUT without disable turns file tracing on, and
                    // disable=true turns it off.
                    trustedFiscalModule.ModulImplementation.PerformanceTraceToFile = !disable;
                    return;
                }
                throw new KeyNotFoundException($"Client with id {clientId} not found.");
            }
        }

        [HttpGet]
        [Route("progress/{clientId}")]
        public IEnumerable<string> GetClientProgressLabels([FromRoute] Guid clientId)
        {
            if (clientId == Guid.Empty)
            {
                throw new ArgumentNullException(nameof(clientId));
            }


            // Progress labels are read from FiscalModuleProgressInfo by client id alone. No loaded
            // module is needed.
            return FiscalModuleProgressInfo.GetClientProgressLabels(clientId);
        }


        [HttpGet]
        [Route("progress/{clientId}/{label}")]
        public int GetProgress([FromRoute] Guid clientId, [FromRoute] string label)
        {
            if (clientId == Guid.Empty)
            {
                throw new ArgumentNullException(nameof(clientId));
            }

            if (string.IsNullOrEmpty(label))
            {
                throw new ArgumentNullException(nameof(label));
            }

            // The integer is returned exactly as FiscalModuleProgressInfo gives it for the label.
            // No range is enforced here.
            return FiscalModuleProgressInfo.GetProgress(clientId, label);
        }
    }
}
