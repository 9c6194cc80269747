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

namespace NorleZo.Fiscalisation.Implementation.Austria
{
    /// <summary>
    /// Marks properties required for Austria; the base class is specialised on this attribute.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property)]
    public class AustrianFiscalisationRequiredAttribute : RequiredAttribute
    {
    }

    public class AustrianFiscalProperties : FiscalCountryPropertiesBase<AustrianFiscalisationRequiredAttribute>
    {
        #region Properties

        /// <summary>The configured fiscal country</summary>
        public override FiscalCountry FiscalCountry
        {
            get { return FiscalCountry.Austria; }
        }

        /// <summary>
        /// The version of this module
        /// </summary>
        public override Version CountryModuleVersion
        {
            // A new instance is created on every read.
            get { return new Version(1, 1, 0); }
        }

        /// <summary>
        /// The supported fiscal environments 
        /// </summary>
        public override List<FiscalModuleEnvironment> SupportedEnvironments
        {
            get
            {
                // A fresh list is returned on every read, so callers may change it without
                // affecting later reads.
                return new List<FiscalModuleEnvironment>
                {
                    FiscalModuleEnvironment.Local,
                    FiscalModuleEnvironment.Cloud
                };
            }
        }

        /// <summary>
        /// Flag if country supports local tcp/ip for special features
        /// </summary>
        public override bool FiscalLineInterface { get { return false; } }

        /// <summary>
        /// The supported fiscal document types
        /// </summary>
        public override List<DocumentType> FiscalDocumentTypes
        {
            get
            {
                return new List<DocumentType>
                {
                    DocumentType.Receipt,
                    DocumentType.NullReceipt,
                    DocumentType.PayIn,
                    DocumentType.PayOut,
                    DocumentType.CustomerOrder,
                    DocumentType.OpeningBalance
                };
            }
        }

        /// <summary>
        /// The supported document types of fiscal country
        /// </summary>
        public override List<DocumentType> SupportedDocumentTypes
        {
            get
            {
                return new List<DocumentType>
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
                    DocumentType.PreliminaryReceipt
                };
            }
        }

        /// <summary>
        /// The not supported document types of fiscal country
        /// </summary>
        public override List<DocumentType> NotSupportedDocumentTypes
        {
            get
            {
                return new List<DocumentType>
                {
                    DocumentType.MiscellaneousNonFiscal,
                    DocumentType.PrintingReceipt
                };
            }
        }

        /// <summary>
        /// The supported payment types of fiscal country
        /// </summary>
        public override List<PaymentType> SupportedPaymentTypes
        {
            get
            {
                // Cash types come first, then the no-cash types; the two lists share no entry, so
                // no duplicates arise.
                return AustrianValidation.GetCashPaymentTypes().Concat(AustrianValidation.GetNoCashPaymentTypes()).ToList();
            }
        }

        /// <summary>
        /// The not supported payment types of fiscal country
        /// </summary>
        public override List<PaymentType> NotSupportedPaymentTypes
        {
            get { return new List<PaymentType>(); }
        }

        /// <summary>
        /// The supported business transaction types of fiscal country
        /// </summary>
        public override List<BusinessTransactionType> SupportedBusinessTransactionTypes
        {
            // Every value of the enum is supported, so new enum members become supported
            // automatically.
            get { return EnumExtension.GetEnumValues<BusinessTransactionType>(); }
        }

        /// <summary>
        /// The not supported business transaction types of fiscal country
        /// </summary>
        public override List<BusinessTransactionType> NotSupportedBusinessTransactionTypes
        {
            get { return new List<BusinessTransactionType>(); }
        }

        /// <summary>
        /// Supported vat definitions
        /// </summary>
        public override ReadOnlyCollection<Vat> SupportedVatDefinitions
        {
            get { return AustrianValidation.SupportedVatDefinitions; }
        }

        /// <summary>
        /// Flag if customer display is mandatory
        /// </summary>
        public override bool CustomerDisplayMandatory { get { return false; } }

        /// <summary>
        /// Audit log is not required for Austria.
        /// </summary>
        public override bool AuditLogMandatory { get { return false; } }

        /// <summary>
        /// Flag if document reprint recording is required
        /// </summary>
        public override bool MustRecordDocumentReprint { get { return false; } }

        /// <summary>
        /// Reprints are allowed for receipts from any domain.
        /// </summary>
        public override ReceiptDomain ReprintAllowedDomain { get { return ReceiptDomain.All; } }

        /// <summary>
        /// Flag if closing commands are mandatory for the fiscal device
        /// </summary>
        public override bool MustSendClosingPerDay { get { return true; } }

        /// <summary>
        /// Configured hour interval when EndOfDay command is send
        /// -1 EndOfDay when all positions is send
        /// 2 Must send EndOfDay command each 2 hours
        /// </summary>
        public override int MaximumHourIntervalForClosing { get { return -1; } }

        /// <summary>
        /// Params to the country specific return
        /// </summary>
        public override ReturnAndSaleBehavior ReturnAndSaleBehavior { get { return ReturnAndSaleBehavior.OneReceiptAllowed; } }

        /// <summary>
        /// Return domains allowed (local or everything)
        /// </summary>
        public override ReceiptDomain ReturnDomainAllowed { get { return ReceiptDomain.All; } }

        /// <summary>
        /// Flag if return reference is required (can have multiple or only single one)
        /// </summary>
        public override ReturnReferenceBehavior ReturnReferenceBehavior { get { return ReturnReferenceBehavior.Multiple; } }

        /// <summary>
        /// Flag if the fiscal document number is printed on a document
        /// </summary>
        public override bool PrintFiscalDocumentNumber { get { return true; } }

        /// <summary>
        /// VAT definition for TaxFree.
        /// </summary>
        public override Vat TaxFreeVat { get { return AustrianValidation.SupportedVatDefinitions.FirstOrDefault(f => f.VatIdentification == 4); } }

        /// <summary>
        /// License to flag device to active if client has sw blue module
        /// </summary>
        public override string GetCloudArchiveAccessLicense { get { return "CloudArchiveAT"; } }

        /// <summary>
        /// Surcharges (Zuschlagsbeleg) are possible
        /// </summary>
        public override bool SurchargesPossible { get { return true; } }

        /// <summary>
        /// Flag if training mode is allowed
        /// </summary>
        public override bool TrainingModeAllowed { get { return true; } }

        #endregion

        /// <summary>
        /// Returns on the first error when no usable identification exists; otherwise it collects
        /// length errors for each identification type that is present.
        /// </summary>
        protected override List<ValidationError> ValidateClientImplementation(FiscalClient client)
        {
            if (client == null)
                throw new ArgumentNullException(nameof(client));

            var errorList = new List<ValidationError>();

            // At least one GLN, tax or VAT number must exist. A null list counts as none.
            if (client.CompanyIdentification == null || client.CompanyIdentification.Count(c => c.Type.In(CompanyIdentification.IdentificationType.GlnNumber, CompanyIdentification.IdentificationType.TaxNumber, CompanyIdentification.IdentificationType.VatNumber)) == 0)
            {
                // The message says germany, although this validator belongs to the Austrian
                // module.
                errorList.Add(new ValidationError(ErrorLevel.Error, "Company identification for germany must have vat or taxnumber.", ""));
                return errorList;
            }

            // Only the first entry of each type is checked; any further entries of the same type
            // go unvalidated.
            var vat = client.CompanyIdentification.FirstOrDefault(f => f.Type == CompanyIdentification.IdentificationType.VatNumber);
            var tax = client.CompanyIdentification.FirstOrDefault(f => f.Type == CompanyIdentification.IdentificationType.TaxNumber);
            var gln = client.CompanyIdentification.FirstOrDefault(f => f.Type == CompanyIdentification.IdentificationType.GlnNumber);

            if (vat != null && !string.IsNullOrEmpty(vat.Identification))
            {
                // A VAT number starting with TEST_ skips the length check entirely.
                if (!vat.Identification.StartsWith("TEST_"))
                {
                    // The lower bound can never fail here, because empty strings are already
                    // excluded above. In effect only lengths over 15 are rejected.
                    if (vat.Identification.Length < 1 || vat.Identification.Length > 15)
                        errorList.Add(new ValidationError(ErrorLevel.Error, "Vat number must be between 1 and 15 characters.", ""));
                }
            }

            if (tax != null && !string.IsNullOrEmpty(tax.Identification))
            {
                if (tax.Identification.Length < 1 || tax.Identification.Length > 15)
                    errorList.Add(new ValidationError(ErrorLevel.Error, "Tax number must be between 1 and 15 characters.", ""));
            }

            if (gln != null && !string.IsNullOrEmpty(gln.Identification))
            {
                // The GLN must be exactly 13 characters long; its digits and check digit are not
                // examined.
                if (gln.Identification.Length != 13)
                    errorList.Add(new ValidationError(ErrorLevel.Error, "Gln number must be 13 characters long.", ""));
            }
            
            return errorList;
        }
    }

}
