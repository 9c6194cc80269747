/*
 * Describes how the fiscal module behaves for Norway and checks whether a client is set up for it.
 * Most members are fixed answers that the shared base class can read: which document, payment and
 * transaction types are allowed, plus the reprint, return and closing rules. The VAT data comes
 * from NorwayValidation. ValidateClientImplementation throws on a missing or non-Norway client and
 * otherwise returns every problem it finds as a list. The severity of a format or length problem
 * depends on whether the client is new or being updated. CheckSaftAddress applies the same address
 * limits to both the company address and the store address.
 */
namespace NorleZo.Fiscalisation.Implementation.Norway;

using NorleZo.Common.Validation;
using NorleZo.Fiscalisation.Configuration;
using NorleZo.Fiscalisation.Entities;
using NorleZo.Fiscalisation.Implementation;
using NorleZo.Fiscalisation.Model;
using NorleZo.Fiscalisation.Model.Document;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;

/// <summary>
/// Country profile for Norway, built on the shared base class. Each list-valued property below
/// returns a freshly built list on every read.
/// </summary>
public class NorwayFiscalProperties : FiscalCountryPropertiesBase<NorwayFiscalisationRequiredAttribute>
{
    public override FiscalCountry FiscalCountry => FiscalCountry.Norway;

    public override Version CountryModuleVersion => new(0, 8, 1);

    public override CertificationType CertificationType => CertificationType.NotNecessary;

    /// <summary>
    /// Because this collection expression sits in a getter, every read builds a new list, so a
    /// caller that changes the returned list does not change what the next read returns.
    /// </summary>
    public override List<FiscalModuleEnvironment> SupportedEnvironments => [FiscalModuleEnvironment.Local, FiscalModuleEnvironment.Cloud];

    public override List<PlatformType> SupportedPlatformTypes => [PlatformType.Linux, PlatformType.Windows, PlatformType.Ios, PlatformType.Android];

    public override bool FiscalLineInterface => false;

    public override string SupportedLegislation => "Norwegian SAF-T Cash Register v1.00; Kassasystemlova; Kassasystemforskrifta; Bokføringslova; Bokføringsforskrifta";

    public override FiscalisationType FiscalisationType => FiscalisationType.Signature;

    public override bool CustomerDisplayMandatory => false;

    public override bool TerminalSlaveSupported => true;

    public override bool AuditLogMandatory => true;

    public override bool MustSendClosingPerDay => false;

    public override int MaximumHourIntervalForClosing => -1;

    public override ReturnAndSaleBehavior ReturnAndSaleBehavior => ReturnAndSaleBehavior.OneReceiptAllowed;

    public override ReceiptDomain ReturnDomainAllowed => ReceiptDomain.All;

    public override ReturnReferenceBehavior ReturnReferenceBehavior => ReturnReferenceBehavior.Multiple;

    public override bool PrintFiscalDocumentNumber => false;

    /// <summary>
    /// Every type in this list also appears in SupportedDocumentTypes. The supported list adds
    /// CashCheck, LongTermOrder, EndOfDay and AuditLog, which are supported without counting as
    /// fiscal documents.
    /// </summary>
    public override List<DocumentType> FiscalDocumentTypes =>
    [
        DocumentType.Receipt,
        DocumentType.PayIn,
        DocumentType.PayOut,
        DocumentType.OpeningBalance,
        DocumentType.PreliminaryReceipt,
        DocumentType.Invoice,
        DocumentType.NullReceipt,
        DocumentType.DeliveryNote
    ];

    public override List<DocumentType> SupportedDocumentTypes =>
    [
        DocumentType.Receipt,
        DocumentType.PayIn,
        DocumentType.PayOut,
        DocumentType.CashCheck,
        DocumentType.OpeningBalance,
        DocumentType.LongTermOrder,
        DocumentType.PreliminaryReceipt,
        DocumentType.Invoice,
        DocumentType.NullReceipt,
        DocumentType.DeliveryNote,
        DocumentType.EndOfDay,
        DocumentType.AuditLog
    ];

    /// <summary>
    /// No entry here appears in SupportedDocumentTypes, so the two lists do not overlap.
    /// </summary>
    public override List<DocumentType> NotSupportedDocumentTypes =>
    [
        DocumentType.CustomerOrder,
        DocumentType.Inventory,
        DocumentType.MiscellaneousNonFiscal,
        DocumentType.ProformaInvoice,
        DocumentType.Purchase,
        DocumentType.PrintingReceipt,
        DocumentType.PaymentReceipt
    ];

    public override List<PaymentType> SupportedPaymentTypes =>
    [
        PaymentType.Crypto,
        PaymentType.BankAccount,
        PaymentType.Cash,
        PaymentType.Cheque,
        PaymentType.CreditCard,
        PaymentType.CreditNote,
        PaymentType.Deposit,
        PaymentType.EcCard,
        PaymentType.CustomerCard,
        PaymentType.MobilePhoneApps,
        PaymentType.MultiPurposeVoucher,
        PaymentType.NoCash,
        PaymentType.None,
        PaymentType.Loyalty,
        PaymentType.PaymentProvider
    ];

    public override List<PaymentType> NotSupportedPaymentTypes =>
    [
        PaymentType.SinglePurposeVoucher
    ];

    /// <summary>
    /// The list is empty, so this profile bars no payment type from being overpaid.
    /// </summary>
    public override List<PaymentType> OverpaymentNotAllowed => [];

    public override List<BusinessTransactionType> SupportedBusinessTransactionTypes =>
    [
        BusinessTransactionType.PayIn,
        BusinessTransactionType.PayOut,
        BusinessTransactionType.Revenue,
        BusinessTransactionType.MoneyTransfer,
        BusinessTransactionType.CashDifference,
        BusinessTransactionType.CompanyTip,
        BusinessTransactionType.Tip,
        BusinessTransactionType.DepositOnEmpties,
        BusinessTransactionType.MultiPurposeVoucher,
        BusinessTransactionType.SinglePurposeVoucher,
        BusinessTransactionType.Deposit
    ];

    /// <summary>
    /// None of these three types appear in SupportedBusinessTransactionTypes above.
    /// </summary>
    public override List<BusinessTransactionType> NotSupportedBusinessTransactionTypes =>
    [
        BusinessTransactionType.GrantGenuine,
        BusinessTransactionType.GrantUnreal,
        BusinessTransactionType.Discount
    ];

    /// <summary>
    /// Reads the definitions from NorwayValidation, so this list and TaxFreeVat draw on the same
    /// source.
    /// </summary>
    public override System.Collections.ObjectModel.ReadOnlyCollection<Vat> SupportedVatDefinitions => NorwayValidation.SupportedVatDefinitions;

    /// <summary>
    /// A new dictionary is built on each read. The organisation number is marked Mandatory and the
    /// VAT number Optional, which matches how ValidateClientImplementation treats them: a missing
    /// organisation number is an error, while a VAT number is only checked for length.
    /// </summary>
    public override Dictionary<NorleZo.Fiscalisation.Configuration.CompanyIdentification.IdentificationType, CompanyIdentificationInformation> CompanyIdentification =>
        new()
        {
            { NorleZo.Fiscalisation.Configuration.CompanyIdentification.IdentificationType.VatNumber, new CompanyIdentificationInformation("MVA", MandatoryType.Optional, string.Empty) },
            { NorleZo.Fiscalisation.Configuration.CompanyIdentification.IdentificationType.BusinessIdenticationNumber, new CompanyIdentificationInformation("Organisasjonsnummer", MandatoryType.Mandatory, string.Empty) }
        };

    public override bool MustRecordDocumentReprint => false;

    public override ReceiptDomain ReprintAllowedDomain => ReceiptDomain.All;

    public override string GetCloudArchiveAccessLicense => "CloudArchiveNO";

    /// <summary>
    /// Picks the definition whose VatIdentification is 5 and is evaluated again on every read. If
    /// no definition has that value, First throws InvalidOperationException instead of returning
    /// null.
    /// </summary>
    public override Vat TaxFreeVat => NorwayValidation.SupportedVatDefinitions.First(f => f.VatIdentification == 5);

    public override string RequiredTimeZone => null;

    public override bool SurchargesPossible => true;

    public override bool TrainingModeAllowed => true;

    public override bool AdditionalTaxesMayApply => false;

    /// <summary>
    /// Collects client setup problems into a list instead of stopping at the first one. A problem
    /// with no value to work with, such as a missing cash register, software field or address
    /// field, is always an Error. A value that is present but malformed or too long uses
    /// updateClientErrorLevel.
    /// </summary>
    protected override List<ValidationError> ValidateClientImplementation(FiscalClient client, bool isNewClient)
    {
        // A null client or a client from another country is a caller error, so it throws here
        // rather than being added to the list.
        if (client == null)
        {
            throw new ArgumentNullException(nameof(client));
        }

        if (client.FiscalCountry != FiscalCountry.Norway)
        {
            throw new ArgumentException("Client is not a Norway client.");
        }

        // For a new client, format and length problems block with Error. For an existing client
        // being updated they are only a Warning. For example, a 10-digit organisation number gives
        // Error when isNewClient is true and Warning when it is false.
        ErrorLevel updateClientErrorLevel = isNewClient ? ErrorLevel.Error : ErrorLevel.Warning;
        List<ValidationError> errorList = [];

        // If there is no identification list or no organisation-number entry, this yields null. If
        // several entries have that type, only the first one is checked.
        string businessIdentificationNumber = client.CompanyIdentification?.FirstOrDefault(a => a.Type == NorleZo.Fiscalisation.Configuration.CompanyIdentification.IdentificationType.BusinessIdenticationNumber)?.Identification;
        if (string.IsNullOrEmpty(businessIdentificationNumber))
        {
            errorList.Add(new ValidationError(ErrorLevel.Error, $"Company identification with type '{NorleZo.Fiscalisation.Configuration.CompanyIdentification.IdentificationType.BusinessIdenticationNumber}' (Organisasjonsnummer) must be set."));
        }
        else if (!Regex.IsMatch(businessIdentificationNumber.Replace(" ", string.Empty), @"^\d{9}$"))
        {
            // Only spaces are stripped before the match. So "123 456 789" becomes "123456789" and
            // passes, while "123-456-789" or "12345678" lands here.
            errorList.Add(new ValidationError(updateClientErrorLevel, "Organisasjonsnummer must be exactly 9 digits."));
        }

        // The VAT number is optional, so an empty value passes. Only an entry longer than 20
        // characters is reported. A null identification list makes the comparison with true false,
        // and no error is added.
        if (client.CompanyIdentification?.Any(a => a.Type == NorleZo.Fiscalisation.Configuration.CompanyIdentification.IdentificationType.VatNumber && !string.IsNullOrEmpty(a.Identification) && a.Identification.Length > 20) == true)
        {
            errorList.Add(new ValidationError(updateClientErrorLevel, $"Company identification with type '{NorleZo.Fiscalisation.Configuration.CompanyIdentification.IdentificationType.VatNumber}' must NOT be longer than 20 characters."));
        }

        // This check is always only a Warning, whatever isNewClient is.
        if (client.PlatformType == null)
        {
            errorList.Add(new ValidationError(ErrorLevel.Warning, "Set platform type to ensure getting correct timezone on iOs."));
        }

        // When CashRegister is null, the currency and software checks inside the else branch are
        // skipped, so this single error stands in for all of them.
        if (client.CashRegister == null)
        {
            errorList.Add(new ValidationError(ErrorLevel.Error, "FiscalClient.CashRegister must not be null."));
        }
        else
        {
            if (string.IsNullOrEmpty(client.CashRegister.CurrencyIsoCode))
            {
                errorList.Add(new ValidationError(ErrorLevel.Error, "FiscalClient.CashRegister.CurrencyIsoCode must be set."));
            }
            else if (!string.Equals(client.CashRegister.CurrencyIsoCode, "NOK", StringComparison.OrdinalIgnoreCase))
            {
                // The comparison ignores case, so "nok" and "Nok" pass as well as "NOK".
                errorList.Add(new ValidationError(updateClientErrorLevel, "FiscalClient.CashRegister.CurrencyIsoCode must be NOK."));
            }

            // When Software is null, its Brand, Version and SoftwareCompany checks are skipped and
            // this one Error is reported instead.
            if (client.CashRegister.Software == null)
            {
                errorList.Add(new ValidationError(ErrorLevel.Error, "FiscalClient.CashRegister.Software must not be null."));
            }
            else
            {
                if (string.IsNullOrEmpty(client.CashRegister.Software.Brand))
                {
                    errorList.Add(new ValidationError(ErrorLevel.Error, "FiscalClient.CashRegister.Software.Brand must not be null or empty."));
                }
                else if (client.CashRegister.Software.Brand.Length > 100)
                {
                    errorList.Add(new ValidationError(updateClientErrorLevel, "FiscalClient.CashRegister.Software.Brand must not be longer than 100 characters."));
                }

                if (string.IsNullOrEmpty(client.CashRegister.Software.Version))
                {
                    errorList.Add(new ValidationError(ErrorLevel.Error, "FiscalClient.CashRegister.Software.Version must not be null or empty."));
                }
                else if (client.CashRegister.Software.Version.Length > 20)
                {
                    errorList.Add(new ValidationError(updateClientErrorLevel, "FiscalClient.CashRegister.Software.Version must not be longer than 20 characters."));
                }

                if (string.IsNullOrEmpty(client.CashRegister.Software.SoftwareCompany))
                {
                    errorList.Add(new ValidationError(ErrorLevel.Error, "FiscalClient.CashRegister.Software.SoftwareCompany must not be null or empty."));
                }
                else if (client.CashRegister.Software.SoftwareCompany.Length > 100)
                {
                    errorList.Add(new ValidationError(updateClientErrorLevel, "FiscalClient.CashRegister.Software.SoftwareCompany must not be longer than 100 characters."));
                }
            }
        }

        // Both addresses go through the same helper and add to the same list, each under its own
        // name prefix so the messages can be told apart.
        CheckSaftAddress(errorList, "FiscalClient.CompanyAddress", client.CompanyAddress, updateClientErrorLevel);
        CheckSaftAddress(errorList, "FiscalClient.StoreAddress", client.StoreAddress, updateClientErrorLevel);

        // Unlike the cash register fields, a missing company name uses updateClientErrorLevel, so
        // for an existing client it is only a Warning.
        if (string.IsNullOrEmpty(client.CompanyName))
        {
            errorList.Add(new ValidationError(updateClientErrorLevel, "FiscalClient.CompanyName must be set."));
        }
        else if (client.CompanyName.Length > 100)
        {
            errorList.Add(new ValidationError(updateClientErrorLevel, "FiscalClient.CompanyName must NOT be longer than 100 characters."));
        }

        if (string.IsNullOrEmpty(client.StoreNumber))
        {
            errorList.Add(new ValidationError(updateClientErrorLevel, "FiscalClient.StoreNumber must not be null or empty."));
        }

        if (string.IsNullOrEmpty(client.TerminalNumber))
        {
            errorList.Add(new ValidationError(updateClientErrorLevel, "FiscalClient.TerminalNumber must not be null or empty."));
        }

        // The combined check runs only when both values are present, so a missing one is reported
        // only by the checks above. For example, 60 + 40 = 100 characters is over 99 and is
        // reported, while 50 + 49 = 99 passes.
        if (!string.IsNullOrEmpty(client.StoreNumber) && !string.IsNullOrEmpty(client.TerminalNumber) && (client.StoreNumber.Length + client.TerminalNumber.Length) > 99)
        {
            errorList.Add(new ValidationError(updateClientErrorLevel, "(FiscalClient.StoreNumber + FiscalClient.TerminalNumber) must not be longer than 100 characters."));
        }

        // Any month outside 1 to 12, including the default of 0, is always an Error.
        if (client.FiscalYearStartMonth < 1 || client.FiscalYearStartMonth > 12)
        {
            errorList.Add(new ValidationError(ErrorLevel.Error, "Fiscal year start month must be between 1 and 12."));
        }

        // The is-not pattern also fails when the configuration is null, so both a missing
        // configuration and another country's configuration are reported here.
        if (client.FiscalModulImplementationConfiguration is not ClientConfigurationNorway)
        {
            errorList.Add(new ValidationError(ErrorLevel.Error, "Country specific configuration (ClientConfigurationNorway) not found."));
        }

        // An empty list means none of the checks fired. The caller receives warnings and errors
        // mixed together and must sort them by their ErrorLevel.
        return errorList;
    }

    /// <summary>
    /// Adds address problems to errorList and returns nothing. Missing fields are always Error,
    /// while over-long fields use tooLongErrorLevel, which the caller sets from isNewClient.
    /// </summary>
    private static void CheckSaftAddress(List<ValidationError> errorList, string objectName, NorleZo.Fiscalisation.Configuration.Address address, ErrorLevel tooLongErrorLevel)
    {
        // A null list or an empty name is a caller error, so it throws rather than producing a
        // message that has no prefix or nowhere to go.
        if (errorList == null)
        {
            throw new ArgumentNullException(nameof(errorList));
        }

        if (string.IsNullOrEmpty(objectName))
        {
            throw new ArgumentNullException(nameof(objectName));
        }

        // A null address gives one error and returns at once, so no per-field messages are added
        // for it.
        if (address == null)
        {
            errorList.Add(new ValidationError(ErrorLevel.Error, objectName + " must not be null."));
            return;
        }

        // The length limits are 100 for Street, 20 for StreetNumber, 50 for City and 20 for
        // PostalCode. A field over its limit, such as a 51-character City, is reported at
        // tooLongErrorLevel.
        if (string.IsNullOrEmpty(address.Street))
        {
            errorList.Add(new ValidationError(ErrorLevel.Error, objectName + ".Street must not be null."));
        }
        else if (address.Street.Length > 100)
        {
            errorList.Add(new ValidationError(tooLongErrorLevel, objectName + ".Street must not exceed length of 100 characters."));
        }

        if (string.IsNullOrEmpty(address.StreetNumber))
        {
            errorList.Add(new ValidationError(ErrorLevel.Error, objectName + ".StreetNumber must not be null."));
        }
        else if (address.StreetNumber.Length > 20)
        {
            errorList.Add(new ValidationError(tooLongErrorLevel, objectName + ".StreetNumber must not exceed length of 20 characters."));
        }

        if (string.IsNullOrEmpty(address.City))
        {
            errorList.Add(new ValidationError(ErrorLevel.Error, objectName + ".City must not be null."));
        }
        else if (address.City.Length > 50)
        {
            errorList.Add(new ValidationError(tooLongErrorLevel, objectName + ".City must not exceed length of 50 characters."));
        }

        if (string.IsNullOrEmpty(address.PostalCode))
        {
            errorList.Add(new ValidationError(ErrorLevel.Error, objectName + ".PostalCode must not be null."));
        }
        else if (address.PostalCode.Length > 20)
        {
            errorList.Add(new ValidationError(tooLongErrorLevel, objectName + ".PostalCode must not exceed length of 20 characters."));
        }
    }

    /// <summary>
    /// Lists the sectors this profile accepts. FiscalBusinessSectors below has one entry for each
    /// of them.
    /// </summary>
    public override List<BusinessSector> SupportedBusinessSectors =>
    [
        BusinessSector.Retail,
        BusinessSector.Hospitality,
    ];

    /// <summary>
    /// Each sector carries one legislation entry, and its Id restarts at 1, so an Id is only unique
    /// within its own sector's list.
    /// </summary>
    public override List<BusinessSectorData> FiscalBusinessSectors =>
    [
        new()
        {
            BusinessSector = BusinessSector.Retail,
            Remarks = "Retail POS-based sales registration under the Norwegian cash-register requirement.",
            Legislations = new List<BusinessSectorLegislations>
            {
                new ()
                {
                    Id = 1,
                    Description = "Kassasystemlova (LOV-2015-06-19-58) og Kassasystemforskrifta (FOR-2015-12-18-1616)"
                }
            }
        },
        new()
        {
            BusinessSector = BusinessSector.Hospitality,
            Remarks = "Hospitality POS-based sales registration under the Norwegian cash-register requirement.",
            Legislations = new List<BusinessSectorLegislations>
            {
                new ()
                {
                    Id = 1,
                    Description = "Kassasystemlova (LOV-2015-06-19-58) og Kassasystemforskrifta (FOR-2015-12-18-1616)"
                }
            }
        },
    ];
}
