/*
 * Declares the operations of a receipt-device interface: item sales and deletion, discounts and
 * surcharges, return and official receipts, text and barcode printing, cash in and out, totals,
 * time sync, report exports, display and drawer control. ClearCommands and OpenDrawer return
 * nothing, GetMemoryStatus returns a MemoryStatus and IsPaperOut a bool; every other method
 * returns a string.
 */
using NorleZo.Fiscalisation.Model.Document;
using System;

namespace NorleZo.Fiscalisation.Implementation.Shared.Flink
{
    public interface IFlinkInterface
    {
        bool SendDocumentAtOnce { get; }

        /// <summary>
        /// Only code, name, price and quantity are required; for example, ItemSale("A1", "Tea",
        /// 2.50m, 3m) passes null for stand, groups, barcode, discounts and unit.
        /// </summary>
        string ItemSale(string code, string name, decimal price, decimal quantity, int? stand = null, int? articleGroup = null, int? taxGroup = null, string barcode = null, int? discountPercent = null, decimal? discountAmount = null, string quantityUnitId = null);

        string ItemDelete(string code);

        string Discount(FlinkDiscountType discountType, decimal percent);

        string OpenReturnReceipt(int? refNumber = null);

        string ReturnReceiptDetails(DateTime refBookDate, int refFiscalDocumentNumber, string refDocumentNumber, string refDocumentNumberSeries, int reason, string reasonText);

        string PrintText(string line1, string line2 = null, string line3 = null, string line4 = null, string line5 = null);

        string PrintBarCode(BarcodeType type, string barcode);

        string OpenOfficialReceipt(string line1 = "", string line2 = "", string line3 = "", string line4 = "", string line5 = "");

        string CancelReceipt();

        string OfficalCashInCashOut(decimal value, string remark);

        string TotalOrPayment(int code, decimal sum);

        string GenerateClosingOrCancelReceipt();

        string SynchronizeTime();

        string SendCommands(Guid? documentGuid = null);

        void ClearCommands();

        string DisplayText(string line1, string line2);

        void OpenDrawer();

        /// <summary>
        /// Report exports select a range by dates here, by block numbers or by Z report numbers
        /// below; uint bounds rule out negative values.
        /// </summary>
        string ExportZReportByDate(bool detailed, DateTime fromDate, DateTime tillDate);

        string ExportZReportByBlock(uint fromBlock, uint toBlock);
        
        string ExportKlen(uint zReportNumberFrom, uint zReportNumberTo);

        string PrintFiscalCode(string vatNumber);

        string DuplicateDocument(Document document);

        MemoryStatus GetMemoryStatus();

        bool IsPaperOut();
    }
}
