/*
 * Checks a SAF-T style AuditFile model against a fixed set of rules and gathers every finding into
 * one list of ValidationError instead of stopping at the first problem. There are three entry
 * points: a zip stream, a dictionary of already parsed files, or a single AuditFile. The first two
 * both end up in ValidateAuditFileObject, which walks Header, MasterFiles and SourceDocuments in
 * that order. Each private checker gets the shared error list and the file name and adds its
 * results through the extension checks on that list. Allowed codes are kept in static read-only
 * sets. A missing MasterFiles or SourceDocuments section ends the walk for that file.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using NorleZo.Common.Validation;
using NorleZo.Fiscalisation.Implementation.Saft.Helpers;
using NorleZo.Fiscalisation.Model;

namespace NorleZo.Fiscalisation.Implementation.Portugal.Saft;

/// <summary>
/// Keeps no per-call state. Results travel only through the errors list that the caller passes
/// down, and the static sets below are only read.
/// </summary>
public static class PortugalSaftValidator
{
    /// <summary>
    /// Sentinel value with two jobs. Customer AccountID is required to equal it, and an address
    /// Country equal to it is exempt from the two-character length rule.
    /// </summary>
    private const string Unknown = "Desconhecido";
    
    /// <summary>
    /// Accepted Header.TaxAccountingBasis values. Any enum member not listed here is reported by
    /// ValidateHeader.
    /// </summary>
    private static readonly HashSet<TaxAccountingBasis> _allowedTaxAccountingBasis = new HashSet<TaxAccountingBasis>
    {
        TaxAccountingBasis.F,
        TaxAccountingBasis.R
    };
    /// <summary>
    /// Accepted InvoiceStatus values for sales invoices. Membership is tested with Contains, so
    /// adding a member here is the only change needed to accept it.
    /// </summary>
    private static readonly HashSet<InvoiceStatus> _allowedInvoiceStatuses = new HashSet<InvoiceStatus>
    {
        InvoiceStatus.N,
        InvoiceStatus.A,
    };
    /// <summary>
    /// Invoice types accepted by ValidateSourceDocumentsSalesInvoices. A type outside this set is
    /// reported but does not stop the remaining checks on that invoice.
    /// </summary>
    private static readonly HashSet<InvoiceType> _allowedInvoiceTypes = new HashSet<InvoiceType>
    {
        InvoiceType.FT,
        InvoiceType.FR,
        InvoiceType.FS,
        InvoiceType.NC,
    };
    
    /// <summary>
    /// Payment mechanisms accepted by ValidatePaymentMethods. The set is shared by invoice payment
    /// totals and by the Payments section.
    /// </summary>
    private static readonly HashSet<PaymentMechanism> _allowedPaymentMechanism = new HashSet<PaymentMechanism>
    {
        PaymentMechanism.CD,
        PaymentMechanism.CC,
        PaymentMechanism.CO,
        PaymentMechanism.MB,
        PaymentMechanism.CS,
        PaymentMechanism.OU,
        PaymentMechanism.TB,
        PaymentMechanism.DE,
        PaymentMechanism.CH,
        PaymentMechanism.NU,
    };
    
    /// <summary>
    /// Exact, case-sensitive TaxCountryRegion strings accepted on invoice, stock movement, work
    /// document and payment lines. "pt" or "PT " would be reported.
    /// </summary>
    private static readonly HashSet<string> _allowedRegions = new()
    {
        "PT",
        "PT-AC",
        "PT-MA",
    };
    
    /// <summary>
    /// Accepted MovementStatus values for stock movement documents.
    /// </summary>
    private static readonly HashSet<MovementStatus> _allowedMovementStatuses = new HashSet<MovementStatus>
    {
        MovementStatus.N,
        MovementStatus.A,
    };


    /// <summary>
    /// Accepted WorkStatus values for working documents.
    /// </summary>
    private static readonly HashSet<WorkStatus> _allowedWorkStatuses = new HashSet<WorkStatus>
    {
        WorkStatus.N,
        WorkStatus.A,
    };
    
    /// <summary>
    /// Accepted WorkType values for working documents.
    /// </summary>
    private static readonly HashSet<WorkType> _allowedWorkTypes = new HashSet<WorkType>
    {
        WorkType.CM,
        WorkType.NE,
        WorkType.OU,
        WorkType.PF,
    };

    /// <summary>
    /// Validates one parsed file and returns a new list that holds only this file's findings.
    /// fileName is attached to each finding so merged lists can still be traced back to a file.
    /// </summary>
    public static List<ValidationError> ValidateAuditFileObject(AuditFile auditFile, TimeZoneInfo timeZoneInfo, string fileName = null)
    {
        // A null time zone throws before any check runs, so the caller gets an exception rather
        // than a validation finding.
        if (timeZoneInfo == null)
            throw new ArgumentNullException(nameof(timeZoneInfo));

        var errors = new List<ValidationError>();
        // A null audit file yields a list holding just that failure, because nothing below can be
        // reached without it.
        if(!errors.ValidateIsNotNull(auditFile, nameof(auditFile), fileName)) return errors;
        
        // ValidateHeader handles a null header itself, so the walk continues to MasterFiles even
        // when the header is missing.
        ValidateHeader(errors, auditFile.Header, fileName);
        // Without MasterFiles the method returns here. Header findings are kept, and
        // SourceDocuments is never looked at.
        if (!errors.ValidateIsNotNull(auditFile.MasterFiles, nameof(AuditFile.MasterFiles), fileName)) return errors;

        // Suppliers may be absent without a finding, while Customers and Products are reported
        // when null. The same null is treated differently depending on the section.
        ValidateSuppliers(errors, auditFile.MasterFiles.Supplier, fileName);
        ValidateCustomers(errors, auditFile.MasterFiles.Customer, fileName);
        ValidateProducts(errors, auditFile.MasterFiles.Product, fileName);
        ValidateTaxTable(errors, auditFile.MasterFiles.TaxTable, fileName);
        
        // SourceDocuments is checked only after all master data, so its null check appears after
        // any master data findings in the list.
        if (!errors.ValidateIsNotNull(auditFile.SourceDocuments, nameof(AuditFile.SourceDocuments), fileName)) return errors;
        
        // Each section checker below returns silently when its section or entry array is null or
        // empty, so files without, say, working documents pass untouched.
        ValidateSourceDocumentsSalesInvoices(errors, auditFile.SourceDocuments.SalesInvoices, fileName);
        ValidateSourceDocumentsMovementOfGoods(errors, auditFile.SourceDocuments.MovementOfGoods, fileName);
        ValidateSourceDocumentsWorkingDocuments(errors, auditFile.SourceDocuments.WorkingDocuments, fileName);
        ValidateSourceDocumentsPayments(errors, auditFile.SourceDocuments.Payments, fileName);
        
        return errors;
    }
    

    /// <summary>
    /// Validates a set of parsed files and concatenates their findings in the dictionary's
    /// enumeration order. Each key becomes the fileName in that file's messages.
    /// </summary>
    public static List<ValidationError> ValidateAuditFiles(Dictionary<string, AuditFile> auditFiles, TimeZoneInfo timeZoneInfo, int? numFiles = null)
    {
        var errors = new List<ValidationError>();
        
        // When numFiles is given, the file count must match it exactly. For example, numFiles 2
        // with three entries adds "expected: 2, found: 3". This finding carries an empty file name
        // because it concerns the whole set.
        if (numFiles != null && auditFiles.Keys.Count != numFiles.Value)
        {
            var message = $"Number of audit files wrong, expected: {numFiles.Value}, found: {auditFiles.Keys.Count}.";
            errors.Add(new ValidationError(ErrorLevel.Error, message, ""));
        }
        
        // Per-file validation still runs after a count mismatch, so both kinds of finding are
        // returned together. An empty dictionary never reaches ValidateAuditFileObject, so a null
        // time zone does not throw in that case.
        foreach (var fileName in auditFiles.Keys)
        {
            var auditFile = auditFiles[fileName];
            errors.AddRange(ValidateAuditFileObject(auditFile, timeZoneInfo, fileName));
        }
        
        return errors;
    }

    /// <summary>
    /// Entry point for a zip archive. SaftFileHelper turns the stream into file-name keyed
    /// AuditFile objects, and those are handed on to ValidateAuditFiles.
    /// </summary>
    public static List<ValidationError> ValidateAuditFile(Stream zipStream, TimeZoneInfo timeZoneInfo, int? numFiles = null)
    {
        // Checked here so that a null stream throws before the helper tries to read it.
        if (zipStream == null)
            throw new ArgumentNullException(nameof(zipStream));

        var auditFiles = SaftFileHelper.GetAuditFilesFromZipStream<AuditFile>(zipStream);
        return ValidateAuditFiles(auditFiles, timeZoneInfo, numFiles);
    }

    /// <summary>
    /// Checks that the header's identifying text fields are present and that the accounting basis
    /// is one of the allowed values. A null header records one finding and skips the rest.
    /// </summary>
    private static void ValidateHeader(List<ValidationError> errors, Header header, string fileName)
    {
        if (!errors.ValidateIsNotNull(header, nameof(header), fileName)) return;
        
        errors.ValidateStringIsNotNullOrEmpty(header.AuditFileVersion, nameof(header.AuditFileVersion), fileName);
        errors.ValidateStringIsNotNullOrEmpty(header.CompanyID, nameof(header.CompanyID), fileName);
        errors.ValidateStringIsNotNullOrEmpty(header.TaxRegistrationNumber, nameof(header.TaxRegistrationNumber), fileName);
        // Unlike the string checks, this one is labelled with a fixed sentence rather than the
        // field name.
        errors.ValidateIsTrue(_allowedTaxAccountingBasis.Contains(header.TaxAccountingBasis), "TaxAccountingBasis is allowed type", fileName);
        errors.ValidateStringIsNotNullOrEmpty(header.CompanyName, nameof(header.CompanyName), fileName);
        // The company address is checked under the section label "header", so its messages read
        // like "header City".
        ValidateAddress(errors, header.CompanyAddress, nameof(header), fileName);
        errors.ValidateStringIsNotNullOrEmpty(header.FiscalYear, nameof(header.FiscalYear), fileName);
        errors.ValidateStringIsNotNullOrEmpty(header.TaxEntity, nameof(header.TaxEntity), fileName);
        errors.ValidateStringIsNotNullOrEmpty(header.ProductCompanyTaxID, nameof(header.ProductCompanyTaxID), fileName);
        errors.ValidateStringIsNotNullOrEmpty(header.SoftwareCertificateNumber, nameof(header.SoftwareCertificateNumber), fileName);
        errors.ValidateStringIsNotNullOrEmpty(header.ProductID, nameof(header.ProductID), fileName);
        errors.ValidateStringIsNotNullOrEmpty(header.ProductVersion, nameof(header.ProductVersion), fileName);
    }

    /// <summary>
    /// Each supplier must carry its ids, tax id, company name and a billing address. Every
    /// ship-from address is also checked with the generic address rules.
    /// </summary>
    private static void ValidateSuppliers(List<ValidationError> errors, Supplier[] suppliers, string fileName)
    {
        // A null supplier array is skipped without a finding, unlike customers and products.
        if(suppliers == null) return;
        
        foreach (var supplier in suppliers)
        {
            errors.ValidateStringIsNotNullOrEmpty(supplier.SupplierID, nameof(supplier.SupplierID), fileName);
            errors.ValidateStringIsNotNullOrEmpty(supplier.AccountID, nameof(supplier.AccountID), fileName);
            errors.ValidateStringIsNotNullOrEmpty(supplier.SupplierTaxID, nameof(supplier.SupplierTaxID), fileName);
            errors.ValidateStringIsNotNullOrEmpty(supplier.CompanyName, nameof(supplier.CompanyName), fileName);
            ValidateAddress(errors, supplier.BillingAddress, "BillingAddress", fileName);
            // ShipFromAddress is enumerated directly, so the loop assumes that array is present
            // for every supplier.
            foreach (var address in supplier.ShipFromAddress)
            {
                ValidateAddress(errors, address, "ShipFromAddress", fileName);
            }
        }
    }
    
    /// <summary>
    /// Each customer is checked for ids, tax id, name, a fixed self-billing flag and addresses,
    /// using the customer address rules.
    /// </summary>
    private static void ValidateCustomers(List<ValidationError> errors, Customer[] customers, string fileName)
    {
        if(errors.ValidateIsNotNull(customers, nameof(customers), fileName) == false) return;
        
        foreach (var customer in customers)
        {
            errors.ValidateStringIsNotNullOrEmpty(customer.CustomerID, nameof(customer.CustomerID), fileName);
            errors.ValidateStringIsNotNullOrEmpty(customer.AccountID, nameof(customer.AccountID), fileName);
            // This check passes only when AccountID equals the Unknown constant. Any other
            // non-empty AccountID, such as "C001", is reported.
            errors.ValidateIsTrue(customer.AccountID == Unknown, "AccountID is not Desconhecido", fileName);
            errors.ValidateStringIsNotNullOrEmpty(customer.CustomerTaxID, nameof(customer.CustomerTaxID), fileName);
            errors.ValidateStringIsNotNullOrEmpty(customer.CompanyName, nameof(customer.CompanyName), fileName);
            errors.ValidateStringIsNotNullOrEmpty(customer.SelfBillingIndicator, nameof(customer.SelfBillingIndicator), fileName);
            // The self-billing indicator must be exactly the string "0". Both "1" and " 0" are
            // reported.
            errors.ValidateIsTrue(customer.SelfBillingIndicator == "0", "SelfBillingIndicator is not 0", fileName);
            ValidateCustomerAddress(errors, customer.BillingAddress, "BillingAddress", fileName);
            // Every ship-to address goes through the same rules as the billing address, with its
            // own section label.
            foreach (var address in customer.ShipToAddress)
            {
                ValidateCustomerAddress(errors, address, "ShipToAddress", fileName);
            }
        }
    }
    
    /// <summary>
    /// Every product must have code, description and number code. A null product array is recorded
    /// and ends the product checks.
    /// </summary>
    private static void ValidateProducts(List<ValidationError> errors, Product[] products, string fileName)
    {
        if(errors.ValidateIsNotNull(products, nameof(products), fileName) == false) return;
        
        foreach (var product in products)
        {
            errors.ValidateStringIsNotNullOrEmpty(product.ProductCode, nameof(product.ProductCode), fileName);
            errors.ValidateStringIsNotNullOrEmpty(product.ProductDescription, nameof(product.ProductDescription), fileName);
            errors.ValidateStringIsNotNullOrEmpty(product.ProductNumberCode, nameof(product.ProductNumberCode), fileName);
        }
    }
    
    /// <summary>
    /// Checks each sales invoice and then the section-level count and totals, which are compared
    /// against the per-invoice data.
    /// </summary>
    private static void ValidateSourceDocumentsSalesInvoices(List<ValidationError> errors, SourceDocumentsSalesInvoices sourceDocumentsInvoice, string fileName)
    {
        // The property pattern is true only for a non-null section whose Invoice array is non-null
        // and has at least one element. In every other case the whole section, including its
        // totals, is skipped.
        if(sourceDocumentsInvoice is not { Invoice.Length: > 0 }) return;
        
        foreach (var invoice in sourceDocumentsInvoice.Invoice)
        {
            errors.ValidateStringIsNotNullOrEmpty(invoice.InvoiceNo, nameof(invoice.InvoiceNo), fileName);
            errors.ValidateStringIsNotNullOrEmpty(invoice.ATCUD, nameof(invoice.ATCUD), fileName);
            // The null checks in this loop record a finding but do not guard the member accesses
            // that follow them.
            errors.ValidateIsNotNull(invoice.DocumentStatus, nameof(invoice.DocumentStatus), fileName);
            // The message includes the actual status value, so the report shows which status was
            // rejected.
            errors.ValidateIsTrue(_allowedInvoiceStatuses.Contains(invoice.DocumentStatus.InvoiceStatus), $"{nameof(invoice.DocumentStatus.InvoiceStatus)} is not allowed {invoice.DocumentStatus.InvoiceStatus}", fileName);
            errors.ValidateStringIsNotNullOrEmpty(invoice.Hash, nameof(invoice.Hash), fileName);
            errors.ValidateStringIsNotNullOrEmpty(invoice.HashControl, nameof(invoice.HashControl), fileName);
            // The period must be a month number from 1 to 12. See ValidatePeriod.
            ValidatePeriod(errors, invoice.Period, nameof(sourceDocumentsInvoice.Invoice), fileName);
            errors.ValidateIsTrue(_allowedInvoiceTypes.Contains(invoice.InvoiceType), $"{nameof(invoice.InvoiceType)} is not allowe {invoice.InvoiceType}", fileName);
            errors.ValidateIsNotNull(invoice.SpecialRegimes, nameof(invoice.SpecialRegimes), fileName);
            errors.ValidateStringIsNotNullOrEmpty(invoice.SpecialRegimes.CashVATSchemeIndicator, nameof(invoice.SpecialRegimes.CashVATSchemeIndicator), fileName);
            errors.ValidateStringIsNotNullOrEmpty(invoice.SourceID, nameof(invoice.SourceID), fileName);
            errors.ValidateStringIsNotNullOrEmpty(invoice.CustomerID, nameof(invoice.CustomerID), fileName);
            // Invoices may not carry movement start or end times. The Specified flag must be false
            // for each.
            errors.ValidateIsTrue(invoice.MovementEndTimeSpecified == false, $"{nameof(invoice.MovementEndTimeSpecified)} should be false", fileName);
            errors.ValidateIsTrue(invoice.MovementStartTimeSpecified == false, $"{nameof(invoice.MovementStartTimeSpecified)} should be false", fileName);
            errors.ValidateIsNotNull(invoice.DocumentTotals, nameof(invoice.DocumentTotals), fileName);
            errors.ValidateIsNotNull(invoice.DocumentTotals.Payment, nameof(invoice.DocumentTotals.Payment), fileName);
            // At least one payment entry is required. ValidatePaymentMethods on its own adds
            // nothing for an empty array.
            errors.ValidateIsTrue(invoice.DocumentTotals.Payment.Length != 0, "There are no Payment", fileName);
            ValidatePaymentMethods(errors, invoice.DocumentTotals.Payment, nameof(invoice.DocumentTotals.Payment), fileName);
            // All three totals must be strictly positive, so an invoice whose TaxPayable is 0 is
            // reported.
            errors.ValidateIsTrue(invoice.DocumentTotals.NetTotal > 0, $"{nameof(invoice.DocumentTotals.NetTotal)} should be greater than 0", fileName);
            errors.ValidateIsTrue(invoice.DocumentTotals.GrossTotal > 0, $"{nameof(invoice.DocumentTotals.GrossTotal)} should be greater than 0", fileName);
            errors.ValidateIsTrue(invoice.DocumentTotals.TaxPayable > 0, $"{nameof(invoice.DocumentTotals.TaxPayable)} should be greater than 0", fileName);
            // Currency is optional and is only checked when present.
            ValidateCurrency(errors, invoice.DocumentTotals.Currency, nameof(invoice.DocumentTotals.Currency), fileName);
            // Line checks run per invoice and add their findings after that invoice's header
            // checks.
            ValidateSourceDocumentsSalesInvoicesLines(errors, invoice.Line, fileName);
        }

        // NumberOfEntries is a string compared with the array length turned into text. For 3
        // invoices, "3" passes, while "03" or " 3" fail.
        errors.ValidateIsTrue(sourceDocumentsInvoice.NumberOfEntries == sourceDocumentsInvoice.Invoice.Length.ToString(), $"{nameof(sourceDocumentsInvoice.NumberOfEntries)} should be equal to Length", fileName);
        errors.ValidateIsTrue(sourceDocumentsInvoice.TotalCredit > 0, $"{nameof(sourceDocumentsInvoice.TotalCredit)} should be greater than 0", fileName);
        // Exact equality between the section totals and the summed invoice net totals. For
        // example, TotalDebit 0 plus TotalCredit 150 passes against NetTotals of 100 and 50, while
        // a one-cent rounding gap is reported.
        errors.ValidateIsTrue(sourceDocumentsInvoice.TotalDebit + sourceDocumentsInvoice.TotalCredit == sourceDocumentsInvoice.Invoice.Sum(i => i.DocumentTotals.NetTotal), $"Sum of {nameof(sourceDocumentsInvoice.TotalDebit)} and {nameof(sourceDocumentsInvoice.TotalCredit)} should be equal to sum of DocumentTotals.NetTotal", fileName);
    }

    /// <summary>
    /// Checks each invoice line. Lines must exist and be non-empty, and each line needs product
    /// data, exactly one serial number, tax data from an allowed region, and positive price and
    /// quantity.
    /// </summary>
    private static void ValidateSourceDocumentsSalesInvoicesLines(List<ValidationError> errors, SourceDocumentsSalesInvoicesInvoiceLine[] lines, string fileName)
    {
        // The || short-circuits. A null array records one finding and the length check is never
        // evaluated. An empty array records "Count of lines" and returns before the loop.
        if(errors.ValidateIsNotNull(lines, nameof(lines), fileName) == false
           || errors.ValidateIsTrue(lines.Length > 0, $"Count of lines should be greater than 0", fileName) == false) return;
        
        foreach (var line in lines)
        {
            errors.ValidateStringIsNotNullOrEmpty(line.LineNumber, nameof(line.LineNumber), fileName);
            errors.ValidateStringIsNotNullOrEmpty(line.ProductCode, nameof(line.ProductCode), fileName);
            errors.ValidateStringIsNotNullOrEmpty(line.ProductDescription, nameof(line.ProductDescription), fileName);
            errors.ValidateStringIsNotNullOrEmpty(line.Description, nameof(line.Description), fileName);
            errors.ValidateIsNotNull(line.ProductSerialNumber, nameof(line.ProductSerialNumber), fileName);
            // Exactly one serial number is required. Zero or two entries are both reported.
            errors.ValidateIsTrue(line.ProductSerialNumber.Length == 1, $"{nameof(line.ProductSerialNumber)} should be 1", fileName);
            errors.ValidateIsNotNull(line.Tax, nameof(line.Tax), fileName);
            errors.ValidateStringIsNotNullOrEmpty(line.Tax.TaxCode, nameof(line.Tax.TaxCode), fileName);
            errors.ValidateStringIsNotNullOrEmpty(line.Tax.TaxCountryRegion, nameof(line.Tax.TaxCountryRegion), fileName);
            // Presence and membership are checked separately, so a null region produces two
            // findings.
            errors.ValidateIsTrue(_allowedRegions.Contains(line.Tax.TaxCountryRegion), $"{nameof(line.Tax.TaxCountryRegion)} is not allowed - " + line.Tax.TaxCountryRegion, fileName);
            // Tax.Item may be 0 here, while the line's own Item must be strictly positive.
            errors.ValidateIsTrue(line.Tax.Item >= 0, $"{nameof(line.Tax.Item)} should be greater or equal than 0", fileName);
            errors.ValidateStringIsNotNullOrEmpty(line.UnitOfMeasure, nameof(line.UnitOfMeasure), fileName);
            errors.ValidateIsTrue(line.UnitPrice > 0, $"{nameof(line.UnitPrice)} should be greater than 0", fileName);
            errors.ValidateIsTrue(line.Item > 0, $"{nameof(line.Item)} should be greater than 0", fileName);
            // References are optional per line. The line number is passed so that each reason
            // message can point at its line.
            ValidateReferences(errors, line.LineNumber, line.References);
        }
    }
    
    /// <summary>
    /// Limits each reference Reason to 50 characters. Missing or empty reasons are accepted. A null
    /// or empty references array adds nothing.
    /// </summary>
    private static void ValidateReferences(List<ValidationError> errors, string lineNumber, References[] references)
    {
        if(references == null || references.Length == 0) return;
        foreach (var reference in references)
        {
            // A 50-character reason passes and a 51-character one is reported. The message is
            // prefixed with "LineNr: " and the line number.
            errors.ValidateIsTrue(string.IsNullOrEmpty(reference.Reason) || reference.Reason.Length <= 50, $"LineNr: {lineNumber}: {nameof(references)}.{nameof(reference.Reason)} should be <= 50 characters");
        }
    }

    /// <summary>
    /// Checks each stock movement document and then the section's movement count and issued
    /// quantity against the documents.
    /// </summary>
    private static void ValidateSourceDocumentsMovementOfGoods(List<ValidationError> errors, SourceDocumentsMovementOfGoods sourceDocumentsMovementOfGoods, string fileName)
    {
        // Same pattern as the invoices: a null section, a null StockMovement array or an empty one
        // skips everything, including the section totals.
        if(sourceDocumentsMovementOfGoods is not { StockMovement.Length: > 0 }) return;
        
        foreach (var stockMovement in sourceDocumentsMovementOfGoods.StockMovement)
        {
            errors.ValidateStringIsNotNullOrEmpty(stockMovement.DocumentNumber, nameof(stockMovement.DocumentNumber), fileName);
            errors.ValidateStringIsNotNullOrEmpty(stockMovement.ATCUD, nameof(stockMovement.ATCUD), fileName);
            
            errors.ValidateIsNotNull(stockMovement.DocumentStatus, nameof(stockMovement.DocumentStatus), fileName);
            errors.ValidateIsTrue(_allowedMovementStatuses.Contains(stockMovement.DocumentStatus.MovementStatus), $"{nameof(stockMovement.DocumentStatus.MovementStatus)} is not allowed - {stockMovement.DocumentStatus.MovementStatus}", fileName);
            // Both the status block and the document itself must carry a SourceID.
            errors.ValidateStringIsNotNullOrEmpty(stockMovement.DocumentStatus.SourceID, nameof(stockMovement.DocumentStatus.SourceID), fileName);
            
            errors.ValidateStringIsNotNullOrEmpty(stockMovement.Hash, nameof(stockMovement.Hash), fileName);
            errors.ValidateStringIsNotNullOrEmpty(stockMovement.HashControl, nameof(stockMovement.HashControl), fileName);
            ValidatePeriod(errors, stockMovement.Period, nameof(sourceDocumentsMovementOfGoods.StockMovement), fileName);
            errors.ValidateStringIsNotNullOrEmpty(stockMovement.Item, nameof(stockMovement.Item), fileName);
            errors.ValidateStringIsNotNullOrEmpty(stockMovement.SourceID, nameof(stockMovement.SourceID), fileName);
            // ShipTo is optional. When it is present, its address is validated with the customer
            // address rules.
            if (stockMovement.ShipTo != null) 
            {
                errors.ValidateIsNotNull(stockMovement.ShipTo.Address, nameof(stockMovement.ShipTo.Address), fileName);
                ValidateCustomerAddress(errors, stockMovement.ShipTo.Address, nameof(stockMovement.ShipTo.Address), fileName);
            }
                
            // Only the end time must be unspecified for stock movements. The start time is not
            // checked here.
            errors.ValidateIsTrue(stockMovement.MovementEndTimeSpecified == false, $"{stockMovement.MovementEndTimeSpecified} should be false", fileName);
            // Lines are checked before the document totals, so line findings come before the
            // totals findings for the same movement.
            ValidateSourceDocumentsMovementOfGoodsLines(errors, stockMovement.Line, fileName);
            errors.ValidateIsNotNull(stockMovement.DocumentTotals, nameof(stockMovement.DocumentTotals), fileName);
            errors.ValidateIsTrue(stockMovement.DocumentTotals.NetTotal > 0, $"{nameof(stockMovement.DocumentTotals.NetTotal)} should be greater than 0", fileName);
            errors.ValidateIsTrue(stockMovement.DocumentTotals.GrossTotal > 0, $"{nameof(stockMovement.DocumentTotals.GrossTotal)} should be greater than 0", fileName);
            errors.ValidateIsTrue(stockMovement.DocumentTotals.TaxPayable > 0, $"{nameof(stockMovement.DocumentTotals.TaxPayable)} should be greater than 0", fileName);
        }
        // NumberOfMovementLines is compared, as text, with the number of stock movement documents
        // in the array.
        errors.ValidateIsTrue(sourceDocumentsMovementOfGoods.NumberOfMovementLines == sourceDocumentsMovementOfGoods.StockMovement.Count().ToString(), $"{nameof(sourceDocumentsMovementOfGoods.NumberOfMovementLines)} should be equal to Length", fileName);
        errors.ValidateIsTrue(sourceDocumentsMovementOfGoods.TotalQuantityIssued > 0, $"{nameof(sourceDocumentsMovementOfGoods.TotalQuantityIssued)} should be greater than 0", fileName);
        // TotalQuantityIssued must equal exactly the sum of the documents'
        // DocumentTotals.NetTotal. Two movements with net totals 10 and 5 require a value of 15.
        errors.ValidateIsTrue(sourceDocumentsMovementOfGoods.TotalQuantityIssued == sourceDocumentsMovementOfGoods.StockMovement.Sum(sm => sm.DocumentTotals.NetTotal), $"{nameof(sourceDocumentsMovementOfGoods.TotalQuantityIssued)} should be equal to sum of DocumentTotals.NetTotal", fileName);
    }
    
    /// <summary>
    /// Checks each stock movement line: product data, positive quantity and price, a single
    /// non-empty serial number, tax data from an allowed region, and no settlement amount.
    /// </summary>
    private static void ValidateSourceDocumentsMovementOfGoodsLines(List<ValidationError> errors, SourceDocumentsMovementOfGoodsStockMovementLine[] sourceDocumentsMovementOfGoodsStockMovementLines, string fileName)
    {
        // Same short-circuit as the invoice lines. A null array records one finding. An empty
        // array records that it is empty. Either way the loop is skipped.
        if(errors.ValidateIsNotNull(sourceDocumentsMovementOfGoodsStockMovementLines, nameof(sourceDocumentsMovementOfGoodsStockMovementLines), fileName) == false
           || errors.ValidateIsTrue(sourceDocumentsMovementOfGoodsStockMovementLines.Length > 0, $"{nameof(sourceDocumentsMovementOfGoodsStockMovementLines)} is empty", fileName) == false) return;
        
        foreach (var movementOfGoodsLine in sourceDocumentsMovementOfGoodsStockMovementLines)
        {
            errors.ValidateStringIsNotNullOrEmpty(movementOfGoodsLine.LineNumber, nameof(movementOfGoodsLine.LineNumber), fileName);
            errors.ValidateStringIsNotNullOrEmpty(movementOfGoodsLine.ProductCode, nameof(movementOfGoodsLine.ProductCode), fileName);
            errors.ValidateStringIsNotNullOrEmpty(movementOfGoodsLine.ProductDescription, nameof(movementOfGoodsLine.ProductDescription), fileName);
            errors.ValidateIsTrue(movementOfGoodsLine.Quantity > 0, $"{nameof(movementOfGoodsLine.Quantity)} should be greater than 0", fileName);
            errors.ValidateStringIsNotNullOrEmpty(movementOfGoodsLine.UnitOfMeasure, nameof(movementOfGoodsLine.UnitOfMeasure), fileName);
            errors.ValidateIsTrue(movementOfGoodsLine.UnitPrice > 0, $"{nameof(movementOfGoodsLine.UnitPrice)} should be greater than 0", fileName);
            errors.ValidateStringIsNotNullOrEmpty(movementOfGoodsLine.Description, nameof(movementOfGoodsLine.Description), fileName);
            errors.ValidateIsNotNull(movementOfGoodsLine.ProductSerialNumber, nameof(movementOfGoodsLine.ProductSerialNumber), fileName);
            errors.ValidateIsTrue(movementOfGoodsLine.ProductSerialNumber.Length == 1, $"There should be just 1 {nameof(movementOfGoodsLine.ProductSerialNumber)}", fileName);
            // Beyond having exactly one entry, that entry must itself be non-empty. Index 0 is
            // read directly after the length check.
            errors.ValidateStringIsNotNullOrEmpty(movementOfGoodsLine.ProductSerialNumber[0], nameof(movementOfGoodsLine.ProductSerialNumber), fileName);
            errors.ValidateIsTrue(movementOfGoodsLine.Item > 0, $"{nameof(movementOfGoodsLine.Item)} should be greater than 0", fileName);
            errors.ValidateIsNotNull(movementOfGoodsLine.Tax, nameof(movementOfGoodsLine.Tax), fileName);
            errors.ValidateStringIsNotNullOrEmpty(movementOfGoodsLine.Tax.TaxCode, nameof(movementOfGoodsLine.Tax.TaxCode), fileName);
            errors.ValidateStringIsNotNullOrEmpty(movementOfGoodsLine.Tax.TaxCountryRegion, nameof(movementOfGoodsLine.Tax.TaxCountryRegion), fileName);
            errors.ValidateIsTrue(_allowedRegions.Contains(movementOfGoodsLine.Tax.TaxCountryRegion), $"{nameof(movementOfGoodsLine.Tax.TaxCountryRegion)} is not allowed - " + movementOfGoodsLine.Tax.TaxCountryRegion, fileName);
            // Settlement amounts are not allowed on movement lines. The Specified flag must be
            // false.
            errors.ValidateIsTrue(movementOfGoodsLine.SettlementAmountSpecified == false, $"{nameof(movementOfGoodsLine.SettlementAmountSpecified)} should be false", fileName);
        }
    }
    
    /// <summary>
    /// Checks each working document and then the section's count and totals. The structure mirrors
    /// the sales invoice checks, but without payments or currency.
    /// </summary>
    private static void ValidateSourceDocumentsWorkingDocuments(List<ValidationError> errors, SourceDocumentsWorkingDocuments sourceDocumentsWorkingDocuments, string fileName)
    {
        // A null section, a null WorkDocument array or an empty one skips every check, including
        // the section totals.
        if(sourceDocumentsWorkingDocuments is not { WorkDocument.Length: > 0 }) return;
        
        foreach (var workDocument in sourceDocumentsWorkingDocuments.WorkDocument)
        {
            errors.ValidateStringIsNotNullOrEmpty(workDocument.DocumentNumber, nameof(workDocument.DocumentNumber), fileName);
            errors.ValidateStringIsNotNullOrEmpty(workDocument.ATCUD, nameof(workDocument.ATCUD), fileName);
            
            errors.ValidateIsNotNull(workDocument.DocumentStatus, nameof(workDocument.DocumentStatus), fileName);
            errors.ValidateIsTrue(_allowedWorkStatuses.Contains(workDocument.DocumentStatus.WorkStatus), $"{nameof(workDocument.DocumentStatus.WorkStatus)} is not allowed - {workDocument.DocumentStatus.WorkStatus}", fileName);
            errors.ValidateStringIsNotNullOrEmpty(workDocument.DocumentStatus.SourceID, nameof(workDocument.DocumentStatus.SourceID), fileName);
            
            errors.ValidateStringIsNotNullOrEmpty(workDocument.Hash, nameof(workDocument.Hash), fileName);
            errors.ValidateStringIsNotNullOrEmpty(workDocument.HashControl, nameof(workDocument.HashControl), fileName);
            ValidatePeriod(errors, workDocument.Period, nameof(sourceDocumentsWorkingDocuments.WorkDocument), fileName);
            // WorkType must be in _allowedWorkTypes. The message includes the rejected value.
            errors.ValidateIsTrue(_allowedWorkTypes.Contains(workDocument.WorkType), $"{nameof(workDocument.WorkType)} is not allowed - {workDocument.WorkType}", fileName);
            errors.ValidateStringIsNotNullOrEmpty(workDocument.SourceID, nameof(workDocument.SourceID), fileName);
            errors.ValidateStringIsNotNullOrEmpty(workDocument.CustomerID, nameof(workDocument.CustomerID), fileName);
            // Line checks run before the document totals for the same document.
            ValidateSourceDocumentsWorkingDocumentsLines(errors, workDocument.Line, fileName);
            
            errors.ValidateIsNotNull(workDocument.DocumentTotals, nameof(workDocument.DocumentTotals), fileName);
            // As with invoices, all three totals must be strictly positive.
            errors.ValidateIsTrue(workDocument.DocumentTotals.NetTotal > 0, $"{nameof(workDocument.DocumentTotals.NetTotal)} should be greater than 0", fileName);
            errors.ValidateIsTrue(workDocument.DocumentTotals.GrossTotal > 0, $"{nameof(workDocument.DocumentTotals.GrossTotal)} should be greater than 0", fileName);
            errors.ValidateIsTrue(workDocument.DocumentTotals.TaxPayable > 0, $"{nameof(workDocument.DocumentTotals.TaxPayable)} should be greater than 0", fileName);
        }

        // NumberOfEntries must equal the count written as text, for example "4" for four work
        // documents.
        errors.ValidateIsTrue(sourceDocumentsWorkingDocuments.NumberOfEntries == sourceDocumentsWorkingDocuments.WorkDocument.Length.ToString(), $"{nameof(sourceDocumentsWorkingDocuments.NumberOfEntries)} should be equal to Length", fileName);
        errors.ValidateIsTrue(sourceDocumentsWorkingDocuments.TotalCredit > 0, $"{nameof(sourceDocumentsWorkingDocuments.TotalCredit)} should be greater than 0", fileName);
        // Exact decimal equality between TotalDebit plus TotalCredit and the summed NetTotal of
        // the work documents.
        errors.ValidateIsTrue(sourceDocumentsWorkingDocuments.TotalDebit + sourceDocumentsWorkingDocuments.TotalCredit == sourceDocumentsWorkingDocuments.WorkDocument.Sum(i => i.DocumentTotals.NetTotal), $"Sum of {nameof(sourceDocumentsWorkingDocuments.TotalDebit)} and {nameof(sourceDocumentsWorkingDocuments.TotalCredit)} should be equal to sum of DocumentTotals.NetTotal", fileName);
    }
    
    /// <summary>
    /// Checks each working document line. The rules are close to those for stock movement lines,
    /// but TaxBase must be unspecified and references are validated too.
    /// </summary>
    private static void ValidateSourceDocumentsWorkingDocumentsLines(List<ValidationError> errors, SourceDocumentsWorkingDocumentsWorkDocumentLine[] sourceDocumentsWorkingDocumentsWorkDocumentLines, string fileName)
    {
        // A null array or an empty array each record one finding and end the line checks.
        if(errors.ValidateIsNotNull(sourceDocumentsWorkingDocumentsWorkDocumentLines, nameof(sourceDocumentsWorkingDocumentsWorkDocumentLines), fileName) == false
           || errors.ValidateIsTrue(sourceDocumentsWorkingDocumentsWorkDocumentLines.Length > 0, $"{nameof(sourceDocumentsWorkingDocumentsWorkDocumentLines)} is empty", fileName) == false)
            return;

        foreach (var workDocumentLine in sourceDocumentsWorkingDocumentsWorkDocumentLines)
        {
            errors.ValidateStringIsNotNullOrEmpty(workDocumentLine.LineNumber, nameof(workDocumentLine.LineNumber), fileName);
            errors.ValidateStringIsNotNullOrEmpty(workDocumentLine.ProductCode, nameof(workDocumentLine.ProductCode), fileName);
            errors.ValidateStringIsNotNullOrEmpty(workDocumentLine.ProductDescription, nameof(workDocumentLine.ProductDescription), fileName);
            errors.ValidateIsTrue(workDocumentLine.Quantity > 0, $"{nameof(workDocumentLine.Quantity)} should be greater than 0", fileName);
            errors.ValidateStringIsNotNullOrEmpty(workDocumentLine.UnitOfMeasure, nameof(workDocumentLine.UnitOfMeasure), fileName);
            // The TaxBase flag must be false on working document lines.
            errors.ValidateIsTrue(workDocumentLine.TaxBaseSpecified == false, $"{nameof(workDocumentLine.TaxBaseSpecified)} should be false", fileName);
            errors.ValidateStringIsNotNullOrEmpty(workDocumentLine.Description, nameof(workDocumentLine.Description), fileName);
            errors.ValidateIsNotNull(workDocumentLine.ProductSerialNumber, nameof(workDocumentLine.ProductSerialNumber), fileName);
            errors.ValidateIsTrue(workDocumentLine.ProductSerialNumber.Length == 1, $"{nameof(workDocumentLine.ProductSerialNumber)} should have length 1", fileName);
            // Here the single serial number only needs to be non-null, whereas stock movement
            // lines also reject an empty string.
            errors.ValidateIsNotNull(workDocumentLine.ProductSerialNumber[0], $"{nameof(workDocumentLine.ProductSerialNumber)} content string", fileName);
            errors.ValidateIsTrue(workDocumentLine.Item > 0, $"{nameof(workDocumentLine.Item)} should be greater than 0", fileName);
            errors.ValidateIsNotNull(workDocumentLine.Tax, nameof(workDocumentLine.Tax), fileName);
            errors.ValidateStringIsNotNullOrEmpty(workDocumentLine.Tax.TaxCode, nameof(workDocumentLine.Tax.TaxCode), fileName);
            errors.ValidateStringIsNotNullOrEmpty(workDocumentLine.Tax.TaxCountryRegion, nameof(workDocumentLine.Tax.TaxCountryRegion), fileName);
            errors.ValidateIsTrue(_allowedRegions.Contains(workDocumentLine.Tax.TaxCountryRegion), $"{nameof(workDocumentLine.Tax.TaxCountryRegion)} is not allowed - " + workDocumentLine.Tax.TaxCountryRegion, fileName);
            // Settlement amounts are not allowed. The message is just the flag's name.
            errors.ValidateIsTrue(workDocumentLine.SettlementAmountSpecified == false, $"{nameof(workDocumentLine.SettlementAmountSpecified)}", fileName);
            errors.ValidateIsTrue(workDocumentLine.UnitPrice > 0, $"{nameof(workDocumentLine.UnitPrice)} should be greater than 0", fileName);
            // References are validated with the same 50-character reason limit as invoice lines.
            ValidateReferences(errors, workDocumentLine.LineNumber, workDocumentLine.References);
        }
    }
    
    /// <summary>
    /// Checks each payment document. Afterwards the entry count and the credit total are checked,
    /// but unlike invoices there is no sum comparison.
    /// </summary>
    private static void ValidateSourceDocumentsPayments(List<ValidationError> errors, SourceDocumentsPayments sourceDocumentsPayments, string fileName)
    {
        // A null section, a null Payment array or an empty one skips all payment checks.
        if(sourceDocumentsPayments is not { Payment.Length: > 0 }) return;
        
        foreach (var payment in sourceDocumentsPayments.Payment)
        {
            errors.ValidateStringIsNotNullOrEmpty(payment.PaymentRefNo, nameof(payment.PaymentRefNo), fileName);
            errors.ValidateStringIsNotNullOrEmpty(payment.ATCUD, nameof(payment.ATCUD), fileName);
            ValidatePeriod(errors, payment.Period, nameof(sourceDocumentsPayments.Payment), fileName);
            errors.ValidateIsNotNull(payment.DocumentStatus, nameof(payment.DocumentStatus), fileName);
            errors.ValidateStringIsNotNullOrEmpty(payment.DocumentStatus.SourceID, nameof(payment.DocumentStatus.SourceID), fileName);
            // Payment methods use the same mechanism set and positive-amount rule as invoice
            // payment totals, labelled with the section name "Payment".
            ValidatePaymentMethods(errors, payment.PaymentMethod, nameof(sourceDocumentsPayments.Payment), fileName);
            errors.ValidateStringIsNotNullOrEmpty(payment.SourceID, nameof(payment.SourceID), fileName);
            errors.ValidateStringIsNotNullOrEmpty(payment.CustomerID, nameof(payment.CustomerID), fileName);
            // Every payment must have at least one line. See
            // ValidateSourceDocumentsPaymentsPaymentLines.
            ValidateSourceDocumentsPaymentsPaymentLines(errors, payment.Line, fileName);
            errors.ValidateIsNotNull(payment.DocumentTotals, nameof(payment.DocumentTotals), fileName);
            errors.ValidateIsNotNull(payment.DocumentTotals.Settlement, nameof(payment.DocumentTotals.Settlement), fileName);
            // All three payment totals must be strictly positive.
            errors.ValidateIsTrue(payment.DocumentTotals.NetTotal > 0, $"{nameof(payment.DocumentTotals.NetTotal)} should be greater than 0", fileName);
            errors.ValidateIsTrue(payment.DocumentTotals.GrossTotal > 0, $"{nameof(payment.DocumentTotals.GrossTotal)} should be greater than 0", fileName);
            errors.ValidateIsTrue(payment.DocumentTotals.TaxPayable > 0, $"{nameof(payment.DocumentTotals.TaxPayable)} should be greater than 0", fileName);
        }
        
        // The array length turned into text must match NumberOfEntries exactly. Here the message
        // shows the stored value rather than the field name.
        errors.ValidateIsTrue(sourceDocumentsPayments.Payment.Length.ToString() == sourceDocumentsPayments.NumberOfEntries, $"{sourceDocumentsPayments.NumberOfEntries} should be equal to count of Payment", fileName);
        errors.ValidateIsTrue(sourceDocumentsPayments.TotalCredit > 0, $"{nameof(sourceDocumentsPayments.TotalCredit)} should be greater than 0", fileName);
    }
    
    /// <summary>
    /// Checks each payment line: a line number, exactly one source document id, no settlement
    /// amount, a positive amount and tax data from an allowed region.
    /// </summary>
    private static void ValidateSourceDocumentsPaymentsPaymentLines(List<ValidationError> errors, SourceDocumentsPaymentsPaymentLine[] sourceDocumentsPaymentsPaymentLines, string fileName)
    {
        // A null array or an empty array records one finding and returns before the loop.
        if(errors.ValidateIsNotNull(sourceDocumentsPaymentsPaymentLines, nameof(sourceDocumentsPaymentsPaymentLines), fileName) == false
           || errors.ValidateIsTrue(sourceDocumentsPaymentsPaymentLines.Length > 0, $"{nameof(sourceDocumentsPaymentsPaymentLines)} is empty", fileName) == false)  
            return;

        foreach (var paymentLine in sourceDocumentsPaymentsPaymentLines)
        {
            errors.ValidateStringIsNotNullOrEmpty(paymentLine.LineNumber, nameof(paymentLine.LineNumber), fileName);
            errors.ValidateIsNotNull(paymentLine.SourceDocumentID, nameof(paymentLine.SourceDocumentID), fileName);
            // Each payment line must reference exactly one source document.
            errors.ValidateIsTrue(paymentLine.SourceDocumentID.Length == 1, $"{nameof(paymentLine.SourceDocumentID)} should have length equal to 1", fileName);
            errors.ValidateIsTrue(paymentLine.SettlementAmountSpecified == false, $"{nameof(paymentLine.SettlementAmountSpecified)} should be false", fileName);
            errors.ValidateIsTrue(paymentLine.Item > 0, $"{paymentLine.Item} should be greater than 0", fileName);
            errors.ValidateIsNotNull(paymentLine.Tax, nameof(paymentLine.Tax), fileName);
            errors.ValidateStringIsNotNullOrEmpty(paymentLine.Tax.TaxCode, nameof(paymentLine.Tax.TaxCode), fileName);
            errors.ValidateStringIsNotNullOrEmpty(paymentLine.Tax.TaxCountryRegion, nameof(paymentLine.Tax.TaxCountryRegion), fileName);
            errors.ValidateIsTrue(_allowedRegions.Contains(paymentLine.Tax.TaxCountryRegion), $"{nameof(paymentLine.Tax.TaxCountryRegion)} is not allowed - " + paymentLine.Tax.TaxCountryRegion, fileName);
            // As on invoice lines, a tax Item of 0 is accepted and negatives are reported.
            errors.ValidateIsTrue(paymentLine.Tax.Item >= 0, $"{nameof(paymentLine.Tax.Item)} should be greater or equal than 0", fileName);
        }
    }
    
    /// <summary>
    /// Matches each tax table entry against PortugalValidation.SupportedVatDefinitions by
    /// percentage and requires matching expiry dates. A null or empty table is skipped without a
    /// finding.
    /// </summary>
    private static void ValidateTaxTable(List<ValidationError> errors, TaxTableEntry[] taxTableEntries, string fileName)
    {
        if(taxTableEntries == null || taxTableEntries.Length == 0) return;

        foreach (var tax in taxTableEntries)
        {
            // The first definition whose VatPercent equals tax.Item wins. If several definitions
            // share a percentage, later ones are never compared. No match leaves vat null.
            var vat = PortugalValidation.SupportedVatDefinitions.Where(v => v.VatPercent == tax.Item).FirstOrDefault();
            // A percentage with no matching definition is reported here. The expiry check below
            // then passes because vat is null.
            errors.ValidateIsNotNull(vat, $"Vat percent is not in {nameof(PortugalValidation.SupportedVatDefinitions)}", fileName);
            errors.ValidateStringIsNotNullOrEmpty(tax.TaxCountryRegion, nameof(tax.TaxCountryRegion), fileName);
            errors.ValidateStringIsNotNullOrEmpty(tax.TaxCode, nameof(tax.TaxCode), fileName);
            errors.ValidateStringIsNotNullOrEmpty(tax.Description, nameof(tax.Description), fileName);
            // Only calendar dates are compared, because .Date drops the time part. A ValidTo and a
            // TaxExpirationDate on the same day at different hours match.
            errors.ValidateIsTrue(vat == null || vat.ValidTo.Date == tax.TaxExpirationDate.Date, $"{nameof(tax.TaxExpirationDate)} is not same as in {nameof(PortugalValidation.SupportedVatDefinitions)}", fileName);
        }
    }

    /// <summary>
    /// Shared address rules for header and supplier addresses. Messages are prefixed with
    /// sectionName, so the caller's label tells which address failed.
    /// </summary>
    private static void ValidateAddress(List<ValidationError> errors, AddressStructure address, string sectionName, string fileName)
    {
        // A null address records one finding and skips the field checks.
        if(errors.ValidateIsNotNull(address, sectionName + " address", fileName) == false) return;
        
        errors.ValidateStringIsNotNullOrEmpty(address.AddressDetail, sectionName + " AddressDetail", fileName);
        errors.ValidateStringIsNotNullOrEmpty(address.City, sectionName + " City", fileName);
        errors.ValidateStringIsNotNullOrEmpty(address.PostalCode, sectionName + " PostalCode", fileName);
        errors.ValidateStringIsNotNullOrEmpty(address.Country, sectionName + " Country", fileName);
        // Country must be two characters unless it equals the Unknown constant. "PT" passes, "PRT"
        // is reported, and the sentinel skips the length test.
        if (address.Country != Unknown)
        { 
            errors.ValidateIsTrue(address.Country.Length == 2, $"{sectionName} Country length should be 2", fileName);
        }
    }
    
    /// <summary>
    /// Applies the same rules as ValidateAddress, but to the separate CustomerAddressStructure type
    /// used for customer and ship-to addresses.
    /// </summary>
    private static void ValidateCustomerAddress(List<ValidationError> errors, CustomerAddressStructure address, string sectionName, string fileName)
    {
        if(errors.ValidateIsNotNull(address, sectionName + " address", fileName) == false) return;
        
        errors.ValidateStringIsNotNullOrEmpty(address.AddressDetail, sectionName + " AddressDetail", fileName);
        errors.ValidateStringIsNotNullOrEmpty(address.City, sectionName + " City", fileName);
        errors.ValidateStringIsNotNullOrEmpty(address.PostalCode, sectionName + " PostalCode", fileName);
        errors.ValidateStringIsNotNullOrEmpty(address.Country, sectionName + " Country", fileName);
        // Same exemption: a Country equal to Unknown skips the two-character rule.
        if (address.Country != Unknown)
        { 
            errors.ValidateIsTrue(address.Country.Length == 2, $"{sectionName} Country length should be 2", fileName);
        }
    }
    
    /// <summary>
    /// The period must be a non-empty integer string from 1 to 12. For example, "7" passes and "13"
    /// fails only the range test. For "abc", TryParse fails and sets periodInt to 0, so the range
    /// test fails too and two findings are added. A null period adds three.
    /// </summary>
    private static void ValidatePeriod(List<ValidationError> errors, string period, string sectionName, string fileName)
    {
        errors.ValidateStringIsNotNullOrEmpty(period, $"{sectionName} period", fileName);
        // The parse result is reported but not used as a guard, so the range check always runs on
        // whatever TryParse left in periodInt.
        errors.ValidateIsTrue(int.TryParse(period, out var periodInt), $"{sectionName} Period is not a number", fileName);
        errors.ValidateIsTrue(periodInt > 0 && periodInt < 13, $"{sectionName} Period is not betwee 1 and 12", fileName);
    }
    
    /// <summary>
    /// Checks every payment method entry. An empty array adds nothing, which is why the invoice
    /// path checks the payment count separately.
    /// </summary>
    private static void ValidatePaymentMethods(List<ValidationError> errors, PaymentMethod[] paymentMethods, string sectionName, string fileName)
    {
        foreach (PaymentMethod paymentMethod in paymentMethods)
        {
            errors.ValidateIsTrue(_allowedPaymentMechanism.Contains(paymentMethod.PaymentMechanism), $"{sectionName} {nameof(paymentMethod.PaymentMechanism)} is not allowed {paymentMethod.PaymentMechanism}", fileName);
            errors.ValidateIsTrue(paymentMethod.PaymentAmount > 0, $"{sectionName} PaymentAmount should be greater than 0", fileName);
            // The mechanism must be explicitly marked as set. A mechanism value with its Specified
            // flag false is reported, even if the value itself is in the allowed set.
            errors.ValidateIsTrue(paymentMethod.PaymentMechanismSpecified, $"{sectionName} PaymentMechanismSpecified should be true", fileName);
        }
    }
    
    /// <summary>
    /// Foreign currency data is optional. When present, the amount and exchange rate must be
    /// strictly positive and a currency code must be given.
    /// </summary>
    private static void ValidateCurrency(List<ValidationError> errors, Currency currency, string sectionName, string fileName)
    {
        if(currency == null) return;
        
        errors.ValidateIsTrue(currency.CurrencyAmount > 0, $"{sectionName} CurrencyAmount should be greater than 0", fileName);
        errors.ValidateStringIsNotNullOrEmpty(currency.CurrencyCode, sectionName + " CurrencyCode", fileName);
        errors.ValidateIsTrue(currency.ExchangeRate > 0, $"{sectionName} ExchangeRate should be greater than 0", fileName);
    }
}
