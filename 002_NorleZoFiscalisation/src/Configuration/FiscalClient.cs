using Newtonsoft.Json;
using NorleZo.Common;
using NorleZo.Common.Security;
using NorleZo.Common.Validation;
using NorleZo.Fiscalisation.Configuration.DigitalReceipt;
using NorleZo.Fiscalisation.Implementation.France;
using NorleZo.Fiscalisation.Implementation.Germany;
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Linq;

namespace NorleZo.Fiscalisation.Configuration
{
    /// <summary>
    /// Identity is UniqueClientId alone. The cached provider's duplicate check and its dictionary
    /// keys both rely on this.
    /// </summary>
    public class FiscalClient : ConfigurationValidationBase, IEquatable<FiscalClient>
    {
        #region API Configuration

        /// <summary>
        /// Unique client Id
        /// </summary>
        [Required]
        public Guid UniqueClientId { get; set; }

        /// <summary>
        /// Unique client Id given by distributor
        /// </summary>
        public Guid LicenseConsumerId { get; set; }

        /// <summary>
        /// Currently used version
        /// </summary>
        public string UsedVersion { get; set; }

        /// <summary>
        /// Distributers ID
        /// </summary>
        public Guid DistributerId { get; set; }

        /// <summary>
        /// Distributer parameter informations
        /// </summary>
        [JsonProperty(NullValueHandling = NullValueHandling.Include)]
        public List<Parameter> DistributorParameter { get; set; }

        /// <summary>
        /// The license key for the modul
        /// </summary>
        public string LicenseKey { get; set; }

        #endregion

        #region Fiscal Configuration

        /// <summary>
        /// Country
        /// </summary>
        [Required]
        public FiscalCountry FiscalCountry { get; set; }

        /// <summary>
        /// Region of country
        /// </summary>
        public string FiscalRegion { get; set; }

        /// <summary>
        /// Company registration number
        /// </summary>
        [JsonProperty(NullValueHandling = NullValueHandling.Include)]
        public string CompanyNumber { get; set; }

        /// <summary>
        /// Company Name
        /// </summary>
        [Required]
        public string CompanyName { get; set; }

        /// <summary>
        /// Company address
        /// </summary>
        [GermanFiscalisationRequired]
        [FranceFiscalisationRequired]
        [JsonProperty(NullValueHandling = NullValueHandling.Include)]
        public Address CompanyAddress { get; set; }

        /// <summary>
        /// Entries may be null, and lookups skip them. With duplicate types, the first entry in
        /// array order wins.
        /// </summary>
        [JsonProperty(NullValueHandling = NullValueHandling.Include)]
        public CompanyIdentification[] CompanyIdentification { get; set; }

        /// <summary>
        /// Gets the first entry in CompanyIdentification, that matching with given type. Can be null if no entry exists.
        /// </summary>
        public string CompanyVatNumber => _GetFirstOrDefaultCompanyIdentification(NorleZo.Fiscalisation.Configuration.CompanyIdentification.IdentificationType.VatNumber)?.Identification;

        /// <summary>
        /// Gets the first entry in CompanyIdentification, that matching with given type. Can be null if no entry exists.
        /// </summary>
        public string CompanyTaxNumber => _GetFirstOrDefaultCompanyIdentification(NorleZo.Fiscalisation.Configuration.CompanyIdentification.IdentificationType.TaxNumber)?.Identification;

        /// <summary>
        /// The France markers apply only when validating country-specific requirements for France.
        /// </summary>
        [FranceFiscalisationRequired]
        [JsonProperty(NullValueHandling = NullValueHandling.Include)]
        public string LegalForm { get; set; }

        [FranceFiscalisationRequired]
        [JsonProperty(NullValueHandling = NullValueHandling.Include)]
        public decimal? Capital { get; set; }

        /// <summary>
        /// Additional parameter for implementation
        /// </summary>
        [JsonProperty(NullValueHandling = NullValueHandling.Include)]
        public List<Parameter> CompanyParameter { get; set; }

        /// <summary>
        /// Month of company fiscal start year
        /// </summary>
        public int FiscalYearStartMonth { get; set; }

        #endregion

        #region Fiscal Cash Register Configuration

        /// <summary>
        /// Store number
        /// </summary>
        [Required]
        public string StoreNumber { get; set; }

        /// <summary>
        /// Store name
        /// </summary>
        [GermanFiscalisationRequired]
        public string StoreName { get; set; }

        /// <summary>
        /// Essential informations regarding to store location.
        /// </summary>
        [GermanFiscalisationRequired]
        public Address StoreAddress { get; set; }

        /// <summary>
        /// Additional fields for the store object
        /// </summary>
        [JsonProperty(NullValueHandling = NullValueHandling.Include)]
        public List<Parameter> StoreParameter { get; set; }

        [JsonProperty(NullValueHandling = NullValueHandling.Include)]
        public DateTime? StoreOpeningDate { get; set; }

        /// <summary>
        /// Terminal number
        /// </summary>
        [Required]
        public string TerminalNumber { get; set; }

        /// <summary>
        /// Additional fields for terminal object
        /// </summary>  
        [JsonProperty(NullValueHandling = NullValueHandling.Include)]
        public List<Parameter> TerminalParameter { get; set; }

        /// <summary>
        /// Essential informations for cash register identification.
        /// </summary>
        [GermanFiscalisationRequired]
        [FranceFiscalisationRequired]
        [JsonProperty(NullValueHandling = NullValueHandling.Include)]
        public CashRegister CashRegister { get; set; }

        #endregion

        #region Test Configuration

        /// <summary>
        /// Flags the configuration as TestClinet
        /// on FiscalSystem/Implementation Level.
        /// </summary>
        public bool TestClient { get; set; }

        #endregion

        /// <summary>
        /// The detailed configuration information.
        /// </summary>
        [Required]
        [JsonConverter(typeof(ClientConfigurationJsonConverter)), JsonProperty(NullValueHandling = NullValueHandling.Include)]
        public IFiscalImplementationConfiguration FiscalModulImplementationConfiguration { get; set; }

        /// <summary>
        /// Only Open and ClosePoint requests will be send when performing cashpoint opening and 
        /// closing. The point Report will be skipped, in case possible.
        /// </summary>
        public bool SimpleCashPointClosing { get; set; }

        [JsonProperty(NullValueHandling = NullValueHandling.Include)]
        public DigitalReceipt.DigitalReceipt DigitalReceipt { get; set; }

        [JsonProperty(NullValueHandling = NullValueHandling.Include)]
        public string GlobalShortId { get; set; }

        #region Methods

        /// <summary>
        /// Two clients with the same UniqueClientId are equal even when every other field differs.
        /// </summary>
        public bool Equals(FiscalClient other)
        {
            // In this Sub-System equality is only determined by the unique client id.
            if (UniqueClientId == other.UniqueClientId)
                return true;
            else
                return false;
        }

        /// <summary>
        /// Example: StoreNumber "12", TerminalNumber "3", StoreName "Main" and Germany give "12-3
        /// Main (Germany, {id})". The tripled braces produce literal braces around the Guid.
        /// </summary>
        public override string ToString()
        {
            return string.Format("{0}-{1} {2} ({3}, {{{4}}})", StoreNumber, TerminalNumber, StoreName, FiscalCountry.ToString(), UniqueClientId);
        }

        /// <summary>
        /// Encrypts all values, which are marked as [Encrypted].
        /// It's like an password in distributor parameter.
        /// </summary>
        public void Encrypt()
        {
            // Only the implementation configuration is encrypted here, using UniqueClientId, so
            // that id has to be set first. This is a no-op when the configuration is null.
            if (FiscalModulImplementationConfiguration != null)
                FiscalModulImplementationConfiguration.Encrypt(UniqueClientId);
        }

        /// <summary>
        /// Validation of object only.
        /// </summary>
        public override List<ValidationError> Validate(bool recursive = false)
        {
            // Always forces non-recursive validation, whatever argument the caller passes.
            return base.Validate(false);
        }

        #region Parameter handling
        /// <summary>
        /// Returns the value of the store parameter with the given name.
        /// </summary>
        public string GetStoreParameter(string parameterName, string defaultValue = null)
        {
            // A null list or an empty name falls back to defaultValue, or "" when defaultValue is
            // null, so this never returns null.
            if (StoreParameter == null)
                return defaultValue ?? string.Empty;

            if (string.IsNullOrEmpty(parameterName))
                return defaultValue ?? string.Empty;

            // The match ignores case through ToUpper, and the first match wins.
            string value = StoreParameter.FirstOrDefault(f => f.ParameterName.ToUpper() == parameterName.ToUpper())?.ParameterValue;
            if(value == null)
            {
                value = defaultValue ?? string.Empty;
            }

            return value;
        }

        /// <summary>
        /// Returns the value of the terminal parameter with the given name.
        /// </summary>
        public string GetTerminalParameter(string parameterName, string defaultValue = null)
        {
            // Same lookup and fallback rules as GetStoreParameter.
            if (TerminalParameter == null)
                return defaultValue ?? string.Empty;

            if (string.IsNullOrEmpty(parameterName))
                return defaultValue ?? string.Empty;

            string value = TerminalParameter.FirstOrDefault(f => f.ParameterName.ToUpper() == parameterName.ToUpper())?.ParameterValue;
            if (value == null)
            {
                value = defaultValue ?? string.Empty;
            }

            return value;
        }

        /// <summary>
        /// Returns the value of the parameter with the given name from distributor, company, store and terminal parameters.
        /// </summary>
        public string GetParameter(string parameterName, string defaultValue = null)
        {
            if (string.IsNullOrEmpty(parameterName))
                return defaultValue ?? string.Empty;

            Dictionary<string, string> result = new Dictionary<string, string>();
            // Each later level overrides the earlier ones: distributor, company, store, terminal.
            // Example: distributor "A", store "B" and no terminal entry give "B".
            result.AddOrUpdate(parameterName, DistributorParameter?.FirstOrDefault(f => f.ParameterName.ToUpper() == parameterName.ToUpper())?.ParameterValue ?? defaultValue);
            result.AddOrUpdate(parameterName, CompanyParameter?.FirstOrDefault(f => f.ParameterName.ToUpper() == parameterName.ToUpper())?.ParameterValue ?? result[parameterName]);
            result.AddOrUpdate(parameterName, StoreParameter?.FirstOrDefault(f => f.ParameterName.ToUpper() == parameterName.ToUpper())?.ParameterValue ?? result[parameterName]);
            result.AddOrUpdate(parameterName, TerminalParameter?.FirstOrDefault(f => f.ParameterName.ToUpper() == parameterName.ToUpper())?.ParameterValue ?? result[parameterName]);

            // Unlike the store and terminal getters, this returns null when no level has the name
            // and defaultValue is null.
            if (result.ContainsKey(parameterName))
                return result[parameterName];
            else
                return defaultValue ?? string.Empty;
        }
        #endregion

        protected override List<ValidationError> ValidateElement()
        {
            List<ValidationError> errors;

            // The country-specific checks run first. If no country properties are returned, only
            // the generic checks below apply.
            Implementation.IFiscalCountryProperties FiscalCountryProperties = TrustedFiscalModule.GetFiscalCountryProperties(FiscalCountry);
            errors = FiscalCountryProperties?.ValidateClient(this);
            if (errors == null)
                errors = new List<ValidationError>();

            // Adds the recursive sub-object checks, for example on CashRegister.
            errors.AddRange(base.ValidateElement());
            return errors;
        }

        private CompanyIdentification _GetFirstOrDefaultCompanyIdentification(CompanyIdentification.IdentificationType type)
        {
            // A null array means the identification is absent, not an error.
            if (CompanyIdentification == null)
                return null;

            foreach (CompanyIdentification i in CompanyIdentification)
                if (i != null && i.Type == type)
                    return i;

            return null;
        }

        #endregion Methods
    }
}
