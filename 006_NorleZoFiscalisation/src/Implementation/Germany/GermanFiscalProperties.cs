/*
 * Describes the German fiscal module to the shared framework through fixed overrides. These cover
 * supported documents, transactions, payments, VAT rates, platforms, legal forms and business
 * sectors, plus the parameters a client entity may carry. ValidateClientImplementation is the only
 * logic: it rejects null or non-German clients by throwing. Otherwise it gathers every data
 * problem into one list instead of stopping at the first. It checks company identification first,
 * then the cash register, company address and store address. Last, it checks each configured TSE
 * through ValidateTseDriver, which combines driver-declared required parameters with
 * driver-specific limits.
 */
using NorleZo.Fiscalisation.Configuration;
using System.Collections.ObjectModel;
using NorleZo.Common.Validation;
using static NorleZo.Fiscalisation.Configuration.CompanyIdentification;
using NorleZo.Fiscalisation.Entities;
using NorleZo.Fiscalisation.Implementation.Germany.Tse;
using NorleZo.Fiscalisation.Model;
using NorleZo.Fiscalisation.Model.Document;

namespace NorleZo.Fiscalisation.Implementation.Germany;

/// <summary>
/// Country properties for Germany; the generic argument ties this class to
/// GermanFiscalisationRequiredAttribute for the base class.
/// </summary>
public class GermanFiscalProperties : FiscalCountryPropertiesBase<GermanFiscalisationRequiredAttribute>
{
    /// <summary>
    /// Names of optional per-entity parameters; EntityParameters uses each constant as both Caption
    /// and Name, so a lookup by the constant matches the declared parameter.
    /// </summary>
    public const string FISKALY_SUBMISSION_LIVE_API_KEY = "FiskalySubmission_Live_ApiKey";
    public const string FISKALY_SUBMISSION_LIVE_API_SECRET = "FiskalySubmission_Live_ApiSecret";
    public const string FISKALY_SUBMISSION_TEST_API_KEY = "FiskalySubmission_Test_ApiKey";
    public const string FISKALY_SUBMISSION_TEST_API_SECRET = "FiskalySubmission_Test_ApiSecret";

    public override FiscalCountry FiscalCountry => FiscalCountry.Germany;
    public override Version CountryModuleVersion => new Version(1, 0, 33);
    public override CertificationType CertificationType => CertificationType.NotNecessary;
    public override string SupportedLegislation => "KassenSichV DSFinV-K 2.4";
    public override List<PlatformType> SupportedPlatformTypes => [PlatformType.Linux, PlatformType.Windows, PlatformType.Ios, PlatformType.Android];
    public override FiscalisationType FiscalisationType => FiscalisationType.Signature;
    public override bool FiscalLineInterface => false;
    public override bool MustSendClosingPerDay => true;
    public override int MaximumHourIntervalForClosing => -1;
    public override ReturnAndSaleBehavior ReturnAndSaleBehavior => ReturnAndSaleBehavior.OneReceiptAllowed;
    public override ReceiptDomain ReturnDomainAllowed => ReceiptDomain.All;
    public override ReturnReferenceBehavior ReturnReferenceBehavior => ReturnReferenceBehavior.Multiple;
    public override bool PrintFiscalDocumentNumber => false;

    /// <summary>
    /// Builds a fresh list on every access, so a caller that adds or removes entries cannot change
    /// what the next caller sees.
    /// </summary>
    public static List<DocumentType> SupportedDocumentTypesList
    {
        get
        {
            var supportedDocumentTypes = new List<DocumentType>
            {
                DocumentType.Receipt,
                DocumentType.PayIn,
                DocumentType.OpeningBalance,
                DocumentType.PayOut,
                DocumentType.LongTermOrder,
                DocumentType.NullReceipt
            };

            // EndOfDay and AuditLog are added after the initializer, giving eight types in all.
            supportedDocumentTypes.Add(DocumentType.EndOfDay);
            supportedDocumentTypes.Add(DocumentType.AuditLog);
            return supportedDocumentTypes;
        }
    }

    /// <summary>
    /// Fiscal and supported document types are the same set here; SupportedDocumentTypes copies it
    /// again with ToList, so each property hands out its own instance.
    /// </summary>
    public override List<DocumentType> FiscalDocumentTypes => SupportedDocumentTypesList;

    public override List<FiscalModuleEnvironment> SupportedEnvironments
    {
        get { return [FiscalModuleEnvironment.Local, FiscalModuleEnvironment.Cloud]; }
    }

    public override List<DocumentType> SupportedDocumentTypes => FiscalDocumentTypes.ToList();

    /// <summary>
    /// None of these types appears in the supported list.
    /// </summary>
    public override List<DocumentType> NotSupportedDocumentTypes
    {
        get
        {
            return
            [
                DocumentType.MiscellaneousNonFiscal,
                DocumentType.Invoice,
                DocumentType.DeliveryNote,
                DocumentType.ProformaInvoice,
                DocumentType.CustomerOrder,
                DocumentType.Inventory,
                DocumentType.Purchase,
                DocumentType.PreliminaryReceipt,
                DocumentType.CashCheck,
                DocumentType.PrintingReceipt,
                DocumentType.PaymentReceipt
            ];
        }
    }

    /// <summary>
    /// Every property built with a collection expression returns a new list per access, so edits by
    /// a caller are not kept.
    /// </summary>
    public override List<BusinessTransactionType> SupportedBusinessTransactionTypes
    {
        get
        {
            return
            [
                BusinessTransactionType.MoneyTransfer,
                BusinessTransactionType.PayIn,
                BusinessTransactionType.PayOut,
                BusinessTransactionType.CashDifference,
                BusinessTransactionType.Revenue,
                BusinessTransactionType.Tip,
                BusinessTransactionType.CompanyTip,
                BusinessTransactionType.GrantGenuine,
                BusinessTransactionType.GrantUnreal,
                BusinessTransactionType.DepositOnEmpties,
                BusinessTransactionType.Deposit,
                BusinessTransactionType.MultiPurposeVoucher,
                BusinessTransactionType.SinglePurposeVoucher,
                BusinessTransactionType.Discount
            ];
        }
    }

    /// <summary>
    /// Empty rather than null, so callers can enumerate it without a null check.
    /// </summary>
    public override List<BusinessTransactionType> NotSupportedBusinessTransactionTypes => [];

    /// <summary>
    /// The VAT table is shared with GermanyValidation, and TaxFreeVat below picks its entry from
    /// that same table.
    /// </summary>
    public override ReadOnlyCollection<Vat> SupportedVatDefinitions => GermanyValidation.SupportedVatDefinitions;

    public override List<PaymentType> SupportedPaymentTypes
    {
        get
        {
            return
            [
                PaymentType.Cash,
                PaymentType.EcCard,
                PaymentType.PaymentProvider,
                PaymentType.MultiPurposeVoucher,
                PaymentType.CreditCard,
                PaymentType.NoCash,
                PaymentType.None,
                PaymentType.BankAccount,
                PaymentType.Cheque,
                PaymentType.MobilePhoneApps,
                PaymentType.CustomerCard,
                PaymentType.Loyalty,
                PaymentType.Crypto,
                PaymentType.Deposit
            ];
        }
    }

    public override List<PaymentType> NotSupportedPaymentTypes
    {
        // These two payment types are absent from SupportedPaymentTypes.
        get { return [PaymentType.CreditNote, PaymentType.SinglePurposeVoucher]; }
    }

    public override List<PaymentType> OverpaymentNotAllowed => [];

    /// <summary>
    /// VatNumber and TaxNumber are both marked mandatory here, yet ValidateClientImplementation
    /// accepts a client that carries either one of them.
    /// </summary>
    public override Dictionary<CompanyIdentification.IdentificationType, CompanyIdentificationInformation> CompanyIdentification
    {
        get
        {
            return new Dictionary<CompanyIdentification.IdentificationType, CompanyIdentificationInformation>
            {
                { IdentificationType.VatNumber, new CompanyIdentificationInformation("USt-IdNr.", MandatoryType.Mandatory, "") },
                { IdentificationType.TaxNumber, new CompanyIdentificationInformation("Steuernummer", MandatoryType.Mandatory, "") },
                { IdentificationType.GlnNumber, new CompanyIdentificationInformation("GLN Nummer", MandatoryType.Optional, "") },
                { IdentificationType.BusinessIdenticationNumber, new CompanyIdentificationInformation("Wirtschaftsidentifikationsnummer", MandatoryType.Optional, "") }
            };
        }
    }

    public override bool CustomerDisplayMandatory => false;
    public override bool TerminalSlaveSupported => true;
    public override bool AuditLogMandatory => false;
    public override bool MustRecordDocumentReprint => false;
    public override ReceiptDomain ReprintAllowedDomain => ReceiptDomain.All;
    public override string GetCloudArchiveAccessLicense => "CloudArchiveDE";
    public override string RequiredTimeZone => null;
    public override bool SurchargesPossible => true;
    public override bool TrainingModeAllowed => true;
    public override bool AdditionalTaxesMayApply => false;

    /// <summary>
    /// The hardware entry is narrower than SupportedPlatformTypes. It lists two firmware versions
    /// and only Windows and Linux, not iOS and Android.
    /// </summary>
    public override List<HardwareVersionInfo> SupportedHardwareVersions =>
    [
        new HardwareVersionInfo
        {
            ModelIdentifier = "Swissbit TSE",
            SupportedFirmwareVersions = ["1.0.0", "1.1.0"],
            SupportedPlatformTypes = [PlatformType.Windows, PlatformType.Linux],
            NoVersionCheck = false
        }
    ];

    /// <summary>
    /// Argument problems throw, while data problems become ValidationError entries with
    /// ErrorLevel.Error and an empty third argument. A client can therefore come back with several
    /// errors at once, and an empty list means every check passed.
    /// </summary>
    protected override List<ValidationError> ValidateClientImplementation(FiscalClient client, bool isNewClient)
    {
        if (client == null)
        {
            throw new ArgumentNullException(nameof(client));
        }

        // A client from another country throws here rather than returning an error, so it never
        // reaches the German-specific rules.
        if (client.FiscalCountry != FiscalCountry.Germany)
        {
            throw new ArgumentException("Client is not a german client.");
        }

        var errorList = new List<ValidationError>();

        if (client.UniqueClientId == Guid.Empty)
        {
            errorList.Add(new ValidationError(ErrorLevel.Error, "FiscalClient.UniqueClientId is not set", ""));
        }

        // Both number fields are checked for the same two separator characters; each field that
        // contains either one adds a single error.
        if (client.StoreNumber.Contains("/") || client.StoreNumber.Contains("_"))
        {
            errorList.Add(new ValidationError(ErrorLevel.Error, "Store number must not contain '/' or '_'.", ""));
        }

        if (client.TerminalNumber.Contains("/") || client.TerminalNumber.Contains("_"))
        {
            errorList.Add(new ValidationError(ErrorLevel.Error, "Terminal number must not contain '/' or '_'.", ""));
        }

        // The length pattern rejects an empty name (length 0) and anything over 60. A 61-character
        // company name adds one error.
        if (client.CompanyName.Length is < 1 or > 60)
        {
            errorList.Add(new ValidationError(ErrorLevel.Error, "Company name must be between 1 and 60 characters.", ""));
        }

        if (client.StoreName.Length is < 1 or > 60)
        {
            errorList.Add(new ValidationError(ErrorLevel.Error, "Store name must be between 1 and 60 characters.", ""));
        }
        // Only the presence of a TaxNumber or VatNumber entry is tested here. An entry with an
        // empty Identification still satisfies this check, and only the length checks below look
        // at the value.
        if (client.CompanyIdentification == null || client.CompanyIdentification.Count(c=>c.Type == IdentificationType.TaxNumber || c.Type == IdentificationType.VatNumber) < 1)
        {
            errorList.Add(new ValidationError(ErrorLevel.Error, "Company identification for germany must have vat or taxnumber.", ""));
        }
        else
        {
            // FirstOrDefault takes the first entry of each type; further entries of the same type
            // are not examined.
            var vallatNumber = client.CompanyIdentification.FirstOrDefault(f =>
                f.Type == IdentificationType.VatNumber);

            var taxNumber = client.CompanyIdentification.FirstOrDefault(f =>
                f.Type == IdentificationType.TaxNumber);

            // Length limits apply only to non-empty values. A 16-character VAT value adds an
            // error, and a 20-character tax value passes while 21 adds one.
            if (vallatNumber != null && !string.IsNullOrEmpty(vallatNumber.Identification))
            {
                if (vallatNumber.Identification.Length < 1 || vallatNumber.Identification.Length > 15)
                {
                    errorList.Add(new ValidationError(ErrorLevel.Error, "Vat number must be between 1 and 15 characters.", ""));
                }
            }

            if (taxNumber != null && !string.IsNullOrEmpty(taxNumber.Identification))
            {
                if (taxNumber.Identification.Length is < 1 or > 20)
                {
                    errorList.Add(new ValidationError(ErrorLevel.Error, "Tax number must be between 1 and 15 characters.", ""));
                }
            }
        }

        // Both helpers append to the shared errorList rather than returning their own, so their
        // errors sit between the identification errors and the store-address error.
        ValidateCashRegister(client, errorList);
        ValidateCompanyAddress(client, errorList);

        // The store address gets the same 1–60 character street rule as the company address, and a
        // missing StoreAddress counts as empty through the null-conditional access.
        if (string.IsNullOrEmpty(client.StoreAddress?.FullStreet) || client.StoreAddress?.FullStreet?.Length < 1 || client.StoreAddress?.FullStreet?.Length > 60)
        {
            errorList.Add(new ValidationError(ErrorLevel.Error, "Store address street + street number must be between 1 and 60 characters ", ""));
        }

        // The country configuration is reached by a type test. Any other configuration type, or
        // none, yields the error below and skips all TSE checks.
        var germanConfig = client.FiscalModulImplementationConfiguration as ClientConfigurationGermany;
        if (germanConfig == null)
        {
            errorList.Add(new ValidationError(ErrorLevel.Error, "No country specific client configuration found.", ""));
        }
        else
        {
            // The primary and the replacement TSE each pass through the same driver validation, so
            // one client can collect errors from both.
            if (germanConfig.PrimaryTse != null)
            {
                ValidateTseDriver(client, germanConfig.PrimaryTse, errorList);
            }

            if (germanConfig.ReplaceTse != null)
            {
                ValidateTseDriver(client, germanConfig.ReplaceTse, errorList);
            }
        }

        return errorList;
    }

    /// <summary>
    /// Each missing field adds its own error, and a null CompanyAddress makes all four checks fail
    /// through the null-conditional accesses.
    /// </summary>
    private static void ValidateCompanyAddress(FiscalClient client, List<ValidationError> errorList)
    {
        if (string.IsNullOrEmpty(client.CompanyAddress?.City))
        {
            errorList.Add(new ValidationError(ErrorLevel.Error, "FiscalClient.CompanyAddress.City is not set", ""));
        }

        if (string.IsNullOrEmpty(client.CompanyAddress?.PostalCode))
        {
            errorList.Add(new ValidationError(ErrorLevel.Error, "FiscalClient.CompanyAddress.PostalCode is not set", ""));
        }

        if (string.IsNullOrEmpty(client.CompanyAddress?.CountryCode))
        {
            errorList.Add(new ValidationError(ErrorLevel.Error, "FiscalClient.CompanyAddress.CountryCode is not set", ""));
        }

        if (string.IsNullOrEmpty(client.CompanyAddress?.FullStreet) || client.CompanyAddress?.FullStreet?.Length < 1 || client.CompanyAddress?.FullStreet?.Length > 60)
        {
            errorList.Add(new ValidationError(ErrorLevel.Error, "Company address street + street number must be between 1 and 60 characters ", ""));
        }
    }

    /// <summary>
    /// The early returns stop later currency checks from dereferencing a missing register or an
    /// empty code, so at most one currency error is added.
    /// </summary>
    private static void ValidateCashRegister(FiscalClient client, List<ValidationError> errorList)
    {
        if (client.CashRegister == null)
        {
            errorList.Add(new ValidationError(ErrorLevel.Error, "FiscalClient.CashRegister is not set.", ""));
            return;
        }

        if (string.IsNullOrWhiteSpace(client.CashRegister.CurrencyIsoCode))
        {
            errorList.Add(new ValidationError(ErrorLevel.Error, "FiscalClient.CashRegister.CurrencyIsoCode is not set", ""));
            return;
        }

        // EUR in any letter case ("eur" becomes "EUR") passes without building the culture list.
        if (client.CashRegister?.CurrencyIsoCode.ToUpper() != "EUR")
        {
            // Collects the ISO currency symbol of every specific culture's region, uppercased. The
            // query is lazy and is evaluated only by the Contains call below. Example: "usd"
            // uppercased to "USD" is found in it and passes, while a code absent from every region
            // adds an error.
            var allValidCurrencySymbols = System.Globalization.CultureInfo.GetCultures(System.Globalization.CultureTypes.SpecificCultures).Select(s => new System.Globalization.RegionInfo(s.Name).ISOCurrencySymbol.ToUpper());

            if (!allValidCurrencySymbols.Contains(client.CashRegister?.CurrencyIsoCode?.ToUpper()))
            {
                errorList.Add(new ValidationError(ErrorLevel.Error, "CurrencyIsoCode must be a valid currency code according to ISO-4217.", ""));
            }
        }
    }

    /// <summary>
    /// The driver info supplies the generic rules and the enum value selects the extra rules.
    /// Errors are appended in that order, and one configuration can add several of them.
    /// </summary>
    private static void ValidateTseDriver(FiscalClient client, TseConfiguration tseConfiguration, List<ValidationError> errorList)
    {
        // GetTseDriverInfos is asked about the configured driver; a null result or null Parameters
        // skips only the generic required-parameter check.
        var infos = TseDriverBase.GetTseDriverInfos(tseConfiguration.TseDriver);

        if (infos?.Parameters != null)
        {
            //Validate configuration parameter which are required
            foreach (var parameterInfo in infos.Parameters?.Where(w => w.Required))
            {
                // A parameter counts as unset when its entry is missing, TseParameter itself is
                // null, or the value is null or empty. Each required one that is unset adds its
                // own error naming the parameter and the driver.
                var configParam = tseConfiguration.TseParameter?.FirstOrDefault(f => f.ParameterName == parameterInfo.Name)?.ParameterValue;
                if (string.IsNullOrEmpty(configParam))
                {
                    errorList.Add(new ValidationError(ErrorLevel.Error, $"Tse parameter {parameterInfo.Name} of tse driver {infos.TseDriver.ToString()} is required but not set.", ""));
                }
            }
        }

        //validate config param issues:

        if (tseConfiguration.TseDriver == TseDriver.Fiskaly)
        {
            // The lifted comparison yields false when the parameter or its value is missing, so
            // only a present value shorter than six characters adds an error. A five-character PIN
            // fails, and an absent one is left to the required-parameter check above.
            if (tseConfiguration.TseParameter?.FirstOrDefault(f => f.ParameterName == "tseAdminPin")?.ParameterValue?.Length < 6)
            {
                errorList.Add(new ValidationError(ErrorLevel.Error, "Parameter tseAdminPin must have at least 6 characters.", ""));
            }
        }

        if (tseConfiguration.TseDriver == TseDriver.SwissbitCloud)
        {
            // Unlike the earlier identification check, this one demands a TaxNumber entry with a
            // non-empty value; a VAT number alone does not satisfy it.
            if (client.CompanyIdentification == null || !client.CompanyIdentification.Any(c => c.Type == IdentificationType.TaxNumber && !string.IsNullOrEmpty(c.Identification)))
            {
                errorList.Add(new ValidationError(ErrorLevel.Error, "Tax number of organization or company must be set if swissbit cloud is used.", ""));
            }
        }

        if (tseConfiguration.TseDriver == TseDriver.SwissbitCloud2)
        {
            // The plus one counts the separator between the two numbers. A 14-character store
            // number with a 15-character terminal number totals 30 and passes, while one more
            // character gives 31 and adds an error.
            if (client.StoreNumber.Length + 1 + client.TerminalNumber.Length > 30)
            {
                errorList.Add(new ValidationError(ErrorLevel.Error, "Store number and terminal number combined (including separator) " +
                                                                    "must not exceed 30 characters if swissbit cloud 2 is used.", ""));
            }
        }

        if (tseConfiguration.TseDriver == TseDriver.Swissbit)
        {
            // Each of the three limits applies only when the parameter exists and its value
            // exceeds the maximum. A missing parameter or a null value adds nothing here.
            var param = tseConfiguration.TseParameter?.FirstOrDefault(f => f.ParameterName == "adminPin");
            if (param != null && param.ParameterValue?.Length > 5)
            {
                errorList.Add(new ValidationError(ErrorLevel.Error, "Admin Pin for swissbit tse must have maximum of 5 characters.", ""));   
            }
            
            // The limit for this parameter is six characters, one more than for the two PIN
            // parameters.
            param = tseConfiguration.TseParameter?.FirstOrDefault(f => f.ParameterName == "adminPuk");
            if (param != null && param.ParameterValue?.Length > 6)
            {
                errorList.Add(new ValidationError(ErrorLevel.Error, "Admin Pin for swissbit tse must have maximum of 6 characters.", ""));   
            }
            
            param = tseConfiguration.TseParameter?.FirstOrDefault(f => f.ParameterName == "timeAdminPin");
            if (param != null && param.ParameterValue?.Length > 5)
            {
                errorList.Add(new ValidationError(ErrorLevel.Error, "Admin Pin for swissbit tse must have maximum of 5 characters.", ""));   
            }
        }
    }

    /// <summary>
    /// First throws InvalidOperationException if the shared VAT table has no entry with
    /// VatIdentification 5, so that entry must stay in GermanyValidation.SupportedVatDefinitions.
    /// </summary>
    public override Vat TaxFreeVat => GermanyValidation.SupportedVatDefinitions.First(f => f.VatIdentification == 5);

    /// <summary>
    /// All four entries are optional, so a client entity without them stays valid as far as these
    /// declarations go.
    /// </summary>
    public override List<EntityParameterInfo> EntityParameters =>
    [
        new EntityParameterInfo { Caption = FISKALY_SUBMISSION_LIVE_API_KEY, Name = FISKALY_SUBMISSION_LIVE_API_KEY, Required = false },
        new EntityParameterInfo { Caption = FISKALY_SUBMISSION_LIVE_API_SECRET, Name = FISKALY_SUBMISSION_LIVE_API_SECRET, Required = false },
        new EntityParameterInfo { Caption = FISKALY_SUBMISSION_TEST_API_KEY, Name = FISKALY_SUBMISSION_TEST_API_KEY, Required = false },
        new EntityParameterInfo { Caption = FISKALY_SUBMISSION_TEST_API_SECRET, Name = FISKALY_SUBMISSION_TEST_API_SECRET, Required = false }
    ];

    /// <summary>
    /// The list pairs each numeric Id with its German caption; entries are sorted by caption, not
    /// by Id.
    /// </summary>
    public override List<LegalForm> LegalForms =>
    [
        new LegalForm { Id = 31, Caption = "Aktiengesellschaft" },
        new LegalForm { Id = 25, Caption = "Aktiengesellschaft u. Co. KG" },
        new LegalForm { Id = 26, Caption = "Aktiengesellschaft u. Co. OHG" },
        new LegalForm { Id = 49, Caption = "Andere Erwerbs- oder Wirtschaftsgenossenschaft" },
        new LegalForm { Id = 20, Caption = "Atypische stille Gesellschaft" },
        new LegalForm { Id = 91, Caption = "Ausländische Körperschaft" },
        new LegalForm { Id = 92, Caption = "Ausländische Personengesellschaft" },
        new LegalForm { Id = 34, Caption = "Bergrechtliche Gewerkschaft" },
        new LegalForm { Id = 36, Caption = "Europäische Aktiengesellschaft" },
        new LegalForm { Id = 28, Caption = "Europäische wirtschaftliche Interessenvereinigung" },
        new LegalForm { Id = 81, Caption = "Gebietskörperschaft" },
        new LegalForm { Id = 27, Caption = "Gesellschaft des bürgerlichen Rechts" },
        new LegalForm { Id = 35, Caption = "Gesellschaft mit beschränkter Haftung" },
        new LegalForm { Id = 23, Caption = "GmbH u. Co. KG" },
        new LegalForm { Id = 24, Caption = "GmbH u. Co. OHG" },
        new LegalForm { Id = 33, Caption = "Kolonialgesellschaft" },
        new LegalForm { Id = 22, Caption = "Kommanditgesellschaft" },
        new LegalForm { Id = 32, Caption = "Kommanditgesellschaft auf Aktien" },
        new LegalForm { Id = 41, Caption = "Kreditgenossenschaft, die Kredite ausschließlich an ihre Mitglieder gewährt" },
        new LegalForm { Id = 43, Caption = "Landwirtschaftl. Nutzungs- oder Verwaltungsgenossenschaft" },
        new LegalForm { Id = 61, Caption = "Nichtrechtsfähiger Verein, Anstalt, Stiftung oder anderes Zweckvermögen" },
        new LegalForm { Id = 21, Caption = "Offene Handelsgesellschaft" },
        new LegalForm { Id = 72, Caption = "Öffentliche oder unter Staatsaufsicht stehende Sparkasse" },
        new LegalForm { Id = 82, Caption = "Öffentl.-rechtl. Religionsgesellschaft" },
        new LegalForm { Id = 74, Caption = "Öffentl.-rechtl. Versorgungs-, Verkehrs- oder Hafenbetrieb" },
        new LegalForm { Id = 16, Caption = "Person mit Beteiligungen an gewerbl. Personengesellschaften" },
        new LegalForm { Id = 44, Caption = "Realgemeinde" },
        new LegalForm { Id = 45, Caption = "SCE Europäische Genossenschaft" },
        new LegalForm { Id = 99, Caption = "Sonstige ausländische Rechtsform" },
        new LegalForm { Id = 59, Caption = "Sonstige juristische Person des privaten Rechts" },
        new LegalForm { Id = 83, Caption = "Sonstige juristische Personen des öffentlichen Rechts" },
        new LegalForm { Id = 39, Caption = "Sonstige Kapitalgesellschaft" },
        new LegalForm { Id = 73, Caption = "Sonstige Kreditanstalt des öffentlichen Rechts" },
        new LegalForm { Id = 29, Caption = "Sonstige Personengesellschaft (z.B. Grundstücksgemeinschaft o.Ä.)" },
        new LegalForm { Id = 79, Caption = "Sonstiger Betrieb gewerblicher Art von jur. Personen des öffentlichen Rechts" },
        new LegalForm { Id = 71, Caption = "Staatsbank" },
        new LegalForm { Id = 37, Caption = "Unternehmergesellschaft (haftungsbeschränkt)" },
        new LegalForm { Id = 51, Caption = "Versicherungsverein auf Gegenseitigkeit" },
        new LegalForm { Id = 42, Caption = "Zentralkasse, die Kredite ausschließlich an ihre Mitglieder gewährt und sich auf genossenschaftl. Aufgaben beschränkt" }
    ];

    /// <summary>
    /// The seven sectors here are split exactly between FiscalBusinessSectors (four) and
    /// NotFiscalisedBusinessSectors (three), so each supported sector appears in one of the two
    /// lists.
    /// </summary>
    public override List<BusinessSector> SupportedBusinessSectors =>
    [
        BusinessSector.Retail,
        BusinessSector.Hospitality,
        BusinessSector.PersonTransport,
        BusinessSector.ECharging,
        BusinessSector.Parking,
        BusinessSector.VendingMachines,
        BusinessSector.GasStation,
    ];

    /// <summary>
    /// Every fiscalised sector carries a single legislation entry with Id 1 and the same
    /// description; Remarks stays null because no exception needs explaining.
    /// </summary>
    public override List<BusinessSectorData> FiscalBusinessSectors =>
    [
        new BusinessSectorData
        {
            BusinessSector = BusinessSector.Retail,
            Remarks = null,
            Legislations =
            [
                new BusinessSectorLegislations
                {
                    Id = 1,
                    Description = "AO § 146a; KassenSichV",
                }
            ]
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
                    Description = "AO § 146a; KassenSichV",
                }
            ]
        },
        new BusinessSectorData
        {
            BusinessSector = BusinessSector.PersonTransport,
            Remarks = null,
            Legislations =
            [
                new BusinessSectorLegislations
                {
                    Id = 1,
                    Description = "AO § 146a; KassenSichV",
                }
            ]
        },
        new BusinessSectorData
        {
            BusinessSector = BusinessSector.GasStation,
            Remarks = null,
            Legislations =
            [
                new BusinessSectorLegislations
                {
                    Id = 1,
                    Description = "AO § 146a; KassenSichV",
                }
            ]
        }
    ];

    /// <summary>
    /// These sectors are supported yet listed as not fiscalised. Each one carries the same
    /// legislation entry as the fiscalised sectors, and a Remarks text gives the reason for its
    /// exclusion.
    /// </summary>
    public override List<BusinessSectorData> NotFiscalisedBusinessSectors =>
    [
        new BusinessSectorData
        {
            BusinessSector = BusinessSector.ECharging,
            Remarks = "EV and hybrid vehicle charging points are excluded from the KassenSichV technical-security regime.",
            Legislations =
            [
                new BusinessSectorLegislations
                {
                    Id = 1,
                    Description = "AO § 146a; KassenSichV",
                }
            ]
        },
        new BusinessSectorData
        {
            BusinessSector = BusinessSector.Parking,
            Remarks = "Pay stations and parking ticket machines for parking-space management are excluded from the KassenSichV technical-security regime.",
            Legislations =
            [
                new BusinessSectorLegislations
                {
                    Id = 1,
                    Description = "AO § 146a; KassenSichV",
                }
            ]
        },
        new BusinessSectorData
        {
            BusinessSector = BusinessSector.VendingMachines,
            Remarks = "Vending machines for goods and services are excluded from the KassenSichV technical-security regime.",
            Legislations =
            [
                new BusinessSectorLegislations
                {
                    Id = 1,
                    Description = "AO § 146a; KassenSichV",
                }
            ]
        },
    ];
}
