#nullable disable
using System;
using NorleZo.Fiscalisation.Configuration;
using NorleZo.Fiscalisation.Entities;
using NorleZo.Fiscalisation.Model;
using NorleZo.Fiscalisation.Model.Document;
using NorleZo.Common.Validation;
using NorleZo.Fiscalisation.Implementation.Germany;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace NorleZo.Fiscalisation.Implementation
{
    /// <summary>
    /// Defines all properties for a fiscal country module's implementation.
    /// </summary>
    public interface IFiscalCountryProperties
    {
        /// <summary>
        ///<inheritdoc cref="NorleZo.Fiscalisation.Configuration.FiscalCountry"/>
        /// </summary>
        FiscalCountry FiscalCountry { get; }

        /// <summary>
        /// Indicates if line-by-line printing is mandatory (true, else:false).
        /// </summary>
        [HelpInformation("Indicates if line-by-line printing is mandatory (true, else:false).")]
        bool FiscalLineInterface { get; }

        /// <summary>
        /// Returns if pos certification process is mandatory or not.
        /// </summary>
        [HelpInformation("Returns if pos certification process is mandatory or not.")]
        CertificationType CertificationType { get; }

        /// <summary>
        /// Returns the supported legislation/regulation in this country (as string).
        /// For instance Denmark 1.5.2 or France NF525 2.3.
        /// </summary>
        [HelpInformation("Returns the supported legislation/regulation in this country (as string). For instance Denmark 1.5.2 or France NF525 2.3.")]
        string SupportedLegislation { get; }

        /// <summary>
        /// Returns the type of the fiscalisation for this country.
        /// </summary>        
        [HelpInformation("Returns the type of the fiscalisation for this country.")]
        FiscalisationType FiscalisationType { get; }

        /// <summary>
        /// Returns the start document type for initialization.
        /// </summary>
        [HelpInformation("Returns the start document type for initialization.")]
        DocumentType StartDocumentType { get; }

        /// <summary>
        /// Returns a list of nested document types which are only valid for fiscal posting types.
        /// </summary>
        List<DocumentType> FiscalDocumentTypes { get; }

        /// <summary>
        /// Returns a list of nested platform types which are only valid for fiscal posting.
        /// </summary>
        List<PlatformType> SupportedPlatformTypes { get; }

        /// <summary>
        /// Returns all document types which are supported in this country.
        /// </summary>
        [HelpInformation("Returns all document types which are supported in this country.")]
        List<DocumentType> SupportedDocumentTypes { get; }

        /// <summary>
        /// Returns all document types which are not supported in this country.
        /// </summary>
        List<DocumentType> NotSupportedDocumentTypes { get; }

        /// <summary>
        /// Returns all payment types which are supported in this country.
        /// </summary>
        List<PaymentType> SupportedPaymentTypes { get; }

        /// <summary>
        /// Returns all payment types which are not supported in this country.
        /// </summary>
        List<PaymentType> NotSupportedPaymentTypes { get; }

        /// <summary>
        /// Returns all payment types which do not allow overpayment.
        /// </summary>
        List<PaymentType> OverpaymentNotAllowed { get; }

        /// <summary>
        /// Returns all business transaction types which are supported in this country.
        /// </summary>
        List<BusinessTransactionType> SupportedBusinessTransactionTypes { get; }

        /// <summary>
        /// Returns all business transaction types which are not supported in this country.
        /// </summary>
        List<BusinessTransactionType> NotSupportedBusinessTransactionTypes { get; }

        /// <summary>
        /// Returns all pay out types which are supported in this country.
        /// </summary>
        List<PayOutType> SupportedPayOutTypes { get; }

        /// <summary>
        /// Returns all pay out types which are not supported in this country.
        /// </summary>
        List<PayOutType> NotSupportedPayOutTypes { get; }

        /// <summary>
        /// Returns a dictionary with supported document types as keys and tupels with supported document types and value indicating if it is supported in combination with document type.
        /// </summary>
        Dictionary<DocumentType, Dictionary<BusinessTransactionType, bool>> DocumentTypeBusinessTransactionTypeSupport { get; }

        /// <summary>
        /// Specifies the unique identifier assigned to a company by a government or regulatory authority.
        /// </summary>
        [HelpInformation("Specifies the unique identifier assigned to a company by a government or regulatory authority.")]
        Dictionary<CompanyIdentification.IdentificationType, CompanyIdentificationInformation> CompanyIdentification { get; }

        /// <summary>
        /// Returns all vat percent rates which are currently possible in the respective country.
        /// </summary>
        ReadOnlyCollection<Vat> SupportedVatDefinitions { get; }

        /// <summary>
        /// Indicates whether the VAT rates are calculated by the respective fiscal module of the country.
        /// </summary>
        [HelpInformation("Indicates whether the VAT rates are calculated by the respective fiscal module of the country.")]
        bool FiscalModuleCalculatesTaxRates { get; }

        /// <summary>
        /// Indicates whether customer display must be used mandatory (true, else: false).
        /// </summary>
        [HelpInformation("Indicates whether customer display must be used mandatory (true, else: false).")]
        bool CustomerDisplayMandatory { get; }

        /// <summary>
        /// Indicates if this country supports slave terminals (additional terminals for input).
        /// </summary>
        [HelpInformation("Indicates if this country supports slave terminals (additional terminals for input).")]
        bool TerminalSlaveSupported { get; }

        /// <summary>
        /// Indicates whether a technical journal is obligatory; Technical Journal records technical events of the cash register
        /// </summary>        
        [HelpInformation("Indicates whether a technical journal is obligatory; Technical Journal records technical events of the cash register", "https://help.example/hc/en-gb/articles/5277827737233-Technical-Event-Protocol-Event-Log")]
        bool AuditLogMandatory { get; }

        /// <summary>
        /// Indicates whether it is obligatory to record reprints of documents (true, else: false)
        /// </summary>
        [HelpInformation("Indicates whether it is obligatory to record reprints of documents (true, else: false)")]
        bool MustRecordDocumentReprint { get; }

        /// <summary>
        /// Specifies the domain within which a document may be reprinted: only at the same cash register, in the same shop/branch/organization but on a different cash register, or also in another shop/branch/organization.
        /// </summary>
        [HelpInformation("Specifies the domain within which a document may be reprinted: only at the same cash register, in the same shop/branch/organization but on a different cash register, or also in another shop/branch/organization.")]
        ReceiptDomain ReprintAllowedDomain { get; }

        /// <summary>
        /// Indicates if it is obligatory to do a daily closing of the cash register system.
        /// </summary>
        [HelpInformation("Indicates if it is obligatory to do a daily closing of the cash register system.")]
        bool MustSendClosingPerDay { get; }

        /// <summary>
        /// Specifies the time period from the opening of the day within which a daily closing must be done.
        /// </summary>
        [HelpInformation("Specifies the time period from the opening of the day within which a daily closing must be done.")]
        int MaximumHourIntervalForClosing { get; }

        /// <summary>
        /// Indicates whether it is allowed to mix sales transactions and redemptions (exchanges) on one receipt or whether they must be recorded separately (multipleReceiptAllowed).
        /// </summary>
        [HelpInformation("Indicates whether it is allowed to mix sales transactions and redemptions (exchanges) on one receipt or whether they must be recorded separately (multipleReceiptAllowed).")]
        ReturnAndSaleBehavior ReturnAndSaleBehavior { get; }

        /// <summary>
        /// Specifies whether multiple sales transactions (multiple) or only a single sales transaction (single) may be referenced for a return of goods / services.
        /// </summary>
        [HelpInformation("Specifies whether multiple sales transactions (multiple) or only a single sales transaction (single) may be referenced for a return of goods / services.")]
        ReturnReferenceBehavior ReturnReferenceBehavior { get; }

        /// <summary>
        /// Specifies within which domain a return of goods may be made; only at the same cash register as the sales transaction, at another cash register at the same location / branch / organization etc., or also at another location / branch / organization etc. of the same company.
        /// </summary>
        [HelpInformation("Specifies within which domain a return of goods may be made; only at the same cash register as the sales transaction, at another cash register at the same location / branch / organization etc., or also at another location / branch / organization etc. of the same company.")]
        ReceiptDomain ReturnDomainAllowed { get; }

        /// <summary>
        /// Indicates that a POS should print the fiscal document number
        /// </summary>
        bool PrintFiscalDocumentNumber { get; }

        /// <summary>
        /// The token to authenticate reading archived files
        /// </summary>
        string GetCloudArchiveAccessLicense { get; }

        /// <summary>
        /// Indicates the currently valid version of the Trusted Fiscal Country Module
        /// </summary>
        [HelpInformation("Indicates the currently valid version of the Trusted Fiscal Country Module")]
        System.Version CountryModuleVersion { get; }

        /// <summary>
        /// This is an optional property, that can be implemented per fiscal country module to properly reflect tax free vat information.
        /// This is especially useful for countries that have a special federal state ruling that affects the locations VAT rate of 0%.
        /// </summary>
        Vat TaxFreeVat { get; }

        /// <summary>
        /// Gets the valid chars of the country's regex
        /// </summary>
        string StoreNumberValidCharsRegex { get; }

        /// <summary>
        /// Gets the valid chars of the country's regex
        /// </summary>
        string TerminalNumberValidCharsRegex { get; }

        /// <summary>
        /// Keep a list of string codes to represent regions if needed to validate addresses
        /// </summary>
        List<string> FiscalRegions { get; }

        /// <summary>
        /// Indicates whether time zone should be validated for respective country.
        /// </summary>
        [HelpInformation("Indicates whether time zone should be validated for respective country.")]
        string RequiredTimeZone { get; }

        /// <summary>
        /// Indicates whether surcharges are allowed in the respective country.
        /// </summary>
        [HelpInformation("Indicates whether surcharges are allowed in the respective country.")]
        bool SurchargesPossible { get; }

        /// <summary>
        /// Indicates whether a training / demo / training mode of the cash register is allowed in the respective country.
        /// </summary>
        [HelpInformation("Indicates whether a training / demo / training mode of the cash register is allowed in the respective country.")]
        bool TrainingModeAllowed { get; }

        /// <summary>
        /// Indicates whether additional taxes have to be sent according to the legislation in the respective country.
        /// </summary>
        [HelpInformation("Indicates whether additional taxes have to be sent according to the legislation in the respective country.")]
        bool AdditionalTaxesMayApply { get; }

        /// <summary>
        /// Specifies how many decimal places can be included (maximum) in the JSON-document to the Fiscal Middleware when sending amounts / totals.
        /// </summary>
        [HelpInformation("Specifies how many decimal places can be included (maximum) in the JSON-document to the Fiscal Middleware when sending amounts / totals.")]
        int AmountDecimalPlaces { get; }

        /// <summary>
        /// Specifies how the tax positions will be validated. If true, only net values will be summed per vatpercent and vat will be calculated only at document level.
        /// </summary>
        [HelpInformation("Specifies how the tax positions will be validated. If true, only net values will be summed per vatpercent and vat will be calculated only at document level.")]
        bool NetValuePositionCalculation { get; }

        /// <summary>
        /// Specifies how deleted positions are going to be handled. If true, the deleted positions have to be sent together with their counterparts
        /// </summary>
        [HelpInformation("Specifies how deleted positions are going to be handled. If true, the deleted positions have to be sent together with their counterparts")]
        bool MustSendCanceledPosition { get; }

        /// <summary>
        /// If true, cash registers must subsequently record handwritten documents (=paragons) which were created in offline mode.
        /// </summary>
        [HelpInformation("If true, cash registers must subsequently record handwritten documents (=paragons) which were created in offline mode.")]
        bool RequiresParagonRegistration { get; }

        /// <summary>
        /// Indicates if document book date must be ascending.
        /// </summary>
        [HelpInformation("Indicates if document book date must be ascending.")]
        DokumentBookDateMustBeAscendingType DokumentBookDateMustBeAscending { get; }

        /// <summary>
        /// Indicates if rounding summary should be printed in end of day document.
        /// </summary>
        [HelpInformation("Indicates if rounding summary should be printed in end of day document.")]
        bool RoundingSummaryInEndOfDay { get; }

        /// <summary>
        /// Indicates if additional header printing is supported/implemented.
        /// </summary>
        [HelpInformation("Indicates if additional header printing is supported/implemented.")]
        bool? PrinterSupportsAdditionalHeader { get; }

        /// <summary>
        /// Indicates if additional footer printing is supported/implemented.
        /// </summary>
        [HelpInformation("Indicates if additional footer printing is supported/implemented.")]
        bool? PrinterSupportsAdditionalFooter { get; }

        /// <summary>
        /// Indicates if additional printing of card data is supported/implemented.
        /// </summary>
        [HelpInformation("Indicates if additional printing of card data is supported/implemented.")]
        bool? PrinterSupportsPrintCardData { get; }

        /// <summary>
        /// Indicates if additional printing of coupon data is supported/implemented.
        /// </summary>
        [HelpInformation("Indicates if additional printing of coupon data is supported/implemented.")]
        bool? PrinterSupportsCouponData { get; }

        /// <summary>
        /// Indicates if additional printing of coupon data graphic is supported/implemented.
        /// </summary>
        [HelpInformation("Indicates if additional printing of coupon data graphic is supported/implemented.")]
        bool? PrinterSupportsCouponDataGraphic { get; }

        /// <summary>
        /// Indicates if printing of barcodes on receipt is supported/implemented.
        /// </summary>
        [HelpInformation("Indicates if printing of barcodes on receipt is supported/implemented.")]
        bool? PrinterSupportsBarcode { get; }

        /// <summary>
        /// Indicates if printing of positioned graphics is supported/implemented.
        /// </summary>
        [HelpInformation("Indicates if printing of positioned graphics is supported/implemented.")]
        bool? PrinterSupportsPositionGraphics { get; }

        /// <summary>
        /// All application environments which are able to support this fiscalisation country module.
        /// </summary>
        List<FiscalModuleEnvironment> SupportedEnvironments { get; }

        /// <summary>
        /// Meta information about parameter values which are defined/configured as entity parameter values
        /// </summary>
        List<EntityParameterInfo> EntityParameters { get; }

        /// <summary>
        /// Company legal form defines your business structure, liability, and tax obligations.
        /// Options include sole proprietorship, partnership, LLC, corporation, and more. Consult a professional for guidance.
        /// </summary>
        [HelpInformation("Company legal form defines your business structure, liability, and tax obligations. Options include sole proprietorship, partnership, LLC, corporation, and more. Consult a professional for guidance.")]
        List<Configuration.LegalForm> LegalForms { get; }

        /// <summary>
        /// All sales posting types classifications allowed in the country
        /// </summary>
        List<ItemTypeClassification> SupportedItemTypeClassification { get; }

        /// <summary>
        /// Indicates whether the classification for the sales / product posting types is mandatory
        /// </summary>
        bool ItemTypeClassificationRequired { get; }

        /// <summary>
        /// Returns the list of supported hardware devices and their firmware versions for this country.
        /// </summary>
        [HelpInformation("Returns the list of supported hardware devices and their firmware versions for this country.")]
        List<Entities.HardwareVersionInfo> SupportedHardwareVersions { get; }

        /// <summary>
        /// Supported physical devices
        /// </summary>        
        List<SupportedHardware> SupportedHardware { get; }

        /// <summary>
        /// Indicates whether HW needs time synchronization
        /// </summary>
        bool TimeSynchronizationNecessary { get; }

        /// <summary>
        /// If TimeSynchronizationNecessary == true then this this the allowed time difference between server and POS time [seconds]
        /// </summary>
        int TimeSynchronizationDifference { get; }

        /// <summary>
        /// If living in dynamic mode to send business sector as well.
        /// </summary>
        List<BusinessSector> SupportedBusinessSectors { get; }

        /// <summary>
        /// ByDefault - Business transaction fiscal.
        /// </summary>
        List<BusinessSectorData> FiscalBusinessSectors { get; }

        /// <summary>
        /// ByDefault - Business transaction not-fiscal
        /// </summary>
        List<BusinessSectorData> NotFiscalisedBusinessSectors { get; }

        /// <summary>
        /// Validates the client configuration by checking company identification, company address, receipt initialization, fiscal signature device, and terminal credentials.
        /// </summary>
        /// <param name="client"></param>
        /// <param name="isNewClient"></param>
        /// <returns></returns>
        List<ValidationError> ValidateClient(FiscalClient client, bool isNewClient = false);

        /// <summary>
        /// For fiscal country implementations using the VatAssignmentPerPercent approach (MustSendCanceledPosition = false),
        /// optionally declare exactly one position-level VatId and provide a deterministic mapping here.
        /// 
        /// Deterministic, time-versioned, explicit mapping mandatory:
        /// the returned VatId MUST be defined in the country module setup for the respective time (define mapping in microservice).
        /// If no valid mapping exists, implementations MUST return null to fail fast and prevent ambiguous fallbacks.
        /// <para>Example usage: If given:</para>
        /// <para>`requestDate = new DateTime(2021, 09, 09);`</para>
        /// <para>`vatPercent = 19;`</para>
        /// <para>Then you may use the if-case to return a matching VatId for the given date starting from a mapping of your choice (`mapping`):</para>
        /// <example>
        /// <para><code>
        /// if (requestDate &gt;= new DateTime(2021, 06, 01))
        ///{
        ///    mapping.TryGetValue(vatPercent, out var vatNewId);
        ///    return vatNewId;
        ///}
        /// </code></para></example>
        /// </summary>
        int? GetVatIdentification(decimal vatPercent, DateTime requestDate, decimal? vatPercent2);
    }
}
#nullable restore
