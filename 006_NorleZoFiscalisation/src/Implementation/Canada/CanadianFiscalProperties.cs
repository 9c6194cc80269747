using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using NorleZo.Common.Validation;
using NorleZo.Fiscalisation.Configuration;
using NorleZo.Fiscalisation.Model;
using NorleZo.Fiscalisation.Model.Document;
using System;
using System.Text.RegularExpressions;

namespace NorleZo.Fiscalisation.Implementation.Canada
{
    /// <summary>
    /// Canadian settings; properties tagged with CanadaFiscalisationRequiredAttribute are the ones
    /// treated as required for this country.
    /// </summary>
    public class CanadianFiscalProperties : FiscalCountryPropertiesBase<CanadaFiscalisationRequiredAttribute>
    {
        /// <summary>
        /// The country that this fiscal interface belongs to.
        /// </summary>
        public override FiscalCountry FiscalCountry => FiscalCountry.Canada;

        /// <summary>
        /// Gets the version of the canadian country module.
        /// </summary>
        public override Version CountryModuleVersion => new Version(1, 0, 8);

        /// <summary>
        /// Gets enumeration value that determines whether fiscal interface is mandatory or optional in fiscal country.
        /// </summary>
        public override CertificationType CertificationType => CertificationType.Mandatory;

        /// <summary>
        /// Fiscal level interface support.
        /// Source: Canada Specification v1.8, Pas de Support du protocole ligne par ligne (3.1.4)
        /// </summary>
        public override bool FiscalLineInterface => false;

        /// <summary>
        /// Fiscalisation Source: Canada Specification V. 1.8 - Principe de fonctionnement (3.1.2)
        /// </summary>
        public override FiscalisationType FiscalisationType => FiscalisationType.SignatureWithOnline;

        /// <summary>
        /// Fiscal platforms supported.
        /// Source: Canada Specification v1.8, link on main page -> Bundle: Référence des types de données
        /// </summary>
        public override List<PlatformType> SupportedPlatformTypes => new List<PlatformType>()
        {
            PlatformType.Linux, PlatformType.Windows, PlatformType.Ios, PlatformType.Android
        };
        /// <summary>
        /// Fiscal document types that are supported by fiscal interface.
        /// Source: Canada Specification V. 1.8, https://atwork.revenuquebec.ca/downloads/gestion_commerciale/tous_sofacto/Specifications_fonctionnelles_logicielsCA.pdf
        /// </summary>
        public override List<DocumentType> FiscalDocumentTypes
        {
            get
            {
                // A new list is built on each read, so callers may change it without affecting
                // later reads.
                return new List<DocumentType>()
                {
                    DocumentType.Receipt, DocumentType.PreliminaryReceipt,
                    DocumentType.Invoice
                };
            }
        }

        /// <summary>
        /// Document types that are supported by fiscal interface.
        /// /// Source: Canada Specification v1.8, link on main page -> Bundle: Référence des types de données
        /// </summary>
        public override List<DocumentType> SupportedDocumentTypes
        {
            get
            {
                // NotSupportedDocumentTypes is derived from this list, so a type added here leaves
                // that list automatically.
                return new List<DocumentType>()
                {
                    DocumentType.Receipt,
                    DocumentType.Invoice,
                    DocumentType.PreliminaryReceipt,
                    DocumentType.LongTermOrder,
                    DocumentType.MiscellaneousNonFiscal,
                    DocumentType.PayIn,
                    DocumentType.PayOut,
                    DocumentType.OpeningBalance,
                    DocumentType.CashCheck,
                    DocumentType.EndOfDay,
                    DocumentType.NullReceipt,
                    DocumentType.AuditLog
                };
            }
        }

        /// <summary>
        /// Document types that are NOT supported by fiscal interface.
        /// </summary>
        public override List<DocumentType> NotSupportedDocumentTypes => Enum.GetValues(typeof(DocumentType)).OfType<DocumentType>().Where(x => !SupportedDocumentTypes.Contains(x)).ToList();

        /// <summary>
        /// Gets a list of supported payment types.
        /// Source: Canada fiscal specification v1.8, Modes de paiement
        /// </summary>
        public override List<PaymentType> SupportedPaymentTypes => CanadaValidation.SupportedPaymentTypesMapping.Keys.ToList();

        /// <summary>
        /// Gets a list of not supported payment types.
        /// </summary>
        public override List<PaymentType> NotSupportedPaymentTypes => Enum.GetValues(typeof(PaymentType)).OfType<PaymentType>().Where(x => !SupportedPaymentTypes.Contains(x)).ToList();

        /// <summary>
        ///     Gets a list of payment types for which overpayment is not allowed.
        /// </summary>
        public override List<PaymentType> OverpaymentNotAllowed => new List<PaymentType>();

        /// <summary>
        /// Source: Canada fiscal specification V1.8, Liste types événements
        /// </summary>
        public override List<BusinessTransactionType> SupportedBusinessTransactionTypes => new List<BusinessTransactionType>()
        {
            BusinessTransactionType.PayIn,
            BusinessTransactionType.PayOut,
            BusinessTransactionType.Revenue,
            BusinessTransactionType.MoneyTransfer,
            BusinessTransactionType.CashDifference,
            BusinessTransactionType.CompanyTip,
            BusinessTransactionType.Tip,
            BusinessTransactionType.MultiPurposeVoucher,
            BusinessTransactionType.SinglePurposeVoucher
        };

        /// <summary>
        ///  Gets a list of not supported business transaction types.
        /// </summary>
        public override List<BusinessTransactionType> NotSupportedBusinessTransactionTypes => Enum.GetValues(typeof(BusinessTransactionType)).OfType<BusinessTransactionType>().Where(x => !SupportedBusinessTransactionTypes.Contains(x)).ToList();

        /// <summary>
        ///  Source: Canada fiscal specification, v1.8, Détail échange - séquence ouverture journée
        /// </summary>
        public override ReadOnlyCollection<Vat> SupportedVatDefinitions => CanadaValidation.SupportedVatDefinitions;

        /// <summary>
        /// No setter or initializer is shown, so this stays at its default unless set in a
        /// constructor.
        /// </summary>
        public override Dictionary<CompanyIdentification.IdentificationType, CompanyIdentificationInformation>  CompanyIdentification { get; }

        /// <summary>
        /// Gets a bool value indicates whether customer display has to be realized independently on operation at cash register.
        /// Source: Canada fiscal specification V1.8, Affichage du montant à payer
        /// </summary>
        public override bool CustomerDisplayMandatory => false;

        /// <summary>
        /// Flag that indicates that this country's fiscal interface supports slave terminal operations.
        /// </summary>
        public override bool TerminalSlaveSupported => false;

        /// <summary>
        /// Source: Canada fiscal specification V.1.8, SrgJournal (chapter 10.4.34)
        /// </summary>
        public override bool AuditLogMandatory => true;

        /// <summary>
        /// Source: Canada fiscal specification V1.8, 3.1 PRINCIPES FONCTIONNELS and right below
        /// </summary>
        public override bool MustRecordDocumentReprint => true;

        /// <summary>
        /// Gets a value indicating in what domain reprinted receipt is allowed.
        /// Source: Canada fiscal specification V1.8, main page -> RetournerRapportCopie
        /// </summary>
        public override ReceiptDomain ReprintAllowedDomain => ReceiptDomain.All;

        /// <summary>
        /// Source: Canada fiscal specification V.1.8, SrgTotalisationCaisse
        /// </summary>
        public override bool MustSendClosingPerDay => false;

        /// <summary>
        /// Source: Canada fiscal specification V.1.8, SrgTotalisationCaisse
        /// </summary>
        public override int MaximumHourIntervalForClosing => -1;

        /// <summary>
        /// Abstraction on the behavior of the country specific fiscalisation, whether it allows separate return and/or sale receipts
        /// Source: Canada fiscal specification V1.9.4, SrgDocCommercial
        /// </summary>
        public override ReturnAndSaleBehavior ReturnAndSaleBehavior => ReturnAndSaleBehavior.MultiReceipt;

        /// <summary>
        /// Abstraction on the behavior of the country specific fiscalisation, whether return receipts need reference(s) to previous documents
        /// Source: Canada fiscal specification V1.9.4, SrgDocCommercial
        /// </summary>
        public override ReturnReferenceBehavior ReturnReferenceBehavior => ReturnReferenceBehavior.Single;

        /// <summary>
        /// Source: Canada fiscal specification v1.8, RetournerRapportCopie
        /// </summary>
        public override ReceiptDomain ReturnDomainAllowed => ReceiptDomain.All;

        /// <summary>
        /// Source: Canada fiscal specification V.1.8, Numero_doc_fiscal
        /// </summary>
        public override bool PrintFiscalDocumentNumber => true;

        /// <summary>
        /// Source: Canada fiscal specification V.1.8, LicenceClientAcces
        /// </summary>
        public override string GetCloudArchiveAccessLicense { get { return "CloudArchiveCA"; } }

        /// <summary>
        /// Gets a VAT configuration required for a tax-free case.
        /// </summary>
        public override Vat TaxFreeVat => CanadaValidation.SupportedVatDefinitions.FirstOrDefault(f => f.VatIdentification == 4);

        /// <summary>
        /// Source: Canada fiscal specification V.1.9.4, Par 11.6.8 DetailEchange (chapter 10.4.8)
        /// </summary>
        public override List<BusinessSector> SupportedBusinessSectors => new List<BusinessSector>()
        {
            BusinessSector.Hospitality
        };

        /// <summary>
        /// Source: Canada fiscal specification V.1.9.4, Par 11.6.8 DetailEchange (chapter 10.4.8)
        /// </summary>
        public override List<BusinessSectorData> FiscalBusinessSectors => new List<BusinessSectorData>()
        {
            new BusinessSectorData()
            {
                // Only Hospitality is in SupportedBusinessSectors, although PersonTransport also
                // has legislation data here and a code in CanadaValidation.
                BusinessSector = BusinessSector.Hospitality,
                Remarks = "Mandatory billing measures",
                Legislations = new List<BusinessSectorLegislations>()
                {
                    new BusinessSectorLegislations() {Id = 1, Description = "MandatoryBilling"}
                }
            },
            new BusinessSectorData()
            {
                BusinessSector = BusinessSector.PersonTransport,
                Remarks = "Mandatory billing measures",
                Legislations = new List<BusinessSectorLegislations>()
                {
                    new BusinessSectorLegislations() {Id = 1, Description = "MandatoryBilling"}
                }
            }
        };

        /// <summary>
        /// Validates client's configuration parameters.
        /// </summary>
        /// <param name="client">Reference to client object to validate.</param>
        /// <param name="isNewClient">Info whether or not client is new.</param>
        /// <returns>Collection of errors in configuration.</returns>
        protected override List<ValidationError> ValidateClientImplementation(FiscalClient client, bool isNewClient)
        {
            // Errors are collected rather than thrown, so a single call reports every problem with
            // the client setup.
            var errors = new List<ValidationError>();

            // Only this message names FiscalClient as its member; the others carry no member name.
            if (client.BusinessSector == null)
            {
                errors.Add(new ValidationError(ErrorLevel.Error, "Business sector of client must be set.", nameof(FiscalClient)));
            }

            // The pattern takes six characters with no space and only capital letters, so "H2X
            // 1Y4" and "h2x1y4" both fail while "H2X1Y4" passes.
            if (client?.CompanyAddress?.PostalCode == null || !Regex.IsMatch(client.CompanyAddress.PostalCode, @"^[A-Z]\d[A-Z]\d[A-Z]\d$"))
            {
                errors.Add(new ValidationError(ErrorLevel.Error, "Postal code must be in canadian format (A9A9A9)."));
            }

            // An empty version gets only the "must be set" error, because the parse check runs
            // only in the else branch.
            if (string.IsNullOrEmpty(client?.CashRegister?.Software?.Version))
            {
                errors.Add(new ValidationError(ErrorLevel.Error, "Cash register software version (= Certified Application Version) must be set."));
            }
            else if (!Version.TryParse(client?.CashRegister?.Software?.Version, out var _))
            {
                errors.Add(new ValidationError(ErrorLevel.Error, "Cash register software version (= Certified Application Version) does not come up to .NET naming conventions."));
            }

            // A missing or non-Canadian configuration both end up as null here.
            var config = client.FiscalModulImplementationConfiguration as ClientConfigurationCanada;

            if (config == null)
            {
                errors.Add(new ValidationError(ErrorLevel.Error, "No country specific client configuration found."));
                // Without a configuration the checks below cannot run, so the errors found so far
                // are returned at once.
                return errors;
            }

            if (string.IsNullOrEmpty(config?.RqPartnerId))
            {
                errors.Add(new ValidationError(ErrorLevel.Error, "Revenu Québec Partner identifier must be set."));
            }

            if (string.IsNullOrEmpty(config?.CertificationCode))
            {
                errors.Add(new ValidationError(ErrorLevel.Error, "Certification code must be set."));
            }

            if (string.IsNullOrEmpty(config?.LocationTimeZone))
            {
                errors.Add(new ValidationError(ErrorLevel.Error, "Location time zone must be set."));
            }

            if (string.IsNullOrEmpty(config?.MainUserName))
            {
                errors.Add(new ValidationError(ErrorLevel.Error, "User name must be set."));
            }

            // Nine digits, RT, then four digits, as in "123456789RT0001"; a lowercase "rt" fails.
            if (config?.GstNumberUser == null || !Regex.IsMatch(config.GstNumberUser, @"^\d{9}RT\d{4}$"))
            {
                errors.Add(new ValidationError(ErrorLevel.Error, "GST number user must come up to format 999999999RT9999."));
            }

            // Ten digits rather than the nine of the GST number, followed by TQ and four digits,
            // as in "1234567890TQ0001".
            if (config?.QstNumberUser == null || !Regex.IsMatch(config.QstNumberUser, @"^\d{10}TQ\d{4}$"))
            {
                errors.Add(new ValidationError(ErrorLevel.Error, "QST number user must come up to format 9999999999TQ9999."));
            }

            if (string.IsNullOrEmpty(config?.ApplicationVersionId))
            {
                errors.Add(new ValidationError(ErrorLevel.Error, "Certified Application Version ID must be set."));
            }

            // The previous version is checked the same way as the current software version, with
            // the same two-to-four part rule.
            if (string.IsNullOrEmpty(config?.ApplicationVersionPrevious))
            {
                errors.Add(new ValidationError(ErrorLevel.Error, "Previous Certified Application Version must be set."));
            }
            else if (!Version.TryParse(config?.ApplicationVersionPrevious, out var _))
            {
                errors.Add(new ValidationError(ErrorLevel.Error, "Previous Certified Application Version does not come up to .NET naming conventions."));
            }

            // Only null is rejected here, so an empty string passes this check.
            if (config?.ActivitySubSector == null)
            {
                errors.Add(new ValidationError(ErrorLevel.Error, "Sub sector must be set."));
            }

            return errors;
        }

        /// <summary>
        /// Gets a required fiscal system time zone.
        /// </summary>
        public override string RequiredTimeZone => null;

        /// <summary>
        /// Source: Canada fiscal specification 1.8, Autorisation_pourboire
        /// </summary>
        public override bool SurchargesPossible => true;

        /// <summary>
        /// Gets a bool value indicates whether country's fiscal regulations allow training mode operations.
        /// Source: Canada fiscal specification V1.8, Document de formation
        /// </summary>
        public override bool TrainingModeAllowed => true;

        /// <summary>
        /// Flag that indicates whether other taxes different than fiscal VAT value provided with VAT configurations, may apply in fiscal documents.
        /// </summary>
        public override bool AdditionalTaxesMayApply => false;

        /// <summary>
        /// Gets a value indicating whether taxes have to be calculated on net value of position.
        /// 3.1.2.2 Description des calculs fiscaux - TVA selon le montant HT - Canada fiscal specification V1.9.4
        /// </summary>
        public override bool NetValuePositionCalculation => true;

        /// <summary>
        /// Source: Canada fiscal specification V1.9.4 - p. 7
        /// </summary>
        public override bool MustSendCanceledPosition => true;
    }
}
