using System;
using System.Collections.Generic;
using NorleZo.Fiscalisation.Implementation.Hungary.AdeleServiceHungary;
using NorleZo.Fiscalisation.Implementation.Shared.Printer;

namespace NorleZo.Fiscalisation.Implementation.Hungary;

/// <summary>
/// Extended fiscal printer interface for Hungary.
/// </summary>
public interface IHungaryFiscalPrinter : IFiscalPrinter
{
    /// <summary>
    /// Reprints a document by a given document ID.
    /// </summary>
    void ReprintDocumentById(string documentId);

    /// <summary>
    /// Gets whether the day is open or not.
    /// </summary>
    bool? GetDayOpened();

    /// <summary>
    /// Gets the last fiscal day's closing number.
    /// </summary>
    int GetLastClosingNumber();

    /// <summary>
    /// Gets the closure date of the fiscal day by a given closing number.
    /// </summary>
    DateTimeOffset? GetClosureDate(int closingNumber);

    /// <summary>
    /// Loads the VAT rates for a given date.
    /// </summary>
    Dictionary<decimal, int> LoadVatRates(DateTime bookDate, IEnumerable<Model.Vat> supportedVatDefinitions);

    /// <summary>
    /// This returns nothing, so a failed ping can only reach the caller as an exception.
    /// </summary>
    void PingTaxAuthorityServer();

    /// <summary>
    /// Enable and disable are separate calls that return no result, and the interface has no getter
    /// for the current USB mode.
    /// </summary>
    void EnableUsbMode();
    void DisableUsbMode();
    LedStateHungary GetLedState();
    void PrintDocumentList(int fiscalDay);
}
