/*
 * Holds the configuration of one fiscal client, identified by UniqueClientId: its company, store
 * and terminal data, its country-specific implementation settings and its lifecycle dates. It also
 * provides helpers to read, encrypt and validate that configuration. Parameters live in four
 * optional lists (distributor, company, store, terminal). GetParameter searches all four so that
 * more specific levels override less specific ones, while GetStoreParameter and
 * GetTerminalParameter read one level only. Parameter values are encrypted and decrypted with a
 * secret derived from UniqueClientId, so that id must be set before those calls and kept unchanged
 * afterwards. Validate combines the base class checks with checks chosen by FiscalCountry.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using Newtonsoft.Json;
using NorleZo.Common;
using NorleZo.Common.Security;
using NorleZo.Common.Validation;
using NorleZo.Fiscalisation.Configuration.DigitalReceipt;
using NorleZo.Fiscalisation.Implementation;
using NorleZo.Fiscalisation.Implementation.France;
using NorleZo.Fiscalisation.Implementation.Germany;
using NorleZo.Fiscalisation.Implementation.Portugal;
using NorleZo.Fiscalisation.Model;

namespace NorleZo.Fiscalisation.Configuration
{
    public class FiscalClient : ConfigurationValidationBase, IEquatable<FiscalClient>
    {
        [Required]
        public Guid UniqueClientId { get; set; }

        public Guid LicenseConsumerId { get; set; }

        public string UsedVersion { get; set; }

        public PlatformType? PlatformType { get; set; }

        public Guid DistributerId { get; set; }

        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public BusinessSector? BusinessSector { get; set; }
        
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public List<ConfigurationParameter> DistributorParameter { get; set; }

        public string LicenseKey { get; set; }
        
        [Required]
        public FiscalCountry FiscalCountry { get; set; }

        [PortugalFiscalisationRequired]
        public string FiscalRegion { get; set; }

        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public string CompanyNumber { get; set; }

        [Required]
        public string CompanyName { get; set; }

        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        [GermanFiscalisationRequired]
        [FranceFiscalisationRequired]
        [PortugalFiscalisationRequired]
        public Address CompanyAddress { get; set; }

        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public CompanyIdentification[] CompanyIdentification { get; set; }

        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        [FranceFiscalisationRequired]
        public string LegalForm { get; set; }
        
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        [FranceFiscalisationRequired]
        public decimal? Capital { get; set; }

        /// <summary>
        /// Read-only views over CompanyIdentification, also used by the two properties below. Each
        /// returns the Identification of the first non-null entry of the matching type, or null
        /// when the array is null or holds no such entry.
        /// </summary>
        public string CompanyVatNumber => _GetFirstOrDefaultCompanyIdentification(Configuration.CompanyIdentification.IdentificationType
            .VatNumber)?.Identification;

        [PortugalFiscalisationRequired]
        public string CompanyTaxNumber => _GetFirstOrDefaultCompanyIdentification(Configuration.CompanyIdentification.IdentificationType
            .TaxNumber)?.Identification;

        [PortugalFiscalisationRequired]
        public string CompanyBusinessIdenticationNumber => _GetFirstOrDefaultCompanyIdentification(Configuration.CompanyIdentification.IdentificationType
            .BusinessIdenticationNumber)?.Identification;

        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public List<ConfigurationParameter> CompanyParameter { get; set; }

        [PortugalFiscalisationRequired]
        public int FiscalYearStartMonth { get; set; }

        [Required]
        public string StoreNumber { get; set; }

        [GermanFiscalisationRequired]
        public string StoreName { get; set; }

        [GermanFiscalisationRequired]
        public Address StoreAddress { get; set; }

        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public List<ConfigurationParameter> StoreParameter { get; set; }

        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public DateTime? StoreOpeningDate { get; set; }
        
        [Required]
        public string TerminalNumber { get; set; }

        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public List<ConfigurationParameter> TerminalParameter { get; set; }

        [FranceFiscalisationRequired]
        [PortugalFiscalisationRequired]
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        [GermanFiscalisationRequired]
        public CashRegister CashRegister { get; set; }

        public bool TestClient { get; set; }

        [Required]
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        [JsonConverter(typeof(ClientConfigurationJsonConverter))]
        public IFiscalImplementationConfiguration FiscalModulImplementationConfiguration { get; set; }

        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public string SecuredFieldSignatureCertificatePem { get; set; }

        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public List<string> SecuredFieldSignatureIntermediateCertificatesPem { get; set; }

        public bool SimpleCashPointClosing { get; set; }

        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public Configuration.DigitalReceipt.DigitalReceipt DigitalReceipt { get; set; }

        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public string GlobalShortId { get; set; }

        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public string IotAccessKey { get; set; }

        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public string SecuredFieldsSignature { get; set; }

        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public bool MovedToCloud { get; set; }

        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public DateTimeOffset? InitializationDate { get; set; }

        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public DateTimeOffset? ServerInitializationDate { get; set; }

        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public DateTimeOffset? DecommissionedDate { get; set; }

        /// <summary>
        /// Derived from the two dates and never serialised. Both null gives NotInitialized, and
        /// only InitializationDate set gives Initialized. Any non-null DecommissionedDate gives
        /// Decommissioned, whether or not InitializationDate is set.
        /// </summary>
        [JsonIgnore]
        public FiscalClientState FiscalClientState
        {
            get
            {
                return (InitializationDate == null && DecommissionedDate == null) ? FiscalClientState.NotInitialized :
                       (InitializationDate != null && DecommissionedDate == null) ? FiscalClientState.Initialized :
                       (InitializationDate == null && DecommissionedDate != null) ? FiscalClientState.Decommissioned :
                       FiscalClientState.Decommissioned;
            }
        }

        public Boolean IsLegalPerson { get; set; }

        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public string WebAddress { get; set; }

        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public int? PersonLegalForm { get; set; }

        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public DateTimeOffset? Birthdate { get; set; }

        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public string Firstname { get; set; }

        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public string Lastname { get; set; }

        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public string NamePrefix { get; set; }

        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public string NameSuffix { get; set; }

        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public Salutation? Salutation { get; set; }
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public string Title { get; set; }


        /// <summary>
        /// The same secret is used for encrypting and decrypting parameters, so a value encrypted
        /// before UniqueClientId changes is afterwards decrypted with a different secret.
        /// </summary>
        private string ParameterSecret => $"PW$-{UniqueClientId}";


        /// <summary>
        /// Encrypts, in place, each parameter value in the four lists whose ParameterEncrypted flag
        /// is set and whose value is non-empty; other values are left as they are. Nothing checks
        /// whether a value is already encrypted, so every call encrypts the flagged values again.
        /// </summary>
        public void EncryptParametersForClientTransmission()
        {
            // Mutates the entries of the list it is given and returns that same list instance.
            Func<List<ConfigurationParameter>, List<ConfigurationParameter>> processList = (cp) =>
            {
                cp.ForEach(p =>
                {
                    if (p.ParameterEncrypted && !String.IsNullOrEmpty(p.ParameterValue))
                    {
                        p.ParameterValue = PasswordEncryption.EncryptString(p.ParameterValue, ParameterSecret);
                    }
                });
                return cp;
            };

            // Null lists stay null; non-null lists are reassigned to themselves after their
            // entries have been changed.
            DistributorParameter = DistributorParameter != null ? processList(DistributorParameter) : null;
            CompanyParameter = CompanyParameter != null ? processList(CompanyParameter) : null;
            StoreParameter = StoreParameter != null ? processList(StoreParameter) : null;
            TerminalParameter = TerminalParameter != null ? processList(TerminalParameter) : null;
        }

        /// <summary>
        /// Two clients are equal exactly when their UniqueClientId values match; every other field
        /// is ignored, and null is never equal.
        /// </summary>
        public bool Equals(FiscalClient other)
        {
            if (other is null)
                return false;
            if (UniqueClientId == other.UniqueClientId)
                return true;
            return false;
        }

        public override string ToString()
        {
            // Example: StoreNumber "12", TerminalNumber "3", StoreName "Main" and Germany give
            // "12-3 Main (Germany, {guid})". The tripled braces place literal braces around the
            // Guid.
            return $"{StoreNumber}-{TerminalNumber} {StoreName} ({this.FiscalCountry.ToString()}, {{{this.UniqueClientId.ToString()}}})";
        }

        /// <summary>
        /// Encrypts the implementation configuration using UniqueClientId as its key. Does nothing
        /// when that configuration is null and leaves the parameter lists untouched.
        /// </summary>
        public void Encrypt()
        {
            if (FiscalModulImplementationConfiguration != null)
            {
                FiscalModulImplementationConfiguration.Encrypt(UniqueClientId);
            }
        }

        /// <summary>
        /// Copies only InitializationDate from the earlier version of this client, so that date
        /// survives while every other field keeps this instance's value. Throws
        /// ArgumentNullException when the old client is null.
        /// </summary>
        public void PreserveValues(FiscalClient oldFiscalClient)
        {
            if (oldFiscalClient == null)
            {
                throw new ArgumentNullException(nameof(oldFiscalClient));
            }

            InitializationDate = oldFiscalClient.InitializationDate;
        }

        /// <summary>
        /// Collects all errors rather than stopping at the first. Base errors are tagged with
        /// source "fiscalClient", then the checks for FiscalCountry run with isNewClient and their
        /// errors are tagged with the country name.
        /// </summary>
        public List<ValidationError> Validate(bool recursive = false, bool isNewClient = false)
        {
            List<ValidationError> validationResult = base.Validate().ForAll(error => error.ErrorSource = "fiscalClient").ToList();

            // When no properties exist for FiscalCountry this is null; the null-conditional call
            // below then adds an empty list instead of throwing, leaving only the base errors.
            var fiscalCountryProperties = FiscalCountryPropertiesBase<RequiredAttribute>.GetFiscalCountryProperties(FiscalCountry);

            (validationResult)
                .AddRange(fiscalCountryProperties
                              ?.ValidateClient(this, isNewClient).ForAll(error => error.ErrorSource = fiscalCountryProperties.FiscalCountry.ToString()) ??
                          new List<ValidationError>());

            return validationResult;
        }

        /// <summary>
        /// Matches the name case-insensitively by upper-casing both sides and takes the first
        /// match. A null list, an empty name or no match all yield defaultValue, or an empty string
        /// when that is null. Example: with an entry "Printer" = "P1", GetStoreParameter("PRINTER")
        /// returns "P1".
        /// </summary>
        public string GetStoreParameter(string parameterName, string defaultValue = null)
        {
            // try to get store parameter or return default value (if set) or empty string
            if (StoreParameter == null)
            {
                return defaultValue ?? string.Empty;
            }

            if (String.IsNullOrEmpty(parameterName))
            {
                return defaultValue ?? string.Empty;
            }

            var parameterValue = StoreParameter.FirstOrDefault(f => f.ParameterName.ToUpper() == parameterName.ToUpper())?.ParameterValue;

            if (parameterValue == null)
            {
                parameterValue = defaultValue ?? string.Empty;
            }

            // Any non-empty result, including one taken from defaultValue, is decrypted when
            // PasswordEncryption recognises it as an encrypted string; other values pass through
            // unchanged.
            if (!String.IsNullOrEmpty(parameterValue))
            {
                if(PasswordEncryption.IsEncryptedPasswordString(parameterValue))
                {
                    parameterValue = PasswordEncryption.DecryptPasswordString(parameterValue, ParameterSecret);
                }
            }
            
            return parameterValue;
        }

        /// <summary>
        /// Same lookup, fallback and decryption as GetStoreParameter, applied to TerminalParameter
        /// only.
        /// </summary>
        public string GetTerminalParameter(string parameterName, string defaultValue = null)
        {
            // try to get teminal parameter or return default value (if set) or empty string
            if (TerminalParameter == null)
            {
                return defaultValue ?? string.Empty;
            }

            if (String.IsNullOrEmpty(parameterName))
            {
                return defaultValue ?? string.Empty;
            }

            var parameterValue = TerminalParameter.FirstOrDefault(f => f.ParameterName.ToUpper() == parameterName.ToUpper())?.ParameterValue;

            if (parameterValue == null)
            {
                parameterValue = defaultValue ?? string.Empty;
            }

            if (!String.IsNullOrEmpty(parameterValue))
            {
                if (PasswordEncryption.IsEncryptedPasswordString(parameterValue))
                {
                    parameterValue = PasswordEncryption.DecryptPasswordString(parameterValue, ParameterSecret);
                }
            }
            
            return parameterValue;
        }

        /// <summary>
        /// Resolves a parameter across all four levels, with the most specific winning: terminal
        /// over store over company over distributor over defaultValue. Example: distributor "Mode"
        /// = "A", store "mode" = "B", and no company or terminal entry. The entry holds "A", keeps
        /// "A", becomes "B" and keeps "B", so "B" is returned, decrypted if it is an encrypted
        /// string.
        /// </summary>
        public string GetParameter(string parameterName, string defaultValue = null)
        {
            // try get parameter or return default value if (set)
            if (String.IsNullOrEmpty(parameterName))
            {
                return defaultValue ?? string.Empty;
            }
            
            // Holds one entry under the caller's parameterName; each step below overwrites it with
            // that level's value or keeps the previous one.
            var foundParameters = new Dictionary<string, string>();

            // Seeds the entry with the distributor value or defaultValue; the indexer reads on the
            // next three lines rely on this entry being present.
            foundParameters.AddOrUpdate(parameterName, DistributorParameter?.FirstOrDefault(f => f.ParameterName.ToUpper() == parameterName.ToUpper())?.ParameterValue ?? defaultValue);
            foundParameters.AddOrUpdate(parameterName, CompanyParameter?.FirstOrDefault(f => f.ParameterName.ToUpper() == parameterName.ToUpper())?.ParameterValue ?? foundParameters[parameterName]);
            foundParameters.AddOrUpdate(parameterName, StoreParameter?.FirstOrDefault(f => f.ParameterName.ToUpper() == parameterName.ToUpper())?.ParameterValue ?? foundParameters[parameterName]);
            foundParameters.AddOrUpdate(parameterName, TerminalParameter?.FirstOrDefault(f => f.ParameterName.ToUpper() == parameterName.ToUpper())?.ParameterValue ?? foundParameters[parameterName]);

            if (foundParameters.ContainsKey(parameterName))
            {
                var ret = foundParameters[parameterName];

                if (!String.IsNullOrEmpty(ret))
                {
                    if (PasswordEncryption.IsEncryptedPasswordString(ret))
                    {
                        ret = PasswordEncryption.DecryptPasswordString(ret, ParameterSecret);
                    }
                }

                // Unlike the single-level getters, this can return null. When no level matches and
                // defaultValue is null, the stored null passes straight through.
                return ret;
            }
            else
            {
                return defaultValue ?? string.Empty;
            }
        }

        /// <summary>
        /// Adds no checks of its own and returns exactly the base element errors.
        /// </summary>
        protected override List<ValidationError> ValidateElement()
        {
            var ret = new List<ValidationError>();
            // Basic element validation
            ret.AddRange(base.ValidateElement());

            return ret;
        }

        /// <summary>
        /// Linear search that skips null entries and returns the first entry of the given type.
        /// Returns null when the array is null or has no match.
        /// </summary>
        private CompanyIdentification _GetFirstOrDefaultCompanyIdentification(CompanyIdentification.IdentificationType type)
        {
            if (this.CompanyIdentification == null)
                return null;

            foreach (var companyIdentification in this.CompanyIdentification)
            {
                if (companyIdentification != null && companyIdentification.Type == type)
                {
                    return companyIdentification;
                }
            }

            return null;
        }
    }
}
