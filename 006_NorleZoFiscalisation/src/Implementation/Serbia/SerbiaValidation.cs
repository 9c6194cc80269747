/*
 * Holds the static Serbia tables that SerbiaFiscalProperties reads: the allowed VAT rates and an
 * integer code for each supported payment type.
 */
using NorleZo.Fiscalisation.Model;
using NorleZo.Fiscalisation.Model.Document;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace NorleZo.Fiscalisation.Implementation.Serbia
{
    using static NorleZo.Fiscalisation.Model.Document.PaymentType;

    public class SerbiaValidation
    {
        /// <summary>
        /// Read-only wrapper, so callers cannot add or remove rates. Identification 5 must stay,
        /// because SerbiaFiscalProperties.TaxFreeVat looks it up with First.
        /// </summary>
        public static readonly ReadOnlyCollection<Vat> SupportedVatDefinitions = new ReadOnlyCollection<Vat>(new List<Vat>
        {
            new Vat
            {
                VatIdentification = 1,
                VatPercent = 20,
                Caption = "општа 20%",
                Caption_EN = "20% Standard"
            },
            new Vat
            {
                VatIdentification = 2,
                VatPercent = 10,
                Caption = "посебна 10%",
                Caption_EN = "10% Reduced"
            },
            new Vat
            {
                VatIdentification = 5,
                VatPercent = 0,
                Caption = "0%",
                Caption_EN = "0% Zero"
            }
        });

        /// <summary>
        /// The keys decide which payment types SerbiaFiscalProperties reports as supported. Several
        /// types share a code, and several map to 0, which still counts as supported.
        /// </summary>
        public static readonly Dictionary<PaymentType, int> PaymentTypeDictionary = new Dictionary<PaymentType, int>
        {
            { Cash, 1 },
            { BankAccount, 4 },
            { Cheque, 3 },
            { CreditCard, 2 },
            { CreditNote, 5 },
            { Crypto, 0 },
            { CustomerCard, 5 },
            { EcCard, 2 },
            { Loyalty, 0 },
            { MobilePhoneApps, 6 },
            { MultiPurposeVoucher, 5 },
            { NoCash, 0 },
            { Deposit, 0 },
            { PaymentProvider, 0 },
            { OtherPayments, 0 }
        };
    }
}
