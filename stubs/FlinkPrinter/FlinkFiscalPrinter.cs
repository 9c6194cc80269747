// Stand-in for the Flink fiscal printer: the device state (open receipt, receipt counter, daily totals), the fiscal
// memory (one record per Z report) and the electronic journal (KLEN: the printed lines of every document, per Z report).
using System.Globalization;
using System.Text;

namespace FlinkPrinter;

public sealed class FlinkFiscalPrinter
{
    private const string Header = ",1,______,_,__;";
    private const int FiscalMemorySize = 1825; // Z report records the fiscal memory holds
    private static readonly CultureInfo Inv = CultureInfo.InvariantCulture;

    private readonly object _lock = new();
    private readonly List<Receipt> _receipts = new();
    private readonly List<ZReport> _fiscalMemory = new();
    private readonly List<string> _journal = new(); // lines of the current day (since the last Z report)
    private readonly Queue<string> _klenPages = new();
    private readonly DayTotals _day = new();
    private Receipt _open;
    private TimeSpan _clockOffset = TimeSpan.FromMinutes(3); // an unsynchronised device clock

    private readonly bool _memoryLeftOnly;
    private int _paperLines; // lines left on the paper roll: every journal line of a document is printed

    /// <param name="memoryLeftOnly">the Romanian model answers the memory status with the records left only</param>
    public FlinkFiscalPrinter(string fiscalMemoryNumber, bool memoryLeftOnly = false, int paperLines = 100000)
    {
        FiscalMemoryNumber = fiscalMemoryNumber;
        _memoryLeftOnly = memoryLeftOnly;
        _paperLines = paperLines;
    }

    public string FiscalMemoryNumber { get; }

    private DateTime Now => DateTime.Now + _clockOffset;

    private int LastReceiptNumber => _receipts.Where(r => r.Fiscal).Select(r => r.Number).DefaultIfEmpty(0).Max();

    public string ReadStatus(string body)
    {
        lock (_lock)
            return $"STATUS;{(_paperLines > 0 ? "OK" : "ERROR;PaperOut")};FMNumber;{FiscalMemoryNumber};DocumentOpen;{(_open != null ? 1 : 0)};Z;{_fiscalMemory.Count + 1}\r\n";
    }

    /// <summary>
    /// Runs the command lines in order. A failing command ends the batch: the open document is cancelled (nothing of it is
    /// booked) and the answer is the ERROR_CODE line.
    /// </summary>
    public string Execute(string body)
    {
        lock (_lock)
        {
            var answer = new StringBuilder();
            var documentCommands = false;
            var lines = body.Split(new[] { "\r\n", "\n" }, StringSplitOptions.RemoveEmptyEntries);
            var previous = ' ';
            var journalLines = _journal.Count;
            for (var i = 0; i < lines.Length; i++)
            {
                var line = lines[i].Trim();
                if (line.Length == 0) continue;
                var command = line[0];
                var fieldStart = line.IndexOf(';');
                var fields = fieldStart < 0 ? Array.Empty<string>() : line.Substring(fieldStart + 1).Split(';');
                try
                {
                    if ("SYTIKMNOCPZ".IndexOf(command) >= 0) documentCommands = true;
                    if (documentCommands && _paperLines <= 0) throw new PrinterException(-100010, "Paper out");
                    Run(command, fields, previous, answer);
                }
                catch (PrinterException e)
                {
                    if (_open != null)
                    {
                        _journal.Add($"*** CANCELLED: {e.Message}");
                        _open = null;
                    }
                    return $"J{Header}ERROR_CODE;{e.Code};{e.Message} (line {i + 1}: '{line}')\r\n";
                }
                previous = command;
            }
            _paperLines -= Math.Max(0, _journal.Count - journalLines);

            if (documentCommands)
            {
                answer.Append($"J{Header}LastReceiptNumber;{LastReceiptNumber}\r\n");
                answer.Append($"J{Header}FMNumber;{FiscalMemoryNumber}\r\n");
            }
            return answer.ToString();
        }
    }

    private void Run(char command, string[] fields, char previous, StringBuilder answer)
    {
        switch (command)
        {
            case 'S': ItemSale(fields); break;
            case 'T': Payment(fields, previous, answer); break;
            case 'I': CashInOut(fields, answer); break;
            case 'Y': OpenNonFiscal(fields); break;
            case 'P': PrintText(fields); break;
            case 'K': OpenReturn(fields); break;
            case 'M': ReturnDetails(fields); break;
            case 'N': Cancel(); break;
            case 'O': ItemDelete(fields); break;
            case 'C': Discount(fields); break;
            case 'V': Special(fields, answer); break;
            case 'Z': DailyClosing(answer); break;
            case 'L': Service(fields, answer); break;
            case 'E':
                answer.Append($"J{Header}Display;{Field(fields, 0)};{Field(fields, 1)}\r\n");
                break;
            case 'G': Status(fields, answer); break;
            case 'D': Duplicate(fields, answer); break;
            case 'R': Reports(fields, answer); break;
            default: throw new PrinterException(-100001, $"Unknown command '{command}'");
        }
    }

    // ---------------- receipts ----------------

    private Receipt OpenFiscal(bool isReturn)
    {
        if (_open == null)
            _open = new Receipt { Fiscal = true, Return = isReturn, Opened = Now };
        return _open;
    }

    private void ItemSale(string[] fields)
    {
        var receipt = OpenFiscal(false);
        if (!receipt.Fiscal) throw new PrinterException(-111002, "Item sale is not allowed in a non-fiscal receipt");
        var name = Field(fields, 0);
        var price = Amount(fields, 1, "price");
        var quantity = Amount(fields, 2, "quantity");
        if (quantity <= 0) throw new PrinterException(-111020, "Quantity must be greater than 0");
        var taxGroupText = Field(fields, 5);
        if (!int.TryParse(taxGroupText, out var taxGroup) || taxGroup < 1 || taxGroup > 8)
            throw new PrinterException(-111024, $"Invalid tax group '{taxGroupText}'");
        var amount = Math.Round(price * quantity, 2, MidpointRounding.AwayFromZero);
        if (receipt.Return != (amount < 0) && amount != 0)
            throw new PrinterException(-111025, receipt.Return ? "A return receipt takes negative amounts only" : "Negative amounts need a return receipt");
        var unit = Field(fields, 10);
        receipt.Items.Add(new Item(Field(fields, 7), name, amount, taxGroup));
        receipt.Lines.Add($"{name}");
        receipt.Lines.Add($"  {quantity.ToString("0.000", Inv)}{(unit.Length > 0 ? " " + unit : "")} x {price.ToString("0.00", Inv)} = {amount.ToString("0.00", Inv)} {TaxLetter(taxGroup)}");
    }

    private void Payment(string[] fields, char previous, StringBuilder answer)
    {
        var code = (int)Amount(fields, 0, "payment code");
        var sum = Amount(fields, 1, "sum");
        if (code < 0 || code > 9) throw new PrinterException(-111030, $"Invalid payment code {code}");

        if (_open == null)
        {
            // the cash paid in or out by the service document just printed
            if (previous == 'I' || previous == 'T')
            {
                _journal.Add($"  PAYMENT {code} {sum.ToString("0.00", Inv)}");
                return;
            }
            throw new PrinterException(-111015, "No receipt is open");
        }

        var receipt = _open;
        if (!receipt.Fiscal)
        {
            // a non-fiscal receipt is closed by a zero total
            receipt.Number = _receipts.Count(r => !r.Fiscal) + 1;
            receipt.Closed = Now;
            receipt.Lines.Add("NON-FISCAL RECEIPT");
            Close(receipt);
            return;
        }

        var total = receipt.Total;
        if (receipt.Items.Count == 0 && total == 0)
        {
            if (sum != 0) throw new PrinterException(-111016, "Payment without items");
        }
        // a zero sum pays what is left
        var paid = sum == 0 ? total - receipt.Paid : sum;
        receipt.Payments.Add((code, paid));
        receipt.Lines.Add($"PAYMENT {code}: {paid.ToString("0.00", Inv)}");

        var complete = total >= 0 ? receipt.Paid >= total : receipt.Paid <= total;
        if (!complete) return;

        var change = receipt.Paid - total;
        receipt.Number = LastReceiptNumber + 1;
        receipt.Closed = Now;
        receipt.Lines.Insert(0, $"{(receipt.Return ? "RETURN RECEIPT" : "FISCAL RECEIPT")} No {receipt.Number:D6}  {receipt.Closed:dd.MM.yyyy HH:mm:ss}");
        foreach (var group in receipt.Items.GroupBy(i => i.TaxGroup).OrderBy(g => g.Key))
            receipt.Lines.Add($"TOTAL {TaxLetter(group.Key)} {group.Sum(i => i.Amount).ToString("0.00", Inv)}");
        receipt.Lines.Add($"TOTAL {total.ToString("0.00", Inv)}");
        if (change != 0) receipt.Lines.Add($"CHANGE {change.ToString("0.00", Inv)}");
        receipt.Lines.Add($"FM {FiscalMemoryNumber}");

        _day.Receipts++;
        foreach (var item in receipt.Items)
        {
            _day.ByTaxGroup.TryGetValue(item.TaxGroup, out var value);
            _day.ByTaxGroup[item.TaxGroup] = value + item.Amount;
        }
        foreach (var (paymentCode, amount) in receipt.Payments)
        {
            _day.ByPayment.TryGetValue(paymentCode, out var value);
            _day.ByPayment[paymentCode] = value + amount;
        }
        if (receipt.Return) _day.Returns += total;
        Close(receipt);
        answer.Append($"J{Header}Receipt;{receipt.Number};{total.ToString("0.00", Inv)};{change.ToString("0.00", Inv)}\r\n");
    }

    private void Close(Receipt receipt)
    {
        receipt.ZNumber = _fiscalMemory.Count + 1;
        _receipts.Add(receipt);
        _journal.AddRange(receipt.Lines);
        _open = null;
    }

    private void CashInOut(string[] fields, StringBuilder answer)
    {
        if (_open != null) throw new PrinterException(-111040, "Cash in/out is not allowed while a receipt is open");
        var sign = Field(fields, 0) == "1" ? -1 : 1;
        var amount = Amount(fields, 1, "amount") * sign;
        if (amount < 0 && _day.CashInDrawer + amount < 0)
            throw new PrinterException(-111041, $"Not enough cash in the drawer ({_day.CashInDrawer.ToString("0.00", Inv)})");
        if (amount >= 0) _day.CashIn += amount; else _day.CashOut -= amount;
        _journal.Add($"{(amount >= 0 ? "SERVICE CASH IN" : "SERVICE CASH OUT")} {Math.Abs(amount).ToString("0.00", Inv)} {Field(fields, 2)}  {Now:dd.MM.yyyy HH:mm:ss}");
        answer.Append($"J{Header}CashInDrawer;{_day.CashInDrawer.ToString("0.00", Inv)}\r\n");
    }

    private void OpenNonFiscal(string[] fields)
    {
        if (_open != null) throw new PrinterException(-111001, "A receipt is already open");
        _open = new Receipt { Fiscal = false, Opened = Now };
        _open.Lines.AddRange(fields.Where(l => l.Length > 0));
    }

    private void PrintText(string[] fields)
    {
        var receipt = OpenFiscal(false);
        receipt.Lines.AddRange(fields.Where(l => l.Length > 0));
    }

    private void OpenReturn(string[] fields)
    {
        if (_open != null && (_open.Items.Count > 0 || !_open.Fiscal)) throw new PrinterException(-111001, "A receipt is already open");
        OpenFiscal(true).Return = true;
        if (fields.Length > 0 && fields[0].Length > 0) _open.Lines.Add($"REFERENCE RECEIPT {fields[0]}");
    }

    private void ReturnDetails(string[] fields)
    {
        if (_open == null || !_open.Return) throw new PrinterException(-111050, "No return receipt is open");
        var details = fields.Select(p => p.Split('=', 2)).Where(p => p.Length == 2).ToDictionary(p => p[0], p => p[1]);
        foreach (var key in new[] { "original_trans_date", "original_trans_num", "reason" })
            if (!details.TryGetValue(key, out var value) || value.Length == 0)
                throw new PrinterException(-111051, $"Return detail '{key}' missing");
        if (details.TryGetValue("original_trans_num", out var number) && int.TryParse(number, out var original) && original > 0
            && !_receipts.Any(r => r.Fiscal && !r.Return && r.Number == original))
            throw new PrinterException(-111052, $"Original receipt {original} not found in the journal");
        _open.Lines.AddRange(details.Select(d => $"{d.Key}: {d.Value}"));
    }

    private void Cancel()
    {
        if (_open == null) throw new PrinterException(-111015, "No receipt is open");
        _journal.Add($"*** RECEIPT CANCELLED {Now:dd.MM.yyyy HH:mm:ss}");
        _open = null;
    }

    private void ItemDelete(string[] fields)
    {
        var code = Field(fields, 0);
        var item = _open?.Items.LastOrDefault(i => i.Code == code) ?? throw new PrinterException(-111060, $"Item '{code}' not on the receipt");
        _open.Items.Remove(item);
        _open.Items.Add(new Item(code, "VOID " + item.Name, 0, item.TaxGroup));
        _open.Lines.Add($"VOID {item.Name} {(-item.Amount).ToString("0.00", Inv)}");
    }

    private void Discount(string[] fields)
    {
        if (_open == null || _open.Items.Count == 0) throw new PrinterException(-111070, "Discount needs items on an open receipt");
        var surcharge = Field(fields, 0) == "0";
        var percent = Amount(fields, 1, "percent");
        // spread over the items' tax groups in proportion
        foreach (var group in _open.Items.GroupBy(i => i.TaxGroup).ToList())
        {
            var value = Math.Round(group.Sum(i => i.Amount) * percent / 100m, 2, MidpointRounding.AwayFromZero) * (surcharge ? 1 : -1);
            _open.Items.Add(new Item("", surcharge ? "SURCHARGE" : "DISCOUNT", value, group.Key));
        }
        _open.Lines.Add($"{(surcharge ? "SURCHARGE" : "DISCOUNT")} {percent.ToString("0.00", Inv)}%");
    }

    // ---------------- 'V': barcode, fiscal code, memory status, KLEN ----------------

    private void Special(string[] fields, StringBuilder answer)
    {
        var data = Field(fields, 0);
        if (data.StartsWith("[54]"))
        {
            var receipt = _open ?? throw new PrinterException(-111080, "Barcode needs an open receipt");
            var barcode = data.Contains("[09]") ? data.Split("[09]")[1] : Field(fields, 1);
            receipt.Lines.Add($"BARCODE {data.Substring(4).Split("[09]")[0]}: {barcode}");
        }
        else if (data.StartsWith("1$N"))
        {
            var receipt = OpenFiscal(false);
            receipt.Lines.Add($"NIP {data.Substring(3).Replace("[13]", "")}");
        }
        else if (data == "[44]")
        {
            answer.Append(_memoryLeftOnly ? $"W{Header}\\-{FiscalMemorySize - _fiscalMemory.Count}\r\n" : $"W{Header}{_fiscalMemory.Count},{FiscalMemorySize}\r\n");
        }
        else if (data.StartsWith("[77]R,"))
        {
            var range = data.Substring(6).Split(',');
            if (range.Length != 2 || !int.TryParse(range[0], out var from) || !int.TryParse(range[1], out var to) || from < 1 || to < from)
                throw new PrinterException(-111090, $"Invalid KLEN range '{data}'");
            _klenPages.Clear();
            foreach (var z in _fiscalMemory.Where(z => z.Number >= from && z.Number <= to))
                foreach (var line in z.Journal)
                    _klenPages.Enqueue(line);
            answer.Append(NextKlenPage());
        }
        else if (data == "[77]N")
        {
            answer.Append(NextKlenPage());
        }
        else if (data.StartsWith("[7D]3[09]"))
        {
            Duplicate(new[] { "1", "1", data.Split("[09]")[1] }, answer);
        }
        else
        {
            throw new PrinterException(-100002, $"Unknown custom command '{data}'");
        }
    }

    private string NextKlenPage() => _klenPages.Count > 0 ? $"W{Header}*,P,{_klenPages.Dequeue()}\r\n" : $"W{Header}F\r\n";

    // ---------------- closing, time, drawer, status, duplicate, reports ----------------

    private void DailyClosing(StringBuilder answer)
    {
        if (_open != null) throw new PrinterException(-112001, "Daily closing is not allowed while a receipt is open");
        if (_fiscalMemory.Count >= FiscalMemorySize) throw new PrinterException(-112002, "Fiscal memory is full");
        var report = new ZReport
        {
            Number = _fiscalMemory.Count + 1,
            Date = Now,
            Receipts = _day.Receipts,
            ByTaxGroup = new SortedDictionary<int, decimal>(_day.ByTaxGroup),
            ByPayment = new SortedDictionary<int, decimal>(_day.ByPayment),
            Returns = _day.Returns,
            CashIn = _day.CashIn,
            CashOut = _day.CashOut,
            FirstReceipt = _receipts.Where(r => r.Fiscal && r.ZNumber == _fiscalMemory.Count + 1).Select(r => r.Number).DefaultIfEmpty(0).Min(),
            LastReceipt = _receipts.Where(r => r.Fiscal && r.ZNumber == _fiscalMemory.Count + 1).Select(r => r.Number).DefaultIfEmpty(0).Max(),
        };
        report.Journal.AddRange(_journal);
        report.Journal.Add($"Z REPORT No {report.Number:D4}  {report.Date:dd.MM.yyyy HH:mm:ss}  RECEIPTS {report.Receipts}  TOTAL {report.Total.ToString("0.00", Inv)}");
        _fiscalMemory.Add(report);
        _journal.Clear();
        _day.Reset();
        foreach (var line in report.Describe(true))
            answer.Append($"J{Header}{line}\r\n");
    }

    private void Service(string[] fields, StringBuilder answer)
    {
        switch (Field(fields, 0))
        {
            case "SynchronizeTime":
                var before = Now;
                _clockOffset = TimeSpan.Zero;
                answer.Append($"J{Header}DateTime;{Now:yyyy-MM-dd HH:mm:ss};Corrected;{(int)(Now - before).TotalSeconds}\r\n");
                break;
            case "OPENDRAWER":
                answer.Append($"J{Header}Drawer;Open\r\n");
                break;
            default:
                throw new PrinterException(-100003, $"Unknown service command '{Field(fields, 0)}'");
        }
    }

    private void Status(string[] fields, StringBuilder answer)
    {
        switch (Field(fields, 0))
        {
            case "LastReceiptNumber":
                answer.Append($"J{Header}LastReceiptNumber;{LastReceiptNumber}\r\n");
                break;
            default:
                throw new PrinterException(-100004, $"Unknown status '{Field(fields, 0)}'");
        }
    }

    private void Duplicate(string[] fields, StringBuilder answer)
    {
        var number = (int)Amount(fields, 2, "receipt number");
        var receipt = _receipts.FirstOrDefault(r => r.Fiscal && r.Number == number) ?? throw new PrinterException(-113001, $"Receipt {number} not in the journal");
        if (receipt.Duplicated) throw new PrinterException(-113002, $"A duplicate of receipt {number} was already printed");
        receipt.Duplicated = true;
        _journal.Add($"DUPLICATE OF RECEIPT No {number:D6}");
        foreach (var line in receipt.Lines.Prepend("DUPLICATE"))
            answer.Append($"J{Header}{line}\r\n");
    }

    private void Reports(string[] fields, StringBuilder answer)
    {
        IEnumerable<ZReport> selected;
        var detailed = false;
        switch (Field(fields, 0))
        {
            case "5":
            case "6":
                detailed = Field(fields, 0) == "6";
                var from = Date(Field(fields, 1));
                var till = Date(Field(fields, 2));
                selected = _fiscalMemory.Where(z => z.Date.Date >= from && z.Date.Date <= till);
                break;
            case "7":
                var first = (int)Amount(fields, 1, "from block");
                var last = (int)Amount(fields, 2, "to block");
                selected = _fiscalMemory.Where(z => z.Number >= first && z.Number <= last);
                detailed = true;
                break;
            default:
                throw new PrinterException(-114001, $"Unknown report '{Field(fields, 0)}'");
        }

        var list = selected.ToList();
        if (list.Count == 0)
        {
            answer.Append($"J{Header}NoData\r\n");
            return;
        }
        foreach (var z in list)
            foreach (var line in z.Describe(detailed))
                answer.Append($"J{Header}{line}\r\n");
        answer.Append($"J{Header}ReportTotal;{list.Count};{list.Sum(z => z.Total).ToString("0.00", Inv)}\r\n");
    }

    // ---------------- helpers ----------------

    private static string Field(string[] fields, int index) => index < fields.Length ? fields[index] : "";

    private static decimal Amount(string[] fields, int index, string what)
    {
        if (!decimal.TryParse(Field(fields, index), NumberStyles.Number, Inv, out var value))
            throw new PrinterException(-100010, $"Invalid {what} '{Field(fields, index)}'");
        return value;
    }

    private static DateTime Date(string ddMMyy)
    {
        if (!DateTime.TryParseExact(ddMMyy, "ddMMyy", Inv, DateTimeStyles.None, out var date))
            throw new PrinterException(-100011, $"Invalid date '{ddMMyy}'");
        return date;
    }

    private static string TaxLetter(int taxGroup) => ((char)('A' + taxGroup - 1)).ToString();

    private sealed class Receipt
    {
        public bool Fiscal;
        public bool Return;
        public bool Duplicated;
        public int Number;
        public int ZNumber;
        public DateTime Opened;
        public DateTime Closed;
        public readonly List<Item> Items = new();
        public readonly List<(int Code, decimal Amount)> Payments = new();
        public readonly List<string> Lines = new();
        public decimal Total => Items.Sum(i => i.Amount);
        public decimal Paid => Payments.Sum(p => p.Amount);
    }

    private sealed record Item(string Code, string Name, decimal Amount, int TaxGroup);

    private sealed class DayTotals
    {
        public int Receipts;
        public readonly Dictionary<int, decimal> ByTaxGroup = new();
        public readonly Dictionary<int, decimal> ByPayment = new();
        public decimal Returns, CashIn, CashOut;
        public decimal CashInDrawer => (ByPayment.TryGetValue(0, out var cash) ? cash : 0) + CashIn - CashOut;

        public void Reset()
        {
            Receipts = 0;
            ByTaxGroup.Clear();
            ByPayment.Clear();
            Returns = CashIn = CashOut = 0;
        }
    }

    private sealed class ZReport
    {
        public int Number;
        public DateTime Date;
        public int Receipts, FirstReceipt, LastReceipt;
        public SortedDictionary<int, decimal> ByTaxGroup, ByPayment;
        public decimal Returns, CashIn, CashOut;
        public readonly List<string> Journal = new();
        public decimal Total => ByTaxGroup.Values.Sum();

        public IEnumerable<string> Describe(bool detailed)
        {
            yield return $"ZReport;{Number};{Date:yyyy-MM-dd HH:mm:ss};Receipts;{Receipts};Total;{Total.ToString("0.00", Inv)}";
            if (!detailed) yield break;
            yield return $"ZReceipts;{Number};{FirstReceipt};{LastReceipt}";
            foreach (var (group, value) in ByTaxGroup)
                yield return $"ZTaxGroup;{Number};{TaxLetter(group)};{value.ToString("0.00", Inv)}";
            foreach (var (code, value) in ByPayment)
                yield return $"ZPayment;{Number};{code};{value.ToString("0.00", Inv)}";
            yield return $"ZReturns;{Number};{Returns.ToString("0.00", Inv)}";
            yield return $"ZCash;{Number};In;{CashIn.ToString("0.00", Inv)};Out;{CashOut.ToString("0.00", Inv)}";
        }
    }
}

public sealed class PrinterException : Exception
{
    public PrinterException(int code, string message) : base(message) => Code = code;
    public int Code { get; }
}
