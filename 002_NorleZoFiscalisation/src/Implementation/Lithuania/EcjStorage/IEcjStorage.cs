using System;
using System.Collections.Generic;
using NorleZo.Fiscalisation.Cloud;

namespace NorleZo.Fiscalisation.Implementation.Lithuania.EcjStorage
{
    /// <summary>
    /// The electronic copy journal (ECJ) of a client: receipt texts appended per day, read back by date range.
    /// </summary>
    internal interface IEcjStorage
    {
        /// <summary>File name to file content of the journal files between the two dates (both optional, inclusive).</summary>
        Dictionary<string, string> GetEcjFiles(DateTime? fromDate, DateTime? tillDate);

        /// <summary>Appends a receipt text to today's journal file and, with a cloud service and a cloud-archive licence, uploads it.</summary>
        void WriteEcjFile(string receiptText, CloudService cloudService, Guid licenseConsumerId, string licenseKey, string cloudApiKey, string cloudApiSecret);
    }
}
