/*
 * Declares what the platform allows when no fiscalisation applies. The only supported document
 * type is MiscellaneousNonFiscal, and every other document type, every payment type and every
 * business transaction type is reported as unsupported. Closing, display, audit-log and reprint
 * duties are all switched off. FiscalDocumentTypes is null rather than empty, so callers must
 * check it for null. TaxFreeVat throws because there are no VAT rates here.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel.DataAnnotations;
using NorleZo.Common;
using NorleZo.Common.Attributes;
using NorleZo.Common.Validation;
using NorleZo.Fiscalisation.Configuration;
using NorleZo.Fiscalisation.Model;
using NorleZo.Fiscalisation.Model.Document;

namespace NorleZo.Fiscalisation.Implementation.NoFiscalisation
{
    public class NoFiscalisationProperties : FiscalCountryPropertiesBase<RequiredAttribute>
    {
        public override FiscalCountry FiscalCountry => FiscalCountry.NoFiscalisation;

        public override bool FiscalLineInterface
        {
            get { return false; }
        }

        public override bool MustSendClosingPerDay
        {
            get { return false; }
        }

        public override int MaximumHourIntervalForClosing
        {
            // -1 is returned together with MustSendClosingPerDay false; it is not a real hour
            // count.
            get { return -1; }
        }

        public override List<DocumentType> FiscalDocumentTypes
        {
            get { return null; }
        }

        public override bool CustomerDisplayMandatory
        {
            get { return false; }
        }

        public override bool AuditLogMandatory
        {
            get { return false; }
        }

        public override bool MustRecordDocumentReprint
        {
            get { return false; }
        }

        public override ReceiptDomain ReprintAllowedDomain
        {
            get { return ReceiptDomain.All; }
        }

        public override ReturnAndSaleBehavior ReturnAndSaleBehavior
        {
            get { return ReturnAndSaleBehavior.OneReceiptAllowed; }
        }

        public override ReceiptDomain ReturnDomainAllowed
        {
            get { return ReceiptDomain.All; }
        }

        public override ReturnReferenceBehavior ReturnReferenceBehavior
        {
            get { return ReturnReferenceBehavior.Multiple; }
        }

        public override bool PrintFiscalDocumentNumber
        {
            get { return false; }
        }

        public override List<DocumentType> SupportedDocumentTypes
        {
            // A new list is built on every read, so a caller that changes it does not affect later
            // reads.
            get { return new List<DocumentType>() { DocumentType.MiscellaneousNonFiscal }; }
        }

        public override List<DocumentType> NotSupportedDocumentTypes
        {
            get
            {
                // The complement of SupportedDocumentTypes is built from all enum values minus
                // MiscellaneousNonFiscal. A new DocumentType member therefore lands in the
                // unsupported list automatically.
                var supported = EnumExtension.GetEnumValues<DocumentType>();
                // Remove deletes only the first match and returns false without throwing if the
                // value is absent.
                supported.Remove(DocumentType.MiscellaneousNonFiscal);
                return supported;
            }
        }

        public override ReadOnlyCollection<Vat> SupportedVatDefinitions
        {
            // An empty read-only collection: no VAT rate is valid without fiscalisation.
            get { return new ReadOnlyCollection<Vat>(new List<Vat>()); }
        }

        public override List<PaymentType> SupportedPaymentTypes
        {
            get { return new List<PaymentType>(); }
        }

        public override List<PaymentType> NotSupportedPaymentTypes
        {
            // All payment types are unsupported, the mirror of the empty SupportedPaymentTypes
            // list above.
            get { return EnumExtension.GetEnumValues<PaymentType>(); }
        }
        
        public override List<BusinessTransactionType> SupportedBusinessTransactionTypes
        {
            get { return new List<BusinessTransactionType>(); }
        }

        public override List<BusinessTransactionType> NotSupportedBusinessTransactionTypes
        {
            get { return EnumExtension.GetEnumValues<BusinessTransactionType>(); }
        }

        public override bool SurchargesPossible
        {
            get { return true; }
        }

        public override bool TrainingModeAllowed
        {
            get { return false; }
        }

        public override string GetCloudArchiveAccessLicense
        {
            get { return "NOT USED"; }
        }

        /// <summary>
        /// A null client throws, while any non-null client passes. The method returns null rather
        /// than an empty list, so callers that enumerate the result must handle null.
        /// </summary>
        protected override List<ValidationError> ValidateClientImplementation(FiscalClient client)
        {
            if (client == null) throw new ArgumentNullException("client");
            return null;
        }

        public override Version CountryModuleVersion
        {
            get { return new Version(1, 0, 0); }
        }

        public override Vat TaxFreeVat
        {
            // Throws on every read; code that reads TaxFreeVat for every country must catch
            // NotSupportedException or check FiscalCountry first.
            get { throw new NotSupportedException("No tax free vat without fiscalisation."); }
        }
    }
}
