/*
 * Per-client store of receipt lines that extends the monthly receipt store. It appends lines and
 * reads the first, last, last signed and first unsigned ones. It also reports whether the store is
 * empty or archived, archives, and looks up a country separator.
 */
using System;

namespace NorleZo.Fiscalisation.Implementation.Austria.Dep;

public interface IDepStore : IMonthReceiptDepStore
{
    ReceiptLine ReadFirstReceiptLine(Guid uniqueClientId);

    /// <summary>
    /// The revenue sum comes back as an out value next to the last line.
    /// </summary>
    ReceiptLine ReadLastReceiptLine(Guid uniqueClientId, out decimal actualRevenueSum);

    bool IsEmpty(Guid uniqueClientId);

    bool ArchiveExists(Guid uniqueClientId);

    void StoreReceiptLine(Guid uniqueClientId, string norlezoDepLine);

    ReceiptLine ReadLastSignedReceiptline(Guid uniqueClientId);

    ReceiptLine ReadFirstUnsignedReceiptLine(Guid uniqueClientId);

    void Archive(Guid uniqueClientId);

    char? GetCashRegisterCountrySeparator(Guid uniqueClientId, string storeNumber, string terminalNumber);

    string ReadLastLine(Guid uniqueClientId);
}
