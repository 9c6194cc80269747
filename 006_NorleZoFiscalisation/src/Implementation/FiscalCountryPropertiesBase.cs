/*
 * Abstract base describing what a fiscal country supports and requires, through properties that
 * derived classes must supply (abstract) or may override (virtual defaults). ValidateClient runs a
 * fixed sequence of checks: attribute-driven checks for TRequiredAttribute, the subclass hook
 * ValidateClientImplementation, regex checks on store and terminal numbers, and a business sector
 * check. All errors go into one list. The static helpers find every concrete
 * IFiscalCountryProperties class in the interface's assembly by reflection, create an instance of
 * each, and pick one by country. CompanyIdentificationSet and CheckAddress are protected helpers
 * for subclasses to use from their validation hook.
 */
using System.ComponentModel.DataAnnotations;
using System.Collections.ObjectModel;
using NorleZo.Common.Validation;
using NorleZo.Fiscalisation.Configuration;
using NorleZo.Fiscalisation.Entities;
using NorleZo.Fiscalisation.Model;
using NorleZo.Fiscalisation.Model.Document;

namespace NorleZo.Fiscalisation.Implementation;

/// <summary>
/// Base class for country-specific fiscal properties.
/// Contains default implementations for properties that are not supported.
/// </summary>
public abstract class FiscalCountryPropertiesBase<TRequiredAttribute> : IFiscalCountryProperties
    where TRequiredAttribute : RequiredAttribute
{
    /// <summary>
    /// Note: Check all overrides of this property whenever the structure of this base class has been updated to keep functionality!
    /// </summary>
    public abstract FiscalCountry FiscalCountry { get;}

    /// <summary>
    /// Empty by default; countries that name a legislation override this.
    /// </summary>
    public virtual string SupportedLegislation => string.Empty;

    public abstract bool FiscalLineInterface { get; }

    public abstract CertificationType CertificationType { get; }

    public abstract FiscalisationType FiscalisationType { get; }

    public abstract List<PlatformType> SupportedPlatformTypes { get; }

    /// <summary>
    /// Countries that start with a different document type override this.
    /// </summary>
    public virtual DocumentType StartDocumentType => DocumentType.NullReceipt;

    public abstract List<DocumentType> FiscalDocumentTypes { get; }

    public abstract List<DocumentType> SupportedDocumentTypes { get; }

    public abstract List<DocumentType> NotSupportedDocumentTypes { get; }

    public abstract List<PaymentType> SupportedPaymentTypes { get; }

    public abstract List<PaymentType> NotSupportedPaymentTypes { get; }

    public abstract List<PaymentType> OverpaymentNotAllowed { get; }

    public abstract List<BusinessTransactionType> SupportedBusinessTransactionTypes { get; }

    public abstract List<BusinessTransactionType> NotSupportedBusinessTransactionTypes { get; }

    /// <summary>
    /// Expression-bodied, so every read builds a new list; a caller that changes the returned list
    /// affects neither later reads nor other callers.
    /// </summary>
    public virtual List<PayOutType> SupportedPayOutTypes => new List<PayOutType> { PayOutType.CleaningMaterial,
                                                                                   PayOutType.OfficeSupplies,
                                                                                   PayOutType.PostalFee,
                                                                                   PayOutType.Salary,
                                                                                   PayOutType.Wages,
                                                                                   PayOutType.BuyGoods,
                                                                                   PayOutType.OtherCosts
                                                                                 };

    public virtual List<PayOutType> NotSupportedPayOutTypes => new List<PayOutType>();

    public abstract ReadOnlyCollection<Vat> SupportedVatDefinitions { get; }

    public virtual bool FiscalModuleCalculatesTaxRates => false;

    /// <summary>
    /// Anchored with ^ and $, so the whole value must be ASCII letters, digits or underscores, and
    /// "+" rejects an empty string. For example, "ST_01" matches and "ST-01" does not.
    /// ValidateClient builds its regex from this property, so an override changes the check.
    /// </summary>
    public virtual string StoreNumberValidCharsRegex => "^[a-zA-Z0-9_]+$";

    public virtual string TerminalNumberValidCharsRegex => "^[a-zA-Z0-9_]+$";

    public virtual List<string> FiscalRegions => new List<string>();

    public abstract bool CustomerDisplayMandatory { get; }

    /// <summary>
    /// Number of decimal places for amounts unless a country overrides it.
    /// </summary>
    public virtual int AmountDecimalPlaces => 2;

    public virtual bool NetValuePositionCalculation => false;

    public abstract bool TerminalSlaveSupported { get; }

    public abstract bool AuditLogMandatory { get; }

    public virtual bool MustSendCanceledPosition => false;

    public abstract bool MustRecordDocumentReprint { get; }

    public abstract ReceiptDomain ReprintAllowedDomain { get; }

    public abstract bool MustSendClosingPerDay { get; }

    public virtual bool RequiresParagonRegistration => false;

    public abstract int MaximumHourIntervalForClosing { get; }

    public abstract ReturnAndSaleBehavior ReturnAndSaleBehavior { get; }

    public abstract ReturnReferenceBehavior ReturnReferenceBehavior { get; }

    public abstract ReceiptDomain ReturnDomainAllowed { get; }

    /// <summary>
    /// Evaluated on every read by calling Document.GetDocumentTypeBusinessTransactionTypeSupport;
    /// countries with a different support matrix override it.
    /// </summary>
    public virtual Dictionary<DocumentType, Dictionary<BusinessTransactionType, bool>> DocumentTypeBusinessTransactionTypeSupport => Document.GetDocumentTypeBusinessTransactionTypeSupport();

    public virtual DokumentBookDateMustBeAscendingType DokumentBookDateMustBeAscending => DokumentBookDateMustBeAscendingType.NotNecessary;

    public virtual bool RoundingSummaryInEndOfDay => false;

    public abstract bool PrintFiscalDocumentNumber { get; }

    public virtual bool? PrinterSupportsAdditionalHeader => null;

    public virtual bool? PrinterSupportsAdditionalFooter => null;

    public virtual bool? PrinterSupportsPrintCardData => null;

    public virtual bool? PrinterSupportsCouponData => null;

    public virtual bool? PrinterSupportsCouponDataGraphic => null;

    public virtual bool? PrinterSupportsBarcode => null;

    public virtual bool? PrinterSupportsPositionGraphics => null;

    /// <summary>
    /// License string to be stored in the cloud. This allows users with a valid license to access archived data in the cloud. If null or empty, the archive is not visible to the user.
    /// </summary>
    public abstract string GetCloudArchiveAccessLicense { get; }

    public abstract Version CountryModuleVersion { get; }

    public abstract string RequiredTimeZone { get; }

    public virtual List<EntityParameterInfo> EntityParameters => new List<EntityParameterInfo>();

    public virtual List<LegalForm> LegalForms => new List<LegalForm>();

    /// <summary>
    /// By default only the local environment is listed; cloud-capable countries must override this
    /// to add others.
    /// </summary>
    public virtual List<FiscalModuleEnvironment> SupportedEnvironments => new List<FiscalModuleEnvironment> { FiscalModuleEnvironment.Local };

    public virtual bool ItemTypeClassificationRequired => false;

    /// <summary>
    /// Unlike the expression-bodied lists, this auto-property is initialised once per instance, so
    /// every read returns the same list and changes to it persist on that object.
    /// </summary>
    public virtual List<ItemTypeClassification> SupportedItemTypeClassification { get; } = [
                                                                                    ItemTypeClassification.AlcoholicBeverage,
                                                                                    ItemTypeClassification.TobaccoProducts,
                                                                                    ItemTypeClassification.Petrol,
                                                                                    ItemTypeClassification.AutomotiveEthanolFuel,
                                                                                    ItemTypeClassification.DieselFuel,
                                                                                    ItemTypeClassification.FattyAcidMethylEster,
                                                                                    ItemTypeClassification.DesignatedDieselFuelForAgriculturalAndFisheryUse,
                                                                                    ItemTypeClassification.NaturalGasForTransport,
                                                                                    ItemTypeClassification.LiquefiedPetroleumGasForTransport,
                                                                                    ItemTypeClassification.FuelForTransportNotElsewhereClassified
                                                                                   ];

    /// <summary>
    /// if null, all hardware is supported
    /// </summary>
    public virtual List<SupportedHardware>? SupportedHardware =>  null;

    public virtual bool TimeSynchronizationNecessary => false;

    /// <summary>
    /// in ms, 10s by default
    /// </summary>
    public virtual int TimeSynchronizationDifference => 10000;

    /// <summary>
    /// Null by default. The business sector check in ValidateClient runs only when both this and
    /// FiscalBusinessSectors are non-null, so with these defaults no sector is ever rejected.
    /// </summary>
    public virtual List<BusinessSector> SupportedBusinessSectors => null;

    /// <summary>
    /// Sectors listed here are the ones that must also appear in SupportedBusinessSectors when a
    /// client uses them.
    /// </summary>
    public virtual List<BusinessSectorData> FiscalBusinessSectors => null;

    public virtual List<BusinessSectorData> NotFiscalisedBusinessSectors => null;

    public virtual List<HardwareVersionInfo> SupportedHardwareVersions => new List<HardwareVersionInfo>();


    /// <summary>
    /// Validates the client settings.
    /// </summary>
    public List<ValidationError> ValidateClient(FiscalClient client, bool isNewClient = false)
    {
        // A null client is a caller error and throws before any checks run. A null client never
        // yields a validation error.
        if (client == null)
        {
            throw new ArgumentNullException(nameof(client));
        }

        // Errors are appended in a fixed order: attribute checks first, then the country hook,
        // then the format checks, then the sector check.
        List<ValidationError> errorList = new();

        // The attribute type parameter chooses which required-property attributes this country
        // enforces. A null result is replaced by an empty list, because List.AddRange throws on
        // null.
        errorList.AddRange(client.ValidateCountrySpecificProperty<TRequiredAttribute>() ?? new List<ValidationError>());

        // The subclass hook is given the same null protection, so an override may return null to
        // mean no errors.
        errorList.AddRange(ValidateClientImplementation(client, isNewClient) ?? new List<ValidationError>());

        // Format problems are errors for a new client and an existing one alike (ErrorLevel has no
        // Fatal level).
        ErrorLevel errorLevel = ErrorLevel.Error;

        // The regex is rebuilt from the virtual property on each call. A null store number is
        // skipped, but an empty one fails the default pattern.
        var validCharsRegex = new System.Text.RegularExpressions.Regex(StoreNumberValidCharsRegex);
        if (client.StoreNumber != null && !validCharsRegex.IsMatch(client.StoreNumber))
        {
            errorList.Add(new ValidationError(errorLevel, $"Store number has invalid characters.", nameof(client.StoreNumber)));
        }
        // The same variable is reused for the terminal pattern, with the same null-skipping rule.
        validCharsRegex = new System.Text.RegularExpressions.Regex(TerminalNumberValidCharsRegex);
        if (client.TerminalNumber != null && !validCharsRegex.IsMatch(client.TerminalNumber))
        {
            errorList.Add(new ValidationError(errorLevel, $"Terminal number has invalid characters.", nameof(client.TerminalNumber)));
        }

        // The sector check only applies when the client has a sector set.
        if (client?.BusinessSector is not null)
        {
            if (FiscalBusinessSectors is not null && SupportedBusinessSectors is not null)
            {
                // An error is added only if the sector is in FiscalBusinessSectors but missing
                // from SupportedBusinessSectors. For example, with fiscal sectors {A, B} and
                // supported sectors {A}, sector B fails. A sector C that appears in neither list
                // passes.
                if (FiscalBusinessSectors.Where(bsd => bsd.BusinessSector == client.BusinessSector.Value).Any() &&
                    !SupportedBusinessSectors.Where(bsd => bsd == client.BusinessSector.Value).Any())
                {
                    errorList.Add(new ValidationError(errorLevel, $"Business sector {client.BusinessSector.Value} is not in supported list", nameof(client.BusinessSector)));
                }
            }
        }

        // An empty list means the client passed all checks. Every error here is at Error level.
        return errorList;
    }

    /// <summary>
    /// Example: GetFiscalCountryProperties(FiscalCountry.Germany);
    /// </summary>
    public static IFiscalCountryProperties? GetFiscalCountryProperties(FiscalCountry fiscalCountry)
    {
        // The full list is rebuilt by reflection on every call, so each lookup creates new
        // instances of all country classes.
        List<IFiscalCountryProperties>? fiscalCountryProperties = GetFiscalCountryPropertiesList();

        if (fiscalCountryProperties == null)
        {
            return null;
        }

        // Returns null when no country class matches. If two classes report the same country, the
        // first one after sorting wins.
        return fiscalCountryProperties.FirstOrDefault(f => f.FiscalCountry == fiscalCountry);
    }

    public static List<IFiscalCountryProperties> GetFiscalCountryPropertiesList()
    {
        var countryType = typeof(IFiscalCountryProperties);
        // Scans only the assembly that defines IFiscalCountryProperties and instantiates each
        // non-abstract class that implements it. Activator.CreateInstance needs a public
        // parameterless constructor, so a country class without one makes this throw. The results
        // are ordered by FiscalCountry enum value.
        return typeof(IFiscalCountryProperties).Assembly.GetTypes().Where(w => countryType.IsAssignableFrom(w) && w.IsClass && !w.IsAbstract).Select(s => Activator.CreateInstance(s)).Cast<IFiscalCountryProperties>().OrderBy(f => f.FiscalCountry).ToList();
    }

    /// <param name="requestDate">Date for check of validity range</param>
    /// <param name="vatPercent2">0.8 * VatPercent</param>
    public virtual int? GetVatIdentification(decimal vatPercent, DateTime requestDate, decimal? vatPercent2)
    {
        // Both VatPercent and VatPercent2 must match exactly, so a null vatPercent2 only matches
        // definitions whose VatPercent2 is also null. Only the date parts are compared: ValidFrom
        // is inclusive and ValidTo is exclusive. A definition valid from day A to day B therefore
        // covers A through the day before B. Returns null when nothing matches.
        return SupportedVatDefinitions.FirstOrDefault(f => f.VatPercent == vatPercent && f.VatPercent2 == vatPercent2 && f.ValidFrom.Date <= requestDate.Date && f.ValidTo.Date > requestDate.Date)?.VatIdentification;
    }


    /// <summary>
    /// Returns true only when the client exists, has a non-empty identification array, and the
    /// first entry of the requested type has a non-empty Identification. A later entry of the same
    /// type is ignored even if it holds a value.
    /// </summary>
    protected bool CompanyIdentificationSet(FiscalClient client, CompanyIdentification.IdentificationType type)
    {
        if (client == null)
        {
            return false;
        }
        if (client.CompanyIdentification == null)
        {
            return false;
        }
        if (client.CompanyIdentification.Length == 0)
        {
            return false;
        }
        if (client.CompanyIdentification.Count(c => c.Type == type) == 0)
        {
            return false;
        }
        return !string.IsNullOrEmpty(client.CompanyIdentification.FirstOrDefault(f => f.Type == type)?.Identification);
    }

    /// <summary>
    /// Adds errors to the given list and never throws for address content; a null address
    /// yields one error and skips the field checks.
    /// </summary>
    protected void CheckAddress(List<ValidationError> errorList, string objectName, Address? address)
    {
        // A null list or an empty object name is a programming error and throws. Address content
        // itself never throws.
        if (errorList == null)
        {
            throw new ArgumentNullException(nameof(errorList));
        }
        if (string.IsNullOrEmpty(objectName))
        {
            throw new ArgumentNullException(nameof(objectName));
        }
        if (address == null)
        {
            errorList.Add(new ValidationError(ErrorLevel.Error, objectName + " must not be null.", objectName));
            return;
        }
        // Each missing field adds its own error, and empty strings count as missing. For example,
        // an address with no street and no city yields two errors, both tagged with objectName as
        // the member.
        if (string.IsNullOrEmpty(address.Street))
        {
            errorList.Add(new ValidationError(ErrorLevel.Error, objectName + ".Street must not be null.", objectName));
        }
        if (string.IsNullOrEmpty(address.StreetNumber))
        {
            errorList.Add(new ValidationError(ErrorLevel.Error, objectName + ".StreetNumber must not be null.", objectName));
        }
        if (string.IsNullOrEmpty(address.City))
        {
            errorList.Add(new ValidationError(ErrorLevel.Error, objectName + ".City must not be null.", objectName));
        }
        if (string.IsNullOrEmpty(address.PostalCode))
        {
            errorList.Add(new ValidationError(ErrorLevel.Error, objectName + ".PostalCode must not be null.", objectName));
        }
    }

    /// <summary>
    /// Maps each identification type to its caption and mandatory level for this country.
    /// </summary>
    public abstract Dictionary<CompanyIdentification.IdentificationType, CompanyIdentificationInformation> CompanyIdentification { get; }

    public abstract bool SurchargesPossible { get; }
    public abstract bool TrainingModeAllowed { get; }
    public abstract bool AdditionalTaxesMayApply { get; }
    public abstract Vat TaxFreeVat { get; }

    /// <summary>
    /// Called by ValidateClient after the attribute checks; isNewClient is passed through
    /// unchanged. A null return is treated as no errors.
    /// </summary>
    protected abstract List<ValidationError> ValidateClientImplementation(FiscalClient client, bool isNewClient);
}
