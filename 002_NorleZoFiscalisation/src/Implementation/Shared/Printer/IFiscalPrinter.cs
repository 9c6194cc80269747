using NorleZo.Fiscalisation.Model;
using NorleZo.Fiscalisation.Model.Document;

namespace NorleZo.Fiscalisation.Implementation.Shared.Printer;

/// <summary>
/// The fiscal printer contract shared by the printer countries (Italy's Epson driver, Hungary's Adele box).
/// </summary>
public interface IFiscalPrinter
{
    PrinterResponse BookSalesReceipt(Document document);
    PrinterResponse BookEndOfDay(Document document);
    PrinterResponse BookCashCheck(Document document);
    PrinterResponse BookCashTransfer(Document document);
    PrinterResponse PrintNonFiscal(Document document);
    void ReprintDocument(Document document, string reason);
    void OpenDrawer(User user);
    void DisplayText(string line1, string line2, User user);
    PaperState GetPaperState();
    string GetFirmwareVersion(User user);
}
