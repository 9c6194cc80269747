/*
 * Holds a country implementation's capabilities and rules as read-only data, such as supported
 * document, payment, transaction and pay-out types, VAT definitions, and closing, reprint and
 * return behaviour. Json.NET fills these values through private setters, because [JsonProperty]
 * allows it to write them. Two helpers work on this data: one looks up the VAT identification
 * valid for given rates on a date, and one checks a client's store and terminal numbers for
 * forbidden characters. Both character rules are fixed patterns in code rather than data, so every
 * country shares them.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Text.RegularExpressions;
using Newtonsoft.Json;
using NorleZo.Common.Validation;
using NorleZo.Fiscalisation.Configuration;
using NorleZo.Fiscalisation.Model;
using NorleZo.Fiscalisation.Model.Document;

namespace NorleZo.Fiscalisation.Implementation
{
    /// <summary>
    /// Describes the capabilities and rules of a country implementation.
    /// </summary>
    public class FiscalCountryProperties : IFiscalCountryProperties
    {
        /// <summary>
        /// Nothing in this class assigns these properties outside deserialization, so a newly
        /// constructed instance leaves every list, dictionary and reference null.
        /// </summary>
        [JsonProperty]
        public FiscalCountry FiscalCountry { get; private set; }

        [JsonProperty]
        public bool FiscalLineInterface { get; private set; }

        [JsonProperty]
        public CertificationType CertificationType { get; private set; }

        [JsonProperty]
        public string SupportedLegislation { get; private set; }

        [JsonProperty]
        public List<PlatformType> SupportedPlatformTypes { get; private set; }

        [JsonProperty]
        public FiscalisationType FiscalisationType { get; private set; }

        [JsonProperty]
        public DocumentType StartDocumentType { get; private set; }

        [JsonProperty]
        public List<DocumentType> FiscalDocumentTypes { get; private set; }

        [JsonProperty]
        public List<DocumentType> SupportedDocumentTypes { get; private set; }

        [JsonProperty]
        public List<DocumentType> NotSupportedDocumentTypes { get; private set; }

        [JsonProperty]
        public List<PaymentType> SupportedPaymentTypes { get; private set; }

        [JsonProperty]
        public List<PaymentType> NotSupportedPaymentTypes { get; private set; }

        [JsonProperty]
        public List<PaymentType> OverpaymentNotAllowed { get; private set; }

        [JsonProperty]
        public List<BusinessTransactionType> SupportedBusinessTransactionTypes { get; private set; }

        [JsonProperty]
        public List<BusinessTransactionType> NotSupportedBusinessTransactionTypes { get; private set; }

        [JsonProperty]
        public List<PayOutType> SupportedPayOutTypes { get; private set; }

        [JsonProperty]
        public List<PayOutType> NotSupportedPayOutTypes { get; private set; }

        /// <summary>
        /// Maps each document type to the business transaction types with a yes or no flag. A pair
        /// missing from the map is a different case from a pair mapped to false.
        /// </summary>
        [JsonProperty]
        public Dictionary<DocumentType, Dictionary<BusinessTransactionType, bool>> DocumentTypeBusinessTransactionTypeSupport { get; private set; }

        /// <summary>
        /// Keyed by identification type, so each type has at most one caption and mandatory rule
        /// for the country.
        /// </summary>
        [JsonProperty]
        public Dictionary<CompanyIdentification.IdentificationType, CompanyIdentificationInformation> CompanyIdentification { get; private set; }

        [JsonProperty]
        public ReadOnlyCollection<Vat> SupportedVatDefinitions { get; private set; }

        [JsonProperty]
        public bool CustomerDisplayMandatory { get; private set; }

        [JsonProperty]
        public bool TerminalSlaveSupported { get; private set; }

        [JsonProperty]
        public bool AuditLogMandatory { get; private set; }

        [JsonProperty]
        public bool MustRecordDocumentReprint { get; private set; }

        [JsonProperty]
        public ReceiptDomain ReprintAllowedDomain { get; private set; }

        [JsonProperty]
        public int MaximumHourIntervalForClosing { get; private set; }

        [JsonProperty]
        public bool MustSendClosingPerDay { get; private set; }

        [JsonProperty]
        public ReturnAndSaleBehavior ReturnAndSaleBehavior { get; private set; }

        [JsonProperty]
        public ReceiptDomain ReturnDomainAllowed { get; private set; }

        [JsonProperty]
        public ReturnReferenceBehavior ReturnReferenceBehavior { get; private set; }

        [JsonProperty]
        public bool PrintFiscalDocumentNumber { get; private set; }

        [JsonProperty]
        public string GetCloudArchiveAccessLicense { get; private set; }

        [JsonProperty]
        public Version CountryModuleVersion { get; private set; }

        [JsonProperty]
        public Vat TaxFreeVat { get; private set; }

        /// <summary>
        /// Getter-only, so Json.NET writes this value when serializing but cannot set it when
        /// deserializing; the pattern always comes from the getter.
        /// </summary>
        [JsonProperty]
        public string StoreNumberValidCharsRegex
        {
            // A negated character class: a match means at least one character is not a letter,
            // digit or underscore. For example, "S-01" matches on "-" and is rejected, while
            // "S_01" has no match and passes.
            get { return "[^a-zA-Z0-9_]"; }
        }

        [JsonProperty]
        public string TerminalNumberValidCharsRegex
        {
            get { return "[^a-zA-Z0-9_]"; }
        }

        [JsonProperty]
        public List<string> FiscalRegions { get; private set; }

        [JsonProperty]
        public bool SurchargesPossible { get; private set; }

        [JsonProperty]
        public bool TrainingModeAllowed { get; private set; }

        [JsonProperty]
        public List<FiscalModuleEnvironment> SupportedEnvironments { get; private set; }

        [JsonProperty]
        public List<EntityParameterInfo> EntityParameters { get; private set; }

        [JsonProperty]
        public List<LegalForm> LegalForms { get; private set; }

        [JsonProperty]
        public bool FiscalModuleCalculatesTaxRates { get; private set; }

        [JsonProperty]
        public int AmountDecimalPlaces { get; private set; }

        /// <summary>
        /// The VAT definition with these rates that is valid on the request date.
        /// </summary>
        public int? GetVatIdentification(decimal vatPercent, DateTime requestDate, decimal? vatPercent2)
        {
            // Matches on both rates, and a null vatPercent2 only matches a definition whose
            // VatPercent2 is also null. Only the dates are compared: ValidFrom counts as included
            // and ValidTo as excluded. For a range from 2020-01-01 to 2021-01-01, a request on
            // 2020-12-31 matches, but one on 2021-01-01 does not. The first match in collection
            // order wins, and the result is null when there are no definitions or no match.
            return SupportedVatDefinitions?.FirstOrDefault(f => f.VatPercent == vatPercent && f.VatPercent2 == vatPercent2 && f.ValidFrom.Date <= requestDate.Date && f.ValidTo.Date > requestDate.Date)?.VatIdentification;
        }

        /// <summary>
        /// Checks store and terminal number against the invalid-character patterns.
        /// </summary>
        public List<ValidationError> ValidateClient(FiscalClient client, bool isNewClient = false)
        {
            // A null client fails fast here, before any number is read.
            if (client == null)
                throw new ArgumentNullException(nameof(client));

            var errorList = new List<ValidationError>();
            // A null number is treated as empty, and an empty string never matches the pattern, so
            // missing numbers produce no error here.
            if (Regex.IsMatch(client.StoreNumber ?? string.Empty, StoreNumberValidCharsRegex))
                errorList.Add(new ValidationError(ErrorLevel.Error, "Store number has invalid characters.", nameof(client.StoreNumber)));
            if (Regex.IsMatch(client.TerminalNumber ?? string.Empty, TerminalNumberValidCharsRegex))
                errorList.Add(new ValidationError(ErrorLevel.Error, "Terminal number has invalid characters.", nameof(client.TerminalNumber)));
            // Returns an empty list when both numbers pass; any errors are listed with the store
            // error before the terminal error.
            return errorList;
        }
    }
}
