/*
 * Stores and reads month receipt lines entirely through IDeptStoreDataProvider, without any blobs.
 * A line is stored in the same "compact|Base64 revenue sum|flag" form that CloudDepStore writes,
 * with line breaks removed, and its flag and BookDate are also passed as separate values. Reads by
 * date hand the whole range handling to the provider.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using Microsoft.Extensions.Logging;

namespace NorleZo.Fiscalisation.Implementation.Austria.Dep
{
    public class CloudMonthReceiptDepStore : IMonthReceiptDepStore
    {
        private readonly ILogger _logger;
        private readonly IDeptStoreDataProvider _dataProvider;

        public CloudMonthReceiptDepStore(ILogger logger, IDeptStoreDataProvider deptStoreDataProvider)
        {
            _logger = logger ?? throw new ArgumentNullException(nameof(logger));
            _dataProvider = deptStoreDataProvider ?? throw new ArgumentNullException(nameof(deptStoreDataProvider));
        }

        public List<ReceiptLine> GetReceiptLinesByDate(Guid uniqueClientId, DateTime fromdate, DateTime tillDate)
        {
            if (uniqueClientId == Guid.Empty)
                throw new ArgumentNullException(nameof(uniqueClientId));

            return _dataProvider.GetMonthReceiptLines(uniqueClientId, fromdate, tillDate);
        }

        /// <summary>
        /// The signature check runs after the string is built but before the provider call, so an
        /// unsigned line is never stored.
        /// </summary>
        public void StoreReceiptLine(Guid uniqueClientId, ReceiptLine receiptLine, decimal revenueSumCalculated, string receiptFlag = "")
        {
            if (uniqueClientId == Guid.Empty)
                throw new ArgumentNullException(nameof(uniqueClientId));

            if (receiptLine == null)
                throw new ArgumentNullException(nameof(receiptLine));

            string revenueSumBase64 = Convert.ToBase64String(Encoding.UTF8.GetBytes(Convert.ToString(Math.Round(revenueSumCalculated, 2), new CultureInfo("de-AT"))));
            string compactReceiptLine = $"{receiptLine.ToCompactDepString()}|{revenueSumBase64}|{receiptFlag}";
            compactReceiptLine = compactReceiptLine.Replace("\n", "").Replace("\r", "");
            
            if (string.IsNullOrEmpty(receiptLine.Signature))
                throw new ArgumentException("Receiptline was not signed.", nameof(receiptLine));

            _dataProvider.StoreMonthReceiptLine(uniqueClientId, compactReceiptLine, receiptFlag, receiptLine.BookDate);
        }
    }
}
