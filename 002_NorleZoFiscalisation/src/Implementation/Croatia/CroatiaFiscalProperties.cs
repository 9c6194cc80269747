/*
 * Describes the fiscal capabilities of the Croatian country module, built on the generic
 * FiscalCountryPropertiesBase rather than the Flink base used for Bulgaria. It lists the accepted
 * and rejected document, payment and business-transaction types, and takes its VAT definitions
 * from CroatiaValidation. It also sets flags for closing, returns, reprints, surcharges and
 * training mode. Each list property returns a newly built list on every read. Client validation
 * only checks that the client exists and belongs to Croatia.
 */
namespace NorleZo.Fiscalisation.Implementation.Croatia
{
    using NorleZo.Common;
    using NorleZo.Common.Validation;
    using NorleZo.Fiscalisation.Configuration;
    using NorleZo.Fiscalisation.Model;
    using NorleZo.Fiscalisation.Model.Document;
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Linq;

    public class CroatiaFiscalProperties : FiscalCountryPropertiesBase<CroatianFiscalisationRequiredAttribute>
    {
        public override FiscalCountry FiscalCountry
        {
            get
            {
                return FiscalCountry.Croatia;
            }
        }

        public override Version CountryModuleVersion
        {
            get
            {
                return new Version(0, 9, 1);
            }
        }

        public override bool FiscalLineInterface
        {
            get
            {
                return false;
            }
        }

        public override List<DocumentType> FiscalDocumentTypes
        {
            get
            {
                // Only receipts and invoices count as fiscal documents here, and both are also
                // listed in SupportedDocumentTypes. Invoice is supported here, whereas the
                // Bulgarian module rejects it.
                return new List<DocumentType>()
                {
                    DocumentType.Receipt,
                    DocumentType.Invoice
                };
            }
        }

        public override List<DocumentType> SupportedDocumentTypes
        {
            get
            {
                return new List<DocumentType>()
                {
                    DocumentType.Receipt,
                    DocumentType.EndOfDay,
                    DocumentType.OpeningBalance,
                    DocumentType.NullReceipt,
                    DocumentType.PayIn,
                    DocumentType.PayOut,
                    DocumentType.Invoice,
                    DocumentType.LongTermOrder,
                    DocumentType.PreliminaryReceipt,
                    DocumentType.CustomerOrder,
                    DocumentType.DeliveryNote,
                    DocumentType.Inventory,
                    DocumentType.ProformaInvoice,
                    DocumentType.Purchase
                };
            }
        }

        public override List<DocumentType> NotSupportedDocumentTypes
        {
            get
            {
                // CashCheck and PrintingReceipt are rejected here although the Bulgarian module
                // supports them. CroatiaValidation.ValidateDocument does not consult this list,
                // because it returns no errors at all.
                return new List<DocumentType>()
                {
                    DocumentType.MiscellaneousNonFiscal,
                    DocumentType.CashCheck,
                    DocumentType.PrintingReceipt
                };
            }
        }

        public override List<PaymentType> SupportedPaymentTypes
        {
            get
            {
                // An explicit list rather than a mapping table, so adding a payment type means
                // editing this list.
                return new List<PaymentType>()
                {
                    PaymentType.Crypto,
                    PaymentType.BankAccount,
                    PaymentType.Cash,
                    PaymentType.Check,
                    PaymentType.CreditCard,
                    PaymentType.CreditNote,
                    PaymentType.CreditNote,
                    PaymentType.Deposit,
                    PaymentType.EcCard,
                    PaymentType.CustomerCard,
                    PaymentType.MobilePhoneApps,
                    PaymentType.SinglePurposeVoucher,
                    PaymentType.MultiPurposeVoucher,
                    PaymentType.NoCash,
                    PaymentType.None,
                    PaymentType.Loyalty,
                    PaymentType.PaymentProvider
                };
            }
        }

        public override List<PaymentType> NotSupportedPaymentTypes
        {
            get
            {
                // Empty: no payment type is declared unsupported.
                return new List<PaymentType>();
            }
        }

        public override List<BusinessTransactionType> SupportedBusinessTransactionTypes
        {
            get
            {
                return new List<BusinessTransactionType>()
                {
                    BusinessTransactionType.PayIn,
                    BusinessTransactionType.PayOut,
                    BusinessTransactionType.Revenue,
                    BusinessTransactionType.MoneyTransfer,
                    BusinessTransactionType.MultiPurposeVoucher,
                    BusinessTransactionType.SinglePurposeVoucher,
                    BusinessTransactionType.CashDifference,
                    BusinessTransactionType.Tip,
                    BusinessTransactionType.CompanyTip,
                    BusinessTransactionType.DepositOnEmpties
                };
            }
        }

        public override List<BusinessTransactionType> NotSupportedBusinessTransactionTypes
        {
            get
            {
                // Deposit is rejected while Tip, CompanyTip and DepositOnEmpties are supported,
                // which is the reverse of the Bulgarian module's choice for these four.
                return new List<BusinessTransactionType>()
                {
                    BusinessTransactionType.GrantGenuine,
                    BusinessTransactionType.GrantUnreal,
                    BusinessTransactionType.Deposit
                };
            }
        }

        public override ReadOnlyCollection<Model.Vat> SupportedVatDefinitions
        {
            get
            {
                // Returns the shared static collection from CroatiaValidation, so this property
                // and TaxFreeVat see the same Vat instances.
                return CroatiaValidation.SupportedVatDefinitions;
            }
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

        public override bool MustSendClosingPerDay
        {
            // No daily closing is required, unlike in the Bulgarian module.
            get { return false; }
        }

        public override int MaximumHourIntervalForClosing
        {
            get { return -1; }
        }

        public override ReturnAndSaleBehavior ReturnAndSaleBehavior
        {
            // OneReceiptAllowed is paired with Multiple return references; Bulgaria uses
            // MultiReceipt with Single.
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
            get
            {
                return false;
            }
        }

        public override string GetCloudArchiveAccessLicense
        {
            get
            {
                return "CloudArchiveHR";
            }
        }

        public override Model.Vat TaxFreeVat
        {
            get
            {
                // Looks up VatIdentification 5, the 0% entry. The Croatian table has no
                // identification 4, so the number does not follow from the entry's position. First
                // throws InvalidOperationException if entry 5 is removed.
                return CroatiaValidation.SupportedVatDefinitions.First(f => f.VatIdentification == 5);
            }
        }

        public override bool SurchargesPossible
        {
            get
            {
                return true;
            }
        }

        public override bool TrainingModeAllowed
        {
            get
            {
                return false;
            }
        }

        protected override List<ValidationError> ValidateClientImplementation(Configuration.FiscalClient client)
        {
            // A null client raises ArgumentNullException and a client of another country raises
            // ArgumentException, so passing a Bulgarian client here throws instead of returning
            // errors.
            if (client == null) throw new ArgumentNullException("client");
            if (client.FiscalCountry != FiscalCountry.Croatia) throw new ArgumentException("Client is not a croatian client.");

            // Beyond those guards there are no Croatian-specific checks, so a Croatian client
            // always gets an empty list.
            var errors = new List<ValidationError>();

            return errors;
        }
    }
}
