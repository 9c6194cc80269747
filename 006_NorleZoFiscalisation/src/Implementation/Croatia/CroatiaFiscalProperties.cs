/*
 * Describes the Croatian fiscal module to its base class as a set of fixed property overrides:
 * supported and unsupported document, payment and business transaction types, environments,
 * platforms, company identification requirements, reprint and return rules, and number-format
 * regexes. Every list-valued getter builds a new list on each read, so a caller that changes a
 * returned list does not change what the next caller sees. The VAT definitions and the tax-free
 * VAT come from CroatiaValidation, and the client check hands part of its work to that class as
 * well. Client validation throws for a client that is not Croatian and otherwise returns a list of
 * errors and warnings.
 */
using System.Collections.ObjectModel;
using NorleZo.Common.Validation;
using NorleZo.Fiscalisation.Configuration;
using static NorleZo.Fiscalisation.Configuration.CompanyIdentification;
using NorleZo.Fiscalisation.Entities;
using NorleZo.Fiscalisation.Model.Document;
using System.Text.RegularExpressions;
using NorleZo.Fiscalisation.Model;

namespace NorleZo.Fiscalisation.Implementation.Croatia;
/// <summary>
/// The base class is closed over CroatianFiscalisationRequiredAttribute, the property-level
/// required marker defined for Croatia. The class declares no fields, so every member below is
/// recomputed on each read and any two instances report the same values.
/// </summary>
public class CroatiaFiscalProperties : FiscalCountryPropertiesBase<CroatianFiscalisationRequiredAttribute>
{
    /// <summary>
    /// The fiscal country associated with this configuration.
    /// </summary>
    public override FiscalCountry FiscalCountry => FiscalCountry.Croatia;

    /// <summary>
    /// Country module version
    /// </summary>
    public override Version CountryModuleVersion => new Version(1, 1, 6);

    /// <summary>
    /// Specifies the type of certification required, or whether certification is not necessary.
    /// </summary>
    public override CertificationType CertificationType => CertificationType.NotNecessary;

    /// <summary>
    /// Gets or sets the supported version of the Act on the fiscalisation of cash payments.
    /// </summary>
    public override string SupportedLegislation => "Act on the fiscalisation of cash payments (Zakon o fiskalizaciji u prometu gotovinom) 2.7";

    /// <summary>
    /// Gets a list of supported fiscal environments.
    /// </summary>
    public override List<FiscalModuleEnvironment> SupportedEnvironments => new List<FiscalModuleEnvironment>
    {
        FiscalModuleEnvironment.Local,
        FiscalModuleEnvironment.Cloud
    };

    /// <summary>
    /// Gets the list of supported platform types for this operation.
    /// </summary>
    public override List<PlatformType> SupportedPlatformTypes => new List<PlatformType>
    {
        PlatformType.Linux,
        PlatformType.Windows,
        PlatformType.Ios,
        PlatformType.Android
    };

    /// <summary>
    /// Gets the type of fiscalisation implementation to be used (e.g. offline, online or hybrid).
    /// </summary>
    public override FiscalisationType FiscalisationType => FiscalisationType.Online;

    /// <summary>
    /// Gets a value indicating whether the fiscal module supports a line-based fiscal interface workflow.
    /// </summary>
    public override bool FiscalLineInterface => false;

    /// <summary>
    /// Gets the list of fiscal document types that are considered part of a regulated fiscal process.
    /// </summary>
    public override List<DocumentType> FiscalDocumentTypes => new List<DocumentType>
    {
        DocumentType.Receipt,
        DocumentType.Invoice
    };

    /// <summary>
    /// Gets a list of document types that the current implementation supports.
    /// </summary>
    public override List<DocumentType> SupportedDocumentTypes => new List<DocumentType>
    {
        DocumentType.Receipt,
        DocumentType.EndOfDay,
        DocumentType.OpeningBalance,
        DocumentType.NullReceipt,
        DocumentType.Invoice,
        DocumentType.CashCheck,
        DocumentType.PayIn,
        DocumentType.PayOut,
        DocumentType.LongTermOrder,
        DocumentType.PreliminaryReceipt,
        DocumentType.CustomerOrder,
        DocumentType.DeliveryNote,
        DocumentType.Inventory,
        DocumentType.ProformaInvoice,
        DocumentType.AuditLog
    };

    /// <summary>
    /// Gets a list of not supported document types.
    /// </summary>
    public override List<DocumentType> NotSupportedDocumentTypes => new List<DocumentType>
    {
        DocumentType.MiscellaneousNonFiscal,
        DocumentType.PrintingReceipt,
        DocumentType.Purchase,
        DocumentType.PaymentReceipt
    };

    /// <summary>
    /// Gets the list of supported payment types.
    /// </summary>
    public override List<PaymentType> SupportedPaymentTypes => new List<PaymentType>
    {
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
    };

    /// <summary>
    /// Gets a list of payment types that are not supported.
    /// </summary>
    public override List<PaymentType> NotSupportedPaymentTypes => new List<PaymentType>
    {
        PaymentType.SinglePurposeVoucher
    };

    /// <inheritdoc />
    public override List<PaymentType> OverpaymentNotAllowed => new List<PaymentType>();

    /// <summary>
    /// Gets the list of supported business transaction types.
    /// </summary>
    public override List<BusinessTransactionType> SupportedBusinessTransactionTypes => new List<BusinessTransactionType>
    {
        BusinessTransactionType.PayIn,
        BusinessTransactionType.Revenue,
        BusinessTransactionType.MoneyTransfer,
        BusinessTransactionType.CashDifference,
        BusinessTransactionType.PayOut,
        BusinessTransactionType.MultiPurposeVoucher,
        BusinessTransactionType.SinglePurposeVoucher,
        BusinessTransactionType.DepositOnEmpties
    };

    /// <summary>
    /// Gets a list of business transaction types that are not supported.
    /// </summary>
    public override List<BusinessTransactionType> NotSupportedBusinessTransactionTypes => new List<BusinessTransactionType>
    {
        BusinessTransactionType.GrantGenuine,
        BusinessTransactionType.GrantUnreal,
        BusinessTransactionType.Deposit,
        BusinessTransactionType.Tip,
        BusinessTransactionType.CompanyTip,
        BusinessTransactionType.Discount
    };

    /// <summary>
    /// Gets a collection of supported VAT definitions.
    /// </summary>
    public override ReadOnlyCollection<Vat> SupportedVatDefinitions => CroatiaValidation.SupportedVatDefinitions;

    /// <inheritdoc />
    public override Dictionary<IdentificationType, CompanyIdentificationInformation> CompanyIdentification => new Dictionary<IdentificationType, CompanyIdentificationInformation>
    {
        { IdentificationType.VatNumber, new CompanyIdentificationInformation("PDV identifikacijski broj", MandatoryType.Optional, "") },
        { IdentificationType.BusinessIdenticationNumber, new CompanyIdentificationInformation("OIB", MandatoryType.Mandatory, "") },
    };

    /// <inheritdoc />
    public override bool CustomerDisplayMandatory => false;

    /// <inheritdoc />
    public override bool TerminalSlaveSupported => true;

    /// <inheritdoc />
    public override bool AuditLogMandatory => false;

    /// <inheritdoc />
    public override bool MustRecordDocumentReprint => false;
    /// <inheritdoc />
    public override ReceiptDomain ReprintAllowedDomain => ReceiptDomain.All;
    /// <inheritdoc />
    public override bool MustSendClosingPerDay => false;

    /// <inheritdoc />
    public override int MaximumHourIntervalForClosing => -1;

    /// <inheritdoc />
    public override ReturnAndSaleBehavior ReturnAndSaleBehavior => ReturnAndSaleBehavior.OneReceiptAllowed;

    /// <summary>
    /// Gets the receipt domain allowed for return operations.
    /// </summary>
    public override ReceiptDomain ReturnDomainAllowed => ReceiptDomain.All;

    /// <summary>
    /// Gets or sets the behavior for return references in financial transactions.
    /// </summary>
    public override ReturnReferenceBehavior ReturnReferenceBehavior => ReturnReferenceBehavior.Multiple;

    /// <inheritdoc />
    public override bool PrintFiscalDocumentNumber => false;

    /// <inheritdoc />
    public override string GetCloudArchiveAccessLicense => "CloudArchiveHR";

    /// <inheritdoc />
    public override Vat TaxFreeVat => CroatiaValidation.SupportedVatDefinitions.First(f => f.VatIdentification == 5);

    /// <inheritdoc />
    public override string? RequiredTimeZone => null;

    /// <inheritdoc />
    public override bool SurchargesPossible => true;

    /// <inheritdoc />
    public override bool TrainingModeAllowed => false;

    /// <inheritdoc />
    public override bool AdditionalTaxesMayApply => true;

    /// <inheritdoc />
    public override string StoreNumberValidCharsRegex => "^\\w{1,20}$";

    /// <inheritdoc />
    public override string TerminalNumberValidCharsRegex => "^\\d{1,20}$";

    /// <summary>
    /// Argument problems throw: a null client, a client of another country, or a configuration that
    /// is not ClientConfigurationCroatia. Data problems are collected instead. A malformed tax
    /// number is an Error and a missing business sector only a Warning, so the caller gets all
    /// findings together rather than stopping at the first.
    /// </summary>
    protected override List<ValidationError> ValidateClientImplementation(FiscalClient client, bool isNewClient)
    {
        // This check has to come first because every following line dereferences client.
        if (client == null) throw new ArgumentNullException(nameof(client));
        // The country is checked before the configuration type, so a client of another country is
        // reported as such even if its configuration type also does not match.
        if (client.FiscalCountry != FiscalCountry.Croatia)
        {
            throw new ArgumentException("Client is not a croatian client.");
        }

        // The type pattern accepts only a ClientConfigurationCroatia instance. A null
        // configuration fails the pattern and throws as well.
        if (client.FiscalModulImplementationConfiguration is not ClientConfigurationCroatia clientConfig)
        {
            throw new ArgumentException("Client is not a croatian client configuration.");
        }

        // Starts empty, so a fully valid client yields an empty list rather than null.
        List<ValidationError> ret = [];
        // A null or empty tax number skips the format check entirely; this block adds nothing for
        // it.
        if (!string.IsNullOrEmpty(client.CompanyTaxNumber))
        {
            // The format check is bypassed when the number starts with TEST_ or the client is
            // flagged TestClient. For example, 12345678901 passes; the ten digits 1234567890 on a
            // normal client add the error; the same ten digits on a TestClient add nothing here.
            // The ?? fallback never applies, because the enclosing check already rules out null.
            if (!Regex.IsMatch(client.CompanyTaxNumber ?? "", "^\\d{11,11}$") && !client.CompanyTaxNumber.StartsWith("TEST_") && !client.TestClient)
            {
                ret.Add(new ValidationError(ErrorLevel.Error, "Fiscal client tax number must be exact 11 digits.", ""));
            }
        }

        // Runs for every client, including one with an empty tax number or one that already failed
        // the format check above. Its findings are appended after any from that check.
        ret.AddRange(CroatiaValidation.ValidateFiscalClientTaxNumber(client));

        // Reported at Warning level, unlike the tax number format problem, so a caller can tell
        // the two kinds apart by ErrorLevel.
        if (!client.BusinessSector.HasValue)
        {
            ret.Add(new ValidationError(ErrorLevel.Warning, "Fiscal client business sector is mandatory, please add for future versions.", ""));
        }

        return ret;
    }

    /// <summary>
    /// Lists seven sectors, and each also has an entry in FiscalBusinessSectors below. Adding a
    /// sector here means adding its legislation data there so the two lists keep matching.
    /// </summary>
    public override List<BusinessSector> SupportedBusinessSectors => [
        BusinessSector.Retail,
        BusinessSector.Hospitality,
        BusinessSector.PersonTransport,
        BusinessSector.ECharging,
        BusinessSector.Parking,
        BusinessSector.VendingMachines,
        BusinessSector.GasStation,
    ];

    /// <summary>
    /// Holds per-sector regulatory data in the same order as SupportedBusinessSectors. Every entry
    /// cites the same act with legislation Id 1, and only PersonTransport has Remarks. The nullable
    /// return type allows null, but this override always returns a populated list.
    /// </summary>
    public override List<BusinessSectorData>? FiscalBusinessSectors => [
      new BusinessSectorData
      {
          // The BusinessSector value is what links each entry to its member in
          // SupportedBusinessSectors.
          BusinessSector = BusinessSector.Retail,
          Remarks = null,
          Legislations =
          [
              new BusinessSectorLegislations
              {
                  // Each sector's Legislations list holds exactly this one entry, so Id 1 is the
                  // only Id within each list.
                  Id = 1,
                  Description = "Zakon o fiskalizaciji u prometu gotovinom (NN 133/12, 115/16, 106/18, 121/19, 138/20, 114/23)"
              }]
      },
            new BusinessSectorData
            {
                BusinessSector = BusinessSector.Hospitality,
                Remarks = null,
                Legislations =
                [
                    new BusinessSectorLegislations
                    {
                        Id = 1,
                        Description = "Zakon o fiskalizaciji u prometu gotovinom (NN 133/12, 115/16, 106/18, 121/19, 138/20, 114/23)"
                    }]
            },
            new BusinessSectorData
            {
                BusinessSector = BusinessSector.PersonTransport,
                Remarks = "Passenger transport tickets, tolls, utilities and communication services follow separate ticketing, billing or sector-documentation routes.",
                Legislations =
                [
                    new BusinessSectorLegislations
                    {
                        // PersonTransport is the one sector whose Remarks are filled, and its
                        // legislation entry is identical to the others.
                        Id = 1,
                        Description = "Zakon o fiskalizaciji u prometu gotovinom (NN 133/12, 115/16, 106/18, 121/19, 138/20, 114/23)"
                    }]
            },
            new BusinessSectorData
            {
                BusinessSector = BusinessSector.ECharging,
                Remarks = null,
                Legislations =
                [
                    new BusinessSectorLegislations
                    {
                        Id = 1,
                        Description = "Zakon o fiskalizaciji u prometu gotovinom (NN 133/12, 115/16, 106/18, 121/19, 138/20, 114/23)"
                    }]
            },
            new BusinessSectorData
            {
                BusinessSector = BusinessSector.Parking,
                Remarks = null,
                Legislations =
                [
                    new BusinessSectorLegislations
                    {
                        Id = 1,
                        Description = "Zakon o fiskalizaciji u prometu gotovinom (NN 133/12, 115/16, 106/18, 121/19, 138/20, 114/23)"
                    }]
            },
            new BusinessSectorData
            {
                BusinessSector = BusinessSector.VendingMachines,
                Remarks = null,
                Legislations =
                [
                    new BusinessSectorLegislations
                    {
                        Id = 1,
                        Description = "Zakon o fiskalizaciji u prometu gotovinom (NN 133/12, 115/16, 106/18, 121/19, 138/20, 114/23)"
                    }]
            },
            new BusinessSectorData
            {
                BusinessSector = BusinessSector.GasStation,
                Remarks = null,
                Legislations =
                   [
                       new BusinessSectorLegislations
                       {
                           // GasStation closes the list. Like the other six sectors, it has a
                           // single legislation entry with Id 1 and the same act description.
                           Id = 1,
                           Description = "Zakon o fiskalizaciji u prometu gotovinom (NN 133/12, 115/16, 106/18, 121/19, 138/20, 114/23)"
                       }]
            }
];
}
