/*
 * Declares what the Swedish fiscal module supports and validates a client's Swedish settings.
 * Nearly every member is an expression-bodied override that builds a new list or dictionary on
 * each read, so a caller can change a returned collection without affecting the next read.
 * SupportedVatDefinitions and TaxFreeVat instead read the shared table in SwedishValidation. The
 * supported and not-supported lists for document, payment and transaction types share no entries,
 * and SupportedBusinessTransactionTypes is computed from its counterpart.
 * ValidateClientImplementation collects warnings and errors into a list instead of throwing,
 * except for a null client.
 */
using Newtonsoft.Json;
using NorleZo.Common;
using NorleZo.Common.Validation;
using NorleZo.Fiscalisation.Configuration;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Text.RegularExpressions;

namespace NorleZo.Fiscalisation.Implementation.Sweden
{
    public class SwedenFiscalProperties : FiscalCountryPropertiesBase<SwedishFiscalisationRequiredAttribute>
    {
        /// <summary>
        /// In this field, it is contained the serial number of the SC027 (CCU-AXENA) the configuration of the client.
        /// </summary>
        [JsonIgnore]
        public const string AxenaControlUnitSerialParameterName = "CCUSerial";

        public override FiscalCountry FiscalCountry => FiscalCountry.Sweden;

        public override CertificationType CertificationType => CertificationType.NotNecessary;

        public override string SupportedLegislation => "Swedish Tax Agency regulations on the requirements for cash registers (Skatteverkets föreskrifter om krav på kassaregister) AXENA CCU";

        public override List<PlatformType> SupportedPlatformTypes => new List<PlatformType>
        {
            PlatformType.Linux, PlatformType.Windows, PlatformType.Ios, PlatformType.Android
        };

        public override List<FiscalModuleEnvironment> SupportedEnvironments => new List<FiscalModuleEnvironment> { FiscalModuleEnvironment.Local, FiscalModuleEnvironment.Cloud };

        public override FiscalisationType FiscalisationType => FiscalisationType.Online;

        /// <summary>
        /// Parsed from the literal on every read; new Version("1.0.14") gives Major 1, Minor 0,
        /// Build 14.
        /// </summary>
        public override Version CountryModuleVersion => new Version("1.0.14");

        public override bool FiscalLineInterface => false;

        public override bool MustSendClosingPerDay => false;

        public override int MaximumHourIntervalForClosing => -1;

        /// <summary>
        /// Every one of these seven types also appears in SupportedDocumentTypes; the rest of that
        /// list, such as CustomerOrder or EndOfDay, is supported without being named here.
        /// </summary>
        public override List<Model.Document.DocumentType> FiscalDocumentTypes => new List<Model.Document.DocumentType>
        {
            Model.Document.DocumentType.Receipt,
            Model.Document.DocumentType.PayIn,
            Model.Document.DocumentType.PayOut,
            Model.Document.DocumentType.OpeningBalance,
            Model.Document.DocumentType.Invoice,
            Model.Document.DocumentType.ProformaInvoice,
            Model.Document.DocumentType.PreliminaryReceipt
        };

        public override List<Model.Document.DocumentType> SupportedDocumentTypes => new List<Model.Document.DocumentType>()
        {
            Model.Document.DocumentType.CustomerOrder,
            Model.Document.DocumentType.DeliveryNote,
            Model.Document.DocumentType.EndOfDay,
            Model.Document.DocumentType.Inventory,
            Model.Document.DocumentType.Invoice,
            Model.Document.DocumentType.LongTermOrder,
            Model.Document.DocumentType.NullReceipt,
            Model.Document.DocumentType.OpeningBalance,
            Model.Document.DocumentType.PayIn,
            Model.Document.DocumentType.PayOut,
            Model.Document.DocumentType.ProformaInvoice,
            Model.Document.DocumentType.Purchase,
            Model.Document.DocumentType.Receipt,
            Model.Document.DocumentType.PreliminaryReceipt,
            Model.Document.DocumentType.CashCheck,
            Model.Document.DocumentType.AuditLog
        };

        /// <summary>
        /// Shares no entry with SupportedDocumentTypes; keep the two lists disjoint when moving a
        /// type from one to the other.
        /// </summary>
        public override List<Model.Document.DocumentType> NotSupportedDocumentTypes => new List<Model.Document.DocumentType>
        {
            Model.Document.DocumentType.MiscellaneousNonFiscal,
            Model.Document.DocumentType.PrintingReceipt,
            Model.Document.DocumentType.PaymentReceipt,
        };

        /// <summary>
        /// Fifteen payment types; SinglePurposeVoucher, the single entry in
        /// NotSupportedPaymentTypes, is the one left out.
        /// </summary>
        public override List<Model.Document.PaymentType> SupportedPaymentTypes => new List<Model.Document.PaymentType>()
        {
            Model.Document.PaymentType.Crypto,
            Model.Document.PaymentType.BankAccount,
            Model.Document.PaymentType.Cash,
            Model.Document.PaymentType.Cheque,
            Model.Document.PaymentType.CreditCard,
            Model.Document.PaymentType.CreditNote,
            Model.Document.PaymentType.Deposit,
            Model.Document.PaymentType.EcCard,
            Model.Document.PaymentType.CustomerCard,
            Model.Document.PaymentType.MobilePhoneApps,
            Model.Document.PaymentType.MultiPurposeVoucher,
            Model.Document.PaymentType.NoCash,
            Model.Document.PaymentType.None,
            Model.Document.PaymentType.Loyalty,
            Model.Document.PaymentType.PaymentProvider,
        };

        public override List<Model.Document.PaymentType> NotSupportedPaymentTypes => new List<Model.Document.PaymentType>
        {
            Model.Document.PaymentType.SinglePurposeVoucher
        };

        /// <summary>
        /// Empty list, so no payment type is named as barred from overpayment.
        /// </summary>
        public override List<Model.Document.PaymentType> OverpaymentNotAllowed => new List<Model.Document.PaymentType>();

        /// <summary>
        /// Derived, not listed: all values from EnumExtension.GetEnumValues minus the not-supported
        /// list, evaluated on each read. If the enum had 12 values, removing Discount would return
        /// 11, and a newly added enum member is supported automatically unless it is also put in
        /// NotSupportedBusinessTransactionTypes.
        /// </summary>
        public override List<Model.BusinessTransactionType> SupportedBusinessTransactionTypes => EnumExtension.GetEnumValues<Model.BusinessTransactionType>().Except(NotSupportedBusinessTransactionTypes).ToList();

        public override List<Model.BusinessTransactionType> NotSupportedBusinessTransactionTypes => new List<Model.BusinessTransactionType>()
        {
            Model.BusinessTransactionType.Discount
        };

        /// <summary>
        /// Returns the same static read-only collection on every read rather than a new list, so
        /// all callers share one instance that none of them can modify.
        /// </summary>
        public override ReadOnlyCollection<Model.Vat> SupportedVatDefinitions => SwedishValidation.SupportedVatDefinitions;
        
        /// <summary>
        /// The VAT number is optional and the business identification number mandatory; the
        /// mandatory one is what ValidateClientImplementation checks for ten digits and a check
        /// digit.
        /// </summary>
        public override Dictionary<CompanyIdentification.IdentificationType, CompanyIdentificationInformation> CompanyIdentification
            => new Dictionary<CompanyIdentification.IdentificationType, CompanyIdentificationInformation>
            {
                { Configuration.CompanyIdentification.IdentificationType.VatNumber, new CompanyIdentificationInformation("Moms Nr.", Entities.MandatoryType.Optional, "") },
                { Configuration.CompanyIdentification.IdentificationType.BusinessIdenticationNumber, new CompanyIdentificationInformation("Organisationsnummer", Entities.MandatoryType.Mandatory, "") },
            };

        public override bool CustomerDisplayMandatory => false;
        public override bool TerminalSlaveSupported => true;
        public override bool AuditLogMandatory => false;
        public override bool MustRecordDocumentReprint => true;

        public override ReceiptDomain ReprintAllowedDomain => ReceiptDomain.All;
        public override ReturnAndSaleBehavior ReturnAndSaleBehavior => ReturnAndSaleBehavior.OneReceiptAllowedPerVatRate;

        public override ReceiptDomain ReturnDomainAllowed => ReceiptDomain.All;

        public override ReturnReferenceBehavior ReturnReferenceBehavior => ReturnReferenceBehavior.Multiple;

        public override bool PrintFiscalDocumentNumber => true;

        public override string GetCloudArchiveAccessLicense => "CloudArchiveSE";

        public override string RequiredTimeZone => null;
        
        public override bool SurchargesPossible => true;
        public override bool TrainingModeAllowed => false;

        public override bool AdditionalTaxesMayApply => false;

        /// <summary>
        /// Each check runs independently and appends to the list, so one client can yield several
        /// errors at once; a null client throws before any check runs. For example, a nine-digit
        /// business number fails the ten-digit check and is still passed to the Luhn check.
        /// </summary>
        protected override List<ValidationError> ValidateClientImplementation(FiscalClient client, bool isNewClient)
        {
            if (client == null)
                throw new ArgumentNullException(nameof(client));

            var results = new List<ValidationError>();

            // A missing platform type only adds a warning, so on its own it puts no error in the
            // result.
            if (client.PlatformType == null)
            {
                results.Add(new ValidationError(ErrorLevel.Warning, "Set platform type to ensure getting correct timezone on iOs."));
            }

            // Error when there is no identification list, no business identification entry, or the
            // first such entry is not ten digits. The null test comes first so All and First never
            // run on null, and an empty list fails too because All is true for it. Example:
            // "123456789", nine digits, is rejected here.
            if (client.CompanyIdentification == null || client.CompanyIdentification.All(c => c.Type != Configuration.CompanyIdentification.IdentificationType.BusinessIdenticationNumber)
                || !Regex.IsMatch(client.CompanyIdentification.First(f => f.Type == Configuration.CompanyIdentification.IdentificationType.BusinessIdenticationNumber).Identification, @"\A[0-9]{10}\Z"))
            {
                results.Add(new ValidationError(ErrorLevel.Error, "Companyidentification with type BusinessIdentificationNumber must set with swedish organization number (10 numbers)."));
            }

            // Runs whenever a business identification entry exists and checks only the first one;
            // it is not gated on the format check above, so a malformed number can add both
            // errors.
            if (client.CompanyIdentification != null && client.CompanyIdentification.Any(c => c.Type == Configuration.CompanyIdentification.IdentificationType.BusinessIdenticationNumber)
                                                     && !NumberValidation.CheckLuhn(client.CompanyIdentification.First(f => f.Type == Configuration.CompanyIdentification.IdentificationType.BusinessIdenticationNumber).Identification))
            {
                results.Add(new ValidationError(ErrorLevel.Error, "Companyidentification with type BusinessIdentificationNumber in sweden must follow the luhn algorithm (last digit = check digit)."));
            }

            // The * lets an empty string match, so an empty store number passes; "A12" passes
            // while "A-12" fails on the hyphen.
            if (!Regex.IsMatch(client.StoreNumber, @"^[0-9a-zA-Z]*$"))
            {
                results.Add(new ValidationError(ErrorLevel.Error, "Store number must only consist numbers and characters."));
            }

            // Same rule as the store number, applied to the terminal number.
            if (!Regex.IsMatch(client.TerminalNumber, @"^[0-9a-zA-Z]*$"))
            {
                results.Add(new ValidationError(ErrorLevel.Error, "Terminal number must only consist numbers and characters."));
            }

            // Skipped when the cash register, its software or the version is null or empty; "1.2."
            // is rejected while "1.2" passes.
            if (!string.IsNullOrEmpty(client.CashRegister?.Software?.Version)
                && client.CashRegister.Software.Version.EndsWith("."))
            {
                results.Add(new ValidationError(ErrorLevel.Error, "CashRegister.Software.Version must not end with '.'."));
            }

            // The control-unit checks apply only when the configuration is a
            // ClientConfigurationSweden; any other type, or null, skips them without an error.
            if (client.FiscalModulImplementationConfiguration is ClientConfigurationSweden clientConfiguration)
            {
                if (clientConfiguration.CentralControlUnit == null)
                {
                    results.Add(new ValidationError(ErrorLevel.Error, "Control unit configuration is missing."));
                }
                else if (clientConfiguration.CentralControlUnit.ControlUnitDriver == ControlUnitDriver.AxenaCentralControlUnit && !client.TestClient)
                {
                    // Only for the Axena driver on non-test clients: the serial parameter must
                    // exist and have a non-empty value. Any is tested first, so First is only
                    // reached when a match exists and cannot throw for a missing parameter.
                    if (!clientConfiguration.CentralControlUnit.ControlUnitParameter.Any(a => a.ParameterName == AxenaControlUnitSerialParameterName) 
                        || string.IsNullOrEmpty(clientConfiguration.CentralControlUnit.ControlUnitParameter.First(f => f.ParameterName == AxenaControlUnitSerialParameterName).ParameterValue))
                    {
                        results.Add(new ValidationError(ErrorLevel.Error, "Control unit configuration serial number (parameter) is missing."));
                    }
                }
            }

            // An empty list means the client passed every check here.
            return results;
        }

        /// <summary>
        /// Picks the 0 % entry by its identification 4 from the shared table; First throws if no
        /// entry has that identification, so that id must stay in SwedishValidation.
        /// </summary>
        public override Model.Vat TaxFreeVat => SwedishValidation.SupportedVatDefinitions.First(f => f.VatIdentification == 4);

        /// <summary>
        /// Exactly the sectors of FiscalBusinessSectors and NotFiscalisedBusinessSectors together:
        /// Parking and VendingMachines are supported but listed as not fiscalised, the other five
        /// as fiscal.
        /// </summary>
        public override List<BusinessSector> SupportedBusinessSectors => new List<BusinessSector>
        {
            BusinessSector.Retail,
            BusinessSector.Hospitality,
            BusinessSector.PersonTransport,
            BusinessSector.ECharging,
            BusinessSector.Parking,
            BusinessSector.VendingMachines,
            BusinessSector.GasStation,
        };

        /// <summary>
        /// Each fiscal sector carries one legislation entry citing the same statutes; only
        /// PersonTransport has a remark.
        /// </summary>
        public override List<Model.BusinessSectorData> FiscalBusinessSectors => new List<Model.BusinessSectorData>
        {
            new Model.BusinessSectorData { BusinessSector = BusinessSector.Retail, Remarks = null, Legislations = new List<Model.BusinessSectorLegislations>
                {
                    new Model.BusinessSectorLegislations
                    {
                        // Ids are numbered within each sector's own legislation list, so every
                        // sector's single entry is 1.
                        Id = 1,
                        Description = "SFL 2011:1244, 39 kap.; SFF 2011:1261, 9 kap.",
                    }
                }
            },
            new Model.BusinessSectorData { BusinessSector = BusinessSector.Hospitality, Remarks = null, Legislations = new List<Model.BusinessSectorLegislations>
                {
                    new Model.BusinessSectorLegislations
                    {
                        Id = 1,
                        Description = "SFL 2011:1244, 39 kap.; SFF 2011:1261, 9 kap.",
                    }
                }
            },
            new Model.BusinessSectorData { BusinessSector = BusinessSector.PersonTransport, Remarks = "Public transport and taxi traffic may fall outside the standard cash-register requirement under specific exemption rules.", Legislations = new List<Model.BusinessSectorLegislations>
                {
                    new Model.BusinessSectorLegislations
                    {
                        Id = 1,
                        Description = "SFL 2011:1244, 39 kap.; SFF 2011:1261, 9 kap.",
                    }
                }
            },
            new Model.BusinessSectorData { BusinessSector = BusinessSector.ECharging, Remarks = null, Legislations = new List<Model.BusinessSectorLegislations>
                {
                    new Model.BusinessSectorLegislations
                    {
                        Id = 1,
                        Description = "SFL 2011:1244, 39 kap.; SFF 2011:1261, 9 kap.",
                    }
                }
            },
            new Model.BusinessSectorData { BusinessSector = BusinessSector.GasStation, Remarks = null, Legislations = new List<Model.BusinessSectorLegislations>
                {
                    new Model.BusinessSectorLegislations
                    {
                        Id = 1,
                        Description = "SFL 2011:1244, 39 kap.; SFF 2011:1261, 9 kap.",
                    }
                }
            },
        };

        /// <summary>
        /// Sectors that are supported but not fiscalised; each has a remark and the same
        /// legislation citation as the fiscal sectors.
        /// </summary>
        public override List<Model.BusinessSectorData> NotFiscalisedBusinessSectors => new List<Model.BusinessSectorData>
        {
            new Model.BusinessSectorData { BusinessSector = BusinessSector.Parking, Remarks = "Self-service parking machines may fall outside the standard cash-register requirement where payment is made through an unmanned or similar automated point of sale.", Legislations = new List<Model.BusinessSectorLegislations>
                {
                    new Model.BusinessSectorLegislations
                    {
                        Id = 1,
                        Description = "SFL 2011:1244, 39 kap.; SFF 2011:1261, 9 kap.",
                    }
                }
            },
            new Model.BusinessSectorData { BusinessSector = BusinessSector.VendingMachines, Remarks = "Vending-machine and unmanned sales may fall outside the standard cash-register requirement under specific exemption rules.", Legislations = new List<Model.BusinessSectorLegislations>
                {
                    new Model.BusinessSectorLegislations
                    {
                        Id = 1,
                        Description = "SFL 2011:1244, 39 kap.; SFF 2011:1261, 9 kap.",
                    }
                }
            }
        };
    }
}
