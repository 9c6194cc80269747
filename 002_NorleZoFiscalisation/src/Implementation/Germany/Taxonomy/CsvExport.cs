/*
 * Builds a DSFinV-K export in memory and writes it to a zip stream. A fresh set of tables is made
 * on each call, and each closing adds rows to them. Every row starts with the key of cash register
 * id, closing creation date and closing number, so rows of several closings share one file per
 * table. Rows hold raw values until the end. Each table's ToCsv then formats them, and the tables
 * are written in list order, followed by an index.xml that describes the same tables and
 * separators.
 */
namespace NorleZo.Fiscalisation.Implementation.Germany.Taxonomy;

using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml;
using ICSharpCode.SharpZipLib.Zip;
using Microsoft.Extensions.Logging;
using Newtonsoft.Json;
using NorleZo.Common.Logging;

/// <summary>
/// DSFinV-K export of cash point closings: the CSV files of the single record, master data and
/// cash point closing modules (";" separated, "," decimal symbol, texts in quotes) and the
/// index.xml that describes them, written into a zip stream.
/// </summary>
public class CsvExport : LoggingBase
{
    /// <summary>
    /// The German culture gives the decimal comma: an Amount of 12.5 prints "12,50".
    /// </summary>
    private static readonly CultureInfo Decimals = CultureInfo.GetCultureInfo("de-DE");
    /// <summary>
    /// These key columns precede the columns of every table. The Add helper in _AddClosing puts the
    /// matching key values in front of every row in the same order.
    /// </summary>
    private static readonly string[] Key = { "Z_KASSE_ID", "Z_ERSTELLUNG", "Z_NR" };

    public CsvExport(ILogger logger) : base(logger, nameof(CsvExport))
    {
    }

    /// <summary>
    /// Writes the DSFinV-K files of the closings to the zip stream, each entry name prefixed.
    /// </summary>
    public void ExportToZipStream(List<CashPointClosing> closings, ZipOutputStream zipStream, string folderPrefix)
    {
        // folderPrefix isn't checked; a null prefix concatenates as an empty string, so entries
        // get bare names.
        if (closings == null) throw new ArgumentNullException(nameof(closings));
        if (zipStream == null) throw new ArgumentNullException(nameof(zipStream));

        var tables = _CreateTables();
        // Null closings and closings without a head add no rows. The logged count is
        // closings.Count, so it includes them.
        foreach (var closing in closings.Where(c => c?.Head != null))
        {
            _AddClosing(tables, closing);
        }

        foreach (var table in tables)
        {
            _WriteEntry(zipStream, folderPrefix + table.FileName, table.ToCsv());
        }

        _WriteEntry(zipStream, folderPrefix + "index.xml", _CreateIndex(tables));
        _logger.LogInformation($"DSFinV-K export of {closings.Count} cash point closings written.");
    }

    /// <summary>
    /// The table order here is the order of the zip entries and of the index. The value order in
    /// each Add call must match these column lists after the key.
    /// </summary>
    private static List<Table> _CreateTables() => new()
    {
        new("transactions.csv", "Bonkopf", "BON_ID", "BON_NR", "BON_TYP", "BON_NAME", "TERMINAL_ID", "BON_STORNO", "BON_START", "BON_ENDE", "BEDIENER_ID", "BEDIENER_NAME", "UMS_BRUTTO", "KUNDE_NAME", "KUNDE_ID", "KUNDE_TYP", "KUNDE_STRASSE", "KUNDE_PLZ", "KUNDE_ORT", "KUNDE_LAND", "KUNDE_USTID", "BON_NOTIZ"),
        new("transactions_vat.csv", "Bonkopf_USt", "BON_ID", "UST_SCHLUESSEL", "BON_BRUTTO", "BON_NETTO", "BON_UST"),
        new("allocation_groups.csv", "Bonkopf_AbrKreis", "BON_ID", "ABRECHNUNGSKREIS"),
        new("datapayment.csv", "Bonkopf_Zahlarten", "BON_ID", "ZAHLART_TYP", "ZAHLART_NAME", "ZAHLWAEH_CODE", "ZAHLWAEH_BETRAG", "BASISWAEH_BETRAG"),
        new("references.csv", "Bon_Referenzen", "BON_ID", "POS_ZEILE", "REF_TYP", "REF_NAME", "REF_DATUM", "REF_Z_KASSE_ID", "REF_Z_NR", "REF_BON_ID"),
        new("transactions_tse.csv", "TSE_Transaktionen", "BON_ID", "TSE_ID", "TSE_TANR", "TSE_TA_START", "TSE_TA_ENDE", "TSE_TA_VORGANGSART", "TSE_TA_SIGZ", "TSE_TA_SIG", "TSE_TA_FEHLER", "TSE_TA_VORGANGSDATEN"),
        new("lines.csv", "Bonpos", "BON_ID", "POS_ZEILE", "GUTSCHEIN_NR", "ARTIKELTEXT", "POS_TERMINAL_ID", "GV_TYP", "GV_NAME", "INHAUS", "P_STORNO", "AGENTUR_ID", "ART_NR", "GTIN", "WARENGR_ID", "WARENGR", "MENGE", "FAKTOR", "EINHEIT", "STK_BR"),
        new("lines_vat.csv", "Bonpos_USt", "BON_ID", "POS_ZEILE", "UST_SCHLUESSEL", "POS_BRUTTO", "POS_NETTO", "POS_UST"),
        new("itemamounts.csv", "Bonpos_Preisfindung", "BON_ID", "POS_ZEILE", "TYP", "UST_SCHLUESSEL", "PF_BRUTTO", "PF_NETTO", "PF_UST"),
        new("subitems.csv", "Bonpos_Zusatzinfo", "BON_ID", "POS_ZEILE", "ZI_ART_NR", "ZI_GTIN", "ZI_NAME", "ZI_WARENGR_ID", "ZI_WARENGR", "ZI_MENGE", "ZI_FAKTOR", "ZI_EINHEIT", "ZI_UST_SCHLUESSEL", "ZI_BASISPREIS_BRUTTO", "ZI_BASISPREIS_NETTO", "ZI_BASISPREIS_UST"),
        new("cashpointclosing.csv", "Stamm_Abschluss", "Z_BUCHUNGSTAG", "TAXONOMIE_VERSION", "Z_START_ID", "Z_ENDE_ID", "NAME", "STRASSE", "PLZ", "ORT", "LAND", "STNR", "USTID", "Z_SE_ZAHLUNGEN", "Z_SE_BARZAHLUNGEN"),
        new("location.csv", "Stamm_Orte", "LOC_NAME", "LOC_STRASSE", "LOC_PLZ", "LOC_ORT", "LOC_LAND", "LOC_USTID"),
        new("cashregister.csv", "Stamm_Kassen", "KASSE_BRAND", "KASSE_MODELL", "KASSE_SERIENNR", "KASSE_SW_BRAND", "KASSE_SW_VERSION", "KASSE_BASISWAEH_CODE", "KEINE_UST_ZUORDNUNG"),
        new("slaves.csv", "Stamm_Terminals", "TERMINAL_ID", "TERMINAL_BRAND", "TERMINAL_MODELL", "TERMINAL_SERIENNR", "TERMINAL_SW_BRAND", "TERMINAL_SW_VERSION"),
        new("pa.csv", "Stamm_Agenturen", "AGENTUR_ID", "AGENTUR_NAME", "AGENTUR_STRASSE", "AGENTUR_PLZ", "AGENTUR_ORT", "AGENTUR_LAND", "AGENTUR_STNR", "AGENTUR_USTID"),
        new("vat.csv", "Stamm_USt", "UST_SCHLUESSEL", "UST_SATZ", "UST_BESCHR"),
        new("tse.csv", "Stamm_TSE", "TSE_ID", "TSE_SERIAL", "TSE_SIG_ALGO", "TSE_ZEITFORMAT", "TSE_PD_ENCODING", "TSE_PUBLIC_KEY", "TSE_ZERTIFIKAT_I", "TSE_ZERTIFIKAT_II"),
        new("businesscases.csv", "Z_GV_Typ", "GV_TYP", "GV_NAME", "AGENTUR_ID", "UST_SCHLUESSEL", "Z_UMS_BRUTTO", "Z_UMS_NETTO", "Z_UST"),
        new("payment.csv", "Z_Zahlart", "ZAHLART_TYP", "ZAHLART_NAME", "Z_ZAHLART_BETRAG"),
        new("cash_per_currency.csv", "Z_Waehrungen", "ZAHLART_WAEH", "ZAHLART_BETRAG_WAEH")
    };

    private static void _AddClosing(List<Table> tables, CashPointClosing closing)
    {
        var head = closing.Head;
        var location = head.Company?.Location;
        var cashRegister = location?.CashRegister;
        // A missing cash register gives a null id, which prints as an empty key field.
        var key = new object[] { cashRegister?.Id, head.CreationDate, closing.Number };
        // Finds the table by file name with First, so a name missing from _CreateTables throws
        // InvalidOperationException. It then prefixes the closing key to the values.
        void Add(string fileName, params object[] values) => tables.First(t => t.FileName == fileName).Rows.Add(key.Concat(values).ToArray());

        foreach (var transaction in closing.Transactions ?? new List<Transaction>())
        {
            var th = transaction.Head;
            var data = transaction.Data;
            var buyer = th.Buyer;
            // Amounts are wrapped in Amount so they print with two decimals; a null amount prints
            // as an empty field.
            Add("transactions.csv", th.Id, th.Number, th.Type, th.Name, th.ClosingCashRegister?.SlaveId, th.Storno, th.TimestampStart, th.TimestampEnd, th.User?.Id, th.User?.Name,
                new Amount(data?.FullAmountInclVat), buyer?.Name, buyer?.Id, buyer?.Type, buyer?.Address?.Street, buyer?.Address?.PostalCode, buyer?.Address?.City, buyer?.Address?.CountryCode, buyer?.VatIdNumber, data?.Notes);
            foreach (var vat in data?.AmountsPerVatId ?? new List<VatAmountGrossAndNetReceipt>())
            {
                Add("transactions_vat.csv", th.Id, vat.Id, new Amount(vat.InclVat), new Amount(vat.ExclVat), new Amount(vat.Vat));
            }

            foreach (var group in th.AllocationGroups ?? new List<string>())
            {
                Add("allocation_groups.csv", th.Id, group);
            }

            foreach (var payment in data?.PaymentTypes ?? new List<DataPaymentType>())
            {
                Add("datapayment.csv", th.Id, payment.Type, payment.Name, payment.CurrencyCode, new Amount(payment.ForeignAmount), new Amount(payment.Amount));
            }

            foreach (var reference in th.References ?? new List<Reference>())
            {
                // References of the whole transaction have no line, so POS_ZEILE is null and
                // prints empty. Line references below carry line.Id.
                Add("references.csv", th.Id, null, reference.Type, reference.Name, reference.Date, reference.CashRegisterId, reference.CashPointClosing, reference.Id);
            }

            var tse = transaction.Security?.Tse;
            if (tse != null)
            {
                // A TSE row is written only when the transaction's security has TSE data; start
                // and end times come from the start and finish log entries.
                Add("transactions_tse.csv", th.Id, tse.ModuleId, tse.TransactionNumber, tse.StartTransaction?.LogTime, tse.FinishTransaction?.LogTime, tse.FinishTransaction?.ProcessType,
                    tse.FinishTransaction?.SignatureCounter, tse.FinishTransaction?.Signature, tse.ErrorDescription, tse.FinishTransaction?.ProcessData);
            }

            foreach (var line in data?.Lines ?? new List<Line>())
            {
                // Each line must carry a BusinessCase, since it is read without a null check; its
                // line class may be null.
                var businessCase = line.BusinessCase.BusinessCaseLineClass;
                var item = line.Item;
                // Quantity and factor use 3 places and the unit price 5, so a quantity of 2 prints
                // "2,000".
                Add("lines.csv", th.Id, line.Id, line.VoucherId, line.Text, line.SourceCashRegister?.SlaveId, businessCase?.Type, businessCase?.Name, line.InHouse, line.Storno, businessCase?.PurchaserAgencyId,
                    item?.Number, item?.Gtin, item?.GroupId, item?.GroupName, new Amount(item?.Quantity, 3), new Amount(item?.QuantityFactor, 3), item?.QuantityMeasure, new Amount(item?.PricePerUnit, 5));
                foreach (var vat in businessCase?.AmountsPerVatId ?? new List<VatAmountOnly>())
                {
                    Add("lines_vat.csv", th.Id, line.Id, vat.Id, new Amount(vat.InclVat, 5), new Amount(vat.ExclVat, 5), new Amount(vat.Vat, 5));
                }

                // The literal in each pair fills the TYP column for the amounts of that kind; a
                // null list adds no rows.
                foreach (var (type, amounts) in new[] { ("base_amount", item?.BaseAmountsPerVatId), ("discount", item?.DiscountsPerVatId), ("extra_amount", item?.ExtraAmountsPerVatId) })
                {
                    foreach (var vat in amounts ?? new List<VatAmountOnly>())
                    {
                        Add("itemamounts.csv", th.Id, line.Id, type, vat.Id, new Amount(vat.InclVat, 5), new Amount(vat.ExclVat, 5), new Amount(vat.Vat, 5));
                    }
                }

                foreach (var sub in item?.SubItems ?? new List<SubItem>())
                {
                    Add("subitems.csv", th.Id, line.Id, sub.Number, sub.Gtin, sub.Name, sub.GroupId, sub.GroupName, new Amount(sub.Quantity, 3), new Amount(sub.QuantityFactor, 3), sub.QuantityMeasure,
                        sub.AmountPerVatId?.Id, new Amount(sub.AmountPerVatId?.InclVat, 5), new Amount(sub.AmountPerVatId?.ExclVat, 5), new Amount(sub.AmountPerVatId?.Vat, 5));
                }

                foreach (var reference in line.References ?? new List<Reference>())
                {
                    Add("references.csv", th.Id, line.Id, reference.Type, reference.Name, reference.Date, reference.CashRegisterId, reference.CashPointClosing, reference.Id);
                }
            }
        }

        var company = head.Company;
        var payments = closing.CashStatement?.Payment;
        // BusinessDate is used when present, else CreationDate; the Date wrapper prints it without
        // a time.
        Add("cashpointclosing.csv", new Date(head.BusinessDate ?? head.CreationDate), closing.TaxonomyVersion, head.FirstId, head.LastId, company?.Name, company?.Address?.Street, company?.Address?.PostalCode,
            company?.Address?.City, company?.Address?.CountryCode, company?.TaxNumber, company?.VatIdNumber, new Amount(payments?.FullAmount), new Amount(payments?.CashAmount));
        Add("location.csv", location?.Name, location?.Address?.Street, location?.Address?.PostalCode, location?.Address?.City, location?.Address?.CountryCode, location?.VatIdNumber);
        // A missing processing flag counts as false and prints "0".
        Add("cashregister.csv", cashRegister?.Brand, cashRegister?.Model, cashRegister?.SerialNumber, cashRegister?.Software?.Brand, cashRegister?.Software?.Version, cashRegister?.BaseCurrencyCode,
            cashRegister?.ProcessingFlags?.UmsatzsteuerNichtErmittelbar ?? false);
        foreach (var slave in cashRegister?.Slaves ?? new List<Slave>())
        {
            Add("slaves.csv", slave.SlaveId, slave.Brand, slave.Model, slave.SerialNumber, slave.Software?.Brand, slave.Software?.Version);
        }

        foreach (var agency in cashRegister?.PurchaserAgencies ?? new List<PurchaserAgency>())
        {
            Add("pa.csv", agency.Id, agency.Name, agency.Address?.Street, agency.Address?.PostalCode, agency.Address?.City, agency.Address?.CountryCode, agency.TaxNumber, agency.VatIdNumber);
        }

        foreach (var vat in cashRegister?.VatDefinitions ?? new List<VatDefinition>())
        {
            Add("vat.csv", vat.Id, new Amount(vat.Percentage), vat.Description);
        }

        foreach (var module in closing.Security?.Tse?.Modules ?? new List<Module>())
        {
            // Certificates longer than 1000 characters are split into the two certificate columns:
            // 1500 characters give 1000 and 500. Shorter ones leave the second column empty.
            // closing.Security.Tse is read unchecked, but the loop only runs when it is non-null,
            // and the public key column is always empty.
            var certificate = module.Certificate ?? string.Empty;
            Add("tse.csv", module.Id, module.SerialNumber, module.SignatureAlgorithm, module.LogTimeFormat, closing.Security.Tse.ProcessDataEncoding, null,
                certificate.Length > 1000 ? certificate.Substring(0, 1000) : certificate, certificate.Length > 1000 ? certificate.Substring(1000) : null);
        }

        foreach (var businessCase in closing.CashStatement?.BusinessCases ?? new List<BusinessCase>())
        {
            // One row per business case and VAT id, so a case with two VAT ids gives two rows.
            foreach (var vat in businessCase.AmountsPerVatId ?? new List<VatAmountGrossAndNet>())
            {
                Add("businesscases.csv", businessCase.Type, businessCase.Name, businessCase.PurchaserAgencyId, vat.Id, new Amount(vat.InclVat, 5), new Amount(vat.ExclVat, 5), new Amount(vat.Vat, 5));
            }
        }

        foreach (var payment in payments?.PaymentTypes ?? new List<PaymentPaymentType>())
        {
            Add("payment.csv", payment.Type, payment.Name, new Amount(payment.Amount));
        }

        foreach (var cash in payments?.CashAmountsByCurrency ?? new List<CashAmountsByCurrency>())
        {
            Add("cash_per_currency.csv", cash.CurrencyCode, new Amount(cash.Amount));
        }
    }

    /// <summary>
    /// Declares each table with the separators that ToCsv and _Format use: ";" columns, CRLF
    /// records, quoted texts and "," decimals. Every column is declared alphanumeric. The "."
    /// grouping symbol is declared, but the formats used never group digits.
    /// </summary>
    private static byte[] _CreateIndex(List<Table> tables)
    {
        using var stream = new MemoryStream();
        // The inner using disposes the writer before ToArray, so all buffered XML reaches the
        // stream. UTF8Encoding(false) leaves out the byte order mark.
        using (var writer = XmlWriter.Create(stream, new XmlWriterSettings { Indent = true, Encoding = new UTF8Encoding(false) }))
        {
            writer.WriteStartDocument();
            writer.WriteDocType("DataSet", null, "gdpdu-01-09-2004.dtd", null);
            writer.WriteStartElement("DataSet");
            writer.WriteElementString("Version", "1.0");
            writer.WriteStartElement("DataSupplier");
            writer.WriteElementString("Name", "DSFinV-K");
            writer.WriteElementString("Location", string.Empty);
            writer.WriteElementString("Comment", "DSFinV-K");
            writer.WriteEndElement();
            writer.WriteStartElement("Media");
            writer.WriteElementString("Name", "DSFinV-K");
            foreach (var table in tables)
            {
                writer.WriteStartElement("Table");
                writer.WriteElementString("URL", table.FileName);
                writer.WriteElementString("Name", table.Name);
                writer.WriteElementString("DecimalSymbol", ",");
                writer.WriteElementString("DigitGroupingSymbol", ".");
                writer.WriteStartElement("VariableLength");
                writer.WriteElementString("ColumnDelimiter", ";");
                writer.WriteElementString("RecordDelimiter", "\r\n");
                writer.WriteElementString("TextEncapsulator", "\"");
                foreach (var column in table.Columns)
                {
                    writer.WriteStartElement("VariableColumn");
                    writer.WriteElementString("Name", column);
                    writer.WriteStartElement("AlphaNumeric");
                    writer.WriteEndElement();
                    writer.WriteEndElement();
                }

                writer.WriteEndElement();
                writer.WriteEndElement();
            }

            writer.WriteEndElement();
            writer.WriteEndElement();
        }

        return stream.ToArray();
    }

    private static void _WriteEntry(ZipOutputStream zipStream, string name, byte[] content)
    {
        // Each entry is stamped with the time of writing, not a time taken from the closings.
        zipStream.PutNextEntry(new ZipEntry(name) { DateTime = DateTime.Now });
        zipStream.Write(content, 0, content.Length);
        zipStream.CloseEntry();
    }

    /// <summary>
    /// A CSV table whose columns are the key followed by its own. Rows keep raw objects until
    /// ToCsv.
    /// </summary>
    private sealed class Table
    {
        public Table(string fileName, string name, params string[] columns)
        {
            FileName = fileName;
            Name = name;
            Columns = Key.Concat(columns).ToArray();
        }

        public string FileName { get; }
        public string Name { get; }
        public string[] Columns { get; }
        public List<object[]> Rows { get; } = new();

        public byte[] ToCsv()
        {
            var text = new StringBuilder();
            // The header row is not quoted, and CRLF ends every record as index.xml declares.
            text.Append(string.Join(";", Columns)).Append("\r\n");
            foreach (var row in Rows)
            {
                // The order of the cases in _Format matters. Decimal, DateTimeOffset and Enum come
                // before IFormattable, which would otherwise catch them with invariant formatting
                // or the .NET enum name. Examples: Amount(12.5m) gives "12,50", Amount(null) an
                // empty field, true gives "1", a long 1234 gives "1234", and a text with a quote
                // has that quote doubled.
                text.Append(string.Join(";", row.Select(_Format))).Append("\r\n");
            }

            // The file is UTF-8 without a byte order mark.
            return new UTF8Encoding(false).GetBytes(text.ToString());
        }

        /// <summary>
        /// Texts quoted, numbers with decimal comma, times ISO 8601, enums as their taxonomy names.
        /// </summary>
        private static string _Format(object value) => value switch
        {
            null => string.Empty,
            string s => "\"" + s.Replace("\"", "\"\"") + "\"",
            bool b => b ? "1" : "0",
            Amount a => a.Value?.ToString("0." + new string('0', a.Places), Decimals) ?? string.Empty,
            Date d => d.Value.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture),
            DateTimeOffset t => t.ToString("yyyy-MM-dd'T'HH:mm:ss", CultureInfo.InvariantCulture),
            decimal m => m.ToString(Decimals),
            Enum e => "\"" + JsonConvert.SerializeObject(e, Converter.Settings).Trim('"') + "\"",
            IFormattable f => f.ToString(null, CultureInfo.InvariantCulture),
            _ => "\"" + value.ToString().Replace("\"", "\"\"") + "\""
        };
    }

    /// <summary>
    /// Wraps a decimal so it prints with a fixed number of decimals, 2 unless given.
    /// </summary>
    private sealed record Amount(decimal? Value, int Places = 2);

    /// <summary>
    /// Wraps a timestamp so it prints only as yyyy-MM-dd.
    /// </summary>
    private sealed record Date(DateTimeOffset Value);
}
