/*
 * Holds fixed reference data for Greek fiscal validation: a parameter-name constant, the payment
 * types treated as non-cash, two lists of allowed card-payment acquirer identifiers, the supported
 * VAT rates, and a table mapping payment types to numeric codes. The class keeps no state between
 * calls. Each list-returning method or property builds a new list on every call or read, so a
 * caller can change the list it gets without affecting anyone else.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using NorleZo.Fiscalisation.Model;
using NorleZo.Fiscalisation.Model.Document;

namespace NorleZo.Fiscalisation.Implementation.Greece {
    public static class GreeceValidation {

        /// <summary>
        /// Because this is a const, its value is compiled into every assembly that uses it, so
        /// changing it means rebuilding those assemblies too.
        /// </summary>
        public const string GR_ENTITYPARAMETER_REPRESENTATIVE_VATNUMBER = "REPRESENTATIVE_VATNUMBER";

        /// <summary>   Gets a list of non cash payment types. </summary>
        public static List<PaymentType> GetNoCashPaymentTypes() {
            // Only None and BankAccount count as non-cash here; card types such as CreditCard and
            // EcCard are not in this list. A new list is built on each call, so adding to the
            // result does not change later results.
            return new List<PaymentType>() {
                PaymentType.None,
                PaymentType.BankAccount,
            };
        }

        /// <summary>   Gets a list of possible Card Payment Entities. </summary>
        public static List<string> PossibleAquirerPrimer {
            // The getter builds a new list on every read, so keep the result in a local variable
            // when checking many values. List.Contains compares strings ordinally and
            // case-sensitively, so "Viva" would not match the "viva" entry.
            get {
                return new List<string>() {
                    "worldLine",
                    "viva",
                    "mellon",
                    "fintechIQ",
                    "epay",
                    "cardlink",
                    "myPay",
                    "adyen"
                };
            }
        }

        /// <summary>
        /// Second whitelist of acquirer identifiers; it is separate from the one above and uses a
        /// different naming style.
        /// </summary>
        public static List<string> PossibleAquirerImpact {
            get {
                // Most entries join a provider name to one of the suffixes Tcp, Web or A2A, but
                // some providers appear with only one suffix. A value passes only if it matches an
                // entry exactly, including case and suffix. As above, each read returns a new
                // list.
                return new List<string>() {
                    "CommonWeb",
                    "IrisPayments",
                    "EuronetTcp",
                    "EuronetWeb",
                    "EuronetA2A",
                    "AtticaBankTcp",
                    "AtticaBankWeb",
                    "AtticaBankA2A",
                    "JCCTcp",
                    "JCCTWeb",
                    "JCCTA2A",
                    "PancretaTcp",
                    "PancretaWeb",
                    "PancretaA2A",
                    "PtbTcp",
                    "PtbWeb",
                    "PtbA2A",
                    "GAPVassilopoulosTcp",
                    "GAPVassilopoulosWeb",
                    "GAPVassilopoulosA2A",
                    "MyPOSLimitedTcp",
                    "MyPOSLimitedWeb",
                    "MyPOSLimitedA2A",
                    "TORADirectTcp",
                    "TORADirectWeb",
                    "TORADirectA2A",
                    "NeosoftTcp",
                    "NeosoftWeb",
                    "NeosoftA2A",
                    "PlanetWeb",
                    "NexiTcp",
                    "NexiWeb",
                    "NexiA2A",
                    "Payment3CWeb",
                    "ProCreditBankTcp",
                    "ProCreditBankWeb",
                    "ProCreditBankA2A",
                    "CrediaBankTcp",
                    "CrediaBankWeb",
                    "CrediaBankA2A",
                    "SumUpTcp",
                    "SumUpWeb",
                    "SumUpA2A",
                    "VivaTcp",
                    "VivaWeb",
                    "VivaA2A",
                    "CardlinkTcp",
                    "CardlinkWeb",
                    "CardlinkA2A",
                    "EdpsTcp",
                    "EdpsWeb",
                    "EdpsA2A",
                    "MellonTcp",
                    "MellonWeb",
                    "MellonA2A",
                    "AdyenTcp",
                    "AdyenWeb",
                    "AdyenA2A",
                    "INSSTcp",
                    "INSSWeb",
                    "INSSA2A",
                    "EverypayTcp",
                    "EverypayWeb",
                    "EverypayA2A",
                    "WorldlineTcp",
                    "WorldlineWeb",
                    "WorldlineA2A"
                };
            }
        }

        /// <summary>
        /// The supported vat definitions.
        /// </summary>
        public static readonly ReadOnlyCollection<Vat> SupportedVatDefinitions =
            new ReadOnlyCollection<Vat>(new List<Vat>() {
                new Vat() {
                    // VatIdentification runs from 1 to 7 and has nothing to do with the
                    // percentage: identification 4 is the 17% rate, 6 is 4%, and the zero rate is
                    // 7, not 0. Look rates up by VatIdentification, never by VatPercent. Caption
                    // holds the Greek text and Caption_EN the English text of the same rate.
                    VatIdentification = 1, VatPercent = 24, Caption = "Κανονικός Συντελεστής 24%",
                    Caption_EN = "Normal Rate 24%"
                },
                new Vat() {
                    VatIdentification = 2, VatPercent = 13, Caption = "Μειωμένος Συντελεστής 13%",
                    Caption_EN = "Reduced Rate 13%"
                },
                new Vat() {
                    VatIdentification = 3, VatPercent = 6, Caption = "Μειωμένος Συντελεστής 6%",
                    Caption_EN = "Reduced Rate 6%"
                },
                new Vat() {
                    VatIdentification = 4, VatPercent = 17, Caption = "Κανονικός Συντελεστής 17%",
                    Caption_EN = "Normal Rate 17%"
                },
                new Vat() {
                    VatIdentification = 5, VatPercent = 9, Caption = "Μειωμένος Συντελεστής 9%",
                    Caption_EN = "Reduced Rate 9%"
                },
                new Vat() {
                    VatIdentification = 6, VatPercent = 4, Caption = "Μειωμένος Συντελεστής 4%",
                    Caption_EN = "Reduced Rate 4%"
                },
                new Vat() {VatIdentification = 7, VatPercent = 0, Caption = "Συντελεστής Φ.Π.Α. 0%", Caption_EN = "Zero Rate 0%"}
            });

        /// <summary>
        /// Maps The AADE payment methods to local PaymentType enumeration.
        /// </summary>
        public static readonly Dictionary<PaymentType, int> PaymentTypeDictionary =
            new Dictionary<PaymentType, int>() {
                {PaymentType.Cash, 3},
                {PaymentType.BankAccount, 1},
                {PaymentType.Cheque, 4 },
                {PaymentType.CreditCard, 7 },
                {PaymentType.CustomerCard, 5 },
                {PaymentType.EcCard, 7 },
                {PaymentType.Loyalty, 0 },
                {PaymentType.MobilePhoneApps, 6 },
                {PaymentType.MultiPurposeVoucher, 4 },
                {PaymentType.Deposit, 1},
            }; //1 payment / 3 cash / 4 voucher / 5 indebtness / 7 pos
    }
}
