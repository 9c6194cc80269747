/*
 * Describes what the Slovenian fiscal module supports and validates a client's Slovenian setup.
 * The base class, typed on the Slovenian required attribute, reads these overrides. Most of them
 * return fixed lists, and every list property builds a new list on each access, so a caller that
 * changes one affects only its own copy. VAT rates come from SloveniaValidation, and TaxFreeVat is
 * chosen from that same set. ValidateClientImplementation throws when the client is not a
 * Slovenian client with a Slovenian configuration. For any other problem it adds one
 * ValidationError per failed check, so one call reports every problem rather than stopping at the
 * first.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using NorleZo.Common;
using NorleZo.Common.Validation;
using NorleZo.Fiscalisation.Configuration;
using NorleZo.Fiscalisation.Entities;
using NorleZo.Fiscalisation.Model;
using NorleZo.Fiscalisation.Model.Document;

namespace NorleZo.Fiscalisation.Implementation.Slovenia
{
    public class SlovenienFiscalProperties : FiscalCountryPropertiesBase<SloveniaFiscalisationRequiredAttribute>
    {
        /// <summary>
        /// These four names serve two purposes: they are the keys read through GetStoreParameter
        /// during validation, and they are the Name and Caption of the EntityParameters entries.
        /// </summary>
        [Newtonsoft.Json.JsonIgnore]
        public const string STORE_CADASTRALNUMBER = "CadastralNumber";
        [Newtonsoft.Json.JsonIgnore]
        public const string STORE_BUILDINGNUMBER = "BuildingNumber";
        [Newtonsoft.Json.JsonIgnore]
        public const string STORE_BUILDINGSECTIONNUMBER = "BuildingSectionNumber";
        /// <summary>
        /// When this parameter holds a value, validation checks only that value and skips the
        /// address and land-register checks.
        /// </summary>
        [Newtonsoft.Json.JsonIgnore]
        public const string STORE_BUSINESSPREMISETYPE = "BusinessPremiseType";    // use this if space is not street address

        public override FiscalCountry FiscalCountry { get { return FiscalCountry.Slovenia; } }
        /// <summary>
        /// A new Version 1.1.7 is created on each read, so comparing instances by reference never
        /// matches.
        /// </summary>
        public override Version CountryModuleVersion { get { return new Version (1, 1, 7); } }
        public override CertificationType CertificationType { get { return CertificationType.NotNecessary; } }
        public override string SupportedLegislation { get { return "Act on tax invoice certification by the tax office (Zakon o davčnem potrjevanju računov (ZDavPR)) 2.7"; } }
        public override List<FiscalModuleEnvironment> SupportedEnvironments
        {
            // The module is listed for both local and cloud environments.
            get { return new List<FiscalModuleEnvironment>() { FiscalModuleEnvironment.Local, FiscalModuleEnvironment.Cloud } ; }
        }

        public override List<PlatformType> SupportedPlatformTypes
        {
            get { return new List<PlatformType>() { PlatformType.Linux, PlatformType.Windows, PlatformType.Ios, PlatformType.Android }; }
        }

        public override FiscalisationType FiscalisationType { get { return FiscalisationType.Online; } }
        public override bool FiscalLineInterface { get { return false; } }
        /// <summary>
        /// Receipt and Invoice, the fiscal document types, also appear in SupportedDocumentTypes
        /// below.
        /// </summary>
        public override List<DocumentType> FiscalDocumentTypes { get { return new List<DocumentType>() { DocumentType.Receipt, DocumentType.Invoice }; } }
        public override List<DocumentType> SupportedDocumentTypes { get { return new List<DocumentType>() { DocumentType.Receipt, DocumentType.EndOfDay, DocumentType.OpeningBalance, DocumentType.NullReceipt, DocumentType.PayIn, DocumentType.PayOut,
                    DocumentType.Invoice, DocumentType.LongTermOrder, DocumentType.PreliminaryReceipt, DocumentType.CustomerOrder, DocumentType.DeliveryNote, DocumentType.Inventory, DocumentType.ProformaInvoice, DocumentType.Purchase,
                    DocumentType.CashCheck, DocumentType.PaymentReceipt, DocumentType.AuditLog }; } }
        /// <summary>
        /// Only these two document types are marked as unsupported; any type in neither list is
        /// simply unlisted.
        /// </summary>
        public override List<DocumentType> NotSupportedDocumentTypes { get { return new List<DocumentType>() { DocumentType.MiscellaneousNonFiscal, DocumentType.PrintingReceipt }; } }

        /// <summary>
        /// SinglePurposeVoucher is the only payment type marked as unsupported. The business
        /// transaction list below still includes a SinglePurposeVoucher transaction type.
        /// </summary>
        public override List<PaymentType> SupportedPaymentTypes { get { return new List<PaymentType>() { PaymentType.Crypto, PaymentType.BankAccount, PaymentType.Cash, PaymentType.Cheque, PaymentType.CreditCard, PaymentType.CreditNote, PaymentType.Deposit, PaymentType.EcCard, PaymentType.CustomerCard, PaymentType.MobilePhoneApps, PaymentType.MultiPurposeVoucher, PaymentType.NoCash, PaymentType.None, PaymentType.Loyalty, PaymentType.PaymentProvider }; } }
        public override List<PaymentType> NotSupportedPaymentTypes { get { return new List<PaymentType>() { PaymentType.SinglePurposeVoucher }; } }
        /// <summary>
        /// The list is empty, so no payment type is marked as disallowing overpayment.
        /// </summary>
        public override List<PaymentType> OverpaymentNotAllowed { get { return new List<PaymentType>() { }; } }

        public override List<BusinessTransactionType> SupportedBusinessTransactionTypes { 
            get { return new List<BusinessTransactionType>() { BusinessTransactionType.PayIn, BusinessTransactionType.PayOut, BusinessTransactionType.Revenue, BusinessTransactionType.MoneyTransfer, BusinessTransactionType.MultiPurposeVoucher, BusinessTransactionType.SinglePurposeVoucher, BusinessTransactionType.CashDifference, BusinessTransactionType.Tip, BusinessTransactionType.CompanyTip, BusinessTransactionType.DepositOnEmpties, BusinessTransactionType.Deposit }; } }

        /// <summary>
        /// Discount is listed as unsupported alongside the two grant types.
        /// </summary>
        public override List<BusinessTransactionType> NotSupportedBusinessTransactionTypes { get { return new List<BusinessTransactionType>() { BusinessTransactionType.GrantGenuine, BusinessTransactionType.GrantUnreal, BusinessTransactionType.Discount }; } }

        /// <summary>
        /// Reads the shared collection from SloveniaValidation instead of building a new one, so
        /// every call sees the same definitions.
        /// </summary>
        public override ReadOnlyCollection<Vat> SupportedVatDefinitions { get => SloveniaValidation.SupportedVatDefinitions; }
        /// <summary>
        /// The dictionary maps each identification type to a display label and a mandatory flag.
        /// VAT number is mandatory and the business identification number is optional; the third
        /// argument is an empty string for both. The validator checks the tax number entry
        /// separately, through CompanyIdentificationSet.
        /// </summary>
        public override Dictionary<NorleZo.Fiscalisation.Configuration.CompanyIdentification.IdentificationType, CompanyIdentificationInformation> CompanyIdentification
        {
            get
            {
                return new Dictionary<NorleZo.Fiscalisation.Configuration.CompanyIdentification.IdentificationType, CompanyIdentificationInformation>()
                {
                    { NorleZo.Fiscalisation.Configuration.CompanyIdentification.IdentificationType.VatNumber, new CompanyIdentificationInformation("DDV", MandatoryType.Mandatory, "") },
                    { NorleZo.Fiscalisation.Configuration.CompanyIdentification.IdentificationType.BusinessIdenticationNumber, new CompanyIdentificationInformation("Matična številka", MandatoryType.Optional, "") }
                };
            }
        }

        public override bool CustomerDisplayMandatory { get { return false; } }
        public override bool TerminalSlaveSupported { get { return true; } }

        public override bool AuditLogMandatory { get { return false; } }
        public override bool MustRecordDocumentReprint { get { return false; } }
        public override ReceiptDomain ReprintAllowedDomain { get { return ReceiptDomain.All; } }

        public override bool MustSendClosingPerDay { get { return false; } }
        /// <summary>
        /// This value is paired with MustSendClosingPerDay returning false.
        /// </summary>
        public override int MaximumHourIntervalForClosing { get { return -1; } }

        public override ReturnAndSaleBehavior ReturnAndSaleBehavior { get { return ReturnAndSaleBehavior.OneReceiptAllowed; } }
        public override ReceiptDomain ReturnDomainAllowed { get { return ReceiptDomain.All; } }
        public override ReturnReferenceBehavior ReturnReferenceBehavior { get { return ReturnReferenceBehavior.Multiple; } }
        public override bool PrintFiscalDocumentNumber { get { return false; } }
        public override string GetCloudArchiveAccessLicense { get { return "CloudArchiveSI"; } }
        /// <summary>
        /// Takes the first supported VAT whose VatIdentification equals 5. LINQ First throws
        /// InvalidOperationException if no entry matches.
        /// </summary>
        public override Vat TaxFreeVat { get { return SloveniaValidation.SupportedVatDefinitions.First(f => f.VatIdentification == 5); } }

        public override string RequiredTimeZone { get { return null; } }

        public override bool SurchargesPossible { get { return true; } }
        public override bool TrainingModeAllowed { get { return false; } }
        public override bool AdditionalTaxesMayApply { get { return false; } }

        /// <summary>
        /// Every access returns four new STORE-level descriptors, all flagged Required. The Name
        /// and Caption of each come from the constants above.
        /// </summary>
        public override List<EntityParameterInfo> EntityParameters
        {
            get
            {
                return new List<EntityParameterInfo>()
                {
                    new EntityParameterInfo()
                    {
                        EntityType = "STORE",
                        Name = STORE_CADASTRALNUMBER,
                        Caption = STORE_CADASTRALNUMBER,
                        Required = true,
                        Description = "Cadastral number of the land register."
                    },
                    new EntityParameterInfo()
                    {
                        EntityType = "STORE",
                        Name = STORE_BUILDINGNUMBER,
                        Caption = STORE_BUILDINGNUMBER,
                        Required = true,
                        Description = "Name for building number of the land register."
                    },
                    new EntityParameterInfo()
                    {
                        EntityType = "STORE",
                        Name = STORE_BUILDINGSECTIONNUMBER,
                        Caption = STORE_BUILDINGSECTIONNUMBER,
                        Required = true,
                        Description = "Name for building section number of the land register."
                    },
                    new EntityParameterInfo()
                    {
                        EntityType = "STORE",
                        Name = STORE_BUSINESSPREMISETYPE,
                        Caption = STORE_BUSINESSPREMISETYPE,
                        Required = true,
                        Description = "The type of the business premise (movable or immovable business premise type, possible values A, B, C)."
                    }
                };
            }
        }

        /// <summary>
        /// The first three checks throw instead of reporting: a null client, a client whose country
        /// is not Slovenia, or a configuration that is not ClientConfigurationSlovenia. After that
        /// the method never throws for bad data. It returns the collected errors, and an empty list
        /// when nothing failed.
        /// </summary>
        protected override List<ValidationError> ValidateClientImplementation(FiscalClient client, bool isNewClient)
        {
            if (client == null)
            {
                throw new ArgumentNullException("client");
            }
            if (client.FiscalCountry != NorleZo.Fiscalisation.Configuration.FiscalCountry.Slovenia)
            {
                throw new ArgumentException("Client is not a slovenian client.");
            }
            ClientConfigurationSlovenia slovenianConfig = client.FiscalModulImplementationConfiguration as ClientConfigurationSlovenia;
            if (slovenianConfig == null)
            {
                throw new ArgumentException("Client is not a slovenian client configuration.");
            }

            List<ValidationError> errors = new List<ValidationError>();

            // The tax number is checked only after CompanyIdentificationSet confirms it is
            // present, so a missing number gives one error and skips the digit check.
            if (!CompanyIdentificationSet(client, NorleZo.Fiscalisation.Configuration.CompanyIdentification.IdentificationType.TaxNumber))
                errors.Add(new ValidationError(ErrorLevel.Error, "Tax number must be set for slovenian fiscal client."));
            else
            {
                // The number must parse as an Int32, so "12345678" passes but "9999999999" fails
                // because it exceeds 2147483647. A "TEST_" prefix, or the client's TestClient
                // flag, skips this check.
                if (!int.TryParse(client.CompanyTaxNumber, out Int32 _) && !client.CompanyTaxNumber.StartsWith("TEST_") && !client.TestClient)
                {
                    errors.Add(new ValidationError(ErrorLevel.Error, "Tax number must contain only numbers."));
                }
            }

            // Store and terminal numbers are checked on their own, one error each, in both
            // location branches.
            if (!NumberValidation.OnlyNumbersAndLetters(client.StoreNumber))
            {
                errors.Add(new ValidationError(ErrorLevel.Error, "Store number must only contain numbers and letters."));
            }

            if (!NumberValidation.OnlyNumbersAndLetters(client.TerminalNumber))
            {
                errors.Add(new ValidationError(ErrorLevel.Error, "Terminal number must only contain numbers and letters."));
            }

            // The branch is chosen by this parameter. A non-empty value is checked against A, B
            // and C after ToUpper. An empty or missing value requires a full address and all three
            // land-register numbers.
            string businessPremiseType = client.GetStoreParameter(STORE_BUSINESSPREMISETYPE);
            if (!string.IsNullOrEmpty(businessPremiseType))
            {
                if (!businessPremiseType.ToUpper().In("A", "B", "C"))
                {
                    errors.Add(new ValidationError(ErrorLevel.Error, "Business premise type must be one of this values 'A', 'B' or 'C'."));
                }
            }
            else
            {
                // A null address gives a single error. Otherwise each of the six empty fields adds
                // its own error, so an address with every field blank gives six errors.
                if (client.StoreAddress == null)
                {
                    errors.Add(new ValidationError(ErrorLevel.Error, "Store address must be set or use business premise type."));
                }
                else
                {
                    if (string.IsNullOrEmpty(client.StoreAddress.Street))
                    {
                        errors.Add(new ValidationError(ErrorLevel.Error, "Store address street field must be set or use business premise type."));
                    }

                    if (string.IsNullOrEmpty(client.StoreAddress.StreetNumber))
                    {
                        errors.Add(new ValidationError(ErrorLevel.Error, "Store address street number field must be set or use business premise type."));
                    }

                    if (string.IsNullOrEmpty(client.StoreAddress.PostalCode))
                    {
                        errors.Add(new ValidationError(ErrorLevel.Error, "Store address postal code field must be set or use business premise type."));
                    }

                    if (string.IsNullOrEmpty(client.StoreAddress.City))
                    {
                        errors.Add(new ValidationError(ErrorLevel.Error, "Store address city field must be set or use business premise type."));
                    }

                    if (string.IsNullOrEmpty(client.StoreAddress.Community))
                    {
                        errors.Add(new ValidationError(ErrorLevel.Error, "Store address community field must be set or use business premise type."));
                    }

                    if (string.IsNullOrEmpty(client.StoreAddress.CountryCode))
                    {
                        errors.Add(new ValidationError(ErrorLevel.Error, "Store address country code field must be set or use business premise type."));
                    }
                }

                // The if/else-if pair gives at most one error per land-register parameter: one for
                // a missing value, or one for a value that is present but not numeric, such as
                // "12A".
                if (string.IsNullOrEmpty(client.GetStoreParameter(STORE_CADASTRALNUMBER)))
                {
                    errors.Add(new ValidationError(ErrorLevel.Error, "Cadastral number parameter has to be set or use business premise type."));
                }
                else if (!NumberValidation.OnlyNumbers(client.GetStoreParameter(STORE_CADASTRALNUMBER)))
                {
                    errors.Add(new ValidationError(ErrorLevel.Error, "Cadastral number parameter must contain only numbers."));
                }

                if (string.IsNullOrEmpty(client.GetStoreParameter(STORE_BUILDINGNUMBER)))
                {
                    errors.Add(new ValidationError(ErrorLevel.Error, "Building number parameter has to be set or use business premise type."));
                }
                else if (!NumberValidation.OnlyNumbers(client.GetStoreParameter(STORE_BUILDINGNUMBER)))
                {
                    errors.Add(new ValidationError(ErrorLevel.Error, "Building number parameter must contain only numbers."));
                }

                if (string.IsNullOrEmpty(client.GetStoreParameter(STORE_BUILDINGSECTIONNUMBER)))
                {
                    errors.Add(new ValidationError(ErrorLevel.Error, "Building section number parameter has to be set or use business premise type."));
                }
                else if (!NumberValidation.OnlyNumbers(client.GetStoreParameter(STORE_BUILDINGSECTIONNUMBER)))
                {
                    errors.Add(new ValidationError(ErrorLevel.Error, "Building section number parameter must contain only numbers."));
                }
            }

            // This check applies in both location branches.
            if (!client.StoreOpeningDate.HasValue)
            {
                errors.Add(new ValidationError(ErrorLevel.Error, "Client store opening date (can be set at store level) must be set."));
            }

            // At least one of the two software-company fields must be filled. A foreign name alone
            // passes, because the next check runs only when a tax number is given.
            if (string.IsNullOrEmpty(slovenianConfig.SoftwareCompanyForeignName) && string.IsNullOrEmpty(slovenianConfig.SoftwareCompanyTaxNumber))
            {
                errors.Add(new ValidationError(ErrorLevel.Error, "Either tax number or foreign name of software company in SL configuration must be set."));
            }

            // A non-empty software-company tax number must parse as an Int32; the TEST_ exemption
            // used for the client's own tax number does not apply here.
            if (!string.IsNullOrEmpty(slovenianConfig.SoftwareCompanyTaxNumber) && !int.TryParse(slovenianConfig.SoftwareCompanyTaxNumber, out Int32 _))
            {
                errors.Add(new ValidationError(ErrorLevel.Error, "Software company tax number (client configuration for SL) must contain only numbers."));
            }

            return errors;
        }

        /// <summary>
        /// Seven sectors in a new list on each access. FiscalBusinessSectors below lists the same
        /// seven sectors in the same order.
        /// </summary>
        public override List<BusinessSector> SupportedBusinessSectors
            => new List<BusinessSector>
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
        /// Each sector gets its own new entry carrying a single legislation record with Id 1 and
        /// the same description. VendingMachines is the only sector with a remark; the others have
        /// null remarks.
        /// </summary>
        public override List<BusinessSectorData> FiscalBusinessSectors
            => new List<BusinessSectorData>
            {
                new BusinessSectorData
                {
                    BusinessSector = BusinessSector.Retail,
                    Remarks = null,
                    Legislations = new List<BusinessSectorLegislations>
                    {
                        new BusinessSectorLegislations { Id = 1, Description = "ZDavPR, Uradni list RS 57/15 et seq."}
                    }
                },
                new BusinessSectorData
                {
                    BusinessSector = BusinessSector.Hospitality,
                    Remarks = null,
                    Legislations = new List<BusinessSectorLegislations>
                    {
                        new BusinessSectorLegislations { Id = 1, Description = "ZDavPR, Uradni list RS 57/15 et seq."}
                    }
                },
                new BusinessSectorData
                {
                    BusinessSector = BusinessSector.PersonTransport,
                    Remarks = null,
                    Legislations = new List<BusinessSectorLegislations>
                    {
                        new BusinessSectorLegislations { Id = 1, Description = "ZDavPR, Uradni list RS 57/15 et seq."}
                    }
                },
                new BusinessSectorData
                {
                    BusinessSector = BusinessSector.ECharging,
                    Remarks = null,
                    Legislations = new List<BusinessSectorLegislations>
                    {
                        new BusinessSectorLegislations { Id = 1, Description = "ZDavPR, Uradni list RS 57/15 et seq."}
                    }
                },
                new BusinessSectorData
                {
                    BusinessSector = BusinessSector.Parking,
                    Remarks = null,
                    Legislations = new List<BusinessSectorLegislations>
                    {
                        new BusinessSectorLegislations { Id = 1, Description = "ZDavPR, Uradni list RS 57/15 et seq."}
                    }
                },
                new BusinessSectorData
                {
                    BusinessSector = BusinessSector.VendingMachines,
                    Remarks = "Vending-machine sales follow a dedicated data-reporting route rather than the ordinary POS receipt route.",
                    Legislations = new List<BusinessSectorLegislations>
                    {
                        new BusinessSectorLegislations { Id = 1, Description = "ZDavPR, Uradni list RS 57/15 et seq."}
                    }
                },
                new BusinessSectorData
                {
                    BusinessSector = BusinessSector.GasStation,
                    Remarks = null,
                    Legislations = new List<BusinessSectorLegislations>
                    {
                        new BusinessSectorLegislations { Id = 1, Description = "ZDavPR, Uradni list RS 57/15 et seq."}
                    }
                }
            };
    }
}
