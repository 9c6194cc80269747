/*
 * Connects the Hungarian fiscal printer interface to a generated SOAP service client and makes
 * each request synchronous by blocking on the returned task. Receipt, cash transfer and non-fiscal
 * bookings turn the domain Document into a DocumentContainer with the injected delegate and send
 * it through DocumentAsync. End-of-day and cash check use their own service calls. All bookings
 * pass through _executeWithFallback: if the printer reports that an opened day is required, it
 * books a zero-amount day-opening document and retries once. System commands share
 * _executeSystemMethod, which turns a missing or non-OK error into an InvalidOperationException.
 * The query methods read middleware parameters, closure data and the five VAT slots.
 */
namespace NorleZo.Fiscalisation.Implementation.Hungary
{
    using System;
    using System.Collections.Generic;
    using System.Globalization;
    using System.Linq;
    using Implementation.Hungary.AdeleServiceHungary;
    using Implementation.Shared.Printer;
    using Microsoft.Extensions.Logging;
    using Model.Document;
    using Entities;
    using Model;

    /// <summary>
    /// An Adele based implementation of <see cref="IFiscalPrinter"/>.
    /// </summary>
    public sealed class AdelePrinterAdapter : IHungaryFiscalPrinter
    {
        private readonly AdeleServiceClient _serviceClient;
        private readonly ILogger _logger;
        /// <summary>
        /// Converts a domain Document into the container sent to DocumentAsync. Callers invoke it
        /// before entering _executeWithFallback, so a conversion failure throws before anything
        /// reaches the printer.
        /// </summary>
        private readonly Func<Document, DocumentContainer> _buildDocument;

        public AdelePrinterAdapter(
            AdeleServiceClient serviceClient,
            ILogger logger,
            Func<Document, DocumentContainer> buildDocument)
        {
            // All three dependencies are required, and a null argument fails at construction time.
            // Without these checks the failure would only show up on the first printer call.
            _serviceClient = serviceClient ?? throw new ArgumentNullException(nameof(serviceClient));
            _logger = logger ?? throw new ArgumentNullException(nameof(logger));
            _buildDocument = buildDocument ?? throw new ArgumentNullException(nameof(buildDocument));
        }

        /// <inheritdoc />
        public PrinterResponse BookSalesReceipt(Document document)
        {
            if (document == null) throw new ArgumentNullException(nameof(document));
            // The container is built once, outside the lambda. The retry in _executeWithFallback
            // therefore resends the same container instead of building it again.
            var container = _buildDocument(document);
            return _executeWithFallback(() => _getAdeleResponse(_serviceClient.DocumentAsync(container).Result), document.DocumentGuid);
        }

        /// <inheritdoc />
        public PrinterResponse BookEndOfDay(Document document)
        {
            if (document == null) throw new ArgumentNullException(nameof(document));
            // The document contents are not sent for the end-of-day call. Only DocumentGuid is
            // used, and only for the error message if the call fails.
            return _executeWithFallback(() => _getAdeleResponse(_serviceClient.CloseFiscalDayAsync().Result), document.DocumentGuid);
        }

        /// <inheritdoc />
        public PrinterResponse BookCashCheck(Document document)
        {
            if (document == null) throw new ArgumentNullException(nameof(document));
            return _executeWithFallback(() => _getAdeleResponse(_serviceClient.CashReportAsync().Result), document.DocumentGuid);
        }

        /// <inheritdoc />
        public PrinterResponse BookCashTransfer(Document document)
        {
            if (document == null) throw new ArgumentNullException(nameof(document));
            var container = _buildDocument(document);
            return _executeWithFallback(() => _getAdeleResponse(_serviceClient.DocumentAsync(container).Result), document.DocumentGuid);
        }

        /// <inheritdoc />
        public PrinterResponse PrintNonFiscal(Document document)
        {
            if (document == null) throw new ArgumentNullException(nameof(document));
            var container = _buildDocument(document);
            return _executeWithFallback(() => _getAdeleResponse(_serviceClient.DocumentAsync(container).Result), document.DocumentGuid);
        }

        /// <inheritdoc />
        public void ReprintDocument(Document document, string reason)
        {
            if (document == null) throw new ArgumentNullException(nameof(document));
            // Only the last two '/'-separated segments of DocumentNumber are sent. For example,
            // "A/12/345" splits to [A,12,345], which reverses to [345,12,A], takes [345,12] and
            // reverses back to [12,345], giving "12/345". A number with no '/' falls through to
            // the exception below.
            IEnumerable<string> documentIdElements = document.DocumentNumber.Split('/').ToList();
            if (documentIdElements.Count() >= 2)
            {
                documentIdElements = documentIdElements.Reverse().Take(2).Reverse();
                var sendTask = _serviceClient.PrintReceiptCopyAsync(string.Join('/', documentIdElements));
                var result = sendTask.Result;
                return;
            }

            throw new InvalidOperationException("DocumentNumber has invalid format.");
        }

        /// <inheritdoc />
        public void ReprintDocumentById(string documentId)
        {
            // A null, empty or whitespace-only id is rejected before any printer call is made.
            if (string.IsNullOrWhiteSpace(documentId))
                throw new ArgumentException("Document identifier must not be null or empty.", nameof(documentId));
            var task = _serviceClient.PrintReceiptCopyAsync(documentId);
            task.Wait();
        }

        /// <inheritdoc />
        public void OpenDrawer(User user)
        {
            _serviceClient.OpenDrawerAsync().Wait();
        }

        /// <inheritdoc />
        public void DisplayText(string line1, string line2, User user)
        {
            // Only line1 is padded with trailing spaces to at least 20 characters. For example,
            // "Total" gets 15 spaces appended. Longer text is not truncated, and line2 is sent
            // unchanged.
            _serviceClient.WriteCustomerDisplayAsync(line1.PadRight(20), line2).Wait();
        }

        /// <inheritdoc />
        public PaperState GetPaperState()
        {
            throw new NotImplementedException("Paper state is not available through the Adele SOAP interface.");
        }

        /// <inheritdoc />
        public string GetFirmwareVersion(User user) => null;

        /// <inheritdoc />
        public bool? GetDayOpened()
        {
            // A missing or blank parameter value yields null, meaning the day state is unknown.
            // Any other value except exactly "CLOSED" counts as an opened day. The comparison is
            // case-sensitive, so "closed" returns true.
            var result = _serviceClient.GetMiddlewareParameterAsync("FiscaldayState", "").Result;
            var value = result?.@return;
            if (string.IsNullOrWhiteSpace(value))
                return null;
            return value != "CLOSED";
        }

        /// <inheritdoc />
        public int GetLastClosingNumber()
        {
            try
            {
                var result = _serviceClient.GetMiddlewareParameterAsync("GetLastClosureNumber", "").Result;
                // A missing response or return value becomes -1. A non-numeric value makes
                // Convert.ToInt32 throw FormatException. That exception, like any failure of the
                // service call, is logged and rethrown.
                return Convert.ToInt32(result?.@return ?? "-1");
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, "GetLastClosingNumber – no response from printer.");
                throw;
            }
        }

        /// <inheritdoc />
        public DateTimeOffset? GetClosureDate(int closingNumber)
        {
            // A missing closure record is logged and returned as null rather than thrown.
            var getClosureDataResponse = _serviceClient.GetClosureDataAsync(closingNumber).Result;
            var response = getClosureDataResponse?.@return;
            if (response == null)
            {
                _logger.LogWarning($"GetClosingNecessary - no answer for get closure data for closure number {closingNumber}.");
                return null;
            }

            // The text must match "yyyy.MM.dd HH:mm:ss" exactly, otherwise ParseExact throws
            // FormatException, which is not caught here. The parsed DateTime has unspecified kind,
            // so the DateTimeOffset constructor gives it the local machine's offset.
            return new DateTimeOffset(DateTime.ParseExact(response.ClosureDate, "yyyy.MM.dd HH:mm:ss", CultureInfo.InvariantCulture));
        }

        /// <inheritdoc />
        public Dictionary<decimal, int> LoadVatRates(DateTime bookDate, IEnumerable<Vat> supportedVatDefinitions)
        {
            GetAdeleInfoResponse adeleInfoResponse;
            try
            {
                _logger.LogInformation("Loading VAT rates from printer.");
                // A failed fetch and a null response both return null. Failures while matching the
                // loaded rates are logged and rethrown instead. The caller can therefore tell an
                // unreachable printer from bad rate data.
                adeleInfoResponse = _serviceClient.GetAdeleInfoAsync().Result;
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, "Error loading VAT rates from printer.");
                return null;
            }

            if (adeleInfoResponse?.@return == null)
                return null;

            try
            {
                var vatRates = new Dictionary<decimal, int>();
                // Each of the five slots is converted to a decimal and added as rate → slot
                // number. The first slot holding a given rate wins: if VAT1 and VAT3 both hold 27
                // and 27 is supported, the result is {27: 1}.
                _tryAddVatRate(vatRates, 1, bookDate, Convert.ToDecimal(adeleInfoResponse.@return.VAT1), supportedVatDefinitions);
                _tryAddVatRate(vatRates, 2, bookDate, Convert.ToDecimal(adeleInfoResponse.@return.VAT2), supportedVatDefinitions);
                _tryAddVatRate(vatRates, 3, bookDate, Convert.ToDecimal(adeleInfoResponse.@return.VAT3), supportedVatDefinitions);
                _tryAddVatRate(vatRates, 4, bookDate, Convert.ToDecimal(adeleInfoResponse.@return.VAT4), supportedVatDefinitions);
                _tryAddVatRate(vatRates, 5, bookDate, Convert.ToDecimal(adeleInfoResponse.@return.VAT5), supportedVatDefinitions);
                return vatRates;
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, "Error matching loaded vat rates.");
                throw;
            }
        }

        /// <inheritdoc />
        public void PingTaxAuthorityServer()
        {
            // These three commands, and PrintDocumentList, rely on _executeSystemMethod to turn
            // the returned error object into an exception.
            _executeSystemMethod(
                () => _serviceClient.PingAsync().Result.@return,
                "ping");
        }

        /// <inheritdoc />
        public void EnableUsbMode()
        {
            _executeSystemMethod(
                () => _serviceClient.EnableUSBAsync().Result.@return,
                "enableUSB");
        }

        /// <inheritdoc />
        public void DisableUsbMode()
        {
            _executeSystemMethod(
                () => _serviceClient.DisableUSBAsync().Result.@return,
                "disableUSB");
        }

        /// <inheritdoc />
        public LedStateHungary GetLedState()
        {
            // Unlike the system commands, the LED state call returns data. It therefore checks its
            // nested error type itself before wrapping the response.
            var ledState = _serviceClient.GetLedStateAsync().Result;
            if (ledState == null)
                throw new InvalidOperationException($"No response from printer call GetLedState.");
            else if (ledState.@return.AdeleError.AdeleErrorType != errorType.errOK)
                throw new InvalidOperationException($"Error '{ledState.@return.AdeleError.AdeleErrorType}' sending GetLedState to printer.");
            else
                return new LedStateHungary(ledState);
        }

        /// <inheritdoc />
        public void PrintDocumentList(int fiscalDay)
        {
            _executeSystemMethod(
                () => _serviceClient.PrintDocumentListAsync(fiscalDay).Result.@return,
                "printDocumentList");
        }

        // Helpers

        private AdeleResponse _getAdeleResponse(DocumentResponse documentResponse)
        {
            // For document calls, the error is taken from @return.Error and the whole response is
            // kept, so _buildPrinterResponse can read the DocumentID.
            return new AdeleResponse(documentResponse?.@return?.Error, documentResponse);
        }

        private AdeleResponse _getAdeleResponse(CloseFiscalDayResponse documentResponse)
        {
            return new AdeleResponse(documentResponse?.@return);
        }

        private AdeleResponse _getAdeleResponse(CashReportResponse documentResponse)
        {
            return new AdeleResponse(documentResponse?.@return);
        }

        private PrinterResponse _executeWithFallback(Func<AdeleResponse> adeleCall, Guid documentGuid)
        {
            // A null AdeleError matches none of the checks below. It ends in the generic
            // InvalidOperationException, with an empty error type in the message.
            var adeleResponse = adeleCall();
            if (adeleResponse.AdeleError?.AdeleErrorType == errorType.errOK)
                return _buildPrinterResponse(adeleResponse);

            // Auto-initialise Day Opening if required
            if (adeleResponse.AdeleError?.AdeleErrorType == errorType.errEkasaOpenedDayRequired)
            {
                _logger.LogWarning("Missing opening balance document; auto-creating a zero-amount day-opening receipt.");

                // The day-opening document has type DayOpening and a single cash payment of amount
                // 0 with an empty name.
                var dayOpeningResponse = _getAdeleResponse(_serviceClient.DocumentAsync(new DocumentContainer
                {
                    ReceiptType = documentType.DayOpening,
                    Payments = new[]
                    {
                        new payment
                        {
                            Amount = 0,
                            PaymentType = paymentType.Cash,
                            PaymentName = ""
                        }
                    }
                }).Result);

                // The retry runs once, and only if the day opening succeeded. If the retry fails,
                // its error replaces the original one for the checks below. If the day opening
                // fails, the original error is kept.
                if (dayOpeningResponse?.AdeleError?.AdeleErrorType == errorType.errOK)
                {
                    // Retry original request
                    adeleResponse = adeleCall();
                    if (adeleResponse?.AdeleError?.AdeleErrorType == errorType.errOK)
                        return _buildPrinterResponse(adeleResponse);
                }
            }

            // This check runs after any retry. A closed-day-required error surfaces as
            // ClosingRequiredException, separate from other printer errors, so callers can run a
            // daily closing first.
            if (adeleResponse.AdeleError?.AdeleErrorType == errorType.errEkasaClosedDayRequired)
                throw new ClosingRequiredException("Cannot book document – a daily closing is required first.");

            var message = $"Adele error '{adeleResponse?.AdeleError?.AdeleErrorType}' while sending document '{documentGuid}'.";
            _logger.LogError(message);
            throw new InvalidOperationException(message);
        }

        private PrinterResponse _buildPrinterResponse(AdeleResponse adeleResponse)
        {
            // Success is set to true only on this path, because every failure in
            // _executeWithFallback throws. ResponseData comes from the wrapped document response
            // and is null when that response or its DocumentID is missing.
            return new PrinterResponse
            {
                Success = true,
                ResponseData = adeleResponse.DocumentResponse?.@return?.DocumentID
            };
        }

        /// <summary>
        /// The function returns the call's error object. Null means no response, and any type other
        /// than errOK is reported with the command name given in method.
        /// </summary>
        private void _executeSystemMethod(Func<adeleError> function, string method)
        {
            var adeleError = function();
            if (adeleError == null)
                throw new InvalidOperationException($"No response from printer call '{method}'.");
            if (adeleError.AdeleErrorType != errorType.errOK)
                throw new InvalidOperationException($"Error '{adeleError.AdeleErrorType}' from printer call '{method}'.");
        }

        private void _tryAddVatRate(
            Dictionary<decimal, int> dictionary,
            int slotIndex,
            DateTime bookDate,
            decimal vatRate,
            IEnumerable<Vat> supportedVatDefinitions)
        {
            // A definition matches when bookDate falls on or after ValidFrom and strictly before
            // ValidTo, comparing dates only, and its VatPercent equals the slot rate. Decimal
            // equality ignores scale, so 27 matches 27.00. A booking dated on ValidTo does not
            // match.
            var matchingVatDef = supportedVatDefinitions
                .FirstOrDefault(w =>
                    w.ValidFrom.Date <= bookDate.Date &&
                    w.ValidTo.Date > bookDate.Date &&
                    w.VatPercent == vatRate);

            // Rates without a valid definition are skipped silently. A rate already present keeps
            // its earlier slot, so a later duplicate slot is ignored.
            if (matchingVatDef != null && !dictionary.ContainsKey(vatRate))
                dictionary.Add(vatRate, slotIndex);
        }
    }
}
