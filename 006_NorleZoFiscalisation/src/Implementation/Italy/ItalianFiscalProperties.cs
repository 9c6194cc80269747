using System.Collections.ObjectModel;
using System.ComponentModel.DataAnnotations;
using Newtonsoft.Json;
using NorleZo.Common.Validation;
using NorleZo.Fiscalisation.Configuration;
using NorleZo.Fiscalisation.Entities;
using NorleZo.Fiscalisation.Implementation.Italy;
using NorleZo.Fiscalisation.Implementation.Italy.Printer;
using NorleZo.Fiscalisation.Model;
using NorleZo.Fiscalisation.Model.Document;

namespace NorleZo.Fiscalisation.Implementation.Italy;

/// <summary>
/// Fiscalisation configuration for Italy.
/// Server and Client.
/// </summary>
public class ItalianFiscalProperties : FiscalCountryPropertiesBase<ItalianFiscalisationRequiredAttribute>
{
    /// <summary>
    /// Shared message for the validation error raised when the fiscalisation type is not Printer.
    /// </summary>
    [JsonIgnore]
    public const string ONLYPRINTERFISCALISATIONSUPPORTED = "Other fiscalisation type then printer not supported.";

    /// <summary>
    /// Fiscal Country
    /// </summary>
    public override FiscalCountry FiscalCountry => FiscalCountry.Italy;

    /// <summary>
    /// Version of this class dll
    /// </summary>
    public override Version CountryModuleVersion => new Version(1, 1, 13);

    /// <summary>
    /// The certification type
    /// </summary>
    public override CertificationType CertificationType => CertificationType.NotNecessary;

    /// <summary>
    /// The supported legislation
    /// </summary>
    public override string SupportedLegislation => "Registratore Telematico Epson communication protocol 8.1";

    /// <summary>
    /// supported platforms
    /// </summary>
    public override List<PlatformType> SupportedPlatformTypes => new() { PlatformType.Linux, PlatformType.Windows, PlatformType.Ios, PlatformType.Android };

    /// <summary>
    /// The fiscalisation type
    /// </summary>
    public override FiscalisationType FiscalisationType => FiscalisationType.FiscalPrinter;

    /// <summary>
    /// Uses fiscal line interface
    /// </summary>
    public override bool FiscalLineInterface => false;

    /// <summary>
    /// Entity parameter name under which the printer address is stored; renaming it changes the key
    /// that existing entities are read by.
    /// </summary>
    public const string EpsonPrinterIpParameterName = "ipaddress";

    /// <summary>
    /// Entity parameter name for the item serial print setting; the same renaming rule as the
    /// address parameter applies.
    /// </summary>
    public const string EpsonPrinterPrintItemSerialParameterName = "printSerial";

    /// <summary>
    /// Returns a list of document types to document number mapping, that are legally required from the printer itself.
    /// E.g. Z-Reports or X-Reports (end of day and middle of day are different fiscal document types
    /// These Document types must be send to the printer with fiscalization
    /// </summary>
    public override List<DocumentType> FiscalDocumentTypes => new List<DocumentType> { DocumentType.Receipt };

    /// <summary>
    /// List of supported document types
    /// </summary>
    public override List<DocumentType> SupportedDocumentTypes => new List<DocumentType> { DocumentType.Receipt, DocumentType.EndOfDay, DocumentType.OpeningBalance, DocumentType.NullReceipt, DocumentType.PayIn, DocumentType.PayOut, DocumentType.Invoice, DocumentType.CashCheck, DocumentType.PrintingReceipt, DocumentType.AuditLog };

    /// <summary>
    /// List of explicitly not supported document types.
    /// All not supported document types, should be written down here.
    /// This helps during development of not supported features
    /// </summary>
    public override List<DocumentType> NotSupportedDocumentTypes => new List<DocumentType> { DocumentType.LongTermOrder, DocumentType.PreliminaryReceipt, DocumentType.CustomerOrder, DocumentType.DeliveryNote, DocumentType.Inventory, DocumentType.ProformaInvoice, DocumentType.Purchase, DocumentType.MiscellaneousNonFiscal, DocumentType.PaymentReceipt };

    /// <summary>
    /// List of supported payment types
    /// </summary>
    public override List<PaymentType> SupportedPaymentTypes => new List<PaymentType> { PaymentType.Crypto, PaymentType.BankAccount, PaymentType.Cash, PaymentType.Cheque, PaymentType.CreditCard, PaymentType.CreditNote, PaymentType.Deposit, PaymentType.EcCard, PaymentType.CustomerCard, PaymentType.MobilePhoneApps, PaymentType.MultiPurposeVoucher, PaymentType.NoCash, PaymentType.None, PaymentType.Loyalty, PaymentType.PaymentProvider };

    /// <summary>
    /// List of explicitly not supported payment types.
    /// </summary>
    public override List<PaymentType> NotSupportedPaymentTypes => new() { PaymentType.SinglePurposeVoucher };

    /// <summary>
    /// Payment types overpayment is not allowed.
    /// </summary>
    public override List<PaymentType> OverpaymentNotAllowed => new() { PaymentType.MultiPurposeVoucher };

    /// <summary>
    /// This list and the NotSupportedBusinessTransactionTypes list share no entries; keep each
    /// transaction type in at most one of them.
    /// </summary>
    public override List<BusinessTransactionType> SupportedBusinessTransactionTypes => new() { BusinessTransactionType.Revenue, BusinessTransactionType.MoneyTransfer, BusinessTransactionType.CashDifference, BusinessTransactionType.PayIn, BusinessTransactionType.PayOut, BusinessTransactionType.SinglePurposeVoucher, BusinessTransactionType.Deposit, BusinessTransactionType.MultiPurposeVoucher };


    /// <summary>
    /// Transaction types that are rejected explicitly rather than left unlisted.
    /// </summary>
    public override List<BusinessTransactionType> NotSupportedBusinessTransactionTypes => new List<BusinessTransactionType>() { BusinessTransactionType.GrantGenuine, BusinessTransactionType.GrantUnreal, BusinessTransactionType.Tip, BusinessTransactionType.CompanyTip, BusinessTransactionType.DepositOnEmpties, BusinessTransactionType.Discount };


    /// <summary>
    /// Supported vat definitions against which all items are validated
    /// </summary>
    public override ReadOnlyCollection<Vat> SupportedVatDefinitions => ItalianValidation.SupportedVatDefinitions;

    /// <summary>
    /// The VAT number is the only company identification and it is mandatory.
    /// </summary>
    public override Dictionary<CompanyIdentification.IdentificationType, CompanyIdentificationInformation> CompanyIdentification => new Dictionary<CompanyIdentification.IdentificationType, CompanyIdentificationInformation> { 
        { NorleZo.Fiscalisation.Configuration.CompanyIdentification.IdentificationType.VatNumber, new CompanyIdentificationInformation("Numero Partita I.V.A.", MandatoryType.Mandatory, "") } 
    };

    /// <summary>
    /// Customer display
    /// </summary>
    public override bool CustomerDisplayMandatory => false;

    /// <summary>
    /// Slave terminals may fiscalise through this implementation.
    /// </summary>
    public override bool TerminalSlaveSupported => true;


    /// <summary>
    /// An audit log is optional here, although AuditLog is still listed as a supported document
    /// type.
    /// </summary>
    public override bool AuditLogMandatory => false;

    /// <summary>
    /// A reprint does not have to be recorded as a document of its own.
    /// </summary>
    public override bool MustRecordDocumentReprint => false;

    /// <summary>
    /// Reprint may be standalone or on supported entry
    /// </summary>
    public override ReceiptDomain ReprintAllowedDomain => ReceiptDomain.Terminal;

    /// <summary>
    /// Indicates whether the implementation has to send a mid day closing (active only for spain)
    /// </summary>
    public override bool MustSendClosingPerDay => false;

    /// <summary>
    /// Indicates that only a block of receipts may be sent (active only for spain)
    /// </summary>
    public override int MaximumHourIntervalForClosing => -1;

    public override ReturnAndSaleBehavior ReturnAndSaleBehavior => ReturnAndSaleBehavior.MultiReceipt;

    /// <summary>
    /// Should equal to ReceiptDomain.All
    /// </summary>
    public override ReceiptDomain ReturnDomainAllowed => ReceiptDomain.All;

    /// <summary>
    /// Return reference behavior
    /// </summary>
    public override ReturnReferenceBehavior ReturnReferenceBehavior => ReturnReferenceBehavior.Multiple;

    /// <summary>
    /// Document number should be displayed on the receipt printout
    /// </summary>
    public override bool PrintFiscalDocumentNumber => false;

    /// <summary>
    /// License name checked before Z-reports are uploaded to the cloud archive; it must match the
    /// name the license is issued under.
    /// </summary>
    public override string GetCloudArchiveAccessLicense => "CloudArchiveIT";

    /// <summary>
    /// First throws InvalidOperationException if no supported VAT definition has VatIdentification
    /// 5. The lookup runs again on every access.
    /// </summary>
    public override Model.Vat TaxFreeVat => ItalianValidation.SupportedVatDefinitions.First(f => f.VatIdentification == 5);

    /// <summary>
    /// Null means no particular time zone is required for clients.
    /// </summary>
    public override string RequiredTimeZone => null;

    /// <summary>
    /// Both parameters are optional. A new list is built on every access, so a caller changing it
    /// does not affect other callers.
    /// </summary>
    public override List<EntityParameterInfo> EntityParameters => new() {
        { new EntityParameterInfo() { Caption = EpsonPrinterIpParameterName, Name = EpsonPrinterIpParameterName, Required = false  }},
        { new EntityParameterInfo() { Caption = EpsonPrinterPrintItemSerialParameterName, Name = EpsonPrinterPrintItemSerialParameterName, Required = false  }},
    };

    /// <summary>
    /// Surcharges are possible
    /// </summary>
    public override bool SurchargesPossible => true;
    
    /// <summary>
    /// Clients cannot be switched into training mode.
    /// </summary>
    public override bool TrainingModeAllowed => false;


    /// <inheritdoc/>
    public override bool AdditionalTaxesMayApply => false;

    /// <summary>
    /// Supported hardware versions
    /// </summary>
    public List<Entities.HardwareVersionInfo> SupportedHardwareVersions => new List<Entities.HardwareVersionInfo>() {
            new Entities.HardwareVersionInfo() { ModelIdentifier = "Epson_FP81", SupportedFirmwareVersions = new List<string>(), SupportedPlatformTypes = new List<PlatformType>() { PlatformType.Linux, PlatformType.Windows, PlatformType.Android, PlatformType.Ios  }, NoVersionCheck = true },
            new Entities.HardwareVersionInfo() { ModelIdentifier = "Epson_FP81II", SupportedFirmwareVersions = new List<string>(), SupportedPlatformTypes = new List<PlatformType>() { PlatformType.Linux, PlatformType.Windows, PlatformType.Android, PlatformType.Ios  }, NoVersionCheck = true },
            new Entities.HardwareVersionInfo() { ModelIdentifier = "Epson_FP90II", SupportedFirmwareVersions = new List<string>(), SupportedPlatformTypes = new List<PlatformType>() { PlatformType.Linux, PlatformType.Windows, PlatformType.Android, PlatformType.Ios  }, NoVersionCheck = true },
            new Entities.HardwareVersionInfo() { ModelIdentifier = "Epson_FP90III", SupportedFirmwareVersions = new List<string>(), SupportedPlatformTypes = new List<PlatformType>() { PlatformType.Linux, PlatformType.Windows, PlatformType.Android, PlatformType.Ios  }, NoVersionCheck = true },
    };

    /// <inheritdoc/>
    public override List<BusinessSector> SupportedBusinessSectors => new List<BusinessSector>() { BusinessSector.Retail, BusinessSector.Hospitality, BusinessSector.PersonTransport, BusinessSector.ECharging, BusinessSector.Parking, BusinessSector.VendingMachines, BusinessSector.GasStation };

    /// <inheritdoc/>
    public override List<BusinessSectorData> FiscalBusinessSectors => new List<BusinessSectorData>() {
            new BusinessSectorData() { BusinessSector = BusinessSector.Retail, Remarks = null, Legislations = new List<BusinessSectorLegislations>() { new BusinessSectorLegislations() { Id = 1, Description = "D.Lgs. 5 agosto 2015, n. 127; D.Lgs. 8 gennaio 2024, n. 1" } } },
            new BusinessSectorData() { BusinessSector = BusinessSector.Hospitality, Remarks = null, Legislations = new List<BusinessSectorLegislations>() { new BusinessSectorLegislations() { Id = 1, Description = "D.Lgs. 5 agosto 2015, n. 127; D.Lgs. 8 gennaio 2024, n. 1" } } },
            new BusinessSectorData() { BusinessSector = BusinessSector.PersonTransport, Remarks = null, Legislations = new List<BusinessSectorLegislations>() { new BusinessSectorLegislations() { Id = 1, Description = "D.Lgs. 5 agosto 2015, n. 127; D.Lgs. 8 gennaio 2024, n. 1" } } },
            new BusinessSectorData() { BusinessSector = BusinessSector.ECharging, Remarks = null, Legislations = new List<BusinessSectorLegislations>() { new BusinessSectorLegislations() { Id = 1, Description = "D.Lgs. 5 agosto 2015, n. 127; D.Lgs. 8 gennaio 2024, n. 1" } } },
            new BusinessSectorData() { BusinessSector = BusinessSector.Parking, Remarks = null, Legislations = new List<BusinessSectorLegislations>() { new BusinessSectorLegislations() { Id = 1, Description = "D.Lgs. 5 agosto 2015, n. 127; D.Lgs. 8 gennaio 2024, n. 1" } } },
            new BusinessSectorData() { BusinessSector = BusinessSector.VendingMachines, Remarks = null, Legislations = new List<BusinessSectorLegislations>() { new BusinessSectorLegislations() { Id = 1, Description = "D.Lgs. 5 agosto 2015, n. 127; D.Lgs. 8 gennaio 2024, n. 1" } } },
            new BusinessSectorData() { BusinessSector = BusinessSector.GasStation, Remarks = null, Legislations = new List<BusinessSectorLegislations>() { new BusinessSectorLegislations() { Id = 1, Description = "D.Lgs. 5 agosto 2015, n. 127; D.Lgs. 8 gennaio 2024, n. 1" } } },
    };


    /// <inheritdoc/>
    public override Nullable<bool> PrinterSupportsAdditionalHeader => true;

    /// <inheritdoc/>
    public override Nullable<bool> PrinterSupportsAdditionalFooter => true;

    /// <inheritdoc/>
    public override Nullable<bool> PrinterSupportsPrintCardData => true;

    /// <inheritdoc/>
    public override Nullable<bool> PrinterSupportsCouponData => true;

    /// <inheritdoc/>
    public override Nullable<bool> PrinterSupportsCouponDataGraphic => true;

    /// <inheritdoc/>
    public override Nullable<bool> PrinterSupportsBarcode => true;

    /// <inheritdoc/>
    public override Nullable<bool> PrinterSupportsPositionGraphics => false;



    /// <summary>
    /// Validate the client implementation
    /// </summary>
    protected override List<ValidationError> ValidateClientImplementation(FiscalClient client, bool isNewClient)
    {
        // Guard checks throw instead of returning a validation error, because a missing or
        // non-Italian client is a caller error, not a configuration error.
        if (client == null) throw new ArgumentNullException("client");
        if (client.FiscalCountry != FiscalCountry.Italy) throw new ArgumentException("Client is not an italian client.");
        List<ValidationError> result = new List<ValidationError>();

        // The cast yields null both when no configuration is set and when it belongs to another
        // country, and both cases produce the same error.
        ClientConfigurationItaly? clientConfiguration = client.FiscalModulImplementationConfiguration as ClientConfigurationItaly;
        if (clientConfiguration == null)
        {
            result.Add(new ValidationError(ErrorLevel.Error, "Client configuration for spain not set.", ""));
        }
        else
        {
            // Every type other than Printer is rejected, and validation continues so that all
            // errors are collected.
            if (clientConfiguration.FiscalisationTypeItaly != FiscalisationTypeItaly.Printer)
            {
                result.Add(new ValidationError(ErrorLevel.Error, ONLYPRINTERFISCALISATIONSUPPORTED, ""));
            }
            // This check applies only to printer clients, so a non-printer client gets just the
            // type error, not this one as well.
            if (clientConfiguration.FiscalisationTypeItaly == FiscalisationTypeItaly.Printer && clientConfiguration.PrinterConfiguration == null)
            {
                result.Add(new ValidationError(ErrorLevel.Error, $"Printer configuration object missing", ""));
            }
        }

        // An empty list means the client configuration is valid.
        return result;
    }
}
