/*
 * Validates SAF-T Cash Register audit files and returns every problem found as a list of
 * ValidationError entries. ValidateAuditFile passes a zip stream to SaftStorageConnector, which
 * returns a dictionary of name to deserialized auditfile, and hands that dictionary to
 * ValidateAuditFiles. ValidateAuditFiles checks the file count, then validates each file with
 * ValidateAuditFileObject, using its dictionary key as the file name, and adds the grand totals
 * from each file's first closing event to a shared GrandTotals. ValidateAuditFileObject checks the
 * name, header, company, basics, the cash transactions of the first register of the first
 * location, and that register's events. A null section that later code would dereference ends
 * validation early and returns the errors collected so far.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using NorleZo.Common;
using NorleZo.Common.Validation;
using NorleZo.Fiscalisation.Implementation.Denmark.Model;

namespace NorleZo.Fiscalisation.Implementation.Denmark
{
    /// <summary>
    /// Static entry points only, with no fields, so each result depends only on the arguments
    /// passed.
    /// </summary>
    public class AuditFileValidation
    {
        /// <summary>
        /// Appends to one list in a fixed order and returns early at several null guards. Only a
        /// null timeZoneInfo throws; a null or empty filename skips all name checks. numFiles
        /// defaults to 0, so a named file must end in "_0.xml" unless the caller passes null.
        /// grandTotals receives the running totals from ValidateAuditFiles.
        /// </summary>
        public static List<ValidationError> ValidateAuditFileObject(auditfile auditFile, TimeZoneInfo timeZoneInfo, string filename = null, int? numFiles = 0, GrandTotals grandTotals = null)
        {
            if (timeZoneInfo == null)
                throw new ArgumentNullException(nameof(timeZoneInfo));

            List<ValidationError> errors = new List<ValidationError>();

            // The name checks run before the null guards, so a null auditFile still gets its name
            // checked, and the company-code check is skipped through the null-conditionals.
            if (!string.IsNullOrEmpty(filename))
            {
                // file name convention check
                if (!filename.StartsWith("SAF-T Cash Register"))
                    errors.Add(new ValidationError(ErrorLevel.Error, "File name convention error, must start with 'SAF-T Cash Register'", filename));

                // company code check
                if (!string.IsNullOrEmpty(auditFile?.company?.companyIdent) && Regex.Match(filename, "SAF-T Cash Register_" + auditFile.company.companyIdent + "_").Success == false)
                    errors.Add(new ValidationError(ErrorLevel.Error, "File name convention error, file name does not include company identification.", filename));
                
                // line format check
                Match match = Regex.Match(filename, @"SAF-T Cash Register_\d{8,8}_\d{14,14}_\d+_(?<numFiles>\d+).xml");
                // Example: "SAF-T Cash Register_12345678_11112222333344_1_3.xml" matches, and the
                // numFiles group captures "3". The pattern is not anchored, so a longer name that
                // contains a matching part also passes.
                if (!match.Success)
                    errors.Add(new ValidationError(ErrorLevel.Error, @"File name follow regex 'SAF-T Cash Register_\d{8,8}_\d{14,14}_\d+_\d+.xml'.", ""));
                
                // number of files check
                if (numFiles != null)
                {
                    // When the regex failed, the group Value is an empty string, so a failed match
                    // with numFiles set also produces a second error that reports found ''.
                    string fileNumFiles = match.Groups["numFiles"].Value;
                    // Compares the count as text, so "03" does not equal 3.
                    if (fileNumFiles != numFiles.Value.ToString())
                        errors.Add(new ValidationError(ErrorLevel.Error, $"File name does not reflect correct count of closings in last parameter, expected '{numFiles.Value}', found '{fileNumFiles}'.", ""));
                }
            }

            // These three guards come first because every later line dereferences
            // auditFile.company or auditFile.header.
            if (!errors.ValidateIsNotNull(auditFile, "auditFile", filename))
                return errors;

            if (!errors.ValidateIsNotNull(auditFile.company, "auditFile.Company", filename))
                return errors;

            if (!errors.ValidateIsNotNull(auditFile.header, "auditFile.Header", filename))
                return errors;

            // AuditFile.Header
            errors.ValidateStringIsNotNullOrEmpty(auditFile.header.auditfileVersion, "auditFile.Header.AuditFileVersion", filename);
            // Length limits are checked even after an empty-string error, so one field can add two
            // entries.
            errors.ValidateStringMaxLength(auditFile.header.auditfileVersion, 36, "auditFile.Header.AuditFileVersion", filename);
            errors.ValidateStringIsNotNullOrEmpty(auditFile.header.fiscalYear, "auditFile.Header.FiscalYear", filename);
            errors.ValidateStringIsNotNullOrEmpty(auditFile.header.softwareCompanyName, "auditFile.Header.SoftwareCompanyName", filename);
            errors.ValidateStringMaxLength(auditFile.header.softwareCompanyName, 100, "auditFile.Header.SoftwareCompanyName", filename);
            errors.ValidateStringIsNotNullOrEmpty(auditFile.header.softwareDesc, "auditFile.Header.SoftwareDesc", filename);
            errors.ValidateStringMaxLength(auditFile.header.softwareDesc, 100, "auditFile.Header.SoftwareDesc", filename);
            errors.ValidateStringIsNotNullOrEmpty(auditFile.header.softwareVersion, "auditFile.Header.SoftwareVersion", filename);
            errors.ValidateStringMaxLength(auditFile.header.softwareVersion, 20, "auditFile.Header.SoftwareVersion", filename);
            // userID is optional: it is only length-checked when present.
            if (!string.IsNullOrEmpty(auditFile.header.userID))
                errors.ValidateStringMaxLength(auditFile.header.userID, 36, "auditFile.Header.UserID", filename);

            // AuditFile.Company
            errors.ValidateIsNotNull(auditFile.company.basics, "auditFile.Company.Basics", filename);
            errors.ValidateIsNotNull(auditFile.company.articles, "auditFile.Company.Articles", filename);
            // Location is indexed at [0] below, so a null location ends validation. Basics,
            // articles, periods and employees are only reported here; basics is checked again
            // before use, the others are used later without another guard.
            if (!errors.ValidateIsNotNull(auditFile.company.location, "auditFile.Company.Location", filename))
                return errors;
            errors.ValidateIsNotNull(auditFile.company.periods, "auditFile.Company.Periods", filename);
            errors.ValidateIsNotNull(auditFile.company.employees, "auditFile.Company.Employees", filename);

            // AuditFile.Company.StreetAddress
            if (!errors.ValidateIsNotNull(auditFile.company.streetAddress, "auditFile.Company.StreetAddress", filename))
            {
                // Returning here is needed because the next line enumerates streetAddress.
                return errors;
            }

            // All is used only for its side effect and stops at the first address for which
            // ValidateIsTrue gives false. At most one missing country is reported, even when
            // several addresses lack it.
            auditFile.company.streetAddress.All(a => errors.ValidateIsTrue(a.countrySpecified, "auditFile.Company.StreetAddress.CountrySpecified", filename));

            // AuditFile.Company
            errors.ValidateStringIsNotNullOrEmpty(auditFile.company.companyName, "auditFile.Company.CompanyName", filename);
            errors.ValidateStringIsNotNullOrEmpty(auditFile.company.companyIdent, "auditFile.Company.CompanyIdent", filename);
            errors.ValidateStringIsNotNullOrEmpty(auditFile.company.taxRegIdent, "auditFile.Company.TaxRegIdent", filename);

            // AuditFile.Company.VatCodeDetails
            errors.ValidateIsNotNull(auditFile.company.vatCodeDetails, "auditFile.company.vatCodeDetails", filename);
            // A null array was already reported above. An empty array gets its own error, and each
            // entry is checked for its three fields.
            if (auditFile.company.vatCodeDetails != null)
            {
                if (auditFile.company.vatCodeDetails.Length == 0)
                    errors.Add(new ValidationError(ErrorLevel.Error, $"Array of auditFile.company.vatCodeDetails is empty.", ""));

                foreach (auditfileCompanyVatCodeDetail vatCodeDetail in auditFile.company.vatCodeDetails)
                {
                    // AuditFile.Company.VatCodeDetails
                    errors.ValidateStringIsNotNullOrEmpty(vatCodeDetail.vatCode, "auditFile.Company.VatCodeDetails.VatCode", filename);
                    errors.ValidateIsNotNull(vatCodeDetail.dateOfEntry, "auditFile.Company.VatCodeDetails.DateOfEntry", filename);
                    errors.ValidateStringIsNotNullOrEmpty(vatCodeDetail.standardVatCode, "auditFile.Company.VatCodeDetails.StandardVatCode", filename);
                }
            }

            // Everything below reads basics, including the payment lookup in the transaction loop,
            // so a null basics ends validation here.
            if (auditFile.company.basics == null)
                return errors;

            // AuditFile.Company.Basics
            errors.ValidateIsTrue(auditFile.company.basics.Any(a => a.basicType == "01"), "any of auditFile.Company.Basics.BasicType == 01", filename);
            // Each required basic type is tested separately, so every missing type adds its own
            // entry instead of stopping at the first one.
            errors.ValidateIsTrue(auditFile.company.basics.Any(a => a.basicType == "03"), "any of auditFile.Company.Basics.BasicType == 03", filename);
            errors.ValidateIsTrue(auditFile.company.basics.Any(a => a.basicType == "04"), "auditFile.Company.Basics.BasicType == 04", filename);
            errors.ValidateIsTrue(auditFile.company.basics.Any(a => a.basicType == "05"), "auditFile.Company.Basics.BasicType", filename);
            errors.ValidateIsTrue(auditFile.company.basics.Any(a => a.basicType == "06"), "any of auditFile.Company.Basics.BasicType == 06", filename);
            errors.ValidateIsTrue(auditFile.company.basics.Any(a => a.basicType == "07"), "any of auditFile.Company.Basics.BasicType == 07", filename);
            errors.ValidateIsTrue(auditFile.company.basics.Any(a => a.basicType == "08"), "any of auditFile.Company.Basics.BasicType == 08", filename);
            // Without a type "10" entry, validation stops. The PredefinedBasicID check, the
            // remaining type checks and all transaction and event checks are skipped.
            if (!errors.ValidateIsTrue(auditFile.company.basics.Any(a => a.basicType == "10"), "any of auditFile.Company.Basics.BasicType == 10", filename))
                return errors;

            // Only type "10" entries are considered. For example, a type "10" entry with 10001
            // passes, but 10001 on a type "11" entry does not count.
            errors.ValidateIsTrue(auditFile.company.basics.Where(b => b.basicType == "10").Any(a => a.predefinedBasicID == "10999" || a.predefinedBasicID == "10001"), "any of auditFile.Company.Basics.PredefinedBasicID == 10999 or 10001", filename);

            errors.ValidateIsTrue(auditFile.company.basics.Any(a => a.basicType == "11"), "auditFile.Company.Basics.BasicType == 11", filename);
            errors.ValidateIsTrue(auditFile.company.basics.Any(a => a.basicType == "12"), "auditFile.Company.Basics.BasicType == 12", filename);
            errors.ValidateIsTrue(auditFile.company.basics.Any(a => a.basicType == "13"), "auditFile.Company.Basics.BasicType == 13", filename);
            errors.ValidateIsTrue(auditFile.company.basics.Any(a => a.basicType == "14"), "auditFile.Company.Basics.BasicType == 14", filename);
            errors.ValidateIsTrue(auditFile.company.basics.Any(a => a.basicType == "16"), "auditFile.Company.Basics.BasicType == 16", filename);

            // AuditFile.Company.Location
            if (!errors.ValidateIsNotNull(auditFile.company.location[0].cashregister, "auditFile.Company.Location.CashRegister", filename))
                return errors;

            // Only cashregister[0] of location[0] is examined. A null transaction array returns
            // because the loops below enumerate it.
            if (!errors.ValidateIsNotNull(auditFile.company.location[0].cashregister[0].cashtransaction, "auditFile.Company.Location.CashRegister.CashTransaction", filename))
                return errors;

            // At least one transaction needs at least one line with qntSpecified set. Transactions
            // with null lines are skipped instead of failing.
            errors.ValidateIsTrue(auditFile.company.location[0].cashregister[0].cashtransaction.Any(a => a.ctLine != null && a.ctLine.Any(c => c.qntSpecified)), "auditFile.Company.Location.CashRegister.CashTransaction.ctLine.qntSpecified", filename);

            // AuditFile.Company.Location.CashRegister.Event
            int eventsTypeClosing = auditFile.company.location[0].cashregister[0].@event?.Count(w => w.eventType == "FiscalPeriodClosingDay") ?? 0;

            // The totals below are computed only when there is exactly one closing event. Zero
            // events, or two or more, skip the block.
            if (eventsTypeClosing == 1)
            {
                // With a count of one, FirstOrDefault finds that event, so the element itself is
                // not null here.
                auditfileCompanyLocationCashregisterEventEventReport auditfileEventReport = auditFile.company.location[0].cashregister[0].@event
                    .Where(w => w.eventType == "FiscalPeriodClosingDay").FirstOrDefault().eventReport;

                // Sums transAmntIn over sale and return types, leaving out training transactions.
                decimal salesAbsolute = (from s in auditFile.company.location[0].cashregister[0].cashtransaction
                                         where (s.transType == "CashSale" || s.transType == "CashSaleAndReturn" || s.transType == "CreditSale" || s.transType == "CreditSaleAndReturn" || s.transType == "ReturnProducts") && s.trainingID == false
                                         select s)
                                         .Sum(s => s.transAmntIn);

                // Same transaction filter, but sums lineAmntEx of the lines only. Example: lines
                // of 80, -20 and 40 give 120.
                decimal salesNet = (from s in auditFile.company.location[0].cashregister[0].cashtransaction
                                    where (s.transType == "CashSale" || s.transType == "CashSaleAndReturn" || s.transType == "CreditSale" || s.transType == "CreditSaleAndReturn" || s.transType == "ReturnProducts") && s.trainingID == false
                                    where s.ctLine != null
                                    from c in s.ctLine
                                    where c.lineAmntEx > 0
                                    select c)
                                    .Sum(s => s.lineAmntEx);

                // Sums only negative lineAmntIn, so the result is zero or negative. Example: lines
                // of 100 and -25 give -25.
                decimal returnAbsolute = (from s in auditFile.company.location[0].cashregister[0].cashtransaction
                                          where (s.transType == "CashSale" || s.transType == "CashSaleAndReturn" || s.transType == "CreditSale" || s.transType == "CreditSaleAndReturn" || s.transType == "ReturnProducts") && s.trainingID == false
                                          where s.ctLine != null
                                          from c in s.ctLine
                                          where c.lineAmntIn < 0
                                          select c)
                                    .Sum(s => s.lineAmntIn);
            }

            // AuditFile.Company.Location.CashRegister.CashTransaction
            auditfileCompanyLocationCashregisterCashtransaction previousTransaction = null;
            // Together with the lastTransaction flag from the raw-data comparison, this decides
            // whether a bad signature is only a warning.
            bool firstTransaction = true;
            // The register ID and company ID are inputs to every signature check and rebuild in
            // the loop.
            string regId = auditFile.company.location[0].cashregister[0].registerID;
            string companyIdent = auditFile.company.companyIdent;
            // -1 is the marker meaning no number has been read yet, so the first transaction sets
            // the starting point instead of being compared.
            int currentIntegerNr = -1;
            // Accumulates lineAmntIn of credit lines (amntTp C) for transactions whose type maps
            // to one of the listed predefined IDs and that have both payments and lines.
            decimal sumOfSales = 0;
            // Array order matters: both the signature chain and the number sequence assume
            // transactions appear in the order they were created.
            foreach (auditfileCompanyLocationCashregisterCashtransaction cashTransaction in auditFile.company.location[0].cashregister[0].cashtransaction)
            {
                // Each signature is verified against the previous transaction's signature. The
                // first transaction is checked with a null previous signature.
                if (!TrustedFiscalModuleDenmark.VerifyCashTransactionSignature(cashTransaction, previousTransaction?.signature, regId, companyIdent, timeZoneInfo))
                {
                    // On failure, the signed text is rebuilt the same way and compared with the
                    // transaction's desc, and each difference becomes a warning.
                    string rawData = TrustedFiscalModuleDenmark.GetSignatureRawData(cashTransaction, previousTransaction?.signature, regId, companyIdent, timeZoneInfo);
                    IEnumerable<string> compareError = TrustedFiscalModuleDenmark.CompareCashTransactionRawData(rawData, cashTransaction.desc, out bool lastTransaction);
                    foreach (string s in compareError)
                    {
                        errors.Add(new ValidationError(ErrorLevel.Warning, "Signature error (" + cashTransaction.transID + "): " + s, cashTransaction.transID));
                    }

                    // The error is skipped only when the comparison sets lastTransaction and this
                    // is the first transaction in the array. In every other case a bad signature
                    // is an error as well as a set of warnings.
                    if (!lastTransaction || !firstTransaction)
                        errors.Add(new ValidationError(ErrorLevel.Error, $"Signature of transaction with id '{cashTransaction.transID}' is wrong.", ""));
                }

                // Looks up the type "11" basic whose basicID equals the transaction's transType.
                // With no match the value is null, and both the payment check and the sales sum
                // are skipped for this transaction.
                string containsPayment = auditFile.company.basics
                    .FirstOrDefault(f => f.basicType == "11" && f.basicID == cashTransaction.transType)?.predefinedBasicID;

                // payment is required for all transaction types except those without payment
                if (!string.IsNullOrEmpty(containsPayment) && !containsPayment.In(new[] { "11007", "11010", "11011", "11013", "11014" }))
                {
                    // A null payment array and an empty one are both treated as missing.
                    if (cashTransaction.payment == null || cashTransaction.payment.Length == 0)
                        errors.Add(new ValidationError(ErrorLevel.Error, "Payment must be set if transaction type is not one of the following predefinedBasicId's: 11007, 11010, 11011, 11013, 11014.", cashTransaction.transID));
                }

                // Sum up all sales
                if (!string.IsNullOrEmpty(containsPayment) && containsPayment.In(new[] { "11001", "11002", "11004", "11005", "11006", "11009", "11012", "11013", "11015", "11016", "11017" }) && cashTransaction.payment != null && cashTransaction.ctLine != null)
                    sumOfSales += cashTransaction.ctLine.Where(x => x.amntTp == Debitcredittype.C).Sum(x => x.lineAmntIn);

                // Example: numbers 5, 6, 8, 9 give one error at 8 (expected 7). The counter then
                // resynchronises to 8, so 9 passes. Each gap is reported once.
                if (currentIntegerNr == -1)
                {
                    currentIntegerNr = Convert.ToInt32(cashTransaction.nr);
                }
                else if (currentIntegerNr + 1 != Convert.ToInt32(cashTransaction.nr))
                {
                    errors.Add(new ValidationError(ErrorLevel.Error, $"Document number sequence not continuous, expected '{currentIntegerNr + 1}', found '{cashTransaction.nr}' at cash transaction with id '{cashTransaction.transID}'.", ""));
                    currentIntegerNr = Convert.ToInt32(cashTransaction.nr);
                }
                else
                {
                    currentIntegerNr++;
                }

                // check employee in employee table
                if (auditFile.company.employees.Any(a => a.empID == cashTransaction.empID) == false)
                    errors.Add(new ValidationError(ErrorLevel.Error, "Event empID '" + cashTransaction.empID + "' not defined in employee table.", cashTransaction.transID));

                // decimal places check round off 2
                if (cashTransaction.vat != null)
                {
                    // Every VAT entry is checked, and each amount with too many decimals adds its
                    // own error.
                    foreach (auditfileCompanyLocationCashregisterCashtransactionVat cashTransactionVat in cashTransaction.vat)
                    {
                        // Rounding to two places changes only values with more than two decimals.
                        // Example: 12.3456 rounds to 12.35, which differs, so an error is added;
                        // 12.30 stays equal and passes.
                        if (Math.Round(cashTransactionVat.vatBasAmnt, 2) != cashTransactionVat.vatBasAmnt)
                            errors.Add(new ValidationError(ErrorLevel.Error, $"VAT base amount '{cashTransactionVat.vatBasAmnt}' has more than 2 decimal places.", ""));

                        if (Math.Round(cashTransactionVat.vatAmnt, 2) != cashTransactionVat.vatAmnt)
                            errors.Add(new ValidationError(ErrorLevel.Error, $"VAT amount for cash sales '{cashTransactionVat.vatAmnt}' has more than 2 decimal places.", ""));
                    }
                }

                // decimal places check round off 2
                if (cashTransaction.ctLine != null)
                {
                    // The same two-decimal rule applies to both line amounts, including and
                    // excluding VAT.
                    foreach (auditfileCompanyLocationCashregisterCashtransactionCtLine cashTransactionLine in cashTransaction.ctLine)
                    {
                        if (Math.Round(cashTransactionLine.lineAmntIn, 2) != cashTransactionLine.lineAmntIn)
                            errors.Add(new ValidationError(ErrorLevel.Error, $"Line amount (lineAmntIn) '{cashTransactionLine.lineAmntIn}' has more than 2 decimal places.", ""));

                        if (Math.Round(cashTransactionLine.lineAmntEx, 2) != cashTransactionLine.lineAmntEx)
                            errors.Add(new ValidationError(ErrorLevel.Error, $"Line amount (lineAmntEx) '{cashTransactionLine.lineAmntEx}' has more than 2 decimal places.", ""));
                    }
                }

                // Updated only after all checks, so the next iteration verifies its signature
                // against this transaction.
                previousTransaction = cashTransaction;
                firstTransaction = false;
            }

            // Sums totalCashSaleAmnt over every event that has a cash sales report, not only the
            // closing events.
            decimal reportTotalCashSales = 0;
            // A null event array is treated as empty, so no event checks run.
            foreach (auditfileCompanyLocationCashregisterEvent auditFileEvent in auditFile.company.location[0].cashregister[0].@event ?? Enumerable.Empty<auditfileCompanyLocationCashregisterEvent>())
            {
                // Event errors use eventID as their reference, instead of the file name used
                // above.
                errors.ValidateStringMinLength(auditFileEvent.eventText, 1, $"auditFile.company.location[0].cashregister[0].@event[{auditFileEvent.eventID}].eventText", auditFileEvent.eventID);
                errors.ValidateStringMaxLength(auditFileEvent.eventText, 9999, $"auditFile.company.location[0].cashregister[0].@event[{auditFileEvent.eventID}].eventText", auditFileEvent.eventID);
                // A missing empID fails here and also in the employee-table lookup below, so it
                // produces two errors.
                errors.ValidateStringIsNotNullOrEmpty(auditFileEvent.empID, $"auditFile.company.location[0].cashregister[0].@event[{auditFileEvent.eventID}].empId", auditFileEvent.eventID);

                // check employee in employee table
                if (auditFile.company.employees.Any(a => a.empID == auditFileEvent.empID) == false)
                    errors.Add(new ValidationError(ErrorLevel.Error, "Event empID '" + auditFileEvent.empID + "' not defined in employee table.", auditFileEvent.eventID));

                // decimal places check round off 2
                if (auditFileEvent.eventReport?.reportTotalCashSales != null)
                {
                    // check total cash sales
                    if (Math.Round(auditFileEvent.eventReport.reportTotalCashSales.totalCashSaleAmnt, 2) != auditFileEvent.eventReport.reportTotalCashSales.totalCashSaleAmnt)
                        errors.Add(new ValidationError(ErrorLevel.Error, $"Total cash sales amount (totalCashSaleAmnt) '{auditFileEvent.eventReport.reportTotalCashSales.totalCashSaleAmnt}' has more than 2 decimal places.", ""));

                    // Added even when the amount failed the decimal check.
                    reportTotalCashSales += auditFileEvent.eventReport.reportTotalCashSales.totalCashSaleAmnt;
                }

                // Check existence of elements, if event is closing period
                if (auditFileEvent.eventType == "FiscalPeriodClosingDay")
                {
                    // For a closing event, a missing report is one error. Otherwise, each of the
                    // six required report sections that is null adds its own error.
                    if (auditFileEvent.eventReport == null)
                        errors.Add(new ValidationError(ErrorLevel.Error, $"EventReport must not be empty for FiscalPeriodClosingDay.", ""));
                    else
                    {
                        if (auditFileEvent.eventReport.reportTotalCashSales == null)
                            errors.Add(new ValidationError(ErrorLevel.Error, $"Structure type reportTotalCashSales must not be empty for FiscalPeriodClosingDay.", ""));
                        if (auditFileEvent.eventReport.reportArtGroups == null)
                            errors.Add(new ValidationError(ErrorLevel.Error, $"Structure type reportArtGroups must not be empty for FiscalPeriodClosingDay.", ""));
                        if (auditFileEvent.eventReport.reportPayments == null)
                            errors.Add(new ValidationError(ErrorLevel.Error, $"Structure type reportPayments must not be empty for FiscalPeriodClosingDay.", ""));
                        if (auditFileEvent.eventReport.reportEmpPayments == null)
                            errors.Add(new ValidationError(ErrorLevel.Error, $"Structure type reportEmpPayments must not be empty for FiscalPeriodClosingDay.", ""));
                        if (auditFileEvent.eventReport.reportTip == null)
                            errors.Add(new ValidationError(ErrorLevel.Error, $"Structure type reportTip must not be empty for FiscalPeriodClosingDay.", ""));
                        if (auditFileEvent.eventReport.reportCashSalesVat == null)
                            errors.Add(new ValidationError(ErrorLevel.Error, $"Structure type reportCashSalesVat must not be empty for FiscalPeriodClosingDay.", ""));
                    }
                }
            }
            
            // Reaching here means no early return was taken. The list can still hold errors and
            // warnings from every stage.
            return errors;
        }


        /// <summary>
        /// Validates a set of already-deserialized files. The dictionary keys are used as file
        /// names for the naming checks, and a null numFiles skips the count check.
        /// </summary>
        public static List<ValidationError> ValidateAuditFiles(Dictionary<string, auditfile> auditFiles, TimeZoneInfo timeZoneInfo, int? numFiles = null)
        {
            List<ValidationError> errors = new List<ValidationError>();
            
            // 1. check number of audit files if given numFiles is not null
            if (numFiles != null && auditFiles.Keys.Count != numFiles.Value)
                errors.Add(new ValidationError(ErrorLevel.Error, $"Number of audit files wrong, expected: {numFiles.Value}, found: {auditFiles.Keys.Count}.", ""));


            // 2. check if all control totals match for all audit files (last FiscalPeriodClosingDay event)
            GrandTotals grandTotals = new GrandTotals();

            // Files are processed in dictionary key order, which decides how many earlier totals
            // grandTotals holds when each file is validated.
            foreach (string key in auditFiles.Keys)
            {
                auditfile auditFile = auditFiles[key];
                // Each file's name check expects the given numFiles, or the actual file count when
                // none was given. Example: three files and null numFiles means every name must end
                // in "_3.xml".
                errors.AddRange(ValidateAuditFileObject(auditFile, timeZoneInfo, key, numFiles ?? auditFiles.Keys.Count, grandTotals));

                // The totals are added after the file is validated, so each call sees only the
                // totals of files before it. A file with no closing event, or with any null step
                // in the chain, adds 0.
                grandTotals.GrandTotalSales += auditFile?.company?.location?[0]?.cashregister?[0]?.@event?.FirstOrDefault(w => w.eventType == "FiscalPeriodClosingDay")?.eventReport?.reportGrandTotalSales ?? 0;
                grandTotals.GrandTotalSalesNet += auditFile?.company?.location?[0]?.cashregister?[0]?.@event?.FirstOrDefault(w => w.eventType == "FiscalPeriodClosingDay")?.eventReport?.reportGrandTotalSalesNet ?? 0;
                grandTotals.GrandTotalReturn += auditFile?.company?.location?[0]?.cashregister?[0]?.@event?.FirstOrDefault(w => w.eventType == "FiscalPeriodClosingDay")?.eventReport?.reportGrandTotalReturn ?? 0;
            }

            // Errors from all files are merged into one list, and each entry carries its own file
            // name or ID as reference.
            return errors;
        }

        /// <summary>
        /// Entry point for a zipped set of audit files. Only a null stream throws here; any
        /// problems with the content come back as validation errors.
        /// </summary>
        public static List<ValidationError> ValidateAuditFile(Stream zipStream, TimeZoneInfo timeZoneInfo, int? numFiles = null)
        {
            // The stream must be non-null before it is unpacked, because nothing else guards it.
            if (zipStream == null)
                throw new ArgumentNullException(nameof(zipStream));

            // load and deserialize audit files
            return ValidateAuditFiles(SaftStorageConnector.GetAuditFilesFromZipStream(zipStream), timeZoneInfo, numFiles);
        }
    }
}
