/*
 * Adds four members to the shared printer contract: lottery status lookup, graphics upload from a
 * directory, reprint of the last document, and a voidability check.
 */
using NorleZo.Fiscalisation.Implementation.Shared.Printer;
using NorleZo.Fiscalisation.Model.Document;

namespace NorleZo.Fiscalisation.Implementation.Italy.Printer;

public interface IFiscalPrinterItaly : IFiscalPrinter
{
    LotteryStatus GetLotteryStatus(bool isInstantLottery);
    void UploadGraphicsFromDirectory(string directoryPath, int index);

    void ReprintLastDocument(Model.User user);

    bool IsDocumentVoidable(Document document, FiscalResponse response);
}
