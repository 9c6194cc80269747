using Microsoft.Azure.Devices.Client;
using Newtonsoft.Json;
using NorleZo.Common;
using NorleZo.Fiscalisation.Configuration;
using NorleZo.Fiscalisation.Implementation.Saft.Models;
using NorleZo.Fiscalisation.Model;
using NorleZo.Fiscalisation.Model.AuditLog;
using NorleZo.Fiscalisation.Model.Document;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

#pragma warning disable CA1822

namespace NorleZo.Fiscalisation.Implementation.Saft.Implementation;
#if NETSTANDARD || NET8_0 || NET9_0
[System.Diagnostics.CodeAnalysis.SuppressMessage("CodeQuality", "IDE0079:Unnecessary suppression", Justification = "Not all code qualities are present in all environments.")]
#endif
public class BaseSaftDataExtractor : ISaftDataExtractor
{
    private readonly string? _userId;
    private readonly bool _isInCloud;
    private readonly bool _exportRawData;
    private readonly string? _certificatePem;
    protected readonly FiscalClient _fiscalClient;

    public BaseSaftDataExtractor(FiscalClient fiscalClient, string? userId, bool isInCloud, bool exportRawData,
        string? certificatePem, DateTime fromDate, DateTime toDate, SaftDataExtractionTypesEnum dataExtractionType)
    {
#pragma warning disable IDE0079
#pragma warning disable S3928
        _ = fiscalClient ?? throw new ArgumentNullException(nameof(fiscalClient));
        if (string.IsNullOrWhiteSpace(userId))
        {
            throw new ArgumentNullException(nameof(userId));
        }
#pragma warning restore S3928
#pragma warning restore IDE0079

        if (fromDate > toDate)
        {
            throw new ArgumentException($"From date {fromDate} should be before to date {toDate}");
        }

        _fiscalClient = fiscalClient;
        _userId = userId;
        _isInCloud = isInCloud;
        _exportRawData = exportRawData;
        _certificatePem = certificatePem;
        FromDate = fromDate;
        ToDate = toDate;
        DataExtractionType = dataExtractionType;

        _saftDocument = new SaftDocument();
        _saftDocument.GeneralInfo.FromDate = FromDate;
        _saftDocument.GeneralInfo.ToDate = ToDate;
    }

    public bool HasPushedDocument { get; private set; }

    public DateTimeOffset? LastDocumentBookDate { get; private set; }

    public AuditLogEntry? LastLogEntry { get; private set; }

    protected DateTime FromDate { get; private set; }

    protected DateTime ToDate { get; private set; }

    protected SaftDataExtractionTypesEnum DataExtractionType { get; private set; }

    public void PushDocument(StoredDocument storedDocument)
    {
        _ = storedDocument ?? throw new ArgumentNullException(nameof(storedDocument));
        _ = storedDocument.Document ?? throw new ArgumentNullException(nameof(Document));

        var document = storedDocument.Document;

        // Don't export documents for wrong UniqueClientId
        if (document.UniqueClientId != _fiscalClient.UniqueClientId)
        {
            return;
        }

        if (_saftDocument.CashTransactions.ContainsKey(document.DocumentGuid))
        {
            return;
        }

        PushDocumentPreProcess(storedDocument);

        // Handle common infos
        HandleBookDate(document);

        if (storedDocument.Document.DocumentType == DocumentType.EndOfDay)
        {
            HandleEndOfDayDocument(storedDocument);

            return;
        }

        HandleGeneralInfo();
        HandleAdditionalFields(document.DocumentGuid, storedDocument.FiscalResponse);

        // Handle fact related info
        HandleArticles(document);
        HandleUsers(document);
        HandlePartner(document);
        HandleItemGroups(storedDocument);
        HandleCashTransactionLines(document);
        HandleCashTransactions(storedDocument);
        HandleCashTransactionsVat(document);
        HandleVatIdentifications(document);
        HandleCashTransactionsPayments(document);
        HandleOpeningBalances(storedDocument);
        HandleDeliveryNote(storedDocument);
        HandleReturns(storedDocument);
        HandleDiscounts(storedDocument);
        HandleProforma(storedDocument);
        HandleCancellations(storedDocument);
        HandleDeposits(storedDocument);
        HandleTips(storedDocument);
        HandleTrainingAmounts(storedDocument);

        HasPushedDocument = true;
        LastDocumentBookDate = document.BookDate;

        PushDocumentPostProcess(storedDocument);
    }

    public void PushAuditLog(AuditLogEntry auditLog)
    {
        _ = auditLog ?? throw new ArgumentNullException(nameof(auditLog));

        PushAuditLogPreProcess(auditLog);

        LastLogEntry = auditLog;

        if (auditLog.User != null)
        {
            _saftDocument.Users.AddOnlyNew(auditLog.User.Id, MapUser(auditLog.User)!);
        }

        _saftDocument.AuditLogEntries.Add(
            new SaftAuditLogEntry
            {
                DocumentGuid = auditLog.DocumentGuid,
                LogEntryType = auditLog.LogEntryType,
                Message = auditLog.Message,
                RecordDateTime = auditLog.RecordDateTime,
                RecordId = auditLog.RecordId,
                UserId = auditLog.User?.Id,
                Identifier = auditLog.Identifier,
                Amount = auditLog.Amount
            });

        PushAuditLogPostProcess(auditLog);
    }

    public SaftDocument GetDocument()
    {
        return _saftDocument;
    }

    public void Reset()
    {
        ResetPreProcess();

        _saftDocument = new SaftDocument();
        _saftDocument.GeneralInfo.FromDate = FromDate;
        _saftDocument.GeneralInfo.ToDate = ToDate;
        HasPushedDocument = false;
        LastDocumentBookDate = null;
        LastLogEntry = null;

        ResetPostProcess();
    }

#pragma warning disable S1066
    protected virtual void HandleEndOfDayDocument(StoredDocument storedDocument)
    {
        var cashReportIdentifier = storedDocument.ClosingIdentifier;

        if (_saftDocument.ClosingsEvents.ContainsKey(cashReportIdentifier))
        {
            return;
        }

        _saftDocument.GrandTotalSales.AddOnlyNew(cashReportIdentifier, new SaftGrandTotal());

        var item = _saftDocument.GrandTotalSales[cashReportIdentifier];
        var grandTotalSales = storedDocument.Document.AdditionalFields?.Where(f => f.Key == "GrandTotalSales").FirstOrDefault().Value;
        var grandTotalSalesNet = storedDocument.Document.AdditionalFields?.Where(f => f.Key == "GrandTotalSalesNet").FirstOrDefault().Value;
        var grandTotalSalesReturn = storedDocument.Document.AdditionalFields?.Where(f => f.Key == "GrandTotalReturn").FirstOrDefault().Value;

        if (!string.IsNullOrWhiteSpace(grandTotalSales))
        {
            item.Sales = (item.Sales ?? 0) + JsonConvert.DeserializeObject<decimal>(grandTotalSales);
        }

        if (!string.IsNullOrWhiteSpace(grandTotalSalesNet))
        {
            item.SalesNet = (item.SalesNet ?? 0) + JsonConvert.DeserializeObject<decimal>(grandTotalSalesNet);
        }

        if (!string.IsNullOrWhiteSpace(grandTotalSalesReturn))
        {
            item.Returns = (item.Returns ?? 0) + JsonConvert.DeserializeObject<decimal>(grandTotalSalesReturn);
        }

        _saftDocument.ClosingsEvents.Add(
            cashReportIdentifier,
            new SaftClosingEvent
            {
                ClosingIdentifier = cashReportIdentifier,
                DocumentGuid = storedDocument.Document.DocumentGuid,
                BookDate = storedDocument.Document.BookDate,
                CompanyIdentification = _fiscalClient.CompanyIdentification.FirstOrDefault(f => f.Type == CompanyIdentification.IdentificationType.FID)?.Identification ?? string.Empty,
                CompanyName = _fiscalClient.CompanyName,
                LogEntryType = LogEntryType.EndOfDay,
                ReportType = SaftReportTypesEnum.ZReport,
                StoreNumber = _fiscalClient.StoreNumber,
                TerminalNumber = _fiscalClient.TerminalNumber,
                UserId = storedDocument.Document.User?.Id
            });
    }
#pragma warning restore S1066

#pragma warning disable CA1822
    protected virtual void HandleGeneralInfo()
    {
        _saftDocument.GeneralInfo.FiscalYearStartMonth = _fiscalClient.FiscalYearStartMonth;
        _saftDocument.GeneralInfo.CashRegisterCurrencyIsoCode = _fiscalClient.CashRegister.CurrencyIsoCode;
        _saftDocument.GeneralInfo.CashRegisterSoftwareBrand = _fiscalClient.CashRegister.Software.Brand;
        _saftDocument.GeneralInfo.CashRegisterSoftwareVersion = _fiscalClient.CashRegister.Software.Version;
        _saftDocument.GeneralInfo.CashRegisterSoftwareSoftwareCompany = _fiscalClient.CashRegister.Software.SoftwareCompany;
        _saftDocument.GeneralInfo.CompanyName = _fiscalClient.CompanyName;
        _saftDocument.GeneralInfo.CompanyBusinessIdenticationNumber = _fiscalClient.CompanyIdentification.FirstOrDefault(f => f.Type == CompanyIdentification.IdentificationType.FID)?.Identification ?? string.Empty;
        _saftDocument.GeneralInfo.CompanyTaxNumber = _fiscalClient.CompanyTaxNumber;
        _saftDocument.GeneralInfo.FiscalCountry = _fiscalClient.FiscalCountry;
        _saftDocument.GeneralInfo.AssemblyVersion = Assembly.GetExecutingAssembly().GetName().Version;
        _saftDocument.GeneralInfo.CompanyAddress = MapAddress(_fiscalClient.CompanyAddress);
        _saftDocument.GeneralInfo.StoreAddress = MapAddress(_fiscalClient.StoreAddress);
        _saftDocument.GeneralInfo.UniqueClientId = _fiscalClient.UniqueClientId;
        _saftDocument.GeneralInfo.StoreNumber = _fiscalClient.StoreNumber;
        _saftDocument.GeneralInfo.TerminalNumber = _fiscalClient.TerminalNumber;
        _saftDocument.GeneralInfo.CurrentUserId = _userId;
        _saftDocument.GeneralInfo.PlatformType = _fiscalClient.PlatformType;
        _saftDocument.GeneralInfo.IsInCloud = _isInCloud;
        _saftDocument.GeneralInfo.FiscalRegion = _fiscalClient.FiscalRegion;
        _saftDocument.GeneralInfo.ExportRawData = _exportRawData;
    }
#pragma warning restore CA1822

    protected virtual void HandleAdditionalFields(Guid documentGuid, FiscalResponse fiscalResponse)
    {
        if (!_saftDocument.ResponseAdditionalFields.ContainsKey(documentGuid))
        {
            _saftDocument.ResponseAdditionalFields.Add(documentGuid, new Dictionary<string, object>());
        }

        if (fiscalResponse == null)
        {
            return;
        }

        foreach (var additionalField in fiscalResponse.AdditionalFields)
        {
            _saftDocument.ResponseAdditionalFields[documentGuid][additionalField.Key] = additionalField.Value;
        }
    }

    protected virtual void HandleArticles(Model.Document.Document document)
    {
        foreach (DocumentPositionItem? item in document.GetItemPositions())
        {
            _saftDocument.Articles.AddOnlyNew(
                item.ItemId,
                new SaftArticle
                {
                    ItemCaption = item.ItemCaption,
                    ItemGroupId = item.ItemGroupId,
                    ItemId = item.ItemId
                });
        }
    }

    protected virtual void HandleVatIdentifications(Model.Document.Document document)
    {
        if (document.Positions == null || document.Positions.Count == 0)
        {
            return;
        }

        foreach (DocumentPositionVatPosition item in document.Positions.Where(w => w is DocumentPositionVatPosition).Cast<DocumentPositionVatPosition>())
        {
            _saftDocument.VatIdentifications.Add(item.VatIdentification);
        }
    }

#pragma warning disable CA1822
    protected virtual void HandleUsers(Model.Document.Document document)
#pragma warning restore CA1822
    {
        if (document.User != null && !string.IsNullOrEmpty(document.User.Id))
        {
            _saftDocument.Users.AddOnlyNew(document.User.Id, MapUser(document.User)!);
        }

        foreach (var user in document.Positions.Where(w => w.User != null).Select(s => s.User!))
        {
            _saftDocument.Users.AddOnlyNew(user.Id, MapUser(user)!);
        }
    }

#pragma warning disable CA1822
    protected virtual void HandlePartner(Model.Document.Document document)
#pragma warning restore CA1822
    {
        var partner = document.Partner;

        if (partner == null)
        {
            return;
        }

        _saftDocument.Partners.AddOrUpdate(
            partner.Id,
            new SaftPartner
            {
                Id = partner.Id,
                Caption = partner.Caption,
                CustomerType = SaftCustomerTypesEnum.Customer,
                Addresses = MapAddresses(partner.Addresses),
                VatNumber = partner.VatNumber,
                TaxNumber = partner.TaxNumber,
                IsBusiness = partner.IsBusiness
            },
            true);
    }

    protected virtual void HandleBookDate(Model.Document.Document document)
    {
        _saftDocument.BookDates.Add(document.BookDate);
    }

    protected virtual void HandleItemGroups(StoredDocument storedDocument)
    {
        var document = storedDocument.Document;
        var documentType = document.DocumentType;
        var cashReportIdentifier = storedDocument.ClosingIdentifier;

        if (document.Positions == null || document.Positions.Count == 0)
        {
            return;
        }

        var items = document.GetItemPositions().Where(w => !string.IsNullOrEmpty(w.ItemGroupId));

        foreach (var item in items)
        {
            _saftDocument.ItemGroups.AddOnlyNew(cashReportIdentifier, []);

            _saftDocument.ItemGroups[cashReportIdentifier].Add(
                new SaftItemGroup
                {
                    ClosingIndentifier = cashReportIdentifier,
                    DocumentUserId = document.User?.Id,
                    GrossAmount = item.GrossValue,
                    ItemCaption = StringExtensions.IsNullOrEmpty(item.ItemCaption, item.ItemGroupId),
                    ItemGroupId = item.ItemGroupId,
                    DocumentType = documentType,
                    BookDate = document.BookDate
                });
        }
    }

    protected virtual void HandleCashTransactions(StoredDocument storedDocument)
    {
        var document = storedDocument.Document;
        var fiscalResponse = storedDocument.FiscalResponse;

        if (document.Positions == null || document.Positions.Count == 0)
        {
            return;
        }
        Dictionary<string, object> additionalFieldsDict;

        if (fiscalResponse != null && fiscalResponse.AdditionalFields.Count > 0)
        {
            additionalFieldsDict = new(fiscalResponse.AdditionalFields);
        }
        else
        {
            additionalFieldsDict = new Dictionary<string, object>();
        }
        var cashTransaction = new SaftCashTransaction()
        {
            ClosingIdentifier = storedDocument.ClosingIdentifier,
            DocumentGuid = document.DocumentGuid,
            DocumentId = document.DocumentId,
            FiscalDocumentNumber = fiscalResponse?.FiscalDocumentNumber ?? document.FiscalDocumentNumber.ToString(),
            TotalGrossAmount = document.GetTotalGrossAmount(),
            TotalNetAmount = document.GetTotalNetAmount(),
            DocumentType = document.DocumentType,
            DocumentUserId = document.User?.Id,
            DocumentPartnerId = document.Partner?.Id,
            IsTraining = document.IsTraining,
            BookDate = document.BookDate,
            ServicePeriodEnd = document.ServicePeriodEnd,
            SystemEntryDate = document.SystemEntryDate,
            AccountingDate = document.AccountingDate,
            DocumentNumber = document.DocumentNumber,
            AllocationGroup = document.AllocationGroups?.FirstOrDefault(),
            SignedData = GetSignedData(fiscalResponse),
            ApplicationVersion = document.ApplicationVersion,
            FiscalModuleVersion = document.FiscalModuleVersion,
            FiscalCountryModuleVersion = document.FiscalCountryModuleVersion,
            Rounding = GetRounding(document),
            Signature = fiscalResponse?.Signature,
            HasResponse = fiscalResponse is not null,
            CertificatePem = _certificatePem,
            HasDepositOnEmpties = document.GetBusinessTransactionTypePositions(BusinessTransactionType.DepositOnEmpties).Any(),
            DepositOnEmptiesSum = document.GetBusinessTransactionTypePositions(BusinessTransactionType.DepositOnEmpties).Sum(s => s.GrossValue),
            MoneyTransferSum = document.GetBusinessTransactionTypePositions(BusinessTransactionType.MoneyTransfer).Sum(s => s.GrossValue),
            RevenueSum = document.GetBusinessTransactionTypePositions(BusinessTransactionType.Revenue).Sum(s => s.GrossValue),
            ReturnsSum = document.GetItemPositions().Where(w => w.Quantity < 0).Sum(s => s.GrossValue),
            DiscountsSum = document.GetItemPositions().Where(a => Math.Abs(a.GrossValue) < Math.Abs(a.BaseGrossValue)).Sum(s => s.BaseGrossValue - s.GrossValue),
            ItemPositionsCount = document.GetItemPositions().Count,
            ReturnPositionsCount = document.GetItemPositions().Where(c => c.GrossValue < 0).Count(),
            HasCreditSale = GetHasCreditSales(document),
            DocumentReferenceReturnReasonType = document.DocumentReference?.ReturnReasonType,
            AdditionalFields = additionalFieldsDict,
            ServiceType = document.ServiceType
        };
        _saftDocument.CashTransactions.AddOnlyNew(document.DocumentGuid, cashTransaction);
    }

    protected virtual void HandleCashTransactionsVat(Model.Document.Document document)
    {
        if (document.Positions == null || document.Positions.Count == 0)
        {
            return;
        }

        var netValuePositions = document.GetBusinessTransactionTypePositions()
            ?.Where(w => w.BusinessTransactionType != BusinessTransactionType.DepositOnEmpties)
            .GetTaxPositions(
                true,
                document.AutomaticVatCalculation,
                true)
            ?.Select(taxPosition => new SaftCashTransactionLineVat
            {
                VatIdentification = taxPosition.VatIdentification,
                VatPercent = taxPosition.VatPercent1,
                TaxValue = taxPosition.VatAmount,
                NetValue = taxPosition.NetAmount
            })
            .ToList();

        _saftDocument.NetValuePossitionsCashTransactionsVat.AddOnlyNew(document.DocumentGuid, netValuePositions);

        var noNetValuePositions = document.GetBusinessTransactionTypePositions()
            ?.Where(w => w.BusinessTransactionType != BusinessTransactionType.DepositOnEmpties)
            .GetTaxPositions(
                false,
                document.AutomaticVatCalculation,
                true)
            ?.Select(taxPosition => new SaftCashTransactionLineVat
            {
                VatIdentification = taxPosition.VatIdentification,
                VatPercent = taxPosition.VatPercent1,
                TaxValue = taxPosition.VatAmount,
                NetValue = taxPosition.NetAmount
            })
            .ToList();

        _saftDocument.NoNetValuePositionsCashTransactionsVat.AddOnlyNew(document.DocumentGuid, noNetValuePositions);
    }

    protected virtual void HandleCashTransactionsPayments(Model.Document.Document document)
    {
        var payments = document.Payments?.Select(payment => new SaftPayment
        {
            PaymentType = payment.PaymentType,
            Amount = payment.Amount,
            CurrencyIsoCode = payment.CurrencyIsoCode,
            ForeignAmountExchangeRate = payment.ForeignAmountExchangeRate,
            PaymentTerminalReferenceId = payment.PaymentTerminalReferenceId,
            DocumentUserId = document.User?.Id,
            CreateDate = payment.CreateDate
        }).ToList();

        _saftDocument.CashTransactionsPayments.AddOnlyNew(document.DocumentGuid, payments);
    }

    protected virtual void HandleCashTransactionLines(Model.Document.Document document)
    {
        List<SaftCashTransactionLine> transactionLines = [];

        if (document.Positions != null)
        {
            foreach (var position in document.Positions.Where(w => !w.Type.In(DocumentPositionType.ReversedTotal, DocumentPositionType.Total)))
            {
                SaftCashTransactionLine transactionLine = new()
                {
                    DocumentNumber = document.DocumentNumber,
                    PositionNumber = position.PositionNumber,
                    CreateDate = position.CreateDate,
                    AccountingDate = position.AccountingDate,
                    Type = position.Type,
                    DocumentReference = MapDocumentReference<SaftDocumentReference, DocumentReference>(document.DocumentReference),
                    CancellationDocument = document.CancellationDocument,
                    PositionReference = MapDocumentPositionReference(position.PositionReference),
                    CancellationPosition = position.CancellationPosition
                };

                if (position.Type.In(DocumentPositionType.Item, DocumentPositionType.Booking))
                {
                    transactionLine.Vat = MapVatPosition((DocumentPositionVatPosition)position);
                    transactionLine.AdditionalTax = MapAdditionalTaxPosition((DocumentPositionVatPosition)position);
                }

                switch (position.Type)
                {
                    case DocumentPositionType.Item:
                    case DocumentPositionType.ItemCatalog:
                        HandleItemCashTransactionLines(document, position, transactionLine);
                        break;
                    case DocumentPositionType.Booking:
                        HandleBookingCashTransactionLines(document, position, transactionLine);
                        break;
                    case DocumentPositionType.Text:
                        HandleTextCashTransactionLines(document, position, transactionLine);
                        break;
                    case DocumentPositionType.Total:
                        HandleTotalCashTransactionLines(document, position, transactionLine);
                        break;
                    case DocumentPositionType.ReversedTotal:
                        break;
                    case DocumentPositionType.EndOfDay:
                    case DocumentPositionType.CompensationItem:
                    default:
                        throw new NotImplementedException("Position type not implemented.");
                }

                transactionLines.Add(transactionLine);
            }
        }

        if (transactionLines.Count > 0)
        {
            _saftDocument.CashTransactionLines.Add(document.DocumentGuid, transactionLines);
        }
    }

    protected virtual void HandleOpeningBalances(StoredDocument storedDocument)
    {
        var document = storedDocument.Document;

        if (document.DocumentType != DocumentType.CashAmount)
        {
            return;
        }

        var amount = document.GetBusinessTransactionTypePositions(BusinessTransactionType.MoneyTransfer).Sum(s => s.GrossValue);
        var cashReportIdentifier = storedDocument.ClosingIdentifier;

        _saftDocument.ReportElements.AddOnlyNew(cashReportIdentifier, []);

        _saftDocument.ReportElements[cashReportIdentifier].Add(_CreateSaftReportElement(cashReportIdentifier, document, SaftReportElementTypesEnum.OpeningBalance, amount));
    }

    private SaftReportElement _CreateSaftReportElement(string closingIdentifier, Model.Document.Document document, SaftReportElementTypesEnum elementType, decimal value)
    {
        return new SaftReportElement
        {
            ClosingIdentifier = closingIdentifier,
            DocumentGuid = document.DocumentGuid,
            ElementType = elementType,
            Value = value,
            UserId = document.User?.Id,
            DocumentType = document.DocumentType,
            SystemEntryDate = document.SystemEntryDate
        };
    }

    protected virtual void HandleDeliveryNote(StoredDocument storedDocument)
    {
        var document = storedDocument.Document;

        if (document.DocumentType != DocumentType.DeliveryNote)
        {
            return;
        }

        var value = document.GetBusinessTransactionTypePositions(BusinessTransactionType.Revenue).Sum(s => s.GrossValue);
        var cashReportIdentifier = storedDocument.ClosingIdentifier;

        _saftDocument.ReportElements.AddOnlyNew(cashReportIdentifier, []);

        _saftDocument.ReportElements[cashReportIdentifier].Add(_CreateSaftReportElement(cashReportIdentifier, document, SaftReportElementTypesEnum.DeliveryNote, value));
    }

    protected virtual void HandleReturns(StoredDocument storedDocument)
    {
        var document = storedDocument.Document;

        if (!document.DocumentType.In(DocumentType.Revenue, DocumentType.Invoice))
        {
            return;
        }

        var amount = document.GetItemPositions().Where(w => w.GrossValue < 0).Sum(s => s.GrossValue);

        if (amount >= 0)
        {
            return;
        }

        var cashReportIdentifier = storedDocument.ClosingIdentifier;

        _saftDocument.ReportElements.AddOnlyNew(cashReportIdentifier, []);

        _saftDocument.ReportElements[cashReportIdentifier].Add(_CreateSaftReportElement(cashReportIdentifier, document, SaftReportElementTypesEnum.Return, amount));
    }

    protected virtual void HandleDiscounts(StoredDocument storedDocument)
    {
        var document = storedDocument.Document;

        if (!document.DocumentType.In(DocumentType.Revenue, DocumentType.Invoice))
        {
            return;
        }

        var discountedAmount = document.GetItemPositions()
                                       .Where(a => Math.Abs(a.GrossValue) < Math.Abs(a.BaseGrossValue))
                                       .Sum(s => s.BaseGrossValue - s.GrossValue);

        if (discountedAmount <= 0)
        {
            return;
        }

        var cashReportIdentifier = storedDocument.ClosingIdentifier;

        _saftDocument.ReportElements.AddOnlyNew(cashReportIdentifier, []);

        _saftDocument.ReportElements[cashReportIdentifier].Add(_CreateSaftReportElement(cashReportIdentifier, document, SaftReportElementTypesEnum.Discount, discountedAmount));
    }

    protected virtual void HandleProforma(StoredDocument storedDocument)
    {
        var document = storedDocument.Document;

        if (!document.DocumentType.In(DocumentType.ProformaInvoice))
        {
            return;
        }

        var amount = document.GetTotalGrossAmount();
        var cashReportIdentifier = storedDocument.ClosingIdentifier;

        _saftDocument.ReportElements.AddOnlyNew(cashReportIdentifier, []);
        _saftDocument.ReportElements[cashReportIdentifier].Add(_CreateSaftReportElement(cashReportIdentifier, document, SaftReportElementTypesEnum.Proforma, amount));
    }

    protected virtual void HandleCancellations(StoredDocument storedDocument)
    {
        var document = storedDocument.Document;

        if (!document.CancellationDocument)
        {
            return;
        }

        var amount = document.GetTotalGrossAmount();
        var cashReportIdentifier = storedDocument.ClosingIdentifier;

        _saftDocument.ReportElements.AddOnlyNew(cashReportIdentifier, []);
        _saftDocument.ReportElements[cashReportIdentifier].Add(_CreateSaftReportElement(cashReportIdentifier, document, SaftReportElementTypesEnum.Cancellation, amount));
    }

    protected virtual void HandleDeposits(StoredDocument storedDocument)
    {
        var document = storedDocument.Document;
        var cashReportIdentifier = storedDocument.ClosingIdentifier;

        if (document.Positions == null || document.Positions.Count == 0)
        {
            return;
        }

        _saftDocument.ReportElements.AddOnlyNew(cashReportIdentifier, []);

        // Iterate 
        foreach (var item in document.GetBusinessTransactionTypePositions().Where(w => w.BusinessTransactionType == BusinessTransactionType.DepositOnEmpties))
        {
            _saftDocument.ReportElements[cashReportIdentifier].Add(_CreateSaftReportElement(cashReportIdentifier, document, SaftReportElementTypesEnum.DepositOnEmpties, item.GrossValue));
        }
    }

    protected virtual void HandleTips(StoredDocument storedDocument)
    {
        var document = storedDocument.Document;
        var cashReportIdentifier = storedDocument.ClosingIdentifier;

        if (document.Positions == null || document.Positions.Count == 0)
        {
            return;
        }

        _saftDocument.ReportElements.AddOnlyNew(cashReportIdentifier, []);

        // Iterate 
        foreach (var item in document.GetBusinessTransactionTypePositions().Where(w => w.BusinessTransactionType.In(BusinessTransactionType.Tip, BusinessTransactionType.TipToWaiter)))
        {
            _saftDocument.ReportElements[cashReportIdentifier].Add(_CreateSaftReportElement(
                cashReportIdentifier,
                document,
                item.BusinessTransactionType == BusinessTransactionType.Tip ? SaftReportElementTypesEnum.Tips : SaftReportElementTypesEnum.TipsWaiter,
                item.GrossValue));
        }
    }

    protected virtual void HandleTrainingAmounts(StoredDocument storedDocument)
    {
        var document = storedDocument.Document;
        var cashReportIdentifier = storedDocument.ClosingIdentifier;

        if (!document.IsTraining)
        {
            return;
        }

        _saftDocument.ReportElements.AddOnlyNew(cashReportIdentifier, []);
        _saftDocument.ReportElements[cashReportIdentifier].Add(_CreateSaftReportElement(cashReportIdentifier, document, SaftReportElementTypesEnum.Training, document.GetTotalGrossAmount()));
    }

    protected virtual void HandleItemCashTransactionLines(Model.Document.Document document, DocumentPositionBase position, SaftCashTransactionLine transactionLine)
    {
        if (position is not DocumentPositionItemBase documentPositionItemBase)
        {
            throw new InvalidOperationException();
        }

        transactionLine.BusinessTransactionType = documentPositionItemBase.BusinessTransactionType;
        transactionLine.ItemId = documentPositionItemBase.ItemId;
        transactionLine.Quantity = documentPositionItemBase.Quantity;
        transactionLine.GrossValue = documentPositionItemBase.GrossValue;
        transactionLine.NetValue = documentPositionItemBase.NetValue;
        transactionLine.BaseGrossValue = documentPositionItemBase.BaseGrossValue;
        transactionLine.BaseNetValue = documentPositionItemBase.BaseNetValue;
        transactionLine.ItemCaption = documentPositionItemBase.ItemCaption;
        transactionLine.GTIN = documentPositionItemBase.GTIN;
        transactionLine.ItemType = documentPositionItemBase.ItemType;
        transactionLine.ItemTypeClassification = documentPositionItemBase.ItemTypeClassification;

        if (documentPositionItemBase.User != null)
        {
            transactionLine.UserId = documentPositionItemBase.User?.Id;
        }
        else if (document.User != null)
        {
            transactionLine.UserId = document.User?.Id;
        }

        if (position.Type == DocumentPositionType.Item)
        {
            var documentPositionItem = (DocumentPositionItem)documentPositionItemBase;
            transactionLine.ItemGroupId = documentPositionItem.ItemGroupId;
            transactionLine.CostPrice = documentPositionItem.CostPrice;
            transactionLine.QuantityUnitIsoCode = documentPositionItem.QuantityUnit?.IsoCode;
            transactionLine.ItemSerialNumber = documentPositionItem.ItemSerialNumber;
            transactionLine.HasDiscount = documentPositionItem?.Discounts?.Count > 0;
        }
    }

    protected virtual void HandleBookingCashTransactionLines(Model.Document.Document document, DocumentPositionBase position, SaftCashTransactionLine transactionLine)
    {
        if (position is not DocumentPositionBooking documentPositionBooking)
        {
            throw new InvalidOperationException();
        }

        transactionLine.BusinessTransactionType = documentPositionBooking.BusinessTransactionType;
        transactionLine.GrossValue = documentPositionBooking.GrossValue;
        transactionLine.NetValue = documentPositionBooking.NetValue;
        transactionLine.BaseGrossValue = 0;
        transactionLine.BaseNetValue = 0;
        transactionLine.Identifier = documentPositionBooking.Identifier;
        transactionLine.ItemCaption = documentPositionBooking.Caption;
        transactionLine.HasDiscount = false;
    }

    protected virtual void HandleTextCashTransactionLines(Model.Document.Document document, DocumentPositionBase position, SaftCashTransactionLine transactionLine)
    {
        if (position is not DocumentPositionText documentPositionText)
        {
            throw new InvalidOperationException();
        }

        transactionLine.Text = documentPositionText.Text;
        transactionLine.GrossValue = 0;
        transactionLine.NetValue = 0;
        transactionLine.BaseGrossValue = 0;
        transactionLine.BaseNetValue = 0;
        transactionLine.HasDiscount = false;
    }

    protected virtual void HandleTotalCashTransactionLines(Model.Document.Document document, DocumentPositionBase position, SaftCashTransactionLine transactionLine)
    {
        transactionLine.GrossValue = document.GetTotalGrossAmount();
        transactionLine.NetValue = document.GetTotalNetAmount();
        transactionLine.BaseGrossValue = 0;
        transactionLine.BaseNetValue = 0;
        transactionLine.HasDiscount = false;
    }

    protected virtual SaftCashTransactionLineVat MapVatPosition(DocumentPositionVatPosition position)
    {
        var result =
            new SaftCashTransactionLineVat
            {
                NetValue = position.NetValue,
                TaxValue = position.TaxValue,
                VatIdentification = position.VatIdentification,
                VatPercent = position.VatPercent
            };

        return result;
    }

    protected virtual T? MapDocumentReference<T, RT>(RT? reference) where T : SaftDocumentReference, new()
                                                                    where RT : DocumentReference
    {
        if (reference is null)
        {
            return null;
        }

        T result = new T();
        result.DocumentId = reference.DocumentId?.Replace("_", "/");
        result.ReturnReasonText = reference.ReturnReasonText;
        result.ReferenceType = MapReferenceType(reference.ReferenceType);

        return result;
    }

    private static SaftReferenceType MapReferenceType(ReferenceType referenceType)
    {
        switch (referenceType)
        {
            case ReferenceType.Cancellation:
                return SaftReferenceType.Cancellation;
            case ReferenceType.Predecessor:
                return SaftReferenceType.Predecessor;
            case ReferenceType.Reprint:
                return SaftReferenceType.Reprint;
            default:
                throw new NotImplementedException($"Reference Type {referenceType} is not supported");
        }
    }

#pragma warning disable IDE0060
    protected virtual SaftDocumentPositionReference? MapDocumentPositionReference(DocumentPositionReference? reference)
    {
        if (reference is null)
        {
            return null;
        }

        return MapDocumentReference<SaftDocumentPositionReference, DocumentPositionReference>(reference);
    }
#pragma warning restore IDE0060

    protected virtual SaftCashTransactionLineAdditionalTax? MapAdditionalTaxPosition(DocumentPositionVatPosition position)
    {
        if (position.AdditionalTax is null || !position.AdditionalTax.AdditionalTaxType.HasValue)
        {
            return null;
        }

        SaftCashTransactionLineAdditionalTax result =
            new SaftCashTransactionLineAdditionalTax
            {
                AdditionalTaxType = position.AdditionalTax.AdditionalTaxType.Value,
                AdditionalTaxTypeIdentification = position.AdditionalTax.AdditionalTaxTypeIdentification,
            };

        return result;
    }

#pragma warning disable CA1822
    protected virtual SaftUser? MapUser(User? user)
#pragma warning restore CA1822
    {
        return user == null
            ? null
            : new()
            {
                DateOfEntry = user.DateOfEntry?.DateTime ?? DateTime.MinValue,
                FirstName = string.IsNullOrWhiteSpace(user.FirstName) ? user.Caption : user.FirstName,
                Id = user.Id,
                LastName = string.IsNullOrEmpty(user.LastName) ? user.Caption : user.LastName,
            };
    }

    protected virtual List<SaftAddress> MapAddresses(List<DocumentAddress>? addresses)
    {
        List<SaftAddress> result =
        [

        ];

        if (addresses is null)
        {
            return result;
        }

        foreach (var address in addresses)
        {
            result.Add(MapDocumentAddress(address)!);
        }

        return result;
    }

    protected virtual SaftAddress? MapDocumentAddress(DocumentAddress? address)
    {
        if (address == null)
        {
            return null;
        }

        var value = MapAddress(address);
        if (value != null)
        {
            value.AddressType = address.AddressType;
        }

        return value;
    }

#pragma warning disable CA1822
    protected virtual SaftAddress? MapAddress(Address? address)
#pragma warning restore CA1822
    {
        return address == null
            ? null
            : new()
            {
                City = address.City,
                Community = address.Community,
                CountryCode = address.CountryCode,
                PostalCode = address.PostalCode,
                Street = address.Street,
                StreetNumber = address.StreetNumber
            };
    }

#pragma warning disable CA1822
    protected virtual decimal? GetRounding(Model.Document.Document? document)
#pragma warning restore CA1822
    {
        if (document == null)
        {
            return null;
        }

        return (document.Positions.Where(f => f.Type == DocumentPositionType.Total).FirstOrDefault() as DocumentPositionTotal)?.Rounding;
    }

    protected virtual string GetSignedData(FiscalResponse? response)
    {
        if (!_exportRawData || response == null)
        {
            return string.Empty;
        }

        if (!response.AdditionalFields.ContainsKey("SignedData"))
        {
            return string.Empty;
        }

        return (string)response.AdditionalFields["SignedData"];
    }
    protected virtual void PushDocumentPreProcess(StoredDocument storedDocument)
    {
    }


    protected virtual void PushDocumentPostProcess(StoredDocument storedDocument)
    {
    }

    protected virtual void ResetPreProcess()
    {
    }

    protected virtual void ResetPostProcess()
    {
    }
    protected virtual void PushAuditLogPreProcess(AuditLogEntry auditLog)
    {
    }


    protected virtual void PushAuditLogPostProcess(AuditLogEntry auditLog)
    {
    }

    public static bool GetHasCreditSales(Model.Document.Document document)
    {
        var result = document.DocumentType == DocumentType.Invoice
                  || document.Payments?.Any(a => a.PaymentType.GetValueOrDefault() == PaymentType.CreditSale) == true;

        return result;
    }

    protected SaftDocument _saftDocument;
}
