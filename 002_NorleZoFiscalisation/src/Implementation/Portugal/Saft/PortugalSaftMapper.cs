/*
 * Converts a SaftDocument, which holds cash transactions with their lines, payments, partners and
 * per-document additional fields, into a Portuguese SAF-T AuditFile object tree. Map first builds
 * the header and the customer, supplier and product master files. It then sorts documents into
 * sales invoices, movements of goods, working documents and payments by the FiscalDocumentType
 * additional field of each document. While the source-document mappers run, they add every VAT
 * identification they meet to one shared set, and the tax table is built from that set only
 * afterwards, so source documents must be mapped first. Most amounts go through
 * GetPositiveRoundedNumber and end up absolute and rounded, so direction is carried by the debit
 * or credit element choice. Protected virtual hooks fill document numbers, ATCUD and hash values.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using NorleZo.Common;
using NorleZo.Common.Globalization;
using NorleZo.Fiscalisation.Configuration;
using NorleZo.Fiscalisation.Constants;
using NorleZo.Fiscalisation.Implementation.Saft;
using NorleZo.Fiscalisation.Implementation.Saft.Implementation;
using NorleZo.Fiscalisation.Implementation.Saft.Models;
using NorleZo.Fiscalisation.Model;
using NorleZo.Fiscalisation.Model.Document;
using NorleZo.Fiscalisation.Model.Helper;

namespace NorleZo.Fiscalisation.Implementation.Portugal.Saft
{
/// <summary>
/// Implements ISaftMapper&lt;AuditFile&gt;; the four protected virtual MapAdditional... hooks are
/// the points a subclass can override to change how numbering, ATCUD and hash fields are taken from
/// a document.
/// </summary>
public class PortugalSaftMapper : ISaftMapper<AuditFile>
{
    /// <summary>
    /// Used as the CustomerID of every document without a partner (through GetPartnerData) and as
    /// the ID of the synthesized customer from CreateUnknownCustomer, so those documents resolve to
    /// that master-file customer.
    /// </summary>
    private const string EndUser = "Consumidor final";
    /// <summary>
    /// Placeholder for AccountID, blank company names and any missing customer address part filled
    /// by MapCustomerAddress.
    /// </summary>
    private const string Unknown = "Desconhecido";
    /// <summary>
    /// Default customer tax ID when a partner has no usable VAT or tax number; MapCustomers also
    /// compares against it to decide whether the TaxNumber fallback still applies.
    /// </summary>
    private const string EndUserTaxId = "999999990";
    private readonly TimeZoneInfo _timeZoneInfo;
    /// <summary>
    /// Decimal places passed to Math.Round in GetPositiveRoundedNumber; values outside 0 to 28 make
    /// Math.Round throw ArgumentOutOfRangeException on the first amount.
    /// </summary>
    private readonly int _amountDecimalPlaces;

    /// <summary>
    /// Map resolves the fiscal region name and looks it up here; a region without an entry makes
    /// the dictionary indexer throw KeyNotFoundException before any source document is mapped.
    /// </summary>
    private static readonly Dictionary<Region, string> _regionMapper = new Dictionary<Region, string>
    {
        { Region.Madeira, "PT-MA" }, { Region.Portugal, "PT" }, { Region.Acores, "PT-AC" }
    };

    /// <summary>
    /// Keys are upper case because GetDocumentForSaftTypes upper-cases the field value before
    /// lookup. A document whose type code is in none of the four maps is left out of every
    /// source-document section.
    /// </summary>
    private static readonly Dictionary<string, MovementType> _movementOfGoodsTypeMap =
        new Dictionary<string, MovementType> { { "GT", MovementType.GT } };

    /// <summary>
    /// Type codes that route a document into WorkingDocuments.
    /// </summary>
    private static readonly Dictionary<string, WorkType> _workingDocumentsTypeMap =
        new Dictionary<string, WorkType>
        {
            { "CM", WorkType.CM }, { "NE", WorkType.NE }, { "OU", WorkType.OU }, { "PF", WorkType.PF }
        };

    /// <summary>
    /// Type codes that route a document into Payments.
    /// </summary>
    private static readonly Dictionary<string, SAFTPTPaymentType> _paymentDocumentsTypeMap =
        new Dictionary<string, SAFTPTPaymentType>
        {
            { "RC", SAFTPTPaymentType.RC }, { "RG", SAFTPTPaymentType.RG }
        };

    /// <summary>
    /// Type codes that route a document into SalesInvoices.
    /// </summary>
    private static readonly Dictionary<string, InvoiceType> _invoiceDocumentsTypeMap =
        new Dictionary<string, InvoiceType>
        {
            {"NC", InvoiceType.NC}, {"FT", InvoiceType.FT}, {"FS", InvoiceType.FS}, {"FR", InvoiceType.FR}
        };

    /// <summary>
    /// Stores the settings without validation; the decimal places are only checked when Math.Round
    /// first runs.
    /// </summary>
    public PortugalSaftMapper(TimeZoneInfo timeZoneInfo, int amountDecimalPlaces)
    {
        _timeZoneInfo = timeZoneInfo;
        _amountDecimalPlaces = amountDecimalPlaces;
    }

    /// <summary>
    /// Builds the audit file in a fixed order: header, master files, source documents, then the tax
    /// table, which depends on the VAT identifications collected during source mapping.
    /// </summary>
    public AuditFile Map(SaftDocument saftDocument)
    {
        // A null document is rejected up front rather than failing on the first property access
        // inside the helpers.
        if (saftDocument == null)
        {
            throw new ArgumentNullException(nameof(saftDocument));
        }

        var auditFile = new AuditFile();
        auditFile.Header = MapHeader(saftDocument);
        auditFile.MasterFiles = new AuditFileMasterFiles();
        auditFile.MasterFiles.GeneralLedgerAccounts = null; // Node is optional according to SAF specification.
        auditFile.MasterFiles.Customer = MapCustomers(saftDocument);
        auditFile.MasterFiles.Supplier = MapSuppliers(saftDocument);
        auditFile.MasterFiles.Product = MapProducts(saftDocument);

        auditFile.GeneralLedgerEntries = null; // Node is optional according to SAF specification.

        // Shared accumulator; every line mapper adds the VAT identification of each line it emits,
        // and a duplicate add is ignored by the set, so each rate appears once in the tax table.
        var vatIdentifiers = new HashSet<int>();
        // The same region code is stamped on every line tax element and on each tax table entry.
        var regionCode = _regionMapper[Regions.GetRegionFromName(saftDocument.GeneralInfo.FiscalRegion).Value];

        // Must run before MapTaxes: it is what fills vatIdentifiers, and an empty set would
        // produce an empty tax table.
        auditFile.SourceDocuments = MapSourceDocuments(saftDocument, vatIdentifiers, regionCode);
        auditFile.MasterFiles.TaxTable = MapTaxes(vatIdentifiers, regionCode, _amountDecimalPlaces);

        return auditFile;
    }

    /// <summary>
    /// Static because it only reads the document; all values come from GeneralInfo apart from the
    /// creation date.
    /// </summary>
    private static Header MapHeader(SaftDocument saftDocument)
    {
        // The fiscal year reported in the header comes from the helper, not from FromDate or
        // ToDate.
        var fiscalYearDate = SaftDocumentHelper.GetFiscalYearDate(saftDocument);

        // TaxAccountingBasis is F only for the InvoicingAndReceipts program type and R for every
        // other value. StartDate and EndDate drop the time of day. DateCreated uses the local
        // clock. ProductID joins brand and company with a slash, and ProductVersion is the
        // software version. The company address always gets country PT through the hardcodePT
        // flag.
        var header = new Header
        {
            AuditFileVersion          = "1.04_01",
            CompanyID                 = saftDocument.GeneralInfo.CompanyBusinessIdenticationNumber,
            TaxRegistrationNumber     = saftDocument.GeneralInfo.CompanyTaxNumber,
            TaxAccountingBasis        = saftDocument.GeneralInfo.ProgramType.Value == ProgramType.InvoicingAndReceipts ? TaxAccountingBasis.F : TaxAccountingBasis.R,
            CompanyName               = saftDocument.GeneralInfo.CompanyName,
            BusinessName              = null,
            CompanyAddress            = MapAddress(saftDocument.GeneralInfo.CompanyAddress, hardcodePT: true),
            FiscalYear                = fiscalYearDate.FiscalYear,
            StartDate                 = saftDocument.GeneralInfo.FromDate.Date,
            EndDate                   = saftDocument.GeneralInfo.ToDate.Date,
            CurrencyCode              = CurrencyPT.EUR,
            DateCreated               = DateTime.Now.Date,
            TaxEntity                 = saftDocument.GeneralInfo.StoreNumber,
            ProductCompanyTaxID       = saftDocument.GeneralInfo.NifSoftwareProducer,
            SoftwareCertificateNumber = saftDocument.GeneralInfo.SoftwareCertificateNumber.Value.ToString(),
            ProductID                 = saftDocument.GeneralInfo.CashRegisterSoftwareBrand + "/" + saftDocument.GeneralInfo.CashRegisterSoftwareSoftwareCompany,
            ProductVersion            = saftDocument.GeneralInfo.CashRegisterSoftwareVersion,
            HeaderComment             = null, // no specific comment about the file itself
            Telephone                 = null,
            Fax                       = null,
            Email                     = null,
            Website                   = null
        };

        return header;
    }

    /// <summary>
    /// Emits one Supplier per distinct partner referenced by purchase transactions; the HashSet
    /// removes repeats when a supplier appears on several purchases.
    /// </summary>
    private static Supplier[] MapSuppliers(SaftDocument saftDocument)
    {
        var suppliers = new List<Supplier>();
        var supplierIds = new HashSet<string>(saftDocument.CashTransactions.Values.Where(ct => ct.DocumentType == DocumentType.Purchase).Select(ct => ct.DocumentPartnerId));

        foreach (var supplierId in supplierIds)
        {
            // Looks the partner up by the ID taken from the transaction, so every purchase partner
            // ID must exist in Partners.
            var partner = saftDocument.Partners[supplierId];
            var isBusiness = partner.IsBusiness ?? false;
            // Only business partners with a VAT number of at least three characters become
            // suppliers; others are skipped entirely, not emitted with placeholders. The first two
            // characters are cut, so a VAT number of 11 characters yields a 9-character
            // SupplierTaxID.
            if (isBusiness && !string.IsNullOrWhiteSpace(partner.VatNumber) && partner.VatNumber.Length >= 3)
            {
                var supplier = new Supplier
                {
                    SupplierID         = partner.Id,
                    AccountID          = Unknown,
                    SupplierTaxID      = partner.VatNumber.Substring(2),
                    CompanyName        = partner.Caption,
                    Contact            = null,
                    Telephone          = null,
                    Fax                = null,
                    Email              = null,
                    Website            = null,
                    SelfBillingIndicator = "0",
                };

                // MapAddress returns null when the partner has no billing address, leaving
                // BillingAddress unset.
                supplier.BillingAddress = MapAddress(partner.GetBillingAddressOrDefault());
                // Only delivery-type addresses are sent as ship-from addresses; a null address
                // list yields null.
                supplier.ShipFromAddress = MapSupplierShippingAddresses(partner.Addresses);
                suppliers.Add(supplier);
            }
        }

        return suppliers.ToArray();
    }

    /// <summary>
    /// Emits one Customer per distinct partner of non-purchase transactions, plus one synthesized
    /// end-user customer when partnerless sales exist.
    /// </summary>
    private static Customer[] MapCustomers(SaftDocument saftDocument)
    {
        var customers = new List<Customer>();
        // Transactions with a null partner are excluded here and handled by the end-user customer
        // below.
        var customerIds = new HashSet<string>(saftDocument.CashTransactions.Values.Where(ct => ct.DocumentType != DocumentType.Purchase && ct.DocumentPartnerId != null).Select(ct => ct.DocumentPartnerId));
        foreach (var customerId in customerIds)
        {
            var partner = saftDocument.Partners[customerId];
            // Tax ID resolution: use the VAT number without its first two characters if it is
            // longer than three characters, else the tax number trimmed the same way, else
            // EndUserTaxId.
            string customerTaxId = EndUserTaxId;
            if (!string.IsNullOrWhiteSpace(partner.VatNumber) && partner.VatNumber.Length > 3)
            {
                customerTaxId = partner.VatNumber.Substring(2);
            }

            // The fallback is decided by comparing values, so a stripped VAT number that happens
            // to equal EndUserTaxId is also replaced by the tax number when one is available.
            if (!string.IsNullOrWhiteSpace(partner.TaxNumber) && partner.TaxNumber.Length > 3 && customerTaxId == EndUserTaxId)
            {
                customerTaxId = partner.TaxNumber.Substring(2);
            }

            var customer = new Customer
            {
                CustomerID           = partner.Id,
                AccountID            = Unknown,
                CustomerTaxID        = customerTaxId,
                CompanyName          = string.IsNullOrWhiteSpace(partner.Caption) ? Unknown : partner.Caption,
                Contact              = null,
                Telephone            = null,
                Fax                  = null,
                Email                = null,
                Website              = null,
                SelfBillingIndicator = "0",
            };

            // MapCustomerAddress never returns null; a partner without a billing address gets an
            // all-placeholder address.
            customer.BillingAddress = MapCustomerAddress(partner.GetBillingAddressOrDefault());
            // Unlike the supplier path there is no null guard here, so a partner whose Addresses
            // list is null makes LINQ throw ArgumentNullException.
            customer.ShipToAddress = MapCustomerShipToAddresses(partner.Addresses);
            customers.Add(customer);
        }

        // Added once however many partnerless sales exist, matching the single EndUser ID that
        // GetPartnerData hands to each of them.
        var hasEndUsersTransactions = saftDocument.CashTransactions.Values.Where(ct => ct.DocumentType != DocumentType.Purchase && ct.DocumentPartnerId == null).Any();
        if (hasEndUsersTransactions)
        {
            customers.Add(CreateUnknownCustomer());
        }

        return customers.ToArray();
    }

    /// <summary>
    /// Builds one IVA tax table entry per collected VAT identification, using the matching
    /// supported VAT definition for expiry date and percentage.
    /// </summary>
    private static TaxTableEntry[] MapTaxes(HashSet<int> vatIdentifiers, string region, int amountDecimalPlaces)
    {
        var taxTables = new List<TaxTableEntry>();
        foreach (var vatIdentification in vatIdentifiers)
        {
            // FirstOrDefault gives null for an identification without a definition, and reading
            // ValidTo then throws NullReferenceException, so every collected ID, including 99 from
            // booking working lines, needs a definition.
            var vat = PortugalValidation.SupportedVatDefinitions.Where(v => v.VatIdentification == vatIdentification).FirstOrDefault();
            // The expiry date is only flagged as present when it differs from
            // CommonConstants.MaxDate, so open-ended rates carry no expiration date. Description
            // and TaxCode share the identification groups of GetTaxDescription and GetTaxCode.
            var taxEntry = new TaxTableEntry
            {
                TaxType = TaxType.IVA,
                TaxCountryRegion = region,
                TaxCode = GetTaxCode(vatIdentification),
                Description = GetTaxDescription(vatIdentification),
                TaxExpirationDate = vat.ValidTo.Date,
                TaxExpirationDateSpecified = vat.ValidTo.Date != CommonConstants.MaxDate.Date,
                Item = GetPositiveRoundedNumber(vat.VatPercent, amountDecimalPlaces),
                ItemElementName = ItemChoiceType.TaxPercentage
            };

            taxTables.Add(taxEntry);
        }

        return taxTables.ToArray();
    }

    /// <summary>
    /// Builds the product master file from every line of every transaction, purchases included,
    /// taking only Booking, Item and GenericAdditionalTax positions.
    /// </summary>
    private static Product[] MapProducts(SaftDocument saftDocument)
    {
        var result = new List<Product>();
        // Separate dedup sets: item products by ItemId, booking products by line Identifier, and
        // additional-tax products by ItemId within each additional tax type.
        var itemIdentifier = new HashSet<string>();
        var bookingDepositIdentifier = new HashSet<string>();

        var additionalTaxItems =
            new Dictionary<AdditionalTaxType, HashSet<string>>();

        var transactionLines = saftDocument.CashTransactionLines.Values.SelectMany(ctl => ctl).Where(i =>
            i.Type.In(DocumentPositionType.Booking, DocumentPositionType.Item,
                DocumentPositionType.GenericAdditionalTax));

        foreach (var item in transactionLines)
        {
            // A line has one position type, so at most one of the two branches runs for it.
            if (item.Type == DocumentPositionType.Booking)
            {
                MapBookingsProducts(result, bookingDepositIdentifier, item);
            }

            if (item.Type == DocumentPositionType.Item || item.Type == DocumentPositionType.GenericAdditionalTax)
            {
                MapItemsProducts(result, itemIdentifier, additionalTaxItems, item);
            }
        }

        itemIdentifier.Clear();
        bookingDepositIdentifier.Clear();
        additionalTaxItems.Clear();

        return result.ToArray();
    }

    /// <summary>
    /// The four sections are mapped in this order, and each adds the VAT identifications of the
    /// lines it emits to the shared set.
    /// </summary>
    private SourceDocuments MapSourceDocuments(SaftDocument saftDocument, HashSet<int> vatIdentifiers, string region)
    {
        var sourceDocuments = new SourceDocuments();
        sourceDocuments.SalesInvoices  = MapSalesInvoices(saftDocument, vatIdentifiers, region, _amountDecimalPlaces);
        sourceDocuments.MovementOfGoods = MapMovementOfGoods(saftDocument, vatIdentifiers, region, _amountDecimalPlaces);
        sourceDocuments.WorkingDocuments = MapWorkingDocuments(saftDocument, vatIdentifiers, region, _amountDecimalPlaces);
        sourceDocuments.Payments = MapPaymentDocuments(saftDocument, vatIdentifiers, region, _amountDecimalPlaces);

        return sourceDocuments;
    }

    /// <summary>
    /// Maps documents typed NC, FT, FS or FR into invoices and accumulates the debit and credit
    /// control totals of non-cancelled ones.
    /// </summary>
    private SourceDocumentsSalesInvoices MapSalesInvoices(SaftDocument saftDocument, HashSet<int> vatIdentifiers, string region, int amountDecimalPlaces)
    {
        var result = new SourceDocumentsSalesInvoices();

        // Built once from the store address and reused as ShipFrom of every delivery invoice; a
        // null store address throws here even when no delivery invoice exists.
        var shippingStructure = MapShippingAddress(saftDocument.GeneralInfo.StoreAddress);
        // The indicator is 1 unless the flag is exactly false.
        int cashVatSchema = saftDocument.GeneralInfo.CashVatSchema != false ? 1 : 0;
        var invoicesForSaftTypes = GetDocumentForSaftTypes(
            saftDocument, 
            _invoiceDocumentsTypeMap, 
            PortugalDocumentAdditionalFields.FiscalDocumentType
        );

        var invoices = new List<SourceDocumentsSalesInvoicesInvoice>();
        decimal totalDebit = 0;
        decimal totalCredit = 0;
        // Order of invoices follows the enumeration of the dictionary built by
        // GetDocumentForSaftTypes.
        foreach (var (documentGuid, invoiceType) in invoicesForSaftTypes)
        {
            // Each selected GUID must have an entry in CashTransactions, CashTransactionLines and
            // CashTransactionsPayments; the indexers are read without checks.
            var cashTransaction = saftDocument.CashTransactions[documentGuid];
            var transactionLines = saftDocument.CashTransactionLines[documentGuid];

            var invoice = MapInvoice(cashTransaction, saftDocument, shippingStructure, cashVatSchema, invoiceType);

            // Receipt documents date their lines by AccountingDate, falling back to BookDate;
            // every other document type uses ServicePeriodEnd, which must then be set or reading
            // its Value fails.
            var transactionLinesDate = cashTransaction.AccountingDate.HasValue ? cashTransaction.AccountingDate.Value : cashTransaction.BookDate;
            transactionLinesDate = cashTransaction.DocumentType == DocumentType.Receipt
                ? transactionLinesDate
                : cashTransaction.ServicePeriodEnd!.Value;

            // Cancelled invoices (status A) flag all their lines as debit through isReturn.
            invoice.Line = MapTransactionLines(transactionLines, vatIdentifiers, TruncateMilliseconds(transactionLinesDate), region, isPurchase: false,
                isReturn: invoice.DocumentStatus.InvoiceStatus == InvoiceStatus.A, _amountDecimalPlaces);

            var payments = saftDocument.CashTransactionsPayments[documentGuid];
            // The book date serves as payment date for payments that have no CreateDate.
            invoice.DocumentTotals = MapInvoiceDocumentTotals(transactionLines, payments, TruncateMilliseconds(cashTransaction.BookDate), _amountDecimalPlaces);

            invoices.Add(invoice);

            // Cancelled invoices are still listed and counted in NumberOfEntries but contribute
            // nothing to TotalDebit or TotalCredit.
            if (invoice.DocumentStatus.InvoiceStatus != InvoiceStatus.A)
            {
                // Line amounts are already absolute, so the split into debit and credit relies
                // only on the element name chosen per line.
                totalDebit += invoice.Line.Where(l => l.ItemElementName == ItemChoiceType2.DebitAmount).Sum(l => l.Item);
                totalCredit += invoice.Line.Where(l => l.ItemElementName == ItemChoiceType2.CreditAmount).Sum(l => l.Item);
            }
        }

        result.NumberOfEntries = invoices.Count.ToString();
        result.TotalDebit = GetPositiveRoundedNumber(totalDebit, amountDecimalPlaces);
        result.TotalCredit = GetPositiveRoundedNumber(totalCredit, amountDecimalPlaces);
        result.Invoice = invoices.ToArray();
        return result;
    }

    /// <summary>
    /// Maps GT documents into stock movements; TotalQuantityIssued accumulates over every movement,
    /// including cancelled ones.
    /// </summary>
    private SourceDocumentsMovementOfGoods MapMovementOfGoods(SaftDocument saftDocument, HashSet<int> vatIdentifiers, string region, int amountDecimalPlaces)
    {
        var result = new SourceDocumentsMovementOfGoods();
        var stockMovements = new List<SourceDocumentsMovementOfGoodsStockMovement>();
        var movementOfGoodsForSaftTypes = GetDocumentForSaftTypes(saftDocument, _movementOfGoodsTypeMap, PortugalDocumentAdditionalFields.FiscalDocumentType);

        decimal totalQuantityIssued = 0;
        foreach (var (documentGuid, movementOfGoodsType) in movementOfGoodsForSaftTypes)
        {
            var cashTransaction = saftDocument.CashTransactions[documentGuid];
            var transactionLines = saftDocument.CashTransactionLines[documentGuid];
            var transactionPayments = saftDocument.CashTransactionsPayments[documentGuid];
            var partnerData = GetPartnerData(saftDocument, cashTransaction.DocumentPartnerId);
            // Falls back to the billing address when the partner has no delivery address; for
            // partnerless documents both are null.
            var deliveryAddress = partnerData.HasDeliveryAddress ? partnerData.DeliveryAddress : partnerData.BillingAddress;

            // The status date uses SystemEntryDate when present, otherwise BookDate, with
            // milliseconds cut.
            var systemTransactionDate = cashTransaction.SystemEntryDate ?? cashTransaction.BookDate.DateTime;

            // The partner ID, or EndUser for partnerless documents, is emitted as the CustomerID
            // choice of the Item element.
            var stockMovement = new SourceDocumentsMovementOfGoodsStockMovement
            {
                DocumentStatus = new SourceDocumentsMovementOfGoodsStockMovementDocumentStatus
                {
                    MovementStatus     = IsUserMistakeReturn(cashTransaction) ? MovementStatus.A : MovementStatus.N,
                    MovementStatusDate = TruncateMilliseconds(systemTransactionDate),
                    Reason             = null,
                    SourceID           = cashTransaction.DocumentUserId,
                    SourceBilling      = SAFTPTSourceBilling.P,
                },
                Period             = MapPeriod(saftDocument.GeneralInfo, cashTransaction.BookDate).ToString(),
                MovementDate       = cashTransaction.BookDate.Date, 
                MovementType       = movementOfGoodsType,
                SystemEntryDate    = TruncateMilliseconds(cashTransaction.SystemEntryDate ?? cashTransaction.BookDate),
                TransactionID      = null,
                Item               = partnerData.PartnerId,
                ItemElementName    = ItemChoiceType4.CustomerID,
                SourceID           = cashTransaction.DocumentUserId,
                EACCode            = null,
                MovementComments   = null,
                ShipTo             = null,
                ShipFrom           = null,
                MovementEndTime    = DateTime.MinValue,
                MovementEndTimeSpecified = false,
                ATDocCodeID              = null,
            };

            // Only documents with this service type get a ShipTo; MapCustomerAddress turns a
            // missing address into Unknown placeholders. No ShipFrom is set here, unlike invoices.
            if (cashTransaction.ServiceType == "DeliveryByOperator")
            {
                stockMovement.ShipTo = new ShippingPointStructure
                {
                    DeliveryID          = null,
                    DeliveryDate        = DateTime.MinValue,
                    DeliveryDateSpecified = false,
                    WarehouseID         = null,
                    LocationID          = null,
                    Address             = MapCustomerAddress(deliveryAddress),
                };

                stockMovement.ShipFrom = null;
            }

            // Lines are mapped before the hook so the hook sees a complete movement, though the
            // shown hook only sets numbering and control fields.
            stockMovement.Line = MapMovementLines(transactionLines, vatIdentifiers, region, _amountDecimalPlaces);
            stockMovement.DocumentTotals = MapMovementDocumentTotals(transactionLines, transactionPayments, _amountDecimalPlaces);
            MapAdditionalMovementOfGoodsFields(stockMovement, cashTransaction, saftDocument);

            stockMovements.Add(stockMovement);

            // Every movement line is emitted as CreditAmount with its rounded net value, so this
            // adds the net amounts of all lines of the movement.
            totalQuantityIssued += stockMovement.Line.Where(l => l.ItemElementName == ItemChoiceType5.CreditAmount).Sum(l => l.Item);
        }

        result.StockMovement           = stockMovements.ToArray();
        // Set to the number of stock movements mapped.
        result.NumberOfMovementLines   = stockMovements.Count.ToString();
        result.TotalQuantityIssued     = GetPositiveRoundedNumber(totalQuantityIssued, amountDecimalPlaces);

        return result;
    }

    /// <summary>
    /// Maps CM, NE, OU and PF documents. Item lines come first, then lines picked by the booking
    /// filter, and the totals of the filtered lines are subtracted from the item totals.
    /// </summary>
    private SourceDocumentsWorkingDocuments MapWorkingDocuments(SaftDocument saftDocument, HashSet<int> vatIdentifiers, string region, int amountDecimalPlaces)
    {
        var result = new SourceDocumentsWorkingDocuments();
        var workDocuments = new List<SourceDocumentsWorkingDocumentsWorkDocument>();
        // Picks lines by business transaction type regardless of position type. The same filter
        // drives both MapBookingWorkingLines and MapBookingWorkDocumentTotals, so the extra lines
        // and the subtracted amounts cover the same set of lines.
        Func<SaftCashTransactionLine, bool> bookingTransactionFilter = line => line.BusinessTransactionType.In(BusinessTransactionType.BookingWithBenefit, BusinessTransactionType.BookingWithPaidcard ,BusinessTransactionType.BookingWithTicket, BusinessTransactionType.Rounding);
        var workDocumentsForSaftTypes = GetDocumentForSaftTypes(saftDocument, _workingDocumentsTypeMap, PortugalDocumentAdditionalFields.FiscalDocumentType);

        decimal totalCredit = 0;
        foreach (var (documentGuid, workType) in workDocumentsForSaftTypes)
        {
            var cashTransaction = saftDocument.CashTransactions[documentGuid];
            var transactionLines = saftDocument.CashTransactionLines[documentGuid];
            var partnerData = GetPartnerData(saftDocument, cashTransaction.DocumentPartnerId);

            var workDocument = new SourceDocumentsWorkingDocumentsWorkDocument()
            {
                DocumentStatus = new SourceDocumentsWorkingDocumentsWorkDocumentDocumentStatus
                {
                    WorkStatus     = IsUserMistakeReturn(cashTransaction) ? WorkStatus.A : WorkStatus.N,
                    WorkStatusDate = TruncateMilliseconds(cashTransaction.SystemEntryDate ?? cashTransaction.BookDate),
                    Reason         = null,
                    SourceID       = cashTransaction.DocumentUserId,
                    SourceBilling  = SAFTPTSourceBilling.P
                },
                Period               = MapPeriod(saftDocument.GeneralInfo, cashTransaction.BookDate).ToString(),
                WorkDate             = cashTransaction.BookDate.Date,
                WorkType             = workType,
                SourceID             = cashTransaction.DocumentUserId,
                EACCode              = null,
                SystemEntryDate      = TruncateMilliseconds(cashTransaction.SystemEntryDate ?? cashTransaction.BookDate),
                TransactionID        = null,
                CustomerID           = partnerData.PartnerId
            };

            // Default tax point date for lines that have no AccountingDate of their own.
            var taxDate = TruncateMilliseconds(cashTransaction.AccountingDate ?? cashTransaction.BookDate);

            var transactionLinesList = new List<SourceDocumentsWorkingDocumentsWorkDocumentLine>();
            // Item lines are numbered 1 to n inside MapWorkingLines, independent of their
            // PositionNumber.
            transactionLinesList.AddRange(MapWorkingLines(transactionLines, vatIdentifiers, taxDate, region, isReturn: workDocument.DocumentStatus.WorkStatus == WorkStatus.A, _amountDecimalPlaces));
            // Seeds booking-line numbering. MapBookingWorkingLines adds two to it for the first
            // booking line: with three item lines the seed is 2 and the first booking line is "4";
            // with zero or one item line the seed stays 0 and the first booking line is "2".
            var positionNumber = 0;
            if (transactionLinesList.Count > 1)
            {
                positionNumber = transactionLinesList.Count - 1;
            }

            transactionLinesList.AddRange(MapBookingWorkingLines(transactionLines, vatIdentifiers, taxDate, region, isReturn: workDocument.DocumentStatus.WorkStatus == WorkStatus.A, _amountDecimalPlaces, positionNumber, bookingTransactionFilter));

            workDocument.Line = transactionLinesList.ToArray();
            MapAdditionalWorkingDocumentsFields(workDocument, cashTransaction, saftDocument);

            var payments = saftDocument.CashTransactionsPayments[cashTransaction.DocumentGuid];
            // Totals here cover item lines only; the booking filter lines are handled below.
            workDocument.DocumentTotals = MapWorkDocumentTotals(transactionLines, payments, _amountDecimalPlaces);

            var bookingDocumentTotals = MapBookingWorkDocumentTotals(transactionLines, payments, _amountDecimalPlaces, bookingTransactionFilter);

            // Subtraction happens after both sides are rounded and made positive, e.g. item gross
            // 10.00 minus booking gross 2.00 gives 8.00; if filtered lines exceed items the total
            // goes below zero.
            workDocument.DocumentTotals.GrossTotal -= bookingDocumentTotals.GrossTotal;
            workDocument.DocumentTotals.NetTotal -= bookingDocumentTotals.NetTotal;
            workDocument.DocumentTotals.TaxPayable -= bookingDocumentTotals.TaxPayable;

            // Booking lines are always debit and item lines turn debit for cancelled documents, so
            // only non-cancelled item lines add to the credit total.
            totalCredit += workDocument.Line.Where(l => l.ItemElementName == ItemChoiceType6.CreditAmount).Sum(l => l.Item);

            workDocuments.Add(workDocument);
        }

        result.WorkDocument = workDocuments.ToArray();
        result.NumberOfEntries = workDocuments.Count.ToString();
        result.TotalCredit = GetPositiveRoundedNumber(totalCredit, amountDecimalPlaces);
        // TotalDebit is fixed at zero, rounded to the configured places.
        result.TotalDebit = GetPositiveRoundedNumber(0.000000m, amountDecimalPlaces);
        return result;
    }

    /// <summary>
    /// Maps RC and RG documents into payments; each line refers back to the payment's own reference
    /// number.
    /// </summary>
    private SourceDocumentsPayments MapPaymentDocuments(SaftDocument saftDocument, HashSet<int> vatIdentifiers, string region, int amountDecimalPlaces)
    {
        var result = new SourceDocumentsPayments();
        var paymentDocumentsForSaftType = GetDocumentForSaftTypes(saftDocument, _paymentDocumentsTypeMap, PortugalDocumentAdditionalFields.FiscalDocumentType);
        var paymentDocuments = new List<SourceDocumentsPaymentsPayment>();

        foreach (var (documentGuid, fiscalDocumentType) in paymentDocumentsForSaftType)
        {
            var cashTransaction = saftDocument.CashTransactions[documentGuid];
            var transactionLines = saftDocument.CashTransactionLines[documentGuid];
            // Period, transaction date and line invoice dates all derive from the book date
            // without milliseconds.
            var bookDate = TruncateMilliseconds(cashTransaction.BookDate);
            var payments = saftDocument.CashTransactionsPayments[cashTransaction.DocumentGuid];
            var partnerData = GetPartnerData(saftDocument, cashTransaction.DocumentPartnerId);

            var payment = new SourceDocumentsPaymentsPayment()
            {
                Period             = MapPeriod(saftDocument.GeneralInfo, bookDate).ToString(),
                TransactionID      = null,
                TransactionDate    = bookDate.Date,
                PaymentType        = fiscalDocumentType,
                Description        = null, // no information about this
                SystemID           = null,
                DocumentStatus = new SourceDocumentsPaymentsPaymentDocumentStatus()
                {
                    PaymentStatus     = IsUserMistakeReturn(cashTransaction) ? PaymentStatus.A : PaymentStatus.N,
                    PaymentStatusDate = TruncateMilliseconds(cashTransaction.SystemEntryDate ?? cashTransaction.BookDate),
                    Reason            = null,
                    SourceID          = cashTransaction.DocumentUserId,
                    SourcePayment     = SAFTPTSourcePayment.P
                },
                PaymentMethod = MapPaymentMethods(payments, bookDate, _amountDecimalPlaces),
                SourceID        = cashTransaction.DocumentUserId,
                SystemEntryDate = TruncateMilliseconds(cashTransaction.SystemEntryDate ?? cashTransaction.BookDate),
                CustomerID      = partnerData.PartnerId,
                WithholdingTax  = null
            };

            // Must run before MapPaymentLines, which reads payment.PaymentRefNo that this hook
            // sets; an override that skips PaymentRefNo leaves OriginatingON null.
            MapAdditionalPaymentDocumentsFields(payment, cashTransaction, saftDocument);

            payment.Line = MapPaymentLines(transactionLines, vatIdentifiers, payment.PaymentRefNo, bookDate, region, _amountDecimalPlaces);
            // The document's DiscountsSum becomes the settlement amount, made positive and
            // rounded.
            payment.DocumentTotals = MapPaymentDocumentTotals(transactionLines, payments, cashTransaction.DiscountsSum, bookDate, _amountDecimalPlaces);

            paymentDocuments.Add(payment);
        }

        // Sums the credit amounts of every payment line, including those of cancelled payments.
        result.TotalCredit = GetPositiveRoundedNumber(paymentDocuments.SelectMany(p => p.Line).Sum(pl => pl.Item), amountDecimalPlaces);
        result.TotalDebit = GetPositiveRoundedNumber(0, amountDecimalPlaces);
        result.NumberOfEntries = paymentDocuments.Count.ToString();
        result.Payment = paymentDocuments.ToArray();
        return result;
    }

    /// <summary>
    /// Scans the additional fields of every document and keeps those whose value under propertyKey,
    /// upper-cased, is a key of typeMap. For example, a stored "ft" becomes "FT" and maps to
    /// InvoiceType.FT. Documents lacking the key or having an unlisted value are skipped; a null
    /// value makes ToString throw.
    /// </summary>
    private static Dictionary<Guid, T> GetDocumentForSaftTypes<T>(SaftDocument saftDocument, Dictionary<string, T> typeMap, string propertyKey)
    {
        var result = new Dictionary<Guid, T>();
        foreach (var kv in saftDocument.ResponseAdditionalFields)
        {
            if (kv.Value.ContainsKey(propertyKey))
            {
                var guid = kv.Key;
                var value = kv.Value[propertyKey].ToString().ToUpperInvariant();
                if (typeMap.ContainsKey(value))
                {
                    result.Add(guid, typeMap[value]);
                }
            }
        }

        return result;
    }

    /// <summary>
    /// Identifications 1, 11 and 21, then 2, 12 and 22, then 6, 16 and 26 get fixed descriptions,
    /// matching the NOR, RED and INT groups of GetTaxCode. Any other ID falls back to the exemption
    /// caption, which is null for unknown or positive-rate IDs.
    /// </summary>
    private static string GetTaxDescription(int vatIdentification)
    {
        return vatIdentification.In(1, 11, 21) ? "Normal"
            : vatIdentification.In(2, 12, 22) ? "Reduzida"
            : vatIdentification.In(6, 16, 26) ? "Intermédia"
            : GetTaxExemptionReason(vatIdentification);
    }

    /// <summary>
    /// Emits one payment line per Item position, each with a single source-document reference
    /// carrying the payment's own reference number and book date.
    /// </summary>
    private static SourceDocumentsPaymentsPaymentLine[] MapPaymentLines(List<SaftCashTransactionLine> transactionLines, HashSet<int> vatIdentifiers, string originatingON,
        DateTime bookDate, string region, int amountDecimalPlaces)
    {
        var result = new List<SourceDocumentsPaymentsPaymentLine>();
        // Booking and other position types are not part of payment lines or of
        // MapPaymentDocumentTotals.
        foreach (var transactionLine in transactionLines.Where(l => l.Type.In(DocumentPositionType.Item)))
        {
            vatIdentifiers.Add(transactionLine.Vat.VatIdentification);
            var stockMovementLine = new SourceDocumentsPaymentsPaymentLine
            {
                LineNumber                = (transactionLine.PositionNumber + 1).ToString(),
                SourceDocumentID          = new SourceDocumentsPaymentsPaymentLineSourceDocumentID[]
                {
                    new SourceDocumentsPaymentsPaymentLineSourceDocumentID
                    {
                        OriginatingON = originatingON,
                        InvoiceDate   = bookDate.Date,
                        Description   = null
                    }
                },
                SettlementAmount          = decimal.Zero,
                SettlementAmountSpecified = false,
                Item                      = GetPositiveRoundedNumber(transactionLine.NetValue, amountDecimalPlaces),
                ItemElementName           = ItemChoiceType7.CreditAmount,
                Tax = new PaymentTax
                {
                    TaxType                 = TaxType.IVA,
                    TaxCountryRegion        = region,
                    TaxCode                 = GetTaxCode(transactionLine.Vat.VatIdentification),
                    Item                    = GetPositiveRoundedNumber(transactionLine.Vat.VatPercent, amountDecimalPlaces),
                    ItemElementName         = ItemChoiceType8.TaxPercentage
                },
                TaxExemptionReason          = GetTaxExemptionReason(transactionLine.Vat.VatIdentification),
                TaxExemptionCode            = GetTaxExemptionCode(transactionLine.Vat.VatIdentification)
            };

            result.Add(stockMovementLine);
        }

        return result.ToArray();
    }

    /// <summary>
    /// Sums tax, net and gross of Item lines. Each line is rounded and made positive before adding,
    /// so two lines of 1.005 with two places give 1.01 + 1.01 = 2.02, and lines of -3 and 5 add to
    /// 8.
    /// </summary>
    private static SourceDocumentsPaymentsPaymentDocumentTotals MapPaymentDocumentTotals(List<SaftCashTransactionLine> lines, List<SaftPayment> payments, decimal discount, DateTime bookDate, int amountDecimalPlaces)
    {
        var totals =
            new SourceDocumentsPaymentsPaymentDocumentTotals()
            {
                Settlement = new SourceDocumentsPaymentsPaymentDocumentTotalsSettlement { SettlementAmount = GetPositiveRoundedNumber(discount, amountDecimalPlaces) },
                Currency = MapCurrency(payments)
            };

        decimal tax = 0, net = 0, gross = 0;
        foreach (var line in lines.Where(l => l.Type.In(DocumentPositionType.Item)))
        {
            tax += GetPositiveRoundedNumber(line.Vat.TaxValue, amountDecimalPlaces);
            net += GetPositiveRoundedNumber(line.NetValue, amountDecimalPlaces);
            gross += GetPositiveRoundedNumber(line.GrossValue, amountDecimalPlaces);
        }

        totals.TaxPayable = GetPositiveRoundedNumber(tax, amountDecimalPlaces);
        totals.NetTotal = GetPositiveRoundedNumber(net, amountDecimalPlaces);
        totals.GrossTotal = GetPositiveRoundedNumber(gross, amountDecimalPlaces);

        return totals;
    }

    /// <summary>
    /// Same summing scheme as the payment totals, over Item lines only; MapWorkingDocuments later
    /// subtracts the booking filter totals from the result.
    /// </summary>
    private static SourceDocumentsWorkingDocumentsWorkDocumentDocumentTotals MapWorkDocumentTotals(List<SaftCashTransactionLine> lines, List<SaftPayment> payments, int amountDecimalPlaces)
    {
        var totals = new SourceDocumentsWorkingDocumentsWorkDocumentDocumentTotals { Currency = MapCurrency(payments) };

        decimal tax = 0.00000m, net = 0.00000m, gross = 0.00000m;
        foreach (var line in lines.Where(l => l.Type.In(DocumentPositionType.Item)))
        {
            tax += GetPositiveRoundedNumber(line.Vat.TaxValue, amountDecimalPlaces);
            net += GetPositiveRoundedNumber(line.NetValue, amountDecimalPlaces);
            gross += GetPositiveRoundedNumber(line.GrossValue, amountDecimalPlaces);
        }

        totals.TaxPayable = GetPositiveRoundedNumber(tax, amountDecimalPlaces);
        totals.NetTotal = GetPositiveRoundedNumber(net, amountDecimalPlaces);
        totals.GrossTotal = GetPositiveRoundedNumber(gross, amountDecimalPlaces);

        return totals;
    }

    /// <summary>
    /// Totals of the lines selected by the booking filter, subtracted by MapWorkingDocuments from
    /// the item totals.
    /// </summary>
    private static SourceDocumentsWorkingDocumentsWorkDocumentDocumentTotals MapBookingWorkDocumentTotals(List<SaftCashTransactionLine> lines, List<SaftPayment> payments, int amountDecimalPlaces, Func<SaftCashTransactionLine, bool> filter)
    {
        var totals = new SourceDocumentsWorkingDocumentsWorkDocumentDocumentTotals { Currency = MapCurrency(payments) };

        // Zero with a scale of five decimal places.
        decimal taxPayable = new decimal(0, 0, 0, false, 5);
        decimal netTotal = new decimal(0, 0, 0, false, 5);
        decimal grossTotal = new decimal(0, 0, 0, false, 5);
        foreach (var line in lines.Where(filter))
        {
            // A line without Vat counts zero tax, so its net equals its gross.
            decimal taxValue = line.Vat?.TaxValue is not null ? line.Vat.TaxValue : new decimal(0, 0, 0, false, 5);
            taxPayable += GetPositiveRoundedNumber(taxValue, amountDecimalPlaces);
            // Net is derived as gross minus tax before rounding, e.g. gross 12.30 and tax 2.30
            // give 10.00.
            netTotal += GetPositiveRoundedNumber(line.GrossValue - taxValue, amountDecimalPlaces);
            grossTotal += GetPositiveRoundedNumber(line.GrossValue, amountDecimalPlaces);
        }

        totals.TaxPayable = GetPositiveRoundedNumber(taxPayable, amountDecimalPlaces);
        totals.NetTotal = GetPositiveRoundedNumber(netTotal, amountDecimalPlaces);
        totals.GrossTotal = GetPositiveRoundedNumber(grossTotal, amountDecimalPlaces);

        return totals;
    }

    /// <summary>
    /// Maps Item positions to working-document lines numbered 1 to n; the return flag switches the
    /// amount element from credit to debit.
    /// </summary>
    private static SourceDocumentsWorkingDocumentsWorkDocumentLine[] MapWorkingLines(List<SaftCashTransactionLine> lines, HashSet<int> vatIdentifiers, DateTime taxDate, string region, bool isReturn, int amountDecimalPlaces)
    {
        var result = new List<SourceDocumentsWorkingDocumentsWorkDocumentLine>();

        var positionNumber = 0;
        string unit = default;
        foreach (var transactionLine in lines.Where(l => l.Type.In(DocumentPositionType.Item)))
        {
            vatIdentifiers.Add(transactionLine.Vat.VatIdentification);

            // A missing unit code is replaced by its type's default value before the ISO lookup
            // fills unit.
            transactionLine.QuantityUnitIsoCode!.GetValueOrDefault().TryGetIsoCodeAllCaps(out unit);

            positionNumber++;
            var stockMovementLine = new SourceDocumentsWorkingDocumentsWorkDocumentLine
            {
                LineNumber                  = positionNumber.ToString(),
                OrderReferences             = null,
                ProductCode                 = transactionLine.ItemId,
                ProductDescription          = transactionLine.ItemCaption,
                Quantity                    = GetPositiveRoundedNumber(transactionLine.Quantity, amountDecimalPlaces),
                UnitOfMeasure               = unit,
                TaxBase                     = decimal.Zero,
                TaxBaseSpecified            = false,
                TaxPointDate                = transactionLine.AccountingDate.HasValue ? TruncateMilliseconds(transactionLine.AccountingDate.Value) : taxDate,
                References                  = _CreatePositionReferences(transactionLine),
                Description                 = transactionLine.ItemCaption,
                ProductSerialNumber         = new string[] { transactionLine.ItemSerialNumber },
                Item                        = GetPositiveRoundedNumber(transactionLine.NetValue, amountDecimalPlaces),
                ItemElementName             = isReturn ? ItemChoiceType6.DebitAmount : ItemChoiceType6.CreditAmount,
                Tax                         = GetTax(transactionLine, region, amountDecimalPlaces),
                TaxExemptionReason          = GetTaxExemptionReason(transactionLine.Vat.VatIdentification),
                TaxExemptionCode            = GetTaxExemptionCode(transactionLine.Vat.VatIdentification),
                SettlementAmount            = decimal.Zero,
                SettlementAmountSpecified   = false,
                CustomsInformation          = null,
                UnitPrice                   = GetPositiveRoundedNumber(GetUnitPrice(transactionLine), amountDecimalPlaces)
            };

            // A discount is reported as the gap between unit price and line net, e.g. quantity 1,
            // base net 10.00 and discounted net 8.00 give 2.00.
            if (transactionLine.HasDiscount)
            {
                stockMovementLine.SettlementAmount = GetPositiveRoundedNumber(stockMovementLine.UnitPrice - stockMovementLine.Item, amountDecimalPlaces);
                stockMovementLine.SettlementAmountSpecified = true;
            }

            result.Add(stockMovementLine);
        }

        return result.ToArray();
    }

    /// <summary>
    /// Maps lines chosen by the booking filter as single-unit debit lines priced at their gross
    /// value, numbered after the item lines from the seed computed by MapWorkingDocuments.
    /// </summary>
    private static SourceDocumentsWorkingDocumentsWorkDocumentLine[] MapBookingWorkingLines(List<SaftCashTransactionLine> lines, HashSet<int> vatIdentifiers, DateTime taxDate, string region, bool isReturn, int amountDecimalPlaces, int positionNumber, Func<SaftCashTransactionLine, bool> filter)
    {
        var result = new List<SourceDocumentsWorkingDocumentsWorkDocumentLine>();

        int currentPositionNumber = positionNumber;
        foreach (var transactionLine in lines.Where(filter))
        {
            // A missing Vat or an identification below 1 becomes 99; that value goes into the
            // shared set and so must exist in the supported VAT definitions for MapTaxes.
            var vatId = transactionLine.Vat?.VatIdentification ?? 0;
            if (vatId < 1)
            {
                vatId = 99;
            }

            vatIdentifiers.Add(vatId);

            // Incremented before use and then offset by one more, so the first line is seed plus
            // two.
            currentPositionNumber++;
            // Starts with a not-subject (NS) tax of zero percent, which stays only for lines that
            // ended up with ID 99.
            var stockMovementLine = new SourceDocumentsWorkingDocumentsWorkDocumentLine
            {
                LineNumber                = (currentPositionNumber + 1).ToString(),
                OrderReferences             = null,
                ProductCode                 = transactionLine.ItemId,
                ProductDescription          = transactionLine.ItemCaption,
                Quantity                    = GetPositiveRoundedNumber(1, amountDecimalPlaces),
                UnitOfMeasure               = "UN",
                TaxBase                     = decimal.Zero,
                TaxBaseSpecified            = false,
                TaxPointDate                = transactionLine.AccountingDate.HasValue ? TruncateMilliseconds(transactionLine.AccountingDate.Value) : taxDate,
                References                  = _CreatePositionReferences(transactionLine),
                Description                 = transactionLine.ItemCaption,
                ProductSerialNumber         = new string[] { transactionLine.ItemSerialNumber },
                Item                        = GetPositiveRoundedNumber(transactionLine.GrossValue, amountDecimalPlaces),
                ItemElementName             = ItemChoiceType6.DebitAmount,
                Tax = new Tax()
                {
                    TaxType = TaxType.NS,
                    TaxCountryRegion = region,
                    TaxCode = "NS",
                    Item = GetPositiveRoundedNumber(0.000000m, amountDecimalPlaces),
                    ItemElementName = ItemChoiceType3.TaxPercentage
                },
                TaxExemptionReason          = GetTaxExemptionReason(vatId),
                TaxExemptionCode            = GetTaxExemptionCode(vatId),
                SettlementAmount            = decimal.Zero,
                SettlementAmountSpecified   = false,
                CustomsInformation          = null,
                UnitPrice                   = GetPositiveRoundedNumber(transactionLine.GrossValue, amountDecimalPlaces)
            };

            // Lines with a real VAT identification get the normal IVA tax element from their own
            // Vat; lines without Vat never reach GetTax.
            if (vatId != 99)
            {
                stockMovementLine.Tax = GetTax(transactionLine, region, amountDecimalPlaces);
            }

            result.Add(stockMovementLine);
        }

        return result.ToArray();
    }

    /// <summary>
    /// Adds a product for an Item or GenericAdditionalTax line unless an equivalent one is already
    /// recorded; the product object is built first and dropped on a duplicate.
    /// </summary>
    private static void MapItemsProducts(List<Product> result, HashSet<string> itemIdentifier, Dictionary<AdditionalTaxType, HashSet<string>> additionalTaxItems, SaftCashTransactionLine item)
    {
        var product = new Product
        {
            ProductCode = item.ItemId,
            ProductGroup = item.ItemGroupId,
            ProductDescription = item.ItemCaption,
            ProductNumberCode = string.IsNullOrWhiteSpace(item.GTIN) ? item.ItemId : item.GTIN,
            CustomsDetails = null
        };

        // Plain items are deduplicated by ItemId across the whole file and typed P for
        // ItemType.Item, S for anything else.
        if (item.AdditionalTax == null)
        {
            if (itemIdentifier.Contains(item.ItemId))
            {
                return;
            }

            itemIdentifier.Add(item.ItemId);
            product.ProductType = item.ItemType == ItemType.Item ? ProductType.P : ProductType.S;
        }
        else
        {
            // With an additional tax the same ItemId is deduplicated per tax type, so one item can
            // appear once plain and once per additional tax type.
            var additionalType = item.AdditionalTax.AdditionalTaxType;

            // Ensure that for a given addition tax type, no duplicate item will be sent
            additionalTaxItems.AddOnlyNew(additionalType, new HashSet<string>());
            if (additionalTaxItems[additionalType].Contains(item.ItemId))
            {
                return;
            }

            additionalTaxItems[additionalType].Add(item.ItemId);
            // Tax types not listed in the switch keep type O.
            var productType = ProductType.O;
            switch (additionalType)
            {
                case AdditionalTaxType.LuxuryGoods:
                case AdditionalTaxType.CarbonDioxideEmission:
                case AdditionalTaxType.AlcoholProductionType:
                case AdditionalTaxType.AlcoholContent:
                case AdditionalTaxType.RestaurantConsumption:
                case AdditionalTaxType.FuelOilContent:
                case AdditionalTaxType.Isp:
                case AdditionalTaxType.WasteTax:
                    productType = ProductType.E;
                    break;

                case AdditionalTaxType.PaidBags:
                    productType = ProductType.I;
                    break;
            }

            product.ProductType = productType;
        }

        result.Add(product);
    }

    /// <summary>
    /// Adds a type O product for booking lines of four business transaction types, keyed by the
    /// line Identifier used as both product code and number code.
    /// </summary>
    private static void MapBookingsProducts(List<Product> result, HashSet<string> bookingDepositIdentifier, SaftCashTransactionLine item)
    {
        if (item.BusinessTransactionType != BusinessTransactionType.ProvisionsOfService &&
            item.BusinessTransactionType != BusinessTransactionType.GenericAdditionalTax &&
            item.BusinessTransactionType != BusinessTransactionType.BookingWithPaidcard &&
            item.BusinessTransactionType != BusinessTransactionType.BookingWithBenefit)
        {
            return;
        }

        //ignore duplicated entries
        if (bookingDepositIdentifier.Contains(item.Identifier))
        {
            return;
        }

        var product = new Product
        {
            ProductCode = item.Identifier,
            ProductGroup = null,
            ProductDescription = item.ItemCaption,
            ProductNumberCode = item.Identifier,
            CustomsDetails = null,
            ProductType = ProductType.O
        };

        bookingDepositIdentifier.Add(item.Identifier);
        result.Add(product);
    }

    /// <summary>
    /// Same summing scheme as the other totals, over the movement's Item lines only.
    /// </summary>
    private static SourceDocumentsMovementOfGoodsStockMovementDocumentTotals MapMovementDocumentTotals(List<SaftCashTransactionLine> lines, List<SaftPayment> payments, int amountDecimalPlaces)
    {
        var totals = new SourceDocumentsMovementOfGoodsStockMovementDocumentTotals { Currency = MapCurrency(payments) };

        decimal tax = 0, net = 0, gross = 0;
        foreach (var line in lines.Where(tl => tl.Type.In(DocumentPositionType.Item)))
        {
            tax += GetPositiveRoundedNumber(line.Vat.TaxValue, amountDecimalPlaces);
            net += GetPositiveRoundedNumber(line.NetValue, amountDecimalPlaces);
            gross += GetPositiveRoundedNumber(line.GrossValue, amountDecimalPlaces);
        }

        totals.TaxPayable = GetPositiveRoundedNumber(tax, amountDecimalPlaces);
        totals.NetTotal = GetPositiveRoundedNumber(net, amountDecimalPlaces);
        totals.GrossTotal = GetPositiveRoundedNumber(gross, amountDecimalPlaces);

        return totals;
    }

    /// <summary>
    /// Every Item position becomes a credit line with IVA tax. The line number is PositionNumber
    /// itself, unlike the offset used for payment lines.
    /// </summary>
    private static SourceDocumentsMovementOfGoodsStockMovementLine[] MapMovementLines(List<SaftCashTransactionLine> transactionLines, HashSet<int> vatIdentifiers, string region, int amountDecimalPlaces)
    {
        var result = new List<SourceDocumentsMovementOfGoodsStockMovementLine>();
        string unit = default;
        foreach (var transactionLine in transactionLines.Where(tl => tl.Type.In(DocumentPositionType.Item)))
        {
            vatIdentifiers.Add(transactionLine.Vat.VatIdentification);
            // A missing unit code is replaced by its type's default value before the ISO lookup
            // fills unit.
            transactionLine.QuantityUnitIsoCode!.GetValueOrDefault().TryGetIsoCodeAllCaps(out unit);
            var stockMovementLine = new SourceDocumentsMovementOfGoodsStockMovementLine
            {
                LineNumber = transactionLine.PositionNumber.ToString(),
                OrderReferences = null,
                ProductCode = transactionLine.ItemId,
                ProductDescription = transactionLine.ItemCaption,
                Quantity = GetPositiveRoundedNumber(transactionLine.Quantity, amountDecimalPlaces),
                UnitOfMeasure = unit,
                UnitPrice = GetPositiveRoundedNumber(GetUnitPrice(transactionLine), amountDecimalPlaces),
                Description = transactionLine.ItemCaption,
                ProductSerialNumber = new string[] { transactionLine.ItemSerialNumber },
                Item = GetPositiveRoundedNumber(transactionLine.NetValue, amountDecimalPlaces),
                ItemElementName = ItemChoiceType5.CreditAmount,
                Tax = new MovementTax
                {
                    TaxType = SAFTPTMovementTaxType.IVA,
                    TaxCountryRegion = region,
                    TaxCode = GetTaxCode(transactionLine.Vat.VatIdentification),
                    TaxPercentage = GetPositiveRoundedNumber(transactionLine.Vat.VatPercent, amountDecimalPlaces)
                },
                TaxExemptionReason = GetTaxExemptionReason(transactionLine.Vat.VatIdentification),
                TaxExemptionCode = GetTaxExemptionCode(transactionLine.Vat.VatIdentification),
                SettlementAmount = decimal.Zero,
                SettlementAmountSpecified = false,
                CustomsInformation = null
            };

            result.Add(stockMovementLine);
        }

        return result.ToArray();
    }

    /// <summary>
    /// Builds the invoice header fields; lines and totals are attached by MapSalesInvoices
    /// afterwards.
    /// </summary>
    private SourceDocumentsSalesInvoicesInvoice MapInvoice(SaftCashTransaction cashTransaction, SaftDocument saftDocument, ShippingPointStructure shippingFromAddress, int cashVatSchema, InvoiceType invoiceType)
    {
        var partnerData = GetPartnerData(saftDocument, cashTransaction.DocumentPartnerId);

        // Status comes from MapDocumentStatus; Period counts months from the fiscal year start,
        // and the self-billing and third-party indicators are fixed at "0".
        var invoice = new SourceDocumentsSalesInvoicesInvoice()
        {
            DocumentStatus = MapDocumentStatus(cashTransaction),
            Period         = MapPeriod(saftDocument.GeneralInfo, cashTransaction.BookDate).ToString(),
            InvoiceDate    = cashTransaction.BookDate.Date, 
            InvoiceType    = invoiceType,
            SpecialRegimes = new SpecialRegimes
            {
                SelfBillingIndicator      = "0",
                CashVATSchemeIndicator    = cashVatSchema.ToString(),
                ThirdPartiesBillingIndicator = "0"
            },
            SourceID         = cashTransaction.DocumentUserId,
            EACCode          = null,
            SystemEntryDate  = TruncateMilliseconds(cashTransaction.SystemEntryDate ?? cashTransaction.BookDate),
            TransactionID    = null,
            CustomerID       = partnerData.PartnerId,
            ShipTo           = null,
            ShipFrom         = null,
            MovementEndTime  = DateTime.MinValue,
            MovementEndTimeSpecified = false,
            MovementStartTime= DateTime.MinValue,
            MovementStartTimeSpecified = false,
            WithholdingTax   = null, 
        };

        // For delivery documents ShipTo is the partner's delivery address with no billing
        // fallback, so a partner without one gets Unknown placeholders.
        if (cashTransaction.ServiceType == "DeliveryByOperator")
        {
            invoice.ShipTo = new ShippingPointStructure
            {
                DeliveryID          = null,
                DeliveryDate        = DateTime.MinValue,
                DeliveryDateSpecified = false,
                WarehouseID         = null,
                LocationID          = null,
                Address             = MapCustomerAddress(partnerData.DeliveryAddress),
            };

            // The same ShippingPointStructure instance is assigned to every delivery invoice, so a
            // change to it through one invoice shows on all.
            invoice.ShipFrom = shippingFromAddress;
        }

        MapAdditionalInvoiceFields(invoice, cashTransaction, saftDocument);

        return invoice;
    }

    /// <summary>
    /// Nets positive and negative Item and Booking lines into one set of totals and attaches a
    /// payment entry per payment.
    /// </summary>
    private static SourceDocumentsSalesInvoicesInvoiceDocumentTotals MapInvoiceDocumentTotals(List<SaftCashTransactionLine> lines, List<SaftPayment> payments, DateTime bookDate, int amountDecimalPlaces)
    {
        var paymentMethods = new List<PaymentMethod>(MapPaymentMethods(payments, bookDate, amountDecimalPlaces));
        var totals = new SourceDocumentsSalesInvoicesInvoiceDocumentTotals { Settlement = null, Currency = MapCurrency(payments) };

        decimal tax = 0, net = 0, gross = 0;
        // First pass adds lines with positive gross; lines with a gross of exactly zero are
        // skipped by both passes.
        foreach (var line in lines.Where(l => l.Type is DocumentPositionType.Item or DocumentPositionType.Booking))
        {
            if (line.GrossValue > 0)
            {
                tax += GetPositiveRoundedNumber(line.Vat.TaxValue, amountDecimalPlaces);
                net += GetPositiveRoundedNumber(line.NetValue, amountDecimalPlaces);
                gross += GetPositiveRoundedNumber(line.GrossValue, amountDecimalPlaces);
            }
        }
        
        // Second pass subtracts the absolute values of negative-gross lines, e.g. +10.00 and -4.00
        // give a gross of 6.00. Every counted line needs a Vat.
        foreach (var line in lines.Where(l => l.Type is DocumentPositionType.Item or DocumentPositionType.Booking))
        {
            if (line.GrossValue < 0)
            {
                tax -= GetPositiveRoundedNumber(line.Vat.TaxValue, amountDecimalPlaces);
                net -= GetPositiveRoundedNumber(line.NetValue, amountDecimalPlaces);
                gross -= GetPositiveRoundedNumber(line.GrossValue, amountDecimalPlaces);
            }
        }

        // The final absolute value means returns larger than sales still give positive totals:
        // +3.00 and -5.00 yield 2.00.
        totals.TaxPayable = GetPositiveRoundedNumber(tax, amountDecimalPlaces);
        totals.NetTotal = GetPositiveRoundedNumber(net, amountDecimalPlaces);
        totals.GrossTotal = GetPositiveRoundedNumber(gross, amountDecimalPlaces);

        totals.Payment = paymentMethods.ToArray();
        return totals;
    }

    /// <summary>
    /// Item lines come first and are numbered 1 to n; booking lines continue from n + 1, so two
    /// items and one booking give "1", "2", "3".
    /// </summary>
    private static SourceDocumentsSalesInvoicesInvoiceLine[] MapTransactionLines(List<SaftCashTransactionLine> lines, HashSet<int> vatIdentifiers, DateTime taxDate, string region, bool isPurchase, bool isReturn, int amountDecimalPlaces)
    {
        var result = new List<SourceDocumentsSalesInvoicesInvoiceLine>();

        var positionNumber = MapItemTransactionLines(lines, vatIdentifiers, taxDate, region, isPurchase, isReturn, amountDecimalPlaces, result);
        MapBookingTransactionLines(lines, vatIdentifiers, taxDate, region, isPurchase, isReturn, amountDecimalPlaces, positionNumber, result);

        return result.ToArray();
    }

    /// <summary>
    /// Returns the last item line number so booking lines can continue from it.
    /// </summary>
    private static int MapItemTransactionLines(List<SaftCashTransactionLine> lines, HashSet<int> vatIdentifiers, DateTime taxDate, string region, bool isPurchase, bool isReturn, int amountDecimalPlaces, List<SourceDocumentsSalesInvoicesInvoiceLine> result)
    {
        var positionNumber = 0;
        string unit = default;
        foreach (var transactionLine in lines.Where(l => l.Type.In(DocumentPositionType.Item)))
        {
            vatIdentifiers.Add(transactionLine.Vat.VatIdentification);

            transactionLine.QuantityUnitIsoCode!.GetValueOrDefault().TryGetIsoCodeAllCaps(out unit);

            positionNumber++;
            var invoiceLine = new SourceDocumentsSalesInvoicesInvoiceLine
            {
                LineNumber                  = positionNumber.ToString(),
                OrderReferences             = null, // we do have some order references, but they are different
                ProductCode                 = transactionLine.ItemId,
                ProductDescription          = transactionLine.ItemCaption,
                Quantity                    = GetPositiveRoundedNumber(transactionLine.Quantity, amountDecimalPlaces),
                UnitOfMeasure               = unit,
                TaxBase                     = decimal.Zero,
                TaxBaseSpecified            = false,
                TaxPointDate                = transactionLine.AccountingDate.HasValue ? TruncateMilliseconds(transactionLine.AccountingDate.Value) : taxDate,
                References                  =  _CreatePositionReferences(transactionLine),
                Description                 = transactionLine.ItemCaption,
                ProductSerialNumber         = new string[] { transactionLine.ItemSerialNumber },
                Tax                         = GetTax(transactionLine, region, amountDecimalPlaces),
                TaxExemptionReason          = GetTaxExemptionReason(transactionLine.Vat.VatIdentification),
                TaxExemptionCode            = GetTaxExemptionCode(transactionLine.Vat.VatIdentification),
                SettlementAmount            = decimal.Zero,
                SettlementAmountSpecified   = false,
                CustomsInformation          = null,
                Item                        = GetPositiveRoundedNumber(transactionLine.NetValue, amountDecimalPlaces),
            };

            // A line goes to the debit side when the document is a purchase, the invoice is
            // cancelled or its own net value is negative; MapSalesInvoices always passes false for
            // isPurchase.
            var isReverse = transactionLine.NetValue < decimal.Zero;
            invoiceLine.ItemElementName = (isPurchase || isReturn || isReverse) ? ItemChoiceType2.DebitAmount : ItemChoiceType2.CreditAmount;
            invoiceLine.UnitPrice = GetPositiveRoundedNumber(GetUnitPrice(transactionLine), amountDecimalPlaces);

            // A discount is reported as the gap between unit price and line net, both already
            // positive and rounded.
            if (transactionLine.HasDiscount)
            {
                invoiceLine.SettlementAmount = GetPositiveRoundedNumber(invoiceLine.UnitPrice - invoiceLine.Item, amountDecimalPlaces);
                invoiceLine.SettlementAmountSpecified = true;
            }

            result.Add(invoiceLine);
        }

        return positionNumber;
    }

    /// <summary>
    /// Booking positions become single-unit lines with unit "UN"; they need a Vat and carry no
    /// serial number or discount settlement.
    /// </summary>
    private static void MapBookingTransactionLines(List<SaftCashTransactionLine> lines, HashSet<int> vatIdentifiers, DateTime taxDate, string region, bool isPurchase, bool isReturn, int amountDecimalPlaces, int positionNumber, List<SourceDocumentsSalesInvoicesInvoiceLine> result)
    {
        int currentPositionNumber = positionNumber;
        foreach (var transactionLine in lines.Where(l => l.Type.In(DocumentPositionType.Booking)))
        {
            vatIdentifiers.Add(transactionLine.Vat.VatIdentification);

            var defaultUnit = "UN";
            currentPositionNumber++;
            var invoiceLine = new SourceDocumentsSalesInvoicesInvoiceLine
            {
                LineNumber                  = currentPositionNumber.ToString(),
                OrderReferences             = null, // we do have some order references, but they are different
                ProductCode                 = transactionLine.ItemId,
                ProductDescription          = transactionLine.ItemCaption,
                Quantity                    = GetPositiveRoundedNumber(decimal.One, amountDecimalPlaces),
                UnitOfMeasure               = defaultUnit,
                TaxBase                     = decimal.Zero,
                TaxBaseSpecified            = false,
                TaxPointDate                = transactionLine.AccountingDate.HasValue ? TruncateMilliseconds(transactionLine.AccountingDate.Value) : taxDate,
                References                  = _CreatePositionReferences(transactionLine),
                Description                 = transactionLine.ItemCaption,
                Tax                         = GetTax(transactionLine, region, amountDecimalPlaces),
                TaxExemptionReason          = GetTaxExemptionReason(transactionLine.Vat.VatIdentification),
                TaxExemptionCode            = GetTaxExemptionCode(transactionLine.Vat.VatIdentification),
                SettlementAmount            = decimal.Zero,
                SettlementAmountSpecified   = false,
                CustomsInformation          = null,
            };

            var isReverse = transactionLine.NetValue < decimal.Zero;
            invoiceLine.Item = GetPositiveRoundedNumber(transactionLine.NetValue, amountDecimalPlaces);
            invoiceLine.ItemElementName = (isPurchase || isReturn || isReverse) ? ItemChoiceType2.DebitAmount : ItemChoiceType2.CreditAmount;
            // The unit price still divides by the line's own quantity in GetUnitPrice, although
            // Quantity is emitted as 1.
            invoiceLine.UnitPrice = GetPositiveRoundedNumber(GetUnitPrice(transactionLine), amountDecimalPlaces);

            result.Add(invoiceLine);
        }
    }

    /// <summary>
    /// The status date is SystemEntryDate when present, otherwise BookDate, with milliseconds cut.
    /// </summary>
    private static SourceDocumentsSalesInvoicesInvoiceDocumentStatus MapDocumentStatus(SaftCashTransaction cashTransaction)
    {
        DateTimeOffset systemDate = cashTransaction.BookDate;
        if (cashTransaction.SystemEntryDate.HasValue)
        {
            systemDate = cashTransaction.SystemEntryDate.Value;
        }

        var documentStatus = new SourceDocumentsSalesInvoicesInvoiceDocumentStatus
        {
            InvoiceStatus     = MapInvoiceStatus(cashTransaction),
            InvoiceStatusDate = TruncateMilliseconds(systemDate),
            Reason            = null, // no information about this
            SourceID          = cashTransaction.DocumentUserId,
            SourceBilling     = SAFTPTSourceBilling.P,
        };

        return documentStatus;
    }

    /// <summary>
    /// Only a return caused by user mistake cancels the invoice (A); every other document, returns
    /// for other reasons included, is normal (N).
    /// </summary>
    private static InvoiceStatus MapInvoiceStatus(SaftCashTransaction cashTransaction)
    {
        if (IsUserMistakeReturn(cashTransaction))
        {
            return InvoiceStatus.A;
        }

        return InvoiceStatus.N;
    }

    /// <summary>
    /// Document IDs store '_' where SAF-T numbering uses '/', e.g. "FT A_12" becomes "FT A/12".
    /// GetAdditionalProperty throws if ATCUD, Hash or HashControl is absent from the document's
    /// fields.
    /// </summary>
    protected virtual void MapAdditionalInvoiceFields(SourceDocumentsSalesInvoicesInvoice invoice, SaftCashTransaction cashTransaction, SaftDocument saftDocument)
    {
        invoice.InvoiceNo = cashTransaction.DocumentId.Replace('_', '/');
        invoice.ATCUD = GetAdditionalProperty(saftDocument, cashTransaction.DocumentGuid, PortugalDocumentAdditionalFields.ATCUD);
        invoice.Hash = GetAdditionalProperty(saftDocument, cashTransaction.DocumentGuid, PortugalDocumentAdditionalFields.Hash);
        invoice.HashControl = GetAdditionalProperty(saftDocument, cashTransaction.DocumentGuid, PortugalDocumentAdditionalFields.HashControl);
    }

    /// <summary>
    /// Same numbering and control fields as invoices, written to the stock movement.
    /// </summary>
    protected virtual void MapAdditionalMovementOfGoodsFields(SourceDocumentsMovementOfGoodsStockMovement stockMovement, SaftCashTransaction cashTransaction, SaftDocument saftDocument)
    {
        stockMovement.DocumentNumber = cashTransaction.DocumentId.Replace('_', '/');
        stockMovement.ATCUD = GetAdditionalProperty(saftDocument, cashTransaction.DocumentGuid, PortugalDocumentAdditionalFields.ATCUD);
        stockMovement.Hash = GetAdditionalProperty(saftDocument, cashTransaction.DocumentGuid, PortugalDocumentAdditionalFields.Hash);
        stockMovement.HashControl = GetAdditionalProperty(saftDocument, cashTransaction.DocumentGuid, PortugalDocumentAdditionalFields.HashControl);
    }

    /// <summary>
    /// Same numbering and control fields as invoices, written to the work document.
    /// </summary>
    protected virtual void MapAdditionalWorkingDocumentsFields(SourceDocumentsWorkingDocumentsWorkDocument workDocument, SaftCashTransaction cashTransaction, SaftDocument saftDocument)
    {
        workDocument.DocumentNumber = cashTransaction.DocumentId.Replace('_', '/');
        workDocument.ATCUD = GetAdditionalProperty(saftDocument, cashTransaction.DocumentGuid, PortugalDocumentAdditionalFields.ATCUD);
        workDocument.Hash = GetAdditionalProperty(saftDocument, cashTransaction.DocumentGuid, PortugalDocumentAdditionalFields.Hash);
        workDocument.HashControl = GetAdditionalProperty(saftDocument, cashTransaction.DocumentGuid, PortugalDocumentAdditionalFields.HashControl);
    }

    /// <summary>
    /// Sets the reference that MapPaymentDocuments then passes to every payment line as
    /// OriginatingON; payments take no hash fields.
    /// </summary>
    protected virtual void MapAdditionalPaymentDocumentsFields(SourceDocumentsPaymentsPayment payment, SaftCashTransaction cashTransaction, SaftDocument saftDocument)
    {
        payment.PaymentRefNo = cashTransaction.DocumentId.Replace('_', '/');
        payment.ATCUD = GetAdditionalProperty(saftDocument, cashTransaction.DocumentGuid, PortugalDocumentAdditionalFields.ATCUD);
    }

    /// <summary>
    /// One entry per payment; the date is the payment's CreateDate, else the document book date,
    /// and the amount is made positive and rounded.
    /// </summary>
    private static PaymentMethod[] MapPaymentMethods(List<SaftPayment> payments, DateTime bookDate, int amountDecimalPlaces)
    {
        var paymentMethods = new List<PaymentMethod>();
        foreach (var payment in payments)
        {
            var paymentMethod = new PaymentMethod
            {
                PaymentMechanism = MapPaymentMechanism(payment.PaymentType.GetValueOrDefault()),
                PaymentDate = payment.CreateDate?.Date ?? bookDate.Date,
                PaymentAmount = GetPositiveRoundedNumber(payment.Amount, amountDecimalPlaces),
                PaymentMechanismSpecified = true,
            };

            paymentMethods.Add(paymentMethod);
        }

        return paymentMethods.ToArray();
    }

    /// <summary>
    /// Several source types share a mechanism code; any type not listed falls back to NU.
    /// </summary>
    private static PaymentMechanism MapPaymentMechanism(PaymentType paymentType)
    {
        switch (paymentType)
        {
            case PaymentType.Cash: return PaymentMechanism.CD;
            case PaymentType.Card: return PaymentMechanism.CC;
            case PaymentType.Cheque: return PaymentMechanism.CO;
            case PaymentType.VoucherValue: return PaymentMechanism.MB;
            case PaymentType.BonusCard: return PaymentMechanism.CS;
            case PaymentType.Bon: return PaymentMechanism.OU;
            case PaymentType.OtherBonus: return PaymentMechanism.OU;
            case PaymentType.Coupon: return PaymentMechanism.OU;
            case PaymentType.BankTransfer: return PaymentMechanism.TB;
            case PaymentType.Credit: return PaymentMechanism.DE;
            case PaymentType.Debit: return PaymentMechanism.DE;
            case PaymentType.Debt: return PaymentMechanism.CH;
            case PaymentType.Other: return PaymentMechanism.CS;
            default: return PaymentMechanism.NU;
        }
    }

    /// <summary>
    /// Returns the month number within the fiscal year. With a March start, March gives 1, May
    /// gives 5 - 3 + 1 = 3 and January gives 12 - 3 + 1 + 1 = 11; with a January start, January is
    /// 1 and December is 12.
    /// </summary>
    private static int MapPeriod(SaftGeneralInfo saftGeneralInfo, DateTimeOffset bookDate)
    {
        var fiscalYearStartMonth = saftGeneralInfo.FiscalYearStartMonth;
        var currentMonth = bookDate.Month;
        if (currentMonth == fiscalYearStartMonth)
        {
            return 1;
        }

        if (currentMonth > fiscalYearStartMonth)
        {
            return (bookDate.Month - fiscalYearStartMonth) + 1;
        }

        // Current month is smaller that the fiscal year month: Jan (1) < Mar (3)
        return (12 - fiscalYearStartMonth ) + currentMonth + 1;
    }

    /// <summary>
    /// Builds a normal IVA tax element from the line's Vat; the line must have a Vat.
    /// </summary>
    private static Tax GetTax(SaftCashTransactionLine line, string region, int amountDecimalPlaces)
    {
        var tax = new Tax
        {
            TaxType              = TaxType.IVA,
            TaxCountryRegion     = region,
            TaxCode              = GetTaxCode(line.Vat.VatIdentification),
            Item                 = GetPositiveRoundedNumber(line.Vat.VatPercent, amountDecimalPlaces),
            ItemElementName      = ItemChoiceType3.TaxPercentage
        };

        return tax;
    }

    /// <summary>
    /// Returns null for a null list, otherwise only delivery-type addresses.
    /// </summary>
    private static AddressStructure[] MapSupplierShippingAddresses(List<SaftAddress> addresses)
    {
        if (addresses == null)
        {
            return null;
        }

        return addresses
            .Where(a => a.AddressType == AddressType.DeliveryAddress)
            .Select(a => MapAddress(a))
            .ToArray();
    }

    /// <summary>
    /// Returns null for a null address; hardcodePT forces country PT, used for the company address,
    /// and all other countries are converted with GetIsoAlpha2Code.
    /// </summary>
    private static AddressStructure MapAddress(SaftAddress address, bool hardcodePT = false)
    {
        if (address == null)
        {
            return null;
        }

        var result = new AddressStructure
        {
            BuildingNumber = null, // number is already in address
            StreetName     = address.Street,
            AddressDetail  = GetAddressDetails(address),
            City           = address.City,
            PostalCode     = address.PostalCode,
            Region         = null,
            Country        = hardcodePT ? "PT" : CultureInfo.GetIsoAlpha2Code(address.CountryCode, string.Empty),
        };

        return result;
    }

    /// <summary>
    /// No null guard: GetAddressDetails reads the address at once, so a null store address throws
    /// NullReferenceException.
    /// </summary>
    private static ShippingPointStructure MapShippingAddress(SaftAddress address)
    {
        var result = new ShippingPointStructure()
        {
            DeliveryID                = null,
            DeliveryDate              = DateTime.MinValue,
            DeliveryDateSpecified     = false,
            WarehouseID               = null,
            LocationID                = null,
            Address                   = new CustomerAddressStructure()
            {
                AddressDetail = GetAddressDetails(address),
                City = address.City,
                PostalCode = address.PostalCode,
                Country = CultureInfo.GetIsoAlpha2Code(address.CountryCode, string.Empty),
                StreetName = address.Street
            }
        };

        return result;
    }

    /// <summary>
    /// Filters delivery addresses; a null list throws in LINQ rather than returning null.
    /// </summary>
    private static CustomerAddressStructure[] MapCustomerShipToAddresses(List<SaftAddress> addresses)
    {
        return addresses
            .Where(a => a.AddressType == AddressType.DeliveryAddress)
            .Select(a => MapCustomerAddress(a))
            .ToArray();
    }

    /// <summary>
    /// Never returns null: blank detail, city, postal code or country becomes Unknown, StreetName
    /// is copied as is, and a null address yields an all-placeholder structure with no street.
    /// </summary>
    private static CustomerAddressStructure MapCustomerAddress(SaftAddress address)
    {
        CustomerAddressStructure customerAddressStructure = null;
        if (address != null)
        {
            var addressDetail = GetAddressDetails(address);
            var country = CultureInfo.GetIsoAlpha2Code(address?.CountryCode, string.Empty);
            customerAddressStructure = new CustomerAddressStructure
            {
                BuildingNumber = null,
                StreetName = address?.Street,
                AddressDetail = string.IsNullOrWhiteSpace(addressDetail)? Unknown : addressDetail,
                City = string.IsNullOrWhiteSpace(address?.City) ? Unknown : address?.City,
                PostalCode = string.IsNullOrWhiteSpace(address?.PostalCode) ? Unknown : address?.PostalCode,
                Region = null,
                Country = string.IsNullOrWhiteSpace(country) ? Unknown : country,
            };
        }
        else
        {
            customerAddressStructure = new CustomerAddressStructure
            {
                BuildingNumber = null,
                StreetName = null,
                AddressDetail = Unknown,
                City = Unknown,
                PostalCode = Unknown,
                Region = null,
                Country = Unknown,
            };
        }

        return customerAddressStructure;
    }

    /// <summary>
    /// Reports foreign currency only when some payment is not in EUR; a payment with a null
    /// currency code counts as foreign.
    /// </summary>
    private static Currency MapCurrency(List<SaftPayment> payments)
    {
        Currency currency = null;
        var foreignPayments = payments.Where(p => p.CurrencyIsoCode != "EUR").ToList();
        if (foreignPayments != null && foreignPayments.Count > 0)
        {
            // CurrencyAmount sums the raw amounts of all foreign payments, e.g. 5 and 7 give 12,
            // while code and exchange rate come from the first foreign payment only.
            currency = new Currency
            {
                CurrencyAmount = foreignPayments.Sum(p => p.Amount),
                CurrencyCode = foreignPayments.First().CurrencyIsoCode,
                ExchangeRate = foreignPayments.First().ForeignAmountExchangeRate,
            };
        }

        return currency;
    }

    /// <summary>
    /// The code is the first three characters of the exemption caption; a caption shorter than
    /// three characters makes Substring throw ArgumentOutOfRangeException.
    /// </summary>
    private static string GetTaxExemptionCode(int vatIdentification)
    {
        var taxExemptionReason = GetTaxExemptionReason(vatIdentification);
        if (string.IsNullOrWhiteSpace(taxExemptionReason))
        {
            return null;
        }

        return taxExemptionReason.Substring(0, 3);
    }

    /// <summary>
    /// Returns the definition's caption only for rates of zero or less; unknown IDs and positive
    /// rates give null, which also suppresses the exemption code.
    /// </summary>
    private static string GetTaxExemptionReason(int vatIdentification)
    {
        var vat = PortugalValidation.SupportedVatDefinitions.Where(v => v.VatIdentification == vatIdentification).FirstOrDefault();
        if (vat == null)
        {
            return null;
        }

        if (vat.VatPercent > decimal.Zero)
        {
            return null;
        }

        return vat.Caption;
    }

    /// <summary>
    /// Shared by the invoice, movement, work and payment status mappers: only a return reason of
    /// UserMistake marks a document cancelled.
    /// </summary>
    private static bool IsUserMistakeReturn(SaftCashTransaction cashTransaction)
    {
        return cashTransaction.DocumentReferenceReturnReasonType.HasValue
                                  && cashTransaction.DocumentReferenceReturnReasonType.Value == ReturnReasonType.UserMistake;
    }

    /// <summary>
    /// Same ID groups as GetTaxDescription; every other identification, including 99, is treated as
    /// exempt (ISE).
    /// </summary>
    private static string GetTaxCode(int vatIdentification)
    {
        return vatIdentification.In(1, 11, 21) ? "NOR"
            : vatIdentification.In(2, 12, 22) ? "RED"
            : vatIdentification.In(6, 16, 26) ? "INT"
            : "ISE";
    }

    /// <summary>
    /// Takes the clock time without its offset and removes the millisecond part, e.g. 10:15:30.250
    /// becomes 10:15:30; ticks finer than a millisecond are kept.
    /// </summary>
    private static DateTime TruncateMilliseconds(DateTimeOffset date)
    {
        return date.DateTime.AddMilliseconds(-date.Millisecond);
    }

    /// <summary>
    /// Reads one additional field as text; First throws InvalidOperationException when the key is
    /// missing, and a null value fails on ToString.
    /// </summary>
    private static string GetAdditionalProperty(SaftDocument saftDocument, Guid documentGuid, string key)
    {
        return saftDocument
            .ResponseAdditionalFields[documentGuid]
            .Where(af => af.Key == key)
            .Select(af => af.Value.ToString())
            .First();
    }

    /// <summary>
    /// The ID equals EndUser so documents mapped through GetPartnerData without a partner point at
    /// this customer; billing and ship-to get separate placeholder addresses.
    /// </summary>
    private static Customer CreateUnknownCustomer()
    {
        var endUserCustomer = new Customer
        {
            CustomerID = EndUser,
            AccountID = Unknown,
            CustomerTaxID = EndUserTaxId,
            CompanyName = Unknown,
            Contact = null,
            Telephone = null,
            Fax = null,
            Email = null,
            Website = null,
            SelfBillingIndicator = "0",

            ShipToAddress = new [] { MapCustomerAddress(null) }
        };

        endUserCustomer.BillingAddress = MapCustomerAddress(null);
        return endUserCustomer;
    }

    /// <summary>
    /// Blank or null partner IDs yield EndUser with no addresses; otherwise the partner's first
    /// delivery address and its billing address are taken, and the ID must exist in Partners.
    /// </summary>
    private static PartnerData GetPartnerData(SaftDocument saftDocument, string documentPartnerId)
    {
        var data = new PartnerData 
        { 
            PartnerId = EndUser,
            IsBusiness = false,
            DeliveryAddress = null,
            BillingAddress = null
        };

        if (string.IsNullOrWhiteSpace(documentPartnerId))
        {
            return data;
        }

        var partner = saftDocument.Partners[documentPartnerId];
        data.DeliveryAddress = partner.Addresses.Where(a => a.AddressType == AddressType.DeliveryAddress).FirstOrDefault();
        data.BillingAddress = partner.GetBillingAddressOrDefault();
        data.IsBusiness = partner.IsBusiness ?? false;
        data.PartnerId = documentPartnerId;

        return data;
    }

    /// <summary>
    /// Multiplying by 1.0000000000m raises the scale so Math.Round leaves exactly the configured
    /// decimals (up to ten), e.g. 2 with two places gives 2.00; midpoints round away from zero, so
    /// -1.005 becomes 1.01.
    /// </summary>
    private static decimal GetPositiveRoundedNumber(decimal value, int amountDecimalPlaces)
    {
        return Math.Round(Math.Abs(value) * 1.0000000000m, amountDecimalPlaces, MidpointRounding.AwayFromZero);
    }

    /// <summary>
    /// Joins street and number with a space, or returns the street alone when there is no number;
    /// the address must not be null.
    /// </summary>
    private static string GetAddressDetails(SaftAddress address)
    {
        if (string.IsNullOrWhiteSpace(address.StreetNumber))
        {
            return address.Street;
        }

        return address.Street + " " + address.StreetNumber;
    }

    /// <summary>
    /// Uses BaseNetValue, falling back to NetValue only when the base is zero and the line has no
    /// discount, divided by quantity with zero treated as one, e.g. net 9.00 over quantity 3 gives
    /// 3.00.
    /// </summary>
    private static decimal GetUnitPrice(SaftCashTransactionLine transactionLine)
    {
        if (transactionLine == null) { return decimal.Zero; }

        decimal value = transactionLine.BaseNetValue;
        if (value == decimal.Zero && transactionLine.HasDiscount == false)
        {
            value = transactionLine.NetValue;
        }

        var qtd = transactionLine.Quantity;
        if (qtd == decimal.Zero)
        {
            qtd = 1.00000m;
        }

        return value / qtd;
    }

    /// <summary>
    /// Holds the partner values the source-document mappers need, so partnerless documents and real
    /// partners share one shape.
    /// </summary>
    private class PartnerData
    {
        public string PartnerId { get; set; }
        public bool IsBusiness { get; set; }
        public SaftAddress DeliveryAddress { get; set; }
        public SaftAddress BillingAddress { get; set; }

        public bool HasDeliveryAddress
        {
            get { return this.DeliveryAddress != null; }
        }
    }

    /// <summary>
    /// Prefers the position-level reference and takes the cancellation flag from the same level; a
    /// single reference is returned only for a cancelling generic reference, carrying its return
    /// reason text and document ID, otherwise null.
    /// </summary>
    private static References[] _CreatePositionReferences(global::NorleZo.Fiscalisation.Implementation.Saft.Models.SaftCashTransactionLine line)
    {
        global::NorleZo.Fiscalisation.Implementation.Saft.Models.SaftDocumentReference reference = line.PositionReference ?? line.DocumentReference;
        bool isCancellation = line.PositionReference is not null ? line.CancellationPosition : line.CancellationDocument;

        if (reference is not null && isCancellation && reference.ReferenceType == SaftReferenceType.GenericReference)
        {
            return new[] { new References { Reason = reference.ReturnReasonText, Reference = reference.DocumentId } };
        }

        return null;
    }
}
}
