/*
 * Describes the fiscal rules of one country for a client to query: supported and unsupported
 * document, payment, business transaction and pay-out types, VAT definitions, closing, reprint and
 * return policies, number formats, decimal places and allowed environments. Every property is
 * get-only, and ValidateClient is the single method, returning a list of ValidationError for a
 * FiscalClient. HelpInformation attributes attach explanatory text to many members.
 */
using NorleZo.Fiscalisation.Configuration;
using NorleZo.Fiscalisation.Entities;
using NorleZo.Fiscalisation.Model;
using NorleZo.Fiscalisation.Model.Document;
using NorleZo.Common.Validation;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

namespace NorleZo.Fiscalisation.Implementation
{
    public interface IFiscalCountryProperties
    {
        /// <summary>
        /// Same FiscalCountry type that IFiscalImplementationConfiguration exposes.
        /// </summary>
        FiscalCountry FiscalCountry { get; }

        [HelpInformation("Indicates if line-by-line printing is mandatory (true, else:false).")]
        bool FiscalLineInterface { get; }

        [HelpInformation("Returns the start document type for initialization.")]
        DocumentType StartDocumentType { get; }
        List<DocumentType> FiscalDocumentTypes { get; }

        [HelpInformation("Returns all document types which are supported in this country.")]
        List<DocumentType> SupportedDocumentTypes { get; }

        /// <summary>
        /// Supported and NotSupported lists come in pairs for document, payment, business
        /// transaction and pay-out types; nothing in this interface makes a pair disjoint or
        /// complete.
        /// </summary>
        List<DocumentType> NotSupportedDocumentTypes { get; }
        List<PaymentType> SupportedPaymentTypes { get; }
        List<PaymentType> NotSupportedPaymentTypes { get; }
        List<BusinessTransactionType> SupportedBusinessTransactionTypes { get; }
        List<BusinessTransactionType> NotSupportedBusinessTransactionTypes { get; }
        List<PayOutType> SupportedPayOutTypes { get; }
        List<PayOutType> NotSupportedPayOutTypes { get; }
        /// <summary>
        /// Two-level lookup from document type, then business transaction type, to a flag; indexing
        /// a Dictionary with an absent key throws KeyNotFoundException, so TryGetValue suits pairs
        /// an implementation may leave out.
        /// </summary>
        Dictionary<DocumentType, Dictionary<BusinessTransactionType, bool>> DocumentTypeBusinessTransactionTypeSupport { get; }
        /// <summary>
        /// ReadOnlyCollection blocks adding or removing VAT definitions through this property.
        /// </summary>
        ReadOnlyCollection<Vat> SupportedVatDefinitions { get; }

        [HelpInformation("Indicates whether the VAT rates are calculated by the respective fiscal module of the country.")]
        bool FiscalModuleCalculatesTaxRates { get; }

        [HelpInformation("Indicates whether customer display must be used mandatory (true, else: false)")]
        bool CustomerDisplayMandatory { get; }

        [HelpInformation("Indicates whether a technical journal is obligatory; Technical Journal records technical events of the cash register", "https://support.example/hc/en-gb/articles/5277827737233-Technical-Event-Protocol-Event-Log")]
        bool AuditLogMandatory { get; }

        [HelpInformation("Indicates whether it is obligatory to record reprints of documents (true, else: false)")]
        bool MustRecordDocumentReprint { get; }

        /// <summary>
        /// ReceiptDomain runs from All, the widest, through Organization and Store to Terminal, the
        /// narrowest; the same scale applies to ReturnDomainAllowed.
        /// </summary>
        [HelpInformation("Specifies the domain within which a document may be reprinted: only at the same cash register, in the same shop/branch/organization but on a different cash register, or also in another shop/branch/organization.")]
        ReceiptDomain ReprintAllowedDomain { get; }

        [HelpInformation("Indicates if it is obligatory to do a daily closing of the cash register system.")]
        bool MustSendClosingPerDay { get; }

        /// <summary>
        /// Integer hours; with a value of 24, a closing is due within 24 hours of the day's
        /// opening.
        /// </summary>
        [HelpInformation("Specifies the time period from the opening of the day within which a daily closing must be done.")]
        int MaximumHourIntervalForClosing { get; }

        /// <summary>
        /// One of OneReceiptAllowed, OneReceiptAllowedPerVatRate, MultiReceipt or NoReturnAllowed.
        /// </summary>
        [HelpInformation("Indicates whether it is allowed to mix sales transactions and redemptions (exchanges) on one receipt or whether they must be recorded separately (multipleReceiptAllowed).")]
        ReturnAndSaleBehavior ReturnAndSaleBehavior { get; }

        [HelpInformation("Specifies whether multiple sales transactions (multiple) or only a single sales transaction (single) may be referenced for a return of goods / services.")]
        ReturnReferenceBehavior ReturnReferenceBehavior { get; }

        [HelpInformation("Specifies within which domain a return of goods may be made; only at the same cash register as the sales transaction, at another cash register at the same location / branch / organization etc., or also at another location / branch / organization etc. of the same company.")]
        ReceiptDomain ReturnDomainAllowed { get; }

        bool PrintFiscalDocumentNumber { get; }

        // ReSharper disable InconsistentNaming
        string GetCloudArchiveAccessLicense { get; }
        // ReSharper restore InconsistentNaming

        [HelpInformation("Indicates the currently valid version of the Trusted Fiscal Country Module")]
        Version CountryModuleVersion { get; }
        Vat TaxFreeVat { get; }
        /// <summary>
        /// Regular expressions are kept as plain strings, so each user builds a Regex to check
        /// store and terminal numbers.
        /// </summary>
        string StoreNumberValidCharsRegex { get; }
        string TerminalNumberValidCharsRegex { get; }
        List<string> FiscalRegions { get; }

        [HelpInformation("Indicates whether surcharges are allowed in the respective country.")]
        bool SurchargesPossible { get; }

        [HelpInformation("Indicates whether a training / demo / training mode of the cash register is allowed in the respective country.")]
        bool TrainingModeAllowed { get; }

        /// <summary>
        /// With a value of 2, a total of 12.345 has one decimal place too many.
        /// </summary>
        [HelpInformation("Specifies how many decimal places can be included (maximum) in the JSON-document to the Fiscal Middleware when sending amounts / totals.")]
        int AmountDecimalPlaces { get; }

        /// <summary>
        /// A subset of Local and Cloud, the only FiscalModuleEnvironment values.
        /// </summary>
        List<FiscalModuleEnvironment> SupportedEnvironments { get; }
        List<EntityParameterInfo> EntityParameters { get; }

        /// <summary>
        /// Returns the ValidationError items found for the client as a list instead of a single
        /// result.
        /// </summary>
        List<ValidationError> ValidateClient(FiscalClient client);
    }
}
