/*
 * Declares per-client storage keyed by a Guid: lines are read back by DeptStoreLineType, stored
 * with a signature-validity flag, cleared per client, and month lines are stored with a book date
 * and read by date range.
 */
using System;
using System.Collections.Generic;

namespace NorleZo.Fiscalisation.Implementation.Austria.Dep
{
    public interface IDeptStoreDataProvider
    {
        ReceiptLine GetReceiptLine(Guid uniqueClientId, DeptStoreLineType lineType);

        string GetLine(Guid uniqueClientId, DeptStoreLineType lineType);

        void StoreReceiptLine(Guid uniqueClientId, string norlezoDepLine, bool isSignatureValid);

        void ClearMetaDataForClient(Guid uniqueClientId);

        #region Sv
        void StoreMonthReceiptLine(Guid uniqueClientId, string depData, string receiptFlag, DateTimeOffset bookDate);

        List<ReceiptLine> GetMonthReceiptLines(Guid uniqueClientId, DateTimeOffset fromdate, DateTimeOffset tillDate);
        #endregion
    }
}
