/*
 * Builds the process data text for an order. Each line renders as quantity, quoted caption and
 * gross price joined by semicolons, and lines are joined by carriage returns. The TseRequest base
 * checks and keeps the transaction number and revision, and the order reports the order process
 * type.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Newtonsoft.Json;


namespace NorleZo.Fiscalisation.Implementation.Germany.Tse.Model
{

    public class TseOrder : TseRequest
    {
        public TseOrder(int transactionNumber, int transactionRevision, List<TseOrderLine> orderlineList) : base(transactionNumber, transactionRevision)
        {
            // A null list throws. An empty list is allowed and gives empty process data.
            OrderlineList = orderlineList ?? throw new ArgumentNullException("orderlineList");
        }

        public IReadOnlyList<TseOrderLine> OrderlineList { get; private set; }

        public override string ProcessType
        {
            get { return PROCESSTYPE_ORDER; }
        }

        /// <summary>
        /// Lines are separated by a bare carriage return, not CR-LF.
        /// </summary>
        protected override string Separator
        {
            get { return "\r"; }
        }

        public override string ToString()
        {
            return string.Join(Separator, OrderlineList.Select(s => s.ToString()).ToList());
        }

        public class TseOrderLine : TseRequestFormatBase
        {
            public TseOrderLine(decimal quantity, string itemCaption, decimal grossPrice)
            {
                if (string.IsNullOrEmpty(itemCaption))
                {
                    throw new ArgumentNullException("itemCaption");
                }

                // Negative prices are rejected, but quantity has no range check, so a negative
                // quantity passes.
                if (grossPrice < 0)
                {
                    throw new ArgumentOutOfRangeException("grossPrice", "grossPrice must be greater or equal 0.");
                }

                Quantity = quantity;
                ItemCaption = itemCaption;
                GrossPrice = grossPrice;
            }

            public decimal Quantity { get; private set; }
            public string ItemCaption { get; private set; }
            public decimal GrossPrice { get; private set; }

            public override string ToString()
            {
                // Example: quantity 2.5, caption Cola "light" and price 1.999 give 2.5;"Cola
                // ""light""";2.00. The price is rounded to two places, scaled to 200 cents, then
                // divided back by FormatNumber. Math.Round rounds half to even, so 0.125 becomes
                // 0.12.
                return $"{Quantity.ToString("0.########", CultureInfo.InvariantCulture)}{Separator}\"{ItemCaption.Replace("\"", "\"\"")}\"{Separator}{FormatNumber(System.Convert.ToInt32(Math.Round(GrossPrice, 2)*100))}";
            }

            protected override string Separator
            {
                get { return ";"; }
            }
        }
    }
}
