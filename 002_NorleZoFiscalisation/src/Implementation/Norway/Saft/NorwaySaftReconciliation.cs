/*
 * Recomputes the arithmetic of a Norwegian SAF-T cash-register audit file and checks its internal
 * references and numbering, returning each finding as a readable message instead of throwing.
 * Reconcile walks every cash transaction to compare payment sums and per-line net-plus-VAT against
 * the stated gross within Tolerance. It then passes the same growing list to three helper passes
 * in a fixed order: basics codes, master-data references, and per-register numbering and event
 * links. Every pass reaches the registers through AllRegisters, and most arrays that may be null
 * are read as empty, so missing optional sections produce no findings.
 */
namespace NorleZo.Fiscalisation.Implementation.Norway.Saft;

using System.Globalization;
using NorleZo.Fiscalisation.Implementation.Norway.Saft.Model;

/// <summary>
/// Arithmetic cross-checks between the totals carried in a SAF-T file and the detail lines they
/// are derived from. Complements <see cref="NorwaySaftValidator"/>, which only checks structure.
/// </summary>
public static class NorwaySaftReconciliation
{
    /// <summary>Rounding drift, in file currency, tolerated when two independently rounded totals are compared.</summary>
    public static readonly decimal Tolerance = 0.02m;

    /// <summary>
    /// Recomputes the derived totals and checks references and numbering; returns one message per discrepancy.
    /// </summary>
    public static IReadOnlyList<string> Reconcile(auditfile file)
    {
        // Only a null file is rejected; a file with no company or locations produces an empty
        // list, because every pass treats missing sections as empty.
        if (file == null)
        {
            throw new ArgumentNullException(nameof(file));
        }

        var discrepancies = new List<string>();

        // Transactions are flattened across all locations and registers, and a register whose
        // cashtransaction array is null contributes none.
        foreach (auditfileCompanyLocationCashregisterCashtransaction transaction in AllRegisters(file)
                     .SelectMany(r => r.cashtransaction ?? []))
        {
            // The property pattern admits only a non-null, non-empty payment array, so a
            // transaction with no payments is never compared against transAmntIn.
            if (transaction.payment is { Length: > 0 })
            {
                decimal paidSum = transaction.payment.Sum(p => p.paidAmnt);
                // Example: payments of 50.00 and 49.99 sum to 99.99 against transAmntIn 100.00, a
                // drift of 0.01, which passes; a sum of 99.97 drifts 0.03 and is reported. The
                // comparison is strict, so a drift of exactly 0.02 passes.
                decimal paidDrift = Math.Abs(paidSum - transaction.transAmntIn);
                if (paidDrift > Tolerance)
                {
                    // Amounts are formatted with the invariant culture so the messages use '.' as
                    // the decimal separator whatever the thread culture is.
                    discrepancies.Add(
                        $"Transaction '{transaction.nr}': payments sum to {paidSum.ToString(CultureInfo.InvariantCulture)} " +
                        $"but transAmntIn is {transaction.transAmntIn.ToString(CultureInfo.InvariantCulture)} " +
                        $"(drift {paidDrift.ToString(CultureInfo.InvariantCulture)}).");
                }
            }

            // This skips only the line checks; the payment check for this transaction has already
            // run.
            if (transaction.ctLine == null)
            {
                continue;
            }

            // Null lines and lines without a vat element are filtered out, since there is no VAT
            // amount to recompose their gross from.
            foreach (auditfileCompanyLocationCashregisterCashtransactionCtLine line in transaction.ctLine
                         .Where(l => l?.vat != null))
            {
                // Example: net 80.00 plus VAT 20.00 gives 100.00; a stated gross of 100.01 drifts
                // 0.01 and passes, while 100.05 is reported.
                decimal recomposed = line.lineAmntEx + line.vat.vatAmnt;
                decimal lineDrift = Math.Abs(recomposed - line.lineAmntIn);
                if (lineDrift > Tolerance)
                {
                    discrepancies.Add(
                        $"Transaction '{transaction.nr}' line '{line.lineID}': net {line.lineAmntEx.ToString(CultureInfo.InvariantCulture)} + " +
                        $"VAT {line.vat.vatAmnt.ToString(CultureInfo.InvariantCulture)} != gross {line.lineAmntIn.ToString(CultureInfo.InvariantCulture)} " +
                        $"(drift {lineDrift.ToString(CultureInfo.InvariantCulture)}).");
                }
            }
        }

        // The helpers append after the arithmetic findings, so messages come out grouped as
        // arithmetic, basics, master data, then timeline.
        AddDanglingReferenceDiscrepancies(file, discrepancies);
        AddMasterDataReferenceDiscrepancies(file, discrepancies);
        AddTimelineDiscrepancies(file, discrepancies);

        return discrepancies;
    }

    private static void AddDanglingReferenceDiscrepancies(
        auditfile file,
        List<string> discrepancies)
    {
        // Basics are read once and serve both the uniqueness check and the set that codes
        // elsewhere in the file must resolve against.
        auditfileCompanyBasic[] basics = file.company?.basics ?? [];
        foreach (IGrouping<string, auditfileCompanyBasic> group in basics
                     .GroupBy(b => b.basicID)
                     .Where(g => g.Count() > 1))
        {
            discrepancies.Add(
                $"basics: basicID '{group.Key}' is declared {group.Count()} times (must be unique).");
        }

        // Null and empty IDs are kept out of the set, and a duplicated basicID collapses to one
        // entry, so references to it still resolve even though the duplicate itself is reported
        // above.
        var declared = new System.Collections.Generic.HashSet<string>(
            basics.Select(b => b.basicID).Where(id => !string.IsNullOrEmpty(id)));

        // The local function closes over declared and discrepancies. A null or empty code is
        // treated as absent and is not reported.
        void Check(string? value, string what)
        {
            if (!string.IsNullOrEmpty(value) && !declared.Contains(value))
            {
                discrepancies.Add(what + " '" + value + "' does not resolve to a declared basics/basicID.");
            }
        }

        foreach (auditfileCompanyLocationCashregister register in AllRegisters(file))
        {
            foreach (auditfileCompanyLocationCashregisterEvent ev in register.@event ?? [])
            {
                Check(ev.eventType, "event/eventType");
                foreach (var ag in ev.eventReport?.reportArtGroups ?? [])
                {
                    // eventReport is non-null here because the loop only runs when reportArtGroups
                    // was reached through it.
                    Check(ag.artGroupID, "report '" + ev.eventReport.reportID + "' reportArtGroup/artGroupID");
                }
            }
            foreach (auditfileCompanyLocationCashregisterCashtransaction t in register.cashtransaction ?? [])
            {
                Check(t.transType, "transaction '" + t.nr + "' transType");
                foreach (var ct in t.ctLine ?? [])
                {
                    Check(ct.lineType, "transaction '" + t.nr + "' ctLine/lineType");
                    Check(ct.artGroupID, "transaction '" + t.nr + "' ctLine/artGroupID");
                }
                foreach (var p in t.payment ?? [])
                {
                    Check(p.paymentType, "transaction '" + t.nr + "' payment/paymentType");
                }
                foreach (var r in t.raise ?? [])
                {
                    Check(r.raiseType, "transaction '" + t.nr + "' raise/raiseType");
                }
                foreach (var d in t.discount ?? [])
                {
                    Check(d.dscTp, "transaction '" + t.nr + "' discount/dscTp");
                }
                foreach (var s in t.savings ?? [])
                {
                    Check(s.savingsType, "transaction '" + t.nr + "' savings/savingsType");
                }
            }
        }
    }

    private static void AddMasterDataReferenceDiscrepancies(
        auditfile file,
        List<string> discrepancies)
    {
        auditfileCompanyEmployee[] employees = file.company?.employees ?? [];
        auditfileCompanyArticle[] articles = file.company?.articles ?? [];

        // Both sets drop null and empty IDs, so an employee or article declared without an ID can
        // never be referenced successfully.
        var declaredEmployees = new System.Collections.Generic.HashSet<string>(
            employees.Select(e => e.empID).Where(id => !string.IsNullOrEmpty(id)));
        var declaredArticles = new System.Collections.Generic.HashSet<string>(
            articles.Select(a => a.artID).Where(id => !string.IsNullOrEmpty(id)));

        // Only the presence of a ledger is recorded; its entries are not read, so once any ledger
        // is exported every accID passes.
        bool hasLedger = (file.company?.generalLedger?.Length ?? 0) > 0;

        void CheckEmployee(string? value, string what)
        {
            if (!string.IsNullOrEmpty(value) && !declaredEmployees.Contains(value))
            {
                discrepancies.Add(what + " '" + value + "' does not resolve to a declared employees/employee/empID.");
            }
        }

        // accID points at the company's general ledger. With no ledger there is nothing to
        // resolve against, so any account reference is reported.
        void CheckAccount(string? value, string what)
        {
            if (!string.IsNullOrEmpty(value) && !hasLedger)
            {
                discrepancies.Add(what + " '" + value + "' references a ledger account, but no generalLedger is exported to resolve it.");
            }
        }

        // Report IDs are collected across all registers, which makes the uniqueness check below
        // file-wide rather than per register.
        var reportIds = new List<string>();

        foreach (auditfileCompanyLocationCashregister register in AllRegisters(file))
        {
            foreach (auditfileCompanyLocationCashregisterEvent ev in register.@event ?? [])
            {
                CheckEmployee(ev.empID, $"event '{ev.eventID}' empID");

                if (ev.eventReport != null)
                {
                    if (!string.IsNullOrEmpty(ev.eventReport.reportID))
                    {
                        reportIds.Add(ev.eventReport.reportID);
                    }

                    foreach (var row in ev.eventReport.reportEmpArtGroups ?? [])
                    {
                        CheckEmployee(row.empID, $"report '{ev.eventReport.reportID}' reportEmpArtGroup/empID");
                    }
                    foreach (var row in ev.eventReport.reportEmpPayments ?? [])
                    {
                        CheckEmployee(row.empID, $"report '{ev.eventReport.reportID}' reportEmpPayment/empID");
                    }
                    foreach (var row in ev.eventReport.reportEmpOpeningChangeFloats ?? [])
                    {
                        CheckEmployee(row.empID, $"report '{ev.eventReport.reportID}' reportEmpOpeningChangeFloat/empID");
                    }
                }
            }

            foreach (auditfileCompanyLocationCashregisterCashtransaction transaction in register.cashtransaction ?? [])
            {
                CheckEmployee(transaction.empID, $"transaction '{transaction.nr}' empID");

                foreach (auditfileCompanyLocationCashregisterCashtransactionVat vat in transaction.vat ?? [])
                {
                    CheckAccount(vat.accID, $"transaction '{transaction.nr}' vat/accID");
                }
                foreach (auditfileCompanyLocationCashregisterCashtransactionPayment payment in transaction.payment ?? [])
                {
                    CheckAccount(payment.accID, $"transaction '{transaction.nr}' payment/accID");
                }

                foreach (auditfileCompanyLocationCashregisterCashtransactionCtLine line in transaction.ctLine ?? [])
                {
                    CheckEmployee(line.empID, $"transaction '{transaction.nr}' ctLine '{line.lineID}' empID");
                    // Article references are checked inline because ctLine is the only element
                    // that carries artID.
                    if (!string.IsNullOrEmpty(line.artID) && !declaredArticles.Contains(line.artID))
                    {
                        discrepancies.Add(
                            $"transaction '{transaction.nr}' ctLine '{line.lineID}' artID '{line.artID}' does not resolve to a declared articles/article/artID.");
                    }

                    CheckAccount(line.lineAmntInAccID, $"transaction '{transaction.nr}' ctLine '{line.lineID}' lineAmntInAccID");
                    // Only the line's own vat element is guarded; the transaction-level vat
                    // entries are checked in the loop above.
                    if (line.vat != null)
                    {
                        CheckAccount(line.vat.accID, $"transaction '{transaction.nr}' ctLine '{line.lineID}' vat/accID");
                    }
                }
            }
        }

        // Grouping uses the default string comparer, so IDs that differ only in case count as
        // distinct.
        foreach (IGrouping<string, string> group in reportIds
                     .GroupBy(id => id)
                     .Where(g => g.Count() > 1))
        {
            discrepancies.Add($"eventReport: reportID '{group.Key}' appears {group.Count()} times (must be unique).");
        }
    }

    private static void AddTimelineDiscrepancies(auditfile file, List<string> discrepancies)
    {
        foreach (auditfileCompanyLocationCashregister register in AllRegisters(file))
        {
            auditfileCompanyLocationCashregisterCashtransaction[] transactions = register.cashtransaction ?? [];

            var numbers = new List<int>();
            foreach (auditfileCompanyLocationCashregisterCashtransaction transaction in transactions)
            {
                // NumberStyles.Integer accepts surrounding whitespace and a leading sign. A number
                // that fails to parse is reported and left out of the chain, and the remaining
                // numbers are still checked.
                if (int.TryParse(transaction.nr, NumberStyles.Integer, CultureInfo.InvariantCulture, out int nr))
                {
                    numbers.Add(nr);
                }
                else
                {
                    discrepancies.Add("transaction nr '" + transaction.nr + "' is not a number, so the chain cannot be checked for gaps.");
                }
            }

            // Transactions in a cash register are numbered sequentially; a gap means a signed
            // transaction is missing from the file, a repeat means a number is used twice.
            numbers.Sort();
            // Adjacent pairs of the sorted list are compared. Example: [1, 2, 2, 5] reports nr 2
            // as repeated at i = 2, and at i = 3 reports a jump from 2 to 5 with 5 - 2 - 1 = 2
            // missing. Three copies of one number give two repeat messages. Only gaps between the
            // lowest and highest numbers present are found; the starting number is not checked.
            for (int i = 1; i < numbers.Count; i++)
            {
                if (numbers[i] == numbers[i - 1])
                {
                    discrepancies.Add($"register '{register.registerID}': transaction nr {numbers[i]} appears more than once.");
                }
                else if (numbers[i] != numbers[i - 1] + 1)
                {
                    int missing = numbers[i] - numbers[i - 1] - 1;
                    discrepancies.Add(
                        $"register '{register.registerID}': the transaction chain jumps from nr {numbers[i - 1]} to {numbers[i]} — " +
                        $"{missing} signed transaction(s) are missing from the file.");
                }
            }

            // The set holds only this register's transaction IDs, so an event is matched only
            // against transactions of its own register.
            var transactionIds = new System.Collections.Generic.HashSet<string>(
                transactions.Select(t => t.transID).Where(id => !string.IsNullOrEmpty(id)));

            // An ordinary event that names a transaction must name one in the same file.
            // Events carrying an eventReport are not checked.
            foreach (auditfileCompanyLocationCashregisterEvent ev in register.@event ?? [])
            {
                if (ev.eventReport == null && !string.IsNullOrEmpty(ev.transID) && !transactionIds.Contains(ev.transID))
                {
                    discrepancies.Add($"event '{ev.eventID}' references transID '{ev.transID}', which is not a transaction in this file.");
                }
            }
        }
    }

    /// <summary>
    /// The null-conditional chain yields null when the company or its location array is missing,
    /// and that null is replaced with an empty sequence. Locations that are null or have no
    /// registers are skipped. The sequence is lazy and is re-evaluated on each call, once per pass.
    /// </summary>
    private static IEnumerable<auditfileCompanyLocationCashregister> AllRegisters(auditfile file)
        => file.company?.location?
            .Where(l => l?.cashregister != null)
            .SelectMany(l => l.cashregister)
           ?? Enumerable.Empty<auditfileCompanyLocationCashregister>();
}
