/*
 * Mutable data holder with no logic; it carries a printer call's success flag, fiscal receipt
 * number, amount and time, Z-report number and printer serial, plus error text and raw response
 * data.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace NorleZo.Fiscalisation.Implementation.Shared.Printer;

public class PrinterResponse
{
    public bool Success { get; set; }
    public int FiscalReceiptNumber { get; set; }
    public string? FiscalZReportNumber { get; set; }
    public decimal FiscalReceiptAmount { get; set; }
    public DateTime FiscalReceiptDateTime { get; set; }

    public string? PrinterSerialNumber { get; set; }

    // Error handling
    public string? ErrorMessage { get; set; }
    public string? ResponseData { get; set; }
}
