using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Extensions.Logging;
using NorleZo.Common;
using NorleZo.Fiscalisation.Cloud;
using NorleZo.Fiscalisation.Configuration;
using NorleZo.Fiscalisation.Interfaces;
using NorleZo.Fiscalisation.Model;
using NorleZo.Fiscalisation.Model.Document;
using NorleZo.Fiscalisation.Storage;

namespace NorleZo.Fiscalisation.Implementation.Flink
{
    public abstract class TrustedFiscalModuleFlink<TClientConfiguration, TRequiredAttribute, TCountryProperties> : TrustedFiscalModuleImplementationBase
        <TClientConfiguration, TRequiredAttribute, TCountryProperties>
        where TClientConfiguration : ClientConfiguration where TRequiredAttribute : RequiredAttribute
        where TCountryProperties : FlinkFiscalProperties<TRequiredAttribute>, new()
    {
        protected HttpFlinkInterface FlinkInterface;

        protected abstract string SimplifiedInvoiceCaption { get; }
        protected abstract string SimplifiedReturnCaption { get; }
        protected abstract string SimplifiedInvoiceTaxNumberCaption { get; }
        protected abstract string SimplifiedInvoiceOriginalText { get; }
        protected abstract string SimplifiedInvoiceNetAmountCaption { get; }
        protected abstract string SimplifiedInvoiceVatAmountCaption { get; }
        protected abstract string SimplifiedInvoiceReferenceCaption { get; }
        protected abstract string SimplifiedInvoiceTaxSymbol { get; }
        protected abstract string SimplifiedInvoiceBusinessTaxNumberCaption { get; }

        protected abstract List<DocumentValidationError> ValidateDocumentCountry(
            Document document, bool reprintDocument = false);

        protected abstract FiscalResponse GetCountrySpecificEmptyFiscalResponse();


        protected abstract FiscalResponse GetCountrySpecificFiscalResponse(string signature,
            List<DocumentTaxPosition> taxPositions, string userMessage = "");

        protected abstract int GetFlinkPaymentType(PaymentType paymentType);

        protected TrustedFiscalModuleFlink(FiscalClient client, ILogger logger, string logSource,
            Action<IFiscalImplementationConfiguration> storeConfiguration, bool sendDocumentAtOnce,
            FiscalDataStorageProvider storageProvider,
            CloudService cloudService = null, string cloudApiKey = "", string cloudApiSecret = "")
            : base(client, logger, logSource, storeConfiguration, storageProvider, cloudService, cloudApiKey,
                cloudApiSecret)
        {
            var clientConfig = client.FiscalModulImplementationConfiguration as ClientConfiguration;
            FlinkInterface = new HttpFlinkInterface(logger, client.FiscalCountry, GetClientStoragePath(),
                sendDocumentAtOnce,
                clientConfig?.FlinkHttpInterfaceUrl, clientConfig?.Encoding);
        }

        public override FiscalResponse CreateDocument(DocumentType documentType)
        {
            return GetCountrySpecificEmptyFiscalResponse();
        }

        public override FiscalResponse CancelDocument(Document document)
        {
            return GetCountrySpecificEmptyFiscalResponse();
        }

        public override FiscalResponse StoreDocument(Document document)
        {
            if (document == null) throw new ArgumentNullException("document");

            if (document.DocumentType.In(CountryProperties.FiscalDocumentTypes.ToArray()))
            {
                if (document.DocumentType == DocumentType.EndOfDay)
                {
                    FlinkInterface.SynchronizeTime();
                    FlinkInterface.GenerateClosingOrCancelReceipt();
                }
                else
                {
                    if (document.DocumentType == DocumentType.Sale && document.Partner != null &&
                        document.Partner.PartnerType == PartnerType.Customer &&
                        !string.IsNullOrEmpty(ClientConfiguration.SimplifiedInvoiceCaption.IsNullOrEmpty(
                            SimplifiedInvoiceCaption))) // Kassenbon
                    {
                        var simplifiedInvoiceCaption = document.GetTotalGrossAmount() >= 0
                            ? ClientConfiguration.SimplifiedInvoiceCaption.IsNullOrEmpty(SimplifiedInvoiceCaption)
                            : ClientConfiguration.SimplifiedReturnCaption.IsNullOrEmpty(SimplifiedReturnCaption);

                        FlinkInterface.PrintText(
                            ClientConfiguration.SimplifiedInvoiceOriginalText.IsNullOrEmpty(
                                SimplifiedInvoiceOriginalText));
                        FlinkInterface.PrintText(" ");
                        FlinkInterface.PrintText(simplifiedInvoiceCaption + ": " + document.DocumentId);

                        if (!string.IsNullOrEmpty(SimplifiedInvoiceReferenceCaption) &&
                            !string.IsNullOrEmpty(document.DocumentReference?.DocumentNumber) &&
                            document.DocumentReference?.DocumentBookDate != null)
                            FlinkInterface.PrintText(
                                $"{ClientConfiguration.SimplifiedInvoiceReferenceCaption.IsNullOrEmpty(SimplifiedInvoiceReferenceCaption)} {document.DocumentReference.DocumentNumber}/{document.DocumentReference.DocumentBookDate:dd.MM.yyyy}");
                    }

                    if (document.GetItemPositions().Any(a => a.Quantity < 0) ||
                        document.GetBookingPositions().Any(a => a.NetValue < 0))
                    {
                        OpenReturnReceipt(document);
                    }

                    foreach (var position in document.Positions)
                    {
                        if (position.Type == DocumentPositionType.Item)
                        {
                            var item = (DocumentPositionItem)position;

                            var quantityUnitId = Client.FiscalCountry == FiscalCountry.Romania
                                ? item.QuantityUnit?.Id
                                : null;

                            var itemCaption = item.ItemCaption;
                            if (!string.IsNullOrEmpty(ClientConfiguration.ItemCaptionFormat))
                                itemCaption =
                                    ClientConfiguration.ItemCaptionFormat.MapProperties((object)item);
                            if (itemCaption.Contains(@"\n"))
                            {
                                var itemCaptionParts = itemCaption.Split(new string[] { @"\n" },
                                    StringSplitOptions.RemoveEmptyEntries);
                                for (var i = 0; i < itemCaptionParts.Length - 1; i++)
                                    FlinkInterface.PrintText(itemCaptionParts[i]);

                                itemCaption = itemCaptionParts[itemCaptionParts.Length - 1];
                            }

                            FlinkInterface.ItemSale(item.ItemId, itemCaption,
                                item.GrossValue / item.Quantity,
                                Math.Abs(item.Quantity), null, null,
                                CountryProperties.TaxGroupMapping[item.VatIdentification], null, null,
                                null, quantityUnitId);

                            if (Math.Abs(item.GrossValue) < Math.Abs(item.BaseGrossValue))
                            {
                                FlinkInterface.PrintText($"  {item.BaseGrossValue:0.00} -> {item.GrossValue:0.00}");
                            }
                        }

                        if (!document.DocumentType.In(DocumentType.PayIn, DocumentType.PayOut
#if !IGNORE_OPENINGBALANCE
                                , DocumentType.OpeningBalance
#endif
                        ))
                        {
                            if (position.Type == DocumentPositionType.Text)
                            {
                                var text = position as DocumentPositionText;
                                if (text != null)
                                {
                                    FlinkInterface.PrintText(text.Text);
                                    if (text.BarcodeType.HasValue && !string.IsNullOrEmpty(text.Barcode))
                                        FlinkInterface.PrintBarCode(text.BarcodeType.Value, text.Barcode);
                                }
                            }
                        }

                        if (position.Type == DocumentPositionType.Booking)
                        {
                            var booking = (DocumentPositionBooking)position;
                            if (booking.BusinessTransactionType.In(BusinessTransactionType.MultiPurposeVoucher,
                                    BusinessTransactionType.SinglePurposeVoucher))
                            {
                                var quantityUnitId = Client.FiscalCountry == FiscalCountry.Romania ? "PCS" : null;
                                FlinkInterface.ItemSale(string.Empty, "VOUCHER", booking.GrossValue, 1,
                                    null, null, CountryProperties.TaxGroupMapping[booking.VatIdentification], null,
                                    null, null, quantityUnitId);
                            }
                            else
                                FlinkInterface.OfficalCashInCashOut(booking.GrossValue, booking.Caption);
                        }
                    }

                    if (document.DocumentType == DocumentType.Sale && document.Partner != null &&
                        document.Partner.PartnerType == PartnerType.Customer &&
                        !string.IsNullOrEmpty(ClientConfiguration.SimplifiedInvoiceCaption.IsNullOrEmpty(
                            SimplifiedInvoiceCaption)))
                    {
                        FlinkInterface.PrintText("--------------------------------");
                        foreach (var tax in document.GetTaxPositions(true))
                        {
                            FlinkInterface.PrintText(
                                $"{ClientConfiguration.SimplifiedInvoiceTaxSymbol.IsNullOrEmpty(SimplifiedInvoiceTaxSymbol)}={tax.VatPercent1:0.##}%");
                            FlinkInterface.PrintText(
                                new (string, int)[]
                                    {
                                        (tax.NetAmount.ToString("0.00"), 9),
                                        (" + ", 3),
                                        (tax.VatAmount.ToString("0.00"), 7),
                                        (" = ", 3),
                                        (tax.GrossAmount.ToString("0.00"), 8)
                                    }
                                    .GenerateFixLengthString());
                        }

                        FlinkInterface.PrintText(
                            new (string, int)[]
                                {
                                    (
                                        ClientConfiguration.SimplifiedInvoiceNetAmountCaption
                                            .IsNullOrEmpty(SimplifiedInvoiceNetAmountCaption), 11),
                                    (
                                        ClientConfiguration.SimplifiedInvoiceVatAmountCaption.IsNullOrEmpty(
                                            SimplifiedInvoiceVatAmountCaption), 9),
                                }
                                .GenerateFixLengthString());
                        FlinkInterface.PrintText("--------------------------------");

                        FlinkInterface.PrintText(document.Partner.Caption);
                        FlinkInterface.PrintText(document.Partner.FullStreet);
                        FlinkInterface.PrintText(document.Partner.PostalCode + " " + document.Partner.City);
                        if (!string.IsNullOrEmpty(document.Partner.Community))
                            FlinkInterface.PrintText(document.Partner.Community);
                        if (!string.IsNullOrEmpty(document.Partner.TaxNumber) &&
                            !string.IsNullOrEmpty(SimplifiedInvoiceTaxNumberCaption) &&
                            !document.Partner.TaxNumber.StartsWith("BG"))
                            FlinkInterface.PrintText(
                                ClientConfiguration.SimplifiedInvoiceTaxNumberCaption.IsNullOrEmpty(
                                    SimplifiedInvoiceTaxNumberCaption) + " No: " + document.Partner.TaxNumber);
                        if (!string.IsNullOrEmpty(document.Partner.TaxNumber) &&
                            !string.IsNullOrEmpty(SimplifiedInvoiceTaxNumberCaption) &&
                            document.Partner.TaxNumber.StartsWith("BG") && document.Partner.TaxNumber.Length > 2)
                        {
                            FlinkInterface.PrintText(
                                ClientConfiguration.SimplifiedInvoiceTaxNumberCaption.IsNullOrEmpty(
                                    SimplifiedInvoiceTaxNumberCaption) + " No: " +
                                document.Partner.TaxNumber.Substring(2));
                            FlinkInterface.PrintText(
                                ClientConfiguration.SimplifiedInvoiceBusinessTaxNumberCaption.IsNullOrEmpty(
                                    SimplifiedInvoiceBusinessTaxNumberCaption) + " No: " +
                                document.Partner.TaxNumber);
                        }
                    }

                    if (!document.DocumentType.In(DocumentType.PayIn, DocumentType.PayOut
#if !IGNORE_OPENINGBALANCE
                        , DocumentType.OpeningBalance
#endif
                    ))
                    {
                        foreach (var payment in document.Payments)
                        {
                            if (document.CancellationDocument)
                                FlinkInterface.TotalOrPayment(GetFlinkPaymentType(payment.PaymentType.Value),
                                    payment.Amount * -1);
                            else
                                FlinkInterface.TotalOrPayment(GetFlinkPaymentType(payment.PaymentType.Value),
                                    payment.Amount);
                        }
                    }

                    if (document.DocumentType == DocumentType.PrintingReceipt)
                        FlinkInterface.TotalOrPayment(0, 0);
                }
            }
            else
            {
                FlinkInterface.OpenOfficialReceipt();
                foreach (var position in document.Positions)
                {
                    if (position.Type == DocumentPositionType.Item)
                    {
                        var item = (DocumentPositionItem)position;
                        FlinkInterface.PrintText(item.ItemCaption ?? "");
                        FlinkInterface.PrintText(
                            $"  {item.Quantity:0} x {item.GrossValue / item.Quantity:C}        {item.GrossValue:C}");
                    }

                    if (position.Type == DocumentPositionType.Text)
                    {
                        var item = (DocumentPositionText)position;
                        FlinkInterface.PrintText(item.Text);
                    }

                    if (position.Type == DocumentPositionType.Booking)
                    {
                        var item = (DocumentPositionBooking)position;
                        FlinkInterface.PrintText(item.Caption ?? "");
                        FlinkInterface.PrintText($"              {item.GrossValue:C}");
                    }
                }

                FlinkInterface.PrintText($"TOTAL         {document.GetTotalGrossAmount():C}");
                FlinkInterface.TotalOrPayment(0, 0);
            }

            try
            {
                var message = FlinkInterface.SendCommands(document.DocumentGuid);
                return GetCountrySpecificFiscalResponse(message, document.TaxPositions);
            }
            catch (InvalidOperationException ex) // fiscal printer error
            {
                FlinkInterface.ClearCommands();
                _logger.LogWarning(ex, "Error getting fiscal printer response from FLink.");
                return GetCountrySpecificFiscalResponse("", document.TaxPositions, ex.Message);
            }
            catch (Exception ex)
            {
                FlinkInterface.ClearCommands();
                _logger.LogError(ex, "Error getting fiscal printer response from FLink.");
                throw;
            }
        }

        public override void DisplayText(string line1, string line2)
        {
            FlinkInterface.DisplayText(line1, line2);
        }

        public override string GetUniqueCashRegisterId()
        {
            return GetUniqueCashRegisterId(Client.StoreNumber, Client.TerminalNumber);
        }

        public override void OpenDrawer(User user)
        {
            FlinkInterface.OpenDrawer();
        }

        public string SendClosing()
        {
            FlinkInterface.GenerateClosingOrCancelReceipt();
            return FlinkInterface.SendCommands();
        }

        public string SynchronizeTime()
        {
            FlinkInterface.SynchronizeTime();
            return FlinkInterface.SendCommands();
        }

        public string ExportZReportByDate(bool detailed, DateTime fromDate, DateTime tillDate)
        {
            if (tillDate < fromDate)
                throw new ArgumentOutOfRangeException(nameof(tillDate),
                    $"{nameof(tillDate)} must be greater or equal than {nameof(fromDate)}.");
            return FlinkInterface.ExportZReportByDate(detailed, fromDate, tillDate);
        }

        public string ExportZReportByBlock(uint fromBlock, uint toBlock)
        {
            if (toBlock < fromBlock)
                throw new ArgumentOutOfRangeException(nameof(toBlock),
                    $"{nameof(toBlock)} must be greater or equal than {nameof(fromBlock)}.");

            return FlinkInterface.ExportZReportByBlock(fromBlock, toBlock);
        }

        public string ExportKlen(uint zReportNumberFrom, uint zReportNumberTo)
        {
            if (FiscalClient.FiscalCountry == FiscalCountry.Poland)
                throw new NotSupportedException("Not supported in poland.");

            if (zReportNumberTo < zReportNumberFrom)
                throw new ArgumentOutOfRangeException(nameof(zReportNumberTo),
                    $"{nameof(zReportNumberTo)} must be greater or equal than {nameof(zReportNumberFrom)}.");

            if (zReportNumberFrom < 1)
                throw new ArgumentOutOfRangeException(nameof(zReportNumberFrom),
                    $"{nameof(zReportNumberFrom)} must be greater or equal 1.");

            return FlinkInterface.ExportKlen(zReportNumberFrom, zReportNumberTo);
        }

        protected sealed override List<DocumentValidationError> ValidateDocumentImplementation(
            Document document, bool reprintDocument = false)
        {
            var list = new List<DocumentValidationError>();
            _AddErrorsSecured(list, ValidateDocumentCountry(document, reprintDocument));
            _AddErrorsSecured(list, FlinkValidation.ValidateDocument(document));
            return list;
        }

        protected virtual void OpenReturnReceipt(Document document)
        {
        }

        private void _AddErrorsSecured(List<DocumentValidationError> list,
            List<DocumentValidationError> elementsToAdd)
        {
            if (list == null) return;
            if (elementsToAdd == null) return;
            list.AddRange(elementsToAdd);
        }
        protected override bool CloudArchiveEnabled(TClientConfiguration clientConfiguration) => clientConfiguration.CloudArchive;
    }
}
