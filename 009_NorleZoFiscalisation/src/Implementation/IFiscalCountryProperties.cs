/*
 * Describes, for one fiscal country, the rules a cash register client must follow. These cover the
 * allowed document, payment, business transaction and pay-out types, VAT definitions, reprint and
 * return domains, closing duties, number formats, and supported platforms and environments. Most
 * members are read-only properties, many tagged with HelpInformation text. Two methods do work:
 * ValidateClient checks a client against these rules, and GetVatIdentification maps VAT rates to
 * an identifier.
 */
using NorleZo.Common.Validation;
using NorleZo.Fiscalisation.Configuration;
using NorleZo.Fiscalisation.Entities;
using NorleZo.Fiscalisation.Model;
using NorleZo.Fiscalisation.Model.Document;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace NorleZo.Fiscalisation.Implementation
{
    public interface IFiscalCountryProperties
    {
        /// <summary>
        /// Uses the same FiscalCountry enum that IFiscalImplementationConfiguration exposes.
        /// </summary>
        FiscalCountry FiscalCountry { get; }

        [HelpInformation("Indicates if line-by-line printing is mandatory (true, else:false).")]
        bool FiscalLineInterface { get; }
        [HelpInformation("Returns if pos certification process is mandatory or not.")]
        CertificationType CertificationType { get; }
        [HelpInformation("Returns the supported legislation/regulation in this country (as string). For instance Denmark 1.5.2 or France NF525 2.3.")]
        string SupportedLegislation { get; }
        [HelpInformation("Returns the type of the fiscalisation for this country.")]
        FiscalisationType FiscalisationType { get; }
        [HelpInformation("Returns the start document type for initialization.")]
        DocumentType StartDocumentType { get; }
        /// <summary>
        /// Kept as a separate list from SupportedDocumentTypes; the interface does not say whether
        /// one contains the other.
        /// </summary>
        List<DocumentType> FiscalDocumentTypes { get; }
        /// <summary>
        /// Platforms from PlatformType that the country supports.
        /// </summary>
        List<PlatformType> SupportedPlatformTypes { get; }

        [HelpInformation("Returns all document types which are supported in this country.")]
        List<DocumentType> SupportedDocumentTypes { get; }
        /// <summary>
        /// Supported and not-supported lists are separate properties, here and for payment,
        /// business transaction and pay-out types; nothing in the interface keeps them disjoint or
        /// complete.
        /// </summary>
        List<DocumentType> NotSupportedDocumentTypes { get; }
        List<PaymentType> SupportedPaymentTypes { get; }
        List<PaymentType> NotSupportedPaymentTypes { get; }
        List<PaymentType> OverpaymentNotAllowed { get; }
        List<BusinessTransactionType> SupportedBusinessTransactionTypes { get; }
        List<BusinessTransactionType> NotSupportedBusinessTransactionTypes { get; }
        List<PayOutType> SupportedPayOutTypes { get; }
        List<PayOutType> NotSupportedPayOutTypes { get; }
        /// <summary>
        /// Nested lookup: a document type maps each business transaction type to a bool. A check
        /// needs both keys, for example [Receipt][Tip].
        /// </summary>
        Dictionary<DocumentType, Dictionary<BusinessTransactionType, bool>> DocumentTypeBusinessTransactionTypeSupport { get; }
        [HelpInformation("Specifies the unique identifier assigned to a company by a government or regulatory authority.")]
        Dictionary<CompanyIdentification.IdentificationType, CompanyIdentificationInformation> CompanyIdentification { get; }
        /// <summary>
        /// A read-only collection, unlike the List-typed properties, so callers cannot add or
        /// remove VAT definitions through it.
        /// </summary>
        ReadOnlyCollection<Vat> SupportedVatDefinitions { get; }

        [HelpInformation("Indicates whether the VAT rates are calculated by the respective fiscal module of the country.")]
        bool FiscalModuleCalculatesTaxRates { get; }


        /// <summary>
        /// Returns the validation errors found for a client as ValidationError entries; isNewClient
        /// defaults to false, letting callers flag a client that is being created.
        /// </summary>
        List<ValidationError> ValidateClient(FiscalClient client, bool isNewClient = false);
        [HelpInformation("Indicates whether customer display must be used mandatory (true, else: false).")]
        bool CustomerDisplayMandatory { get; }
        [HelpInformation("Indicates if this country supports slave terminals (additional terminals for input).")]
        bool TerminalSlaveSupported { get; }

        // Audit logging
        [HelpInformation("Indicates whether a technical journal is obligatory; Technical Journal records technical events of the cash register", "https://support.example/hc/en-gb/articles/5277827737233-Technical-Event-Protocol-Event-Log")]
        bool AuditLogMandatory { get; }
        [HelpInformation("Indicates whether it is obligatory to record reprints of documents (true, else: false)")]
        bool MustRecordDocumentReprint { get; }
        /// <summary>
        /// Both reprint and return domains use ReceiptDomain, whose values narrow from All (0) to
        /// Terminal (3).
        /// </summary>
        [HelpInformation("Specifies the domain within which a document may be reprinted: only at the same cash register, in the same shop/branch/organization but on a different cash register, or also in another shop/branch/organization.")]
        ReceiptDomain ReprintAllowedDomain { get; }
        [HelpInformation("Indicates if it is obligatory to do a daily closing of the cash register system.")]
        bool MustSendClosingPerDay { get; }
        [HelpInformation("Specifies the time period from the opening of the day within which a daily closing must be done.")]
        int MaximumHourIntervalForClosing { get; }
        [HelpInformation("Indicates whether it is allowed to mix sales transactions and redemptions (exchanges) on one receipt or whether they must be recorded separately (multipleReceiptAllowed).")]
        ReturnAndSaleBehavior ReturnAndSaleBehavior { get; }
        [HelpInformation("Specifies whether multiple sales transactions (multiple) or only a single sales transaction (single) may be referenced for a return of goods / services.")]
        ReturnReferenceBehavior ReturnReferenceBehavior { get; }
        [HelpInformation("Specifies within which domain a return of goods may be made; only at the same cash register as the sales transaction, at another cash register at the same location / branch / organization etc., or also at another location / branch / organization etc. of the same company.")]
        ReceiptDomain ReturnDomainAllowed { get; }
        bool PrintFiscalDocumentNumber { get; }
        /// <summary>
        /// A property despite its Get prefix; it returns a string and is read without arguments.
        /// </summary>
        string GetCloudArchiveAccessLicense { get; }

        [HelpInformation("Indicates the currently valid version of the Trusted Fiscal Country Module")]
        Version CountryModuleVersion { get; }
        Vat TaxFreeVat { get; }
        /// <summary>
        /// Holds a regular-expression pattern as text, not a compiled Regex, so each caller builds
        /// its own matcher; the terminal number pattern works the same way.
        /// </summary>
        string StoreNumberValidCharsRegex { get; }
        string TerminalNumberValidCharsRegex { get; }
        List<string> FiscalRegions { get; }

        [HelpInformation("Indicates whether surcharges are allowed in the respective country.")]
        bool SurchargesPossible { get; }
        [HelpInformation("Indicates whether a training / demo / training mode of the cash register is allowed in the respective country.")]
        bool TrainingModeAllowed { get; }
        [HelpInformation("Specifies how many decimal places can be included (maximum) in the JSON-document to the Fiscal Middleware when sending amounts / totals.")]
        int AmountDecimalPlaces { get; }

        /// <summary>
        /// Which of Local and Cloud the country supports; either or both may be listed.
        /// </summary>
        List<FiscalModuleEnvironment> SupportedEnvironments { get; }

        List<EntityParameterInfo> EntityParameters { get; }

        /// <summary>
        /// Company legal form defines your business structure, liability, and tax obligations. 
        /// Options include sole proprietorship, partnership, LLC, corporation, and more. 
        /// Consult a professional for guidance.
        /// </summary>
        [HelpInformation("Company legal form defines your business structure, liability, and tax obligations. Options include sole proprietorship, partnership, LLC, corporation, and more. Consult a professional for guidance.")]
        List<LegalForm> LegalForms { get; }
        /// <summary>
        /// Maps one or two VAT percentages at a given date to an int identifier, the same shape as
        /// VatPercent, VatPercent2 and VatIdentification on IVatPosition. vatPercent2 has no
        /// default, so callers pass null when there is no second rate. The nullable result leaves
        /// room for no identifier.
        /// </summary>
        int? GetVatIdentification(decimal vatPercent, DateTime requestDate, decimal? vatPercent2);
    }
}
