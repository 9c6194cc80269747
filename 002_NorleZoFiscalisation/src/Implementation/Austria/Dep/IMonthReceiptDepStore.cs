/*
 * Declares a store that saves a client's ReceiptLine with a calculated revenue sum and an optional
 * flag, then returns lines between two dates.
 */
using System;
using System.Collections.Generic;

namespace NorleZo.Fiscalisation.Implementation.Austria.Dep
{
    public interface IMonthReceiptDepStore
    {
        void StoreReceiptLine(Guid uniqueClientId, ReceiptLine receiptLine, decimal revenueSumCalculated,
            string receiptFlag = "");

        List<ReceiptLine> GetReceiptLinesByDate(Guid uniqueClientId, DateTime fromdate, DateTime tillDate);
    }
}
