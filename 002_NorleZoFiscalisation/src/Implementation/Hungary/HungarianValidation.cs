/*
 * Holds the static lookup tables that translate the program's own VAT, barcode, document and
 * payment values into the nested enums of AdeleServiceHungary, plus the extra text attached to
 * some payments mapped to Other. HungarianFiscalProperties reads SupportedVatDefinitions for its
 * VAT list and tax-free rate, and reads PaymentTypeDictionary for its supported payment types, so
 * the keys here decide what that class reports. An extension method rounds decimal amounts to two
 * places and converts them to double, and document validation returns an empty list.
 */
using System;
using NorleZo.Fiscalisation.Model;
using NorleZo.Fiscalisation.Model.Document;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using static NorleZo.Fiscalisation.Implementation.Hungary.AdeleServiceHungary;
using Vat = NorleZo.Fiscalisation.Model.Vat;

namespace NorleZo.Fiscalisation.Implementation.Hungary
{
    /// <summary>
    /// The VAT and barcode tables are read-only. DocumentTypeDictionary, PaymentTypeDictionary and
    /// PaymentOtherNameDictionary, however, are public static fields holding ordinary dictionaries,
    /// so a change made anywhere in the process is seen by every caller.
    /// </summary>
    public static class HungarianValidation
    {

        /// <summary>
        /// The VatIdentification values are 1, 2, 3, 5 and 6. HungarianFiscalProperties.TaxFreeVat
        /// looks up 5 by number, so these identifiers must stay stable. The two 0% entries differ
        /// only in identification and caption.
        /// </summary>
        public static readonly ReadOnlyCollection<Vat> SupportedVatDefinitions = new ReadOnlyCollection<Vat>(new List<Vat>
        {
            new Vat()
            {
                VatIdentification = 1,
                VatPercents = new List<decimal>{27},
                Caption = "Standard 27%",
                Caption_EN = "27% Standard"
            },
            new Vat()
            {
                VatIdentification = 2,
                VatPercents = new List<decimal>{18},
                Caption = "Reduced 18%",
                Caption_EN = "18% Reduced"

            },
            new Vat()
            {
                VatIdentification = 3,
                VatPercents = new List<decimal>{5},
                Caption = "Reduced 5%",
                Caption_EN = "5% Reduced"

            },
            new Vat()
            {
                VatIdentification = 5,
                VatPercents = new List<decimal>{0},
                Caption = "Zero (AJT) 0%",
                Caption_EN = "0% Zero (AJT)"

            },
            new Vat()
            {
                VatIdentification = 6,
                VatPercents = new List<decimal>{0},
                Caption = "Zero (AM/TAM) 0%",
                Caption_EN = "0% Zero (AM/TAM)"

            }
        });

        /// <summary>
        /// Only Code128, Ean13 and Ean8 are mapped. Looking up any other BarcodeType with the
        /// indexer throws KeyNotFoundException, so lookups of other types need TryGetValue or
        /// ContainsKey.
        /// </summary>
        public static readonly ReadOnlyDictionary<BarcodeType, AdeleServiceHungary.barcodeTypes> BarcodeTypeDictionary = new ReadOnlyDictionary<BarcodeType, AdeleServiceHungary.barcodeTypes>(
                                                                    new Dictionary<BarcodeType, AdeleServiceHungary.barcodeTypes>
                                                                    {
                                                                        { BarcodeType.Code128, AdeleServiceHungary.barcodeTypes.CODE128 },
                                                                        { BarcodeType.Ean13, AdeleServiceHungary.barcodeTypes.EAN13 },
                                                                        { BarcodeType.Ean8, AdeleServiceHungary.barcodeTypes.EAN8 }
                                                                    });

        /// <summary>
        /// NullReceipt, LongTermOrder, PreliminaryReceipt and PrintingReceipt all map to
        /// documentType.NonFiscal, so this mapping cannot be reversed. Types without a key, such as
        /// EndOfDay or CashCheck, have no counterpart here.
        /// </summary>
        public static Dictionary<DocumentType, AdeleServiceHungary.documentType> DocumentTypeDictionary = new Dictionary<DocumentType, AdeleServiceHungary.documentType>
        {
            {DocumentType.NullReceipt, documentType.NonFiscal},
            {DocumentType.Receipt, documentType.Receipt},
            {DocumentType.OpeningBalance, documentType.DayOpening},
            {DocumentType.PayIn, documentType.PayIn},
            {DocumentType.PayOut, documentType.PayOut},

            {DocumentType.Invoice, documentType.Invoice},

            {DocumentType.LongTermOrder, documentType.NonFiscal},
            {DocumentType.PreliminaryReceipt, documentType.NonFiscal},

            {DocumentType.PrintingReceipt, documentType.NonFiscal},

        };

        /// <summary>
        /// Only Cash and the two card types, EcCard and CreditCard, get a specific target; every
        /// other key maps to Other. The keys form the supported payment-type list in
        /// HungarianFiscalProperties, so adding a key here also makes that type supported there.
        /// </summary>
        public static Dictionary<PaymentType, AdeleServiceHungary.paymentType> PaymentTypeDictionary = new Dictionary<PaymentType, AdeleServiceHungary.paymentType>
        {
            {PaymentType.Cash, AdeleServiceHungary.paymentType.Cash},
            {PaymentType.BankAccount, AdeleServiceHungary.paymentType.Other},
            {PaymentType.Check, AdeleServiceHungary.paymentType.Other},
            {PaymentType.EcCard, AdeleServiceHungary.paymentType.Bankcard},
            {PaymentType.Loyalty, AdeleServiceHungary.paymentType.Other}, // OTHER + TEXT = HŰSÉG
            {PaymentType.CreditCard, AdeleServiceHungary.paymentType.Bankcard},
            {PaymentType.CreditNote, AdeleServiceHungary.paymentType.Other},
            {PaymentType.CustomerCard, AdeleServiceHungary.paymentType.Other},
            {PaymentType.MobilePhoneApps, AdeleServiceHungary.paymentType.Other},
            {PaymentType.NoCash, AdeleServiceHungary.paymentType.Other},
            {PaymentType.MultiPurposeVoucher, AdeleServiceHungary.paymentType.Other}, // OTHER + TEXT = AJÁND
            {PaymentType.SinglePurposeVoucher, AdeleServiceHungary.paymentType.Other}, // OTHER + TEXT = AJÁND
            {PaymentType.PaymentProvider, AdeleServiceHungary.paymentType.Other},
            {PaymentType.None, AdeleServiceHungary.paymentType.Other},
            {PaymentType.Deposit, AdeleServiceHungary.paymentType.Other}
        };

        /// <summary>
        /// Gives extra text, keyed by the program's payment type, for some types that map to Other.
        /// Both voucher types share one string, and Loyalty and CustomerCard share another. A type
        /// mapped to Other that has no entry here, such as Check or BankAccount, gets no text from
        /// this table.
        /// </summary>
        public static Dictionary<PaymentType, string> PaymentOtherNameDictionary = new Dictionary<PaymentType, string>
        {
            {PaymentType.MultiPurposeVoucher, "AJÁND"},
            {PaymentType.SinglePurposeVoucher, "AJÁND"},
            {PaymentType.Loyalty, "HŰSÉG"},
            {PaymentType.CustomerCard, "HŰSÉG"}
        };


        /// <summary>
        /// Math.Round on a decimal defaults to MidpointRounding.ToEven, so 2.345m becomes 2.34 and
        /// 2.355m becomes 2.36. The rounding happens before the conversion to double, and the
        /// double may not hold the rounded value exactly.
        /// </summary>
        public static double GetMiddlewareAmount(this decimal amount) => Convert.ToDouble(Math.Round(amount, 2));

        /// <summary>
        /// The document is never read, so any input, including null, yields a new empty list and no
        /// document-level errors.
        /// </summary>
        public static List<DocumentValidationError> ValidateDocument(Document document)
        {
            return new List<DocumentValidationError>();
        }
    }
}
