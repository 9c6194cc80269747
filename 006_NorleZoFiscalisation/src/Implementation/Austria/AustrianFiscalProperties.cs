/*
 * Describes the Austrian fiscal module to the shared base class. It holds fixed tables for
 * documents, payments, VAT, company identifiers, business sectors and number formats, plus a
 * client check. Most members are expression-bodied properties that build a new list or dictionary
 * on each read, so a caller can change what it gets without affecting later reads. VAT and payment
 * data come from AustrianValidation, and two properties are derived from sibling properties, so
 * the static tables there and the exclusion lists here must stay in step.
 * ValidateClientImplementation gathers identifier problems into a list rather than throwing,
 * except on a null client.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using NorleZo.Common;
using NorleZo.Common.Validation;
using NorleZo.Fiscalisation.Configuration;
using static NorleZo.Fiscalisation.Configuration.CompanyIdentification;
using NorleZo.Fiscalisation.Model;
using NorleZo.Fiscalisation.Model.Document;

using System.Collections.ObjectModel;
using NorleZo.Fiscalisation.Entities;

namespace NorleZo.Fiscalisation.Implementation.Austria
{
    public class AustrianFiscalProperties : FiscalCountryPropertiesBase<AustrianFiscalisationRequiredAttribute>
    {
        public override FiscalCountry FiscalCountry => FiscalCountry.Austria;

        public override Version CountryModuleVersion => new Version(1, 1, 14);

        public override CertificationType CertificationType => CertificationType.NotNecessary;

        public override List<FiscalModuleEnvironment> SupportedEnvironments => new List<FiscalModuleEnvironment>()
        {
            FiscalModuleEnvironment.Local,
            FiscalModuleEnvironment.Cloud,
        };

        public override List<PlatformType> SupportedPlatformTypes =>
            new List<PlatformType> { PlatformType.Linux, PlatformType.Windows, PlatformType.Ios, PlatformType.Android };

        public override string SupportedLegislation => "Cash register security regulation (Registrierkassensicherheitsverordnung, RKSV) 2021-05-07";

        public override FiscalisationType FiscalisationType => FiscalisationType.Signature;
        
        public override bool FiscalLineInterface => false;
        
        /// <summary>
        /// Each of these seven types also appears in SupportedDocumentTypes below.
        /// </summary>
        public override List<DocumentType> FiscalDocumentTypes => new List<DocumentType>
        {
            DocumentType.Receipt,
            DocumentType.NullReceipt,
            DocumentType.PayIn,
            DocumentType.PayOut,
            DocumentType.CustomerOrder,
            DocumentType.OpeningBalance,
            DocumentType.PaymentReceipt
        };

        /// <summary>
        /// These are the seventeen types the module accepts. This list, the fiscal list above and
        /// the unsupported list below are separate properties, and none of them is derived from
        /// another.
        /// </summary>
        public override List<DocumentType> SupportedDocumentTypes => new List<DocumentType>
        {
            DocumentType.CustomerOrder,
            DocumentType.DeliveryNote,
            DocumentType.EndOfDay,
            DocumentType.Inventory,
            DocumentType.Invoice,
            DocumentType.LongTermOrder,
            DocumentType.NullReceipt,
            DocumentType.OpeningBalance,
            DocumentType.PayIn,
            DocumentType.PayOut,
            DocumentType.ProformaInvoice,
            DocumentType.Purchase,
            DocumentType.Receipt,
            DocumentType.CashCheck,
            DocumentType.PreliminaryReceipt,
            DocumentType.PaymentReceipt,
            DocumentType.AuditLog
        };

        /// <summary>
        /// MiscellaneousNonFiscal and PrintingReceipt are listed explicitly as unsupported and
        /// appear in neither list above.
        /// </summary>
        public override List<DocumentType> NotSupportedDocumentTypes => new List<DocumentType>
        {
            DocumentType.MiscellaneousNonFiscal,
            DocumentType.PrintingReceipt
        };
        
        /// <summary>
        /// Joins the 14 cash types and the 2 no-cash types from AustrianValidation, then drops
        /// SinglePurposeVoucher, giving 15 types. The dropped type is the one listed in
        /// NotSupportedPaymentTypes, so a change to one list needs the matching change in the
        /// other.
        /// </summary>
        public override List<PaymentType> SupportedPaymentTypes => AustrianValidation.GetCashPaymentTypes()
            .Concat(AustrianValidation.GetNoCashPaymentTypes()).Where(w => w != PaymentType.SinglePurposeVoucher).ToList();
        
        public override List<PaymentType> NotSupportedPaymentTypes => new List<PaymentType>
        {
            PaymentType.SinglePurposeVoucher
        };

        /// <summary>
        /// Empty, so no payment type is flagged as refusing overpayment.
        /// </summary>
        public override List<PaymentType> OverpaymentNotAllowed => new List<PaymentType>
        {
        };

        /// <summary>
        /// Computed as every BusinessTransactionType value minus
        /// NotSupportedBusinessTransactionTypes. Adding an entry to that list removes it here
        /// automatically, and new enum values become supported by default.
        /// </summary>
        public override List<BusinessTransactionType> SupportedBusinessTransactionTypes => EnumExtension.GetEnumValues<BusinessTransactionType>().Except(NotSupportedBusinessTransactionTypes).ToList();

        public override List<BusinessTransactionType> NotSupportedBusinessTransactionTypes => new List<BusinessTransactionType>()
        {
            BusinessTransactionType.Discount,
        };

        /// <summary>
        /// Returns the shared read-only table from AustrianValidation rather than a copy, so this
        /// property and the position validation see the same VAT rows.
        /// </summary>
        public override ReadOnlyCollection<Vat> SupportedVatDefinitions => AustrianValidation.SupportedVatDefinitions;
        
        /// <summary>
        /// UID and tax numbers are marked mandatory, GLN is mandatory if available, and the
        /// remaining three are optional. The captions are the German labels for each identifier.
        /// </summary>
        public override Dictionary<IdentificationType, CompanyIdentificationInformation> CompanyIdentification =>
            new Dictionary<IdentificationType, CompanyIdentificationInformation>
        {
            { IdentificationType.VatNumber, new CompanyIdentificationInformation("UID Nummer", MandatoryType.Mandatory)},
            { IdentificationType.TaxNumber, new CompanyIdentificationInformation("Steuernummer", MandatoryType.Mandatory) },
            { IdentificationType.GlnNumber, new CompanyIdentificationInformation("GLN Nummer", MandatoryType.MandatoryIfAvailable) },
            { IdentificationType.StatisticalClassification, new CompanyIdentificationInformation("ÖNACE", MandatoryType.Optional) },
            { IdentificationType.CommercialRegisterNumber, new CompanyIdentificationInformation("Firmenbuchnummer", MandatoryType.Optional) },
            { IdentificationType.CommercialRegisterNumberOffice, new CompanyIdentificationInformation("Firmenbuchgericht", MandatoryType.Optional) }
        };

        public override bool CustomerDisplayMandatory => false;
        
        public override bool TerminalSlaveSupported => true;        
        
        public override bool AuditLogMandatory => false;

        public override bool MustRecordDocumentReprint => false;

        public override ReceiptDomain ReprintAllowedDomain => ReceiptDomain.All;

        public override bool MustSendClosingPerDay => true;
        
        public override int MaximumHourIntervalForClosing => -1;

        public override ReturnAndSaleBehavior ReturnAndSaleBehavior => ReturnAndSaleBehavior.OneReceiptAllowed;

        public override ReceiptDomain ReturnDomainAllowed => ReceiptDomain.All;

        public override ReturnReferenceBehavior ReturnReferenceBehavior => ReturnReferenceBehavior.Multiple;

        public override bool PrintFiscalDocumentNumber => true;

        /// <summary>
        /// Picks the row with identification 4, the 0% rate that skips percentage validation.
        /// FirstOrDefault yields null if that row is removed from the table.
        /// </summary>
        public override Vat TaxFreeVat => AustrianValidation.SupportedVatDefinitions.FirstOrDefault(f => f.VatIdentification == 4);

        public override string GetCloudArchiveAccessLicense => "CloudArchiveAT";
        
        public override string RequiredTimeZone => null;
        
        public override bool SurchargesPossible => true;
        
        public override bool TrainingModeAllowed => true;
        
        /// <summary>
        /// Accepts one or more ASCII letters or digits only: "Store01" passes, while "Store-1" and
        /// an empty string fail.
        /// </summary>
        public override string StoreNumberValidCharsRegex => "^[a-zA-Z0-9]+$";
        
        /// <summary>
        /// Same rule as the store number.
        /// </summary>
        public override string TerminalNumberValidCharsRegex => "^[a-zA-Z0-9]+$";
        
        public override bool AdditionalTaxesMayApply => false;
        
        /// <summary>
        /// Lists the same seven sectors that FiscalBusinessSectors describes in detail.
        /// </summary>
        public override List<BusinessSector> SupportedBusinessSectors
        {
            get
            {
                var result = new List<BusinessSector>()
                {
                    BusinessSector.Retail,
                    BusinessSector.Hospitality,
                    BusinessSector.PersonTransport,
                    BusinessSector.ECharging,
                    BusinessSector.Parking,
                    BusinessSector.VendingMachines,
                    BusinessSector.GasStation,
                };

                return result;
            }
        }

        /// <summary>
        /// All seven sectors cite the same legislation with Id 1. The four automated sectors from
        /// ECharging onward also carry a remark about the special cash-turnover rules.
        /// </summary>
        public override List<BusinessSectorData> FiscalBusinessSectors => new List<BusinessSectorData>
        {
            new BusinessSectorData
            {
                BusinessSector = BusinessSector.Retail,
                Remarks = null,
                Legislations = new List<BusinessSectorLegislations> { new BusinessSectorLegislations { Id = 1, Description = "Registrierkassensicherheitsverordnung" } }
            },
            new BusinessSectorData
            {
                BusinessSector = BusinessSector.Hospitality,
                Remarks = null,
                Legislations = new List<BusinessSectorLegislations> { new BusinessSectorLegislations { Id = 1, Description = "Registrierkassensicherheitsverordnung" } }
            },
            new BusinessSectorData
            {
                BusinessSector = BusinessSector.PersonTransport,
                Remarks = null,
                Legislations = new List<BusinessSectorLegislations> { new BusinessSectorLegislations { Id = 1, Description = "Registrierkassensicherheitsverordnung" } }
            },
            new BusinessSectorData
            {
                BusinessSector = BusinessSector.ECharging,
                Remarks = "Note special rules for Vendingmachines and Automatons based on Barumsatzverordnung 2015 - BarUV",
                Legislations = new List<BusinessSectorLegislations> { new BusinessSectorLegislations { Id = 1, Description = "Registrierkassensicherheitsverordnung" } }
            },
            new BusinessSectorData
            {
                BusinessSector = BusinessSector.Parking,
                Remarks = "Note special rules for Vendingmachines and Automatons based on Barumsatzverordnung 2015 - BarUV",
                Legislations = new List<BusinessSectorLegislations> { new BusinessSectorLegislations { Id = 1, Description = "Registrierkassensicherheitsverordnung" } }
            },
            new BusinessSectorData
            {
                BusinessSector = BusinessSector.VendingMachines,
                Remarks = "Note special rules for Vendingmachines and Automatons based on Barumsatzverordnung 2015 - BarUV",
                Legislations = new List<BusinessSectorLegislations> { new BusinessSectorLegislations { Id = 1, Description = "Registrierkassensicherheitsverordnung" } }
            },
            new BusinessSectorData
            {
                BusinessSector = BusinessSector.GasStation,
                Remarks = "Note special rules for Vendingmachines and Automatons based on Barumsatzverordnung 2015 - BarUV",
                Legislations = new List<BusinessSectorLegislations> { new BusinessSectorLegislations { Id = 1, Description = "Registrierkassensicherheitsverordnung" } }
            }
        };

        /// <summary>
        /// Returns an empty list when the client passes, and only a null client throws. An entry of
        /// any of the GLN, tax or VAT types satisfies the first check, so a client with only a GLN
        /// goes on to the length checks.
        /// </summary>
        protected override List<ValidationError> ValidateClientImplementation(FiscalClient client, bool isNewClient)
        {
            if (client == null)
                throw new ArgumentNullException(nameof(client));
            
            var validationErrors = new List<ValidationError>();
            
            //company identification error
            if (client.CompanyIdentification == null || client.CompanyIdentification.Count(c => c.Type.In(IdentificationType.GlnNumber, IdentificationType.TaxNumber, IdentificationType.VatNumber)) == 0)
            {
                validationErrors.Add(new ValidationError(ErrorLevel.Error, "Company identification for germany must have vat or taxnumber.",""));
            }
            else
            {
                // Only the first entry of each type is checked; later entries of the same type are
                // not looked at.
                var vatNumber = client.CompanyIdentification.FirstOrDefault(f => f.Type == IdentificationType.VatNumber);
                var taxNumber = client.CompanyIdentification.FirstOrDefault(f => f.Type == IdentificationType.TaxNumber);
                var glnNumber = client.CompanyIdentification.FirstOrDefault(f => f.Type == IdentificationType.GlnNumber);

                
                // Empty values, and values starting with the prefix TEST_, skip the length rule,
                // so a test VAT number of any length is accepted.
                if (vatNumber != null && string.IsNullOrEmpty(vatNumber.Identification) == false && vatNumber.Identification.StartsWith("TEST_") == false)
                {
                    // Empty values were filtered out above, so only the upper bound can fail here:
                    // a 16-character value adds an error, while 15 characters pass.
                    if (vatNumber.Identification.Length < 1 || vatNumber.Identification.Length > 15)
                    {
                        validationErrors.Add(new ValidationError(ErrorLevel.Error, "Vat number must be between 1 and 15 characters.",""));
                    }
                }

                // Unlike the VAT number, a tax number has no TEST_ exemption, and only its upper
                // bound can fail in the same way.
                if (taxNumber != null && string.IsNullOrEmpty(taxNumber.Identification) == false)
                {
                    if (taxNumber.Identification.Length < 1 || taxNumber.Identification.Length > 15)
                    {
                        validationErrors.Add(new ValidationError(ErrorLevel.Error, "Tax number must be between 1 and 15 characters.",""));
                    }
                }
                
                if (glnNumber != null && string.IsNullOrEmpty(glnNumber.Identification) == false)
                {
                    // Only the length is checked, not the characters: a 12- or 14-character GLN
                    // fails, and any 13 characters pass.
                    if (glnNumber.Identification.Length != 13)
                    {
                        validationErrors.Add(new ValidationError(ErrorLevel.Error, "Gln number must be 13 characters long.",""));
                    }
                }
            }

            return validationErrors;
        }
    }
}
