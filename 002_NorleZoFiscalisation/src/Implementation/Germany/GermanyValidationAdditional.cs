/*
 * Adds lookup tables and two static checks to the GermanyValidation base. The read-only
 * dictionaries translate the program's document, buyer, business-transaction and payment values
 * into Germany taxonomy values. ValidateTseSecurity and ValidateUser return nothing. Each failed
 * check appends a header error to the list the caller passes in, so both can run against one list,
 * and an empty list afterwards means no check failed.
 */
using NorleZo.Fiscalisation.Configuration;
using NorleZo.Fiscalisation.Implementation.Germany.Model;
using NorleZo.Fiscalisation.Implementation.Germany.Taxonomy;
using NorleZo.Fiscalisation.Implementation.Germany.Workflow;
using NorleZo.Fiscalisation.Model;
using NorleZo.Fiscalisation.Model.Document;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace NorleZo.Fiscalisation.Implementation.Germany
{
    public class GermanyValidationAdditional : GermanyValidation
    {
        /// <summary>
        /// Several document kinds collapse onto one transaction type. The four receipt variants all
        /// map to Beleg, and Strukturdaten and PruefstundenBestellung share AvSonstige, so the
        /// original kind cannot be recovered from the result. The inner Dictionary is never kept,
        /// so the table cannot change after type initialization. A duplicate key in any of these
        /// initializers would throw during static initialization.
        /// </summary>
        public static readonly ReadOnlyDictionary<DocumentType, TransactionType> SupportedDocumentTypesMapping = new ReadOnlyDictionary<DocumentType, TransactionType>(new Dictionary<DocumentType, TransactionType>()
        {
            { DocumentType.Beleg, TransactionType.Beleg },
            { DocumentType.Korrekturbeleg, TransactionType.Beleg },
            { DocumentType.Trainingsbeleg, TransactionType.Beleg },
            { DocumentType.Bereitstellung, TransactionType.Beleg },
            { DocumentType.Bestellung, TransactionType.AvBestellung },
            { DocumentType.Strukturdaten, TransactionType.AvSonstige },
            { DocumentType.PruefstundenBestellung, TransactionType.AvSonstige },
        });

        /// <summary>
        /// Keys use the default case-sensitive ordinal string comparer, so "Staff" resolves to
        /// Mitarbeiter, but "staff" or " Staff" finds no entry.
        /// </summary>
        public static readonly ReadOnlyDictionary<string, BuyerType> SupportedBuyerTypeMapping = new ReadOnlyDictionary<string, BuyerType>(new Dictionary<string, BuyerType>()
        {
            { "Staff", BuyerType.Mitarbeiter }, 
            { "Customer", BuyerType.Kunde }
        });

        /// <summary>
        /// Each of the fourteen keys maps to a distinct business case. An indexer lookup on an
        /// unlisted transaction type throws KeyNotFoundException, so callers need ContainsKey or
        /// TryGetValue for unknown input.
        /// </summary>
        public static readonly ReadOnlyDictionary<BusinessTransactionType, BusinessCaseType> SupportedBusinessTypesMapping = new ReadOnlyDictionary<BusinessTransactionType, BusinessCaseType>(new Dictionary<BusinessTransactionType, BusinessCaseType>()
        {
            { BusinessTransactionType.TransitToCashDesk, BusinessCaseType.Geldtransit },
            { BusinessTransactionType.CashDeposit, BusinessCaseType.Einzahlung },
            { BusinessTransactionType.CashOut, BusinessCaseType.Auszahlung },
            { BusinessTransactionType.Difference, BusinessCaseType.DifferenzSollIst },
            { BusinessTransactionType.Sales, BusinessCaseType.Umsatz },
            { BusinessTransactionType.TipsPayment, BusinessCaseType.TrinkgeldAn },
            { BusinessTransactionType.TipsOnAccount, BusinessCaseType.TrinkgeldAg },
            { BusinessTransactionType.RealReceiptSubsidy, BusinessCaseType.ZuschussEcht },
            { BusinessTransactionType.NotRealReceiptSubsidy, BusinessCaseType.ZuschussUnecht },
            { BusinessTransactionType.DepositReceipts, BusinessCaseType.Pfand },
            { BusinessTransactionType.MultiUseVouchers, BusinessCaseType.MehrzweckgutscheinKauf },
            { BusinessTransactionType.OneTimeVouchers, BusinessCaseType.EinzweckgutscheinKauf },
            { BusinessTransactionType.FundAllocation, BusinessCaseType.Anzahlungseinstellung },
            { BusinessTransactionType.Discount, BusinessCaseType.Rabatt },
        });

        /// <summary>
        /// Many-to-one. Six payment types (VoucherCredit, SodexMeal, FundAllocation, Discount,
        /// Voucher, ExternalPaymentTerminal) become Unbar, and Digital and
        /// ExternalPaymentServiceProvider both become ElZahlungsdienstleister. FundReversal has no
        /// entry here.
        /// </summary>
        public static readonly ReadOnlyDictionary<PaymentType, TypeEnum> SupportedPaymentTypesMapping = new ReadOnlyDictionary<PaymentType, TypeEnum>(new Dictionary<PaymentType, TypeEnum>()
        {
            { PaymentType.Cash, TypeEnum.Bar },
            { PaymentType.EcOrDebitCard, TypeEnum.EcKarte },
            { PaymentType.ExternalPaymentServiceProvider, TypeEnum.ElZahlungsdienstleister },
            { PaymentType.VoucherCredit, TypeEnum.Unbar },
            { PaymentType.CreditCard, TypeEnum.Kreditkarte },
            { PaymentType.SodexMeal, TypeEnum.Unbar },
            { PaymentType.Abort, TypeEnum.Keine },
            { PaymentType.FundAllocation, TypeEnum.Unbar },
            { PaymentType.Discount, TypeEnum.Unbar },
            { PaymentType.Digital, TypeEnum.ElZahlungsdienstleister },
            { PaymentType.VoucherCard, TypeEnum.GuthabenKarte },
            { PaymentType.Voucher, TypeEnum.Unbar },
            { PaymentType.ExternalPaymentTerminal, TypeEnum.Unbar }
        });

        /// <summary>
        /// VoucherCredit appears both here and in SupportedPaymentTypesMapping, so a hit in one
        /// table does not rule out a hit in the other. FundReversal is found only here.
        /// </summary>
        public static readonly ReadOnlyDictionary<PaymentType, BusinessCaseType> PaymentTypesConvertToBusinessCaseTypes = new ReadOnlyDictionary<PaymentType, BusinessCaseType>(new Dictionary<PaymentType, BusinessCaseType>()
        {
            { PaymentType.FundReversal, BusinessCaseType.Anzahlungsaufloesung },
            { PaymentType.VoucherCredit, BusinessCaseType.MehrzweckgutscheinEinloesung },
        });

        /// <summary>
        /// A null response or a non-German one adds exactly one error and stops. Otherwise every
        /// field check below runs independently, so one bad response can add many errors.
        /// </summary>
        public static void ValidateTseSecurity(List<DocumentValidationError> errorList, FiscalResponse fiscalResponse)
        {
            if (fiscalResponse == null)
            {
                errorList.Add(_GetHeaderError("FiscalResponse must be set."));
            }
            else
            {
                if (fiscalResponse.FiscalCountry != FiscalCountry.Germany)
                {
                    errorList.Add(_GetHeaderError("FiscalResponse must be an FiscalResponseGermany."));
                }
                else
                {
                    // A negative value marks "not set": a document number of 0 passes, while -1 is
                    // reported. The start time, end time and signature counter follow the same
                    // rule.
                    if (fiscalResponse.FiscalisationDocumentNumber < 0)
                    {
                        errorList.Add(_GetHeaderError("FiscalResponseGermany.FiscalisationDocumentNumber is not set."));
                    }

                    if (FiscalResponseGermany.TransactionStartTime(fiscalResponse) < 0)
                    {
                        errorList.Add(_GetHeaderError("FiscalResponseGermany.TransactionStartTime is not set."));
                    }

                    if (FiscalResponseGermany.TransactionEndTime(fiscalResponse) < 0)
                    {
                        errorList.Add(_GetHeaderError("FiscalResponseGermany.TransactionEndTime is not set."));
                    }

                    if (string.IsNullOrEmpty(FiscalResponseGermany.ProcessType(fiscalResponse)))
                    {
                        errorList.Add(_GetHeaderError("FiscalResponseGermany.ProcessType is not set."));
                    }

                    if (FiscalResponseGermany.TseSignatureCounter(fiscalResponse) < 0)
                    {
                        errorList.Add(_GetHeaderError("FiscalResponseGermany.TseSignatureCounter is not set."));
                    }

                    if (string.IsNullOrEmpty(fiscalResponse.Signature))
                    {
                        errorList.Add(_GetHeaderError("FiscalResponseGermany.Signature is not set."));
                    }

                    if (string.IsNullOrEmpty(FiscalResponseGermany.TseSerial(fiscalResponse)))
                    {
                        errorList.Add(_GetHeaderError("FiscalResponseGermany.TseSerial is not set."));
                    }

                    // Runs in addition to the emptiness check. A null serial gets only "not set",
                    // while an empty string has length 0 and gets both errors.
                    if (FiscalResponseGermany.TseSerial(fiscalResponse) != null && FiscalResponseGermany.TseSerial(fiscalResponse).Length < 64) // SHA 256... 32 bytes = 64 chars
                    {
                        errorList.Add(_GetHeaderError("FiscalResponseGermany.TseSerial must have at least 64 chars."));
                    }

                    if (string.IsNullOrEmpty(FiscalResponseGermany.TseTimeFormat(fiscalResponse)))
                    {
                        errorList.Add(_GetHeaderError("FiscalResponseGermany.TseTimeFormat is not set."));
                    }

                    // A present format must also be one the helper resolves. This check is not
                    // guarded by the emptiness test, so an empty format may add a second error.
                    if (Taxonomy.ValidationHelper.GetLogTimeFormat(FiscalResponseGermany.TseTimeFormat(fiscalResponse)) == null)
                    {
                        errorList.Add(_GetHeaderError("FiscalResponseGermany.TseTimeFormat is invalid."));
                    }

                    if (string.IsNullOrEmpty(FiscalResponseGermany.TseHashAlgorithm(fiscalResponse)))
                    {
                        errorList.Add(_GetHeaderError("FiscalResponseGermany.TseHashAlgorithm is not set."));
                    }

                    // Same two-step pattern: presence first, then the helper must recognise the
                    // algorithm name.
                    if (Taxonomy.ValidationHelper.GetSignatureAlgorithm(FiscalResponseGermany.TseHashAlgorithm(fiscalResponse)) == null)
                    {
                        errorList.Add(_GetHeaderError("FiscalResponseGermany.TseHashAlgorithm is invalid."));
                    }

                    if (string.IsNullOrEmpty(FiscalResponseGermany.TseCertificate(fiscalResponse)))
                    {
                        errorList.Add(_GetHeaderError("FiscalResponseGermany.TseCertificate is not set."));
                    }
                }
            }
        }

        /// <summary>
        /// A null user yields a single error. Otherwise Id and Caption are checked separately, so
        /// both empty adds two errors.
        /// </summary>
        public static void ValidateUser(List<DocumentValidationError> errorList, User documentUser)
        {
            if (documentUser == null)
            {
                errorList.Add(_GetHeaderError("User must be set."));
            }
            else
            {
                if (string.IsNullOrEmpty(documentUser.Id))
                {
                    errorList.Add(_GetHeaderError("User.Id must be set."));
                }

                if (string.IsNullOrEmpty(documentUser.Caption))
                {
                    errorList.Add(_GetHeaderError("User.Caption must be set."));
                }
            }
        }
    }
}
