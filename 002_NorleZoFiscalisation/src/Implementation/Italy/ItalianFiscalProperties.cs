/*
 * Describes what the Italian fiscal module supports and validates an Italian client's
 * configuration. The document, payment and business transaction type lists, the flags and the VAT
 * definitions are fixed answers to the base class. The VAT set and the tax-free rate both come
 * from ItalianValidation, so a change to that table reaches both. ValidateClientImplementation is
 * the one place with logic: it accepts only printer-based fiscalisation with a printer
 * configuration present.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using NorleZo.Common.Validation;
using NorleZo.Fiscalisation.Configuration;
using NorleZo.Fiscalisation.Model;
using NorleZo.Fiscalisation.Model.Document;

namespace NorleZo.Fiscalisation.Implementation.Italy
{
    public class ItalianFiscalProperties : FiscalCountryPropertiesBase<ItalianFiscalisationRequiredAttribute>
    {
        public override FiscalCountry FiscalCountry => FiscalCountry.Italy;
        /// <summary>
        /// A new Version is parsed from the string on each read, so compare it by value with the
        /// Version operators rather than by reference.
        /// </summary>
        public override Version CountryModuleVersion => new Version("1.0.5");
        public override bool FiscalLineInterface => false;

        /// <summary>
        /// Each list property builds a new list on every access, so a caller that edits the result
        /// does not change what the next caller sees.
        /// </summary>
        public override List<DocumentType> FiscalDocumentTypes => new List<DocumentType>()
        {
            DocumentType.Receipt
        };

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
                    DocumentType.CashCheck
                };
            }
        }

        public override List<DocumentType> NotSupportedDocumentTypes => new List<DocumentType>
        {
            DocumentType.LongTermOrder,
            DocumentType.PreliminaryReceipt,
            DocumentType.CustomerOrder,
            DocumentType.DeliveryNote,
            DocumentType.Inventory,
            DocumentType.ProformaInvoice,
            DocumentType.Purchase,
            DocumentType.MiscellaneousNonFiscal,
            DocumentType.PrintingReceipt
        };

        /// <summary>
        /// NotSupportedPaymentTypes below returns an empty list, so Italy lists no payment type as
        /// unsupported.
        /// </summary>
        public override List<PaymentType> SupportedPaymentTypes => new List<PaymentType>()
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
            PaymentType.PaymentProvider,
        };

        public override List<PaymentType> NotSupportedPaymentTypes
        {
            get { return new List<PaymentType>(); }
        }


        public override List<BusinessTransactionType> SupportedBusinessTransactionTypes => new List<BusinessTransactionType>
        {
            BusinessTransactionType.Revenue,
            BusinessTransactionType.MoneyTransfer,
            BusinessTransactionType.CashDifference,
            BusinessTransactionType.PayIn,
            BusinessTransactionType.PayOut,
            BusinessTransactionType.SinglePurposeVoucher,
            BusinessTransactionType.Deposit
        };


        public override List<BusinessTransactionType> NotSupportedBusinessTransactionTypes => new List<BusinessTransactionType>()
        {
            BusinessTransactionType.GrantGenuine,
            BusinessTransactionType.GrantUnreal,
            BusinessTransactionType.MultiPurposeVoucher,
            BusinessTransactionType.Tip,
            BusinessTransactionType.CompanyTip,
            BusinessTransactionType.DepositOnEmpties,
        };

        /// <summary>
        /// Returns the shared static collection from ItalianValidation rather than a copy; because
        /// it is read-only, callers cannot add or remove entries through it.
        /// </summary>
        public override ReadOnlyCollection<Vat> SupportedVatDefinitions => ItalianValidation.SupportedVatDefinitions;
        public override bool CustomerDisplayMandatory => false;
        public override bool AuditLogMandatory => false;
        public override bool MustRecordDocumentReprint => false;
        public override ReceiptDomain ReprintAllowedDomain => ReceiptDomain.Terminal;
        public override bool MustSendClosingPerDay => false;
        public override int MaximumHourIntervalForClosing => -1;
        public override ReturnAndSaleBehavior ReturnAndSaleBehavior => ReturnAndSaleBehavior.MultiReceipt;
        public override ReceiptDomain ReturnDomainAllowed => ReceiptDomain.All;
        public override ReturnReferenceBehavior ReturnReferenceBehavior => ReturnReferenceBehavior.Multiple;
        public override bool PrintFiscalDocumentNumber => false;

        public override string GetCloudArchiveAccessLicense => "CloudArchiveIT";

        /// <summary>
        /// Picks the entry with VatIdentification 5, which is the 0% rate in ItalianValidation.
        /// First throws InvalidOperationException if that entry is ever removed from the table.
        /// </summary>
        public override Vat TaxFreeVat => ItalianValidation.SupportedVatDefinitions.First(f => f.VatIdentification == 5);

        public override bool SurchargesPossible => true;
        public override bool TrainingModeAllowed => false;

        /// <summary>
        /// Two optional client parameters, ipaddress and printSerial, each with a caption equal to
        /// its name. A new list is built on every read.
        /// </summary>
        public override List<EntityParameterInfo> EntityParameters => new List<EntityParameterInfo>()
        {
            new EntityParameterInfo
            {
                Caption = "ipaddress",
                Name = "ipaddress",
                Required = false,
            },
            new EntityParameterInfo
            {
                Caption = "printSerial",
                Name = "printSerial",
                Required = false,
            },
        };


        /// <summary>
        /// Throws for a null client or one whose country is not Italy, then returns at most one
        /// error. A configuration of any other type, such as the Hungarian ClientConfiguration,
        /// fails the as-cast and yields "not set". A non-Printer type yields the type error, and
        /// Printer with a null PrinterConfiguration yields the missing-printer error. Printer with
        /// a configuration yields an empty list.
        /// </summary>
        protected override List<ValidationError> ValidateClientImplementation(FiscalClient client)
        {
            if (client == null) throw new ArgumentNullException(nameof(client));
            if (client.FiscalCountry != FiscalCountry.Italy) throw new ArgumentException("Client is not an italian client.");

            var validationErrors = new List<ValidationError>();
            var clientConfiguration = client.FiscalModulImplementationConfiguration as ClientConfiguration;

            if (clientConfiguration == null)
                validationErrors.Add(new ValidationError(ErrorLevel.Error, $"Client configuration for italy not set.", ""));
            else
            {
                if (clientConfiguration.FiscalisationType != FiscalisationType.Printer)
                    validationErrors.Add(new ValidationError(ErrorLevel.Error, $"Other fiscalisation type then printer not supported.", ""));

                // This condition is the opposite of the one above, so only one of the two checks
                // can add an error for a given configuration.
                if (clientConfiguration.FiscalisationType == FiscalisationType.Printer)
                {
                    if (clientConfiguration.PrinterConfiguration == null)
                        validationErrors.Add(new ValidationError(ErrorLevel.Error, $"Printer configuration object missing", ""));
                }
            }

            return validationErrors;
        }
    }
}
