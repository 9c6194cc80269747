/*
 * Turns a fiscal Document into a batch of commands queued on an IFlinkInterface, then sends the
 * batch in one call and reads the fiscal receipt number back from the printer's reply. Each
 * booking path follows the same order: queue item sales, text lines, cash-in/out and payments;
 * send through _sendAndGetResponse; and on any exception call ClearCommands before rethrowing, so
 * no half-built batch stays queued for the next send. Cash checks and cash transfers reuse the
 * sales-receipt path. The configured FiscalCountry changes several steps, most of all for Poland.
 * The remaining members pass straight through to the interface, and some of them send at once.
 */
using NorleZo.Common;
using NorleZo.Fiscalisation.Configuration;
using NorleZo.Fiscalisation.Implementation.Shared.Printer;
using NorleZo.Fiscalisation.Model;
using NorleZo.Fiscalisation.Model.Document;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.ServiceModel;
using System.Text.Json;
using System.Text.RegularExpressions;
using System.Xml.Serialization;

namespace NorleZo.Fiscalisation.Implementation.Shared.Flink
{
    public sealed class FlinkPrinterAdapter : IFlinkFiscalPrinter
    {
        /// <summary>
        /// Commands queued by the build helpers stay here until a SendCommands call, which is why
        /// every booking path clears this interface when a step fails.
        /// </summary>
        private readonly IFlinkInterface _flinkInterface;
        /// <summary>
        /// Supplies the country branches, the tax-group and payment-code mappings, and every
        /// caption printed on simplified invoices.
        /// </summary>
        private readonly FlinkPrinterAdapterConfiguration _config;

        public FlinkPrinterAdapter(IFlinkInterface flinkInterface, FlinkPrinterAdapterConfiguration config)
        {
            _flinkInterface = flinkInterface ?? throw new ArgumentNullException(nameof(flinkInterface));
            _config = config ?? throw new ArgumentNullException(nameof(config));
        }

        public PrinterResponse BookSalesReceipt(Document document)
        {
            if (document == null)
            {
                throw new ArgumentNullException(nameof(document));
            }

            // Building runs inside the try, so a failure in any step also reaches the clear below.
            // An example is a VatIdentification missing from TaxGroupMapping, whose indexer
            // throws.
            try
            {
                _buildSalesReceiptCommands(document);

                // A reply with no receipt number throws a CommunicationException from
                // _parseFiscalDocumentNumber, and that exception also clears the queue.
                return _sendAndGetResponse(document.DocumentGuid);
            }
            catch
            {
                //clear commands if error
                _flinkInterface.ClearCommands();
                // A bare throw keeps the original exception and its stack trace for the caller.
                throw;
            }
        }

        public PrinterResponse BookEndOfDay(Document document)
        {
            if (document == null)
            {
                throw new ArgumentNullException(nameof(document));
            }

            // Outside Poland, the time sync is queued ahead of the closing, so both go out in the
            // same send.
            if (_config.FiscalCountry != FiscalCountry.Poland)
            {
                _flinkInterface.SynchronizeTime();
            }

            // This call and the sync above run before the try. Only failures from the send or the
            // Polish sync reach the clear below.
            _flinkInterface.GenerateClosingOrCancelReceipt();

            try
            {
                var result = _sendAndGetResponse(document.DocumentGuid);

                // In Poland the time sync is queued only after the closing has been sent
                // successfully.
                if (_config.FiscalCountry == FiscalCountry.Poland)
                {
                    _flinkInterface.SynchronizeTime();
                }

                return result;
            }
            catch
            {
                //clear commands if error
                _flinkInterface.ClearCommands();
                throw;
            }
        }

        public PrinterResponse BookCashCheck(Document document)
        {
            // Cash checks use the sales-receipt builder; the DocumentType and the booking
            // positions decide what is printed there.
            return BookSalesReceipt(document);
        }

        public PrinterResponse BookCashTransfer(Document document)
        {
            return BookSalesReceipt(document);
        }

        /// <summary>
        /// Prints each position as plain text lines instead of item sales, then closes with a zero
        /// TotalOrPayment, the same call that closes a null receipt.
        /// </summary>
        public PrinterResponse PrintNonFiscal(Document document)
        {
            if (document == null)
            {
                throw new ArgumentNullException(nameof(document));
            }

            try
            {
                _flinkInterface.OpenOfficialReceipt(string.Empty, string.Empty, string.Empty, string.Empty, string.Empty);

                foreach (var position in document.Positions)
                {
                    if (position is DocumentPositionItem documentItemPosition)
                    {
                        string positionCaption = _buildItemCaption(documentItemPosition);

                        _flinkInterface.PrintText(positionCaption);
                        // Unit price is gross divided by quantity, and amounts use current-culture
                        // currency format. For example, quantity 2 at gross 10.00 prints "2 x" the
                        // price 5.00 and then 10.00.
                        _flinkInterface.PrintText($"  {documentItemPosition.Quantity:0} x {documentItemPosition.GrossValue / documentItemPosition.Quantity:C}        {documentItemPosition.GrossValue:C}");
                    }

                    if (position is DocumentPositionText documentTextPosition)
                    {
                        _printTextPosition(documentTextPosition);
                    }

                    // Position.Type selects this branch, and the cast relies on every Booking-type
                    // position being a DocumentPositionBooking.
                    if (position.Type == DocumentPositionType.Booking)
                    {
                        var documentBookingPosition = (DocumentPositionBooking)position;
                        _flinkInterface.PrintText(documentBookingPosition.Caption);
                        _flinkInterface.PrintText($"              {documentBookingPosition.GrossValue:C}");
                    }
                }

                // A null receipt gets no TOTAL line.
                if (document.DocumentType != DocumentType.NullReceipt)
                {
                    _flinkInterface.PrintText($"TOTAL         {document.GetTotalGrossAmount():C}");
                }

                // Nonfiscal receipt
                _flinkInterface.TotalOrPayment(0, 0);

                return _sendAndGetResponse(document.DocumentGuid);
            }
            catch
            {
                //clear commands if error
                _flinkInterface.ClearCommands();
                throw;
            }
        }

        public void ReprintDocument(Document document, string reason)
        {
            _flinkInterface.DuplicateDocument(document);
        }

        public void OpenDrawer(User user)
        {
            _flinkInterface.OpenDrawer();
        }

        public void DisplayText(string line1, string line2, User user)
        {
             _flinkInterface.DisplayText(line1, line2);
        }

        public PaperState GetPaperState()
        {
            // Maps the interface's paper-out flag onto the two PaperState values.
            return _flinkInterface.IsPaperOut() ? PaperState.PaperOut : PaperState.Ok;
        }

        public string GetFirmwareVersion(User user)
        {
            return null;
        }

        /// <summary>
        /// Queues the closing and sends it at once, returning the raw reply. Unlike BookEndOfDay,
        /// it parses no receipt number and clears nothing on failure.
        /// </summary>
        public string SendClosing()
        {

            _flinkInterface.GenerateClosingOrCancelReceipt();

            return _flinkInterface.SendCommands();
        }

        public string SynchronizeTime()
        {
            // Same pattern: queue one command, then flush the queue immediately.
            _flinkInterface.SynchronizeTime();

            return _flinkInterface.SendCommands();
        }

        public MemoryStatus GetMemoryStatus()
        {
            return _flinkInterface.GetMemoryStatus();
        }

        public string ExportZReportByDate(bool detailed, DateTime fromDate, DateTime tillDate)
        {
            // Equal dates are accepted, so a single-day range passes.
            if (tillDate < fromDate)
                throw new ArgumentOutOfRangeException(nameof(tillDate), "tillDate must be greater or equal than fromDate.");

            return _flinkInterface.ExportZReportByDate(detailed, fromDate, tillDate);
        }

        public string ExportZReportByBlock(uint fromBlock, uint toBlock)
        {
            // Both bounds are unsigned, so only the order needs checking. A range where fromBlock
            // equals toBlock is allowed.
            if (toBlock < fromBlock)
                throw new ArgumentOutOfRangeException(nameof(toBlock), "toBlock must be greater or equal than fromBlock.");

            return _flinkInterface.ExportZReportByBlock(fromBlock, toBlock);
        }

        public string ExportKlen(uint zReportNumberFrom, uint zReportNumberTo)
        {
            // The country check runs before the range checks, so Poland always gets
            // NotSupportedException, even for a bad range.
            if (_config.FiscalCountry == FiscalCountry.Poland)
            {
                throw new NotSupportedException("Not supported in Poland.");
            }

            if (zReportNumberTo < zReportNumberFrom)
                throw new ArgumentOutOfRangeException(nameof(zReportNumberTo), "zReportNumberTo must be greater or equal than zReportNumberFrom.");

            // Numbering starts at 1. A range from 0 to 5 throws here, while a range from 1 to 1
            // passes.
            if (zReportNumberFrom < 1)
                throw new ArgumentOutOfRangeException(nameof(zReportNumberFrom), "zReportNumberFrom must be greater or equal 1.");

            return _flinkInterface.ExportKlen(zReportNumberFrom, zReportNumberTo);
        }

        /// <summary>
        /// Queues a complete sales receipt in a fixed order: the invoice header, an optional
        /// return-receipt opening, the Polish VAT code, the positions, the invoice tax summary and
        /// partner block, the payments grouped by type, and a zero payment for null receipts. It
        /// never sends; the caller does.
        /// </summary>
        private void _buildSalesReceiptCommands(Document document)
        {
            switch (document.DocumentType)
            {
                case DocumentType.CasinoInvoice:
                    Partner partner = document.Partner;
                    if (partner != null)
                    {
                        // The header appears only for private partners and only when a
                        // simplified-invoice caption is configured. The sign of the total picks
                        // the caption: a total of -3.50 uses SimplifiedReturnCaption.
                        if (partner.PartnerType == PartnerType.Private && !string.IsNullOrEmpty(_config.SimplifiedInvoiceCaption))
                        {
                            string invoiceCaption = document.GetTotalGrossAmount() >= 0
                                ? _config.SimplifiedInvoiceCaption
                                : _config.SimplifiedReturnCaption;

                            _flinkInterface.PrintText(_config.SimplifiedInvoiceOriginalText);
                            _flinkInterface.PrintText(" ");
                            _flinkInterface.PrintText($"{invoiceCaption}: {document.DocumentId}");

                            if (!string.IsNullOrEmpty(_config.SimplifiedInvoiceReferenceCaption))
                            {
                                // The reference line needs both a document number and a book date.
                                // It prints the number, a slash, then the date as dd.MM.yyyy.
                                if (!string.IsNullOrEmpty(document.DocumentReference?.DocumentNumber) && document.DocumentReference?.DocumentBookDate != null)
                                {
                                    _flinkInterface.PrintText($"{_config.SimplifiedInvoiceReferenceCaption} {document.DocumentReference.DocumentNumber}/{document.DocumentReference.DocumentBookDate:dd.MM.yyyy}");
                                }
                            }
                        }
                    }

                    break;
            }

            // One negative item quantity or one negative booking net value is enough to run the
            // OpenReturnReceipt callback. When no callback is configured, the null-conditional
            // call skips it.
            if (document.GetItemPositions().Any(a => a.Quantity < 0) || document.GetBookingPositions().Any(a => a.NetValue < 0))
            {
                _config.OpenReturnReceipt?.Invoke(_flinkInterface, document);
            }

            if (document.DocumentType == DocumentType.CasinoInvoice && document.Partner != null && !string.IsNullOrEmpty(document.Partner.VatNumber) && _config.FiscalCountry == FiscalCountry.Poland)
            {
                _flinkInterface.PrintFiscalCode(document.Partner.VatNumber);
            }

            foreach (var position in document.Positions)
            {
                if (position.Type == DocumentPositionType.Item)
                {
                    var itemPosition = (DocumentPositionItem)position;

                    // A quantity unit is sent only for Russia and Romania; other countries get
                    // null.
                    string quantityUnit = _config.FiscalCountry.In(FiscalCountry.Russia, FiscalCountry.Romania) ? itemPosition.QuantityUnit?.Id : null;

                    var positionCaption = _buildItemCaption(itemPosition);
                    // The unit price keeps its sign and the quantity is passed as an absolute
                    // value. A return of -2 at gross -10.00 becomes a price of 5.00 with quantity
                    // 2.
                    _flinkInterface.ItemSale(itemPosition.ItemId, positionCaption, (itemPosition.GrossValue / itemPosition.Quantity), Math.Abs(itemPosition.Quantity), taxGroup: _config.TaxGroupMapping[itemPosition.VatIdentification], quantityUnitId: quantityUnit);
                    // When the gross is below the base in absolute terms, an extra line shows the
                    // reduction. For example, base 12.00 and gross 10.00 prints "  12.00 ->
                    // 10.00".
                    if (Math.Abs(itemPosition.GrossValue) < Math.Abs(itemPosition.BaseGrossValue))
                        _flinkInterface.PrintText($"  {itemPosition.BaseGrossValue:0.00} -> {itemPosition.GrossValue:0.00}");
                }

                //when cash-in or cash-out reference - don't print text positions, 
                if (!document.DocumentType.In(DocumentType.CashReferenceDocument, DocumentType.CashDepositReferenceDocument, DocumentType.CashWithdrawalReferenceDocument))
                {
                    // Text positions are skipped for the three cash reference document types.
                    if (position is DocumentPositionText documentTextPosition)
                    {
                        _printTextPosition(documentTextPosition);
                    }
                }

                if (position.Type == DocumentPositionType.Booking)
                {
                    var documentBookingPosition = (DocumentPositionBooking)position;

                    // Chip purchases and refunds are sold as one "VOUCHER" item at the booking's
                    // gross value; any other booking is sent as cash in/out with its caption.
                    if (documentBookingPosition.BusinessTransactionType.In(BusinessTransactionType.ChipPurchase, BusinessTransactionType.ChipRefund))
                    {
                        string unitOfMeasure = _config.FiscalCountry.In(FiscalCountry.Russia, FiscalCountry.Romania) ? "PCS" : null;

                        _flinkInterface.ItemSale(string.Empty, "VOUCHER", documentBookingPosition.GrossValue, 1, taxGroup: _config.TaxGroupMapping[documentBookingPosition.VatIdentification], quantityUnitId: unitOfMeasure);
                    }
                    else
                    {
                        _flinkInterface.OfficalCashInCashOut(documentBookingPosition.GrossValue, documentBookingPosition.Caption);
                    }
                }
            }

            // ReceiptSummary
            switch (document.DocumentType)
            {
                case DocumentType.CasinoInvoice:
                    Partner partner = document.Partner;
                    if (partner != null)
                    {
                        // The same condition as the header, so the summary and partner block
                        // appear only on receipts that got the simplified-invoice header.
                        if (partner.PartnerType == PartnerType.Private && !string.IsNullOrEmpty(_config.SimplifiedInvoiceCaption))
                        {
                            _flinkInterface.PrintText("--------------------------------");

                            var documentTaxPositions = document.GetTaxPositions(
                                true,
                                valuePositionCalculation: _config.NetValuePositionCalculation
                            );

                            foreach (var documentTaxPosition in documentTaxPositions)
                            {
                                // Prints one line per tax rate: the configured symbol with the
                                // percent, then the net, VAT and gross amounts, each with two
                                // decimals.
                                _flinkInterface.PrintText($"{_config.SimplifiedInvoiceTaxSymbol}={documentTaxPosition.VatPercent1:0.##}%");
                                _flinkInterface.PrintText(new[]
                                {
                                    (documentTaxPosition.NetAmount.ToString("0.00"), 9),
                                    (" + ", 3),
                                    (documentTaxPosition.VatAmount.ToString("0.00"), 7),
                                    (" = ", 3),
                                    (documentTaxPosition.GrossAmount.ToString("0.00"), 8)
                                }.GenerateFixLengthString());
                            }

                            _flinkInterface.PrintText(new[]
                            {
                                (_config.SimplifiedInvoiceNetAmountCaption, 11),
                                (_config.SimplifiedInvoiceVatAmountCaption, 9)
                            }.GenerateFixLengthString());

                            _flinkInterface.PrintText("--------------------------------");

                            _flinkInterface.PrintText(document.Partner.Caption);
                            _flinkInterface.PrintText(document.Partner.FullStreet);
                            _flinkInterface.PrintText(document.Partner.PostalCode + " " + document.Partner.City);

                            if (!string.IsNullOrEmpty(document.Partner.Community))
                            {
                                _flinkInterface.PrintText(document.Partner.Community);
                            }

                            // A tax number without the "BG" prefix prints once under the
                            // tax-number caption.
                            if (!string.IsNullOrEmpty(document.Partner.TaxNumber) && !string.IsNullOrEmpty(_config.SimplifiedInvoiceTaxNumberCaption) && !document.Partner.TaxNumber.StartsWith("BG"))
                            {
                                _flinkInterface.PrintText(_config.SimplifiedInvoiceTaxNumberCaption + " No: " + document.Partner.TaxNumber);
                            }

                            // A "BG" number prints twice. For example, "BG123456789" prints
                            // "123456789" under the tax caption and the full number under the
                            // business caption. A bare "BG" prints neither line.
                            if (!string.IsNullOrEmpty(document.Partner.TaxNumber) && !string.IsNullOrEmpty(_config.SimplifiedInvoiceTaxNumberCaption) && document.Partner.TaxNumber.StartsWith("BG") && document.Partner.TaxNumber.Length > 2)
                            {
                                _flinkInterface.PrintText(_config.SimplifiedInvoiceTaxNumberCaption + " No: " + document.Partner.TaxNumber.Substring(2));
                                _flinkInterface.PrintText(_config.SimplifiedInvoiceBusinessTaxNumberCaption + " No: " + document.Partner.TaxNumber);
                            }
                        }
                    }

                    break;
            }

            // Payments are summed per payment type into new DocumentPayment objects, so the
            // document's own payments are not changed. For example, two cash payments of 20 and 30
            // become a single payment of 50.
            var paymentSum = new Dictionary<PaymentType?, DocumentPayment>();

            foreach (var documentPayment in document.Payments)
            {
                // Payments without a type are left out of the sums and are never sent.
                if (documentPayment.PaymentType != null)
                {
                    // Printing payments only
                    if (!paymentSum.ContainsKey(documentPayment.PaymentType))
                    {
                        paymentSum[documentPayment.PaymentType] = new DocumentPayment { Amount = documentPayment.Amount, PaymentType = documentPayment.PaymentType };
                    }
                    else
                    {
                        paymentSum[documentPayment.PaymentType].Amount += documentPayment.Amount;
                    }
                }
            }

            // Cash reference documents send no payment commands at all.
            switch (document.DocumentType)
            {
                case DocumentType.CashReferenceDocument:
                case DocumentType.CashDepositReferenceDocument:
                case DocumentType.CashWithdrawalReferenceDocument:
                    break;
                default:
                    {
                        foreach (var documentPayment in paymentSum.Values)
                        {
                            // Cancellation documents negate each summed amount, so 50 is sent as
                            // -50.
                            decimal amount = document.CancellationDocument
                                ? documentPayment.Amount * -1
                                : documentPayment.Amount;

                            // The config callback turns the PaymentType into the printer's payment
                            // code.
                            _flinkInterface.TotalOrPayment(_config.GetPaymentType(documentPayment.PaymentType.Value), amount);

                        }
                        break;
                    }
            }

            if(document.DocumentType == DocumentType.NullReceipt)
            {
                // A null receipt has no payments to close it, so a zero total is queued.
                _flinkInterface.TotalOrPayment(0, 0);
            }
        }

        private void _printTextPosition(DocumentPositionText textPosition)
        {
            _flinkInterface.PrintText(textPosition.Text);

            // A barcode is printed only when both its type and its data are set.
            if (textPosition.BarcodeType.HasValue && !string.IsNullOrEmpty(textPosition.Barcode))
                _flinkInterface.PrintBarCode(textPosition.BarcodeType.Value, textPosition.Barcode);
        }

        /// <summary>
        /// Builds the item caption from ItemCaptionFormat when it is set, and otherwise uses
        /// ItemCaption.
        /// </summary>
        private string _buildItemCaption(DocumentPositionItem itemPosition)
        {
            string positionCaption = !string.IsNullOrEmpty(_config.ItemCaptionFormat)
                ? _config.ItemCaptionFormat.MapProperties(itemPosition)
                : itemPosition.ItemCaption;

            // The check looks for the two literal characters backslash and n, not a newline. For
            // "A\nB\nC", A and B are printed at once and C is returned, so callers must call this
            // before queuing their own line for the item. Empty segments are dropped by the split.
            if (positionCaption.Contains(@"\n"))
            {
                var splittedText = positionCaption.Split(new[] { @"\n" }, StringSplitOptions.RemoveEmptyEntries);

                for (int i = 0; i < splittedText.Length - 1; i++)
                {
                    _flinkInterface.PrintText(splittedText[i]);
                }

                positionCaption = splittedText[splittedText.Length - 1];
            }

            return positionCaption;
        }

        /// <summary>
        /// Success is always true here, because a missing receipt number throws instead of
        /// returning.
        /// </summary>
        private PrinterResponse _sendAndGetResponse(Guid documentGuid)
        {
            string response = _flinkInterface.SendCommands(documentGuid);

            return new PrinterResponse
            {
                FiscalReceiptNumber = _parseFiscalDocumentNumber(response),
                ResponseData = response,
                Success = true
            };
        }

        private static int _parseFiscalDocumentNumber(string printerResponse)
        {
            // A lookbehind captures the digits after "LastReceiptNumber;", so
            // "...LastReceiptNumber;1234;..." yields 1234. A value too large for int fails
            // TryParse and takes the throw path.
            Regex regex = new Regex("(?<=LastReceiptNumber;)[0-9]+");
            Match matching = regex.Match(printerResponse);

            if (!matching.Success || !int.TryParse(matching.Value, out int lastReceiptNumber))
            {
                throw new CommunicationException("ERROR in printer communication, no fiscal receipt number returned. Document was not stored.");
            }

            return lastReceiptNumber;
        }
    }
}
