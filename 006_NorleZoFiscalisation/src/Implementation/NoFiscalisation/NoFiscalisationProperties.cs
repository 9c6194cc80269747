using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using NorleZo.Common;
using NorleZo.Common.Validation;
using NorleZo.Fiscalisation.Configuration;
using NorleZo.Fiscalisation.Model;
using NorleZo.Fiscalisation.Model.Document;

namespace NorleZo.Fiscalisation.Implementation.NoFiscalisation;

/// <summary>
/// This class describes the properties of the No fiscalisation country module
/// </summary>
public class NoFiscalisationProperties : FiscalCountryPropertiesBase<RequiredAttribute>
{
    /// <summary>
    /// Gets the fiscal country.
    /// </summary>
    /// <value>
    /// The fiscal country.
    /// </value>
    public override FiscalCountry FiscalCountry
    {
        // Must match the value reported by ClientConfigurationNoFiscalisation so that properties
        // and configuration resolve to the same country module.
        get { return FiscalCountry.NoFiscalisation; }
    }

    /// <summary>
    /// Gets a value indicating whether certification is necessary.
    /// </summary>
    /// <value>
    ///   <c>true</c> if [requires certification]; otherwise, <c>false</c>.
    /// </value>
    public override CertificationType CertificationType
    {
        // No certification step is required before this module can be used.
        get { return CertificationType.NotNecessary; }
    }

    /// <summary>
    /// In Germany and Austria, each line item has a signing number which increases sequentially, and which cannot be skipped, etc. 
    /// </summary>
    public override bool FiscalLineInterface
    {
        // Lines are not signed one by one, so no sequential per-line numbering is enforced.
        get { return false; }
    }

    /// <summary>
    /// Gets the supported environments.
    /// </summary>
    /// <value>
    /// The supported environments.
    /// </value>
    public override List<FiscalModuleEnvironment> SupportedEnvironments
    {
        get
        {
            // A new list is built on every read, so callers may change the returned list without
            // affecting later reads.
            return
            [
                FiscalModuleEnvironment.Local,
                FiscalModuleEnvironment.Cloud
            ];
        }
    }

    /// <summary>
    /// Gets the supported operating systems.
    /// </summary>
    /// <value>
    /// The supported operating systems.
    /// </value>
    public override List<PlatformType> SupportedPlatformTypes
    {
        get
        {
            // A new list is built on every read; the same applies to the other list properties
            // below.
            return
            [
                PlatformType.Linux,
                PlatformType.Windows,
                PlatformType.Ios,
                PlatformType.Android
            ];
        }
    }

    /// <summary>
    /// Gets the type of the fiscalisation.
    /// </summary>
    /// <value>
    /// The type of the fiscalisation.
    /// </value>
    public override FiscalisationType FiscalisationType
    {
        get { return FiscalisationType.NoFiscalisation; }
    }

    /// <summary>
    /// Gets a value indicating whether [must send closing per day].
    /// </summary>
    /// <value>
    /// <c>true</c> if [must send closing per day]; otherwise, <c>false</c>.
    /// </value>
    public override bool MustSendClosingPerDay
    {
        get { return false; }
    }

    /// <summary>
    /// Gets the maximum hour interval for closing. Some fiscalisations require a close of the day in a certain interval.
    /// -1 if the interval is not set
    /// </summary>
    /// <value>
    /// The maximum hour interval for closing.
    /// </value>
    public override int MaximumHourIntervalForClosing
    {
        // -1 is the documented marker for "no interval", and it matches MustSendClosingPerDay
        // being false.
        get { return -1; }
    }

    /// <summary>
    /// Gets the fiscal document types, as specified for every country Model.
    /// </summary>
    /// <value>
    /// The fiscal document type.
    /// </value>
    public override List<DocumentType>? FiscalDocumentTypes
    {
        get
        {
            // Null rather than an empty list means no document type is treated as fiscal; callers
            // must handle a null result.
            return null;
        }
    }

    /// <summary>
    /// Gets a value indicating whether [customer display is mandatory].
    /// </summary>
    /// <value>
    /// <c>true</c> if [customer display is mandatory]; otherwise, <c>false</c>.
    /// </value>
    public override bool CustomerDisplayMandatory
    {
        get { return false; }
    }

    /// <summary>
    /// Gets a value indicating whether terminal slave devices are supported.
    /// </summary>
    /// <value>
    /// <c>true</c> if [terminal slave supported]; otherwise, <c>false</c>.
    /// </value>
    public override bool TerminalSlaveSupported
    {
        // Unlike most other capabilities here, terminal slave devices are allowed.
        get { return true; }
    }

    /// <summary>
    /// Gets a value indicating whether [audit log is mandatory].
    /// </summary>
    /// <value>
    /// <c>true</c> if [audit log is mandatory]; otherwise, <c>false</c>.
    /// </value>
    public override bool AuditLogMandatory
    {
        get { return false; }
    }

    /// <summary>
    /// Gets a value indicating whether a document reprint must be recorded.
    /// </summary>
    /// <value>
    ///   <c>true</c> if [must record document reprint]; otherwise, <c>false</c>.
    /// </value>
    public override bool MustRecordDocumentReprint
    {
        get { return false; }
    }

    /// <summary>
    /// Gets if a document reprint is allwed. (yes, no, not allowed if domestic or if reverse charge)
    /// </summary>
    public override ReceiptDomain ReprintAllowedDomain
    {
        // With no fiscal rules, reprints are allowed for every receipt domain.
        get { return ReceiptDomain.All; }
    }

    /// <summary>
    /// Gets the return and sale behavior.
    /// </summary>
    /// <value>
    /// The return and sale behavior.
    /// </value>
    public override ReturnAndSaleBehavior ReturnAndSaleBehavior
    {
        // Sales and returns may be combined on one receipt.
        get { return ReturnAndSaleBehavior.OneReceiptAllowed; }
    }

    /// <summary>
    /// Gets the return domain allowed.
    /// </summary>
    /// <value>
    /// The return domain allowed.
    /// </value>
    public override ReceiptDomain ReturnDomainAllowed
    {
        get { return ReceiptDomain.All; }
    }

    /// <summary>
    /// Gets the return referency behavior.
    /// </summary>
    /// <value>
    /// The return referency.
    /// </value>
    public override ReturnReferenceBehavior ReturnReferenceBehavior
    {
        // A return may reference several original documents.
        get { return ReturnReferenceBehavior.Multiple; }
    }

    /// <summary>
    /// Gets a value indicating whether the German law does not know a simple receipt number but it knows a fiscal document number (Belegnummer).
    /// </summary>
    /// <value>
    ///   <c>true</c> if [print fiscal document number]; otherwise, <c>false</c>.
    /// </value>
    public override bool PrintFiscalDocumentNumber
    {
        get { return false; }
    }

    /// <summary>
    /// Gets the supported document types.
    /// </summary>
    /// <value>
    /// The supported document types.
    /// </value>
    public override List<DocumentType> SupportedDocumentTypes
    {
        get
        {
            // AuditLog appears here as supported, yet NotSupportedDocumentTypes removes only
            // MiscellaneousNonFiscal, so AuditLog is in both lists.
            return
            [
                DocumentType.MiscellaneousNonFiscal,
                DocumentType.AuditLog
            ];
        }
    }

    /// <summary>
    /// Gets the not supported document types.
    /// </summary>
    /// <value>
    /// The not supported document types.
    /// </value>
    public override List<DocumentType> NotSupportedDocumentTypes
    {
        get
        {
            // A fresh list of every DocumentType value is built on each read, so removing an entry
            // here never touches a shared list.
            var notSupportedDocumentTypes = EnumExtension.GetEnumValues<DocumentType>();
            // Every DocumentType value except MiscellaneousNonFiscal ends up in the not-supported
            // list.
            notSupportedDocumentTypes.Remove(DocumentType.MiscellaneousNonFiscal);
            return notSupportedDocumentTypes;
        }
    }

    /// <summary>
    /// Gets the supported vat definitions.
    /// </summary>
    /// <value>
    /// The supported vat definitions.
    /// </value>
    public override ReadOnlyCollection<Vat> SupportedVatDefinitions
    {
        // An empty wrapper is returned instead of null, so callers can enumerate it without a null
        // check. Accordingly, TaxFreeVat is null.
        get { return new(new List<Vat>()); }
    }

    /// <summary>
    /// Gets the supported payment types.
    /// </summary>
    /// <value>
    /// The supported payment types.
    /// </value>
    public override List<PaymentType> SupportedPaymentTypes
    {
        // No payment type is supported; the complementary property below lists every PaymentType
        // value.
        get { return []; }
    }

    /// <summary>
    /// Gets the not supported payment type codes.
    /// </summary>
    /// <value>
    /// The not supported payment type codes.
    /// </value>
    public override List<PaymentType> NotSupportedPaymentTypes
    {
        // Returns every PaymentType value, the complement of the empty supported list.
        get { return EnumExtension.GetEnumValues<PaymentType>(); }
    }

    /// <summary>
    /// Gets if a payment overpayment is allowed.
    /// </summary>
    public override List<PaymentType> OverpaymentNotAllowed
    {
        // An empty list means no payment type is restricted from overpayment.
        get { return []; }
    }

    /// <summary>
    /// Gets the supported business transaction types.
    /// </summary>
    /// <value>
    /// The supported business transaction types.
    /// </value>
    public override List<BusinessTransactionType> SupportedBusinessTransactionTypes
    {
        // No business transaction type is supported; the complementary property below lists every
        // value.
        get { return []; }
    }

    /// <summary>
    /// Gets the not supported business transaction types.
    /// </summary>
    /// <value>
    /// The not supported business transaction types.
    /// </value>
    public override List<BusinessTransactionType> NotSupportedBusinessTransactionTypes
    {
        // Returns every BusinessTransactionType value, the complement of the empty supported list.
        get { return EnumExtension.GetEnumValues<BusinessTransactionType>(); }
    }

    /// <summary>
    /// Gets the company register.
    /// </summary>
    /// <value>
    /// The company register.
    /// </value>
    public override Dictionary<CompanyIdentification.IdentificationType, CompanyIdentificationInformation> CompanyIdentification
    {
        // A new empty dictionary on each read means no company identification types are registered
        // for this module.
        get { return new Dictionary<CompanyIdentification.IdentificationType, CompanyIdentificationInformation>(); }
    }

    /// <summary>
    /// Gets the required time zone.
    /// </summary>
    /// <value>
    /// The required time zone.
    /// </value>
    public override string? RequiredTimeZone
    {
        // Null means no particular time zone is required.
        get { return null; }
    }

    /// <summary>
    /// Gets a value indicating whether surcharges are possible.
    /// </summary>
    /// <value>
    ///   <c>true</c> if [surcharges possible]; otherwise, <c>false</c>.
    /// </value>
    public override bool SurchargesPossible
    {
        get { return true; }
    }

    /// <summary>
    /// Indicates wether a training mode is allowed. Starting from this mode any subsequent Sales Transactions signed by the Fiscalisation-System  are seen as TEST-transactions 
    /// </summary>
    public override bool TrainingModeAllowed
    {
        // Training mode is disabled for this module.
        get { return false; }
    }

    /// <summary>
    /// Indicates wether additional taxes can apply for certain items.
    /// If this is set to true, you should invoke ISetFiscalDataService.SetAdditionalTaxEntry
    /// if you want certain items counted as additional taxes.
    /// </summary>
    public override bool AdditionalTaxesMayApply
    {
        get { return false; }
    }

    /// <summary>
    /// Gets the cloud archive access license
    /// </summary>
    public override string GetCloudArchiveAccessLicense
    {
        // Placeholder text; this module has no cloud archive licence.
        get { return "NOT USED"; }
    }

    /// <summary>
    /// This method must be implemented to validate client extension data
    /// </summary>
    /// <param name="client">The client.</param>
    /// <param name="isNewClient">if set to <c>true</c> [is new client].</param>
    /// <returns>
    /// a list of validation errors
    /// </returns>
    protected override List<ValidationError> ValidateClientImplementation(FiscalClient client, bool isNewClient)
    {
        // A null client is rejected before anything else happens, even though there are no checks
        // to run.
        if (client == null)
        {
            throw new ArgumentNullException("client");
        }

        // Returns null rather than an empty list when validation succeeds, so callers must treat
        // null as "no errors".
        return null;
    }

    /// <summary>
    /// Gets the country module version.
    /// </summary>
    /// <value>
    /// The country module version.
    /// </value>
    public override Version CountryModuleVersion
    {
        // Fixed module version reported for this country module.
        get { return new Version(1, 0, 0); }
    }

    /// <summary>
    /// Gets tax-free / exempted VAT object
    /// </summary>
    public override Vat? TaxFreeVat { get { return null; } }
}
