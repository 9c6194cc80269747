/*
 * Formats one payment as an amount in cents rendered with two decimals, then Bar for cash or Unbar
 * otherwise, then the currency code if one was given, all joined by colons.
 */
using System;
using NorleZo.Fiscalisation.Implementation.Germany.Taxonomy;

namespace NorleZo.Fiscalisation.Implementation.Germany.Tse.Model
{
    public class TsePayment : TseRequestFormatBase
    {
        public TsePayment(bool cashPayment, long amount, string currencyIsoCode= null)
        {
            Currency currency;
            // The code is only checked against the Currency enum names, ignoring case.
            // Enum.TryParse also accepts numeric strings. The stored string keeps its original
            // casing, and a null or empty code skips both the check and the currency part.
            if (!string.IsNullOrEmpty(currencyIsoCode) && !Enum.TryParse(currencyIsoCode, true, out currency))
            {
                throw new ArgumentOutOfRangeException("currencyIsoCode", "Given currency code is not a standard iso 4217 code.");
            }
            CashPayment = cashPayment;
            Amount = amount;
            CurrencyIsoCode = currencyIsoCode;
        }

        public bool CashPayment { get; private set; }
        public long Amount { get; private set; }
        public string CurrencyIsoCode { get; private set; }

        protected override string Separator
        {
            get
            {
                return ":";
            }
        }

        public override string ToString()
        {
            // Example: amount 1050, cash, "EUR" gives 10.50:Bar:EUR; without a currency it gives
            // 10.50:Bar.
            string payment = FormatNumber(Amount) + Separator;
            payment += CashPayment ? "Bar" : "Unbar";

            if (!string.IsNullOrEmpty(CurrencyIsoCode))
            {
                payment += Separator + CurrencyIsoCode;
            }

            return payment;
        }
    }
}
