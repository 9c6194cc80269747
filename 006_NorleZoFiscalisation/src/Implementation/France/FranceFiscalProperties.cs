/*
 * Describes France's fiscal module to the shared base class: fixed capability lists for document,
 * payment, transaction, VAT and sector support, plus the rules a French client must pass.
 * ValidateClientImplementation first rejects null or non-French clients with exceptions. It then
 * validates identification either as a Law-1901 association or as a company, depending on a
 * company parameter. Last, it checks the French client configuration and the cash-register
 * software version. Data problems are collected as ValidationError entries rather than thrown, so
 * one call reports every issue found.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using NorleZo.Common.Validation;
using NorleZo.Fiscalisation.Configuration;
using NorleZo.Fiscalisation.Entities;
using NorleZo.Fiscalisation.Model;
using NorleZo.Fiscalisation.Model.Document;
using IdentificationType = NorleZo.Fiscalisation.Configuration.CompanyIdentification.IdentificationType;

namespace NorleZo.Fiscalisation.Implementation.France
{
    /// <summary>
    /// Marker attribute with no members of its own; it is limited to properties and is used as the
    /// type argument of the base class below.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property)]
    public class FranceFiscalisationRequiredAttribute : RequiredAttribute
    {
        
    }

    /// <summary>
    /// Every list-valued property uses an expression body, so each read builds a new list, and a
    /// caller that modifies one does not change what the next caller sees.
    /// </summary>
    public class FranceFiscalProperties : FiscalCountryPropertiesBase<FranceFiscalisationRequiredAttribute>
    {
        /// <summary>
        /// Name of the store parameter that carries the SIRET value. Both validation branches match
        /// it with exact, case-sensitive equality.
        /// </summary>
        public const string SIRET_STOREPARAMETER_NAME = "SIRET_STOREPARAMETER";
        /// <summary>
        /// Name of the company/organisation parameter that switches validation to the association
        /// branch. IsAssociationLaw1901 matches it case-insensitively.
        /// </summary>
        public const string ASSOCIATION_LAW1901_PARAMETER_NAME = "FR_ASSOCIATION_LAW1901";

        public override Version CountryModuleVersion => new Version(1, 2, 19);
        public override CertificationType CertificationType => CertificationType.Mandatory;
        public override FiscalCountry FiscalCountry => FiscalCountry.France;
        public override bool FiscalLineInterface => false;
        public override string SupportedLegislation => "Anti-VAT Fraud Act (BOI-TVA-DECLA-30-10-30) Infocert NF525 2.3";
        public override List<PlatformType> SupportedPlatformTypes => new List<PlatformType>
        {
            PlatformType.Linux, PlatformType.Windows,
            PlatformType.Ios, PlatformType.Android
        };
        public override FiscalisationType FiscalisationType => FiscalisationType.Signature;
        /// <summary>
        /// Together with the 24-hour interval below, this declares that an end-of-day closing is
        /// due at least once per day.
        /// </summary>
        public override bool MustSendClosingPerDay => true;
        public override int MaximumHourIntervalForClosing => 24;
        public override ReturnAndSaleBehavior ReturnAndSaleBehavior => ReturnAndSaleBehavior.OneReceiptAllowed;
        public override ReceiptDomain ReturnDomainAllowed => ReceiptDomain.All;
        public override ReturnReferenceBehavior ReturnReferenceBehavior => ReturnReferenceBehavior.Multiple;
        public override bool PrintFiscalDocumentNumber => false;
        /// <summary>
        /// Each of these five types also appears in SupportedDocumentTypes, so this list is a
        /// subset of the supported set.
        /// </summary>
        public override List<DocumentType> FiscalDocumentTypes => new List<DocumentType>
        {
            DocumentType.Receipt,
            DocumentType.EndOfDay,
            DocumentType.Invoice,
            DocumentType.PreliminaryReceipt,
            DocumentType.ProformaInvoice
        };
        public override List<DocumentType> SupportedDocumentTypes => new List<DocumentType>
        {
            DocumentType.Receipt, DocumentType.EndOfDay, DocumentType.OpeningBalance,
            DocumentType.NullReceipt, DocumentType.PayIn, DocumentType.PayOut,
            DocumentType.Invoice, DocumentType.LongTermOrder, DocumentType.PreliminaryReceipt,
            DocumentType.CashCheck, DocumentType.ProformaInvoice, DocumentType.AuditLog
        };
        public override List<DocumentType> NotSupportedDocumentTypes => new List<DocumentType>
        {
            DocumentType.CustomerOrder, DocumentType.DeliveryNote, DocumentType.Inventory,
            DocumentType.MiscellaneousNonFiscal, DocumentType.Purchase, DocumentType.PrintingReceipt, 
            DocumentType.PaymentReceipt
        };
        public override List<PaymentType> SupportedPaymentTypes => new List<PaymentType>()
        {
            PaymentType.Crypto, PaymentType.BankAccount, PaymentType.Cash,
            PaymentType.Cheque, PaymentType.CreditCard, PaymentType.CreditNote,
            PaymentType.Deposit, PaymentType.EcCard, PaymentType.CustomerCard, 
            PaymentType.MobilePhoneApps, PaymentType.MultiPurposeVoucher, PaymentType.NoCash,
            PaymentType.None, PaymentType.Loyalty, PaymentType.PaymentProvider
        };
        /// <summary>
        /// Delegates to FranceValidation, so TaxFreeVat and this list read the same VAT
        /// definitions.
        /// </summary>
        public override ReadOnlyCollection<Vat> SupportedVatDefinitions => FranceValidation.SupportedVatDefinitions;
        public override List<PaymentType> NotSupportedPaymentTypes => new List<PaymentType>
        {
            PaymentType.SinglePurposeVoucher
        };
        public override List<PaymentType> OverpaymentNotAllowed => new List<PaymentType>();
        public override List<BusinessTransactionType> SupportedBusinessTransactionTypes => new List<BusinessTransactionType>
        {
            BusinessTransactionType.PayIn,
            BusinessTransactionType.PayOut,
            BusinessTransactionType.Revenue,
            BusinessTransactionType.MoneyTransfer,
            BusinessTransactionType.MultiPurposeVoucher,
            BusinessTransactionType.SinglePurposeVoucher,
            BusinessTransactionType.CashDifference,
            BusinessTransactionType.Tip,
            BusinessTransactionType.CompanyTip, BusinessTransactionType.DepositOnEmpties,
            BusinessTransactionType.Deposit
        };
        public override List<BusinessTransactionType> NotSupportedBusinessTransactionTypes => new List<BusinessTransactionType>
        {
            BusinessTransactionType.GrantGenuine,
            BusinessTransactionType.GrantUnreal,           
            BusinessTransactionType.Discount
        };
        /// <summary>
        /// Maps each identification type to a caption and a mandatory level. The validation methods
        /// in this class run their own checks and do not read these flags.
        /// </summary>
        public override Dictionary<IdentificationType, CompanyIdentificationInformation> CompanyIdentification => new Dictionary<IdentificationType, CompanyIdentificationInformation>
        {
            { IdentificationType.VatNumber, new CompanyIdentificationInformation("ID. TVA", MandatoryType.Optional, "") },
            { IdentificationType.BusinessIdenticationNumber, new CompanyIdentificationInformation("SIREN", MandatoryType.Mandatory, "") },
            { IdentificationType.StatisticalClassification, new CompanyIdentificationInformation("NAF / APE", MandatoryType.Mandatory, "") },
            { IdentificationType.CommercialRegisterNumber, new CompanyIdentificationInformation("RSC", MandatoryType.Mandatory, "") },
            { IdentificationType.CommercialRegisterNumberOffice, new CompanyIdentificationInformation("RCS-Stelle", MandatoryType.Mandatory, "") },
            { IdentificationType.TradeRegisterNumber, new CompanyIdentificationInformation("RM-Nummber", MandatoryType.MandatoryIfAvailable, "") }
        };
        /// <summary>
        /// The same Law-1901 switch is offered for both entity types, so the flag can be set at
        /// organisation or at company level. IsAssociationLaw1901 reads it only from the client's
        /// company parameters.
        /// </summary>
        public override List<EntityParameterInfo> EntityParameters => new List<EntityParameterInfo>
        {
            _AssociationLaw1901ParameterInfo("ORGANISATION"),
            _AssociationLaw1901ParameterInfo("COMPANY")
        };
        /// <summary>
        /// The regex accepts only lowercase "true" or "false". IsAssociationLaw1901 reads the value
        /// with bool.TryParse, which also accepts other casings such as "True".
        /// </summary>
        private static EntityParameterInfo _AssociationLaw1901ParameterInfo(string entityType)
        {
            return new EntityParameterInfo
            {
                Caption = "Law of 1901 applies",
                Description = "Set to 'true' if the organisation / company is an association under the Law of 1901 (Loi du 1er juillet 1901). The business identification number then holds the RNA number instead of the SIREN.",
                Name = ASSOCIATION_LAW1901_PARAMETER_NAME,
                RegexValidation = "^(true|false)$",
                Required = false,
                EntityType = entityType
            };
        }

        public override bool CustomerDisplayMandatory => false;
        public override bool TerminalSlaveSupported => true;
        public override bool AuditLogMandatory => true;
        public override bool MustRecordDocumentReprint => true;
        public override ReceiptDomain ReprintAllowedDomain => ReceiptDomain.Terminal;
        public override string GetCloudArchiveAccessLicense => "CloudArchiveFR";
        public override string RequiredTimeZone => null;
        public override bool SurchargesPossible => false;
        public override bool TrainingModeAllowed => true;
        public override bool AdditionalTaxesMayApply => false;

        /// <summary>
        /// Exceptions are reserved for calls that cannot be validated at all, namely a null or
        /// non-French client. Every data problem becomes a ValidationError, and an empty list means
        /// the client passed.
        /// </summary>
        protected override List<ValidationError> ValidateClientImplementation(FiscalClient client, bool isNewClient)
        {
            if (client == null)
            {
                throw new ArgumentNullException("client");
            }

            if (client.FiscalCountry != FiscalCountry.France)
            {
                throw new ArgumentException("Client is not a french client.");
            }

            List<ValidationError> errors = new List<ValidationError>();

            // The two identification branches are mutually exclusive. An association is checked
            // for an RNA number and an optional full SIRET, and is never checked for the company
            // fields or the 5-digit store number.
            if (IsAssociationLaw1901(client))
            {
                errors.AddRange(_ValidateAssociationIdentification(client));
            }
            else
            {
                errors.AddRange(_ValidateCompanyIdentification(client));
            }

            // The configuration is cast directly, so a configuration of another type throws
            // InvalidCastException. A null configuration or null certificate number gives a null
            // length, which is not equal to 4 and so adds the error. Only the length is tested
            // here.
            if (((ClientConfigurationFrance)client.FiscalModulImplementationConfiguration)?.CertificateNumber?.Length != 4)
            {
                errors.Add(new ValidationError(ErrorLevel.Error, "Certificate number in client configuration must be set (4 digits)."));
            }

            if (string.IsNullOrEmpty(((ClientConfigurationFrance)client.FiscalModulImplementationConfiguration)?.CertifiedVersions))
            {
                errors.Add(new ValidationError(ErrorLevel.Error, "Certified versions in client configuration must be set. Use ; to separate more then one version."));
            }

            // The null-conditional chain turns a missing cash register, software object or version
            // into null, which IsNullOrEmpty catches. The dot test runs only for a non-empty
            // version: "6" fails and "6.0" passes.
            if(string.IsNullOrEmpty(client.CashRegister?.Software?.Version))
            {
                errors.Add(new ValidationError(ErrorLevel.Error, "Cashregister software version must not be null or empty."));
            }
            else if(!client.CashRegister.Software.Version.Contains("."))
            {
                errors.Add(new ValidationError(ErrorLevel.Error, "Cashregister software version must contain at least one dot (for instance 6.0)."));
            }

            return errors;
        }

        /// <summary>
        /// Indicates, if a client is an 'Association Law 1901' client.
        /// </summary>
        /// <param name="client">The client to examine.</param>
        /// <returns>'true' if client is an association under the Law of 1901 (Loi du 1er juillet 1901), otherwise 'false'.</returns>
        public static bool IsAssociationLaw1901(FiscalClient client)
        {
            // Takes the first company parameter with the association name. A null client, no
            // parameters, no match, or a value that does not parse all yield null or false, so the
            // method returns false and the company branch is used.
            string parameterValue = client?.CompanyParameter?.FirstOrDefault(f => string.Equals(f.ParameterName, ASSOCIATION_LAW1901_PARAMETER_NAME, StringComparison.OrdinalIgnoreCase))?.ParameterValue;
            bool isAssociation;
            return bool.TryParse(parameterValue, out isAssociation) && isAssociation;
        }

        /// <summary>
        /// Each of the four identification types is tested separately, and each missing one adds
        /// its own error, so a client lacking all four gets four errors.
        /// </summary>
        private List<ValidationError> _ValidateCompanyIdentification(FiscalClient client)
        {
            List<ValidationError> errors = new List<ValidationError>();
            if (!CompanyIdentificationSet(client, IdentificationType.VatNumber))
            {
                errors.Add(new ValidationError(ErrorLevel.Error, "Vat number must be set for french fiscal client."));
            }

            if (!CompanyIdentificationSet(client, IdentificationType.BusinessIdenticationNumber))
            {
                errors.Add(new ValidationError(ErrorLevel.Error, "Business identification number (Siren) must be set for french fiscal client."));
            }

            if (!CompanyIdentificationSet(client, IdentificationType.StatisticalClassification))
            {
                errors.Add(new ValidationError(ErrorLevel.Error, "Statistical classification (Nomenclature d'activités française) must be set for french fiscal client."));
            }

            if (!CompanyIdentificationSet(client, IdentificationType.CommercialRegisterNumber))
            {
                errors.Add(new ValidationError(ErrorLevel.Error, "Commercial register number (Registre du commerce et des sociétés) must be set for french fiscal client."));
            }

            // A non-empty SIRET store parameter takes precedence: when present, only it is checked
            // and client.StoreNumber is ignored. When it is absent or empty, the store number must
            // meet the same 5-character numeric rule instead.
            string storeParameterValue = client.StoreParameter?.FirstOrDefault(f => f.ParameterName == SIRET_STOREPARAMETER_NAME)?.ParameterValue;

            int parsedNumber;

            if (!string.IsNullOrEmpty(storeParameterValue))
            {
                // The length and numeric tests are independent and can both fire for one value.
                // For example, "12a" is the wrong length and is not numeric, giving two errors,
                // while "01234" passes both.
                if (storeParameterValue.Length != 5)
                {
                    errors.Add(new ValidationError(ErrorLevel.Error, "Store parameter for siret must be 5 digits long."));
                }

                if (!int.TryParse(storeParameterValue, out parsedNumber))
                {
                    errors.Add(new ValidationError(ErrorLevel.Error, "Store parameter for siret must only contain numbers."));
                }
            }
            else
            {
                // A null store number gives a null length, which differs from 5 and so reports the
                // error.
                if (client.StoreNumber?.Length != 5)
                {
                    errors.Add(new ValidationError(ErrorLevel.Error, "Store number must be 5 digits long."));
                }

                // int.TryParse returns false for null, so a null store number reports this error
                // as well as the length error above.
                if (!int.TryParse(client.StoreNumber, out parsedNumber))
                {
                    errors.Add(new ValidationError(ErrorLevel.Error, "Store number must only contain numbers."));
                }
            }

            return errors;
        }

        /// <summary>
        /// This is static because, unlike the company branch, it does not call
        /// CompanyIdentificationSet. It reads the business identification directly from
        /// client.CompanyIdentification.
        /// </summary>
        private static List<ValidationError> _ValidateAssociationIdentification(FiscalClient client)
        {
            List<ValidationError> errors = new List<ValidationError>();

            // Association 1901: Business identification number stands for the RNA number prefixed with a 'W'.
            string businessId = client.CompanyIdentification?.FirstOrDefault(f => f.Type == IdentificationType.BusinessIdenticationNumber)?.Identification;
            // A missing identification list, a missing business-number entry, and an empty value
            // all arrive here as null or empty and produce the same error.
            if (string.IsNullOrEmpty(businessId))
            {
                errors.Add(new ValidationError(ErrorLevel.Error, "Business identification number (RNA) must be set for french association (Law of 1901)."));
            }
            else if (!FranceValidation.IsValidRnaNumber(businessId))
            {
                errors.Add(new ValidationError(ErrorLevel.Error, "RNA number must be 'W' followed by a 9 digit number."));
            }

            // For an association the SIRET store parameter is optional and is checked only when
            // present, but it must then be a full SIRET instead of the 5-digit form used for
            // companies. An absent parameter adds no error, and the store number is not checked in
            // this branch.
            string storeParameterValue = client.StoreParameter?.FirstOrDefault(f => f.ParameterName == SIRET_STOREPARAMETER_NAME)?.ParameterValue;
            if (!string.IsNullOrEmpty(storeParameterValue) && !FranceValidation.IsValidSiretNumber(storeParameterValue))
            {
                errors.Add(new ValidationError(ErrorLevel.Error, "Store parameter for siret must be the complete 14 digit SIRET for french association (Law of 1901)."));
            }

            return errors;
        }

        /// <summary>
        /// First throws InvalidOperationException if FranceValidation.SupportedVatDefinitions has
        /// no entry with VatIdentification 5.
        /// </summary>
        public override Vat TaxFreeVat => FranceValidation.SupportedVatDefinitions.First(f => f.VatIdentification == 5);
        public override List<BusinessSector> SupportedBusinessSectors => new List<BusinessSector>
        {
            BusinessSector.Retail,
            BusinessSector.Hospitality,
            BusinessSector.PersonTransport,
            BusinessSector.ECharging,
            BusinessSector.Parking,
            BusinessSector.VendingMachines,
            BusinessSector.GasStation
        };
        /// <summary>
        /// This covers the same seven sectors as SupportedBusinessSectors, in the same order. Each
        /// sector carries one legislation entry with Id 1 and the same article text.
        /// </summary>
        public override List<BusinessSectorData> FiscalBusinessSectors => new List<BusinessSectorData>
        {
            new BusinessSectorData() { BusinessSector = BusinessSector.Retail, Remarks=null, Legislations = new List<BusinessSectorLegislations>()
            {
                new BusinessSectorLegislations()
                {
                    Id= 1, Description = "Code général des impôts, article 286, I, 3° bis, articles 289 bis, 290 et 290 A"
                }
            }},
            new BusinessSectorData() { BusinessSector = BusinessSector.Hospitality, Remarks=null, Legislations = new List<BusinessSectorLegislations>()
                {
                    new BusinessSectorLegislations()
                    {
                        Id = 1, Description = "Code général des impôts, article 286, I, 3° bis, articles 289 bis, 290 et 290 A"
                    }
                } },
            new BusinessSectorData() { BusinessSector = BusinessSector.PersonTransport, Remarks=null, Legislations = new List<BusinessSectorLegislations>()
            {
                new BusinessSectorLegislations()
                {
                    Id = 1, Description = "Code général des impôts, article 286, I, 3° bis, articles 289 bis, 290 et 290 A"
                }
            } },
            new BusinessSectorData() { BusinessSector = BusinessSector.ECharging, Remarks=null, Legislations = new List<BusinessSectorLegislations>()
            {
                new BusinessSectorLegislations()
                {
                    Id = 1, Description = "Code général des impôts, article 286, I, 3° bis, articles 289 bis, 290 et 290 A"
                }
            } },
            new BusinessSectorData() { BusinessSector = BusinessSector.Parking, Remarks=null, Legislations = new List<BusinessSectorLegislations>()
            {
                new BusinessSectorLegislations()
                {
                    Id = 1, Description = "Code général des impôts, article 286, I, 3° bis, articles 289 bis, 290 et 290 A"
                }
            } },
            new BusinessSectorData() { BusinessSector = BusinessSector.VendingMachines, Remarks=null, Legislations = new List<BusinessSectorLegislations>()
            {
                new BusinessSectorLegislations()
                {
                    Id = 1, Description = "Code général des impôts, article 286, I, 3° bis, articles 289 bis, 290 et 290 A"
                }
            } },
            new BusinessSectorData() { BusinessSector = BusinessSector.GasStation, Remarks=null, Legislations = new List<BusinessSectorLegislations>()
            {
                new BusinessSectorLegislations()
                {
                    Id = 1, Description = "Code général des impôts, article 286, I, 3° bis, articles 289 bis, 290 et 290 A"
                }
            } }
        };
    }
}
