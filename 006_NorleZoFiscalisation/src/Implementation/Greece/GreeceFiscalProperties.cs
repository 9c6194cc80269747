/*
 * Describes the Greek fiscal module to the shared fiscalisation framework by overriding the
 * country-properties base: the document, payment and business-transaction types it accepts, VAT
 * rates, required company identification, business sectors and behaviour flags such as reprint and
 * return rules. The payment-type lists and VAT definitions are read from GreeceValidation, so the
 * supported and not-supported payment sets always stay complements of each other.
 * ValidateClientImplementation checks one FiscalClient's Greek configuration, VAT number,
 * identification, parameters and addresses, and gathers every problem into one list instead of
 * stopping at the first. Collection properties are expression-bodied, so each read builds a new
 * instance.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using NorleZo.Cloud.Shared;
using NorleZo.Common;
using NorleZo.Common.Validation;
using NorleZo.Fiscalisation.Configuration;
using NorleZo.Fiscalisation.Entities;
using NorleZo.Fiscalisation.Model;
using NorleZo.Fiscalisation.Model.Document;
using Version = System.Version;
using IdentificationType = NorleZo.Fiscalisation.Configuration.CompanyIdentification.IdentificationType;

namespace NorleZo.Fiscalisation.Implementation.Greece;

/// <summary>
/// The generic argument ties this properties class to GreeceFiscalisationRequiredAttribute through
/// FiscalCountryPropertiesBase.
/// </summary>
public class GreeceFiscalProperties : FiscalCountryPropertiesBase<GreeceFiscalisationRequiredAttribute>
{
    public override FiscalCountry FiscalCountry => FiscalCountry.Greece;
    public override CertificationType CertificationType => CertificationType.MiniPos;
    public override Version CountryModuleVersion => new(1, 0, 8);
    /// <summary>
    /// Only the local environment is listed, so no other FiscalModuleEnvironment is offered for
    /// Greece.
    /// </summary>
    public override List<FiscalModuleEnvironment> SupportedEnvironments => [FiscalModuleEnvironment.Local];
    public override List<PlatformType> SupportedPlatformTypes =>
    [
        PlatformType.Linux,
        PlatformType.Windows,
        PlatformType.Ios,
        PlatformType.Android
    ];

    /// <summary>
    /// Returns the whole supported payment list, so overpayment is refused for every payment type
    /// Greece accepts.
    /// </summary>
    public override List<PaymentType> OverpaymentNotAllowed => SupportedPaymentTypes;
    public override string SupportedLegislation => "myDATA v1.0.9";
    public override FiscalisationType FiscalisationType => FiscalisationType.Online;
    public override bool FiscalLineInterface => false;
    /// <summary>
    /// Each of these three types also appears in SupportedDocumentTypes below.
    /// </summary>
    public override List<DocumentType> FiscalDocumentTypes =>
    [
        DocumentType.Receipt,
        DocumentType.NullReceipt,
        DocumentType.PayIn
    ];
    /// <summary>
    /// This list and NotSupportedDocumentTypes are written out by hand and share no entry, so a new
    /// DocumentType value must be added to one of them explicitly; nothing derives it.
    /// </summary>
    public override List<DocumentType> SupportedDocumentTypes =>
    [
        DocumentType.EndOfDay,
        DocumentType.LongTermOrder,
        DocumentType.NullReceipt,
        DocumentType.OpeningBalance,
        DocumentType.PayIn,
        DocumentType.PayOut,
        DocumentType.Receipt,
        DocumentType.CashCheck,
        DocumentType.AuditLog
    ];
    public override List<DocumentType> NotSupportedDocumentTypes =>
    [
        DocumentType.MiscellaneousNonFiscal,
        DocumentType.PrintingReceipt,
        DocumentType.CustomerOrder,
        DocumentType.DeliveryNote,
        DocumentType.ProformaInvoice,
        DocumentType.Purchase,
        DocumentType.Inventory,
        DocumentType.Invoice,
        DocumentType.PreliminaryReceipt,
        DocumentType.PaymentReceipt
    ];
    /// <summary>
    /// The keys of GreeceValidation.PaymentTypeDictionary are the single source; adding a payment
    /// mapping there makes it supported here and removes it from NotSupportedPaymentTypes
    /// automatically.
    /// </summary>
    public override List<PaymentType> SupportedPaymentTypes => GreeceValidation.PaymentTypeDictionary.Keys.ToList();
    /// <summary>
    /// The same parameter name is declared once per entity type, so it can be set on either the
    /// organization or the company. It is marked optional here, yet ValidateClientImplementation
    /// reports an error when the client's company parameters lack it.
    /// </summary>
    public override List<EntityParameterInfo> EntityParameters =>
    [
        new EntityParameterInfo {Caption = "Representative vat number", Name = "REPRESENTATIVE_VATNUMBER", Required = false, EntityType = "ORGANIZATION"},
        new EntityParameterInfo {Caption = "Representative vat number", Name = "REPRESENTATIVE_VATNUMBER", Required = false, EntityType = "COMPANY"}
    ];
    /// <summary>
    /// Computed as every PaymentType value minus the supported set. For example, with supported
    /// keys Cash and Card, all other enum members land here.
    /// </summary>
    public override List<PaymentType> NotSupportedPaymentTypes =>
        Enum.GetValues(typeof(PaymentType)).Cast<PaymentType>().Except(SupportedPaymentTypes).ToList();

    /// <summary>
    /// The complement of the hand-written list below, so any BusinessTransactionType value not
    /// named there counts as supported.
    /// </summary>
    public override List<BusinessTransactionType> SupportedBusinessTransactionTypes =>
        EnumExtension.GetEnumValues<BusinessTransactionType>().Except(NotSupportedBusinessTransactionTypes).ToList();
    public override List<BusinessTransactionType> NotSupportedBusinessTransactionTypes =>
    [
        BusinessTransactionType.Discount,
        BusinessTransactionType.GrantGenuine,
        BusinessTransactionType.GrantUnreal,
        BusinessTransactionType.DepositOnEmpties,
        BusinessTransactionType.SinglePurposeVoucher
    ];
    public override ReadOnlyCollection<Vat> SupportedVatDefinitions => GreeceValidation.SupportedVatDefinitions;
    /// <summary>
    /// The register-office entry is mandatory and is checked in ValidateClientImplementation; the
    /// business identification number is required only when available and is not checked there.
    /// </summary>
    public override Dictionary<IdentificationType, CompanyIdentificationInformation> CompanyIdentification => new()
    {
        {IdentificationType.CommercialRegisterNumberOffice, new CompanyIdentificationInformation("Doy", MandatoryType.Mandatory, "")},
        {IdentificationType.BusinessIdenticationNumber, new CompanyIdentificationInformation("Greek general commercial registry number", MandatoryType.MandatoryIfAvailable, "")}
    };

    public override bool CustomerDisplayMandatory => false;
    public override bool TerminalSlaveSupported => false;
    public override bool AuditLogMandatory => false;
    public override bool MustRecordDocumentReprint => false;
    /// <summary>
    /// Accepts one or more ASCII digits and nothing else: "0012" matches, while "12a" and an empty
    /// string do not.
    /// </summary>
    public override string StoreNumberValidCharsRegex => "^[0-9]+$";
    /// <summary>
    /// Reprints are allowed across all receipt domains, while returns are limited to the terminal
    /// domain.
    /// </summary>
    public override ReceiptDomain ReprintAllowedDomain => ReceiptDomain.All; 
    public override bool MustSendClosingPerDay => false;
    public override int MaximumHourIntervalForClosing => -1; //unlimited
    /// <summary>
    /// A return and a sale are handled as separate receipts, and one return may reference several
    /// original receipts.
    /// </summary>
    public override ReturnAndSaleBehavior ReturnAndSaleBehavior => ReturnAndSaleBehavior.MultiReceipt;
    public override ReceiptDomain ReturnDomainAllowed => ReceiptDomain.Terminal;
    public override ReturnReferenceBehavior ReturnReferenceBehavior => ReturnReferenceBehavior.Multiple;
    public override bool PrintFiscalDocumentNumber => false;
    /// <summary>
    /// Picks the first supported VAT definition whose identification equals 7; yields null if
    /// GreeceValidation has none with that value.
    /// </summary>
    public override Vat TaxFreeVat => GreeceValidation.SupportedVatDefinitions.FirstOrDefault(f => f.VatIdentification == 7);
    public override string GetCloudArchiveAccessLicense => "CloudArchiveGR";
    /// <summary>
    /// Null means no specific time zone is demanded for Greek clients.
    /// </summary>
    public override string RequiredTimeZone => null;
    public override bool SurchargesPossible => true;
    /// <summary>
    /// Maps each document type to which business transaction types may appear on it. A new
    /// dictionary is built on every read. PrintingReceipt maps to an empty inner dictionary and
    /// EndOfDay to null, so a lookup must handle both; document types not listed as keys, such as
    /// CashCheck and AuditLog, have no entry at all.
    /// </summary>
    public override Dictionary<DocumentType, Dictionary<BusinessTransactionType, bool>> DocumentTypeBusinessTransactionTypeSupport => new()
    {
        { DocumentType.Receipt, new Dictionary<BusinessTransactionType, bool>
        {
            {BusinessTransactionType.Revenue, true},
            {BusinessTransactionType.SinglePurposeVoucher, true},
            {BusinessTransactionType.MultiPurposeVoucher, true},
            {BusinessTransactionType.DepositOnEmpties, true},
            {BusinessTransactionType.Tip, true},
            {BusinessTransactionType.CompanyTip, true},
            {BusinessTransactionType.Deposit, false},
            {BusinessTransactionType.MoneyTransfer, false},
            {BusinessTransactionType.PayIn, false},
            {BusinessTransactionType.PayOut, false}
        }},
        { DocumentType.PreliminaryReceipt, new Dictionary<BusinessTransactionType, bool>
        {
            {BusinessTransactionType.Revenue, true},
            {BusinessTransactionType.SinglePurposeVoucher, true},
            {BusinessTransactionType.MultiPurposeVoucher, true},
            {BusinessTransactionType.DepositOnEmpties, true},
            {BusinessTransactionType.Tip, true},
            {BusinessTransactionType.CompanyTip, true},
            {BusinessTransactionType.Deposit, true},
            {BusinessTransactionType.MoneyTransfer, false},
            {BusinessTransactionType.PayIn, false},
            {BusinessTransactionType.PayOut, false}
        }},  
        { DocumentType.LongTermOrder, new Dictionary<BusinessTransactionType, bool>
        {
            {BusinessTransactionType.Revenue, true},
            {BusinessTransactionType.SinglePurposeVoucher, true},
            {BusinessTransactionType.MultiPurposeVoucher, true},
            {BusinessTransactionType.DepositOnEmpties, true},
            {BusinessTransactionType.Tip, true},
            {BusinessTransactionType.CompanyTip, true},
            {BusinessTransactionType.Deposit, true},
            {BusinessTransactionType.MoneyTransfer, false},
            {BusinessTransactionType.PayIn, false},
            {BusinessTransactionType.PayOut, false}
        }},
        { DocumentType.Invoice, new Dictionary<BusinessTransactionType, bool>
        {
            {BusinessTransactionType.Revenue, true},
            {BusinessTransactionType.SinglePurposeVoucher, true},
            {BusinessTransactionType.MultiPurposeVoucher, true},
            {BusinessTransactionType.DepositOnEmpties, true},
            {BusinessTransactionType.Tip, true},
            {BusinessTransactionType.CompanyTip, true},
            {BusinessTransactionType.Deposit, true},
            {BusinessTransactionType.MoneyTransfer, false},
            {BusinessTransactionType.PayIn, false},
            {BusinessTransactionType.PayOut, false}
        }},
        { DocumentType.DeliveryNote, new Dictionary<BusinessTransactionType, bool>
        {
            {BusinessTransactionType.Revenue, true},
            {BusinessTransactionType.SinglePurposeVoucher, true},
            {BusinessTransactionType.MultiPurposeVoucher, true},
            {BusinessTransactionType.DepositOnEmpties, true},
            {BusinessTransactionType.Tip, true},
            {BusinessTransactionType.CompanyTip, true},
            {BusinessTransactionType.Deposit, true},
            {BusinessTransactionType.MoneyTransfer, false},
            {BusinessTransactionType.PayIn, false},
            {BusinessTransactionType.PayOut, false}
        }},     
        { DocumentType.PayIn, new Dictionary<BusinessTransactionType, bool>
        {
            {BusinessTransactionType.MoneyTransfer, true},
            {BusinessTransactionType.PayIn, true},
            {BusinessTransactionType.Deposit, true},
            {BusinessTransactionType.Revenue, false},
            {BusinessTransactionType.SinglePurposeVoucher, false},
            {BusinessTransactionType.MultiPurposeVoucher, false},
            {BusinessTransactionType.DepositOnEmpties, false},
            {BusinessTransactionType.Tip, false},
            {BusinessTransactionType.CompanyTip, false},
            {BusinessTransactionType.PayOut, false}
        }},       
        { DocumentType.OpeningBalance, new Dictionary<BusinessTransactionType, bool>
        {
            {BusinessTransactionType.MoneyTransfer, true},
            {BusinessTransactionType.PayIn, true},
            {BusinessTransactionType.Deposit, true},
            {BusinessTransactionType.Revenue, false},
            {BusinessTransactionType.SinglePurposeVoucher, false},
            {BusinessTransactionType.MultiPurposeVoucher, false},
            {BusinessTransactionType.DepositOnEmpties, false},
            {BusinessTransactionType.Tip, false},
            {BusinessTransactionType.CompanyTip, false},
            {BusinessTransactionType.PayOut, false}
        }},   
        { DocumentType.PayOut, new Dictionary<BusinessTransactionType, bool>
        {
            {BusinessTransactionType.MoneyTransfer, true},
            {BusinessTransactionType.PayOut, true},
            {BusinessTransactionType.Deposit, true},
            {BusinessTransactionType.Revenue, false},
            {BusinessTransactionType.SinglePurposeVoucher, false},
            {BusinessTransactionType.MultiPurposeVoucher, false},
            {BusinessTransactionType.DepositOnEmpties, false},
            {BusinessTransactionType.Tip, false},
            {BusinessTransactionType.CompanyTip, false},
            {BusinessTransactionType.PayIn, false}
        }},

        {DocumentType.PrintingReceipt, new Dictionary<BusinessTransactionType, bool>{}},       
        {DocumentType.EndOfDay, null}
    };
    /// <summary>
    /// Training mode is not offered, and no extra taxes beyond the VAT definitions are expected.
    /// </summary>
    public override bool TrainingModeAllowed => false;

    public override bool AdditionalTaxesMayApply => false;

    /// <summary>
    /// Throws only for a null or non-Greek client; every other problem becomes a ValidationError so
    /// the caller sees all of them at once. An empty returned list means the client passed.
    /// </summary>
    protected override List<ValidationError> ValidateClientImplementation(FiscalClient client, bool isNewClient)
    {
        if (client == null)
            throw new ArgumentNullException(nameof(client));

        if (client.FiscalCountry != FiscalCountry.Greece)
            throw new ArgumentException("Client is not an greek client.");

        List<ValidationError> errors = new ();
        
        // A missing or differently typed configuration gives one error and skips the
        // provider-specific checks, but the company and store checks further down still run.
        var configuration = client.FiscalModulImplementationConfiguration as ClientConfigurationGreece;
        if(configuration == null)
            errors.Add(new ValidationError(ErrorLevel.Error, "Client configuration for greece not set."));
        else
        {
            // Primer selects its own acquirer list; any other provider value, Impact included,
            // falls back to the Impact list.
            var availableAquirer = configuration.MyDataProviderType == MyDataProviderType.Primer
                ? GreeceValidation.PossibleAquirerPrimer
                : GreeceValidation.PossibleAquirerImpact;
            // An empty acquirer and an unknown acquirer are distinct errors; the second lists the
            // allowed values joined with commas.
            if(string.IsNullOrEmpty(configuration.Aquirer))
                errors.Add(new ValidationError(ErrorLevel.Error, "Aquirer must be set."));
            else if(!configuration.Aquirer.In(availableAquirer.ToArray()))
                errors.Add(new ValidationError(ErrorLevel.Error, "Aquirer must be one of these values: " + string.Join(",", availableAquirer)));

            // Impact needs only a license key, while every other provider value needs both
            // username and password, each reported separately.
            if (configuration.MyDataProviderType == MyDataProviderType.Impact)
            {
                if(string.IsNullOrEmpty(configuration.LicenseKey))
                    errors.Add(new ValidationError(ErrorLevel.Error, "License key for impact connection must be set."));
            }
            else
            {
                if (string.IsNullOrEmpty(configuration.Username))
                    errors.Add(new ValidationError(ErrorLevel.Error, "Username for primer connection must be set."));

                if (string.IsNullOrEmpty(configuration.Password))
                    errors.Add(new ValidationError(ErrorLevel.Error, "Password for primer connection must be set."));
            }
            
            if (string.IsNullOrEmpty(configuration.BusinessActivity))
                errors.Add(new ValidationError(ErrorLevel.Error, "Business activity must be set."));
        }


        // The prefix test upper-cases the value first, so it only checks that the number starts
        // with "EL" or "TEST_EL"; the digits after the prefix are not checked here.
        if (string.IsNullOrEmpty(client.CompanyVatNumber))
            errors.Add(new ValidationError(ErrorLevel.Error, "Company vat number must be set."));
        else if (!client.CompanyVatNumber.ToUpper().StartsWith("TEST_EL") && !client.CompanyVatNumber.ToUpper().StartsWith("EL"))
            errors.Add(new ValidationError(ErrorLevel.Error, "Company vat number has wrong format, must be 'ELXXXXXXXXX' or for test 'TEST_ELXXXXXXXXX'."));

        // Strips the test prefix before measuring length, so "TEST_EL123456789" (16 characters) is
        // measured as "EL123456789" (11) and passes. A null VAT number becomes an empty string, so
        // it also fails the length check and produces a second error.
        var vatNumber = client.CompanyVatNumber?.StartsWith("TEST_EL") == true
            ? client.CompanyVatNumber.Substring("TEST_".Length)
            : client.CompanyVatNumber ?? string.Empty;

        // Allowed length is 1 to 15 characters inclusive, counted after the test prefix is
        // removed.
        if (vatNumber.Length < 1 || vatNumber.Length > 15)
            errors.Add(new ValidationError(ErrorLevel.Error, "Vat number must be between 1 and 15 characters."));

        // Takes the first identification of the register-office type; a missing entry and an entry
        // with an empty value both lead to this error.
        if(string.IsNullOrEmpty(client.CompanyIdentification.FirstOrDefault(f => f.Type == IdentificationType.CommercialRegisterNumberOffice)?.Identification))
            errors.Add(new ValidationError(ErrorLevel.Error, "Company identification type 6 (CommercialRegisterNumberOffice) must be set."));
        // Requires at least one parameter whose name matches exactly; a null parameter collection
        // counts as missing. The value itself is not inspected.
        if(client.CompanyParameter == null || !client.CompanyParameter.Any(a => a.ParameterName == "REPRESENTATIVE_VATNUMBER"))
            errors.Add(new ValidationError(ErrorLevel.Error, "Company parameter 'REPRESENTATIVE_VATNUMBER' must be set on organization or company level."));

        if(string.IsNullOrEmpty(client.CompanyName))
            errors.Add(new ValidationError(ErrorLevel.Error, "Company name must be set."));
        // The null-conditional access means a missing company address reports all three company
        // address errors rather than throwing.
        if(string.IsNullOrEmpty(client.CompanyAddress?.FullStreet))
            errors.Add(new ValidationError(ErrorLevel.Error, "Company street and streetnumber must be set."));
        if(string.IsNullOrEmpty(client.CompanyAddress?.PostalCode))
            errors.Add(new ValidationError(ErrorLevel.Error, "Company postal code must be set."));
        if(string.IsNullOrEmpty(client.CompanyAddress?.City))
            errors.Add(new ValidationError(ErrorLevel.Error, "Company city must be set."));

        // Store address checks mirror the company ones; a null store address yields all three
        // store errors.
        if(string.IsNullOrEmpty(client.StoreAddress?.FullStreet))
            errors.Add(new ValidationError(ErrorLevel.Error, "Store street and streetnumber must be set."));
        if(string.IsNullOrEmpty(client.StoreAddress?.PostalCode))
            errors.Add(new ValidationError(ErrorLevel.Error, "Store postal code must be set."));
        if(string.IsNullOrEmpty(client.StoreAddress?.City))
            errors.Add(new ValidationError(ErrorLevel.Error, "Store city must be set."));

        // Runs even when configuration is null, because the null-conditional gives null and
        // IsNullOrEmpty treats it as empty, so a missing configuration also reports this error.
        if(string.IsNullOrEmpty(configuration?.BusinessActivity))
            errors.Add(new ValidationError(ErrorLevel.Error, "BusinessActivity must be set in configuration."));

        return errors;
    }
    
    /// <summary>
    /// These seven sectors are the same seven that FiscalBusinessSectors describes below.
    /// </summary>
    public override List<BusinessSector> SupportedBusinessSectors =>
    [
        BusinessSector.Retail, 
        BusinessSector.Hospitality, 
        BusinessSector.PersonTransport, 
        BusinessSector.ECharging, 
        BusinessSector.Parking, 
        BusinessSector.VendingMachines, 
        BusinessSector.GasStation
    ];

    /// <summary>
    /// Every sector carries one identical legislation record with Id 1; changing the legal text
    /// means editing all seven entries.
    /// </summary>
    public override List<BusinessSectorData> FiscalBusinessSectors =>
    [
        new BusinessSectorData
        {
            BusinessSector = BusinessSector.Retail,
            Remarks = null,
            Legislations = [new BusinessSectorLegislations {Id = 1, Description = "Ν. 4308/2014; Α. 1138/2020; Α. 1155/2023"}]
        },
        new BusinessSectorData
        {
            BusinessSector = BusinessSector.Hospitality,
            Remarks = null,
            Legislations = [new BusinessSectorLegislations {Id = 1, Description = "Ν. 4308/2014; Α. 1138/2020; Α. 1155/2023"}]
        },
        new BusinessSectorData
        {
            BusinessSector = BusinessSector.PersonTransport,
            Remarks = null,
            Legislations = [new BusinessSectorLegislations {Id = 1, Description = "Ν. 4308/2014; Α. 1138/2020; Α. 1155/2023"}]
        },
        new BusinessSectorData
        {
            BusinessSector = BusinessSector.ECharging,
            Remarks = null,
            Legislations = [new BusinessSectorLegislations {Id = 1, Description = "Ν. 4308/2014; Α. 1138/2020; Α. 1155/2023"}]
        },
        new BusinessSectorData
        {
            BusinessSector = BusinessSector.Parking,
            Remarks = null,
            Legislations = [new BusinessSectorLegislations {Id = 1, Description = "Ν. 4308/2014; Α. 1138/2020; Α. 1155/2023"}]
        },
        new BusinessSectorData
        {
            BusinessSector = BusinessSector.VendingMachines,
            Remarks = null,
            Legislations = [new BusinessSectorLegislations {Id = 1, Description = "Ν. 4308/2014; Α. 1138/2020; Α. 1155/2023"}]
        },
        new BusinessSectorData
        {
            BusinessSector = BusinessSector.GasStation,
            Remarks = null,
            Legislations = [new BusinessSectorLegislations {Id = 1, Description = "Ν. 4308/2014; Α. 1138/2020; Α. 1155/2023"}]
        }
    ];
}
